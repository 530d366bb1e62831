using System;
using System.IO;
using CalreTra.TcDriveManager;
using CalreTra.TcDriveManagerLib;
using Examples.DriveManager;
using Microsoft.VisualStudio.Project;
using Xunit;

namespace Tests.DriveProject
{
    /// <summary>A drive manager project opened as the project factory opens it (the drive files are opened one reader at a time).</summary>
    [Collection("Drive manager project files")]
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
    }
}
