/*
 * Backs a drive's controller block-diagram screen. It owns nine sub-page view models, works out
 * from the drive's product revision which diagram blocks and labels apply, and copies the active
 * control modes from the parent tuning view. Init passes the drive context to every page, while
 * RefreshView and Download act only on the current page, and both return false while DrvLogic is
 * null. Each change of the current page rebuilds the breadcrumb trail. The breadcrumbs and the
 * navigator tree both leave out the filter, gain-scheduling and field-weakening pages when the
 * drive does not support them.
 */
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using System.Threading.Tasks;


namespace CalreTra.TcDriveManagerUI.ViewModels
{
        public class CtrlBlockDiagramViewModel : DMBaseWithPagesViewModel, IDrvControllerViewModel
        {
        #region private Member

        private bool isNcAvailable;
        private bool isNcPCtrlActive;
        private bool isNcVCtrlActive;
        private bool isVCtrlActive;
        private bool isPCtrlActive;
        /// <summary>
        /// Starts true so feedback 1 is shown as active until RefreshView has read the real
        /// operation mode.
        /// </summary>
        private bool isFeedback1Active = true;
        private bool isFeedback2Active;
        private bool isDrvTorIsetActive;
        private bool isFeedback2Supported;
        private bool isTSetAddSupported;
        private bool isVSetAddSupported;
        private bool isTffSupported;
        private bool isTorqueCharacteristicSupported;
        private bool isErrReactionSupported;
        /// <summary>
        /// Starts true so the filter page stays in the navigator and breadcrumbs until Init has
        /// checked the product revision.
        /// </summary>
        private bool isTorqueCtrlFilterSupported = true;
        /// <summary>
        /// These English labels hold only until Init replaces them with the localized torque or
        /// current wording.
        /// </summary>
        private string torIsetText = "T set";
        private string torIsetAddText = "T set add.";
        private string torIffText = "T ff";
        private string torIcalText = "T*";
        private string torIFilterText = "Torque\r\ncommand\r\nvalue filter";
        #endregion

        /// <summary>
        /// Passes a null parent. GetNavigatorTreeViewModels reads ParentVM.IsActive, so it needs a
        /// parent to be set.
        /// </summary>
        public CtrlBlockDiagramViewModel() : this(null)
        {

        }
        public CtrlBlockDiagramViewModel(DMBaseViewModel parentVM) : base(parentVM)
        {
            // Crums must exist before InitPages runs: InitPages assigns CurrentPageViewModel, and
            // a change notification for it rebuilds the breadcrumbs through OnPropertyChanged.
            Name = Strings.Control_loops;
            Crums = new ObservableCollection<DMBreadCrumViewModel>();
            InitPages();
        }

