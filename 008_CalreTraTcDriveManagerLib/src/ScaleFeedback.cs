using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Diagnostics;
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcDriveBase;

namespace CalreTra.TcDriveManagerLib
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class FeedbackTypeData
    {
        private object itemField;

        private ItemChoiceType itemElementNameField;

        [System.Xml.Serialization.XmlElementAttribute("AnalogCommutation", typeof(object))]
        [System.Xml.Serialization.XmlElementAttribute("BissBMode", typeof(BissBModeFbDataType))]
        [System.Xml.Serialization.XmlElementAttribute("BissCMode", typeof(BissCModeFbDataType))]
        [System.Xml.Serialization.XmlElementAttribute("EnDat2.1", typeof(EnData21FbDataType))]
        [System.Xml.Serialization.XmlElementAttribute("EnDat2.2", typeof(object))]
        [System.Xml.Serialization.XmlElementAttribute("HTL", typeof(object))]
        [System.Xml.Serialization.XmlElementAttribute("Hiperface", typeof(HiperfaceFbDataType))]
        [System.Xml.Serialization.XmlElementAttribute("HiperfaceDSL", typeof(OCTFbDataType))]
        [System.Xml.Serialization.XmlElementAttribute("MES", typeof(object))]
        [System.Xml.Serialization.XmlElementAttribute("Resolver", typeof(ResolverFbDataType))]
        [System.Xml.Serialization.XmlElementAttribute("SinCos", typeof(SinCosFbDataType))]
        [System.Xml.Serialization.XmlElementAttribute("TTL", typeof(object))]
        [System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemElementName")]
        public object Item
        {
            get
            {
                return this.itemField;
            }
            set
            {
                this.itemField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ItemChoiceType ItemElementName
        {
            get
            {
                return this.itemElementNameField;
            }
            set
            {
                this.itemElementNameField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName = "EnData2.1FbDataType")]
    public class EnData21FbDataType
    {
        private MDDouble resolutionPerRotationField;

        private MDDouble lengthPerSignalPeriodField;

        private MDDouble bitResolutionSinglePosField;

        private MDDouble bitResolutionMultiPosField;

        private MDDouble numberOfClockCyclesForSinglePosField;

        private MDDouble numberOfClockCyclesForMultiPosField;
        private MDDouble[] addInternalIdField;




        public MDDouble ResolutionPerRotation
        {
            get
            {
                return this.resolutionPerRotationField;
            }
            set
            {
                this.resolutionPerRotationField = value;
            }
        }

        public MDDouble LengthPerSignalPeriod
        {
            get
            {
                return this.lengthPerSignalPeriodField;
            }
            set
            {
                this.lengthPerSignalPeriodField = value;
            }
        }

        public MDDouble BitResolutionSinglePos
        {
            get
            {
                return this.bitResolutionSinglePosField;
            }
            set
            {
                this.bitResolutionSinglePosField = value;
            }
        }

        public MDDouble BitResolutionMultiPos
        {
            get
            {
                return this.bitResolutionMultiPosField;
            }
            set
            {
                this.bitResolutionMultiPosField = value;
            }
        }

        public MDDouble NumberOfClockCyclesForSinglePos
        {
            get
            {
                return this.numberOfClockCyclesForSinglePosField;
            }
            set
            {
                this.numberOfClockCyclesForSinglePosField = value;
            }
        }

        public MDDouble NumberOfClockCyclesForMultiPos
        {
            get
            {
                return this.numberOfClockCyclesForMultiPosField;
            }
            set
            {
                this.numberOfClockCyclesForMultiPosField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("AddInternalId")]
        public MDDouble[] AddInternalId
        {
            get
            {
                return this.addInternalIdField;
            }
            set
            {
                this.addInternalIdField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class BissBModeFbDataTypeRegisterMode
    {
        private MDDouble timeOutTimeField;

        private MDDouble minClockSpeedField;

        private MDDouble maxClockSpeedField;

        private MDDouble maxWriteTimeField;

        public MDDouble TimeOutTime
        {
            get
            {
                return this.timeOutTimeField;
            }
            set
            {
                this.timeOutTimeField = value;
            }
        }

        public MDDouble MinClockSpeed
        {
            get
            {
                return this.minClockSpeedField;
            }
            set
            {
                this.minClockSpeedField = value;
            }
        }

        public MDDouble MaxClockSpeed
        {
            get
            {
                return this.maxClockSpeedField;
            }
            set
            {
                this.maxClockSpeedField = value;
            }
        }

        public MDDouble MaxWriteTime
        {
            get
            {
                return this.maxWriteTimeField;
            }
            set
            {
                this.maxWriteTimeField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class HiperfaceFbDataType
    {
        private MDDouble resolutionPerRotationField;

        private MDDouble lengthPerSignalPeriodField;

        private MDDouble bitResolutionSinglePosField;

        private MDDouble bitResolutionMultiPosField;

        private MDDouble numberOfClockCyclesForSinglePosField;

        private MDDouble numberOfClockCyclesForMultiPosField;




        public MDDouble ResolutionPerRotation
        {
            get
            {
                return this.resolutionPerRotationField;
            }
            set
            {
                this.resolutionPerRotationField = value;
            }
        }

        public MDDouble LengthPerSignalPeriod
        {
            get
            {
                return this.lengthPerSignalPeriodField;
            }
            set
            {
                this.lengthPerSignalPeriodField = value;
            }
        }

        public MDDouble BitResolutionSinglePos
        {
            get
            {
                return this.bitResolutionSinglePosField;
            }
            set
            {
                this.bitResolutionSinglePosField = value;
            }
        }

        public MDDouble BitResolutionMultiPos
        {
            get
            {
                return this.bitResolutionMultiPosField;
            }
            set
            {
                this.bitResolutionMultiPosField = value;
            }
        }

        public MDDouble NumberOfClockCyclesForSinglePos
        {
            get
            {
                return this.numberOfClockCyclesForSinglePosField;
            }
            set
            {
                this.numberOfClockCyclesForSinglePosField = value;
            }
        }

        public MDDouble NumberOfClockCyclesForMultiPos
        {
            get
            {
                return this.numberOfClockCyclesForMultiPosField;
            }
            set
            {
                this.numberOfClockCyclesForMultiPosField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class OCTFbDataType
    {
        private int bitResolutionSinglePosField;
        private int bitResolutionMultiPosField;
        public int BitResolutionSinglePos
        {
            get
            {
                return this.bitResolutionSinglePosField;
            }
            set
            {
                this.bitResolutionSinglePosField = value;
            }
        }

        public int BitResolutionMultiPos
        {
            get
            {
                return this.bitResolutionMultiPosField;
            }
            set
            {
                this.bitResolutionMultiPosField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SinCosFbDataType
    {

        private MDDouble resolutionPerRotationField;

        private MDDouble lengthPerSignalPeriodField;

        public MDDouble ResolutionPerRotation
        {
            get
            {
                return this.resolutionPerRotationField;
            }
            set
            {
                this.resolutionPerRotationField = value;
            }
        }

        public MDDouble LengthPerSignalPeriod
        {
            get
            {
                return this.lengthPerSignalPeriodField;
            }
            set
            {
                this.lengthPerSignalPeriodField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ResolverFbDataType
    {

        private int numberOfPolesField;

        private bool enablePhaseAdjustmentField;

        private bool enableOffsetAdjustmentField;

        private MDDouble excitationFrequencyField;

        private MDDouble transformationRatioField;

        private MDDouble phaseShiftField;

        private ResolverFbDataTypeSinCosAmplitudeCorrection sinCosAmplitudeCorrectionField;

        private ResolverFbDataTypeOberserver oberserverField;

        private ResolverFbDataTypeAmplitudeMonitoring amplitudeMonitoringField;

        public int NumberOfPoles
        {
            get
            {
                return this.numberOfPolesField;
            }
            set
            {
                this.numberOfPolesField = value;
            }
        }

        public bool EnablePhaseAdjustment
        {
            get
            {
                return this.enablePhaseAdjustmentField;
            }
            set
            {
                this.enablePhaseAdjustmentField = value;
            }
        }

        public bool EnableOffsetAdjustment
        {
            get
            {
                return this.enableOffsetAdjustmentField;
            }
            set
            {
                this.enableOffsetAdjustmentField = value;
            }
        }

        public MDDouble ExcitationFrequency
        {
            get
            {
                return this.excitationFrequencyField;
            }
            set
            {
                this.excitationFrequencyField = value;
            }
        }

        public MDDouble TransformationRatio
        {
            get
            {
                return this.transformationRatioField;
            }
            set
            {
                this.transformationRatioField = value;
            }
        }

        public MDDouble PhaseShift
        {
            get
            {
                return this.phaseShiftField;
            }
            set
            {
                this.phaseShiftField = value;
            }
        }

        public ResolverFbDataTypeSinCosAmplitudeCorrection SinCosAmplitudeCorrection
        {
            get
            {
                return this.sinCosAmplitudeCorrectionField;
            }
            set
            {
                this.sinCosAmplitudeCorrectionField = value;
            }
        }

        public ResolverFbDataTypeOberserver Oberserver
        {
            get
            {
                return this.oberserverField;
            }
            set
            {
                this.oberserverField = value;
            }
        }

        public ResolverFbDataTypeAmplitudeMonitoring AmplitudeMonitoring
        {
            get
            {
                return this.amplitudeMonitoringField;
            }
            set
            {
                this.amplitudeMonitoringField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class ResolverFbDataTypeOberserver
    {

        private MDDouble bandWidthField;

        private MDDouble correctionFactorIqToAccField;

        private MDDouble dampingField;

        public MDDouble BandWidth
        {
            get
            {
                return this.bandWidthField;
            }
            set
            {
                this.bandWidthField = value;
            }
        }

        public MDDouble CorrectionFactorIqToAcc
        {
            get
            {
                return this.correctionFactorIqToAccField;
            }
            set
            {
                this.correctionFactorIqToAccField = value;
            }
        }

        public MDDouble Damping
        {
            get
            {
                return this.dampingField;
            }
            set
            {
                this.dampingField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class ResolverFbDataTypeSinCosAmplitudeCorrection
    {

        private MDDouble vAmplitudeColF1Field;

        private MDDouble vAmplitudeColF2Field;

        private MDDouble vAmplitudeOffsetField;

        private MDDouble vAmplitudeScaleField;

        private MDDouble uAmplitudeColF1Field;

        private MDDouble uAmplitudeColF2Field;

        private MDDouble uAmplitudeOffsetField;

        private MDDouble uAmplitudeScaleField;

        public MDDouble VAmplitudeColF1
        {
            get
            {
                return this.vAmplitudeColF1Field;
            }
            set
            {
                this.vAmplitudeColF1Field = value;
            }
        }

        public MDDouble VAmplitudeColF2
        {
            get
            {
                return this.vAmplitudeColF2Field;
            }
            set
            {
                this.vAmplitudeColF2Field = value;
            }
        }

        public MDDouble VAmplitudeOffset
        {
            get
            {
                return this.vAmplitudeOffsetField;
            }
            set
            {
                this.vAmplitudeOffsetField = value;
            }
        }

        public MDDouble VAmplitudeScale
        {
            get
            {
                return this.vAmplitudeScaleField;
            }
            set
            {
                this.vAmplitudeScaleField = value;
            }
        }

        public MDDouble UAmplitudeColF1
        {
            get
            {
                return this.uAmplitudeColF1Field;
            }
            set
            {
                this.uAmplitudeColF1Field = value;
            }
        }

        public MDDouble UAmplitudeColF2
        {
            get
            {
                return this.uAmplitudeColF2Field;
            }
            set
            {
                this.uAmplitudeColF2Field = value;
            }
        }

        public MDDouble UAmplitudeOffset
        {
            get
            {
                return this.uAmplitudeOffsetField;
            }
            set
            {
                this.uAmplitudeOffsetField = value;
            }
        }

        public MDDouble UAmplitudeScale
        {
            get
            {
                return this.uAmplitudeScaleField;
            }
            set
            {
                this.uAmplitudeScaleField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class ResolverFbDataTypeAmplitudeMonitoring
    {

        private MDDouble upperAmplitudeLimitField;

        private MDDouble lowerAmplitudeLimitField;

        private MDDouble upperAmplitudeLimitLongTimeField;

        private MDDouble lowerAmplitudeLimitLongTimeField;

        private MDDouble timeWindowField;

        public MDDouble UpperAmplitudeLimit
        {
            get
            {
                return this.upperAmplitudeLimitField;
            }
            set
            {
                this.upperAmplitudeLimitField = value;
            }
        }

        public MDDouble LowerAmplitudeLimit
        {
            get
            {
                return this.lowerAmplitudeLimitField;
            }
            set
            {
                this.lowerAmplitudeLimitField = value;
            }
        }

        public MDDouble UpperAmplitudeLimitLongTime
        {
            get
            {
                return this.upperAmplitudeLimitLongTimeField;
            }
            set
            {
                this.upperAmplitudeLimitLongTimeField = value;
            }
        }

        public MDDouble LowerAmplitudeLimitLongTime
        {
            get
            {
                return this.lowerAmplitudeLimitLongTimeField;
            }
            set
            {
                this.lowerAmplitudeLimitLongTimeField = value;
            }
        }

        public MDDouble TimeWindow
        {
            get
            {
                return this.timeWindowField;
            }
            set
            {
                this.timeWindowField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DMFeedbackType : DMCalContainer
    {
        public DMFeedbackType():base() { }  

        private DMDataSource dataSource = DMDataSource.Database;

        private bool isSafety;

        private bool isSimulation;

        private CalreTra.TcDriveBase.Models.FeedbackModel fbModel;

        private string serialNoField;

        private FeedbackTypeFeedbackUse feedbackUseField;
        public DMDataSource DataSource
        {
            get
            {
                return this.dataSource;
            }
            set
            {
                this.dataSource = value;
            }
        }
        public bool IsSafety 
        {
            get { return isSafety; }
            set { isSafety = value; }
        }
        public bool IsSimulation
        {
            get { return isSimulation; }
            set { isSimulation = value; }
        }
        public FeedbackType DatabaseType { get; set; }

        [XmlElement("Parameter")]
        public List<FeedbackParameterType> DatabaseParameters
        {
            get { return databaseParameters; }
            set { if (databaseParameters != value) { databaseParameters = value; fbModel = null; } }
        }

        private List<FeedbackParameterType> databaseParameters = new List<FeedbackParameterType>();

        [XmlIgnoreAttribute()]
        public CalreTra.TcDriveBase.Models.FeedbackModel FeedbackDatabaseModel
        {
            get
            {
                if (fbModel == null && DatabaseParameters != null && DatabaseParameters.Count > 0)
                {
                    fbModel = CalreTra.TcDriveBase.Models.FeedbackModel.CreateFeedback(DatabaseType, DatabaseParameters.ToArray(), false);
                }
                return fbModel;
               
            }
        }

        public string SerialNo
        {
            get
            {
                return serialNoField;
            }
            set
            {
                serialNoField = value;
            }
        }

        public FeedbackTypeFeedbackUse FeedbackUse
        {
            get
            {
                return this.feedbackUseField;
            }
            set
            {
                this.feedbackUseField = value;
            }
        }

        private bool usedInController = true;

        public bool UsedInController
        {
            get
            {
                return usedInController;
            }
            set
            {
                usedInController = value;
            }
        }
        public bool HasWeight
        {
            get;
            set;
        }

        [XmlIgnoreAttribute()]
        public bool InvertFeedbackDirection
        {
            get;
            set;
        }

        public int? Connector
        {
            get;
            internal set;
        }

        public bool IsManualInput { get; set; }

        public XElement GetXElement(string xname = "Feedback", bool saveAsDataFile = false)
        {
            XElement xele = new XElement(xname);

            if (this.DataSource != DMDataSource.Database)
            {
                xele.Add(new XAttribute("DataSource", (int)this.DataSource));
            }
            
            if (this.IsSafety)
            {
                xele.Add(new XAttribute("IsSafety", IsSafety));
            }

            if (this.IsSimulation)
            {
                xele.Add(new XAttribute("IsSimulation", IsSimulation));
            }

            if (!this.UsedInController)
            {
                xele.Add(new XAttribute("UsedInController", UsedInController));
            }            

            if (!saveAsDataFile && FeedbackUse == FeedbackTypeFeedbackUse.Feedback2 && this.HasWeight)
            {
                xele.Add(new XAttribute("HasWeight", HasWeight));
            }

            if (IsManualInput)
            {
                xele.Add(new XAttribute("IsManualInput", IsManualInput));
            }

            if (DatabaseType != null)
            {
                xele.Add(BaseTypeSerializer.GetXElement(DatabaseType, "DatabaseType"));
            }

            if (DatabaseParameters != null && DatabaseParameters.Count > 0)
            {
                XElement xeleParams = new XElement("DatabaseParameters");
                xele.Add(xeleParams);
                foreach(var param in DatabaseParameters)
                {
                    xeleParams.Add(BaseTypeSerializer.GetXElement(param, "Parameter"));
                }
            }

            if (!saveAsDataFile)
            {
                XElement xeleFbUse = new XElement("FeedbackUse", FeedbackUse.ToString());
                xele.Add(xeleFbUse);
            }

            if(!String.IsNullOrEmpty(SerialNo))
            {
                xele.Add(new XElement("SerialNo", SerialNo));
            }          

            if (Calc != null)
            {
                xele.Add(Calc.GetXElement("Calc"));
            }

            return xele;


        }

        public void ReadXml(XElement xeleThis)
        {
            if (xeleThis != null)
            {
                XAttribute attribute = xeleThis.Attribute("DataSource");
                if (attribute != null)
                {
                    this.DataSource = (DMDataSource)Enum.Parse(typeof(DMDataSource), attribute.Value);
                }

                attribute = xeleThis.Attribute("IsSafety");
                if(attribute == null)
                {
                    // older typo
                    attribute = xeleThis.Attribute("IsSafty");
                }
                if (attribute != null)
                {
                    this.IsSafety = XmlConvert.ToBoolean(attribute.Value);
                }

                attribute = xeleThis.Attribute("IsSimulation");
                if (attribute != null)
                {
                    this.IsSimulation = XmlConvert.ToBoolean(attribute.Value);
                }

                attribute = xeleThis.Attribute("UsedInController");
                if (attribute != null)
                {
                    this.UsedInController = XmlConvert.ToBoolean(attribute.Value);
                }

                attribute = xeleThis.Attribute("HasWeight");
                if (attribute != null)
                {
                    this.HasWeight = XmlConvert.ToBoolean(attribute.Value);
                }

                attribute = xeleThis.Attribute("IsManualInput");
                if (attribute != null)
                {
                    IsManualInput = XmlConvert.ToBoolean(attribute.Value);
                }

                XElement xeleROT = xeleThis.Element("DatabaseType");
                if (xeleROT != null)
                {
                    DatabaseType = new FeedbackType();
                    BaseTypeSerializer.ReadXml(DatabaseType, xeleROT);
                }

                DatabaseParameters = new List<FeedbackParameterType>();
                var xeleParams = xeleThis.Element("DatabaseParameters");
                if (xeleParams != null)
                {
                    var params1 = xeleParams.Elements("Parameter");
                    if (params1 != null)
                    {
                        foreach (var param in params1)
                        {
                            FeedbackParameterType feedbackParameter = new FeedbackParameterType();
                            BaseTypeSerializer.ReadXml(feedbackParameter, param);
                            DatabaseParameters.Add(feedbackParameter);
                        }
                    }                    
                }

                XElement xeleFbUse = xeleThis.Element("FeedbackUse");
                if (xeleFbUse != null)
                {
                    this.FeedbackUse = (FeedbackTypeFeedbackUse)Enum.Parse(typeof(FeedbackTypeFeedbackUse), xeleFbUse.Value);
                }

                xeleFbUse = xeleThis.Element("SerialNo");
                if (xeleFbUse != null)
                {
                    SerialNo = xeleFbUse.Value;
                }

                XElement xeleCalc = xeleThis.Element("Calc");
                if (xeleCalc != null)
                {
                    this.Calc = new DMCalc();
                    Calc.ReadXml(xeleCalc);
                }
            }
        }

        public DMFeedbackType Clone()
        {
            DMFeedbackType fb = new DMFeedbackType();

            fb.DataSource = this.DataSource;
            fb.IsSafety = this.IsSafety;
            fb.IsSimulation = this.IsSimulation;
            fb.UsedInController = this.UsedInController;
            fb.HasWeight = this.HasWeight;
            fb.FeedbackUse = this.FeedbackUse;
            fb.DatabaseType = this.DatabaseType == null ? null : BaseTypeSerializer.Clone(this.DatabaseType);

            if (this.DatabaseParameters?.Count > 0)
            {
                fb.DatabaseParameters = new List<FeedbackParameterType>();
                foreach (var param in this.DatabaseParameters)
                {
                    fb.DatabaseParameters.Add(BaseTypeSerializer.Clone(param));
                }
            }
            fb.SerialNo = this.SerialNo;
            fb.InvertFeedbackDirection = this.InvertFeedbackDirection;
            fb.IsManualInput = this.IsManualInput;

            if (Calc != null)
            {
                fb.Calc = this.Calc.Clone();
            }

            return fb;
        }

        public override bool Equals(Object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (!(obj is DMFeedbackType))
            {
                return false;
            }
            else
            {
                // Return true if the fields match:
                DMFeedbackType fb = (DMFeedbackType)obj;
                if (this.DataSource != fb.dataSource ||
                    this.IsSafety != fb.IsSafety ||
                    this.FeedbackUse != fb.FeedbackUse ||
                    this.SerialNo != fb.SerialNo ||
                    this.InvertFeedbackDirection != fb.InvertFeedbackDirection)
                {
                    return false;
                }

                if ((this.DatabaseType == null && fb.DatabaseType != null) ||
                    (this.DatabaseType != null && fb.DatabaseType == null))
                {
                    return false;
                }
                else if (this.DatabaseType != null && fb.DatabaseType != null)
                {
                    if (this.DatabaseType.OrderCode != fb.DatabaseType.OrderCode ||
                        (!String.IsNullOrEmpty(this.DatabaseType.ElectricFeedbackType) &&
                        !String.IsNullOrEmpty(fb.DatabaseType.ElectricFeedbackType) &&
                        this.DatabaseType.ElectricFeedbackType != fb.DatabaseType.ElectricFeedbackType) ||
                        (this.DatabaseType.IsRotary != fb.DatabaseType.IsRotary ||
                        this.DatabaseType.AbsolutePosInterface != fb.DatabaseType.AbsolutePosInterface ||
                        this.DatabaseType.RelativePosInterface != fb.DatabaseType.RelativePosInterface)
                        )
                    {
                        return false;
                    }
                }
                if ((this.DatabaseParameters == null && fb.DatabaseParameters != null) ||
                    (this.DatabaseParameters != null && fb.DatabaseParameters == null))
                {
                    return false;
                }
                else if (this.DatabaseParameters != null && fb.DatabaseParameters != null)
                {
                    if(this.DatabaseParameters.Count != fb.DatabaseParameters.Count)
                    {
                        return false;
                    }
                }

                if ((this.Calc == null && fb.Calc != null)||
                    (this.Calc != null && fb.Calc == null))
                {
                    return false;
                }
            }
            return true;
        }

        public override int GetHashCode()
        {
            return new
            { 
              this.DataSource,
              this.IsSafety, 
              this.FeedbackUse,
              this.DatabaseType
            }.GetHashCode();
        }
    }
}
