using System.IO;
using System.Linq;
using Examples.Scope;
using TwinCAT.Ads;
using TwinCAT.Measurement.Scope.API.Export;
using TwinCAT.Scope2.Communications;
using Xunit;

namespace Tests.ScopeRecord
{
    /// <summary>The database export of a recorded scope project into the TF6420 database server stand-in.</summary>
    [Collection("Scope client")]
    public class DbExportTests
    {
        [Fact]
        public void SqlExportFillsTheTableWithTheRecordedRows()
        {
            string config = Path.Combine(ScopeApi.ScopeApiJobTests.TempDir(), "dbsrv.xml");
            File.Copy(ScopeCommunications.ScopeCommunicationsJobTests.Data("dbsrv-2.xml"), config);
            using (var server = new TF6420DBSrv.ADSCommunication.TF6420Server(new AmsNetId("10.1.1.11.1.1"), config))
            using (var host = new ApiHost("10.1.1.11.1.1", new[] { "MAIN.fLevel:REAL64", "MAIN.nCount:INT16" }))
            {
                ApiExportVerb.Record(host, 150, new[] { "MAIN.fLevel:REAL64=1,2,3", "MAIN.nCount:INT16=5,6,7" });
                var properties = new DataBaseProperties(new AmsNetId("10.1.1.11.1.1"), 1, true, false);
                var table = new DataBaseTableDefinition { Title = "Levels" };
                table.Columns.Add(new DataBaseColumnDefintion("fLevel", "fLevel"));
                table.Columns.Add(new DataBaseColumnDefintion("nCount", "nCount"));
                properties.Tables.Add(table);
                var export = new ExportConfiguration { Format_Properties = properties, IncludeAllChannels = true, Silent = true };
                // the SQL export is refused at the licence check; its exporter runs behind it
                Assert.NotNull(ApiSteps.Refusal(host.Project, () => host.Project.Export(export)));
                Assert.True(ApiSteps.Export(host.Project, export));
                var rows = server.GetTables(1).Single(t => t.Name == "Levels").Rows;
                // the two symbols are written one after the other: each column's changes are compared on their own
                var level = rows.Select(r => System.Convert.ToDouble(r[0])).ToList();
                var count = rows.Select(r => System.Convert.ToDouble(r[1])).ToList();
                Assert.Equal(new[] { 1.0, 2, 3 }, level.Where((v, n) => n == 0 || level[n - 1] != v));
                Assert.Equal(new[] { 5.0, 6, 7 }, count.Where((v, n) => n == 0 || count[n - 1] != v));
            }
        }

        // An unsigned channel goes into a signed column of its width; a second export takes that table again.
        [Fact]
        public void SqlExportOfAnUnsignedChannelReusesTheMatchingTable()
        {
            string config = Path.Combine(ScopeApi.ScopeApiJobTests.TempDir(), "dbsrv.xml");
            File.Copy(ScopeCommunications.ScopeCommunicationsJobTests.Data("dbsrv-2.xml"), config);
            using (var server = new TF6420DBSrv.ADSCommunication.TF6420Server(new AmsNetId("10.1.1.13.1.1"), config))
            using (var host = new ApiHost("10.1.1.13.1.1", new[] { "MAIN.nCount:UINT16" }))
            {
                ApiExportVerb.Record(host, 150, new[] { "MAIN.nCount:UINT16=5,6" });
                var properties = new DataBaseProperties(new AmsNetId("10.1.1.13.1.1"), 1, false, false);
                var table = new DataBaseTableDefinition { Title = "Counts" };
                table.Columns.Add(new DataBaseColumnDefintion("nCount", "nCount"));
                properties.Tables.Add(table);
                var export = new ExportConfiguration { Format_Properties = properties, IncludeAllChannels = true, Silent = true };
                Assert.True(ApiSteps.ExportBehindCheck(host.Project, export));
                int rows = server.GetTables(1).Single(t => t.Name == "Counts").Rows.Count;
                Assert.True(ApiSteps.Export(host.Project, export));
                Assert.Equal(new[] { "Counts" }, server.GetTables(1).Select(t => t.Name).Where(n => n.StartsWith("Counts")));
                Assert.Equal(2 * rows, server.GetTables(1).Single(t => t.Name == "Counts").Rows.Count);
            }
        }
    }
}
