// Stand-in for WPF's PresentationFramework at run time under Mono, which has no WPF (the projects compile
// against the real one): the window that the drive manager's dialog view models (009) hold to close themselves.
// A window keeps the dialog result it is given; nothing is shown.
namespace System.Windows
{
    public class Window : System.Windows.Controls.ContentControl
    {
        public bool? DialogResult { get; set; }
    }
}
