using System;
using System.Collections.Generic;
using Privalix.TcDriveCommon.LinAlg;

namespace Privalix.TcDriveCommon.Unit
{
    /// <summary>
    /// Wrapper class to handle back-emf constant units.
    /// <br/>Conversion to and from different units is provided via static functions
    /// </summary>
    /// <remarks>
    /// SI base unit: voltPerRadPerS
    /// <br/>UnitSystem: ALL</remarks>
    [Serializable]
    public class VoltageConstantUnit : GenericUnit<VoltageConstantUnit.VoltageConstantUnitEnum>
    {
        /// <summary>Reference to SI base unit</summary>
        public const uint Enum_voltPerRadPerS = (uint)VoltageConstantUnitEnum.voltPerRadPerS;
        /// <summary>Reference to unit</summary>
        public const uint Enum_voltPerRpm = (uint)VoltageConstantUnitEnum.voltPerRpm;
        /// <summary>Reference to unit</summary>
        public const uint Enum_milliVoltPerRpm = (uint)VoltageConstantUnitEnum.milliVoltPerRpm;

        /// <summary>
        /// Unit definitions.
        /// </summary>
        private static readonly Dictionary<VoltageConstantUnitEnum, UnitDefinition> unitDef = new Dictionary<VoltageConstantUnitEnum, UnitDefinition>()
        {
            {VoltageConstantUnitEnum.voltPerRadPerS, new UnitDefinition("Vs", 1.0000000000000000, UnitSystem.ALL, 0.0000000000000000, false) },
            {VoltageConstantUnitEnum.voltPerRpm, new UnitDefinition("V/rpm", 9.549296585513721, UnitSystem.ALL, 0.0000000000000000, true) },
            {VoltageConstantUnitEnum.milliVoltPerRpm, new UnitDefinition("mV/rpm", 0.009549296585513721, UnitSystem.ALL, 0.0000000000000000, true) }
        };

        /// <summary>
        /// These are exponents in the same order as in the other unit types: V·s is m²·kg·s⁻²·A⁻¹.
        /// The extra -1 in the fifth position sets this apart from VoltageConstantLinearUnit.
        /// </summary>
        internal static readonly UnitSIDefinition unitSIDef = new UnitSIDefinition(2, 1, -2, -1, -1, 0, 0, 0);

        /// <summary>
        /// The enum values are used as uint indices bounded by unitDef.Count, so they must stay
        /// contiguous from 0 and match the dictionary entries.
        /// </summary>
        public enum VoltageConstantUnitEnum : uint
        {
            voltPerRadPerS,
            /// <summary>
            /// The factor is 60/(2π) ≈ 9.5493, so 1 V/rpm equals about 9.549 V·s/rad.
            /// </summary>
            voltPerRpm,
            /// <summary>
            /// This is the V/rpm factor divided by 1000. For example, 10 mV/rpm is about 0.0955
            /// V·s/rad.
            /// </summary>
            milliVoltPerRpm
        };

        #region c-tor

        /// <summary>
        /// New instance with value 1 and default sub class unit tvoltPerRadPerS.
        /// </summary>
        public VoltageConstantUnit() : base(VoltageConstantUnitEnum.voltPerRadPerS)
        {
        }

        /// <summary>
        /// New instance with value 1 and given unit in sub class.
        /// </summary>
        public VoltageConstantUnit(VoltageConstantUnitEnum x) : base(x)
        {
        }

        /// <summary>
        /// Copy instance.
        /// </summary>
        public VoltageConstantUnit(VoltageConstantUnit x) : base(x)
        {
        }

        #endregion

        #region clone

        /// <summary>
        /// Create a deep copy of this object.
        /// </summary>
        public override Unit Clone()
        {
            return new VoltageConstantUnit(this);
        }

        /// <summary>
        /// Create a new copy of this object with the same sub class unit but the value 1.
        /// </summary>
        public override Unit CloneBaseUnit()
        {
            // The parameterless constructor always yields voltPerRadPerS with value 1.
            return new VoltageConstantUnit();
        }
        #endregion

        #region unit independent (virtual) functions of subclasses

        /// <summary>
        /// Get/set sub class unit by uint.
        /// </summary>
        public override uint UnitEnumByUint
        {
            get { return (uint)this.UnitEnum; }
            // Values outside 0..Count-1 are dropped without an error, and the current unit is
            // kept.
            set { if ((value >= 0) && (value < unitDef.Count)) { this.UnitEnum = (VoltageConstantUnitEnum)value; } }
        }

        #endregion

        #region others
        /// <summary>Convert value from given unit to requested unit
        /// </summary>
        public static double ConvertFromTo(double value, VoltageConstantUnitEnum from, VoltageConstantUnitEnum to)
        {
            double factor, offset;
            GetFactorAndOffset(from, to, out offset, out factor);
            return CalcConversion(value, factor, offset);
        }
        /// <summary>Convert value from given unit to requested unit
        /// </summary>
        public static Vector ConvertFromTo(Vector value, VoltageConstantUnitEnum from, VoltageConstantUnitEnum to)
        {
            double factor, offset;
            GetFactorAndOffset(from, to, out offset, out factor);
            return CalcConversion(value, factor, offset);
        }
        /// <summary>Calculate factor and offset to convert from 'from' into 'to' unit
        /// </summary>
        public static void GetFactorAndOffset(VoltageConstantUnitEnum from, VoltageConstantUnitEnum to, out double factor, out double offset)
        {
            // Both units must be present in unitDef, otherwise the lookup throws
            // KeyNotFoundException.
            GetFactorAndOffset(unitDef[from], unitDef[to], out factor, out offset);
        }

        #endregion

        #region private members
        /// <summary>Unit dictionary of requested unit. It's the generic base class.
        /// </summary>
        protected override Dictionary<VoltageConstantUnitEnum, UnitDefinition> UnitDic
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
