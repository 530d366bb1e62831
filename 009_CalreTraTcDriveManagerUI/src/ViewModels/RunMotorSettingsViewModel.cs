/*
 * Backs the second run-motor page for one inverter channel: it holds the drive's controller gain
 * groups, operates the linked NC axis through NcAds, and hosts a scope chart. Init builds the gain
 * groups. RefreshView then resolves the linked NC axis id, decides which groups show, refreshes
 * them, prepares the NC function view model, starts a 500 ms polling timer and rebuilds the scope
 * view if its chart setup changed. Each timer tick reads enable, busy, dynamics, error and
 * position from the axis. NC commands are gated by CanEnableNcAxis and report ADS error codes into
 * NcErrorDetail. Dispose stops polling and recording, then releases the scope adapter and its
 * host.
 */
using System;
using JetBrains.Annotations;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows.Threading;
using CalreTra.TcBaseData;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;
using CalreTra.TcDriveManagerUI.Helper;
using CalreTra.TcDriveManagerUI.Views;
using Privalix.TcDriveUICommon.ViewModels;
using Microsoft.Win32;
using Privalix.TcDriveManager2.ScopeAdapter;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class RunMotorSettingsViewModel : DMBaseViewModel
    {
        /// <summary>
        /// Set by Init only when the drive tree item is an inverter channel. Its ChnId is the axis
        /// index for every gain parameter, and it decides which NC link property triggers a
        /// refresh.
        /// </summary>
        private DMInverterChannelType drvChannel;

        /// <summary>
        /// Display names offered in ScopeViewTemplates. The selected string is compared against
        /// these by value to pick the NC or drive-process-data chart setup, and to choose the NC or
        /// PDO postfix of saved scope project files.
        /// </summary>
        private const string ScopeViewNcTempleteName = "NC template";
        private const string ScopeViewDriveProcessTempleteName = "Drive process data template";

        /// <summary>
        /// Kept as fields so SetParaViewExVisibleAndEnabled can toggle them. The voltage-mode group
        /// stays null unless the product revision matches the ELJP74xx pattern, which is why each
        /// use checks for null.
        /// </summary>
        private DMParaViewModelExCollectorViewModel paraViewExCollPosCtrl;
        private DMParaViewModelExCollectorViewModel paraViewExCollVeloCtrl;
        private DMParaViewModelExCollectorViewModel paraViewExCollVeloCtrlVoltageModel;
        private DMParaViewModelExCollectorViewModel paraViewExCollTorCtrl;

        /// <summary>
        /// Delegates to the main constructor with no parent view model, so the base receives null.
        /// </summary>
        public RunMotorSettingsViewModel()
            : this(null)
        {
        }

        /// <summary>
        /// NC axis linked to this channel, resolved on each RefreshView. While it is null,
        /// CanEnableNcAxis is false and OnSelectedNcFuncStartModeChanged does nothing.
        /// </summary>
        private TcSmTreeItem ncItem;

        private DispatcherTimer ncAxisStateChecker;
        private bool hasNcAxisOnlineState;
        private double? dNcAxisPosOnline;
        
        /// <summary>
        /// Item id of the linked NC axis, passed to every NcAds call. It is -1 while the linked
        /// tree item cannot be found.
        /// </summary>
        private int nNcAxisId = -1;
        /// <summary>
        /// Polling period in milliseconds, truncated to int when the timer is created. Changing it
        /// afterwards does not affect an existing timer, because the interval is only set at
        /// creation.
        /// </summary>
        private double ncStateCheckerInterval = 500;
        private TreeItem curNcTreeItem;
        /// <summary>
        /// Remembers, across the begin and end phases of ChangeToCompatibleType, that polling was
        /// running, so the end phase knows to restart it.
        /// </summary>
        private bool bCurNcAxisStateCheckerTimerOn = false;
        /// <summary>
        /// Set by StopNcAxisStateChecker and checked at the end of a tick. This way a stop
        /// requested while a tick is awaiting is not undone by that tick's own restart.
        /// </summary>
        private bool ncAxisStateCheckerStopped = false;

        private bool isNcOpSupported = true;

        private DMParaViewModelExCollectorViewModel selectedParaViewEx;

        private executeGoOnCommand goOnDelegate;
        private ICommand goOnCommand;
        private String ori_seletedScopeViewTemplate;
        private String seletedScopeViewTemplate;
        private ICommand setSeletedScopeViewTemplateCommand;

        private ITcDM2ScopeView scopeViewAdapter;
        private WindowsFormsHost winFormHost;
        private ICommand refrechScopeTemplateCommand;
        /// <summary>
        /// The setup last applied to the scope adapter (a Clone of it), or null after a reset or a
        /// failure. CheckAndRefreshScopeView compares a freshly fetched setup against it to decide
        /// whether to rebuild.
        /// </summary>
        private DMScopeChartWrapper curDmChartWrapper;

        private bool isNcEnabled;
        private ICommand setIsNcAxisEnabledCommand;

        private bool isNcManualEnabled;
        private ObservableCollection<DMNcManualButtonViewModel> ncManualButtonCol;
        private bool isStopPressed;
        private bool isResetPressed;
        private bool isNcAxisBusy;

        private string selectedNcFuncStartMode;
        private List<DMNcFuncViewModel> NcFuncVMlist = new List<DMNcFuncViewModel>();
        private DMNcFuncViewModel selNcFuncVM;

        private bool triggerScopeView;

        private bool hasNcError;
        private string ncErrorDetail = string.Empty;

        private int? nNcAxisErrStateCode;
        private bool hasNcAxisErr;
        private string ncAxisErrStateDes;
        /// <summary>
        /// True from a successful reversing-sequence start until StopNcAxisFunc completes, or until
        /// the start fails with an ADS error. While it is true, the polling tick enables the manual
        /// buttons only when the axis is not busy.
        /// </summary>
        private bool isNcAxisFuncRuning;

        private NcAxisSetActPosMode selNcAxisSetActPosMode = NcAxisSetActPosMode.Absolute;

        private bool isNcAxisPosLagMonitoring;
        private ICommand setIsNcAxisPosLagMonitoringCommand;
        private int nNcAxisDynamicInPercent;
        private ICommand changeNcAxisDynamicInPercentCommand;
        /// <summary>
        /// Set by BeginSetNcAxisDynamicInPercentCommand and cleared at the end of
        /// SetNcAxisDynamicInPercent. While it is set, polling does not overwrite
        /// NcAxisDynamicInPercent with the value derived from the axis.
        /// </summary>
        private bool beginSetNcAxisDynamicInPercent = false;
        private ICommand beginSetNcAxisDynamicInPercentCommand;

        private bool isNcPCtrlActive;
        private string isNcPCtrlActiveInfo;

        public RunMotorSettingsViewModel([CanBeNull] DMBaseViewModel parentVM)
            : base(parentVM)
        {
            // The adapter lives as long as this view model: ScopeViewControlHost hosts its
            // control, and Dispose disposes it.
            scopeViewAdapter = new ScopeViewAdapter();

            this.Name = "Run motor: step 2";

            this.ScopeViewTemplates = new ObservableCollection<string>();
            this.ScopeViewTemplates.Add(ScopeViewNcTempleteName);
            this.ScopeViewTemplates.Add(ScopeViewDriveProcessTempleteName);

            this.NcDMScopeViewAxisVMs = new ObservableCollection<DMScopeViewAxisViewModel>();

            StartRecordScopeCommand = new RelayCommand((p) => StartScopeRecord());
            StopRecordScopeCommand = new RelayCommand((p) => StopScopeRecord());
            SaveRecordScopeCommand = new RelayCommand((p) => SaveScopeRecord());

            AddScopeViewProjectEnabled = true;
            AddScopeViewProjectCommand = new RelayCommand((p) => AddScopeProject());

            // StopNcAxis and ResetNcAxis catch their own exceptions and turn ADS codes into
            // NcErrorDetail, so the commands do not surface errors themselves.
            StopNcAxisCommand = new RelayCommand(async (p) => await StopNcAxis());
            ResetNcAxisCommand = new RelayCommand(async (p) => await ResetNcAxis());

            // Only the reversing sequence is offered. Setting SelectedNcFuncStartMode here runs
            // OnSelectedNcFuncStartModeChanged, which does nothing yet because ncItem is still
            // null; RefreshView calls it again once the axis is resolved.
            this.NcFunctionStartModes = new ObservableCollection<String>();
            this.NcFunctionStartModes.Add(DMNcFuncViewModel.NcFunc_ReversingSequence);
            this.SelectedNcFuncStartMode = DMNcFuncViewModel.NcFunc_ReversingSequence;
            this.StartNcAxisFuncCommand = new RelayCommand(async (p) => await StartNcAxisFunc());
            this.StopNcAxisFuncCommand = new RelayCommand(async (p) => await StopNcAxisFunc());

            this.NcAxisSetActPosModes = new ObservableCollection<NcAxisSetActPosMode>();
            this.NcAxisSetActPosModes.Add(NcAxisSetActPosMode.Absolute);
            this.NcAxisSetActPosModes.Add(NcAxisSetActPosMode.Relative);
            this.SetNcAxisActualPositionCommand = new RelayCommand(async (p) => await SetNcAxisActualPosition());
            this.NewActualPos = new DMNcFuncParaViewModel("NewPosiotn");

            this.AccelerationTime = new DMNcFuncParaViewModel("AccelerationTime");
            this.AccelerationTime.DisplayName = "Acceleration time";
            this.AccelerationTime.DisplayUnit = "s";
            // The default is set before the handler is attached, so constructing the view model
            // sends nothing to the axis. Later DisplayValue changes recompute and write
            // acceleration, deceleration and jerk through SetNcAxisDynamic.
            this.AccelerationTime.DisplayValue = "1";
            this.AccelerationTime.PropertyChanged += AccelerationTime_PropertyChanged;

            this.NcPCtrlKv = new DMNcFuncParaViewModel("NcPCtrlKv");
            this.NcPCtrlKv.DisplayName = "Kv";
            this.NcPCtrlKv.DisplayUnit = "1/s";
            // Same order as for AccelerationTime: the default of 1 is set before subscribing, and
            // only later DisplayValue changes write the gain to the NC position gain parameter.
            this.NcPCtrlKv.DisplayValue = "1";
            this.NcPCtrlKv.PropertyChanged += NcPCtrlKv_PropertyChanged;
        }


        [DllImport("User32.dll")]
        public static extern int SetThreadDpiAwarenessContext(IntPtr dpiContext);
        /// <summary>
        /// Builds the gain groups only when DrvLogic is set after base.Init and the tree item is an
        /// inverter channel; otherwise ParaViewEx stays unset. Each group's collection is
        /// initialised with this view model only after all groups exist.
        /// </summary>
        public override void Init(DriveLogic driveLogic, IDriveTree idriveTree)
        {
            base.Init(driveLogic, idriveTree);

            if (this.DrvLogic != null && idriveTree is DMInverterChannelType)
            {
                this.drvChannel = (idriveTree as DMInverterChannelType);
                initRunMotorSettings(ParentVM);
                foreach (DMParaViewModelExCollectorViewModel eachParaViewEx in ParaViewEx)
                {
                    eachParaViewEx.ParaViewExColl.Init(this);
                }
            }
        }

        /// <summary>
        /// Creates the gain groups in display order: position, velocity, optional velocity in
        /// voltage mode, then torque. Each parameter gets the channel id as its axis index; a null
        /// channel leaves the index null. The first group, the position controller, becomes the
        /// selection.
        /// </summary>
        private void initRunMotorSettings(DMBaseViewModel parentVM)
        {
            int? nAxisID = null;
            if (this.drvChannel != null)
            {
                nAxisID = this.drvChannel.ChnId;
            }

            this.ParaViewEx = new ObservableCollection<DMParaViewModelExCollectorViewModel>();

            paraViewExCollPosCtrl = new DMParaViewModelExCollectorViewModel("Position controller");
            paraViewExCollPosCtrl.ParaViewExColl.AddParaViewModelEx(new ParaViewModelEx("PositionControl_Kv", nAxisID) { DisplayName = "Kv" });
            this.ParaViewEx.Add(paraViewExCollPosCtrl);

            paraViewExCollVeloCtrl = new DMParaViewModelExCollectorViewModel("Velocity controller");
            paraViewExCollVeloCtrl.ParaViewExColl.AddParaViewModelEx(new ParaViewModelEx("VelocityControl_Kp", nAxisID) { DisplayName = "Kp" });
            paraViewExCollVeloCtrl.ParaViewExColl.AddParaViewModelEx(new ParaViewModelEx("VelocityControl_Tn", nAxisID) { DisplayName = "Tn" });
            this.ParaViewEx.Add(paraViewExCollVeloCtrl);

            // The voltage-mode velocity group exists only for product revisions matching the
            // ELJP74xx pattern. SetParaViewExVisibleAndEnabled later decides whether it or the
            // normal velocity group is shown.
            if (Regex.IsMatch(this.DrvData.ProductRevision, DriveLogic.ELJP74xx))
            {
                paraViewExCollVeloCtrlVoltageModel = new DMParaViewModelExCollectorViewModel("Velocity controller (voltage mode)");
                paraViewExCollVeloCtrlVoltageModel.ParaViewExColl.AddParaViewModelEx(new ParaViewModelEx("VelocityControl_Kp_VoltageMode", nAxisID) { DisplayName = "Kp" });
                paraViewExCollVeloCtrlVoltageModel.ParaViewExColl.AddParaViewModelEx(new ParaViewModelEx("VelocityControl_Tn_VoltageMode", nAxisID) { DisplayName = "Tn" });
                this.ParaViewEx.Add(paraViewExCollVeloCtrlVoltageModel);
            }

            paraViewExCollTorCtrl = new DMParaViewModelExCollectorViewModel("Torque controller");
            paraViewExCollTorCtrl.ParaViewExColl.AddParaViewModelEx(new ParaViewModelEx("TorqueControl_Kp", nAxisID) { DisplayName = "Kp" });
            paraViewExCollTorCtrl.ParaViewExColl.AddParaViewModelEx(new ParaViewModelEx("TorqueControl_Tn", nAxisID) { DisplayName = "Tn" });
            this.ParaViewEx.Add(paraViewExCollTorCtrl);

            SelectedParaViewEx = ParaViewEx[0];
        }

        /// <summary>
        /// Exposes the resolved axis id, which is -1 when no NC tree item was found.
        /// </summary>
        internal int NcAxisId { get { return this.nNcAxisId; } }

        /// <summary>
        /// Creates the timer once and wires the tick handler, so StartNcAxisStateChecker can call
        /// this every time. A DispatcherTimer ticks on the dispatcher of the thread that created
        /// it, so the handler can update bound properties directly.
        /// </summary>
        private void InitNcAxisStateChecker()
        {
            if (this.ncAxisStateChecker == null)
            {
                this.ncAxisStateChecker = new DispatcherTimer();
                this.ncAxisStateChecker.Interval = new TimeSpan(0, 0, 0, 0, (int)this.ncStateCheckerInterval);
                this.ncAxisStateChecker.Tick += ncAxisStateChecker_Tick;
            }
        }

        private async void ncAxisStateChecker_Tick(object sender, EventArgs e)
        {
            try
            {
                // The timer is stopped before any await, so a slow ADS round trip cannot let a
                // second tick start while this one is still running.
                this.ncAxisStateChecker?.Stop();

                // CanEnableNcAxis is computed and has no setter, so it is re-raised on every tick
                // for bindings to pick up changes in online state or the NC link.
                this.RaisePropertyChanged("CanEnableNcAxis");
                var isNcAxisEnabled = await GetIsNcAxisEnabled();
                this.IsNcAxisEnabled = isNcAxisEnabled;

                // Reads position-lag monitoring, the dynamic percentage, Kv and the resulting
                // acceleration time; it returns early when the axis cannot be enabled.
                await RefreshDynamic(true);

                if (this.CanEnableNcAxis && this.TcLogic != null)
                {
                    var busy = await NcAds.IsNcAxisBusy(TcLogic.NcCncMcConfig.NcTcAdsClient, this.nNcAxisId);
                    // A null busy result leaves IsNcAxisBusy and IsNcManualEnabled unchanged.
                    // Otherwise the manual buttons follow the enable state, but while a reversing
                    // sequence runs they are enabled only when the axis is idle. For example,
                    // enabled and busy gives false.
                    if (busy.HasValue)
                    {
                        IsNcAxisBusy = (bool)busy;

                        IsNcManualEnabled = this.IsNcAxisEnabled;
                        if (isNcAxisFuncRuning)
                        {
                            IsNcManualEnabled = !IsNcAxisBusy;
                        }
                    }

                    var stateOnline = await NcAds.GetNcAxisStateOnline(TcLogic.NcCncMcConfig.NcTcAdsClient, this.nNcAxisId);
                    await SetNcAxisStateOnline(stateOnline);

                    // The timer is restarted only here, and not after a stop requested meanwhile. If
                    // the axis cannot be enabled, or any step throws, polling stays stopped until
                    // StartNcAxisStateChecker is called again.
                    if (!this.ncAxisStateCheckerStopped)
                        this.ncAxisStateChecker?.Start();
                }
                else
                {
                    await SetNcAxisStateOnline(null);
                }
            }
            catch (Exception)
            {
            }
        }

        public bool HasNcAxisOnlineState
        {
            get { return this.hasNcAxisOnlineState; }
            set { SetProperty(ref this.hasNcAxisOnlineState, value, "HasNcAxisOnlineState"); }
        }

        /// <summary>
        /// Reads the axis online state. When a state is returned, its nError feeds NcAxisErrState
        /// and the same structure is used to read the position; otherwise both the error code and
        /// the position are set to null. When the axis cannot be enabled, nothing is changed.
        /// </summary>
        private async Task SetNcAxisStateOnline(NcAds.NCADS_AXISSTATE_ONLINESTRUCT2 nCADS_AXISSTATE_ONLINESTRUCT2)
        {
            if (CanEnableNcAxis && this.TcLogic != null)
            {
                var stateOnline = await NcAds.GetNcAxisStateOnline(TcLogic.NcCncMcConfig.NcTcAdsClient, this.nNcAxisId);

                HasNcAxisOnlineState = stateOnline != null;
                if (HasNcAxisOnlineState)
                {
                    SetNcErrStateCode(stateOnline.nError);
                    var dPosOnlink = await NcAds.GetNcAxisPositionOnline(TcLogic.NcCncMcConfig.NcTcAdsClient, this.nNcAxisId, stateOnline);
                    SetNcAxisPositionOnline(dPosOnlink);
                }
                else
                {
                    SetNcErrStateCode(null);
                    SetNcAxisPositionOnline(null);
                }
            }
        }

        /// <summary>
        /// Raises NcAxisPositionOnline only on a real change: null to value, value to null, or two
        /// values differing by at least double.Epsilon, which any two different finite doubles do.
        /// For example, 10.0 then 10.0 raises nothing, while 10.0 then 10.0001 raises once.
        /// </summary>
        private void SetNcAxisPositionOnline(double? dPosOnline)
        {
            if (CanEnableNcAxis)
            {
                if ((dPosOnline == null && dNcAxisPosOnline != null) || (dPosOnline != null && dNcAxisPosOnline == null) ||
                    (dPosOnline != null && dNcAxisPosOnline != null && Math.Abs((double)dPosOnline - (double)dNcAxisPosOnline) >= double.Epsilon))
                {
                    this.dNcAxisPosOnline = dPosOnline;
                    RaisePropertyChanged("NcAxisPositionOnline");
                }
            }
        }

        /// <summary>
        /// Formats with four decimals in invariant culture, so 12.34567 gives "Online position:
        /// 12.3457". It returns null while no position has been read.
        /// </summary>
        public String NcAxisPositionOnline
        {
            get
            {
                if (this.dNcAxisPosOnline != null)
                {
                    return String.Format("Online position: {0}", ((double)this.dNcAxisPosOnline).ToString("0.0000", CultureInfo.InvariantCulture));
                }

                return null;
            }
        }

        /// <summary>
        /// Clears the stopped flag before starting, so the tick's own restart is allowed again.
        /// </summary>
        public void StartNcAxisStateChecker()
        {
            InitNcAxisStateChecker();
            this.ncAxisStateCheckerStopped = false;
            if (this.ncAxisStateChecker != null)
            {
                this.ncAxisStateChecker.Start();
            }
           
        }

        /// <summary>
        /// The flag is set first because Stop cannot affect a tick that is already awaiting; the
        /// flag is what prevents that tick from restarting the timer.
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
        /// Stops polling and recording before disposing the scope adapter, then disposes the host
        /// that may contain the adapter's control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            this.StopNcAxisStateChecker();
            StopScopeRecord();
            if (scopeViewAdapter != null)
            {
                scopeViewAdapter.Dispose();
            }
            if (winFormHost != null)
            {
                winFormHost.Dispose();
            }
        }

        /// <summary>
        /// Returns false when the base refresh fails or any step throws, reporting the exception.
        /// With no TcLogic it returns true without touching the NC axis or the scope. ncItem,
        /// curNcTreeItem and nNcAxisId must be resolved before OnSelectedNcFuncStartModeChanged and
        /// the polling timer use them.
        /// </summary>
        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            if (! await base.RefreshView(eRequestMode))
            {
                return false;
            }
            try
            {
                if (this.TcLogic != null)
                {
                    // Only the first refresh picks a template: the NC template is selected and
                    // applied, and later refreshes keep whatever is selected.
                    if (this.SeletedScopeViewTemplate == null)
                    {
                        this.SeletedScopeViewTemplate = ScopeViewNcTempleteName;
                        await SetScopeViewTemplete();
                    }

                    // Looks up the NC axis linked to this channel's I/O path and channel id. A
                    // null anywhere in the chain leaves ncItem null, and nNcAxisId then falls back
                    // to -1.
                    ncItem = TcLogic.NcCncMcConfig?.GetLinkedNcCncMcAxis(drvChannel.TcLink.IoItemPathName, drvChannel.ChnId)?.SmTreeItem;

                    curNcTreeItem = ncItem?.GetTreeItem();
                    nNcAxisId = curNcTreeItem != null ? curNcTreeItem.ItemId : -1;
                    
                    await SetParaViewExVisibleAndEnabled();
                    // Only visible groups are re-read from the drive; hidden groups keep the
                    // values they already had.
                    foreach (DMParaViewModelExCollectorViewModel item in this.ParaViewEx)
                    {
                        if (item.IsVisible)
                        {
                            await item.ParaViewExColl.RefreshView(eRequestMode, false);
                        }
                    }

                    this.OnSelectedNcFuncStartModeChanged();

                    StartNcAxisStateChecker();

                    await CheckAndRefreshScopeView();
                }
                return true;
            }
            catch (Exception ex)
            {
                this.WriteReport(ex);
            }

            return false;
        }

        /// <summary>
        /// In the beginning phase, polling is paused if it was running. Any other phase restarts it
        /// if it was paused here. A checker that was never started, or was already stopped, is left
        /// as it is.
        /// </summary>
        public override void ChangeToCompatibleType(ChangeToCompatibleTypeState state)
        {
            base.ChangeToCompatibleType(state);
            if (state == ChangeToCompatibleTypeState.Bigining)
            {
                if (this.ncAxisStateChecker != null && !this.ncAxisStateCheckerStopped)
                {
                    this.bCurNcAxisStateCheckerTimerOn = true;
                     StopNcAxisStateChecker();
                }
            }
            else
            {
                if (this.bCurNcAxisStateCheckerTimerOn)
                {
                    StartNcAxisStateChecker();
                }
            }
        }

        /// <summary>
        /// With an EL74xx helper, sinusoidal or field-oriented BLDC commutation shows the normal
        /// velocity and torque groups and hides the voltage-mode group. Any other commutation type
        /// reverses this. The position group's visibility is not touched here.
        /// </summary>
        private async Task SetParaViewExVisibleAndEnabled()
        {
            if (Regex.IsMatch(this.DrvData.ProductRevision, DriveLogic.ELJP74xx) && this.TcLogic != null &&
                this.TcLogic.TcDriveHelper is EL74xxTcHelper)
            {
                var enCommutationType = ((EL74xxTcHelper)this.TcLogic.TcDriveHelper).GetBLDCCommutationType(DrvTree, WhichValue.SetValue);
                var bBLDCControlMode = enCommutationType == EL74xxTcHelper.BLDCCommutationType.eBLDCCommutationSinusoidal
                    || enCommutationType == EL74xxTcHelper.BLDCCommutationType.eBLDCCommutationFieldOriented;

                if (paraViewExCollVeloCtrl != null)
                {
                    paraViewExCollVeloCtrl.IsVisible = bBLDCControlMode;
                }
                if (paraViewExCollVeloCtrlVoltageModel != null)
                {
                    paraViewExCollVeloCtrlVoltageModel.IsVisible = !bBLDCControlMode;
                }
                if (paraViewExCollTorCtrl != null)
                {
                    paraViewExCollTorCtrl.IsVisible = bBLDCControlMode;
                }
            }

            // IsNcPCtrlActive is set true whenever GetIsDrvivePCtrlActive returns false, which
            // includes offline and read failures. The drive's position group is then disabled with
            // its info text, and the NC info text is cleared; the reverse happens when the drive
            // reports position control.
            var isDrivePCtrlActive = await GetIsDrvivePCtrlActive();
            IsNcPCtrlActive = !isDrivePCtrlActive;

            if (paraViewExCollPosCtrl != null)
            {
                paraViewExCollPosCtrl.IsEnabled = !IsNcPCtrlActive;
                paraViewExCollPosCtrl.Info = paraViewExCollPosCtrl.IsEnabled ? string.Empty : Strings.Since_the_drive_operation_mode;
                IsNcPCtrlActiveInfo = IsNcPCtrlActive ? string.Empty : Strings.Since_the_NC_has_no_position_c;
            }
        }

        /// <summary>
        /// Refreshes only for online, run-mode and NC link changes. The link property is filtered
        /// by channel (A for id 0, B for id 1), so a link change on the other channel is ignored.
        /// </summary>
        public override async Task OnDMDriveStatusChanged(TcDMDriveStatus tcDMDriveStatus, string statusProp)
        {
            if (tcDMDriveStatus != null &&
                (statusProp == "IsDriveOnline" || statusProp == "IsTcInRunMode" ||
                (statusProp == "LinkedTcNcItemPathChnA" && drvChannel.ChnId == 0) || (statusProp == "LinkedTcNcItemPathChnB" && drvChannel.ChnId == 1)))
            {
                await RefreshView(TcDMRefreshMode.Normal);
            }
        }

        /// <summary>
        /// Fetches the chart setup for the selected template and rebuilds the scope view only when
        /// Equals says it differs from curDmChartWrapper. isEqual starts false, so two null setups
        /// also reset the control; with no TcLogic the fetched setup is null.
        /// </summary>
        private async Task CheckAndRefreshScopeView()
        {
                try
                {
                    var isEqual = false;
                    DMScopeChartWrapper dmChartWrapper = null;
                    if (this.TcLogic != null)
                    {
                        if (this.SeletedScopeViewTemplate == ScopeViewDriveProcessTempleteName)
                        {
                            dmChartWrapper = await TcLogic.GetDriveScopeChartWrapper(this.drvChannel);
                            // The acquisition is updated only while the drive is online; offline,
                            // the setup is compared as fetched.
                            if (this.DrvData.Status.IsDriveOnline)
                            {
                                TcLogic.UpdateDriveScopeChartWrapperAcquisition(dmChartWrapper);
                            }
                        }
                        else if (this.SeletedScopeViewTemplate == ScopeViewNcTempleteName)
                        {
                            dmChartWrapper = TcLogic.GetNcScopeChartWrapper(this.drvChannel);
                        }
                    }

                    if (curDmChartWrapper != null && dmChartWrapper == null)
                    {
                        isEqual = false;
                    }
                    if (curDmChartWrapper == null && dmChartWrapper != null)
                    {
                        isEqual = false;
                    }
                    if (curDmChartWrapper != null && dmChartWrapper != null)
                    {
                        isEqual = curDmChartWrapper.Equals(dmChartWrapper);
                    }
                    if (!isEqual)
                    {
                        ResetScopeViewControl();
                        RefreshScopeViewSettings(dmChartWrapper);
                    }
                }
                catch (Exception ex)
                {
                    WriteReport(ex);
                }
        }

        /// <summary>
        /// Writes every gain group, visible or not, in display order. The first failure stops the
        /// remaining downloads, and the method returns false without reporting the error.
        /// </summary>
        public override async Task<bool> Download()
        {
            if (base.CanIgnoreRefreshView() || DrvLogic == null)
            {
                return false;
            }

            try
            {
                foreach (var item in ParaViewEx)
                {
                    await item.ParaViewExColl.Download(false);
                }
                return true;
            }
            catch
            {
            }

            return false;
        }

        public ObservableCollection<DMParaViewModelExCollectorViewModel> ParaViewEx { get; private set; }

        public DMParaViewModelExCollectorViewModel SelectedParaViewEx
        {
            get { return this.selectedParaViewEx; }
            set
            {
                this.SetProperty(ref this.selectedParaViewEx, value, "SelectedParaViewEx");
            }
        }

        /// <summary>
        /// Must be called before GoOnCommand executes, because the command calls the delegate
        /// without a null check.
        /// </summary>
        public void setGoOnDelegate(executeGoOnCommand dele)
        {
            this.goOnDelegate = dele;
        }

        public ICommand GoOnCommand
        {
            get
            {
                if (this.goOnCommand == null)
                {
                    this.goOnCommand = new RelayCommand((p) => 
                    {
                        goOnDelegate(this);
                    });
                }
                return this.goOnCommand;
            }
        }

        public ObservableCollection<string> ScopeViewTemplates { get; private set; }
        /// <summary>
        /// ori_seletedScopeViewTemplate follows every change made through this setter; it is the
        /// value that the selection command's error path writes back and re-announces.
        /// </summary>
        public string SeletedScopeViewTemplate
        {
            get { return this.seletedScopeViewTemplate; }
            set
            {
                if (this.SetProperty(ref this.seletedScopeViewTemplate, value, "SeletedScopeViewTemplate"))
                {
                    this.ori_seletedScopeViewTemplate = this.seletedScopeViewTemplate;
                }
            }
        }

        public ICommand SetSeletedScopeViewTemplateCommand
        {
            get
            {
                if (setSeletedScopeViewTemplateCommand == null)
                {
                    // By the time this runs, the setter has already stored the new template. On
                    // failure the value in ori_seletedScopeViewTemplate is written back and the
                    // change is raised, so the selector re-reads it. A null or empty backup skips
                    // this step.
                    setSeletedScopeViewTemplateCommand = new RelayCommand(
                    async (p) =>
                    {
                        try
                        {
                            await SetScopeViewTemplete();
                        }
                        catch
                        {
                            if (!String.IsNullOrEmpty(this.ori_seletedScopeViewTemplate))
                            {
                                this.seletedScopeViewTemplate = this.ori_seletedScopeViewTemplate;
                                this.RaisePropertyChanged("SeletedScopeViewTemplate");
                            }
                        }
                    });
                }

                return setSeletedScopeViewTemplateCommand;
            }
        }

        public ObservableCollection<DMScopeViewAxisViewModel> NcDMScopeViewAxisVMs { get; set; }

        /// <summary>
        /// Created lazily and reused. The adapter's control is attached only when the host has no
        /// child and the control is a WinForms UserControl. ResetScopeViewControl detaches it, and
        /// RefreshScopeViewSettings raises this property so the getter runs again and reattaches
        /// it.
        /// </summary>
        public WindowsFormsHost ScopeViewControlHost
        {
            get
            {
                if(winFormHost == null)
                {
                    winFormHost = new System.Windows.Forms.Integration.WindowsFormsHost();
                }

                try
                {
                    if (winFormHost.Child == null)
                    {
                        if (scopeViewAdapter?.Control != null && scopeViewAdapter.Control is System.Windows.Forms.UserControl)
                        {
                            System.Windows.Forms.UserControl ctrl = scopeViewAdapter.Control as System.Windows.Forms.UserControl;
                            if (ctrl != null)
                            {
                                winFormHost.Child = ctrl;
                            }
                        }
                    }
                }
                catch(Exception ex)
                {
                    WriteReport(ex);
                }

                return winFormHost;
            }
        }

        /// <summary>
        /// Clearing curDmChartWrapper makes the next CheckAndRefreshScopeView treat any fetched
        /// setup as new. The catch only rethrows, so failures reach the handler in
        /// SetSeletedScopeViewTemplateCommand.
        /// </summary>
        private async Task SetScopeViewTemplete()
        {
            try
            {
                ResetScopeViewControl();
                curDmChartWrapper = null;
                if (this.seletedScopeViewTemplate == ScopeViewNcTempleteName)
                {
                    SetScopeViewWithNcTemplate();
                }
                if (this.seletedScopeViewTemplate == ScopeViewDriveProcessTempleteName)
                {
                    await SetScopeViewWithDriveProcessdataTemplete();
                }
                this.RaisePropertyChanged("CanEnableNcAxis");
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Resets the adapter's control and detaches it from the host, so the next read of
        /// ScopeViewControlHost attaches it again.
        /// </summary>
        private void ResetScopeViewControl()
        {
            this.scopeViewAdapter?.ResetControl();

            if (winFormHost?.Child != null)
            {
                winFormHost.Child = null;
            }
        }

        private void SetScopeViewWithNcTemplate()
        {
            try
            {
                DMScopeChartWrapper dmChartWrapper = this.TcLogic?.GetNcScopeChartWrapper(this.drvChannel);
                if (dmChartWrapper != null)
                {
                    RefreshScopeViewSettings(dmChartWrapper);
                }
            }
            catch (Exception ex)
            {
                this.WriteReport(ex);
            }
        }

        /// <summary>
        /// Turns the ADS server on if it is off. Then, if a chart setup exists, it asks whether to
        /// activate the configuration, optionally restarting in run mode; declining only shows a
        /// warning. Either way it then updates the acquisition and applies the setup if that
        /// succeeds, which is the only case that returns true. Errors are reported and return
        /// false.
        /// </summary>
        private async Task<bool> SetScopeViewWithDriveProcessdataTemplete()
        {
            bool ret = false;

            try
            {
                if (this.TcLogic != null)
                {
                    if(!this.TcLogic.IsEtherCATAdsServerEnabled())
                    {
                        this.TcLogic.EnableEtherCATAdsServer(true);
                    }

                    DMScopeChartWrapper dmChartWrapper = await TcLogic.GetDriveScopeChartWrapper(this.drvChannel);
                    if (dmChartWrapper != null)
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine("To ensure the correct data address and value, we recommend to activate the TwinCAT Configuration and restart the TwinCAT System.");
                        sb.Append("(NOTE! The ADS Server in all images of the EtherCAT master of this device has to be enabled. That will cause more data traffic.)");
                        DMSimpleSelectionWindow win = new DMSimpleSelectionWindow();
                        win.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        win.Title = "Run motor";
                        win.lblDescription.Text = sb.ToString();
                        win.lblDescription.FontSize = 16;
                        win.cmbSeletions.Visibility = Visibility.Collapsed;
                        win.chkOption.Visibility = Visibility.Visible;
                        win.chkOptionText.Text = "Restart TwinCAT System in Run Mode (Warning: e.g. the PLC and NC will be stopped)";
                        win.Owner = Application.Current.MainWindow;

                        win.ShowDialog();

                        if (win.DialogResult != null && (bool)win.DialogResult)
                        {
                            // Only ADS exceptions from activation are caught here, so the setup is
                            // still applied after a failed activation. Other exceptions go to the
                            // outer handler and skip applying the setup.
                            try
                            {
                                var blnReStartProject = win.chkOption.IsChecked != null && (bool)win.chkOption.IsChecked;
                                TcLogic.ActiveConfiguration(blnReStartProject);
                            }
                            catch (TwinCAT.Ads.AdsException ex)
                            {
                                WriteReport(ex);
                            }
                        }
                        else
                        {
                            sb.Clear();
                            sb.AppendLine("The process data may have the wrong address and/or invalid value!");
                            sb.AppendLine();
                            sb.Append("Once after your activate the TwinCAT Configuration and restart the TwinCAT System, please refresh the Scopeview template.");
                            MessageBox.Show(Application.Current.MainWindow, sb.ToString(), "Run motor", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }

                        // Reached whether or not the configuration was activated; the setup is
                        // applied only when the acquisition update reports success.
                        if (TcLogic.UpdateDriveScopeChartWrapperAcquisition(dmChartWrapper))
                        {
                            RefreshScopeViewSettings(dmChartWrapper);
                            ret = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.WriteReport(ex);
            }
            return ret;
        }

        public ICommand RefrechScopeTemplateCommand
        {
            get
            {
                if (refrechScopeTemplateCommand == null)
                {
                    refrechScopeTemplateCommand = new RelayCommand(
                        async (p) =>
                        {
                            await CheckAndRefreshScopeView();
                        });
                }

                return refrechScopeTemplateCommand;
            }
        }

        /// <summary>
        /// The old axis view models are cleared first, so a failed or empty setup leaves an empty
        /// axis list. On success, one view model is created per adapter axis, paired by name with
        /// the setup's axis, and a Clone of the setup is stored for later comparison. Any failure
        /// stores null, so the next check rebuilds.
        /// </summary>
        private void RefreshScopeViewSettings(DMScopeChartWrapper dmChartWrapper)
        {
            try
            {
                ResetNcDMScopeViewAxisVMs();

                if (dmChartWrapper != null && scopeViewAdapter != null)
                {
                    bool result = scopeViewAdapter.RefreshControlSettings(dmChartWrapper);
                    this.RaisePropertyChanged("ScopeViewControlHost");

                    if (result)
                    {
                        List<ITcDM2ScopeViewAxis> axes = scopeViewAdapter.GetAxes();
                        if (scopeViewAdapter != null)
                        {
                            foreach (ITcDM2ScopeViewAxis dm2Axis in axes)
                            {
                                DMScopeAxisWrapper dmAxisWrapper = dmChartWrapper.Axes.FirstOrDefault(a => a.Name == dm2Axis.Name);
                                DMScopeViewAxisViewModel dmScopeViewAxis = new DMScopeViewAxisViewModel(dm2Axis, dmAxisWrapper);
                                if (this.SeletedScopeViewTemplate == ScopeViewNcTempleteName)
                                {
                                    // In the NC template, only axes whose names begin with Torq
                                    // get the handler that reconfigures the NC chart when such an
                                    // axis is switched on.
                                    if (dmAxisWrapper.Name.StartsWith("Torq"))
                                    {
                                        dmScopeViewAxis.PropertyChanged += dmScopeViewAxis_PropertyChanged;
                                    }
                                }
                                NcDMScopeViewAxisVMs.Add(dmScopeViewAxis);
                            }
                        }

                        this.curDmChartWrapper = (DMScopeChartWrapper)dmChartWrapper.Clone();
                    }
                    else
                    {
                        this.curDmChartWrapper = null;
                    }
                }
                else
                {
                    this.curDmChartWrapper = null;
                }
            }
            catch (Exception ex)
            {
                this.curDmChartWrapper = null;
                this.WriteReport(ex);
            }
        }

        /// <summary>
        /// Unsubscribes before clearing, so discarded axis view models no longer call back into
        /// this view model.
        /// </summary>
        private void ResetNcDMScopeViewAxisVMs()
        {
            foreach (var item in NcDMScopeViewAxisVMs)
            {
                item.PropertyChanged -= dmScopeViewAxis_PropertyChanged;
            }
            this.NcDMScopeViewAxisVMs.Clear();
        }

        /// <summary>
        /// Acts only when a Torq axis is switched on in the NC template. EnsureNcScopeChartWrapper
        /// must return true, and a running record needs the user's consent to stop. The same
        /// activate-or-warn dialog as the drive process template then follows. Switching the axis
        /// off, or declining to stop, does nothing.
        /// </summary>
        private void dmScopeViewAxis_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (scopeViewAdapter?.Control != null && this.SeletedScopeViewTemplate == ScopeViewNcTempleteName &&
                sender is DMScopeViewAxisViewModel)
            {
                DMScopeViewAxisViewModel axisVM = (DMScopeViewAxisViewModel)sender;
                if (e.PropertyName == "IsEnabled")
                {
                    if (axisVM.Name.StartsWith("Torq"))
                    {
                        if (axisVM.IsEnabled)
                        {
                            var bRet = this.TcLogic?.EnsureNcScopeChartWrapper(this.drvChannel);
                            if (bRet != null && (bool)bRet)
                            {
                                var bRestart = true;
                                if (this.scopeViewAdapter.State == TcDM2ScopeViewState.Record)
                                {
                                    bRestart = MessageBoxResult.Yes == MessageBox.Show(Application.Current.MainWindow, string.Format("Scope has to be stopped to configure the axis '{0}'. Stop the record?", axisVM.Name), "Run motor", MessageBoxButton.YesNo, MessageBoxImage.Question);
                                }

                                if (bRestart)
                                {
                                    StopScopeRecord();

                                    StringBuilder sb = new StringBuilder();
                                    sb.Append("To ensure the correct data address and value, we recommend to activate the TwinCAT Configuration and restart the TwinCAT System.");
                                    DMSimpleSelectionWindow win = new DMSimpleSelectionWindow();
                                    win.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                                    win.Title = "Run motor";
                                    win.lblDescription.Text = sb.ToString();
                                    win.lblDescription.FontSize = 16;
                                    win.cmbSeletions.Visibility = Visibility.Collapsed;
                                    win.chkOption.Visibility = Visibility.Visible;
                                    win.chkOptionText.Text = "Restart TwinCAT System in Run Mode (Warning: e.g. the PLC and NC will be stopped)";
                                    win.Owner = Application.Current.MainWindow;

                                    win.ShowDialog();

                                    if (win.DialogResult != null && (bool)win.DialogResult)
                                    {
                                        try
                                        {
                                            var blnReStartProject = win.chkOption.IsChecked != null && (bool)win.chkOption.IsChecked;
                                            TcLogic.ActiveConfiguration(blnReStartProject);
                                        }
                                        catch (TwinCAT.Ads.AdsException ex)
                                        {
                                            WriteReport(ex);
                                        }
                                    }
                                    else
                                    {
                                        sb.Clear();
                                        sb.AppendLine("The process data may have the wrong address and/or invalid value!");
                                        MessageBox.Show(Application.Current.MainWindow, sb.ToString(), "Run motor", MessageBoxButton.OK, MessageBoxImage.Warning);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        public ICommand StartRecordScopeCommand { get; private set; }

        /// <summary>
        /// Does nothing without an adapter. Errors are reported rather than thrown, so callers such
        /// as StartNcAxisFunc continue.
        /// </summary>
        private void StartScopeRecord()
        {
            try
            {
                this.scopeViewAdapter?.StartRecord();
            }
            catch (Exception ex)
            {
                WriteReport(ex);
            }
        }

        public ICommand StopRecordScopeCommand { get; private set; }

        /// <summary>
        /// Errors are reported rather than thrown, so Dispose, StopNcAxisFunc and the Torq axis
        /// handler go on after a failed stop.
        /// </summary>
        private void StopScopeRecord()
        {
            try
            {
                this.scopeViewAdapter?.StopRecord();
            }
            catch (Exception ex)
            {
                WriteReport(ex);
            }
        }

        public ICommand SaveRecordScopeCommand { get; private set; }

        /// <summary>
        /// Saving is skipped without a message while recording. The dialog filter uses the
        /// adapter's data file extension for both the label and the pattern.
        /// </summary>
        private void SaveScopeRecord()
        {
            try
            {
                if (this.scopeViewAdapter?.State != TcDM2ScopeViewState.Record)
                {
                    SaveFileDialog saveFileDlg = new SaveFileDialog();
                    saveFileDlg.Title = "Save scope data file";
                    saveFileDlg.Filter = "Scope view data file (*." + this.scopeViewAdapter.FileExtenstion4Data + ")|*." + this.scopeViewAdapter.FileExtenstion4Data;
                    saveFileDlg.RestoreDirectory = true;

                    if (saveFileDlg.ShowDialog() == true)
                    {
                        this.scopeViewAdapter.SaveRecord(saveFileDlg.FileName);
                    }
                }
            }
            catch (Exception ex)
            {
                WriteReport(ex);
            }
        }

        public bool AddScopeViewProjectEnabled { get; set; }

        public ICommand AddScopeViewProjectCommand { get; private set; }

        /// <summary>
        /// Writes the current scope configuration into the user's Templates folder and passes the
        /// path to DrvLogic.AddScopeViewAction when it is set. The file name is drive name, channel
        /// text and NC or PDO postfix, with invalid file-name characters removed: a drive named
        /// "Axis:1" becomes "Axis1", and spaces stay. File.Create truncates any existing file of
        /// that name before SaveConfig writes it.
        /// </summary>
        private void AddScopeProject()
        {
            try
            {
                if (this.scopeViewAdapter != null)
                {
                    string tmpFolder = Environment.GetFolderPath(Environment.SpecialFolder.Templates);
                    Regex regInvalidFilename = new Regex(string.Format("[{0}]", Regex.Escape(new string(Path.GetInvalidFileNameChars()))), RegexOptions.Compiled);

                    String invName = DriveLogic.GetInvChnText(this.drvChannel.ChnId);
                    String driveTypePostfix = string.Empty;
                    if (this.seletedScopeViewTemplate == ScopeViewNcTempleteName)
                    {
                        driveTypePostfix = "NC";
                    }
                    else if (this.seletedScopeViewTemplate == ScopeViewDriveProcessTempleteName)
                    {
                        driveTypePostfix = "PDO";
                    }
                    string fileName = regInvalidFilename.Replace(string.Format("{0} {1} {2}", this.DrvData.Name, invName, driveTypePostfix),"")+ "." + this.scopeViewAdapter.FileExtenstion4Config;
                    string fullDstPath = Path.Combine(tmpFolder, fileName);
                    File.Create(fullDstPath).Close();
                    this.scopeViewAdapter.SaveConfig(fullDstPath);

                    if (this.DrvLogic.AddScopeViewAction != null)
                    {
                        this.DrvLogic.AddScopeViewAction(fullDstPath);
                    }
                }
            }
            catch (Exception ex)
            {
                WriteReport(ex);
            }
        }

        public bool IsNcAxisEnabled
        {
            get { return this.isNcEnabled; }
            set { this.SetProperty(ref this.isNcEnabled, value, "IsNcAxisEnabled"); }
        }

        public ICommand SetIsNcAxisEnabledCommand
        {
            get
            {
                if (this.setIsNcAxisEnabledCommand == null)
                {
                    this.setIsNcAxisEnabledCommand = new RelayCommand(async (p) => await SetIsNcAxisEnabled());
                }
                return this.setIsNcAxisEnabledCommand;
            }
        }

        /// <summary>
        /// Counts the axis as enabled only if the controller, forward feed and backward feed are
        /// all on and the override is non-zero. Any failure, or an axis that cannot be enabled,
        /// gives false.
        /// </summary>
        private async Task<bool> GetIsNcAxisEnabled()
        {
            try
            {
                if (this.CanEnableNcAxis && this.TcLogic != null)
                {
                    var axisEnable = await NcAds.GetNcAxisEnable(TcLogic.NcCncMcConfig.NcTcAdsClient, this.nNcAxisId);

                    return axisEnable.bController && axisEnable.bFeedBw && axisEnable.bFeedFw && axisEnable.nOverride_InPercent != 0;
                }
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Uses isNcEnabled, already set through IsNcAxisEnabled, as the requested state. The state
        /// is then read back, so the property shows what the axis reports even if it refused. On an
        /// ADS error the property is forced to false; other errors leave it as set.
        /// </summary>
        private async Task SetIsNcAxisEnabled()
        {
            try
            {
                this.NcErrorDetail = string.Empty;

                if (this.CanEnableNcAxis)
                {
                    NcAds.NCADS_AXISENABLE nCADS_AXISENABLE = new NcAds.NCADS_AXISENABLE();
                    nCADS_AXISENABLE.bController = this.isNcEnabled;
                    nCADS_AXISENABLE.bFeedFw = this.isNcEnabled;
                    nCADS_AXISENABLE.bFeedBw = this.isNcEnabled;
                    // 100 % override when enabling and 0 % when disabling; GetIsNcAxisEnabled
                    // treats a 0 % override as disabled.
                    nCADS_AXISENABLE.nOverride_InPercent = (uint)(this.isNcEnabled ? 100 : 0);

                    await NcAds.SetNcAxisEnable(this.TcLogic.NcCncMcConfig.NcTcAdsClient, this.nNcAxisId, nCADS_AXISENABLE);

                    var isNcAxisEnabled = await GetIsNcAxisEnabled();
                    this.isNcEnabled = isNcAxisEnabled;
                    this.OnPropertyChanged("IsNcAxisEnabled");
                }
            }
            catch (Exception exp)
            {
                if (refreshNcError(exp))
                {
                    this.isNcEnabled = false;
                    this.OnPropertyChanged("IsNcAxisEnabled");
                }
            }
        }

        /// <summary>
        /// True only when TcLogic is online with an NC ADS client, an NC item is linked, and that
        /// item's axis type is NC. Most NC commands and reads in this class check it before
        /// touching the axis.
        /// </summary>
        public bool CanEnableNcAxis
        {
            get
            {
                if (this.TcLogic != null && this.TcLogic.IsOnline() && this.TcLogic.NcCncMcConfig?.NcTcAdsClient != null && ncItem != null)
                {
                    string refMessage;
                    var type = this.TcLogic.NcCncMcConfig.GetNcCncMcAxisType(ncItem, out refMessage);
                    return type == NcCncMcAxisType.NC;
                }

                return false;
            }
        }

        public bool IsNcOperationSupported
        {
            get { return this.isNcOpSupported; }
            set { this.SetProperty(ref this.isNcOpSupported, value, "IsNcOperationSupported"); }
        }

        public bool IsNcManualEnabled
        {
            get { return this.isNcManualEnabled; }
            set { this.SetProperty(ref this.isNcManualEnabled, value, "IsNcManualEnabled"); }
        }

  
        public ObservableCollection<DMNcManualButtonViewModel> NcManualButtonCol
        {
            get
            {
                if (this.ncManualButtonCol == null)
                {
                    InitNcManualButtonCol();
                }

                return this.ncManualButtonCol;
            }
        }

        /// <summary>
        /// Reading the count creates the buttons if needed; there are four as created.
        /// </summary>
        public int NcManualButtonCount
        {
            get
            {
                return this.NcManualButtonCol.Count;
            }
        }

        /// <summary>
        /// Four jog buttons in the order fast minus, slow minus, slow plus and fast plus, bound to
        /// F1 through F4. Each carries the NC start type it uses and gets this view model as its
        /// owner.
        /// </summary>
        private void InitNcManualButtonCol()
        {
            this.ncManualButtonCol = new ObservableCollection<DMNcManualButtonViewModel>();

            this.ncManualButtonCol.Add(new DMNcManualButtonViewModel(this)
            {
                Text = "--",
                HotKey = new HotKey()
                {
                    KeyCode = 112,
                    Text = "F1",
                },
                NcStartType = NcAds.NC_STARTTYPE_ENDLESSMINUS_FASTMANUAL,
                Info = "Manual fast run with minus direction"
            });

            this.ncManualButtonCol.Add(new DMNcManualButtonViewModel(this)
            {
                Text = "-",
                HotKey = new HotKey()
                {
                    KeyCode = 113,
                    Text = "F2",
                },
                NcStartType = NcAds.NC_STARTTYPE_ENDLESSMINUS_SLOWMANUAL,
                Info = "Manual slow run with minus direction"
            });


            this.ncManualButtonCol.Add(new DMNcManualButtonViewModel(this)
            {
                Text = "+",
                HotKey = new HotKey()
                {
                    KeyCode = 114,
                    Text = "F3",
                },
                NcStartType = NcAds.NC_STARTTYPE_ENDLESSPLUS_SLOWMANUAL,
                Info = "Manual slow run with plus direction"
            });

            this.ncManualButtonCol.Add(new DMNcManualButtonViewModel(this)
            {
                Text = "++",
                HotKey = new HotKey()
                {
                    KeyCode = 115,
                    Text = "F4",
                },
                NcStartType = NcAds.NC_STARTTYPE_ENDLESSPLUS_FASTMANUAL,
                Info = "Manual fast run with plus direction"
            });
        }

        public bool IsStopPressed
        {
            get { return this.isStopPressed; }
            set { this.SetProperty(ref this.isStopPressed, value, "IsStopPressed"); }
        }

        public ICommand StopNcAxisCommand { get; private set; }

        /// <summary>
        /// Clears the previous error text first, so only an error from this stop is shown.
        /// </summary>
        internal async Task StopNcAxis()
        {
            try
            {
                this.NcErrorDetail = string.Empty;

                if (this.CanEnableNcAxis)
                {
                    await NcAds.StopNcAxis(this.TcLogic.NcCncMcConfig.NcTcAdsClient, this.nNcAxisId);
                }
            }
            catch (Exception exp)
            {
                refreshNcError(exp);
            }
        }

        public bool IsResetPressed
        {
            get { return this.isResetPressed; }
            set { this.SetProperty(ref this.isResetPressed, value, "IsResetPressed"); }
        }

        public ICommand ResetNcAxisCommand { get; private set; }

        /// <summary>
        /// Same pattern as StopNcAxis: clear the error, act only when the axis can be enabled, and
        /// report ADS codes through refreshNcError.
        /// </summary>
        internal async Task ResetNcAxis()
        {
            try
            {
                this.NcErrorDetail = string.Empty;

                if (this.CanEnableNcAxis)
                {
                    await NcAds.ResetNcAxis(this.TcLogic.NcCncMcConfig.NcTcAdsClient, this.nNcAxisId);
                }
            }
            catch (Exception exp)
            {
                refreshNcError(exp);
            }
        }

        public bool IsNcAxisBusy
        {
            get { return this.isNcAxisBusy; }
            set { this.SetProperty(ref this.isNcAxisBusy, value, "IsNcAxisBusy"); }
        }

        public ObservableCollection<string> NcFunctionStartModes { get; private set; }

        public string SelectedNcFuncStartMode
        {
            get { return this.selectedNcFuncStartMode; }
            set
            {
                if (this.SetProperty(ref this.selectedNcFuncStartMode, value, "SelectedNcFuncStartMode"))
                {
                    this.OnSelectedNcFuncStartModeChanged();
                }
            }
        }

        /// <summary>
        /// Looks the name up in the cache, ignoring case. Only the reversing sequence is created on
        /// demand, and it is cached so its parameter values survive later refreshes. Any other
        /// unknown name gives null.
        /// </summary>
        private DMNcFuncViewModel GetNcFuncViewModel(string ncFuncName)
        {
            var ncFuncVM = this.NcFuncVMlist.FirstOrDefault(n => string.Compare(n.FuncName, ncFuncName, true) == 0);

            if (ncFuncVM == null && ncFuncName == DMNcFuncViewModel.NcFunc_ReversingSequence)
            {
                this.NcFuncVMlist.Add(ncFuncVM = new DMNcFuncReversingSequenceViewModel());
            }

            return ncFuncVM;
        }

        public DMNcFuncViewModel SelectedNcFuncVM { get { return this.selNcFuncVM; } }

        /// <summary>
        /// Needs ncItem, so it does nothing before RefreshView has resolved the axis. For the
        /// reversing sequence it copies the axis unit to both positions and to the velocity (with
        /// /s), and clamps the target velocity to the axis maximum: 800 with a maximum of 500
        /// becomes 500. SelectedNcFuncVM is raised only when a different instance is selected, and
        /// exceptions are ignored.
        /// </summary>
        private void OnSelectedNcFuncStartModeChanged()
        {
            try
            {
                if (this.ncItem != null)
                {

                    var ncFuncVM = this.GetNcFuncViewModel(this.selectedNcFuncStartMode);

                    if (ncFuncVM != null)
                    {
                        var isFuncVMChanged = ncFuncVM != this.selNcFuncVM;
                        this.selNcFuncVM = ncFuncVM;

                        if (this.selNcFuncVM is DMNcFuncReversingSequenceViewModel)
                        {
                            var revSeqVM = this.selNcFuncVM as DMNcFuncReversingSequenceViewModel;

                            string unit = this.curNcTreeItem != null ? this.curNcTreeItem.NcAxisDef.AxisParam.Unit : string.Empty;
                            double? dTop = null;
                            if (this.curNcTreeItem != null && this.curNcTreeItem.NcAxisDef.AxisParam.Velo != null)
                            {
                                dTop = this.curNcTreeItem.NcAxisDef.AxisParam.Velo.Maximum;
                            }
                            revSeqVM.DMFuncParaVMTagetPos1.DisplayUnit = unit;
                            revSeqVM.DMFuncParaVMTagetVelo.DisplayUnit = unit + "/s";

                            double veloValue = dTop != null ? Math.Min((double)dTop, revSeqVM.DMFuncParaVMTagetVelo.Value) : revSeqVM.DMFuncParaVMTagetVelo.Value;
                            revSeqVM.DMFuncParaVMTagetVelo.DisplayValue = veloValue.ToString(CultureInfo.InvariantCulture);

                            // When the axis has no velocity parameters, dTop is null and
                            // String.Format shows it as empty text.
                            revSeqVM.DMFuncParaVMTagetVelo.ValueInfo = String.Format(Strings.Max_allowed_velocity_0_1, dTop, unit + "/s");

                            revSeqVM.DMFuncParaVMTagetPos2.DisplayUnit = unit;
                        }

                        if (isFuncVMChanged)
                        {
                            this.RaisePropertyChanged("SelectedNcFuncVM");
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// When set, starting and stopping the reversing sequence also starts and stops scope
        /// recording.
        /// </summary>
        public bool TriggerScopeViewStartStop
        {
            get { return this.triggerScopeView; }
            set { this.SetProperty(ref this.triggerScopeView, value, "TriggerScopeViewStartStop"); }
        }

        public bool HasNcError
        {
            get { return this.hasNcError; }
            set { this.SetProperty(ref this.hasNcError, value, "HasNcError"); }
        }

        /// <summary>
        /// HasNcError follows the text: any non-empty detail sets it, and setting an empty string
        /// clears it.
        /// </summary>
        public string NcErrorDetail
        {
            get { return this.ncErrorDetail; }
            set
            {
                if (this.SetProperty(ref this.ncErrorDetail, value, "NcErrorDetail"))
                {
                    this.HasNcError = !string.IsNullOrEmpty(this.ncErrorDetail);
                }
            }
        }

        /// <summary>
        /// Returns true only when the exception carries an ADS error code. The detail then shows
        /// the localized prefix, the code as at least four hex digits (18 shows as 0x0012), and its
        /// NC description. Callers use the return value to decide whether to roll back their own
        /// state.
        /// </summary>
        internal bool refreshNcError(Exception exp)
        {
            try
            {
                int? nErrCode = TwinCATLogic.CheckAndGetAdsErrorCode(exp);
                if (nErrCode != null)
                {
                    this.NcErrorDetail = string.Format(Strings.Error_code + ": 0x{0:X4}\r\n{1}", nErrCode, NcAds.GetNcErrorDescription((int)nErrCode));
                    return true;
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Raises NcAxisErrState only when the code changes. Null means no online state was read,
        /// and 0 means no axis error.
        /// </summary>
        private void SetNcErrStateCode(int? nErrCode)
        {
            if (this.nNcAxisErrStateCode != nErrCode)
            {
                this.nNcAxisErrStateCode = nErrCode;
                this.RaisePropertyChanged("NcAxisErrState");
            }
        }

        public bool HasNcAxisError
        {
            get { return this.hasNcAxisErr; }
            set { this.SetProperty(ref this.hasNcAxisErr, value, "HasNcAxisError"); }
        }

        /// <summary>
        /// The getter also updates HasNcAxisError and NcAxisErrorDescrition, so those two change
        /// only when this property is read. It returns text only for a non-zero code, formatted in
        /// hex like refreshNcError: 255 gives 0x00FF.
        /// </summary>
        public string NcAxisErrState
        {
            get
            {
                if (this.nNcAxisErrStateCode != null)
                {
                    this.HasNcAxisError = this.nNcAxisErrStateCode != 0;
                    if (this.HasNcAxisError)
                    {
                        this.NcAxisErrorDescrition = NcAds.GetNcErrorDescription((int)this.nNcAxisErrStateCode);
                        return string.Format(Strings.NC_Axis_error + ": 0x{0:X4}", this.nNcAxisErrStateCode);
                    }
                }

                return null;
            }
        }

        public string NcAxisErrorDescrition
        {
            get { return this.ncAxisErrStateDes; }
            set { this.SetProperty(ref this.ncAxisErrStateDes, value, "NcAxisErrorDescrition"); }
        }

        public ICommand StartNcAxisFuncCommand { get; private set; }

        /// <summary>
        /// Starts only the reversing sequence, reading both target positions, the velocity and the
        /// idle time from the function view model. It then marks the function running, which makes
        /// polling tie manual jogging to the busy flag, and starts recording if
        /// TriggerScopeViewStartStop is set. If the start fails with an ADS error, the running flag
        /// is cleared.
        /// </summary>
        private async Task StartNcAxisFunc()
        {
            try
            {
                this.NcErrorDetail = string.Empty;

                if (this.CanEnableNcAxis && this.SelectedNcFuncStartMode == DMNcFuncViewModel.NcFunc_ReversingSequence &&
                    this.selNcFuncVM != null && this.selNcFuncVM is DMNcFuncReversingSequenceViewModel)
                {
                    DMNcFuncReversingSequenceViewModel ncFuncRevSeqVM = this.selNcFuncVM as DMNcFuncReversingSequenceViewModel;

                    double fTargetPosition1 = ncFuncRevSeqVM.DMFuncParaVMTagetPos1.Value;
                    double fTargetPosition2 = ncFuncRevSeqVM.DMFuncParaVMTagetPos2.Value;
                    double fVelo = ncFuncRevSeqVM.DMFuncParaVMTagetVelo.Value;
                    double fIdleTime = ncFuncRevSeqVM.DMFuncParaVMIdleTime.Value;

                    await NcAds.StartNcAxisFuncReversing(this.TcLogic.NcCncMcConfig.NcTcAdsClient, this.nNcAxisId, fTargetPosition1, fTargetPosition2, fVelo, fIdleTime);

                    this.isNcAxisFuncRuning = true;
                    if (this.triggerScopeView)
                    {
                        this.StartScopeRecord();
                    }
                }
            }
            catch (Exception exp)
            {
                if (refreshNcError(exp))
                {
                    this.isNcAxisFuncRuning = false;
                }
            }
        }

        public ICommand StopNcAxisFuncCommand { get; private set; }

        /// <summary>
        /// Stops the axis the same way as StopNcAxis, but also clears the running flag and, when
        /// triggering is on, stops recording. An exception from the stop skips both.
        /// </summary>
        private async Task StopNcAxisFunc()
        {
            try
            {
                this.NcErrorDetail = string.Empty;

                if (this.CanEnableNcAxis)
                {
                    await NcAds.StopNcAxis(this.TcLogic.NcCncMcConfig.NcTcAdsClient, this.nNcAxisId);

                    this.isNcAxisFuncRuning = false;
                    if (this.triggerScopeView)
                    {
                        this.StopScopeRecord();
                    }
                }
            }
            catch (Exception exp)
            {
                refreshNcError(exp);
            }
        }

        public ObservableCollection<NcAxisSetActPosMode> NcAxisSetActPosModes { get; private set; }

        public NcAxisSetActPosMode SelectedNcAxisSetActPosMode
        {
            get { return this.selNcAxisSetActPosMode; }
            set
            {
                this.SetProperty(ref this.selNcAxisSetActPosMode, value, "SelectedNcAxisSetActPosMode");
            }
        }

        public ICommand SetNcAxisActualPositionCommand { get; set; }

        /// <summary>
        /// The selected mode is passed as its numeric enum value, together with the value of
        /// NewActualPos.
        /// </summary>
        private async Task SetNcAxisActualPosition()
        {
            try
            {
                this.NcErrorDetail = string.Empty;

                if (this.CanEnableNcAxis)
                {
                    await NcAds.SetNcAxisActaulPosition(this.TcLogic.NcCncMcConfig.NcTcAdsClient, this.nNcAxisId, (uint)this.selNcAxisSetActPosMode, this.NewActualPos.Value);
                }
            }
            catch (Exception exp)
            {
                refreshNcError(exp);
            }

        }

        public DMNcFuncParaViewModel NewActualPos { get; private set; }

        public bool IsNcAxisPosLagMonitoring
        {
            get { return this.isNcAxisPosLagMonitoring; }
            set { this.SetProperty(ref this.isNcAxisPosLagMonitoring, value, "IsNcAxisPosLagMonitoring"); }
        }

        /// <summary>
        /// Lag monitoring counts as on only when the parameter reads exactly 1; null, any other
        /// value or an error gives false.
        /// </summary>
        private async Task<bool> GetIsNcAxisPosLagMonitoring()
        {
            try
            {
                if (this.CanEnableNcAxis)
                {
                    var nResult = await NcAds.GetNcAxisParamUInt16(TcLogic.NcCncMcConfig.NcTcAdsClient, this.nNcAxisId, NcAds.NCIDXO_AXP_ENABLEPOSDIFF);

                    return nResult != null && (int?)nResult == 1;
                }
            }
            catch (Exception)
            {
            }

            return false;
        }

        public ICommand SetIsNcAxisPosLagMonitoringCommand
        {
            get
            {
                if (this.setIsNcAxisPosLagMonitoringCommand == null)
                {
                    this.setIsNcAxisPosLagMonitoringCommand = new RelayCommand(async (p) => await SetIsNcAxisPosLagMonitoring());
                }
                return this.setIsNcAxisPosLagMonitoringCommand;
            }
        }
        /// <summary>
        /// Writes 1 or 0 from the field already set through IsNcAxisPosLagMonitoring, then reads
        /// the parameter back; any error turns the field off. The notification is raised in every
        /// case, so the bound control shows the result.
        /// </summary>
        private async Task SetIsNcAxisPosLagMonitoring()
        {
            try
            {
                if (this.CanEnableNcAxis)
                {
                    ushort targetVal = (ushort)((this.isNcAxisPosLagMonitoring) ? 1 : 0);
                    await NcAds.SetNcAxisParamUint16(TcLogic.NcCncMcConfig.NcTcAdsClient, this.nNcAxisId, NcAds.NCIDXO_AXP_ENABLEPOSDIFF, targetVal);
                    var isPosLagMonitoring = await GetIsNcAxisPosLagMonitoring();
                    this.isNcAxisPosLagMonitoring = isPosLagMonitoring;
                }
            }
            catch (Exception)
            {
                this.isNcAxisPosLagMonitoring = false;
            }

            this.OnPropertyChanged("IsNcAxisPosLagMonitoring");
        }

        public DMNcFuncParaViewModel AccelerationTime { get; private set; }

        /// <summary>
        /// Recomputes acceleration, deceleration and jerk from the new time and the current dynamic
        /// percentage; ADS errors appear in NcErrorDetail.
        /// </summary>
        private async void AccelerationTime_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                if (sender is DMNcFuncParaViewModel && e.PropertyName == "DisplayValue")
                    await SetNcAxisDynamic(this.nNcAxisDynamicInPercent, true);
            }
            catch (Exception exp)
            {
                refreshNcError(exp);
            }
        }

        /// <summary>
        /// Reads lag monitoring, the dynamic percentage (unless an edit is in progress) and Kv. It
        /// then derives the acceleration time as (2 - dynamic/100) * vmax / acc: 50 %, vmax 1000
        /// and acc 1500 give 1.5 * 1000 / 1500 = 1.0 s. Only bAccel true computes a time, and a
        /// non-positive result leaves AccelerationTime unchanged.
        /// </summary>
        private async Task RefreshDynamic(bool bAccel)
        {
            if (CanEnableNcAxis == false)
                return;

            this.isNcAxisPosLagMonitoring = await GetIsNcAxisPosLagMonitoring();
            RaisePropertyChanged("IsNcAxisPosLagMonitoring");

            if (beginSetNcAxisDynamicInPercent == false)
            {
                this.nNcAxisDynamicInPercent = await GetNcAxisDynamicInPercent(true);
                RaisePropertyChanged("NcAxisDynamicInPercent");
            }

            if (this.NcPCtrlKv != null)
            {
                var kv = await GetNcPCtrlKv();
                if (kv != null)
                {
                    // A failed read returns null and keeps the last Kv shown.
                    this.NcPCtrlKv.Value = (double)kv;
                }
            }

            double factor = 2.0 - (this.nNcAxisDynamicInPercent / 100.0);

            double? fVMax = await NcAds.GetNcAxisParamDouble(TcLogic.NcCncMcConfig.NcTcAdsClient, this.nNcAxisId, NcAds.NCIDXO_AXP_VELOMAXIMUM);
            double? fAcceleration = await NcAds.GetNcAxisParamDouble(TcLogic.NcCncMcConfig.NcTcAdsClient, this.nNcAxisId, NcAds.NCIDXO_AXP_ACC);

            if (fVMax != null && fAcceleration != null)
            {
                double fTimeChange = 0;

                if (bAccel == true)
                {
                    fTimeChange = factor * (double)fVMax / (double)fAcceleration;
                    if (fTimeChange > 0)
                    {
                        AccelerationTime.Value = fTimeChange;
                    }
                }
            }
        }

        public int NcAxisDynamicInPercent
        {
            get { return this.nNcAxisDynamicInPercent; }
            set { this.SetProperty(ref this.nNcAxisDynamicInPercent, value, "NcAxisDynamicInPercent"); }
        }

        public ICommand SetNcAxisDynamicInPercentCommand
        {
            get
            {
                if (this.changeNcAxisDynamicInPercentCommand == null)
                {
                    this.changeNcAxisDynamicInPercentCommand = new RelayCommand(async (p) => await SetNcAxisDynamicInPercent());
                }
                return this.changeNcAxisDynamicInPercentCommand;
            }
        }

        /// <summary>
        /// Marks the start of an edit, so polling stops overwriting the percentage until
        /// SetNcAxisDynamicInPercent finishes.
        /// </summary>
        public ICommand BeginSetNcAxisDynamicInPercentCommand
        {
            get
            {
                if (this.beginSetNcAxisDynamicInPercentCommand == null)
                {
                    this.beginSetNcAxisDynamicInPercentCommand = new RelayCommand((p) => beginSetNcAxisDynamicInPercent = true);
                }
                return this.beginSetNcAxisDynamicInPercentCommand;
            }
        }

        /// <summary>
        /// Writes dynamics for the chosen percentage, then derives the percentage again from the
        /// written parameters, so the shown value is the one the axis reports. The notification and
        /// the end of the edit happen even on error.
        /// </summary>
        private async Task SetNcAxisDynamicInPercent()
        {
            try
            {
                this.NcErrorDetail = string.Empty;

                await SetNcAxisDynamic(this.nNcAxisDynamicInPercent, true);
                this.nNcAxisDynamicInPercent = await GetNcAxisDynamicInPercent(true);
            }
            catch (Exception exp)
            {
                refreshNcError(exp);
            }
            this.RaisePropertyChanged("NcAxisDynamicInPercent");
            beginSetNcAxisDynamicInPercent = false;
        }

        /// <summary>
        /// Inverse of the time formula in RefreshDynamic: acc = factor * vmax / t and jerk =
        /// (factor/f)^2 * f * vmax / t^2, with factor = 2 - n/100 and f = factor - 1. For n 50,
        /// vmax 1000 and t 1 s: factor 1.5, f 0.5, acc 1500, jerk 9 * 0.5 * 1000 = 4500.
        /// Acceleration and deceleration get the same value. A zero time, or bAccel false, writes
        /// nothing and gives false.
        /// </summary>
        private async Task<bool> SetNcAxisDynamic(int nDynamic, bool bAccel)
        {
            if (CanEnableNcAxis == false)
                return false;
       
            double factor = 2.0 - (nDynamic / 100.0);

            double? fVMax = await NcAds.GetNcAxisParamDouble(TcLogic.NcCncMcConfig.NcTcAdsClient, this.nNcAxisId, NcAds.NCIDXO_AXP_VELOMAXIMUM);
            if (fVMax != null)
            {
                double fTimeChange = 0;
                double fAcceleration = 0, fJerk = 0;

                if(bAccel == true)
                {
                    fTimeChange = AccelerationTime.Value;
                    if (fTimeChange > 0)
                    {
                        fAcceleration = factor * (double)fVMax / fTimeChange;

                        double f = factor - 1;
                        // f is positive only for a dynamic below 100 %. At 100, factor/f would
                        // divide by zero, so nothing is written and the method returns false.
                        if (f > 0)
                        {
                            double factorf = factor / f;
                            fJerk = factorf * factorf * f * (double)fVMax / (fTimeChange * fTimeChange);

                            await NcAds.SetNcAxisParamDouble(TcLogic.NcCncMcConfig.NcTcAdsClient, this.nNcAxisId, NcAds.NCIDXO_AXP_ACC, fAcceleration);
                            await NcAds.SetNcAxisParamDouble(TcLogic.NcCncMcConfig.NcTcAdsClient, this.nNcAxisId, NcAds.NCIDXO_AXP_DEC, fAcceleration);
                            await NcAds.SetNcAxisParamDouble(TcLogic.NcCncMcConfig.NcTcAdsClient, this.nNcAxisId, NcAds.NCIDXO_AXP_JERK, fJerk);

                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Recovers the percentage from acc, vmax and jerk: t = vmax/acc - acc/jerk, f43 = vmax/acc
        /// - t (which equals acc/jerk), and percent = 100 * (1 - f43 / (f43 + t)). For acc 1500,
        /// vmax 1000 and jerk 4500, t = 0.667 - 0.333 = 0.333 and f43 = 0.333, giving factor 0.5
        /// and about 50 after the int cast truncates. A zero jerk, negative t, missing value or
        /// error gives 0, and a negative f43 gives 99.
        /// </summary>
        private async Task<int> GetNcAxisDynamicInPercent(bool bAccel)
        {
            int nDynamic = 0;
            try
            {
                uint nIdx = NcAds.NCIDXO_AXP_ACC;
                if (bAccel != true)
                    nIdx = NcAds.NCIDXO_AXP_DEC;

                if (this.CanEnableNcAxis)
                {
                    {
                        double? fAccel = await NcAds.GetNcAxisParamDouble(TcLogic.NcCncMcConfig.NcTcAdsClient, this.nNcAxisId, nIdx);
                        double? fVMax = null;
                        if (fAccel != null)
                        {
                            fVMax = await NcAds.GetNcAxisParamDouble(TcLogic.NcCncMcConfig.NcTcAdsClient, this.nNcAxisId, NcAds.NCIDXO_AXP_VELOMAXIMUM);
                            if (fVMax != null)
                            {
                                double? fJerk = await NcAds.GetNcAxisParamDouble(TcLogic.NcCncMcConfig.NcTcAdsClient, this.nNcAxisId, NcAds.NCIDXO_AXP_JERK);
                                if (fJerk != null)
                                {
                                    if ((double)fJerk != 0)
                                    {
                                        double TimeChange = (double)fVMax / (double)fAccel - (double)fAccel / (double)fJerk;
                                        if (TimeChange >= 0)
                                        {
                                            double f43 = (double)fVMax / (double)fAccel - TimeChange;
                                            if (f43 >= 0)
                                            {
                                                double factor = 1.0 - (f43 / (f43 + TimeChange));

                                                // The cap keeps results at 99 %, inside the range
                                                // for which SetNcAxisDynamic still writes values.
                                                if (factor >= 0.99)
                                                {
                                                    factor = 0.99;
                                                }

                                                nDynamic = (int)(100.0 * factor);
                                            }
                                            else
                                            {
                                                nDynamic = 99;
                                            }
                                        }
                                        else
                                        {
                                            nDynamic = 0;
                                        }
                                    }
                                }

                            }

                        }
                    }
                }
            }
            catch
            {
            }
            return nDynamic;
        }

        public bool IsNcPCtrlActive
        {
            get { return this.isNcPCtrlActive; }
            set { this.SetProperty(ref this.isNcPCtrlActive, value, "IsNcPCtrlActive"); }
        }

        public string IsNcPCtrlActiveInfo
        {
            get { return this.isNcPCtrlActiveInfo; }
            set { this.SetProperty(ref this.isNcPCtrlActiveInfo, value, "IsNcPCtrlActiveInfo"); }
        }

        /// <summary>
        /// Checked only while the drive is online. The flagged operation-mode parameters have their
        /// actual values read. The active operation mode id then indexes
        /// operationModeParaDataTuplelist to pick the parameter passed to CheckIfDrivePCtrlActive.
        /// Offline, no flagged parameters, or any error gives false.
        /// </summary>
        private async Task<bool> GetIsDrvivePCtrlActive()
        {
            try
            {
                if (this.DrvData.Status.IsDriveOnline)
                {
                    var p0List = this.TcLogic.GetOfflineParameterlist();
                    var operationModeParaDataTuplelist = this.TcLogic.GetOperationModeParameters(this.drvChannel, p0List);

                    var operationModeParaDataList = new List<ParaData>();
                    foreach (var tuple in operationModeParaDataTuplelist)
                    {
                        if (tuple.Item2)
                        {
                            operationModeParaDataList.Add(tuple.Item1);
                        }
                    }

                    if (operationModeParaDataList != null && operationModeParaDataList.Count > 0)
                    {
                        await this.TcLogic.UpdateActValues(operationModeParaDataList, this.drvChannel.ChnId);
                        var nActiveOperationModeId = await TcLogic.GetActiveOperationModeId(this.drvChannel);

                        return TcLogic.CheckIfDrivePCtrlActive(this.drvChannel, operationModeParaDataTuplelist[nActiveOperationModeId].Item1);
                    }
                }
            }
            catch
            {
            }

            return false;
        }

        public DMNcFuncParaViewModel NcPCtrlKv { get; private set; }

        /// <summary>
        /// Any DisplayValue change is written directly to the NC position gain parameter;
        /// SetNcPCtrlKv handles its own errors.
        /// </summary>
        private async void NcPCtrlKv_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is DMNcFuncParaViewModel && e.PropertyName == "DisplayValue")
                await SetNcPCtrlKv(((DMNcFuncParaViewModel)sender).Value);
        }

        /// <summary>
        /// Write errors, including those from a missing TcLogic or NC client, are ignored.
        /// </summary>
        private async Task<bool> SetNcPCtrlKv(double dNcPCtrlKv)
        {
            try
            {
                await NcAds.SetNcAxisParamDouble(TcLogic.NcCncMcConfig.NcTcAdsClient, this.nNcAxisId, NcAds.NCIDXO_AXP_GAINPOS, dNcPCtrlKv);
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Returns null on any failure, so RefreshDynamic keeps the last Kv.
        /// </summary>
        private async Task<double?> GetNcPCtrlKv()
        {
            try
            {
                return await NcAds.GetNcAxisParamDouble(TcLogic.NcCncMcConfig.NcTcAdsClient, this.nNcAxisId, NcAds.NCIDXO_AXP_GAINPOS);
            }
            catch
            {
            }
            return null;
        }


    }
}
