using TwinCAT.Scope2.Communications;
namespace TwinCAT.Measurement.Scope.API.Model
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Xml.Serialization;
    using TwinCAT.Measurement.Extensibility.Interop.ProjectObserver;
    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Measurement.ProjectBase.QuestionManager;

    /// <summary>
    /// The settings, folders, licence levels and look-ups of a scope project that its other parts
    /// use.
    /// </summary>
    public abstract partial class ScopeProjectBase
    {
        #region Product names and licence levels

        internal const string TC3ScopeViewProductName = "TwinCAT Scope View";
        internal const string TC3ScopeServerProductName = "TwinCAT Scope Server";
        internal const string Tc3ScopeExportToolProductName = "TwinCAT Scope Export Tool";
        internal const string MSVisualStudioProcessName = "devenv";
        internal const string TcXaeShellProcessName = "tcxaeshell";
        internal const string ValidationModeHmiScope = "HmiScope";

        /// <summary>
        /// Whether the project runs in one of the full scope products (scope view, the development
        /// environment or its shell).
        /// </summary>
        static bool isFullScopeChild;

        /// <summary>
        /// The licence level last found for the scope view; zero until looked up.
        /// </summary>
        static Scope2ProductLevel productLevel;

        /// <summary>
        /// The licence level last found for the scope server.
        /// </summary>
        internal static ScopeServerProductLevel ServerProductLevel { get; private set; }

        /// <summary>
        /// The mode that the licence look-up runs in; "DefaultTest" outside of tests of the product.
        /// </summary>
        internal static string TestMode
        {
            get { return _testMode; }
            set { _testMode = value; }
        }

        /// <summary>
        /// How a licence is validated: "Default", or <see cref="ValidationModeHmiScope"/> to fall
        /// back to the device licence.
        /// </summary>
        internal static string ValidationMode
        {
            get { return _validationMode; }
            set { _validationMode = value; }
        }

        #endregion

        #region User settings and folders

        /// <summary>
        /// Gives the member a name that no other member of its class in the project carries.
        /// </summary>
        public void CheckName(MeasurementMemberBase member)
        {
            member.Name = CheckName(member, member.Name);
        }

        /// <summary>
        /// Whether new members take their settings from the user settings.
        /// </summary>
        public static bool UseUserSettings
        {
            get { return _UseUserSettings; }
            set { _UseUserSettings = value; }
        }

        /// <summary>
        /// Whether the user settings themselves are being created.
        /// </summary>
        public static bool InitUserSettings
        {
            get { return _InitUserSettings; }
            set { _InitUserSettings = value; }
        }

        /// <summary>
        /// Member types whose unknown entries in a file are skipped without a message.
        /// </summary>
        internal static string[] SuppressUnknownTypeMessageType
        {
            get { return _SuppressUnknownTypeMessageType; }
        }

        private static string scopeViewFunctionsFolder;
        private static string scopeUserSettingsFolder;

        /// <summary>
        /// The folder of the scope's functions (shapes, images, sub saves), below the local
        /// application data of the user unless set.
        /// </summary>
        public static string ScopeViewFunctionsFolder
        {
            get
            {
                return scopeViewFunctionsFolder ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TwinCAT", "Functions", "TE130X-Scope-View");
            }
            set { scopeViewFunctionsFolder = value; }
        }

        /// <summary>
        /// The folder that the scope server keeps its sub saves in.
        /// </summary>
        public static string ScopeServerFunctionsFolder
        {
            get { return Path.Combine(Path.GetDirectoryName(ScopeViewFunctionsFolder.TrimEnd(Path.DirectorySeparatorChar)), "TF3300-Scope-Server"); }
        }

        /// <summary>
        /// The folder of the user settings (one file per member type), below the application data
        /// of the user unless set.
        /// </summary>
        public static string ScopeUserSettingsFolder
        {
            get
            {
                return scopeUserSettingsFolder ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TwinCAT", "Scope", "UserSettings");
            }
            set { scopeUserSettingsFolder = value; }
        }

        /// <summary>
        /// Stands for the folder of the project file at the start of a path.
        /// </summary>
        public const string ScopeProjectFolderReplace = "%ScopeProjectFolder%";

        /// <summary>
        /// Stands for <see cref="ScopeViewFunctionsFolder"/> at the start of a path.
        /// </summary>
        public const string FunctionsFolderReplace = "%ScopeFunctionsFolder%";

        /// <summary>
        /// The path with its folder placeholder resolved: the project's folder (the current folder
        /// while the project has no file) or the functions folder.
        /// </summary>
        protected internal string GetSubSaveFolder(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }

            if (path.StartsWith(ScopeProjectFolderReplace))
            {
                string folder = string.IsNullOrEmpty(FilePath) ? Directory.GetCurrentDirectory() : Path.GetDirectoryName(Path.GetFullPath(FilePath));
                return folder + path.Substring(ScopeProjectFolderReplace.Length);
            }

            if (path.StartsWith(FunctionsFolderReplace))
            {
                return ScopeViewFunctionsFolder + path.Substring(FunctionsFolderReplace.Length);
            }

            return path;
        }

        #endregion

        #region State

        private DataPool _DataPool;
        private string _Layout;
        private ScopeViewDetailLevel _viewDetailLevel = ScopeViewDetailLevel.Default;
        private bool _HasSuppressUseUsersettings;
        protected bool disposed;
        private readonly object InitializingSyncRoot = new object();
        private int InitializingCount;
        private readonly Dictionary<int, MemberContentChangedHandler> _MemberContentChangedHandler = new Dictionary<int, MemberContentChangedHandler>();
        private int _MemberContentChangedHandlerIndex = 1;
        private HashSet<Color> _usedChannelColors;
        private HashSet<Color> _usedMarkerColors;
        private readonly ColorCollection colors = new ColorCollection();

        /// <summary>
        /// Serializes the commands of the charts' scope clients with other callers.
        /// </summary>
        internal readonly ExternalCommandMonitor extCmdSync = new ExternalCommandMonitor();

        /// <summary>
        /// How long a command waits for <see cref="extCmdSync"/>, in milliseconds.
        /// </summary>
        internal int extCmdSyncTimeout = 5000;

        /// <summary>
        /// Acquisitions of interpreters that left the project while they moved, kept until the
        /// move is done so that they are not removed as unused.
        /// </summary>
        internal List<Acquisition> RemovedAcquisitionReferences { get; } = new List<Acquisition>();

        /// <summary>
        /// While set, removing a member does not remove the acquisitions it leaves unused.
        /// </summary>
        internal bool LockRemoveAcquistions { get; set; }

        /// <summary>
        /// Whether the project is being loaded or built.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public bool IsInitializing { get; private set; }

        /// <summary>
        /// The data pool: the acquisitions of the project.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public DataPool DataPool
        {
            get { return _DataPool ?? (_DataPool = SubMember.OfType<DataPool>().FirstOrDefault()); }
        }

        /// <summary>
        /// The layout of the project's windows, as its view saves it.
        /// </summary>
        [Browsable(false)]
        public string Layout
        {
            get { return _Layout; }
            set
            {
                if (_Layout != value)
                {
                    _Layout = value;
                    RaisePropertyChanged(nameof(Layout), true);
                    LayoutChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler LayoutChanged;

        /// <summary>
        /// Asks the view to let the user choose a folder.
        /// </summary>
        public event EventHandler<DirectoryDiagArgs> SelectDictionary;

        /// <summary>
        /// Asks the view to write its current layout into <see cref="Layout"/>.
        /// </summary>
        public event EventHandler RefreshLayout;

        protected void RaiseRefreshLayout()
        {
            RefreshLayout?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// How many settings the project shows.
        /// </summary>
        [ResourceCategory("Common")]
        [ResourceDisplayName("ScopeProject.ViewDetailLevel")]
        [ResourceDescription("ScopeProject.ViewDetailLevel")]
        public ScopeViewDetailLevel ViewDetailLevel
        {
            get { return _viewDetailLevel; }
            set
            {
                if (_viewDetailLevel != value)
                {
                    Change(nameof(ViewDetailLevel), _viewDetailLevel, value, v =>
                    {
                        _viewDetailLevel = v;
                        RaisePropertyChanged(nameof(ViewDetailLevel), true);
                        UpdatePropertyAttributes();
                    });
                }
            }
        }

        /// <summary>
        /// Raised when an export of the project starts or ends.
        /// </summary>
        public event EventHandler<ExportEventArgs> ExportEvent;

        #endregion

        #region Colors

        private HashSet<Color> UsedChannelColors
        {
            get
            {
                if (_usedChannelColors == null)
                {
                    _usedChannelColors = new HashSet<Color>(
                        GetAllMembers<Channel>().Select(x => x.DisplayColor)
                        .Concat(GetAllMembers<DigitalStyle>().Select(x => x.DisplayColor))
                        .Concat(GetAllMembers<ScopeShape>().Select(x => x.DisplayColor)));
                }
                return _usedChannelColors;
            }
        }

        private HashSet<Color> UsedMarkerColors
        {
            get
            {
                if (_usedMarkerColors == null)
                {
                    _usedMarkerColors = new HashSet<Color>(GetAllMembers<Marker>().Select(x => x.DisplayColor));
                }
                return _usedMarkerColors;
            }
        }

        protected void AddUsedChannelColor(Color color)
        {
            UsedChannelColors.Add(color);
        }

        /// <summary>
        /// The first colour of the channel colours that no channel, digital style or shape uses;
        /// when all are used, the next one of the list in turn.
        /// </summary>
        protected Color GetFreeChannelColor()
        {
            Color color = colors.ChannelColors.FirstOrDefault(x => !UsedChannelColors.Contains(x));
            if (color.IsEmpty)
            {
                color = colors.ChannelColors.GetColor();
            }
            UsedChannelColors.Add(color);
            return color;
        }

        /// <summary>
        /// The first colour of the marker colours that no marker uses; when all are used, the next
        /// one of the list in turn.
        /// </summary>
        protected Color GetFreeMarkerColor()
        {
            Color color = colors.MarkerColors.FirstOrDefault(x => !UsedMarkerColors.Contains(x));
            if (color.IsEmpty)
            {
                color = colors.MarkerColors.GetColor();
            }
            UsedMarkerColors.Add(color);
            return color;
        }

        #endregion

        #region Look-ups

        private IEnumerable<T> GetAllMembers<T>() where T : MeasurementMemberBase
        {
            return AllSubMembers(this).OfType<T>();
        }

        private static IEnumerable<MeasurementMemberBase> AllSubMembers(MeasurementMemberContainerBase container)
        {
            foreach (var member in container.SubMember)
            {
                yield return member;
                if (member is MeasurementMemberContainerBase sub)
                {
                    foreach (var inner in AllSubMembers(sub))
                    {
                        yield return inner;
                    }
                }
            }
        }

        /// <summary>
        /// The acquisition of the data pool with the Guid.
        /// </summary>
        public Acquisition AcquisitionByGuid(Guid guid)
        {
            return DataPool?.SubMember.OfType<Acquisition>().FirstOrDefault(x => x.Guid == guid);
        }

        /// <summary>
        /// Every acquisition interpreter below the container.
        /// </summary>
        internal static IEnumerable<AcquisitionInterpreter> GetAllAcquisitionInterpreter(MeasurementMemberContainerBase container)
        {
            return AllSubMembers(container).OfType<AcquisitionInterpreter>();
        }

        /// <summary>
        /// The interpreters that use the acquisition.
        /// </summary>
        internal IEnumerable<AcquisitionInterpreter> GetAcquisitionRefs(Acquisition acquisition)
        {
            return GetAllAcquisitionInterpreter(this).Where(x => x.Acquisition == acquisition);
        }

        /// <summary>
        /// The members below the project that refer to another acquisition or interpreter.
        /// </summary>
        internal IEnumerable<IAcquisitionInterpreterRefencer> GetAcquisitionInterpreterRefencers()
        {
            return AllSubMembers(this).OfType<IAcquisitionInterpreterRefencer>();
        }

        /// <summary>
        /// Every member below the container that holds an acquisition, with its parent.
        /// </summary>
        internal static IEnumerable<Tuple<MeasurementMemberContainerBase, IAcquisitionContainer>> GetSubInterpreter(MeasurementMemberContainerBase container)
        {
            foreach (var member in container.SubMember)
            {
                if (member is IAcquisitionContainer acquisitionContainer)
                {
                    yield return Tuple.Create(container, acquisitionContainer);
                }
                if (member is MeasurementMemberContainerBase sub)
                {
                    foreach (var inner in GetSubInterpreter(sub))
                    {
                        yield return inner;
                    }
                }
            }
        }

        /// <summary>
        /// The members below the container that hold the acquisition, with their parents.
        /// </summary>
        internal static IEnumerable<Tuple<MeasurementMemberContainerBase, IAcquisitionContainer>> GetRelatedSubInterpreter(MeasurementMemberContainerBase container, Acquisition acquisition)
        {
            return GetSubInterpreter(container).Where(x => x.Item2.Acquisition == acquisition || (x.Item2.AcquisitionGUID != Guid.Empty && x.Item2.AcquisitionGUID == acquisition.Guid));
        }

        /// <summary>
        /// Binds a member that names the acquisition by its Guid to the acquisition.
        /// </summary>
        internal static void SetAcquisition(MeasurementMemberContainerBase parent, IAcquisitionContainer acquisitionContainer, Acquisition acquisition)
        {
            if (acquisitionContainer.Acquisition == null && acquisitionContainer.AcquisitionGUID == acquisition.Guid)
            {
                acquisitionContainer.Acquisition = acquisition;
            }
        }

        /// <summary>
        /// An interpreter is shown in the hierarchy of the development environment and its tool
        /// windows like the channel that holds it; one outside a channel only serializes.
        /// </summary>
        internal static HierarchyVisibility GetHierarchyVisibility(AcquisitionInterpreter acquisitionInterpreter, MeasurementMemberBase parent)
        {
            return parent is Channel || acquisitionInterpreter.VSHierarchySettings != HierarchyVisibility.Hidden
                ? acquisitionInterpreter.VSHierarchySettings
                : HierarchyVisibility.Serialize;
        }

        #endregion

        #region Members leaving and joining

        /// <summary>
        /// Asks whether a channel whose only acquisition is removed goes too; silent projects say yes.
        /// </summary>
        protected bool AskRemoveChannelQuestion(Channel channel)
        {
            if (SuppressMessages)
            {
                return true;
            }

            var answer = QuestionerManager.Instance[typeof(ScopeProject)].AskQuestion(new YesNoQuestion(
                Properties.Resource.Message_ScopeProject_RemoveChannel_Title,
                string.Format(Properties.Resource.Message_ScopeProject_RemoveChannel_Text, channel.Title),
                "RemoveChannelOfAcquisition", StandardAnswers.Yes)) as StandardAnswer;
            return answer == null || answer.Result == StandardAnswers.Yes;
        }

        /// <summary>
        /// Removes the acquisitions that the removed member used and that nothing else uses.
        /// </summary>
        protected void RemoveAcquistionIfEmpty(MeasurementMemberBase removed)
        {
            if (DataPool == null)
            {
                return;
            }

            var candidates = new List<Acquisition>();
            if (removed is IAcquisitionContainer container && container.Acquisition != null)
            {
                candidates.Add(container.Acquisition);
            }
            if (removed is MeasurementMemberContainerBase removedContainer)
            {
                candidates.AddRange(GetSubInterpreter(removedContainer).Select(x => x.Item2.Acquisition).Where(x => x != null));
            }

            foreach (var acquisition in candidates.Distinct().Where(x => !RemovedAcquisitionReferences.Contains(x)))
            {
                if (DataPool.SubMember.Contains(acquisition) && !GetSubInterpreter(this).Any(x => x.Item2.Acquisition == acquisition))
                {
                    DataPool.RemoveMember(acquisition);
                }
            }
        }

        /// <summary>
        /// Resolves the element Guids of a marker table container to the members of the project.
        /// </summary>
        private void _RefreshMarkerTableContainer(MarkerTable_Container container)
        {
            if (container is MarkerTable_SingleContainer single && single.UsedValue == null && single.GuidUsedValue != Guid.Empty)
            {
                single.UsedValue = AllSubMembers(this).FirstOrDefault(x => x.Guid == single.GuidUsedValue);
            }
        }

        /// <summary>
        /// Adds a marker table for the chart or axis group to the marker container of the project.
        /// </summary>
        protected void CreateMarkerTable(MeasurementMemberBase member)
        {
            MarkerContainer markerContainer = SubMember.OfType<MarkerContainer>().FirstOrDefault();
            if (markerContainer == null)
            {
                markerContainer = new MarkerContainer();
                AddMember(markerContainer);
            }

            var style = new MarkerControlStyle() { ReferencedMember = member };
            markerContainer.AddMember(style);
            style.AutoFill();
        }

        #endregion
    }
}
