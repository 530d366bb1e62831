using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using TwinCAT.Scope2.Charting.ChartingBase.Chart3D;

namespace TwinCAT.Scope2.Charting.ChartingBase.Utils
{
    /// <summary>
    /// Base of the markers: keeps the style of a marker and raises the Changed event of each
    /// setting when its value changes.
    /// </summary>
    public abstract class BaseMarker : IMarker
    {
        private MarkerParts visibleMarkerParts;
        private Color markerColor;
        private bool visible;
        private float lineWidth;
        private float pointSize;
        private bool antiAlias;
        private DashStyle lineStyle;

        public event EventHandler<MouseEventArgs> MouseClicked;
        public event EventHandler VisibleMarkerPartsChanged;
        public event EventHandler MarkerColorChanged;
        public event EventHandler VisibleChanged;
        public event EventHandler LineWidthChanged;
        public event EventHandler PointSizeChanged;
        public event EventHandler AntiAliasChanged;
        public event EventHandler LineStyleChanged;

        /// <summary>
        /// Lets the owner pass on a click that hit this marker. Without subscribers nothing
        /// happens.
        /// </summary>
        public void RaiseMouseClicked(MouseEventArgs e)
        {
            MouseClicked?.Invoke(this, e);
        }

        public virtual MarkerParts VisibleMarkerParts
        {
            get { return visibleMarkerParts; }
            // Each setter stores the new value before raising its event, so handlers read the new
            // value. Assigning the current value raises nothing.
            set { if (visibleMarkerParts != value) { visibleMarkerParts = value; VisibleMarkerPartsChanged?.Invoke(this, EventArgs.Empty); } }
        }

        public virtual Color MarkerColor
        {
            get { return markerColor; }
            // Color equality also compares the colour's name, so a named colour and the same ARGB
            // from FromArgb count as different and raise the event.
            set { if (markerColor != value) { markerColor = value; MarkerColorChanged?.Invoke(this, EventArgs.Empty); } }
        }

        public virtual bool Visible
        {
            get { return visible; }
            set { if (visible != value) { visible = value; VisibleChanged?.Invoke(this, EventArgs.Empty); } }
        }

        public virtual float LineWidth
        {
            get { return lineWidth; }
            // NaN never equals itself, so assigning NaN to LineWidth or PointSize raises the event
            // on every assignment.
            set { if (lineWidth != value) { lineWidth = value; LineWidthChanged?.Invoke(this, EventArgs.Empty); } }
        }

        public virtual float PointSize
        {
            get { return pointSize; }
            set { if (pointSize != value) { pointSize = value; PointSizeChanged?.Invoke(this, EventArgs.Empty); } }
        }

        public virtual bool AntiAlias
        {
            get { return antiAlias; }
            set { if (antiAlias != value) { antiAlias = value; AntiAliasChanged?.Invoke(this, EventArgs.Empty); } }
        }

        public virtual DashStyle LineStyle
        {
            get { return lineStyle; }
            set { if (lineStyle != value) { lineStyle = value; LineStyleChanged?.Invoke(this, EventArgs.Empty); } }
        }
    }
}
