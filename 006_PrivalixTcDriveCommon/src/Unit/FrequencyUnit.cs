using System;
using System.Collections.Generic;
using Privalix.TcDriveCommon.LinAlg;

namespace Privalix.TcDriveCommon.Unit
{
    /// <summary>
    /// Wrapper class to handle electrical modulation frequency units.
    /// <br/>Conversion to and from different units is provided via static functions
    /// </summary>
    /// <remarks>
    /// SI base unit: Hz
    /// <br/>UnitSystem: ALL</remarks>
    [Serializable]
    public class FrequencyUnit : GenericUnit<FrequencyUnit.FrequencyUnitEnum>
    {
        /// <summary>Reference to SI base unit</summary>
        public const uint Enum_Hz = (uint)FrequencyUnitEnum.Hz;
        /// <summary>Reference to unit</summary>
        public const uint Enum_mHz = (uint)FrequencyUnitEnum.mHz;
        /// <summary>Reference to unit</summary>
        public const uint Enum_kHz = (uint)FrequencyUnitEnum.kHz;

        /// <summary>
        /// Unit definitions.
        /// </summary>
        private static readonly Dictionary<FrequencyUnitEnum, UnitDefinition> unitDef = new Dictionary<FrequencyUnitEnum, UnitDefinition>()
        {
            {FrequencyUnitEnum.Hz, new UnitDefinition("Hz", 1.0000000000000000, UnitSystem.ALL, 0.0000000000000000, true) },
            {FrequencyUnitEnum.mHz, new UnitDefinition("mHz", 0.0010000000000000, UnitSystem.ALL, 0.0000000000000000, true) },
            {FrequencyUnitEnum.kHz, new UnitDefinition("kHz", 1000.0000000000000000, UnitSystem.ALL, 0.0000000000000000, true) }
        };

        /// <summary>
        /// Hz is s⁻¹, so only the second exponent is set.
        /// </summary>
        internal static readonly UnitSIDefinition unitSIDef = new UnitSIDefinition(0, 0, -1, 0, 0, 0, 0, 0);

        /// <summary>
        /// The enum is not sorted by magnitude, but its ordinals must still match the unitDef
        /// positions that UnitEnumByUint relies on.
        /// </summary>
        public enum FrequencyUnitEnum : uint
        {
            Hz,
            mHz,
            /// <summary>
            /// Its factor is 1000, so 16 kHz converts to 16000 Hz. mHz above it uses 0.001, so 500
            /// mHz is 0.5 Hz.
            /// </summary>
            kHz
        };

        #region c-tor

        /// <summary>
        /// New instance with value 1 and default sub class unit tHz.
        /// </summary>
        public FrequencyUnit() : base(FrequencyUnitEnum.Hz)
        {
        }

        /// <summary>
        /// New instance with value 1 and given unit in sub class.
        /// </summary>
        public FrequencyUnit(FrequencyUnitEnum x) : base(x)
        {
        }

        /// <summary>
        /// Copy instance.
        /// </summary>
        public FrequencyUnit(FrequencyUnit x) : base(x)
        {
        }

        #endregion

        #region clone

        /// <summary>
        /// Create a deep copy of this object.
        /// </summary>
        public override Unit Clone()
        {
            // The copy keeps both the value and the unit.
            return new FrequencyUnit(this);
        }

        /// <summary>
        /// Create a new copy of this object with the same sub class unit but the value 1.
        /// </summary>
        public override Unit CloneBaseUnit()
        {
            // This always yields Hz with value 1.
            return new FrequencyUnit();
        }
        #endregion

        #region unit independent (virtual) functions of subclasses

        /// <summary>
        /// Get/set sub class unit by uint.
        /// </summary>
        public override uint UnitEnumByUint
        {
            get { return (uint)this.UnitEnum; }
            // Values outside 0..Count-1 are ignored without an error.
            set { if ((value >= 0) && (value < unitDef.Count)) { this.UnitEnum = (FrequencyUnitEnum)value; } }
        }

        #endregion

        #region others
        /// <summary>Convert value from given unit to requested unit
        /// </summary>
        public static double ConvertFromTo(double value, FrequencyUnitEnum from, FrequencyUnitEnum to)
        {
            double factor, offset;
            GetFactorAndOffset(from, to, out offset, out factor);
            return CalcConversion(value, factor, offset);
        }
        /// <summary>Convert value from given unit to requested unit
        /// </summary>
        public static Vector ConvertFromTo(Vector value, FrequencyUnitEnum from, FrequencyUnitEnum to)
        {
            double factor, offset;
            GetFactorAndOffset(from, to, out offset, out factor);
            return CalcConversion(value, factor, offset);
        }
        /// <summary>Calculate factor and offset to convert from 'from' into 'to' unit
        /// </summary>
        public static void GetFactorAndOffset(FrequencyUnitEnum from, FrequencyUnitEnum to, out double factor, out double offset)
        {
            // An undefined enum value makes the dictionary lookup throw KeyNotFoundException.
            GetFactorAndOffset(unitDef[from], unitDef[to], out factor, out offset);
        }

        #endregion

        #region private members
        /// <summary>Unit dictionary of requested unit. It's the generic base class.
        /// </summary>
        protected override Dictionary<FrequencyUnitEnum, UnitDefinition> UnitDic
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
