using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using TwinCAT.Scope2.Charting.ChartingBase;
using TwinCAT.Scope2.Charting.ChartingBase.Chart3D;

namespace Examples.Scope
{
    /// <summary>
    /// The host's marker for the 3D chart (the scope control hands its own marker to the canvas):
    /// a time position with its look, raising a change event for each setting.
    /// </summary>
    public class ReferenceMarker : IReferenceMarker
    {
        private long referencedIndex;
        private MarkerParts visibleMarkerParts = MarkerParts.All;

        public long ReferencedIndex
        {
            get { return referencedIndex; }
            // The event fires on every assignment, even when the value does not change, so
            // listeners redraw each time the index is set.
            set { referencedIndex = value; ReferencedIndexChanged?.Invoke(this, EventArgs.Empty); }
        }

        public MarkerParts VisibleMarkerParts
        {
            get { return visibleMarkerParts; }
            // Like ReferencedIndex, this raises its change event on every assignment, equal value
            // or not.
            set { visibleMarkerParts = value; VisibleMarkerPartsChanged?.Invoke(this, EventArgs.Empty); }
        }

        /// <summary>
        /// The settings from here down are plain auto-properties. Assigning them never raises
        /// MarkerColorChanged, LineWidthChanged or the other change events below, so listeners must
        /// not rely on those events.
        /// </summary>
        public Color MarkerColor { get; set; } = Color.Orange;
        public Color CurrentMarkerColor { get; set; } = Color.Orange;
        public bool Visible { get; set; } = true;
        public float LineWidth { get; set; } = 1;
        public float CurrentLineWidth { get; set; } = 1;
        public float PointSize { get; set; } = 5;
        public float CurrentPointSize { get; set; } = 5;
        public bool AntiAlias { get; set; }
        public DashStyle LineStyle { get; set; } = DashStyle.Solid;

        public event EventHandler ReferencedIndexChanged;
        public event EventHandler VisibleMarkerPartsChanged;
        public event EventHandler<System.Windows.Forms.MouseEventArgs> MouseClicked;
        public event EventHandler MarkerColorChanged;
        public event EventHandler CurrentMarkerColorChanged;
        public event EventHandler VisibleChanged;
        public event EventHandler LineWidthChanged;
        public event EventHandler CurrentLineWidthChanged;
        public event EventHandler PointSizeChanged;
        public event EventHandler CurrentPointSizeChanged;
        public event EventHandler AntiAliasChanged;
        public event EventHandler LineStyleChanged;
        public event EventHandler BringToFront;
        public event EventHandler<MoveMarkerArgs> MoveMarkerPosition;
        public event EventHandler<DragDataEventArgs> GetDragData;

        public void RaiseMouseClicked(System.Windows.Forms.MouseEventArgs e)
        {
            MouseClicked?.Invoke(this, e);
        }

        public void Highlight()
        {
            BringToFront?.Invoke(this, EventArgs.Empty);
        }

        public void RaiseMoveMarker(bool moveForwards)
        {
            // The direction is passed through unchanged. With no subscriber, nothing happens.
            MoveMarkerPosition?.Invoke(this, new MoveMarkerArgs(moveForwards));
        }

        public DragDataEventArgs RaiseGetDragData()
        {
            // The args object is made here so that handlers fill it in. With no handler, the
            // caller gets an empty args object, never null.
            var args = new DragDataEventArgs();
            GetDragData?.Invoke(this, args);
            return args;
        }
    }
}
