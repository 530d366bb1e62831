// Stand-in for WPF's PresentationCore at run time under Mono, which has no WPF (the projects compile against
// the real one): the font families that the comment window's toolbar (025) lists and hands to its comments.
// The families are those installed on the system (as GDI+ finds them); a family keeps its name.
using System.Collections.Generic;
using System.Linq;

namespace System.Windows.Media
{
    public class FontFamily
    {
        public FontFamily(string familyName)
        {
            Source = familyName;
        }

        public string Source { get; }

        public override string ToString() => Source;
    }

    public static class Fonts
    {
        public static ICollection<FontFamily> SystemFontFamilies =>
            System.Drawing.FontFamily.Families.Select(f => new FontFamily(f.Name)).ToList();
    }
}
