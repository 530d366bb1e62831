/*
 * Draws one chart axis (a base line, tick marks, value labels, an optional title and attached
 * markers) and works out which value range the axis shows. Graphs added to the axis are subscribed
 * to by direction, and their extremes are merged into ConnectedRange by ReScale or by the
 * extreme-change handlers. SetDisplayRange then turns ConnectedRange or ManualRange into
 * DisplayRange according to Autoscale, ScaleMode, Logarithmic and Invert. DisplayRange feeds
 * LabelRange unless labels are fixed, and LabelRange drives the label format and the label values.
 * With Autoscale on, range updates are deferred through the rescale flag until Scale runs.
 * SetLayout positions the geometry and Paint draws it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Globalization;
using System.Collections.ObjectModel;

namespace TwinCAT.Scope2.Charting.ChartingBase
{
    /// <summary>
    /// Chart element for one axis, either horizontal or vertical. Most property setters raise a
    /// change event and then recompute the dependent range, layout or label state, so the order of
    /// the calls inside the On...Changed methods matters.
    /// </summary>
    public class Axis : ChartElement
    {
        /// <summary>
        /// Guards linePen, because the Color and LineWidth setters change the pen while OnPaint
        /// draws with it.
        /// </summary>
        private Object penLock = new Object();

        /// <summary>
        /// The two end points of the axis line. SetBaseLineHorizontal and SetBaseLineVertical set
        /// them, and OnPaint draws them with DrawLines.
        /// </summary>
        private System.Drawing.PointF[] baseLine;
        /// <summary>
        /// Flat array of tick end points: entries 2*i and 2*i+1 are the two ends of tick i.
        /// AddRemoveTicksNLables reallocates it to (visibleBaseTicks + 1) * 2 entries so that every
        /// tick, both end ticks included, has a slot.
        /// </summary>
        private System.Drawing.PointF[] tickLines;
        /// <summary>
        /// Off-screen bitmap that SetLabelTextSize wraps in a Graphics to measure label text, so
        /// measuring works before the axis has a parent control. Dispose releases it.
        /// </summary>
        private System.Drawing.Image img = new Bitmap(200, 100);
        private System.Drawing.Pen linePen;
        /// <summary>
        /// Guards the axesMarker list; readers get a copied snapshot through AxesMarker.
        /// </summary>
        private object listChangeLock = new object();

        #region Layout
        /// <summary>
        /// Length of a tick mark in pixels. It also offsets the labels from the axis line and is
        /// counted in SetPreferredSize.
        /// </summary>
        private const int TICKLINEWIDTH = 5;
        private const int LABELCHARACTER = 8;

        /// <summary>
        /// Base point size of the default font; the constructor adds 0.25 to it.
        /// </summary>
        private const int FontSize = 8;
        private const int FontHeight = 12;

        /// <summary>
        /// Set when the display range must be recomputed. ReScale and SetDisplayRangeOnInvalidation
        /// set it, SetDisplayRange clears it on the autoscale path, and Scale consults it.
        /// </summary>
        private bool rescale = false;
        /// <summary>
        /// Decimal separator of the current culture, spliced into the seconds format that
        /// SetLabelFormat builds for TimeSpan labels.
        /// </summary>
        private string decimalSeparator = null;
        /// <summary>
        /// Character count last used to size NumericNonScientific labels, a multiple of 3 once set.
        /// Zero forces SetLabelTextSize to measure again; OnVisibleBaseTicksChanged resets it, and
        /// so does the path for the other format types.
        /// </summary>
        private int lastAxisValueTextLength = 0;
        #endregion Layout

        #region Axis properties
        private Orientation direction;
        private Color color;
        private int lineWidth;
        /// <summary>
        /// Number of tick intervals requested through BaseTicks; the setter turns 0 into 1.
        /// </summary>
        private int baseTicks;
        /// <summary>
        /// Number of intervals that fit the client rectangle at the current label size, computed by
        /// SetPossibleBaseTicks.
        /// </summary>
        private int possibleBaseTicks;
        /// <summary>
        /// Intervals actually drawn: the smaller of baseTicks and possibleBaseTicks, but at least
        /// 1. In logarithmic mode ScaleLogarithmic may overwrite it.
        /// </summary>
        private int visibleBaseTicks;
        private bool visibleTicks;
        private Font font;
        private Size labelTextSize;
        private IGrid grid;
        private ISubGrid subGrid;
        private GraphCollection graphs;
        private bool autoscale;
        private ScaleModes scaleMode;
        private bool logarithmic;
        /// <summary>
        /// Passed to ScaleAutomat.ScaleXYSynchronized when this axis is in SynchronizeXY mode;
        /// defaults to 1.
        /// </summary>
        private double aspectRatioScaleFactor;
        /// <summary>
        /// True when this axis is not in SynchronizeXY but its partner axis is. In that case
        /// SetDisplayRange recomputes the partner after every change here. SetScaleDependent
        /// maintains it.
        /// </summary>
        private bool scaleDependent;
        /// <summary>
        /// When true, LabelRange no longer follows DisplayRange (see SetLabelRange), so the labels
        /// keep their values while the display range changes.
        /// </summary>
        private bool fixLables;
        private LabelFormatType labelFormatType;
        private LabelFormat labelFormat;
        private TextLabel titleLabel;
        private bool invert;
        /// <summary>
        /// Custom texts for particular values. It stays null until the first LabelDictionaryEntry
        /// call, and every LabelFormat built in SetLabelFormat carries it.
        /// </summary>
        private Dictionary<double, string> labelDictionary;
        
        #endregion Axis Properties

        #region Range and Scaling
        /// <summary>
        /// Range the axis currently shows; the plotting and the labels derive from it.
        /// </summary>
        private ValueRange displayRange = new ValueRange();
        /// <summary>
        /// Range the tick labels are computed from. It equals displayRange unless FixLabels is set.
        /// </summary>
        private ValueRange labelRange = new ValueRange();
        /// <summary>
        /// Union of the extremes of the attached graphs, built by ReScale and the extreme-change
        /// handlers; it is the source range while Autoscale is on.
        /// </summary>
        private ValueRange connectedRange = new ValueRange();
        /// <summary>
        /// Range set by the user; it is the source range while Autoscale is off.
        /// </summary>
        private ValueRange manualRange = new ValueRange();
        
        /// <summary>
        /// Precision argument passed to ScaleAutomat.Scale when autoscaling.
        /// </summary>
        private int autoScalePrecission = 2;

        internal delegate bool DelIsIncludedInLargeHeaderGroup(Marker marker);
        /// <summary>
        /// Optional callback that M_IsMouseOverChanged asks whether a marker belongs to a large
        /// header group; while it is null, markers never mark mouse-over as handled by the parent.
        /// </summary>
        internal DelIsIncludedInLargeHeaderGroup IsIncludedInLargeHeaderGroup;
        /// <summary>
        /// Format used by LabelFormatType.DateTimeCustomFormat; changing it goes through
        /// OnLabelFormatChanged.
        /// </summary>
        private string dateTimeFormatString="HH:mm:ss.fff";
        #endregion

        #region Label and Ticks
        /// <summary>
        /// One label per tick, so visibleBaseTicks + 1 entries after AddRemoveTicksNLables. Its
        /// added and removed events mirror each label into SubElements.
        /// </summary>
        private ChartElementCollection<ValueLabel> baseTickLabels;

        /// <summary>
        /// Serves as the G precision in the numeric label formats and as the digit offset for the
        /// rounding in SetLabelText.
        /// </summary>
        private int minDecimalPlaces = 6;
        #endregion

        #region axes marker
        /// <summary>
        /// marker attached to the axes
        /// </summary>
        List<Marker> axesMarker = new List<Marker>();
        #endregion

        #region Constructors and Destructors
        /// <summary>
        /// Builds an axis with 10 requested ticks, a black 1-pixel pen and a Verdana font. The
        /// decimal separator comes from the culture for Application.CurrentCulture's LCID; if
        /// creating that culture throws, the current thread culture is used instead.
        /// </summary>
        public Axis(Orientation direction)
        {
            NumberFormatInfo localNumberDecimalSeparator = null;
            try
            {
                localNumberDecimalSeparator = new CultureInfo( Application.CurrentCulture.LCID).NumberFormat;
            }
            catch
            {
                localNumberDecimalSeparator = CultureInfo.CurrentCulture.NumberFormat;
            }

            // Runs OnVisibleTicksChanged and thereby SetPreferredSize before the title label
            // exists; TitleSpace returns 0 for a null title, so this early call works.
            this.VisibleTicks = true;
            this.decimalSeparator = localNumberDecimalSeparator.NumberDecimalSeparator;
            // Produces names such as "Horizontal-Axis(id:3)" from the orientation and the base
            // element number.
            this.Name = string.Format("{0}-Axis(id:{1})", direction, elementNumber);
            this.direction = direction;
            this.displayRange = new ValueRange();

            this.font = new Font("Verdana", FontSize+0.25f);
            // Initial format from the default labelFormatType. It has to exist before InitLabels,
            // because SetLabelTextSize reads its SampleString; SetLabelFormat replaces it later.
            this.labelFormat = new LabelFormat(this.labelFormatType, "G6", -1.23456e-257, null);
            this.aspectRatioScaleFactor = 1;

            this.baseLine = new PointF[2];
            this.color = Color.Black;
            this.lineWidth = 1;
            this.linePen = new Pen(this.color, this.lineWidth);
            // Square caps extend both line ends by half the pen width, so the base line and the
            // end ticks meet without a gap at the corners.
            this.linePen.EndCap = System.Drawing.Drawing2D.LineCap.Square;
            this.linePen.StartCap = System.Drawing.Drawing2D.LineCap.Square;
            this.baseLine.Initialize();

            this.baseTicks = 10;
            // Provisional size only: AddRemoveTicksNLables reallocates the array once the visible
            // tick count is known.
            this.tickLines = new PointF[this.baseTicks * 2];
            this.tickLines.Initialize();

            // Must come after font and labelFormat are assigned, because InitLabels measures the
            // label text with them.
            this.InitLabels();
            this.Margin = new Padding(5);

            this.graphs = new GraphCollection();
            // Graph events keep the extreme-change subscriptions and ConnectedRange in step with
            // the graph collection.
            this.graphs.GraphCollectionCleard += new EventHandler<GraphCollectoinMultiEventArgs>(graphs_GraphCollectionCleard);
            this.graphs.GraphRemoved += new EventHandler<GraphCollectoinEventArgs>(graphs_GraphRemoved);
            this.graphs.GraphAdded += new EventHandler<GraphCollectoinEventArgs>(graphs_GraphAdded);
            // A new client size can change the scaling of synchronized axes; see
            // clientRectangle_Resize.
            this.ClientRectangleChanged += new EventHandler(clientRectangle_Resize);

            // Lower bound that SetPreferredSize applies to the computed size.
            this.MinSize = new Size(20, 20);
        }

        /// <summary>
        /// Creates the disabled title label and the empty tick label collection, and wires the
        /// collection events before any label is added, so that every label that is added reaches
        /// SubElements.
        /// </summary>
        void InitLabels()
        {
            
            this.titleLabel = new TextLabel();
            titleLabel.Enabled = false;
            if (direction == Orientation.Vertical)
            {
                // Vertical axes draw the title rotated, using the vertical and right-to-left
                // string flags.
                titleLabel.DrawStringFormat.FormatFlags |= System.Drawing.StringFormatFlags.DirectionRightToLeft | System.Drawing.StringFormatFlags.DirectionVertical;
            }

            this.baseTickLabels = new ChartElementCollection<ValueLabel>();
            this.baseTickLabels.ElementAdded += new EventHandler<ChartCollectionEventArgs>(baseTickLabels_ElementAdded);
            this.baseTickLabels.ElementRemoved += new EventHandler<ChartCollectionEventArgs>(baseTickLabels_ElementRemoved);
            this.baseTickLabels.CollectionCleared += new EventHandler<ChartCollectionEventArgs>(baseTickLabels_CollectionCleared);

            // The collection is still empty here. For NumericNonScientific,
            // lastAxisValueTextLength is 0, which is below the step of 3, so a three-character
            // sample "000" is measured.
            this.SetLabelTextSize();

            this.SubElements.Add(this.titleLabel);
        }
        #endregion

        #region events
        #region Collections events

        /// <summary>
        /// Clears the whole SubElements collection, title label and markers included, not just the
        /// tick labels. Invalidation is skipped while Disposing is set, for example when Dispose
        /// clears the labels.
        /// </summary>
        void baseTickLabels_CollectionCleared(object sender, ChartCollectionEventArgs e)
        {
            this.SubElements.Clear();
            if (!Disposing && ParentControl != null)
            {
                this.ParentControl.Invalidate(this.ClientRectangle);
            }
        }

        /// <summary>
        /// Keeps SubElements in step when a tick label is removed from the end by
        /// AddRemoveTicksNLables.
        /// </summary>
        void baseTickLabels_ElementRemoved(object sender, ChartCollectionEventArgs e)
        {
            this.SubElements.Remove(e.Item);
        }

        /// <summary>
        /// Registers the new label as a sub element and repaints the area it occupies.
        /// </summary>
        void baseTickLabels_ElementAdded(object sender, ChartCollectionEventArgs e)
        {
            this.SubElements.Add(e.Item);
            if (this.ParentControl != null)
            {
                this.ParentControl.Invalidate(e.Item.ClientRectangle);
            }
        }
        #endregion

        #region Graph and Extrem Change Events
        /// <summary>
        /// SetScaleDependent runs first so the partner relationship is known before ReScale reaches
        /// SetDisplayRange, which reads scaleDependent. A horizontal axis follows the X extremes, a
        /// vertical axis the Y extremes.
        /// </summary>
        void graphs_GraphAdded(object sender, GraphCollectoinEventArgs e)
        {
            SetScaleDependent();

            if (this.direction == System.Windows.Forms.Orientation.Horizontal)
            {
                e.Item.XExtremeChanged += new EventHandler(Item_XExtremeChanged);
            }
            else
            {
                e.Item.YExtremeChanged += new EventHandler(Item_YExtremeChanged);
            }
            this.ReScale();
        }

        /// <summary>
        /// Reacts to a change of a graph's Y extremes according to scaleMode. The grow-only modes
        /// widen connectedRange to include the new extremes, while the shrinking modes call ReScale
        /// to rebuild the range from all graphs. Setting ConnectedRange runs
        /// OnConnectedRangeChanged and thereby PreSetDisplayRange.
        /// </summary>
        void Item_YExtremeChanged(object sender, EventArgs e)
        {
            IGraph graph = sender as IGraph;
            ValueRangeItem min;
            ValueRangeItem max;

            switch (scaleMode)
            {
                case (ScaleModes.AutoGrowOnly):
                case (ScaleModes.ZeroAutoGrowOnly):
                    min = graph.YExtreme.Min;
                    max = graph.YExtreme.Max;

                    // Logarithmic axes merge by absolute value inside ReScale, so here they
                    // rebuild the whole range rather than merging the raw min and max.
                    if (!this.logarithmic)
                    {
                        // The first non-empty extreme is taken as it is; later ones are merged.
                        // For example, connected [0, 10] with a graph extreme of [-2, 8] becomes
                        // [-2, 10].
                        if (this.connectedRange.Empty == true & graph.YExtreme.Empty == false)
                        {
                            var dummy = graph.YExtreme.Min;
                            dummy = graph.YExtreme.Max;

                            this.ConnectedRange = new ValueRange(graph.YExtreme.Min, graph.YExtreme.Max);
                        }
                        else if (graph.YExtreme.Empty == false)
                        {
                            ValueRangeItem actMax = max > this.connectedRange.Max ? max : this.connectedRange.Max;
                            ValueRangeItem actMin = min < this.connectedRange.Min ? min : this.connectedRange.Min;
                            this.ConnectedRange = new ValueRange(actMin, actMax);
                        }
                    }
                    else
                    {
                        this.ReScale();
                    }
                    break;

                // Shrinking can be undone by any graph, so the range is rebuilt from all visible
                // graphs instead of merged.
                case (ScaleModes.AutoGrowNShrink):
                    this.ReScale();                  
                    break;

                case (ScaleModes.MinMaxGrowOnly):
                    min = graph.YExtreme.Min;
                    max = graph.YExtreme.Max;
                    // The merge needs an existing connectedRange: while it is empty, this mode
                    // leaves it empty, and the first range then comes from ReScale.
                    if (this.connectedRange.Empty == false & graph.YExtreme.Empty == false)
                    {
                        // Keeps the wider bound on each side; for example, connected [1, 9] with
                        // an extreme of [3, 12] gives [1, 12].
                        if (min > this.connectedRange.Min)
                        {
                            min = this.connectedRange.Min;
                        }

                        if (max < this.connectedRange.Max)
                        {
                            max = this.connectedRange.Max;
                        }

                        this.ConnectedRange = new ValueRange(min, max);
                    }
                    break;

                case (ScaleModes.MinMax):
                    this.ReScale();
                    break;

                case (ScaleModes.MinMaxAbs):
                    this.ReScale();
                    break;

                case (ScaleModes.ZeroAutoGrowNShrink):
                    this.ReScale();                    
                    break;

                // Same widening as AutoGrowOnly. The pixel-based synchronization itself happens
                // later, in SetDisplayRange.
                case (ScaleModes.SynchronizeXY):
                    min = graph.YExtreme.Min;
                    max = graph.YExtreme.Max;

                    if (!this.logarithmic)
                    {
                        if (this.connectedRange.Empty == true && graph.YExtreme.Empty == false)
                        {
                            var dummy = graph.YExtreme.Min;
                            dummy = graph.YExtreme.Max;

                            this.ConnectedRange = new ValueRange(graph.YExtreme.Min, graph.YExtreme.Max);
                        }
                        else if (graph.YExtreme.Empty == false)
                        {
                            ValueRangeItem actMax = max > this.connectedRange.Max ? max : this.connectedRange.Max;
                            ValueRangeItem actMin = min < this.connectedRange.Min ? min : this.connectedRange.Min;

                            this.ConnectedRange = new ValueRange(actMin, actMax);
                        }
                    }
                    else
                    {
                        this.ReScale();                        
                    }
                    break;
            }
        }

        /// <summary>
        /// X counterpart of Item_YExtremeChanged. Its grow branches also start a new connectedRange
        /// when it is empty, and they do not check Logarithmic before merging.
        /// </summary>
        void Item_XExtremeChanged(object sender, EventArgs e)
        {
            IGraph graph = sender as IGraph;
            ValueRangeItem min;
            ValueRangeItem max;

            switch (this.scaleMode)
            {
                case (ScaleModes.AutoGrowOnly):
                case (ScaleModes.ZeroAutoGrowOnly):
                    // Empty extremes are ignored, so a graph without data does not collapse the
                    // range.
                    if (graph.XExtreme.Empty == false)
                    {
                        min = graph.XExtreme.Min;
                        max = graph.XExtreme.Max;
                        if (this.connectedRange.Empty == true)
                        {
                            this.ConnectedRange = new ValueRange(min, max);
                        }
                        else
                        {
                            // Widens only: for example, connected [0, 50] with an extreme of [10,
                            // 60] gives [0, 60].
                            if(this.connectedRange.Min < min)
                            {
                                min = this.connectedRange.Min;
                            }
                            if (this.connectedRange.Max > max)
                            {
                                max = this.connectedRange.Max;
                            }
                            this.ConnectedRange = new ValueRange(min, max);
                        }                        
                    }
                    break;

                case (ScaleModes.AutoGrowNShrink):
                    this.ReScale();
                    break;

                case (ScaleModes.MinMaxGrowOnly):
                    if (graph.XExtreme.Empty == false)
                    {
                        min = graph.XExtreme.Min;
                        max = graph.XExtreme.Max;
                        if (this.connectedRange.Empty == true)
                        {
                            this.ConnectedRange = new ValueRange(min, max);
                        }
                        else
                        {
                            if (this.connectedRange.Min < min)
                            {
                                min = this.connectedRange.Min;
                            }
                            if (this.connectedRange.Max > max)
                            {
                                max = this.connectedRange.Max;
                            }
                            this.ConnectedRange = new ValueRange(min, max);
                        }    
                    }
                    break;

                case (ScaleModes.MinMax):
                    this.ReScale();
                    break;

                case (ScaleModes.MinMaxAbs):
                    this.ReScale();
                  break;

                case (ScaleModes.ZeroAutoGrowNShrink):
                    this.ReScale();
                  break;

                case (ScaleModes.SynchronizeXY):
                    if (graph.XExtreme.Empty == false)
                    {
                        min = graph.XExtreme.Min;
                        max = graph.XExtreme.Max;
                        if (this.connectedRange.Empty == true)
                        {
                            this.ConnectedRange = new ValueRange(min, max);
                        }
                        else
                        {
                            if (this.connectedRange.Min < min)
                            {
                                min = this.connectedRange.Min;
                            }
                            if (this.connectedRange.Max > max)
                            {
                                max = this.connectedRange.Max;
                            }
                            this.ConnectedRange = new ValueRange(min, max);
                        }    
                    }
                  break;
            }
        }

        /// <summary>
        /// Removing a new delegate that wraps the same method on the same instance unsubscribes the
        /// handler added in graphs_GraphAdded; ReScale then rebuilds the range without the removed
        /// graph.
        /// </summary>
        void graphs_GraphRemoved(object sender, GraphCollectoinEventArgs e)
        {
            if (this.direction == System.Windows.Forms.Orientation.Horizontal)
            {
                e.Item.XExtremeChanged -= new EventHandler(Item_XExtremeChanged);
            }
            else
            {
                e.Item.YExtremeChanged -= new EventHandler(Item_YExtremeChanged);
            }
            this.ReScale();
        }

        /// <summary>
        /// Unsubscribes every cleared graph and rebuilds the range once for each graph in the
        /// cleared list.
        /// </summary>
        void graphs_GraphCollectionCleard(object sender, GraphCollectoinMultiEventArgs e)
        {
            foreach (IGraph graph in e.Items)
            {
                if (this.direction == System.Windows.Forms.Orientation.Horizontal)
                {
                    graph.XExtremeChanged -= new EventHandler(Item_XExtremeChanged);
                }
                else
                {
                    graph.YExtremeChanged -= new EventHandler(Item_YExtremeChanged);
                }
                this.ReScale();
            }
        }
        #endregion

        #region Marker on Axis interaction functions
        /// <summary>
        /// Marks the mouse-over as handled by the parent when the group callback exists and returns
        /// true for the marker; in every other case ParentHandled is set to false.
        /// </summary>
        void M_IsMouseOverChanged(object sender, HandledMouseOverEventArgs e)
        {
            if (this.IsIncludedInLargeHeaderGroup != null && this.IsIncludedInLargeHeaderGroup((sender as Marker)) == true)
            {
                e.ParentHandled = IsIncludedInLargeHeaderGroup(sender as Marker);
            }
            else
            {
                e.ParentHandled = false;
            }
        }
        #endregion

        #region layout / parent control functions
        /// <summary>
        /// Synchronized and scale-dependent axes map values to pixels, so a new client size changes
        /// their range; the chart is then validated again.
        /// </summary>
        private void clientRectangle_Resize(object sender, EventArgs e)
        {
            if (this.ScaleMode == ScaleModes.SynchronizeXY || this.scaleDependent)
            {
                this.SetDisplayRange();
                this.ParentChart.Validate(false);
            }
        }

        /// <summary>
        /// Markers may have been added before the axis had a chart, so their cursors are registered
        /// with the new parent chart here.
        /// </summary>
        protected override void OnParentChanged()
        {
            base.OnParentChanged();
            foreach (ChartElement axesSubElement in this.SubElements.OfType<Marker>())
            {
                // Markers added while ParentChart was null were not registered by AddAxesMarker,
                // so this is where their cursors reach the chart.
                if (ParentChart != null)
                    ParentChart.AddCursor(((axesSubElement) as Marker).Cursor);
            }
            
        }
        #endregion 
        #endregion

        #region Properties
        #region Axis Properties
        /// <summary>
        /// Fixed in the constructor; the layout, label placement and extreme subscriptions all
        /// branch on it.
        /// </summary>
        public Orientation Direction
        {
            get { return this.direction; }
        }

        [Category("Charting")]
        public Color Color
        {
            get
            {
                return this.color;
            }
            set
            {
                if (this.color != value)
                {
                    this.color = value;
                    OnColorChanged();
                }
            }
        }
        public event EventHandler ColorChanged;
        /// <summary>
        /// Pushes the new color to the pen under penLock, to every tick label and to the title,
        /// then repaints.
        /// </summary>
        protected virtual void OnColorChanged()
        {
            if (this.ColorChanged != null)
            {
                this.ColorChanged(this, EventArgs.Empty);
            }
            lock (this.penLock)
            {
                this.linePen.Color = this.color;
            }
            foreach (ValueLabel label in this.baseTickLabels)
            {
                label.Color = this.color;
            }

            if (this.titleLabel != null)
            {
                this.titleLabel.Color = this.Color;
            }
            this.Refresh();
        }

        [Category("Charting")]
        public int LineWidth
        {
            get
            {
                return this.lineWidth;
            }
            set
            {
                if (this.lineWidth != value)
                {
                    this.lineWidth = value;
                    OnLineWidthChanged();
                }
            }
        }
        public event EventHandler LineWidthChanged;
        /// <summary>
        /// Updates the pen under penLock; the width also shifts the vertical label area and the
        /// preferred size, which read lineWidth.
        /// </summary>
        protected virtual void OnLineWidthChanged()
        {
            if (this.LineWidthChanged != null)
            {
                this.LineWidthChanged(this, EventArgs.Empty);
            }
            lock (this.penLock)
            {
                this.linePen.Width = this.lineWidth;
            }
            this.Refresh();
        }

        [Category("Charting")]
        public int BaseTicks
        {
            get
            {
                return this.baseTicks;
            }
            set
            {
                // Zero is turned into 1 so that later divisions by the tick count do not divide by
                // zero; negative values are not changed here.
                if (value == 0)
                {
                    value = 1;
                }
                if (this.baseTicks != value)
                {
                    this.baseTicks = value;
                    OnBaseTicksChanged();
                }
            }
        }
        public event EventHandler BaseTicksChanged;
        /// <summary>
        /// Recomputes how many ticks fit and then the visible count. For example, BaseTicks 10 with
        /// 6 possible gives 6 visible ticks.
        /// </summary>
        protected virtual void OnBaseTicksChanged()
        {
            this.SetPossibleBaseTicks();
            if (this.baseTicks != this.visibleBaseTicks)
            {
                this.SetVisibleBaseTicks();
            }
            if (this.BaseTicksChanged != null)
            {
                this.BaseTicksChanged(this, EventArgs.Empty);
            }
        }

        [Category("Charting")]
        internal int PossibleBaseTicks
        {
            get
            {
                return this.possibleBaseTicks;
            }
            set
            {
                // Values of 0 or less become 1, so that at least one interval is drawn even when
                // no label fits.
                if (value <= 0)
                {
                    value = 1;
                }
                if (this.possibleBaseTicks != value)
                {
                    this.possibleBaseTicks = value;
                    OnPossibleBaseTicksChanged();
                }
            }
        }
        internal event EventHandler PossibleBaseTicksChanged;
        /// <summary>
        /// A change in the space available can change the visible tick count, which is the smaller
        /// of the requested and the possible count.
        /// </summary>
        protected virtual void OnPossibleBaseTicksChanged()
        {
            this.SetVisibleBaseTicks();
            if (this.PossibleBaseTicksChanged != null)
            {
                this.PossibleBaseTicksChanged(this, EventArgs.Empty);
            }
        }

        [Category("Charting")]
        public int VisibleBaseTicks
        {
            get
            {
                return this.visibleBaseTicks;
            }
            private set
            {
                if (value <= 0)
                {
                    value = 1;
                }
                if (this.visibleBaseTicks != value)
                {
                    this.visibleBaseTicks = value;
                    OnVisibleBaseTicksChanged();
                }
            }
        }
        public event EventHandler VisibleBaseTicksChanged;
        /// <summary>
        /// The order matters: the arrays have to be resized before SetTickLayout writes tick
        /// 2*visibleBaseTicks+1 and places every label. The range is then recomputed for the new
        /// tick count before label texts are assigned. Resetting lastAxisValueTextLength forces a
        /// fresh measurement of NumericNonScientific labels.
        /// </summary>
        protected internal virtual void OnVisibleBaseTicksChanged()
        {
            this.lastAxisValueTextLength = 0;
            this.AddRemoveTicksNLables();
            this.SetTickLayout();
            this.PreSetDisplayRange();
            this.SetLabelText();

            if (this.VisibleBaseTicksChanged != null)
            {
                this.VisibleBaseTicksChanged(this, EventArgs.Empty);
            }

            this.Refresh(this.ClientRectangle);
        }

        public bool VisibleTicks
        {
            get
            {
                return this.visibleTicks;
            }
            set
            {
                if (this.visibleTicks != value)
                {
                    this.visibleTicks = value;
                    OnVisibleTicksChanged();
                }
            }
        }
        public event EventHandler VisibleTicksChanged;
        /// <summary>
        /// Showing or hiding the ticks changes the space the labels need, so the preferred size is
        /// recomputed.
        /// </summary>
        protected internal virtual void OnVisibleTicksChanged()
        {
            if (this.VisibleTicksChanged != null)
            {
                this.VisibleTicksChanged(this, EventArgs.Empty);
            }
            this.SetPreferredSize();
        }

        [Category("Charting")]
        public Font Font
        {
            get
            {
                return this.font;
            }
            set
            {
                // Stores a new Font built from the value rather than the caller's instance;
                // Dispose disposes the stored font.
                if (this.font != value)
                {
                    this.font = new Font(value, value.Style);
                    OnFontChanged();
                }
            }
        }
        public event EventHandler FontChanged;
        /// <summary>
        /// New font on every label, then a new measurement of the label size, which can change the
        /// tick count through the layout.
        /// </summary>
        protected virtual void OnFontChanged()
        {
            foreach (ValueLabel label in this.baseTickLabels)
            {
                label.Font = this.font;
            }
            this.SetLabelTextSize();
            if (this.FontChanged != null)
            {
                this.FontChanged(this, EventArgs.Empty);
            }
            this.Refresh();
        }

        [Category("Charting")]
        public ValueRange DisplayRange
        {
            get
            {
                return this.displayRange;
            }
            // Set by SetDisplayRange. A new value flows into LabelRange and refreshes the whole
            // chart, because the graphs are drawn against this range.
            internal set
            {
                if (this.displayRange != value)
                {
                    this.displayRange = value;
                    OnDisplayRangeChanged();
                }
            }
        }
        public event EventHandler DisplayRangeChanged;
        /// <summary>
        /// SetLabelRange runs before the event so that listeners see labels that already match the
        /// new range.
        /// </summary>
        protected internal virtual void OnDisplayRangeChanged()
        {
            this.SetLabelRange();

            if (this.DisplayRangeChanged != null)
            {
                this.DisplayRangeChanged(this, EventArgs.Empty);
            }

            if (this.ParentChart != null)
            {
                ParentChart.Refresh();
            }
        }

        [Category("Charting")]
        public ValueRange LabelRange
        {
            get
            {
                return this.labelRange;
            }
            set
            {
                if (this.labelRange != value)
                {
                    this.labelRange = value;
                    OnLabelRangeChanged();
                }
            }
        }
        public event EventHandler LabelRangeChanged;
        /// <summary>
        /// SetLabelFormat must come before SetLabelText, because the TimeSpan and DateTime formats
        /// are chosen from labelRange.
        /// </summary>
        protected virtual void OnLabelRangeChanged()
        {            
            this.SetLabelFormat();            
            this.SetLabelText();            

            if (this.LabelRangeChanged != null)
            {
                this.LabelRangeChanged(this, EventArgs.Empty);
            }

            this.Refresh(this.ClientRectangle);            
        }

        [Category("Charting")]
        public ValueRange ConnectedRange
        {
            get
            {
                return this.connectedRange;
            }
            // Written by ReScale and the extreme-change handlers; every change goes through
            // PreSetDisplayRange.
            internal set
            {
                if (this.connectedRange != value)
                {
                    this.connectedRange = value;
                    OnConnectedRangeChanged();
                }
            }
        }
        public event EventHandler ConnectedRangeChanged;
        protected virtual void OnConnectedRangeChanged()
        {
            this.PreSetDisplayRange();
            
            if (this.ConnectedRangeChanged != null)
            {
                this.ConnectedRangeChanged(this, EventArgs.Empty);
            }
        }

        [Category("Charting")]
        public ValueRange ManualRange
        {
            get
            {
                return this.manualRange;
            }
            // While Autoscale is on, a new manual range only marks the display range for rescaling
            // and does not change it.
            set
            {
                if (this.manualRange != value)
                {
                    this.manualRange = value;
                    OnManualRangeChanged();
                }
            }
        }
        public event EventHandler ManualRangeChanged;
        protected virtual void OnManualRangeChanged()
        {
            this.PreSetDisplayRange();

            if (this.ManualRangeChanged != null)
            {
                this.ManualRangeChanged(this, EventArgs.Empty);
            }
        }
                

        [Category("Charting")]
        internal Size LabelTextSize
        {
            get
            {
                return this.labelTextSize;
            }
            set
            {
                if (this.labelTextSize != value)
                {                    
                    this.labelTextSize = value;
                    OnLabelTextSizeChanged();
                }
            }
        }
        internal event EventHandler LabelTextSizeChanged;
        /// <summary>
        /// NumericNonScientific labels change width with their text, so the preferred size is
        /// updated with them; every other layout is only invalidated.
        /// </summary>
        protected internal virtual void OnLabelTextSizeChanged()
        {
            if (this.LabelFormatType == LabelFormatType.NumericNonScientific)
            {
                this.SetPreferredSize();
            }

            this.InvalidateLayout();

            if (this.LabelTextSizeChanged != null)
            {
                this.LabelTextSizeChanged(this, EventArgs.Empty);
            }
        }

        [Category("Charting")]
        public IGrid Grid
        {
            get
            {
                return this.grid;
            }
            set
            {
                if (this.grid != value)
                {
                    this.grid = value;
                    OnGridChanged();
                }
            }
        }
        public event EventHandler GridChanged;
        protected virtual void OnGridChanged()
        {
            if (this.GridChanged != null)
            {
                this.GridChanged(this, EventArgs.Empty);
            }
        }

        [Category("Charting")]
        public ISubGrid SubGrid
        {
            get
            {
                return this.subGrid;
            }
            set
            {
                if (this.subGrid != value)
                {
                    this.subGrid = value;
                    OnSubGridChanged();
                }
            }
        }
        public event EventHandler SubGridChanged;
        protected virtual void OnSubGridChanged()
        {
            if (this.SubGridChanged != null)
            {
                this.SubGridChanged(this, EventArgs.Empty);
            }
        }

        internal GraphCollection Graphs
        {
            get
            {
                return this.graphs;
            }
        }

        [Category("Charting")]
        public bool Autoscale
        {
            get
            {
                return this.autoscale;
            }
            // Toggling Autoscale switches the source between connectedRange and manualRange, so
            // the range is rebuilt.
            set
            {
                if (this.autoscale != value)
                {
                    this.autoscale = value;
                    OnAutoscaleChanged();
                }
            }
        }
        public event EventHandler AutoscaleChanged;
        protected virtual void OnAutoscaleChanged()
        {
            ReScale();
            if (this.AutoscaleChanged != null)
            {
                this.AutoscaleChanged(this, EventArgs.Empty);
            }
        }

        [Category("Charting")]
        public ScaleModes ScaleMode
        {
            get
            {
                return this.scaleMode;
            }
            set
            {
                if (this.scaleMode != value)
                {
                    this.scaleMode = value;
                    // The partner relationship depends on the mode, so it is updated before
                    // OnScaleModeChanged rebuilds the range.
                    this.SetScaleDependent();
                    OnScaleModeChanged();
                }
            }
        }
        public event EventHandler ScaleModeChanged;
        protected virtual void OnScaleModeChanged()
        {
            ReScale();
            if (this.ScaleModeChanged != null)
            {
                this.ScaleModeChanged(this, EventArgs.Empty);
            }
        }

        [Category("Charting")]
        public bool Logarithmic
        {
            get
            {
                return this.logarithmic;
            }
            set
            {
                if (this.logarithmic != value)
                {
                    this.logarithmic = value;
                    OnLogarithmicChanged();
                }
            }
        }
        public event EventHandler LogarithmicChanged;
        /// <summary>
        /// The logarithmic path in SetDisplayRange overwrites VisibleBaseTicks. When leaving that
        /// mode, the tick count is recomputed from baseTicks and possibleBaseTicks and the linear
        /// range is applied.
        /// </summary>
        protected virtual void OnLogarithmicChanged()
        {
            ReScale();
            if (this.logarithmic == false)
            {
                this.SetVisibleBaseTicks();
                this.SetDisplayRange();
            }

            if (this.LogarithmicChanged != null)
            {
                this.LogarithmicChanged(this, EventArgs.Empty);
            }
        }

        public double AspectRatioScaleFactor
        {
            get { return this.aspectRatioScaleFactor; }
            set
            {
                if (this.aspectRatioScaleFactor != value)
                {
                    this.aspectRatioScaleFactor = value;
                    OnAspectRatioScaleFactorChanged();
                }
            }
        }
        public event EventHandler AspectRatioScaleFactorChanged;
        /// <summary>
        /// The factor is read only by the SynchronizeXY branches of SetDisplayRange, but the range
        /// is recomputed on every change.
        /// </summary>
        protected void OnAspectRatioScaleFactorChanged()
        {
            SetDisplayRange();

            if (this.AspectRatioScaleFactorChanged != null)
            {
                this.AspectRatioScaleFactorChanged(this, EventArgs.Empty);
            }
        }

        public bool ScaleDependent
        {
            get { return this.scaleDependent; }
            // SetScaleDependent writes the field directly, so its changes do not raise
            // ScaleDependentChanged.
            set
            {
                if (this.scaleDependent != value)
                {
                    this.scaleDependent = value;
                    OnScaleDependentChanged();
                }
            }
        }
        public event EventHandler ScaleDependentChanged;
        protected void OnScaleDependentChanged()
        {
            if (this.ScaleDependentChanged != null)
            {
                this.ScaleDependentChanged(this, EventArgs.Empty);
            }
        }

        [Category("Charting")]
        public bool FixLabels
        {
            get
            {
                return this.fixLables;
            }
            set
            {
                if (this.fixLables != value)
                {
                    this.fixLables = value;
                    OnFixlabelsChanged();
                }
            }
        }
        
        public event EventHandler FixlabelsChanged;
        /// <summary>
        /// Unfixing labels lets them catch up: the range is rebuilt and LabelRange is set to the
        /// current source range, displayRange with Autoscale or manualRange without.
        /// </summary>
        protected virtual void OnFixlabelsChanged()
        {
            if (this.fixLables == false)
            {
                this.ReScale();
                if (this.autoscale)
                {
                    this.LabelRange = this.displayRange;
                }
                else
                {
                    this.LabelRange = this.manualRange;
                }
            }
            if (this.FixlabelsChanged != null)
            {
                this.FixlabelsChanged(this, EventArgs.Empty);
            }
        }

        [Category("Charting")]
        public LabelFormatType LabelFormatType
        {
            get
            {
                return this.labelFormatType;
            }
            set
            {
                if (this.labelFormatType != value)
                {
                    this.labelFormatType = value;
                    OnLabelFormatTypeChanged();
                }
            }
        }
        public event EventHandler LabelFormatTypeChanged;
        /// <summary>
        /// The format object depends on the type, the label range and minDecimalPlaces, so it is
        /// rebuilt rather than modified.
        /// </summary>
        protected internal virtual void OnLabelFormatTypeChanged()
        {
            this.SetLabelFormat();
            if (this.LabelFormatTypeChanged != null)
            {
                LabelFormatTypeChanged(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Parent Chart
        /// <summary>
        /// Null when the axis's parent is not a Chart; callers check for that before using it.
        /// </summary>
        public Chart ParentChart
        {
            get
            {
                return this.Parent as Chart;
            }
        }
        #endregion

        #region Scale properties
        [Category("Charting")]
        public int AutoScalePrecission
        {
            get
            {
                return this.autoScalePrecission;
            }
            set
            {
                if (this.autoScalePrecission != value)
                {
                    this.autoScalePrecission = value;
                    OnAutoScalePrecissionChanged();
                }
            }
        }
        public event EventHandler AutoScalePrecissionChanged;
        /// <summary>
        /// The precision can change label widths and, with Autoscale, the range itself, so the
        /// label size, the range and the texts are recomputed in that order.
        /// </summary>
        protected internal virtual void OnAutoScalePrecissionChanged()
        {
            this.SetLabelTextSize();

            if (this.autoscale)
            {
                this.ReScale();
            }

            this.SetLabelText();

            if (this.AutoScalePrecissionChanged != null)
            {
                this.AutoScalePrecissionChanged(this, EventArgs.Empty);
            }
        }
        #endregion

        #region Label properties
        [Category("Charting")]
        public LabelFormat LabelFormat
        {
            get
            {
                return this.labelFormat;
            }
            // Private: SetLabelFormat is the source of new formats, and assigning one runs
            // OnLabelFormatChanged.
            private set
            {
                if (this.labelFormat != value)
                {
                    this.labelFormat = value;
                    OnLabelFormatChanged();
                }
            }
        }

        [Category("Charting")]
        public string DateTimeFormatString
        {
            get { return this.dateTimeFormatString; }
            // Reaches the new format only through the SetLabelFormat call at the end of
            // OnLabelFormatChanged, which rebuilds DateTimeCustomFormat from dateTimeFormatString.
            set
            {
                if (this.dateTimeFormatString != value)
                {
                    this.dateTimeFormatString = value;
                    OnLabelFormatChanged();
                }
            }
        }

        public event EventHandler LabelFormatChanged;
        /// <summary>
        /// Hands the current format to every tick label, measures the label size again, recomputes
        /// the texts, then rebuilds the format from the current state.
        /// </summary>
        protected internal virtual void OnLabelFormatChanged()
        {
            foreach (ValueLabel label in this.baseTickLabels)
            {
                label.LabelFormat = this.LabelFormat;
            }
            this.SetLabelTextSize();
            this.SetLabelText();

            if (this.LabelFormatChanged != null)
            {
                this.LabelFormatChanged(this, EventArgs.Empty);
            }

            this.SetLabelFormat();
        }

        [Category("Charting")]
        public TextLabel TitleLabel
        {
            get
            {
                return this.titleLabel;
            }
            set
            {
                if (this.titleLabel != value)
                {
                    this.titleLabel = value;
                    OnTitleLabelChanged();
                }
            }
        }
        public event EventHandler TitleLabelChanged;
        protected internal virtual void OnTitleLabelChanged()
        {
            if (this.TitleLabelChanged != null)
            {
                this.TitleLabelChanged(this, EventArgs.Empty);
            }
        }

        [Category("Charting")]
        public int MinDecimalPlaces
        {
            get
            {
                return this.minDecimalPlaces;
            }
            set
            {
                if (this.minDecimalPlaces != value)
                {
                    this.minDecimalPlaces = value;
                    this.OnMinDecimalPlacesChanged();
                }
            }
        }
        public event EventHandler MinDecimalPlacesChanged;
        /// <summary>
        /// The precision is part of every numeric format string, so the format is rebuilt.
        /// </summary>
        protected internal virtual void OnMinDecimalPlacesChanged()
        {
            SetLabelFormat();
            if (this.MinDecimalPlacesChanged != null)
            {
                MinDecimalPlacesChanged(this, EventArgs.Empty);
            }
        }
        #endregion

        #region Invert
        [Category("Charting")]
        public bool Invert
        {
            get
            {
                return this.invert;
            }
            set
            {
                if (this.invert != value)
                {
                    this.invert = value;
                    OnInvertChanged();
                }
            }
        }
        public event EventHandler InvertChanged;
        /// <summary>
        /// The order matters: the range is rebuilt and the labels are written in reverse.
        /// OnDisplayRangeChanged is called directly because DisplayRange may compare equal and skip
        /// its own notification. Markers are then told the new direction.
        /// </summary>
        protected internal virtual void OnInvertChanged()
        {
            this.ReScale();
            this.SetVisibleBaseTicks();
            this.SetDisplayRange();
            this.SetLabelText();
            this.OnDisplayRangeChanged();
            this.UpdateMarker();

            if (this.InvertChanged != null)
            {
                this.InvertChanged(this, EventArgs.Empty);
            }
        }
        #endregion

        #region Custom Labels

        public Dictionary<double, string> LabelDictionary
        {
            get { return this.labelDictionary; }
        }
        /// <summary>
        /// Creates the dictionary on first use. Dictionary.Add throws ArgumentException when the
        /// value already has an entry.
        /// </summary>
        public void LabelDictionaryEntry(double val, string txt)
        {
            if (this.labelDictionary == null)
            {
                this.labelDictionary = new Dictionary<double, string>();
            }
            this.labelDictionary.Add(val, txt);
            this.OnLabelDictionaryChanged();
        }
        public void LabelDictionaryClear()
        {
            if (this.labelDictionary != null)
            {
                this.labelDictionary.Clear();
                this.OnLabelDictionaryChanged();
            }
        }
        internal event EventHandler LabelDictionaryChanged;
        /// <summary>
        /// The label values may not change, so ForceLabelText makes every label render its text
        /// again with the new dictionary.
        /// </summary>
        protected internal virtual void OnLabelDictionaryChanged()
        {
            this.SetLabelFormat();
            this.SetLabelText();
            this.ForceLabelText();
            if (this.LabelDictionaryChanged != null)
            {
                this.LabelDictionaryChanged(this, EventArgs.Empty);
            }
        }
        #endregion

        /// <summary>
        /// Ignores null and markers that are already attached. Taking listChangeLock again inside
        /// AxesMarker works because Monitor locks are re-entrant on the same thread. Without a
        /// parent chart, OnParentChanged registers the cursor later.
        /// </summary>
        public void AddAxesMarker(Marker newMarker)
        {
            lock (this.listChangeLock)
            {
                if ((this.AxesMarker.Contains(newMarker) == false) && newMarker != null)
                {
                    this.axesMarker.Add(newMarker);
                    if (this.ParentChart != null)
                    {
                        newMarker.Cursor.ParentChart = ParentChart;
                        this.ParentChart.AddCursor(newMarker.Cursor);
                    }
                    // New markers take the current Invert state; UpdateMarker keeps them in step
                    // afterwards.
                    newMarker.Inverted = this.Invert;
                    newMarker.IsMouseOverChanged += new EventHandler<HandledMouseOverEventArgs>(M_IsMouseOverChanged);
                    this.SubElements.Add(newMarker);
                    this.InvalidateLayout();
                }
            }
        }

        /// <summary>
        /// Undoes AddAxesMarker: the cursor is removed from the canvas and the chart, and the
        /// mouse-over handler is detached. Markers that are not attached are ignored.
        /// </summary>
        public void RemoveAxesMarker(Marker oldMarker)
        {
            lock (this.listChangeLock)
            {
                if (this.axesMarker.Contains(oldMarker))
                {
                    this.axesMarker.Remove(oldMarker);
                    if (this.ParentChart != null)
                    {
                        this.ParentChart.Canvas.RemoveCursor(oldMarker.Cursor);
                        this.ParentChart.RemoveCursor(oldMarker.Cursor);
                        // Restore ParentChart to default value (null)
                        // Don't dispose it is destoryed by Chart
                        oldMarker.Cursor.ParentChart = null;
                    }
                    oldMarker.IsMouseOverChanged -= new EventHandler<HandledMouseOverEventArgs>(M_IsMouseOverChanged);
                    this.SubElements.Remove(oldMarker);
                    this.InvalidateLayout();
                }
            }
        }

        /// <summary>
        /// Iterates the copy returned by AxesMarker, so removing markers from axesMarker inside the
        /// loop does not disturb the enumeration.
        /// </summary>
        public void ClearAxesMarker()
        {
            foreach (Marker marker in this.AxesMarker)
            {
                this.RemoveAxesMarker(marker);
            }
        }
        /// <summary>
        /// gets a list of AxesMarkers
        /// </summary>
        public ReadOnlyCollection<Marker> AxesMarker
        {
            // Returns a read-only view of a copy made under the lock, so callers can enumerate it
            // while markers are added or removed.
            get
            {
                lock (this.listChangeLock)
                {
                    List<Marker> localList=new List<Marker>(this.axesMarker);
                    return localList.AsReadOnly();
                }
            }
        }
        public event EventHandler AxesMarkerChanged;
        protected internal virtual void OnAxesMarkerChanged()
        {
            if (this.AxesMarkerChanged != null)
            {
                this.AxesMarkerChanged(this, EventArgs.Empty);
            }
        }

        bool _zoomLimited = true;
        /// <summary>
        /// Only stores the flag and raises ZoomLimitedChanged.
        /// </summary>
        public bool ZoomLimited
        {
            get
            {
                return _zoomLimited;
            }
            set
            {
                if (_zoomLimited != value)
                {
                    _zoomLimited = value;
                    OnZoomLimitedChanged();
                }
            }
        }
        public event EventHandler ZoomLimitedChanged;
        protected internal virtual void OnZoomLimitedChanged()
        {
            if (ZoomLimitedChanged != null)
            {
                ZoomLimitedChanged(this, EventArgs.Empty);
            }
        }

        #region Element Changed
        #endregion
        #endregion

        #region Private
        /// <summary>
        /// Height reserved for the title: its preferred height when enabled, otherwise 0. Vertical
        /// axes add it to the width, because the title is drawn rotated.
        /// </summary>
        private int TitleSpace
        {
            get
            {
                if (this.titleLabel != null && this.TitleLabel.Enabled == true)
                {
                    return this.titleLabel.PreferredSize.Height;
                }
                else
                {
                    return 0;
                }
            }
        }

        
        /// <summary>
        /// Builds the LabelFormat that matches LabelFormatType. TimeSpan formats are picked by
        /// labelRange.Max and DateTime formats by labelRange.Difference, so this must run again
        /// whenever the label range changes. Every variant carries labelDictionary.
        /// </summary>
        private void SetLabelFormat()
        {
            switch (this.LabelFormatType)
            {
                case (LabelFormatType.NumericShort):
                    // The linear and logarithmic cases use the same format string but a different
                    // third argument.
                    if (!this.Logarithmic)
                    {
                        this.LabelFormat = new LabelFormat(this.labelFormatType, string.Format("G{0}", this.minDecimalPlaces), -1.234567e+121, this.labelDictionary);                    
                    }
                    else
                    {
                        this.LabelFormat = new LabelFormat(this.labelFormatType, string.Format("G{0}", this.minDecimalPlaces), 1e+12, this.labelDictionary);                                            
                    }
                    break;

                case (LabelFormatType.NumericLarge):
                    this.LabelFormat = new LabelFormat(this.labelFormatType, string.Format("G{0}", this.minDecimalPlaces), -9.333333333333333e+221, this.labelDictionary);
                  break;

                case (LabelFormatType.TimeSpan):
                    // Picks the unit from the largest label value. For example, a Max of 5e6 fails
                    // the 10e3 test, passes 10e6, and gets the "{5:N3}ms" format.
                    if (this.labelRange.Max < 10e3)
                    {
                        this.LabelFormat = new LabelFormat(this.labelFormatType, "{6:N2}µs", 2345.6, this.labelDictionary);
                    }
                    else if (this.labelRange.Max < 10e6)
                    {
                        this.LabelFormat = new LabelFormat(this.labelFormatType, "{5:N3}ms", 2345600.0, this.labelDictionary);
                    }
                    else if (this.labelRange.Max < 600e6)
                    {
                        // The culture's separator joins the whole seconds and the three-digit
                        // fraction.
                        this.LabelFormat = new LabelFormat(this.labelFormatType, "{3:G2}" + this.decimalSeparator + "{4:D3}s", 598880000.0, this.labelDictionary);
                    }
                    else if (this.labelRange.Max < 36e9)
                    {
                        this.LabelFormat = new LabelFormat(this.labelFormatType, "{2:G2}:{3:D2}m", 35990000000.0, this.labelDictionary);
                    }
                    else if (this.labelRange.Max < 864e9)
                    {
                        this.LabelFormat = new LabelFormat(this.labelFormatType, "{1:G2}:{2:D2}h", 2159400000000.0, this.labelDictionary);
                    }
                    else
                    {
                        this.LabelFormat = new LabelFormat(this.labelFormatType, "{0:G2}:{1:D2}d", 19800000000000.0, this.labelDictionary);
                    }
                    break;

                case (LabelFormatType.DateTime):
                    string lHourDesignator;
                    string lHourFormat;
                    // Returns a 12-hour format with " tt" when the culture has an AM designator;
                    // otherwise a 24-hour format with no designator.
                    this.GetCurrentHourFormat(out lHourDesignator, out lHourFormat);

                    // The wider the span, the coarser the format. For example, a Difference of
                    // 1e10 fails the two date tests and passes 6.0e9, giving hours and minutes
                    // such as "HH:mm" or "hh:mm tt".
                    if (this.labelRange.Difference > 8.64e12)
                    {
                        this.LabelFormat = new LabelFormat(this.labelFormatType, "dd.MM.yyyy", 2.98799888e12, this.labelDictionary);
                    }
                    else
                    {
                        if (this.labelRange.Difference > 8.64e11)
                        {
                            this.LabelFormat = new LabelFormat(this.labelFormatType, "dd.MM.yyyy " + lHourFormat + ":mm" + lHourDesignator, 2.98799888e12, this.labelDictionary);
                        }
                        else
                        {
                            if (this.labelRange.Difference > 6.0e9)
                            {
                                this.LabelFormat = new LabelFormat(this.labelFormatType, lHourFormat + ":mm" + lHourDesignator, 2.98799888e12, this.labelDictionary);
                            }
                            else
                            {
                                if (this.labelRange.Difference > 6.0e8)
                                {
                                    this.LabelFormat = new LabelFormat(this.labelFormatType, lHourFormat + ":mm:ss" + lHourDesignator, 2.98799888e12, this.labelDictionary);
                                }
                                else
                                {
                                    this.LabelFormat = new LabelFormat(this.labelFormatType, lHourFormat + ":mm:ss.fff" + lHourDesignator, 2.98799888e12, this.labelDictionary);
                                }
                            }
                        }
                    }
                    break;

                case (LabelFormatType.DateTimeCustomFormat):
                    this.LabelFormat = new LabelFormat(this.labelFormatType, dateTimeFormatString, 1.162799888e13, this.labelDictionary);
                    break;

                case (LabelFormatType.NumericNonScientific):
                    // For this type the format string is the digit count itself, for example "6"
                    // with the default minDecimalPlaces.
                    this.LabelFormat = new LabelFormat(this.labelFormatType, this.MinDecimalPlaces.ToString(), 5E-7, this.labelDictionary);
                  
                    break;

                default:
                    this.LabelFormat = new LabelFormat(this.labelFormatType, string.Format("G{0}", this.minDecimalPlaces), -9.99988e-219 , this.labelDictionary);
                    break;
            }
        }
        /// <summary>
        /// Hour pattern and designator for the current culture: 12-hour with " tt" when an AM
        /// designator exists, otherwise 24-hour with none.
        /// </summary>
        private void GetCurrentHourFormat(out string designatorFormat, out string hourFormat)
        {
            designatorFormat = "";
            hourFormat = "HH";
            if (!string.IsNullOrEmpty(System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.AMDesignator))
            {
                designatorFormat = " tt";
                hourFormat = "hh";
            }
        }

        
        /// <summary>
        /// Measures a sample string with the current font and stores the rounded-up size in
        /// LabelTextSize. For NumericNonScientific, the sample is a run of zeros as long as the
        /// longest label, rounded up to a multiple of 3. It is only measured again when the labels
        /// leave a band around the last length, so small changes in text do not keep resizing the
        /// axis.
        /// </summary>
        private void SetLabelTextSize()
        {
            string sampleString = string.Empty;
            if (LabelFormatType == LabelFormatType.NumericNonScientific)
            {
                int step = 3;
                // Band example: with a last length of 12, the offset is max(6, 6) = 6 and the
                // threshold is 12 - 6 = 6. A new measurement happens when any label is longer than
                // 12 characters or all labels are shorter than 6.
                int labelLengthOffSet = (int)Math.Floor(((decimal)this.lastAxisValueTextLength)/2);
                labelLengthOffSet = Math.Max(labelLengthOffSet, step * 2);

                int shortThereshold = this.lastAxisValueTextLength - labelLengthOffSet;
                shortThereshold = Math.Max(shortThereshold, step); // at least step long
                if (this.lastAxisValueTextLength < step ||
                    this.baseTickLabels.Any(x=>x.Text.Length > lastAxisValueTextLength) ||
                    (lastAxisValueTextLength > (step*2) && this.baseTickLabels.All(x => x.Text.Length < shortThereshold)))
                {
                    int neededLength = step;
                    if (baseTickLabels != null && baseTickLabels.Count > 0)
                    {   
                        int maxLabelLength = baseTickLabels.Max(x => x.Text.Length);
                        // Rounds up to a multiple of the step: a longest label of 7 characters
                        // gives 3 * ceil(7 / 3) = 9, so "000000000" is measured.
                        neededLength = step * (int)Math.Ceiling((double)maxLabelLength / (double)step);
                    }
                    this.lastAxisValueTextLength = neededLength;
                    sampleString = new string('0', neededLength);

                }
                else
                {
                    // Within the band nothing is measured and LabelTextSize keeps its value.
                    return;
                }   
            }
            else
            {
                this.lastAxisValueTextLength = 0;
                sampleString = this.LabelFormat.SampleString;            
            }
            
            using (Graphics realGraphic = Graphics.FromImage(img))
            {   
                // Measures on the bitmap's Graphics, so no parent control is needed. The size is
                // rounded up so that the text is not clipped.
                SizeF size = realGraphic.MeasureString(sampleString, this.Font);
                this.LabelTextSize = new Size((int)Math.Ceiling(size.Width), (int)Math.Ceiling(size.Height));   
            }
        }
        /// <summary>
        /// Counts how many label cells fit along the axis, using integer division. For example, a
        /// width of 400 with labels 45 pixels wide gives 8. The label size has to be measured
        /// before this runs, because an integer division by a width or height of 0 throws.
        /// </summary>
        private void SetPossibleBaseTicks()
        {
            switch (this.direction)
            {
                case Orientation.Horizontal:
                    this.PossibleBaseTicks = this.ClientRectangle.Width / this.LabelTextSize.Width;
                    break;

                case Orientation.Vertical:
                    this.PossibleBaseTicks = this.ClientRectangle.Height / this.LabelTextSize.Height;
                    break;

                default:
                    break;
            }
        }
        /// <summary>
        /// For example, 10 requested ticks with 6 possible gives 6, and 0 possible gives 1. The
        /// setter raises OnVisibleBaseTicksChanged only when the count changes.
        /// </summary>
        private void SetVisibleBaseTicks()
        {
            int localBaseTicks = (this.possibleBaseTicks < this.baseTicks) ? this.possibleBaseTicks : this.baseTicks;
            if (localBaseTicks < 1)
            {
                localBaseTicks = 1;
            }
            this.VisibleBaseTicks = localBaseTicks;
        }
        /// <summary>
        /// Reallocates tickLines and adds or removes labels so that N intervals have N + 1 labels,
        /// one at each tick including both ends. Each new label takes the axis color, font and
        /// format; vertical axes right-align labels toward the axis and horizontal ones center
        /// them.
        /// </summary>
        private void AddRemoveTicksNLables()
        {
            this.tickLines = new PointF[(this.visibleBaseTicks + 1) * 2];
            this.tickLines.Initialize();

            while (this.baseTickLabels.Count < (this.visibleBaseTicks+1))
            {   
                ValueLabel label = new ValueLabel();
                label.DrawStringFormat.Alignment = (this.direction == Orientation.Vertical) ? StringAlignment.Far : StringAlignment.Center;
                label.DrawStringFormat.LineAlignment = StringAlignment.Center;
                label.Color = this.color;
                label.Font = this.font;
                label.LabelFormat = this.labelFormat;
                this.baseTickLabels.Add(label);
            }
            while (this.baseTickLabels.Count > (this.visibleBaseTicks + 1))
            {
                // Trims from the end and invalidates the freed area so that the old text
                // disappears.
                ValueLabel tempLabel = this.baseTickLabels[this.baseTickLabels.Count - 1];
                this.baseTickLabels.Remove(tempLabel);
                if (this.ParentControl != null)
                {
                    this.ParentControl.Invalidate(tempLabel.ClientRectangle);
                }
            }
        }
        private void SetTickLayout()
        {
            // Hidden axes or hidden ticks keep their old tick and label positions; SetLayout
            // recomputes them when they are shown again.
            if (!this.Visible || !this.VisibleTicks)
            {
                return;
            }
            switch (this.direction)
            {
                case Orientation.Horizontal:
                    this.SetHorizontalBaseTicks();
                    this.SetHorizontalBaseLabels();
                    break;

                case Orientation.Vertical:
                    this.SetVerticalBaseTicks();
                    this.SetVerticalBaseLabels();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// With Autoscale, the range is only marked for recomputation, and the parent control is
        /// asked to run its update (InvokeDetermin), which ends in Scale. Without Autoscale, the
        /// manual range is applied at once, except for SynchronizeXY, whose range is computed on
        /// resize or on explicit calls.
        /// </summary>
        private void PreSetDisplayRange()
        {
            if (this.Autoscale == true)
            {
                this.SetDisplayRangeOnInvalidation();
                if (this.ParentControl != null)
                {
                    this.ParentControl.InvokeDetermin();
                }
            }
            else
            {
                if (this.scaleMode != ScaleModes.SynchronizeXY)
                {
                    this.SetDisplayRange();
                }
            }
        }

        /// <summary>
        /// Deferred variant: Scale applies the range when the rescale flag is set.
        /// </summary>
        private void SetDisplayRangeOnInvalidation()
        {
            this.rescale = true;
        }
        /// <summary>
        /// Derives DisplayRange from connectedRange (Autoscale) or manualRange (manual), according
        /// to Logarithmic and ScaleMode. The SynchronizeXY branches scale against the partner axis
        /// of the first graph that uses this axis. When this axis is scale-dependent, the partner
        /// is recomputed at the end so that it follows this axis.
        /// </summary>
        private void SetDisplayRange()
        {
            if (this.autoscale == true)
            {
                this.rescale = false;
                if (this.logarithmic == false)
                {
                    if (this.scaleMode == ScaleModes.AutoGrowOnly || scaleMode == ScaleModes.AutoGrowNShrink)
                    {
                        // Rounds the connected range to tick-friendly bounds for the visible tick
                        // count and precision.
                        this.DisplayRange = ScaleAutomat.Scale(connectedRange, this.visibleBaseTicks, this.autoScalePrecission, 1.0f);
                    }
                    else if ((this.scaleMode == ScaleModes.MinMaxAbs))
                    {
                        ValueRangeItem max, min;

                        min = this.connectedRange.Min;
                        // Symmetric range around zero using the larger magnitude. For example,
                        // connected [-3, 7]: |-3| is not greater than |7|, so max becomes 7 and
                        // the range is [-7, 7].
                        if (min.Abs > this.connectedRange.Max.Abs)
                        {
                            min = this.connectedRange.Min;
                            max = min.Abs;
                        }
                        else
                        {
                            min = this.connectedRange.Max;
                            max = min.Abs;
                        }
                        this.DisplayRange = new ValueRange(max.Negative, max);
                    }
                    else if (this.scaleMode == ScaleModes.ZeroAutoGrowNShrink || this.scaleMode == ScaleModes.ZeroAutoGrowOnly)
                    {
                        ValueRangeItem min = this.connectedRange.Min;
                        ValueRangeItem max = this.connectedRange.Max;

                        // Pulls zero into the range before rounding. For example, [2, 9] becomes
                        // [0, 9] and [-5, -1] becomes [-5, 0], while a range that crosses zero is
                        // unchanged.
                        if (min > 0)
                        {
                            min.SetZero();
                        }
                        else if (max < 0)
                        {
                            max.SetZero();
                        }
                        ValueRange testValue = new ValueRange(min, max);
                        this.DisplayRange = ScaleAutomat.Scale(testValue, this.visibleBaseTicks, this.autoScalePrecission, 1.0f);
                    }
                    else if (this.ScaleMode == ScaleModes.SynchronizeXY)
                    {
                        Axis partnerAxis = null;

                        if (this.Direction == Orientation.Horizontal)
                        {
                            foreach (IGraph graph in this.graphs)
                            {
                                if (graph.XAxis == this)
                                {
                                    // Keeps the first partner found: the Y axis of the first graph
                                    // whose X axis is this one.
                                    partnerAxis = (partnerAxis == null) ? graph.YAxis : partnerAxis;
                                }
                            }

                            if (partnerAxis != null && this.ConnectedRange.Empty == false)
                            {
                                // The synchronized scale divides by the partner's pixel extent, so
                                // nothing is set while the partner has no height yet; the resize
                                // handler tries again.
                                if (partnerAxis.ClientRectangle.Height > 0)
                                {
                                    this.DisplayRange = ScaleAutomat.ScaleXYSynchronized(this.ConnectedRange, this.ClientRectangle.Width, partnerAxis.DisplayRange, partnerAxis.ClientRectangle.Height , this.AspectRatioScaleFactor);
                                }
                            }
                        }
                        else if (this.Direction == Orientation.Vertical)
                        {
                            foreach (IGraph graph in this.graphs)
                            {
                                if (graph.YAxis == this)
                                {
                                    partnerAxis = (partnerAxis == null) ? graph.XAxis : partnerAxis;
                                }
                            }
                            if (partnerAxis != null && this.ConnectedRange.Empty == false)
                            {
                                if (partnerAxis.ClientRectangle.Width != 0)
                                {
                                this.DisplayRange = ScaleAutomat.ScaleXYSynchronized(this.ConnectedRange, this.ClientRectangle.Height, partnerAxis.DisplayRange, partnerAxis.ClientRectangle.Width, this.AspectRatioScaleFactor);
                            }
                            }
                        }
                    }
                    else
                    {
                        // MinMax and MinMaxGrowOnly show the connected range as it is, without
                        // rounding.
                        this.DisplayRange = connectedRange;
                    }
                }
                else
                {
                    // Logarithmic scaling may change the tick count. It starts from the smaller of
                    // the possible and the requested count, and ScaleLogarithmic writes back the
                    // count it used through the ref argument.
                    int localPotentialBaseTicks = this.possibleBaseTicks;
                    if (localPotentialBaseTicks > this.baseTicks)
                    {
                        localPotentialBaseTicks = this.baseTicks;
                    }
                    this.DisplayRange = ScaleAutomat.ScaleLogarithmic(this.connectedRange, ref localPotentialBaseTicks);
                    // Assigning the count the scaler used can run OnVisibleBaseTicksChanged again,
                    // which rebuilds the tick arrays and the labels.
                    this.VisibleBaseTicks = localPotentialBaseTicks;
                    if (this.SubGrid != null)
                    {
                        // Truncated to an integer. For example, a difference of 6 over 3 ticks
                        // gives 2 sub-grid divisions.
                        this.SubGrid.SubGridDivisions = (int)(this.DisplayRange.Difference / this.VisibleBaseTicks);
                    }
                }
            }
            else
            {
                if (this.logarithmic)
                {
                    int localPotentialBaseTicks = this.possibleBaseTicks;
                    if (localPotentialBaseTicks > this.baseTicks)
                    {
                        localPotentialBaseTicks = this.baseTicks;
                    }
                    this.DisplayRange = ScaleAutomat.ScaleLogarithmic(this.manualRange, ref localPotentialBaseTicks);
                    this.VisibleBaseTicks = localPotentialBaseTicks;
                    if (this.SubGrid != null)
                    {
                        this.SubGrid.SubGridDivisions = (int)(this.DisplayRange.Difference / this.VisibleBaseTicks);
                    }
                }
                else if (this.ScaleMode == ScaleModes.SynchronizeXY)
                {
                    // Synchronization needs a partner axis, which exists only through a graph; the
                    // range stays unchanged while both manual ranges are not yet set.
                    if (this.graphs.Count > 0)
                    {
                        if (this.Direction == Orientation.Horizontal)
                        {
                            Axis partnerAxis = null;
                            foreach (IGraph graph in this.graphs)
                            {
                                if (graph.XAxis == this)
                                {
                                    partnerAxis = (partnerAxis == null) ? graph.YAxis : partnerAxis;
                                }
                            }
                            if (partnerAxis != null && this.ManualRange.Empty == false && partnerAxis.ManualRange.Empty == false)
                            {
                                this.DisplayRange = ScaleAutomat.ScaleXYSynchronized(this.ManualRange, this.ClientRectangle.Width, partnerAxis.DisplayRange, partnerAxis.ClientRectangle.Height, this.AspectRatioScaleFactor);
                            }
                        }
                        else if (this.Direction == Orientation.Vertical)
                        {
                            Axis partnerAxis = null;
                            foreach (IGraph graph in this.graphs)
                            {
                                if (graph.YAxis == this)
                                {
                                    partnerAxis = (partnerAxis == null) ? graph.XAxis : partnerAxis;
                                }
                            }
                            if (partnerAxis != null && this.ManualRange.Empty == false && partnerAxis.ManualRange.Empty == false)
                            {
                                if (partnerAxis.ClientRectangle.Height != 0)
                                {
                                    this.DisplayRange = ScaleAutomat.ScaleXYSynchronized(this.ManualRange, this.ClientRectangle.Height, partnerAxis.DisplayRange, partnerAxis.ClientRectangle.Width, this.AspectRatioScaleFactor);
                                }
                            }
                        }
                    }                    
                }
                else
                {
                    this.DisplayRange = this.manualRange;
                }
            }

            // A dependent axis recomputes the first partner in SynchronizeXY so that the partner's
            // aspect-ratio scaling uses this axis's new range. SetScaleDependent keeps the
            // partner's own flag false, so the partner does not call back here, and the method
            // returns after that one update.
            if (this.scaleDependent)
            {
                Axis partnerAxis = null;
                foreach (IGraph graph in this.graphs)
                {
                    if (graph.XAxis == this)
                    {
                        partnerAxis = (partnerAxis == null) ? graph.YAxis : partnerAxis;
                    }
                    if (graph.YAxis == this)
                    {
                        partnerAxis = (partnerAxis == null) ? graph.XAxis : partnerAxis;
                    }
                    if (partnerAxis != null && partnerAxis.ScaleMode == ScaleModes.SynchronizeXY && this.ScaleMode != ScaleModes.SynchronizeXY)
                    {
                        partnerAxis.SetDisplayRange();
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Labels follow the display range unless FixLabels is set; the LabelRange setter then
        /// rebuilds the format and the texts.
        /// </summary>
        private void SetLabelRange()
        {
            if (!this.fixLables)
            {
                this.LabelRange = this.displayRange;
            }
        }
        /// <summary>
        /// Copies the Invert state to every Marker among the child elements.
        /// </summary>
        private void UpdateMarker()
        {
            // update Marker
            foreach (Marker marker in this.ChildElements.OfType<Marker>())
            {
                marker.Inverted = this.Invert;
            }
        }
        /// <summary>
        /// Assigns a value to each tick label. The first and last labels take the exact range ends,
        /// swapped when inverted, and the inner labels are spaced evenly and rounded at a digit
        /// position derived from the tick step and minDecimalPlaces. In logarithmic mode labelRange
        /// holds exponents, and the labels are powers of ten.
        /// </summary>
        private void SetLabelText()
        {
            if (this.baseTickLabels != null && this.baseTickLabels.Count > 0)
            {
                if (!this.logarithmic)
                {
                    if (this.labelRange.Empty)
                    {
                        // An empty label range is replaced with [-0.5, 0.5] directly in the field,
                        // so no LabelRangeChanged is raised.
                        this.labelRange = new ValueRange(-0.5, 0.5);
                    }

                    int dekade = ScaleAutomat.GetDekade(this.labelRange.Difference / visibleBaseTicks);
                    if (dekade < minDecimalPlaces)
                    {
                        // fixed rounding value
                        dekade = -(dekade - minDecimalPlaces);
                        // The inner labels are rounded on a scaled grid. For example, a decade of
                        // -1 with minDecimalPlaces 6 turns into 7, giving a factor of 1e7; for [0,
                        // 1] and 4 ticks the increment is 2.5e6, so label 1 is round(2.5e6) / 1e7
                        // = 0.25.
                        double effectiveValue = Math.Pow(10, dekade);
                        double realLabelRangeMin = Math.Round(this.labelRange.Min * effectiveValue);
                        double realLabelRangeMax = Math.Round(this.labelRange.Max * effectiveValue);
                        double labelIncrement = ((this.labelRange.Difference * effectiveValue) / this.visibleBaseTicks);
                        // Both ends are set outside the loop so that they show the exact range
                        // limits instead of rounded values.
                        this.baseTickLabels[0].Value = invert ? (labelRange.Max).ExplicitDouble : (labelRange.Min).ExplicitDouble;
                        for (int i = 1; i < this.visibleBaseTicks; i++)
                        {
                            if (!invert)
                            {
                                this.baseTickLabels[i].Value = Math.Round(realLabelRangeMin + i * labelIncrement) / (double)effectiveValue;
                            }
                            else
                            {
                                // Inverted axes count down from the maximum, so label 0 shows the
                                // largest value.
                                this.baseTickLabels[i].Value = Math.Round(realLabelRangeMax - i * labelIncrement) / (double)effectiveValue;
                            }
                        }
                        // The last index is Count - 1, which equals visibleBaseTicks after
                        // AddRemoveTicksNLables.
                        this.baseTickLabels[this.baseTickLabels.Count - 1].Value = invert ? (labelRange.Min).ExplicitDouble : (labelRange.Max).ExplicitDouble;
                    }
                    else
                    {
                        // Large steps round to coarser multiples. For example, a decade of 8 with
                        // minDecimalPlaces 6 gives a factor of 100, so the inner labels become
                        // multiples of 100.
                        dekade = dekade - minDecimalPlaces;
                        double effectiveValue = Math.Pow(10, dekade);
                        double realLabelRangeMin = Math.Round(this.labelRange.Min / effectiveValue);
                        double realLabelRangeMax = Math.Round(this.labelRange.Max / effectiveValue);
                        double labelIncrement = this.labelRange.Difference / (effectiveValue * this.visibleBaseTicks);
                        this.baseTickLabels[0].Value = invert ? (labelRange.Max).ExplicitDouble : (labelRange.Min).ExplicitDouble;
                        for (int i = 1; i < this.visibleBaseTicks; i++)
                        {
                            if (!invert)
                            {
                                this.baseTickLabels[i].Value = Math.Round(realLabelRangeMin + i * labelIncrement) * effectiveValue;
                            }
                            else
                            {
                                this.baseTickLabels[i].Value = Math.Round(realLabelRangeMax - i * labelIncrement) * effectiveValue;
                            }

                        }
                        this.baseTickLabels[this.baseTickLabels.Count - 1].Value = invert ? (labelRange.Min).ExplicitDouble : (labelRange.Max).ExplicitDouble;
                    }

                }
                else
                {
                    // The exponent step is truncated to an integer. For example, exponents [0, 3]
                    // with 3 ticks give a step of 1 and the labels 1, 10, 100, 1000.
                    int exponentialIncrement = (int)(this.LabelRange.Difference / this.visibleBaseTicks);
                    for (int i = 0; i < this.visibleBaseTicks; i++)
                    {
                        if (invert)
                        {
                            this.baseTickLabels[i].Value = Math.Pow(10, labelRange.Max.ExplicitDouble - i * exponentialIncrement);
                        }
                        else
                        {
                            this.baseTickLabels[i].Value = Math.Pow(10, labelRange.Min.ExplicitDouble + i * exponentialIncrement);
                        }
                    }
                    this.baseTickLabels[this.baseTickLabels.Count - 1].Value = Math.Pow(10, invert ? (labelRange.Min).ExplicitDouble : (labelRange.Max).ExplicitDouble);
                }
            }
            // NumericNonScientific label width depends on the text, so the size is checked again
            // after new values are set.
            if (LabelFormatType == LabelFormatType.NumericNonScientific)
            {
                this.SetLabelTextSize();
            }
        }
        /// <summary>
        /// Makes each label render its text again even when its value did not change, for example
        /// after the dictionary changed.
        /// </summary>
        private void ForceLabelText()
        {
            if (this.baseTickLabels != null && this.baseTickLabels.Count > 0)
            {
                foreach (ValueLabel label in this.baseTickLabels)
                {
                    label.RenewText();
                }
            }
        }

        /// <summary>
        /// Spreads visibleBaseTicks + 1 ticks evenly across the width, pointing down from the top
        /// edge. For example, a width of 400 with 4 intervals gives ticks every 100 pixels at 0,
        /// 100, 200, 300 and 400 from the left.
        /// </summary>
        private void SetHorizontalBaseTicks()
        {
            float baseStep = (float)this.ClientRectangle.Width / (float)this.visibleBaseTicks;
            float y1 = this.ClientRectangle.Top;
            float y2 = this.ClientRectangle.Top + TICKLINEWIDTH;
            float x1 = this.ClientRectangle.Left;
            for (int i = 0; i <= this.visibleBaseTicks; i++)
            {
                float newX;
                newX = x1 + (i * baseStep);
                this.tickLines[2 * i] = new PointF(newX, y1);
                this.tickLines[((2 * i) + 1)] = new PointF(newX, y2);
            }
        }
        /// <summary>
        /// Same spacing along the height, starting at the top. Each tick runs from TICKLINEWIDTH
        /// pixels inside the right edge to the right edge, where the base line is.
        /// </summary>
        private void SetVerticalBaseTicks()
        {
            float baseStep = (float)this.ClientRectangle.Height / (float)this.visibleBaseTicks;
            float x2 = this.ClientRectangle.Right;
            float x1 = x2 - TICKLINEWIDTH;
            float y1 = this.ClientRectangle.Top;
            for (int i = 0; i <= this.visibleBaseTicks; i++)
            {
                float newY;
                newY = y1 + (i * baseStep);
                this.tickLines[2 * i] = new PointF(x1, newY);
                this.tickLines[2 * i + 1] = new PointF(x2, newY);
            }
        }

        /// <summary>
        /// Each label gets a cell one step wide, centered on its tick. For example, with a step of
        /// 100 and Left = 0, label 0 spans -50 to 50 and label 1 spans 50 to 150.
        /// </summary>
        private void SetHorizontalBaseLabels()
        {
            float baseStep = (float)this.ClientRectangle.Width / (float)this.visibleBaseTicks;
            float newY = this.ClientRectangle.Top + TICKLINEWIDTH;
            float newX = this.ClientRectangle.Left - (baseStep / 2);
            for (int i = 0; i < this.baseTickLabels.Count; i++)
            {
                this.baseTickLabels[i].SetRegion(new Point((int)(newX + (baseStep * i)), (int)newY), new Size((int)baseStep, this.LabelTextSize.Height));
            }
        }
        private void SetVerticalBaseLabels()
        {
            float baseStep = (float)this.ClientRectangle.Height / (float)this.visibleBaseTicks;
            // Labels run upward from the bottom, so label 0 (the minimum unless inverted) sits at
            // the bottom tick. Each cell is one step high and centered on its tick.
            float y = this.ClientRectangle.Bottom - (baseStep / 2);
            float x = this.ClientRectangle.Left;
            if (this.titleLabel.Enabled)
            {
                // Leaves room for the rotated title at the left edge when it is enabled.
                x += this.titleLabel.Font.Height;
            }
            // The label area ends before the ticks and the base line at the right edge.
            float width = this.ClientRectangle.Width - TICKLINEWIDTH - this.lineWidth;
            if (this.titleLabel.Enabled)
            {
                width -= this.titleLabel.Font.Height;
            }

            for (int i = 0; i < this.baseTickLabels.Count; i++)
            {
                this.baseTickLabels[i].SetRegion(new Point((int)x, (int)(y - i * baseStep)), new Size((int)width, (int)baseStep));
            }
        }

        /// <summary>
        /// Puts the base line along the top edge for horizontal axes and along the right edge for
        /// vertical axes, which is the side that faces the plot area. Hidden axes keep their
        /// previous points.
        /// </summary>
        private void SetBaseline()
        {
            if (!this.Visible)
            {
                return;
            }
            switch (this.direction)
            {
                case Orientation.Horizontal:
                    this.SetBaseLineHorizontal();
                    break;

                case Orientation.Vertical:
                    this.SetBaseLineVertical();
                    break;

                default:
                    break;
            }
        }
        private void SetBaseLineHorizontal()
        {
            this.baseLine[0].X = this.ClientRectangle.Left;
            this.baseLine[0].Y = this.ClientRectangle.Top;
            this.baseLine[1].X = this.ClientRectangle.Right;
            this.baseLine[1].Y = this.ClientRectangle.Top;
        }
        private void SetBaseLineVertical()
        {
            this.baseLine[0].X = this.ClientRectangle.Right;
            this.baseLine[0].Y = this.ClientRectangle.Top;
            this.baseLine[1].X = this.ClientRectangle.Right;
            this.baseLine[1].Y = this.ClientRectangle.Bottom;
        }

        /// <summary>
        /// Works out which axis of a pair depends on the other, using the first partner found
        /// through the graphs. A non-synchronized axis whose partner is SynchronizeXY becomes
        /// dependent, and the partner is marked independent. Two non-synchronized axes are both
        /// independent. When both are synchronized, nothing changes. The fields are written
        /// directly, so no ScaleDependentChanged event is raised.
        /// </summary>
        private void SetScaleDependent()
        {
            if (this.scaleMode != ScaleModes.SynchronizeXY)
            {
                Axis partnerAxis = null;
                foreach (IGraph graph in this.graphs)
                {
                    if (graph.XAxis == this)
                    {
                        partnerAxis = (partnerAxis == null) ? graph.YAxis : partnerAxis;
                    }
                    if (graph.YAxis == this)
                    {
                        partnerAxis = (partnerAxis == null) ? graph.XAxis : partnerAxis;
                    }
                }
                if (partnerAxis != null && partnerAxis.scaleMode == ScaleModes.SynchronizeXY)
                {
                    partnerAxis.scaleDependent = false;
                    this.scaleDependent = true;
                }
                else if (partnerAxis != null && partnerAxis.ScaleMode != ScaleModes.SynchronizeXY)
                {
                    partnerAxis.scaleDependent = false;
                    this.scaleDependent = false;
                }
            }
            if (this.scaleMode == ScaleModes.SynchronizeXY)
            {
                Axis partnerAxis = null;
                foreach (IGraph graph in this.graphs)
                {
                    if (graph.XAxis == this)
                    {
                        partnerAxis = (partnerAxis == null) ? graph.YAxis : partnerAxis;
                    }
                    if (graph.YAxis == this)
                    {
                        partnerAxis = (partnerAxis == null) ? graph.XAxis : partnerAxis;
                    }
                }
                if (partnerAxis != null && partnerAxis.scaleMode != ScaleModes.SynchronizeXY)
                {
                    this.scaleDependent = false;
                    partnerAxis.scaleDependent = true;
                }
            }

        }
                
        /// <summary>
        /// Applies a deferred range update: SetDisplayRange runs when the rescale flag is set, and
        /// on the Autoscale path it clears the flag.
        /// </summary>
        internal void Scale()
        {
            if (this.rescale)
            {
                this.SetDisplayRange();
            }
        }
        /// <summary>
        /// Rebuilds connectedRange from the extremes of every visible graph, then recomputes the
        /// display range. Linear axes take the union of the raw extremes. Logarithmic axes merge
        /// absolute values, and an extreme that crosses zero pulls the lower bound to zero.
        /// </summary>
        public void ReScale()
        {
            this.rescale = true;

            // Without graphs the connected range becomes empty. The loops below then do nothing,
            // and the display range is derived from the empty range.
            if (this.graphs.Count == 0)
            {
                this.ConnectedRange = new ValueRange();
            }

            ValueRangeItem min;
            ValueRangeItem max;

            if (this.direction == Orientation.Horizontal)
            {
                ValueRange newValueRange = new ValueRange();
                for (int i = 0; i < this.graphs.Count; i++)
                {
                    if (this.graphs[i].Visible == true)
                    {
                        if (!this.Logarithmic)
                        {
                            if (!this.graphs[i].XExtreme.Empty)
                            {
                                if (newValueRange.Empty)
                                {
                                    // Union example: graph extremes [0, 5] and [-1, 3] give [-1,
                                    // 5]. Hidden graphs are skipped.
                                    newValueRange = new ValueRange(graphs[i].XExtreme);
                                }
                                else
                                {
                                    max = this.graphs[i].XExtreme.Max > newValueRange.Max ? this.graphs[i].XExtreme.Max : newValueRange.Max;
                                    newValueRange = new ValueRange(this.graphs[i].XExtreme.Min < newValueRange.Min ? this.graphs[i].XExtreme.Min : newValueRange.Min, max);
                                }
                            }
                        }
                        else if (newValueRange.Empty)
                        {
                            max = this.graphs[i].XExtreme.Max;
                            min = this.graphs[i].XExtreme.Min;
                            // Orders by magnitude so that max holds the larger absolute value. For
                            // example, [-4, 2] swaps to min 2 and max -4; because it crosses zero,
                            // min becomes 0, and the range is [0, 4].
                            if (max.Abs < min.Abs)
                            {
                                ValueRangeItem dummy;
                                dummy = max;
                                max = min;
                                min = dummy;
                            }
                            if (this.graphs[i].XExtreme.Max > 0 && this.graphs[i].XExtreme.Min < 0)
                            {
                                min = new ValueRangeItem(0);
                            }
                            newValueRange = new ValueRange(min.Abs, max.Abs);
                        }
                        else
                        {
                            if (!this.graphs[i].XExtreme.Empty)
                            {
                                ValueRangeItem gMin, gMax;
                                // Later graphs widen the magnitude range; the swap below keeps
                                // gMin at or below gMax.
                                if (this.graphs[i].XExtreme.Min.Abs < newValueRange.Min)
                                {
                                    gMin = this.graphs[i].XExtreme.Min.Abs;
                                }
                                else
                                {
                                    gMin = newValueRange.Min;
                                }
                                if (this.graphs[i].XExtreme.Max.Abs > newValueRange.Max)
                                {
                                    gMax = this.graphs[i].XExtreme.Max.Abs;
                                }
                                else
                                {
                                    gMax = newValueRange.Max;
                                }
                                if (gMax < gMin)
                                {
                                    ValueRangeItem dummy;
                                    dummy = gMax;
                                    gMax = gMin;
                                    gMin = dummy;
                                }
                                if (this.graphs[i].XExtreme.Max > 0 && this.graphs[i].XExtreme.Min < 0)
                                {
                                    gMin.SetZero();
                                }
                                newValueRange = new ValueRange(gMin, gMax);
                            }
                        }
                    }
                }
                // Setting ConnectedRange triggers PreSetDisplayRange; SetDisplayRange below runs
                // as well, so the display range is recomputed even when the connected range
                // compares equal.
                this.ConnectedRange = new ValueRange(newValueRange);
            }
            else
            {
                ValueRange newValueRange = new ValueRange();
                for (int i = 0; i < this.graphs.Count; i++)
                {
                    if (this.graphs[i].Visible == true)
                    {
                        if (!this.Logarithmic)
                        {
                            if (!this.graphs[i].YExtreme.Empty)
                            {
                                if (newValueRange.Empty)
                                {
                                    newValueRange = new ValueRange(graphs[i].YExtreme);
                                }
                                else
                                {
                                    max = this.graphs[i].YExtreme.Max > newValueRange.Max ? this.graphs[i].YExtreme.Max : newValueRange.Max;
                                    newValueRange = new ValueRange(this.graphs[i].YExtreme.Min < newValueRange.Min ? this.graphs[i].YExtreme.Min : newValueRange.Min, max);
                                }
                            }
                        }
                        else if (newValueRange.Empty)
                        {
                            max = this.graphs[i].YExtreme.Max;
                            min = this.graphs[i].YExtreme.Min;
                            if (max.Abs < min.Abs)
                            {
                                ValueRangeItem dummy;
                                dummy = max;
                                max = min;
                                min = dummy;
                            }
                            if (this.graphs[i].YExtreme.Max > 0 && this.graphs[i].YExtreme.Min < 0)
                            {
                                min.SetZero();
                            }
                            newValueRange = new ValueRange(min.Abs, max.Abs);
                        }
                        else
                        {
                            if (!this.graphs[i].YExtreme.Empty)
                            {
                                ValueRangeItem gMin, gMax;
                                if (this.graphs[i].YExtreme.Min.Abs < newValueRange.Min)
                                {
                                    gMin = this.graphs[i].YExtreme.Min.Abs;
                                }
                                else
                                {
                                    gMin = newValueRange.Min;
                                }
                                if (this.graphs[i].YExtreme.Max.Abs > newValueRange.Max)
                                {
                                    gMax = this.graphs[i].YExtreme.Max.Abs;
                                }
                                else
                                {
                                    gMax = newValueRange.Max;
                                }
                                if (gMax < gMin)
                                {
                                    ValueRangeItem dummy;
                                    dummy = gMax;
                                    gMax = gMin;
                                    gMin = dummy;
                                }
                                if (this.graphs[i].YExtreme.Max > 0 && this.graphs[i].YExtreme.Min < 0)
                                {
                                    gMin.SetZero();
                                }
                                newValueRange = new ValueRange(gMin, gMax);
                            }
                        }
                    }
                }
                this.ConnectedRange = new ValueRange(newValueRange);
            }
            this.SetDisplayRange();
        }


        /// <summary>
        /// Places the title along the far side from the plot: at the bottom for horizontal axes and
        /// at the left for vertical ones.
        /// </summary>
        private void SetTitleLabel()
        {
            switch (this.direction)
            {
                case Orientation.Horizontal:
                    this.SetTitleLabelHorizontal();
                    break;

                case Orientation.Vertical:
                    this.SetTitleLabelVertical();
                    break;

                default:
                    break;
            }
        }
        private void SetTitleLabelHorizontal()
        {
            // Full width, one title height tall, aligned to the bottom edge.
            Point location = new Point(this.ClientRectangle.Left, this.ClientRectangle.Bottom - this.titleLabel.PreferredSize.Height);
            Size size = new Size(this.ClientRectangle.Width, this.titleLabel.PreferredSize.Height);
            this.titleLabel.SetRegion(location, size);
        }
        private void SetTitleLabelVertical()
        {
            Point location = this.ClientRectangle.Location;
            // The vertical title is drawn rotated, so its preferred height becomes the width of
            // the strip.
            Size size = new Size(this.titleLabel.PreferredSize.Height, this.ClientRectangle.Height);
            this.titleLabel.SetRegion(location, size);
        }
        #endregion

        #region Public
        #region Painting
        /// <summary>
        /// When the axis is disabled or hidden, its markers are still painted. Otherwise the axis
        /// itself is painted only when the clip rectangle is empty or intersects the axis, while
        /// OnPainting and OnPainted run either way.
        /// </summary>
        public override void Paint(PaintEventArgs e)
        {
            if(Enabled && Visible)
            {
                this.OnPainting(e);
                if (e.ClipRectangle.IsEmpty || e.ClipRectangle.IntersectsWith(this.ClientRectangle))
                {
                    this.OnPaint(e);
                }
                this.OnPainted(e);
            }
            else
            {
                foreach (Marker marker in this.AxesMarker)
                {
                    marker.Paint(e);
                }
            }
        }
        /// <summary>
        /// Draws the base line and the visibleBaseTicks + 1 ticks under penLock, so that a color or
        /// width change on another thread cannot alter the pen mid-draw. Markers are painted last,
        /// on top of the ticks.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            if (this.VisibleTicks)
            {
                lock (this.penLock)
                {
                    e.Graphics.DrawLines(this.linePen, this.baseLine);
                }
                for (int i = 0; i <= this.visibleBaseTicks; i++)
                {
                    lock (this.penLock)
                    {
                        e.Graphics.DrawLine(this.linePen, this.tickLines[2 * i], this.tickLines[2 * i + 1]);
                    }
                }
            }
            foreach (Marker marker in this.AxesMarker)
            {
                marker.Paint(e);
            }
        }
        #endregion

        /// <summary>
        /// Recomputes geometry only when the layout changed. SetPossibleBaseTicks can change the
        /// visible tick count, which already lays out the ticks again through
        /// OnVisibleBaseTicksChanged, and SetTickLayout then places them for the current rectangle.
        /// </summary>
        internal override void SetLayout()
        {
            if (!this.Enabled)
            {
                return;
            }
            if (this.LayoutChanged)
            {
                this.SetBaseline();
                this.SetTitleLabel();
                this.SetPossibleBaseTicks();
                this.SetTickLayout();
            }

            base.SetLayout();
        }

        /// <summary>
        /// Adds up the space that the title, the labels, the ticks and the margins need across the
        /// axis, then clamps the result to MinSize and MaxSize. For example, a horizontal axis with
        /// no title, 40x13 labels, line width 1 and a margin of 5 gets a height of 13 + 5 + 1 + 10
        /// = 29 and a width of 40 + 10 = 50.
        /// </summary>
        internal override void SetPreferredSize()
        {
            base.SetPreferredSize();

            int width = 0;
            int height = 0;

            if (this.direction == Orientation.Horizontal)
            {
                height += this.TitleSpace;
                if (this.visibleTicks)
                {
                    height += this.LabelTextSize.Height;
                    width += this.LabelTextSize.Width;
                    height += TICKLINEWIDTH + this.lineWidth;
                }
            }
            else
            {
                width += this.TitleSpace;
                if (this.visibleTicks)
                {
                    height += this.LabelTextSize.Height;
                    width += this.LabelTextSize.Width;
                    width += TICKLINEWIDTH + this.lineWidth;
                }
            }

            width += this.Margin.Horizontal;
            height += this.Margin.Vertical;

            if (!this.MinSize.IsEmpty)
            {
                if (height < this.MinSize.Height)
                {
                    height = this.MinSize.Height;
                }
                if (width < this.MinSize.Width)
                {
                    width = this.MinSize.Width;
                }
            }
            if (!this.MaxSize.IsEmpty)
            {
                if (height > this.MaxSize.Height)
                {
                    height = this.MaxSize.Height;
                }
                if (width > this.MaxSize.Width)
                {
                    width = this.MaxSize.Width;
                }
            }
            this.PreferredSize = new Size(width, height);
        }

        /// <summary>
        /// Measures the label size again once the axis is attached to a control.
        /// </summary>
        protected override void OnParentControlChanged()
        {
            if (this.ParentControl != null)
            {
                this.SetLabelTextSize();
            }
            base.OnParentControlChanged();
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Releases the graph collection, the tick labels, the font and the measuring bitmap once.
        /// Clearing the labels raises CollectionCleared, which clears SubElements and skips
        /// invalidation while Disposing is set.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposed == false)
            {
                if (disposing == true)
                {
                    if (this.graphs != null)
                    {
                        this.graphs.Dispose();
                        this.graphs = null;
                    }
                    if (this.baseTickLabels != null)
                    {
                        foreach (ValueLabel valueLabel in this.baseTickLabels)
                        {
                            valueLabel.Dispose();
                        }
                        this.baseTickLabels.Clear();
                        this.baseTickLabels = null;
                    }
                    if (this.font != null)
                    {
                        this.font.Dispose();
                        this.font = null;
                    }
                    if (this.img != null)
                    {
                        this.img.Dispose();
                        this.img = null;
                    }
                }
                base.Dispose(disposing);
            }
        }        
        #endregion
    }
}
