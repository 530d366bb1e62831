using System;
using System.IO;
using System.Linq;
using System.Reflection;
using TwinCAT.Scope2.Communications;

namespace Examples.Scope
{
    /// <summary>
    /// The scope data type of PLC type names with its size, .NET type, ADS type and XML
    /// description, and a block of samples of that type written and read back.
    /// </summary>
    public class DataTypesVerb : IVerb
    {
        public string Name => "datatypes";
        public string Usage => "<PLC type name>...  (e.g. LREAL INT BOOL \"STRING(20)\": data type mapping and sample blocks)";

        public int Run(string[] args)
        {
            foreach (string name in args)
            {
                Scope2DataType type = DataTypeConverter.FromString(name);
                Console.WriteLine(name + " -> " + type + ": " + type.Size() + " byte(s), " + DataTypeConverter.Scope2ToType(type) + ", "
                    + DataTypeConverter.Scope2ToAdsDatatype(type) + ", " + type.ToTypeCode() + ", back to " + type.GetTcTypeName());
                Console.WriteLine("  " + type.GetTypeXml());
                Console.WriteLine("  " + type.GetArrayTypeXml(4, 0));
                if (type.IsNumericType())
                {
                    Type net = Type.GetType("System." + type.ToTypeCode());
                    object[] values = Enumerable.Range(0, 5).Select(i => type.ConvertDefault(i * 1.5 + 1)).ToArray();
                    var roundTrip = typeof(DataTypesVerb).GetMethod(nameof(RoundTrip), BindingFlags.NonPublic | BindingFlags.Static).MakeGenericMethod(net);
                    Console.WriteLine("  samples " + string.Join(" ", values) + " -> " + roundTrip.Invoke(null, new object[] { values, null }));
                }
                else if (type.IsString())
                {
                    // Each string sample takes the type's size, as a PLC STRING does.
                    object[] values = { new StringVar("press"), new StringVar("die cushion"), new StringVar("a text longer than twenty") };
                    Console.WriteLine("  samples " + string.Join(" | ", values) + " -> " + RoundTrip<StringVar>(values, new stringSampleOperations((uint)type.Size())));
                }
            }
            return 0;
        }

        /// <summary>Writes the values as one block with the type's sample operations and reads them back.</summary>
        private static string RoundTrip<T>(object[] values, ISampleOperations<T> ops)
        {
            ops = ops ?? SampleOperations.InitSampleOperations<T>();
            var stream = new MemoryStream();
            ops.WriteBlock(new BinaryWriter(stream), values.Cast<T>().ToArray());
            stream.Position = 0;
            T[] back = ops.ReadBlock(new BinaryReader(stream), (uint)values.Length);
            return stream.Length + " bytes -> " + string.Join(typeof(T) == typeof(StringVar) ? " | " : " ", back);
        }
    }
}
