/*
 * Accessory model linked to cables by a regular expression from its CompatibleCable parameter.
 * Without that pattern the model is inconsistent and IsCompatibleCable returns false for every
 * code.
 */
using System.Text.RegularExpressions;
using System.Linq;

namespace CalreTra.TcDriveBase.Models
{
    public class CableAccessoryModel:AccessoryModel
    {
        private string compatibleCable = "";
        public CableAccessoryModel()
        {
        }

        protected override bool IsDataConsistent()
        {
            return !string.IsNullOrEmpty(compatibleCable);
        }

        public override AccessoryTypeEnum AccType
        {
            get
            {
                return AccessoryTypeEnum.CableAccessory;
            }
        }

        /// <summary>
        /// Only the first CompatibleCable parameter counts; any later ones are ignored.
        /// </summary>
        protected override void InitializeModel(AccessoryType type)
        {
            var param =
                type.Parameter.Where(x => x.Name == AccessoryDataNameType.CompatibleCable).FirstOrDefault();
            if (null != param)
            {
                
                compatibleCable = param.Data.Value;
            }
        }

        public bool IsCompatibleCable(string cableOrderCode)
        {
            if (string.IsNullOrEmpty(compatibleCable))
            {
                return false;
            }
            // Unanchored, so a match anywhere in the cable order code is enough.
            return Regex.Match(cableOrderCode, compatibleCable).Success;
        }

    }
}
