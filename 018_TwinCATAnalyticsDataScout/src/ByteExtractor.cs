/*
 * Returns the raw byte at the given offset of a sample buffer, unchanged.
 */
namespace TwinCAT.Analytics.DataScout
{
    using System;

    public class ByteExtractor : IValueExtractor<Byte>
    {


        public byte ReadFromByteArray(byte[] Value, int Offset)
        {
            return Value[Offset];
        }
    }
}
