/*
 * Binds a drive's main power supply settings (supply type, mains voltage and its plus and minus
 * tolerances) to a WPF view, reading and writing them through the parameter block held in
 * parameterBlockDrvPowerSupplyMain. Reads pull the drive's value into that block through TcLogic,
 * and writes are verified by TcLogic before the block is updated. RefreshView runs the main
 * sequence: reload the block, read the supply type, rebuild the list of allowed voltages for that
 * type, then rebuild the one-line summary. Changes to the drive's reference, tree or data trigger
 * the same refresh through DataContentChanged. Subclasses supply the actual values and limits by
 * overriding the virtual members at the end, and IsRegenerator switches every parameter name to
 * its regenerator variant.
 */
using Privalix.TcDriveCommon;
using Privalix.TcDriveCommon.Systems;
using Privalix.TcDriveCommon.Unit;
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcBaseData;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class PowerSettingsBaseViewModel<T> : DeviceBasicSettingBaseViewModel where T : ParameterBlock
    {
        /// <summary>
        /// Block that every read and write goes through; while it is null, refreshing, reading,
        /// writing and editor setup all do nothing.
        /// </summary>
        protected T parameterBlockDrvPowerSupplyMain;

        /// <summary>
        /// Editors refreshed by RefreshEditors; InitEditors appends to this list and does not clear
        /// it.
        /// </summary>
        protected List<DMComplexEditorViewModel> mdEditors = new List<DMComplexEditorViewModel>();

        /// <summary>
        /// Selection value that shows the free-entry voltage editor instead of writing a listed
        /// voltage.
        /// </summary>
        protected const string OtherVoltageText = "Other";
        /// <summary>
        /// Backing field for SelectedMainVoltage; it starts empty and is reset to empty each time
        /// the voltage options are rebuilt.
        /// </summary>
        protected string selectedMainVoltage = "";
        /// <summary>
        /// Constructor
        /// </summary>
        public PowerSettingsBaseViewModel() : this(null)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parentVM">Parent viewmodel</param>
        public PowerSettingsBaseViewModel(DMBaseViewModel parentVM) : base(parentVM)
        {
            Name = Strings.Power_supply_settings;
            PossibleMainVoltage = new ObservableCollection<string>();
        }

        public IPageViewModel Parent { get; set; }


        /// <summary>
        /// Runs the base setup first so DrvLogic is available, then subscribes so later data
        /// changes trigger a refresh.
        /// </summary>
        public override void Init(DriveLogic driveLogic, IDriveTree driveTree)
        {
            base.Init(driveLogic, driveTree);
            if (DrvLogic != null)
            {
                DrvLogic.DataContentChanged += DrvLogic_DataContentChanged;
            }
        }

        /// <summary>
        /// Refresh View
        /// </summary>
        /// <param name="eRequestMode">refresh mode</param>
        /// <returns>result</returns>
        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            // A failed base refresh stops here, and AutoUpload also returns false without touching
            // the editors or summary.
            if (!await base.RefreshView(eRequestMode))
                return false;

            if (eRequestMode == TcDMRefreshMode.AutoUpload)
                return false;

            // Order matters: the editors reload the block and read the supply type, which
            // OnPowerSupplyTypeChanged needs to pick the voltage options, and the summary then
            // reads the updated values.
            await RefreshEditors();
            OnPowerSupplyTypeChanged();
            RefreshSummary();
            return true;
        }

        public override async Task<bool> Download()
        {
            return await Task.FromResult(true);
        }

        public override async Task OnDMDriveStatusChanged(TcDMDriveStatus tcDMDriveStatus, string statusProp)
        {
            await DMUtil.CompletedTask;
        }

        #region event
        protected void DrvLogic_DataContentChanged(object sender, EventArgs e)
        {
            // Events are marshalled through DispatchIfNecessary, and only those raised by this
            // view's own drive reference, tree or data cause a refresh; events from other senders
            // are ignored.
            DispatchIfNecessary(async () =>
            {
                if (sender == DrvRef ||
                    sender == DrvTree ||
                    sender == DrvData)
                {
                    if (DrvLogic != null)
                    {
                        await RefreshView();
                    }
                }
            });
        }
        #endregion event
        #region protected function
        /// <summary>
        /// Builds the text as the supply type label followed by voltage and tolerances. For a
        /// 3-phase AC supply with MainVoltage 400, UToleranceNegative 15 and UTolerancePositive 10
        /// it gives the 3-phase label followed by " 400 V -15% ~ +10%". For NONE or
        /// BatteryRegeneratorPS the summary becomes an empty string, and with no parameter block
        /// the summary is left unchanged.
        /// </summary>
        protected void RefreshSummary()
        {
            if (parameterBlockDrvPowerSupplyMain != null)
            {
                StringBuilder sb = new StringBuilder();
                if (MainSupplyType != MainSupplyType.NONE &&
    MainSupplyType != MainSupplyType.BatteryRegeneratorPS)
                {
                    switch (PowerSupplyType)
                    {
                        case MainSupplyType.PHASE_1_AC:
                            sb.Append(Strings._1_Phase_AC);
                            break;
                        case MainSupplyType.PHASE_3_AC:
                            sb.Append(Strings._3_Phase_AC);
                            break;
                        case MainSupplyType.PHASE_1_DC:
                            sb.Append(Strings.DC);
                            break;
                    }
                    sb.AppendFormat(" {0} V -{1}% ~ +{2}%",
                       MainVoltage, UToleranceNegative, UTolerancePositive);
                }

                Summary = sb.ToString();
            }
        }

        /// <summary>
        /// Joins every message description, one per line, and adds a trailing blank line; an empty
        /// list yields just that newline. The remedy text names the brake resistor, the motor, or
        /// both (brake resistor text followed by the "and the motor" text) when any message lists
        /// those remedies, and is empty otherwise.
        /// </summary>
        protected void GetMessagesAndResetRemedyText(List<DriveLogic.DMMessage> dmmessages,
            ref string allDescription, ref string resetRemedyText)
        {
            StringBuilder sb = new StringBuilder();
            bool bNeedResetBrakeResistor = false;
            bool BNeedResetMotor = false;

            foreach (DriveLogic.DMMessage message in dmmessages)
            {
                sb.AppendLine(message.Description);
                // Once a remedy has been found in one message, later messages are not checked for
                // it, so a single hit is enough.
                if (!bNeedResetBrakeResistor)
                {
                    bNeedResetBrakeResistor = (message.Remedys != null ? message.Remedys.Contains(DriveLogic.DMMessageRemedy.ResetExternalBrakeResistor) : false);
                }
                if (!BNeedResetMotor)
                {
                    BNeedResetMotor = (message.Remedys != null ? message.Remedys.Contains(DriveLogic.DMMessageRemedy.ResetMotor) : false);
                }
            }
            sb.AppendLine();
            allDescription = sb.ToString();
            resetRemedyText = string.Empty;
            if (bNeedResetBrakeResistor)
            {
            resetRemedyText = Strings.reset_the_external_brake_resis;
            }
            if (BNeedResetMotor)
            {
                resetRemedyText = string.IsNullOrEmpty(resetRemedyText) ? Strings.reset_the_motor :
                    resetRemedyText + Strings.and_the_motor;
            }
        }

        /// <summary>
        /// GetSIValue
        /// </summary>
        /// <returns>value in SI or null if not valid</returns>
        protected async Task<double?> GetSIValue(DMComplexEditorViewModel editor)
        {
            // Editors are named after the parameter's property name, so the name doubles as the
            // lookup key; a null editor yields null.
            if (editor != null)
            {
                return await GetSIValue(editor.Name);
            }

            return null;
        }


        /// <summary>
        /// GetSIValue
        /// </summary>
        /// <param name="dmPropName">prop name</param>
        /// <returns>value in SI or null if not valid</returns>
        protected async Task<double?> GetSIValue(string dmPropName)
        {
            double? ret = null;
            try
            {
                if (parameterBlockDrvPowerSupplyMain != null)
                {
                    ParameterDefinition pd = parameterBlockDrvPowerSupplyMain.GetParameterDefinition(dmPropName);
                    if (pd != null && TcLogic != null)
                    {
                        // Pulls the drive's current set value into the block first, so the value
                        // read next reflects the drive and not a stale copy.
                        await TcLogic.TryUpdateDMParaWithDrivePara(DrvTree, parameterBlockDrvPowerSupplyMain, pd.propertyName, WhichValue.SetValue);
                        var paraObject = parameterBlockDrvPowerSupplyMain.GetObjectParameter(dmPropName);
                        ret = Convert.ToDouble(paraObject);
                    }
                }
            }
            catch (Exception)
            {

            }

            return ret;
        }

        /// <summary>
        /// Returns true only for a non-null, valid result. An invalid result is shown on the editor
        /// through ErrorInfo, and the editor always re-reads its display value afterwards, so a
        /// rejected entry is replaced by the stored value.
        /// </summary>
        protected async Task<bool> SetSIValue(DMComplexEditorViewModel editor, double dVal)
        {
            var ret = false;
            if (editor != null)
            {
                var result = await SetSIValue(editor.Name, dVal);
                ret = result != null && result.IsValid;
                if (result != null && !result.IsValid)
                {
                    editor.ErrorInfo = result.ErrMessage;
                }
                await editor.RefreshDisplayValue();
            }

            return ret;
        }

        /// <summary>
        /// SetSIValue
        /// </summary>
        /// <param name="dmPropName">prop name</param>
        /// <param name="dVal">value in SI</param>
        /// <returns>verify result</returns>
        protected virtual async Task<VerifyResult> SetSIValue(string dmPropName, double dVal)
        {
            // Stays null, meaning nothing was attempted, when the block, the definition or TcLogic
            // is missing.
            VerifyResult verifyResult = null;
            // The override cursor active on entry is saved so the finally block can restore it
            // even if the write throws.
            Cursor oldCursor = Mouse.OverrideCursor;
            try
            {
                if (parameterBlockDrvPowerSupplyMain != null)
                {
                    ParameterDefinition pd = parameterBlockDrvPowerSupplyMain.GetParameterDefinition(dmPropName);
                    if (pd != null && TcLogic != null)
                    {
                        verifyResult = TcLogic.TrySetDriveManagerParameter(DrvTree, parameterBlockDrvPowerSupplyMain, pd.propertyName, dVal);
                        // The block is only updated after TcLogic accepts the value; a rejected
                        // value leaves it unchanged, but the summary is rebuilt either way.
                        if (verifyResult?.IsValid ?? false)
                        {
                            parameterBlockDrvPowerSupplyMain.SetObjectParameter(pd.propertyName, dVal);
                        }
                        RefreshSummary();
                        await DMUtil.CompletedTask;
                    }
                }
            }
            finally
            {
                Mouse.OverrideCursor = oldCursor;
            }
            return verifyResult;
        }


        /// <summary>
        /// Builds the supply-type button visibilities and the three editors; it requires DrvLogic
        /// and the parameter block.
        /// </summary>
        protected virtual void InitEditors()
        {
            if (DrvLogic != null && parameterBlockDrvPowerSupplyMain != null)
            {
                // AllowedMainsSupply is a bit mask, and each type is visible when its bit is set.
                // For example, a mask with the PHASE_3_AC and PHASE_1_DC bits shows the 3-phase
                // and DC choices and collapses 1-phase.
                MainSupplyType powerSupply = AllowedMainsSupply;
                this.AC3PhVisibility = (((powerSupply) &
                    MainSupplyType.PHASE_3_AC) > 0) ? Visibility.Visible
                    : Visibility.Collapsed;
                this.AC1PhVisibility = (((powerSupply) &
                    MainSupplyType.PHASE_1_AC) > 0) ? Visibility.Visible
                    : Visibility.Collapsed;
                this.DCVisibility = (((powerSupply) & MainSupplyType.PHASE_1_DC) > 0) ? Visibility.Visible
                    : Visibility.Collapsed;

                // Each editor is created only when its parameter exists in the block, so any of
                // the three editor properties can stay null.
                var dMPropName = this.IsRegenerator ? "PowerSupplyRegeneratorMainVoltage" : "MainVoltage";
                var pd = parameterBlockDrvPowerSupplyMain.GetParameterDefinition(dMPropName);
                if (pd != null)
                {
                    this.OtherMainVoltageVM = new DMComplexEditorViewModel(pd.unit)
                    {
                        Name = pd.propertyName
                    };
                    this.OtherMainVoltageVM.ColDescriptionWidth = 1;
                    // Both callbacks route back to this view model's GetSIValue and SetSIValue,
                    // keyed by the editor's Name.
                    OtherMainVoltageVM.GetSIValueCallBack = GetSIValue;
                    OtherMainVoltageVM.SetSIValueCallBack = SetSIValue;
                    mdEditors.Add(OtherMainVoltageVM);
                }

                dMPropName = this.IsRegenerator ? "PowerSupplyRegeneratorUTolerancePositive" : "UTolerancePositive";
                pd = parameterBlockDrvPowerSupplyMain.GetParameterDefinition(dMPropName);
                if (pd != null)
                {
                    this.UTolerancePositiveVM = new DMComplexEditorViewModel(pd.unit)
                    {
                        Name = pd.propertyName,
                        Description = "+",
                        CurrentDisplayUnit = "%"
                    };
                    this.UTolerancePositiveVM.ColDescriptionWidth = 20;
                    this.UTolerancePositiveVM.ColUnitWidth = 20;
                    UTolerancePositiveVM.GetSIValueCallBack = GetSIValue;
                    UTolerancePositiveVM.SetSIValueCallBack = SetSIValue;
                    mdEditors.Add(UTolerancePositiveVM);
                }

                dMPropName = this.IsRegenerator ? "PowerSupplyRegeneratorUToleranceNegative" : "UToleranceNegative";
                pd = parameterBlockDrvPowerSupplyMain.GetParameterDefinition(dMPropName);
                if (pd != null)
                {
                    this.UToleranceNegativeVM = new DMComplexEditorViewModel(pd.unit)
                    {
                        Name = pd.propertyName,
                        Description = "-",
                        CurrentDisplayUnit = "%"
                    };
                    this.UToleranceNegativeVM.ColDescriptionWidth = 20;
                    this.UToleranceNegativeVM.ColUnitWidth = 20;
                    UToleranceNegativeVM.GetSIValueCallBack = GetSIValue;
                    UToleranceNegativeVM.SetSIValueCallBack = SetSIValue;
                    mdEditors.Add(UToleranceNegativeVM);
                }
            }
        }

        /// <summary>
        /// Reloads the whole block from the drive before reading the type, so every editor re-reads
        /// current values.
        /// </summary>
        protected virtual async Task RefreshEditors()
        {
            if (TcLogic != null && parameterBlockDrvPowerSupplyMain != null)
            {
                await TcLogic.UpdateModelWithPara(DrvTree, parameterBlockDrvPowerSupplyMain, WhichValue.SetValue);

                await RefreshPowerSupplyType();

                // The radio properties are derived from PowerSupplyType, whose setter only
                // notifies itself, so they are raised here.
                this.RaisePropertyChanged(nameof(IsAC3Phase));
                this.RaisePropertyChanged(nameof(IsAC1Phase));
                this.RaisePropertyChanged(nameof(IsDC));


                foreach (DMComplexEditorViewModel editor in mdEditors)
                {
                    await editor.RefreshDisplayValue();
                }
            }
        }
        #endregion protected function

        #region properties
        
        public DMComplexEditorViewModel OtherMainVoltageVM { get; protected set; }

        public DMComplexEditorViewModel UTolerancePositiveVM { get; protected set; }

        public DMComplexEditorViewModel UToleranceNegativeVM { get; protected set; }

        public Visibility AC3PhVisibility { get; protected set; }

        public Visibility AC1PhVisibility { get; protected set; }

        public Visibility DCVisibility { get; protected set; }

        /// <summary>
        /// Visible only while the current selection is exactly the "Other" entry.
        /// </summary>
        public Visibility OtherVoltageVisibility
        {
            get
            {
                return SelectedMainVoltage.Equals(OtherVoltageText) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public bool IsAC3Phase
        {
            get
            {
                return PowerSupplyType == MainSupplyType.PHASE_3_AC;
            }
            // Setting true only changes the local PowerSupplyType and does not write to the drive;
            // setting false changes nothing but still notifies, so a bound radio button re-reads
            // its state. The IsAC1Phase and IsDC setters follow the same pattern.
            set
            {
                if (PowerSupplyType == MainSupplyType.PHASE_3_AC != value)
                {
                    if (value)
                    {
                        PowerSupplyType = MainSupplyType.PHASE_3_AC;
                    }

                    this.OnPropertyChanged(nameof(IsAC3Phase));
                }
            }
        }

        public bool IsAC1Phase
        {
            get
            {
                return PowerSupplyType == MainSupplyType.PHASE_1_AC;
            }
            set
            {
                if (PowerSupplyType == MainSupplyType.PHASE_1_AC != value)
                {
                    if (value)
                    {
                        PowerSupplyType = MainSupplyType.PHASE_1_AC;
                    }

                    this.OnPropertyChanged(nameof(IsAC1Phase));
                }
            }
        }

        public bool IsDC
        {
            get
            {
                return PowerSupplyType == MainSupplyType.PHASE_1_DC;
            }
            set
            {
                if (PowerSupplyType == MainSupplyType.PHASE_1_DC != value)
                {
                    if (value)
                    {
                        PowerSupplyType = MainSupplyType.PHASE_1_DC;
                    }

                    this.OnPropertyChanged(nameof(IsDC));
                }
            }
        }

        private MainSupplyType powerSupplyType;
        public MainSupplyType PowerSupplyType
        {
            get { return powerSupplyType; }
            set { SetProperty(ref powerSupplyType, value); }
        }

        protected ICommand changePowerSupplyTypeCommand;
        /// <summary>
        /// Created once on first access. It can run only with a string parameter, which must be one
        /// of the phase property names, and the drive write happens inside
        /// TryChangePowerSupplyType.
        /// </summary>
        public ICommand SetPowerSupplyTypeCommand
        {
            get
            {
                if (changePowerSupplyTypeCommand == null)
                {
                    changePowerSupplyTypeCommand = new RelayCommand(async (p)
                        => await TryChangePowerSupplyType((string)p), (p) => p is string);
                }

                return changePowerSupplyTypeCommand;
            }
        }

        public ObservableCollection<string> PossibleMainVoltage
        {
            get;
            private set;
        }

        /// <summary>
        /// Ignores null values, a missing parameter block and the value already selected. Otherwise
        /// the change runs asynchronously, so the getter keeps returning the old value until the
        /// drive has accepted the new one.
        /// </summary>
        public string SelectedMainVoltage
        {
            get
            {
                return selectedMainVoltage;
            }
            set
            {
                if (value == null || this.parameterBlockDrvPowerSupplyMain == null || this.selectedMainVoltage == value)
                    return;

                TrySetSetlectedMainVoltage(value);
            }
        }

        /// <summary>
        /// The "Other" selection is accepted without any write; it just reveals and refreshes the
        /// free-entry editor. A listed value such as "230 V" has " V" stripped and is parsed with
        /// TcLogic's culture, and a value that fails to parse changes nothing.
        /// </summary>
        private async void TrySetSetlectedMainVoltage(string value)
        {
            string oriSelectedMainVoltage = this.selectedMainVoltage;
            if (value.Equals(OtherVoltageText))
            {
                selectedMainVoltage = value;
                this.OnPropertyChanged(nameof(OtherVoltageVisibility));
                await OtherMainVoltageVM.RefreshDisplayValue();
            }
            else
            {
                double voltageVal = 0;

                if (Double.TryParse(value.Replace(" V", ""), NumberStyles.Any, TcLogic.CurrentCulture, out voltageVal))
                {
                    // Compared after rounding to 5 decimals, so 230.000001 and 230 count as equal,
                    // and the selection is accepted without rewriting the drive.
                    if (Math.Round(MainVoltage, 5) ==
                        Math.Round(voltageVal, 5))
                    {
                        selectedMainVoltage = value;
                    }
                    else
                    {
                        var verifyResult = IsRegenerator ? await SetSIValue("PowerSupplyRegeneratorMainVoltage", voltageVal) : await SetSIValue("MainVoltage", voltageVal);
                        if (verifyResult != null && verifyResult.IsValid)
                        {
                            selectedMainVoltage = value;
                            this.OnPropertyChanged(nameof(SelectedMainVoltage));
                            this.OnPropertyChanged(nameof(OtherVoltageVisibility));
                        }
                        else
                        {
                            // After a rejected write, the old selection is restored at ContextIdle
                            // priority, so the view reads it back only after the current binding
                            // update has finished.
                            await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                selectedMainVoltage = oriSelectedMainVoltage;
                                OnPropertyChanged(nameof(SelectedMainVoltage));
                            }), DispatcherPriority.ContextIdle, null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps the command parameter (a phase property name) to a supply type; any other string
        /// maps to NONE. Nothing is written when the type equals the current MainSupplyType.
        /// </summary>
        protected async Task TryChangePowerSupplyType(string p)
        {
            MainSupplyType newType = MainSupplyType.NONE;
            if (p == nameof(IsAC3Phase))
                newType = MainSupplyType.PHASE_3_AC;
            else if (p == nameof(IsAC1Phase))
                newType = MainSupplyType.PHASE_1_AC;
            else if (p == nameof(IsDC))
                newType = MainSupplyType.PHASE_1_DC;

            if (MainSupplyType != newType)
            {
                try
                {
                    var dmPropName = this.IsRegenerator ? "PowerSupplyRegeneratorPowerSupplyType" : "PowerSupplyType";
                    var verifyResult = await SetSIValue(dmPropName, (int)newType);
                    // The type is re-read from the block whether or not the write succeeded, so
                    // the radio buttons match the stored value.
                    await RefreshPowerSupplyType();
                    if (verifyResult != null && verifyResult.IsValid)
                    {
                        OnPowerSupplyTypeChanged();
                        // After a valid change, the voltage options are rebuilt and then the
                        // hardware compatibility check runs, and any failure from that check is
                        // shown in an error message box. Exceptions anywhere in this sequence are
                        // swallowed.
                        verifyResult = DrvLogic.CheckAMPPowerSupplyFollowerHardwareCompatible(this.DrvData);
                        if (verifyResult != null && !verifyResult.IsValid)
                        {
                            System.Windows.MessageBox.Show(Application.Current.MainWindow, verifyResult.ErrMessage, this.Name, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                }
                catch
                { 
                }
            }
        }

        protected async Task RefreshPowerSupplyType()
        {
            var dmPropName = this.IsRegenerator ? "PowerSupplyRegeneratorPowerSupplyType" : "PowerSupplyType";
            var tmpVal = await GetSIValue(dmPropName);
            // A missing value falls back to 0, which becomes (MainSupplyType)0; the double is
            // truncated to int before the cast.
            this.PowerSupplyType = (MainSupplyType)(int)(tmpVal ?? 0);
        }

        /// <summary>
        /// Rebuilds the voltage list for the current supply type. Options outside the allowed
        /// minimum and maximum are dropped, and the option matching MainVoltage is preselected. If
        /// the limits or DrvData are missing, the list stays empty and the selection is left empty.
        /// </summary>
        protected virtual void OnPowerSupplyTypeChanged()
        {
            PossibleMainVoltage.Clear();
            selectedMainVoltage = "";
            if (AllowedMinSupplyVoltage != null && AllowedMaxSupplyVoltage != null && DrvData != null)
            {
                List<double> options = DriveLogic.GetMainsVoltageOptions(DrvData.ProductRevision, this.powerSupplyType).ToList();

                foreach (double val in options)
                {
                    if (val >= AllowedMinSupplyVoltage.ValueInSI && val <= AllowedMaxSupplyVoltage.ValueInSI)
                    {
                        PossibleMainVoltage.Add(val.ToString() + " V");
                        if (Math.Round(MainVoltage, 5) == Math.Round(val, 5))
                        {
                            // If several options match, the last one wins, because each match
                            // overwrites the selection.
                            selectedMainVoltage = PossibleMainVoltage[PossibleMainVoltage.Count - 1];
                        }
                    }
                }
                if (String.IsNullOrEmpty(selectedMainVoltage) && PossibleMainVoltage.Count > 0)
                {
                    // Goes through the property setter, so the chosen voltage is written to the
                    // drive. For example, with options 200 and 230 V in range and MainVoltage 240,
                    // no option matches, so "230 V" is selected and 230 is written.
                    SelectedMainVoltage = PossibleMainVoltage[PossibleMainVoltage.Count - 1];
                }
                RaisePropertyChanged(nameof(OtherVoltageVisibility));
            }
        }
        #endregion properties
        #region Rewrite VM
        /// <summary>
        /// The members below default to zero, NONE, null or false here and are meant to be
        /// overridden with the drive's real values. With null supply voltage limits, the voltage
        /// list is never filled.
        /// </summary>
        protected virtual MainSupplyType MainSupplyType
        {
            get;
            set;
        }

        protected virtual double MainVoltage
        {
            get;
            set;
        }

        protected virtual double UTolerancePositive
        {
            get;
            set;
        }

        protected virtual double UToleranceNegative
        {
            get;
            set;
        }

        protected virtual int UmainsPhaseErrDetection
        {
            get;
            set;
        }

        /// <summary>
        /// AllowedMainsSupply
        /// </summary>
        protected virtual MainSupplyType AllowedMainsSupply
        {
            get;
        }

        protected virtual MDDouble AllowedMinSupplyVoltage
        {
            get;
        }

        protected virtual MDDouble AllowedMaxSupplyVoltage
        {
            get;
        }

        public virtual bool IsLongFilterTimeVisible
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Selects the regenerator parameter names wherever a parameter is looked up; the base
        /// class always uses the main supply names.
        /// </summary>
        public virtual bool IsRegenerator
        {
            get
            {
                return false;
            }
        }

        #endregion
    }
}
