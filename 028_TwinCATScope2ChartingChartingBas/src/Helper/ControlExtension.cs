using System.Windows.Forms;

namespace TwinCAT.Scope2.Charting.ChartingBase.Helper
{
    public static class ControlExtension
    {
        /// <summary>
        /// The mouse wheel zooms a chart while Ctrl is held.
        /// </summary>
        public static bool ZoomModeKeyPressed(Keys modifierKeys)
        {
            return (modifierKeys & Keys.Control) == Keys.Control;
        }
    }
}
