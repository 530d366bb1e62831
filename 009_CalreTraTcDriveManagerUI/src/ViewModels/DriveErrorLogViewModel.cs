using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CalreTra.TcDriveManagerLib;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// The error log page of a drive's diagnosis: the logged messages of the model, newest first as the
    /// model keeps them, with export to text and reset of the device error.
    /// </summary>
    public class DriveErrorLogViewModel : DMDiagMessageColBaselViewModel
    {
        public DriveErrorLogViewModel() : this(null, null) { }

        public DriveErrorLogViewModel(DMBaseViewModel parentVM, DMDiagMessageColBase diagMessageColModel, int? channelId = null)
            : base(parentVM, diagMessageColModel, channelId)
        {
            Name = "Error log";
            DiagMessageVMs = new ObservableCollection<DiagMessageViewModel>();
        }

        public ObservableCollection<DiagMessageViewModel> DiagMessageVMs { get; private set; }

        public bool IsDiagMessagesAvailible => DiagMessageVMs.Count > 0;

        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            if (CanIgnoreRefreshView() || DrvLogic == null)
                return false;
            await Task.Yield();
            FillFromModel();
            return true;
        }

        /// <summary>Shows the logged messages of the model; the summary is the newest one.</summary>
        internal void FillFromModel()
        {
            DiagMessageVMs.Clear();
            if (diagMessageColModel?.LogDiagItems != null)
            {
                foreach (DMDiagMessageType diagMessage in diagMessageColModel.LogDiagItems)
                    DiagMessageVMs.Add(new DiagMessageViewModel(diagMessage));
            }
            Summary = DiagMessageVMs.FirstOrDefault()?.DiagMessage;
            RaisePropertyChanged(nameof(IsDiagMessagesAvailible));
        }

        /// <summary>Writes the log as a table: type, diagnostic code and message, each cell followed by the delimiter.</summary>
        internal async Task WriteToTextWriter(List<ParaData> parameters, string delimiter, TextWriter txtwriter)
        {
            await Task.Yield();
            if (txtwriter == null || DiagMessageVMs.Count == 0)
                return;
            txtwriter.WriteLine("---------- Error log --------");
            txtwriter.WriteLine("Type" + delimiter + "Diagnostic Code" + delimiter + "Message" + delimiter);
            foreach (var diagmsg in DiagMessageVMs)
            {
                var sb = new StringBuilder();
                sb.Append(diagmsg.DiagClass + delimiter);
                sb.Append(diagmsg.DiagCode + delimiter);
                sb.Append(diagmsg.DiagMessage + delimiter);
                txtwriter.WriteLine(sb);
            }
        }

        internal override async Task ResetError()
        {
            if (TcLogic != null)
            {
                await TcLogic.ResetDeviceError(DrvTree, ChannelId);
                await RefreshView();
            }
        }
    }
}
