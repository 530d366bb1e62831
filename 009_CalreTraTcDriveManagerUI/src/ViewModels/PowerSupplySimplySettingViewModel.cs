/*
 * Drives a settings view for a drive's mains supply. After Init, the view model lists the supply
 * types the drive's database model allows, builds the selectable mains voltages for the chosen
 * type, and checks typed voltages against that type's minimum and maximum. The base class's
 * configure-with-existing toggle reruns OnConfigureWithExistedConfigChanged. That method refreshes
 * system state through TwinCATLogic, loads actual or set parameters into the drive model, and may
 * overwrite type and voltage from an online reading or a suggested combination. Drives whose
 * revision starts with AMP8620-2005 also get a brake resistor choice, which is written back
 * through TwinCATLogic.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using CalreTra.TcDriveBase;

using CalreTra.TcDriveManagerLib;

using Privalix.TcDriveCommon.Systems;
using Privalix.TcDriveCommon.Unit;
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcDriveManagerUI.Culture;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class PowerSupplySimplySettingViewModel : ScanDeviceSimplySettingBaseViewModel
    {
        #region properties
        /// <summary>
        /// These three stay null until Init runs with a non-null drive. While tcLogic is null,
        /// OnConfigureWithExistedConfigChanged only raises the ConfigureWithExistedConfig change.
        /// </summary>
        private InfeedTypePowerSupplyMains drvPowerSupplyMain = null;
        private TcDMDrive dmDrive = null;
        private TwinCATLogic tcLogic = null;

        private Dictionary<MainSupplyType, string> dicPowerSupplyTypeDescription;
        private MainSupplyType selectedPowerSupplyTyp = MainSupplyType.NONE;

        private double selMainVoltage;
        private double inputMainVoltage;

        private bool shouldConfigureBrakeResistor = false;

        /// <summary>
        /// These display strings serve both as list items and as the values compared in
        /// SetSelectedBrakeResistorConnection and RefreshBrakeResistorUI, so a selection must match
        /// one of them exactly.
        /// </summary>
        private static readonly string BrakeResistor_NoBR = "No brake resistor";
        private static readonly string BrakeResistor_IntBR = "Internal brake resistor";
        private static readonly string BrakeResistor_ExtBR = "External brake resistor";
        private string selectedBrakeResistorConnection = BrakeResistor_NoBR;
        private System.Windows.Input.ICommand setSelectedBrakeResistorConnectionCommand;


        public InfeedTypePowerSupplyMains DrvPowerSupplyMain
        {
            get { return drvPowerSupplyMain; }
        }

        public TcDMDrive DMDrive
        {
            get { return dmDrive; }
        }
        #endregion

        #region action
        /// <summary>
        /// When dmDrive is null, only tcLogic is stored; MainVoltages, the type dictionary and the
        /// command stay unset. A null preferConfigWithExisted means the existing configuration is
        /// reused whenever one is available.
        /// </summary>
        internal async Task Init(TwinCATLogic tcLogic, TcDMDrive dmDrive, bool? preferConfigWithExisted = null)
        {
            this.tcLogic = tcLogic;

            if (null != dmDrive)
            {
                Name = dmDrive.Name;

                this.dmDrive = dmDrive;

                IsParameterizable = dmDrive.IsParameterizable;

                drvPowerSupplyMain = dmDrive.Infeed.PowerSupplyMains;

                // Counts as available only with an infeed, a type other than NONE and a voltage
                // above Epsilon. For example, 3-phase AC at 400 V gives true, while any type at 0
                // V gives false.
                IsExistedConfigAvailible = null != drvPowerSupplyMain && drvPowerSupplyMain.PowerSupplyType != MainSupplyType.NONE && drvPowerSupplyMain.MainVoltage > double.Epsilon;

                // Writes the backing field directly, so no change is raised here;
                // OnConfigureWithExistedConfigChanged raises ConfigureWithExistedConfig at its
                // end.
                configureWithExistedConfig = null != preferConfigWithExisted ? (bool)preferConfigWithExisted : IsExistedConfigAvailible;

                dicPowerSupplyTypeDescription = new Dictionary<MainSupplyType, string>();

                MainVoltages = new ObservableCollection<double>();

                // Without an infeed the allowed value is the zero default, so none of the flag
                // tests below match and the dictionary stays empty.
                var allowedPowerSupply = null != drvPowerSupplyMain ? drvPowerSupplyMain.DatabaseModel.getAllowedMainsSupply() : default(MainSupplyType);

                // The allowed supply is a bit set, and each set bit adds one described entry, in
                // the order 3-phase AC, 1-phase AC, DC.
                if ((allowedPowerSupply & MainSupplyType.PHASE_3_AC) > 0)
                    dicPowerSupplyTypeDescription.Add(MainSupplyType.PHASE_3_AC, Culture.Strings._3_Phase_AC);
                if ((allowedPowerSupply & MainSupplyType.PHASE_1_AC) > 0)
                    dicPowerSupplyTypeDescription.Add(MainSupplyType.PHASE_1_AC, Culture.Strings._1_Phase_AC);
                if ((allowedPowerSupply & MainSupplyType.PHASE_1_DC) > 0)
                    dicPowerSupplyTypeDescription.Add(MainSupplyType.PHASE_1_DC, Culture.Strings.DC);

                // Re-checks the last accepted input voltage against the range of the currently
                // selected supply type, which also resyncs the selection and clears or sets
                // ErrorInfo.
                SetMainVoltageCommand = new RelayCommand(
                    p =>
                    {
                        TrySetInputMainVoltage(inputMainVoltage);
                    });

                // The null check builds the list only once, so a repeated Init does not add the
                // three entries again.
                if (System.Text.RegularExpressions.Regex.IsMatch(dmDrive.ProductRevision, "^AMP8620-2005") && null == BrakeResistorConnections)
                {
                    BrakeResistorConnections = new ObservableCollection<string>();
                    BrakeResistorConnections.Add(BrakeResistor_NoBR);
                    BrakeResistorConnections.Add(BrakeResistor_IntBR);
                    BrakeResistorConnections.Add(BrakeResistor_ExtBR);
                }

                // Awaited so that the model values and UI properties are loaded before Init
                // completes.
                await OnConfigureWithExistedConfigChanged();
            }
        }

        public bool IsParameterizable { private set; get; }

        /// <summary>
        /// An exact match in MainVoltages is selected; otherwise the smallest option is used, and
        /// an empty list leaves the selection unchanged. For example, options {230, 400} with 380
        /// requested select 230.
        /// </summary>
        private void TrySetSelectedMainVoltage(double mainsVoltage)
        {
            try
            {
                double? selectedMainsVoltage = null;
                foreach (var v in MainVoltages)
                {
                    if (v == mainsVoltage)
                    {
                        selectedMainsVoltage = mainsVoltage;
                        break;
                    }
                }

                if (null == selectedMainsVoltage && MainVoltages.Count > 0)
                    selectedMainsVoltage = MainVoltages.Min();

                if (selectedMainsVoltage != null)
                    SelectedMainVoltage = (double)selectedMainsVoltage;

                // Refreshed here because changing SelectedMainVoltage also pushes a new
                // InputMainVoltage, which can alter the error text.
                RaisePropertyChanged("ErrorInfo");
                RaisePropertyChanged("ErrorInfoVisibility");
            }
            catch (ArgumentNullException)
            {

            }
        }

        #endregion

        #region Power supplye type
        public Dictionary<MainSupplyType, string> PowerSupplyTypeDescriptionDic { get { return dicPowerSupplyTypeDescription; } }

        public MainSupplyType SelectedPowerSupplyType
        {
            set
            {
                // The voltage list is rebuilt only when the type actually changes; assigning the
                // same type does nothing.
                if (SetProperty(ref selectedPowerSupplyTyp, value))
                    OnPowerSupplyTypeChanged();
            }
            get { return selectedPowerSupplyTyp; }
        }

        /// <summary>
        /// Keeps only the revision's voltage options that lie inclusively inside the model's limits
        /// for the selected type. For example, options 200, 230 and 400 with limits 200–240 give
        /// 200 and 230. It then reselects the drive's stored voltage, falling back to the smallest
        /// option. If either limit or the drive is missing, the old list stays.
        /// </summary>
        private void OnPowerSupplyTypeChanged()
        {
            if (null != drvPowerSupplyMain && null != drvPowerSupplyMain.DatabaseModel)
            {
                MDDouble maxVoltage = drvPowerSupplyMain.DatabaseModel.getAllowedMaxSupplyVoltage(selectedPowerSupplyTyp);
                MDDouble minVoltage = drvPowerSupplyMain.DatabaseModel.getAllowedMinSupplyVoltage(selectedPowerSupplyTyp);
                if (null != maxVoltage && null != minVoltage && null != dmDrive)
                {
                    MainVoltages.Clear();

                    var options = DriveLogic.GetMainsVoltageOptions(dmDrive.ProductRevision, selectedPowerSupplyTyp);
                    foreach (var d in options)
                    {
                        if (d >= minVoltage.ValueInSI && d <= maxVoltage.ValueInSI)
                        {
                            MainVoltages.Add(d);
                        }
                    }

                    RaisePropertyChanged("MainVoltages");

                    TrySetSelectedMainVoltage(drvPowerSupplyMain.MainVoltage);
                }
            }
        }

        public ObservableCollection<double> MainVoltages { private set; get; }

        public double SelectedMainVoltage
        {
            set
            {
                // The change flows into InputMainVoltage, which validates it and calls back into
                // TrySetSelectedMainVoltage. The cycle stops because SetProperty returns false
                // once the value is unchanged.
                if (SetProperty(ref selMainVoltage, value))
                    InputMainVoltage = selMainVoltage;
            }
            get { return selMainVoltage; }
        }

        public double InputMainVoltage
        {
            set
            {
                // Returning early on an equal value avoids revalidation and re-entering the
                // selection logic.
                if (inputMainVoltage == value)
                    return;

                // The field is updated only for a voltage inside the range, so after a rejected
                // entry the getter still returns the previous value while ErrorInfo shows the
                // message.
                TrySetInputMainVoltage(value);

                OnPropertyChanged();
            }
            get { return inputMainVoltage; }
        }

        public ICommand SetMainVoltageCommand { private set; get; }

        /// <summary>
        /// Needs drvPowerSupplyMain and its database model from Init. The range is inclusive: with
        /// limits 360–480, 400 is stored and selected (or the smallest option if 400 is not
        /// listed), while 500 produces the formatted message with 500, 360 and 480. If either limit
        /// is null, nothing changes but the error notifications are still raised.
        /// </summary>
        private void TrySetInputMainVoltage(double newVoltage)
        {

            MDDouble maxVoltage = drvPowerSupplyMain.DatabaseModel.getAllowedMaxSupplyVoltage(selectedPowerSupplyTyp);
            MDDouble minVoltage = drvPowerSupplyMain.DatabaseModel.getAllowedMinSupplyVoltage(selectedPowerSupplyTyp);
            if (null != maxVoltage && null != minVoltage)
            {
                if (newVoltage >= minVoltage.ValueInSI && newVoltage <= maxVoltage.ValueInSI)
                {
                    inputMainVoltage = newVoltage;
                    TrySetSelectedMainVoltage(inputMainVoltage);
                    ErrorInfo = string.Empty;
                }
                else
                {
                    ErrorInfo = string.Format(Culture.Strings._0V_is_out_of_the_allowed_volta, newVoltage, minVoltage.ValueInSI, maxVoltage.ValueInSI);
                }
            }

            RaisePropertyChanged("ErrorInfo");
            RaisePropertyChanged("ErrorInfoVisibility");

        }

        /// <summary>
        /// Set without notification; every writer raises ErrorInfo and ErrorInfoVisibility itself.
        /// </summary>
        public string ErrorInfo { private set; get; }

        public Visibility ErrorInfoVisibility
        {
            get
            {
                if (string.IsNullOrEmpty(ErrorInfo))
                    return Visibility.Collapsed;

                return Visibility.Visible;
            }
        }

        #endregion

        #region AMP8620

        /// <summary>
        /// Set by RefreshBrakeResistorUI from the revision check, and used to show the brake
        /// resistor controls.
        /// </summary>
        public bool ShouldConfigureBrakeResistor
        {
            set
            {
                SetProperty(ref shouldConfigureBrakeResistor, value);
            }
            get { return shouldConfigureBrakeResistor; }
        }


        public ObservableCollection<string> BrakeResistorConnections { private set; get; }

        public string SelectedBrakeResistorConnection
        {
            set
            {
                SetProperty(ref selectedBrakeResistorConnection, value);
            }
            get
            {
                return selectedBrakeResistorConnection;
            }
        }

        public ICommand SetSelectedBrakeResistorConnectionCommand
        {
            get
            {
                // Created once on first read and then reused.
                if (setSelectedBrakeResistorConnectionCommand == null)
                {
                    setSelectedBrakeResistorConnectionCommand = new RelayCommand(
                        p =>
                        {
                            SetSelectedBrakeResistorConnection();
                        });
                }

                return setSelectedBrakeResistorConnectionCommand;
            }
        }


        public Visibility BrakeResistorInfoVisibility
        {
            get
            {
                if (!string.IsNullOrEmpty(BrakeResistorInfo))
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }


        public string BrakeResistorInfo { private set; get; }

        /// <summary>
        /// Passes two flags, internal and external; the "No brake resistor" entry sends both as
        /// false. Only the external choice leaves an info message telling the user to finish the
        /// settings elsewhere.
        /// </summary>
        private void SetSelectedBrakeResistorConnection()
        {
            if (System.Text.RegularExpressions.Regex.IsMatch(dmDrive.ProductRevision, "^AMP8620-2005"))
            {
                var bNeedConfigExtBR = (selectedBrakeResistorConnection == BrakeResistor_ExtBR);

                tcLogic.ConfigureAMP8620BrakeResistor(dmDrive,
                    selectedBrakeResistorConnection == BrakeResistor_IntBR,
                    bNeedConfigExtBR);

                BrakeResistorInfo = bNeedConfigExtBR ? Culture.Strings.Please_check_and_configure_the : string.Empty;
                RaisePropertyChanged("BrakeResistorInfo");
                RaisePropertyChanged("BrakeResistorInfoVisibility");
            }
        }

        #region Configure

        /// <summary>
        /// Runs in this order: refresh the system state, then load parameters. With a usable
        /// existing configuration, actual values are used. Otherwise set values are loaded and then
        /// replaced by a suggested combination based on the online reading when one exists. Any
        /// exception makes it return false, with the UI properties possibly partly updated.
        /// </summary>
        protected override async Task<bool> OnConfigureWithExistedConfigChanged()
        {
            try
            {
                if (tcLogic != null)
                {

                    await tcLogic.UpdateTcSysState(dmDrive);

                    if (IsExistedConfigAvailible && ConfigureWithExistedConfig)
                    {
                        await tcLogic.UpdateModelWithPara(dmDrive, drvPowerSupplyMain, WhichValue.ActValue);

                        if (System.Text.RegularExpressions.Regex.IsMatch(dmDrive.ProductRevision, "^AMP8620-2005"))
                        {
                            await RefreshBrakeResistorUI();
                        }
                    }
                    else
                    {
                        await tcLogic.UpdateModelWithPara(dmDrive, drvPowerSupplyMain, WhichValue.SetValue);

                        MainSupplyType currentMainsType = MainSupplyType.NONE;
                        double? currentMainsVoltage = null;
                        // The online type and voltage are read only for an online drive; offline,
                        // NONE and null are passed to the combination lookup.
                        if (dmDrive.Status.IsDriveOnline && tcLogic != null)
                        {
                            var mainsTypeAndVoltage = await tcLogic.GetInfeedOnlineMainsTypeAndVoltage(dmDrive);
                            currentMainsType = mainsTypeAndVoltage.Item1;
                            currentMainsVoltage = mainsTypeAndVoltage.Item2;
                        }

                        var umainSettingCombination = DriveLogic.GetPrettyUmainSettingCombination(dmDrive.ProductRevision, currentMainsType, currentMainsVoltage);

                        // A found combination writes its voltage and the online type. Tolerances
                        // are overwritten only when the combination gives a positive value, and
                        // phase error detection is 1 only for 3-phase AC. With no combination,
                        // actual values are loaded instead.
                        if (null != umainSettingCombination)
                        {
                            dmDrive.Infeed.PowerSupplyMains.MainVoltage = umainSettingCombination.MainVoltage;
                            dmDrive.Infeed.PowerSupplyMains.PowerSupplyType = currentMainsType;
                            if (umainSettingCombination.UTolerancePositive > double.Epsilon)
                                dmDrive.Infeed.PowerSupplyMains.UTolerancePositive = umainSettingCombination.UTolerancePositive;
                            if (umainSettingCombination.UToleranceNegative > double.Epsilon)
                                dmDrive.Infeed.PowerSupplyMains.UToleranceNegative = umainSettingCombination.UToleranceNegative;
                            dmDrive.Infeed.PowerSupplyMains.UmainsPhaseErrDetection = currentMainsType == MainSupplyType.PHASE_3_AC ? 1 : 0;
                        }
                        else
                            await tcLogic.UpdateModelWithPara(dmDrive, drvPowerSupplyMain, WhichValue.ActValue);

                        if (System.Text.RegularExpressions.Regex.IsMatch(dmDrive.ProductRevision, "^AMP8620-2005"))
                        {
                            // On an online drive, the brake resistor is configured from the
                            // hardware feature flag before RefreshBrakeResistorUI reads it back.
                            if (null != dmDrive.Status && dmDrive.Status.IsDriveOnline)
                            {
                                await tcLogic.ConfigureAMP8620BrakeResistorDueToHardwareFeatureFlag(dmDrive);
                            }

                            await RefreshBrakeResistorUI();
                        }
                    }

                    // Copies model values into the UI. Setting the type rebuilds MainVoltages, and
                    // InputMainVoltage then validates the voltage against the new range.
                    SelectedPowerSupplyType = drvPowerSupplyMain.PowerSupplyType;
                    InputMainVoltage = drvPowerSupplyMain.MainVoltage;

                    // Succeeded when reusing the existing configuration, otherwise NotReady until
                    // the user applies settings.
                    StatusText = ConfigureWithExistedConfig? ScanDeviceResultConfigViewModel.Status_Succeeded: ScanDeviceResultConfigViewModel.Status_NotReady;
                }

                // Raised here because Init writes the backing field without notification.
                OnPropertyChanged("ConfigureWithExistedConfig");

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The first flag (internal) takes precedence over the second (external); when neither is
        /// set, "No brake resistor" is selected.
        /// </summary>
        private async Task RefreshBrakeResistorUI()
        {
            var bShouldConfigureBR = System.Text.RegularExpressions.Regex.IsMatch(dmDrive.ProductRevision, "^AMP8620-2005");

            ShouldConfigureBrakeResistor = bShouldConfigureBR;

            if (bShouldConfigureBR)
            {

                var extNoNeed = await tcLogic.CheckAMP8620BrakeResistorOnOff(dmDrive, WhichValue.ActValue);

                if (extNoNeed.Item1)
                {
                    SelectedBrakeResistorConnection = BrakeResistor_IntBR;
                }
                else if (extNoNeed.Item2)
                {
                    SelectedBrakeResistorConnection = BrakeResistor_ExtBR;
                }
                else
                {
                    SelectedBrakeResistorConnection = BrakeResistor_NoBR;
                }

                // The info text appears only when the external resistor is reported, matching the
                // message set after an external choice in SetSelectedBrakeResistorConnection.
                BrakeResistorInfo = extNoNeed.Item2 ? "Please check and configure the external brake resistor paramerters in 'Basic settings'" : string.Empty;

                RaisePropertyChanged("BrakeResistorInfo");
                RaisePropertyChanged("BrakeResistorInfoVisibility");
            }
        }

        #endregion

        #endregion
    }
}
