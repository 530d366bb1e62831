/*
 * Exposes a rotary PMSM motor article whose data model is found by order code, and derives its
 * nominal data, drawings, step files and option settings from that model and the order code
 * configuration. CreateNominalData picks one synchronous motor model and fills a ParamDefList with
 * definitions, double values and text values. It then appends brake and non-brake blocks according
 * to the "BrakingOption" parameter, and puts protection class and cooling entries at the front.
 * HasBrake, ShaftOption and Feedback read and write order code parameters. MotorModel,
 * MotorLength, GetStepfile and GetTechnicalDrawing build their results from those properties, and
 * comparisons delegate to the model.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Xml;
using System.Xml.Serialization;
using Privalix.TcDriveCommon.Culture;
using Privalix.TcDriveCommon.Systems;
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcDriveBase.Helper;
using CalreTra.TcDriveBase.Models.OrderCode;
using CalreTra.TcDriveBase.Util;
using CalreTra.TcDriveBase.MotorHandling;
using System.Globalization;

using Privalix.TcDriveCommon.Helper;
using Privalix.TcDriveCommon;

namespace CalreTra.TcDriveBase.Models
{
    /// <summary>
    /// Class for technical and article-sheet data of one pmsm motor with holding brake
    /// </summary>
    public class RotaryPmsmAddData : Article<RotaryPmsmAddDataModel>, IMotorAddData, IArticle, IXmlSerializable, 
                                     IRotaryMotorAddData, IPmsmMotorAddData, IRotaryPmsmAddData,
                                     IGetNomDataRotaryPmsm, IComparable, IComparable<RotaryPmsmAddData>
    {        
        /// <summary>
        /// Empty constructor only for XML deserialization purpose, do not use otherwise
        /// </summary>
        protected RotaryPmsmAddData() { }

        /// <summary>
        /// Creates a RotaryPmsmAddData-Object with given motor add data model
        /// </summary>
        /// <param name="model">The motor add data model</param>
        public RotaryPmsmAddData(RotaryPmsmAddDataModel model)
            : base(model, false) { }

        #region implementation of abstract methods

        /// <summary>
        /// Gets the motor data model with the given order code
        /// </summary>
        /// <param name="ordercode">Order code</param>
        /// <returns>motor data model or null if ordercode fits to no model</returns>
        protected override RotaryPmsmAddDataModel GetDataModelFromOrderCode(string ordercode, string uniqueOrderCode)
        {
            // Hands both order codes to the generic motor lookup, typed to RotaryPmsmAddDataModel.
            return GetMotorDataModelFromOrderCode<RotaryPmsmAddDataModel>(ordercode, uniqueOrderCode);
        }

        /// <summary>
        /// Creates this RotaryPmsmAddData as IArticleWithQuantity
        /// </summary>
        /// <returns>The IArticleWithQuantity</returns>
        public override IArticleWithQuantity CreateIArticleWithQuantity()
        {
            // Wraps this same instance with a quantity of one.
            return new ArticleWithQuantity<RotaryPmsmAddData>(this, 1);
        }

        public override ParameterCollection GetNominalData(CultureInfo cult)
        {
            // Passes true, so the returned collection includes the standstill current, peak
            // current and torque constant entries.
            return CreateNominalData(this, cult, true).CreateParamCollection();
        }
        #endregion
        
        #region initialize motor Model parameters for nominal speed
        /// <summary>
        /// Creates a DefinitionParameter Obkect fir all nominal data parameters
        /// </summary>
        /// <param name="cult">Object that containts the actual culture information</param>
        /// <returns>DefinitionParameters</returns>
        internal static ParamDefList CreateNominalData(IGetNomDataRotaryPmsm mot, CultureInfo cult, 
                                                       bool addCurrentValues = true)
        {
            // Passes the culture through CheckCulture before any translation in this method looks
            // it up.
            cult = CultureHelperBase.CheckCulture(cult);
            SynchronAcMotorModel MotorModelForParams;
            // Prefers the motor model without brake and falls back to the with-brake model only
            // when the former is null, so every electrical value below comes from a single model.
            if (mot.MotorModelWithoutBrake != null)           
                MotorModelForParams = mot.MotorModelWithoutBrake;
            else
                MotorModelForParams = mot.MotorModelWithBrake;
            ParamDefList arret = new ParamDefList();
            // Each RMS operation point adds one torque and one speed definition, with keys
            // suffixed by the voltage string so that different voltages give different keys.
            foreach (RmsOperationPoint rec in MotorModelForParams.RmsOperationPoints)
            {
                string cstr = CultureHelperBasic.Inst.GetTranslation("AC", cult);
                double vmeasure = rec.RmsUmain.ValueInSI;
                // Voltages below 100 are treated as DC: the RMS value is scaled by √2 and rounded,
                // and the label says DC. For example 48 V gives 48·1.414 = 67.88, rounded to 68,
                // so the keys become "torqueNom68" and "speedNom68" and the label reads "@ 68 V
                // DC". A value of 400 stays 400 and is labelled AC.
                if ( vmeasure < 100)
                {
                    vmeasure = Math.Round(vmeasure * Math.Sqrt(2));
                    cstr = CultureHelperBasic.Inst.GetTranslation("DC", cult);
                }                    
                // This string is used both in the key and in the label, so the two always show the
                // same voltage.
                string istr = vmeasure.ToString();
                arret.ParamDef.Add(new DoubleParameterDefinition("torqueNom" + istr,
                                CultureHelperBasic.Inst.GetTranslation("TorqueRated", cult) + " @ " + istr + " V " + cstr, UnitType.TORQUE,
                                "T", "n" + istr));
                arret.ParamDef.Add(new DoubleParameterDefinition("speedNom" + istr,
                                CultureHelperBasic.Inst.GetTranslation("VelocityRotRated", cult) + " @ " + istr + " V " + cstr, UnitType.ROT_VELOCITY,
                                "ω", "n" + istr));
                // Values are added in the same order as the two definitions above, so double
                // definitions and ParamDoubleValue stay index-aligned: torque first, then speed,
                // for each point.
                arret.ParamDoubleValue.Add(rec.RmsTorqueForce.ValueInSI);
                arret.ParamDoubleValue.Add(rec.RmsSpeed.ValueInSI);
            }
            // Inserted after the loop at index 0 and then 1, so stall torque and peak torque come
            // before all operation-point entries, however many points there are. Each value is
            // inserted at the same index as its definition.
            arret.ParamDef.Insert(0, new DoubleParameterDefinition("torqueStall", CultureHelperBasic.Inst.GetTranslation("TorqueStandstill", cult), UnitType.TORQUE,
                                                            "T", "0"));
            arret.ParamDoubleValue.Insert(0, MotorModelForParams.ContinousStallTorqueForce.ValueInSI);
            arret.ParamDef.Insert(1, new DoubleParameterDefinition("torquePeak", CultureHelperBasic.Inst.GetTranslation("TorqueMax", cult), UnitType.TORQUE,
                                                            "T", "max"));
            arret.ParamDoubleValue.Insert(1, MotorModelForParams.PeakTorqueForce.ValueInSI);
            // Current-related entries are appended only on request. GetNominalData always asks for
            // them.
            if (addCurrentValues)
            {
                arret.ParamDef.AddRange(new List<ParameterDefinition> {
                    new  DoubleParameterDefinition("curStandstill", CultureHelperBasic.Inst.GetTranslation("CurrentStandstill", cult), UnitType.CURRENT, "I", "0"),
                    new  DoubleParameterDefinition("curPeak", CultureHelperBasic.Inst.GetTranslation("CurrentPeak", cult), UnitType.CURRENT, "I", "max"),
                    new DoubleParameterDefinition("torqueCons", CultureHelperBasic.Inst.GetTranslation("TorqueConstant", cult), UnitType.TORQUE_DIVIDED_BY_CURRENT, "K", "t")});
                arret.ParamDoubleValue.AddRange(new List<double> { MotorModelForParams.ContinousStallCurrent.ValueInSI,
                                                                   MotorModelForParams.PeakCurrent.ValueInSI,
                                                                   MotorModelForParams.TorqueForceConstant.ValueInSI
                                                                 });
            }
            
            // Voltage constant and pole pairs are appended for every motor, after any current
            // entries.
            arret.ParamDef.AddRange(new List<ParameterDefinition> {
                new  DoubleParameterDefinition("velConst", CultureHelperBasic.Inst.GetTranslation("VoltageConstant", cult), UnitType.VOLTAGE_MULTIPLIED_BY_TIME, "K", "e"),
                new  DoubleParameterDefinition("polePairs", CultureHelperBasic.Inst.GetTranslation("NumberofPolePairs", cult), UnitType.SCALAR, "n", "p")});
            arret.ParamDoubleValue.AddRange(new List<double> { MotorModelForParams.VoltageConstant.ValueInSI,
                                                               MotorModelForParams.PolePairs.ValueInSI
                                                             });

            // Decides which option blocks to append. With no BrakingOption parameter, only the
            // non-brake block is added. If the parameter exists but is unset, both blocks are
            // added. If it is set above 1 (HasBrake writes 2 for true), only the brake block is
            // added. If it is set to 0 or 1, only the non-brake block is added.
            bool addBrake = false;
            bool addNormal = false;
            ParamDefList pos = null;
            if (mot.OrderCodeConfiguration.HasParameter("BrakingOption"))
            {
                if (!mot.OrderCodeConfiguration.ParameterIsSet("BrakingOption"))
                {
                    addBrake = true;
                    addNormal = true;
                }
                else if (mot.OrderCodeConfiguration.GetParameter("BrakingOption") > 1)
                {
                    addBrake = true;
                }
                else
                {
                    addNormal = true;
                }
            }
            else
            {
                addNormal = true;
            }

            // When both blocks apply, the brake block is appended first, so its entries come
            // before the non-brake ones.
            if (addBrake)
            {
                pos = CreateNominalDataWithBrake(mot, cult);
                arret.ParamDef.AddRange(pos.ParamDef);
                arret.ParamDoubleValue.AddRange(pos.ParamDoubleValue);
            }

            if (addNormal)
            {
                pos = CreateNominalDataWOBrake(mot, cult);
                arret.ParamDef.AddRange(pos.ParamDef);
                arret.ParamDoubleValue.AddRange(pos.ParamDoubleValue);     
            }

            // Protection class entries are added only for rotary base models. Each one is inserted
            // at the front of ParamDef, while its text value is appended to ParamTextValue.
            if (mot.BaseModel is RotaryMotorAddDataModel)
            {
                RotaryMotorAddDataModel rotmod = mot.BaseModel as RotaryMotorAddDataModel;
                var ipcls = new IPClassEnumConverter();
                // With a known shaft, one entry is added for that shaft. With an unknown shaft,
                // the smooth shaft class is shown, or, when the model offers a sealing ring
                // option, two entries are shown side by side.
                if (mot.ShaftOption != PrivalixMotorShaft.Unknown)
                {
                    arret.ParamDef.Insert(0, new TextParameterDefinition("IPclass", CultureHelperBasic.Inst.GetTranslation("ProtectionClass", cult), UnitType.SCALAR, "", ""));
                    arret.ParamTextValue.Add(ipcls.ConvertTo(rotmod.GetIPClass(mot.ShaftOption), cult));
                }
                else
                {
                    if (!rotmod.HasSealingRingOption)
                    {
                        arret.ParamDef.Insert(0, new TextParameterDefinition("IPclass", CultureHelperBasic.Inst.GetTranslation("ProtectionClass", cult), UnitType.SCALAR, "", ""));
                        arret.ParamTextValue.Add(ipcls.ConvertTo(rotmod.GetIPClass(PrivalixMotorShaft.SmoothShaft), cult));
                    }
                    else
                    {
                        // Inserted at 0 and then 1, so the without-sealing entry comes first, in
                        // the same order as the two text values added below.
                        arret.ParamDef.Insert(0, new TextParameterDefinition("IPclassWoSealing", CultureHelperBasic.Inst.GetTranslation("ProtectionClassWOSealingRing", cult), UnitType.SCALAR, "", ""));
                        arret.ParamDef.Insert(1, new TextParameterDefinition("IPclassWithSealing", CultureHelperBasic.Inst.GetTranslation("ProtectionClassWithSealingRing", cult), UnitType.SCALAR, "", ""));
                        arret.ParamTextValue.Add(ipcls.ConvertTo(rotmod.GetIPClass(PrivalixMotorShaft.SmoothShaft), cult));
                        arret.ParamTextValue.Add(ipcls.ConvertTo(rotmod.GetIPClass(PrivalixMotorShaft.SealingRingSmoothShaft), cult));
                    }
                }
            }
            
            // Inserted last at index 0, so Cooling ends up first in both ParamDef and
            // ParamTextValue, ahead of the protection class entries and the stall torque.
            arret.ParamDef.Insert(0, new TextParameterDefinition("Cooling", CultureHelperBasic.Inst.GetTranslation("Cooling", cult), UnitType.SCALAR, "", ""));
            // The cooling display name is itself used as a translation key.
            arret.ParamTextValue.Insert(0, CultureHelperBasic.Inst.GetTranslation(mot.BaseModel.Cooling.DisplayName, cult));
            return arret;
        }

        /// <summary>
        /// Builds the with-brake block in the order inertia, length, mass, holding brake torque.
        /// Inertia and brake torque appear only when a with-brake model exists. Length and mass are
        /// queried with the BrakeIsSelected and Feedback flags and added only when the model
        /// returns a value.
        /// </summary>
        private static ParamDefList CreateNominalDataWithBrake(IGetNomDataRotaryPmsm mot, CultureInfo cult)
        {
            ParamDefList result = new ParamDefList();
            if (mot.MotorModelWithBrake != null)
            {
                result.ParamDef.Add(new DoubleParameterDefinition("inertiaWithBrake", CultureHelperBasic.Inst.GetTranslation("InertiaWithBrake", cult), UnitType.INERTIA, "I", ""));
                result.ParamDoubleValue.Add(mot.MotorModelWithBrake.Inertia.ValueInSI);
            }
            // The Feedback flag is always set here, whatever feedback is configured, unlike
            // MotorLength, which sets it only when a feedback system is chosen.
            MDDouble hilf = mot.BaseModel.GetMotorLength(MotorAddDataConfigEnum.BrakeIsSelected | MotorAddDataConfigEnum.Feedback);
            if (hilf != null)
            {
                result.ParamDef.Add(new DoubleParameterDefinition("motorLengthWithBrake", CultureHelperBasic.Inst.GetTranslation("MotorLengthWithBrake", cult), UnitType.POSITION, "Y", ""));
                result.ParamDoubleValue.Add(hilf.ValueInSI);
            }
            hilf = mot.BaseModel.GetMotorMass(MotorAddDataConfigEnum.BrakeIsSelected | MotorAddDataConfigEnum.Feedback);
            if (hilf != null)
            {
                result.ParamDef.Add(new DoubleParameterDefinition("motorMassWithBrake", CultureHelperBasic.Inst.GetTranslation("MotorMassWithBrake", cult), UnitType.MASS, "m", ""));
                result.ParamDoubleValue.Add(hilf.ValueInSI);
            }
            if (mot.MotorModelWithBrake != null)
            {
                result.ParamDef.Add(new DoubleParameterDefinition("holdingBrakeTorque", CultureHelperBasic.Inst.GetTranslation("HoldingBrakeTorque", cult), UnitType.TORQUE, "T", "brake"));
                result.ParamDoubleValue.Add(mot.MotorModelWithBrake.HoldingBrakeTorque.ValueInSI);
            }
            return result;
        }

        /// <summary>
        /// Mirrors the brake block without the brake flag and without a holding torque entry:
        /// inertia (when a without-brake model exists), then length and mass, each only when
        /// non-null.
        /// </summary>
        private static ParamDefList CreateNominalDataWOBrake(IGetNomDataRotaryPmsm mot, CultureInfo cult)
        {
            ParamDefList result = new ParamDefList();
            if (mot.MotorModelWithoutBrake != null)
            {
                result.ParamDef.Add(new DoubleParameterDefinition("inertiaWithoutBrake", CultureHelperBasic.Inst.GetTranslation("InertiaWOBrake", cult), UnitType.INERTIA, "I", ""));
                result.ParamDoubleValue.Add(mot.MotorModelWithoutBrake.Inertia.ValueInSI);
            }
            MDDouble hilf = mot.BaseModel.GetMotorLength(MotorAddDataConfigEnum.Feedback);
            if (hilf != null)
            {
                result.ParamDef.Add(new DoubleParameterDefinition("motorLengthWithoutBrake", CultureHelperBasic.Inst.GetTranslation("MotorLengthWithoutBrake", cult), UnitType.POSITION, "Y", ""));
                result.ParamDoubleValue.Add(hilf.ValueInSI);
            }
            hilf = mot.BaseModel.GetMotorMass(MotorAddDataConfigEnum.Feedback);
            if (hilf != null)
            {
                result.ParamDef.Add(new DoubleParameterDefinition("motorMassWithoutBrake", CultureHelperBasic.Inst.GetTranslation("MotorMassWithoutBrake", cult), UnitType.MASS, "m", ""));
                result.ParamDoubleValue.Add(hilf.ValueInSI);
            }
            return result;
        }
        #endregion

        #region IXmlSerializable Members


        public override ImageSource GetTechnicalDrawing()
        {
            // The base drawing is chosen by the configured feedback system.
            AddFilePool.AddFileSet picture = AddFilePool.Instance.GetXamlFile(Model.GetDrawingID(Feedback), DSType.MotorAddenda);
            // A feather key drawing is stacked onto the base drawing only when the shaft has a
            // feather key and the base drawing was found. Otherwise the base picture is converted
            // on its own.
            if (HasFeatherKey && picture != null)
            {
                AddFilePool.AddFileSet picture2 = AddFilePool.Instance.GetXamlFile(Model.MeasurementFeatherKeyID, DSType.MotorAddenda);                
                return AddFileUtil.GetStackedXamlPicture(picture, picture2);
            }
            return AddFileUtil.GetXamlPicture(picture);
        }

        public override string GetDrawingNote(CultureInfo cult = null)
        {
            cult = CultureHelperBase.CheckCulture(cult);
            // Inserts the general tolerance standard name into the translated "ToleranceGeneral"
            // format string.
            return string.Format(CultureHelperBasic.Inst.GetTranslation("ToleranceGeneral", cult),
                "DIN ISO 2768 mK");
        }

        protected override DSType DataSheetType
        {
            get { return DSType.MotorAddenda; }
        }

        #region Step file
        public override bool HasStepfile
        {
            get
            {
                // Reports a step file whenever the step definition has any items, regardless of
                // the current brake or feedback choice.
                return Model.StepDefinition.HasItems;
            }
        }
        

        public override AddFilePool.AddFileSet GetStepfile()
        {
            // The file id depends on brake selection and feedback, and an unknown brake choice
            // counts as no brake. No id means null.
            string fileid = Model.StepDefinition.GetFileID(HasBrake.HasValue ? HasBrake.Value : false, Feedback);
            if(fileid != null)
            {
                var set = AddFilePool.Instance.GetStepFile(fileid, DSType.MotorAddenda);
                if(set == null)
                {
                    // A missing step file falls back to a zip file under the same id, and the
                    // result may still be null.
                    set = AddFilePool.Instance.GetZipFile(fileid, DSType.MotorAddenda);
                }
                return set;
            }
            return null;
        }

        public override string GetStepfileHyperlink()
        {
            // Uses the same brake and feedback key as GetStepfile, so the link and the file match.
            return Model.StepDefinition.GetLink(HasBrake.HasValue ? HasBrake.Value : false, Feedback);
        }

        #endregion stepfile

        public SynchronAcMotorModel MotorModel
        {
            get
            {
                // Returns the with-brake model only when the model allows a brake and
                // BrakingOption is set above 1. Every other case, including an unset option,
                // returns the without-brake model, which may be null. This differs from
                // CreateNominalData, which lists both blocks when the option is unset.
                if (Model.BrakePossible)
                {
                    if (OrderCodeConfiguration.ParameterIsSet("BrakingOption"))
                    {
                        if (OrderCodeConfiguration.GetParameter("BrakingOption") > 1)
                        {
                            return MotorModelWithBrake;
                        }
                        return MotorModelWithoutBrake;
                    }
                    else
                        return MotorModelWithoutBrake;
                }
                return MotorModelWithoutBrake;
            }
        }

        public SynchronAcMotorModel MotorModelWithoutBrake
        {
            get
            {
                // Null when there is no model or no without-brake motor model.
                if (Model == null || Model.PmsmMotorModelWithoutBrake == null)
                    return null;
                else
                    return Model.PmsmMotorModelWithoutBrake;
            }
        }
        
        public SynchronAcMotorModel MotorModelWithBrake
        {
            get
            {
                // Null when there is no model or no with-brake motor model.
                if (Model == null || Model.PmsmMotorModelWithBrake == null)
                    return null;
                else
                    return Model.PmsmMotorModelWithBrake;
            }
        }    

        public bool? HasBrake
        {
            get
            {
                // Reads the brake state from the order code configuration cast to
                // RotaryPmsmOrderCode.
                RotaryPmsmOrderCode RotaryPmsmOrderCode = OrderCodeConfiguration as RotaryPmsmOrderCode;
                return RotaryPmsmOrderCode.BrakeIsSelected;
            }
            set
            {
                // Writes only when the order code has a BrakingOption parameter: true writes 2,
                // false writes 1 and null writes 0. These match the "above 1 means brake" test
                // used by MotorModel and CreateNominalData.
                if (OrderCodeConfiguration.HasParameter("BrakingOption"))
                {
                    if (value.HasValue)
                        OrderCodeConfiguration.SetParameter("BrakingOption", value.Value ? 2 : 1);
                    else
                        OrderCodeConfiguration.SetParameter("BrakingOption", 0);
                }
            }
        }

        public bool HasFeatherKey
        {
            get
            {
                PrivalixMotorShaft shaft = this.ShaftOption;
                // True for the three shaft variants that have a feather key, whether or not they
                // have a sealing ring or sealing air.
                return shaft == PrivalixMotorShaft.FeatherKeyGroove || shaft == PrivalixMotorShaft.SealingRingFeatherKeyGroove || shaft == PrivalixMotorShaft.SealingRingFeatherKeySealingAir;
            }
        }

        public PrivalixMotorShaft ShaftOption
        {
            get 
            {
                // A ShaftDefinition value i maps to the flag with value 1 << (i - 1): i = 1 gives
                // 1, and i = 3 gives 4. A value of 0, or a missing parameter, gives Unknown.
                if (OrderCodeConfiguration.HasParameter("ShaftDefinition"))
                {
                    int i = OrderCodeConfiguration.GetIntParameter("ShaftDefinition");
                    if (i == 0)
                        return PrivalixMotorShaft.Unknown;
                    else
                        return EnumerationFlag<PrivalixMotorShaft>.FromValue((uint)(1 << (i - 1)));
                }
                return PrivalixMotorShaft.Unknown;
            }
            set 
            {
                try
                {
                    if (OrderCodeConfiguration.HasParameter("ShaftDefinition"))
                    {
                        // Six shaft values are written as 1 to 6. Any other value leaves the
                        // parameter unchanged, and any exception from the order code is swallowed.
                        if (value == PrivalixMotorShaft.SmoothShaft)                
                            OrderCodeConfiguration.SetIntParameter("ShaftDefinition", 1);
                        else if(value == PrivalixMotorShaft.FeatherKeyGroove)
                            OrderCodeConfiguration.SetIntParameter("ShaftDefinition", 2);
                        else if (value == PrivalixMotorShaft.SealingRingSmoothShaft)
                            OrderCodeConfiguration.SetIntParameter("ShaftDefinition", 3);
                        else if (value == PrivalixMotorShaft.SealingRingFeatherKeyGroove)
                            OrderCodeConfiguration.SetIntParameter("ShaftDefinition", 4);
                        else if (value == PrivalixMotorShaft.SealingRingSmoothShaftSealingAir)
                            OrderCodeConfiguration.SetIntParameter("ShaftDefinition", 5);
                        else if (value == PrivalixMotorShaft.SealingRingFeatherKeySealingAir)
                            OrderCodeConfiguration.SetIntParameter("ShaftDefinition", 6);
                    }
                }
                catch { }
            }
        }

        public FeedbackDict.FeedbackEnum Feedback
        {
            get
            {
                // A FeedbackSystem value of 0, or a missing parameter, means None. Otherwise the
                // feedback is looked up from the parameter's text form.
                if (OrderCodeConfiguration.HasParameter("FeedbackSystem"))
                {
                    int i = OrderCodeConfiguration.GetIntParameter("FeedbackSystem");
                    if (i == 0)
                        return FeedbackDict.FeedbackEnum.None;
                    else
                        return FeedbackDict.GetFeedbackFromName(OrderCodeConfiguration.GetTextParameter("FeedbackSystem"));
                }
                return FeedbackDict.FeedbackEnum.None;
            }
            set
            {
                try
                {
                    // Only values accepted by MathUtil.IsPowerOfTwo are written, using the first
                    // name listed for that feedback. Other values and exceptions leave the
                    // configuration unchanged.
                    if (MathUtil.IsPowerOfTwo((int)value))
                    {
                        OrderCodeConfiguration.SetTextParameter("FeedbackSystem", FeedbackDict.GetNameList(value)[0]);
                    }
                }
                catch { }
            }
        }

        public MDDouble MotorLength
        {
            get 
            {
                // Builds the length lookup flags from the current options. For example, a selected
                // brake with a resolver gives BrakeIsSelected | Feedback | Resolver, while no
                // brake and no feedback leaves Unknown.
                MotorAddDataConfigEnum config = MotorAddDataConfigEnum.Unknown;                
                if (HasBrake.HasValue)
                {
                    if (HasBrake.Value)
                    {
                        config |= MotorAddDataConfigEnum.BrakeIsSelected;
                    }
                }
                if (Feedback != FeedbackDict.FeedbackEnum.None)
                {
                    config |= MotorAddDataConfigEnum.Feedback;
                }
                if (Feedback == FeedbackDict.FeedbackEnum.Resolver)
                {
                    config |= MotorAddDataConfigEnum.Resolver;
                }
                return Model.GetMotorLength(config);
            }
        }

        /// <summary>
        /// Returns a RotaryPmsmAddData-Object created from a XmlReader
        /// </summary>
        /// <param name="reader">The XmlReader</param>
        /// <returns></returns>
        public static RotaryPmsmAddData CreateArticleFromXml(XmlReader reader)
        {
            // Uses the protected empty constructor, and the model is then filled in by ReadXml.
            RotaryPmsmAddData result = new RotaryPmsmAddData();
            result.ReadXml(reader);
            return result;
        }

        #endregion

        #region IMotorAddData Members

        public MotorAddDataModel BaseModel
        {
            // Returns the same Model instance seen through the base model type.
            get { return Model; }
        }

        #endregion

        #region IRotaryMotorAddData Members

        public RotaryMotorAddDataModel RotaryMotorModel
        {
            // Returns the same Model instance seen through the rotary base type.
            get { return Model; }
        }

        #endregion

        #region IComparable<RotaryPmsmAddData> Members

        public int CompareTo(RotaryPmsmAddData cmp)
        {
            // Ordering is decided entirely by the underlying data models.
            return Model.CompareTo(cmp.Model);
        }

        #endregion

        #region IComparable Members

        public int CompareTo(object obj)
        {
            // Non-null objects of other types throw. A null argument passes this check and is
            // forwarded as null to the typed overload.
            if (obj != null && !(obj is RotaryPmsmAddData))
            {
                throw new ArgumentException("Object must be of type RotaryPmsmAddData");
            }
            return CompareTo(obj as RotaryPmsmAddData);
        }

        #endregion
    }
}
