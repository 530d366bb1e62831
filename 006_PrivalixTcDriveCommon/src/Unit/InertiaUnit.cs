using Privalix.TcDriveCommon.LinAlg;
using System;
using System.Collections.Generic;

namespace Privalix.TcDriveCommon.Unit
{
    /// <summary>
    /// Defines the units for Inertia and their conversions.
    /// (standard unit is kilogram·meter²)
    /// </summary>
    [Serializable]
    public class InertiaUnit : GenericUnit<InertiaUnit.InertiaUnitEnum>
    {
        /// <summary>
        /// Uint value of enum value InertiaUnit::InertiaUnit::kilogramSquareMeter
        /// </summary>
        public const uint Enum_kilogramSquareMeter = 0;
        /// <summary>
        /// Uint value of enum value InertiaUnit::InertiaUnit::kilogramSquareCentimeter
        /// </summary>
        public const uint Enum_kilogramSquareCentimeter = 1;
        /// <summary>
        /// Uint value of enum value InertiaUnit::InertiaUnit::kilogramSquareMillimeter
        /// </summary>
        public const uint Enum_kilogramSquareMillimeter = 2;
        /// <summary>
        /// Uint value of enum value InertiaUnit::InertiaUnit::gramSquareMeter
        /// </summary>
        public const uint Enum_gramSquareMeter = 3;
        /// <summary>
        /// Uint value of enum value InertiaUnit::InertiaUnit::gramSquareCentimeter
        /// </summary>
        public const uint Enum_gramSquareCentimeter = 4;
        /// <summary>
        /// Uint value of enum value InertiaUnit::InertiaUnit::ounceSquareInch
        /// </summary>
        public const uint Enum_ounceSquareInch = 5;
        /// <summary>
        /// Uint value of enum value InertiaUnit::InertiaUnit::poundSquareInch
        /// </summary>
        public const uint Enum_poundSquareInch = 6;
        /// <summary>
        /// Uint value of enum value InertiaUnit::InertiaUnit::poundSquareFeet
        /// </summary>
        public const uint Enum_poundSquareFeet = 7;

        /// <summary>
        /// definition of Inertia unit enum
        /// </summary>
        public enum InertiaUnitEnum : uint
        {
            /// <summary>
            /// Inertia within kg·m²
            /// </summary>
            kilogramSquareMeter = Enum_kilogramSquareMeter,
            /// <summary>
            /// Inertia within kg·cm²
            /// </summary> 
            kilogramSquareCentimeter = Enum_kilogramSquareCentimeter,
            /// <summary>
            /// Inertia within kg·mm²
            /// </summary> 
            kilogramSquareMillimeter = Enum_kilogramSquareMillimeter,
            /// <summary>
            /// Inertia within g·m²
            /// </summary> 
            gramSquareMeter = Enum_gramSquareMeter,
            /// <summary>
            /// Inertia within g·cm²
            /// </summary>            
            gramSquareCentimeter = Enum_gramSquareCentimeter,
            /// <summary>
            /// Inertia within oz·in²
            /// </summary>            
            ounceSquareInch = Enum_ounceSquareInch,
            /// <summary>
            /// Inertia within lb·in²
            /// </summary>            
            poundSquareInch = Enum_poundSquareInch,
            /// <summary>
            /// Inertia within lb·ft²
            /// </summary>            
            poundSquareFeet = Enum_poundSquareFeet
        }

