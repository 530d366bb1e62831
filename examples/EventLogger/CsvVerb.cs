using System.IO;
using System.Linq;
using TcEventLoggerAdsProxy;
using TcEventLoggerAdsProxyLib;

namespace Examples.EventLogger
{
    /// <summary>Sends messages and exports the logged events to a CSV file, oldest first, times in ISO 8601 UTC with milliseconds.</summary>
    public class CsvVerb : IVerb
    {
        public string Name => "csv";
        public string Usage => "<out.csv> <message id:severity:text>...";

        public int Run(string[] args)
        {
            // Always the local logger; the message texts are registered before anything is sent.
            var logger = Host.Connect("localhost", args.Skip(1).ToArray());
            foreach (var e in args.Skip(1))
                Host.Send(logger, e);
            var settings = new CsvExportSettings();
            // Rows come out in ascending F_Id order.
            settings.SetSorting(TcEventFieldEnum.F_Id, TcEventSortOrderEnum.SO_Ascending);
            // Times are written as ISO 8601 in UTC with milliseconds, using language 1033.
            settings.SetTimeFormat(TcExportTimeFormatEnum.TF_Iso8601, TcExportTimeTypeEnum.TT_UTC, TcExportTimePrecisionEnum.TP_Milliseconds, Host.English, null);
            // Columns appear in the order they are added, under these header names.
            settings.AddField(TcEventFieldEnum.F_TimeRaised, "Time", null);
            settings.AddField(TcEventFieldEnum.F_SeverityLevel, "Severity", null);
            settings.AddField(TcEventFieldEnum.F_EventId, "Id", null);
            settings.AddField(TcEventFieldEnum.F_EventText, "Text", null);
            logger.ExportLoggedEvents(args[0], settings);
            System.Console.Write(File.ReadAllText(args[0]));
            return 0;
        }
    }
}
