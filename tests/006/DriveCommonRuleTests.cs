using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml;
using Examples.DriveManager;
using Privalix.TcDriveCommon.CmdLineArg;
using Privalix.TcDriveCommon.Exceptions;
using Privalix.TcDriveCommon.FcnParse;
using Privalix.TcDriveCommon.Helper;
using Privalix.TcDriveCommon.IO;
using Privalix.TcDriveCommon.LinAlg;
using Privalix.TcDriveCommon.Systems;
using Privalix.TcDriveCommon.Unit;
using Xunit;

namespace Tests.DriveCommon
{
    /// <summary>The rules, branches and error paths the jobs of the common drive library rest on.</summary>
    public class DriveCommonRuleTests
    {
        private static double[] R(IEnumerable<double> v) => v.Select(x => Math.Round(x, 9)).ToArray();

        [Fact]
        public void VectorSlicesIncludeBothEndsAndOrderPairsStayTogether()
        {
            var v = new Vector(10, 20, 30, 40);
            Assert.Equal(new[] { 20.0, 30.0 }, v.slice(1, 2));
            Assert.Equal(new[] { 30.0, 40.0 }, v.slice(2));
            Assert.Empty(v.slice(4, -1));
            Assert.Throws<SizeException>(() => v.slice(1, 4));

            var x = new Vector(3, 1, 2);
            var y = new Vector(30, 10, 20);
            x.sort(out Vector order);
            Assert.Equal(new[] { 1.0, 2.0, 3.0 }, x);
            Assert.Equal(new[] { 1.0, 2.0, 0.0 }, order);
            Assert.Equal(new[] { 10.0, 20.0, 30.0 }, Vector.orderBy(y, order));
            Assert.Equal(new[] { 0.0, 0.25, 0.5, 0.75, 1.0 }, Vector.linspace(0, 1, 5));
        }

        [Fact]
        public void IntersectionsGiveSegmentIndicesAndSearchFromTheStartSegments()
        {
            // A zigzag crossing the horizontal line y = 1 twice: in its segments 0 and 1.
            var zx = new Vector(0, 2, 4);
            var zy = new Vector(0, 2, 0);
            var lx = new Vector(-1.0, 5.0);
            var ly = new Vector(1.0, 1.0);
            Vector first = Vector.calcIntersection(zx, zy, lx, ly, out int seg1, out int seg2);
            Assert.Equal(new[] { 1.0, 1.0 }, R(first));
            Assert.Equal(0, seg1);
            Assert.Equal(0, seg2);
            Assert.Equal(new[] { 3.0, 1.0 }, R(Vector.calcIntersection(zx, zy, lx, ly, 1, 0)));
            Assert.Null(Vector.calcIntersection(zx, zy, lx, new Vector(3.0, 3.0)));

            var falling = new Vector(4, 2, 0);
            Assert.Equal(15, Vector.getValueFromStrictlyMonotonCurve(3, falling, new Vector(10, 20, 30)), 9);
            Assert.Throws<ArgumentOutOfRangeException>(() => Vector.getValueFromStrictlyMonotonCurve(5, falling, new Vector(10, 20, 30)));
            Assert.Throws<ArgumentException>(() => Vector.getValueFromStrictlyMonotonCurve(1, new Vector(0, 2, 2), new Vector(1, 2, 3)));
        }

        [Fact]
        public void LuCholeskyAndInverseSolveTheSameSystem()
        {
            Matrix a = new double[][] { new[] { 4.0, 2, 0 }, new[] { 2.0, 5, 1 }, new[] { 0.0, 1, 3 } };
            var b = new Vector(2, 3, 4);
            var lu = Matrix.solveLinearEquation(a, b);
            var cholesky = Matrix.solveLinearEquation(a, b, LinearEquationSolver.CHOLESKY_DECOMPOSITION);
            Assert.Equal(R(lu), R(cholesky));
            Assert.Equal(R(b), R(a * lu));
            Assert.True((Matrix.inverse(a) * a).sub(Matrix.Eye(3, 3)).abs().normInf() < 1e-12);
        }

