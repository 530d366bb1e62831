using System;
using System.Threading.Tasks;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;
using CalreTra.TcDriveManagerUI.Resources;
using System.Windows;
using Privalix.TcDriveUICommon.ViewModels;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// <c> RunMotorViewModel </c> view model represents a running motor parameter setting page. 
    /// It handles a parent page as the root container where both <c> RunMotorSettingsViewModel </c> and
    /// <c> RunMotorBasicSettings </c> page are embeded into as sub-pages. Besides, 
    /// it manages the header of running motor settings page as well as to trigger child pages 
    /// reflash according to current drive paramters to be synchronization with UI.
    /// </summary>
    public class RunMotorViewModel : DMBaseViewModel
    {
        /// <summary> The inverter channel of the drive, if the page belongs to one </summary>
        private DMInverterChannelType drvChannel;

        public RunMotorBasicSettingsViewModel RunMotorBasicSettings { get; private set; } = null;
        public RunMotorSettingsViewModel RunMotorSettings { get; private set; } = null;

        private DMBaseViewModel currentRunMotorSettingsVM;

        public RunMotorViewModel(DMBaseViewModel parentVM) : base(parentVM) {
            this.Name = Strings.Run_motor;
            this.Symbol = PictureDb.GetXamlPic("Run motor");
            this.InitRunMotor();
        }

        /// <summary>
        /// Both child pages are built once and share the toggle delegate; the basic settings page
        /// is shown first.
        /// </summary>
        private void InitRunMotor()
        {
            this.RunMotorBasicSettings = new RunMotorBasicSettingsViewModel(this);
            this.RunMotorBasicSettings.setGoOnDelegate(this.changeCurrentViewModel);
            
            this.RunMotorSettings = new RunMotorSettingsViewModel(this);
            this.RunMotorSettings.setGoOnDelegate(this.changeCurrentViewModel);
            this.CurrentRunMotorSettingsVM = this.RunMotorBasicSettings;
        }

        public override void Init(DriveLogic driveLogic, IDriveTree driveTree)
        {
            base.Init(driveLogic, driveTree);
            if(driveTree is DMInverterChannelType)
            {
                this.drvChannel = (DMInverterChannelType) driveTree;
            }
            this.RunMotorBasicSettings.Init(driveLogic, driveTree);
            this.RunMotorSettings.Init(driveLogic, driveTree);
        }

        /// <summary>
        /// Only RunMotorSettings is disposed here; RunMotorBasicSettings is not.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if(this.RunMotorSettings != null)
            {
                this.RunMotorSettings.Dispose();
            }
        }

        /// <summary>
        /// Toggle the switch of a child class, <c>RunMotorSettings</c> and <c>RunMotorBasicSettings</c>
        /// </summary>
        public async void changeCurrentViewModel(DMBaseViewModel o) {
            try
            {
                // Leaving the detailed settings page goes back to basic. Any other caller opens
                // the detailed page and passes on the basic page's without-load choice as
                // IsNcOperationSupported.
                if (this.RunMotorSettings == o)
                {
                    this.CurrentRunMotorSettingsVM = this.RunMotorBasicSettings;
                }
                else
                {
                    this.CurrentRunMotorSettingsVM = this.RunMotorSettings;
                    this.RunMotorSettings.IsNcOperationSupported = this.RunMotorBasicSettings.RunMotorWithoutLoad;
                }
                await RefreshView();
            }
            catch (Exception ex)
            {
                // An async void method cannot be awaited, so this rethrow reaches the
                // synchronization context, not the caller, and resets the stack trace.
                throw ex;
            }
        }

        public DMBaseViewModel CurrentRunMotorSettingsVM
        {
            get
            {
                return this.currentRunMotorSettingsVM;
            }
            set
            {
                // Exactly one child page is active at a time: the old page is deactivated before
                // the new one is activated.
                if (this.currentRunMotorSettingsVM != null && currentRunMotorSettingsVM is IPageViewModel viewModel)
                {
                    viewModel.IsActive = false;
                }
                this.currentRunMotorSettingsVM = value;
                if(this.currentRunMotorSettingsVM != null && currentRunMotorSettingsVM is IPageViewModel viewModel1)
                {
                    viewModel1.IsActive = true;
                }
                this.OnPropertyChanged("CurrentRunMotorSettingsVM");
            }
        }

        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            // Only the visible child page is refreshed, and only when the base refresh succeeds.
            if (!await base.RefreshView(eRequestMode))
            {
                return false;
            }
            if (this.currentRunMotorSettingsVM != null)
            {
                await this.currentRunMotorSettingsVM.RefreshView(eRequestMode);
            }
            return true;
        }

        public override void ChangeToCompatibleType(ChangeToCompatibleTypeState state)
        {
            base.ChangeToCompatibleType(state);
            if (RunMotorBasicSettings != null)
            {
                RunMotorBasicSettings.ChangeToCompatibleType(state);
            }
            if (RunMotorSettings != null)
            {
                RunMotorSettings.ChangeToCompatibleType(state);
            }
        }

        public override async Task<bool> Download()
        {
            try
            {
                if (CanIgnoreRefreshView() || DrvLogic == null)
                {
                    return false;
                }

                if (this.currentRunMotorSettingsVM != null)
                {
                    // Download goes only to the child page currently shown; any exception makes
                    // this method return false.
                    await this.currentRunMotorSettingsVM.Download();
                }
                
                return true;
            }
            catch
            {
            }
            return false;
        }
    }

    /// <summary>
    /// A view model for a <c>RunMotorBasicSettingsViewModel</c> checkbox option.
    /// Depending on a specific product/ firmware, <c>RunMotorBasicSettingsViewModel</c> also may have some different options, so is represented by this view model.
    /// </summary>
    public class RunMotorOptionsViewModel : ObservableObject
    {
        public RunMotorOptionsViewModel(string description, bool isChecked)
        {
            this.Description = description;
            this.IsChecked = isChecked;
        }

        public string Description { get; set; }
        private bool isChecked;
        public bool IsChecked
        {
            get
            {
                return this.isChecked;
            }
            set
            {
                SetProperty(ref this.isChecked, value, "IsChecked");
            }
        }
    }
}
