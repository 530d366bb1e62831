using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Media;
using CalreTra.TcDriveManagerLib;
using Privalix.TcDriveUICommon.ViewModels;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// The status line of the banner: online state, description file, EtherCAT phase, the linked I/O
    /// and NC items and the axis state. The banner fills it (PrivalixBannerViewModel.RefreschStatus).
    /// </summary>
    public class DriveStatusViewModel : ObservableObject
    {
        public const string DriveStatus_OnlineText_Online = "Online";
        public const string DriveStatus_OnlineText_Offline = "Offline";
        public const string DriveStatus_DescriptionText_NoDescription = "No description";
        public const string DriveStatus_DescriptionText_SCI = "SCI";

        private string onlineText;
        private string onlineTextInfo;
        private bool isOfflineReasonAvailabe;
        private string offlineReasonInfo;
        private string descriptionText;
        private string descriptionTextInfo;
        private string etherCATPhaseText;
        private string etherCATPhaseInfo;
        /// <summary>
        /// The status brushes stay gray until the banner first sets them.
        /// </summary>
        private Brush etherCATPhaseBrush = Brushes.Gray;
        private string ioItemInfo;
        private Brush ioItemStatusBrush = Brushes.Gray;
        private string axisStateText;
        private bool ncItemStatusAvailable;
        private string ncItemInfo;
        private string ncItemShortName;
        private Brush ncItemStatusBrush = Brushes.Gray;
        private bool isResetErrorEnabled;

        public string OnlineText { get { return onlineText; } set { SetProperty(ref onlineText, value); } }
        public string OnlineTextInfo { get { return onlineTextInfo; } set { SetProperty(ref onlineTextInfo, value); } }
        public bool IsOfflineReasonAvailabe { get { return isOfflineReasonAvailabe; } set { SetProperty(ref isOfflineReasonAvailabe, value); } }
        public string OfflineReasonInfo { get { return offlineReasonInfo; } set { SetProperty(ref offlineReasonInfo, value); } }
        public string DescriptionText { get { return descriptionText; } set { SetProperty(ref descriptionText, value); } }
        public string DescriptionTextInfo { get { return descriptionTextInfo; } set { SetProperty(ref descriptionTextInfo, value); } }
        public string EtherCATPhaseText { get { return etherCATPhaseText; } set { SetProperty(ref etherCATPhaseText, value); } }
        public string EtherCATPhaseInfo { get { return etherCATPhaseInfo; } set { SetProperty(ref etherCATPhaseInfo, value); } }
        public Brush EtherCATPhaseBrush { get { return etherCATPhaseBrush; } set { SetProperty(ref etherCATPhaseBrush, value); } }
        public string IoItemInfo { get { return ioItemInfo; } set { SetProperty(ref ioItemInfo, value); } }
        public Brush IoItemStatusBrush { get { return ioItemStatusBrush; } set { SetProperty(ref ioItemStatusBrush, value); } }
        public string AxisStateText { get { return axisStateText; } set { SetProperty(ref axisStateText, value); } }
        public bool NcItemStatusAvailable { get { return ncItemStatusAvailable; } set { SetProperty(ref ncItemStatusAvailable, value); } }
        public string NcItemInfo { get { return ncItemInfo; } set { SetProperty(ref ncItemInfo, value); } }
        public string NcItemShortName { get { return ncItemShortName; } set { SetProperty(ref ncItemShortName, value); } }
        public Brush NcItemStatusBrush { get { return ncItemStatusBrush; } set { SetProperty(ref ncItemStatusBrush, value); } }
        public bool IsResetErrorEnabled { get { return isResetErrorEnabled; } set { SetProperty(ref isResetErrorEnabled, value); } }

        /// <summary>Asks the page to switch the drive to an EtherCAT phase (INIT, PREOP, SAFEOP, OP).</summary>
        public Func<string, Task<bool>> ChangeEtherCATPhaseCallback { get; set; }

        /// <summary>Asks the page to reset the drive error.</summary>
        public Func<Task> ResetErrorAction { get; set; }

        /// <summary>Asks the page for the latest errors of the drive.</summary>
        public Func<Task<ObservableCollection<DiagMessageViewModel>>> RefreshLatestErrsCallback { get; set; }

        /// <summary>Asks the page to link the drive to an NC axis.</summary>
        public Action LinkNcItemAction { get; set; }

        /// <summary>
        /// Starts as an empty list rather than null, so bindings have a collection before the first
        /// refresh.
        /// </summary>
        private ObservableCollection<DiagMessageViewModel> latestErrs = new ObservableCollection<DiagMessageViewModel>();
        public ObservableCollection<DiagMessageViewModel> LatestErrs { get { return latestErrs; } private set { SetProperty(ref latestErrs, value); } }

        /// <summary>
        /// Every read of a command property builds a new command. Without a callback nothing
        /// happens; a parameter that is not a string is passed as null, and the returned bool is
        /// ignored.
        /// </summary>
        public ICommand ChangeEtherCATPhaseCommand => new RelayCommand(async p => { if (ChangeEtherCATPhaseCallback != null) await ChangeEtherCATPhaseCallback(p as string); });
        /// <summary>
        /// The command can run only while IsResetErrorEnabled is true.
        /// </summary>
        public ICommand ResetErrorCommand => new RelayCommand(async p => { if (ResetErrorAction != null) await ResetErrorAction(); }, p => IsResetErrorEnabled);
        /// <summary>
        /// The whole collection is replaced, not refilled, so views must bind to LatestErrs; a null
        /// result leaves LatestErrs null.
        /// </summary>
        public ICommand RefreshLatestErrsCommand => new RelayCommand(async p => { if (RefreshLatestErrsCallback != null) LatestErrs = await RefreshLatestErrsCallback(); });
        public ICommand LinkNcItemCommand => new RelayCommand(p => LinkNcItemAction?.Invoke());

        /// <summary>Shows the EtherCAT phase of the drive: its text, the slave state details, red on a phase error, yellow on a link warning.</summary>
        public void RefreshEtherCATPhase(EcSlaveState state)
        {
            EtherCATPhaseText = state.GetPhaseText();
            EtherCATPhaseInfo = state.GetSlaveStateInfo();
            // A phase error wins over a link warning; white means neither is present, while gray
            // only marks the state before the first refresh.
            EtherCATPhaseBrush = state.HasPhaseError ? Brushes.Red : (state.HasLinkWarnig ? Brushes.Yellow : Brushes.White);
        }
    }
}
