using TwinCAT.Ads;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Current measurement mode, AMP8000 only
    /// </summary>
    public enum AMPCurrentMeasurementMode
    {
        /// <summary>Not Defined</summary>
        eUnused = 0x0,
        /// <summary>Measurement via the AMP axis</summary>
        eAMPAxis = 0x1,
        /// <summary>Measurement via AMP88xx</summary>
        eAMP88xx = 0x2
    }
}
