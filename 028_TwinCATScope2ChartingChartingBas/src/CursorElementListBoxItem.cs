using System.Drawing;
using System.Windows.Forms;

namespace TwinCAT.Scope2.Charting.ChartingBase
{
    /// <summary>
    /// Row of the marker selector: draws the name of a cursor element in its header colours.
    /// </summary>
    internal class CursorElementListBoxItem : IMeasListBoxItem
    {
        public CursorElementListBoxItem(CursorElement cursorElement)
        {
            CursorElement = cursorElement;
        }

        public CursorElement CursorElement { get; private set; }

        public void drawItem(DrawItemEventArgs e)
        {
            // A null Color falls back to the window brush. That brush belongs to the system and is
            // not disposed, unlike the text brush below.
            e.Graphics.FillRectangle(CursorElement.Color ?? SystemBrushes.Window, e.Bounds);
            using (SolidBrush brush = new SolidBrush(CursorElement.TextColor))
            {
                e.Graphics.DrawString(CursorElement.Name, CursorElement.DefaultTitleLabelFont, brush, e.Bounds);
            }
            // The outline is one pixel smaller because DrawRectangle puts the right and bottom
            // edges on X + Width and Y + Height, outside the item.
            if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
                e.Graphics.DrawRectangle(SystemPens.Highlight, e.Bounds.X, e.Bounds.Y, e.Bounds.Width - 1, e.Bounds.Height - 1);
        }

        /// <summary>
        /// The list box falls back to ToString for item text, so it shows the same name as the
        /// drawing.
        /// </summary>
        public override string ToString()
        {
            return CursorElement.Name;
        }
    }
}
