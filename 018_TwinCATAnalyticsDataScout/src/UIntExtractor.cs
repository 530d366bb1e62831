/*
 * Reads a four-byte unsigned integer at the given offset in the machine's byte order.
 */
namespace TwinCAT.Analytics.DataScout
{
    using System;

    public class UIntExtractor : IValueExtractor<UInt32>
    {


        public uint ReadFromByteArray(byte[] Value, int Offset)
        {
            return BitConverter.ToUInt32(Value, Offset);
        }
    }
}
