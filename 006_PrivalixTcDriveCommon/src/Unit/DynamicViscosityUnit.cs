/*
 * Defines the units of dynamic viscosity as a GenericUnit specialisation. A fixed static table
 * gives each enum member a symbol, a numeric factor and flags. The static conversion methods look
 * up the entries for both members and pass them to GenericUnit, which returns a factor and an
 * offset that are then applied to a scalar or a LinAlg.Vector. Each instance holds one selected
 * member, which can be set by enum or by number, and returns the shared table and SI exponent set
 * through overridden properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privalix.TcDriveCommon.Unit
{
    [SerializableAttribute]
    public class DynamicViscosityUnit : GenericUnit<DynamicViscosityUnit.DynamicViscosityUnitEnum>
    {
        /// <summary>
        /// The numeric values of the enum members run from 0 with no gaps, which UnitEnumByUint
        /// relies on when it accepts any number below the table size.
        /// </summary>
        public const uint Enum_PascalTimesSecond = 0;
        public const uint Enum_Poise = 1;
        public const uint Enum_millipascalTimesSecond = 2;
      

        public DynamicViscosityUnit() : base(DynamicViscosityUnitEnum.PascalTimesSecond) { }
        public DynamicViscosityUnit(DynamicViscosityUnitEnum x) : base(x) { }        
        public DynamicViscosityUnit(DynamicViscosityUnit x) : base(x) { }
        

        public override Unit Clone()
        {
            return new DynamicViscosityUnit(this);
        }

        /// <summary>
        /// Always returns a PascalTimesSecond instance, the member whose table factor is 1.0,
        /// whatever unit this instance holds.
        /// </summary>
        public override Unit CloneBaseUnit()
        {
            return new DynamicViscosityUnit();
        }
        
       

        public override uint UnitEnumByUint
        {
            get
            {
                return (uint)this.UnitEnum;
            }

            set
            {
                // A number outside the range is ignored and the current unit is kept: with three
                // table entries only 0 to 2 are accepted, so setting 3 changes nothing and raises
                // no error.
                if (value >= 0 && value < unitDef.Count)
                {
                    this.UnitEnum = (DynamicViscosityUnitEnum)value;
                }
            }
        }

        /// <summary>
        /// Factors are relative to PascalTimesSecond at 1.0: Poise is 0.1 and
        /// millipascalTimesSecond 0.001, so one Poise carries 100 times the millipascal-second
        /// factor. The compound symbols use U+202F narrow no-break spaces around the middle dot,
        /// which keep them on one line.
        /// </summary>
        private static readonly Dictionary<DynamicViscosityUnitEnum, UnitDefinition> unitDef = new Dictionary<DynamicViscosityUnitEnum, UnitDefinition>()
        {
            {DynamicViscosityUnitEnum.PascalTimesSecond         , new UnitDefinition("Pa\u202F·\u202Fs", 1.0, UnitSystem.SI_UNIT, 0.0, true)},
            {DynamicViscosityUnitEnum.Poise                     , new UnitDefinition("P", 0.1, UnitSystem.SI_UNIT, 0.0, true)},
            {DynamicViscosityUnitEnum.millipascalTimesSecond    , new UnitDefinition("mPa\u202F·\u202Fs", 0.001, UnitSystem.SI_UNIT, 0.0, true)}
        };

        internal static readonly UnitSIDefinition unitSIDef = new UnitSIDefinition(-1, 1, -1, 0, 0, 0, 0, 0);

        public enum DynamicViscosityUnitEnum : uint
        {
            PascalTimesSecond = Enum_PascalTimesSecond,
            Poise = Enum_Poise,
            millipascalTimesSecond = Enum_millipascalTimesSecond,
        };

        public static new double ConvertFromTo(double value, DynamicViscosityUnitEnum from, DynamicViscosityUnitEnum to)
        {
            // GetFactorAndOffset writes the factor into b and the offset into a, and
            // CalcConversion takes the offset first, then the factor; swapping the out arguments
            // would silently change every result.
            DynamicViscosityUnit.GetFactorAndOffset(from, to, out double b, out double a);
            return GenericUnit<DynamicViscosityUnitEnum>.CalcConversion(value, a, b);
        }

        /// <summary>
        /// Convert a vector from one to another unit
        /// </summary>
        /// <param name="value"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        public static new LinAlg.Vector ConvertFromTo(LinAlg.Vector value, DynamicViscosityUnitEnum from, DynamicViscosityUnitEnum to)
        {
            DynamicViscosityUnit.GetFactorAndOffset(from, to, out double b, out double a);
            return GenericUnit<DynamicViscosityUnitEnum>.CalcConversion(value, a, b);
        }

        public static void GetFactorAndOffset(DynamicViscosityUnitEnum from, DynamicViscosityUnitEnum to, out double factor, out double offset)
        {
            // Indexing the table throws KeyNotFoundException for any enum value without an entry,
            // such as a number cast straight to the enum.
            GenericUnit<DynamicViscosityUnitEnum>.GetFactorAndOffset(unitDef[from], unitDef[to], out factor, out offset);
        }

      

        protected override Dictionary<DynamicViscosityUnitEnum, UnitDefinition> UnitDic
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
