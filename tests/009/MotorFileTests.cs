using System.IO;
using System.Linq;
using CalreTra.TcDriveManagerLib;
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
    }
}
