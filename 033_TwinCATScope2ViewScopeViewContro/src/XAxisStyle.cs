/*
 * Holds the look of a scope chart's horizontal axis (colour, line width, tick count, grid and
 * sub-grid) and applies it to the charting axes. Each property setter clamps or compares the new
 * value, stores it and calls its On...Changed method. When a parent axis is attached, that method
 * marks the parent as having unsaved changes, writes the value onto every X axis of every chart in
 * the parent's chart control, and then raises the matching event. GetNewXAxis and InitNewAxis
 * build or reset a charting axis from the stored values. The copy constructor, Clone and both
 * ApplyStyle overloads bring values in through the same setters.
 */
namespace TwinCAT.Scope2.View.ScopeViewControlLib
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Xml.Serialization;
    using Charting = TwinCAT.Scope2.Charting.ChartingBase;
    using Communications = TwinCAT.Scope2.Communications;


    /// <summary>
    /// The Color properties are XmlIgnore, so XML serialization stores colors through the
    /// ColorValue and GridColorValue integers. The parent link and color table are marked
    /// NonSerialized.
    /// </summary>
    [Serializable]
    public class XAxisStyle : ICloneable, Communications.IScopeXAxisStyle, ILayoutEvents
    {

        /// <summary>
        /// Plum works as an "unset" marker: OnParentAxisChanged replaces a color that still equals
        /// Plum with the first color-table entry.
        /// </summary>
        private Color color = Color.Plum, gridColor = Color.Plum;
        private bool useGrid = true, useSubGrid;
        /// <summary>
        /// These defaults are used only until a setter or a copy constructor overwrites them.
        /// </summary>
        private int ticks = 10, lineWidth = 1, gridLineWidth = 1, subDivisions = 5;
        [NonSerialized]
        private ScopeViewControlXAxis parentAxis;
        /// <summary>
        /// Holds 16 ARGB entries. The ColorTable getter refills it from the parent scope and the
        /// parent chart's axes.
        /// </summary>
        [NonSerialized]
        private int[] colorTable;
        [NonSerialized]
        private string comment;


        /// <summary>
        /// Fills every color-table slot with gray, so a style with no parent still returns a full
        /// table.
        /// </summary>
        public XAxisStyle()
        {
            colorTable = new int[16];
            for(int i = 0; i < colorTable.Length; i++)
                colorTable[i] = Color.Gray.ToArgb();
        }

        /// <summary>
        /// Copies through the public setters, so values below 1 are clamped to 1. No parent is
        /// attached yet, so nothing reaches a chart. Unlike ApplyStyle, this also copies Comment.
        /// </summary>
        public XAxisStyle(Communications.IScopeXAxisStyle iaxis)
            : this()
        {
            ColorValue = iaxis.ColorValue;
            LineWidth = iaxis.LineWidth;
            Ticks = iaxis.Ticks;
            UseGrid = iaxis.UseGrid;
            GridLineWidth = iaxis.GridLineWidth;
            GridColorValue = iaxis.GridColorValue;
            UseSubGrid = iaxis.UseSubGrid;
            SubDivisions = iaxis.SubDivisions;
            Comment = iaxis.Comment;
        }

        /// <summary>
        /// Sets the field directly instead of going through ParentAxis. OnParentAxisChanged does
        /// not run, so Plum colors stay as they are and the charts are not updated here.
        /// </summary>
        internal XAxisStyle(ScopeViewControlXAxis parent)
            : this()
        {
            parentAxis = parent;
        }


        /// <summary>
        /// Sets only the axis line, ticks and labels. Grid and sub-grid settings are applied by
        /// InitNewAxis, not here.
        /// </summary>
        internal Charting.Axis GetNewXAxis(Charting.ValueRange range)
        {
            Charting.Axis chartAxis =
                new Charting.Axis(Orientation.Horizontal)
                {
                    Color = color,
                    LineWidth = lineWidth,
                    BaseTicks = ticks,
                    LabelRange = range,
                    FixLabels = true,
                    Autoscale = false,
                    ScaleMode = Charting.ScaleModes.MinMax,
                    LabelFormatType = Charting.LabelFormatType.TimeSpan
                };

            return chartAxis;
        }
        /// <summary>
        /// Resets an existing charting axis to every stored setting, grid included. Autoscale is
        /// the one value the caller can override, and it defaults to off.
        /// </summary>
        internal void InitNewAxis(Charting.Axis chartAxis, Charting.ValueRange range, bool autoscale = false)
        {
            chartAxis.Grid.Visible = useGrid;
            // The chained assignment gives the grid and the sub-grid the same color. The cast to
            // IGrid is how this code reaches the sub-grid's Color and Visible.
            chartAxis.Grid.Color = ((Charting.IGrid)chartAxis.SubGrid).Color = gridColor;
            chartAxis.Grid.LineWidth = gridLineWidth;
            ((Charting.IGrid)chartAxis.SubGrid).Visible = useSubGrid;
            chartAxis.SubGrid.SubDivisions = subDivisions;
            chartAxis.Color = color;
            chartAxis.LineWidth = lineWidth;
            chartAxis.BaseTicks = ticks;
            chartAxis.LabelRange = range;
            chartAxis.FixLabels = true;
            chartAxis.Autoscale = autoscale;
            chartAxis.ScaleMode = Charting.ScaleModes.MinMax;
            chartAxis.LabelFormatType = Charting.LabelFormatType.TimeSpan;
        }


        #region Properties
        [XmlIgnore]
        public ScopeViewControlXAxis ParentAxis
        {
            get { return parentAxis; }
            internal set
            {
                // Assigning the same parent again does nothing, so the charts are not reset and no
                // event fires.
                if(parentAxis != value)
                {
                    parentAxis = value;
                    OnParentAxisChanged();
                }
            }
        }

        public event EventHandler ParentAxisChanged;
        /// <summary>
        /// Runs on attach and on detach. Only an attach touches the charts. The event is raised in
        /// both cases.
        /// </summary>
        protected virtual void OnParentAxisChanged()
        {
            if(parentAxis != null)
            {
                // Going through the Color and GridColor setters also runs their change handlers.
                // Because the parent is already set, this marks unsaved changes and recolors the
                // title label.
                if(color == Color.Plum)
                    Color = Color.FromArgb(ColorTable[0]);
                if(gridColor == Color.Plum)
                    GridColor = Color.FromArgb(ColorTable[0]);
                // Pushes color, line width and grid visibility, color and width onto every
                // existing X axis. It also turns autoscale off and selects min/max scaling. Ticks,
                // sub-grid visibility and subdivisions are not pushed in this loop.
                foreach(Charting.Chart chart in parentAxis.ParentChart.ChartControl.Charts)
                    foreach(Charting.Axis axis in chart.XAxes)
                    {
                        axis.Autoscale = false;
                        axis.ScaleMode = Charting.ScaleModes.MinMax;
                        axis.Color = color;
                        axis.Grid.Visible = useGrid;
                        axis.LineWidth = lineWidth;
                        axis.Grid.Color = gridColor;
                        axis.Grid.LineWidth = gridLineWidth;
                    }
            }
            // Copying the delegate into a local first would avoid a race if a handler unsubscribes
            // between the null check and the call. Here the field is read twice.
            if(ParentAxisChanged != null)
                ParentAxisChanged(this, EventArgs.Empty);
        }


        [XmlIgnore]
        public Color Color
        {
            get { return color; }
            set
            {
                if(color != value)
                {
                    color = value;
                    OnColorChanged();
                }
            }
        }
        public event EventHandler ColorChanged;
        /// <summary>
        /// Besides the X axes, the parent chart control's title label takes the axis color.
        /// </summary>
        protected virtual void OnColorChanged()
        {
            if(parentAxis != null)
            {
                parentAxis.UnsavedChanges = true;
                parentAxis.ParentChart.ChartControl.TitleLabel.Color = color;
                foreach(Charting.Chart chart in parentAxis.ParentChart.ChartControl.Charts)
                    foreach(Charting.Axis axis in chart.XAxes)
                        axis.Color = color;
            }
            if(ColorChanged != null)
                ColorChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// ARGB form of Color, used by the interface and by XML. For example, 0xFF808080 as an int
        /// gives opaque gray.
        /// </summary>
        public int ColorValue
        {
            get { return Color.ToArgb(); }
            set { Color = Color.FromArgb(value); }
        }

        public bool UseGrid
        {
            get { return useGrid; }
            set
            {
                if(useGrid != value)
                {
                    useGrid = value;
                    OnUseGridChanged();
                }
            }
        }
        public event EventHandler UseGridChanged;
        protected virtual void OnUseGridChanged()
        {
            if(parentAxis != null)
            {
                parentAxis.UnsavedChanges = true;
                foreach(Charting.Chart chart in parentAxis.ParentChart.ChartControl.Charts)
                    foreach(Charting.Axis axis in chart.XAxes)
                        axis.Grid.Visible = useGrid;
            }
            if(UseGridChanged != null)
                UseGridChanged(this, EventArgs.Empty);
        }

        public int Ticks
        {
            get { return ticks; }
            set
            {
                // Values below 1 are raised to 1 before the comparison. If Ticks is already 1,
                // setting 0 or -3 changes nothing and raises no event.
                if(value < 1)
                    value = 1;
                if(ticks != value)
                {
                    ticks = value;
                    OnTicksChanged();
                }
            }
        }
        public event EventHandler TicksChanged;
        protected virtual void OnTicksChanged()
        {
            if(parentAxis != null)
            {
                parentAxis.UnsavedChanges = true;
                foreach(Charting.Chart chart in parentAxis.ParentChart.ChartControl.Charts)
                    foreach(Charting.Axis axis in chart.XAxes)
                        axis.BaseTicks = ticks;
            }
            if(TicksChanged != null)
                TicksChanged(this, EventArgs.Empty);
        }

        public int LineWidth
        {
            get { return lineWidth; }
            set
            {
                if(value < 1)
                    value = 1;
                if(lineWidth != value)
                {
                    lineWidth = value;
                    OnLineWidthChanged();
                }
            }
        }
        public event EventHandler LineWidthChanged;
        protected virtual void OnLineWidthChanged()
        {
            if(parentAxis != null)
            {
                parentAxis.UnsavedChanges = true;
                foreach(Charting.Chart chart in parentAxis.ParentChart.ChartControl.Charts)
                    foreach(Charting.Axis axis in chart.XAxes)
                        axis.LineWidth = lineWidth;
            }
            if(LineWidthChanged != null)
                LineWidthChanged(this, EventArgs.Empty);
        }

        [XmlIgnore]
        public int[] ColorTable
        {
            // Without a parent, this returns the gray defaults from the constructor, or whatever
            // an earlier call wrote.
            get
            {
                if(parentAxis != null)
                {
                    // Slots from 0 upward take the parent scope's axis color table. Slots from 8
                    // upward take the colors of the parent chart's axes. For a chart with two
                    // axes, their colors land in slots 8 and 9.
                    for(int i = 0; i < parentAxis.ParentChart.ParentScope.AxisColorTable.Length; i++)
                        colorTable[i] = parentAxis.ParentChart.ParentScope.AxisColorTable[i].ToArgb();
                    for(int i = 0; i < parentAxis.ParentChart.Axes.Count; i++)
                        colorTable[i + 8] = parentAxis.ParentChart.Axes[i].Style.Color.ToArgb();
                }
                return colorTable;
            }
        }

        [XmlIgnore]
        public Color GridColor
        {
            get { return gridColor; }
            set
            {
                if(gridColor != value)
                {
                    gridColor = value;
                    OnGridColorChanged();
                }
            }
        }
        public event EventHandler GridColorChanged;
        protected internal virtual void OnGridColorChanged()
        {
            if(parentAxis != null)
            {
                parentAxis.UnsavedChanges = true;
                foreach(Charting.Chart chart in parentAxis.ParentChart.ChartControl.Charts)
                    foreach(Charting.Axis axis in chart.XAxes)
                    {
                        // The sub-grid follows the grid color. No separate sub-grid color is
                        // stored.
                        axis.Grid.Color = gridColor;
                        ((Charting.IGrid)axis.SubGrid).Color = gridColor;
                    }
            }
            if(GridColorChanged != null)
                GridColorChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// ARGB form of GridColor, handled the same way as ColorValue.
        /// </summary>
        public int GridColorValue
        {
            get { return gridColor.ToArgb(); }
            set { GridColor = Color.FromArgb(value); }
        }

        public int GridLineWidth
        {
            get { return gridLineWidth; }
            set
            {
                // Same clamp as Ticks: a width below 1 is stored as 1.
                if(value < 1)
                    value = 1;
                if(gridLineWidth != value)
                {
                    gridLineWidth = value;
                    OnGridLineWidthChanged();
                }
            }
        }
        public event EventHandler GridLineWidthChanged;
        protected internal virtual void OnGridLineWidthChanged()
        {
            if(parentAxis != null)
            {
                parentAxis.UnsavedChanges = true;
                foreach(Charting.Chart chart in parentAxis.ParentChart.ChartControl.Charts)
                    foreach(Charting.Axis axis in chart.XAxes)
                        axis.Grid.LineWidth = gridLineWidth;
            }
            if(GridLineWidthChanged != null)
                GridLineWidthChanged(this, EventArgs.Empty);
        }

        public bool UseSubGrid
        {
            get { return useSubGrid; }
            set
            {
                if(useSubGrid != value)
                {
                    useSubGrid = value;
                    OnUseSubGridChanged();
                }
            }
        }
        public event EventHandler UseSubGridChanged;
        protected internal virtual void OnUseSubGridChanged()
        {
            if(parentAxis != null)
            {
                parentAxis.UnsavedChanges = true;
                foreach(Charting.Chart chart in parentAxis.ParentChart.ChartControl.Charts)
                    foreach(Charting.Axis axis in chart.XAxes)
                        ((Charting.IGrid)axis.SubGrid).Visible = useSubGrid;
            }
            if(UseSubGridChanged != null)
                UseSubGridChanged(this, EventArgs.Empty);
        }

        public int SubDivisions
        {
            get { return subDivisions; }
            set
            {
                // Same clamp: fewer than one subdivision is stored as 1.
                if(value < 1)
                    value = 1;
                if(subDivisions != value)
                {
                    subDivisions = value;
                    OnSubDivisionsChanged();
                }
            }
        }
        public event EventHandler SubDivisionsChanged;
        protected internal virtual void OnSubDivisionsChanged()
        {
            if(parentAxis != null)
            {
                parentAxis.UnsavedChanges = true;
                foreach(Charting.Chart chart in parentAxis.ParentChart.ChartControl.Charts)
                    foreach(Charting.Axis axis in chart.XAxes)
                        axis.SubGrid.SubDivisions = subDivisions;
            }
            if(SubDivisionsChanged != null)
                SubDivisionsChanged(this, EventArgs.Empty);
        }

        public string Comment
        {
            get { return comment; }
            set
            {
                if(comment != value)
                {
                    comment = value;
                    OnCommentChanged();
                }
            }
        }
        public event EventHandler CommentChanged;
        /// <summary>
        /// A comment is not drawn anywhere. Changing it only marks the parent as having unsaved
        /// changes and raises the event.
        /// </summary>
        protected internal virtual void OnCommentChanged()
        {
            if(parentAxis != null)
                parentAxis.UnsavedChanges = true;
            if(CommentChanged != null)
                CommentChanged(this, EventArgs.Empty);
        }
        #endregion Properties


        #region Methods
        /// <summary>
        /// With a parent, this returns the parent's name followed by ".Style", for example
        /// "X1.Style" for an axis named X1.
        /// </summary>
        public override string ToString()
        {
            if(parentAxis != null)
                return parentAxis.Name + ".Style";
            return "XAxisStyle";
        }
        #endregion Methods


        #region ICloneable Members
        /// <summary>
        /// The copy goes through the interface constructor, so the clone has no parent axis and
        /// drives no chart until one is assigned.
        /// </summary>
        public object Clone()
        {
            return new XAxisStyle(this);
        }
        #endregion ICloneable Members

        #region IScopeStyle Members
        /// <summary>
        /// Exposes the parent axis through the interface, or null while the style is detached.
        /// </summary>
        public IScopeStyled ParentScopeStyled
        {
            get { return parentAxis; }
        }
        #endregion IScopeStyle Members

        #region IScopeXAxisStyle Members
        /// <summary>
        /// Each setter pushes its own value to the charts, so an attached style updates the axes
        /// once per changed property. Comment is not copied.
        /// </summary>
        public void ApplyStyle(Communications.IScopeXAxisStyle xAxisStyle)
        {
            Color = Color.FromArgb(xAxisStyle.ColorValue);
            GridColor = Color.FromArgb(xAxisStyle.GridColorValue);
            GridLineWidth = xAxisStyle.GridLineWidth;
            LineWidth = xAxisStyle.LineWidth;
            Ticks = xAxisStyle.Ticks;
            UseGrid = xAxisStyle.UseGrid;
            UseSubGrid = xAxisStyle.UseSubGrid;
            SubDivisions = xAxisStyle.SubDivisions;
        }
        #endregion IScopeXAxisStyle Members

        #region IScopeYAxisStyle Members
        /// <summary>
        /// Copies the matching Y-axis style settings onto this X-axis style, in the same order and
        /// with the same clamping as the X-axis overload.
        /// </summary>
        public void ApplyStyle(Communications.IScopeYAxisStyle yAxisStyle)
        {
            Color = Color.FromArgb(yAxisStyle.ColorValue);
            GridColor = Color.FromArgb(yAxisStyle.GridColorValue);
            GridLineWidth = yAxisStyle.GridLineWidth;
            LineWidth = yAxisStyle.LineWidth;
            Ticks = yAxisStyle.Ticks;
            UseGrid = yAxisStyle.UseGrid;
            UseSubGrid = yAxisStyle.UseSubGrid;
            SubDivisions = yAxisStyle.SubDivisions;
        }
        #endregion IScopeYAxisStyle Members
    } // XAxisStyle
} // TwinCAT.Scope2.View.ScopeViewControlLib
