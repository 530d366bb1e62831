using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using CalreTra.TcBaseData;
using Examples.DriveManager;
using Privalix.TcDriveCommon.Helper;
using Privalix.TwinCAT.Modules;
using Xunit;

namespace Tests.TcBaseData
{
    /// <summary>Tests of the XML data model, on the example's input files.</summary>
    [Collection("TcBaseData registry and device pool")]
    public class TcBaseDataJobTests
    {
        internal static string Data(string name) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", name);

        /// <summary>A fresh folder with copies of the example's ESI files.</summary>
        internal static string CopyEsiFolder()
        {
            // A new folder on each call, so the cache written beside the ESI files never lands in
            // the test data.
            string folder = Path.Combine(Path.GetTempPath(), "esi-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            foreach (string file in Directory.GetFiles(Data("esi")))
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            return folder;
        }

        /// <summary>Seeds the TwinCAT 3 installation that the device pool and the look-ups read, as the example does.</summary>
        internal static string SeedTwinCAT()
        {
            // A fixed folder under temp, shared by every test that seeds it. The collection runs
            // those tests one at a time.
            string twinCAT = Path.Combine(Path.GetTempPath(), "TwinCAT");
            RegistryVerb.Seed(twinCAT, "3.1");
            return twinCAT;
        }

        [Fact]
        public void TreeItemXmlGivesTheBoxAndItsSlaveAndIsWrittenBackEqual()
        {
            string xml = File.ReadAllText(Data("treeitem-box.xml"));
            var item = (TreeItem)XmlUtil.DeserializeXmlString(xml, typeof(TreeItem));
            Assert.Equal("Drive 1 (AX5206)", item.ItemName);
            Assert.Equal("TIID^Device 1 (EtherCAT)^Drive 1 (AX5206)", item.PathName);
            EtherCATSlaveInfoType info = item.EtherCAT.Slave.Info;
            Assert.Equal(new[] { 2, 0x14566012, 0x00010016, 1002 }, new[] { info.VendorId, info.ProductCode, info.RevisionNo, info.PhysAddr });
            Assert.Equal("AX5206-0000-0022", info.ProductRevision);
            Assert.Equal(1001, item.EtherCAT.Slave.SelectedPreviousPort.PhysAddr);
            Assert.Equal("5.12.34.56.3.1", item.EtherCAT.AmsAddress.AmsNetId);
            Assert.Equal(DeviceTypeMailboxCoEInitCmdTransition.PS, item.EtherCAT.Slave.Mailbox.CoE.InitCmds[0].Transition.Single());
            // Serialising the item gives XML structurally equal to the input, so nothing that was
            // read is lost on write.
            Assert.True(XNode.DeepEquals(XElement.Parse(xml), XElement.Parse(XmlUtil.SerializeXmlString(item))));
        }

        [Fact]
        public void DevicePoolBuildsTheCacheOfAnEsiFolderAndFindsDevicesByProductCodeAndRevision()
        {
            // The registry is seeded before the pool's first use.
            SeedTwinCAT();
            string folder = CopyEsiFolder();
            string cacheFile = Path.Combine(folder, "cache", "EtherCATCacheENI.xml");
            EtherCATDevicePool pool = EtherCATDevicePool.Instance;
            // Scans the folder and writes the cache to the given path, creating its cache
            // subfolder.
            pool.SetESIFilesLocation(folder, cacheFile);
            Assert.True(File.Exists(cacheFile));
            // The cache just written is then loaded as the TwinCAT 3 cache.
            pool.SetEtherCATCacheTc3Path(cacheFile);
            EtherCATCache cache = pool.EtherCATCacheTc3;
            Assert.Equal(2, cache.Files.Length);
            // EL1004 is listed twice, once for each device of that type.
            Assert.Equal(new[] { "AX5103-0000-0025", "AX5206-0000-0022", "EL1004", "EL1004" }, cache.Files.SelectMany(f => f.Descriptions.Devices).Select(d => d.Type.Value).OrderBy(n => n));
            // Product code and revision are kept as text and parsed for the comparison.
            EtherCATCacheFile file = cache.Files.Single(f => f.Descriptions.Devices.Any(d => d.Type.ProductCode.ParseHexDecStringToInt() == 0x14566012 && d.Type.RevisionNo.ParseHexDecStringToInt() == 0x10016));
            // Names are picked by locale id: 1033 here, and 1031 for the German name below.
            Assert.Equal("Servo Drives", file.Descriptions.Groups.Single().Name.GetCultureName(1033));
            EtherCATInfoDescriptionsDevice device = pool.GetEtherCATInfo(file.Path).Descriptions.Devices.First();
            Assert.Equal(new[] { "#x6041", "#x6064" }, device.TxPdo.Single().Entry.Select(e => e.Index.Value));
            Assert.Equal("AX5206 2-Kanal-Servoverstärker", device.Name.GetCultureName(1031));
        }

        [Fact]
        public void EniFileGivesMasterSlavesCyclicFramesAndProcessImage()
        {
            var config = ((EtherCATConfig)XmlUtil.DeserializeXmlFile(Data("eni.xml"), typeof(EtherCATConfig), false)).Config;
            Assert.Equal("Device 1 (EtherCAT)", config.Master.Info.Name);
            Assert.Equal(new byte[] { 0xa4, 0x88 }, config.Master.Info.EtherType);
            Assert.Equal(new[] { "Term 1 (EK1100)", "Term 2 (EL1004)", "Drive 1 (AX5206)" }, config.Slave.Select(s => s.Info.Name));
            // The first slave has no previous port, so its address reads null.
            Assert.Equal(new int?[] { null, 1001, 1002 }, config.Slave.Select(s => s.SelectedPreviousPort?.PhysAddr));
            EtherCATSlaveType drive = config.Slave[2];
            Assert.Equal(new[] { "CoE", "SoE" }, drive.Mailbox.Protocols);
            Assert.Equal(48, drive.ProcessData.Send.Single().BitLength);
            Assert.Equal(0x607a, drive.ProcessData.RxPdos.Single().Entry[1].Index.Value.ParseHexDecStringToInt());
            ECatCmdType lrw = config.Cyclic.Single().Frame.Single().Cmd[0];
            Assert.Equal(new[] { ECatCmdTypeItemsChoiceType.Addr }, lrw.ItemsElementName);
            Assert.Equal(new object[] { 12, 12, 3 }, new object[] { lrw.Cmd, lrw.Item, lrw.Cnt });
            Assert.Equal(1536, config.ProcessImage.Inputs.ByteSize);
            Assert.Equal(1216, config.ProcessImage.Outputs.Variable.Single().BitOffs);
        }

        [Fact]
        public void TmcFileGivesModuleParametersDataTypesAreasAndValues()
        {
            var instance = (TcModuleInstance)XmlUtil.DeserializeXmlFile(Data("tmc.xml"), typeof(TcModuleInstance), false);
            TcModuleInstanceModule module = instance.Module;
            Assert.Equal("{5A3C0F10-1B2C-4D3E-8F40-000000000200}", module.CLSID.Value);
            SymbolType parameter = module.Parameters.Parameter[0];
            Assert.Equal(0x05030003UL, parameter.PTCID.ParseHexDecStringToUlong());
            Assert.Equal("{5A3C0F10-1B2C-4D3E-8F40-000000000001}", parameter.GetParameterTypeBaseType().GUID);
            // The scaling type is the one whose GUID matches the parameter's base type.
            DataTypeType scaling = instance.DataTypes.DataType.Single(d => d.Name.GUID == parameter.GetParameterTypeBaseType().GUID);
            Assert.Equal(new long[] { 0, 32 }, scaling.GetSubItemTypes().Select(s => s.BitOffs.Value));
            Assert.Equal(new[] { "Incremental", "Absolute" }, instance.DataTypes.DataType[1].GetEnumInfos().Select(e => e.Text.Value));
            Assert.Equal(DataAreaTypeAreaNoAreaType.InputDst, module.DataAreas.Single().AreaNo.AreaType);
            Assert.Equal(64, module.DataAreas.Single().Symbol[1].BitOffs.Value);
            Assert.Equal("Absolute", module.ParameterValues[0].GetNoneDataItem(ItemsChoiceType.EnumText));
            Assert.Equal("2024-05-02T10:15:00", module.ParameterValues[2].GetNoneDataItem(ItemsChoiceType.TimeStamp));
        }

        [Fact]
        public void FragmentsOfProcessDataAndInitCommandsAndPdoComparisons()
        {
            var slave = ((TreeItem)XmlUtil.DeserializeXmlString(File.ReadAllText(Data("treeitem-box.xml")), typeof(TreeItem))).EtherCAT.Slave;
            // The fragment is wrapped in an element of the given name, with its children in Send,
            // Recv, TxPdo, RxPdo order.
            XElement processData = slave.ProcessData.GetXElement("ProcessData");
            Assert.Equal(new[] { "Send", "Recv", "TxPdo", "RxPdo" }, processData.Elements().Select(e => e.Name.LocalName));
            Assert.Equal("true", processData.Element("TxPdo").Attribute("Fixed").Value);
            XElement coe = slave.Mailbox.CoE.InitCmds[0].GetXElement("InitCmd");
            Assert.Equal(new[] { "PS", "Motor rated current", "0", "1", "#x8011", "12", "6400" }, coe.Elements().Select(e => e.Value));
            Assert.Equal("E803", slave.Mailbox.SoE.InitCmds[0].GetXElement("InitCmd").Element("Data").Value);
            EtherCATSlavePdoType tx = slave.ProcessData.TxPdos[0], copy = tx.Clone();
            copy.Entry.Reverse();
            // Entry order does not count in the comparison, but a changed bit length does.
            Assert.True(Extra.IsSamePdo(tx, copy));
            copy.Entry[0].BitLen = 40;
            Assert.False(Extra.IsSamePdo(tx, copy));
            Assert.False(Extra.IsSameModule(slave.Slots[0].Module, slave.Slots[1].Module));
            // A slot compares equal to its clone.
            Assert.True(Extra.IsSameEtherCATSlaveSlot(slave.Slots[1], slave.Slots[1].Clone()));
        }

        [Fact]
        public void ValueHelpersParseNumbersAndBytesCheckBoundsAndGiveFormulas()
        {
            Assert.Equal(32767, "#x7FFF".ParseHexDecStringToInt());
            // 0x9000 is 36864, which as a short wraps to 36864 - 65536 = -28672.
            Assert.Equal((short)-28672, "0x9000".ParseHexDecStringToDataType(typeof(short)));
            // Bytes are given as hex pairs separated by spaces.
            Assert.Equal(new byte[] { 0x0A, 0x1B, 0xFF }, "0A 1B FF".ConvertHexBinaryStringToByteArr());
            Assert.True(Extra.CheckValueBonds(32767, 0, 40000, typeof(int)));
            // 36864 lies outside -100 to 100.
            Assert.False(Extra.CheckValueBonds(36864, -100, 100, typeof(int)));
            var profile = ((EtherCATInfo)XmlUtil.DeserializeXmlFile(Data(Path.Combine("esi", "drives.xml")), typeof(EtherCATInfo), false)).Descriptions.Devices[0].Profile[0];
            // The invariant culture keeps the decimal point a dot.
            Assert.Equal(new[] { "f(x) = (0.1 * x + 0) * 10⁻³", "4 + (x - 0) * (20 - 4) / (10 - 0)", "f(x) = 0.5 * x² + 2 * x + -1" },
                profile.ScalingTable.Select(s => s.GetFormulaForDisplayValue(CultureInfo.InvariantCulture)));
            // G is not a hex digit.
            Assert.Throws<FormatException>(() => "0A 1G".ConvertHexBinaryStringToByteArr());
        }

        [Fact]
        public void InstallPathsComeFromTheRegistryAndAnAbsentKeyGivesTheFallback()
        {
            string twinCAT = SeedTwinCAT();
            // The folder is created first, since the assertion needs the returned path to exist.
            Directory.CreateDirectory(Path.Combine(twinCAT, "Functions", "TE5950-Drive-Manager-2"));
            Assert.Equal(twinCAT, TcRegistry.Tc3InstallPath);
            Assert.Equal("3.1", TcRegistry.GetTc3CurrentVersion());
            Assert.True(Directory.Exists(TcRegistry.GetDriveManager2InstallPath()));
            // The Scope View path is built from the install path even though that folder does not
            // exist.
            Assert.Equal(twinCAT + @"\Functions\TE130X-Scope-View", TcRegistry.GetScopeView3InstallPath());
            // With no TwinCAT 2 entry seeded, the install path is empty and the cache path null.
            // The measurement base path throws instead.
            Assert.Equal(string.Empty, TcRegistry.Tc2InstallPath);
            Assert.Null(TcRegistry.EtherCATCachePathTc2);
            Assert.Throws<Exception>(() => TcRegistry.GetMeasurementBaseInstallPath());
        }
    }
}
