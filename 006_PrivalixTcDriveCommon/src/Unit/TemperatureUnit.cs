/*
 * Describes temperature units for GenericUnit, with Celsius as the factor-1.0 entry. Unlike the
 * other unit tables, two entries carry a nonzero offset, so converting here needs an offset as
 * well as a factor. The static conversion methods read the same shared table that instances expose
 * through UnitDic.
 */
using System;
using System.Collections.Generic;

namespace Privalix.TcDriveCommon.Unit
{
    [Serializable]
    public class TemperatureUnit : GenericUnit<TemperatureUnit.TemperatureUnitEnum>
    {
        public enum TemperatureUnitEnum : uint
        {
            Celsius = Enum_Celsius,
            Kelvin = Enum_Kelvin,
            Fahrenheit = Enum_Fahrenheit
        }

        public const UInt32 Enum_Celsius = 0;
        public const UInt32 Enum_Kelvin = 1;
        public const UInt32 Enum_Fahrenheit = 2;
        /// <summary>
        /// Celsius has factor 1.0 and no offset. Kelvin passes −273.15, and Fahrenheit passes 5/9
        /// with −32. These values match (value + offset) × factor giving degrees Celsius: for
        /// example, 212 °F gives (212 − 32) × 5/9 = 100, and 300 K gives 26.85.
        /// </summary>
        private static readonly Dictionary<TemperatureUnit.TemperatureUnitEnum, UnitDefinition> unitDef =
            new Dictionary<TemperatureUnit.TemperatureUnitEnum, UnitDefinition>
            {
                {TemperatureUnitEnum.Celsius ,new UnitDefinition( "° C",1.0, UnitSystem.SI_UNIT)},
                {TemperatureUnitEnum.Kelvin , new UnitDefinition( "K", 1.0, UnitSystem.SI_UNIT, -273.15)},
                {TemperatureUnitEnum.Fahrenheit ,new UnitDefinition( "° F", 5.0 / 9.0, UnitSystem.US_UNIT,-32.0)}
            };
        protected override Dictionary<TemperatureUnit.TemperatureUnitEnum, UnitDefinition> UnitDic
        {
            get
            {
                return unitDef;
            }
        }
        /// <summary>
        /// Only the sixth exponent slot is 1: a single base dimension with no length, mass or time.
        /// </summary>
        internal static readonly UnitSIDefinition unitSIDef =
            new UnitSIDefinition(0, 0, 0, 0, 0, 1, 0, 0);
        public override UnitSIDefinition SIDefinition
        {
            get
            {
                return unitSIDef;
            }
        }

        /// <summary>
        /// Defaults to Celsius, the entry with factor 1.0 and no offset.
        /// </summary>
        public TemperatureUnit() : base(TemperatureUnitEnum.Celsius)
        { }

        public TemperatureUnit(TemperatureUnitEnum x) : base(x)
        { }

        public TemperatureUnit(TemperatureUnit x) : base(x)
        { }
        public override Unit Clone()
        {
            return new TemperatureUnit(this);
        }
        /// <summary>
        /// Returns Celsius whatever member this instance holds.
        /// </summary>
        public override Unit CloneBaseUnit()
        {
            return new TemperatureUnit();
        }
        public override UInt32 UnitEnumByUint
        {
            get
            {
                return (UInt32)(this.UnitEnum);
            }
            set
            {
                // Accepts 0, 1 or 2. A larger number is ignored and the current unit stays.
                if (value >= 0 & value < unitDef.Count)
                {
                    UnitEnum = (TemperatureUnit.TemperatureUnitEnum)value;
                }
            }
        }
        /// <summary>
        /// Scalar conversion using both entries' factor and offset through the base class's
        /// CalcConversion. Any conversion into or out of Kelvin or Fahrenheit involves a nonzero
        /// offset.
        /// </summary>
        public static double ConvertFromTo(double value,
            TemperatureUnit.TemperatureUnitEnum from,
            TemperatureUnit.TemperatureUnitEnum to)
        {
            double factor, offset;
            GetFactorAndOffset(from, to, out offset, out factor);
            return CalcConversion(value, factor, offset);
        }
        public static Privalix.TcDriveCommon.LinAlg.Vector ConvertFromTo(Privalix.TcDriveCommon.LinAlg.Vector value,
            TemperatureUnit.TemperatureUnitEnum from,
            TemperatureUnit.TemperatureUnitEnum to)
        {
            double factor, offset;
            GetFactorAndOffset(from, to, out offset, out factor);
            return CalcConversion(value, factor, offset);
        }
        /// <summary>
        /// A number cast to TemperatureUnitEnum outside 0 to 2 makes the dictionary lookup throw
        /// KeyNotFoundException.
        /// </summary>
        public static void GetFactorAndOffset(TemperatureUnit.TemperatureUnitEnum from,
            TemperatureUnit.TemperatureUnitEnum to,
            out double factor, out double offset)
        {
            GetFactorAndOffset(unitDef[from], unitDef[to], out factor, out offset);
        }
    }

}
