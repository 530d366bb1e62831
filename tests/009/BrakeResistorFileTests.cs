using System.IO;
using CalreTra.TcDriveManagerLib;
using Examples.DriveManager;
using Tests.DriveManagerLib;
using Xunit;

namespace Tests.DriveManagerUI
{
    /// <summary>Brake resistor file export and import of the brake resistor dialog (009's SelectBrakeResistorViewModel).</summary>
    [Collection("Drive base catalogue")]
    public class BrakeResistorFileTests
    {
        [Fact]
        public void ManualResistorExportedToAFileIsImportedWithTheSameValues()
        {
            Catalogue.Use(true);
            RegistryVerb.EnsureSeeded();
            WpfShells.EnsureApplication();
            string dir = DriveManagerJobTests.NewFolder(), tsproj = DriveManagerJobTests.Data("project.tsproj"), file = Path.Combine(dir, "AX2090-BW65-0300.dmBR");
            var host = new Dm2Host();
            host.UseDescriptions(DriveManagerJobTests.Data("esi"), dir);
            var logic = host.OpenProject(tsproj, dir);
            DriveRefType drvRef = logic.DMProj.DriveRefs[0];
            TwinCATLogic tcLogic = host.Offline(logic, tsproj, drvRef.Data);
            // The finally disposes tcLogic even when an assertion throws.
            try
            {
                Assert.Equal(0, new TcDM2ItemAutomationInterfaceHelper(logic, drvRef, drvRef.Data).LoadAndEnableExternalBrakeResistor("AX2090-BW65-0300", 1));
                // The form's overload table check passes for the catalogue's table, so the export writes the file.
                Assert.Equal(file, BrakeResistorFileVerb.Export(tcLogic, drvRef.Data, file));
                string imported = BrakeResistorFileVerb.Describe(BrakeResistorFileVerb.Import(tcLogic, drvRef.Data, file));
                Assert.Equal("AX2090-BW65-0300 47 ohm, 300 W, 848 V, 120 s, overload 1:1.15 0.5:1.55 0.2:2.81 0.1:4.67 0.05:7.61 0.02:13.22 0.01:19.97", imported);
                // Comparing against the drive's own resistor description shows any field that did
                // not survive the round trip through the file.
                Assert.Equal(BrakeResistorFileVerb.Describe(drvRef.Data.ExternalBrakeResistor), imported);
            }
            finally
            {
                tcLogic.Dispose();
            }
        }
    }
}
