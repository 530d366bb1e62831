/*
 * Describes acceleration units, linear (metric and US) and angular, in one enum-keyed unit type
 * built on GenericUnit, backed by a single static table of display symbols and scales. Instances
 * hold the chosen enum value; the base class reads the table through UnitDic. The static
 * ConvertFromTo overloads look up both units' table entries, get a factor and offset, and apply
 * them to a scalar or a Vector. Four switch-based helpers translate between this combined enum and
 * the separate linear and angular acceleration enums. Only the members that the target enum shares
 * are mapped; every other input throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privalix.TcDriveCommon.LinAlg;


namespace Privalix.TcDriveCommon.Unit
{
    [Serializable]
    public class GeneralAccUnit : GenericUnit<GeneralAccUnit.GeneralAccUnitEnum>
    {
        /// <summary>
        /// Shared by every instance and by the static converters. The second argument is each
        /// unit's scale relative to the entries with 1 (m/s² and rad/s²). For example, mm/s² is
        /// 1.0/1000 and km/s² is 1000. The ft/s² literal 0.30479999999999996 is the double that
        /// 12*(2.54/100) evaluates to, which is how the velocity table writes the same scale. Each
        /// enum member needs an entry here; otherwise GetFactorAndOffset throws on lookup, and the
        /// UnitEnumByUint range check goes wrong.
        /// </summary>
        static readonly Dictionary<GeneralAccUnitEnum, UnitDefinition> unitDef = new Dictionary<GeneralAccUnitEnum, UnitDefinition> {
            { GeneralAccUnitEnum.meterPerSquareSeconds     , new UnitDefinition("m/s²" , 1        , UnitSystem.SI_UNIT, 0, true ) },
            { GeneralAccUnitEnum.decimeterPerSquareSeconds   , new UnitDefinition("dm/s²", 1.0/10   , UnitSystem.SI_UNIT, 0, false) },
            { GeneralAccUnitEnum.centimeterPerSquareSeconds  , new UnitDefinition("cm/s²", 1.0/100  , UnitSystem.SI_UNIT, 0, false) },
            { GeneralAccUnitEnum.millimeterPerSquareSeconds  , new UnitDefinition("mm/s²", 1.0/1000 , UnitSystem.SI_UNIT, 0, true ) },
            { GeneralAccUnitEnum.kilometerPerSquareSeconds  , new UnitDefinition("km/s²", 1000     , UnitSystem.SI_UNIT, 0, true ) },
            { GeneralAccUnitEnum.inchPerSquareSeconds      , new UnitDefinition("in/s²", 0.0254   , UnitSystem.US_UNIT, 0, true ) },
            { GeneralAccUnitEnum.feetPerSquareSeconds    , new UnitDefinition("ft/s²", 0.30479999999999996, UnitSystem.US_UNIT, 0, true ) },
            { GeneralAccUnitEnum.radiansPerSquareSeconds      , new UnitDefinition("rad/s²" , 1                , UnitSystem.ALL, 0, false) },
            { GeneralAccUnitEnum.degPerSquareSecond      , new UnitDefinition("°/s²"   , Unit.DEG_TO_RAD  , UnitSystem.ALL, 0, true ) },
        };

        internal static readonly UnitSIDefinition unitSIDef = new UnitSIDefinition(0, 0, 0, 0, 0, 0, 0, 0);


        /// <summary>
        /// Members take the implicit values 0 to 8. UnitEnumByUint assumes these values are
        /// contiguous from 0 and equal in number to the unitDef entries. New members must be added
        /// at the end with a matching table entry so that stored uint values keep their meaning.
        /// </summary>
        public enum GeneralAccUnitEnum : uint
        {
            meterPerSquareSeconds,
            decimeterPerSquareSeconds, 
            centimeterPerSquareSeconds, 
            millimeterPerSquareSeconds, 
            kilometerPerSquareSeconds, 
            inchPerSquareSeconds,
            feetPerSquareSeconds,
            radiansPerSquareSeconds,
            degPerSquareSecond,
        }

        /// <summary>
        /// These are compile-time uint mirrors of the enum values, usable where a constant uint is
        /// required, such as switch labels or attribute arguments. They must stay in step with the
        /// enum.
        /// </summary>
        public const uint Enum_meterPerSquareSeconds = (uint)GeneralAccUnitEnum.meterPerSquareSeconds;
        public const uint Enum_decimeterPerSquareSeconds = (uint)GeneralAccUnitEnum.decimeterPerSquareSeconds;
        public const uint Enum_centimeterPerSquareSeconds = (uint)GeneralAccUnitEnum.centimeterPerSquareSeconds;
        public const uint Enum_millimeterPerSquareSeconds = (uint)GeneralAccUnitEnum.millimeterPerSquareSeconds;
        public const uint Enum_kilometerPerSquareSeconds = (uint)GeneralAccUnitEnum.kilometerPerSquareSeconds;
        public const uint Enum_inchPerSquareSeconds = (uint)GeneralAccUnitEnum.inchPerSquareSeconds;
        public const uint Enum_feetPerSquareSeconds = (uint)GeneralAccUnitEnum.feetPerSquareSeconds;
        public const uint Enum_radiansPerSquareSeconds = (uint)GeneralAccUnitEnum.radiansPerSquareSeconds;
        public const uint Enum_degPerSquareSecond = (uint)GeneralAccUnitEnum.degPerSquareSecond;

        /// <summary>
        /// The default unit is m/s², the entry with scale 1.
        /// </summary>
        public GeneralAccUnit()
            : base(GeneralAccUnitEnum.meterPerSquareSeconds)
        {
        }

        public GeneralAccUnit(GeneralAccUnitEnum x)
            : base(x)
        {
        }

        public GeneralAccUnit(GeneralAccUnit x) : base(x)
        {
        }


        /// <summary>
        /// Uses the copy constructor, so the clone starts with this instance's unit.
        /// </summary>
        public override Unit Clone()
        {
            return new GeneralAccUnit(this);
        }

        /// <summary>
        /// Unlike Clone, this ignores the current unit and returns a fresh instance set to m/s².
        /// </summary>
        public override Unit CloneBaseUnit()
        {
            return new GeneralAccUnit();
        }

        public override uint UnitEnumByUint
        {
            get
            {
                return (uint)UnitEnum;
            }

            // Out-of-range input is silently ignored, and the unit keeps its previous value. With
            // 9 table entries, values 0 to 8 are accepted; 9 or above leaves UnitEnum unchanged
            // without an error.
            set
            {
                if (value >= 0 && value < (uint)(unitDef.Count) )
                {
                    this.UnitEnum = (GeneralAccUnitEnum)value;
                }
            }
        }


        /// <summary>
        /// Converts a single number from one unit to another. Invalid enum values throw from the
        /// table lookup before any arithmetic.
        /// </summary>
        public static double ConvertFromTo(double value, GeneralAccUnitEnum from, GeneralAccUnitEnum to)
        {
            double offset;
            double factor;
            GetFactorAndOffset(from, to, out factor, out offset);
            // GetFactorAndOffset returns (factor, offset), but CalcConversion takes (value,
            // offset, factor). The argument order here must match that signature.
            return CalcConversion(value, offset, factor);
        }

        /// <summary>
        /// Same as the scalar overload, but one factor and offset pair is applied to the whole
        /// Vector.
        /// </summary>
        public static Vector ConvertFromTo(Vector value, GeneralAccUnitEnum from, GeneralAccUnitEnum to)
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
        public static void GetFactorAndOffset(GeneralAccUnitEnum from, GeneralAccUnitEnum to, out double factor, out double offset)
        {
            // Indexing the Dictionary throws KeyNotFoundException for an enum value with no entry,
            // for example one cast from the uint 9. The pair of UnitDefinitions is then passed to
            // the base-class overload, which computes the result.
            GetFactorAndOffset(unitDef[from], unitDef[to], out factor, out offset);
        }

        /// <summary>
        /// Converts a LinearAccelUnit.LinearAccelUnitEnum into a GeneralAccUnitEnum
        /// </summary>
        public static GeneralAccUnit.GeneralAccUnitEnum ConvLinearAccelUnit2GeneralAccUnitEnum(LinearAccelUnit.LinearAccelUnitEnum x)
        {
            // Only the seven linear units have a counterpart. Any other value reaches the default
            // branch and throws NotImplementedException.
            switch (x)
            {
                case LinearAccelUnit.LinearAccelUnitEnum.meterPerSquareSeconds: return GeneralAccUnit.GeneralAccUnitEnum.meterPerSquareSeconds;
                case LinearAccelUnit.LinearAccelUnitEnum.decimeterPerSquareSeconds: return GeneralAccUnit.GeneralAccUnitEnum.decimeterPerSquareSeconds;
                case LinearAccelUnit.LinearAccelUnitEnum.centimeterPerSquareSeconds: return GeneralAccUnit.GeneralAccUnitEnum.centimeterPerSquareSeconds;
                case LinearAccelUnit.LinearAccelUnitEnum.millimeterPerSquareSeconds: return GeneralAccUnit.GeneralAccUnitEnum.millimeterPerSquareSeconds;
                case LinearAccelUnit.LinearAccelUnitEnum.kilometerPerSquareSeconds: return GeneralAccUnit.GeneralAccUnitEnum.kilometerPerSquareSeconds;
                case LinearAccelUnit.LinearAccelUnitEnum.inchPerSquareSeconds: return GeneralAccUnit.GeneralAccUnitEnum.inchPerSquareSeconds;
                case LinearAccelUnit.LinearAccelUnitEnum.feetPerSquareSeconds: return GeneralAccUnit.GeneralAccUnitEnum.feetPerSquareSeconds;
                default:
                    throw new NotImplementedException("Do not have conversion from " + x.ToString() + $" of type {nameof(LinearAccelUnit)} to {nameof(GeneralAccUnit.GeneralAccUnitEnum)}");
            }
        }

        /// <summary>
        /// Converts a GeneralAccUnit into a LinearAccelUnit.LinearAccelUnitEnum
        /// </summary>
        public static LinearAccelUnit.LinearAccelUnitEnum ConvGeneralAccUnit2LinearAccelUnitEnum(GeneralAccUnit.GeneralAccUnitEnum x)
        {
            switch (x)
            {
                case GeneralAccUnit.GeneralAccUnitEnum.meterPerSquareSeconds: return LinearAccelUnit.LinearAccelUnitEnum.meterPerSquareSeconds;
                case GeneralAccUnit.GeneralAccUnitEnum.decimeterPerSquareSeconds: return LinearAccelUnit.LinearAccelUnitEnum.decimeterPerSquareSeconds;
                case GeneralAccUnit.GeneralAccUnitEnum.centimeterPerSquareSeconds: return LinearAccelUnit.LinearAccelUnitEnum.centimeterPerSquareSeconds;
                case GeneralAccUnit.GeneralAccUnitEnum.millimeterPerSquareSeconds: return LinearAccelUnit.LinearAccelUnitEnum.millimeterPerSquareSeconds;
                case GeneralAccUnit.GeneralAccUnitEnum.kilometerPerSquareSeconds: return LinearAccelUnit.LinearAccelUnitEnum.kilometerPerSquareSeconds;
                case GeneralAccUnit.GeneralAccUnitEnum.inchPerSquareSeconds: return LinearAccelUnit.LinearAccelUnitEnum.inchPerSquareSeconds;
                case GeneralAccUnit.GeneralAccUnitEnum.feetPerSquareSeconds: return LinearAccelUnit.LinearAccelUnitEnum.feetPerSquareSeconds;
                // Both angular members, rad/s² and deg/s², land here. Callers must know which kind
                // of unit they hold before narrowing to the linear enum.
                default:
                    throw new NotImplementedException("Do not have conversion from " + x.ToString() + $" of type {nameof(GeneralAccUnit)} to {nameof(LinearAccelUnit.LinearAccelUnitEnum)}");
            }
        }

        /// <summary>
        /// Converts a AngularAccelUnit.AngularAccelUnitEnum into a GeneralAccUnitEnum
        /// </summary>
        public static GeneralAccUnit.GeneralAccUnitEnum ConvAngularAccelUnit2GeneralAccUnitEnum(AngularAccelUnit.AngularAccelUnitEnum x)
        {
            // Covers just the two angular members. The exception message includes the unmapped
            // value's name, via x.ToString(), to make the failing unit visible.
            switch (x)
            {
                case AngularAccelUnit.AngularAccelUnitEnum.radiansPerSquareSeconds: return GeneralAccUnit.GeneralAccUnitEnum.radiansPerSquareSeconds;
                case AngularAccelUnit.AngularAccelUnitEnum.degPerSquareSecond: return GeneralAccUnit.GeneralAccUnitEnum.degPerSquareSecond;
                default: throw new NotImplementedException("Do not have conversion from " + x.ToString() + $" of type {nameof(AngularAccelUnit)} to {nameof(GeneralAccUnitEnum)}");
            }
        }

        /// <summary>
        /// Converts a GeneralAccUnit into a AngularAccelUnitEnum
        /// </summary>
        public static AngularAccelUnit.AngularAccelUnitEnum ConvGeneralAccUnit2AngularAccelUnitEnum(GeneralAccUnit.GeneralAccUnitEnum x)
        {
            // The reverse of the angular mapping. Every linear member (m/s² through ft/s²) falls
            // to the default branch and throws.
            switch (x)
            {
                case GeneralAccUnit.GeneralAccUnitEnum.radiansPerSquareSeconds: return AngularAccelUnit.AngularAccelUnitEnum.radiansPerSquareSeconds;
                case GeneralAccUnit.GeneralAccUnitEnum.degPerSquareSecond: return AngularAccelUnit.AngularAccelUnitEnum.degPerSquareSecond;
                default: throw new NotImplementedException("Do not have conversion from " + x.ToString() + $" of type {nameof(GeneralAccUnit)} to {nameof(AngularAccelUnit.AngularAccelUnitEnum)}");
            }
        }

        /// <summary>
        /// Hands the base class the same static dictionary for every instance. Anything that
        /// changed its contents would affect all GeneralAccUnit objects and both ConvertFromTo
        /// overloads at once.
        /// </summary>
        protected override Dictionary<GeneralAccUnitEnum, UnitDefinition> UnitDic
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
