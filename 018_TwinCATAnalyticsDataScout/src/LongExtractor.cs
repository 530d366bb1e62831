/*
 * Reads an eight-byte signed integer at the given offset in the machine's byte order.
 */
namespace TwinCAT.Analytics.DataScout
{
    using System;

    public class LongExtractor : IValueExtractor<Int64>
    {
        public long ReadFromByteArray(byte[] Value, int Offset)
        {
            return BitConverter.ToInt64(Value, Offset);
        }
    }
}
