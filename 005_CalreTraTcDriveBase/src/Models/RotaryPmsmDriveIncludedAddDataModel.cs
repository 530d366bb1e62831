/*
 * Data model for a rotary PMSM motor with an integrated servo drive, built from a motor addendum
 * record. Initialization resolves the electrical motor models with and without brake from the
 * motor pool. From one of these it then resolves the integrated drive model from the drive pool.
 * The consistency check requires the models that the brake options demand, plus that drive. The
 * article wrapper is created through CreateArticle.
 */
using System.Globalization;
using Privalix.TcDriveCommon.Culture;
using Privalix.TcDriveCommon.Systems;
using CalreTra.TcDriveBase.Helper;
using CalreTra.TcDriveBase.Models.OrderCode;
using CalreTra.TcDriveBase.Util;

namespace CalreTra.TcDriveBase.Models
{
    public class RotaryPmsmDriveIncludedAddDataModel : RotaryMotorAddDataModel, IHasPmsmMotorModelWithBrake
    {
        private ICultureExpression articleDescription;

        internal RotaryPmsmDriveIncludedAddDataModel()
            : base()
        {
            // Stays null until initialization finds a drive in the drive pool.
            this.IntegratedDriveModel = null;
        }

        protected override void InitializeModel(MotorAddendumType data)
        {
            base.InitializeModel(data);
            this.articleDescription = IArticleUtil.GetArticleDescription(data.Name);

            // The parsed order code is used only to derive the standard motor order codes below.
            RotaryPmsmDriveIncludedOrderCode orderCode = RotaryPmsmDriveIncludedOrderCode.CreateOrderCode(data.OrderCode, this.PossibleShaftOptions, this.PossibleFeedbacks, this.BrakeOptions);
            this.GeneralOrderCode = data.OrderCode;
            // Reset first, so a lookup that fails below leaves null rather than an earlier value.
            this.PmsmMotorModelWithoutBrake = null;
            this.PmsmMotorModelWithBrake = null;

            // Without an electrical-motor mapping, the motor numbers come from the standard order
            // code with the brake flag off and on. With a mapping, the entries keyed
            // StackingIsPossible and WithBrake|StackingIsPossible are used, and an absent key
            // leaves that model null.
            if (this.ElectricalMotorModel == null)
            {
                // Nr of motor does not depend on brake-Flag;
                string standardOrderCode = orderCode.StandardOrderCode(false);
                this.PmsmMotorModelWithoutBrake = PoolExtra<MotorPoolExtra, DSMotorTypeIArticleModel, MotorDataSheet, MotorPool, DSParameterType>.Instance.LookupSynchronACMotor(standardOrderCode);
                standardOrderCode = orderCode.StandardOrderCode(true);
                this.PmsmMotorModelWithBrake = PoolExtra<MotorPoolExtra, DSMotorTypeIArticleModel, MotorDataSheet, MotorPool, DSParameterType>.Instance.LookupSynchronACMotor(standardOrderCode);
            }
            else
            {
                // Nr of motor depends on brake-Flag;
                string electricalMotorNr;

                if (this.ElectricalMotorModel.TryGetValue(MotorAddDataConfigEnum.StackingIsPossible, out electricalMotorNr))
                {
                    this.PmsmMotorModelWithoutBrake = PoolExtra<MotorPoolExtra, DSMotorTypeIArticleModel, MotorDataSheet, MotorPool, DSParameterType>.Instance.LookupSynchronACMotor(electricalMotorNr);
                }

                if (this.ElectricalMotorModel.TryGetValue(MotorAddDataConfigEnum.WithBrake | MotorAddDataConfigEnum.StackingIsPossible, out electricalMotorNr))
                {
                    this.PmsmMotorModelWithBrake = PoolExtra<MotorPoolExtra, DSMotorTypeIArticleModel, MotorDataSheet, MotorPool, DSParameterType>.Instance.LookupSynchronACMotor(electricalMotorNr);
                }
            }

            // wir bevorzugen das nonBrake-Model zu benutzen. Ist dies leider nicht vorhanden, benutzen wir das Brake
            var pmsmDSModel = this.PmsmMotorModelWithoutBrake != null ? this.PmsmMotorModelWithoutBrake : this.PmsmMotorModelWithBrake;
            // The integrated drive is taken only from the preferred model's IntegratedServoDrive
            // order code; an empty code or a failed drive lookup keeps IntegratedDriveModel null.
            if (pmsmDSModel != null && !string.IsNullOrEmpty(pmsmDSModel.IntegratedServoDrive))
            {
                var driveModel = PoolExtra<DrivePoolExtra, DriveModuleModel, DrivesDataSheet, DrivePool, DriveParameterType>.Instance.LookupFromOrderCode(pmsmDSModel.IntegratedServoDrive);
                if (driveModel != null)
                {
                    this.IntegratedDriveModel = driveModel;
                }
            }
        }

        protected override bool IsDataConsistent()
        {
            // Every check runs and can only clear the flag, so one failed rule is enough to report
            // the model as inconsistent.
            bool isOk = true;
            // A brake-option set with no flags at all is inconsistent.
            if (this.BrakeOptions.Value == 0u)
            {
                isOk = false;
            }

            if (this.BrakeOptions.HasFlag(BrakeDefEnum.HoldingBrake) && this.PmsmMotorModelWithBrake == null)
            {
                // No motor data for Holding brake found
                isOk = false;
            }

            if (this.BrakeOptions.HasFlag(BrakeDefEnum.NoBrake) && this.PmsmMotorModelWithoutBrake == null)
            {
                // No motor data for NON holding brake found
                isOk = false;
            }

            if (this.IntegratedDriveModel == null)
            {
                // no intergrated servo drive in any of both motor models
                isOk = false;
            }

            return isOk;
        }

        public override IArticle CreateArticle()
        {
            return new RotaryPmsmDriveIncludedAddData(this);
        }

        public override string UniqueOrderCode
        {
            get { return this.GeneralOrderCode; }
        }

        /// <summary>
        /// Uses the description parsed from the addendum name during initialization; the field is
        /// null before InitializeModel runs.
        /// </summary>
        public override string GetDescriptionUnparsed(CultureInfo culture)
        {
            return this.articleDescription.GetDescriptionUnparsed(culture);
        }

        public override SynchronAcMotorModel GetPmsmMotorDSModel(bool withBrake = false)
        {
            // Asking for the brake variant when no brake is possible returns null, even if a brake
            // model was loaded.
            if (withBrake && !this.BrakePossible)
            {
                return null;
            }

            if (withBrake)
            {
                return this.PmsmMotorModelWithBrake;
            }
            else
            {
                return this.PmsmMotorModelWithoutBrake;
            }
        }

        #region IHasPmsmMotorModelWithBrake

        public SynchronAcMotorModel PmsmMotorModelWithoutBrake { get; private set; }
        public SynchronAcMotorModel PmsmMotorModelWithBrake { get; private set; }
        public DriveModuleModel IntegratedDriveModel { get; private set; }

        #endregion
    }
}
