/*
 * Defines a two-member unit for a rotary feed constant, revolutions or degrees per revolution, as
 * a GenericUnit specialisation. Conversions look up both members in a static table, get a factor
 * and an offset from GenericUnit, and apply them to a scalar or a LinAlg.Vector. Each instance
 * holds one selected member, settable by enum or by number.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privalix.TcDriveCommon.Unit
{
    [SerializableAttribute]
    public class RotaryFeedConstantUnit : GenericUnit<RotaryFeedConstantUnit.RotaryFeedConstantUnitEnum>
    {
        /// <summary>
        /// The two values, 0 and 1, must stay contiguous, because UnitEnumByUint accepts any number
        /// below the table size.
        /// </summary>
        public const uint Enum_revPerRev = 0;       
        public const uint Enum_degreePerRev = 1;
      
        
        /// <summary>
        /// The default is revPerRev, the member whose factor is 1.0.
        /// </summary>
        public RotaryFeedConstantUnit() : base(RotaryFeedConstantUnitEnum.revPerRev) { }
        public RotaryFeedConstantUnit(RotaryFeedConstantUnitEnum x) : base(x) { }        
        public RotaryFeedConstantUnit(RotaryFeedConstantUnit x) : base(x) { }
        

        public override Unit Clone()
        {
            return new RotaryFeedConstantUnit(this);
        }

        /// <summary>
        /// Always returns a revPerRev instance, even when this instance holds degreePerRev.
        /// </summary>
        public override Unit CloneBaseUnit()
        {
            return new RotaryFeedConstantUnit();
        }
        
       

        public override uint UnitEnumByUint
        {
            get
            {
                return (uint)this.UnitEnum;
            }

            set
            {
                // Only 0 and 1 are accepted; any other number leaves the unit unchanged and raises
                // no error.
                if (value >= 0 && value < unitDef.Count)
                {
                    this.UnitEnum = (RotaryFeedConstantUnitEnum)value;
                }
            }
        }

        /// <summary>
        /// The ".0" in 1/360.0 makes this floating-point division; 1/360 would be integer division
        /// and give 0. At 1/360 per degreePerRev, 360 of them match the revPerRev factor of 1.0.
        /// Only degreePerRev sets the last flag to true.
        /// </summary>
        private static readonly Dictionary<RotaryFeedConstantUnitEnum, UnitDefinition> unitDef = new Dictionary<RotaryFeedConstantUnitEnum, UnitDefinition>()
        {
            {RotaryFeedConstantUnitEnum.revPerRev           , new UnitDefinition("rev/rev", 1.0, UnitSystem.SI_UNIT, 0.0, false)},
            {RotaryFeedConstantUnitEnum.degreePerRev        , new UnitDefinition("°/rev", 1/360.0, UnitSystem.SI_UNIT, 0.0, true)}
        };

        /// <summary>
        /// All eight exponents are zero, so SIDefinition reports an exponent set with no
        /// dimensions.
        /// </summary>
        internal static readonly UnitSIDefinition unitSIDef = new UnitSIDefinition(0, 0, 0, 0, 0, 0, 0, 0);

        public enum RotaryFeedConstantUnitEnum : uint
        {
            revPerRev = Enum_revPerRev,
            degreePerRev = Enum_degreePerRev,
        };

        public static new double ConvertFromTo(double value, RotaryFeedConstantUnitEnum from, RotaryFeedConstantUnitEnum to)
        {
            // The factor goes into b and the offset into a, and CalcConversion takes them in the
            // order offset, factor.
            RotaryFeedConstantUnit.GetFactorAndOffset(from, to, out double b, out double a);
            return GenericUnit<RotaryFeedConstantUnitEnum>.CalcConversion(value, a, b);
        }

        /// <summary>
        /// Convert a vector from one to another unit
        /// </summary>
        /// <param name="value"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        public static new LinAlg.Vector ConvertFromTo(LinAlg.Vector value, RotaryFeedConstantUnitEnum from, RotaryFeedConstantUnitEnum to)
        {
            RotaryFeedConstantUnit.GetFactorAndOffset(from, to, out double b, out double a);
            return GenericUnit<RotaryFeedConstantUnitEnum>.CalcConversion(value, a, b);
        }

        public static void GetFactorAndOffset(RotaryFeedConstantUnitEnum from, RotaryFeedConstantUnitEnum to, out double factor, out double offset)
        {
            // Indexing the table throws KeyNotFoundException for any value other than the two
            // defined members.
            GenericUnit<RotaryFeedConstantUnitEnum>.GetFactorAndOffset(unitDef[from], unitDef[to], out factor, out offset);
        }

      

        protected override Dictionary<RotaryFeedConstantUnitEnum, UnitDefinition> UnitDic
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
