using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.ViewModels;
using CalreTra.TcMotionDesignerUI.Helper;
using Privalix.TcDriveCommon.LinAlg;
using Xunit;

namespace Tests.DriveManagerUI
{
    public class DriveManagerUITests
    {
        private static DMAdvancedTuningBodePlotModel Measurement()
        {
            var model = new DMAdvancedTuningBodePlotModel(10, 3);
            model.FrequencyReponse[0] = new BodePlotFrequencyResponse(10, 3.5, -12);
            model.FrequencyReponse[1] = new BodePlotFrequencyResponse(20, -1.2, -48);
            model.FrequencyReponse[2] = new BodePlotFrequencyResponse(130, -6.8, -95.5);
            return model;
        }

        [Fact]
        public void BodeMeasurementExportsToCsvAndProject()
        {
            string dir = Path.Combine(Path.GetTempPath(), "dm2ui-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string cwd = Environment.CurrentDirectory;
            try
            {
                var tcLogic = new TwinCATLogic(null, null);
                string csv = Path.Combine(dir, "bode.csv"), project = Path.Combine(dir, "bode.tcbodeproj");
                Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
                Assert.True(new AdvancedTuningBodeCSVExport(tcLogic, Measurement()).export(csv));
                Assert.True(new AdvancedTuningBodeProjectExport(tcLogic, Measurement(), 0.5f, 2.5f).export(project));

                string[] lines = File.ReadAllLines(csv).Select(l => l.Replace(',', '.')).ToArray();
                Assert.Equal("FreqNumber = 3", lines[1]);
                Assert.Equal("20;-1.2;-48", lines[4]);

                var doc = new XmlDocument();
                doc.Load(project);
                XmlNode plot = doc.SelectSingleNode("//Plots/BodePlotSerializable");
                // Limits round outwards to multiples of 15 and the frequency up to hundreds.
                Assert.Equal("15", plot.SelectSingleNode("GainMax").InnerText);
                Assert.Equal("-15", plot.SelectSingleNode("GainMin").InnerText);
                Assert.Equal("-105", plot.SelectSingleNode("PhaseMin").InnerText);
                // A negative maximum rounds up as well: -12 degrees gives 0, not -15 below the curve.
                Assert.Equal("0", plot.SelectSingleNode("PhaseMax").InnerText);
                Assert.Equal("200", plot.SelectSingleNode("MaxFrequency").InnerText);
                XmlNodeList values = plot.SelectNodes("Sets/*/Values/BodeResultValue");
                Assert.Equal(3, values.Count);
                Assert.Equal("-95.5", values[2].SelectSingleNode("ProcessPhase").InnerText);
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void ProjectExportNeedsItsTemplate()
        {
            string cwd = Environment.CurrentDirectory;
            try
            {
                Environment.CurrentDirectory = Path.GetTempPath();
                var export = new AdvancedTuningBodeProjectExport(new TwinCATLogic(null, null), Measurement(), 1, 1);
                Assert.False(export.export(Path.Combine(Path.GetTempPath(), "never.tcbodeproj")));
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
            }
        }

        [Fact]
        public void SafetyFactorIsTheDistanceToTheCurveAlongTheRay()
        {
            // Nominal curve: the segment (2,0)-(0,2); maximal curve twice as far out.
            var nominal = new Tuple<Vector, Vector>(new Vector(2.0, 0.0), new Vector(0.0, 2.0));
            var maximal = new Tuple<Vector, Vector>(new Vector(4.0, 0.0), new Vector(0.0, 4.0));
            var calc = new SafetyFactorCalculator(nominal, maximal);
            Assert.Equal(2.0, calc.calcNomSafetyFactors(0.5, 0.5), 6);
            Assert.Equal(4.0, calc.calcMaxSafetyFactors(0.5, 0.5), 6);
            // A point beyond the nominal curve has a factor below one; several points give the smallest.
            Assert.Equal(0.5, calc.calcNomSafetyFactors(new Vector(2.0, 0.5), new Vector(2.0, 0.5)), 6);
            // Standstill with torque lies at the largest curve angle: the segment wraps from the last point to the first.
            Assert.Equal(4.0, calc.calcNomSafetyFactors(0.0, 0.5), 6);
        }

        [Fact]
        public void SilentValidationRefusesTemperaturesThatDoNotRise()
        {
            var table = new ManualDataSheetParameterCollection();
            table.EnsureDoubleArrayItemWrapper(MotorDataNameTypeExtra.TemperatureSensorRT_T.ToString(), "Temperature", 10);
            table.EnsureDoubleArrayItemWrapper(MotorDataNameTypeExtra.TemperatureSensorRT_R.ToString(), "Resistance", 10);
            var sensor = new TemperatureSensorInputViewModel(table) { HasTemperatureSensorSwitch = true, SelectedTempSensorConEnum = TempSensorConEnum.Item2MotorCable };
            MethodInfo validate = typeof(TemperatureSensorInputViewModel).GetMethod("Validate", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.True((bool)validate.Invoke(sensor, new object[] { true }));
            table.SetVectorParameter(MotorDataNameTypeExtra.TemperatureSensorRT_T.ToString(), new Vector(300.0, 300.0, 400.0));
            Assert.False((bool)validate.Invoke(sensor, new object[] { false }));
            Assert.False((bool)validate.Invoke(sensor, new object[] { true }));
        }
    }
}
