/*
 * Accessory model matched to drives by an order-code pattern and a set of mains supply types, both
 * read from the accessory's parameters. Compatibility needs a pattern match and at least one
 * supply flag shared with the caller's supply.
 */
using System.Text.RegularExpressions;
using System.Linq;

namespace CalreTra.TcDriveBase.Models
{
    public class DriveAccessoryModel:AccessoryModel
    {
        private string compatibleDrive = "";
        /// <summary>
        /// Both flags are set by default, so without a SupplyType parameter any caller supply
        /// containing either flag passes.
        /// </summary>
        private MainSupplyType supplyType = MainSupplyType.PHASE_1_AC | MainSupplyType.PHASE_3_AC;
        public DriveAccessoryModel()
        {
        }

        protected override bool IsDataConsistent()
        {
            return !string.IsNullOrEmpty(compatibleDrive);
        }

        public override AccessoryTypeEnum AccType
        {
            get
            {
                return AccessoryTypeEnum.DriveAccessory;
            }
        }

        protected override void InitializeModel(AccessoryType type)
        {
            var param = type.Parameter.Where(x => x.Name == AccessoryDataNameType.CompatibleDrive).FirstOrDefault();
            if (null != param)
            {
                compatibleDrive = param.Data.Value;
            }
            param = type.Parameter.Where(x => x.Name == AccessoryDataNameType.SupplyType).FirstOrDefault();
            if (null != param)
            {
                // The parameter text is an integer taken as the flag combination; int.Parse throws
                // on anything else.
                supplyType = (MainSupplyType)int.Parse(param.Data.Value);
            }
        }
        public bool IsCompatibleDrive(string driveOrderCode, MainSupplyType supply = MainSupplyType.PHASE_1_AC|MainSupplyType.PHASE_3_AC)
        {
            if (string.IsNullOrEmpty(compatibleDrive))
            {
                return false;
            }
            // The bitwise AND demands a shared flag. An accessory limited to PHASE_3_AC rejects a
            // caller passing only PHASE_1_AC, but accepts the default argument, which has both
            // flags.
            return Regex.Match(driveOrderCode, compatibleDrive).Success && 0 != (supply & supplyType);
        }

        public MainSupplyType SupplyType { get { return supplyType; } }
    }
}
