/*
 * Base for all chart types: it holds display settings such as width, resolution, colors, graphics
 * library and mouse mode, and ties them to change notification and the undo/redo manager. Most
 * settable properties follow one pattern: return if unchanged, let a validating event cancel,
 * raise PropertyChanging, store, then raise the changed event and PropertyChanged. The undoable
 * ones also append a MeasurementCommand whose undo and redo actions repeat those steps. Derived
 * charts supply data handling through the abstract members. SuspendGetData defers display starts
 * and refreshes, and a DisplayWidth change stops a live display, pushes the width, then restarts
 * or redraws.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Threading;
using System.Xml.Serialization;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.LayerControlModels;
using TwinCAT.Measurement.Scope.API.Properties;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.ScopeClient;
using TwinCAT.Scope2.Tools;
using MessageEventArgs = TwinCAT.Measurement.ProjectBase.MessageEventArgs;

#pragma warning disable 1591

namespace TwinCAT.Measurement.Scope.API.Model
{
    public abstract partial class Chart : AnchorTimeBase, IRptCloneInformation
    {
        [XmlIgnore]
        public MarkerControlStyle RefControlStyle;

        /// <summary>
        /// Gibt an, ob das Chart nach dem Beenden des Arbeitsbereichs 
        /// neu gezeichnet werden muss.
        /// </summary>
        protected internal bool _RefreshAfterSuspend = false;

        /// <summary>
        /// Gibt an, ob das Display-Frame nach dem Beenden des Arbeitsbereichs neu 
        /// gestartet werden muss.
        /// </summary>
        protected internal bool _StartAfterSuspend = false;

        /// <summary>
        /// Gibt an, ob der Chart gerade arbeitet. 
        /// </summary>
        private bool _SuspendGetData = false;

        protected internal bool isLiveBeforeAcquisitionUpdate = false;

        protected internal long RecordTime;

        private string _UndoStackNamespace = null;

        public Chart()
        {
            // Fields are set directly here, so none of these assignments goes through validation,
            // change events or the undo stack.
            _LayerEndTimeRefreshMode = TimeRefreshMode.NoTime;
            // Plum marks a color as not yet chosen; InitDefault replaces it with the defaults, so
            // assigning Plum on purpose would be overwritten there.
            DisplayColor = Color.Plum;
            ForeColor = Color.Plum;
            _assignedCore = 0;
            _AutoStart = true;
            _masterChart = Guid.Empty;
            // The default width is a multiple of DisplayWidthMinimum, so it already satisfies the
            // rule that OnDisplayWidthValidating enforces on later changes.
            _defaultDisplayWidth = 100000000;
            _displayWidth = _defaultDisplayWidth;
            _resolution = 100;
            base.Suffix = ".svchart";
            this.Name = Properties.Resource.Chart_Chart_Chart;
            // The mouse mode is only set once the scope state is past Invalid. With no ZoomStyle,
            // `ZoomStyle?.YZoom == false` evaluates to false, so a chart without a zoom style
            // starts in PANNING_XY, and only an explicit YZoom of false gives PANNING_X.
            if (ScopeState > ScopeViewState.Invalid)
            {
                if (ZoomStyle?.YZoom == false)
                    _activeMouseMode = MouseModes.PANNING_X;
                else
                    _activeMouseMode = MouseModes.PANNING_XY;
            }
            // Assigning through the property runs OnGraphicLibraryChanged whenever the setting
            // differs from the GDI field default.
            if (ScopeProjectBase.UseUserSettings)
                GraphicLibrary = ScopeUserSettings.Instance.GeneralOptions.GraphicLibrary;
            InitDefault();
            this.SortPriority = 10;
        }

        /// <summary>
        /// The copy constructor sets only the sort priority itself and does not call InitDefault,
        /// so copied colors are not replaced by the defaults.
        /// </summary>
        public Chart(Chart org)
            : base(org)
        {
            this.SortPriority = 10;
        }

        /// <summary>
        /// Defaults to the enum's default value; derived charts override it to report their own
        /// mode.
        /// </summary>
        protected virtual scopeDisplayModes _DisplayMode
        {
            get { return default(scopeDisplayModes); }
        }

        [Browsable(false)]
        public virtual int ChannelDimensions
        {
            // One dimension per channel unless a derived chart overrides it.
            get { return 1; }
        }

        protected string UndoStackNamespace
        {
            get { return this._UndoStackNamespace; }
            // The incoming value is replaced: the namespace becomes "Namespace_Guid" when
            // Namespace is non-empty, otherwise null. When the result differs, the old stack is
            // removed from the UndoRedoManager before the new name is stored, so only one stack
            // per chart stays registered under its name.
            set
            {
                if (!string.IsNullOrEmpty(this.Namespace) || this.Namespace == "Empty")
                    value = String.Format("{0}_{1}", this.Namespace, this.Guid);
                else
                    value = null;

                if (value != this._UndoStackNamespace)
                {
                    if (this._UndoStackNamespace != null)
                        UndoRedoManager.Instance.RemoveStack(this._UndoStackNamespace);

                    this._UndoStackNamespace = value;
                }
            }
        }
    }

    public abstract partial class Chart
    {
        protected abstract ButtonsEnabled MasterButtons { get; }

        protected abstract ButtonsEnabled Buttons { get; }

        [XmlIgnore]
        [Browsable(false)]
        public abstract bool Connected { get; }

        [Browsable(false)]
        public abstract ChartType ChartType { get; }

        protected abstract void AddDataToChannel(DisplayFrameEventArgs.ChannelFrame frame, Direction direction, bool onlyDrawNewValues, long displayStartTime, long displayEndTime, Channel channel);

        protected abstract void AddDataToChannelLayer(DisplayFrameEventArgs.ChannelFrame frame, Direction direction, bool onlyDrawNewValues, long displayStartTime, long displayEndTime, ChannelLayer channelLayer);

        protected abstract long SetDisplayWidth(DisplayGroup displayGroup);

        protected internal abstract bool TryValidate(Channel ch);

        public abstract void GetDisplay();

        public abstract void Scroll(Direction direction, long shifttime);

        public abstract void RenewDisplay();

        public abstract Tuple<long, object> GetAcquisitionData(long timestamp, Acquisition acquisition);

        public abstract void HighlightTriggerGroup(TriggerGroup triggerGroup);
    }

    #region Member
    public abstract partial class Chart
    {
        [XmlIgnore]
        [Browsable(false)]
        public bool SuspendGetData
        {
            get { return this._SuspendGetData; }
            // Suspending only clears the refresh flag, so stale requests are not replayed. On
            // resume a pending start takes precedence over a pending refresh, because StartDisplay
            // already rebuilds the display, and both flags are cleared afterwards so neither runs
            // twice.
            set
            {
                if (value != this._SuspendGetData)
                {
                    this._SuspendGetData = value;
                    if (this._SuspendGetData)
                    {
                        // make sure if no calls were sent to TcAdsScope during suspension
                        _RefreshAfterSuspend = false;
                    }
                    else
                    {
                        if (_StartAfterSuspend == true)
                        {
                            StartDisplay();
                            _StartAfterSuspend = false;
                            _RefreshAfterSuspend = false;
                        }
                        else if (_RefreshAfterSuspend == true)
                        {
                            RefreshAfterSuspend();
                            _RefreshAfterSuspend = false;
                        }
                    }

                    // The overview chart is kept in the same suspension state as its parent, so it
                    // neither fetches data while the parent is suspended nor stays suspended after
                    // it.
                    var ov = this.OverviewChart;
                    if (ov != null)
                        ov.SuspendGetData = _SuspendGetData;
                }
            }
        }

        /// <summary>
        /// Recomputes the layer display width before requesting the display, so GetDisplay works
        /// with the current width.
        /// </summary>
        protected virtual void RefreshAfterSuspend()
        {
            this.SetLayerDisplayWidth();
            GetDisplay();
        }

        protected internal OverviewChart OverviewChart
        {
            get
            {
                // Returns the first OverviewChart among the direct sub members, or null when there
                // is none.
                return SubMember.OfType<OverviewChart>().FirstOrDefault();
            }
        }

        protected ChartZoomStyle ZoomStyle
        {
            get
            {
                // Yields null when there is no ChartStyle, or when the style has no ChartZoomStyle
                // child.
                var style = Style;
                if (style == null) return null;
                return style.SubMember.OfType<ChartZoomStyle>().FirstOrDefault();
            }
        }

        protected internal IEnumerable<Channel> Channels
        {
            get
            {
                // Enumerated lazily, axis group by axis group. Only channels that are direct
                // children of an AxisGroup are returned, in sub member order.
                foreach (var axisGroup in SubMember.OfType<AxisGroup>())
                {
                    foreach (var axis in axisGroup.SubMember.OfType<Channel>())
                    {
                        yield return axis;
                    }
                }
            }
        }

        [XmlIgnore]
        [Browsable(false)]
        public ChartStyle Style
        {
            get
            {
                // Returns the first sub member that is a ChartStyle, cast to that type.
                return (ChartStyle)subMember.Find(delegate(MeasurementMemberBase x) { return x is ChartStyle; });
            }
        }

        internal IEnumerable<AxisGroup> AxisGroups
        {
            get
            {
                return SubMember.OfType<AxisGroup>();
            }
        }
    }

    public abstract partial class Chart
    {
        GraphicLibrary _GraphicLibrary = Scope2.Communications.GraphicLibrary.GDI;

        [XmlIgnore]
        [Browsable(false)]
        public GraphicLibrary GraphicLibrary
        {
            get { return this._GraphicLibrary; }
            set
            {
                if (value != this._GraphicLibrary)
                {
                    this._GraphicLibrary = value;
                    OnGraphicLibraryChanged();
                }
            }
        }

        /// <summary>
        /// Only a switch to GDI is checked. It walks AxisGroup, Channel, DynamicStyleContainer and
        /// DynamicStyle, and raises one warning if any dynamic style has the Colored or Dashed bit
        /// set, since GDI ignores those line states.
        /// </summary>
        protected virtual void OnGraphicLibraryChanged()
        {
            if (GraphicLibrary == GraphicLibrary.GDI) 
            {
                if(SubMember.OfType<AxisGroup>().
                    SelectMany(x => x.SubMember.OfType<Channel>()).
                    SelectMany(x => x.SubMember.OfType<DynamicStyleContainer>()).
                    SelectMany(x => x.SubMember.OfType<DynamicStyle>()).
                    Any(x => ((x.Linestate & Linestate.Colored) != 0) || ((x.Linestate & Linestate.Dashed) != 0))){
                    RaiseMessage(Properties.Resource.Chart_OnGraphicLibraryChanged_Colored_and_Dashed_Linestates_are_ignored_if_GDI__Library_is_selected_, MessageEventArgs.MessageType.Warning);
                }
            }
        }
    }

    public abstract partial class Chart
    {
        private protected virtual VisibleChartStyleProperties ChartStyleProperties => VisibleChartStyleProperties.Default;

        /// <summary>
        /// Do not use this in <see cref="Chart(Chart)"/> 
        /// but <see cref="InitDefault"/> or <see cref="ChartStyleProperties"/>.
        /// </summary>
        private protected virtual void InitDefault()
        {
            // When user settings are being initialised, the colors are left alone; otherwise only
            // colors still holding the Plum marker are replaced by the defaults.
            if (!ScopeProjectBase.InitUserSettings)
            {
                if (DisplayColor == Color.Plum)
                    DisplayColor = DefaultDisplayColor;
                if (ForeColor == Color.Plum)
                    ForeColor = DefaultForeColor;
            }
        }

        #region ScopeProjectBase

        private bool _hasPanel = true;

        [ReadOnly(true)]
        [Browsable(false)]
        [XmlIgnore]
        public bool HasPanel
        {
            get { return _hasPanel; }
            set
            {
                if (_hasPanel != value)
                {
                    _hasPanel = value;
                }
            }
        }
        #endregion ScopeProjectBase
    }

    public abstract partial class Chart
    {
        private Mutex _MasterChartUpdatesMutex = new Mutex();

        private int _assignedCore;

        private Guid _masterChart;

        private Chart _cMasterChart = null;

        private long _defaultDisplayWidth;

        private bool _AutoStart;

        private bool _ShowImageChart;

        private long _positionAbsolute;

        private long _positionOffset;

        private long _startTime;

        private long _prevEndTime;

        private long _endTime;

        [XmlIgnore]
        protected virtual string ChannelHelpString => HelpString;

        [XmlIgnore]
        protected virtual string AxisHelpString => HelpString;

        /// <summary>
        /// Image markers are allowed by default; derived charts can override this to forbid them.
        /// </summary>
        protected virtual bool CanContainsImageMarker => true;

        private Color _ForeColor;

        private bool _canCopyToClipboard = false;

        private LayerLicenseState _LoadedLayerLicenseState;

        private bool _IsUpdating;

        private bool _IsRptClone;

        private Guid _CloneAncestorGuid;

        private bool _CanUseCurveCreator;

        private long _LayerEndTimestamp;

        private MeasurementMemberBase _LayerEndConnectedTimeMember;

        private Guid _LayerEndConnectedTimeMemberGuid;

        private int _LayerEndTriggerGroupOffset;

        private TimeRefreshMode _LayerEndTimeRefreshMode;

        private long _LayerLength;

        protected internal bool SetPositionBYDisplayFrame;

        protected bool SuppressRefreshLayer;

        protected int SuppressRefreshCount;

        /// <summary>
        /// Lock object and counter for suppressing layer refreshes; derived charts use them to
        /// serialise refresh work.
        /// </summary>
        protected object RefreshLayerLock = new object();
    }
    #endregion

    #region Externe Kommandosynchronisation

    public abstract partial class Chart
    {
        private ExternalCommandMonitor _externalCmdSync;

        /// <summary>
        /// Steht nur zur internen Verwendung zur Verfügung
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        // ReSharper disable once InconsistentNaming
        internal ExternalCommandMonitor ExternalCmdSync
        {
            get { return _externalCmdSync; }
            set { _externalCmdSync = value; }
        }

        /// <summary>
        /// Default timeout value for external command synchronisation; it can be changed through
        /// ExternalCmdSyncTimeout.
        /// </summary>
        private int _externalCmdSyncTimeout = 250;

        /// <summary>
        /// Steht nur zur internen Verwendung zur Verfügung
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        // ReSharper disable once InconsistentNaming
        internal int ExternalCmdSyncTimeout
        {
            get { return _externalCmdSyncTimeout; }
            set { _externalCmdSyncTimeout = value; }
        }
    }
    #endregion

    #region Zoom and Pan

    public abstract partial class Chart
    {
        /// <summary>
        /// Both flags are reset by OnDisplayWidthChanged, so a width change ends any pan or zoom
        /// state.
        /// </summary>
        private bool panningActive = false;
        private bool zoomActive = false;
    }
    #endregion

    public abstract partial class Chart
    {
        [XmlIgnore]
        [Browsable(false)]
        public VSToolWindowModelBase ChartSettingsModel;

        #region Events

        public event EventHandler ClearDisplay;

        public event EventHandler StatusTimesChanged;

        /// <summary>
        /// Occurs when the chart position will be changed.
        /// </summary>
        public event EventHandler<ChartTimePosEventArgs> ChartPositionChanged;

        public event EventHandler DoRescale;

        public event EventHandler<TriggerGroupContentChangedEventArgs> TriggerGroupBindingsChanged;

        public event EventHandler<MarkerContainerContentChangedEventArgs> MarkerContainerBindingsChanged;

        public event EventHandler<int> MaxMarkerImageSizeChanged;

        public event EventHandler DisplayFrameEnded;

        internal event EventHandler<string> AddedTriggerImage;

        public event EventHandler AddToMarkerWindow;

        internal event EventHandler<MarkerCollectionEventArgs> CollectAllMarker;

        /// <summary>
        /// The handler is copied to a local first, so a concurrent unsubscribe between the null
        /// check and the call cannot leave a null delegate to invoke.
        /// </summary>
        protected void RaiseDisplayFrameEnded()
        {
            var handler = DisplayFrameEnded;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raises the <see cref="ChartPositionChanged"/> event
        /// </summary>
        /// <param name="args">Contains the old, new and delta's of the sender.</param>
        protected void RaiseChartPositionChanged(ChartTimePosEventArgs args)
        {
            var handler = ChartPositionChanged;
            if (handler != null)
                handler(this, args);
        }

        int _ctcHandlerCount = 0;
        private object ctcEventLock = new object();
        private event EventHandler<CopyToClipboardArgs> _copyToClipboard;
        /// <summary>
        /// Custom accessors count add and remove calls under ctcEventLock. The count drives
        /// CanCopyToClipboard, so clipboard support is reported only while at least one subscriber
        /// is attached.
        /// </summary>
        public event EventHandler<CopyToClipboardArgs> CopyToClipboard
        {
            add
            {
                lock (ctcEventLock)
                {
                    CtcHandlerCount = CtcHandlerCount + 1;
                    _copyToClipboard += value;
                }
            }
            remove
            {
                lock (ctcEventLock)
                {
                    CtcHandlerCount = CtcHandlerCount - 1;
                    _copyToClipboard -= value;
                }
            }
        }

        private int CtcHandlerCount
        {
            get
            {
                return _ctcHandlerCount;
            }

            // The change hook fires only when the count actually changes, e.g. going from 0 to 1
            // enables copying and going from 1 to 0 disables it.
            set
            {
                if (_ctcHandlerCount != value)
                {
                    _ctcHandlerCount = value;
                    OnCtcHandlerCountChanged();
                }
            }
        }

        private void OnCtcHandlerCountChanged()
        {
            if (_ctcHandlerCount > 0)
            { // C2C support sets to available. but default false
                CanCopyToClipboard = true;
            }
            else
            { // CTC support NOT available. So overrides the value to default false
                CanCopyToClipboard = false;
            }
        }

        #endregion Events
    }

    public abstract partial class Chart
    {
        /// <summary>
        /// return the current chart position
        /// </summary>
        protected virtual long CurrentChartPosition
        {
            // The absolute position by default; derived charts may report another position.
            get { return PositionAbsolute; }
        }

        [XmlIgnore]
        [Browsable(false)]
        public RefreshChartScreen RefreshChartTimes
        {
            get { return this.refreshChartTimes; }
            set
            {
                if (this.refreshChartTimes != value)
                {
                    this.refreshChartTimes = value;
                }
            }
        }
        private RefreshChartScreen refreshChartTimes;

        /// <summary>
        /// Class used for requestion timing information from the project partners.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public delRecordTime GetRecordTime
        {
            get { return this._GetRecordTime; }
            // The same delegate is passed to every OverviewChart child, not just the first, so all
            // overview charts take their timing from the same source.
            set
            {
                this._GetRecordTime = value;
                foreach (var overview in SubMember.OfType<OverviewChart>())
                {
                    overview.GetRecordTime = value;
                }
            }
        }
        private delRecordTime _GetRecordTime;

        /// <summary>
        /// Class used for requestion image marker from the project partners.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public GetMarkerContainer GetMarkerContainerFromProject { get; set; }

        /// <summary>
        /// Class used for requestion TriggerGroup from the project partners.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public GetTriggerGroups GetTriggerGroupsFromProject { get; set; }

        [XmlIgnore]
        [Browsable(false)]
        public GetImageSpace GetMarkerImageSpace { get; set; }

        [XmlIgnore]
        [Browsable(false)]
        public DelContainsImageAcquisition ContainsImageAcquisition { get; set; }

        [XmlIgnore]
        [Browsable(false)]
        internal DelAcquistionByGuid _AcquisitionByGuid { get; set; }

        /// <summary>
        /// Returns null when no lookup delegate is assigned. The delegate is read into a local
        /// once, so it cannot become null between the check and the call.
        /// </summary>
        protected Acquisition AcquistionByGuid(Guid Guid)
        {
            var temp = this._AcquisitionByGuid;
            if (temp != null)
                return temp(Guid);
            else
                return null;
        }
    }

    public abstract partial class Chart
    {
        #region Live
        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategory("Operating", null)]
        [XmlIgnore]
        [Browsable(false)]
        public bool Live
        {
            get
            {
                return _live;
            }
            // Unlike the undoable properties, Live is changed without an undo command; a handler
            // of LiveValidating can still veto it.
            set
            {
                if (_live != value)
                {
                    if (OnLiveValidating(value))
                    {
                        OnBeforeLiveChanged();
                        _live = value;
                        OnLiveChanged();
                    }
                }
            }
        }
        private bool _live;

        protected internal virtual bool OnLiveValidating(bool value)
        {
            ValidatingEventArgs args = new ValidatingEventArgs(value);
            var handler = LiveValidating;
            if (handler != null)
                handler(this, args);
            // Returns true when no handler set Cancel, i.e. the new value may be applied.
            return !args.Cancel;
        }

        /// <summary>
        /// Called to validate the Scope's Live state
        /// </summary>
        public event EventHandler<ValidatingEventArgs> LiveValidating;

        protected internal virtual void OnBeforeLiveChanged()
        {
            this.RaisePropertyChanging("Live");
        }

        public event EventHandler LiveChanged;

        protected internal virtual void OnLiveChanged()
        {
            var handler = LiveChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
            this.RaisePropertyChanged("Live", false);

            // The markers are copied into a list first and then started or stopped according to
            // the new Live value, so every image marker in every marker container follows the
            // chart's live state.
            this.subMember.
                OfType<MarkerContainer>().
                SelectMany(x => x.SubMember.OfType<ImageMarker>()).
                ToList().ForEach(x => { if (this.Live) x.StartLivePlayback(); else x.StopLivePlayback(); });
        }

        #endregion Live

        #region UndoPossible
        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategory("Operating", null)]
        [ReadOnly(false)]
        [XmlIgnore]
        [Browsable(false)]
        public bool UndoPossible
        {
            get
            {
                return _undoPossible;
            }
            // The command is built before validation but used only if validation passes. The new
            // value is applied right away and then appended, so the stored command describes a
            // change that has already happened. The undo and redo actions unbox the stored object
            // back to bool and raise the same notifications as a direct set.
            set
            {
                if (_undoPossible != value)
                {
                    var cmd = new MeasurementCommand(String.Format("{0}.UndoPossible <{1}->{2}>", Title, value, _undoPossible), Namespace);
                    if (OnUndoPossibleValidating(value))
                    {
                        cmd.PreValue = _undoPossible;
                        cmd.SetValue = value;
                        cmd.UndoAction = preVal =>
                        {
                            OnBeforeUndoPossibleChanged();
                            _undoPossible = (bool)preVal;
                            OnUndoPossibleChanged();
                        };
                        cmd.RedoAction = setVal =>
                        {
                            OnBeforeUndoPossibleChanged();
                            _undoPossible = (bool)setVal;
                            OnUndoPossibleChanged();
                        };
                        OnBeforeUndoPossibleChanged();
                        _undoPossible = value;
                        OnUndoPossibleChanged();
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }
        private bool _undoPossible;

        protected internal virtual bool OnUndoPossibleValidating(bool value)
        {
            ValidatingEventArgs args = new ValidatingEventArgs(value);
            var handler = UndoPossibleValidating;
            if (handler != null)
                handler(this, args);
            return !args.Cancel;
        }

        /// <summary>
        /// Called to validate the Scope's UndoPossible state
        /// </summary>
        public event EventHandler<ValidatingEventArgs> UndoPossibleValidating;

        protected internal virtual void OnBeforeUndoPossibleChanged()
        {
            this.RaisePropertyChanging("UndoPossible");
        }

        public event EventHandler UndoPossibleChanged;

        protected internal virtual void OnUndoPossibleChanged()
        {
            var handler = UndoPossibleChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
            this.RaisePropertyChanged("UndoPossible", false);
        }
        #endregion UndoPossible

        #region RedoPossible
        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategory("Common", null)]
        [ReadOnly(false)]
        [XmlIgnore]
        [Browsable(false)]
        public bool RedoPossible
        {
            get
            {
                return _redoPossible;
            }
            set
            {
                // Same undoable pattern as UndoPossible: validate, apply with notifications, then
                // append a command whose actions restore the previous or set value.
                if (_redoPossible != value)
                {
                    var cmd = new MeasurementCommand(String.Format("{0}.RedoPossible <{1}->{2}>", Title, value, _redoPossible), Namespace);
                    if (OnRedoPossibleValidating(value))
                    {
                        cmd.PreValue = _redoPossible;
                        cmd.SetValue = value;
                        cmd.UndoAction = preVal =>
                        {
                            OnBeforeRedoPossibleChanged();
                            _redoPossible = (bool)preVal;
                            OnRedoPossibleChanged();
                        };
                        cmd.RedoAction = setVal =>
                        {
                            OnBeforeRedoPossibleChanged();
                            _redoPossible = (bool)setVal;
                            OnRedoPossibleChanged();
                        };
                        OnBeforeRedoPossibleChanged();
                        _redoPossible = value;
                        OnRedoPossibleChanged();
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }
        private bool _redoPossible;

        protected internal virtual bool OnRedoPossibleValidating(bool value)
        {
            ValidatingEventArgs args = new ValidatingEventArgs(value);
            var handler = RedoPossibleValidating;
            if (handler != null)
                handler(this, args);
            return !args.Cancel;
        }

        /// <summary>
        /// Called to validate the Scope's RedoPossible state
        /// </summary>
        public event EventHandler<ValidatingEventArgs> RedoPossibleValidating;

        protected internal virtual void OnBeforeRedoPossibleChanged()
        {
            this.RaisePropertyChanging("RedoPossible");
        }

        public event EventHandler RedoPossibleChanged;

        protected internal virtual void OnRedoPossibleChanged()
        {
            var handler = RedoPossibleChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
            this.RaisePropertyChanged("RedoPossible", false);
        }
        #endregion RedoPossible

        #region Resolution
        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategory("Operating", null)]
        [ReadOnly(false)]
        [XmlIgnore]
        [Browsable(false)]
        public uint Resolution
        {
            get
            {
                return _resolution;
            }
            // Undoable like the other settings; the boxed values are unboxed as uint in the undo
            // and redo actions, so the stored objects must stay of that type.
            set
            {
                if (_resolution != value)
                {
                    var cmd = new MeasurementCommand(String.Format("{0}.Resolution <{1}->{2}>", Title, value, _resolution), Namespace);
                    if (OnResolutionValidating(value))
                    {
                        cmd.PreValue = _resolution;
                        cmd.SetValue = value;
                        cmd.UndoAction = preVal =>
                        {
                            OnBeforeResolutionChanged();
                            _resolution = (uint)preVal;
                            OnResolutionChanged();
                        };
                        cmd.RedoAction = setVal =>
                        {
                            OnBeforeResolutionChanged();
                            _resolution = (uint)setVal;
                            OnResolutionChanged();
                        };
                        OnBeforeResolutionChanged();
                        _resolution = value;
                        OnResolutionChanged();
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }
        private uint _resolution;

        protected internal virtual bool OnResolutionValidating(uint value)
        {
            ValidatingEventArgs args = new ValidatingEventArgs(value);
            var handler = ResolutionValidating;
            if (handler != null)
                handler(this, args);
            return !args.Cancel;
        }

        /// <summary>
        /// Called to validate the Scope's Resolution
        /// </summary>
        public event EventHandler<ValidatingEventArgs> ResolutionValidating;

        protected internal virtual void OnBeforeResolutionChanged()
        {
            this.RaisePropertyChanging("Resolution");
        }

        public event EventHandler ResolutionChanged;

        protected internal virtual void OnResolutionChanged()
        {
            var handler = ResolutionChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
            this.RaisePropertyChanged("Resolution", false);
        }
        #endregion Resolution

        #region DisplayWidth
        /// <summary>
        /// Serves both as the smallest allowed display width and as its step: valid widths are 100,
        /// 200, 300 and so on.
        /// </summary>
        public const long DisplayWidthMinimum = 100;

        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategory("Operating", null)]
        [Browsable(false)]
        [XmlIgnore]
        public long DisplayWidth
        {
            get
            {
                return _displayWidth;
            }
            // An undo group is opened only when the scope is at least in Config state, not live,
            // and the old width is non-zero. executionTerminated is false after a normal run and
            // true after an exception, and it is passed to EndMultiCommand. Exceptions go to
            // Errorhandler and are not rethrown. IsUpdating is reset in finally on every path.
            set
            {
                if (_displayWidth != value)
                {
                    MeasurementMultiCommand mmcmd = null;
                    bool executionTerminated = true;
                    try
                    {
                        if (OnDisplayWidthValidating(value))
                        {
                            if (base.ScopeState >= ScopeViewState.Config
                                && !Live
                                && _displayWidth != 0)
                            {
                                mmcmd = AppendDisplayWidthCommand(_displayWidth, value);
                            }
                            IsUpdating = true;
                            OnBeforeDisplayWidthChanged();
                            _displayWidth = value;
                            OnDisplayWidthChanged();
                        }
                        executionTerminated = false;
                    }
                    catch (Exception ex)
                    {
                        executionTerminated = true;
                        base.Errorhandler(ex);
                    }
                    finally
                    {
                        if (mmcmd != null)
                        {
                            UndoRedoManager.Instance.EndMultiCommand(mmcmd, executionTerminated);
                            UndoPossible = true;
                            RedoPossible = false;
                        }
                        IsUpdating = false;
                    }
                }
            }
        }

        private long _displayWidth;

        /// <summary>
        /// Invalid widths are corrected by setting DisplayWidth again, which re-enters the setter,
        /// and this call returns false so the outer setter applies nothing itself. A value below
        /// 100, including zero or negative, becomes 100. Any other value rounds up to the next
        /// multiple, e.g. 250 becomes 250 + (100 - 50) = 300, while 300 passes on to the
        /// DisplayWidthValidating handlers.
        /// </summary>
        protected internal virtual bool OnDisplayWidthValidating(long value)
        {
            ValidatingEventArgs args = new ValidatingEventArgs(value);

            if (value < DisplayWidthMinimum)
            {
                args.Cancel = true;
                this.DisplayWidth = DisplayWidthMinimum;
                return !args.Cancel;
            }

            if (value % DisplayWidthMinimum != 0)
            {
                args.Cancel = true;
                this.DisplayWidth = value + (DisplayWidthMinimum - (value % DisplayWidthMinimum));

                return !args.Cancel;
            }

            var handler = DisplayWidthValidating;
            if (handler != null)
                handler(this, args);

            return !args.Cancel;
        }

        /// <summary>
        /// Called to validate the Scope's DisplayWidth
        /// </summary>
        public event EventHandler<ValidatingEventArgs> DisplayWidthValidating;

        /// <summary>
        /// Only the external handlers are asked, without the minimum and step rules. The result is
        /// inverted compared to OnDisplayWidthValidating: true means a handler cancelled.
        /// </summary>
        protected virtual bool RaiseDisplayWidthValidating(long value)
        {
            ValidatingEventArgs args = new ValidatingEventArgs(value);
            args.Cancel = false;

            var handler = DisplayWidthValidating;
            if (handler != null)
                handler(this, args);

            return args.Cancel;
        }


        protected internal virtual void OnBeforeDisplayWidthChanged()
        {
            this.RaisePropertyChanging("DisplayWidth");
        }

        public event EventHandler DisplayWidthChanged;

        protected void RaiseDisplayWidthChanged()
        {
            var handler = DisplayWidthChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Live is captured before StopDisplay, so RefreshAfterWidthChange knows whether to restart
        /// the display. The width is pushed only while connected. Afterwards the layer width is
        /// recomputed and the event raised, before marker time positions are refreshed against the
        /// new width.
        /// </summary>
        protected internal virtual void OnDisplayWidthChanged()
        {
            bool isLive = Live;
            if (isLive)
            {
                StopDisplay();
            }

            if (Connected)
                SetDisplayWidth();

            if (panningActive || zoomActive)
            {
                panningActive = false;
                zoomActive = false;
            }

            RefreshAfterWidthChange(isLive);

            SetLayerDisplayWidth();
            var handler = DisplayWidthChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);

            RefreshMarkerTimePosition();
            this.RaisePropertyChanged("DisplayWidth", false);
        }


        /// <summary>
        /// Restarts a display that was live when the width changed; otherwise it fetches the
        /// display once so it reflects the new width.
        /// </summary>
        protected internal virtual void RefreshAfterWidthChange(bool isLive)
        {
            // synchronize timing values etc. with TcAdsScope
            if (isLive)
            {
                StartDisplay();
            }
            else
            {
                // take over displaywidth
                GetDisplay();
            }
        }
        #endregion DisplayWidth


        #region ActiveMouseMode
        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategory("Operating", null)]
        [ReadOnly(false)]
        [Browsable(false)]
        [XmlIgnore]
        public MouseModes ActiveMouseMode
        {
            get
            {
                return _activeMouseMode;
            }
            // Undoable like Resolution; stored values are unboxed as MouseModes in the undo and
            // redo actions.
            set
            {
                if (_activeMouseMode != value)
                {
                    var cmd = new MeasurementCommand(String.Format("{0}.ActiveMouseMode <{1}->{2}>", Title, value, _activeMouseMode), Namespace);
                    if (OnActiveMouseModeValidating(value))
                    {
                        cmd.PreValue = _activeMouseMode;
                        cmd.SetValue = value;
                        cmd.UndoAction = preVal =>
                        {
                            OnBeforeActiveMouseModeChanged();
                            _activeMouseMode = (MouseModes)preVal;
                            OnActiveMouseModeChanged();
                        };
                        cmd.RedoAction = setVal =>
                        {
                            OnBeforeActiveMouseModeChanged();
                            _activeMouseMode = (MouseModes)setVal;
                            OnActiveMouseModeChanged();
                        };
                        OnBeforeActiveMouseModeChanged();
                        _activeMouseMode = value;
                        OnActiveMouseModeChanged();
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }
        protected MouseModes _activeMouseMode;

        /// <summary>
        /// Returns true when no ActiveMouseModeValidating handler cancelled the change.
        /// </summary>
        protected internal virtual bool OnActiveMouseModeValidating(MouseModes value)
        {
            ValidatingEventArgs args = new ValidatingEventArgs(value);
            var handler = ActiveMouseModeValidating;
            if (handler != null)
                handler(this, args);
            return !args.Cancel;
        }

        /// <summary>
        /// Called to validate the Scopes ActiveMouseMode
        /// </summary>
        public event EventHandler<ValidatingEventArgs> ActiveMouseModeValidating;

        protected internal virtual void OnBeforeActiveMouseModeChanged()
        {
            this.RaisePropertyChanging("ActiveMouseMode");
        }

        public event EventHandler ActiveMouseModeChanged;

        protected internal virtual void OnActiveMouseModeChanged()
        {

            var handler = ActiveMouseModeChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
            this.RaisePropertyChanged("ActiveMouseMode", false);
        }
        #endregion

    }

}
#pragma warning restore 1591
