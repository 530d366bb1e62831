using System;
using System.Globalization;
using System.Linq;
using TwinCAT.TargetBrowser.Utilities.Units;
using UnitDictionary = TwinCAT.Scope2.Communications.Dictionary<TwinCAT.TargetBrowser.Utilities.Units.Unit>;

namespace Examples.Scope
{
    /// <summary>
    /// The unit of a channel from a base unit attribute, raw values scaled with it, and the units
    /// of the same base unit in the unit dictionary (the default units plus this one).
    /// </summary>
    public class UnitsVerb : IVerb
    {
        public string Name => "units";
        public string Usage => "<base unit attribute> <raw value>...  (e.g. \"Pressure;0.01;0;kilo\" 1250: unit, scaling, dictionary)";

        public int Run(string[] args)
        {
            Unit unit = Unit.ReadBaseUnitAttribute(args[0]);
            Console.WriteLine("unit " + unit + ": base " + unit.BaseUnit + " (0x" + ((int)unit.BaseUnit).ToString("X") + ", "
                + Unit.GetSymbolFromEnumValues(((int)unit.BaseUnit).ToString("X")) + "), prefix " + unit.Prefix
                + ", factor " + unit.ScaleFactor.ToString(CultureInfo.InvariantCulture) + ", offset " + unit.Offset.ToString(CultureInfo.InvariantCulture));
            foreach (string raw in args.Skip(1))
            {
                double value = double.Parse(raw, CultureInfo.InvariantCulture);
                Console.WriteLine("  raw " + raw + " -> " + unit.Scale(value).ToString(CultureInfo.InvariantCulture) + " " + unit.Symbol
                    + " = " + unit.Scale(value, (int)unit.Prefix).ToString(CultureInfo.InvariantCulture) + " " + unit.PrefixSymbol + unit.Symbol);
            }
            var dictionary = new UnitDictionary(Unit.DefaultCollection());
            int before = dictionary.Count;
            dictionary.Add(unit);
            Console.WriteLine("dictionary: " + before + " default units, " + dictionary.Count + " with this one; for " + unit.BaseUnit + ": "
                + string.Join("; ", dictionary[unit.BaseUnit].Select(u => u.ToString().Trim())));
            return 0;
        }
    }
}
