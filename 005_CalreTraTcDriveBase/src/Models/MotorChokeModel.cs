/*
 * Accessory model matched to drives by a single pattern from its CompatibleDrive parameter.
 * Without that pattern the model is inconsistent and IsCompatibleDrive returns false. With it, any
 * drive order code that contains a match of the pattern is accepted.
 */
using System.Text.RegularExpressions;
using System.Linq;

namespace CalreTra.TcDriveBase.Models
{
    public class MotorChokeModel : AccessoryModel {
        private string compatibleDrive = "";
        public MotorChokeModel()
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
                return AccessoryTypeEnum.MotorChoke;
            }
        }

        protected override void InitializeModel(AccessoryType type)
        {
            var param = type.Parameter.Where(x => x.Name == AccessoryDataNameType.CompatibleDrive).FirstOrDefault();
            if (null != param)
            {
                compatibleDrive = param.Data.Value;
            }
        }
        public bool IsCompatibleDrive(string driveOrderCode)
        {
            if (string.IsNullOrEmpty(compatibleDrive))
            {
                return false;
            }
            return Regex.Match(driveOrderCode, compatibleDrive).Success;
        }
    }
}
