/*
 * Describes velocity units, linear (metric and US) and angular (radians, revolutions and degrees
 * over seconds, minutes or hours), in one enum-keyed unit type built on GenericUnit. A static
 * table supplies each unit's display symbol and scale. The base class reaches that table through
 * UnitDic, and the static ConvertFromTo overloads use it to build a factor and offset applied to a
 * scalar or a Vector. Instances store only the selected enum value: the default constructor picks
 * m/s, the copy constructor copies another instance, and UnitEnumByUint reads and writes the
 * selection as a uint. Four switch helpers translate between this combined enum and the separate
 * linear and angular speed enums, throwing for members outside the target's subset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privalix.TcDriveCommon.LinAlg;


namespace Privalix.TcDriveCommon.Unit
{
    [Serializable]
    public class GeneralVelUnit : GenericUnit<GeneralVelUnit.GeneralVelUnitEnum>
    {
        /// <summary>
        /// Scales are written as expressions relative to the entries with 1 (m/s and rad/s). Worked
        /// values: km/h is 1/3.6 ≈ 0.27778; ft/s is 12*(2.54/100) = 0.3048; ft/min is 0.3048/60 ≈
        /// 0.00508; yd/min is 0.9144/60 = 0.01524; mile/h is 1609.344/3600 = 0.44704. On the
        /// angular side, rps is Unit.PI*2, rpm divides that by 60 (≈ 0.10472 when Unit.PI is π),
        /// and the degree entries scale Unit.DEG_TO_RAD by 1/60 or 1/3600. Every enum member must
        /// have an entry here, or lookups throw.
        /// </summary>
        static readonly Dictionary<GeneralVelUnitEnum, UnitDefinition> unitDef = new Dictionary<GeneralVelUnitEnum, UnitDefinition> {
            { GeneralVelUnitEnum.metersPerSecond     , new UnitDefinition("m/s"   , 1                             , UnitSystem.SI_UNIT , 0  , true ) },
            { GeneralVelUnitEnum.metersPerMinute     , new UnitDefinition("m/min" , 1.0/60                        , UnitSystem.SI_UNIT , 0  , false) },
            { GeneralVelUnitEnum.kilometersPerHour   , new UnitDefinition("km/h"  , 1.0/3.6                       , UnitSystem.SI_UNIT , 0  , false) },
            { GeneralVelUnitEnum.kilometersPerSecond , new UnitDefinition("km/s"  , 1000                          , UnitSystem.SI_UNIT , 0  , true ) },
            { GeneralVelUnitEnum.decimetersPerSecond , new UnitDefinition("dm/s"  , 1.0/10                       , UnitSystem.SI_UNIT , 0  , false) },
            { GeneralVelUnitEnum.centimetersPerSecond, new UnitDefinition("cm/s"  , 1.0/100                      , UnitSystem.SI_UNIT , 0  , false) },
            { GeneralVelUnitEnum.millimetersPerSecond, new UnitDefinition("mm/s"  , 1.0/1000                     , UnitSystem.SI_UNIT , 0  , true ) },
            { GeneralVelUnitEnum.inchPerSecond       , new UnitDefinition("in/s"  , 0.0254                       , UnitSystem.US_UNIT , 0  , true ) },
            { GeneralVelUnitEnum.feetPerSecond       , new UnitDefinition("ft/s"  , 12*(2.54/100)                , UnitSystem.US_UNIT , 0  , true ) },
            { GeneralVelUnitEnum.feetPerMinute       , new UnitDefinition("ft/min", 12*(2.54/100)*(1.0/60)       , UnitSystem.US_UNIT , 0  , true ) },
            { GeneralVelUnitEnum.yardPerMinute       , new UnitDefinition("yd/min", 0.9144*(1.0/60)              , UnitSystem.US_UNIT , 0  , true ) },
            { GeneralVelUnitEnum.milesPerHour        , new UnitDefinition("mile/h", 1.609344 * 1000 * (1.0/3600) , UnitSystem.US_UNIT , 0  , true ) },
            { GeneralVelUnitEnum.radiansPerSecond    , new UnitDefinition("rad/s" , 1                             , UnitSystem.ALL     , 0  , false) },
            { GeneralVelUnitEnum.radiansPerMinute    , new UnitDefinition("rad/min", 1.0/60                       , UnitSystem.ALL     , 0  , false) },
            { GeneralVelUnitEnum.radiansPerHour      , new UnitDefinition("rad/h" , 1.0/3600                      , UnitSystem.ALL     , 0  , false) },
            { GeneralVelUnitEnum.revolutionsPerSecond, new UnitDefinition("rps"   , Unit.PI*2                     , UnitSystem.ALL     , 0  , false) },
            { GeneralVelUnitEnum.revolutionsPerMinute, new UnitDefinition("rpm"   , Unit.PI*2*(1.0/60)            , UnitSystem.ALL     , 0  , true ) },
            { GeneralVelUnitEnum.revolutionsPerHour  , new UnitDefinition("rph"   , Unit.PI*2*(1.0/(60*60))       , UnitSystem.ALL     , 0  , true ) },
            { GeneralVelUnitEnum.degPerSecond        , new UnitDefinition("°/s"   , Unit.DEG_TO_RAD              , UnitSystem.ALL     , 0  , true ) },
            { GeneralVelUnitEnum.degPerMinute        , new UnitDefinition("°/min" , Unit.DEG_TO_RAD*(1.0/60)     , UnitSystem.ALL     , 0  , true ) },
            { GeneralVelUnitEnum.degPerHour          , new UnitDefinition("°/h"   , Unit.DEG_TO_RAD*(1.0/60)*(1.0/60), UnitSystem.ALL     , 0  , true ) },
        };

        internal static readonly UnitSIDefinition unitSIDef = new UnitSIDefinition(0, 0, 0, 0, 0, 0, 0, 0);


        /// <summary>
        /// The 21 members take the implicit values 0 to 20. Linear units come first (0 to 11) and
        /// angular units after (12 to 20). UnitEnumByUint treats any value below the table's count
        /// as valid, so members and table entries must stay one-to-one. New members belong at the
        /// end so that stored uint values keep their meaning.
        /// </summary>
        public enum GeneralVelUnitEnum : uint
        {
            metersPerSecond,
            metersPerMinute, 
            kilometersPerHour, 
            kilometersPerSecond, 
            decimetersPerSecond, 
            centimetersPerSecond,
            millimetersPerSecond,
            inchPerSecond,
            feetPerSecond,
            feetPerMinute,
            yardPerMinute,
            milesPerHour,
            radiansPerSecond,
            radiansPerMinute,
            radiansPerHour,
            revolutionsPerSecond,
            revolutionsPerMinute,
            revolutionsPerHour,
            degPerSecond,
            degPerMinute,
            degPerHour,
        }

        /// <summary>
        /// These are constant uint copies of the enum values, for places that need a compile-time
        /// uint, such as switch case labels. Each must follow its enum member if the enum is
        /// reordered.
        /// </summary>
        public const uint Enum_metersPerSecond = (uint)GeneralVelUnitEnum.metersPerSecond;
        public const uint Enum_metersPerMinute = (uint)GeneralVelUnitEnum.metersPerMinute;
        public const uint Enum_kilometersPerHour = (uint)GeneralVelUnitEnum.kilometersPerHour;
        public const uint Enum_kilometersPerSecond = (uint)GeneralVelUnitEnum.kilometersPerSecond;
        public const uint Enum_decimetersPerSecond = (uint)GeneralVelUnitEnum.decimetersPerSecond;
        public const uint Enum_centimetersPerSecond = (uint)GeneralVelUnitEnum.centimetersPerSecond;
        public const uint Enum_millimetersPerSecond = (uint)GeneralVelUnitEnum.millimetersPerSecond;
        public const uint Enum_inchPerSecond = (uint)GeneralVelUnitEnum.inchPerSecond;
        public const uint Enum_feetPerSecond = (uint)GeneralVelUnitEnum.feetPerSecond;
        public const uint Enum_feetPerMinute = (uint)GeneralVelUnitEnum.feetPerMinute;
        public const uint Enum_yardPerMinute = (uint)GeneralVelUnitEnum.yardPerMinute;
        public const uint Enum_milesPerHour = (uint)GeneralVelUnitEnum.milesPerHour;
        public const uint Enum_radiansPerSecond = (uint)GeneralVelUnitEnum.radiansPerSecond;
        public const uint Enum_radiansPerMinute = (uint)GeneralVelUnitEnum.radiansPerMinute;
        public const uint Enum_radiansPerHour = (uint)GeneralVelUnitEnum.radiansPerHour;
        public const uint Enum_revolutionsPerSecond = (uint)GeneralVelUnitEnum.revolutionsPerSecond;
        public const uint Enum_revolutionsPerMinute = (uint)GeneralVelUnitEnum.revolutionsPerMinute;
        public const uint Enum_revolutionsPerHour = (uint)GeneralVelUnitEnum.revolutionsPerHour;
        public const uint Enum_degPerSecond = (uint)GeneralVelUnitEnum.degPerSecond;
        public const uint Enum_degPerMinute = (uint)GeneralVelUnitEnum.degPerMinute;
        public const uint Enum_degPerHour = (uint)GeneralVelUnitEnum.degPerHour;

        /// <summary>
        /// A new instance starts in m/s, the linear entry with scale 1.
        /// </summary>
        public GeneralVelUnit()
            : base(GeneralVelUnitEnum.metersPerSecond)
        {
        }

        public GeneralVelUnit(GeneralVelUnitEnum x)
            : base(x)
        {
        }

        /// <summary>
        /// The copy constructor passes the source straight to the base class, which takes over the
        /// source's unit selection.
        /// </summary>
        public GeneralVelUnit(GeneralVelUnit x) : base(x)
        {
        }


        /// <summary>
        /// Goes through the copy constructor, so the result keeps this instance's current unit.
        /// </summary>
        public override Unit Clone()
        {
            return new GeneralVelUnit(this);
        }

        /// <summary>
        /// Returns a new instance in m/s whatever the current unit is, rather than a copy.
        /// </summary>
        public override Unit CloneBaseUnit()
        {
            return new GeneralVelUnit();
        }

        public override uint UnitEnumByUint
        {
            // Exposes the enum as its underlying uint, for example 16 for revolutionsPerMinute.
            get
            {
                return (uint)UnitEnum;
            }

            // Only values below the table's count (21) are applied. Larger values are dropped
            // without an exception, so a caller writing 21 or more sees the previous unit remain.
            set
            {
                if (value >= 0 && value < (uint)(unitDef.Count) )
                {
                    this.UnitEnum = (GeneralVelUnitEnum)value;
                }
            }
        }


        /// <summary>
        /// Converts one number between two units. Both units are resolved through the static table
        /// first, so an undefined enum value fails before CalcConversion runs.
        /// </summary>
        public static double ConvertFromTo(double value, GeneralVelUnitEnum from, GeneralVelUnitEnum to)
        {
            double offset;
            double factor;
            GetFactorAndOffset(from, to, out factor, out offset);
            // The out parameters come back as (factor, offset), but CalcConversion receives them
            // as (value, offset, factor). Swapping these arguments would apply the offset as a
            // scale.
            return CalcConversion(value, offset, factor);
        }

        /// <summary>
        /// The Vector overload computes the factor and offset once and hands them, with the whole
        /// vector, to the Vector form of CalcConversion.
        /// </summary>
        public static Vector ConvertFromTo(Vector value, GeneralVelUnitEnum from, GeneralVelUnitEnum to)
        {
            double offset;
            double factor;
            GetFactorAndOffset(from, to, out factor, out offset);
            return CalcConversion(value, offset, factor);
        }

        /// <summary>
        /// Calculates factor and offset to convert from unit 'from' to unit 'to':
        ///   value_to = value_from * factor + offset;
        /// </summary>
        public static void GetFactorAndOffset(GeneralVelUnitEnum from, GeneralVelUnitEnum to, out double factor, out double offset)
        {
            // A Dictionary lookup on both keys: a value with no entry throws KeyNotFoundException.
            // The resulting pair of UnitDefinitions goes to the base-class overload, which
            // produces factor and offset per the summary formula.
            GetFactorAndOffset(unitDef[from], unitDef[to], out factor, out offset);
        }

        /// <summary>
        /// Converts a LinearSpeedUnit.LinearSpeedUnitEnum into a GeneralVelUnitEnum
        /// </summary>
        public static GeneralVelUnit.GeneralVelUnitEnum ConvLinearSpeedUnit2GeneralVelUnitEnum(LinearSpeedUnit.LinearSpeedUnitEnum x)
        {
            // Maps the twelve linear speed members one-to-one by name onto members 0 to 11 here.
            // Unmatched values reach the default branch and throw NotImplementedException, which
            // names the value and the source enum type.
            switch (x)
            {
                case LinearSpeedUnit.LinearSpeedUnitEnum.metersPerSecond: return GeneralVelUnit.GeneralVelUnitEnum.metersPerSecond;
                case LinearSpeedUnit.LinearSpeedUnitEnum.metersPerMinute: return GeneralVelUnit.GeneralVelUnitEnum.metersPerMinute;
                case LinearSpeedUnit.LinearSpeedUnitEnum.kilometersPerHour: return GeneralVelUnit.GeneralVelUnitEnum.kilometersPerHour;
                case LinearSpeedUnit.LinearSpeedUnitEnum.kilometersPerSecond: return GeneralVelUnit.GeneralVelUnitEnum.kilometersPerSecond;
                case LinearSpeedUnit.LinearSpeedUnitEnum.decimetersPerSecond: return GeneralVelUnit.GeneralVelUnitEnum.decimetersPerSecond;
                case LinearSpeedUnit.LinearSpeedUnitEnum.centimetersPerSecond: return GeneralVelUnit.GeneralVelUnitEnum.centimetersPerSecond;
                case LinearSpeedUnit.LinearSpeedUnitEnum.millimetersPerSecond: return GeneralVelUnit.GeneralVelUnitEnum.millimetersPerSecond;
                case LinearSpeedUnit.LinearSpeedUnitEnum.inchPerSecond: return GeneralVelUnit.GeneralVelUnitEnum.inchPerSecond;
                case LinearSpeedUnit.LinearSpeedUnitEnum.feetPerSecond: return GeneralVelUnit.GeneralVelUnitEnum.feetPerSecond;
                case LinearSpeedUnit.LinearSpeedUnitEnum.feetPerMinute: return GeneralVelUnit.GeneralVelUnitEnum.feetPerMinute;
                case LinearSpeedUnit.LinearSpeedUnitEnum.yardPerMinute: return GeneralVelUnit.GeneralVelUnitEnum.yardPerMinute;
                case LinearSpeedUnit.LinearSpeedUnitEnum.milesPerHour: return GeneralVelUnit.GeneralVelUnitEnum.milesPerHour;
                default:
                    // The message is built with x.ToString() plus nameof, so it reports both the
                    // unmatched value and the types involved without hard-coded strings.
                    throw new NotImplementedException("Do not have conversion from " + x.ToString() + $" of type {nameof(LinearSpeedUnit)} to {nameof(GeneralVelUnitEnum)}");
            }
        }

        /// <summary>
        /// Converts a GeneralVelUnit into a LinearSpeedUnit.LinearSpeedUnitEnum
        /// </summary>
        public static LinearSpeedUnit.LinearSpeedUnitEnum ConvGeneralVelUnit2LinearSpeedUnitEnum(GeneralVelUnit.GeneralVelUnitEnum x)
        {
            // Narrows back to the linear enum. Any of the nine angular members (radians,
            // revolutions or degrees per time) has no linear counterpart and ends in the default
            // branch.
            switch (x)
            {
                case GeneralVelUnit.GeneralVelUnitEnum.metersPerSecond: return LinearSpeedUnit.LinearSpeedUnitEnum.metersPerSecond;
                case GeneralVelUnit.GeneralVelUnitEnum.metersPerMinute: return LinearSpeedUnit.LinearSpeedUnitEnum.metersPerMinute;
                case GeneralVelUnit.GeneralVelUnitEnum.kilometersPerHour: return LinearSpeedUnit.LinearSpeedUnitEnum.kilometersPerHour;
                case GeneralVelUnit.GeneralVelUnitEnum.kilometersPerSecond: return LinearSpeedUnit.LinearSpeedUnitEnum.kilometersPerSecond;
                case GeneralVelUnit.GeneralVelUnitEnum.decimetersPerSecond: return LinearSpeedUnit.LinearSpeedUnitEnum.decimetersPerSecond;
                case GeneralVelUnit.GeneralVelUnitEnum.centimetersPerSecond: return LinearSpeedUnit.LinearSpeedUnitEnum.centimetersPerSecond;
                case GeneralVelUnit.GeneralVelUnitEnum.millimetersPerSecond: return LinearSpeedUnit.LinearSpeedUnitEnum.millimetersPerSecond;
                case GeneralVelUnit.GeneralVelUnitEnum.inchPerSecond: return LinearSpeedUnit.LinearSpeedUnitEnum.inchPerSecond;
                case GeneralVelUnit.GeneralVelUnitEnum.feetPerSecond: return LinearSpeedUnit.LinearSpeedUnitEnum.feetPerSecond;
                case GeneralVelUnit.GeneralVelUnitEnum.feetPerMinute: return LinearSpeedUnit.LinearSpeedUnitEnum.feetPerMinute;
                case GeneralVelUnit.GeneralVelUnitEnum.yardPerMinute: return LinearSpeedUnit.LinearSpeedUnitEnum.yardPerMinute;
                case GeneralVelUnit.GeneralVelUnitEnum.milesPerHour: return LinearSpeedUnit.LinearSpeedUnitEnum.milesPerHour;
                default:
                    // Callers holding a GeneralVelUnit of unknown kind should pick the linear or
                    // angular converter first, since the wrong choice throws here.
                    throw new NotImplementedException("Do not have conversion from " + x.ToString() + $" of type {nameof(GeneralVelUnit)} to {nameof(LinearSpeedUnit.LinearSpeedUnitEnum)}");
            }
        }

        /// <summary>
        /// Converts a AngularSpeedUnit.AngularSpeedUnitEnum into a GeneralVelUnitEnum
        /// </summary>
        public static GeneralVelUnit.GeneralVelUnitEnum ConvAngularSpeedUnit2GeneralVelUnitEnum(AngularSpeedUnit.AngularSpeedUnitEnum x)
        {
            // Maps the nine angular speed members by name onto members 12 to 20 of this enum. Any
            // AngularSpeedUnitEnum value outside those nine throws.
            switch (x)
            {
                case AngularSpeedUnit.AngularSpeedUnitEnum.radiansPerSecond: return GeneralVelUnit.GeneralVelUnitEnum.radiansPerSecond;
                case AngularSpeedUnit.AngularSpeedUnitEnum.radiansPerMinute: return GeneralVelUnit.GeneralVelUnitEnum.radiansPerMinute;
                case AngularSpeedUnit.AngularSpeedUnitEnum.radiansPerHour: return GeneralVelUnit.GeneralVelUnitEnum.radiansPerHour;
                case AngularSpeedUnit.AngularSpeedUnitEnum.revolutionsPerSecond: return GeneralVelUnit.GeneralVelUnitEnum.revolutionsPerSecond;
                case AngularSpeedUnit.AngularSpeedUnitEnum.revolutionsPerMinute: return GeneralVelUnit.GeneralVelUnitEnum.revolutionsPerMinute;
                case AngularSpeedUnit.AngularSpeedUnitEnum.revolutionsPerHour: return GeneralVelUnit.GeneralVelUnitEnum.revolutionsPerHour;
                case AngularSpeedUnit.AngularSpeedUnitEnum.degPerSecond: return GeneralVelUnit.GeneralVelUnitEnum.degPerSecond;
                case AngularSpeedUnit.AngularSpeedUnitEnum.degPerMinute: return GeneralVelUnit.GeneralVelUnitEnum.degPerMinute;
                case AngularSpeedUnit.AngularSpeedUnitEnum.degPerHour: return GeneralVelUnit.GeneralVelUnitEnum.degPerHour;
                default: throw new NotImplementedException("Do not have conversion from " + x.ToString() + $" of type {nameof(AngularSpeedUnit)} to {nameof(GeneralVelUnitEnum)}");
            }
        }

        /// <summary>
        /// Converts a GeneralVelUnit into a AngularSpeedUnitEnum
        /// </summary>
        public static AngularSpeedUnit.AngularSpeedUnitEnum ConvGeneralVelUnit2AngularSpeedUnitEnum(GeneralVelUnit.GeneralVelUnitEnum x)
        {
            // The reverse of the angular mapping. All twelve linear members, m/s through mile/h,
            // fall to the default branch and throw NotImplementedException.
            switch (x)
            {
                case GeneralVelUnit.GeneralVelUnitEnum.radiansPerSecond: return AngularSpeedUnit.AngularSpeedUnitEnum.radiansPerSecond;
                case GeneralVelUnit.GeneralVelUnitEnum.radiansPerMinute: return AngularSpeedUnit.AngularSpeedUnitEnum.radiansPerMinute;
                case GeneralVelUnit.GeneralVelUnitEnum.radiansPerHour: return AngularSpeedUnit.AngularSpeedUnitEnum.radiansPerHour;
                case GeneralVelUnit.GeneralVelUnitEnum.revolutionsPerSecond: return AngularSpeedUnit.AngularSpeedUnitEnum.revolutionsPerSecond;
                case GeneralVelUnit.GeneralVelUnitEnum.revolutionsPerMinute: return AngularSpeedUnit.AngularSpeedUnitEnum.revolutionsPerMinute;
                case GeneralVelUnit.GeneralVelUnitEnum.revolutionsPerHour: return AngularSpeedUnit.AngularSpeedUnitEnum.revolutionsPerHour;
                case GeneralVelUnit.GeneralVelUnitEnum.degPerSecond: return AngularSpeedUnit.AngularSpeedUnitEnum.degPerSecond;
                case GeneralVelUnit.GeneralVelUnitEnum.degPerMinute: return AngularSpeedUnit.AngularSpeedUnitEnum.degPerMinute;
                case GeneralVelUnit.GeneralVelUnitEnum.degPerHour: return AngularSpeedUnit.AngularSpeedUnitEnum.degPerHour;
                default: throw new NotImplementedException("Do not have conversion from " + x.ToString() + $" of type {nameof(GeneralVelUnit)} to {nameof(AngularSpeedUnit.AngularSpeedUnitEnum)}");
            }
        }

        /// <summary>
        /// Returns the one static table shared by all instances. The base class and the converters
        /// see the same entries, so any change to its contents would affect every GeneralVelUnit at
        /// once.
        /// </summary>
        protected override Dictionary<GeneralVelUnitEnum, UnitDefinition> UnitDic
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
                throw new NotImplementedException("");
            }
        }

    }
}
