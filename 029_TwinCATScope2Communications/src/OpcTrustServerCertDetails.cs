/*
 * Holds the common name, thumbprint and validity strings of a server certificate and moves them
 * over ADS as four length-prefixed UTF-8 strings. Each string is a 4-byte byte count in the
 * machine's byte order followed by its UTF-8 bytes, written and read in the order common name,
 * thumbprint, validFrom, validTo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TwinCAT.Ads;

namespace TwinCAT.Scope2.Communications
{
    public class OpcTrustServerCertDetails
    {
        public string commonName;
        public string thumbprint;
        public string validFrom;
        public string validTo;

        public OpcTrustServerCertDetails()
        {
            commonName = "";
            thumbprint = "";
            validFrom = "";
            validTo = "";
        }

        public OpcTrustServerCertDetails(string commonName, string thumbprint, string validFrom, string validTo)
        {
            this.commonName = commonName;
            this.thumbprint = thumbprint;
            this.validFrom = validFrom;
            this.validTo = validTo;
        }
        /// <summary>
        /// Reads the four strings in the same order ToBytes writes them, so both must change
        /// together.
        /// </summary>
        public OpcTrustServerCertDetails(AdsStream stream)
        {
            AdsBinaryReader reader = new AdsBinaryReader(stream);

            int commonNameLength = reader.ReadInt32();
            commonName = Encoding.UTF8.GetString(reader.ReadBytes(commonNameLength));
            int thumbprintLength = reader.ReadInt32();
            thumbprint = Encoding.UTF8.GetString(reader.ReadBytes(thumbprintLength));
            int validFromLength = reader.ReadInt32();
            validFrom = Encoding.UTF8.GetString(reader.ReadBytes(validFromLength));
            int validToLength = reader.ReadInt32();
            validTo = Encoding.UTF8.GetString(reader.ReadBytes(validToLength));
        }
        public byte[] ToBytes()
        {
            List<byte> buffer = new List<byte>(BitConverter.GetBytes(Encoding.UTF8.GetByteCount(commonName)));
            buffer.AddRange( Encoding.UTF8.GetBytes(commonName.ToCharArray()));
            buffer.AddRange(BitConverter.GetBytes(Encoding.UTF8.GetByteCount(thumbprint)));
            buffer.AddRange(Encoding.UTF8.GetBytes(thumbprint.ToCharArray()));
            buffer.AddRange(BitConverter.GetBytes(Encoding.UTF8.GetByteCount(validFrom)));
            buffer.AddRange(Encoding.UTF8.GetBytes(validFrom.ToCharArray()));
            buffer.AddRange(BitConverter.GetBytes(Encoding.UTF8.GetByteCount(validTo)));
            buffer.AddRange(Encoding.UTF8.GetBytes(validTo.ToCharArray()));
            return buffer.ToArray();
        }
        /// <summary>
        /// Serializes the whole object to measure it; with all four fields empty the result is 16,
        /// four zero length prefixes, and each field adds its UTF-8 byte count.
        /// </summary>
        public int GetByteLength()
        {
            return ToBytes().Length;
        }
        public AdsStream ToAdsStream()
        {
            return new AdsStream(ToBytes());
        }
    }
}
