using System.Drawing;

namespace TwinCAT.Measurement.Scope.API.Helper
{
    /// <summary>
    /// Color extension class
    /// </summary>
    public static class ColorExtension
    {
        /// <summary>
        /// calculate the hsp values 
        /// </summary>
        /// <param name="color"></param>
        /// <returns><see cref="double"/></returns>
        public static double GetHSPValue(this Color color)
        {
            // Perceived brightness: a weighted root of the squared channels, from 0 for black up
            // to 255 for white; pure red gives about 139.4.
            double HSPValue = System.Math.Sqrt(
                        0.299 * color.R * color.R +
                        0.587 * color.G * color.G +
                        0.114 * color.B * color.B);

            return HSPValue;
        }
    }
}
