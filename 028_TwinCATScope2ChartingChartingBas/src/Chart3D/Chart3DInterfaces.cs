/*
 * Declares the contracts of the 3D chart. A factory yields a WinForms UserControl, and the chart
 * exposes one canvas. The canvas creates axes, attaches each graph to an X, Y and Z axis, and
 * holds reference markers. Graphs take untyped object values with a long timestamp and optional
 * linestates, expose per-axis extremes with change events, and link to a series that works on
 * Point3DF data. Axes list their graphs, carry range, label and grid settings, and raise events
 * when their logarithmic, inverted or display-range state changes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.ObjectModel;

namespace TwinCAT.Scope2.Charting.ChartingBase.Chart3D
{
    public interface IChartFactory
    {
        UserControl CreateChart();
    }

    public interface I3DChart
    {
        I3DCanvas Canvas { get; }
        Boolean EnableClick { get; set; }
        Boolean EnableToolTip { get; set; }
        /// <summary>
        /// Typed as the flags enum CameraMoveMode, so values such as Orbit | Panning combine;
        /// I3DCanvas carries a property of the same name and type.
        /// </summary>
        CameraMoveMode CameraMode { get; set; }
        TimeSpan ValueDisplayDuration { get; set; }
        Boolean CanUseFullFunctions { get; set; }
    }

    public interface I3DCanvas
    {
        ReadOnlyCollection<I3DAxis> Axes { get; }
        Color BackgroundColor { get; set; }
        Boolean HighlightSelectedPoint { get; set; }
        CameraMoveMode CameraMode { get; set; }

        event EventHandler<System.Windows.Forms.MouseEventArgs> MouseClicked;
        event EventHandler<GraphClickedEventArgs> GraphClicked;
        event EventHandler<HandledDragDropEventArgs> DragOverCanvas;
        event EventHandler<HandledDragDropEventArgs> DragDropCanvas;
        event EventHandler<ContextMenuEventArgs> AddItemsToContextMenu;

        /// <summary>
        /// Orientation is a plain Int32, so passing an AxisOrientation member (X = 1, Y = 2, Z = 3)
        /// needs an explicit cast. This is the only member here that takes an orientation for the
        /// axis's get-only Orientation.
        /// </summary>
        I3DAxis CreateAxis(Int32 Orientation);
        void RemoveAxis(I3DAxis Axis);
        /// <summary>
        /// The graph-to-axis link can be reached from three sides: this call, the settable XAxis,
        /// YAxis and ZAxis on I3DGraph, and I3DAxis.AddGraph with its Graphs list.
        /// </summary>
        void AddGraph(I3DGraph Graph, I3DAxis XAxis, I3DAxis YAxis, I3DAxis ZAxis);
        void RemoveGraph(I3DGraph Graph);
        void AddMarker(IReferenceMarker marker);
        void RemoveMarker(IReferenceMarker marker);
    }

    public interface I3DAxis
    {
        Boolean Visible { get; set; }
        float LineWidth { get; set; }
        Color LineColor { get; set; }
        Boolean Logarithmic { get; set; }
        event EventHandler LogarithmicChanged;
        Boolean Inverted { get; set; }
        event EventHandler InvertedChanged;
        /// <summary>
        /// DisplayRange and ConnectedRange are get-only, while LabelRange and ManualRange can be
        /// set; of the four, only DisplayRange has a change event.
        /// </summary>
        ValueRange DisplayRange { get; }
        event EventHandler DisplayRangeChanged;
        ValueRange ConnectedRange { get; }
        ValueRange LabelRange { get; set; }

        /// <summary>
        /// Allows the user to set a manual min and max value.
        /// </summary>
        ValueRange ManualRange { get; set; }
        Int32 Divisions { get; set; }
        Int32 SubDivisions { get; set; }
        ReadOnlyCollection<I3DGraph> Graphs { get; }
        /// <summary>
        /// ScaleMode, LabelFormat, GridMode and SubGridMode are Int32 here, so the ScaleModes,
        /// LabelFormatType and GridMode enums must be cast to be assigned.
        /// </summary>
        Int32 ScaleMode { get; set; }
        Double AspectRationScaleFactor { get; set; }
        I3DAxis AspectRationReferenceAxis { get; set; }
        Int32 PixelWidth { get; set; }
        Int32 LabelFormat { get; set; }
        Int32 LabelPrecision { get; set; }
        Boolean FixedLabels { get; set; }
        Color LabelColor { get; set; }
        String Title { get; set; }
        Color TitleColor { get; set; }
        Boolean ShowTitle { get; set; }

        Int32 Orientation { get; }

        /// <summary>
        /// Grid colours, visibility and modes appear both on the axis and on its I3DGrid, which
        /// also adds LogarithmicSubGrid and the two division counts.
        /// </summary>
        I3DGrid Grid { get; set; }
        Color GridColor { get; set; }
        Color SubGridColor { get; set; }
        Boolean ShowGrid { get; set; }
        Int32 GridMode { get; set; }
        Boolean ShowSubGrid { get; set; }
        Int32 SubGridMode { get; set; }

        void RefreshDisplayRange();
        void AddGraph(I3DGraph Graph);
        void RemoveGraph(I3DGraph Graph);
        void Rescale();
    }

    public interface I3DGrid
    {
        Color GridColor { get; set; }
        Color SubGridColor { get; set; }
        Boolean ShowGrid { get; set; }
        Int32 GridMode { get; set; }
        Boolean ShowSubGrid { get; set; }
        Int32 SubGridMode { get; set; }
        Boolean LogarithmicSubGrid { get; set; }

        Int32 GridDivisions { get; set; }
        Int32 SubGridDivisions { get; set; }
    }

    /// <summary>
    /// The three overloads differ in how many value types come as type arguments and how many come
    /// as further factories: none and two, one and one, or two and none. Every type argument must
    /// be both IConvertible and IComparable.
    /// </summary>
    internal interface IGraph3DFactory
    {
        I3DGraph CreateGraph(IGraph3DFactory FactoryY, IGraph3DFactory FactoryZ);
        I3DGraph CreateGraph<X>(IGraph3DFactory FactoryZ) where X : IConvertible, IComparable;
        I3DGraph CreateGraph<X, Y>() where X : IConvertible, IComparable where Y : IConvertible, IComparable;
    }

    public interface I3DGraph : IDisposable
    {
        I3DAxis XAxis { get; set; }
        I3DAxis YAxis { get; set; }
        I3DAxis ZAxis { get; set; }

        Color LineColor { get; set; }
        Color MarkColor { get; set; }
        Color FillColor { get; set; }
        Color StartCapColor { get; set; }
        Color EndCapColor { get; set; }

        Boolean Highlighted { get; set; }
        Boolean AntiAlias { get; set; }
        SeriesTypes SeriesType { get; set; }
        event EventHandler SeriesTypeChanged;
        Boolean Visible { get; set; }
        Boolean VisibleMinMax{get;set;}
        float LineWidth { get; set; }
        float MarkSize { get; set; }
        float BoldFactor { get; set; }
        float MediumBoldFactor { get; set; }
        Int32 MarkMode { get; set; }
        Int32 FillMode { get; set; }
        /// <summary>
        /// Bit masks, scale factors and offsets are set per axis. GetScaledValue hands back
        /// doubles, whereas GetValue hands back objects.
        /// </summary>
        UInt64 XBitMask { get; set; }
        UInt64 YBitMask { get; set; }
        UInt64 ZBitMask { get; set; }
        double XScaleFactor { get; set; }
        double YScaleFactor { get; set; }
        double ZScaleFactor { get; set; }
        double XOffset { get; set; }
        double YOffset { get; set; }
        double ZOffset { get; set; }
        Boolean ManualExtreme { get; set; }

        // Returns the number of points in this graph
        Int32 Count { get; }
        /// <summary>
        /// Timestamps are Int64, matching the long TimeValue given to Add and Insert and the long
        /// Time used by the range removals.
        /// </summary>
        Int64 StartTime { get; }
        Int64 EndTime { get; }

        ValueRange XExtreme { get; }
        event EventHandler XExtremeChanged;
        ValueRange YExtreme { get; }
        event EventHandler YExtremeChanged;
        ValueRange ZExtreme { get; }
        event EventHandler ZExtremeChanged;

        Int32 StartCapMode { get; set; }
        float StartCapSize { get; set; }
        Int32 EndCapMode { get; set; }
        float EndCapSize { get; set; }

        I3DSeries Series { get; set; }
        
        event EventHandler<System.Windows.Forms.MouseEventArgs> MouseClicked;
        event EventHandler<AdditionalInformationEventArgs> CollectAdditionalInformation;

        event EventHandler DataChanged;

        void SetValues(Boolean noInvaldiation = false);
        void Rescale();
        void SetScale(double XMin, double XMax, double YMin, double YMax, double ZMin, double ZMax);
        /// <summary>
        /// Because the linestate list is params, a point can be added with no linestate, one or
        /// several. The range forms instead take a LinestateIndexPair array that defaults to null.
        /// </summary>
        void Add(object xValue, object yValue, object zValue, long TimeValue, params Linestate[] lsts);
        void AddRange(object xRange, object yRange, object zRange, IEnumerable<long> TimeRange, LinestateIndexPair[] LstIP = null);
        void Insert(object xValue, object yValue, object zValue, long TimeValue, params Linestate[] lsts);
        void InsertRange(object xRange, object yRange, object zRange, IEnumerable<long> TimeRange, LinestateIndexPair[] LstIP = null);

        void ClearValues();

        void RemoveFirst();
        /// <summary>
        /// Trimming comes in two forms: by a long time plus a RemoveTimestamp flag, or by an int
        /// count. The different parameter counts keep the overloads apart.
        /// </summary>
        void RemoveBeginRange(long Time, bool RemoveTimestamp);
        void RemoveBeginRange(int Count);
        void RemoveEndRange(long Time, bool RemoveTimestamp);
        void RemoveEndRange(int Count);
        void RemoveLast();

        void GetValue(int index, out object X, out object Y, out object Z, out long Time);
        void GetScaledValue(Int32 index, out double X, out double Y, out double Z, out long Time);

        AdditionalInformation GetAdditionalInformation(Int32 index);

        /// <summary>
        /// Takes an Int64 index, although Count and the index of GetScaledValue are Int32.
        /// </summary>
        Point3DF GetSingleTransformedPoint(Int64 index);
    }

    /// <summary>
    /// Unlike I3DGraph, which accepts object values and timestamps, the series works on Point3DF
    /// points with no time parameters. ZeroPoint and SetMinMax also use Point3DF.
    /// </summary>
    public interface I3DSeries
    {
        Color LineColor { get; set; }
        Color MarkColor { get; set; }
        Color FillColor { get; set; }
        Color StartCapColor { get; set; }
        Color EndCapColor { get; set; }

        Boolean AntiAlias { get; set; }
        Int32 MarkMode { get; set; }
        Int32 FillMode { get; set; }
        Boolean Visible { get; set; }
        Boolean VisibleMinMax { get; set; }
        float BoldFactor { get; set; }
        float MediumBoldFactor { get; set; }
        float LineWidth { get; set; }
        float MarkSize { get; set; }
        float StartCapSize { get; set; }
        float EndCapSize { get; set; }
        Int32 StartCapMode { get; set; }
        Int32 EndCapMode { get; set; }

        event EventHandler<System.Windows.Forms.MouseEventArgs> MouseClicked;

        Point3DF ZeroPoint { get; set; }

        void SetMinMax(Point3DF Min, Point3DF Max);
        void ClearValues(bool NoInvalidation);
        void AddValue(Point3DF Point, LinestateIndexPair lst = null);
        void AddValueRange(Point3DF[] Points, LinestateIndexPair[] lst = null);
        void InsertValue(Point3DF Point, LinestateIndexPair lst = null);
        void InsertValueRange(Point3DF[] Points, LinestateIndexPair[] lst = null);
        void RemoveValues(Int32 Begin, Int32 End);
    }

    /// <summary>
    /// Repeats the appearance members of IMarker but has no change events. It adds float X, Y and Z
    /// positions and the three axes they refer to.
    /// </summary>
    public interface I3DCursor
    {
        MarkerParts VisibleMarkerParts { get; set; }
        Color MarkerColor { get; set; }

        Boolean Visible { get; set; }
        float LineWidth { get; set; }
        float PointSize { get; set; }
        Boolean AntiAlias { get; set; }
        System.Drawing.Drawing2D.DashStyle LineStyle { get; set; }

        float XPosition { get; set; }
        float YPosition { get; set; }
        float ZPosition { get; set; }

        I3DAxis XAxis { get; set; }
        I3DAxis YAxis { get; set; }
        I3DAxis ZAxis { get; set; }
    }
}
