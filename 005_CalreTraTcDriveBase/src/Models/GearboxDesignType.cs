/*
 * Defines gearbox design choices as flag values on a translation-aware enumeration base, with
 * named instances built through a private constructor and a factory override that makes further
 * instances without a translation key.
 */
using Privalix.TcDriveCommon.Helper;

namespace CalreTra.TcDriveBase.Models
{
    public class GearboxDesignType : EnumerationFlagTranslation<GearboxDesignType>
    {
        public GearboxDesignType() : base() { }
        private GearboxDesignType(uint value, string dispName, string translKey) : base(value, dispName, translKey) { }
        public static readonly GearboxDesignType Collinear = new GearboxDesignType(1, "Colinear", "GearboxEnumCollinear");
        public static readonly GearboxDesignType Angular = new GearboxDesignType(2, "Angular", "GearboxEnumAngular");
        /// <summary>
        /// All is 3, the bitwise union of Collinear (1) and Angular (2), and has no translation
        /// key.
        /// </summary>
        public static readonly GearboxDesignType All = new GearboxDesignType(3, "All", null);

        public override EnumerationBaseFlag CreateEnumerationFlag(uint value, string dispName)
        {
            return new GearboxDesignType(value, dispName, null);
        }
    }
}
