/*
 * Defines the linear-acceleration units as a GenericUnit specialization, covering metric lengths
 * and inch and foot, each per second squared. A static table maps each enum member to a symbol, a
 * factor in m/s² and a UnitSystem flag set, and an exponent record gives the L/t² dimension. The
 * static ConvertFromTo overloads read both units' entries via GetFactorAndOffset and leave the
 * arithmetic to the inherited CalcConversion. An instance holds one selected member, exposed as an
 * enum and as a UInt32 code, and defaults to m/s².
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privalix.TcDriveCommon.Unit
{
    /// <summary>
    /// The selected unit is per instance; the table and the exponents are static and shared.
    /// </summary>
    [Serializable]
    public class LinearAccelUnit : GenericUnit<LinearAccelUnit.LinearAccelUnitEnum>
    {
        /// <summary>
        /// dimension:
        /// 
        ///       L  
        ///     -----
        ///      t²
        ///     
        /// L = Length
        /// t = time
        /// </summary>
        public enum LinearAccelUnitEnum : uint
        {
            /// <summary>
            /// The explicit values 0 to 6 are the codes that the Enum_ constants and UnitEnumByUint
            /// use. They run with no gaps, which the range check relies on.
            /// </summary>
            meterPerSquareSeconds = 0,
            decimeterPerSquareSeconds = 1,
            centimeterPerSquareSeconds = 2,
            millimeterPerSquareSeconds = 3,
            kilometerPerSquareSeconds = 4,
            inchPerSquareSeconds = 5,
            feetPerSquareSeconds = 6
        }
        public const UInt32 Enum_meterPerSquareSeconds = (UInt32)LinearAccelUnitEnum.meterPerSquareSeconds;     //= 16#0, 
        public const UInt32 Enum_decimeterPerSquareSeconds = (UInt32)LinearAccelUnitEnum.decimeterPerSquareSeconds;
        public const UInt32 Enum_centimeterPerSquareSeconds = (UInt32)LinearAccelUnitEnum.centimeterPerSquareSeconds;
        public const UInt32 Enum_millimeterPerSquareSeconds = (UInt32)LinearAccelUnitEnum.millimeterPerSquareSeconds;
        public const UInt32 Enum_kilometerPerSquareSeconds = (UInt32)LinearAccelUnitEnum.kilometerPerSquareSeconds;  
        public const UInt32 Enum_inchPerSquareSeconds = (UInt32)LinearAccelUnitEnum.inchPerSquareSeconds;
        public const UInt32 Enum_feetPerSquareSeconds = (UInt32)LinearAccelUnitEnum.feetPerSquareSeconds; 




        /// <summary>
        /// The factors are in m/s². Because all units share s², only the length part scales, so the
        /// values match DistanceUnit: in/s² is 0.0254 and ft/s² is 0.3048. Metric entries are
        /// tagged SI_UNIT, and inch and foot are tagged ALL | US_UNIT.
        /// </summary>
        static readonly Dictionary<LinearAccelUnitEnum, UnitDefinition> unitDef =
        new Dictionary<LinearAccelUnitEnum, UnitDefinition>
        {
            //SI
            {LinearAccelUnitEnum.meterPerSquareSeconds ,           new UnitDefinition("m/s²"      ,  1,         UnitSystem.SI_UNIT                , 0, true)},
            {LinearAccelUnitEnum.decimeterPerSquareSeconds ,       new UnitDefinition("dm/s²"     ,  0.1,       UnitSystem.SI_UNIT                , 0, false)},
            {LinearAccelUnitEnum.centimeterPerSquareSeconds ,      new UnitDefinition("cm/s²"     ,  0.01,      UnitSystem.SI_UNIT                , 0, false)},
            {LinearAccelUnitEnum.millimeterPerSquareSeconds ,      new UnitDefinition("mm/s²"     ,  0.001,     UnitSystem.SI_UNIT                , 0, true)},
            {LinearAccelUnitEnum.kilometerPerSquareSeconds ,       new UnitDefinition("km/s²"     ,  1000,      UnitSystem.SI_UNIT                , 0, true)},
            {LinearAccelUnitEnum.inchPerSquareSeconds ,            new UnitDefinition("in/s²"     ,  0.0254,    UnitSystem.ALL | UnitSystem.US_UNIT , 0, true)},
            {LinearAccelUnitEnum.feetPerSquareSeconds ,            new UnitDefinition("ft/s²"     ,  0.0254 * 12,    UnitSystem.ALL | UnitSystem.US_UNIT, 0, true)}

        };


        /// <summary>
        /// SI Definition of linear acceleration 
        /// </summary>
        internal static readonly UnitSIDefinition unitSIDef = new UnitSIDefinition(1, 0, -2, 0, 0, 0, 0, 0);


        /// <summary>
        /// The default is m/s², the entry with factor 1.
        /// </summary>
        public LinearAccelUnit() : base(LinearAccelUnitEnum.meterPerSquareSeconds) { }

        public LinearAccelUnit(LinearAccelUnitEnum x) : base(x) { }

        /// <summary>
        /// The copy constructor takes over the unit chosen in x.
        /// </summary>
        public LinearAccelUnit(LinearAccelUnit x) : base(x) { }


        /// <summary>
        /// 
        /// UnitEnum accesses the underlying LinearAccelUnitEnum
        /// </summary>
        public override UInt32 UnitEnumByUint
        {
            get { return (UInt32)this.UnitEnum; }
            set
            {
                // Codes 0 to 6 are accepted. A code of 7 or more leaves the unit unchanged and
                // raises no error.
                if (value >= 0
                 && value < unitDef.Count)
                    this.UnitEnum = (LinearAccelUnitEnum)value;
            }
        }

        public static double ConvertFromTo(double value, LinearAccelUnitEnum from, LinearAccelUnitEnum to)
        {
            double factor;
            double offset;
            // The locals are filled from the table entries of from and to before CalcConversion
            // applies them. Neither unit is validated here beyond the lookup.
            GetFactorAndOffset(from, to, out offset, out factor);

            return CalcConversion(value, factor, offset);
        }


        /// <summary>
        /// convert a Vector (over all elements!!)
        /// </summary>
        public static LinAlg.Vector ConvertFromTo(LinAlg.Vector value, LinearAccelUnitEnum from, LinearAccelUnitEnum to)
        {
            double factor;
            double offset;
            GetFactorAndOffset(from, to, out offset, out factor);

            return CalcConversion(value, factor, offset);
        }

        public static void GetFactorAndOffset(LinearAccelUnitEnum from, LinearAccelUnitEnum to, out double factor, out double offset)
        {
            // An enum value with no table entry makes the dictionary indexer throw
            // KeyNotFoundException.
            GetFactorAndOffset(unitDef[from], unitDef[to], out factor, out offset);
        }


        protected override Dictionary<LinearAccelUnitEnum, UnitDefinition> UnitDic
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
            // Returns a new instance with the same selected unit.
            return new LinearAccelUnit(this);
        }

        /// <summary>
        /// has to implement GenericUnit in order to allow derived class to 
        /// call the proper constructor
        /// </summary>
        public override Unit CloneBaseUnit()
        {
            // Always returns m/s², whatever this instance holds.
            return new LinearAccelUnit();
        }
    }

}
