// Stand-in for WPF's WindowsFormsIntegration at run time under Mono (see ElementHost.cs): the WPF element that hosts
// a WinForms control (the run motor page's scope view, 009), as a plain element that keeps its child and disposes it.
namespace System.Windows.Forms.Integration
{
    public class WindowsFormsHost : System.Windows.FrameworkElement, IDisposable
    {
        public Control Child { get; set; }

        public void Dispose()
        {
            Child?.Dispose();
            Child = null;
        }
    }
}
