/*
 * Wraps a LinearActuatorAddDataModel as an orderable article and turns its synchronous motor data
 * into a localized nominal-data table. The "BrakingOption" value in the order-code configuration
 * decides which motor model MotorModel returns and which brake-dependent rows GetNominalData adds;
 * HasBrake reads and writes that same setting. GetNominalData turns torque-type values into forces
 * by dividing by ThreadLead and multiplying by mechanical efficiency, and turns speeds into
 * velocities by multiplying by ThreadLead. Step files, drawing notes and ordering are handed on to
 * the model and the shared file pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Privalix.TcDriveCommon.Systems;
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcDriveBase.Models.OrderCode;
using Privalix.TcDriveCommon.Culture;

namespace CalreTra.TcDriveBase.Models
{
    public class LinearActuatorAddData : Article<LinearActuatorAddDataModel>, IMotorAddData, IPmsmMotorAddData, ILinearMotorAddData, IComparable, IComparable<LinearActuatorAddData>
    {
        protected LinearActuatorAddData() : base()
        { }

        public LinearActuatorAddData(LinearActuatorAddDataModel model) : base(model, false)
        { }

        protected override LinearActuatorAddDataModel GetDataModelFromOrderCode(string ordercode, string uniqueOrderCode)
        {
            return GetMotorDataModelFromOrderCode<LinearActuatorAddDataModel>(ordercode, uniqueOrderCode);
        }

        /// <summary>
        /// Creates an interface that includes the article and the desired quantity.
        /// </summary>
        /// <returns>collection of an article and the quantity</returns>
        public override IArticleWithQuantity CreateIArticleWithQuantity()
        {
            return new ArticleWithQuantity<LinearActuatorAddData>(this, 1);
        }

        public override ParameterCollection GetNominalData(System.Globalization.CultureInfo cult = null)
        {
            cult = CultureHelperBase.CheckCulture(cult);

            // set nominal values for AL1500 including the brake
            SynchronAcMotorModel motor_DSValues = MotorModel;

            // Without a motor model there is nothing to convert, so the generic article data is
            // returned instead.
            if (motor_DSValues == null)
            {
                return base.GetNominalData(cult);
            }

            // Both factors feed every force and velocity row below; a ThreadLead of zero would
            // turn the forces into infinities or NaN.
            double threadLead = motor_DSValues.ThreadLead.ValueInSI;
            double efficiency = motor_DSValues.MechEff.ValueInSI;

            // define parameters
            List<ParameterDefinition> parameterDefinitions = new List<ParameterDefinition>()
            {
                new DoubleParameterDefinition("forceStandstill", CultureHelperBasic.Inst.GetTranslation("ForceStandstill", cult), UnitType.FORCE, "F", "0")
                , new DoubleParameterDefinition("forcePeak", CultureHelperBasic.Inst.GetTranslation("ForcePeak", cult), UnitType.FORCE, "F", "max")
                , new DoubleParameterDefinition("ThreadLead", CultureHelperBasic.Inst.GetTranslation("ThreadLead",cult),UnitType.LINEAR_FEED_CONSTANT,"p",string.Empty)
                , new DoubleParameterDefinition("EfficiencyMech", CultureHelperBasic.Inst.GetTranslation("EfficiencyMech", cult),UnitType.SCALE,"η","mech",PreferredUnits.Scale_percent),
            };//force standstill and peak need to be converted to force
            // valuesSI must stay in the same order as parameterDefinitions, because the two are
            // matched by position when the collection is filled. Example: a stall torque of 2 with
            // ThreadLead 0.5 and efficiency 0.9 gives 2 / 0.5 * 0.9 = 3.6.
            List<double> valuesSI = new List<double>()
            {
                motor_DSValues.ContinousStallTorqueForce.ValueInSI/threadLead*efficiency, motor_DSValues.PeakTorqueForce.ValueInSI/threadLead*efficiency,
                threadLead, efficiency
            };
            // Each operation point adds one force row and one velocity row, and both keys carry
            // the voltage as their id.
            foreach (RmsOperationPoint opPt in motor_DSValues.RmsOperationPoints)
            {
                string suffix = CultureHelperBasic.Inst.GetTranslation("AC", cult);
                double rmsVector = opPt.RmsUmain.ValueInSI;
                // Voltages under 100 are treated as DC. The RMS value is multiplied by √2 and
                // rounded, so 34 becomes round(48.08) = 48 and is labelled DC, while 400 stays 400
                // and is labelled AC.
                if (rmsVector < 100)
                {
                    rmsVector = Math.Round(rmsVector * Math.Sqrt(2));//. convert RMS to vector
                    suffix = CultureHelperBasic.Inst.GetTranslation("DC", cult);
                }
                // The id becomes part of the keys, e.g. forceNom48 and speedNom48, so two points
                // that map to the same id give repeated keys.
                string id = rmsVector.ToString();
                parameterDefinitions.Add(new DoubleParameterDefinition("forceNom" + id, CultureHelperBasic.Inst.GetTranslation("ForceNom", cult) + " @ " + id + " V " + suffix, UnitType.FORCE, "F", "n" + id));
                parameterDefinitions.Add(new DoubleParameterDefinition("speedNom" + id, CultureHelperBasic.Inst.GetTranslation("VelocityRated", cult) + " @ " + id + " V " + suffix, UnitType.VELOCITY, "v", "max" + id));
                valuesSI.Add(opPt.RmsTorqueForce.ValueInSI / threadLead * efficiency);//needs to be converted to force
                valuesSI.Add(opPt.RmsSpeed.ValueInSI * threadLead);//needs to be converted to velocity
            }
            parameterDefinitions.AddRange(new List<ParameterDefinition>(){
                 new DoubleParameterDefinition("curStandstill", CultureHelperBasic.Inst.GetTranslation("CurrentStandstill", cult), UnitType.CURRENT, "I", "0")
                , new DoubleParameterDefinition("curPeak", CultureHelperBasic.Inst.GetTranslation("CurrentPeak", cult), UnitType.CURRENT, "I", "max")
                , new DoubleParameterDefinition("torqueCons", CultureHelperBasic.Inst.GetTranslation("TorqueConstant", cult), UnitType.TORQUE_DIVIDED_BY_CURRENT, "K", "t")
                , new DoubleParameterDefinition("velConst", CultureHelperBasic.Inst.GetTranslation("VoltageConstant", cult), UnitType.VOLTAGE_MULTIPLIED_BY_TIME, "K", "e")
                , new DoubleParameterDefinition("polePairs", CultureHelperBasic.Inst.GetTranslation("NumberofPolePairs", cult), UnitType.SCALAR, "n", "p")
                , new DoubleParameterDefinition("maxMovement", CultureHelperBasic.Inst.GetTranslation("MaxMovement", cult), UnitType.POSITION, "x", "max",PreferredUnits.Length_mm)
            });
            // maxMovement is the travel range, MaxPosLin minus MinPosLin, and it sits in the same
            // position as its definition above.
            valuesSI.AddRange(new List<double>(){
                 motor_DSValues.ContinousStallCurrent.ValueInSI, motor_DSValues.PeakCurrent.ValueInSI
                ,motor_DSValues.TorqueForceConstant.ValueInSI, motor_DSValues.VoltageConstant.ValueInSI
                ,motor_DSValues.PolePairs.ValueInSI, motor_DSValues.MaxPosLin.ValueInSI - motor_DSValues.MinPosLin.ValueInSI
            });


            // parameters that depend on the given models:
            List<ParameterDefinition> paramBrake = new List<ParameterDefinition>();
            List<double> valuesBrake = new List<double>();
            // Brake-dependent rows go into separate list pairs so each set can be appended or left
            // out as a block once BrakingOption is checked below.
            if (MotorModelWithBrake != null)
            {
                // now add the data with brake
                paramBrake.Add(new DoubleParameterDefinition("inertiaWithBrake", CultureHelperBasic.Inst.GetTranslation("InertiaWithBrake", cult), UnitType.INERTIA, "I", string.Empty));
                valuesBrake.Add(MotorModelWithBrake.Inertia.ValueInSI);
            }

            // The lengths and masses for the brake set are looked up with brake_optional, and a
            // null result simply drops that row.
            MDDouble dParam = Model.GetMotorLength(MotorAddDataConfigEnum.brake_optional);
            if (dParam != null)
            {
                paramBrake.Add(new DoubleParameterDefinition("motorLengthWithBrake", CultureHelperBasic.Inst.GetTranslation("MotorLengthWithBrake", cult), UnitType.POSITION, "Y", string.Empty));
                valuesBrake.Add(dParam.ValueInSI);
            }
            dParam = Model.GetMotorMass(MotorAddDataConfigEnum.brake_optional);
            if (dParam != null)
            {
                paramBrake.Add(new DoubleParameterDefinition("motorMassWithBrake", CultureHelperBasic.Inst.GetTranslation("MotorMassWithBrake", cult), UnitType.MASS, "m", string.Empty));
                valuesBrake.Add(dParam.ValueInSI);
            }
            if (MotorModelWithBrake != null)
            {
                // now add the data with brake
                paramBrake.Add(new DoubleParameterDefinition("holdingBrakeTorque", CultureHelperBasic.Inst.GetTranslation("HoldingBrakeTorque", cult), UnitType.TORQUE, "T", "brake"));
                valuesBrake.Add(MotorModelWithBrake.HoldingBrakeTorque.ValueInSI);
            }

            List<ParameterDefinition> paramNoBrake = new List<ParameterDefinition>();
            List<double> valuesNoBrake = new List<double>();
            if (MotorModelWithoutBrake != null)
            {
                paramNoBrake.Add(new DoubleParameterDefinition("inertiaWithoutBrake", CultureHelperBasic.Inst.GetTranslation("InertiaWOBrake", cult), UnitType.INERTIA, "I", string.Empty));
                valuesNoBrake.Add(MotorModelWithoutBrake.Inertia.ValueInSI);
            }

            dParam = Model.GetMotorLength(MotorAddDataConfigEnum.without_brake);
            if (dParam != null)
            {
                paramNoBrake.Add(new DoubleParameterDefinition("motorLengthWithoutBrake", CultureHelperBasic.Inst.GetTranslation("MotorLengthWithoutBrake", cult), UnitType.POSITION, "Y", string.Empty));
                valuesNoBrake.Add(dParam.ValueInSI);
            }
            dParam = Model.GetMotorMass(MotorAddDataConfigEnum.without_brake);
            if (dParam != null)
            {
                paramNoBrake.Add(new DoubleParameterDefinition("motorMassWithoutBrake", CultureHelperBasic.Inst.GetTranslation("MotorMassWithoutBrake", cult), UnitType.MASS, "m", string.Empty));
                valuesNoBrake.Add(dParam.ValueInSI);
            }
            // There are three cases. With no BrakingOption parameter, only the without-brake rows
            // are listed. If the option exists but is unset, both sets are listed, without-brake
            // first. If it is set, a value above 1 lists only the brake rows, and any other value
            // lists only the without-brake rows.
            if (OrderCodeConfiguration.HasParameter("BrakingOption"))
            {
                if (!OrderCodeConfiguration.ParameterIsSet("BrakingOption"))
                {
                    parameterDefinitions.AddRange(paramNoBrake);
                    valuesSI.AddRange(valuesNoBrake);
                    parameterDefinitions.AddRange(paramBrake);
                    valuesSI.AddRange(valuesBrake);
                }
                else
                {
                    if (OrderCodeConfiguration.GetParameter("BrakingOption") > 1)// brake
                    {
                        parameterDefinitions.AddRange(paramBrake);
                        valuesSI.AddRange(valuesBrake);
                    }
                    else
                    {
                        parameterDefinitions.AddRange(paramNoBrake);
                        valuesSI.AddRange(valuesNoBrake);
                    }
                }
            }
            else
            {
                parameterDefinitions.AddRange(paramNoBrake);
                valuesSI.AddRange(valuesNoBrake);
            }
            List<string> textParamValues = new List<string>();
            if (Model != null)
            {
                LinearActuatorAddDataModel m = Model;
                Helper.IPClassEnumConverter conv = new Helper.IPClassEnumConverter();
                parameterDefinitions.Insert(0, new TextParameterDefinition("IPclass", CultureHelperBasic.Inst.GetTranslation("ProtectionClass", cult), UnitType.SCALAR, "", ""));
                textParamValues.Add(conv.ConvertTo(m.IPClass, cult));
            }
            // Cooling is inserted at index 0 in both the definition list and the text-value list
            // after IPclass, so the text rows end up as Cooling then IPclass in both lists.
            parameterDefinitions.Insert(0, new TextParameterDefinition("Cooling", CultureHelperBasic.Inst.GetTranslation("Cooling", cult), UnitType.SCALAR, "", ""));
            textParamValues.Insert(0, CultureHelperBasic.Inst.GetTranslation(Model.Cooling.DisplayName, cult));

            // create collection
            ParameterCollection collection = new ParameterCollection(parameterDefinitions.ToArray(), (double[])null);

            // fill collection
            for (int i = 0; i < textParamValues.Count; i++)
            {
                collection.SetTextParameter((uint)i, textParamValues[i]);
                // Each text row shifts valuesSI by one so that definition index i lines up with
                // valuesSI[i]; with two text rows, the first double moves to index 2.
                valuesSI.Insert(0, 0);//to calculate the index correctly...
            }
            // The numeric loop starts after the text rows, so the placeholder zeros are never
            // written.
            for (int i = textParamValues.Count; i < valuesSI.Count; i++)
            {
                collection.SetParameter((uint)i, valuesSI[i]);
            }
            return collection;
        }
        /// <summary>
        /// Returns the with-brake model only when the model allows a brake and BrakingOption is set
        /// to a value above 1. An unset option, or one of 0 or 1, yields the without-brake model,
        /// which is also what GetNominalData converts in that case.
        /// </summary>
        public SynchronAcMotorModel MotorModel
        {
            get
            {
                // choose the right model
                if (Model.BrakePossible && 
                    OrderCodeConfiguration.ParameterIsSet("BrakingOption"))
                {
                    if (OrderCodeConfiguration.GetParameter("BrakingOption") > 1)
                    {// brake is chosen
                        return MotorModelWithBrake;
                    }
                    else
                    {
                        return MotorModelWithoutBrake;
                    }
                }
                else
                {
                    return MotorModelWithoutBrake;
                }
            }
        }
        /// <summary>
        /// Returns null when either Model or its motor model is missing; GetNominalData checks for
        /// this null to skip the inertia row.
        /// </summary>
        public SynchronAcMotorModel MotorModelWithoutBrake
        {
            get
            {
                if (Model == null || Model.PmsmMotorModelWithoutBrake == null)
                {
                    return null;
                }
                return Model.PmsmMotorModelWithoutBrake;
            }
        }
        public SynchronAcMotorModel MotorModelWithBrake
        {
            get
            {
                if (Model == null || Model.PmsmMotorModelWithBrake == null)
                {
                    return null;
                }
                return Model.PmsmMotorModelWithBrake;
            }
        }

        /// <summary>
        /// HasBrake is nullable, and only true selects the with-brake mass; false and null both
        /// give the without-brake mass.
        /// </summary>
        public MDDouble Mass
        {
            get
            {
                if (HasBrake == true)
                {
                    return Model.GetMotorMass(MotorAddDataConfigEnum.with_brake);
                }
                else
                {
                    return Model.GetMotorMass(MotorAddDataConfigEnum.without_brake);
                }
            }
        }
        public MDDouble ForceStandstill
        {
            get
            {
                return Model.ForceStandstill;
            }
        }

        public MDDouble ForcePeak
        {
            get
            {
                return Model.ForcePeak;
            }
        }
        public MDDouble VelocityRated
        {
            get
            {
                return Model.VelocityRated;
            }
        }
        public MDDouble ForceRated
        {
            get
            {
                return Model.ForceRated;
            }
        }
        /// <summary>
        /// Builds an empty instance through the protected constructor and lets ReadXml fill its
        /// state from the reader.
        /// </summary>
        public static LinearActuatorAddData CreateArticleFromXml(XmlReader reader)
        {
            LinearActuatorAddData data = new LinearActuatorAddData();
            data.ReadXml(reader);
            return data;
        }

        /// <summary>
        /// Declared with new, so it hides the inherited BaseModel only for callers typed as
        /// LinearActuatorAddData; calls through a base-typed reference still reach the base member.
        /// </summary>
        new public MotorAddDataModel BaseModel
        {
            get
            {
                return Model;
            }
        }


        // drawing note is different than for en general article
        public override string GetDrawingNote(System.Globalization.CultureInfo cult = null)
        {
            cult = CultureHelperBase.CheckCulture(cult);
            // The tolerance standard text is put into the translated ToleranceGeneral format
            // string.
            return string.Format(CultureHelperBasic.Inst.GetTranslation("ToleranceGeneral", cult), "DIN ISO 2768 mK");
        }

        protected override DSType DataSheetType { get { return DSType.MotorAddenda; } }

        public override bool HasStepfile { get { return Model.StepDefinition.HasItems; } }

        /// <summary>
        /// The file id is looked up with the same arguments that GetStepfileHyperlink uses. The
        /// pool is asked for a step file first and then for a zip file. Null is returned when there
        /// is no id, and the pool result is returned as is.
        /// </summary>
        public override AddFilePool.AddFileSet GetStepfile()
        {
            string StepfileID = Model.StepDefinition.GetFileID(false, FeedbackDict.FeedbackEnum.Oct18BitMT);
            if (StepfileID != null)
            {
                AddFilePool.AddFileSet fileSet = AddFilePool.Instance.GetStepFile(StepfileID, DSType.MotorAddenda);
                if (fileSet == null)
                {
                    fileSet = AddFilePool.Instance.GetZipFile(StepfileID, DSType.MotorAddenda);
                }
                return fileSet;
            }
            return null;
        }
        public override string GetStepfileHyperlink()
        {
            return Model.StepDefinition.GetLink(false, FeedbackDict.FeedbackEnum.Oct18BitMT);
        }
        /// <summary>
        /// The getter reads the choice through LinearActuatorOrderCode. The setter maps null to 0,
        /// false to 1 and true to 2, which matches the "above 1 means brake" test in MotorModel and
        /// GetNominalData. It changes nothing when the order code has no BrakingOption.
        /// </summary>
        public bool? HasBrake
        {
            get
            {
                return (OrderCodeConfiguration as LinearActuatorOrderCode).BrakeIsSelected;
            }
            set
            {
                if (OrderCodeConfiguration.HasParameter("BrakingOption"))
                {
                    if (value == null)
                    {
                        OrderCodeConfiguration.SetParameter("BrakingOption", 0);
                    }
                    else
                    {
                        OrderCodeConfiguration.SetParameter("BrakingOption", value.Value ? 2 : 1);
                    }
                }
            }
        }

        /// <summary>
        /// Ordering is handed on entirely to the models' own comparison.
        /// </summary>
        public int CompareTo(LinearActuatorAddData cmp)
        {
            return this.Model.CompareTo(cmp.Model);
        }

        /// <summary>
        /// A non-null object of any other type throws ArgumentException; null and
        /// LinearActuatorAddData values are passed on to the typed overload.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj != null && !(obj is LinearActuatorAddData))
                throw new ArgumentException("Object must be of type LinearActuatorAddData");

            return CompareTo((obj as LinearActuatorAddData));
        }
    }
}
