// Stand-in for WPF's PresentationCore at run time under Mono, which has no WPF (the projects compile against
// the real one): the element and brush types that the WinForms scope panels of 025 name in their fields and
// colour handlers, and the view models' colours. Nothing is drawn; a brush keeps its colour.
using System.Reflection;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.Windows
{
    public class Visual : DependencyObject { }

    public class UIElement : Visual
    {
        public event System.Windows.Input.MouseEventHandler MouseLeave;
    }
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

        public static Color FromRgb(byte r, byte g, byte b) => FromArgb(255, r, g, b);

        public static bool operator ==(Color x, Color y) => x.A == y.A && x.R == y.R && x.G == y.G && x.B == y.B;

        public static bool operator !=(Color x, Color y) => !(x == y);

        public override bool Equals(object o) => o is Color c && c == this;

        public override int GetHashCode() => (A << 24) | (R << 16) | (G << 8) | B;
    }

    /// <summary>The named colours that the colour palette of the view models takes.</summary>
    public static class Colors
    {
        public static Color Black => Color.FromRgb(0, 0, 0);
        public static Color White => Color.FromRgb(255, 255, 255);
        public static Color Gray => Color.FromRgb(128, 128, 128);
        public static Color LightGray => Color.FromRgb(211, 211, 211);
    }

    // No dependency object: Mono's DependencyObject.Equals throws, and view models compare brushes when they set them.
    public abstract class Brush { }

    public sealed class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }
    }
}
