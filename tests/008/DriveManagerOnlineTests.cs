using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using CalreTra.TcDriveManagerLib;
using Examples.DriveManager;
using Privalix.TcMbxGateway;
using Xunit;

namespace Tests.DriveManagerOnline
{
    /// <summary>The drive manager's online and XAE jobs, on the example's projects and stand-ins.</summary>
    [Collection("Drive base catalogue")]
    public class DriveManagerOnlineTests
    {
        internal static string Data(string name) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "dm2", name);

        /// <summary>
        /// Every logic gets the catalogue switched on and a gateway on loopback addresses. Data("")
        /// is the dm2 folder itself, where the descriptions are looked up.
        /// </summary>
        internal static DriveLogic NewLogic()
        {
            Catalogue.Use(true);
            var settings = new MbxGatewaySettings { GatewayIP = IPAddress.Parse("127.0.98.1"), LocalIP = IPAddress.Parse("127.0.98.2"), ESIFilesFolder = Data("") };
            return new DriveLogic(new XaeSolution(), Path.GetTempPath(), null) { MbxGatewaySettings = settings };
        }

        [Fact]
        public void ScanFindsTheDrivesOfTheDatabaseUnderTheMasterOfAProjectAndOfAnEniFile()
        {
            // The same scan runs on a project and on an ENI file; the ENI's master has the fixed
            // path "TIID^ENI".
            foreach (var (file, master, drive) in new[] { ("plant.tsproj", "TIID^Device 1 (EtherCAT)", "Drive 3 (AX8206)"), ("plant-eni.xml", "TIID^ENI", "Drive 1 (AX8206)") })
            {
                var logic = NewLogic();
                var masters = logic.GetEtherCATMasters(Data(file));
                Assert.Equal(new[] { master }, masters.Select(m => m.PathName));
                var drives = logic.GetDriveRefsFromTwinCATEtherCATMaster(Data(file), masters[0], false);
                Assert.Equal(new[] { drive }, drives.Select(d => d.Data.Name));
                // A drive's I/O item path is the master's path, a caret, then the drive's name.
                Assert.Equal(master + "^" + drive, drives[0].Data.TcLink.IoItemPathName);
            }
            // The revision is passed shifted into the upper 16 bits; 200 << 16 is 0x00C80000.
            Assert.True(DriveLogic.IsDM2SupportedDriveType(2, 537813010, 200 << 16, 0));
            Assert.False(DriveLogic.IsDM2SupportedDriveType(2, 65810514, 17 << 16, 0));
        }
    
        [Fact]
        public void ADriveGoesOnlineOverAdsTakesTheSlaveStateAskedForAndReportsTheAdsErrorOfAMissingMaster()
        {
            string project = Data("plant.tsproj");
            var solution = new XaeSolution();
            // TwinCAT is started before the drive logic is built, so the first state update
            // already finds it running.
            solution.Open(project).StartRestartTwinCAT();
            var logic = new DriveLogic(solution, Path.GetDirectoryName(project), null);
            TcDMDrive drive = logic.GetDriveRefsFromTwinCATEtherCATMaster(project, logic.GetEtherCATMasters(project)[0], false)[0].Data;
            // DriveDevices is disposed at the end of the block, even when an assertion fails.
            using (var devices = new DriveDevices(drive))
            {
                TwinCATLogic tc = logic.GetTwinCATLogic(drive);
                tc.UpdateTcSysState(drive).Wait();
                Assert.Equal(EcProtocolType.CoE_DS402, tc.ProtocalType);
                Assert.True(tc.IsOnline());
                Assert.Equal(2, tc.ReadSlaveState().Result);
                // WriteSlaveState returns an ADS error code as a long; 0 means success.
                Assert.Equal(0L, tc.WriteSlaveState(8).Result);
                Assert.Equal(8, tc.ReadSlaveState().Result);
                // The master keeps the state as two bytes, low byte first.
                Assert.Equal(new byte[] { 8, 0 }, devices.Master.Read(DriveDevices.SlaveState, 1003, 2));
                // With the master gone the write does not throw; it returns TargetPortNotFound.
                devices.Master.Dispose();
                Assert.Equal((long)TwinCAT.Ads.AdsErrorCode.TargetPortNotFound, tc.WriteSlaveState(4).Result);
                logic.ResetTwinCATLogic(drive);
            }
        }
    
