/*
 * Summarises a Data Scout export on the wizard's last page before it is created. When a project is
 * set, its start and end times are shown as formatted text, and its change events keep that text
 * up to date. The page also holds the destination folder and file name, and a browse command that
 * picks the folder. Setting the sink configuration rebuilds a read-only list of format options.
 * That list reads both the sink and the project, so the constructor must set Project before
 * SinkConfig.
 */
using System;
using System.IO;
using System.Windows.Forms;
using TwinCAT.IoT.Communication.Stream;
using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Measurement.Export.Utilities;
using TwinCAT.Measurement.WizardBase;
using TwinCAT.Scope2.Tools;
using TcAnalytics = TwinCAT.Analytics.DataScout;

namespace TwinCAT.Measurement.Scope.Control
{
    public partial class DataScoutFinishVM : UserControlViewModelBase
    {
        private TcAnalytics.TrackEditor _project;
        private SinkConfiguration _sinkConfig;
        private string _exportStartTime;
        private string _exportEndTime;
        private bool _UseSymbolGuid;
        private string _filePath;
        private string _fileName;
        private RelayCommand _browseCommand;
        private ListScrollControlVM _formatOptions;

        public DataScoutFinishVM(string title, TcAnalytics.TrackEditor project, SinkConfiguration sinkConfig)
            : base(title)
        {
            UseCreate = true;
            // Project goes first. The SinkConfig assignment below builds FormatOptions, and that
            // needs a non-null Project, or the list stays empty.
            Project = project;
            SinkConfig = sinkConfig;
            // This is the default name that FullPath appends to the folder unless UseSymbolGuid is
            // set.
            FileName = "Data Scout Export";
            InitCommands();
        }

        public TcAnalytics.TrackEditor Project
        {
            get { return _project; }
            set
            {
                // The comparison is by reference. Assigning the same editor again does nothing, so
                // its time events are not subscribed twice.
                if (_project != value)
                {
                    OnBeforeProjectChanged();
                    _project = value;
                    OnProjectChanged();
                }
            }
        }

        private void OnBeforeProjectChanged()
        {
            RaisePropertyChanging("Project");
        }

        private void OnProjectChanged()
        {
            RaisePropertyChanged("Project");
            // This seeds both time strings once. Later changes arrive through the StartTimeChanged
            // and EndTimeChanged handlers wired just above.
            if (Project != null)
            {
                Project.EndTimeChanged += Project_EndTimeChanged;
                Project.StartTimeChanged += Project_StartTimeChanged;
                // DateToDMYHMSF turns the time into text, so the view binds to strings and not to
                // raw time values.
                ExportStartTime = Project.StartTime.DateToDMYHMSF();
                ExportEndTime = Project.EndTime.DateToDMYHMSF();
            }
        }

        public SinkConfiguration SinkConfig
        {
            get { return _sinkConfig; }
            set
            {
                // Any new sink object rebuilds FormatOptions. Setting the same reference again
                // leaves the list as it is.
                if (_sinkConfig != value)
                {
                    _sinkConfig = value;
                    OnSinkConfigChanged();
                }
            }
        }

        private void OnSinkConfigChanged()
        {
            RaisePropertyChanged("SinkConfig");
            UpdateFormatOptions();
        }

        public string ExportStartTime
        {
            get { return _exportStartTime; }
            set
            {
                if (_exportStartTime != value)
                {
                    _exportStartTime = value;
                    OnExportStartTimeChanged();
                }
            }
        }

        private void OnExportStartTimeChanged()
        {
            RaisePropertyChanged("ExportStartTime");
        }

        public string ExportEndTime
        {
            get { return _exportEndTime; }
            set
            {
                if (_exportEndTime != value)
                {
                    _exportEndTime = value;
                    OnExportEndTimeChanged();
                }
            }
        }

        private void OnExportEndTimeChanged()
        {
            RaisePropertyChanged("ExportEndTime");
        }

        //Data Export Settings
        public bool UseSymbolGuid
        {
            get { return _UseSymbolGuid; }
            set
            {
                if (_UseSymbolGuid != value)
                {
                    _UseSymbolGuid = value;
                    OnUseSymbolGuidChanged();
                }
            }
        }

        private void OnUseSymbolGuidChanged()
        {
            RaisePropertyChanged("UseSymbolGuid");
        }

        public string FullPath
        {
            get
            {
                // With UseSymbolGuid the result is the folder alone. Otherwise the file name is
                // appended: FilePath "C:\Exports" with FileName "Data Scout Export" gives
                // "C:\Exports\Data Scout Export".
                if (UseSymbolGuid)
                {
                    return FilePath;
                }
                // FilePath starts unset, and Path.Combine throws on a null argument. A folder must
                // be chosen before this is read with UseSymbolGuid off.
                return Path.Combine(FilePath, FileName);
            }
        }

        public string FilePath
        {
            get { return _filePath; }
            set
            {
                if (_filePath != value)
                {
                    _filePath = value;
                    OnFilePathChanged();
                }
            }
        }

        private void OnFilePathChanged()
        {
            RaisePropertyChanged("FilePath");
        }

        public string FileName
        {
            get { return _fileName; }
            set
            {
                if (_fileName != value)
                {
                    _fileName = value;
                    OnFileNameChanged();
                }
            }
        }

        private void OnFileNameChanged()
        {
            RaisePropertyChanged("FileName");
        }

