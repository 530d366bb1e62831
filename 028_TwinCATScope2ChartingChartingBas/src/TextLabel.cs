using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TwinCAT.Scope2.Charting.ChartingBase
{
    /// <summary>
    /// Chart element that draws a text in its client rectangle, with an optional background. The
    /// preferred size follows the measured text; an editable label opens a text box on a double
    /// click and reports the edited text through EditableTextChanged.
    /// </summary>
    public class TextLabel : ChartElement
    {
        /// <summary>
        /// Shared surface for measuring texts of every label.
        /// </summary>
        private static readonly Bitmap measureImage = new Bitmap(1, 1);
        private string text = string.Empty;
        private Font font = SystemFonts.DefaultFont;
        private Color color = Color.Black;
        private StringFormat drawStringFormat = new StringFormat();
        private Brush backgroundBrush;
        private bool showText = true;
        private bool canEditText;
        private string editableText = string.Empty;
        private TextBox editBox;

        public TextLabel()
            : base()
        {
        }

        public TextLabel(ChartElement parent)
            : base(parent)
        {
        }

        public TextLabel(ChartControl parentControl)
            : base(parentControl)
        {
        }

        /// <summary>
        /// Gets or sets the displayed text.
        /// </summary>
        [Category("Charting")]
        public string Text
        {
            get { return text; }
            set
            {
                if (value == null)
                    value = string.Empty;
                if (text != value)
                {
                    text = value;
                    OnTextChanged();
                }
            }
        }

        public event EventHandler TextChanged;

        protected virtual void OnTextChanged()
        {
            MeasureText();
            if (TextChanged != null)
                TextChanged(this, EventArgs.Empty);
        }

        [Category("Charting")]
        public Font Font
        {
            get { return font; }
            set
            {
                if (value != null && font != value)
                {
                    font = value;
                    MeasureText();
                }
            }
        }

        /// <summary>
        /// Gets or sets the color of the text.
        /// </summary>
        [Category("Charting")]
        public Color Color
        {
            get { return color; }
            set
            {
                if (color != value)
                {
                    color = value;
                    Refresh(ClientRectangle);
                }
            }
        }

        /// <summary>
        /// The format the text is drawn with; callers change its alignment and flags in place.
        /// </summary>
        public StringFormat DrawStringFormat
        {
            get { return drawStringFormat; }
            set { drawStringFormat = value ?? new StringFormat(); }
        }

        /// <summary>
        /// Fills the client rectangle before the text is drawn; null draws no background.
        /// </summary>
        public Brush BackgroundBrush
        {
            get { return backgroundBrush; }
            set
            {
                backgroundBrush = value;
                Refresh(ClientRectangle);
            }
        }

        /// <summary>
        /// False draws only the background.
        /// </summary>
        public bool ShowText
        {
            get { return showText; }
            set
            {
                if (showText != value)
                {
                    showText = value;
                    Refresh(ClientRectangle);
                }
            }
        }

        /// <summary>
        /// Allows the user to edit <see cref="EditableText"/> with a double click on the label.
        /// </summary>
        public bool CanEditText
        {
            get { return canEditText; }
            set { canEditText = value; }
        }

        public string EditableText
        {
            get { return editableText; }
            set
            {
                if (value == null)
                    value = string.Empty;
                if (editableText != value)
                {
                    editableText = value;
                    if (EditableTextChanged != null)
                        EditableTextChanged(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler EditableTextChanged;

        /// <summary>
        /// The preferred size is the measured text plus the margin; the size follows it at once,
        /// so a reader of Size sees the new text before the next layout.
        /// </summary>
        private void MeasureText()
        {
            Size measured = Size.Empty;
            if (text.Length > 0)
            {
                lock (measureImage)
                {
                    using (Graphics g = Graphics.FromImage(measureImage))
                    {
                        SizeF s = g.MeasureString(text, font);
                        measured = new Size((int)Math.Ceiling(s.Width), (int)Math.Ceiling(s.Height));
                    }
                }
            }
            else
                measured = new Size(0, font.Height);
            Size preferred = new Size(measured.Width + Margin.Horizontal, measured.Height + Margin.Vertical);
            if (preferred == PreferredSize)
                return;
            PreferredSize = preferred;
            Size = preferred;
            InvalidateLayout();
        }

        internal override void SetPreferredSize()
        {
            base.SetPreferredSize();
            MeasureText();
        }

        protected override void OnMarginChanged()
        {
            base.OnMarginChanged();
            MeasureText();
        }

        /// <summary>
        /// When the label offers its text as tool tip: never, when the text is cut, or always.
        /// </summary>
        public ShowToolTip UseToolTip { get; set; } = ShowToolTip.Invisible;

        public override TooltipInformation GetToolTipText(Point location)
        {
            bool show = UseToolTip == ShowToolTip.AlwaysVisible
                || (UseToolTip == ShowToolTip.VisibleIfSpaceToSmall && PreferredSize.Width > ClientRectangle.Width);
            if (show && Visible && text.Length > 0 && ClientRectangle.Contains(location))
                return new TooltipInformation(text, location);
            return base.GetToolTipText(location);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (backgroundBrush != null)
                e.Graphics.FillRectangle(backgroundBrush, ClientRectangle);
            if (showText && text.Length > 0)
            {
                using (SolidBrush brush = new SolidBrush(color))
                {
                    e.Graphics.DrawString(text, font, brush, ClientRectangle, drawStringFormat);
                }
            }
        }

        internal override bool RaiseMouseClick(MouseEventArgs e)
        {
            if (canEditText && e.Clicks > 1 && ParentControl != null)
            {
                BeginEdit();
                return true;
            }
            return base.RaiseMouseClick(e);
        }

        /// <summary>
        /// Lays a text box over the label; Enter or leaving the box takes the text, Escape drops it.
        /// </summary>
        private void BeginEdit()
        {
            EndEdit(false);
            editBox = new TextBox { Text = editableText, Font = font, Bounds = ClientRectangle };
            new TextBoxCmHandler(editBox);
            editBox.KeyDown += delegate (object sender, KeyEventArgs e)
            {
                if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape)
                    EndEdit(e.KeyCode == Keys.Enter);
            };
            editBox.LostFocus += delegate { EndEdit(true); };
            ParentControl.Controls.Add(editBox);
            editBox.BringToFront();
            editBox.Focus();
        }

        private void EndEdit(bool takeText)
        {
            TextBox box = editBox;
            if (box == null)
                return;
            editBox = null;
            if (takeText)
                EditableText = box.Text;
            if (box.Parent != null)
                box.Parent.Controls.Remove(box);
            box.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                EndEdit(false);
            base.Dispose(disposing);
        }
    }
}
