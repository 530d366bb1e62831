/*
 * Wraps a SourceLevels tracing threshold, Off by default, and carries it over ADS as a 4-byte
 * unsigned integer.
 */
using System;
using System.Diagnostics;
using TwinCAT.Ads;

namespace TwinCAT.Scope2.Communications
{

    public class ServerTraceLevel
    {
        public SourceLevels Level;

        public ServerTraceLevel()
        {
            Level = SourceLevels.Off;
        }

        public ServerTraceLevel(SourceLevels level)
        {
            Level = level;
        }

        public ServerTraceLevel(AdsStream stream)
        {
            AdsBinaryReader reader = new AdsBinaryReader(stream);
            // The cast to and from uint keeps all bits, so negative members such as
            // SourceLevels.All survive the round trip.
            Level = (SourceLevels)reader.ReadUInt32();
            reader.Close();
        }

        public byte[] ToBytes()
        {
            return BitConverter.GetBytes((uint)Level);
        }

        public AdsStream ToAdsStream()
        {
            return new AdsStream(ToBytes());
        }
    }
}
