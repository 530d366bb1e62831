using System;
using System.Globalization;
using SharpGL;

namespace TwinCAT.Measurement.Charting.Open_GL
{
    /// <summary>
    /// What the OpenGL context of the charts offers: the buffered series need vertex buffer
    /// objects, which OpenGL has from version 1.5 on; without a context checked, the plain series
    /// are used.
    /// </summary>
    internal class PossibleFeatureHandler
    {
        internal static PossibleFeatureHandler Instance { get; } = new PossibleFeatureHandler();

        internal bool UseFullOpenGLFeatures { get; private set; }

        /// <summary>Reads the version of the context, e.g. "2.1 ..." or "1.4.0".</summary>
        internal void Check(OpenGL gl)
        {
            string[] parts = (gl.GetString(OpenGL.GL_VERSION) ?? string.Empty).Split(' ')[0].Split('.');
            int major, minor = 0;
            UseFullOpenGLFeatures = int.TryParse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out major)
                && (parts.Length < 2 || int.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out minor))
                && (major > 1 || (major == 1 && minor >= 5));
        }
    }
}
