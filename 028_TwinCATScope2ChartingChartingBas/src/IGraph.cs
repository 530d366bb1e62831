/*
 * Contract for one plotted series in a chart. It is bound to an X and a Y axis, and it holds
 * values that are added, inserted or trimmed from either end. It carries per-axis scaling,
 * offsets, bit masks, growth and rolling switches, and it controls line style, fill, caps, marks,
 * highlighting and selection. A host places it through Move, which receives the parent control,
 * both axes and the canvas. Change notices and requests for data the caller supplies travel
 * through events, and as an IDisposable it reports its own Disposed state.
 */
using System;
using System.Drawing;
using TwinCAT.Scope2.Charting.ChartingBase;
namespace TwinCAT.Scope2.Charting.ChartingBase
{
    public interface IGraph : IDisposable
    {

        Axis XAxis { get; }
        Axis YAxis { get; }
        /// <summary>
        /// Both extremes are settable, and each has its own change event, XExtremeChanged or
        /// YExtremeChanged, declared below.
        /// </summary>
        ValueRange XExtreme { get; set; }
        ValueRange YExtreme { get; set; }
        ISeries Series { get; }
        string Name { get; set; }
        Pen Pen { get; set; }
        Color Color { get; set; }
        bool AllowYRolling { get; set; }
        bool AllowXRolling { get; set; }
        bool Antialias { get; set; }
        float LineWidth { get; set; }
        float BoldFactor { get; set; }
        float MediumBoldFactor { get; set; }

        /// <summary>
        /// These bounds are read-only and typed as object, like the startValue and endValue that
        /// Hightlight receives.
        /// </summary>
        object PartHighlightMin { get; }
        object PartHighlightMax { get; }

        SeriesTypes SeriesType { get; set; }
        bool XGrowOnly { get; set; }
        bool YGrowOnly { get; set; }
        /// <summary>
        /// These per-axis masks are ulong, the same width as the bitMask parameter of the
        /// ICalculator&lt;T&gt; transform and mask methods.
        /// </summary>
        ulong XBitMask { get; set; }
        ulong YBitMask { get; set; }

        bool Marks { get; set; }
        float MarkSize { get; set; }
        Color MarkColor { get; set; }
        /// <summary>
        /// The scale factors and offsets are doubles, matching the scaleFactor and offset
        /// parameters of the ICalculator&lt;T&gt; transforms.
        /// </summary>
        double XScaleFactor { get; set; }
        double YScaleFactor { get; set; }
        bool Visible { get; set; }
        double XOffset { get; set; }
        double YOffset { get; set; }

        bool RescaleOnClear { get; set; }
        int Count { get; }

        bool Selectable { get; set; }
        /// <summary>
        /// This is a range of Int32 indices, and SelectRange sets it by start and end index.
        /// SelectedRangeChanged is the matching notification.
        /// </summary>
        Range<Int32> SelectedRange { get; }

        /// <summary>
        /// Gibt einen Wertebereich an, in dem dieser Graph hervorgehoben werden soll
        /// </summary>
        /// <param name="startValue"></param>
        /// <param name="endValue"></param>
        void Hightlight(object startValue, object endValue);

        bool Highlighted { get; set; }

        bool Disposed { get; }

        Color FillColor { get; set; }
        bool StartCap { get; set; }
        bool EndCap { get; set; }
        float CapSize { get; set; }
        Color CapColor { get; set; }
        GraphFillMode FillMode { get; set; }

        bool ScaleManual { get; set; }

        /// <summary>
        /// Setze / reset Modifying.
        /// </summary>
        bool Modifying { get; set; }

        Interactions Interaction { get; set; }

        event EventHandler ModifyingChanged;

        /// <summary>
        /// Implementations raise these through RaiseFindModifyBounds and RaiseFindModifyStartIndex,
        /// passing an args object that handlers can fill in.
        /// </summary>
        event EventHandler<ModifyBoundsEventArgs> FindModifyBounds;
        event EventHandler<ModifyStartIndexEventArgs> FindModifyStartIndex;

