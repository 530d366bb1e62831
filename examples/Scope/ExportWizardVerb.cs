using System;
using System.IO;
using System.Linq;
using TwinCAT.Measurement.Scope.API.Export;
using TwinCAT.Scope2.Communications;

namespace Examples.Scope
{
    /// <summary>
    /// Records a scope project as <c>apiexport</c> does, then steps the export wizard
    /// (<c>MainExportWizardVM</c>) as its window would: the format's button, all channels, the time
    /// span, the format's pages, the file on the finish page, Create; prints the pages taken and
    /// exports the configuration the wizard made (behind the licence check), printing the file.
    /// <c>SQL</c> takes the database route to the SQL database: the TF6420 database server stand-in runs
    /// at the net id with the configuration file given as the out file, picked on the SQL page
    /// (database 1, new tables); prints the server's tables.
    /// </summary>
    public class ExportWizardVerb : IVerb
    {
        public string Name => "exportwizard";
        public string Usage => "<net id> <ms per value> <CSV|SVD|BIN|DAT|TDMS|DB|SQL> <out file | dbsrv config.xml> <symbol:TYPE=v1,v2,...>...  (export wizard from format to finish)";

        public int Run(string[] args)
        {
            var channels = args.Skip(4).ToList();
            string path = Path.GetFullPath(args[3]);
            bool done, sql = args[2] == "SQL";
            using (var server = sql ? new TF6420DBSrv.ADSCommunication.TF6420Server(new TwinCAT.Ads.AmsNetId(args[0]), path) : null)
            using (var host = new ApiHost(args[0], channels.Select(c => c.Split('=')[0])))
            {
                ApiExportVerb.Record(host, int.Parse(args[1]), channels);
                var wizard = Run(host.Project, args[2], path, server?.Address.NetId);
                Console.WriteLine("pages: " + string.Join(" > ", wizard.OpenViewModels.Select(p => p.MenuTitle + " (" + p.GetType().Name + ")")));
                Console.WriteLine("closed: " + wizard.Close + ", file: " + wizard.ExportKonfig.FilePath);
                if (!wizard.Close)
                    return 2;
                done = ApiSteps.ExportBehindCheck(host.Project, wizard.ExportKonfig);
                Console.WriteLine(wizard.ExportKonfig.Format + " export: " + (done ? "done" : "failed"));
                foreach (var t in server?.GetTables(1) ?? Enumerable.Empty<TF6420DBSrv.ADSCommunication.TF6420Table>())
                {
                    var values = t.Rows.Select(r => string.Join(";", r.Skip(1))).ToList();
                    Console.WriteLine("table " + t.Name + " (" + string.Join(", ", t.Columns.Select(c => c.Name)) + "): " + t.Rows.Count
                        + " rows, values as they change: " + string.Join(" ", values.Where((v, n) => n == 0 || values[n - 1] != v)));
                }
            }
            if (sql)
                return done ? 0 : 2;
            // A database CSV export writes a file per table into the folder.
            string pattern = args[2] == "DB" ? "*.csv" : Path.GetFileNameWithoutExtension(path) + "*";
            ApiExportVerb.PrintFiles(Path.GetDirectoryName(path), pattern);
            return done ? 0 : 2;
        }

        /// <summary>
        /// Steps the wizard: the format's button on the first page, then Next page by page (all
        /// channels on the member page) until a finish page, where the file is named and Create
        /// pressed.
        /// </summary>
        public static MainExportWizardVM Run(TwinCAT.Measurement.Scope.API.Model.ScopeProject project, string format, string path, TwinCAT.Ads.AmsNetId sqlServer = null)
        {
            var wizard = new MainExportWizardVM(project, false, true);
            if (Step(wizard, format, sqlServer))
                Finish(wizard, path);
            return wizard;
        }

        /// <summary>From the format page: the format's button, then Next to the finish page (false where the wizard stays);
        /// for SQL the database page's SQL choice and, on the SQL page, the server (database 1, new tables).</summary>
        public static bool Step(MainExportWizardVM wizard, string format, TwinCAT.Ads.AmsNetId sqlServer = null)
        {
            bool sql = format == "SQL";
            format = sql ? "DB" : format;
            var formats = (FormatSelectorVM)wizard.OpenViewModels[0];
            ((System.Windows.Input.ICommand)typeof(FormatSelectorVM).GetProperty("Btn" + format + "_Click").GetValue(formats)).Execute(null);
            var wanted = format == "DB" ? ExportFormat.DataBaseServer : (ExportFormat)Enum.Parse(typeof(ExportFormat), format);
            if (formats.Format != wanted)
            {
                // The format's button is off without its licence feature; behind the check the
                // button sets the format.
                Console.WriteLine("format page refuses " + format + " (its licence feature is refused)");
                typeof(FormatSelectorVM).GetProperty(nameof(FormatSelectorVM.Format)).SetValue(formats, wanted);
                formats.IsReady = true;
            }
            for (int page = 0; page < 10 && !(wizard.SelectedOpenViewModel is FinishVM); page++)
            {
                if (wizard.SelectedOpenViewModel is MemberSelectorVM members)
                    members.Btn_InAll.Execute(null);
                if (wizard.SelectedOpenViewModel is DBSelectTypeVM type)
                    type.SQLSelected = sql;
                if (wizard.SelectedOpenViewModel is DBPropertySelectorVM server && sqlServer != null)
                {
                    server.AmsNetId = sqlServer;
                    server.DataBaseID = 1;
                    server.NewTableConfiguration = true;
                }
                int before = wizard.OpenViewModels.IndexOf(wizard.SelectedOpenViewModel);
                wizard.Next();
                if (wizard.OpenViewModels.IndexOf(wizard.SelectedOpenViewModel) == before)
                {
                    Console.WriteLine("wizard stays on " + wizard.SelectedOpenViewModel.MenuTitle + ": " + wizard.InfoText);
                    return false;
                }
            }
            return wizard.SelectedOpenViewModel is FinishVM;
        }

        /// <summary>On the finish page: the file (or a database export's folder) and Create.</summary>
        public static void Finish(MainExportWizardVM wizard, string path)
        {
            if (wizard.SelectedOpenViewModel is DBCSVFinishVM tables)
                tables.Folder = Path.GetDirectoryName(path);
            if (wizard.SelectedOpenViewModel is FinishVM finish)
            {
                finish.FilePath = Path.GetDirectoryName(path);
                finish.FileName = Path.GetFileName(path);
                wizard.CreateCommand.Execute(null);
            }
        }
    }
}
