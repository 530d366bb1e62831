using System;
using System.IO;
using System.Runtime.InteropServices;
using CalreTra.TcDriveManager;
using CalreTra.TcDriveManagerLib;
using Examples.DriveManager;
using Microsoft.VisualStudio.Project;
using Xunit;

namespace Tests.DriveProject
{
    /// <summary>A drive manager project opened as the project factory opens it (the drive files are opened one reader at a time).</summary>
    [Collection("Drive base catalogue")]
    public class DriveProjectTests
    {
        [Fact]
        public void AProjectOpensWithItsDrivesAndTheirInverterChannelsAsNodes()
        {
            Catalogue.Use(true);
            var project = new TcDriveManagerProjectNode(null) { Solution = new Dm2Host() };
            Guid iid = Guid.Empty;
            project.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "dm2", "drives.tcdmproj"), null, null, 0, ref iid, out _);

            var axis = Assert.IsType<DriveFileNode>(project.FirstChild);
            Assert.Equal("Drive 1 (AX8206)", axis.Caption);
            Assert.Same(project.DriveLogic, axis.DrvLogic);
            var channel = Assert.IsType<InverterChannelNode>(axis.FirstChild);
            Assert.Equal("Channel A", channel.Caption);
            Assert.Same(axis.Drive.Inverter.Channels[0], channel.IDrvTree);
            Assert.Same(channel, project.NodeFromItemId(channel.ID));
            Assert.Same(channel, project.LookupDMTreeItem("Drive 1 (AX8206)^Channel A"));
            Assert.Equal(TwinCAT.DriveManager2.Automation.TcDMTreeItemType.TCDMTITDRIVEINVERTCHANNEL, channel.GetTcDMTreeItemType());
            var terminal = Assert.IsType<DriveFileNode>(axis.NextSibling);
            Assert.Null(terminal.FirstChild);
            var drives = project.GetEnumerator();
            int count = 0;
            while (drives.MoveNext()) { Assert.IsType<OADriveManagerFileItem>(drives.Current); count++; }
            Assert.Equal(2, count);
        }

        [Fact]
        public void XmlThatTheTwinCATTreeItemRefusesFailsTheWrite()
        {
            var shell = new VsShell();
            Dm2PackageVerb.Load(shell);
            string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "dm2"), dir = Path.Combine(Path.GetTempPath(), "dm2xml-" + Guid.NewGuid().ToString("N"));
            var project = Dm2JumpVerb.OpenSolution(shell, Path.Combine(data, "linked", "linked.tcdmproj"), Path.Combine(data, "linked.tsproj"), dir, out _);
            var sysManager = project.DriveLogic.GetTcSysManager(Path.Combine(dir, "linked.tsproj"));
            var drive = sysManager.LookupTreeItem("TIID^Device 1 (EtherCAT)^Drive 1 (AX8206)");
            Assert.Throws<COMException>(() => project.Solution.EnsureConsumeXml(sysManager, drive, "<TreeItem><Comment>"));
        }
    }
}
