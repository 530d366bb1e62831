/*
 * Describes torque-per-angle stiffness units for the generic unit framework. A static table gives
 * each enum member a symbol, a scale factor relative to newton-meter per radian and a unit system.
 * The overridden members hand that table and the SI exponents to GenericUnit. Static ConvertFromTo
 * and GetFactorAndOffset look both members up in the same table, so conversions never need an
 * instance.
 */
using System;
using System.Collections.Generic;

namespace Privalix.TcDriveCommon.Unit
{
    [Serializable]
    public class AngularStiffnessUnit : GenericUnit<AngularStiffnessUnit.AngularStiffnessUnitEnum>
    {
        /// <summary>
        /// Member values come from the Enum_ constants below and run 0 to 7 without gaps.
        /// UnitEnumByUint relies on this, because it accepts exactly the numbers below the table's
        /// entry count.
        /// </summary>
        public enum AngularStiffnessUnitEnum : uint
        {
            newtonMeterPerRadian = Enum_newtonMeterPerRadian,
            newtonMeterPerDegree = Enum_newtonMeterPerDegree,
            newtonMeterPerArcMin = Enum_newtonMeterPerArcMin,
            newtonMeterPerArcSec = Enum_newtonMeterPerArcSec,
            inchPoundForcePerRadian = Enum_inchPoundForcePerRadian,
            inchPoundForcePerDegree = Enum_inchPoundForcePerDegree,
            inchPoundForcePerArcMin = Enum_inchPoundForcePerArcMin,
            inchPoundForcePerArcSec = Enum_inchPoundForcePerArcSec,
        }

        /// <summary>
        /// Public numeric values let code that stores the unit as an integer compare against a
        /// named member. Changing one renumbers the matching enum member too.
        /// </summary>
        public const UInt32 Enum_newtonMeterPerRadian = 0;
        public const UInt32 Enum_newtonMeterPerDegree = 1;
        public const UInt32 Enum_newtonMeterPerArcMin = 2;
        public const UInt32 Enum_newtonMeterPerArcSec = 3;
        public const UInt32 Enum_inchPoundForcePerRadian = 4;
        public const UInt32 Enum_inchPoundForcePerDegree = 5;
        public const UInt32 Enum_inchPoundForcePerArcMin = 6;
        public const UInt32 Enum_inchPoundForcePerArcSec = 7;

        /// <summary>
        /// Each factor is the size of one unit in Nm/rad. 1 Nm/° equals 180/π ≈ 57.30 Nm/rad, and
        /// per arc minute is 60 times that. The US rows use 0.0254 m per inch and 0.22480894 lbf
        /// per newton, so 1 in·lbf/rad ≈ 0.1130 Nm/rad.
        /// </summary>
        private static readonly Dictionary<AngularStiffnessUnit.AngularStiffnessUnitEnum, UnitDefinition> unitDef =
            new Dictionary<AngularStiffnessUnit.AngularStiffnessUnitEnum, UnitDefinition>
            {
                {AngularStiffnessUnitEnum.newtonMeterPerRadian  ,new UnitDefinition( "Nm/rad"  , 1.0, UnitSystem.SI_UNIT)},
                {AngularStiffnessUnitEnum.newtonMeterPerDegree  ,new UnitDefinition( "Nm/°"    , 180.0 / Math.PI  , UnitSystem.SI_UNIT)},
                {AngularStiffnessUnitEnum.newtonMeterPerArcMin  ,new UnitDefinition( "Nm/'"    , 180.0 / Math.PI * 60 , UnitSystem.SI_UNIT)},
                {AngularStiffnessUnitEnum.newtonMeterPerArcSec  ,new UnitDefinition( "Nm/\""   , 180.0 / Math.PI * 60 * 60, UnitSystem.SI_UNIT)},
                {AngularStiffnessUnitEnum.inchPoundForcePerRadian  ,new UnitDefinition( "in·lbf/rad"  , 0.0254 / 0.22480894, UnitSystem.US_UNIT)},
                {AngularStiffnessUnitEnum.inchPoundForcePerDegree  ,new UnitDefinition( "in·lbf/°"    ,0.0254 / 0.22480894*180.0 / Math.PI, UnitSystem.US_UNIT)},
                {AngularStiffnessUnitEnum.inchPoundForcePerArcMin  ,new UnitDefinition( "in·lbf/'"    ,0.0254 / 0.22480894*180.0 / Math.PI * 60, UnitSystem.US_UNIT)},
                {AngularStiffnessUnitEnum.inchPoundForcePerArcSec  ,new UnitDefinition( "in·lbf/\""   ,0.0254 / 0.22480894*180.0 / Math.PI * 60 * 60, UnitSystem.US_UNIT)}
            };
        /// <summary>
        /// Returns the one static table shared by every instance of this class.
        /// </summary>
        protected override Dictionary<AngularStiffnessUnit.AngularStiffnessUnitEnum, UnitDefinition> UnitDic
        {
            get
            {
                return unitDef;
            }
        }
        /// <summary>
        /// SI exponent slots for torque per angle: length^2, mass^1 and time^-2 for the torque part,
        /// angle^-1 for the angle.
        /// </summary>
        internal static readonly UnitSIDefinition unitSIDef =
            new UnitSIDefinition(2, 1, -2, 0, -1, 0, 0, 0);
        public override UnitSIDefinition SIDefinition
        {
            get
            {
                return unitSIDef;
            }
        }

