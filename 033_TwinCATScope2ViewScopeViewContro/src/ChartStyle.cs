namespace TwinCAT.Scope2.View.ScopeViewControlLib
{
    using System;
    using System.Drawing;
    using System.Xml.Serialization;
    
    using TwinCAT.Scope2.Communications;
    using TwinCAT.Scope2.Tools;
    using TwinCAT.Scope2.Charting.ChartingBase;
    
    
    /// <summary>
    /// The Chart Style is component of chart and provides all behaviour,
    /// that makes the on-screen-appearance of a chart.
    /// </summary>
    [System.ComponentModel.Browsable(true)]
    [Serializable()]
    public class ChartStyle : ICloneable, IScopeChartStyle, ILayoutEvents {
        
        #region Private-Instance-variables
        /// <summary>
        /// Null while the style is detached; every change handler checks it first, so a detached
        /// style only stores values and raises its events.
        /// </summary>
        private ScopeViewControlChart parentChart;
        /// <summary>
        /// Plum marks "not yet chosen": on attaching to a chart it is replaced by the scope's chart
        /// colour table, so a real Plum background would also be overwritten then.
        /// </summary>
        private Color backgroundColor = Color.Plum;
        private Color borderColor = Color.Plum;
        private bool isSmooth;
        /// <summary>
        /// Smoothing time; the setter raises anything below 10 to 10.
        /// </summary>
        private int smoothTime = 100;
        /// <summary>
        /// Sixteen entries, all gray at construction; entries 0 to 4, 8 and 9 are refreshed from
        /// the scope and this style each time the table is read while attached.
        /// </summary>
        private int[] colorTable;
        private bool yZoom = true;
        private bool stackedYAxes;
        private bool visibleToolStrip = true;
        private bool visibleTimestrip = true;
        private bool autoStartOnRecord = true;
        /// <summary>
        /// Default of 100000000 in the 100 ns units stated on BaseTime.
        /// </summary>
        private long baseTime = 100000000; //100ns
        private bool _displayOverwriteMode = false;
        private string comment;
        private bool scaleOnZoom = true;
        /// <summary>
        /// 16 by 16 is also the smallest size the setter accepts.
        /// </summary>
        private Size buttonSize = new Size(16, 16);
        private float toolStripFontSize;
        private float timeStripFontSize;
        private ButtonsEnabled enabledButtons = ButtonsEnabled.All;
        private TimesEnabled enabledTimeLabels = TimesEnabled.All;
        private bool showName;
        private bool visibleOverview;
        private bool dataPointToolTip;
        private bool extendTimeStringFormat = true;
        #endregion
        
        #region Constructors
        /// <summary>
        /// Default contstructor.
        /// </summary>
        public ChartStyle() {
            
            // The table must exist before ParentChart is set, because attaching reads
            // ColorTable[0] and [1].
            this.colorTable = new int[16];
            for (int i = 0; i < this.colorTable.Length; i++) {
                this.colorTable[i] = Tools.ColorConversion.ColorToRGB(Color.Gray);
            }
        }
        
        /// <summary>
        /// Copy-Constructor.
        /// </summary>
        /// <param name="ichart">the chartstyle to be replaced</param>
        public ChartStyle(IScopeChartStyle ichart) : 
                this() {
            // Goes through the properties, so each copied value raises its change event, but no
            // chart is touched because this copy is not attached yet.
            this.BackgroundColorValue = ichart.BackgroundColorValue;
            this.BorderColorValue = ichart.BorderColorValue;
            this.IsSmooth = ichart.IsSmooth;
            this.SmoothTime = ichart.SmoothTime;
            this.StackedYAxes = ichart.StackedYAxes;
            this.VisibleTimestrip = ichart.VisibleTimestrip;
            this.VisibleToolstrip = ichart.VisibleToolstrip;
            this.YZoom = ichart.YZoom;
            this.BaseTime = ichart.BaseTime;
            this.Comment = ichart.Comment;
            this.ScaleOnZoom = ichart.ScaleOnZoom;
            this.AutoStartOnRecord = ichart.AutoStartOnRecord;
            this.ButtonSize = ichart.ButtonSize;
            this.TimeStripFontSize = ichart.TimeStripFontSize;
            this.ToolStripFontSize = ichart.ToolStripFontSize;
            this.EnabledButtons = ichart.EnabledButtons;
            // These four go to the fields directly, so no change events are raised for them,
            // unlike the lines above.
            this.enabledTimeLabels = ichart.EnabledTimeLabels;
            this.showName = ichart.ShowName;
            this.visibleOverview = ichart.VisibleOverview;
            this.dataPointToolTip = ichart.DataPointToolTip;
            this.extendTimeStringFormat = ichart.ExtendTimeStringFormat;
            this.DisplayOverwriteMode = ichart.DisplayOverwriteMode;
        }
        
        /// <summary>
        /// Constructor used by the <see cref="ScopeViewControlChart"/> itself.
        /// </summary>
        /// <param name="parent">the parent Chart, which corresponds to the GraphicalChart the chartstyle belongs to</param>
        internal ChartStyle(ScopeViewControlChart parent) : 
                this() {
            this.ParentChart = parent;
        }
        #endregion
        
        #region Event-Handlers
        /// <summary>
        /// Keeps charts added to the control later in line with this style's canvas colour, tooltip
        /// and zoom scaling.
        /// </summary>
        private void ChartControl_ChartAdded(object sender, ChartElementEventArgs e) {
            Chart c = e.ChartElement as Chart;
            this.InitChart(c);
        }
        #endregion
        
        #region Public-Properties
        /// <summary>
        /// Reflects the chart this class belongs to.
        /// </summary>
        /// <remarks>
        /// <p>Access must be InternalVisible.</p>
        /// <p>Access must construction time interna visible only</p>
        /// </remarks>
        [XmlIgnore()]
        public ScopeViewControlChart ParentChart {
            get {
                return this.parentChart;
            }
            // Only an actual change reattaches, so setting the same chart twice does not hook
            // ChartAdded a second time.
            internal set {
                if ((this.parentChart != value)) {
                    this.parentChart = value;
                    this.OnParentChartChanged();
                }
            }
        }
        /// <summary>
        /// Raised when <see cref="ChartStyle.ParentChart"/> changed.
        /// </summary>
        internal event EventHandler ParentChartChanged;
        
        /// <summary>
        /// Raises the <see cref="ParentChartChanged"/>-event and updates the <see cref="ScopeViewControlChart.ChartControl"/>.
        /// </summary>
        protected virtual void OnParentChartChanged() {
            // Pushes every stored setting onto the newly attached chart, since setters called
            // while detached changed only fields.
            if ((this.parentChart != null)) {
                // The handler is never unhooked here, so a style moved between charts stays
                // subscribed to the earlier control too.
                this.parentChart.ChartControl.ChartAdded += this.ChartControl_ChartAdded;
                // Plum placeholders are replaced by entries 0 and 1 of the scope's chart colour
                // table, read through ColorTable, which requires a parent scope.
                if ((this.backgroundColor == Color.Plum)) {
                    this.BackgroundColorValue = this.ColorTable[0];
                }
                if ((this.borderColor == Color.Plum)) {
                    this.BorderColorValue = this.ColorTable[1];
                }
                // The control's back colour is the border colour; the background colour goes to
                // each chart canvas instead.
                this.parentChart.ChartControl.BackColor = this.borderColor;
                this.parentChart.ChartControl.TitleLabel.Enabled = this.showName;
                // XtY charts keep their own title colour; others take the X axis colour.
                if (this.parentChart.ChartType != scopeDisplayModes.XYZ) {
                    this.parentChart.ChartControl.TitleLabel.Color = this.parentChart.XAxis.Style.Color;
                }
                this.parentChart.ChartControl.TitleLabel.Text = this.parentChart.Title;
                foreach (Chart c in this.parentChart.ChartControl.Charts) {
                    this.InitChart(c);
                }
                this.parentChart.ChartPanel.ShowTimebar = this.visibleTimestrip;
                this.parentChart.ChartPanel.ShowToolbar = this.visibleToolStrip;
                this.parentChart.ChartPanel.ButtonSize = this.buttonSize;
                this.parentChart.ChartPanel.ToolStripFontSize = this.toolStripFontSize;
                this.parentChart.ChartPanel.TimeStripFontSize = this.timeStripFontSize;
                this.parentChart.ChartPanel.EnabledButtons = this.enabledButtons;
                this.parentChart.ChartPanel.EnabledTimeLabels = this.enabledTimeLabels;
                // Reuses the change handler, which also marks the chart unsaved on every attach.
                this.OnVisibleOverviewChanged();
                if (this.visibleOverview) {
                    // The overview takes 0.2 of the panel, set only when the overview is visible.
                    this.parentChart.ChartPanel.SetOverviewSize(0.2f);
                }
            }
            if ((this.ParentChartChanged != null)) {
                this.ParentChartChanged(this, EventArgs.Empty);
            }
        }
        
        /// <summary>
        /// The chart-control's background color. Shown when signal has been drawn.
        /// </summary>
        [XmlIgnore()]
        public Color BackgroundColor {
            get {
                return this.backgroundColor;
            }
            set {
                if ((this.backgroundColor != value)) {
                    this.backgroundColor = value;
                    this.OnBackgroundColorChanged();
                }
            }
        }
        /// <summary>
        /// Raised when <see cref="BackgroundColor"/> has been changed.
        /// </summary>
        public event EventHandler BackgroundColorChanged;
        
        /// <summary>
        /// Raises the <see cref="BackgroundColorChanged"/>-event and redraws the chart.
        /// </summary>
        protected virtual void OnBackgroundColorChanged() {
            // Attached: every chart canvas is recoloured and the project marked unsaved.
            if ((this.parentChart != null)) {
                foreach (Chart c in this.parentChart.ChartControl.Charts) {
                    c.Canvas.BackColor = this.backgroundColor;
                }
                this.parentChart.UnsavedChanges = true;
            }
            if ((this.BackgroundColorChanged != null)) {
                this.BackgroundColorChanged(this, EventArgs.Empty);
            }
            // ColorChanged comes from ILayoutEvents, whose Color maps to the background colour, so
            // it fires only here and not for the border.
            if ((this.ColorChanged != null)) {
                this.ColorChanged(this, System.EventArgs.Empty);
            }
        }
        /// <summary>
        /// Reflects the chart-color as an integer; 1:1 mapping; no type casting is performed.
        /// </summary>
        public int BackgroundColorValue {
            get {
                return this.BackgroundColor.ToArgb();
            }
            set {
                // Color.FromArgb keeps the alpha byte, so the round trip with ToArgb preserves the
                // exact value.
                this.BackgroundColor = Color.FromArgb(value);
            }
        }
        
        /// <summary>
        /// The color, the chart's border will be drawn with at its color.
        /// </summary>
        [XmlIgnore()]
        public Color BorderColor {
            get {
                return this.borderColor;
            }
            set {
                if ((this.borderColor != value)) {
                    this.borderColor = value;
                    this.OnBorderColorChanged();
                }
            }
        }
        /// <summary>
        /// Raised when <see cref="BorderColor"/> has been changed.
        /// </summary>
        public event EventHandler BorderColorChanged;
        
        /// <summary>
        /// Raises the <see cref="BorderColorChanged"/>-event and redraws the chart.
        /// </summary>
        protected virtual void OnBorderColorChanged() {
            if ((this.parentChart != null)) {
                this.parentChart.ChartControl.BackColor = this.borderColor;
                this.parentChart.UnsavedChanges = true;
            }
            if ((this.BorderColorChanged != null)) {
                this.BorderColorChanged(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Reflects the border-color as an integer; 1:1 mapping; no type casting is performed.
        /// </summary>
        public int BorderColorValue {
            get {
                return this.BorderColor.ToArgb();
            }
            set {
                this.BorderColor = Color.FromArgb(value);
            }
        }
        
        /// <summary>
        /// The smoothness of diagram-pens.
        /// </summary>
        public bool IsSmooth {
            get {
                return this.isSmooth;
            }
            set {
                if ((this.isSmooth != value)) {
                    this.isSmooth = value;
                    this.OnIsSmoothChanged();
                }
            }
        }
        /// <summary>
        /// Raised when <see cref="IsSmooth"/> changed.
        /// </summary>
        public event EventHandler IsSmoothChanged;
        
        /// <summary>
        /// Raises the <see cref="IsSmoothChanged"/>-event and redraws the chart to reflect the smoothness.
        /// </summary>
        protected virtual void OnIsSmoothChanged() {
            if ((this.parentChart != null)) {
                this.parentChart.UnsavedChanges = true;
            }
            if ((this.IsSmoothChanged != null)) {
                this.IsSmoothChanged(this, EventArgs.Empty);
            }
        }
        
        /// <summary>
        /// The time to be evaluated while calculating smooth-cuves.
        /// </summary>
        public int SmoothTime {
            get {
                return this.smoothTime;
            }
            set {
                // Values below 10, including zero and negatives, become 10; the comparison uses
                // the clamped value, so setting 5 while already 10 raises nothing.
                if ((value < 10)) {
                    value = 10;
                }
                if ((this.smoothTime != value)) {
                    this.smoothTime = value;
                    this.OnSmoothTimeChanged();
                }
            }
        }
        /// <summary>
        /// Raised when <see cref="SmoothTime"/> has been changed.
        /// </summary>
        public event EventHandler SmoothTimeChanged;
        
        /// <summary>
        /// Raises <see cref="SmoothTimeChanged"/>-event and redraws the chart.
        /// </summary>
        protected virtual void OnSmoothTimeChanged() {
            if ((this.parentChart != null)) {
                this.parentChart.UnsavedChanges = true;
            }
            if ((this.SmoothTimeChanged != null)) {
                this.SmoothTimeChanged(this, EventArgs.Empty);
            }
        }
        
        /// <summary>
        /// Whether to y-zoom using right mouse-button or toolbar-zoom functionality or not.
        /// </summary>
        public bool YZoom {
            get {
                return this.yZoom;
            }
            set {
                if ((this.yZoom != value)) {
                    this.yZoom = value;
                    this.OnYZoomChanged();
                }
            }
        }
        /// <summary>
        /// Raised when <see cref="YZoom"/> has been changed.
        /// </summary>
        public event EventHandler YZoomChanged;
        
        /// <summary>
        /// Raises the <see cref="YZoomChanged"/>-event and redraws the chart.
        /// </summary>
        protected virtual void OnYZoomChanged() {
            if ((this.parentChart != null)) {
                // Each Y axis is rescaled first so that turning Y zoom off or on takes effect on
                // the current view.
                foreach (ScopeViewControlYAxis yaxis in this.parentChart.Axes) {
                    yaxis.Style.Rescale();
                }
                // The active mouse mode is moved to its X-only or XY counterpart so the tool in
                // use stays the same kind; other modes are left unchanged.
                if ((this.yZoom == false)) {
                    // X Only Mode
                    if ((this.parentChart.ChartOperating.ActiveMouseMode == MouseModes.ZOOM_XY)) {
                        this.parentChart.ChartOperating.ActiveMouseMode = MouseModes.ZOOM_X;
                    }
                    else if ((this.parentChart.ChartOperating.ActiveMouseMode == MouseModes.PANNING_XY)) {
                        this.parentChart.ChartOperating.ActiveMouseMode = MouseModes.PANNING_X;
                    }
                }
                else {
                    // XY Mode
                    if ((this.parentChart.ChartOperating.ActiveMouseMode == MouseModes.ZOOM_X)) {
                        this.parentChart.ChartOperating.ActiveMouseMode = MouseModes.ZOOM_XY;
                    }
                    else if ((this.parentChart.ChartOperating.ActiveMouseMode == MouseModes.PANNING_X)) {
                        this.parentChart.ChartOperating.ActiveMouseMode = MouseModes.PANNING_XY;
                    }
                }
                this.parentChart.UnsavedChanges = true;
            }
            if ((this.YZoomChanged != null)) {
                this.YZoomChanged(this, EventArgs.Empty);
            }
        }
        
        /// <summary>
        /// A color-table meant to be used for UI-customizations containing custom colors.
        /// </summary>
        [XmlIgnore()]
        public int[] ColorTable {
            // Reading this getter while attached overwrites entries 0 to 4, 8 and 9, so values
            // written there are lost on the next read; a parent scope is required.
            get {
                if ((this.parentChart != null)) {
                    this.colorTable[0] = this.parentChart.ParentScope.ChartColorTable[0].ToArgb();
                    this.colorTable[1] = this.parentChart.ParentScope.ChartColorTable[1].ToArgb();
                    this.colorTable[2] = this.parentChart.ParentScope.CursorColorTable[0].ToArgb();
                    this.colorTable[3] = this.parentChart.ParentScope.CursorColorTable[1].ToArgb();
                    this.colorTable[4] = this.parentChart.ParentScope.AxisColorTable[0].ToArgb();
                    this.colorTable[8] = this.backgroundColor.ToArgb();
                    this.colorTable[9] = this.borderColor.ToArgb();
                }
                return this.colorTable;
            }
        }
        
        /// <summary>
        /// Whether to stack y-axes or not.
        /// </summary>
        public bool StackedYAxes {
            get {
                return this.stackedYAxes;
            }
            set {
                if ((this.stackedYAxes != value)) {
                    this.stackedYAxes = value;
                    this.OnStackedYAxesChanged();
                }
            }
        }
        /// <summary>
        /// Raises when <see cref="StackedYAxes"/> has chanaged.
        /// </summary>
        public event EventHandler StackedYAxesChanged;
        
        /// <summary>
        /// Raises the <see cref="StackedYAxesChanged"/>-event and rebuilds and recontrols
        /// axes-layout.
        /// </summary>
        protected virtual void OnStackedYAxesChanged() {
            if ((this.parentChart != null)) {
                this.parentChart.UnsavedChanges = true;
                // The project is marked unsaved before the axes are laid out again in stacked or
                // side-by-side form.
                this.parentChart.SetAxesLayout();
            }
            if ((this.StackedYAxesChanged != null)) {
                this.StackedYAxesChanged(this, EventArgs.Empty);
            }
        }
        
        /// <summary>
        /// Whether to show the chart's toolbar or not.
        /// </summary>
        public bool VisibleToolstrip {
            get {
                return this.visibleToolStrip;
            }
            set {
                if ((this.visibleToolStrip != value)) {
                    this.visibleToolStrip = value;
                    this.OnVisibleToolstripChanged();
                }
            }
        }
        /// <summary>
        /// Raised when <see cref="VisibleToolstrip"/> has been changed.
        /// </summary>
        public event EventHandler VisibleToolstripChanged;
        
        /// <summary>
        /// Raises the <see cref="VisibleToolstripChanged"/>-event and toggles the chart's
        /// toolbar.
        /// </summary>
        protected virtual void OnVisibleToolstripChanged() {
            if ((this.parentChart != null)) {
                this.parentChart.ChartPanel.ShowToolbar = this.visibleToolStrip;
                this.parentChart.UnsavedChanges = true;
            }
            if ((this.VisibleToolstripChanged != null)) {
                this.VisibleToolstripChanged(this, EventArgs.Empty);
            }
        }
        
        /// <summary>
        /// Whether to show the timebar or not.
        /// </summary>
        public bool VisibleTimestrip {
            get {
                return this.visibleTimestrip;
            }
            set {
                if ((this.visibleTimestrip != value)) {
                    this.visibleTimestrip = value;
                    this.OnVisibleTimestripChanged();
                }
            }
        }
        /// <summary>
        /// Raised when <see cref="VisibleTimestrip"/> has been changed.
        /// </summary>
        public event EventHandler VisibleTimestripChanged;
        
        /// <summary>
        /// Raises the <see cref="VisibleTimestripChanged"/>-event and toggles the chart's
        /// timebar.
        /// </summary>
        protected virtual void OnVisibleTimestripChanged() {
            if ((this.parentChart != null)) {
                this.parentChart.ChartPanel.ShowTimebar = this.visibleTimestrip;
                this.parentChart.UnsavedChanges = true;
            }
            if ((this.VisibleTimestripChanged != null)) {
                this.VisibleTimestripChanged(this, EventArgs.Empty);
            }
        }
        
        /// <summary>
        /// Whether to automatically start the chart's generator when the scopeview's
        /// acquisition-state changes to <see cref="ScopeViewControlStates.RECORD"/>.
        /// </summary>
        public bool AutoStartOnRecord {
            get {
                return this.autoStartOnRecord;
            }
            set {
                if ((this.autoStartOnRecord != value)) {
                    this.autoStartOnRecord = value;
                    this.OnAutoStartOnRecordChanged();
                }
            }
        }
        /// <summary>
        /// Raised when <see cref="AutoStartOnRecord"/> has been changed.
        /// </summary>
        public event EventHandler AutoStartOnRecordChanged;
        
        /// <summary>
        /// Raises the <see cref="AutoStartOnRecordChanged"/> event.
        /// </summary>
        protected internal virtual void OnAutoStartOnRecordChanged() {
            if ((this.parentChart != null)) {
                this.parentChart.UnsavedChanges = true;
            }
            if ((this.AutoStartOnRecordChanged != null)) {
                this.AutoStartOnRecordChanged(this, EventArgs.Empty);
            }
        }
        
        /// <summary>
        /// The basetime used for calculating datapoints; in 100ns.
        /// </summary>
        public long BaseTime {
            get {
                return this.baseTime;
            }
            set {
                if ((this.baseTime != value)) {
                    this.baseTime = value;
                    this.OnBaseTimeChanged();
                }
            }
        }
        /// <summary>
        /// Raised when <see cref="BaseTime"/> has been changed.
        /// </summary>
        public event EventHandler BaseTimeChanged;
        
        /// <summary>
        /// Raises the <see cref="BaseTimeChanged"/>-event.
        /// </summary>
        protected internal virtual void OnBaseTimeChanged() {
            if ((this.parentChart != null)) {
                this.parentChart.UnsavedChanges = true;
            }
            if ((this.BaseTimeChanged != null)) {
                this.BaseTimeChanged(this, EventArgs.Empty);
            }
        }
        public bool DisplayOverwriteMode {
            get {
                return this._displayOverwriteMode;
            }
            set {
                if ((this._displayOverwriteMode != value)) {
                    this._displayOverwriteMode = value;
                    this.OnDisplayOverwriteModeChanged();
                }
            }
        }
        public event System.EventHandler DisplayOverwriteModeChanged;
        /// <summary>
        /// A master chart passes the new value to each chart that names it as master; those charts'
        /// setters only act on a real change, so the call does not loop back.
        /// </summary>
        protected internal virtual void OnDisplayOverwriteModeChanged() {
            if ((this.parentChart != null)) {
                this.parentChart.UnsavedChanges = true;
                if ((this.parentChart.IsMaster && (this.parentChart.ParentScope != null))) {
                    foreach (ScopeViewControlChart c in this.parentChart.ParentScope.Charts) {
                        // Skips this chart and other masters, so only charts whose MasterChart is
                        // this chart's GUID are updated.
                        if ((((c != this.parentChart) 
                                    && (c.IsMaster != true)) 
                                    && (c.MasterChart == this.parentChart.GUID))) {
                            c.Style.DisplayOverwriteMode = this.DisplayOverwriteMode;
                        }
                    }
                }
            }
            if ((this.DisplayOverwriteModeChanged != null)) {
                this.DisplayOverwriteModeChanged(this, System.EventArgs.Empty);
            }
        }
        
        /// <summary>
        /// A comment that may be added by the user.
        /// </summary>
        public string Comment {
            get {
                return this.comment;
            }
            set {
                if ((this.comment != value)) {
                    this.comment = value;
                    this.OnCommentChanged();
                }
            }
        }
        /// <summary>
        /// Raised when <see cref="Comment"/> has been changed.
        /// </summary>
        public event EventHandler CommentChanged;
        
        /// <summary>
        /// Raises the <see cref="CommentChanged"/>-event.
        /// </summary>
        protected internal virtual void OnCommentChanged() {
            if ((this.parentChart != null)) {
                this.parentChart.UnsavedChanges = true;
            }
            if ((this.CommentChanged != null)) {
                this.CommentChanged(this, EventArgs.Empty);
            }
        }
        
        /// <summary>
        /// Whether to scale the chart's datapoints to themselves after zooming or not.
        /// </summary>
        public bool ScaleOnZoom {
            get {
                return this.scaleOnZoom;
            }
            set {
                if ((this.scaleOnZoom != value)) {
                    this.scaleOnZoom = value;
                    this.OnScaleOnZoomChanged();
                }
            }
        }
        /// <summary>
        /// Raised when <see cref="ScaleOnZoom"/> has been changed.
        /// </summary>
        public event EventHandler ScaleOnZoomChanged;
        
        /// <summary>
        /// Raises the <see cref="ScaleOnZoomChanged"/>-event.
        /// </summary>
        protected internal virtual void OnScaleOnZoomChanged() {
            if ((this.parentChart != null)) {
                foreach (Chart chart in this.parentChart.ChartControl.Charts) {
                    chart.ScaleAfterZoom = this.scaleOnZoom;
                }
                this.parentChart.UnsavedChanges = true;
            }
            if ((this.ScaleOnZoomChanged != null)) {
                this.ScaleOnZoomChanged(this, EventArgs.Empty);
            }
        }
        
        /// <summary>
        /// The scochart's button-size.
        /// </summary>
        public Size ButtonSize {
            get {
                return this.buttonSize;
            }
            set {
                // Sizes under 16 in either dimension are ignored without an error and without an
                // event.
                if (((value.Width < 16) 
                            || (value.Height < 16))) {
                    return;
                }
                if ((this.buttonSize != value)) {
                    this.buttonSize = value;
                    this.OnButtonSizeChanged();
                }
            }
        }
        /// <summary>
        /// Raised when <see cref="ButtonSize"/> has been changed.
        /// </summary>
        public event EventHandler ButtonSizeChanged;
        
        /// <summary>
        /// Raises the <see cref="ButtonSizeChanged"/>-event.
        /// </summary>
        protected internal virtual void OnButtonSizeChanged() {
            if ((this.parentChart != null)) {
                this.parentChart.ChartPanel.ButtonSize = this.buttonSize;
                this.ParentChart.UnsavedChanges = true;
            }
            if ((this.ButtonSizeChanged != null)) {
                this.ButtonSizeChanged(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// The scochart's tool-strip font-size.
        /// </summary>
        public float ToolStripFontSize {
            get {
                return this.toolStripFontSize;
            }
            set {
                if ((this.toolStripFontSize != value)) {
                    this.toolStripFontSize = value;
                    this.OnToolStripFontSizeChanged();
                }
            }
        }
        /// <summary>
        /// Raised when <see cref="ToolStripFontSize"/> has been changed.
        /// </summary>
        public event EventHandler ToolStripFontSizeChanged;
        
        /// <summary>
        /// Raises the <see cref="ToolStripFontSizeChanged"/>-event.
        /// </summary>
        protected internal virtual void OnToolStripFontSizeChanged() {
            if ((this.parentChart != null)) {
                this.parentChart.ChartPanel.ToolStripFontSize = this.toolStripFontSize;
                this.parentChart.UnsavedChanges = true;
            }
            if ((this.ToolStripFontSizeChanged != null)) {
                this.ToolStripFontSizeChanged(this, EventArgs.Empty);
            }
        }
        
        /// <summary>
        /// The chart's time-strip font-size.
        /// </summary>
        public float TimeStripFontSize {
            get {
                return this.timeStripFontSize;
            }
            set {
                if ((this.timeStripFontSize != value)) {
                    this.timeStripFontSize = value;
                    this.OnTimeStripFontSizeChanged();
                }
            }
        }
        /// <summary>
        /// Raised when <see cref="TimeStripFontSize"/> has been changed.
        /// </summary>
        public event EventHandler TimeStripFontSizeChanged;
        
        /// <summary>
        /// Raises the <see cref="TimeStripFontSizeChanged"/>-event.
        /// </summary>
        protected internal virtual void OnTimeStripFontSizeChanged() {
            if ((this.parentChart != null)) {
                this.parentChart.ChartPanel.TimeStripFontSize = this.timeStripFontSize;
                this.parentChart.UnsavedChanges = true;
            }
            if ((this.TimeStripFontSizeChanged != null)) {
                this.TimeStripFontSizeChanged(this, EventArgs.Empty);
            }
        }
        
        /// <summary>
        /// The buttons enabled in chart-toolstrip.
        /// </summary>
        public TwinCAT.Scope2.Communications.ButtonsEnabled EnabledButtons {
            get {
                return this.enabledButtons;
            }
            set {
                if ((this.enabledButtons != value)) {
                    this.enabledButtons = value;
                    this.OnEnabledButtonsChanged();
                }
            }
        }
        /// <summary>
        /// Raised when <see cref="EnabledButtons"/> has been changed.
        /// </summary>
        public event EventHandler EnabledButtonsChanged;
        
        /// <summary>
        /// Raises the <see cref="EnabledButtonsChanged"/>-event.
        /// </summary>
        protected internal virtual void OnEnabledButtonsChanged() {
            if ((this.parentChart != null)) {
                this.parentChart.ChartPanel.EnabledButtons = this.enabledButtons;
                this.parentChart.UnsavedChanges = true;
            }
            if ((this.EnabledButtonsChanged != null)) {
                this.EnabledButtonsChanged(this, EventArgs.Empty);
            }
        }
        
        /// <summary>
        /// The enabled time-labels.
        /// </summary>
        public TwinCAT.Scope2.Communications.TimesEnabled EnabledTimeLabels {
            get {
                return this.enabledTimeLabels;
            }
            set {
                if ((this.enabledTimeLabels != value)) {
                    this.enabledTimeLabels = value;
                    this.OnEnabledTimeLabelsChanged();
                }
            }
        }
        /// <summary>
        /// Raised when <see cref="EnabledTimeLabels"/> has been changed.
        /// </summary>
        public event EventHandler EnabledTimeLabelsChanged;
        
        /// <summary>
        /// Raises the <see cref="EnabledTimeLabelsChanged"/>-event.
        /// </summary>
        protected internal virtual void OnEnabledTimeLabelsChanged() {
            if ((this.parentChart != null)) {
                this.parentChart.ChartPanel.EnabledTimeLabels = this.enabledTimeLabels;
                this.parentChart.UnsavedChanges = true;
            }
            if ((this.EnabledTimeLabelsChanged != null)) {
                this.EnabledTimeLabelsChanged(this, EventArgs.Empty);
            }
        }
        
        /// <summary>
        /// Whether to display the title-text or not.
        /// </summary>
        public bool ShowName {
            get {
                return this.showName;
            }
            set {
                if ((this.showName != value)) {
                    this.showName = value;
                    this.OnShowNameChanged();
                }
            }
        }
        /// <summary>
        /// Raised when <see cref="ShowName"/> has been changed.
        /// </summary>
        public event EventHandler ShowNameChanged;
        
        /// <summary>
        /// Raises the <see cref="ShowNameChanged"/>-event.
        /// </summary>
        protected internal virtual void OnShowNameChanged() {
            // Title text and colour are refreshed before it is enabled so a title that appears
            // shows current values; unlike attaching, XtY charts also get the X axis colour here.
            if ((this.parentChart != null)) {
                this.parentChart.ChartControl.TitleLabel.Text = this.parentChart.Title;
                this.parentChart.ChartControl.TitleLabel.Color = this.parentChart.XAxis.Style.Color;
                this.parentChart.ChartControl.TitleLabel.Enabled = this.showName;
                this.parentChart.UnsavedChanges = true;
            }
            if ((this.ShowNameChanged != null)) {
                this.ShowNameChanged(this, EventArgs.Empty);
            }
        }
        
        /// <summary>
        /// Whether to show overview or not.
        /// </summary>
        public bool VisibleOverview {
            get {
                return this.visibleOverview;
            }
            set {
                if ((this.visibleOverview != value)) {
                    this.visibleOverview = value;
                    this.OnVisibleOverviewChanged();
                }
            }
        }
        /// <summary>
        /// Raised when <see cref="VisibleOverview"/> has been changed.
        /// </summary>
        public event EventHandler VisibleOverviewChanged;
        
        /// <summary>
        /// Raises the <see cref="VisibleOverviewChanged"/>-event.
        /// </summary>
        protected internal virtual void OnVisibleOverviewChanged() {
            if ((this.parentChart != null)) {
                // Only showing the overview does something here; hiding it just marks the chart
                // unsaved.
                if (this.visibleOverview && (this.parentChart.DisplayGroupOverview != null)) {
                    // While recording with at least one connected channel the overview display is
                    // started live; otherwise the existing display is fetched.
                    if ((this.parentChart.ParentScope.Operating.State == ScopeViewControlStates.RECORD) 
                                && (this.parentChart.ConnectedChannels.Count > 0)) {
                        this.parentChart.DisplayGroupOverview.StartDisplay();
                    }
                    else {
                        this.parentChart.DisplayGroupOverview.GetDisplay();
                    }
                }
                this.parentChart.UnsavedChanges = true;
            }
            if ((this.VisibleOverviewChanged != null)) {
                this.VisibleOverviewChanged(this, EventArgs.Empty);
            }
        }
        
        /// <summary>
        /// Whether to show a data-point-tooltip or not.
        /// </summary>
        public bool DataPointToolTip {
            get {
                return this.dataPointToolTip;
            }
            set {
                if ((this.dataPointToolTip != value)) {
                    this.dataPointToolTip = value;
                    this.OnDataPointToolTipChanged();
                }
            }
        }
        /// <summary>
        /// Raised when <see cref="DataPointToolTip"/> has been changed.
        /// </summary>
        public event EventHandler DataPointToolTipChanged;
        
        /// <summary>
        /// Raises the <see cref="DataPointToolTipChanged"/>-event.
        /// </summary>
        protected internal virtual void OnDataPointToolTipChanged() {
            if ((this.parentChart != null)) {
                foreach (Chart gc in this.parentChart.ChartControl.Charts) {
                    gc.Canvas.DataPointToolTip = this.dataPointToolTip;
                }
                this.parentChart.UnsavedChanges = true;
            }
            if ((this.DataPointToolTipChanged != null)) {
                this.DataPointToolTipChanged(this, EventArgs.Empty);
            }
        }
        
        /// <summary>
        /// Whether an addidtional parameter, milliseconds, should be formatted beside hours, minutes and
        /// seconds.
        /// </summary>
        public bool ExtendTimeStringFormat {
            get {
                return this.extendTimeStringFormat;
            }
            set {
                if ((this.extendTimeStringFormat != value)) {
                    this.extendTimeStringFormat = value;
                    this.OnExtendTimeStringFormatChanged();
                }
            }
        }
        /// <summary>
        /// Raised when <see cref="ExtendTimeStringFormat"/> has been changed.
        /// </summary>
        public event EventHandler ExtendTimeStringFormatChanged;
        
        /// <summary>
        /// Raises the <see cref="ExtendTimeStringFormatChanged"/>-event.
        /// </summary>
        protected internal virtual void OnExtendTimeStringFormatChanged() {
            if ((this.parentChart != null)) {
                this.parentChart.UnsavedChanges = true;
            }
            if ((this.ExtendTimeStringFormatChanged != null)) {
                this.ExtendTimeStringFormatChanged(this, EventArgs.Empty);
            }
        }
        #endregion
        
        #region Overrides
        public override string ToString() {
            // Uses the parent chart's name, so this throws while detached.
            return (this.parentChart.Name + ".Style");
        }
        #endregion
        
        #region Nonpublic Methods
        /// <summary>
        /// Applies the per-chart settings of this style and lets the chart's operating state
        /// re-announce the active mouse mode; a parent chart is required.
        /// </summary>
        private void InitChart(TwinCAT.Scope2.Charting.ChartingBase.Chart c) {
            c.Canvas.BackColor = this.backgroundColor;
            c.Canvas.DataPointToolTip = this.dataPointToolTip;
            c.ScaleAfterZoom = this.scaleOnZoom;
            this.parentChart.ChartOperating.OnActiveMouseModeChanged();
        }
        #endregion

		#region ICloneable Members

		public object Clone()
		{
			// The copy is built through the copy constructor and is not attached to any chart.
			return new ChartStyle(this);
		}

		#endregion

		#region IScopeStyled Members

		[XmlIgnore()]
		public IScopeStyled ParentScopeStyled
		{
			get { return this.ParentChart; }
		}

		#endregion

		#region ILayoutEvents Members

		Color ILayoutEvents.Color
		{
			get
			{
				return this.BackgroundColor;
			}
			set
			{
				this.BackgroundColor = value;
			}
		}

		public event EventHandler ColorChanged;

		#endregion

		#region IScopeChartStyle Members



		/// <summary>
		/// Sets most values through the properties so attached charts update and events fire; the
		/// overview and tooltip fields are written directly and raise nothing, and smoothing,
		/// comment, overwrite mode and the time format are left unchanged.
		/// </summary>
		public void ApplyStyle(IScopeChartStyle chartStyle)
		{
			this.AutoStartOnRecord = chartStyle.AutoStartOnRecord;
			// Goes through Color.FromArgb like BackgroundColorValue, so the result is the same as
			// setting that property.
			this.BackgroundColor = Color.FromArgb(chartStyle.BackgroundColorValue);
			this.BaseTime = chartStyle.BaseTime;
			this.BorderColor = Color.FromArgb(chartStyle.BorderColorValue);
			this.ButtonSize = chartStyle.ButtonSize;
			this.EnabledButtons = chartStyle.EnabledButtons;
			this.EnabledTimeLabels = chartStyle.EnabledTimeLabels;
			this.ScaleOnZoom = chartStyle.ScaleOnZoom;
			this.ShowName = chartStyle.ShowName;
			this.StackedYAxes = chartStyle.StackedYAxes;
			this.TimeStripFontSize = chartStyle.TimeStripFontSize;				
			this.ToolStripFontSize = chartStyle.ToolStripFontSize;
			this.VisibleTimestrip = chartStyle.VisibleTimestrip;
			this.VisibleToolstrip = chartStyle.VisibleToolstrip;
			this.YZoom = chartStyle.YZoom;
			this.visibleOverview = chartStyle.VisibleOverview;
			this.dataPointToolTip = chartStyle.DataPointToolTip;
		}  

		#endregion
	}
}
