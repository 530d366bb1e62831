using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace TwinCAT.Scope2.Charting.ChartingBase.Chart3D
{
    /// <summary>
    /// A series of timestamped points with three typed coordinates that feeds an I3DSeries. Changes
    /// are recorded as pending counts (AddCount, InsertCount, RemoveBeginCount, RemoveEndCount) and
    /// are only pushed to the series when SetValues runs. Each generic type must have a calculator
    /// in GetCalculator, otherwise the constructor throws.
    /// </summary>
    public class Graph3D<T1, T2, T3> : I3DGraph, IDisposable
        where T1 : IConvertible, IComparable
        where T2 : IConvertible, IComparable
        where T3 : IConvertible, IComparable
    {
        #region CalculateDelegates
        private delegate float FloatDoubleCalculater(double value);
        private delegate float FloatXCalculateDeleagate(T1 Value);
        private delegate float FloatYCalculateDeleagate(T2 Value);
        private delegate float FloatZCalculateDeleagate(T3 Value);
        #endregion
        #region CanvasSize
        /// <summary>
        /// Every axis interval is stretched onto 0..10000 canvas units. Example: a display range of
        /// 0..50 gives a factor of 10000 / 50 = 200, so the value 25 lands at 5000.
        /// </summary>
        private const float CANVAS_DATA_RANGE = 10000;
        #endregion
        #region inner dataMember

        // Calculator for type from T1
        private ICalculator<T1> XCalculator;
        // Calculator for type from T2
        private ICalculator<T2> YCalculator;
        // Calculator for type from T3
        private ICalculator<T3> ZCalculator;
        // Calculator for type from double
        private ICalculator<double> DoubleCalculator;

        // How many points are inserted at the beginning of the datacollection
        private int InsertCount = 0;
        // How many points are added at the end of the datacollection
        private int AddCount = 0;
        // How many points are deleted from the begining of the datacollection
        private int RemoveBeginCount = 0;
        // How many points are deleted from the end of the datacollection
        private int RemoveEndCount = 0;
        // dataItem by which the new dataitems are to be inserted (parameter for the InsertRange method of the ChartSeries class)
        private Point3DItem<T1, T2, T3> InsertEndElement = null;
        // dataItem after which the new dataitems are to be added (parameter for the AddRange method of the ChartSeries class)
        private Point3DItem<T1, T2, T3> AddStartElement = null;

        #endregion
        #region constructor
        public Graph3D()
        {
            InitCalculator();
            // initialization of the collection indexloop
            Linestates = new LinestateIndexPairCollection();
            // initialization of the time-value collection
            Values = new Point3DCollection<T1, T2, T3>();
            // Default Visiability
            LineColor = Color.Plum;
            FillColor = Color.Plum;
            MarkColor = Color.Plum;
            StartCapColor = Color.Plum;
            EndCapColor = Color.Plum;
            AntiAlias = false;
            Visible = true;
            Highlighted = true;
            SeriesType = SeriesTypes.Line;
            LineWidth = 1;
            MarkSize = 2;
            BoldFactor = 4;
            MediumBoldFactor = 2;
            MarkMode = 0;
            FillMode = 0;
            // Default scale
            XBitMask = UInt64.MaxValue;
            YBitMask = UInt64.MaxValue;
            ZBitMask = UInt64.MaxValue;
            XScaleFactor = 1;
            YScaleFactor = 1;
            ZScaleFactor = 1;
            XOffset = 0d;
            YOffset = 0d;
            ZOffset = 0d;
            ManualExtreme = false;
            XExtreme = new ValueRange();
            YExtreme = new ValueRange();
            ZExtreme = new ValueRange();
            XConnectedRange = new ValueRange();
            YConnectedRange = new ValueRange();
            ZConnectedRange = new ValueRange();
            // Caps are by Default not visible
            StartCapMode = 0;
            EndCapMode = 0;
            StartCapSize = 3;
            EndCapSize = 3;
        }
        #endregion

        #region Properties

        #region SuppressEvents
        private bool _SuppressEvents = false;
        private bool SuppressEvents
        {
            get
            {
                return _SuppressEvents;
            }
            set
            {
                if (value != _SuppressEvents)
                {
                    _SuppressEvents = value;
                    OnSupressEventsChanged();
                }
            }
        }
        private void OnSupressEventsChanged()
        {
            // Extreme events raised while suppression was on were only flagged. They are raised
            // here exactly once, when suppression is turned off, so listeners see the final range
            // and not each intermediate one.
            if (!SuppressEvents)
            {
                if (this.XExtremeHasChanged)
                {
                    OnXExtremeChanged();
                }
                if (this.YExtremeHasChanged)
                {
                    OnYExtremeChanged();
                }
                if (this.ZExtremeHasChanged)
                {
                    OnZExtremeChanged();
                }
            }
        }
        #endregion

        #region Count
        public int Count
        {
            get
            {
                return Values?.Count ?? 0;
            }
        }
        #endregion
        #region StartTime
        public long StartTime
        {
            get
            {
                // An empty series reports 0 instead of failing.
                return Values?.First?.Time ?? 0;
            }
        }
        #endregion
        #region EndTime
        public long EndTime
        {
            get
            {
                return Values?.Last?.Time ?? 0;
            }
        }
        #endregion

        #region NeedResetValues
        // if false than the last changes are clear-events, add-events or insert-events te are needing a clear event
        private bool _NeedResetValues = false;
        private bool NeedResetValues
        {
            get
            {
                return _NeedResetValues;
            }
            set
            {
                if (value != _NeedResetValues)
                {
                    _NeedResetValues = value;
                    OnNeedResetValuesChanged();
                }
            }
        }
        private void OnNeedResetValuesChanged()
        {
        }
        #endregion

        #region Representation

        #region Series
        private I3DSeries _Series = null;
        public I3DSeries Series
        {
            get { return _Series; }
            set
            {
                if (value != _Series)
                {
                    // The old series is unhooked before the swap, so its clicks no longer reach
                    // this graph.
                    if (_Series != null)
                    {
                        OnBeforeSeriesChanged();
                    }
                    _Series = value;
                    OnSeriesChanged();
                }
            }
        }
        private void OnBeforeSeriesChanged()
        {
            Series.MouseClicked -= SeriesMouseClicked;
        }
        private void OnSeriesChanged()
        {
            // A new series gets every display setting copied at once. Later changes are only
            // forwarded one property at a time.
            if (Series != null)
            {
                Series.LineColor = this.LineColor;
                Series.MarkColor = this.MarkColor;
                Series.FillColor = this.FillColor;
                Series.StartCapColor = this.StartCapColor;
                Series.EndCapColor = this.EndCapColor;
                Series.AntiAlias = this.AntiAlias;
                Series.MarkMode = this.MarkMode;
                Series.FillMode = this.FillMode;
                Series.Visible = this.Visible;
                Series.VisibleMinMax = this.VisibleMinMax;
                Series.BoldFactor = this.BoldFactor;
                Series.MediumBoldFactor = this.MediumBoldFactor;
                Series.LineWidth = this.LineWidth;
                Series.MarkSize = this.MarkSize;
                Series.StartCapSize = this.StartCapSize;
                Series.EndCapSize = this.EndCapSize;
                Series.StartCapMode = this.StartCapMode;
                Series.EndCapMode = this.EndCapMode;
                Series.MouseClicked += SeriesMouseClicked;
            }
            // all x-values must recalculated the derived values since the values are added to the series
            NeedResetValues = true;
        }
        #endregion
        #region SeriesType
        private SeriesTypes _SeriesType;
        public SeriesTypes SeriesType
        {
            get { return _SeriesType; }
            set
            {
                if (value != _SeriesType)
                {
                    _SeriesType = value;
                    OnSeriesTypeChanged();
                }
            }
        }
        public event EventHandler SeriesTypeChanged;
        private void OnSeriesTypeChanged()
        {
            if (this.SeriesTypeChanged != null) { this.SeriesTypeChanged(this, EventArgs.Empty); }
        }
        #endregion
        #region XAxis
        private I3DAxis _XAxis = null;
        public I3DAxis XAxis
        {
            get { return _XAxis; }
            set
            {
                if (value != _XAxis)
                {
                    // The old axis is detached, and its events unsubscribed, before the swap so
                    // that it no longer lists this graph or triggers resets.
                    if (_XAxis != null)
                    {
                        OnBeforeXAxisChanged();
                    }
                    _XAxis = value;
                    OnXAxisChanged();
                }
            }
        }
        private void OnBeforeXAxisChanged()
        {
            XAxis.RemoveGraph(this);
            XAxis.DisplayRangeChanged -= Axis_DisplayRangeChanged;
            XAxis.InvertedChanged -= Axis_InvertedChanged;
            XAxis.LogarithmicChanged -= Axis_LogarithmicChanged;
        }
        private void OnXAxisChanged()
        {
            // all x-values must recalculated the derived values according to the datatype of this axis
            NeedResetValues = true;
            if (XAxis != null)
            {
                // informs the axis, this graph wants to display its values on it
                XAxis.AddGraph(this);
                // informs the graph, which changes the axis
                XAxis.DisplayRangeChanged += Axis_DisplayRangeChanged;
                XAxis.InvertedChanged += Axis_InvertedChanged;
                XAxis.LogarithmicChanged += Axis_LogarithmicChanged;
            }
        }
        #endregion
        #region YAxis
        private I3DAxis _YAxis = null;
        public I3DAxis YAxis
        {
            get { return _YAxis; }
            set
            {
                if (value != _YAxis)
                {
                    if (_YAxis != null)
                    {
                        OnBeforeYAxisChanged();
                    }
                    _YAxis = value;
                    OnYAxisChanged();
                }
            }
        }
        private void OnBeforeYAxisChanged()
        {
            YAxis.RemoveGraph(this);
            YAxis.DisplayRangeChanged -= Axis_DisplayRangeChanged;
            YAxis.InvertedChanged -= Axis_InvertedChanged;
            YAxis.LogarithmicChanged -= Axis_LogarithmicChanged;
        }
        private void OnYAxisChanged()
        {
            // all x-values must recalculated the derived values according to the datatype of this axis
            NeedResetValues = true;
            if (YAxis != null)
            {
                // informs the axis, this graph wants to display its values on it
                YAxis.AddGraph(this);
                // informs the graph, which changes the axis
                YAxis.DisplayRangeChanged += Axis_DisplayRangeChanged;
                YAxis.InvertedChanged += Axis_InvertedChanged;
                YAxis.LogarithmicChanged += Axis_LogarithmicChanged;
            }
        }
        #endregion
        #region ZAxis
        private I3DAxis _ZAxis = null;
        public I3DAxis ZAxis
        {
            get { return _ZAxis; }
            set
            {
                if (value != _ZAxis)
                {
                    if (_ZAxis != null)
                    {
                        OnBeforeZAxisChanged();
                    }
                    _ZAxis = value;
                    OnZAxisChanged();
                }
            }
        }
        private void OnBeforeZAxisChanged()
        {
            ZAxis.RemoveGraph(this);
            ZAxis.DisplayRangeChanged -= Axis_DisplayRangeChanged;
            ZAxis.InvertedChanged -= Axis_InvertedChanged;
            ZAxis.LogarithmicChanged -= Axis_LogarithmicChanged;
        }
        private void OnZAxisChanged()
        {
            // all x-values must recalculated the derived values according to the datatype of this axis
            NeedResetValues = true;
            if (ZAxis != null)
            {
                // informs the axis, this graph wants to display its values on it
                ZAxis.AddGraph(this);
                // informs the graph, which changes the axis
                ZAxis.DisplayRangeChanged += Axis_DisplayRangeChanged;
                ZAxis.InvertedChanged += Axis_InvertedChanged;
                ZAxis.LogarithmicChanged += Axis_LogarithmicChanged;
            }
        }
        #endregion

        #region LineColor
        private Color _LineColor;
        public Color LineColor
        {
            get { return _LineColor; }
            set
            {
                if (value != _LineColor)
                {
                    _LineColor = value;
                    OnLineColorChanged();
                }
            }
        }
        private void OnLineColorChanged()
        {
            if (Series != null)
            {
                Series.LineColor = LineColor;
            }
        }
        #endregion
        #region MarkColor
        private Color _MarkColor;
        public Color MarkColor
        {
            get { return _MarkColor; }
            set
            {
                if (value != _MarkColor)
                {
                    _MarkColor = value;
                    OnMarkColorChanged();
                }
            }
        }
        private void OnMarkColorChanged()
        {
            if (Series != null)
            {
                Series.MarkColor = MarkColor;
            }
        }
        #endregion
        #region FillColor
        private Color _FillColor;
        public Color FillColor
        {
            get { return _FillColor; }
            set
            {
                if (value != _FillColor)
                {
                    _FillColor = value;
                    OnFillColorChanged();
                }
            }
        }
        private void OnFillColorChanged()
        {
            if (Series != null)
            {
                Series.FillColor = FillColor;
            }
        }
        #endregion
        #region StartCapColor
        private Color _StartCapColor;
        public Color StartCapColor
        {
            get { return _StartCapColor; }
            set
            {
                if (value != _StartCapColor)
                {
                    _StartCapColor = value;
                    OnStartCapColorChanged();
                }
            }
        }
        private void OnStartCapColorChanged()
        {
            if (Series != null)
            {
                Series.StartCapColor = StartCapColor;
            }
        }
        #endregion
        #region EndCapColor
        private Color _EndCapColor;
        public Color EndCapColor
        {
            get { return _EndCapColor; }
            set
            {
                if (value != _EndCapColor)
                {
                    _EndCapColor = value;
                    OnEndCapColorChanged();
                }
            }
        }
        private void OnEndCapColorChanged()
        {
            if (Series != null)
            {
                Series.EndCapColor = EndCapColor;
            }
        }
        #endregion
        #region AntiAlias
        private bool _AntiAlias = false;
        public bool AntiAlias
        {
            get { return _AntiAlias; }
            set
            {
                if (value != _AntiAlias)
                {
                    _AntiAlias = value;
                    OnAntiAliasChanged();
                }
            }
        }
        private void OnAntiAliasChanged()
        {
            if (Series != null)
            {
                Series.AntiAlias = AntiAlias;
            }
        }
        #endregion
        #region Visible
        private bool _Visible;
        public bool Visible
        {
            get { return _Visible; }
            set
            {
                if (value != _Visible)
                {
                    _Visible = value;
                    OnVisibleChanged();
                }
            }
        }
        private void OnVisibleChanged()
        {
            if (Series != null)
            {
                Series.Visible = Visible;
            }
        }
        #endregion
        #region VisibleMinMax
        private bool _VisibleMinMax;
        public bool VisibleMinMax
        {
            get
            {
                return _VisibleMinMax;
            }
            set
            {
                if (_VisibleMinMax != value)
                {
                    _VisibleMinMax = value;
                    OnVisibleMinMaxChanged();
                }
            }
        }
        private void OnVisibleMinMaxChanged()
        {
            if (Series != null)
            {
                Series.VisibleMinMax = VisibleMinMax;
            }
        }
        #endregion

        #region LineWidth
        private float _LineWidth;
        public float LineWidth
        {
            get { return _LineWidth; }
            set
            {
                if (value != _LineWidth)
                {
                    _LineWidth = value;
                    OnLineWidthChanged();
                }
            }
        }
        private void OnLineWidthChanged()
        {
            if (Series != null)
            {
                Series.LineWidth = LineWidth;
            }
        }
        #endregion
        #region MarkSize
        private float _MarkSize;
        public float MarkSize
        {
            get { return _MarkSize; }
            set
            {
                if (value != _MarkSize)
                {
                    _MarkSize = value;
                    OnMarkSizeChanged();
                }
            }
        }
        private void OnMarkSizeChanged()
        {
            if (Series != null)
            {
                Series.MarkSize = MarkSize;
            }
        }
        #endregion
        #region BoldFactor
        private float _BoldFactor;
        public float BoldFactor
        {
            get { return _BoldFactor; }
            set
            {
                if (value != _BoldFactor)
                {
                    _BoldFactor = value;
                    OnBoldFactorChanged();
                }
            }
        }
        private void OnBoldFactorChanged()
        {
            if (Series != null)
            {
                Series.BoldFactor = BoldFactor;
            }
        }
        #endregion
        #region MediumBoldFactor
        private float _MediumBoldFactor;
        public float MediumBoldFactor
        {
            get { return _MediumBoldFactor; }
            set
            {
                if (value != _MediumBoldFactor)
                {
                    _MediumBoldFactor = value;
                    OnMediumBoldFactorChanged();
                }
            }
        }
        private void OnMediumBoldFactorChanged()
        {
            if (Series != null)
            {
                Series.MediumBoldFactor = MediumBoldFactor;
            }
        }
        #endregion

        #region StartCapSize
        private float _StartCapSize;
        public float StartCapSize
        {
            get { return _StartCapSize; }
            set
            {
                if (value != _StartCapSize)
                {
                    _StartCapSize = value;
                    OnStartCapSizeChanged();
                }
            }
        }
        private void OnStartCapSizeChanged()
        {
            if (Series != null)
            {
                Series.StartCapSize = StartCapSize;
            }
        }
        #endregion
        #region EndCapSize
        private float _EndCapSize;
        public float EndCapSize
        {
            get { return _EndCapSize; }
            set
            {
                if (value != _EndCapSize)
                {
                    _EndCapSize = value;
                    OnEndCapSizeChanged();
                }
            }
        }
        private void OnEndCapSizeChanged()
        {
            if (Series != null)
            {
                Series.EndCapSize = EndCapSize;
            }
        }
        #endregion
        #region StartCapMode
        private int _StartCapMode;
        public int StartCapMode
        {
            get { return _StartCapMode; }
            set
            {
                if (value != _StartCapMode)
                {
                    _StartCapMode = value;
                    OnStartCapModeChanged();
                }
            }
        }
        private void OnStartCapModeChanged()
        {
            if (Series != null)
            {
                Series.StartCapMode = StartCapMode;
            }
        }
        #endregion
        #region EndCapMode
        private int _EndCapMode;
        public int EndCapMode
        {
            get { return _EndCapMode; }
            set
            {
                if (value != _EndCapMode)
                {
                    _EndCapMode = value;
                    OnEndCapModeChanged();
                }
            }
        }
        private void OnEndCapModeChanged()
        {
            if (Series != null)
            {
                Series.EndCapMode = EndCapMode;
            }
        }
        #endregion
        #region MarkMode
        private int _MarkMode;
        public int MarkMode
        {
            get { return _MarkMode; }
            set
            {
                if (value != _MarkMode)
                {
                    _MarkMode = value;
                    OnMarkModeChanged();
                }
            }
        }
        private void OnMarkModeChanged()
        {
            if (Series != null)
            {
                Series.MarkMode = MarkMode;
            }
        }
        #endregion
        #region FillMode
        private int _FillMode;
        public int FillMode
        {
            get { return _FillMode; }
            set
            {
                if (value != _FillMode)
                {
                    _FillMode = value;
                    OnFillModeChanged();
                }
            }
        }
        private void OnFillModeChanged()
        {
            if (Series != null)
            {
                Series.FillMode = FillMode;
            }
        }
        #endregion
        #endregion
        #region Scale
        private double _XScaleFactor;
        public double XScaleFactor
        {
            get { return _XScaleFactor; }
            set
            {
                if (value != _XScaleFactor)
                {
                    _XScaleFactor = value;
                    OnXScaleFactorChanged();
                }
            }
        }
        private void OnXScaleFactorChanged()
        {
            NeedResetValues = true;
            OnXConnectedRangeChanged();
        }
        private double _XOffset;
        public double XOffset
        {
            get { return _XOffset; }
            set
            {
                if (value != _XOffset)
                {
                    _XOffset = value;
                    OnXOffsetChanged();
                }
            }
        }
        private void OnXOffsetChanged()
        {
            NeedResetValues = true;
            OnXConnectedRangeChanged();
        }
        private UInt64 _XBitMask;
        public UInt64 XBitMask
        {
            get { return _XBitMask; }
            set
            {
                if (value != _XBitMask)
                {
                    _XBitMask = value;
                    OnXBitMaskChanged();
                }
            }
        }
        /// <summary>
        /// The mask only affects the transformation of values, not the extremes, so only a redraw
        /// is requested.
        /// </summary>
        private void OnXBitMaskChanged()
        {
            NeedResetValues = true;
        }

        private double _YScaleFactor;
        public double YScaleFactor
        {
            get { return _YScaleFactor; }
            set
            {
                if (value != _YScaleFactor)
                {
                    _YScaleFactor = value;
                    OnYScaleFactorChanged();
                }
            }
        }
        private void OnYScaleFactorChanged()
        {
            NeedResetValues = true;
            OnYConnectedRangeChanged();
        }
        private double _YOffset;
        public double YOffset
        {
            get { return _YOffset; }
            set
            {
                if (value != _YOffset)
                {
                    _YOffset = value;
                    OnYOffsetChanged();
                }
            }
        }
        private void OnYOffsetChanged()
        {
            NeedResetValues = true;
            OnYConnectedRangeChanged();
        }
        private UInt64 _YBitMask;
        public UInt64 YBitMask
        {
            get { return _YBitMask; }
            set
            {
                if (value != _YBitMask)
                {
                    _YBitMask = value;
                    OnYBitMaskChanged();
                }
            }
        }
        private void OnYBitMaskChanged()
        {
            NeedResetValues = true;
        }
        private double _ZScaleFactor;
        public double ZScaleFactor
        {
            get { return _ZScaleFactor; }
            set
            {
                if (value != _ZScaleFactor)
                {
                    _ZScaleFactor = value;
                    OnZScaleFactorChanged();
                }
            }
        }
        private void OnZScaleFactorChanged()
        {
            NeedResetValues = true;
            OnZConnectedRangeChanged();
        }
        private double _ZOffset;
        public double ZOffset
        {
            get { return _ZOffset; }
            set
            {
                if (value != _ZOffset)
                {
                    _ZOffset = value;
                    OnZOffsetChanged();
                }
            }
        }
        private void OnZOffsetChanged()
        {
            NeedResetValues = true;
            OnZConnectedRangeChanged();
        }
        private UInt64 _ZBitMask;
        public UInt64 ZBitMask
        {
            get { return _ZBitMask; }
            set
            {
                if (value != _ZBitMask)
                {
                    _ZBitMask = value;
                    OnZBitMaskChanged();
                }
            }
        }
        private void OnZBitMaskChanged()
        {
            NeedResetValues = true;
        }

        #region ManualExtreme
        private bool _ManualExtreme = false;
        /// <summary>
        /// This only switches automatic range tracking off or on. While it is on, SetScale is the
        /// way ranges are set.
        /// </summary>
        public bool ManualExtreme
        {
            get
            {
                return _ManualExtreme;
            }
            set
            {
                if (value != _ManualExtreme)
                {
                    _ManualExtreme = value;
                }
            }
        }
        #endregion
        #endregion
        #region Highlighted
        private bool _Highlighted;
        public bool Highlighted
        {
            get
            {
                return this._Highlighted;
            }
            set
            {
                if (this._Highlighted != value)
                {
                    this._Highlighted = value;
                    this.OnHighlightedChanged();
                }
                else if (value == true)
                {
                    this.Highlighted = false;
                    this.Highlighted = value;
                }
            }
        }
        private void OnHighlightedChanged()
        {
        }
        #endregion
        #endregion

        #region Collection

        private object SyncRoot = new object();
        private object SuppressEventsSyncRoot = new object();

        #region Point3DCollection
        private Point3DCollection<T1, T2, T3> Values;
        #endregion
        #region LinestateIndexPairCollection
        private LinestateIndexPairCollection Linestates;
        #endregion
        #endregion

        #region Extreme Values

        #region XExtreme
        private bool XExtremeHasChanged = false;
        private ValueRange _XExtreme;
        public ValueRange XExtreme
        {
            get
            {
                return _XExtreme;
            }
            private set
            {
                // A null range is replaced by an empty range, so readers of XExtreme never get
                // null.
                if (value == null) { value = new ValueRange(); }
                if (value != _XExtreme)
                {
                    _XExtreme = value;
                    OnXExtremeChanged();
                }
            }
        }
        private ValueRange _XConnectedRange;
        private ValueRange XConnectedRange
        {
            get
            {
                return _XConnectedRange;
            }
            set
            {
                if (value != _XConnectedRange)
                {
                    _XConnectedRange = value;
                    OnXConnectedRangeChanged();
                }
            }
        }
        private void OnXConnectedRangeChanged()
        {
            // The public extreme is the raw data range with scale and offset applied. Example: raw
            // 0..10 with scale 2 and offset 5 gives 5..25. Scale, offset and raw range changes all
            // pass through here, so the three stay consistent.
            XExtreme = (XConnectedRange * XScaleFactor) + XOffset;
        }
        public event EventHandler XExtremeChanged;
        private void OnXExtremeChanged()
        {
            // While a batch operation holds suppression, the change is only remembered, and
            // OnSupressEventsChanged raises it later. Without this, an axis would be notified
            // halfway through an update.
            if (SuppressEvents)
            {
                XExtremeHasChanged = true;
                return;
            }
            // notifies the axis that the xvalues are changed
            XExtremeChanged?.Invoke(this, EventArgs.Empty);
            XExtremeHasChanged = false;
        }
        #endregion
        #region YExtreme
        private bool YExtremeHasChanged = false;
        private ValueRange _YExtreme;
        public ValueRange YExtreme
        {
            get
            {
                return _YExtreme;
            }
            private set
            {
                if (value == null) { value = new ValueRange(); }
                if (value != _YExtreme)
                {
                    _YExtreme = value;
                    OnYExtremeChanged();
                }
            }
        }
        private ValueRange _YConnectedRange;
        private ValueRange YConnectedRange
        {
            get
            {
                return _YConnectedRange;
            }
            set
            {
                if (value != _YConnectedRange)
                {
                    _YConnectedRange = value;
                    OnYConnectedRangeChanged();
                }
            }
        }
        private void OnYConnectedRangeChanged()
        {
            YExtreme = (YConnectedRange * YScaleFactor) + YOffset;
        }
        public event EventHandler YExtremeChanged;
        private void OnYExtremeChanged()
        {
            if (SuppressEvents)
            {
                YExtremeHasChanged = true;
                return;
            }
            // notifies the axis that the yvalues are changed
            YExtremeChanged?.Invoke(this, EventArgs.Empty);
            YExtremeHasChanged = false;
        }
        #endregion
        #region ZExtreme
        private bool ZExtremeHasChanged = false;
        private ValueRange _ZExtreme;
        public ValueRange ZExtreme
        {
            get
            {
                return _ZExtreme;
            }
            private set
            {
                if (value == null) { value = new ValueRange(); }
                if (value != _ZExtreme)
                {
                    _ZExtreme = value;
                    OnZExtremeChanged();
                }
            }
        }
        public event EventHandler ZExtremeChanged;
        private void OnZExtremeChanged()
        {
            if (SuppressEvents)
            {
                ZExtremeHasChanged = true;
                return;
            }
            ZExtremeChanged?.Invoke(this, EventArgs.Empty);
            ZExtremeHasChanged = false;
        }
        private ValueRange _ZConnectedRange;
        private ValueRange ZConnectedRange
        {
            get
            {
                return _ZConnectedRange;
            }
            set
            {
                if (value != _ZConnectedRange)
                {
                    _ZConnectedRange = value;
                    OnZConnectedRangeChanged();
                }
            }
        }
        private void OnZConnectedRangeChanged()
        {
            ZExtreme = (ZConnectedRange * ZScaleFactor) + ZOffset;
        }
        #endregion

        #endregion

        #region events
        public event EventHandler<MouseEventArgs> MouseClicked;

        private void RaiseMouseClicked(MouseEventArgs args)
        {
            if (this.MouseClicked != null)
                this.MouseClicked(this, args);
        }

        /// <summary>
        /// query additional information of an chartpoint
        /// </summary>
        public event EventHandler<AdditionalInformationEventArgs> CollectAdditionalInformation;
        private AdditionalInformation _CollectAdditionalInformation(int index)
        {
            if (CollectAdditionalInformation != null)
            {
                AdditionalInformationEventArgs e = new AdditionalInformationEventArgs(index);
                CollectAdditionalInformation(this, e);
                return e.AdditionalInformation;
            }
            return null;
        }

        public event EventHandler DataChanged;
        #endregion

        #region Section "Convert and Calculation functions"
        private void InitCalculator()
        {
            XCalculator = GetCalculator(typeof(T1)) as ICalculator<T1>;
            YCalculator = GetCalculator(typeof(T2)) as ICalculator<T2>;
            ZCalculator = GetCalculator(typeof(T3)) as ICalculator<T3>;
            DoubleCalculator = new doubleCalculator() as ICalculator<double>;
        }
        private object GetCalculator(Type type)
        {
            if (type == typeof(ChartValue))
            {
                return new ChartValueCalculator();
            }
            if (type == typeof(bool))
            {
                return new boolCalculator();
            }
            if (type == typeof(sbyte))
            {
                return new sbyteCalculator();
            }
            if (type == typeof(short))
            {
                return new shortCalculator();
            }
            if (type == typeof(int))
            {
                return new intCalculator();
            }
            if (type == typeof(long))
            {
                return new longCalculator();
            }
            if (type == typeof(float))
            {
                return new floatCalculator();
            }
            if (type == typeof(double))
            {
                return new doubleCalculator();
            }
            if (type == typeof(byte))
            {
                return new byteCalculator();
            }
            if (type == typeof(ushort))
            {
                return new ushortCalculator();
            }
            if (type == typeof(uint))
            {
                return new uintCalculator();
            }
            if (type == typeof(ulong))
            {
                return new ulongCalculator();
            }
            if (type == typeof(DateTime))
            {
                return new timeCalculator();
            }
            // Any coordinate type not listed above makes InitCalculator, and so the constructor,
            // throw. A new value type needs its own calculator added here.
            throw new NotImplementedException("Calculater for Type " + type.Name + " not Implemented");
        }

        private void CalculateExtreme(Point3DCollection<T1, T2, T3> Values)
        {
            CalculateExtreme(Values.GetXValues(), Values.GetYValues(), Values.GetZValues(), true);
        }
        private void CalculateExtreme(IEnumerable<T1> XValues, IEnumerable<T2> YValues, IEnumerable<T3> ZValues, bool RefreshAll)
        {
            if (RefreshAll)
            {
                XConnectedRange = XValues.GetMinMax(XCalculator);
                YConnectedRange = YValues.GetMinMax(YCalculator);
                ZConnectedRange = ZValues.GetMinMax(ZCalculator);
            }
            else
            {
                XConnectedRange = ValueRange.GetExtreme(XConnectedRange, XValues.GetMinMax(XCalculator));
                YConnectedRange = ValueRange.GetExtreme(YConnectedRange, YValues.GetMinMax(YCalculator));
                ZConnectedRange = ValueRange.GetExtreme(ZConnectedRange, ZValues.GetMinMax(ZCalculator));
            }
        }
        private void CalculateExtreme(T1 XValue, T2 YValue, T3 ZValue)
        {
            XConnectedRange = ValueRange.GetExtreme(XConnectedRange, XCalculator.ToValueRangeItem(XValue));
            YConnectedRange = ValueRange.GetExtreme(YConnectedRange, YCalculator.ToValueRangeItem(YValue));
            ZConnectedRange = ValueRange.GetExtreme(ZConnectedRange, ZCalculator.ToValueRangeItem(ZValue));
        }


        private IEnumerable<ChartValue> ToChartValue(IEnumerable<object> Values)
        {
            foreach (var item in Values)
            {
                if (item != null)
                {
                    // Nulls are skipped, so the converted range can be shorter than its input.
                    yield return new ChartValue((ValueType)item, Type.GetTypeCode(item.GetType()));
                }
            }
        }
        private ChartValue ToChartValue(object value)
        {
            // Unlike the range version, a null value is not filtered here.
            return new ChartValue((ValueType)value, Type.GetTypeCode(value.GetType()));
        }
        #endregion
        #region Section "public functions"

        #region Rescale
        public void Rescale()
        {
            NeedResetValues = true;
        }
        #endregion

        #region SetScale
        public void SetScale(double XMin, double XMax, double YMin, double YMax, double ZMin, double ZMax)
        {
            try
            {
                lock (SyncRoot)
                {
                    // Suppression is switched on inside its own lock. The finally block switches
                    // it off again even if setting a range throws, so pending extreme events are
                    // never left stuck.
                    lock (SuppressEventsSyncRoot)
                    {
                        SuppressEvents = true;
                    }
                    // Each assignment recomputes the matching public extreme. Events are held back
                    // until the finally block, so all three axes are updated before anyone is
                    // told.
                    XConnectedRange = new ValueRange(XMin, XMax);
                    YConnectedRange = new ValueRange(YMin, YMax);
                    ZConnectedRange = new ValueRange(ZMin, ZMax);
                }
            }
            finally
            {
                lock (SuppressEventsSyncRoot)
                {
                    SuppressEvents = false;
                }
            }
        }
        #endregion

        #region Add
        /// <summary>
        /// Adds a new point with a optional linestate
        /// Sameparameter as Add(T1 XValue, T2 YValue, T3 ZValue, TimeSpan TimeValue, params Linestate[] Lsts)
        /// </summary>
        public void Add(object XValue, object YValue, object ZValue, long TimeValue, params Linestate[] lsts)
        {
            if (XValue is T1)
            {
                T1 TypedX = (T1)XValue;
                if (YValue is T2)
                {
                    T2 TypedY = (T2)YValue;
                    if (ZValue is T3)
                    {
                        T3 TypedZ = (T3)ZValue;
                        Add(TypedX, TypedY, TypedZ, TimeValue, lsts);
                        return;
                    }
                }
            }
            // Only one mismatched coordinate is converted per call. The recursive call then
            // converts the next one until all three match the typed overload. If a value matches
            // neither its type nor the ChartValue path, the point is ignored.
            if (typeof(T1) == typeof(ChartValue) && !(XValue is T1))
            {
                Add(ToChartValue(XValue), YValue, ZValue, TimeValue, lsts);
                return;
            }
            if (typeof(T2) == typeof(ChartValue) && !(YValue is T2))
            {
                Add(XValue, ToChartValue(YValue), ZValue, TimeValue, lsts);
                return;
            }
            if (typeof(T3) == typeof(ChartValue) && !(ZValue is T3))
            {
                Add(XValue, YValue, ToChartValue(ZValue), TimeValue, lsts);
            }
        }
        /// <summary>
        /// Adds a new point with a optional linestate
        /// </summary>
        public void Add(T1 XValue, T2 YValue, T3 ZValue, long TimeValue, params Linestate[] lsts)
        {
            try
            {
                lock (SyncRoot)
                {
                    //  events are called after the data is added
                    lock (SuppressEventsSyncRoot)
                    {
                        SuppressEvents = true;
                    }

                    // if already point are inserted or deleted then add will have no effect so the next time we must recalculate all
                    if (RemoveEndCount > 0) { NeedResetValues = true; }

                    // recalculation of the extreme values
                    if (!ManualExtreme)
                    {
                        // In manual mode the extremes are left as they were set by SetScale;
                        // otherwise the range only grows to include the new point.
                        CalculateExtreme(XValue, YValue, ZValue);
                    }

                    Values.Add(XValue, YValue, ZValue, TimeValue);

                    // addition of the linestates
                    Linestates.Add(new LinestateIndexPair(0, lsts), 1);

                    // if the last calculation is to clear not to redraw
                    if (!NeedResetValues)
                    {
                        // save of the first point added to use it later for the SetValues procedure
                        if (AddCount == 0)
                        {
                            // Only the first point of a run of adds is remembered. SetValuesAdd
                            // walks AddCount items forward from it, so it must not be overwritten
                            // by later adds.
                            AddStartElement = Values.Last;
                        }
                        // count of the points added
                        AddCount++;
                        // this function wont redraw the points since it is done with the SetValues procedure
                    }
                }
            }
            finally
            {
                lock (SuppressEventsSyncRoot)
                {
                    SuppressEvents = false;
                }
                if (this.DataChanged != null)
                {
                    this.DataChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Add a bunch of points and linestates to the rear of the current list
        /// Same parameter as AddRange(IEnumerable<Time> xRange, IEnumerable<double> yRange, IEnumerable<TimeSpan> TimeRange, LinestateIndexPair[] LstIP = null)
        /// </summary>
        public void AddRange(object xRange, object yRange, object zRange, IEnumerable<Int64> TimeRange, LinestateIndexPair[] LstIP = null)
        {
            if (xRange is IEnumerable<T1> Xtyped)
            {
                if (yRange is IEnumerable<T2> Ytyped)
                {
                    if (zRange is IEnumerable<T3> Ztyped)
                    {
                        AddRange(Xtyped, Ytyped, Ztyped, TimeRange, LstIP);
                        return;
                    }
                }
            }
            if (xRange is IEnumerable<object> Xobjects)
            {
                if (typeof(T1) == typeof(ChartValue))
                {
                    AddRange(ToChartValue(Xobjects), yRange, zRange, TimeRange, LstIP);
                    return;
                }
                // Elements that are not of type T1 are silently dropped by OfType, so the X range
                // can become shorter than the Y, Z or time ranges.
                AddRange(Xobjects.OfType<T1>(), yRange, zRange, TimeRange, LstIP);
                return;
            }
            if (yRange is IEnumerable<object> Yobjects)
            {
                if (typeof(T2) == typeof(ChartValue))
                {
                    AddRange(xRange, ToChartValue(Yobjects), zRange, TimeRange, LstIP);
                    return;
                }
                AddRange(xRange, Yobjects.OfType<T2>(), zRange, TimeRange, LstIP);
                return;
            }
            if (zRange is IEnumerable<object> Zobjects)
            {
                if (typeof(T3) == typeof(ChartValue))
                {
                    AddRange(xRange, yRange, ToChartValue(Zobjects), TimeRange, LstIP);
                    return;
                }
                AddRange(xRange, yRange, Zobjects.OfType<T3>(), TimeRange, LstIP);
                return;
            }
        }

        public void AddRange(IEnumerable<T1> xRange, IEnumerable<T2> yRange, IEnumerable<T3> zRange, IEnumerable<Int64> TimeRange, LinestateIndexPair[] LstIP = null)
        {
            try
            {
                lock (SyncRoot)
                {
                    //  events are called after the data is added
                    lock (SuppressEventsSyncRoot)
                    {
                        SuppressEvents = true;
                    }

                    // if already point are inserted or deleted then add will have no effect so the next time we must recalculate all
                    if (RemoveEndCount > 0) { NeedResetValues = true; }

                    // saves the previous pointcount
                    int LastCount = Count;

                    // recalculation of the extreme values.
                    if (!ManualExtreme)
                    {
                        // Passing false widens the current range instead of recomputing it, so the
                        // cost depends only on the new items and not on the whole series.
                        CalculateExtreme(xRange, yRange, zRange, false);
                    }

                    // adds the points to the value collection
                    var r = Values.AddRange(xRange, yRange, zRange, TimeRange);

                    // if lineslates are defined then add the new lineratessto the collection
                    if (LstIP != null)
                    {
                        // The linestate pairs are spread over the number of points really added.
                        Linestates.AddRange(LstIP, Count - LastCount);
                    }

                    // if the last calculation is to clear not to redraw
                    if (!NeedResetValues)
                    {
                        // save of the first point added to use it later for the SetValues procedure
                        if (AddCount == 0)
                        {
                            AddStartElement = r;
                        }
                        // count of the points added
                        AddCount += Count - LastCount;
                        // this function wont redraw the points since it is done with the SetValues procedure
                    }
                }
            }
            finally
            {
                lock (SuppressEventsSyncRoot)
                {
                    SuppressEvents = false;
                }
                if (this.DataChanged != null)
                {
                    this.DataChanged(this, EventArgs.Empty);
                }
            }
        }
        #endregion
        #region Insert
        /// <summary>
        /// Inserts a point with a optional linestate in front of the existing points
        /// Same parameter as Insert(T1 XValue, T2 YValue, T3 ZValue, TimeSpan TimeValue, params Linestate[] Lsts)
        /// </summary>
        public void Insert(object XValue, object YValue, object ZValue, long TimeValue, params Linestate[] lsts)
        {
            if (XValue is T1)
            {
                T1 TypedX = (T1)XValue;
                if (YValue is T2)
                {
                    T2 TypedY = (T2)YValue;
                    if (ZValue is T3)
                    {
                        T3 TypedZ = (T3)ZValue;
                        Insert(TypedX, TypedY, TypedZ, TimeValue, lsts);
                        return;
                    }
                }
            }
            if (typeof(T1) == typeof(ChartValue) && !(XValue is T1))
            {
                Insert(ToChartValue(XValue), YValue, ZValue, TimeValue, lsts);
                return;
            }
            if (typeof(T2) == typeof(ChartValue) && !(YValue is T2))
            {
                Insert(XValue, ToChartValue(YValue), ZValue, TimeValue, lsts);
                return;
            }
            if (typeof(T3) == typeof(ChartValue) && !(ZValue is T3))
            {
                Insert(XValue, YValue, ToChartValue(ZValue), TimeValue, lsts);
            }
        }
        /// <summary>
        /// Inserts a point with a optional linestate in front of the existing points
        /// </summary>
        public void Insert(T1 XValue, T2 YValue, T3 ZValue, long TimeValue, params Linestate[] lsts)
        {
            try
            {
                lock (SyncRoot)
                {
                    //  events are called after the data is added
                    lock (SuppressEventsSyncRoot)
                    {
                        SuppressEvents = true;
                    }

                    // if already point are inserted or deleted then add will have no effect so the next time we must recalculate all
                    if (RemoveBeginCount > 0) { NeedResetValues = true; }

                    // recalculation of the extreme values
                    if (!ManualExtreme)
                    {
                        CalculateExtreme(XValue, YValue, ZValue);
                    }

                    Values.Insert(XValue, YValue, ZValue, TimeValue);

                    // addition of the linestates
                    Linestates.Insert(new LinestateIndexPair(0, lsts), 1);

                    // if the last calculation is to clear not to redraw
                    if (!NeedResetValues)
                    {
                        // save of the first point added to use it later for the SetValues procedure
                        if (InsertCount == 0)
                        {
                            // The current first element is the newest inserted point.
                            // SetValuesInsert later reads InsertCount items starting from
                            // Values.First.
                            InsertEndElement = Values.First;
                        }
                        // count of the points added
                        InsertCount++;
                        // this function wont redraw the points since it is done with the SetValues procedure
                    }
                }
            }
            finally
            {
                lock (SuppressEventsSyncRoot)
                {
                    SuppressEvents = false;
                }
                if (this.DataChanged != null)
                {
                    this.DataChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Add a bunch of points and linestates to the begining of the current list
        /// sameparameter as InsertRange(IEnumerable<Time> xRange, IEnumerable<double> yRange, IEnumerable<TimeSpan> TimeRange, LinestateIndexPair[] LstIP = null)
        /// </summary>
        /// <param name="xRange"></param>
        /// <param name="yRange"></param>
        /// <param name="TimeRange"></param>
        public void InsertRange(object xRange, object yRange, object zRange, IEnumerable<Int64> TimeRange, LinestateIndexPair[] LstIP = null)
        {
            if (xRange is IEnumerable<T1> Xtyped)
            {
                if (yRange is IEnumerable<T2> Ytyped)
                {
                    if (zRange is IEnumerable<T3> Ztyped)
                    {
                        InsertRange(Xtyped, Ytyped, Ztyped, TimeRange, LstIP);
                        return;
                    }
                }
            }
            if (xRange is IEnumerable<object> Xobjects)
            {
                if (typeof(T1) == typeof(ChartValue))
                {
                    InsertRange(ToChartValue(Xobjects), yRange, zRange, TimeRange, LstIP);
                    return;
                }
                InsertRange(Xobjects.OfType<T1>(), yRange, zRange, TimeRange, LstIP);
                return;
            }
            if (yRange is IEnumerable<object> Yobjects)
            {
                if (typeof(T2) == typeof(ChartValue))
                {
                    InsertRange(xRange, ToChartValue(Yobjects), zRange, TimeRange, LstIP);
                    return;
                }
                InsertRange(xRange, Yobjects.OfType<T2>(), zRange, TimeRange, LstIP);
                return;
            }
            if (zRange is IEnumerable<object> Zobjects)
            {
                if (typeof(T3) == typeof(ChartValue))
                {
                    InsertRange(xRange, yRange, ToChartValue(Zobjects), TimeRange, LstIP);
                    return;
                }
                InsertRange(xRange, yRange, Zobjects.OfType<T3>(), TimeRange, LstIP);
                return;
            }
        }
        public void InsertRange(IEnumerable<T1> xRange, IEnumerable<T2> yRange, IEnumerable<T3> zRange, IEnumerable<Int64> TimeRange, LinestateIndexPair[] LstIP = null)
        {
            try
            {
                lock (SyncRoot)
                {
                    //  events are called after the data is added
                    lock (SuppressEventsSyncRoot)
                    {
                        SuppressEvents = true;
                    }

                    // if already point are inserted or deleted then add will have no effect so the next time we must recalculate all
                    if (RemoveBeginCount > 0) { NeedResetValues = true; }

                    // saves the previous pointcount
                    int LastCount = Count;

                    // recalculation of the extreme values
                    if (!ManualExtreme)
                    {
                        CalculateExtreme(xRange, yRange, zRange, false);
                    }

                    // adds the points to the value collection
                    var r = Values.InsertRange(xRange, yRange, zRange, TimeRange);

                    // if lineslates are defined then add the new lineratessto the collection
                    if (LstIP != null)
                    {
                        Linestates.InsertRange(LstIP, Count - LastCount);
                    }

                    // if the last calculation is to clear not to redraw
                    if (!NeedResetValues)
                    {
                        // save of the first point added to use it later for the SetValues procedure
                        if (AddCount == 0)
                        {
                            // The first element returned by the range insert is remembered for the
                            // incremental insert path.
                            InsertEndElement = r;
                        }
                        // count of the points added
                        InsertCount += Count - LastCount;
                        // this function wont redraw the points since it is done with the SetValues procedure
                    }
                }
            }
            finally
            {
                lock (SuppressEventsSyncRoot)
                {
                    SuppressEvents = false;
                }
                if (this.DataChanged != null)
                {
                    this.DataChanged(this, EventArgs.Empty);
                }
            }
        }
        #endregion
        #region Remove
        #region ClearValues
        public void ClearValues()
        {
            try
            {
                lock (SyncRoot)
                {
                    //  events are called after the data is added
                    lock (SuppressEventsSyncRoot)
                    {
                        SuppressEvents = true;
                    }

                    // removes all points from the list
                    Values.ClearValues();

                    // removes all linestates from the list
                    Linestates.Clear();

                    // resets the border values
                    XConnectedRange = new ValueRange();
                    YConnectedRange = new ValueRange();
                    ZConnectedRange = new ValueRange();

                    // signalizes a total redraw of the graph series
                    NeedResetValues = true;
                }
            }
            finally
            {
                lock (SuppressEventsSyncRoot)
                {
                    SuppressEvents = false;
                }
                if (this.DataChanged != null)
                {
                    this.DataChanged(this, EventArgs.Empty);
                }
            }
        }
        #endregion
        public void RemoveFirst()
        {
            // the first point is removed
            RemoveBeginRange(1);
        }
        /// <summary>
        /// Removes the indicated number of points beginning from the first
        /// </summary>
        /// <param name="Count">Number of points to delete</param>
        public void RemoveBeginRange(int Count)
        {
            // A zero or negative count removes nothing and raises no DataChanged.
            if (Count <= 0) { return; }
            // Removing as many points as exist, or more, is done as a full clear, which also
            // resets the extremes and forces a redraw.
            if (Count >= this.Count) { ClearValues(); return; }
            int RemovedCount = Count;

            try
            {
                lock (SyncRoot)
                {
                    //  events are called after the data is added
                    lock (SuppressEventsSyncRoot)
                    {
                        SuppressEvents = true;
                    }
                    // if a total recalculation is needed just remove the points
                    if (NeedResetValues)
                    {
                        Values.RemoveBeginRange(Count);
                    }
                    else
                    {
                        // remove the points
                        // the valuecollection will optimize the number of points removed if some points are not even already added
                        Values.RemoveBeginRange(Count);
                        // If fewer points remain than are waiting to be appended, some of those
                        // pending points have themselves been removed. The incremental add can no
                        // longer be matched to the series, so everything is redrawn.
                        if (this.Count < AddCount)
                        {
                            NeedResetValues = true;
                        }
                        // calculating how many points are removed in this range
                        // if some points already inserted are also deleted, then decrease this count
                        // if some points added in this step or some steps before are removed to then some points are removed from the points which were not added yet
                        // that gonna be the new count of pointsto be removed from the visual output
                        if (InsertCount <= Count)
                        {
                            Count -= InsertCount;
                            InsertCount = 0;
                            InsertEndElement = null;
                            RemoveBeginCount += Count;
                        }
                        else
                        {
                            InsertCount -= Count;
                        }
                    }
                    // remove the correct linestates
                    Linestates.TrimStart(RemovedCount);

                    // recalculates the extremevalues
                    if (!ManualExtreme)
                    {
                        // Removing points can shrink the range, which cannot be done
                        // incrementally, so the extremes are rebuilt from every remaining value.
                        CalculateExtreme(Values);
                    }

                    // draws the new graph via SetValues
                }
            }
            finally
            {
                lock (SuppressEventsSyncRoot)
                {
                    SuppressEvents = false;
                }
                if (this.DataChanged != null)
                {
                    this.DataChanged(this, EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// Removes Points listed before the specified Timestamp
        ///  RemoveTimestamp:
        ///             true    then remove also all points with Timestamp TimeSpan value
        ///             false   then remove no point with Timestamp TimeSpan value
        /// </summary>
        public void RemoveBeginRange(Int64 Timestamp, bool RemoveTimestamp)
        {
            // Adding 1 to the timestamp moves the cut past points whose time equals Timestamp, so
            // those points are removed as well.
            RemoveBeginRange(Values.GetSmallerAmmount((RemoveTimestamp) ? Timestamp + 1 : Timestamp));
        }
        /// <summary>
        /// Removes the indicated number of points beginning from the last
        /// </summary>
        public void RemoveEndRange(int Count)
        {
            if (Count <= 0) { return; }
            if (Count >= this.Count) { ClearValues(); return; }

            try
            {
                lock (SyncRoot)
                {
                    //  events are called after the data is added
                    lock (SuppressEventsSyncRoot)
                    {
                        SuppressEvents = true;
                    }
                    // if a total recalculation is needed just remove the points
                    if (NeedResetValues)
                    {
                        Values.RemoveEndRange(Count);
                    }
                    else
                    {
                        // remove the points
                        // the valuecollection will optimize the number of points removed if some points are not even already added
                        Values.RemoveEndRange(Count);
                        // Mirror of the begin case: the remaining points no longer cover the
                        // pending inserts, so an incremental update is abandoned.
                        if (this.Count < InsertCount)
                        {
                            NeedResetValues = true;
                        }
                        // calculating how many points are removed in this range
                        // if some points already inserted are also deleted, then decrease this count
                        // if some points added in this step or some steps before are removed to then some points are removed from the points which were not added yet
                        // that gonna be the new count of pointsto be removed from the visual output
                        if (AddCount <= Count)
                        {
                            Count -= AddCount;
                            AddCount = 0;
                            AddStartElement = null;
                            RemoveEndCount += Count;
                        }
                        else
                        {
                            AddCount -= Count;
                        }
                    }

                    // remove the correct linestates
                    Linestates.TrimEnd(this.Count);

                    // recalculates the extremevalues
                    if (!ManualExtreme)
                    {
                        CalculateExtreme(Values);
                    }

                    // draws the new graph via SetValues
                }
            }
            finally
            {
                lock (SuppressEventsSyncRoot)
                {
                    SuppressEvents = false;
                }
                if (this.DataChanged != null)
                {
                    this.DataChanged(this, EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// Removes Points listed after the specified Timestamp
        ///  RemoveTimestamp:
        ///             true    then remove also all points with Timestamp TimeSpan value
        ///             false   then remove no point with Timestamp TimeSpan value
        /// </summary>
        public void RemoveEndRange(Int64 Timestamp, bool RemoveTimestamp)
        {
            // Subtracting 1 lets points whose time equals Timestamp be counted among those to
            // remove.
            RemoveEndRange(Values.GetGreaterAmmount((RemoveTimestamp) ? Timestamp - 1 : Timestamp));
        }
        /// <summary>
        /// Deletes the last point of the list
        /// </summary>
        public void RemoveLast()
        {
            RemoveEndRange(1);
        }
        #endregion
        #region SetValues
        /// <summary>
        /// Updates the points in the visual representation to output the changed points list
        /// </summary>
        public void SetValues(bool noInvalidation = false)
        {
            lock (SyncRoot)
            {
                // cancel this procedure if the graph is not visible, no axis are associated and no series is defined
                if ((Series == null) || (!Visible) || (XAxis == null) || (YAxis == null) || (ZAxis == null)) { return; }

                // if the Axis has changed or the points are changed then a total recalculation of the visual representation must be done
                if (NeedResetValues)
                {
                    SetValuesResetAll(noInvalidation);
                    // This is cleared only after a complete rebuild, so a reset requested earlier
                    // is never lost.
                    NeedResetValues = false;
                }
                else
                {
                    // if the deleted points or the inserted points are not removed then the visual representation remove all points which were associated to the deleted points
                    if (RemoveBeginCount > 0 || RemoveEndCount > 0)
                    {
                        Series.RemoveValues(RemoveBeginCount, RemoveEndCount);
                        RemoveBeginCount = 0;
                        RemoveEndCount = 0;
                    }

                    // if there are some points added then a recalculation of the only the new points is needed
                    if (AddCount > 0)
                    {
                        SetValuesAdd();
                    }

                    // if there are some points inserted then a recalculation of the the new points is needed
                    if (InsertCount > 0)
                    {
                        SetValuesInsert();
                    }
                }
            }
        }

        /// <summary>
        /// Does a full recalculation of every pixel!!
        /// </summary>
        private void SetValuesResetAll(bool noInvalidate = false)
        {
            Series.ClearValues(noInvalidate);
            // The series is cleared even when there are no points, so an empty collection leaves
            // an empty plot.
            if (Values.Count > 0)
            {
                // creating the border values for the steps
                CalculateBorders(out double XFactor, out double YFactor, out double ZFactor, out ValueRange XRange, out ValueRange YRange, out ValueRange ZRange);

                // converting the value to the visual represantation(double to float Value, Point3DF[])
                Point3DF[] FloatValues = TransformPoints(XFactor, YFactor, ZFactor, this.Values.First, this.Values.Count, XRange, YRange, ZRange, out var ZeroPoint);

                //setting the ZeroPoint for the axis: Value 0 for the time not the amount of seconds ago
                Series.ZeroPoint = ZeroPoint;

                // setting the values of the visual representation
                Series.AddValueRange(FloatValues, this.Linestates.ToArray());

                // scaling the visual representation
                Point3DF[] ScaledMinMax = GetScaledMinMax(XFactor, YFactor, ZFactor, XRange, YRange, ZRange);
                Series.SetMinMax(ScaledMinMax[0], ScaledMinMax[1]);
            }
            // reset the insert and add state => total recalculation for the next step not necessary 
            AddStartElement = null;
            InsertEndElement = null;
            InsertCount = 0;
            AddCount = 0;
            RemoveBeginCount = 0;
            RemoveEndCount = 0;
        }
        /// <summary>
        /// Adds the points to the visual representation of the graph instead of recalculating all of them
        /// </summary>
        private void SetValuesAdd()
        {
            // Creating the border values for the steps
            CalculateBorders(out double XFactor, out double YFactor, out double ZFactor, out ValueRange XRange, out ValueRange YRange, out ValueRange ZRange);

            // converting the value to the visual represantation(double to float Value, Point[])
            Point3DF[] FloatValues = TransformPoints(XFactor, YFactor, ZFactor, AddStartElement, AddCount, XRange, YRange, ZRange, out var ZeroPoint);

            //setting the ZeroPoint for the axis: Value 0 for the time not the amount of seconds ago
            Series.ZeroPoint = ZeroPoint;

            // setting the values of the visual representation
            Series.AddValueRange(FloatValues, this.Linestates.GetSubRange(this.Count - AddCount, AddCount).ToArray());

            // scaling the visual representation
            Point3DF[] ScaledMinMax = GetScaledMinMax(XFactor, YFactor, ZFactor, XRange, YRange, ZRange);
            Series.SetMinMax(ScaledMinMax[0], ScaledMinMax[1]);
            // reset the add-state => total recalculation for the next step not necessary 
            AddStartElement = null;
            AddCount = 0;
        }
        /// <summary>
        /// Insert the points to the visual representation of the graph instead of recalculating all
        /// </summary>
        private void SetValuesInsert()
        {
            // Creating the border values for the steps
            CalculateBorders(out double XFactor, out double YFactor, out double ZFactor, out ValueRange XRange, out ValueRange YRange, out ValueRange ZRange);

            // converting the value to the visual represantation(double to float Value, Point[])
            Point3DF[] FloatValues = TransformPoints(XFactor, YFactor, ZFactor, this.Values.First, this.InsertCount, XRange, YRange, ZRange, out var ZeroPoint);
            //setting the ZeroPoint for the axis: Value 0 for the time not the amount of seconds ago
            Series.ZeroPoint = ZeroPoint;
            // setting the values of the visual representation
            Series.InsertValueRange(FloatValues, this.Linestates.GetSubRange(0, this.InsertCount).ToArray());

            // scaling the visual representation
            Point3DF[] ScaledMinMax = GetScaledMinMax(XFactor, YFactor, ZFactor, XRange, YRange, ZRange);
            Series.SetMinMax(ScaledMinMax[0], ScaledMinMax[1]);
            // reset the add-state => total recalculation for the next step not necessary 
            InsertEndElement = null;
            InsertCount = 0;
        }

        /// <summary>
        /// Calculate the visible interval of the different axis and scale them within 10000 pixel to verify maximal precision
        /// </summary>
        private void CalculateBorders(out double xFactor, out double yFactor, out double zFactor, out ValueRange XRange, out ValueRange YRange, out ValueRange ZRange)
        {
            // The range is taken from the axis display range if set, otherwise from this graph's
            // extreme, and otherwise it stays 0..0.
            XRange = new ValueRange(0, 0);
            if (!this.XAxis.DisplayRange.Empty)
            {
                XRange = this.XAxis.DisplayRange;
            }
            else if (!this.XExtreme.Empty)
            {
                XRange = this.XExtreme;
            }

            // A zero-width range would divide by zero, so it is treated as width 1. A single
            // repeated value then maps with factor 10000.
            if (XRange.Difference.ExplicitDouble == 0.0)
            {
                xFactor = CANVAS_DATA_RANGE / 1;
            }
            else
            {
                xFactor = CANVAS_DATA_RANGE / XRange.Difference.ExplicitDouble;
            }


            YRange = new ValueRange(0, 0);
            if (!this.YAxis.DisplayRange.Empty)
            {
                YRange = this.YAxis.DisplayRange;
            }
            else if (!this.YExtreme.Empty)
            {
                YRange = this.YExtreme;
            }

            if (YRange.Difference.ExplicitDouble == 0.0)
            {
                yFactor = CANVAS_DATA_RANGE / 1;
            }
            else
            {
                yFactor = CANVAS_DATA_RANGE / YRange.Difference.ExplicitDouble;
            }


            ZRange = new ValueRange(0, 0);
            if (!this.ZAxis.DisplayRange.Empty)
            {
                ZRange = this.ZAxis.DisplayRange;
            }
            else if (!this.ZExtreme.Empty)
            {
                ZRange = this.ZExtreme;
            }

            if (ZRange.Difference.ExplicitDouble == 0.0)
            {
                zFactor = CANVAS_DATA_RANGE / 1;
            }
            else
            {
                zFactor = CANVAS_DATA_RANGE / ZRange.Difference.ExplicitDouble;
            }
        }
        /// <summary>
        /// Calculates the visible points of a range of points
        /// </summary>
        private Point3DF[] TransformPoints(double XFactor, double YFactor, double ZFactor, Point3DItem<T1, T2, T3> StartItem, int Count, ValueRange XRange, ValueRange YRange, ValueRange ZRange, out Point3DF ZeroPoint)
        {
            // if there are no points to calculate a empty array is returned
            ZeroPoint = new Point3DF();
            // This early return protects the do-while below, which always transforms at least one
            // item. Callers must pass a non-null StartItem whenever Count is above zero.
            if (Count == 0) { return new Point3DF[0]; }

            // creates a empty array with the number of points
            Point3DF[] Points = new Point3DF[Count];

            // function calculates the x value for every time value
            FloatXCalculateDeleagate XCalculateFunc;
            // checks if the axis is normal or a logarithmic axis
            if (XAxis.Logarithmic)
            {
                // a logarithmic axis does not have a zero value so it is beginning with the min Value ( in visual representation it is set to 0f)
                ZeroPoint.X = 0f;
                // XAxis has a inverted view
                if (XAxis.Inverted)
                {
                    //creating function to calculate the visual representation for this axis
                    // the max value of the interval is defining the 0-value of the visual representation
                    XCalculateFunc = (T1 x) => XCalculator.TransformLogValue(x
                                                                            , -XFactor
                                                                            , XRange.Max.ExplicitDouble
                                                                            , XScaleFactor
                                                                            , XOffset
                                                                            , XBitMask);
                }
                else
                {
                    //creating function to calculate the visual representation for this axis
                    // the min value of the interval is defining the 0-value of the visual representation
                    XCalculateFunc = (T1 x) => XCalculator.TransformLogValue(x
                                                                            , +XFactor
                                                                            , XRange.Min.ExplicitDouble
                                                                            , XScaleFactor
                                                                            , XOffset
                                                                            , XBitMask);
                }
            }
            else
            {
                // a non logarithmic axis does have a zero value (negative values are not set to 0)
                ZeroPoint.X = (float)(XRange.Min.Negative * XFactor);
                if (XAxis.Inverted)
                {
                    //creating function to calculate the visual representation for this axis
                    // the 0 value of the exis is calculated to the value zero, so the negative values are considerated
                    XCalculateFunc = (T1 x) => XCalculator.TransformValue(x
                                                                         , -XFactor
                                                                         , XRange.Max - new ValueRangeItem(XOffset)
                                                                         , XScaleFactor
                                                                         , XBitMask);
                }
                else
                {
                    //creating function to calculate the visual representation for this axis
                    // the 0 value of the exis is calculated to the value zero, so the negative values are considerated
                    XCalculateFunc = (T1 x) => XCalculator.TransformValue(x
                                                                         , XFactor
                                                                         , XRange.Min - new ValueRangeItem(XOffset)
                                                                         , XScaleFactor
                                                                         , XBitMask);
                }
            }


            // see XCalculateFunc above
            FloatYCalculateDeleagate YCalculateFunc;
            if (YAxis.Logarithmic)
            {
                ZeroPoint.Y = 0f;
                if (YAxis.Inverted)
                {
                    YCalculateFunc = (T2 x) => YCalculator.TransformLogValue(x
                                                                            , -YFactor
                                                                            , YRange.Max.ExplicitDouble
                                                                            , YScaleFactor
                                                                            , YOffset
                                                                            , YBitMask);
                }
                else
                {
                    YCalculateFunc = (T2 x) => YCalculator.TransformLogValue(x
                                                                            , +YFactor
                                                                            , YRange.Min.ExplicitDouble
                                                                            , YScaleFactor
                                                                            , YOffset
                                                                            , YBitMask);
                }
            }
            else
            {
                ZeroPoint.Y = (float)(YRange.Min.Negative * YFactor);
                if (YAxis.Inverted)
                {
                    YCalculateFunc = (T2 x) => YCalculator.TransformValue(x
                                                                         , -YFactor
                                                                         , YRange.Max - new ValueRangeItem(YOffset)
                                                                         , YScaleFactor
                                                                         , YBitMask);
                }
                else
                {
                    YCalculateFunc = (T2 x) => YCalculator.TransformValue(x
                                                                         , +YFactor
                                                                         , YRange.Min - new ValueRangeItem(YOffset)
                                                                         , YScaleFactor
                                                                         , YBitMask);
                }
            }


            // see XCalculateFunc above
            FloatZCalculateDeleagate ZCalculateFunc;
            if (ZAxis.Logarithmic)
            {
                ZeroPoint.Z = 0f;
                if (ZAxis.Inverted)
                {
                    ZCalculateFunc = (T3 x) => ZCalculator.TransformLogValue(x
                                                                            , -ZFactor
                                                                            , ZRange.Max.ExplicitDouble
                                                                            , ZScaleFactor
                                                                            , ZOffset
                                                                            , ZBitMask);
                }
                else
                {
                    ZCalculateFunc = (T3 x) => ZCalculator.TransformLogValue(x
                                                                            , +ZFactor
                                                                            , ZRange.Min.ExplicitDouble
                                                                            , ZScaleFactor
                                                                            , ZOffset
                                                                            , ZBitMask);
                }
            }
            else
            {
                ZeroPoint.Z = (float)(ZRange.Min.Negative * ZFactor);
                if (ZAxis.Inverted)
                {
                    ZCalculateFunc = (T3 x) => ZCalculator.TransformValue(x
                                                                         , -ZFactor
                                                                         , ZRange.Max - new ValueRangeItem(ZOffset)
                                                                         , ZScaleFactor
                                                                         , ZBitMask);
                }
                else
                {
                    ZCalculateFunc = (T3 x) => ZCalculator.TransformValue(x
                                                                         , +ZFactor
                                                                         , ZRange.Min - new ValueRangeItem(ZOffset)
                                                                         , ZScaleFactor
                                                                         , ZBitMask);
                }
            }

            // because inverting is defined by setting a negative value instead of reflection the 0 value must be subtracted of the maximum value
            if (XAxis.Inverted)
            {
                ZeroPoint.X = CANVAS_DATA_RANGE - ZeroPoint.X;
            }

            if (YAxis.Inverted)
            {
                ZeroPoint.Y = CANVAS_DATA_RANGE - ZeroPoint.Y;
            }

            if (ZAxis.Inverted)
            {
                ZeroPoint.Z = CANVAS_DATA_RANGE - ZeroPoint.Z;
            }

            Point3DItem<T1, T2, T3> Item = StartItem;
            int index = 0;
            do
            {
                //calculates the X, Y and Z visual representation for every point and add the results to the result array
                Points[index].X = XCalculateFunc(Item.X);
                Points[index].Y = YCalculateFunc(Item.Y);
                Points[index].Z = ZCalculateFunc(Item.Z);
                index++;
                Item = Item.Next;
            }
            while ((Item != null) && (index < Count));
            return Points;
        }

        private Point3DF[] GetScaledMinMax(double XFactor, double YFactor, double ZFactor, ValueRange XRange, ValueRange YRange, ValueRange ZRange)
        {
            // there are some function to calculate the min and max values of the different axis
            FloatDoubleCalculater XDoubleCalculaterFunc = SelectDoubleCalculater(XAxis, XFactor, XRange, 1, 0, UInt64.MaxValue);
            FloatDoubleCalculater YDoubleCalculaterFunc = SelectDoubleCalculater(YAxis, YFactor, YRange, 1, 0, UInt64.MaxValue);
            FloatDoubleCalculater ZDoubleCalculaterFunc = SelectDoubleCalculater(ZAxis, ZFactor, ZRange, 1, 0, UInt64.MaxValue);

            // the min and max value are stored in an point3DF array like => minX, minY, minZ, maxX, maxY, maxZ
            Point3DF[] Result = new Point3DF[2];
            Result[0].X = XDoubleCalculaterFunc(XExtreme.Min.ExplicitDouble);
            Result[0].Y = YDoubleCalculaterFunc(YExtreme.Min.ExplicitDouble);
            Result[0].Z = ZDoubleCalculaterFunc(ZExtreme.Min.ExplicitDouble);
            Result[1].X = XDoubleCalculaterFunc(XExtreme.Max.ExplicitDouble);
            Result[1].Y = YDoubleCalculaterFunc(YExtreme.Max.ExplicitDouble);
            Result[1].Z = ZDoubleCalculaterFunc(ZExtreme.Max.ExplicitDouble);
            return Result;
        }

        /// <summary>
        /// creates the correct calculation function for the given axis
        /// </summary>
        private FloatDoubleCalculater SelectDoubleCalculater(I3DAxis Axis, double Factor, ValueRange Range, double ScaleFactor, double Offset, UInt64 BitMask)
        {
            if (Axis.Logarithmic)
            {
                if (Axis.Inverted)
                {
                    // the max value defines the 0 value of the axis
                    return (double x) => DoubleCalculator.TransformLogValue(x
                                                                           , -Factor
                                                                           , Range.Max.ExplicitDouble
                                                                           , ScaleFactor
                                                                           , Offset
                                                                           , BitMask);
                }
                // the min value defines the 0 value of the axis
                return (double x) => DoubleCalculator.TransformLogValue(x
                                                                       , +Factor
                                                                       , Range.Min.ExplicitDouble
                                                                       , ScaleFactor
                                                                       , Offset
                                                                       , BitMask);
            }
            else
            {
                if (Axis.Inverted)
                {
                    return (double x) => DoubleCalculator.TransformValue(x
                                                                        , -Factor
                                                                        , Range.Max - new ValueRangeItem(Offset)
                                                                        , ScaleFactor
                                                                        , BitMask);
                }
                return (double x) => DoubleCalculator.TransformValue(x
                                                                    , +Factor
                                                                    , Range.Min - new ValueRangeItem(Offset)
                                                                    , ScaleFactor
                                                                    , BitMask);
            }
        }
        #endregion
        #region GetValue
        public void GetValue(int index, out object X, out object Y, out object Z, out long Time)
        {
            GetValue(index, out T1 X_out, out T2 Y_out, out T3 Z_out, out long Time_out);
            X = X_out;
            Y = Y_out;
            Z = Z_out;
            Time = Time_out;
        }
        public void GetScaledValue(int index, out double X, out double Y, out double Z, out long Time)
        {
            GetValue(index, out T1 X_out, out T2 Y_out, out T3 Z_out, out long Time_out);
            // This applies the same scale and offset as the extremes, so the result is comparable
            // with XExtreme.
            X = (XCalculator.ToValueRangeItem(X_out).ExplicitDouble * this.XScaleFactor) + this.XOffset;
            Y = (YCalculator.ToValueRangeItem(Y_out).ExplicitDouble * this.YScaleFactor) + this.YOffset;
            Z = (ZCalculator.ToValueRangeItem(Z_out).ExplicitDouble * this.ZScaleFactor) + this.ZOffset;
            Time = Time_out;
        }
        public void GetValue(int index, out T1 X, out T2 Y, out T3 Z, out long Time)
        {
            lock (SyncRoot)
            {
                // The lookup runs under SyncRoot, so it cannot interleave with a batch add or
                // remove.
                Point3DItem<T1, T2, T3> Element = this.Values.GetValue(index);
                X = Element.X;
                Y = Element.Y;
                Z = Element.Z;
                Time = Element.Time;
            }
        }
        #endregion
        #region GetAdditionalInformation
        public AdditionalInformation GetAdditionalInformation(int index)
        {
            return _CollectAdditionalInformation(index);
        }
        #endregion


        #region cursor functions
        /// <summary>
        /// The search walks from the first point and returns a copy of either the exact time match
        /// or the point just before the first later time. It returns null when the list is empty or
        /// every point is earlier.
        /// </summary>
        private Point3DItem<T1, T2, T3> GetSinglePoint(long timestamp)
        {
            Point3DItem<T1, T2, T3> item = this.Values.First;
            while (item != null)
            {
                if (item.Time == timestamp)
                {
                    // A new item is returned without links, so TransformPoints stops after this
                    // one point.
                    return new Point3DItem<T1, T2, T3>(item.X, item.Y, item.Z, item.Time);
                }
                else if ((item.Time > timestamp) && (item.Before != null))
                {
                    return new Point3DItem<T1, T2, T3>(item.Before.X, item.Before.Y, item.Before.Z, item.Before.Time);
                }
                item = item.Next;
            }
            // no value found
            return null;
        }
        public Point3DF GetSingleTransformedPoint(long index)
        {
            Point3DItem<T1, T2, T3> item = this.GetSinglePoint(index);
            // no value found
            if (item == null) { return new Point3DF(); }

            // creating the border values for the steps
            CalculateBorders(out double XFactor, out double YFactor, out double ZFactor, out ValueRange XRange, out ValueRange YRange, out ValueRange ZRange);

            // converting the value to the visual represantation(double to float Value, Point[])
            Point3DF[] Points = TransformPoints(XFactor, YFactor, ZFactor, item, 1, XRange, YRange, ZRange, out var ZeroPoint);

            return Points.FirstOrDefault();
        }
        #endregion

        #region Eventhandler
        private void SeriesMouseClicked(object sender, MouseEventArgs e)
        {
            RaiseMouseClicked(e);
        }

        /// <summary>
        /// Any axis change that alters the mapping makes every drawn point stale, so the next
        /// SetValues rebuilds everything.
        /// </summary>
        private void Axis_LogarithmicChanged(object sender, EventArgs e)
        {
            NeedResetValues = true;
        }

        private void Axis_InvertedChanged(object sender, EventArgs e)
        {
            NeedResetValues = true;
        }

        private void Axis_DisplayRangeChanged(object sender, EventArgs e)
        {
            NeedResetValues = true;
        }
        #endregion


        #endregion

        #region IDisposable
        #region fields
        // Flag: Has Dispose already been called?
        protected bool disposed = false;
        #endregion

        #region methods
        protected virtual void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!this.disposed)
            {
                // If disposing equals true, dispose all managed
                // and unmanaged resources.
                if (disposing)
                {
                    // Dispose managed resources.
                    this.Series = null;
                    XAxis = null;
                    YAxis = null;
                    ZAxis = null;
                    Values = null;
                }
                // Note disposing has been done.
                disposed = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// The finalizer passes false and so never touches other objects, which may already have
        /// been collected.
        /// </summary>
        ~Graph3D()
        {
            Dispose(false);
        }
        #endregion
        #endregion
    }
}
