/*
 * Defines the angular-speed units as a GenericUnit specialization. Radians, revolutions and
 * degrees are each offered per second, per minute and per hour. A static table maps each enum
 * member to a symbol and a factor relative to rad/s, and GetFactorAndOffset reads two of these
 * entries for the static ConvertFromTo overloads, which delegate the arithmetic to the inherited
 * CalcConversion. An instance stores one selected member, and that member can also be read or
 * written as a UInt32 code through UnitEnumByUint. The default unit is rad/s.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privalix.TcDriveCommon.Unit
{
    /// <summary>
    /// The selected unit is the only state an instance holds; the table and the SI exponents are
    /// static.
    /// </summary>
    [Serializable]
    public class AngularSpeedUnit : GenericUnit<AngularSpeedUnit.AngularSpeedUnitEnum>
    {
        /// <summary>
        /// dimension:
        ///       1
        /// ---
        ///  t
        ///
        /// t = time
        /// </summary>
        public enum AngularSpeedUnitEnum : uint
        {
            /// <summary>
            /// Only the first member has an explicit value, and the others count up from it in
            /// declaration order, giving codes 0 to 8. Reordering the members would change the
            /// codes exposed by the Enum_ constants and by UnitEnumByUint.
            /// </summary>
            radiansPerSecond = 0,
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
        /// The Enum_ constants repeat each enum value as a UInt32, the same type that
        /// UnitEnumByUint reads and writes.
        /// </summary>
        public const UInt32 Enum_radiansPerSecond = (UInt32)AngularSpeedUnitEnum.radiansPerSecond; 
        public const UInt32 Enum_radiansPerMinute = (UInt32)AngularSpeedUnitEnum.radiansPerMinute;   
        public const UInt32 Enum_radiansPerHour = (UInt32)AngularSpeedUnitEnum.radiansPerHour;
        public const UInt32 Enum_revolutionsPerSecond = (UInt32)AngularSpeedUnitEnum.revolutionsPerSecond;
        public const UInt32 Enum_revolutionsPerMinute = (UInt32)AngularSpeedUnitEnum.revolutionsPerMinute;  
        public const UInt32 Enum_revolutionsPerHour = (UInt32)AngularSpeedUnitEnum.revolutionsPerHour;
        public const UInt32 Enum_degPerSecond = (UInt32)AngularSpeedUnitEnum.degPerSecond;
        public const UInt32 Enum_degPerMinute = (UInt32)AngularSpeedUnitEnum.degPerMinute;
        public const UInt32 Enum_degPerHour = (UInt32)AngularSpeedUnitEnum.degPerHour;



        /// <summary>
        /// Each factor is in rad/s. An rpm is 2π/60 ≈ 0.10472 rad/s, so 60 rpm gives 2π ≈ 6.283
        /// rad/s. A degree per hour is (π/180)/3600 ≈ 4.848e-6 rad/s. The entry order matches the
        /// enum order, and every entry passes 0 in the fourth slot.
        /// </summary>
        static readonly Dictionary<AngularSpeedUnitEnum, UnitDefinition> unitDef =
        new Dictionary<AngularSpeedUnitEnum, UnitDefinition>
        {
            //SI
            {AngularSpeedUnitEnum.radiansPerSecond ,     new UnitDefinition("rad/s"    , 1,                 UnitSystem.ALL          , 0, false)},
            {AngularSpeedUnitEnum.radiansPerMinute ,     new UnitDefinition("rad/min"  , (1.0/60),          UnitSystem.ALL          , 0, false)},
            {AngularSpeedUnitEnum.radiansPerHour ,       new UnitDefinition("rad/h"    , (1.0/3600),        UnitSystem.ALL          , 0, false)},
            {AngularSpeedUnitEnum.revolutionsPerSecond , new UnitDefinition("rps"      , (2*Math.PI),       UnitSystem.ALL          , 0, false)},
            {AngularSpeedUnitEnum.revolutionsPerMinute , new UnitDefinition("rpm"      , (2*Math.PI) / 60,  UnitSystem.ALL          , 0, true)},
            {AngularSpeedUnitEnum.revolutionsPerHour ,   new UnitDefinition("rph"      , (2*Math.PI) / 3600,UnitSystem.ALL          , 0, true)},
            {AngularSpeedUnitEnum.degPerSecond ,          new UnitDefinition("°/s"     , (Math.PI / 180),   UnitSystem.ALL          , 0, true)},
            {AngularSpeedUnitEnum.degPerMinute ,         new UnitDefinition("°/min"    , (Math.PI / 180) / 60, UnitSystem.ALL       , 0, true)},
            {AngularSpeedUnitEnum.degPerHour ,           new UnitDefinition("°/h"      , (Math.PI / 180) / 3600, UnitSystem.ALL     , 0, true)}

        };


        /// <summary>
        /// SI Definition of angular speed 
        /// </summary>
        internal static readonly UnitSIDefinition unitSIDef = new UnitSIDefinition(0, 0, -1, 0, 1, 0, 0, 0);


        /// <summary>
        /// The default is rad/s, the entry with factor 1.
        /// </summary>
        public AngularSpeedUnit() : base(AngularSpeedUnitEnum.radiansPerSecond) { }

        public AngularSpeedUnit(AngularSpeedUnitEnum x) : base(x) { }

        /// <summary>
        /// The copy constructor takes over the unit selected in x through the base constructor.
        /// </summary>
        public AngularSpeedUnit(AngularSpeedUnit x) : base(x) { }


        /// <summary>
        /// 
        /// UnitEnum accesses the underlying AngularSpeedUnitEnum
        /// </summary>
        public override UInt32 UnitEnumByUint
        {
            get { return (UInt32)this.UnitEnum; }
            set
            {
                // Codes 0 to 8 are accepted. Nine or more leaves the current unit unchanged and
                // raises no error.
                if (value >= 0
                 && value < unitDef.Count)
                    this.UnitEnum = (AngularSpeedUnitEnum)value;
            }
        }

        public static double ConvertFromTo(double value, AngularSpeedUnitEnum from, AngularSpeedUnitEnum to)
        {
            double factor;
            double offset;
            // The two locals are filled from the table entries for from and to before
            // CalcConversion uses them. Neither unit is checked here, so an unknown enum value
            // fails in the dictionary lookup.
            GetFactorAndOffset(from, to, out offset, out factor);

            return CalcConversion(value, factor, offset);
        }


        /// <summary>
        /// convert a Vector (over all elements!!)
        /// </summary>
        public static LinAlg.Vector ConvertFromTo(LinAlg.Vector value, AngularSpeedUnitEnum from, AngularSpeedUnitEnum to)
        {
            double factor;
            double offset;
            GetFactorAndOffset(from, to, out offset, out factor);

            return CalcConversion(value, factor, offset);
        }

        public static void GetFactorAndOffset(AngularSpeedUnitEnum from, AngularSpeedUnitEnum to, out double factor, out double offset)
        {
            // Both enum values must have table entries; otherwise the indexer throws
            // KeyNotFoundException.
            GetFactorAndOffset(unitDef[from], unitDef[to], out factor, out offset);
        }


        protected override Dictionary<AngularSpeedUnitEnum, UnitDefinition> UnitDic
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
            // Returns a new instance that keeps the unit this one holds, via the copy constructor.
            return new AngularSpeedUnit(this);
        }

        /// <summary>
        /// has to implement GenericUnit in order to allow derived class to 
        /// call the proper constructor
        /// </summary>
        public override Unit CloneBaseUnit()
        {
            // Always returns rad/s, regardless of the unit held.
            return new AngularSpeedUnit();
        }
    }
}
