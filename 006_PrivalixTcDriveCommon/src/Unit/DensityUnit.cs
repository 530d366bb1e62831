using Privalix.TcDriveCommon.LinAlg;
using System;
using System.Collections.Generic;

namespace Privalix.TcDriveCommon.Unit
{
    /// <summary>
    /// Definition of Density units and their conversion.
    /// (standard unit is kilo·gram durch cubic meter)
    /// </summary>
    [Serializable]
    public class DensityUnit : GenericUnit<DensityUnit.DensityUnitEnum>
    {
        /// <summary>
        /// Uint value of enum value DensityUnit.DensityUnit::kilogramPerCubicMeter
        /// </summary>
        public const uint Enum_kilogramPerCubicMeter = 0;
        /// <summary>
        /// Uint value of enum value DensityUnit.DensityUnit::kilogramPerLitre
        /// </summary>
        public const uint Enum_kilogramPerLitre = 1;
        /// <summary>
        /// Uint value of enum value DensityUnit.DensityUnit::gramPerCubicMeter
        /// </summary>
        public const uint Enum_gramPerCubicMeter = 2;
        /// <summary>
        /// Uint value of enum value DensityUnit.DensityUnit::poundPerCubicInch
        /// </summary>
        public const uint Enum_poundPerCubicInch = 3;
        /// <summary>
        /// Uint value of enum value DensityUnit.DensityUnit::poundPerCubicFoot
        /// </summary>
        public const uint Enum_poundPerCubicFoot = 4;

        /// <summary>
        /// definition of Density unit enum
        /// </summary>
        public enum DensityUnitEnum : uint
        {
            /// <summary>
            /// Mass-based kilogram per cubic meter : SI standard unit
            /// </summary>
            kilogramPerCubicMeter = Enum_kilogramPerCubicMeter,
            /// <summary>
            /// Mass-based kilogram per liter
            /// </summary>
            kilogramPerLitre = Enum_kilogramPerLitre,
            /// <summary>
            /// Mass-based gram per cubic meter
            /// </summary>
            gramPerCubicMeter = Enum_gramPerCubicMeter,           
            /// <summary>
            /// Mass-based pound per cubic inch
            /// </summary>
            poundPerCubicInch = Enum_poundPerCubicInch,
            /// <summary>
            /// Mass-based pound per cubic foot
            /// </summary>
            poundPerCubicFoot = Enum_poundPerCubicFoot,

        }

        /// <summary>
        /// Each factor is the size of one unit in kg/m³. For example, 1 kg/l equals 1000 kg/m³, and
        /// 1 g/m³ equals 0.001 kg/m³. The lb/in³ factor is 1728 times the lb/ft³ factor, because a
        /// cubic foot holds 1728 cubic inches. Keys must stay contiguous from 0 for UnitEnumByUint.
        /// </summary>
        private static readonly Dictionary<DensityUnitEnum, UnitDefinition> unitDef = new Dictionary<DensityUnitEnum, UnitDefinition> {
            { DensityUnitEnum.kilogramPerCubicMeter, new UnitDefinition ("kg/m³", 1.0, UnitSystem.SI_UNIT, 0.0, true)},
            { DensityUnitEnum.kilogramPerLitre, new UnitDefinition ("kg/l", 1000.0, UnitSystem.SI_UNIT, 0.0, true)},
            { DensityUnitEnum.gramPerCubicMeter, new UnitDefinition ("g/m³", 0.001, UnitSystem.SI_UNIT, 0.0, true)},            
            { DensityUnitEnum.poundPerCubicInch, new UnitDefinition ("lb/in³", 27679.904710203125, UnitSystem.US_UNIT, 0.0, true)},
            { DensityUnitEnum.poundPerCubicFoot, new UnitDefinition ("lb/ft³", 16.018463373960145, UnitSystem.US_UNIT, 0.0, true)}
        };

        /// <summary>
        /// Length has exponent -3 and mass has exponent 1, which is kg·m⁻³. The first slot is
        /// length and the second is mass across all the unit classes here.
        /// </summary>
        internal static readonly UnitSIDefinition unitSIDef = new UnitSIDefinition(-3, 1, 0, 0, 0, 0, 0, 0); // const does not work for class.

        /// <summary>
        /// Konstructor
        /// </summary>
        public DensityUnit() : base(DensityUnitEnum.kilogramPerCubicMeter) { }
        /// <summary>
        /// Konstructor
        /// </summary>
        /// <param name="x">Source unit for conversion</param>
        public DensityUnit(DensityUnitEnum x) : base(x) { }
        /// <summary>
        /// Copy-Konstructor
        /// </summary>
        /// <param name="x">Source unit for conversion</param>
        public DensityUnit(DensityUnit x) : base(x) { }
        /// <summary>
        /// Clone instance
        /// </summary>
        /// <returns></returns>
        public override Unit Clone() { return new DensityUnit(this); }
        /// <summary>
        /// Clone Base unit
        /// </summary>
        /// <returns></returns>
        public override Unit CloneBaseUnit() { return new DensityUnit(); }

        /// <summary>
        /// Unit value as uint
        /// </summary>
        public override uint UnitEnumByUint {
            get => (uint)UnitEnum;
            set {
                // An index outside 0..Count-1 leaves the current unit as it is, with no exception
                // raised.
                if ((value >= 0) && (value < unitDef.Count)) UnitEnum = (DensityUnitEnum)value;
            }
        }

        /// <summary>
        /// convert a value from one unit to another unit
        /// </summary>
        /// <param name="value">value to convert</param>
        /// <param name="from">base unit of value</param>
        /// <param name="to">unit to convert value to</param>
        /// <returns></returns>
        public static double ConvertFromTo(double value, DensityUnitEnum from, DensityUnitEnum to)
        {
            // The offset is 0.0 for every density unit, so conversion is a pure scaling.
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
        public static Vector ConvertFromTo(Vector value, DensityUnitEnum from, DensityUnitEnum to)
        {
            // This is the vector form of the scalar conversion, with the same factor and offset.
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
        public static void GetFactorAndOffset(DensityUnitEnum from, DensityUnitEnum to, out double factor, out double offset)
        {
            // A value that is not a defined enum key throws KeyNotFoundException here.
            GetFactorAndOffset(unitDef[from], unitDef[to], out factor, out offset);
        }

        /// <summary>
        /// UnitDefinition Dictionary. Needed to initialize Unit Fields
        /// </summary>
        protected override Dictionary<DensityUnitEnum, UnitDefinition> UnitDic { get => unitDef; }
        /// <summary>
        /// Get the Unit SI-Definition.
        /// </summary>
        public override UnitSIDefinition SIDefinition { get => unitSIDef; }
    }
}
