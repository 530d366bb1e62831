namespace TwinCAT.Measurement.Export.Utilities
{
    /// <summary>
    /// Which Interpolation should be used
    /// </summary>
    public enum InterpolationMode
    {
        None,
        /// <summary>
        /// Stair holds the last value until the next sample; Linear draws a line between
        /// neighbouring samples.
        /// </summary>
        Stair,
        Linear
    }
}
