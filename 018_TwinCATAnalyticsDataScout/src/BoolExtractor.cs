/*
 * Reads a bool from the one byte at the given offset of a sample buffer, treating any nonzero byte
 * as true.
 */
namespace TwinCAT.Analytics.DataScout
{
    using System;

    public class BoolExtractor : IValueExtractor<bool>
    {


        public bool ReadFromByteArray(byte[] Value, int Offset)
        {
            return BitConverter.ToBoolean(Value, Offset);
        }
    }
}
