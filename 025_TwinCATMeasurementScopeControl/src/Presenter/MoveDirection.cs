/*
 * Maps each move direction onto the Windows Forms left and right arrow key codes.
 */
using System.Windows.Forms;

namespace TwinCAT.Measurement.Scope.Control.Presenter
{
    internal enum MoveDirection
    {
        back = (int)Keys.Left,
        next = (int)Keys.Right,
    }
}
