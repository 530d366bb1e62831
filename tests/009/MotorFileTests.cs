using System.IO;
using System.Linq;
using System.Reflection;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.ViewModels;
using Examples.DriveManager;
using Tests.DriveManagerLib;
using Xunit;

namespace Tests.DriveManagerUI
{
    /// <summary>Motor file export and import of 009's motor selection dialog (SelectMotorExViewModel) over the WPF stand-ins of stubs/.</summary>
    [Collection("Drive base catalogue")]
    public class MotorFileTests
    {
        [Fact]
        public void ExportedMotorIsImportedIntoAnotherDriveWithItsValues()
        {
            string dir = DriveManagerJobTests.NewFolder(), file = Path.Combine(dir, "AM8031-0D00-0000.dmmotor");
            DriveLogic logic = MotorFileVerb.OpenProject(DriveManagerJobTests.Data("project.tsproj"), DriveManagerJobTests.Data("esi"), dir);
            DriveRefType sourceRef = logic.DMProj.DriveRefs[0];
            DMInverterChannelType source = sourceRef.Data.Inverter.Channels[0], target = logic.DMProj.DriveRefs[1].Data.Inverter.Channels[0];
            Assert.Equal(0, new TcDM2ItemAutomationInterfaceHelper(logic, sourceRef, source).LoadMotor(logic.GetTwinCATLogic(source), "AM8031-0D00-0000", 0, null, 0, 0));

            Assert.Equal(file, MotorFileVerb.Export(logic, source, file));
            DMMotorType imported = MotorFileVerb.Import(logic, target, file);
            WpfShells.TakeShown();

            Assert.Same(imported, target.Block[0].Motor);
            Assert.True(imported.IsManualInput);
            Assert.Equal("Privalix", imported.DatabaseType.VendorName);
            // The data sheet's values come through the form and the file unchanged (the thermal time constant in minutes).
            Assert.Empty(MotorFileVerb.Differing(source.Block[0].Motor, imported));
            Assert.Equal("20", imported.DatabaseParameters.Single(p => p.Name == CalreTra.TcDriveBase.DataNameType.Mtc).Data.Value);
        }

        /// <summary>The sheet's motor as the dialog builds it from the form (raised from a take over as asked).</summary>
        private static DMMotorType Built(MotorManualDataSheetBaseViewModel sheet, bool raisedFromTakeOver)
        {
            var args = new object[] { null, raisedFromTakeOver, true };
            Assert.True((bool)typeof(MotorManualDataSheetBaseViewModel).GetMethod("TryGetInputDMMotorType", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(sheet, args));
            return (DMMotorType)args[0];
        }

        private static void Basic(MotorManualDataSheetBaseViewModel sheet, string orderCode)
        {
            var basic = sheet.GroupedManualInputs.First(g => g.Group == ManualDataSheetItemGroup.Basic).ManualDataSheetParaCol;
            basic.SetTextParameter(DataNameType.Vendor.ToString(), "Vendor");
            basic.SetTextParameter(DataNameType.OrderCode.ToString(), orderCode);
        }

        [Fact]
        public void ManualStepperMotorKeepsItsHoldingBrake()
        {
            var sheets = new ManualDataSheetGenHelper();
            sheets.InitReset(null, ConstrTypeType.StepperRot, false, false);
            Basic(sheets.CurrentMotorManualDataSheet, "S1");
            ((MotorBrakeInputViewModel)sheets.CurrentMotorManualDataSheet.GroupedManualInputs.First(g => g.Group == ManualDataSheetItemGroup.Brake)).HasHoldingBrake = true;
            DMMotorType motor = Built(sheets.CurrentMotorManualDataSheet, false);
            // One brake type, the holding brake's, as a reload reads the first.
            Assert.Equal(new[] { "1" }, motor.DatabaseParameters.Where(p => p.Name == DataNameType.BrakeType).Select(p => p.Data.Value));
            var reloaded = new ManualDataSheetGenHelper();
            reloaded.InitReset(motor, ConstrTypeType.StepperRot, false, false);
            Assert.True(((MotorBrakeInputViewModel)reloaded.CurrentMotorManualDataSheet.GroupedManualInputs.First(g => g.Group == ManualDataSheetItemGroup.Brake)).HasHoldingBrake);
        }

        [Fact]
        public void TakenOverSynchronousMotorKeepsAllInductanceCurvePoints()
        {
            double[] current = Enumerable.Range(1, 12).Select(i => (double)i).ToArray(), inductance = current.Select(i => 0.02 - i / 1000).ToArray();
            var lqi = new DSParameterType { Name = DataNameType.Lqi, DataTable = new[] { new ParameterTypeDataTable { item = current }, new ParameterTypeDataTable { item = inductance } } };
            var taken = new DMMotorType { DatabaseType = new DSMotorType { ConstructType = ConstrTypeType.SyncRot }, DatabaseParameters = new System.Collections.Generic.List<DSParameterType> { lqi } };
            var sheets = new ManualDataSheetGenHelper();
            sheets.InitReset(taken, ConstrTypeType.SyncRot, false, true, true);
            Basic(sheets.CurrentMotorManualDataSheet, "M1");
            DSParameterType built = Built(sheets.CurrentMotorManualDataSheet, true).DatabaseParameters.Single(p => p.Name == DataNameType.Lqi);
            Assert.Equal(current, built.DataTable[0].item);
            Assert.Equal(inductance, built.DataTable[1].item);
        }

        [Fact]
        public void TakenOverSynchronousMotorWithAnEmptyInductanceCurveIsBuilt()
        {
            var taken = new DMMotorType { DatabaseType = new DSMotorType { ConstructType = ConstrTypeType.SyncRot }, DatabaseParameters = new System.Collections.Generic.List<DSParameterType> { new DSParameterType { Name = DataNameType.Lqi } } };
            var sheets = new ManualDataSheetGenHelper();
            sheets.InitReset(taken, ConstrTypeType.SyncRot, false, true, true);
            Basic(sheets.CurrentMotorManualDataSheet, "M1");
            Assert.DoesNotContain(Built(sheets.CurrentMotorManualDataSheet, true).DatabaseParameters, p => p.Name == DataNameType.Lqi);
        }
    }
}
