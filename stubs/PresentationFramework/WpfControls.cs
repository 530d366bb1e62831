// Stand-in for WPF's PresentationFramework at run time under Mono, which has no WPF (the projects compile
// against the real one): the base types of the WPF views that the WinForms scope panels of 025 hold (the
// video player of an image marker, the track editor views). An element keeps its data context and tells of
// its change; nothing is shown.
using System.Reflection;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.Windows
{
    public class FrameworkElement : UIElement
    {
        private static readonly DependencyProperty DataContextProperty = DependencyProperty.Register("DataContext", typeof(object), typeof(FrameworkElement));
        private object dataContext;

        public object DataContext
        {
            get { return dataContext; }
            set
            {
                object old = dataContext;
                dataContext = value;
                if (old != value)
                    DataContextChanged?.Invoke(this, new DependencyPropertyChangedEventArgs(DataContextProperty, old, value));
            }
        }

        public event DependencyPropertyChangedEventHandler DataContextChanged;
    }
}

namespace System.Windows.Markup
{
    public interface IStyleConnector
    {
        void Connect(int connectionId, object target);
    }
}

namespace System.Windows.Controls.Primitives
{
    public class ButtonBase : ContentControl { }

    public class ToggleButton : ButtonBase { }
}

namespace System.Windows.Shapes
{
    public abstract class Shape : FrameworkElement { }

    public sealed class Polygon : Shape { }

    public sealed class Rectangle : Shape { }
}

namespace System.Windows.Controls
{
    public class Control : FrameworkElement { }

    public class ContentControl : Control
    {
        public object Content { get; set; }
    }

    public class UserControl : ContentControl { }

    public class ItemsControl : Control { }

    public abstract class Panel : FrameworkElement { }

    public class Grid : Panel { }
}
