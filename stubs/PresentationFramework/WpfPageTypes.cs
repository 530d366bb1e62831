// Stand-in for WPF's PresentationFramework at run time under Mono (see WpfWindow.cs): the orientation that the
// drive manager's parameter view models (009 ParaViewModelEx) keep for their views and the column header that its
// parameter lists remember; nothing is laid out.
namespace System.Windows.Controls
{
    public enum Orientation { Horizontal = 0, Vertical = 1 }
}

namespace System.Windows.Controls
{
    /// <summary>The column header that a parameter list view model remembers as the one clicked last.</summary>
    public class GridViewColumnHeader : ContentControl { }
}
