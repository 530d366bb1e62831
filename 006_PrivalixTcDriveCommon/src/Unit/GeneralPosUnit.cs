/*
 * Holds length and angle units in one enum and one conversion table, scaled against meter and
 * radian respectively, both with factor 1.0. Four static switch methods translate members to and
 * from DistanceUnit.DistanceUnitEnum and AngleUnit.AngleUnitEnum by name, and they throw for
 * members of the other kind. The instance members follow the same GenericUnit pattern as the other
 * unit classes, except that SIDefinition throws instead of returning exponents. Static
 * ConvertFromTo and GetFactorAndOffset work from the shared table without an instance.
 */
using System;
using System.Collections.Generic;

namespace Privalix.TcDriveCommon.Unit
{
    /// <summary>
    /// Unit for general length and angle conversion. 
    /// Intended for defining the unit of a axis specific position unit to be used.
    /// - Can not make conversion to SI-Units.
    /// - Factor and offset to combine DistanceUnit and AngleUnit into a single GeneralPosUnit.
    /// - Replacement of the custom DistanceUnitEnum diretz by GeneralUnitEnum.
    /// </summary>
    [Serializable]
    public class GeneralPosUnit : GenericUnit<GeneralPosUnit.GeneralPosUnitEnum>
    {
        /// <summary>
        /// Members 0 to 11 are lengths and 12 to 16 are angles. The numbers come from the Enum_
        /// constants and must stay gap-free from 0 for UnitEnumByUint's range check to cover every
        /// member.
        /// </summary>
        public enum GeneralPosUnitEnum : uint
        {
            meter = Enum_meter,
            decimeter = Enum_decimeter,
            centimeter = Enum_centimeter,
            millimeter = Enum_millimeter,
            micrometer = Enum_micrometer,
            kilometer = Enum_kilometer,
            inch = Enum_inch,
            thousandths = Enum_thousandths,
            feet = Enum_feet,
            yard = Enum_yard,
            mile = Enum_mile,
            nanometer = Enum_nanometer,
            radians = Enum_radians,
            degree = Enum_degree,
            fullrotations = Enum_fullrotations,
            arcmin = Enum_arcmin,
            arcsec = Enum_arcsec,
        }

        /// <summary>
        /// These constants fix the enum numbering. Inserting a member in the middle shifts every
        /// stored integer that UnitEnumByUint reads back.
        /// </summary>
        public const UInt32 Enum_meter = 0;
        public const UInt32 Enum_decimeter = 1;
        public const UInt32 Enum_centimeter = 2;
        public const UInt32 Enum_millimeter = 3;
        public const UInt32 Enum_micrometer = 4;
        public const UInt32 Enum_kilometer = 5;
        public const UInt32 Enum_inch = 6;
        public const UInt32 Enum_thousandths = 7;
        public const UInt32 Enum_feet = 8;
        public const UInt32 Enum_yard = 9;
        public const UInt32 Enum_mile = 10;
        public const UInt32 Enum_nanometer = 11;
        public const UInt32 Enum_radians = 12;
        public const UInt32 Enum_degree = 13;
        public const UInt32 Enum_fullrotations = 14;
        public const UInt32 Enum_arcmin = 15;
        public const UInt32 Enum_arcsec = 16;