        public override void Init(DriveLogic driveLogic, IDriveTree idrvTree)
        {
            // The capability flags and child initialisation below are skipped when the logic or
            // the tree is still missing. In that case the field defaults and English labels stay
            // in effect.
            base.Init(driveLogic, idrvTree);
            if (DrvLogic != null && DrvTree != null)
            {
                IsFeedback2Supported = DrvLogic.IsFeedback2Supported(TcLogic, idrvTree);
                // The feed-forward block is enabled when the product revision matches any of six
                // family patterns. The two additive set-value blocks follow the same result.
                IsTffSupported = Regex.IsMatch(DrvData.ProductRevision, DriveLogic.AX5xxx) || Regex.IsMatch(DrvData.ProductRevision, DriveLogic.AMI8xxx) || Regex.IsMatch(DrvData.ProductRevision, DriveLogic.ELM72xx)
                    || Regex.IsMatch(DrvData.ProductRevision, DriveLogic.AX8xxx) || Regex.IsMatch(DrvData.ProductRevision, DriveLogic.AMP8xxx) || Regex.IsMatch(DrvData.ProductRevision, DriveLogic.MD8xxx);
                IsVSetAddSupported = IsTffSupported;
                IsTSetAddSupported = IsTffSupported;
                // Only four of those six patterns count as torque-characteristic drives. A drive
                // matching, for example, AMI8xxx or ELM72xx gets the feed-forward block but the
                // current-based labels.
                IsTorqueCharacteristicSupported = Regex.IsMatch(DrvData.ProductRevision, DriveLogic.AX5xxx) || Regex.IsMatch(DrvData.ProductRevision, DriveLogic.AX8xxx) || Regex.IsMatch(DrvData.ProductRevision, DriveLogic.AMP8xxx) || Regex.IsMatch(DrvData.ProductRevision, DriveLogic.MD8xxx);

                TorIsetText = IsTorqueCharacteristicSupported ? Strings.T_set : Strings.I_set;
                TorIsetAddText = IsTorqueCharacteristicSupported ? Strings.T_set_add : Strings.I_set_add;
                TorIffText = IsTorqueCharacteristicSupported ? Strings.T_ff : Strings.I_ff;
                TorIcalText = IsTorqueCharacteristicSupported ? Strings.T_star : Strings.I_star;
                TorIFilterText = IsTorqueCharacteristicSupported ? Strings.TorqueRNcommandRNvalueFilter : Strings.CurrentRNcommandRNvalueFilter;

                // Error reaction is hidden only for the ELJP74xx pattern. The torque filter is
                // hidden for both the ELJP74xx and ELJP70xx patterns.
                IsErrReactionSupported = !Regex.IsMatch(DrvData.ProductRevision, DriveLogic.ELJP74xx);
                IsTorqueCtrlFilterSupported = !Regex.IsMatch(DrvData.ProductRevision, DriveLogic.ELJP74xx) && !Regex.IsMatch(DrvData.ProductRevision, DriveLogic.ELJP70xx);

                // Each child page that is a DMBaseViewModel gets the same drive context. Pages of
                // any other type are left uninitialised.
                foreach (IPageViewModel item in PageViewModels)
                    if (item is DMBaseViewModel dmItem)
                        dmItem.Init(driveLogic, idrvTree);
            }
        }
        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            // Returns false without refreshing anything when the base says the refresh can be
            // skipped or when Init has not supplied drive logic.
            if (CanIgnoreRefreshView() || DrvLogic == null)
                return false;

            await base.RefreshView(eRequestMode);

