using System.Collections.Generic;

namespace Privalix.TcDriveCommon.Systems
{
    /// <summary>
    /// Defintion of a port of a system
    /// </summary>
    public struct PortDefinition
    {
        /// <summary>
        /// Port width of this port
        /// </summary>
        public readonly uint portWidth;

        /// <summary>
        /// Short name for this port
        /// </summary>
        public readonly string shortName;

        /// <summary>
        /// Complete name for this port
        /// </summary>
        public readonly string name;

        /// <summary>
        /// List of names for the signals of this port
        /// </summary>
        public readonly List<string> portNames;

        /// <summary>
        /// List of units of all signals of this port
        /// </summary>
        public readonly List<UnitType> units;


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="portWidth">Port width of this port</param>
        /// <param name="shortName">Short name for this port</param>
        /// <param name="name">Complete name for this port</param>
        /// <param name="portNames">List of names for the signals of this port</param>
        /// <param name="units">List of units of all signals of this port</param>
        public PortDefinition(uint portWidth, string shortName, string name, List<string> portNames, List<UnitType> units)
        {
            // portNames and units are stored by reference, not copied. AddConnection indexes units
            // up to portWidth, so units needs at least portWidth entries.
            this.portWidth = portWidth;
            this.shortName = shortName;
            this.name = name;
            this.portNames = portNames;
            this.units = units;
        }
    }

}
