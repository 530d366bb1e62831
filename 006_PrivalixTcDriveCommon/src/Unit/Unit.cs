using Privalix.TcDriveCommon.LinAlg;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privalix.TcDriveCommon.Unit
{
    /// <summary>
    /// Abstract base of all physical units. A unit converts values to and from its SI base unit;
    /// the concrete quantities derive from GenericUnit.
    /// </summary>
    [Serializable]
    public abstract class Unit
    {
        /// <summary>Factor from degree to radian.</summary>
        public const double DEG_TO_RAD = Math.PI / 180.0;

        /// <summary>The number pi.</summary>
        public const double PI = Math.PI;

        /// <summary>
        /// The unit systems whose units are offered in the display lists.
        /// </summary>
        public static UnitSystem ActiveUnitSystem { get; set; } = UnitSystem.ALL;

        /// <summary>Display text (tag) of the selected unit.</summary>
        public abstract string Text { get; set; }

        /// <summary>The selected unit as number of its enum.</summary>
        public abstract uint UnitEnumByUint { get; set; }

        /// <summary>Dimension of the quantity in SI base dimensions.</summary>
        public abstract UnitSIDefinition SIDefinition { get; }

        public abstract Unit Clone();

        public abstract Unit CloneBaseUnit();

        public abstract double ConvertToSI(double valueInUnit);

        public abstract double ConvertFromSI(double valInSI);

        public abstract double ConvertFromTo(double value, string fromUnit, string toUnit);

        public abstract Vector ConvertToSI(Vector valueInUnit);

        public abstract Vector ConvertFromSI(Vector valInSI);

        public abstract Vector ConvertFromTo(Vector value, string fromUnit, string toUnit);

        public abstract void getGeneralFactorAndOffset(string fromUnit, string toUnit, out double factor, out double offset);

        public abstract void getGeneralFactorAndOffset(UnitDefinition from, UnitDefinition to, out double factor, out double offset);

        public abstract void getFactorAndOffset(out double factor, out double offset);

        public abstract Tuple<double, Unit> getBestUnit(double valInSI, UnitSystem unitSystem, bool onlyCommonUnits);

        public abstract List<string> GetUnitDisplayList();

        public abstract void SetUnitEnumWithDisplayText(string selText);

        public abstract UnitDefinition GetUnitDefWithDisplayText(string selText);

        /// <summary>
        /// Creates a unit in its base unit from the short type name (e.g. "TorqueUnit"), as the
        /// XML records store it; null for a name that is no unit type.
        /// </summary>
        public static Unit CreateUnitFromTypename(string typeName)
        {
            var type = typeof(Unit).Assembly.GetTypes().FirstOrDefault(t => t.Name == typeName && typeof(Unit).IsAssignableFrom(t) && !t.IsAbstract);
            return type == null ? null : (Unit)Activator.CreateInstance(type);
        }

        public override string ToString()
        {
            return Text;
        }
    }
}
