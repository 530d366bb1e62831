using System;
using System.Xml.Serialization;

using CalreTra.TcDriveBase;
using CalreTra.TcDriveBase.Models;

using Privalix.TcDriveCommon;
using Privalix.TcDriveCommon.Systems;
using Privalix.TcDriveCommon.Unit;


namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Class representing "CurrentFieldWeakeningType" XML type.
    /// </summary>
    [SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class CurrentFieldWeakeningType
    {

        private MDDouble operationMinVoltageField;

        private MDDouble operationMaxVoltageField;

        private MDDouble maxCurrentForFieldweakeningField;

        private MDDouble maxVelocityForFieldweakeningField;

        public MDDouble OperationMinVoltage
        {
            get
            {
                return this.operationMinVoltageField;
            }
            set
            {
                this.operationMinVoltageField = value;
            }
        }

        public MDDouble OperationMaxVoltage
        {
            get
            {
                return this.operationMaxVoltageField;
            }
            set
            {
                this.operationMaxVoltageField = value;
            }
        }

        public MDDouble MaxCurrentForFieldweakening
        {
            get
            {
                return this.maxCurrentForFieldweakeningField;
            }
            set
            {
                this.maxCurrentForFieldweakeningField = value;
            }
        }

        public MDDouble MaxVelocityForFieldweakening
        {
            get
            {
                return this.maxVelocityForFieldweakeningField;
            }
            set
            {
                this.maxVelocityForFieldweakeningField = value;
            }
        }
    }


    /// <summary>
    /// Class representing "SynchronCurrentControlType" XML type.
    /// </summary>
    [SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SynchronCurrentControlType
    {

        private MDDouble torquePolarityField;

        private MDDouble positiveTorqueLimitField;

        private MDDouble negativeTorqueLimitField;

        private MDDouble bipolarTorqueLimitField;

        private MDDouble iqCtrlPropotionalGainField;

        private MDDouble iqCtrlIntegralActionTimeField;

        private MDDouble idCtrlPropotionalGainField;

        private MDDouble idCtrlIntegralActionTimeField;

        private CurrentFieldWeakeningType currentFieldWeakeningField;

        private SynchronCurrentControlTypeCoggingTorqueCompensation coggingTorqueCompensationField;

        public MDDouble TorquePolarity
        {
            get
            {
                return this.torquePolarityField;
            }
            set
            {
                this.torquePolarityField = value;
            }
        }

        public MDDouble PositiveTorqueLimit
        {
            get
            {
                return this.positiveTorqueLimitField;
            }
            set
            {
                this.positiveTorqueLimitField = value;
            }
        }

        public MDDouble NegativeTorqueLimit
        {
            get
            {
                return this.negativeTorqueLimitField;
            }
            set
            {
                this.negativeTorqueLimitField = value;
            }
        }

        public MDDouble BipolarTorqueLimit
        {
            get
            {
                return this.bipolarTorqueLimitField;
            }
            set
            {
                this.bipolarTorqueLimitField = value;
            }
        }

        public MDDouble IqCtrlPropotionalGain
        {
            get
            {
                return this.iqCtrlPropotionalGainField;
            }
            set
            {
                this.iqCtrlPropotionalGainField = value;
            }
        }

        public MDDouble IqCtrlIntegralActionTime
        {
            get
            {
                return this.iqCtrlIntegralActionTimeField;
            }
            set
            {
                this.iqCtrlIntegralActionTimeField = value;
            }
        }

        public MDDouble IdCtrlPropotionalGain
        {
            get
            {
                return this.idCtrlPropotionalGainField;
            }
            set
            {
                this.idCtrlPropotionalGainField = value;
            }
        }

        public MDDouble IdCtrlIntegralActionTime
        {
            get
            {
                return this.idCtrlIntegralActionTimeField;
            }
            set
            {
                this.idCtrlIntegralActionTimeField = value;
            }
        }

        public CurrentFieldWeakeningType CurrentFieldWeakening
        {
            get
            {
                return this.currentFieldWeakeningField;
            }
            set
            {
                this.currentFieldWeakeningField = value;
            }
        }


        public SynchronCurrentControlTypeCoggingTorqueCompensation CoggingTorqueCompensation
        {
            get
            {
                return this.coggingTorqueCompensationField;
            }
            set
            {
                this.coggingTorqueCompensationField = value;
            }
        }

    }


    [SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType = true)]
    public class SynchronCurrentControlTypeCoggingTorqueCompensation
    {

        private SynchronCurrentControlTypeCoggingTorqueCompensationDataTable dataTableField;

        public SynchronCurrentControlTypeCoggingTorqueCompensationDataTable DataTable
        {
            get
            {
                return this.dataTableField;
            }
            set
            {
                this.dataTableField = value;
            }
        }
    }


    [SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType = true)]
    public class SynchronCurrentControlTypeCoggingTorqueCompensationDataTable
    {

        private MDDouble[] itemField;

        [XmlElementAttribute("item")]
        public MDDouble[] item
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
    }


    public class LowPass1stOrderFilter : ParameterBlock
    {
        public LowPass1stOrderFilter()
            : base(parameterDefinition)
        {
        }

        public double CutoffFrequency
        {
            get { return GetParameter((uint)Indizes.CutoffFrequency); }
            set { SetParameter((uint)Indizes.CutoffFrequency, value); }
        }

        public double TimeConstant
        {
            get { return GetParameter((uint)Indizes.TimeConstant); }
            set { SetParameter((uint)Indizes.TimeConstant, value); }
        }

        private enum Indizes
        {
            CutoffFrequency = 0,
            TimeConstant,
        }

        protected override string BaseTagName
        { //just overridden to make this class compatible with the XMLSerialization
            get { return "LowPass1stOrderFilter"; }
        }

        private static readonly ParameterDefinition[] parameterDefinition = new ParameterDefinition[] {
          new DoubleParameterDefinition("CutoffFrequency", "Cut off frequency", UnitType.FREQUENCY),
          new DoubleParameterDefinition("TimeConstant", "Time constant", UnitType.TIME),
        };

        protected override void checkParameter(uint idx)
        {
        }
    }


    #region LowPass2ndOrderFilter
    public class LowPass2ndOrderFilter : ParameterBlock
    {
        public LowPass2ndOrderFilter()
            : base(parameterDefinition)
        {
        }

        public double Damping
        {
            get { return GetParameter((uint)Indizes.Damping); }
            set { SetParameter((uint)Indizes.Damping, value); }
        }

        public double CutoffFrequency
        {
            get { return GetParameter((uint)Indizes.CutoffFrequency); }
            set { SetParameter((uint)Indizes.CutoffFrequency, value); }
        }

        public double TimeConstant
        {
            get { return GetParameter((uint)Indizes.TimeConstant); }
            set { SetParameter((uint)Indizes.TimeConstant, value); }
        }

        private enum Indizes
        {
            Damping = 0,
            CutoffFrequency,
            TimeConstant
        }

        protected override string BaseTagName
        { //just overridden to make class compatible with the XMLSerialization
            get { return "LowPass2ndOrderFilter"; }
        }

        private static readonly ParameterDefinition[] parameterDefinition = new ParameterDefinition[] {
          new DoubleParameterDefinition("Damping", "Damping", UnitType.SCALE),
          new DoubleParameterDefinition("CutoffFrequency", "Cut off frequency", UnitType.FREQUENCY),
          new DoubleParameterDefinition("TimeConstant", "Time constant", UnitType.TIME),
        };

        protected override void checkParameter(uint idx)
        {
           
        }
    }
    #endregion LowPass2ndOrderFilter

    #region PhaseCorrection1stOrderFilter
    public class PhaseCorrection1stOrderFilter : ParameterBlock
    {
        public PhaseCorrection1stOrderFilter()
            : base(parameterDefinition)
        {
        }

        public double Frequency
        {
            get { return GetParameter((uint)Indizes.Frequency); }
            set { SetParameter((uint)Indizes.Frequency, value); }
        }

        public double GainAtInfiniteFrequency
        {
            get { return GetParameter((uint)Indizes.GainAtInfiniteFrequency); }
            set { SetParameter((uint)Indizes.GainAtInfiniteFrequency, value); }
        }

        private enum Indizes
        {
            Frequency = 0,
            GainAtInfiniteFrequency
        }

        protected override string BaseTagName
        { //just overridden to make this class compatible with XMLSerialization
            get { return "PhaseCorrection1stOrderFilter"; }
        }

        private static readonly ParameterDefinition[] parameterDefinition = new ParameterDefinition[] {
          new DoubleParameterDefinition("Frequency", "Frequency", UnitType.FREQUENCY),
          new DoubleParameterDefinition("GainAtInfiniteFrequency", "Gain at infinite frequency", UnitType.SCALE),
        };

        protected override void checkParameter(uint idx)
        {
            
        }
    }
    #endregion

    #region PhaseCorrection2ndOrderFilter
    /// <summary>
    /// Class representing "PhaseCorrection2ndOrderFilterType" XML type.
    /// </summary>
    public class PhaseCorrection2ndOrderFilter : ParameterBlock
    {
        public PhaseCorrection2ndOrderFilter()
            : base(parameterDefinition)
        {
        }

        public double LowPassFrequency { get { return (GetParameter(DriveManagerParaNames.Filter_LowPassFrequency_n)); } set { SetParameter(DriveManagerParaNames.Filter_LowPassFrequency_n, value); } }
        public double LowPassDamping { get { return (GetParameter(DriveManagerParaNames.Filter_LowPassDamping_n)); } set { SetParameter(DriveManagerParaNames.Filter_LowPassDamping_n, value); } }
        public double HighPassFrequency { get { return (GetParameter(DriveManagerParaNames.Filter_HighPassFrequency_n)); } set { SetParameter(DriveManagerParaNames.Filter_HighPassFrequency_n, value); } }
        public double HighPassDamping { get { return (GetParameter(DriveManagerParaNames.Filter_HighPassDamping_n)); } set { SetParameter(DriveManagerParaNames.Filter_HighPassDamping_n, value); } }

        protected override string BaseTagName
        { //only to make XML-Serialization possible
            get { return "PhaseCorrection2ndOrderFilter"; }
        }

        private static readonly ParameterDefinition[] parameterDefinition = new ParameterDefinition[] {
          new DoubleParameterDefinition(DriveManagerParaNames.Filter_LowPassFrequency_n, "Low pass frequency", UnitType.FREQUENCY),
          new DoubleParameterDefinition(DriveManagerParaNames.Filter_LowPassDamping_n, "Low pass damping", UnitType.SCALE),
          new DoubleParameterDefinition(DriveManagerParaNames.Filter_HighPassFrequency_n, "High pass frequency", UnitType.FREQUENCY),
          new DoubleParameterDefinition(DriveManagerParaNames.Filter_HighPassDamping_n, "High pass damping", UnitType.SCALE),
        };

        protected override void checkParameter(uint idx)
        {
           
        }
    }
    #endregion
}
