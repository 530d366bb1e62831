using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Xml.Serialization;

using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.Charting.ChartingBase;
using TwinCAT.Scope2.ScopeClient;
using TwinCAT.Scope2.Tools;

namespace TwinCAT.Scope2.View.ScopeViewControlLib
{
    /// <summary>
    /// Class which represents a chart in the scope view.
    /// </summary>
    [Serializable()]
    public class ScopeViewControlChart : IDisposable, TwinCAT.Scope2.Communications.IScopeChart, IScopeStyled
    {

        /// <summary>
        /// Shared by every instance and never reset. Each construction takes the next number for
        /// the default name, so charts come up as "Chart (1)", "Chart (2)" and so on. The
        /// deserializing constructor also takes a number before it overwrites the name.
        /// </summary>
        static int Counter = 0;
        #region Fields
        /// <summary>
        /// Factory to build ChartControl. 
        /// Must be set, when deserialized. 
        /// This is not possible inside the ChartControl which holds the metadata.
        /// </summary>
        [NonSerialized()]
        private TwinCAT.Scope2.Charting.ChartingBase.ChartFactoryBase chartfactory;
        /// <summary>
        /// ChartPannel hosted in TabbedDocument which provides rendering area for charts.
        /// </summary>
        [NonSerialized()]
        private ScopeViewChartPannel chartPanel;
        /// <summary>
        /// Document window which hosts the ChartPannel.
        /// </summary>
        [NonSerialized()]
        private TD.SandDock.TabbedDocument tabbedDoc;
        /// <summary>
        /// Associated ScopeViewControl.
        /// </summary>
        [NonSerialized()]
        private ScopeViewControl parentScope;
        /// <summary>
        /// Cursor class with all related cursor settings including ScalingView.
        /// </summary>
        private CursorModule cursorModule;
        /// <summary>
        /// Manage adding and removing of channels to ScopeClient-Instance in overview-mode.
        /// </summary>
        [NonSerialized()]
        private TwinCAT.Scope2.ScopeClient.DisplayGroup displayGroupOverview;
        /// <summary>
        /// Manage adding and removing of channels to ScopeClient-Instance in normal-mode.
        /// </summary>
        [NonSerialized()]
        private TwinCAT.Scope2.ScopeClient.DisplayGroup displayGroup;
        /// <summary>
        /// CoreAssignment for Charting-ScopeServer.
        /// </summary>
        private int assignedCore;
        /// <summary>
        /// Name of the Chart.
        /// </summary>
        private string name;
        /// <summary>
        /// Style of the chart.
        /// </summary>
        private ChartStyle style;
        /// <summary>
        /// Master Chart. Scaleoperations will affect all other charts in ScopeView.
        /// </summary>
        private bool isMaster;
        /// <summary>
        /// GUID of the Master, if this is not Master Chart.
        /// </summary>
        private Guid masterChart;
        /// <summary>
        /// Operations for X-Axis.
        /// </summary>
        private ScopeViewControlXAxis xAxis;
        /// <summary>
        /// Y-Axes. Channel Containers.
        /// </summary>
        private EventList<ScopeViewControlYAxis> axes;
        /// <summary>
        /// Operations fot chart like zoom; display settings etc.
        /// </summary>
        private ChartOperating operating;
        /// <summary>
        /// Channels, which are connected to an ChannelDataEvent from ScopeClient.
        /// </summary>
        private EventList<ScopeViewControlChannel> connectedChannels = new EventList<ScopeViewControlChannel>();
        /// <summary>
        /// Channels, which are connected to an ChannelDataEvent from ScopeClient and have acquisation running.
        /// </summary>
        private EventList<ScopeViewControlChannel> enabledChannels = new EventList<ScopeViewControlChannel>();
        /// <summary>
        /// Type of display mode. 
        /// For example XT or YT mode.
        /// </summary>
        private scopeDisplayModes chartType;
        /// <summary>
        /// GUID of chart.
        /// </summary>
        private Guid guid;
        /// <summary>
        /// True, if the chart configuration has unsaved changes.
        /// </summary>
        private bool unsavedChanges;
        /// <summary>
        /// Custom metadata attached to the chart.
        /// </summary>
        private object tag;
        /// <summary>
        /// True, while the axes layout is rebuilt and incoming display frames are ignored.
        /// </summary>
        private bool suspendUpdate;
        /// <summary>
        /// Level of Title
        /// </summary>
        private int level;
        /// <summary>
        /// Sotting of Chart Display
        /// </summary>
        private int sortPriorty;

        /// <summary>
        /// Max buffer size for ringbuffer of chart channels.
        /// </summary>
        private uint maxResolution;
        #endregion

        #region private Constructors
        /// <summary>
        /// Inital constructor.
        /// </summary>
        /// <param name="displayMode">Control sending behaviour of ScopeClient.</param>
        private ScopeViewControlChart(scopeDisplayModes displayMode = scopeDisplayModes.XT)
        {


            // The axes list is created together with its ContentChanged subscription. Every axis
            // added later then registers its channel lists, and its channels reach
            // connectedChannels and enabledChannels.
            if (axes == null)
            {
                axes = new EventList<ScopeViewControlYAxis>();
                // This must be subscribed before any axis is added. Axes added earlier would not
                // have their channels in connectedChannels or enabledChannels.
                InternAxes.ContentChanged += this.InternAxes_ContentChanged;
            }
            else
            {
                axes.Clear();
            }
            if (cursorModule == null)
            {
                // cursorModule must exist before IsMaster is set below. Setting IsMaster flags
                // UnsavedChanges, and OnUnsavedChangesChanged dereferences cursorModule.
                cursorModule = new CursorModule();
            }
            style = new ChartStyle();
            style.DisplayOverwriteModeChanged += Style_DisplayOverwriteModeChanged;
            xAxis = new ScopeViewControlXAxis();
            operating = new ChartOperating();
            // The default name uses the shared counter. The deserializing constructor replaces
            // this name afterwards.
            name = string.Format("Chart ({0})", ++Counter);
            chartType = displayMode;
            guid = Guid.NewGuid();
            level = 2;
            sortPriorty = -1;
            // A value of -1 also replaces any invalid core assignment in the AssignedCore setter.
            assignedCore = -1;
            maxResolution = 120000;// 400s*300Hz
            // Goes through the property, so the new chart is a master and is flagged as having
            // unsaved changes. parentScope is still null here, so OnIsMasterChanged does not walk
            // any other charts.
            IsMaster = true;

            // Raise event if availability of Channel for acquisition changes. This hapen, when acquistion is set to default for example.
            this.EnabledChannels.ContentChanged += new EventHandler<EventList<ScopeViewControlChannel>.TCollection_Changed_EventArgs<ScopeViewControlChannel>>(EnabledChannels_ContentChanged);
        }

        /// <summary>
        /// Constructor for creating chart from scratch.
        /// </summary>
        /// <param name="parent">Parent of chart. Mostly ScopeViewControl.</param>
        /// <param name="chartBuilder">Factory which builds the chart controls.</param>
        /// <param name="displayMode">Control sending behaviour of ScopeClient.</param>
        internal ScopeViewControlChart(ScopeViewControl parent, ChartFactoryBase chartBuilder, scopeDisplayModes displayMode = scopeDisplayModes.XT)
            : this(displayMode)
        {
            this.chartfactory = chartBuilder;
            // Assigning the parent builds the whole GUI in OnParentScopeChanged: panel, tab
            // document, axis parents, layout and master synchronisation. chartfactory must already
            // be set at that point.
            ParentScope = parent;
            this.level = 2;
        }
        /// <summary>
        /// Constructor for initialize Chart from deserializer.
        /// </summary>
        /// <param name="chartBuilder">Factory which builds the chart controls.</param>
        /// <param name="ichart">Deserialized chart.</param>
        /// <param name="displayMode">Control sending behaviour of ScopeClient.</param>
        internal ScopeViewControlChart(ChartFactoryBase chartBuilder, TwinCAT.Scope2.Communications.IScopeChart ichart, scopeDisplayModes displayMode = scopeDisplayModes.XT)
            : this(displayMode)
        {
            // No parent is assigned here. The GUI is built only once ParentScope is set later.
            this.chartfactory = chartBuilder;
            // Property setters are used, so UnsavedChanges ends up true after loading.
            this.ChartType = ichart.ChartType;
            ((TwinCAT.Scope2.Communications.IScopeChart)this).CursorModule = ichart.CursorModule;
            // Replaces the counter-based default name taken by the base constructor.
            this.Name = ichart.Name;
            this.GUID = ichart.GUID;
            ((TwinCAT.Scope2.Communications.IScopeChart)this).Operating = ichart.Operating;
            ((TwinCAT.Scope2.Communications.IScopeChart)this).Style = ichart.Style;
            // XY charts keep the default X axis. Their X values come from the dependent X axis of
            // each XY axis.
            if (displayMode != scopeDisplayModes.XY)
            {
                ((TwinCAT.Scope2.Communications.IScopeChart)this).XAxis = ichart.XAxis;
            }
            // This must follow the Style assignment above. Otherwise the loaded style would
            // overwrite ScaleOnZoom again.
            if (displayMode == scopeDisplayModes.ARRAY)
            {
                //Is MinMax without XAxis. 
                ((TwinCAT.Scope2.Communications.IScopeChart)this).Style.ScaleOnZoom = false;
            }
            ((TwinCAT.Scope2.Communications.IScopeChart)this).YAxes = ichart.YAxes;
            ((TwinCAT.Scope2.Communications.IScopeChart)this).XYAxes = ichart.XYAxes;
            ((TwinCAT.Scope2.Communications.IScopeChart)this).AssignedCore = ichart.AssignedCore;
            ((TwinCAT.Scope2.Communications.IScopeChart)this).MaxResolution = ichart.MaxResolution;
            ((TwinCAT.Scope2.Communications.IScopeChart)this).IsMaster = ichart.IsMaster;
            ((TwinCAT.Scope2.Communications.IScopeChart)this).MasterChart = ichart.MasterChart;
            this.level = 2;
            // Assigned to the field, so SortPriorityChanged is not raised.
            this.sortPriorty = ichart.SortPriority;
        }
        #endregion

        internal ScopeViewChartPannel ChartPanel
        {
            get { return chartPanel; }
        }
        /// <summary>
        /// Reference to chart(detail)-Control which directly belongs to this chart-class.
        /// </summary>
        internal ChartControl ChartControl
        {
            // Needs chartPanel, which exists only after ParentScope has been assigned.
            get { return chartPanel.ChartControl; }
        }
        /// <summary>
        /// Reference to chart(overview)-Control which directly belongs to this chart-class.
        /// </summary>
        internal ChartControl ChartControlOverview
        {
            get { return chartPanel.ChartControlOverview; }
        }

        /// <summary>
        /// <inheritdoc />
        /// </summary>
        [XmlIgnore()]
        public ScopeViewControl ParentScope
        {
            get { return parentScope; }
            internal set
            {
                // Only a different scope rebuilds the GUI. Assigning the same scope again has no
                // effect.
                if (parentScope != value)
                {
                    parentScope = value;
                    OnParentScopeChanged();
                }
            }
        }

