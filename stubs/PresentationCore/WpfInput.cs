// Stand-in for WPF's PresentationCore at run time under Mono, which has no WPF (the projects compile against
// the real one): the mouse's override cursor that the drive manager's project controller (007) clears while a
// dialog is up and puts back after, and the mouse event the drive editor pane (007) handles on its view. It keeps
// the cursor it is given; no cursor is shown, and no mouse event is raised.
namespace System.Windows.Input
{
    public sealed class Cursor { }

    public static class Mouse
    {
        public static Cursor OverrideCursor { get; set; }
    }

    public class MouseEventArgs : EventArgs { }

    public delegate void MouseEventHandler(object sender, MouseEventArgs e);
}
