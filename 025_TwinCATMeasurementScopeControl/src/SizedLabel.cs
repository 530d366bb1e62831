/*
 * Resizes a label's font so its text fits the control. The designer wires text, visibility and
 * resize events to handlers that call SetLabelFontSize. That method measures the text in the
 * current font, scales the font by the tighter of the height and width ratios, raises it to at
 * least MinFontSize, then takes off a tenth. Text changes honour AutoShrinkOnly; size, visibility
 * and handle creation always allow growth.
 */
using System.Drawing;
using System;
using System.Windows.Forms;

namespace TwinCAT.Measurement.Scope.Control
{
    internal partial class SizedLabel : Label
    {
        #region Constructors
        public SizedLabel()
        {
            InitializeComponent();
            DoubleBuffered = true;
            _minFontSize = 8.0f;
        }
        #endregion Constructors

        #region Methods
        //-----------------------------------------------------------------------
        private void SetLabelFontSize(bool ShrinkOnly)
        {
            // CreateGraphics needs a created handle, so resizing is skipped until OnHandleCreated;
            // empty or hidden text leaves the font unchanged.
            if (Created && Text != "" && Visible)
            {
                SizeF size;
                using (Graphics g = CreateGraphics())
                {
                    size = g.MeasureString(Text, Font);
                }

                float fontSize;
                if (!size.IsEmpty)
                {
                    float ratioV = Height / size.Height;
                    float ratioH = Width / size.Width;

                    // Example: a 100x20 label whose text measures 50x20 at 10pt gives ratios 1 and
                    // 2, so 10pt is kept before the margin.
                    float ratio = (ratioV < ratioH ? ratioV : ratioH);
                    fontSize = Font.Size * ratio;
                    if (fontSize < _minFontSize)
                    {
                        fontSize = _minFontSize;
                    }
                }
                else
                {
                    //font size is minimum
                    fontSize = _minFontSize;
                }
                // Keeps a tenth as margin: the 10pt above becomes 9pt.
                fontSize -= fontSize/10.0f;

                // With shrink-only, a larger computed size is dropped and the current font stays.
                if ( (ShrinkOnly) && ( Font.Size < fontSize ) )
                {
                    return;
                }

                Font = new Font(Font.Name, fontSize, Font.Style);
            }
        }
        #endregion Methods

        #region Event Handler
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            SetLabelFontSize(false);
        }

        private void SizedLabel_SizeChanged(object sender, EventArgs e)
        {
            SetLabelFontSize(false);
        }

        private void SizedLabel_TextChanged(object sender, System.EventArgs e)
        {
            SetLabelFontSize(_autoShrinkOnly);
        }
        #endregion Event Handler

        #region Properties
        private bool _autoShrinkOnly;
        public bool AutoShrinkOnly
        {
            get { return _autoShrinkOnly; }
            set
            {
                if (_autoShrinkOnly != value)
                {
                    _autoShrinkOnly = value;
                }
            }
        }

        private float _minFontSize;
        public float MinFontSize
        {
            get { return _minFontSize; }
            set
            {
                if (_minFontSize != value)
                {
                    _minFontSize = value;
                }
            }
        }
        #endregion Properties
    }
}
