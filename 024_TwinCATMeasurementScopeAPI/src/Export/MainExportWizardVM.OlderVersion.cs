/*
 * Runs a step-by-step export wizard for a scope project. Each time the user leaves a page,
 * createFollowingPage checks that page's functionality code and calls the matching GetPageAfter
 * method. That method copies the page's choices into the shared ExportKonfig and the per-format
 * property fields, then adds, inserts or removes later pages so the page list fits the chosen
 * format and options. RefreshSelectedPoint keeps the navigation buttons and menu entries in step
 * with the current page. Create validates the final page and, once it passes, saves the settings
 * to the same XML file that InitProperties loaded at construction.
 */
namespace TwinCAT.Measurement.Scope.API.Export
{
    using PlugInFramework;
    using ProjectBase;
    using Scope2.Tools;
    using Scope2.Communications;
    using Scope.API.Model;
    using Services;
    using WizardBase;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using TF6420DBSrv.Configuration.BaseObjects;

    /// <summary>
    /// Most of its work happens in the overrides of the base wizard hooks: createFollowingPage,
    /// RefreshSelectedPoint, Create and RemoveUserControl. The page list is positional: index 0 is
    /// the format page, 1 is the channel page and 2 is the time page. Later indices depend on the
    /// format. For file formats, index 3 holds the property page and index 4 the custom header or
    /// finish page. For databases, index 3 holds the type page and the table and finish pages
    /// follow it.
    /// </summary>
    public class MainExportWizardVM : MainWizardViewVM
    {
        /// <summary>
        /// Settings loaded from the user's app data folder in InitProperties and written back by
        /// Create with the final configuration.
        /// </summary>
        private ExporterSettings _settings;
        private readonly ScopeProject _Project;
        /// <summary>
        /// True when the CSV header configuration counts as custom, so a CustomHeaderVM page must
        /// sit at index 4 ahead of the finish page.
        /// </summary>
        private bool customCSVHeader = false;
        private bool customBINHeader = false;
        /// <summary>
        /// Per-format properties, first taken from the loaded settings. Each is replaced or updated
        /// when the user leaves the matching page. The next property page built by
        /// AddFormatUserControl starts from these values.
        /// </summary>
        private CSVProperties csvProperties;
        private TDMSProperties tdmsProperties;
        private DATProperties datProperties;
        private BINProperties binProperties;
        private SVDProperties svdProperties;
        private DataBaseProperties dbProperties;
        /// <summary>
        /// Backing field of ExportKonfig, the configuration object that every page reads and fills
        /// in.
        /// </summary>
        private ExportConfiguration exportKonfig;
        #region Constant
        /// <summary>
        /// Codes matched against a page's Functionality in createFollowingPage and
        /// RefreshSelectedPoint. FormatSelector, TimeSelector and CSVPropSelector are also used
        /// directly as page indices (0, 2 and 3), so their values must stay in line with the page
        /// order.
        /// </summary>
        private const int FormatSelector = 0;
        private const int ChannelSelector = 1;
        private const int TimeSelector = 2;
        private const int CSVPropSelector = 3;
        private const int BINPropSelector = 4;
        private const int DATPropSelector = 5;
        private const int TDMSPropSelector = 6;
        private const int SVDPropSelector = 7;
        private const int CSVHeaderSelector = 8;
        private const int Finish = 9;
        private const int DBPropSelector = 10;
        private const int DBCreateNewTable = 11;
        private const int DBMapTable = 12;
        private const int DBSelectType = 13;
        private const int DBCSVFinish = 14;
        private const int DBSQLFinish = 15;
        public const string ChartYTPicture = "ChartYTPicture";
        public const string ChartXYPicture = "ChartXYPicture";
        public const string ChartBarPicture = "ChartBarPicture";
        public const string ChartDigitalPicture = "ChartDigitalPicture";
        public const string Y_AxisPicture = "Y_AxisPicture";
        public const string XY_AxisPicture = "XY_AxisPicture";
        public const string ArrayAxisPicture = "ArrayAxisPicture";
        public const string ChannelPicture = "ChannelPicture";
        public const string DBDeviceOnline = "DBDeviceOnlinePicture";
        public const string DBDeviceConfig = "DBDeviceConfigPicture";
        public const string DBDeviceOffline = "DBDeviceOfflinePicture";
        public const string StatusError = "StatusError";
        public const string StatusWarning = "StatusWarning";
        public const string StatusOK = "StatusOK";
        public const string DB = "DB";
        public const string DBTable = "DBTable";
        public const string DBNewTable = "DBNewTable";
        public const string DBServerReady = "DBServerReady";
        public const string DBServerInit = "DBServerInit";
        public const string DBServerInvalid = "DBServerInvalid";
        public const string DBServerNoLicence = "DBServerNoLicence";
        public const string DBServerUnavailable = "DBServerUnavailable";
        /// <summary>
        /// File extensions the export can produce, exposed for other code.
        /// </summary>
        public static readonly string[] ExportExtensions = new[] { ".csv", ".txt", ".tdms", ".dat", ".svdx", ".svb" };
        #endregion //Constant

