using System;
using System.Collections.Generic;
using Privalix.TcDriveCommon.LinAlg;

namespace Privalix.TcDriveCommon.Unit
{
    /// <summary>
    /// Wrapper class to handle power units.
    /// <br/>Conversion to and from different units is provided via static functions
    /// </summary>
    /// <remarks>
    /// SI base unit: W
    /// <br/>UnitSystem: ALL</remarks>
    [Serializable]
    public class PowerUnit : GenericUnit<PowerUnit.PowerUnitEnum>
    {
        /// <summary>Reference to SI base unit</summary>
        public const uint Enum_W = (uint)PowerUnitEnum.W;
        /// <summary>Reference to unit</summary>
        public const uint Enum_mW = (uint)PowerUnitEnum.mW;
        /// <summary>Reference to unit</summary>
        public const uint Enum_kW = (uint)PowerUnitEnum.kW;
        /// <summary>Reference to unit</summary>
        public const uint Enum_horsePower = (uint)PowerUnitEnum.horsePower;

        /// <summary>
        /// Unit definitions.
        /// </summary>
        private static readonly Dictionary<PowerUnitEnum, UnitDefinition> unitDef = new Dictionary<PowerUnitEnum, UnitDefinition>()
        {
            {PowerUnitEnum.W, new UnitDefinition("W", 1.0000000000000000, UnitSystem.ALL, 0.0000000000000000, true) },
            {PowerUnitEnum.mW, new UnitDefinition("mW", 1e-3, UnitSystem.ALL, 0.0000000000000000, true) },
            {PowerUnitEnum.kW, new UnitDefinition("kW", 1000, UnitSystem.ALL, 0.0000000000000000, true) },
            {PowerUnitEnum.horsePower, new UnitDefinition("hp", 746.0000000000000000, UnitSystem.US_UNIT, 0.0000000000000000, true) }
        };

        /// <summary>
        /// Watt is m²·kg·s⁻³, with no ampere exponent.
        /// </summary>
        internal static readonly UnitSIDefinition unitSIDef = new UnitSIDefinition(2, 1, -3, 0, 0, 0, 0, 0);

        /// <summary>
        /// The ordinals must stay 0..Count-1 in unitDef order, because the Enum_ constants and
        /// UnitEnumByUint expose them as plain numbers.
        /// </summary>
        public enum PowerUnitEnum : uint
        {
            W,
            mW,
            kW,
            /// <summary>
            /// This unit uses a fixed factor of 746 W per hp, so 2 hp converts to 1492 W. It is
            /// marked US_UNIT, while the other power units are marked ALL.
            /// </summary>
            horsePower
        };

        #region c-tor

        /// <summary>
        /// New instance with value 1 and default sub class unit tW.
        /// </summary>
        public PowerUnit() : base(PowerUnitEnum.W)
        {
        }

        /// <summary>
        /// New instance with value 1 and given unit in sub class.
        /// </summary>
        public PowerUnit(PowerUnitEnum x) : base(x)
        {
        }

        /// <summary>
        /// Copy instance.
        /// </summary>
        public PowerUnit(PowerUnit x) : base(x)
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
            return new PowerUnit(this);
        }

        /// <summary>
        /// Create a new copy of this object with the same sub class unit but the value 1.
        /// </summary>
        public override Unit CloneBaseUnit()
        {
            // This always returns W with value 1.
            return new PowerUnit();
        }
        #endregion

        #region unit independent (virtual) functions of subclasses

        /// <summary>
        /// Get/set sub class unit by uint.
        /// </summary>
        public override uint UnitEnumByUint
        {
            get { return (uint)this.UnitEnum; }
            // Values at or above Count are ignored, and the unit stays unchanged.
            set { if ((value >= 0) && (value < unitDef.Count)) { this.UnitEnum = (PowerUnitEnum)value; } }
        }

        #endregion

        #region others
        /// <summary>Convert value from given unit to requested unit
        /// </summary>
        public static double ConvertFromTo(double value, PowerUnitEnum from, PowerUnitEnum to)
        {
            double factor, offset;
            GetFactorAndOffset(from, to, out offset, out factor);
            return CalcConversion(value, factor, offset);
        }
        /// <summary>Convert value from given unit to requested unit
        /// </summary>
        public static Vector ConvertFromTo(Vector value, PowerUnitEnum from, PowerUnitEnum to)
        {
            double factor, offset;
            GetFactorAndOffset(from, to, out offset, out factor);
            return CalcConversion(value, factor, offset);
        }
        /// <summary>Calculate factor and offset to convert from 'from' into 'to' unit
        /// </summary>
        public static void GetFactorAndOffset(PowerUnitEnum from, PowerUnitEnum to, out double factor, out double offset)
        {
            // The lookup throws KeyNotFoundException for an enum value with no dictionary entry.
            GetFactorAndOffset(unitDef[from], unitDef[to], out factor, out offset);
        }

        #endregion

        #region private members
        /// <summary>Unit dictionary of requested unit. It's the generic base class.
        /// </summary>
        protected override Dictionary<PowerUnitEnum, UnitDefinition> UnitDic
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
