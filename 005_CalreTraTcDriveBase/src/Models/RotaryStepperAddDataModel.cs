/*
 * Data model for a rotary stepper motor addendum. Initialization resolves the stepper motor record
 * from the motor pool by the standard order code, and the model counts as consistent only when
 * that record was found. It also builds the localized article description and never supplies a
 * PMSM motor model.
 */
using System.Globalization;
using Privalix.TcDriveCommon.Culture;
using Privalix.TcDriveCommon.Helper;
using Privalix.TcDriveCommon.Systems;
using CalreTra.TcDriveBase.Helper;
using CalreTra.TcDriveBase.Models.OrderCode;

namespace CalreTra.TcDriveBase.Models
{
    public class RotaryStepperAddDataModel : RotaryMotorAddDataModel
    {
        internal RotaryStepperAddDataModel()
            : base()
        {
        }

        protected override void InitializeModel(MotorAddendumType data)
        {
            base.InitializeModel(data);
            this.GeneralOrderCode = data.OrderCode;

            // The standard order code derived from the parsed addendum code is the key for the
            // stepper motor lookup.
            RotaryStepperOrderCode orderCode = new RotaryStepperOrderCode(data.OrderCode, this.PossibleShaftOptions, true);
            this.StepperMotorModel = PoolExtra<MotorPoolExtra, DSMotorTypeIArticleModel, MotorDataSheet, MotorPool, DSParameterType>.Instance.LookupRotaryStepperMotorOrderCode(orderCode.StandardOrderCode());
        }
        protected override bool IsDataConsistent()
        {
            if (this.StepperMotorModel == null)
            {
                return false;
            }
            return true;
        }

        public override IArticle CreateArticle()
        {
            return new RotaryStepperAddData(this);
        }

        public override string UniqueOrderCode
        {
            get { return this.GeneralOrderCode; }
        }

        public override string GetDescriptionUnparsed(CultureInfo cult)
        {
            cult = CultureHelperBase.CheckCulture(cult);

            // Non-breaking spaces keep each value together with its unit and symbol on one line.
            const char noBreakSpace = '\u00A0';

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append(CultureHelperBasic.Inst.GetTranslation("StepperMotor", cult)).Append(", 24…50" + noBreakSpace + "V" + noBreakSpace + "DC");

            sb.Append(", M_0" + noBreakSpace + "=" + noBreakSpace);
            // Formats to one decimal place, so a standstill torque of 1.23 Nm becomes 1.2. The
            // format uses the current culture, not cult.
            sb.Append(string.Format("{0:F1}", this.StepperMotorModel.StandstillTorque.ValueInSI));
            sb.Append(noBreakSpace + "Nm");

            sb.Append(", I_n" + noBreakSpace + "=" + noBreakSpace);
            sb.Append(string.Format("{0:F1}", this.StepperMotorModel.NominalCurrent.ValueInSI));
            sb.Append(noBreakSpace + "A");

            return sb.ToString();
        }

        #region IPmsmMotorModelWithBrake
        public RotaryStepperMotorModel StepperMotorModel { get; private set; }

        public override SynchronAcMotorModel GetPmsmMotorDSModel(bool withBrake = false)
        {
            // This model never supplies a synchronous AC motor model, with or without brake.
            return null;
        }
        #endregion IPmsmMotorModelWithBrake
    }
}
