/*
 * Manages the motor page of a drive channel's basic settings. It builds one block view model per
 * channel block and refreshes them when the drive data or the power supply settings change. It
 * also runs the select, configure, scan and reset commands for the page. Select, Configure and
 * Scan all end in ValidateMotor, which runs suitability checks and asks the user to confirm, and
 * then in TrySetSelectedMotor, which writes the motor through DrvLogic, refreshes the affected
 * block and related pages, and shows follow-up warnings and process data suggestions. The field
 * currentBlockId is shared state: Select and Reset read it to choose the starting block, and a
 * successful selection or reset moves it. Init must run before the commands, because it fills the
 * block collection that the refresh, select and reset paths walk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveManagerLib;
using static CalreTra.TcDriveManagerLib.TwinCATLogic;
using CalreTra.TcDriveManagerUI.Culture;
using CalreTra.TcDriveManagerUI.Helper;
using CalreTra.TcDriveManagerUI.Views;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class MotorSettingViewModel : BasicSettingBaseViewModel
    {
        /// <summary>
        /// Chains to the parent-taking constructor with no parent view model.
        /// </summary>
        public MotorSettingViewModel()
            : this(null)
        {
        }

        /// <summary>
        /// Shows select, scan and reset by default. When a channel and TcLogic exist, Init replaces
        /// the scan and select visibility with what the drive reports. Reset visibility keeps the
        /// value set here.
        /// </summary>
        public MotorSettingViewModel(DMBaseViewModel parentVM)
            : base(parentVM)
        {
            this.Name = Culture.Strings.Motor;

            this.SelectVisibility = Visibility.Visible;
            this.IsSelectEnabled = true;

            this.ScanVisibility = Visibility.Visible;

            this.ResetVisibility = Visibility.Visible;
        }

        /// <summary>
        /// Ties command availability to the drive's capabilities and creates the block view models.
        /// Both steps need TcLogic and DrvChannel. Without them the page keeps the constructor
        /// defaults and an empty block collection, but it still subscribes to power settings
        /// changes.
        /// </summary>
        public override void Init(DriveLogic driveLogic, IDriveTree driveTree)
        {
            base.Init(driveLogic, driveTree);

            if (TcLogic != null && DrvChannel != null)
            {
                this.ScanVisibility = driveLogic.IsScanMotorSupported(DrvData) ? Visibility.Visible : Visibility.Collapsed;
                this.SelectVisibility = driveLogic.IsSelectMotorSupported(DrvData) ? Visibility.Visible : Visibility.Collapsed;
                // The configure command is enabled and shown only when the drive reports support
                // for the configure-only motor path, so enabled and visible always change
                // together.
                this.IsConfigueEnabled = driveLogic.IsOnlyConfigureMotorSupported(DrvData);
                this.ConfigueVisibility = this.IsConfigueEnabled ? Visibility.Visible : Visibility.Collapsed;

                this.InitMotorSetttingBlockVMCol();
            }

            // Subscribes after the block collection exists, because the handler refreshes that
            // collection.
            driveLogic.PowerSettingsChanged += driveLogic_PowerSettingsChanged;
        }

        /// <summary>
        /// Disposes the child block view models after the base class, and only on explicit disposal
        /// (disposing true).
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                foreach (var p in this.SubBasicSettingVMCol)
                {
                    p.Dispose();
                }
            }
        }

        /// <summary>
        /// Creates one block view model per channel block, in the channel's block order. Each
        /// starts collapsed and active and is initialised with this page's logic and tree. If the
        /// channel has no blocks, the collection stays empty, and the refresh, select and reset
        /// paths then find nothing to act on.
        /// </summary>
        private void InitMotorSetttingBlockVMCol()
        {
            if (DrvChannel.Block != null && DrvChannel.Block.Count > 0)
            {
                foreach (var p in DrvChannel.Block)
                {
                    var motorSetupBlockVM = new MotorSetttingBlockViewModel(p, this) {Visibility = Visibility.Collapsed,IsActive = true};
                    motorSetupBlockVM.Init(DrvLogic, DrvTree);
                    SubBasicSettingVMCol.Add(motorSetupBlockVM);
                }
            }
        }

        /// <summary>
        /// Pushes the current effective main voltage into each block before refreshing it, then
        /// rolls up the blocks' state: the page has details, and reset or scan is enabled, when at
        /// least one block does. Example: blocks with IsResetEnabled false and true give a page
        /// IsResetEnabled of true. The details panel is collapsed when no block has details, but
        /// this method does not reopen it when one does.
        /// </summary>
        private async Task RefreshMotorSetttingBlockVMCol()
        {
            if (this.SubBasicSettingVMCol != null && this.SubBasicSettingVMCol.Count > 0)
            {
                // The typed foreach casts every entry to MotorSetttingBlockViewModel, which holds
                // because InitMotorSetttingBlockVMCol only adds that type.
                foreach (MotorSetttingBlockViewModel motorblockVM in this.SubBasicSettingVMCol)
                {
                    // The voltage is read from DrvLogic for each block, so each refresh uses the
                    // value current at that moment.
                    motorblockVM.Umain = DrvLogic.GetEffectiveUmainForMotorControl(this.DrvChannel);
                    await motorblockVM.RefreshView(TcDMRefreshMode.Normal);
                }
                this.HasDetails = this.SubBasicSettingVMCol.FirstOrDefault(m => m.HasDetails) != null;
                if (!this.HasDetails)
                {
                    this.DetailsVisibility = Visibility.Collapsed;
                }
                this.IsResetEnabled = this.SubBasicSettingVMCol.FirstOrDefault(m => m.IsResetEnabled) != null;
                this.IsScanEnabled = this.SubBasicSettingVMCol.FirstOrDefault(m => m.IsScanEnabled) != null;
            }
        }

        #region Override BasicSettingBaseViewModel methods

        /// <summary>
        /// Returns true only when the base refresh and the block refresh finish. A skipped refresh
        /// (CanIgnoreRefreshView, or no DrvLogic) and any exception both return false. Exceptions
        /// are swallowed here, so callers such as DriveDataContentChanged never receive them.
        /// </summary>
        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            try
            {
                if (CanIgnoreRefreshView() || DrvLogic == null)
                    return false;

                await base.RefreshView(eRequestMode);
                // Without a channel there are no blocks to refresh, but the base refresh alone
                // still counts as success.
                if (DrvChannel != null)
                {
                    await RefreshMotorSetttingBlockVMCol();
                }

                return true;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Lets the base page handle the compatible-type change first, then forwards the same state
        /// to each block.
        /// </summary>
        public override void ChangeToCompatibleType(ChangeToCompatibleTypeState state)
        {
            base.ChangeToCompatibleType(state);

            if (SubBasicSettingVMCol != null && SubBasicSettingVMCol.Count > 0)
            {
                foreach (var p in this.SubBasicSettingVMCol)
                {
                    (p as MotorSetttingBlockViewModel).ChangeToCompatibleType(state);
                }
            }
        }

        /// <summary>
        /// Reacts only to the online flag, because Scan requires an online drive. Other status
        /// properties are ignored, and the method completes synchronously.
        /// </summary>
        public override async Task OnDMDriveStatusChanged(TcDMDriveStatus tcDMDriveStatus, string statusProp)
        {
            if (statusProp == nameof(tcDMDriveStatus.IsDriveOnline))
            {
                IsScanEnabled = (DrvData != null &&  DrvData.Status.IsDriveOnline);
            }
            await DMUtil.CompletedTask;
        }

        #endregion

        /// <summary>
        /// Runs the handling through DispatchIfNecessary so that the block refresh, which changes
        /// bound properties, runs on the dispatcher when the event arrives on another thread.
        /// </summary>
        private void driveLogic_PowerSettingsChanged(object sender, EventArgs e)
        {
            DispatchIfNecessary(
                async () =>
                {
                    await reactdispath(sender);
                });
        }

        /// <summary>
        /// Refreshes the blocks in only two cases: the changing drive tree's root is this tree's
        /// power supply drive, or the root is this drive itself and the drive needs DC link
        /// settings. In either case the effective main voltage read during the refresh may have
        /// changed. Senders that are not IDriveTree are ignored.
        /// </summary>
        private async Task reactdispath(object sender)
        {
            if (DrvLogic == null)
                return;

            if (CanIgnoreRefreshView())
                return;

            if (sender is IDriveTree)
            {
                var root = IDriveTreeHelper.GetRootDMDrive((IDriveTree)sender);
                if (root == DrvLogic.GetPowerSupplyDrive(DrvTree) || (this.DrvData.NeedDCLinkSettings && DrvData == root))
                {
                    await RefreshMotorSetttingBlockVMCol();
                }
            }
        }

        #region properties

        /// <summary>
        /// Id of the motor parameter set block that Select opens on and that Reset offers first.
        /// TrySetSelectedMotor writes this field directly, so no change notification is raised
        /// there. Reset sets it through the property.
        /// </summary>
        private int currentBlockId;
        public int CurrentBlockId
        {
            get
            {
                return currentBlockId;
            }

            set
            {
                SetProperty(ref currentBlockId, value);
            }
        }

        /// <summary>
        /// Declared async void, so the caller cannot await it. RefreshView catches its own
        /// exceptions. The method only reacts when the sender is this page's drive tree.
        /// </summary>
        public override async void DriveDataContentChanged(object sender)
        {
            if (sender == DrvTree)
            {
                await RefreshView();
            }
        }
        #endregion

        #region Functions

        /// <summary>
        /// Matches blocks by Id, not by position. Returns null when no block has that Id, which
        /// includes the case of an empty collection.
        /// </summary>
        private MotorSetttingBlockViewModel LookupMotorSetttingBlockVM(int nBlockId)
        {
            var vm = SubBasicSettingVMCol.FirstOrDefault(m => ((MotorSetttingBlockViewModel)m).Id == nBlockId);
            return vm != null ? (MotorSetttingBlockViewModel)vm : null;
        }

        /// <summary>
        /// Acts only on drives whose ProductRevision matches the ELJP74xx pattern; other drives do
        /// nothing. The user is warned and asked to continue unless the drive is online in OP phase
        /// and this channel's axis state is not 7. On continue, the normal Select dialog runs. An
        /// offline drive always gets the prompt.
        /// </summary>
        protected override async Task Configure()
        {
            try
            {
                if (Regex.IsMatch(DrvData.ProductRevision, DriveLogic.ELJP74xx))
                {
                    bool blCanUse = true;
                    bool skipInfo = false;
                    if (DrvData.Status.IsDriveOnline)
                    {

                        var state = DrvData.Status.EtherCATState;
                        // Each parenthesised term is true when the channel Id does not match, so
                        // only this channel's axis state counts. Example: ChnId 1, AxisStateChnA
                        // 7, AxisStateChnB 3, phase OP gives true and true, so the prompt is
                        // skipped. With ChnId 0 and AxisStateChnA 7, the first term is false and
                        // the prompt appears.
                        skipInfo = state.Phase == EcAdsDef.EC_DEVICE_STATE_OP &&
                            ((DrvData.Status.AxisStateChnA != 7 || DrvChannel.ChnId != 0) && (DrvData.Status.AxisStateChnB != 7 || DrvChannel.ChnId != 1));
                    }
                    if (!skipInfo)
                    {
                        StringBuilder info = new System.Text.StringBuilder();
                        info.AppendLine(Strings.If_you_want_to_use_online_eval);
                        info.AppendLine(Strings.You_can_try_to_switch_the_phas);
                        info.AppendLine(Strings.And_be_sure_that_the_control_o);
                        info.AppendLine(Strings.Continue_without_online_evalua);
                        // Answering No stops here without opening the selection dialog.
                        blCanUse = MessageBoxResult.Yes == MessageBox.Show(Application.Current.MainWindow, info.ToString(), Name, MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
                    }
                    if (blCanUse)
                        await this.Select();
                }
            }
            catch (Exception ex)
            {
                // Any failure in the prompt or in Select is shown in full to the user instead of
                // propagating.
                MessageBox.Show(Application.Current.MainWindow, ex.ToString());
            }
        }

        /// <summary>
        /// Opens the motor selection dialog, prefilled with the current block's motor and its
        /// parameter set Id. Depending on the drive, it also supplies control mode choices. After a
        /// confirmed choice, it validates and applies the motor. Cancelling or closing the window
        /// changes nothing.
        /// </summary>
        protected override async Task Select()
        {
            try
            {
                DMMotorType oldMotorType = null;
                MotorSetttingBlockViewModel MotorSetttingBlockVMOld = LookupMotorSetttingBlockVM(this.currentBlockId);
                if (MotorSetttingBlockVMOld != null && MotorSetttingBlockVMOld.SelectedMotor != null)
                {
                    oldMotorType = MotorSetttingBlockVMOld.SelectedMotor.DMMotor;
                }

                bool isThirdPartySupported = TcLogic.IsThirdPartyMotorSupported(DrvTree);
                DrvLogic?.GetDuplicatOrderCodes(DriveLogic.DataBaseType.MotorDataBase);
                var vm = new SelectMotorExViewModel(DrvLogic, TcLogic, DrvChannel, oldMotorType, this.currentBlockId)
                {
                    IsThirdPartySupported = isThirdPartySupported,
                    IsThirdPartyEnabled = isThirdPartySupported,
                    IsFanApplied = TcLogic.IsFanApplied(DrvChannel, null)
                };

                // A revision matching EL7062 gets only the configured stepper control mode.
                // Helpers other than EL74xx and EL70xx get parameter set choices plus asynchronous
                // and synchronous control modes, all read as set values. The remaining EL74xx and
                // EL70xx drives get neither.
                if (Regex.IsMatch(DrvData.ProductRevision, DriveLogic.EL7062))
                {
                    vm.SelectedStepperControlMode = await TcLogic.GetConfiguredStepperControlMode(DrvTree, WhichValue.SetValue);
                }
                else if (!(TcLogic.TcDriveHelper is EL74xxTcHelper) && !(TcLogic.TcDriveHelper is EL70xxTcHelper))
                {
                    var AvailableAsyncControlModes = TcLogic.GetAvailableAsynchronControlModes(DrvTree, this.currentBlockId);
                    var asynMode = await TcLogic.GetConfiguredAsynchronDaldaRelMode(DrvTree, this.currentBlockId, WhichValue.SetValue);
                    var AvailableSyncControlModes = TcLogic.GetAvailableSynchronControlModes(DrvTree);
                    var syncMode = await TcLogic.GetConfiguredSynchronDaldaRelMode(DrvTree, WhichValue.SetValue);

                    // Null when no parameter set choice is offered; see GetAvailableParasets.
                    vm.AvailableParametersets = GetAvailableParasets();
                    vm.AvailableAsyncControlModes = AvailableAsyncControlModes;
                    vm.SelectedAsyncControlMode = asynMode;
                    vm.AvailableSyncControlModes = AvailableSyncControlModes;
                    vm.SelectedSyncControlMode = syncMode;
                }

                vm.Init();
                var selectWindow = new Window();
                var selectView = new SelectMotorExView()
                {
                    DataContext = vm
                };
                selectWindow.Content = selectView;
                selectWindow.Title = Strings.Select_a_motor;
                selectWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                selectWindow.Owner = Application.Current.MainWindow;
                vm.SelfAsDialog = selectWindow;

                // ShowDialog blocks until the window closes. A null or false DialogResult is
                // treated as cancel.
                selectWindow.ShowDialog();
                if (selectWindow.DialogResult != null)
                {
                    if ((bool)selectWindow.DialogResult)
                    {
                        DMMotorType dmMotorType = vm.SelectedDMMotor;
                        // Validated as a manual selection: the wording is non-scan, and
                        // confirmation is asked only when a check produces a warning.
                        if (dmMotorType != null && ValidateMotor(dmMotorType, false))
                        {
                            // A manual selection carries no feedback type and no serial number.
                            await TrySetSelectedMotor(dmMotorType, null, null);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(Application.Current.MainWindow, ex.ToString());
            }
        }

        /// <summary>
        /// Offers parameter sets 0 up to one past the last block in the leading run of configured
        /// blocks. Trace with four blocks, Ids 0..3, where blocks 0 and 1 have motors: the loop
        /// stops at block 2, the max is 1, and since 2 &lt; 4 the result is [0,1,2]. With blocks
        /// 0..3 all configured, the max is 3, 4 &lt; 4 fails, and the result is null. With one
        /// block or fewer, the result is also null.
        /// </summary>
        private List<int> GetAvailableParasets()
        {
            List<int> result = null;

            int maxConfiguredBlockId = 0;
            if (this.SubBasicSettingVMCol.Count > 1)
            {
                foreach (MotorSetttingBlockViewModel p in this.SubBasicSettingVMCol)
                {
                    // Stops at the first block without a motor or with page info, so a configured
                    // block after a gap does not raise the maximum. When block 0 is empty, the
                    // maximum stays 0 and the result is [0,1].
                    if (p.SelectedMotor == null || p.HasPageInfo)
                        break;
                    maxConfiguredBlockId = p.Id;
                }


                if (maxConfiguredBlockId + 1 < this.SubBasicSettingVMCol.Count)
                {
                    result = new List<int>();
                    for (int i = 0; i <= maxConfiguredBlockId + 1; i++)
                    {
                        result.Add(i);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns false silently when the motor has no database entry. For synchronous AC motors,
        /// an unsupported linear actuator and an unsuitable DC link voltage each reject the motor
        /// after a message. Scanned motors always need a Yes, with any DC link warning appended.
        /// Manual ones need a Yes only when such a warning exists. A failing current check can
        /// still be accepted by the user.
        /// </summary>
        private bool ValidateMotor(DMMotorType dmMotorType, bool isScanned)
        {
            bool blCanUse = dmMotorType.DatabaseType != null;

            if (blCanUse)
            {
                string warningMessage = string.Empty;
                if (dmMotorType.SynchronAcMotorDatabase != null)
                {
                    // A hard rejection: unlike the current check below, the user cannot override
                    // it.
                    if (dmMotorType.SynchronAcMotorDatabase.ConstructType == ConstrTypeType.SyncLinActuator && !TcLogic.IsElectricCylinderAAxxSupported(DrvTree))
                    {
                        StringBuilder notSupportedInfo = new StringBuilder();
                        if (isScanned)
                        {
                            notSupportedInfo.AppendFormat("{0} is found, but not supported for this drive '{1}':", dmMotorType.DatabaseType.OrderCode, DrvData.Name);
                        }
                        else
                        {
                            notSupportedInfo.AppendFormat("{0} is not supported for this drive '{1}':", dmMotorType.DatabaseType.OrderCode, DrvData.Name);
                        }
                        MessageBox.Show(Application.Current.MainWindow, notSupportedInfo.ToString(), Name, MessageBoxButton.OK, MessageBoxImage.Hand);
                        return false;
                    }

                    // Fills a missing order code on the synchronous motor data from the database
                    // entry. This changes the passed motor object, which is the object that is
                    // later applied.
                    if (string.IsNullOrEmpty(dmMotorType.SynchronAcMotorDatabase.OrderCode))
                    {
                        dmMotorType.SynchronAcMotorDatabase.OrderCode = dmMotorType.DatabaseType.OrderCode;
                    }

                    // The DC link limit comes from the power supply feeding this channel. A
                    // warning from this check is kept for the confirmation prompt below.
                    VerifyResult verifyResult = DriveLogic.CheckIfMotorMaxDcLinkgVoltageSuitable(dmMotorType.SynchronAcMotorDatabase, DrvData.DataBaseModel,
                        DrvLogic.GetMaxDclinkVoltageBasedonPowerSupply(DrvChannel), TcLogic.CurrentCulture);
                    blCanUse = verifyResult.IsValid;
                    warningMessage = verifyResult.WarningMessage;
                    if (!blCanUse)
                    {
                        StringBuilder notSuitableInfo = new StringBuilder();
                        if (isScanned)
                        {
                            notSuitableInfo.AppendFormat(Strings._0_is_found_but_not_suitable_fo, dmMotorType.DatabaseType.OrderCode, DrvData.Name);
                        }
                        else
                        {
                            notSuitableInfo.AppendFormat(Strings._0_is_not_suitable_for_this_dri, dmMotorType.DatabaseType.OrderCode, DrvData.Name);
                        }
                        notSuitableInfo.AppendLine(verifyResult.ErrMessage);
                        MessageBox.Show(Application.Current.MainWindow, notSuitableInfo.ToString(), Name, MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                }

                if (blCanUse)
                {
                    if (isScanned)
                    {
                        StringBuilder info = new StringBuilder();
                        info.AppendLine(string.Format(Strings._0_is_found_Do_you_want_to_conf, dmMotorType.DatabaseType.OrderCode));
                        if (!string.IsNullOrEmpty(warningMessage))
                        {
                            info.AppendLine(warningMessage);
                        }
                        blCanUse = MessageBoxResult.Yes == MessageBox.Show(Application.Current.MainWindow, info.ToString(), Name, MessageBoxButton.YesNo);
                    }
                    else if (!string.IsNullOrEmpty(warningMessage))
                    {
                        blCanUse = MessageBoxResult.Yes == MessageBox.Show(Application.Current.MainWindow, warningMessage, Name, MessageBoxButton.YesNo);
                    }
                }
            }

            // The current check runs only when every earlier step has passed. Voltage and main
            // supply start at 0 and NONE before GetPowerSupplySettings fills them from the drive
            // tree.
            if (blCanUse)
            {
                double voltage = 0;
                MainSupplyType mainSupply = MainSupplyType.NONE;

                DrvLogic.GetPowerSupplySettings(DrvTree, ref voltage, ref mainSupply, false);

                string errMsg = string.Empty;

                blCanUse = TcLogic.CheckIfMotorCurrentSuitableForDevice(DrvChannel, dmMotorType, mainSupply,
                    new Privalix.TcDriveCommon.Unit.MDDouble(voltage, new Privalix.TcDriveCommon.Unit.VoltageUnit()), TcLogic.CurrentCulture, ref errMsg);
                if (!blCanUse)
                {
                    // A current mismatch only warns: answering Yes keeps the motor usable despite
                    // errMsg.
                    errMsg = errMsg + "\r\n" + Strings.Continue_1;
                    blCanUse = MessageBoxResult.Yes == MessageBox.Show(Application.Current.MainWindow, errMsg, Name, MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
                }
            }
            return blCanUse;

        }

        /// <summary>
        /// Writes the motor into the parameter set named by CurrentConfigParasetId. A nonzero
        /// SelectMotor result skips all follow-up work. On success the method: shows the reporter
        /// messages, moves currentBlockId, refreshes that block, updates the DC link voltage of the
        /// power supply and its followers, runs the axis main helper, refreshes dependent pages,
        /// and shows warnings and process data suggestions. The finally block restores the caller's
        /// cursor in every case.
        /// </summary>
        private async Task TrySetSelectedMotor(DMMotorType dmMotorType, DMFeedbackType dmFeedbackType, string feedbackSN)
        {
            var _previousCursor = Mouse.OverrideCursor;
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                // Clears the popup messages first, so GetReporterPopupMessages afterwards returns
                // only what this selection reported.
                DrvLogic.ClearReporterPopupMessages();

                if (DrvLogic.SelectMotor(TcLogic, DrvChannel, dmMotorType.CurrentConfigParasetId, dmMotorType, dmFeedbackType, feedbackSN, false, true) == 0)
                {
                    string callInfo = DrvLogic.GetReporterPopupMessages();
                    if (!string.IsNullOrEmpty(callInfo))
                    {
                        MessageBox.Show(Application.Current.MainWindow, callInfo, Name, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }

                    // Written to the field directly, so CurrentBlockId raises no change
                    // notification here.
                    currentBlockId = dmMotorType.CurrentConfigParasetId;

                    //update current block's motor type
                    MotorSetttingBlockViewModel MotorSetttingBlockVM = LookupMotorSetttingBlockVM(currentBlockId);
                    if (MotorSetttingBlockVM != null)
                    {
                        // Replaces the block's selected motor before the refresh, so that the
                        // refresh works from the new motor.
                        MotorSetttingBlockVM.SelectedMotor = new MotorViewModel(dmMotorType);
                        await MotorSetttingBlockVM.RefreshView(TcDMRefreshMode.Normal);
                    }

					// Shows a wait cursor only around the DC link update. It is then cleared for
					// the axis main helper, which shows a result output.
					Mouse.OverrideCursor = Cursors.Wait;
					DrvLogic.SetPowerSupplyAndAllFollowersMaxDclinkVoltage(DrvTree, false, false);
					Mouse.OverrideCursor = null;

					AxisMainBuilderHelper.ShowAxisMainResultOutputAndConfigAxisMain(
                        TcLogic, DrvChannel, currentBlockId, AxisMainBuilderCause.Motor_Select, "motor selection");

                    // Returns to a wait cursor for the remaining page refreshes and checks. The
                    // finally block restores the original cursor.
                    Mouse.OverrideCursor = Cursors.Wait;

                    // Only a selection into parameter set 0, made from inside
                    // BasicSettingsViewModel, refreshes the load and second feedback pages. The
                    // load page's details are also made visible when it has any.
                    if (ParentVM is BasicSettingsViewModel basicSettings && currentBlockId == 0)
                    {
                        //load setting
                        var loadSettingVM = basicSettings.BasicSettingPageViewModels.FirstOrDefault(page => page is LoadSettingViewModel);
                        if (loadSettingVM != null && loadSettingVM.HasDetails)
                        {
                            loadSettingVM.DetailsVisibility = Visibility.Visible;
                            await loadSettingVM.RefreshView(TcDMRefreshMode.Normal);
                        }

                    //reset feedback2
                    var feedback2SettingVM = basicSettings.BasicSettingPageViewModels.FirstOrDefault(page => page is Feedback2SettingViewModel);
                        if (feedback2SettingVM != null && feedback2SettingVM.HasDetails)
                        {
                            await feedback2SettingVM.RefreshView(TcDMRefreshMode.Normal);
                        }
                    }

                    // Each follow-up warning is shown only when its text is non-empty.
                    string warn = DrvLogic.GetWarningAfterMotorConfigured(DrvChannel, dmMotorType);
                    if (!string.IsNullOrEmpty(warn))
                    {
                        MessageBox.Show(Application.Current.MainWindow, warn, Name, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }

                    string warnOverCurrentInfo = DrvLogic.GetConfiguredChannelCurrentWarningInfo(TcLogic, DrvData);
                    if (!string.IsNullOrEmpty(warnOverCurrentInfo))
                    {
                        // Appends a pointer to the device basic settings to the over-current text.
                        warnOverCurrentInfo = warnOverCurrentInfo + "\r\n" + Strings.Please_go_to_device_Basic_sett;
                        MessageBox.Show(Application.Current.MainWindow, warnOverCurrentInfo, Name, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }

                    // Shows only the suggestions that have a message. Answering Yes passes the
                    // whole list, including suggestions without a message, to
                    // SetProcessDataSetting at once.
                    List<ModifyPdoSuggestion> suggestions = TcLogic.SuggestProcessDataSettingForMotor(DrvTree, currentBlockId, dmMotorType);
                    if (suggestions != null && suggestions.Count > 0)
                    {
                        StringBuilder suggesInfo = new StringBuilder();
                        foreach (var p in suggestions)
                        {
                            if (!string.IsNullOrEmpty(p.Message))
                            {
                                suggesInfo.AppendLine(p.Message);
                            }
                        }
                        // When no suggestion has a message, no prompt appears and nothing is
                        // changed.
                        if (suggesInfo.Length > 0)
                        {
                            if (MessageBoxResult.Yes == MessageBox.Show(Application.Current.MainWindow, suggesInfo.ToString(), Name, MessageBoxButton.YesNo, MessageBoxImage.Question))
                            {
                                TcLogic.SetProcessDataSetting(DrvTree, suggestions);
                            }
                        }
                    }
                }
            }
            finally
            {
                Mouse.OverrideCursor = _previousCursor;
            }
        }

        /// <summary>
        /// Collects every block that has a motor, keyed by its block view model and labelled with
        /// the motor name. The current block is added first so that it becomes the preselected
        /// entry. After confirmation, the method resets the chosen block, updates the DC link
        /// voltages, and runs the axis main helper. It then moves CurrentBlockId to the first block
        /// that still has a motor, or to 0.
        /// </summary>
        protected override async Task Reset()
        {
            Cursor _previousCursor = Mouse.OverrideCursor;
            try
            {
                if (DrvLogic != null)
                {
                    Dictionary<MotorSetttingBlockViewModel, string> blockWithMotorName = new Dictionary<MotorSetttingBlockViewModel, string>();

                    //try reset current block first
                    MotorSetttingBlockViewModel MotorSetttingBlockVMOld = LookupMotorSetttingBlockVM(currentBlockId);
                    if (MotorSetttingBlockVMOld != null && MotorSetttingBlockVMOld.SelectedMotor != null)
                    {
                        // Label example: a motor "M1" in block 2 gives "M1 @ Paraset 2 ", while
                        // block 0 gives just "M1".
                        string text = currentBlockId > 0 ? string.Format(" @ Paraset {0} ", currentBlockId) : string.Empty;
                        blockWithMotorName.Add(MotorSetttingBlockVMOld, string.Format("{0}{1}", MotorSetttingBlockVMOld.SelectedMotor.Name, text));
                    }

                    //try reset other blocks have been configured except current block
                    foreach (var p in this.SubBasicSettingVMCol)
                    {
                        // Leaves out the block already added above; adding it again would throw on
                        // the duplicate key.
                        if (p != MotorSetttingBlockVMOld && p != null
                            && ((MotorSetttingBlockViewModel)p).SelectedMotor != null)
                        {
                            string paraset = ((MotorSetttingBlockViewModel)p).Id > 0 ? string.Format(" @ Paraset {0} ", ((MotorSetttingBlockViewModel)p).Id) : string.Empty;
                            blockWithMotorName.Add((MotorSetttingBlockViewModel)p, string.Format("{0}{1}", ((MotorSetttingBlockViewModel)p).SelectedMotor.Name, paraset));
                        }
                    }

                    // With no configured block, no dialog appears and nothing is reset.
                    int motorConfigsCounter = blockWithMotorName.Count;
                    if (motorConfigsCounter > 0)
                    {
                        StringBuilder info = new StringBuilder();
                        if (motorConfigsCounter == 1)
                            info.AppendLine(string.Format(Strings.Do_you_really_want_to_reset_mo, blockWithMotorName.Values.First()));
                        else
                            info.AppendLine(string.Format(Strings.Do_you_really_want_to_reset_th_1));
                        if (DrvData != null)
                        {
                            // Adds drive-family-specific text about what else the reset removes,
                            // chosen by matching ProductRevision.
                            if (Regex.IsMatch(DrvData.ProductRevision, DriveLogic.AX8xxx)
                                || Regex.IsMatch(DrvData.ProductRevision, DriveLogic.AMP8xxx)
                                || Regex.IsMatch(DrvData.ProductRevision, DriveLogic.MD8xxx))
                            {
                                info.AppendLine(string.Format(Strings.The_motor_slot_configruation_w));
                            }
                            else if (DrvData != null && Regex.IsMatch(DrvData.ProductRevision, DriveLogic.AX5xxx))
                            {
                                info.AppendLine(string.Format(Strings.ALL_the_motor_data_will_be_rem));
                            }
                        }

                        DMSimpleSelectionWindow window = new DMSimpleSelectionWindow();
                        window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        window.Title = Strings.Reset_motor;
                        window.lblDescription.Text = info.ToString();
                        // With a single entry, the combo box is hidden, and that entry is the
                        // preselected value.
                        window.cmbSeletions.Visibility = motorConfigsCounter == 1 ? Visibility.Collapsed : Visibility.Visible;
                        window.cmbSeletions.ItemsSource = blockWithMotorName;
                        window.cmbSeletions.SelectedValuePath = "Key";
                        window.cmbSeletions.DisplayMemberPath = "Value";
                        // Preselects the first key. When the current block has a motor, that key
                        // was the first one added.
                        window.cmbSeletions.SelectedValue = blockWithMotorName.Keys.First();
                        window.Owner = Application.Current.MainWindow;
                        window.ShowDialog();

                        if (window.DialogResult != null && (bool)window.DialogResult)
                        {
                            var selectedBlockVM= ((MotorSetttingBlockViewModel)window.cmbSeletions.SelectedValue);
                            if (selectedBlockVM != null)
                            {
                                Mouse.OverrideCursor = Cursors.Wait;

                                // As with SelectMotor, 0 means success. A failed reset leaves
                                // CurrentBlockId and the DC link settings untouched.
                                if (DrvLogic.ResetMotor(TcLogic, DrvChannel, selectedBlockVM.Id, true, true) == 0)
                                {
								    DrvLogic.SetPowerSupplyAndAllFollowersMaxDclinkVoltage(DrvTree, false, false);
								    // Restores the caller's cursor before the axis main helper
								    // shows its output.
								    Mouse.OverrideCursor = _previousCursor;

                                    AxisMainBuilderHelper.ShowAxisMainResultOutputAndConfigAxisMain(
                                        TcLogic, DrvChannel, selectedBlockVM.Id, AxisMainBuilderCause.Motor_Reset, "motor settings");
                                    // Picks the first block in collection order whose
                                    // SelectedMotor is set; when there is none, the result is 0.
                                    var setComplete = this.SubBasicSettingVMCol.FirstOrDefault(m => ((MotorSetttingBlockViewModel)m).SelectedMotor != null);
                                    this.CurrentBlockId = setComplete != null ? ((MotorSetttingBlockViewModel)setComplete).Id : 0;
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                Mouse.OverrideCursor = _previousCursor;
            }
            // All work above is synchronous; this await only satisfies the async signature.
            await DMUtil.CompletedTask;
        }

        /// <summary>
        /// Runs only when TcLogic exists and the drive is online. If CheckAndPreparePhaseForScan
        /// fails, the scan is abandoned. The method detects feedbacks connected for commutation. If
        /// none are found on an AX8000 helper in PREOP phase, with an FPGA scan configuration and
        /// remaining combinations, the AX8yxx scan view model takes over. Otherwise the result,
        /// even an empty one, goes to ConfirmConnenctedFeedbacks.
        /// </summary>
        protected override async Task Scan()
        {
            Cursor _previousCursor = Mouse.OverrideCursor;
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                if (TcLogic != null && DrvData.Status.IsDriveOnline)
                {
                    if (!await CheckAndPreparePhaseForScan())
                    {
                        return;
                    }
                   
                    List<ConnectedFeedback> connectedFbs = await TcLogic.DetectConnectedFeedbackAtChn(this.DrvChannel, FeedbackTypeFeedbackUse.Commutation, null);

                    bool isAX8yxxScanMotorSpecial = false;
                    // The AX8000 special path is reached only when detection returns null or
                    // nothing.
                    if (connectedFbs == null || connectedFbs.Count == 0)
                    {
                        if (TcLogic.TcDriveHelper is AX8000TcHelper)
                        {
							//Check if we can not find a connected motor (connectedFbs is empty), 
							//the drive probably is a AX8xxx drive, and this drive has two motors connected both Pin 20. 
							if (DrvData.Status.EtherCATState.Phase == EcAdsDef.EC_DEVICE_STATE_PREOP)
                            {
                                var axTcHelper = (AX8000TcHelper)TcLogic.TcDriveHelper;
                                List<ParaData> offlineParameters = TcLogic.GetOfflineParameterlist();
                                AX8000TcHelper.FPGAScanEncConfig fpgaConfigDone = await axTcHelper.GetCurrentFPGAScanEncConfig(offlineParameters);
                                if (fpgaConfigDone != null)
                                {
                                    var combinations = axTcHelper.GetNextFPGAScanEncCombinations(this.DrvChannel, FeedbackTypeFeedbackUse.Commutation);
                                    if (combinations != null && combinations.Count > 0)
                                    {
                                        isAX8yxxScanMotorSpecial = true;

                                        // AX8yxxScanMotorIsRunning is set before Init is awaited,
                                        // so a bound view sees the scan as running while Init
                                        // works.
                                        this.AX8yxxScanMotorVM = new AX8yxxScanMotorViewModel(this);
                                        this.AX8yxxScanMotorIsRunning = true;
                                        await this.AX8yxxScanMotorVM.Init(fpgaConfigDone, combinations);
                                    }
                                }
                            }
                        }
                    }

                    // When the special path has started, this method does not confirm anything
                    // itself. Otherwise a null or empty list still reaches
                    // ConfirmConnenctedFeedbacks, which then shows the no-motor message.
                    if (!isAX8yxxScanMotorSpecial)
                    {
                        await ConfirmConnenctedFeedbacks(connectedFbs);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(Application.Current.MainWindow, ex.ToString());
            }
            finally
            {
                Mouse.OverrideCursor = _previousCursor;
            }
        }

        /// <summary>
        /// Chooses one feedback. A single entry is used directly. Among several, a ZNF interface
        /// wins. Otherwise the entries with motor database data count: one is used, and several are
        /// offered for the user to choose. When none carry such data, the interfaces are listed and
        /// nothing is applied. The chosen feedback becomes a motor type, is validated as scanned,
        /// and is applied. Exceptions go to WriteReport rather than to a message box.
        /// </summary>
        internal async Task ConfirmConnenctedFeedbacks(List<ConnectedFeedback> connectedFbs)
        { 
            try
            {
                if (connectedFbs != null && connectedFbs.Count > 0)
                {
                    ConnectedFeedback detectedConnectedFb = null;
                    if (connectedFbs.Count == 1)
                    {
                        detectedConnectedFb = connectedFbs[0];
                    }
                    else
                    {
                        // Example: of three feedbacks, one with ZNF is chosen without asking, even
                        // if the others carry motor data.
                        var znf = connectedFbs.FirstOrDefault(cf => cf.AbsPositionInterface == AbsolutePositionInterfaceType.ZNF);
                        if (znf != null)
                            detectedConnectedFb = znf;
                        else
                        {
                            var donwloadedInfo = connectedFbs.Where(cf => cf.DMMotorType != null && cf.DMMotorType.DatabaseType != null);
                            if (donwloadedInfo != null && donwloadedInfo.Count() > 0)
                            {
                                if (donwloadedInfo.Count() == 1)
                                {
                                    detectedConnectedFb = donwloadedInfo.First();
                                }
                                else
                                {
                                    //select one
                                    Dictionary<ConnectedFeedback, string> connectedFbsInfo1 = new Dictionary<ConnectedFeedback, string>();
                                    foreach (var p in donwloadedInfo)
                                    {
                                        connectedFbsInfo1.Add(p, p.ToString());
                                    }

                                    DMSimpleSelectionWindow window = new DMSimpleSelectionWindow();
                                    window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                                    window.Title = Strings.Scan_motor;
                                    window.lblDescription.Text = Strings.Choose_a_feedback_connected_wi;
                                    window.cmbSeletions.ItemsSource = connectedFbsInfo1;
                                    window.cmbSeletions.SelectedValuePath = "Key";
                                    window.cmbSeletions.DisplayMemberPath = "Value";
                                    window.cmbSeletions.SelectedValue = donwloadedInfo.First();
                                    window.Owner = Application.Current.MainWindow;

                                    // Clears the wait cursor while the user chooses, then sets it
                                    // again. Scan's finally block restores the original cursor.
                                    Mouse.OverrideCursor = null;
                                    window.ShowDialog();
                                    Mouse.OverrideCursor = Cursors.Wait;

                                    if (window.DialogResult != null && (bool)window.DialogResult)
                                    {
                                        // Cancelling leaves detectedConnectedFb null, so nothing
                                        // is applied.
                                        detectedConnectedFb = (ConnectedFeedback)window.cmbSeletions.SelectedValue;
                                    }
                                }
                            }
                            else
                            {
                                StringBuilder interfaces = new StringBuilder();
                                foreach (var p in connectedFbs)
                                {
                                    // Lists the XML enum names of all detected interfaces,
                                    // separated by spaces, so the user sees each feedback found.
                                    interfaces.Append(DMUtil.GetXmlEnumName(p.AbsPositionInterface) + " ");
                                }
                                MessageBox.Show(Application.Current.MainWindow, string.Format(Strings.Feedback_with_interface_0_is_f, interfaces.ToString()));
                            }
                        }
                    }

                    if (detectedConnectedFb != null)
                    {
                        VerifyResult errRes;
                        // errRes is shown only when no motor type came back and the result is
                        // marked invalid.
                        DMMotorType dmMotorType = DriveLogic.TryGetDMMotorTypeFromConnectedFeedback(detectedConnectedFb, out errRes);
                        if (dmMotorType != null)
                        {
                            if (ValidateMotor(dmMotorType, true))
                            {
                                // The feedback type is passed only for offline motor data. The
                                // serial number of the detected feedback is passed in both cases.
                                await TrySetSelectedMotor(dmMotorType,
                                   dmMotorType.DataSource == DMDataSource.Offline? detectedConnectedFb.DMFeedbackType:null,  detectedConnectedFb.DMFeedbackType.SerialNo);
                            }
                        }
                        else if (errRes != null && !errRes.IsValid)
                        {
                            MessageBox.Show(Application.Current.MainWindow, errRes.ErrMessage);
                        }
                    }
                }
                else
                {
                    // Reached when detection produced no feedback, including a null list passed
                    // from Scan.
                    MessageBox.Show(Application.Current.MainWindow, Strings.No_motor_is_found_Please_check + "\r\n" + Strings.details_available_in_output_wi, TcDriveManagerUI.Culture.Strings.Scan_motor);
                }
            }
            catch(Exception ex)
            {
                WriteReport(ex);
            }
        }

        #endregion

        #region AX8yxxScanMotor
        /// <summary>
        /// Holds the AX8yxx special scan state created by Scan. Both properties raise change
        /// notifications through SetProperty.
        /// </summary>
        private AX8yxxScanMotorViewModel aX8yxxScanMotorVM;
        public AX8yxxScanMotorViewModel AX8yxxScanMotorVM
        {
            get
            {
                return this.aX8yxxScanMotorVM;
            }
            set
            {
                this.SetProperty(ref this.aX8yxxScanMotorVM, value);
            }
        }

        /// <summary>
        /// Set to true when the special scan starts. Scan itself never sets it back to false.
        /// </summary>
        private bool aX8yxxScanMotorIsRunning;
        public bool AX8yxxScanMotorIsRunning
        {
            get
            {
                return this.aX8yxxScanMotorIsRunning;
            }
            set
            {
                this.SetProperty(ref this.aX8yxxScanMotorIsRunning, value);
            }
        }
        #endregion
    }
}