        [Fact]
        public void AnNcAxisIsCreatedInTheNcTaskAndALinkWritesTheDriveChannelIntoTheAxisDefinition()
        {
            string project = Data("plant.tsproj");
            var solution = new XaeSolution();
            var logic = new DriveLogic(solution, Path.GetDirectoryName(project), null);
            TcDMDrive drive = logic.GetDriveRefsFromTwinCATEtherCATMaster(project, logic.GetEtherCATMasters(project)[0], false)[0].Data;
            var nc = new NcCncMcConfig(logic.GetTcSysManager(project), null);
            Assert.Equal("TINC^NC-Task 1^Axes^Axis 2", nc.NewNcCncMcAxis("Axis 2", NcCncMcAxisType.NC, null).PathName);
            // The link goes to Axis 1, which already exists, not to the new Axis 2.
            nc.LinkNcCncMcAxis("TINC^NC-Task 1^Axes^Axis 1", drive.TcLink.IoItemPathName, 0, EcProtocolType.CoE_DS402);
            // Linking leaves exactly one consumed entry, keyed by the axis path. Its XML then
            // holds the I/O type and the drive's I/O path.
            var link = Assert.Single(solution.Consumed);
            Assert.Equal("TINC^NC-Task 1^Axes^Axis 1", link.Key);
            var def = System.Xml.Linq.XElement.Parse(solution.Open(project).LookupTreeItem(link.Key).ProduceXml()).Element("NcAxisDef");
            Assert.Equal("CANopen-DS402", (string)def.Element("AxisIoType"));
            Assert.Equal(drive.TcLink.IoItemPathName, (string)def.Element("IoItem").Element("PathName"));
        }
            [Fact]
        public void ParametersDownloadedOverAdsAreUploadedBackAndAStoppedDriveGivesItsAdsError()
        {
            using (var online = new Dm2Online(Data("plant.tsproj"), Data("esi"), Path.Combine(Path.GetTempPath(), "dm2params")))
            {
                Assert.True(online.Tc.IsOnline());
                var kp = online.Find("0x3140:1");
                var supply = online.Find("0x8000:4");
                kp.SetDisplayValue(WhichValue.SetValue, "0.05", System.Globalization.CultureInfo.InvariantCulture);
                supply.SetDisplayValue(WhichValue.SetValue, "3", System.Globalization.CultureInfo.InvariantCulture);
                // SetDisplayValue refuses this value, so 0x6071 is left out of the download.
                Assert.False(online.Find("0x6071").SetDisplayValue(WhichValue.SetValue, "40000", System.Globalization.CultureInfo.InvariantCulture));
                online.Tc.DownloadParameters(new List<ParaData> { kp, supply }).Wait();
                // The SDO offset packs index and subindex, so 0x3140:1 is read at 0x31400001.
                Assert.Equal(BitConverter.GetBytes(0.05f), online.Devices.Drive.Read(DriveDevices.Sdo, 0x31400001, 4));
                Assert.True(online.Tc.UploadParameters(new List<ParaData> { kp, supply }, null).Result);
                Assert.Equal(0.05f, kp.ActValue);
                Assert.Equal(3f, supply.ActValue);
                Assert.Equal(0L, online.Tc.UploadParameter(online.Find("0x3000:1")).Result);
                // Disposing the drive makes the next upload return TargetPortNotFound instead of
                // throwing.
                online.Devices.Drive.Dispose();
                Assert.Equal((long)TwinCAT.Ads.AdsErrorCode.TargetPortNotFound, online.Tc.UploadParameter(kp).Result);
            }
        }
            [Fact]
        public void ParametersDownloadedOverTheMailboxGatewayAreUploadedBackAndAnotherIdentityIsOffline()
        {
            using (var online = new Dm2Online(Data("plant-eni.xml"), Data("esi"), Path.Combine(Path.GetTempPath(), "dm2gateway"), Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "mailbox.txt")))
            {
                Assert.True(online.Tc.IsOnline());
                var kp = online.Find("0x3140:1");
                var supply = online.Find("0x8000:4");
                kp.SetDisplayValue(WhichValue.SetValue, "0.05", System.Globalization.CultureInfo.InvariantCulture);
                supply.SetDisplayValue(WhichValue.SetValue, "3", System.Globalization.CultureInfo.InvariantCulture);
                online.Tc.DownloadParameters(new List<ParaData> { kp, supply }).Wait();
                // The gateway addresses the slave by its physical address, cut to 16 bits.
                ushort slave = (ushort)online.DriveRef.Data.TcLink.Info.PhysAddr;
                Assert.Equal(BitConverter.GetBytes(0.05f), online.Gateway.GetCoE(slave, 0x3140, 1));
                Assert.True(online.Tc.UploadParameters(new List<ParaData> { kp, supply }, null).Result);
                Assert.Equal(0.05f, kp.ActValue);
                Assert.Equal(3f, supply.ActValue);
                // Changing an entry of the identity object 0x1018 stops the drive matching the
                // configured one, so the next update takes it offline.
                online.Gateway.SetCoE(slave, 0x1018, 4, BitConverter.GetBytes(99));
                online.Tc.UpdateTcSysState(online.DriveRef.Data).Wait();
                Assert.False(online.Tc.IsOnline());
            }
        }
            [Fact]
        public void TheNameplateWrittenToTheDriveIsReadBackWithItsItems()
        {
            using (var online = new Dm2Online(Data("plant.tsproj"), Data("esi"), Path.Combine(Path.GetTempPath(), "dm2nameplate")))
            {
                var channel = online.DriveRef.Data.Inverter.Channels[0];
                NAMEPLATE nameplate = online.Tc.LoadNamePlateFromBinFile(Data("nameplate.bin"));
                Assert.True(online.Tc.WriteNamePlate(channel, online.Tc.GetOfflineParameterlist(), nameplate).Result.IsValid);
                // The 256-byte read must equal the whole file, so the file has to be exactly that
                // long.
                Assert.Equal(File.ReadAllBytes(Data("nameplate.bin")), online.Devices.Drive.Read(DriveDevices.Sdo, 0x32E40002, 256));
                NAMEPLATE read = online.Tc.ReadNamePlate(channel).Result;
                Assert.Equal(nameplate.Items.Select(i => i.GetName() + "=" + i.GetDisplayValue()), read.Items.Select(i => i.GetName() + "=" + i.GetDisplayValue()));
                // the encoder scan of slot 55 finds the one cable feedback and reads the motor from its nameplate
                var scanned = Assert.Single(online.Tc.DetectConnectedFeedbackAtChn(channel, FeedbackTypeFeedbackUse.Commutation).Result);
                Assert.Equal((CalreTra.TcDriveBase.AbsolutePositionInterfaceType.Item30Privalixinternal, "AM8031-0D01-0000"), (scanned.AbsPositionInterface, scanned.DMMotorType.DatabaseType.OrderCode));
                // Two zero bytes in 0x32E4:1 leave no readable nameplate, and ReadNamePlate then
                // returns null rather than throwing.
                online.Devices.Drive.Write(DriveDevices.Sdo, 0x32E40001, new byte[2]);
                Assert.Null(online.Tc.ReadNamePlate(channel).Result);
            }
        }
            [Fact]
        public void SoeParametersOfAnAx5000AreDownloadedAndUploadedAndTheDefaultPasswordUnlocksAProtectedCommand()
        {
            using (var online = new Dm2Online(Data("ax5000.tsproj"), Data("esi"), Path.Combine(Path.GetTempPath(), "dm2soe")))
            {
                Assert.Equal((EcProtocolType.SoE, true), (online.Tc.ProtocalType, online.Tc.IsOnline()));
                var parameters = online.Tc.GetOfflineParameterlist();
                // Parameters are matched by IDN, so "S-0-0109" is the object the devices address
                // as Idn(0x6D): 0x6D is 109.
                SoEData Find(string idn) => parameters.OfType<SoEData>().Single(d => d.Index == SoE.GetIDNfromStr(idn));
                SoEData current = Find("S-0-0109");
                current.SetDisplayValue(0, WhichValue.SetValue, "2.5", System.Globalization.CultureInfo.InvariantCulture);
                online.Tc.DownloadParameters(new List<ParaData> { current }, 0).Wait();
                // The drive holds the value scaled by 1000, so 2.5 goes out as 2500 and 1750 comes
                // back as "1.750".
                Assert.Equal(BitConverter.GetBytes(2500), online.Devices.Drive.Read(DriveDevices.Sercos, DriveDevices.Idn(0x6D), 4));
                online.Devices.Drive.Write(DriveDevices.Sercos, DriveDevices.Idn(0x6D), BitConverter.GetBytes(1750));
                Assert.Equal(0L, online.Tc.UploadParameter(current, 0).Result);
                Assert.Equal("1.750", current.GetDisplayValue(0, WhichValue.ActValue));
                var state = online.Tc.CheckPasswordProtectedAndLevel(parameters, Find("S-0-0262"), 0).Result;
                Assert.Equal((2, true, "AX5000"), (state.PasswordProtectedLevel, state.IsPasswordProtected, state.DefaultPassword));
                // A wrong password must not unlock. The assertion fails only if the write succeeds
                // and the command is then unprotected.
                Assert.False(online.Tc.WritePassword(parameters, "AX5100", 0).Result && !online.Tc.CheckPasswordProtectedAndLevel(parameters, Find("S-0-0262"), 0).Result.IsPasswordProtected);
                Assert.True(online.Tc.WritePassword(parameters, state.DefaultPassword, 0).Result);
                Assert.False(online.Tc.CheckPasswordProtectedAndLevel(parameters, Find("S-0-0262"), 0).Result.IsPasswordProtected);
                // An AX5000 offers no reset to manufacturer settings; the EL7211 further down
                // does.
                Assert.False(online.Tc.CanResetToManufacturerSettings(online.DriveRef.Data.Inverter.Channels[0]).Result);
            }
        }
            [Fact]
        public void TheDiagnosisHistoryAndTheActualValuesOfTheDriveAreReadIntoTheDiagManager()
        {
            using (var online = new Dm2Online(Data("plant.tsproj"), Data("esi"), Path.Combine(Path.GetTempPath(), "dm2diag")))
            {
                // the drive logs a channel message (channel B, error, text 0x4101, 2.5 s) as its first history entry
                var message = new byte[] { 0x02, 0xE0, 2, 0, 2, 0, 0x01, 0x41 }.Concat(BitConverter.GetBytes(2500000000UL)).ToArray();
                // The message's 64-bit time stamp counts nanoseconds, so 2,500,000,000 reads back
                // as 2.5 s.
                online.Devices.Drive.Write(DriveDevices.Sdo, 0x10F30006, message);
                online.Devices.Drive.Write(DriveDevices.Sdo, 0x10F30000, new byte[] { 6 });
                online.Devices.Drive.Write(DriveDevices.Sdo, 0x10F30002, BitConverter.GetBytes(6));
                online.Devices.Drive.Write(DriveDevices.Sdo, 0x30000001, BitConverter.GetBytes(48.5f));
                var channel = online.DriveRef.Data.Inverter.Channels[0];
                online.Tc.UpdateDiagManager(channel).Wait();
                var col = online.Tc.DiagManager.DiagMessageColBase;
                Assert.Equal(1, col.MessageCount);
                var logged = Assert.Single(col.LogDiagItems);
                Assert.Equal((0x4101, (ushort?)1, 2, 2.5), ((int)logged.CoeDiagType.TextID, logged.CoeDiagType.ChannelNr, (int)logged.CoeDiagType.Flags.DiagType, logged.TimeStamp.TotalSeconds));
                var item = online.Find("0x3000:1");
                online.Tc.UpdateActValues(new List<ParaData> { item }).Wait();
                Assert.Equal(48.5f, item.ActValue);
            }
        }
            [Fact]
        public void AnOnlineEl7TerminalIsResetToItsManufacturerSettingsAndAnOfflineOneIsNot()
        {
            using (var online = new Dm2Online(Data("el7211.tsproj"), Data("esi"), Path.Combine(Path.GetTempPath(), "dm2reset")))
            {
                var channel = online.DriveRef.Data.Inverter.Channels[0];
                Assert.True(online.Tc.CanResetToManufacturerSettings(channel).Result);
                online.Tc.ResetToManufacturerSettings(channel).Wait();
                // The reset writes the ASCII signature "load" to 0x1011:1.
                Assert.Equal(System.Text.Encoding.ASCII.GetBytes("load"), online.Devices.Drive.Read(DriveDevices.Sdo, 0x10110001, 4));
                // With the master gone the terminal is offline, and the reset is no longer
                // offered.
                online.Devices.Master.Dispose();
                online.Tc.UpdateTcSysState(online.DriveRef.Data).Wait();
                Assert.False(online.Tc.CanResetToManufacturerSettings(channel).Result);
            }
        }
            [Fact]
        public void TheAutomationStepsOfADriveAreWrittenIntoTheStartupListOfItsTreeItem()
        {
            using (var online = new Dm2Online(Data("plant.tsproj"), Data("esi"), Path.Combine(Path.GetTempPath(), "dm2auto")))
            {
                var drive = new TcDM2ItemAutomationInterfaceHelper(online.Logic, online.DriveRef, online.DriveRef.Data);
                Assert.Equal(0L, drive.AdjustStartuplist(File.ReadAllText(Data("startup.xml"))));
                Assert.Equal(0L, drive.SetPowerSettings(400, 3));
                // A bare AddPdoEntries element is not a startup list and gives
                // DM_StartuplistXmlIsNotValid.
                Assert.Equal((long)DMErrorCode.DM_StartuplistXmlIsNotValid, drive.AdjustStartuplist("<AddPdoEntries />"));
                var axis = new TcDM2ItemAutomationInterfaceHelper(online.Logic, online.DriveRef, online.DriveRef.Data.Inverter.Channels[0]);
                Assert.Equal(0L, axis.AddPdoEntries(File.ReadAllText(Data("pdo.xml"))));
                var item = System.Xml.Linq.XElement.Parse(online.Logic.GetTcSysManager(Data("plant.tsproj")).LookupTreeItem(online.DriveRef.Data.TcLink.IoItemPathName).ProduceXml());
                var cmds = item.Element("EtherCAT").Element("Slave").Element("Mailbox").Element("CoE").Element("InitCmds").Elements("InitCmd")
                    .ToDictionary(c => (string)c.Element("Index") + ":" + (string)c.Element("SubIndex"), c => (string)c.Element("Data"));
                Assert.Equal(MailboxFile.Hex(BitConverter.GetBytes(0.05f)).Replace(" ", ""), cmds["12608:1"]);
                // SetPowerSettings(400, 3) stores 400 as a float in 0x8000:6.
                Assert.Equal(MailboxFile.Hex(BitConverter.GetBytes(400f)).Replace(" ", ""), cmds["32768:6"]);
                Assert.Equal("3", (string)item.Descendants("TxPdo").Single(p => (string)p.Element("Index") == "#x1a01").Attribute("Sm"));
            }
        }
            [Fact]
        public void AMotorScannedFromANameplateWithItsElectricalDataIsConfiguredForTheLinkedAxis()
        {
            string dir = Path.Combine(Path.GetTempPath(), "dm2scanmotor");
            using (var online = new Dm2Online(Data("plant-nc.tsproj"), Data("esi"), dir))
            {
                var channel = online.DriveRef.Data.Inverter.Channels[0];
                var axis = new TcDM2ItemAutomationInterfaceHelper(online.Logic, online.DriveRef, channel);
                Assert.True(online.Tc.WriteNamePlate(channel, online.Tc.GetOfflineParameterlist(), Dm2AutomationVerb.Nameplate(online, "AM8031-0D00-0000", dir)).Result.IsValid);
                Assert.Equal(0L, axis.ScanMotor(10, "mm", 0.1, 0));
                var motor = channel.Block[0].Motor;
                Assert.Equal(("AM8031-0D00-0000", DMDataSource.FeedbackMemory), (motor.DatabaseType.OrderCode, motor.DataSource));
                Assert.NotNull(motor.SynchronAcMotorDatabase);
            }
        }
            [Fact]
        public void TheDriveWithInfeedGroupsTheAxisModuleBehindItWhichTakesItsAddressVoltagesAndPositionLink()
        {
            string tsproj = Data("xcomm.tsproj"), dir = Path.Combine(Path.GetTempPath(), "dm2xcomm");
            Catalogue.Use(true);
            var host = new Dm2Host();
            host.UseDescriptions(Data("esi"), dir);
            var logic = host.OpenProject(tsproj, dir);
            var supply = logic.DMProj.DriveRefs[0];
            Assert.Equal(0L, new TcDM2ItemAutomationInterfaceHelper(logic, supply, supply.Data).SetPowerSettings(400, 3));
            logic.UpdateDCLinks();
            var group = Assert.Single(logic.DMProj.DCLinks);
            Assert.Equal("Drive 1 (AX8206)", group.GetDriveRef().Data.Name);
            Assert.Equal(new[] { "Drive 2 (AX8108)" }, group.ContainerItems.Select(c => c.GetDriveRef().Data.Name));
            logic.SetEtherCATCrossCommunication((DriveRefType)null);
            string axis = "TIID^Device 1 (EtherCAT)^Drive 2 (AX8108)", drive = "TIID^Device 1 (EtherCAT)^Drive 1 (AX8206)";
            var cmds = System.Xml.Linq.XElement.Parse(logic.GetTcSysManager(tsproj).LookupTreeItem(axis).ProduceXml()).Descendants("InitCmd")
                .ToDictionary(c => ((int)c.Element("Index")).ToString("X4") + ":" + (string)c.Element("SubIndex"), c => (string)c.Element("Data"));
            Assert.Equal("E903", cmds["2C03:1"]);
            // The axis module behind the infeed takes the 400 given to the supply.
            Assert.Equal(MailboxFile.Hex(BitConverter.GetBytes(400f)).Replace(" ", ""), cmds["2C02:5"]);
            var link = Assert.Single(System.Xml.Linq.XElement.Parse(((TCatSysManagerLib.TcSysManagerClass)host.GetTcPrjSysMan14Object(tsproj)).ProduceMappingInfo()).Elements("Link"));
            // One mapping link joins the axis's NC requested position to the drive's position
            // demand.
            Assert.Equal(new[] { axis + "^NC requested^Requested position", drive + "^Position demand^Position demand value" }, new[] { (string)link.Attribute("VarA"), (string)link.Attribute("VarB") });
        }
        [Theory]
        [InlineData("suggest {data}/migration.tsproj {out}")]
        [InlineData("scope {data}/project.tsproj {out} {data}/esi")]
        [InlineData("dm2nc {data}/plant-nc.tsproj {data}/esi {out} velo=2000 scale=0.0002 fast=1500 veloscale=0.5")]
        [InlineData("dm2xcomm {data}/xcomm.tsproj {data}/esi {out} 400 3")]
        [InlineData("dm2diag {data}/el7211.tsproj {data}/esi {out} reset")]
        [InlineData("drive-import {data}/project.tsproj {data}/esi {out} AM8031-0D00-0000 file")]
        [InlineData("scopeview {data}/project.tsproj {out} {out}/view.tcscopex 1")]
        public void TheVerbEndsItsProcessWhenDone(string command)
        {
            // The example in a process of its own: the drive logic's ADS workers are foreground threads.
            RegistryVerb.EnsureSeeded();
            string dir = AppDomain.CurrentDomain.BaseDirectory, output = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "dm2end-" + Guid.NewGuid().ToString("N"))).FullName;
            // The current process's main module runs DriveManager.exe, passed as its first
            // argument. Every argument is quoted so paths with spaces stay whole.
            var start = new System.Diagnostics.ProcessStartInfo(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName, string.Join(" ", new[] { Path.Combine(dir, "DriveManager.exe") }
                .Concat(command.Split(' ').Select(a => a.Replace("{data}", Data("")).Replace("{out}", output))).Select(a => "\"" + a + "\""))) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (var run = System.Diagnostics.Process.Start(start))
            {
                // Both streams are drained asynchronously, so a full pipe never stalls the child.
                run.BeginOutputReadLine();
                run.BeginErrorReadLine();
                bool exited = run.WaitForExit(120000);
                // A hung process is killed before the assertion, so it does not outlive the test.
                if (!exited)
                    run.Kill();
                Assert.True(exited, command + " did not end");
                Assert.Equal(0, run.ExitCode);
            }
        }
            [Fact]
        public void TheNcParametersOfTheLinkedAxisAreReadOnlineFromTheNc()
        {
            using (var online = new Dm2Online(Data("plant-nc.tsproj"), Data("esi"), Path.Combine(Path.GetTempPath(), "dm2nc")))
            {
                var channel = online.DriveRef.Data.Inverter.Channels[0];
                online.Logic.GetTwinCATLogic(channel);
                var (wrapper, axis) = online.Tc.UpdateNcAxisDefWrapperConfig(channel, 0, online.Logic.GetEffectiveUmainForMotorControl(channel), false);
                Assert.Equal("TINC^NC-Task 1^Axes^Axis 1", axis.PathName);
                using (var nc = new TwinCAT.Ads.AdsDevice(new TwinCAT.Ads.AmsAddress("127.0.0.1.1.1", 501), "NC"))
                {
                    uint parameters = NcAds.NCIDXG_AXPARMS + (uint)axis.ItemId, drive = NcAds.NCIDXG_DRIVEPARMS + (uint)axis.ItemId;
                    nc.ObjectGroups.Add(parameters);
                    nc.ObjectGroups.Add(drive);
                    var block = new byte[1024];
                    // The 1024-byte block is written first and the value at offset 10 after it; in
                    // the other order, the block's zeros would cover that value.
                    BitConverter.GetBytes(2000.0).CopyTo(block, 120);
                    nc.Write(parameters, 0, block);
                    nc.Write(parameters, 10, BitConverter.GetBytes(1500.0));
                    nc.Write(drive, 261, BitConverter.GetBytes(0.5));
                    online.Tc.UpdateNcAxisDefWrapperOnlineValue(wrapper, axis).Wait();
                }
                string Online(string path) => wrapper.Items.Single(i => i.Path == path).GetDisplayValue(NcAxisDefWrapper.NCWhichValue.OnlineValue, System.Globalization.CultureInfo.InvariantCulture);
                Assert.Equal(new[] { "2000", "1500", "0.5" }, new[] { Online(NcAxisDefWrapper.AxisParam_Velo_Maximum), Online(NcAxisDefWrapper.AxisParam_Velo_Fast), Online(NcAxisDefWrapper.Drive_DrvParam_Analog_VeloScale) });
                // The current value stays at the project's 1000, while the online value shows what
                // was written.
                Assert.Equal("1000", wrapper.Items.Single(i => i.Path == NcAxisDefWrapper.AxisParam_Velo_Maximum).GetDisplayValue(NcAxisDefWrapper.NCWhichValue.CurrentValue, System.Globalization.CultureInfo.InvariantCulture));
            }
        }

        [Fact]
        public void ADriveWhoseProjectCannotBeOpenedKeepsItsLinks()
        {
            string project = Data("plant.tsproj");
            var logic = NewLogic();
            TcDMDrive drive = logic.GetDriveRefsFromTwinCATEtherCATMaster(project, logic.GetEtherCATMasters(project)[0], false)[0].Data;
            string ioItem = drive.TcLink.IoItemPathName;
            // Without the engineering host's solution the project's system manager does not open.
            new DriveLogic(null, Path.GetTempPath(), null).GetTwinCATLogic(drive).UpdateTcSysState(drive).Wait();
            // The link status drops, but the stored I/O item path is kept.
            Assert.False(drive.Status.IsTcIoItemLinked);
            Assert.Equal(ioItem, drive.TcLink.IoItemPathName);
        }

        [Fact]
        public void CommandsQueuedBeforeTheAdsClientIsDisposedAllComplete()
        {
            var ads = new TcDM2Ads();
            // Three reads are queued before Dispose. Wait returns false on timeout and throws if
            // any read faulted, so all three must finish within 10 s.
            var reads = Enumerable.Range(0, 3).Select(_ => ads.ReadState()).ToArray();
            ads.Dispose();
            Assert.True(System.Threading.Tasks.Task.WhenAll(reads).Wait(10000));
        }
    }
}
