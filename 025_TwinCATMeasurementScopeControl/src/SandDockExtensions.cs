/*
 * Tells whether the mouse cursor lies over the active inner control of a SandDock dock control.
 */
using TD.SandDock;
using System.Drawing;
using System.Windows.Forms;

namespace TwinCAT.Measurement.Scope.Control
{
    internal static class SandDockExtensions
    {
        internal static bool IsMouseOverInnerControl(this DockControl dockControl)
        {

            // A null dock control or no active control gives false.
            if (dockControl?.ActiveControl == null)
            {
                return false;
            }
            Rectangle rect = dockControl.ActiveControl.ClientRectangle;
            // The rectangle is moved into screen coordinates so it can be compared with
            // Cursor.Position, which is in screen coordinates.
            rect.Location = dockControl.ActiveControl.PointToScreen(dockControl.ActiveControl.Location);

            return rect.Contains(Cursor.Position);
        }
    }
}
