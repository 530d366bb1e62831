namespace CalreTra.TcDriveBase
{
    using System;
    using System.CodeDom.Compiler;
    using System.Xml.Serialization;
    using System.Collections.Generic;
    using System.Xml;
    using System.IO;
    using System.Diagnostics;
    using System.ComponentModel;
    using System.Linq;
    using Privalix.TcDriveCommon;
    using UNIT = Privalix.TcDriveCommon.Unit;

    public static class DSTypeUtil
    {
        public static DSType Convert(System.Type t)
        {
            if (t == typeof(AccessoriesPool) || t == typeof(AccessoriesDataSheet))
            {
                return DSType.Accessories;
            }
            else if (t == typeof(BrakeResistancePool) || t == typeof(BrakeResistancesDataSheet))
            {
                return DSType.BrakeResistance;
            }
            else if (t == typeof(CablesPool) || t == typeof(CablesDataSheet))
            {
                return DSType.Cables;
            }
            else if (t == typeof(DrivePool) || t == typeof(DrivesDataSheet))
            {
                return DSType.Drive;
            }
            else if (t == typeof(FeedbacksPool) || t == typeof(FeedbacksDataSheet))
            {
                return DSType.Feedback;
            }
            else if (t == typeof(GearboxPool) || t == typeof(GearboxesDataSheet))
            {
                return DSType.Gearbox;
            }
            else if (t == typeof(MotorDataSheet) || t == typeof(MotorPool))
            {
                return DSType.Motor;
            }
            else if (t == typeof(MotorAddendaPool) || t == typeof(MotorAddendaDataSheet))
            {
                return DSType.MotorAddenda;
            }


            throw new NotImplementedException("Different Pool. Not working until now.");
        }

    }


    [Serializable]
    [GeneratedCode("xsd", "4.0.30319.1")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    public class NameType
    {
        private string lcIdField;

        private string valueField;

        public NameType()
        {
            this.lcIdField = "1033";
        }

        public NameType(string x)
        {
            this.lcIdField = "1033";
            this.valueField = x;
        }

        public NameType(NameType t)
        {
            lcIdField = t.lcIdField;
            valueField = t.valueField;
        }

        [XmlAttribute(DataType = "integer")]
        [DefaultValue("1033")]
        public string LcId
        {
            get
            {
                return this.lcIdField;
            }
            set
            {
                this.lcIdField = value;
            }
        }

        [XmlText]
        public string Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }


        public static bool HasName(NameType[] nametypes, string targetName)
        {
            if (nametypes == null)
            {
                return false;
            }

            foreach (NameType t in nametypes)
            {
                if (t.Value == targetName)
                {
                    return true;
                }
            }

            return false;
        }

        public NameType Clone()
        {
            NameType t = new NameType();
            t.LcId = lcIdField;
            t.Value = valueField;

            return t;
        }

        public override string ToString()
        {
            return this.Value + "(LcID " + this.LcId + ")";
        }
    }


    [Serializable]
    [GeneratedCode("xsd", "2.0.50727.3038")]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class OrderCodeSubstitutes
    {
        private OrderCodeSubstitutesSubstitute[] substituteField;

        private SignatureType signatureField;

        [XmlElement("Substitute")]
        public OrderCodeSubstitutesSubstitute[] Substitute
        {
            get
            {
                return this.substituteField;
            }
            set
            {
                this.substituteField = value;
            }
        }

        public SignatureType Signature
        {
            get
            {
                return this.signatureField;
            }
            set
            {
                this.signatureField = value;
            }
        }

        private static List<string> FilesWithParseErrors = new List<string>();

        public OrderCodeSubstitutes()
        {
            this.substituteField = new OrderCodeSubstitutesSubstitute[0];
        }

        public void mergeXml(string file)
        {
            OrderCodeSubstitutes retVal = null;

            retVal = loadXml(file);

            #region mergen
            if (retVal == null)
            {
                return;
            }

            int thisCount = this.substituteField.Length;
            int retValCount = retVal.substituteField != null ? retVal.substituteField.Length : 0;
            if (retValCount > 0)
            {
                OrderCodeSubstitutesSubstitute[] joinedList = new OrderCodeSubstitutesSubstitute[thisCount + retValCount];
                Array.Copy(this.substituteField, joinedList, thisCount);
                Array.Copy(retVal.substituteField, 0, joinedList, thisCount, retValCount);

                this.substituteField = joinedList;
            }
            #endregion
        }

        public static OrderCodeSubstitutes loadXml(string filename)
        {
            OrderCodeSubstitutes retVal = null;

            if (!RegKeys.UseTfs && !Pool<GearboxesDataSheet, GearboxPool>.CheckSignature(filename))
            {
                return retVal;
            }


            XmlReader reader = null;

            try
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.IgnoreComments = true;
                settings.IgnoreProcessingInstructions = true;
                settings.IgnoreWhitespace = true;

                reader = XmlReader.Create(filename, settings);

                XmlSerializer ser = new XmlSerializer(typeof(OrderCodeSubstitutes));
                retVal = (OrderCodeSubstitutes)ser.Deserialize(reader);
            }
            catch (Exception)
            {
                FilesWithParseErrors.Add(filename);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
            return retVal;
        }

        public string actualizeOrderCode(string orderCode)
        {
            string retVal = orderCode;

            var searchRes = this.Substitute.Where(c => c.Old == orderCode).FirstOrDefault();
            if (searchRes != null)
            {
                retVal = searchRes.New;
            }

            return retVal;
        }
    }


    [Serializable]
    [GeneratedCode("xsd", "2.0.50727.3038")]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true)]
    public class OrderCodeSubstitutesSubstitute
    {
        private string oldField;

        private string newField;

        public override string ToString()
        {
            return Old + " -> " + New;
        }

        public string Old
        {
            get
            {
                return this.oldField;
            }
            set
            {
                this.oldField = value;
            }
        }

        public string New
        {
            get
            {
                return this.newField;
            }
            set
            {
                this.newField = value;
            }
        }
    }

    public static class RegKeys
    {
        private static readonly string driveBaseKey = @"Software\Privalix\TwinCAT3\3.1\TcDriveBase";
        private static readonly string dataManPathKey = Path.Combine(driveBaseKey, @"Datamanager\Path");

        public static string PeripheralsRootPath
        {
            get { return getRegistryString(driveBaseKey, "PeripheralsTfsRoot");}
        }

        public static bool UseTfs
        {
            get { return getRegistryInt(driveBaseKey, "UseTfsPeripherals") == 1; }
        }

        public static string AddFilesCacheDataPath
        {
            get { return getRegistryString(dataManPathKey, "CacheDataPath"); }
        }

        public static string AddFilesFtpDataPath
        {
            get { return getRegistryString(dataManPathKey, "FtpDataPath"); }
        }

        public static string AddFilesLocalNetworkPath
        {
            get { return getRegistryString(dataManPathKey, "LocalNetworkDataPath"); }
        }

        private static string getRegistryString(string regkey, string value)
        {
            string retVal = null;
            using (var thisKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(regkey))
            {
                if (thisKey != null) 
                {
                    try
                    {
                        var searchRes = thisKey.GetValue(value);
                        if (searchRes != null)
                        {
                            retVal = (string)searchRes;
                        }
                    }
                    catch (Exception)
                    {
                        retVal = null;
                    }
                }
            }
            return retVal;
        }

        private static int getRegistryInt(string regkey, string value)
        {
            int retVal = 0;
            using (var thisKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(regkey))
            {
                if (thisKey != null)
                {
                    try
                    {
                        var searchRes = thisKey.GetValue(value);
                        if (searchRes != null)
                        {
                            retVal = (int)searchRes;
                        }
                    }
                    catch (Exception)
                    {
                        retVal = 0;
                    }
                }
            }
            return retVal;
        }
    }

    public class UnitFraction : Tuple<DataSheetDataUnitType, DataSheetDataUnitType>
    {
        public UnitFraction(DataSheetDataUnitType numerator, DataSheetDataUnitType denominator) : base(numerator, denominator)
        {
        }

        public DataSheetDataUnitType Numerator
        {
            get { return this.Item1; }
        }

        public DataSheetDataUnitType Denominator
        {
            get { return this.Item2; }
        }
    }

    public class UnitFractionPair : Tuple<UnitFraction, UnitFraction>
    {
        public UnitFractionPair(UnitFraction item1, UnitFraction item2) : base(item1, item2)
        {
        }

        public UnitFraction X_Unit
        {
            get { return this.Item1; }
        }

        public UnitFraction Y_Unit
        {
            get { return this.Item2; }
        }

    }

    public static class UnitUtil
    {
        public static UNIT.Unit GetUnitFromNumDenom(DataSheetDataUnitType numerator, DataSheetDataUnitType denominator)
        {
            #region list to Tcom unit system


            if (denominator == 0)
            {
                return GetUnitFromNum(numerator);
            }
            else if (numerator == 0)
            {
                return GetUnitFromDenom(denominator);
            }
            else if (numerator == DataSheetDataUnitType.metre && denominator == DataSheetDataUnitType.second)
            {
                return new UNIT.LinearSpeedUnit();
            }
            else if (numerator == DataSheetDataUnitType.degreeangle && denominator == DataSheetDataUnitType.second)
            {
                return new UNIT.AngularSpeedUnit(UNIT.AngularSpeedUnit.AngularSpeedUnitEnum.degPerSecond);
            }
            else if (numerator == DataSheetDataUnitType.revolution && denominator == DataSheetDataUnitType.second)
            {
                return new UNIT.AngularSpeedUnit(UNIT.AngularSpeedUnit.AngularSpeedUnitEnum.revolutionsPerSecond);
            }
            else if (numerator == DataSheetDataUnitType.revolution && denominator == DataSheetDataUnitType.minutetime)
            {
                return new UNIT.AngularSpeedUnit(UNIT.AngularSpeedUnit.AngularSpeedUnitEnum.revolutionsPerMinute);
            }
            else if (numerator == DataSheetDataUnitType.metre && denominator == DataSheetDataUnitType.squaresecond)
            {
                return new UNIT.LinearAccelUnit();
            }
            else if (numerator == DataSheetDataUnitType.degreeangle && denominator == DataSheetDataUnitType.squaresecond)
            {
                return new UNIT.AngularAccelUnit(UNIT.AngularAccelUnit.AngularAccelUnitEnum.degPerSquareSecond);
            }
            else if (numerator == DataSheetDataUnitType.metre && denominator == DataSheetDataUnitType.cubicsecond)
            {
                return new UNIT.LinearJerkUnit();
            }
            else if (numerator == DataSheetDataUnitType.degreeangle && denominator == DataSheetDataUnitType.cubicsecond)
            {
                return new UNIT.AngularJerkUnit(UNIT.AngularJerkUnit.AngularJerkUnitEnum.degPerCubedSecond);
            }
            else if (numerator == DataSheetDataUnitType.kilogram && denominator == DataSheetDataUnitType.cubicmetre)
            {
                return new UNIT.DensityUnit();
            }
            else if (numerator == DataSheetDataUnitType.kilogram && denominator == DataSheetDataUnitType.litre)
            {
                return new UNIT.DensityUnit(UNIT.DensityUnit.DensityUnitEnum.kilogramPerLitre);
            }
            else if (numerator == DataSheetDataUnitType.gram && denominator == DataSheetDataUnitType.cubicmetre)
            {
                return new UNIT.DensityUnit(UNIT.DensityUnit.DensityUnitEnum.gramPerCubicMeter);
            }
            else if (numerator == DataSheetDataUnitType.metre && denominator == DataSheetDataUnitType.revolution)
            {
                return new UNIT.LinearFeedConstantUnit(UNIT.LinearFeedConstantUnit.LinearFeedConstantUnitEnum.meterPerRev);
            }
            else if (numerator == DataSheetDataUnitType.newtonmetre && denominator == DataSheetDataUnitType.ampere)
            {
                return new UNIT.TorqueConstantUnit();
            }
            else if (numerator == DataSheetDataUnitType.newton && denominator == DataSheetDataUnitType.ampere)
            {
                return new UNIT.ForceConstantUnit();
            }
            else if (numerator == DataSheetDataUnitType.newton && denominator == DataSheetDataUnitType.metre)
            {
                return new UNIT.LinearStiffnessUnit();
            }
            else if (numerator == DataSheetDataUnitType.newtonmetre && denominator == DataSheetDataUnitType.radian)
            {
                return new UNIT.AngularStiffnessUnit();
            }
            else if (numerator == DataSheetDataUnitType.newtonmetre && denominator == DataSheetDataUnitType.degreeangle)
            {
                return new UNIT.AngularStiffnessUnit(UNIT.AngularStiffnessUnit.AngularStiffnessUnitEnum.newtonMeterPerDegree);
            }
            else if (numerator == DataSheetDataUnitType.newtonmetre && denominator == DataSheetDataUnitType.minuteangle)
            {
                return new UNIT.AngularStiffnessUnit(UNIT.AngularStiffnessUnit.AngularStiffnessUnitEnum.newtonMeterPerArcMin);
            }
            else if (numerator == DataSheetDataUnitType.newtonmetre && denominator == DataSheetDataUnitType.secondangle)
            {
                return new UNIT.AngularStiffnessUnit(UNIT.AngularStiffnessUnit.AngularStiffnessUnitEnum.newtonMeterPerArcSec);
            }
            else if (numerator == DataSheetDataUnitType.volt && denominator == DataSheetDataUnitType.revolutionsminuterpm)
            {
                return new UNIT.VoltageConstantUnit(UNIT.VoltageConstantUnit.VoltageConstantUnitEnum.voltPerRpm);
            }
            else if (numerator == DataSheetDataUnitType.volt && denominator == DataSheetDataUnitType.velocitymetresecond)
            {
                return new UNIT.VoltageConstantLinearUnit();
            }
            else if (numerator == DataSheetDataUnitType.squaremetre && denominator == DataSheetDataUnitType.second)
            {
                return new UNIT.KinematicViscosityUnit();
            }
            else if (numerator == DataSheetDataUnitType.newton && denominator == DataSheetDataUnitType.squaremetre)
            {
                return new UNIT.PressureUnit();
            }
            #endregion

            // else case
            return new UNIT.ScaleUnit();
        }

        private static UNIT.Unit GetUnitFromDenom(DataSheetDataUnitType denominator)
        {
            switch (denominator)
            {

                case (DataSheetDataUnitType.second):
                    return new UNIT.AngularSpeedUnit();

                case (DataSheetDataUnitType.squaresecond):
                    return new UNIT.AngularAccelUnit();

                case (DataSheetDataUnitType.cubicsecond):
                    return new UNIT.AngularJerkUnit();

                default:
                    return new UNIT.ScaleUnit();

            }
        }

        private static UNIT.Unit GetUnitFromNum(DataSheetDataUnitType numerator)
        {
            switch (numerator)
            {
                case DataSheetDataUnitType.none:
                    return new UNIT.ScalarUnit();

                case DataSheetDataUnitType.volt:
                    return new UNIT.VoltageUnit();

                case DataSheetDataUnitType.ampere:
                    return new UNIT.CurrentUnit();

                case DataSheetDataUnitType.second:
                    return new UNIT.TimeUnit();

                case DataSheetDataUnitType.minutetime:
                    return new UNIT.TimeUnit(UNIT.TimeUnit.TimeUnitEnum.min);

                case DataSheetDataUnitType.hour:
                    return new UNIT.TimeUnit(UNIT.TimeUnit.TimeUnitEnum.hour);

                case DataSheetDataUnitType.radian:
                    return new UNIT.AngleUnit();

                case DataSheetDataUnitType.degreeangle:
                    return new UNIT.AngleUnit(UNIT.AngleUnit.AngleUnitEnum.degree);

                case DataSheetDataUnitType.minuteangle:
                    return new UNIT.AngleUnit(UNIT.AngleUnit.AngleUnitEnum.arcmin);

                case DataSheetDataUnitType.secondangle:
                    return new UNIT.AngleUnit(UNIT.AngleUnit.AngleUnitEnum.arcsec);

                case DataSheetDataUnitType.revolution:
                    return new UNIT.AngleUnit(UNIT.AngleUnit.AngleUnitEnum.fullrotations);

                case DataSheetDataUnitType.velocitymetresecond:
                    return new UNIT.LinearSpeedUnit();

                case DataSheetDataUnitType.revolutionsminuterpm:
                    return new UNIT.AngularSpeedUnit(UNIT.AngularSpeedUnit.AngularSpeedUnitEnum.revolutionsPerMinute);

                case DataSheetDataUnitType.angularvelocity:
                    return new UNIT.AngularSpeedUnit();

                case DataSheetDataUnitType.metre:
                    return new UNIT.DistanceUnit();

                case DataSheetDataUnitType.meterpersquaresecond:
                    return new UNIT.LinearAccelUnit();

                case DataSheetDataUnitType.kilogram:
                    return new UNIT.MassUnit();

                case DataSheetDataUnitType.gram:
                    return new UNIT.MassUnit(UNIT.MassUnit.MassUnitEnum.gram);

                case DataSheetDataUnitType.tonne:
                    return new UNIT.MassUnit(UNIT.MassUnit.MassUnitEnum.tonne);

                case DataSheetDataUnitType.newton:
                    return new UNIT.ForceUnit();

                case DataSheetDataUnitType.newtonmetre:
                    return new UNIT.TorqueUnit();

                case DataSheetDataUnitType.momentofinertia:
                    return new UNIT.InertiaUnit();

                case DataSheetDataUnitType.ohm:
                    return new UNIT.ResistanceUnit();

                case DataSheetDataUnitType.henry:
                    return new UNIT.InductanceUnit();

                case DataSheetDataUnitType.farad:
                    return new UNIT.CapacitanceUnit();

                case DataSheetDataUnitType.hertz:
                    return new UNIT.FrequencyUnit();

                case DataSheetDataUnitType.watt:
                    return new UNIT.PowerUnit();

                case DataSheetDataUnitType.joule:
                    return new UNIT.EnergyUnit();

                case DataSheetDataUnitType.cubicmetre:
                    return new UNIT.VolumeUnit();

                case DataSheetDataUnitType.litre:
                    return new UNIT.VolumeUnit(UNIT.VolumeUnit.VolumeUnitEnum.liter);

                case DataSheetDataUnitType.degreeCelsius:
                    return new UNIT.TemperatureUnit();

                case DataSheetDataUnitType.pascal:
                    return new UNIT.PressureUnit();

                default:
                    break;
            }
            return new UNIT.ScalarUnit();
        }

        public static UNIT.MDDouble CreateMDDouble(DataType dt)
        {
            double scale = 0;
            if (double.TryParse(dt.Value,
                                System.Globalization.NumberStyles.Any,
                                System.Globalization.CultureInfo.InvariantCulture,
                                out scale) == false)
            {
                return null;
            }

            if (dt.unitPrefix != 0)
            {
                scale *= Math.Pow(10, dt.unitPrefix);// unitfactor
            }

            UNIT.Unit thisUnit = GetUnitFromNumDenom(dt.unitSiNumerator, dt.unitSiDenominator);

            return new UNIT.MDDouble(scale, thisUnit);
        }

        public static UNIT.MDDouble CreateMDDouble(ParameterTypeData dt)
        {
            double scale = 0;
            if (double.TryParse(dt.Value,
                                System.Globalization.NumberStyles.Any,
                                System.Globalization.CultureInfo.InvariantCulture,
                                out scale) == false)
            {
                return null;
            }

            if (dt.unitPrefix != 0)
            {
                scale *= Math.Pow(10, dt.unitPrefix);// unitfactor
            }

            UNIT.Unit thisUnit = GetUnitFromNumDenom(dt.unitSiNumerator, dt.unitSiDenominator);

            return new UNIT.MDDouble(scale, thisUnit);
        }
    }


    [Serializable]
    [GeneratedCode("xsd", "2.0.50727.3038")]
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public enum ASMConEnum
    {
        Star = 0,

        Delta = 1,
    }

    [Serializable]
    [GeneratedCode("xsd", "2.0.50727.3038")]
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public enum AbsolutePositionInterfaceType
    {

        [System.Xml.Serialization.XmlEnumAttribute("0:No interface")]
        Item0Nointerface = 0,

        [System.Xml.Serialization.XmlEnumAttribute("1:BiSS B")]
        Item1BiSSB = 1,

        [System.Xml.Serialization.XmlEnumAttribute("2:EnDat2.1")]
        Item2EnDat21 = 2,

        [System.Xml.Serialization.XmlEnumAttribute("3:EnDat2.2")]
        Item3EnDat22 = 3,

        [System.Xml.Serialization.XmlEnumAttribute("4:Hiperface")]
        Item4Hiperface = 4,

        [System.Xml.Serialization.XmlEnumAttribute("5:BiSS C")]
        Item5BiSSC = 5,

        [System.Xml.Serialization.XmlEnumAttribute("6:BiSS C unidirectional")]
        Item6BiSSCunidirectional = 6,

        [System.Xml.Serialization.XmlEnumAttribute("7:Hiperface DSL")]
        Item7HiperfaceDSL = 7,

        [System.Xml.Serialization.XmlEnumAttribute("8:Resolver")]
        Item8Resolver = 8,

        [System.Xml.Serialization.XmlEnumAttribute("9:MES")]
        Item9MES = 9,

        [System.Xml.Serialization.XmlEnumAttribute("10:SSI binary")]
        Item10SSIbinary = 10,

        [System.Xml.Serialization.XmlEnumAttribute("11:SSI gray")]
        Item11SSIgray = 11,

        [System.Xml.Serialization.XmlEnumAttribute("12:EnDat3.0 2-wire")]
        Item12EnDat302wire = 12,

        [System.Xml.Serialization.XmlEnumAttribute("30:Privalix internal")]
        Item30Privalixinternal = 30,

        [System.Xml.Serialization.XmlEnumAttribute("100:Electrical analog commutation channel: sin(x) and sin(x-120)")]
        Item100Electricalanalogcommutationchannelsinxandsinx120 = 100,

        [System.Xml.Serialization.XmlEnumAttribute("102:Mechanical analog commutation channel: cos and sin")]
        Item102Mechanicalanalogcommutationchannelcosandsin = 102,

        [System.Xml.Serialization.XmlEnumAttribute("103:Electrical analog commutation channel: cos and sin")]
        Item103Electricalanalogcommutationchannelcosandsin = 103,
        // Names of the drive manager's pages that no member above stands for.
        BiSSandSerChannel2 = 1103,
        SinCosOct = 1104,
        ZNF = 1105,
        enc_interface_extern_nameplate = 1106,
        SinCos = 1107,
        EnDatSerial2_Channel = 1108,
    }


    [Serializable]
    [GeneratedCode("xsd", "2.0.50727.3038")]
    public enum AccessoryDataNameType
    {

        AdditonalDescriptionNote,

        Documentation,

        ImageID,

        StepFile,

        StepFileId,

        MeasurementSheet,

        CompatibleDrive,

        CompatibleProductGroup,

        CompatibleCable,

        CompatibleMotor,

        CompatibleBrakeResistance,

        Length,

        Mass,

        SupplyType,
    }


    [Serializable]
    [GeneratedCode("xsd", "2.0.50727.3038")]
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public enum ArticleUsageEnumType
    {

        [System.Xml.Serialization.XmlEnumAttribute("0: External")]
        Item0External = 0,

        [System.Xml.Serialization.XmlEnumAttribute("1: Internal")]
        Item1Internal = 1,
    }


    [Serializable]
    [GeneratedCode("xsd", "2.0.50727.3038")]
    public enum BrakeResistanceDataNameType
    {

        Documentation,

        ImageID,

        DrawingID,

        StepFile,

        StepFileId,

        IPclass,

        Usage,

        Weight,

        CompatibleDrive,

        Resistance,

        MaxDCLinkVoltage,

        NominalPower,

        OverloadFactor,

        OverloadBaseTime,

        CableLength,
        // Names of the drive manager's pages that no member above stands for.
        OverloadFactor_DutyCycle,
        AhrerenceTyoe,
        OrderCode,
        ProductionDate,
        CheckedByBK,
        SerialNumber,
        PartNumber,
        ProductGroup,
        VendorName,
        ProductName,
    }

    [Serializable]
    [GeneratedCode("xsd", "2.0.50727.3038")]
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public enum BrakeTypeType
    {

        NoBrake = 0,

        HoldingBrake = 1,

        OperatingBrake = 2,

        SafetyBrake = 3,

        InvertedHoldingBrake = 255,
    }

    [Serializable]
    [GeneratedCode("xsd", "2.0.50727.3038")]
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public enum CableDSTypeEnum
    {

        MotorCable = 1,

        FeedbackCable = 2,

        BrakingResistanceCable = 3,

        ForcedCoolingPowerCable = 4,

        EtherCATcable = 5,

        PowerCable = 6,

        SensorCable = 7,
        HybridCable = 8
    }

    [Serializable]
    [GeneratedCode("xsd", "2.0.50727.3038")]
    public enum CableDataNameType
    {

        AdditonalDescriptionNote,

        Documentation,

        ImageID,

        CableType,

        CompatibleEndA,

        CompatibleEndB,

        CableLength,

        PossibleCableLengths,

        MaxCableLength,
    }


    [Serializable]
    [GeneratedCode("xsd", "2.0.50727.3038")]
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public enum ConstrTypeType
    {

        SyncRot = 0,

        AsyncRot = 1,

        SyncLin = 2,

        AsyncLin = 3,

        StepperRot = 4,

        StepperLin = 5,

        BLDCRot = 6,

        BLDCLin = 7,

        SyncLinActuator = 8,
        // A refurbished motor of the drive manager, configured like a manual input.
        Refurbished = 9,
        // Names of the drive manager's pages that no member above stands for.
        UltraNC = 1009,
        three = 1010,
    }

    [Flags]
    public enum DSType
    {
        None = 0b_0000_0000,
        Accessories = 0b_0000_0001,
        BrakeResistance = 0b_0000_0010,
        Cables = 0b_0000_0100,
        Drive = 0b_0000_1000,
        Feedback = 0b_0001_0000,
        Gearbox = 0b_0010_0000,
        Motor = 0b_0100_0000,
        MotorAddenda = 0b_1000_0000,

        All = Accessories | BrakeResistance | Cables | Drive | Feedback | Gearbox | Motor | MotorAddenda
    }
}
