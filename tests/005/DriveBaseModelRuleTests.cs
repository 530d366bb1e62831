using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using Examples.DriveManager;
using Privalix.TcDriveCommon.LinAlg;
using Privalix.TcDriveCommon.Systems;
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveBase.Helper;
using CalreTra.TcDriveBase.Models;
using CalreTra.TcDriveBase.Models.OrderCode;
using CalreTra.TcDriveBase.Util;
using Xunit;
using static Tests.DriveBase.DriveBaseModelJobTests;

namespace Tests.DriveBase
{
    /// <summary>The rules, branches and error paths that the jobs of the drive base rest on.</summary>
    [Collection("Drive base catalogue")]
    public class DriveBaseModelRuleTests
    {
        public DriveBaseModelRuleTests()
        {
            Catalogue.Use(true);
        }

        [Fact]
        public void OrderCodesRefuseWhatTheArticleDoesNotOffer()
        {
            Assert.Null(Catalogue.Configure("AX8206-9000-0000"));
            Assert.Null(Catalogue.Configure("AG2250-LP070S-7-201"));
            Assert.False(Catalogue.Configure("AG2250-LP070S-7-x01").OrderCodeIsComplete());
            // A cable length is kept in decimetres: 12.3 m reads back from its code.
            Assert.Equal(12.3, Catalogue.Configure("ZK4500-8023-0123").GetParameter(OrderCode.CableLengthName), 9);
            var cable = OrderCode.GenerateOrderCode(Catalogue.FindModel("ZK4500-8023-0xxx"));
            Assert.Throws<ParametrizationRangeException>(() => cable.SetParameter(OrderCode.CableLengthName, 60));
        }

        [Fact]
        public void SupplyValuesAreTakenPerSupplyType()
        {
            var drive = DrivePoolExtra.Instance.LookupFromOrderCode("AX8206-x000-0000");
            Assert.Equal(new double[] { 0, 6, 10 }, new[] { MainSupplyType.PHASE_1_DC, MainSupplyType.PHASE_1_AC, MainSupplyType.PHASE_3_AC }
                .Select(s => drive.InfeedModule.getContCurrent(s).ValueInSI));
            Assert.True(drive.InfeedModule.IsAllowedSupply(Volts(230), MainSupplyType.PHASE_1_AC));
            Assert.False(drive.InfeedModule.IsAllowedSupply(Volts(230), MainSupplyType.PHASE_1_DC));
            Assert.False(drive.InfeedModule.IsAllowedSupply(Volts(250), MainSupplyType.PHASE_1_AC));
            // Above every voltage of the current table the rows of its highest voltage count.
            Assert.Equal(5, drive.AxisModule.ContCurrentConfig.GetCurrent(MainSupplyType.PHASE_3_AC, Volts(528)).ValueInSI);
            Assert.Null(drive.AxisModule.ContCurrentConfig.GetCurrent(MainSupplyType.PHASE_1_DC, Volts(48)));
            // Without an axis-loss row for the supply, only the constant and the infeed part remain.
            Assert.Equal(15 + 15, drive.CabinetPowerLossCalculator.GetPowerLoss(new MDDouble(1000, new PowerUnit()), new MDDouble(3, new CurrentUnit()),
                MainSupplyType.PHASE_1_AC, Volts(230)).ValueInSI, 6);
        }

        [Fact]
        public void MotorsFitDrivesOnlyWithAnAllowedFeedbackAndDesign()
        {
            var motor = (RotaryPmsmAddDataModel)MotorAddendaPoolExtra.Instance.LookupFromOrderCode("AM8031-xDxx-0000");
            Assert.True(motor.IsPossibleMotor(true, false, FeedbackDict.FeedbackEnum.Resolver, PrivalixMotorShaft.FeatherKeyGroove, HygienicDesignEnum.NoHygienicDesign, 400, false));
            Assert.False(motor.IsPossibleMotor(false, false, FeedbackDict.FeedbackEnum.Oct24BitST_Safe, PrivalixMotorShaft.SmoothShaft, HygienicDesignEnum.NoHygienicDesign, 400, false));
            Assert.False(motor.IsPossibleMotor(false, false, FeedbackDict.FeedbackEnum.Resolver, PrivalixMotorShaft.SealingRingSmoothShaft, HygienicDesignEnum.NoHygienicDesign, 400, false));
            Assert.False(motor.IsPossibleMotor(false, false, FeedbackDict.FeedbackEnum.Resolver, PrivalixMotorShaft.SmoothShaft, HygienicDesignEnum.HygienicDesignStainlessSteel, 400, false));
            // The configuration bits pick the STEP model: resolver motors have two connectors.
            Assert.Equal(new[] { "AM8031-oct-step", "AM8031-oct-brake-step", "AM8031-resolver-brake-step" }, new[]
            {
                motor.StepDefinition.GetFileID(false, FeedbackDict.FeedbackEnum.Oct18BitST), motor.StepDefinition.GetFileID(true, FeedbackDict.FeedbackEnum.Oct18BitST),
                motor.StepDefinition.GetFileID(true, FeedbackDict.FeedbackEnum.Resolver),
            });
            Assert.Equal(0.134, motor.GetMotorLength(MotorAddDataConfigEnum.Feedback).ValueInSI, 9);
        }

