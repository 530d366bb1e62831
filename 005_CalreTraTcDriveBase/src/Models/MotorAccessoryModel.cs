/*
 * Accessory model matched to motors by an order-code pattern, optionally narrowed by a drive
 * pattern; both come from the accessory's parameters. Only the motor pattern is required for
 * consistency.
 */
using System.Text.RegularExpressions;
using System.Linq;

namespace CalreTra.TcDriveBase.Models
{
    public class MotorAccessoryModel:AccessoryModel
    {
        /// <summary>
        /// Both properties stay null, not empty, until their parameter is found; the
        /// string.IsNullOrEmpty checks cover both cases.
        /// </summary>
        public string compatibleDrive { get; private set; }
        public string compatibleMotor { get; private set;}
        public MotorAccessoryModel()
        {
        }

        protected override bool IsDataConsistent()
        {
            return !string.IsNullOrEmpty(compatibleMotor);
        }

        public override AccessoryTypeEnum AccType
        {
            get
            {
                return AccessoryTypeEnum.MotorAccessory;
            }
        }

        protected override void InitializeModel(AccessoryType type)
        {
            var param = type.Parameter.Where(x => x.Name == AccessoryDataNameType.CompatibleMotor).FirstOrDefault();
            if (null != param)
            {
                compatibleMotor = param.Data.Value;
            }
            param = type.Parameter.Where(x => x.Name == AccessoryDataNameType.CompatibleDrive).FirstOrDefault();
            if (null != param)
            {
                compatibleDrive = param.Data.Value;
            }

        }

        /// <summary>
        /// The drive is checked only when the motor matched and both a drive code and a drive
        /// pattern exist. After a motor match, a null drive code returns true, while a drive code
        /// that fails the drive pattern returns false.
        /// </summary>
        public bool IsCompatibleMotor(string motorOrderCode, string driveOrderCode = null)
        {
            if (string.IsNullOrEmpty(compatibleMotor))
            {
                return false;
            }
            bool result = Regex.Match(motorOrderCode, compatibleMotor).Success;
            if (!result || string.IsNullOrEmpty(driveOrderCode) || string.IsNullOrEmpty(compatibleDrive)) 
            {
                return result;
            }
            return Regex.Match(driveOrderCode,compatibleDrive).Success;
        }

    }
}
