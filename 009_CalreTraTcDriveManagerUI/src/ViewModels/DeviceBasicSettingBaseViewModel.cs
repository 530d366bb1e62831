using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Privalix.TcDriveCommon.Systems;
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcDriveManagerLib;



namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// view model class for device basic setting system page
    /// </summary>
    public class DeviceBasicSettingBaseViewModel : DMBaseViewModel
    {
        /// <summary>
        /// initiates a new Instance of DeviceBasicSettingBaseViewModel
        /// </summary>
        public DeviceBasicSettingBaseViewModel()
            :this(null)
        {
        }

        /// <summary>
        /// Bound summary text; derived classes may override Summary to compute it.
        /// </summary>
        private string summary;               // brief paragraph about the current setting, show at IsExpaned = true mode
        private bool hasDetails;              // = true if there are modifiable settings in the expanded region
        private Visibility detailsVisibility = Visibility.Collapsed; // Visibility property for the expanded region

        /// <summary>
        /// Online button hidden by default; pages that support an online check make it visible.
        /// </summary>
        private Visibility onlienCheckVisibility = Visibility.Hidden;

        private ICommand changeDetailsVisibilityCommand;

        private bool isOnlineCheckEnabled;
        private ICommand onlineCheckCommand;

        private Visibility selectVisibility = Visibility.Hidden;
        private ICommand selectCommand;

        private bool isResetEnabled;
        private Visibility resetVisibility = Visibility.Hidden;
        private ICommand resetCommand;

        private Visibility inUseVisibility = Visibility.Hidden;
        private bool isInUse;
        private ICommand setIsInUseCommand;
        private bool isInUseEnabled;

        /// <summary>
        /// initiates a new Instance of DeviceBasicSettingBaseViewModel
        /// </summary>
        public DeviceBasicSettingBaseViewModel(DMBaseViewModel parentVM)
            :base(parentVM)
        {
        }

        /// <summary>
        /// Gets and sets a short summary about this component
        /// </summary>
        public virtual string Summary
        {
            get { return this.summary; }
            set 
            { 
                this.SetProperty(ref this.summary, value);
            }
        }

        /// <summary>
        /// Gets and sets the flag indicating whether there's additional info to show
        /// </summary>
        public bool HasDetails
        {
            get { return this.hasDetails; }
            set { this.SetProperty(ref this.hasDetails, value); }
        }

        /// <summary>
        /// Gets and sets the additional info visibility
        /// </summary>
        public Visibility DetailsVisibility
        {
            get { return this.detailsVisibility; }
            set { this.SetProperty(ref this.detailsVisibility, value); }
        }
        /// <summary>
        /// Gets the Change Details Visibility Command
        /// </summary>
        public ICommand ChangeDetailsVisibilityCommand
        {
            get
            {
                if (this.changeDetailsVisibilityCommand == null)
                {
                    // Always executable; toggles the expanded region between collapsed and
                    // visible.
                    this.changeDetailsVisibilityCommand = new RelayCommand(p => { this.ChangeDetailsVisibility(); }, p => true);
                }

                return this.changeDetailsVisibilityCommand;
            }
        }
        /// <summary>
        ///  changes details visibility variable
        /// </summary>
        private void ChangeDetailsVisibility()
        {
            // Any state other than Collapsed, including Hidden, counts as expanded and collapses.
            if (this.detailsVisibility == Visibility.Collapsed)
            {
                this.DetailsVisibility = Visibility.Visible;
            }
            else
            {
                this.DetailsVisibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Gets and sets the online button visibility 
        /// </summary>
        public Visibility OnlineCheckVisibility
        {
            get { return this.onlienCheckVisibility; }
            set { this.SetProperty(ref this.onlienCheckVisibility, value); }
        }

        /// <summary>
        /// Gets and sets the state whether the online button is enabled or not
        /// </summary>
        public bool IsOnlineCheckEnabled
        {
            get { return this.isOnlineCheckEnabled; }
            // Only derived classes set this, typically from the drive's online status.
            protected set { this.SetProperty(ref this.isOnlineCheckEnabled, value); }
        }
        /// <summary>
        /// Gets the online check command
        /// </summary>
        public ICommand OnlineCheckCommand
        {
            get
            {
                if (this.onlineCheckCommand == null)
                {
                    // Exceptions thrown by OnlineCheck surface in an async lambda with nothing to
                    // catch them, so overrides should handle their own errors.
                    this.onlineCheckCommand = new RelayCommand(async p => { await this.OnlineCheck(); });
                }

                return this.onlineCheckCommand;
            }
        }

        /// <summary>
        /// starts online check
        /// </summary>
        /// <returns>a Task</returns>
        protected virtual async Task OnlineCheck()
        {
            // Default does nothing; pages with an online check override it.
            await DMUtil.CompletedTask;
        }

        /// <summary>
        /// Gets and sets the Select button visibility
        /// </summary>
        public Visibility SelectVisibility
        {
            get
            {
                return this.selectVisibility;
            }

            set
            {
                this.SetProperty(ref this.selectVisibility, value);
            }
        }
        /// <summary>
        /// Gets the Select button command
        /// </summary>
        public virtual ICommand SelectCommand
        {
            get
            {
                if (this.selectCommand == null)
                {
                    // Created once and reused, so the bound button keeps the same command
                    // instance.
                    this.selectCommand = new RelayCommand(async p => { await this.Select(); });
                }

                return this.selectCommand;
            }
        }

        /// <summary>
        /// selects logic
        /// </summary>
        protected virtual async Task Select()
        {
            // Default does nothing; pages with a select button override it.
            await DMUtil.CompletedTask;
        }

        /// <summary>
        /// Gets and sets the Reset button visibility
        /// </summary>
        public Visibility ResetVisibility
        {
            get
            {
                return this.resetVisibility;
            }

            set
            {
                this.SetProperty(ref this.resetVisibility, value);
            }
        }
        /// <summary>
        /// Gets and sets the state whether the rest button is enabled of not
        /// </summary>
        public bool IsResetEnabled
        {
            get { return this.isResetEnabled; }
            set { this.SetProperty(ref this.isResetEnabled, value); }
        }
        /// <summary>
        /// Gets the Reset button command
        /// </summary>
        public virtual ICommand ResetCommand
        {
            get
            {
                if (this.resetCommand == null)
                {
                    this.resetCommand = new RelayCommand(async p => { await this.Reset(); });
                }

                return this.resetCommand;
            }
        }

        /// <summary>
        /// does reset
        /// </summary>
        protected virtual async Task Reset()
        {
            // Default does nothing; pages with a reset button override it.
            await DMUtil.CompletedTask;
        }

        /// <summary>
        /// Gets and sets the in use button visibility
        /// </summary>
        public Visibility IsInUseVisibility
        {
            get
            {
                return this.inUseVisibility;
            }

            set
            {
                this.SetProperty(ref this.inUseVisibility, value);
            }
        }

        /// <summary>
        /// Gets and sets if the device is in use or not
        /// </summary>
        public bool IsInUse
        {
            get { return this.isInUse; }
            set { this.SetProperty(ref this.isInUse, value); }
        }

        /// <summary>
        /// Gets the set in use command
        /// </summary>
        public ICommand SetIsInUseCommand
        {
            get
            {
                if (this.setIsInUseCommand == null)
                {
                    this.setIsInUseCommand = new RelayCommand(async p => { await this.SetIsInUse(); });
                }

                return this.setIsInUseCommand;
            }
        }

        /// <summary>
        /// sets in use state
        /// </summary>
        protected virtual async Task SetIsInUse()
        {
            // Default does nothing; pages with an in-use toggle override it.
            await DMUtil.CompletedTask;
        }

        /// <summary>
        /// Gets and sets whether the set in use button is enabled or not
        /// </summary>
        public bool IsInUseEnabled
        {
            get { return this.isInUseEnabled; }
            set { this.SetProperty(ref this.isInUseEnabled, value); }
        }
    }
}
