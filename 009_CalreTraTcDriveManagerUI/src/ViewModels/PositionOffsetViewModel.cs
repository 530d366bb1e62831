/*
 * Drives a position-offset page for one inverter channel, combining drive-side parameter editing
 * with live readings from a linked NC axis. Init builds the ignore-once parameter editor, fills
 * the display-unit choices and creates one PosOffsetSettingViewModel for each target feedback the
 * drive reports. RefreshView and OnDMDriveStatusChanged work out again whether the offset is
 * configurable and whether EtherCAT is in PREOP, refresh the editors, and start or stop a
 * DispatcherTimer. Each tick reads NC axis state and parameters over ADS and converts between NC
 * units and drive increments with the encoder scale factor. The timer pauses during a
 * compatible-type change and stops on Dispose.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.ComponentModel;
using TwinCAT.Ads;
using CalreTra.TcDriveManagerLib;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class PositionOffsetViewModel : DMBaseViewModel
    {
        /// <summary>
        /// Holds the ignore-once editor created in InitEditors; it is refreshed only in PREOP and
        /// written by Download.
        /// </summary>
        private DMParaViewModelExCollector paraViewExColl = new DMParaViewModelExCollector();
        private DMInverterChannelType DrvChannel;

        private ObservableCollection<PosOffsetSettingViewModel> targetPosOffSettings = new ObservableCollection<PosOffsetSettingViewModel>();
        private Dictionary<int, string> positionDisplayUnitDic = new Dictionary<int, string>();
        /// <summary>
        /// ItemId of the linked NC axis tree item, set in RefreshView; -1 means no linked axis and
        /// blocks every NC ADS read.
        /// </summary>
        private int nNcAxisId = -1;
        /// <summary>
        /// Invariant culture formats the displayed NC values with a period as decimal separator,
        /// whatever the user's locale.
        /// </summary>
        private System.Globalization.CultureInfo curCulture = System.Globalization.CultureInfo.InvariantCulture;
        private System.Windows.Threading.DispatcherTimer ncAxisStateChecker = null;
        /// <summary>
        /// Tick interval in milliseconds; it is truncated to int when the timer is created.
        /// </summary>
        private double ncStateCheckerInterval = 500.0;
        /// <summary>
        /// Set when a compatible-type change stops a running timer; read when the change ends, to
        /// restart it.
        /// </summary>
        private bool bCurNcAxisStateCheckerTimerOn = false;
        /// <summary>
        /// Set by StopNcAxisStateChecker; the tick handler checks it in its finally block so that a
        /// stop requested during an await is not undone.
        /// </summary>
        private bool ncAxisStateCheckerStopped = false;

        /// <summary>
        /// Need this no argument ctor for the tests to run successfully its usage. 
        /// </summary>
        public PositionOffsetViewModel() : this(parentVM: null)
        {
            // Two settings with indices 0 and 1 are added without Init, and the first one ends up
            // selected.
            this.targetPosOffSettings.Add(SelectedPosOffsetSetting = new PosOffsetSettingViewModel(this, 0));
            this.targetPosOffSettings.Add(SelectedPosOffsetSetting = new PosOffsetSettingViewModel(this, 1));
            this.SelectedPosOffsetSetting = this.targetPosOffSettings.FirstOrDefault();
        }

        /// <summary>
        /// Enables settings editing when this VM is instantiated.
        /// </summary>
        /// <param name="parentVM"></param>
        public PositionOffsetViewModel(DMBaseViewModel parentVM)
            : base(parentVM: parentVM)
        {
            this.Name = Culture.Strings.Position_offset;
            this.IsActive = true;
        }

        /// <summary>
        /// async void, so exceptions from the awaited steps do not reach the caller. Nothing is
        /// built unless the tree node is an inverter channel. DrvChannel is set before
        /// InitResetPositionDisplayUnitDic because IsNcAvailable returns false while it is null.
        /// </summary>
        public override async void Init(DriveLogic driveLogic, IDriveTree idrvTree)
        {
            base.Init(driveLogic, idrvTree);    //driveData available

            if (this.DrvLogic != null && this.DrvTree != null && this.DrvTree is DMInverterChannelType)
            {
                this.InitEditors();

                paraViewExColl.Init(this); //driveData, drvTree
                this.DrvChannel = this.DrvTree as DMInverterChannelType;
                await InitResetPositionDisplayUnitDic();
                
                // Creates one setting per target feedback, each with its index and initialized
                // with the same logic and tree. Example: a count of 2 creates settings 0 and 1,
                // and setting 0 becomes selected.
                int nTargetFbCount = DriveLogic.GetDrivePositionOffsetTargetFeedbackCount(this.DrvData); // for both ECO and ECVO
                for (int nTarFedIndex = 0; nTarFedIndex < nTargetFbCount; nTarFedIndex++)
                {
                    var posOffSetting = new PosOffsetSettingViewModel(this, nTarFedIndex);
                    this.targetPosOffSettings.Add(posOffSetting);
                    posOffSetting.Init(driveLogic, idrvTree);
                }

                this.SelectedPosOffsetSetting = this.targetPosOffSettings.FirstOrDefault();
            }
        }

        public override async Task OnDMDriveStatusChanged(TcDMDriveStatus tcDMDriveStatus, string statusProp)
        {
            // Nothing happens until Init has bound DrvChannel.
            if(this.DrvChannel != null && this.TcLogic != null)
            {
                this.CanSetPositionOffset = this.TcLogic.IsPositionOffsetConfigurable(this.DrvTree);
                // The ignore-once editor is usable and refreshed only while the EtherCAT device is
                // in PREOP.
                this.CanIgnoreOncePositionOffsetControl = tcDMDriveStatus.EtherCATState.Phase == EcAdsDef.EC_DEVICE_STATE_PREOP;
                if (this.CanIgnoreOncePositionOffsetControl)
                {
                    await paraViewExColl?.RefreshView(TcDMRefreshMode.Normal);
                }
                // Only a change of this channel's own linked NC path (path A for channel 0, path B
                // for channel 1) rebuilds the unit choices, because NC units are offered only
                // while an NC axis is linked.
                if ((this.DrvChannel.ChnId == 0 && statusProp == nameof(TcDMDriveStatus.LinkedTcNcItemPathChnA)) || (this.DrvChannel.ChnId == 1 && statusProp == nameof(TcDMDriveStatus.LinkedTcNcItemPathChnB)))
                {
                    await this.InitResetPositionDisplayUnitDic();
                }

                // Polling runs only with an NC axis and a configurable offset; otherwise the timer
                // is stopped and flagged as stopped.
                if (this.IsNcAvailable && this.CanSetPositionOffset)
                {
                    StartNcAxisStateChecker();
                }
                else
                {
                    StopNcAxisStateChecker();
                }

            }

            await Task.FromResult(0);  //To circumvent warning!
        }

        /// <summary>
        /// Returns true after a full refresh. Returns false when the refresh is skipped, when Init
        /// has not bound a channel, or on an exception, which is reported rather than thrown.
        /// </summary>
        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            try
            {
                if(this.CanIgnoreRefreshView())
                    return false;

                if (this.DrvLogic == null || this.DrvChannel == null)
                    return false;

                // Looks up the linked NC axis again on each refresh; a null anywhere in the chain
                // leaves ncItem null and nNcAxisId at -1, which disables NC reads in CanUseNcAds
                // and in the tick.
                ncItem = this.TcLogic?.NcCncMcConfig?.GetLinkedNcCncMcAxis(this.DrvChannel.TcLink.IoItemPathName, this.DrvChannel.ChnId)?.SmTreeItem; // Currently linked NC axes item
                this.nNcAxisId = ncItem != null ? ncItem.GetTreeItem().ItemId : -1;
               
                this.RaisePropertyChanged(nameof(IsNcAvailable));
                this.CanSetPositionOffset = this.TcLogic != null ? this.TcLogic.IsPositionOffsetConfigurable(this.DrvTree) : false;
                // Reads the phase from the drive data status, while OnDMDriveStatusChanged uses
                // the status passed to it.
                this.CanIgnoreOncePositionOffsetControl = this.DrvData.Status.EtherCATState.Phase == EcAdsDef.EC_DEVICE_STATE_PREOP;
                if (this.CanIgnoreOncePositionOffsetControl)
                {
                    await paraViewExColl?.RefreshView(eRequestMode);
                }

                this.RaisePropertyChanged(nameof(this.SelectedDisplayUnit));
                this.PageInfo = this.CanSetPositionOffset ? string.Empty : Culture.Strings.Position_offset_can_only_be_ex;

                // Only the selected setting is refreshed; the others refresh when
                // SetSelectedPosOffsetSettingCommand runs after they are selected.
                if (this.selectedPosOffsetSetting != null)
                {
                    await this.selectedPosOffsetSetting.RefreshView(eRequestMode);
                }

                if (this.IsNcAvailable && this.CanSetPositionOffset)
                {
                    StartNcAxisStateChecker();
                }
                else
                {
                    StopNcAxisStateChecker();
                }

                //No compatible parameter needed updating
                return true;
            }
            catch (Exception ex)
            {
                this.WriteReport(ex);
            }

            return false;
        }


        #region Common properties

        /// <summary>
        /// At the start of a compatible-type change, a timer that is not marked stopped is stopped
        /// and remembered. Any other state restarts the timer if it was remembered.
        /// </summary>
        public override void ChangeToCompatibleType(ChangeToCompatibleTypeState state)
        {
            base.ChangeToCompatibleType(state);

            if (state == ChangeToCompatibleTypeState.Bigining)
            {
                if (this.ncAxisStateChecker != null
                    && !this.ncAxisStateCheckerStopped)
                {
                    this.bCurNcAxisStateCheckerTimerOn = true;
                    this.StopNcAxisStateChecker();
                }
            }
            else
            {
                if (this.bCurNcAxisStateCheckerTimerOn)
                {
                    this.StartNcAxisStateChecker();
                }
            }
        }

        bool isExpanded = false;
        public bool IsExpanded
        {
            get
            {
                return this.isExpanded;
            }
            set
            {
                SetProperty(ref this.isExpanded, value);
            }
        }

        ICommand setIsExpandedCommand;
        public ICommand SetIsExpandedCommand
        {
            get
            {
                // Created lazily once. The command refreshes only when the panel is expanded, and
                // SetIsExpanded swallows any error.
                return this.setIsExpandedCommand ?? (this.setIsExpandedCommand = new Privalix.TcDriveUICommon.ViewModels.RelayCommand(async p => await this.SetIsExpanded()));
            }
        }

        async Task SetIsExpanded()
        {
            try
            {
                if (this.isExpanded)
                {
                    await this.RefreshView();
                }
            }
            catch
            { }
        }

        NcAxisDefWrapper ncWrapper;
        /// <summary>
        /// Each read fetches a fresh wrapper and caches it in ncWrapper. SelectedDisplayUnit reads
        /// that cache without fetching again, so it shows the wrapper from the last read.
        /// </summary>
        internal NcAxisDefWrapper NCWrapper
        {
            get
            {
                return this.ncWrapper =  this.TcLogic != null ? this.TcLogic.GetNcAxisDefWrapper(this.DrvChannel) : null;
            }
        }
        
        /// <summary>
        /// True only when the channel's link path is typed NC and the fetched wrapper also reports
        /// NC; a null path or any other axis type gives false.
        /// </summary>
        public bool IsNcAvailable
        {
            get
            {
                bool isNcAxisAvailable = false;
                if (this.DrvChannel != null && this.DrvChannel.TcLink.NcItemPathName != null)
                {
                    if (this.DrvChannel.TcLink.NcItemPathName.AxisType == NcCncMcAxisType.NC)
                    {
                        return this.NCWrapper != null && this.ncWrapper.AxisType == NcCncMcAxisType.NC;
                    }
                }

                return isNcAxisAvailable;
            }
        }

        bool canSetPostionOffset = false;
        /// <summary>
        /// The setter also sets PageInfo: empty when the offset is configurable, otherwise the
        /// explanatory text.
        /// </summary>
        public bool CanSetPositionOffset
        {
            get
            {
                return this.canSetPostionOffset;
            }
            set
            {
                SetProperty(ref this.canSetPostionOffset, value);
                
                this.PageInfo = this.canSetPostionOffset ? string.Empty : Culture.Strings.Position_offset_can_only_be_ex;
            }
        }

        public ParaViewModelEx IgnoreOncePosOffCtrlVM
        {
            get;
            private set;
        }
        /// <summary>
        /// The channel id stays null when the tree is not an inverter channel. The same editor
        /// instance is stored in IgnoreOncePosOffCtrlVM and handed to the collector.
        /// </summary>
        private void InitEditors()
        {
            int? channelId = null;
            if(this.DrvTree != null 
                && this.DrvTree is DMInverterChannelType)
            {
                channelId = (this.DrvTree as DMInverterChannelType).ChnId;
            }

            this.paraViewExColl.AddParaViewModelEx(
                this.IgnoreOncePosOffCtrlVM = new ParaViewModelEx(DriveManagerParaNames.PositionOffset_IgnoreOncePositionOffsetControl, channelId)
                {
                    DisplayName = Culture.Strings.Ignore_the_error_and_settings_,
                });                
        }
        
        bool canIgnoreOncePositionOffsetControl = false;
        public bool CanIgnoreOncePositionOffsetControl
        {
            get
            {
                return this.canIgnoreOncePositionOffsetControl; 
            }
            set
            {
                SetProperty(ref this.canIgnoreOncePositionOffsetControl, value);
            }
        }

        public ObservableCollection<PosOffsetSettingViewModel> TargetPosOffSettings
        {
            get
            {
                return this.targetPosOffSettings;
            }
        }

        PosOffsetSettingViewModel selectedPosOffsetSetting = null;
        public PosOffsetSettingViewModel SelectedPosOffsetSetting 
        { 
            get
            {
                return this.selectedPosOffsetSetting;
            }
            set
            {
                SetProperty(ref this.selectedPosOffsetSetting, value);
            }
        }

        ICommand setSelPosOffsetSettingCommand;
        public ICommand SetSelectedPosOffsetSettingCommand
        {
            get
            {
                return this.setSelPosOffsetSettingCommand ?? (this.setSelPosOffsetSettingCommand = new Privalix.TcDriveUICommon.ViewModels.RelayCommand(
                    async p=> { var sel = this.selectedPosOffsetSetting; if (sel != null) await sel.RefreshView(); } ));
            }
        }

        public Dictionary<int, string> PositionDisplayUnitDic
        {
            get
            {
                return this.positionDisplayUnitDic;
            }
        }

        int selDisplayUnitId = 0;
        /// <summary>
        /// The setter also notifies the unit label and both position strings, since they switch
        /// between NC-unit and increment values by this id. It does not push the unit to the
        /// settings; SetSelectedDisplayUnitIdCommand does that.
        /// </summary>
        public int SelectedDisplayUnitId
        {
            get
            {
                return this.selDisplayUnitId;
            }
            set
            {
                SetProperty(ref this.selDisplayUnitId, value);
                this.RaisePropertyChanged(nameof(this.SelectedDisplayUnit));
                this.RaisePropertyChanged(nameof(this.ActualNcPositon));
                this.RaisePropertyChanged(nameof(this.ActualNcPositionOffset));
            }
        }

        ICommand setSelectedDisplayUnitIdCommand;
        public ICommand SetSelectedDisplayUnitIdCommand
        {
            get
            {
                return setSelectedDisplayUnitIdCommand ?? (setSelectedDisplayUnitIdCommand 
                    = new Privalix.TcDriveUICommon.ViewModels.RelayCommand(async p => await this.SetSelectedDisplayUnitId()));
            }
        }

        /// <summary>
        /// The id is cast to PosOffsetDisplayUnitType, and the settings are updated one at a time
        /// in list order.
        /// </summary>
        async Task SetSelectedDisplayUnitId()
        {
            foreach (var posOffSetting in this.targetPosOffSettings)
            {
                await posOffSetting.SetUnitType((PosOffsetDisplayUnitType)this.selDisplayUnitId);
            }
        }

        /// <summary>
        /// Id 0 shows the cached wrapper's unit in parentheses and id 1 shows "(Inc)". Id 0 without
        /// a cached wrapper, or any other id, gives null.
        /// </summary>
        public string SelectedDisplayUnit
        {
            get
            {
                if (this.selDisplayUnitId == 0)
                {
                    if (this.ncWrapper != null)
                    {
                        return string.Format("({0})", this.ncWrapper.CurrentUnit);
                    }
                }
                else if (this.selDisplayUnitId == 1)
                {
                    return "(Inc)";
                }

                return null;
            }
        }

        /// <summary>
        /// Rebuilds the unit choices, adding NC only when an NC axis is available and Drive always.
        /// If the current id is no longer a key, for example NC after the axis was unlinked, the
        /// selection falls back to Drive and every setting is switched to it.
        /// </summary>
        private async Task InitResetPositionDisplayUnitDic()
        {
            this.positionDisplayUnitDic.Clear();

            // Use string for text to be displayed in UI and also reuse it as a key
            if (this.IsNcAvailable)
            {
                //Add NC only when NC axis is linked!
                this.positionDisplayUnitDic.Add((int)PosOffsetDisplayUnitType.NC, "NC unit");
            }

            this.positionDisplayUnitDic.Add((int)PosOffsetDisplayUnitType.Drive, "Drive unit");
                
            //Update and inform UI about latest dictionary
            this.RaisePropertyChanged(nameof(PositionDisplayUnitDic));

            if (!this.positionDisplayUnitDic.ContainsKey(this.selDisplayUnitId))
            {
                this.SelectedDisplayUnitId = (int)PosOffsetDisplayUnitType.Drive;

                //Also update target and feedback selection controls
                await this.SetSelectedDisplayUnitId();
            }

        }
        #endregion

        #region NC Ads related
        
        /// <summary>
        /// Actual NC position (fPosAct) in tech units [Inc]
        /// </summary>
        public long? ActNcPositionInInc
        {
            get; set;
        }

        /// <summary>
        /// Actual NC position (NCADS_AXISSTATE_ONLINESTRUCT2::fPosIst) in tech units [nc internal units]
        /// </summary>
        public double? ActNcPositionInUnit
        {
            get; set;
        }

        /// <summary>
        /// Last read actual NC position in user defined position units
        /// </summary>
        public string ActualNcPositon
        {
            // Id 0 shows the value in NC units and any other id the increment value; the result is
            // null until a value is read, or after a failed read has cleared it.
            get
            {
                if(this.selDisplayUnitId == 0)
                {
                    if (!this.ActNcPositionInUnit.HasValue)
                    {
                        return null;
                    }
                    return this.ActNcPositionInUnit.Value.ToString(this.curCulture);
                }
                else
                {
                    if (!this.ActNcPositionInInc.HasValue)
                    {
                        return null;
                    }
                    return this.ActNcPositionInInc.Value.ToString(this.curCulture);
                }

            }
        }

        /// <summary>
        /// Last read NC position offset (NC_ADS:fbGetAxisParameterRead.m_EncSetPos) in user defined position units.
        /// </summary>
        public long? ActNcPositionOffsetInInc
        {
            get; set;
        }

        /// <summary>
        /// Last read NC position offset (NC_ADS:fbGetAxisParameterRead.m_EncSetPos) in user defined position units.
        /// </summary>
        public double? ActNcPositionOffsetInUnit
        {
            get; set;
        }

        /// <summary>
        /// Last displayed actual position offset
        /// </summary>
        public string ActualNcPositionOffset
        {
            get
            {
                if (this.selDisplayUnitId == 0)
                {
                    if (!this.ActNcPositionOffsetInUnit.HasValue)
                    {
                        return null;
                    }
                    return this.ActNcPositionOffsetInUnit.Value.ToString(this.curCulture);
                }
                else
                {
                    if (!this.ActNcPositionOffsetInInc.HasValue)
                    {
                        return null;
                    }
                    return this.ActNcPositionOffsetInInc.Value.ToString(this.curCulture);
                }

            }

        }

        string actNcEncInvert = string.Empty;
        public string ActualNcEncInvert
        {
            get
            {
                return this.actNcEncInvert;
            }
            set
            {
                SetProperty(ref this.actNcEncInvert, value);
            }
        }

        /// <summary>
        /// Creates the timer only once, so later calls keep the existing timer and Tick is
        /// subscribed a single time.
        /// </summary>
        void InitNcAxisStateChecker()
        {
            if (this.ncAxisStateChecker == null)
            {
                this.ncAxisStateChecker = new System.Windows.Threading.DispatcherTimer();
                this.ncAxisStateChecker.Interval = new TimeSpan(0, 0, 0, 0, (int)this.ncStateCheckerInterval);
                this.ncAxisStateChecker.Tick += ncAxisStateChecker_Tick;
            }
        }

        /// <summary>
        /// Stops the timer while it awaits and restarts it in finally, so ticks never overlap even
        /// when a read takes longer than the interval; a stop requested meanwhile is kept.
        /// </summary>
        async void ncAxisStateChecker_Tick(object sender, EventArgs e)
        {
            if (this.ncAxisStateChecker != null)
            {
                this.ncAxisStateChecker.Stop();
            }
            
            try
            {
                if (this.CanIgnoreRefreshView())
                    return;

                if (!this.CanSetPositionOffset)
                    return;

                if (!this.IsExpanded)
                    return; // temporary suppress device state check, because some implemen. can't GetNcAxisStateOnline and GetNcAxisParam when device isn't initialized

                // Reads only while TwinCAT runs on the target and an axis id has been resolved.
                if (this.TcLogic != null && this.TcLogic.IsTargetTwinCATStarted() && this.nNcAxisId != -1)
                {
                    await this.UpdateNcOnlineValues();
                }
    
            }
            catch(Exception) // Suppress exception to let App work continously
            { }
            finally
            {
                if (this.ncAxisStateChecker != null && !this.ncAxisStateCheckerStopped)
                {
                    this.ncAxisStateChecker.Start();
                }
            }

        }

        /// <summary>
        /// Reads online state, then axis parameters. The encoder-inversion text is refreshed on
        /// every call. Positions are converted and announced only when the raw NC value changed, so
        /// the UI updates only on real changes.
        /// </summary>
        internal async Task UpdateNcOnlineValues()
        {
            if (!this.CanUseNcAds())
            {
                return;
            }

            var ncAxisState = await NcAds.GetNcAxisStateOnline(this.TcLogic.NcCncMcConfig.NcTcAdsClient, this.nNcAxisId);
            var ncAxisParm = await NcAds.GetNcAxisParam(this.TcLogic.NcCncMcConfig.NcTcAdsClient, this.nNcAxisId);
            this.ActualNcEncInvert = ncAxisParm != null ? (ncAxisParm.bEncIsInverse == 0 ? "False" : "True") : string.Empty;

            if (ncAxisState != null && ncAxisParm != null)
            {
                if (this.ActNcPositionInUnit != ncAxisState.fPosIst)
                {
                    this.ActNcPositionInUnit = ncAxisState.fPosIst;
                    // Passes the parameters just read, so the conversion makes no second ADS
                    // request.
                    this.ActNcPositionInInc = await this.ConvertNcPosToDrivePos(ncAxisState.fPosIst, ncAxisParm);
                    this.RaisePropertyChanged(nameof(this.ActualNcPositon));
                }

                if (this.ActNcPositionOffsetInUnit != (double)ncAxisParm.fEncOffset)
                {
                    this.ActNcPositionOffsetInUnit = ncAxisParm.fEncOffset;
                    this.ActNcPositionOffsetInInc = await this.ConvertNcPosToDrivePos(ncAxisParm.fEncOffset, ncAxisParm);
                    this.RaisePropertyChanged(nameof(this.ActualNcPositionOffset));
                }
            }
            else
            {
                // Updated when initially ncAxisStateOnline and ncAxisParm are null (otherwise not updated)

                if (this.ActNcPositionInInc != null)
                {
                    this.ActNcPositionInInc = null;
                    this.ActNcPositionInUnit = null;
                    this.RaisePropertyChanged(nameof(this.ActualNcPositon));
                }

                if (this.ActNcPositionOffsetInInc != null)
                {
                    this.ActNcPositionOffsetInInc = null;
                    this.ActNcPositionOffsetInUnit = null;
                    this.RaisePropertyChanged(nameof(this.ActualNcPositionOffset));
                }

            }

        }

        /// <summary>
        /// Returns without action when NC ADS can't be used; errors are reported rather than
        /// thrown.
        /// </summary>
        internal async Task ReInitNCEncPos()
        {
            try
            {
                if (!this.CanUseNcAds())
                {
                    return;
                }

                await NcAds.ReInitEncActaulPosition(this.TcLogic.NcCncMcConfig.NcTcAdsClient, this.nNcAxisId);
            }
            catch (Exception ex)
            {
                this.WriteReport(ex);
            }
        }

        /// <summary>
        /// Clears the stopped flag before starting, so the tick's finally block keeps restarting
        /// the timer.
        /// </summary>
        public void StartNcAxisStateChecker()
        {
            this.InitNcAxisStateChecker();
            this.ncAxisStateCheckerStopped = false;
            if (this.ncAxisStateChecker != null)
            {
                this.ncAxisStateChecker.Start();
            }
        }

        /// <summary>
        /// Sets the flag first, so a tick still awaiting I/O does not restart the timer in its
        /// finally block.
        /// </summary>
        public void StopNcAxisStateChecker()
        {
            this.ncAxisStateCheckerStopped = true;
            if (this.ncAxisStateChecker != null)
            {
                this.ncAxisStateChecker.Stop();
            }
        }

        /// <summary>
        /// Stops polling after base disposal, so no further ticks reach the NC.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            this.StopNcAxisStateChecker();
        }

        /// <summary>
        /// Writes the ignore-once editor only in PREOP with the panel expanded and returns true in
        /// that case. In any other case it returns false, and exceptions are swallowed.
        /// </summary>
        public override async Task<bool> Download()
        {
            try
            {
                if (this.CanIgnoreRefreshView())
                    return false;

                if (this.DrvLogic == null)
                    return false;

                if (this.canIgnoreOncePositionOffsetControl && this.IsExpanded)
                {
                    await this.paraViewExColl?.Download();
                    return true;
                }

                return false;
            }
            catch
            { }

            return false;
        }


        /// <summary>
        /// All five conditions must hold. The axis type check runs last, so it is reached only with
        /// a resolved item and id, and its out text is not used.
        /// </summary>
        bool CanUseNcAds()
        {
            if (this.TcLogic != null
                && this.TcLogic.IsTargetTwinCATStarted()
                && this.ncItem != null
                && this.nNcAxisId != -1
                && this.TcLogic.NcCncMcConfig.GetNcCncMcAxisType(ncItem, out string mcSecOrMlkLongText) == NcCncMcAxisType.NC)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Example: 1000 increments with fEncScaleFactor 0.001 gives 1.0 NC units. Without
        /// parameters the value passes through unchanged.
        /// </summary>
        internal async Task<double> ConvertDrivePosToNcPos(long posInDriveUnit, NcAds.NCADS_AXISPARAM_STRUCT ncAxisPara = null)
        {
            if (ncAxisPara == null && this.CanUseNcAds())
                ncAxisPara = await NcAds.GetNcAxisParam(this.TcLogic.NcCncMcConfig.NcTcAdsClient, this.nNcAxisId);

            if (ncAxisPara != null)
                return posInDriveUnit * ncAxisPara.fEncScaleFactor;
            else
                return posInDriveUnit;
        }

        /// <summary>
        /// Reverses ConvertDrivePosToNcPos and rounds to the nearest integer, with Math.Round's
        /// default sending midpoints to the even value. Example: 1.0 / 0.001 gives 1000. A zero
        /// scale factor or missing parameters returns the rounded input.
        /// </summary>
        internal async Task<long> ConvertNcPosToDrivePos(double valueInNc, NcAds.NCADS_AXISPARAM_STRUCT ncAxisPara = null)
        {
            if (ncAxisPara == null && this.CanUseNcAds())
                ncAxisPara = await NcAds.GetNcAxisParam(this.TcLogic.NcCncMcConfig.NcTcAdsClient, this.nNcAxisId);
                        
            if (ncAxisPara != null && ncAxisPara.fEncScaleFactor != 0)
            {
                return (long)Math.Round(valueInNc / ncAxisPara.fEncScaleFactor);
            }
            else
            {
                return (long)Math.Round(valueInNc);
            }
        }

        TcSmTreeItem ncItem = null;
        /// <summary>
        /// False when NC ADS can't be used or no parameters come back; otherwise any nonzero
        /// bEncIsInverse means inverted.
        /// </summary>
        internal async Task<bool> IsNcEncInverse()
        {
            if (this.CanUseNcAds())
            {
                var ncAxisPara = await NcAds.GetNcAxisParam(this.TcLogic.NcCncMcConfig.NcTcAdsClient, this.nNcAxisId);
                return ncAxisPara != null ? ncAxisPara.bEncIsInverse != 0 : false;
            }
            return false;
        }
        #endregion
    } // c:PositionOffsetViewModel
}
