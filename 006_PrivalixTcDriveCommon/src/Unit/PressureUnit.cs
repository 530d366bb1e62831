using Privalix.TcDriveCommon.LinAlg;
using System;
using System.Collections.Generic;

namespace Privalix.TcDriveCommon.Unit
{
    /// <summary>
    /// Pressure units in a single family, each defined by a factor to Pascal and a zero offset, so
    /// every conversion here reduces to one multiplication.
    /// </summary>
    [Serializable]
    public class PressureUnit : GenericUnit<PressureUnit.PressureUnitEnum>
    {
        #region Constants

        /// <summary>
        /// Enum of Pascal unit
        /// </summary>
        public const uint Enum_Pascal = (uint)PressureUnitEnum.Pascal;

        /// <summary>
        /// Enum of NewotonPerMeterSquare unit
        /// </summary>
        public const uint Enum_NewotonPerMeterSquare = (uint)PressureUnitEnum.NewotonPerMeterSquare;

        /// <summary>
        /// Enum of NewotonPerMillimeterSquare unit
        /// </summary>
        public const uint Enum_NewotonPerMillimeterSquare = (uint)PressureUnitEnum.NewotonPerMillimeterSquare;

        /// <summary>
        /// Enum of bar unit
        /// </summary>
        public const uint Enum_bar = (uint)PressureUnitEnum.bar;

        /// <summary>
        /// Enum of technicalAtmosphere unit
        /// </summary>
        public const uint Enum_technicalAtmosphere = (uint)PressureUnitEnum.technicalAtmosphere;

        /// <summary>
        /// Enum of physicalAtmosphere unit
        /// </summary>
        public const uint Enum_physicalAtmosphere = (uint)PressureUnitEnum.physicalAtmosphere;

        /// <summary>
        /// Enum of Torr unit
        /// </summary>
        public const uint Enum_Torr = (uint)PressureUnitEnum.Torr;

        /// <summary>
        /// Enum of psi unit
        /// </summary>
        public const uint Enum_psi = (uint)PressureUnitEnum.psi;


        #endregion

        // set default base unit to Pascal
        public PressureUnit()
            : base(PressureUnitEnum.Pascal)
        {
        }

        /// <summary>
        /// Constructor with preset of basic unit
        /// </summary>
        /// <param name="x">preset basic unit</param>
        public PressureUnit(PressureUnitEnum x)
            : base(x)
        {
        }

        /// <summary>
        /// Constructor with preset of basic unit
        /// </summary>
        /// <param name="x">preset basic unit</param>
        public PressureUnit(PressureUnit x)
            : base(x)
        {
        }

        #region cloning-methods

        /// <inheritdoc/>
        public override Unit Clone()
        {
            return new PressureUnit(this);
        }

        /// <inheritdoc/>
        public override Unit CloneBaseUnit()
        {
            return new PressureUnit();
        }
        #endregion

        /// <summary>
        /// uint version of the property UnitEnum
        /// </summary>
        public override uint UnitEnumByUint
        {
            get
            {
                // The enum's underlying values are 0..7 in declaration order, so this cast gives
                // the same number as the Enum_ constants above.
                return (uint)UnitEnum;
            }
            set
            {
                // Only indices inside the definition table are accepted; an out-of-range value is
                // silently ignored and the current unit stays unchanged. The value >= 0 test is
                // always true for a uint.
                if (value >= 0 && value < unitDef.Count)
                {
                    // This cast is valid only while the enum values stay contiguous from 0, so
                    // that every index below unitDef.Count names a defined member.
                    UnitEnum = (PressureUnitEnum)value;
                }
            }
        }

        /// <summary>
        /// sets:
        /// value into "from" and
        /// calls ConvertFromTo(double,PressureUnitEnum,PressureUnitEnum)
        /// result from conversion is stored in "to" before return
        /// </summary>
        /// <param name="from">input value unit</param>
        /// <param name="to">output value unit</param>
        /// <param name="value">optional input value, returns result after call</param>
        public static double ConvertFromTo(double value, PressureUnitEnum from, PressureUnitEnum to)
        {
            double factor;
            double offset;

            // The named parameters of this overload are (factor, offset), but it is called with
            // offset first. Whatever lands in each variable is passed on to CalcConversion in that
            // same order.
            GetFactorAndOffset(from, to, out offset, out factor);

            return CalcConversion(value, factor, offset);
        }

