namespace TwinCAT.Measurement.Charting.Open_GL
{
    internal static class OpenGLConstants
    {
        /// <summary>The length of the box of the axes on each side, in model units.</summary>
        internal const double DataRangeMaxDouble = 10.0;

        /// <summary>The value space of the graphs on each axis (the canvas data range of Graph3D).</summary>
        internal const float ValueRange = 10000f;
    }
}
