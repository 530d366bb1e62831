using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using TwinCAT.Scope2.Charting;

namespace TwinCAT.Scope2.Charting.ChartingBase
{
    /// <summary>
    /// Cusor positions drawn in a <see cref="ChartCanvasBase">ChartCanvasBase</see> element.
    /// A cursor point is able to control it's own visibility.
    /// </summary>
    public abstract class ChartingCursorPoint : ChartElement
    {
        #region constants

        /// <summary>
        /// Alpha applied to the cursor colour to derive MarkerLineColor; 150 of 255 makes the
        /// marker line partly transparent.
        /// </summary>
        protected const int _AlphaMarkerLine = 150;

        #endregion

        #region fields

        private float _XPosition;
        private float _YPosition;
        private int _LineWidth;
        private DashStyle _DashStyle;
        private int _Size;
        private Color _Color;
        private Color _MarkerLineColor;
        private MarkerType _MarkerType;

        #endregion


        #region abstract members

        #region properties

        /// <summary>
        /// A <see cref="ChartCanvasBase" /> element or null,
        /// a <see cref="ChartingCursorPoint" /> belongs to.
        /// </summary>
        protected abstract ChartCanvasBase _ParentCanvas { get; }
        #endregion
        #endregion

        /// <summary>
        /// Preferred size scales with LineWidth: a cross at width 2 gives 16 x 16, a circle gives
        /// 10 x 10. Cross is tested first, so a combined Cross|Circle value takes the cross size;
        /// no marker gives 0 x 0.
        /// </summary>
        internal override void SetPreferredSize()
        {
            base.SetPreferredSize();
            if((MarkerType & MarkerType.Cross) == MarkerType.Cross)
                PreferredSize = new Size(this.LineWidth * 8, this.LineWidth * 8);
            else if ((MarkerType & MarkerType.Circle) == MarkerType.Circle)
                PreferredSize = new Size(this.LineWidth * 5, this.LineWidth * 5);
            else
                PreferredSize = new Size(0, 0);
        }

        /// <summary>
        /// Setting the properties here, not the fields, raises their change events during
        /// construction, so OnLineWidthChanged and OnColorChanged also run and MarkerLineColor gets
        /// its value from the black default.
        /// </summary>
        public ChartingCursorPoint()
        {
            LineWidth = 1;
            Color = Color.Black;
            MarkerType = MarkerType.Circle;
            this.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
        }

        /// <summary>
        /// Resets a reused cursor; because LineWidth only notifies on a real change, no event fires
        /// if it is already 1.
        /// </summary>
        protected internal void Init()
        {
            LineWidth = 1;
            Visible = true;
        }

        #region properties

        /// <summary>
        /// Gets or sets the absolute X position of a cursor
        /// in absolute pixels of the parent control.
        /// </summary>
        public float XPosition
        {
            get { return _XPosition; }
            set
            {
                // The equality guard keeps repeated assignments of the same position from raising
                // events and relayouts.
                if (_XPosition != value)
                {
                    _XPosition = value;
                    OnXPositionChanged();
                }
            }
        }
        /// <summary>
        /// Occures after <see cref="XPosition"/> changed to another value.
        /// </summary>
        public event EventHandler XPositionChanged;
        /// <summary>
        /// Raises the event <see cref="XPositionChanged"/>.
        /// </summary>
        protected internal virtual void OnXPositionChanged()
        {
            // Preferred size is refreshed before handlers run, so XPositionChanged subscribers
            // already see the updated size.
            SetPreferredSize();
            if (XPositionChanged != null)
                XPositionChanged(this, EventArgs.Empty);
            InvalidateLayout();
        }

