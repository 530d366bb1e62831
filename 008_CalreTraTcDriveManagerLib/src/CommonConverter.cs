using System;
using System.Globalization;
using System.Linq;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Converts a value read from a data sheet into another unit: new value = (value * Factor +
    /// Offset) * 10^Exponent, rounded to Decimals places when Decimals is 0 or more. The values
    /// are invariant-culture numbers.
    /// </summary>
    internal static class CommonConverter
    {
        internal class UnitConverterOption
        {
            public string Name;
            public double Factor;
            public double Offset;
            public int Decimals;
            public int Exponent;
        }

        public static UnitConverterOption CreateUnitConverterOption(string name, double factor, double offset, int decimals, int exponent)
        {
            return new UnitConverterOption() { Name = name, Factor = factor, Offset = offset, Decimals = decimals, Exponent = exponent };
        }

        /// <summary>Applies the options one after the other; a value that is no number is returned as it is.</summary>
        public static string CreateNewUnitValue(string value, UnitConverterOption[] options)
        {
            if (!double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double dValue))
                return value;
            dValue = options.Aggregate(dValue, (v, o) =>
            {
                double converted = (v * o.Factor + o.Offset) * Math.Pow(10, o.Exponent);
                return o.Decimals >= 0 ? Math.Round(converted, o.Decimals) : converted;
            });
            return dValue.ToString(CultureInfo.InvariantCulture);
        }
    }
}
