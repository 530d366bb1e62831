using System;
using System.Drawing;
using System.Windows.Forms;

namespace TwinCAT.Scope2.Charting.ChartingBase.Chart3D
{
    /// <summary>
    /// Defines which parts of a marker are displayed.
    /// </summary>
    [Flags()]
    public enum MarkerParts
    {
        /// <summary>
        /// No marker parts
        /// </summary>
        None = 0,

        /// <summary>
        /// Highlights Data point
        /// </summary>
        HighlightDataPoint = 0x00000001,
        /// <summary>
        /// Highlights Point on Chart
        /// </summary>
        HighlightPointOn2DChart = 0x00000002,
        /// <summary>
        /// Highlights Point on Axis
        /// </summary>
        HighlightPointOnAxis = 0x00000004,
        /// <summary>
        /// Shows line to point on 2D Chart
        /// </summary>
        ShowLineTo2DChart = 0x00000008,
        /// <summary>
        /// Shows line on 2D Chart
        /// </summary>
        ShowLineOn2DChart = 0x00000010,

        /// <summary>
        /// Displays all lines
        /// </summary>
        AllLines = HighlightPointOnAxis | ShowLineTo2DChart | ShowLineOn2DChart,
        /// <summary>
        /// Displays all points
        /// </summary>
        AllPoints = HighlightPointOnAxis | HighlightPointOn2DChart | HighlightDataPoint,

        /// <summary>
        /// Displays all helpers
        /// </summary>
        All = AllPoints | AllLines,

        Symbol = HighlightDataPoint,
        Line = AllLines,
        Highlight = HighlightPointOn2DChart | HighlightPointOnAxis,
        Horizontal = 0x00000020,
        Vertical = 0x00000040,
        Depth = 0x00000080,
        Plane = 0x00000100
    }

    /// <summary>
    /// Each setting has a matching Changed event. An implementation that changes a property should
    /// raise the event that goes with it.
    /// </summary>
    public interface IMarker
    {
        event EventHandler<System.Windows.Forms.MouseEventArgs> MouseClicked;
        /// <summary>
        /// The raise method is public so the hosting chart can forward clicks that it detects to
        /// the marker.
        /// </summary>
        void RaiseMouseClicked(System.Windows.Forms.MouseEventArgs e);

        MarkerParts VisibleMarkerParts { get; set;}
        event EventHandler VisibleMarkerPartsChanged;

        Color MarkerColor { get; set;}
        event EventHandler MarkerColorChanged;
        
        Boolean Visible  {get; set;}       
        event EventHandler VisibleChanged;
        
        float LineWidth {get; set;}
        event EventHandler LineWidthChanged;
        
        float PointSize {get; set;}
        event EventHandler PointSizeChanged;
        
        Boolean AntiAlias {get; set;}
        event EventHandler AntiAliasChanged;

        System.Drawing.Drawing2D.DashStyle LineStyle {get; set;}
        event EventHandler LineStyleChanged;
    }

    public interface IHighlightable
    {
        event EventHandler BringToFront;
        void Highlight();
    }

    /// <summary>
    /// The Current* properties sit beside the base colour, width and size. They can hold a
    /// temporary style, for example while highlighted, without overwriting the base style.
    /// </summary>
    public interface IReferenceMarker : IMarker, IHighlightable
    {
        /// <summary>
        /// The referenced index is an Int64, matching I3DGraph.GetSingleTransformedPoint.
        /// </summary>
        Int64 ReferencedIndex { get; set;}
        event EventHandler ReferencedIndexChanged;

        Color CurrentMarkerColor { get; set;}
        event EventHandler CurrentMarkerColorChanged;

        float CurrentLineWidth { get; set;}
        event EventHandler CurrentLineWidthChanged;

        float CurrentPointSize { get; set;}
        event EventHandler CurrentPointSizeChanged;

        event EventHandler<MoveMarkerArgs> MoveMarkerPosition;
        /// <summary>
        /// A value of true moves the marker forwards and false moves it backwards. Handlers receive
        /// the request through MoveMarkerPosition.
        /// </summary>
        void RaiseMoveMarker(Boolean moveForwards);

        event EventHandler<DragDataEventArgs> GetDragData;
        /// <summary>
        /// The caller gets back the same argument object that the GetDragData handlers filled in.
        /// </summary>
        DragDataEventArgs RaiseGetDragData();
    }
}
