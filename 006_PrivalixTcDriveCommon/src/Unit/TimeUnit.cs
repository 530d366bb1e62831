using System;
using System.Collections.Generic;
using Privalix.TcDriveCommon.LinAlg;

#pragma warning disable IDE1006 // Only for the enum members

namespace Privalix.TcDriveCommon.Unit
{
    /// <summary>
    /// Time variants whose factors are relative to the second. For example, 1.5 h is 1.5 × 3600 =
    /// 5400 s, which is 90 min or 5 400 000 ms.
    /// </summary>
    [Serializable]
    public class TimeUnit : GenericUnit<TimeUnit.TimeUnitEnum>
    {
        #region Fields

        /// <summary>
        /// The order of entries here does not matter for lookup, but each TimeUnitEnum member needs
        /// one. ms comes last in the enum, so its numeric value is 3.
        /// </summary>
        private static readonly Dictionary<TimeUnitEnum, UnitDefinition> unitDef = new Dictionary<TimeUnitEnum, UnitDefinition>
        {
            { TimeUnitEnum.sec, new UnitDefinition("s", 1, UnitSystem.ALL, 0, true) },
            { TimeUnitEnum.min, new UnitDefinition("min", 60, UnitSystem.ALL, 0, true) },
            { TimeUnitEnum.hour, new UnitDefinition("h", 3600, UnitSystem.ALL, 0, true) },
            { TimeUnitEnum.ms, new UnitDefinition("ms", 1e-3, UnitSystem.ALL, 0, true) }
        };

        /// <summary>
        /// Only the third exponent is 1, the slot that carries -3 for the second in VoltageUnit's
        /// definition.
        /// </summary>
        internal static readonly UnitSIDefinition unitSIDef = new UnitSIDefinition(0, 0, 1, 0, 0, 0, 0, 0);

        #endregion Fields

        #region Enums

        /// <summary>
        /// New members must be appended at the end and keep the sequence contiguous. Inserting a
        /// member would renumber ms, and stored uint values would then point to a different unit.
        /// </summary>
        public enum TimeUnitEnum : uint
        {
            sec = 0,
            min,
            hour,
            ms
        }

        #endregion Enums

        public const uint Enum_sec = (uint)TimeUnitEnum.sec;
        public const uint Enum_min = (uint)TimeUnitEnum.min;
        public const uint Enum_hour = (uint)TimeUnitEnum.hour;
        public const uint Enum_ms = (uint)TimeUnitEnum.ms;

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeUnit"/> class.
        /// </summary>
        public TimeUnit() : base(TimeUnitEnum.sec)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeUnit"/> class.
        /// </summary>
        /// <param name="x"></param>
        public TimeUnit(TimeUnitEnum x) : base(x)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeUnit"/> class.
        /// </summary>
        /// <param name="x"></param>
        public TimeUnit(TimeUnit x) : base(x)
        {
        }

        /// <summary>
        /// Make a deep copy of the TimeUnit
        /// </summary>
        /// <returns></returns>
        public override Unit Clone()
        {
            return new TimeUnit(this);
        }

        /// <summary>
        /// Create a unit by its base unit
        /// </summary>
        /// <returns></returns>
        public override Unit CloneBaseUnit()
        {
            return new TimeUnit();
        }

        /// <summary>
        /// A number of 4 or more is ignored, and the current unit is kept.
        /// </summary>
        public override uint UnitEnumByUint
        {
            get => (uint)UnitEnum;
            set
            {
                if (value < unitDef.Count && value >= 0)
                {
                    UnitEnum = (TimeUnitEnum)value;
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
        public static double ConvertFromTo(double value, TimeUnitEnum from, TimeUnitEnum to)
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
        public static Vector ConvertFromTo(Vector value, TimeUnitEnum from, TimeUnitEnum to)
        {
            GetFactorAndOffset(from, to, out var offset, out var factor);
            return CalcConversion(value, factor, offset);
        }

        /// <summary>
        /// A member without an entry in unitDef throws KeyNotFoundException.
        /// </summary>
        public static void GetFactorAndOffset(TimeUnitEnum from, TimeUnitEnum to, out double factor, out double offset)
        {
            GetFactorAndOffset(unitDef[from], unitDef[to], out factor, out offset);
        }

        protected override Dictionary<TimeUnitEnum, UnitDefinition> UnitDic => unitDef;
        public override UnitSIDefinition SIDefinition => unitSIDef;
    }
}
