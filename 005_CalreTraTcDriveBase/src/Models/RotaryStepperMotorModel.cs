using Privalix.TcDriveCommon.Culture;
using Privalix.TcDriveCommon.LinAlg;
using Privalix.TcDriveCommon.Unit;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace CalreTra.TcDriveBase.Models
{
    public class RotaryStepperMotorModel : DSMotorTypeIArticleModel
    {

        public MDDouble StandstillTorque { get; private set; } = null;
        public MDDouble BreakdownTorque { get; private set; } = null;
        public MDDouble NominalCurrent { get; private set; } = null;
        public MDDouble ResistancePh2Ph { get; private set; } = null;
        public MDDouble InductancePh2Ph { get; private set; } = null;
        public MDDouble Inertia { get; private set; } = null;
        public int StepsPerRotation { get; private set; } = 0;
        public MDDouble VoltageConstant { get; private set; } = null;
        public MDDouble MaxDcLinkVoltage { get; private set; } = null;
        public MDDouble MaxMechanicalSpeed { get; set; } = null;


        private IList<RotaryStepperMotorCurve> motorCurves = null;
        public IList<RotaryStepperMotorCurve> MotorCurves
        {
            get
            {
                if (motorCurves == null)
                {
                    // Curves are matched by ElectricMotorType against the #Motor column of the
                    // curve files. The result is cached on first access, including an empty list,
                    // so later changes to ElectricMotorType are not picked up.
                    motorCurves = RotaryStepperMotorCurve.GetStepperCurve(ElectricMotorType);
                }
                return motorCurves;
            }
        }

        /// <summary>
        /// Defaults for every stepper: DC motor, stepper construct type and the obsolete release
        /// state until set otherwise.
        /// </summary>
        public RotaryStepperMotorModel() : base()
        {
            IsAc = false;
            ReleaseState = ReleaseEnumType.deprecatedInternal;
            ConstructType = ConstrTypeType.StepperRot;
        }

        /// <summary>
        /// Factory to create model Rotary Stepper Motors from csv based motor data line
        /// </summary>
        /// <returns>created motor model, or null if the data is not usable</returns>
        public static RotaryStepperMotorModel CreateRotaryStepperMotorModel(DSMotorType mot /*line*/, string schemaVersion, string dataVersion, string vendor, DSParametersetType[] paramSets /*multi csv gesamt*/)
        {
            try
            {
                // Motor line and parameter set are joined by ElectricMotorType; only the first
                // matching set is used.
                DSParametersetType ds = paramSets.FirstOrDefault(d => d.ElectricMotorType == mot.ElectricMotorType);
                if (ds == null)
                    return null;

                // for csv and knp based motors there are two different construct types, because knp motors are markes as vector, ignoring their 6SY/6SN electric motor type
                ConstrTypeType imported_ConstrType = (ConstrTypeType)MotorPool.GetIntFromParameterlist(ds.Parameter, DataNameType.ConstrType);
                // Any construct type other than Stepper falls through to the final null, so
                // callers get null both for other motor kinds and for unusable data.
                if (imported_ConstrType == ConstrTypeType.StepperRot)
                {
                    RotaryStepperMotorModel motObj = new RotaryStepperMotorModel();
                    motObj.SchemaVersion = schemaVersion;
                    motObj.DataVersion = dataVersion;
                    motObj.VendorName = vendor;
                    motObj.ConstructType = imported_ConstrType;


                    // mandatory motor data only available in motor.csv
                    motObj.OrderCode = mot.OrderCode;
                    motObj.GroupType = mot.GroupType;
                    motObj.ElectricMotorType = mot.ElectricMotorType;
                    motObj.MotorfeedbackType = mot.MotorfeedbackType;
                    motObj.IntegratedServoDrive = mot.IntegratedServoDrive; // may only be other than null if in csvimporter file servo drive exists
                    motObj.AssemblyType = mot.AssemblyType;
                    motObj.ShaftType = mot.ShaftType;
                    motObj.IsPrivalixMotorShaftSpeicified = mot.IsPrivalixMotorShaftSpeicified;

                    // onyl in csv musst be some data be parsed for RotaryStepperMotorModel
                    SetParameters(ref motObj, ds.Parameter);

                    // Make sure all values to work with the motor exists

                    if (!motObj.IsDataConsistent())
                    {
                        return null;
                    }
                    return motObj;
                }
            }
            catch (Exception)
            {
                // Something doesn't work with the motor information
            }
            return null;
        }

        public static RotaryStepperMotorModel CreateRotaryStepperMotorModelFromParameters(DSParameterType[] paras)
        {
            try
            {
                RotaryStepperMotorModel retVal = null;
                // Unlike the csv factory, this path runs no consistency check, so the returned
                // model may have unset values; null is returned when paras is null or not a
                // stepper.
                if (paras != null && MotorPool.GetIntFromParameterlist(paras, DataNameType.ConstrType) == (int)ConstrTypeType.StepperRot)
                {
                    retVal = new RotaryStepperMotorModel();
                    SetParameters(ref retVal, paras);
                }
                return retVal;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        private static void SetParameters(ref RotaryStepperMotorModel rotStepperMotorObj, DSParameterType[] paras)
        {
            if (rotStepperMotorObj != null)
                if (paras != null)
                    if (paras.Length > 0)
                    {
                        // Read before the loop; zero means not found and later fails
                        // IsDataConsistent.
                        rotStepperMotorObj.StepsPerRotation = MotorPool.GetIntFromParameterlist(paras, DataNameType.SteppsPerRot);

                        // optional in motor.csv and only some in csv-importer
                        foreach (DSParameterType param in paras)
                        {
                            // Units are normalised before CreateMDDouble reads the value, so each
                            // MDDouble carries the unit of the parameter.
                            SynchronAcMotorModel.EnsureDSParameterTypeUnit(param);
                            // When a name occurs more than once, the last occurrence wins, since
                            // each match overwrites the property.
                            if (param.Name == DataNameType.Vendor) { rotStepperMotorObj.VendorName = param.Data != null ? param.Data.Value : String.Empty; }
                            if (param.Name == DataNameType.OrderCode) { rotStepperMotorObj.OrderCode = param.Data != null ? param.Data.Value : String.Empty; }
                            if (param.Name == DataNameType.Version) { rotStepperMotorObj.DataVersion = param.Data != null ? param.Data.Value : String.Empty; }
                            if (param.Name == DataNameType.Inrms) { rotStepperMotorObj.NominalCurrent = UnitUtil.CreateMDDouble(param.Data); }
                            if (param.Name == DataNameType.M0) { rotStepperMotorObj.StandstillTorque = UnitUtil.CreateMDDouble(param.Data); }
                            if (param.Name == DataNameType.Mpullout) { rotStepperMotorObj.BreakdownTorque = UnitUtil.CreateMDDouble(param.Data); }
                            if (param.Name == DataNameType.J)
                            {
                                rotStepperMotorObj.Inertia = UnitUtil.CreateMDDouble(param.Data);
                                // Inertia is always shown in kgcm², whatever display unit the
                                // parameter brought.
                                rotStepperMotorObj.Inertia.SetUnitWithDisplayText("kgcm²");
                            }

                            if (param.Name == DataNameType.R) { rotStepperMotorObj.ResistancePh2Ph = UnitUtil.CreateMDDouble(param.Data); }
                            if (param.Name == DataNameType.Ld) { rotStepperMotorObj.InductancePh2Ph = UnitUtil.CreateMDDouble(param.Data); }
                            if (param.Name == DataNameType.kEMF) { rotStepperMotorObj.VoltageConstant = UnitUtil.CreateMDDouble(param.Data); }
                            if (param.Name == DataNameType.Umaxrms) { rotStepperMotorObj.MaxDcLinkVoltage = UnitUtil.CreateMDDouble(param.Data); }
                            if (param.Name == DataNameType.Vmax)
                            {
                                rotStepperMotorObj.MaxMechanicalSpeed = UnitUtil.CreateMDDouble(param.Data);
                            }// not to be confused with mdb_motor_nmax, which has no real use for rotary and linear stepper motors
                        }

                        // Evaluated after the loop so the brake code is built from the final
                        // OrderCode, including one overwritten by mdb_universal_txtid. Example:
                        // OrderCode "X" gives MotorbrakeType "X-brake".
                        if (MotorPool.GetIntFromParameterlist(paras, DataNameType.BrakeType) == 1)
                        {
                            rotStepperMotorObj.MotorbrakeType = rotStepperMotorObj.OrderCode + "-brake";
                        }
                    }
        }

        private bool IsDataConsistent()
        {
            // ConstructType must still be Stepper and StepsPerRotation strictly positive; every
            // other listed value only has to be present, not in range.
            return (ConstructType == ConstrTypeType.StepperRot)
                && (this.StepsPerRotation > 0)
                && (this.MaxDcLinkVoltage != null)
                && (this.ResistancePh2Ph != null)
                && (this.InductancePh2Ph != null)
                && (this.NominalCurrent != null)
                && (this.StandstillTorque != null)
                && (this.BreakdownTorque != null)
                && (this.Inertia != null)
                && (this.VoltageConstant != null)
                && (this.MaxDcLinkVoltage != null);
        }
    }

    /// <summary>
    /// Stepper Motor Curve Data
    /// --. Reference to stepper motor masterdata: 
    ///     AS2000-_10Nm-Variants.RotaryStepperTorqueCurves.090.Operate.Update.csv
    ///     AS2000-_10Nm-Variants.RotaryStepperTorqueCurves.070.Operate.Update.csv
    ///     AS2000-097.RotaryStepperTorqueCurves.010.Develop.Update.csv
    /// </summary>
    public class RotaryStepperMotorCurve
    {
        public static List<RotaryStepperMotorCurve> MotorCurves { get; private set; }

        /// <summary>
        /// Runs once per application domain. An exception thrown while reading any resource escapes
        /// the static constructor and leaves the whole type unusable with a
        /// TypeInitializationException.
        /// </summary>
        static RotaryStepperMotorCurve()
        {
            Assembly assem = Assembly.GetExecutingAssembly();

            if (assem != null)
            {
                var resources = assem.GetManifestResourceNames();

                MotorCurves = new List<RotaryStepperMotorCurve>();

                foreach (var res in resources)
                {
                    // Only embedded resources whose name contains "AS2000" are treated as curve
                    // files; all others are ignored.
                    if (res.Contains("AS2000")) { ReadMotorCurve(res); }

                }
            }
        }

        /// <summary> list curves correlating to OrderCode</summary>
        public static IList<RotaryStepperMotorCurve> GetStepperCurve(string orderCode)
        {
            // Returns a new list on each call; an unknown code yields an empty list, not null.
            return MotorCurves.Where(x => x.MotorOrderCode == orderCode).ToList();
        }
        /// <summary>
        /// Read all curve information from csv file per motor and create objects for
        /// each combination of n-torque curve pairs.
        /// </summary>
        private static void ReadMotorCurve(string resName)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            var cultureInfo = System.Globalization.CultureInfo.GetCultureInfo("de-DE");
            using (System.IO.Stream stream = assembly.GetManifestResourceStream(resName))
            using (System.IO.StreamReader reader = new System.IO.StreamReader(stream))
            {
                Matrix curveData = Matrix.ReadCSVFile(reader, cultureInfo, ';');
                List<string[]> cellStr = new List<string[]>();

                // Determine col-index from attribute name
                System.Collections.Generic.Dictionary<string, int> attributeIdxMap = new Dictionary<string, int>();

                // Reset stream, read again and store all lines beginning with "#"
                int attributeCount = 0;
                // The stream was already consumed by ReadCSVFile, so it is rewound, and the
                // reader's buffer is discarded as well; without DiscardBufferedData the reader
                // would keep returning stale buffered text instead of starting again at the first
                // line.
                reader.BaseStream.Position = 0;
                reader.DiscardBufferedData();
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    // All attributes, which are used, start with "#" ! 
                    if (line.StartsWith("#"))
                    {
                        cellStr.Add(line.Split(';'));
                        // Each attribute line must have exactly one cell per data column, because
                        // cell i of an attribute line describes data column i in the loop below.
                        if (cellStr.Last().Length != curveData.NrCols)
                        {
                            throw new FormatException("Attribute line does not match the column count of the curve data.");
                        }
                        // Cell 0 holds the attribute name, which maps to the line's position in
                        // cellStr; a repeated attribute name makes Dictionary.Add throw, which
                        // aborts reading this resource.
                        attributeIdxMap.Add(cellStr.Last()[0], attributeCount++);
                    }
                }

                // Column 0 is the shared x axis (speed in RPM) for every curve in the file; each
                // further column is one torque curve, so a file with n columns yields n - 1 curve
                // objects.
                Vector torqueData = curveData.col(0);
                for (int i = 1; i < curveData.NrCols; i++)
                {
                    // The attributes #Motor, #Terminal, #Current, #Voltage and #Encoder must all
                    // be present, otherwise the indexer throws KeyNotFoundException.
                    string orderCode = cellStr[attributeIdxMap["#Motor"]][i];
                    string term = cellStr[attributeIdxMap["#Terminal"]][i];
                    // Numbers are parsed with de-DE culture, so decimals use a comma, matching the
                    // ';' separator of the file.
                    double cur = double.Parse(cellStr[attributeIdxMap["#Current"]][i], cultureInfo);
                    double volt = double.Parse(cellStr[attributeIdxMap["#Voltage"]][i], cultureInfo);
                    // Only the exact text "1" marks a curve with encoder; any other value means
                    // open loop.
                    bool encoder = cellStr[attributeIdxMap["#Encoder"]][i] == "1";
                    var Data = ShortenData(torqueData, curveData.col(i));
                    RotaryStepperMotorCurve curveObj = new RotaryStepperMotorCurve(orderCode, term, cur, volt, encoder, Data.Item1, Data.Item2);
                    MotorCurves.Add(curveObj);
                }
            }
        }

        /// <summary>
        /// csv data might has many ff/O-only-lines at the end -> shorten curve to stop where currentspeed=0. in practice this could mean a line where moter moves but generates no torque for actual denotable cc usages. torques are set to 0.
        /// </summary>
        private static Tuple<Vector, Vector> ShortenData(Vector x_, Vector y_)
        {
            // Find end_index of csv data, with some data cleanup
            int index = (int)y_.find((val) => val <= 0)[0];

            Vector retX = new Vector(index + 1, 0) { [0] = 0 }; // Alle restlichen Datenreihen auf 0 setzen
            retX.setSlice(0, x_.slice(0, index));
            Vector retY = new Vector(index + 1, 0); // Alle restlichen Datenreihen auf 0 setzen
            retY.setSlice(0, y_.slice(0, index));
            return new Tuple<Vector, Vector>(retX, retY);

        }

        /// <summary>
        /// term is the "---onnector"-Part (can contain + instead) of the orderCode used in motor.csv)
        /// (should be the default torque curve)
        /// e.g.: ES: AS2110-_10Nm ; OrderCode: AS2110-0L030-0048_10Nm-RH-1111 , TermName: L030-0048_10Nm-RH-110
        /// </summary>
        public RotaryStepperMotorCurve(string orderCode, string term, double current, double volt, bool withEncoder, Vector xVal, Vector yVal)
        {
            MotorOrderCode = orderCode;
            Terminal = term;
            TerminalCode = term;
            // Everything from the first '+' on is an option suffix; it is cut off and trimmed for
            // TerminalCode and marks the curve as having a fan. Example: "L030 + F" gives
            // TerminalCode "L030" and WithFan true, while Terminal keeps the full text.
            int index = TerminalCode.IndexOf('+');
            if (index >= 0)
            {
                TerminalCode = TerminalCode.Remove(index).Trim();
                WithFan = true;
            }
            Current = new MDDouble(current, new CurrentUnit());
            Voltage = new MDDouble(volt, new VoltageUnit());
            WithEncoder = withEncoder;
            SpeedVectorRPM = xVal;
            TorqueVectorNm = yVal;
        }
        /// <summary>current Motor OrderCode </summary>
        public string MotorOrderCode { get; private set; }
        public string Terminal { get; private set; }
        public MDDouble Current { get; private set; }
        public MDDouble Voltage { get; private set; }
        public bool WithEncoder { get; private set; }
        public string TerminalCode { get; private set; }
        public bool WithFan { get; private set; }
        /// <summary>x-Values are in RPM</summary>
        public Vector SpeedVectorRPM { get; private set; }
        /// <summary>
        /// The default argument is the enum's default value, so calling without an argument
        /// converts to that member, which is not necessarily RPM.
        /// </summary>
        public Vector GetSpeedVectorInUnit(Privalix.TcDriveCommon.Unit.AngularSpeedUnit.AngularSpeedUnitEnum unit = default(Privalix.TcDriveCommon.Unit.AngularSpeedUnit.AngularSpeedUnitEnum))
        {
            return Privalix.TcDriveCommon.Unit.AngularSpeedUnit.ConvertFromTo(SpeedVectorRPM, Privalix.TcDriveCommon.Unit.AngularSpeedUnit.AngularSpeedUnitEnum.revolutionsPerMinute, unit);
        }
        /// <summary>y-Values are in Nm</summary>
        public Vector TorqueVectorNm { get; private set; }
        public Vector GetTorqueVectorInUnit(TorqueUnit.TorqueUnitEnum unit = TorqueUnit.TorqueUnitEnum.newtonMeter)
        {
            return Privalix.TcDriveCommon.Unit.TorqueUnit.ConvertFromTo(TorqueVectorNm, TorqueUnit.TorqueUnitEnum.newtonMeter, unit);
        }
        public override string ToString()
        {
            return $"{Terminal}, {Current?.ToString()}, {Voltage?.ToString()}, {(WithEncoder ? CultureHelperBasic.Inst.GetTranslation("StepperMotorVectorControl") : CultureHelperBasic.Inst.GetTranslation("StepperMotorOpenLoop"))}";
        }
    }

    /// <summary>
    /// saves one line of Rms operation points of an rmsCalculation which were fetched from the UI
    /// </summary>
    [Serializable()]
    public class RmsOperationPoint
    {
        public MoveStyle MoveStyle;
        public Privalix.TcDriveCommon.Unit.MDDouble RmsUmain;
        public Privalix.TcDriveCommon.Unit.MDDouble RmsSpeed;
        public Privalix.TcDriveCommon.Unit.MDDouble RmsTorqueForce;

        public RmsOperationPoint(MoveStyle moveStyle, Privalix.TcDriveCommon.Unit.MDDouble Umain = null, Privalix.TcDriveCommon.Unit.MDDouble speed = null, Privalix.TcDriveCommon.Unit.MDDouble torque = null)
        {
            MoveStyle = moveStyle;
            // Missing values become zero in a unit matching the move style (torque and angular
            // speed for Circular, force and linear speed otherwise), so a constructed point is
            // never empty but is invalid until real values are set.
            RmsUmain = Umain != null ? Umain : new Privalix.TcDriveCommon.Unit.MDDouble(0, new VoltageUnit());
            if (speed == null) { speed = moveStyle == MoveStyle.Rotary ? new Privalix.TcDriveCommon.Unit.MDDouble(0, new AngularSpeedUnit(AngularSpeedUnit.AngularSpeedUnitEnum.revolutionsPerMinute)) : new Privalix.TcDriveCommon.Unit.MDDouble(0, new LinearSpeedUnit()); }
            RmsSpeed = speed;
            if (torque == null) { torque = moveStyle == MoveStyle.Rotary ? new Privalix.TcDriveCommon.Unit.MDDouble(0, new TorqueUnit()) : new Privalix.TcDriveCommon.Unit.MDDouble(0, new ForceUnit()); }
            RmsTorqueForce = torque;
        }
        /// <summary>
        /// Sign that there was no actual operationpoint
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                // True only when all three public fields have been set to null after construction,
                // since the constructor always fills them.
                return RmsUmain == null && RmsTorqueForce == null && RmsSpeed == null;
            }
        }
        /// <summary>
        /// Sign that the Operationpoint given is valid for rms-calculation
        /// </summary>
        public bool IsValid
        {
            get
            {
                // All three values must be strictly positive in SI units; a zero default from the
                // constructor makes the point invalid.
                return (!IsEmpty) && (RmsUmain.ValueInSI > 0 && RmsTorqueForce.ValueInSI > 0 && RmsSpeed.ValueInSI > 0);
            }
        }
        public override string ToString()
        {
            return $"[{RmsUmain?.ToString()}, {RmsSpeed?.ToString()}, {RmsTorqueForce?.ToString()}]";
        }

    }
}
