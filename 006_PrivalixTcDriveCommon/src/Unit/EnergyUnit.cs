using System;
using System.Collections.Generic;
using Privalix.TcDriveCommon.LinAlg;

namespace Privalix.TcDriveCommon.Unit
{
    /// <summary>
    /// Wrapper class to handle energy units.
    /// <br/>Conversion to and from different units is provided via static functions
    /// </summary>
    /// <remarks>
    /// SI base unit: J
    /// <br/>UnitSystem: ALL</remarks>
    [Serializable]
    public class EnergyUnit : GenericUnit<EnergyUnit.EnergyUnitEnum>
    {
        /// <summary>Reference to SI base unit</summary>
        public const uint Enum_joule = (uint)EnergyUnitEnum.joule;
        /// <summary>Reference to unit</summary>
        public const uint Enum_kiloJoule = (uint)EnergyUnitEnum.kiloJoule;
        /// <summary>Reference to unit</summary>
        public const uint Enum_wattHour = (uint)EnergyUnitEnum.wattHour;
        /// <summary>Reference to unit</summary>
        public const uint Enum_kiloWattHour = (uint)EnergyUnitEnum.kiloWattHour;

        /// <summary>
        /// Unit definitions.
        /// </summary>
        private static readonly Dictionary<EnergyUnitEnum, UnitDefinition> unitDef = new Dictionary<EnergyUnitEnum, UnitDefinition>()
        {
            {EnergyUnitEnum.joule, new UnitDefinition("J", 1.0000000000000000, UnitSystem.ALL, 0.0000000000000000, true) },
            {EnergyUnitEnum.kiloJoule, new UnitDefinition("kJ", 1000, UnitSystem.ALL, 0.0000000000000000, true) },
            {EnergyUnitEnum.wattHour, new UnitDefinition("Wh", 3.6e3, UnitSystem.ALL, 0.0000000000000000, true) },
            {EnergyUnitEnum.kiloWattHour, new UnitDefinition("kWh", 3.6e6, UnitSystem.ALL, 0.0000000000000000, true) }
        };

        /// <summary>
        /// Joule is m²·kg·s⁻², which is one power of the second above PowerUnit.
        /// </summary>
        internal static readonly UnitSIDefinition unitSIDef = new UnitSIDefinition(2, 1, -2, 0, 0, 0, 0, 0);

        /// <summary>
        /// The ordinals must match unitDef positions, because UnitEnumByUint casts a uint by
        /// position.
        /// </summary>
        public enum EnergyUnitEnum : uint
        {
            joule,
            kiloJoule,
            /// <summary>
            /// Its factor is 3600 J, from 1 W for 3600 s. For example, 5 Wh converts to 18000 J.
            /// </summary>
            wattHour,
            /// <summary>
            /// Its factor is 3.6e6 J, so 0.5 kWh converts to 1.8e6 J.
            /// </summary>
            kiloWattHour
        };

        #region c-tor

        /// <summary>
        /// New instance with value 1 and default sub class unit tJ.
        /// </summary>
        public EnergyUnit() : base(EnergyUnitEnum.joule)
        {
        }

        /// <summary>
        /// New instance with value 1 and given unit in sub class.
        /// </summary>
        public EnergyUnit(EnergyUnitEnum x) : base(x)
        {
        }

        /// <summary>
        /// Copy instance.
        /// </summary>
        public EnergyUnit(EnergyUnit x) : base(x)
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
            return new EnergyUnit(this);
        }

        /// <summary>
        /// Create a new copy of this object with the same sub class unit but the value 1.
        /// </summary>
        public override Unit CloneBaseUnit()
        {
            // This always yields joule with value 1.
            return new EnergyUnit();
        }
        #endregion

        #region unit independent (virtual) functions of subclasses

        /// <summary>
        /// Get/set sub class unit by uint.
        /// </summary>
        public override uint UnitEnumByUint
        {
            get { return (uint)this.UnitEnum; }
            // Values outside the defined units are ignored without an error.
            set { if ((value >= 0) && (value < unitDef.Count)) { this.UnitEnum = (EnergyUnitEnum)value; } }
        }

        #endregion

        #region others
        /// <summary>Convert value from given unit to requested unit
        /// </summary>
        public static double ConvertFromTo(double value, EnergyUnitEnum from, EnergyUnitEnum to)
        {
            double factor, offset;
            GetFactorAndOffset(from, to, out offset, out factor);
            return CalcConversion(value, factor, offset);
        }
        /// <summary>Convert value from given unit to requested unit
        /// </summary>
        public static Vector ConvertFromTo(Vector value, EnergyUnitEnum from, EnergyUnitEnum to)
        {
            double factor, offset;
            GetFactorAndOffset(from, to, out offset, out factor);
            return CalcConversion(value, factor, offset);
        }
        /// <summary>Calculate factor and offset to convert from 'from' into 'to' unit
        /// </summary>
        public static void GetFactorAndOffset(EnergyUnitEnum from, EnergyUnitEnum to, out double factor, out double offset)
        {
            // An undefined enum value makes the dictionary lookup throw KeyNotFoundException.
            GetFactorAndOffset(unitDef[from], unitDef[to], out factor, out offset);
        }

        #endregion

        #region private members
        /// <summary>Unit dictionary of requested unit. It's the generic base class.
        /// </summary>
        protected override Dictionary<EnergyUnitEnum, UnitDefinition> UnitDic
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