        //Format Information
        public ListScrollControlVM FormatOptions
        {
            get { return _formatOptions; }
            set
            {
                if (_formatOptions != value)
                {
                    _formatOptions = value;
                    OnFormatOptionsChanged();
                }
            }
        }

        private void OnFormatOptionsChanged()
        {
            RaisePropertyChanged("FormatOptions");
        }

        public RelayCommand BrowseCommand
        {
            get { return _browseCommand; }
            set
            {
                if (_browseCommand != value)
                {
                    _browseCommand = value;
                    OnBrowseCommandChanged();
                }
            }
        }

        private void OnBrowseCommandChanged()
        {
            RaisePropertyChanged("BrowseCommand");
        }

        private void InitCommands()
        {
            BrowseCommand = new RelayCommand(x =>
            {
                FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
                // The dialog opens at the current folder, if there is one.
                folderBrowserDialog.SelectedPath = FilePath;
                var result = folderBrowserDialog.ShowDialog();
                // Only OK writes back. On Cancel, FilePath keeps its previous value.
                if (result == DialogResult.OK)
                {
                    FilePath = folderBrowserDialog.SelectedPath;
                }
            });
        }

        /// <summary>
        /// A fresh list is built each time and assigned as a whole, so bindings see a single
        /// FormatOptions change. If either the sink or the project is null, the list stays empty.
        /// </summary>
        private void UpdateFormatOptions()
        {
            ListScrollControlVM listScrollControlVM = new ListScrollControlVM();

            if (SinkConfig != null && Project != null)
            {
                // The value shows True unless SourceTimesBehaviour is NoTracks.
                listScrollControlVM.DataList.Add(new ScrollData<string>($"Include original times: {Project.SourceTimesBehaviour != TcAnalytics.TimeTrackCreation.NoTracks}"));

                //export spezific format options
                if (SinkConfig is IotFileSinkConfiguration sinkConfiguaration)
                {
                    // The four rows from here on appear only for IoT file sinks. Other sink types
                    // show just the original-times line.
                    listScrollControlVM.DataList.Add(new ScrollData<string>($"Compression: {CompressionToString(sinkConfiguaration.Compression, sinkConfiguaration.CompressionWidth)}"));
                    listScrollControlVM.DataList.Add(new ScrollData<string>($"Header flags: {HeaderFlagsToString(sinkConfiguaration.HeaderFlags)}"));
                    listScrollControlVM.DataList.Add(new ScrollData<string>($"Max data file size: {sinkConfiguaration.MaxFileSize}"));
                    listScrollControlVM.DataList.Add(new ScrollData<string>($"Max sample count per file: {sinkConfiguaration.MaxSampleCount}"));
                }
            }
            FormatOptions = listScrollControlVM;
        }

        /// <summary>
        /// RLE with width 8 gives "Compressed, Width 8". Uncompressed gives "Uncompressed", and any
        /// other method gives "/".
        /// </summary>
        private string CompressionToString(TcIoTBinaryStreamHeader.AnalyticsCompressionMethod compression, int width)
        {
            switch (compression)
            {
                case TcIoTBinaryStreamHeader.AnalyticsCompressionMethod.Uncompressed:
                    return "Uncompressed";
                case TcIoTBinaryStreamHeader.AnalyticsCompressionMethod.RLE:
                    return "Compressed, Width " + width;
                default:
                    return "/";
            }
        }

        private string HeaderFlagsToString(TcIoTBinaryStreamHeader.AnalyticsStreamHeaderFlags flags)
        {
            // Each set flag appends its own text, and the order is fixed. DC together with
            // TimestampPerSample gives "DC Timestamp per sample " with its trailing space. No
            // matching flags give an empty string.
            string result = "";
            if ((flags & TcIoTBinaryStreamHeader.AnalyticsStreamHeaderFlags.Datascout_CachedRawQuantize) == TcIoTBinaryStreamHeader.AnalyticsStreamHeaderFlags.Datascout_CachedRawQuantize)
            {
                result += "DC ";
            }
            if ((flags & TcIoTBinaryStreamHeader.AnalyticsStreamHeaderFlags.TimestampPerSample) == TcIoTBinaryStreamHeader.AnalyticsStreamHeaderFlags.TimestampPerSample)
            {
                result += "Timestamp per sample ";
            }
            if ((flags & TcIoTBinaryStreamHeader.AnalyticsStreamHeaderFlags.TimestampPerDataFile) == TcIoTBinaryStreamHeader.AnalyticsStreamHeaderFlags.TimestampPerDataFile)
            {
                result += "Timestamp per data file";
            }

            return result;
        }

        /// <summary>
        /// The override does nothing. All values stay in this view model's properties.
        /// </summary>
        protected override void SaveCurrentState()
        {
        }

        /// <summary>
        /// Both handlers re-format the editor's current time, so the displayed range follows edits
        /// made elsewhere in the project.
        /// </summary>
        private void Project_StartTimeChanged(object sender, EventArgs e)
        {
            if (Project != null)
            {
                ExportStartTime = Project.StartTime.DateToDMYHMSF();
            }
        }

        private void Project_EndTimeChanged(object sender, EventArgs e)
        {
            if (Project != null)
            {
                ExportEndTime = Project.EndTime.DateToDMYHMSF();
            }
        }
    }
}
