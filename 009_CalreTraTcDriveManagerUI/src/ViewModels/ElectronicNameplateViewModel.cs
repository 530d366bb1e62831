/*
 * Drives the electronic-nameplate panel of an inverter channel. It obtains a NAMEPLATE by reading
 * the encoder E²PROM, scanning connected feedbacks, loading a .dat file or creating a new one, and
 * keeps it in currentNamePlate. RefreshView then rebuilds the header and item view-model
 * collections from it. SaveE2PROM writes the nameplate through TcLogic and then runs the device's
 * save-nameplate command in ExcuteCommand, which asks for a confirmation, a user code and
 * passwords where needed. The nested EDSAccess singleton reads a password file; VerifyAccess uses
 * it to set expert mode and superuser status, which decide which header rows are shown and which
 * items stay editable. Init must run before RefreshView, because it sets the panel's visibility
 * and registers the encoder-connector editor that the parameter collector refreshes and downloads.
 */
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveManagerLib;
using static CalreTra.TcDriveManagerLib.TwinCATLogic;
using CalreTra.TcDriveManagerUI.Helper;
using CalreTra.TcDriveManagerUI.Views;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// View model for one channel's nameplate page; it shares the drive logic, tree node and drive
    /// data of its ConnectivityBaseViewModel base.
    /// </summary>
    public class ElectronicNameplateViewModel : ConnectivityBaseViewModel
    {
        /// <summary>
        /// Passes a null parent view model to the main constructor.
        /// </summary>
        public ElectronicNameplateViewModel() : this(null)
        { }
        public ElectronicNameplateViewModel(DMBaseViewModel parentVM) : base(parentVM, Culture.Strings.Electronic_nameplate)
        {

        }

        /// <summary>
        /// Set only by VerifyAccess. It adds the extra header rows, makes every item editable and
        /// lifts the version-2 restriction on saving to the E²PROM.
        /// </summary>
        private bool isSuperUser = false;
        private ElectronicNameplateItemViewModel selDatasheetItemVM;
        private bool isDatasheetEditing;
        private bool isReadScanNameplateEnabled;
        private ICommand readE2PROMCommand;
        private ICommand scanCommand;

        /// <summary>
        /// Resolves a password to an access level. An unknown password returns null and changes
        /// nothing, so the access prompt stays visible. Level 50 turns on expert mode. A password
        /// that also matches a built-in superuser entry at the same level forces expert mode on,
        /// whatever its level is.
        /// </summary>
        internal void VerifyAccess(string password)
        {
            int? lvl = EDSAccess.Instance.GetAccessLevel(password);
            if (lvl != null)
            {
                IsExpertMode = lvl.Value == 50;
                // Checked after the level test so that a superuser, whose level need not be 50,
                // still ends up in expert mode.
                isSuperUser = EDSAccess.Instance.IsSupperUser(password, lvl.Value);
                if (isSuperUser)
                {
                    IsExpertMode = true;
                }
                // Any recognised password hides the access prompt, including one that grants
                // neither expert mode nor superuser rights.
                CheckAccessVisible = false;
            }
        }
        private bool checkAccessVisible = true;
        public bool CheckAccessVisible
        {
            get
            {
                return checkAccessVisible;
            }
            set
            {
                SetProperty(ref checkAccessVisible, value);
            }
        }
        /// <summary>
        /// Both collections are created once and only cleared and refilled by RefreshHeader and
        /// RefreshItems, so views bound to them keep the same instance.
        /// </summary>
        ObservableCollection<ElectronicNameplateHeaderViewModel> datasheetHeaderVMs = new ObservableCollection<ElectronicNameplateHeaderViewModel>();
        ObservableCollection<ElectronicNameplateItemViewModel> datasheetItemVMs = new ObservableCollection<ElectronicNameplateItemViewModel>();
        /// <summary>
        /// Collects the parameter editors registered in InitEditors and refreshes and downloads
        /// them together with this page.
        /// </summary>
        DMParaViewModelExCollector paraViewExColl = new DMParaViewModelExCollector();
        /// <summary>
        /// Assigned once in InitEditors; it stays null when Init skips editor setup.
        /// </summary>
        public ParaViewModelEx EncConnector { get; private set; }
        /// <summary>
        /// Does work only when TcLogic exists and the node is an inverter channel. Without an
        /// access file the page is collapsed and no editors are registered. With one, the page
        /// becomes visible only if some feedback kind lists enc_interface_extern_nameplate among
        /// its absolute interfaces. The editors are registered in either visibility case.
        /// </summary>
        public override void Init(DriveLogic driveLogic, IDriveTree driveTree)
        {
            base.Init(driveLogic, driveTree);
            if (TcLogic != null && DrvTree is DMInverterChannelType)
            {
                if (EDSAccess.Instance.IsExsited)
                {
                    //try to detect motor nameplates
                    Dictionary<KindType, List<AbsolutePositionInterfaceType>> feedbackInterfacesAbsol = null;
                    Dictionary<KindType, List<RelativePositionInterfaceType>> feedbackInterfacesRel = null;
                    // Fills both dictionaries through out parameters. Only the absolute-position
                    // result is inspected here.
                    TcLogic.GetSupportedFeedbackInterfaces(DrvTree, FeedbackTypeFeedbackUse.Feedback_UseAll, out feedbackInterfacesAbsol, out feedbackInterfacesRel);
                    bool bIsSupportEDS = false;
                    if (feedbackInterfacesAbsol != null)
                        foreach (var item in feedbackInterfacesAbsol)
                        {
                            // The first kind that offers the external-nameplate interface is
                            // enough, so the loop stops there.
                            if (item.Value.Contains(AbsolutePositionInterfaceType.enc_interface_extern_nameplate))
                            {
                                bIsSupportEDS = true;
                                break;
                            }
                        }


                    this.Visibility = bIsSupportEDS ? Visibility.Visible : Visibility.Collapsed;

                    // The connector editor is added to the collector before the collector is
                    // initialised with this view model.
                    InitEditors();
                    paraViewExColl.Init(this);
                }
                else
                {
                    //set not visible
                    this.Visibility = Visibility.Collapsed;
                }

            }
        }
        /// <summary>
        /// Reacts only to changes of IsDriveOnline. It forces an upload refresh, so going online or
        /// offline re-reads the parameters and the command state.
        /// </summary>
        public override async Task OnDMDriveStatusChanged(TcDMDriveStatus tcDMDriveStatus, string statusProp)
        {
            if (tcDMDriveStatus != null && statusProp == nameof(tcDMDriveStatus.IsDriveOnline))
            {
                await RefreshView(TcDMRefreshMode.Upload);
            }
        }
        /// <summary>
        /// Returns false without touching anything when the refresh can be ignored, when DrvLogic
        /// is missing, or when the node is not an inverter channel. The order of steps matters: the
        /// save command must be known before RefreshCommandStatus queries it, and the header must
        /// be rebuilt before IsDatasheetEditable is raised, because that property reads the header
        /// count.
        /// </summary>
        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            if (CanIgnoreRefreshView() || DrvLogic == null) { return false; }
            if (!(DrvTree is DMInverterChannelType)) { return false; }

            await base.RefreshView(eRequestMode);

            //Try to get the device command for saving nameplate
            if (this.Visibility == Visibility.Visible)
            {
                // The save command is fetched once and then cached for the life of this view
                // model. A null result is retried on the next refresh, and only while the page is
                // visible.
                if (saveNamePlateDMCommand == null)
                {
                    saveNamePlateDMCommand = TcLogic.GetSaveNameplateDMCommandModel(DrvTree);
                }
            }
            RaisePropertyChanged("IsDeviceSupportSaveE2PROM");

            await paraViewExColl.RefreshView(eRequestMode);

            // Read and scan need an online drive, so their buttons follow the online flag on every
            // refresh.
            this.IsReadScanNameplateEnabled = DrvData.Status.IsDriveOnline;

            await RefreshCommandStatus();

            RefreshHeader();
            RefreshItems();
            RaisePropertyChanged("IsDatasheetEditable");
            RaisePropertyChanged("HasNameplate");
            RaisePropertyChanged("IsNameplateAllowedToSaveE2PROM");

            return true;
        }
        /// <summary>
        /// Writes the values of the registered parameter editors to the drive. Any exception is
        /// swallowed and reported as false, the same result as an ignored call.
        /// </summary>
        public override async Task<bool> Download()
        {
            try
            {
                if (CanIgnoreRefreshView() || DrvLogic == null) { return false; }
                await paraViewExColl.Download();
                return true;
            }
            catch
            {
            }
            return false;
        }
        /// <summary>
        /// Always clears the rows first, so with no nameplate the header ends up empty. A normal
        /// user sees only the Version row. A superuser gets eight rows in a fixed order: Owner,
        /// FileID, Version, reserved, QuickCRC length, QuickCRC, file length and CRC. Every row is
        /// read-only.
        /// </summary>
        private void RefreshHeader()
        {
            datasheetHeaderVMs.Clear();
            if (currentNamePlate == null) { return; }
            bool bVisibleStlye = (isSuperUser);
            if (bVisibleStlye)
            {
                datasheetHeaderVMs.Add(new ElectronicNameplateHeaderViewModel() { Comment = "Owner", Data = currentNamePlate.Header.GetOwnerInString(), IsReadOnly = true });
                // The raw FileID is cast to the NAMEPLATE_HEADER_FILE_ID enum for display. A value
                // with no named member prints as its number.
                datasheetHeaderVMs.Add(new ElectronicNameplateHeaderViewModel() { Comment = "FileID", Data = ((NAMEPLATE_HEADER_FILE_ID)currentNamePlate.Header.FileID).ToString(), IsReadOnly = true });
            }
            datasheetHeaderVMs.Add(new ElectronicNameplateHeaderViewModel() { Comment = "Version", Data = currentNamePlate.Header.Version.ToString(), IsReadOnly = true });
            if (bVisibleStlye)
            {
                // The reserved bytes are shown as space-separated hex pairs; for example, bytes
                // 0x01 and 0xAB become "01 AB". A null array gives a row with null data.
                datasheetHeaderVMs.Add(new ElectronicNameplateHeaderViewModel() { Comment = "reserved", Data = (currentNamePlate.Header.reserved != null ? System.BitConverter.ToString(currentNamePlate.Header.reserved).Replace("-", " ") : null), IsReadOnly = true });
                datasheetHeaderVMs.Add(new ElectronicNameplateHeaderViewModel() { Comment = "QuickCRC length in byte", Data = currentNamePlate.Header.nQuickCRCLenInByte.ToString(), IsReadOnly = true });
                datasheetHeaderVMs.Add(new ElectronicNameplateHeaderViewModel() { Comment = "QuickCRC", Data = currentNamePlate.Header.nQuickCRC16CCITT.ToString(), IsReadOnly = true });
                datasheetHeaderVMs.Add(new ElectronicNameplateHeaderViewModel() { Comment = "File length in byte", Data = currentNamePlate.Header.nFileSize.ToString(), IsReadOnly = true });
                datasheetHeaderVMs.Add(new ElectronicNameplateHeaderViewModel() { Comment = "CRC", Data = currentNamePlate.Header.nTotalCRC16CCITT.ToString(), IsReadOnly = true });
            }
        }
        /// <summary>
        /// Rebuilds one view model per nameplate item, in the nameplate's order. A missing
        /// nameplate, a null item list or an empty item list all leave the collection empty.
        /// </summary>
        private void RefreshItems()
        {
            datasheetItemVMs.Clear();
            if (currentNamePlate == null) { return; }
            if (currentNamePlate.Items == null) { return; }
            if (currentNamePlate.Items.Count == 0) { return; }
            foreach (var item in currentNamePlate.Items)
            {
                var vm = new ElectronicNameplateItemViewModel(item);
                // Superusers may edit every item, while everyone else may edit only the item whose
                // DataName is "Serial#". For example, a normal user gets IsReadOnly false for
                // "Serial#" and true for all other items.
                vm.IsReadOnly = !(isSuperUser) && (vm.DataName != "Serial#");
                datasheetItemVMs.Add(vm);
            }
        }
        public ObservableCollection<ElectronicNameplateHeaderViewModel> DatasheetHeaderVMs
        {
            get
            {
                return datasheetHeaderVMs;
            }
        }
        public ObservableCollection<ElectronicNameplateItemViewModel> DatasheetItemVMs
        {
            get
            {
                return datasheetItemVMs;
            }
        }
        public ElectronicNameplateItemViewModel SelectedDatasheetItemVM
        {
            get
            {
                return selDatasheetItemVM;
            }
            set
            {
                SetProperty(ref selDatasheetItemVM, value);
            }
        }
        /// <summary>
        /// Binds the electronic-nameplate connector parameter to the current channel id. The id
        /// stays null when the node is not an inverter channel.
        /// </summary>
        private void InitEditors()
        {
            int? chn = null;
            if (DrvTree != null && DrvTree is DMInverterChannelType)
            {
                chn = (DrvTree as DMInverterChannelType).ChnId;
            }
            paraViewExColl.AddParaViewModelEx(
                EncConnector = new ParaViewModelEx(
                    "Feedback1_ElectronicNameplateConnector",
                    chn)
                {
                    DisplayName = Culture.Strings.Encoder_connector,
                    Alignment = Orientation.Vertical,
                }
                );
        }

        /// <summary>
        /// Passed to TcLogic.NewNamePlate when a new nameplate is created.
        /// </summary>
        public ConstrTypeType MotorConstructionType { get; set; }

        //datasheet editing
        public bool IsDatasheetEditable
        {
            get
            {
                // The item collection is created with its field, so the result follows the header
                // count. Every loaded nameplate adds at least the Version row, which makes this
                // true whenever a nameplate is present.
                return DatasheetItemVMs != null && DatasheetHeaderVMs.Count > 0;
            }
        }
        public bool IsDatasheetEditing
        {
            get
            {
                return isDatasheetEditing;
            }
            set
            {
                SetProperty(ref isDatasheetEditing, value);
            }
        }

        public bool IsReadScanNameplateEnabled
        {
            get
            {
                return isReadScanNameplateEnabled;
            }
            set
            {
                SetProperty(ref isReadScanNameplateEnabled, value);
            }
        }
        /// <summary>
        /// Like the other command properties here, the command is created on first access and the
        /// same instance is returned afterwards.
        /// </summary>
        public ICommand ReadE2PROMCommand
        {
            get
            {
                if (readE2PROMCommand == null)
                {
                    readE2PROMCommand = new RelayCommand(async (p) =>
                    {
                        await ReadE2PROM();
                    });
                }
                return readE2PROMCommand;
            }
        }
        public ICommand ScanCommand
        {
            get
            {
                if (scanCommand == null)
                {
                    scanCommand = new RelayCommand(async (p) =>
                    {
                        await ScanNamePlate();
                    });
                }
                return scanCommand;
            }
        }


        //Expert mode
        private bool isExpertMode;
        private ICommand loadBinDataCommand;
        private ICommand saveBinDataCommand;
        /// <summary>
        /// Changed only by VerifyAccess; it defaults to false until a recognised password is given.
        /// </summary>
        public bool IsExpertMode
        {
            get
            {
                return isExpertMode;
            }
            set
            {
                SetProperty(ref isExpertMode, value);
            }
        }
        public ICommand LoadBinDataCommand
        {
            get
            {
                if (loadBinDataCommand == null)
                {
                    loadBinDataCommand = new RelayCommand(async (p) =>
                    {
                        await LoadBinData();
                    });
                }
                return loadBinDataCommand;
            }
        }
        public ICommand SaveAsBinDataCommand
        {
            get
            {
                if (saveBinDataCommand == null)
                {
                    saveBinDataCommand = new RelayCommand(async (p) =>
                    {
                        await SaveAsBinData();
                    });
                }
                return saveBinDataCommand;
            }
        }
        public bool HasNameplate
        {
            get
            {
                return currentNamePlate != null;
            }
        }
        ICommand newCommand;
        public ICommand NewCommand
        {
            get
            {
                if (newCommand == null)
                {
                    newCommand = new RelayCommand(async (p) =>
                    {
                        await CreateNamePlate();
                    });
                }
                return newCommand;
            }
        }

        /// <summary>
        /// Set by RefreshCommandStatus from the device's command status, and by ExcuteCommand while
        /// the command runs.
        /// </summary>
        private bool isSaveE2PROMEnabled;
        private ICommand save2e2PROMCommand;
        public bool IsSaveE2PROMEnabled
        {
            get
            {
                return isSaveE2PROMEnabled;
            }
            set
            {
                SetProperty(ref isSaveE2PROMEnabled, value);
            }
        }

        /// <summary>
        /// The one nameplate this page works on. Reading, scanning, loading and creating all
        /// replace it, and a null result from a read, load or create clears it.
        /// </summary>
        private NAMEPLATE currentNamePlate = null;
        private DMCommandModel saveNamePlateDMCommand = null;
        /// <summary>
        /// The last status fetched for the save command. ExcuteCommand executes nothing while this
        /// is null.
        /// </summary>
        private DriveCommandStatus drvCmdStatus = null;
        public ICommand SaveE2PROMCommand
        {
            get
            {
                if (save2e2PROMCommand == null)
                {
                    save2e2PROMCommand = new RelayCommand(async (p) =>
                    {
                        await SaveE2PROM();
                    });
                }
                return save2e2PROMCommand;
            }
        }

        /// <summary>
        /// Only version-2 nameplates may be saved by normal users, while a superuser may save any
        /// version. For example, a version-1 nameplate gives false unless isSuperUser is set.
        /// </summary>
        public bool IsNameplateAllowedToSaveE2PROM
        {
            get
            {
                return HasNameplate && (currentNamePlate.Header.Version == 2 || isSuperUser);
            }
        }
        /// <summary>
        /// Reflects whether RefreshView found a save-nameplate command for this channel.
        /// </summary>
        public bool IsDeviceSupportSaveE2PROM
        {
            get
            {
                return saveNamePlateDMCommand != null;
            }
        }

        /// <summary>
        /// Shows a wait cursor and restores the previous one in finally. The read happens only with
        /// TcLogic present and the drive online; otherwise the earlier nameplate is kept. The
        /// status text is chosen from whether currentNamePlate is non-null after the refresh.
        /// </summary>
        private async Task ReadE2PROM()
        {
            var _previousCursor = Mouse.OverrideCursor;
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                if (TcLogic != null && DrvData.Status.IsDriveOnline)
                {
                    currentNamePlate = await TcLogic.ReadNamePlate(DrvTree);
                }
                await RefreshView();
                StatusText = currentNamePlate != null ? Culture.Strings.Succeeded_to_read_the_nameplat : Culture.Strings.Failed_to_read_the_nameplate_f;
            }
            catch (InvalidOperationException ex)
            {
                // An InvalidOperationException is shown in a modal error box. Every other
                // exception only sets the status text.
                MessageBox.Show(Application.Current.MainWindow, ex.Message, Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                StatusText = string.Format(Culture.Strings.Failed_to_read_nameplate_from_, ex.Message);
            }
            finally
            {
                Mouse.OverrideCursor = _previousCursor;
            }
        }
        /// <summary>
        /// Aborts early, leaving the nameplate and the view untouched, when
        /// CheckAndPreparePhaseForScan returns false. It then detects the feedbacks connected for
        /// commutation use and keeps those that carry a nameplate. With exactly one, that nameplate
        /// is taken. With several, the user picks one in a dialog, and cancelling keeps the
        /// previous nameplate. With none, currentNamePlate is left as it was.
        /// </summary>
        private async Task ScanNamePlate()
        {
            var _previousCursor = Mouse.OverrideCursor;
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                if (TcLogic != null && DrvData.Status.IsDriveOnline)
                {
                    if (await CheckAndPreparePhaseForScan() == false)
                    {
                        return;
                    }

                    var feedbackLst = await TcLogic.DetectConnectedFeedbackAtChn((DMInverterChannelType)DrvTree, FeedbackTypeFeedbackUse.Commutation, null);
                    if (feedbackLst != null && feedbackLst.Count > 0)
                    {
                        var edsLst = feedbackLst.Where(cf => cf.ElectronicNameplate != null);
                        if (edsLst != null && edsLst.Count() > 0)
                        {
                            if (edsLst.Count() == 1)
                            {
                                //only one
                                currentNamePlate = edsLst.First().ElectronicNameplate;
                            }
                            else
                            {
                                //more than one, to display the selection window
                                Dictionary<ConnectedFeedback, string> items = new Dictionary<ConnectedFeedback, string>();
                                foreach (var item in edsLst)
                                {
                                    items.Add(item, item.ToString());
                                }

                                DMSimpleSelectionWindow slctionWindow = new DMSimpleSelectionWindow();
                                slctionWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                                slctionWindow.Title = Culture.Strings.Scan_motor;
                                slctionWindow.lblDescription.Text = Culture.Strings.Choose_a_feedback_connected_wi;
                                slctionWindow.cmbSeletions.ItemsSource = items;
                                slctionWindow.cmbSeletions.SelectedValuePath = "Key";
                                slctionWindow.cmbSeletions.DisplayMemberPath = "Value";
                                // Preselects the first candidate so that confirming without a
                                // change takes it.
                                slctionWindow.cmbSeletions.SelectedValue = edsLst.First();
                                slctionWindow.Owner = Application.Current.MainWindow;
                                {
                                    Mouse.OverrideCursor = _previousCursor;
                                    slctionWindow.ShowDialog();
                                    Mouse.OverrideCursor = Cursors.Wait;
                                    //** The showdialog() statement is in "wait" cursor mode till user given a result.
                                    //** We need to change back to "wait" cursor mode after user give his/her input, and give it a undertermined time to process. 
                                }


                                // A dialog closed without a result gives a null DialogResult,
                                // which is handled the same way as cancel.
                                if (slctionWindow.DialogResult != null && slctionWindow.DialogResult.HasValue && slctionWindow.DialogResult.Value)
                                {
                                    currentNamePlate = ((ConnectedFeedback)((System.Windows.Controls.ComboBox)slctionWindow.cmbSeletions).SelectedValue).ElectronicNameplate;
                                }
                            }
                        }
                    }
                    // The status is decided after the scan, so a nameplate kept from earlier still
                    // counts as found.
                    StatusText = currentNamePlate == null
                        ? Culture.Strings.No_electronic_nameplate_is_fou + "\r\n" + Culture.Strings.details_available_in_output_wi
                        : Culture.Strings.Succeeded_to_scan_nameplate;
                }
                // Runs even when the drive is offline, so the page reflects the current state
                // after every scan attempt.
                await RefreshView();
            }
            catch (Exception ex)
            {
                StatusText = string.Format(Culture.Strings.Failed_to_scan_nameplate_with_, ex.Message);
            }
            finally
            {
                Mouse.OverrideCursor = _previousCursor;
            }
        }

        /// <summary>
        /// Clears the status first. If the file dialog is cancelled, nothing else happens and no
        /// refresh runs. A failed load that returns null replaces any earlier nameplate.
        /// </summary>
        private async Task LoadBinData()
        {
            var _previousCursor = Mouse.OverrideCursor;
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                StatusText = null;
                if (TcLogic != null)
                {
                    OpenFileDialog dlg = new OpenFileDialog();
                    dlg.Title = Culture.Strings.Load_electronic_data_sheet_bin;
                    dlg.Filter = Culture.Strings.Electronic_data_sheet_bin_data + " (*.dat)|*.dat";
                    var blnResult = dlg.ShowDialog();
                    if (blnResult == true)
                    {
                        currentNamePlate = TcLogic.LoadNamePlateFromBinFile(dlg.FileName);
                        StatusText = currentNamePlate != null ? string.Format(Culture.Strings.Succeeded_to_load_the_nameplat, dlg.FileName) : string.Format(Culture.Strings.Failed_to_load_the_nameplate_f, dlg.FileName);
                        await RefreshView();
                    }
                }
            }
            catch (Exception ex)
            {
                StatusText = string.Format(Culture.Strings.Failed_to_load_nameplate_with_, ex.Message);
            }
            finally
            {
                Mouse.OverrideCursor = _previousCursor;
            }
        }
        /// <summary>
        /// Does nothing without a nameplate. SaveNamePlateAsBinFile returns a bool that selects the
        /// success or failure message, and the dialog's file name is placed in that message.
        /// </summary>
        private async Task SaveAsBinData()
        {
            var _previousCursor = Mouse.OverrideCursor;
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                StatusText = null;
                if (TcLogic != null && currentNamePlate != null)
                {
                    SaveFileDialog dlg = new SaveFileDialog();
                    dlg.Title = Culture.Strings.Save_electronic_data_sheet_bin;
                    dlg.Filter = Culture.Strings.Electronic_data_sheet_bin_data + " (*.dat)|*.dat";
                    var blnResult = dlg.ShowDialog();
                    if (blnResult == true)
                    {
                        var ret = TcLogic.SaveNamePlateAsBinFile(currentNamePlate, dlg.FileName);
                        StatusText = ret ? string.Format(Culture.Strings.Succeeded_to_save_the_nameplat, dlg.FileName) : string.Format(Culture.Strings.Failed_to_save_the_nameplate_a, dlg.FileName);
                        await RefreshView();
                    }
                }
            }
            catch (Exception ex)
            {
                StatusText = string.Format(Culture.Strings.Failed_to_save_nameplate_with_, ex.Message);
            }
            finally
            {
                Mouse.OverrideCursor = _previousCursor;
            }
        }
        /// <summary>
        /// Builds a fresh nameplate from the drive tree and MotorConstructionType. Unlike the other
        /// actions, it does not change the cursor.
        /// </summary>
        private async Task CreateNamePlate()
        {
            try
            {
                if (TcLogic != null)
                {
                    currentNamePlate = TcLogic.NewNamePlate(DrvTree, MotorConstructionType);
                    StatusText = currentNamePlate != null ? Culture.Strings.Succeeded_to_create_new_namepl : Culture.Strings.Failed_to_create_new_nameplate;
                    await RefreshView();
                }
            }
            catch (Exception ex)
            {
                StatusText = string.Format(Culture.Strings.Failed_to_create_a_nameplate_w, ex.Message);
            }
        }
        /// <summary>
        /// Maps the save command's status to the save button. A null or NotSupported status
        /// disables it, End disables it and Idle enables it. Any other status leaves
        /// IsSaveE2PROMEnabled as it was, so a value set by ExcuteCommand persists. Exceptions are
        /// swallowed, and without TcLogic the previous status is reused.
        /// </summary>
        private async Task RefreshCommandStatus()
        {
            try
            {
                if (TcLogic != null)
                {
                    int? chn = null;
                    if (DrvTree is DMInverterChannelType)
                    {
                        chn = (DrvTree as DMInverterChannelType).ChnId;
                    }
                    if (saveNamePlateDMCommand != null)
                    {
                        drvCmdStatus = await TcLogic.GetCommandStatus(saveNamePlateDMCommand, chn, true);
                    }
                    else
                    {
                        drvCmdStatus = null;
                    }
                }

                if (drvCmdStatus == null || drvCmdStatus.StatusEnum == DriveCommandStatusEnum.NotSupported)
                {
                    IsSaveE2PROMEnabled = false;
                }
                else if (drvCmdStatus != null && drvCmdStatus.StatusEnum == DriveCommandStatusEnum.End)
                {
                    IsSaveE2PROMEnabled = false;
                }
                else if (drvCmdStatus != null && drvCmdStatus.StatusEnum == DriveCommandStatusEnum.Idle)
                {
                    IsSaveE2PROMEnabled = true;
                }
            }
            catch
            { }
        }
        /// <summary>
        /// Runs the device save command in steps: an optional Yes/No warning that defaults to No,
        /// an optional user-code prompt, and a password check for the command parameter. Declining
        /// any step ends the method without executing and without a status message. Exceptions are
        /// not caught here and go to the caller, but the finally block always re-reads the command
        /// status.
        /// </summary>
        private async Task ExcuteCommand(List<ParaData> _parameters, bool bStart)
        {
            try
            {
                StatusText = null;
                int? channelNr = null;
                if (DrvTree is DMInverterChannelType)
                {
                    channelNr = (DrvTree as DMInverterChannelType).ChnId;
                }

                VerifyResult verifyRet = null;
                if (TcLogic != null && drvCmdStatus != null && saveNamePlateDMCommand != null)
                {
                    bool blnContinueContinue = true;
                    if (!string.IsNullOrEmpty(saveNamePlateDMCommand.WarningBeforeExecution))
                    {
                        blnContinueContinue = MessageBoxResult.Yes == MessageBox.Show(Application.Current.MainWindow, saveNamePlateDMCommand.WarningBeforeExecution, Name, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No);
                    }

                    // The user code is only set when the dialog is confirmed; cancelling aborts
                    // the command.
                    if (blnContinueContinue && saveNamePlateDMCommand.IsUserCodeRequired)
                    {
                        DMSimpleSelectionWindow slctionWindow = new DMSimpleSelectionWindow();
                        slctionWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        slctionWindow.Title = saveNamePlateDMCommand.ActionName;
                        slctionWindow.lblDescription.Text = Culture.Strings.Please_give_the_user_code;
                        slctionWindow.lblDescription.FontSize = 16;
                        // The selection window is reused as a text prompt by hiding its combo box
                        // and showing its text box.
                        slctionWindow.cmbSeletions.Visibility = Visibility.Hidden;
                        slctionWindow.txtInput.Visibility = Visibility.Visible;
                        slctionWindow.txtInput.Focus();
                        slctionWindow.Owner = Application.Current.MainWindow;
                        slctionWindow.ShowDialog();
                        if (slctionWindow.DialogResult != null && slctionWindow.DialogResult.HasValue && slctionWindow.DialogResult.Value)
                        {
                            saveNamePlateDMCommand.UserCode = slctionWindow.txtInput.Text;
                        }
                        else
                        {
                            blnContinueContinue = false;
                        }
                    }

                    if (blnContinueContinue)
                    {
                        //Check if it is a password protected command parameter
                        blnContinueContinue = await PasswordHelper.CheckAndGivePasswordIfRequierd(TcLogic, _parameters, saveNamePlateDMCommand.CommandPara, channelNr,
                            saveNamePlateDMCommand.ActionName, "This command is currently password protected. Please give the correct password.", Name);
                    }

                    if (blnContinueContinue)
                    {
                        // Starting the command disables the save button while it runs: bStart true
                        // gives false. RefreshCommandStatus in finally sets the button again
                        // afterwards.
                        IsSaveE2PROMEnabled = !bStart;
                        StatusText = "The command is executing. Please wait...";
                        WriteReport("Start command '" + saveNamePlateDMCommand.CommandPara.Name + "'...", ReportType.Information);
                        verifyRet = await TcLogic.ExecuteDriveCommand(saveNamePlateDMCommand, channelNr, bStart);
                        WriteReport("...End of command '" + saveNamePlateDMCommand.CommandPara.Name + "'", ReportType.Information);
                    }
                }
                // verifyRet stays null when nothing was executed, so the status text cleared at
                // the start of the method stays empty.
                if (verifyRet != null)
                {
                    StringBuilder sbMsg = new StringBuilder();
                    if (verifyRet.IsValid)
                    {
                        sbMsg.Append("Succeeded to save the nameplate from encoder E²PROM.");
                        // The command's InfoForTarget text, when present, is appended on a new
                        // line after the success message.
                        if (!string.IsNullOrEmpty(saveNamePlateDMCommand.InfoForTarget))
                        {
                            sbMsg.AppendLine();
                            sbMsg.Append(saveNamePlateDMCommand.InfoForTarget);
                        }
                    }
                    else
                    {
                        sbMsg.AppendLine("Failed to save the nameplate from encoder E²PROM.");
                        sbMsg.Append(verifyRet.ErrMessage);
                    }
                    StatusText = sbMsg.ToString();
                }
            }
            finally
            {
                await RefreshCommandStatus();
            }
        }
        /// <summary>
        /// Requires an inverter channel, a nameplate, TcLogic and a known save command. The drive
        /// must also be online and in EtherCAT SAFEOP or OP; otherwise a message box explains the
        /// required phase. One offline parameter list is shared by the password checks,
        /// WriteNamePlate and ExcuteCommand. The device command runs only after WriteNamePlate
        /// reports valid.
        /// </summary>
        private async Task SaveE2PROM()
        {
            try
            {
                if (DrvTree != null && DrvTree is DMInverterChannelType)
                {
                    int nChn = ((DMInverterChannelType)DrvTree).ChnId;
                    if (currentNamePlate != null && TcLogic != null && saveNamePlateDMCommand != null)
                    {
                        if (DrvData.Status.IsDriveOnline &&
                            (DrvData.Status.EtherCATState.Phase == EcAdsDef.EC_DEVICE_STATE_SAFEOP ||
                            DrvData.Status.EtherCATState.Phase == EcAdsDef.EC_DEVICE_STATE_OP))
                        {
                            // The same list object is handed to every later step, so whatever the
                            // password helper records in it is still there for the write and the
                            // command.
                            List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();

                            bool bSuccess = true;
                            //check if need to set some special config
                            if (saveNamePlateDMCommand.ConfigParaList != null && saveNamePlateDMCommand.ConfigParaList.Count > 0)
                            {
                                //check for each configuration to be changed, if it is a password protected parameter
                                if (bSuccess)
                                {
                                    // Each configuration parameter of the command is
                                    // password-checked in turn. The first refusal sets the failure
                                    // status and returns, which also skips the final RefreshView.
                                    foreach (var item in saveNamePlateDMCommand.ConfigParaList)
                                    {
                                        //Check if it is a password protected command parameter
                                        bSuccess = await PasswordHelper.CheckAndGivePasswordIfRequierd(TcLogic, _parameters, item, nChn, item.Name, Culture.Strings.This_parameter_is_currently_pa, Name);
                                        if (!bSuccess)
                                        {
                                            StatusText = Culture.Strings.Failed_to_save_nameplate_to_en;
                                            return;
                                        }
                                    }
                                }
                            }

                            // A null result sets no status at all, while an invalid result shows
                            // its error message.
                            VerifyResult verifyRet = await TcLogic.WriteNamePlate(DrvTree, _parameters, currentNamePlate);
                            if (verifyRet != null && verifyRet.IsValid)
                            {
                                await ExcuteCommand(_parameters, true);
                            }
                            else if (verifyRet != null)
                            {
                                StatusText = string.Format(Culture.Strings.Failed_to_save_nameplate_to_en_1, verifyRet.ErrMessage);
                            }
                        }
                        else
                        {
                            MessageBox.Show(Application.Current.MainWindow, Culture.Strings.EtherCAT_phase_should_be_in_Sa, Culture.Strings.Save_nameplate, MessageBoxButton.OK);
                        }
                    }
                    // Runs whenever the node is a channel, including after an unmet precondition
                    // or a phase message.
                    await RefreshView();
                }
            }
            catch (InvalidOperationException ex)
            {
                // Exceptions from ExcuteCommand also land here, because that method does not catch
                // them.
                MessageBox.Show(Application.Current.MainWindow, ex.Message, Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                StatusText = string.Format(Culture.Strings.Failed_to_save_nameplate_to_en_1, ex.Message);
            }
        }


        private ICommand showTableEditorCommand;
        public ICommand ShowDataTabelEditorCommand
        {
            get
            {
                if (showTableEditorCommand == null)
                {
                    // A null command parameter is ignored.
                    showTableEditorCommand = new RelayCommand((p) =>
                    {
                        if (p != null)
                        {
                            ShowDataTableEditor(p);
                        }
                    });
                }
                return showTableEditorCommand;
            }
        }
        /// <summary>
        /// Acts only while IsDatasheetEditing is true and the argument is an item view model, and
        /// it selects that item in either case. Table items are edited in a modal window on a
        /// clone, so cancelling discards the changes. Only a true dialog result copies the clone
        /// back into the original item and refreshes its grid rows.
        /// </summary>
        private void ShowDataTableEditor(object obj)
        {
            if (isDatasheetEditing && obj is ElectronicNameplateItemViewModel)
            {
                SelectedDatasheetItemVM = obj as ElectronicNameplateItemViewModel;
                if (SelectedDatasheetItemVM.IsTable)
                {
                    //show the table window
                    var tableVM = new ElectronicNameplateTableViewModel(this.SelectedDatasheetItemVM.item.Clone());
                    Window wndow = new Window();
                    var tableView = new ElectronicNameplateTableView();
                    tableView.DataContext = tableVM;
                    wndow.Content = tableView;

                    wndow.Title = tableVM.DataName;
                    wndow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    wndow.Owner = Application.Current.MainWindow;
                    wndow.SizeToContent = SizeToContent.WidthAndHeight;

                    // Hands the window to the table view model.
                    tableVM.SelfAsDialog = wndow;

                    bool? blnResult = wndow.ShowDialog();
                    // A null result, when the window is closed without one, is handled like
                    // cancel.
                    if (blnResult.HasValue && blnResult.Value)
                    {
                        tableVM.item.CopyTo(SelectedDatasheetItemVM.item);
                        SelectedDatasheetItemVM.RefreshGridRows();
                        RaisePropertyChanged("SelectedDatasheetItemVM");
                    }
                }
            }
        }
        private string statusText;
        public string StatusText
        {
            get
            {
                return statusText;
            }
            set
            {
                SetProperty(ref statusText, value);
            }
        }
        private SolidColorBrush statusColor = Brushes.Gray;
        public SolidColorBrush StatusColor
        {
            get
            {
                return statusColor;
            }
            set
            {
                SetProperty(ref statusColor, value);
            }
        }

        //PASSWORD
        private class EDSAccess
        {
            /// <summary>
            /// Created on first access of Instance. The constructor reads the access file at that
            /// moment, so later changes to the file are not seen while the process runs.
            /// </summary>
            private static EDSAccess instance;
            /// <summary>
            /// A fixed file under the current user's roaming application-data folder.
            /// </summary>
            string accessFileName = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Privalix\\TE5950-Drive-Manager-2\\EDSAccess.dat";
            private EDSAccess()
            {
                Init();
            }
            public static EDSAccess Instance
            {
                get
                {
                    if (instance == null) { instance = new EDSAccess(); }
                    return instance;
                }
            }
            /// <summary>
            /// Stays null when the file does not exist, which makes every lookup in GetAccessLevel
            /// return null.
            /// </summary>
            List<EDSAccessMember> members;

            /// <summary>
            /// Built-in superuser entries, each a password paired with the level that IsSupperUser
            /// expects for it.
            /// </summary>
            readonly Dictionary<string, int> supperUser = new Dictionary<string, int>()
            {
                {"<SUPERUSER_PASSWORD>", 60797 }
            };
            /// <summary>
            /// Each line of the file is "password;level". A missing or unparsable level becomes 0,
            /// and fields after the second are ignored. For example, "abc;50" yields level 50,
            /// which grants expert mode, and "abc" alone yields level 0. The built-in superuser
            /// entries are appended only when the file produced at least one entry. When the file
            /// is absent, its folder is created and IsExsited stays false.
            /// </summary>
            private void Init()
            {
                IsExsited = System.IO.File.Exists(accessFileName);
                if (IsExsited)
                {
                    members = new List<EDSAccessMember>();
                    using (StreamReader sr = new StreamReader(accessFileName))
                    {
                        string line = null;
                        while ((line = sr.ReadLine()) != null)
                        {
                            string[] segs = line.Split(';');
                            // Split always returns at least one element, so every line, even an
                            // empty one, adds an entry.
                            if (segs != null && segs.Length > 0)
                            {
                                string pwd = segs[0];
                                int level = 0;
                                if (segs.Length >= 2)
                                {
                                    int.TryParse(segs[1], out level);
                                }
                                members.Add(new EDSAccessMember() { Password = pwd, AccessLevel = level });
                            }
                        }
                    }
                    if (members.Count > 0)
                    {
                        foreach (var item in supperUser)
                        {
                            members.Add(new EDSAccessMember() { Password = item.Key, AccessLevel = item.Value });
                        }
                    }
                }
                else
                {
                    // Only the folder is created; the access file itself is never written here.
                    var folder = Path.GetDirectoryName(accessFileName);
                    if (!Directory.Exists(folder))
                    {
                        Directory.CreateDirectory(folder);
                    }
                }
            }
            public bool IsExsited { get; private set; }
            /// <summary>
            /// Compares passwords with exact, case-sensitive string equality, and the first match
            /// wins. File entries come before the built-in ones, so a file line with a built-in
            /// password decides the level.
            /// </summary>
            public int? GetAccessLevel(string password)
            {
                int? lvl = null;
                if (members != null)
                {
                    var mem = members.FirstOrDefault(m => m.Password == password);
                    if (mem != null)
                    {
                        lvl = mem.AccessLevel;
                    }
                }
                return lvl;
            }
            private class EDSAccessMember
            {
                internal string Password;
                internal int AccessLevel;
            }

            /// <summary>
            /// True only when the password is a built-in one and the level passed in equals its
            /// table value. For example, if a file line gives a built-in password a different
            /// level, GetAccessLevel returns that level and this check fails.
            /// </summary>
            internal bool IsSupperUser(string password, int nLevel)
            {
                return supperUser.ContainsKey(password) && supperUser[password] == nLevel;
            }
        }
        //PASSWORD

    }

}
