/*
 * Accessory model tied to brake resistances by a regular expression read from the accessory's
 * CompatibleBrakeResistance parameter. A model without that pattern is reported inconsistent and
 * matches no order code.
 */
using System.Text.RegularExpressions;
using System.Linq;

namespace CalreTra.TcDriveBase.Models
{
    public class BrakeResistanceAccessoryModel:AccessoryModel
    {
        private string compatibleBrakeResistance = "";
        public BrakeResistanceAccessoryModel()
        {
        }

        protected override bool IsDataConsistent()
        {
            return !string.IsNullOrEmpty(compatibleBrakeResistance);
        }

        public override AccessoryTypeEnum AccType
        {
            get
            {
                return AccessoryTypeEnum.BrakeResistanceAccessory;
            }
        }

        /// <summary>
        /// Only the first CompatibleBrakeResistance parameter is used; if there is none, the
        /// pattern stays empty.
        /// </summary>
        protected override void InitializeModel(AccessoryType type)
        {
            var param =
                type.Parameter.Where(x => x.Name == AccessoryDataNameType.CompatibleBrakeResistance).FirstOrDefault();
            if (null != param)
            {
                compatibleBrakeResistance = param.Data.Value;
            }
        }

        public bool IsCompatibleBrakeResistance(string brakeResistanceOrderCode)
        {
            if (string.IsNullOrEmpty(compatibleBrakeResistance))
            {
                return false;
            }
            // Regex.Match is unanchored, so the pattern may match anywhere in the order code
            // unless it carries ^ or $ itself.
            return Regex.Match(brakeResistanceOrderCode, compatibleBrakeResistance).Success;
        }

    }
}
