using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Examples.DriveManager;
using Privalix.TcDriveCommon.LinAlg;
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveBase.Helper;
using CalreTra.TcDriveBase.Models;
using CalreTra.TcDriveBase.Models.OrderCode;
using CalreTra.TcDriveBase.Util;
using Xunit;

namespace Tests.DriveBase
{
    /// <summary>Tests of the drive base's article models, on the shipped catalogue.</summary>
    [Collection("Drive base catalogue")]
    public class DriveBaseModelJobTests
    {
        /// <summary>
        /// Every test starts from the shipped catalogue, and the shared collection keeps these
        /// tests from running in parallel.
        /// </summary>
        public DriveBaseModelJobTests()
        {
            Catalogue.Use(true);
        }

        internal static MDDouble Volts(double v) => new MDDouble(v, new VoltageUnit());

        [Fact]
        public void OrderCodesAreGeneratedFromOptionsAndCheckedBack()
        {
            // An "x" marks an option that is not chosen yet, so the code is incomplete.
            var motor = OrderCode.GenerateOrderCode(Catalogue.FindModel("AM8031-xDxx-0000"));
            Assert.False(motor.OrderCodeIsComplete());
            // Parameters are option numbers from 1, not code digits: option 1 writes '0' and
            // option 2 writes '1'.
            motor.SetIntParameter(OrderCode.ShaftOptionName, 1);
            motor.SetIntParameter(OrderCode.FeedbackOptionName, 2);
            motor.SetIntParameter(OrderCode.BrakeOptionName, 2);
            Assert.Equal("AM8031-0D11-0000", motor.ToString());
            Assert.True(motor.OrderCodeIsComplete());

            var drive = OrderCode.GenerateOrderCode(Catalogue.FindModel("AX8206-x000-0000"));
            // A text parameter picks its option by name: "STO" writes 1.
            drive.SetTextParameter("SafetyOption", "STO");
            Assert.Equal("AX8206-1000-0000", drive.ToString());

            var cable = OrderCode.GenerateOrderCode(Catalogue.FindModel("ZK4500-8023-0xxx"));
            // A length of 7.5 m is written in decimetres as 0075.
            cable.SetParameter(OrderCode.CableLengthName, 7.5);
            Assert.Equal("ZK4500-8023-0075", cable.ToString());

            var check = Catalogue.Configure("AM8031-1D01-0000");
            Assert.Equal("AM8031-xDxx-0000", check.GeneralOrderCode);
            // Reading a code back gives the option numbers in the order shaft, feedback, brake.
            Assert.Equal(new[] { 2, 1, 2 }, Enumerable.Range(0, check.NrOfParameters).Select(i => check.GetIntParameter((uint)i)));
        }

