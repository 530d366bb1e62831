/*
 * Defines the linear-jerk units as a GenericUnit specialization, covering length per second cubed
 * in metric units and in inch and foot. A static table gives each member a symbol, its factor in
 * m/s³ and a UnitSystem flag set, and an exponent record encodes L/t³. The static ConvertFromTo
 * overloads fetch the entries for both units via GetFactorAndOffset and pass them to the inherited
 * CalcConversion, for one double or for all elements of a LinAlg.Vector. Each instance keeps just
 * the selected member, which defaults to m/s³.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privalix.TcDriveCommon.Unit
{
    /// <summary>
    /// Only the selected unit is instance state; the table and the SI exponents are static.
    /// </summary>
    [Serializable]
    public class LinearJerkUnit : GenericUnit<LinearJerkUnit.LinearJerkUnitEnum>
    {
        /// <summary>
        /// dimension:
        ///       L  
        ///     -----
        ///      t³
        ///     
        /// L = Length
        /// t = time
        /// </summary>
        public enum LinearJerkUnitEnum : uint
        {
            /// <summary>
            /// The explicit codes 0 to 6 have no gaps. UnitEnumByUint depends on this, because it
            /// bounds codes by the table size.
            /// </summary>
            metersPerCubedSeconds = 0,
            decimeterPerCubedSeconds = 1,
            centimeterPerCubedSeconds = 2,
            millimeterPerCubedSeconds = 3,
            kilometerPerCubedSeconds = 4,
            inchPerCubedSeconds = 5,
            feetPerCubedSeconds = 6
        }
        /// <summary>
        /// The Enum_ constants give each member as a UInt32, the type used by UnitEnumByUint.
        /// </summary>
        public const UInt32 Enum_metersPerCubedSeconds = (UInt32)LinearJerkUnitEnum.metersPerCubedSeconds;     //= 16#0, 
        public const UInt32 Enum_decimeterPerCubedSeconds = (UInt32)LinearJerkUnitEnum.decimeterPerCubedSeconds;
        public const UInt32 Enum_centimeterPerCubedSeconds = (UInt32)LinearJerkUnitEnum.centimeterPerCubedSeconds;
        public const UInt32 Enum_millimeterPerCubedSeconds = (UInt32)LinearJerkUnitEnum.millimeterPerCubedSeconds;
        public const UInt32 Enum_kilometerPerCubedSeconds = (UInt32)LinearJerkUnitEnum.kilometerPerCubedSeconds;  
        public const UInt32 Enum_inchPerCubedSeconds = (UInt32)LinearJerkUnitEnum.inchPerCubedSeconds;
        public const UInt32 Enum_feetPerCubedSeconds = (UInt32)LinearJerkUnitEnum.feetPerCubedSeconds; 




        /// <summary>
        /// The factors are in m/s³. The shared s³ leaves only the length to scale, so they equal
        /// the DistanceUnit factors: km/s³ is 1000, in/s³ is 0.0254 and ft/s³ is 0.3048. Every
        /// entry passes 0 in the fourth slot.
        /// </summary>
        static readonly Dictionary<LinearJerkUnitEnum, UnitDefinition> unitDef =
        new Dictionary<LinearJerkUnitEnum, UnitDefinition>
        {
            //SI
            {LinearJerkUnitEnum.metersPerCubedSeconds ,           new UnitDefinition("m/s³"      ,  1,        UnitSystem.SI_UNIT                , 0, true)},
            {LinearJerkUnitEnum.decimeterPerCubedSeconds ,        new UnitDefinition("dm/s³"     ,  0.1,      UnitSystem.SI_UNIT                , 0, true)},
            {LinearJerkUnitEnum.centimeterPerCubedSeconds ,       new UnitDefinition("cm/s³"     ,  0.01,     UnitSystem.SI_UNIT                , 0, true)},
            {LinearJerkUnitEnum.millimeterPerCubedSeconds ,       new UnitDefinition("mm/s³"     ,  0.001,    UnitSystem.SI_UNIT                , 0, true)},
            {LinearJerkUnitEnum.kilometerPerCubedSeconds ,        new UnitDefinition("km/s³"     ,  1000,     UnitSystem.SI_UNIT                , 0, true)},
            {LinearJerkUnitEnum.inchPerCubedSeconds ,             new UnitDefinition("in/s³"     ,  0.0254,   UnitSystem.ALL | UnitSystem.US_UNIT , 0, true)},
            {LinearJerkUnitEnum.feetPerCubedSeconds ,             new UnitDefinition("ft/s³"     ,  0.0254 * 12,   UnitSystem.ALL | UnitSystem.US_UNIT, 0, true)}

        };


        /// <summary>
        /// SI Definition of linear jerk 
        /// </summary>
        internal static readonly UnitSIDefinition unitSIDef = new UnitSIDefinition(1, 0, -3, 0, 0, 0, 0, 0);


        /// <summary>
        /// m/s³, the entry with factor 1, is the default.
        /// </summary>
        public LinearJerkUnit() : base(LinearJerkUnitEnum.metersPerCubedSeconds) { }

        public LinearJerkUnit(LinearJerkUnitEnum x) : base(x) { }

        /// <summary>
        /// The copy constructor copies the unit selected in x.
        /// </summary>
        public LinearJerkUnit(LinearJerkUnit x) : base(x) { }


        /// <summary>
        /// 
        /// UnitEnum accesses the underlying LinearJerkUnitEnum
        /// </summary>
        public override UInt32 UnitEnumByUint
        {
            get { return (UInt32)this.UnitEnum; }
            set
            {
                // Codes 0 to 6 are accepted. For a code of 7 or more, the setter does nothing.
                if (value >= 0
                 && value < unitDef.Count)
                    this.UnitEnum = (LinearJerkUnitEnum)value;
            }
        }

        public static double ConvertFromTo(double value, LinearJerkUnitEnum from, LinearJerkUnitEnum to)
        {
            double factor;
            double offset;
            // Both locals come from the table entries of the two units and are then handed to
            // CalcConversion together with value.
            GetFactorAndOffset(from, to, out offset, out factor);

            return CalcConversion(value, factor, offset);
        }


        /// <summary>
        /// convert a Vector (over all elements!!)
        /// </summary>
        public static LinAlg.Vector ConvertFromTo(LinAlg.Vector value, LinearJerkUnitEnum from, LinearJerkUnitEnum to)
        {
            double factor;
            double offset;
            GetFactorAndOffset(from, to, out offset, out factor);

            // One set of numbers is applied to the whole vector, so all its elements must share
            // the from unit.
            return CalcConversion(value, factor, offset);
        }

        public static void GetFactorAndOffset(LinearJerkUnitEnum from, LinearJerkUnitEnum to, out double factor, out double offset)
        {
            // The dictionary indexer throws KeyNotFoundException for an enum value that is not in
            // the table.
            GetFactorAndOffset(unitDef[from], unitDef[to], out factor, out offset);
        }


        protected override Dictionary<LinearJerkUnitEnum, UnitDefinition> UnitDic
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
            // Returns a new LinearJerkUnit with the unit this one holds.
            return new LinearJerkUnit(this);
        }

        /// <summary>
        /// has to implement GenericUnit in order to allow derived class to 
        /// call the proper constructor
        /// </summary>
        public override Unit CloneBaseUnit()
        {
            // Always returns m/s³, independent of the current unit.
            return new LinearJerkUnit();
        }
    }

}
