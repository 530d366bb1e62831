/*
 * Puts force units (members 0 to 7) and torque units (members 8 to 13) in one enum and one table,
 * so either kind can be converted through the same GenericUnit calls. A conversion looks up the
 * table entries for both members, gets a factor and an offset from GenericUnit, and applies them
 * to a scalar or a LinAlg.Vector. Four switch methods translate between this enum and
 * ForceUnit.ForceUnitEnum or TorqueUnit.TorqueUnitEnum one member at a time, and they throw for
 * any member outside the matching group. Each instance holds one selected member, which can be set
 * by enum or by number.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privalix.TcDriveCommon.Unit
{
    [SerializableAttribute]
    public class GeneralForceUnit : GenericUnit<GeneralForceUnit.GeneralForceUnitEnum>
    {
        /// <summary>
        /// Members 0 to 7 form the force group and 8 to 13 the torque group. The switch methods
        /// below map exactly these groups, and UnitEnumByUint needs the values to run from 0 with
        /// no gaps.
        /// </summary>
        public const uint Enum_newton = 0;
        public const uint Enum_kiloNewton = 1;
        public const uint Enum_decaNewton = 2;
        public const uint Enum_milliNewton = 3;
        public const uint Enum_ounceForce = 4;
        public const uint Enum_poundForce = 5;
        public const uint Enum_dyn = 6;
        public const uint Enum_kipForce = 7;
        public const uint Enum_newtonMeter = 8;
        public const uint Enum_newtonCentimeter = 9;
        public const uint Enum_feetPoundForce = 10;
        public const uint Enum_inchPoundForce = 11;
        public const uint Enum_inchOunceForce = 12;
        public const uint Enum_millinewtonMeter = 13;

        /// <summary>
        /// The default is newton, the force member whose table factor is 1.0.
        /// </summary>
        public GeneralForceUnit() : base(GeneralForceUnitEnum.newton) { }
        public GeneralForceUnit(GeneralForceUnitEnum x) : base(x) { }        
        public GeneralForceUnit(GeneralForceUnit x) : base(x) { }
        

        public override Unit Clone()
        {
            return new GeneralForceUnit(this);
        }

        /// <summary>
        /// Always returns a newton instance, even when this instance holds a torque member such as
        /// feetPoundForce.
        /// </summary>
        public override Unit CloneBaseUnit()
        {
            return new GeneralForceUnit();
        }
        
       

        public override uint UnitEnumByUint
        {
            get
            {
                return (uint)this.UnitEnum;
            }

            set
            {
                // Only 0 to 13 are accepted, matching the 14 table entries; 14 or above leaves the
                // unit unchanged and raises no error.
                if (value >= 0 && value < unitDef.Count)
                {
                    this.UnitEnum = (GeneralForceUnitEnum)value;
                }
            }
        }

        /// <summary>
        /// Force factors are relative to newton and torque factors to newtonMeter, both 1.0.
        /// Several entries follow from others: kipForce is 1000 × poundForce; ounceForce is
        /// poundForce / 16 (4.4482216152605 / 16 ≈ 0.27801385); inchPoundForce is feetPoundForce /
        /// 12 (1.3558179483314 / 12 ≈ 0.11298483); inchOunceForce is inchPoundForce / 16 (≈
        /// 0.00706155). Only decaNewton and newtonCentimeter set the last flag to false.
        /// </summary>
        private static readonly Dictionary<GeneralForceUnitEnum, UnitDefinition> unitDef = new Dictionary<GeneralForceUnitEnum, UnitDefinition>()
        {
            {GeneralForceUnitEnum.newton         , new UnitDefinition("N", 1.0,  UnitSystem.SI_UNIT,  0.0, true)},
            {GeneralForceUnitEnum.kiloNewton     , new UnitDefinition("kN", 1000.0, UnitSystem.SI_UNIT, 0.0, true)},
            {GeneralForceUnitEnum.decaNewton     , new UnitDefinition("daN", 10.0, UnitSystem.SI_UNIT, 0.0, false)},
            {GeneralForceUnitEnum.milliNewton    , new UnitDefinition("mN", 0.001, UnitSystem.SI_UNIT, 0.0, true)},
            {GeneralForceUnitEnum.ounceForce     , new UnitDefinition("ozf", 0.2780138509537812, UnitSystem.US_UNIT, 0.0, true)},
            {GeneralForceUnitEnum.poundForce     , new UnitDefinition("lbf", 4.4482216152605, UnitSystem.US_UNIT, 0.0, true)},
            {GeneralForceUnitEnum.dyn            , new UnitDefinition("dyn", 0.00001, UnitSystem.ALL, 0.0, true)},
            {GeneralForceUnitEnum.kipForce       , new UnitDefinition("kip", 4448.2216152605, UnitSystem.US_UNIT, 0.0, true)},
            {GeneralForceUnitEnum.newtonMeter    , new UnitDefinition("Nm", 1.0,  UnitSystem.SI_UNIT,  0.0, true)},
            {GeneralForceUnitEnum.newtonCentimeter,new UnitDefinition("Ncm", 0.01,  UnitSystem.SI_UNIT,  0.0, false)},
            {GeneralForceUnitEnum.feetPoundForce , new UnitDefinition("ft·lbf", 1.3558179483314001, UnitSystem.US_UNIT, 0.0, true)},
            {GeneralForceUnitEnum.inchPoundForce , new UnitDefinition("in·lbf", 0.11298482902761668, UnitSystem.US_UNIT, 0.0, true)},
            {GeneralForceUnitEnum.inchOunceForce , new UnitDefinition("in·ozf", 0.007061551814226043, UnitSystem.US_UNIT, 0.0, true)},
            {GeneralForceUnitEnum.millinewtonMeter,new UnitDefinition("mNm", 0.001, UnitSystem.SI_UNIT,  0.0, true)}
        };

        internal static readonly UnitSIDefinition unitSIDef = new UnitSIDefinition(0, 0, 0, 0, 0, 0, 0, 0);

        /// <summary>
        /// Each member takes its number from the Enum_ constant of the same name, so the numbers
        /// and the constants cannot drift apart.
        /// </summary>
        public enum GeneralForceUnitEnum : uint
        {
            newton = Enum_newton,
            kiloNewton = Enum_kiloNewton,
            decaNewton = Enum_decaNewton,
            milliNewton = Enum_milliNewton,
            ounceForce = Enum_ounceForce,
            poundForce = Enum_poundForce,
            dyn = Enum_dyn,
            kipForce = Enum_kipForce,
            newtonMeter = Enum_newtonMeter,
            newtonCentimeter = Enum_newtonCentimeter,
            feetPoundForce = Enum_feetPoundForce,                    
            inchPoundForce = Enum_inchPoundForce,
            inchOunceForce = Enum_inchOunceForce,
            millinewtonMeter = Enum_millinewtonMeter
        };

        public static new double ConvertFromTo(double value, GeneralForceUnitEnum from, GeneralForceUnitEnum to)
        {
            // As in the other unit classes, the factor goes into b and the offset into a, and
            // CalcConversion receives the offset first.
            GeneralForceUnit.GetFactorAndOffset(from, to, out double b, out double a);
            return GenericUnit<GeneralForceUnitEnum>.CalcConversion(value, a, b);
        }

        /// <summary>
        /// Convert a vector from one to another unit
        /// </summary>
        /// <param name="value"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        public static new LinAlg.Vector ConvertFromTo(LinAlg.Vector value, GeneralForceUnitEnum from, GeneralForceUnitEnum to)
        {
            // Uses the same table lookup as the scalar overload; GenericUnit then applies one
            // factor and one offset to the whole vector.
            GeneralForceUnit.GetFactorAndOffset(from, to, out double b, out double a);
            return GenericUnit<GeneralForceUnitEnum>.CalcConversion(value, a, b);
        }

        public static void GetFactorAndOffset(GeneralForceUnitEnum from, GeneralForceUnitEnum to, out double factor, out double offset)
        {
            // Both members are looked up in the same table, so a member without an entry on either
            // side throws KeyNotFoundException.
            GenericUnit<GeneralForceUnitEnum>.GetFactorAndOffset(unitDef[from], unitDef[to], out factor, out offset);
        }

        // Converts
        public static GeneralForceUnitEnum ConvForceUnit2GeneralForceUnitEnum(ForceUnit.ForceUnitEnum x)
        {
            // Maps the eight force members one to one by name. Any other ForceUnit member falls to
            // the default and throws NotImplementedException, with its name in the message.
            switch (x)
            {
                case ForceUnit.ForceUnitEnum.newton: return GeneralForceUnitEnum.newton;
                case ForceUnit.ForceUnitEnum.kiloNewton: return GeneralForceUnitEnum.kiloNewton;
                case ForceUnit.ForceUnitEnum.decaNewton: return GeneralForceUnitEnum.decaNewton;
                case ForceUnit.ForceUnitEnum.milliNewton: return GeneralForceUnitEnum.milliNewton;
                case ForceUnit.ForceUnitEnum.ounceForce: return GeneralForceUnitEnum.ounceForce;
                case ForceUnit.ForceUnitEnum.poundForce: return GeneralForceUnitEnum.poundForce;
                case ForceUnit.ForceUnitEnum.dyn: return GeneralForceUnitEnum.dyn;
                case ForceUnit.ForceUnitEnum.kipForce: return GeneralForceUnitEnum.kipForce;
                default: throw new System.NotImplementedException("Do not have conversion from " + x.ToString()+ " of type ForceUnit to GeneralForceUnitEnum");
            }
        }

        public static ForceUnit.ForceUnitEnum ConvGeneralForceUnit2ForceUnitEnum(GeneralForceUnitEnum x)
        {
            // This is the inverse of the mapping above. Only members 0 to 7 have a ForceUnit
            // counterpart, so a torque member such as newtonMeter throws NotImplementedException.
            switch (x)
            {
                case GeneralForceUnitEnum.newton: return ForceUnit.ForceUnitEnum.newton;
                case GeneralForceUnitEnum.kiloNewton: return ForceUnit.ForceUnitEnum.kiloNewton;
                case GeneralForceUnitEnum.decaNewton: return ForceUnit.ForceUnitEnum.decaNewton;
                case GeneralForceUnitEnum.milliNewton: return ForceUnit.ForceUnitEnum.milliNewton;
                case GeneralForceUnitEnum.ounceForce: return ForceUnit.ForceUnitEnum.ounceForce;
                case GeneralForceUnitEnum.poundForce: return ForceUnit.ForceUnitEnum.poundForce;
                case GeneralForceUnitEnum.dyn: return ForceUnit.ForceUnitEnum.dyn;
                case GeneralForceUnitEnum.kipForce: return ForceUnit.ForceUnitEnum.kipForce;
                default: throw new System.NotImplementedException("Do not have conversion from " + x.ToString() + " of type GeneralForceUnit to ForceUnitEnum");
            }
        }

       
        public static GeneralForceUnitEnum ConvTorqueUnit2GeneralForceUnitEnum(TorqueUnit.TorqueUnitEnum x)
        {
            // Maps the six torque members onto members 8 to 13; any other TorqueUnit member throws
            // NotImplementedException.
            switch (x)
            {
                case TorqueUnit.TorqueUnitEnum.newtonMeter: return GeneralForceUnitEnum.newtonMeter;
                case TorqueUnit.TorqueUnitEnum.newtonCentimeter: return GeneralForceUnitEnum.newtonCentimeter;
                case TorqueUnit.TorqueUnitEnum.feetPoundForce: return GeneralForceUnitEnum.feetPoundForce;
                case TorqueUnit.TorqueUnitEnum.inchPoundForce: return GeneralForceUnitEnum.inchPoundForce;
                case TorqueUnit.TorqueUnitEnum.inchOunceForce: return GeneralForceUnitEnum.inchOunceForce;
                case TorqueUnit.TorqueUnitEnum.millinewtonMeter: return GeneralForceUnitEnum.millinewtonMeter;
                default: throw new NotImplementedException("Do not have conversion from " + x.ToString()+ " of type TorqueUnit to GeneralForceUnitEnum");
            }
        }

        public static TorqueUnit.TorqueUnitEnum ConvGeneralForceUnit2TorqueUnitEnum(GeneralForceUnitEnum x)
        {
            // Only members 8 to 13 convert, so newton or any other force member throws. A torque
            // member passed through ConvTorqueUnit2GeneralForceUnitEnum and then this method comes
            // back as the member it started from.
            switch (x)
            {
                case GeneralForceUnitEnum.newtonMeter: return TorqueUnit.TorqueUnitEnum.newtonMeter;
                case GeneralForceUnitEnum.newtonCentimeter: return TorqueUnit.TorqueUnitEnum.newtonCentimeter;
                case GeneralForceUnitEnum.feetPoundForce: return TorqueUnit.TorqueUnitEnum.feetPoundForce;
                case GeneralForceUnitEnum.inchPoundForce: return TorqueUnit.TorqueUnitEnum.inchPoundForce;
                case GeneralForceUnitEnum.inchOunceForce: return TorqueUnit.TorqueUnitEnum.inchOunceForce;
                case GeneralForceUnitEnum.millinewtonMeter: return TorqueUnit.TorqueUnitEnum.millinewtonMeter;
                default: throw new NotImplementedException("Do not have conversion from " + x.ToString()+ " of type GeneralForceUnit to TorqueUnitEnum");
            }
        }


        /// <summary>
        /// Returns the shared static table, the same one that the static conversion methods index.
        /// </summary>
        protected override Dictionary<GeneralForceUnitEnum, UnitDefinition> UnitDic
        {
            get
            {
                return unitDef;
            }
        }

        public override UnitSIDefinition SIDefinition
        {
            get
            {
                throw new NotImplementedException("");
            }
        }
    }
}
