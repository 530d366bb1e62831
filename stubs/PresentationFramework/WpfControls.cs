// Stand-in for WPF's PresentationFramework at run time under Mono, which has no WPF (the projects compile
// against the real one): the base types of the WPF views that the WinForms scope panels of 025 hold (the
// video player of an image marker). An element keeps its data context; nothing is shown.
using System.Reflection;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.Windows
{
    public class FrameworkElement : UIElement
    {
        public object DataContext { get; set; }
    }
}

namespace System.Windows.Controls
{
    public class Control : FrameworkElement { }

    public class ContentControl : Control { }

    public class UserControl : ContentControl { }
}
