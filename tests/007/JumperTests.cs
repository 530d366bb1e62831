using System;
using System.IO;
using System.Linq;
using CalreTra.TcDriveManager;
using Examples.DriveManager;
using Microsoft.VisualStudio.OLE.Interop;
using TwinCAT.DriveManager2.Automation;
using Xunit;

namespace Tests.DriveProject
{
    /// <summary>"Go to linked item" (commands 5457-5462) between the drive manager's nodes and the TwinCAT project's items.</summary>
    [Collection("Drive base catalogue")]
    public class JumperTests
    {
        private static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "dm2");

        [Fact]
        public void LinkedItemsAreOfferedAndSelectedFromTheChannelTheEtherCATDeviceAndTheNCAxis()
        {
            var shell = new VsShell();
            var package = Dm2PackageVerb.Load(shell);
            string dir = Path.Combine(Path.GetTempPath(), "dm2jump-" + Guid.NewGuid().ToString("N"));
            var project = Dm2JumpVerb.OpenSolution(shell, Path.Combine(Data, "linked", "linked.tcdmproj"), Path.Combine(Data, "linked.tsproj"), dir, out XaeVsProject xae);
            Assert.Equal(85L, ((ITcDriveManagerProj2)project.GetAutomationObject()).SearchDrives(0));

            // Selects the start item, notes which commands are enabled for it, runs the command
            // (which must return 0) and gives "enabled ids" plus the new selection.
            string Jump(string start, uint command)
            {
                Dm2JumpVerb.Select(shell, project, xae, start);
                var enabled = Dm2JumpVerb.Query(package).Where(c => (c.cmdf & (uint)OLECMDF.OLECMDF_ENABLED) != 0).Select(c => c.cmdID).ToArray();
                Guid set = Dm2PackageVerb.CommandSet;
                Assert.Equal(0, ((IOleCommandTarget)package).Exec(ref set, command, 0, IntPtr.Zero, IntPtr.Zero));
                return string.Join(",", enabled) + " " + Dm2JumpVerb.Selection(shell, project, xae);
            }

            // From the channel, 5457 goes to the device item and 5458 to the axis.
            Assert.Equal("5457,5458 linked TIID^Device 1 (EtherCAT)^Drive 1 (AX8206)", Jump("dm2:Drive 1 (AX8206)^Channel A", 5457));
            Assert.Equal("5457,5458 linked TINC^NC-Task 1 SAF^Axes^Axis 1", Jump("dm2:Drive 1 (AX8206)^Channel A", 5458));
            // From the device, 5460 goes back to the drive; from the axis, 5461 goes back to the
            // channel.
            Assert.Equal("5458,5460,5461 linked Drive 1 (AX8206)", Jump("xae:TIID^Device 1 (EtherCAT)^Drive 1 (AX8206)", 5460));
            Assert.Equal("5457,5461 linked Channel A", Jump("xae:TINC^NC-Task 1 SAF^Axes^Axis 1", 5461));
            // Drive 2 has only 5457 enabled, and running 5458 there leaves the selection where it
            // was.
            Assert.Equal("5457 linked Drive 2 (AX8206)", Jump("dm2:Drive 2 (AX8206)", 5458));
            Assert.Equal(new uint[] { 2, 2 }, xae.Commands.Select(c => c.Item3));
        }

        [Fact]
        public void LinkedItemsAreOfferedInAProjectWithAFolder()
        {
            var shell = new VsShell();
            var package = Dm2PackageVerb.Load(shell);
            string src = Path.Combine(Path.GetTempPath(), "dm2jump-folder-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(src);
            // The drive files are copied so the project file can be edited without touching the
            // data folder.
            foreach (var file in Directory.GetFiles(Path.Combine(Data, "linked"), "*.tcdmdrv"))
                File.Copy(file, Path.Combine(src, Path.GetFileName(file)));
            // Replace acts on every "</ItemGroup>", so each item group gets the Docs item.
            File.WriteAllText(Path.Combine(src, "linked.tcdmproj"), File.ReadAllText(Path.Combine(Data, "linked", "linked.tcdmproj"))
                .Replace("</ItemGroup>", "  <Content Include=\"Docs\\notes.txt\" />\n  </ItemGroup>"));
            var project = Dm2JumpVerb.OpenSolution(shell, Path.Combine(src, "linked.tcdmproj"), Path.Combine(Data, "linked.tsproj"), Path.Combine(src, "out"), out XaeVsProject xae);
            Assert.Equal(85L, ((ITcDriveManagerProj2)project.GetAutomationObject()).SearchDrives(0));

            // the folder is an item with children that is no drive
            Dm2JumpVerb.Select(shell, project, xae, "dm2:Drive 1 (AX8206)^Channel A");
            // The folder node must not change which commands the channel offers.
            Assert.Equal(new uint[] { 5457, 5458 }, Dm2JumpVerb.Query(package).Where(c => (c.cmdf & (uint)OLECMDF.OLECMDF_ENABLED) != 0).Select(c => c.cmdID));
        }
    }
}
