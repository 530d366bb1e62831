using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// Serializes a list of analytics module names into a length-prefixed binary request and reads
    /// it back.
    /// </summary>
    public class AnalyticsResetRequest
    {
        /// <summary>
        /// List of analytics instances' identifier which should be reset.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<string> ModuleNames { get; private set; }

        /// <summary>
        /// creates AnalyticsResetRequest using ModuleNames
        /// </summary>
        /// <param name="ModuleNames"></param>
        public AnalyticsResetRequest(List<string> ModuleNames)
        {
            this.ModuleNames = ModuleNames.AsReadOnly();
        }

        /// <summary>
        /// Creates AnalyticsResetRequest from Bytearray
        /// </summary>
        /// <param name="Data"></param>
        public AnalyticsResetRequest(byte[] Data)
        {
            using (var memoryStream = new System.IO.MemoryStream(Data))
            {
                using (var reader = new System.IO.BinaryReader(memoryStream, System.Text.Encoding.UTF8))
                {
                    // The first four bytes hold the byte length of the list that follows,
                    // excluding the prefix itself.
                    int length = reader.ReadInt32();
                    long endPosition = reader.BaseStream.Position + length;
                    // Reading stops at endPosition, so trailing bytes past the declared length are
                    // ignored.
                    ModuleNames = reader.ReadStringList(endPosition).AsReadOnly();

                }
            }
        }


        /// <summary>
        /// Binary Serialization of an AnalyticsResetRequest
        /// </summary>
        /// <returns>The AnalyticsResetRequest as ADSStream</returns>
        public TwinCAT.Ads.AdsStream ToAdsStream()
        {
            var byteModuleNames = ModuleNames.ToByteArrayList(System.Text.Encoding.UTF8);
            int length = byteModuleNames.GetWriteLength();
            // Capacity is the list size plus four bytes for the Int32 length prefix written first.
            TwinCAT.Ads.AdsStream stream = new Ads.AdsStream(length + 4);
            // The writer leaves the stream open so the returned AdsStream is still usable after
            // disposal.
            using (System.IO.BinaryWriter writer = new System.IO.BinaryWriter(stream, System.Text.Encoding.UTF8, true))
            {
                writer.Write(length);
                writer.Write(byteModuleNames);
            }

            return stream;
        }



    }
}
