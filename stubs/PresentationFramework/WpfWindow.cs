// Stand-in for WPF's PresentationFramework at run time under Mono, which has no WPF (the projects compile
// against the real one): the window that the drive manager's dialog view models (009) hold to close themselves.
// A window keeps the dialog result and the settings it is given; nothing is shown: ShowDialog answers with the
// dialog result set before (null when none is).
namespace System.Windows
{
    public class Window : System.Windows.Controls.ContentControl
    {
        public bool? DialogResult { get; set; }

        public string Title { get; set; }

        public Window Owner { get; set; }

        public WindowStartupLocation WindowStartupLocation { get; set; }

        public SizeToContent SizeToContent { get; set; }

        public bool? ShowDialog() => DialogResult;
    }

    public enum WindowStartupLocation { Manual = 0, CenterScreen = 1, CenterOwner = 2 }

    public enum GridUnitType { Auto = 0, Pixel = 1, Star = 2 }

    /// <summary>A length of a grid row or column, as a view model hands it to its view.</summary>
    public struct GridLength
    {
        public GridLength(double pixels) : this(pixels, GridUnitType.Pixel) { }

        public GridLength(double value, GridUnitType type)
        {
            Value = value;
            GridUnitType = type;
        }

        public double Value { get; }

        public GridUnitType GridUnitType { get; }
    }
}
