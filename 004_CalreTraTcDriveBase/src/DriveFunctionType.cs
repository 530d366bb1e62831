/*
 * Defines drive functions as named flag values, each with a display name and a translation key.
 * The eight functions take one bit each, from 0x0001 to 0x0080, so they can be combined bitwise,
 * and ALL is 0xFF with no translation key.
 */
using Privalix.TcDriveCommon.Helper;

namespace CalreTra.TcDriveBase
{
    public class DriveFunctionType : EnumerationFlagTranslation<DriveFunctionType>
    {
        //TwinCAT base types & functions
        public static readonly DriveFunctionType POWER_SUPPLY_FUNCTION = new DriveFunctionType(0x0001u, "POWER_SUPPLY_FUNCTION", "PowerSupply");
        public static readonly DriveFunctionType CAPACITANCE_FUNCTION = new DriveFunctionType(0x0002u, "CAPACITANCE_FUNCTION", "Capacitance");
        public static readonly DriveFunctionType AXIS_FUNCTION = new DriveFunctionType(0x0004u, "AXIS_FUNCTION", "Axis");
        public static readonly DriveFunctionType CHOPPER_FUNCTION = new DriveFunctionType(0x0008u, "CHOPPER_FUNCTION", "Chopper");
        public static readonly DriveFunctionType BRAKING_FUNCTION = new DriveFunctionType(0x0010u, "BRAKING_FUNCTION", "BrakeResistanceInternal");
        public static readonly DriveFunctionType REGENERATOR_FUNCTION = new DriveFunctionType(0x0020u, "REGENERATOR_FUNCTION", "PowerFeedback");
        public static readonly DriveFunctionType COUPLING_FUNCTION = new DriveFunctionType(0x0040, "COUPLING_FUNCTION", "DClinkCoupling");
        //extended functions
        public static readonly DriveFunctionType INTEGRATED_AXIS_FUNCTION = new DriveFunctionType(0x0080, "INTEGRATED_AXIS_FUNCTION", "IntegratedAxis");

        /// <summary>
        /// 0xFF is the OR of all eight function bits above, so any combination of them is contained
        /// in ALL.
        /// </summary>
        public static readonly DriveFunctionType ALL = new DriveFunctionType(0xFFu, "ALL", null);

        public DriveFunctionType()
        {
        }
        protected DriveFunctionType(uint value, string dispName, string translKey) : base(value, dispName, translKey)
        {
        }

        /// <summary>
        /// Builds an instance for any value with the given display name and no translation key. For
        /// example, 0x0005 combines the power-supply and axis bits.
        /// </summary>
        public override EnumerationBaseFlag CreateEnumerationFlag(uint value, string dispName)
        {
            return new DriveFunctionType(value, dispName, null);
        }
    }
}