        internal event EventHandler ParentScopeChanged;
        /// <summary>
        /// Is raised if parent has changed.
        /// </summary>
        protected internal virtual void OnParentScopeChanged()
        {
            // The display mode picks the panel class: YT, override and array use
            // ScopeViewChartPannel, XY uses the XY panel. Any other mode leaves chartPanel
            // unassigned.
            if (this.chartType == scopeDisplayModes.XT || this.ChartType == scopeDisplayModes.YTOverwrite)
            {
                // SingleLine-Chart or Overwrite (A new value overwrites the previous value)
                chartPanel = new ScopeViewChartPannel(this);
            }
            else
                if (chartType == scopeDisplayModes.XY)
                {
                    chartPanel = new ScopeViewChartXYPannel(this);
                }
                else
                    if (chartType == scopeDisplayModes.ARRAY)
                    {
                        //max, min and value inclusive time per pixel
                        chartPanel = new ScopeViewChartPannel(this);
                    }

            this.chartPanel.MouseClick += chartPanel_MouseClick;
            //Apending documentwindow to parent
            tabbedDoc = new TD.SandDock.TabbedDocument(parentScope.SandDockManager, chartPanel, name);
            // The tab shares the chart GUID. OnNameChanged, Show and Dispose find the tab through
            // SandDockManager.FindControl(guid), and OnGUIDChanged keeps the two in step.
            this.tabbedDoc.Guid = guid;
            this.tabbedDoc.PersistState = true;    // Changed through settings. Persist state (control-state) hold content consistently.
            this.tabbedDoc.AllowClose = false;
            this.tabbedDoc.Open();
            this.ChartControl.TitleLabel.DrawStringFormat.Alignment = StringAlignment.Center;
            // Keeps the title font family and size and only makes the title bold.
            this.ChartControl.TitleLabel.Font = new Font(ChartControl.TitleLabel.Font.FontFamily, ChartControl.TitleLabel.Font.Size, FontStyle.Bold);
            // Axes restored by the deserializing constructor have no parent chart yet. XY axes
            // also need the parent on their dependent X axis.
            for (int i = 0; i < this.Axes.Count; i++)
            {
                if (this.Axes[i] is ScopeViewControlXYAxis)
                {
                    ((ScopeViewControlXYAxis)this.Axes[i]).DependentXAxis.ParentChart = this;
                }
                this.Axes[i].ParentChart = this;
            }
            //Must apply other Initialize behavior
            operating.ParentChart = this;
            style.ParentChart = this;
            xAxis.ParentChart = this;
            //Axes dont notify for its content. This must do ScopeViewControlChart.
            SetAxesLayout();
            cursorModule.ParentChart = this;
            if (ParentScopeChanged != null) { ParentScopeChanged(this, EventArgs.Empty); }

            //ScopeClient.BindChannel() has thread context problems, if it is executed to early. So it is executed in SetCongiguration()
            if (parentScope.State >= ScopeViewControlStates.CONNECTED)
            {
                // SetSendGroup needs parentScope.ScopeClient and the panel built above.
                SetSendGroup();
            }

            //Must be occur after chart-gui is created to controll scroll behaviour.
            this.operating.DisplayWidth = style.BaseTime;

            //These event raised by chartOperating. When display width is modified within ChartControl it will be synced.
            this.operating.DisplayWidthChanged += ChartOperating_DisplayWidthChanged;

            //These event raised by chartOperating. When display position is modified within ChartControl it will be synced.
            this.operating.PositionAbsoluteChanged += Operating_PositionAbsoluteChanged;

            // Subscribed only once a parent exists. The handlers use ParentScope.Charts and
            // ChartPanel, so master changes made in the deserializing constructor do not run them.
            this.MasterChartChanged += ScopeViewControlChart_MasterChartChanged;
            this.IsMasterChanged += ScopeViewControlChart_IsMasterChanged;

            // Width synchronisation runs in both directions. Charts following this one take its
            // width, and if this chart follows another one it takes the master's width.
            foreach (ScopeViewControlChart chart in parentScope.Charts)
            {
                TimeSpan newSpan;
                // DisplayWidth is in 100 ns ticks. It goes through the TimeToDHMSF text form with
                // ":000" appended and is parsed back. A width is copied only when that parse
                // succeeds.
                if (this.GUID == chart.masterChart &&
                    TimeNDateConversions.TryParseTimespan(TimeNDateConversions.TimeToDHMSF(new TimeSpan(this.ChartOperating.DisplayWidth)) + ":000", out newSpan))
                {
                    chart.ChartOperating.DisplayWidth = newSpan.Ticks;
                }
                if (this.masterChart == chart.GUID &&
                    TimeNDateConversions.TryParseTimespan(TimeNDateConversions.TimeToDHMSF(new TimeSpan(chart.ChartOperating.DisplayWidth)) + ":000", out newSpan))
                {
                    this.ChartOperating.DisplayWidth = newSpan.Ticks;
                }
            }
        }

        private void chartPanel_MouseClick(object sender, MouseEventArgs e)
        {

        }

        /// <summary>
        /// <inheritdoc />
        /// </summary>
        public CursorModule CursorModule
        {
            get { return cursorModule; }
            set
            {
                // Takes the given instance itself. The IScopeChart setter wraps the value in a new
                // CursorModule instead.
                if (cursorModule != value)
                {
                    cursorModule = value;
                    OnCursorModuleChanged();
                }
            }
        }

        /// <summary>
        /// Is raised if CursorModule has changed.
        /// </summary>
        public event EventHandler CursorModuleChanged;
        /// <summary>
        /// Is raised if CursorModule has changed.
        /// </summary>
        protected internal virtual void OnCursorModuleChanged()
        {
            if (CursorModuleChanged != null)
            {
                CursorModuleChanged(this, EventArgs.Empty);
            }
        }


        /// <summary>
        /// <inheritdoc />
        /// </summary>
        public IEnumerable<ScopeViewControlChannel> Channels
        {
            get
            {
                // Evaluated lazily on each enumeration: axes in list order, then channels in axis
                // order. It is not a snapshot.
                foreach (ScopeViewControlYAxis chart in Axes)
                {
                    foreach (ScopeViewControlChannel channel in chart.Channels)
                    {
                        yield return channel;
                    }
                }
            }
        }

        /// <summary>
        /// Count of all Channels availible in the chart.
        /// </summary>
        [XmlIgnore()]
        public int ChannelCount
        {
            get
            {
                int count = 0;
                // Counts all channels, including those with acquisition disabled.
                foreach (ScopeViewControlYAxis axis in axes)
                {
                    count += axis.Channels.Count;
                }
                return count;
            }
        }

        /// <summary>
        /// Gets number of channels with activated acquisition.
        /// </summary>
        [XmlIgnore()]
        public int EnabledChannelCount
        {
            get
            {
                int count = 0;
                foreach (ScopeViewControlYAxis axis in axes)
                {
                    count += axis.EnabledChannelCount;
                }
                return count;
            }
        }
        /// <summary>
        /// Client for connecting to Scopeserver in overview mode.
        /// </summary>
        internal TwinCAT.Scope2.ScopeClient.DisplayGroup DisplayGroupOverview
        {
            get { return displayGroupOverview; }
            set
            {
                if (displayGroupOverview != value)
                {
                    displayGroupOverview = value;
                    OnDisplayGroupOverviewChanged();
                }
            }

        }
        /// <summary>
        /// Is raised, if display-Client  has changed.
        /// </summary>
        public event EventHandler DisplayGroupOverviewChanged;
        /// <summary>
        /// Is raised, if display-Client has changed.
        /// </summary>
        protected internal virtual void OnDisplayGroupOverviewChanged()
        {
            // The overview group always ignores the trigger, whichever group is assigned.
            displayGroupOverview.IgnoreTrigger = true;
            if (DisplayGroupOverviewChanged != null) { DisplayGroupOverviewChanged(this, EventArgs.Empty); }
        }
        /// <summary>
        /// Client for connecting to Scopeserver in normal mode.
        /// </summary>
        internal TwinCAT.Scope2.ScopeClient.DisplayGroup DisplayGroup
        {
            get { return displayGroup; }
            set
            {
                if (displayGroup != value)
                {
                    displayGroup = value;
                    OnDisplayGroupChanged();
                }
            }
        }
        internal event EventHandler DisplayGroupChanged;
        /// <summary>
        /// Is raised if display-cklient has changed.
        /// </summary>
        protected internal virtual void OnDisplayGroupChanged()
        {
            // Every newly attached group receives the chart's current core assignment.
            displayGroup.Core = assignedCore;
            if (parentScope != null)
            {
                //Init chart with start time and end time. Otherwise this info is loaded after the first displayframe which cause high cpu load.
                operating.StartTime = displayGroup.RecordStartTime;
                operating.EndTime = displayGroup.EndTime;
                // The absolute position is the record start plus the group's relative position.
                operating.PositionAbsolute = displayGroup.RecordStartTime + displayGroup.Position;
            }
            if (DisplayGroupChanged != null) { DisplayGroupChanged(this, EventArgs.Empty); }
        }
        /// <summary>
        /// <inheritdoc />
        /// </summary>
        public int AssignedCore
        {
            get { return assignedCore; }
            set
            {
                if (assignedCore != value)
                {
                    // Values of 2^ProcessorCount or more do not fit in ProcessorCount bits and are
                    // reset to -1. With 4 processors, 0 to 15 are kept and 16 becomes -1.
                    if (value >= Math.Pow(2, Environment.ProcessorCount)) // if value is higher than existed cores
                    {
                        value = -1;
                        // Without a parent, for example during deserialization, the value is reset
                        // without a warning.
                        if (parentScope != null)
                        {
                            parentScope.Errorhandler( new System.Exception(string.Format("Assigned cores for chart \"{0}\" are invalid. Restoring default.", this.Title)), ErrorType.Warning);
                        }
                    }
                    assignedCore = value;
                    OnAssignedCoreChanged();
                }
            }
        }

        /// <summary>
        /// Is raised if the core assignment has changed.
        /// </summary>
        public event EventHandler AssignedCoreChanged;
        /// <summary>
        /// Is raised if the core assignment has changed.
        /// </summary>
        protected internal virtual void OnAssignedCoreChanged()
        {
            // Any change counts as unsaved, including changes made while loading.
            this.UnsavedChanges = true;
            if (this.displayGroup != null)
            {
                displayGroup.Core = AssignedCore;
            }
            if (AssignedCoreChanged != null) { AssignedCoreChanged(this, EventArgs.Empty); }
        }

        /// <summary>
        /// <inheritdoc />
        /// </summary>
        public string Name
        {
            get { return name; }
            set
            {
                if (name != value)
                {
                    name = value;
                    OnNameChanged();
                }
            }
        }
        /// <summary>
        /// Is raised if the name of the chart has changed.
        /// </summary>
        public event EventHandler NameChanged;
        /// <summary>
        /// Is raised if the name of the chart has changed.
        /// </summary>
        protected virtual void OnNameChanged()
        {
            if (this.parentScope != null)
            {
                // The tab is found by chart GUID. Both its name and its tab text follow the chart
                // name.
                TD.SandDock.DockControl dock = parentScope.SandDockManager.FindControl(guid);
                if (dock != null)
                {
                    dock.Name = this.name;
                    dock.TabText = dock.Name;
                }

                //ChartControl can be null, when name changed without ChartControl-reference.
                if (this.ChartControl != null)
                {
                    ChartControl.TitleLabel.Text = name;
                }
            }

            // Title is the same as Name, so TitleChanged is raised together with NameChanged.
            UnsavedChanges = true;
            if (NameChanged != null) { NameChanged(this, EventArgs.Empty); }
            if (TitleChanged != null) { TitleChanged(this, EventArgs.Empty); }
        }

        /// <summary>
        /// <inheritdoc />
        /// </summary>
        [Browsable(true)]
        public ChartStyle Style
        {
            get { return style; }
            set
            {
                if (style != value)
                {
                    // The old style is unsubscribed before the new one is hooked. This keeps
                    // Style_DisplayOverwriteModeChanged wired to exactly the current style.
                    style.DisplayOverwriteModeChanged -= Style_DisplayOverwriteModeChanged;
                    style = value;
                    style.DisplayOverwriteModeChanged += Style_DisplayOverwriteModeChanged;
                    OnStyleChanged();
                }
            }
        }
        /// <summary>
        /// Is raised if style has changed.
        /// </summary>
        public event EventHandler StyleChanged;
        /// <summary>
        /// Is raised if style has changed.
        /// </summary>
        protected internal virtual void OnStyleChanged()
        {
            if (StyleChanged != null) { StyleChanged(this, EventArgs.Empty); }
        }
        /// <summary>
        /// <inheritdoc />
        /// </summary>
        public bool IsMaster
        {
            get { return isMaster; }
            set
            {
                if (isMaster != value)
                {
                    isMaster = value;
                    UnsavedChanges = true;
                    OnIsMasterChanged();
                }
            }
        }