        [Fact]
        public void HigherMainsVoltageReachesHigherSpeedsAndTheBrakeModelIsKept()
        {
            var motor = MotorPoolExtra.Instance.LookupSynchronACMotor("AM8031-0D01-0000");
            double Top(double volts) => PMSM_CharacteristicCalculator.CreateCharacteristicCalculator(motor, Volts(volts)).CalcBoundaryCurvesOutForce(8).MaximalCurve.Item1.Last();
            Assert.True(Top(480) > Top(400) && Top(400) > Top(230));
            // The mechanical limit caps the speed of every curve.
            Assert.True(Top(1000) <= motor.MaxMechanicalSpeed.ValueInSI + 1e-9);
            var addendum = (RotaryPmsmAddDataModel)MotorAddendaPoolExtra.Instance.LookupFromOrderCode("AM8031-xDxx-0000");
            Assert.Same(motor, addendum.GetPmsmMotorDSModel(true));
            Assert.Equal(3.2, addendum.GetPmsmMotorDSModel(true).HoldingBrakeTorque.ValueInSI, 9);
        }

        [Fact]
        public void BearingLivesFollowTheLoadTheReliabilityAndTheAxialShare()
        {
            var bearing = MotorAddendaPoolExtra.Instance.BearingDict["B6001"];
            var omega = new MDDouble(3000 * Math.PI / 30, new AngularSpeedUnit());
            var temp = new MDDouble(40, new TemperatureUnit());
            var light = bearing.CalculateLifetimes(200, 0, omega, temp);
            var heavy = bearing.CalculateLifetimes(400, 0, omega, temp);
            // Basic rating life L10 = (C/P)³ · 10⁶ revolutions.
            Assert.Equal(Math.Pow(5400 / 200.0, 3) * 1e6 / (60 * 3000), light.Item3.ValueInSI / 3600, 3);
            Assert.Equal(8, light.Item3.ValueInSI / heavy.Item3.ValueInSI, 9);
            Assert.True(light.Item2.ValueInSI < light.Item3.ValueInSI && light.Item3.ValueInSI < light.Item4.ValueInSI);
            Assert.Equal(1, BearingModel.ReliabilityFactor(90), 9);
            Assert.Equal(200, BearingModel.EquivalentLoad(200, 50), 9);
            Assert.Equal(0.56 * 200 + 1.5 * 100, BearingModel.EquivalentLoad(200, 100), 9);
            // The bound stays a bound: at that radial force even the longest life is within the lifetime asked for.
            double bound = bearing.GetMaximalRadialForce(20000, 3000);
            Assert.True(bearing.CalculateLifetimes(bound, 0, omega, temp).Item1.ValueInSI / 3600 <= 20000 * (1 + 1e-9));
        }

        [Fact]
        public void FosterFitRejectsACurveNoThermalModelFollows()
        {
            var curve = new CharacteristicCurve((Vector)new[] { 0.01, 0.1, 1.0 }, (Vector)new[] { 1.0, 5.0, 20.0 });
            var model = BrakeResistanceFosterModel.CreateFosterModel(curve, 120);
            Assert.True(model == null || model.QuadraticError >= 2);
            var resistor = BrakeResistancePoolExtra.Instance.LookupFromOrderCode("AX2090-BW65-0300");
            Assert.True(BrakeResistanceFosterModel.CalcError(resistor.FosterModel.K, resistor.FosterModel.T1, resistor.FosterModel.T2, resistor.OverloadFactors, 120)
                < BrakeResistanceFosterModel.CalcError(0.1, 10, 100, resistor.OverloadFactors, 120));
            Assert.True(resistor.isCompatibleDrive("AX8206-1000-0000"));
            Assert.False(resistor.isCompatibleDrive("AX5206-0000-0200"));
        }

