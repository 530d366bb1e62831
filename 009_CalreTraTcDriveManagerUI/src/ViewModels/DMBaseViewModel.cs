/*
 * Base view model for the drive manager's pages. Pages form a chain through ParentVM, and Init
 * binds each page to one drive and copies TcLogic from its parent. Drive status changes are
 * marshalled onto the UI dispatcher, where they refresh the banner and the enabled state. A
 * DispatcherTimer polls the TwinCAT system state, stopping itself during each tick and restarting
 * only if no stop was requested. A change to a compatible drive type pauses that timer, drops
 * TcLogic, and later gets it back. Refresh and download are skipped while this page or any
 * ancestor is hidden, and selection changes go up to the root page when nobody is listening
 * locally.
 */
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;
using CalreTra.TcDriveManagerUI.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class DMBaseViewModel : ObservableObject, IPageViewModel, IDisposable, ITcReportable
    {
        #region private

        /// <summary>
        /// Set only when the Bigining step of a compatible-type change stopped a running status
        /// timer. Completed restarts the timer only when this flag is set, and SetIsOnScreen skips
        /// its refresh while it is set.
        /// </summary>
        private bool needToStopTimerDueToChangeToCompatibleType = false;
        /// <summary>
        /// Holds the delay started by Bigining so that Completed can await it. It starts as a
        /// finished task, so a Completed without an earlier timer stop does not wait.
        /// </summary>
        private Task changeToCompatibleTypeWait = DMUtil.CompletedTask;
        /// <summary>
        /// When true, each timer tick also calls RefreshView in AutoUpload mode. The timer itself
        /// is not started by this flag.
        /// </summary>
        private bool isAutoUpload = false;
        private bool isOnScreen = true;
        /// <summary>
        /// Starts true, and the tick handler restarts the timer only while it is false. Only
        /// StartDrvStatusChecker clears it.
        /// </summary>
        private bool bShouldStopDrvStatusCheckTimer = true;
        /// <summary>
        /// Timer period in milliseconds. It is cut to an int when turned into a TimeSpan, so 500
        /// gives a 500 ms tick and 250.7 gives 250 ms.
        /// </summary>
        private double drvStatusCheckerInterval = 500;

        #endregion

        /// <summary>
        /// Creates a root page with no parent. Such a page gets TcLogic from DrvLogic only through
        /// ChangeToCompatibleType, or from a derived class.
        /// </summary>
        public DMBaseViewModel()
            : this(null)
        {
        }
        private bool isEnabled = true;
        private string pageInfo = string.Empty;
        private PrivalixBannerViewModel privalixBanner;
        /// <summary>
        /// Created on the first call to StartDrvStatusChecker, so it stays null until the status
        /// checker is started.
        /// </summary>
        private DispatcherTimer drvStatusCheckTimer;


        /// <summary>
        /// The parent is used to inherit TcLogic in Init, to walk up the chain for visibility
        /// checks and lookups, and as the target of selection forwarding.
        /// </summary>
        public DMBaseViewModel(DMBaseViewModel parentVM)
        {
            this.ParentVM = parentVM;
        }

        public DMBaseViewModel ParentVM { get; private set; }

        public DriveRefType DrvRef { get; set; }

        public DriveLogic DrvLogic { get; set; }

        public IDriveTree DrvTree { get; set; }

        public TcDMDrive DrvData { get; private set; }

        public TwinCATLogic TcLogic { get; protected set; }

        /// <summary>
        /// Read-only because changes must go through SetIsOnScreen, which also refreshes a page
        /// that comes back on screen.
        /// </summary>
        public bool IsOnScreen
        {
            get
            {
                return isOnScreen;
            }
        }

        /// <summary>
        /// Refreshes only on a change from false to true, and not while a compatible-type change
        /// holds the timer stopped. Any exception from the refresh is swallowed.
        /// </summary>
        public async Task SetIsOnScreen(bool value)
        {
            try
            {
                if (isOnScreen != value)
                {
                    isOnScreen = value;

                    if (isOnScreen && !needToStopTimerDueToChangeToCompatibleType)
                    {
                        await RefreshView(TcDMRefreshMode.Normal);
                    }
                }
            }
            catch
            {
            }
        }

        internal ReactLeavingPageState ReactLeavingPageState { get; set; }

        /// <summary>
        /// The base page never blocks leaving. Derived pages can override this to ask the user
        /// first.
        /// </summary>
        public virtual async Task<bool> CanLeavePage(LeavingPageMode levingPageMode)
        {
            return await Task.FromResult(true);
        }

        /// <summary>
        /// The parent's TcLogic must already be set when a child's Init runs, because it is copied
        /// here once; a parent with no TcLogic leaves the child's null. When LookupDriveRef returns
        /// null, DrvData stays null and no status subscription is made, so RefreshEnable and
        /// CheckAndPreparePhaseForScan cannot act.
        /// </summary>
        public virtual void Init(DriveLogic driveLogic, IDriveTree idrvTree)
        {
            this.DrvLogic = driveLogic;
            this.DrvTree = idrvTree;

            this.DrvRef = this.DrvLogic.LookupDriveRef(idrvTree);

            this.TcLogic = this.ParentVM?.TcLogic;

            if (this.DrvRef != null)
            {
                this.DrvData = this.DrvRef.Data;

                DrvData.Status.ValueChanged += Status_ValueChanged;
            }

            // Becomes the default source for both WriteReport overloads whenever they get no
            // source of their own.
            ReportSrc = DriveLogic.GetReportSrc(DrvTree);
        }

        #region tc

        /// <summary>
        /// Used as the banner's phase-change callback. It returns true only when WriteSlaveState
        /// returns 0. Unknown phase names, a null or nonzero result, missing TcLogic or DrvTree,
        /// and exceptions all give false, and only exceptions are reported.
        /// </summary>
        async Task<bool> ChangeEtherCATPhase(string phase)
        {
            try
            {
                if (TcLogic != null && DrvTree != null)
                {
                    ushort? ecState = null;

                    // The comparison ignores case, so "PreOp", "preop" and "PREOP" all select the
                    // same state.
                    if (string.Compare(phase, "init", true) == 0)
                    {
                        ecState = EcAdsDef.EC_DEVICE_STATE_INIT;
                    }
                    else if (string.Compare(phase, "boot", true) == 0)
                    {
                        ecState = EcAdsDef.EC_DEVICE_STATE_BOOTSTRAP;
                    }
                    else if (string.Compare(phase, "preop", true) == 0)
                    {
                        ecState = EcAdsDef.EC_DEVICE_STATE_PREOP;
                    }
                    else if (string.Compare(phase, "safeop", true) == 0)
                    {
                        ecState = EcAdsDef.EC_DEVICE_STATE_SAFEOP;
                    }
                    else if (string.Compare(phase, "op", true) == 0)
                    {
                        ecState = EcAdsDef.EC_DEVICE_STATE_OP;
                    }
                    else if (string.Compare(phase, "clear error", true) == 0)
                    {
                        ecState = EcAdsDef.EC_DEVICE_STATE_CLEARERROR;
                    }

                    if (ecState != null)
                    {
                        long? retErr = await TcLogic.WriteSlaveState(ecState.Value);

                        // A null result counts as failure just like a nonzero one, so only an
                        // explicit 0 reaches the success path.
                        if (retErr != null && retErr.Value == 0)
                        {
                            if (PrivalixBanner != null)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteReport(ex);
            }

            return false;
        }

        /// <summary>
        /// Drive status can change on a worker thread. This handler moves the work onto the UI
        /// dispatcher before touching bound properties.
        /// </summary>
        private void Status_ValueChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                // Invoking on a dispatcher that is shutting down would throw or hang, so status
                // changes during application exit are dropped.
                if (Application.Current.Dispatcher.HasShutdownStarted || Application.Current.Dispatcher.HasShutdownFinished)
                {
                    return;
                }

                // As a delegate at Send priority (what Invoke(Action) does): the dispatcher returns at
                // the handler's first await either way, and Mono's dispatcher has only these overloads.
                Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, (Action)(async () =>
                {
                    await OnDMDriveStatusChanged((TcDMDriveStatus)sender, e.PropertyName);
                }));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs the action synchronously either way. Off the UI thread, the caller blocks until the
        /// dispatcher has run it at Send priority.
        /// </summary>
        internal void DispatchIfNecessary(Action action)
        {
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, action);
            }
            else
            {
                action();
            }
        }

        /// <summary>
        /// Reads the banner field, not the property, so a status change never creates the banner.
        /// The base ignores statusProp, which lets derived pages filter by it.
        /// </summary>
        public virtual async Task OnDMDriveStatusChanged(TcDMDriveStatus tcDMDriveStatus, string statusProp)
        {
            if (DrvLogic != null && privalixBanner != null)
            {
                privalixBanner.RefreschStatus(DrvTree, DrvData, DrvLogic.GetAxisStateText(DrvTree, DrvData));
                RefreshEnable();
            }

            await DMUtil.CompletedTask;
        }

        /// <summary>
        /// A page is enabled only when the drive has a description file and a linked IO item. Each
        /// missing condition adds two lines to DisabledInfo, so both failing give four lines. With
        /// no DrvData or Status, nothing is changed.
        /// </summary>
        public virtual void RefreshEnable()
        {
            if (DrvData != null && DrvData.Status != null)
            {
                IsEnabled = !DrvData.Status.NoDescription && DrvData.Status.IsTcIoItemLinked;
                if (!IsEnabled)
                {
                    StringBuilder sb = new StringBuilder();

                    if (DrvData.Status.NoDescription)
                    {
                        sb.AppendLine(Strings.No_description_file);
                        sb.AppendLine(Strings.See_TwinCAT_Drive_Manager_2_ou);
                    }

                    if (!DrvData.Status.IsTcIoItemLinked)
                    {
                        sb.AppendLine(Strings.No_IoItem_linked);
                        sb.AppendLine(Strings.It_might_be_solved_if_you_sear);
                    }
                    DisabledInfo = sb.ToString();
                }
                else
                {
                    DisabledInfo = string.Empty;
                }
            }
        }

        /// <summary>
        /// The base refreshes nothing. It returns false when the view can be ignored or no DrvLogic
        /// is set, and true otherwise, so derived overrides can decide from it whether to do their
        /// work.
        /// </summary>
        public virtual async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            if (CanIgnoreRefreshView() || DrvLogic == null)
            {
                return false;
            }

            return await Task.FromResult(true);
        }

        /// <summary>
        /// Because this is async void, callers cannot await it, and Bigining and Completed may run
        /// interleaved. They are ordered only through changeToCompatibleTypeWait, and exceptions
        /// are reported, not thrown.
        /// </summary>
        public virtual async void ChangeToCompatibleType(ChangeToCompatibleTypeState state)
        {
            try
            {
                if (DrvLogic == null || DrvData == null)
                {
                    return;
                }

                if (state == ChangeToCompatibleTypeState.Bigining)
                {
                    // Only a running timer is paused and waited for. If the timer is idle, TcLogic
                    // is reset at once.
                    if (drvStatusCheckTimer != null && drvStatusCheckTimer.IsEnabled)
                    {
                        needToStopTimerDueToChangeToCompatibleType = true;
                        StopDrvStatusChecker();

                        // This waits 10 s without blocking the calling thread. It happens only when
                        // the timer was running; Completed waits for it too.
                        await (changeToCompatibleTypeWait = Task.Delay(10000));
                    }

                    DrvLogic.ResetTwinCATLogic(DrvData);

                    // With TcLogic null, timer ticks, phase changes, error resets and scans of
                    // this page do nothing until Completed restores it.
                    TcLogic = null;
                }
                else if (state == ChangeToCompatibleTypeState.Completed)
                {
                    // The reset of Started comes first, even when Completed follows within the wait.
                    await changeToCompatibleTypeWait;

                    // A child gets TcLogic from its parent again, so the parent must have finished
                    // its own Completed step first; a root page asks DrvLogic for it.
                    if (ParentVM != null)
                    {
                        TcLogic = ParentVM?.TcLogic;
                    }
                    else
                    {
                        TcLogic = DrvLogic.GetTwinCATLogic(DrvTree);
                    }

                    // The timer is restarted only if Bigining stopped it, so a page whose checker
                    // was never started stays idle.
                    if (needToStopTimerDueToChangeToCompatibleType)
                    {
                        needToStopTimerDueToChangeToCompatibleType = false;
                        if (drvStatusCheckTimer != null && !drvStatusCheckTimer.IsEnabled) // Just to be safe
                        {
                            StartDrvStatusChecker();
                        }
                    }
                    await RefreshView(TcDMRefreshMode.Normal);
                }
            }
            catch (Exception ex)
            {
                WriteReport(ex);
            }
        }

        /// <summary>
        /// When the drive is not in PreOp, the user is asked whether to switch. On Yes, the result
        /// of the switch is returned, and DrvData and ParentVM must be non-null on that path.
        /// Declining leaves bContinue true, so the method returns true in that case too.
        /// </summary>
        protected async Task<bool> CheckAndPreparePhaseForScan()
        {
            bool bContinue = true;

            if (DrvData.Status.EtherCATState.Phase != EcAdsDef.EC_DEVICE_STATE_PREOP)
            {
                if (MessageBoxResult.Yes == MessageBox.Show(Application.Current.MainWindow, Strings.EtherCAT_phase_should_be_in_Pr,
                    Strings.Scan_motor, MessageBoxButton.YesNo))
                {
                    // SetPreOpPhaseForScan is given this page's TcLogic, which is null during a
                    // compatible-type change.
                    bContinue = await DrvLogic.SetPreOpPhaseForScan(TcLogic, DrvData, DrvTree);
                    // Tells the parent page about the new EtherCAT state so its banner and enabled
                    // state update without waiting for a status event.
                    await ParentVM.OnDMDriveStatusChanged(DrvData.Status, "EtherCATState");
                }
            }

            return bContinue;
        }

        /// <summary>
        /// Raises no change notification, so bindings to it do not update when it is set in code.
        /// </summary>
        public bool IsAutoUpload
        {
            get
            {
                return isAutoUpload;
            }
            set
            {
                if (isAutoUpload != value)
                {
                    isAutoUpload = value;
                }
            }
        }

        /// <summary>
        /// Same gate as RefreshView. The base writes nothing and returns true only when the page is
        /// visible and has DrvLogic.
        /// </summary>
        public virtual async Task<bool> Download()
        {
            if (CanIgnoreRefreshView() || DrvLogic == null)
            {
                return false;
            }

            return await Task.FromResult(true);
        }

        /// <summary>
        /// Returns true when this page or any ancestor is inactive, not Visible, or off screen. For
        /// example, an active, visible child under a Collapsed parent returns true from inside the
        /// loop.
        /// </summary>
        public bool CanIgnoreRefreshView()
        {
            bool bRet = false;

            var vm = this;

            if (bRet = !vm.IsActive || vm.Visibility != Visibility.Visible || !vm.IsOnScreen)
            {
                return true;
            }

            while (vm != null && vm.ParentVM != null)
            {
                vm = vm.ParentVM;

                if (bRet = !vm.IsActive || vm.Visibility != Visibility.Visible || !vm.IsOnScreen)
                {
                    return true;
                }
            }

            // After the loop, vm is the root page, which is checked once more. The result matches
            // the check made inside the loop.
            if (vm != null)
            {
                bRet = !vm.IsActive || vm.Visibility != Visibility.Visible || !vm.IsOnScreen;
            }

            return bRet;
        }

        /// <summary>
        /// Created on first access, which also wires four banner callbacks to this page's private
        /// methods. The banner then acts on this page's TcLogic and DrvTree.
        /// </summary>
        public PrivalixBannerViewModel PrivalixBanner
        {
            get
            {
                if (privalixBanner == null)
                {
                    privalixBanner = new PrivalixBannerViewModel();
                    privalixBanner.DrvStatusVM.ChangeEtherCATPhaseCallback = ChangeEtherCATPhase;
                    privalixBanner.DrvStatusVM.ResetErrorAction = ResetError;
                    privalixBanner.DrvStatusVM.RefreshLatestErrsCallback = RefreshLatestErrs;
                    privalixBanner.DrvStatusVM.LinkNcItemAction = LinkTcNcItem;
                }

                return privalixBanner;
            }
        }

        /// <summary>
        /// Opens a modal link dialog, owned by the main window, only when TcLogic reports that the
        /// drive can be linked. Failures are reported.
        /// </summary>
        private void LinkTcNcItem()
        {
            try
            {
                if (TcLogic != null && DrvTree != null && TcLogic.CanLinkNcItem(DrvTree))
                {
                    LinkWithNcItemViewModel vm = new LinkWithNcItemViewModel(TcLogic, DrvTree);
                    Window window = new Window();
                    LinkWithNcItemView view = new LinkWithNcItemView();
                    view.DataContext = vm;
                    window.Content = view;
                    window.Title = Strings.Link_with_NCCNC_item;
                    window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    window.Owner = Application.Current.MainWindow;
                    window.SizeToContent = SizeToContent.WidthAndHeight;

                    // Gives the view model its window so that it can close the dialog itself.
                    vm.SelfAsDialog = window;
                    window.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                WriteReport(ex);
            }
        }

        /// <summary>
        /// A channel id is passed only when the drive tree is an inverter channel; otherwise it
        /// stays null. The method returns null, never an empty collection, when there is nothing to
        /// show or an error occurs.
        /// </summary>
        private async Task<ObservableCollection<DiagMessageViewModel>> RefreshLatestErrs()
        {
            try
            {
                if(TcLogic != null && DrvTree != null)
                {
                    int? nChnId = null;

                    if (DrvTree is DMInverterChannelType)
                    {
                        nChnId = (DrvTree as DMInverterChannelType).ChnId;
                    }

                    var msgs = await TcLogic.RefreshLatestDeviceErrs(DrvTree, nChnId);
                    if (msgs != null && msgs.Count > 0)
                    {
                        ObservableCollection<DiagMessageViewModel> errs = new ObservableCollection<DiagMessageViewModel>();
                        foreach(var msg in msgs)
                        {
                            errs.Add(new DiagMessageViewModel(msg));
                        }

                        return errs;
                    }
                }
            }
            catch(Exception ex)
            {
                WriteReport(ex);
            }

            return null;
        }

        /// <summary>
        /// Uses the same channel-id rule as RefreshLatestErrs. It does nothing without TcLogic or
        /// DrvTree, and errors are reported.
        /// </summary>
        private async Task ResetError()
        {
            try
            {
                if (TcLogic != null && DrvTree != null)
                {
                    int? nChnId = null;

                    if (DrvTree is DMInverterChannelType)
                    {
                        nChnId = (DrvTree as DMInverterChannelType).ChnId;
                    }

                    await TcLogic.ResetDeviceError(DrvTree, nChnId);
                }
            }
            catch(Exception ex)
            {
                WriteReport(ex);
            }
        }
        #endregion

        #region drv status checker
        /// <summary>
        /// A DispatcherTimer ticks on the dispatcher of the thread that creates it, so the first
        /// StartDrvStatusChecker call decides where the ticks run.
        /// </summary>
        private void InitDrvStatusCheckTimer()
        {
            this.drvStatusCheckTimer = new DispatcherTimer();
            this.drvStatusCheckTimer.Interval = new TimeSpan(0, 0, 0, 0, (int)drvStatusCheckerInterval);
            this.drvStatusCheckTimer.Tick += new EventHandler(drvStatusCheckTimer_Tick);
        }

        /// <summary>
        /// True when a parameter that this page collects shows an error info: a value entered that the drive did not take.
        /// </summary>
        public Task<bool> HasInvalidChanges() =>
            Task.FromResult((this as DMBaseViewModelWithParaViewModelExCollector)?.ParaViewExColl?.ParaVMExList?.Any(p => p.ErrorInfoVisibility == Visibility.Visible) == true);

        /// <summary>
        /// The flag is set before stopping so that a tick awaiting TcLogic does not restart the
        /// timer when it resumes.
        /// </summary>
        public void StopDrvStatusChecker()
        {
            bShouldStopDrvStatusCheckTimer = true;
            if (drvStatusCheckTimer != null)
            {
                drvStatusCheckTimer.Stop();
            }
        }

        /// <summary>
        /// A new value takes effect at once on an existing timer; otherwise it is used when the
        /// timer is created.
        /// </summary>
        public double DrvStatusCheckerInterval
        {
            get
            {
                return this.drvStatusCheckerInterval;
            }
            set
            {
                if (this.drvStatusCheckerInterval != value)
                {
                    this.drvStatusCheckerInterval = value;
                    if (drvStatusCheckTimer != null)
                        drvStatusCheckTimer.Interval = new TimeSpan(0, 0, 0, 0, (int)this.drvStatusCheckerInterval);
                }
            }
        }

        /// <summary>
        /// Creates the timer on first use and clears the stop flag, so every later tick restarts
        /// it.
        /// </summary>
        public void StartDrvStatusChecker()
        {
            if (drvStatusCheckTimer == null)
            {
                InitDrvStatusCheckTimer();
            }

            if(drvStatusCheckTimer != null)
            {
                bShouldStopDrvStatusCheckTimer = false;
                drvStatusCheckTimer.Start();
            }
        }

        /// <summary>
        /// The timer is stopped during each tick so that slow async work never overlaps the next
        /// tick; the interval counts from the end of that work. When TcLogic is null or the page is
        /// off screen, the work is skipped but the timer is still restarted.
        /// </summary>
        private async void drvStatusCheckTimer_Tick(object sender, EventArgs e)
        {
            drvStatusCheckTimer?.Stop();

            if (TcLogic != null && IsOnScreen)
            {
                try
                {
                    await TcLogic.UpdateTcSysState(DrvTree);
                }
                catch (Exception ex)
                {
                    WriteReport(ex);
                }

                if (isAutoUpload)
                {
                    try
                    {
                        await RefreshView(TcDMRefreshMode.AutoUpload);
                    }
                    catch (Exception ex)
                    {
                        WriteReport(ex);
                    }
                }
            }

            // The flag is read after the awaits, so a stop requested during the work wins.
            if (!bShouldStopDrvStatusCheckTimer)
            {
                drvStatusCheckTimer?.Start();
            }
        }
        #endregion

        #region notifications
        private object selectedObj;
        public object SelectedObj
		{
            get
			{
                return selectedObj;
			}
            set
			{
                if (value != selectedObj)
                {
                    selectedObj = value;
                    NotifySelectedObjChanged();
                }
			}
		}

        public event EventHandler SelectedObjChanged;

        /// <summary>
        /// A local subscriber gets the event. Otherwise the value is copied to the root page's
        /// SelectedObj, whose setter then notifies the root's subscribers. With neither, nothing is
        /// raised.
        /// </summary>
        internal void NotifySelectedObjChanged()
        {
            if( SelectedObjChanged != null )
			{
                SelectedObjChanged(this, EventArgs.Empty);
            }
            else
			{
                var root = GetRootParentVM();
                if(root != null && root.SelectedObjChanged != null)
				{
                    root.SelectedObj = selectedObj;
                }
			}
		}

        private object[] selectableObjs;
        public object[] SelectableObjs
        {
            get
            {
                return selectableObjs;
            }
            set
            {
                if (value != selectableObjs)
                {
                    selectableObjs = value;
                    NotifySelectableObjsChanged();
                }
            }
        }

        public event EventHandler SelectableObjsChanged;

        /// <summary>
        /// Same forwarding as NotifySelectedObjChanged: a local subscriber first, otherwise the
        /// root page if it has one.
        /// </summary>
        private void NotifySelectableObjsChanged()
        {
            if (SelectableObjsChanged != null)
            {
                SelectableObjsChanged(this, EventArgs.Empty);
            }
            else
            {
                var root = GetRootParentVM();
                if (root != null && root.SelectableObjsChanged != null)
                {
                    root.SelectableObjs = selectableObjs;
                }
            }
        }
        #endregion

        #region parent vm

        /// <summary>
        /// Returns the topmost ancestor, or null for a page that has no parent; it never returns
        /// the page itself.
        /// </summary>
        public DMBaseViewModel GetRootParentVM()
        {
            DMBaseViewModel vm = ParentVM;

            while (vm != null && vm.ParentVM != null)
            {
                vm = vm.ParentVM;
            }

            return vm;
        }

        /// <summary>
        /// Finds the nearest ancestor whose runtime type is exactly the given type, so a subclass
        /// of that type does not match. It returns null if none exists.
        /// </summary>
        public DMBaseViewModel LookupTargetParentVM(Type type)
        {
            DMBaseViewModel vm = ParentVM;

            if (vm?.GetType() == type)
            {
                return vm;
            }

            while (vm != null && vm.ParentVM != null)
            {
                vm = vm.ParentVM;
                if (vm.GetType() == type)
                {
                    return vm;
                }
            }

            return null;
        }
        #endregion

        #region report
        internal string ReportSrc { get; private set; }

        /// <summary>
        /// An empty or null source falls back to ReportSrc, and nothing is written when DrvLogic is
        /// null.
        /// </summary>
        public void WriteReport(string message, ReportType reportType, string src = null, bool includeInPopup = false)
        {
            DrvLogic?.WriteReport(message, reportType, string.IsNullOrEmpty(src) ? ReportSrc : src, includeInPopup);
        }

        public void WriteReport(Exception exp, string src = null, bool includeInPopup = false)
        {
            DrvLogic?.WriteReport(exp, string.IsNullOrEmpty(src) ? ReportSrc : src, includeInPopup);
        }
        #endregion

        #region properties
        private string name;
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                SetProperty(ref this.name, value);
            }
        }

        private Visibility visibility;
        public Visibility Visibility
        {
            get
            {
                return this.visibility;
            }
            set
            {
                SetProperty(ref this.visibility, value);
            }
        }

        public bool IsEnabled
        {
            get
            {
                return this.isEnabled;
            }
            set
            {
                SetProperty(ref this.isEnabled, value);
            }
        }

        private string disabledInfo;
        public string DisabledInfo 
        {
            get 
            { 
                return disabledInfo; 
            }
            set 
            { 
                SetProperty(ref disabledInfo, value);
            }
        }

        private bool isActive = false;
        public bool IsActive
        {
            get
            {
                return this.isActive;
            }
            set
            {
                SetProperty(ref this.isActive, value);
            }
        }

        public string PageInfo
        {
            get
            {
                return this.pageInfo;
            }
            // HasPageInfo is raised only when SetProperty reports that the text actually changed.
            set
            {
                if (SetProperty(ref pageInfo, value))
                {
                    RaisePropertyChanged("HasPageInfo");
                }
            }
        }

        public bool HasPageInfo
        {
            get
            {
                return !string.IsNullOrEmpty(this.pageInfo);
            }
        }

        private ImageSource symbol;

        public ImageSource Symbol
        {
            get
            {
                return symbol;
            }
            set
            {
                SetProperty(ref symbol, value);
            }
        }
        #endregion

        #region navigator
        /// <summary>
        /// The base page has no menus. Returning null makes RefreshBannerMenus add nothing.
        /// </summary>
        public virtual List<NavigatorTreeViewModel> GetNavigatorTreeViewModels()
        {
            return null;
        }

        /// <summary>
        /// The base page has no subpages to select. Containers override this so that SetCurrentPage
        /// can switch to a child page.
        /// </summary>
        protected virtual void FindAndSelectPage(DMBaseViewModel page)
        {
        }

        /// <summary>
        /// Hooks the banner so that its menu is rebuilt each time it becomes visible and so that
        /// choosing an entry calls SetCurrentPage.
        /// </summary>
        protected virtual void InitNavigator()
        {
            if (PrivalixBanner != null)
            {
                PrivalixBanner.PropertyChanged += PrivalixBanner_PropertyChanged;
                PrivalixBanner.SetCurrentPageAction = new Action(SetCurrentPage);
            }
        }

        private void PrivalixBanner_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsMenuVisible")
            {
                if (PrivalixBanner.IsMenuVisible)
                {
                    RefreshBannerMenus(true);
                }
            }
        }

        /// <summary>
        /// The menu is cleared before it is refilled, so showing it again does not duplicate
        /// entries. Every added top-level entry is expanded.
        /// </summary>
        private void RefreshBannerMenus(bool clearBefore)
        {
            if (PrivalixBanner != null)
            {
                if (clearBefore)
                {
                    PrivalixBanner.MenuItems.Clear();
                }

                List<NavigatorTreeViewModel> menus = GetNavigatorTreeViewModels();
                if (menus?.Count > 0)
                {
                    foreach (NavigatorTreeViewModel menu in menus)
                    {
                        PrivalixBanner.MenuItems.Add(menu);
                        menu.IsExpanded = true;
                    }
                }
            }
        }

        /// <summary>
        /// Walks from the selected page up to the root, asking each ancestor to select the one
        /// below it, then refreshes this page. For page C under B under A, this calls
        /// B.FindAndSelectPage(C) and then A.FindAndSelectPage(B).
        /// </summary>
        private async void SetCurrentPage()
        {
            try
            {
                NavigatorTreeViewModel selMenu = null;
                GetSelectedMenu(PrivalixBanner.MenuItems, ref selMenu);

                if (selMenu != null)
                {
                    DMBaseViewModel curPage = selMenu.PaageViewModel;
                    DMBaseViewModel pageParent = curPage?.ParentVM;

                    while (pageParent != null)
                    {
                        pageParent.FindAndSelectPage(curPage);

                        curPage = pageParent;
                        pageParent = pageParent.ParentVM;
                    }
                }

                await RefreshView(TcDMRefreshMode.Normal);
            }
            catch (Exception ex)
            {
                WriteReport(ex);
            }
        }

        /// <summary>
        /// Find selected menu
        /// </summary>
        /// <param name="menus"></param>
        /// <param name="selMenu"></param>
        private void GetSelectedMenu(ObservableCollection<NavigatorTreeViewModel> menus, ref NavigatorTreeViewModel selMenu)
        {
            // Searches depth first without stopping at the first match, so a later selected entry
            // replaces an earlier one. Children of a selected entry are not searched.
            foreach (NavigatorTreeViewModel menu in menus)
            {
                if (menu.IsSelected)
                {
                    selMenu = menu;
                }
                else
                {
                    if (menu.Children?.Count > 0)
                    {
                        ObservableCollection<NavigatorTreeViewModel> childrenMenus = new ObservableCollection<NavigatorTreeViewModel>();

                        foreach (NavigatorTreeViewModel childMenu in menu.Children)
                        {
                            childrenMenus.Add(childMenu);
                        }

                        GetSelectedMenu(childrenMenus, ref selMenu);
                    }
                }
            }
        }
        #endregion

        #region common
        /// <summary>
        /// Opens the cross-communication tree as a modal dialog with only OK enabled. It does
        /// nothing without DrvLogic.
        /// </summary>
        protected void ShowCrossCommunication()
        {
            try
            {
                if (DrvLogic != null)
                {
                    CrossCommunicationViewModel vm = new CrossCommunicationViewModel(DrvLogic, DrvRef, DrvTree);
                    vm.IsCancelButtonEnabled = false;
                    vm.IsOkButtonEnabled = true;
                    Window window = new Window();
                    CrossCommunicationView view = new CrossCommunicationView();
                    view.DataContext = vm;
                    window.Content = view;
                    window.Title = Strings.Cross_communication_tree;
                    window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    window.Owner = Application.Current.MainWindow;
                    window.SizeToContent = SizeToContent.WidthAndHeight;
                    // The width limit is the larger of the work area width and the virtual screen
                    // width minus it. For example, one 1920 screen gives max(0, 1920) = 1920, and
                    // three 1920 screens give max(3840, 1920) = 3840.
                    window.MaxWidth = Math.Max(SystemParameters.VirtualScreenWidth - SystemParameters.WorkArea.Width, SystemParameters.WorkArea.Width);

                    vm.SelfAsDialog = window;
                    window.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                WriteReport(ex);
            }
        }
        #endregion

        #region IDisposable Support
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the status timer is stopped. The flag, the banner and the status subscription are
        /// left as they are.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (drvStatusCheckTimer != null)
                {
                    drvStatusCheckTimer.Stop();
                }
            }
        }
        #endregion
    }
}
