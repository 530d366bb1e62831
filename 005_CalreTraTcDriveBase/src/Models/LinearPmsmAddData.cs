/*
 * Wraps a linear PMSM motor addendum model as an orderable article and turns its electrical and
 * mechanical data into a localized parameter collection. Most values are read through MotorModel,
 * the PMSM sub-model of the article's Model, so members that go through it depend on that
 * sub-model being present. GetNominalData builds parallel lists of parameter definitions and
 * numeric values. It then prepends text parameters and pads the values so that both lists share
 * the same positions. Ordering, step file access and drawing notes delegate to the model and to
 * the shared file pool.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using CalreTra.TcDriveBase.Helper;
using CalreTra.TcDriveBase.Util;
using Privalix.TcDriveCommon;
using Privalix.TcDriveCommon.Culture;
using Privalix.TcDriveCommon.Systems;
using Privalix.TcDriveCommon.Unit;
using System.Collections.Generic;

namespace CalreTra.TcDriveBase.Models
{
    public class LinearPmsmAddData : Article<LinearPmsmAddDataModel>, IMotorAddData, IPmsmMotorAddData, ILinearMotorAddData,
        System.IComparable, System.IComparable<LinearPmsmAddData>
    {
        #region Constructor

        /// <summary>
        /// Parameterless constructor used by CreateArticleFromXml, which fills the instance through
        /// ReadXml afterwards.
        /// </summary>
        protected LinearPmsmAddData()
        {
        }

        public LinearPmsmAddData(LinearPmsmAddDataModel model)
            : base(model, false)
        {
        }

        /// <summary>
        /// Resolves the model by order code through the shared motor lookup, typed to the linear
        /// PMSM model.
        /// </summary>
        protected override LinearPmsmAddDataModel GetDataModelFromOrderCode(string ordercode, string uniqueOrderCode)
        {
            return Article<LinearPmsmAddDataModel>.GetMotorDataModelFromOrderCode<LinearPmsmAddDataModel>(ordercode, uniqueOrderCode);
        }

        #endregion Constructor

        #region Public Members

        public override IArticleWithQuantity CreateIArticleWithQuantity()
        {
            return new ArticleWithQuantity<LinearPmsmAddData>(this, 1);
        }

        /// <summary>
        /// Generates the parameter collection of this linear motor.
        /// </summary>
        public override ParameterCollection GetNominalData(System.Globalization.CultureInfo cult = null)
        {
            // Normalises the culture once so all translations below use the same value.
            cult = CultureHelperBase.CheckCulture(cult);

            var dsmotor = MotorModel;
            // Without a PMSM sub-model (also when Model itself is null) only the base nominal data
            // is returned, so past this point Model is non-null.
            if (dsmotor == null)
            {
                return base.GetNominalData(cult);
            }

            var c = new List<ParameterDefinition>(
                new ParameterDefinition[]{
                 new DoubleParameterDefinition("forceContinuous", CultureHelperBasic.Inst.GetTranslation("ForceContinuous", cult), UnitType.FORCE, "F", "c", null ),
                 new DoubleParameterDefinition("forcePeak", CultureHelperBasic.Inst.GetTranslation("ForcePeak", cult), UnitType.FORCE, "F", "max", null )
                });

            // Values are kept in the same order as the definitions in c, and every later addition
            // to one list has a matching addition to the other.
            var v = new List<double>(new double[] { dsmotor.ContinousStallTorqueForce.ValueInSI, dsmotor.PeakTorqueForce.ValueInSI });

            foreach (RmsOperationPoint operatePoint in dsmotor.RmsOperationPoints)
            {
                string uMainDesc = CultureHelperBasic.Inst.GetTranslation("AC", cult);
                double rmsAc = operatePoint.RmsUmain.ValueInSI;
                // Mains voltages under 100 V are treated as DC levels: the RMS value is scaled by
                // √2 and rounded. Example: 48 V gives 67.88, rounded to 68, so the parameter is
                // named speedNom68 and labelled "@ 68 V DC"; 400 V stays as is and is labelled AC.
                if (rmsAc < 100)
                {
                    rmsAc = Math.Round(rmsAc * Math.Sqrt(2));
                    uMainDesc = CultureHelperBasic.Inst.GetTranslation("DC", cult);
                }
                string rmsAcString = rmsAc.ToString();
                // One rated velocity entry is added per operating point, placed between the peak
                // force and continuous current entries.
                c.Add(new DoubleParameterDefinition("speedNom" + rmsAcString, CultureHelperBasic.Inst.GetTranslation("VelocityRated", cult) + " @ " + rmsAcString + " V " + uMainDesc, UnitType.VELOCITY, "v", "max" + rmsAcString, null));
                v.Add(operatePoint.RmsSpeed.ValueInSI);
            }

            c.AddRange(new List<ParameterDefinition>(
                new ParameterDefinition[]{
                 new DoubleParameterDefinition("curContinuous", CultureHelperBasic.Inst.GetTranslation("CurrentContinuous", cult), UnitType.CURRENT, "I", "c", null ),
                 new DoubleParameterDefinition("curPeak", CultureHelperBasic.Inst.GetTranslation("CurrentPeak", cult), UnitType.CURRENT, "I", "max", null ),
                 new DoubleParameterDefinition("forceCons", CultureHelperBasic.Inst.GetTranslation("ForceConstant", cult), UnitType.FORCE_DIVIDED_BY_CURRENT, "K", "t", null ),
                 new DoubleParameterDefinition("velConst", CultureHelperBasic.Inst.GetTranslation("VoltageConstant", cult), UnitType.VOLTAGE, "K", "e", null ),
                 new DoubleParameterDefinition("polePairs", CultureHelperBasic.Inst.GetTranslation("PolePairDist", cult), UnitType.SCALAR, "n", "dist", null )
                }));

            v.AddRange(new List<double>(new double[] { dsmotor.ContinousStallCurrent.ValueInSI,
                                                       dsmotor.PeakCurrent.ValueInSI,
                                                       dsmotor.TorqueForceConstant.ValueInSI,
                                                       dsmotor.VoltageConstant.ValueInSI,
                                                       dsmotor.PolePairLength.ValueInSI
                                                 }));

            // Mass is optional; when it is absent neither a definition nor a value is added, so
            // both lists stay aligned.
            if (this.Model.Mass != null)
            {
                c.Add(new DoubleParameterDefinition("mass", CultureHelperBasic.Inst.GetTranslation("Mass", cult), UnitType.MASS, "m", "", null));
                v.Add(Model.Mass.ValueInSI);
            }

            var lText = new List<string>();

            if (this.Model != null)
            {
                var dsModel = Model;
                var conv = new IPClassEnumConverter();
                // The IP class goes to the front as a text parameter, and its converted text is
                // kept in lText rather than in v.
                c.Insert(0, new TextParameterDefinition("IPclass", CultureHelperBasic.Inst.GetTranslation("ProtectionClass", cult), UnitType.SCALAR, "", ""));
                lText.Add(conv.ConvertTo(dsModel.IPClass, cult));
            }

            // Cooling is inserted ahead of the IP class, so the text parameters sit at index 0
            // (cooling) and 1 (IP class).
            c.Insert(0, new TextParameterDefinition("Cooling", CultureHelperBasic.Inst.GetTranslation("Cooling", cult), UnitType.SCALAR, "", ""));
            lText.Insert(0, CultureHelperBasic.Inst.GetTranslation(Model.Cooling.DisplayName, cult));

            // The collection is created without numeric values; they are set one by one below.
            var collection = new ParameterCollection(c.ToArray(), (double[])null);
            for (int i = 0; i < lText.Count; i++)
            {
                collection.SetTextParameter((uint)i, lText[i]);
                // For each text parameter a zero is put in front of v, so v[i] lines up with
                // definition i. Example: with two text entries, v[2] becomes the continuous force,
                // matching definition 2.
                v.Insert(0, 0);
            }

            // Numeric values start after the text entries, so the zero placeholders are never
            // written.
            for (int i = lText.Count; i < v.Count; i++)
            {
                collection.SetParameter((uint)i, v[i]);
            }

            return collection;
        }

        /// <summary>
        /// Null when there is no model, which is how GetNominalData detects missing data.
        /// </summary>
        public SynchronAcMotorModel MotorModel
        {
            get { return Model == null ? null : Model.PmsmMotorModel; }
        }

        public MDDouble Mass
        {
            get { return Model.Mass; }
        }

        /// <summary>
        /// The force and velocity properties map linear motor terms onto the shared PMSM model's
        /// torque/force fields.
        /// </summary>
        public MDDouble ForceStandstill
        {
            get { return MotorModel.ContinousStallTorqueForce; }
        }

        public MDDouble ForcePeak
        {
            get { return MotorModel.PeakTorqueForce; }
        }

        public MDDouble VelocityRated
        {
            get { return MotorModel.RmsSpeedAtNomRmsUmain; }
        }

        public MDDouble ForceRated
        {
            get { return MotorModel.RmsTorqueForce; }
        }

        /// <summary>
        /// Builds an empty instance and lets ReadXml populate it from the reader.
        /// </summary>
        public static LinearPmsmAddData CreateArticleFromXml(XmlReader reader)
        {
            var motor = new LinearPmsmAddData();
            motor.ReadXml(reader);
            return motor;
        }

        /// <summary>
        /// Exposes the same model, typed as the common motor addendum base.
        /// </summary>
        public MotorAddDataModel BaseModel
        {
            get { return Model; }
        }

        #endregion Public Members

        #region Overridden Base Members

        public override string GetDrawingNote(System.Globalization.CultureInfo cult = null)
        {
            cult = CultureHelperBase.CheckCulture(cult);
            // Inserts the general tolerance standard into the translated template.
            return String.Format(CultureHelperBasic.Inst.GetTranslation("ToleranceGeneral", cult), "DIN ISO 2768 mK");
        }

        protected override DSType DataSheetType
        {
            get
            {
                return DSType.MotorAddenda;
            }
        }

        public override bool HasStepfile
        {
            get
            {
                return Model.StepDefinition.HasItems;
            }
        }

        /// <summary>
        /// Looks up the file for the no-feedback variant. If no STEP file is registered under that
        /// id, a zip file with the same id is tried, and null is returned when the id itself is
        /// null.
        /// </summary>
        public override AddFilePool.AddFileSet GetStepfile()
        {
            var stepFileName = Model.StepDefinition.GetFileID(false, FeedbackDict.FeedbackEnum.None);

            if (stepFileName != null)
            {
                var fileSet = AddFilePool.Instance.GetStepFile(stepFileName, DataSheetType);

                if (fileSet == null)
                {
                    fileSet = AddFilePool.Instance.GetZipFile(stepFileName, DataSheetType);
                }

                return fileSet;
            }

            return null;
        }

        public override string GetStepfileHyperlink()
        {
            // Uses the same arguments as GetStepfile, so the link and the file refer to the same
            // variant.
            return Model.StepDefinition.GetLink(false, FeedbackDict.FeedbackEnum.None);
        }

        #endregion Overridden Base Members

        #region Implementation of IComparable

        /// <summary>
        /// Compares this instance of linear motor to another object of the same type
        /// so that they can be ordered in a sorted .net collection.
        /// </summary>
        /// <param name="cmp">Another instance of the same type LinearPmsmAddData</param>
        /// <returns>0 for equality and -1 or +1 for sorting order</returns>
        public int CompareTo(LinearPmsmAddData cmp)
        {
            // A null argument sorts before this instance; otherwise the model's ordering by
            // vendor, series, size and order code decides.
            if (cmp == null) return 1;
            return Model.CompareTo(cmp.Model);
        }

        /// <summary>
        /// Generic version of <see cref="CompareTo(LinearPmsmAddData)"/> for .net collections to be ordered
        /// according to the <see cref="System.IComparable"/>-Interface.
        /// </summary>
        /// <param name="obj">Another instance of the same type LinearPmsmAddData</param>
        /// <returns>0 for equality and -1 or +1 for sorting order</returns>
        public int CompareTo(Object obj)
        {
            // Non-null objects of another type are rejected, while null falls through to the typed
            // overload, which returns 1.
            if (obj != null && !(obj is LinearPmsmAddData))
            {
                throw new System.ArgumentException("Object must be of type LinearPmsmAddData");
            }
            return CompareTo(obj as LinearPmsmAddData);
        }

        #endregion Implementation of IComparable
    }
} // Namespace CalreTra.TcDriveBase.Models
