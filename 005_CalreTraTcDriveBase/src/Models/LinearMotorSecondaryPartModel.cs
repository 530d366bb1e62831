/*
 * Accessory model for a linear motor's secondary part, holding a motor order-code pattern and a
 * length, both read from its parameters. It is consistent only when both were found, and
 * IsCompatibleMotor tests motor order codes against the pattern.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using Privalix.TcDriveCommon.Unit;

namespace CalreTra.TcDriveBase.Models
{
    public class LinearMotorSecondaryPartModel : AccessoryModel
    {
        private string compatibleMotor="";
        private MDDouble length;
        public LinearMotorSecondaryPartModel() {}

        protected override bool IsDataConsistent()
        {
            return !string.IsNullOrEmpty(compatibleMotor) && length != null;
        }

        public override AccessoryTypeEnum AccType
        {
            get
            {
                return AccessoryTypeEnum.LinearMotorSecondaryPart;
            }
        }

        protected override void InitializeModel(AccessoryType type)
        {
            // Parameters are scanned in order, so a repeated CompatibleMotor or Length overwrites
            // the earlier value.
            foreach (var param in type.Parameter)
            {
                switch (param.Name)
                {
                    case AccessoryDataNameType.CompatibleMotor:
                        {
                            compatibleMotor = param.Data.Value;
                        }
                        break;
                    case AccessoryDataNameType.Length:
                        {
                            // Parsed with the invariant culture, so "1.5" is read as one and a
                            // half on any machine; double.Parse throws on text that is not a
                            // number.
                            length = new MDDouble(double.Parse(param.Data.Value, CultureInfo.InvariantCulture), new DistanceUnit());
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        public bool IsCompatibleMotor(string motorOrderCode)
        {
            if (string.IsNullOrEmpty(compatibleMotor))
            {
                return false;
            }
            // Unanchored match, so the pattern can occur anywhere in the motor order code.
            return Regex.Match(motorOrderCode, compatibleMotor).Success;
        }

        public MDDouble Length { get { return length; } }
    }
}
