using System.IO;
using System.Linq;
using Examples.Scope;
using TwinCAT.Measurement.Scope.API.Export;
using Xunit;

namespace Tests.ScopeRecord
{
    /// <summary>The export wizard (MainExportWizardVM) stepped from the format to the finish page, as its window does.</summary>
    [Collection("Scope client")]
    public class ExportWizardTests
    {
        [Fact]
        public void CsvWizardGoesFromFormatToFinishAndItsConfigurationExportsTheRecord()
        {
            string path = Path.Combine(ScopeApi.ScopeApiJobTests.TempDir(), "wizard.csv");
            using (var host = new ApiHost("10.1.1.28.1.1", new[] { "MAIN.fLevel:REAL64", "MAIN.nCount:INT16" }))
            {
                ApiExportVerb.Record(host, 150, new[] { "MAIN.fLevel:REAL64=1,2,3", "MAIN.nCount:INT16=5,6,7" });
                var wizard = ExportWizardVerb.Run(host.Project, "CSV", path);
                Assert.Equal(new[] { "FormatSelectorVM", "MemberSelectorVM", "TimeSelectorVM", "CSVOptionsSelectorVM", "CSVPropertySelectorVM", "CSVFinishVM" },
                    wizard.OpenViewModels.Select(p => p.GetType().Name));
                Assert.True(wizard.Close);
                Assert.Equal(path, wizard.ExportKonfig.FilePath);
                Assert.Equal(2, wizard.ExportKonfig.Channels.Count);
                Assert.True(host.Project.Export(wizard.ExportKonfig));
            }
            var rows = File.ReadAllLines(path).Where(l => l.Length > 0 && char.IsDigit(l[0])).Select(l => l.Split('\t')).ToList();
            Assert.Equal(new[] { "1", "2", "3" }, Steps(rows.Select(r => r[1])));
            Assert.Equal(new[] { "5", "6", "7" }, Steps(rows.Select(r => r[3])));
        }

        [Fact]
        public void DatabaseWizardMakesATableWithAColumnNamedAfterEachChannel()
        {
            string folder = ScopeApi.ScopeApiJobTests.TempDir();
            using (var host = new ApiHost("10.1.1.29.1.1", new[] { "MAIN.fLevel:REAL64", "MAIN.nCount:INT16" }))
            {
                ApiExportVerb.Record(host, 150, new[] { "MAIN.fLevel:REAL64=1,2,3", "MAIN.nCount:INT16=5,6,7" });
                var wizard = ExportWizardVerb.Run(host.Project, "DB", Path.Combine(folder, "db"));
                Assert.Equal(new[] { "DBSelectTypeVM", "DBCreateNewTablesVM", "DBCSVFinishVM" }, wizard.OpenViewModels.Skip(3).Select(p => p.GetType().Name));
                Assert.True(wizard.Close);
                Assert.True(ApiSteps.Export(host.Project, wizard.ExportKonfig));
            }
            var lines = File.ReadAllLines(Directory.GetFiles(folder, "*.csv").Single());
            Assert.Equal(";fLevel;nCount", lines[1]);
            // the two are written one after the other, so a sample may fall between them
            var expected = new[] { "1;5", "2;6", "3;7" };
            Assert.Equal(expected, Steps(lines.Skip(2).Select(l => l.Substring(l.IndexOf(';') + 1))).Where(expected.Contains));
        }

        [Fact]
        public void AnotherFormatChosenAfterGoingBackReplacesTheFormatsPages()
        {
            string path = Path.Combine(ScopeApi.ScopeApiJobTests.TempDir(), "wizard.csv");
            using (var host = new ApiHost("10.1.1.30.1.1", new[] { "MAIN.fLevel:REAL64" }))
            {
                // a recorded project (a project without a record gets a reusable configuration, without the time page)
                ApiExportVerb.Record(host, 100, new[] { "MAIN.fLevel:REAL64=1,2" });
                var wizard = ExportWizardVerb.Run(host.Project, "CSV", path);
                Assert.IsType<CSVFinishVM>(wizard.SelectedOpenViewModel);
                wizard.MenueVM.SelectedPoint = 0;
                Assert.IsType<FormatSelectorVM>(wizard.SelectedOpenViewModel);
                Assert.True(ExportWizardVerb.Step(wizard, "BIN"));
                Assert.Equal(new[] { "FormatSelectorVM", "MemberSelectorVM", "TimeSelectorVM", "BINPropertySelectorVM", "BINFinishVM" },
                    wizard.OpenViewModels.Select(p => p.GetType().Name));
                // the finish page gives the file the new format's extension
                Assert.Equal("wizard.svb", ((FinishVM)wizard.SelectedOpenViewModel).FileName);
                Assert.Equal(TwinCAT.Scope2.Communications.ExportFormat.BIN, wizard.ExportKonfig.Format);
            }
        }

        /// <summary>The values one after the other, each once.</summary>
        [Fact]
        public void SqlWizardFillsANewTableOnTheServerPickedWithTheRowTimesAndValues()
        {
            string config = Path.Combine(ScopeApi.ScopeApiJobTests.TempDir(), "dbsrv.xml");
            File.Copy(ScopeCommunications.ScopeCommunicationsJobTests.Data("dbsrv-2.xml"), config);
            var id = new TwinCAT.Ads.AmsNetId("10.1.1.32.1.1");
            using (var server = new TF6420DBSrv.ADSCommunication.TF6420Server(id, config))
            using (var host = new ApiHost("10.1.1.32.1.1", new[] { "MAIN.fLevel:REAL64", "MAIN.nCount:INT16" }))
            {
                ApiExportVerb.Record(host, 150, new[] { "MAIN.fLevel:REAL64=1,2,3", "MAIN.nCount:INT16=5,6,7" });
                var wizard = ExportWizardVerb.Run(host.Project, "SQL", config, id);
                Assert.Equal(new[] { "DBSelectTypeVM", "DBPropertySelectorVM", "DBCreateNewTablesVM", "DBSQLFinishVM" }, wizard.OpenViewModels.Skip(3).Select(p => p.GetType().Name));
                Assert.True(wizard.Close);
                Assert.True(ApiSteps.Export(host.Project, wizard.ExportKonfig));
                // the new table: the wizard's time column first, then a column named after each channel
                var table = server.GetTables(1).Single(t => t.Name == "YT_Chart");
                Assert.Equal(new[] { "", "fLevel", "nCount" }, table.Columns.Select(c => c.Name));
                var times = table.Rows.Select(r => System.Convert.ToInt64(r[0])).ToList();
                Assert.All(times.Skip(1).Zip(times, (t, p) => t - p), d => Assert.True(d > 0));
                var expected = new[] { "1/5", "2/6", "3/7" };
                Assert.Equal(expected, Steps(table.Rows.Select(r => System.Convert.ToDouble(r[1]) + "/" + System.Convert.ToDouble(r[2]))).Where(expected.Contains));
            }
        }

        private static string[] Steps(System.Collections.Generic.IEnumerable<string> values)
        {
            return values.Aggregate(new System.Collections.Generic.List<string>(), (l, p) => { if (l.Count == 0 || l[l.Count - 1] != p) l.Add(p); return l; }).ToArray();
        }
    }
}
