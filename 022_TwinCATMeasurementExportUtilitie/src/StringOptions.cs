using System.Text;

namespace TwinCAT.Measurement.Export.Utilities
{
    /// <summary>
    /// How the values of a string channel are stored: their encoding and the length of the
    /// buffer, terminator included (81 for a STRING(80)).
    /// </summary>
    public class StringOptions
    {
        public StringOptions(Encoding encoding, uint length)
        {
            Encoding = encoding;
            Length = length;
        }

        public Encoding Encoding { get; }
        public uint Length { get; }
    }
}