        /// <summary>
        /// Lengths are given in meters and angles in radians. For example, a foot is 12 × 0.0254 =
        /// 0.3048 m and a mile is 63360 × 0.0254 ≈ 1609.344 m. A degree is 2π/360 ≈ 0.017453 rad,
        /// and an arc second is that divided by 3600, ≈ 4.848e-6 rad. Some rows pass an extra 0 and
        /// a boolean, while others leave them out.
        /// </summary>
        private static readonly Dictionary<GeneralPosUnit.GeneralPosUnitEnum, UnitDefinition> unitDef =
            new Dictionary<GeneralPosUnit.GeneralPosUnitEnum, UnitDefinition>
            {
                {GeneralPosUnitEnum.meter     , new UnitDefinition( "m" ,
                                                                1.0, UnitSystem.SI_UNIT)},

                {GeneralPosUnitEnum.decimeter     ,new UnitDefinition( "dm",
                                                                1.0 * 0.1, UnitSystem.SI_UNIT, 0, false)},
                {GeneralPosUnitEnum.centimeter     ,new UnitDefinition( "cm" ,
                                                                1.0 * 0.01, UnitSystem.SI_UNIT, 0, false)},
                {GeneralPosUnitEnum.millimeter     ,new UnitDefinition( "mm" ,
                                                                1.0 * 0.001, UnitSystem.SI_UNIT)},
                {GeneralPosUnitEnum.micrometer     ,new UnitDefinition( "μm" ,
                                                                1.0 * 0.000001, UnitSystem.SI_UNIT)},
                {GeneralPosUnitEnum.kilometer     ,new UnitDefinition( "km" ,
                                                                1.0 * 1000.00, UnitSystem.SI_UNIT)},
                {GeneralPosUnitEnum.inch     , new UnitDefinition( "in" ,
                                                                1.0 * 0.0254, UnitSystem.US_UNIT)},

                {GeneralPosUnitEnum.thousandths     ,new UnitDefinition( "thou" ,
                                                                1.0 * 0.001 * 0.0254, UnitSystem.US_UNIT)},
                {GeneralPosUnitEnum.feet     ,new UnitDefinition( "ft" ,
                                                                12.0 * 0.0254, UnitSystem.US_UNIT)},
                {GeneralPosUnitEnum.yard     ,new UnitDefinition( "yd" ,
                                                                36.0 * 0.0254, UnitSystem.US_UNIT)},
                {GeneralPosUnitEnum.mile     ,new UnitDefinition( "mile" ,
                                                                63360.0 * 0.0254, UnitSystem.US_UNIT)},
                {GeneralPosUnitEnum.nanometer     ,new UnitDefinition( "nm" ,
                                                                1E-6 * 1E-3, UnitSystem.SI_UNIT,0, false)},
                {GeneralPosUnitEnum.radians     , new UnitDefinition( "rad" ,
                                                                1.0, UnitSystem.ALL,0, false)},

                {GeneralPosUnitEnum.degree     ,new UnitDefinition( "°" ,
                                                                (2.0*Math.PI) / 360.0, UnitSystem.ALL)},
                {GeneralPosUnitEnum.fullrotations     ,new UnitDefinition( "rev" ,
                                                                (2.0 * Math.PI) , UnitSystem.ALL)},
                {GeneralPosUnitEnum.arcmin ,new UnitDefinition( "'" ,
                                                                ((2.0*Math.PI) / 360.0)/60.0, UnitSystem.ALL, 0, true)},
                {GeneralPosUnitEnum.arcsec ,new UnitDefinition( "\"" ,
                                                                ((2.0*Math.PI) / 360.0)/60.0/60.0, UnitSystem.ALL, 0, true)}
            };
        /// <summary>
        /// Maps by member name rather than casting the number, so it does not depend on how
        /// DistanceUnitEnum is numbered. The twelve cases cover the same-named length members, and
        /// any other value throws NotImplementedException with the value's name in the message.
        /// </summary>
        public static GeneralPosUnitEnum ConvDistanceUnit2GeneralPosUnitEnum(DistanceUnit.DistanceUnitEnum x)
        {
            switch (x)
            {
                case DistanceUnit.DistanceUnitEnum.meter: return GeneralPosUnit.GeneralPosUnitEnum.meter;
                case DistanceUnit.DistanceUnitEnum.decimeter: return GeneralPosUnit.GeneralPosUnitEnum.decimeter;
                case DistanceUnit.DistanceUnitEnum.centimeter: return GeneralPosUnit.GeneralPosUnitEnum.centimeter;
                case DistanceUnit.DistanceUnitEnum.millimeter: return GeneralPosUnit.GeneralPosUnitEnum.millimeter;
                case DistanceUnit.DistanceUnitEnum.micrometer: return GeneralPosUnit.GeneralPosUnitEnum.micrometer;
                case DistanceUnit.DistanceUnitEnum.kilometer: return GeneralPosUnit.GeneralPosUnitEnum.kilometer;
                case DistanceUnit.DistanceUnitEnum.inch: return GeneralPosUnit.GeneralPosUnitEnum.inch;
                case DistanceUnit.DistanceUnitEnum.thousandths: return GeneralPosUnit.GeneralPosUnitEnum.thousandths;
                case DistanceUnit.DistanceUnitEnum.feet: return GeneralPosUnit.GeneralPosUnitEnum.feet;
                case DistanceUnit.DistanceUnitEnum.yard: return GeneralPosUnit.GeneralPosUnitEnum.yard;
                case DistanceUnit.DistanceUnitEnum.mile: return GeneralPosUnit.GeneralPosUnitEnum.mile;
                case DistanceUnit.DistanceUnitEnum.nanometer: return GeneralPosUnit.GeneralPosUnitEnum.nanometer;
                default: throw new NotImplementedException("Do not have conversion from " + x.ToString() + " of type DistanceUnit to GeneralPosUnitEnum");

            }
        }
        /// <summary>
        /// Reverses ConvDistanceUnit2GeneralPosUnitEnum. Any angle member such as degree reaches
        /// the default and throws NotImplementedException, so callers must know the unit is a
        /// length before calling.
        /// </summary>
        public static DistanceUnit.DistanceUnitEnum ConvGeneralPosUnit2DistanceUnitEnum(GeneralPosUnit.GeneralPosUnitEnum x)
        {
            switch (x)
            {
                case GeneralPosUnit.GeneralPosUnitEnum.meter: return DistanceUnit.DistanceUnitEnum.meter;
                case GeneralPosUnit.GeneralPosUnitEnum.decimeter: return DistanceUnit.DistanceUnitEnum.decimeter;
                case GeneralPosUnit.GeneralPosUnitEnum.centimeter: return DistanceUnit.DistanceUnitEnum.centimeter;
                case GeneralPosUnit.GeneralPosUnitEnum.millimeter: return DistanceUnit.DistanceUnitEnum.millimeter;
                case GeneralPosUnit.GeneralPosUnitEnum.micrometer: return DistanceUnit.DistanceUnitEnum.micrometer;
                case GeneralPosUnit.GeneralPosUnitEnum.kilometer: return DistanceUnit.DistanceUnitEnum.kilometer;
                case GeneralPosUnit.GeneralPosUnitEnum.inch: return DistanceUnit.DistanceUnitEnum.inch;
                case GeneralPosUnit.GeneralPosUnitEnum.thousandths: return DistanceUnit.DistanceUnitEnum.thousandths;
                case GeneralPosUnit.GeneralPosUnitEnum.feet: return DistanceUnit.DistanceUnitEnum.feet;
                case GeneralPosUnit.GeneralPosUnitEnum.yard: return DistanceUnit.DistanceUnitEnum.yard;
                case GeneralPosUnit.GeneralPosUnitEnum.mile: return DistanceUnit.DistanceUnitEnum.mile;
                case GeneralPosUnit.GeneralPosUnitEnum.nanometer: return DistanceUnit.DistanceUnitEnum.nanometer;
                default: throw new NotImplementedException("Do not have conversion from " + x.ToString() + " of type GeneralPosUnit to DistanceUnitEnum");
            }
        }

