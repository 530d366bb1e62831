using System;
using System.Linq;
using TcEventLoggerAdsProxy;
using TcEventLoggerAdsProxyLib;

namespace Examples.EventLogger
{
    /// <summary>The target raises an alarm, the host clears it by its event id and sends a message with arguments.</summary>
    public class RaiseVerb : IVerb
    {
        public string Name => "raise";
        public string Usage => "<alarm id:severity:text> <message id:severity:text with {0}> [argument]...";

        public int Run(string[] args)
        {
            var logger = Host.Connect("localhost", args[0], args[1]);
            // Raised without confirmation, so it can be cleared without confirming it first.
            Host.Raise(logger, args[0], false);
            Host.Print("active alarms", logger.ActiveAlarms);
            var filter = new EventFilter();
            filter.AddEventIdExpression(Host.Id(args[0]), ComparisonOperatorEnum.CO_EqualTo);
            // The time is a Windows file time (100 ns ticks since 1601 UTC). The filter limits
            // clearing to the alarm's event id.
            logger.ClearAlarms(DateTime.UtcNow.ToFileTimeUtc(), true, filter);
            Host.Print("after ClearAlarms", logger.ActiveAlarms);
            Host.Send(logger, args[1], args.Skip(2).ToArray());
            // The count 10 is passed through to the logger.
            Host.Print("logged events", logger.GetLoggedEvents(10));
            return 0;
        }
    }
}
