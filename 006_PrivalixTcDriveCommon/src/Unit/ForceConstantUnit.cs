using System;
using System.Collections.Generic;
using Privalix.TcDriveCommon.LinAlg;

namespace Privalix.TcDriveCommon.Unit
{
    /// <summary>
    /// Wrapper class to handle force constant units.
    /// <br/>Conversion to and from different units is provided via static functions
    /// </summary>
    /// <remarks>
    /// SI base unit: newtonPerAmpere
    /// <br/>UnitSystem: SI_UNIT</remarks>
    [Serializable]
    public class ForceConstantUnit : GenericUnit<ForceConstantUnit.ForceConstantUnitEnum>
    {
        /// <summary>Reference to SI base unit</summary>
        public const uint Enum_newtonPerAmpere = (uint)ForceConstantUnitEnum.newtonPerAmpere;
        /// <summary>Reference to unit</summary>
        public const uint Enum_poundForcePerAmpere = (uint)ForceConstantUnitEnum.poundForcePerAmpere;

        /// <summary>
        /// Unit definitions.
        /// </summary>
        private static readonly Dictionary<ForceConstantUnitEnum, UnitDefinition> unitDef = new Dictionary<ForceConstantUnitEnum, UnitDefinition>()
        {
            {ForceConstantUnitEnum.newtonPerAmpere, new UnitDefinition("N/A", 1.0000000000000000, UnitSystem.SI_UNIT, 0.0000000000000000, true) },
            {ForceConstantUnitEnum.poundForcePerAmpere, new UnitDefinition("lbf", 4.44822161526050000000, UnitSystem.US_UNIT, 0.0000000000000000, true) }
        };

        /// <summary>
        /// The exponents read as metre, kilogram, second and ampere in that order, which matches
        /// every table in this library: N/A is kg·m·s⁻²·A⁻¹, giving (1, 1, -2, -1). The remaining
        /// positions stay zero here.
        /// </summary>
        internal static readonly UnitSIDefinition unitSIDef = new UnitSIDefinition(1, 1, -2, -1, 0, 0, 0, 0);

        /// <summary>
        /// The enum values must stay 0..n-1 in the same order as unitDef. UnitEnumByUint casts a
        /// uint straight to this enum and bounds it by unitDef.Count, and the Enum_ constants
        /// expose these numbers.
        /// </summary>
        public enum ForceConstantUnitEnum : uint
        {
            newtonPerAmpere,
            /// <summary>
            /// One lbf/A is 4.4482216152605 N/A, so 2 lbf/A converts to about 8.896 N/A.
            /// </summary>
            poundForcePerAmpere
        };

        #region c-tor

        /// <summary>
        /// New instance with value 1 and default sub class unit tNewtonPerAmpere.
        /// </summary>
        public ForceConstantUnit() : base(ForceConstantUnitEnum.newtonPerAmpere)
        {
        }

        /// <summary>
        /// New instance with value 1 and given unit in sub class.
        /// </summary>
        public ForceConstantUnit(ForceConstantUnitEnum x) : base(x)
        {
        }

        /// <summary>
        /// Copy instance.
        /// </summary>
        public ForceConstantUnit(ForceConstantUnit x) : base(x)
        {
        }

        #endregion

        #region clone

        /// <summary>
        /// Create a deep copy of this object.
        /// </summary>
        public override Unit Clone()
        {
            // The copy constructor carries over both the value and the sub class unit.
            return new ForceConstantUnit(this);
        }

        /// <summary>
        /// Create a new copy of this object with the same sub class unit but the value 1.
        /// </summary>
        public override Unit CloneBaseUnit()
        {
            // This uses the parameterless constructor, so the result is always newtonPerAmpere
            // with value 1, whatever unit this instance has.
            return new ForceConstantUnit();
        }
        #endregion

        #region unit independent (virtual) functions of subclasses

        /// <summary>
        /// Get/set sub class unit by uint.
        /// </summary>
        public override uint UnitEnumByUint
        {
            get { return (uint)this.UnitEnum; }
            // Numbers at or above the number of defined units are ignored without an error, and
            // the unit stays unchanged.
            set { if ((value >= 0) && (value < unitDef.Count)) { this.UnitEnum = (ForceConstantUnitEnum)value; } }
        }

        #endregion

        #region others
        /// <summary>Convert value from given unit to requested unit
        /// </summary>
        public static double ConvertFromTo(double value, ForceConstantUnitEnum from, ForceConstantUnitEnum to)
        {
            double factor, offset;
            GetFactorAndOffset(from, to, out offset, out factor);
            return CalcConversion(value, factor, offset);
        }
        /// <summary>Convert value from given unit to requested unit
        /// </summary>
        public static Vector ConvertFromTo(Vector value, ForceConstantUnitEnum from, ForceConstantUnitEnum to)
        {
            double factor, offset;
            GetFactorAndOffset(from, to, out offset, out factor);
            return CalcConversion(value, factor, offset);
        }
        /// <summary>Calculate factor and offset to convert from 'from' into 'to' unit
        /// </summary>
        public static void GetFactorAndOffset(ForceConstantUnitEnum from, ForceConstantUnitEnum to, out double factor, out double offset)
        {
            // An enum value that is not in unitDef throws KeyNotFoundException from the dictionary
            // lookup.
            GetFactorAndOffset(unitDef[from], unitDef[to], out factor, out offset);
        }

        #endregion

        #region private members
        /// <summary>Unit dictionary of requested unit. It's the generic base class.
        /// </summary>
        protected override Dictionary<ForceConstantUnitEnum, UnitDefinition> UnitDic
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