        [Fact]
        public void MDDoubleKeepsSiWhenTheUnitChangesAndDerivesUnitsOfProducts()
        {
            var speed = new MDDouble(3000, new AngularSpeedUnit(AngularSpeedUnit.AngularSpeedUnitEnum.revolutionsPerMinute));
            Assert.Equal(100 * Math.PI, speed.ValueInSI, 9);
            speed.SetUnitWithDisplayText("rps");
            Assert.Equal(50, speed.ValueInUnit, 9);
            speed.SetUnitWithInt(AngularSpeedUnit.Enum_radiansPerSecond);
            Assert.Equal("314.159265358979 rad/s", speed.ToString(CultureInfo.InvariantCulture));

            var torque = new MDDouble(2, new CurrentUnit()) * new MDDouble(500, new TorqueConstantUnit(TorqueConstantUnit.TorqueConstantUnitEnum.millinewtonMeterPerAmpere));
            Assert.IsType<TorqueUnit>(torque.Unit);
            Assert.Equal(1, torque.ValueInSI, 9);
            Assert.IsType<PowerUnit>((new MDDouble(400, new VoltageUnit()) * new MDDouble(10, new CurrentUnit())).Unit);
            Assert.IsType<ScalarUnit>((speed / speed).Unit);

            var values = new[] { speed, null, new MDDouble(1, new DistanceUnit(DistanceUnit.DistanceUnitEnum.millimeter)) };
            Assert.Equal(new[] { 100 * Math.PI, 0.001 }, MDDouble.GetValueArr(ref values, true));
            Assert.Equal(new[] { 100 * Math.PI, 1 }, MDDouble.GetValueArr(ref values, false));
            Assert.Equal(2, values.Length);
        }

        [Fact]
        public void MDDoubleXmlReadStopsAtItsOwnEndElement()
        {
            var text = new StringWriter();
            using (var writer = XmlWriter.Create(text))
            {
                writer.WriteStartElement("Limits");
                writer.WriteStartElement("Torque");
                new MDDouble(250, new TorqueUnit(TorqueUnit.TorqueUnitEnum.millinewtonMeter)).WriteXml(writer);
                writer.WriteEndElement();
                writer.WriteElementString("Unit", "not the torque's");
                writer.WriteEndElement();
            }
            using (var reader = XmlReader.Create(new StringReader(text.ToString())))
            {
                reader.ReadToDescendant("Torque");
                var read = new MDDouble();
                read.ReadXml(reader);
                Assert.Equal(XmlNodeType.EndElement, reader.NodeType);
                Assert.Equal("Torque", reader.Name);
                Assert.Equal("250 mNm", read.ToString(CultureInfo.InvariantCulture));
                Assert.Equal(0.25, read.ValueInSI, 12);
            }
        }

        [Fact]
        public void UnitsWithOffsetsConvertBothWaysAndUnknownTypeNamesGiveNull()
        {
            var t = new TemperatureUnit();
            Assert.Equal(212, t.ConvertFromTo(100, "° C", "° F"), 9);
            Assert.Equal(26.85, t.ConvertFromTo(300, "K", "° C"), 9);
            t.Text = "° F";
            Assert.Equal(new[] { 32.0, 212.0 }, R(t.ConvertFromSI(t.ConvertToSI(new Vector(32.0, 212.0)))));
            Assert.Equal(100, t.ConvertToSI(212), 9);
            Assert.Null(Unit.CreateUnitFromTypename("MDDouble"));
        }

