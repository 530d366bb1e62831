/*
 * Article for a rotary PMSM motor with an integrated servo drive, wrapping its data model and the
 * order-code configuration. Brake and shaft choices are read from and written to the order-code
 * parameters BrakingOption and ShaftDefinition. Those choices then pick the motor length, the
 * electrical motor model and the drawing and STEP variant. The integrated drive module is built
 * once in the constructor from the model's drive model. Drawings and STEP files are always
 * requested for the Oct24BitST_Safe feedback variant.
 */
using System;
using System.Globalization;
using System.Windows.Media;
using Privalix.TcDriveCommon.Culture;
using Privalix.TcDriveCommon.Helper;
using Privalix.TcDriveCommon.Systems;
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcDriveBase.Models;
using CalreTra.TcDriveBase.Models.OrderCode;
using CalreTra.TcDriveBase.Util;

namespace CalreTra.TcDriveBase.Models
{
    public class RotaryPmsmDriveIncludedAddData : Article<RotaryPmsmDriveIncludedAddDataModel>,
        IMotorAddData,
        IRotaryMotorAddData,
        IPmsmMotorAddData,
        IRotaryPmsmAddData,
        IGetNomDataRotaryPmsm,
        IComparable,
        IComparable<RotaryPmsmDriveIncludedAddData>
    {
        protected RotaryPmsmDriveIncludedAddData()
        {
        }

        public RotaryPmsmDriveIncludedAddData(RotaryPmsmDriveIncludedAddDataModel model)
            : base(model)
        {
            // Wraps the drive model found during model initialization; the model's
            // IsDataConsistent reports false when that drive model is null.
            this.IntegratedDrive = new DriveModule(model.IntegratedDriveModel);
        }

        public DriveModule IntegratedDrive { get; private set; }
        #region BaseClass
        // ==================================================
        protected override RotaryPmsmDriveIncludedAddDataModel GetDataModelFromOrderCode(string ordercode, string uniqueOrderCode)
        {
            // Delegates to the shared motor lookup, typed to this model class.
            return GetMotorDataModelFromOrderCode<RotaryPmsmDriveIncludedAddDataModel>(ordercode, uniqueOrderCode);
        }

        public override ParameterCollection GetNominalData(CultureInfo cult)
        {
            return RotaryPmsmAddData.CreateNominalData(this, cult).CreateParamCollection();
        }

        public override IArticleWithQuantity CreateIArticleWithQuantity()
        {
            return new ArticleWithQuantity<RotaryPmsmDriveIncludedAddData>(this, 1);
        }

        public override ImageSource GetTechnicalDrawing()
        {
            // The drawing ID is chosen for the Oct24BitST_Safe feedback, and the lookup result may
            // be null.
            var addFile = AddFilePool.Instance.GetXamlFile(this.Model.GetDrawingID(FeedbackDict.FeedbackEnum.Oct24BitST_Safe), DSType.MotorAddenda);

            // With a feather-key shaft and a found drawing, the feather-key measurement drawing is
            // combined with it; otherwise only the main drawing, possibly null, is rendered.
            if (this.HasFeatherKey && addFile != null)
            {
                var measurement = AddFilePool.Instance.GetXamlFile(this.Model.MeasurementFeatherKeyID, DSType.MotorAddenda);
                return AddFileUtil.GetStackedXamlPicture(addFile, measurement);
            }
            return AddFileUtil.GetXamlPicture(addFile);
        }

        public override string GetDrawingNote(CultureInfo cult = null)
        {
            cult = CultureHelperBase.CheckCulture(cult);
            // Fills the translated ToleranceGeneral pattern with the tolerance standard name,
            // after the culture has passed through CheckCulture.
            return string.Format(CultureHelperBasic.Inst.GetTranslation("ToleranceGeneral", cult), "DIN ISO 2768 mK");
        }

        protected override DSType DataSheetType
        {
            get { return DSType.MotorAddenda; }
        }

        public override bool HasStepfile
        {
            get { return this.Model.StepDefinition.HasItems; }
        }

        public override AddFilePool.AddFileSet GetStepfile()
        {
            // An unset brake choice counts as no brake, and the feedback key is fixed to
            // Oct24BitST_Safe.
            string dictionaryOut = this.Model.StepDefinition.GetFileID(this.HasBrake.HasValue ? this.HasBrake.Value : false, FeedbackDict.FeedbackEnum.Oct24BitST_Safe);
            if (dictionaryOut != null)
            {
                var file = AddFilePool.Instance.GetStepFile(dictionaryOut, DSType.MotorAddenda);
                // When no STEP file is registered under the ID, the same ID is tried as a zip
                // file; the result can still be null.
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
            return this.Model.StepDefinition.GetLink(this.HasBrake.HasValue ? this.HasBrake.Value : false, FeedbackDict.FeedbackEnum.Oct24BitST_Safe);
        }
        #endregion BaseClass

        #region IRotaryPmsmAddData
        // ==================================================

        public bool? HasBrake
        {
            // Reads the brake selection from the order code cast to
            // RotaryPmsmDriveIncludedOrderCode.
            get { return (this.OrderCodeConfiguration as RotaryPmsmDriveIncludedOrderCode).BrakeIsSelected; }
            // Encodes the choice as BrakingOption 2 for brake, 1 for no brake and 0 for unset.
            // Nothing is written when the order code lacks that parameter. MotorModel reads values
            // above 1 as the brake variant.
            set { if (OrderCodeConfiguration.HasParameter("BrakingOption"))
                    {
                        if (value.HasValue)
                        {
                            OrderCodeConfiguration.SetParameter("BrakingOption", value.Value ? 2d : 1d);
                        }
                        else
                        {
                            OrderCodeConfiguration.SetParameter("BrakingOption", 0d);
                        }
                    }
            }
        }

        public bool HasFeatherKey
        {
            get
            {
                PrivalixMotorShaft shaft = this.ShaftOption;
                // True for the three shaft variants that carry a feather-key groove, with or
                // without a sealing ring or sealing air.
                return shaft == PrivalixMotorShaft.FeatherKeyGroove || shaft == PrivalixMotorShaft.SealingRingFeatherKeyGroove || shaft == PrivalixMotorShaft.SealingRingFeatherKeySealingAir;
            }
        }

        public PrivalixMotorShaft ShaftOption
        {
            get
            {
                if (this.OrderCodeConfiguration.HasParameter("ShaftDefinition"))
                {
                    // ShaftDefinition is 1-based: value n selects flag bit n-1, so 2 gives 1u << 1
                    // = 2. A value of 0 or a missing parameter means Unknown.
                    int shaftDefinition = this.OrderCodeConfiguration.GetIntParameter("ShaftDefinition");
                    if (shaftDefinition == 0)
                    {
                        return PrivalixMotorShaft.Unknown;
                    }
                    return EnumerationFlag<PrivalixMotorShaft>.FromValue(1u << (shaftDefinition - 1));
                }
                return PrivalixMotorShaft.Unknown;
            } 
            set
            {
                try 
                {
                    // Writes codes 1 to 6 for the six named shaft variants; any other value, such
                    // as Unknown, leaves the parameter unchanged.
                    if (OrderCodeConfiguration.HasParameter("ShaftDefinition"))
                    {
                        if (value == PrivalixMotorShaft.SmoothShaft)
                        {
                            OrderCodeConfiguration.SetIntParameter("ShaftDefinition", 1);
                        }
                        else if (value == PrivalixMotorShaft.FeatherKeyGroove)
                        {
                            OrderCodeConfiguration.SetIntParameter("ShaftDefinition", 2);
                        }
                        else if (value == PrivalixMotorShaft.SealingRingSmoothShaft)
                        {
                            OrderCodeConfiguration.SetIntParameter("ShaftDefinition", 3);
                        }
                        else if (value == PrivalixMotorShaft.SealingRingFeatherKeyGroove)
                        {
                            OrderCodeConfiguration.SetIntParameter("ShaftDefinition", 4);
                        }
                        else if (value == PrivalixMotorShaft.SealingRingSmoothShaftSealingAir)
                        {
                           OrderCodeConfiguration.SetIntParameter("ShaftDefinition", 5);
                        }
                        else if (value == PrivalixMotorShaft.SealingRingFeatherKeySealingAir)
                        {
                            OrderCodeConfiguration.SetIntParameter("ShaftDefinition", 6);
                        }
                    }
                 }
                    catch (Exception)
                    {

                    }
            }
        }
        #endregion IRotaryPmsmAddData

        #region IMotorAddData
        // ==================================================
        public MotorAddDataModel BaseModel
        {
            get
            {
                // The same model object serves as both the base view and the rotary view.
                return this.Model;
            }
        }

        public RotaryMotorAddDataModel RotaryMotorModel
        {
            get
            {
                return this.Model;
            }
        }
        #endregion IMotorAddData

        #region IRotaryMotorAddData, IRotaryPmsmAddData

        public MDDouble MotorLength
        {
            get
            {
                // Stacking is always part of the key. WithBrake is added only when a brake is
                // explicitly selected, so both unset and false give the no-brake length.
                MotorAddDataConfigEnum config = MotorAddDataConfigEnum.StackingIsPossible;

                if (this.HasBrake.HasValue)
                {
                    if (this.HasBrake.Value)
                    {
                        config |= MotorAddDataConfigEnum.WithBrake;
                    }
                }
                return this.Model.GetMotorLength(config);
            }
        }

        public SynchronAcMotorModel MotorModel
        {
            get
            {
                if (this.Model.BrakePossible)
                {
                    // With a brake possible and BrakingOption set, values above 1 pick the brake
                    // model and any other set value picks the model without brake.
                    if (this.OrderCodeConfiguration.HasParameter("BrakingOption") && this.OrderCodeConfiguration.ParameterIsSet("BrakingOption"))
                    {
                        if (this.OrderCodeConfiguration.GetParameter("BrakingOption") > 1d)
                        {
                            return this.MotorModelWithBrake;
                        }
                        else
                        {
                            return this.MotorModelWithoutBrake;
                        }
                    }
                    else
                    {
                        // brake selection is not made yet. Then use whatever model(no difference )
                        if (this.MotorModelWithoutBrake == null)
                        {
                            return this.MotorModelWithBrake;
                        }
                        else
                        {
                            return this.MotorModelWithoutBrake;
                        }
                    }

                }
                else
                {
                    // If there is no brakePossible, use the motor without brake
                    return this.MotorModelWithoutBrake;
                }
            }
        }

        public SynchronAcMotorModel MotorModelWithoutBrake
        {
            get 
            {
                // Returns null when the data model or its no-brake motor model is missing, so
                // callers of MotorModel must handle null.
                if (this.Model == null || this.Model.PmsmMotorModelWithoutBrake == null)
                {
                    return null;
                }
                else
                {
                    return this.Model.PmsmMotorModelWithoutBrake;
                }   
            }
        }
        public SynchronAcMotorModel MotorModelWithBrake
        {
            get 
            {
                if (this.Model == null || this.Model.PmsmMotorModelWithBrake == null)
                {
                    return null;
                }
                else
                {
                    return this.Model.PmsmMotorModelWithBrake;
                }  
            }
        }

        #endregion IRotaryMotorAddData, IRotaryPmsmAddData

        #region IComparable
        // ==================================================
        public int CompareTo(RotaryPmsmDriveIncludedAddData cmp)
        {
            // Ordering is delegated to the data models, compared as MotorAddDataModel.
            return this.Model.CompareTo((MotorAddDataModel)cmp.Model);
        }

        public int CompareTo(object obj)
        {
            // A null argument is passed on to the typed overload; any other non-matching type
            // throws.
            if (obj != null && !(obj is RotaryPmsmDriveIncludedAddData))
            {
                throw new ArgumentException("Object must be of type RotaryPmsmDriveIncludedAddData");
            }
            return this.CompareTo(obj as RotaryPmsmDriveIncludedAddData);
        }
        #endregion IComparable
    }
}
