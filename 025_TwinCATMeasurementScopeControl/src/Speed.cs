namespace TwinCAT.Measurement.Scope.Control
{
    /// <summary>
    /// Speeds for showing the data
    /// </summary>
    internal enum Speed
    {
        /// <summary>
        /// Fast speed
        /// </summary>
        Fast,
        /// <summary>
        /// Normal speed
        /// </summary>
        Normal
    }
}
