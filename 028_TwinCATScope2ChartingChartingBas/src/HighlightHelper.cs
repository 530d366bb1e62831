/*
 * Computes a pulsing highlight for a graph line from an animation step counter.
 */
using System.Drawing;

namespace TwinCAT.Scope2.Charting.ChartingBase
{
    internal static class HighlightHelper
    {
        /// <summary>
        /// Steps 0-9 ramp the line width and color up, and steps 10-19 ramp them back down. From
        /// step 20 on, the outputs stay yellow with a bold factor of 0.
        /// </summary>
        internal static void CalcHighlightStyle(int iterationCount, Color baseColor, float baseLineWidth, out Color highlightColor, out float boldFactor)
        {
            highlightColor = Color.Yellow;
            boldFactor = 0f;
            if (iterationCount < 10)
            {
                // With width 2 at step 5, the bold factor is (2 + 4) * 2 * 0.5 = 6. The color
                // moves halfway toward its inverse: R 200 becomes 200 - (int)((200 - 55) * 0.5) =
                // 128.
                boldFactor = (float)(((float)(baseLineWidth + 4) * 2f) * (iterationCount * 0.1));
                Color factorColor = Color.FromArgb(baseColor.A, 255 - baseColor.R, 255 - baseColor.G, 255 - baseColor.B);
                int factorR = (int)((baseColor.R - factorColor.R) * (iterationCount * 0.1));
                int factorG = (int)((baseColor.G - factorColor.G) * (iterationCount * 0.1));
                int factorB = (int)((baseColor.B - factorColor.B) * (iterationCount * 0.1));
                highlightColor = Color.FromArgb(baseColor.A, baseColor.R - factorR, baseColor.G - factorG, baseColor.B - factorB);
            }
            else if (iterationCount < 20)
            {
                // At step 10 the weight is (20 - 10) * 0.1 = 1, so this is the peak: full bold and
                // the fully inverted color.
                boldFactor = (float)(((baseLineWidth + 4) * 2f) * ((20 - iterationCount) * 0.1));
                Color factorColor = Color.FromArgb(baseColor.A, 255 - baseColor.R, 255 - baseColor.G, 255 - baseColor.B);
                int factorR = (int)((baseColor.R - factorColor.R) * ((20 - iterationCount) * 0.1));
                int factorG = (int)((baseColor.G - factorColor.G) * ((20 - iterationCount) * 0.1));
                int factorB = (int)((baseColor.B - factorColor.B) * ((20 - iterationCount) * 0.1));
                highlightColor = Color.FromArgb(baseColor.A, baseColor.R - factorR, baseColor.G - factorG, baseColor.B - factorB);
            }
        }
    }
}
