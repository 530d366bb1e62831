using System;
using System.Collections.Generic;
using Privalix.TcDriveCommon.LinAlg;

namespace Privalix.TcDriveCommon.Unit
{
    /// <summary>
    /// Wrapper class to handle electrical inductance units.
    /// <br/>Conversion to and from different units is provided via static functions
    /// </summary>
    /// <remarks>
    /// SI base unit: henry
    /// <br/>UnitSystem: ALL</remarks>
    [Serializable]
    public class InductanceUnit : GenericUnit<InductanceUnit.InductanceUnitEnum>
    {
        /// <summary>Reference to SI base unit</summary>
        public const uint Enum_henry = (uint)InductanceUnitEnum.henry;
        /// <summary>Reference to unit</summary>
        public const uint Enum_milliHenry = (uint)InductanceUnitEnum.milliHenry;
        /// <summary>Reference to unit</summary>
        public const uint Enum_microHenry = (uint)InductanceUnitEnum.microHenry;

        /// <summary>
        /// Unit definitions.
        /// </summary>
        private static readonly Dictionary<InductanceUnitEnum, UnitDefinition> unitDef = new Dictionary<InductanceUnitEnum, UnitDefinition>()
        {
            {InductanceUnitEnum.henry, new UnitDefinition("H", 1.0000000000000000, UnitSystem.ALL, 0.0000000000000000, true) },
            {InductanceUnitEnum.milliHenry, new UnitDefinition("mH", 0.0010000000000000, UnitSystem.ALL, 0.0000000000000000, true) },
            {InductanceUnitEnum.microHenry, new UnitDefinition("µH", 1e-6, UnitSystem.ALL, 0.0000000000000000, true) }
        };

        /// <summary>
        /// Henry is m²·kg·s⁻²·A⁻², written as exponents in the order metre, kilogram, second,
        /// ampere.
        /// </summary>
        internal static readonly UnitSIDefinition unitSIDef = new UnitSIDefinition(2, 1, -2, -2, 0, 0, 0, 0);

        /// <summary>
        /// The enum ordinals must equal their position in unitDef, because UnitEnumByUint relies on
        /// a contiguous 0..Count-1 range.
        /// </summary>
        public enum InductanceUnitEnum : uint
        {
            henry,
            milliHenry,
            /// <summary>
            /// Its factor is 1e-6, so 470 µH converts to 0.00047 H. The symbol uses the micro sign.
            /// </summary>
            microHenry
        };

        #region c-tor

        /// <summary>
        /// New instance with value 1 and default sub class unit thenry.
        /// </summary>
        public InductanceUnit() : base(InductanceUnitEnum.henry)
        {
        }

        /// <summary>
        /// New instance with value 1 and given unit in sub class.
        /// </summary>
        public InductanceUnit(InductanceUnitEnum x) : base(x)
        {
        }

        /// <summary>
        /// Copy instance.
        /// </summary>
        public InductanceUnit(InductanceUnit x) : base(x)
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
            return new InductanceUnit(this);
        }

        /// <summary>
        /// Create a new copy of this object with the same sub class unit but the value 1.
        /// </summary>
        public override Unit CloneBaseUnit()
        {
            // This always yields henry with value 1.
            return new InductanceUnit();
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
            set { if ((value >= 0) && (value < unitDef.Count)) { this.UnitEnum = (InductanceUnitEnum)value; } }
        }

        #endregion

        #region others
        /// <summary>Convert value from given unit to requested unit
        /// </summary>
        public static double ConvertFromTo(double value, InductanceUnitEnum from, InductanceUnitEnum to)
        {
            double factor, offset;
            GetFactorAndOffset(from, to, out offset, out factor);
            return CalcConversion(value, factor, offset);
        }
        /// <summary>Convert value from given unit to requested unit
        /// </summary>
        public static Vector ConvertFromTo(Vector value, InductanceUnitEnum from, InductanceUnitEnum to)
        {
            double factor, offset;
            GetFactorAndOffset(from, to, out offset, out factor);
            return CalcConversion(value, factor, offset);
        }
        /// <summary>Calculate factor and offset to convert from 'from' into 'to' unit
        /// </summary>
        public static void GetFactorAndOffset(InductanceUnitEnum from, InductanceUnitEnum to, out double factor, out double offset)
        {
            // An undefined enum value makes the dictionary lookup throw KeyNotFoundException.
            GetFactorAndOffset(unitDef[from], unitDef[to], out factor, out offset);
        }

        #endregion

        #region private members
        /// <summary>Unit dictionary of requested unit. It's the generic base class.
        /// </summary>
        protected override Dictionary<InductanceUnitEnum, UnitDefinition> UnitDic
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