        #region Events
        /// <summary>
        /// Raised by GetPageAfterChannelSelector when the channel selection differs from the
        /// configuration; the time selector page subscribes when it is created.
        /// </summary>
        public event EventHandler<EventList<Channel>.TCollection_Changed_EventArgs<Channel>> SelectedChannelsChanged;
		#endregion
        /// <summary>
        /// The wizard starts with only the format page; the Create button stays hidden and Back is
        /// disabled until a later page is selected.
        /// </summary>
        public MainExportWizardVM(ScopeProject project)
        {
            this._Project = project;
            // Must run before the first page is added, because ExportKonfig and the property
            // fields must exist by the time later pages read them.
            this.InitProperties();
            this.AddUserControl(new FormatSelectorVM(_Project));
            this.MenueVM.SelectedPoint = 0;
            this.CreateVisibility = false;
            this.CanBack = false;
        }

        /// <summary>
        /// Loads the saved exporter settings and builds a fresh configuration from them. The
        /// default file path is the settings folder, a backslash, the project name and the CSV
        /// export extension, whatever format is chosen later. For example, folder "Exports" and
        /// project "Axis" give "Exports\Axis" plus that extension.
        /// </summary>
        private void InitProperties()
        {
            _settings = new ExporterSettings();
            string path = Services.ApplicationInfoService.Instance.UserAppDataPath;
            path += System.IO.Path.DirectorySeparatorChar;
            path += "ExporterSettings.xml";
            this._settings.Load(path);
            this.csvProperties = _settings.CsvProperties;
            this.tdmsProperties = _settings.TdmsProperties;
            this.datProperties = _settings.DatProperties;
            this.binProperties = _settings.BinProperties;
            this.svdProperties = _settings.SvdProperties;
            this.dbProperties = _settings.DBProperties;
            this.ExportKonfig = new ExportConfiguration()
            {
                FilePath = _settings.FilePath + "\\" + _Project.Name + ScopeProject.ScopeExportCSVExtention,
                Silent = _settings.Silent,
                Project = _Project
            };
        }

		#region Properties
        /// <summary>
        /// Setting a new value fires OnCustomCSVHeaderChanged; setting the same value again does
        /// nothing.
        /// </summary>
        private bool CustomCSVHeader
        {
            get
            { return customCSVHeader; }
            set
            {
                if (value != customCSVHeader)
                {
                    customCSVHeader = value;
                    this.OnCustomCSVHeaderChanged();
                }
            }
        }

        /// <summary>
        /// Only acts when index 4 already holds a header page. Turning the custom header on enables
        /// every menu entry. Turning it off disables just the entry at index 4, so the user cannot
        /// go back into a header page that no longer applies.
        /// </summary>
        private void OnCustomCSVHeaderChanged()
        {
            // The count is taken from the menu's data list, while the page type is read from
            // OpenViewModels at the same index.
            if (this.MenueVM.DataList.Count > 4 &&
               this.OpenViewModels[4] is CustomHeaderVM)
            {
                if (customCSVHeader)
                    this.MenueVM.EnableAll();
                else this.MenueVM.DisableRange(4, 1);
            }
        }

        /// <summary>
        /// Same pattern as CustomCSVHeader, for the BIN header page.
        /// </summary>
        private bool CustomBINHeader
        {
            get
            { return customBINHeader; }
            set
            {
                if (value != customBINHeader)
                {
                    customBINHeader = value;
                    this.OnCustomBINHeaderChanged();
                }
            }
        }

        /// <summary>
        /// Mirrors OnCustomCSVHeaderChanged, but checks the open page count instead of the menu
        /// list.
        /// </summary>
        private void OnCustomBINHeaderChanged()
        {
            if (this.OpenViewModels.Count > 4 &&
               this.OpenViewModels[4] is CustomHeaderVM)
            {
                if (customBINHeader)
                    this.MenueVM.EnableAll();
                else this.MenueVM.DisableRange(4, 1);
            }
        }

        /// <summary>
        /// Raises a change notification only when a different configuration instance is assigned;
        /// changes to the members of the current instance do not raise it.
        /// </summary>
        public ExportConfiguration ExportKonfig
        {
            get
            {
                return exportKonfig;
            }
            set
            {
                if (exportKonfig != value)
                {
                    exportKonfig = value;
                    base.RaisePropertyChanged("ExportKonfig");
                }
            }
        }

		#endregion

		#region Public Page-Overrides
        /// <summary>
        /// Called when the user confirms on a finish page. Close becomes the result of
        /// VerifyFilePath, and settings are saved only when the wizard is actually allowed to
        /// close.
        /// </summary>
        protected override void Create()
        {
            this.Close = VerifyFilePath();
            if (this.Close)
            {
                // Builds the same path InitProperties loaded from, so the saved settings are read
                // back the next time the wizard opens.
                string path = Services.ApplicationInfoService.Instance.UserAppDataPath;
                path += System.IO.Path.DirectorySeparatorChar;
                path += "ExporterSettings.xml";
                this._settings.Save(path, exportKonfig);
            }
        }

        /// <summary>
        /// Raised for the file finish page with the full target path; any handler can set Cancel to
        /// keep the wizard open.
        /// </summary>
        public event EventHandler<ValidatingEventArgs> ValidatePath;

