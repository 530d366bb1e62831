/*
 * Hosts the settings pages of one inverter channel: basic settings, scaling, run motor, tune
 * drive, diagnostics and connectivity. They are created in that order, so index 0 is basic
 * settings. Init hands the drive logic and tree to every page, works out the Drive Manager 1
 * migration banner, decides whether the run motor page is shown and opens the first page. Refresh
 * and download go to whichever page is current. A status change on this channel's NC link can hide
 * or show the run motor page again.
 */
using CalreTra.TcDriveManagerLib;
using System.Threading.Tasks;
using Privalix.TcDriveUICommon.ViewModels;
using System.Windows.Input;
using System.Windows.Documents;
using System.Windows;
using System.Linq;
using System;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class InverterChnPageViewModel : DMBaseWithPagesViewModel
    {
        DMInverterChannelType DrvChannel;

        /// <summary>
        /// Viewmodel for connectivity settings
        /// </summary>
        private ConnectivityViewModel connectivity;

        /// <summary>
        /// Viewmodel for basic settings
        /// </summary>
        private BasicSettingsViewModel basicSettings;
        public BasicSettingsViewModel BasicSettingVM
        {
            get { return basicSettings; }
        }

        private ScalingViewModel scaling;
        private RunMotorViewModel runMotor;
        private TuneDriveViewModel tuneDrive;
        private DiagnosticsViewModel diagnostics;

        public InverterChnPageViewModel() : this(null) { }

        public InverterChnPageViewModel(DMBaseViewModel parentVM) : base(parentVM)
        {
            // InitPages runs before InitNavigator, so the page list is filled when the navigator
            // is set up.
            IsActive = true;
            InitPages();
            InitNavigator();
        }
        protected override void InitPages()
        {
            PageViewModels.Add(basicSettings = new BasicSettingsViewModel(this));
            PageViewModels.Add(scaling = new ScalingViewModel(this));
            PageViewModels.Add(runMotor = new RunMotorViewModel(this));
            PageViewModels.Add(tuneDrive = new TuneDriveViewModel(this));
            PageViewModels.Add(diagnostics = new DiagnosticsViewModel(this));
            PageViewModels.Add(connectivity = new ConnectivityViewModel(this));
        }

        public override void Init(DriveLogic driveLogic, IDriveTree driveTree)
        {
            base.Init(driveLogic, driveTree);
            // A TwinCAT logic object is derived from the drive logic only if none is set yet.
            if (TcLogic == null && DrvLogic != null && DrvTree != null)
                TcLogic = DrvLogic.GetTwinCATLogic(DrvTree);

            // Without drive data the pages are not initialised and no page becomes current.
            if (DrvData != null)
            {
                new DM2PerfermanceTracer(string.Format("TcDriveManagerUI.ViewModels.InverterChnPageViewModel.Init @{0}.Chn{1}", DrvData.Name, ((DMInverterChannelType)DrvTree).ChnId));
                PrivalixBanner.RefreschStatus(DrvTree, DrvData, DrvLogic.GetAxisStateText(DrvTree, DrvData));
                RefreshEnable();

                if (driveTree is DMInverterChannelType)
                {
                    DrvChannel = (DMInverterChannelType)driveTree;
                    
                    // The banner shows only when this page is enabled and some block of the
                    // channel reports missing motor, feedback 1 or feedback 2 parameters from
                    // migration. The message text is set to match, or null when there is no
                    // banner.
                    DM1MigrationErrorVisible = IsEnabled && DrvChannel.Block?.FirstOrDefault(p => p.DM1MigrationError != null &&
                        (p.DM1MigrationError.NoMotorParametersFound || p.DM1MigrationError.NoFeedback1ParametersFound || p.DM1MigrationError.NoFeedback2ParametersFound)) != null;
                    DM1MigrationErrorMessage = DM1MigrationErrorVisible ? "Not all configuration data of Drive Manager 1 can be migrated, but the startuplist and process data and links in TwinCAT System Manager remain unchanged.\r\n\r\nTo try to reconstruct motor/feedback settings from startuplist with UI support, please use 'Take over' function on 'Basic settings' or 'Diagnos/Check software configuration' dialogs." : null;
                }

                // Every page that is a DMBaseViewModel gets the same logic and tree; run motor
                // visibility is decided only after this.
                foreach (var page in PageViewModels)
                {
                    if(page is DMBaseViewModel)
                        (page as DMBaseViewModel).Init(driveLogic, driveTree);
                }

                ShowHideRunMotor();

                StartDrvStatusChecker();

                CurrentPageViewModel = PageViewModels[0];
            }
        }

        private int autoUpdateCount;
        /// <summary>
        /// An AutoUpload refresh resets TcLogic only for the first of a run of such refreshes,
        /// while any other mode resets the counter and always resets TcLogic. Example: Normal
        /// resets and sets the count to 0, the next AutoUpload resets and counts 1, and further
        /// AutoUploads skip the reset until another mode arrives. Only the current page is
        /// refreshed, and any exception is reported and yields false.
        /// </summary>
        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            try
            {
                if (eRequestMode != TcDMRefreshMode.AutoUpload)
                    autoUpdateCount = 0;

                if(TcLogic != null)
                {
                    if(eRequestMode != TcDMRefreshMode.AutoUpload || (eRequestMode == TcDMRefreshMode.AutoUpload && autoUpdateCount == 0))
                    {
                        TcLogic.InitReset(DrvTree, true);
                        if (eRequestMode == TcDMRefreshMode.AutoUpload)
                            autoUpdateCount++;
                    }
                }

                if (CurrentPageViewModel != null)
                    await ((DMBaseViewModel)CurrentPageViewModel).RefreshView(eRequestMode);

                return true;
            }
            catch(Exception ex) { WriteReport(ex); } return false;
        }

        /// <summary>
        /// Only the current page downloads, and its own result is not used. The method returns true
        /// whenever no exception is thrown, and false when the download is skipped or throws.
        /// </summary>
        public override async Task<bool> Download()
        {
            try
            {
                if (CanIgnoreRefreshView() || DrvLogic == null)
                    return false;

                if (CurrentPageViewModel != null)
                    await ((DMBaseViewModel)CurrentPageViewModel).Download();
            }
            catch { return false; } return true;
        }

        public override async Task OnDMDriveStatusChanged(TcDMDriveStatus tcDMDriveStatus, string statusProp)
        {
            await base.OnDMDriveStatusChanged(tcDMDriveStatus, statusProp);
            if (DrvChannel != null && runMotor != null && tcDMDriveStatus != null)
            {
                // Only the link path of this channel matters: ChnA for channel 0, ChnB for channel
                // 1.
                if ((statusProp == "LinkedTcNcItemPathChnA" && DrvChannel.ChnId == 0) ||
                    (statusProp == "LinkedTcNcItemPathChnB" && DrvChannel.ChnId == 1))
                {
                    ShowHideRunMotor();
                }
            }
        }

        private void ShowHideRunMotor()
        {
            if (DrvChannel != null && runMotor != null)
            {
                // Run motor is visible only when the channel is linked to an NC item whose axis
                // type is NC.
                runMotor.Visibility = DrvChannel.TcLink != null && DrvChannel.TcLink.NcItemPathName != null && DrvChannel.TcLink.NcItemPathName.AxisType == NcCncMcAxisType.NC ?
                    Visibility.Visible : Visibility.Collapsed;

                // If the page disappears while it is open, the view falls back to the first page.
                if (runMotor.Visibility == Visibility.Collapsed && CurrentPageViewModel is RunMotorViewModel)
                    CurrentPageViewModel = PageViewModels[0];
            }
        }

        private bool dm1MigrationErrorVisible;
        public bool DM1MigrationErrorVisible 
        {
            get { return dm1MigrationErrorVisible; }
            set { SetProperty(ref dm1MigrationErrorVisible, value); }
        }

        private ICommand hideDM1MigrationErrorCommand;
        public ICommand HideDM1MigrationErrorCommand
        {
            get
            {
                // Created on first access and reused afterwards; it only hides the banner.
                if (hideDM1MigrationErrorCommand == null)
                    hideDM1MigrationErrorCommand = new RelayCommand(p => DM1MigrationErrorVisible = false);
                return hideDM1MigrationErrorCommand;
            }
        }

        private string dm1MigrationErrorMessage;
        public string DM1MigrationErrorMessage
        {
            get { return dm1MigrationErrorMessage; }
            set { SetProperty(ref dm1MigrationErrorMessage, value); }
        }

        private ICommand takeOverAllCommand;
        public ICommand TakeOverAllCommand
        {
            get
            {
                if (takeOverAllCommand == null)
                    takeOverAllCommand = new RelayCommand(async p => await TakeOverAll());
                return takeOverAllCommand;
            }
        }

        /// <summary>
        /// Runs the info reaction on every basic settings page and each of its sub-pages. It then
        /// refreshes in Normal mode, which also resets TcLogic when one is set, and hides the
        /// migration banner.
        /// </summary>
        private async Task TakeOverAll()
        {
            if (basicSettings != null)
            {
                foreach (var p in basicSettings.BasicSettingPageViewModels)
                {
                    p.OnInfoReaction();
                    if (p.SubBasicSettingVMCol != null)
                    {
                        foreach (var subPage in p.SubBasicSettingVMCol)
                            subPage.OnInfoReaction();
                    }
                }
                await RefreshView();
                DM1MigrationErrorVisible = false;
            }
        }
    }
}
