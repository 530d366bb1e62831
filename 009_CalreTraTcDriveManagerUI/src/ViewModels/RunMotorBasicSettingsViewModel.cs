/*
 * View model for a run-motor step that offers a fixed list of option entries, a
 * with-load/without-load choice and a go-on command. Init binds it to an inverter channel;
 * RefreshView then looks up a linked NC axis and enables going on only when TwinCAT is in run mode
 * and the drive is online, otherwise filling GoOnInfo with the reason. OnDMDriveStatusChanged
 * calls RefreshView again when either of those two status flags changes. The two load flags drive
 * the computed visibility properties, and GoOnCommand hands this instance to a delegate the owner
 * supplies through setGoOnDelegate.
 */
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;
using CalreTra.TcDriveManagerUI.Helper;
using System;
using System.Collections.ObjectModel;
using System.Text;
using System.Threading.Tasks;
using System.Windows;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// This class contains properties that the main view can data bind to.
    /// </summary>
    public class RunMotorBasicSettingsViewModel : DMBaseViewModel
    {
        /// <summary>
        /// Set only by Init when the tree node is a DMInverterChannelType; RefreshView reads its
        /// TcLink and ChnId, so Init must run with such a node before a refresh.
        /// </summary>
        private DMInverterChannelType drvChannel;
        private bool hasLinkeNcAxis = false;
        private bool canGoOn = false;
        /// <summary>
        /// Tree item of the NC axis linked to this channel, or null when the lookup finds none.
        /// </summary>
        private TcSmTreeItem ncItem;

        private string goOnInfo = string.Empty;
        /// <summary>
        /// Defaults are without load true and with load false, so settings start visible and the
        /// warning starts collapsed.
        /// </summary>
        private bool runMotorWithoutLoad = true;
        private bool runMotorWithLoad = false;

        private ObservableCollection<RunMotorOptionsViewModel> runMotorOptions;


        #region Lifecycle Management

        public RunMotorBasicSettingsViewModel() : this(null)
        {
        }

        public RunMotorBasicSettingsViewModel(DMBaseViewModel parentVM)
            : base(parentVM)
        {
            Name = "Run motor: step 1";
            initRunMotorBasicSettings();
        }

        /// <summary>
        /// Adds six entries in a fixed order: the first three are created with true, the last three
        /// with false.
        /// </summary>
        private void initRunMotorBasicSettings()
        {
            RunMotorOptions = new ObservableCollection<RunMotorOptionsViewModel>();
            RunMotorOptions.Add(new RunMotorOptionsViewModel("Motor", true));
            RunMotorOptions.Add(new RunMotorOptionsViewModel("Feedback", true));
            RunMotorOptions.Add(new RunMotorOptionsViewModel("Holdingbrake", true));
            RunMotorOptions.Add(new RunMotorOptionsViewModel("Feedback2", false));
            RunMotorOptions.Add(new RunMotorOptionsViewModel("Limit switch", false));
            RunMotorOptions.Add(new RunMotorOptionsViewModel("Safety", false));
        }


        /// <summary>
        /// If driveTree is not an inverter channel, drvChannel keeps its earlier value.
        /// </summary>
        public override void Init(DriveLogic driveLogic, IDriveTree driveTree)
        {
            base.Init(driveLogic, driveTree);
            try
            {
                if (driveTree is DMInverterChannelType)
                {
                    drvChannel = driveTree as DMInverterChannelType;
                }
            }
            catch (Exception e)
            {
                e.ToString();
            }
        }

        public bool HasLinkeNcAxis
        {
            get { return this.hasLinkeNcAxis; }
            private set { this.SetProperty(ref this.hasLinkeNcAxis, value); }
        }

        public bool CanGoOn
        {
            get { return this.canGoOn; }
            private set { this.SetProperty(ref this.canGoOn, value); }
        }

        public string GoOnInfo
        {
            get { return this.goOnInfo; }
            private set { this.SetProperty(ref this.goOnInfo, value); }
        }

        #endregion // Lifecycle Management

        #region DMBaseViewModel

        /// <summary>
        /// Returns false without touching any state when the base refresh fails; otherwise it
        /// recomputes the axis link, CanGoOn and GoOnInfo and returns true.
        /// </summary>
        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            if (!await base.RefreshView(eRequestMode))
            {
                return false;
            }

            // Any null along the chain (logic, config or lookup result) leaves ncItem null, which
            // makes HasLinkeNcAxis false.
            this.ncItem = this.TcLogic?.NcCncMcConfig?.GetLinkedNcCncMcAxis(this.drvChannel.TcLink.IoItemPathName, this.drvChannel.ChnId)?.SmTreeItem;
            this.HasLinkeNcAxis = (this.ncItem != null);

            // DrvData is cast directly, so it must be a TcDMDriveBase here.
            var isTcInRun = ((TcDMDriveBase)this.DrvData).Status.IsTcInRunMode;
            var isOnline = ((TcDMDriveBase)this.DrvData).Status.IsDriveOnline;
            this.CanGoOn = isTcInRun && isOnline;
            // Run mode is tested first, so when both run mode and online are false, only the
            // run-mode message is shown; for example, run mode true and online false gives CanGoOn
            // false and the offline text.
            if (!isTcInRun)
            {
                var info = new StringBuilder();
                info.AppendLine(Strings.TwinCAT_has_to_be_in_run_mode);
                info.AppendLine(Strings.Be_sure_to_have_activated_the_);
                this.GoOnInfo = info.ToString();
            }
            else if (!isOnline)
            {
                var info = new StringBuilder();
                info.AppendLine(Strings.Drive_is_offline);
                info.AppendLine(Strings.Be_sure_to_have_the_EtherCAT_p);
                this.GoOnInfo = info.ToString();
            }
            else
            {
                // Clearing the text removes a message left over from an earlier refresh once both
                // conditions hold.
                this.GoOnInfo = string.Empty;
            }

            return true;
        }
        #endregion // DMBaseViewModel

        #region INotifyPropertiesChanged
        /// <summary>
        /// Will be called if the relevant DriveAxisStatus bits has changed in PLC.
        /// </summary>
        /// <param name="tcDMDriveStatus"></param>
        /// <param name="statusProp"></param>
        public override async Task OnDMDriveStatusChanged(TcDMDriveStatus tcDMDriveStatus, string statusProp)
        {
            // A null status is ignored, and only the two flags that feed CanGoOn trigger a full
            // refresh; other status properties change nothing here.
            if (tcDMDriveStatus == null)
                return;
            if (statusProp == "IsDriveOnline" ||
                statusProp == "IsTcInRunMode")
                await this.RefreshView();
        }
        #endregion // INotifyPropertisChanged
        
        public bool RunMotorWithoutLoad
        {
            get { return this.runMotorWithoutLoad; }
            set {
                // SettingsVisibility and WarningVisibility have no backing fields, so their change
                // is raised by hand whenever a flag that feeds them changes.
                if (SetProperty(ref this.runMotorWithoutLoad, value))
                {
                    OnPropertyChanged("SettingsVisibility");
                    OnPropertyChanged("WarningVisibility");
                }
            }
        }

        public bool RunMotorWithLoad
        {
            get { return this.runMotorWithLoad; }
            set {
                if (SetProperty(ref this.runMotorWithLoad, value))
                {
                    OnPropertyChanged("SettingsVisibility");
                    OnPropertyChanged("WarningVisibility");
                }
            }
        }

        /// <summary>
        /// Collapsed only when both load flags are false; for example, with load false and without
        /// load true gives Visible.
        /// </summary>
        public Visibility SettingsVisibility
        {
            get {
                if (this.runMotorWithLoad == false && this.runMotorWithoutLoad == false)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Depends on the with-load flag alone; the without-load flag does not affect it.
        /// </summary>
        public Visibility WarningVisibility
        {
            get
            {
                if (this.runMotorWithLoad == false)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        public ObservableCollection<RunMotorOptionsViewModel> RunMotorOptions
        {
            get { return this.runMotorOptions; }
            set { SetProperty(ref this.runMotorOptions, value); }
        }

        /// <summary>
        /// Stays null until setGoOnDelegate is called; the command invokes it with this instance.
        /// </summary>
        private executeGoOnCommand goOnDelegate = null;
        private System.Windows.Input.ICommand goOnCommand = null;

        public void setGoOnDelegate(executeGoOnCommand dele)
        {
            this.goOnDelegate = dele;
        }

        public System.Windows.Input.ICommand GoOnCommand
        {
            get
            {
                if (goOnCommand == null)
                {
                    // Built once and cached; the delegate field is read when the command runs, so
                    // a delegate set after the command was first fetched is still used.
                    goOnCommand = new RelayCommand(p =>
                    {
                        this.goOnDelegate(this);
                    });
                }
                return goOnCommand;
            }
        }
    }
}
