// Stand-in for the event logger's COM server (a device service that cannot be had here): the export
// settings, which select, sort and limit the logged events and write them as CSV.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using TcEventLoggerAdsProxyLib;

namespace TcEventLoggerAdsProxy
{
    public class CsvExportSettings : TcCsvExportSettings
    {
        private const int English = 1033;
        private readonly List<EventFilter> filters = new List<EventFilter>();
        private readonly List<KeyValuePair<int, string>> languages = new List<KeyValuePair<int, string>>();
        private readonly List<Tuple<TcEventFieldEnum, string, string>> fields = new List<Tuple<TcEventFieldEnum, string, string>>();
        private TcEventFieldEnum? sortField;
        private TcEventSortOrderEnum sortOrder;
        private TcEventLimitTypeEnum limitType;
        private int limit = -1, offset;
        private TcExportTimeFormatEnum timeFormat;
        private TcExportTimeTypeEnum timeType;
        private TcExportTimePrecisionEnum precision;
        private int timeLangId = English;
        private string customFormat;

        public void SetSorting(TcEventFieldEnum eField, TcEventSortOrderEnum eOrder)
        {
            sortField = eField;
            sortOrder = eOrder;
        }

        public void SetLimit(TcEventLimitTypeEnum eType, int nLimit, int nOffset)
        {
            limitType = eType;
            limit = nLimit;
            offset = nOffset;
        }

        /// <summary>All filters added must match.</summary>
        public void AddFilter(TcEventFilter ipFilter) => filters.Add((EventFilter)ipFilter);

        public void Clear()
        {
            sortField = null;
            limit = -1;
            offset = 0;
            filters.Clear();
        }

        public void SetTimeFormat(TcExportTimeFormatEnum eFormat, TcExportTimeTypeEnum eType, TcExportTimePrecisionEnum ePrecision, int nLangId, string sFormat)
        {
            timeFormat = eFormat;
            timeType = eType;
            precision = ePrecision;
            timeLangId = nLangId;
            customFormat = sFormat;
        }

        /// <summary>Each text column (event text, class name) is written once per language.</summary>
        public void AddLanguage(int nLangId, string sHeader) => languages.Add(new KeyValuePair<int, string>(nLangId, sHeader));

        /// <summary>sPath is a JSON path into the JSON attribute for F_JsonAttribute.</summary>
        public void AddField(TcEventFieldEnum eType, string sHeader, string sPath) => fields.Add(Tuple.Create(eType, sHeader, sPath));

        internal List<Event> Select(IEnumerable<Event> events)
        {
            var selected = events.Where(e => filters.All(f => f.Matches(e)));
            if (sortField != null)
            {
                Func<Event, object> key = e => Value(e, sortField.Value, null, English);
                selected = sortOrder == TcEventSortOrderEnum.SO_Ascending ? selected.OrderBy(key) : selected.OrderByDescending(key);
            }
            var all = selected.ToList();
            if (limit < 0)
                return all;
            if (limitType == TcEventLimitTypeEnum.LT_First)
                return all.Skip(offset).Take(limit).ToList();
            int end = Math.Max(0, all.Count - offset);
            return all.Take(end).Skip(Math.Max(0, end - limit)).ToList();
        }

        internal void Write(string fileName, IEnumerable<Event> events)
        {
            var columns = fields.Count > 0 ? fields : new[] { TcEventFieldEnum.F_TimeRaised, TcEventFieldEnum.F_SeverityLevel, TcEventFieldEnum.F_EventClassName,
                TcEventFieldEnum.F_EventId, TcEventFieldEnum.F_EventText, TcEventFieldEnum.F_SourceName }.Select(f => Tuple.Create(f, f.ToString().Substring(2), (string)null)).ToList();
            var langs = languages.Count > 0 ? languages : new List<KeyValuePair<int, string>> { new KeyValuePair<int, string>(English, null) };
            var cells = columns.SelectMany(c => IsText(c.Item1) ? langs.Select(l => Tuple.Create(c, l)) : new[] { Tuple.Create(c, langs[0]) }).ToList();
            var csv = new StringBuilder();
            csv.AppendLine(string.Join(",", cells.Select(c => Quote(IsText(c.Item1.Item1) && c.Item2.Value != null ? c.Item1.Item2 + " (" + c.Item2.Value + ")" : c.Item1.Item2))));
            foreach (var e in events)
                csv.AppendLine(string.Join(",", cells.Select(c => Quote(Format(Value(e, c.Item1.Item1, c.Item1.Item3, c.Item2.Key))))));
            File.WriteAllText(fileName, csv.ToString(), Encoding.UTF8);
        }

