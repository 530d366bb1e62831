using System;
using System.Collections.Generic;
using Privalix.TcDriveCommon.LinAlg;

namespace Privalix.TcDriveCommon.Unit
{
    /// <summary>
    /// Definition of Force units and their conversion.
    /// (standard unit is kilogram·meter durch quadratic second)
    /// </summary>
    [Serializable]
    public class ForceUnit : GenericUnit<ForceUnit.ForceUnitEnum>
    {
        /// <summary>
        /// Uint value of enum value ForceUnit.ForceUnit::newton
        /// </summary>
        public const uint Enum_newton = 0;
        /// <summary>
        /// Uint value of enum value ForceUnit.ForceUnit::kiloNewton
        /// </summary>
        public const uint Enum_kiloNewton = 1;
        /// <summary>
        /// Uint value of enum value ForceUnit.ForceUnit::decaNewton
        /// </summary>
        public const uint Enum_decaNewton = 2;
        /// <summary>
        /// Uint value of enum value ForceUnit.ForceUnit::milliNewton
        /// </summary>
        public const uint Enum_milliNewton = 3;
        /// <summary>
        /// Uint value of enum value ForceUnit.ForceUnit::ounceForce
        /// </summary>
        public const uint Enum_ounceForce = 4;
        /// <summary>
        /// Uint value of enum value ForceUnit.ForceUnit::poundForce
        /// </summary>
        public const uint Enum_poundForce = 5;
        /// <summary>
        /// Uint value of enum value ForceUnit.ForceUnit::dyn
        /// </summary>
        public const uint Enum_dyn = 6;
        /// <summary>
        /// Uint value of enum value ForceUnit.ForceUnit::kipForce
        /// </summary>
        public const uint Enum_kipForce = 7;

        /// <summary>
        /// definition of Force unit enum
        /// </summary>
        public enum ForceUnitEnum : uint
        {
            /// <summary>
            /// Force in newton = kg·m/s² : SI standard unit
            /// </summary>
            newton = Enum_newton,
            /// <summary>
            /// Force in kilo·newton
            /// </summary>
            kiloNewton = Enum_kiloNewton,
            /// <summary>
            /// Force in deca·newton
            /// </summary>
            decaNewton = Enum_decaNewton,
            /// <summary>
            /// Force in milli·newton
            /// </summary>
            milliNewton = Enum_milliNewton,
            /// <summary>
            /// Force in oz·f
            /// </summary>
            ounceForce = Enum_ounceForce,
            /// <summary>
            /// Force in lb·f
            /// </summary>
            poundForce = Enum_poundForce,
            /// <summary>
            /// Force in dyn
            /// </summary>
            dyn = Enum_dyn,
            /// <summary>
            /// Force in k.ip.f
            /// </summary>
            kipForce = Enum_kipForce
        }

        /// <summary>
        /// Each factor is the force of one unit in newtons. For example, 1 kip is 1000 lbf, which
        /// is 4448.2216152605 N. 1 lbf is 16 ozf. 1 dyn is 1e-5 N. The daN entry uses the shorter
        /// constructor, so its trailing arguments are the defaults. The dyn entry is marked
        /// UnitSystem.ALL instead of SI_UNIT or US_UNIT. Keys must stay contiguous from 0.
        /// </summary>
        private static readonly Dictionary<ForceUnitEnum, UnitDefinition> unitDef = new Dictionary<ForceUnitEnum, UnitDefinition> {
            { ForceUnitEnum.newton, new UnitDefinition ("N", 1.0, UnitSystem.SI_UNIT, 0.0, true)},
            { ForceUnitEnum.kiloNewton, new UnitDefinition ("kN", 1.0e3, UnitSystem.SI_UNIT, 0.0, true)},
            { ForceUnitEnum.decaNewton, new UnitDefinition ("daN", 1.0e1, UnitSystem.SI_UNIT)},
            { ForceUnitEnum.milliNewton, new UnitDefinition ("mN", 1.0e-3, UnitSystem.SI_UNIT, 0.0, true)},
            { ForceUnitEnum.ounceForce, new UnitDefinition ("ozf", 0.2780138509537812, UnitSystem.US_UNIT, 0.0, true)},
            { ForceUnitEnum.poundForce, new UnitDefinition ("lbf", 4.4482216152605, UnitSystem.US_UNIT, 0.0, true)},
            { ForceUnitEnum.dyn, new UnitDefinition ("dyn", 1.0e-5, UnitSystem.ALL, 0.0, true)},
            { ForceUnitEnum.kipForce, new UnitDefinition ("kip", 4448.2216152605, UnitSystem.US_UNIT, 0.0, true)}
        };

        /// <summary>
        /// Length has exponent 1, mass 1 and time -2, which is kg·m/s².
        /// </summary>
        internal static readonly UnitSIDefinition unitSIDef = new UnitSIDefinition(1, 1, -2, 0, 0, 0, 0, 0); // const does not work for class.

        /// <summary>
        /// Konstructor
        /// </summary>
        public ForceUnit() : base(ForceUnitEnum.newton) { }
        /// <summary>
        /// Konstructor
        /// </summary>
        /// <param name="x">Source unit for conversion</param>
        public ForceUnit(ForceUnitEnum x) : base(x) { }
        /// <summary>
        /// Copy-Konstructor
        /// </summary>
        /// <param name="x">Source unit for conversion</param>
        public ForceUnit(ForceUnit x) : base(x) { }
        /// <summary>
        /// Clone instance
        /// </summary>
        /// <returns></returns>
        public override Unit Clone() { return new ForceUnit(this); }
        /// <summary>
        /// Clone Base unit
        /// </summary>
        /// <returns></returns>
        public override Unit CloneBaseUnit() { return new ForceUnit(); }

        /// <summary>
        /// Unit value as uint
        /// </summary>
        public override uint UnitEnumByUint {
            get => (uint)UnitEnum;
            set {
                // An index outside the defined units is ignored, and no exception is raised.
                if ((value >= 0) && (value < unitDef.Count)) UnitEnum = (ForceUnitEnum)value;
            }
        }

        /// <summary>
        /// convert a value from one unit to another unit
        /// </summary>
        /// <param name="value">value to convert</param>
        /// <param name="from">base unit of value</param>
        /// <param name="to">unit to convert value to</param>
        /// <returns></returns>
        public static double ConvertFromTo(double value, ForceUnitEnum from, ForceUnitEnum to)
        {
            // The offset is 0.0 in every force entry, so only scaling happens.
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
        public static Vector ConvertFromTo(Vector value, ForceUnitEnum from, ForceUnitEnum to)
        {
            // Each element of the vector is converted with the same factor and offset.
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
        public static void GetFactorAndOffset(ForceUnitEnum from, ForceUnitEnum to, out double factor, out double offset)
        {
            // KeyNotFoundException is thrown for enum values that have no dictionary entry.
            GetFactorAndOffset(unitDef[from], unitDef[to], out factor, out offset);
        }

        /// <summary>
        /// UnitDefinition Dictionary. Needed to initialize Unit Fields
        /// </summary>
        protected override Dictionary<ForceUnitEnum, UnitDefinition> UnitDic { get => unitDef; }
        /// <summary>
        /// Get the Unit SI-Definition.
        /// </summary>
        public override UnitSIDefinition SIDefinition { get => unitSIDef; }
    }
}