        /// <summary>
        /// Without an argument the unit starts as newtonMeterPerRadian, the entry with factor 1.0.
        /// </summary>
        public AngularStiffnessUnit() : base(AngularStiffnessUnitEnum.newtonMeterPerRadian)
        { }

        public AngularStiffnessUnit(AngularStiffnessUnitEnum x) : base(x)
        { }

        public AngularStiffnessUnit(AngularStiffnessUnit x) : base(x)
        { }
        public override Unit Clone()
        {
            return new AngularStiffnessUnit(this);
        }
        /// <summary>
        /// Returns a fresh instance in newtonMeterPerRadian whatever unit this instance holds,
        /// unlike Clone, which keeps the current one.
        /// </summary>
        public override Unit CloneBaseUnit()
        {
            return new AngularStiffnessUnit();
        }
        public override UInt32 UnitEnumByUint
        {
            get
            {
                return (UInt32)(this.UnitEnum);
            }
            set
            {
                // The lower bound always holds for a UInt32, so only the upper bound filters. A
                // number of 8 or more leaves the current unit unchanged without an error.
                if (value >= 0 & value < unitDef.Count)
                {
                    UnitEnum = (AngularStiffnessUnit.AngularStiffnessUnitEnum)value;
                }
            }
        }
        /// <summary>
        /// Converts a scalar between two members by taking factor and offset from both table
        /// entries and passing them to the base class's CalcConversion. No entry in this table
        /// passes an offset.
        /// </summary>
        public static double ConvertFromTo(double value,
            AngularStiffnessUnit.AngularStiffnessUnitEnum from,
            AngularStiffnessUnit.AngularStiffnessUnitEnum to)
        {
            double factor, offset;
            GetFactorAndOffset(from, to, out offset, out factor);
            return CalcConversion(value, factor, offset);
        }
        /// <summary>
        /// Vector overload with the same lookup; the factor and offset are handed with the vector
        /// to the base class's CalcConversion.
        /// </summary>
        public static Privalix.TcDriveCommon.LinAlg.Vector ConvertFromTo(Privalix.TcDriveCommon.LinAlg.Vector value,
            AngularStiffnessUnit.AngularStiffnessUnitEnum from,
            AngularStiffnessUnit.AngularStiffnessUnitEnum to)
        {
            double factor, offset;
            GetFactorAndOffset(from, to, out offset, out factor);
            return CalcConversion(value, factor, offset);
        }
        /// <summary>
        /// If either argument is a number cast to the enum that has no table entry, the dictionary
        /// lookup throws KeyNotFoundException.
        /// </summary>
        public static void GetFactorAndOffset(AngularStiffnessUnit.AngularStiffnessUnitEnum from,
            AngularStiffnessUnit.AngularStiffnessUnitEnum to,
            out double factor, out double offset)
        {
            GetFactorAndOffset(unitDef[from], unitDef[to], out factor, out offset);
        }
    }

}
