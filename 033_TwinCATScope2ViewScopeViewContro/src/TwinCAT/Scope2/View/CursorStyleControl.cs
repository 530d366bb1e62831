namespace TwinCAT.Scope2.View
{
    using System.Windows.Forms;
    using TwinCAT.Scope2.View.ScopeViewControlLib;

    /// <summary>
    /// The style page of a cursor in the cursor window: its name, colour, line and font settings
    /// in a property grid.
    /// </summary>
    internal class CursorStyleControl : UserControl
    {
        public CursorStyleControl(CursorStyle style)
        {
            Controls.Add(new PropertyGrid { SelectedObject = style, Dock = DockStyle.Fill, ToolbarVisible = false });
        }
    }
}
