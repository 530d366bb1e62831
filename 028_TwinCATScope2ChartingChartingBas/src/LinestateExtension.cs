/*
 * Reads style flags and a packed color from a Linestate value. Each style test requires every bit
 * of its flag to be set.
 */
using System.Drawing;

namespace TwinCAT.Scope2.Charting.ChartingBase
{
    public static class LinestateExtension
    {
        public static bool IsBold(this Linestate state)
        {
            return ((Linestate.Bold & state) == Linestate.Bold);
        }

        public static bool IsMediumBold(this Linestate state)
        {
            return ((Linestate.MediumBold & state) == Linestate.MediumBold);
        }

        /// <summary>
        /// True if either the Colored bit or the Transparent bit is present.
        /// </summary>
        public static bool IsColored(this Linestate state)
        {
            return ((Linestate.Colored & state) != Linestate.None) ||
                ((Linestate.Transparent & state) != Linestate.None);
        }

        /// <summary>
        /// Without Colored or Transparent, defaultColor is returned unchanged. Otherwise bits 32-39
        /// give red, 24-31 green and 16-23 blue.
        /// </summary>
        public static Color GetColor(this Linestate state, Color defaultColor)
        {
            if (((Linestate.Colored & state) == Linestate.None) &&
                ((Linestate.Transparent & state) == Linestate.None))
            {
                return defaultColor;
            }
            else
            {
                byte alpha = defaultColor.A;
                // A nonzero alpha field in bits 40-47 is doubled into both nibbles, so 0x0A
                // becomes 0xAA. A zero field keeps the default color's alpha.
                long ALight = ((long)state & 0xFF0000000000) >> 40;
                if (ALight > 0)
                {
                    alpha = (byte)((ALight << 4) | ALight);
                }
                byte red = (byte)(((long)state & 0xFF00000000) >> 32);
                byte green = (byte)(((long)state & 0xFF000000) >> 24);
                byte blue = (byte)(((long)state & 0xFF0000) >> 16);
                return (Color.FromArgb(alpha, red, green, blue));
            }
        }

        public static bool IsInvisible(this Linestate state)
        {
            return (state & Linestate.Invisible) == Linestate.Invisible;
        }

        public static bool IsDashed(this Linestate state)
        {
            return (state & Linestate.Dashed) == Linestate.Dashed;
        }
    }
}
