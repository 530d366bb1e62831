using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using CalreTra.TcBaseData;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.ViewModels;
using Examples.DriveManager;
using Tests.DriveManagerLib;
using Xunit;

namespace Tests.DriveManagerUI
{
    /// <summary>The page view models of 009 that hold WPF types, run over the WPF stand-ins of stubs/.</summary>
    [Collection("Drive base catalogue")]
    public class DriveManagerUIPageTests
    {
        private static IIRFilter2OrderCoefficientsSet Filter(ControllerFilterType type, double fl, double dl, double fh, double dh) =>
            new ControllerFilter { FilterType = type, LowPassFrequency = fl, LowPassDamping = dl, HighPassFrequency = fh, HighPassDamping = dh }
                .GetIRRFilter2OrderCoefficientsSet(0.000001, 1073741824);

        [Fact]
        public void ControllerFilterGainAndPhaseOverFrequency()
        {
            var page = new ControllerFilterViewModel();
            var lowPass = Filter(ControllerFilterType.LowPass2ndOrder, 1000, 0.7, 0, 0);
            // At the corner a second order low pass with damping 0.7 gives 1 / (2 * 0.7) and -90 degrees.
            Assert.Equal(20 * Math.Log10(1 / 1.4), page.GetFinalGainIndb(1000, 0.000001, lowPass), 2);
            Assert.Equal(-90, page.GetFinalPhaseInDegree(1000, 0.000001, lowPass), 1);
            Assert.Equal(0, page.GetFinalGainIndb(10, 0.000001, lowPass), 2);
            // Above the corner the real part turns negative: the phase goes on towards -180.
            Assert.InRange(page.GetFinalPhaseInDegree(5000, 0.000001, lowPass), -170, -160);
            // A notch divides the numerator damping by the denominator's at its centre: 0.05 / 0.5 is -20 dB.
            var notch = Filter(ControllerFilterType.Notch, 500, 0.5, 500, 0.05);
            Assert.Equal(-20, page.GetFinalGainIndb(500, 0.000001, notch), 1);
            Assert.Equal(0, page.GetFinalGainIndb(20, 0.000001, notch), 1);
        }

        [Fact]
        public void ScannedDrivesAreComparedWithTheProjectDrives()
        {
            Catalogue.Use(true);
            var logic = new DriveLogic(new XaeSolution(), Path.GetTempPath(), null) { MbxGatewaySettings = MailboxFile.Settings() };
            string Data(string name) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "dm2ui", name);
            var project = logic.GetDriveRefsFromTwinCATEtherCATMaster(Data("scan-project.tsproj"), logic.GetEtherCATMasters(Data("scan-project.tsproj"))[0], false);
            var plant = logic.GetDriveRefsFromTwinCATEtherCATMaster(Data("scan-plant.tsproj"), logic.GetEtherCATMasters(Data("scan-plant.tsproj"))[0], false);

            Assert.False(new ScanDeviceDrivesCompareViewModel(Path.GetTempPath(), project, project).HasDifference);
            var compare = new ScanDeviceDrivesCompareViewModel(Path.GetTempPath(), plant, project);
            Assert.True(compare.HasDifference);
            string[] report = ScanDeviceDrivesCompareViewModel.GetDifferenceReport(compare.CompareItemVMs).Trim().Split('\n').Select(l => l.Trim()).ToArray();
            // Drives pair by object id: the renamed drive is the same drive, the third is new; all moved to another project.
            Assert.Equal(new[] { "Drive 1 (AX8206) is Relink;", "Drive 2 (AX8206) is Renamed; Relink;", "Drive 5 (AX8206) is New;" }, report);
            Assert.Equal(new[] { "Drive 1 (AX8206)", "Axis Y (AX8206)", "Drive 5 (AX8206)" }, compare.GetMergedDriveRefs().Select(d => d.Data.Name));
            // The other way round the third drive is no longer there.
            Assert.Contains("Drive 5 (AX8206) is Deleted;", ScanDeviceDrivesCompareViewModel.GetDifferenceReport(
                new ScanDeviceDrivesCompareViewModel(Path.GetTempPath(), project, plant).CompareItemVMs));
        }

        [Fact]
        public void DriveOnAnotherPreviousPortIsKeptWithTheScannedPort()
        {
            Catalogue.Use(true);
            var logic = new DriveLogic(new XaeSolution(), Path.GetTempPath(), null) { MbxGatewaySettings = MailboxFile.Settings() };
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "dm2ui", "scan-project.tsproj");
            var project = logic.GetDriveRefsFromTwinCATEtherCATMaster(file, logic.GetEtherCATMasters(file)[0], false);
            var scanned = logic.GetDriveRefsFromTwinCATEtherCATMaster(file, logic.GetEtherCATMasters(file)[0], false);
            scanned[1].Data.TcLink.SelectedPreviousPort.Port = "C";

