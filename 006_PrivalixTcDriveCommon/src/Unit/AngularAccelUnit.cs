/*
 * Defines the angular-acceleration units as a GenericUnit specialization. An enum names the units,
 * and a static table gives each one a display symbol, a scale factor and a UnitSystem flag. An
 * exponent record sets the dimension. The static ConvertFromTo overloads look up both units
 * through GetFactorAndOffset and pass the numbers to the inherited CalcConversion, either for one
 * double or for a whole LinAlg.Vector. Each instance holds only the selected enum value, and
 * UnitDic and SIDefinition hand the shared table and exponents to the base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privalix.TcDriveCommon.Unit
{
    /// <summary>
    /// Instances can be serialized. Only the selected unit lives in the inherited UnitEnum; the
    /// table and the exponents are static and shared by every instance.
    /// </summary>
    [Serializable]
    public class AngularAccelUnit : GenericUnit<AngularAccelUnit.AngularAccelUnitEnum>
    {
        /// <summary>
        /// dimension:
        ///       1  
        ///     -----
        ///      t²
        ///     
        ///  t = time
        /// </summary>
        public enum AngularAccelUnitEnum : uint
        {
            /// <summary>
            /// This unit has factor 1 in the table, so the other unit is scaled against it. It is
            /// also the unit that the parameterless constructor and CloneBaseUnit select.
            /// </summary>
            radiansPerSquareSeconds = 0,
            degPerSquareSecond = 1,
        }
        public const UInt32 Enum_radiansPerSquareSeconds = (UInt32)AngularAccelUnitEnum.radiansPerSquareSeconds; 
        public const UInt32 Enum_degPerSquareSecond = (UInt32)AngularAccelUnitEnum.degPerSquareSecond;




        /// <summary>
        /// The second argument is how many rad/s² one of this unit equals. For example, 1 °/s² is
        /// π/180 ≈ 0.017453 rad/s². Both entries pass 0 in the fourth slot and UnitSystem.ALL as
        /// the system.
        /// </summary>
        static readonly Dictionary<AngularAccelUnitEnum, UnitDefinition> unitDef =
        new Dictionary<AngularAccelUnitEnum, UnitDefinition>
        {
            //SI
            {AngularAccelUnitEnum.radiansPerSquareSeconds ,           new UnitDefinition("rad/s²"      , 1,         UnitSystem.ALL                , 0, false)},
            {AngularAccelUnitEnum.degPerSquareSecond ,                new UnitDefinition("°/s²"        , (Math.PI / 180),UnitSystem.ALL                , 0, true)},
        };


        /// <summary>
        /// SI Definition of angular acceleration 
        /// </summary>
        internal static readonly UnitSIDefinition unitSIDef = new UnitSIDefinition(0, 0, -2, 0, 1, 0, 0, 0);


        public AngularAccelUnit() : base(AngularAccelUnitEnum.radiansPerSquareSeconds) { }

        public AngularAccelUnit(AngularAccelUnitEnum x) : base(x) { }

        public AngularAccelUnit(AngularAccelUnit x) : base(x) { }


        /// <summary>
        /// 
        /// UnitEnum accesses the underlying AngularAccelUnitEnum
        /// </summary>
        public override UInt32 UnitEnumByUint
        {
            get { return (UInt32)this.UnitEnum; }
            set
            {
                // Codes at or above the table size are ignored, so setting 2 here leaves the unit
                // unchanged. The count works as the upper bound only because the enum values run
                // 0, 1 with no gaps and each has a table entry.
                if (value >= 0
                 && value < unitDef.Count)
                    this.UnitEnum = (AngularAccelUnitEnum)value;
            }
        }

        public static double ConvertFromTo(double value, AngularAccelUnitEnum from, AngularAccelUnitEnum to)
        {
            double factor;
            double offset;
            GetFactorAndOffset(from, to, out offset, out factor);

            return CalcConversion(value, factor, offset);
        }


        /// <summary>
        /// convert a Vector (over all elements!!)
        /// </summary>
        public static LinAlg.Vector ConvertFromTo(LinAlg.Vector value, AngularAccelUnitEnum from, AngularAccelUnitEnum to)
        {
            double factor;
            double offset;
            GetFactorAndOffset(from, to, out offset, out factor);

            return CalcConversion(value, factor, offset);
        }

        public static void GetFactorAndOffset(AngularAccelUnitEnum from, AngularAccelUnitEnum to, out double factor, out double offset)
        {
            // The dictionary indexer throws KeyNotFoundException for an enum value with no table
            // entry, for example one made by casting an out-of-range number.
            GetFactorAndOffset(unitDef[from], unitDef[to], out factor, out offset);
        }


        protected override Dictionary<AngularAccelUnitEnum, UnitDefinition> UnitDic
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
            return new AngularAccelUnit(this);
        }

        /// <summary>
        /// has to implement GenericUnit in order to allow derived class to 
        /// call the proper constructor
        /// </summary>
        public override Unit CloneBaseUnit()
        {
            // Returns the factor-1 unit rad/s², whatever unit this instance holds.
            return new AngularAccelUnit();
        }
    }
}
