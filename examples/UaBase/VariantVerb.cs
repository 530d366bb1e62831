using System;
using NormeTra.UaBase;

namespace Examples.UaBase
{
    /// <summary>Parses and formats a NodeId, and holds, converts and clones values in Variants.</summary>
    public class VariantVerb : IVerb
    {
        public string Name { get { return "variant"; } }
        public string Usage { get { return "<nodeid> <number>...   parse the NodeId (e.g. ns=2;s=Motor) and convert the numbers to Double and Byte"; } }

        public int Run(string[] args)
        {
            if (args.Length < 1) { Console.Error.WriteLine(Usage); return 1; }

            try
            {
                NodeId id = NodeId.Parse(args[0]);
                Console.WriteLine("NodeId: ns=" + id.NamespaceIndex + " type=" + id.IdType + " id=" + id.Identifier + " text=" + id);
            }
            catch (StatusException e)
            {
                Console.WriteLine("NodeId: " + e.StatusCode + " " + e.Message);
                return 2;
            }

            int[] numbers = Array.ConvertAll(System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Skip(args, 1)), a => Int32.Parse(a));
            Variant value = new Variant(numbers);
            Variant copy = (Variant)value.Clone();
            Console.WriteLine("Variant: " + value.TypeInfo + " " + value + " clone equal: " + TypeUtils.IsEqual(value, copy));
            Console.WriteLine("As Double: " + value.ConvertTo(BuiltInType.Double).TypeInfo + " " + value.ConvertTo(BuiltInType.Double));

            try
            {
                Console.WriteLine("As Byte: " + value.ConvertTo(BuiltInType.Byte));
            }
            catch (InvalidCastException e)
            {
                Console.WriteLine("As Byte: " + e.Message);
            }

            return 0;
        }
    }
}
