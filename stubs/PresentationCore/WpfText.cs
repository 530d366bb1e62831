// Stand-in for WPF's PresentationCore at run time under Mono, which has no WPF (the projects compile against
// the real one): the formatted text that a track marker's view model of 025 measures for its header width.
// The width is measured with GDI+ in the given font family and size.
using System.Drawing;
using System.Globalization;

namespace System.Windows
{
    public enum FlowDirection { LeftToRight, RightToLeft }

    public struct FontStyle { internal int Value; }
    public struct FontWeight { internal int Value; }
    public struct FontStretch { internal int Value; }

    public static class FontStyles { public static FontStyle Normal => new FontStyle(); public static FontStyle Italic => new FontStyle { Value = 1 }; }
    public static class FontWeights { public static FontWeight Normal => new FontWeight { Value = 400 }; public static FontWeight Bold => new FontWeight { Value = 700 }; }
    public static class FontStretches { public static FontStretch Normal => new FontStretch { Value = 5 }; }
}

namespace System.Windows.Media
{
    public class Typeface
    {
        public Typeface(FontFamily fontFamily, FontStyle style, FontWeight weight, FontStretch stretch)
        {
            FontFamily = fontFamily;
            Style = style;
            Weight = weight;
        }

        public FontFamily FontFamily { get; }
        public FontStyle Style { get; }
        public FontWeight Weight { get; }
    }

    public class FormattedText
    {
        public FormattedText(string textToFormat, CultureInfo culture, FlowDirection flowDirection, Typeface typeface, double emSize, Brush foreground, double pixelsPerDip)
        {
            var style = (typeface.Weight.Value >= 700 ? System.Drawing.FontStyle.Bold : 0) | (typeface.Style.Value == 1 ? System.Drawing.FontStyle.Italic : 0);
            using (var bitmap = new Bitmap(1, 1))
            using (var graphics = Graphics.FromImage(bitmap))
            using (var font = new Font(typeface.FontFamily.Source, (float)emSize, style, GraphicsUnit.Pixel))
                WidthIncludingTrailingWhitespace = graphics.MeasureString(textToFormat, font, PointF.Empty, StringFormat.GenericTypographic).Width;
            Text = textToFormat;
        }

        public string Text { get; }
        public double WidthIncludingTrailingWhitespace { get; }
    }
}
