using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CalreTra.TcDriveManagerLib;
using Privalix.TcDriveUICommon.ViewModels;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// The error log of a DSL (FSoE) encoder, read from the drive through the channel's DSL access:
    /// the encoder's type, serial number, operating time and its logged errors (and those of the hub).
    /// </summary>
    public class DSLErrorLogViewModel : DiagnosticBaseViewModel
    {
        public DSLErrorLogViewModel() : this(null) { }

        public DSLErrorLogViewModel(DMBaseViewModel parentVM) : base(parentVM)
        {
            Name = "DSL encoder error log";
            ErrorVMs = new ObservableCollection<DSLErrorItemViewModel>();
        }

        public ObservableCollection<DSLErrorItemViewModel> ErrorVMs { get; }
        public string EncoderTypeCode { get; private set; }
        public string EncoderSerialNumber { get; private set; }
        public string EncoderOperatingTime { get; private set; }

        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            if (CanIgnoreRefreshView() || DrvLogic == null || TcLogic == null)
                return false;
            bool read = await TcLogic.UpdateDSLAccess(DrvTree);
            Fill(read ? TcLogic.DSLAccess : null);
            return read;
        }

        /// <summary>Shows the data of a DSL access: the encoder's errors first, then the hub's.</summary>
        internal void Fill(DSLAccess access)
        {
            ErrorVMs.Clear();
            EncoderTypeCode = access?.EncoderTypeCode;
            EncoderSerialNumber = access?.EncoderSerialNummer;
            EncoderOperatingTime = access?.EncoderOperatingTime.ToString();
            if (access != null)
            {
                foreach (DSLErr err in access.EncoderErrs)
                    ErrorVMs.Add(new DSLErrorItemViewModel("Encoder", err));
                if (access.DSLsHub != null)
                    foreach (DSLErr err in access.DSLsHub.EncoderErrs)
                        ErrorVMs.Add(new DSLErrorItemViewModel("sHub", err));
            }
            Summary = ErrorVMs.Count > 0 ? ErrorVMs[0].Message : string.Empty;
            RaisePropertyChanged(nameof(EncoderTypeCode));
            RaisePropertyChanged(nameof(EncoderSerialNumber));
            RaisePropertyChanged(nameof(EncoderOperatingTime));
        }
    }

    /// <summary>One logged error of a DSL encoder with the conditions at the time it was logged.</summary>
    public class DSLErrorItemViewModel : ObservableObject
    {
        public DSLErrorItemViewModel(string source, DSLErr err)
        {
            Source = source;
            Error = err;
        }

        public string Source { get; }
        public DSLErr Error { get; }
        public string Message => Error.GetErrMessage();
        public uint? ErrTime => Error.ErrTime;
        public double? Temperature => Error.Temperature_0_1Celsius / 10.0;
        public double? SupplyVoltage => Error.SupplyVoltage_mV / 1000.0;
        public ushort? Speed => Error.Speed_Rpm;
    }
}
