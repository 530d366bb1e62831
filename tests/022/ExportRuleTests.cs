using System;
using System.IO;
using System.Linq;
using System.Threading;
using Examples.Scope;
using TF6420DBSrv.ADSCommunication;
using TwinCAT.Ads;
using TwinCAT.IoT.Communication.Stream;
using TwinCAT.Measurement.Export.Utilities;
using Xunit;

namespace Tests.Export
{
    public class ExportRuleTests
    {
        [Fact]
        public void InterpolationSpreadsArraysAndFillsTheRowsBetween()
        {
            var values = new[] { 2, 4 };
            Assert.Equal(new object[] { 2, null, 4, null }, InterpolationHelper.InterpolateValues(values, InterpolationMode.None, 4));
            Assert.Equal(new object[] { 2, 2, 4, 4 }, InterpolationHelper.InterpolateValues(values, InterpolationMode.Stair, 4));
            Assert.Equal(new object[] { 2, 3, 4, 4 }, InterpolationHelper.InterpolateValues(values, InterpolationMode.Linear, 4));
            Assert.Equal(new object[] { "a", "a", "b", "b" }, InterpolationHelper.InterpolateValues(new[] { "a", "b" }, InterpolationMode.Linear, 4));
            Assert.Equal(new object[] { 1.5, 1.5, 1.5 }, InterpolationHelper.InterpolateValues(1.5, InterpolationMode.Linear, 3));
            Assert.Equal(new object[] { 1000L, 1025L, 1050L, 1075L }, InterpolationHelper.InterpolateTimeLine(1000, 100, 4));
        }

        [Fact]
        public void IotSinkSplitsBySizeAndCompressedRelativeFilesReadBack()
        {
            string dir = ExportJobTests.Dir();
            using (var table = ExportJobTests.Table(dir, ExportJobTests.Axis))
            {
                var bySize = new IotFileSinkConfiguration { DestinationPath = Path.Combine(dir, "size"), MaxFileSize = 150, AppendLayoutFolder = true };
                Assert.True(ExportRun.Run(table, bySize, table.StartTime, table.EndTime));
                Assert.StartsWith(Path.Combine(dir, "size", "Layout_"), bySize.ExportedFolder);
                Assert.Equal(4, Directory.GetFiles(bySize.ExportedFolder, "*.tay").Length);

                var packed = new IotFileSinkConfiguration
                {
                    DestinationPath = Path.Combine(dir, "zlib"), Compression = TcIoTBinaryStreamHeader.AnalyticsCompressionMethod.ZLIB,
                    HeaderFlags = TcIoTBinaryStreamHeader.AnalyticsStreamHeaderFlags.RelativeTimestamps
                };
                Assert.True(ExportRun.Run(table, packed, table.StartTime, table.EndTime));
                using (var source = new IoTFileSource(new IoTFileSourceConfiguration(packed.ExportedFolder, new[] { "Axis.sName", "aTemp[2]" }), table.StartTime, table.EndTime))
                {
                    source.Init();
                    bool withTime = true;
                    source.InitRead(source.SelectedChannels.ToArray(), table.StartTime, table.EndTime, ref withTime);
                    var last = source.ReadRowValues(CancellationToken.None, InterpolationMode.None).Last();
                    Assert.Equal(new object[] { table.EndTime, "Idle", 23f }, last);
                }
            }
        }

        [Fact]
        public void IotSourceLeavesOutUnknownSymbolsAndReadsTheRangeWithBothEnds()
        {
            string dir = ExportJobTests.Dir();
            using (var table = ExportJobTests.Table(dir, ExportJobTests.Axis))
            {
                var config = new IotFileSinkConfiguration { DestinationPath = Path.Combine(dir, "iot") };
                Assert.True(ExportRun.Run(table, config, table.StartTime, table.EndTime));
                long from = table.StartTime + 10000, to = table.StartTime + 30000;
                using (var source = new IoTFileSource(new IoTFileSourceConfiguration(config.ExportedFolder, new[] { "Axis.nState", "Axis.nMissing" }), from, to))
                {
                    source.Init();
                    Assert.Equal(new[] { "Axis.nState" }, source.SelectedChannels.Select(c => c.FullName));
                    bool withTime = true;
                    source.InitRead(source.SelectedChannels.ToArray(), from, to, ref withTime);
                    var rows = source.ReadRowValues(CancellationToken.None, InterpolationMode.None).ToList();
                    Assert.Equal(new[] { from, from + 10000, to }, rows.Select(r => (long)r[0]));
                    Assert.Equal(new object[] { 1, 2, 2 }, rows.Select(r => r[1]));
                }
            }
        }

        [Fact]
        public void CancelledCsvExportRemovesItsFile()
        {
            string dir = ExportJobTests.Dir();
            using (var table = ExportJobTests.Table(dir, ExportJobTests.Speeds))
            {
                var config = new CSVSinkConfiguration { DestinationPath = Path.Combine(dir, "out.csv") };
                Assert.False(ExportRun.Run(table, config, table.StartTime, table.EndTime, new CancellationToken(true)));
                Assert.False(File.Exists(config.DestinationPath));
            }
        }

        [Fact]
        public void SqlSinkRefusesUnknownDatabasesAndStringsAndAppendsOnlyToMatchingTables()
        {
            string dir = ExportJobTests.Dir();
            string configFile = Path.Combine(dir, "dbsrv.xml");
            File.WriteAllText(configFile, "<Configuration><Database Name=\"Plant\"><DBId>2</DBId></Database></Configuration>");
            var netId = new AmsNetId("10.20.30.41.1.1");
            using (var server = new TF6420Server(netId, configFile))
            using (var table = ExportJobTests.Table(dir, ExportJobTests.Speeds))
            {
                var config = new SqlSinkConfiguration { NetID = netId, DBID = 3, TableName = "Speeds", Mode = TableMode.CreateOrAppend };
                Assert.Throws<InvalidOperationException>(() => ExportRun.Run(table, config, table.StartTime, table.EndTime));

                config.DBID = 2;
                Assert.True(ExportRun.Run(table, config, table.StartTime, table.EndTime));
                config.IncludeTime = true;
                Assert.True(ExportRun.Run(table, config, table.StartTime, table.EndTime));
                Assert.Equal(new[] { 2, 3 }, new[] { "Speeds", "Speeds_1" }.Select(t => server.GetTable(2, t).Columns.Count));

                using (var text = ExportJobTests.Table(dir, "time;sName:STRING(10)\n1700000000;a\n"))
                    Assert.Throws<InvalidOperationException>(() => ExportRun.Run(text, config, text.StartTime, text.EndTime));

                // An unsigned channel is stored in the signed column of its width, and that table is taken again.
                config.TableName = "Counts";
                using (var counts = ExportJobTests.Table(dir, "time;nCount:UINT\n1700000000;5\n"))
                    for (int i = 0; i < 2; i++)
                        Assert.True(ExportRun.Run(counts, config, counts.StartTime, counts.EndTime));
                Assert.Equal(2, server.GetTable(2, "Counts").Rows.Count);
            }
        }
    }
}
