/*
 * Drives the DC-link connection entry of the device basic settings, with an energy-management
 * child that Init creates. A refresh updates the stored configuration from the drive, derives the
 * summary, details and reset state from whether any link is connected, and then refreshes the
 * child. Select edits a separate temporary configuration in a modal window and refreshes only when
 * the dialog is confirmed. Reset clears the stored configuration and refreshes.
 */
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Views;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class DCLinkConnectionViewModel : DeviceBasicSettingBaseViewModel
    {
        public DCLinkConnectionViewModel()
            : this(null)
        {
        }

        /// <summary>
        /// Created with the object and kept for its lifetime, so Update and Reset always act on the
        /// same instance.
        /// </summary>
        private DCLinkConnectionConfigViewModel dclinkConnectionConfig = new DCLinkConnectionConfigViewModel();

        public DCLinkConnectionViewModel(DMBaseViewModel parentVM)
            : base(parentVM)
        {
            Name = "DC link connection";
            SelectVisibility = Visibility.Visible;
            ResetVisibility = Visibility.Visible;
            IsActive = true;
        }

        public DCLinkConnectionConfigViewModel DCLinkConnectionConfig
        {
            get { return dclinkConnectionConfig; }
        }

        public EnergyManagementViewModel EnergyManagement { get; private set; }

        /// <summary>
        /// Init must run before RefreshView, because RefreshView uses EnergyManagement without a
        /// null check.
        /// </summary>
        public override void Init(DriveLogic driveLogic, IDriveTree idrvTree)
        {
            base.Init(driveLogic, idrvTree);

            this.EnergyManagement = new EnergyManagementViewModel(this);
            this.EnergyManagement.Init(driveLogic, idrvTree);
        }

        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            // Stops early when the base refresh reports failure, leaving the summary and child
            // unchanged.
            if (await base.RefreshView(eRequestMode) == false)
            {
                return false;
            }

            DCLinkConnectionConfig.Update(DrvLogic, DrvRef, true);
            // With no connected link, the details are hidden, the summary is empty and reset is
            // disabled.
            HasDetails = DCLinkConnectionConfig.IsDCLinkConnected;
            if (!HasDetails)
            {
                DetailsVisibility = Visibility.Collapsed;
            }
            Summary = HasDetails ? DCLinkConnectionConfig.GetConnectedDCLinks() : string.Empty;
            IsResetEnabled = HasDetails;

            await this.EnergyManagement.RefreshView(TcDMRefreshMode.Normal);

            PageInfo = "DC Link connection can not be automatically identified, please use the 'Select' button to configure as physically connected.";
            return true;
        }

        protected override async Task Select()
        {
            if (DrvLogic != null && DrvRef != null)
            {
                // Edits go to a temporary instance, so cancelling leaves the stored configuration
                // untouched.
                DCLinkConnectionConfigViewModel tmpVM = new DCLinkConnectionConfigViewModel();
                tmpVM.Update(DrvLogic, DrvRef, false);

                var mainWindow = new System.Windows.Window();
                var child = new DCLinkConnectionConfigView();
                child.DataContext = tmpVM;
                mainWindow.Content = child;
                mainWindow.Title = "Select the connected DC Links";
                mainWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                mainWindow.Owner = Application.Current.MainWindow;
                mainWindow.SizeToContent = SizeToContent.WidthAndHeight;
                mainWindow.MinWidth = 500;
                tmpVM.SelfAsDialog = mainWindow;
                mainWindow.ShowDialog();

                // A null or false result skips the refresh; only a confirmed dialog reloads the
                // page.
                if (mainWindow.DialogResult != null)
                {
                    if (mainWindow.DialogResult == true)
                    {
                        await RefreshView(TcDMRefreshMode.Normal);
                    }
                }
            }
        }

        /// <summary>
        /// Skipped when no configuration exists; otherwise the page is refreshed after the reset so
        /// the summary reflects the cleared state.
        /// </summary>
        protected override async Task Reset()
        {
            if (DCLinkConnectionConfig != null)
            {
                DCLinkConnectionConfig.Reset();
                await RefreshView(TcDMRefreshMode.Normal);
            }
        }
    }
}
