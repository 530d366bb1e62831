namespace TwinCAT.Scope2.View
{
    using System;
    using TwinCAT.Scope2.View.ScopeViewControlLib;

    public partial class CursorModuleControl
    {
        // A cursor's times or values changed: its columns are written again.
        private void cursor_StatusTimesChanged(object sender, EventArgs e)
        {
            // The sender must be a ScopeViewControlCursor; any other sender throws
            // InvalidCastException.
            RefreshTimes((ScopeViewControlCursor)sender);
        }

        private void cursor_ChannelValuesChanged(object sender, EventArgs e)
        {
            RefreshChannelValues((ScopeViewControlCursor)sender);
        }

        private void cursor_AxesValuesChanged(object sender, EventArgs e)
        {
            RefreshAxisValues((ScopeViewControlCursor)sender);
        }
    }
}
