using System;
using System.Collections.Generic;
using Privalix.TcDriveCommon.LinAlg;

namespace Privalix.TcDriveCommon.Unit
{
    /// <summary>
    /// Wrapper class to handle linear back-emf constant units.
    /// <br/>Conversion to and from different units is provided via static functions
    /// </summary>
    /// <remarks>
    /// SI base unit: voltPerMPerS
    /// <br/>UnitSystem: ALL</remarks>
    [Serializable]
    public class VoltageConstantLinearUnit : GenericUnit<VoltageConstantLinearUnit.VoltageConstantLinearUnitEnum>
    {
        /// <summary>Reference to SI base unit</summary>
        public const uint Enum_voltPerMPerS = (uint)VoltageConstantLinearUnitEnum.voltPerMPerS;
        /// <summary>
        /// Unit definitions.
        /// </summary>
        private static readonly Dictionary<VoltageConstantLinearUnitEnum, UnitDefinition> unitDef = new Dictionary<VoltageConstantLinearUnitEnum, UnitDefinition>()
        {
            {VoltageConstantLinearUnitEnum.voltPerMPerS, new UnitDefinition("Vs/m", 1.0000000000000000, UnitSystem.ALL, 0.0000000000000000, true) }
        };

        /// <summary>
        /// The exponents are the same as for ForceConstantUnit, because V·s/m reduces to
        /// kg·m·s⁻²·A⁻¹. This quantity differs only in name.
        /// </summary>
        internal static readonly UnitSIDefinition unitSIDef = new UnitSIDefinition(1, 1, -2, -1, 0, 0, 0, 0);

        /// <summary>
        /// There is only one member, so unitDef.Count is 1. UnitEnumByUint therefore accepts only
        /// 0.
        /// </summary>
        public enum VoltageConstantLinearUnitEnum : uint
        {
            voltPerMPerS
        };

        #region c-tor

        /// <summary>
        /// New instance with value 1 and default sub class unit tvoltPerMPerS.
        /// </summary>
        public VoltageConstantLinearUnit() : base(VoltageConstantLinearUnitEnum.voltPerMPerS)
        {
        }

        /// <summary>
        /// New instance with value 1 and given unit in sub class.
        /// </summary>
        public VoltageConstantLinearUnit(VoltageConstantLinearUnitEnum x) : base(x)
        {
        }

        /// <summary>
        /// Copy instance.
        /// </summary>
        public VoltageConstantLinearUnit(VoltageConstantLinearUnit x) : base(x)
        {
        }

        #endregion

        #region clone

        /// <summary>
        /// Create a deep copy of this object.
        /// </summary>
        public override Unit Clone()
        {
            // The copy keeps the value and the unit of the source instance.
            return new VoltageConstantLinearUnit(this);
        }

        /// <summary>
        /// Create a new copy of this object with the same sub class unit but the value 1.
        /// </summary>
        public override Unit CloneBaseUnit()
        {
            // The result is always voltPerMPerS with value 1.
            return new VoltageConstantLinearUnit();
        }
        #endregion

        #region unit independent (virtual) functions of subclasses

        /// <summary>
        /// Get/set sub class unit by uint.
        /// </summary>
        public override uint UnitEnumByUint
        {
            get { return (uint)this.UnitEnum; }
            // Any number other than 0 is ignored without an error, because this table holds a
            // single unit.
            set { if ((value >= 0) && (value < unitDef.Count)) { this.UnitEnum = (VoltageConstantLinearUnitEnum)value; } }
        }

        #endregion

        #region others
        /// <summary>Convert value from given unit to requested unit
        /// </summary>
        public static double ConvertFromTo(double value, VoltageConstantLinearUnitEnum from, VoltageConstantLinearUnitEnum to)
        {
            double factor, offset;
            GetFactorAndOffset(from, to, out offset, out factor);
            return CalcConversion(value, factor, offset);
        }
        /// <summary>Convert value from given unit to requested unit
        /// </summary>
        public static Vector ConvertFromTo(Vector value, VoltageConstantLinearUnitEnum from, VoltageConstantLinearUnitEnum to)
        {
            double factor, offset;
            GetFactorAndOffset(from, to, out offset, out factor);
            return CalcConversion(value, factor, offset);
        }
        /// <summary>Calculate factor and offset to convert from 'from' into 'to' unit
        /// </summary>
        public static void GetFactorAndOffset(VoltageConstantLinearUnitEnum from, VoltageConstantLinearUnitEnum to, out double factor, out double offset)
        {
            // With a single unit, from and to are always equal, so the factor is 1 and the offset
            // is 0.
            GetFactorAndOffset(unitDef[from], unitDef[to], out factor, out offset);
        }

        #endregion

        #region private members
        /// <summary>Unit dictionary of requested unit. It's the generic base class.
        /// </summary>
        protected override Dictionary<VoltageConstantLinearUnitEnum, UnitDefinition> UnitDic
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