        [Fact]
        public void CsvChecksReportErrorsWithTheirTextsAndWrongSeparatorsAreWrapped()
        {
            string file = Path.Combine(Path.GetTempPath(), "csv-" + Guid.NewGuid().ToString("N") + ".csv");
            File.WriteAllLines(file, new[] { "1.5;2", "1,5;x;" });
            var errors = Matrix.CheckCsvFile(file, '.', ';', CultureInfo.InvariantCulture);
            Assert.Equal(new[]
            {
                "Line 2 has 3 columns instead of 2.",
                "Line 2, element 1: '1,5' has a wrong decimal separator.",
                "Line 2, element 2: 'x' is no number.",
                "Line 2, element 3 is empty.",
            }, errors);

            var e = Assert.Throws<FileNotReadableException>(() => TimeTrajectory.ReadCsv(file, CultureInfo.InvariantCulture, ';'));
            Assert.IsType<WrongSeperatorException>(e.InnerException);
            Assert.Equal("Seperator '.' seems to be a wrong decimal seperator.", e.InnerException.Message);
            Assert.Throws<WrongSeperatorException>(() => Matrix.ReadCSVFile(file, CultureInfo.InvariantCulture, '.'));

            File.WriteAllLines(file, new[] { "Code;Group", "A-1;Motors", "B-2" });
            var csv = CsvFile.loadFile(file, new CsvFileSettings { UseHeaderLine = true, Seperator = CsvSeperator.Semicolon });
            Assert.Equal(new[] { "Code", "Group" }, csv.HeaderLine);
            Assert.Equal(new[] { "A-1", "Motors" }, csv[0]);
            Assert.Single(csv[1]);
        }

        public class Shaft : EnumerationFlagTranslation<Shaft>
        {
            public static readonly Shaft Smooth = new Shaft(1, "Smooth", "SmoothShaft");
            public static readonly Shaft Key = new Shaft(2, "Key", "FeatherKey");
            public static readonly Shaft Sealed = new Shaft(4, "Sealed", null);
            public Shaft() { }
            private Shaft(uint value, string name, string key) : base(value, name, key) { }
            public override EnumerationBaseFlag CreateEnumerationFlag(uint value, string dispName) => new Shaft(value, dispName, null);
        }

        [Fact]
        public void FlagEnumerationsCombineDeclaredFlags()
        {
            Assert.Same(Shaft.Key, EnumerationFlag<Shaft>.FromValue(2));
            Shaft both = Shaft.Smooth | Shaft.Key;
            Assert.Equal("Smooth|Key", both.DisplayName);
            Assert.Equal(EnumerationFlag<Shaft>.FromValue(3), both);
            Assert.True(both.HasFlag(Shaft.Key));
            Assert.False(both.HasFlag(Shaft.Sealed));
            Assert.False(both.IsFlag);
            Assert.Same(Shaft.Smooth, both & Shaft.Smooth);
            Assert.Equal(new[] { Shaft.Smooth, Shaft.Key, Shaft.Sealed }, EnumerationFlag<Shaft>.GetAllFlags());
            Assert.True(Shaft.Sealed > Shaft.Key);
            Assert.Null(Enumeration.FromValue<Shaft>(3));
            Assert.Same(Shaft.Sealed, EnumerationFlag<Shaft>.FromDisplayName("Sealed"));
        }

        [Fact]
        public void SolverRefusesLoopsAndDoubleConnections()
        {
            var a = new SimulateVerb.Lag();
            var b = new SimulateVerb.Lag();
            var solver = new Solver(0, 0.1, 0.01);
            solver.Systems.Add(a);
            solver.Systems.Add(b);
            solver.ConnectionsDef.AddConnection(a, b);
            solver.ConnectionsDef.AddConnection(b, a);
            Assert.Throws<AlgebraicLoopException>(() => solver.CalcAllSteps());
            Assert.Throws<ConnectionException>(() => solver.ConnectionsDef.AddConnection(new SimulateVerb.Step(), b));
            Assert.Throws<ConnectionException>(() => solver.ConnectionsDef.AddConnection(a, new SimulateVerb.Step()));
        }

