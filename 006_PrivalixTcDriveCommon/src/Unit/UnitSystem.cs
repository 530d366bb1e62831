using System;

namespace Privalix.TcDriveCommon.Unit
{
    /// <summary>
    /// bitmaskisches enum für ein UnitSystem
    /// </summary>
    [Flags]
    public enum UnitSystem
    {
        ///<summary>Identifies a physical SI unit.</summary>
        SI_UNIT = 0x01,
        ///<summary>Identifies a physical US unit, which is based on imperial units.</summary>
        US_UNIT = 0x02,

        /// <summary>
        /// Both flag bits together, so a value with either SI_UNIT or US_UNIT set overlaps ALL.
        /// </summary>
        ALL = SI_UNIT | US_UNIT
    }
}