        /// <summary>
        /// Calculates the value depended on from to 
        /// </summary>
        /// <param name="value">value to be converted</param>
        /// <param name="from">original unit</param>
        /// <param name="to">unit for the target</param>
        /// <returns></returns>
        public static Vector ConvertFromTo(Vector value, PressureUnitEnum from, PressureUnitEnum to)
        {
            double factor;
            double offset;

            // Same argument order as the scalar overload, so the vector and scalar conversions of
            // the same units produce matching results.
            GetFactorAndOffset(from, to, out offset, out factor);

            return CalcConversion(value, factor, offset);

        }


        /// <summary>
        /// Calculates the calculation-factor or -offset between two unit
        /// </summary>
        /// <param name="from">the origianl unit</param>
        /// <param name="to">the target unit</param>
        /// <param name="factor">the returned factor</param>
        /// <param name="offset">the returned offset</param>
        /// <returns></returns>
        public static void GetFactorAndOffset(PressureUnitEnum from, PressureUnitEnum to, out double factor, out double offset)
        {
            // Both lookups throw KeyNotFoundException for an enum value that has no entry in
            // unitDef, for example one produced by casting an arbitrary number.
            GetFactorAndOffset(unitDef[from], unitDef[to], out factor, out offset);
        }

        /// <summary>
        /// The Dictionary of all definiton of the units in this class
        /// </summary>
        private static readonly Dictionary<PressureUnitEnum, UnitDefinition> unitDef = new Dictionary<PressureUnitEnum, UnitDefinition>
        {
            { PressureUnitEnum.Pascal, new UnitDefinition ( tag: "Pa", factorToSI: 1, unitSystem: UnitSystem.SI_UNIT, offset: 0, isCommon: true ) },
            { PressureUnitEnum.NewotonPerMeterSquare, new UnitDefinition ( tag: "N/m²", factorToSI: 1, unitSystem: UnitSystem.SI_UNIT, offset: 0, isCommon: true ) },
            { PressureUnitEnum.NewotonPerMillimeterSquare, new UnitDefinition ( tag: "N/mm²", factorToSI: 1000000, unitSystem: UnitSystem.SI_UNIT, offset: 0, isCommon: true ) },
            { PressureUnitEnum.bar, new UnitDefinition ( tag: "bar", factorToSI: 100000, unitSystem: UnitSystem.SI_UNIT, offset: 0, isCommon: true ) },
            { PressureUnitEnum.technicalAtmosphere, new UnitDefinition ( tag: "at", factorToSI: 98067, unitSystem: UnitSystem.SI_UNIT,offset: 0, isCommon: true ) },
            { PressureUnitEnum.physicalAtmosphere, new UnitDefinition ( tag: "atm", factorToSI: 101330, unitSystem: UnitSystem.SI_UNIT, offset: 0, isCommon: true ) },
            { PressureUnitEnum.Torr, new UnitDefinition ( tag: "Torr", factorToSI: 133.32, unitSystem: UnitSystem.SI_UNIT, offset: 0, isCommon: true ) },
            { PressureUnitEnum.psi, new UnitDefinition ( tag: "psi", factorToSI: 6894.8, unitSystem: UnitSystem.US_UNIT, offset: 0, isCommon: true ) },
        };

        /// <summary>
        /// Returns the definition of all the units in the class PressureUnit
        /// </summary>
        protected override Dictionary<PressureUnitEnum, UnitDefinition> UnitDic
        {
            // The base class resolves text, factor and unit system through this table, so adding a
            // PressureUnitEnum member also needs an entry here.
            get { return unitDef; }
        }

        /// <summary>
        /// Exponents of the SI base dimensions for pressure, in the order the UnitSIDefinition
        /// constructor expects. Pa = kg·m⁻¹·s⁻², so -1, 1, -2 matches a (length, mass, time) order.
        /// </summary>
        internal static readonly UnitSIDefinition unitSIDef = new UnitSIDefinition(-1, 1, -2);

        /// <summary>
        /// Returns the si-definition of an unit
        /// </summary>
        public override UnitSIDefinition SIDefinition
        {
            get { return unitSIDef; }
        }


        #region enums

        /// <summary>
        /// the enum of all the units in this class
        /// </summary>
        public enum PressureUnitEnum : uint
        {
            /// <summary>
            /// These values are used directly as indices by UnitEnumByUint and are exposed as the
            /// uint constants. Renumbering them changes stored and serialized values.
            /// </summary>
            Pascal = 0,
            NewotonPerMeterSquare = 1,
            NewotonPerMillimeterSquare = 2,
            bar = 3,
            technicalAtmosphere = 4,
            physicalAtmosphere = 5,
            Torr = 6,
            psi = 7,
        }
        #endregion
    }
}
