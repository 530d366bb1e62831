using System;
using System.Globalization;
using TwinCAT.TargetBrowser.Utilities;
using TwinCAT.TargetBrowser.Utilities.Units;

namespace Examples.Scope
{
    /// <summary>
    /// The display unit of a PLC variable from its attributes (BaseUnit, UserUnit,
    /// UnitTransformation; the variable's own win over its type's) and a raw value scaled with it.
    /// </summary>
    public class TargetBrowserUnitVerb : IVerb
    {
        public string Name => "tbunit";
        public string Usage => "<plc.txt> <symbol path> <raw value>  (unit of a PLC variable)";

        public int Run(string[] args)
        {
            // The value is parsed before the PLC is loaded, so a bad number fails without setting
            // anything up.
            double raw = double.Parse(args[2], CultureInfo.InvariantCulture);
            using (var device = PlcFile.Load(args[0]))
            {
                UnitConfiguration config = new AdsSymbolAdaptor(device.FindSymbol(args[1])).Unit;
                Unit unit = config.Unit;
                DerivedUnit user = config.UserUnit;
                UnitTransformation trans = config.Transformation;
                Console.WriteLine("display: " + config);
                Console.WriteLine("base unit: " + unit.BaseUnit + " " + unit.Name + " [" + unit.PrefixSymbol + unit.Symbol + "] factor " + unit.ScaleFactor + " offset " + unit.Offset + " prefix " + unit.Prefix);
                Console.WriteLine("user unit: " + user + " factor " + user.ScaleFactor + " offset " + user.Offset + " prefix " + user.Prefix);
                Console.WriteLine("transformation: " + trans.Name + " " + trans.BaseUnit + " -> " + trans.TargetUnit + " factor " + trans.ScaleFactor);
                // The second value passes the unit's prefix as its integer exponent.
                Console.WriteLine("scaled: " + unit.Scale(raw).ToString(CultureInfo.InvariantCulture)
                    + " (prefix applied: " + unit.Scale(raw, (int)unit.Prefix).ToString(CultureInfo.InvariantCulture) + ")");
                // A user unit named "None" stands for none configured, so no user-unit value is
                // printed.
                if (user.Name != "None")
                    Console.WriteLine("in user unit: " + new DerivedUnit(unit, user.Prefix, user.ScaleFactor, user.Offset, user.Name, user.Symbol).Scale(raw).ToString(CultureInfo.InvariantCulture));
            }
            return 0;
        }
    }
}
