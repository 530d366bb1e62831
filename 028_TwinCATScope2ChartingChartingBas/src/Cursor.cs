using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Timers;
using System.Collections.ObjectModel;

namespace TwinCAT.Scope2.Charting.ChartingBase
{
    /// <summary>
    /// Permanent position indicator for a specific value on <see cref="Chart"/>. Can be horizontal or vertical. Value on a logarithmic axis can not be shown.
    /// </summary>
    /// <remarks>
    /// <para>
    /// A cursor indicates a specific value in the coordinate system on a <see cref="Chart"/>. A cursor can be drawn either horizontally or vertically (see <see cref="CursorDirection"/>)
    /// or at an arbitrary location on the <see cref="Chart"/> (see <see cref="CustomCursor"/>). Cursors are always invisible on logarithmic axes (see <see cref="Axis.Logarithmic"/>).
    /// Thickness and color of a cursor can be set by <see cref="LineWidth"/> and <see cref="Color"/>. The cursor values are readable via <see cref="CursorValues"/> but
    /// can only be set by <see cref="Position"/>.
    /// </para>
    /// <para>
    /// <see cref="Chart"/> objects can handle an infinite amount of cursors. Multiple cursors may have the same value. You find an example for a cursor in the second example in <see cref="Chart"/>.
    /// </para>
    /// </remarks>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class Cursor : AbsCursor, IDisposable
    {
        #region fields
        protected bool disposed;

        private Chart parentChart;
        private Pen pen;
        private float position;
        private double borderWidth;
        private CursorDirection direction;
        /// <summary>
        /// The constructor switches this to true.
        /// </summary>
        private bool visible=false;
        private double[] cursorValues = new double[0];
        private Color color;
        private float lineWidth;
        /// <summary>
        /// The constructor switches this to true.
        /// </summary>
        private bool lineVisibility = false;
        private bool enabled;
        private bool selectable = true;
        private bool _VisibleText;
        private string text;

        private List<CursorLine> cursorLines;

        #endregion

        #region Annoations

        bool _IsKeyDown;
        #endregion

        /// <summary>
        /// Creates new Cursor automatically assigned to given <see cref="Chart"/>.
        /// </summary>
        /// <param name="direction">Direction into which the cursor is inserted: horizontally or vertically.</param>
        public Cursor(CursorDirection direction)
        {
            cursorLines = new List<CursorLine>();
            this.direction = direction;
            cursorValues = new double[] { };
            visible = true;
            color = Color.Red;
            // Going through the Pen setter keeps the pen-change notification in one place.
            Pen = new Pen(color);
            lineWidth = pen.Width;
            // The default dash style comes from the freshly created pen.
            DashStyle = pen.DashStyle;

            enabled = true;
            _VisibleText = true;

            lineVisibility = true;
        }

        /// <summary>
        /// Creates new Cursor with special settings for the chart.
        /// </summary>
        /// <param name="direction">Direction of cursor inside the chart.</param>
        /// <param name="color">Color of the cursor.</param>
        /// <param name="lineWidth">Width of the cursor line.</param>
        /// <param name="dash">Dash style of the cursor line.</param>
        /// <param name="text">Text of the cursor</param>
        public Cursor(CursorDirection direction, Color color, float lineWidth, DashStyle dash, string text="")
            : this(direction)
        {
            this.color = color;
            this.lineWidth = lineWidth;
            // DashStyle is assigned while the previous pen still exists.
            this.DashStyle = dash;
            this.text = text;
            Pen = new Pen(color, lineWidth);
            // The new pen is created after DashStyle was assigned, so the dash style has to be
            // copied onto it here.
            pen.DashStyle = dash;
        }

        #region Dispose

        /// <summary>
        /// Returns whether the <see cref="Cursor"/> has been disposed.
        /// </summary>
        public bool Disposed
        {
            get { return disposed; }
        }

        /// <summary>
        /// Disposes <see cref="Cursor"/> creating <see cref="Chart"/>.
        /// </summary>
        /// <param name="disposing"><b>True</b> if <see cref="Dispose()"/> was called directly</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    // Always the first line is freed and then removed, until the list is empty.
                    // CursorLines gives a fresh wrapper on each read, so the count tracks the
                    // removals.
                    while (cursorLines.Count > 0)
                    {
                        CursorLines[0].SetAsFree();
                        this.RemoveCursorLine(CursorLines[0]);
                    }
                    pen.Dispose();

                }
            }
            // The flag is set on the finalizer path as well. There the lines and the pen are left
            // alone, because they are managed objects.
            this.disposed = true;
        }

        /// <summary>
        /// Contains all cursor lines of the cursor.
        /// </summary>
        public ReadOnlyCollection<CursorLine> CursorLines
        {
            // The wrapper is read-only but shows the live list, so later adds and removes show
            // through it.
            get { return new ReadOnlyCollection<CursorLine>(cursorLines); }
        }


        ~Cursor()
        {
            // Finalizer path: only the disposed flag is set, managed objects are not touched.
            Dispose(false);
        }

        /// <summary>
        /// Disposes the <see cref="Cursor"/> and allows automatic disposing of the created <see cref="Chart"/>.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Read only property returns chart object which created the actual cursor. Null if no charting object was created.
        /// </summary>
        public Chart ParentChart
        {
            get { return parentChart; }
            set { parentChart = value; }
        }

        /// <summary>
        /// Read only property returns Pen-object which is used for this cursor.
        /// </summary>
        public Pen Pen
        {
            get
            {
                return pen;
            }
            private set
            {
                // Reassigning the same Pen instance raises no event.
                if (pen != value)
                {
                    pen = value;
                    OnPenChanged();
                }
            }
        }

        /// <summary>
        /// Occurs when <see cref="Pen"/> has changed.
        /// </summary>
        public event EventHandler Cursor_PenChanged;

        private void OnPenChanged()
        { 
            var handler = Cursor_PenChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Cursor position between value 0 and 1.
        /// 0 means the left or the lower end of the charting area, 1 the right or upper one.
        /// </summary>
        [Category("Charting")]
        public float Position
        {
            get
            {
                return position;
            }
            set
            {
                // Position is not clamped. Values outside 0..1 are stored, and CheckValues
                // extrapolates beyond the axis range.
                if (position != value)
                {
                    position = value;
                    OnPositionChanged();
                }
            }
        }

        /// <summary>
        /// Occurs when cursor <see cref="Position"/> has changed.
        /// </summary>
        public event EventHandler PositionChanged;

        /// <summary>
        /// Handles any changes in the position of the <see cref="Cursor"/>. May be triggered through user interaction or by setting <see cref="Position"/>.
        /// </summary>
        protected virtual void OnPositionChanged()
        {
            //recalculate the cursor vaues whenever position is modified and cursor is part of a chart
            if (parentChart != null)
            {
                // Values are recalculated before PositionChanged is raised, so its handlers
                // already read the new CursorValues.
                CheckValues();           
            }

            var handler = PositionChanged;
            if (null != handler)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Value between 0 and 1.
        /// BorderWidth property represents the opened space in charting area ends if cursor is in border.
        /// </summary>
        public double BorderWidth
        {
            get
            {
                return borderWidth;
            }
            set
            {
                if (borderWidth != value)
                {
                    borderWidth = value;
                    OnBorderWidthChanged();
                }
            }
        }

        /// <summary>
        /// Occurs when <see cref="BorderWidth"/> has changed.
        /// </summary>
        public event EventHandler BorderWidthChanged;

        /// <summary>
        /// Handles any changes to the border width.
        /// </summary>
        protected internal virtual void OnBorderWidthChanged()
        {
            var handler = BorderWidthChanged;
            if (null != handler)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Direction of the cursor can be <b>horizontal</b> or <b>vertical.</b>
        /// </summary>
        [Category("Charting")]
        public CursorDirection Direction
        {
            get
            {
                return direction;
            }
            set
            {
                if (direction != value)
                {
                    direction = value;
                    OnDirectionChanged();
                }
            }
        }

        /// <summary>
        /// Occurs when <see cref="Direction"/> has changed.
        /// </summary>
        public event EventHandler DirectionChanged;

        /// <summary>
        /// Handles changes in direction.
        /// </summary>
        protected virtual void OnDirectionChanged()
        {
            var handler = DirectionChanged;
            if (null != handler) handler(this, EventArgs.Empty);
            // DirectionChanged handlers still see the values for the previous direction;
            // CheckValues then switches to the other axis set and raises CursorValuesChanged.
            CheckValues();
        }

        /// <summary>
        /// Returns true, if the cursor is visible in the ScopeXY-charting space.
        /// Useful for checking, if the cursor is outside the area caused by <see cref="Cursor.BorderWidth"/>.
        /// </summary>
        public bool IsInsideCharting
        {
            get
            {
                // BorderWidth widens the accepted range on both ends: with borderWidth 0.05,
                // position -0.03 is inside and -0.06 is outside.
                return (borderWidth + position >= 0 && position - borderWidth <= 1);
            }
        }

        /// <summary>
        /// Visibility of cursor.
        /// </summary>
        [Category("Charting")]
        public bool Visible
        {
            get
            {
                return visible;
            }
            set
            {
                if (visible != value)
                {
                    visible = value;
                    OnVisibleChanged();
                }
            }
        }

        /// <summary>
        /// Occurs when visibility of the <see cref="Cursor"/> has changed.
        /// </summary>
        public event EventHandler VisibleChanged;

        /// <summary>
        /// Handles changes in visibility.
        /// </summary>
        protected virtual void OnVisibleChanged()
        {
            var handler = VisibleChanged;
            if (null != handler)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Returns values of cursor. Index specifies, which axis is concerned to, e.g. cursorValues[0] returns the value of the cursor on 
        /// the highest, non logarithmic axis, which is concerned to the cursor. 
        /// </summary>
        [Category("Charting")]
        public double[] CursorValues
        {
            get
            {
                return cursorValues;
            }
            private set
            {
                // Any new array instance counts as a change, and CheckValues always builds a new
                // array. So while the cursor belongs to a chart, every Position or Direction
                // change raises CursorValuesChanged, even if the numbers are equal.
                if (cursorValues != value || cursorValues.Length!= value.Length)
                {
                    cursorValues = value;
                    OnCursorValuesChanged();
                }
                else
                {
                    for (int i = 0; i < value.Length; i++)
                    {
                        if (cursorValues[i] != value[i])
                        {
                            cursorValues = value;
                            OnCursorValuesChanged();
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Occurs when any <see cref="CursorValues"/> have changed.
        /// </summary>
        public event EventHandler<CursorChangedEventArgs> CursorValuesChanged;

        /// <summary>
        /// Handles any changes in the values of the cursor.
        /// </summary>
        protected virtual void OnCursorValuesChanged()
        {
            if (CursorValuesChanged != null)
            {
                // The event args get the current array and direction.
                CursorValuesChanged(this, new CursorChangedEventArgs(cursorValues,direction));
            }
        }
        [Category("Charting")]
        public Color Color
        {
            get
            {
                return color;
            }
            set
            {
                if (color != value)
                {
                    color = value;
                    //Necessary for changing color at runtime
                    OnColorChanged();
                }
            }
        }

        /// <summary>
        /// Occurs when cursor <see cref="Color"/> has changed.
        /// </summary>
        public event EventHandler ColorChanged;

        /// <summary>
        /// Handles cursor color change.
        /// </summary>
        protected virtual void OnColorChanged()
        {
            // Assigning through the Pen setter raises Cursor_PenChanged before ColorChanged. The
            // new pen keeps the current width and dash style.
            Pen = new Pen(color, lineWidth);
            Pen.DashStyle = DashStyle;
            var handler = ColorChanged;
            if (null != handler)
                handler(this, EventArgs.Empty);
        }
        [Category("Charting")]
        public float LineWidth
        {
            get
            {
                return lineWidth;
            }
            set
            {
                // Zero or negative widths are ignored without any notice.
                if (lineWidth != value && value > 0)
                {
                    lineWidth = value;
                    OnLineWidthChanged();
                }
            }
        }

        /// <summary>
        /// Occurs when the cursor's <see cref="LineWidth"/> has changed.
        /// </summary>
        public event EventHandler LineWidthChanged;

        /// <summary>
        /// Handles changes to the cursor's line width property.
        /// </summary>
        protected virtual void OnLineWidthChanged()
        {
            // The width is changed on the existing pen, so Cursor_PenChanged is not raised.
            pen.Width = lineWidth;
            var handler = LineWidthChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Visibility of the lines of which the cursors consists.
        /// </summary>
        [Category("Charting")]
        public bool LineVisibility
        {
            get
            {
                return lineVisibility;
            }
            set
            {
                if (lineVisibility != value)
                {
                    lineVisibility = value;
                    OnLineVisibilityChanged();
                }
            }
        }

        /// <summary>
        /// Occurs when visibility of the <see cref="Cursor"/> line has changed.
        /// </summary>
        public event EventHandler LineVisibilityChanged;

        /// <summary>
        /// Handles changes to the line visibility.
        /// </summary>
        protected virtual void OnLineVisibilityChanged()
        {
            var handler = LineVisibilityChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
            // Cursor line visibility changes the chart layout, so the layout is invalidated after
            // the event.
            if (this.parentChart != null) this.parentChart.InvalidateLayout();
        }
        /// <summary>
        /// Enabling and disabling of the cursor.
        /// </summary>
        [Category("Charting")]
        public bool Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                if (enabled != value)
                {
                    enabled = value;
                    OnEnabledChanged();
                }
            }
        }

        /// <summary>
        /// Occurs when the <see cref="Cursor"/> is enabled or disabled.
        /// </summary>
        public event EventHandler EnabledChanged;

        /// <summary>
        /// Handles changes in the state of the <see cref="Cursor"/> (Disabled/Enabled).
        /// </summary>
        protected internal virtual void OnEnabledChanged()
        {
            EventHandler handler = EnabledChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Allows user to select the cursor.
        /// </summary>
        [Category("Charting")]
        public bool Selectable
        {
            get
            {
                return selectable;
            }
            set
            {
                if (selectable != value)
                {
                    selectable = value;
                    OnSelectableChanged();
                }
            }
        }

        /// <summary>
        /// Occures when <see cref="Selectable"/> has changed.
        /// </summary>
        public event EventHandler SelectableChanged;


        /// <summary>
        /// Handles changes in selectability.
        /// </summary>
        protected internal virtual void OnSelectableChanged()
        {
            if (SelectableChanged != null)
            {
                SelectableChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Visibility of the Text
        /// </summary>
        public bool VisibleText
        {
            get
            {
                return _VisibleText;
            }
            set
            {
                if (_VisibleText != value)
                {
                    _VisibleText = value;
                    OnVisibleTextChanged();
                }
            }
        }

        /// <summary>
        /// Occurs when visibility of the text has changed.
        /// </summary>
        public event EventHandler VisibleTextChanged;

        /// <summary>
        /// Handles changes in the visibility of the text.
        /// </summary>
        protected internal virtual void OnVisibleTextChanged()
        {
            EventHandler handler = VisibleTextChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Text of the cursor
        /// </summary>
        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                if (text != value)
                {
                    text = value;
                    OnTextChanged();
                }
            }
        }

        /// <summary>
        /// Occurs when text has changed.
        /// </summary>
        public event EventHandler TextChanged;

        /// <summary>
        /// Handles changes to the text.
        /// </summary>
        protected internal virtual void OnTextChanged()
        {
            if (TextChanged != null)
            {
                TextChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Returns true, if the mousekey is pressed.
        /// </summary>
        public bool IsKeyDown
        {
            get
            {
                return _IsKeyDown;
            }
            // Only code inside this assembly sets the mouse-key state.
            internal set
            {
                _IsKeyDown = value;
            }
        }

        protected override void OnDashStyleChanged()
        {
            // The pen takes the new dash style before the base raises its notification, so
            // handlers draw with the updated pen.
            pen.DashStyle = DashStyle;
            base.OnDashStyleChanged();
        }
        #endregion

        #region internal methods
        internal void AddCursorLine(CursorLine cursorLine)
        {
            // Duplicates are not checked: the same line can be added twice.
            cursorLines.Add(cursorLine);
        }

        internal void RemoveCursorLine(CursorLine cursorLine)
        {
            // Only the first occurrence is removed; an unknown line is ignored.
            cursorLines.Remove(cursorLine);
        }

        /// <summary>
        /// Checks for new cursor values and fires events if necessary.
        /// </summary>
        public void CheckValues()
        {
            if (parentChart != null)
            {
                if (direction == CursorDirection.Horizontal)
                {
                    // A horizontal cursor lies across the Y axes, so it gets one value per Y axis,
                    // in YAxes order.
                    double[] tempArr = new double[parentChart.YAxes.Count];
                    for (int i = 0; i < tempArr.Length; i++)
                    {
                        // Linear axes interpolate over the label range: with Min = -10, Difference
                        // = 20 and position 0.25, the value is -10 + 20 * 0.25 = -5. Logarithmic
                        // axes use the same formula as an exponent of 10.
                        if (!parentChart.YAxes[i].Logarithmic) tempArr[i] = (parentChart.YAxes[i].LabelRange.Min.ExplicitDouble) + (parentChart.YAxes[i].LabelRange.Difference) * position;
                        else tempArr[i] = Math.Pow(10, parentChart.YAxes[i].DisplayRange.Min.ExplicitDouble + parentChart.YAxes[i].DisplayRange.Difference * position);
                    }
                    CursorValues = tempArr;
                }
                else
                {
                    // A vertical cursor gets one value per X axis, in XAxes order.
                    double[] tempArr = new double[parentChart.XAxes.Count];
                    for (int i = 0; i < tempArr.Length; i++)
                    {
                        if (!parentChart.XAxes[i].Logarithmic) tempArr[i] = (parentChart.XAxes[i].LabelRange.Min.ExplicitDouble) + (parentChart.XAxes[i].LabelRange.Difference) * position;
                        else tempArr[i] = Math.Pow(10, parentChart.XAxes[i].LabelRange.Min.ExplicitDouble + parentChart.XAxes[i].LabelRange.Difference * position);
                    }
                    CursorValues = tempArr;
                }
            }
            else
            {
                // Without a parent chart the values are cleared through the field, so no
                // CursorValuesChanged event is raised.
                cursorValues = new double[0];
            }

        }
        #endregion

        #region methods

        /// <summary>
        /// Moves the cursor by shortest displacement values.
        /// </summary>
        /// <param name="pixel">Count of pixels to move.</param>
        public void Move(int pixel)
        {
            float difference;
            if (direction == CursorDirection.Vertical)
            {
                // A vertical cursor moves along X, so pixels are scaled by the canvas width: 50 px
                // on a 500 px wide canvas adds 0.1. This needs a parent chart with a canvas. A
                // zero width gives an infinite step, or NaN for zero pixels.
                difference = (float)pixel / (float)parentChart.Canvas.Width;
                this.Position += difference;
            }
            else
            {
                // A horizontal cursor moves along Y, so pixels are scaled by the canvas height.
                difference = (float)pixel / (float)parentChart.Canvas.Height;
                this.Position += difference;
            }
        }

        protected override void HighlightTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            highlightCount += 1;
            var newColor = Color;
            float lineWidth = LineWidth;
            // Ticks 1 to 19 draw the flashing style on top of the stored Color and LineWidth. The
            // 20th tick stops and detaches the timer and resets the counter for the next
            // Highlight.
            if (highlightCount < 20)
            {
                float lineWidthLocal;
                HighlightHelper.CalcHighlightStyle(highlightCount, Color, LineWidth, out newColor, out lineWidthLocal);
                lineWidth = LineWidth + lineWidthLocal;
            } else
            {
                ((Timer)sender).Stop();
                ((Timer)sender).Elapsed -= HighlightTimer_Elapsed;
                highlightCount = 0;
            }

            // The shared pen is changed in place rather than through the Pen setter, so
            // Cursor_PenChanged is not raised. On the last tick this puts back the plain Color and
            // LineWidth.
            Pen.Color = newColor;
            Pen.Width = lineWidth;
            if (this.parentChart != null && this.parentChart.Canvas != null)
                this.parentChart.Canvas.Invalidate();
        }

        public override void Highlight()
        {
            // The cursor is brought to the front first, so the flashing is not hidden by other
            // cursors.
            if (this.parentChart != null && this.parentChart.Canvas != null) this.parentChart.Canvas.BringCursorToFront(this);
            base.Highlight();
        }

        /// <summary>
        /// Returns true when the Cursor is at the given position.
        /// </summary>
        /// <param name="relativPosition">Relative position on the chart canvas.</param>
        /// <param name="position">Position in pixel on the chart canvas.</param>
        /// <param name="canvasSize">Size of the chart canvas.</param>
        /// <param name="minDif">Minimum distance to the Cursor</param>
        /// <returns>Returns true for the cursor which has the lowest distance to the given position.</returns>
        public override bool IsMouseOver(PointF relativPosition, Point position, Size canvasSize, ref SizeF minDif)
        {
            // Hidden, line-hidden, disabled or unselectable cursors are never hit.
            if (!Visible || !LineVisibility || !Enabled || !Selectable) return false;
            if (Direction == CursorDirection.Horizontal)
            {
                // Distances are in relative units (0..1), not pixels. minDif is shared across all
                // tested cursors, so true means closer than every cursor tested before: position
                // 0.4 and mouse 0.43 gives 0.03.
                float revDif = Math.Abs(Position - relativPosition.Y);
                if (revDif < minDif.Height)
                {
                    minDif.Height = revDif;
                    return true;
                }
            }
            else
            {
                float revDif = Math.Abs(Position - relativPosition.X);
                if (revDif < minDif.Width)
                {
                    minDif.Width = revDif;
                    return true;
                }
            }
            return false;
        }

        #endregion
    }


}
