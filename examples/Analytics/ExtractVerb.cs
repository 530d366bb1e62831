using System;
using System.Linq;
using TwinCAT.Analytics.DataScout;

namespace Examples.Analytics
{
    /// <summary>Decodes raw sample bytes (hex) at an offset with the extractor of a type.</summary>
    public class ExtractVerb : IVerb
    {
        public string Name => "extract";
        public string Usage => "<bool|sbyte|byte|short|ushort|int|uint|long|ulong|float|double|utf8:length|unicode:length> <hex bytes> <offset>";

        public int Run(string[] args)
        {
            // Two hex digits make each byte, and a trailing odd digit is dropped: "0A1" gives the
            // single byte 0x0A. A non-hex digit throws FormatException.
            var bytes = Enumerable.Range(0, args[1].Length / 2).Select(i => Convert.ToByte(args[1].Substring(2 * i, 2), 16)).ToArray();
            int offset = int.Parse(args[2]);
            // "utf8:12" splits into the type and a length. Only utf8 and unicode use the part
            // after the colon, and they require it.
            var type = args[0].Split(':');
            object value;
            switch (type[0])
            {
                case "bool": value = new BoolExtractor().ReadFromByteArray(bytes, offset); break;
                case "sbyte": value = new SByteExtractor().ReadFromByteArray(bytes, offset); break;
                case "byte": value = new ByteExtractor().ReadFromByteArray(bytes, offset); break;
                case "short": value = new ShortExtractor().ReadFromByteArray(bytes, offset); break;
                case "ushort": value = new UShortExtractor().ReadFromByteArray(bytes, offset); break;
                case "int": value = new IntExtractor().ReadFromByteArray(bytes, offset); break;
                case "uint": value = new UIntExtractor().ReadFromByteArray(bytes, offset); break;
                case "long": value = new LongExtractor().ReadFromByteArray(bytes, offset); break;
                case "ulong": value = new ULongExtractor().ReadFromByteArray(bytes, offset); break;
                case "float": value = new FloatExtractor().ReadFromByteArray(bytes, offset); break;
                case "double": value = new DoubleExtractor().ReadFromByteArray(bytes, offset); break;
                case "utf8": value = new Utf8StringExtractor(uint.Parse(type[1])).ReadFromByteArray(bytes, offset); break;
                case "unicode": value = new UnicodeStringExtractor(uint.Parse(type[1])).ReadFromByteArray(bytes, offset); break;
                // Returns 1, the same code Main uses for a usage error.
                default: Console.Error.WriteLine("unknown type " + args[0]); return 1;
            }
            // The runtime type name is printed so the user can see what the extractor actually
            // returned.
            Console.WriteLine("{0} ({1})", value, value.GetType().Name);
            return 0;
        }
    }
}
