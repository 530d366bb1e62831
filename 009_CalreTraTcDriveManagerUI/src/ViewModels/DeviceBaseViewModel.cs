/*
 * Hosts the pages shown for one drive device and forwards refresh and download to whichever page
 * is current. Init resolves TcLogic if none is set and builds the page list from the kind of
 * device. It then initialises every page with the same drive logic and tree, shows the first page
 * and starts status checking. RefreshView runs InitReset through TcLogic on each normal refresh,
 * but only on the first auto upload after one, tracked by autoUpdateCount.
 */
using System;
using System.Threading.Tasks;
using CalreTra.TcDriveManagerLib;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// base view model class for drive device
    /// </summary>
    public class DeviceBaseViewModel : DMBaseWithPagesViewModel
    {
        #region member variables
        private DeviceBasicSettingsViewModel deviceBasicSettings;
        private DeviceInfoViewModel deviceInfo;
        private DiagnosticsViewModel diagnostics;
        private ConnectivityViewModel connectivity;

        /// <summary>
        /// Counts auto-upload refreshes since the last normal refresh. For example: Normal resets
        /// and sets 0, AutoUpload resets and sets 1, a further AutoUpload skips the reset, and the
        /// next Normal resets and sets 0 again.
        /// </summary>
        private int autoUpdateCount = 0;

        #endregion

        /// <summary>
        /// initiates a new Instance of DriveBaseViewModel
        /// </summary>
        public DeviceBaseViewModel()
            : this(null)
        {
        }

        /// <summary>
        /// initiates a new Instance of DriveBaseViewModel
        /// </summary>
        /// <param name="parentVM">the parent view model</param>
        public DeviceBaseViewModel(DMBaseViewModel parentVM)
            :base(parentVM)
        {
            this.IsActive = true;           // switch pages always enabled
        }

        /// <summary>
        /// initiates this view model 
        /// </summary>
        /// <param name="driveLogic">the drive logic</param>
        /// <param name="idrvTree">the target drive tree</param>
        public override void Init(DriveLogic driveLogic, IDriveTree idrvTree)
        {
            base.Init(driveLogic, idrvTree);

            if (this.TcLogic == null)
            {
                if (this.DrvLogic != null && this.DrvTree != null)
                {
                    // Resolved before InitPages, which queries TcLogic to decide whether an axis
                    // module gets the basic settings page.
                    this.TcLogic = this.DrvLogic.GetTwinCATLogic(this.DrvTree);
                }
            }

            if (this.DrvData != null)
            {
                this.PrivalixBanner.RefreschStatus(this.DrvTree, this.DrvData, this.DrvLogic.GetAxisStateText(this.DrvTree, this.DrvData));

                this.RefreshEnable();

                this.InitPages();

                // Every page is initialised with the same drive logic and tree before any page is
                // shown.
                foreach (IPageViewModel pvm in this.PageViewModels)
                {
                    ((DMBaseViewModel)pvm).Init(this.DrvLogic, this.DrvTree);
                }

                // Device info is added unconditionally in InitPages, so the list has an entry
                // here. The first page is basic settings when that page was added, otherwise
                // device info.
                this.CurrentPageViewModel = this.PageViewModels[0];

                this.InitNavigator();

                // Status checking starts only after the pages are initialised and one of them is
                // current.
                this.StartDrvStatusChecker();
            }
        }

        /// <summary>
        /// initiates pages
        /// </summary>
        protected override void InitPages()
        {
            if (this.DrvData.IsParameterizable)
            {
                // When parameterizable, power supplies, choppers, braking modules and regenerators
                // get the basic settings page. An axis module gets it only if it is an
                // inverter-type device that needs DC link settings or has configured channel
                // currents.
                bool hasDeviceBasicSettings = this.DrvData.IsPowerSupply || this.DrvData.IsChopper || this.DrvData.IsBrakingModule || this.DrvData.IsRegenerator;
                if (!hasDeviceBasicSettings)
                {
                    hasDeviceBasicSettings = this.DrvData.IsAxisModule && (this.DrvTree is DMInverterTypeDevice) && (this.DrvData.NeedDCLinkSettings || this.TcLogic.HasConfiguredChannelCurrents(this.DrvData));
                }

                if (hasDeviceBasicSettings)
                {
                    this.PageViewModels.Add(this.deviceBasicSettings = new DeviceBasicSettingsViewModel(this));
                }
            }

            // For devices that are not parameterizable, device info is the only page added.
            this.PageViewModels.Add(this.deviceInfo = new DeviceInfoViewModel(this));

            if (this.DrvData.IsParameterizable)
            {
                this.PageViewModels.Add(this.diagnostics = new DiagnosticsViewModel(this));
                this.PageViewModels.Add(this.connectivity = new ConnectivityViewModel(this));

                // Export and import are enabled according to what the drive logic supports for
                // this tree.
                this.connectivity.IsExportEnabled = DriveLogic.IsCompareDriveSupported(this.DrvTree);
                this.connectivity.IsImportEnabled = DriveLogic.IsImportDriveSupported(this.DrvTree);
            }
        }

        /// <summary>
        /// refreshes view per request mode
        /// </summary>
        /// <param name="eRequestMode">view refresh mode</param>
        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            try
            {
                if (eRequestMode == TcDMRefreshMode.Normal)
                {
                    this.autoUpdateCount = 0;
                }

                if (this.TcLogic != null)
                {
                    // InitReset runs on every normal refresh and only on the first auto upload
                    // since the last normal refresh; other refresh modes skip it.
                    if (eRequestMode == TcDMRefreshMode.Normal || (eRequestMode == TcDMRefreshMode.AutoUpload && this.autoUpdateCount == 0))
                    {
                        this.TcLogic.InitReset(this.DrvTree, true);
                        if (eRequestMode == TcDMRefreshMode.AutoUpload)
                        {
                            this.autoUpdateCount++;
                        }
                    }
                }

                if (this.CurrentPageViewModel != null)
                {
                    // Only the current page is refreshed, with the same mode passed on.
                    await ((DMBaseViewModel)this.CurrentPageViewModel).RefreshView(eRequestMode);
                }

                return true;
            }
            catch (Exception ex)
            {
                // Errors are reported and turned into a false result instead of propagating.
                this.WriteReport(ex, null, false);
                return false;
            }
        }

        /// <summary>
        /// does download
        /// </summary>
        public async override Task<bool> Download()
        {
            try
            {
                // Download is skipped and returns false under the same conditions that block a
                // view refresh.
                if (this.CanIgnoreRefreshView() || this.DrvLogic == null)
                {
                    return false;
                }

                if (this.CurrentPageViewModel != null)
                {
                    // Delegates to the current page only.
                    await ((DMBaseViewModel)this.CurrentPageViewModel).Download();
                }

                return true;
            }
            catch
            {
                // Any exception from the page download yields false.
                return false;
            }
        }
    }
}
