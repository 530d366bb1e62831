/*
 * Drives a multi-page export wizard: the user picks a format, then channels and image markers,
 * optionally a time range, then format-specific option pages, and finally a finish page that
 * supplies the target path. Each Next press dispatches on the current page's Functionality code to
 * a GetPageAfter method, which copies that page's values into the shared ExportKonfig and the
 * per-format property fields and appends, inserts or removes later pages by position. Those
 * positions are held in index properties whose values depend on whether a time-selector page sits
 * at position 2. Create validates the finish page and, on success, saves the settings back to the
 * file InitProperties loaded them from.
 */
namespace TwinCAT.Measurement.Scope.API.Export
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using TF6420DBSrv.Configuration.BaseObjects;
    using TwinCAT.Measurement.Scope.API.Model;
    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Measurement.WizardBase;
    using TwinCAT.PlugInFramework;
    using TwinCAT.Scope2.Communications;
    using TwinCAT.Scope2.Tools;
    using TwinCAT.Services;

    public partial class MainExportWizardVM : MainWizardViewVM
    {

        /// <summary>
        /// Raised by OnSelectedChannelsChanged after the channel selection differs from the
        /// configured list; a time-selector page subscribes to it when it is created.
        /// </summary>
        public event EventHandler<EventList<Channel>.TCollection_Changed_EventArgs<Channel>> SelectedChannelsChanged;

        /// <summary>
        /// Raised by OnSelectedImagesChanged after the image selection changes; time-selector pages
        /// and SVDX property pages subscribe to it.
        /// </summary>
        public event EventHandler<EventList<ImageMarker>.TCollection_Changed_EventArgs<ImageMarker>> SelectedImageMarkerChanged;

        #region --- constr & members
        /// <summary>
        /// Fills the shared extension array once, before any instance exists, so every wizard sees
        /// the same list.
        /// </summary>
        static MainExportWizardVM()
        {
            ExportExtensions = new string[] { ".csv", ".txt", ".tdms", ".dat", ".svdx", ".svb", ".xml" };
        }

        /// <summary>
        /// The page indices below are the layout with a time-selector page at position 2: format 0,
        /// members 1, time 2, so CSV options sit at 3, the CSV property page at 4 and its custom
        /// header page at 5. They are set before the flag, because the flag's setter only reacts
        /// when the value changes from its default of false. A false flag therefore leaves this
        /// layout in place.
        /// </summary>
        public MainExportWizardVM(ScopeProject project, bool CreateReusableConfiguration, bool NeedFilePath)
        {
            this.NeedFilePath = true;

            this.CustomCSVHeaderIndex = 5;
            this.CustomBINHeaderIndex = 4;
            this.FixedPageCount = 3;
            this.TDMSDATFinishIndex = 4;
            this.CSVOptionIndex = 3;
            this.CSVPropertyIndex = 4;
            this.BINPropertyIndex = 3;
            this.DBSQLTableIndex = 5;
            this.DBSQLFinishIndex = 6;
            this.DBPropertyIndex = 4;

            this._Project = project;
            // A reusable configuration is forced whenever the project's ScopeState is not IsReply,
            // and a file path is then required unless the configuration is reusable. The flag is
            // assigned before InitProperties, which reads it for IncludeAllChannels.
            this.CreateReusableConfiguration = CreateReusableConfiguration || !this._Project.ScopeState.IsReply();
            this.NeedFilePath = NeedFilePath || !this.CreateReusableConfiguration;
            this.InitProperties();
            // The wizard starts with only the format selector at position 0; later pages are added
            // as the user advances, so Back is off and Create is hidden.
            this.AddUserControl(new FormatSelectorVM(_Project));
            this.MenueVM.SelectedPoint = 0;
            this.CreateVisibility = false;
            this.CanBack = false;
        }

        /// <summary>
        /// Preselected channels and images mark the include-all flags and replace the configured
        /// lists. The useDefault flags later choose which MemberSelectorVM constructor
        /// GetPageAfterFormatSelector uses. A null array leaves that part of the configuration
        /// unchanged.
        /// </summary>
        public MainExportWizardVM(ScopeProject project, bool CreateReusableConfiguration, bool NeedFilePath, Channel[] defaultSelectedChannels, ImageMarker[] defaultSelectedImages)
            : this(project, CreateReusableConfiguration, NeedFilePath)
        {
            if (this.ExportKonfig != null)
            {
                if (defaultSelectedChannels != null)
                {
                    this.useDefaultSelectedChannels = true;
                    this.ExportKonfig.IncludeAllChannels = true;
                    this.ExportKonfig.Channels = defaultSelectedChannels.ToList();
                }

                if (defaultSelectedImages != null)
                {
                    this.useDefaultSelectedImages = true;
                    this.ExportKonfig.IncludeAllImages = true;
                    this.ExportKonfig.Images = defaultSelectedImages.ToList();
                }
            }
        }

        /// <summary>
        /// Loads ExporterSettings.xml from the user's application data folder, the same path Create
        /// saves to, and takes each format's property object from it. The initial FilePath is the
        /// saved folder plus the project name and the CSV export extension. For example, a saved
        /// folder of C:\Exports and a project named Run1 give C:\Exports\Run1 followed by that
        /// extension.
        /// </summary>
        private void InitProperties()
        {
            this._settings = new ExporterSettings();
            
            var path = SingletonPlugIn<ApplicationInfoService>.Instance.UserAppDataPath + Path.DirectorySeparatorChar + "ExporterSettings.xml";
            this._settings.Load(path);

            this.csvProperties = this._settings.CsvProperties;
            this.tdmsProperties = this._settings.TdmsProperties;
            this.datProperties = this._settings.DatProperties;
            this.binProperties = this._settings.BinProperties;
            this.svdProperties = this._settings.SvdProperties;
            this.dbProperties = this._settings.DBProperties;
            this.ExportKonfig = new ExportConfiguration()
            {
                FilePath = Path.Combine(this._settings.FilePath, this._Project.Name + ScopeProject.ScopeExportCSVExtention),
                Silent = this._settings.Silent,
                IncludeAllChannels = this.CreateReusableConfiguration,
                Project = this._Project,
                IncludeAllImages = false
            };
        }

        /// <summary>
        /// Switching to a reusable configuration lowers every page index by one, because that flow
        /// skips the time-selector page. In that layout the CSV options page is at 2 and the
        /// property page at 3, FixedPageCount drops from 3 to 2, and the database finish moves from
        /// 6 to 5.
        /// </summary>
        private bool CreateReusableConfiguration
        {
            get
            {
                return this._CreateReusableConfiguration;
            }
            set
            {
                if (this._CreateReusableConfiguration != value)
                {
                    // The stored value is set to true whatever value was assigned; the branch that
                    // follows then picks the layout from the stored value.
                    this._CreateReusableConfiguration = true;
                    if (this._CreateReusableConfiguration)
                    {
                        this.CustomCSVHeaderIndex = 4;
                        this.CustomBINHeaderIndex = 3;
                        this.FixedPageCount = 2;
                        this.TDMSDATFinishIndex = 3;
                        this.CSVOptionIndex = 2;
                        this.CSVPropertyIndex = 3;
                        this.BINPropertyIndex = 2;
                        this.DBSQLTableIndex = 4;
                        this.DBSQLFinishIndex = 5;
                        this.DBPropertyIndex = 3;
                    }
                    else
                    {
                        this.CustomCSVHeaderIndex = 5;
                        this.CustomBINHeaderIndex = 4;
                        this.FixedPageCount = 3;
                        this.TDMSDATFinishIndex = 4;
                        this.CSVOptionIndex = 3;
                        this.CSVPropertyIndex = 4;
                        this.BINPropertyIndex = 3;
                        this.DBSQLTableIndex = 5;
                        this.DBSQLFinishIndex = 6;
                        this.DBPropertyIndex = 4;

                    }
                }
            }
        }

        /// <summary>
        /// Kept in sync with the CSV property page through CSVPropertySelector_HeaderChanged; a
        /// change updates which menu entries are enabled.
        /// </summary>
        private bool CustomCSVHeader
        {
            get
            {
                return this.customCSVHeader;
            }
            set
            {
                if (value != this.customCSVHeader)
                {
                    this.customCSVHeader = value;
                    this.OnCustomCSVHeaderChanged();
                }
            }
        }

        /// <summary>
        /// Acts only when a CustomHeaderVM already occupies the header position. Turning the custom
        /// header on re-enables every menu entry, and turning it off greys out just that one entry,
        /// so the header page is skipped without being removed. The page itself is removed later,
        /// by GetPageAfterCSVPropertySelector.
        /// </summary>
        private void OnCustomCSVHeaderChanged()
        {
            if (this.MenueVM.DataList.Count > CustomCSVHeaderIndex)
            {
                if (this.OpenViewModels[CustomCSVHeaderIndex] is CustomHeaderVM)
                {
                    if (this.customCSVHeader)
                    {
                        this.MenueVM.EnableAll();
                    }
                    else
                    {
                        this.MenueVM.DisableRange(CustomCSVHeaderIndex, 1);
                    }
                }
            }
        }

        /// <summary>
        /// The BIN counterpart of CustomCSVHeader; it is set from the BIN property page's
        /// standard-header flag inverted.
        /// </summary>
        private bool CustomBINHeader
        {
            get
            {
                return this.customBINHeader;
            }
            set
            {
                if (value != this.customBINHeader)
                {
                    this.customBINHeader = value;
                    this.OnCustomBINHeaderChanged();
                }
            }
        }

        /// <summary>
        /// Same rule as for the CSV header: enable all entries when a custom header is wanted,
        /// otherwise disable only the BIN header entry, provided that entry is a CustomHeaderVM.
        /// </summary>
        private void OnCustomBINHeaderChanged()
        {
            if (this.OpenViewModels.Count > CustomBINHeaderIndex)
            {
                if (this.OpenViewModels[CustomBINHeaderIndex] is CustomHeaderVM)
                {
                    if (this.customBINHeader)
                    {
                        this.MenueVM.EnableAll();
                    }
                    else
                    {
                        this.MenueVM.DisableRange(CustomBINHeaderIndex, 1);
                    }
                }
            }
        }

        /// <summary>
        /// Raises PropertyChanged only when a different configuration object is assigned; changes
        /// made inside the current object raise nothing here.
        /// </summary>
        public ExportConfiguration ExportKonfig
        {
            get
            {
                return this.exportKonfig;
            }
            set
            {
                if (this.exportKonfig != value)
                {
                    this.exportKonfig = value;
                    this.RaisePropertyChanged("ExportKonfig");
                }
            }
        }
        #endregion

        #region --- implement overrides
        /// <summary>
        /// Close follows the outcome of VerifyFilePath, so a rejected path keeps the wizard open.
        /// The settings, including the configuration, are written back only when the wizard closes.
        /// </summary>
        protected override void Create()
        {
            this.Close = this.VerifyFilePath();
            if (this.Close)
            {
                var path = SingletonPlugIn<ApplicationInfoService>.Instance.UserAppDataPath + Path.DirectorySeparatorChar + "ExporterSettings.xml";
                this._settings.Save(path, (ExportKonfiguration)this.exportKonfig);
            }
        }

        /// <summary>
        /// Raised with the finish page's full path just before closing; any handler that sets
        /// Cancel keeps the wizard open.
        /// </summary>
        public event EventHandler<ValidatingEventArgs> ValidatePath;

        /// <summary>
        /// Returns true only on a page that is a FinishVM. For the database CSV finish, an empty
        /// folder is rejected unless the configuration is reusable. The folder and overwrite choice
        /// are then copied into both dbProperties and the configuration's own DataBaseProperties,
        /// which are not necessarily the same instance. Non-reusable database exports close at this
        /// point with no file-name check; reusable ones fall through to the path validation below.
        /// </summary>
        private bool VerifyFilePath()
        {
            FinishVM fvm = this.SelectedOpenViewModel as FinishVM;
            if (fvm != null)
            {
                DBCSVFinishVM dbcsvFin = this.SelectedOpenViewModel as DBCSVFinishVM;
                if (dbcsvFin != null)
                {
                    if (string.IsNullOrEmpty(dbcsvFin.Folder) && !this.CreateReusableConfiguration)
                    {
                        return false;
                    }

                    this.dbProperties.Folder = dbcsvFin.Folder;
                    this.dbProperties.OverwriteTables = dbcsvFin.OverwriteFiles;
                    DataBaseProperties dbProps = this.ExportKonfig.Format_Properties as DataBaseProperties;
                    if (dbProps != null)
                    {
                        dbProps.Folder = dbcsvFin.Folder;
                        dbProps.OverwriteTables = dbcsvFin.OverwriteFiles;
                    }

                    if (!this.CreateReusableConfiguration)
                    {
                        return true;
                    }
                }
                else if (this.SelectedOpenViewModel is DBSQLFinishVM && !this.CreateReusableConfiguration)
                {
                    return true;
                }

                // When no file path is needed, any finish page may close the wizard.
                if (!this.NeedFilePath)
                {
                    return true;
                }

                if (!fvm.ValidateFileName())
                {
                    return false;
                }

                // The validated path is stored in the configuration before ValidatePath is raised,
                // so handlers and the saved settings see it even when a handler cancels.
                this.ExportKonfig.FilePath = fvm.FullPath;
                var eA = new ValidatingEventArgs(fvm.FullPath) { Cancel = false };
                this.ValidatePath?.Invoke(this, eA);
                return !eA.Cancel;
            }
            return false;
        }

        /// <summary>
        /// The current page's Functionality code selects the handler: several codes share one
        /// handler, and a code with no case leaves check false. Each handler also returns false
        /// when the selected page is not of the type it expects.
        /// </summary>
        protected override bool createFollowingPage(int nextSelectionPage)
        {
            var check = false;
            switch (this.SelectedOpenViewModel.Functionality)
            {
                case 0:
                    check = this.GetPageAfterFormatSelector();
                    break;
                case 1:
                    check = this.GetPageAfterChannelSelector();
                    break;
                case 2:
                    check = this.GetPageAfterTimeSelector();
                    break;
                case 3:
                    check = this.GetPageAfterCSVPropertySelector();
                    break;
                case 4:
                    check = this.GetPageAfterBINPropertySelector();
                    break;
                case 5:
                case 6:
                case 7:
                    check = this.GetPageAfterPropertySelector();
                    break;
                case 8:
                    check = this.GetPageAfterCSVHeaderSelector();
                    break;
                case 9:
                    check = this.GetPageAfterFinish();
                    break;
                case 10:
                    check = this.GetPageAfterDBPropSelector();
                    break;
                case 11:
                    check = this.GetPageAfterDBCreateNewTable();
                    break;
                case 12:
                    check = this.GetPageAfterDBMapTable();
                    break;
                case 13:
                    check = this.GetPageAfterDBSelectType();
                    break;
                case 14:
                case 17:
                    check = this.GetPageAfterDBCSVFinish();
                    break;
                case 15:
                case 18:
                    check = this.GetPageAfterDBSQLFinish();
                    break;
                case 16:
                    check = this.GetPageAfterCSVOptionsSelector();
                    break;
            } 
            return check;
        }

        /// <summary>
        /// Runs after the selected menu point changes. It updates the Back, Next and Create
        /// buttons, then refreshes the page being shown with the current configuration so that it
        /// reflects choices made on earlier pages.
        /// </summary>
        protected override void RefreshSelectedPoint()
        {
            if (this.MenueVM.SelectedPoint == 0)
            {
                this.CanBack = false;
            }
            else
            {
                this.CanBack = true;
            }
            
            try
            {
                // An unready page disables every later entry. For example, with 5 pages and point
                // 1 selected, DisableRange(2, 3) greys out pages 2, 3 and 4.
                if (!this.SelectedOpenViewModel.IsReady && this.OpenViewModels.Count > this.MenueVM.SelectedPoint + 1)
                {
                    this.MenueVM.DisableRange(this.MenueVM.SelectedPoint + 1, this.OpenViewModels.Count - 1 - this.MenueVM.SelectedPoint);
                }

                this.CanNext = this.SelectedOpenViewModel.CanNext && this.SelectedOpenViewModel.IsReady;
                // Create appears only on finish-type pages; code 9 is the generic finish, and the
                // other entries are the database finish codes.
                if (new[] { 9, DBCSVFinish, DBSQLFinish, DBCSVConfigFinish, DBSQLConfigFinish }.Contains(this.SelectedOpenViewModel.Functionality))
                {
                    this.CreateVisibility = true;
                }
                else
                {
                    this.CreateVisibility = false;
                }
                if (this.SelectedOpenViewModel is FinishVM)
                {
                    // A blank path is refilled from the saved settings folder and the project
                    // name, so the finish page never opens with an empty path.
                    if (string.IsNullOrWhiteSpace(this.ExportKonfig.FilePath))
                    {
                        this.ExportKonfig.FilePath = this._settings.FilePath + "\\" + this._Project.Name + ScopeProject.ScopeExportCSVExtention;
                    }
                    ((FinishVM)this.SelectedOpenViewModel).RefreshCurrentView(this.ExportKonfig);
                }
                else if (this.SelectedOpenViewModel is TimeSelectorVM)
                {
                    ((TimeSelectorVM)this.SelectedOpenViewModel).RefreshCurrentView(this.ExportKonfig.Channels);
                }
                else
                {
                    var dbMap = this.SelectedOpenViewModel as DBMapToExisitingTablesVM;
                    if (dbMap != null)
                    {
                        dbMap.RefreshCurrentView(this.dbProperties.AmsNetId, this.dbProperties.DataBaseID, this.ExportKonfig.Channels, this.dbProperties.Tables);
                    }
                    else
                    {
                        var dbCreate = this.SelectedOpenViewModel as DBCreateNewTablesVM;
                        if (dbCreate != null)
                        {
                            // The create-tables page is refreshed for MS SQL with the server
                            // version and for CSV as SQLite; any other database type leaves it
                            // unrefreshed.
                            switch (this.dbProperties.Type)
                            {
                                case DataBaseProperties.DataBaseType.MS_SQL:
                                    dbCreate.RefreshCurrentView(this.ExportKonfig.Channels, E_DatabaseType.MS_Server, this.dbProperties.DBServerVersion);
                                    break;
                                case DataBaseProperties.DataBaseType.CSV:
                                    dbCreate.RefreshCurrentView(this.ExportKonfig.Channels, E_DatabaseType.SQLite);
                                    break;
                            }
                        }
                        else
                        {
                            var svdProp = this.SelectedOpenViewModel as SVDXPropertySelectorVM;
                            if (svdProp != null)
                            {
                                svdProp.RefreshPage();
                            }
                        }
                    }
                }
                this.InformationIcoVisibility = this.SelectedOpenViewModel.HasInformation;
                this.InfoText = this.SelectedOpenViewModel.InformationText;

                if (this.OpenViewModels.Count > 1)
                {
                    this.Goto(this.MenueVM.SelectedPoint, this.duration);
                }

                this.SelectedOpenViewModel.IsCurrentOpen = true;

                // CanNext is computed again after the page has been shown and marked open, so the
                // buttons follow whatever state the page has at that point.
                this.CanNext = this.SelectedOpenViewModel.CanNext && this.SelectedOpenViewModel.IsReady;
            }
            catch
            {
                if (this.MenueVM.SelectedPoint >= this.OpenViewModels.Count)
                {
                    this.MenueVM.SelectedPoint = this.OpenViewModels.Count - 1;
                }
            }
        }

        protected override void SelectedOpenViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.SelectedOpenViewModel_PropertyChanged(sender, e);
        }

        /// <summary>
        /// Keeps the wizard's information text in step with the open page whenever that page
        /// changes its text.
        /// </summary>
        protected override void SelectedOpenViewModel_InformationTextChanged()
        {
            this.InfoText = this.SelectedOpenViewModel.InformationText;
        }

        /// <summary>
        /// Before the base removal, an SVDX property page is unsubscribed from the image event and
        /// any disposable page is disposed. The lookup uses the menu's data list, so a position
        /// beyond it is passed straight to the base method.
        /// </summary>
        protected override void RemoveUserControl(int position)
        {
            if (this.MenueVM.DataList.Count > position)
            {
                var svd = this.MenueVM.DataList[position] as SVDXPropertySelectorVM;
                if (svd != null)
                {
                    this.SelectedImageMarkerChanged -= svd.OnSelectedImagesChanged;
                }

                var dispo = this.MenueVM.DataList[position] as IDisposable;
                if (dispo != null)
                {
                    dispo.Dispose();
                }
            }

            base.RemoveUserControl(position);
        }
        #endregion

        #region --- Select Page After Method
        /// <summary>
        /// A JPEG export drops the include-all-channels flag, and any format other than SVD or JPEG
        /// drops include-all-images. Format_Properties is reset to the format's defaults only when
        /// the chosen format differs from the configured one, so returning with the same format
        /// keeps edited properties.
        /// </summary>
        private bool GetPageAfterFormatSelector()
        {
            var fS = this.SelectedOpenViewModel as FormatSelectorVM;
            if (fS != null)
            {
                var change = this.ExportKonfig.Format != fS.Format;
                if (fS.Format == ExportFormat.JPEG)
                {
                    this.ExportKonfig.IncludeAllChannels = false;
                }
                else if (fS.Format != ExportFormat.SVD && fS.Format != ExportFormat.JPEG)
                {
                    this.ExportKonfig.IncludeAllImages = false;
                }
                if (change)
                {
                    this.ExportKonfig.Format_Properties = FormatProperties.GetFormatProperties(fS.Format);
                }

                // On the first Next only the format page exists, so the member selector is
                // created. Default lists passed to the constructor take precedence over the
                // include-all flags, one source at a time.
                if (this.OpenViewModels.Count == 1)
                {
                    MemberSelectorVM channelSelector;
                    if (this.useDefaultSelectedChannels && this.useDefaultSelectedImages)
                    {
                        channelSelector = new MemberSelectorVM(this._Project, this.CreateReusableConfiguration, this.ExportKonfig.Channels, this.ExportKonfig.Images);
                    }
                    else if (this.useDefaultSelectedChannels)
                    {
                        channelSelector = new MemberSelectorVM(this._Project, this.CreateReusableConfiguration, this.ExportKonfig.Channels, ExportKonfig.IncludeAllImages);
                    }
                    else if (this.useDefaultSelectedImages)
                    {
                        channelSelector = new MemberSelectorVM(this._Project, this.CreateReusableConfiguration, this.ExportKonfig.IncludeAllChannels, this.ExportKonfig.Images);
                    }
                    else
                    {
                        channelSelector = new MemberSelectorVM(this._Project, this.CreateReusableConfiguration, this.ExportKonfig.IncludeAllChannels, this.ExportKonfig.IncludeAllImages);
                    }
                    
                    this.AddUserControl(channelSelector);
                }
                else if (change)
                {
                    if(this.OpenViewModels.Count >= 2)
                    {
                        var memberselector = this.OpenViewModels[1] as MemberSelectorVM;
                        if (memberselector != null)
                        {
                            memberselector.IncludeAllChannels = this.ExportKonfig.IncludeAllChannels;
                            memberselector.IncludeAllImages = this.ExportKonfig.IncludeAllImages;
                        }
                    }
                    this.RemoveUserControlRange(this.FixedPageCount, this.OpenViewModels.Count - FixedPageCount);
                }
                // The member selector is always at index 1 here, because the branch above either
                // created it or found more than one page.
                var memberSelector = this.OpenViewModels[1] as MemberSelectorVM;
                if (memberSelector != null)
                {
                    memberSelector.UsedFormat = this.ExportKonfig.Format;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// A ready selector re-enables the menu and copies its include-all flags; an unready one
        /// greys out every page from index 2 on. The channel and image lists are then compared by
        /// set membership with the configuration.
        /// </summary>
        private bool GetPageAfterChannelSelector()
        {
            var cS = this.SelectedOpenViewModel as MemberSelectorVM;
            if (cS != null)
            {
                if (cS.IsReady)
                {
                    this.MenueVM.EnableAll();
                    this.ExportKonfig.IncludeAllChannels = cS.IncludeAllChannels;
                    this.ExportKonfig.IncludeAllImages = cS.IncludeAllImages;
                }
                else if (OpenViewModels.Count > 2)
                {
                    this.MenueVM.DisableRange(2, this.OpenViewModels.Count - 2);
                }
                #region --- Channels

                // For example, configured {A, B} and selected {B, C} give added {C} and removed
                // {A}; the list becomes {B, C} and the event is raised. A pure reordering such as
                // {B, A} yields no difference, so the configured order is kept and no event fires.
                var channels = this.ExportKonfig.Channels.ToArray();
                var selectedChannels = cS.SelectedChannels.ToArray();

                var added = new List<Channel>();
                var removed = new List<Channel>();

                foreach (var channel in selectedChannels)
                {
                    if (!channels.Contains(channel))
                    {
                        added.Add(channel);
                    }
                }
                foreach (var channel in channels)
                {
                    if (!selectedChannels.Contains(channel))
                    {
                        removed.Add(channel);
                    }
                }
                if (added.Count != 0 || removed.Count != 0)
                {
                    this.ExportKonfig.Channels.Clear();
                    this.ExportKonfig.Channels.AddRange(selectedChannels);
                    this.OnSelectedChannelsChanged(added.ToArray(), removed.ToArray(), selectedChannels);
                }
                #endregion
                #region --- Images
                var images = this.ExportKonfig.Images.ToArray();
                var selectedImages = cS.SelectedImages.ToArray();

                var addedImages = new List<ImageMarker>();
                var removedImages = new List<ImageMarker>();

                foreach (var image in selectedImages)
                {
                    if (!images.Contains(image))
                    {
                        addedImages.Add(image);
                    }
                }
                foreach (var image in images)
                {
                    if (!selectedImages.Contains(image))
                    {
                        removedImages.Add(image);
                    }
                }
                if (addedImages.Count != 0 || removedImages.Count != 0)
                {
                    this.ExportKonfig.Images.Clear();
                    this.ExportKonfig.Images.AddRange(selectedImages);
                    this.OnSelectedImagesChanged(addedImages.ToArray(), removedImages.ToArray(), selectedImages);

                    // An SVD export with no images loses its SVDX property page. When images exist
                    // but only an SVD finish page is present, that finish page is removed and the
                    // format pages are rebuilt, which adds the SVDX page in front of a new finish.
                    if (this.ExportKonfig.Images.Count == 0)
                    {
                        if (this.ExportKonfig.Format == ExportFormat.SVD)
                        {
                            var export = this.OpenViewModels.OfType<SVDXPropertySelectorVM>().FirstOrDefault();
                            if (export != null)
                            {
                                this.RemoveUserControlRange(this.OpenViewModels.IndexOf(export), 1);
                            }
                        }
                    }
                    else
                    {
                        var export = this.OpenViewModels.OfType<SVDFinishVM>().FirstOrDefault();
                        var imagesSelector = this.OpenViewModels.OfType<SVDXPropertySelectorVM>().FirstOrDefault();
                        if (export != null && imagesSelector == null)
                        {
                            RemoveUserControlRange(this.OpenViewModels.IndexOf(export), 1);
                            this.AddFormatUserControl(exportKonfig.Format);
                        }
                    }
                }
                #endregion

                // A reusable configuration goes straight to the format pages. Otherwise a time
                // selector is added as the third page once, and only if at least one channel or
                // image is selected. It is subscribed to both selection events so it follows later
                // changes.
                if (this.CreateReusableConfiguration)
                {
                    this.AddFormatUserControl(this.ExportKonfig.Format);
                }
                else
                {
                    if (this.OpenViewModels.Count == 2)
                    {
                        if (selectedChannels.Length != 0 || selectedImages.Length != 0)
                        {
                            var timeSelector = new TimeSelectorVM(this._Project, selectedChannels, selectedImages);
                            this.SelectedChannelsChanged += timeSelector.OnSelectedChannelsChanged;
                            this.SelectedImageMarkerChanged += timeSelector.OnSelectedImagesChanged;
                            this.AddUserControl(timeSelector);
                            added.Clear();
                        }
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Copies the chosen time window into the configuration, then appends the format pages if
        /// none exists yet.
        /// </summary>
        private bool GetPageAfterTimeSelector()
        {
            var tS = this.SelectedOpenViewModel as TimeSelectorVM;
            if (tS != null)
            {
                this.ExportKonfig.ExportStartTime = tS.ExportStartTime;
                this.ExportKonfig.ExportEndTime = tS.ExportEndTime;
                this.AddFormatUserControl(this.ExportKonfig.Format);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Serves the TDMS, DAT and SVD property pages, keeping the edited properties in the
        /// per-format field so that they are saved. Any other format returns false without adding
        /// pages. The finish page is appended only when the property page is last and ready; in the
        /// time-selector layout that means 4 pages, so the finish lands at index 4.
        /// </summary>
        private bool GetPageAfterPropertySelector()
        {
            var PS = this.SelectedOpenViewModel as FormatPropertySelectorVM;
            if (PS != null)
            {
                this.ExportKonfig.Format_Properties = PS.Properties;
                switch (this.ExportKonfig.Format)
                {
                    case ExportFormat.TDMS:
                        this.tdmsProperties = (TDMSProperties)this.ExportKonfig.Format_Properties;
                        break;
                    case ExportFormat.DAT:
                        this.datProperties = (DATProperties)this.ExportKonfig.Format_Properties;
                        break;
                    case ExportFormat.SVD:
                        this.svdProperties = (SVDProperties)this.ExportKonfig.Format_Properties;
                        break;
                    default:
                        return false;
                }

                if (this.OpenViewModels.Count == TDMSDATFinishIndex && PS.IsReady)
                {
                    this.AddFinishUC();
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Stores the CSV options as the current properties and appends the CSV property page,
        /// which AddCSVFormatUserControl adds only when the options page is last.
        /// </summary>
        private bool GetPageAfterCSVOptionsSelector()
        {
            var PS = this.SelectedOpenViewModel as CSVOptionsSelectorVM;
            if (PS != null)
            {
                this.csvProperties = PS.Properties;
                this.ExportKonfig.Format_Properties = this.csvProperties;
                this.AddCSVFormatUserControl();
                return true;
            }
            return false;
        }

        /// <summary>
        /// The header position is always the property position plus one, 5 and 4 or 4 and 3. With a
        /// custom header, the header page is appended if the property page is last, or inserted in
        /// front of a finish page already at that position. Without one, a finish page is appended,
        /// and any header page is first removed so that the finish can take its place.
        /// </summary>
        private bool GetPageAfterCSVPropertySelector()
        {
            var PS = this.SelectedOpenViewModel as CSVPropertySelectorVM;
            if (PS != null)
            {
                this.ExportKonfig.Format_Properties = PS.Properties;
                this.csvProperties = (CSVProperties)PS.Properties;
                if (this.CustomCSVHeader)
                {
                    if (this.OpenViewModels.Count == CustomCSVHeaderIndex)
                    {
                        var chVM = new CustomHeaderVM(csvProperties.HeaderKonfiguration, ExportFormat.CSV)
                        {
                            Text = Properties.Resource.MainExportWizardVM_GetPageAfterCSVPropertySelector_Custom_CSV_Header
                        };
                        this.AddUserControl(chVM);
                    }
                    else
                    {
                        if (this.OpenViewModels[CustomCSVHeaderIndex] is FinishVM)
                        {
                            var chVM = new CustomHeaderVM(csvProperties.HeaderKonfiguration, ExportFormat.CSV)
                            {
                                Text = Properties.Resource.MainExportWizardVM_GetPageAfterCSVPropertySelector_Custom_CSV_Header
                            };
                            this.InsertUserControl(chVM, CustomCSVHeaderIndex);
                        }
                    }
                }
                else
                {
                    if (this.OpenViewModels.Count == CSVPropertyIndex + 1)
                    {
                        this.AddFinishUC();
                    }
                    else
                    {
                        if (this.OpenViewModels[CustomCSVHeaderIndex] is CustomHeaderVM)
                        {
                            this.RemoveUserControl(CustomCSVHeaderIndex);
                            if (this.OpenViewModels.Count == CSVPropertyIndex + 1)
                            {
                                this.AddFinishUC();
                            }
                        }
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// For CSV, the edited header is written into csvProperties, which becomes the current
        /// properties. For BIN, two separate BINProperties objects are built that keep the other
        /// settings and take the new header. In both cases a finish page is added only when the
        /// header page is last.
        /// </summary>
        private bool GetPageAfterCSVHeaderSelector()
        {
            CustomHeaderVM cHVM = this.SelectedOpenViewModel as CustomHeaderVM;
            if (cHVM != null && this.ExportKonfig.Format == ExportFormat.CSV)
            {
                this.csvProperties.HeaderKonfiguration = cHVM.Header;
                this.ExportKonfig.Format_Properties = this.csvProperties;
                if (this.OpenViewModels.Count == CustomCSVHeaderIndex + 1)
                {
                    this.AddFinishUC();
                }
                return true;
            }
            else if (this.SelectedOpenViewModel is CustomHeaderVM && this.ExportKonfig.Format == ExportFormat.BIN)
            {
                var bP = ((BINProperties)this.ExportKonfig.Format_Properties);
                this.ExportKonfig.Format_Properties = new BINProperties(bP.ExcludeHeader, ((CustomHeaderVM)this.SelectedOpenViewModel).Header, bP.ScaleValues
                    , bP.ExcludeTimeLines);
                this.binProperties = new BINProperties(bP.ExcludeHeader, ((CustomHeaderVM)this.SelectedOpenViewModel).Header, bP.ScaleValues, bP.ExcludeTimeLines);
                if (this.OpenViewModels.Count == CustomBINHeaderIndex + 1)
                {
                    this.AddFinishUC();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same add, insert or remove rules as the CSV property page, using the BIN indices:
        /// property page at 3 and header at 4, or 2 and 3 in a reusable configuration.
        /// </summary>
        private bool GetPageAfterBINPropertySelector()
        {
            var PS = this.SelectedOpenViewModel as BINPropertySelectorVM;
            if (PS != null)
            {
                this.ExportKonfig.Format_Properties = PS.Properties;
                this.binProperties = (BINProperties)PS.Properties;
                if (this.CustomBINHeader)
                {
                    if (this.OpenViewModels.Count == CustomBINHeaderIndex)
                    {
                        var cHVM = new CustomHeaderVM(binProperties.Header, ExportFormat.BIN)
                        {
                            Text = Properties.Resource.MainExportWizardVM_GetPageAfterBINPropertySelector_Custom_BIN_Header
                        };
                        this.AddUserControl(cHVM);
                    }
                    else
                    {
                        if (this.OpenViewModels[CustomBINHeaderIndex] is FinishVM)
                        {
                            var chVM = new CustomHeaderVM(binProperties.Header, ExportFormat.BIN)
                            {
                                Text = Properties.Resource.MainExportWizardVM_GetPageAfterBINPropertySelector_Custom_BIN_Header
                            };
                            this.InsertUserControl(chVM, CustomBINHeaderIndex);
                        }
                    }
                }
                else
                {
                    if (this.OpenViewModels.Count == BINPropertyIndex + 1)
                    {
                        this.AddFinishUC();
                    }
                    else
                    {
                        if (this.OpenViewModels[CustomBINHeaderIndex] is CustomHeaderVM)
                        {
                            this.RemoveUserControl(CustomBINHeaderIndex);
                            if (this.OpenViewModels.Count == BINPropertyIndex + 1)
                            {
                                this.AddFinishUC();
                            }
                        }
                    }
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Copies the finish page's full path into the configuration when the user moves past it.
        /// </summary>
        private bool GetPageAfterFinish()
        {
            FinishVM tVM = this.SelectedOpenViewModel as FinishVM;
            if (tVM != null)
            {
                this.ExportKonfig.FilePath = tVM.FullPath;
                return true;
            }
            return false;
        }

        /// <summary>
        /// The database properties become the current format properties. When ready, the table page
        /// at DBSQLTableIndex is chosen by NewTableConfiguration: a create-tables page for MS SQL,
        /// or a page that maps to existing tables. A page of the other kind at that position is
        /// removed first, and the new page is added only when the property page is then last.
        /// </summary>
        private bool GetPageAfterDBPropSelector()
        {
            var dbProp = this.SelectedOpenViewModel as DBPropertySelectorVM;
            if (dbProp != null)
            {
                this.ExportKonfig.Format_Properties = dbProp.DBProperties;
                this.dbProperties = dbProp.DBProperties;
                if (dbProp.IsReady)
                {
                    if (dbProp.NewTableConfiguration)
                    {
                        if (this.OpenViewModels.Count > this.DBSQLTableIndex && this.OpenViewModels[this.DBSQLTableIndex] is DBMapToExisitingTablesVM)
                        {
                            this.RemoveUserControlRange(this.DBSQLTableIndex);
                        }
                        if (this.OpenViewModels.Count == this.DBSQLTableIndex)
                        {
                            this.AddUserControl(new DBCreateNewTablesVM(this._Project, this.ExportKonfig.Channels, E_DatabaseType.MS_Server, this.dbProperties.DBServerVersion));
                        }
                    }
                    else
                    {
                        if (this.OpenViewModels.Count > this.DBSQLTableIndex && this.OpenViewModels[this.DBSQLTableIndex] is DBCreateNewTablesVM)
                        {
                            this.RemoveUserControlRange(this.DBSQLTableIndex);
                        }
                        if (this.OpenViewModels.Count == this.DBSQLTableIndex)
                        {
                            this.AddUserControl(new DBMapToExisitingTablesVM(this._Project, this.ExportKonfig.Channels, this.dbProperties.AmsNetId, this.dbProperties.DataBaseID, this.dbProperties.Tables));
                        }
                    }
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// The table definitions go to both dbProperties and the configuration's properties. A
        /// finish page matching the database type is appended only when this page is last, so
        /// revisiting it does not add a second finish.
        /// </summary>
        private bool GetPageAfterDBCreateNewTable()
        {
            DBCreateNewTablesVM dbCreateTable = this.SelectedOpenViewModel as DBCreateNewTablesVM;

            if (dbCreateTable != null)
            {
                 int pagepos = this.OpenViewModels.IndexOf(this.SelectedOpenViewModel);

                this.dbProperties.Tables = dbCreateTable.Tables;
                
                DataBaseProperties dbProps = this.ExportKonfig.Format_Properties as DataBaseProperties;
                if (dbProps != null)
                {
                    dbProps.Tables = dbCreateTable.Tables;
                }

                if (this.OpenViewModels.Count == pagepos + 1)
                {
                    switch (this.dbProperties.Type)
                    {
                        case DataBaseProperties.DataBaseType.CSV:

                            this.AddUserControl(new DBCSVFinishVM(this.ExportKonfig, this.CreateReusableConfiguration, this.NeedFilePath));
                            break;
                        case DataBaseProperties.DataBaseType.MS_SQL:

                            this.AddUserControl(new DBSQLFinishVM(this.ExportKonfig, this.CreateReusableConfiguration, this.NeedFilePath));
                            break;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// When ready, the mapped tables are stored, an SQL finish page is appended if the map page
        /// is last, and the menu is re-enabled. When not ready, everything from the finish position
        /// on is greyed out, with int.MaxValue as the count so that the range reaches past the last
        /// page.
        /// </summary>
        private bool GetPageAfterDBMapTable()
        {
            DBMapToExisitingTablesVM dbMapTable = this.SelectedOpenViewModel as DBMapToExisitingTablesVM;
            if (dbMapTable != null)
            {
                if (this.SelectedOpenViewModel.IsReady)
                {
                    this.dbProperties.Tables = dbMapTable.Tables;

                    DataBaseProperties dbProps = this.ExportKonfig.Format_Properties as DataBaseProperties;
                    if (dbProps != null)
                    {
                        dbProps.Tables = dbMapTable.Tables;
                    }
                    if (this.OpenViewModels.Count == this.DBSQLFinishIndex)
                    {
                        this.AddUserControl(new DBSQLFinishVM(this.ExportKonfig, this.CreateReusableConfiguration, this.NeedFilePath));
                    }
                    this.MenueVM.EnableAll();
                }
                else
                {
                    if (this.OpenViewModels.Count > this.DBSQLFinishIndex)
                    {
                        this.MenueVM.DisableRange(this.DBSQLFinishIndex, int.MaxValue);
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// CSV chooses a create-tables page for SQLite directly at DBPropertyIndex. SQL chooses a
        /// property page there, which is subscribed so that later edits drop the finish page. A
        /// page of the wrong kind is removed together with what follows it. If neither type is
        /// selected, true is returned and the pages stay as they are.
        /// </summary>
        private bool GetPageAfterDBSelectType()
        {
            DBSelectTypeVM typeSelector = this.SelectedOpenViewModel as DBSelectTypeVM;
            if (typeSelector != null)
            {
                if (typeSelector.CSVSelected)
                {
                    this.dbProperties.Type = DataBaseProperties.DataBaseType.CSV;
                    DataBaseProperties dbProps = this.ExportKonfig.Format_Properties as DataBaseProperties;
                    if (dbProps != null)
                    {
                        dbProps.Type = DataBaseProperties.DataBaseType.CSV;
                    }
                    if (this.OpenViewModels.Count > this.DBPropertyIndex && !(this.OpenViewModels[this.DBPropertyIndex] is DBCreateNewTablesVM))
                    {
                        this.RemoveUserControlRange(this.DBPropertyIndex);
                    }
                    if (this.OpenViewModels.Count == this.DBPropertyIndex)
                    {
                        this.AddUserControl(new DBCreateNewTablesVM(this._Project, this.ExportKonfig.Channels, E_DatabaseType.SQLite));
                    }
                    return true;
                }
                else if (typeSelector.SQLSelected)
                {
                    this.dbProperties.Type = DataBaseProperties.DataBaseType.MS_SQL;
                    DataBaseProperties dbProps = this.ExportKonfig.Format_Properties as DataBaseProperties;
                    if (dbProps != null)
                    {
                        dbProps.Type = DataBaseProperties.DataBaseType.MS_SQL;
                    }
                    if (this.OpenViewModels.Count > this.DBPropertyIndex && !(this.OpenViewModels[this.DBPropertyIndex] is DBPropertySelectorVM))
                    {
                        this.RemoveUserControlRange(this.DBPropertyIndex, this.OpenViewModels.Count - this.DBPropertyIndex);
                    }
                    if (this.OpenViewModels.Count == this.DBPropertyIndex)
                    {
                        var dbPropVM = new DBPropertySelectorVM(this.dbProperties);
                        dbPropVM.PropertyChanged += this.DbPropVM_PropertyChanged;
                        this.AddUserControl(dbPropVM);
                    }
                    return true;
                }
            }
            return true;
        }

        /// <summary>
        /// When the SQL property page reports HasChanges and a finish page exists, pages from the
        /// finish position are removed, so the user must pass the table page again to rebuild it.
        /// </summary>
        private void DbPropVM_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
           if(e.PropertyName == nameof(DBPropertySelectorVM.HasChanges) && sender is DBPropertySelectorVM  && OpenViewModels.Count> DBSQLFinishIndex)
            {
                RemoveUserControlRange(DBSQLFinishIndex);
            }
        }

        /// <summary>
        /// Copies the overwrite choice and the target folder into both dbProperties and the
        /// configuration's properties, because they may be separate objects.
        /// </summary>
        private bool GetPageAfterDBCSVFinish()
        {
            var open = this.SelectedOpenViewModel as DBCSVFinishVM;
            if (open != null)
            {
                DataBaseProperties dbProps = this.ExportKonfig.Format_Properties as DataBaseProperties;
                if (dbProps != null)
                {
                    dbProps.OverwriteTables = open.OverwriteFiles;
                    dbProps.Folder = open.Folder;
                }
                this.dbProperties.OverwriteTables = open.OverwriteFiles;
                this.dbProperties.Folder = open.Folder;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only the overwrite choice applies to the SQL finish page; it is stored in both property
        /// objects.
        /// </summary>
        private bool GetPageAfterDBSQLFinish()
        {
            var open = this.SelectedOpenViewModel as DBSQLFinishVM;
            if (open != null)
            {
                DataBaseProperties dbProps = this.ExportKonfig.Format_Properties as DataBaseProperties;
                if (dbProps != null)
                {
                    dbProps.OverwriteTables = open.OverwriteTables;
                }
                this.dbProperties.OverwriteTables = open.OverwriteTables;
                return true;
            }
            return false;
        }
        #endregion

        #region --- Help
        /// <summary>
        /// Adds the CSV property page only when the options page is last. The header handler is
        /// called once by hand, before the page is added and subscribed, so that CustomCSVHeader
        /// starts out matching the stored header. At that moment the header position does not exist
        /// yet, so the menu is left unchanged.
        /// </summary>
        private void AddCSVFormatUserControl()
        {
            if (this.OpenViewModels.Count == CSVPropertyIndex)
            {
                var fVM = new CSVPropertySelectorVM(this.csvProperties, this.IsCustom(this.csvProperties.HeaderKonfiguration), this.IncludeArrayChannel());
                this.CSVPropertySelector_HeaderChanged(this, this.IsCustom(this.csvProperties.HeaderKonfiguration) ? HeaderKonfig.Custom : HeaderKonfig.None);
                fVM.HeaderChanged += this.CSVPropertySelector_HeaderChanged;
                this.AddUserControl(fVM);
            }
        }

        private bool IsCustom(HeaderKonfig config)
        {
            return ExportEnumHelper.IsCustom(config);
        }

        private bool IncludeArrayChannel()
        {
            return IncludeArrayChannel(this.ExportKonfig);
        }

        /// <summary>
        /// True whenever all channels are included, whatever the channel list holds; otherwise the
        /// list itself is checked for array channels.
        /// </summary>
        internal static bool IncludeArrayChannel(ExportConfiguration ExportKonfig)
        {
            return ExportKonfig.IncludeAllChannels || ExportKonfig.Channels.ContainsArrayChannel();
        }

        private bool IncludeDifferentSampletimes()
        {
            return IncludeDifferentSampletimes(this.ExportKonfig);
        }

        /// <summary>
        /// Same rule as IncludeArrayChannel, applied to differing sample times; it decides whether
        /// the CSV options page shows interpolation.
        /// </summary>
        internal static bool IncludeDifferentSampletimes(ExportConfiguration ExportKonfig)
        {
            return ExportKonfig.IncludeAllChannels || ExportKonfig.Channels.ContainsDifferentSampletimes();
        }

        /// <summary>
        /// Each format page is added only when no page of its type is open, so pressing Next again
        /// does not duplicate it. SVD is handled separately, JPEG has no option page and goes
        /// straight to a finish page, and a format without a case adds nothing.
        /// </summary>
        private void AddFormatUserControl(ExportFormat Format)
        {
            switch (Format)
            {
                case ExportFormat.CSV:
                    if (this.OpenViewModels.OfType<CSVOptionsSelectorVM>().Any())
                    {
                        break;
                    }
                    var optionsVM = new CSVOptionsSelectorVM(this.csvProperties, this._Project, this.IncludeDifferentSampletimes());
                    this.AddUserControl(optionsVM);
                    break;
                case ExportFormat.TDMS:
                    if (this.OpenViewModels.OfType<TDMSPropertySelectorVM>().Any())
                    {
                        break;
                    }
                    this.AddUserControl(new TDMSPropertySelectorVM(this.tdmsProperties));
                    break;
                case ExportFormat.DAT:
                    if (this.OpenViewModels.OfType<DATPropertySelectorVM>().Any())
                    {
                        break;
                    }
                    this.AddUserControl(new DATPropertySelectorVM(this.datProperties));
                    break;
                case ExportFormat.BIN:
                    if (this.OpenViewModels.OfType<BINPropertySelectorVM>().Any())
                    {
                        break;
                    }
                    // The BIN page receives true for a custom header, while the handler receives
                    // true for the standard header, so CustomBINHeader is the inverse. It is
                    // seeded before subscribing, like the CSV header.
                    var bPsVM = new BINPropertySelectorVM(this.binProperties, this.binProperties.Header != HeaderKonfig.StandardBIN);
                    this.BINPropertySelector_StandardHeaderChanged(this, this.binProperties.Header == HeaderKonfig.StandardBIN);
                    bPsVM.StandardHeaderChanged += this.BINPropertySelector_StandardHeaderChanged;
                    this.AddUserControl(bPsVM);
                    break;
                case ExportFormat.SVD:
                    this.AddFormatUserControl_SVD();
                    break;
                case ExportFormat.DataBaseServer:
                    if (this.OpenViewModels.OfType<DBSelectTypeVM>().Any())
                    {
                        break;
                    }
                    this.AddUserControl(new DBSelectTypeVM(this._Project));
                    break;
                case ExportFormat.JPEG:
                    if (!this.OpenViewModels.OfType<FinishVM>().Any())
                    {
                        this.AddFinishUC();
                    }
                    break;
            }
        }

        /// <summary>
        /// With images included, the SVDX property page is required: an existing finish page is
        /// removed and the property page is appended and subscribed to image changes. Without
        /// images, the property page is removed and a finish page is appended if none is open.
        /// </summary>
        private void AddFormatUserControl_SVD()
        {
            var export = this.OpenViewModels.OfType<SVDXPropertySelectorVM>().FirstOrDefault();
            if (this.ExportKonfig.IncludeAllImages || ExportKonfig.Images.Count > 0)
            {
                if (export != null)
                {
                    return;
                }
                var finish = this.OpenViewModels.OfType<FinishVM>().FirstOrDefault();
                if (finish != null)
                {
                    this.RemoveUserControl(this.OpenViewModels.IndexOf(finish));
                }

                var psVM = new SVDXPropertySelectorVM(this._Project, this.ExportKonfig, this.svdProperties);
                this.SelectedImageMarkerChanged += psVM.OnSelectedImagesChanged;
                this.AddUserControl(psVM);
            }
            else
            {
                if (export != null)
                {
                    this.RemoveUserControl(this.OpenViewModels.IndexOf(export));
                }
                if (!this.OpenViewModels.OfType<FinishVM>().Any())
                {
                    this.AddFinishUC();
                }
            }
        }

        /// <summary>
        /// Appends the finish page for the configured format, passing the reusable and file-path
        /// flags on. Database formats add their finish pages elsewhere, so they have no case here.
        /// </summary>
        private void AddFinishUC()
        {
            switch (this.ExportKonfig.Format)
            {
                case ExportFormat.CSV:
                    this.AddUserControl(new CSVFinishVM(this.ExportKonfig, this.CreateReusableConfiguration, this.NeedFilePath));
                    break;
                case ExportFormat.TDMS:
                    this.AddUserControl(new TDMSFinishVM(this.ExportKonfig, this.CreateReusableConfiguration, this.NeedFilePath));
                    break;
                case ExportFormat.DAT:
                    this.AddUserControl(new DATFinishVM(this.ExportKonfig, this.CreateReusableConfiguration, this.NeedFilePath));
                    break;
                case ExportFormat.BIN:
                    this.AddUserControl(new BINFinishVM(this.ExportKonfig, this.CreateReusableConfiguration, this.NeedFilePath));
                    break;
                case ExportFormat.SVD:
                    this.AddUserControl(new SVDFinishVM(this.ExportKonfig, this.CreateReusableConfiguration, this.NeedFilePath));
                    break;
                case ExportFormat.JPEG:
                    this.AddUserControl(new JPEGFinish(this.ExportKonfig, this.CreateReusableConfiguration, this.NeedFilePath));
                    break;
            }
        }

        /// <summary>
        /// The event arguments are ordered contained, added, removed. Open CSV pages are then
        /// updated, because a new channel set can change whether the array separator and the
        /// interpolation options apply.
        /// </summary>
        private void OnSelectedChannelsChanged(Channel[] added, Channel[] removed, Channel[] contained)
        {
            this.SelectedChannelsChanged?.Invoke(this, new EventList<Channel>.TCollection_Changed_EventArgs<Channel>(contained, added, removed));

            foreach (UserControlViewModelBase item in this.OpenViewModels)
            {
                var cSelector = item as CSVPropertySelectorVM;
                var oVM = item as CSVOptionsSelectorVM;
                if (cSelector != null)
                {
                    cSelector.ShowArraySeparator = this.IncludeArrayChannel();
                }
                else if (oVM != null)
                {
                    oVM.ShowInterpolation = this.IncludeDifferentSampletimes();
                }
            }
        }

        /// <summary>
        /// Forwards the image difference to subscribers in the same argument order as the channel
        /// event.
        /// </summary>
        private void OnSelectedImagesChanged(ImageMarker[] added, ImageMarker[] removed, ImageMarker[] contained)
        {
            this.SelectedImageMarkerChanged?.Invoke(this, new EventList<ImageMarker>.TCollection_Changed_EventArgs<ImageMarker>(contained, added, removed));
        }

        /// <summary>
        /// Only the Custom header setting turns on the CSV custom header page; every other header
        /// value turns it off.
        /// </summary>
        private void CSVPropertySelector_HeaderChanged(object sender, HeaderKonfig e)
        {
            this.CustomCSVHeader = e == HeaderKonfig.Custom;
        }

        /// <summary>
        /// The event reports whether the standard BIN header is used, so the custom flag is its
        /// negation.
        /// </summary>
        private void BINPropertySelector_StandardHeaderChanged(object sender, bool e)
        {
            this.CustomBINHeader = !e;
        }
        #endregion
    }
}
