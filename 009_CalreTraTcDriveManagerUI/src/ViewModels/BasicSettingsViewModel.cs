/*
 * Builds the basic settings pages for one drive entry and passes work on to them. Init rebuilds
 * the page list from what the drive logic reports as supported, then initialises each page. Later
 * calls to Download, RefreshView, ChangeToCompatibleType and Dispose go to the pages in list
 * order. The same list feeds the navigator tree, where only visible pages get a node. ResetAll
 * asks for confirmation, resets the drive through the drive logic and may then offer a
 * manufacturer reset. MotorPage holds a separate reference to the motor page made in each rebuild.
 */
using System;

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;
using CalreTra.TcDriveManagerUI.Resources;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class BasicSettingsViewModel : DMBaseViewModel
    {
        /// <summary>
        /// Set by Init only when the given tree is an inverter channel; otherwise it keeps its
        /// earlier value.
        /// </summary>
        private DMInverterChannelType drvChannel;

        private MotorSettingViewModel motorPage;
        /// <summary>
        /// Created on first access through BasicSettingPageViewModels, so readers of that property
        /// never see null.
        /// </summary>
        private ObservableCollection<BasicSettingBaseViewModel> _pageViewModels;

        private ICommand resetAllCommand = null;

        /// <summary>
        /// The designer path chains to the main constructor with no parent and then adds seven
        /// pages without any support check, including a safety page that the runtime build never
        /// adds.
        /// </summary>
        [DesignOnly(true)]
        public BasicSettingsViewModel() : this(null)
        {
            // init for designtime
            InitBasicSettingPagesDesigntime();
        }

        private void InitBasicSettingPagesDesigntime()
        {
            BasicSettingPageViewModels.Add(MotorPage = new MotorSettingViewModel(this) { IsActive = true });
            BasicSettingPageViewModels.Add(new Feedback1SettingViewModel(this) { IsActive = true });
            BasicSettingPageViewModels.Add(new BrakeSettingViewModel(this) { IsActive = true });
            BasicSettingPageViewModels.Add(new Feedback2SettingViewModel(this) { IsActive = true });
            BasicSettingPageViewModels.Add(new DigitalIOsViewModel(this) { IsActive = true });
            BasicSettingPageViewModels.Add(new LoadSettingViewModel(this) { IsActive = true });
            BasicSettingPageViewModels.Add(new SafetySettingViewModel(this) { IsActive = true });
        }
        
        public BasicSettingsViewModel(DMBaseViewModel parentVM) : base(parentVM)
        {
            Name = Strings.Basic_settings;
            Symbol = PictureDb.GetXamlPic("Basic settings");
        }

        public MotorSettingViewModel MotorPage 
        { 
            get { return this.motorPage; }
            set { SetProperty(ref this.motorPage, value); }
        }

        /// <summary>
        /// Each call clears and recreates the pages, so the pages and MotorPage from an earlier
        /// call are replaced; the new pages then receive Init with the same logic and tree, in list
        /// order.
        /// </summary>
        public override void Init(DriveLogic driveLogic, IDriveTree driveTree)
        {
            base.Init(driveLogic, driveTree);
            
            if (driveTree is DMInverterChannelType)
            {
                this.drvChannel = (DMInverterChannelType)driveTree;
            }
            InitBasicSettingPagesRuntime();
            foreach (BasicSettingBaseViewModel pageVM in BasicSettingPageViewModels)
            {
                if (pageVM != null)
                {
                    pageVM.Init(driveLogic, driveTree);
                }
            }
        }

        /// <summary>
        /// The order is fixed: motor, first feedback, brake, then second feedback if supported,
        /// load, and digital I/O if TcLogic exists and reports support. This gives six pages when
        /// both optional pages apply and four or five otherwise.
        /// </summary>
        private void InitBasicSettingPagesRuntime()
        {
            BasicSettingPageViewModels.Clear();

            BasicSettingPageViewModels.Add(MotorPage = new MotorSettingViewModel(this) { IsActive = true });
            BasicSettingPageViewModels.Add(new Feedback1SettingViewModel(this) { IsActive = true });
            BasicSettingPageViewModels.Add(new BrakeSettingViewModel(this) { IsActive = true });

            // the following two pages might be invisible

            // Feedback2
            if (this.DrvLogic.IsFeedback2Supported(this.TcLogic, this.DrvTree))
            {
                BasicSettingPageViewModels.Add(new Feedback2SettingViewModel(this) { IsActive = true });
            }

            // load settings
            BasicSettingPageViewModels.Add(new LoadSettingViewModel(this) { IsActive = true });

            // digital outputs
            if ((this.TcLogic != null) && this.TcLogic.IsDigitalIOsSupported(this.DrvTree))
            {
                // This is the only page in this build whose HasDetails is set here, and
                // FindAndSelectPage opens details only for pages with HasDetails.
                BasicSettingPageViewModels.Add(new DigitalIOsViewModel(this) { IsActive = true, HasDetails = true });
            }

        }

        /// <summary>
        /// Each visible page gets one collapsed node. A node starts selected only while this view
        /// model is active and that page's details are visible, so when it is inactive no child is
        /// preselected.
        /// </summary>
        public override List<NavigatorTreeViewModel> GetNavigatorTreeViewModels()
        {
            List<NavigatorTreeViewModel> sublayer = new List<NavigatorTreeViewModel>();
            foreach (BasicSettingBaseViewModel pageVM in this.BasicSettingPageViewModels)
            {
                if (pageVM.Visibility == Visibility.Visible)
                {
                    sublayer.Add(new NavigatorTreeViewModel(pageVM) { IsExpanded = false, IsSelected = (this.IsActive && (pageVM.DetailsVisibility == Visibility.Visible)) });
                }
            }
            return sublayer;
        }

        /// <summary>
        /// Pages are matched by reference and must be visible. The first match opens its details if
        /// it has any and ends the search; when nothing matches, the call has no effect.
        /// </summary>
        protected override void FindAndSelectPage(DMBaseViewModel page)
        {
            // find locally
            foreach (BasicSettingBaseViewModel pageVM in this.BasicSettingPageViewModels)
            {
                if ((pageVM == page) && (pageVM.Visibility == Visibility.Visible))
                {
                    if (pageVM.HasDetails)
                    {
                        pageVM.DetailsVisibility = Visibility.Visible;
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Pages download one after another in list order, and the method returns true once all of
        /// them have finished. It returns false without touching any page when refresh can be
        /// ignored or there is no drive logic. An exception from any page stops the remaining pages
        /// and also gives false.
        /// </summary>
        public override async Task<bool> Download()
        {
            try
            {
                if (CanIgnoreRefreshView() || (this.DrvLogic == null))
                {
                    return false;
                }

                foreach (BasicSettingBaseViewModel pageVM in this.BasicSettingPageViewModels)
                {
                    if (pageVM != null)
                    {
                        // we need to wait for the dowload to be done to avoid concurrency
                        await pageVM.Download();
                    }
                }
                return true;

            }
            catch

            { }

            return false;
        }

        public ObservableCollection<BasicSettingBaseViewModel> BasicSettingPageViewModels
        {
            get 
            {
                if (this._pageViewModels == null)
                {
                    this._pageViewModels = new ObservableCollection<BasicSettingBaseViewModel>();
                }
                return this._pageViewModels; 
            }
        }

        /// <summary>
        /// Uses the same guard as Download, then awaits each page's refresh in list order with the
        /// same mode. Unlike Download, an exception from a page reaches the caller.
        /// </summary>
        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            if (CanIgnoreRefreshView() || (DrvLogic == null))
            {
                return false;
            }
            foreach (BasicSettingBaseViewModel pageVM in this.BasicSettingPageViewModels)
            {
                // we need to wait for refresh of each page
                await pageVM.RefreshView(eRequestMode);
            }
            return true;
        }

        /// <summary>
        /// The base handles its own state first, then each page receives the same state object.
        /// </summary>
        public override void ChangeToCompatibleType(ChangeToCompatibleTypeState state)
        {
            base.ChangeToCompatibleType(state);
            foreach (BasicSettingBaseViewModel pageVM in this.BasicSettingPageViewModels)
            {
                pageVM.ChangeToCompatibleType(state);
            }
        }
       
        public ICommand ScrollChangedCommand { get; private set; }

        /// <summary>
        /// Created once on first read and reused; each execution starts ResetAll.
        /// </summary>
        public ICommand ResetAllCommand
        {
            get
            {
                if (this.resetAllCommand == null)
                {
                    this.resetAllCommand = new Privalix.TcDriveUICommon.ViewModels.RelayCommand(async p => await ResetAll());
                }
                return this.resetAllCommand;
            }
        }

        /// <summary>
        /// Does nothing unless both the drive logic and TcLogic exist. A generic selection window
        /// is reused with its selection list hidden. Its checkbox appears only when the slots
        /// manager holds at least one slot. A closed or cancelled dialog (DialogResult null or
        /// false) ends the method.
        /// </summary>
        private async Task ResetAll()
        {            
            if ((this.DrvLogic != null) && (this.TcLogic != null))
            {
                string strShortDescription = Strings.Do_you_really_want_to_reset_al_1;                

                // ask for sure                
                Views.DMSimpleSelectionWindow win = new Views.DMSimpleSelectionWindow();
                win.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                win.Title = this.Name;                
                win.lblDescription.Text = strShortDescription;
                win.lblDescription.FontSize = 16;
                win.cmbSeletions.Visibility = Visibility.Collapsed;                
                win.chkOption.Visibility = ((this.TcLogic.SlotsManager != null) && (this.TcLogic.SlotsManager.Slots != null) && (this.TcLogic.SlotsManager.Slots.Count > 0)) 
                                            ? Visibility.Visible : Visibility.Collapsed;
                win.chkOptionText.Text = Strings.Reset_all_slots_to_default_set;
                win.Owner = Application.Current.MainWindow;
                win.ShowDialog();

                if (win.DialogResult != null)
                {
                    if ((bool)win.DialogResult)
                    {                        
                        // The checkbox is read even when it is collapsed; an indeterminate state
                        // counts as false.
                        bool optionSelected = win.chkOption.IsChecked ?? false;  
                        bool resetIsOk =  this.DrvLogic.ResetAll(this.TcLogic, this.DrvTree, optionSelected);

                        // The DC link voltage update runs only after a successful reset. The
                        // manufacturer reset question below is asked whether or not the reset
                        // succeeded.
                        if (resetIsOk)
                        {
                            this.DrvLogic.SetPowerSupplyAndAllFollowersMaxDclinkVoltage(this.DrvTree, false, false);
                        }

                        // ask to reset settings to manufcaturer settings
                        if (await this.TcLogic.CanResetToManufacturerSettings(this.DrvTree))
                        {                            
                            // No is the default button, so pressing Enter does not start the
                            // manufacturer reset.
                            if (MessageBoxResult.Yes == MessageBox.Show(Application.Current.MainWindow, Strings.Do_you_want_to_reset_the_devic, Strings.Reset_all, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No))
                            {
                                await this.TcLogic.ResetToManufacturerSettings(this.DrvTree);
                            }
                        }
                    }
                }                                
            }
        }

        /// <summary>
        /// The base is disposed before the pages, and null entries are skipped.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            foreach (BasicSettingBaseViewModel pageVM in this.BasicSettingPageViewModels)
            {
                pageVM?.Dispose();
            }
        }
    }

}