        /// <summary>
        /// Five cases map radians, degree, fullrotations, arcmin and arcsec to the same-named
        /// members, numbered 12 to 16 here. Any other AngleUnitEnum value throws.
        /// </summary>
        public static GeneralPosUnit.GeneralPosUnitEnum ConvAngleUnit2GeneralPosUnitEnum(AngleUnit.AngleUnitEnum x)
        {
            switch (x)
            {
                case AngleUnit.AngleUnitEnum.radians: return GeneralPosUnit.GeneralPosUnitEnum.radians;
                case AngleUnit.AngleUnitEnum.degree: return GeneralPosUnit.GeneralPosUnitEnum.degree;
                case AngleUnit.AngleUnitEnum.fullrotations: return GeneralPosUnit.GeneralPosUnitEnum.fullrotations;
                case AngleUnit.AngleUnitEnum.arcmin: return GeneralPosUnit.GeneralPosUnitEnum.arcmin;
                case AngleUnit.AngleUnitEnum.arcsec: return GeneralPosUnit.GeneralPosUnitEnum.arcsec;
                default: throw new NotImplementedException("Do not have conversion from " + x.ToString() + " of type AngleUnit to GeneralPosUnitEnum");

            }
        }
        /// <summary>
        /// Only the five angle members convert; a length member such as millimeter throws
        /// NotImplementedException. This pair and the distance pair therefore split the enum
        /// between them, and no member converts both ways.
        /// </summary>
        public static AngleUnit.AngleUnitEnum ConvGeneralPosUnit2AngleUnitEnum(GeneralPosUnit.GeneralPosUnitEnum x)
        {
            switch (x)
            {

                case GeneralPosUnit.GeneralPosUnitEnum.radians: return AngleUnit.AngleUnitEnum.radians;
                case GeneralPosUnit.GeneralPosUnitEnum.degree: return AngleUnit.AngleUnitEnum.degree;
                case GeneralPosUnit.GeneralPosUnitEnum.fullrotations: return AngleUnit.AngleUnitEnum.fullrotations;
                case GeneralPosUnit.GeneralPosUnitEnum.arcmin: return AngleUnit.AngleUnitEnum.arcmin;
                case GeneralPosUnit.GeneralPosUnitEnum.arcsec: return AngleUnit.AngleUnitEnum.arcsec;
                default: throw new NotImplementedException("Do not have conversion from " + x.ToString() + " of type GeneralPosUnit to AngleUnitEnum");
            }
        }