        [Fact]
        public void DataSheetUnitsBecomeTheirUnits()
        {
            var rps = UnitUtil.CreateMDDouble(new DataType { Value = "1", unitSiNumerator = DataSheetDataUnitType.revolution, unitSiDenominator = DataSheetDataUnitType.second });
            Assert.Equal(2 * Math.PI, rps.ValueInSI, 9);
            var ke = UnitUtil.CreateMDDouble(new DataType { Value = "0.0545", unitSiNumerator = DataSheetDataUnitType.volt, unitSiDenominator = DataSheetDataUnitType.revolutionsminuterpm });
            Assert.Equal(0.0545 * 30 / Math.PI, ke.ValueInSI, 9);
            var milli = UnitUtil.CreateMDDouble(new DataType { Value = "21", unitPrefix = -3, unitSiNumerator = DataSheetDataUnitType.henry });
            Assert.Equal(0.021, milli.ValueInSI, 12);
            Assert.Equal(DSType.BrakeResistance, DSTypeUtil.Convert(typeof(BrakeResistancePool)));
            Assert.Throws<NotImplementedException>(() => DSTypeUtil.Convert(typeof(string)));
        }

        private static string P(string name, string value, string unit = null) =>
            "<Parameter><Name>" + name + "</Name><Data type=\"real64\"" + (unit == null ? "" : " unitSiNumerator=\"" + unit + "\"") + ">" + value + "</Data></Parameter>";

        /// <summary>The drive modules of a sheet holding these drives and parameter sets, built as the drive pool builds them.</summary>
        private static DriveModuleModel[] Modules(string drives, string sets = "")
        {
            var ds = (DrivesDataSheet)new XmlSerializer(typeof(DrivesDataSheet)).Deserialize(new StringReader(
                "<DrivesDataSheet><Drives>" + drives + "</Drives><Parametersets>" + sets + "</Parametersets></DrivesDataSheet>"));
            var create = typeof(DriveModuleModel).GetMethod("createDriveModule", BindingFlags.NonPublic | BindingFlags.Static);
            return ds.Drives.Select(d => (DriveModuleModel)create.Invoke(null, new object[] { d, "Privalix", ds })).ToArray();
        }

        [Fact]
        public void ModulesWithoutAMatchingParameterSetTakeTheDriveEntry()
        {
            var m = Modules("<Drive><OrderCode>AXIS</OrderCode><AxisModule></AxisModule>" + P("ModuleTypes", "4") + P("AxisNrOfChannels", "2") + P("AxisModuleOptions", "0") + "</Drive>"
                + "<Drive><OrderCode>CPL-A</OrderCode><CouplingModule></CouplingModule>" + P("ModuleTypes", "64") + P("CouplingNrChannels", "2") + "</Drive>"
                + "<Drive><OrderCode>CPL-B</OrderCode><CouplingModule>CPL9</CouplingModule>" + P("ModuleTypes", "64") + P("CouplingNrChannels", "3") + "</Drive>",
                "<CouplingParameterset><CouplingType>CPL1</CouplingType></CouplingParameterset>");
            Assert.Equal(2u, m[0].AxisModule.NrOfChannels);
            Assert.Equal(new uint[] { 2, 3 }, m.Skip(1).Select(x => x.CouplingModule.NrOfChannels));
        }

        [Fact]
        public void RatingsLeftAtTheirZeroDefaultsAreNotConsistent()
        {
            var axisOnly = DrivePoolExtra.Instance.LookupFromOrderCode("AX8108-x000-0000");
            var full = DrivePoolExtra.Instance.LookupFromOrderCode("AX8206-x000-0000");
            Assert.False(axisOnly.ChopperModule.IsDataConsistent(axisOnly.GeneralOrderCode));
            Assert.False(axisOnly.InfeedModule.IsDataConsistent(axisOnly.GeneralOrderCode));
            Assert.False(axisOnly.CapacitanceModule.IsDataConsistent(axisOnly.GeneralOrderCode));
            Assert.False(axisOnly.RegeneratorModule.IsDataConsistent(axisOnly.GeneralOrderCode));
            Assert.True(full.ChopperModule.IsDataConsistent(full.GeneralOrderCode) && full.InfeedModule.IsDataConsistent(full.GeneralOrderCode)
                && full.CapacitanceModule.IsDataConsistent(full.GeneralOrderCode));
        }

        [Fact]
        public void TheGroupsSettableDcLinkRangeIsWhereAllRegeneratorsWork()
        {
            string Regenerator(string code, string min, string max) => "<Drive><OrderCode>" + code + "</OrderCode>" + P("ModuleTypes", "32") + P("RegeneratorMainsSupply", "4")
                + P("RegeneratorMinimalDCVoltage", min, "volt") + P("RegeneratorMaximalDCVoltage", max, "volt") + "</Drive>";
            var group = new DriveModuleGroup { DeviceList = Modules(Regenerator("R1", "500", "800") + Regenerator("R2", "550", "750")).Select(m => new DriveModule(m)).ToList() };
            Assert.Equal(550, group.MinimalSetableDCLinkVoltage.ValueInSI);
            Assert.Equal(750, group.MaximalSetableDCLinkVoltage.ValueInSI);
            // An axis module on the same DC link regenerates nothing and leaves the range as it is.
            group.AxisList.Add(new DriveModule(DrivePoolExtra.Instance.LookupFromOrderCode("AX8108-x000-0000")));
            Assert.Equal(750, group.MaximalSetableDCLinkVoltage.ValueInSI);
        }

