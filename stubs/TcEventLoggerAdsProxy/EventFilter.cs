// Stand-in for the event logger's COM server (a device service that cannot be had here): the event
// filter, kept as the sequence of expressions and operators that it is given.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using TcEventLoggerAdsProxyLib;

namespace TcEventLoggerAdsProxy
{
    /// <summary>
    /// Expressions joined by And and Or (And binds first, two expressions with no operator between
    /// them are joined by And); Not negates the next expression or group.
    /// </summary>
    public class EventFilter : TcEventFilter
    {
        private static readonly object Not = new object();
        private readonly List<object> terms = new List<object>();

        public void Clear() => terms.Clear();

        public void AddEventTypeExpression(EventTypeEnum type, ComparisonOperatorEnum op) => terms.Add(new Func<Event, bool>(e => Compare(e.EventType, type, op)));
        public void AddEventClassExpression(Guid EventClass, ComparisonOperatorEnum op) => terms.Add(new Func<Event, bool>(e => Compare(e.EventClass, EventClass, op)));
        public void AddEventIdExpression(uint EventId, ComparisonOperatorEnum op) => terms.Add(new Func<Event, bool>(e => Compare(e.EventId, EventId, op)));
        public void AddSeverityExpression(SeverityLevelEnum severity, ComparisonOperatorEnum op) => terms.Add(new Func<Event, bool>(e => Compare(e.SeverityLevel, severity, op)));
        public void AddSourceGuidExpression(Guid SourceGuid, ComparisonOperatorEnum op) => terms.Add(new Func<Event, bool>(e => Compare(e.SourceGuid, SourceGuid, op)));
        public void AddSourceIdExpression(uint SourceId, ComparisonOperatorEnum op) => terms.Add(new Func<Event, bool>(e => Compare(e.SourceId, SourceId, op)));
        public void AddSourceNameExpression(string SourceName, StringComparisonOperatorEnum op) => terms.Add(new Func<Event, bool>(e => Match(e.SourceName, SourceName, op)));

        public void AddTimeStampExpression(TcEventTimeStampTypeEnum type, ulong timeStamp, ComparisonOperatorEnum op) =>
            terms.Add(new Func<Event, bool>(e => Compare((ulong)(type == TcEventTimeStampTypeEnum.TST_Raised ? e.FileTimeRaised
                : type == TcEventTimeStampTypeEnum.TST_Confirmed ? e.FileTimeConfirmed : e.FileTimeCleared), timeStamp, op)));

        /// <summary>path is a JSON path into the event's JSON attribute.</summary>
        public void AddJsonAttributeExpression(string path, string value, StringComparisonOperatorEnum op) =>
            terms.Add(new Func<Event, bool>(e => Match(string.IsNullOrEmpty(e.JsonAttribute) ? null : JToken.Parse(e.JsonAttribute).SelectToken(path)?.ToString(), value, op)));

        public void AddLogicalOperator(LogicalOperatorEnum type) => terms.Add(type);
        public void AddNotOperator() => terms.Add(Not);
        public void AddExpressionGroup(TcEventFilter ipGroup) => terms.Add(new Func<Event, bool>(((EventFilter)ipGroup).Matches));

        public bool Matches(Event e)
        {
            bool any = false, all = true, negate = false;
            foreach (var term in terms)
            {
                if (term == Not)
                    negate = !negate;
                else if (term is LogicalOperatorEnum op)
                {
                    if (op == LogicalOperatorEnum.LO_Or)
                    {
                        any |= all;
                        all = true;
                    }
                }
                else
                {
                    all &= ((Func<Event, bool>)term)(e) != negate;
                    negate = false;
                }
            }
            return any || all;
        }

        private static bool Compare<T>(T value, T operand, ComparisonOperatorEnum op)
        {
            int c = Comparer<T>.Default.Compare(value, operand);
            switch (op)
            {
                case ComparisonOperatorEnum.CO_EqualTo: return c == 0;
                case ComparisonOperatorEnum.CO_NotEqualTo: return c != 0;
                case ComparisonOperatorEnum.CO_LessThan: return c < 0;
                case ComparisonOperatorEnum.CO_GreaterThan: return c > 0;
                case ComparisonOperatorEnum.CO_LessThanOrEqualTo: return c <= 0;
                default: return c >= 0;
            }
        }

        /// <summary>Like takes % for any text and _ for one character.</summary>
        private static bool Match(string value, string operand, StringComparisonOperatorEnum op)
        {
            switch (op)
            {
                case StringComparisonOperatorEnum.STRCO_IsNull: return value == null;
                case StringComparisonOperatorEnum.STRCO_IsNotNull: return value != null;
                case StringComparisonOperatorEnum.STRCO_NotEqualTo: return value != operand;
                case StringComparisonOperatorEnum.STRCO_Like:
                    return value != null && Regex.IsMatch(value, "^" + Regex.Escape(operand).Replace("%", ".*").Replace("_", ".") + "$", RegexOptions.Singleline);
                default: return value == operand;
            }
        }
    }
}