        /// <summary>
        /// Each factor is the size of one unit in kg·m². For example, 1 kg·cm² is 1 kg times (0.01
        /// m)², which is 1e-4 kg·m². 1 g·cm² is 1e-3 times 1e-4, which is 1e-7 kg·m². The entries
        /// for kgmm², gm² and gcm² use the shorter UnitDefinition constructor, so their trailing
        /// arguments take whatever that constructor defaults to. Keys must stay contiguous from 0.
        /// </summary>
        private static readonly Dictionary<InertiaUnitEnum, UnitDefinition> unitDef = new Dictionary<InertiaUnitEnum, UnitDefinition> {
            { InertiaUnitEnum.kilogramSquareMeter, new UnitDefinition ("kgm²", 1.0, UnitSystem.SI_UNIT, 0.0, true)},
            { InertiaUnitEnum.kilogramSquareCentimeter, new UnitDefinition ("kgcm²", 1.0e-4, UnitSystem.SI_UNIT, 0.0, true)},
            { InertiaUnitEnum.kilogramSquareMillimeter, new UnitDefinition ("kgmm²", 1.0e-6, UnitSystem.SI_UNIT)},
            { InertiaUnitEnum.gramSquareMeter, new UnitDefinition ("gm²", 1.0e-3, UnitSystem.SI_UNIT)},
            { InertiaUnitEnum.gramSquareCentimeter, new UnitDefinition ("gcm²", 1.0e-7, UnitSystem.SI_UNIT)},
            { InertiaUnitEnum.ounceSquareInch, new UnitDefinition ("ozin²", 1.8289978339325e-05, UnitSystem.US_UNIT, 0.0, true)},
            { InertiaUnitEnum.poundSquareInch, new UnitDefinition ("lbin²", 0.0002926396534292, UnitSystem.US_UNIT, 0.0, true)},
            { InertiaUnitEnum.poundSquareFeet, new UnitDefinition ("lbft²", 0.0421401100938048, UnitSystem.US_UNIT, 0.0, true)}
        };

        /// <summary>
        /// Length has exponent 2 and mass has exponent 1, which is kg·m².
        /// </summary>
        internal static readonly UnitSIDefinition unitSIDef = new UnitSIDefinition(2, 1, 0, 0, 0, 0, 0, 0); // const does not work for class.

        /// <summary>
        /// Konstructor
        /// </summary>
        public InertiaUnit() : base(InertiaUnitEnum.kilogramSquareMeter) { }
        /// <summary>
        /// Konstructor
        /// </summary>
        /// <param name="x">Source unit for conversion</param>
        public InertiaUnit(InertiaUnitEnum x) : base(x) { }
        /// <summary>
        /// Copy-Konstructor
        /// </summary>
        /// <param name="x">Source unit for conversion</param>
        public InertiaUnit(InertiaUnit x) : base(x) { }
        /// <summary>
        /// Clone instance
        /// </summary>
        /// <returns></returns>
        public override Unit Clone() { return new InertiaUnit(this); }
        /// <summary>
        /// Clone Base unit
        /// </summary>
        /// <returns></returns>
        public override Unit CloneBaseUnit() { return new InertiaUnit(); }

        /// <summary>
        /// Unit value as uint
        /// </summary>
        public override uint UnitEnumByUint {
            get => (uint)UnitEnum;
            set {
                // Indices at or above Count are dropped, and the unit does not change.
                if ((value >= 0) && (value < unitDef.Count)) UnitEnum = (InertiaUnitEnum)value;
            }
        }

        /// <summary>
        /// convert a value from one unit to another unit
        /// </summary>
        /// <param name="value">value to convert</param>
        /// <param name="from">base unit of value</param>
        /// <param name="to">unit to convert value to</param>
        /// <returns></returns>
        public static double ConvertFromTo(double value, InertiaUnitEnum from, InertiaUnitEnum to)
        {
            // With an offset of 0.0 in every entry, the conversion reduces to multiplying by a
            // factor.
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
        public static Vector ConvertFromTo(Vector value, InertiaUnitEnum from, InertiaUnitEnum to)
        {
            // This is the vector counterpart of the scalar conversion.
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
        public static void GetFactorAndOffset(InertiaUnitEnum from, InertiaUnitEnum to, out double factor, out double offset)
        {
            // An undefined enum value throws KeyNotFoundException when the dictionary is indexed.
            GetFactorAndOffset(unitDef[from], unitDef[to], out factor, out offset);
        }

        /// <summary>
        /// UnitDefinition Dictionary. Needed to initialize Unit Fields
        /// </summary>
        protected override Dictionary<InertiaUnitEnum, UnitDefinition> UnitDic { get => unitDef; }
        /// <summary>
        /// Get the Unit SI-Definition.
        /// </summary>
        public override UnitSIDefinition SIDefinition { get => unitSIDef; }
    }
}
