using System.IO;
using System.Linq;
using System.Threading;
using Examples.Scope;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.Export;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.Communications.TargetDefinitions;
using Xunit;

namespace Tests.ScopeRecord
{
    /// <summary>A record saved as .svdx and opened again: its data replayed by the local Scope Server stand-in.</summary>
    [Collection("Scope client")]
    public class SvdxTests
    {
        [Fact]
        public void SavedRecordLoadsBackWithItsValues()
        {
            string path = Path.Combine(ScopeApi.ScopeApiJobTests.TempDir(), "rec.svdx"), csv = Path.ChangeExtension(path, ".csv");
            using (var host = new ApiHost("10.1.1.4.1.1", new[] { "MAIN.fLevel:REAL64", "MAIN.nCount:INT16" }))
            {
                ApiExportVerb.Record(host, 150, new[] { "MAIN.fLevel:REAL64=1,2,3", "MAIN.nCount:INT16=5,6,7" });
                Assert.Equal(ScopeViewState.Reply, host.Project.ScopeState);
                // a .NET integration: refused at the licence check; the steps behind it save
                Assert.NotNull(ApiSteps.Refusal(host.Project, () => host.Project.SaveData(path)));
                ApiSteps.SaveData(host.Project, path);
                using (var loaded = new ScopeProject { HandleExceptions = false })
                {
                    loaded.SetFromFile(path);
                    Assert.Equal(ScopeViewState.Reply_SVDX, loaded.ScopeState);
                    Assert.True(loaded.Export(new ExportConfiguration { Format_Properties = new CSVProperties(), FilePath = csv, IncludeAllChannels = true, Silent = true }));
                }
            }
            var rows = File.ReadAllLines(csv).Where(l => l.Length > 0 && char.IsDigit(l[0])).Select(l => l.Split('\t')).ToList();
            // each column's changes on its own: the two symbols are written one after the other
            string Changes(int column) => string.Join(",", rows.Select(r => r[column]).Where((v, n) => n == 0 || rows[n - 1][column] != v));
            Assert.Equal("1,2,3/5,6,7", Changes(1) + "/" + Changes(3));
        }

        [Fact]
        public void ARecordFileThatCannotBeReadIsReportedAsAnError()
        {
            string path = Path.Combine(ScopeApi.ScopeApiJobTests.TempDir(), "cut.svdx");
            File.WriteAllBytes(path, new byte[0]);
            var provider = new SvdxFileRecordProvider(path, new RecordsContainer());
            RecordsEventArgs received = null;
            var done = new ManualResetEventSlim();
            provider.RecordsReceived += (s, e) => { received = e; done.Set(); };
            provider.GetRecords();
            Assert.True(done.Wait(10000));
            Assert.True(received.Error);
            Assert.Empty(received.Records);
        }
    }
}
