/*
 * Accessory model for the DC link, matched by a product group pattern rather than an order code.
 * The pattern comes from the CompatibleProductGroup parameter and is required for consistency;
 * without it every product group is rejected.
 */
using System.Text.RegularExpressions;
using System.Linq;

namespace CalreTra.TcDriveBase.Models
{
    class DcLinkAccessoryModel : AccessoryModel
    {
        private string compatibleProductGroup = "";
        public DcLinkAccessoryModel()
        {
        }

        protected override bool IsDataConsistent()
        {
            return !string.IsNullOrEmpty(compatibleProductGroup);
        }
        public override AccessoryTypeEnum AccType
        {
            get
            {
                return AccessoryTypeEnum.DCLinkAccessory ;
            }
        }

        protected override void InitializeModel(AccessoryType type)
        {
            var param = type.Parameter.Where(x => x.Name == AccessoryDataNameType.CompatibleProductGroup).FirstOrDefault();
            if (null != param)
            {
                compatibleProductGroup = param.Data.Value;
            }
        }

        public bool IsCompatibleProductGroup(string productGroup)
        {
            if (string.IsNullOrEmpty(compatibleProductGroup))
            {
                return false;
            }
            // The product group text is tested with an unanchored match, so the pattern may hit
            // any part of it.
            return Regex.Match(productGroup, compatibleProductGroup).Success;
        }
    }
}
