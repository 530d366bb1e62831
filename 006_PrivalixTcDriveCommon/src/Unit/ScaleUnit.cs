using System;
using System.Collections.Generic;
using Privalix.TcDriveCommon.LinAlg;

#pragma warning disable IDE1006 // Only for the enum members

namespace Privalix.TcDriveCommon.Unit
{
    /// <summary>
    /// A dimensionless ratio with three variants: one, percent and permille. Each factor scales to
    /// the plain ratio. For example, 50 % is 50 × 0.01 = 0.5.
    /// </summary>
    [Serializable]
    public class ScaleUnit : GenericUnit<ScaleUnit.ScaleUnitEnum>
    {
        #region Fields

        /// <summary>
        /// Each factor is relative to "one". Percent to permille is 0.01 / 0.001, so 5 % becomes 50
        /// ‰. Every ScaleUnitEnum member needs an entry here.
        /// </summary>
        private static readonly Dictionary<ScaleUnitEnum, UnitDefinition> unitDef = new Dictionary<ScaleUnitEnum, UnitDefinition>
        {
            { ScaleUnitEnum.one, new UnitDefinition("1", 1, UnitSystem.ALL, 0, true) },
            { ScaleUnitEnum.percent, new UnitDefinition("%", 0.01, UnitSystem.ALL, 0, true) },
            { ScaleUnitEnum.permille, new UnitDefinition("‰", 0.001, UnitSystem.ALL, 0, true) }
        };

        /// <summary>
        /// Zero exponents, the same as ScalarUnit: a scale carries no SI dimension.
        /// </summary>
        internal static readonly UnitSIDefinition unitSIDef = new UnitSIDefinition(0, 0, 0, 0, 0, 0, 0, 0);

        #endregion Fields

        #region Enums

        /// <summary>
        /// Members must stay contiguous from 0, because UnitEnumByUint checks the range against
        /// unitDef.Count. With three entries, the valid numbers are 0 to 2.
        /// </summary>
        public enum ScaleUnitEnum : uint
        {
            one = 0,
            percent,
            permille
        }

        #endregion Enums

        public const uint Enum_one = (uint)ScaleUnitEnum.one;
        public const uint Enum_percent = (uint)ScaleUnitEnum.percent;
        public const uint Enum_permille = (uint)ScaleUnitEnum.permille;

        /// <summary>
        /// Initializes a new instance of the <see cref="ScaleUnit"/> class.
        /// </summary>
        public ScaleUnit() : base(ScaleUnitEnum.one)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScaleUnit"/> class.
        /// </summary>
        /// <param name="x"></param>
        public ScaleUnit(ScaleUnitEnum x) : base(x)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScaleUnit"/> class.
        /// </summary>
        /// <param name="x"></param>
        public ScaleUnit(ScaleUnit x) : base(x)
        {
        }

        /// <summary>
        /// Make a deep copy of the ScaleUnit
        /// </summary>
        /// <returns></returns>
        public override Unit Clone()
        {
            return new ScaleUnit(this);
        }

        /// <summary>
        /// Create a unit by its base unit
        /// </summary>
        /// <returns></returns>
        public override Unit CloneBaseUnit()
        {
            return new ScaleUnit();
        }

        /// <summary>
        /// A number of 3 or more is ignored, and the current unit stays unchanged.
        /// </summary>
        public override uint UnitEnumByUint
        {
            get => (uint)UnitEnum;
            set
            {
                if (value < unitDef.Count && value >= 0)
                {
                    UnitEnum = (ScaleUnitEnum)value;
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
        public static double ConvertFromTo(double value, ScaleUnitEnum from, ScaleUnitEnum to)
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
        public static Vector ConvertFromTo(Vector value, ScaleUnitEnum from, ScaleUnitEnum to)
        {
            GetFactorAndOffset(from, to, out var offset, out var factor);
            return CalcConversion(value, factor, offset);
        }

        /// <summary>
        /// A member not present in unitDef throws KeyNotFoundException.
        /// </summary>
        public static void GetFactorAndOffset(ScaleUnitEnum from, ScaleUnitEnum to, out double factor,
            out double offset)
        {
            GetFactorAndOffset(unitDef[from], unitDef[to], out factor, out offset);
        }

        protected override Dictionary<ScaleUnitEnum, UnitDefinition> UnitDic => unitDef;
        public override UnitSIDefinition SIDefinition => unitSIDef;
    }
}
