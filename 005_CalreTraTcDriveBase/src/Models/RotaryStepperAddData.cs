/*
 * Article for a rotary stepper motor addendum, wrapping its data model and the order-code
 * configuration. The Encoder order-code parameter chooses between the with-encoder and
 * without-encoder length and mass. The encoder flag of the order code chooses the drawing variant.
 * GetNominalData builds a parameter collection from the stepper motor model and the addendum
 * dimensions. Creation from an order code is not supported.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Media;
using Privalix.TcDriveCommon.Culture;
using Privalix.TcDriveCommon.Systems;
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcDriveBase.Helper;
using CalreTra.TcDriveBase.Models;
using CalreTra.TcDriveBase.Models.OrderCode;
using CalreTra.TcDriveBase.Util;
using FeedbackDict = CalreTra.TcDriveBase.Models.FeedbackDict;

namespace CalreTra.TcDriveBase.Models
{
    public class RotaryStepperAddData : Article<RotaryStepperAddDataModel>, IMotorAddData, IRotaryMotorAddData
    {
        private RotaryStepperAddData()
        {
        }

        public RotaryStepperAddData(RotaryStepperAddDataModel model)
            : base(model)
        {
        }


 
        #region BaseClass
        // ==================================================
        protected override RotaryStepperAddDataModel GetDataModelFromOrderCode(string ordercode, string uniqueOrderCode)
        {
            // Always throws; instances are created with the public model constructor instead, as
            // RotaryStepperAddDataModel.CreateArticle does.
            throw new NotSupportedException();
        }

        public override IArticleWithQuantity CreateIArticleWithQuantity()
        {
            return new ArticleWithQuantity<RotaryStepperAddData>(this, 1);
        }

        protected override DSType DataSheetType
        {
            get { return DSType.MotorAddenda; }
        }
        #endregion BaseClass

        #region IMotorAddData
        // ==================================================
        public MotorAddDataModel BaseModel
        {
            // Both views return the same model object.
            get { return this.Model; }
        }

        public RotaryMotorAddDataModel RotaryMotorModel
        {
            get { return this.Model; }
        }
        #endregion IMotorAddData

        #region IRotaryMotorAddData
        public MDDouble MotorLength
        {
            get
            {
                // Encoder value 1 selects the key WithoutEncoder alone; any other value, including
                // 0, uses StackingIsPossible|WithEncoder.
                var motorConfig = MotorAddDataConfigEnum.StackingIsPossible | MotorAddDataConfigEnum.WithEncoder;
                if (this.OrderCodeConfiguration.GetIntParameter("Encoder") == 1)
                {
                    return this.Model.GetMotorLength(MotorAddDataConfigEnum.WithoutEncoder);
                }
                else
                {

                    return this.Model.GetMotorLength(motorConfig);
                }
            }
        }

        public MDDouble MotorMass
        {
            get
            {
                // Applies the same encoder rule as MotorLength to the mass table.
                var motorConfig = MotorAddDataConfigEnum.StackingIsPossible | MotorAddDataConfigEnum.WithEncoder;
                if (this.OrderCodeConfiguration.GetIntParameter("Encoder") == 1)
                {
                    return this.Model.GetMotorMass(MotorAddDataConfigEnum.WithoutEncoder);
                }
                else
                {
                    return this.Model.GetMotorMass(motorConfig);
                }
            }
        }

        public override ImageSource GetTechnicalDrawing()
        {
            // An encoder in the order code selects the Resolver drawing variant; no encoder
            // selects the HiperfaceSksST variant.
            FeedbackDict.FeedbackEnum feedback = this.RotStepperOrderCode.HasEncoder ? FeedbackDict.FeedbackEnum.Resolver : FeedbackDict.FeedbackEnum.HiperfaceSksST;
            var addFile = AddFilePool.Instance.GetXamlFile(this.Model.GetDrawingID(feedback), DSType.MotorAddenda);

            // Whenever the main drawing is found, it is combined with the feather-key measurement
            // drawing; a missing drawing is passed to GetXamlPicture as null.
            if (addFile != null)
            {
                var measurement = AddFilePool.Instance.GetXamlFile(this.Model.MeasurementFeatherKeyID, DSType.MotorAddenda);
                return AddFileUtil.GetStackedXamlPicture(addFile, measurement);
            }
            return AddFileUtil.GetXamlPicture(addFile);
        }

        public override string GetDrawingNote(CultureInfo cult = null)
        {
            cult = CultureHelperBase.CheckCulture(cult);
            // Produces the same note as RotaryPmsmDriveIncludedAddData: the translated
            // ToleranceGeneral pattern filled with the standard name.
            return string.Format(CultureHelperBasic.Inst.GetTranslation("ToleranceGeneral", cult), "DIN ISO 2768 mK");
        }

        public override bool HasStepfile
        {
            get { return this.Model.StepDefinition.HasItems; }
        }

        public override AddFilePool.AddFileSet GetStepfile()
        {
            // The STEP file is always looked up with no brake and the Resolver key, regardless of
            // the encoder choice. A missing STEP file falls back to a zip file under the same ID.
            string dictionaryOut = this.Model.StepDefinition.GetFileID(false, FeedbackDict.FeedbackEnum.Resolver);

            if (dictionaryOut != null)
            {
                var file = AddFilePool.Instance.GetStepFile(dictionaryOut, DSType.MotorAddenda);
                if (file == null)
                {
                    file = AddFilePool.Instance.GetZipFile(dictionaryOut, DSType.MotorAddenda);
                }
                return file;
            }

            return null;
        }

        public override string GetStepfileHyperlink()
        {
            return this.Model.StepDefinition.GetLink(false, FeedbackDict.FeedbackEnum.Resolver);
        }

        private RotaryStepperOrderCode RotStepperOrderCode
        {
            // Null when the configuration is not a RotaryStepperOrderCode.
            get { return this.OrderCodeConfiguration as RotaryStepperOrderCode; }
        }
        #endregion IRotaryMotorAddData

        public RotaryStepperMotorModel StepperMotorModel
        {
            get { return this.Model.StepperMotorModel; }
        }

        #region INominalDataSheetVendor
        // ==================================================
        public override ParameterCollection GetNominalData(CultureInfo cult = null)
        {
            // Definitions and nominalValues are matched by index, so both lists must keep the same
            // order and length of 13 entries.
            var tmpDefinitions = new List<ParameterDefinition>()
            {
                new DoubleParameterDefinition("nomCur", CultureHelperBasic.Inst.GetTranslation("CurrentNominal", cult), UnitType.CURRENT, "I", "n"),
                new DoubleParameterDefinition("inertia", CultureHelperBasic.Inst.GetTranslation("Inertia", cult), UnitType.INERTIA, "I", null, PreferredUnits.Inertia_kgcm2),
                new DoubleParameterDefinition("stillstandTorque", CultureHelperBasic.Inst.GetTranslation("TorqueStandstill", cult), UnitType.TORQUE, "M", "0"),
                new DoubleParameterDefinition("breakdownTorque", CultureHelperBasic.Inst.GetTranslation("TorqueBreakdown", cult), UnitType.TORQUE, "M", "p"),
                new DoubleParameterDefinition("resistance", CultureHelperBasic.Inst.GetTranslation("ResistanceWindingP2P", cult), UnitType.RESISTANCE, "R", "20"),
                new DoubleParameterDefinition("inductance", CultureHelperBasic.Inst.GetTranslation("InductanceWindingP2P", cult), UnitType.INDUCTANCE, "L", ""),
                new DoubleParameterDefinition("steps", CultureHelperBasic.Inst.GetTranslation("StepsPerRotation", cult), UnitType.SCALAR, "n", ""),
                new DoubleParameterDefinition("stepAngle", CultureHelperBasic.Inst.GetTranslation("FullStepAngle", cult), UnitType.ANGLE, "φ", "0", PreferredUnits.Angle_degree),
                new DoubleParameterDefinition("lengthWithEnc", CultureHelperBasic.Inst.GetTranslation("MotorLengthWithEncoder", cult), UnitType.POSITION, "Y", ""),
                new DoubleParameterDefinition("lengthWithoutEnc", CultureHelperBasic.Inst.GetTranslation("MotorLengthWithoutEncoder", cult), UnitType.POSITION, "Y", ""),
                new DoubleParameterDefinition("massWithEnc", CultureHelperBasic.Inst.GetTranslation("MotorMassWithEncoder",cult), UnitType.MASS, "m", ""),
                new DoubleParameterDefinition("massWithoutEnc", CultureHelperBasic.Inst.GetTranslation("MotorMassWithoutEncoder", cult), UnitType.MASS, "m", ""),
                new TextParameterDefinition("IPclass", CultureHelperBasic.Inst.GetTranslation("ProtectionClass", cult), UnitType.SCALAR, "", "")
            };

            // The with-encoder entries use the stacking key and the without-encoder entries use
            // WithoutEncoder alone, mirroring MotorLength and MotorMass.
            MotorAddDataConfigEnum config = MotorAddDataConfigEnum.StackingIsPossible | MotorAddDataConfigEnum.WithEncoder;
            // The step angle is stored in radians as 2π divided by the steps per rotation, so 200
            // steps give about 0.0314 rad, shown as 1.8° through the degree preferred unit. The
            // trailing 0 only fills the IP-class slot.
            var nominalValues = new List<double>()
            {
                this.Model.StepperMotorModel.NominalCurrent.ValueInSI,
                this.Model.StepperMotorModel.Inertia.ValueInSI,
                this.Model.StepperMotorModel.StandstillTorque.ValueInSI,
                this.Model.StepperMotorModel.BreakdownTorque.ValueInSI,
                this.Model.StepperMotorModel.ResistancePh2Ph.ValueInSI,
                this.Model.StepperMotorModel.InductancePh2Ph.ValueInSI,
                (double)this.Model.StepperMotorModel.StepsPerRotation,
                2 * Math.PI / this.Model.StepperMotorModel.StepsPerRotation,
                this.Model.GetMotorLength(config).ValueInSI,
                this.Model.GetMotorLength(MotorAddDataConfigEnum.WithoutEncoder).ValueInSI,
                this.Model.GetMotorMass(config).ValueInSI,
                this.Model.GetMotorMass(MotorAddDataConfigEnum.WithoutEncoder).ValueInSI,
                0
            };

            // Created without values; the numeric entries are filled in the loop below.
            var holder = new ParameterCollection(tmpDefinitions.ToArray(), (double[])null);
            var converter = new IPClassEnumConverter();
            // The IP class is reported for a smooth shaft and converted to text in the requested
            // culture.
            holder.SetTextParameter("IPclass", converter.ConvertTo(this.Model.GetIPClass(PrivalixMotorShaft.SmoothShaft), cult));

            for (int i = 0; i < tmpDefinitions.Count; i++)
            {
                // Skips the text parameter by name, so its placeholder 0 never overwrites the
                // IP-class string.
                if (holder.GetParameterDefinition((uint)i).propertyName != "IPclass")
                {
                    holder.SetParameter((uint)i, nominalValues[i]);
                }
            }

            return holder;
        }


        #endregion INominalDataSheetVendor
    }
}
