#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
#if (!SCOPE1)
using System.Timers;
#endif
using System.Xml.Serialization;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.Converter;
using TwinCAT.Measurement.Scope.API.Export;
using TwinCAT.Measurement.Scope.API.Helper;
using TwinCAT.Measurement.Scope.API.Images;
using TwinCAT.Measurement.Scope.API.Model.Reporting;
using TwinCAT.Measurement.Scope.API.Properties;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.ScopeClient;
using TriggerEventActionConverter = TwinCAT.Measurement.Scope.API.Converter.TriggerEventActionConverter;
using MessageEventArgs = TwinCAT.Measurement.ProjectBase.MessageEventArgs;

#endregion

namespace TwinCAT.Measurement.Scope.API.Model
{
    public partial class TriggerGroup : ScopeMemberContainerBase
    {
        #region Member variables
        
        private object LockTriggerReleaseInfos;
        private List<TriggerReleaseInfo> triggerReleaseInfos;
        internal bool WriteTriggerReleaseInfos = true;
        private bool removableIsStateAffected = true;

        #endregion Member variables

        #region Constructors
        public TriggerGroup()
        {
			LockTriggerReleaseInfos = new object();
			triggerReleaseInfos = new List<TriggerReleaseInfo>();
            DisplayColor = SystemColors.Highlight;
            _category = TriggerCategory.None;
            _categoryContentValue = "";
            _UsePostTrigger = true;
            _UsePreTrigger = true;
            _ClearChart = false;
            _enabled = true;
            _isReleased = false;
            _posttriggerTime = 0;
            _pretriggerTime = 0;
            _releaseInfoCapacity = 20;
            _restartRecord = false;
            _subSaveLength = 600000000;
            _subSavePath = "";
            _triggerAction = TriggerEventAction.NONE;
            _triggerPrePercent = 0;
            _autoDelete = new AutoDelete();
            _autoDelete.AddPreviousFiles += _autoDelete_AddPreviousFiles;
            _visible = true;
            _visibleReleaseInfoCapacity = -1;
            base.Suffix = ".svtg";
            Name = Resource.TriggerGroup_TriggerGroup_Triggergroup;
            ProjectStateChanged += TriggerGroup_ProjectStateChanged;
            HelpString = "ScopeView_Trigger";
            ExportPath = Path.Combine(ScopeProjectBase.ScopeProjectFolderReplace, Name + " Export");
            _ExportTimeMode = TriggerExportTimeModes.SinceLastTrigger;
            _ReportingTimeMode = TriggerExportTimeModes.TimeRange;
            _ReportingTimeRange = 100000000;
            _SeparateDirectoryPerExport = true;
            _ExportFileNameMask = "Export {I}_{yyyyMMdd_HH'h'_mm'm'_ss's'}";
            _SubSaveNameMask = "{ScopeProject}({I:4})_{yyyyMMdd_HH'h'mm'm'ss's'}";
            _SubSaveOnlyConnectedCharts = true;
            _KeepPeviousExports = false;
            ConnectedCharts = new ObservableValidateCollection<Chart>();
            DisconnectedChartGuids = new ObservableValidateCollection<Guid>();
            var config = new ExportConfiguration();
            config.IncludeAllChannels = true;
            config.IncludeAllImages = true;
            ExportConfigurationString = config.WriteXMLString();
            ReportingTripletValue = new ScopeObservableCollection<ReportingConfigTriplet>();
            
        }

        public TriggerGroup(TriggerGroup org) : base(org)
        {        
        }

        #endregion Constructors

        #region Public Members

        #region Client Trigger Group
        
        /// <summary>client trigger group object inside TwinCAT System</summary>
        internal IClientTriggerGroup ClientTriggerGroup
        {
            get
            {
                return _clientTriggerGroup;
            }
            set
            {
                if (_clientTriggerGroup != value)
                {
                    if (_clientTriggerGroup != null)
                        OnBeforeClientTriggerGroupChanged();
                    _clientTriggerGroup = value;
                    OnClientTriggerGroupChanged();
                }
            }
        }

