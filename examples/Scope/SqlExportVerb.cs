using System;
using System.Globalization;
using System.Linq;
using TF6420DBSrv.ADSCommunication;
using TF6420DBSrv.Configuration;
using TwinCAT.Ads;
using TwinCAT.Measurement.Export.Utilities;

namespace Examples.Scope
{
    /// <summary>
    /// Exports a CSV table (see TableSource) to a table of a database through the SQL sink, once
    /// per mode given, with the database server (stand-in) running on the configuration's target
    /// with that configuration; prints the database's tables after each export.
    /// </summary>
    public class SqlExportVerb : IVerb
    {
        public string Name => "sqlexport";
        public string Usage => "<dbsrv config.xml> <database id> <table> <table.csv> [time] <Create|CreateOrAppend|Overwrite>...";

        public int Run(string[] args)
        {
            var file = new ConfigurationFile();
            // Exit code 2 means the configuration file could not be read. The server is never
            // started in that case.
            if (!file.ReadConfigXML(args[0]))
                return 2;
            var netId = new AmsNetId(file.TargetSystem);
            // "time" is an optional flag at position 4. When it is present, the modes start at
            // index 5 instead of 4.
            bool includeTime = args.Length > 4 && args[4] == "time";
            uint dbid = uint.Parse(args[1]);
            using (var server = new TF6420Server(netId, args[0]))
            {
                foreach (string mode in args.Skip(includeTime ? 5 : 4))
                {
                    // Enum.Parse is case-sensitive and sits outside the try. An unknown mode name
                    // therefore ends the whole run instead of being reported as refused.
                    var configuration = new SqlSinkConfiguration { NetID = netId, DBID = dbid, TableName = args[2], IncludeTime = includeTime, Mode = (TableMode)Enum.Parse(typeof(TableMode), mode) };
                    Console.WriteLine("{0}:", mode);
                    try
                    {
                        // A fresh source is read for every mode because each one is disposed after
                        // its export.
                        using (var table = new TableSource(args[3]))
                        {
                            table.Init();
                            ExportRun.Run(table, configuration, table.StartTime, table.EndTime);
                        }
                    }
                    catch (Exception e)
                    {
                        // A refused export skips the table listing, and the remaining modes still
                        // run.
                        Console.WriteLine("  refused: " + e.Message);
                        continue;
                    }
                    // Lists every table of the database, not only the one written, with all of its
                    // rows.
                    foreach (var t in server.GetTables(dbid))
                    {
                        Console.WriteLine("  table {0} ({1}): {2} rows", t.Name, string.Join(", ", t.Columns.Select(c => c.Name + " " + c.DbType)), t.Rows.Count);
                        foreach (var row in t.Rows)
                            Console.WriteLine("    " + string.Join("; ", row.Select(v => Convert.ToString(v, CultureInfo.InvariantCulture))));
                    }
                }
            }
            return 0;
        }
    }
}
