using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace TwinCAT.Scope2.Charting.ChartingBase
{
    public interface IGrid : IDisposable
    {
        /// <summary>
        /// The axis that owns this grid; it has only a getter.
        /// </summary>
        Axis ParentAxis { get; }

        /// <summary>
        /// Gibt an ob die GridLine-Objekte sichtbar sind.
        /// </summary>
        bool Visible { get; set; }

        /// <summary>
        /// Gibt an ob die GridLines unterstützt werden
        /// </summary>
        bool Enabled { get; set; }

        Color Color { get; set; }
        int LineWidth { get; set; }
        /// <summary>
        /// Only a getter: the pen's look is set through Color, LineWidth and DashStyle.
        /// </summary>
        Pen Pen { get; }
        DashStyle DashStyle { get; set; }
        event EventHandler VisibleChanged;
        event EventHandler ColorChanged;
        event EventHandler LineWidthChanged;
    }
}
