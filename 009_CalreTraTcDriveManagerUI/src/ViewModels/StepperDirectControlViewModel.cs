/*
 * View model for a stepper motor's direct controller. It owns three sub-pages: an overview,
 * position control and current control. It keeps its status flags, breadcrumbs and navigator tree
 * in step with whichever page is current. Init hands the drive logic and tree to each page.
 * RefreshView works out the flags from the parent's operation mode and then refreshes only the
 * current page, and Download likewise writes only the current page. The crumb collection is
 * created before the pages, so that it exists when selecting the first page rebuilds the crumbs.
 */
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.ViewModels;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// Das VM des direkten Reglers für Schrittmotoren mit seinen Unterseiten
    /// </summary>
    public class StepperDirectControlViewModel : DMBaseWithPagesViewModel, IDrvControllerViewModel
    {
        #region Constructor
        public StepperDirectControlViewModel() : base() { }
        public StepperDirectControlViewModel(DMBaseViewModel parentVM) : base(parentVM)
        {
            this.Name = Culture.Strings.Direct_controller;
            // InitResetCrums calls Clear on Crums without a null check, so the collection must
            // exist before InitPages sets CurrentPageViewModel.
            Init_Crums();
            this.InitPages();
        }
        #endregion Constructor

        #region Properties

        /// <summary>
        /// Starts as true, so feedback 1 shows as active until the first refresh copies the drive's
        /// position-control flag into it.
        /// </summary>
        bool isFeedback1Active = true;

        /// <summary>
        /// Das übergeordnete TuneDrive VM
        /// </summary>
        public TuneDriveViewModel TuneDriveVM => this.ParentVM is TuneDriveViewModel ? this.ParentVM as TuneDriveViewModel : null;

        /// <summary>
        /// Die SubController Overview VM 
        /// </summary>
        public StepperDirectCtrlOverviewViewModel StepperDirectCtrlOverviewVM { get; private set; }

        /// <summary>
        /// Das Position Control VM
        /// </summary>
        public PositonCtrlViewModel PositionCtrlVM { get; private set; }

        public CurrentCtrlViewModel CurrentCtrlVM { get; private set; }
        /// <summary>
        /// Das VeloCtrl VM
        /// </summary>
        public StepperDirectCtrlOverviewViewModel VeloCtrlVM { get; private set; }

        /// <summary>
        /// Die ViewModels werden befüllt
        /// </summary>
        protected override void InitPages()
        {
            // The order of adding fixes the page indices: overview 0, position control 1, current
            // control 2. Selecting PageViewModels[0] below depends on the overview being first.
            this.PageViewModels.Add(StepperDirectCtrlOverviewVM = new StepperDirectCtrlOverviewViewModel(this));
            this.PageViewModels.Add(PositionCtrlVM = new PositonCtrlViewModel(this));
            this.PageViewModels.Add(CurrentCtrlVM = new CurrentCtrlViewModel(this));
            // No separate velocity page is added; the velocity controller is shown on the overview
            // page.
            VeloCtrlVM = StepperDirectCtrlOverviewVM;
            this.CurrentPageViewModel = PageViewModels[0];
        }
        public bool IsNcAvailable
        {
            get => isNcAvailable;
            set => this.SetProperty(ref this.isNcAvailable, value);
        }
        public bool IsNcPCtrlActive
        {
            get => isNcPCtrlActive;
            set => this.SetProperty(ref this.isNcPCtrlActive, value);
        }

        public bool IsNcVCtrlActive
        {
            get => isNcVCtrlActive;
            set => this.SetProperty(ref this.isNcVCtrlActive, value);
        }

        private bool isNcAvailable;
        private bool isNcPCtrlActive;
        private bool isNcVCtrlActive;

        private bool isVCtrlActive;
        public bool IsDriveVCtrlActive
        {
            get => this.isVCtrlActive;
            set => this.SetProperty(ref this.isVCtrlActive, value);
        }

        private bool isPCtrlActive;
        public bool IsDrivePCtrlActive
        {
            get => this.isPCtrlActive;
            set => this.SetProperty(ref this.isPCtrlActive, value);
        }

        public bool IsFeedback1Active
        {
            get => this.isFeedback1Active;
            set => this.SetProperty(ref this.isFeedback1Active, value);
        }

        /// <summary>
        /// Always reads false and discards any assignment, so a second feedback is never reported
        /// active for this controller.
        /// </summary>
        public bool IsFeedback2Active
        {
            get => false;
            set { }
        }
        #endregion Properties

        #region Controller features
        /// <summary>
        /// Fixed feature answers for the controller interface: the position loop is always
        /// internal. Torque feed-forward, field weakening, torque characteristic, an active Iset
        /// and the torque filter all report false.
        /// </summary>
        public bool IsInternalPosition => true;

        public bool IsTffSupported => false;

        public string TorIffText => "T ff";

        public string TorIcalText => "I*";

        public string TorIsetText => "I set";

        public string TorIsetAddText => "I set add.";

        public bool IsFieldWeakeningSupported => false;

        public bool IsTorqueCharacteristicSupported => false;

        public bool IsDrvTorIsetActive => false;

        public bool IsTorqueCtrlFilterSupported => false;
        #endregion Controller features

        #region interface IDrvControllerViewModel

        ///<inheritdoc/>
        public override void Init(DriveLogic driveLogic, IDriveTree idrvTree)
        {
            base.Init(driveLogic, idrvTree);
            // Pages are initialised only when the base Init left both DrvLogic and DrvTree set;
            // otherwise they stay uninitialised.
            if (this.DrvLogic != null && this.DrvTree != null)
            {
                //Init all DM Property View Models in this collection
                foreach (var itm in this.PageViewModels)
                {
                    // Only pages that derive from DMBaseViewModel receive Init; any other page
                    // type is skipped.
                    if (itm is DMBaseViewModel dmVM1)
                        dmVM1.Init(driveLogic, idrvTree);
                }
            }
        }

        ///<inheritdoc/>
        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            try
            {
                // If the base refresh declines, the method stops here and leaves every flag
                // unchanged.
                if (await base.RefreshView(eRequestMode) == false)
                    return false;

                if (this.TuneDriveVM != null)
                {
                    // The NC takes over the loops the drive does not run. Drive P on: Feedback1
                    // true, NcP false, NcV false. Drive P off and V on: NcP true, NcV false. Both
                    // off: NcP and then NcV become true, and the block below clears NcP again.
                    this.IsDrivePCtrlActive = this.TuneDriveVM.OperationModeVM.IsDrivePCtrlActive;
                    this.IsDriveVCtrlActive = this.TuneDriveVM.OperationModeVM.IsDriveVCtrlActive;
                    this.IsFeedback1Active = this.IsDrivePCtrlActive;
                    this.IsNcPCtrlActive = !this.IsDrivePCtrlActive;
                    this.IsNcVCtrlActive = !this.IsDrivePCtrlActive && !this.IsDriveVCtrlActive;
                    // Keeps the two NC flags exclusive: when the NC also closes the velocity loop,
                    // only NcV stays set.
                    if (this.IsNcVCtrlActive)
                    {
                        this.IsNcPCtrlActive = false;
                    }
                }
                // Runs even without a TuneDrive parent. If DrvLogic is null here, the exception
                // lands in the catch and the method returns false.
                this.IsNcAvailable = this.DrvLogic.IsLInkedNcItemExisted(this.DrvTree);

                // Only the visible page is refreshed. Its own result is ignored, so this method
                // still returns true.
                if (this.CurrentPageViewModel != null) //Update the current content window always
                    await ((DMBaseViewModel)this.CurrentPageViewModel).RefreshView(eRequestMode);

                return true;
            }
            catch { }
            return false;
        }

        ///<inheritdoc/>
        public override async Task OnDMDriveStatusChanged(TcDMDriveStatus tcDMDriveStatus, string statusProp)
        {
            if (tcDMDriveStatus != null)
            {
                // Only a change of IsDriveOnline triggers a full refresh; other status properties
                // and a null status are ignored.
                if (statusProp == nameof(tcDMDriveStatus.IsDriveOnline))
                {
                    await this.RefreshView();
                }
            }
        }

        ///<inheritdoc/>
        public override async Task<bool> Download()
        {
            try
            {
                // Uses the same gate as refreshing, so nothing is written when a refresh would be
                // skipped or no drive logic is set.
                if (this.CanIgnoreRefreshView() || this.DrvLogic == null)
                    return false;

                // Only the current page downloads; edits on the other pages are not sent by this
                // method.
                if (this.CurrentPageViewModel != null) //Update the current content window always
                    await ((DMBaseViewModel)this.CurrentPageViewModel).Download();
                return true;
            }
            catch { }
            return false;
        }
        #endregion interface IDrvControllerViewModel

        #region  Breadcrums

        /// <summary>
        /// Every change of the current page rebuilds the breadcrumb trail.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == nameof(this.CurrentPageViewModel))
                this.InitResetCrums();
        }

        /// <summary>
        /// The Bread crums for the Command 
        /// </summary>
        public ObservableCollection<DMBreadCrumViewModel> Crums { get; private set; }

        /// <summary>
        ///  Initializes the Crums if not alread existed.
        /// </summary>
        private void Init_Crums()
        {
            if (this.Crums == null)
                this.Crums = new ObservableCollection<DMBreadCrumViewModel>();
        }

        /// <summary>
        /// the Bread crums List
        /// </summary>
        private void InitResetCrums()
        {
            this.Crums.Clear();

            if (this.CurrentPageViewModel != null)
            {
                this.AddCrums();
                return;
            }

            // With no current page, the trail is a single overview crumb.
            this.Crums.Add(new DMBreadCrumViewModel(this, this.StepperDirectCtrlOverviewVM));
        }

        /// <summary>
        /// Adds the bread crums 
        /// </summary>
        private void AddCrums()
        {
            // On the overview, one crumb lists position and current control as its items. On
            // either sub-page the same crumb is followed by a second crumb for that page, e.g.
            // Overview > Position control. Any other page leaves the trail empty.
            if (this.CurrentPageViewModel == this.StepperDirectCtrlOverviewVM)
            {
                var cr1 = new DMBreadCrumViewModel(this, this.StepperDirectCtrlOverviewVM);
                this.Crums.Add(cr1);

                cr1.Items.Add(new DMBreadCrumViewModel(this, this.PositionCtrlVM));
                cr1.Items.Add(new DMBreadCrumViewModel(this, this.CurrentCtrlVM));
                return;
            }

            if (this.CurrentPageViewModel == this.PositionCtrlVM || this.CurrentPageViewModel == this.CurrentCtrlVM)
            {
                var cr1 = new DMBreadCrumViewModel(this, this.StepperDirectCtrlOverviewVM);
                this.Crums.Add(cr1);

                cr1.Items.Add(new DMBreadCrumViewModel(this, this.PositionCtrlVM));
                cr1.Items.Add(new DMBreadCrumViewModel(this, this.CurrentCtrlVM));

                var cr2 = new DMBreadCrumViewModel(this, this.CurrentPageViewModel);
                this.Crums.Add(cr2);
            }
        }

        #endregion  Breadcrums

        #region  IDMBaseViewModel

        ///<inheritdoc/>
        public override System.Collections.Generic.List<NavigatorTreeViewModel> GetNavigatorTreeViewModels()
        {
            var trv = new System.Collections.Generic.List<NavigatorTreeViewModel>();
            if (this.StepperDirectCtrlOverviewVM != null)
            {
                // The overview is an expanded root with the position and current pages as
                // children. A node is selected only when the parent view model is active and that
                // node's page is current.
                var ntrvStChart = new NavigatorTreeViewModel(this.StepperDirectCtrlOverviewVM) { IsSelected = this.ParentVM.IsActive && (this.CurrentPageViewModel == this.StepperDirectCtrlOverviewVM), IsExpanded = true };
                ntrvStChart.Children.Add(new NavigatorTreeViewModel(this.PositionCtrlVM) { IsSelected = this.ParentVM.IsActive && this.CurrentPageViewModel == this.PositionCtrlVM });
                var ncn = new NavigatorTreeViewModel(this.CurrentCtrlVM) { IsSelected = this.ParentVM.IsActive && this.CurrentPageViewModel == this.CurrentCtrlVM, IsExpanded = true };
                ntrvStChart.Children.Add(ncn);
                trv.Add(ntrvStChart);
            }
            return trv;
        }
        
        #endregion  IDMBaseViewModel

    }
}