        /// <summary>
        /// Returns the one static table shared by every GeneralPosUnit instance.
        /// </summary>
        protected override Dictionary<GeneralPosUnit.GeneralPosUnitEnum, UnitDefinition> UnitDic
        {
            get
            {
                return unitDef;
            }
        }
        /// <summary>
        /// All eight exponents are zero, and the SIDefinition getter below does not return this
        /// field.
        /// </summary>
        internal static readonly UnitSIDefinition unitSIDef =
        new UnitSIDefinition(0, 0, 0, 0, 0, 0, 0, 0);

        /// <summary>
        /// Throws NotImplementedException for every instance. Code that reads SIDefinition through
        /// the Unit base type must keep GeneralPosUnit away from that path or catch the exception.
        /// </summary>
        public override UnitSIDefinition SIDefinition
        {
            get
            {
                throw new NotImplementedException("");
            }
        }

        /// <summary>
        /// Defaults to meter, the length entry with factor 1.0.
        /// </summary>
        public GeneralPosUnit() : base(GeneralPosUnitEnum.meter)
        { }

        public GeneralPosUnit(GeneralPosUnitEnum x) : base(x)
        { }

        /// <summary>
        /// Copy constructor used by Clone so the copy keeps this instance's selected member.
        /// </summary>
        public GeneralPosUnit(GeneralPosUnit x) : base(x)
        { }
        public override Unit Clone()
        {
            return new GeneralPosUnit(this);
        }
        /// <summary>
        /// Returns a new meter instance even when this one holds an angle member, because the
        /// parameterless constructor selects meter. The radian entry is never returned here.
        /// </summary>
        public override Unit CloneBaseUnit()
        {
            return new GeneralPosUnit();
        }
        public override UInt32 UnitEnumByUint
        {
            get
            {
                return (UInt32)(this.UnitEnum);
            }
            set
            {
                // Accepts 0 to 16, because the first comparison can never fail for a UInt32. A
                // value of 17 or larger is dropped silently and the current member stays.
                if (value >= 0 & value < unitDef.Count)
                {
                    UnitEnum = (GeneralPosUnit.GeneralPosUnitEnum)value;
                }
            }
        }
        /// <summary>
        /// Scalar conversion between two members of this enum. It needs no instance and reads only
        /// the static table, then applies the base class's CalcConversion.
        /// </summary>
        public static double ConvertFromTo(double value,
            GeneralPosUnit.GeneralPosUnitEnum from,
            GeneralPosUnit.GeneralPosUnitEnum to)
        {
            double factor, offset;
            GetFactorAndOffset(from, to, out offset, out factor);
            return CalcConversion(value, factor, offset);
        }
        /// <summary>
        /// Vector overload with the same lookup. The factor and offset are computed once and handed
        /// with the vector to the base class's CalcConversion.
        /// </summary>
        public static Privalix.TcDriveCommon.LinAlg.Vector ConvertFromTo(Privalix.TcDriveCommon.LinAlg.Vector value,
            GeneralPosUnit.GeneralPosUnitEnum from,
            GeneralPosUnit.GeneralPosUnitEnum to)
        {
            double factor, offset;
            GetFactorAndOffset(from, to, out offset, out factor);
            return CalcConversion(value, factor, offset);
        }
        /// <summary>
        /// Both lookups go through the dictionary indexer. A number cast to GeneralPosUnitEnum
        /// outside 0 to 16 therefore throws KeyNotFoundException, whereas UnitEnumByUint ignores
        /// such a number.
        /// </summary>
        public static void GetFactorAndOffset(GeneralPosUnit.GeneralPosUnitEnum from,
            GeneralPosUnit.GeneralPosUnitEnum to,
            out double factor, out double offset)
        {
            GetFactorAndOffset(unitDef[from], unitDef[to], out factor, out offset);
        }
    }
}