        /// <summary>
        /// Decides whether the current finish page allows the wizard to close, and copies that
        /// page's final values into the configuration first. A page that is none of the three
        /// finish types returns false.
        /// </summary>
        private bool VerifyFilePath()
        {
            if (this.SelectedOpenViewModel is FinishVM finishVM)
            {
                this.ExportKonfig.FilePath = finishVM.FullPath;
                // Cancel starts as false, so with no ValidatePath subscriber the path is accepted.
                ValidatingEventArgs e = new ValidatingEventArgs(finishVM.FullPath) { Cancel = false };
                this.ValidatePath?.Invoke(this, e);
                return !e.Cancel;
            }

            if (this.SelectedOpenViewModel is DBCSVFinishVM finishCSVDB)
            {
                // An empty target folder keeps the wizard open, and nothing is copied.
                if (string.IsNullOrEmpty(finishCSVDB.Folder))
                    return false;
                //Update Settings
                this.dbProperties.Folder = finishCSVDB.Folder;
                // Updates both the cached database properties and the configuration's copy. The
                // configuration is only touched when its properties really are DataBaseProperties.
                this.dbProperties.OverwriteTables = finishCSVDB.OverwriteFiles;
                //set export configuration
                if (this.ExportKonfig.Format_Properties is DataBaseProperties prop)
                {
                    prop.Folder = finishCSVDB.Folder;
                    prop.OverwriteTables = finishCSVDB.OverwriteFiles;
                }
                return true;
            }

            if (this.SelectedOpenViewModel is DBSQLFinishVM finishSQLDB)
            {
                this.dbProperties.OverwriteTables = finishSQLDB.OverwriteTables;
                return true;
            }
            return false;
        }

        /// <summary>
        /// The nextSelectionPage argument is not used; the decision depends only on which kind of
        /// page is currently selected. An unknown functionality code falls through the switch and
        /// returns false.
        /// </summary>
        protected override bool createFollowingPage(int nextSelectionPage)
        {
            bool result = false;
            switch (this.SelectedOpenViewModel.Functionality)
            {
                case FormatSelector:
                    result = this.GetPageAfterFormatSelector();
                    break;

                case ChannelSelector:
                    result = this.GetPageAfterChannelSelector();
                    break;

                case TimeSelector:
                    result = this.GetPageAfterTimeSelector();
                    break;

                case CSVPropSelector:
                    result = this.GetPageAfterCSVPropertySelector();
                    break;

                case BINPropSelector:
                    result = this.GetPageAfterBINPropertySelector();
                    break;

                // These three formats share one handler because their property pages all derive
                // from FormatPropertySelectorVM.
                case DATPropSelector:
                case TDMSPropSelector:
                case SVDPropSelector:
                    result = this.GetPageAfterPropertySelector();
                    break;

                case CSVHeaderSelector:
                    result = this.GetPageAfterCSVHeaderSelector();
                    break;

                case Finish:
                    result = this.GetPageAfterFinish();
                    break;

                case DBPropSelector:
                    result = this.GetPageAfterDBPropSelector();
                    break;

                case DBCreateNewTable:
                    result = this.GetPageAfterDBCreateNewTable();
                    break;

                case DBMapTable:
                    result = this.GetPageAfterDBMapTable();
                    break;

                case DBSelectType:
                    result = this.GetPageAfterDBSelectType();
                    break;

                case DBCSVFinish:
                    result = this.GetPageAfterDBCSVFinish();
                    break;

                case DBSQLFinish:
                    result = this.GetPageAfterDBSQLFinish();
                    break;
            }
            return result;
        }

        /// <summary>
        /// Re-syncs navigation state each time the selected menu point changes.
        /// </summary>
        protected override void RefreshSelectedPoint()
        {
            if (this.MenueVM.SelectedPoint == 0)
                this.CanBack = false;
            else this.CanBack = true;

            try
            {
                // If the current page is not ready, every later entry is disabled. For example,
                // with 6 pages open and point 2 selected, the call is DisableRange(3, 3), which
                // covers pages 3 to 5.
                if (!this.SelectedOpenViewModel.IsReady &&
                    this.OpenViewModels.Count > this.MenueVM.SelectedPoint + 1)
                    this.MenueVM.DisableRange(this.MenueVM.SelectedPoint + 1, this.OpenViewModels.Count - 1 - this.MenueVM.SelectedPoint);

                // Next requires both the page's own CanNext flag and its readiness.
                this.CanNext = this.SelectedOpenViewModel.CanNext && this.SelectedOpenViewModel.IsReady;
                // The Create button shows only on the three finish page types.
                if (this.SelectedOpenViewModel.Functionality == Finish ||
                    this.SelectedOpenViewModel.Functionality == DBCSVFinish ||
                    this.SelectedOpenViewModel.Functionality == DBSQLFinish)
                    base.CreateVisibility = true;
                else base.CreateVisibility = false;

                // Before a page is shown, it gets the current configuration data it displays. For
                // a file finish page, an empty path is first reset to the default built in
                // InitProperties.
                if (this.SelectedOpenViewModel is FinishVM)
                {
                    if (string.IsNullOrWhiteSpace(this.ExportKonfig.FilePath))
                        this.ExportKonfig.FilePath = _settings.FilePath + "\\" + _Project.Name + ScopeProject.ScopeExportCSVExtention;

                    ((FinishVM)this.SelectedOpenViewModel).RefreshCurrentView(this.ExportKonfig);
                }
                else if (this.SelectedOpenViewModel is BaseFinishVM finishVM)
                    finishVM.RefreshCurrentView(this.ExportKonfig);
                else if (this.SelectedOpenViewModel is TimeSelectorVM timeSelector)
                    timeSelector.RefreshCurrentView(ExportKonfig.Channels);
                else if (this.SelectedOpenViewModel is DBMapToExisitingTablesVM DBMapToExisitingTables)
                    DBMapToExisitingTables.RefreshCurrentView(this.dbProperties.AmsNetId, this.dbProperties.DataBaseID, this.ExportKonfig.Channels, this.dbProperties.Tables);
                else if (this.SelectedOpenViewModel is DBCreateNewTablesVM DBCreateNewTableVM)
                {
                    // A database type that matches neither case leaves the create-tables page
                    // without a refresh.
                    switch (this.dbProperties.Type)
                    {
                        case DataBaseProperties.DataBaseType.csv:
                            DBCreateNewTableVM.RefreshCurrentView(this.ExportKonfig.Channels, E_DatabaseType.csv);
                            break;

                        case DataBaseProperties.DataBaseType.sql:
                            DBCreateNewTableVM.RefreshCurrentView(this.ExportKonfig.Channels, E_DatabaseType.sql, this.dbProperties.DBServerVersion);
                            break;
                    }
                }
                this.InformationIcoVisibility = this.SelectedOpenViewModel.HaveInformation;
                this.InfoText = this.SelectedOpenViewModel.InformationText;
                // Moves the view only when there is more than one page to move between.
                if (this.OpenViewModels.Count > 1)
                    this.Goto(this.MenueVM.SelectedPoint, this.duration);

                this.SelectedOpenViewModel.IsCurrentOpen = true;
                // CanNext is worked out a second time because the refresh calls and IsCurrentOpen
                // above run after the first time and can change the page's state.
                this.CanNext = this.SelectedOpenViewModel.CanNext && this.SelectedOpenViewModel.IsReady;
            }
            catch
            {
                // On any exception, a selected point past the end of the page list is pulled back
                // to the last page.
                if (this.MenueVM.SelectedPoint >= this.OpenViewModels.Count)
                    this.MenueVM.SelectedPoint = this.OpenViewModels.Count - 1;
            }
        }

