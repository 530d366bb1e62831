/*
 * Extension methods translate IoT file property enums into the analytics stream header's
 * compression method and timestamp flags, so header settings can be derived directly from file
 * properties.
 */
using TwinCAT.IoT.Communication.Stream;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Analytics.DataScout
{
    public static class IotFilePropertiesExtension
    {
        /// <summary>
        /// Only gz maps to Gzip; every other compression mode yields None.
        /// </summary>
        public static TcIoTBinaryStreamHeader.AnalyticsCompressionMethod ToAnalyticsCompression(this IoTFileProperties.CompressionModes compression)
        {
            switch (compression)
            {
                case IoTFileProperties.CompressionModes.gz:
                    return TcIoTBinaryStreamHeader.AnalyticsCompressionMethod.Gzip;
                default:
                    return TcIoTBinaryStreamHeader.AnalyticsCompressionMethod.None;
            }
        }

        /// <summary>
        /// Only Absolute maps to AbsoluteTimestamps; any other mode is treated as relative.
        /// </summary>
        public static TcIoTBinaryStreamHeader.AnalyticsStreamHeaderFlags ToHeaderFlags(this IoTFileProperties.TimestampModes timestamp)
        {
            switch (timestamp)
            {
                case IoTFileProperties.TimestampModes.Absolute:
                    return TcIoTBinaryStreamHeader.AnalyticsStreamHeaderFlags.AbsoluteTimestamps;
                default:
                    return TcIoTBinaryStreamHeader.AnalyticsStreamHeaderFlags.RelativeTimestamps;
            }
        }
    }
}