        [Fact]
        public void CustomerOrderCodesAreWrittenReadAndExportedToCsv()
        {
            // Each run writes to its own temp folder.
            string dir = Path.Combine(Path.GetTempPath(), "customer-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // Arguments are the XML path, the CSV path, then order code=customer code with an
            // optional /group; 0 means success.
            Assert.Equal(0, new CustomerCodesVerb().Run(new[] { Path.Combine(dir, "codes.xml"), Path.Combine(dir, "codes.csv"), "AM8031-0D01-0000=M-100/motors", "AX8206-1000-0000=D-7" }));
            var codes = CustomerCodesVerb.Read(Path.Combine(dir, "codes.xml"));
            Assert.Equal("AM8031-xDxx-0000", codes.LookupOrderCode("AM8031-0D01-0000").GeneralPrivalixOrderCode);
            Assert.Equal("D-7", codes.LookupOrderCode("AX8206-1000-0000").CustomerOrderCode);
            Assert.True(codes.CheckArticle("AM8031-xDxx-0000", new[] { "motors" }));
            // An article is only found within its own group.
            Assert.False(codes.CheckArticle("AM8031-xDxx-0000", new[] { "drives" }));
            // A missing group or comment is written as an empty field.
            Assert.Equal(new[] { "Order code;General order code;Customer order code;Group;Comment", "AM8031-0D01-0000;AM8031-xDxx-0000;M-100;motors;", "AX8206-1000-0000;AX8206-x000-0000;D-7;;" },
                File.ReadAllLines(Path.Combine(dir, "codes.csv")));
            // The CSV reads back into the same definitions.
            Assert.Equal("M-100", CustomerOrderCodes.ImportCSV(Path.Combine(dir, "codes.csv")).OrderCodeDefinition[0].CustomerOrderCode);
        }

        [Fact]
        public void MotorCurvesFollowTheMotorDataAndTheDriveCurrents()
        {
            var motor = MotorPoolExtra.Instance.LookupSynchronACMotor("AM8031-0D00-0000");
            var calculator = PMSM_CharacteristicCalculator.CreateCharacteristicCalculator(motor, Volts(400));
            var curves = calculator.CalcBoundaryCurvesOutForce(8);
            Assert.Equal(2.8 * 0.9, curves.NominalCurve.Item2[0], 2);
            Assert.Equal(9.2, curves.MaximalCurve.Item2[0], 3);
            // The curves end at the speed where the back EMF reaches the mains voltage: 400 V / 0.0545 V/rpm.
            Assert.InRange(curves.MaximalCurve.Item1.Last(), 0.99 * 400 / 0.0545 * Math.PI / 30, 1.01 * 400 / 0.0545 * Math.PI / 30);
            // The nominal torque falls to zero at the end of the curve.
            Assert.Equal(0, curves.NominalCurve.Item2.Last(), 6);

            var drive = DrivePoolExtra.Instance.LookupFromOrderCode("AX8206-x000-0000");
            var limited = calculator.CalcBoundaryCurvesOutForce(drive.AxisModule.ContCurrentConfig.GetCurrent(MainSupplyType.PHASE_3_AC, Volts(400)),
                drive.AxisModule.PeakCurrentConfig.GetCurrent(MainSupplyType.PHASE_3_AC, Volts(400)), 8);
            // 6 A continuous on the torque-current curve between 5.6 A (5.0 Nm) and 8.4 A (7.3 Nm).
            Assert.Equal(5.0 + 0.4 / 2.8 * 2.3, limited.NominalCurrent[0].Item2[0], 3);
            // The drive's peak current still reaches the motor's peak torque of 9.2 Nm.
            Assert.Equal(9.2, limited.MaximalCurrent[0].Item2[0], 3);
        }

        [Fact]
        public void BearingLoadsAndTheMaximalSpeedComeFromTheMotorAddendum()
        {
            var motor = (RotaryMotorAddDataModel)MotorAddendaPoolExtra.Instance.LookupFromOrderCode("AM8031-xDxx-0000");
            var calculator = MotorBearingLoadCalculator.CreateCalculator(motor, false);
            var x = new MDDouble(0.01, new DistanceUnit());
            // 9000 rpm is 9000 · π/30 rad/s.
            Assert.Equal(9000 * Math.PI / 30, calculator.GetMaxMechanicalSpeed().ValueInSI, 6);
            Assert.Equal(3750 / (2 * (1 + (0.005 + 0.014) / 0.082)), calculator.GetMaxForceBearingA(x).ValueInSI, 6);
            var b = calculator.GetMaxForcesBearingB(x);
            Assert.Equal(2360 * 0.082 / (2 * 0.019), b.maxFrB.ValueInSI, 6);
            Assert.Equal(2360, b.maxFaB.ValueInSI, 6);
            // With the brake the bearings sit further apart, so bearing A carries more.
            Assert.Equal(3750 / (2 * (1 + 0.019 / 0.115)), MotorBearingLoadCalculator.CreateCalculator(motor, true).GetMaxForceBearingA(x).ValueInSI, 6);
            // The lifetime is 20000 h given in seconds, taken at 3 speed points; the allowed force
            // falls as the speed rises.
            var allowed = calculator.CalculateAllowedRadialForces(new MDDouble(20000 * 3600.0, new TimeUnit()), new MDDouble(40, new TemperatureUnit()), x,
                new MDDouble(50, new ForceUnit()), new MDDouble(1, new TorqueUnit()), 3);
            Assert.True(allowed.MaxFr[0] > allowed.MaxFr[1] && allowed.MaxFr[1] > allowed.MaxFr[2] && allowed.MaxFr[2] > 0);
            // At the top speed (9000 rpm) the allowed force still gives the lifetime asked for.
            Assert.True(calculator.Calculate(new MDDouble(allowed.Omega[2], new AngularSpeedUnit()), new MDDouble(40, new TemperatureUnit()), x,
                new MDDouble(allowed.MaxFr[2], new ForceUnit()), new MDDouble(50, new ForceUnit())).L50.ValueInSI >= 0.99 * 20000 * 3600);
            // The flange screws read the brake configuration's bearing distances too.
            var braked = MotorBearingLoadCalculator.CreateCalculator(motor, true).CalculateAllowedRadialForces(new MDDouble(20000 * 3600.0, new TimeUnit()),
                new MDDouble(40, new TemperatureUnit()), x, new MDDouble(50, new ForceUnit()), new MDDouble(1, new TorqueUnit()), 3);
            Assert.True(braked.MaxFr[2] > 0);
        }

        [Fact]
        public void CabinetPowerLossAndAxisCurrentFollowSupplyAndChannel()
        {
            var drive = DrivePoolExtra.Instance.LookupFromOrderCode("AX8206-x000-0000");
            // 15 W constant, 1.5 % of 2 kW infeed power, 8 W/A of 4 A axis current.
            Assert.Equal(15 + 30 + 32, drive.CabinetPowerLossCalculator.GetPowerLoss(new MDDouble(2000, new PowerUnit()), new MDDouble(4, new CurrentUnit()),
                MainSupplyType.PHASE_3_AC, Volts(400)).ValueInSI, 6);
            var cont = drive.AxisModule.ContCurrentConfig;
            // At 400 V three-phase the axis gives 6 A.
            Assert.Equal(6, cont.GetCurrent(MainSupplyType.PHASE_3_AC, Volts(400)).ValueInSI);
            // At a 16 kHz switching frequency the axis current falls to 4.5 A.
            Assert.Equal(4.5, cont.GetCurrent(MainSupplyType.PHASE_3_AC, Volts(400), null, -1, new MDDouble(16000, new FrequencyUnit())).ValueInSI);
            Assert.Equal(4, cont.GetCurrent(MainSupplyType.PHASE_1_AC, Volts(230)).ValueInSI);
            var group = DriveGroup.GetDriveGroup(drive.DriveGroupIdx);
            Assert.True(group.IsAllowedSupply(MainSupplyType.PHASE_1_AC, 230));
            // A 48 V DC supply is not allowed for this group.
            Assert.False(group.IsAllowedSupply(MainSupplyType.PHASE_1_DC, 48));
            Assert.True(group.CanConnectMotor(MotorAddendaPoolExtra.Instance.LookupFromOrderCode("AM8031-xDxx-0000")));
        }

        [Fact]
        public void FosterModelIsFittedToTheOverloadCurveOfTheBrakeResistor()
        {
            var resistor = BrakeResistancePoolExtra.Instance.LookupFromOrderCode("AX2090-BW65-0300");
            var model = resistor.FosterModel;
            // The shipped curve was made from K = 0.04, T1 = 0.8 s, T2 = 60 s over a 120 s base time.
            Assert.Equal(0.04, model.K, 2);
            Assert.Equal(0.8, model.T1, 1);
            Assert.Equal(60, model.T2, 0);
            // At 12 the model is close to 1/4.67, the overload factor.
            Assert.Equal(1 / 4.67, model.Eval(12), 2);
            // A voltage of -1 means no DC-link cap, so the peak is 300 W · 4.67.
            Assert.Equal(300 * 4.67, resistor.getPeakPower(0.1, -1).ValueInSI, 6);
            // At 100 V the DC link caps the peak power at U²/R.
            Assert.Equal(100.0 * 100 / 47, resistor.getPeakPower(0.1, 100).ValueInSI, 6);
        }
    }
}
