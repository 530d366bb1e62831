using System.Collections.Generic;

namespace Privalix.TcDriveCommon.Systems
{
    /// <summary>
    /// Holds all the prefered units
    /// </summary>
    public static class PreferredUnits
    {
        /// <summary>
        /// Static Constructor
        /// </summary>
        static PreferredUnits()
        {
            // Each list is in priority order for GetPreferredUnit. Later entries are used only
            // when the unit's display list lacks the earlier ones.
            PreferredUnitsDict = new Dictionary<UnitType, List<string>>();
            PreferredUnitsDict.Add(UnitType.POSITION, new List<string> { "mm", "in" });
            PreferredUnitsDict.Add(UnitType.INERTIA, new List<string> { "kgcm²", "lbin²" });
            PreferredUnitsDict.Add(UnitType.ANGLE, new List<string> { "°" });
            PreferredUnitsDict.Add(UnitType.ROT_VELOCITY, new List<string> { "rpm" });
            PreferredUnitsDict.Add(UnitType.ROT_ACCELERATION, new List<string> { "°/s²" });
            PreferredUnitsDict.Add(UnitType.SCALE, new List<string> { "%" });
            PreferredUnitsDict.Add(UnitType.DENSITY, new List<string> { "kg/l", "lb/in³" });
            PreferredUnitsDict.Add(UnitType.VOLUME, new List<string> { "dm³", "in³" });
            // A general mass can be a linear mass or a rotary inertia, so kg is listed with the
            // inertia units for whichever style resolves.
            PreferredUnitsDict.Add(UnitType.GENERAL_MASS, new List<string> { "kg", "kgcm²", "lbin²" });
            // mm and ° cover the linear and rotary styles. in is used only when a linear unit
            // cannot show mm.
            PreferredUnitsDict.Add(UnitType.GENERAL_POSITION, new List<string> { "mm", "°", "in" });
            PreferredUnitsDict.Add(UnitType.GENERAL_VELOCITY, new List<string> { "m/s", "rpm" });
            PreferredUnitsDict.Add(UnitType.GENERAL_ACCELERATION, new List<string> { "m/s²", "°/s²" });
            PreferredUnitsDict.Add(UnitType.LINEAR_FEED_CONSTANT, new List<string> { "mm/U", "in/rev" });
            PreferredUnitsDict.Add(UnitType.CAPACITANCE, new List<string> { "µF" });
            PreferredUnitsDict.Add(UnitType.INDUCTANCE, new List<string> { "mH" });
            PreferredUnitsDict.Add(UnitType.TIME, new List<string> { "h" });
        }

        /// <summary>
        /// Property to access the Dictionary.
        /// </summary>
        public static Dictionary<UnitType, List<string>> PreferredUnitsDict { get; private set; }

        /// <summary>
        /// Units for general positions, preferred mm, if not possible degree or created inch
        /// </summary>
        public static List<string> GenPos_mmDegree { get { return PreferredUnitsDict[UnitType.GENERAL_POSITION]; } }

        /// <summary>
        /// Units for general velocity, preferred m/s, if not possible rpm or created in/s
        /// </summary>
        public static List<string> GenVel_msRpm { get { return PreferredUnitsDict[UnitType.GENERAL_VELOCITY]; } }

        /// <summary>
        /// Units for general accelration, preferred m/s², if not possible °/s² or created in/s²
        /// </summary>
        public static List<string> GenAcc_ms2DegreeS { get { return PreferredUnitsDict[UnitType.GENERAL_ACCELERATION]; } }

        /// <summary>
        /// Units for general inertia, preferred kg, if not possible kgcm² or created lb in²
        /// </summary>
        public static List<string> GenMass_kgKgcm2 { get { return PreferredUnitsDict[UnitType.GENERAL_MASS]; } }

        /// <summary>
        /// Units for length, preferred mm, if not possible created inch
        /// </summary>
        public static List<string> Length_mm { get { return PreferredUnitsDict[UnitType.POSITION]; } }

        /// <summary>
        /// Units for inertia, preferred kgcm², if not possible created lbin²
        /// </summary>
        public static List<string> Inertia_kgcm2 { get { return PreferredUnitsDict[UnitType.INERTIA]; } }

        /// <summary>
        /// Units for angles, preferred °
        /// being a default value for the units, this entry will never be null 
        /// </summary>
        public static List<string> Angle_degree { get { return PreferredUnitsDict[UnitType.ANGLE]; } }

        /// <summary>
        /// Units for rotation speed, preferred rpm
        /// </summary>
        public static List<string> RotVel_rpm { get { return PreferredUnitsDict[UnitType.ROT_VELOCITY]; } }

        /// <summary>
        /// Units for rotation acceleration, preferred °/s²
        /// </summary>
        public static List<string> RotAcc_degreeS2 { get { return PreferredUnitsDict[UnitType.ROT_ACCELERATION]; } }

        /// <summary>
        /// Units for scale units, preferred %, will never be null. (has one default value)
        /// </summary>
        public static List<string> Scale_percent { get { return PreferredUnitsDict[UnitType.SCALE]; } }

        /// <summary>
        /// Units for density, preferred kg/l, if not possible created lb/in³
        /// </summary>
        public static List<string> Density_kgl { get { return PreferredUnitsDict[UnitType.DENSITY]; } }

        /// <summary>
        /// Units fpr volume, preferred dm³. if not possible created in³
        /// </summary>
        public static List<string> Volume_dm3 { get { return PreferredUnitsDict[UnitType.VOLUME]; } }

        /// <summary>
        /// Units for linear feed constant, preferred mm/U, if not possible created in/rev
        /// </summary>
        public static List<string> LinFeedConst_mmU { get { return PreferredUnitsDict[UnitType.LINEAR_FEED_CONSTANT]; } }

        /// <summary>
        /// Units for capacitance, preferred µF
        /// </summary>
        public static List<string> Capacitance_muF { get { return PreferredUnitsDict[UnitType.CAPACITANCE]; } }

        /// <summary>
        /// Units fpr inductance, preferred mH
        /// </summary>
        public static List<string> Inductance_mH { get { return PreferredUnitsDict[UnitType.INDUCTANCE]; } }

        /// <summary>
        /// Units for time, preferred h
        /// </summary>
        public static List<string> Time_h { get { return PreferredUnitsDict[UnitType.TIME]; } }
    }
}
