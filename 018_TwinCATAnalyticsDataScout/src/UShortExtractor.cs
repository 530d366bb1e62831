/*
 * Reads a two-byte unsigned integer at the given offset in the machine's byte order.
 */
namespace TwinCAT.Analytics.DataScout
{
    using System;

    public class UShortExtractor : IValueExtractor<UInt16>
    {


        public ushort ReadFromByteArray(byte[] Value, int Offset)
        {
            return BitConverter.ToUInt16(Value, Offset);
        }
    }
}
