/*
 * Lets the user edit an infeed's power supply mains parameters: supply type, mains voltage,
 * positive and negative voltage tolerance, phase error detection and the long filter flag. Init
 * takes the parameter block from the drive tree's infeed, and every property accessor below reads
 * and writes straight through that block. Edits go through SetSIValue, which first checks the
 * would-be values against the DC-link limits and the motor cable rules. Only then does it store
 * them and push the max DC-link voltage to the power supply and its followers. RefreshView
 * re-checks the stored voltage, refreshes the editors, rebuilds the selectable voltage list and
 * updates the summary, in that order. OnlineCheck reads the mains type and voltage from the drive
 * and applies them after the user confirms.
 */
using Privalix.TcDriveCommon;
using Privalix.TcDriveCommon.Systems;
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcDriveBase;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// Summary description for PowerSettings ViewModel.
    /// </summary>
    public class PowerSettingsInfeedViewModel : PowerSettingsBaseViewModel<InfeedTypePowerSupplyMains>
    {
        #region Ctor

        /// <summary>
        /// Chains to the main constructor with no parent view model.
        /// </summary>
        public PowerSettingsInfeedViewModel() : this(null)
        {
        }

        public PowerSettingsInfeedViewModel(DMBaseViewModel parentVM)
            : base(parentVM)
        {
            // Marks the view as having details and active, and shows the online check control;
            // whether that control is enabled is set separately from the drive's online status.
            HasDetails = true;
            IsActive = true;
            OnlineCheckVisibility = Visibility.Visible;
        }
        #endregion

        #region Method

        public override void Init(DriveLogic driveLogic, IDriveTree driveTree)
        {
            // The base Init runs first so that DrvTree, DrvData and the logic references are set
            // before the infeed is looked up.
            base.Init(driveLogic, driveTree);

            // The parameter block is assigned only when the tree is a TcDMDrive with a non-null
            // infeed; the property accessors below read it without a null check, so they rely on
            // this assignment.
            if (DrvTree is TcDMDrive)
            {
                var infeed = (DrvTree as TcDMDrive).Infeed;
                if (infeed != null)
                {
                    parameterBlockDrvPowerSupplyMain = infeed.PowerSupplyMains;
                    InitEditors();
                }
            }
        }

        /// <summary>
        /// ViewModel will be notified when TcDMDriveStatus changed
        /// </summary>
        /// <param name="tcDMDriveStatus">new tcDMDriveStatus</param>
        /// <param name="statusProp">if updateProp only contains this statusProp</param>
        public override async Task OnDMDriveStatusChanged(TcDMDriveStatus tcDMDriveStatus, string statusProp)
        {
            // Reacts only to a change of IsDriveOnline, and reads the flag from DrvData.Status
            // rather than from the passed status object.
            if (tcDMDriveStatus != null && statusProp == "IsDriveOnline")
            {
                IsOnlineCheckEnabled = DrvData.Status.IsDriveOnline;
            }
            // Awaits an already completed task so the override keeps its async signature.
            await DMUtil.CompletedTask;
        }

        /// <summary>
        /// Notify UI to refresh. It can be called by base VM to recursively refresh all childs.
        /// It can be also called by other VM, then child VM do not need to refresh their parent too.
        /// </summary>
        /// <param name="eRequestMode">requiring mode</param>
        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            // A false result from the base refresh stops this refresh too and is passed on to the
            // caller.
            if (!await base.RefreshView(eRequestMode))
                return false;

            // The online check enablement is updated even for AutoUpload, before the early return
            // below.
            IsOnlineCheckEnabled = DrvData.Status.IsDriveOnline;

            if (eRequestMode == TcDMRefreshMode.AutoUpload)
            {
                // AutoUpload only syncs the online check state; the voltage check, editor refresh
                // and voltage list rebuild are skipped, and false is returned.
                return false;
            }

            // The voltage check runs first because it may reset the mains voltage; the editors,
            // the voltage list and the summary are then built from the possibly reset values.
            await CheckPowerSupplyVoltageSettings();
            await RefreshEditors();
            OnPowerSupplyTypeChanged();
            RefreshSummary();

            return true;
        }

        /// <summary>
        /// Call known commands to determine the mains type and mains voltage
        /// </summary>
        protected override async Task OnlineCheck()
        {
            if (TcLogic != null)
            {
                // Asks the drive for the mains type and voltage it currently sees.
                var (mainsType, mainsVoltage) = await TcLogic.GetInfeedOnlineMainsTypeAndVoltage(DrvTree);

                // Maps the raw online values to a known combination for this product revision; a
                // null result means no matching combination, handled in the else branch below.
                var combi = DriveLogic.GetPrettyUmainSettingCombination(DrvData.ProductRevision, mainsType, mainsVoltage);
                if (combi != null)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine(Strings.The_following_online_values_ar);
                    sb.AppendLine(Strings.Mains_type + string.Format(": {0}", mainsType));
                    sb.AppendLine(Strings.Mains_voltage + string.Format(": {0} V", combi.MainVoltage));
                    sb.AppendLine(Strings.Do_you_want_set_the_power_supp);

                    if (MessageBoxResult.Yes == MessageBox.Show(Application.Current.MainWindow, sb.ToString(), Name, MessageBoxButton.YesNo))
                    {
                        var messages = new List<DriveLogic.DMMessage>();
                        // Uses the combination's positive tolerance when it is above
                        // double.Epsilon, otherwise the stored one; for example, a combination
                        // tolerance of 0 falls back to the current UTolerancePositive.
                        double checkTolerance = combi.UTolerancePositive > double.Epsilon ? combi.UTolerancePositive : UTolerancePositive;
                        // If the DC-link limits cannot take the online voltage, the reasons and
                        // remedy are shown and the method returns before anything is written.
                        if (!(DrvLogic as DriveLogic).CheckPowerSupplyMaxDclinkVoltageSuitable(DrvTree, combi.MainVoltage, mainsType, checkTolerance, ref messages))
                        {
                            sb.Clear();
                            string message = string.Empty; string remedy = string.Empty;
                            GetMessagesAndResetRemedyText(messages, ref message, ref remedy);
                            sb.Append(message);
                            sb.Append(string.Format(Strings.You_have_to_0_to_be_able_to_se, remedy));
                            MessageBox.Show(Application.Current.MainWindow, sb.ToString(), Name, MessageBoxButton.OK, MessageBoxImage.Stop);
                            return;
                        }
                        // On AX8xxx drives with axes this may open the motor cable dialog; an
                        // invalid result blocks the update.
                        var checkAccessoryRet = CheckIfAllAxisMotorCableShouldRequest(mainsType, combi.MainVoltage);
                        if (checkAccessoryRet.IsValid)
                        {
                            // Writes the type only when it differs, so an unchanged value does not
                            // set the parameter again.
                            if(MainSupplyType != mainsType)
                            {
                                MainSupplyType = mainsType;
                            }
                            // See DriveLogic.CheckHighVoltageSupply
                            UmainsPhaseErrDetection = MainSupplyType == MainSupplyType.HighVoltage ? 1 : 0;
                            // Compares voltages rounded to five decimals, so 400.000001 and 400.0
                            // count as equal and no write happens.
                            if (Math.Round(MainVoltage, 5) != Math.Round(combi.MainVoltage, 5))
                            {
                                MainVoltage = combi.MainVoltage;
                            }
                            // Each tolerance is overwritten only when the combination supplies a
                            // value above double.Epsilon; otherwise the stored tolerance is kept.
                            if (combi.UTolerancePositive > double.Epsilon)
                            {
                                UTolerancePositive = combi.UTolerancePositive;
                            }
                            if (combi.UToleranceNegative > double.Epsilon)
                            {
                                UToleranceNegative = combi.UToleranceNegative;
                            }

                            (DrvLogic as DriveLogic).SetPowerSupplySettings(DrvTree, false);

                            // Refreshes the whole view so the editors and summary show the values
                            // just written.
                            await RefreshView(TcDMRefreshMode.Normal);
                        }
                        else
                        {
                            // Shows why the motor cable check failed; nothing is written in this
                            // case.
                            MessageBox.Show(Application.Current.MainWindow, checkAccessoryRet.ErrMessage, Name, MessageBoxButton.OK, MessageBoxImage.Stop);
                        }
                    }

                }
                else
                {
                    // Shown when no known combination matches the online mains type and voltage.
                    MessageBox.Show(Application.Current.MainWindow, Strings.No_mains_type_or_voltage_onlin);
                }

            }
        }

        /// <summary>
        /// Rebuild the list of selectable mains voltages for the current power supply type.
        /// </summary>
        protected override void OnPowerSupplyTypeChanged()
        {
            // Clears the list and the backing field directly; the public SelectedMainVoltage
            // setter is used further down to pick the final entry.
            PossibleMainVoltage.Clear();
            selectedMainVoltage = "";

            // Without both allowed bounds the list stays empty and no entry is selected.
            if (AllowedMinSupplyVoltage != null && AllowedMaxSupplyVoltage != null)
            {
                // Keeps only options inside the allowed range, bounds included; for example,
                // options 230, 400 and 480 with a range of 200 to 400 give "230 V" and "400 V".
                foreach (double voltage in DriveLogic.GetMainsVoltageOptions(DrvData.ProductRevision, PowerSupplyType))
                {
                    if (voltage >= AllowedMinSupplyVoltage.ValueInSI && voltage <= AllowedMaxSupplyVoltage.ValueInSI)
                    {
                        PossibleMainVoltage.Add(voltage.ToString() + " V");
                        // An exact match with the stored voltage selects the entry just added; a
                        // stored 400.0 selects "400 V".
                        if (MainVoltage == voltage)
                        {
                            selectedMainVoltage = PossibleMainVoltage[PossibleMainVoltage.Count - 1];
                        }
                    }
                }

                // OtherVoltageText is always the last entry, so the index Count - 1 below refers
                // to it.
                PossibleMainVoltage.Add(OtherVoltageText);

                // When no listed voltage matched, both branches select the last entry, which is
                // OtherVoltageText appended just above.
                if (string.IsNullOrEmpty(selectedMainVoltage))
                {
                    if (MainVoltage > 0.0)
                    {
                        SelectedMainVoltage = OtherVoltageText;
                    }
                    else
                    {
                        SelectedMainVoltage = PossibleMainVoltage[PossibleMainVoltage.Count - 1];
                    }
                }

                // Notifies the bindings whose values depend on the voltage list and on the supply
                // type.
                RaisePropertyChanged("OtherVoltageVisibility");
                RaisePropertyChanged("IsLongFilterTimeVisible");
            }
        }

        /// <summary>
        /// Refresh the editors and the long filter time check box.
        /// </summary>
        protected override async Task RefreshEditors()
        {
            // The base editors are refreshed first, then the long filter check box is re-read from
            // its parameter.
            await base.RefreshEditors();
            await RefeshIsLongFilterTimeActivated();
        }

        /// <summary>
        /// Change detection of changed special dm parameters
        /// </summary>
        /// <param name="dmPropName">Name of the DM Parameter</param>
        /// <param name="dVal">new value</param>
        /// <returns></returns>
        protected override async Task<VerifyResult> SetSIValue(string dmPropName, double dVal)
        {
            VerifyResult verifyRet = null;
            // Saves the current cursor so the finally block can restore it after the wait cursor
            // set below.
            var _previousCursor = Mouse.OverrideCursor;

            try
            {
                // With no parameter block, no definition or no TcLogic, the method returns null
                // and the summary is not refreshed.
                if (parameterBlockDrvPowerSupplyMain != null)
                {
                    var paradef = parameterBlockDrvPowerSupplyMain.GetParameterDefinition(dmPropName);
                    if (paradef != null && TcLogic != null)
                    {
                        // Collects the type, voltage and positive tolerance as they would be after
                        // the change, so the DC-link check tests the new combination before
                        // anything is stored.
                        bool verifyMainsValues = false;
                        double mainsVoltage = 0.0;
                        MainSupplyType mainsType = default(MainSupplyType);
                        double uTolerancePositive = 0.0;

                        if (paradef.propertyName == "PowerSupplyType")
                        {
                            verifyMainsValues = true;
                            // The incoming double carries the enum value, so it is cast through
                            // int to MainSupplyType.
                            mainsType = (MainSupplyType)((int)dVal);
                            mainsVoltage = MainVoltage;
                            uTolerancePositive = UTolerancePositive;

                            // For AMP8xxx, the positive tolerance comes from the combination table
                            // entry that matches the type and voltage exactly; with no match the
                            // stored tolerance is used.
                            if (Regex.IsMatch(DrvData.ProductRevision, DriveLogic.AMP8xxx))
                            {
                                var foundCombi = DriveLogic.AMPPowersupplyUmainCombis.FirstOrDefault(p => p.MainSupplyType == mainsType && p.MainVoltage == mainsVoltage);
                                if (foundCombi != null)
                                {
                                    uTolerancePositive = foundCombi.UTolerancePositive;
                                }
                            }
                        }
                        else if (paradef.propertyName == "MainVoltage")
                        {
                            // A new voltage is checked together with the current supply type.
                            verifyMainsValues = true;
                            mainsType = MainSupplyType;
                            mainsVoltage = dVal;
                            uTolerancePositive = UTolerancePositive;

                            if (Regex.IsMatch(DrvData.ProductRevision, DriveLogic.AMP8xxx))
                            {
                                // Same table lookup as for a type change, now keyed by the new
                                // voltage.
                                var foundCombi = DriveLogic.AMPPowersupplyUmainCombis.FirstOrDefault(p => p.MainSupplyType == mainsType && p.MainVoltage == mainsVoltage);
                                if (foundCombi != null)
                                {
                                    uTolerancePositive = foundCombi.UTolerancePositive;
                                }
                            }
                        }
                        else if (paradef.propertyName == "UTolerancePositive")
                        {
                            // A new positive tolerance is checked directly against the current
                            // type and voltage.
                            verifyMainsValues = true;
                            mainsType = MainSupplyType;
                            mainsVoltage = MainVoltage;
                            uTolerancePositive = dVal;
                        }
                        else if (paradef.propertyName == "UToleranceNegative"
                            || paradef.propertyName == "LongFilterForUmainsPhaseErrDetection")//Display limit great => Equal, so that Privalix.TcDriveUICommon.ViewModels.ParameterViewModel.PropertyValueChanged will no be raised
                        {
                            // These two parameters skip the DC-link check: they are validated by
                            // TrySetDriveManagerParameter and stored in the block only if valid,
                            // and a null result is returned as is.
                            verifyRet = TcLogic.TrySetDriveManagerParameter(DrvTree, parameterBlockDrvPowerSupplyMain as IParameterBlock, paradef.propertyName, dVal);
                            if (verifyRet != null && verifyRet.IsValid)
                            {
                                parameterBlockDrvPowerSupplyMain.SetObjectParameter(paradef.propertyName, dVal);
                            }
                        }

                        // Any other property name leaves verifyMainsValues false and verifyRet
                        // null, so nothing is written.
                        if (verifyMainsValues)
                        {
                            var messages = new List<DriveLogic.DMMessage>();
                            // The check runs on the candidate values collected above, not on the
                            // stored ones.
                            if (!(DrvLogic as DriveLogic).CheckPowerSupplyMaxDclinkVoltageSuitable(DrvTree, mainsVoltage, mainsType, uTolerancePositive, ref messages))
                            {
                                string message = string.Empty;
                                string remedy = string.Empty;
                                GetMessagesAndResetRemedyText(messages, ref message, ref remedy);

                                var sb = new StringBuilder(message);

                                // The closing sentence depends on which parameter was changed; the
                                // regenerator names are matched as well.
                                if (paradef.propertyName == "PowerSupplyType" || paradef.propertyName == "PowerSupplyRegeneratorPowerSupplyType")
                                {
                                    sb.Append("You have to change the mains voltage or " + remedy + " to be able to change the power supply type.");
                                }
                                else if (paradef.propertyName == "MainVoltage" || paradef.propertyName == "PowerSupplyRegeneratorMainVoltage")
                                {
                                    sb.Append("You have to " + remedy + " to be able to change the mains voltage.");
                                }
                                else if (paradef.propertyName == "UTolerancePositive" || paradef.propertyName == "PowerSupplyRegeneratorUTolerancePositive")
                                {
                                    sb.Append("You have to " + remedy + " to be able to change the mains voltage positive tolerance.");
                                }

                                // The same text is returned as an invalid result and shown as a
                                // stop message; the parameter is not written.
                                verifyRet = new VerifyResult() { IsValid = false, ErrMessage = sb.ToString() };
                                MessageBox.Show(Application.Current.MainWindow, sb.ToString(), Name, MessageBoxButton.OK, MessageBoxImage.Stop);
                            }
                            else
                            {
                                // Only after the DC-link check passes may the AX8xxx motor cable
                                // check open its dialog.
                                verifyRet = CheckIfAllAxisMotorCableShouldRequest(mainsType, mainsVoltage);
                                if (verifyRet.IsValid)
                                {
                                    // This test uses dmPropName rather than paradef.propertyName.
                                    if (dmPropName == "PowerSupplyType" || dmPropName == "MainVoltage")
                                    {
                                        if (Regex.IsMatch(DrvData.ProductRevision, DriveLogic.AMP8xxx))
                                        {
                                            // Explicitly set positive and negative tolerance for the ZK. They are linked.
                                            var foundCombi = DriveLogic.AMPPowersupplyUmainCombis.FirstOrDefault(p => p.MainSupplyType == mainsType && p.MainVoltage == mainsVoltage);
                                            if (foundCombi != null)
                                            {
                                                // Writes the negative tolerance first, then the
                                                // positive one, from the same table entry, and
                                                // refreshes each editor's display after its write.
                                                TcLogic.TrySetDriveManagerParameter(DrvTree, parameterBlockDrvPowerSupplyMain as IParameterBlock, "UToleranceNegative", foundCombi.UToleranceNegative);
                                                await UToleranceNegativeVM.RefreshDisplayValue();

                                                TcLogic.TrySetDriveManagerParameter(DrvTree, parameterBlockDrvPowerSupplyMain as IParameterBlock, "UTolerancePositive", foundCombi.UTolerancePositive);
                                                await UTolerancePositiveVM.RefreshDisplayValue();
                                            }
                                        }
                                    }
                                    // The changed parameter itself is stored only after the linked
                                    // tolerances have been written.
                                    parameterBlockDrvPowerSupplyMain.SetObjectParameter(paradef.propertyName, dVal);

                                    // Phase error detection follows the supply type: 1 for
                                    // HighVoltage and 0 for any other type.
                                    if (dmPropName == "PowerSupplyType" || paradef.propertyName == "PowerSupplyRegeneratorPowerSupplyType")
                                    {
                                        // See DriveLogic.CheckHighVoltageSupply
                                        UmainsPhaseErrDetection = mainsType == MainSupplyType.HighVoltage ? 1 : 0;//See DriveLogic.CheckHighVoltageSupply
                                    }

                                    // The wait cursor covers the propagation to the main drive and
                                    // its followers; the finally block restores the saved cursor.
                                    Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                                    // set drive max dcLink voltage for main drive and slave drives
                                    (DrvLogic as DriveLogic).SetPowerSupplyAndAllFollowersMaxDclinkVoltage(DrvTree, true, true);
                                    (DrvLogic as DriveLogic).NotifyPowerSettingsChanged(TcLogic, DrvTree, paradef.propertyName);
                                }
                                else
                                {
                                    // Shows the motor cable error; the parameter is not stored.
                                    MessageBox.Show(Application.Current.MainWindow, verifyRet.ErrMessage, Name, MessageBoxButton.OK, MessageBoxImage.Stop);
                                }
                            }
                        }

                        // The summary is refreshed whether or not the change was accepted.
                        RefreshSummary();
                    }
                }
            }
            finally
            {
                // Restores the cursor even if a call above throws.
                Mouse.OverrideCursor = _previousCursor;
            }

            // The result can be null when the property name matched no branch.
            return verifyRet;
        }

        /// <summary>
        /// Check whether there is motor cable > 50 m for AX8000 before the motor power option changed.
        /// When need to config the cable length, then show a modal dialog.
        /// </summary>
        /// <param name="mainsType"></param>
        /// <param name="mainsVoltage"></param>
        /// <returns></returns>
        private VerifyResult CheckIfAllAxisMotorCableShouldRequest(MainSupplyType mainsType, double mainsVoltage)
        {
            // Only AX8xxx revisions with at least one axis item are checked; any other drive
            // returns a valid result at the end.
            if (Regex.IsMatch(DrvData.ProductRevision, DriveLogic.AX8xxx))
            {
                var axis = DrvRef;
                if (axis.Items?.Count > 0)
                {
                    //don't wait infeed parameters set here, we have new voltage value for checking.
                    var newMainVoltage = new MDDouble(mainsVoltage, new VoltageUnit());

                    // The collection view model is initialised with the candidate type and
                    // voltage, since the infeed parameters are not yet written at this point.
                    var viewModel = new MotorCableCollectionViewModel();
                    viewModel.Init(DrvLogic as DriveLogic, axis, mainsType, newMainVoltage);

                    // Opens a modal dialog centred on the main window when any axis needs a cable
                    // length entered.
                    if (viewModel.NeedToConfigAnyMotorCableLength)
                    {
                        var window = new Window();
                        var view = new Views.MotorCableCollectionView();
                        view.DataContext = viewModel;
                        window.Content = view;
                        window.Title = Strings.Total_motor_cable_length;
                        window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        window.Owner = Application.Current.MainWindow;
                        window.SizeToContent = System.Windows.SizeToContent.WidthAndHeight;
                        // Handing the window to the view model lets it close the dialog and set
                        // its result.
                        viewModel.SelfAsDialog = window;
                        window.ShowDialog();

                        VerifyResult verify = new VerifyResult();
                        // With a dialog result set, the entries are validated whether the user
                        // confirmed or cancelled; compensation is applied only on a true result.
                        if (window.DialogResult.HasValue)
                        {
                            verify.IsValid = viewModel.Validate();
                            if (window.DialogResult.Value)
                            {
                                viewModel.SetVoltageCompensationForMotorCableLength();
                            }

                            if (!verify.IsValid)
                            {
                                // Error text for an invalid cable entry, shown by the callers in a
                                // stop message.
                                verify.ErrMessage = "The correct motor cable length must be given!";
                            }
                        }
                        // The result is returned right after the dialog, so the set and reset
                        // branches below are not reached in this case.
                        return verify;
                    }
                    else if (viewModel.NeedToSetAnyVoltageCompensationForMotorCable)
                    {
                        // When no dialog is needed, voltage compensation is set or reset silently
                        // and the result is valid.
                        viewModel.SetVoltageCompensationForMotorCableLength();
                    }
                    else if (viewModel.NeedToResetAnyVoltageCompensationForMotorCable)
                    {
                        viewModel.ResetVoltageCompensationForMotorCableLength();
                    }
                }
            }

            return new VerifyResult() { IsValid = true };
        }
        /// <summary>
        /// Check whether the ZK power supply voltage to be changed to a higher value is supported by the subordinate devices.
        /// </summary>
        protected async Task CheckPowerSupplyVoltageSettings()
        {
            // Without TcLogic nothing is checked.
            if (TcLogic != null)
            {
                //TMC8100 has already limit the power supply types, e.g. you can select only high voltage for 1x 115V, You will be not allowed to select Grid 2p pv etc.

                await TcLogic.UpdateModelWithPara(DrvTree, parameterBlockDrvPowerSupplyMain as IParameterBlock, WhichValue.SetValue);
                // The model is updated with the block's set values just above, then the stored
                // type, voltage and positive tolerance are checked.
                var messages = new List<DriveLogic.DMMessage>();

                if (!(DrvLogic as DriveLogic).CheckPowerSupplyMaxDclinkVoltageSuitable(DrvTree, MainVoltage, MainSupplyType, UTolerancePositive, ref messages))
                {
                    string message = string.Empty;
                    string remedy = string.Empty;
                    GetMessagesAndResetRemedyText(messages, ref message, ref remedy);

                    var sb = new StringBuilder(message);
                    sb.Append(Strings.The_power_supply_mains_voltage);

                    // After this warning the stored mains voltage is reset through DriveLogic, so
                    // the following editor refresh shows the reset value.
                    MessageBox.Show(Application.Current.MainWindow, sb.ToString(), Name, MessageBoxButton.OK, MessageBoxImage.Warning);
                    (DrvLogic as DriveLogic).ResetPowerSupplyMainVoltage(TcLogic, DrvTree);
                }
            }
        }

        #endregion Method

        #region ZK Get Paratemter

        /// <summary>
        /// This and the following accessors hold no state of their own; every read and write goes
        /// straight to the infeed parameter block.
        /// </summary>
        protected override MainSupplyType MainSupplyType
        {
            get
            {
                return parameterBlockDrvPowerSupplyMain.PowerSupplyType;
            }
            set
            {
                parameterBlockDrvPowerSupplyMain.PowerSupplyType = value;
            }
        }
        protected override double MainVoltage
        {
            get
            {
                return parameterBlockDrvPowerSupplyMain.MainVoltage;
            }
            set
            {
                parameterBlockDrvPowerSupplyMain.MainVoltage = value;
            }
        }
        protected override double UTolerancePositive
        {
            get
            {
                return parameterBlockDrvPowerSupplyMain.UTolerancePositive;
            }
            set
            {
                parameterBlockDrvPowerSupplyMain.UTolerancePositive = value;
            }
        }
        protected override double UToleranceNegative
        {
            get
            {
                return parameterBlockDrvPowerSupplyMain.UToleranceNegative;
            }
            set
            {
                parameterBlockDrvPowerSupplyMain.UToleranceNegative = value;
            }
        }
        protected override int UmainsPhaseErrDetection
        {
            get
            {
                return parameterBlockDrvPowerSupplyMain.UmainsPhaseErrDetection;
            }
            set
            {
                parameterBlockDrvPowerSupplyMain.UmainsPhaseErrDetection = value;
            }
        }
        /// <summary>
        /// Read-only; the allowed supply comes from the block's database model.
        /// </summary>
        protected override MainSupplyType AllowedMainsSupply
        {
            get
            {
                return parameterBlockDrvPowerSupplyMain.DatabaseModel.getAllowedMainsSupply();
            }
        }
        protected override MDDouble AllowedMinSupplyVoltage
        {
            get
            {
                // The minimum is looked up for the value of PowerSupplyType at each read, so it
                // follows supply type changes.
                var definedPowerSupplyType = PowerSupplyType;
                return parameterBlockDrvPowerSupplyMain.DatabaseModel.getAllowedMinSupplyVoltage(definedPowerSupplyType);
            }
        }
        protected override MDDouble AllowedMaxSupplyVoltage
        {
            get
            {
                // The maximum is looked up the same way, for the supply type current at each read.
                var definedPowerSupplyType = PowerSupplyType;
                return parameterBlockDrvPowerSupplyMain.DatabaseModel.getAllowedMaxSupplyVoltage(definedPowerSupplyType);
            }
        }

        /// <summary>
        /// The long filter time is visible for high voltage supply on AX5000 and AX8000.
        /// Also note that we must block setting of those parameters online, in case of AX5000/AX8000.
        /// </summary>
        public override bool IsLongFilterTimeVisible
        {
            get
            {
                // True only for a HighVoltage supply on a non-empty product revision that matches
                // the AX5xxx or AX8xxx pattern.
                return PowerSupplyType == MainSupplyType.HighVoltage && 
                    !string.IsNullOrEmpty(DrvData.ProductRevision) && 
                    (Regex.IsMatch(DrvData.ProductRevision, DriveLogic.AX5xxx) || Regex.IsMatch(DrvData.ProductRevision, DriveLogic.AX8xxx));
            }
        }

        #region Infeed Specific

        /// <summary>
        /// isLongFilterTimeActivated esthetic variable for the check box control
        /// </summary>
        private bool isLongFilterTimeActivated;

        /// <summary>
        /// Refresh the check box control itself from the parameter LongFilterForUmainsPhaseErrDetection.
        /// </summary>
        /// <returns></returns>
        private async Task RefeshIsLongFilterTimeActivated()
        {
            // A missing value reads as false, as does any value other than 1.
            var d = await GetSIValue("LongFilterForUmainsPhaseErrDetection");
            IsLongFilterTimeActivated = d.HasValue ? (int)d.Value == 1 : false;
        }

        /// <summary>
        /// The IsLongFilterTimeActivated esthetic bool variable for the check box control.
        /// </summary>
        public bool IsLongFilterTimeActivated 
        {
            get
            {
                return isLongFilterTimeActivated;
            }

            set
            {
                // Only the bound field is set here; the parameter is written by the command below.
                SetProperty(ref isLongFilterTimeActivated, value);
            }
        }

        /// <summary>
        /// Command bound to the check box control (isLongFilterTimeActivated); writes the flag to the parameter.
        /// </summary>
        private ICommand setIsLongFilterTimeActivatedCommand;
        public ICommand SetIsLongFilterTimeActivatedCommand
        {
            // Each execution runs SetIsLongFilterTimeActivated, which writes the check box state
            // to the drive.
            get { return setIsLongFilterTimeActivatedCommand ?? new RelayCommand(async p => await SetIsLongFilterTimeActivated()); }
        }

        /// <summary>
        /// set the isLongFilterTimeActivated explicitly into the SiValue and re-read the latter
        /// </summary>
        /// <returns></returns>
        private async Task SetIsLongFilterTimeActivated()
        {
            // Maps the check box state to the parameter value: 1 for checked, 0 for unchecked.
            int d = isLongFilterTimeActivated == true ? 1 : 0;
            // An equal value is not written again; with a null block the comparison is null != d,
            // which is true, and SetSIValue then returns early because the block is null.
            if (parameterBlockDrvPowerSupplyMain?.LongFilterForUmainsPhaseErrDetection != d)// no need to set the same value again to the drive
            {
                // Goes through SetSIValue, which validates the value with
                // TrySetDriveManagerParameter and stores it only if valid.
                await SetSIValue("LongFilterForUmainsPhaseErrDetection", d);
                // Re-reads the parameter so the check box shows the value that was actually
                // accepted.
                await RefeshIsLongFilterTimeActivated();
            }
        }
        #endregion

        #endregion
    }
}
