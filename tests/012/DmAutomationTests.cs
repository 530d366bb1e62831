using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Examples.DriveManager;
using TCatSysManagerLib;
using TwinCAT.DriveManager2.Automation;
using Xunit;

namespace Tests.DmAutomation
{
    /// <summary>The automation object driven as a script does, over the XAE stand-in's configuration.</summary>
    public class DmAutomationTests
    {
        private const string Drive = "TIID^Device 1 (EtherCAT)^Drive 1 (AX8206)";

        private static TcDriveManagerStandalone Open(Func<XElement, XElement> edit = null)
        {
            Catalogue.Use(true);
            var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "xae-drives.xml");
            var config = XElement.Load(file);
            if (edit != null)
            {
                file = Path.GetTempFileName();
                edit(config).Save(file);
            }
            var sysMan = new TcSysManagerClass();
            sysMan.OpenConfiguration(file);
            var dm = new TcDriveManagerStandalone();
            dm.SetSystemManager(sysMan);
            return dm;
        }

        [Fact]
        public void AScriptSearchesTheDrivesAndConfiguresADriveAndItsChannel()
        {
            var project = Open().DriveManagerProject;

            Assert.Equal(0, project.SearchDrives());
            var drive = Assert.IsAssignableFrom<ITcDMTreeItem3>(Assert.Single(project.Cast<ITcDMTreeItem>()));
            Assert.Equal(Drive, drive.GetPathName());
            Assert.Equal(TcDMTreeItemType.TCDMTITCOMBINEDAXISDRIVE, drive.GetTcDMTreeItemType());
            var channel = project.LookupDMTreeItem(Drive + "#0");
            Assert.Same(channel, Assert.Single(drive.Cast<ITcDMTreeItem>()));
            Assert.Equal(TcDMTreeItemType.TCDMTITDRIVEINVERTCHANNEL, channel.GetTcDMTreeItemType());
            Assert.Null(project.LookupDMTreeItem(Drive + "#1"));

            Assert.Equal(0, drive.SetPowerSettings(400, 3, 10.0, 10.0));
            Assert.Equal(1874, drive.SetExternalBrakeResistorInUse(true, 0));
            Assert.Equal("The device is not chopper module.", drive.GetErrorMessage(1874));
            Assert.Equal(0, ((ITcDmInverterChannel)channel).LoadMotor("AM8031-0D00-0000", 0, null, 0, 0));
            Assert.Equal(518, ((ITcDmInverterChannel)channel).LoadMotor("AM9999-0000-0000", 0, null, 0, 0));
        }

        [Fact]
        public void SearchDrivesTellsWhyNoDriveIsFound()
        {
            Assert.Equal(81, new TcDriveManagerStandalone().SearchDrives());

            var noMaster = Open(c => { c.Elements("TreeItem").Single(t => (string)t.Element("ItemName") == "TIID").Elements("TreeItem").Remove(); return c; });
            Assert.Equal(83, noMaster.SearchDrives());
            Assert.Empty(noMaster.DriveManagerProject.Cast<object>());

            var noDrive = Open(c => { c.Descendants("TreeItem").Single(t => (string)t.Element("ItemName") == "Drive 1 (AX8206)").Remove(); return c; });
            Assert.Equal(84, noDrive.SearchDrives());
            Assert.Equal("No supported drives are found in the selected EtherCAT master in the TwinCAT project.", noDrive.GetErrorMessage(84));
        }
    }
}
