using System;
using System.Collections.Generic;
using Privalix.TcDriveCommon.LinAlg;

#pragma warning disable IDE1006 // Only for the enum members

namespace Privalix.TcDriveCommon.Unit
{
    /// <summary>
    /// Unit with a single variant, "one", an empty symbol and a factor of 1; its SI dimension has
    /// every exponent zero.
    /// </summary>
    [Serializable]
    public class ScalarUnit : GenericUnit<ScalarUnit.ScalarUnitEnum>
    {
         #region Fields

        /// <summary>
        /// Every ScalarUnitEnum member needs an entry here, because GetFactorAndOffset indexes this
        /// dictionary directly and a missing key throws KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<ScalarUnitEnum, UnitDefinition> unitDef = new Dictionary<ScalarUnitEnum, UnitDefinition>
        {
            { ScalarUnitEnum.one, new UnitDefinition("", 1, UnitSystem.ALL, 0, true) }
        };

        /// <summary>
        /// All eight exponents are zero, so this unit carries no SI dimension.
        /// </summary>
        internal static readonly UnitSIDefinition unitSIDef = new UnitSIDefinition(0, 0, 0, 0, 0, 0, 0, 0);

        #endregion Fields

        #region Enums

        public enum ScalarUnitEnum : uint
        {
            /// <summary>
            /// The value must stay 0, because UnitEnumByUint accepts only numbers below
            /// unitDef.Count.
            /// </summary>
            one = 0,
        }

        #endregion Enums

        /// <summary>
        /// A compile-time numeric form of the enum member, for code that stores or exchanges the
        /// unit as a uint.
        /// </summary>
        public const uint Enum_one = (uint)ScalarUnitEnum.one;

        /// <summary>
        /// Initializes a new instance of the <see cref="ScalarUnit"/> class.
        /// </summary>
        public ScalarUnit() : base(ScalarUnitEnum.one)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScalarUnit"/> class.
        /// </summary>
        /// <param name="x"></param>
        public ScalarUnit(ScalarUnitEnum x) : base(x)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScalarUnit"/> class.
        /// </summary>
        /// <param name="x"></param>
        public ScalarUnit(ScalarUnit x) : base(x)
        {
        }

        /// <summary>
        /// Make a deep copy of the ScalarUnit
        /// </summary>
        /// <returns></returns>
        public override Unit Clone()
        {
            return new ScalarUnit(this);
        }

        /// <summary>
        /// Create a unit by its base unit
        /// </summary>
        /// <returns></returns>
        public override Unit CloneBaseUnit()
        {
            return new ScalarUnit();
        }

        /// <summary>
        /// The numeric view of UnitEnum. A number that is not below unitDef.Count is dropped
        /// silently and the current unit is kept, with no exception.
        /// </summary>
        public override uint UnitEnumByUint
        {
            get => (uint)UnitEnum;
            set
            {
                // This range test only holds while the enum values run 0, 1, 2 and so on with no
                // gaps, and each of them has an entry in unitDef.
                if (value < unitDef.Count && value >= 0)
                {
                    UnitEnum = (ScalarUnitEnum)value;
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
        public static double ConvertFromTo(double value, ScalarUnitEnum from, ScalarUnitEnum to)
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
        public static Vector ConvertFromTo(Vector value, ScalarUnitEnum from, ScalarUnitEnum to)
        {
            GetFactorAndOffset(from, to, out var offset, out var factor);
            return CalcConversion(value, factor, offset);
        }

        /// <summary>
        /// Both enums are looked up in unitDef, so a value cast from outside the defined members
        /// throws here.
        /// </summary>
        public static void GetFactorAndOffset(ScalarUnitEnum from, ScalarUnitEnum to, out double factor,
            out double offset)
        {
            GetFactorAndOffset(unitDef[from], unitDef[to], out factor, out offset);
        }

        protected override Dictionary<ScalarUnitEnum, UnitDefinition> UnitDic => unitDef;
        public override UnitSIDefinition SIDefinition => unitSIDef;
    }
}
