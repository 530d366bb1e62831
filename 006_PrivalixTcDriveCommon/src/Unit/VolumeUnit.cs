/*
 * Describes volume units against the cubic meter as base. A shared static table holds a symbol,
 * factor and unit system per member. The overrides expose that table and the length-cubed SI
 * exponents to GenericUnit, and the static methods convert between members without an instance.
 */
using System;
using System.Collections.Generic;

namespace Privalix.TcDriveCommon.Unit
{
    [Serializable]
    public class VolumeUnit : GenericUnit<VolumeUnit.VolumeUnitEnum>
    {
        /// <summary>
        /// liter and cubicDecimeter are separate members with the same factor, 0.001, so both
        /// convert identically but keep their own symbol and number.
        /// </summary>
        public enum VolumeUnitEnum : uint
        {
            cubicMeter = Enum_cubicMeter,
            liter = Enum_liter,
            cubicDecimeter = Enum_cubicDecimeter,
            cubicCentimeter = Enum_cubicCentimeter,
            cubicMillimeter = Enum_cubicMillimeter,
            cubicKilometer = Enum_cubicKilometer,
            cubicInch = Enum_cubicInch,
            cubicFoot = Enum_cubicFoot,
            usGallon = Enum_usGallon
        }


        public const UInt32 Enum_cubicMeter = 0;
        public const UInt32 Enum_liter = 1;
        public const UInt32 Enum_cubicDecimeter = 2;
        public const UInt32 Enum_cubicCentimeter = 3;
        public const UInt32 Enum_cubicMillimeter = 4;
        public const UInt32 Enum_cubicKilometer = 5;
        public const UInt32 Enum_cubicInch = 6;
        public const UInt32 Enum_cubicFoot = 7;
        public const UInt32 Enum_usGallon = 8;

        /// <summary>
        /// For cubic units the factor is the cube of the edge length in meters: 1 in³ = 0.0254³ ≈
        /// 1.6387e-5 m³, and 1 ft³ = 0.3048³ ≈ 0.028317 m³. The US liquid gallon gives its volume
        /// directly as 0.0037854117840 m³, about 3.785 l. Some rows add a 0 and false, while the
        /// rest leave them out.
        /// </summary>
        private static readonly Dictionary<VolumeUnit.VolumeUnitEnum, UnitDefinition> unitDef =
            new Dictionary<VolumeUnit.VolumeUnitEnum, UnitDefinition>
            {
                {VolumeUnitEnum.cubicMeter      ,new UnitDefinition( "m³",1.0, UnitSystem.SI_UNIT)},
                {VolumeUnitEnum.liter           ,new UnitDefinition( "l", 0.001, UnitSystem.SI_UNIT)},
                {VolumeUnitEnum.cubicDecimeter  ,new UnitDefinition( "dm³",0.001, UnitSystem.SI_UNIT, 0, false)},
                {VolumeUnitEnum.cubicCentimeter ,new UnitDefinition( "cm³",0.000001, UnitSystem.SI_UNIT, 0, false)},
                {VolumeUnitEnum.cubicMillimeter ,new UnitDefinition( "mm³",1e-9, UnitSystem.SI_UNIT)},
                {VolumeUnitEnum.cubicKilometer  ,new UnitDefinition( "km³",1e+9, UnitSystem.SI_UNIT)},
                
                {VolumeUnitEnum.cubicInch       ,new UnitDefinition( "in³",0.0254 * 0.0254 * 0.0254, UnitSystem.US_UNIT)},
                {VolumeUnitEnum.cubicFoot       ,new UnitDefinition( "ft³",0.3048 * 0.3048 * 0.3048, UnitSystem.US_UNIT)},
                {VolumeUnitEnum.usGallon        ,new UnitDefinition( "US.liq.gal",0.0037854117840 , UnitSystem.US_UNIT)}


            };
        protected override Dictionary<VolumeUnit.VolumeUnitEnum, UnitDefinition> UnitDic
        {
            get
            {
                return unitDef;
            }
        }
        /// <summary>
        /// Only the first slot is set, to 3, for length cubed.
        /// </summary>
        internal static readonly UnitSIDefinition unitSIDef =
            new UnitSIDefinition(3, 0, 0, 0, 0, 0, 0, 0);
        public override UnitSIDefinition SIDefinition
        {
            get
            {
                return unitSIDef;
            }
        }

        /// <summary>
        /// Defaults to cubicMeter, the factor-1.0 entry.
        /// </summary>
        public VolumeUnit() : base(VolumeUnitEnum.cubicMeter)
        { }

        public VolumeUnit(VolumeUnitEnum x) : base(x)
        { }

        public VolumeUnit(VolumeUnit x) : base(x)
        { }
        public override Unit Clone()
        {
            return new VolumeUnit(this);
        }
        /// <summary>
        /// Returns cubicMeter regardless of the current member.
        /// </summary>
        public override Unit CloneBaseUnit()
        {
            return new VolumeUnit();
        }
        public override UInt32 UnitEnumByUint
        {
            get
            {
                return (UInt32)(this.UnitEnum);
            }
            set
            {
                // Accepts 0 to 8; 9 or more is ignored without error.
                if (value >= 0 & value < unitDef.Count)
                {
                    UnitEnum = (VolumeUnit.VolumeUnitEnum)value;
                }
            }
        }
        /// <summary>
        /// Scalar conversion from the static table; no entry in this table carries an offset.
        /// </summary>
        public static double ConvertFromTo(double value,
            VolumeUnit.VolumeUnitEnum from,
            VolumeUnit.VolumeUnitEnum to)
        {
            double factor, offset;
            GetFactorAndOffset(from, to, out offset, out factor);
            return CalcConversion(value, factor, offset);
        }
        public static Privalix.TcDriveCommon.LinAlg.Vector ConvertFromTo(Privalix.TcDriveCommon.LinAlg.Vector value,
            VolumeUnit.VolumeUnitEnum from,
            VolumeUnit.VolumeUnitEnum to)
        {
            double factor, offset;
            GetFactorAndOffset(from, to, out offset, out factor);
            return CalcConversion(value, factor, offset);
        }
        /// <summary>
        /// A number cast to VolumeUnitEnum outside 0 to 8 makes the dictionary lookup throw
        /// KeyNotFoundException.
        /// </summary>
        public static void GetFactorAndOffset(VolumeUnit.VolumeUnitEnum from,
            VolumeUnit.VolumeUnitEnum to,
            out double factor, out double offset)
        {
            GetFactorAndOffset(unitDef[from], unitDef[to], out factor, out offset);
        }



    }

}
