using Privalix.TcDriveCommon.LinAlg;
using System;
using System.Collections.Generic;

namespace Privalix.TcDriveCommon.Unit
{
    /// <summary>
    /// Definition of Jerk units and their conversion.
    /// (standard unit is rad/s³)
    /// </summary>
    [Serializable]
    public class AngularJerkUnit : GenericUnit<AngularJerkUnit.AngularJerkUnitEnum>
    {
        /// <summary>
        /// Uint value of enum value AngularJerkUnit::AngularJerkUnit::radiansPerCubedSeconds
        /// </summary>
        public const uint Enum_radiansPerCubedSeconds = 0;
        /// <summary>
        /// Uint value of enum value AngularJerkUnit::AngularJerkUnit::degPerCubedSecond
        /// </summary>
        public const uint Enum_degPerCubedSecond = 1;

        /// <summary>
        /// definition of Jerk unit enum
        /// </summary>
        public enum AngularJerkUnitEnum : uint
        {
            /// <summary>
            /// Angular Jerk within rad/s³
            /// </summary>
            radiansPerCubedSeconds = Enum_radiansPerCubedSeconds,
            /// <summary>
            ///  Angular Jerk within deg/s³
            /// </summary>            
            degPerCubedSecond = Enum_degPerCubedSecond
        }

        /// <summary>
        /// Each factor is the size of one unit in rad/s³, the standard unit with factor 1.0. For
        /// example, 180 °/s³ times π/180 gives π rad/s³. The dictionary keys must be exactly the
        /// enum values 0..Count-1, because UnitEnumByUint uses Count as its upper bound.
        /// </summary>
        private static readonly Dictionary<AngularJerkUnitEnum, UnitDefinition> unitDef = new Dictionary<AngularJerkUnitEnum, UnitDefinition> {
            { AngularJerkUnitEnum.radiansPerCubedSeconds, new UnitDefinition ("rad/s³", 1.0, UnitSystem.ALL)},
            { AngularJerkUnitEnum.degPerCubedSecond, new UnitDefinition ("°/s³", Math.PI / 180.0, UnitSystem.ALL, 0.0, true)}
        };

        /// <summary>
        /// Exponents of the SI base quantities. Jerk has time at -3, and the fifth slot is 1, the
        /// same slot that carries the angle here. Every unit in this class shares this dimension,
        /// since the only difference between units is the factor.
        /// </summary>
        internal static readonly UnitSIDefinition unitSIDef = new UnitSIDefinition(0, 0, -3, 0, 1, 0, 0, 0); // const does not work for class.

        /// <summary>
        /// Konstructor
        /// </summary>
        public AngularJerkUnit() : base(AngularJerkUnitEnum.radiansPerCubedSeconds) { }
        /// <summary>
        /// Konstructor
        /// </summary>
        /// <param name="x">Source unit for conversion</param>
        public AngularJerkUnit(AngularJerkUnitEnum x) : base(x) { }
        /// <summary>
        /// Copy-Konstructor
        /// </summary>
        /// <param name="x">Source unit for conversion</param>
        public AngularJerkUnit(AngularJerkUnit x) : base(x) { }
        /// <summary>
        /// Clone instance
        /// </summary>
        /// <returns></returns>
        public override Unit Clone() { return new AngularJerkUnit(this); }
        /// <summary>
        /// Clone Base unit
        /// </summary>
        /// <returns></returns>
        public override Unit CloneBaseUnit() { return new AngularJerkUnit(); }

        /// <summary>
        /// Unit value as uint
        /// </summary>
        public override uint UnitEnumByUint {
            get => (uint)UnitEnum;
            set {
                // Values at or above the number of defined units are ignored, so the unit stays
                // unchanged. Adding an enum value without adding a dictionary entry makes that
                // value unreachable through this setter.
                if ((value >= 0) && (value < unitDef.Count)) UnitEnum = (AngularJerkUnitEnum)value;
            }
        }

        /// <summary>
        /// convert a value from one unit to another unit
        /// </summary>
        /// <param name="value">value to convert</param>
        /// <param name="from">base unit of value</param>
        /// <param name="to">unit to convert value to</param>
        /// <returns></returns>
        public static double ConvertFromTo(double value, AngularJerkUnitEnum from, AngularJerkUnitEnum to)
        {
            // The result is passed to CalcConversion with the offset as an addend and the factor
            // as a multiplier. The offset is 0.0 for every unit defined here.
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
        public static Vector ConvertFromTo(Vector value, AngularJerkUnitEnum from, AngularJerkUnitEnum to)
        {
            // This uses the same factor and offset as the scalar overload, applied to each element
            // of the vector.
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
        public static void GetFactorAndOffset(AngularJerkUnitEnum from, AngularJerkUnitEnum to, out double factor, out double offset)
        {
            // A value that is not a defined enum key throws KeyNotFoundException when the
            // dictionary is indexed.
            GetFactorAndOffset(unitDef[from], unitDef[to], out factor, out offset);
        }

        /// <summary>
        /// UnitDefinition Dictionary. Needed to initialize Unit Fields
        /// </summary>
        protected override Dictionary<AngularJerkUnitEnum, UnitDefinition> UnitDic { get => unitDef; }
        /// <summary>
        /// Get the Unit SI-Definition.
        /// </summary>
        public override UnitSIDefinition SIDefinition { get => unitSIDef; }
    }
}
