/*
 * Base view model for diagnostic pages. It holds the bindable state of a summary, a collapsible
 * details area, a status line and a toolbar of refresh, cancel, export and reset-error buttons.
 * Each command is built on first read and cached, and its can-execute test reads the matching
 * visibility and enabled flags, so derived view models switch buttons on and off by setting those
 * properties. The actions themselves are virtual: RefreshView comes from the base class, while
 * Export and ResetError default to completed no-op tasks for derived classes to override.
 */
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcDriveManagerLib;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class DiagnosticBaseViewModel : DMBaseViewModel
    {
        #region Ctor
        public DiagnosticBaseViewModel() : this(null) { }
        public DiagnosticBaseViewModel(DMBaseViewModel parentVM) : base(parentVM)
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// Virtual so that derived pages may replace how the summary is read or written.
        /// </summary>
        public virtual string Summary
        {
            get { return summary; }
            set { SetProperty(ref summary, value); }
        }

        public bool HasDetails
        {
            get { return hasDetails; }
            set { SetProperty(ref hasDetails, value); }
        }

        /// <summary>
        /// Starts collapsed, so the details stay hidden until ChangeDetailsVisibilityCommand
        /// toggles them.
        /// </summary>
        private Visibility detailsVisibility = Visibility.Collapsed;
        public Visibility DetailsVisibility
        {
            get { return detailsVisibility; }
            set { SetProperty<Visibility>(ref detailsVisibility, value); }
        }

        private ICommand changeDetailsVisibilityCommand;
        /// <summary>
        /// Always executable; each execution flips DetailsVisibility between Collapsed and Visible.
        /// </summary>
        public ICommand ChangeDetailsVisibilityCommand
        {
            get
            {
                if (changeDetailsVisibilityCommand == null)
                {
                    changeDetailsVisibilityCommand = new RelayCommand(
                        p => { ChangeDetailsVisibility(); },
                        p => { return true; }
                    );
                }
                return changeDetailsVisibilityCommand;
            }
        }

        /// <summary>
        /// Any value other than Collapsed, including Hidden, switches to Collapsed.
        /// </summary>
        private void ChangeDetailsVisibility()
        {
            if (this.detailsVisibility == Visibility.Collapsed)
            {
                DetailsVisibility = Visibility.Visible;
            }
            else
            {
                DetailsVisibility = Visibility.Collapsed;
            }
        }


        public Visibility RefreshVisibility
        {
            get { return refreschVisibility; }
            set { SetProperty(ref refreschVisibility, value); }
        }
        public bool IsRefreshEnabled
        {
            get { return isRefreshEnabled; }
            set { SetProperty(ref isRefreshEnabled, value); }
        }
        public Visibility CancelVisibility
        {
            get { return cancelVisibility; }
            set { SetProperty(ref cancelVisibility, value); }
        }
        public bool IsCancelEnabled
        {
            get { return isCancelEnabled; }
            set { SetProperty(ref isCancelEnabled, value); }
        }

        public Visibility ExportVisibility
        {
            get { return exportVisibility; }
            set { SetProperty(ref exportVisibility, value); }
        }
        public bool IsExportEnabled
        {
            get { return isExportEnabled; }
            set { SetProperty(ref isExportEnabled, value); }
        }

        public Visibility StatusVisiblilty
        {
            get { return statusVisiblilty; }
            set { SetProperty(ref statusVisiblilty, value); }
        }

        public bool IsProgressBarVisible
        {
            get { return isProgressBarVisible; }
            set { SetProperty(ref isProgressBarVisible, value); }
        }
        public string CurrentStatusText
        {
            get { return curStatusText; }
            set { SetProperty(ref curStatusText, value); }
        }
        public SolidColorBrush StatusColor
        {
            get { return statusColor; }
            set { SetProperty(ref statusColor, value); }
        }

        #endregion
        /// <summary>
        /// Can execute only when IsRefreshEnabled is true and RefreshVisibility is Visible. The
        /// visibility field starts at the default enum value, which is Visible, while the enabled
        /// flag starts false. The button therefore shows but stays disabled until a derived class
        /// enables it.
        /// </summary>
        public virtual ICommand RefreshCommand
        {
            get
            {
                if (refreshCommand == null)
                {
                    refreshCommand = new RelayCommand(
                        async p => { await RefreshView(); },
                        p => { return IsRefreshEnabled && RefreshVisibility == Visibility.Visible; }
                    );
                }
                return refreshCommand;
            }
        }
        /// <summary>
        /// Unlike refresh and export, cancel starts Collapsed, so it needs CancelVisibility set to
        /// Visible and IsCancelEnabled set to true before it can run.
        /// </summary>
        public virtual ICommand CancelCommand
        {
            get
            {
                if (cancelCommand == null)
                {
                    cancelCommand = new RelayCommand(
                       p => { CancelRefresh(); },
                        p => { return IsCancelEnabled && CancelVisibility == Visibility.Visible; }
                    );
                }
                return cancelCommand;
            }
        }
        /// <summary>
        /// Same rule as refresh: ExportVisibility defaults to Visible, so IsExportEnabled alone
        /// decides until a derived class hides the button.
        /// </summary>
        public virtual ICommand ExportCommand
        {
            get
            {
                if (exportCommand == null)
                {
                    exportCommand = new RelayCommand(
                        async p => { await Export(); },
                        p => { return IsExportEnabled && ExportVisibility == Visibility.Visible; }
                    );
                }
                return exportCommand;
            }
        }
        /// <summary>
        /// The default export completes at once without doing anything; derived pages override it.
        /// </summary>
        internal virtual async Task Export()
        {
            await DMUtil.CompletedTask;
        }

        private bool isResetErrVisible;
        public bool IsResetErrorVisible
        {
            get { return isResetErrVisible; }
            set { SetProperty(ref isResetErrVisible, value); }
        }

        private bool isResetErrorEnabled;
        public bool IsResetErrorEnabled
        {
            get { return isResetErrorEnabled; }
            set { SetProperty(ref isResetErrorEnabled, value); }
        }

        /// <summary>
        /// Can-execute depends only on IsResetErrorVisible; IsResetErrorEnabled is not read here.
        /// </summary>
        public virtual ICommand ResetErrorCommand
        {
            get
            {
                if (resetErrCommand == null)
                {
                    resetErrCommand = new RelayCommand(
                        async p => { await ResetError(); },
                        p => { return IsResetErrorVisible; }
                    );
                }
                return resetErrCommand;
            }
        }
        /// <summary>
        /// Completes at once without effect unless a derived class overrides it.
        /// </summary>
        internal virtual async Task ResetError()
        {
            await DMUtil.CompletedTask;
        }
        internal virtual void CancelRefresh()
        {
            MessageBox.Show("TODO: do something in 'CancelRefresh' method");
        }
        private ICommand refreshCommand;
        private ICommand cancelCommand;
        private ICommand exportCommand;
        private ICommand resetErrCommand;
        private string summary;
        private bool hasDetails;
        private Visibility refreschVisibility;
        private bool isRefreshEnabled;
        private Visibility cancelVisibility = Visibility.Collapsed;
        private bool isCancelEnabled;
        private Visibility exportVisibility;
        private bool isExportEnabled;
        /// <summary>
        /// Together with statusColor below, this makes the status area start collapsed and gray.
        /// </summary>
        private Visibility statusVisiblilty = Visibility.Collapsed;
        private bool isProgressBarVisible;
        private string curStatusText;
        private SolidColorBrush statusColor = Brushes.Gray;
    }
}
