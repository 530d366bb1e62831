/*
 * Decodes a fixed-length UTF-8 string from a sample buffer and returns only the text before the
 * first null character.
 */
namespace TwinCAT.Analytics.DataScout
{
    using System;
    using System.Linq;
    using System.Text;

    public class Utf8StringExtractor : IValueExtractor<string>
    {
        private uint _stringLength;


        public Utf8StringExtractor(uint length)
        {
            this._stringLength = length;
        }


        public string ReadFromByteArray(byte[] value, int offset)
        {
            // The length counts bytes, so a multi-byte character cut off at the limit decodes as a
            // replacement character.
            byte[] b = value.Skip(offset).Take((int)this._stringLength).ToArray();
            var s1 = Encoding.UTF8.GetString(b).Split('\0');
            if (s1.Length > 0)
            {
                return s1[0];
            }
            return null;
        }
    }
}
