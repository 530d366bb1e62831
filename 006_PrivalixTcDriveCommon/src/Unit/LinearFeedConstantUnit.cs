/*
 * Defines the units of a linear-per-angle feed constant (length per radian, degree or revolution)
 * as a GenericUnit specialisation. A static table gives each of the fifteen members a symbol, a
 * factor and flags, and one SI exponent set covers them all. The static conversions look up both
 * members, get a factor and an offset from GenericUnit, and apply them to a scalar or a
 * LinAlg.Vector. Each instance holds one selected member, which can be set by enum or by number.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privalix.TcDriveCommon.Unit
{
    [SerializableAttribute]
    public class LinearFeedConstantUnit : GenericUnit<LinearFeedConstantUnit.LinearFeedConstantUnitEnum>
    {
        /// <summary>
        /// Members come in blocks: per radian 0 to 3, per degree 4 to 7, per revolution 8 to 11,
        /// and inch-based 12 to 14. The values run from 0 with no gaps, which the range check in
        /// UnitEnumByUint needs.
        /// </summary>
        public const uint Enum_meterPerRad = 0;
        public const uint Enum_decimeterPerRad = 1;
        public const uint Enum_centimeterPerRad = 2;
        public const uint Enum_millimeterPerRad = 3;
        public const uint Enum_meterPerDegree = 4;
        public const uint Enum_decimeterPerDegree = 5;
        public const uint Enum_centimeterPerDegree = 6;
        public const uint Enum_millimeterPerDegree = 7;
        public const uint Enum_meterPerRev = 8;
        public const uint Enum_decimeterPerRev = 9;
        public const uint Enum_centimeterPerRev = 10 ;
        public const uint Enum_millimeterPerRev = 11;
        public const uint Enum_inchPerRad = 12;
        public const uint Enum_inchPerDegree = 13;
        public const uint Enum_inchPerRev = 14;
      
        /// <summary>
        /// The default is meterPerRad, the member whose factor is 1.0.
        /// </summary>
        public LinearFeedConstantUnit() : base(LinearFeedConstantUnitEnum.meterPerRad) { }
        public LinearFeedConstantUnit(LinearFeedConstantUnitEnum x) : base(x) { }        
        public LinearFeedConstantUnit(LinearFeedConstantUnit x) : base(x) { }
        

        public override Unit Clone()
        {
            return new LinearFeedConstantUnit(this);
        }

        /// <summary>
        /// Always returns a meterPerRad instance, whatever unit this instance holds.
        /// </summary>
        public override Unit CloneBaseUnit()
        {
            return new LinearFeedConstantUnit();
        }
        
       

        public override uint UnitEnumByUint
        {
            get
            {
                return (uint)this.UnitEnum;
            }

            set
            {
                // Only 0 to 14 are accepted; 15 or above is ignored and keeps the current unit.
                if (value >= 0 && value < unitDef.Count)
                {
                    this.UnitEnum = (LinearFeedConstantUnitEnum)value;
                }
            }
        }

        /// <summary>
        /// Factors are relative to meterPerRad at 1.0. Within each angle block, the decimeter,
        /// centimeter and millimeter entries are 0.1, 0.01 and 0.001 of the meter entry; for
        /// example, millimeterPerDegree 0.057295779513082325 = 57.29577951308232 × 0.001. Each inch
        /// entry is 0.0254 × the meter entry for the same angle; for example, inchPerRev ≈ 0.0254 ×
        /// 0.15915494309189535 = 0.0040425. The metric per-revolution symbols use "U" and the inch
        /// one uses "rev". Only millimeterPerRev and inchPerRev set the last flag to true.
        /// </summary>
        private static readonly Dictionary<LinearFeedConstantUnitEnum, UnitDefinition> unitDef = new Dictionary<LinearFeedConstantUnitEnum, UnitDefinition>()
        {
            {LinearFeedConstantUnitEnum.meterPerRad         , new UnitDefinition("m/rad", 1.0, UnitSystem.SI_UNIT, 0.0, false)},
            {LinearFeedConstantUnitEnum.decimeterPerRad     , new UnitDefinition("dm/rad", 0.1, UnitSystem.SI_UNIT, 0.0, false)},
            {LinearFeedConstantUnitEnum.centimeterPerRad    , new UnitDefinition("cm/rad", 0.01, UnitSystem.SI_UNIT, 0.0, false)},
            {LinearFeedConstantUnitEnum.millimeterPerRad    , new UnitDefinition("mm/rad", 0.001, UnitSystem.SI_UNIT, 0.0, false)},
            {LinearFeedConstantUnitEnum.meterPerDegree      , new UnitDefinition("m/°", 57.29577951308232, UnitSystem.SI_UNIT, 0.0, false)},
            {LinearFeedConstantUnitEnum.decimeterPerDegree  , new UnitDefinition("dm/°", 5.729577951308232, UnitSystem.SI_UNIT, 0.0, false)},
            {LinearFeedConstantUnitEnum.centimeterPerDegree , new UnitDefinition("cm/°", 0.5729577951308232, UnitSystem.SI_UNIT, 0.0, false)},
            {LinearFeedConstantUnitEnum.millimeterPerDegree , new UnitDefinition("mm/°", 0.057295779513082325, UnitSystem.SI_UNIT, 0.0, false)},
            {LinearFeedConstantUnitEnum.meterPerRev         , new UnitDefinition("m/U", 0.15915494309189535, UnitSystem.SI_UNIT, 0.0, false)},
            {LinearFeedConstantUnitEnum.decimeterPerRev     , new UnitDefinition("dm/U", 0.015915494309189534, UnitSystem.SI_UNIT, 0.0, false)},
            {LinearFeedConstantUnitEnum.centimeterPerRev    , new UnitDefinition("cm/U", 0.0015915494309189536, UnitSystem.SI_UNIT, 0.0, false)},
            {LinearFeedConstantUnitEnum.millimeterPerRev    , new UnitDefinition("mm/U", 0.00015915494309189535, UnitSystem.SI_UNIT, 0.0, true)},
            {LinearFeedConstantUnitEnum.inchPerRad          , new UnitDefinition("in/rad", 0.0254, UnitSystem.US_UNIT, 0.0, false)},
            {LinearFeedConstantUnitEnum.inchPerDegree       , new UnitDefinition("in/°", 1.455312799632291, UnitSystem.US_UNIT, 0.0, false)},
            {LinearFeedConstantUnitEnum.inchPerRev          , new UnitDefinition("in/rev", 0.004042535554534142, UnitSystem.US_UNIT, 0.0, true)}
        };

        /// <summary>
        /// One exponent set serves all fifteen members, so per-radian, per-degree and
        /// per-revolution entries differ only in their table factors.
        /// </summary>
        internal static readonly UnitSIDefinition unitSIDef = new UnitSIDefinition(1, 0, 0, 0, -1, 0, 0, 0);

        /// <summary>
        /// Each member takes its number from the matching Enum_ constant, so the block layout above
        /// holds for the enum too.
        /// </summary>
        public enum LinearFeedConstantUnitEnum : uint
        {
            meterPerRad = Enum_meterPerRad,
            decimeterPerRad = Enum_decimeterPerRad,
            centimeterPerRad = Enum_centimeterPerRad,
            millimeterPerRad = Enum_millimeterPerRad,
            meterPerDegree = Enum_meterPerDegree,
            decimeterPerDegree = Enum_decimeterPerDegree,
            centimeterPerDegree = Enum_centimeterPerDegree,
            millimeterPerDegree = Enum_millimeterPerDegree,
            meterPerRev = Enum_meterPerRev,
            decimeterPerRev = Enum_decimeterPerRev,
            centimeterPerRev = Enum_centimeterPerRev,
            millimeterPerRev = Enum_millimeterPerRev,
            inchPerRad = Enum_inchPerRad,
            inchPerDegree = Enum_inchPerDegree,
            inchPerRev = Enum_inchPerRev
        };

        public static new double ConvertFromTo(double value, LinearFeedConstantUnitEnum from, LinearFeedConstantUnitEnum to)
        {
            // The factor goes into b and the offset into a, and CalcConversion receives the offset
            // first.
            LinearFeedConstantUnit.GetFactorAndOffset(from, to, out double b, out double a);
            return GenericUnit<LinearFeedConstantUnitEnum>.CalcConversion(value, a, b);
        }

        /// <summary>
        /// Convert a vector from one to another unit
        /// </summary>
        /// <param name="value"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        public static new LinAlg.Vector ConvertFromTo(LinAlg.Vector value, LinearFeedConstantUnitEnum from, LinearFeedConstantUnitEnum to)
        {
            // Uses the same table lookup as the scalar overload; one factor and one offset are
            // applied to every element of the vector.
            LinearFeedConstantUnit.GetFactorAndOffset(from, to, out double b, out double a);
            return GenericUnit<LinearFeedConstantUnitEnum>.CalcConversion(value, a, b);
        }

        public static void GetFactorAndOffset(LinearFeedConstantUnitEnum from, LinearFeedConstantUnitEnum to, out double factor, out double offset)
        {
            // A member with no table entry on either side throws KeyNotFoundException.
            GenericUnit<LinearFeedConstantUnitEnum>.GetFactorAndOffset(unitDef[from], unitDef[to], out factor, out offset);
        }


        protected override Dictionary<LinearFeedConstantUnitEnum, UnitDefinition> UnitDic
        {
            get
            {
                // Returns the shared static table, the same one that the static conversion methods
                // index.
                return unitDef;
            }
        }

        public override UnitSIDefinition SIDefinition
        {
            get
            {
                return unitSIDef;
            }
        }
    }
}
