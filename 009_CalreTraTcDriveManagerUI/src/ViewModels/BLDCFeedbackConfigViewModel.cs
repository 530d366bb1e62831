/*
 * Presents the feedback settings of one BLDC motor channel and keeps the visible mode in step with
 * the drive's commutation type. Init builds parameter editors into one collector and subscribes to
 * their SetValue changes. A commutation-type edit asks the EL74xx helper to reconfigure feedback
 * and then rereads the mode; any other edit asks the helper to keep feedback consistent.
 * RefreshCommutationTypeSelected maps the helper's type onto four mode flags and a PageInfo text,
 * and caches the type so that repeated reads are skipped. A separate online evaluation runs the
 * helper's feedback check after the user confirms, then rereads the editors and recomputes whether
 * evaluation is allowed from drive, EtherCAT and axis status.
 */
using System;
using Privalix.TcMbxGateway;
using CalreTra.TcBaseData;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;
using Privalix.TcDriveUICommon.ViewModels;
using System.Windows.Input;
using System.Threading.Tasks;
using System.Windows;


#pragma warning disable 1591

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class BLDCFeedbackConfigViewModel:DMBaseViewModel
    {
        #region ctor
        public BLDCFeedbackConfigViewModel()
        {
        }

        public BLDCFeedbackConfigViewModel(DMBaseViewModel parentVM):base(parentVM)
        {
            this.Name = Strings.BLDC_motor_feedback_configurat;
        }
        #endregion

        #region DrvLogic EL74xxTcHelper
        /// <summary>
        /// Returns the drive helper only when TcLogic exists and its helper is an EL74xxTcHelper,
        /// otherwise null; every caller here checks for null and then skips the helper work, so
        /// other drive types get no feedback configuration.
        /// </summary>
        private EL74xxTcHelper GetEL74xxTcHelper()
        {
            return (TcLogic != null && TcLogic.TcDriveHelper is EL74xxTcHelper) ? TcLogic.TcDriveHelper as EL74xxTcHelper : null;
        }
        #endregion

        #region Init

        /// <summary>
        /// Set only when the tree node is an inverter channel; while it is null, editors are
        /// created without a channel number and RefreshOnlineEvaluateStatus changes nothing.
        /// </summary>
        private DMInverterChannelType drvChannel;
        public override void Init(DriveLogic driveLogic, IDriveTree idrvTree)
        {
            // base.Init runs first because DrvTree and DrvLogic are read right after it.
            base.Init(driveLogic, idrvTree);
            if (DrvTree is DMInverterChannelType)
                drvChannel = DrvTree as DMInverterChannelType;

            if (DrvLogic != null)
            {
                // Without a DrvLogic no editors are built and the editor properties stay null,
                // which is why the handlers below null-check CommutationType and EncType.
                InitEditors();
                paraViewExColl.Init(this);  //Init collector
            }
        }

        DMParaViewModelExCollector paraViewExColl = new DMParaViewModelExCollector();
        #region Init Editors
        private void InitEditors()
        {
            // chn stays null when the node is not an inverter channel, so each editor is then
            // created without a channel number.
            int? chn = null;
            if (drvChannel != null)
                chn = drvChannel.ChnId;

            // The change handler tells this editor apart from the others by reference, choosing
            // the reconfigure path instead of the ensure path.
            paraViewExColl.AddParaViewModelEx(CommutationType = new ParaViewModelEx(DriveManagerParaNames.BLDC_CommutationType, chn));

            //Encoder
            paraViewExColl.AddParaViewModelEx(EncType = new ParaViewModelEx(DriveManagerParaNames.BLDC_Enc_Type, chn));
            paraViewExColl.AddParaViewModelEx(EncVoltage = new ParaViewModelEx(DriveManagerParaNames.BLDC_Enc_Voltage, chn)
            {
                DisplayName = Strings.Encoder_supply_voltage_output
            });
            paraViewExColl.AddParaViewModelEx(EncPosResolution = new ParaViewModelEx(DriveManagerParaNames.BLDC_Enc_PosResolution, chn));
            paraViewExColl.AddParaViewModelEx(EncRepeatFindCommutation = new ParaViewModelEx(DriveManagerParaNames.BLDC_Enc_RepeatFindCommutation, chn));
            paraViewExColl.AddParaViewModelEx(EncEnableCInput = new ParaViewModelEx(DriveManagerParaNames.BLDC_Enc_EnableCInput, chn));
            paraViewExColl.AddParaViewModelEx(EncDirection = new ParaViewModelEx(DriveManagerParaNames.BLDC_Enc_Direction, chn));

            //HALL sensor
            paraViewExColl.AddParaViewModelEx(HALLVoltage = new ParaViewModelEx(DriveManagerParaNames.BLDC_HALL_Voltage, chn)
            {
                DisplayName = Strings.Hall_supply_voltage_output
            });
            paraViewExColl.AddParaViewModelEx(HALLPhasing = new ParaViewModelEx(DriveManagerParaNames.BLDC_HALL_Phasing, chn));
            paraViewExColl.AddParaViewModelEx(HALLCommutationAdjust = new ParaViewModelEx(DriveManagerParaNames.BLDC_HALL_CommutationAdjust, chn));

            // Subscribed after every editor property has been assigned, so the handler's reference
            // comparisons have real editors to compare against.
            paraViewExColl.ParaExViewModelPropertyChanged += paraViewExColl_ParaExViewModelPropertyChanged;
        }

        /// <summary>
        /// Compared in RefreshCommutationTypeSelected and never reset, so a later Init or refresh
        /// that reads the same type leaves the flags and PageInfo untouched.
        /// </summary>
        private EL74xxTcHelper.BLDCCommutationType? curbldcCommutationType;

        public ParaViewModelEx CommutationType
        {
            get;
            private set;
        }

        /// <summary>
        /// Starts true, as isEncWithHallSelected does, so two mode flags are set before the first
        /// type read; RefreshCommutationTypeSelected later leaves at most one of the four true.
        /// </summary>
        private bool isEncSeleted = true;
        public bool IsEncSelected
        {
            get { return isEncSeleted; }
            set { SetProperty(ref isEncSeleted, value); }
        }

        public ParaViewModelEx EncType
        {
            get; private set;
        }

        public ParaViewModelEx EncPosResolution
        {
            get; private set;
        }

        public ParaViewModelEx EncVoltage
        {
            get; private set;
        }

        public ParaViewModelEx EncDirection
        {
            get; private set;
        }

        public ParaViewModelEx EncRepeatFindCommutation
        {
            get; private set;
        }

        public ParaViewModelEx EncEnableCInput
        {
            get; private set;
        }

        private bool isHALLSensorSelected = false;
        public bool IsHALLSensorSelected
        {
            get { return isHALLSensorSelected; }
            set { SetProperty(ref isHALLSensorSelected, value); }
        }

        /// <summary>
        /// Acts only in HALL mode: it re-announces the fixed resolution text so bindings reread it,
        /// refreshes all editors and recomputes the evaluation status. Any exception is discarded
        /// here, so RefreshCommutationTypeSelected still goes on to set the remaining mode flags.
        /// </summary>
        private async Task OnHallSensorSelected()
        {
            try
            {
                if (isHALLSensorSelected)
                {
                    RaisePropertyChanged("HALLSensorPosResolution");
                    await paraViewExColl.RefreshView(TcDMRefreshMode.Normal);

                    //refresh online evaluate Status
                    RefreshOnlineEvaluateStatus();
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// CanOnlineEvaluate ends true only when the channel's first block has a motor, the drive
        /// is online, the EtherCAT phase equals EC_DEVICE_STATE_OP and the channel's axis state is
        /// not 7. Example: online, in OP, with axis state 7 gives false, so the default help text
        /// is shown.
        /// </summary>
        private void RefreshOnlineEvaluateStatus()
        {
            if (drvChannel != null)
            {
                if (drvChannel.Block != null && drvChannel.Block.Count > 0 && drvChannel.Block[0].Motor != null)
                {
                    this.CanOnlineEvaluate = ((TcDMDriveBase)DrvData).Status.IsDriveOnline && ((TcDMDriveBase)DrvData).Status.EtherCATState.Phase == EcAdsDef.EC_DEVICE_STATE_OP;
                    // Channel 0 reads AxisStateChnA; any other channel number reads AxisStateChnB.
                    int axisState = (drvChannel.ChnId == 0) ? ((TcDMDriveBase)DrvData).Status.AxisStateChnA : ((TcDMDriveBase)DrvData).Status.AxisStateChnB;
                    this.CanOnlineEvaluate = this.CanOnlineEvaluate && (7 != axisState);
                }
                else
                    this.CanOnlineEvaluate = false;

                // After this call HasOnlineEvaluateInfo is the inverse of CanOnlineEvaluate,
                // because the default text is never empty.
                OnlineEvaluateInfo = (canOnlineEvaluate)?null:defaultOnlineEvaluateInfo;
            }
        }

        public string HALLSensorPosResolution
        {
            get { return strHALLSensorPosResolution; }
        }

        /// <summary>
        /// Fixed text: Math.Pow(2, 16) gives 65536, followed in parentheses by 2 and the result of
        /// Extra.ToSuperscriptNumber(16). The HALL and sensorless resolution properties both return
        /// it.
        /// </summary>
        private string strHALLSensorPosResolution = string.Format("{0} ({1}{2})",(Math.Pow(2, 16).ToString()),2, Extra.ToSuperscriptNumber(16));

        public ParaViewModelEx HALLVoltage
        {
            get;
            private set;
        }

        public ParaViewModelEx HALLPhasing
        {
            get;
            private set;
        }

        public ParaViewModelEx HALLCommutationAdjust
        {
            get;
            private set;
        }

        private bool isOnlineEvaluateExcuting;
        public bool IsOnlineEvaluateExcuting
        {
            get { return isOnlineEvaluateExcuting; }
            set { SetProperty(ref isOnlineEvaluateExcuting, value); }
        }

        private bool canOnlineEvaluate = true;
        public bool CanOnlineEvaluate
        {
            get { return canOnlineEvaluate; }
            set { SetProperty(ref canOnlineEvaluate, value); }
        }

        private string onlineEvaluateInfo;
        public bool HasOnlineEvaluateInfo
        {
            get { return !string.IsNullOrEmpty(onlineEvaluateInfo); }
        }

        public string OnlineEvaluateInfo
        {
            get { return onlineEvaluateInfo; }       
            // SetProperty's result gates the extra notification, so HasOnlineEvaluateInfo is
            // re-announced only when the text actually changes.
            set { if(SetProperty(ref onlineEvaluateInfo, value)) RaisePropertyChanged("HasOnlineEvaluateInfo"); }
        }

        /// <summary>
        /// Static, so the three localized lines are joined with CRLF only once, when the type is
        /// initialised.
        /// </summary>
        private static string defaultOnlineEvaluateInfo = string.Format("{0}\r\n{1}\r\n{2}",Strings.The_motor_has_to_be_configured,Strings.You_can_try_to_switch_the_phas,Strings.And_be_sure_that_the_control_o);

        private ICommand onlineEvaluateCommand;
        public ICommand OnlineEvaluateCommand
        {
            get
            {
                // Created lazily and then reused; OnlineEvaluate catches its own exceptions, so
                // none escape from the async lambda.
                if (onlineEvaluateCommand == null)
                    onlineEvaluateCommand = new RelayCommand(async p => await OnlineEvaluate());
                return onlineEvaluateCommand;
            }
        }

        /// <summary>
        /// Read when the view model is constructed; OnlineEvaluate's finally block restores this
        /// value, not the cursor that was current at the click.
        /// </summary>
        private Cursor _previousCursor = Mouse.OverrideCursor;
        private async Task OnlineEvaluate()
        {
            try
            {
                EL74xxTcHelper helper = GetEL74xxTcHelper();
                // Nothing runs unless an EL74xx helper exists and the user answers Yes to the
                // warning; the finally block resets the cursor and the executing flag in every
                // case.
                if (helper != null && MessageBoxResult.Yes == MessageBox.Show(Application.Current.MainWindow,
                        Strings.Attention_During_this_process_,
                        this.Name,
                        MessageBoxButton.YesNo,
                        MessageBoxImage.Warning))
                {
                    this.IsOnlineEvaluateExcuting = true;
                    Mouse.OverrideCursor = Cursors.Wait;

                    //Verify
                    VerifyResult result = await helper.OnlineEvaluateChannelFeedback(DrvTree,0);

                    // There are three outcomes: a valid result, an invalid one whose ErrMessage is
                    // appended after a line break, and no result at all, which gets its own
                    // failure text.
                    if (result!=null)
                    {
                        if (result.IsValid)
                        {
                            MessageBox.Show(Application.Current.MainWindow, Strings.Online_evaluation_is_succeeded,this.Name,
                                MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                        else
                        {
                            MessageBox.Show(Application.Current.MainWindow, 
                                Strings.Online_evaluation_is_failed_wi+"\r\n"+result.ErrMessage,this.Name,
                                MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                    }
                    else
                    {
                        MessageBox.Show(Application.Current.MainWindow, 
                            Strings.Online_evaluation_is_failed_Pl,this.Name,
                            MessageBoxButton.OK, MessageBoxImage.Information);
                    }

                    // Runs after any of the three outcomes: it rereads every editor and then
                    // recomputes whether another evaluation is allowed.
                    await paraViewExColl.RefreshView(TcDMRefreshMode.Normal);

                    //Update VMs
                    RefreshOnlineEvaluateStatus();
                    if(IsHALLSensorSelected)
                        RaisePropertyChanged("HALLSensorPosResolution");
                }
            }
            catch (Exception ex)
            {
                // Failures from the helper, the dialogs or the refresh are reported here instead
                // of reaching the command.
                WriteReport(ex);
            }
            finally
            {
                Mouse.OverrideCursor = _previousCursor;
                this.IsOnlineEvaluateExcuting = false;
            }
        }

        private bool isEncWithHallSelected = true;
        public bool IsEncWithHallSelected
        {
            get { return isEncWithHallSelected; }
            set { SetProperty(ref isEncWithHallSelected, value); }
        }

        private bool isSensorlessSixStep = false;
        public bool IsSensorlessSixStep
        {
            get { return isSensorlessSixStep; }
            set { SetProperty(ref isSensorlessSixStep, value); }
        }

        /// <summary>
        /// Shares the fixed text with HALLSensorPosResolution.
        /// </summary>
        public string SensorlessSixStepPosResolution
        {
            get { return strHALLSensorPosResolution; }
        }

        #region ParaViewMode

        /// <summary>
        /// This handler is async void, so what the helper calls or the awaited refreshes throw is
        /// caught and reported here.
        /// </summary>
        private async void paraViewExColl_ParaExViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                // Only value edits count; other property changes on the editors are ignored.
                if (sender is ParaViewModelEx && e.PropertyName == "SetValue")
                {
                    if (sender == CommutationType)
                    {
                        //Store Type First
                        EL74xxTcHelper helper = GetEL74xxTcHelper();
                        if (helper != null && CommutationType!=null && CommutationType.ParaData!=null)
                        {
                            // The new type goes to the helper first, and
                            // RefreshCommutationTypeSelected then reads the type back from the
                            // same ParaData.
                            helper.ConfigureFeedbackDueToCommutationType(DrvTree, CommutationType.ParaData);
                        }

                        await RefreshCommutationTypeSelected();
                    }
                    else //Store
                    {
                        EL74xxTcHelper helper = GetEL74xxTcHelper();
                        if (helper != null && CommutationType != null && CommutationType.ParaData != null)
                        {
                            // An edit to any other editor asks the helper to keep feedback
                            // consistent with the current commutation type.
                            helper.EnsureFeedbackDueToCommutationType(DrvTree, CommutationType.ParaData);
                        }

                        // Only in pure encoder mode does an encoder-type edit update PageInfo and
                        // refresh the parent. In encoder-with-HALL mode, PageInfo changes only
                        // when the commutation type itself changes.
                        if(isEncSeleted && sender == EncType)
                        {
                            string encType = (EncType != null) ? EncType.SetValue : Strings.unknown_1;
                            PageInfo = string.Format(Strings.Encoder_type_0_is_configured,encType);

                            if (ParentVM != null)
                                await ParentVM.RefreshView();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteReport(ex);
            }
        }

        /// <summary>
        /// This runs only when the helper reports a type different from the cached one. Reading the
        /// same type again leaves the flags and PageInfo unchanged. The cache starts empty, so the
        /// first refresh always sets them.
        /// </summary>
        private async Task RefreshCommutationTypeSelected()
        {
            EL74xxTcHelper helper = GetEL74xxTcHelper();
            if (helper != null && CommutationType != null && CommutationType.ParaData != null)
            {
                var bldcComType = helper.GetBLDCCommutationType(CommutationType.ParaData);
                if(curbldcCommutationType != bldcComType)
                {
                    curbldcCommutationType = bldcComType;
                    // The four comparisons make the flags mutually exclusive, and a type matching
                    // none of them clears all four, which leaves PageInfo null below.
                    IsEncSelected = (curbldcCommutationType == EL74xxTcHelper.BLDCCommutationType.ENC);
                    IsHALLSensorSelected = (curbldcCommutationType == EL74xxTcHelper.BLDCCommutationType.HALL);
                    // Awaited between the HALL flag and the sensorless flag, so in HALL mode the
                    // editors are refreshed and the status recomputed before the remaining flags
                    // are written.
                    await OnHallSensorSelected();
                    IsSensorlessSixStep = (curbldcCommutationType == EL74xxTcHelper.BLDCCommutationType.SENSORLESSSixStep);
                    IsEncWithHallSelected = (curbldcCommutationType == EL74xxTcHelper.BLDCCommutationType.ENCWITHHALLSENSOR);


                    // Example: type HALL sets only isHALLSensorSelected, so the second branch
                    // stores the HALL text.
                    if (isEncSeleted)
                    {
                        string encType = (EncType != null) ? EncType.SetValue : Strings.unknown_1;
                        PageInfo = string.Format(Strings.Encoder_type_0_is_configured, encType);
                    }
                    else if (isHALLSensorSelected)
                    {
                        PageInfo = Strings.HALL_sensor_is_configured;
                    }
                    else if(isSensorlessSixStep)
                    {
                        PageInfo = Strings.Sensorless_commutation;
                    }
                    else if (isEncWithHallSelected)
                    {
                        string encType = (EncType != null) ? EncType.SetValue : Strings.unknown_1;
                        PageInfo = string.Format(Strings.Encoder_type_0_with_HALL_senso, encType);
                    }
                    else
                        PageInfo = null;

                    //Notify page info changed
                    DrvLogic.NotifyDataContentChanged(DrvTree);
                }
            }
        }

        #endregion

        #endregion

        #endregion

        #region override
        /// <summary>
        /// Returns false without doing any work when the base class allows the refresh to be
        /// skipped or there is no DrvLogic. Editors are refreshed first so the commutation type is
        /// read from fresh data, then the mode flags and the evaluation status follow.
        /// </summary>
        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            if (CanIgnoreRefreshView() || DrvLogic == null)
                return false;

            await this.paraViewExColl.RefreshView(eRequestMode);


            await RefreshCommutationTypeSelected();

            //refresh online evaluate Status
            RefreshOnlineEvaluateStatus();

            return true;
        }

        public override async Task OnDMDriveStatusChanged(TcDMDriveStatus tcDMDriveStatus, string statusProp)
        {
            if (tcDMDriveStatus != null && drvChannel != null)
            {
                // Only status fields that feed RefreshOnlineEvaluateStatus trigger it, and an
                // axis-state change counts only for the matching channel: A for channel 0, B for
                // channel 1.
                if (statusProp == "IsDriveOnline" 
                    || statusProp == "EtherCATState"
                    || (statusProp == "AxisStateChnA" && drvChannel?.ChnId == 0)
                    || (statusProp == "AxisStateChnB" && drvChannel?.ChnId == 1))
                {
                    RefreshOnlineEvaluateStatus();
                }
                await DMUtil.CompletedTask;
            }
        }

        /// <summary>
        /// Downloads every registered editor through the collector; false means the download was
        /// skipped or threw.
        /// </summary>
        public override async Task<bool> Download()
        {
            try
            {
                if (CanIgnoreRefreshView() || DrvLogic == null)
                    return false;

                await paraViewExColl.Download();

                return true;
            }
            catch
            {
                return false;
            }
        }

        #endregion


    }
}
