// Stand-in for WPF's PresentationCore at run time under Mono, which has no WPF (the projects compile against
// the real one): the mouse's override cursor that the drive manager's project controller (007) clears while a
// dialog is up and puts back after. It keeps the cursor it is given; no cursor is shown.
namespace System.Windows.Input
{
    public sealed class Cursor { }

    public static class Mouse
    {
        public static Cursor OverrideCursor { get; set; }
    }
}