        /// <summary>
        /// Is raised if chart is set or unset as Master.
        /// </summary>
        public event EventHandler IsMasterChanged;
        /// <summary>
        /// Is raised if chart is set or unset as Master.
        /// </summary>
        protected internal virtual void OnIsMasterChanged()
        {
            if (IsMasterChanged != null) { IsMasterChanged(this, EventArgs.Empty); }
            // When a chart stops being master, every chart that followed it gets MasterChart =
            // Guid.Empty. Through the MasterChart setter those charts become masters themselves.
            if (!IsMaster && parentScope != null)
            {
                foreach (ScopeViewControlChart chart in parentScope.Charts)
                {
                    if (this.GUID == chart.MasterChart)
                    {
                        chart.MasterChart = Guid.Empty;
                    }
                }
            }
        }
        /// <summary>
        /// <inheritdoc />
        /// </summary>
        public Guid MasterChart
        {
            get { return masterChart; }
            set
            {
                if (masterChart != value)
                {
                    masterChart = value;
                    UnsavedChanges = true;
                    // An empty master GUID means the chart is a master, and any other GUID makes
                    // it a follower. IsMasterChanged is therefore raised before
                    // MasterChartChanged.
                    if (value == Guid.Empty)
                    {
                        IsMaster = true;
                    }
                    else
                    {
                        IsMaster = false;
                    }
                    OnMasterChartChanged();
                }
            }
        }
        /// <summary>
        /// Is raised if  master-chart has changed.
        /// </summary>
        public event EventHandler MasterChartChanged;
        /// <summary>
        /// Is raised if master-chart has changed.
        /// </summary>
        protected internal virtual void OnMasterChartChanged()
        {
            if (MasterChartChanged != null) { MasterChartChanged(this, EventArgs.Empty); }
        }
        /// <summary>
        /// <inheritdoc />
        /// </summary>
        public ScopeViewControlXAxis XAxis
        {
            get { return xAxis; }
        }
        /// <summary>
        /// Collection of axes. Concrete ScopeViewControlYAxis, ScopeViewControlXYAxis or ScopeViewControlArrayAxis depending on ChartType.
        /// </summary>
        internal EventList<ScopeViewControlYAxis> InternAxes
        {
            get { return axes; }
        }
        /// <summary>
        /// <inheritdoc />
        /// </summary>
        public ReadOnlyCollection<ScopeViewControlYAxis> Axes
        {
            get { return axes.AsReadOnly(); }
        }
        /// <summary>
        /// Registers or deregisters events for the channels of added or removed axes and keeps connected and enabled channels up to date.
        /// </summary>
        private void InternAxes_ContentChanged(object sender, EventList<ScopeViewControlYAxis>.TCollection_Changed_EventArgs<ScopeViewControlYAxis> e)
        {
            // An added axis hooks its channel lists. All of its channels go into
            // connectedChannels, but only those whose acquisition is not disabled go into
            // enabledChannels. Later changes arrive through the per-axis handlers below.
            foreach (ScopeViewControlYAxis add in e.Added)
            {
                add.InternChannels.ContentChanged += AxisChannels_ContentChanged;
                add.EnabledChannels.ContentChanged += AxisEnabledChannels_ContentChanged;
                add.Style.VisibleChanged += OnAxisVisibilityChanged;
                foreach (ScopeViewControlChannel addchannel in add.InternChannels)
                {
                    connectedChannels.Add(addchannel);
                    if (!addchannel.Acquisition.Disabled)
                    {
                        enabledChannels.Add(addchannel);
                    }
                }
            }
            // A removed axis is unhooked, and its channels leave both lists. Leaving
            // enabledChannels also detaches their visibility handler in
            // EnabledChannels_ContentChanged.
            foreach (ScopeViewControlYAxis remove in e.Removed)
            {
                remove.InternChannels.ContentChanged -= AxisChannels_ContentChanged;
                remove.EnabledChannels.ContentChanged -= AxisEnabledChannels_ContentChanged;
                remove.Style.VisibleChanged -= OnAxisVisibilityChanged;
                foreach (ScopeViewControlChannel remchannel in remove.InternChannels)
                {
                    connectedChannels.Remove(remchannel);
                    enabledChannels.Remove(remchannel);
                }
            }
        }
        private void AxisChannels_ContentChanged(object sender, EventList<ScopeViewControlChannel>.TCollection_Changed_EventArgs<ScopeViewControlChannel> e)
        {
            // Mirrors each axis's channel list into the chart-wide connectedChannels list.
            foreach (ScopeViewControlChannel add in e.Added) { this.connectedChannels.Add(add); }
            foreach (ScopeViewControlChannel remove in e.Removed) { this.connectedChannels.Remove(remove); }
        }
        private void AxisEnabledChannels_ContentChanged(object sender, EventList<ScopeViewControlChannel>.TCollection_Changed_EventArgs<ScopeViewControlChannel> e)
        {
            // Mirrors each axis's enabled list into the chart-wide enabledChannels list.
            foreach (ScopeViewControlChannel add in e.Added) { this.enabledChannels.Add(add); }
            foreach (ScopeViewControlChannel remove in e.Removed) { this.enabledChannels.Remove(remove); }
        }
        //used by marker
        internal EventList<ScopeViewControlChannel> ConnectedChannels
        {
            get { return connectedChannels; }
            set { connectedChannels = value; }
        }
        /// <summary>
        /// Collection of all enabled ScopeClientChannel with acquisition enabled.
        /// </summary>
        internal EventList<ScopeViewControlChannel> EnabledChannels
        {
            get { return enabledChannels; }
            set { enabledChannels = value; }
        }
        /// <summary>
        /// Only channels with enabled acquisition forward visibility changes. The handler is
        /// attached on entry and detached on exit.
        /// </summary>
        private void EnabledChannels_ContentChanged(object sender, EventList<ScopeViewControlChannel>.TCollection_Changed_EventArgs<ScopeViewControlChannel> e)
        {
            foreach (ScopeViewControlChannel remove in e.Removed)
            {
                remove.Style.VisibleChanged -= OnChannelVisibilityChanged;
            }
            foreach (ScopeViewControlChannel add in e.Added)
            {
                add.Style.VisibleChanged += OnChannelVisibilityChanged;
            }
        }
        /// <summary>
        /// <inheritdoc />
        /// </summary>
        public ChartOperating ChartOperating
        {
            get { return operating; }
            set
            {
                if (operating != value)
                {
                    operating = value;
                    OnOperatingChanged();
                }
            }
        }
        /// <summary>
        /// Is raised if display settings has changed.
        /// </summary>
        public event EventHandler OperatingChanged;
        /// <summary>
        /// Is raised if display settings has changed.
        /// </summary>
        protected internal virtual void OnOperatingChanged()
        {

            if (OperatingChanged != null) { OperatingChanged(this, EventArgs.Empty); }
        }
        /// <summary>
        /// <inheritdoc />
        /// </summary>
        public scopeDisplayModes ChartType
        {
            get { return chartType; }
            set
            {
                if (chartType != value)
                {
                    chartType = value;
                    OnChartTypeChanged();
                }
            }
        }
        /// <summary>
        /// Is raised if scopedislaymode has changedt..
        /// </summary>
        public event EventHandler ChartTypeChanged;
        /// <summary>
        /// Is raised if scopedislaymode has changedt..
        /// </summary>
        protected internal virtual void OnChartTypeChanged()
        {
            UnsavedChanges = true;
            if (ChartTypeChanged != null) { ChartTypeChanged(this, EventArgs.Empty); }
        }
        /// <summary>
        /// <inheritdoc />
        /// </summary>
        public Guid GUID
        {
            get { return guid; }
            set
            {
                if (guid != value)
                {
                    guid = value;
                    OnGUIDChanged();
                }
            }
        }
        /// <summary>
        /// Is raised if unique id has been changed.
        /// </summary>
        public event EventHandler GUIDChanged;
        /// <summary>
        /// Is raised if unique id has been changed.
        /// </summary>
        protected internal virtual void OnGUIDChanged()
        {
            UnsavedChanges = true;
            // tabbedDoc is null until a parent scope is set. Afterwards the tab GUID is kept equal
            // to the chart GUID.
            if (this.tabbedDoc != null)
            {
                this.tabbedDoc.Guid = guid;
            }
            if (GUIDChanged != null) { GUIDChanged(this, EventArgs.Empty); }
        }
        /// <summary>
        /// <inheritdoc />
        /// </summary>
        [XmlIgnore()]
        public bool UnsavedChanges
        {
            get { return unsavedChanges; }
            set
            {
                if (unsavedChanges != value)
                {
                    unsavedChanges = value;
                    OnUnsavedChangesChanged();
                }
            }
        }
        /// <summary>
        /// Is raised if a chart configuration change occurs.
        /// </summary>
        public event EventHandler UnsavedChangesChanged;
        /// <summary>
        /// Is raised if a chart configuration change occurs.
        /// </summary>
        protected internal virtual void OnUnsavedChangesChanged()
        {
            // Only true is passed up to the parent scope, so clearing the flag here never clears
            // the parent's flag. Both true and false are pushed down to the axes, the X axis and
            // the cursor module.
            if (this.parentScope != null && unsavedChanges)
            {
                parentScope.UnsafedChanges = true;
            }
            foreach (ScopeViewControlYAxis axis in axes)
            {
                axis.UnsavedChanges = unsavedChanges;
            }
            if (xAxis != null)
            { xAxis.UnsavedChanges = unsavedChanges; }
            cursorModule.UnsavedChanges = unsavedChanges;
            if (UnsavedChangesChanged != null) { UnsavedChangesChanged(this, EventArgs.Empty); }
        }
        /// <summary>
        /// <inheritdoc />
        /// </summary>
        [XmlIgnore()]
        public object Tag
        {
            get { return tag; }
            set
            {
                if (tag != value)
                {
                    tag = value;
                    OnTagChanged();
                }
            }
        }
        /// <summary>
        /// Is raised if the tag has changed.
        /// </summary>
        public event EventHandler TagChanged;
        /// <summary>
        /// Is raised if the tag has changed.
        /// </summary>
        protected internal virtual void OnTagChanged()
        {
            if (TagChanged != null) { TagChanged(this, EventArgs.Empty); }
        }

        #region Methods
        /// <summary>
        /// Add Group to ScopeClient and has made all needed bindings.
        /// </summary>
        internal void SetSendGroup()
        {

            //Register group within client
            int grouphandle = parentScope.ScopeClient.AddGroup(this.chartType);

            //all ChartTypes excepting ScopeDisplayModeArray sends the values with timestamps. Because of that channel bindung is the same.
            //But the array chart type is two dimensioal and the properties are different.
            int groupOverviewHandle;
            // The overview shows the whole record time, so override and XY charts get a plain YT
            // overview group. YT and array charts use their own mode for both groups.
            if (this.chartType == scopeDisplayModes.YTOverwrite || this.chartType == scopeDisplayModes.XY)
            {
                groupOverviewHandle = parentScope.ScopeClient.AddGroup(scopeDisplayModes.XT);
            }
            else
            {
                groupOverviewHandle = parentScope.ScopeClient.AddGroup(this.chartType);
            }

            //Registration has succesfull. Now a DisplayGroup is accessable.
            
            DisplayGroup = this.parentScope.ScopeClient.GetGroup(grouphandle);
            // The DisplayGroupOverview setter sets IgnoreTrigger. The DisplayGroup setter above
            // sets the core and the initial chart times.
            DisplayGroupOverview = this.parentScope.ScopeClient.GetGroup(groupOverviewHandle);



            //Configure displaygroups
            //Set configuration by chartgui.
            //Binding channels between clients and view
            //Chart resolution is used for calculation of needed samplecount for each displayframe in NormalView.
            //In OverwiewView resolution is set to record length automatically by ScopeClient.
            uint ChartResolution = GetChartResolution();

            // Only channels whose acquisition is not disabled are bound. Disabled channels receive
            // no frames.
            if (this.chartType == scopeDisplayModes.XT || this.chartType == scopeDisplayModes.YTOverwrite)
            {
               
                foreach (ScopeViewControlChannel channel in this.Channels)
                {
                    if (!channel.Acquisition.Disabled)
                    {
                        this.displayGroupOverview.BindChannel(channel.ScopeClientChannel);
                        this.displayGroup.BindChannel(channel.ScopeClientChannel);
                    }
                }
            }
            else if (this.chartType == scopeDisplayModes.XY)
            {
                // The explicit foreach cast requires every channel of an XY chart to be a
                // ScopeViewControlXYChannel, otherwise an InvalidCastException is thrown. The
                // overview binds X and Y as separate traces, while the normal group binds them as
                // a pair.
                foreach (ScopeViewControlXYChannel channelXY in this.Channels)
                {
                    if (!channelXY.Acquisition.Disabled)
                    {
                        displayGroupOverview.BindChannel(channelXY.ScopeClientChannel);
                        displayGroupOverview.BindChannel(channelXY.XClientChannel);
                        displayGroup.BindChannel(channelXY.XClientChannel, channelXY.ScopeClientChannel);
                    }
                }
            }
            else if (this.chartType == scopeDisplayModes.ARRAY)
            {
                foreach (ScopeViewControlChannel channel in this.Channels)
                {
                    if (!channel.Acquisition.Disabled)
                    {
                        displayGroupOverview.BindChannel(channel.ScopeClientChannel);
                        displayGroup.BindChannel(channel.ScopeClientChannel);
                    }
                }
            }

            // A single enabled valueOnly channel switches both groups to historical widths. This
            // check takes precedence over the chart type.
            if (enabledChannels.Any(c => c.Acquisition.DataAccess.TimeContext == DataAccessMode.TimeContextType.Historical))
            {
                displayGroupOverview.SetDisplayWidthHistorical(parentScope.Operating.RecordTime, ChartResolution);
                displayGroup.SetFrameWidthHistorical(operating.DisplayWidth, ChartResolution);
            }
            else if (this.chartType == scopeDisplayModes.XT || this.chartType == scopeDisplayModes.YTOverwrite)
            {
                //In Overview view, the displaywidth is meausured by recordtime and resolution
                displayGroupOverview.SetDisplayWidth(parentScope.Operating.RecordTime, ChartResolution);
                //In default view client uses chart settings.
                displayGroup.SetDisplayWidth(operating.DisplayWidth, ChartResolution);
            }
            else if (this.chartType == scopeDisplayModes.XY)
            {
                //In Overview view, the displaywidth is meausured by recordtime and resolution
                displayGroupOverview.SetDisplayWidth(parentScope.Operating.RecordTime, ChartResolution);
                //In default view client uses chart settings.
                displayGroup.SetXYDisplayWidth(operating.DisplayWidth, MaxResolution);
            }
            else if (this.chartType == scopeDisplayModes.ARRAY)
            {
                // Array charts set a frame width on the normal group only. Their overview group
                // gets no width here.
                displayGroup.SetFrameWidth(operating.DisplayWidth, ChartResolution);
            }




            //Bind displayframe and unexpected stop events to every group which has nessesary subscription.
            displayGroup.DisplayEvent += displayGroup_DisplayEvent;
            // Handlers are attached to the normal group only.
            displayGroup.LiveEvent += displayGroup_LiveEvent;
            displayGroup.UnexpectedStopEvent += displayGroup_UnexpectedStopEvent;
            if (SetSendGroudOccured != null)
            {
                // server in OverwiewView groups do not supporting events. 
                // Nevertheless the should be inited comparable to the default groups for XT and XYcharts. Thats why this case is excluded. 
                if (this.chartType == scopeDisplayModes.XT || this.chartType == scopeDisplayModes.YTOverwrite || this.chartType == scopeDisplayModes.XY)
                {
                    SetSendGroudOccured(this, EventArgs.Empty);
                }
            }
            //Chart has now configuration for diplayframes
            operating.RenewDisplay();
        }
        /// <summary>
        /// Gets Chart resolution by calculating the samples per pixels, which is needed.
        /// </summary>
        internal uint GetChartResolution()
        {
            // 1000 is used while no chart control exists. Otherwise the value is the client width
            // in pixels, so an 850-pixel-wide control gives 850, and a control with zero width
            // gives 0.
            uint ChartResolution = 1000;
            if (ChartControl == null)
            {
                return ChartResolution;
            }

            ChartResolution = (uint)(ChartControl.ClientRectangle.Width);
            return ChartResolution;

        }


