/*
 * Builds the UI state for a drive's ongoing diagnostic messages from the ongoing-message part of a
 * diagnostic collection model. RefreshView rebuilds the current message, the message list and the
 * per-container invalid parameter lists from that cached model. WriteToTextWriter then dumps
 * whatever the last refresh produced as delimited text, so a refresh must run first for the export
 * to hold anything. ResetError asks the logic layer to reset the device error, then walks up the
 * parent chain and refreshes the nearest DriveErrorCodeMessageViewModel.
 * InvalidOperationDataListViewModel wraps one container parameter plus its invalid parameters,
 * keyed by a formatted identifier.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using CalreTra.TcDriveManagerLib;
using System.Threading.Tasks;
using System;
using CalreTra.TcDriveManagerUI.Culture;
using System.Text;
using System.IO;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// A Viewmodel for ongoing message
    /// </summary>
    public class DriveOngoingMessageViewModel : DMDiagMessageColBaselViewModel
    {
        #region members
        // The ongoing message model of the node.
        private DMOnGoingMessage ongoingMessageModel;

        #endregion

        #region constructor

        /// <summary>
        /// constructor
        /// </summary>
        public DriveOngoingMessageViewModel() : this(null, null)
        {

        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="parentVM">parent viewmodel</param>
        /// <param name="diagMessageColModel">drive error codes collection model</param>
        /// <param name="channelId">channel id, default invalid</param>
        public DriveOngoingMessageViewModel(DMBaseViewModel parentVM, DMDiagMessageColBase diagMessageColModel, int? channelId = null)
            : base(parentVM, diagMessageColModel, channelId)
        {
            Name = Strings.Ongoing_error_code_and_message;
            // Caches the ongoing-message model; with the parameterless constructor the model is
            // null, the cached field stays null and RefreshView later fills nothing.
            SetModel(diagMessageColModel);
            // The collections are created once here and afterwards only cleared and refilled, so
            // bound views keep the same instances.
            DiagMessageVMs = new ObservableCollection<DiagMessageViewModel>();
            InvalidOperationDataListVMs = new ObservableCollection<InvalidOperationDataListViewModel>();
        }

        #endregion

        #region interfaces

        /// <summary>
        /// set the model
        /// </summary>
        /// <param name="diagMessageColModel">model for drive error code message</param>
        internal override void SetModel(DMDiagMessageColBase diagMessageColModel)
        {
            base.SetModel(diagMessageColModel);
            // A null model leaves the previously cached ongoing model in place rather than
            // clearing it.
            if (diagMessageColModel != null)
            {
                this.ongoingMessageModel = diagMessageColModel.OnGoingMessage;
            }
        }

        /// <summary>
        ///  Refresh the view when some actions require it. 
        /// </summary>
        /// <returns>true to refresh success, otherwise, false</returns>
        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            // Returns false without touching the collections when the refresh may be skipped or no
            // drive logic is attached.
            if (CanIgnoreRefreshView() || this.DrvLogic == null)
            {
                return false;
            }

            try
            {
                // Both lists are cleared before the null checks, so with no TcLogic or no ongoing
                // model the view ends up empty while the method still returns true.
                DiagMessageVMs.Clear();
                InvalidOperationDataListVMs.Clear();
                if (TcLogic != null && ongoingMessageModel != null)
                {
                    this.CurrentDiagMessageVM = ongoingMessageModel.CurrentDiagItem != null ? new DiagMessageViewModel(ongoingMessageModel.CurrentDiagItem) : null;
                    // The auto-property setter raises no notification, so the change is raised by
                    // hand here, as for the two availability flags below.
                    RaisePropertyChanged(nameof(CurrentDiagMessageVM));
                    // Summary mirrors the current message text, or becomes null when there is no
                    // current item.
                    Summary = CurrentDiagMessageVM != null ? CurrentDiagMessageVM.DiagMessage : null;

                    var ongoingMsgsModelList = ongoingMessageModel.DiagItems;

                    IsDiagMessagesAvailible = (ongoingMsgsModelList != null && ongoingMsgsModelList.Count > 0);
                    RaisePropertyChanged(nameof(IsDiagMessagesAvailible));
                    if (IsDiagMessagesAvailible)
                    {
                        foreach (DMDiagMessageType diagMessage in ongoingMsgsModelList)
                        {
                            DiagMessageVMs.Add(new DiagMessageViewModel(diagMessage));
                        }
                    }

                    IsInvalidOperationDataAvailible = (ongoingMessageModel.InvalidOperationDataListModelCol != null && ongoingMessageModel.InvalidOperationDataListModelCol.Count > 0);
                    RaisePropertyChanged(nameof(IsInvalidOperationDataAvailible));
                    // Entries need the channel id, so none are built without one; the availability
                    // flag can then be true while the list stays empty.
                    if (ChannelId != null && IsInvalidOperationDataAvailible)
                    {
                        foreach (InvalidOperationDataListModel invalidData in ongoingMessageModel.InvalidOperationDataListModelCol)
                        {
                            InvalidOperationDataListVMs.Add(new InvalidOperationDataListViewModel(invalidData, (int)ChannelId, TcLogic.ProtocalType));
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                // Any exception is handed to WriteReport and false is returned; the lists may be
                // partly filled at that point.
                WriteReport(ex, null, false);
            }
            return await Task.FromResult(false);
        }

        /// <summary>
        /// current diagnostic message
        /// </summary>
        public DiagMessageViewModel CurrentDiagMessageVM
        {
            get;
            private set;
        }

        /// <summary>
        /// Use to display the diagnostic message collection
        /// </summary>
        public ObservableCollection<DiagMessageViewModel> DiagMessageVMs
        {
            get;
            private set;
        }

        /// <summary>
        /// check ongoing messsge availibility
        /// </summary>
        public bool IsDiagMessagesAvailible
        {
            get;
            set;
        }

        /// <summary>
        /// check operation data availibility
        /// </summary>
        public bool IsInvalidOperationDataAvailible
        {
            get;
            set;
        }

        /// <summary>
        /// Use to display the invalid data collection
        /// </summary>
        public ObservableCollection<InvalidOperationDataListViewModel> InvalidOperationDataListVMs
        {
            get;
            private set;
        }

        /// <summary>
        /// write to excel format
        /// </summary>
        /// <param name="delimiter">delimiter with "\t", ";", ","</param>
        /// <param name="txtwriter">text writer object to write record.</param>
        internal void WriteToTextWriter(string delimiter, TextWriter txtwriter)
        {
            // A null writer makes the export a silent no-op.
            if (txtwriter == null)
            {
                return;
            }

            if (this.CurrentDiagMessageVM != null)
            {
                txtwriter.WriteLine("---------- Ongoing message --------");
                // With delimiter ";", message M and code C this writes "Mesage=M;Code=C", spelling
                // as in the format string.
                txtwriter.WriteLine(string.Format("Mesage={0}{1}Code={2}", this.CurrentDiagMessageVM.DiagMessage, delimiter, this.CurrentDiagMessageVM.DiagCode));
            }

            if (DiagMessageVMs != null && DiagMessageVMs.Count > 0)
            {
                txtwriter.WriteLine("---------- Ongoing message details --------");
                StringBuilder sb = new StringBuilder();
                // Header and rows each end with a trailing delimiter; with "," the header is
                // "Type,Diagnostic Code,Message,".
                sb.Append("Type" + delimiter);
                sb.Append("Diagnostic Code" + delimiter);
                sb.Append("Message" + delimiter);
                txtwriter.WriteLine(sb);

                foreach (var diagmsg in DiagMessageVMs)
                {
                    StringBuilder newsb = new StringBuilder();
                    newsb.Append(diagmsg.DiagClass + delimiter);
                    newsb.Append(diagmsg.DiagCode + delimiter);
                    newsb.Append(diagmsg.DiagMessage + delimiter);
                    txtwriter.WriteLine(newsb);
                }
            }

            if (this.InvalidOperationDataListVMs != null && this.InvalidOperationDataListVMs.Count > 0)
            {
                foreach (var invalidList in this.InvalidOperationDataListVMs)
                {
                    // A container without a container view model is skipped entirely, including
                    // its parameters.
                    if (invalidList.ContainerParaVM != null)
                    {
                        // Each container gets its own section titled with its name and index.
                        txtwriter.WriteLine(string.Format("---------- {0} {1} --------", invalidList.ContainerParaVM.Name, invalidList.ContainerParaVM.Index));
                        StringBuilder sb = new StringBuilder();
                        sb.Append("Index" + delimiter);
                        sb.Append("Name" + delimiter);
                        txtwriter.WriteLine(sb);

                        // The empty-dictionary fallback lets a container with no invalid
                        // parameters still print its header lines without enumerating null.
                        foreach (var invalidPara in invalidList.InvalidParaVMDic ?? new Dictionary<string, ParaViewModel>())
                        {
                            StringBuilder newsb = new StringBuilder();

                            newsb.Append(invalidPara.Key + delimiter);

                            // A null parameter view model is written as an empty name column,
                            // keeping the key column.
                            var value = invalidPara.Value != null ? invalidPara.Value.Name : string.Empty;
                            newsb.Append(value + delimiter);

                            txtwriter.WriteLine(newsb);

                        }
                    }
                }
            }
        }

        internal override async Task ResetError()
        {
            if (TcLogic != null)
            {
                // The reset is awaited first, so the refresh below reads the state after the
                // reset.
                await TcLogic.ResetDeviceError( DrvTree, ChannelId);
                var rootVM = ParentVM; //Root error code message VM.
                // Climbs until it meets a DriveErrorCodeMessageViewModel or a node without a
                // parent; if parent A is another type and A's parent B is the error-code type, it
                // stops at B.
                while (rootVM != null && (!(rootVM is DriveErrorCodeMessageViewModel) && rootVM.ParentVM != null))
                {
                    rootVM = rootVM.ParentVM;
                }
                // If the top of the chain is not of that type, nothing is refreshed.
                if (rootVM != null && rootVM is DriveErrorCodeMessageViewModel)
                {
                    // The refresh result is ignored.
                    await (rootVM as DriveErrorCodeMessageViewModel).RefreshView();
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Invalid operation data view model
    /// </summary>
    public class InvalidOperationDataListViewModel : Privalix.TcDriveUICommon.ViewModels.ObservableObject
    {
        public InvalidOperationDataListViewModel(InvalidOperationDataListModel invalidList, int? channelId, EcProtocolType protocolType)
        {
            if (invalidList != null)
            {
                // The container view model is created whenever the list is non-null, even with no
                // invalid parameters; with a null list both properties stay null.
                this.ContainerParaVM = new ParaViewModel(invalidList.ContainerParaData, channelId, true);

                if (invalidList.InvalidParaDic != null && invalidList.InvalidParaDic.Count > 0)
                {
                    // The dictionary is only created when there is at least one entry, so it stays
                    // null for empty input, a case WriteToTextWriter covers.
                    this.InvalidParaVMDic = new Dictionary<string, ParaViewModel>();
                    foreach (var paraPair in invalidList.InvalidParaDic)
                    {
                        var paradata = paraPair.Value;
                        // Default key is the index as at least four uppercase hex digits, e.g.
                        // 0x1A2 becomes "0x01A2".
                        string key = string.Format("0x{0:X4}", paraPair.Key);
                        if (protocolType == EcProtocolType.SoE)
                        {
                            // For SoE the key text comes from SoE.GetIDNstr instead of the hex
                            // format.
                            key = SoE.GetIDNstr((ushort)paraPair.Key);
                        }
                        // Missing parameter data yields a null value, which the export writes as
                        // an empty name.
                        var paraVM = paradata != null ? new ParaViewModel(paradata, channelId, true) : null;
                        // Dictionary.Add throws ArgumentException if two entries format to the
                        // same key string.
                        this.InvalidParaVMDic.Add(key, paraVM);
                    }
                }
            }
        }

        /// <summary>
        /// Container parameter view model
        /// </summary>
        public ParaViewModel ContainerParaVM
        {
            get;
            set;
        }

        /// <summary>
        /// Invalid para vm dictionary
        /// key is the hex idn or index, value is the ParaViewModel
        /// </summary>
        public Dictionary<string,ParaViewModel> InvalidParaVMDic
        {
            get;
            set;
        }
    }
}
