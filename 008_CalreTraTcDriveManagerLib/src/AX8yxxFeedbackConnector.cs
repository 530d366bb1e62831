using CalreTra.TcDriveManagerLib.Culture;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Feedback connector of an AX8yxx channel
    /// </summary>
    internal enum AX8yxxFeedbackConnector
    {
        /// <summary>Default connector corresponding to the drive channel</summary>
        DefaultConnector_CorrespondingToDriveChannel = 0,
        /// <summary>Front left connector</summary>
        ConnectorFront_Left = 1,
        /// <summary>Front right connector</summary>
        ConnectorFront_Right = 2,
    }
}
