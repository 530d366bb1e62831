/*
 * Defines the length units as a GenericUnit specialization, with metric sizes from nanometer to
 * kilometer and US units from thou to mile. A static table gives each enum member a symbol, its
 * length in meters and a UnitSystem flag set. Metric entries are tagged SI_UNIT, and US entries
 * are tagged ALL | US_UNIT. The static ConvertFromTo overloads get both table entries through
 * GetFactorAndOffset and hand them to the inherited CalcConversion, for a single double or for
 * every element of a LinAlg.Vector. Instances carry one selected unit, which defaults to meter.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privalix.TcDriveCommon.Unit
{
    /// <summary>
    /// An instance stores only the chosen DistanceUnitEnum member. The table and the exponents are
    /// shared through static fields.
    /// </summary>
    [Serializable]
    public class DistanceUnit : GenericUnit<DistanceUnit.DistanceUnitEnum>
    {
        /// <summary>
        /// dimension:
        /// 
        ///     L
        ///     
        /// L = Length
        /// </summary>
        public enum DistanceUnitEnum : uint
        {
            meter = 0,
            decimeter = 1,
            centimeter = 2,
            millimeter = 3,
            micrometer = 4,
            kilometer = 5,
            inch = 6,
            thousandths = 7,
            feet = 8,
            yard = 9,
            mile = 10,
            /// <summary>
            /// Nanometer comes last with code 11 rather than next to micrometer. Because every
            /// member has an explicit value, position in the list does not affect the codes, but
            /// the table must still contain all twelve for the range check to work.
            /// </summary>
            nanometer = 11
        }
        /// <summary>
        /// dimension:
        /// 
        ///     L
        ///     
        /// L = Length
        /// </summary>
        public const UInt32 Enum_meter = (UInt32)DistanceUnitEnum.meter;       // 0x00000000   //ENUM_Meter
        public const UInt32 Enum_decimeter = (UInt32)DistanceUnitEnum.decimeter;       // 0x00000001   //ENUM_Decimeter
        public const UInt32 Enum_centimeter = (UInt32)DistanceUnitEnum.centimeter;       // 0x00000002   //ENUM_Centimeter
        public const UInt32 Enum_millimeter = (UInt32)DistanceUnitEnum.millimeter;       // 0x00000003   //ENUM_Millimeter
        public const UInt32 Enum_micrometer = (UInt32)DistanceUnitEnum.micrometer;       // 0x00000004   //ENUM_Micrometer
        public const UInt32 Enum_kilometer = (UInt32)DistanceUnitEnum.kilometer;       // 0x00000005(5) ENUM_kilometer
        public const UInt32 Enum_inch = (UInt32)DistanceUnitEnum.inch;       // 0x00000006(6) ENUM_inch    
        public const UInt32 Enum_thousandths = (UInt32)DistanceUnitEnum.thousandths;       // 0x00000007(7) ENUM_thousandths
        public const UInt32 Enum_feet = (UInt32)DistanceUnitEnum.feet;       // 0x00000008(8) ENUM_feet
        public const UInt32 Enum_yard = (UInt32)DistanceUnitEnum.yard;       // 0x00000009(9) ENUM_yard
        public const UInt32 Enum_mile = (UInt32)DistanceUnitEnum.mile;       // 0x0000000a(10)    ENUM_mile
        public const UInt32 Enum_nanometer = (UInt32)DistanceUnitEnum.nanometer;       // 0x0000000b(11)    ENUM_nanometer



        /// <summary>
        /// The factors are meters per unit. The US values are built up from 0.0254 m per inch: ft
        /// 0.3048, yd 0.9144, mile 0.0254·12·3·1760 = 1609.344, and thou 0.001·0.0254 = 0.0000254.
        /// Every entry passes 0 in the fourth slot.
        /// </summary>
        static readonly Dictionary<DistanceUnitEnum, UnitDefinition> unitDef =
        new Dictionary<DistanceUnitEnum, UnitDefinition>
        {
            //SI
            {DistanceUnitEnum.meter ,              new UnitDefinition("m"   ,           1,           UnitSystem.SI_UNIT                , 0, true)},
            {DistanceUnitEnum.decimeter ,          new UnitDefinition("dm"  ,       0.1 ,            UnitSystem.SI_UNIT                , 0, false)},
            {DistanceUnitEnum.centimeter ,           new UnitDefinition("cm"  ,       0.01,            UnitSystem.SI_UNIT                , 0, false)},
            {DistanceUnitEnum.millimeter ,           new UnitDefinition("mm"  ,       0.001,           UnitSystem.SI_UNIT                , 0, true)},
            {DistanceUnitEnum.micrometer ,           new UnitDefinition("μm"  ,       0.000_001,       UnitSystem.SI_UNIT                , 0, true)},
            {DistanceUnitEnum.kilometer ,            new UnitDefinition("km"  ,       1000,            UnitSystem.SI_UNIT                , 0, true)},
            {DistanceUnitEnum.inch ,                 new UnitDefinition("in"  ,       0.0254,          UnitSystem.ALL | UnitSystem.US_UNIT , 0, true)},
            {DistanceUnitEnum.thousandths  ,         new UnitDefinition("thou",       0.001 * 0.0254,  UnitSystem.ALL | UnitSystem.US_UNIT , 0, true)},
            {DistanceUnitEnum.feet ,                 new UnitDefinition("ft"  ,       0.0254 * 12,     UnitSystem.ALL | UnitSystem.US_UNIT , 0, true)},
            {DistanceUnitEnum.yard ,                 new UnitDefinition("yd"  ,       0.0254 * 12 * 3, UnitSystem.ALL | UnitSystem.US_UNIT , 0, true)},
            {DistanceUnitEnum.mile ,                 new UnitDefinition("mile",       0.0254 * 12 * 3 * 1760,    UnitSystem.ALL | UnitSystem.US_UNIT , 0, true)},
            {DistanceUnitEnum.nanometer ,            new UnitDefinition("nm"  ,       0.000_000_001,   UnitSystem.SI_UNIT                , 0, false)},
        };

        /// <summary>
        /// Only the first slot, the length exponent, is 1, which matches the plain L dimension
        /// described above.
        /// </summary>
        internal static readonly UnitSIDefinition unitSIDef = new UnitSIDefinition(1, 0, 0, 0, 0, 0, 0, 0);



        /// <summary>
        /// Meter, the factor-1 entry, is the default.
        /// </summary>
        public DistanceUnit() : base(DistanceUnitEnum.meter) { }

        public DistanceUnit(DistanceUnitEnum x) : base(x) { }

        /// <summary>
        /// The copy constructor copies the selected unit of x through the base class.
        /// </summary>
        public DistanceUnit(DistanceUnit x) : base(x) { }


        /// <summary>
        /// 
        /// UnitEnum accesses the underlying DistanceUnitEnum
        /// </summary>
        public override UInt32 UnitEnumByUint
        {
            get { return (UInt32)this.UnitEnum; }
            set
            {
                // Codes 0 to 11 are accepted. A code of 12 or more is ignored silently, leaving
                // the unit as it was.
                if (value >= 0
                 && value < unitDef.Count)
                    this.UnitEnum = (DistanceUnitEnum)value;
            }
        }

        public static double ConvertFromTo(double value, DistanceUnitEnum from, DistanceUnitEnum to)
        {
            double factor;
            double offset;
            // The locals are filled from the table entries of both units before CalcConversion
            // combines them with value. An enum value that has no entry makes the lookup throw.
            GetFactorAndOffset(from, to, out offset, out factor);

            return CalcConversion(value, factor, offset);
        }


        /// <summary>
        /// convert a Vector (over all elements!!)
        /// </summary>
        public static LinAlg.Vector ConvertFromTo(LinAlg.Vector value, DistanceUnitEnum from, DistanceUnitEnum to)
        {
            double factor;
            double offset;
            GetFactorAndOffset(from, to, out offset, out factor);

            // The vector overload uses the same table lookup as the scalar one. The whole vector
            // is scaled with one pair of numbers, so every element must be in the from unit.
            return CalcConversion(value, factor, offset);
        }

        public static void GetFactorAndOffset(DistanceUnitEnum from, DistanceUnitEnum to, out double factor, out double offset)
        {
            // The dictionary indexer throws KeyNotFoundException if either enum value is missing
            // from the table.
            GetFactorAndOffset(unitDef[from], unitDef[to], out factor, out offset);
        }


        protected override Dictionary<DistanceUnitEnum, UnitDefinition> UnitDic
        {
            get { return unitDef; }
        }

        public override UnitSIDefinition SIDefinition => unitSIDef;


        /// <summary>
        /// has to implement GenericUnit in order to allow derived class to 
        /// call the proper constructor
        /// </summary>
        public override Unit Clone()
        {
            // Returns a new DistanceUnit holding the same unit as this one.
            return new DistanceUnit(this);
        }

        /// <summary>
        /// has to implement GenericUnit in order to allow derived class to 
        /// call the proper constructor
        /// </summary>
        public override Unit CloneBaseUnit()
        {
            // Always returns meter, the factor-1 unit.
            return new DistanceUnit();
        }
    }

}
