using System;
using System.Globalization;
using TwinCAT.Scope2.Charting.ChartingBase;

namespace Examples.Scope
{
    /// <summary>
    /// Scales a raw sample value the way a graph does (bit mask, scale factor, offset,
    /// linear or logarithmic), checks its validity and writes it as an axis label does.
    /// </summary>
    public class ScaleVerb : IVerb
    {
        public string Name => "scale";
        public string Usage => "<double|float|int|uint|long|ulong|short|ushort|byte|sbyte> <value> [scale factor] [offset] [bit mask, hex]";

        public int Run(string[] args)
        {
            // Factor and offset parse with the invariant culture, so "0.5" works under any locale.
            // When they are omitted, they default to an identity transform: factor 1, offset 0.
            double factor = args.Length > 2 ? double.Parse(args[2], CultureInfo.InvariantCulture) : 1;
            double offset = args.Length > 3 ? double.Parse(args[3], CultureInfo.InvariantCulture) : 0;
            // The mask parses as bare hex with no "0x" prefix. For example, "FF" keeps the low 8
            // bits. When it is omitted, all bits are kept.
            ulong mask = args.Length > 4 ? ulong.Parse(args[4], NumberStyles.HexNumber) : ulong.MaxValue;
            // At least the type and value arguments are required. An unknown type name prints an
            // error and returns exit code 1.
            switch (args[0])
            {
                case "double": return Print(new doubleCalculator(), args[1], factor, offset, mask);
                case "float": return Print(new floatCalculator(), args[1], factor, offset, mask);
                case "int": return Print(new intCalculator(), args[1], factor, offset, mask);
                case "uint": return Print(new uintCalculator(), args[1], factor, offset, mask);
                case "long": return Print(new longCalculator(), args[1], factor, offset, mask);
                case "ulong": return Print(new ulongCalculator(), args[1], factor, offset, mask);
                case "short": return Print(new shortCalculator(), args[1], factor, offset, mask);
                case "ushort": return Print(new ushortCalculator(), args[1], factor, offset, mask);
                case "byte": return Print(new byteCalculator(), args[1], factor, offset, mask);
                case "sbyte": return Print(new sbyteCalculator(), args[1], factor, offset, mask);
            }
            Console.Error.WriteLine("unknown type " + args[0]);
            return 1;
        }

        private static int Print<T>(ICalculator<T> calculator, string text, double factor, double offset, ulong mask)
        {
            // Text outside the range of T, such as "300" for byte, throws OverflowException here.
            T value = (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
            Console.WriteLine("valid: " + calculator.CheckValidity(value));
            Console.WriteLine("masked: " + calculator.MaskValue(value, mask));
            Console.WriteLine("scaled: " + calculator.BuildTransformedValueString(value, factor, offset, mask, "G", false));
            Console.WriteLine("log10: " + calculator.BuildTransformedValueString(value, factor, offset, mask, "G", true));
            // "R" round-trips, so the label starts from the same double as the scaled value. The
            // parse uses the current culture, so it must match the culture the calculator formats
            // with.
            double scaled = double.Parse(calculator.BuildTransformedValueString(value, factor, offset, mask, "R", false), CultureInfo.CurrentCulture);
            var formatter = new ValueLabelFormatter();
            // The label can span several lines; newlines are flattened so it prints on one line.
            Console.WriteLine("label: " + formatter.Format("G6", scaled, formatter).Replace(Environment.NewLine, " "));
            return 0;
        }
    }
}
