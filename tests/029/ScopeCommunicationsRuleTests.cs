using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using TwinCAT.IoT.MQTT;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.Communications.TargetDefinitions;
using TwinCAT.TargetBrowser.Definition;
using Xunit;
using Record = TwinCAT.TargetBrowser.Definition.Record;
using static Tests.ScopeCommunications.ScopeCommunicationsJobTests;

namespace Tests.ScopeCommunications
{
    /// <summary>The rules the jobs rest on: version upgrade, message layouts, target and record formats, samples.</summary>
    public class ScopeCommunicationsRuleTests
    {
        private static string Version105(string buttons) =>
            "<ScopeViewSerializable><Version>1.0.0.5</Version><Charts><ScopeChartSerializable><Style><EnabledButtons>" + buttons
            + "</EnabledButtons></Style><YAxes /><ChartType>XT</ChartType></ScopeChartSerializable></Charts></ScopeViewSerializable>";

        [Fact]
        public void UpgradedToolbarListsReadAsTheCurrentButtons()
        {
            const string old = "RunButton PauseButton Splitter1 DisplaywidthTextBox Splitter2 ScrollBackBig ScrollBackSmall ScrollForwardSmall ScrollForwardBig "
                + "Splitter3 PositionTextBox Splitter4 UndoButton RedoButton Splitter5 CursorButton PanButton ZoomButton UnzoomButton PanXYButton ZoomXYButton ZoomOutMaxButton OverviewButton";
            var scope = ScopeXmlSerializer.ReadScope(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(Version105(old))));
            Assert.Equal("1.0.0.7", scope.Version);
            ButtonsEnabled buttons = scope.Charts[0].Style.EnabledButtons;
            Assert.True(buttons.HasFlag(ButtonsEnabled.CursorButton | ButtonsEnabled.PanXButton | ButtonsEnabled.ZoomXButton | ButtonsEnabled.MasterLabel));
            Assert.False(buttons.HasFlag(ButtonsEnabled.PanYButton));
            // A customised list (other length) is kept as it was.
            var custom = ScopeXmlSerializer.ReadScope(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(Version105("RunButton PauseButton"))));
            Assert.Equal(ButtonsEnabled.RunButton | ButtonsEnabled.PauseButton, custom.Charts[0].Style.EnabledButtons);
        }

        [Fact]
        public void EmptyTextsOfALoadedConfigurationStayEmpty()
        {
            var scope = new ScopeViewSerializable();
            scope.Charts.Add(new ScopeChartSerializable());
            scope.Charts[0].YAxes.Add(new ScopeYAxisSerializable());
            scope.Charts[0].YAxes[0].Channels.Add(new ScopeChannelSerializable());
            string file = TempPath("empty.tcscope");
            ScopeXmlSerializer.WriteScope(scope, file);
            ScopeXmlSerializer.WriteScope(ScopeXmlSerializer.ReadScope(file), file);
            IScopeChannelAcquisition acquisition = ScopeXmlSerializer.ReadScope(file).Charts[0].YAxes[0].Channels[0].Acquisition;
            Assert.Equal("", acquisition.MqttConnectionSettings.Broker);
            Assert.Equal("", acquisition.OpcUaAddress.ServerUrl);
        }

        [Fact]
        public void HistoricalMqttChannelKeepsRecordsAndBrokerOnTheWire()
        {
            var start = new DateTime(2024, 3, 4, 6, 0, 0, DateTimeKind.Local);
            var records = new List<RecordTimeRange>
            {
                new RecordTimeRange(new Record(11, new TimeRange(start, start.AddHours(8)), "Early shift"),
                    new List<TimeRange> { new TimeRange(start.AddHours(1), start.AddHours(2)) })
            };
            var settings = new ConnectionSettings { Broker = "localhost", BrokerPort = 1884 };
            var acquisition = new ScopeChannelAcquisitionSerializable("127.0.0.1.1.1", "localhost", "press/line1", Guid.NewGuid(), "fPressure",
                Scope2DataType.REAL64, 16, 10000, settings, records);
            var description = new ChannelDescription(acquisition);
            var back = new ChannelDescription(description.ToAdsBuffer());

            Assert.Equal(-1, back.TargetPort);
            Assert.Equal(DataAccessMode.SourceType.Stream, back.DataAccess.Source);
            Assert.Equal("press/line1", back.MqttTarget.Topic);
            Assert.Equal(1884, back.MqttTarget.ConnectionString.BrokerPort);
            Assert.True(back.MqttTarget.Equals(description.MqttTarget));
            RecordTimeRange record = back.MqttTarget.Records.Single();
            Assert.Equal("Early shift", record.Record.Alias);
            Assert.Equal(start.AddHours(1), record.Selections.Single().StartTime);
            Assert.Equal(16u, back.MqttValueByteOffset);
        }

        [Fact]
        public void ChannelDescriptionOfAnOlderClientLeavesTheLaterFieldsAtTheirDefaults()
        {
            var acquisition = new ScopeChannelAcquisitionSerializable { SymbolName = "MAIN.nCount", DataType = Scope2DataType.INT32, VariableSize = 4, ContextMask = 2 };
            byte[] bytes = new ChannelDescription(acquisition).ToAdsBuffer();
            // Up to the task context: port, type, size, handle, symbol flag, index group and
            // offset, oversampling settings, symbol name, task sample time, array flag, context.
            int oldLength = 4 + 4 + 4 + 4 + 1 + 4 + 4 + 1 + 4 + 1 + 1 + 12 + 1 + 1 + 4 + 1;
            var old = new ChannelDescription(bytes.Take(oldLength).ToArray());
            Assert.Equal("MAIN.nCount", old.AdsSymbolName);
            Assert.Equal(2, old.ContextMask);
            Assert.True(old.UseTaskContext);
            Assert.Equal(0L, old.TimeOffset);
            Assert.Equal("none", old.DataBaseTimestampColumn);
        }

        [Fact]
        public void MqttTargetDefinitionWritesTheStreamFormWhenItHasRecords()
        {
            var live = (TargetDefinition_MqttInputSource)TargetDefinition_Finder.GetTargetDefinition(XElement.Load(Data("targets.xml")).Elements("TargetInfo").ElementAt(2));
            Assert.Equal("localhost", live.Host);
            Assert.Null(live.FurtherMqttHistSettings);
            var start = new DateTime(2024, 3, 4, 6, 0, 0);
            live.Records.Add(new RecordTimeRange(new Record(1, new TimeRange(start, start.AddHours(1)), "run"), new TimeRange(start, start.AddMinutes(5))));
            XElement written = live.WriteXElement(TargetDefinitionContentSettings.All);
            Assert.NotNull(written.Element("MQTTAddress").Element("StreamSystemID"));

            var historical = (TargetDefinition_MqttInputSource)TargetDefinition_Finder.GetTargetDefinition(written);
            Assert.NotNull(historical.FurtherMqttHistSettings);
            Assert.Equal(1, historical.Records.Count);
            Assert.Equal(live.SystemId, historical.SystemId);
            Assert.True(live.Compare(historical, TargetDefinitionContentSettings.All));
            Assert.Null(TargetDefinition_Finder.GetTargetDefinition("<TargetInfo><Unknown /></TargetInfo>"));
            Assert.Throws<FormatException>(() => TargetDefinition_Finder.GetTargetDefinition("<TargetInfo><AmsAddress><AmsNetId>1.2.3.4.1.1</AmsNetId></AmsAddress></TargetInfo>"));
        }

        [Fact]
        public void RecordsOfTheOlderXmlLayoutAreReadWithASelectionOverTheRecord()
        {
            var record = RecordTimeRange.ConvertFromXml("<Record><Id>5</Id><Alias>old</Alias><TimeRange><StartTime>2024-03-04T06:00:00</StartTime>"
                + "<EndTime>2024-03-04T07:00:00</EndTime></TimeRange></Record>");
            Assert.Equal(5, record.Record.ID);
            Assert.Equal(new DateTime(2024, 3, 4, 6, 0, 0), record.Selections.Single().StartTime);
            Assert.Equal(TimeSpan.FromHours(1), record.Selections.Single().EndTime - record.Selections.Single().StartTime);
            Assert.Throws<FormatException>(() => RecordTimeRange.ConvertFromXml("<Record><Alias>no id</Alias></Record>"));
        }

        [Fact]
        public void TimeRangeInfoComesBackThroughTheXmlSerializer()
        {
            var serializer = new System.Xml.Serialization.XmlSerializer(typeof(AnalyticsTimeRangeInfo), new System.Xml.Serialization.XmlRootAttribute("TimeRange"));
            var text = new StringWriter();
            serializer.Serialize(text, new AnalyticsTimeRangeInfo(7, 1000, 2000));
            var back = (AnalyticsTimeRangeInfo)serializer.Deserialize(new StringReader(text.ToString()));
            Assert.Equal(7UL, back.Id);
            Assert.Equal(1000, back.StartTimeStamp);
            Assert.Equal(2000, back.EndTimeStamp);
        }

        [Fact]
        public void ArrayTypeXmlCountsFromTheLowerBound()
        {
            Assert.Contains("<Name>ARRAY [0..3] OF INT</Name><BitSize>64</BitSize>", Scope2DataType.INT16.GetArrayTypeXml(4, 0));
            Assert.Contains("<Name>ARRAY [1..4] OF INT</Name>", Scope2DataType.INT16.GetArrayTypeXml(4));
            Assert.Equal(Scope2DataType.VOID, DataTypeConverter.FromString("STRING(0)"));
            Assert.Equal(80, DataTypeConverter.FromSize(81).StringLength());
        }

        [Fact]
        public void ADintTypeGuidGivesA32BitSignedType()
        {
            Assert.Equal(Scope2DataType.INT32, DataTypeConverter.GUIDToScope2DataType(new Guid("18071995-0000-0000-0000-000000000009")));
        }

        [Fact]
        public void APickedVoidChannelIsWrittenAgainAsVoid()
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            writer.Write(10L); writer.Write(2);
            writer.Write(1); writer.Write((uint)Scope2DataType.VOID);
            writer.Write(2); writer.Write((uint)Scope2DataType.INT32); writer.Write(5);
            var read = new PickChannelValuesResponse(new PickChannelValuesResponse(stream.ToArray()).ToAdsBuffer());
            Assert.Equal(new object[] { null, 5 }, read.Values);
        }

        [Fact]
        public void StringSamplesTakeTheirSizeAndEndAtTheFirstZero()
        {
            var ops = new stringSampleOperations(6);
            var stream = new MemoryStream();
            ops.WriteBlock(new BinaryWriter(stream), new[] { new StringVar("ab"), new StringVar("toolong") });
            Assert.Equal(new byte[] { 97, 98, 0, 0, 0, 0, 116, 111, 111, 108, 111, 0 }, stream.ToArray());
            stream.Position = 0;
            Assert.Equal(new[] { "ab", "toolo" }, ops.ReadBlock(new BinaryReader(stream), 2).Select(s => s.Value));
        }

        [Fact]
        public void FilesRecordedAtTheSameTimeAreAllTrackedForDeletion()
        {
            string dir = Path.GetDirectoryName(TempPath("x"));
            var time = new DateTime(2024, 1, 1, 12, 0, 0);
            string[] files = new[] { "a.svdx", "b.svdx", "c.svdx" }.Select(n => Path.Combine(dir, n)).ToArray();
            foreach (string f in files) File.WriteAllText(f, "");
            using (var autoDelete = new AutoDelete { Capacity = 1, AutoDeleteMode = AutoDeleteMode.Capacity })
            {
                foreach (string f in files)
                    autoDelete.AddFiles(time, f);
            }
            Assert.Single(Directory.GetFiles(dir));
        }

        [Fact]
        public void SwitchingTheAgeLimitOffKeepsTheTrackedFiles()
        {
            string file = TempPath("rec.svdx");
            File.WriteAllText(file, "");
            using (var autoDelete = new AutoDelete { AutoDeleteMode = AutoDeleteMode.OlderThan, OlderThan = 3600 })
            {
                // Due in about three seconds, then the age limit is switched off.
                autoDelete.AddFiles(DateTime.Now.AddSeconds(-3597), file);
                autoDelete.OlderThan = 0;
                System.Threading.Thread.Sleep(4500);
                Assert.True(File.Exists(file));
            }
        }

        [Fact]
        public void EachRecordOfALoadedChannelKeepsItsOwnTagsAndSelections()
        {
            var start = new DateTime(2024, 3, 4, 6, 0, 0);
            var records = new[] { 1, 2 }.Select(i => new RecordTimeRange(
                new Record(i, new TimeRange(start, start.AddHours(i)), "run " + i, new TagCollection { new Tag("Die", "D-" + i) }),
                new List<TimeRange> { new TimeRange(start, start.AddMinutes(i)) })).ToList();
            var scope = new ScopeViewSerializable();
            scope.Charts.Add(new ScopeChartSerializable());
            scope.Charts[0].YAxes.Add(new ScopeYAxisSerializable());
            scope.Charts[0].YAxes[0].Channels.Add(new ScopeChannelSerializable
            {
                Acquisition = new ScopeChannelAcquisitionSerializable("127.0.0.1.1.1", "/data/press", "fPressure", Scope2DataType.REAL64, 0, 10000, records)
            });
            string file = TempPath("records.tcscope");
            ScopeXmlSerializer.WriteScope(scope, file);
            var read = ((ScopeViewSerializable)ScopeXmlSerializer.ReadScope(file)).Charts[0].YAxes[0].Channels[0].Acquisition.IotFileRecords;
            Assert.Equal(new[] { "D-1", "D-2" }, read.Select(r => r.Record.Tags.Single().Value));
            Assert.Equal(new[] { start.AddMinutes(1), start.AddMinutes(2) }, read.Select(r => r.Selections.Single().EndTime));
        }

        [Fact]
        public void AHeaderWithANegativeOrTooLargeChannelCountIsRejected()
        {
            var bytes = new DataConfigFileHeader(1).ToBuffer();
            BitConverter.GetBytes(-1).CopyTo(bytes, 16);
            Assert.Throws<InvalidDataException>(() => new DataConfigFileHeader(new MemoryStream(bytes)));
            BitConverter.GetBytes(2).CopyTo(bytes, 16);
            Assert.Throws<InvalidDataException>(() => new DataConfigFileHeader(new MemoryStream(bytes)));
        }

        [Fact]
        public void CsvSeparatorsAreWrittenByNameAndReadByNameOrCharacter()
        {
            Assert.Equal("Semicolon", CSVSeperatorHelper.ConverterToString(CSVSeperator.Semicolon));
            Assert.Equal(CSVSeperator.Semicolon, CSVSeperatorHelper.SeperatorFromString("Semicolon"));
            Assert.Equal(CSVSeperator.Comma, CSVSeperatorHelper.SeperatorFromString(","));
            Assert.Equal(CSVSeperator.Tab, CSVSeperatorHelper.SeperatorFromString("|"));
            Assert.Equal('\t', new CSVProperties().ArraySeperatorChar);
        }

        [Fact]
        public void TriggerPathsReadBackAsWritten()
        {
            var sample = new ImageTriggerNotificationSample(1, 2, "C:\\Bilder\\Düse.png");
            var read = new TriggerNotificationHeader(new TriggerNotificationHeader(5, new TriggerNotificationSample[] { sample }).ToAdsBuffer());
            Assert.Equal("C:\\Bilder\\Düse.png", read.imageTriggerSamples.Single().imagePath);
            var dir = new BindTriggerGroupSettings(5, new BindSingleTriggerSettings[0], new[] { new BindSingleDirTriggerSettings(1, "C:\\Bilder\\Düse", true) });
            Assert.Equal("C:\\Bilder\\Düse", new BindTriggerGroupSettings(dir.ToAdsBuffer()).singleDirSettings.Single().observePath);
        }
    }
}
