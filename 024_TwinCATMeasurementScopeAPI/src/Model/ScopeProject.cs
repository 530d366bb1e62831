/*
 * Holds the root project object of a scope view: its record times, trigger count, start mode,
 * autosave and connection settings, and the TcAdsScopeClient used to reach the target. The default
 * constructor writes built-in defaults, lets user settings overwrite them, and then creates the
 * cancellation and connect-wait primitives; LoadScopeProject builds such a default project and
 * then fills it from a file. Replacing ScopeClient moves the state, time and trigger-window
 * handlers to the new client, and first removes the marker and order-data display groups from the
 * old one. Most properties follow one pattern: compare, validate with a vetoable event, raise
 * PropertyChanging, write the field, then raise the change event and PropertyChanged.
 * TriggerCount, ContainsData and StartMode also record an undo/redo command. Moving
 * StartRecordTime pulls axis-attached time markers forward to the new start, and widening
 * EndRecordTime refreshes the values of markers that fall into the added span.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Drawing.Design;
using System.ComponentModel.Design;
using System.IO;
using TwinCAT.Measurement.Scope.API.Converter;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.ScopeClient;
using TwinCAT.Measurement.Scope.API.Export;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.ControlBaseModels;
using ProjectObserver = TwinCAT.Measurement.Extensibility.Interop.ProjectObserver;
using TwinCAT.Ads;

namespace TwinCAT.Measurement.Scope.API.Model
{
    /// <summary>
    /// The root element of Scope view file. This object contains scope project properties 
    /// that effect the whole Scope View and call the rest of the objects.
    /// This is the only object that connects to the target.
    /// </summary>
    public partial class ScopeProject : ScopeProjectBase, IScopeMemberInternal
    {
        #region private member

        private readonly object storeSubSaveSyncObj = new object();

        private bool IsShaddow = false;
        private AutoDelete _autoDelete;
        private AutoDelete _ImageAutoDelete;
        private int pendingAsyncSubSaveCollbackCount = 0;
        private bool isDisconnecting = false;

        /// <summary>
        /// Backing field for MarkerDisplayGroup; assign through the property so the MarkerEvent
        /// handler moves with the reference. OnBeforeEndRecordTimeChanged reads the field directly.
        /// </summary>
        private DisplayGroup markerDisplayGroup;
        private DisplayGroup _orderDataGroup;

        private System.Threading.CancellationTokenSource CancellationTokenSource;
        private System.Threading.AutoResetEvent finishConnect;
        private long _startRunTime;
        private long _startRecordTime;
        private long _endRecordTime;
        private uint _TriggerCount;
        private bool _containsData;
        private bool _avoidAdsComPool;
        private RunMode _startMode;
        private StopMode _stopMode;
        private bool _autoRestartRecord;
        private AmsNetId _MainServer;
        private Guid _headlesSeverConnectionId;
        private List<TargetConnectionId> _targetConnectionIds;
        private AmsNetId _headlessServer;
        private VersionCollection _ServerVersions;
        private AutoSaveModes _AutoSaveMode;
        private string _AutoSaveExportConfigurationString;
        private ExportConfiguration _AutoSaveExportConfiguration;
        private bool _useAutoSave;
        private string _autoSavePath;
        private string _autoSaveFileNameMask;
        private bool _KeepPreviousExports;
        private ImagesAutoDeleteMode _ImagesDeleteMode;
        private bool _KeepPreviousImageExports;
        private bool _useFileStore;
        private long _recordTime;
        private long _receivedBytes;
        private TimeSynchronisationModes _SynchronisationMode;
        private string _analyticsWorkDir;
        private string _analyticsEngineConfig;
        private bool _AutoConnectCharts;
        private bool _DisableNameCheck;

        /// <summary>
        /// XmlIgnore keeps this flag out of the serialized project, and Browsable(false) hides it
        /// from property grids, so it holds only for the current instance.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public bool DisableNameCheck
        {
            get { return _DisableNameCheck; }
            set { _DisableNameCheck = value; }
        }

        internal event EventHandler RequestDisconnect;

        /// <summary>
        /// Explicit interface implementation whose add and remove forward to the internal
        /// RequestDisconnect event. Subscribers reached through IScopeMemberInternal and through
        /// the class share one invocation list.
        /// </summary>
        event EventHandler IScopeMemberInternal.RequestDisconnect
        {
            add { RequestDisconnect += value; }
            remove { RequestDisconnect -= value; }
        }
        /// <summary>
        /// Field initializers run before every constructor body, so each new instance starts with
        /// this flag true unless a constructor or a later call changes it.
        /// </summary>
        private bool _AutoLoadSVDXData = true;

        #endregion

        /// <summary>
        /// Order matters here: built-in defaults are written first, then _SetCopy may overwrite
        /// them from user settings, and only after that are the export configuration string and the
        /// synchronization objects assigned.
        /// </summary>
        public ScopeProject() : base(_ActualVersion, true)
        {
            // CheckName receives the localized default name together with this project and returns
            // the name to use.
            Name = CheckName(this, Properties.Resource.ScopeProject_ScopeProject_Scope_Project);
            this.AutoConnectCharts = true;
            this._autoRestartRecord = false;
            // The autosave folder is the placeholder ScopeProjectFolderReplace joined with an
            // "AutoSave" subfolder through Path.Combine, rather than a fixed absolute path.
            this.AutoSavePath = Path.Combine(ScopeProjectFolderReplace, "AutoSave");
            this._autoSaveFileNameMask = @"{SCOPE}_AutoSave_{HH_mm_ss}";
            this._containsData = false;
            this._endRecordTime = (long)0;
            this._recordTime = (long)6000000000;
            this._startMode = RunMode.ClientStart;
            this._startRecordTime = (long)0;
            this._startRunTime = (long)0;
            // default(StopMode) is the zero value of the enum.
            this._stopMode = default(StopMode);
            this._useAutoSave = false;
            this._useFileStore = true;
            // Exports and images each get their own AutoDelete instance with its own
            // AddPreviousFiles handler, so their deletion rules stay separate.
            this._autoDelete = new AutoDelete();
            this._autoDelete.AddPreviousFiles += new EventHandler<PreviousFilesArgs>(_autoDelete_AddPreviousFiles);
            this._ImageAutoDelete = new AutoDelete();
            this._ImageAutoDelete.AddPreviousFiles += new EventHandler<PreviousFilesArgs>(_ImageAutoDelete_AddPreviousFiles);
            this.SynchronisationMode = TimeSynchronisationModes.Default;

            // The file suffix is the project extension .tcscopex, the same value that
            // ScopeProjectFileExtention returns.
            this.Suffix = ScopeProjectFileExtention;
            // _scopeClient is already null at this point, so the setter's inequality check skips
            // both hooks and no handlers are attached or removed.
            this.ScopeClient = null;
            this.ScopeState = ScopeViewState.Config;
            this.MainServer = AmsNetId.LocalHost;
            this.KeepPreviousExports = false;
            this.KeepPreviousImageExports = false;
            
            // When the static flag is set, values from the shared user settings project are copied
            // over the defaults written above.
            if (ScopeProject.UseUserSettings)
            {
                _SetCopy(ScopeUserSettings.Instance.ScopeProject);
            }

            // Because this assignment comes after _SetCopy, it replaces any value that call may
            // have put into this field.
            this._AutoSaveExportConfigurationString = @"<?xml version=""1.0"" encoding=""utf-8""?>
<ExportConfiguration>
  <Silent>False</Silent>
  <Format_Properties>
    <CSVProperties>
    </CSVProperties>
  </Format_Properties>
</ExportConfiguration>
";
            CancellationTokenSource = new System.Threading.CancellationTokenSource();
            // The AutoResetEvent starts unsignaled, so a wait on it blocks until Set is called,
            // and each Set releases one waiter.
            finishConnect = new System.Threading.AutoResetEvent(false);

            _ServerVersions = new VersionCollection();
        }

        /// <summary>
        /// The base constructor copies from org. This body then resets only the connection side: no
        /// client, Config state, and new cancellation and connect-wait objects, so the copy neither
        /// shares them with org nor starts connected.
        /// </summary>
        public ScopeProject(ScopeProject org) : base(org)
        {
            this.ScopeClient = null;
            this.ScopeState = ScopeViewState.Config;
            CancellationTokenSource = new System.Threading.CancellationTokenSource();
            finishConnect = new System.Threading.AutoResetEvent(false);
        }

        /// <summary>
        /// Creating the project through the default constructor applies defaults and user settings
        /// first; SetFromFile then overwrites them from the file. Any exception reaches the caller.
        /// </summary>
        public static ScopeProject LoadScopeProject(string filePath)
        {
            try
            {
                ScopeProject prj = new ScopeProject();
                prj.SetFromFile(filePath);
                return prj;
            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }

        /// <summary>
        /// The setter unsubscribes MarkerEvent from the previous group and subscribes it on the new
        /// one. The inequality check stops the same group from being subscribed twice when it is
        /// set again, and null on either side is skipped.
        /// </summary>
        private DisplayGroup MarkerDisplayGroup
        {
            get { return markerDisplayGroup; }
            set
            {
                if (markerDisplayGroup != value)
                {
                    if (markerDisplayGroup != null)
                    {
                        markerDisplayGroup.MarkerEvent -= MarkerDisplayGroup_MarkerEvent;
                    }

                    markerDisplayGroup = value;

                    if (markerDisplayGroup != null)
                    {
                        markerDisplayGroup.MarkerEvent += MarkerDisplayGroup_MarkerEvent;
                    }
                }
            }
        }

        /// <summary>
        /// Unlike MarkerDisplayGroup, this group has no event wiring, so the setter only stores the
        /// reference.
        /// </summary>
        private DisplayGroup OrderDataGroup
        {
            get { return _orderDataGroup; }
            set
            {
                if (_orderDataGroup != value)
                {
                    _orderDataGroup = value;
                }
            }
        }

        /// <summary>
        /// The lookup runs again on every read rather than being cached, so it reflects the current
        /// member list.
        /// </summary>
        internal TriggerModule TriggerModule { get { return this.FirstOrDefault<TriggerModule>(); } }

        private TcAdsScopeClient _scopeClient = null;
        /// <summary>
        /// Scope server connection. Connect to target only via ScopeClient.
        /// </summary>
        internal TcAdsScopeClient ScopeClient
        {
            get
            {
                return this._scopeClient;
            }
            private set
            {
                if (this._scopeClient != value)
                {
                    this.OnBeforeScopeClientChanged();
                    this._scopeClient = value;
                    this.OnScopeClientChanged();
                }
            }
        }

        private void OnScopeClientChanged()
        {
            if (_scopeClient != null)
            {
                // These three handlers are attached only to a non-null client.
                // OnBeforeScopeClientChanged removes the same three, so a client is never left
                // subscribed after it is replaced.
                _scopeClient.scopeStateChangedEvent += new EventHandler<StateEventArgs>(ScopeClient_ClientStateChanged);
                _scopeClient.ScopeTimesChanged += new EventHandler<StatusTimesEventArgs>(ScopeClient_ScopeTimesChanged);
                _scopeClient.ShowRemainingTriggerWindow += new EventHandler<EventArgs>(_scopeClient_ShowRemainingTriggerWindow);
            }
        }
        private void OnBeforeScopeClientChanged()
        {
            if (_scopeClient != null)
            {
                // Removing with a freshly created delegate works because delegate equality
                // compares target and method, not the instance.
                _scopeClient.scopeStateChangedEvent -= new EventHandler<StateEventArgs>(ScopeClient_ClientStateChanged);
                _scopeClient.ScopeTimesChanged -= new EventHandler<StatusTimesEventArgs>(ScopeClient_ScopeTimesChanged);
                _scopeClient.ShowRemainingTriggerWindow -= new EventHandler<EventArgs>(_scopeClient_ShowRemainingTriggerWindow);
                // Each display group is removed from the old client by its client handle,
                // disposed, and cleared before the client reference changes. Clearing
                // MarkerDisplayGroup through its property also unsubscribes MarkerEvent.
                if (MarkerDisplayGroup != null)
                {
                    this.ScopeClient.RemoveGroup(this.MarkerDisplayGroup.ClientHandle);
                    this.MarkerDisplayGroup.Dispose();
                    this.MarkerDisplayGroup = null;
                }

                // The order-data group is torn down the same way: removed by handle from the old
                // client, disposed, then cleared.
                if (OrderDataGroup != null)
                {
                    this.ScopeClient.RemoveGroup(this.OrderDataGroup.ClientHandle);
                    this.OrderDataGroup.Dispose();
                    this.OrderDataGroup = null;
                }
            }
        }

        /// <summary>
        /// A new list is built on every access and includes only markers in the project's own
        /// MarkerContainers, not those held by charts or axis groups.
        /// </summary>
        private List<TimeMarker> timeMarkers => this.SubMember.OfType<MarkerContainer>().SelectMany(x => x.SubMember.OfType<TimeMarker>()).ToList();

        /// <summary>
        /// True for Record, and for any state whose enum value lies from Reply through Reply_SVDX
        /// inclusive. The range test depends on the declared order of ScopeViewState; for example,
        /// Reply_SVDX itself passes it.
        /// </summary>
        protected bool HaveSubSaveDataState
        {
            get
            {
                return this.ScopeState == ScopeViewState.Record ||
                    this.ScopeState == ScopeViewState.Reply ||
                    (this.ScopeState >= ScopeViewState.Reply && this.ScopeState <= ScopeViewState.Reply_SVDX);
            }
        }

        #region Config

        /// <summary>
        /// Extension for scope configuration files, distinct from the .tcscopex project extension
        /// below.
        /// </summary>
        public static string ScopeConfigFileExtention { get { return ".sv2"; } }
        #endregion

        #region Viewstate

        // counted in 100 nanoseconds, see http://msdn.microsoft.com/en-us/library/system.datetime.datetime.ticks.aspx
        // 10000 ticks = 0.001 seconds = 1 millisecond

        #region Scope project file data

        public static string ScopeDataFileExtention { get { return ".svd"; } }
        public static string ScopeExtendedDataFileExtention { get { return ".svdx"; } }
        /// <summary>
        /// Used as the project's Suffix in the default constructor.
        /// </summary>
        public static string ScopeProjectFileExtention { get { return ".tcscopex"; } }
        public static string ScopeViewControlFileExtention { get { return ".tcscope"; } }
        /// <summary>
        /// Data file format used in the .Net API
        /// </summary>
        public static string ScopeExportCSVExtention { get { return ".csv"; } }

        /// <summary>
        /// Data file format used internal from the server
        /// </summary>
        public static string ScopeExportTXTExtention { get { return ".txt"; } }
        /// <summary>
        /// Data file format used in the .Net API 
        /// </summary>
        public static string ScopeExportBinaryExtention { get { return ".svb"; } }
        /// <summary>
        /// Data file format used in the .Net API and in the Diadem Interface.
        /// </summary>
        public static string ScopeExportDatExtention { get { return ".dat"; } }
        /// <summary>
        /// Data file format used in the .Net API.
        /// </summary>
        public static string ScopeExportTdmsExtension { get { return ".tdms"; } }
       
        /// <summary>
        /// StartRunTime
        /// </summary>
        [XmlIgnore]
        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategory("Times")]
        [Browsable(false)]
        [ReadOnly(true)]
        public long StartRunTime
        {
            get
            {
                return this._startRunTime;
            }
            // The assignment is skipped when the value is unchanged or when a
            // StartRunTimeValidating handler cancels it. Unlike TriggerCount, this change is not
            // added to the undo/redo history.
            set
            {
                if (this._startRunTime != value && this.OnStartRunTimeValidating(value))
                {
                    this.OnBeforeStartRunTimeChanged();
                    this._startRunTime = value;
                    this.OnStartRunTimeChanged();
                }
            }
        }
        /// <summary>
        /// Any handler that sets Cancel vetoes the change; with no subscribers the value is
        /// accepted.
        /// </summary>
        protected internal virtual bool OnStartRunTimeValidating(long value)
        {
            ValidatingEventArgs validatingEventArgs = new ValidatingEventArgs(value);

            StartRunTimeValidating?.Invoke(this, validatingEventArgs);
            return !validatingEventArgs.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> StartRunTimeValidating;

        protected internal virtual void OnBeforeStartRunTimeChanged()
        {
            this.RaisePropertyChanging("StartRunTime");
        }
        public event EventHandler StartRunTimeChanged;
        protected internal virtual void OnStartRunTimeChanged()
        {
            this.StartRunTimeChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged("StartRunTime", false); 
        }

        /// <summary>
        /// StartRecordTime
        /// </summary>
        [ResourceCategory("Times")]
        [XmlIgnore]
        [RefreshProperties(RefreshProperties.All)]
        [Browsable(false)]
        [ReadOnly(true)]
        public long StartRecordTime
        {
            get
            {
                return this._startRecordTime;
            }
            // Same compare, validate, notify sequence as StartRunTime. The follow-up work on
            // charts and markers happens in OnStartRecordTimeChanged.
            set
            {
                if (this._startRecordTime != value && this.OnStartRecordTimeValidating(value))
                {
                    this.OnBeforeStartRecordTimeChanged();
                    this._startRecordTime = value;
                    this.OnStartRecordTimeChanged();
                }
            }
        }
        protected internal virtual bool OnStartRecordTimeValidating(long value)
        {
            ValidatingEventArgs validatingEventArgs = new ValidatingEventArgs(value);

            this.StartRecordTimeValidating?.Invoke(this, validatingEventArgs);
            return !validatingEventArgs.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> StartRecordTimeValidating;

        protected internal virtual void OnBeforeStartRecordTimeChanged()
        {
            this.RaisePropertyChanging("StartRecordTime");
        }
        public event EventHandler StartRecordTimeChanged;
        /// <summary>
        /// After notifying listeners, this realigns every view that depends on the record start:
        /// chart overviews and time markers attached to the axis.
        /// </summary>
        protected internal virtual void OnStartRecordTimeChanged()
        {
            this.StartRecordTimeChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged("StartRecordTime", false);

            // If Startrecordtime is changed, new offset
            // User can change this value in view -> old markers are in old positions.
            // if markers are 'att to axis', they should be moved.
            foreach (Chart scopeChart in SubMember.OfType<Chart>())
            {
                if (scopeChart.OverviewChart != null)
                {
                    scopeChart.OverviewChart.StartTime = this.StartRecordTime;
                }

                foreach(var axisGroup in scopeChart.SubMember.OfType<AxisGroup>())
                {
                    // Only the first MarkerContainer of each axis group is examined; any further
                    // containers in the same axis group are not adjusted.
                    var axisMarkerContainer = axisGroup.SubMember.OfType<MarkerContainer>().FirstOrDefault();
                    if (axisMarkerContainer != null)
                    {
                        // Axis-attached markers that now lie before the start are moved onto it.
                        // Example: when the start moves from 0 to 5000, an attached marker at 3000
                        // becomes 5000, one at 7000 stays, and an unattached marker at 3000 stays.
                        foreach(var timeMarker in axisMarkerContainer.SubMember.OfType<TimeMarker>().Where(marker => marker.AttachToAxis && marker.TimePosition < this.StartRecordTime))
                        {
                            timeMarker.TimePosition = this.StartRecordTime;
                        }
                    }
                }

                // Chart-level markers get the same clamp, again only in the chart's first
                // MarkerContainer.
                var chartMarkerContainer = scopeChart.SubMember.OfType<MarkerContainer>().FirstOrDefault();
                if (chartMarkerContainer != null)
                {
                    foreach (var timeMarker in chartMarkerContainer.SubMember.OfType<TimeMarker>().Where(marker => marker.AttachToAxis && marker.TimePosition < this.StartRecordTime ))
                    {
                        timeMarker.TimePosition = this.StartRecordTime;
                    }
                }
            }

            // Finally the project's own first MarkerContainer is clamped in the same way.
            var topTimeMarkerContainer = this.SubMember.OfType<MarkerContainer>().FirstOrDefault();
            if (topTimeMarkerContainer != null)
            {
                foreach (var timeMarker in topTimeMarkerContainer.SubMember.OfType<TimeMarker>().Where(marker => marker.AttachToAxis && marker.TimePosition < this.StartRecordTime))
                {
                    timeMarker.TimePosition = this.StartRecordTime;
                }
            }

            // The chart display width is refreshed only in Reply_SVDX state; in every other state
            // a start change leaves the widths as they are.
            if (this.ScopeState == ScopeViewState.Reply_SVDX)
            {
                RefreshChartsDisplayWidth();
            }
        }

        /// <summary>
        /// EndRecordTime
        /// </summary>
        [ResourceCategory("Times")] 
        [XmlIgnore]
        [RefreshProperties(RefreshProperties.All)]
        [Browsable(false)]
        [ReadOnly(true)]
        public long EndRecordTime
        {
            get
            {
                return this._endRecordTime;
            }
            set
            {
                // The new value is passed into OnBeforeEndRecordTimeChanged so that it can compare
                // the old end, still in the field, with the new one.
                if (this._endRecordTime != value && this.OnEndRecordTimeValidating(value))
                {
                    this.OnBeforeEndRecordTimeChanged(value);
                    this._endRecordTime = value;
                    this.OnEndRecordTimeChanged();
                }
            }
        }
        protected internal virtual bool OnEndRecordTimeValidating(long value)
        {
            ValidatingEventArgs validatingEventArgs = new ValidatingEventArgs(value);

            this.EndRecordTimeValidating?.Invoke(this, validatingEventArgs);
            return !validatingEventArgs.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> EndRecordTimeValidating;
        /// <summary>
        /// Runs before the field is written, so this.EndRecordTime is still the old end. Markers in
        /// the span above the old end and up to the new end get their values refreshed. Example:
        /// old 1000, new 1500 refreshes a marker at 1200 but not one at 800 or 1600. When the end
        /// shrinks, that span is empty and nothing is refreshed.
        /// </summary>
        protected internal virtual void OnBeforeEndRecordTimeChanged(long neoValue)
        {
            this.RaisePropertyChanging("EndRecordTime");

            // because of pretrigger > endTime may doesn't match LastSamplStampNS
            foreach (TimeMarker timmarker in this.timeMarkers)
            {
                if(timmarker.TimePosition > this.EndRecordTime && timmarker.TimePosition <= neoValue)
                {
                    if(this.markerDisplayGroup != null)
                    {
                        this.markerDisplayGroup.RefreshMarkerValues(timmarker.ClientMarker);    
                    }
                    
                }
            }

            // markers in charts
            foreach (var connectedChart in SubMember.OfType<ConnectableChart>().Where(x => x.DisplayGroupChart != null))
            {
                
                // Markers without a ClientMarker are filtered out before the range test.
                foreach (var timmarker in connectedChart.SubMember.OfType<MarkerContainer>().SelectMany(x => x.SubMember.OfType<TimeMarker>()).Where(x=> x.ClientMarker != null))
                {
                    if (timmarker.TimePosition > this.EndRecordTime && timmarker.TimePosition <= neoValue)
                    {
                        connectedChart.DisplayGroupChart.RefreshMarkerValues(timmarker.ClientMarker);    
                    }
                }

                // axis markers
                foreach (var timmarker in connectedChart.SubMember.OfType<AxisGroup>().SelectMany(x => x.SubMember.OfType<MarkerContainer>()).SelectMany(x => x.SubMember.OfType<TimeMarker>()).Where(x => x.ClientMarker != null))
                {
                    if (timmarker.TimePosition > this.EndRecordTime && timmarker.TimePosition <= neoValue)
                    {
                        connectedChart.DisplayGroupChart.RefreshMarkerValues(timmarker.ClientMarker);
                    }
                }
            }
        }

        public event EventHandler EndRecordTimeChanged;
        protected internal virtual void OnEndRecordTimeChanged()
        {
            this.EndRecordTimeChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged("EndRecordTime", false);
            // As with StartRecordTime, the display width is refreshed only in Reply_SVDX state.
            if (this.ScopeState == ScopeViewState.Reply_SVDX)
            {
                RefreshChartsDisplayWidth();
            }
        }

        /// <summary>
        /// Trigger counter.
        /// </summary>
        [XmlIgnore]
        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategory("Misc")]
        [Browsable(false)]
        [ReadOnly(true)]
        public uint TriggerCount
        {
            get
            {
                return this._TriggerCount;
            }

            // The undo/redo description is built before validation and is discarded if validation
            // vetoes the change. Otherwise the value is applied with notifications, and the
            // command carrying the old and new values is appended.
            set
            {
                if (this._TriggerCount != value)
                {
                    MeasurementCommand cmd = new MeasurementCommand(String.Format("{0}.TriggerCount <{1}->{2}>", Title, value, this._TriggerCount), Namespace);
                    if (this.OnTriggerCountValidating(value))
                    {
                        cmd.PreValue = this._TriggerCount;
                        cmd.SetValue = value;
                        // Undo and redo write the field directly with changing and changed
                        // notifications. They skip validation and append no new command, so
                        // replaying history does not grow it.
                        cmd.UndoAction = (object preVal) =>
                        {
                            this.OnBeforeTriggerCountChanged();
                            // The boxed value must be unboxed as uint exactly; the command stores
                            // it as object.
                            this._TriggerCount = (uint)preVal;
                            this.OnTriggerCountChanged();
                        };
                        cmd.RedoAction = (object setVal) =>
                        {
                            this.OnBeforeTriggerCountChanged();
                            this._TriggerCount = (uint)setVal;
                            this.OnTriggerCountChanged();
                        };
                        this.OnBeforeTriggerCountChanged();
                        this._TriggerCount = value;
                        this.OnTriggerCountChanged();

                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }
        protected internal virtual bool OnTriggerCountValidating(uint value)
        {
            ValidatingEventArgs validatingEventArgs = new ValidatingEventArgs(value);

            this.TriggerCountValidating?.Invoke(this, validatingEventArgs);
            return !validatingEventArgs.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> TriggerCountValidating;

        protected internal virtual void OnBeforeTriggerCountChanged()
        {
            this.RaisePropertyChanging("TriggerCount");
        }
        public event EventHandler TriggerCountChanged;
        protected internal virtual void OnTriggerCountChanged()
        {
            this.TriggerCountChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged("TriggerCount", false);
        }
        
        // Project has Data loaded from SVD
        [XmlIgnore]
        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategory("Misc")]
        [Browsable(false)]
        [ReadOnly(true)]
        public bool ContainsData
        {
            get
            {
                return this._containsData;
            }
            set
            {
                if (this._containsData != value)
                {
                    // Same undoable pattern as TriggerCount: validate, store old and new values,
                    // apply, then append the command.
                    MeasurementCommand cmd = new MeasurementCommand(String.Format("{0}.ContainsData <{1}->{2}>", Title, value, this._containsData), Namespace);
                    if (this.OnContainsDataValidating(value))
                    {
                        cmd.PreValue = this._containsData;
                        cmd.SetValue = value;
                        cmd.UndoAction = (object preVal) =>
                        {
                            this.OnBeforeContainsDataChanged();
                            this._containsData = (bool)preVal;
                            this.OnContainsDataChanged();
                        };
                        cmd.RedoAction = (object setVal) =>
                        {
                            this.OnBeforeContainsDataChanged();
                            this._containsData = (bool)setVal;
                            this.OnContainsDataChanged();
                        };
                        this.OnBeforeContainsDataChanged();
                        this._containsData = value;
                        this.OnContainsDataChanged();

                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }
        protected internal virtual bool OnContainsDataValidating(bool value)
        {
            ValidatingEventArgs validatingEventArgs = new ValidatingEventArgs(value);

            this.ContainsDataValidating?.Invoke(this, validatingEventArgs);
            return !validatingEventArgs.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> ContainsDataValidating;

        protected internal virtual void OnBeforeContainsDataChanged()
        {
            this.RaisePropertyChanging("ContainsData");
        }
        public event EventHandler ContainsDataChanged;
        protected internal virtual void OnContainsDataChanged()
        {
            this.ContainsDataChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged("ContainsData", false);
        }

        /// <summary>
        /// If true, a write delay is used between the ADS write commands.
        /// </summary>
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.ReadOnly(false), System.ComponentModel.Browsable(false)]
        [ResourceDisplayName("ScopeProject.AvoidAdsComPool", null)]
        [ResourceDescription("ScopeProject.AvoidAdsComPool", null)]
        [XmlIgnore]
        [Category("Common")]
        public bool AvoidAdsComPool
        {
            get { return _avoidAdsComPool; }
            // Not recorded for undo/redo, unlike the neighbouring ContainsData and StartMode.
            set
            {
                if (this._avoidAdsComPool != value && this.OnAvoidAdsComPoolValidating(value))
                {
                    this.OnBeforeAvoidAdsComPoolChanged();
                    this._avoidAdsComPool = value;
                    this.OnAvoidAdsComPoolChanged();
                }
            }
        }
        /// <summary>
        /// Cancel is reset to false explicitly and the handlers are invoked only when present, so
        /// with no subscribers the change is always accepted.
        /// </summary>
        protected internal virtual bool OnAvoidAdsComPoolValidating(bool value)
        {
            var validatingEventArgs = new ValidatingEventArgs(value);
            validatingEventArgs.Cancel = false;
            if (this.AvoidAdsComPoolValidating != null)
            {
                this.AvoidAdsComPoolValidating(this, validatingEventArgs);
            }
            return !validatingEventArgs.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> AvoidAdsComPoolValidating;

        protected internal virtual void OnBeforeAvoidAdsComPoolChanged()
        {
            this.RaisePropertyChanging("AvoidAdsComPool");
        }
        public event EventHandler AvoidAdsComPoolChanged;
        protected internal virtual void OnAvoidAdsComPoolChanged()
        {
            if (this.AvoidAdsComPoolChanged != null)
            {
                this.AvoidAdsComPoolChanged(this, EventArgs.Empty);
            }
            this.RaisePropertyChanged("AvoidAdsComPool", false);
        }

        /// <summary>
        /// Flag. If set, read values from SVDX if suitable. Else only initially.
        /// </summary>
        [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.ReadOnly(false), System.ComponentModel.Browsable(false)]
        [XmlIgnore]
        public bool AutoLoadSVDXData
        {
            get { return this._AutoLoadSVDXData; }
            set
            {
                if (this._AutoLoadSVDXData != value && this.OnAutoLoadSVDXDataValidating(value))
                {
                    this.OnBeforeAutoLoadSVDXDataChanged();
                    this._AutoLoadSVDXData = value;
                    this.OnAutoLoadSVDXDataChanged();
                }
            }
        }
        /// <summary>
        /// Validation goes through the RaiseValidationEvent helper instead of building
        /// ValidatingEventArgs locally as the other properties do.
        /// </summary>
        protected internal virtual bool OnAutoLoadSVDXDataValidating(bool value)
        {
            return this.RaiseValidationEvent(this.AutoLoadSVDXDataValidating, value);
        }
        public event EventHandler<ValidatingEventArgs> AutoLoadSVDXDataValidating;

        protected internal virtual void OnBeforeAutoLoadSVDXDataChanged()
        {
            this.RaisePropertyChanging("AutoLoadSVDXData");
        }
        public event EventHandler AutoLoadSVDXDataChanged;
        protected internal virtual void OnAutoLoadSVDXDataChanged()
        {
            // This RaisePropertyChanged overload also receives AutoLoadSVDXDataChanged, so the
            // dedicated event is raised through it rather than invoked here.
            this.RaisePropertyChanged("AutoLoadSVDXData", this.AutoLoadSVDXDataChanged, false);
        }

        #endregion

        /// <summary>
        /// Sets scope operation mode on scope view start.
        /// In RecordModeConfig_Local, u get the chance to transmit your config to the client first. YOU NEED TO HAVE ONE !. 
        /// Works only if you call ScopeViewStart(), FinishConfigLocal() and then ScopeViewStart() again. This will tell the client to start scoping in "ClientLocal"-mode. 
        /// To be precise, RecordModeConfig_Local means that you get the ConfigChanged() Event after ScopeViewStart() - in ClientStart-Mode you don’t. 
        /// Afterwards you recreate you config and call ScopeViewStart(). 
        /// Startmode Local means, that the config does not go to the target, the target is triggered to record by a button in its taskbar
        /// and the data, instead of a message box, also that the Date is store to he configured location.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategory("Record")]
        [ResourceDisplayName("ScopeProject.StartMode", null)]
        [ResourceDescription("ScopeProject.StartMode", null)]
        [Browsable(true)]
        [ReadOnly(true)]
        [TypeConverter(typeof(RunModeConverter))]
        [XmlIgnore]
        public RunMode StartMode
        {
            get { return this._startMode; }
            // Undoable like TriggerCount, but the validation step may also disconnect from the
            // target before the change is accepted.
            set
            {
                if (this._startMode != value)
                {
                    MeasurementCommand cmd = new MeasurementCommand(String.Format("{0}.StartMode <{1}->{2}>", Title, value, this._startMode), Namespace);
                    if (this.OnStartModeValidating(value))
                    {
                        cmd.PreValue = this._startMode;
                        cmd.SetValue = value;
                        cmd.UndoAction = (object preVal) =>
                        {
                            this.OnBeforeStartModeChanged();
                            this._startMode = (RunMode)preVal;
                            this.OnStartModeChanged();
                        };
                        cmd.RedoAction = (object setVal) =>
                        {
                            this.OnBeforeStartModeChanged();
                            this._startMode = (RunMode)setVal;
                            this.OnStartModeChanged();
                        };
                        this.OnBeforeStartModeChanged();
                        this._startMode = value;
                        this.OnStartModeChanged();

                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }
        /// <summary>
        /// TryDisconnect runs before any handler sees the value. If it fails, the change is
        /// refused; if it succeeds and a handler then cancels, the disconnect has already happened.
        /// Undo and redo do not come through here, so they never disconnect.
        /// </summary>
        protected internal virtual bool OnStartModeValidating(RunMode value)
        {
            if (!this.TryDisconnect())
            {
                return false;
            }

            ValidatingEventArgs validatingEventArgs = new ValidatingEventArgs(value);

            this.StartModeValidating?.Invoke(this, validatingEventArgs);
            return !validatingEventArgs.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> StartModeValidating;

        protected internal virtual void OnBeforeStartModeChanged()
        {
            this.RaisePropertyChanging("StartMode");
        }
        public event EventHandler StartModeChanged;
       
        #endregion

        #region Manage events

        #region ElementUpdateHandler

        /// <summary>
        /// Counter paired with the dictionary below, which maps int keys to element-update
        /// handlers; it starts at 1.
        /// </summary>
        private int _ElementUpdateHandlerIdx = 1;
        private Dictionary<int, ProjectObserver.ElementUpdateHandler> _ElementUpdateHandler = new Dictionary<int, ProjectObserver.ElementUpdateHandler>();
        #endregion ElementUpdateHandler

        #region DataChangeHandler

        /// <summary>
        /// Counter paired with the dictionary below, which maps int keys to data-change handlers;
        /// it starts at 1.
        /// </summary>
        private int _DataChangedHandlerIdx = 1;
        private Dictionary<int, ProjectObserver.DataChangeHandler> _DataChangeHandler = new Dictionary<int, ProjectObserver.DataChangeHandler>();

        #endregion
        #endregion

        #region ScopeProject

        /// <summary>
        /// Allow the opriginal copy open an binary file for reading
        /// </summary>
        public DelTryGetFilePath TryGetFilePath;

        /// <summary>
        /// Neither constructor creates these two semaphores or triggerExportCancel, so they remain
        /// null until something assigns them.
        /// </summary>
        private SemaphoreSlim triggerExportSync;
        private SemaphoreSlim svdxTriggerExportSync;
        private CancellationTokenSource triggerExportCancel;
       
        /// <summary>
        /// A const, so the value 3 is fixed at compile time wherever it is used.
        /// </summary>
        private const int MaxParallelTriggerExports = 3;
        #endregion
    }
}
