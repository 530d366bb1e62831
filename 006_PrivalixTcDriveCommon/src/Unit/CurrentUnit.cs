using System;
using System.Collections.Generic;
using Privalix.TcDriveCommon.LinAlg;

#pragma warning disable IDE1006 // Only for the enum members

namespace Privalix.TcDriveCommon.Unit
{
    /// <summary>
    /// Current variants whose factors are relative to the ampere. For example, 250 mA is 250 × 1e-3
    /// = 0.25 A, and 0.25 A is 0.00025 kA.
    /// </summary>
    [Serializable]
    public class CurrentUnit : GenericUnit<CurrentUnit.CurrentUnitEnum>
    {
        #region Fields

        /// <summary>
        /// Every CurrentUnitEnum member needs an entry here, because the conversion indexes this
        /// dictionary directly.
        /// </summary>
        private static readonly Dictionary<CurrentUnitEnum, UnitDefinition> unitDef = new Dictionary<CurrentUnitEnum, UnitDefinition>
        {
            { CurrentUnitEnum.ampere, new UnitDefinition("A", 1, UnitSystem.ALL, 0, true) },
            { CurrentUnitEnum.milliampere, new UnitDefinition("mA", 1e-3, UnitSystem.ALL, 0, true) },
            { CurrentUnitEnum.kiloampere, new UnitDefinition("kA", 1e3, UnitSystem.ALL, 0, true) }
        };

        /// <summary>
        /// Only the fourth exponent is 1, the same slot that carries -1 in VoltageUnit's
        /// definition, which marks the ampere.
        /// </summary>
        internal static readonly UnitSIDefinition unitSIDef = new UnitSIDefinition(0, 0, 0, 1, 0, 0, 0, 0);

        #endregion Fields

        #region Enums

        /// <summary>
        /// Members must stay contiguous from 0, because the UnitEnumByUint check compares against
        /// unitDef.Count, which is 3.
        /// </summary>
        public enum CurrentUnitEnum : uint
        {
            ampere = 0,
            milliampere,
            kiloampere
        }

        #endregion Enums

        public const uint Enum_ampere = (uint)CurrentUnitEnum.ampere;

        public const uint Enum_milliampere = (uint)CurrentUnitEnum.milliampere;

        public const uint Enum_kiloampere = (uint)CurrentUnitEnum.kiloampere;

        /// <summary>
        /// Initializes a new instance of the <see cref="CurrentUnit"/> class.
        /// </summary>
        public CurrentUnit() : base(CurrentUnitEnum.ampere)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CurrentUnit"/> class.
        /// </summary>
        /// <param name="x"></param>
        public CurrentUnit(CurrentUnitEnum x) : base(x)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CurrentUnit"/> class.
        /// </summary>
        /// <param name="x"></param>
        public CurrentUnit(CurrentUnit x) : base(x)
        {
        }

        /// <summary>
        /// Make a deep copy of the CurrentUnit
        /// </summary>
        /// <returns></returns>
        public override Unit Clone()
        {
            return new CurrentUnit(this);
        }

        /// <summary>
        /// Create a unit by its base unit
        /// </summary>
        /// <returns></returns>
        public override Unit CloneBaseUnit()
        {
            return new CurrentUnit();
        }

        /// <summary>
        /// A number of 3 or more leaves the unit unchanged and raises no error.
        /// </summary>
        public override uint UnitEnumByUint
        {
            get => (uint)UnitEnum;
            set
            {
                if (value < unitDef.Count && value >= 0)
                {
                    UnitEnum = (CurrentUnitEnum)value;
                }
            }
        }
        /// <summary>
        /// Calculate the new (equivalent) value from one Unit to another
        /// </summary>
        /// <param name="value"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        public static double ConvertFromTo(double value, CurrentUnitEnum from, CurrentUnitEnum to)
        {
            GetFactorAndOffset(from, to, out var offset, out var factor);
            return CalcConversion(value, factor, offset);
        }

        /// <summary>
        /// Calculate the new (equivalent) value from one Unit to another
        /// </summary>
        /// <param name="value"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        public static Vector ConvertFromTo(Vector value, CurrentUnitEnum from, CurrentUnitEnum to)
        {
            GetFactorAndOffset(from, to, out var offset, out var factor);
            return CalcConversion(value, factor, offset);
        }

        /// <summary>
        /// An enum value without an entry in unitDef throws KeyNotFoundException.
        /// </summary>
        public static void GetFactorAndOffset(CurrentUnitEnum from, CurrentUnitEnum to, out double factor,
            out double offset)
        {
            GetFactorAndOffset(unitDef[from], unitDef[to], out factor, out offset);
        }

        protected override Dictionary<CurrentUnitEnum, UnitDefinition> UnitDic => unitDef;

        public override UnitSIDefinition SIDefinition => unitSIDef;
    }
}