        [Fact]
        public void TheGroupsBleederResistanceIsItsResistorsInParallel()
        {
            string Chopper(string code) => "<Drive><OrderCode>" + code + "</OrderCode>" + P("ModuleTypes", "8") + P("InternalBrakingResistance", "AX2090-BW65-0300") + "</Drive>";
            var group = new DriveModuleGroup { DeviceList = Modules(Chopper("C1")).Select(m => new DriveModule(m)).ToList() };
            Assert.Equal(47, group.BleederResistance.ValueInSI, 9);
            // An axis module without a resistor adds none; three 47 Ω resistors give a third of it.
            group.AxisList.Add(new DriveModule(DrivePoolExtra.Instance.LookupFromOrderCode("AX8108-x000-0000")));
            group.DeviceList = Modules(Chopper("C1") + Chopper("C2") + Chopper("C3")).Select(m => new DriveModule(m)).ToList();
            Assert.Equal(47 / 3.0, group.BleederResistance.ValueInSI, 9);
        }

        [Fact]
        public void FlangesHeldAsTheBaseTypeCompareTheirKind()
        {
            GearboxFlangeModel square = new QuadraticGearboxFlangeModel();
            MotorFlangeModel motorSquare = new QuadraticMotorFlangeModel();
            Assert.True(square == new QuadraticGearboxFlangeModel() && motorSquare == new QuadraticMotorFlangeModel());
            Assert.False(square == new CylindricalGearboxFlangeModel());
            Assert.False(motorSquare == new CylindricalMotorFlangeModel());
        }

        [Fact]
        public void AGearboxFlangeWithoutItsSideLengthOrDiameterIsNotBuilt()
        {
            GearboxParameterType P(GearboxDataNameType name, string value) => new GearboxParameterType { Name = name, Data = new DataType { Value = value } };
            GearboxFlangeModel Flange(params GearboxParameterType[] own) => GearboxFlangeModel.CreateGearboxFlangeModel(new DriveSideFlangeParametersetType { Parameter = own.Concat(new[]
            {
                P(GearboxDataNameType.ShaftDiameterDriveSide, "0.009"), P(GearboxDataNameType.ShaftLengthDriveSide, "0.02"), P(GearboxDataNameType.CenterHoleDiameterDriveSide, "0.04"),
                P(GearboxDataNameType.CenterHoleDepthDriveSide, "0.003"), P(GearboxDataNameType.PitchCircleDiameterDriveSide, "0.063"),
                P(GearboxDataNameType.ThreadSizeDriveSide, "M5"), P(GearboxDataNameType.ThreadDepthDriveSide, "0.01"),
            }).ToArray() });
            Assert.IsType<QuadraticGearboxFlangeModel>(Flange(P(GearboxDataNameType.FlangeConstructionType, "0"), P(GearboxDataNameType.FlangeSideLengthDriveSide, "0.058")));
            Assert.Null(Flange(P(GearboxDataNameType.FlangeConstructionType, "0")));
            Assert.Null(Flange(P(GearboxDataNameType.FlangeConstructionType, "1")));
        }

        [Fact]
        public void ABiSSFeedbackKeepsItsCrcPolynomialAndItsInvertedCrc()
        {
            FeedbackParameterType F(FeedbackDataNameType name, string value) => new FeedbackParameterType { Name = name, Data = new DataType { Value = value } };
            var fb = FeedbackModel.CreateFeedback(new FeedbackType { OrderCode = "BISS-C", Parameter = new[]
            {
                F(FeedbackDataNameType.AbsolutePositionInterface, ((int)AbsolutePositionInterfaceType.Item5BiSSC).ToString()),
                F(FeedbackDataNameType.AbsolutePositionData_SensorMode_CrcPolynomial, "67"), F(FeedbackDataNameType.AbsolutePositionData_SensorMode_InvertedCrc, "1"),
            } }, null, false);
            Assert.Equal(67, fb.AbsolutePositionData.BiSS.CrcPolynomial.ValueInSI);
            Assert.Equal(1, fb.AbsolutePositionData.BiSS.InvertedCrc.ValueInSI);
        }
    }
}
