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
    [Collection("Drive base catalogue")]
    public class DmAutomationTests
    {
        private const string Drive = "TIID^Device 1 (EtherCAT)^Drive 1 (AX8206)";

        /// <summary>
        /// Kept so a test can read the box and axis XML back after the automation wrote to them.
        /// </summary>
        private static TcSysManagerClass sysMan;

        private static TcDriveManagerStandalone Open(Func<XElement, XElement> edit = null, bool descriptions = false)
        {
            Catalogue.Use(true);
            var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "xae-drives.xml");
            var config = XElement.Load(file);
            if (edit != null)
            {
                // An edited configuration goes to a temp file, and the shared data file stays
                // unchanged.
                file = Path.GetTempFileName();
                edit(config).Save(file);
            }
            sysMan = new TcSysManagerClass();
            sysMan.OpenConfiguration(file);
            if (descriptions)
            {
                var host = new Dm2Host();
                host.UseDescriptions(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "dm2", "esi"), Path.Combine(Path.GetTempPath(), "dmauto-" + Guid.NewGuid().ToString("N")));
                // The host's EtherCAT cache with the drive descriptions is handed to the system
                // manager.
                sysMan.SetSpecialFolderOrFilePath(201, host.EtherCATCache);
            }
            var dm = new TcDriveManagerStandalone();
            dm.SetSystemManager(sysMan);
            return dm;
        }

        [Fact]
        public void AScriptSearchesTheDrivesAndConfiguresADriveAndItsChannel()
        {
            var project = Open(descriptions: true).DriveManagerProject;

            // 0 is success. Failures come as codes, such as 81, 83 and 84 in
            // SearchDrivesTellsWhyNoDriveIsFound.
            Assert.Equal(0, project.SearchDrives());
            var drive = Assert.IsAssignableFrom<ITcDMTreeItem3>(Assert.Single(project.Cast<ITcDMTreeItem>()));
            Assert.Equal(Drive, drive.GetPathName());
            Assert.Equal(TcDMTreeItemType.TCDMTITCOMBINEDAXISDRIVE, drive.GetTcDMTreeItemType());
            // A channel's path is the drive's path plus "#" and its index, and this drive has only
            // channel 0.
            var channel = project.LookupDMTreeItem(Drive + "#0");
            Assert.Same(channel, Assert.Single(drive.Cast<ITcDMTreeItem>()));
            Assert.Equal(TcDMTreeItemType.TCDMTITDRIVEINVERTCHANNEL, channel.GetTcDMTreeItemType());
            Assert.Null(project.LookupDMTreeItem(Drive + "#1"));

            Assert.Equal(0, drive.SetPowerSettings(400, 3, 10.0, 10.0));
            Assert.Equal(0, drive.SetExternalBrakeResistorInUse(true, 0));
            Assert.Equal("The device is not chopper module.", drive.GetErrorMessage(1874));
            Assert.Equal(0, ((ITcDmInverterChannel)channel).LoadMotor("AM8031-0D00-0000", 0, null, 0, 0));
            // A motor that is not in the catalogue gives 518.
            Assert.Equal(518, ((ITcDmInverterChannel)channel).LoadMotor("AM9999-0000-0000", 0, null, 0, 0));
        }

        [Fact]
        public void TheStepsOverTheDriveDescriptionWriteTheStartupListAndTheProcessDataOfTheBox()
        {
            var project = Open(descriptions: true).DriveManagerProject;
            Assert.Equal(0, project.SearchDrives());
            var drive = (ITcDMTreeItem3)project.LookupDMTreeItem(Drive);
            var channel = (ITcDmInverterChannel)project.LookupDMTreeItem(Drive + "#0");

            Assert.Equal(0, drive.AdjustStartuplist(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "dm-startup.xml"))));
            var box = XElement.Parse(sysMan.LookupTreeItem(Drive).ProduceXml());
            var cmd = Assert.Single(box.Descendants("InitCmd"), c => (int)c.Element("Index") == 0x3140);
            Assert.Equal("3333B33E", (string)cmd.Element("Data"));
            // A rejected entry gives 1536, and an empty list gives 1537.
            Assert.Equal(1536, drive.AdjustStartuplist("<AdjustStartuplist><Parameter><CoE><Index>#x8011</Index><SubIndex>1</SubIndex><DataUDINT>1</DataUDINT></CoE></Parameter></AdjustStartuplist>"));
            Assert.Equal(1537, drive.AdjustStartuplist("<AdjustStartuplist />"));

            string pdo = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "dm-pdo.xml"));
            Assert.Equal(0, drive.AddPdoEntries(pdo));
            box = XElement.Parse(sysMan.LookupTreeItem(Drive).ProduceXml());
            Assert.Equal("3", (string)box.Descendants("TxPdo").Single(p => (string)p.Element("Index") == "#x1a01").Attribute("Sm"));
            // Adding the same PDO entries a second time is refused with 1621.
            Assert.Equal(1621, drive.AddPdoEntries(pdo));

            // The NC axis' scaling and dynamics follow from the motor: none before it is loaded.
            Assert.Equal(1287, channel.SetNcParameters(10, "mm", 0.1));
            Assert.Equal(0, channel.LoadMotor("AM8031-0D00-0000", 0, null, 0, 0));
            Assert.Equal(0, channel.SetNcParameters(10, "mm", 0.1));
            var axisDef = XElement.Parse(sysMan.LookupTreeItem("TINC^NC-Task 1 SAF^Axes^Axis 1").ProduceXml()).Element("NcAxisDef");
            // The first argument, 10, spread over 2^32 increments is about 2.33e-9.
            Assert.Equal(10 / 4294967296.0, (double)axisDef.Element("Encoder").Element("EncParam").Element("ScaleFactor"), 15);
            Assert.Equal(1200, (double)axisDef.Element("AxisParam").Element("Velo").Element("Maximum"));
            int motorCmds = XElement.Parse(sysMan.LookupTreeItem(Drive).ProduceXml()).Descendants("InitCmd").Count();
            Assert.Equal(0, channel.ResetMotor(0, false));
            // Resetting the motor removes the startup commands that loading it added.
            Assert.True(XElement.Parse(sysMan.LookupTreeItem(Drive).ProduceXml()).Descendants("InitCmd").Count() < motorCmds);
            // An unknown feedback gives 257.
            Assert.Equal(257, channel.LoadMotorFeedback("FB-NONE"));
            Assert.Equal(0, channel.LoadMotorFeedback("FB-RES-2P"));
            var slots = XElement.Parse(sysMan.LookupTreeItem(Drive).ProduceXml()).Descendants("Slots").Single().Elements("Slot").ToList();
            Assert.Equal("#x59D9", (string)slots[55].Element("Module").Element("ModuleIdent"));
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
