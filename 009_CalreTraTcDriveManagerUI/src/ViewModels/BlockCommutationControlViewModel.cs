/*
 * Hosts the block commutation controller as four pages (overview, position, velocity and velocity
 * observer) and keeps a breadcrumb trail and a navigator tree matching the selected page. Init
 * passes the same drive logic and tree node to each page. RefreshView copies the drive's position
 * and velocity control state from the parent TuneDriveViewModel's OperationModeVM, derives which
 * controller the NC side owns, and then refreshes the current page. Download acts on the current
 * page alone. Torque and some feedback queries return constant values here.
 */
using CalreTra.TcBaseData;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;

#pragma warning disable 1591

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class BlockCommutationControlViewModel:DMBaseWithPagesViewModel, IDrvControllerViewModel
    {
        #region ctor
        /// <summary>
        /// Chains with a null parent, so TuneDriveVM is null and RefreshView never derives the
        /// control flags.
        /// </summary>
        public BlockCommutationControlViewModel() : this(null)
        {

        }
        public BlockCommutationControlViewModel(DMBaseViewModel parentVM) : base(parentVM)
        {
            this.Name = Strings.Block_commutation_controller;
            // Crums is created before InitPages because InitPages sets CurrentPageViewModel, and
            // InitResetCrums clears this collection whenever a change to that property is
            // reported.
            this.Crums = new ObservableCollection<DMBreadCrumViewModel>();

            InitPages();
    
        }
        #endregion

        #region TuneDriveVM

        public TuneDriveViewModel TuneDriveVM
        {
            get
            {
                // Null unless the parent is a TuneDriveViewModel; in that case RefreshView skips
                // the control-state block.
                return (!(ParentVM is TuneDriveViewModel)) ? null : ((TuneDriveViewModel)ParentVM);
            }
        }

        #endregion

        #region VMs

        public BlockControlOverviewViewModel BlockControlOverViewVM
        {
            get;private set;
        }

        public PositonCtrlViewModel PositionCtrlVM
        {
            get;private set;
        }

        public BlockVelocityCtrlViewModel VeloCtrlVM
        {
            get;private set;
        }

        public VelocityCtrlObserverViewModel VeloCtrlObserverVM
        {
            get;private set;
        }

        #endregion

        #region Init
        protected override void InitPages()
        {
            //Add PageViewModels
            ///=====Control Overview
            ///=====Position Control
            ///=====Velocity Control
            ///==========velocity Observer
            this.PageViewModels.Add(BlockControlOverViewVM = new BlockControlOverviewViewModel(this));
            // Pages are added in display order, so PageViewModels[0], chosen as the default below,
            // is the overview page.
            this.PageViewModels.Add(PositionCtrlVM = new PositonCtrlViewModel(this));
            this.PageViewModels.Add(VeloCtrlVM = new BlockVelocityCtrlViewModel(this));
            this.PageViewModels.Add(VeloCtrlObserverVM = new VelocityCtrlObserverViewModel(this));
            
            //Default Selected 
            this.CurrentPageViewModel = this.PageViewModels[0];
        }
        #endregion

        #region Properties
        /// <summary>
        /// Set on every RefreshView from whether DrvLogic reports a linked NC item for this tree
        /// node.
        /// </summary>
        private bool isNcAvailable;
        public bool IsNcAvailable
        {
            get { return isNcAvailable; }
            set { SetProperty(ref isNcAvailable, value); }
        }

        private bool isNcPCtrlActive;
        public bool IsNcPCtrlActive
        {
            get { return isNcPCtrlActive; }
            set { SetProperty(ref isNcPCtrlActive, value); }
        }

        private bool isNcVCtrlActive;
        public bool IsNcVCtrlActive
        {
            get { return isNcVCtrlActive; }
            set { SetProperty(ref isNcVCtrlActive, value); }
        }

        private bool isVCtrlActive;
        public bool IsDriveVCtrlActive
        {
            get { return isVCtrlActive; }
            set { SetProperty(ref isVCtrlActive, value); }
        }

        private bool isPCtrlActive;
        public bool IsDrivePCtrlActive
        {
            get { return isPCtrlActive; }
            set { SetProperty(ref isPCtrlActive, value); }
        }

        #endregion

        #region For POSCS
        private bool isFeedback1Active = true;
        public bool IsFeedback1Active
        {
            get { return isFeedback1Active; }
            set { SetProperty(ref isFeedback1Active, value); }
        }

        public bool IsFeedback2Active
        {
            set { ;}
            get { return false; }
        }

        public bool IsInternalPosition
        {
            get { return false; }
        }

        public bool IsTffSupported
        {
            get { return false; }
        }

        #endregion

        #region For Torque Control
        /// <summary>
        /// This controller offers no torque features: the texts are fixed null and the support
        /// flags fixed false.
        /// </summary>
        public string TorIffText { get; } = null;
        //Torque Text
        public string TorIcalText
        {
            get { return null; }
        }

        public string TorIsetText { get; } = null;

        public string TorIsetAddText { get; } = null;

        public bool IsFieldWeakeningSupported
        {
            get { return false; }
        }

        public bool IsTorqueCharacteristicSupported
        {
            get { return false; }
        }

        public bool IsDrvTorIsetActive
        {
            get;set;
        }

        public bool IsTorqueCtrlFilterSupported
        {
            get { return false; }
        }

        #endregion

        #region override

        public override void Init(DriveLogic driveLogic, IDriveTree idrvTree)
        {
            base.Init(driveLogic, idrvTree);

            //Init Inner viewmodels
            if (DrvLogic != null && this.DrvTree != null)
            {
                // Each page receives the same logic and tree node; pages that are not
                // DMBaseViewModel are skipped, and nothing is initialised while DrvLogic or
                // DrvTree is null.
                foreach (var page in this.PageViewModels)
                {
                    if (page is DMBaseViewModel)
                        (page as DMBaseViewModel).Init(driveLogic, idrvTree);
                }
            }
        }

        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            if (CanIgnoreRefreshView() || DrvLogic == null)
                return false;

            await base.RefreshView(eRequestMode);

            if (this.TuneDriveVM != null)
            {
                this.IsDrivePCtrlActive = this.TuneDriveVM.OperationModeVM.IsDrivePCtrlActive;
                this.IsDriveVCtrlActive = this.TuneDriveVM.OperationModeVM.IsDriveVCtrlActive;
                
                // Worked states: drive P active gives NcP false and NcV false; drive V active
                // alone gives NcP true and NcV false; neither active gives NcV true, and the check
                // below clears NcP. So exactly one of drive P, NC P and NC V is set, and Feedback1
                // follows drive P.
                this.IsFeedback1Active = this.IsDrivePCtrlActive;
                this.IsNcPCtrlActive = !this.IsDrivePCtrlActive;
                this.IsNcVCtrlActive = (!this.IsDrivePCtrlActive && (!this.IsDriveVCtrlActive));
                if (this.IsNcVCtrlActive)
                {
                    this.IsNcPCtrlActive = false;
                }
            }
            this.IsNcAvailable = DrvLogic.IsLInkedNcItemExisted(DrvTree);
            // Only the current page is refreshed here, with the caller's refresh mode, after the
            // flags above have been set.
            if(this.CurrentPageViewModel != null)
                await (this.CurrentPageViewModel as DMBaseViewModel).RefreshView(eRequestMode);
        
            return true;
        }

        /// <summary>
        /// Override OnDMDriveStatusChanged
        /// </summary>
        /// <param name="tcDMDriveStatus"></param>
        /// <param name="statusProp"></param>
        /// <returns></returns>
        public override async Task OnDMDriveStatusChanged(TcDMDriveStatus tcDMDriveStatus, string statusProp)
        {   
            // Only an online/offline change triggers a full RefreshView; this view model ignores
            // all other status properties.
            if (tcDMDriveStatus != null)
            {
                //refresh all views when drive state is changed, since fault value will be changed.
                if (statusProp == "IsDriveOnline")
                    await RefreshView();
            }
        }

        /// <summary>
        /// Downloads the current page alone; false when the download is skipped or that page's
        /// download throws.
        /// </summary>
        public override async Task<bool> Download()
        {
            try
            {
                if (CanIgnoreRefreshView() || DrvLogic == null)
                    return false;

                //Download inner module
                if (CurrentPageViewModel != null)
                    await (CurrentPageViewModel as DMBaseViewModel).Download();

                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region Crums

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);

            // Every change of the selected page rebuilds the breadcrumb trail from scratch.
            if(propertyName== "CurrentPageViewModel")
            {
                InitResetCrums();
            }
        }

        public ObservableCollection<DMBreadCrumViewModel> Crums
        {
            get;private set;
        }

        private void InitResetCrums()
        {
            Crums.Clear();

            // Without a current page, the trail is just the overview crumb.
            if(CurrentPageViewModel != null )
            {

                AddCrums();
            }
            else
                Crums.Add(new DMBreadCrumViewModel(this, BlockControlOverViewVM));
        }

        /// <summary>
        /// Worked trails: Overview selected gives [Overview]; Position gives [Overview, Position];
        /// Velocity gives [Overview, Velocity with Observer as its item]; Observer gives [Overview,
        /// Velocity with Observer item, Observer]. The overview crumb always lists Position and
        /// Velocity as its items.
        /// </summary>
        private void AddCrums()
        {
            DMBreadCrumViewModel rootCrum = new DMBreadCrumViewModel(this, BlockControlOverViewVM);
            Crums.Add(rootCrum);

            //Add Sub
            rootCrum.Items.Add(new DMBreadCrumViewModel(this, PositionCtrlVM));
            rootCrum.Items.Add(new DMBreadCrumViewModel(this, VeloCtrlVM));

            if(CurrentPageViewModel == PositionCtrlVM||CurrentPageViewModel == VeloCtrlVM)
            {
                DMBreadCrumViewModel subCrum = new DMBreadCrumViewModel(this, CurrentPageViewModel);
                Crums.Add(subCrum);

                if(CurrentPageViewModel == VeloCtrlVM)
                    subCrum.Items.Add(new DMBreadCrumViewModel(this, VeloCtrlObserverVM));
            }
            else if(CurrentPageViewModel == VeloCtrlObserverVM)
            {
                DMBreadCrumViewModel preCrum = new DMBreadCrumViewModel(this, VeloCtrlVM);
                Crums.Add(preCrum);
                preCrum.Items.Add(new DMBreadCrumViewModel(this, VeloCtrlObserverVM));

                Crums.Add(new DMBreadCrumViewModel(this, CurrentPageViewModel));
            }

        }

        #endregion

        #region NavigatorTreeViewModel

        /// <summary>
        /// Builds one root: Overview with children Position and Velocity, where Velocity holds
        /// Observer. A node is selected only when the parent view model is active and its page is
        /// current. The list is empty when the overview page does not exist.
        /// </summary>
        public override List<NavigatorTreeViewModel> GetNavigatorTreeViewModels()
        {
            List<NavigatorTreeViewModel> nava = new List<NavigatorTreeViewModel>();
            if (this.BlockControlOverViewVM != null)
            {
                NavigatorTreeViewModel navatree = new NavigatorTreeViewModel(BlockControlOverViewVM)
                {
                    IsSelected = this.ParentVM.IsActive && (this.CurrentPageViewModel == this.BlockControlOverViewVM),
                    IsExpanded = true,
                };

                //PositionCtrlVM
                navatree.Children.Add(new NavigatorTreeViewModel(PositionCtrlVM)
                {
                    IsSelected = this.ParentVM.IsActive && (this.CurrentPageViewModel == this.PositionCtrlVM),
                });


                //VeloCtrlVM
                var veloTree = new NavigatorTreeViewModel(VeloCtrlVM)
                {
                    IsSelected = this.ParentVM.IsActive && (this.CurrentPageViewModel == this.VeloCtrlVM),
                    IsExpanded = true
                };

                veloTree.Children.Add(new NavigatorTreeViewModel(VeloCtrlObserverVM)
                {
                    IsSelected = this.ParentVM.IsActive && (this.CurrentPageViewModel == this.VeloCtrlObserverVM)
                });
                navatree.Children.Add(veloTree);
                nava.Add(navatree);
            }
            return nava;
        }

        #endregion
    }
}
