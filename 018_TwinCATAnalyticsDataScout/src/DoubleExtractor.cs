/*
 * Reads an eight-byte double at the given offset in the machine's byte order.
 */
namespace TwinCAT.Analytics.DataScout
{
    using System;

    public class DoubleExtractor : IValueExtractor<Double>
    {
        public double ReadFromByteArray(byte[] Value, int Offset)
        {
            return BitConverter.ToDouble(Value, Offset);
        }
    }
}
