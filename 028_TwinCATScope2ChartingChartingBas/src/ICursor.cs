/*
 * Contract for a cursor that raises mouse click and press events and hit-tests a point, updating a
 * by-ref minimum difference.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
namespace TwinCAT.Scope2.Charting.ChartingBase
{
    public interface ICursor
    {
        event EventHandler<MouseEventArgs> MouseClick;
        event EventHandler<MouseEventArgs> MouseDown;
        bool IsMouseOver(PointF relativPosition, Point position, Size canvasSize, ref SizeF minDif);
    }
}