        [Fact]
        public void FormulaErrorsKeepTheirMessages()
        {
            var matrix = ParseNode.Parse("[1 2|3 4]", null, CultureInfo.InvariantCulture);
            Assert.Equal(new[] { 1.0, 3.0, 2.0, 4.0 }, matrix.EvaluateMatrix().Values);
            var e = Assert.Throws<EvaluateException>(() => matrix.Evaluate());
            Assert.Contains("A Matrix cannot be used as scalar value.", e.Message);
            var p = Assert.Throws<ParseException>(() => ParseNode.Parse("1 + ]", null, CultureInfo.InvariantCulture));
            Assert.IsType<ParseNodeException>(p.InnerException);
            Assert.StartsWith("Cannot parse '1 + ]' to be of type 'RightSquareBracketNode'.", p.Message);
        }

        [Fact]
        public void DescriptionsLoseTheirMarkupAndXmlFilesAreTold()
        {
            Assert.Equal("Peak current 50%\nat 40 °C", LaTeXParser.parseDescriptionToSimpleString("\\textbf{Peak} current 50\\%\\\\at~$40$ °C"));
            string file = Path.Combine(Path.GetTempPath(), "x-" + Guid.NewGuid().ToString("N"));
            File.WriteAllText(file, "\uFEFF  <a/>");
            Assert.True(XmlUtil.IsXmlFile(file));
            File.WriteAllBytes(file, new byte[] { 0x13, 0x3C });
            Assert.False(XmlUtil.IsXmlFile(file));
        }

        [Fact]
        public void AFileReadUnderAlternativeRootNamesThrowsOrGivesNullAsAsked()
        {
            string file = Path.Combine(Path.GetTempPath(), "x-" + Guid.NewGuid().ToString("N"));
            File.WriteAllText(file, "<other/>");
            Assert.Throws<InvalidOperationException>(() => XmlUtil.DeserializeXmlFile(file, typeof(string), new string[0], false));
            File.WriteAllText(file, "<string>");
            Assert.Null(XmlUtil.DeserializeXmlFile(file, typeof(string), new string[0], true));
            Assert.Throws<XmlException>(() => XmlUtil.DeserializeXmlFile(file, typeof(string), new string[0], false));
        }

        [Fact]
        public void HelpKeepsAWordLongerThanTheDescriptionColumnWholeAndWrapsOn()
        {
            var parser = new CmdLineParse(new List<OptionArg> { new ArgumentArg("FOLDER", "folder", "Root such as /opt/TwinCAT/Functions/DriveManager/Peripherals/Motors of the motor sheets.") });
            var help = Task.Run(() => typeof(CmdLineParse).GetMethod("GetHelpString", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(parser, new object[] { 50 }).ToString());
            Assert.True(help.Wait(5000));
            Assert.Contains(string.Join(Environment.NewLine, "  FOLDER:     Root such as", "              /opt/TwinCAT/Functions/DriveManager/Peripherals/Motors",
                "              of the motor sheets.", "  -h, --help: Prints this help"), help.Result);
        }

        [Fact]
        public void ParsersAreBuiltFromAnArrayOrTheSameListWithoutChangingIt()
        {
            var options = new OptionArg[] { new ArgumentArg("FOLDER", "folder", "The folder.") };
            new CmdLineParse(options);
            var list = options.ToList();
            new CmdLineParse(list);
            Assert.True(new CmdLineParse(list).Options.ContainsKey("PARSE_INFO_HELP"));
            Assert.Single(list);
        }

        [Fact]
        public void ObjectValueSetsTextAndRefusesOtherNumbers()
        {
            var set = new ParameterCollection(new ParameterDefinition[] { new TextParameterDefinition("Name", "Name"), new DoubleParameterDefinition("Gain", "Gain") });
            set.SetObjectParameter("Name", "Axis 1");
            Assert.Equal("Axis 1", set.GetObjectParameter("Name"));
            Assert.Throws<Privalix.TcDriveCommon.Exceptions.NotImplementedException>(() => set.SetObjectParameter("Gain", 2.5f));
        }
    }
}
