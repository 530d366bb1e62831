// Stand-in for WPF's PresentationCore at run time under Mono (see WpfTypes.cs): the named brushes that the drive
// manager's view models (009) colour their rows with (and the video player's view model, 025), each a solid brush of the colour of its name; and how a
// window sizes itself to its content and the cursors, which their dialogs set.
namespace System.Windows
{
    public enum SizeToContent { Manual = 0, Width = 1, Height = 2, WidthAndHeight = 3 }
}

namespace System.Windows.Media
{
    public static class Brushes
    {
        public static SolidColorBrush Black => Solid(0, 0, 0);
        public static SolidColorBrush Blue => Solid(0, 0, 255);
        public static SolidColorBrush Cyan => Solid(0, 255, 255);
        public static SolidColorBrush DarkGoldenrod => Solid(184, 134, 11);
        public static SolidColorBrush DarkGray => Solid(169, 169, 169);
        public static SolidColorBrush DarkSlateGray => Solid(47, 79, 79);
        public static SolidColorBrush Gold => Solid(255, 215, 0);
        public static SolidColorBrush Gray => Solid(128, 128, 128);
        public static SolidColorBrush Green => Solid(0, 128, 0);
        public static SolidColorBrush LightBlue => Solid(173, 216, 230);
        public static SolidColorBrush LightGray => Solid(211, 211, 211);
        public static SolidColorBrush Orange => Solid(255, 165, 0);
        public static SolidColorBrush Red => Solid(255, 0, 0);
        public static SolidColorBrush White => Solid(255, 255, 255);
        public static SolidColorBrush WhiteSmoke => Solid(245, 245, 245);
        public static SolidColorBrush Yellow => Solid(255, 255, 0);

        private static SolidColorBrush Solid(byte r, byte g, byte b) => new SolidColorBrush(Color.FromRgb(r, g, b));
    }
}

namespace System.Windows.Input
{
    /// <summary>The cursors that the view models put up while they work; one of each, so that they compare.</summary>
    public static class Cursors
    {
        public static Cursor Arrow { get; } = new Cursor();
        public static Cursor Hand { get; } = new Cursor();
        public static Cursor Wait { get; } = new Cursor();
    }
}
