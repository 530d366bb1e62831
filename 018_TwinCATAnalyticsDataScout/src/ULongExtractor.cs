/*
 * Reads an eight-byte unsigned integer at the given offset in the machine's byte order.
 */
namespace TwinCAT.Analytics.DataScout
{
    using System;

    public class ULongExtractor : IValueExtractor<UInt64>
    {


        public ulong ReadFromByteArray(byte[] Value, int Offset)
        {
            return BitConverter.ToUInt64(Value, Offset);
        }
    }
}
