using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using TwinCAT.Ads;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.Helper;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Communications;
using Xunit;

namespace Tests.ScopeApi
{
    /// <summary>Parsing, copying and dropping in the scope project model.</summary>
    [Collection("Scope client")]
    public class ModelTests
    {
        // A decimal too large for the type is not read as hex from its last 16 digits.
        [Fact]
        public void OverflowingDecimalIsNotParsedAsHex()
        {
            Assert.False(ConvertHelper.TryParseStringToLong("123456789012345678901", out _));
            Assert.False(ConvertHelper.TryParseStringToUlong("123456789012345678901", out _));
            Assert.True(ConvertHelper.TryParseStringToLong("0x1F", out long hex));
            Assert.Equal(31, hex);
        }

        // A range read from XML without channels is written back with an empty channel list.
        [Fact]
        public void HighlightRangeWithoutChannelsIsWrittenBack()
        {
            var range = HighlightChannelRangeDD.Generate("<HighlightChannelRangeDD><StartPosition>5</StartPosition></HighlightChannelRangeDD>");
            var back = HighlightChannelRangeDD.Generate(range.GetXmlConfig());
            Assert.Equal(5, back.StartPosition);
            Assert.Empty(back.ChannelGuids);
        }

        // An image acquisition dropped on an axis group together with a value gets no channel.
        [Fact]
        public void DroppedImageAcquisitionGetsNoChannel()
        {
            var project = new ScopeProject { HandleExceptions = false };
            var pool = new DataPool();
            project.AddMember(pool);
            pool.AddMember(new AdsAcquisition { AmsNetId = AmsNetId.Parse("10.1.2.3.1.1"), SymbolName = "MAIN.fPos", DataType = Scope2DataType.REAL64 });
            pool.AddMember(new AdsAcquisition { AmsNetId = AmsNetId.Parse("10.1.2.3.1.1"), SymbolName = "MAIN.aImage", DataType = Scope2DataType.IMAGE });
            var chart = new YTChart();
            project.AddMember(chart);
            var group = new AxisGroup();
            chart.AddMember(group);
            group.Copy(pool.SubMember.Cast<object>().ToList());
            Assert.Equal(new[] { "MAIN.fPos" }, group.SubMember.OfType<Channel>()
                .Select(c => ((AdsAcquisition)c.SubMember.OfType<AcquisitionInterpreter>().Single().Acquisition).SymbolName));
        }

        // A style value that cannot be parsed is skipped; the acquisition is still taken and the
        // other values apply. A negative offset on an unsigned value subtracts, e.g. 3 - 5 = -2.
        [Fact]
        public void InterpreterTakesAcquisitionWithBadStyleAndSubtractsNegativeOffset()
        {
            var acq = new AdsAcquisition { SymbolName = "MAIN.nCount", DataType = Scope2DataType.UINT32, ChannelStyleInformation = "<Offset:abc><ScaleFactor:2>" };
            var interpreter = new AcquisitionInterpreter { Acquisition = acq };
            Assert.Equal(acq.Guid, interpreter.AcquisitionGUID);
            Assert.Equal(2, interpreter.ScaleFactor);

            interpreter.ScaleFactor = 1;
            interpreter.Offset = -5;
            Assert.Equal(-2.0, double.Parse(interpreter.CalcValue(3u).ToString()));
        }

        // A copied sequence holds the samples of the original.
        [Fact]
        public void CopiedSequenceKeepsItsSamples()
        {
            var sequence = new CustomSequence(1.5, 3);
            var copy = (CustomSequence)sequence.Clone();
            Assert.Equal(new object[] { 1.5, 1.5, 1.5 }, copy.Data.ToArray());
        }

        // A copied time marker stands where the original stands and shows the same array part.
        [Fact]
        public void CopiedTimeMarkerKeepsItsPositionAndArrayView()
        {
            var marker = new TimeMarker { Position = 5, ShowFullArray = false };
            var copy = (TimeMarker)marker.Clone();
            Assert.Equal(5, copy.Position);
            Assert.False(copy.ShowFullArray);
        }

        // New general options keep their defaults off the undo stack.
        [Fact]
        public void NewGeneralOptionsRecordNoUndoStep()
        {
            var stack = UndoRedoManager.Instance[MeasurementMemberBase.EmptyNamespace];
            stack.Clear();
            Assert.True(new GeneralOptionsMember().ClearOnRecordStart);
            Assert.DoesNotContain(stack.UndoDescriptions, d => d.Contains(".ClearOnRecordStart"));
        }

