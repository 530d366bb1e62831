using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Timers;
using System.Windows.Forms;

namespace TwinCAT.Scope2.Charting.ChartingBase
{
    /// <summary>
    /// A cursor at one (x, y) value of a chart, e.g. a trigger point of an XY chart. Each canvas
    /// the point is added to draws it with its own <see cref="ChartingCursorPoint"/>; the point
    /// places them at the value's fraction of the display ranges of its axes and passes its style
    /// on to them.
    /// </summary>
    public class CursorPoint : AbsCursor, IDisposable
    {
        private readonly List<ChartingCursorPoint> cursorPoints = new List<ChartingCursorPoint>();
        private Axis xAxis;
        private Axis yAxis;
        private double xPosition;
        private double yPosition;
        private Color color = Color.Black;
        private float lineWidth = 1f;
        private MarkerType markerType = MarkerType.Circle;
        private bool visible = true;

        public CursorPoint()
        {
        }

        public CursorPoint(Axis xAxis, Axis yAxis)
            : this()
        {
            XAxis = xAxis;
            YAxis = yAxis;
        }

        /// <summary>
        /// Raised with the key code (37 left, 39 right) when the user moves the selected point with
        /// the arrow keys.
        /// </summary>
        public event EventHandler<int> Move;
        public event EventHandler XAxisChanged;
        public event EventHandler YAxisChanged;

        public ReadOnlyCollection<ChartingCursorPoint> CursorPoints
        {
            get { return cursorPoints.AsReadOnly(); }
        }

        public object Tag { get; set; }

        /// <summary>
        /// The axis the x value is scaled by; without one, XPosition is the fraction itself.
        /// </summary>
        public Axis XAxis
        {
            get { return xAxis; }
            set
            {
                if (xAxis != value)
                {
                    if (xAxis != null)
                        xAxis.DisplayRangeChanged -= Axis_DisplayRangeChanged;
                    xAxis = value;
                    if (xAxis != null)
                        xAxis.DisplayRangeChanged += Axis_DisplayRangeChanged;
                    UpdatePoints();
                    XAxisChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public Axis YAxis
        {
            get { return yAxis; }
            set
            {
                if (yAxis != value)
                {
                    if (yAxis != null)
                        yAxis.DisplayRangeChanged -= Axis_DisplayRangeChanged;
                    yAxis = value;
                    if (yAxis != null)
                        yAxis.DisplayRangeChanged += Axis_DisplayRangeChanged;
                    UpdatePoints();
                    YAxisChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public double XPosition
        {
            get { return xPosition; }
            set { xPosition = value; UpdatePoints(); }
        }

        public double YPosition
        {
            get { return yPosition; }
            set { yPosition = value; UpdatePoints(); }
        }

        public Color Color
        {
            get { return color; }
            set { color = value; UpdatePoints(); }
        }

        public float LineWidth
        {
            get { return lineWidth; }
            set { lineWidth = value; UpdatePoints(); }
        }

        public MarkerType MarkerType
        {
            get { return markerType; }
            set { markerType = value; UpdatePoints(); }
        }

        public bool Visible
        {
            get { return visible; }
            set { visible = value; UpdatePoints(); }
        }

        protected override void OnDashStyleChanged()
        {
            UpdatePoints();
            base.OnDashStyleChanged();
        }

        /// <summary>
        /// Fraction of the axis display range at which the value lies, 0 at its start and 1 at its
        /// end; logarithmic axes compare the decimal logarithm, inverted axes count from the end.
        /// </summary>
        internal static float ToFraction(Axis axis, double value)
        {
            if (axis == null)
                return (float)value;
            double x = axis.Logarithmic ? Math.Log10(value) : value;
            double difference = axis.DisplayRange.Difference.ExplicitDouble;
            if (difference == 0 || double.IsNaN(difference))
                return 0f;
            double fraction = (x - axis.DisplayRange.Min.ExplicitDouble) / difference;
            return (float)(axis.Invert ? 1 - fraction : fraction);
        }

        public float RelativeX { get { return ToFraction(xAxis, xPosition); } }

        public float RelativeY { get { return ToFraction(yAxis, yPosition); } }

        public void AddChartingCursorPoint(ChartingCursorPoint point)
        {
            cursorPoints.Add(point);
            UpdatePoint(point, Color, (int)Math.Round(lineWidth));
        }

        public void RemoveCursorPoint(ChartingCursorPoint point)
        {
            cursorPoints.Remove(point);
        }

        /// <summary>
        /// Frees the drawn points of every canvas, e.g. before the point is dropped.
        /// </summary>
        public void DisposeChartingPoints()
        {
            foreach (ChartingCursorPoint point in cursorPoints.ToArray())
                point.SetAsFree();
            cursorPoints.Clear();
        }

        internal void InvokeMove(KeyEventArgs e)
        {
            Move?.Invoke(this, (int)e.KeyCode);
        }

        private void Axis_DisplayRangeChanged(object sender, EventArgs e)
        {
            UpdatePoints();
        }

        private void UpdatePoints()
        {
            foreach (ChartingCursorPoint point in cursorPoints)
                UpdatePoint(point, color, (int)Math.Round(lineWidth));
        }

        private void UpdatePoint(ChartingCursorPoint point, Color pointColor, int width)
        {
            point.XPosition = RelativeX;
            point.YPosition = RelativeY;
            point.Color = pointColor;
            point.LineWidth = Math.Max(1, width);
            point.Size = Math.Max(1, width) * 5;
            point.MarkerType = markerType;
            point.DashStyle = DashStyle;
            point.Visible = visible;
        }

        /// <summary>
        /// True when the mouse is closer to the point than minDif in both directions; minDif then
        /// shrinks to this distance, so the nearest of several points wins.
        /// </summary>
        public override bool IsMouseOver(PointF relativPosition, Point position, Size canvasSize, ref SizeF minDif)
        {
            if (!visible)
                return false;
            float dx = Math.Abs(RelativeX - relativPosition.X);
            float dy = Math.Abs(RelativeY - relativPosition.Y);
            if (dx < minDif.Width && dy < minDif.Height)
            {
                minDif = new SizeF(dx, dy);
                return true;
            }
            return false;
        }

        protected override void HighlightTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            highlightCount += 1;
            Color newColor = color;
            float width = lineWidth;
            if (highlightCount < 20)
            {
                float extraWidth;
                HighlightHelper.CalcHighlightStyle(highlightCount, color, lineWidth, out newColor, out extraWidth);
                width = lineWidth + extraWidth;
            }
            else
            {
                ((System.Timers.Timer)sender).Stop();
                ((System.Timers.Timer)sender).Elapsed -= HighlightTimer_Elapsed;
                highlightCount = 0;
            }
            foreach (ChartingCursorPoint point in cursorPoints.ToArray())
                UpdatePoint(point, newColor, (int)Math.Round(width));
        }

        public void Dispose()
        {
            XAxis = null;
            YAxis = null;
            DisposeChartingPoints();
            if (highlightTimer != null)
                highlightTimer.Dispose();
        }
    }
}
