using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using System.Text;
using TwinCAT.Scope2.Charting.ChartingBase.Tools;

#pragma warning disable 162, 429

namespace TwinCAT.Scope2.Charting.ChartingBase
{
    /// <summary>
    /// A Graph in the ChartControl
    /// </summary>
    /// <typeparam name="X">Type of the X axis</typeparam>
    /// <typeparam name="Y">Type of the Y axis</typeparam>
    public class Graph<X, Y> : GraphBase, IGraph, IDisposable
        where X : IConvertible, IComparable
        where Y : IConvertible, IComparable
    {
        #region Static Properties

        /// <summary>
        /// Return a new instance of the graph, which is not connected to any ChartControl or Diagram Canvas
        /// </summary>
        /// <returns></returns>
        public static Graph<X, Y> GetUnconnectedInstance()
        {
            // Unconnected graphs have no canvas, axes, series or parent control, so property
            // changes only update fields and raise events. Drawing starts after Move connects the
            // graph. Calculators are chosen from X and Y alone, which leaves them null for
            // ChartValue.
            return new Graph<X, Y>();
        }

        /// <summary>
        /// Return a new instance of the graph, which is not connected to any ChartControl or Diagram Canvas
        /// </summary>
        /// <param name="xType">TypeCode of the X axis typef</param>
        /// <param name="yType">TypeCode of the Y axis type</param>
        /// <returns></returns>
        public static Graph<X, Y> GetUnconnectedInstance(System.TypeCode xType, System.TypeCode yType)
        {
            // Use this overload when X or Y is ChartValue. The type codes select the calculators
            // and are handed to the ChartValue calculator.
            return new Graph<X, Y>(xType, yType);
        }

        #endregion

        #region Members

        #region class members

        private ChartControl parentControl;

        // Rolling-specific members

        //shift is only stored in Graph, so we can define whether shift occurred at this graph or not
        //performance, no time data saved
        private double yShiftValue = 0.0;

        //base line for shift-value, used at first shift step
        private double yShiftBase = 0.0;

        //shift is only stored in Graph, so we can define whether shift occurred at this graph or not
        //performance, no time data saved
        private double xShiftValue = 0.0;

        //base line for shift-value, used at first shift step
        private double xShiftBase = 0.0;
        // new values added to Diagram without any complete recalculation or reset of the canvas.
        // new values are saved in this variables, to add them to canvas later.
        // based on performance tests, xyValues are saved here as Generic xy_Values, avoiding any necessary convert or numeric transformation
        private List<X> addNewXVals;
        private List<Y> addNewYVals;
        private LinestateIndexPairCollection addNewLst;
        private List<X> insertNewXVals;
        private List<Y> insertNewYVals;
        private LinestateIndexPairCollection insertNewLst;
        /// <summary>
        /// Counts of points removed from the front or the back since the last SetValues. They are
        /// handed to the series as counts and reset to 0 afterwards, or dropped by a full rebuild.
        /// </summary>
        private int removeBeginValues;
        private int removeEndValues;
        /// <summary>
        /// Type-specific arithmetic for X: validity checks, masking, transforms and the default
        /// value. It is chosen by InitCalculator.
        /// </summary>
        private ICalculator<X> xCalculator;
        private ICalculator<Y> yCalculator;
        /// <summary>
        /// Set in TransformPoints. It is true when at least two points were transformed, and
        /// _BarDiff then holds their spacing along the bar axis.
        /// </summary>
        private bool _UseMultipleBars = false;
        private float _BarDiff = 0;

        #endregion

        // maximum range of the canvas bounds.
        // determines the maximum X- and Y-values for circumscribing any Graph at scale factor 1.
        // Values above this value, lies outside the canvas and are not drawn once
        private const float CANVAS_DATA_RANGE = 10000;

        #region property members

        //flag to check if sclaing should manual or automatically
        private bool scalemanual = false;

        // Canvas where the graph is drawn on.
        private ChartCanvasBase canvas;

        // Series where the points of the graph is held for later-on drawing
        private ISeries series;

        // xAxis-Instance, which is needed to draw the X-axis and scale the X-Points depending on the Canvas size and border
        private Axis xAxis;

        // yAxis-Instance, which is needed to draw the Y-axis and scale the Y-Points depending on the Canvas size and border
        private Axis yAxis;

        // all of the X-Values of the Graph. Needed for all kind of calculations like scaling and maximum-minimum-functions
        // should not be changed directly, due there would be no scaling or canvas invalidation.
        private List<X> xValues;

        // all of the Y-Values of the Graph. Needed for all kind of calculations lıke scaling and maximum-minimum-functions
        // should not be changed directly, due there would be no scaling or canvas invalidation
        private List<Y> yValues;

        // all of the LineState-Values of the Graph.
        // should not be changed directly, due there would be no scaling or canvas invalidation
        private LinestateIndexPairCollection lstValues;

        /// <summary>
        /// True, if it is required to rebuild the display values; false, if only last difference is needed to calculate and display
        /// </summary>
        private bool needResetValues;

        /// <summary>
        /// True, if start- and end-point of the Graph should be updated dynamically; if false, the values will keep it scale.
        /// </summary>
        private bool allowXRolling;

        /// <summary>
        /// True, if start- and end-point of the Graph should be updated dynamically; if false, the values will keep it scale.
        /// </summary>
        private bool allowYRolling;

        /// <summary>
        /// True, if the minimum-maximum-scaling of the Graph should grow within time only; False means scaling shrinks, if the window of the chart is shrinking by widthening the window of the diagram (zoom is fixed).
        /// </summary>
        //performance, no time data saved
        private bool xGrowOnly;

        /// <summary>
        /// True, if the minimum-maximum-scaling of the Graph should grow within time only; False means scaling shrinks, if the window of the chart is shrinking by widthening the window of the diagram (zoom is fixed).
        /// </summary>
        //performance, no time data saved
        private bool yGrowOnly;

        // pen with all attributes required to draw the Graph.
        // must be recalled to update the series.
        private System.Drawing.Pen pen;

        //Color to draw the line
        private System.Drawing.Color color;

        //linewidth of the graph
        private float lineWidth;

        // value of first highlighted value, null for none
        private object partHighlightMin;

        // value of last  highlighted value, null for none
        private object partHighlightMax;

        // Graphtype which should be drawn
        private SeriesTypes seriesType;

        // offset of the X-Axis.
        private double xOffset;

        // offset of the Y-Axis.
        private double yOffset;

        // BitMask for the X Axis.
        // all values are taked and shifted by BitMask before it will used for scale
        private ulong xBitMask;

        // BitMask for the Y Axis.
        // all values are taked and shifted by BitMask before it will used for scale
        private ulong yBitMask;

        //Marks on points
        private bool marks;

        //Color of Markes on points
        private System.Drawing.Color markColor;

        //cleaning the graph on calling ClearValues
        private bool rescaleOnClear;

        //Color of the fill for polyline-fill-mode
        private System.Drawing.Color fillColor;

        //fill mode for polylines
        private GraphFillMode fillMode;

        //Color of the graph-lines caps
        private System.Drawing.Color capColor;

        //Size of the graphs lines caps
        private float capSize;

        //Set cap for first line                                
        private bool startCap;

        //Set cap for last line
        private bool endCap;

        //Count of highlight-Timer Ticks
        private int hightlightCount = 0;

        //Highlight-Timer
        private System.Timers.Timer hightlightTimer;

        //Is graph highlighted?
        private bool highlighted = false;

        private bool _modifying = false;
        /// <summary>
        /// Copied to each new series in Move and OnSeriesTypeChanged.
        /// </summary>
        private Interactions _interaction;

        #endregion

        #endregion

        #region Constructors

        // private constructor, should iniciate the Graph without any further connection.
        // a connection could be make by using the method Move (...)
        /// <summary>
        /// Internal constructor of a Graph
        /// Don't call this constructor by using new!, instead using the ChartControls to create and move new Graphs
        /// </summary>
        private Graph(System.TypeCode xType, System.TypeCode yType)
            : base()
        {
            // Calculators are chosen before Init. Init itself does not read them, but any later
            // point handling does.
            InitCalculator(xType, yType);
            Init();
        }

        // private constructor, should iniciate the Graph without any further connection.
        // a connection could be make by using the method Move (...)
        /// <summary>
        /// Internal constructor of a Graph
        /// Don't call this constructor by using new!, instead using the ChartControls to create and move new Graphs
        /// </summary>
        private Graph():base()
        {
            InitCalculator();
            Init();
        }


        /// <summary>
        /// Internal constructor of a Graph
        /// Don't call this constructor by using new!, instead using the ChartControls to create and move new Graphs
        /// </summary>
        /// <param name="parent">The parent control that owns this graph</param>
        /// <param name="xAxis">The x axis</param>
        /// <param name="yAxis">The y axis</param>
        /// <param name="canvas">The canvas that contains this graph</param>
        internal Graph(ChartControl parent, Axis xAxis, Axis yAxis, ChartCanvasBase canvas)
            : base()
        {
            // SetEnviroment runs before Init, so the series and the parent already exist when Init
            // raises its change handlers. Those handlers then reach the series and request an
            // update.
            SetEnviroment(parent, xAxis, yAxis, canvas);
            InitCalculator();
            Init();
        }


        /// <summary>
        /// This is the connected constructor whose calculators are chosen from type codes. It is
        /// required when X or Y is ChartValue.
        /// </summary>
        internal Graph(System.TypeCode xType, System.TypeCode yType, ChartControl parent, Axis xAxis, Axis yAxis, ChartCanvasBase canvas)
            : base()
        {
            SetEnviroment(parent, xAxis, yAxis, canvas);
            InitCalculator(xType, yType);
            Init();
        }
        #endregion

        #region init

        private void Init()
        {
            // The name embeds HashNumber, the same number GetHashCode returns, so ToString differs
            // per instance.
            name = String.Format("Graph<{0},{1}>({2})", typeof(X).ToString(), typeof(Y).ToString(), HashNumber);
            xGrowOnly = true;
            yGrowOnly = true;
            xValues = new List<X>();
            yValues = new List<Y>();
            lstValues = new LinestateIndexPairCollection();
            addNewXVals = new List<X>();
            addNewYVals = new List<Y>();
            insertNewXVals = new List<X>();
            insertNewYVals = new List<Y>();
            addNewLst = new LinestateIndexPairCollection();
            insertNewLst = new LinestateIndexPairCollection();
            // Both connected extremes start empty. The first point added seeds them in AddExtreme
            // or in the range helpers.
            xConnectedExtreme = new Range<X>();
            yConnectedExtreme = new Range<Y>();
            // Pens.Red is a shared system pen that cannot be modified or disposed. A clone is
            // needed because this pen is replaced later and is disposed in Dispose.
            pen = (System.Drawing.Pen)System.Drawing.Pens.Red.Clone();
            antialias = true;
            // ulong.MaxValue means "no mask": every compare and extreme helper skips MaskValue
            // while the mask holds this value.
            xBitMask = ulong.MaxValue;
            yBitMask = ulong.MaxValue;
            markColor = System.Drawing.Color.Red;
            fillColor = System.Drawing.Color.FromArgb(100, System.Drawing.Color.Red);
            // Raising the change handlers once pushes the initial values out. OnPenChanged copies
            // the width and color from the pen, and the bit-mask handlers flag a full rebuild and
            // request an update.
            OnPenChanged();
            OnAntialiasChanged();
            OnXBitMaskChanged();
            OnYBitMaskChanged();
            OnMarkColorChanged();
            OnFillColorChanged();
            OnFillModeChanged();
            OnmarkSizeChanged();
        }

        /// <summary>
        /// This method subscribes to axis and canvas events. Each call must be balanced by Release
        /// (and by the canvas SizeChanged removal in Dispose) before the graph is attached
        /// elsewhere. Otherwise the old axes keep calling into this graph, and a repeated
        /// subscription to the same axis runs each handler twice.
        /// </summary>
        private void SetEnviroment(ChartControl parent, Axis xAxis, Axis yAxis, ChartCanvasBase canvas)
        {
            parentControl = parent;
            this.xAxis = xAxis;
            this.yAxis = yAxis;
            xAxis.DisplayRangeChanged += new EventHandler(xAxis_DisplayRangeChanged);
            yAxis.DisplayRangeChanged += new EventHandler(yAxis_DisplayRangeChanged);
            xAxis.LogarithmicChanged += new EventHandler(xAxis_LogarithmicChanged);
            yAxis.LogarithmicChanged += new EventHandler(yAxis_LogarithmicChanged);
            if (series != null && this.canvas != null) this.canvas.RemoveSeries(series);
            this.canvas = canvas;
            if (canvas != null) canvas.SizeChanged += new EventHandler(Canvas_SizeChanged);
            // Any previous series is disposed before a new one is requested from the canvas, so
            // the graph owns only one series at a time.
            if (series != null) series.Dispose();
            series = canvas.AddSeries(seriesType);
            // The graph starts with the axes' current windows. The rolling checks in the
            // DisplayRangeChanged handlers compare every later window against these.
            YDisplayRange = yAxis.DisplayRange;
            XDisplayRange = xAxis.DisplayRange;
            // A graph that is attached again counts as not disposed.
            this.disposed = false;
        }

        private void InitCalculator()
        {
            // The calculator is picked by the runtime type of X. Any type not listed, ChartValue
            // included, leaves xCalculator null, and later adds then fail on it.
            if (typeof(X) == typeof(bool))
                xCalculator = new boolCalculator() as ICalculator<X>;
            else if (typeof(X) == typeof(sbyte))
                xCalculator = new sbyteCalculator() as ICalculator<X>;
            else if (typeof(X) == typeof(short))
                xCalculator = new shortCalculator() as ICalculator<X>;
            else if (typeof(X) == typeof(int))
                xCalculator = new intCalculator() as ICalculator<X>;
            else if (typeof(X) == typeof(long))
                xCalculator = new longCalculator() as ICalculator<X>;
            else if (typeof(X) == typeof(float))
                xCalculator = new floatCalculator() as ICalculator<X>;
            else if (typeof(X) == typeof(double))
                xCalculator = new doubleCalculator() as ICalculator<X>;
            else if (typeof(X) == typeof(byte))
                xCalculator = new byteCalculator() as ICalculator<X>;
            else if (typeof(X) == typeof(ushort))
                xCalculator = new ushortCalculator() as ICalculator<X>;
            else if (typeof(X) == typeof(uint))
                xCalculator = new uintCalculator() as ICalculator<X>;
            else if (typeof(X) == typeof(ulong))
                xCalculator = new ulongCalculator() as ICalculator<X>;
            else if (typeof(X) == typeof(DateTime))
                xCalculator = new timeCalculator() as ICalculator<X>;

            // The same selection is made for Y. A type not listed leaves yCalculator null.
            if (typeof(Y) == typeof(bool))
                yCalculator = new boolCalculator() as ICalculator<Y>;
            else if (typeof(Y) == typeof(sbyte))
                yCalculator = new sbyteCalculator() as ICalculator<Y>;
            else if (typeof(Y) == typeof(short))
                yCalculator = new shortCalculator() as ICalculator<Y>;
            else if (typeof(Y) == typeof(int))
                yCalculator = new intCalculator() as ICalculator<Y>;
            else if (typeof(Y) == typeof(long))
                yCalculator = new longCalculator() as ICalculator<Y>;
            else if (typeof(Y) == typeof(float))
                yCalculator = new floatCalculator() as ICalculator<Y>;
            else if (typeof(Y) == typeof(double))
                yCalculator = new doubleCalculator() as ICalculator<Y>;
            else if (typeof(Y) == typeof(byte))
                yCalculator = new byteCalculator() as ICalculator<Y>;
            else if (typeof(Y) == typeof(ushort))
                yCalculator = new ushortCalculator() as ICalculator<Y>;
            else if (typeof(Y) == typeof(uint))
                yCalculator = new uintCalculator() as ICalculator<Y>;
            else if (typeof(Y) == typeof(ulong))
                yCalculator = new ulongCalculator() as ICalculator<Y>;
            else if (typeof(Y) == typeof(DateTime))
                yCalculator = new timeCalculator() as ICalculator<Y>;
        }

        /// <summary>
        /// With a type code, the calculator follows the code rather than X. For a non-ChartValue X,
        /// the 'as' cast yields null if the chosen calculator does not implement
        /// ICalculator&lt;X&gt;.
        /// </summary>
        private void InitCalculator(System.TypeCode xTypeCode, System.TypeCode yTypeCode)
        {
            // ChartValue carries values of several numeric types, so one calculator class serves
            // all of them and is told which type code to use.
            if (typeof(X) == typeof(ChartValue))
            {
                xCalculator = new ChartValueCalculator() as ICalculator<X>;
                xCalculator.TypeCode = xTypeCode;
            }
            else
                switch (xTypeCode)
                {
                    case TypeCode.Boolean:
                        xCalculator = new boolCalculator() as ICalculator<X>;
                        break;
                    case TypeCode.SByte:
                        xCalculator = new sbyteCalculator() as ICalculator<X>;
                        break;
                    case TypeCode.Int16:
                        xCalculator = new shortCalculator() as ICalculator<X>;
                        break;
                    case TypeCode.Int32:
                        xCalculator = new intCalculator() as ICalculator<X>;
                        break;
                    case TypeCode.Int64:
                        xCalculator = new longCalculator() as ICalculator<X>;
                        break;
                    case TypeCode.Single:
                        xCalculator = new floatCalculator() as ICalculator<X>;
                        break;
                    case TypeCode.Double:
                        xCalculator = new doubleCalculator() as ICalculator<X>;
                        break;
                    case TypeCode.Byte:
                        xCalculator = new byteCalculator() as ICalculator<X>;
                        break;
                    case TypeCode.UInt16:
                        xCalculator = new ushortCalculator() as ICalculator<X>;
                        break;
                    case TypeCode.UInt32:
                        xCalculator = new uintCalculator() as ICalculator<X>;
                        break;
                    case TypeCode.UInt64:
                        xCalculator = new ulongCalculator() as ICalculator<X>;
                        break;
                    case TypeCode.DateTime:
                        xCalculator = new timeCalculator() as ICalculator<X>;
                        break;
                    // Codes that have no calculator fail at construction with
                    // InvalidCastException. The default branch only catches values outside the
                    // TypeCode enum.
                    case TypeCode.Empty:
                    case TypeCode.Object:
                    case TypeCode.DBNull:
                    case TypeCode.Char:
                    case TypeCode.Decimal:
                    case TypeCode.String:
                        throw new InvalidCastException();
                    default:
                        break;
                }

            if (typeof(Y) == typeof(ChartValue))
            {
                yCalculator = new ChartValueCalculator() as ICalculator<Y>;
                yCalculator.TypeCode = yTypeCode;
            }
            else
                switch (yTypeCode)
                {
                    case TypeCode.Boolean:
                        yCalculator = new boolCalculator() as ICalculator<Y>;
                        break;
                    case TypeCode.SByte:
                        yCalculator = new sbyteCalculator() as ICalculator<Y>;
                        break;
                    case TypeCode.Int16:
                        yCalculator = new shortCalculator() as ICalculator<Y>;
                        break;
                    case TypeCode.Int32:
                        yCalculator = new intCalculator() as ICalculator<Y>;
                        break;
                    case TypeCode.Int64:
                        yCalculator = new longCalculator() as ICalculator<Y>;
                        break;
                    case TypeCode.Single:
                        yCalculator = new floatCalculator() as ICalculator<Y>;
                        break;
                    case TypeCode.Double:
                        yCalculator = new doubleCalculator() as ICalculator<Y>;
                        break;
                    case TypeCode.Byte:
                        yCalculator = new byteCalculator() as ICalculator<Y>;
                        break;
                    case TypeCode.UInt16:
                        yCalculator = new ushortCalculator() as ICalculator<Y>;
                        break;
                    case TypeCode.UInt32:
                        yCalculator = new uintCalculator() as ICalculator<Y>;
                        break;
                    case TypeCode.UInt64:
                        yCalculator = new ulongCalculator() as ICalculator<Y>;
                        break;
                    case TypeCode.DateTime:
                        yCalculator = new timeCalculator() as ICalculator<Y>;
                        break;
                    case TypeCode.Empty:
                    case TypeCode.Object:
                    case TypeCode.DBNull:
                    case TypeCode.Char:
                    case TypeCode.Decimal:
                    case TypeCode.String:
                        throw new InvalidCastException();
                    default:
                        break;
                }
        }
        #endregion

        #region Properties

        // private lock-object, needed to lock the scale during updates
        private object LockObject
        {
            get
            {
                // All graphs attached to the same canvas lock the same object, so their updates
                // and redraw preparation run one at a time. An unconnected graph locks on itself.
                return (object)this.canvas ?? (object)this;
            }
        }
        #region Events

        /// <summary>
        /// True, if the scaling is set manually; false, if it is calculated automatically
        /// </summary>
        public bool ScaleManual
        {
            get { return scalemanual; }
            set
            {
                // While this is true, AddExtreme, the range helpers and RescaleX/RescaleY return
                // at once. The connected extremes then change only through SetScaleBounds and
                // ClearValues.
                if (scalemanual != value)
                {
                    scalemanual = value;
                    OnScaleManualChanged();
                }
            }
        }

        /// <summary>
        /// Occurs, if scaling flag changed
        /// </summary>
        public event EventHandler ScaleManualChanged;

        /// <summary>
        /// Raises the <see cref="ScaleManualChanged" /> events
        /// </summary>
        protected internal virtual void OnScaleManualChanged()
        {
            if (ScaleManualChanged != null)
                ScaleManualChanged(this, EventArgs.Empty);
        }

        #endregion

        #region Getter

        /// <summary>
        /// Return the ChartCanvasBaseller - element that is allocated by this Graph
        /// </summary>
        public ChartCanvasBase Canvas
        {
            get { return canvas; }
        }

        /// <summary>
        /// Return the TwinCAT.Scope2.Charting.ChartingBase.Series.ISeries - element that is allocated by this Graph
        /// </summary>
        public ISeries Series
        {
            get { return series; }
        }

        /// <summary>
        /// Return the TwinCAT.Scope2.Charting.ChartingBase.Axis - element of the x axis that is allocated by this Graph
        /// </summary>
        public Axis XAxis
        {
            get { return xAxis; }
        }

        /// <summary>
        /// Return the TwinCAT.Scope2.Charting.ChartingBase.Axis - element of the y axis that is allocated by this Graph
        /// </summary>
        public Axis YAxis
        {
            get { return yAxis; }
        }

        #endregion

        /// <summary>
        /// Gets or sets the double values of the X Axis. 
        /// Do not change the list!
        /// </summary>
        [Category("Charting")]
        public List<X> XValues
        {
            get { return xValues; }
            private set
            {
                if (xValues != value)
                {
                    xValues = value;
                    this.OnXValuesChanged();
                }
            }
        }

        /// <summary>
        /// Occurs, if XValues changed
        /// </summary>
        public event EventHandler XValuesChanged;

        /// <summary>
        /// Raises the <see cref="XValuesChanged" /> events
        /// </summary>
        protected virtual void OnXValuesChanged()
        {
            if (XValuesChanged != null)
                XValuesChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gets or sets the double values of the Y Axis.
        /// Do not change the collection!
        /// </summary>
        [Category("Charting")]
        public List<Y> YValues
        {
            get { return yValues; }
            private set
            {
                if (yValues != value)
                {
                    yValues = value;
                    this.OnYValuesChanged();
                }
            }
        }

        /// <summary>
        /// Occurs, if YValues changed
        /// </summary>
        public event EventHandler YValuesChanged;

        /// <summary>
        /// Raises the <see cref="YValuesChanged" /> events
        /// </summary>
        protected virtual void OnYValuesChanged()
        {
            if (YValuesChanged != null)
                YValuesChanged(this, EventArgs.Empty);
        }


        /// <summary>
        /// Gets or sets the all linestates of each point.
        /// </summary>
        [Category("Charting")]
        public LinestateIndexPairCollection LstValues
        {
            get { return lstValues; }
            set
            {
                if (lstValues != value)
                {
                    lstValues = value;
                    this.OnLstValuesChanged();
                }
            }
        }

        /// <summary>
        /// Occurs, if LstValues changed
        /// </summary>
        public event EventHandler LstValuesChanged;

        /// <summary>
        /// Raises the <see cref="LstValuesChanged" /> events
        /// </summary>
        protected internal virtual void OnLstValuesChanged()
        {
            if (LstValuesChanged != null)
                LstValuesChanged(this, EventArgs.Empty);
        }


        /// <summary>
        /// Gets or sets the Range of the X-Axis. Make sure that Range is bigger than zero!
        /// </summary>
        [Category("Charting")]
        public Range<X> XConnectedExtreme
        {
            get { return xConnectedExtreme; }
            private set
            {
                // A new range is taken when the current one is empty, when either bound differs,
                // or when the new range is a single value (Max equals Min). In the last case the
                // change handler runs again even for an identical range.
                if (xConnectedExtreme.Empty || !xConnectedExtreme.Min.CompareTo(value.Min).Equals(0) || !xConnectedExtreme.Max.CompareTo(value.Max).Equals(0) || value.Max.CompareTo(value.Min) == 0)
                {
                    xConnectedExtreme = value;
                    OnConnectedXExtremeChanged();
                }
            }
        }

        /// <summary>
        /// Occurs, if XConnectedExtreme changed
        /// </summary>
        public event EventHandler XConnectedExtremeChanged;

        /// <summary>
        /// Raises the <see cref="XConnectedExtremeChanged" /> events
        /// </summary>
        protected virtual void OnConnectedXExtremeChanged()
        {
            // The empty branch goes through the XExtreme setter. The other branch assigns the
            // field and raises XExtremeChanged itself, which skips the lock and the equality
            // check. Example: a connected range of 0..10 with scale factor 2 and offset 5 gives an
            // XExtreme of 5..25.
            if (!visible || xConnectedExtreme.Empty)
                XExtreme = new ValueRange();
            else
            {
                xExtreme = new ValueRange((xCalculator.ToValueRangeItem(xConnectedExtreme.Min) * xScaleFactorItem) + xOffsetItem, (xCalculator.ToValueRangeItem(xConnectedExtreme.Max) * xScaleFactorItem) + xOffsetItem);
                OnXExtremeChanged();
            }
            if (XConnectedExtremeChanged != null)
                XConnectedExtremeChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gets or sets the Range of the X-Axis, as value converted value on XAxis.
        /// </summary>
        [Category("Charting")]
        public ValueRange XExtreme
        {
            get
            {
                return xExtreme;
            }
            set
            {
                lock (LockObject)
                {
                    if (xExtreme != value)
                    {
                        xExtreme = value;
                        OnXExtremeChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Occurs, if XExtreme changed
        /// </summary>
        public event EventHandler XExtremeChanged;

        /// <summary>
        /// Raises the <see cref="XExtremeChanged" /> events
        /// </summary>
        protected virtual void OnXExtremeChanged()
        {
            if (XExtremeChanged != null)
                XExtremeChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gets or sets the Range of the Y-Axis. Make sure that Range is bigger than zero!
        /// </summary>
        [Category("Charting")]
        public Range<Y> YConnectedExtreme
        {
            get
            {
                return yConnectedExtreme;
            }
            private set
            {
                if (yConnectedExtreme != value)
                {
                    yConnectedExtreme = value;
                    OnYConnectedExtremeChanged();
                }
            }
        }

        /// <summary>
        /// Occurs, if YConnectedExtreme changed
        /// </summary>
        public event EventHandler YConnectedExtremeChanged;

        /// <summary>
        /// Raises the <see cref="YConnectedExtremeChanged" /> events
        /// </summary>
        protected virtual void OnYConnectedExtremeChanged()
        {
            // Y uses the same mapping, value × YScaleFactor + YOffset for both bounds. A hidden
            // graph reports an empty range and contributes no extreme.
            if (!visible || yConnectedExtreme.Empty)
                YExtreme = new ValueRange();
            else
            {
                yExtreme = new ValueRange((yCalculator.ToValueRangeItem(yConnectedExtreme.Min)*yScaleFactorItem) + yOffsetItem, (yCalculator.ToValueRangeItem(yConnectedExtreme.Max)*yScaleFactorItem) + yOffsetItem);
                OnYExtremeChanged();
            }
            if (YConnectedExtremeChanged != null)
                YConnectedExtremeChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gets or sets the Range of the Y-Axis, as value converted value on YAxis.
        /// </summary>
        [Category("Charting")]
        public ValueRange YExtreme
        {
            get { return yExtreme; }
            set
            {
                if (yExtreme != value)
                {
                    yExtreme = value;
                    OnYExtremeChanged();
                }
            }
        }

        /// <summary>
        /// Occurs, if YExtreme changed
        /// </summary>
        public event EventHandler YExtremeChanged;

        /// <summary>
        /// Raises the <see cref="YExtremeChanged" /> events
        /// </summary>
        protected virtual void OnYExtremeChanged()
        {
            if (YExtremeChanged != null)
                YExtremeChanged(this, EventArgs.Empty);
        }
        #region Member Variables
        private Range<X> xConnectedExtreme = new Range<X>();
        private ValueRange xExtreme = new ValueRange();
        private Range<Y> yConnectedExtreme = new Range<Y>();
        private ValueRange yExtreme = new ValueRange();
        private ValueRange xDisplayRange = new ValueRange();
        private ValueRange yDisplayRange = new ValueRange();
        private bool antialias = true;
        private float boldFactor = 14.5f;
        private float mediumBoldFactor = 7f;
        private ValueRangeItem xOffsetItem = new ValueRangeItem(0);
        private ValueRangeItem yOffsetItem = new ValueRangeItem(0);
        private float markSize = 1f;
        private double yScaleFactor = 1;
        private ValueRangeItem yScaleFactorItem = new ValueRangeItem(1);
        private double xScaleFactor = 1;
        private ValueRangeItem xScaleFactorItem = new ValueRangeItem(1);
        private bool visible = true;
        private Range<int> selectedRange = new Range<int>(-1, -1);
        private bool selectable = true;
        #endregion

        /// <summary>
        /// Gets the Range of the X-Axis to display in this Graph.
        /// Only internally usage!
        /// </summary>
        internal ValueRange XDisplayRange {
            get { return xDisplayRange; }
            set
            {
                lock (LockObject)
                {
                    if (xDisplayRange != value)
                    {
                        xDisplayRange = value;
                        OnXDisplayRangeChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Occurs, if XDisplayRange changed
        /// </summary>
        public event EventHandler XDisplayRangeChanged;

        /// <summary>
        /// Raises the <see cref="XDisplayRangeChanged" /> events
        /// </summary>
        protected virtual void OnXDisplayRangeChanged()
        {
            if (XDisplayRangeChanged != null)
                XDisplayRangeChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// True, if calculation of the new values were required, normal False.
        /// Can Resetting be prevented, adding or inserting new values to calculated values is permitted to improve performance.
        /// Only internally usage!
        /// </summary>
        internal bool NeedResetValues
        {
            get { return needResetValues; }
            set
            {
                lock (LockObject)
                {
                    if (needResetValues != value)
                    {
                        needResetValues = value;
                        OnNeedResetValuesChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Occurs, if NeedResetValues changed
        /// </summary>
        public event EventHandler NeedResetValuesChanged;

        /// <summary>
        /// Raises the <see cref="NeedResetValuesChanged" /> events
        /// </summary>
        protected virtual void OnNeedResetValuesChanged()
        {
            if (NeedResetValuesChanged != null)
                NeedResetValuesChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gets or sets the Range of the Y-Axis to display in this Graph.
        /// Only internally usage!
        /// </summary>
        internal ValueRange YDisplayRange
        {
            get { return yDisplayRange; }
            set
            {
                if (yDisplayRange != value)
                {
                    yDisplayRange = value;
                    OnYDisplayRangeChanged();
                }
            }
        }

        /// <summary>
        /// Occurs, if YDisplayRange changed
        /// </summary>
        public event EventHandler YDisplayRangeChanged;

        /// <summary>
        /// Raises the <see cref="YDisplayRangeChanged" /> events
        /// </summary>
        protected virtual void OnYDisplayRangeChanged()
        {
            if (YDisplayRangeChanged != null)
                YDisplayRangeChanged(this, EventArgs.Empty);
            // Every change of the Y window checks whether the graph's Y extreme still fits what
            // the canvas can draw.
            CheckMinAndMaxInCanvas();
        }

        /// <summary>
        /// True, if the start-point of the Graph in context to the x-axis should move while shift (like rolling), false if the display scale should be recalculate
        /// </summary>
        [Category("Charting")]
        public bool AllowXRolling
        {
            get { return allowXRolling; }
            set
            {
                if (allowXRolling != value)
                {
                    allowXRolling = value;
                    OnAllowXRollingChanged();
                }
            }
        }

        /// <summary>
        /// Occurs, if AllowXRolling changed.
        /// </summary>
        public event EventHandler AllowXRollingChanged;

        /// <summary>
        /// Raises the <see cref="AllowXRollingChanged" /> events
        /// </summary>
        protected virtual void OnAllowXRollingChanged()
        {
            if (AllowXRollingChanged != null)
                AllowXRollingChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// True, if the start-point of the Graph in context to the y-axis should move while shift (like rolling), false if the display scale should be recalculate
        /// </summary>
        [Category("Charting")]
        public bool AllowYRolling
        {
            get { return allowYRolling; }
            set
            {
                lock (LockObject)
                {
                    if (allowYRolling != value)
                    {
                        allowYRolling = value;
                        OnAllowYRollingChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Occurs, if AllowYRolling changed.
        /// </summary>
        public event EventHandler AllowYRollingChanged;

        /// <summary>
        /// Raises the <see cref="AllowYRollingChanged" /> events
        /// </summary>
        protected virtual void OnAllowYRollingChanged()
        {
            if (AllowYRollingChanged != null)
                AllowYRollingChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// True, if the end-point of the Graph in context to the x-axis is write-protected (like spy-function), false if the recent values should be also be removed.
        /// </summary>
        [Category("Charting")]
        public bool XGrowOnly
        {
            get { return xGrowOnly; }
            set
            {
                lock (LockObject)
                {
                    if (xGrowOnly != value)
                    {
                        xGrowOnly = value;
                        OnGrowOnlyChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Occurs, if GrowOnly changed.
        /// </summary>
        public event EventHandler GrowOnlyChanged;

        /// <summary>
        /// Raises the <see cref="GrowOnlyChanged" /> events
        /// </summary>
        protected virtual void OnGrowOnlyChanged()
        {
            if (GrowOnlyChanged != null)
                GrowOnlyChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// True, if the end-point of the Graph in context to the y-axis is write-protected (like spy-function), false if the recent values should be also be removed.
        /// </summary>
        [Category("Charting")]
        public bool YGrowOnly
        {
            get { return yGrowOnly; }
            set
            {
                lock (LockObject)
                {
                    if (yGrowOnly != value)
                    {
                        yGrowOnly = value;
                        OnYGrowOnlyChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Occurs, if YGrowOnly changed.
        /// </summary>
        public event EventHandler YGrowOnlyChanged;

        /// <summary>
        /// Raises the <see cref="YGrowOnlyChanged" /> events
        /// </summary>
        protected virtual void OnYGrowOnlyChanged()
        {
            if (YGrowOnlyChanged != null)
                YGrowOnlyChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Pen, which is used for the line of the upcoming Series
        /// </summary>
        [Category("Charting")]
        public System.Drawing.Pen Pen
        {
            get { return pen; }
            set
            {
                lock (LockObject)
                {
                    if (pen != value)
                    {
                        pen = value;
                        OnPenChanged();
                    }
                    if (series != null)
                    {
                        // The series receives a clone, so later changes to the caller's pen object
                        // do not reach the drawn line. A dash pattern is copied only for
                        // DashStyle.Custom.
                        series.Pen = (Pen)pen.Clone();
                        if (pen.DashStyle == System.Drawing.Drawing2D.DashStyle.Custom)
                            series.Dashpattern = pen.DashPattern;
                        series.Dashstyle = pen.DashStyle;
                    }
                }
            }
        }

        /// <summary>
        /// Occurs, if Pen changed.
        /// </summary>
        public event EventHandler PenChanged;

        /// <summary>
        /// Raises the <see cref="PenChanged" /> events
        /// </summary>
        protected virtual void OnPenChanged()
        {
            if (PenChanged != null)
                PenChanged(this, EventArgs.Empty);
            // lineWidth always follows the pen. Color is only taken over from pens whose brush is
            // a SolidBrush.
            lineWidth = pen.Width;
            if (pen.Brush is SolidBrush)
                Color = pen.Color;
        }

        /// <summary>
        /// True, if lines are drawn antialiased
        /// </summary>
        [Category("Charting")]
        public bool Antialias
        {
            get { return antialias; }
            set
            {
                lock (LockObject)
                {
                    if (antialias != value)
                    {
                        antialias = value;
                        OnAntialiasChanged();
                    }

                    if (series != null)
                        series.Antialias = antialias;
                }
            }
        }

        /// <summary>
        /// Occurs, if Antialias changed.
        /// </summary>
        public event EventHandler AntialiasChanged;

        /// <summary>
        /// Raises the <see cref="AntialiasChanged" /> events
        /// </summary>
        protected virtual void OnAntialiasChanged()
        {
            if (AntialiasChanged != null)
                AntialiasChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gets or sets the System.Drawing.Color of the graph and changes it immediatly
        /// </summary>
        [Category("Charting")]
        public System.Drawing.Color Color
        {
            get { return color; }
            set
            {
                lock (LockObject)
                {
                    if (color != value)
                    {
                        color = value;
                        OnColorChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Occurs, if color changed
        /// </summary>
        public event EventHandler ColorChanged;

        /// <summary>
        /// Raises the <see cref="ColorChanged" /> events
        /// </summary>
        protected virtual void OnColorChanged()
        {
            // A new pen is only created when the pen color actually differs. The Pen setter then
            // calls OnPenChanged, which assigns the same color back to Color, so the Color → Pen →
            // Color cycle ends there. The width comes from the series if one exists, otherwise
            // from lineWidth.
            if (Pen.Color != color)
                Pen = new Pen(color, series != null ? series.LineWidth : lineWidth);

            if (ColorChanged != null)
                ColorChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gets or sets the thickness of the line of the graph and changes it immediatly
        /// </summary>
        [Category("Charting")]
        public float LineWidth
        {
            get { return lineWidth; }
            set
            {
                lock (LockObject)
                {
                    if (lineWidth != value)
                    {
                        lineWidth = value;
                        OnLineWidthChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Occurs, if LineWidth changed
        /// </summary>
        public event EventHandler LineWidthChanged;

        /// <summary>
        /// Raises the <see cref="LineWidthChanged" /> events
        /// </summary>
        protected virtual void OnLineWidthChanged()
        {
            // The pen is rebuilt with the current color and the new width, and the Pen setter
            // forwards it to the series.
            Pen = new Pen(color, lineWidth);
            if (LineWidthChanged != null)
                LineWidthChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gets or sets the bold factor used for the selected range of points. 
        /// </summary>
        [Category("Charting")]
        public float BoldFactor
        {
            get { return boldFactor; }
            set
            {
                if (boldFactor != value)
                {
                    boldFactor = value;
                    OnBoldFactorChanged();
                }
            }
        }

        /// <summary>
        /// Occurs, if BoldFactor changed
        /// </summary>
        public event EventHandler BoldFactorChanged;

        /// <summary>
        /// Raises the <see cref="BoldFactorChanged" /> events
        /// </summary>
        protected internal virtual void OnBoldFactorChanged()
        {
            if (series != null)
                series.BoldFactor = boldFactor;
            if (BoldFactorChanged != null)
                BoldFactorChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gets or sets the medium bold factor used for the selected range of points. 
        /// </summary>
        [Category("Charting")]
        public float MediumBoldFactor
        {
            get { return mediumBoldFactor; }
            set
            {
                if (mediumBoldFactor != value)
                {
                    mediumBoldFactor = value;
                    OnMediumBoldFactorChanged();
                }
            }
        }

        /// <summary>
        /// Occurs, if MediumBoldFactor changed
        /// </summary>
        public event EventHandler MediumBoldFactorChanged;

        /// <summary>
        /// Raises the <see cref="MediumBoldFactorChanged" /> events
        /// </summary>
        protected internal virtual void OnMediumBoldFactorChanged()
        {
            if (series != null)
                series.MediumBoldFactor = mediumBoldFactor;
            if (MediumBoldFactorChanged != null)
                MediumBoldFactorChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gets the start point of a highlighted part
        /// </summary>
        public object PartHighlightMin
        {
            get { return partHighlightMin; }
        }

        /// <summary>
        /// Gets the end point of a highlighted part.
        /// </summary>
        public object PartHighlightMax
        {
            get { return partHighlightMax; }
        }

        /// <summary>
        /// Determines how the graph is drawn
        /// </summary>
        [Category("Charting")]
        public SeriesTypes SeriesType
        {
            get { return seriesType; }
            set
            {
                lock (LockObject)
                {
                    if (seriesType != value)
                    {
                        seriesType = value;
                        OnSeriesTypeChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Occurs, if SeriesType changed
        /// </summary>
        public event EventHandler SeriesTypeChanged;

        /// <summary>
        /// Raises the <see cref="SeriesTypeChanged" /> events
        /// </summary>
        protected virtual void OnSeriesTypeChanged()
        {
            if (series != null)
            {
                // A series type cannot change in place. The old series is removed and disposed, a
                // new one is inserted, and every visual property is copied onto it again. This
                // list must stay in step with the one in Move.
                canvas.RemoveSeries(series);
                if (series != null) series.Dispose();
                series = canvas.InsertSeries(seriesType);
                series.Pen = (Pen)pen.Clone();
                series.BoldFactor = boldFactor;
                series.MediumBoldFactor = mediumBoldFactor;
                series.Antialias = antialias;
                series.MarkColor = markColor;
                series.MarkSize = markSize;
                series.Marks = marks;
                series.FillColor = fillColor;
                series.LineFillMode = fillMode;
                series.EndCap = endCap;
                series.StartCap = startCap;
                series.CapColor = capColor;
                series.CapSize = capSize;
                series.SelectedRange = selectedRange;
                series.Interaction = _interaction;
            }

            if (SeriesTypeChanged != null)
                SeriesTypeChanged(this, EventArgs.Empty);

            // The new series holds no points, so every stored point is transformed again.
            NeedResetValues = true;
            if (series != null)
                 SetValuesResetAll();
            Update();
        }

        /// <summary>
        /// Makes a offset for the X-Axis.
        /// Example: with an XOffset of -100, when the Graph is drawn, all of its X-Values were added by 100 before
        /// </summary>
        [Category("Charting")]
        public double XOffset
        {
            get { return xOffset; }
            set
            {
                lock (LockObject)
                {
                    if (xOffset != value)
                    {
                        xOffset = value;
                        OnXOffsetChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Occurs, if XOffset changed
        /// </summary>
        public event EventHandler XOffsetChanged;

        /// <summary>
        /// Raises the <see cref="XOffsetChanged" /> events
        /// </summary>
        protected virtual void OnXOffsetChanged()
        {
            // The ValueRangeItem copy is kept for the extreme mapping, and XExtreme moves by the
            // offset at once. Example: a connected range of 0..10 with offset -100 and scale 1
            // gives -100..-90.
            xOffsetItem = new ValueRangeItem(xOffset);
            if (!visible || xConnectedExtreme.Empty)
                XExtreme = new ValueRange();
            else
                XExtreme = new ValueRange((xCalculator.ToValueRangeItem(xConnectedExtreme.Min)*xScaleFactorItem) + xOffsetItem, (xCalculator.ToValueRangeItem(xConnectedExtreme.Max)*xScaleFactorItem) + xOffsetItem);
            if (XOffsetChanged != null)
                XOffsetChanged(this, EventArgs.Empty);
            // Every point's canvas position depends on the offset, so only a full rebuild places
            // the points correctly.
            NeedResetValues = true;
            Update();
        }

        /// <summary>
        /// Makes a offset for the Y-Axis.
        /// Example: with an YOffset of -100, when the Graph is drawn, all of its Y-Values were added by 100 before
        /// </summary>
        [Category("Charting")]
        public double YOffset
        {
            get { return yOffset; }
            set
            {
                lock (LockObject)
                {
                    if (yOffset != value)
                    {
                        yOffset = value;
                        OnYOffsetChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Occurs, if YOffset changed
        /// </summary>
        public event EventHandler YOffsetChanged;

        /// <summary>
        /// Raises the <see cref="YOffsetChanged" /> events
        /// </summary>
        protected virtual void OnYOffsetChanged()
        {
            // Y follows the same rule as X: the extreme moves by the offset at once and the points
            // are rebuilt.
            yOffsetItem = new ValueRangeItem(yOffset);
            if (!visible || yConnectedExtreme.Empty)
                YExtreme = new ValueRange();
            else
                YExtreme = new ValueRange((yCalculator.ToValueRangeItem(YConnectedExtreme.Min) * yScaleFactorItem) + yOffsetItem, (yCalculator.ToValueRangeItem(YConnectedExtreme.Max) * yScaleFactorItem) +  yOffsetItem);
            if (YOffsetChanged != null)
                YOffsetChanged(this, EventArgs.Empty);
            NeedResetValues = true;
            Update();
        }

        /// <summary>
        /// Makes a bitmask for the X-Axis.
        /// Example: with an XBitMask of 0x0FFF, when the Graph is drawn, only the last 12 Bits of the XValues were considered.
        /// Useful for the Visualization of CPU Time, where 12 Bits are only meant.
        /// </summary>
        [Category("Charting")]
        public ulong XBitMask
        {
            get { return xBitMask; }
            set
            {
                lock (LockObject)
                {
                    if (xBitMask != value)
                    {
                        xBitMask = value;
                        OnXBitMaskChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Occurs, if XBitMask changed
        /// </summary>
        public event EventHandler XBitMaskChanged;

        /// <summary>
        /// Raises the <see cref="XBitMaskChanged" /> events
        /// </summary>
        protected virtual void OnXBitMaskChanged()
        {
            if (XBitMaskChanged != null)
                XBitMaskChanged(this, EventArgs.Empty);
            // Masking changes every transformed value and every comparison, so a full rebuild is
            // needed. The connected extremes are not rescanned here.
            NeedResetValues = true;
            Update();
        }

        /// <summary>
        /// Makes a bitmask for the Y-Axis.
        /// Example: with an YBitMask of 0x0FFF, when the Graph is drawn, only the last 12 Bits of the YValues were considered.
        /// Useful for the Visualization of CPU Time, where 12 Bits are only meant.
        /// </summary>
        [Category("Charting")]
        public ulong YBitMask
        {
            get { return yBitMask; }
            set
            {
                lock (LockObject)
                {
                    if (yBitMask != value)
                    {
                        yBitMask = value;
                        OnYBitMaskChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Occurs, if YBitMask changed
        /// </summary>
        public event EventHandler YBitMaskChanged;

        /// <summary>
        /// Raises the <see cref="YBitMaskChanged" /> events
        /// </summary>
        protected virtual void OnYBitMaskChanged()
        {
            if (YBitMaskChanged != null)
                YBitMaskChanged(this, EventArgs.Empty);
            // As for X, a new Y mask forces a rebuild without rescanning the Y extremes.
            NeedResetValues = true;
            Update();
        }

        /// <summary>
        /// Marks each y-point with an individual symbol
        /// </summary>
        [Category("Charting")]
        public bool Marks
        {
            get { return marks; }
            set
            {
                lock (LockObject)
                {
                    if (marks != value)
                    {
                        marks = value;
                        OnMarksChanged();
                    }

                    if (series != null)
                        series.Marks = marks;
                }
            }
        }

        /// <summary>
        /// Occurs, if Marks changed
        /// </summary>
        public event EventHandler MarksChanged;

        /// <summary>
        /// Raises the <see cref="MarksChanged" /> events
        /// </summary>
        protected virtual void OnMarksChanged()
        {
            if (MarksChanged != null)
                MarksChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Determine the size of the marks on the graph
        /// </summary>
        [Category("Charting")]
        public float MarkSize
        {
            get { return markSize; }
            set
            {
                lock (LockObject)
                {
                    // Sizes below 1 are ignored without raising any event.
                    if (value < 1) return;
                    if (markSize != value)
                    {
                        markSize = value;
                        OnmarkSizeChanged();
                    }
                    if (series != null)
                        series.MarkSize = markSize;
                }
            }
        }

        /// <summary>
        /// Occurs, if Marks size changed
        /// </summary>
        public event EventHandler markSizeChanged;

        /// <summary>
        /// Raises the <see cref="markSizeChanged" /> events
        /// </summary>
        protected virtual void OnmarkSizeChanged()
        {
            if (markSizeChanged != null)
                markSizeChanged(this, EventArgs.Empty);
        }
        /// <summary>
        /// Determine the color of the marks on the graph
        /// </summary>
        [Category("Charting")]
        public System.Drawing.Color MarkColor
        {
            get { return markColor; }
            set
            {
                lock (LockObject)
                {
                    if (markColor != value)
                    {
                        markColor = value;
                        OnMarkColorChanged();
                    }
                    if (series != null)
                        series.MarkColor = markColor;
                }
            }
        }


        /// <summary>
        /// Occurs, if Marks color changed
        /// </summary>
        public event EventHandler MarkColorChanged;

        /// <summary>
        /// Raises the <see cref="MarkColorChanged" /> events
        /// </summary>
        protected virtual void OnMarkColorChanged()
        {
            if (MarkColorChanged != null)
                MarkColorChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Simple scalefactor for changing the size of the graph individually 
        /// </summary>
        [Category("Charting")]
        public double YScaleFactor
        {
            get { return yScaleFactor; }
            set
            {
                lock (LockObject)
                {
                    // A factor of 0 would collapse every value onto the offset, so it is ignored.
                    // Negative factors are accepted.
                    if (value == 0) return;
                    if (yScaleFactor != value)
                    {
                        yScaleFactor = value;
                        OnYScaleFactorChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Occurs, if YScaleFactor changed
        /// </summary>
        public event EventHandler YScaleFactorChanged;

        /// <summary>
        /// Raises the <see cref="YScaleFactorChanged" /> events
        /// </summary>
        protected virtual void OnYScaleFactorChanged()
        {
            // Example: a connected Y range of 2..8 with factor 0.5 and offset 1 gives a YExtreme
            // of 2..5.
            yScaleFactorItem = new ValueRangeItem(yScaleFactor);
            if (!visible || yConnectedExtreme.Empty)
                YExtreme = new ValueRange();
            else
                YExtreme = new ValueRange((yCalculator.ToValueRangeItem(yConnectedExtreme.Min) * yScaleFactorItem) + yOffsetItem, (yCalculator.ToValueRangeItem(yConnectedExtreme.Max) * yScaleFactorItem) + yOffsetItem );
            if (YScaleFactorChanged != null)
                YScaleFactorChanged(this, EventArgs.Empty);
            NeedResetValues = true;
            Update();
        }

        /// <summary>
        /// Simple scalefactor for changing the size of the graph individually 
        /// </summary>
        [Category("Charting")]
        public double XScaleFactor
        {
            get { return xScaleFactor; }
            set
            {
                lock (LockObject)
                {
                    // The same zero guard applies to X. The extreme and all points follow the new
                    // factor.
                    if (value == 0) return;
                    if (xScaleFactor != value)
                    {
                        xScaleFactor = value;
                        OnXScaleFactorChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Occurs, if XScaleFactor changed
        /// </summary>
        public event EventHandler XScaleFactorChanged;

        /// <summary>
        /// Raises the <see cref="XScaleFactorChanged" /> events
        /// </summary>
        protected virtual void OnXScaleFactorChanged()
        {
            xScaleFactorItem = new ValueRangeItem(xScaleFactor);
            if (!visible || xConnectedExtreme.Empty)
                XExtreme = new ValueRange();
            else
                XExtreme = new ValueRange((xCalculator.ToValueRangeItem(xConnectedExtreme.Min) * xScaleFactorItem) + xOffsetItem, (xCalculator.ToValueRangeItem(xConnectedExtreme.Max) * xScaleFactorItem) + xOffsetItem);
            if (XScaleFactorChanged != null)
                XScaleFactorChanged(this, EventArgs.Empty);
            NeedResetValues = true;
            Update();
        }

        /// <summary>
        /// Makes this Graph visible or invisible, without removing this Graph from the displayed Graphs
        /// </summary>
        [Category("Charting")]
        public bool Visible
        {
            get { return visible; }
            set
            {
                lock (LockObject)
                {
                    if (visible != value)
                    {
                        visible = value;
                        OnVisibleChanged();
                    }

                    if (series != null)
                        series.Visible = visible;
                }
            }
        }

        /// <summary>
        /// Occurs, if Visible changed
        /// </summary>
        public event EventHandler VisibleChanged;

        /// <summary>
        /// Raises the <see cref="VisibleChanged" /> events
        /// </summary>
        protected internal virtual void OnVisibleChanged()
        {
            // Unconnected graphs have no axes or series; for them only the flag is kept.
            if (yAxis == null) return;
            series.Visible = visible;

            // Hidden graphs report empty extremes, and afterwards each axis is asked to rescale.
            if (!visible || yConnectedExtreme.Empty)
                YExtreme = new ValueRange();
            else
                YExtreme = new ValueRange((yCalculator.ToValueRangeItem(yConnectedExtreme.Min)*yScaleFactorItem) + yOffsetItem, (yCalculator.ToValueRangeItem(yConnectedExtreme.Max)* yScaleFactorItem) + yOffsetItem);
            yAxis.ReScale();

            XExtreme = visible ? new ValueRange((xCalculator.ToValueRangeItem(xConnectedExtreme.Min)*xScaleFactorItem) + xOffsetItem, (xCalculator.ToValueRangeItem(xConnectedExtreme.Max)*xScaleFactorItem) + xOffsetItem) : new ValueRange();
            xAxis.ReScale();

            if (VisibleChanged != null)
                VisibleChanged(this, EventArgs.Empty);

            NeedResetValues = true;
            Update();
        }

        /// <summary>
        /// If True, Minimum and Maximum of X and Y will resetted on ClearValues, otherwise the scalefactor is keeped.
        /// </summary>
        [Category("Charting")]
        public bool RescaleOnClear
        {
            get { return rescaleOnClear; }
            set
            {
                lock (LockObject)
                {
                    if (rescaleOnClear != value)
                    {
                        rescaleOnClear = value;
                        OnRescaleOnClearChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Occurs, if RescaleOnClear changed
        /// </summary>
        public event EventHandler RescaleOnClearChanged;

        /// <summary>
        /// Raises the <see cref="RescaleOnClearChanged" /> events
        /// </summary>
        protected internal virtual void OnRescaleOnClearChanged()
        {
            if (RescaleOnClearChanged != null)
                RescaleOnClearChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Returns actual count of the point-list
        /// </summary>
        public int Count
        {
            get
            {
                if (xValues != null)
                    return xValues.Count;
                return 0;
            }
        }

        /// <summary>
        /// Gets or sets the sell-Range. Count of all values are in the range.
        /// </summary>
        [Category("Charting")]
        public Range<int> SelectedRange
        {
            get { return selectedRange; }
            private set
            {
                if (selectedRange != value)
                {
                    selectedRange = value;
                    OnSelectedRangeChanged();
                }
            }
        }

        /// <summary>
        /// Occurs, if SelectedRange changed
        /// </summary>
        public event EventHandler SelectedRangeChanged;

        /// <summary>
        /// Raises the <see cref="SelectedRangeChanged" /> events
        /// </summary>
        protected internal virtual void OnSelectedRangeChanged()
        {
            if (series != null)
                series.SelectedRange = selectedRange;
            if (SelectedRangeChanged != null)
                SelectedRangeChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gets or sets is Graph selectable by mouse.
        /// </summary>
        public bool Selectable
        {
            get { return selectable; }
            set
            {
                lock (LockObject)
                {
                    if (selectable != value)
                    {
                        selectable = value;
                        OnSelectableChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Occurs, if Selectable changed
        /// </summary>
        public event EventHandler SelectableChanged;

        /// <summary>
        /// Raises the <see cref="SelectableChanged" /> events
        /// </summary>
        protected internal virtual void OnSelectableChanged()
        {
            // The field is reset directly, so SelectedRangeChanged is not raised and the series is
            // not updated from here.
            if (!selectable) selectedRange = new Range<int>();
            if (SelectableChanged != null)
                SelectableChanged(this, EventArgs.Empty);
        }


        /// <summary>
        /// Sets color for polyline-filling
        /// </summary>
        public System.Drawing.Color FillColor
        {
            get { return fillColor; }
            set
            {
                if (fillColor != value)
                {
                    fillColor = value;
                    OnFillColorChanged();
                }
            }
        }

        /// <summary>
        /// Occurs, if FillColor changed
        /// </summary>
        public event EventHandler FillColorChanged;

        /// <summary>
        /// Raises the <see cref="FillColorChanged" /> events
        /// </summary>
        protected internal virtual void OnFillColorChanged()
        {
            if (series != null)
                series.FillColor = fillColor;
            if (FillColorChanged != null)
                FillColorChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// How filling is done
        /// </summary>
        public GraphFillMode FillMode
        {
            get { return fillMode; }
            set
            {
                if (fillMode != value)
                {
                    fillMode = value;
                    OnFillModeChanged();
                }
            }
        }

        /// <summary>
        /// Occurs, if FillMode changed
        /// </summary>
        public event EventHandler FillModeChanged;

        /// <summary>
        /// Raises the <see cref="FillModeChanged" /> events
        /// </summary>
        protected internal virtual void OnFillModeChanged()
        {
            if (series != null)
                series.LineFillMode = fillMode;
            if (FillModeChanged != null)
                FillModeChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Sets line cap color
        /// </summary>
        public System.Drawing.Color CapColor
        {
            get { return capColor; }
            set
            {
                if (capColor != value)
                {
                    capColor = value;
                    OnCapColorChanged();
                }
            }
        }

        /// <summary>
        /// Occurs, if CapColor changed
        /// </summary>
        public event EventHandler CapColorChanged;

        /// <summary>
        /// Raises the <see cref="CapColorChanged" /> events
        /// </summary>
        protected internal virtual void OnCapColorChanged()
        {
            if (series != null)
                series.CapColor = capColor;
            if (CapColorChanged != null)
                CapColorChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Sets line cap size
        /// </summary>
        public float CapSize
        {
            get { return capSize; }
            set
            {
                if (capSize != value)
                {
                    capSize = value;
                    OnCapSizeChanged();
                }
            }
        }

        /// <summary>
        /// Occurs, if CapSize changed
        /// </summary>
        public event EventHandler CapSizeChanged;

        /// <summary>
        /// Raises the <see cref="CapSizeChanged" /> events
        /// </summary>
        protected internal virtual void OnCapSizeChanged()
        {
            if (series != null)
                series.CapSize = capSize;
            if (CapSizeChanged != null)
                CapSizeChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// True, if the first cap-symbol should be drawn
        /// </summary>
        public bool StartCap
        {
            get { return startCap; }
            set
            {
                if (startCap != value)
                {
                    startCap = value;
                    OnStartCapChanged();
                }
            }
        }

        /// <summary>
        /// Occurs, if StartCap changed
        /// </summary>
        public event EventHandler StartCapChanged;

        /// <summary>
        /// Raises the <see cref="StartCapChanged" /> events
        /// </summary>
        protected internal virtual void OnStartCapChanged()
        {
            if (series != null)
                series.StartCap = startCap;
            if (StartCapChanged != null)
                StartCapChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// True, if the last cap-symbol should be drawn
        /// </summary>
        public bool EndCap
        {
            get { return endCap; }
            set
            {
                if (endCap != value)
                {
                    endCap = value;
                    OnEndCapChanged();
                }
            }
        }

        /// <summary>
        /// Occurs, if EndCap changed
        /// </summary>
        public event EventHandler EndCapChanged;

        /// <summary>
        /// Raises the <see cref="EndCapChanged" /> events
        /// </summary>
        protected internal virtual void OnEndCapChanged()
        {
            if (series != null)
                series.EndCap = endCap;
            if (EndCapChanged != null)
                EndCapChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gets or sets wether the graph is highlighted or not
        /// </summary>
        public bool Highlighted
        {
            get { return highlighted; }
            set
            {
                if (highlighted != value)
                {
                    highlighted = value;
                    // Highlighting only starts when a series exists. The series is brought to the
                    // front, and a 100 ms timer animates color and width for 20 ticks, about two
                    // seconds.
                    if (highlighted && series != null)
                    {
                        canvas.BringSeriesToFront(series);
                        hightlightTimer = new System.Timers.Timer();
                        hightlightTimer.Interval = 100;
                        // System.Timers.Timer raises Elapsed on a thread-pool thread. LineWidth
                        // changes are therefore sent through parentControl.Invoke to the control's
                        // thread, while Color is set directly from the timer thread.
                        hightlightTimer.Elapsed += new System.Timers.ElapsedEventHandler(
                            delegate(object sender, System.Timers.ElapsedEventArgs e)
                            {
                                if (series == null) 
                                    return;

                                hightlightCount++;
                                float newLineWidth;
                                Color newColor;
                                // hightlightCount is shared with HighTimer_Elapsed, so a
                                // whole-graph highlight and a part highlight running together
                                // advance the same counter.
                                HighlightHelper.CalcHighlightStyle(hightlightCount, this.Color, lineWidth, out newColor, out newLineWidth);
                                // At tick 20 the count is reset and highlighted is cleared without
                                // raising HighlightedChanged. Color and width are then restored.
                                // Bar series keep their width because UpdateGraphSize derives it
                                // from bar spacing.
                                if (hightlightCount == 20)
                                {
                                    hightlightTimer.Stop();
                                    hightlightCount = 0;
                                    highlighted = false;
                                    parentControl.Invoke((MethodInvoker)delegate()
                                                             {
                                                                 if (series != null)
                                                                 if (seriesType != SeriesTypes.Bar &&
                                                                     seriesType != SeriesTypes.Bar_Horizontal)
                                                                 {
                                                                     series.LineWidth = lineWidth;
                                                                 }
                                                             }
                                        );
                                    series.Color = this.Color;
                                }
                                else
                                {
                                    series.Color = newColor;
                                    parentControl.Invoke((MethodInvoker)delegate()
                                                             {
                                                                 if (series != null && seriesType != SeriesTypes.Bar && seriesType != SeriesTypes.Bar_Horizontal)
                                                                 {
                                                                     series.LineWidth = lineWidth + newLineWidth;
                                                                 }
                                                                }
                                        );
                                }
                            });
                        hightlightTimer.Start();
                    }

                    OnHighlightedChanged();
                }
            }
        }

        /// <summary>
        /// Occurs, if Highlighted changed
        /// </summary>
        public event EventHandler HighlightedChanged;

        /// <summary>
        /// Raises the <see cref="HighlightedChanged" /> events
        /// </summary>
        protected internal virtual void OnHighlightedChanged()
        {
            if (HighlightedChanged != null)
                HighlightedChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Highlight a part of the graph
        /// </summary>
        public void Hightlight(object startValue, object endValue)
        {
            // Bounds of another type are ignored silently. The boxed bounds are kept for
            // PartHighlightMin and PartHighlightMax.
            if (startValue is X && endValue is X)
            {
                var newStartValue = (X)startValue;
                var newEndValue = (X)endValue;
                partHighlightMin = startValue;
                partHighlightMax = endValue;
                HightlightPart(newStartValue, newEndValue);
            }
        }

        /// <summary>
        /// Highlight a part of the graph
        /// </summary>
        /// <param name="startValue"></param>
        /// <param name="endValue"></param>
        public void HightlightPart(X startValue, X endValue)
        {
            // Only line series support part highlighting. A Line series is switched to
            // ExtendedLine, which recreates the series and rebuilds all points.
            if (seriesType == SeriesTypes.ExtendedLine || seriesType == SeriesTypes.Line)
            {
                lock (LockObject)
                {
                    SeriesType = SeriesTypes.ExtendedLine;

                    // startIndex is the first point whose x is at or above startValue, and
                    // endIndex the last point at or below endValue. Both are found with the X bit
                    // mask applied, and IndexOf then returns the first position holding that
                    // value.
                    int startIndex = this.XValues.IndexOf(
                        this.XValues.FirstOrDefault(
                        delegate(X x) { return CompareXGreaterOrEqual(x, startValue); }));

                    int endIndex = this.XValues.IndexOf(
                        this.XValues.LastOrDefault(
                        delegate(X x) { return CompareXSmallerOrEqual(x, endValue); }));

                    canvas.BringSeriesToFront(series);
                    // End minus start is passed as the second argument. Example: indices 10 and 25
                    // give 15.
                    StartPartHighlight(startIndex, endIndex - startIndex);

                    // Each call starts its own timer. HighTimer_Elapsed stops the timer that fired
                    // once the shared count reaches 20.
                    var newTimer = new System.Timers.Timer();
                    newTimer.Interval = 100;
                    newTimer.Elapsed += this.HighTimer_Elapsed;
                    newTimer.Start();
                }
            }
        }

        private void HighTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (series == null)
                return;

            hightlightCount++;
            float newLineWidth;
            Color newColor;
            HighlightHelper.CalcHighlightStyle(hightlightCount,
                this.Color, lineWidth,
                out newColor, out newLineWidth);
            // The check uses >= rather than == so that a count pushed past 20 by another timer
            // still ends this one.
            if (hightlightCount >= 20)
            {
                var newTimer = sender as System.Timers.Timer;
                if (newTimer != null)
                {
                    newTimer.Stop();
                    hightlightCount = 0;
                    // The highlight line state is removed first, then the line width is reset on
                    // the control's thread.
                    StopPartHighlight();
                    parentControl.Invoke((MethodInvoker)delegate
                                                             {
                                                                 if (series != null)
                                                                     if (seriesType != SeriesTypes.Bar && seriesType != SeriesTypes.Bar_Horizontal)
                                                                         series.LineWidth = this.LineWidth;
                                                             }
                    );
                }
            }
            else
            {
                series.RefreshHighlightStyle(newColor, newLineWidth);
            }
        }

        /// <summary>
        /// Highlight a part of the graph by values between startIndex and endIndex
        /// </summary>
        /// <param name="startIndex"></param>
        /// <param name="stopIndex"></param>
        public void StartPartHighlight(int startIndex, int stopIndex)
        {
            lock (LockObject)
            {
                // With no line states yet, a normal state covering all Count points is added
                // first, so the highlight is inserted into a complete state list.
                if (LstValues.Empty)
                    LstValues.Add(new LinestateIndexPair(0, Linestate.NormalLineNMarkNFill), Count);
                LstValues.InsertLineState(startIndex, stopIndex, Linestate.Highlight | Linestate.ApplyToLine);
                // Only line states change here, so the series refreshes them instead of rebuilding
                // the points.
                RefreshSeriesLineStates();
                canvas.Invalidate();
            }
        }

        /// <summary>
        /// Stops highlighting of the graph
        /// </summary>
        public void StopPartHighlight()
        {
            lock (LockObject)
            {
                partHighlightMin = null;
                partHighlightMax = null;
                // This removes exactly the Highlight | ApplyToLine state that StartPartHighlight
                // inserted.
                LstValues.RemoveLineState(Linestate.Highlight | Linestate.ApplyToLine);
                RefreshSeriesLineStates();
                canvas.Invalidate();
            }
        }

        public bool Modifying
        {
            get
            {
                return this._modifying;
            }
            set
            {
                if (this._modifying != value)
                {
                    this._modifying = value;
                    this.OnModifyingChanged();
                }
            }
        }

        /// <summary>
        /// Occurs, if Modifying changed
        /// </summary>
        public event EventHandler ModifyingChanged;

        /// <summary>
        /// Raises the <see cref="ModifyingChanged" /> events
        /// </summary>
        protected internal virtual void OnModifyingChanged()
        {
            if (ModifyingChanged != null)
                ModifyingChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gets or sets wether the graph can be modified on mouse-over
        /// </summary>
        public Interactions Interaction
        {
            get
            {
                return this._interaction;
            }
            set
            {
                if (this._interaction != value)
                {
                    this._interaction = value;
                    this.OnInteractionChanged();
                }
            }
        }

        /// <summary>
        /// Occurs, if Interaction changed
        /// </summary>
        public event EventHandler InteractionChanged;

        /// <summary>
        /// Raises the <see cref="InteractionChanged" /> events
        /// </summary>
        protected internal virtual void OnInteractionChanged()
        {
            if (series != null)
                series.Interaction = this.Interaction;

            if (InteractionChanged != null)
                InteractionChanged(this, EventArgs.Empty);
        }


        #endregion

        #region Events

        /// <summary>
        /// Occures on a mouse-click on this graph.
        /// </summary>
        public event EventHandler MouseClick;

        /// <summary>
        /// Occures if additional data or header informations are required for tooltips of this graph.
        /// </summary>
        public event EventHandler<GetAdditionalInformationArgs> GetAdditionalInformation;

        /// <summary>
        /// Occures, if chartcontrol has have graphs, which has big diffrences between the values.
        /// </summary>
        public event EventHandler<System.EventArgs> OverwriteCanvasBorder;


        /// <summary>
        /// Occures, if target-scopechannel is a chartvalue and graph is bounded to this scopechannel
        /// </summary>
        public event EventHandler<ModifyBoundsEventArgs> FindModifyBounds;

        /// <summary>
        /// Occures, if Interaction is allowed and target-scopechannel is a chartvalue and graph is bounded to this scopechannel
        /// </summary>
        public event EventHandler<ModifyStartIndexEventArgs> FindModifyStartIndex;

        /// <summary>
        /// Occures, if target-scopechannel is a chartvalue and graph is bounded to this scopechannel
        /// </summary>
        public event EventHandler<GetChannelTimeArgs> GetChannelTime;

        #endregion

        #region Methods

        #region EventMethods

        /// <summary>
        /// Updates each scale, if the members of a new DisplayRange changed
        /// </summary>
        private void yAxis_DisplayRangeChanged(object sender, EventArgs e)
        {
            // Without rolling, any change of the Y window rebuilds all points on the next
            // SetValues.
            if (!allowYRolling)
                NeedResetValues = true;
            else
            {
                // check if scale has been changed
                ValueRangeItem newDifference = this.yAxis.DisplayRange.Difference;
                // Rolling keeps the drawn points and moves the whole series instead, but only
                // while the window width stays the same. Example: the window 100..110 moves to
                // 102..112, the width stays 10, changeValue is 2 and the accumulated shift grows
                // by 2 without any rebuild.
                ValueRangeItem oldDifference = this.yDisplayRange.Difference;

                // if the difference has not been changed, only moved.
                if (newDifference == oldDifference)
                {
                    // depending on direction, add difference of change
                    double changeValue = (yAxis.DisplayRange.Min - this.yDisplayRange.Min).ExplicitDouble;

                    // check if the rolling is left out
                    if (Math.Abs(yShiftValue + changeValue) > 5.0 * newDifference.ExplicitDouble)
                    {
                        // Needs reset and cleaning due left out
                        NeedResetValues = true;
                        // Once the accumulated shift plus this step exceeds five window widths
                        // (more than 50 for a width of 10), the points are rebuilt from scratch
                        // and shifting starts again from zero.
                        yShiftValue = 0;
                    }
                    else
                    {
                        // The base is captured only on the first step after a reset: the old
                        // window's Min, or its Max on an inverted axis. TransformPoints measures
                        // rolled points from this base while the shift keeps accumulating.
                        if (yShiftValue == 0)
                            yShiftBase = yAxis.Invert ? this.yDisplayRange.Max.ExplicitDouble : this.yDisplayRange.Min.ExplicitDouble;

                        // only one step change
                        if (yAxis.Invert)
                            yShiftValue -= changeValue;
                        else
                            yShiftValue += changeValue;
                    }
                }
                else
                {
                    // A changed width is a zoom, and a zoom cannot be expressed as a shift of the
                    // series, so all points are rebuilt.
                    NeedResetValues = true;
                }
            }
            // This must come after the comparison above, which reads the previous window from
            // yDisplayRange. Assigning it earlier would make every change look like a zero move.
            YDisplayRange = this.yAxis.DisplayRange;
            Update();
        }

        /// <summary>
        /// Updates each scale, if the members of a new DisplayRange changed.
        /// </summary>
        private void xAxis_DisplayRangeChanged(object sender, EventArgs e)
        {
            // Without X rolling, any change of the X window rebuilds all points on the next
            // SetValues.
            if (!allowXRolling)
                NeedResetValues = true;
            else
            {
                // check if scale has been changed
                ValueRangeItem newDifference = this.xAxis.DisplayRange.Difference;
                // The rules match the Y handler: an equal width means a pure move that is
                // accumulated as a shift, and any other change forces a rebuild.
                ValueRangeItem oldDifference = this.xDisplayRange.Difference;

                // if the difference has not been changed, only moved.
                if (newDifference == oldDifference)
                {
                    // depending on direction, add difference of change
                    double changeValue = (xAxis.DisplayRange.Min - this.xDisplayRange.Min).ExplicitDouble;

                    // check if the rolling is left out
                    if (Math.Abs(xShiftValue + changeValue) > 5.0 * newDifference.ExplicitDouble)
                    {
                        // needs reset and cleaning due left out
                        NeedResetValues = true;
                        // The limit is the same five window widths as on the Y side, and the shift
                        // restarts from zero after the rebuild.
                        xShiftValue = 0;
                    }
                    else
                    {
                        // The X base is the old window's Min, or its Max when the X axis is
                        // inverted. It is taken only when no shift is pending.
                        if (xShiftValue == 0)
                            xShiftBase = xAxis.Invert ? this.xDisplayRange.Max.ExplicitDouble : this.xDisplayRange.Min.ExplicitDouble;

                        // only one step change
                        if (xAxis.Invert)
                            xShiftValue -= changeValue;
                        else
                            xShiftValue += changeValue;
                    }
                }
                else
                {
                    NeedResetValues = true;
                }
            }
            // The window is stored only after the old one has been compared, for the same reason
            // as on the Y side.
            XDisplayRange = this.xAxis.DisplayRange;
            Update();
        }

        private void yAxis_LogarithmicChanged(object sender, EventArgs e)
        {
            // Logarithmic drawing changes every position, so the extremes are scanned again before
            // the update.
            NeedResetValues = true;
            RescaleY();
            Update();
        }

        private void xAxis_LogarithmicChanged(object sender, EventArgs e)
        {
            NeedResetValues = true;
            RescaleX();
            Update();
        }

        private void Canvas_SizeChanged(object sender, EventArgs e)
        {
            // A resize only recalculates bar widths. Points stay in canvas data units bounded by
            // CANVAS_DATA_RANGE.
            UpdateGraphSize();
        }

        #endregion

        #region Scale

        /// <summary>
        /// Sets the Range of the two Axes in typical datatypes
        /// </summary>
        /// <param name="xMin">Left point of the X-Range</param>
        /// <param name="xMax">Right point of the X-Range</param>
        /// <param name="yMin">Bottom point of the Y-Range</param>
        /// <param name="yMax">Top point of the Y-Range</param>
        public void SetScaleBounds(double xMin, double xMax, double yMin, double yMax)
        {
            lock (LockObject)
            {
                // For ChartValue axes the doubles are wrapped with TypeCode.Double. The 'as
                // Range<X>' cast succeeds because X is ChartValue on this path.
                if (typeof(X) == typeof(ChartValue))
                {
                    var cvXMin = new ChartValue(xMin, System.Type.GetTypeCode(xMin.GetType()));
                    var cvXMax = new ChartValue(xMax, System.Type.GetTypeCode(xMin.GetType()));
                    // Going through the property raises the extreme handlers, so XExtreme follows
                    // the new bounds with offset and scale applied.
                    XConnectedExtreme = new Range<ChartValue>(cvXMin, cvXMax) as Range<X>;
                }
                else
                {
                    // Convert.ChangeType throws OverflowException when a bound does not fit X, for
                    // example 300 for byte. The X extremes then stay as they were, but a failure
                    // in the Y part leaves the new X bounds in place.
                    X newXMin = (X)Convert.ChangeType(xMin, typeof(X));
                    X newXMax = (X)Convert.ChangeType(xMax, typeof(X));
                    XConnectedExtreme = new Range<X>(newXMin, newXMax);
                }

                if (typeof(Y) == typeof(ChartValue))
                {
                    var cvYMin = new ChartValue(yMin, Type.GetTypeCode(yMin.GetType()));
                    var cvYMax = new ChartValue(yMax, Type.GetTypeCode(yMin.GetType()));
                    YConnectedExtreme = new Range<ChartValue>(cvYMin, cvYMax) as Range<Y>;
                }
                else
                {
                    Y newYMin = (Y)Convert.ChangeType(yMin, typeof(Y));
                    Y newYMax = (Y)Convert.ChangeType(yMax, typeof(Y));
                    YConnectedExtreme = new Range<Y>(newYMin, newYMax);
                }
            }
        }

        #endregion

        #region Actions

        /// <summary>
        /// Moves the graph to a new canvas or axes.
        /// </summary>
        /// <param name="parent">The ChartControl</param>
        /// <param name="xAxis">The XAxis-Instance</param>
        /// <param name="yAxis">The YAxis-Instance</param>
        /// <param name="canvas">The Canvas</param>
        public void Move(ChartControl parent, Axis xAxis, Axis yAxis, ChartCanvasBase canvas)
        {
            lock (LockObject)
            {
                // The graph detaches from the old axes first, so their events no longer reach it.
                // SetEnviroment then subscribes to the new axes and creates a fresh series.
                if (!disposed) Release();
                SetEnviroment(parent, xAxis, yAxis, canvas);

                // The series created by SetEnviroment starts with defaults, so every visual
                // property is copied here. Keep this list in step with OnSeriesTypeChanged.
                series.Antialias = antialias;
                series.MarkColor = markColor;
                series.Marks = marks;
                series.MarkSize = markSize;
                series.Pen = (Pen)pen.Clone();
                series.Visible = visible;
                series.EndCap = endCap;
                series.StartCap = startCap;
                series.CapColor = capColor;
                series.CapSize = capSize;
                series.FillColor = fillColor;
                series.LineFillMode = fillMode;
                series.SelectedRange = selectedRange;
                series.Interaction = _interaction;

                YDisplayRange = new ValueRange(yAxis.DisplayRange);
                XDisplayRange = new ValueRange(xAxis.DisplayRange);
                // The new series holds no points yet, so a full rebuild is needed.
                NeedResetValues = true;
                SetValuesResetAll();
            }
        }

        /// <summary>
        /// Add an element of each Axes and update the graph
        /// </summary>
        /// <param name="xItem">X point</param>
        /// <param name="yItem">Y point</param>
        /// <param name="lsts">linestates for this point</param>
        public void Add(X xItem, Y yItem, params Linestate[] lsts)
        {
            lock (LockObject)
            {
                // Points the calculators reject are dropped without an update or an exception.
                if (!xCalculator.CheckValidity(xItem)) return;
                if (!yCalculator.CheckValidity(yItem)) return;
                    
                // This runs before the point is appended so that AddExtreme sees Count == 0 for
                // the very first point and seeds both ranges from it. If the order is swapped, the
                // first point is compared against an empty range instead.
                AddExtreme(xItem, yItem);

                if (lsts.Length > 0)
                {
                    // Line states go into both the full collection and the pending one, so a full
                    // rebuild and an incremental add draw the same state.
                    LinestateIndexPair newItem = new LinestateIndexPair(0, lsts);
                    lstValues.Add(newItem, 1);
                    addNewLst.Add(newItem, 1);
                }

                xValues.Add(xItem);
                yValues.Add(yItem);

                // The pending list is useless once it would cover the whole graph, because the
                // series then has nothing to append to. Example: for the very first point Count
                // becomes 1 and 0 + 1 >= 1 holds, so the graph is rebuilt. Once that rebuild has
                // run, a second point gives 0 + 1 >= 2, which is false, so the point is only
                // queued for SetValuesAdd.
                if (needResetValues || addNewYVals.Count + 1 >= xValues.Count)
                {
                    // if is required to reset all values, no partly updates are possible
                    addNewYVals.Clear();
                    // When a rebuild is due, queued points would be drawn a second time, so the
                    // pending lists are dropped.
                    addNewXVals.Clear();
                    addNewLst.Clear();
                    NeedResetValues = true;
                }
                else
                {
                    // otherwise prepare new values for adding to Graph
                    addNewXVals.Add(xItem);
                    addNewYVals.Add(yItem);
                }

                Update();
            }
        }

        /// <summary>
        /// Add an element of each Axes and update the graph
        /// </summary>
        /// <param name="xItem">X point</param>
        /// <param name="yItem">Y point</param>
        /// <param name="lsts">linestates for this point</param>
        public void Add(object xItem, object yItem, params Linestate[] lsts)
        {
            Add((X)xItem, (Y)yItem, lsts);
        }

        /// <summary>
        /// Inserts an element of each Axes and update the graph
        /// </summary>
        /// <param name="xItem">X point</param>
        /// <param name="yItem">Y point</param>
        /// <param name="lsts">linestates for this point</param>
        public void Insert(X xItem, Y yItem, params Linestate[] lsts)
        {
            lock (LockObject)
            {
                if (!xCalculator.CheckValidity(xItem)) return;
                if (!yCalculator.CheckValidity(yItem)) return;

                AddExtreme(xItem, yItem);

                // New points go to the front. Pending inserts are also kept front-first, so
                // SetValuesInsert draws them in list order.
                xValues.Insert(0, xItem);
                yValues.Insert(0, yItem);
                if (lsts.Length > 0)
                {
                    LinestateIndexPair newItem = new LinestateIndexPair(0, lsts);
                    lstValues.Insert(newItem, 1);
                    insertNewLst.Insert(newItem, 1);
                }

                // The same rule as in Add applies: a pending list spanning the whole graph forces
                // a rebuild.
                if (needResetValues || insertNewXVals.Count + 1 >= xValues.Count)
                {
                    insertNewXVals.Clear();
                    insertNewYVals.Clear();
                    insertNewLst.Clear();
                    NeedResetValues = true;
                }
                else
                {
                    insertNewXVals.Insert(0, xItem);
                    insertNewYVals.Insert(0, yItem);
                }

                Update();
            }
        }

        /// <summary>
        /// Inserts an element of each Axes and update the graph
        /// </summary>
        /// <param name="xItem">X point</param>
        /// <param name="yItem">Y point</param>
        /// <param name="lsts">linestates for this point</param>
        public void Insert(object xItem, object yItem, params Linestate[] lsts)
        {
            Insert((X)xItem, (Y)yItem, lsts);
        }

        /// <summary>
        /// Changes an element of the graph
        /// </summary>
        /// <param name="idx">index of point to change</param>
        /// <param name="xItem">X point</param>
        /// <param name="yItem">Y point</param>
        /// <param name="lsts">linestates for this point</param>
        public void Change(int idx, object xItem, object yItem, params Linestate[] lsts)
        {
            Change(idx, (X)xItem, (Y)yItem, lsts);
        }

        /// <summary>
        /// Changes an element of the graph
        /// </summary>
        /// <param name="idx">index of point to change</param>
        /// <param name="xItem">X point</param>
        /// <param name="yItem">Y point</param>
        /// <param name="lsts">linestates for this point</param>
        public void Change(int idx, X xItem, Y yItem, params Linestate[] lsts)
        {
            lock (LockObject)
            {
                if (!xCalculator.CheckValidity(xItem)) return;
                if (!yCalculator.CheckValidity(yItem)) return;
                if (idx >= 0 && idx < xValues.Count)
                {
                    // change lstValues
                    if (lsts.Length > 0)
                        lstValues.Change(new LinestateIndexPair(idx, lsts));

                    // remove old items and add new items
                    RemoveExtreme(xValues[idx], yValues[idx]);
                    xValues[idx] = xItem;
                    yValues[idx] = yItem;
                    // Bounds can only widen here. Narrowing happens in RemoveExtreme above, and
                    // only when grow-only is off.
                    AddExtreme(xItem, yItem);

                    // no partly update possible
                    NeedResetValues = true;
                    Update();
                }
            }
        }

        /// <summary>
        /// Removes last element of the diagram and update the graph
        /// </summary>
        public void RemoveLast()
        {
            lock (LockObject)
            {
                if (xValues.Count > 0)
                {
                    // remove last item and call update of the extreme-values
                    X xItem = xValues[xValues.Count - 1];
                    xValues.RemoveAt(xValues.Count - 1);
                    Y yItem = yValues[yValues.Count - 1];
                    yValues.RemoveAt(yValues.Count - 1);
                    if (addNewXVals.Count > 0)
                    {
                        addNewXVals.Clear();
                        addNewYVals.Clear();
                        addNewLst.Clear();
                        NeedResetValues = true;
                    }
                    // The point is counted so SetValues can drop it from the series end without a
                    // rebuild.
                    removeEndValues++;

                    RemoveExtreme(xItem, yItem);

                    // Line states are trimmed to the new point count.
                    LstValues.TrimEnd(xValues.Count);
                }

                // Gantt series are always rebuilt after RemoveLast instead of trimming the series.
                if(this.seriesType == SeriesTypes.Gantt)
                    NeedResetValues = true;

                Update();
            }
        }

        /// <summary>
        /// Removes first element of the diagram and update the graph
        /// </summary>
        public void RemoveFirst()
        {
            lock (LockObject)
            {
                if (xValues.Count > 0)
                {
                    // remove first item and call update of the extreme-values
                    X xItem = xValues[0];
                    xValues.RemoveAt(0);
                    Y yItem = yValues[0];
                    yValues.RemoveAt(0);
                    if (insertNewXVals.Count > 0)
                    {
                        insertNewXVals.Clear();
                        insertNewYVals.Clear();
                        insertNewLst.Clear();
                        NeedResetValues = true;
                    }

                    // The point is counted so SetValues can drop it from the series front without
                    // a rebuild.
                    removeBeginValues++;
                    RemoveExtreme(xItem, yItem);

                    // The line states for the first position are dropped.
                    LstValues.TrimStart(1);
                }

                Update();
            }
        }

        /// <summary>
        /// Adds a new range of points to the Diagram
        /// </summary>
        public void AddRange(object xRange, object yRange, LinestateIndexPair[] lsts = null)
        {
            // Typed enumerables take the path that carries line states. Other enumerables are cast
            // point by point, and their line states are not forwarded.
            if (xRange is IEnumerable<X> && yRange is IEnumerable<Y>)
                AddRange((IEnumerable<X>)xRange, (IEnumerable<Y>)yRange, lsts);
            else if (xRange is IEnumerable && yRange is IEnumerable)
                AddRange(((IEnumerable)xRange).GetEnumerator(), ((IEnumerable)yRange).GetEnumerator(), null);
            else
                throw new ApplicationException("Invalid type of range!");
        }

        /// <summary>
        /// Adds a new range of points to the Diagram
        /// </summary>
        public void AddRange(IEnumerable<X> xRange, IEnumerable<Y> yRange, LinestateIndexPair[] lsts = null)
        {
            lock (LockObject)
            {
                // A disposed graph has null lists, so the call returns early.
                if (Disposed) return;
                int oldCount = xValues.Count;

                // Adjusting the old and new values to the canvas
                AddExtremeRange(xRange, yRange);

                // xRange and yRange may be enumerated up to three times: for the extremes, for
                // storage and for the pending list. Pass materialised collections, because a lazy
                // query would run on each pass.
                xValues.AddRange(xRange);
                yValues.AddRange(yRange);

                // range counts the X values actually appended, and it sizes the line-state runs.
                int range = (xValues.Count - oldCount);
                if (lsts != null)
                {
                    this.lstValues.AddRange(lsts, range);
                    this.addNewLst.AddRange(lsts, range);
                }

                // Example: 5 points exist and 5 more arrive. 0 + 5 >= 10 is false, so the new
                // points are queued for SetValuesAdd.
                if (needResetValues || addNewXVals.Count + range >= xValues.Count)
                {
                    // if is required to reset all values, no partly updates are possible
                    addNewXVals.Clear(); addNewYVals.Clear(); addNewLst.Clear();
                    NeedResetValues = true;
                }
                else
                {
                    // otherwise prepare new values for adding to Graph
                    addNewXVals.AddRange(xRange);
                    addNewYVals.AddRange(yRange);
                }

                Update();
            }
        }

        /// <summary>
        /// Adds a new range of points to the Diagram
        /// </summary>
        public void AddRange(IEnumerator xValues, IEnumerator yValues, LinestateIndexPair[] lsts = null)
        {
            List<X> xRange = new List<X>();
            List<Y> yRange = new List<Y>();

            // Pairing stops at the shorter sequence, and extra elements are ignored. Each element
            // is unboxed to X or Y, and a different boxed type throws InvalidCastException.
            while (xValues.MoveNext() && yValues.MoveNext())
            {
                xRange.Add((X)xValues.Current);
                yRange.Add((Y)yValues.Current);
            }

            AddRange(xRange, yRange, lsts);
        }

        /// <summary>
        /// Adds a new range of points to the Diagram at the begin of the Graph
        /// </summary>
        public void InsertRange(Object xRange, Object yRange, LinestateIndexPair[] lsts)
        {
            if (xRange is IEnumerable<X> && yRange is IEnumerable<Y>)
                InsertRange((IEnumerable<X>)xRange, (IEnumerable<Y>)yRange, lsts);
            else if (xRange is IEnumerable && yRange is IEnumerable)
                InsertRange(((IEnumerable)xRange).GetEnumerator(), ((IEnumerable)yRange).GetEnumerator(), null);
            else
                throw new ApplicationException("Invalid type of range!");
        }

        /// <summary>
        /// Adds a new range of points to the Diagram at the begin of the Graph
        /// </summary>
        public void InsertRange(IEnumerable<X> xRange, IEnumerable<Y> yRange, LinestateIndexPair[] lsts = null)
        {
            lock (LockObject)
            {
                if (Disposed) return;
                int oldCount = xValues.Count;

                // Adjusting the old and new values to the canvas
                AddExtremeRange(xRange, yRange);

                // The new values are inserted as one block at the front, keeping their own order.
                xValues.InsertRange(0, xRange);
                yValues.InsertRange(0, yRange);

                int range = (xValues.Count - oldCount);
                if (lsts != null)
                {
                    this.lstValues.InsertRange(lsts, range);
                    this.insertNewLst.InsertRange(lsts, range);
                }

                // As in AddRange, a pending list spanning the whole graph forces a rebuild.
                if (needResetValues || insertNewXVals.Count + range >= xValues.Count)
                {
                    // if is required to reset all values, no partly updates are possible
                    insertNewXVals.Clear(); insertNewYVals.Clear(); insertNewLst.Clear();
                    NeedResetValues = true;
                }
                else
                {
                    // otherwise prepare new values for adding to Graph
                    insertNewXVals.InsertRange(0, xRange);
                    insertNewYVals.InsertRange(0, yRange);
                }

                Update();
            }
        }

        /// <summary>
        /// Adds a new range of points to the Diagram at the begin of the Graph
        /// </summary>
        public void InsertRange(IEnumerator xValues, IEnumerator yValues, LinestateIndexPair[] lsts = null)
        {
            List<X> xRange = new List<X>();
            List<Y> yRange = new List<Y>();

            // As in AddRange, pairing stops at the shorter sequence and each element is unboxed to
            // X or Y.
            while (xValues.MoveNext() && yValues.MoveNext())
            {
                xRange.Add((X)xValues.Current);
                yRange.Add((Y)yValues.Current);
            }
            InsertRange(xRange, yRange, lsts);
        }

        /// <summary>
        /// Removes all elements, which are before a range and update the graph
        /// </summary>
        public void RemoveEndRange(int size)
        {
            lock (LockObject)
            {
                if (size <= 0) return;
                // Removing everything is delegated to ClearValues, which also resets the selection
                // and the extremes.
                if (size >= xValues.Count)
                {
                    ClearValues();
                    return;
                }

                // if values would be deleted, if there are any previously added, this add need to update,
                // too and will need to reset the values (for safty)
                if (addNewXVals.Count > 0)
                {
                    // Pending adds sit at the end of the list and may be among the removed points,
                    // so they are dropped and a rebuild is forced.
                    addNewXVals.Clear();
                    addNewYVals.Clear();
                    addNewLst.Clear();
                    NeedResetValues = true;
                }

                // if values would be deleted, if there are any previously inserted, this inserts need to update,
                // too and will need to reset the values (for safty)
                if (insertNewXVals.Count > 0 && xValues.Count <= size)
                {
                    insertNewXVals.Clear();
                    insertNewYVals.Clear();
                    insertNewLst.Clear();
                    NeedResetValues = true;
                }


                xValues.RemoveRange(xValues.Count - size, size);
                YValues.RemoveRange(YValues.Count - size, size);
                // Line states are cut to the remaining count.
                lstValues.TrimEnd(xValues.Count);
                // The count is recorded for SetValues, which removes the same number of points
                // from the series end when no rebuild is pending.
                removeEndValues += size;

                // Extremes are only rescanned for axes whose grow-only flag is off.
                RemoveExtremeRange();
                Update();
            }
        }

        /// <summary>
        /// Removes all elements, which are before a range and update the graph
        /// </summary>
        public void RemoveBeginRange(int size)
        {
            lock (LockObject)
            {
                if (size <= 0) return;
                if (size >= xValues.Count)
                {
                    ClearValues();
                    return;
                }

                // if values would be deleted, if there are any previously inserted, this inserts need to update,
                // too and will need to reset the values (for safty)
                if (insertNewXVals.Count > 0)
                {
                    // Pending inserts sit at the front and may be removed, so they are dropped and
                    // a rebuild is forced.
                    insertNewXVals.Clear();
                    insertNewYVals.Clear();
                    NeedResetValues = true;
                }

                // if values would be deleted, if there are any previously added, this add need to update,
                // too and will need to reset the values (for safty)
                if (addNewXVals.Count > 0 && xValues.Count <= size)
                {
                    addNewXVals.Clear();
                    addNewYVals.Clear();
                    NeedResetValues = true;
                }

                // Remove
                if (size < XValues.Count) 
                    xValues.RemoveRange(0, size);
                if (size < YValues.Count) 
                    YValues.RemoveRange(0, size);
                removeBeginValues += size;

                RemoveExtremeRange();
                // Line states follow the removal: TrimStart drops the first size positions.
                LstValues.TrimStart(size);                    
                Update();
            }
        }

        /// <summary>
        /// Removes all beginning values, which were smaller then the value
        /// and updates the graph
        /// </summary>
        public void RemoveBeginSmallerX(object xValue)
        {
            RemoveBeginSmallerX((X)xValue);
        }

        private void RemoveBeginSmallerX(X xval)
        {
            lock(LockObject)
            {
                // X values are treated as ascending. Nothing happens when the first value is
                // already at or above xval.
                if (xValues.Count == 0 ||
                    CompareXSmallerOrEqual(xval,this.xValues[0]))
                    return;

                int index = 0;

                // Example: with values 1, 3, 5, 7 and xval 4 the index is 2, which removes 1 and
                // 3. xval 8 gives an index of 4, and RemoveBeginRange then clears the graph.
                if (CompareXGreater(xval, this.xValues[this.xValues.Count - 1]))
                {
                    index = xValues.Count;
                }
                else
                {
                    for (int i = 0; i < this.xValues.Count; i++)
                        if (CompareXSmallerOrEqual(xval, this.xValues[i]))
                        {
                            index = i;
                            break;
                        }
                }

                if (index > 0)
                    RemoveBeginRange(index);
            }
        }

        /// <summary>
        /// Removes all beginning values, which were smaller or equal then the value
        /// and updates the graph
        /// </summary>
        public void RemoveBeginSmallerOrEqualX(object xValue)
        {
            RemoveBeginSmallerOrEqualX((X)xValue);
        }

        private void RemoveBeginSmallerOrEqualX(X xval)
        {
            lock(LockObject)
            {
                if (xValues.Count == 0 ||
                    CompareXSmaler(xval, this.xValues[0]))
                    return;

                int index = 0;

                // Example: with values 1, 3, 5, 7 and xval 5 the index is 3, which removes 1, 3
                // and 5.
                if (CompareXGreaterOrEqual(xval, this.xValues[this.xValues.Count - 1]))
                {
                    index = xValues.Count;
                }
                else
                {
                    for (int i = 0; i < this.xValues.Count; i++)
                        if (CompareXSmaler(xval, this.xValues[i]))
                        {
                            index = i;
                            break;
                        }
                }

                if (index > 0)
                    RemoveBeginRange(index);
            }
        }

        /// <summary>
        /// Removes all beginning values, which were smaller then the value
        /// and updates the graph
        /// </summary>
        public void RemoveBeginSmallerY(object yValue)
        {
            RemoveBeginSmallerY((Y)yValue);
        }

        private void RemoveBeginSmallerY(Y yval)
        {
            lock (LockObject)
            {
                // This is the same scan on the Y values, which are treated as ascending.
                if (yValues.Count == 0 ||
                    CompareYSmallerOrEqual(yval,this.yValues[0]))
                    return;

                int index = 0;

                if (CompareYGreater(yval, this.yValues[this.yValues.Count - 1]))
                {
                    index = yValues.Count;
                }
                else
                {
                    for (int i = 0; i < this.yValues.Count; i++)
                        if (CompareYSmallerOrEqual(yval, this.yValues[i]))
                        {
                            index = i;
                            break;
                        }
                }


                if (index > 0)
                    RemoveBeginRange(index);
            }
        }

        /// <summary>
        /// Removes all beginning values, which were smaller or equal then the value
        /// and updates the graph
        /// </summary>
        public void RemoveBeginSmallerOrEqualY(object yValue)
        {
            RemoveBeginSmallerOrEqualY((Y)yValue);
        }

        private void RemoveBeginSmallerOrEqualY(Y yval)
        {
            lock(LockObject)
            {
                // Values equal to yval are removed too. The scan stops at the first value above
                // yval.
                if (yValues.Count == 0 ||
                    CompareYSmaler(yval, this.yValues[0]))
                    return;

                int index = 0;

                if (CompareYGreaterOrEqual(yval, this.yValues[this.yValues.Count - 1]))
                {
                    index = yValues.Count;
                }
                else
                {
                    for (int i = 0; i < this.yValues.Count; i++)
                        if (CompareYSmaler(yval, this.yValues[i]))
                        {
                            index = i;
                            break;
                        }
                }

                if (index > 0)
                    RemoveBeginRange(index);
            }
        }

        /// <summary>
        /// Removes all elements before the linestate that are smaller than the given value and updates the graph
        /// </summary>
        public void RemoveEndGreaterX(object xValue)
        {
            RemoveEndGreaterX((X)xValue);
        }

        private void RemoveEndGreaterX(X xval)
        {
            lock(LockObject)
            {
                if (xValues.Count == 0 ||
                    CompareXGreaterOrEqual(xval, this.xValues[this.xValues.Count - 1]))
                    return;

                int index = 0;

                // Example: with values 1, 3, 5, 7 and xval 4, the scan from the end stops at 3 (i
                // = 1). The index is 4 - 1 - 1 = 2, so 5 and 7 are removed. An xval of 0 removes
                // everything.
                if (CompareXSmaler(xval, this.xValues[0]))
                {
                    index = xValues.Count;
                }
                else
                {
                    for (int i = this.xValues.Count - 1; i >= 0; i--)
                        if (CompareXGreaterOrEqual(xval, this.xValues[i]))
                        {
                            index = xValues.Count - i - 1;
                            break;
                        }
                }

                if (index > 0)
                    RemoveEndRange(index);
            }
        }


        /// <summary>
        /// Removes all elements before the linestate that are smaller than the given value and updates the graph
        /// </summary>
        public void RemoveEndGreaterOrEqualX(object xValue)
        {
            RemoveEndGreaterOrEqualX((X)xValue);
        }

        private void RemoveEndGreaterOrEqualX(X xval)
        {
            lock (LockObject)
            {
                if (xValues.Count == 0 ||
                    CompareXGreater(xval, this.xValues[this.xValues.Count - 1]))
                    return;

                int index = 0;

                // Example: with values 1, 3, 5, 7 and xval 5, the first value below 5 from the end
                // is 3, so 5 and 7 are removed.
                if (CompareXSmallerOrEqual(xval,this.xValues[0]))
                {
                    index = xValues.Count;
                }
                else
                {
                    for (int i = this.xValues.Count - 1; i >= 0; i--)
                        if (CompareXGreater(xval,this.xValues[i]))
                        {
                            index = xValues.Count - i - 1;
                            break;
                        }
                }

                if (index > 0)
                    RemoveEndRange(index);
            }
        }

        /// <summary>
        /// Removes all elements before the linestate that are smaller than the given value and updates the graph
        /// </summary>
        public void RemoveEndGreaterY(object yValue)
        {
            RemoveEndGreaterY((Y)yValue);
        }
        private void RemoveEndGreaterY(Y yval)
        {
            lock(LockObject)
            {
                // This is the same scan from the end on the Y values, which are treated as
                // ascending.
                if (yValues.Count == 0 ||
                    CompareYGreaterOrEqual(yval , this.yValues[this.yValues.Count - 1]))
                    return;

                int index = 0;

                if (CompareYSmaler(yval, this.yValues[0]))
                {
                    index = yValues.Count;
                }
                else
                {
                    for (int i = this.yValues.Count - 1; i >= 0; i--)
                        if (CompareYGreaterOrEqual(yval, this.yValues[i]))
                        {
                            index = yValues.Count - i - 1;
                            break;
                        }
                }

                if (index > 0)
                    RemoveEndRange(index);
            }
        }

        /// <summary>
        /// Removes all elements before the linestate that are smaller than the given value and updates the graph
        /// </summary>
        public void RemoveEndGreaterOrEqualY(object yValue)
        {
            RemoveEndGreaterOrEqualY((Y)yValue);
        }
        private void RemoveEndGreaterOrEqualY(Y yval)
        {
            lock(LockObject)
            {
                // Values equal to yval are removed too, starting from the end.
                if (yValues.Count == 0 ||
                    CompareYGreater (yval, this.yValues[this.yValues.Count - 1]))
                    return;

                int index = 0;

                if (CompareYSmallerOrEqual(yval, this.yValues[0]))
                {
                    index = yValues.Count;
                }
                else
                {
                    for (int i = this.yValues.Count - 1; i >= 0; i--)
                        if (CompareYGreater(yval, this.yValues[i]))
                        {
                            index = this.yValues.Count - i - 1;
                            break;
                        }
                }

                if (index > 0)
                    RemoveEndRange(index);
            }
        }

        // signature for the Background-Worker to read and remove values
        /// <summary>
        /// Returns all elements before the linestate that are smaller than the given value and updates the graph
        /// </summary>
        public object[] GhostRemoveEndGreaterX(Object starttime)
        {
            lock(LockObject)
            {
                if (xValues.Count == 0)
                    return null;

                // The argument is converted to the runtime type of the stored values. Long values
                // skip this step.
                if (XValues[0].GetType() != typeof(long))
                {
                    switch (Type.GetTypeCode(XValues[0].GetType()))
                    {
                        case TypeCode.Empty:
                            break;
                        case TypeCode.Object:
                            break;
                        case TypeCode.DBNull:
                            break;
                        case TypeCode.Boolean:
                            starttime = Convert.ToBoolean(starttime);
                            break;
                        case TypeCode.Char:
                            starttime = Convert.ToChar(starttime);
                            break;
                        case TypeCode.SByte:
                            starttime = Convert.ToSByte(starttime);
                            break;
                        case TypeCode.Byte:
                            starttime = Convert.ToByte(starttime);
                            break;
                        case TypeCode.Int16:
                            starttime = Convert.ToInt16(starttime);
                            break;
                        case TypeCode.UInt16:
                            starttime = Convert.ToUInt16(starttime);
                            break;
                        case TypeCode.Int32:
                            starttime = Convert.ToInt32(starttime);
                            break;
                        case TypeCode.UInt32:
                            starttime = Convert.ToUInt32(starttime);
                            break;
                        case TypeCode.Int64:
                            starttime = Convert.ToInt64(starttime);
                            break;
                        case TypeCode.UInt64:
                            starttime = Convert.ToUInt64(starttime);
                            break;
                        case TypeCode.Single:
                            starttime = Convert.ToSingle(starttime);
                            break;
                        case TypeCode.Double:
                            starttime = Convert.ToDouble(starttime);
                            break;
                        case TypeCode.Decimal:
                            starttime = Convert.ToDecimal(starttime);
                            break;
                        case TypeCode.DateTime:
                            starttime = Convert.ToDateTime(starttime);
                            break;
                        case TypeCode.String:
                            starttime = Convert.ToString(starttime);
                            break;
                        default:
                            break;
                    }

                }
                // The (X) cast unboxes, which only works when the boxed value is exactly X's
                // runtime type. That is why the argument is first converted to the type of the
                // stored values, unless they are long.
                X newTime = (X)starttime;

                if (xValues.Count == 0 ||
                    CompareXGreater(newTime, this.xValues[this.xValues.Count - 1]))
                    return null;

                int index = xValues.Count - 1;
                if (CompareXGreater(xValues[0], newTime))
                {
                    index = 0;
                }
                else
                {
                    for (int i = this.xValues.Count - 1; i >= 0; i--)
                        if (CompareXSmaler(xValues[i], newTime))
                        {
                            index = i + 1;
                            break;
                        }
                }


                var newXValues = xValues.GetRange(index, xValues.Count - index);
                var newYValues = yValues.GetRange(index, yValues.Count - index);
                if (index < xValues.Count - 1)
                {
                    RemoveEndRange(xValues.Count - 1 - index);
                }

                return new object[] { newXValues, newYValues };
            }
        }

        /// <summary>
        /// Removes all end-points from a graph that is equal to the given start-point.
        /// </summary>
        /// <param name="x">X-point</param>
        /// <param name="y">Y-point</param>
        /// <param name="maxIteration">Maximum iteration of the current graph</param>
        public void RemoveEndToPoint(Object x, Object y, int maxIteration)
        {
            lock(LockObject)
            {
                X newX = (X)x;
                Y newY = (Y)y;
                // maxIteration is capped at the point count, which bounds the backward scan.
                if (yValues.Count < maxIteration)
                {
                    maxIteration = yValues.Count;
                }

                int index = -1;
                for (int i = yValues.Count - 1; i > yValues.Count - maxIteration; i--)
                {
                    if (newX.CompareTo(xValues[i]) == 0)
                    {
                        if (newY.CompareTo(yValues[i]) == 0)
                        {
                            index = i;

                            // get only first item on end of graph
                            break;
                        }
                    }
                }

                if (index > 0)
                {
                    // Points are removed from the match to the end, the match included. Example:
                    // with 10 points and a match at 7, 3 points are removed.
                    int remove = yValues.Count - index;

                    RemoveEndRange(remove);
                }
            }
        }


        /// <summary>
        /// Removes all first-points from a graph that is equal to the given stop-point.
        /// </summary>
        /// <param name="x">X-point</param>
        /// <param name="y">Y-point</param>
        /// <param name="maxIteration">Maximum iteration of the current graph</param>
        public void RemoveBeginToPoint(Object x, Object y, int maxIteration)
        {
            lock(LockObject)
            {
                X newX = (X)x;
                Y newY = (Y)y;
                if (yValues.Count < maxIteration)
                {
                    // maxIteration is capped at the point count, which bounds the forward scan.
                    maxIteration = yValues.Count;
                }

                int index = -1;
                for (int i = 0; i < maxIteration; i++)
                {
                    if (newX.CompareTo(xValues[i]) == 0)
                    {
                        if (newY.CompareTo(yValues[i]) == 0)
                        {
                            // index is a count. Example: a match at position 2 removes 3 points,
                            // the match included.
                            index = i + 1;

                            // get only first item on begin of graph
                            break;
                        }
                    }
                }

                if (index > 0)
                {
                    RemoveBeginRange(index);
                }

            }
        }

        /// <summary>
        /// Sets the new values of the Canvas.
        /// Also all points, which are added or removed will be adding or removing using DirectX.
        /// </summary>
        public void SetValues(bool noInvalidate = false)
        {
            lock (LockObject)
            {
                // Nothing is drawn for unconnected or hidden graphs. Pending lists and counters
                // are kept until the next pass that draws.
                if (series == null) return;
                if (!Visible) return;

                if (!needResetValues)
                {
                    // Removals go first and their counters are cleared, so each removal reaches
                    // the series exactly once.
                    if (removeEndValues > 0 || removeBeginValues > 0)
                    {
                        series.RemoveValues(removeBeginValues, removeEndValues);
                        removeEndValues = 0;
                        removeBeginValues = 0;
                    }

                    if (addNewYVals.Count > 0)
                    {
                        SetValuesAdd();
                    }

                    if (insertNewXVals.Count > 0)
                    {
                        SetValuesInsert();
                    }
                }
                else
                {
                    SetValuesResetAll(noInvalidate);
                    // SetValuesResetAll has consumed all pending lists and counters, so the next
                    // pass can be incremental again.
                    NeedResetValues = false;
                }
            }
        }

        /// <summary>
        /// Clears all values and Updates the graph
        /// </summary>
        public void ClearValues()
        {
            lock (LockObject)
            {
                if (!Disposed)
                {
                    XValues.Clear();
                    yValues.Clear();
                    LstValues.Clear();
                    addNewXVals.Clear(); addNewYVals.Clear();
                    insertNewXVals.Clear(); insertNewYVals.Clear();
                    SelectedRange = new Range<int>(-1, -1);
                    // With RescaleOnClear, RescaleX and RescaleY on empty lists leave a
                    // Default..Default range. Otherwise the extremes become empty and the next
                    // point seeds them.
                    if (RescaleOnClear)
                    {
                        RescaleX();
                        RescaleY();
                    }
                    else
                    {
                        XExtreme = new ValueRange();
                        xConnectedExtreme = new Range<X>();
                        YExtreme = new ValueRange();
                        yConnectedExtreme = new Range<Y>();
                    }
                }
                // The flag is set even for a disposed graph, so the control is still asked to
                // redraw.
                NeedResetValues = true;
                Update();
            }
        }

        public override void ResetRolling()
        {
            lock(LockObject)
            {
                NeedResetValues = true;
                // Dropping the shift state makes the next SetValues draw against the plain display
                // range.
                xShiftBase = 0;
                xShiftValue = 0;
                yShiftBase = 0;
                yShiftValue = 0;
                Update();
            }
        }

        /// <summary>
        /// Removes the canvas
        /// </summary>
        public void RemoveFromCanvas()
        {
            lock (this.LockObject)
            {
                canvas.RemoveSeries(series);
            }
        }

        /// <summary>
        /// detect the mouse-position of the current point (over abscissa) and get the y-value of this point
        /// </summary>
        /// <param name="point"></param>
        /// <param name="snapIn"></param>
        /// <returns></returns>
        public int HitPoint(ref Point point, bool snapIn = false)
        {
            lock(LockObject)
            {
                // Hidden or unconnected graphs never report a hit.
                if (series != null && visible)
                {
                    return (series.HitPoint(ref point, snapIn));
                }
                return -1;
            }
        }

        public bool Intersect(System.Drawing.Rectangle intersectRectangle)
        {
            lock (LockObject)
            {
                if (series != null && visible)
                {
                    return (series.Intersect(intersectRectangle));
                }
                return false;
            }  
        }

        /// <summary>
        /// Bring series to front of forground
        /// </summary>
        public void BringToFront()
        {
            if (this.canvas != null) this.canvas.BringSeriesToFront(this.series);
        }

        /// <summary>
        /// Send series to back of background
        /// </summary>
        public void SendToBack()
        {
            if (this.canvas != null) this.canvas.SendSeriesToBack(this.series);
        }

        /// <summary>
        /// Select graph by given x-values
        /// </summary>
        /// <param name="startIdx"></param>
        /// <param name="endIdx"></param>
        public void SelectRange(int startIdx, int endIdx)
        {
            lock (LockObject)
            {
                if (xValues == null)
                {
                    this.selectedRange = new Range<int>(-1, -1);
                    if (this.canvas.SelectedGraph == this)
                        this.canvas.SelectedGraph = null;
                    NeedResetValues = true;
                    Update();
                    return;            
                }
                if (startIdx > endIdx)
                {
                    int swap = endIdx;
                    endIdx = startIdx;
                    startIdx = swap;
                }

                if (startIdx >= this.xValues.Count)
                {
                    return;
                }

                if (!this.selectable)
                {
                    return;
                }

                if (endIdx > xValues.Count)//check valid range
                    endIdx = xValues.Count - 1;

                NeedResetValues = true;
                Update();

                SelectedRange = new Range<int>(startIdx, endIdx);
            }

        }

        /// <summary>
        /// Select a point by the current mouse-position
        /// </summary>
        /// <param name="point">Current mouse-position</param>
        /// <returns>Nearest point under/near the current mouse-position</returns>
        public int NearestXIndex(Point point)
        {
            int idx = -1;
            lock (this)
            {
                if(XAxis != null && XValues != null)
                {
                    // The pixel is mapped linearly to an axis value. Example: a label range of
                    // 0..1000 on a 500-pixel canvas maps point.X 250 to 500.
                    double value = XAxis.LabelRange.Difference.ExplicitDouble / canvas.Width * point.X + XAxis.LabelRange.Min.ExplicitDouble;
                    double xdistance = double.MaxValue;
                    for (int i = 0; i < xValues.Count; i++)
                    {
                        double newDistance = Math.Abs(xValues[i].ToDouble(null) - value);
                        if (newDistance < xdistance)
                        {
                            idx = i;
                            xdistance = newDistance;
                        }
                    }
                }
            }
            return idx;             
        }

        public void RaiseFindModifyBounds(ModifyBoundsEventArgs args)
        {
            if (FindModifyBounds != null) FindModifyBounds(this, args);
        }

        public void RaiseFindModifyStartIndex(ModifyStartIndexEventArgs args)
        {
            if (FindModifyStartIndex != null) this.FindModifyStartIndex(this, args);
        }

        public void RaiseMouseClick()
        {
            if (this.MouseClick != null)
                MouseClick(this, EventArgs.Empty);
        }

        public long GetTimeFromChannel(int idx)
        {
            // A GetChannelTime handler takes precedence over the stored X values. An index past
            // the end yields 0.
            if (GetChannelTime != null)
            {
                var gctArgs = new GetChannelTimeArgs(idx);
                GetChannelTime(this, gctArgs);
                return gctArgs.ChannelTime;
            }

            if (XValues.Count > idx)
                return Convert.ToInt64(XValues[idx]);
            return 0;
        }

        /// <summary>
        /// Convert the point of the current graph into a stringified tooltip
        /// </summary>
        /// <param name="idx">point of the x-values of the current graph</param>
        /// <returns></returns>
        public string PositionToValueString(int idx)
        {
            // Indices past the end give an empty string rather than an exception.
            if (xValues.Count <= idx || yValues.Count <= idx) 
                return string.Empty;

            GetAdditionalInformationArgs arg = new GetAdditionalInformationArgs(idx);

            // Handlers can add a header, replace a row's text, hide a row or append further text.
            if(GetAdditionalInformation != null) GetAdditionalInformation(this,arg);

            StringBuilder sbuilder = new StringBuilder();
            if (!string.IsNullOrWhiteSpace(arg.Header))
                sbuilder.AppendLine(arg.Header);

            if(arg.XInfo.Allow)
            {
                sbuilder.Append("x: ");
                // Without an axis, the row is formatted as NumericShort.
                string xrow = GetToolTipRow(arg.XInfo, arg.PosIdx, (xAxis == null ? LabelFormatType.NumericShort : xAxis.LabelFormatType), ScaledXValue, LongXValue);
                sbuilder.AppendLine(xrow);
            }

            if(arg.YInfo.Allow)
            {
                sbuilder.Append("y: ");
                string yrow = GetToolTipRow(arg.YInfo, arg.PosIdx, (yAxis == null ? LabelFormatType.NumericShort : yAxis.LabelFormatType), ScaledYValue, LongYValue);
                sbuilder.AppendLine(yrow);
            }

            if(!string.IsNullOrWhiteSpace(arg.AdditionalInfoString))
                sbuilder.AppendLine(arg.AdditionalInfoString);

            return sbuilder.ToString();
        }

        public float ScaledXValue(int idx)
        {
            // Factor 1 leaves out the canvas mapping used in TransformPoints, while offset, scale
            // factor and bit mask are passed just as in drawing.
            return xCalculator.TransformValue(xValues[idx], 1, -xOffset, xScaleFactor, xBitMask);
        }

        long LongXValue(int idx)
        {
            // The raw value is used for date and time-span rows, without offset, scale or mask.
            return xValues[idx].ToInt64(null);
        }

        public float ScaledYValue(int idx)
        {
            return yCalculator.TransformValue(yValues[idx], 1, -yOffset, yScaleFactor, yBitMask);
        }

        long LongYValue(int idx)
        {
            return yValues[idx].ToInt64(null);
        }



        private static string GetToolTipRow(AdditionalDimensionInfo info, int PosIdx, LabelFormatType format, Func<int, float> GetScaledValue, Func<int, long> GetLongValue)
        {
            string value = _GetToolTipRow(info, PosIdx, format, GetScaledValue, GetLongValue);
            if (!string.IsNullOrWhiteSpace(info.AdditionalInfo))
                return value + " " + info.AdditionalInfo;
            else
                return value;
        }


        private static string _GetToolTipRow(AdditionalDimensionInfo info, int PosIdx, LabelFormatType format, Func<int, float> GetScaledValue, Func<int, long> GetLongValue)
        {
            // Precedence: text supplied by a handler first, then date formats, then time span, and
            // finally the scaled number.
            if (!string.IsNullOrWhiteSpace(info.Value))
                return info.Value;
            else if (format == LabelFormatType.DateTime || format == LabelFormatType.DateTimeCustomFormat)
                return TimeNDateConversions.DateToHMSFmy_Date(GetLongValue(PosIdx));
            else if (format == LabelFormatType.TimeSpan)
            {
                var raw = GetLongValue(PosIdx);
                // Raw values above this limit are formatted as a date. Smaller ones become a
                // TimeSpan of that many ticks.
                if (raw > 31536000000000000L)
                    return TimeNDateConversions.DateToHMSFmy_Date(raw);
                else
                    return TimeNDateConversions.TimeToDHMSFmy(new TimeSpan(raw));
            }
            else
            {
                // Rounding is away from zero. Example: 2.5 with 0 digits gives 3, and -2.5 gives
                // -3.
                if (info.Round)
                    return Math.Round(GetScaledValue(PosIdx), info.RoundDigits, MidpointRounding.AwayFromZero).ToString();
                else
                    return GetScaledValue(PosIdx).ToString();
            }
        }

        public string GetSymbolName(int idx)
        {
            // This runs the same GetAdditionalInformation handlers as the tooltip and returns only
            // the header.
            var args = new GetAdditionalInformationArgs(idx);
            if (GetAdditionalInformation != null)
                GetAdditionalInformation(this, args);

            return args.Header;
        }

        /// <summary>
        /// convert a linestate to a list of indexes
        /// </summary>
        /// <param name="lst">linestate</param>
        /// <returns>converted indexes</returns>
        private LinestateIndexPair[] LinestateArrayToLsipList(Linestate[] lst)
        {
            // Null or empty input gives null, not an empty array.
            if (lst == null || lst.Length == 0)
                return null;

            List<LinestateIndexPair> newLst = new List<LinestateIndexPair>();
            Linestate laststate = lst[0];
            newLst.Add(new LinestateIndexPair(0, laststate));
            for (int i = 1; i < lst.Length; i++)
            {
                // Run-length encoding: [A, A, B, B, A] becomes (0, A), (2, B), (4, A).
                if (lst[i] != laststate)
                {
                    newLst.Add(new LinestateIndexPair(i, lst[i]));
                    laststate = lst[i];
                }
            }
            return newLst.ToArray();
        }

        /// <summary>
        /// Checks if any point of a graph is bigger or smaller than the maximum of the canvas-border and informs the hostcontrol if it is true
        /// </summary>
        private void CheckMinAndMaxInCanvas()
        {
            // Only extremes outside the Y window are checked. The canvas decides whether that span
            // is still drawable; if not, OverwriteCanvasBorder lets the host react.
            if (YExtreme.Max > YDisplayRange.Max || YExtreme.Min < YDisplayRange.Min)
            {
                if (!canvas.CanDrawMinAndMax(YDisplayRange.Difference.ExplicitDouble, YExtreme.Difference.ExplicitDouble))
                {
                    ChartingBaseModule.ChartingBaseTrace.TraceError("Values are bigger then the maximum canvas border.");
                    if (OverwriteCanvasBorder != null)
                        OverwriteCanvasBorder(this, EventArgs.Empty);
                }
            }
        }
        #endregion

        #region Calculation

        #region Compare

        /// <summary>
        /// Return X1X2 as "smaller" relationship,
        /// considering XBitMask
        /// </summary>
        /// <param name="x1"></param>
        /// <param name="x2"></param>
        /// <returns></returns>
        private bool CompareXSmaler(X x1, X x2)
        {
            // Both operands are masked so the ordering follows the bits that are drawn. With the
            // mask at ulong.MaxValue, a plain CompareTo is used.
            if (xBitMask != ulong.MaxValue)
            {
                x1 = xCalculator.MaskValue(x1, xBitMask);
                x2 = xCalculator.MaskValue(x2, xBitMask);
            }
            return (x1.CompareTo(x2) < 0);
        }

        /// <summary>
        /// Return X1 smaller or equals X2,
        /// considering XBitMask
        /// </summary>
        /// <param name="x1"></param>
        /// <param name="x2"></param>
        /// <returns></returns>
        private bool CompareXSmallerOrEqual(X x1, X x2)
        {
            if (xBitMask != ulong.MaxValue)
            {
                x1 = xCalculator.MaskValue(x1, xBitMask);
                x2 = xCalculator.MaskValue(x2, xBitMask);
            }
            return (x1.CompareTo(x2) <= 0);
        }

        /// <summary>
        /// Return X1 greater then X2,
        /// considering XBitMask
        /// </summary>
        /// <param name="x1"></param>
        /// <param name="x2"></param>
        /// <returns></returns>
        private bool CompareXGreater(X x1, X x2)
        {
            if (xBitMask != ulong.MaxValue)
            {
                x1 = xCalculator.MaskValue(x1, xBitMask);
                x2 = xCalculator.MaskValue(x2, xBitMask);
            }
            return (x1.CompareTo(x2) > 0);
        }

        /// <summary>
        /// Return X1 greater or equals X2,
        /// considering XBitMask
        /// </summary>
        /// <param name="x1"></param>
        /// <param name="x2"></param>
        /// <returns></returns>
        private bool CompareXGreaterOrEqual(X x1, X x2)
        {
            if (xBitMask != ulong.MaxValue)
            {
                x1 = xCalculator.MaskValue(x1, xBitMask);
                x2 = xCalculator.MaskValue(x2, xBitMask);
            }
            return (x1.CompareTo(x2) >= 0);
        }

        /// <summary>
        /// Return Y1 smaller then Y2,
        /// considering YBitMask
        /// </summary>
        /// <param name="y1"></param>
        /// <param name="y2"></param>
        /// <returns></returns>
        private bool CompareYSmaler(Y y1, Y y2)
        {
            // The same masking rule applies to Y comparisons.
            if (yBitMask != ulong.MaxValue)
            {
                y1 = yCalculator.MaskValue(y1, yBitMask);
                y2 = yCalculator.MaskValue(y2, yBitMask);
            }
            return (y1.CompareTo(y2) < 0);
        }

        /// <summary>
        /// Return Y1 smaller or equals Y2,
        /// considering YBitMask
        /// </summary>
        /// <param name="y1"></param>
        /// <param name="y2"></param>
        /// <returns></returns>
        private bool CompareYSmallerOrEqual(Y y1, Y y2)
        {
            if (yBitMask != ulong.MaxValue)
            {
                y1 = yCalculator.MaskValue(y1, yBitMask);
                y2 = yCalculator.MaskValue(y2, yBitMask);
            }
            return (y1.CompareTo(y2) <= 0);
        }

        /// <summary>
        /// Return Y1 greater then Y2,
        /// considering YBitMask
        /// </summary>
        /// <param name="y1"></param>
        /// <param name="y2"></param>
        /// <returns></returns>
        private bool CompareYGreater(Y y1, Y y2)
        {
            if (yBitMask != ulong.MaxValue)
            {
                y1 = yCalculator.MaskValue(y1, yBitMask);
                y2 = yCalculator.MaskValue(y2, yBitMask);
            }
            return (y1.CompareTo(y2) > 0);
        }

        /// <summary>
        /// Return Y1 greater or equals Y2,
        /// considering YBitMask
        /// </summary>
        /// <param name="y1"></param>
        /// <param name="y2"></param>
        /// <returns></returns>
        private bool CompareYGreaterOrEqual(Y y1, Y y2)
        {
            if (yBitMask != ulong.MaxValue)
            {
                y1 = yCalculator.MaskValue(y1, yBitMask);
                y2 = yCalculator.MaskValue(y2, yBitMask);
            }
            return (y1.CompareTo(y2) >= 0);
        }


        #endregion

        #region Extreme

        /// <summary>
        /// Check, if new values causing a new bound of the diagram, and if it is, the new bound will be set to the diagram
        /// </summary>
        /// <param name="xItem">ba domain-value</param>
        /// <param name="yItem">bit-value</param>
        private void AddExtreme(X xItem, Y yItem)
        {
            // Manual scaling leaves the extremes to SetScaleBounds.
            if (scalemanual)
            {
                return;
            }

            // if x-axis has no values yet, set item as start and end of diagram, otherwise calculate the boundsS
            if (xValues.Count == 0)
            {
                // The first point is masked before it seeds the range, so the bounds hold masked
                // values, just like the later comparisons.
                if (xBitMask != ulong.MaxValue)
                {
                    xItem = xCalculator.MaskValue(xItem, xBitMask);
                }
                XConnectedExtreme = new Range<X>(xItem, xItem);
            }
            else if (CompareXSmaler(xItem, xConnectedExtreme.Min))
            {
                // Later points are stored as given when they widen the range. The compare helpers
                // mask both sides anyway.
                XConnectedExtreme = new Range<X>(xItem, xConnectedExtreme.Max);
            }
            else if (CompareXGreater(xItem, xConnectedExtreme.Max))
            {
                XConnectedExtreme = new Range<X>(xConnectedExtreme.Min, xItem);
            }

            // if y-axis has no values yet, set item as start and end of diagram, otherwise calculate the boundsS
            if (yValues.Count == 0)
            {
                if (yBitMask != ulong.MaxValue)
                {
                    yItem = yCalculator.MaskValue(yItem, yBitMask);
                }
                YConnectedExtreme = new Range<Y>(yItem, yItem);
            }
            else if (CompareYSmaler(yItem, yConnectedExtreme.Min))
            {
                YConnectedExtreme = new Range<Y>(yItem, yConnectedExtreme.Max);
            }
            else if (CompareYGreater(yItem, yConnectedExtreme.Max))
            {
                YConnectedExtreme = new Range<Y>(yConnectedExtreme.Min, yItem);
            }
        }
         
        /// <summary>
        /// Check, if new values causing a new bound of the diagram, and if it is, the new bound will be set to the diagram
        /// </summary>
        /// <param name="xRange">x-ba-Datatype-List</param>
        /// <param name="yRange">y-bit-Datatype-List</param>
        private void AddExtremeRange(IEnumerable<X> xRange, IEnumerable<Y> yRange)
        {
            // x
            AddExtremeRangeX(xRange);

            // y
            AddExtremeRangeY(yRange);
        }

        /// <summary>
        /// Check, if new y-values causing a new bound of the diagram, and if it is, the new bound will be set to the diagram
        /// </summary>
        /// <param name="yRange">y-bit-Datatype-List</param>
        private void AddExtremeRangeY(IEnumerable<Y> yRange)
        {
            if (scalemanual)
            {
                return;
            }

            // initial value of comparison
            Y min = yConnectedExtreme.Min;
            Y max = yConnectedExtreme.Max;
            bool first = true;

            // iterate all group values
            foreach (Y yItem in yRange)
            {
                // remove unchanged bit value
                if (yCalculator.CheckValidity(yItem))
                {
                    Y adaptedYItem = yItem;
                    if (yBitMask != ulong.MaxValue)
                    {
                        adaptedYItem = yCalculator.MaskValue(adaptedYItem, yBitMask);
                    }

                    // Only on an empty range does the first valid item seed min and max. Otherwise
                    // the existing bounds are the starting point.
                    if (first && yConnectedExtreme.Empty)
                    {
                        min = adaptedYItem;
                        max = adaptedYItem;
                    }

                    first = false;
                    // compare and set new bounds
                    if (CompareYSmaler(adaptedYItem, min))
                    {
                        min = adaptedYItem;

                    }
                    else if (CompareYGreater(adaptedYItem, max))
                    {
                        max = adaptedYItem;
                        
                    }
                }
            }

            // When no item is valid, the extremes stay untouched and no event is raised.
            if (!first)
            {
                YConnectedExtreme = new Range<Y>(min, max);
            }
        }

        /// <summary>
        /// Check, if new x-values causing a new bound of the diagram, and if it is, the new bound will be set to the diagram
        /// </summary>
        /// <param name="xRange">x-ba-Datatype-List</param>
        private void AddExtremeRangeX(IEnumerable<X> xRange)
        {
            if (scalemanual)
            {
                return;
            }

            // initial value of comparison
            X min = xConnectedExtreme.Min;
            X max = xConnectedExtreme.Max;
            bool first = true;

            // iterate all group values
            foreach (X xItem in xRange)
            {
                X adaptedXItem = xItem;

                // The same rules as in AddExtremeRangeY apply: invalid items are skipped, and the
                // first valid item seeds an empty range.
                if (xCalculator.CheckValidity(xItem))
                {
                    if (xBitMask != ulong.MaxValue)
                    {
                        adaptedXItem = xCalculator.MaskValue(adaptedXItem, xBitMask);
                    }

                    if (first && xConnectedExtreme.Empty)
                    {
                        min = adaptedXItem;
                        max = adaptedXItem;
                    }

                    first = false;
                    // compare and set new bounds
                    if (CompareXSmaler(adaptedXItem, min))
                    {
                        min = adaptedXItem;
                    }
                    else if (CompareXGreater(adaptedXItem, max))
                    {
                        max = adaptedXItem;
                    }
                }
            }

            if (!first)
            {
                XConnectedExtreme = new Range<X>(min, max);
            }
        }

        /// <summary>
        /// If the growonly-values are false, check if the values cause a new bound of the diagram, and if it is, the new bound will be calculated and set to the diagram
        /// </summary>
        /// <param name="xItem">ba domain-value</param>
        /// <param name="yItem">bit-value</param>
        private void RemoveExtreme(X xItem, Y yItem) //xItem and yItem want to delete
        {
            // With grow-only the range never narrows. Otherwise only a removed value at or beyond
            // a current bound can move it, so interior values skip the full rescan.
            if (!xGrowOnly)
            {
                if (xBitMask != ulong.MaxValue)
                {
                    xItem = xCalculator.MaskValue(xItem, xBitMask);
                }

                // check if x-values would make the actual min or max of the diagram, if then
                // then rescale required
                if (xItem.CompareTo(XConnectedExtreme.Min) <= 0 || xItem.CompareTo(XConnectedExtreme.Max) >= 0)
                {
                    // rescale x-values
                    RescaleX();
                }
            }
            if (!yGrowOnly)
            {
                if (yBitMask != ulong.MaxValue)
                {
                    yItem = yCalculator.MaskValue(yItem, yBitMask);
                }

                // check if y-values would make the actual min or max of the diagram, if then
                // then rescale required
                if (yItem.CompareTo(yConnectedExtreme.Min) <= 0 || yItem.CompareTo(yConnectedExtreme.Max) >= 0)
                {
                    // rescale y-values
                    RescaleY();
                }
            }
        }

        // rescale if it is required (if rescale is set) and update graph
        /// <summary>
        /// If the growonly-values are false, the bounds of the diagram will be recalculated and set to the diagram
        /// </summary>
        private void RemoveExtremeRange()
        {
            // The removed values are unknown here, so every axis that may shrink is rescanned.
            if (!xGrowOnly)
            {
                // rescale x
                RescaleX();
            }
            if (!yGrowOnly)
            {
                // rescale y
                RescaleY();
            }
        }

        // rescale if it is required (if rescale is set) only on the x-axis
        /// <summary>
        /// If the growonly-values are false, the x-bounds of the diagram will be recalculated and set to the diagram
        /// </summary>
        private void RemoveExtremeXRange()
        {
            if (xGrowOnly)
            {
                return;
            }
            // rescale x
            RescaleX();
        }

        // rescale if it is required (if rescale is set) only on the y-axis
        /// <summary>
        /// If the growonly-values are false, the y-bounds of the diagram will be recalculated and set to the diagram
        /// </summary>
        private void RemoveExtremeYRange()
        {
            if (yGrowOnly)
            {
                return;
            }
            // rescale y
            RescaleY();
        }

        /// <summary>
        /// Abstract Scale on both Axis
        /// </summary>
        public void Rescale()
        {
            RescaleX();
            RescaleY();
        }

        /// <summary>
        /// Recalculates the extreme Values on the X-Axis
        /// </summary>
        private void RescaleX()
        {
            // Check for, scalemanual and biggest factor. All values can bet set with this values.
            if (scalemanual)
            {
                return;
            }
            // xConnectedExtreme is assigned directly, and OnConnectedXExtremeChanged then updates
            // XExtreme, as RescaleY does with OnYConnectedExtremeChanged at the end.
            lock (LockObject)
            {
                // An empty list yields a Default..Default range, not an empty one.
                if (xValues.Count == 0)
                {
                    xConnectedExtreme = new Range<X>(xCalculator.Default, xCalculator.Default);
                    OnConnectedXExtremeChanged();
                    return;
                }

                // initial values (to avoid warnings)
                X min = xValues[0];
                X max = xValues[0];
                if (xBitMask != ulong.MaxValue)
                {
                    min = xCalculator.MaskValue(min, xBitMask);
                    max = xCalculator.MaskValue(max, xBitMask);
                }


                // iterate all values
                foreach (X xItem in xValues)
                {

                    if (xCalculator.CheckValidity(xItem))
                    {
                        // remove unchanged bits
                        if (xBitMask != ulong.MaxValue)
                        {
                            min = xCalculator.MaskValue(min, xBitMask);
                            max = xCalculator.MaskValue(max, xBitMask);
                        }

                        // compare and set new bounds
                        if (CompareXSmaler(xItem, min))
                        {
                            min = xItem;
                        }
                        else if (CompareXGreater(xItem, max))
                        {
                            max = xItem;
                        }
                    }
                }

                // set tnew bounds
                xConnectedExtreme = new Range<X>(min, max);
            }
            OnConnectedXExtremeChanged();
        }

        /// <summary>
        /// Recalculates the extreme Values on the Y-Axis
        /// </summary>
        private void RescaleY()
        {
            // Check for , scalemanual and biggest Factor. All values can bet set with this values.
            if (scalemanual)
            {
                return;
            }
            lock (LockObject)
            {
                if (yValues.Count == 0)
                {
                    yConnectedExtreme = new Range<Y>(yCalculator.Default, yCalculator.Default);
                    OnYConnectedExtremeChanged();
                    return;
                }

                // initial values (to avoid warnings)
                Y min = yValues[0];
                Y max = yValues[0];

                if (yBitMask != ulong.MaxValue)
                {
                    min = yCalculator.MaskValue(min, yBitMask);
                    max = yCalculator.MaskValue(max, yBitMask);
                }

                // iterate all values
                foreach (Y yItem in yValues)
                {

                    if (yCalculator.CheckValidity(yItem))
                    {
                        // remove unchanged bits
                        if (yBitMask != ulong.MaxValue)
                        {
                            min = yCalculator.MaskValue(min, yBitMask);
                            max = yCalculator.MaskValue(max, yBitMask);
                        }

                        // compare and set new bounds
                        if (CompareYSmaler(yItem, min))
                        {
                            min = yItem;

                        }
                        else if (CompareYGreater(yItem, max))
                        {
                            max = yItem;
                        }
                    }
                }

                // set tnew bounds
                yConnectedExtreme = new Range<Y>(min, max);
            }
            // XExtreme-style mapping for Y: YExtreme is recomputed from the new bounds, and the Y
            // extreme events are raised.
            OnYConnectedExtremeChanged();
        }
        #endregion
        #endregion

        #region Redraw

        /// <summary>
        /// Force a reset of All Values to scale.
        /// </summary>
        public void ForceReset()
        {
            lock(LockObject)
            {
                SetValuesResetAll();
            }
        }

        /// <summary>
        /// Force a reset of all values and creates all points as new
        /// </summary>
        private void SetValuesResetAll(bool noInvalidate = false)
        {
            // The series and all shift state are cleared, then every stored point is transformed
            // afresh against the display range.
            series.ClearValues(noInvalidate);
            series.YShift = 0;
            series.XShift = 0;
            xShiftValue = 0;
            yShiftValue = 0;

            // Calculate the scalefactor of the Diagram-Canvas
            ValueRangeItem xDifference = new ValueRangeItem(0.5);
            // The window comes from the display range, or else from the graph's extreme. With
            // neither, the defaults (0.5 wide, starting at 0) give a factor of 20000.
            ValueRangeItem xDisplayMinX = new ValueRangeItem(0);
            if (!xDisplayRange.Empty)
            {
                xDifference = xDisplayRange.Difference;
                xDisplayMinX = xDisplayRange.Min;
            }
            else if (!xExtreme.Empty)
            {
                xDifference = xExtreme.Difference;
                xDisplayMinX = xExtreme.Min;
            }
            // A zero-width window is widened to 1, which gives a factor of 10000.
            if (xDifference.ExplicitDouble == 0.0D)//Division by zero protection
            {
                xDifference = new ValueRangeItem(1);
            }
            // The window width is mapped onto CANVAS_DATA_RANGE. Example: a window of 0..200 gives
            // 10000 / 200 = 50 canvas units per value, so the whole window spans exactly 10000
            // units.
            double xRangeFactor = CANVAS_DATA_RANGE / xDifference.ExplicitDouble;

            ValueRangeItem yDifference = new ValueRangeItem(0.5);
            ValueRangeItem yDisplayMinY = new ValueRangeItem(0);
            if (!yDisplayRange.Empty)
            {
                yDifference = yDisplayRange.Difference;
                yDisplayMinY = yDisplayRange.Min;
            }
            else if (!yExtreme.Empty)
            {
                yDifference = yExtreme.Difference;
                yDisplayMinY = yExtreme.Min;
            }

            if (yDifference.ExplicitDouble == 0.0D)//Division by zero protection
            {
                yDifference = new ValueRangeItem(1);
            }
            double yRangeFactor = CANVAS_DATA_RANGE / yDifference.ExplicitDouble;

            // The zero line sits at -min × factor. Example: a window of 50..250 gives a factor of
            // 50 and XZero = -2500. Logarithmic axes use 0 here because their points are
            // positioned one by one in TransformPoints.
            series.XZero = xAxis.Logarithmic ? 0.0f : (float)((-xDisplayMinX.ExplicitDouble) * xRangeFactor);
            series.YZero = yAxis.Logarithmic ? 0.0f : (float)((-yDisplayMinY.ExplicitDouble) * yRangeFactor);

            // draw the new points, all points are new
            if (XValues.Count > 0)
            {
                // points are transformed to Directx-Canvas Point and are added to the series
                PointF[] pts = TransformPoints(xRangeFactor, yRangeFactor, xValues, yValues, xDisplayMinX, yDisplayMinY);
                // All line states go with the points, so their index runs stay aligned.
                series.AddValues(pts, LstValues.ToArray());
            }

            // clear all old values
            addNewXVals.Clear(); addNewYVals.Clear(); addNewLst.Clear();
            insertNewXVals.Clear(); insertNewYVals.Clear(); insertNewLst.Clear();
            // Everything that was queued is now part of the series.
            removeBeginValues = 0; removeEndValues = 0;
        }

        private void RefreshSeriesLineStates()
        {
            lock(LockObject)
            {
                series.RefreshLineStates(LstValues.ToArray());
            }
            
        }


        /// <summary>
        /// Same as SetValuesResetAll, but without interrupting the current iteration (Rolling).
        /// </summary>
        private void SetValuesInsert()
        {
            // Calculate the scalefactor of the Diagram-Canvas
            ValueRangeItem xDifference = new ValueRangeItem(0.5);
            ValueRangeItem xDisplayMinX = new ValueRangeItem(0);
            if (!xDisplayRange.Empty)
            {
                xDifference = xDisplayRange.Difference;
                xDisplayMinX = xDisplayRange.Min;
            }
            else if (!xExtreme.Empty)
            {
                xDifference = xExtreme.Difference;
                xDisplayMinX = xExtreme.Min;
            }

            double xRangeFactor = (double)CANVAS_DATA_RANGE / xDifference.ExplicitDouble;
            // While rolling forward, the zero line includes the accumulated shift. Example: min 0,
            // shift 20 and factor 50 give an XZero of 1000. A negative shift is ignored here.
            if (xAxis.Logarithmic)
                series.XZero = 0.0f;
            else if (xShiftValue > 0)
                series.XZero = (float)((-xDisplayMinX.ExplicitDouble + xShiftValue) * xRangeFactor);
            else
                series.XZero = (float)((-xDisplayMinX.ExplicitDouble) * xRangeFactor);

            ValueRangeItem yDifference = new ValueRangeItem(0.5);
            ValueRangeItem yDisplayMinY = new ValueRangeItem(0);
            if (!yDisplayRange.Empty)
            {
                yDifference = yDisplayRange.Difference;
                yDisplayMinY = yDisplayRange.Min;
            }
            else if (!yExtreme.Empty)
            {
                yDifference = yExtreme.Difference;
                yDisplayMinY = yExtreme.Min;
            }

            double yRangeFactor = (double)CANVAS_DATA_RANGE / yDifference.ExplicitDouble;
            // Y follows the same rule: only a positive shift moves the zero line.
            if (yAxis.Logarithmic)
                series.YZero = 0.0f;
            else if (yShiftValue > 0)
                series.YZero = (float)((-yDisplayMinY.ExplicitDouble + yShiftValue) * yRangeFactor);
            else
                series.YZero = (float)((-yDisplayMinY.ExplicitDouble) * yRangeFactor);

            // draw the new points
            PointF[] pts = TransformPoints(xRangeFactor, yRangeFactor, insertNewXVals, insertNewYVals, xDisplayMinX, yDisplayMinY);
            // Inserted points go to the front of the series in list order.
            series.InsertValues(pts, insertNewLst.ToArray());

            // clear all old values
            insertNewXVals.Clear(); insertNewYVals.Clear(); insertNewLst.Clear();
        }

        /// <summary>
        /// Same as SetValuesResetAll, but without interrupting the current iteration (Rolling).
        /// </summary>
        private void SetValuesAdd()
        {
            // Calculate the scalefactor of the Diagram-Canvas
            ValueRangeItem xDifference = new ValueRangeItem(0.5);
            ValueRangeItem xDisplayMinX = new ValueRangeItem(0);
            if (!xDisplayRange.Empty)
            {
                xDifference = xDisplayRange.Difference;
                xDisplayMinX = xDisplayRange.Min;
            }
            else if (!xExtreme.Empty)
            {
                xDifference = xExtreme.Difference;
                xDisplayMinX = xExtreme.Min;
            }

            double xRangeFactor = CANVAS_DATA_RANGE / xDifference.ExplicitDouble;
            // The same factor and zero line as in a full rebuild are used, so appended points line
            // up with the existing ones.
            series.XZero = xAxis.Logarithmic ? 0.0f : (float)((-xDisplayMinX.ExplicitDouble) * xRangeFactor);

            ValueRangeItem yDifference = new ValueRangeItem(0.5);
            ValueRangeItem yDisplayMinY = new ValueRangeItem(0);
            if (!yDisplayRange.Empty)
            {
                yDifference = yDisplayRange.Difference;
                yDisplayMinY = yDisplayRange.Min;
            }
            else if (!yExtreme.Empty)
            {
                yDifference = yExtreme.Difference;
                yDisplayMinY = yExtreme.Min;
            }

            double yRangeFactor = CANVAS_DATA_RANGE / yDifference.ExplicitDouble;
            series.YZero = yAxis.Logarithmic ? 0.0f : (float)((-yDisplayMinY.ExplicitDouble) * yRangeFactor);

            // draw the new points
            PointF[] pts = TransformPoints(xRangeFactor, yRangeFactor, addNewXVals, addNewYVals, xDisplayMinX, yDisplayMinY);
            // Only the pending points and their line states are sent.
            series.AddValues(pts, addNewLst.ToArray());

            // clear all old values
            addNewXVals.Clear(); addNewYVals.Clear(); addNewLst.Clear();
        }

        /// <summary>
        /// Transform the point, so that, the points are able to drawed on the canvas by using directx.
        /// Therefore, the point also added by its offset and scalefactor, the point should be inverted and shifted depending on a rolling state.
        /// </summary>
        private PointF[] TransformPoints(double xFactor, double yFactor, List<X> xVals, List<Y> yVals, ValueRangeItem xMin, ValueRangeItem yMin)
        {
            PointF[] newPoints = new PointF[xVals.Count];
            float newX, newY;

            // check, if Axis are inverted and it's logarithmic to apply shifting and rolling correctly
            bool invAxisX = this.xAxis.Invert;
            bool invAxisY = this.yAxis.Invert;
            // The series is told about X inversion. On both axes, inverted points are also flipped
            // by a negative factor measured from the display Max.
            this.series.XInvert = invAxisX;

            #region Logarithmic Scale

            // Version with logarithm on both axis:
            // - no shift or invert on graph "global" level, logarithm gets applied at "local" point level (within this method)
            if ((XAxis.Logarithmic == true && YAxis.Logarithmic == true))
            {
                // Both axes are logarithmic: each point is mapped on its own, and any series shift
                // is cleared afterwards.
                for (int i = 0; (i < xVals.Count); i++)
                {
                    // check if value is valid for calculation
                    if (this.xCalculator.CheckValidity(xVals[i]) == false)
                        continue;
                    if (this.yCalculator.CheckValidity(yVals[i]) == false)
                        continue;

                    // recalculate x-value depending on invertion per axis
                    if (invAxisX == true)
                        newX = this.xCalculator.TransformLogValue(xVals[i], -xFactor, xDisplayRange.Max.ExplicitDouble, xScaleFactor, xOffset, xBitMask);
                    else
                        newX = this.xCalculator.TransformLogValue(xVals[i], xFactor, xMin.ExplicitDouble, xScaleFactor, xOffset, xBitMask);

                    if (invAxisY == true)
                        newY = this.yCalculator.TransformLogValue(yVals[i], -yFactor, yDisplayRange.Max.ExplicitDouble, yScaleFactor, yOffset, yBitMask);
                    else
                        newY = this.yCalculator.TransformLogValue(yVals[i], yFactor, yMin.ExplicitDouble, yScaleFactor, yOffset, yBitMask);

                    newPoints[i] = new PointF(newX, newY);
                }

                // no shifting at graph-level reguired, shifting gets applied at point level
                if (series.XShift != 0.0f)
                    series.XShift = 0;

                if (series.YShift != 0.0f)
                    series.YShift = 0;
            }
                
            // Version with logarithm on y-axis but not on x-axis:
            // - we can use the global shift/invert function on the graph for the non logarithmic x-axis
            // - we need to apply the global offset depending on rolling/not rolling
            // - we need use the points local offset with logarithmic BT_Lib function to apply also invertion and logarithmic on all y-values within this graph

            else if ((XAxis.Logarithmic == false && YAxis.Logarithmic == true))
            {
                // With X rolling, points are placed relative to xShiftBase and the whole series is
                // moved by shift × factor. Example: shift 2 and factor 50 give an XShift of 100.
                if (this.xShiftValue != 0) // apply rolling to graph
                {
                    for (int i = 0; i < xVals.Count; i++)
                    {
                        if (this.xCalculator.CheckValidity(xVals[i]) == false)
                            continue;
                        if (this.yCalculator.CheckValidity(yVals[i]) == false)
                            continue;

                        if (invAxisX == false)
                            newX = this.xCalculator.TransformValue(xVals[i], xFactor, xShiftBase - xOffset, xScaleFactor, xBitMask);
                        else
                            newX = this.xCalculator.TransformValue(xVals[i], -xFactor, xShiftBase - xOffset, xScaleFactor, xBitMask);

                        if (invAxisY == false)
                            newY = this.yCalculator.TransformLogValue(yVals[i], yFactor, yDisplayRange.Min.ExplicitDouble, yScaleFactor, yOffset, yBitMask);
                        else
                            newY = this.yCalculator.TransformLogValue(yVals[i], -yFactor, yDisplayRange.Max.ExplicitDouble, yScaleFactor, yOffset, yBitMask);

                        newPoints[i] = new PointF(newX, newY);
                    }

                    //plot is shifted from right bound to left on canvas
                    series.XShift = (float)(xShiftValue * xFactor);

                    if (series.YShift != 0.0f)
                        series.YShift = 0;
                }

                else // displayrange is used, no rolling
                {
                    for (int i = 0; i < xVals.Count; i++)
                    {
                        if (this.xCalculator.CheckValidity(xVals[i]) == false)
                            continue;
                        if (this.yCalculator.CheckValidity(yVals[i]) == false)
                            continue;

                        if (invAxisX == false)
                            newX = this.xCalculator.TransformValue(xVals[i], xFactor, xDisplayRange.Min.ExplicitDouble - xOffset, xScaleFactor, xBitMask);
                        else
                            newX = this.xCalculator.TransformValue(xVals[i], -xFactor, xDisplayRange.Max.ExplicitDouble - xOffset, xScaleFactor, xBitMask);

                        if (invAxisY == false)
                            newY = this.yCalculator.TransformLogValue(yVals[i], yFactor, yDisplayRange.Min.ExplicitDouble, yScaleFactor, yOffset, yBitMask);
                        else
                            newY = this.yCalculator.TransformLogValue(yVals[i], -yFactor, yDisplayRange.Max.ExplicitDouble, yScaleFactor, yOffset, yBitMask);

                        newPoints[i] = new PointF(newX, newY);
                    }

                    if (series.XShift != 0.0f)
                        series.XShift = 0.0f;
                    if (series.YShift != 0.0f)
                        series.YShift = 0;
                }
            }

            // Version with logarithm on x-axis but not on y-axis:
            // - we can use the global shift/invert function on the graph for the non logarithmic y-axis
            // - we need to apply the global offset depending on rolling/not rolling
            // - we need use the points local offset with logarithmic BT_Lib function to apply also invertion and logarithmic on all x-values within this graph
            else if (XAxis.Logarithmic == true)
            {
                // The X axis is logarithmic and Y rolls. Rolling applies only to the linear Y
                // axis, which is moved by yShiftValue × yFactor.
                if (this.yShiftValue != 0)
                {
                    for (int i = 0; i < xVals.Count; i++)
                    {
                        if (this.xCalculator.CheckValidity(xVals[i]) == false)
                            continue;
                        if (this.yCalculator.CheckValidity(yVals[i]) == false)
                            continue;

                        if (invAxisX == false)
                            newX = this.xCalculator.TransformLogValue(xVals[i], xFactor, xDisplayRange.Min.ExplicitDouble, xScaleFactor, xOffset, xBitMask);
                        else
                            newX = this.xCalculator.TransformLogValue(xVals[i], -xFactor, xDisplayRange.Max.ExplicitDouble, xScaleFactor, xOffset, xBitMask);

                        if (invAxisY == false)
                            newY = this.yCalculator.TransformValue(yVals[i], yFactor, yShiftBase - yOffset, yScaleFactor, yBitMask);
                        else
                            newY = this.yCalculator.TransformValue(yVals[i], -yFactor, yShiftBase - yOffset, yScaleFactor, yBitMask);

                        newPoints[i] = new PointF(newX, newY);
                    }

                    series.YShift = (float)(yShiftValue * yFactor);

                    if (series.XShift != 0.0f)
                        series.XShift = 0;
                }
                else
                {
                    for (int i = 0; i < xVals.Count; i++)
                    {
                        if (this.xCalculator.CheckValidity(xVals[i]) == false)
                            continue;
                        if (this.yCalculator.CheckValidity(yVals[i]) == false)
                            continue;

                        if (invAxisX == false)
                            newX = xCalculator.TransformLogValue(xVals[i], xFactor, xDisplayRange.Min.ExplicitDouble, xScaleFactor, xOffset, xBitMask);
                        else
                            newX = xCalculator.TransformLogValue(xVals[i], -xFactor, xDisplayRange.Max.ExplicitDouble, xScaleFactor, xOffset, xBitMask);

                        if (invAxisY == false)
                            newY = yCalculator.TransformValue(yVals[i], yFactor, yDisplayRange.Min.ExplicitDouble - yOffset, yScaleFactor, yBitMask);
                        else
                            newY = yCalculator.TransformValue(yVals[i], -yFactor, yDisplayRange.Max.ExplicitDouble - yOffset, yScaleFactor, yBitMask);

                        newPoints[i] = new PointF(newX, newY);
                    }

                    if (series.XShift != 0.0f)
                        series.XShift = 0;
                    if (series.YShift != 0.0f)
                        series.YShift = 0;
                }
            }
            #endregion

                // Version with no logarithm, normal scope-x-y-scale values
            else if (xShiftValue != 0 && yShiftValue != 0)
            {
                // Both axes roll: each is measured from its shift base and moved by its own shift.
                for (int i = 0; i < xVals.Count; i++)
                {
                    if (this.xCalculator.CheckValidity(xVals[i]) == false)
                        continue;
                    if (this.yCalculator.CheckValidity(yVals[i]) == false)
                        continue;

                    // check if x-values are inverted
                    if (invAxisX == false)
                        newX = xCalculator.TransformValue(xVals[i], xFactor, xShiftBase - xOffset, xScaleFactor, xBitMask);
                    else
                        newX = xCalculator.TransformValue(xVals[i], -xFactor, xShiftBase - xOffset, xScaleFactor, xBitMask);

                    // check if y-values are inverted
                    if (invAxisY == false)
                        newY = yCalculator.TransformValue(yVals[i], yFactor, yShiftBase - yOffset, yScaleFactor, yBitMask);
                    else
                        newY = yCalculator.TransformValue(yVals[i], -yFactor, yShiftBase - yOffset, yScaleFactor, yBitMask);

                    newPoints[i] = new PointF(newX, newY);
                }

                series.YShift = (float)(yShiftValue * yFactor);
                series.XShift = (float)(xShiftValue * xFactor);
            }
            else if (xShiftValue != 0)
            {
                // Only X rolls. Y is measured from the window Min, or from the display Max when
                // inverted.
                for (int i = 0; i < xVals.Count; i++)
                {
                    if (this.xCalculator.CheckValidity(xVals[i]) == false)
                        continue;
                    if (this.yCalculator.CheckValidity(yVals[i]) == false)
                        continue;

                    // check if x-values are inverted
                    if (invAxisX == false)
                        newX = xCalculator.TransformValue(xVals[i], xFactor, xShiftBase - xOffset, xScaleFactor, xBitMask);
                    else
                        newX = xCalculator.TransformValue(xVals[i], -xFactor, xShiftBase - xOffset, xScaleFactor, xBitMask);

                    // check if y-values are inverted
                    if (invAxisY == false)
                        newY = yCalculator.TransformValue(yVals[i], yFactor, yMin - yOffsetItem, yScaleFactor, yBitMask);
                    else
                        newY = yCalculator.TransformValue(yVals[i], -yFactor, yDisplayRange.Max - yOffsetItem, yScaleFactor, yBitMask);

                    newPoints[i] = new PointF(newX, newY);
                }

                //plot is shifted from right bound to left on canvas
                series.XShift = (float)(xShiftValue * xFactor);

                if (series.YShift != 0.0f)
                    series.YShift = 0;
            }
            else if (yShiftValue != 0)
            {
                // Only Y rolls. X is measured from the window Min, or from the display Max when
                // inverted.
                for (int i = 0; i < xVals.Count; i++)
                {
                    if (this.xCalculator.CheckValidity(xVals[i]) == false)
                        continue;
                    if (this.yCalculator.CheckValidity(yVals[i]) == false)
                        continue;

                    // check if x-values are inverted
                    if (invAxisX == false)
                        newX = xCalculator.TransformValue(xVals[i], xFactor, xMin - xOffsetItem, xScaleFactor, xBitMask);
                    else
                        newX = xCalculator.TransformValue(xVals[i], -xFactor, xDisplayRange.Max - xOffsetItem, xScaleFactor, xBitMask);

                    // check if y-values are inverted
                    if (invAxisY == false)
                        newY = yCalculator.TransformValue(yVals[i], yFactor, yShiftBase - yOffset, yScaleFactor, yBitMask);
                    else
                        newY = yCalculator.TransformValue(yVals[i], -yFactor, yShiftBase - yOffset, yScaleFactor, yBitMask);

                    newPoints[i] = new PointF(newX, newY);
                }

                //plot is shifted from right bound to left on canvas
                series.YShift = (float)(yShiftValue * yFactor);

                // prevent shifting in x-axis
                if (series.XShift != 0.0f)
                    series.XShift = 0;
            }
            else
            {
                // With no rolling, each axis is measured from the window Min, or from the display
                // Max with a negative factor when inverted. This loop also stops at the shorter of
                // the two lists.
                for (int i = 0; (i < xVals.Count && i < yVals.Count); i++)
                {
                    if (this.xCalculator.CheckValidity(xVals[i]) == false)
                        continue;
                    if (this.yCalculator.CheckValidity(yVals[i]) == false)
                        continue;

                    // check if x-values are inverted
                    if (invAxisX == false)
                        newX = xCalculator.TransformValue(xVals[i], xFactor, xMin - xOffsetItem, xScaleFactor, xBitMask);
                    else
                        newX = xCalculator.TransformValue(xVals[i], -xFactor, xDisplayRange.Max - xOffsetItem, xScaleFactor, xBitMask);

                    // check if y-values are inverted
                    if (invAxisY == false)
                        newY = yCalculator.TransformValue(yVals[i], yFactor, yMin - yOffsetItem, yScaleFactor, yBitMask);
                    else
                        newY = yCalculator.TransformValue(yVals[i], -yFactor, yDisplayRange.Max - yOffsetItem, yScaleFactor, yBitMask);

                    newPoints[i] =  new PointF(newX, newY);
                }

                if (series.XShift != 0.0f)
                    series.XShift = 0;
                if (series.YShift != 0.0f)
                    series.YShift = 0;
            }

            // Bar thickness follows the spacing of the first two transformed points. With fewer
            // than two points, the canvas size decides.
            _UseMultipleBars = newPoints.Length >= 2;
            if (_UseMultipleBars)
            {
                if (this.SeriesType == SeriesTypes.Bar)
                    _BarDiff = newPoints[1].X - newPoints[0].X;
                else if (this.SeriesType == SeriesTypes.Bar_Horizontal)
                    _BarDiff = newPoints[1].Y - newPoints[0].Y;
            }

            // The bar width is recalculated on every transform because _BarDiff may have changed.
            UpdateGraphSize();

            return newPoints;
        }

        private void UpdateGraphSize()
        {
            if (this.SeriesType == SeriesTypes.Bar)
                if (_UseMultipleBars)
                {
                    // Bar width is the canvas distance of the first two points times the canvas
                    // rect width over 15000, never below 1. Example: a spacing of 500 on a
                    // 600-wide rect gives 20.
                    float newWidth = (float)(Math.Abs(_BarDiff) * canvas.CanvasRect.Width / 15000f);
                    series.LineWidth = (newWidth > 1f) ? newWidth : 1f;
                }
                else
                {
                    // A single bar spans the canvas width times the ratio of the canvas rect width
                    // to the client width.
                    float newWidth = (float)(canvas.Width * (canvas.CanvasRect.Width / (double)canvas.ClientRectangle.Width));
                    series.LineWidth = newWidth;
                }
            else if (this.SeriesType == SeriesTypes.Bar_Horizontal)
                if (_UseMultipleBars)
                {
                    // Horizontal bars use the vertical spacing and the canvas height, never below
                    // 1.
                    float newHeight = (float)(Math.Abs(_BarDiff) * canvas.Height / 15000f);
                    series.LineWidth = (newHeight > 1f) ? newHeight : 1f;
                }
                else
                {
                    float newHeight = (float)(canvas.Height * (canvas.CanvasRect.Height / (double)canvas.ClientRectangle.Height));
                    series.LineWidth = newHeight;
                }

        }

        /// <summary>
        /// Update the Charting
        /// </summary>
        private void Update()
        {
            // Unconnected graphs skip the redraw request.
            if (parentControl != null)
                parentControl.InvokeDetermin();
        }

        /// <summary>
        /// Completly releases all events and Axis-Instances,
        /// to avoid memory responsible backward references.
        /// </summary>
        private void Release()
        {
            try
            {
                // Unsubscribing and dropping the axis references keeps the axes from holding this
                // graph alive. A new delegate instance unsubscribes correctly because delegate
                // equality compares target and method.
                if (yAxis != null)
                {
                    yAxis.DisplayRangeChanged -= new EventHandler(yAxis_DisplayRangeChanged);
                    yAxis.LogarithmicChanged -= new EventHandler(yAxis_LogarithmicChanged);
                }
                yAxis = null;

                if (xAxis != null)
                {
                    xAxis.DisplayRangeChanged -= new EventHandler(xAxis_DisplayRangeChanged);
                    xAxis.LogarithmicChanged -= new EventHandler(xAxis_LogarithmicChanged);
                }
                xAxis = null;
            }
            catch (Exception) { }
        }
        #endregion
        #endregion

        #region Interface IGraph
        /// <summary>
        /// Compares a graph and determin if it is the same (Remove overloading)
        /// </summary>
        /// <param name="obj">an other object</param>
        /// <returns>true, if graph is the same</returns>

        public override bool Equals(Object obj)
        {
            if (obj == null)
                return false;

            // Anything that is not a GraphBase is unequal. All other cases are decided by
            // GraphBase.
            if (!(obj is GraphBase))
                return false;

            return base.Equals(obj);
        }

        // hash-code of Graph (Remove overloading)
        /// <summary>
        /// Get the unique hashcode
        /// </summary>
        /// <returns>hashcode of graph</returns>
        public override int GetHashCode()
        {
            // The hash uses HashNumber, which also appears in the name.
            return HashNumber;
        }

        // convert Graph to string (Remove overloading)
        /// <summary>
        /// Get a string representation of this object
        /// </summary>
        /// <returns>string representation of graph</returns>
        public override String ToString()
        {
            return name;
        }
        #endregion

        #region Dispose-Pattern

        protected bool disposed;

        public bool Disposed
        {
            get
            {
                return this.disposed;
            }
        }

        /// <summary>
        /// Dispose this instance
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            lock (LockObject)
            {
                if (!disposed)
                {
                    // Managed objects are only touched when called from Dispose(). The finalizer
                    // path just marks the graph disposed.
                    if (disposing)
                    {
                        // remove from canvas and dispose graph-series
                        if (series != null)
                        {
                            // The series leaves the canvas before it is disposed, so the canvas no
                            // longer holds it.
                            canvas.RemoveSeries(series);
                            series.Dispose();
                            series = null;
                        }

                        // clear x,y, and linestates-lists
                        if (xValues != null)
                        {
                            // Lists are set to null. Count then reports 0, and AddRange and
                            // InsertRange return early through Disposed.
                            xValues.Clear();
                            xValues = null;
                        }
                        if (yValues != null)
                        {
                            yValues.Clear();
                            yValues = null;
                        }
                        if (lstValues != null)
                        {
                            lstValues.Clear();
                            lstValues = null;
                        }

                        // clear add lists
                        if (addNewXVals != null)
                        {
                            addNewXVals.Clear();
                            addNewXVals = null;
                        }
                        if (addNewYVals != null)
                        {
                            addNewYVals.Clear();
                            addNewYVals = null;
                        }

                        // clear inser-lists
                        if (insertNewXVals != null)
                        {
                            insertNewXVals.Clear();
                            insertNewXVals = null;
                        }
                        if (insertNewYVals != null)
                        {
                            insertNewYVals.Clear();
                            insertNewYVals = null;
                        }

                        //deselect graph
                        if (canvas != null)
                        {
                            // A selected graph is deselected, so the canvas keeps no reference to
                            // it.
                            if (canvas.SelectedGraph == this)
                                canvas.SelectedGraph = null;
                            canvas.SizeChanged -= new EventHandler(Canvas_SizeChanged);
                        }

                        if (pen != null)
                        {
                            // A pen passed to the Pen setter is owned by the graph from then on
                            // and is disposed here together with the graph.
                            pen.Dispose();
                            pen = null;
                        }

                        // release all events
                        Release();
                    }
                }

                disposed = true;
            }
        }

        ~Graph()
        {
            // The finalizer runs Dispose(false), which takes LockObject and only sets the flag.
            Dispose(false);
        }

        /// <summary>
        /// Dispose this instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // The finalizer is suppressed once cleanup has run.
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}

#pragma warning restore 162 ,429
