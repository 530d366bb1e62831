/*
 * Defines the linear-speed units as a GenericUnit specialization. Metric lengths are paired with
 * second, minute and hour, and US lengths with second, minute and hour. A static table gives each
 * enum member a symbol, its factor in m/s and a UnitSystem flag set, and an exponent record
 * encodes L/t. The static ConvertFromTo overloads look up both units through GetFactorAndOffset
 * and let the inherited CalcConversion do the arithmetic, for a single double or a LinAlg.Vector.
 * An instance holds one selected member, readable as an enum or a UInt32 code, and defaults to
 * m/s.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privalix.TcDriveCommon.Unit
{
    /// <summary>
    /// The chosen unit is the only per-instance state; the table and the exponents are static.
    /// </summary>
    [Serializable]
    public class LinearSpeedUnit : GenericUnit<LinearSpeedUnit.LinearSpeedUnitEnum>
    {
        /// <summary>
        /// dimension:
        /// 
        ///      L  
        ///     ---
        ///      t
        ///     
        /// L = Length
        /// t = time
        /// </summary>
        public enum LinearSpeedUnitEnum : uint
        {
            /// <summary>
            /// Only the first member has an explicit value, and the rest count up in declaration
            /// order to 11. Moving a member would change its code in the Enum_ constants and in
            /// UnitEnumByUint.
            /// </summary>
            metersPerSecond = 0,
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
            milesPerHour
        }
        public const UInt32 Enum_metersPerSecond = (UInt32)LinearSpeedUnitEnum.metersPerSecond;   //= 16#0, 
        public const UInt32 Enum_metersPerMinute = (UInt32)LinearSpeedUnitEnum.metersPerMinute;  
        public const UInt32 Enum_kilometersPerHour = (UInt32)LinearSpeedUnitEnum.kilometersPerHour;
        public const UInt32 Enum_kilometersPerSecond = (UInt32)LinearSpeedUnitEnum.kilometersPerSecond;
        public const UInt32 Enum_decimetersPerSecond = (UInt32)LinearSpeedUnitEnum.decimetersPerSecond;
        public const UInt32 Enum_centimetersPerSecond = (UInt32)LinearSpeedUnitEnum.centimetersPerSecond;  
        public const UInt32 Enum_millimetersPerSecond = (UInt32)LinearSpeedUnitEnum.millimetersPerSecond;
        public const UInt32 Enum_inchPerSecond = (UInt32)LinearSpeedUnitEnum.inchPerSecond;
        public const UInt32 Enum_feetPerSecond = (UInt32)LinearSpeedUnitEnum.feetPerSecond; 
        public const UInt32 Enum_feetPerMinute = (UInt32)LinearSpeedUnitEnum.feetPerMinute;
        public const UInt32 Enum_yardPerMinute = (UInt32)LinearSpeedUnitEnum.yardPerMinute;
        public const UInt32 Enum_milesPerHour = (UInt32)LinearSpeedUnitEnum.milesPerHour;  //= 16#B



        /// <summary>
        /// The factors are in m/s. For example, km/h is 1000/3600 ≈ 0.27778, ft/min is 0.3048/60 =
        /// 0.00508, yd/min is 0.9144/60 = 0.01524 and mile/h is 1609.344/3600 = 0.44704. The double
        /// literals 1.0 and 1000.0 keep these divisions from becoming integer division, which would
        /// make several factors 0.
        /// </summary>
        static readonly Dictionary<LinearSpeedUnitEnum, UnitDefinition> unitDef =
        new Dictionary<LinearSpeedUnitEnum, UnitDefinition>
        {
            //SI
            {LinearSpeedUnitEnum.metersPerSecond ,     new UnitDefinition("m/s"      ,  1,           UnitSystem.SI_UNIT               , 0, true)},
            {LinearSpeedUnitEnum.metersPerMinute ,     new UnitDefinition("m/min"    ,  (1.0/60),    UnitSystem.SI_UNIT               , 0, false)},
            {LinearSpeedUnitEnum.kilometersPerHour ,   new UnitDefinition("km/h"     ,  (1000.0/3600),UnitSystem.SI_UNIT               , 0, false)},
            {LinearSpeedUnitEnum.kilometersPerSecond,  new UnitDefinition("km/s"     ,  1000,         UnitSystem.SI_UNIT               , 0, true)},
            {LinearSpeedUnitEnum.decimetersPerSecond,  new UnitDefinition("dm/s"     ,  0.1 ,         UnitSystem.SI_UNIT               , 0, false)},
            {LinearSpeedUnitEnum.centimetersPerSecond, new UnitDefinition("cm/s"     ,  0.01,         UnitSystem.SI_UNIT               , 0, false)},
            {LinearSpeedUnitEnum.millimetersPerSecond, new UnitDefinition("mm/s"     ,  0.001,        UnitSystem.SI_UNIT               , 0, true)},
            {LinearSpeedUnitEnum.inchPerSecond,        new UnitDefinition("in/s"     ,  0.0254,       UnitSystem.ALL | UnitSystem.US_UNIT, 0, true)},
            {LinearSpeedUnitEnum.feetPerSecond,        new UnitDefinition("ft/s"     ,  0.0254 * 12,  UnitSystem.ALL | UnitSystem.US_UNIT, 0, true)},
            {LinearSpeedUnitEnum.feetPerMinute,        new UnitDefinition("ft/min"   ,  0.0254 * 12 * (1.0/60),  UnitSystem.ALL | UnitSystem.US_UNIT, 0, true)},
            {LinearSpeedUnitEnum.yardPerMinute,        new UnitDefinition("yd/min"   ,  0.0254 * 12 * 3 * (1.0/60),UnitSystem.ALL | UnitSystem.US_UNIT, 0, true)},
            {LinearSpeedUnitEnum.milesPerHour,         new UnitDefinition("mile/h"   ,  0.0254 * 12 * 3 * 1760 * (1.0/(60*60)), UnitSystem.ALL | UnitSystem.US_UNIT, 0, true)}

        };


        /// <summary>
        /// SI Definition of linear speed 
        /// </summary>
        internal static readonly UnitSIDefinition unitSIDef = new UnitSIDefinition(1, 0, -1, 0, 0, 0, 0, 0);


        /// <summary>
        /// m/s, the factor-1 entry, is the default.
        /// </summary>
        public LinearSpeedUnit() : base(LinearSpeedUnitEnum.metersPerSecond) { }

        public LinearSpeedUnit(LinearSpeedUnitEnum x) : base(x) { }

        /// <summary>
        /// The copy constructor takes over the unit selected in x.
        /// </summary>
        public LinearSpeedUnit(LinearSpeedUnit x) : base(x) { }


        /// <summary>
        /// 
        /// UnitEnum accesses the underlying LinearSpeedUnitEnum
        /// </summary>
        public override UInt32 UnitEnumByUint
        {
            get { return (UInt32)this.UnitEnum; }
            set
            {
                // Codes 0 to 11 are accepted. A code of 12 or more is dropped silently and the
                // unit stays as it was.
                if (value >= 0
                 && value < unitDef.Count)
                    this.UnitEnum = (LinearSpeedUnitEnum)value;
            }
        }

        public static double ConvertFromTo(double value, LinearSpeedUnitEnum from, LinearSpeedUnitEnum to)
        {
            double factor;
            double offset;
            // The locals are filled from the table entries for from and to, then used by
            // CalcConversion. An enum value that is missing from the table fails in the lookup.
            GetFactorAndOffset(from, to, out offset, out factor);

            return CalcConversion(value, factor, offset);
        }


        /// <summary>
        /// convert a Vector (over all elements!!)
        /// </summary>
        public static LinAlg.Vector ConvertFromTo(LinAlg.Vector value, LinearSpeedUnitEnum from, LinearSpeedUnitEnum to)
        {
            double factor;
            double offset;
            GetFactorAndOffset(from, to, out offset, out factor);

            // The same pair of numbers is applied to every element of the vector, so mixed units
            // within one vector are not supported.
            return CalcConversion(value, factor, offset);
        }

        public static void GetFactorAndOffset(LinearSpeedUnitEnum from, LinearSpeedUnitEnum to, out double factor, out double offset)
        {
            // The dictionary indexer throws KeyNotFoundException if either unit has no entry.
            GetFactorAndOffset(unitDef[from], unitDef[to], out factor, out offset);
        }


        protected override Dictionary<LinearSpeedUnitEnum, UnitDefinition> UnitDic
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
            // Returns a new instance that keeps the currently selected unit.
            return new LinearSpeedUnit(this);
        }

        /// <summary>
        /// has to implement GenericUnit in order to allow derived class to 
        /// call the proper constructor
        /// </summary>
        public override Unit CloneBaseUnit()
        {
            // Always returns m/s, whatever unit this instance holds.
            return new LinearSpeedUnit();
        }

    }
}
