/*
 * Describes a unit that can be a plain mass (kilogram, gram, milligram, tonne, ounce, pound, short
 * ton) or a mass moment of inertia (kilogram or gram times a squared metre, centimetre or
 * millimetre, and ounce or pound times squared inch or feet), held as one GeneralMassUnitEnum
 * value in the GenericUnit base. The static unitDef table gives each member a symbol, factor and
 * unit system; the uint setter checks against its size, and GetFactorAndOffset and both
 * ConvertFromTo overloads read factors from it before calling the inherited CalcConversion. Four
 * switch helpers map members to and from the narrower MassUnit and InertiaUnit enums and throw for
 * members of the other kind.
 */
using Privalix.TcDriveCommon.LinAlg;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Privalix.TcDriveCommon.Unit
{
    [Serializable]
    public class GeneralMassUnit : GenericUnit<GeneralMassUnit.GeneralMassUnitEnum>
    {
        /// <summary>
        /// Values are implicit, 0 for kilogram through 14 for poundSquareFeet; the first seven are
        /// plain masses and the last eight inertia units, and unitDef must keep one entry per
        /// member for the uint range check to line up.
        /// </summary>
        public enum GeneralMassUnitEnum : uint
        {
            kilogram,
            gram,
            milligram,
            tonne,
            ounce,
            pound,
            shortTon,
            kilogramSquareMeter,
            kilogramSquareCentimeter,
            kilogramSquareMillimeter,
            gramSquareMeter,
            gramSquareCentimeter,
            ounceSquareInch,
            poundSquareInch,
            poundSquareFeet
        }

        /// <summary>
        /// Numeric forms of the enum members, equal to what UnitEnumByUint returns, e.g.
        /// Enum_kilogramSquareMeter is 7.
        /// </summary>
        public const uint Enum_kilogram = (uint)GeneralMassUnitEnum.kilogram;
        public const uint Enum_gram = (uint)GeneralMassUnitEnum.gram;
        public const uint Enum_milligram = (uint)GeneralMassUnitEnum.milligram;
        public const uint Enum_tonne = (uint)GeneralMassUnitEnum.tonne;
        public const uint Enum_ounce = (uint)GeneralMassUnitEnum.ounce;
        public const uint Enum_pound = (uint)GeneralMassUnitEnum.pound;
        public const uint Enum_shortTon = (uint)GeneralMassUnitEnum.shortTon;
        public const uint Enum_kilogramSquareMeter = (uint)GeneralMassUnitEnum.kilogramSquareMeter;
        public const uint Enum_kilogramSquareCentimeter = (uint)GeneralMassUnitEnum.kilogramSquareCentimeter;
        public const uint Enum_kilogramSquareMillimeter = (uint)GeneralMassUnitEnum.kilogramSquareMillimeter;
        public const uint Enum_gramSquareMeter = (uint)GeneralMassUnitEnum.gramSquareMeter;
        public const uint Enum_gramSquareCentimeter = (uint)GeneralMassUnitEnum.gramSquareCentimeter;
        public const uint Enum_ounceSquareInch = (uint)GeneralMassUnitEnum.ounceSquareInch;
        public const uint Enum_poundSquareInch = (uint)GeneralMassUnitEnum.poundSquareInch;
        public const uint Enum_poundSquareFeet = (uint)GeneralMassUnitEnum.poundSquareFeet;

        /// <summary>
        /// The default unit is kilogram, whose factor is 1.0.
        /// </summary>
        public GeneralMassUnit() : base(GeneralMassUnitEnum.kilogram)
        { }

        public GeneralMassUnit(GeneralMassUnitEnum x) : base(x)
        { }

        /// <summary>
        /// Passes x on to the base constructor, which Clone relies on to produce an instance with
        /// the same unit.
        /// </summary>
        public GeneralMassUnit(GeneralMassUnit x) : base(x)
        { }

        public override Unit Clone()
        {
            return new GeneralMassUnit(this);
        }

        /// <summary>
        /// Returns a kilogram instance whatever unit this one holds, even when it holds an inertia
        /// unit, whose factor-1 member is kilogramSquareMeter instead.
        /// </summary>
        public override Unit CloneBaseUnit()
        {
            return new GeneralMassUnit();
        }

        public override uint UnitEnumByUint
        {
            get
            {
                return (uint)UnitEnum;
            }
            set
            {
                // Values of 15 or more are dropped without error and the current unit stays; 14
                // selects poundSquareFeet.
                if (value < unitDef.Count && value >= 0)
                    this.UnitEnum = (GeneralMassUnitEnum)value;
            }
        }

        /// <summary>
        /// Both overloads fill two locals from GetFactorAndOffset and pass them directly to the
        /// inherited CalcConversion; the Vector overload uses one pair for every component.
        /// </summary>
        public static double ConvertFromTo(double value, GeneralMassUnitEnum from, GeneralMassUnitEnum to)
        {
            double mult, offset;
            GetFactorAndOffset(from, to, out offset, out mult);
            return CalcConversion(value, mult, offset);
        }

        public static Vector ConvertFromTo(Vector value, GeneralMassUnitEnum from, GeneralMassUnitEnum to)
        {
            double mult, offset;
            GetFactorAndOffset(from, to, out offset, out mult);
            return CalcConversion(value, mult, offset);
        }

        /// <summary>
        /// Indexes unitDef with both members, so a value with no table entry raises the
        /// dictionary's KeyNotFoundException, before deferring to the inherited overload that takes
        /// two UnitDefinition objects.
        /// </summary>
        public static void GetFactorAndOffset(GeneralMassUnitEnum from, GeneralMassUnitEnum to, out double factor, out double offset)
        {
            GetFactorAndOffset(unitDef[from], unitDef[to], out factor, out offset);
        }

        /// <summary>
        /// Only the seven plain mass members are mapped, by member and not by number, so the two
        /// enums need not share ordering; anything else throws NotImplementedException with the
        /// value's name in the message.
        /// </summary>
        public static GeneralMassUnitEnum ConvMassUnit2GeneralMassUnitEnum(MassUnit.MassUnitEnum x)
        {
            switch (x)
            {
                case MassUnit.MassUnitEnum.kilogram: return GeneralMassUnitEnum.kilogram;
                case MassUnit.MassUnitEnum.gram: return GeneralMassUnitEnum.gram;
                case MassUnit.MassUnitEnum.milligram: return GeneralMassUnitEnum.milligram;
                case MassUnit.MassUnitEnum.tonne: return GeneralMassUnitEnum.tonne;
                case MassUnit.MassUnitEnum.ounce: return GeneralMassUnitEnum.ounce;
                case MassUnit.MassUnitEnum.pound: return GeneralMassUnitEnum.pound;
                case MassUnit.MassUnitEnum.shortTon: return GeneralMassUnitEnum.shortTon;
            }
            throw new NotImplementedException("Do not have conversion from " + x.ToString() + " of type MassUnit to GeneralMassUnitEnum");
        }

        /// <summary>
        /// Inverse of the mapping above; an inertia member such as kilogramSquareMeter reaches the
        /// throw.
        /// </summary>
        public static MassUnit.MassUnitEnum ConvGeneralMassUnit2MassUnitEnum(GeneralMassUnitEnum x)
        {
            switch (x)
            {
                case GeneralMassUnitEnum.kilogram: return MassUnit.MassUnitEnum.kilogram;
                case GeneralMassUnitEnum.gram: return MassUnit.MassUnitEnum.gram;
                case GeneralMassUnitEnum.milligram: return MassUnit.MassUnitEnum.milligram;
                case GeneralMassUnitEnum.tonne: return MassUnit.MassUnitEnum.tonne;
                case GeneralMassUnitEnum.ounce: return MassUnit.MassUnitEnum.ounce;
                case GeneralMassUnitEnum.pound: return MassUnit.MassUnitEnum.pound;
                case GeneralMassUnitEnum.shortTon: return MassUnit.MassUnitEnum.shortTon;
            }
            throw new NotImplementedException("Do not have conversion from " + x.ToString() + " of type GeneralMassUnit to MassUnitEnum");
        }

        /// <summary>
        /// Maps the eight inertia members one to one; any other InertiaUnitEnum value throws.
        /// </summary>
        public static GeneralMassUnitEnum ConvInertiaUnit2GeneralMassUnitEnum(InertiaUnit.InertiaUnitEnum x)
        {
            switch (x)
            {
                case InertiaUnit.InertiaUnitEnum.kilogramSquareMeter: return GeneralMassUnitEnum.kilogramSquareMeter;
                case InertiaUnit.InertiaUnitEnum.kilogramSquareCentimeter: return GeneralMassUnitEnum.kilogramSquareCentimeter;
                case InertiaUnit.InertiaUnitEnum.kilogramSquareMillimeter: return GeneralMassUnitEnum.kilogramSquareMillimeter;
                case InertiaUnit.InertiaUnitEnum.gramSquareMeter: return GeneralMassUnitEnum.gramSquareMeter;
                case InertiaUnit.InertiaUnitEnum.gramSquareCentimeter: return GeneralMassUnitEnum.gramSquareCentimeter;
                case InertiaUnit.InertiaUnitEnum.ounceSquareInch: return GeneralMassUnitEnum.ounceSquareInch;
                case InertiaUnit.InertiaUnitEnum.poundSquareInch: return GeneralMassUnitEnum.poundSquareInch;
                case InertiaUnit.InertiaUnitEnum.poundSquareFeet: return GeneralMassUnitEnum.poundSquareFeet;
            }
            throw new NotImplementedException("Do not have conversion from " + x.ToString() + " of type InertiaUnit to GeneralMassUnitEnum");
        }

        /// <summary>
        /// Plain masses such as kilogram or pound have no InertiaUnitEnum counterpart and reach the
        /// throw.
        /// </summary>
        public static InertiaUnit.InertiaUnitEnum ConvGeneralMassUnit2InertiaUnitEnum(GeneralMassUnitEnum x)
        {
            switch (x)
            {
                case GeneralMassUnitEnum.kilogramSquareMeter: return InertiaUnit.InertiaUnitEnum.kilogramSquareMeter;
                case GeneralMassUnitEnum.kilogramSquareCentimeter: return InertiaUnit.InertiaUnitEnum.kilogramSquareCentimeter;
                case GeneralMassUnitEnum.kilogramSquareMillimeter: return InertiaUnit.InertiaUnitEnum.kilogramSquareMillimeter;
                case GeneralMassUnitEnum.gramSquareMeter: return InertiaUnit.InertiaUnitEnum.gramSquareMeter;
                case GeneralMassUnitEnum.gramSquareCentimeter: return InertiaUnit.InertiaUnitEnum.gramSquareCentimeter;
                case GeneralMassUnitEnum.ounceSquareInch: return InertiaUnit.InertiaUnitEnum.ounceSquareInch;
                case GeneralMassUnitEnum.poundSquareInch: return InertiaUnit.InertiaUnitEnum.poundSquareInch;
                case GeneralMassUnitEnum.poundSquareFeet: return InertiaUnit.InertiaUnitEnum.poundSquareFeet;
            }
            throw new NotImplementedException("Do not have conversion from " + x.ToString() + " of type GeneralMassUnit to InertiaUnitEnum");
        }

        /// <summary>
        /// Factors are kilograms per mass unit or kg·m² per inertia unit, and derived entries are
        /// written as products: shortTon is 2000 × 0.45359237 = 907.18474, gcm² is 1e-3 kg × 1e-4
        /// m² = 1e-7, and lbft² is 0.45359237 × (12 × 0.0254)² ≈ 0.04214. kilogram and
        /// kilogramSquareMeter both have factor 1.0, so the table itself does not keep
        /// ConvertFromTo from pairing a mass with an inertia unit. The fourth argument is 0 in
        /// every entry and the final flag is false for kgmm², gm² and gcm² only.
        /// </summary>
        static readonly Dictionary<GeneralMassUnitEnum, UnitDefinition> unitDef =
           new Dictionary<GeneralMassUnitEnum, UnitDefinition>
            {
              { GeneralMassUnitEnum.kilogram, new UnitDefinition("kg",1.0, UnitSystem.SI_UNIT, 0, true) },
              { GeneralMassUnitEnum.gram, new UnitDefinition("g",1.0/1000, UnitSystem.SI_UNIT, 0, true) },
              { GeneralMassUnitEnum.milligram, new UnitDefinition("mg",1.0/1000000, UnitSystem.SI_UNIT, 0, true) },
              { GeneralMassUnitEnum.tonne, new UnitDefinition("t",1000.0, UnitSystem.SI_UNIT, 0, true) },
              { GeneralMassUnitEnum.ounce, new UnitDefinition("oz", 0.0283495231250, UnitSystem.US_UNIT, 0, true) },
              { GeneralMassUnitEnum.pound, new UnitDefinition("lb", 0.45359237,  UnitSystem.US_UNIT, 0, true) },
              { GeneralMassUnitEnum.shortTon, new UnitDefinition("ton",  907.18474, UnitSystem.US_UNIT, 0, true) },
              { GeneralMassUnitEnum.kilogramSquareMeter, new UnitDefinition("kgm²", 1.0, UnitSystem.SI_UNIT, 0, true) },
              { GeneralMassUnitEnum.kilogramSquareCentimeter, new UnitDefinition("kgcm²", 1.0/10000, UnitSystem.SI_UNIT, 0, true) },
              { GeneralMassUnitEnum.kilogramSquareMillimeter, new UnitDefinition("kgmm²", 1.0/1000000, UnitSystem.SI_UNIT, 0, false) },
              { GeneralMassUnitEnum.gramSquareMeter, new UnitDefinition("gm²", 1.0/1000, UnitSystem.SI_UNIT, 0, false) },
              { GeneralMassUnitEnum.gramSquareCentimeter, new UnitDefinition("gcm²", 1.0/10000000, UnitSystem.SI_UNIT, 0, false) },
              { GeneralMassUnitEnum.ounceSquareInch, new UnitDefinition("ozin²", 0.028349523125*0.0254*0.0254, UnitSystem.US_UNIT, 0, true) },
              { GeneralMassUnitEnum.poundSquareInch, new UnitDefinition("lbin²", 0.45359237*0.0254*0.0254,  UnitSystem.US_UNIT, 0, true) },
              { GeneralMassUnitEnum.poundSquareFeet, new UnitDefinition("lbft²",  0.45359237*12*0.0254*12*0.0254, UnitSystem.US_UNIT, 0, true) },
            };

        internal static readonly UnitSIDefinition unitSIDef = new UnitSIDefinition(0, 0, 0, 0, 0, 0, 0, 0);

        /// <summary>
        /// Hands the static table to GenericUnit so inherited code sees the same definitions as the
        /// static helpers.
        /// </summary>
        protected override Dictionary<GeneralMassUnitEnum, UnitDefinition> UnitDic => unitDef;

        /// <summary>
        /// Reading this property always throws NotImplementedException, so callers must not ask a
        /// GeneralMassUnit for its SI definition.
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
