/*
 * Reads a four-byte signed integer at the given offset in the machine's byte order.
 */
namespace TwinCAT.Analytics.DataScout
{
    using System;

    public class IntExtractor : IValueExtractor<Int32>
    {

        public int ReadFromByteArray(byte[] Value, int Offset)
        {
            return BitConverter.ToInt32(Value, Offset);
        }
    }
}