        /// <summary>
        /// Gets or sets the absolute Y position of a cursor
        /// in absolute pixels of the parent control.
        /// </summary>
        public float YPosition
        {
            get { return _YPosition; }
            set
            {
                if (_YPosition != value)
                {
                    _YPosition = value;
                    OnYPositionChanged();
                }
            }
        }
        /// <summary>
        /// Occures after <see cref="YPosition"/> changed to another value.
        /// </summary>
        public event EventHandler YPositionChanged;
        /// <summary>
        /// Raises the event <see cref="YPositionChanged"/>.
        /// </summary>
        protected internal virtual void OnYPositionChanged()
        {
            // Unlike the X path, handlers here run before SetPreferredSize, so they may still see
            // the previous preferred size.
            if (YPositionChanged != null)
                YPositionChanged(this, EventArgs.Empty);
            SetPreferredSize();
            InvalidateLayout();
        }


        /// <summary>
        /// Gets the line width of a <see cref="ChartingCursor" />
        /// identifier line.
        /// </summary>
        protected int MarkerLineWidth
        {
            // Truncates toward zero: LineWidth 1 gives 0, LineWidth 3 gives 2.
            get { return (int)(this.LineWidth * 0.8); }
        }

        /// <summary>
        /// Gets or sets the line width of <see cref="ChartingCursor" />.
        /// </summary>
        public int LineWidth
        {
            get { return _LineWidth; }
            set
            {
                if (_LineWidth != value)
                {
                    _LineWidth = value;
                    OnLineWidthChanged();
                }
            }
        }
        /// <summary>
        /// Occures after <see cref="LineWidth"/> changed to another value.
        /// </summary>
        public event EventHandler LineWidthChanged;
        /// <summary>
        /// Raises the event <see cref="LineWidthChanged"/>.
        /// </summary>
        protected internal virtual void OnLineWidthChanged()
        {
            // Preferred size depends on LineWidth, so it is recomputed before handlers are told.
            SetPreferredSize();
            if (LineWidthChanged != null)
                LineWidthChanged(this, EventArgs.Empty);
            InvalidateLayout();
        }

        /// <summary>
        /// Gets or sets the <see cref="DashStyle" /> of <see cref="ChartingCursor" />.
        /// </summary>
        public DashStyle DashStyle
        {
            get { return _DashStyle; }
            set
            {
                if (_DashStyle != value)
                {
                    _DashStyle = value;
                    OnDashStyleChanged();
                }
            }
        }
        /// <summary>
        /// Occures after <see cref="DashStyle"/> changed to another value.
        /// </summary>
        public event EventHandler DashStyleChanged;
        /// <summary>
        /// Raises the event <see cref="DashStyleChanged"/>.
        /// </summary>
        protected internal virtual void OnDashStyleChanged()
        {
            if (DashStyleChanged != null)
                DashStyleChanged(this, EventArgs.Empty);
            InvalidateLayout();
        }

        /// <summary>
        /// Gets or sets the size of the 
        /// <see cref="ChartingCursor" /> control.
        /// </summary>
        public int Size
        {
            get { return _Size; }
            set
            {
                if (_Size != value)
                {
                    _Size = value;
                    OnSizeChanged();
                }
            }
        }
        /// <summary>
        /// Occures after <see cref="Size"/> changed to another value.
        /// </summary>
        public event EventHandler SizeChanged;
        /// <summary>
        /// Raises the event <see cref="SizeChanged"/>.
        /// </summary>
        protected internal void OnSizeChanged()
        {
            // Size does not feed into SetPreferredSize; only the layout is invalidated.
            if (SizeChanged != null)
                SizeChanged(this, EventArgs.Empty);
            InvalidateLayout();
        }

