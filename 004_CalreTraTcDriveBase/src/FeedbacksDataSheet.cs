#pragma warning disable 1591

namespace CalreTra.TcDriveBase
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class FeedbacksDataSheet {

        private string dataVersionField;
        
        private VendorType[] vendorField;
        
        private AddFileType additionalFilesField;
        
        private FeedbackGroupType[] feedbackGroupsField;
        
        private FeedbackType[] feedbacksField;
        
        private FeedbackParametersetType[] parametersetsField;
        
        private SignatureType signatureField;

        private string schemaVersionField;

        public string DataVersion {
            get {
                return this.dataVersionField;
            }
            set {
                this.dataVersionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Vendor")]
        public VendorType[] Vendor {
            get {
                return this.vendorField;
            }
            set {
                this.vendorField = value;
            }
        }
        
        public AddFileType AdditionalFiles {
            get {
                return this.additionalFilesField;
            }
            set {
                this.additionalFilesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("FeedbackGroup", IsNullable=false)]
        public FeedbackGroupType[] FeedbackGroups {
            get {
                return this.feedbackGroupsField;
            }
            set {
                this.feedbackGroupsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Feedback", IsNullable=false)]
        public FeedbackType[] Feedbacks {
            get {
                return this.feedbacksField;
            }
            set {
                this.feedbacksField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("ElectricFeedbackParameterset", IsNullable=false)]
        public FeedbackParametersetType[] Parametersets {
            get {
                return this.parametersetsField;
            }
            set {
                this.parametersetsField = value;
            }
        }
        
        public SignatureType Signature {
            get {
                return this.signatureField;
            }
            set {
                this.signatureField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string SchemaVersion {
            get {
                return this.schemaVersionField;
            }
            set {
                this.schemaVersionField = value;
            }
        }

        /// <summary>
        /// creates an object of type System.Version with the "internal" t_Version format.
        /// </summary>
        [XmlIgnore()]
        public System.Version ActualSchemaVersion {
            get {
                return new System.Version("1.2.0");
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class FeedbackGroupType : GroupType {
        
        private string vendorField;
        
        public string Vendor {
            get {
                return this.vendorField;
            }
            set {
                this.vendorField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class FeedbackType : ElementBaseType {
        
        private string groupTypeField;
        
        private NameType[] nameField;
        
        private string electricFeedbackTypeField;
        
        private FeedbackParameterType[] parameterField;
        
        public string GroupType {
            get {
                return this.groupTypeField;
            }
            set {
                this.groupTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Name")]
        public NameType[] Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        public string ElectricFeedbackType {
            get {
                return this.electricFeedbackTypeField;
            }
            set {
                this.electricFeedbackTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Parameter")]
        public FeedbackParameterType[] Parameter {
            get {
                return this.parameterField;
            }
            set {
                this.parameterField = value;
            }
        }

        /// <summary>
        /// The vendor name
        /// </summary>
        public string VendorName { get; set; }

        public bool IsRotary { get; set; }
        public AbsolutePositionInterfaceType AbsolutePosInterface { get; set; }
        public RelativePositionInterfaceType RelativePosInterface { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class FeedbackParameterType:ParameterBaseType {
        
        private FeedbackDataNameType nameField;
        
        private DataType dataField;
        
        private DataTableType[] dataTableField;
        
        public FeedbackDataNameType Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        public DataType Data {
            get {
                return this.dataField;
            }
            set {
                this.dataField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("DataTable")]
        public DataTableType[] DataTable {
            get {
                return this.dataTableField;
            }
            set {
                this.dataTableField = value;
            }
        }

        public static Dictionary<FeedbackDataNameType, DatasheetParameterDefinition> ParameterDefinition {
            get {
                return new Dictionary<FeedbackDataNameType, DatasheetParameterDefinition>() {
                    { FeedbackDataNameType.AbsolutePositionData_FeedbackId, 
                        new DatasheetParameterDefinition(
                             "AbsolutePositionData_FeedbackId", "FILL ME FEEDBACK ID", "", new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)) },
                    { FeedbackDataNameType.AbsolutePositionData_LinearResolution_Numerator, 
                        new DatasheetParameterDefinition(
                            "AbsolutePositionData_LinearResolution_Numerator", "Numerator of the linear resolution", "", new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.metre))},
                    { FeedbackDataNameType.AbsolutePositionData_LinearResolution_Denominator, 
                        new DatasheetParameterDefinition(
                            "AbsolutePositionData_LinearResolution_Denominator", "Denominator of the linear resolution", "", new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)) },
                    { FeedbackDataNameType.AbsolutePositionData_MaxPositionCalculationTime, 
                        new DatasheetParameterDefinition(
                         "AbsolutePositionData_MaxPositionCalculationTime", "FILL ME Max Pos Calc Time", "", new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.second)) },
                    { FeedbackDataNameType.AbsolutePositionData_NumberOfClockCyclesForMultiPos, 
                        new DatasheetParameterDefinition(
                             "AbsolutePositionData_NumberOfClockCyclesForMultiPos", "Nr of clock cycles multiturn", "", new DataType(DataTypeType.int16, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)) },
                    { FeedbackDataNameType.AbsolutePositionData_NumberOfClockCyclesForSinglePos, 
                        new DatasheetParameterDefinition(
                             "AbsolutePositionData_NumberOfClockCyclesForSinglePos", "Nr of clock cycles singleturn", "", new DataType(DataTypeType.int16, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)) },
                    { FeedbackDataNameType.AbsolutePositionData_OEM_BankNumber, 
                        new DatasheetParameterDefinition(
                             "AbsolutePositionData_OEM_BankNumber", "FILL ME OEM BankNr", "", new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)) },
                    { FeedbackDataNameType.AbsolutePositionData_OEM_ByteLength, 
                        new DatasheetParameterDefinition(
                             "AbsolutePositionData_OEM_ByteLength", "FILL ME OEM ByteLength", "", new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)) },
                    { FeedbackDataNameType.AbsolutePositionData_OEM_StartAddress, 
                        new DatasheetParameterDefinition(
                             "AbsolutePositionData_OEM_StartAddress", "FILL ME OEM StartAdress", "", new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)) },
                    { FeedbackDataNameType.AbsolutePositionData_RegisterMode_MaxClockSpeed, 
                        new DatasheetParameterDefinition(
                             "AbsolutePositionData_RegisterMode_MaxClockSpeed", "FILL ME RegMode MaxClockSpeed", "", new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)) },
                    { FeedbackDataNameType.AbsolutePositionData_RegisterMode_MaxWriteTime, 
                        new DatasheetParameterDefinition(
                             "AbsolutePositionData_RegisterMode_MaxWriteTime", "FILL ME RegMode MaxWriteTime", "", new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)) },
                    { FeedbackDataNameType.AbsolutePositionData_RegisterMode_TimeOut, 
                        new DatasheetParameterDefinition(
                             "AbsolutePositionData_RegisterMode_TimeOut", "FILL ME RegMode TimeOut", "", new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)) },
                    { FeedbackDataNameType.AbsolutePositionData_ResolutionMultiPos,
                        new DatasheetParameterDefinition(
                             "AbsolutePositionData_ResolutionMultiPos", "Multiturn resolution", "", new DataType(DataTypeType.int16, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)) },
                    { FeedbackDataNameType.AbsolutePositionData_ResolutionSinglePos,
                        new DatasheetParameterDefinition(
                             "AbsolutePositionData_ResolutionSinglePos", "Singleturn resolution", "", new DataType(DataTypeType.int16, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)) },
                    { FeedbackDataNameType.AbsolutePositionData_Resolver_ExcitationFrequency,
                        new DatasheetParameterDefinition(
                             "AbsolutePositionData_Resolver_ExcitationFrequency", "Resolver excitation frequency", "", new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.hertz)) },
                    { FeedbackDataNameType.AbsolutePositionData_Resolver_NumberOfPoles,
                        new DatasheetParameterDefinition(
                             "AbsolutePositionData_Resolver_NumberOfPoles", "Resolver nr of poles", "", new DataType(DataTypeType.int32, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)) },
                    { FeedbackDataNameType.AbsolutePositionData_Resolver_PhaseShift,
                        new DatasheetParameterDefinition(
                             "AbsolutePositionData_Resolver_PhaseShift", "Resolver phase shift", "", new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.degreeangle)) },
                    { FeedbackDataNameType.AbsolutePositionData_Resolver_TransformationRatio,
                        new DatasheetParameterDefinition(
                             "AbsolutePositionData_Resolver_TransformationRatio", "Resolver transformation ratio", "", new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)) },
                    { FeedbackDataNameType.AbsolutePositionData_SensorMode_DataLayout,
                        new DatasheetParameterDefinition(
                             "AbsolutePositionData_SensorMode_DataLayout", "Datalayout", "cf: AbsolutePositionData_SensorMode_DataLayout 0: Msb first, left aligned, multiposition-singleposition-status-crc-mcd; 1: Msb first, right aligned, multiposition-singleposition-status-crc", new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)) },
                    { FeedbackDataNameType.AbsolutePositionData_SensorMode_CrcPolynomial,
                        new DatasheetParameterDefinition(
                             "AbsolutePositionData_SensorMode_CrcPolynomial", "FILL ME SensMode Crc Polynominal", "", new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)) },
                    { FeedbackDataNameType.AbsolutePositionData_SensorMode_InvertedCrc,
                        new DatasheetParameterDefinition(
                             "AbsolutePositionData_SensorMode_InvertedCrc", "FILL ME Sens Mode Inv Crc", "", new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)) },
                    { FeedbackDataNameType.AbsolutePositionData_SensorMode_MaxClockSpeed,
                        new DatasheetParameterDefinition(
                             "AbsolutePositionData_SensorMode_MaxClockSpeed", "FILL ME Sens Mode MaxClockSpeed", "", new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.hertz)) },
                    { FeedbackDataNameType.AbsolutePositionData_SensorMode_NumberOfCrcBits,
                        new DatasheetParameterDefinition(
                             "AbsolutePositionData_SensorMode_NumberOfCrcBits", "FILL ME Sens Mode NrOfCrcBits", "", new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)) },
                    { FeedbackDataNameType.AbsolutePositionData_SensorMode_NumberOfStatusBits,
                        new DatasheetParameterDefinition(
                             "AbsolutePositionData_SensorMode_NumberOfStatusBits", "FILL ME Sens Mode NrOfStatusBits", "", new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)) },
                    { FeedbackDataNameType.AbsolutePositionData_SensorMode_TimeOutTime,
                        new DatasheetParameterDefinition(
                             "AbsolutePositionData_SensorMode_TimeOutTime", "FILL ME Sens Mode TimeOut", "", new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)) },
                    { FeedbackDataNameType.AbsolutePositionData_SensorMode_MaxCalculationTime,
                        new DatasheetParameterDefinition(
                             "AbsolutePositionData_SensorMode_MaxCalculationTime", "Sens Model Max Calculation Time", "", new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.second)) },
                    { FeedbackDataNameType.AbsolutePositionInterface,
                        new DatasheetParameterDefinition(
                             "AbsolutePositionInterface", "Absolute Position Interface", "cf: AbsolutePositionInterfaceType 0: No interface 1: BiSS B 2: EnDat2.1 3: EnDat2.2 4: Hiperface 5: BiSS C 6: BiSS C 7: Hiperface DSL 8: Resolver 9: MES 10: SSI binary 11: SSI gray 12: EnDat3.0 2-wire 100: Electrical analog commutation channel: sin(x) and sin(x-120) 102: Mechanical analog commutation channel: cos and sin 103: Electrical analog commutation channel: cos and sin", new DataType(DataTypeType.int8, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)) },
                    { FeedbackDataNameType.Kind,
                        new DatasheetParameterDefinition(
                             "Kind", "Movement kind", "cf: KindType 0: rotary 1: linear", new DataType(DataTypeType.int8, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)) },
                    { FeedbackDataNameType.MaxContinousOperationSpeed,
                        new DatasheetParameterDefinition(
                             "MaxContinousOperationSpeed", "Maximal operation speed", "maximal allowed continuous speed", new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.revolutionsminuterpm)) },
                    { FeedbackDataNameType.MaxTemperature,
                        new DatasheetParameterDefinition(
                             "MaxTemperature", "Maximal Temeprature", "maximal  allowed temperature", new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.degreeCelsius)) },
                    { FeedbackDataNameType.PowerManagement_DelayTimeAfterPowerUp,
                        new DatasheetParameterDefinition(
                             "PowerManagement_DelayTimeAfterPowerUp", "Delay Time after power up", "", new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.second)) },
                    { FeedbackDataNameType.PowerManagement_PowerSupply,
                        new DatasheetParameterDefinition(
                             "PowerManagement_PowerSupply", "Power Supply", "cf. PowerSupplyType 0: No voltage 1: 11 V without sense 2: 5 V with sense 3: 5 V without sense 4: 3.5 V ~ 14 V", new DataType(DataTypeType.int8, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)) },
                    { FeedbackDataNameType.ReferenceIndex,
                        new DatasheetParameterDefinition(
                             "ReferenceIndex", "Reference Index", "FILL ME", new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)) },
                    { FeedbackDataNameType.RelativePositionInterface,
                        new DatasheetParameterDefinition(
                             "RelativePositionInterface", "Relative position interface", "cf. RelativePositionInterfaceType 0: No interface 1: Sinus cosinus 1Vpp 2: Incremental TTL 5V 6: Incremental HTL", new DataType(DataTypeType.int8, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)) },
                    { FeedbackDataNameType.RelativePositonData_LengthPerSignalPeriod,
                        new DatasheetParameterDefinition(
                             "RelativePositonData_LengthPerSignalPeriod", "Relative Interface length per signal period", "", new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.metre)) },
                    { FeedbackDataNameType.RelativePositonData_ResolutionPerRotation,
                        new DatasheetParameterDefinition(
                             "RelativePositonData_ResolutionPerRotation", "Relative Interface resolution per rotation", "", new DataType(DataTypeType.int32, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)) },
                    { FeedbackDataNameType.Vendor,
                        new DatasheetParameterDefinition(
                             "Vendor", "Vendor", "", new DataType(DataTypeType.visibleString, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)) },
                    { FeedbackDataNameType.OrderCode,
                        new DatasheetParameterDefinition(
                             "OrderCode", "OrderCode", "", new DataType(DataTypeType.visibleString, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)) },
                    { FeedbackDataNameType.TypeOfConstruction,
                        new DatasheetParameterDefinition(
                             "TypeOfConstruction", "TypeofConstruction", "", new DataType(DataTypeType.visibleString, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)) },
                };

            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class FeedbackParametersetType : ParametersetBaseType {
        
        private string electricFeedbackTypeField;
        
        private FeedbackParameterType[] parameterField;
        
        public string ElectricFeedbackType {
            get {
                return this.electricFeedbackTypeField;
            }
            set {
                this.electricFeedbackTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Parameter")]
        public FeedbackParameterType[] Parameter {
            get {
                return this.parameterField;
            }
            set {
                this.parameterField = value;
            }
        }
    }
}

#pragma warning restore 1591
