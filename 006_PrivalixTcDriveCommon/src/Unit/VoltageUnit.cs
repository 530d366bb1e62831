using System;
using System.Collections.Generic;
using Privalix.TcDriveCommon.LinAlg;

#pragma warning disable IDE1006 // Only for the enum members

namespace Privalix.TcDriveCommon.Unit
{
    /// <summary>
    /// Voltage variants whose factors are relative to the volt. For example, 2.5 kV is 2.5 × 1e3 =
    /// 2500 V, and 2500 V is 2 500 000 mV.
    /// </summary>
    [Serializable]
    public class VoltageUnit : GenericUnit<VoltageUnit.VoltageUnitEnum>
    {
        #region Fields

        /// <summary>
        /// Every VoltageUnitEnum member needs an entry here. The volt has factor 1 and is the base
        /// unit that the parameterless constructor and CloneBaseUnit return.
        /// </summary>
        private static readonly Dictionary<VoltageUnitEnum, UnitDefinition> unitDef = new Dictionary<VoltageUnitEnum, UnitDefinition>
        {
            { VoltageUnitEnum.volt, new UnitDefinition("V", 1, UnitSystem.ALL, 0, true) },
            { VoltageUnitEnum.millivolt, new UnitDefinition("mV", 1e-3, UnitSystem.ALL, 0, true) },
            { VoltageUnitEnum.kilovolt, new UnitDefinition("kV", 1e3, UnitSystem.ALL, 0, true) }
        };

        /// <summary>
        /// These exponents match the SI form of the volt, kg·m²·s⁻³·A⁻¹: 2 for the metre, 1 for the
        /// kilogram, -3 for the second and -1 for the ampere. The other slots are zero.
        /// </summary>
        internal static readonly UnitSIDefinition unitSIDef = new UnitSIDefinition(2, 1, -3, -1, 0, 0, 0, 0);

        #endregion Fields

        #region Enums
        /// <summary>
        /// Members must stay contiguous from 0, because UnitEnumByUint tests against unitDef.Count,
        /// which is 3.
        /// </summary>
        public enum VoltageUnitEnum : uint
        {
            volt = 0,
            millivolt,
            kilovolt
        }
        #endregion Enums


        public const uint Enum_volt = (uint)VoltageUnitEnum.volt;
        public const uint Enum_millivolt = (uint)VoltageUnitEnum.millivolt;
        public const uint Enum_kilovolt = (uint)VoltageUnitEnum.kilovolt;

        /// <summary>
        /// Initializes a new instance of the <see cref="VoltageUnit"/> class.
        /// </summary>
        public VoltageUnit() : base(VoltageUnitEnum.volt)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VoltageUnit"/> class.
        /// </summary>
        /// <param name="x"></param>
        public VoltageUnit(VoltageUnitEnum x) : base(x)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VoltageUnit"/> class.
        /// </summary>
        /// <param name="x"></param>
        public VoltageUnit(VoltageUnit x) : base(x)
        {
        }

        /// <summary>
        /// Make a deep copy of the VoltageUnit
        /// </summary>
        /// <returns></returns>
        public override Unit Clone()
        {
            return new VoltageUnit(this);
        }

        /// <summary>
        /// Create a unit by its base unit
        /// </summary>
        /// <returns></returns>
        public override Unit CloneBaseUnit()
        {
            return new VoltageUnit();
        }

        /// <summary>
        /// A number of 3 or more is silently ignored, and the current unit is kept.
        /// </summary>
        public override uint UnitEnumByUint
        {
            get => (uint)UnitEnum;
            set
            {
                if (value < unitDef.Count && value >= 0)
                {
                    UnitEnum = (VoltageUnitEnum)value;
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
        public static double ConvertFromTo(double value, VoltageUnitEnum from, VoltageUnitEnum to)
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
        public static Vector ConvertFromTo(Vector value, VoltageUnitEnum from, VoltageUnitEnum to)
        {
            GetFactorAndOffset(from, to, out var offset, out var factor);
            return CalcConversion(value, factor, offset);
        }

        /// <summary>
        /// Looking up an enum value that has no entry in unitDef throws.
        /// </summary>
        public static void GetFactorAndOffset(VoltageUnitEnum from, VoltageUnitEnum to, out double factor,
            out double offset)
        {
            GetFactorAndOffset(unitDef[from], unitDef[to], out factor, out offset);
        }

        protected override Dictionary<VoltageUnitEnum, UnitDefinition> UnitDic => unitDef;
        public override UnitSIDefinition SIDefinition => unitSIDef;
    }
}
