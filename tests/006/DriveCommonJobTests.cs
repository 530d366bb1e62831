using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using Examples.DriveManager;
using Privalix.TcDriveCommon.FcnParse;
using Privalix.TcDriveCommon.FileFilter;
using Privalix.TcDriveCommon.LinAlg;
using Privalix.TcDriveCommon.Systems;
using Privalix.TcDriveCommon.Unit;
using Xunit;

namespace Tests.DriveCommon
{
    /// <summary>Tests of the common drive library, run the way the example runs it.</summary>
    public class DriveCommonJobTests
    {
        /// <summary>
        /// Test data is found next to the test assembly, not in the working directory, so the tests
        /// do not depend on where the runner starts them.
        /// </summary>
        internal static string Data(string name) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", name);

        [Fact]
        public void UnitsConvertBetweenUnitsAndFindTheBestUnitPerSystem()
        {
            var speed = new AngularSpeedUnit(AngularSpeedUnit.AngularSpeedUnitEnum.revolutionsPerMinute);
            // 3000 rpm is 3000 · 2π / 60 = 100π rad/s, about 314.159; the reverse call must give
            // 3000 back.
            Assert.Equal(100 * Math.PI, speed.ConvertFromTo(3000, "rpm", "rad/s"), 9);
            Assert.Equal(3000, speed.ConvertFromTo(100 * Math.PI, "rad/s", "rpm"), 9);
            // Item1 is the value in the chosen unit and Item2 the unit: 0.25 N·m becomes 25 Ncm.
            var torque = new TorqueUnit().getBestUnit(0.25, UnitSystem.SI_UNIT, true);
            Assert.Equal("Ncm", torque.Item2.Text);
            Assert.Equal(25, torque.Item1, 9);
            // The unit is created from its type name. 1.5 m in US units is 1.5 / 0.9144, about
            // 1.640 yd, since one yard is exactly 0.9144 m.
            var length = Unit.CreateUnitFromTypename("DistanceUnit").getBestUnit(1.5, UnitSystem.US_UNIT, true);
            Assert.Equal("yd", length.Item2.Text);
            Assert.Equal(1.5 / 0.9144, length.Item1, 9);
        }

        [Fact]
        public void MathsSolvesFitsInterpolatesAndIntersects()
        {
            // Columns 0 to 2 hold the coefficients and column 3 the right-hand side. colSlice
            // includes both ends, so it takes three columns.
            Matrix ab = Matrix.ReadCSVFileWithBestGuess(Data("system.csv"));
            Vector x = Matrix.solveLinearEquation(ab.colSlice(0, 2), ab.col(3));
            // The values are rounded to 9 digits because the solution carries floating residue,
            // and the array comparison is exact.
            Assert.Equal(new[] { 2.0, 3.0, -1.0 }, x.Select(v => Math.Round(v, 9)));
            Matrix curves = Matrix.ReadCSVFileWithBestGuess(Data("curves.csv"));
            // The degree-2 fit gives 8.125 at 2500, while the curve lookup gives 8. A mix-up
            // between fitting and looking up therefore fails here.
            Assert.Equal(8.125, Polynome.approximate(curves.col(0), curves.col(1), 2).eval(2500), 9);
            Assert.Equal(8, new CharacteristicCurve(curves.col(0), curves.col(1)).Evaluate(2500), 9);
            // Both curves share the x values of column 0. The result is the (x, y) point where
            // they cross, here (2750, 7.5).
            Vector cross = Vector.calcIntersection(curves.col(0), curves.col(1), curves.col(0), curves.col(2));
            Assert.Equal(new[] { 2750.0, 7.5 }, cross.Select(v => Math.Round(v, 9)));
        }

        [Fact]
        public void FormulaEvaluatesWithVariablesAndReportsSyntaxErrors()
        {
            // Only the names in the list are variables; pi is known to the parser. 2π · 3000 / 60
            // = 100π.
            ParseNode node = ParseNode.Parse("2*pi*n/60", new List<string> { "n" }, CultureInfo.InvariantCulture);
            Assert.Equal(100 * Math.PI, node.Evaluate(new Dictionary<string, double> { { "n", 3000 } }), 9);
            // An unclosed parenthesis throws ParenthesisMismatch. Its message starts with the
            // error text and then the formula on a line of its own.
            var e = Assert.Throws<ParseException>(() => ParseNode.Parse("2*(n+", new List<string> { "n" }, CultureInfo.InvariantCulture));
            Assert.Equal(ParseException.ParseExceptionType.ParenthesisMismatch, e.ExceptionType);
            Assert.StartsWith("Parenthesis mismatch\n2*(n+\n", e.Message);
        }

        [Fact]
        public void FormulaNegatesAFunctionCallAloneAndInsideAnArgumentList()
        {
            var n = new Dictionary<string, double> { { "n", 0 } };
            // With n = 0, cos(n) is 1. The minus belongs to the call alone, giving -1 + 2 = 1;
            // negating cos(n)+2 would give -3.
            Assert.Equal(1, ParseNode.Parse("-cos(n)+2", new List<string> { "n" }, CultureInfo.InvariantCulture).Evaluate(n), 9);
            // Arguments are separated by ';'. The negated call inside them gives max(-1; 2) = 2.
            Assert.Equal(2, ParseNode.Parse("max(-cos(n);2)", new List<string> { "n" }, CultureInfo.InvariantCulture).Evaluate(n), 9);
        }

