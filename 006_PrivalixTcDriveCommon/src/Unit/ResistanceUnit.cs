using System;
using System.Collections.Generic;
using Privalix.TcDriveCommon.LinAlg;

namespace Privalix.TcDriveCommon.Unit
{
    /// <summary>
    /// Wrapper class to handle ohmic resistance units.
    /// <br/>Conversion to and from different units is provided via static functions
    /// </summary>
    /// <remarks>
    /// SI base unit: ohm
    /// <br/>UnitSystem: ALL</remarks>
    [Serializable]
    public class ResistanceUnit : GenericUnit<ResistanceUnit.ResistanceUnitEnum>
    {
        /// <summary>Reference to SI base unit</summary>
        public const uint Enum_ohm = (uint)ResistanceUnitEnum.ohm;
        /// <summary>Reference to unit</summary>
        public const uint Enum_milliOhm = (uint)ResistanceUnitEnum.milliOhm;

        /// <summary>
        /// Unit definitions.
        /// </summary>
        private static readonly Dictionary<ResistanceUnitEnum, UnitDefinition> unitDef = new Dictionary<ResistanceUnitEnum, UnitDefinition>()
        {
            {ResistanceUnitEnum.ohm, new UnitDefinition("Ω", 1.0000000000000000, UnitSystem.ALL, 0.0000000000000000, true) },
            {ResistanceUnitEnum.milliOhm, new UnitDefinition("mΩ", 0.0010000000000000, UnitSystem.ALL, 0.0000000000000000, true) }
        };

        /// <summary>
        /// Ohm is m²·kg·s⁻³·A⁻², written as exponents in the order metre, kilogram, second, ampere.
        /// </summary>
        internal static readonly UnitSIDefinition unitSIDef = new UnitSIDefinition(2, 1, -3, -2, 0, 0, 0, 0);

        /// <summary>
        /// The ordinals must match unitDef entry for entry, because UnitEnumByUint casts a uint by
        /// position and bounds it by Count.
        /// </summary>
        public enum ResistanceUnitEnum : uint
        {
            ohm,
            /// <summary>
            /// Its factor is 0.001, so 250 mΩ converts to 0.25 Ω.
            /// </summary>
            milliOhm
        };

        #region c-tor

        /// <summary>
        /// New instance with value 1 and default sub class unit tohm.
        /// </summary>
        public ResistanceUnit() : base(ResistanceUnitEnum.ohm)
        {
        }

        /// <summary>
        /// New instance with value 1 and given unit in sub class.
        /// </summary>
        public ResistanceUnit(ResistanceUnitEnum x) : base(x)
        {
        }

        /// <summary>
        /// Copy instance.
        /// </summary>
        public ResistanceUnit(ResistanceUnit x) : base(x)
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
            return new ResistanceUnit(this);
        }

        /// <summary>
        /// Create a new copy of this object with the same sub class unit but the value 1.
        /// </summary>
        public override Unit CloneBaseUnit()
        {
            // This always returns ohm with value 1, independent of this instance's unit.
            return new ResistanceUnit();
        }
        #endregion

        #region unit independent (virtual) functions of subclasses

        /// <summary>
        /// Get/set sub class unit by uint.
        /// </summary>
        public override uint UnitEnumByUint
        {
            get { return (uint)this.UnitEnum; }
            // Values of Count or higher are ignored, and the unit stays unchanged.
            set { if ((value >= 0) && (value < unitDef.Count)) { this.UnitEnum = (ResistanceUnitEnum)value; } }
        }

        #endregion

        #region others
        /// <summary>Convert value from given unit to requested unit
        /// </summary>
        public static double ConvertFromTo(double value, ResistanceUnitEnum from, ResistanceUnitEnum to)
        {
            double factor, offset;
            GetFactorAndOffset(from, to, out offset, out factor);
            return CalcConversion(value, factor, offset);
        }
        /// <summary>Convert value from given unit to requested unit
        /// </summary>
        public static Vector ConvertFromTo(Vector value, ResistanceUnitEnum from, ResistanceUnitEnum to)
        {
            double factor, offset;
            GetFactorAndOffset(from, to, out offset, out factor);
            return CalcConversion(value, factor, offset);
        }
        /// <summary>Calculate factor and offset to convert from 'from' into 'to' unit
        /// </summary>
        public static void GetFactorAndOffset(ResistanceUnitEnum from, ResistanceUnitEnum to, out double factor, out double offset)
        {
            // The lookup throws KeyNotFoundException for an enum value that has no dictionary
            // entry.
            GetFactorAndOffset(unitDef[from], unitDef[to], out factor, out offset);
        }

        #endregion

        #region private members
        /// <summary>Unit dictionary of requested unit. It's the generic base class.
        /// </summary>
        protected override Dictionary<ResistanceUnitEnum, UnitDefinition> UnitDic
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
