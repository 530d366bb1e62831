/*
 * Renders one character as a seven-segment digit on a WinForms user control. Setting Number, Activ
 * or BackColor runs ShowNumber, which stores a lit or unlit color for each of the seven segments,
 * or for the sign bar, and then requests a repaint, marshalling to the UI thread when needed. The
 * Paint handler reads only those stored colors and draws hexagonal segments inside a box kept at a
 * width-to-height ratio of 1:2. The right quarter of the control is kept free for an optional dot
 * or comma. The unlit color is derived from the background, and clicks are raised through
 * Member_Clicked.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TwinCAT.Measurement.ProjectBase;


namespace TwinCAT.Measurement.Scope.Control
{
    /// <summary>
    /// A Control which shows a number with a 7-segment display
    /// </summary>
    internal partial class Digit : UserControl
    {
        /// <summary>
        /// Which decimal mark is painted when HasSeparator is true; none means the mark has not
        /// been chosen from the culture yet.
        /// </summary>
        private enum Separators
        {
            none,
            dot,
            comma
        }

        #region fields

        /// <summary>
        /// Current fill of the top segment, copied from Activ or _inactiv by the digit methods; all
        /// seven segment fields keep their default value until ShowNumber first runs.
        /// </summary>
        Color _topColor;
        Color _topRightColor;
        Color _topLeftColor;
        Color _middleColor;
        Color _bottomRightColor;
        Color _bottomLeftColor;
        Color _bottomColor;
        /// <summary>
        /// Fill of the horizontal bar drawn in place of the segments when Number is '-' or '+';
        /// only Minus and Plus assign it.
        /// </summary>
        Color _minusColor;
        /// <summary>
        /// Unlit segment color: light grey at first, then recomputed from BackColor by
        /// CalculateInactiv on every background change.
        /// </summary>
        Color _inactiv;
        /// <summary>
        /// Lit segment color, red by default; it is copied into the segment fields, so a change
        /// needs ShowNumber to take effect.
        /// </summary>
        Color _activ;

        /// <summary>
        /// Gap in pixels taken off the ends of every segment so neighbouring segments do not touch;
        /// it also sets the separator's distance from the right edge.
        /// </summary>
        float _segmentMargin;

        /// <summary>
        /// Character being shown; its default value matches none of the ShowNumber cases.
        /// </summary>
        char _number;

        Separators _usedSeparator;
        bool _hasSeparator;
        #endregion

        #region ctor

        /// <summary>
        /// InitializeComponent must run first because it wires the BackColorChanged, Click and
        /// Paint handlers.
        /// </summary>
        public Digit()
        {
            InitializeComponent();

            _usedSeparator = Separators.none;

            _segmentMargin = 1;

            // Only the color values are set here; the segment fields stay unassigned until Number,
            // Activ or BackColor changes and ShowNumber runs.
            _activ = Color.FromArgb(239, 0, 0);
            _inactiv = Color.FromArgb(220, 220, 220);
        }

        #endregion

        #region properties

        /// <summary>
        /// The Color of the activated segments
        /// </summary>
        public Color Activ
        {
            get { return _activ; }
            set
            {
                // ShowNumber runs only on a real change, because the segment fields hold copies of
                // the old lit color.
                if (_activ != value)
                {
                    _activ = value;

                    ShowNumber();
                }
            }
        }

        internal float SegmentMargin
        {
            get { return _segmentMargin; }
            set
            {
                // The setter does not invalidate, so a new margin is visible only at the next
                // repaint caused by something else.
                if (_segmentMargin != value)
                {
                    _segmentMargin = value;
                }
            }
        }

        /// <summary>
        /// The number which is shown by the Digit
        /// </summary>
        public char Number
        {
            get { return _number; }
            set
            {
                // Assigning the same character again does no work and triggers no repaint.
                if (_number != value)
                {
                    _number = value;

                    ShowNumber();
                }
            }
        }

        public bool HasSeparator
        {
            get { return _hasSeparator; }
            set
            {
                if (value != _hasSeparator)
                {
                    _hasSeparator = value;
                    // The mark is chosen from the current culture only once, on the first change,
                    // and is kept afterwards. A decimal separator of "." gives a dot, "," gives a
                    // comma, and any other string falls back to a dot.
                    if (_usedSeparator == Separators.none)
                    {
                        switch (System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)
                        {
                            case ".":
                                _usedSeparator = Separators.dot;
                                break;
                            case ",":
                                _usedSeparator = Separators.comma;
                                break;
                            default:
                                _usedSeparator = Separators.dot;
                                break;
                        }
                    }
                    // Unlike ShowNumber, this Invalidate is not marshalled, so the property is set
                    // from the UI thread.
                    Invalidate();
                }
            }
        }

        #endregion

        #region functions

        /// <summary>
        /// Turns the current character into segment colors, then schedules a repaint.
        /// </summary>
        private void ShowNumber()
        {
            // '-' and '+' set only the sign bar color and leave the seven segment fields as they
            // were, because Paint draws just the bar for these characters. Any character not
            // listed turns all segments off but leaves the sign bar color unchanged.
            switch (_number)
            {
                case '1':
                    One();
                    break;
                case '2':
                    Two();
                    break;
                case '3':
                    Three();
                    break;
                case '4':
                    Four();
                    break;
                case '5':
                    Five();
                    break;
                case '6':
                    Six();
                    break;
                case '7':
                    Seven();
                    break;
                case '8':
                    Eight();
                    break;
                case '9':
                    Nine();
                    break;
                case '0':
                    Zero();
                    break;
                case '-':
                    Minus();
                    break;
                case '+':
                    Plus();
                    break;
                default:
                    Deactivate();
                    break;
            }
            // Setters and the background handler can run on a worker thread, so the repaint is
            // posted to the control's thread with BeginInvoke, which does not wait.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(() =>
                {
                    this.Invalidate();
                }));
            }
            else
            {
                this.Invalidate();
            }
        }

        /// <summary>
        /// Each digit method writes all seven segment fields: Activ for lit segments and _inactiv
        /// for the rest. For example, one lights only the two right-hand segments.
        /// </summary>
        internal void One()
        {
            _topColor = _inactiv;
            _topRightColor = Activ;
            _topLeftColor = _inactiv;
            _middleColor = _inactiv;
            _bottomRightColor = Activ;
            _bottomLeftColor = _inactiv;
            _bottomColor = _inactiv;
        }

        internal void Two()
        {
            _topColor = Activ;
            _topRightColor = Activ;
            _topLeftColor = _inactiv;
            _middleColor = Activ;
            _bottomRightColor = _inactiv;
            _bottomLeftColor = Activ;
            _bottomColor = Activ;
        }

        internal void Three()
        {
            _topColor = Activ;
            _topRightColor = Activ;
            _topLeftColor = _inactiv;
            _middleColor = Activ;
            _bottomRightColor = Activ;
            _bottomLeftColor = _inactiv;
            _bottomColor = Activ;
        }

        internal void Four()
        {
            _topColor = _inactiv;
            _topRightColor = Activ;
            _topLeftColor = Activ;
            _middleColor = Activ;
            _bottomRightColor = Activ;
            _bottomLeftColor = _inactiv;
            _bottomColor = _inactiv;
        }

        internal void Five()
        {
            _topColor = Activ;
            _topRightColor = _inactiv;
            _topLeftColor = Activ;
            _middleColor = Activ;
            _bottomRightColor = Activ;
            _bottomLeftColor = _inactiv;
            _bottomColor = Activ;
        }

        internal void Six()
        {
            _topColor = Activ;
            _topRightColor = _inactiv;
            _topLeftColor = Activ;
            _middleColor = Activ;
            _bottomRightColor = Activ;
            _bottomLeftColor = Activ;
            _bottomColor = Activ;
        }

        internal void Seven()
        {
            _topColor = Activ;
            _topRightColor = Activ;
            _topLeftColor = _inactiv;
            _middleColor = _inactiv;
            _bottomRightColor = Activ;
            _bottomLeftColor = _inactiv;
            _bottomColor = _inactiv;
        }

        internal void Eight()
        {
            _topColor = Activ;
            _topRightColor = Activ;
            _topLeftColor = Activ;
            _middleColor = Activ;
            _bottomRightColor = Activ;
            _bottomLeftColor = Activ;
            _bottomColor = Activ;
        }

        internal void Nine()
        {
            _topColor = Activ;
            _topRightColor = Activ;
            _topLeftColor = Activ;
            _middleColor = Activ;
            _bottomRightColor = Activ;
            _bottomLeftColor = _inactiv;
            _bottomColor = Activ;
        }

        internal void Zero()
        {
            _topColor = Activ;
            _topRightColor = Activ;
            _topLeftColor = Activ;
            _middleColor = _inactiv;
            _bottomRightColor = Activ;
            _bottomLeftColor = Activ;
            _bottomColor = Activ;
        }

        /// <summary>
        /// Lit bar: Paint draws it for '-'.
        /// </summary>
        internal void Minus()
        {
            _minusColor = Activ;
        }

        internal void Plus()
        {
            // For '+' the bar is drawn in the unlit color, so it looks the same as the unused
            // segments.
            _minusColor = _inactiv;
        }

        internal void Deactivate()
        {
            _topColor = _inactiv;
            _topRightColor = _inactiv;
            _topLeftColor = _inactiv;
            _middleColor = _inactiv;
            _bottomRightColor = _inactiv;
            _bottomLeftColor = _inactiv;
            _bottomColor = _inactiv;
        }

        /// <summary>
        /// Builds the unlit color by darkening the background by 8 per channel, with a floor at 0.
        /// If all three channels are below 20 it lightens by 12 instead, so segments stay visible
        /// on near-black. For example, (100, 150, 200) gives (92, 142, 192), and (0, 0, 0) gives
        /// (12, 12, 12). Alpha is copied unchanged.
        /// </summary>
        internal void CalculateInactiv()
        {
            var r = Convert.ToInt32(this.BackColor.R);
            var g = Convert.ToInt32(this.BackColor.G);
            var b = Convert.ToInt32(this.BackColor.B);

            int i = 8;
            if (r < 20 && g < 20 && b < 20) { i = -12; }             
            // With i negative the comparison is always false, so the subtraction adds 12 to each
            // channel.
            b = i > b ? 0 : b - i;
            g = i > g ? 0 : g - i;
            r = i > r ? 0 : r - i;

            _inactiv = Color.FromArgb(this.BackColor.A, r, g, b);
        }

        #endregion

        #region events

        /// <summary>
        /// Event occurs when a Member of the control was clicked
        /// </summary>
        public event EventHandler<MeasurementMemberBase> Member_Clicked;

        /// <summary>
        /// Fits a 1:2 box into the control, draws either the sign bar or seven hexagonal segments
        /// with their stored colors, and then draws the optional separator.
        /// </summary>
        private void Digit_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            // The height keeps a small margin of Width/25, and the width leaves a quarter of the
            // control for the separator. With the default 500x800 size, height = 780 and width =
            // 375.
            float height = Height - Width / 25f;
            float width = Width - Width / 4f;
            float x = 0;
            float y = 0;
            // The box is forced to height = 2 x width by shrinking whichever side is too large. In
            // the 500x800 case, 780/2 > 375, so height becomes 750.
            if (height / 2 > width)
                height = width * 2;
            else if (width * 2 > height)
                width = height / 2;
            // The box is centred in the area left of the separator strip, and vertically in the
            // full height. In the 500x800 case, x = 0 and y = 25.
            x = (Width - Width / 4f - width) / 2;
            y = (Height - height) / 2;
            if (Number == '-' || Number == '+')
            {
                // The sign bar is centred on the full control width, because no separator strip is
                // used for it. The bar is height/8 thick and centred on the box's mid-line.
                x = (this.Width - width) / 2f;
                e.Graphics.FillRectangle(new SolidBrush(_minusColor), x, y + (height / 2 - height / 16), width, height / 8);
            }
            else
            {
                // Segment corners are fixed fractions of the box. Horizontal segments are
                // shortened by _segmentMargin along x, and vertical ones along y, which leaves the
                // gaps between them.
                e.Graphics.FillPolygon(new SolidBrush(_topColor), new PointF[6]
                    {
                        new PointF(x + width / 16+_segmentMargin,y+height/32),
                        new PointF(x + width / 8+_segmentMargin,y),
                        new PointF(x + width / 8 * 7-_segmentMargin,y),
                        new PointF(x + width / 16 * 15-_segmentMargin,y+height/32),
                        new PointF(x + width / 4 * 3-_segmentMargin,y+height/8),
                        new PointF(x + width / 4+_segmentMargin,y+height/8)
                    });
                e.Graphics.FillPolygon(new SolidBrush(_topLeftColor), new PointF[6]
                    {
                        new PointF(x + width / 16,y+height/32+_segmentMargin),
                        new PointF(x + width / 4,y+height/8+_segmentMargin),
                        new PointF(x + width / 4,y+height/2-height/16-_segmentMargin),
                        new PointF(x + width / 8,y+height/2-_segmentMargin),
                        new PointF(x,y+height/2-height/16-_segmentMargin),
                        new PointF(x,y+height/16+_segmentMargin)
                    });
                e.Graphics.FillPolygon(new SolidBrush(_topRightColor), new PointF[6]
                    {
                        new PointF(x + width / 16 * 15,y+height/32+_segmentMargin),
                        new PointF(x + width / 4 * 3,y+height/8+_segmentMargin),
                        new PointF(x + width / 4 * 3,y+height/2-height/16-_segmentMargin),
                        new PointF(x + width / 8 * 7,y+height/2-_segmentMargin),
                        new PointF(x + width,y+height/2-height/16-_segmentMargin),
                        new PointF(x + width,y+height/16+_segmentMargin)
                    });
                e.Graphics.FillPolygon(new SolidBrush(_middleColor), new PointF[6]
                    {
                        new PointF(x + width / 8+_segmentMargin,y+height/2),
                        new PointF(x + width / 4+_segmentMargin,y+height/2-height/16),
                        new PointF(x + width / 4 * 3-_segmentMargin,y+height/2-height/16),
                        new PointF(x + width / 8 * 7-_segmentMargin,y+height/2),
                        new PointF(x + width / 4 * 3-_segmentMargin,y+height/2+height/16),
                        new PointF(x + width / 4+_segmentMargin,y+height/2+height/16)
                    });
                e.Graphics.FillPolygon(new SolidBrush(_bottomLeftColor), new PointF[6]
                    {
                        new PointF(x + width / 8,y+height/2+_segmentMargin),
                        new PointF(x + width / 4,y+height/2+height/16+_segmentMargin),
                        new PointF(x + width / 4,y+height/8*7-_segmentMargin),
                        new PointF(x + width / 16,y+height/32*31-_segmentMargin),
                        new PointF(x,y+height/16*15-_segmentMargin),
                        new PointF(x,y+height/2+height/16+_segmentMargin)
                    });
                e.Graphics.FillPolygon(new SolidBrush(_bottomRightColor), new PointF[6]
                    {
                        new PointF(x + width / 8 * 7,y+height/2+_segmentMargin),
                        new PointF(x + width,y+height/2+height/16+_segmentMargin),
                        new PointF(x + width,y+height/16*15-_segmentMargin),
                        new PointF(x + width / 16 * 15,y+height/32*31-_segmentMargin),
                        new PointF(x + width / 4 * 3,y+height/8*7-_segmentMargin),
                        new PointF(x + width / 4 * 3,y+height/2+height/16+_segmentMargin)
                    });
                e.Graphics.FillPolygon(new SolidBrush(_bottomColor), new PointF[6]
                    {
                        new PointF(x + width / 16+_segmentMargin,y+height/32*31),
                        new PointF(x + width / 4+_segmentMargin,y+height/8*7),
                        new PointF(x + width / 4 * 3-_segmentMargin,y+height/8*7),
                        new PointF(x + width / 16 * 15-_segmentMargin,y+height/32*31),
                        new PointF(x + width / 8 * 7-_segmentMargin,y+height),
                        new PointF(x + width / 8+_segmentMargin,y+height)
                    });
                if (_hasSeparator)
                {
                    // The separator size is a quarter of the control width (integer division)
                    // minus two margins, capped at a third of the digit height. In the 500x800
                    // case it is 123, placed at x = 376 and y = 652.
                    float sep = (Width / 4 - _segmentMargin * 2);
                    if (sep > height / 3) { sep = height / 3; }
                    float x_sep = Width - sep - _segmentMargin;
                    float y_sep = y + height - sep;

                    // Separators.none draws nothing. The lit color is always used, regardless of
                    // the digit's own segment colors.
                    switch (_usedSeparator)
                    {
                        case Separators.comma:
                            e.Graphics.FillPolygon(new SolidBrush(Activ), new PointF[4]
                                {
                                new PointF(x_sep + sep / 4, y_sep),
                                new PointF(x_sep, y_sep + sep),
                                new PointF(x_sep + sep / 2, y_sep + sep),
                                new PointF(x_sep + sep, y_sep),
                                });
                            break;
                        case Separators.dot:
                            e.Graphics.FillEllipse(new SolidBrush(Activ), x_sep, y_sep, sep, sep);
                            break;
                    }

                   
                }
            }
        }

        /// <summary>
        /// The unlit color must be recomputed before ShowNumber copies it into the segment fields;
        /// in the other order the segments would keep the old background shade.
        /// </summary>
        private void Digit_BackColorChanged(object sender, EventArgs e)
        {
            CalculateInactiv();
            ShowNumber();
        }

        private void Digit_Click(object sender, EventArgs e)
        {
            // Raises the event with this digit as sender and null as the member data.
            Member_Clicked?.Invoke(this, null);
        }

        #endregion
    }
}
