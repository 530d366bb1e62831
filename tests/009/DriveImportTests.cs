using System.Linq;
using CalreTra.TcBaseData;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.ViewModels;
using Examples.DriveManager;
using Tests.DriveManagerLib;
using Xunit;

namespace Tests.DriveManagerUI
{
    /// <summary>Import of a drive configuration (009's ImportDriveViewModel) over the WPF stand-ins of stubs/.</summary>
    [Collection("Drive base catalogue")]
    public class DriveImportTests
    {
        [Fact]
        public void ExportedDriveIsComparedAndImportedIntoAnotherDrive()
        {
            string dir = DriveManagerJobTests.NewFolder(), file = System.IO.Path.Combine(dir, "source.dm2exp");
            DriveLogic logic = MotorFileVerb.OpenProject(DriveManagerJobTests.Data("project.tsproj"), DriveManagerJobTests.Data("esi"), dir);
            DriveRefType sourceRef = logic.DMProj.DriveRefs[0];
            DMInverterChannelType source = sourceRef.Data.Inverter.Channels[0], target = logic.DMProj.DriveRefs[1].Data.Inverter.Channels[0];
            // The motor goes into the source before the export, so the file carries it.
            Assert.Equal(0, new TcDM2ItemAutomationInterfaceHelper(logic, sourceRef, source).LoadMotor(logic.GetTwinCATLogic(source), "AM8031-0D00-0000", 0, null, 0, 0));
            Assert.True(logic.Export(sourceRef.Data, file));

            // Compared only (no import offered), the motor of the file is to be added to the target.
            var compare = DriveImportVerb.OpenImport(logic, target, file, false);
            // Single() requires the comparison to yield exactly one pair, the channel block.
            var block = (DMChannelBlockImportEntryPairViewModel)compare.DMConfigImportGroup.ImportEntryPairs.Single();
            Assert.Equal("AM8031-0D00-0000", block.MotorConfigEntryPair.SourceValue);
            Assert.Equal(ImportPrompt.Add, block.MotorConfigEntryPair.ImportPrompt);
            Assert.False(compare.IsImportAllowed);
            Assert.Null(target.Block[0].Motor);

            // With no file and import allowed, the source comes from the project's own drives, and
            // the exported source drive is the one selected.
            var import = DriveImportVerb.OpenImport(logic, target, null, true);
            Assert.Equal(sourceRef.Data.Name, import.SourceDriveSelector.SelectedDMDriveName);
            import.ImportCommand.Execute(null);
            Assert.Equal("AM8031-0D00-0000", target.Block[0].Motor.DatabaseType.OrderCode);
            // The motor's configuration commands (0x3243:2) reach the target's start-up list with the source's values.
            var sourceCommands = logic.GetTwinCATLogic(source).Startuplist.CoEInitCmdList.Select(c => c.Index.ParseHexDecStringToInt() + ":" + c.SubIndex.ParseHexDecStringToInt() + "=" + System.BitConverter.ToString(c.Data.Value)).ToList();
            var targetCommands = logic.GetTwinCATLogic(target).Startuplist.CoEInitCmdList.Select(c => c.Index.ParseHexDecStringToInt() + ":" + c.SubIndex.ParseHexDecStringToInt() + "=" + System.BitConverter.ToString(c.Data.Value)).ToList();
            Assert.Contains("12867:2=33-33-33-40", sourceCommands);
            Assert.Contains("12867:2=33-33-33-40", targetCommands);
        }
    }
}
