using System;
using System.Collections.Generic;
using Privalix.TcDriveCommon.LinAlg;
using Math = System.Math;

#pragma warning disable IDE1006 // Only for the enum members

namespace Privalix.TcDriveCommon.Unit
{
    /// <summary>
    /// Angle variants whose factors are relative to the radian. For example, 90° is 90 × π/180 ≈
    /// 1.5708 rad, and 1 rev is 2π ≈ 6.2832 rad, which is 360°.
    /// </summary>
    [Serializable]
    public class AngleUnit : GenericUnit<AngleUnit.AngleUnitEnum>
    {
        #region Fields

        /// <summary>
        /// Each factor is π divided by that unit's count per half turn: 180 for degrees, 10800 for
        /// arc minutes and 648000 for arc seconds. For example, 1' = π/10800 rad = 1/60°. Only
        /// radians passes false as the last argument.
        /// </summary>
        private static readonly Dictionary<AngleUnitEnum, UnitDefinition> unitDef = new Dictionary<AngleUnitEnum, UnitDefinition>
        {
            { AngleUnitEnum.radians, new UnitDefinition("rad", 1, UnitSystem.ALL, 0,false) },
            { AngleUnitEnum.degree, new UnitDefinition("°", Math.PI / 180, UnitSystem.ALL, 0,true) },
            { AngleUnitEnum.fullrotations, new UnitDefinition("rev", Math.PI*2, UnitSystem.ALL, 0,true) },
            { AngleUnitEnum.arcmin, new UnitDefinition("'", Math.PI / 10800, UnitSystem.ALL, 0,true) },
            { AngleUnitEnum.arcsec, new UnitDefinition("\"", Math.PI / 648000, UnitSystem.ALL, 0,true) }
        };

        /// <summary>
        /// Only the fifth exponent is 1. That slot belongs to angle, a dimension outside the seven
        /// SI base units, so radians keep a distinct dimension here.
        /// </summary>
        internal static readonly UnitSIDefinition unitSIDef = new UnitSIDefinition(0, 0, 0, 0, 1, 0, 0, 0);

        #endregion Fields

        #region Enums

        /// <summary>
        /// Members must stay contiguous from 0, because UnitEnumByUint accepts 0 to 4 against the
        /// five entries in unitDef.
        /// </summary>
        public enum AngleUnitEnum : uint
        {
            radians = 0,
            degree,
            fullrotations,
            arcmin,
            arcsec
        }

        #endregion Enums

        public const uint Enum_radians = (uint)AngleUnitEnum.radians;
        public const uint Enum_degree = (uint)AngleUnitEnum.degree;
        public const uint Enum_fullrotations = (uint)AngleUnitEnum.fullrotations;
        public const uint Enum_arcmin = (uint)AngleUnitEnum.arcmin;
        public const uint Enum_arcsec = (uint)AngleUnitEnum.arcsec;

        /// <summary>
        /// Initializes a new instance of the <see cref="AngleUnit"/> class.
        /// </summary>
        public AngleUnit() : base(AngleUnitEnum.radians)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AngleUnit"/> class.
        /// </summary>
        /// <param name="x"></param>
        public AngleUnit(AngleUnitEnum x) : base(x)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AngleUnit"/> class.
        /// </summary>
        /// <param name="x"></param>
        public AngleUnit(AngleUnit x) : base(x)
        {
        }

        /// <summary>
        /// Make a deep copy of the AngleUnit
        /// </summary>
        /// <returns></returns>
        public override Unit Clone()
        {
            return new AngleUnit(this);
        }

        /// <summary>
        /// Create a unit by its base unit
        /// </summary>
        /// <returns></returns>
        public override Unit CloneBaseUnit()
        {
            return new AngleUnit();
        }

        /// <summary>
        /// A number of 5 or more is silently ignored, and the current unit is kept.
        /// </summary>
        public override uint UnitEnumByUint
        {
            get => (uint)UnitEnum;
            set
            {
                if (value < unitDef.Count && value >= 0)
                {
                    UnitEnum = (AngleUnitEnum)value;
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
        public static double ConvertFromTo(double value, AngleUnitEnum from, AngleUnitEnum to)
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
        public static Vector ConvertFromTo(Vector value, AngleUnitEnum from, AngleUnitEnum to)
        {
            GetFactorAndOffset(from, to, out var offset, out var factor);
            return CalcConversion(value, factor, offset);
        }

        /// <summary>
        /// An enum value that is not present in unitDef throws KeyNotFoundException.
        /// </summary>
        public static void GetFactorAndOffset(AngleUnitEnum from, AngleUnitEnum to, out double factor,
            out double offset)
        {
            GetFactorAndOffset(unitDef[from], unitDef[to], out factor, out offset);
        }

        protected override Dictionary<AngleUnitEnum, UnitDefinition> UnitDic => unitDef;
        public override UnitSIDefinition SIDefinition => unitSIDef;
    }
}
