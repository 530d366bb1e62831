using Privalix.TcDriveCommon.LinAlg;
using System;
using System.Collections.Generic;

namespace Privalix.TcDriveCommon.Unit
{
    /// <summary>
    /// Definition of Mass units and their conversion.
    /// (standard unit is kilogram)
    /// </summary>
    [Serializable]
    public class MassUnit : GenericUnit<MassUnit.MassUnitEnum>
    {
        /// <summary>
        /// Uint value of enum value MassUnit.MassUnit::kilogram
        /// </summary>
        public const uint Enum_kilogram = 0;
        /// <summary>
        /// Uint value of enum value MassUnit.MassUnit::gram
        /// </summary>
        public const uint Enum_gram = 1;
        /// <summary>
        /// Uint value of enum value MassUnit.MassUnit::milligram
        /// </summary>
        public const uint Enum_milligram = 2;
        /// <summary>
        /// Uint value of enum value MassUnit.MassUnit::tonne
        /// </summary>
        public const uint Enum_tonne = 3;
        /// <summary>
        /// Uint value of enum value MassUnit.MassUnit::ounce
        /// </summary>
        public const uint Enum_ounce = 4;
        /// <summary>
        /// Uint value of enum value MassUnit.MassUnit::pound
        /// </summary>
        public const uint Enum_pound = 5;
        /// <summary>
        /// Uint value of enum value MassUnit.MassUnit::shortTon
        /// </summary>
        public const uint Enum_shortTon = 6;

        /// <summary>
        /// definition of Mass unit enum
        /// </summary>
        public enum MassUnitEnum : uint
        {
            /// <summary>
            /// mass in kilogram : SI standard unit
            /// </summary>
            kilogram = Enum_kilogram,
            /// <summary>
            /// mass in gram
            /// </summary>
            gram = Enum_gram,
            /// <summary>
            /// mass in milligram
            /// </summary>
            milligram = Enum_milligram,
            /// <summary>
            /// mass in tonne
            /// </summary>
            tonne = Enum_tonne,
            /// <summary>
            /// mass in ounce
            /// </summary>
            ounce = Enum_ounce,
            /// <summary>
            /// mass in pound
            /// </summary>
            pound = Enum_pound,
            /// <summary>
            /// mass in US ton
            /// </summary>
            shortTon = Enum_shortTon
        }

        /// <summary>
        /// Each factor is the mass of one unit in kilograms. For example, 2 lb times 0.45359237
        /// gives 0.90718474 kg. A short ton is 2000 lb, which is 907.18474 kg, and an ounce is 1/16
        /// lb, which is 0.028349523125 kg. Keys must stay contiguous from 0, because UnitEnumByUint
        /// uses Count as its bound.
        /// </summary>
        private static readonly Dictionary<MassUnitEnum, UnitDefinition> unitDef = new Dictionary<MassUnitEnum, UnitDefinition>
        {
            { MassUnitEnum.kilogram, new UnitDefinition("kg", 1.0, UnitSystem.SI_UNIT, 0.0, true) },
            { MassUnitEnum.gram, new UnitDefinition("g", 1.0e-3, UnitSystem.SI_UNIT, 0.0, true) },
            { MassUnitEnum.milligram, new UnitDefinition("mg", 1.0e-6, UnitSystem.SI_UNIT, 0.0, true) },
            { MassUnitEnum.tonne, new UnitDefinition("t", 1.0e3, UnitSystem.SI_UNIT, 0.0, true) },
            { MassUnitEnum.ounce, new UnitDefinition("oz", 0.028349523125, UnitSystem.US_UNIT, 0.0, true) },
            { MassUnitEnum.pound, new UnitDefinition("lb", 0.45359237, UnitSystem.US_UNIT, 0.0, true) },
            { MassUnitEnum.shortTon, new UnitDefinition("ton", 907.18474, UnitSystem.US_UNIT, 0.0, true) }
        };

        /// <summary>
        /// Only the mass exponent, in the second slot, is 1.
        /// </summary>
        internal static readonly UnitSIDefinition unitSIDef = new UnitSIDefinition(0, 1, 0, 0, 0, 0, 0, 0); // const does not work for class.

        /// <summary>
        /// Konstructor
        /// </summary>
        public MassUnit() : base(MassUnitEnum.kilogram) { }
        /// <summary>
        /// Konstructor
        /// </summary>
        /// <param name="x">Source unit for conversion</param>
        public MassUnit(MassUnitEnum x) : base(x) { }
        /// <summary>
        /// Copy-Konstructor
        /// </summary>
        /// <param name="x">Source unit for conversion</param>
        public MassUnit(MassUnit x) : base(x) { }
        /// <summary>
        /// Clone instance
        /// </summary>
        /// <returns></returns>
        public override Unit Clone() { return new MassUnit(this); }
        /// <summary>
        /// Clone Base unit
        /// </summary>
        /// <returns></returns>
        public override Unit CloneBaseUnit() { return new MassUnit(); }

        /// <summary>
        /// Unit value as uint
        /// </summary>
        public override uint UnitEnumByUint {
            get => (uint)UnitEnum;
            set {
                // An out-of-range index is silently ignored, and the previous unit is kept.
                if ((value >= 0) && (value < unitDef.Count)) UnitEnum = (MassUnitEnum)value;
            }
        }

        /// <summary>
        /// convert a value from one unit to another unit
        /// </summary>
        /// <param name="value">value to convert</param>
        /// <param name="from">base unit of value</param>
        /// <param name="to">unit to convert value to</param>
        /// <returns></returns>
        public static double ConvertFromTo(double value, MassUnitEnum from, MassUnitEnum to)
        {
            // The offset is 0.0 for every mass unit, so the result is a pure rescaling.
            GetFactorAndOffset(from, to, out double offset, out double factor);
            return CalcConversion(value, factor, offset);
        }

        /// <summary>
        /// convert a value from one unit to another unit
        /// </summary>
        /// <param name="value">value to convert</param>
        /// <param name="from">base unit of value</param>
        /// <param name="to">unit to convert value to</param>
        /// <returns></returns>
        public static Vector ConvertFromTo(Vector value, MassUnitEnum from, MassUnitEnum to)
        {
            // This applies the same factor and offset to each element of the vector.
            GetFactorAndOffset(from, to, out double offset, out double factor);
            return CalcConversion(value, factor, offset);
        }

        /// <summary>
        /// calculate the Conversion factors for one unit to another unit
        /// </summary>
        /// <param name="from">base unit</param>
        /// <param name="to">new unit</param>
        /// <param name="factor">new = (old + offset) * factor</param>
        /// <param name="offset">new = (old + offset) * factor</param>
        public static void GetFactorAndOffset(MassUnitEnum from, MassUnitEnum to, out double factor, out double offset)
        {
            // An enum value that is not in the dictionary throws KeyNotFoundException.
            GetFactorAndOffset(unitDef[from], unitDef[to], out factor, out offset);
        }

        /// <summary>
        /// UnitDefinition Dictionary. Needed to initialize Unit Fields
        /// </summary>
        protected override Dictionary<MassUnitEnum, UnitDefinition> UnitDic { get => unitDef; }
        /// <summary>
        /// Get the Unit SI-Definition.
        /// </summary>
        public override UnitSIDefinition SIDefinition { get => unitSIDef; }
    }
}