        // Records read from a file hold only their own selections and tags.
        [Fact]
        public void ReadRecordsKeepTheirOwnSelectionsAndTags()
        {
            string record(int id) => $"<Record><Id>{id}</Id><Alias>r{id}</Alias><TimeRange><StartTime>2024-01-01T00:00:00</StartTime><EndTime>2024-01-02T00:00:00</EndTime></TimeRange>"
                + $"<Tags><Tag><Name>t{id}</Name><Value>v</Value></Tag></Tags><Selections><Selection><StartTime>2024-01-01T0{id}:00:00</StartTime><EndTime>2024-01-01T0{id}:30:00</EndTime></Selection></Selections></Record>";
            var acq = new DbAcquisition();
            acq.ReadXml(XmlReader.Create(new StringReader("<DbAcquisition><Records>" + record(1) + record(2) + "</Records></DbAcquisition>")));
            var records = acq.Records.GetRecords();
            Assert.Equal(2, records.Count);
            Assert.All(records, r => Assert.Single(r.Selections));
            Assert.All(records, r => Assert.Single(r.Record.Tags));
        }

        // A copied array acquisition keeps a forced oversampling factor below its length.
        [Fact]
        public void CopiedArrayAcquisitionKeepsItsOversampling()
        {
            var acq = new AdsAcquisition { SymbolName = "MAIN.aValues", DataType = Scope2DataType.REAL64, ArrayLength = 10, ForceOversampling = true, Oversample = 4 };
            Assert.Equal(4u, acq.Oversample);
            Assert.Equal(4u, ((AdsAcquisition)acq.Clone()).Oversample);
        }

        // An axis in manual scaling, as the time axis always is, keeps its range and its mode
        // editable.
        [Fact]
        public void ManualAxisKeepsRangeAndModeEditable()
        {
            var axis = new TimeAxis();
            Assert.Equal(ScaleModes.MinMax, axis.ScalingMode);
            var properties = axis.GetVisibleProperties();
            Assert.False(properties["ManualMin"].IsReadOnly);
            Assert.False(properties["ManualMax"].IsReadOnly);
            Assert.False(properties["ScalingMode"].IsReadOnly);
        }

        // An interpreter moved from a trigger set onto another leaves the set reusing the one it was moved onto.
        [Fact]
        public void InterpreterMovedFromATriggerSetLeavesTheSetReusingTheTarget()
        {
            var set = new ChannelTriggerSet();
            var moved = new AcquisitionInterpreter { Acquisition = new AdsAcquisition { SymbolName = "MAIN.fPos", DataType = Scope2DataType.REAL64 } };
            set.AddMember(moved);
            var target = new AcquisitionInterpreter();
            target.Move(set, moved);
            Assert.Equal(target.Guid, set.ReusedAcquisitionOrInterpreterGuid);
        }

        // Charts without axis groups, as freshly added, are converted to the scope file without cursors.
        [Fact]
        public void ChartsWithoutAxisGroupsAreConvertedToTheScopeFile()
        {
            var project = new ScopeProject { HandleExceptions = false };
            project.AddMember(new YTChart());
            project.AddMember(new XYChart());
            project.AddMember(new ArrayBarChart());
            Assert.Equal(3, ScopeConverterSVProjectToTcScope.CreateSerializableScope(project).Charts.Count);
        }

        // The unit properties come out once each in the order they are read, the others left out,
        // and each is read from the text of its value.
        [Fact]
        public void UnitPropertiesAreSortedOnceEachAndReadFromTheirValues()
        {
            var properties = XElement.Parse("<Properties>" + string.Concat(new[] { ("UserUnit", "Temperature,Fahrenheit,°F,1.8,32,0"), ("Comment", "c"), ("BaseUnit", "Temperature") }
                .Select(n => $"<Property><Name>{n.Item1}</Name><Value>{n.Item2}</Value></Property>")) + "</Properties>");
            var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static;
            var sorted = (XElement)typeof(TwinCAT.Measurement.Scope.API.TypeInfo).GetMethod("GetSortedProperties", flags).Invoke(null, new object[] { properties });
            Assert.Equal(new[] { "BaseUnit", "UserUnit" }, sorted.Elements().Select(p => p.Element("Name").Value));
            var unit = (TwinCAT.TargetBrowser.Utilities.Units.UnitConfiguration)typeof(TwinCAT.Measurement.Scope.API.TypeInfo).GetMethod("ParseUnit", flags).Invoke(null, new object[] { properties });
            Assert.Equal(TwinCAT.TargetBrowser.Utilities.Units.eUnitBase.Temperature, unit.Unit.BaseUnit);
            Assert.Equal("Fahrenheit", unit.UserUnit.Name);
        }

        // Index limits set before any array length is known leave the scaling as it is.
        [Fact]
        public void IndexLimitsWithoutArrayLengthKeepTheScaling()
        {
            var scaling = new IndexScaling { MinIndex = 2, MaxIndex = 9 };
            Assert.Equal(1.0, scaling.ScaleFactor);
            Assert.Equal(0.0, scaling.Offset);
        }
    }
}