        /// <summary>
        /// Is raised if eventhandler for group was set.
        /// </summary>
        public event EventHandler SetSendGroudOccured;

        /// <summary>
        /// Create new Chart for context of inserting known Channels to new axis.
        /// </summary>
        internal TwinCAT.Scope2.Charting.ChartingBase.Chart NewChart(int index)
        {
            TwinCAT.Scope2.Charting.ChartingBase.Chart newChart = null;
            // Only the Chart constructor is marshalled to the UI thread. The rest of this method
            // runs on the caller's thread.
            if (ChartControl.InvokeRequired)
            {
                ChartControl.Invoke((MethodInvoker)(() =>
                {
                    newChart = new TwinCAT.Scope2.Charting.ChartingBase.Chart(ChartControl, chartfactory);
                }));
            }
            else
            {
                newChart = new TwinCAT.Scope2.Charting.ChartingBase.Chart(ChartControl, chartfactory);
            }
            // Stays disabled until a layout method adds it to the control and enables it.
            newChart.Enabled = false;
            // Only YT charts get their own time axis here. XY and array charts receive the
            // dependent X axes of their axes during layout.
            if (this.chartType == scopeDisplayModes.XT || this.chartType == scopeDisplayModes.YTOverwrite)
            {
                newChart.AutoPanning = true;
                Axis TimeAxis = new TwinCAT.Scope2.Charting.ChartingBase.Axis(System.Windows.Forms.Orientation.Horizontal);
                TimeAxis.Visible = true;
                TimeAxis.Invert = this.XAxis.Invert;
                newChart.XAxes.Add(TimeAxis);

                // The new time axis covers 0 to the current display width.
                this.xAxis.Style.InitNewAxis(TimeAxis, new TwinCAT.Scope2.Charting.ChartingBase.ValueRange(0, this.ChartOperating.DisplayWidth), this.chartType == scopeDisplayModes.ARRAY);
            }
            // The marker header space grows to the largest trigger group image size, so every
            // group's image fits.
            foreach (ScopeViewControlTriggerGroup group in parentScope.TriggerModule.TriggerGroups)
            {
                if (newChart.MarkerXHeaderPlaceholder < group.ImageSize)
                {
                    newChart.MarkerXHeaderPlaceholder = group.ImageSize;
                }
            }
            return newChart;
        }

        /// <summary>
        /// Set axes layout according to style settings. This affects render area
        /// </summary>
        internal void SetAxesLayout()
        {
            // suspendUpdate makes the display and live handlers drop incoming frames while the
            // charts are torn down and rebuilt.
            bool wasLive = false;
            try
            {
                suspendUpdate = true;
                wasLive = operating.Live;
                // Live display is stopped for the rebuild. The finally block restarts it even if
                // the layout throws.
                if (wasLive) { operating.StopDisplay(); }

                ChartControl.LayoutSuspended = true;
                RemoveGraphs();

                RemoveCharting();

                if (chartType == scopeDisplayModes.XT || chartType == scopeDisplayModes.YTOverwrite)
                {
                    if (style.StackedYAxes)
                    {
                        SetStackedAxesLayout_YT();
                    }
                    else
                    {
                        SetUnStackedAxesLayout_YT();
                    }
                }
                else if (chartType == scopeDisplayModes.ARRAY)
                {
                    if (style.StackedYAxes)
                    {
                        SetStackedAxesLayout_Array();
                    }
                    else
                    {
                        SetUnStackedAxesLayout_Array();
                    }
                }
                else
                {
                    if (style.StackedYAxes)
                    {
                        SetStackedAxesLayout_XY();
                    }
                    else
                    {
                        SetUnStackedAxesLayout_XY();
                    }
                }
                ChartControl.LayoutSuspended = false;
            }
            finally
            {
                suspendUpdate = false;
                // A chart that was live restarts live display. Otherwise, during RECORD or REPLY,
                // the data already present is drawn again into the rebuilt charts.
                if (wasLive) { operating.StartDisplay(); }
                //else if the chart was displaying data the already present data should update the reset charts.
                else if (parentScope.State == ScopeViewControlStates.RECORD || parentScope.State == ScopeViewControlStates.REPLY)
                {
                    this.operating.RenewDisplay();
                }
            }

        }

        /// <summary>
        /// Removes and clears all Graphs from Chart control.
        /// </summary>
        private void RemoveGraphs()
        {
            // Graphs are detached from whichever chart currently holds their axis. Array channels
            // have three graphs: value, minimum and maximum.
            foreach (ScopeViewControlYAxis axis in axes)
            {
                foreach (ScopeViewControlChannel channel in axis.Channels)
                {
                    if (channel.ChartChannel != null)
                        if (channel.ParentAxis.ChartAxis.ParentChart != null)
                    {
                        channel.ParentAxis.ChartAxis.ParentChart.RemoveGraph(channel.ChartChannel);
                        if (chartType == scopeDisplayModes.ARRAY)
                        {
                            channel.ParentAxis.ChartAxis.ParentChart.RemoveGraph(channel.ChartChannelMin);
                            channel.ParentAxis.ChartAxis.ParentChart.RemoveGraph(channel.ChartChannelMax);
                        }
                    }
                }
            }
        }

        private void RemoveCharting()
        {
            // Removes every chart from the control. Y axes are always detached. X axes are
            // detached only for non-YT modes, because a YT chart keeps the time axis from NewChart
            // as XAxes[0], and the layout methods rely on it.
            while (ChartControl.Charts.Count > 0)
            {
                Chart rchart = ChartControl.Charts[0];

                while (rchart.YAxes.Count > 0)
                {
                    rchart.YAxes[0].Enabled = false;
                    rchart.YAxes.Remove(rchart.YAxes[0]);
                }
                if (chartType != scopeDisplayModes.XT && chartType != scopeDisplayModes.YTOverwrite)
                {
                    while (rchart.XAxes.Count > 0)
                    {
                        rchart.XAxes.Remove(rchart.XAxes[0]);
                    }
                }

                rchart.Enabled = false;
                ChartControl.Charts.Remove(rchart);
            }
        }

        /// <summary>
        /// Sets up stacked yt-chart-layout.
        /// </summary>
        internal void SetStackedAxesLayout_YT()
        {
            // Stacked YT layout uses one chart per enabled axis. Only the last enabled axis shows
            // its time axis, so a single time scale appears under the whole stack.
            int lastenabled = FindLastEnabledAxis();
            foreach (ScopeViewControlYAxis axis in axes)
            {
                if (axis.Style.Enabled)
                {
                    ChartControl.Charts.Add(axis.Charting);
                    axis.Charting.YAxes.Add(axis.ChartAxis);
                    axis.Charting.Enabled = true;
                    axis.ChartAxis.Enabled = true;
                    axis.Charting.XAxes[0].Visible = false;

                    foreach (ScopeViewControlChannel ch in axis.Channels)
                    {
                        if (ch.ChartChannel != null)
                        {
                            axis.Charting.InsertGraph(ch.ChartChannel, axis.Charting.XAxes[0], axis.ChartAxis);
                        }
                    }
                    // Runs once for every enabled axis, and each run rescales all axes and needs
                    // parentScope.
                    Rescale();
                }

            }
            if (lastenabled >= 0)
            {
                axes[lastenabled].Charting.XAxes[0].Visible = true;
            }
        }
        /// <summary>
        /// Update graph of each axis separatly.
        /// </summary>
        internal void RefreshGraph_YT(string name)
        {

            foreach (ScopeViewControlYAxis axis in axes)
            {
                // Channels are matched by Name. In each axis the first match is removed and
                // reinserted.
                ScopeViewControlChannel ch = (new List<ScopeViewControlChannel>(axis.Channels)).Find(cha => cha.Name.Equals(name));
                if (ch != null)
                {
                    ch.ParentAxis.ChartAxis.ParentChart.RemoveGraph(ch.ChartChannel);
                    axis.Charting.InsertGraph(ch.ChartChannel, axis.Charting.XAxes[0], axis.ChartAxis);

                }
            }
        }

        /// <summary>
        /// Sets up unstacked yt-chart-layout.
        /// </summary>
        internal void SetUnStackedAxesLayout_YT()
        {
            // Unstacked YT layout puts all enabled axes into the chart of the first enabled axis
            // and plots them against its time axis. If no axis is enabled, no chart is added.
            int firstEnabled = FindFirstEnabledAxis();
            if (firstEnabled >= 0)
            {
                ChartControl.Charts.Add(axes[firstEnabled].Charting);
                axes[firstEnabled].Charting.Enabled = true;

                foreach (ScopeViewControlYAxis axis in axes)
                {
                    if (axis.Style.Enabled)
                    {
                        axes[firstEnabled].Charting.YAxes.Add(axis.ChartAxis);
                        axis.ChartAxis.Enabled = true;
                        // Each axis's own time axis is hidden, and only the shared one is shown
                        // below.
                        axis.Charting.XAxes[0].Visible = false;
                        foreach (ScopeViewControlChannel channel in axis.Channels)
                        {
                            axes[firstEnabled].Charting.InsertGraph(channel.ChartChannel, axes[firstEnabled].Charting.XAxes[0], axis.ChartAxis);

                        }
                    }
                }
                axes[firstEnabled].Charting.XAxes[0].Visible = true;
            }
        }


        internal void SetStackedAxesLayout_XY()
        {
            // The foreach cast requires every axis to be a ScopeViewControlXYAxis. Each enabled
            // axis gets its own chart with its dependent X axis.
            foreach (ScopeViewControlXYAxis axis in axes)
            {
                if (axis.Style.Enabled)
                {
                    ChartControl.Charts.Add(axis.Charting);
                    axis.Charting.Enabled = true;

                    axis.Charting.YAxes.Add(axis.ChartAxis);
                    axis.ChartAxis.Enabled = true;
                    axis.Charting.XAxes.Add(axis.DependentXAxis.ChartAxis);
                    axis.DependentXAxis.ChartAxis.Enabled = true;

                    foreach (ScopeViewControlXYChannel ch in axis.Channels)
                    {
                        axis.Charting.InsertGraph(ch.ChartChannel, axis.DependentXAxis.ChartAxis, axis.ChartAxis);
                    }
                }
            }
        }
        internal void SetUnStackedAxesLayout_XY()
        {
            // Unstacked XY layout shares one chart. It receives one Y axis and one dependent X
            // axis for every enabled axis.
            int firstEnabled = FindFirstEnabledAxis();
            if (firstEnabled >= 0)
            {
                ChartControl.Charts.Add(axes[firstEnabled].Charting);
                axes[firstEnabled].Charting.Enabled = true;

                foreach (ScopeViewControlXYAxis axis in axes)
                {
                    if (axis.Style.Enabled)
                    {
                        axes[firstEnabled].Charting.YAxes.Add(axis.ChartAxis);
                        axis.ChartAxis.Enabled = true;
                        axes[firstEnabled].Charting.XAxes.Add(axis.DependentXAxis.ChartAxis);
                        axis.DependentXAxis.ChartAxis.Enabled = true;
                        foreach (ScopeViewControlXYChannel channel in axis.Channels)
                        {
                            axes[firstEnabled].Charting.InsertGraph(channel.ChartChannel, axis.DependentXAxis.ChartAxis, axis.ChartAxis);

                        }
                    }
                }
            }

        }

