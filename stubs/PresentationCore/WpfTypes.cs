// Stand-in for WPF's PresentationCore at run time under Mono, which has no WPF (the projects compile against
// the real one): the element and brush types that the WinForms scope panels of 025 name in their fields and
// colour handlers. Nothing is drawn; a brush keeps its colour.
using System.Reflection;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.Windows
{
    public class Visual : DependencyObject { }

    public class UIElement : Visual { }
}

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b) => new Color { A = a, R = r, G = g, B = b };
    }

    public abstract class Brush : DependencyObject { }

    public sealed class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }
    }
}
