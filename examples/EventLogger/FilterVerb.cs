using System.Linq;
using TcEventLoggerAdsProxy;
using TcEventLoggerAdsProxyLib;

namespace Examples.EventLogger
{
    /// <summary>Sends messages, then reads the logged events at or above a severity.</summary>
    public class FilterVerb : IVerb
    {
        public string Name => "filter";
        public string Usage => "<least severity> <message id:severity:text>...";

        public int Run(string[] args)
        {
            var logger = Host.Connect("localhost", args.Skip(1).ToArray());
            foreach (var e in args.Skip(1))
                Host.Send(logger, e);
            var filter = new EventFilter();
            // Host.Severity reads the second colon field, so the bare severity argument gets a
            // dummy id in front; the match ignores case.
            filter.AddSeverityExpression(Host.Severity("0:" + args[0]), ComparisonOperatorEnum.CO_GreaterThanOrEqualTo);
            var settings = new CsvExportSettings();
            settings.AddFilter(filter);
            // The most severe events are listed first.
            settings.SetSorting(TcEventFieldEnum.F_SeverityLevel, TcEventSortOrderEnum.SO_Descending);
            Host.Print("logged events at or above " + args[0], logger.GetLoggedEvents2(settings));
            return 0;
        }
    }
}
