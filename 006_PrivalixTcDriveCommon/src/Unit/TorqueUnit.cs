using System;
using System.Collections.Generic;
using Privalix.TcDriveCommon.LinAlg;

namespace Privalix.TcDriveCommon.Unit
{
    /// <summary>
    /// Definition of Torque units and their conversion.
    /// (standard unit is kilogram·meter² durch quadratic second)
    /// </summary>
    [Serializable]
    public class TorqueUnit : GenericUnit<TorqueUnit.TorqueUnitEnum>
    {
        /// <summary>
        /// Uint value of enum value TorqueUnit.TorqueUnit::newtonMeter
        /// </summary>
        public const uint Enum_newtonMeter = 0;
        /// <summary>
        /// Uint value of enum value TorqueUnit.TorqueUnit::newtonCentimeter
        /// </summary>
        public const uint Enum_newtonCentimeter = 1;
        /// <summary>
        /// Uint value of enum value TorqueUnit.TorqueUnit::feetPoundForce
        /// </summary>
        public const uint Enum_feetPoundForce = 2;
        /// <summary>
        /// Uint value of enum value TorqueUnit.TorqueUnit::inchPoundForce
        /// </summary>
        public const uint Enum_inchPoundForce = 3;
        /// <summary>
        /// Uint value of enum value TorqueUnit.TorqueUnit::inchOunceForce
        /// </summary>
        public const uint Enum_inchOunceForce = 4;
        /// <summary>
        /// Uint value of enum value TorqueUnit.TorqueUnit::millinewtonMeter
        /// </summary>
        public const uint Enum_millinewtonMeter = 5;

        /// <summary>
        /// definition of Torque unit enum
        /// </summary>
        public enum TorqueUnitEnum : uint
        {
            /// <summary>
            /// Torque in Newton·Meter = kg·m²/s² : SI standard unit
            /// </summary>
            newtonMeter = Enum_newtonMeter,
            /// <summary>
            /// Torque in Newton·Centimeter
            /// </summary>
            newtonCentimeter = Enum_newtonCentimeter,
            /// <summary>
            /// Torque in Feet·Pound·Force
            /// </summary>           
            feetPoundForce = Enum_feetPoundForce,
            /// <summary>
            /// Torque in Inch·Pound·Force
            /// </summary>
            inchPoundForce = Enum_inchPoundForce,
            /// <summary>
            /// Torque in Inch·Ounce·Force
            /// </summary>
            inchOunceForce = Enum_inchOunceForce,
            /// <summary>
            /// Torque in Milli·Newton·Meter
            /// </summary>
            millinewtonMeter = Enum_millinewtonMeter
        }

        /// <summary>
        /// Each factor is the torque of one unit in N·m. For example, 1 ft·lbf is 12 in·lbf, and 12
        /// × 0.11298482902761668 gives 1.3558179483314001. 1 in·lbf is 16 in·ozf. The Ncm entry
        /// uses the shorter constructor, so its trailing arguments are the defaults. Keys must stay
        /// contiguous from 0.
        /// </summary>
        private static readonly Dictionary<TorqueUnitEnum, UnitDefinition> unitDef = new Dictionary<TorqueUnitEnum, UnitDefinition> {
            { TorqueUnitEnum.newtonMeter, new UnitDefinition ("Nm", 1.0, UnitSystem.SI_UNIT, 0.0, true)},
            { TorqueUnitEnum.newtonCentimeter, new UnitDefinition ("Ncm", 1.0 / 100.0, UnitSystem.SI_UNIT)},
            { TorqueUnitEnum.feetPoundForce, new UnitDefinition ("ft·lbf", 1.3558179483314001, UnitSystem.US_UNIT, 0.0, true)},
            { TorqueUnitEnum.inchPoundForce, new UnitDefinition ("in·lbf", 0.11298482902761668, UnitSystem.US_UNIT, 0.0, true)},
            { TorqueUnitEnum.inchOunceForce, new UnitDefinition ("in·ozf", 0.007061551814226043, UnitSystem.US_UNIT, 0.0, true)},
            { TorqueUnitEnum.millinewtonMeter, new UnitDefinition ("mNm", 1.0 / 1000.0, UnitSystem.SI_UNIT, 0.0, true)}
        };

        /// <summary>
        /// Length has exponent 2, mass 1 and time -2, which is the same dimension as energy.
        /// </summary>
        internal static readonly UnitSIDefinition unitSIDef = new UnitSIDefinition(2, 1, -2, 0, 0, 0, 0, 0); // const does not work for class.

