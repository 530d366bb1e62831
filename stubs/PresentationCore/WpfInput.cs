// Stand-in for WPF's PresentationCore at run time under Mono, which has no WPF (the projects compile against
// the real one): the mouse's override cursor that the drive manager's project controller (007) clears while a
// dialog is up and puts back after, and the mouse event the drive editor pane (007) handles on its view; the button
// event of the video player's one-frame steps (025), whose button is not held (no mouse here). It keeps the cursor
// it is given; no cursor is shown, and no mouse event is raised.
namespace System.Windows.Input
{
    public sealed class Cursor { }

    public static class Mouse
    {
        public static Cursor OverrideCursor { get; set; }

        public static MouseDevice PrimaryDevice { get; } = new MouseDevice();
    }

    public class MouseDevice { }

    public enum MouseButtonState { Released = 0, Pressed = 1 }

    public enum MouseButton { Left = 0, Middle = 1, Right = 2, XButton1 = 3, XButton2 = 4 }

    public class MouseEventArgs : EventArgs
    {
        public MouseButtonState LeftButton => MouseButtonState.Released;
    }

    public class MouseButtonEventArgs : MouseEventArgs
    {
        public MouseButtonEventArgs(MouseDevice mouse, int timestamp, MouseButton button)
        {
            ChangedButton = button;
        }

        public MouseButton ChangedButton { get; }
    }

    public delegate void MouseEventHandler(object sender, MouseEventArgs e);
}
