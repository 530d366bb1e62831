using System.Drawing;

namespace TwinCAT.Scope2.Tools
{
    public static class ColorConversion
    {
        /// <summary>The colour as a Windows RGB value (0x00BBGGRR).</summary>
        public static int ColorToRGB(Color color)
        {
            return ColorTranslator.ToWin32(color);
        }
    }
}
