/*
 * Lets the user pick the drive and inverter channel for one side of an import or compare. The
 * drive can be the current device, another matching device in the same project, or a drive loaded
 * from an export file. Each of the three options ends by setting SelectedTwinCATLogic, whose
 * setter publishes the drive name and rebuilds the channel list through InitChannels. Project
 * drives are collected once at construction by walking the project's drive reference tree and
 * keeping those that pass the import or compare check against the current drive. The isTarget flag
 * decides the caption, whether the panel starts expanded and which channel is preselected for the
 * current device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using CalreTra.TcDriveManagerLib;
using Privalix.TcDriveUICommon.ViewModels;
using System.Collections.ObjectModel;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class ImpCmpDriveSelector : ObservableObject
    {
        /// <summary>
        /// Context handed in by the constructor: the current drive's logic objects and channel,
        /// which side this selector is, and whether the dialog imports or compares. The
        /// parameterless constructor leaves all of them unset.
        /// </summary>
        private DriveLogic curDrvLogic;
        private TwinCATLogic curTcLogic;
        private int? curChannel;
        private bool isTarget;
        private bool isImportMode;

        public ImpCmpDriveSelector() { }
        public ImpCmpDriveSelector(DriveLogic curDrvLogic, TwinCATLogic curTcLogic, int? curChannel, bool isTarget, bool isImportMode) 
        {
            this.curDrvLogic = curDrvLogic;
            this.curTcLogic = curTcLogic;
            this.curChannel = curChannel;
            this.isTarget = isTarget;
            this.isImportMode = isImportMode;

            // Only the source selector starts expanded; the target panel stays collapsed.
            if (isTarget)
                Caption = Culture.Strings.Target;
            else
            {
                Caption = Culture.Strings.Source;
                IsExpanded = true;
            }

            OptionNameIfIsCurrentDrive = Culture.Strings.This_device;
            // Both this label and the check used in FillDrivesInThisProj follow isImportMode.
            OptionNameIsAnotherDriveInThisProj = isImportMode ? Culture.Strings.Another_importable_device_in_th : Culture.Strings.Another_comparable_device_in_th;

            OptionNameIsExportDrive = Culture.Strings.Drive_Manager_2_export_file;
            OpenExportFileCommand = new RelayCommand(p => OpenExportFile());

            // Runs last because the drive search reads curDrvLogic, curTcLogic and isImportMode,
            // which must already be set.
            InitDirvesInThisProj();
        }

        #region Properties
        public string Caption
        {
            get;
            set;
        }

        private TwinCATLogic selTcLogic;
        /// <summary>
        /// This is where all three options end up. A non-null value takes its root drive's name and
        /// rebuilds the channels, and null clears the name, the channel list and the channel
        /// selection. Assigning the same instance again returns early, so the channels are not
        /// rebuilt.
        /// </summary>
        public TwinCATLogic SelectedTwinCATLogic 
        {
            get { return selTcLogic; }
            set
            {
                if (selTcLogic == value)
                    return;

                selTcLogic = value;

                if (selTcLogic != null)
                {
                    SelectedDMDriveName = selTcLogic.RootTcDMDrive.Name;

                    InitChannels(selTcLogic.RootTcDMDrive);
                    OnPropertyChanged("SelectedTwinCATLogic");
                }
                else
                {
                    SelectedDMDriveName = string.Empty;
                    Channels.Clear();
                    SelectedChannel = null;
                    RaisePropertyChanged("ChannelsAvailable");
                }
            }
        }

        private string selDMDriveName;
        public string SelectedDMDriveName
        {
            get { return selDMDriveName; }
            set { SetProperty(ref selDMDriveName, value); }
        }

        private bool isExpanded;
        public bool IsExpanded
        {
            get { return isExpanded; }
            set { SetProperty(ref isExpanded, value); }
        }

        private Dictionary<int, string> channels;
        public Dictionary<int, string> Channels
        {
            get { return channels; }
        }

        public bool ChannelsAvailable
        {
            get
            {
                return channels != null && channels.Count > 0;
            }
        }

        private int? selChannel;
        public int? SelectedChannel
        {
            get { return selChannel; }
            set { SetProperty(ref selChannel, value); }
        }

        private bool isChannelSelectable;
        public bool IsChannelSelectable
        {
            get { return isChannelSelectable; }
            set { SetProperty(ref isChannelSelectable, value); }
        }

        /// <summary>
        /// Maps channel index 0..n-1 to display text, but only for an axis module whose inverter
        /// has channels; any other drive yields an empty map. Example: a previous selection of 1
        /// and a new drive with a single channel gives 1 &gt;= 1, so the selection falls back to 0.
        /// </summary>
        private void InitChannels(TcDMDrive dmDrive)
        {
            channels = new Dictionary<int, string>();
            if (dmDrive != null && dmDrive.IsAxisModule && dmDrive != null)
            {
                if (dmDrive.Inverter?.Channels?.Count > 0)
                {
                    for (int i = 0; i < dmDrive.Inverter.Channels.Count; i++)
                        channels.Add(i, DriveLogic.GetInvChnText(i));

                    if (channels.Count == 1)
                        SelectedChannel = 0;
                }
            }

            // A missing or out-of-range selection becomes 0, or null when there are no channels;
            // a valid earlier selection is kept.
            if (selChannel == null || selChannel >= channels.Count)
            {
                if (channels.Count == 0)
                    SelectedChannel = null;
                else
                    SelectedChannel = 0;
            }
            else
            {
                SelectedChannel = selChannel;
            }

            // A choice is only offered when there are at least two channels.
            IsChannelSelectable = channels.Count > 1;
            // Channels has no setter, so the new dictionary is announced by name together with the
            // properties derived from it.
            RaisePropertyChanged("Channels");
            RaisePropertyChanged("SelectedChannel");
            RaisePropertyChanged("ChannelsAvailable");
        }

        private bool isCurrentDrive;
        public bool IsCurrentDrive
        {
            get { return isCurrentDrive; }
            // Only a change to true acts; clearing the option leaves the current selection
            // untouched.
            set
            {
                if(SetProperty(ref isCurrentDrive, value))
                {
                    if(isCurrentDrive)
                    {
                        SelectedTwinCATLogic = curTcLogic;
                        OptionNameIfIsCurrentDrive = Culture.Strings.This_device;

                        // The target keeps the drive's own channel, while the source on the same
                        // device takes the other one. Current channel 0 gives source 1, and any
                        // other current channel gives source 0. The source swap needs at least two
                        // channels.
                        if (isTarget)
                        {
                            if (curChannel != null)
                                SelectedChannel = curChannel;
                        }
                        else
                        {
                            if (ChannelsAvailable && channels.Count > 1 && curChannel != null)
                                SelectedChannel = curChannel.Value == 0 ? 1 : 0;
                        }
                    }
                }
            }
        }

        private string optionNameIfIsCurrentDrive;
        public string OptionNameIfIsCurrentDrive
        {
            get { return optionNameIfIsCurrentDrive; }
            set { SetProperty(ref optionNameIfIsCurrentDrive, value); }
        }

        private bool isAnotherDriveInThisProj;
        public bool IsAnotherDriveInThisProj
        {
            get { return isAnotherDriveInThisProj; }
            set
            {
                // Turning the option on restores the logic of a drive already picked in the list;
                // with nothing picked, the selection stays as it is.
                if (SetProperty(ref isAnotherDriveInThisProj, value))
                {
                    if (isAnotherDriveInThisProj && selDirveInThisProj != null)
                        SelectedTwinCATLogic = curDrvLogic.GetTwinCATLogic(selDirveInThisProj);
                }
            }
        }

        public string OptionNameIsAnotherDriveInThisProj { get; set; }

        public ObservableCollection<TcDMDrive> DrivesInThisProj 
        {
            get;
            private set;
        }

        private TcDMDrive selDirveInThisProj;
        public TcDMDrive SelectedDriveInThisProj 
        {
            get { return selDirveInThisProj; }
            set 
            {
                // Any non-null pick selects that drive's logic at once, whether or not this option
                // is the active one.
                if (SetProperty(ref selDirveInThisProj, value))
                {
                    if(selDirveInThisProj != null)
                        SelectedTwinCATLogic = curDrvLogic.GetTwinCATLogic(selDirveInThisProj);
                }
            }
        }

        private void InitDirvesInThisProj()
        {
            // The collection is created once and after that only cleared and refilled, so bindings
            // keep the same instance.
            if (DrivesInThisProj == null)
                DrivesInThisProj = new ObservableCollection<TcDMDrive>();

            DrivesInThisProj.Clear();

            if (curDrvLogic != null && curTcLogic != null)
                FillDrivesInThisProj(curDrvLogic.DMProj.DriveRefs);
        }

        public bool IsDrivesInThisProjAvailible 
        {
            get { return DrivesInThisProj != null && DrivesInThisProj.Count > 0; }
        }

        /// <summary>
        /// Walks the drive reference tree depth-first. The current drive is skipped together with
        /// its children. A drive that fails the check is not listed, but its children are searched.
        /// A drive that passes is listed and its children are not visited.
        /// </summary>
        private void FillDrivesInThisProj(List<DriveRefType> drvRefs)
        {
            if (drvRefs != null && drvRefs.Count > 0)
            {
                foreach (var drvRef in drvRefs)
                {
                    if (drvRef.Data == curTcLogic.RootTcDMDrive)
                        continue;
                    else if(!(isImportMode ? DriveLogic.VerifyIfImportableDrive(curTcLogic.RootTcDMDrive, drvRef.Data, true).IsValid :
                        DriveLogic.VerifyIfComparableDrive(curTcLogic.RootTcDMDrive, drvRef.Data).IsValid))
                    {
                        FillDrivesInThisProj(drvRef.Items);
                    }
                    else
                    {
                        DrivesInThisProj.Add(drvRef.Data);
                        RaisePropertyChanged("DrivesInThisProj");
                    }
                }
            }
        }

        private bool isExportDrive;
        public bool IsExportDrive 
        {
            get { return isExportDrive; }
            set
            {
                // Turning this option on selects the last loaded export file; before any file has
                // loaded, importTcLogic is null and SelectedTwinCATLogic takes its clearing
                // branch.
                if(SetProperty(ref isExportDrive, value))
                {
                    if (isExportDrive)
                        SelectedTwinCATLogic = importTcLogic;
                }
            }
        }

        private string exportFileName;
        public string ExportFileName 
        {
            get { return exportFileName; }
            set { SetProperty(ref exportFileName, value); }
        }

        public string OptionNameIsExportDrive { get; set; }

        public ICommand OpenExportFileCommand
        { get; private set; }

        /// <summary>
        /// Drive from an export file; OpenExportFile sets it only after the drive passes
        /// verification.
        /// </summary>
        private TwinCATLogic importTcLogic;

        private void OpenExportFile()
        {
            if (curDrvLogic != null && curTcLogic != null)
            {
                Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
                openFileDialog.Filter = Culture.Strings.Drive_Manager_2_export_file + " (*.dm2exp)|*.dm2exp";
                // ShowDialog returns a nullable bool, so only an explicit true goes on; cancel and
                // close are both ignored.
                if (openFileDialog.ShowDialog() == true)
                {
                    var fileName = openFileDialog.FileName;
                    // importTcLogic is replaced only after the file has loaded and passed
                    // verification.
                    var loadedTcLogic = curDrvLogic.ImportTwinCATLogic(fileName);
                    if (loadedTcLogic != null)
                    {
                        var verifyResult = isImportMode ? DriveLogic.VerifyIfImportableDrive(curTcLogic.RootTcDMDrive, loadedTcLogic.RootTcDMDrive, true) :
                            DriveLogic.VerifyIfComparableDrive(curTcLogic.RootTcDMDrive, loadedTcLogic.RootTcDMDrive);

                        // When the check fails, the user sees the localized reason followed by the
                        // verifier's message. The previous import, selection and file name stay as
                        // they were.
                        if (!verifyResult.IsValid)
                        {
                            string errMsg = isImportMode ? string.Format(Culture.Strings.It_can_not_be_imported_due_to_ + "\r\n{0}", verifyResult.ErrMessage) :
                            string.Format(Culture.Strings.It_can_not_be_compared_due_to_ + "\r\n{0}", verifyResult.ErrMessage);

                            MessageBox.Show(Application.Current.MainWindow, errMsg, Culture.Strings.Open_Drive_Manager_2_export_file, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            return;
                        }

                        // A successful load becomes the selection at once, even if the export-file
                        // option is not the active one.
                        importTcLogic = loadedTcLogic;
                        SelectedTwinCATLogic = importTcLogic;
                        ExportFileName = fileName;
                    }
                }
            }
        }
        #endregion
    }
}