        private static bool IsText(TcEventFieldEnum field) => field == TcEventFieldEnum.F_EventText || field == TcEventFieldEnum.F_EventClassName;

        private static object Value(Event e, TcEventFieldEnum field, string path, int langId)
        {
            switch (field)
            {
                case TcEventFieldEnum.F_Id: return e.Id;
                case TcEventFieldEnum.F_SeverityLevel: return e.SeverityLevel;
                case TcEventFieldEnum.F_EventClass: return e.EventClass;
                case TcEventFieldEnum.F_EventClassName: return e.GetEventClassName(langId);
                case TcEventFieldEnum.F_EventId: return e.EventId;
                case TcEventFieldEnum.F_EventText: return e.GetText(langId);
                case TcEventFieldEnum.F_TimeRaised: return new FileTime(e.FileTimeRaised);
                case TcEventFieldEnum.F_TimeConfirmed: return new FileTime(e.FileTimeConfirmed);
                case TcEventFieldEnum.F_TimeCleared: return new FileTime(e.FileTimeCleared);
                case TcEventFieldEnum.F_SourceName: return e.SourceName;
                case TcEventFieldEnum.F_SourceId: return e.SourceId;
                case TcEventFieldEnum.F_SourceGuid: return e.SourceGuid;
                default:
                    return string.IsNullOrEmpty(path) || string.IsNullOrEmpty(e.JsonAttribute) ? e.JsonAttribute : JToken.Parse(e.JsonAttribute).SelectToken(path)?.ToString();
            }
        }

        private string Format(object value)
        {
            if (!(value is FileTime time))
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            if (time.Value == 0)
                return string.Empty;
            if (timeFormat == TcExportTimeFormatEnum.TF_Filetime)
                return time.Value.ToString(CultureInfo.InvariantCulture);
            var t = DateTime.FromFileTimeUtc(time.Value);
            if (timeType == TcExportTimeTypeEnum.TT_LocaleTime)
                t = t.ToLocalTime();
            switch (timeFormat)
            {
                case TcExportTimeFormatEnum.TF_VariantTime: return t.ToOADate().ToString("R", CultureInfo.InvariantCulture);
                case TcExportTimeFormatEnum.TF_Custom: return t.ToString(customFormat, CultureInfo.GetCultureInfo(timeLangId));
                case TcExportTimeFormatEnum.TF_Localized: return t.ToString("G", CultureInfo.GetCultureInfo(timeLangId)) + Fraction(t);
                case TcExportTimeFormatEnum.TF_IecDateAndTime: return "DT#" + t.ToString("yyyy-MM-dd-HH:mm:ss", CultureInfo.InvariantCulture) + Fraction(t);
                default:
                    return t.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture) + Fraction(t)
                        + (timeType == TcExportTimeTypeEnum.TT_UTC ? "Z" : t.ToString("zzz", CultureInfo.InvariantCulture));
            }
        }

        /// <summary>The fraction of the second with as many digits as the precision asks (floating: without trailing zeros).</summary>
        private string Fraction(DateTime t)
        {
            string digits = (t.Ticks % TimeSpan.TicksPerSecond).ToString("D7", CultureInfo.InvariantCulture);
            if (precision == TcExportTimePrecisionEnum.TP_Floating)
                digits = digits.TrimEnd('0');
            else
                digits = (digits + "00").Substring(0, (int)precision);
            return digits.Length == 0 ? string.Empty : "." + digits;
        }

        private static string Quote(string value) =>
            value != null && value.IndexOfAny(new[] { ',', '"', '\n', '\r' }) >= 0 ? "\"" + value.Replace("\"", "\"\"") + "\"" : value;

        /// <summary>A time stamp field, sorted by its value and written in the chosen time format.</summary>
        private struct FileTime : IComparable
        {
            public readonly long Value;

            public FileTime(long value) { Value = value; }

            public int CompareTo(object obj) => Value.CompareTo(((FileTime)obj).Value);
        }
    }
}