        /// <summary>
        /// Gets and sets the color of <see cref="ChartingCursor" />
        /// </summary>
        public Color Color
        {
            get { return _Color; }
            set
            {
                if (_Color != value)
                {
                    _Color = value;
                    OnColorChanged();
                }
            }
        }
        /// <summary>
        /// Occures after <see cref="Color"/> changed to another value.
        /// </summary>
        public event EventHandler ColorChanged;
        /// <summary>
        /// Raises the event <see cref="ColorChanged"/>.
        /// </summary>
        protected internal virtual void OnColorChanged()
        {
            if (ColorChanged != null)
                ColorChanged(this, EventArgs.Empty);
            // Runs after ColorChanged handlers, so they still see the old MarkerLineColor; the new
            // alpha-150 copy then raises MarkerLineColorChanged only if the derived value differs.
            MarkerLineColor = Color.FromArgb(_AlphaMarkerLine, Color.R, Color.G, Color.B);
            InvalidateLayout();
        }

        /// <summary>
        /// Read-only from outside: the private setter means this value only follows Color through
        /// OnColorChanged.
        /// </summary>
        public Color MarkerLineColor
        {
            get { return _MarkerLineColor; }
            private set
            {
                if (_MarkerLineColor != value)
                {
                    _MarkerLineColor = value;
                    OnMarkerLineColorChanged();
                }
            }
        }
        public event EventHandler MarkerLineColorChanged;
        protected internal virtual void OnMarkerLineColorChanged()
        {
            if (MarkerLineColorChanged != null)
                MarkerLineColorChanged(this, EventArgs.Empty);
            InvalidateLayout();
        }

        /// <summary>
        /// Occures after <see cref="ChartElement.Visible" /> changed to another value.
        /// </summary>
        public event EventHandler VisibleChanged;
        /// <summary>
        /// Overrides <see cref="ChartElement.OnVisibleChanged">OnVisibleChanged</see>,
        /// raises the event <see cref="VisibleChanged" /> and calls <see cref="ChartElement.InvalidateLayout" />.
        /// </summary>
        protected override void OnVisibleChanged()
        {
            if (VisibleChanged != null)
                VisibleChanged(this, EventArgs.Empty);
            InvalidateLayout();
        }

        /// <summary>
        /// Gets and sets a value of <see cref="MarkerType"/>, specifiing
        /// the style a <see cref="ChartingCursor" /> is drawn.
        /// </summary>
        /// <remarks>
        /// Specified values can be combined.
        /// </remarks>
        public MarkerType MarkerType
        {
            get { return _MarkerType; }
            set
            {
                if (_MarkerType != value)
                {
                    _MarkerType = value;
                    OnMarkerTypeChanged();
                }
            }
        }
        /// <summary>
        /// Occures after <see cref="MarkerType"/> changed to another value.
        /// </summary>
        public event EventHandler MarkerTypeChanged;
        /// <summary>
        /// Raises the event <see cref="MarkerTypeChanged"/>.
        /// </summary>
        protected internal virtual void OnMarkerTypeChanged()
        {
            if (MarkerTypeChanged != null)
                MarkerTypeChanged(this, EventArgs.Empty);
            InvalidateLayout();
        }
        #endregion

        /// <summary>
        /// Passes the cursor to <see cref="ChartCanvasBase.BringCursorToBack" />
        /// of the current parent canvas, if a parent canvas exists.
        /// </summary>
        public void BringToFront()
        {
            // The canvases append the point in BringCursorToBack, so it is painted last, in front.
            if (_ParentCanvas != null)
                _ParentCanvas.BringCursorToBack(this);
        }
        /// <summary>
        /// Brings a <see cref="ChartingCursor" /> behind of any other <see cref="ChartElement" />
        /// of the current parent canvas, if a parent canvas exists.
        /// </summary>
        public void BringToBack()
        {
            // The canvases insert the point first in BringCursorToFront, so it is painted first, behind.
            if (_ParentCanvas != null)
                _ParentCanvas.BringCursorToFront(this);
        }

        /// <summary>
        /// Sets a cursor free to be reused. Visibility is set to false and Tag is set to null.
        /// </summary>
        public virtual void SetAsFree()
        {
            // Visible is cleared before Tag, so VisibleChanged handlers still see the old Tag.
            Visible = false;
            Tag = null;
        }
    }
}
