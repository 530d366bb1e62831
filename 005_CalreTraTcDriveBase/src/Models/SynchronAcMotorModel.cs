/*
 * Builds a synchronous AC motor model (rotary, linear, or linear actuator) from datasheet
 * parameter lists, and answers torque, current, inductance, resistance and speed questions from
 * it. Both factory methods read ConstrType first, then let SetParameter do the work. SetParameter
 * fills in default units, reads single values and x/y tables, derives stall torque, rms torque and
 * the speed at the highest voltage, and lowers limits to an integrated drive's currents. The
 * factories then reject a model with missing required values via IsDataConsistent. Query methods
 * use the stored tables: a cached torque/current curve or a formula on the torque constant, the
 * first Lq point, and interpolation over the rms operation points.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CalreTra.TcDriveBase.Helper;
using Privalix.TcDriveCommon.Unit;
using System.Xml.Serialization;
using Privalix.TcDriveCommon.LinAlg;

namespace CalreTra.TcDriveBase.Models
{
    /// <summary>
    /// Drehstrom synchron Motormodel 
    /// </summary>
    [Serializable]
    public class SynchronAcMotorModel : DSMotorTypeIArticleModel
    {
        /// <summary>
        /// Operating points built from the voltage tables at the end of SetParameter.
        /// GetRmsOperationPointAtUmain searches and interpolates over them. The public property
        /// returns this same list, so callers can change it.
        /// </summary>
        private List<RmsOperationPoint> rmsOperationPoints = new List<RmsOperationPoint>();

        /// <summary>
        /// Iq/Lq pairs filled from the Lqi table. CheckIfPointsValid recognises this list by
        /// reference and applies its Lq rule to it; GetLq reads only its first entry.
        /// </summary>
        private List<MDDoublePair> lqCurrentPoints = new List<MDDoublePair>();

        /// <summary>
        /// Current/torque pairs filled from the Mi or Fi table, with zero pairs removed.
        /// CheckIfPointsValid picks its rising-torque rule by comparing its argument against this
        /// reference, and TorqueCurrentCurve is built from it on first use.
        /// </summary>
        private List<MDDoublePair> toruqeForceCurrentPoints = new List<MDDoublePair>();

        /// <summary>
        /// Temperature/resistance pairs filled from the TempSensorRT table, whose default units are
        /// degree Celsius on x and ohm on y.
        /// </summary>
        private List<MDDoublePair> temperatureResistancePoints = new List<MDDoublePair>();

        /// <summary>
        /// Set from the BrakeType entry. It stays NoBrake, as the constructor sets it, when the
        /// entry is missing or its value does not parse as an integer.
        /// </summary>
        public BrakeTypeType MotorBrakeKind { get; set; }

        /// <summary>
        /// Read from the J entry and then given the unit with display text kgcm². IsDataConsistent
        /// requires it only for SyncRot.
        /// </summary>
        public MDDouble Inertia { get; set; }

        /// <summary>
        /// Starts at 1 with a dimensionless unit from the constructor, and is replaced when a
        /// PolePairs entry is read.
        /// </summary>
        public MDDouble PolePairs { get; set; }

        /// <summary>
        /// Coil mass, only avalable for linear motor
        /// </summary>
        public MDDouble CoilMass { get; set; }

        /// <summary>
        /// Pole pair length, only for linear motor
        /// </summary>
        public MDDouble PolePairLength { get; set; }

        /// <summary>
        /// Magnetische Anziehungskraft
        /// </summary>
        public MDDouble MagneticAttractionForce { get; set; }

        /// <summary>
        /// Thread lead, only for ball screw
        /// </summary>
        public MDDouble ThreadLead { get; set; }

        /// <summary>
        /// Output max speed, only for ball screw
        /// </summary>
        public MDDouble OutputMaxSpeed { get; set; }

        /// <summary>
        /// Output max force, only for ball screw
        /// </summary>
        public MDDouble OutputMaxForce { get; set; }

        /// <summary>
        /// Min Position Linear
        /// </summary>
        public MDDouble MinPosLin { get; set; }

        /// <summary>
        /// Max Position Linear
        /// </summary>
        public MDDouble MaxPosLin { get; set; }

        // Mechanical efficiency
        // Mechanischer Wirkungsgrad
        public MDDouble MechEff { get; set; }

        /// <summary>
        /// Filled from the Umaxrms entry, whose default unit is volt. Every construct type requires
        /// it in IsDataConsistent.
        /// </summary>
        public MDDouble MaxDcLinkVoltage { get; set; }

        /// <summary>
        /// Filled from the R entry. GetWindingResistancePh2Ph treats it as the resistance at 20
        /// degrees and scales it from there.
        /// </summary>
        public MDDouble WindingResistancePh2Ph { get; set; }

        /// <summary>
        /// Stator winding resistance phase to phase, when coil warning temperature is reached
        /// </summary>
        public MDDouble WindingResistancePh2PhWarnTemp
        {
            get
            {
                // A warning temperature that is null or not above zero falls back to the stored
                // resistance, without any temperature correction.
                if (WarningTemerature != null && WarningTemerature.ValueInSI > 0)
                {
                    return GetWindingResistancePh2Ph(WarningTemerature.ValueInSI);
                }
                return WindingResistancePh2Ph;
            }
        }

        /// <summary>
        /// Get stator winding resistance phase to phase at specifice temperature
        /// </summary>
        /// <param name="temperature"></param>
        /// <returns></returns>
        public MDDouble GetWindingResistancePh2Ph(double temperature)
        {
            // Linear copper correction around 20 degrees using CopperResistanceTempCoeff. With 2
            // Ω, a coefficient of 0.0039 per degree and 120 degrees: 2 × (1 + 0.0039 × 100) = 2.78
            // Ω. A temperature below 20 gives a lower value, and the temperature is used exactly
            // as passed in.
            return WindingResistancePh2Ph * (1.0 + CopperResistanceTempCoeff * (temperature - 20.0));
        }

        /// <summary>
        /// Filled from the Lq entry. GetLq returns it unchanged when the Lq table fails its check,
        /// and otherwise averages it with the first table point.
        /// </summary>
        public MDDouble WindingInductancePh2Ph { get; set; }

        /// <summary>
        /// Not read from the parameters. SetParameter derives it as ContinousStallCurrent ×
        /// TorqueForceConstant and may later lower it to an integrated drive's continuous torque.
        /// </summary>
        public MDDouble ContinousStallTorqueForce { get; set; }

        /// <summary>
        /// Filled from I0rms. It is also the fallback for RmsCurrent and the break point of the
        /// current-dependent torque constant in GetTorqueForceFromIq and GetIqFromForceTorque.
        /// </summary>
        public MDDouble ContinousStallCurrent { get; set; }

        /// <summary>
        /// Filled from Nmax for construct types that SetParameter handles as rotary (SyncRot and
        /// SyncLinActuator), and from Vmax only for SyncLin. SetParameter uses it to cap
        /// RmsSpeedAtMaxRmsUmain.
        /// </summary>
        public MDDouble MaxMechanicalSpeed { get; set; }

        /// <summary>
        /// Nominal rms main voltage
        /// </summary>
        public MDDouble NomRmsUmain { get; set; }

        /// <summary>
        /// Rms Speed at nominal umain
        /// </summary>
        public MDDouble RmsSpeedAtNomRmsUmain
        {
            get
            {
                // Looks up or interpolates the operation point at the nominal voltage. With fewer
                // than two stored points and no exact match, this property is null.
                var op = GetRmsOperationPointAtUmain(NomRmsUmain);
                if (op == null)
                {
                    return null;
                }
                return op.RmsSpeed;
            }
        }

        /// <summary>
        /// Set at the end of SetParameter together with RmsSpeedAtMaxRmsUmain, and only when that
        /// speed is above double.Epsilon; otherwise it stays null.
        /// </summary>
        public MDDouble MaxRmsUmain { get; set; }

        /// <summary>
        /// Rms Speed at max Rms Umain
        /// </summary>
        public MDDouble RmsSpeedAtMaxRmsUmain { get; set; }

        /// <summary>
        /// From the Inrms entry, or set to the continuous stall current when no Inrms entry was
        /// read.
        /// </summary>
        public MDDouble RmsCurrent { get; set; }

        /// <summary>
        /// Derived as TorqueForceConstant × RmsCurrent when both are positive, not read from the
        /// parameters. An integrated drive can lower it afterwards.
        /// </summary>
        public MDDouble RmsTorqueForce { get; set; }

        /// <summary>
        /// HoldingBrakeTorque
        /// </summary>
        public MDDouble HoldingBrakeTorque { get; set; }

        /// <summary>
        /// Warning Temperature of motor
        /// </summary>
        public MDDouble WarningTemerature { get; set; }

        /// <summary>
        /// Returns the live list, not a copy. SetParameter clears and refills it, and changes made
        /// through this property affect later lookups and interpolations.
        /// </summary>
        public List<RmsOperationPoint> RmsOperationPoints
        {
            get
            {
                return this.rmsOperationPoints;
            }
        }

        /// <summary>
        /// Iq and Lq data points
        /// should be xvalues in ampere and yvalues in henry 
        /// </summary>
        public List<MDDoublePair> LqCurrentPoints
        {
            get
            {
                return this.lqCurrentPoints;
            }
        }

        /// <summary>
        /// TorqueForce and Current points 
        /// should be x values in ampere and yvales in force or torque 
        /// </summary>
        public List<MDDoublePair> TorqueForceCurrentPoints
        {
            get
            {
                return this.toruqeForceCurrentPoints;
            }
        }

        /// <summary>
        /// Cache for TorqueCurrentCurve, filled on the first read of that property.
        /// </summary>
        private CharacteristicCurve torqueCurrentCurve;

        public CharacteristicCurve TorqueCurrentCurve
        {
            get
            {
                // The curve is built once and kept. Pairs changed or added in
                // TorqueForceCurrentPoints after the first read do not reach the cached curve.
                if (this.torqueCurrentCurve == null)
                {
                    // Both vectors get one slot more than there are table points. The loop writes
                    // point i into slot i + 1 and leaves slot 0 as created by new Vector(count +
                    // 1, 0), so the curve has a leading point ahead of the table. For example,
                    // pairs (2 A, 3 Nm) and (4 A, 5.8 Nm) fill slots 1 and 2 of three-slot
                    // vectors.
                    Vector vXCurrent = new Vector(this.TorqueForceCurrentPoints.Count + 1, 0);
                    Vector vYTorque = new Vector(this.TorqueForceCurrentPoints.Count + 1, 0);
                    for (int i = 0; i < this.TorqueForceCurrentPoints.Count; i++)
                    {
                        vXCurrent[i + 1] = this.TorqueForceCurrentPoints[i].x.ValueInSI;
                        vYTorque[i + 1] = this.TorqueForceCurrentPoints[i].y.ValueInSI;
                    }
                    // The curve works on SI values, so it sees amperes and newton-metres or
                    // newtons whatever display units the pairs carry.
                    this.torqueCurrentCurve = new CharacteristicCurve(vXCurrent, vYTorque);
                }
                return this.torqueCurrentCurve;
            }
        }

        /// <summary>
        /// point pairs
        /// </summary>
        /// <param name="dataPairs"></param>
        /// <returns></returns>
        private bool CheckIfPointsValid(ref List<MDDoublePair> dataPairs)
        {
            // An empty list fails at once. A single pair passes, because the pairwise loop below
            // never runs for it.
            bool ret = false;
            ret = dataPairs.Count > 0;

            if (ret)
            {
                var count = dataPairs.Count;
                // Each step compares neighbours i and i + 1; the first pair that breaks the rule
                // ends the check with false.
                for (var i = 0; i + 1 < count; i++)
                {
                    // The rule is chosen by reference identity. Only the field itself gets the
                    // torque or Lq rule; any other list, even one with the same content, gets the
                    // generic rule.
                    if (dataPairs == this.toruqeForceCurrentPoints)
                    {
                        // Torque rule: x rises strictly, y does not fall, and every y except the
                        // last is nonzero. (1 A, 1.5 Nm), (2 A, 2.9 Nm), (3 A, 2.9 Nm) passes; a
                        // repeated x of 2 A or a leading 0 Nm fails.
                        if (dataPairs[i].y.ValueInSI != 0.0 && dataPairs[i + 1].y.ValueInSI >= dataPairs[i].y.ValueInSI 
                            && dataPairs[i + 1].x.ValueInSI > dataPairs[i].x.ValueInSI)
                        {
                            // pass consistancy check
                        }
                        else
                        {
                            ret = false;
                            break;
                        }

                    }
                    else if (dataPairs == this.lqCurrentPoints)
                    {
                        // Lq rule: x rises strictly, y does not rise, and every y except the last
                        // is nonzero. (0 A, 6 mH), (5 A, 5 mH) passes; (0 A, 6 mH), (5 A, 7 mH)
                        // fails.
                        if(dataPairs[i].y.ValueInSI != 0.0 && dataPairs[i + 1].y.ValueInSI <= dataPairs[i].y.ValueInSI &&
                            dataPairs[i + 1].x.ValueInSI > dataPairs[i].x.ValueInSI)
                        {
                            // pass consistancy check
                        }
                        else
                        {
                            ret = false;
                            break;
                        }
                    }
                    else
                    {
                        // Generic rule for other lists: x must rise strictly, and y must differ
                        // between neighbours in either direction.
                        if (dataPairs[i + 1].y.ValueInSI == dataPairs[i].y.ValueInSI || dataPairs[i + 1].x.ValueInSI <= dataPairs[i].x.ValueInSI)
                        {
                            ret = false;
                            break;
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// temperature and resistance points 
        /// </summary>
        public List<MDDoublePair> TemperatureResistancePoints
        {
            get
            {
                return this.temperatureResistancePoints;
            }
        }

        public MDDouble PeakCurrent { get; set; }

        public MDDouble PeakTorqueForce { get; set; }

        public MDDouble TorqueForceConstant { get; set; }

        public MDDouble VoltageConstant { get; set; }

        public IronLossCalculator IronLoss { get; set; }

        public MDDouble TI2tTimeConstant { get; private set; }
        public MDDouble MotorThermalConstant { get; private set; }

        public SynchronAcMotorModel()
        {
            // One pole pair with a dimensionless unit by default, so a parameter list without a
            // PolePairs entry still meets the SyncRot requirement in IsDataConsistent.
            this.PolePairs = new MDDouble(1, new ScaleUnit());
            this.IsAc = true;
            this.IsPrivalixMotorShaftSpeicified = false;
            this.ShaftType = PrivalixMotorShaft.Unknown;
            this.MotorBrakeKind = BrakeTypeType.NoBrake;
            this.ReleaseState = ReleaseEnumType.develop;
        }

        /// <summary>
        /// Create SynchronAcMotorModel from DSParameterType
        /// </summary>
        /// <param name="paras"></param>
        /// <param name="checkDataConsistent"> true if do data consistant check</param>
        /// <returns></returns>
        public static SynchronAcMotorModel CreateSynchronAcMotorModelFromParameters(DSParameterType[] paras, bool checkDataConsistent = true)
        {
            try
            {
                SynchronAcMotorModel result = null;
                // A null list gives null, and so does a ConstrType outside the three synchronous
                // types.
                if (paras != null)
                {
                    // ConstrType is read first because it decides whether a model is made at all.
                    // Inside SetParameter it also decides how Fpeak, Vmax, Mpeak and Nmax are
                    // used.
                    ConstrTypeType consTypeType = (ConstrTypeType)MotorPool.GetIntFromParameterlist(paras, DataNameType.ConstrType);
                    if(consTypeType == ConstrTypeType.SyncRot
                        || consTypeType == ConstrTypeType.SyncLinActuator
                        || consTypeType == ConstrTypeType.SyncLin)
                    {
                        result = new SynchronAcMotorModel();
                        result.ConstructType = consTypeType;
                        SetParameter(ref result, paras);
                    }
                }

                // With checkDataConsistent false, a model missing required values is returned as
                // it is; with true, such a model becomes null.
                if (checkDataConsistent && result != null && !result.IsDataConsistent())
                {
                    return null;
                }

                return result;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Create SynchronAcMotorModel from DSParameterSet type and DSMotortype
        /// </summary>
        /// <param name="mot"> DSMotorType </param>
        /// <param name="schemaVersion"> schema version for SynchronAcMotorModel</param>
        /// <param name="dataVersion"> data version for SynchronAcMotorModel</param>
        /// <param name="vendor"> vendor name </param>
        /// <param name="paramSets"> ParameterSets from TcMotorDeveloper XML data </param>
        /// <returns></returns>
        public static SynchronAcMotorModel CreateSynchronAcMotorModel(DSMotorType mot, string schemaVersion, string dataVersion, string vendor, DSParametersetType[] paramSets)
        {
            DSParametersetType ps;
            ConstrTypeType consType;

            try
            {
                // Only the first parameter set whose ElectricMotorType equals the motor's is used;
                // no match gives null.
                ps = paramSets.Where(d => d.ElectricMotorType == mot.ElectricMotorType).FirstOrDefault();
                if (ps == null)
                {
                    return null;
                }

                consType = (ConstrTypeType)MotorPool.GetIntFromParameterlist(ps.Parameter, DataNameType.ConstrType);

                if (consType == ConstrTypeType.SyncRot
                    || consType == ConstrTypeType.SyncLinActuator
                    || consType == ConstrTypeType.SyncLin)
                {
                    // Identity fields from the motor record are set before SetParameter. Vendor,
                    // OrderCode or Version entries in the parameter set therefore overwrite them,
                    // and a BrakeType entry can build MotorbrakeType from the ElectricMotorType
                    // set here.
                    var sacModel = new SynchronAcMotorModel();
                    sacModel.SchemaVersion = schemaVersion;
                    sacModel.DataVersion = dataVersion;
                    sacModel.VendorName = vendor;
                    sacModel.ConstructType = consType;
                    sacModel.OrderCode = mot.OrderCode;
                    sacModel.GroupType = mot.GroupType;
                    sacModel.ElectricMotorType = mot.ElectricMotorType;
                    sacModel.MotorfeedbackType = mot.MotorfeedbackType;
                    sacModel.IntegratedServoDrive = mot.IntegratedServoDrive;
                    sacModel.AssemblyType = mot.AssemblyType;
                    sacModel.ShaftType = mot.ShaftType;
                    sacModel.IsPrivalixMotorShaftSpeicified = mot.IsPrivalixMotorShaftSpeicified;
                    // fill parameter into motor model
                    SetParameter(ref sacModel, ps.Parameter);

                    // Unlike CreateSynchronAcMotorModelFromParameters, this path always runs the
                    // consistency check; an incomplete model becomes null.
                    if (!sacModel.IsDataConsistent())
                    {
                        return null;
                    }
                    else
                    {
                        return sacModel;
                    }
                }
            }
            catch (Exception)
            {

            }
            // Reached for a non-synchronous construct type and after any exception, which the
            // catch above ends without rethrowing.
            return null;
        }

        private static void SetParameter(ref SynchronAcMotorModel motorModel, DSParameterType[] parameters)
        {
            // Only SyncLin counts as linear. SyncLinActuator keeps MoveStyle.Rotary, so it reads
            // Mpeak and Nmax like a rotary motor, and its operation points are created with the
            // rotary style.
            MoveStyle mStyle = MoveStyle.Rotary;
            if (motorModel.ConstructType == ConstrTypeType.SyncLin)
            {
                mStyle = MoveStyle.Linear;
            }

            // The first list receives the NnUnrms/VnUnrms table (default units: voltage against
            // speed) and the second the MnUnrms table (voltage against torque). Both are combined
            // into RmsOperationPoints after the loop.
            List<MDDoublePair> tempForceCurve = new List<MDDoublePair>();
            List<MDDoublePair> speedVoltageCurve = new List<MDDoublePair>();

            // Entries are applied in list order, so a repeated name overwrites the earlier value.
            // kT/kF and kErms/kEMF each share one target, and the last entry wins.
            foreach (var param in parameters)
            {
                // Default units are written before any value is read, so the reads below find a
                // numerator and denominator even when the file gives none.
                EnsureDSParameterTypeUnit(param);

                switch (param.Name)
                {
                    case DataNameType.Vendor:
                        motorModel.VendorName = param.Data.Value;
                        break;
                    case DataNameType.OrderCode:
                        motorModel.OrderCode = param.Data.Value;
                        break;
                    case DataNameType.Version:
                        motorModel.DataVersion = param.Data.Value;
                        break;
                    case DataNameType.I0rms:
                        motorModel.ContinousStallCurrent = UnitUtil.CreateMDDouble(param.Data);
                        break;
                    case DataNameType.Iprms:
                        motorModel.PeakCurrent = UnitUtil.CreateMDDouble(param.Data);
                        break;

                    case DataNameType.Inrms:
                        motorModel.RmsCurrent = UnitUtil.CreateMDDouble(param.Data);
                        break;

                    // torque force constant
                    case DataNameType.kT:
                    case DataNameType.kF:
                        motorModel.TorqueForceConstant = UnitUtil.CreateMDDouble(param.Data);
                        break;

                    // force rotaty
                    case DataNameType.Mpeak:
                        // Mpeak is taken only for construct types handled as rotary; a SyncLin
                        // list's Mpeak entry is ignored.
                        if (mStyle == MoveStyle.Rotary)
                        {
                            motorModel.PeakTorqueForce = UnitUtil.CreateMDDouble(param.Data);
                        }
                        break;

                    // force linear
                    case DataNameType.Fpeak:
                        // Fpeak is the motor's peak force for SyncLin but the output maximum force
                        // for SyncLinActuator; SyncRot ignores it.
                        if (motorModel.ConstructType == ConstrTypeType.SyncLin)
                        {
                            motorModel.PeakTorqueForce = UnitUtil.CreateMDDouble(param.Data);
                        }
                        else if(motorModel.ConstructType == ConstrTypeType.SyncLinActuator)
                        {
                            motorModel.OutputMaxForce = UnitUtil.CreateMDDouble(param.Data);
                        }
                        break;

                    case DataNameType.kErms:
                    case DataNameType.kEMF:
                        motorModel.VoltageConstant = UnitUtil.CreateMDDouble(param.Data);
                        break;

                    // Number of pole pairs
                    case DataNameType.PolePairs:
                        motorModel.PolePairs = UnitUtil.CreateMDDouble(param.Data);
                        break;

                    // Linear motor
                    case DataNameType.PolePairDist:
                        motorModel.PolePairLength = UnitUtil.CreateMDDouble(param.Data);
                        break;

                    case DataNameType.Lq:
                        motorModel.WindingInductancePh2Ph = UnitUtil.CreateMDDouble(param.Data);
                        break;

                    // Max mechanical speed rotary
                    case DataNameType.Nmax:
                        if (mStyle == MoveStyle.Rotary)
                        {
                            motorModel.MaxMechanicalSpeed = UnitUtil.CreateMDDouble(param.Data);
                        }
                        break;

                    // Max mechanical speed linear
                    case DataNameType.Vmax:
                        // Vmax likewise becomes the motor's maximum speed for SyncLin and the
                        // output maximum speed for SyncLinActuator; SyncRot ignores it.
                        if (motorModel.ConstructType == ConstrTypeType.SyncLin)
                        {
                            motorModel.MaxMechanicalSpeed = UnitUtil.CreateMDDouble(param.Data);
                        }
                        else if (motorModel.ConstructType == ConstrTypeType.SyncLinActuator)
                        {
                            motorModel.OutputMaxSpeed = UnitUtil.CreateMDDouble(param.Data);
                        }
                        break;

                    // Stator winding resistance line to line
                    case DataNameType.R:
                        motorModel.WindingResistancePh2Ph = UnitUtil.CreateMDDouble(param.Data);
                        break;

                    // Maximum dc-link voltage
                    case DataNameType.Umaxrms:
                        motorModel.MaxDcLinkVoltage = UnitUtil.CreateMDDouble(param.Data);
                        break;

                    // Inertia
                    case DataNameType.J:
                        motorModel.Inertia = UnitUtil.CreateMDDouble(param.Data);
                        motorModel.Inertia.SetUnitWithDisplayText("kgcm²");
                        break;

                    // Coil mass
                    case DataNameType.CoilMass:
                        motorModel.CoilMass = UnitUtil.CreateMDDouble(param.Data);
                        break;

                    // Magnetic attraction force
                    case DataNameType.Fa:
                        motorModel.MagneticAttractionForce = UnitUtil.CreateMDDouble(param.Data);
                        break;

                    // NorminalRMSMainVoltagev0 aka Umain RMS
                    case DataNameType.Unrms:
                        motorModel.NomRmsUmain = UnitUtil.CreateMDDouble(param.Data);
                        break;

                    // Warning temperature
                    case DataNameType.TMotorWarn:
                        motorModel.WarningTemerature = UnitUtil.CreateMDDouble(param.Data);
                        break;

                    // Holding brake torque
                    case DataNameType.MBrake:
                        motorModel.HoldingBrakeTorque = UnitUtil.CreateMDDouble(param.Data);
                        break;

                    // I2T limitation time constant
                    case DataNameType.Ti2t:
                        motorModel.TI2tTimeConstant = UnitUtil.CreateMDDouble(param.Data);
                        break;

                    // Motor thermal time constant
                    case DataNameType.Mtc:
                        motorModel.MotorThermalConstant = UnitUtil.CreateMDDouble(param.Data);
                        break;

                    // Motor brake kind
                    // 0 : no brake
                    case DataNameType.BrakeType:
                        int bkind;
                        // A value that does not parse as an integer is skipped, and the brake kind
                        // stays as it was. Any kind other than NoBrake also sets MotorbrakeType
                        // from ElectricMotorType, using the value that property has when this
                        // entry is reached.
                        if (int.TryParse(param.Data.Value, out bkind))
                        {
                            motorModel.MotorBrakeKind = (BrakeTypeType)bkind;
                            if (motorModel.MotorBrakeKind != BrakeTypeType.NoBrake)
                                motorModel.MotorbrakeType = motorModel.ElectricMotorType + "-brake";
                        }
                        break;

                    case DataNameType.Lqi:
                        // removeZero is false here, so a 0 A point survives. The Lq rule in
                        // CheckIfPointsValid allows that, since it only requires nonzero y.
                        FillCharacteristicCurve(param, motorModel.LqCurrentPoints, false);
                        break;

                    // torque / current curve ( Mn )
                    case DataNameType.Mi:
                    case DataNameType.Fi:
                        // removeZero is true, so pairs whose current and torque are both at or
                        // below double.Epsilon are dropped, such as a (0 A, 0 Nm) start point. The
                        // torque rule would otherwise fail the table, since it demands nonzero y.
                        FillCharacteristicCurve(param, motorModel.TorqueForceCurrentPoints, true);
                        break;

                    // Stator Winding Resistance Curve
                    case DataNameType.TempSensorRT:
                        FillCharacteristicCurve(param, motorModel.TemperatureResistancePoints, false);
                        break;

                    // tempForceCurve -> RmsOperationPoints (RmsTorqueForce)
                    case DataNameType.NnUnrms:
                    case DataNameType.VnUnrms:
                        // NnUnrms and VnUnrms fill the same list. Because FillCharacteristicCurve
                        // clears the list first, whichever comes last replaces the other.
                        FillCharacteristicCurve(param, tempForceCurve, false);
                        break;

                    // speedVoltageCurve -> RmsOperationPoints (RmsUmain)
                    case DataNameType.MnUnrms:
                        // The MnUnrms table is paired with the NnUnrms/VnUnrms table index by
                        // index after the loop.
                        FillCharacteristicCurve(param, speedVoltageCurve, false);
                        break;

                    case DataNameType.PvFE:
                        // For rotary models the y axis is scaled by the rpm-to-rad/s factor 2π/60
                        // ≈ 0.1047, so 3000 rpm becomes about 314.16 rad/s. Linear models keep a
                        // factor of 1.
                        double yScaling = 1.0;
                        if (motorModel.IsRotary)
                        {
                            yScaling = AngularSpeedUnit.ConvertFromTo(1, AngularSpeedUnit.AngularSpeedUnitEnum.revolutionsPerMinute, AngularSpeedUnit.AngularSpeedUnitEnum.radiansPerSecond);
                        }
                        // A table without three rows of equal length leaves IronLoss null.
                        motorModel.IronLoss = FillIronLossCalc(param, 1, yScaling);
                        break;

                    // thread lead
                    case DataNameType.ThreadLead:
                        motorModel.ThreadLead = UnitUtil.CreateMDDouble(param.Data);
                        break;

                    case DataNameType.MinPosLin:
                        motorModel.MinPosLin = UnitUtil.CreateMDDouble(param.Data);
                        break;

                    case DataNameType.MaxPosLin:
                        motorModel.MaxPosLin = UnitUtil.CreateMDDouble(param.Data);
                        break;

                    case DataNameType.MechEff:
                        motorModel.MechEff = UnitUtil.CreateMDDouble(param.Data);
                        break;

                }
            }

            // Example: 2 A at 1.5 Nm/A gives a stall torque of 3 Nm. A null operand makes the
            // lifted comparison false, so a missing or non-positive factor leaves the property
            // unset, and IsDataConsistent then reports it as missing.
            if (motorModel.ContinousStallCurrent?.ValueInSI > 0
                && motorModel.TorqueForceConstant?.ValueInSI > 0)
            {
                motorModel.ContinousStallTorqueForce = motorModel.ContinousStallCurrent * motorModel.TorqueForceConstant;
            }

            // fill rms operation pionts
            if (tempForceCurve.Count > 0 && tempForceCurve.Count == speedVoltageCurve.Count)
            {
                bool same = false;
                for (var i = 0; i < tempForceCurve.Count; i++)
                {
                    // same turns true as soon as any index has equal SI voltages in both tables,
                    // and then stays true. The comparison is exact equality on doubles.
                    same = (tempForceCurve[i].x.ValueInSI == speedVoltageCurve[i].x.ValueInSI || same);
                }

                if (same)
                {
                    // The list is cleared before filling, so the points replace what the list held
                    // rather than adding to it.
                    motorModel.RmsOperationPoints.Clear();
                    for (var i = 0; i < tempForceCurve.Count; i++)
                    {
                        motorModel.RmsOperationPoints.Add(
                            new RmsOperationPoint(mStyle, tempForceCurve[i].x, tempForceCurve[i].y, speedVoltageCurve[i].y));
                    }
                }
            }
            else if (tempForceCurve.Count > 0 && speedVoltageCurve.Count == 0)
            {
                // Without an MnUnrms table, each point gets the derived ContinousStallTorqueForce
                // as its fourth value. That value is null when the stall current or torque
                // constant was missing or not positive.
                motorModel.RmsOperationPoints.Clear();
                for (var i = 0; i < tempForceCurve.Count; i++)
                {
                    motorModel.RmsOperationPoints.Add(
                        new RmsOperationPoint(mStyle, tempForceCurve[i].x, tempForceCurve[i].y, motorModel.ContinousStallTorqueForce));
                }
            }

            // fill single rms speedvoltage iq and rms force
            if (motorModel.RmsCurrent == null)
            {
                // Fallback for RmsCurrent. MDDouble is a reference type here (it is compared with
                // null), so both properties then hold the same object, and the in-place drive
                // limits below change both.
                motorModel.RmsCurrent = motorModel.ContinousStallCurrent;
            }

            // speed at max rms umain
            MDDouble maxRmsUmain = null;
            // Example: points at 230 V/3000 rpm and 400 V/4500 rpm give 400 V and 4500 rpm. With a
            // nominal 480 V, the branch below then replaces the speed.
            MDDouble rmsSpeedAtMaxRmsUmain = null;
            if (motorModel.RmsOperationPoints != null && motorModel.RmsOperationPoints.Count > 0)
            {
                // get max umain
                for (int i = 0; i < motorModel.RmsOperationPoints.Count; ++i)
                {
                    // Keeps the point with the highest RmsUmain; on equal voltages the first such
                    // point stays.
                    if (maxRmsUmain == null || motorModel.RmsOperationPoints[i].RmsUmain.ValueInSI > maxRmsUmain.ValueInSI)
                    {
                        rmsSpeedAtMaxRmsUmain = motorModel.RmsOperationPoints[i].RmsSpeed;
                        maxRmsUmain = motorModel.RmsOperationPoints[i].RmsUmain;
                    }
                }
                // if max umain is less than nominal rms umain and current is stall, calculate the speed with current and nominal rms umain
                if (maxRmsUmain != null && motorModel.NomRmsUmain != null
                    && maxRmsUmain.ValueInSI < motorModel.NomRmsUmain.ValueInSI
                    && motorModel.RmsCurrent != null && motorModel.RmsCurrent.ValueInSI > 0.0)
                {
                    // When the table tops out below the nominal voltage, the speed is recomputed
                    // by SychronMotorCalHelper.GetSpeedFromIqId at the nominal voltage, with
                    // RmsCurrent as Iq and 0 A as Id, and the nominal voltage becomes the maximum.
                    rmsSpeedAtMaxRmsUmain = SychronMotorCalHelper.GetSpeedFromIqId(motorModel, motorModel.NomRmsUmain, motorModel.RmsCurrent, new MDDouble(0, new CurrentUnit()));
                    maxRmsUmain = motorModel.NomRmsUmain;
                }
            }
            else if (motorModel.RmsCurrent != null && motorModel.RmsCurrent.ValueInSI > 0.0 && motorModel.NomRmsUmain != null)
            {
                // take nominal umain, and calculate speed with current
                rmsSpeedAtMaxRmsUmain = SychronMotorCalHelper.GetSpeedFromIqId(motorModel, motorModel.NomRmsUmain, motorModel.RmsCurrent, new MDDouble(0, new CurrentUnit()));
                // Without operation points, the same helper supplies the speed at nominal voltage.
                // If RmsCurrent is not positive or NomRmsUmain is missing, nothing is set.
                maxRmsUmain = motorModel.NomRmsUmain;
            }
            // A speed at or below double.Epsilon leaves both RmsSpeedAtMaxRmsUmain and MaxRmsUmain
            // unchanged.
            if (rmsSpeedAtMaxRmsUmain != null && rmsSpeedAtMaxRmsUmain.ValueInSI > double.Epsilon)
            {
                // The cap compares ValueInUnit rather than ValueInSI. When the cap applies, the
                // property holds the MaxMechanicalSpeed object itself.
                if (motorModel.MaxMechanicalSpeed != null &&  rmsSpeedAtMaxRmsUmain.ValueInUnit > motorModel.MaxMechanicalSpeed.ValueInUnit)
                {
                    rmsSpeedAtMaxRmsUmain = motorModel.MaxMechanicalSpeed;
                }
                motorModel.RmsSpeedAtMaxRmsUmain = rmsSpeedAtMaxRmsUmain;
                motorModel.MaxRmsUmain = maxRmsUmain;
            }

            if (motorModel.TorqueForceConstant != null
                && motorModel.TorqueForceConstant.ValueInSI > double.Epsilon
                && motorModel.RmsCurrent != null
                && motorModel.RmsCurrent.ValueInSI > double.Epsilon)
            {
                // Example: 1.5 Nm/A × 2 A = 3 Nm. This runs before the drive limits, which may
                // lower the value in place afterwards.
                motorModel.RmsTorqueForce = motorModel.TorqueForceConstant * motorModel.RmsCurrent;
            }

            if (!string.IsNullOrEmpty(motorModel.IntegratedServoDrive))
            {
                // The drive's order code is looked up in the shared DrivePoolExtra instance; an
                // unknown code leaves all values as read.
                var drive = Helper.DrivePoolExtra.Instance.LookupFromOrderCode(motorModel.IntegratedServoDrive);
                if (drive != null)
                {
                    // The drive's peak and continuous currents are requested for a single-phase AC
                    // supply, with the other selectors passed as null or -1, and then used in SI.
                    double driveMaxPeakCurrent = drive.AxisModule.PeakCurrentConfig.GetCurrent(MainSupplyType.PHASE_1_AC, null, null, -1, null).ValueInSI;
                    double driveMaxContCurrent = drive.AxisModule.ContCurrentConfig.GetCurrent(MainSupplyType.PHASE_1_AC, null, null, -1, null).ValueInSI;
                    // calculate torque force limitation bases on drive's nominal current
                    motorModel.PeakCurrent.ValueInSI = Math.Min(motorModel.PeakCurrent.ValueInSI, driveMaxPeakCurrent);
                    // Currents are only lowered in place, never raised: a 10 A motor peak on a 6 A
                    // drive becomes 6 A. These lines dereference PeakCurrent,
                    // ContinousStallCurrent and RmsCurrent, so they expect all three to be set.
                    motorModel.ContinousStallCurrent.ValueInSI = Math.Min(motorModel.ContinousStallCurrent.ValueInSI, driveMaxContCurrent);
                    motorModel.RmsCurrent.ValueInSI = Math.Min(motorModel.RmsCurrent.ValueInSI, driveMaxContCurrent);

                    // The torque limits come from TorqueCurrentCurve at the drive's currents,
                    // extrapolating linearly beyond the table. This first read also builds and
                    // caches the curve.
                    double driveMaxPeakForce = motorModel.TorqueCurrentCurve.Evaluate(driveMaxPeakCurrent, CharacteristicBase.OutsideRangeEval.Linear);
                    double driveMaxContForce = motorModel.TorqueCurrentCurve.Evaluate(driveMaxContCurrent, CharacteristicBase.OutsideRangeEval.Linear);
                    // Torques are likewise only lowered. The continuous drive torque caps the
                    // stall torque, the rms torque and every operation point's torque.
                    motorModel.PeakTorqueForce.ValueInSI = Math.Min(motorModel.PeakTorqueForce.ValueInSI, driveMaxPeakForce);
                    motorModel.ContinousStallTorqueForce.ValueInSI = Math.Min(motorModel.ContinousStallTorqueForce.ValueInSI, driveMaxContForce);
                    motorModel.RmsTorqueForce.ValueInSI = Math.Min(motorModel.RmsTorqueForce.ValueInSI, driveMaxContForce);
                    foreach (var op in motorModel.RmsOperationPoints)
                    {
                        // Each operation point's stored torque object is lowered in place to the
                        // drive's continuous torque.
                        op.RmsTorqueForce.ValueInSI = Math.Min(op.RmsTorqueForce.ValueInSI, driveMaxContForce);
                    }
                }
            }
        }

        public static List<MDDouble> GetMDDoubleList(ParameterTypeDataTable dataTable)
        {
            // The unit comes from the row's SI numerator and denominator, which
            // EnsureDSParameterTypeUnit may have filled with defaults.
            Unit unit = UnitUtil.GetUnitFromNumDenom(dataTable.unitSiNumerator, dataTable.unitSiDenominator);

            double dec = 1;
            // unitPrefix is a power of ten applied to every item: a prefix of -3 turns 250 into
            // 0.25. A prefix of 0 keeps the factor at 1.
            if (dataTable.unitPrefix != 0)
            {
                dec = Math.Pow(10, dataTable.unitPrefix);
            }
            List<MDDouble> ret = new List<MDDouble>();
            foreach (var item in dataTable.item)
            {
                // Each value is given unit.Clone() rather than the one unit object built above.
                ret.Add(new MDDouble(item * dec, unit.Clone()));
            }

            return ret;
        }

        public static void FillCharacteristicCurve(DSParameterType param, List<MDDoublePair> characteristicCurve, bool removeZero = false)
        {
            // Anything other than exactly two rows leaves the target list untouched. With two rows
            // the list is cleared first, and rows of unequal length leave it empty.
            if (param.DataTable != null && param.DataTable.Length == 2)
            {
                List<MDDouble> xValues = GetMDDoubleList(param.DataTable[0]);
                List<MDDouble> yValues = GetMDDoubleList(param.DataTable[1]);
                characteristicCurve.Clear();
                if (xValues.Count == yValues.Count)
                {
                    for (int i = 0; i < xValues.Count; ++i)
                    {
                        // With removeZero, a pair is dropped only when both x and y are at or
                        // below double.Epsilon: (0, 0) is dropped, while (0, 0.2) is kept. Without
                        // removeZero every pair is kept.
                        if (!removeZero || xValues[i].ValueInSI > double.Epsilon || yValues[i].ValueInSI > double.Epsilon)
                        {
                            characteristicCurve.Add(new MDDoublePair() { x = xValues[i], y = yValues[i] });
                        }
                    }
                }
            }

        }

        public static IronLossCalculator FillIronLossCalc(DSParameterType param, double xScaling = 1, double yScaling = 1, double zScaling = 1)
        {
            // Requires exactly three rows of equal length, otherwise returns null. The raw item
            // arrays are passed on, so this path applies no unitPrefix or row units, only the
            // three scaling factors.
            if (param.DataTable != null && param.DataTable.Length == 3
                && param.DataTable[0].item.Length == param.DataTable[1].item.Length
                && param.DataTable[0].item.Length == param.DataTable[2].item.Length)
            {
                // create iron loss calculator
                return IronLossCalculator.CreateIronLossCalculator(
                   param.DataTable[0].item, param.DataTable[1].item, param.DataTable[2].item, xScaling, yScaling, zScaling);

            }
            return null;
        }

        public override string ToString()
        {
            // Uses GeneralOrderCode from the base model as the display text.
            return this.GeneralOrderCode;
        }

        // check if the model contains conistant data for simulation
        private bool IsDataConsistent()
        {
            // Starts true and ANDs in one check per required value. The non-short-circuit &= runs
            // every check, and any missing value makes the result false.
            bool ret = true;
            // all rotary
            ret &= this.MaxDcLinkVoltage != null;
            ret &= this.WindingResistancePh2Ph != null;
            ret &= this.WindingInductancePh2Ph != null;
            ret &= this.ContinousStallTorqueForce != null;
            ret &= this.ContinousStallCurrent != null;
            ret &= this.MaxMechanicalSpeed != null;
            ret &= this.NomRmsUmain != null;
            ret &= this.RmsCurrent != null;
            ret &= this.RmsTorqueForce != null;

            ret &= this.PeakCurrent != null;
            ret &= this.TorqueForceConstant != null;
            ret &= this.VoltageConstant != null;
            ret &= this.PeakTorqueForce != null;

            // Extra requirements by construct type: rotary needs inertia and pole pairs, the
            // linear actuator needs thread lead and maximum position, and the linear motor needs
            // coil mass and pole pair length.
            if (this.ConstructType == ConstrTypeType.SyncRot)
            {
                ret &= this.Inertia != null;
                ret &= this.PolePairs != null;
            }
            else if (this.ConstructType == ConstrTypeType.SyncLinActuator)
            {
                ret &= this.ThreadLead != null;
                ret &= this.MaxPosLin != null;
            }
            else if (this.ConstructType == ConstrTypeType.SyncLin)
            {
                ret &= this.CoilMass != null;
                ret &= this.PolePairLength != null;
            }

            return ret;
        }

        /// <summary>
        /// Get inducate for Lq at certain current value (Iq)
        /// </summary>
        /// <param name="Iq"></param>
        /// <returns></returns>
        public MDDouble GetLq(MDDouble Iq)
        {
            // The table is used only if it passes the Lq rule of CheckIfPointsValid: x rises
            // strictly, y does not rise, and y is nonzero before the last point.
            if (CheckIfPointsValid(ref lqCurrentPoints))
            {
                var firstp = lqCurrentPoints[0];
                // The value is y0 + (L − y0) / 2, the mean of the first Lq point and the
                // phase-to-phase winding inductance (x cancels, so a first point at 0 A counts too).
                // With L = 10 mH and y0 = 6 mH, the result is 8 mH. Only the first table point contributes.
                return new MDDouble(firstp.y.ValueInSI + (WindingInductancePh2Ph.ValueInSI - firstp.y.ValueInSI) / 2.0, new InductanceUnit());
            }
            // An empty or rejected Lq table returns the WindingInductancePh2Ph object itself.
            return WindingInductancePh2Ph;

        }

        /// <summary>
        /// Get electro motive forece at certain torque force
        /// </summary>
        /// <param name="Iq"></param>
        /// <returns></returns>
        public MDDouble GetEMF(MDDouble Iq)
        {
            int method = 0;
            if (method == 0)
            {
                return VoltageConstant;
            }
            else if (method == 1)
            {
                // 1. get torqueforce at Iq
                // 2. EMF= torqueForce / Iq
                if (CheckIfPointsValid(ref toruqeForceCurrentPoints))
                {
                    if (Iq.ValueInSI == 0)
                    {
                        Iq.ValueInSI = 0.001;
                    }
                    var torqueForce = GetTorqueForceFromIq(Iq);
                    if (this.IsRotary)
                    {
                        //Nm/(rad/s) /sqrt(3)
                        return new MDDouble(torqueForce.ValueInSI / (Iq.ValueInSI * 60) * 2.0 * Math.PI / Math.Sqrt(3.0), new VoltageConstantUnit(VoltageConstantUnit.VoltageConstantUnitEnum.voltPerRadPerS));

                    }
                    else
                    {
                        // N / (A * sqrt(3)) 
                        return new MDDouble(torqueForce.ValueInSI / (Iq.ValueInSI * Math.Sqrt(3)), new VoltageConstantLinearUnit(VoltageConstantLinearUnit.VoltageConstantLinearUnitEnum.voltPerMPerS));
                    }
                }
                return VoltageConstant;
            }
            else if (method == 2)
            {
                // 1. get torqueforce at currentpoint
                // 2. EMF= torqueForce / Iq
                if (CheckIfPointsValid(ref toruqeForceCurrentPoints))
                {
                    var torqueForce = toruqeForceCurrentPoints[0].y;
                    var current = toruqeForceCurrentPoints[0].x;
                    if (this.IsRotary)
                    {
                        //Nm/(rad/s) / sqrt(3)
                        return new MDDouble(torqueForce.ValueInSI / (current.ValueInSI * 60) * 2.0 * Math.PI / Math.Sqrt(3.0),
                            new VoltageConstantUnit(VoltageConstantUnit.VoltageConstantUnitEnum.voltPerRadPerS));

                    }
                    else
                    {
                        return VoltageConstant;
                    }

                }
                return VoltageConstant;
            }
            return VoltageConstant;
        }

        /// <summary>
        /// Get torque force from specific Iq
        /// </summary>
        /// <param name="Iq"></param>
        /// <returns></returns>
        public MDDouble GetTorqueForceFromIq(MDDouble Iq)
        {
            try
            {
                int method = 2;
                if (method == 0)
                {
                    double returnValue = 0.0;

                    double tc = TorqueForceConstant.ValueInSI;
                    double pc = PeakTorqueForce.ValueInSI / PeakCurrent.ValueInSI;
                    returnValue = Iq.ValueInSI * (tc + (pc - tc) / (PeakCurrent.ValueInSI - ContinousStallCurrent.ValueInSI) * (Iq.ValueInSI - ContinousStallCurrent.ValueInSI));

                    if (this.IsRotary)
                    {
                        return new MDDouble(returnValue, new TorqueUnit());
                    }
                    else
                    {
                        return new MDDouble(returnValue, new ForceUnit());
                    }
                }
                else if (method == 1)
                {
                    double returnValue = 0.0;
                    // polynominal least mean square approximation
                    if (CheckIfPointsValid(ref toruqeForceCurrentPoints))
                    {
                        var XYPolyCoeffs = new double[3];
                        var numofpoints = toruqeForceCurrentPoints.Count;
                        var xvalues = toruqeForceCurrentPoints.Select((p) => p.x.ValueInSI).ToArray();
                        var yvalues = toruqeForceCurrentPoints.Select((p) => p.y.ValueInSI).ToArray();
                        Cal.PolynomialLeastMeanSqureApproximation(2, numofpoints, true, ref xvalues, ref yvalues, ref XYPolyCoeffs);
                        var evalTorqueForce = (XYPolyCoeffs[0] * Iq.ValueInSI * Iq.ValueInSI + XYPolyCoeffs[1] * Iq.ValueInSI + XYPolyCoeffs[2]);
                        if (this.IsRotary)
                        {
                            return new MDDouble(evalTorqueForce, new TorqueUnit());
                        }
                        else
                        {
                            return new MDDouble(evalTorqueForce, new ForceUnit());
                        }
                    }
                    else
                    {
                        double tc = TorqueForceConstant.ValueInSI;
                        double pc = PeakTorqueForce.ValueInSI / PeakCurrent.ValueInSI;
                        returnValue = Iq.ValueInSI * (tc + (pc - tc) / (PeakCurrent.ValueInSI - ContinousStallCurrent.ValueInSI) * (Iq.ValueInSI - ContinousStallCurrent.ValueInSI));
                        if (this.IsRotary)
                        {
                            return new MDDouble(returnValue, new TorqueUnit());
                        }
                        else
                        {
                            return new MDDouble(returnValue, new ForceUnit());
                        }
                    }
                }
                else if (method == 2)
                {
                    // A valid torque table is evaluated through the cached TorqueCurrentCurve,
                    // extrapolating linearly outside it. The result gets TorqueUnit for rotary
                    // models and ForceUnit otherwise.
                    if (CheckIfPointsValid(ref toruqeForceCurrentPoints))
                    {
                        var evalTorqueForce = this.TorqueCurrentCurve.Evaluate(Iq.ValueInSI, CharacteristicBase.OutsideRangeEval.Linear);

                        if (this.IsRotary)
                        {
                            return new MDDouble(evalTorqueForce, new TorqueUnit());
                        }
                        else
                        {
                            return new MDDouble(evalTorqueForce, new ForceUnit());
                        }
                    }
                    else
                    {
                        double tc = TorqueForceConstant.ValueInSI;
                        // Without a valid table, the effective constant moves linearly from
                        // TorqueForceConstant at the stall current to PeakTorqueForce /
                        // PeakCurrent at the peak current. Without peak data it stays at
                        // TorqueForceConstant.
                        double pc = this.PeakTorqueForce != null && this.PeakCurrent != null ? PeakTorqueForce.ValueInSI / PeakCurrent.ValueInSI : tc;
                        if (this.ContinousStallCurrent != null)
                        {
                            // Example: constant 1.5 Nm/A, peak 12 Nm at 10 A (1.2 Nm/A), stall
                            // current 2 A. At 6 A the constant is 1.5 + (1.2 − 1.5) / 8 × 4 =
                            // 1.35, giving 8.1 Nm. The same formula gives 3 Nm at 2 A and the peak
                            // 12 Nm at 10 A.
                            var returnValue = Iq.ValueInSI * (tc + (pc - tc) / (PeakCurrent.ValueInSI - ContinousStallCurrent.ValueInSI) * (Iq.ValueInSI - ContinousStallCurrent.ValueInSI));

                            if (this.IsRotary)
                            {
                                return new MDDouble(returnValue, new TorqueUnit());
                            }
                            else
                            {
                                return new MDDouble(returnValue, new ForceUnit());
                            }
                        }
                    }
                }

            }
            catch
            {

            }
            // Null when ContinousStallCurrent is missing, or when any step throws, for example on
            // a null TorqueForceConstant, because the catch above swallows every exception.
            return null;
        }

        /// <summary>
        /// Get Iq from force torque
        /// </summary>
        /// <param name="torqueforce"></param>
        /// <returns></returns>
        public MDDouble GetIqFromForceTorque(MDDouble torqueforce, int nMethod = 1)
        {
            if (nMethod == 0)
            {
                // nMethod 0 divides by the torque constant alone: 3 Nm at 1.5 Nm/A gives 2 A.
                double tc = TorqueForceConstant.ValueInSI;
                double pc = PeakTorqueForce.ValueInSI / PeakCurrent.ValueInSI;
                return new MDDouble(torqueforce.ValueInSI / tc, new CurrentUnit());
            }
            else if (nMethod == 1)
            {

                double Iq = 0.0;
                // nMethod 1, the default: with a valid torque table, a second-order least-squares
                // polynomial is fitted with torque as x and current as y. The arrays are passed in
                // swapped order for this, and the fit is evaluated at the requested torque.
                if (CheckIfPointsValid(ref toruqeForceCurrentPoints))
                {
                    // get power index fit of the curve
                    var XYPolyCoeffs = new double[3];
                    var numofpoints = toruqeForceCurrentPoints.Count;
                    var xvalues = toruqeForceCurrentPoints.Select((p) => p.x.ValueInSI).ToArray();
                    var yvalues = toruqeForceCurrentPoints.Select((p) => p.y.ValueInSI).ToArray();
                    Cal.PolynomialLeastMeanSqureApproximation(2, numofpoints, true, ref yvalues, ref xvalues, ref XYPolyCoeffs);
                    var evalIq = (XYPolyCoeffs[0] * torqueforce.ValueInSI * torqueforce.ValueInSI + XYPolyCoeffs[1] * torqueforce.ValueInSI + XYPolyCoeffs[2]);

                    return new MDDouble(evalIq, new CurrentUnit());
                }
                else
                {
                    double tc = TorqueForceConstant.ValueInSI;
                    double pc = this.PeakTorqueForce != null && this.PeakCurrent != null ? PeakTorqueForce.ValueInSI / PeakCurrent.ValueInSI : tc;
                    // Equal constants mean no dependence on current, so plain division is used.
                    // This also covers missing peak data, where pc was set to tc.
                    if (pc == tc)
                    {
                        Iq = torqueforce.ValueInSI / tc;
                    }
                    else
                    {
                        // y = m * x + b
                        double m = (pc - tc) / (PeakCurrent.ValueInSI - ContinousStallCurrent.ValueInSI);
                        // The constant is k(Iq) = m × Iq + b, so torque = m × Iq² + b × Iq, which
                        // is solved for Iq. With the numbers from GetTorqueForceFromIq, m =
                        // −0.0375 and b = 1.575, and 8.1 Nm gives roots at 6 A and 36 A.
                        // GetQuadraticEquationRoot picks the root, which is then clamped to
                        // between 0 and PeakCurrent.
                        double b = tc - m * ContinousStallCurrent.ValueInSI;
                        // When GetQuadraticEquationRoot returns false, the clamp is skipped and Iq
                        // is returned as that call left it, starting from 0.
                        if (Cal.GetQuadraticEquationRoot(m, b, -torqueforce.ValueInSI, ref Iq, true))
                        {
                            if (Iq > PeakCurrent.ValueInSI)
                            {
                                Iq = PeakCurrent.ValueInSI;
                            }
                            else if (Iq < 0)
                            {
                                Iq = 0;
                            }

                        }
                    }
                    return new MDDouble(Iq, new CurrentUnit());
                }
            }
            else if (nMethod == 2)
            {
                double evalIq = 0.0;
                if (CheckIfPointsValid(ref toruqeForceCurrentPoints))
                {

                    // nMethod 2 inverts the cached torque curve, extrapolating linearly outside
                    // it; without a valid table it divides by the torque constant.
                    evalIq = this.TorqueCurrentCurve.EvaluateInverse(torqueforce.ValueInSI, CharacteristicBase.OutsideRangeEval.Linear);

                }
                else
                {
                    evalIq = torqueforce.ValueInSI / TorqueForceConstant.ValueInSI;
                }
                return new MDDouble(evalIq, new CurrentUnit());
            }

            // Any other nMethod value gives null.
            return null;
        }


        /// <summary>
        /// Get rms speed at specific rms umain
        /// </summary>
        /// <param name="umain"> </param>
        /// <returns></returns>
        public MDDouble GetRmsSpeedAtUmain(MDDouble umain)
        {
            // Null when no operation point matches and none can be interpolated.
            MDDouble ret = null;
            var op = this.GetRmsOperationPointAtUmain(umain);
            if (op != null)
            {
                ret = op.RmsSpeed;
            }
            return ret;
        }

        /// <summary>
        /// Get Rms operation point at specific umain, get eval points between two machine measurement points
        /// </summary>
        /// <param name="umain"></param>
        /// <returns></returns>
        public RmsOperationPoint GetRmsOperationPointAtUmain(MDDouble umain)
        {
            // An exact SI voltage match returns the stored point object itself, so editing the
            // result edits the list.
            var op = this.rmsOperationPoints.FirstOrDefault((p) => p.RmsUmain != null && p.RmsUmain.ValueInSI == umain.ValueInSI);
            if (op == null)
            {
                int numOfPoints = this.rmsOperationPoints.Count;
                // Without a match, fewer than two points give null. Interpolated points are new
                // objects and are not added to the list.
                if (numOfPoints >= 2)
                {
                    double[] Umain = new double[numOfPoints];
                    double[] RmsSpeed = new double[numOfPoints];
                    double[] RmsForce = new double[numOfPoints];
                    for (int i = 0; i < numOfPoints; i++)
                    {
                        Umain[i] = this.rmsOperationPoints[i].RmsUmain.ValueInSI;
                        RmsSpeed[i] = this.rmsOperationPoints[i].RmsSpeed.ValueInSI;
                        RmsForce[i] = this.rmsOperationPoints[i].RmsTorqueForce.ValueInSI;
                    }
                    double speedEval = 0.0;
                    double forceEval = 0.0;
                    if (numOfPoints == 2)
                    {
                        // Two points use linear interpolation on voltage: a voltage halfway
                        // between them gives the mean of their speeds and of their torques.
                        speedEval = Cal.LinearInterpolation(umain.ValueInSI, ref Umain, ref RmsSpeed, numOfPoints);
                        forceEval = Cal.LinearInterpolation(umain.ValueInSI, ref Umain, ref RmsForce, numOfPoints);
                    }
                    else if (numOfPoints > 2)
                    {
                        var speedFuncC = new double[3];
                        // More than two points use second-order least-squares fits of speed and of
                        // torque against voltage, evaluated as c0 × u² + c1 × u + c2. The two fits
                        // pass different flags to PolynomialLeastMeanSqureApproximation.
                        Cal.PolynomialLeastMeanSqureApproximation(2, numOfPoints, true, ref Umain, ref RmsSpeed, ref speedFuncC);
                        speedEval = speedFuncC[0] * umain.ValueInSI * umain.ValueInSI + speedFuncC[1] * umain.ValueInSI + speedFuncC[2];

                        var forceFuncC = new double[3];
                        Cal.PolynomialLeastMeanSqureApproximation(2, numOfPoints, false, ref Umain, ref RmsForce, ref forceFuncC);
                        forceEval = forceFuncC[0] * umain.ValueInSI * umain.ValueInSI + forceFuncC[1] * umain.ValueInSI + forceFuncC[2];
                    }

                    // The new point is created without values for the model's move style, and its
                    // three values are then written in place.
                    op = new RmsOperationPoint(this.IsRotary ? MoveStyle.Rotary : MoveStyle.Linear, null, null, null);
                    op.RmsUmain.ValueInSI = umain.ValueInUnit;
                    op.RmsSpeed.ValueInSI = speedEval;
                    op.RmsTorqueForce.ValueInSI = forceEval;
                }
            }
            return op;
        }

        /// <summary>
        /// Ensure DSParameterType has unit set, called before accesing DSParameterType
        /// </summary>
        /// <param name="para"></param>
        /// <returns></returns>
        public static bool EnsureDSParameterTypeUnit(DSParameterType para)
        {
            bool ret = false;

            if (para != null)
            {
                // A single value in Data takes precedence; DataTable is only looked at when Data
                // is null.
                if (para.Data != null)
                {
                    var unit = GetDefaultParameterUnit(para.Name);

                    // Defaults apply only when neither the numerator nor the denominator is marked
                    // as specified; if one half is specified, the data keeps its units as given.
                    // Names without an entry get none over none.
                    if (!para.Data.unitSiDenominatorSpecified && !para.Data.unitSiNumeratorSpecified)
                    {
                        para.Data.unitSiNumerator = unit.Numerator;
                        para.Data.unitSiDenominator = unit.Denominator;
                        ret = true;
                    }
                }
                else if (para.DataTable != null)
                {
                    var unit = GetDefaultParameterTableUnits(para.Name);
                    // Only two-row tables with all four unit halves unspecified get defaults. A
                    // three-row PvFE entry, whose table default is null, skips this block.
                    if (para.DataTable.Length == 2
                        && !para.DataTable[0].unitSiDenominatorSpecified
                        && !para.DataTable[0].unitSiNumeratorSpecified
                        && !para.DataTable[1].unitSiDenominatorSpecified
                        && !para.DataTable[1].unitSiNumeratorSpecified)
                    {
                        para.DataTable[0].unitSiNumerator = unit.X_Unit.Numerator;
                        para.DataTable[0].unitSiDenominator = unit.X_Unit.Denominator;

                        para.DataTable[1].unitSiNumerator = unit.Y_Unit.Numerator;
                        para.DataTable[1].unitSiDenominator = unit.Y_Unit.Denominator;
                        ret = true;
                    }
                }
            }

            // True only when default units were written.
            return ret;
        }

        /// <summary>
        /// Get default unit of a single value parameter
        /// </summary>
        /// <param name="dataname"></param>
        /// <returns></returns>
        public static UnitFraction GetDefaultParameterUnit(DataNameType dataname)
        {
            UnitFraction unit;
            // Names missing from DefaultUnits get none over none.
            if (DefaultUnits.TryGetValue(dataname, out unit))
            {
                return unit;
            }
            return new UnitFraction(DataSheetDataUnitType.none, DataSheetDataUnitType.none);
        }

        /// <summary>
        /// Get default units of a table parameter
        /// </summary>
        /// <param name="dataname"></param>
        /// <returns></returns>
        public static UnitFractionPair GetDefaultParameterTableUnits(DataNameType dataname)
        {
            UnitFractionPair units;
            // A listed name returns its entry even when that entry is null, as for PvFE; only
            // unlisted names get the none/none pair.
            if (DefaultTableUnits.TryGetValue(dataname, out units))
            {
                return units;
            }
            return new UnitFractionPair(new UnitFraction(DataSheetDataUnitType.none, DataSheetDataUnitType.none), new UnitFraction(DataSheetDataUnitType.none, DataSheetDataUnitType.none));
        }

        /// <summary>
        /// Default units for single values, as numerator over denominator. They are used only when
        /// the parameter data leaves its unit unspecified.
        /// </summary>
        private static Dictionary<DataNameType, UnitFraction> DefaultUnits = new Dictionary<DataNameType, UnitFraction>()
        {
            { DataNameType.Vendor, new UnitFraction(DataSheetDataUnitType.none, DataSheetDataUnitType.none)},
            { DataNameType.NamePlate, new UnitFraction(DataSheetDataUnitType.none, DataSheetDataUnitType.none)},
            { DataNameType.ConstrType, new UnitFraction(DataSheetDataUnitType.none, DataSheetDataUnitType.none)},
            { DataNameType.MasterDataV4, new UnitFraction(DataSheetDataUnitType.none, DataSheetDataUnitType.none)},
            { DataNameType.PolePairs, new UnitFraction(DataSheetDataUnitType.none, DataSheetDataUnitType.none)},
            { DataNameType.BrakeType, new UnitFraction(DataSheetDataUnitType.none, DataSheetDataUnitType.none)},
            
            { DataNameType.I0rms, new UnitFraction(DataSheetDataUnitType.ampere, DataSheetDataUnitType.none)},
            { DataNameType.Inrms, new UnitFraction(DataSheetDataUnitType.ampere, DataSheetDataUnitType.none)},
            { DataNameType.Iprms, new UnitFraction(DataSheetDataUnitType.ampere, DataSheetDataUnitType.none)},
            { DataNameType.StallCurrentLinearV4, new UnitFraction(DataSheetDataUnitType.ampere, DataSheetDataUnitType.none)},
            { DataNameType.IonEliminatorCurrentV4, new UnitFraction(DataSheetDataUnitType.ampere, DataSheetDataUnitType.none)},
            
            { DataNameType.Unrms, new UnitFraction(DataSheetDataUnitType.volt, DataSheetDataUnitType.none)},
            { DataNameType.Umaxrms, new UnitFraction(DataSheetDataUnitType.volt, DataSheetDataUnitType.none)},
            { DataNameType.NominalMainVoltageCurveRMS, new UnitFraction(DataSheetDataUnitType.volt, DataSheetDataUnitType.none)},
            { DataNameType.NominalMainVoltageCurveSpek, new UnitFraction(DataSheetDataUnitType.volt, DataSheetDataUnitType.none)},
            { DataNameType.MotorResistance20v4, new UnitFraction(DataSheetDataUnitType.volt, DataSheetDataUnitType.none)},
            { DataNameType.MainVoltageUNruleV4, new UnitFraction(DataSheetDataUnitType.volt, DataSheetDataUnitType.second)},

            { DataNameType.Mpeak, new UnitFraction(DataSheetDataUnitType.newtonmetre, DataSheetDataUnitType.none)},
            { DataNameType.MBrake, new UnitFraction(DataSheetDataUnitType.newtonmetre, DataSheetDataUnitType.none)},

            { DataNameType.kT, new UnitFraction(DataSheetDataUnitType.newtonmetre, DataSheetDataUnitType.ampere)},
            
            { DataNameType.kErms, new UnitFraction(DataSheetDataUnitType.volt, DataSheetDataUnitType.revolutionsminuterpm)},

            { DataNameType.R, new UnitFraction(DataSheetDataUnitType.ohm, DataSheetDataUnitType.none)},

            { DataNameType.Ld, new UnitFraction(DataSheetDataUnitType.henry, DataSheetDataUnitType.none)},
            { DataNameType.Lq, new UnitFraction(DataSheetDataUnitType.henry, DataSheetDataUnitType.none)},

            { DataNameType.TMotorLimit, new UnitFraction(DataSheetDataUnitType.degreeCelsius, DataSheetDataUnitType.none)},
            { DataNameType.TMotorWarn, new UnitFraction(DataSheetDataUnitType.degreeCelsius, DataSheetDataUnitType.none)},

            { DataNameType.ElectricalTimeConstant, new UnitFraction(DataSheetDataUnitType.second, DataSheetDataUnitType.none)},
            { DataNameType.MechanicalTimeConstant, new UnitFraction(DataSheetDataUnitType.second, DataSheetDataUnitType.none)},
            { DataNameType.Ti2t, new UnitFraction(DataSheetDataUnitType.second, DataSheetDataUnitType.none)},
            { DataNameType.TBrakeOn, new UnitFraction(DataSheetDataUnitType.second, DataSheetDataUnitType.none)},
            { DataNameType.TBrakeOff, new UnitFraction(DataSheetDataUnitType.second, DataSheetDataUnitType.none)},
            { DataNameType.Mtc, new UnitFraction(DataSheetDataUnitType.minutetime, DataSheetDataUnitType.none)},
            { DataNameType.TemperaturCoefficienCopper, new UnitFraction(DataSheetDataUnitType.none, DataSheetDataUnitType.none)},

            { DataNameType.Nmax, new UnitFraction(DataSheetDataUnitType.revolutionsminuterpm, DataSheetDataUnitType.none)},

            { DataNameType.J, new UnitFraction(DataSheetDataUnitType.momentofinertia, DataSheetDataUnitType.none)},
            { DataNameType.IronlossCoefficient, new UnitFraction(DataSheetDataUnitType.momentofinertia, DataSheetDataUnitType.none)},
            { DataNameType.EddyCurrLossCoefficient, new UnitFraction(DataSheetDataUnitType.momentofinertia, DataSheetDataUnitType.none)},
            { DataNameType.MaxAllowableRotEnergy, new UnitFraction(DataSheetDataUnitType.joule, DataSheetDataUnitType.none)},

            { DataNameType.PolePairDist, new UnitFraction(DataSheetDataUnitType.metre, DataSheetDataUnitType.none)},

            { DataNameType.Fpeak, new UnitFraction(DataSheetDataUnitType.newton, DataSheetDataUnitType.none)},
            { DataNameType.Fa, new UnitFraction(DataSheetDataUnitType.newton, DataSheetDataUnitType.none)},
            { DataNameType.kF, new UnitFraction(DataSheetDataUnitType.newton, DataSheetDataUnitType.ampere)},
            { DataNameType.kEMF, new UnitFraction(DataSheetDataUnitType.volt, DataSheetDataUnitType.velocitymetresecond)},

            // coil mass
            { DataNameType.CoilMass, new UnitFraction(DataSheetDataUnitType.kilogram, DataSheetDataUnitType.none)},

            { DataNameType.Vmax, new UnitFraction(DataSheetDataUnitType.metre, DataSheetDataUnitType.second)},
            
            { DataNameType.ThreadLead, new UnitFraction(DataSheetDataUnitType.metre, DataSheetDataUnitType.revolution)},
            { DataNameType.Tolerance, new UnitFraction(DataSheetDataUnitType.metre, DataSheetDataUnitType.none)},
            { DataNameType.MinPosLin, new UnitFraction(DataSheetDataUnitType.metre, DataSheetDataUnitType.none)},
            { DataNameType.MaxPosLin, new UnitFraction(DataSheetDataUnitType.metre, DataSheetDataUnitType.none)},
            { DataNameType.MechEff, new UnitFraction(DataSheetDataUnitType.none, DataSheetDataUnitType.none)},

            { DataNameType.ASMFRQnrms, new UnitFraction(DataSheetDataUnitType.hertz, DataSheetDataUnitType.none)},
            { DataNameType.ASMInrms, new UnitFraction(DataSheetDataUnitType.ampere, DataSheetDataUnitType.none)},
            { DataNameType.ASMUnrms, new UnitFraction(DataSheetDataUnitType.volt, DataSheetDataUnitType.none)},
            { DataNameType.ASMNnrms, new UnitFraction(DataSheetDataUnitType.revolutionsminuterpm, DataSheetDataUnitType.none)},
            { DataNameType.ASMPnrms, new UnitFraction(DataSheetDataUnitType.watt, DataSheetDataUnitType.none)},
            { DataNameType.ASMCosFi, new UnitFraction(DataSheetDataUnitType.none, DataSheetDataUnitType.none)},
            { DataNameType.NominalTorque, new UnitFraction(DataSheetDataUnitType.newtonmetre, DataSheetDataUnitType.none)},
            { DataNameType.M0, new UnitFraction(DataSheetDataUnitType.newtonmetre, DataSheetDataUnitType.none)},
        };

        /// <summary>
        /// Default units for two-row tables, x row first and y row second. NnUnrms and VnUnrms map
        /// voltage to speed, MnUnrms maps voltage to torque, and PvFE is listed with a null value.
        /// </summary>
        private static Dictionary<DataNameType, UnitFractionPair> DefaultTableUnits = new Dictionary<DataNameType, UnitFractionPair>()
        {
            {DataNameType.Mi, new UnitFractionPair(new UnitFraction(DataSheetDataUnitType.ampere, DataSheetDataUnitType.none), new UnitFraction(DataSheetDataUnitType.newtonmetre, DataSheetDataUnitType.none))},
            {DataNameType.Lqi, new UnitFractionPair(new UnitFraction(DataSheetDataUnitType.ampere, DataSheetDataUnitType.none), new UnitFraction(DataSheetDataUnitType.henry, DataSheetDataUnitType.none))},
            { DataNameType.NnUnrms, new UnitFractionPair(new UnitFraction(DataSheetDataUnitType.volt, DataSheetDataUnitType.none), new UnitFraction(DataSheetDataUnitType.revolutionsminuterpm, DataSheetDataUnitType.none))},
            { DataNameType.MnUnrms, new UnitFractionPair(new UnitFraction(DataSheetDataUnitType.volt, DataSheetDataUnitType.none), new UnitFraction(DataSheetDataUnitType.newtonmetre, DataSheetDataUnitType.none))},
            { DataNameType.TempSensorRT, new UnitFractionPair(new UnitFraction(DataSheetDataUnitType.degreeCelsius, DataSheetDataUnitType.none), new UnitFraction(DataSheetDataUnitType.ohm, DataSheetDataUnitType.none))},
            { DataNameType.Fi, new UnitFractionPair(new UnitFraction(DataSheetDataUnitType.ampere, DataSheetDataUnitType.none), new UnitFraction(DataSheetDataUnitType.newton, DataSheetDataUnitType.none))},
            {DataNameType.PvFE, null },
            { DataNameType.VnUnrms, new UnitFractionPair(new UnitFraction(DataSheetDataUnitType.volt, DataSheetDataUnitType.none), new UnitFraction(DataSheetDataUnitType.velocitymetresecond, DataSheetDataUnitType.none))},
        };
    }
}
