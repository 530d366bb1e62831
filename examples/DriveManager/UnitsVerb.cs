using System;
using System.Globalization;
using Privalix.TcDriveCommon.Unit;

namespace Examples.DriveManager
{
    /// <summary>Converts a quantity between two units of its unit type and names the best SI and US units for it.</summary>
    public class UnitsVerb : IVerb
    {
        public string Name => "units";
        public string Usage => "<UnitType> <value> <from> <to>  (e.g. AngularSpeedUnit 3000 rpm rad/s)";

        public int Run(string[] args)
        {
            Unit unit = Unit.CreateUnitFromTypename(args[0]);
            double value = double.Parse(args[1], CultureInfo.InvariantCulture);
            // The unit takes the source unit's text before the quantity is made from it.
            unit.Text = args[2];
            var quantity = new MDDouble(value, unit);
            Console.WriteLine("{0} = {1} {2}", quantity.ToString(CultureInfo.InvariantCulture), Fmt(unit.ConvertFromTo(value, args[2], args[3])), args[3]);
            Console.WriteLine("SI: {0}", Fmt(quantity.ValueInSI));
            foreach (var system in new[] { UnitSystem.SI_UNIT, UnitSystem.US_UNIT })
            {
                // Item1 is the value in the best unit of that system and Item2 is that unit.
                var best = unit.getBestUnit(quantity.ValueInSI, system, true);
                Console.WriteLine("best {0}: {1} {2}", system, Fmt(best.Item1), best.Item2.Text);
            }
            return 0;
        }

        /// <summary>
        /// Six significant digits with "." as the decimal point, so 314.159265 prints as "314.159".
        /// </summary>
        internal static string Fmt(double x) => x.ToString("G6", CultureInfo.InvariantCulture);
    }
}
