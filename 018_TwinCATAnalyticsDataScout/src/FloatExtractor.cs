/*
 * Reads a four-byte float at the given offset in the machine's byte order.
 */
namespace TwinCAT.Analytics.DataScout
{
    using System;

    public class FloatExtractor : IValueExtractor<Single>
    {
        public float ReadFromByteArray(byte[] Value, int Offset)
        {
            return BitConverter.ToSingle(Value, Offset);
        }
    }
}
