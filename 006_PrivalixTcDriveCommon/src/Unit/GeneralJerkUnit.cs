/*
 * Describes a jerk unit that can be linear (metres and their multiples, inches or feet per cubed
 * second) or angular (radians or degrees per cubed second), held as one GeneralJerkUnitEnum value
 * in the GenericUnit base. One static table, unitDef, gives every member a symbol, factor and unit
 * system, and both the uint setter and the static conversion helpers read it. ConvertFromTo looks
 * up the two definitions through GetFactorAndOffset and passes the resulting pair to the inherited
 * CalcConversion, for either a scalar or a Vector. Four switch helpers translate members to and
 * from the separate LinearJerkUnit and AngularJerkUnit enums, throwing for any member the other
 * side lacks.
 */
using Privalix.TcDriveCommon.LinAlg;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Privalix.TcDriveCommon.Unit
{
    [Serializable]
    public class GeneralJerkUnit : GenericUnit<GeneralJerkUnit.GeneralJerkUnitEnum>
    {
        /// <summary>
        /// Members take implicit values 0 to 8 in declared order, and unitDef holds exactly one
        /// entry per member; UnitEnumByUint and the Enum_ constants depend on that numbering, so
        /// adding or reordering members changes the uint each member maps to and needs a matching
        /// table entry.
        /// </summary>
        public enum GeneralJerkUnitEnum : uint
        {
            metersPerCubedSeconds,
            decimeterPerCubedSeconds,
            centimeterPerCubedSeconds,
            millimeterPerCubedSeconds,
            kilometerPerCubedSeconds,
            inchPerCubedSeconds,
            feetPerCubedSeconds,
            radiansPerCubedSeconds,
            degPerCubedSecond,
        }

        /// <summary>
        /// Each constant is the numeric value of one enum member, the same number UnitEnumByUint
        /// returns, e.g. Enum_degPerCubedSecond is 8.
        /// </summary>
        public const uint Enum_metersPerCubedSeconds = (uint)GeneralJerkUnitEnum.metersPerCubedSeconds;
        public const uint Enum_decimeterPerCubedSeconds = (uint)GeneralJerkUnitEnum.decimeterPerCubedSeconds;
        public const uint Enum_centimeterPerCubedSeconds = (uint)GeneralJerkUnitEnum.centimeterPerCubedSeconds;
        public const uint Enum_millimeterPerCubedSeconds = (uint)GeneralJerkUnitEnum.millimeterPerCubedSeconds;
        public const uint Enum_kilometerPerCubedSeconds = (uint)GeneralJerkUnitEnum.kilometerPerCubedSeconds;
        public const uint Enum_inchPerCubedSeconds = (uint)GeneralJerkUnitEnum.inchPerCubedSeconds;
        public const uint Enum_feetPerCubedSeconds = (uint)GeneralJerkUnitEnum.feetPerCubedSeconds;
        public const uint Enum_radiansPerCubedSeconds = (uint)GeneralJerkUnitEnum.radiansPerCubedSeconds;
        public const uint Enum_degPerCubedSecond = (uint)GeneralJerkUnitEnum.degPerCubedSecond;


        /// <summary>
        /// Without an argument the unit starts at metersPerCubedSeconds, the table entry whose
        /// factor is 1.0.
        /// </summary>
        public GeneralJerkUnit() : base(GeneralJerkUnitEnum.metersPerCubedSeconds)
        { }

        public GeneralJerkUnit(GeneralJerkUnitEnum x) : base(x)
        { }

        /// <summary>
        /// Passes x on to the base constructor, which Clone relies on to produce an instance with
        /// the same unit.
        /// </summary>
        public GeneralJerkUnit(GeneralJerkUnit x) : base(x)
        { }

        public override Unit Clone()
        {
            return new GeneralJerkUnit(this);
        }

        /// <summary>
        /// Ignores the current unit and returns a fresh instance set to metersPerCubedSeconds.
        /// </summary>
        public override Unit CloneBaseUnit()
        {
            return new GeneralJerkUnit();
        }

        public override uint UnitEnumByUint
        {
            get
            {
                return (uint)UnitEnum;
            }
            set
            {
                // Out-of-range numbers are ignored without error and the current unit stays: with
                // nine table entries, 8 selects degPerCubedSecond while 9 does nothing. The bound
                // is the table size, so the check matches the enum only while its values run
                // contiguously from zero.
                if (value < unitDef.Count && value >= 0)
                    this.UnitEnum = (GeneralJerkUnitEnum)value;
            }
        }

        /// <summary>
        /// Both overloads fill two locals from GetFactorAndOffset and pass them straight to the
        /// inherited CalcConversion; the Vector overload applies the same pair to the whole vector,
        /// so every component shares one source and one target unit.
        /// </summary>
        public static double ConvertFromTo(double value, GeneralJerkUnitEnum from, GeneralJerkUnitEnum to)
        {
            double mult, offset;
            GetFactorAndOffset(from, to, out offset, out mult);
            return CalcConversion(value, mult, offset);
        }

        public static Vector ConvertFromTo(Vector value, GeneralJerkUnitEnum from, GeneralJerkUnitEnum to)
        {
            double mult, offset;
            GetFactorAndOffset(from, to, out offset, out mult);
            return CalcConversion(value, mult, offset);
        }

        /// <summary>
        /// Indexes unitDef with both members, so a value with no table entry raises the
        /// dictionary's KeyNotFoundException, then defers to the inherited overload that works on
        /// two UnitDefinition objects.
        /// </summary>
        public static void GetFactorAndOffset(GeneralJerkUnitEnum from, GeneralJerkUnitEnum to, out double factor, out double offset)
        {
            GetFactorAndOffset(unitDef[from], unitDef[to], out factor, out offset);
        }

        /// <summary>
        /// Matches by member rather than by number, so the two enums need not share ordering; only
        /// the seven linear members are mapped and any other value falls through to the exception,
        /// whose message names the value.
        /// </summary>
        public static GeneralJerkUnitEnum ConvLinearJerkUnit2GeneralJerkUnitEnum(LinearJerkUnit.LinearJerkUnitEnum x)
        {
            switch (x)
            {
                case LinearJerkUnit.LinearJerkUnitEnum.metersPerCubedSeconds: return GeneralJerkUnitEnum.metersPerCubedSeconds;
                case LinearJerkUnit.LinearJerkUnitEnum.decimeterPerCubedSeconds: return GeneralJerkUnitEnum.decimeterPerCubedSeconds;
                case LinearJerkUnit.LinearJerkUnitEnum.centimeterPerCubedSeconds: return GeneralJerkUnitEnum.centimeterPerCubedSeconds;
                case LinearJerkUnit.LinearJerkUnitEnum.millimeterPerCubedSeconds: return GeneralJerkUnitEnum.millimeterPerCubedSeconds;
                case LinearJerkUnit.LinearJerkUnitEnum.kilometerPerCubedSeconds: return GeneralJerkUnitEnum.kilometerPerCubedSeconds;
                case LinearJerkUnit.LinearJerkUnitEnum.inchPerCubedSeconds: return GeneralJerkUnitEnum.inchPerCubedSeconds;
                case LinearJerkUnit.LinearJerkUnitEnum.feetPerCubedSeconds: return GeneralJerkUnitEnum.feetPerCubedSeconds;
            }
            throw new NotImplementedException("Do not have conversion from " + x.ToString() + " of type LinearJerkUnit to GeneralJerkUnitEnum");
        }

        /// <summary>
        /// Inverse of the mapping above; radiansPerCubedSeconds or degPerCubedSecond reach the
        /// throw.
        /// </summary>
        public static LinearJerkUnit.LinearJerkUnitEnum ConvGeneralJerkUnit2LinearJerkUnitEnum(GeneralJerkUnitEnum x)
        {
            switch (x)
            {
                case GeneralJerkUnitEnum.metersPerCubedSeconds: return LinearJerkUnit.LinearJerkUnitEnum.metersPerCubedSeconds;
                case GeneralJerkUnitEnum.decimeterPerCubedSeconds: return LinearJerkUnit.LinearJerkUnitEnum.decimeterPerCubedSeconds;
                case GeneralJerkUnitEnum.centimeterPerCubedSeconds: return LinearJerkUnit.LinearJerkUnitEnum.centimeterPerCubedSeconds;
                case GeneralJerkUnitEnum.millimeterPerCubedSeconds: return LinearJerkUnit.LinearJerkUnitEnum.millimeterPerCubedSeconds;
                case GeneralJerkUnitEnum.kilometerPerCubedSeconds: return LinearJerkUnit.LinearJerkUnitEnum.kilometerPerCubedSeconds;
                case GeneralJerkUnitEnum.inchPerCubedSeconds: return LinearJerkUnit.LinearJerkUnitEnum.inchPerCubedSeconds;
                case GeneralJerkUnitEnum.feetPerCubedSeconds: return LinearJerkUnit.LinearJerkUnitEnum.feetPerCubedSeconds;
            }
            throw new NotImplementedException("Do not have conversion from " + x.ToString() + " of type GeneralJerkUnit to LinearJerkUnitEnum");
        }

        /// <summary>
        /// Only radians and degrees per cubed second are mapped; any other AngularJerkUnitEnum
        /// value throws NotImplementedException.
        /// </summary>
        public static GeneralJerkUnitEnum ConvAngularJerkUnit2GeneralJerkUnitEnum(AngularJerkUnit.AngularJerkUnitEnum x)
        {
            switch (x)
            {
                case AngularJerkUnit.AngularJerkUnitEnum.radiansPerCubedSeconds: return GeneralJerkUnitEnum.radiansPerCubedSeconds;
                case AngularJerkUnit.AngularJerkUnitEnum.degPerCubedSecond: return GeneralJerkUnitEnum.degPerCubedSecond;
            }
            throw new NotImplementedException("Do not have conversion from " + x.ToString() + " of type AngularJerkUnit to GeneralJerkUnitEnum");
        }

        /// <summary>
        /// Linear members such as metersPerCubedSeconds have no angular counterpart and reach the
        /// throw.
        /// </summary>
        public static AngularJerkUnit.AngularJerkUnitEnum ConvGeneralJerkUnit2AngularJerkUnitEnum(GeneralJerkUnitEnum x)
        {
            switch (x)
            {
                case GeneralJerkUnitEnum.radiansPerCubedSeconds: return AngularJerkUnit.AngularJerkUnitEnum.radiansPerCubedSeconds;
                case GeneralJerkUnitEnum.degPerCubedSecond: return AngularJerkUnit.AngularJerkUnitEnum.degPerCubedSecond;
            }
            throw new NotImplementedException("Do not have conversion from " + x.ToString() + " of type GeneralJerkUnit to AngularJerkUnitEnum");
        }

        /// <summary>
        /// Factors are base units per listed unit: feet use 0.0254*12 = 0.3048 m/s³ and degrees use
        /// π/180 ≈ 0.017453 rad/s³. Linear and angular members share one table, with metres and
        /// radians both at factor 1, so nothing here keeps ConvertFromTo from mixing the two kinds.
        /// The fourth argument is 0 in every entry and the final flag is false only for rad/s³.
        /// </summary>
        static readonly Dictionary<GeneralJerkUnitEnum, UnitDefinition> unitDef =
           new Dictionary<GeneralJerkUnitEnum, UnitDefinition>
            {
              { GeneralJerkUnitEnum.metersPerCubedSeconds, new UnitDefinition("m/s³",1.0,  UnitSystem.SI_UNIT,0,true) },
              { GeneralJerkUnitEnum.decimeterPerCubedSeconds, new UnitDefinition("dm/s³",1.0/10,  UnitSystem.SI_UNIT,0,true) },
              { GeneralJerkUnitEnum.centimeterPerCubedSeconds, new UnitDefinition("cm/s³",1.0/100,  UnitSystem.SI_UNIT,0,true) },
              { GeneralJerkUnitEnum.millimeterPerCubedSeconds, new UnitDefinition("mm/s³",1.0/1000,  UnitSystem.SI_UNIT,0,true) },
              { GeneralJerkUnitEnum.kilometerPerCubedSeconds, new UnitDefinition("km/s³",1000.0,  UnitSystem.SI_UNIT,0,true) },
              { GeneralJerkUnitEnum.inchPerCubedSeconds, new UnitDefinition("in/s³",0.0254,  UnitSystem.US_UNIT,0,true) },
              { GeneralJerkUnitEnum.feetPerCubedSeconds, new UnitDefinition("ft/s³",0.0254*12,  UnitSystem.US_UNIT,0,true) },
              { GeneralJerkUnitEnum.radiansPerCubedSeconds, new UnitDefinition("rad/s³",  1,  UnitSystem.ALL,0, false) },
              { GeneralJerkUnitEnum.degPerCubedSecond, new UnitDefinition("°/s³",  System.Math.PI/180,  UnitSystem.ALL,0,true) },
            };

        internal static readonly UnitSIDefinition unitSIDef = new UnitSIDefinition(0, 0, 0, 0, 0, 0, 0, 0);

        /// <summary>
        /// Hands the static table to GenericUnit so inherited code sees the same definitions as the
        /// static helpers.
        /// </summary>
        protected override Dictionary<GeneralJerkUnitEnum, UnitDefinition> UnitDic => unitDef;

        /// <summary>
        /// Reading this property always throws NotImplementedException, so callers must not ask a
        /// GeneralJerkUnit for its SI definition.
        /// </summary>
        public override UnitSIDefinition SIDefinition
        {
            get
            {
                throw new NotImplementedException("");
            }
        }

    }
}
