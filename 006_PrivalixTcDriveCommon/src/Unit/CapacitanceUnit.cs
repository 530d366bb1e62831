using System;
using System.Collections.Generic;
using Privalix.TcDriveCommon.LinAlg;

namespace Privalix.TcDriveCommon.Unit
{
    /// <summary>
    /// Wrapper class to handle electrical capacitance units.
    /// <br/>Conversion to and from different units is provided via static functions
    /// </summary>
    /// <remarks>
    /// SI base unit: farad
    /// <br/>UnitSystem: ALL</remarks>
    [Serializable]
    public class CapacitanceUnit : GenericUnit<CapacitanceUnit.CapacitanceUnitEnum>
    {
        /// <summary>Reference to SI base unit</summary>
        public const uint Enum_farad = (uint)CapacitanceUnitEnum.farad;
        /// <summary>Reference to unit</summary>
        public const uint Enum_millifarad = (uint)CapacitanceUnitEnum.millifarad;
        /// <summary>Reference to unit</summary>
        public const uint Enum_microfarad = (uint)CapacitanceUnitEnum.microfarad;
        /// <summary>Reference to unit</summary>
        public const uint Enum_nanofarad = (uint)CapacitanceUnitEnum.nanofarad;

        /// <summary>
        /// Unit definitions.
        /// </summary>
        private static readonly Dictionary<CapacitanceUnitEnum, UnitDefinition> unitDef = new Dictionary<CapacitanceUnitEnum, UnitDefinition>()
        {
            {CapacitanceUnitEnum.farad, new UnitDefinition("F", 1.0000000000000000, UnitSystem.ALL, 0.0000000000000000, true) },
            {CapacitanceUnitEnum.millifarad, new UnitDefinition("mF", 0.0010000000000000, UnitSystem.ALL, 0.0000000000000000, true) },
            {CapacitanceUnitEnum.microfarad, new UnitDefinition("μF", 1e-6, UnitSystem.ALL, 0.0000000000000000, true) },
            {CapacitanceUnitEnum.nanofarad, new UnitDefinition("nF", 1e-9, UnitSystem.ALL, 0.0000000000000000, true) }
        };

        /// <summary>
        /// Farad is m⁻²·kg⁻¹·s⁴·A², which is why the first two exponents are negative.
        /// </summary>
        internal static readonly UnitSIDefinition unitSIDef = new UnitSIDefinition(-2, -1, 4, 2, 0, 0, 0, 0);

        /// <summary>
        /// The ordinals must stay contiguous and in unitDef order, because UnitEnumByUint casts by
        /// position.
        /// </summary>
        public enum CapacitanceUnitEnum : uint
        {
            farad,
            millifarad,
            /// <summary>
            /// Its factor is 1e-6, so 100 µF converts to 0.0001 F. This symbol uses the Greek mu,
            /// while InductanceUnit uses the micro sign.
            /// </summary>
            microfarad,
            /// <summary>
            /// Its factor is 1e-9, so 22 nF converts to 2.2e-8 F.
            /// </summary>
            nanofarad
        };

        #region c-tor

        /// <summary>
        /// New instance with value 1 and default sub class unit tfarad.
        /// </summary>
        public CapacitanceUnit() : base(CapacitanceUnitEnum.farad)
        {
        }

        /// <summary>
        /// New instance with value 1 and given unit in sub class.
        /// </summary>
        public CapacitanceUnit(CapacitanceUnitEnum x) : base(x)
        {
        }

        /// <summary>
        /// Copy instance.
        /// </summary>
        public CapacitanceUnit(CapacitanceUnit x) : base(x)
        {
        }

        #endregion

        #region clone

        /// <summary>
        /// Create a deep copy of this object.
        /// </summary>
        public override Unit Clone()
        {
            // The copy holds the same value and unit as this instance.
            return new CapacitanceUnit(this);
        }

        /// <summary>
        /// Create a new copy of this object with the same sub class unit but the value 1.
        /// </summary>
        public override Unit CloneBaseUnit()
        {
            // This always returns farad with value 1, not the unit of this instance.
            return new CapacitanceUnit();
        }
        #endregion

        #region unit independent (virtual) functions of subclasses

        /// <summary>
        /// Get/set sub class unit by uint.
        /// </summary>
        public override uint UnitEnumByUint
        {
            get { return (uint)this.UnitEnum; }
            // Values at or above Count are ignored, and the unit is kept.
            set { if ((value >= 0) && (value < unitDef.Count)) { this.UnitEnum = (CapacitanceUnitEnum)value; } }
        }

        #endregion

        #region others
        /// <summary>Convert value from given unit to requested unit
        /// </summary>
        public static double ConvertFromTo(double value, CapacitanceUnitEnum from, CapacitanceUnitEnum to)
        {
            double factor, offset;
            GetFactorAndOffset(from, to, out offset, out factor);
            return CalcConversion(value, factor, offset);
        }
        /// <summary>Convert value from given unit to requested unit
        /// </summary>
        public static Vector ConvertFromTo(Vector value, CapacitanceUnitEnum from, CapacitanceUnitEnum to)
        {
            double factor, offset;
            GetFactorAndOffset(from, to, out offset, out factor);
            return CalcConversion(value, factor, offset);
        }
        /// <summary>Calculate factor and offset to convert from 'from' into 'to' unit
        /// </summary>
        public static void GetFactorAndOffset(CapacitanceUnitEnum from, CapacitanceUnitEnum to, out double factor, out double offset)
        {
            // The lookup throws KeyNotFoundException for an enum value that is not in unitDef.
            GetFactorAndOffset(unitDef[from], unitDef[to], out factor, out offset);
        }

        #endregion

        #region private members
        /// <summary>Unit dictionary of requested unit. It's the generic base class.
        /// </summary>
        protected override Dictionary<CapacitanceUnitEnum, UnitDefinition> UnitDic
        {
            get { return unitDef; }
        }

        /// <summary>Reference to unit's SI definition
        /// </summary>
        public override UnitSIDefinition SIDefinition
        {
            get { return unitSIDef; }
        }
        #endregion
    }
}
