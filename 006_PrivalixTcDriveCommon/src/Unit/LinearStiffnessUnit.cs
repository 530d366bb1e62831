/*
 * Describes force-per-length stiffness units with newton per meter as the base. The table gives
 * each of three members a symbol, factor and unit system. The overrides pass that table and the SI
 * exponents to GenericUnit for instance use, while the static methods convert by enum value alone.
 */
using System;
using System.Collections.Generic;

namespace Privalix.TcDriveCommon.Unit
{
    [Serializable]
    public class LinearStiffnessUnit : GenericUnit<LinearStiffnessUnit.LinearStiffnessUnitEnum>
    {
        /// <summary>
        /// The three member values come from the constants below, numbered 0 to 2, which
        /// UnitEnumByUint's range check depends on.
        /// </summary>
        public enum LinearStiffnessUnitEnum : uint
        {
            newtonPerMeter = Enum_newtonPerMeter,
            newtonPerCentimenter = Enum_newtonPerCentimenter,
            poundForcPerInch = Enum_poundForcPerInch,
        }

        public const UInt32 Enum_newtonPerMeter = 0;
        public const UInt32 Enum_newtonPerCentimenter = 1;
        public const UInt32 Enum_poundForcPerInch = 2;
        /// <summary>
        /// Factors are sizes in N/m: 1 N/cm = 100 N/m. With 0.0254 m per inch and 0.22480894 lbf
        /// per newton, 1 lbf/in = 1/0.0254/0.22480894 ≈ 175.13 N/m.
        /// </summary>
        private static readonly Dictionary<LinearStiffnessUnit.LinearStiffnessUnitEnum, UnitDefinition> unitDef =
            new Dictionary<LinearStiffnessUnit.LinearStiffnessUnitEnum, UnitDefinition>
            {
                {LinearStiffnessUnitEnum.newtonPerMeter ,new UnitDefinition( "N/m" , 1.0, UnitSystem.SI_UNIT)},
                {LinearStiffnessUnitEnum.newtonPerCentimenter ,new UnitDefinition( "N/cm" , 100.0, UnitSystem.SI_UNIT)},
                {LinearStiffnessUnitEnum.poundForcPerInch       ,new UnitDefinition( "lbf/in",1.0 / 0.0254 / 0.22480894, UnitSystem.US_UNIT)}
            };
        protected override Dictionary<LinearStiffnessUnit.LinearStiffnessUnitEnum, UnitDefinition> UnitDic
        {
            get
            {
                return unitDef;
            }
        }
        /// <summary>
        /// N/m reduces to kg·s⁻², so length cancels and only the mass slot (1) and time slot (−2)
        /// are set.
        /// </summary>
        internal static readonly UnitSIDefinition unitSIDef =
            new UnitSIDefinition(0, 1, -2, 0, 0, 0, 0, 0);
        public override UnitSIDefinition SIDefinition
        {
            get
            {
                return unitSIDef;
            }
        }

        /// <summary>
        /// Defaults to newtonPerMeter, the factor-1.0 entry.
        /// </summary>
        public LinearStiffnessUnit() : base(LinearStiffnessUnitEnum.newtonPerMeter)
        { }

        public LinearStiffnessUnit(LinearStiffnessUnitEnum x) : base(x)
        { }

        public LinearStiffnessUnit(LinearStiffnessUnit x) : base(x)
        { }
        public override Unit Clone()
        {
            return new LinearStiffnessUnit(this);
        }
        /// <summary>
        /// Always yields newtonPerMeter, regardless of this instance's member.
        /// </summary>
        public override Unit CloneBaseUnit()
        {
            return new LinearStiffnessUnit();
        }
        public override UInt32 UnitEnumByUint
        {
            get
            {
                return (UInt32)(this.UnitEnum);
            }
            set
            {
                // Only 0, 1 and 2 pass; any other number leaves the current member in place
                // without an error.
                if (value >= 0 & value < unitDef.Count)
                {
                    UnitEnum = (LinearStiffnessUnit.LinearStiffnessUnitEnum)value;
                }
            }
        }
        /// <summary>
        /// Static scalar conversion that reads no instance state, only the two table entries.
        /// </summary>
        public static double ConvertFromTo(double value,
            LinearStiffnessUnit.LinearStiffnessUnitEnum from,
            LinearStiffnessUnit.LinearStiffnessUnitEnum to)
        {
            double factor, offset;
            GetFactorAndOffset(from, to, out offset, out factor);
            return CalcConversion(value, factor, offset);
        }
        public static Privalix.TcDriveCommon.LinAlg.Vector ConvertFromTo(Privalix.TcDriveCommon.LinAlg.Vector value,
            LinearStiffnessUnit.LinearStiffnessUnitEnum from,
            LinearStiffnessUnit.LinearStiffnessUnitEnum to)
        {
            double factor, offset;
            GetFactorAndOffset(from, to, out offset, out factor);
            return CalcConversion(value, factor, offset);
        }
        /// <summary>
        /// Throws KeyNotFoundException if either argument is an unlisted number cast to the enum.
        /// </summary>
        public static void GetFactorAndOffset(LinearStiffnessUnit.LinearStiffnessUnitEnum from,
            LinearStiffnessUnit.LinearStiffnessUnitEnum to,
            out double factor, out double offset)
        {
            GetFactorAndOffset(unitDef[from], unitDef[to], out factor, out offset);
        }

    }
}
