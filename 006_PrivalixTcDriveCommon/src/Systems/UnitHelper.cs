using Privalix.TcDriveCommon.Unit;
using System.Collections.Generic;

namespace Privalix.TcDriveCommon.Systems
{

    /// <summary>
    /// Helper for UnitTypes
    /// </summary>
    public static class UnitHelper
    {
        /// <summary>
        /// Checks if the unit can have different move styles. Linear vs Rotationary
        /// </summary>
        /// <param name="type">a unit type</param>
        /// <returns>true, if the unit can have different move syles</returns>
        public static bool IsGeneralMotionUnitType(UnitType type)
        {
            // This relies on the UnitType enum ordering, with all GENERAL_* members declared
            // contiguously from GENERAL_POSITION to GENERAL_MASS.
            return (UnitType.GENERAL_POSITION <= type && type <= UnitType.GENERAL_MASS);
        }

        /// <summary>
        /// Gets the  UnitType based on the move style. Return the untype for the move style from the general unit type.
        /// </summary>
        /// <param name="type">the general unit type</param>
        /// <param name="style">the desired output move style</param>
        /// <returns>the specific unit type</returns>
        public static UnitType GetUnitTypeInMoveStyle(UnitType type, MoveStyle style)
        {
            // The mapping assumes the linear group POSITION..MASS, the rotary group ANGLE..INERTIA
            // and the general group are laid out in parallel, so one offset from the group start
            // picks the same quantity. The style value is added as an offset into the target
            // group.
            if (UnitType.POSITION <= type && type <= UnitType.MASS)
            {
                return (UnitType)((int)style + (int)type);
            }
            else if (UnitType.ANGLE <= type && type <= UnitType.INERTIA)
            {
                // This rebases a rotary type to its offset from ANGLE and then adds the style. For
                // example, ROT_VELOCITY is ANGLE + 1, so the result is style + 1.
                return (UnitType)((int)style - (int)UnitType.ANGLE + (int)type);
            }
            else if (UnitType.GENERAL_POSITION <= type && type <= UnitType.GENERAL_MASS)
            {
                return (UnitType)((int)style - (int)UnitType.GENERAL_POSITION + (int)type);
            }
            // Types outside the three motion groups, such as VOLTAGE, have no move style and are
            // returned unchanged.
            return type;
        }

        /// <summary>
        /// Get the unit from a general unit type in a specific move syle
        /// </summary>
        /// <param name="type">the general unit type</param>
        /// <param name="style">the  the move style</param>
        /// <returns></returns>
        public static Unit.Unit GetUnitInMoveStyle(UnitType type, MoveStyle style)
        {
            return GetUnitFromUnitType(GetUnitTypeInMoveStyle(type, style));
        }

        /// <summary>
        /// Get the unit from a general unit type in a specific move syle
        /// </summary>
        /// <param name="type">the general unit type</param>
        /// <param name="style">the  the move style</param>
        /// <returns></returns>
        public static Unit.Unit GetPreferredUnitInMoveStyle(UnitType type, MoveStyle style, IReadOnlyList<string> preferredUnits)
        {
            var tmp = GetUnitInMoveStyle(type, style);
            // The Text setter is given a name from the unit's display list, or the first entry
            // when no preferred name matches.
            tmp.Text = GetPreferredUnit(tmp, preferredUnits);
            return tmp;
        }

        /// <summary>
        /// Gets the unit name of the units if it is in the list of the prefered units. otherwise the first unit is taken
        /// </summary>
        /// <param name="unit">the unit to choose it disply name</param>
        /// <param name="preferredUnits">the list of the preferes units</param>
        /// <returns></returns>
        public static string GetPreferredUnit(Unit.Unit unit, IReadOnlyList<string> preferredUnits)
        {
            // displayList[0] is the fallback, so the display list must not be empty or the
            // indexing throws.
            var displayList = unit.GetUnitDisplayList();

            if (preferredUnits == null || preferredUnits.Count == 0)
            {
                return displayList[0];
            }

            // The order of preferredUnits is the priority order, and the first entry that the unit
            // can display wins.
            foreach (var item in preferredUnits)
            {
                if (displayList.Contains(item))
                {
                    return item;
                }
            }

            return displayList[0];
        }

        /// <summary>
        /// Helper function to get Unit based on UnitType
        /// </summary>
        /// <param name="type">the unit type</param>
        /// <returns>the unit</returns>
        public static Unit.Unit GetUnitFromUnitType(UnitType type)
        {
            // Every UnitType must be listed here. INHERIT is not, so it reaches the
            // NotImplementedException below.
            switch (type)
            {
                case UnitType.SCALAR:
                    return new ScalarUnit();
                case UnitType.SCALE:
                    return new ScaleUnit();
                case UnitType.POSITION:
                    return new DistanceUnit();
                case UnitType.VELOCITY:
                    return new LinearSpeedUnit();
                case UnitType.ACCELERATION:
                    return new LinearAccelUnit();
                case UnitType.JERK:
                    return new LinearJerkUnit();
                case UnitType.FORCE:
                    return new ForceUnit();
                case UnitType.ANGLE:
                    return new AngleUnit();
                case UnitType.ROT_VELOCITY:
                    return new AngularSpeedUnit();
                case UnitType.ROT_ACCELERATION:
                    return new AngularAccelUnit();
                case UnitType.ROT_JERK:
                    return new AngularJerkUnit();
                case UnitType.TORQUE:
                    return new TorqueUnit();
                case UnitType.MASS:
                    return new MassUnit();
                case UnitType.INERTIA:
                    return new InertiaUnit();
                case UnitType.POWER:
                    return new PowerUnit();
                case UnitType.ENERGY:
                    return new EnergyUnit();
                case UnitType.CURRENT:
                    return new CurrentUnit();
                case UnitType.VOLTAGE:
                    return new VoltageUnit();
                case UnitType.RESISTANCE:
                    return new ResistanceUnit();
                case UnitType.CAPACITANCE:
                    return new CapacitanceUnit();
                case UnitType.INDUCTANCE:
                    return new InductanceUnit();
                case UnitType.TIME:
                    return new TimeUnit();
                case UnitType.DENSITY:
                    return new DensityUnit();
                case UnitType.TORQUE_DIVIDED_BY_CURRENT:
                    return new TorqueConstantUnit();
                case UnitType.VOLTAGE_MULTIPLIED_BY_TIME:
                    return new VoltageConstantUnit();
                case UnitType.VOLTAGE_DIVIDED_BY_VELOCITY:
                    return new VoltageConstantLinearUnit();
                case UnitType.VOLUME:
                    return new VolumeUnit();
                case UnitType.FREQUENCY:
                    return new FrequencyUnit();
                case UnitType.TEMPERATURE:
                    return new TemperatureUnit();
                case UnitType.LINEAR_FEED_CONSTANT:
                    return new LinearFeedConstantUnit();
                case UnitType.GENERAL_POSITION:
                    return new GeneralPosUnit();
                case UnitType.GENERAL_VELOCITY:
                    return new GeneralVelUnit();
                case UnitType.GENERAL_ACCELERATION:
                    return new GeneralAccUnit();
                case UnitType.GENERAL_JERK:
                    return new GeneralJerkUnit();
                case UnitType.GENERAL_FORCE:
                    return new GeneralForceUnit();
                case UnitType.GENERAL_MASS:
                    return new GeneralMassUnit();
                case UnitType.FORCE_DIVIDED_BY_CURRENT:
                    return new ForceConstantUnit();
            }
            // should never happen
            throw new System.NotImplementedException("New UnitType?");
        }
    }
}