        [Fact]
        public void ParameterSetRefusesValuesOutOfRangeAndRoundTripsThroughXml()
        {
            var set = ParamsVerb.CreateMotorParameters();
            // The value is set in rpm and stored in SI: 3000 rpm is 100π rad/s.
            set.SetTextParameter("MaxSpeed", "3000", CultureInfo.InvariantCulture);
            set.SetTextParameter("Cooling", "Water", CultureInfo.InvariantCulture);
            Assert.Equal(100 * Math.PI, set.GetParameter("MaxSpeed"), 9);
            // 7000 rpm is above the high bound of 200π rad/s, which is 6000 rpm. The refused value
            // leaves the previous 3000 in place.
            var e = Assert.Throws<ParametrizationRangeException>(() => set.SetTextParameter("MaxSpeed", "7000", CultureInfo.InvariantCulture));
            Assert.Equal(200 * Math.PI, e.HighBound, 9);
            Assert.Equal("3000", set.GetTextParameter("MaxSpeed", CultureInfo.InvariantCulture));

            var text = new StringWriter();
            using (var writer = XmlWriter.Create(text))
            {
                // WriteXml writes inside an element the caller opens, so the test wraps it in one.
                // ReadXml then needs the reader on that element, hence MoveToContent.
                writer.WriteStartElement("Motor");
                set.WriteXml(writer);
                writer.WriteEndElement();
            }
            var read = ParamsVerb.CreateMotorParameters();
            using (var reader = XmlReader.Create(new StringReader(text.ToString())))
            {
                reader.MoveToContent();
                read.ReadXml(reader);
            }
            Assert.Equal(100 * Math.PI, read.GetParameter("MaxSpeed"), 9);
            // The round trip keeps the display unit as well as the SI value.
            Assert.Equal("rpm", read.GetUnit("MaxSpeed"));
            Assert.Equal("Water", read.GetTextParameter("Cooling"));
        }

        [Fact]
        public void SolverRunsConnectedBlocksOverTheTimeRange()
        {
            // 0.5 s in steps of 0.01 gives 51 samples, both ends included. Each step closes a
            // tenth of the gap to 100, so step k holds 100 · (1 − 0.9^k), about 99.48 at k = 50.
            Solver solver = SimulateVerb.Simulate(0.5, 0.01, 100, 0.1, out SystemBlock lag);
            TimeTrajectory result = solver.GetStorageVector(lag);
            Assert.Equal(51, result.Time.Size);
            Assert.Equal(0.5, result.Time[50], 9);
            Assert.Equal(100 * (1 - Math.Pow(0.9, 50)), result.Data[0, 50], 9);
            Assert.Equal(Solver.StateEnum.CALCULATION_ENDED, solver.State);
        }

        [Fact]
        public void ExchangeFileReadsWritesAndReadsBackWithValuesAndUnits()
        {
            var project = ExchangeVerb.Read(Data("exchange.xml"));
            // A GUID in the file name keeps parallel runs from writing the same temp file.
            string file = Path.Combine(Path.GetTempPath(), "md2dm-" + Guid.NewGuid().ToString("N") + ".xml");
            new ExchangeVerb().Run(new[] { Data("exchange.xml"), file });
            var again = ExchangeVerb.Read(file);
            // The file read directly and the one written and read back must meet the same checks,
            // so a write that drops values or units fails.
            foreach (var p in new[] { project, again })
            {
                Assert.Equal(new[] { "DC link 1", "DC link 2" }, p.DcLinks.Select(l => l.Name));
                var link = p.DcLinks[0];
                Assert.Equal(400, link.UMain.ValueInSI);
                var axes = link.Drives.Single().Channels;
                Assert.Equal(new[] { "Belt", "Turntable" }, axes.Select(a => a.Name));
                Assert.Equal(100 * Math.PI, axes[0].MaxVelocityMotor.ValueInSI, 9);
                Assert.IsType<AngularSpeedUnit>(axes[0].MaxVelocityMotor.Unit);
                // The invariant-culture text shows the value in its own unit, so the unit must
                // survive the write.
                Assert.Equal("20 kgcm²", axes[1].MaxInertia.ToString(CultureInfo.InvariantCulture));
            }
        }

        [Fact]
        public void FilesVerbNeedsTheFolderAndFiltersXmlFilesByRootElement()
        {
            // Run returns 2 when the folder argument is missing.
            Assert.Equal(2, new FilesVerb().Run(new[] { "-s", ".xml" }));
            var filter = new XmlFileFilter(Path.GetDirectoryName(Data("exchange.xml")), ".xml", "TcMD2TcDM");
            // Filenames holds bare names, not paths.
            Assert.Equal(new[] { "exchange.xml" }, filter.Filenames);
        }
    }
}
