using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcDriveManagerLib;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Threading.Tasks;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// ViewModel for CheckDeviceDescWrapViewModel
    /// </summary>
    public class CheckDeviceDescWrapViewModel : DiagnosticBaseViewModel
    {
        /// <summary>
        /// The refresh command
        /// </summary>
        private ICommand refreshCommand;

        /// <summary>
        /// Initializes a new instance of the CheckDeviceDescWrapViewModel class.
        /// </summary>
        public CheckDeviceDescWrapViewModel()
            : this(null)
        {
        }
        /// <summary>
        /// Initializes a new instance of the CheckDeviceDescWrapViewModel class.
        /// </summary>
        /// <param name="parentVM">The parent vm.</param>
        public CheckDeviceDescWrapViewModel(DMBaseViewModel parentVM)
            : base(parentVM)
        {
            Name = Culture.Strings.Compare_xml_with_online_descri;

            ExportVisibility = Visibility.Collapsed;
            CancelVisibility = Visibility.Visible;
            IsCancelEnabled = true;
            StatusVisiblilty = Visibility.Visible;
        }

        /// <summary>
        /// Refreshes the view.
        /// </summary>
        /// <param name="eRequestMode">The e request mode.</param>
        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            if (CanIgnoreRefreshView())
                return false;
            if (DrvLogic == null)
                return false;

            // Refresh (which starts the compare) is enabled only while the drive is online.
            // DrvData.Status is assumed non-null when DrvData is set.
            IsRefreshEnabled = DrvData != null ? DrvData.Status.IsDriveOnline : false;
            // Nothing is awaited here. The comparison is started only by RefreshCommand, not by a
            // view refresh.
            return await Task.FromResult(true);
        }

        /// <summary>
        /// Changes to compatible type.
        /// </summary>
        /// <param name="state">The state.</param>
        public override void ChangeToCompatibleType(ChangeToCompatibleTypeState state)
        {
            base.ChangeToCompatibleType(state);
            if (CheckDeviceDescVM != null)
            {
                // A running comparison is cancelled before compatible mode is entered or left, and
                // then the state is forwarded to the child.
                CheckDeviceDescVM.CancelCompare();
                CheckDeviceDescVM.ChangeToCompatibleType(state);
            }
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Cancellation during dispose is best effort. Any exception from CancelCompare is
            // ignored so that disposal completes.
            try
            {
            if (CheckDeviceDescVM != null)
            {
                CheckDeviceDescVM.CancelCompare();
            }
        }
            catch
            {
        }
        }

        /// <summary>
        /// Runs when drive status changed.
        /// </summary>
        /// <param name="tcDMDriveStatus">The tc dm drive status.</param>
        /// <param name="statusProp">The status prop.</param>
        public async override Task OnDMDriveStatusChanged(TcDMDriveStatus tcDMDriveStatus, string statusProp)
        {
            if (tcDMDriveStatus != null)
            {
                // Sucessfully Logged.
                if (statusProp == "IsDriveOnline")
                {
                    // This follows online status changes directly. While a compare runs, this can
                    // re-enable Refresh before Compare's finally block sets it again.
                    IsRefreshEnabled = tcDMDriveStatus.IsDriveOnline;
                }
            }
            await DMUtil.CompletedTask;
        }

        /// <summary>
        /// Gets the parameter download view model.
        /// </summary>
        /// <value>The parameter download view model.</value>
        public CheckDeviceDescViewModel CheckDeviceDescVM
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the refresh command.
        /// </summary>
        /// <value>The refresh command.</value>
        public override ICommand RefreshCommand
        {
            get
            {
                if (refreshCommand == null)
                {
                    refreshCommand = new RelayCommand(async (p) =>
                    {
                        await StartCompare();
                    },
                        (p) => { return IsRefreshEnabled && RefreshVisibility == Visibility.Visible; });
                }

                return refreshCommand;
            }
        }

        /// <summary>
        /// Starts the compare.
        /// </summary>
        private async Task StartCompare()
        {
            if (CheckDeviceDescVM == null)
            {
                // The child is created on first use and reused for later compares. It receives
                // this wrapper as parent so that it can drive the status bar and buttons.
                CheckDeviceDescVM = new CheckDeviceDescViewModel(this) { IsActive = true };
                CheckDeviceDescVM.Init(DrvLogic, DrvTree);
            }

            if (CheckDeviceDescVM != null)
            {
                IsCancelEnabled = true;
                IsRefreshEnabled = false;
                IsProgressBarVisible = true;
                CurrentStatusText = Culture.Strings.It_may_take_some_time_Please_w;
                StatusColor = Brushes.Gray;
                await CheckDeviceDescVM.Compare();
                // CheckDeviceDescVM has a private auto-setter without notification, so the binding
                // learns of the child only through this raise.
                RaisePropertyChanged("CheckDeviceDescVM");
            }
        }

        /// <summary>
        /// Called when [cancel clicked].
        /// </summary>
        internal override void CancelRefresh()
        {
            if (CheckDeviceDescVM != null)
            {
                CheckDeviceDescVM.CancelCompare();
            }
        }

    }
}