        /// <summary>
        /// Konstructor
        /// </summary>
        public TorqueUnit() : base(TorqueUnitEnum.newtonMeter) { }
        /// <summary>
        /// Konstructor
        /// </summary>
        /// <param name="x">Source unit for conversion</param>
        public TorqueUnit(TorqueUnitEnum x) : base(x) { }
        /// <summary>
        /// Copy-Konstructor
        /// </summary>
        /// <param name="x">Source unit for conversion</param>
        public TorqueUnit(TorqueUnit x) : base(x) { }
        /// <summary>
        /// Clone instance
        /// </summary>
        /// <returns></returns>
        public override Unit Clone() { return new TorqueUnit(this); }
        /// <summary>
        /// Clone Base unit
        /// </summary>
        /// <returns></returns>
        public override Unit CloneBaseUnit() { return new TorqueUnit(); }

        /// <summary>
        /// Unit value as uint
        /// </summary>
        public override uint UnitEnumByUint {
            get => (uint)UnitEnum;
            set {
                // An out-of-range index leaves the unit unchanged.
                if ((value >= 0) && (value < unitDef.Count)) UnitEnum = (TorqueUnitEnum)value;
            }
        }

        /// <summary>
        /// convert a value from one unit to another unit
        /// </summary>
        /// <param name="value">value to convert</param>
        /// <param name="from">base unit of value</param>
        /// <param name="to">unit to convert value to</param>
        /// <returns></returns>
        public static double ConvertFromTo(double value, TorqueUnitEnum from, TorqueUnitEnum to)
        {
            // The offset is 0.0 for all torque units, so the conversion is a multiplication.
            GetFactorAndOffset(from, to, out double offset, out double factor);
            return CalcConversion(value, factor, offset);
        }

        /// <summary>
        /// convert a value from one unit to another unit
        /// </summary>
        /// <param name="value">value to convert</param>
        /// <param name="from">base unit of value</param>
        /// <param name="to">unit to convert value to</param>
        /// <returns></returns>
        public static Vector ConvertFromTo(Vector value, TorqueUnitEnum from, TorqueUnitEnum to)
        {
            // This is the element-wise vector conversion, using the scalar factor and offset.
            GetFactorAndOffset(from, to, out double offset, out double factor);
            return CalcConversion(value, factor, offset);
        }

        /// <summary>
        /// calculate the Conversion factors for one unit to another unit
        /// </summary>
        /// <param name="from">base unit</param>
        /// <param name="to">new unit</param>
        /// <param name="factor">new = (old + offset) * factor</param>
        /// <param name="offset">new = (old + offset) * factor</param>
        public static void GetFactorAndOffset(TorqueUnitEnum from, TorqueUnitEnum to, out double factor, out double offset)
        {
            // An undefined enum value throws KeyNotFoundException when the dictionary is indexed.
            GetFactorAndOffset(unitDef[from], unitDef[to], out factor, out offset);
        }

        /// <summary>
        /// UnitDefinition Dictionary. Needed to initialize Unit Fields
        /// </summary>
        protected override Dictionary<TorqueUnitEnum, UnitDefinition> UnitDic { get => unitDef; }
        /// <summary>
        /// Get the Unit SI-Definition.
        /// </summary>
        public override UnitSIDefinition SIDefinition { get => unitSIDef; }
    }

    /// <summary>
    /// Definition of TorqueConstant units and their conversion.
    /// (standard unit is newton·meter per ampere)
    /// </summary>
    [Serializable]
    public class TorqueConstantUnit : GenericUnit<TorqueConstantUnit.TorqueConstantUnitEnum>
    {
        /// <summary>
        /// Uint value of enum value TorqueConstantUnit.TorqueConstantUnit::newtonMeterPerAmpere
        /// </summary>
        public const uint Enum_newtonMeterPerAmpere = 0;
        /// <summary>
        /// Uint value of enum value TorqueConstantUnit.TorqueConstantUnit::feetPoundForcePerAmpere
        /// </summary>
        public const uint Enum_feetPoundForcePerAmpere = 1;
        /// <summary>
        /// Uint value of enum value TorqueConstantUnit.TorqueConstantUnit::millinewtonMeterPerAmpere
        /// </summary>
        public const uint Enum_millinewtonMeterPerAmpere = 2;

        /// <summary>
        /// definition of TorqueConstant unit enum
        /// </summary>
        public enum TorqueConstantUnitEnum : uint
        {
            /// <summary>
            /// Torque constant in Newton·Meter per Ampere : SI standard unit
            /// </summary>
            newtonMeterPerAmpere = Enum_newtonMeterPerAmpere,

            /// <summary>
            /// Torque constant in Feet·Pound·Force per Ampere
            /// </summary>           
            feetPoundForcePerAmpere = Enum_feetPoundForcePerAmpere,

            /// <summary>
            /// Torque constant in Milli·Newton·Meter per Ampere
            /// </summary>
            millinewtonMeterPerAmpere = Enum_millinewtonMeterPerAmpere
        }

