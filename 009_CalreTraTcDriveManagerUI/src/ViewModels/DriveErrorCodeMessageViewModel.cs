/*
 * Shows the drive's error codes and messages by keeping one DMDiagMessageColViewModel for each
 * inverter channel, or a single "Device" entry, keyed by name. InitPages picks the entries from
 * whichever collection the diag manager offers: a shared collection, or per-channel collections
 * chosen by tree item, axis module or revision. RefreshView updates the diag manager first, then
 * for each entry rebinds the child to the current collection, refreshes it, and merges the child
 * summaries, adding a channel prefix when there is more than one entry. Export writes every entry
 * under a "[name]" header through the child's WriteToTextWriter. ReadDump reads every crash-dump
 * address in turn and shows the text in a modal window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using CalreTra.TcDriveManagerLib;
using Microsoft.Win32;
using System.IO;
using System.Windows;
using System.Windows.Input;
using Privalix.TcDriveUICommon.ViewModels;
using System.Windows.Controls;
using CalreTra.TcDriveManagerUI.Views;
using System.Text.RegularExpressions;
using CalreTra.TcDriveManagerUI.Culture;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// Drive error code and message
    /// </summary>
    public class DriveErrorCodeMessageViewModel : DiagnosticBaseViewModel
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public DriveErrorCodeMessageViewModel()
            : this(null)
        {

        }

        /// <summary>
        /// Stays hidden until Init finds that reading a crash dump is supported.
        /// </summary>
        private Visibility readDumpVisibility = Visibility.Hidden;
        /// <summary>
        /// HasDetails starts as true and refresh starts disabled; the first RefreshView sets both
        /// from the drive state.
        /// </summary>
        public DriveErrorCodeMessageViewModel(DMBaseViewModel parentVM)
            : base(parentVM)
        {
            this.Name = Strings.Error_code_and_message;
            this.HasDetails = true;
            this.IsRefreshEnabled = false;
            
        }

        /// <summary>
        /// channel name as key, DMDiagMessageColViewModel as value
        /// </summary>
        public Dictionary<string, DMDiagMessageColViewModel> ChnNameDiagMessageColDic { get; private set; }
        /// <summary>
        /// Determines whether the channel selection should be visible
        /// </summary>
        public bool IsChnSelectionVisible { get; set; }
        /// <summary>
        /// Initialize pages
        /// </summary>
        private void InitPages()
        {
            // Without a diag manager the dictionary stays null, and Init, RefreshView and
            // ChangeToCompatibleType skip their child loops.
            if (this.TcLogic != null && this.TcLogic.DiagManager != null)
            {
                if (this.ChnNameDiagMessageColDic == null)
                {
                    this.ChnNameDiagMessageColDic = new Dictionary<string, DMDiagMessageColViewModel>();
                }

                // For a shared collection there is only ever one entry: channel tree items are
                // keyed by channel text with their channel id, and other tree items use "Device"
                // with a null id.
                if (this.TcLogic.DiagManager.DiagMessageColBase != null)//AX8xxx, AMP8xxx, COM-Module
                {
                    if (this.DrvTree is DMInverterChannelType)
                    {
                        int nChnId = (this.DrvTree as DMInverterChannelType).ChnId;
                        string chnName = DriveLogic.GetInvChnText(nChnId);
                        this.ChnNameDiagMessageColDic.Add(chnName, new DMDiagMessageColViewModel(this, this.TcLogic.DiagManager.DiagMessageColBase, nChnId));
                    }
                    else
                    {
                        this.ChnNameDiagMessageColDic.Add("Device", new DMDiagMessageColViewModel(this, this.TcLogic.DiagManager.DiagMessageColBase, null));
                    }
                }
                else if (this.TcLogic.DiagManager.ChnDiagMessageColsDic != null)//AX5xxx
                {
                    // The revision check is passed to GetChnDiagMessageCol for every per-channel
                    // lookup below.
                    bool isAX5XXX = Regex.IsMatch(this.DrvData.ProductRevision, DriveLogic.AX5xxx);

                    if (this.DrvTree is DMInverterChannelType)
                    {
                        int nChnId = (this.DrvTree as DMInverterChannelType).ChnId;
                        string chnName = DriveLogic.GetInvChnText(nChnId);
                        this.ChnNameDiagMessageColDic.Add(chnName, new DMDiagMessageColViewModel(this, this.TcLogic.DiagManager.GetChnDiagMessageCol(nChnId, isAX5XXX), nChnId));
                    }
                    else if (this.DrvData.IsAxisModule)
                    {
                        // For an axis module with two inverter channels, this adds two entries
                        // with ids 0 and 1, keyed by the channel texts for 0 and 1.
                        int invChnCount = this.DrvData.Inverter.Channels.Count;
                        for(int i = 0; i < invChnCount; i++)
                        {
                            string chnName = DriveLogic.GetInvChnText(i);
                            this.ChnNameDiagMessageColDic.Add(chnName, new DMDiagMessageColViewModel(this, this.TcLogic.DiagManager.GetChnDiagMessageCol(i, isAX5XXX), i));
                        }
                    }
                    else if (Regex.IsMatch(this.DrvData.ProductRevision, "^AX5021"))
                    {
                        this.ChnNameDiagMessageColDic.Add("Device", new DMDiagMessageColViewModel(this, this.TcLogic.DiagManager.GetChnDiagMessageCol(0, isAX5XXX), 0));
                    }
                }

                // The channel selector shows only with two or more entries; the first entry is
                // selected, or null when the dictionary is empty.
                this.IsChnSelectionVisible = this.ChnNameDiagMessageColDic != null && this.ChnNameDiagMessageColDic.Count > 1;
                this.SelectedDiagMesssageColVM = this.ChnNameDiagMessageColDic != null && this.ChnNameDiagMessageColDic.Count > 0
                    ? this.ChnNameDiagMessageColDic.FirstOrDefault().Value
                    : null;
            }
        }

        /// <summary>
        /// Called after UpdateDiagManager so that each child reads the collection the diag manager
        /// holds now. In the per-channel case, a child with a null ChannelId keeps its current
        /// model.
        /// </summary>
        private void UpdateDMDiagMessageColModel(DMDiagMessageColViewModel colVM)
        {
            if (this.TcLogic.DiagManager.DiagMessageColBase != null)//AX8xxx, AMP8xxx, COM-Module
            {
                colVM.SetModel(this.TcLogic.DiagManager.DiagMessageColBase);
            }
            else if (this.TcLogic.DiagManager.ChnDiagMessageColsDic != null)//AX5xxx
            {
                bool isAX5XXX = Regex.IsMatch(this.DrvData.ProductRevision, DriveLogic.AX5xxx);
                if (colVM.ChannelId.HasValue)
                {
                    colVM.SetModel(this.TcLogic.DiagManager.GetChnDiagMessageCol(colVM.ChannelId.Value, isAX5XXX));
                }
            }
        }

        /// <summary>
        /// DMDiagMessageColViewModel which was selected in the combox
        /// </summary>
        public DMDiagMessageColViewModel SelectedDiagMesssageColVM
        {
            get
            {
                return this.selectedDiagMesssageColVM;
            }
            // Same single-active rule as in the child: the old selection is deactivated, the new
            // one activated, and assigning the current value does nothing.
            set
            {
                if (this.selectedDiagMesssageColVM == value)
                    return;

                if (this.selectedDiagMesssageColVM != null)
                    this.selectedDiagMesssageColVM.IsActive = false;

                this.selectedDiagMesssageColVM = value;
                if (this.selectedDiagMesssageColVM != null)
                    this.selectedDiagMesssageColVM.IsActive = true;

                this.OnPropertyChanged("SelectedDiagMesssageColVM");
            }
        }
        private DMDiagMessageColViewModel selectedDiagMesssageColVM;

        private ICommand setSelectedDiagMesssageColVMCommand;
        public ICommand SetSelectedDiagMesssageColVMCommand
        {
            get
            {
                if (this.setSelectedDiagMesssageColVMCommand == null)
                {
                    this.setSelectedDiagMesssageColVMCommand = new RelayCommand(
                        async p => await this.SetSelectedDiagMesssageColVM());
                }
                return this.setSelectedDiagMesssageColVMCommand;
            }
        }
        /// <summary>
        /// Refreshes only a selected child that is active; exceptions are swallowed so a failed
        /// refresh does not escape the command.
        /// </summary>
        private async Task SetSelectedDiagMesssageColVM()
        {
            try
            {
                if (this.selectedDiagMesssageColVM != null && this.selectedDiagMesssageColVM.IsActive)
                    await this.selectedDiagMesssageColVM.RefreshView();
            }
            catch(Exception) { }
        }

        /// <summary>
        /// Initializes with drie logic and drive tree item
        /// </summary>
        public override void Init(DriveLogic driveLogic, IDriveTree idrvTree)
        {
            // Base setup runs first, then the entries are built and each child is initialized with
            // the same logic and tree item.
            base.Init(driveLogic, idrvTree);
            this.InitPages();

            if (this.ChnNameDiagMessageColDic != null)
            {
                foreach (var pair in this.ChnNameDiagMessageColDic)
                    pair.Value.Init(driveLogic, idrvTree);
            }

            if (this.TcLogic != null)
            {
                // The read-dump button is both enabled and shown only when crash-dump reading is
                // supported for this tree item; otherwise it is hidden rather than collapsed.
                this.IsReadDumpEnabled = this.TcLogic.IsReadCrashDumpSupported(this.DrvTree);
                this.ReadDumpVisibility = this.IsReadDumpEnabled ? Visibility.Visible : Visibility.Hidden;
            }
        }
        /// <summary>
        /// Refreshes with specified Tc driveMgr5 mode
        /// </summary>
        public async override Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            if (this.CanIgnoreRefreshView())
                return false;

            if (this.DrvLogic == null)
                return false;

            // Refresh is enabled only while the drive is online, and false when the data or status
            // is missing.
            this.IsRefreshEnabled = this.DrvData != null && this.DrvData.Status != null
                ? this.DrvData.Status.IsDriveOnline
                : false;

            if (this.TcLogic != null && this.ChnNameDiagMessageColDic != null)
            {
                // The diag manager is updated before any child is rebound, so
                // UpdateDMDiagMessageColModel sees the collections after this update.
                await TcLogic.UpdateDiagManager(this.DrvTree);

                StringBuilder sb = new StringBuilder();
                // With two entries whose summaries are "X" and "Y", the result is "<key1>: X", a
                // line break, then "<key2>: Y". A single entry gets no prefix, and empty summaries
                // add neither text nor a line break.
                bool shouldShowChnStr = this.ChnNameDiagMessageColDic.Count > 1;
                foreach (var pair in this.ChnNameDiagMessageColDic)
                {
                    DMDiagMessageColViewModel colVM = pair.Value;

                    // Each child is active only while it is rebound and refreshed, then its
                    // previous state is restored, so the selection is unchanged.
                    bool curIsActive = colVM.IsActive;
                    colVM.IsActive = true;
                    this.UpdateDMDiagMessageColModel(colVM);
                    await colVM.RefreshView(eRequestMode);
                    colVM.IsActive = curIsActive;

                    if (!String.IsNullOrEmpty(colVM.Summary))
                    {
                        if (sb.Length != 0)
                            sb.AppendLine();

                        if (shouldShowChnStr)
                            sb.Append(pair.Key + ": ");
                        sb.Append(colVM.Summary);
                    }
                }
                this.Summary = sb.ToString();


                // Details and export become available when any child has details.
                this.HasDetails = this.ChnNameDiagMessageColDic.Values.FirstOrDefault(p => p.HasDetails) != null;
                this.DetailsVisibility = this.HasDetails ? Visibility.Visible : Visibility.Collapsed;
                this.IsExportEnabled = this.HasDetails;
            }
            return true;
        }

        /// <summary>
        /// Called before new type of drive tree item is applied
        /// </summary>
        public override void ChangeToCompatibleType(ChangeToCompatibleTypeState state)
        {
            base.ChangeToCompatibleType(state);

            if (this.ChnNameDiagMessageColDic != null)
            {
                foreach (var pair in this.ChnNameDiagMessageColDic)
                    pair.Value.ChangeToCompatibleType(state);
            }
        }

        /// <summary>
        /// Called when drive status is changed.
        /// </summary>
        public override async Task OnDMDriveStatusChanged(TcDMDriveStatus tcDMDriveStatus, string statusProp)
        {
            // Status changes with a null status object are ignored.
            if (tcDMDriveStatus != null)
            {
                int nCount = 0;

                if (statusProp == "IsDriveOnline")
                {
                    nCount++;
                }

                if (this.DrvTree != null && this.DrvTree is DMInverterChannelType)
                {
                    int nChnId = (this.DrvTree as DMInverterChannelType).ChnId;
                    // Channel 0 reacts to AxisStateChnA and channel 1 to AxisStateChnB; any other
                    // channel id refreshes only on online changes.
                    if ((statusProp == "AxisStateChnA" && nChnId == 0)
                        || (statusProp == "AxisStateChnB" && nChnId == 1))
                        nCount++;
                }

                if (nCount > 0)
                {
                    await this.RefreshView();
                }
            }
        }

        /// <summary>
        /// Exports to a text file
        /// </summary>
        internal async override Task Export()
        {
            try
            {
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.Filter = Strings.Text_file + " (*.txt)|*.txt|All files (*.*)|*.*";
                saveFileDialog.RestoreDirectory = true;

                string strFileName = string.Format("{0} Error code and message", this.DrvData.Name);

                // For channel tree items, the channel text is appended directly after the name,
                // with no separator.
                if (this.DrvTree is DMInverterChannelType)
                    strFileName += DriveLogic.GetInvChnText(((DMInverterChannelType)this.DrvTree).ChnId);

                foreach (char ch in Path.GetInvalidFileNameChars())
                    strFileName = strFileName.Replace(ch, '_');

                saveFileDialog.FileName = strFileName;
                
                if (saveFileDialog.ShowDialog() == true)
                {
                    // Starts from the offline parameter list and fills it from the device only
                    // while the drive is online.
                    List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();

                    if (this.TcLogic != null && this.DrvData.Status.IsDriveOnline)
                        await this.TcLogic.UpdateDeviceInfoWithPara(this.DrvData, _parameters);


                    string delimiter = ";"; // Could be Tab, semiColon, Comma, custom....
                    string fileName = saveFileDialog.FileName;
                    using (TextWriter txtwriter = new StreamWriter(fileName))
                    {
                        // For each entry, a "[key]" line is written, followed by that child's
                        // ongoing and error-log sections.
                        foreach (var pair in this.ChnNameDiagMessageColDic)
                        {
                            txtwriter.WriteLine(string.Format("[{0}]", pair.Key));
                            await pair.Value.WriteToTextWriter(_parameters, delimiter, txtwriter);
                        }

                        txtwriter.Flush();
                        txtwriter.Close();
                    }

                    MessageBox.Show(Application.Current.MainWindow, Strings.Succeeded_to_export);
                }
            }
            catch (Exception e)
            {
                // On failure the exception goes to WriteReport, and the success message is not
                // shown.
                WriteReport(e);
            }
        }

        /// <summary>
        /// Visiblity of read dump button
        /// </summary>
        public Visibility ReadDumpVisibility
        {
            get
            {
                return this.readDumpVisibility;
            }
            set
            {
                this.SetProperty(ref this.readDumpVisibility, value);
            }
        }
        private bool isReadDumpEnabled = false;
        /// <summary>
        /// Determines whether the read dump button is enabled.
        /// </summary>
        public bool IsReadDumpEnabled
        {
            get
            {
                return this.isReadDumpEnabled;
            }
            set
            {
                this.SetProperty(ref this.isReadDumpEnabled, value);
            }
        }

        private ICommand readDumpCommand;
        /// <summary>
        /// Reads crash dump command
        /// </summary>
        public ICommand ReadDumpCommand
        {
            get
            {
                if (this.readDumpCommand == null)
                {
                    this.readDumpCommand = new RelayCommand(
                        async p => await this.ReadDump());
                }
                return this.readDumpCommand;
            }
        }
        /// <summary>
        /// Reads crash dump for respective addresses
        /// </summary>
        private async Task ReadDump()
        {
            if (this.TcLogic != null)
            {
                StringBuilder sb = new StringBuilder();
                // Iterates every value of ReadCrashDumpAddress in the order Enum.GetValues
                // returns, awaiting one read at a time.
                Array arr = Enum.GetValues(typeof(ReadCrashDumpAddress));
                int nCount = 0;
                foreach (var dumpAddr in arr)
                {
                    // Puts a blank line between address blocks, but not before the first one.
                    if(nCount > 0)
                    {
                        sb.AppendLine();
                    }
                    string dump = await this.TcLogic.ReadCrashDump((ReadCrashDumpAddress)dumpAddr);
                    // The address is printed as four hex digits, so a value of 4096 becomes
                    // "@0x1000:".
                    sb.AppendLine(string.Format("@0x{0:X4}:", (int)dumpAddr));
                    // An empty or null read shows a fixed notice instead of dump text, so every
                    // address still gets a block.
                    if (String.IsNullOrEmpty(dump))
                    {
                        sb.AppendLine("No dump is found.");
                    }
                    else
                    {
                        sb.AppendLine(dump);
                    }
                    nCount++;
                }

                // Reuses the selection window as a read-only text viewer: the description,
                // selection box and cancel button are collapsed, and the dialog is owned by the
                // main window and centered on screen.
                DMSimpleSelectionWindow msgWin
                    = new DMSimpleSelectionWindow()
                    {
                        WindowStartupLocation = WindowStartupLocation.CenterScreen,
                        Title = string.Format("Read dump from {0}", this.DrvData.Name),
                        lblDescription = { Visibility = Visibility.Collapsed },
                        cmbSeletions = { Visibility = Visibility.Collapsed },
                        txtMessage = { Visibility = Visibility.Visible, Text = sb.ToString()},
                        btnCancel = { Visibility = Visibility.Collapsed },
                        Owner = Application.Current.MainWindow
                    };
                msgWin.ShowDialog();
            }
        }
    }
}
