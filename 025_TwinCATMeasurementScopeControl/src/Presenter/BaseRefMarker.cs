namespace TwinCAT.Measurement.Scope.Control.Presenter
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    using TwinCAT.Scope2.Charting.ChartingBase;
    using TwinCAT.Scope2.Charting.ChartingBase.Chart3D;

    /// <summary>
    /// A marker of a 3-D chart at one sample index of its graphs (markers and trigger cursors of
    /// XYZ charts): it keeps its look and raises the change events the canvas listens to.
    /// </summary>
    internal class BaseRefMarker : IReferenceMarker
    {
        private MarkerParts visibleMarkerParts = MarkerParts.All;
        private Color markerColor = Color.Black;
        private bool visible = true;
        private float lineWidth = 1;
        private float pointSize = 3;
        private bool antiAlias;
        private DashStyle lineStyle = DashStyle.Solid;
        private long referencedIndex;
        private Color currentMarkerColor = Color.Black;
        private float currentLineWidth = 1;
        private float currentPointSize = 3;

        public event EventHandler<MouseEventArgs> MouseClicked;
        public event EventHandler VisibleMarkerPartsChanged;
        public event EventHandler MarkerColorChanged;
        public event EventHandler VisibleChanged;
        public event EventHandler LineWidthChanged;
        public event EventHandler PointSizeChanged;
        public event EventHandler AntiAliasChanged;
        public event EventHandler LineStyleChanged;
        public event EventHandler BringToFront;
        public event EventHandler ReferencedIndexChanged;
        public event EventHandler CurrentMarkerColorChanged;
        public event EventHandler CurrentLineWidthChanged;
        public event EventHandler CurrentPointSizeChanged;
        public event EventHandler<MoveMarkerArgs> MoveMarkerPosition;
        public event EventHandler<DragDataEventArgs> GetDragData;

        public MarkerParts VisibleMarkerParts { get => visibleMarkerParts; set => Set(ref visibleMarkerParts, value, VisibleMarkerPartsChanged); }

        /// <summary>The colour; it is also the current colour until the marker is highlighted.</summary>
        public Color MarkerColor
        {
            get => markerColor;
            // The current colour is reset even when the colour itself is unchanged, which ends a
            // highlight colour; MarkerColorChanged comes before CurrentMarkerColorChanged.
            set { Set(ref markerColor, value, MarkerColorChanged); CurrentMarkerColor = value; }
        }

        public bool Visible { get => visible; set => Set(ref visible, value, VisibleChanged); }

        public float LineWidth
        {
            get => lineWidth;
            // As with the colour, the current width always follows, dropping any highlighted
            // width.
            set { Set(ref lineWidth, value, LineWidthChanged); CurrentLineWidth = value; }
        }

        public float PointSize
        {
            get => pointSize;
            // The current point size always follows, dropping any highlighted size.
            set { Set(ref pointSize, value, PointSizeChanged); CurrentPointSize = value; }
        }

        public bool AntiAlias { get => antiAlias; set => Set(ref antiAlias, value, AntiAliasChanged); }

        public DashStyle LineStyle { get => lineStyle; set => Set(ref lineStyle, value, LineStyleChanged); }

        public long ReferencedIndex { get => referencedIndex; set => Set(ref referencedIndex, value, ReferencedIndexChanged); }

        /// <summary>
        /// Current values are what a highlight changes; setting them alone leaves the base look to
        /// return to.
        /// </summary>
        public Color CurrentMarkerColor { get => currentMarkerColor; set => Set(ref currentMarkerColor, value, CurrentMarkerColorChanged); }

        public float CurrentLineWidth { get => currentLineWidth; set => Set(ref currentLineWidth, value, CurrentLineWidthChanged); }

        public float CurrentPointSize { get => currentPointSize; set => Set(ref currentPointSize, value, CurrentPointSizeChanged); }

        public void RaiseMouseClicked(MouseEventArgs e) => MouseClicked?.Invoke(this, e);

        /// <summary>Brings the marker in front of the others on its canvas.</summary>
        public void Highlight() => BringToFront?.Invoke(this, EventArgs.Empty);

        public void RaiseMoveMarker(bool moveForwards) => MoveMarkerPosition?.Invoke(this, new MoveMarkerArgs(moveForwards));

        /// <summary>
        /// Handlers fill the same arguments in turn; without any handler the fresh, empty arguments
        /// are returned.
        /// </summary>
        public DragDataEventArgs RaiseGetDragData()
        {
            var e = new DragDataEventArgs();
            GetDragData?.Invoke(this, e);
            return e;
        }

        private void Set<T>(ref T field, T value, EventHandler changed)
        {
            // Equal values raise nothing. Colours compare with their name, so Color.Red and
            // Color.FromArgb(255, 255, 0, 0) count as different and raise the event.
            if (EqualityComparer<T>.Default.Equals(field, value))
                return;
            field = value;
            changed?.Invoke(this, EventArgs.Empty);
        }
    }
}
