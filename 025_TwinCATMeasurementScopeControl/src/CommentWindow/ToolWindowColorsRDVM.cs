using System.Windows.Media;

namespace TwinCAT.Measurement.Scope.Control.CommentWindow
{
    /// <summary>
    /// The colours of the tool window that hosts the comment window (its theme's resource
    /// dictionary); the host sets them, the window background is the default.
    /// </summary>
    public static class ToolWindowColorsRDVM
    {
        public static Color BackgroundColor { get; set; } = Color.FromArgb(
            System.Drawing.SystemColors.Window.A, System.Drawing.SystemColors.Window.R, System.Drawing.SystemColors.Window.G, System.Drawing.SystemColors.Window.B);
    }
}
