/*
 * Generic contract that reads a T from a byte array at an offset.
 */
namespace TwinCAT.Analytics.DataScout
{
    public interface IValueExtractor<T>
    {
        T ReadFromByteArray(byte[] Value, int Offset);
    }    
}
