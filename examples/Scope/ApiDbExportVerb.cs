using System;
using System.IO;
using System.Linq;
using TwinCAT.Ads;
using TwinCAT.Measurement.Scope.API.Export;
using TwinCAT.Scope2.Communications;

namespace Examples.Scope
{
    /// <summary>
    /// Records a scope project and exports its channels as one table of the database export: as
    /// database CSV files into the folder (<c>CSV</c>), or into database 1 of the TF6420 database
    /// server (<c>MS_SQL</c>, the stand-in started on the net id with the configuration file); prints
    /// the files or the server's tables.
    /// </summary>
    public class ApiDbExportVerb : IVerb
    {
        public string Name => "apidbexport";
        public string Usage => "<net id> <ms per value> <CSV|MS_SQL> <folder | dbsrv config.xml> <table> <symbol:TYPE=v1,v2,...>...  (database export)";

        public int Run(string[] args)
        {
            var channels = args.Skip(5).ToList();
            bool csv = args[2] == "CSV";
            using (var server = csv ? null : new TF6420DBSrv.ADSCommunication.TF6420Server(new AmsNetId(args[0]), args[3]))
            using (var host = new ApiHost(args[0], channels.Select(c => c.Split('=')[0])))
            {
                ApiExportVerb.Record(host, int.Parse(args[1]), channels);
                var properties = csv ? new DataBaseProperties { Folder = Path.GetFullPath(args[3]) } : new DataBaseProperties(new AmsNetId(args[0]), 1, true, false);
                var table = new DataBaseTableDefinition { Title = args[4] };
                table.Columns.AddRange(channels.Select(c => c.Split(':')[0].Split('.').Last()).Select(n => new DataBaseColumnDefintion(n, n)));
                properties.Tables.Add(table);
                var config = new ExportConfiguration { Format_Properties = properties, IncludeAllChannels = true, Silent = true };
                Console.WriteLine(args[2] + " database export: " + (ApiSteps.ExportBehindCheck(host.Project, config) ? "done" : "failed"));
                if (csv)
                    foreach (string file in Directory.GetFiles(args[3], args[4] + "*"))
                        Console.Write(Path.GetFileName(file) + ":\n" + File.ReadAllText(file));
                else
                    foreach (var t in server.GetTables(1))
                        Console.WriteLine("table " + t.Name + " (" + string.Join(", ", t.Columns.Select(c => c.Name)) + "): " + t.Rows.Count + " rows");
            }
            return 0;
        }
    }
}