            // TuneDriveVM is null unless the parent is a TuneDriveViewModel. In that case the
            // control-mode flags keep their previous values.
            if (TuneDriveVM != null)
            {
                IsDrivePCtrlActive = TuneDriveVM.OperationModeVM.IsDrivePCtrlActive;
                IsDriveVCtrlActive = TuneDriveVM.OperationModeVM.IsDriveVCtrlActive;
                IsFeedback2Active = TuneDriveVM.OperationModeVM.IsDrivePCtrlWithFb2Active;
                // Feedback 1 is shown only when the drive closes the position loop itself on
                // feedback 1. If position control runs on feedback 2, or the drive does not run
                // position control, it is off.
                IsFeedback1Active = !IsFeedback2Active && IsDrivePCtrlActive;
                // Worked cases: with drive position control on, both NC flags end up false. With
                // drive position off and velocity on, only NcPCtrl is true. With both off, NcVCtrl
                // is true and the check below clears NcPCtrl, so at most one NC flag is ever set.
                IsNcPCtrlActive = !IsDrivePCtrlActive;
                IsNcVCtrlActive = !IsDrivePCtrlActive && !IsDriveVCtrlActive;
                // The drive-side torque/current set-value path is shown only when the NC closes
                // the velocity loop, and never for the ELJP70xx pattern.
                IsDrvTorIsetActive = IsNcVCtrlActive && !Regex.IsMatch(DrvData.ProductRevision, DriveLogic.ELJP70xx);
                if (IsNcVCtrlActive)
                    IsNcPCtrlActive = false;
            }
            // Recomputed on every refresh, so the diagram's NC blocks follow linking changes in
            // the drive tree.
            IsNcAvailable = DrvLogic.IsLInkedNcItemExisted(DrvTree);
            if (CurrentPageViewModel != null)
            {
                //When not supported FWPathcing, set currentPageViewModel to default
                if (CurrentPageViewModel == FWCtrlVM && !IsFieldWeakeningSupported)
                {
                    // Field weakening support comes from the field-weakening page itself, so it is
                    // rechecked on each refresh. An unsupported page is swapped for the
                    // current-controller page before that page is refreshed.
                    CurrentPageViewModel = CurrentCtrlVM;
                }
                else if (CurrentPageViewModel == VeloCtrlGainSchedulingVM)
                {
                    // The comparison with false leaves the page unchanged when the gain-scheduling
                    // page reference is null.
                    if (VeloCtrlGainSchedulingVM?.IsGainSchedulingSupported == false)
                    {
                        CurrentPageViewModel = CurrentCtrlVM;
                    }
                }
                // Only the page on screen is refreshed, which keeps hidden pages from reading
                // drive data. The cast assumes every page added in InitPages derives from
                // DMBaseViewModel.
                await ((DMBaseViewModel)CurrentPageViewModel).RefreshView(eRequestMode);
            }
            return true;
        }
        public override async Task OnDMDriveStatusChanged(TcDMDriveStatus tcDMDriveStatus, string statusProp)
        {
            // Only the online-state change triggers a full refresh. Every other status property is
            // ignored here.
            if (statusProp == "IsDriveOnline")
            {
                await RefreshView();
            }
        }
        public override async Task<bool> Download()
        {
            // Any exception from the current page's download is swallowed and reported as a false
            // result.
            try
            {
                if (CanIgnoreRefreshView() || DrvLogic == null)
                    return false;

                // Only the visible page downloads its parameters. With no current page the method
                // still returns true.
                if (CurrentPageViewModel != null)
                    await ((DMBaseViewModel)CurrentPageViewModel).Download();
                return true;
            }
            catch { }
            return false;
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);

