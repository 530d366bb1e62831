using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using TwinCAT.IoT.MQTT;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.Communications.ScopeStatistics;
using TwinCAT.Scope2.Communications.TargetDefinitions;
using TwinCAT.TargetBrowser.Definition;
using TwinCAT.TargetBrowser.Utilities.Units;
using Xunit;

namespace Tests.ScopeCommunications
{
    /// <summary>Tests of the scope communications library, run the way the example runs it.</summary>
    public class ScopeCommunicationsJobTests
    {
        /// <summary>
        /// Walks up from the test binaries to the folder holding Suite.slnx. If no folder holds it,
        /// GetDirectoryName returns null at the root and Path.Combine throws ArgumentNullException.
        /// </summary>
        internal static string Data(string name)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "Suite.slnx")))
                dir = Path.GetDirectoryName(dir);
            return Path.Combine(dir, "examples", "Scope", "data", name);
        }

        internal static string TempPath(string name)
        {
            // Each call makes a new folder, so tests never see each other's files.
            string dir = Path.Combine(Path.GetTempPath(), "scope-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, name);
        }

        [Fact]
        public void OlderConfigurationIsUpgradedAndSavedToANewPath()
        {
            var scope = (ScopeViewSerializable)ScopeXmlSerializer.ReadScope(Data("press-1.0.0.3.tcscope"));
            Assert.Equal("1.0.0.7", scope.Version);
            var channels = scope.Charts[0].YAxes[0].Channels;
            Assert.Equal(new[] { Scope2DataType.REAL64, Scope2DataType.INT16, Scope2DataType.REAL32, Scope2DataType.UINT32, Scope2DataType.REAL64 },
                channels.Select(c => c.Acquisition.DataType).ToArray());
            Assert.Equal(2500u, channels[2].Acquisition.SampleTime);
            Assert.Empty(scope.Charts[1].XYAxes[0].Channels);
            Assert.Equal("Cushion", scope.Charts[1].XYAxes[0].XYChannels[0].Name);
            Assert.True(scope.Charts[0].Style.EnabledButtons.HasFlag(ButtonsEnabled.OverviewButton | ButtonsEnabled.PanXButton | ButtonsEnabled.CursorButton));

            string file = TempPath("saved.tcscope");
            ScopeXmlSerializer.WriteScope(scope, file);
            // Comparing the serialized text covers every field written, not only the ones asserted
            // above.
            Assert.Equal(ScopeXmlSerializer.WriteScopeToString(scope), ScopeXmlSerializer.WriteScopeToString(ScopeXmlSerializer.ReadScope(file)));
        }

        [Fact]
        public void StatisticsCountChannelsTypesTimesAndSizesAndShowInTheViews()
        {
            var model = new ScopeStatisticsModel(Data("press-1.0.0.3.tcscope"));
            Assert.Equal(2, model.General.ChartCount);
            // Six channels in all, 5 enabled and 1 disabled. The view shows them as "5/ 1".
            Assert.Equal(5, model.General.ChannelCountEnabled);
            Assert.Equal(1, model.General.ChannelCountDisabled);
            Assert.Equal(6, model.DataTypes.TotalCollectedVariables);
            Assert.Equal(7, model.DataTypes.TotalVariables);
            Assert.Equal(new[] { "0.25ms", "1ms", "10ms" }, model.Details.DataTypeInfos.Select(d => d.SampleTime));
            Assert.Equal("41.8 kB/s", model.DataSize.DataStream);
            Assert.Equal("2.45 MB", model.DataSize.MemorySize);
            Assert.Equal(new[] { "127.0.0.1.1.1", "5.12.34.56.1.1" }, model.Targets.TargetInformation.Select(t => t.AMSNetId));
            Assert.Equal("0.25ms", model.Times.MinSampleTime);

            // WinForms controls are created and shown on the UI thread.
            Tests.UiThread.Run(() =>
            {
                using (var form = new Form())
                {
                    var general = new General();
                    form.Controls.Add(general);
                    form.Show();
                    general.GeneralValue = model.General;
                    DataGridView grid = general.Controls.OfType<DataGridView>().Single();
                    Assert.Equal("5/ 1", grid[0, 2].Value);
                    Assert.Equal(1, grid[0, 9].Value);
                }
            });
        }

        [Fact]
        public void ServerMessagesDecodeToWhatWasEncoded()
        {
            var connect = new ConnectScopeWriteData(RunMode.ClientStart, StopMode.AutoStop, "work", true, false, "5.12.34.56.1.1", "press", 7);
            var connectBack = new ConnectScopeWriteData(connect.ToAdsBuffer());
            // OldConnectionID is not passed to the constructor and decodes as -1.
            Assert.Equal(new object[] { RunMode.ClientStart, "work", "5.12.34.56.1.1", "press", 7, -1 },
                new object[] { connectBack.StartMode, connectBack.ServerWorkFolder, connectBack.NetIDString, connectBack.ClientName, connectBack.ProtocollVersion, connectBack.OldConnectionID });

            var scope = ScopeXmlSerializer.ReadScope(Data("press-1.0.0.3.tcscope"));
            IScopeChannelAcquisition force = scope.Charts[0].YAxes[0].Channels[2].Acquisition;
            byte[] bytes = new ChannelDescription(force).ToAdsBuffer();
            var back = new ChannelDescription(bytes);
            Assert.Equal("MAIN.fForce", back.AdsSymbolName);
            Assert.True(back.UseOversampling);
            Assert.Equal(4u, back.OversamplingRate);
            // Encoding the decoded description gives the same bytes back.
            Assert.Equal(bytes, back.ToAdsBuffer());

            var ops = new floatSampleOperations();
            // Samples sit at times 0, 100, 200 and 300. The maximum 5 occurs at indexes 1 and 3,
            // and the first is reported.
            var block = new DataBlock<float>(3, new[] { 1f, 5f, -2f, 5f }.Select((v, i) => new DataPoint<float>(i * 100L, v)), 0, 400, 100, ops);
            var blockBack = new DataBlock<float>(block.ToAdsBuffer(), ops);
            Assert.Equal(new[] { 1f, 5f, -2f, 5f }, blockBack.Samples.Select(s => s.yValue));
            Assert.Equal(1, blockBack.IndexOfMaxValue);
            Assert.Equal(2, blockBack.IndexOfMinValue);
        }

        [Fact]
        public void TargetDefinitionsAreReadAndCompared()
        {
            var targets = new TargetDefinitionCollection(XElement.Load(Data("targets.xml")));
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, targets.Ids);
            var ads = (TargetDefinition_AdsInputSource)targets[1];
            Assert.Equal(851, ads.AmsAddress.Port);
            Assert.Equal(new ulong[] { 10000, 100000 }, ads.ContextCycleTimes.Select(c => c.CycleTime));
            // The default comparison passes where the All settings find a difference, so the
            // default checks fewer fields.
            Assert.True(ads.Compare(targets[2]));
            Assert.False(ads.Compare(targets[2], TargetDefinitionContentSettings.All));
            Assert.False(ads.Compare(targets[6]));

            var file = (TargetDefinition_IotFileInputSource)targets[4];
            RecordTimeRange shift = file.Records.First();
            Assert.Equal("Early shift", shift.Record.Alias);
            Assert.Equal(2, shift.Selections.Count);
            Assert.Equal("D-17", shift.Record.Tags.Single(t => t.Name == "Die").Value);
            foreach (TargetDefinition_InputSource target in targets)
                Assert.True(target.Compare((TargetDefinition_InputSource)target.Clone(), TargetDefinitionContentSettings.All));
            Assert.Equal(shift, RecordTimeRange.ConvertFromXml(shift.WriteXElement().ToString()));
        }

        [Fact]
        public void DataTypesMapBetweenPlcNamesAndSampleBlocks()
        {
            Assert.Equal(Scope2DataType.REAL64, DataTypeConverter.FromString("LREAL"));
            // STRING(20) takes 21 bytes: the 20 characters plus the terminating zero. Lower case
            // is accepted and written back in upper case.
            Assert.Equal(21, DataTypeConverter.FromString("STRING(20)").Size());
            Assert.Equal("STRING(20)", DataTypeConverter.FromString("string(20)").GetTcTypeName());
            Assert.Equal(Scope2DataType.UINT16, DataTypeConverter.TypeToScope2Datatype(typeof(ushort)));
            Assert.Equal(TypeCode.SByte, Scope2DataType.INT8.ToTypeCode());

            ISampleOperations<uint> ops = SampleOperations.InitSampleOperations<uint>();
            var stream = new MemoryStream();
            // 3 values of 4 bytes each make 12 bytes. The stream is rewound before reading.
            ops.WriteBlock(new BinaryWriter(stream), new uint[] { 7, 0, uint.MaxValue });
            stream.Position = 0;
            Assert.Equal(12, stream.Length);
            Assert.Equal(new uint[] { 7, 0, uint.MaxValue }, ops.ReadBlock(new BinaryReader(stream), 3));
        }

        [Fact]
        public void UnitsScaleAndCollectByBaseUnit()
        {
            Unit pressure = Unit.ReadBaseUnitAttribute("Pressure;0.01;0;kilo");
            // With the factor 0.01, 1250 scales to 12.5; applying the kilo prefix gives 0.0125.
            Assert.Equal(12.5, pressure.Scale(1250), 9);
            Assert.Equal(0.0125, pressure.Scale(1250, (int)pressure.Prefix), 9);
            Assert.Equal("kPa", pressure.PrefixSymbol + pressure.Symbol);

            var dictionary = new TwinCAT.Scope2.Communications.Dictionary<Unit>(Unit.DefaultCollection());
            dictionary.Add(pressure);
            // Units are grouped by base unit, so pressure lists the default Pa followed by the
            // added kPa.
            Assert.Equal(new[] { "Pa", "kPa" }, dictionary[eUnitBase.Pressure].Select(u => u.PrefixSymbol + u.Symbol));
            Assert.Contains(pressure, dictionary.ToList());
        }

        [Fact]
        public void AutoDeleteRemovesFilesOverCapacityAndOverAge()
        {
            string dir = Path.GetDirectoryName(TempPath("x"));
            var now = DateTime.Now;
            // Five files, aged 5, 4, 3, 2 and 0 days.
            foreach (int days in new[] { 5, 4, 3, 2, 0 })
                File.WriteAllText(Path.Combine(dir, "rec" + days + ".svdx"), "");
            using (var autoDelete = new AutoDelete { Capacity = 4, AutoDeleteMode = AutoDeleteMode.CapacityOrOlderThan })
            {
                foreach (int days in new[] { 5, 4, 3, 2, 0 })
                    autoDelete.AddFiles(now.AddDays(-days), Path.Combine(dir, "rec" + days + ".svdx"));
                // Capacity 4 removes the oldest file once the fifth is added.
                Assert.False(File.Exists(Path.Combine(dir, "rec5.svdx")));
                // The age timer starts only now, so it does not race the adds above.
                autoDelete.OlderThan = 60 * 60 * 60;
                // Polls for up to 30 s (300 × 100 ms) until only two files are left.
                for (int i = 0; i < 300 && Directory.GetFiles(dir).Length > 2; i++)
                    Thread.Sleep(100);
            }
            Assert.Equal(new[] { "rec0.svdx", "rec2.svdx" }, Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(n => n));
        }

        [Fact]
        public void ExporterSettingsAndRecordedFileHeaderAreSavedAndRead()
        {
            // The "new" folder does not exist yet, so Save has to create it.
            string settingsFile = TempPath(Path.Combine("new", "ExporterSettings.xml"));
            var csv = new CSVProperties { Seperator = CSVSeperator.Semicolon, DecimalMark = ".", HeaderKonfiguration = HeaderKonfig.StandardBIN };
            // Saving twice to one file keeps the CSV settings of the first call next to the TDMS
            // settings of the second. The stored path is the folder of the last FilePath.
            Assert.True(new ExporterSettings().Save(settingsFile, new ExportKonfiguration { Format_Properties = csv, FilePath = "/data/export/run.csv", Silent = true }));
            Assert.True(new ExporterSettings().Save(settingsFile, new ExportKonfiguration { Format_Properties = new TDMSProperties { Author = "line 1" }, FilePath = "/data/tdms/run.tdms" }));
            var settings = new ExporterSettings();
            Assert.True(settings.Load(settingsFile));
            Assert.Equal(';', settings.CsvProperties.SeperatorChar);
            Assert.Equal(HeaderKonfig.StandardBIN, settings.CsvProperties.HeaderKonfiguration);
            Assert.Equal("line 1", settings.TdmsProperties.Author);
            // GetDirectoryName is applied to the expected value too, so the separators match the
            // platform.
            Assert.Equal(Path.GetDirectoryName("/data/tdms/run.tdms"), settings.FilePath);

            // A header for two channels. Channel 1 gets handle 7, which IndexOf finds again after
            // the round trip.
            var header = new DataConfigFileHeader(2) { ConfigStart = 140, ConfigSize = 900 };
            header.ChannelInfos[1].Handle = 7;
            header.ChannelInfos[1].ChannelStart = 60;
            header.ChannelInfos[1].ChannelSize = 80;
            var read = new DataConfigFileHeader(new MemoryStream(header.ToBuffer()));
            Assert.Equal(new long[] { 140, 900, 2, 60, 80 }, new long[] { read.ConfigStart, read.ConfigSize, read.Channels, read.ChannelInfos[1].ChannelStart, read.ChannelInfos[1].ChannelSize });
            Assert.Equal(1, read.IndexOf(7));
        }
    }
}