        internal void SetStackedAxesLayout_Array()
        {
            // The foreach cast requires every axis to be a ScopeViewControlArrayAxis.
            foreach (ScopeViewControlArrayAxis axis in axes)
            {
                if (axis.Style.Enabled)
                {
                    ChartControl.Charts.Add(axis.Charting);
                    axis.Charting.Enabled = true;

                    axis.Charting.YAxes.Add(axis.ChartAxis);
                    axis.ChartAxis.Enabled = true;
                    axis.Charting.XAxes.Add(axis.DependentXAxis.ChartAxis);
                    axis.DependentXAxis.ChartAxis.Enabled = true;

                    foreach (ScopeViewControlChannel ch in axis.Channels)
                    {
                        {
                            if (ch.ChartChannel != null)
                            {
                                // XAxes[0] is the dependent X axis added above, because
                                // RemoveCharting clears the X axes of non-YT charts. Value,
                                // maximum and minimum graphs share the same axes.
                                axis.Charting.InsertGraph(ch.ChartChannel, axis.Charting.XAxes[0], axis.ChartAxis);
                                axis.Charting.InsertGraph(ch.ChartChannelMax, axis.Charting.XAxes[0], axis.ChartAxis);
                                axis.Charting.InsertGraph(ch.ChartChannelMin, axis.Charting.XAxes[0], axis.ChartAxis);
                            }
                        }
                    }
                }
            }
        }
        internal void SetUnStackedAxesLayout_Array()
        {
            // Unstacked array layout shares the first enabled axis's chart. Every graph uses its
            // own axis's dependent X axis.
            int firstEnabled = FindFirstEnabledAxis();
            if (firstEnabled >= 0)
            {
                ChartControl.Charts.Add(axes[firstEnabled].Charting);
                axes[firstEnabled].Charting.Enabled = true;

                foreach (ScopeViewControlArrayAxis axis in axes)
                {
                    if (axis.Style.Enabled)
                    {
                        axes[firstEnabled].Charting.YAxes.Add(axis.ChartAxis);
                        axis.ChartAxis.Enabled = true;
                        axes[firstEnabled].Charting.XAxes.Add(axis.DependentXAxis.ChartAxis);
                        axis.DependentXAxis.ChartAxis.Enabled = true;
                        foreach (ScopeViewControlChannel channel in axis.Channels)
                        {
                            axes[firstEnabled].Charting.InsertGraph(channel.ChartChannel, axis.DependentXAxis.ChartAxis, axis.ChartAxis);
                            axes[firstEnabled].Charting.InsertGraph(channel.ChartChannelMax, axis.DependentXAxis.ChartAxis, axis.ChartAxis);
                            axes[firstEnabled].Charting.InsertGraph(channel.ChartChannelMin, axis.DependentXAxis.ChartAxis, axis.ChartAxis);

                        }
                    }
                }
            }
        }
        /// <summary>
        /// Check for first enabled axis.
        /// </summary>
        /// <returns>Index of axis. Return -1 if there are no active axes.</returns>
        internal int FindFirstEnabledAxis()
        {
            for (int i = 0; i < axes.Count; i++)
            {
                if (axes[i].Style.Enabled)
                {
                    return i;
                }
            }
            // -1 means no axis is enabled. The layout methods then add no chart.
            return -1;
        }
        internal int FindLastEnabledAxis()
        {
            for (int i = axes.Count - 1; i >= 0; i--)
            {
                if (axes[i].Style.Enabled)
                {
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// Create new axis but with no further reference to chart or channels.
        /// </summary>
        /// <returns>new axis.</returns>
        public ScopeViewControlYAxis NewAxis()
        {
            // The existing graphs and charts are removed before the new axis is added, so
            // SetAxesLayout rebuilds from an empty control.
            ChartControl.SuspendLayout();

            RemoveGraphs();
            RemoveCharting();
            ScopeViewControlYAxis axis = null;
            if (this.ChartType == scopeDisplayModes.XT ||
                this.ChartType == scopeDisplayModes.YTOverwrite)
            {
                axis = new ScopeViewControlYAxis(this, Orientation.Vertical);
            }
            else if (this.ChartType == scopeDisplayModes.XY)
            {
                axis = new ScopeViewControlXYAxis(this);
            }
            else if (this.ChartType == scopeDisplayModes.ARRAY)
            {
                axis = new ScopeViewControlArrayAxis(this);
            }

            // Adding the axis hooks its channel lists through InternAxes_ContentChanged.
            axes.Add(axis);
            SetAxesLayout();

            ChartControl.ResumeLayout(true);
            UnsavedChanges = true;
            return axis;
        }

        /// <summary>
        /// Duplication of <see cref="NewAxis()"/>. Create new axis with loading configuration form references.
        /// </summary>
        public ScopeViewControlYAxis NewAxis(IScopeYAxis iaxis)
        {
            ChartControl.SuspendLayout();
            RemoveGraphs();
            RemoveCharting();

            ScopeViewControlYAxis axis = null;
            if (ChartType == scopeDisplayModes.XT ||
                ChartType == scopeDisplayModes.YTOverwrite)
            {
                axis = new ScopeViewControlYAxis(iaxis, Orientation.Vertical);
            }
            else if (ChartType == scopeDisplayModes.XY)
            {
                // For XY charts the given axis must implement IScopeXYAxis, otherwise the cast
                // throws.
                axis = new ScopeViewControlXYAxis((IScopeXYAxis)iaxis);
            }
            else if (ChartType == scopeDisplayModes.ARRAY)
            {
                axis = new ScopeViewControlArrayAxis((IScopeArrayAxis)iaxis);
            }
            axes.Add(axis);
            axis.ParentChart = this;
            // Only the field is set. No UnsavedChangesChanged event is raised, and the parent
            // scope and the axes are not flagged.
            unsavedChanges = true;
            SetAxesLayout();
            ChartControl.ResumeLayout(true);
            return axis;
        }
        /// <summary>
        /// Inserts an existing axis at the given index and moves the given channels to it.
        /// </summary>
        /// <param name="moveAxis">Axis to insert.</param>
        /// <param name="moveChannels">Channels to add to the axis.</param>
        /// <param name="index">Position of the axis; a negative index appends it.</param>
        internal void NewAxis(ScopeViewControlYAxis moveAxis, IEnumerable<ScopeViewControlChannel> moveChannels, int index)
        {
            ChartControl.SuspendLayout();
            RemoveGraphs();
            RemoveCharting();
            // A negative index appends the axis.
            if (index >= 0)
            {
                axes.Insert(index, moveAxis);
            }
            else
            {
                axes.Add(moveAxis);
            }

            moveAxis.ParentChart = this;
            // The layout is built before the channels are moved in, and NewChannel attaches them
            // afterwards.
            SetAxesLayout();
            foreach (ScopeViewControlChannel ch in moveChannels)
            {
                moveAxis.NewChannel(ch);
            }

            ChartControl.ResumeLayout(true);
            UnsavedChanges = true;
        }

        /// <summary>
        /// Mehtod use to remove an axis from chart. Finally the chart will be updated.
        /// </summary>
        /// <param name="axis">Axes.Which should be removed.</param>
        /// <returns>true, if axes is removed, otherwise the return is false.</returns>
        public bool DeleteAxis(ScopeViewControlYAxis axis)
        {
            // An axis that still has channels can only be deleted in CONFIG state. An empty axis
            // can be deleted in any state.
            if (parentScope.State != ScopeViewControlStates.CONFIG && axis.Channels.Count > 0)
            {
                throw new ScopeStateException(parentScope.State, ScopeViewControlStates.CONFIG);
            }
            else
            {
                return RemoveAxis(axis);
            }
        }
        /// <summary>
        /// Mehtod use to remove an axis from chart. Finally the chart will be updated.
        /// </summary>
        /// <param name="axis">Axes.Which should be removed.</param>
        /// <returns>true, if axes is removed, otherwise the return is false.</returns>
        internal bool RemoveAxis(ScopeViewControlYAxis axis)
        {
            ChartControl.SuspendLayout();
            RemoveGraphs();
            RemoveCharting();
            // Graphs and charts are already taken down before the lookup. If the axis is not in
            // this chart, false is returned.
            bool removed = axes.Remove(axis);
            if (!removed)
            {
                return removed;
            }

            axis.ParentChart = null;
            SetAxesLayout();
            ChartControl.ResumeLayout(true);
            UnsavedChanges = true;
            return removed;
        }
        /// <summary>
        /// Resets the scaling of all axes and the display width of this chart and its dependent charts.
        /// </summary>
        internal void Rescale()
        {

            foreach (ScopeViewControlYAxis axis in Axes)
            {
                axis.SetDefaultScaling();
            }

            // A master, or a chart without a master, pushes its base time to its followers and
            // resets itself. A follower copies width and position from its master instead.
            if (isMaster || masterChart == Guid.Empty)
            {
                foreach (ScopeViewControlChart chart in parentScope.Charts)
                {

                    if (!chart.IsMaster && chart.MasterChart == GUID)
                    {
                        // Followers take this chart's base time, not their own.
                        chart.operating.DisplayWidth = style.BaseTime;
                        //Its neceassary for rescaling and force TimeMarkerSpace calculations in Overview mode. In normal-/ non-overwrite-mode it is done by <see cref="ScopeViewControlChart.DisplayGroup_DisplayEvent()"/>
                        chart.operating.PerformDisplayWidth();

                    }
                }
                foreach (ScopeViewControlChannel channel in Channels)
                {
                    // Every channel must have a chart graph here.
                    channel.ChartChannel.ClearValues();
                }

                //perform rescaling
                if (operating.DisplayWidth == style.BaseTime)
                {
                    // When the width already equals the base time, the display-width step is
                    // performed explicitly instead of by assignment.
                    operating.PerformDisplayWidth();
                }
                else
                {
                    operating.DisplayWidth = style.BaseTime;
                }

            }
            else
            {
                foreach (ScopeViewControlChart chart in parentScope.Charts)
                {
                    if (chart.GUID == masterChart)
                    {
                        operating.DisplayWidth = chart.operating.DisplayWidth;
                        operating.PositionAbsolute = chart.operating.PositionAbsolute;
                        break;
                    }
                }
            }

            foreach (ScopeViewControlYAxis axis in axes)
            {
                axis.Style.Rescale();

                // Array charts also return each dependent X axis to ScaleFixedAuto.
                if (chartType == scopeDisplayModes.ARRAY)
                {
                    if (axis is ScopeViewControlArrayAxis)
                    {
                        ((ScopeViewControlArrayAxis)axis).DependentXAxis.ChartAxis.ScaleMode = TwinCAT.Scope2.Charting.ChartingBase.ScaleModes.MinMax;
                        ((ScopeViewControlArrayAxis)axis).DependentXAxis.Style.Rescale();
                    }
                }
            }
        }

        /// <summary>
        /// Perform Zoomout
        /// </summary>
        internal void ZoomOutMax()
        {


            foreach (ScopeViewControlYAxis axis in this.Axes)
            {
                axis.SetDefaultScaling();
            }


            if (parentScope != null)
            {
                if (chartType != scopeDisplayModes.ARRAY)
                {
                    // fullSpan is in ticks. It is rounded up to a whole unit chosen by its size:
                    // below 60 s it is rounded to seconds, below 10 min to 10 s, below 1 h to
                    // minutes, below 10 h to 10 min, below 10 days to hours, and otherwise to
                    // days.
                    long fullSpan = operating.EndTime - operating.StartTime;
                    long orientation = 1;
                    
                    if (fullSpan < 600000000)
                    {
                        //seconds
                        orientation = TimeSpan.TicksPerSecond;
                    }
                    else
                        if (fullSpan < 6000000000)
                    {
                        //ten seconds
                        orientation = TimeSpan.TicksPerSecond * 10;
                    }
                    else
                        if (fullSpan < 36000000000)
                    {
                        //minutes
                        orientation = TimeSpan.TicksPerMinute;
                    }
                    else
                        if (fullSpan < 360000000000)
                    {
                        //ten minutes
                        orientation = TimeSpan.TicksPerMinute * 10;
                    }
                    else
                        if (fullSpan < 8640000000000)
                    {
                        //hours
                        orientation = TimeSpan.TicksPerHour;
                    }
                    else
                    {
                        //days
                        orientation = TimeSpan.TicksPerDay;
                    }
                    // Rounds up to the next multiple of the unit. 47.3 s is 473,000,000 ticks:
                    // with a 1 s unit, 47 remainder 3,000,000 becomes 48, giving 48 s. A zero span
                    // gives a width of 0.
                    long delta = fullSpan / orientation;
                    if (fullSpan % orientation > 0)
                        delta++;
                    fullSpan = delta * orientation;
                    // The rounded width never exceeds the scope's record time.
                    if (fullSpan > parentScope.Operating.RecordTime)
                    {
                        fullSpan = parentScope.Operating.RecordTime;
                    }

                    operating.DisplayWidth = fullSpan;
                }
                else
                {
                    // Array charts reset the axis scaling instead of a time width.
                    foreach (ScopeViewControlYAxis axis in axes)
                    {
                        axis.Style.Rescale();

                        if (chartType == scopeDisplayModes.ARRAY)
                        {
                            if (axis is ScopeViewControlArrayAxis)
                            {
                                ((ScopeViewControlArrayAxis)axis).DependentXAxis.ChartAxis.ScaleMode = TwinCAT.Scope2.Charting.ChartingBase.ScaleModes.MinMax;
                                ((ScopeViewControlArrayAxis)axis).DependentXAxis.Style.ResetScaleMax();
                            }
                        }
                    }
                }
            }

        }
        /// <summary>
        /// Remove focus of the coloured acquisition box on chart.
        /// </summary>
        internal void Deselect()
        {
            foreach (TwinCAT.Scope2.Charting.ChartingBase.Chart chart in chartPanel.ChartControl.Charts)
            {
                chart.Canvas.ClearToolTip();
            }
        }

        /// <summary>
        /// Perform changes to normal Chart, if new DisplayFrame has arrived.
        /// </summary>
        private void displayGroup_DisplayEvent(object sender, TwinCAT.Scope2.ScopeClient.DisplayFrameEventArgs e)
        {
            // Frames that arrive during a layout rebuild are dropped.
            if (suspendUpdate)
            {
                return;
            }
            DisplayFrame dh = new DisplayFrame(NewDisplayFrame);
            // With AutoInvokeDisplayControl set, the frame is processed synchronously on the UI
            // thread, and the server callback waits until it is drawn. Otherwise, and once the
            // scope is disposed, the frame is processed on the calling thread.
            if (!parentScope.IsDisposed && parentScope.Operating.AutoInvokeDisplayControl && parentScope.InvokeRequired)
            {
                parentScope.Invoke(dh, new object[1] { e });
            }
            else
            {
                dh.Invoke(e);
            }
        }
        /// <summary>
        /// Perform changes to Chart, if mode for sending displayframe has changed to live mode.
        /// </summary>
        private void displayGroup_LiveEvent(object sender, TwinCAT.Scope2.ScopeClient.DisplayLiveEventArgs e)
        {
            if (suspendUpdate)
            {
                return;
            }
            // Live is always set on the UI thread.
            if (chartPanel.InvokeRequired)
            {
                chartPanel.Invoke((MethodInvoker)(() =>
                {
                    operating.Live = e.Live;
                }));
            }
            else
            {
                operating.Live = e.Live;
            }
            // An overload during REPLY is not reported.
            if (e.Overload && parentScope.State != ScopeViewControlStates.REPLY)
            {
                //The client is not able to receive all displayframes from server. Server will neglect those displayframes.
                parentScope.Errorhandler(new ApplicationException(string.Format(Properties.Resources.Exception_Message_DisplayOverload, this.Title)), ErrorType.Error);
            }
        }
        /// <summary>
        /// Delegate for Processing Displayframes in one single thread.
        /// </summary>
        private delegate void DisplayFrame(TwinCAT.Scope2.ScopeClient.DisplayFrameEventArgs e);
        private void NewDisplayFrame(TwinCAT.Scope2.ScopeClient.DisplayFrameEventArgs e)
        {
            try
            {
                // Frames are ignored in CONFIG state.
                if (ParentScope.Operating.State == ScopeViewControlStates.CONFIG)
                {
                    //do not work on displayframe
                    return;
                }

                // Time-only frames update the chart times and leave the data untouched.
                if (e.RefreshTimeOnly)
                {
                    operating.SetChartTimes(e.StartRecordTime, e.EndTime, e.DisplayStartTime);
                }
                else
                {
                    // While live, YT and XY frames set their data before the times are moved.
                    // Override frames always set the times after drawing.
                    if (!operating.Live)
                    {
                        operating.SetChartTimes(e.StartRecordTime, e.EndTime, e.DisplayStartTime);
                    }

                    switch (chartType)
                    {
                        case scopeDisplayModes.XT:
                            NewXTDisplayFrame(e);
                            break;
                        case scopeDisplayModes.YTOverwrite:
                            NewXTDisplayFrameOverride(e);
                            operating.SetChartTimes(e.StartRecordTime, e.EndTime, e.DisplayStartTime);
                            break;
                        case scopeDisplayModes.XY:
                            NewXYDisplayFrame(e);
                            break;
                        case scopeDisplayModes.ARRAY:
                            NewArrayDisplayFrame(e);
                            break;
                    }
                    //Bugfix: Sometimes no repaint called if new data is availible. With next interval refresh (~15 ms) repaint is redone. Workaround for category "User Experience".
                    if (parentScope.Operating.SupportWpfRefresh)
                    {
                        // Explicit repaint only when the scope requests WPF refresh support.
                        ChartControl.Invalidate();
                    }
                }
            }           
            catch(Exception exc)
            {
                // Exceptions are traced and swallowed, so no exception reaches the display group's
                // event or the Invoke caller.
                ScopeControlModule.ScopeControlTrace.TraceError("Error in ScopeViewControlChart.NewDisplayFrame", exc);
            }
        }

        /// <summary>
        /// Is raised if chart has updated.
        /// </summary>
        public void NewXTDisplayFrame(TwinCAT.Scope2.ScopeClient.DisplayFrameEventArgs e)
        {
            // Clearing first means the trimming below is skipped for this frame.
            if (e.ClearDisplay)
            {
                foreach (ScopeViewControlYAxis axis in axes)
                {
                    foreach (ScopeViewControlChannel channel in axis.Channels)
                    {
                        channel.ChartChannel.ClearValues();
                    }
                }
            }

            foreach (DisplayFrameEventArgs.ChannelFrame channelData in e.ChannelFrames)
            {

                // Channels with empty frames keep their current points.
                if (channelData.Values.Count > 0)
                {
                   
                    // Tag is expected to hold the view channel. Anything else gives null, the next
                    // line throws, and NewDisplayFrame traces the error.
                    ScopeViewControlChannel channel = (channelData.Channel.Tag as ScopeViewControlChannel);
                    // Fixed scale bounds apply only while the server reports a valid min and max
                    // for this frame.
                    channel.ChartChannel.ScaleManual = channelData.ValidMinMax;

                    if (e.Forward)
                    {
                        if (!e.ClearDisplay)
                        {
                            // Forward frames are appended. If the first new time is at or before
                            // the display start, the graph is cleared. Otherwise points left of
                            // the display start and right of the first new time are removed.
                            // Example: shown 0 to 100, start 40, new frame from 90: 40 to 90
                            // remain, then the frame is appended.
                            if (channelData.Times[0] <= e.DisplayStartTime)
                            {
                                //Clear Display and regenerate view with new points, because of some looping when erasing timepoints between new DisplayFrame and displayed DisplayFrame.
                                channel.ChartChannel.ClearValues();
                            }
                            else
                            {
                                //remain displayed overlapping timepoints in chart regarding displayframestart.
                                channel.ChartChannel.RemoveBeginSmallerX(e.DisplayStartTime);    // remain triggerpoints displayed in new displayframe.
                                //remain. displayed overlapping timepoints in chart regarding new displayframestart.
                                channel.ChartChannel.RemoveEndGreaterX(channelData.Times[0]);    // remain old triggerpoints.
                            }
                        }
                        channel.AddValues(channelData.Times, channelData.Values);

                        // The main chart is bounded to the visible window, DisplayStartTime to
                        // DisplayStartTime + DisplayWidth. The overview is bounded to the whole
                        // record, StartRecordTime to EndTime.
                        if  (channel.ChartChannel.ScaleManual)
                        {
                            //when data has limited range it is possible to fit the axis to data.
                                    channel.ChartChannel.SetScaleBounds(e.DisplayStartTime,
                                                                        e.DisplayStartTime + operating.DisplayWidth,
                                                                        channelData.MinScale[0], //0 corresponds to index within arry of maximum's
                                                                        channelData.MaxScale[0]);//0 corresponds to index within arry of minimum's

                            if (channel.ChartChannelOverview != null)
                            {
                                channel.ChartChannelOverview.SetScaleBounds(e.StartRecordTime, e.EndTime, channelData.MinScale[0], channelData.MaxScale[0]);
                            }
                        }
                    }
                    else
                    {
                        // Backward frames are inserted in front. Points beyond the window end and
                        // before the frame's last time are removed. Example: start 40, width 60,
                        // frame ending at 55: points from 55 to 100 remain, then the frame is
                        // inserted.
                        if (!e.ClearDisplay)
                        {
                            //remain displayed overlapping timepoints in chart regarding new displayframeend.
                            channel.ChartChannel.RemoveEndGreaterX(e.DisplayStartTime + operating.DisplayWidth);    // remain triggerpoints displayed in new displayframe.
                            //remain. displayed overlapping timepoints in chart regarding new displayframestart.
                            channel.ChartChannel.RemoveBeginSmallerX(channelData.Times[channelData.Times.Count - 1]);    // remain old triggerpoints.
                        }

                        channel.InsertValues(channelData.Times, channelData.Values);

                        if (channel.ChartChannel.ScaleManual)
                        {
                            //when data has limited range it is possible to fit the axis to data.
                                    channel.ChartChannel.SetScaleBounds(e.DisplayStartTime,
                                                                        e.DisplayStartTime + operating.DisplayWidth,
                                                                        channelData.MinScale[0], //0 corresponds to index within arry of maximum's
                                                                        channelData.MaxScale[0]);//0 corresponds to index within arry of minimum's

                                if (channel.ChartChannelOverview != null)
                                {
                                    channel.ChartChannelOverview.SetScaleBounds(e.StartRecordTime, e.EndTime, channelData.MinScale[0], channelData.MaxScale[0]);
                                }
                        }

                    }
                }
            }
            // Runs once, after every channel of the frame has been processed.
            operating.SetChartsScreen(e.StartRecordTime, e.EndTime, e.DisplayStartTime);

        }
        /// <summary>
        /// Is raised if chart has updated overwrite mode.
        /// </summary>
        public void NewXTDisplayFrameOverride(TwinCAT.Scope2.ScopeClient.DisplayFrameEventArgs e)
        {
            // Same trimming and scaling rules as NewXTDisplayFrame. The caller sets the chart
            // times afterwards.
            if (e.ClearDisplay)
            {
                foreach (ScopeViewControlYAxis axis in axes)
                {
                    foreach (ScopeViewControlChannel channel in axis.Channels)
                    {
                        channel.ChartChannel.ClearValues();
                    }
                }
            }
            foreach (DisplayFrameEventArgs.ChannelFrame channelData in e.ChannelFrames)
            {
                if (channelData.Values.Count > 0)
                {

                    ScopeViewControlChannel channel = (channelData.Channel.Tag as ScopeViewControlChannel);
                    channel.ChartChannel.ScaleManual = channelData.ValidMinMax;


                    if (e.Forward)
                    {
                        if (!e.ClearDisplay)
                        {
                            if (channelData.Times[0] <= e.DisplayStartTime)
                            {
                                //Clear Display and regenerate view with new points, because of some looping when erasing timepoints between new DisplayFrame and displayed DisplayFrame.
                                channel.ChartChannel.ClearValues();
                            }
                            else
                            {
                                //remain displayed overlapping timepoints in chart regarding displayframestart.
                                channel.ChartChannel.RemoveBeginSmallerX(e.DisplayStartTime);    // remain triggerpoints displayed in new displayframe.
                                //remain. displayed overlapping timepoints in chart regarding new displayframestart.
                                channel.ChartChannel.RemoveEndGreaterX(channelData.Times[0]);    // remain displayed triggerpoints.
                            }
                        }
                        channel.AddValues(channelData.Times, channelData.Values);

                        if (channel.ChartChannel.ScaleManual)
                        {
                            //when data has limited range it is possible to fit the axis to data.
                                channel.ChartChannel.SetScaleBounds(e.DisplayStartTime,
                                                                    e.DisplayStartTime + operating.DisplayWidth,
                                                                        channelData.MinScale[0], //0 corresponds to index within arry of maximum's
                                                                        channelData.MaxScale[0]);//0 corresponds to index within arry of minimum's
                                if (channel.ChartChannelOverview != null)
                                {
                                    channel.ChartChannelOverview.SetScaleBounds(e.StartRecordTime, e.EndTime, channelData.MinScale[0], channelData.MaxScale[0]);
                                }
                        }
                    }
                    else
                    {
                        if (!e.ClearDisplay)
                        {
                            //remain displayed overlapping timepoints in chart regarding new displayframeend.
                            channel.ChartChannel.RemoveEndGreaterX(e.DisplayStartTime + operating.DisplayWidth);    // remain displayed triggerpoints displayed in new displayframe.
                            //remain. displayed overlapping timepoints in chart regarding new displayframestart.
                            channel.ChartChannel.RemoveBeginSmallerX(channelData.Times[channelData.Times.Count - 1]);    // remain former triggerpoints.
                        }

                        channel.InsertValues(channelData.Times, channelData.Values);

                        if (channel.ChartChannel.ScaleManual)
                        {
                            //when data has limited range it is possible to fit the axis to data.
                                channel.ChartChannel.SetScaleBounds(e.DisplayStartTime,
                                                                    e.DisplayStartTime + operating.DisplayWidth,
                                                                        channelData.MinScale[0], //0 corresponds to index within arry of maximum's
                                                                        channelData.MaxScale[0]);//0 corresponds to index within arry of minimum's
                                if (channel.ChartChannelOverview != null)
                                {
                                    channel.ChartChannelOverview.SetScaleBounds(e.StartRecordTime, e.EndTime, channelData.MinScale[0], channelData.MaxScale[0]);
                                }
                        }
                    }


                }

            }
            operating.SetChartsScreen(e.StartRecordTime, e.EndTime, e.DisplayStartTime);
        }
        /// <summary>
        /// Is raised if chart has updated.
        /// </summary>
        private void NewXYDisplayFrame(TwinCAT.Scope2.ScopeClient.DisplayFrameEventArgs e)
        {
            if (e.ClearDisplay)
            {
                foreach (ScopeViewControlYAxis axis in axes)
                {
                    foreach (ScopeViewControlChannel channel in axis.Channels)
                    {
                        channel.ChartChannel.ClearValues();
                    }
                }
            }
            foreach (DisplayFrameEventArgs.ChannelFrame channelData in e.ChannelFrames)
            {
                if (channelData.Values.Count > 0)
                {

                    // The XY frame carries X values instead of timestamps, so trimming works by
                    // point and sample count.
                    ScopeViewControlChannel channel = (channelData.Channel.Tag as ScopeViewControlChannel);
                    channel.ChartChannel.ScaleManual = channelData.ValidMinMax;
                    if (e.Forward)
                    {
                        if (!e.ClearDisplay)
                        {
                            //obtain newest displayed point in graph which has new displayed displayframe to erase overlapping triggerpoints.
                            long MaxSamplesInDisplay    = this.DisplayGroup.SamplesPerDisplay;
                            // Values are wrapped by their runtime type code. Each value must be a
                            // non-null boxed value type, otherwise the cast or GetType throws.
                            List<ChartValue> xValues    = channelData.xValues.ConvertAll(new Converter<object, ChartValue>(v => new ChartValue((ValueType)v, Type.GetTypeCode(v.GetType()))));
                            List<ChartValue> Values     = channelData.Values.ConvertAll(new Converter<object, ChartValue>(v => new ChartValue((ValueType)v, Type.GetTypeCode(v.GetType()))));

                            // Removes points from the end back to the frame's first point.
                            channel.ChartChannel.RemoveEndToPoint(xValues[0], Values[0], xValues.Count * 2);//2,4,6, due to no timestamps, a point is also a sequel of x and y values
                            // Keeps at most SamplesPerDisplay points after the append. With Count
                            // 900, SamplesPerDisplay 1000 and 300 new values, 200 points are
                            // removed from the start, leaving 700 + 300 = 1000.
                            channel.ChartChannel.RemoveBeginRange((int)(channel.ChartChannel.Count - MaxSamplesInDisplay + channelData.Values.Count));
                        }
                        channel.AddValues(channelData.xValues, channelData.Values);
                        if (channel.ChartChannel.ScaleManual)
                        {
                            channel.ChartChannel.SetScaleBounds(channelData.xMinScale[0],
                                                                channelData.xMaxScale[0],
                                                                channelData.MinScale[0],//0 corresponds to index within arry of maximum's
                                                                channelData.MaxScale[0]);//0 corresponds to index within arry of minimum's
                               if (channel.ChartChannelOverview != null)
                                {
                                    channel.ChartChannelOverview.SetScaleBounds(e.StartRecordTime, e.EndTime, channelData.MinScale[0], channelData.MaxScale[0]);
                                }
                                // The cast requires XY chart channels to be
                                // ScopeViewControlXYChannel.
                                if (((ScopeViewControlXYChannel)channel).ChartChannelXOverview != null)
                                {
                                    ((ScopeViewControlXYChannel)channel).ChartChannelXOverview.SetScaleBounds(e.StartRecordTime, e.EndTime, channelData.xMinScale[0], channelData.xMaxScale[0]);
                                }
                        }

                    }
                    else
                    {
                        if (!e.ClearDisplay)
                        {
                            //check if channel has more values than defined in display range. This case can be appear when undefined are loaded from the file because of erasing on minus.
                            long MaxSamplesInDisplay = this.DisplayGroup.SamplesPerDisplay;
                            // Backward trimming happens only when the insert would exceed
                            // SamplesPerDisplay. With Count 950, 200 new values and a limit of
                            // 1000, the excess is 150.
                            if (channel.ChartChannel.Count + channelData.Values.Count > MaxSamplesInDisplay)
                            {
                                //delete unused values when moving backward
                                List<ChartValue> xValues = channelData.xValues.ConvertAll(v => new ChartValue((ValueType)v, Type.GetTypeCode(v.GetType())));
                                List<ChartValue> Values = channelData.Values.ConvertAll(v => new ChartValue((ValueType)v, Type.GetTypeCode(v.GetType())));
                                // Removes from the start up to the frame's last point, with a
                                // search limit of 10.
                                channel.ChartChannel.RemoveBeginToPoint(xValues[xValues.Count - 1], Values[Values.Count - 1], 10);
                                // Uses Count after the removal above. If Count stays 950, 150
                                // points are removed from the end, leaving 800 + 200 = 1000.
                                channel.ChartChannel.RemoveEndRange((int)(channel.ChartChannel.Count - MaxSamplesInDisplay + channelData.Values.Count));
                            }
                        }

                        //Important: Do not remove register in chart fully. Because next displayframe will be shorter than previous one with overlapped timepoints. therefore delete all inner overlapping timepoints.
                        channel.InsertValues(channelData.xValues, channelData.Values);

                        if (channel.ChartChannel.ScaleManual)
                        {
                            channel.ChartChannel.SetScaleBounds(channelData.xMinScale[0],
                                                                channelData.xMaxScale[0],
                                                                channelData.MinScale[0],//0 corresponds to index within arry of maximum's
                                                                channelData.MaxScale[0]);//0 corresponds to index within arry of minimum's
                            if (channel.ChartChannelOverview != null)
                            {
                              channel.ChartChannelOverview.SetScaleBounds(e.StartRecordTime, e.EndTime, channelData.MinScale[0], channelData.MaxScale[0]);
                            }
                            if (((ScopeViewControlXYChannel)channel).ChartChannelXOverview != null)
                            {
                                ((ScopeViewControlXYChannel)channel).ChartChannelXOverview.SetScaleBounds(e.StartRecordTime, e.EndTime, channelData.xMinScale[0], channelData.xMaxScale[0]);
                            }
                        }
                    }


                }
            }
            ChartControl.ForceDetermin(false);

        }
        /// <summary>
        /// Process a new frame of data into the chart.
        /// </summary>
        private void NewArrayDisplayFrame(TwinCAT.Scope2.ScopeClient.DisplayFrameEventArgs e)
        {
            foreach (DisplayFrameEventArgs.ChannelFrame channelData in e.ChannelFrames)
            {
                ScopeViewControlChannel channel = (channelData.Channel.Tag as ScopeViewControlChannel);
                // Each array frame replaces the whole graph. Channels with an empty frame end up
                // with empty value, minimum and maximum graphs.
                channel.ChartChannel.RemoveBeginRange(channel.ChartChannel.Count);
                if (channel.ChartChannelMin != null)
                {
                    channel.ChartChannelMin.RemoveBeginRange(channel.ChartChannelMin.Count);
                }
                if (channel.ChartChannelMax != null)
                {
                    channel.ChartChannelMax.RemoveBeginRange(channel.ChartChannelMax.Count);
                }

                if (channelData.Values.Count > 0)
                {


                    channel.ChartChannel.ScaleManual = channelData.ValidMinMax;

                    // Minimum and maximum are filled only when the style shows them, and before
                    // the values.
                    if (channel.Style.ShowMin || channel.Style.ShowMax)
                    {
                        channel.AddValuesMinMax(channelData.MinScale, channelData.MaxScale);
                    }

                    channel.AddValues(channelData.Times, channelData.Values);

                    if (channel.ChartChannel.ScaleManual)
                    {
                        //when data has limited range it is possible to fit the axis to data.
                        channel.ChartChannel.SetScaleBounds(channelData.xMinScale[0],
                                                            channelData.xMaxScale[0],
                                                            channelData.MinScale[0],//0 corresponds to index within arry of maximum's
                                                            channelData.MaxScale[0]);//0 corresponds to index within arry of minimum's
                    }
                }

            }
            ChartControl.ForceDetermin(true);
            //let marker collect data from processed channels
            foreach (ScopeViewControlYAxis axis in axes)
            {
                // Markers read their values only after every channel of the frame is in place.
                foreach (ScopeViewControlMarker marker in axis.Markers)
                {
                    marker.RefreshValues();
                }
            }
        }

        private void displayGroup_UnexpectedStopEvent(object sender, EventArgs e)
        {
            try
            {
                // The warning is always shown on the UI thread. Failures are traced only.
                if (chartPanel.InvokeRequired)
                {
                    chartPanel.Invoke((MethodInvoker)(()
                        =>
                    {
                        parentScope.Warninghandler(string.Format("Chart {0} was stopped! The server was not able to send the displayframes fast enough.", Title));
                    }));
                }
                else
                {
                    parentScope.Warninghandler(string.Format("Chart {0} was stopped! The server was not able to send the displayframes fast enough.", Title));
                }
            }
            catch (Exception ex)
            {
                ScopeControlModule.ScopeControlTrace.TraceError(String.Format("Error in ScopeViewControlChart.UnexpectedStopEvent): "),  ex);
            }
        }
        /// <summary>
        /// Call Open-method of dock control.
        /// </summary>
        public void Show()
        {
            try
            {
                // The tab is found by chart GUID and opened only if closed. Errors go to the
                // scope's error handler instead of being thrown.
                TD.SandDock.DockControl dock = parentScope.SandDockManager.FindControl(this.GUID);
                if (dock != null && !dock.IsOpen)
                {
                    dock.Open();
                }
            }
            catch (Exception ex)
            {
                Errorhandler(ex);
            }
        }
        /// <summary>
        /// Clear values. Chart starts with empty content.
        /// </summary>
        internal void ClearDisplay()
        {
            // Overview graphs are reset for YT, array and XY charts. Override charts skip this
            // overview reset.
            if (this.chartType == scopeDisplayModes.XT ||
                this.chartType == scopeDisplayModes.ARRAY ||
                this.ChartType == scopeDisplayModes.XY)
            {
                foreach (ScopeViewControlChannel channel in this.Channels)
                {
                    if (channel.ChartChannelOverview != null)
                    {
                        // RescaleOnClear is true only around ClearValues, so clearing rescales
                        // once, and later clears behave as before.
                        channel.ChartChannelOverview.RescaleOnClear = true;
                        channel.ChartChannelOverview.ClearValues();
                        channel.ChartChannelOverview.RescaleOnClear = false;
                        channel.ChartChannelOverview.YAxis.ReScale();
                    }

                    if ((channel is ScopeViewControlXYChannel) && 
                        ( ((ScopeViewControlXYChannel)channel).ChartChannelXOverview != null))
                    {
                        ((ScopeViewControlXYChannel)channel).ChartChannelXOverview.RescaleOnClear = true;
                        ((ScopeViewControlXYChannel)channel).ChartChannelXOverview.ClearValues();
                        ((ScopeViewControlXYChannel)channel).ChartChannelXOverview.RescaleOnClear = false;
                        ((ScopeViewControlXYChannel)channel).ChartChannelXOverview.YAxis.ReScale();
                    }
                }
            }
            // The main chart graphs are cleared in every mode.
            foreach (TwinCAT.Scope2.Charting.ChartingBase.Chart chart in ChartControl.Charts)
            {
                foreach (IGraph channel in chart.Graphs)
                {
                    channel.RescaleOnClear = true;
                    channel.ClearValues();
                    channel.RescaleOnClear = false;
                }
                foreach (Axis yAxis in chart.YAxes)
                {
                    yAxis.ReScale();
                }
            }
            this.ChartControl.ForceDetermin(false);
            this.ChartControlOverview.ForceDetermin(false);
        }
        /// <summary>
        /// Create new graphics context.
        /// </summary>
        public bool CreateGraphicsDevice(ref System.Drawing.Graphics graphics)
        {
            try
            {
                // The caller owns the returned Graphics and must dispose it. On any exception
                // false is returned and graphics is left unchanged.
                graphics = this.ChartPanel.CreateGraphics();
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Get bitmap of the chart.
        /// </summary>
        /// <param name="chartControlOnly">if true, the whole chart panel is captured, otherwise only the chart control.</param>
        public System.Drawing.Bitmap GetBitmapOfChart(bool chartControlOnly = false)
        {
            Bitmap bitmap = null;
            // True captures the whole ChartPanel, false captures only its ChartControl. The caller
            // owns the 24 bpp bitmap and must dispose it.
            if (chartControlOnly)
            {
                bitmap = new Bitmap(this.ChartPanel.Width, this.ChartPanel.Height, PixelFormat.Format24bppRgb);
                this.ChartPanel.DrawToBitmap(bitmap, new Rectangle(0, 0, this.ChartPanel.Width, this.ChartPanel.Height));
            }
            else
            {
                bitmap = new Bitmap(this.ChartPanel.ChartControl.Width, this.ChartPanel.ChartControl.Height, PixelFormat.Format24bppRgb);
                this.ChartPanel.ChartControl.DrawToBitmap(bitmap, new Rectangle(0, 0, this.ChartPanel.ChartControl.Width, this.ChartPanel.ChartControl.Height));
            }

            return bitmap;
        }
        /// <summary>
        /// Allow system change of color of text and background of chart.
        /// </summary>
        /// <param name="textColor">new text color.</param>
        /// <param name="background">new background color.</param>
        public void RefreshControlColors(Color textColor, Color background)
        {
            chartPanel.RefreshControlColors(textColor, background);
        }

        private void Errorhandler(Exception err)
        {
            parentScope.Errorhandler(err, ErrorType.Error);
        }

        private void Style_DisplayOverwriteModeChanged(object sender, EventArgs e)
        {
        if (style.DisplayOverwriteMode)
            {
                // The chart type follows the overwrite flag first, which also flags unsaved
                // changes.
                ChartType = scopeDisplayModes.YTOverwrite;
            }
            else
            {
                ChartType = scopeDisplayModes.XT;
            }
            // Before SetSendGroup has run there is no group, so only the type changes.
            if (DisplayGroup == null) { return; }
            bool live = false;

            // Live display is stopped while the normal group is replaced.
            if (operating.Live)
            {
                live = true;
                operating.StopDisplay();
            }

            foreach (ScopeViewControlChannel ch in EnabledChannels)
            {
                displayGroup.UnbindChannel(ch.ScopeClientChannel);
            }
            // Only the normal group is replaced. The overview group is YT in both modes (see
            // SetSendGroup) and stays bound.
            ParentScope.ScopeClient.RemoveGroup(displayGroup.ClientHandle);
            displayGroup.Dispose();

            int grouphandle = 0;
            if (style.DisplayOverwriteMode)
            {
                grouphandle = this.ParentScope.ScopeClient.AddGroup(scopeDisplayModes.YTOverwrite);

            }
            else
            {
                grouphandle = this.ParentScope.ScopeClient.AddGroup(scopeDisplayModes.XT);

            }
            DisplayGroup = this.parentScope.ScopeClient.GetGroup(grouphandle);
            uint ChartResolution = GetChartResolution();
            foreach (ScopeViewControlChannel channel in EnabledChannels)
            {
                this.displayGroup.BindChannel(channel.ScopeClientChannel);
            }

            // The new group's resolution is the control's pixel width.
            displayGroup.SetDisplayWidth(operating.DisplayWidth, ChartResolution);

            //Bind displayframe and unexpected stop events to every group which has nessesary subscription.
            displayGroup.DisplayEvent += displayGroup_DisplayEvent;
            displayGroup.LiveEvent += displayGroup_LiveEvent;
            displayGroup.UnexpectedStopEvent += displayGroup_UnexpectedStopEvent;
            if (SetSendGroudOccured != null)
            {
                SetSendGroudOccured(this, EventArgs.Empty);
            }

            // Only a master that was live restarts display. Followers stay stopped here.
            if (isMaster)
            {
                if (live)
                {
                    operating.StartDisplay();
                }
            }
        }
        private void ChartOperating_DisplayWidthChanged(object sender, EventArgs e)
        {
            // Only a master pushes width changes. A follower's own zoom never reaches other
            // charts.
            if (isMaster)
            {
                foreach (ScopeViewControlChart chart in parentScope.Charts)
                {
                    if (chart != this && chart.masterChart == GUID)
                    {
                        TimeSpan newSpan;
                        // Unlike OnParentScopeChanged, the TimeToDHMSF text is parsed back without
                        // ":000" appended. Only a successful parse is copied.
                        if (TimeNDateConversions.TryParseTimespan(TimeNDateConversions.TimeToDHMSF(new TimeSpan(this.ChartOperating.DisplayWidth)), out newSpan))
                        {
                            chart.ChartOperating.DisplayWidth = newSpan.Ticks;
                        }
                    }
                }
                // Pushes the position as well, so followers stay aligned after a width change.
                Operating_PositionAbsoluteChanged(null, null);
            }
        }
        private void Operating_PositionAbsoluteChanged(object sender, EventArgs e)
        {
            // Position is synchronised only by a master that is not live, and only to followers
            // that already have a display group.
            if (IsMaster && !operating.Live)
            {
                foreach (ScopeViewControlChart chart in this.ParentScope.Charts)
                {
                    if (chart != this && chart.masterChart == GUID && chart.DisplayGroup != null)
                    {
                        // Goto is called only when the positions differ.
                        if (chart.ChartOperating.PositionAbsolute != this.ChartOperating.PositionAbsolute)
                        {
                            chart.ChartOperating.Goto(this.ChartOperating.PositionAbsolute);
                        }
                    }
                }
            }
        }
        private void ScopeViewControlChart_MasterChartChanged(object sender, EventArgs e)
        {
            // Raised by this chart's own MasterChart setter. A follower takes live state and
            // overwrite mode from its master.
            if ((sender as ScopeViewControlChart).MasterChart != Guid.Empty)
            {
                foreach (ScopeViewControlChart chart in this.ParentScope.Charts)
                {
                    if (chart.guid == MasterChart)
                    {

                        ChartOperating.Live = chart.ChartOperating.Live;
                        style.DisplayOverwriteMode = chart.Style.DisplayOverwriteMode;
                        //obtain display-settings from master
                        if (chart.ChartOperating.Live)
                        {
                            this.ChartOperating.StartDisplay();
                        }
                        else
                        {
                            this.ChartOperating.StopDisplay();
                        }
                        // The master then pushes its width and position. Both handlers act only
                        // while that chart is master.
                        chart.ChartOperating_DisplayWidthChanged(null, null);
                        chart.Operating_PositionAbsoluteChanged(null, null);
                    }
                }
            }
        }
        private void ScopeViewControlChart_IsMasterChanged(object sender, EventArgs e)
        {
            // Returns early while the overview has no chart. In that case MasterChart is not
            // cleared.
            if (ChartPanel.ChartControlOverview.Charts.Count == 0) { return; }
            if (IsMaster)
            {
                // Clears any master GUID left on a chart set to master directly. When reached
                // through the MasterChart setter, the field is already empty, so nothing happens
                // again.
                MasterChart = Guid.Empty;

                //Set maintainig Chart for overview
                this.ChartPanel.ChartControlOverview.Charts[0].Canvas.DefaultMouseMode = MouseMode.Modify;
                this.ChartPanel.ChartControlOverview.Charts[0].Canvas.UseOverviewRectangle = true;
            }
            else
            {
                //remove mainteining chart for overview
                this.ChartPanel.ChartControlOverview.Charts[0].Canvas.DefaultMouseMode = MouseMode.None;
                this.ChartPanel.ChartControlOverview.Charts[0].Canvas.UseOverviewRectangle = false;

            }
        }

        /// <summary>
        /// Is raised if enabledchannels has changed it visibility.
        /// </summary>
        internal event EventHandler EnabledChannelVisibilityChanged;
        /// <summary>
        /// Is raised if enabledchannels has changed it visibility.
        /// </summary>
        private void OnChannelVisibilityChanged(object sender, EventArgs e)
        {
            EnabledChannelVisibilityChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// Is raised if chartaxis has changed it visibility.
        /// </summary>
        internal event EventHandler InternAxes_VisiblityChanged;

        /// <summary>
        /// Is raised if chartaxis has changed it visibility. It is used to update nessesary docklayout.
        /// </summary>
        private void OnAxisVisibilityChanged(object sender, EventArgs e)
        {
            InternAxes_VisiblityChanged?.Invoke(sender, e);
        }

        #endregion

        #region IDisposable
        /// <summary>
        /// Status of Disposing process.
        /// </summary>
        private bool disposed = false;
        /// <summary>
        /// Status of disposing process.
        /// </summary>
        public bool Disposed { get { return disposed; } }
        /// <summary>
        /// Dispose override.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // A second call does nothing. With disposing false no managed object is touched; the
            // object is only marked as disposed.
            if (!disposed)
            {
                if (disposing)
                {
                    if (parentScope != null)
                    {
                        // The tab is found by chart GUID, then closed and disposed.
                        TD.SandDock.DockControl dock = this.parentScope.SandDockManager.FindControl(guid);
                        if (dock != null)
                        {
                            dock.Close();
                            dock.Dispose();
                        }
                    }
                    if (chartPanel != null) { chartPanel.Dispose(); }
                    if (xAxis != null) { xAxis.Dispose(); }
                    if (axes != null)
                    {
                        foreach (ScopeViewControlYAxis ycontainer in axes)
                        {
                            ycontainer.Dispose();
                        }

                    }
                    //Clear all registered events
                    if (enabledChannels != null)
                    {
                        enabledChannels.Clear();
                        enabledChannels = null;
                    }
                    if (connectedChannels != null)
                    {
                        connectedChannels.Clear();
                        connectedChannels = null;
                    }
                }
            }
            disposed = true;
        }
        /// <summary>
        /// Finalizer.
        /// </summary>
        ~ScopeViewControlChart()
        {
            Dispose(false);
        }
        /// <summary>
        /// Releases all resources of the chart.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        /// <summary>
        /// Gets Name of chart. Used for serialization.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        #region Explicat Interfaceimplementation
        #region IScopeChart Members

        scopeDisplayModes IScopeChart.ChartType
        {
            get
            {
                return chartType;
            }
            set
            {
                this.ChartType = value;
            }
        }

        IScopeCursorModule IScopeChart.CursorModule
        {
            get
            {
                return cursorModule;
            }
            set
            {
                // Wraps the loaded data in a new CursorModule without raising CursorModuleChanged.
                cursorModule = new CursorModule(value);
            }
        }

        string IScopeChart.Name
        {
            get
            {
                return name;
            }
            set
            {
                this.Name = value;
            }
        }

        IScopeChartOperating IScopeChart.Operating
        {
            get
            {
                return operating;
            }
            set
            {
                // Wraps the data in a new ChartOperating without raising OperatingChanged.
                operating = new ChartOperating(value);
            }
        }

        IScopeChartStyle IScopeChart.Style
        {
            get
            {
                return style;
            }
            set
            {
                // Goes through the Style property, so the overwrite-mode handler moves to the new
                // style.
                this.Style = new ChartStyle(value);
            }
        }

        IScopeXAxis IScopeChart.XAxis
        {
            get
            {
                return xAxis;
            }
            set
            {
                // Replaces the X axis directly. Its parent chart is set in OnParentScopeChanged.
                xAxis = new ScopeViewControlXAxis(value);
            }
        }

        System.Collections.Generic.List<IScopeXYAxis> IScopeChart.XYAxes
        {
            get
            {
                // Returns only the XY axes.
                System.Collections.Generic.List<IScopeXYAxis> ixyaxes = new List<IScopeXYAxis>();
                for (int i = 0; i < this.axes.Count; i++)
                {
                    if (this.axes[i] is IScopeXYAxis)
                    {
                        ixyaxes. Add((IScopeXYAxis)this.axes[i]);
                    }
                }
                return ixyaxes;
            }
            set
            {
                if (axes == null)
                {
                    axes = new EventList<ScopeViewControlYAxis>();
                    InternAxes.ContentChanged += this.InternAxes_ContentChanged;
                }

                // Appends without clearing, so XYAxes must be assigned after YAxes.
                foreach (IScopeXYAxis axis in value)
                {
                    ScopeViewControlXYAxis xyaxes = new ScopeViewControlXYAxis(axis);
                    axes.Add(xyaxes);
                }
            }
        }


        System.Collections.Generic.List<IScopeYAxis> IScopeChart.YAxes
        {
            get
            {
                // Returns every axis that is not an XY axis, including array axes.
                System.Collections.Generic.List<IScopeYAxis> iaxes = new List<IScopeYAxis>();
                foreach (IScopeYAxis axis in this.axes)
                {
                    if (!(axis is IScopeXYAxis))
                    {
                        iaxes.Add(axis);
                    }
                }
                return iaxes;
            }
            set
            {
                if (axes == null)
                {
                    axes = new EventList<ScopeViewControlYAxis>();
                    InternAxes.ContentChanged += this.InternAxes_ContentChanged;
                }
                else
                {
                    // Existing axes are removed before the loaded ones are added.
                    axes.Clear();
                }
                foreach (IScopeYAxis axis in value)
                {
                    ScopeViewControlYAxis xyaxes;
                    // Array axes keep their type, and every other axis becomes a vertical YT axis.
                    if (axis is IScopeArrayAxis)
                    {
                        xyaxes = new ScopeViewControlArrayAxis((IScopeArrayAxis)axis);
                    }
                    else
                    {
                        xyaxes = new ScopeViewControlYAxis(axis, Orientation.Vertical);
                    }

                    axes.Add(xyaxes);
                }
            }
        }

        #endregion
        #region IScopeStyled Member

        /// <summary>
        /// Layout settings of the chart.
        /// </summary>
        [XmlIgnore()]
        public ILayoutEvents Settings
        {
            get { return Style; }
        }

        #endregion
        #region ITitledEntity Members

        /// <summary>
        /// Title of the chart, equal to its name.
        /// </summary>
        [XmlIgnore()]
        public string Title
        {
            get
            {
                return this.Name;
            }
            set
            {
                this.Name = value;
            }
        }

        /// <summary>
        /// Level of the title.
        /// </summary>
        [XmlIgnore()]
        public int Level
        {
            get
            {
                // Always 2. Every constructor sets it and nothing else changes it.
                return level;
            }
        }

        /// <summary>
        /// Is raised if the title has changed.
        /// </summary>
        public event EventHandler TitleChanged;

        /// <summary>
        /// The sort priority to order the Charts.
        /// </summary>
        public int SortPriority
        {
            // Defaults to -1 for new charts.
            get { return sortPriorty; }
            set
            {
                if (this.sortPriorty != value)
                {
                    this.sortPriorty = value;
                    OnSortPriorityChanged();
                }
            }
        }
        /// <summary>
        /// Is raised if the sort priority has changed.
        /// </summary>
        public event EventHandler SortPriorityChanged;
        /// <summary>
        /// Is raised if the sort priority has changed.
        /// </summary>
        protected internal virtual void OnSortPriorityChanged()
        {
            this.UnsavedChanges = true;
            if (this.SortPriorityChanged != null) { this.SortPriorityChanged(this, EventArgs.Empty); }
        }

        /// <summary>
        /// Used to restrict the max sample count for the channels, which are assigned to the chart.
        /// </summary>
        public uint MaxResolution
        {
            get { return maxResolution; }
            set
            {
                if (maxResolution != value)
                {
                    // Only flags unsaved changes. An existing group keeps its width until
                    // SetSendGroup runs again, which is the only place MaxResolution is used, for
                    // the XY normal group.
                    this.maxResolution = value;
                    OnMaxResolutionChanged();
                }
            }
        }
        /// <summary>
        /// Is raised if the max resolution has changed.
        /// </summary>
        public event EventHandler MaxResolutionChanged;
        /// <summary>
        /// Is raised if the max resolution has changed.
        /// </summary>
        protected internal virtual void OnMaxResolutionChanged()
        {
            this.UnsavedChanges = true;
            if (this.MaxResolutionChanged != null) { this.MaxResolutionChanged(this, EventArgs.Empty); }
        }
        #endregion
        #endregion

        #region SelectedEvent
        /// <summary>
        /// Is raised if the chart has been selected.
        /// </summary>
        public event EventHandler Selected;
        /// <summary>
        /// Raises the Selected event.
        /// </summary>
        internal void RaiseSelected()
        {
            if (this.Selected != null)
            {
                this.Selected(this, EventArgs.Empty);
            }
        }
        #endregion
    }
}