        /// <summary>
        /// Defers entirely to the base handler.
        /// </summary>
        protected override void SelectedOpenViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.SelectedOpenViewModel_PropertyChanged(sender, e);
        }
        #endregion //Public Page-Overrides

        #region private Page-Overrides
        /// <summary>
        /// Before the base removes the page, the data behind the menu entry at that position is
        /// disposed if it is IDisposable. Positions beyond the menu list skip disposal but still
        /// reach the base call.
        /// </summary>
        protected override void RemoveUserControl(int position)
        {
            if (this.MenueVM.DataList.Count > position)
            {
                if (this.MenueVM.DataList[position] is UserControlViewModelBaseSD LastVm &&
                   (LastVm).Data is IDisposable dispose)
                    dispose.Dispose();
            }
            base.RemoveUserControl(position);
        }

        #endregion //private Page-Overrides

        #region Methods

        #region Page After Selection
        /// <summary>
        /// Stores properties for the chosen format and adds the channel page on the first pass.
        /// </summary>
        private bool GetPageAfterFormatSelector()
        {
            if (this.SelectedOpenViewModel is FormatSelectorVM formatSelector)
            {
                // The comparison runs before Format_Properties is replaced, so it compares the
                // configuration's current format with the one just picked.
                bool change = !(ExportKonfig.Format == formatSelector.Format);
                ExportKonfig.Format_Properties = FormatProperties.GetFormatProperties(formatSelector.Format);

                // The channel page is added only while the format page is the only page open, so
                // returning to the format page does not duplicate it.
                if (this.OpenViewModels.Count == 1)
                {
                    this.AddUserControl(new ChannelSelectorVM(_Project));
                }
                if (change)
                {
                    // A format change drops every format-specific page from index 3 onward and
                    // keeps the channel and time pages. For example, with 6 pages open, 3 pages
                    // are removed, starting at index 3.
                    this.RemoveUserControlRange(CSVPropSelector, this.OpenViewModels.Count - CSVPropSelector);
                }
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Syncs the configuration's channel list with the selection and creates the time page
        /// once.
        /// </summary>
        private bool GetPageAfterChannelSelector()
        {
            if (this.SelectedOpenViewModel is ChannelSelectorVM channelSelector)
            {
                // Snapshot of the previous channels, taken before the configuration list is
                // rewritten further down.
                var efkonfigChannels = ExportKonfig.Channels.ToArray();
                if (channelSelector.SelectedChannels.Count == 0)
                {
                    //no channel selectedm, disable greater menu points
                    if (this.OpenViewModels.Count > TimeSelector)
                    {
                        // With nothing selected, every menu entry from the time page onward is
                        // disabled; any selection enables them all again.
                        this.MenueVM.DisableRange(TimeSelector, this.OpenViewModels.Count - TimeSelector);
                    }
                }
                else this.MenueVM.EnableAll();

                var channels = channelSelector.SelectedChannels.ToArray();
                List<Channel> added = new List<Channel>();
                List<Channel> removed = new List<Channel>();

                // Two-way difference. For example, if the configuration holds {A, B} and the user
                // selects {B, C}, then added is {C} and removed is {A}.
                foreach (var item in channels)
                    if (!efkonfigChannels.Contains(item))
                        added.Add(item);

                foreach (var item in efkonfigChannels)
                    if (!channels.Contains(item))
                        removed.Add(item);

                // The list is rewritten and subscribers are told only when membership actually
                // changed. A pure reorder of the same channels counts as no change.
                if (added.Count != 0 || removed.Count != 0)
                {
                    //set exportkonguration
                    ExportKonfig.Channels.Clear();
                    ExportKonfig.Channels.AddRange(channels);
                    //call event
                    OnSelectedChannelsChanged(added.ToArray(), removed.ToArray(), channels);
                }

                //create new timeselector
                if (this.OpenViewModels.Count == TimeSelector &&
                    channels.Length > 0)
                {
                    TimeSelectorVM timeSelector = new TimeSelectorVM(_Project, channels);
                    SelectedChannelsChanged += timeSelector.OnSelectedChannelsChanged;
                    this.AddUserControl(timeSelector);
                    added.Clear();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Copies the chosen time range into the configuration, then adds the format-specific page.
        /// </summary>
        private bool GetPageAfterTimeSelector()
        {
            if (this.SelectedOpenViewModel is TimeSelectorVM timeSelector)
            {
                //set exportkonguration
                ExportKonfig.ExportStartTime = timeSelector.ExportStartTime;
                ExportKonfig.ExportEndTime = timeSelector.ExportEndTime;

                // This only acts when exactly three pages are open, so returning to the time page
                // does not add a second property page.
                this.AddFormatUserControl(ExportKonfig.Format);

                // AddFormatUserControl has no svd case, so for svd the page count is still 3 here
                // and the SVD finish page takes index 3 directly.
                if (ExportKonfig.Format == ExportFormat.svd && this.OpenViewModels.Count < 4)
                    this.AddUserControl(new SVDFinishVM(ExportKonfig));

                return true;
            }
            else return false;
        }

        /// <summary>
        /// Handles the tdms, dat and svd property pages. It updates the field for the
        /// configuration's current format; any other format returns false without adding a page.
        /// </summary>
        private bool GetPageAfterPropertySelector()
        {
            if (this.SelectedOpenViewModel is FormatPropertySelectorVM formatPropertySelector)
            {
                //set exportkonguration
                ExportKonfig.Format_Properties = formatPropertySelector.Properties;
                switch (ExportKonfig.Format)
                {
                    case ExportFormat.tdms:
                        tdmsProperties = (TDMSProperties)ExportKonfig.Format_Properties;
                        break;

                    case ExportFormat.dat:
                        datProperties = (DATProperties)ExportKonfig.Format_Properties;
                        break;

                    case ExportFormat.svd:
                        svdProperties = (SVDProperties)ExportKonfig.Format_Properties;
                        break;

                    default:
                        return false;
                }

                // With four pages open, the property page is the last one, so the finish page is
                // appended after it.
                if (this.OpenViewModels.Count == 4)
                {
                    this.AddFinishUC();
                }

                return true;
            }
            else return false;
        }

        /// <summary>
        /// Stores the CSV properties, then puts either a custom header page or the finish page at
        /// index 4.
        /// </summary>
        private bool GetPageAfterCSVPropertySelector()
        {
            if (this.SelectedOpenViewModel is CSVPropertySelectorVM csvPropSelectorVM)
            {
                //set exportkonguration
                ExportKonfig.Format_Properties = csvPropSelectorVM.Properties;
                csvProperties = (CSVProperties)csvPropSelectorVM.Properties;

                // With a custom header and no page at index 4 yet, the header page is appended. If
                // the finish page is already at index 4, the header page is inserted in front of
                // it.
                if (this.CustomCSVHeader)
                {
                    if (this.OpenViewModels.Count == 4)
                        this.AddUserControl(new CustomHeaderVM(csvProperties.HeaderKonfiguration, ExportFormat.csv) { MenuTitle = "Custom CSV-Header" });
                    else if (this.OpenViewModels[4] is FinishVM)
                        this.InsertUserControl(new CustomHeaderVM(csvProperties.HeaderKonfiguration, ExportFormat.csv) { MenuTitle = "Custom CSV-Header" }, 4);
                }
                else
                {
                    // Without a custom header, a leftover header page at index 4 is removed, which
                    // also disposes its data, and a finish page is appended if none follows.
                    if (this.OpenViewModels.Count == 4)
                        this.AddFinishUC();
                    else if (this.OpenViewModels[4] is CustomHeaderVM)
                    {
                        this.RemoveUserControl(4);
                        if (this.OpenViewModels.Count == 4)
                            this.AddFinishUC();
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Rebuilds the format properties with the header chosen on the header page. The
        /// configuration's Format picks the CSV or BIN branch.
        /// </summary>
        private bool GetPageAfterCSVHeaderSelector()
        {
            if (this.SelectedOpenViewModel is CustomHeaderVM customHeader && ExportKonfig.Format == ExportFormat.csv)
            {
                //set exportkonguration
                CSVProperties oldCSVProperties = (CSVProperties)ExportKonfig.Format_Properties;
                // Copies every other setting from the old properties and passes false for the last
                // two arguments.
                ExportKonfig.Format_Properties = new CSVProperties(oldCSVProperties.Seperator,
                                                                              oldCSVProperties.ExcludeDoubleTimestamp,
                                                                              customHeader.Header,
                                                                              oldCSVProperties.DecimalMark,
                                                                              oldCSVProperties.ScaleValues,
                                                                              oldCSVProperties.SortChannels,
                                                                              oldCSVProperties.ContainEOF,
                                                                              false,
                                                                              false);

                // A second, separate instance is built for the cached field rather than sharing
                // the configuration's object.
                this.csvProperties = new CSVProperties(oldCSVProperties.Seperator,
                                                                              oldCSVProperties.ExcludeDoubleTimestamp,
                                                                              customHeader.Header,
                                                                              oldCSVProperties.DecimalMark,
                                                                              oldCSVProperties.ScaleValues,
                                                                              oldCSVProperties.SortChannels,
                                                                              oldCSVProperties.ContainEOF,
                                                                              false,
                                                                              false);


                // Five pages means the header page is last, so the finish page is appended after
                // it.
                if (this.OpenViewModels.Count == 5)
                    this.AddFinishUC();
                return true;
            }
            else if (this.SelectedOpenViewModel is CustomHeaderVM customBINHeaderVM && ExportKonfig.Format == ExportFormat.bin)
            {
                //set exportkonguration
                BINProperties oldBINProperties = (BINProperties)ExportKonfig.Format_Properties;
                // Same rebuild for BIN: ExcludeHeader, ScaleValues and ExcludeTimeLines are kept,
                // and only the header is replaced.
                ExportKonfig.Format_Properties = new BINProperties(oldBINProperties.ExcludeHeader,
                                                                              customBINHeaderVM.Header,
                                                                              oldBINProperties.ScaleValues,
                                                                              oldBINProperties.ExcludeTimeLines);
                this.binProperties = new BINProperties(oldBINProperties.ExcludeHeader,
                                                                              customBINHeaderVM.Header,
                                                                              oldBINProperties.ScaleValues,
                                                                              oldBINProperties.ExcludeTimeLines);

                if (this.OpenViewModels.Count == 5)
                    this.AddFinishUC();
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Same layout logic as the CSV property page, driven by CustomBINHeader.
        /// </summary>
        private bool GetPageAfterBINPropertySelector()
        {
            if (this.SelectedOpenViewModel is BINPropertySelectorVM binPropSelectorVM)
            {
                //set exportkonguration
                ExportKonfig.Format_Properties = binPropSelectorVM.Properties;
                binProperties = (BINProperties)binPropSelectorVM.Properties;

                if (this.CustomBINHeader)
                {
                    // Header page appended when nothing follows, or inserted ahead of an existing
                    // finish page at index 4.
                    if (this.OpenViewModels.Count == 4)
                        this.AddUserControl(new CustomHeaderVM(binProperties.Header, ExportFormat.bin) { MenuTitle = "Custom BIN-Header" });
                    else if (this.OpenViewModels[4] is FinishVM)
                        this.InsertUserControl(new CustomHeaderVM(binProperties.Header, ExportFormat.bin) { MenuTitle = "Custom BIN-Header" }, 4);
                }
                else
                {
                    if (this.OpenViewModels.Count == 4)
                        this.AddFinishUC();
                    else if (this.OpenViewModels[4] is CustomHeaderVM)
                    {
                        this.RemoveUserControl(4);
                        if (this.OpenViewModels.Count == 4)
                            this.AddFinishUC();
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only copies the finish page's full path into the configuration.
        /// </summary>
        private bool GetPageAfterFinish()
        {
            if (this.SelectedOpenViewModel is FinishVM finishVM)
            {
                this.ExportKonfig.FilePath = finishVM.FullPath;
                return true;
            }
            else return false;
        }

        /// <summary>
        /// The local named dbProperties is the page itself, and this.dbProperties is the cached
        /// field that gets overwritten here.
        /// </summary>
        private bool GetPageAfterDBPropSelector()
        {
            if (this.SelectedOpenViewModel is DBPropertySelectorVM dbProperties)
            {
                //set exportkonguration
                ExportKonfig.Format_Properties = dbProperties.DBProperties;
                this.dbProperties = dbProperties.DBProperties;

                //close new steps when properties change
                if (dbProperties.IsReady)
                {
                    if (this.dbProperties.CreateTables)
                    {
                        // A map-existing-tables page at index 5 is dropped when the user now wants
                        // new tables, then the create page is appended in its place. The create
                        // page is built for SQL.
                        if (this.OpenViewModels.Count > 5 && this.OpenViewModels[5] is DBMapToExisitingTablesVM)
                            this.RemoveUserControlRange(5);

                        if (this.OpenViewModels.Count == 5)
                            this.AddUserControl(new DBCreateNewTablesVM(_Project, ExportKonfig.Channels, E_DatabaseType.sql, this.dbProperties.DBServerVersion));
                    }
                    else
                    {
                        // The reverse case: a create-tables page at index 5 is dropped before the
                        // map-existing-tables page is appended.
                        if (this.OpenViewModels.Count > 5 && this.OpenViewModels[5] is DBCreateNewTablesVM)
                            this.RemoveUserControlRange(5);

                        if (this.OpenViewModels.Count == 5)
                            this.AddUserControl(new DBMapToExisitingTablesVM(_Project, ExportKonfig.Channels, this.dbProperties.AmsNetId, this.dbProperties.DataBaseID, this.dbProperties.Tables));
                    }
                }

                return true;
            }
            else return false;
        }

        /// <summary>
        /// Stores the tables defined on the create-tables page and appends the finish page that
        /// matches the database type.
        /// </summary>
        private bool GetPageAfterDBCreateNewTable()
        {
            if (this.SelectedOpenViewModel is DBCreateNewTablesVM dbNewTable)
            {
                // The page's own position is used because this page sits at index 4 for CSV and at
                // index 5 for SQL.
                var index = this.OpenViewModels.IndexOf(this.SelectedOpenViewModel);
                this.dbProperties.Tables = dbNewTable.Tables;
                if (this.ExportKonfig.Format_Properties is DataBaseProperties prop)
                {
                    prop.Tables = dbNewTable.Tables;
                }
                // The finish page is added only when this page is currently last, so going forward
                // again does not add a duplicate.
                if (this.OpenViewModels.Count == index + 1)
                {
                    switch (this.dbProperties.Type)
                    {
                        case DataBaseProperties.DataBaseType.csv:
                            this.AddUserControl(new DBCSVFinishVM(this.ExportKonfig));
                            break;

                        case DataBaseProperties.DataBaseType.sql:
                            this.AddUserControl(new DBSQLFinishVM(this.ExportKonfig));
                            break;
                    }
                }
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Used only in the SQL flow, where the map page sits at index 5 and its finish page at
        /// index 6.
        /// </summary>
        private bool GetPageAfterDBMapTable()
        {
            if (this.SelectedOpenViewModel is DBMapToExisitingTablesVM dbExis)
            {
                // When the page is not ready, the finish page's menu entry is disabled.
                // int.MaxValue is passed as the count for that disable.
                if (this.SelectedOpenViewModel.IsReady)
                {
                    this.dbProperties.Tables = dbExis.Tables;

                    if (this.ExportKonfig.Format_Properties is DataBaseProperties prop)
                    {
                        prop.Tables = dbExis.Tables;
                    }

                    if (this.OpenViewModels.Count == 6)
                        this.AddUserControl(new DBSQLFinishVM(this.ExportKonfig));
                    this.MenueVM.EnableAll();
                }
                else if (this.OpenViewModels.Count > 6)
                    this.MenueVM.DisableRange(6, int.MaxValue);
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Records whether the user chose CSV or SQL and rebuilds the page at index 4 to match. If
        /// neither option is selected, it returns false and changes no pages.
        /// </summary>
        private bool GetPageAfterDBSelectType()
        {
            if (this.SelectedOpenViewModel is DBSelectTypeVM dbSelectType)
            {
                if (dbSelectType.CSVSelected)
                {
                    this.dbProperties.Type = DataBaseProperties.DataBaseType.csv;
                    if (this.ExportKonfig.Format_Properties is DataBaseProperties prop)
                    {
                        prop.Type = DataBaseProperties.DataBaseType.csv;
                    }
                    // The CSV flow goes straight to defining new tables. Any other page at index 4
                    // is dropped together with the pages after it.
                    if (this.OpenViewModels.Count > 4 && !(this.OpenViewModels[4] is DBCreateNewTablesVM))
                        this.RemoveUserControlRange(4);
                    if (this.OpenViewModels.Count == 4)
                        this.AddUserControl(new DBCreateNewTablesVM(_Project, ExportKonfig.Channels, E_DatabaseType.csv));
                    return true;
                }
                else if (dbSelectType.SQLSelected)
                {
                    this.dbProperties.Type = DataBaseProperties.DataBaseType.sql;
                    if (this.ExportKonfig.Format_Properties is DataBaseProperties prop)
                    {
                        prop.Type = DataBaseProperties.DataBaseType.sql;
                    }

                    // The SQL flow first needs the database property page at index 4, so any other
                    // page there is removed along with everything after it.
                    if (this.OpenViewModels.Count > 4 && !(this.OpenViewModels[4] is DBPropertySelectorVM))
                        this.RemoveUserControlRange(4, this.OpenViewModels.Count - 4);
                    if (this.OpenViewModels.Count == 4)
                    {
                        DBPropertySelectorVM dbProperties =  new DBPropertySelectorVM(this.dbProperties);
                        // When the property page reports changes, the handler drops the pages from
                        // index 6 onward, so a finish page built on the old settings goes away.
                        dbProperties.HaveChangesChanged += DbPropVM_PropertyChanged;
                        this.AddUserControl(dbProperties);
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Keeps the table page at index 5 and removes only the pages after it.
        /// </summary>
        private void DbPropVM_PropertyChanged(object sender, EventArgs e)
        {
            if(sender is DBPropertySelectorVM && this.OpenViewModels.Count > 6)
                this.RemoveUserControlRange(6);
        }

        /// <summary>
        /// Copies the folder and overwrite choice from the CSV database finish page into both the
        /// configuration and the cached properties.
        /// </summary>
        private bool GetPageAfterDBCSVFinish()
        {
            if (this.SelectedOpenViewModel is DBCSVFinishVM finishCSVDB)
            {
                //set exportkonguration
                if (this.ExportKonfig.Format_Properties is DataBaseProperties prop)
                {
                    prop.OverwriteTables = finishCSVDB.OverwriteFiles;
                    prop.Folder = finishCSVDB.Folder;
                }

                //Update Settings
                this.dbProperties.OverwriteTables = finishCSVDB.OverwriteFiles;
                this.dbProperties.Folder = finishCSVDB.Folder;

                return true;

            }
            else return false;
        }


        /// <summary>
        /// Copies the overwrite choice from the SQL finish page into both the configuration and the
        /// cached properties.
        /// </summary>
        private bool GetPageAfterDBSQLFinish()
        {
            if (this.SelectedOpenViewModel is DBSQLFinishVM finishSQLDB)
            {
                if (this.ExportKonfig.Format_Properties is DataBaseProperties prop)
                {
                    prop.OverwriteTables = finishSQLDB.OverwriteTables;
                }
                this.dbProperties.OverwriteTables = finishSQLDB.OverwriteTables;
                return true;
            }
            else return false;
        }


        #endregion //Page after Selection

        #region Setup Steps
        /// <summary>
        /// Appends the property page for the chosen format, but only while exactly the format,
        /// channel and time pages are open. Formats not listed here, such as svd, add nothing.
        /// </summary>
        private void AddFormatUserControl(ExportFormat Format)
        {
            if (this.OpenViewModels.Count == 3)
            {
                switch (Format)
                {
                    case ExportFormat.db:
                        this.AddUserControl(new DBSelectTypeVM(this._Project));
                        break;

                    case ExportFormat.csv:
                        // The header counts as custom unless it is None, StandardBIN or one of the
                        // two fixed numeric values tested here.
                        CSVPropertySelectorVM propSelector = new CSVPropertySelectorVM(
                            this.csvProperties,
                            this.csvProperties.HeaderKonfiguration != HeaderKonfig.None &&
                            this.csvProperties.HeaderKonfiguration != HeaderKonfig.StandardBIN &&
                            (int)this.csvProperties.HeaderKonfiguration != 16777215 &&
                            (int)this.csvProperties.HeaderKonfiguration != 1833);
                        // The handler is called directly, before subscribing, to seed
                        // CustomCSVHeader from the stored header. int.MaxValue is the value
                        // CSVPropertySelector_HeaderChanged treats as custom.
                        this.CSVPropertySelector_HeaderChanged(this, this.csvProperties.HeaderKonfiguration != HeaderKonfig.None &&
                                                                           this.csvProperties.HeaderKonfiguration != HeaderKonfig.StandardBIN &&
                                                                           (int)this.csvProperties.HeaderKonfiguration != 16777215 &&
                                                                           (int)this.csvProperties.HeaderKonfiguration != 1833 ?
                                                                                                        (HeaderKonfig)int.MaxValue : HeaderKonfig.None);
                        propSelector.HeaderChanged += this.CSVPropertySelector_HeaderChanged;

                        this.AddUserControl(propSelector);
                        break;

                    case ExportFormat.tdms:
                        this.AddUserControl(new TDMSPropertySelectorVM(this.tdmsProperties));
                        break;

                    case ExportFormat.dat:
                        this.AddUserControl(new DATPropertySelectorVM(this.datProperties));
                        break;

                    case ExportFormat.bin:
                        // A BIN header counts as custom whenever its numeric value differs from
                        // 16383. The handler gets the opposite flag because it reports whether the
                        // standard header is in use.
                        BINPropertySelectorVM binPropertySelector = new BINPropertySelectorVM(this.binProperties,
                                                                                                        !((int)this.binProperties.Header == 16383));
                        // Seeds CustomBINHeader from the stored header before the page can raise
                        // its own events.
                        this.BINPropertySelector_StandardHeaderChanged(this, ((int)this.binProperties.Header == 16383));
                        binPropertySelector.StandardHeaderChanged += this.BINPropertySelector_StandardHeaderChanged;

                        this.AddUserControl(binPropertySelector);
                        break;
                }
            }
        }

        /// <summary>
        /// Appends the finish page that matches the configuration's format. For db, no page is
        /// added here.
        /// </summary>
        private void AddFinishUC()
        {
            switch (ExportKonfig.Format)
            {
                case ExportFormat.csv:
                    this.AddUserControl(new CSVFinishVM(ExportKonfig));
                    break;
                case ExportFormat.tdms:
                    this.AddUserControl(new TDMSFinishVM(ExportKonfig));
                    break;
                case ExportFormat.dat:
                    this.AddUserControl(new DATFinishVM(ExportKonfig));
                    break;
                case ExportFormat.bin:
                    this.AddUserControl(new BINFinishVM(ExportKonfig));
                    break;
                case ExportFormat.svd:
                    this.AddUserControl(new SVDFinishVM(ExportKonfig));
                    break;
            }
        }
        #endregion //Setup Steps

        #region Events

        /// <summary>
        /// The event arguments take the full selection first, then the added and removed channels.
        /// </summary>
        private void OnSelectedChannelsChanged(Channel[] added, Channel[] removed, Channel[] contained)
        {
            SelectedChannelsChanged?.Invoke(this, new EventList<Channel>.TCollection_Changed_EventArgs<Channel>(contained, added, removed));
        }

        #endregion

        #region Event Handler
        /// <summary>
        /// Only int.MaxValue marks a custom header; every other value switches the header page off.
        /// </summary>
        private void CSVPropertySelector_HeaderChanged(object sender, HeaderKonfig e)
        {
            this.CustomCSVHeader = ((int)e == int.MaxValue);
        }

        /// <summary>
        /// The page reports whether the standard header is used, so a custom header is its
        /// negation.
        /// </summary>
        private void BINPropertySelector_StandardHeaderChanged(object sender, bool e)
        {
            this.CustomBINHeader = !e;
        }
        #endregion

        #endregion //Methods
    }

}