        /// <summary>
        /// Each factor is the size of one unit in N·m/A. The factors reuse the TorqueUnit factors,
        /// because the current part of the unit is the same in every entry. For example, 1 ft·lbf/A
        /// is 1.3558179483314001 N·m/A, and 1 mNm/A is 0.001 N·m/A. Keys must stay contiguous from
        /// 0.
        /// </summary>
        private static readonly Dictionary<TorqueConstantUnitEnum, UnitDefinition> unitDef = new Dictionary<TorqueConstantUnitEnum, UnitDefinition> {
            { TorqueConstantUnitEnum.newtonMeterPerAmpere, new UnitDefinition ("Nm/A", 1.0, UnitSystem.SI_UNIT, 0.0, true)},
            { TorqueConstantUnitEnum.feetPoundForcePerAmpere, new UnitDefinition ("ft·lbf/A", 1.3558179483314001, UnitSystem.US_UNIT, 0.0, true)},
            { TorqueConstantUnitEnum.millinewtonMeterPerAmpere, new UnitDefinition ("mNm/A", 1.0/1000.0, UnitSystem.SI_UNIT, 0.0, true)}
        };

        /// <summary>
        /// This is the torque dimension with the current exponent, in the fourth slot, set to -1,
        /// which gives N·m·A⁻¹.
        /// </summary>
        internal static readonly UnitSIDefinition unitSIDef = new UnitSIDefinition(2, 1, -2, -1, 0, 0, 0, 0); // const does not work for class.

        /// <summary>
        /// Konstructor
        /// </summary>
        public TorqueConstantUnit() : base(TorqueConstantUnitEnum.newtonMeterPerAmpere) { }
        /// <summary>
        /// Konstructor
        /// </summary>
        /// <param name="x">Source unit for conversion</param>
        public TorqueConstantUnit(TorqueConstantUnitEnum x) : base(x) { }
        /// <summary>
        /// Copy-Konstructor
        /// </summary>
        /// <param name="x">Source unit for conversion</param>
        public TorqueConstantUnit(TorqueConstantUnit x) : base(x) { }
        /// <summary>
        /// Clone instance
        /// </summary>
        /// <returns></returns>
        public override Unit Clone() { return new TorqueConstantUnit(this); }
        /// <summary>
        /// Clone Base unit
        /// </summary>
        /// <returns></returns>
        public override Unit CloneBaseUnit() { return new TorqueConstantUnit(); }

        /// <summary>
        /// Unit value as uint
        /// </summary>
        public override uint UnitEnumByUint {
            get => (uint)UnitEnum;
            set {
                // Indices at or above Count are ignored, and the previous unit remains.
                if ((value >= 0) && (value < unitDef.Count)) UnitEnum = (TorqueConstantUnitEnum)value;
            }
        }

        /// <summary>
        /// convert a value from one unit to another unit
        /// </summary>
        /// <param name="value">value to convert</param>
        /// <param name="from">base unit of value</param>
        /// <param name="to">unit to convert value to</param>
        /// <returns></returns>
        public static double ConvertFromTo(double value, TorqueConstantUnitEnum from, TorqueConstantUnitEnum to)
        {
            // Every entry has an offset of 0.0, so the conversion is a pure scaling.
            GetFactorAndOffset(from, to, out double offset, out double factor);
            return CalcConversion(value, factor, offset);
        }

        /// <summary>
        /// convert a value from one unit to another unit
        /// </summary>
        /// <param name="value">value to convert</param>
        /// <param name="from">base unit of value</param>
        /// <param name="to">unit to convert value to</param>
        /// <returns></returns>
        public static Vector ConvertFromTo(Vector value, TorqueConstantUnitEnum from, TorqueConstantUnitEnum to)
        {
            // This applies the same factor and offset to each element of the vector.
            GetFactorAndOffset(from, to, out double offset, out double factor);
            return CalcConversion(value, factor, offset);
        }

        /// <summary>
        /// calculate the Conversion factors for one unit to another unit
        /// </summary>
        /// <param name="from">base unit</param>
        /// <param name="to">new unit</param>
        /// <param name="factor">new = (old + offset) * factor</param>
        /// <param name="offset">new = (old + offset) * factor</param>
        public static void GetFactorAndOffset(TorqueConstantUnitEnum from, TorqueConstantUnitEnum to, out double factor, out double offset)
        {
            // KeyNotFoundException is thrown if either enum value is not a dictionary key.
            GetFactorAndOffset(unitDef[from], unitDef[to], out factor, out offset);
        }

        /// <summary>
        /// UnitDefinition Dictionary. Needed to initialize Unit Fields
        /// </summary>
        protected override Dictionary<TorqueConstantUnitEnum, UnitDefinition> UnitDic { get => unitDef; }
        /// <summary>
        /// Get the Unit SI-Definition.
        /// </summary>
        public override UnitSIDefinition SIDefinition { get => unitSIDef; }
    }
}