        /// <summary>delegate to call before settings ClientTriggerGroup (unsubscribe events)</summary>
        void OnBeforeClientTriggerGroupChanged()
        {
            ClientTriggerGroup.TriggerReleasedEvent -= ClientTriggerGroup_TriggerReleasedEvent;
            ClientTriggerGroup.CollectConnectedDisplayGroups -=
                ClientTriggerGroup_CollectConnectedDisplayGroups;
        }

        /// <summary>delegate to call after settings ClientTriggerGroup (subscribe events)</summary>
        void OnClientTriggerGroupChanged()
        {
            if (ClientTriggerGroup != null)
            {
                ClientTriggerGroup.TriggerReleasedEvent += ClientTriggerGroup_TriggerReleasedEvent;
                ClientTriggerGroup.CollectConnectedDisplayGroups +=
                    ClientTriggerGroup_CollectConnectedDisplayGroups;
            }
        }
        #endregion Client Trigger Group

        #region Member categories

        #region Enum Trigger -  Category

        [Browsable(false), ReadOnly(true), VisibleAttribute(false), XmlIgnore()]
        public string AbsoluteSinglePicturePath
        {
            get
            {
	            if (Path.IsPathRooted(CategoryContentValue) && !string.IsNullOrWhiteSpace(FolderPath))
				{
					return CategoryContentValue;
				}
	            if (!string.IsNullOrEmpty(FolderPath))
	            {
		            return GetAbsolutePath(FolderPath, CategoryContentValue);
	            }
	            return string.Empty;
            }
            set
            {
                if (value == null || string.IsNullOrWhiteSpace(value))
                {
                    CategoryContentValue = String.Empty;
                    return;
                }
				if (String.IsNullOrWhiteSpace(FolderPath))
				{
				    CategoryContentValue = value;
				}				
                else if (!UseServerFileSystem && Category == TriggerCategory.CustomPicture)
                {
                    CategoryContentValue = GetRelativePath(FolderPath, value);
                }
                else
                {
                    CategoryContentValue = value;
                }
            }
        }

        [Browsable(false), ReadOnly(true), VisibleAttribute(false), XmlIgnore()]
        public string ImageDirPath
        {
            get
            {
                if (!String.IsNullOrEmpty(FolderPath))
                    return Path.Combine(FolderPath, ImagesDirectoryName);
                else
                    return string.Empty;
            }
        }

        private bool MissingImageReported;

        #endregion Enum Trigger -  Category

        #region UI specific
        /// <summary>control member
        /// </summary>
        internal string ProjectName
        {
            get;
            set;
        }
        protected override bool ChangeAcquisitionContent
        {
            get { return false; }
        }
        #endregion UI specific

        #region Namespace -  Trigger Group

        public event EventHandler<TriggerReleaseInfo> TriggerReleasedEvent;

        public event EventHandler<long> StoreSubSave;

        public event EventHandler<ValidatingEventArgs> AutoDeleteFileLoss;

        public event EventHandler<TriggerReleaseInfo> TriggerReleaseInfoSelected;

        public event EventHandler<ExportConfiguration> ExportData;

        internal event EventHandler DehighlightAllTriggerInfos;

        internal event EventHandler<ProjectChartsArgs> GetChartsInProject;

        internal event EventHandler<ResolvePathArgs> ResolveExportPath;

        internal event EventHandler<CheckAcquisitionExistenceArgs> CheckAcquisitionExistence;

        int ReleaseCounter;
        internal int SubSaveCounter;
        private IClientTriggerGroup _clientTriggerGroup;

        void RaiseTimeTriggerWarning()
        {
            RaiseMessage(Resource.TriggerGroup_TimeTrigger_StartRecord_Error + ".", MessageEventArgs.MessageType.Warning);
        }