            // Rebuilding on each page switch keeps the breadcrumb trail in step with the page
            // shown, including pages chosen through the navigator or a breadcrumb.
            if (propertyName == "CurrentPageViewModel")
            {
                InitResetCrums();
            }
        }
        public override System.Collections.Generic.List<NavigatorTreeViewModel> GetNavigatorTreeViewModels()
        {
            System.Collections.Generic.List<NavigatorTreeViewModel> retList = new System.Collections.Generic.List<NavigatorTreeViewModel>();
            // With no overview page the navigator gets an empty list.
            if (ControllerOverViewVM != null)
            {
                // Builds a three-level tree: overview at the root, the position, velocity and
                // current controllers below it, and their sub-pages under velocity and current. A
                // node is selected only if the parent view is active and that node's page is the
                // current one.
                NavigatorTreeViewModel ctrlBlockDiagramNVM = new NavigatorTreeViewModel(ControllerOverViewVM)
                {
                    IsSelected = ParentVM.IsActive && CurrentPageViewModel == ControllerOverViewVM,
                    IsExpanded = true
                };

                ctrlBlockDiagramNVM.Children.Add(new NavigatorTreeViewModel(PositionCtrlVM)
                {
                    IsSelected = ParentVM.IsActive && CurrentPageViewModel == PositionCtrlVM,
                });

                NavigatorTreeViewModel veloCtrlNVM = new NavigatorTreeViewModel(VeloCtrlVM)
                {
                    IsSelected = ParentVM.IsActive && CurrentPageViewModel == VeloCtrlVM,
                    IsExpanded = true
                };
                veloCtrlNVM.Children.Add(new NavigatorTreeViewModel(VeloCtrlObserverVM)
                {
                    IsSelected = ParentVM.IsActive && CurrentPageViewModel == VeloCtrlObserverVM
                });

                // The halt error-reaction node is always added here; IsErrReactionSupported is not
                // consulted.
                veloCtrlNVM.Children.Add(new NavigatorTreeViewModel(ErrReactionDriveHaltVM)
                {
                    IsSelected = ParentVM.IsActive && CurrentPageViewModel == ErrReactionDriveHaltVM
                });

                if (IsVeloGainSchedulingSupported)
                {
                    veloCtrlNVM.Children.Add(new NavigatorTreeViewModel(VeloCtrlGainSchedulingVM)
                    {
                        IsSelected = ParentVM.IsActive && CurrentPageViewModel == VeloCtrlGainSchedulingVM
                    });
                }
                ctrlBlockDiagramNVM.Children.Add(veloCtrlNVM);

                NavigatorTreeViewModel currentCtrlNVM = new NavigatorTreeViewModel(CurrentCtrlVM)
                {
                    IsSelected = ParentVM.IsActive && CurrentPageViewModel == CurrentCtrlVM,
                    IsExpanded = true
                };
                // Reads the backing field directly; the public property returns the same value.
                if (isTorqueCtrlFilterSupported)
                {
                    currentCtrlNVM.Children.Add(new NavigatorTreeViewModel(TorqueCtrlFilterVM)
                    {
                        IsSelected = ParentVM.IsActive && CurrentPageViewModel == TorqueCtrlFilterVM
                    });
                }
                if (IsFieldWeakeningSupported)
                {
                    currentCtrlNVM.Children.Add(new NavigatorTreeViewModel(FWCtrlVM)
                    {
                        IsSelected = ParentVM.IsActive && CurrentPageViewModel == FWCtrlVM
                    });
                }
                ctrlBlockDiagramNVM.Children.Add(currentCtrlNVM);

                retList.Add(ctrlBlockDiagramNVM);
            }
            return retList;
        }

        protected override void InitPages()
        {
            // The overview is added first because PageViewModels[0] becomes the starting page
            // below. The other pages are created with this view as their parent.
            PageViewModels.Add(ControllerOverViewVM = new ControllerOverviewViewModel(this));
            PageViewModels.Add(PositionCtrlVM = new PositonCtrlViewModel(this));
            PageViewModels.Add(VeloCtrlVM = new VelocityCtrlViewModel(this));
            PageViewModels.Add(TorqueCtrlFilterVM = new ControllerFilterViewModel(this));
            PageViewModels.Add(VeloCtrlObserverVM = new VelocityCtrlObserverViewModel(this));          
            PageViewModels.Add(VeloCtrlGainSchedulingVM = new VelocityCtrlGainSchedulingViewModel(this));
            // The extra arguments 0 and false are passed through to the halt error-reaction page
            // unchanged.
            PageViewModels.Add(ErrReactionDriveHaltVM = new ErrorReactionDriveHaltViewModel(this, 0, false));
            PageViewModels.Add(CurrentCtrlVM = new CurrentCtrlViewModel(this));
            PageViewModels.Add(FWCtrlVM = new FieldWeakeningCtrlViewModel(this));
            CurrentPageViewModel = PageViewModels[0];
        }

        #region props

        /// <summary>
        /// Returns null instead of throwing when the parent is some other view model type.
        /// </summary>
        public TuneDriveViewModel TuneDriveVM => ParentVM is TuneDriveViewModel tdVM ? tdVM : null;
        public CurrentCtrlViewModel CurrentCtrlVM { get; private set; }
        public ControllerOverviewViewModel ControllerOverViewVM { get; private set; }
        public PositonCtrlViewModel PositionCtrlVM { get; private set; }
        public VelocityCtrlViewModel VeloCtrlVM { get; private set; }
        public ControllerFilterViewModel TorqueCtrlFilterVM { get; private set; }
        public VelocityCtrlObserverViewModel VeloCtrlObserverVM { get; private set; }
        public VelocityCtrlGainSchedulingViewModel VeloCtrlGainSchedulingVM { get; private set; }
        public FieldWeakeningCtrlViewModel FWCtrlVM { get; private set; }
        public ErrorReactionDriveHaltViewModel ErrReactionDriveHaltVM { get; private set; }

        public bool IsNcAvailable { get => isNcAvailable; set => SetProperty(ref isNcAvailable, value); }
        public bool IsNcPCtrlActive { get => isNcPCtrlActive; set => SetProperty(ref isNcPCtrlActive, value); }
        public bool IsNcVCtrlActive { get => isNcVCtrlActive; set => SetProperty(ref isNcVCtrlActive, value); }
        public bool IsDriveVCtrlActive { get => isVCtrlActive; set => SetProperty(ref isVCtrlActive, value); }
        public bool IsDrivePCtrlActive { get => isPCtrlActive; set => SetProperty(ref isPCtrlActive, value); }
        public bool IsFeedback1Active { get => isFeedback1Active; set => SetProperty(ref isFeedback1Active, value); }
        /// <summary>
        /// Always false: this diagram never shows the internal-position variant.
        /// </summary>
        public bool IsInternalPosition { get => false; }
        public bool IsFeedback2Active { get => isFeedback2Active; set => SetProperty(ref isFeedback2Active, value); }
        public bool IsDrvTorIsetActive { get => isDrvTorIsetActive; set => SetProperty(ref isDrvTorIsetActive, value); }
        public bool IsFeedback2Supported { get => isFeedback2Supported; set => SetProperty(ref isFeedback2Supported, value); }
        public bool IsTSetAddSupported { get => isTSetAddSupported; set => SetProperty(ref isTSetAddSupported, value); }
        public bool IsVSetAddSupported { get => isVSetAddSupported; set => SetProperty(ref isVSetAddSupported, value); }
        public bool IsTffSupported { get => isTffSupported; set => SetProperty(ref isTffSupported, value); }
        public bool IsTorqueCharacteristicSupported { get => isTorqueCharacteristicSupported; set => SetProperty(ref isTorqueCharacteristicSupported, value); }
        public bool IsErrReactionSupported { get => isErrReactionSupported; set => SetProperty(ref isErrReactionSupported, value); }
        public bool IsTorqueCtrlFilterSupported { get => isTorqueCtrlFilterSupported; set => SetProperty(ref isTorqueCtrlFilterSupported, value); }
        /// <summary>
        /// Both support flags are delegated to the child pages and default to false when those
        /// pages have not been created.
        /// </summary>
        public bool IsFieldWeakeningSupported => FWCtrlVM?.IsFWSupported ?? false;
        public bool IsVeloGainSchedulingSupported => VeloCtrlGainSchedulingVM?.IsGainSchedulingSupported ?? false;

        public string TorIsetText { get => torIsetText; set => SetProperty(ref torIsetText, value); }
        public string TorIsetAddText { get => torIsetAddText; set => SetProperty(ref torIsetAddText, value); }
        public string TorIffText { get => torIffText; set => SetProperty(ref torIffText, value); }
        public string TorIcalText { get => torIcalText; set => SetProperty(ref torIcalText, value); }
        public string TorIFilterText { get => torIFilterText; set => SetProperty(ref torIFilterText, value); }
        public ObservableCollection<DMBreadCrumViewModel> Crums { get; private set; }

        #endregion

        #region method

        private void InitResetCrums()
        {
            // The trail is cleared first so that repeated page changes never stack duplicate
            // crumbs.
            Crums.Clear();
            if (CurrentPageViewModel != null)
            {
                AddCrums();
            }
            else
            {
                // With no current page the trail falls back to a single overview crumb that has no
                // drop-down items.
                Crums.Add(new DMBreadCrumViewModel(this, ControllerOverViewVM));
            }
        }

        private void AddCrums()
        {
            // The first crumb is always the overview, and its drop-down lists the three main
            // controllers. When the overview itself is current, the trail stops here with one
            // crumb.
            DMBreadCrumViewModel crumBlockDiagram = new DMBreadCrumViewModel(this, ControllerOverViewVM);
            Crums.Add(crumBlockDiagram);
            crumBlockDiagram.Items.Add(new DMBreadCrumViewModel(this, PositionCtrlVM));
            crumBlockDiagram.Items.Add(new DMBreadCrumViewModel(this, VeloCtrlVM));
            crumBlockDiagram.Items.Add(new DMBreadCrumViewModel(this, CurrentCtrlVM));
            // A main controller page adds a second crumb for itself. Its drop-down lists its own
            // sub-pages: observer, halt and, if supported, gain scheduling for velocity, or filter
            // and field weakening for current. Position control gets an empty drop-down.
            if (CurrentPageViewModel == PositionCtrlVM || CurrentPageViewModel == VeloCtrlVM || CurrentPageViewModel == CurrentCtrlVM)
            {
                DMBreadCrumViewModel crumP_V_T_PI = new DMBreadCrumViewModel(this, CurrentPageViewModel);
                Crums.Add(crumP_V_T_PI);
                if (CurrentPageViewModel == VeloCtrlVM)
                {
                    crumP_V_T_PI.Items.Add(new DMBreadCrumViewModel(this, VeloCtrlObserverVM));
                    crumP_V_T_PI.Items.Add(new DMBreadCrumViewModel(this, ErrReactionDriveHaltVM));
                    if (IsVeloGainSchedulingSupported)
                        crumP_V_T_PI.Items.Add(new DMBreadCrumViewModel(this, VeloCtrlGainSchedulingVM));
                }
                else if (CurrentPageViewModel == CurrentCtrlVM)
                {
                    if (isTorqueCtrlFilterSupported)
                        crumP_V_T_PI.Items.Add(new DMBreadCrumViewModel(this, TorqueCtrlFilterVM));
                    if (IsFieldWeakeningSupported)
                    {
                        crumP_V_T_PI.Items.Add(new DMBreadCrumViewModel(this, FWCtrlVM));
                    }
                }
            }
            else if (CurrentPageViewModel == VeloCtrlObserverVM || CurrentPageViewModel == ErrReactionDriveHaltVM || CurrentPageViewModel == VeloCtrlGainSchedulingVM)
            {
                DMBreadCrumViewModel crumvelIItem = new DMBreadCrumViewModel(this, VeloCtrlVM);
                Crums.Add(crumvelIItem);
                crumvelIItem.Items.Add(new DMBreadCrumViewModel(this, VeloCtrlObserverVM));
                crumvelIItem.Items.Add(new DMBreadCrumViewModel(this, ErrReactionDriveHaltVM));
                if (IsVeloGainSchedulingSupported)
                    crumvelIItem.Items.Add(new DMBreadCrumViewModel(this, VeloCtrlGainSchedulingVM));
                Crums.Add(new DMBreadCrumViewModel(this, CurrentPageViewModel));

            }
            else if (CurrentPageViewModel == TorqueCtrlFilterVM || CurrentPageViewModel == FWCtrlVM)
            {
                DMBreadCrumViewModel crumFWPatching = new DMBreadCrumViewModel(this, CurrentCtrlVM);

                Crums.Add(crumFWPatching);
                if (isTorqueCtrlFilterSupported)
                    crumFWPatching.Items.Add(new DMBreadCrumViewModel(this, TorqueCtrlFilterVM));
                if (IsFieldWeakeningSupported)
                {
                    crumFWPatching.Items.Add(new DMBreadCrumViewModel(this, FWCtrlVM));
                }
                Crums.Add(new DMBreadCrumViewModel(this, CurrentPageViewModel));
            }

        }

        #endregion
    }
}
