/*
 * Gathers the project's power supply drives into per-drive setting items, then writes the user's
 * choices back into each drive's mains model and its offline drive parameters. Init must run
 * before UpdateModel, because it stores the DriveLogic that UpdateModel uses and builds the item
 * collection. Without Init, or if Init received null, the collection stays null and UpdateModel
 * does nothing. Init adds a drive only if it is flagged as a power supply and has an infeed whose
 * mains model has a database model.
 */
namespace CalreTra.TcDriveManagerUI.ViewModels
{
    using System.Collections.ObjectModel;
    using System.Threading.Tasks;
    using System.Text.RegularExpressions;
    using System.Linq;
    using Privalix.TcDriveCommon.Systems;
    using CalreTra.TcDriveBase;
    using CalreTra.TcDriveManagerLib;

    public class ScanDevicePowerSupplyViewModel : DMDialogVMBase
    {
        private DriveLogic driveLogic;
        public ScanDevicePowerSupplyViewModel()
        {
        }

        public async Task Init(DriveLogic driveLogic)
        {
            this.driveLogic = driveLogic;
            if (driveLogic != null && driveLogic.DMProj != null)
            {
                var drives = driveLogic.DMProj.DriveRefs;
                if (drives != null)
                {
                    // A new collection replaces the old one only when DriveRefs exists. If the
                    // project or DriveRefs is null, the earlier items, or null, are kept.
                    this.PowerSupplySimplySettingItems = new ObservableCollection<PowerSupplySimplySettingViewModel>();
                    foreach (var drvRef in drives)
                    {
                        if (drvRef.Data != null)
                        {
                            if (drvRef.Data.IsPowerSupply)
                            {
                                var drvInfeed = drvRef.Data.Infeed;
                                if (drvInfeed != null)
                                {
                                    var drvPowerSupplyMain = drvInfeed.PowerSupplyMains;
                                    if (drvPowerSupplyMain != null && drvPowerSupplyMain.DatabaseModel != null)
                                    {
                                        var twinCATDataModel = driveLogic.GetTwinCATLogic(drvRef.Data);
                                        var itemViewModel = new PowerSupplySimplySettingViewModel();
                                        // Each item is awaited before the next one starts, so the
                                        // items keep the order of DriveRefs.
                                        await itemViewModel.Init(twinCATDataModel, drvRef.Data, false);
                                        this.PowerSupplySimplySettingItems.Add(itemViewModel);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        public ObservableCollection<PowerSupplySimplySettingViewModel> PowerSupplySimplySettingItems { get; private set; }

        /// <summary>
        /// Walks the items in order. For each one it sets type, phase detection, voltage and
        /// tolerances on the mains model, derives the minimum DC link voltage, and then copies
        /// these six values into the drive's offline parameter list.
        /// </summary>
        public void UpdateModel()
        {
            if (this.PowerSupplySimplySettingItems != null && this.PowerSupplySimplySettingItems.Count > 0)
            {
                foreach (var powerSupplyItem in this.PowerSupplySimplySettingItems)
                {
                    var drvPowerSupplyMain = powerSupplyItem.DrvPowerSupplyMain;
                    drvPowerSupplyMain.PowerSupplyType = powerSupplyItem.SelectedPowerSupplyType;
                    // Phase error detection is switched on only for three phase AC mains and off
                    // for single phase AC and DC.
                    drvPowerSupplyMain.UmainsPhaseErrDetection = powerSupplyItem.SelectedPowerSupplyType == MainSupplyType.PHASE_3_AC ? 1 : 0;
                    drvPowerSupplyMain.MainVoltage = powerSupplyItem.InputMainVoltage;
                    // AMP Powersupply: The combinations between PowerSupplyType(UsupplyType) and UmainVoltage define these four values (Variables in PLC library)
                    if (Regex.IsMatch(powerSupplyItem.DMDrive.ProductRevision, DriveLogic.AMP8xxx))
                    {
                        // Takes the first table entry that matches both the chosen type and the
                        // voltage. If no entry matches, the tolerances keep their previous values.
                        var selectedCombi = DriveLogic.AMPPowersupplyUmainCombis
                            .FirstOrDefault(p => p.MainSupplyType == drvPowerSupplyMain.PowerSupplyType && p.MainVoltage == drvPowerSupplyMain.MainVoltage);
                        if (selectedCombi != null)
                        {
                            drvPowerSupplyMain.UToleranceNegative = selectedCombi.UToleranceNegative;
                            drvPowerSupplyMain.UTolerancePositive = selectedCombi.UTolerancePositive;
                        }
                    }

                    // This runs only after type, voltage and tolerances are written, so it sees
                    // the updated mains model. The MinDcLinkVoltage it may set is pushed to the
                    // drive parameters further down.
                    driveLogic.TrySetInfeedTypePowerSupplyMainsMinDcLinkVoltage(drvPowerSupplyMain);
                    var drvDataModel = driveLogic.GetTwinCATLogic(powerSupplyItem.DMDrive);
                    // If there is no TwinCAT model, the mains model is still changed, but no drive
                    // parameters are set and no follow-up updates run.
                    if (drvDataModel != null)
                    {
                        // Each call copies one named property of the mains model into the offline
                        // parameter list that was fetched once here.
                        var drvParas = drvDataModel.GetOfflineParameterlist();
                        drvDataModel.SetDriveParaWithDMPara(powerSupplyItem.DMDrive, drvParas, drvPowerSupplyMain, "PowerSupplyType");
                        drvDataModel.SetDriveParaWithDMPara(powerSupplyItem.DMDrive, drvParas, drvPowerSupplyMain, "UmainsPhaseErrDetection");
                        drvDataModel.SetDriveParaWithDMPara(powerSupplyItem.DMDrive, drvParas, drvPowerSupplyMain, "MainVoltage");
                        drvDataModel.SetDriveParaWithDMPara(powerSupplyItem.DMDrive, drvParas, drvPowerSupplyMain, "UToleranceNegative");
                        drvDataModel.SetDriveParaWithDMPara(powerSupplyItem.DMDrive, drvParas, drvPowerSupplyMain, "UTolerancePositive");
                        drvDataModel.SetDriveParaWithDMPara(powerSupplyItem.DMDrive, drvParas, drvPowerSupplyMain, "MinDcLinkVoltage");

                        // Axis module parameters and fieldbus connectivity are refreshed only
                        // after all power supply parameters are set.
                        driveLogic.SetAxisModulesDeviceParametersBasedOnPowersupply(powerSupplyItem.DMDrive);
                        driveLogic.NotifyFieldbusConnectivityChanged(powerSupplyItem.DMDrive);
                    }
                }
            }
        }
    }
}
