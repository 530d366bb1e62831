using System;
using System.IO;
using Examples.DriveManager;
using TCatSysManagerLib;
using TcDriveManagerSmExt;
using Xunit;

namespace Tests.SmExtension
{
    /// <summary>The tree-item extension initialised from a box of the XAE stand-in, as XAE does.</summary>
    [Collection("Drive base catalogue")]
    public class SmExtensionTests
    {
        private const string Box = "TIID^Device 1 (EtherCAT)^Drive 1 (AX8206)";

        private static TcSmExtension Init(Action<ITcSmTreeItem> change = null)
        {
            var sysMan = new TcSysManagerClass();
            sysMan.OpenConfiguration(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "xae-drives.xml"));
            var box = sysMan.LookupTreeItem(Box);
            change?.Invoke(box);
            var extension = new TcSmExtension();
            var item = XaeComObject.Create((m, a) => box.ProduceXml((bool)a[0]), "ITcSmTreeItem");
            var host = XaeComObject.Create((m, a) => sysMan.GetSpecialFolderOrFilePath((uint)a[0], a[1]), "ITcSysManager2", "ITcSysManager5", "ITcSysManagerFileFolder");
            typeof(TcSmExtension).GetMethod("Init3").Invoke(extension, new[] { item, host });
            return extension;
        }

        [Fact]
        public void AnOfferedDeviceReplacesTheBoxOnlyWithAHigherRevisionOfTheSameVariant()
        {
            var extension = Init();

            // 0 accepts the offer and 1 refuses it. Only 0x00C90000 is accepted, while a lower
            // revision, a different low word or another vendor are refused.
            Assert.Equal(0, extension.IsCompatibleWith(2, 0x200E6012, 0x00C90000, 0, false));
            Assert.Equal(1, extension.IsCompatibleWith(2, 0x200E6012, 0x00C80000, 0, false));
            Assert.Equal(1, extension.IsCompatibleWith(2, 0x200E6012, 0x00C9000A, 0, false));
            Assert.Equal(1, extension.IsCompatibleWith(3, 0x200E6012, 0x00C90000, 0, false));

            // After the change the box is at 0x00C90000, so the same offer is refused and only a
            // higher one, 0x00CA0000, is accepted.
            Assert.Equal(0, extension.ChangeTypeTo(2, 0x200E6012, 0x00C90000, 0));
            Assert.Equal(1, extension.IsCompatibleWith(2, 0x200E6012, 0x00C90000, 0, false));
            Assert.Equal(0, extension.IsCompatibleWith(2, 0x200E6012, 0x00CA0000, 0, false));
        }

        [Fact]
        public void ABoxWithoutTheDownwardCompatibleFirmwareFlagIsNotReplaced()
        {
            // With the support flags set to 2, the offer accepted in the other test is refused.
            var extension = Init(box => box.ConsumeXml(
                "<TreeItem><EtherCAT><Slave><TwinCAT><ExtensionSupportFlags>2</ExtensionSupportFlags></TwinCAT></Slave></EtherCAT></TreeItem>"));

            Assert.Equal(1, extension.IsCompatibleWith(2, 0x200E6012, 0x00C90000, 0, false));
        }
    }
}