        void RaiseFindModifyBounds(ModifyBoundsEventArgs args);
        void RaiseFindModifyStartIndex(ModifyStartIndexEventArgs args);

        event EventHandler SelectedRangeChanged;
        event EventHandler XExtremeChanged;
        event EventHandler YExtremeChanged;

        /// <summary>
        /// Move takes the owning ChartControl, both axes and the canvas in a single call. SetValues
        /// defaults noInvalidate to false.
        /// </summary>
        void Move(ChartControl parent, Axis xAxis, Axis yAxis, ChartCanvasBase canvas);
        void SetValues(bool noInvalidate = false);
        void ClearValues();
        void Rescale();

        void RemoveFromCanvas();
        /// <summary>
        /// X and Y are passed as object. Single points take optional Linestate values, and ranges
        /// take an optional LinestateIndexPair array that defaults to null.
        /// </summary>
        void Add(object xItem, object yItem, params Linestate[] lsts);
        void Insert(object xItem, object yItem, params Linestate[] lsts);
        void AddRange(object xRange, object yRange, LinestateIndexPair[] LstIP = null);
        void InsertRange(object xRange, object yRange, LinestateIndexPair[] LstIP = null);
        void RemoveLast();
        void RemoveFirst();
        /// <summary>
        /// These trim from the start or the end by a threshold on X or Y, with strict and inclusive
        /// variants.
        /// </summary>
        void RemoveBeginSmallerX(object xItem);
        void RemoveBeginSmallerOrEqualX(object xItem);
        void RemoveBeginSmallerY(object yItem);
        void RemoveBeginSmallerOrEqualY(object yItem);
        void RemoveEndGreaterX(object xItem);
        void RemoveEndGreaterOrEqualX(object xItem);
        void RemoveEndGreaterY(object yItem);
        void RemoveEndGreaterOrEqualY(object xItem);

        /// <summary>
        /// These remove a count of points, given as an int size, from the end or the start.
        /// </summary>
        void RemoveEndRange(int size);
        void RemoveBeginRange(int size);

        /// <summary>
        /// These remove from one end toward the given x and y, with maxIteration as an int limit.
        /// </summary>
        void RemoveEndToPoint(object x, object y, int maxIteration);
        void RemoveBeginToPoint(object x, object y, int maxIteration);

        /// <summary>
        /// The point is passed by ref, so an implementation can change the caller's point, for
        /// example when snapIn is true.
        /// </summary>
        int HitPoint(ref Point point, bool snapIn=false);

        bool Intersect(Rectangle intersectRectangle);
        void BringToFront();
        void SendToBack();
        void ForceReset();
        void RaiseMouseClick();
        event EventHandler MouseClick;
        void SelectRange(int startIdx, int endIdx);
        /// <summary>
        /// NearestXIndex maps a screen point to an index. The accessors below take a point index
        /// and return a string, a long time or a scaled float.
        /// </summary>
        int NearestXIndex(Point point);
        void ResetRolling();
        void SetScaleBounds(double xMin, double xMax, double yMin, double yMax);
        string PositionToValueString(int idx);
        string GetSymbolName(int idx);
        long GetTimeFromChannel(int idx);
        float ScaledXValue(int idx);
        float ScaledYValue(int idx);

        event EventHandler<GetAdditionalInformationArgs> GetAdditionalInformation;
        //wird ein ChartCanvasBase aufgerufen, um Änderungen am border mitzuteilen; muss dann am Canvas das y zurückgesetzt werden.
        event EventHandler<EventArgs> OverwriteCanvasBorder;
        /// <summary>
        /// GetChannelTime is declared together with GetTimeFromChannel, which returns a long for
        /// each index.
        /// </summary>
        event EventHandler<GetChannelTimeArgs> GetChannelTime;
    }
}
