/*
 * Reads a two-byte signed integer at the given offset in the machine's byte order.
 */
namespace TwinCAT.Analytics.DataScout
{
    using System;

    public class ShortExtractor : IValueExtractor<Int16>
    {

        public short ReadFromByteArray(byte[] Value, int Offset)
        {
            return BitConverter.ToInt16(Value, Offset);
        }
    }
}