        [RefreshProperties(RefreshProperties.All), ResourceCategory("Trigger Group", null), 
        Browsable(true), ReadOnly(false), ResourceDisplayName("TriggerGroup.DisplayColor", null), 
        Description(""), 
        Visible(true)]
        public override Color DisplayColor
        {
            get { return base.DisplayColor; }
            set { base.DisplayColor = value; }
        }
        #endregion Namespace -  Trigger Group
        #endregion Member categories

        #region Member variables

        #region Namespace -  Misc
        private AutoDelete _autoDelete;
        const string ImagesDirectoryName = "Images";
        internal delegate bool DelIsShaddow();
        internal DelIsShaddow IsShaddow;

        [RefreshProperties(RefreshProperties.All),
        ReadOnly(false), Browsable(true),
        ResourceDisplayName("TriggerGroup.Visible", null), ResourceDescription("TriggerGroup.Visible", null), 
        ResourceCategory("Trigger Group", null)]
        public bool Visible
        {
            get { return _visible; }
            set
            {
                if (_visible != value)
                {
                    var command = new MeasurementCommand(String.Format("{0}.{1} <{2}->{3}>", Title, "Visible", value, _visible), Namespace);

                    if (OnVisibleValidating(value))
                    {
                    	command.PreValue = _visible;
                        command.SetValue = value;
                        command.UndoAction = delegate(object preVal)
                                                 {
                                                     OnBeforeVisibleChanged();
                                                     _visible = (System.Boolean)preVal;
                                                     OnVisibleChanged();
                                                 };

                        command.RedoAction = delegate(object setVal)
                                                 {
                                                     OnBeforeVisibleChanged();
                                                     _visible = (System.Boolean)setVal;
                                                     OnVisibleChanged();
                                                 };

                        OnBeforeVisibleChanged();
                        _visible = value;
                        OnVisibleChanged();

                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }
        private bool _visible;

        protected internal virtual bool OnVisibleValidating(bool value)
        {
            var e = new ValidatingEventArgs(value);
            VisibleValidating?.Invoke(this, e);
            return !e.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> VisibleValidating;

        protected internal virtual void OnBeforeVisibleChanged()
        {
            RaisePropertyChanging("Visible");
        }

        public event EventHandler VisibleChanged;

        protected internal virtual void OnVisibleChanged()
        {
            EventHandler temp = VisibleChanged;
            if (temp != null)
                temp(this, new EventArgs());
            RaisePropertyChanged("Visible", true);
            RefreshIcon(false);
        }

        #endregion Namespace -  TriggerGroup        
        #region Namespace -  Trigger Action

        [RefreshProperties(RefreshProperties.All), ReadOnly(false), Browsable(true),
        ResourceDescription("TriggerGroup.TriggerAction", null), ResourceCategory("Trigger Action", null), ResourceDisplayName("TriggerGroup.TriggerAction", null),
        TypeConverter(typeof(TriggerEventActionConverter))]
        public TriggerEventAction TriggerAction
        {
            get { return _triggerAction; }
            set
            {
                if (_triggerAction != value)
                {
                    var command = new MeasurementCommand(String.Format("{0}.{1} <{2}->{3}>", Title, "TriggerAction", value, _triggerAction), Namespace);

                    if (OnTriggerActionValidating(value))
                    {
                    	command.PreValue = _triggerAction;
                        command.SetValue = value;
                        command.UndoAction = delegate(object preVal)
                                                 {
                                                     OnBeforeTriggerActionChanged();
                                                     _triggerAction = (TwinCAT.Scope2.Communications.TriggerEventAction)preVal;
                                                     OnTriggerActionChanged();
                                                 };

                        command.RedoAction = delegate(object setVal)
                                                 {
                                                     OnBeforeTriggerActionChanged();
                                                     _triggerAction = (TwinCAT.Scope2.Communications.TriggerEventAction)setVal;
                                                     OnTriggerActionChanged();
                                                 };

                        OnBeforeTriggerActionChanged();
                        _triggerAction = value;
                        OnTriggerActionChanged();

                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }
        private TriggerEventAction _triggerAction;

        protected internal virtual bool OnTriggerActionValidating(TriggerEventAction value)
        {
	        if (value == TriggerEventAction.Silent && Any<TimeTriggerSet>())
	        {
		        RaiseTimeTriggerWarning();
				return false;
			}

	        if (!TryDisconnect())
	        {
		        return false;
	        }

			var e = new ValidatingEventArgs(value);
            TriggerActionValidating?.Invoke(this, e);
            return !e.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> TriggerActionValidating;

        public event EventHandler TriggerActionChanging;

        protected internal virtual void OnBeforeTriggerActionChanged()
        {
			EventHandler temp = TriggerActionChanging;
            if (temp != null)
                temp(this, new EventArgs());
            RaisePropertyChanging("TriggerAction");
        }

        public event EventHandler TriggerActionChanged;

        protected internal virtual void OnTriggerActionChanged()
        {
            EventHandler temp = TriggerActionChanged;
            if (temp != null)
                temp(this, new EventArgs());
            RaisePropertyChanged("TriggerAction", true);
            OnPropertyAttributesChanged();
        }

        #endregion Namespace -  Trigger Action

        #region Namespace -  Trigger -  Category

        [RefreshProperties(RefreshProperties.All), ReadOnly(false),
        Visible(true),
        ResourceDescription("TriggerGroup.TriggerCategory", null), ResourceCategory("Trigger Group", null), ResourceDisplayName("TriggerGroup.TriggerCategory", null)]
        public TriggerCategory Category
        {
            get { return _category; }
            set
            {
                if (_category != value)
                {
                    var command = new MeasurementCommand(String.Format("{0}.{1} <{2}->{3}>", Title, "Category", value, _category), Namespace);
                    if (OnCategoryValidating(value))
                    {
                    	command.PreValue = _category;
                        command.SetValue = value;
                        command.UndoAction = delegate(object preVal)
                                                 {
                                                     OnBeforeCategoryChanged();
                                                     _category = (TwinCAT.Scope2.Communications.TriggerCategory)preVal;
                                                     OnCategoryChanged();
                                                 };

                        command.RedoAction = delegate(object setVal)
                                                 {
                                                     OnBeforeCategoryChanged();
                                                     _category = (TwinCAT.Scope2.Communications.TriggerCategory)setVal;
                                                     OnCategoryChanged();
                                                 };

                        OnBeforeCategoryChanged();
                        _category = value;
                        OnCategoryChanged();

                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }
        private TriggerCategory _category;

        /// <summary>delegate to validate Category</summary>
        protected internal virtual bool OnCategoryValidating(TriggerCategory value)
        {
            var e = new ValidatingEventArgs(value);
            CategoryValidating?.Invoke(this, e);
            return !e.Cancel;
        }

        /// <summary>category validating event</summary>
        public event EventHandler<ValidatingEventArgs> CategoryValidating;

        /// <summary>called when Category is about to change</summary>
        protected internal virtual void OnBeforeCategoryChanged()
        {
            RaisePropertyChanging("Category");
        }

        /// <summary>Category changed event</summary>
        public event EventHandler CategoryChanged;

        /// <summary>called after Category changed</summary>
        protected internal virtual void OnCategoryChanged()
        {
            EventHandler temp = CategoryChanged;
	        switch (Category)
            {
                case TriggerCategory.None:
                    CategoryContentValue = string.Empty;
                    break;
                case TriggerCategory.Alert:
                    this.AbsoluteSinglePicturePath = Path.Combine(ScopeProjectBase.ScopeViewFunctionsFolder, ImagesDirectoryName, "%Trigger_Alert.png");
                    this.DisplayColor = Color.IndianRed;
                    if (ImageSize < 16)
                        ImageSize = 16;
                    break;
                case TriggerCategory.Error:
                    this.AbsoluteSinglePicturePath = Path.Combine(ScopeProjectBase.ScopeViewFunctionsFolder, ImagesDirectoryName, "%Trigger_Error.png");
                    this.DisplayColor = Color.Red;
                    if (ImageSize < 16)
                        ImageSize = 16;
                    break;
                case TriggerCategory.Warning:                    
                    this.AbsoluteSinglePicturePath = Path.Combine(ScopeProjectBase.ScopeViewFunctionsFolder, ImagesDirectoryName, "%Trigger_Warning.png");
                    this.DisplayColor = Color.Yellow;                    
                    if (ImageSize < 16)
                        ImageSize = 16;
                    break;
                case TriggerCategory.Info:                    
                    this.AbsoluteSinglePicturePath = Path.Combine(ScopeProjectBase.ScopeViewFunctionsFolder, ImagesDirectoryName, "%Trigger_Information.png");
                    this.DisplayColor = Color.LightBlue;
                    if (ImageSize < 16)
                        ImageSize = 16;
                    break;
                case TriggerCategory.CustomPicture:
                    this.ImageSize = 16;
                    _RefreshContentPath();
                    if (!File.Exists(AbsoluteSinglePicturePath))
                        AbsoluteSinglePicturePath = Path.Combine(ScopeProjectBase.ScopeViewFunctionsFolder, ImagesDirectoryName, "%Trigger_Information.png");
                    break;
                case TriggerCategory.CustomFolder:
                    if (!Directory.Exists(AbsoluteSinglePicturePath))
                    {
                        if (File.Exists(AbsoluteSinglePicturePath))
                            CategoryContentValue = Path.GetDirectoryName(AbsoluteSinglePicturePath);
                        else
                            CategoryContentValue = Path.Combine(ScopeProjectBase.ScopeViewFunctionsFolder, ImagesDirectoryName);
                    }
                    this.ImageSize = 16;
                    break;
                case TriggerCategory.Graph:
                    this.CategoryContentValue = "Trigger";
                    this.ImageSize = 20;
                    break;
                default:
                    DisplayColor = Color.LightBlue;
                    break;
            }
            if (temp != null)
                temp(this, new EventArgs());
            RaisePropertyChanged("Category", true);
            OnPropertyAttributesChanged();
        }

        /// <summary>category content</summary>
        [RefreshProperties(RefreshProperties.All), ReadOnly(false), Browsable(true),
        ResourceDescription("TriggerGroup.TriggerCategoryImage", null), ResourceCategory("Trigger Group", null), ResourceDisplayName("TriggerGroup.TriggerCategoryImage", null), 
        Visible(true),
        TypeConverter(typeof(StringConverter))]
        public string CategoryContentValue
        {
            get
            {
                return _categoryContentValue;
            }
            set
            {
                if (_categoryContentValue != value)
                {
                    var command = new MeasurementCommand(String.Format("{0}.{1} <{2}->{3}>", Title, "CategoryContentValue", value, _categoryContentValue), Namespace);
                    if (OnCategoryContentValueValidating(value))
                    {
                    	command.PreValue = _categoryContentValue;
                        command.SetValue = value;
                        command.UndoAction = delegate(object preVal)
                                                 {
                                                     OnBeforeCategoryContentValueChanged();
                                                     _categoryContentValue = (System.String)preVal;
                                                     OnCategoryContentValueChanged();
                                                 };

                        command.RedoAction = delegate(object setVal)
                                                 {
                                                     OnBeforeCategoryContentValueChanged();
                                                     _categoryContentValue = (System.String)setVal;
                                                     OnCategoryContentValueChanged();
                                                 };

                        if (_categoryContentValue != null)
                            OnBeforeCategoryContentValueChanged();
                        _categoryContentValue = value;
                        OnCategoryContentValueChanged();

                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }
        string _categoryContentValue;

        /// <summary>delegate to validate CategoryContentValue</summary>
        protected internal virtual bool OnCategoryContentValueValidating(string value)
        {
            var e = new ValidatingEventArgs(value);
            CategoryContentValueValidating?.Invoke(this, e);
            return !e.Cancel;
        }

        /// <summary>category content validating event</summary>
        public event EventHandler<ValidatingEventArgs> CategoryContentValueValidating;

        protected internal virtual void OnBeforeCategoryContentValueChanged()
        {
	        ImageCache.Instance.RemoveImage(AbsoluteSinglePicturePath, false);
            RaisePropertyChanging("CategoryContentValue");
        }

        public event EventHandler CategoryContentValueChanged;

        protected internal virtual void OnCategoryContentValueChanged()
        {
            _RefreshContentPath();
            MissingImageReported = false;
            EventHandler temp = CategoryContentValueChanged;
            if (temp != null)
                temp(this, new EventArgs());
            RaisePropertyChanged("CategoryContentValue", true);
        }

        /// <summary>
		/// Copies the category image into the project's image directory and refreshes the content path.
		/// </summary>
		private void _RefreshContentPath()
        {
            try
            {
                if (CategoryContentValue != null)
                {
                    if (!String.IsNullOrWhiteSpace(FolderPath)
						&& !FolderPath.Equals(ScopeProjectBase.ScopeViewFunctionsFolder)
						&& !CategoryContentValue.Contains(ImageDirPath))
                    {
						if (IsShaddow == null || !IsShaddow())
                        {
                            try
                            {
                                var tempImgDir = ImageDirPath;
                                if (!Directory.Exists(tempImgDir))
                                    Directory.CreateDirectory(tempImgDir);
                                if (File.Exists(AbsoluteSinglePicturePath) && !UseServerFileSystem && Category == TriggerCategory.CustomPicture
                                    && !AbsoluteSinglePicturePath.StartsWith(tempImgDir))
                                {
                                    ImageCache.Instance.RemoveImage(AbsoluteSinglePicturePath, false);
                                    var tempPath = Path.Combine(tempImgDir, Path.GetFileName(AbsoluteSinglePicturePath));
                                    if (!File.Exists(tempPath))
                                        File.Copy(AbsoluteSinglePicturePath, tempPath);
                                    AbsoluteSinglePicturePath = tempPath;
                                }
                            }
                            catch (Exception e)
                            {
                                RaiseMessage(e.Message, MessageEventArgs.MessageType.Error);
                            }
                            return;
                        }
                    }
                    if (!String.IsNullOrEmpty(ImageDirPath) && !String.IsNullOrEmpty(FolderPath) &&
						Path.IsPathRooted(CategoryContentValue) && CategoryContentValue.Contains(ImageDirPath) && ImageDirPath.Contains(FolderPath))
                        AbsoluteSinglePicturePath = CategoryContentValue;
                }
            }
            catch {}
        }

        #endregion Namespace -  Trigger -  Category
        #region Namespace -  FileSystem

        /// <summary>UseServerFileSystem</summary>
        [RefreshProperties(RefreshProperties.All), ReadOnly(false), Browsable(true),
        Visible(true),
        ResourceDescription("TriggerGroup.UseServerFileSystem", null), ResourceCategory("Trigger Group", null), ResourceDisplayName("TriggerGroup.UseServerFileSystem", null)]
        public bool UseServerFileSystem
        {
            get
            {
                return _UseServerFileSystem;
            }
            set
            {
                if (_UseServerFileSystem != value)
                {
                    var command = new MeasurementCommand(String.Format("{0}.{1} <{2}->{3}>", Title, "UseServerFileSystem", value, _UseServerFileSystem), Namespace);
                    if (OnUseServerFileSystemValidating(value))
                    {
                    	command.PreValue = _UseServerFileSystem;
                        command.SetValue = value;
                        command.UndoAction = delegate(object preVal)
                                                 {
                                                     OnBeforeUseServerFileSystemChanged();
                                                     _UseServerFileSystem = (System.Boolean)preVal;
                                                     OnUseServerFileSystemChanged();
                                                 };

                        command.RedoAction = delegate(object setVal)
                                                 {
                                                     OnBeforeUseServerFileSystemChanged();
                                                     _UseServerFileSystem = (System.Boolean)setVal;
                                                     OnUseServerFileSystemChanged();
                                                 };

                        OnBeforeUseServerFileSystemChanged();
                        _UseServerFileSystem = value;
                        OnUseServerFileSystemChanged();

                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }
        bool _UseServerFileSystem;

        /// <summary>delegate to validate UseServerFileSystem</summary>
        protected internal virtual bool OnUseServerFileSystemValidating(bool value)
        {
            var e = new ValidatingEventArgs(value);
            UseServerFileSystemValidating?.Invoke(this, e);
            return !e.Cancel;
        }

        /// <summary>UseServerFileSystem validating event</summary>
        public event EventHandler<ValidatingEventArgs> UseServerFileSystemValidating;

        protected internal virtual void OnBeforeUseServerFileSystemChanged()
        {
            RaisePropertyChanging("UseServerFileSystem");
        }

        public event EventHandler UseServerFileSystemChanged;

        protected internal virtual void OnUseServerFileSystemChanged()
        {
            EventHandler temp = UseServerFileSystemChanged;
            if (temp != null)
                temp(this, new EventArgs());
            RaisePropertyChanged("UseServerFileSystem", true);
            if (UseServerFileSystem)
            {
                if (!Path.IsPathRooted(CategoryContentValue) && !string.IsNullOrEmpty(FolderPath))
                    CategoryContentValue = GetAbsolutePath(FolderPath, CategoryContentValue);
            }
            else
            {
                if (Path.IsPathRooted(CategoryContentValue))
                    AbsoluteSinglePicturePath = CategoryContentValue;
            }
        }

        #endregion Namespace -  FileSystem
        #region Namespace -  Trigger

        bool _isReleased;

        long _LastRelease;
        private bool _restartRecord;
        bool _ClearChart;
        int _triggerPrePercent;
        long _pretriggerTime;
        long _posttriggerTime;
        bool _UsePostTrigger;
        bool _UsePreTrigger;
        bool _enabled;
        private int _releaseInfoCapacity;
        private int _visibleReleaseInfoCapacity;
        #endregion Namespace -  Trigger
        #region Namespace -  Folder

        string _FolderPath;

        bool _KeepPeviousExports;

        #endregion Namespace -  Folder
        #region Namespace -  Export
        int _imageSize;
        bool _isSilent;
        #region SubSave
        long _subSaveLength;
        string _subSavePath;
        string _SubSaveNameMask;
        #endregion
        #region Export

        string _ExportPath;
        string _ExportFileNameMask;
        bool _SeparateDirectoryPerExport;
        TriggerExportTimeModes _ExportTimeMode;
        private long _ExportTimeRange;
        string _ExportConfigurationString;
		private ExportConfiguration _ExportConfiguration;

        #endregion Export
		#region Report
        private ScopeObservableCollection<ReportingConfigTriplet> _ReportingTripletValue = new ScopeObservableCollection<ReportingConfigTriplet>();
		#endregion Report
        #endregion Namespace - Namespace_Export
		#region Namespace -  Rack
		string _ReportingTriggerConfigAlias = String.Empty;
		#endregion
        #endregion Member variables

        #region Namespace - Group UI

        bool _AddComment;
		
        #endregion Namespace - Group UI

        #endregion Public Members
    }
}
#pragma warning restore 1591
