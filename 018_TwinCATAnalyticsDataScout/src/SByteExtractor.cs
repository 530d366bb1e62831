/*
 * Reinterprets the byte at the given offset as signed, so 255 becomes -1 in an unchecked context.
 */
namespace TwinCAT.Analytics.DataScout
{
    public class SByteExtractor : IValueExtractor<sbyte>
    {


        public sbyte ReadFromByteArray(byte[] Value, int Offset)
        {
            return (sbyte)Value[Offset];
        }
    }
}