            var compare = new ScanDeviceDrivesCompareViewModel(Path.GetTempPath(), scanned, project);
            Assert.True(compare.HasDifference);
            var merged = compare.GetMergedDriveRefs();
            Assert.Equal(new[] { "Drive 1 (AX8206)", "Drive 2 (AX8206)" }, merged.Select(d => d.Data.Name));
            Assert.Equal("C", merged[1].Data.TcLink.SelectedPreviousPort.Port);
        }

        [Fact]
        public void ParameterShowsActualAndSetValueInItsCulture()
        {
            DriveLogic logic = MotorFileVerb.OpenProject(DriveManagerJobTests.Data("project.tsproj"), DriveManagerJobTests.Data("esi"), DriveManagerJobTests.NewFolder());
            DMInverterChannelType channel = logic.DMProj.DriveRefs[0].Data.Inverter.Channels[0];
            var value = logic.GetTwinCATLogic(channel).GetOfflineParameterlist().OfType<CoEDataItem>().Single(p => p.Index == 0x6080);
            Assert.True(value.SetDisplayValue(WhichValue.SetValue, "2.5", CultureInfo.InvariantCulture));
            Assert.True(value.SetDisplayValue(WhichValue.ActValue, "2.5", CultureInfo.InvariantCulture));
            var para = new ParaViewModel(value, channel.ChnId) { CurrentCulture = CultureInfo.GetCultureInfo("de-DE") };
            // Equal values read alike in a culture with comma decimals, so they are not marked as different.
            Assert.Equal("2,5", para.SetValue);
            Assert.Equal("2,5", para.ActValue);
            Assert.False(para.IsActSetValueNotSame);
            Dm2Host.CloseProject(logic);
        }

        [Fact]
        public void ScannedSupplyDetectsPhaseErrorsOnThreePhaseMainsOnly()
        {
            DriveLogic logic = MotorFileVerb.OpenProject(DriveManagerJobTests.Data("project.tsproj"), DriveManagerJobTests.Data("esi"), DriveManagerJobTests.NewFolder());
            var dialog = new ScanDevicePowerSupplyViewModel();
            dialog.Init(logic).Wait();
            PowerSupplySimplySettingViewModel supply = dialog.PowerSupplySimplySettingItems[0];
            // As the automation's power settings: phase errors are watched on three phase mains, not on a single phase.
            supply.SelectedPowerSupplyType = CalreTra.TcDriveBase.MainSupplyType.PHASE_1_AC;
            dialog.UpdateModel();
            Assert.Equal(0, supply.DrvPowerSupplyMain.UmainsPhaseErrDetection);
            supply.SelectedPowerSupplyType = CalreTra.TcDriveBase.MainSupplyType.PHASE_3_AC;
            dialog.UpdateModel();
            Assert.Equal(1, supply.DrvPowerSupplyMain.UmainsPhaseErrDetection);
            Dm2Host.CloseProject(logic);
        }

        [Fact]
        public void SlotWithoutManagerTakesTheChosenModuleWithItsPdos()
        {
            Catalogue.Use(true);
            RegistryVerb.EnsureSeeded();
            string dir = DriveManagerJobTests.NewFolder(), tsproj = DriveManagerJobTests.Data("project.tsproj");
            var host = new Dm2Host();
            host.UseDescriptions(DriveManagerJobTests.Data("esi"), dir);
            var logic = host.OpenProject(tsproj, dir);
            TwinCATLogic tcLogic = host.Offline(logic, tsproj, logic.DMProj.DriveRefs[0].Data);
            DMSlotType slot = tcLogic.SlotsManager.Slots[54];
            var vm = new SlotViewModel(slot);
            vm.SetlectedModuleName = "Synchronous motor, rotary (0x000055F0)";
            Assert.Equal("22000", slot.ConfigSlot.Module.ModuleIdent);
            ModuleType module = slot.ModuleList.Single(m => m.Type.ModuleIdent.ParseHexDecStringToUint() == 0x55F0);
            Assert.Equal(tcLogic.SlotsManager.GetPdos(slot, module, PdoTypeEnum.Rx).Select(p => p.Index.Value), slot.ConfigSlot.Module.RxPdo.Select(p => p.Index.Value));
            Assert.Equal(tcLogic.SlotsManager.GetPdos(slot, module, PdoTypeEnum.Tx).Select(p => p.Index.Value), slot.ConfigSlot.Module.TxPdo.Select(p => p.Index.Value));
            tcLogic.Dispose();
        }

        [Fact]
        public void EmptySlotThatMustHoldAModuleTakesTheChosenModule()
        {
            Catalogue.Use(true);
            RegistryVerb.EnsureSeeded();
            string dir = DriveManagerJobTests.NewFolder(), tsproj = DriveManagerJobTests.Data("project.tsproj");
            var host = new Dm2Host();
            host.UseDescriptions(DriveManagerJobTests.Data("esi"), dir);
            var logic = host.OpenProject(tsproj, dir);
            TwinCATLogic tcLogic = host.Offline(logic, tsproj, logic.DMProj.DriveRefs[0].Data);
            DMSlotType slot = tcLogic.SlotsManager.Slots[54];
            // A slot that must hold one module offers no "None", so its empty configuration matches no entry.
            slot.ConfigSlot.MinInstances = "1";
            var vm = new SlotViewModel(slot);
            Assert.Null(vm.SetlectedModuleName);
            vm.SetlectedModuleName = "Synchronous motor, rotary (0x000055F0)";
            Assert.Equal("22000", slot.ConfigSlot.Module?.ModuleIdent);
            Assert.Equal("Synchronous motor, rotary (0x000055F0)", vm.SetlectedModuleName);
            tcLogic.Dispose();
        }

            private static string[] Names(object page) =>
            ((System.Collections.IEnumerable)page.GetType().GetProperty(page is BasicSettingsViewModel || page is DeviceBasicSettingsViewModel ? "BasicSettingPageViewModels" : "PageViewModels").GetValue(page))
                .Cast<DMBaseViewModel>().Select(p => p.Name).ToArray();

        private static string Summary(object pages, string name)
        {
            object page = ((System.Collections.IEnumerable)pages.GetType().GetProperty("BasicSettingPageViewModels").GetValue(pages)).Cast<DMBaseViewModel>().Single(p => p.Name == name);
            return (string)page.GetType().GetProperty("Summary").GetValue(page);
        }

        [Fact]
        public void DeviceAndChannelPageTreesShowTheSettingsOfAnOfflineDrive()
        {
            Catalogue.Use(true);
            RegistryVerb.EnsureSeeded();
            string dir = Path.Combine(Path.GetTempPath(), "pages-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string Data(string name) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "dm2", name);
            var host = new Dm2Host();
            host.UseDescriptions(Data("esi"), dir);
            var logic = host.OpenProject(Data("project.tsproj"), dir);
            var drvRef = logic.DMProj.DriveRefs[0];
            var channel = drvRef.Data.Inverter.Channels[0];
            TwinCATLogic tcLogic = logic.GetTwinCATLogic(drvRef.Data);
            var drive = new TcDM2ItemAutomationInterfaceHelper(logic, drvRef, drvRef.Data);
            var axis = new TcDM2ItemAutomationInterfaceHelper(logic, drvRef, channel);
            foreach (string step in new[] { "mains:400:4", "motor:AM8031-0D00-0000", "resistor:AX2090-BW65-0300:1" })
                Assert.Equal(0, AxisVerb.Step(drive, axis, tcLogic, step.Split(':')));
            axis.SetNcParameters(10, "mm", 0.5);
            try
            {
                var device = new DeviceBaseViewModel();
                device.Init(logic, drvRef.Data);
                // An axis module with DC link settings starts on its basic settings: mains and brake resistor.
                Assert.Equal(new[] { "Basic settings", "Device info", "Diagnostics", "Advanced" }, Names(device));
                var basic = (DeviceBasicSettingsViewModel)device.PageViewModels[0];
                Assert.Equal(new[] { "Power supply settings", "External brake resistor" }, Names(basic));
                foreach (DMBaseViewModel page in basic.BasicSettingPageViewModels)
                    Assert.True(page.RefreshView().Result);
                Assert.Contains("3 Phase AC 400 V", Summary(basic, "Power supply settings"));
                Assert.Equal("AX2090-BW65-0300; R: 47 \u03a9; Pn: 300 W", Summary(basic, "External brake resistor"));

                var chn = new InverterChnPageViewModel();
                chn.Init(logic, channel);
                Assert.Equal(new[] { "Basic settings", "Scaling", "Run motor", "Tune drive", "Diagnostics", "Advanced" }, Names(chn));
                Assert.Equal(new[] { "Motor", "Feedback 1 U", "Brake", "Feedback 2 U", "Load", "Digital IOs" }, Names(chn.BasicSettingVM));
                var load = chn.BasicSettingVM.BasicSettingPageViewModels.Single(p => p.Name == "Load");
                Assert.True(load.RefreshView().Result);
                Assert.Contains("Feed constant: 10 mm / motor rotation", Summary(chn.BasicSettingVM, "Load"));
                // The motor page's block shows the motor loaded into the channel (with details, so the block is visible).
                var motor = (MotorSettingViewModel)chn.BasicSettingVM.BasicSettingPageViewModels.Single(p => p.Name == "Motor");
                Assert.True(motor.RefreshView().Result);
                var motorBlock = (MotorSetttingBlockViewModel)motor.SubBasicSettingVMCol.Single();
                Assert.True(motorBlock.HasDetails);
                Assert.Equal("AM8031-0D00-0000", motorBlock.SelectedMotor.Name);
                Assert.Equal("Privalix AM8031-0D00-0000: Rotary synchronous AC motor", motorBlock.Summary);
                // Offline the brake status read fails: the view is told of the error text as of a state.
                chn.IsActive = true;
                var brake = new MotorBrakeControlViewModel(chn);
                brake.Init(logic, channel);
                var changed = new List<string>();
                brake.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
                ((Task)typeof(MotorBrakeControlViewModel).GetMethod("RefreshForceMotorBrakeStatus", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(brake, null)).Wait();
                Assert.Equal("Motor brake force status can not be obtained offline.", brake.ForceMotorBrakeStatus);
                Assert.Contains("ForceMotorBrakeStatus", changed);
                device.StopDrvStatusChecker();
                chn.StopDrvStatusChecker();
            }
            finally
            {
                tcLogic.Dispose();
            }
        }
    }
}
