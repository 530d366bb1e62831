/*
 * Defines gearbox output geometries as bit flags on the translation-aware enumeration base; each
 * named value has its own bit so they can combine, and the factory override builds other values
 * without a translation key.
 */
using Privalix.TcDriveCommon.Helper;

namespace CalreTra.TcDriveBase.Models
{
    public class GearboxOutputGeometry : EnumerationFlagTranslation<GearboxOutputGeometry>
    {
        public GearboxOutputGeometry() : base() { }
        private GearboxOutputGeometry(uint value, string dispName, string translKey) : base(value, dispName, translKey) { }
        public static readonly GearboxOutputGeometry Shaft = new GearboxOutputGeometry(1, "Shaft", "GearboxEnumShaft");
        public static readonly GearboxOutputGeometry Flange = new GearboxOutputGeometry(2, "Flange", "GearboxEnumFlange");
        public static readonly GearboxOutputGeometry HollowShaft = new GearboxOutputGeometry(4, "HollowShaft", "GearboxEnumHollowShaft");
        /// <summary>
        /// All is 7, the union of Shaft (1), Flange (2) and HollowShaft (4), and has no translation
        /// key.
        /// </summary>
        public static readonly GearboxOutputGeometry All = new GearboxOutputGeometry(7, "All", null);

        public override EnumerationBaseFlag CreateEnumerationFlag(uint value, string dispName)
        {
            return new GearboxOutputGeometry(value, dispName, null);
        }
    }
}
