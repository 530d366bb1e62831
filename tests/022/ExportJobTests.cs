using System;
using System.IO;
using System.Linq;
using System.Threading;
using Examples.Scope;
using TF6420DBSrv.ADSCommunication;
using TwinCAT.Ads;
using TwinCAT.Measurement.Export.Utilities;
using Xunit;

namespace Tests.Export
{
    public class ExportJobTests
    {
        internal const string Axis =
            "time;Axis.fPos:LREAL;Axis.nState:DINT;Axis.sName:STRING(20);aTemp[0]:REAL;aTemp[1]:REAL;aTemp[2]:REAL;bOn:BOOL\n" +
            "1700000000.000;0.5;1;Start;20.5;21;21.5;1\n1700000000.001;1.25;1;Ramp;20.75;21.25;21.75;1\n" +
            "1700000000.002;2;2;Run;21;21.5;22;0\n1700000000.003;2.75;2;Run;21.25;21.75;22.25;0\n" +
            "1700000000.004;3.5;3;Stop;21.5;22;22.5;1\n1700000000.005;4.25;3;Stop;21.75;22.25;22.75;1\n" +
            "1700000000.006;5;0;Idle;22;22.5;23;0\n";
        internal const string Speeds = "time;nSpeed:DINT;fTorque:LREAL\n1700000000.00;100;1.5\n1700000000.01;120;1.75\n1700000000.02;150;2.25\n";

        internal static string Dir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "export-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        internal static TableSource Table(string dir, string text)
        {
            string path = Path.Combine(dir, "table.csv");
            File.WriteAllText(path, text);
            var table = new TableSource(path);
            table.Init();
            return table;
        }

        [Fact]
        public void CsvSinkWritesPropertiesChannelsAndRowsInBothTimeFormats()
        {
            string dir = Dir();
            using (var table = Table(dir, Speeds))
            {
                var config = new CSVSinkConfiguration { DestinationPath = Path.Combine(dir, "out.csv"), Seperator = ';', DecimalMark = ",", TimeFormat = CSVSinkConfiguration.TimeStampFormat.MS_SINCE_START };
                Assert.True(ExportRun.Run(table, config, table.StartTime, table.EndTime));
                string expected = "Path;" + Path.Combine(dir, "table.csv") + "\n\nColumn;1;2\n\n0;100;1,5\n10;120;1,75\n20;150;2,25";
                Assert.Equal(expected, File.ReadAllText(config.DestinationPath).Replace("\r\n", "\n"));

                config.TimeFormat = CSVSinkConfiguration.TimeStampFormat.FileTime;
                Assert.True(ExportRun.Run(table, config, table.StartTime, table.EndTime));
                Assert.EndsWith("\n" + (table.StartTime + 200000) + ";150;2,25", File.ReadAllText(config.DestinationPath));
            }
        }

        [Fact]
        public void IotSinkSplitsBySampleCountAndTheSourceReadsTheSameValuesBack()
        {
            string dir = Dir();
            using (var table = Table(dir, Axis))
            {
                var config = new IotFileSinkConfiguration { DestinationPath = Path.Combine(dir, "iot"), MaxSampleCount = 3 };
                Assert.True(ExportRun.Run(table, config, table.StartTime, table.EndTime));
                Assert.Equal(3, Directory.GetFiles(config.ExportedFolder, "*.tay").Length);

                var names = table.SelectedChannels.Select(c => c.FullName).ToList();
                using (var source = new IoTFileSourceConfiguration(config.ExportedFolder, names).CreateSource(table.StartTime, table.EndTime))
                {
                    source.Init();
                    Assert.Equal(new[] { "Axis", "aTemp", "bOn" }, source.Channels.Select(c => c.FullName));
                    Assert.Equal(new[] { "Axis.fPos", "Axis.nState", "Axis.sName" }, source.Channels[0].SubChannels.Select(c => c.FullName));
                    Assert.True(source.Channels[1].IsArray);
                    Assert.Equal(3, source.Channels[1].ArrayLength);
                    Assert.Equal(TypeCode.Single, source.Channels[1].TypeCode);

                    bool withTime = true;
                    source.InitRead(source.SelectedChannels.ToArray(), table.StartTime, table.EndTime, ref withTime);
                    var read = source.ReadRowValues(CancellationToken.None, InterpolationMode.None).ToList();
                    table.InitRead(table.SelectedChannels.ToArray(), table.StartTime, table.EndTime, ref withTime);
                    var written = table.ReadRowValues(CancellationToken.None, InterpolationMode.None).ToList();
                    Assert.Equal(written.Count, read.Count);
                    for (int i = 0; i < read.Count; i++)
                        Assert.Equal(written[i], read[i]);

                    // The array spreads over three rows per sample; the single value is held (Stair).
                    var rows = source.ReadRowValues(CancellationToken.None, new IChannel[] { null, source.Channels[1], source.Channels[0].SubChannels[0] }, InterpolationMode.Stair).ToList();
                    Assert.Equal(21, rows.Count);
                    Assert.Equal(new object[] { table.StartTime + 13333, 21.25f, 1.25 }, rows[4]);
                }
            }
        }

        [Fact]
        public void IotSinkWritesATableWhoseLastSampleFillsTheFile()
        {
            string dir = Dir();
            using (var table = Table(dir, Speeds))
            {
                var config = new IotFileSinkConfiguration { DestinationPath = Path.Combine(dir, "iot"), MaxSampleCount = 3 };
                Assert.True(ExportRun.Run(table, config, table.StartTime, table.EndTime));
                Assert.Single(Directory.GetFiles(config.ExportedFolder, "*.tay"));
            }
        }

        [Fact]
        public void SqlSinkCreatesAppendsAndOverwritesTablesOnTheServer()
        {
            string dir = Dir();
            string configFile = Path.Combine(dir, "dbsrv.xml");
            File.WriteAllText(configFile, "<Configuration><BaseConfig><DataStores><Databases><Database Type=\"2\" Name=\"Plant\"><DBId>1</DBId></Database></Databases></DataStores></BaseConfig></Configuration>");
            var netId = new AmsNetId("10.20.30.40.1.1");
            using (var server = new TF6420Server(netId, configFile))
            using (var table = Table(dir, Speeds.Replace("fTorque", "aTorque[0]")))
            {
                Func<TableMode, bool> export = mode => ExportRun.Run(table, new SqlSinkConfiguration { NetID = netId, DBID = 1, TableName = "Speeds", Mode = mode, IncludeTime = true }, table.StartTime, table.EndTime);
                Assert.True(export(TableMode.Create));
                var created = server.GetTable(1, "Speeds");
                Assert.Equal(new[] { "Time", "nSpeed", "aTorque0" }, created.Columns.Select(c => c.Name));
                Assert.Equal(new object[] { table.StartTime + 100000, 120, 1.75 }, created.Rows[1]);

                Assert.True(export(TableMode.Create));
                Assert.Equal(new[] { "Speeds", "Speeds_1" }, server.GetTables(1).Select(t => t.Name));
                Assert.True(export(TableMode.CreateOrAppend));
                Assert.Equal(6, server.GetTable(1, "Speeds").Rows.Count);
                Assert.True(export(TableMode.Overwrite));
                Assert.Equal(3, server.GetTable(1, "Speeds").Rows.Count);
                Assert.Equal(2, server.GetTables(1).Count);
            }
        }
    }
}
