/*
 * Defines the units of kinematic viscosity as a GenericUnit specialisation. A static table gives
 * each of the three enum members a symbol, a factor and flags. The static conversions look up both
 * members, get a factor and an offset from GenericUnit, and apply them to a scalar or a
 * LinAlg.Vector. Each instance holds one selected member, settable by enum or by number, and
 * returns the shared table and SI exponent set through its overridden properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privalix.TcDriveCommon.Unit
{
    [SerializableAttribute]
    public class KinematicViscosityUnit : GenericUnit<KinematicViscosityUnit.KinematicViscosityUnitEnum>
    {
        /// <summary>
        /// The values run from 0 with no gaps; UnitEnumByUint accepts any number below the table
        /// size, so a gap would let an unmapped value through.
        /// </summary>
        public const uint Enum_meterSqaurePerSecond = 0;
        public const uint Enum_Stoke = 1;
        public const uint Enum_centimeterSqaurePerSecond = 2;
      
        /// <summary>
        /// The default is meterSqaurePerSecond, the member whose factor is 1.0.
        /// </summary>
        public KinematicViscosityUnit() : base(KinematicViscosityUnitEnum.meterSqaurePerSecond) { }
        public KinematicViscosityUnit(KinematicViscosityUnitEnum x) : base(x) { }        
        public KinematicViscosityUnit(KinematicViscosityUnit x) : base(x) { }
        

        public override Unit Clone()
        {
            return new KinematicViscosityUnit(this);
        }

        /// <summary>
        /// Always returns a meterSqaurePerSecond instance, whatever unit this instance holds.
        /// </summary>
        public override Unit CloneBaseUnit()
        {
            return new KinematicViscosityUnit();
        }
        
       

        public override uint UnitEnumByUint
        {
            get
            {
                return (uint)this.UnitEnum;
            }

            set
            {
                // Only 0 to 2 are accepted; any larger number leaves the current unit in place and
                // raises no error.
                if (value >= 0 && value < unitDef.Count)
                {
                    this.UnitEnum = (KinematicViscosityUnitEnum)value;
                }
            }
        }

        /// <summary>
        /// Stoke and centimeterSqaurePerSecond have the same factor, 0.0001, against 1.0 for
        /// meterSqaurePerSecond. The base-unit factor is therefore 10000 times either of theirs,
        /// and the two smaller units are equal in size to each other.
        /// </summary>
        private static readonly Dictionary<KinematicViscosityUnitEnum, UnitDefinition> unitDef = new Dictionary<KinematicViscosityUnitEnum, UnitDefinition>()
        {
            {KinematicViscosityUnitEnum.meterSqaurePerSecond         , new UnitDefinition("m²/s", 1.0, UnitSystem.SI_UNIT, 0.0, true)},
            {KinematicViscosityUnitEnum.Stoke                        , new UnitDefinition("St", 0.0001, UnitSystem.SI_UNIT, 0.0, true)},
            {KinematicViscosityUnitEnum.centimeterSqaurePerSecond    , new UnitDefinition("cm²/s", 0.0001, UnitSystem.SI_UNIT, 0.0, true)}
        };

        /// <summary>
        /// This exponent set is returned by SIDefinition. The values must follow the parameter
        /// order of the UnitSIDefinition constructor.
        /// </summary>
        internal static readonly UnitSIDefinition unitSIDef = new UnitSIDefinition(2, 0, -1, 0, 0, 0, 0, 0);

        public enum KinematicViscosityUnitEnum : uint
        {
            meterSqaurePerSecond = Enum_meterSqaurePerSecond,
            Stoke = Enum_Stoke,
            centimeterSqaurePerSecond = Enum_centimeterSqaurePerSecond,
        };

        public static new double ConvertFromTo(double value, KinematicViscosityUnitEnum from, KinematicViscosityUnitEnum to)
        {
            // The factor goes into b and the offset into a; CalcConversion takes the offset first
            // and the factor second.
            KinematicViscosityUnit.GetFactorAndOffset(from, to, out double b, out double a);
            return GenericUnit<KinematicViscosityUnitEnum>.CalcConversion(value, a, b);
        }

        /// <summary>
        /// Convert a vector from one to another unit
        /// </summary>
        /// <param name="value"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        public static new LinAlg.Vector ConvertFromTo(LinAlg.Vector value, KinematicViscosityUnitEnum from, KinematicViscosityUnitEnum to)
        {
            KinematicViscosityUnit.GetFactorAndOffset(from, to, out double b, out double a);
            return GenericUnit<KinematicViscosityUnitEnum>.CalcConversion(value, a, b);
        }

        public static void GetFactorAndOffset(KinematicViscosityUnitEnum from, KinematicViscosityUnitEnum to, out double factor, out double offset)
        {
            // A member with no table entry throws KeyNotFoundException here.
            GenericUnit<KinematicViscosityUnitEnum>.GetFactorAndOffset(unitDef[from], unitDef[to], out factor, out offset);
        }

      

        protected override Dictionary<KinematicViscosityUnitEnum, UnitDefinition> UnitDic
        {
            get
            {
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
