using System.ComponentModel;

namespace CalreTra.TcDriveManagerLib
{
	using Privalix.TcDriveCommon;
	using Privalix.TcDriveCommon.Systems;
	using Privalix.TcDriveCommon.Unit;
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Xml;
	using System.Xml.Serialization;

	[Serializable]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	public class PositionControlType {
		
		private MDDouble positionPolarityFb1Field;
		
		private MDDouble positionPolarityFb2Field;

		private MDDouble kvFactorField;
		
		private MDDouble veloFeedForwardGainField;

        public MDDouble PositionPolarityFb1
        {
            get { return this.positionPolarityFb1Field; }
            set { this.positionPolarityFb1Field = value; }
        }

        public MDDouble PositionPolarityFb2
        {
            get { return this.positionPolarityFb2Field; }
            set { this.positionPolarityFb2Field = value; }
        }

        public MDDouble KvFactor {
			get {
				return this.kvFactorField;
			}
			set {
				this.kvFactorField = value;
			}
		}
		
		public MDDouble VeloFeedForwardGain {
			get {
				return this.veloFeedForwardGainField;
			}
			set {
				this.veloFeedForwardGainField = value;
			}
		}
	}

    public class FieldWeakeningSetting
    {
        public enum Mode
        {
            Disabled = 0,
            Compatibility = 1,
            Basic = 2,
            // Names of the drive manager's pages that no member above stands for.
            AVS = 1002,
        }

        public bool IsSupported
        {
            get { return this.SupportedModes.Count > 0; }
        }
        public List<Mode> SupportedModes = new List<Mode>();
        private Mode selectedMode = Mode.Disabled;
        public Mode SelectedMode
        {
            get { return selectedMode; }
            set
            {
                if ((selectedMode != value) && (this.SupportedModes.Contains(value)))
                    selectedMode = value;
            }
        }
        public double UMainFactor { get; set; }
        public double CurrentFactor { get; set; }
        public MDDouble Umain { get; set; }
        public MDDouble ILim { get; set; }
        public MDDouble IRms { get; set; }
        public MDDouble IdLim { get; set; }
        
        public FieldWeakeningSetting()
        {
        }

        public FieldWeakeningSetting(Mode mode, double uMainFactor, double currentFactor)
        {
            this.selectedMode = mode;
            this.UMainFactor = uMainFactor;
            this.CurrentFactor = currentFactor;
        }
    }


	[Serializable]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	public class ControllerType {

		private int nBlockId;
		private ControllerTypeAsynchron asynchronField;
		
		private ControllerTypeSynchron synchronField;
		
		private ControllerTypeStepper stepperField;
		private ControllerTypeScaling scalingField;

        private List<ControllerFilter> filters = new List<ControllerFilter>();

        private FieldWeakeningSetting fwSettings;

        public ControllerType(int nBlockId)
        {
            this.nBlockId = nBlockId;
        }

        public ControllerTypeScaling Scaling
        {
            get { return this.scalingField; }
            set { this.scalingField = value; }
        }
		
		public ControllerTypeAsynchron Asynchron {
			get {
				return this.asynchronField;
			}
			set {
				this.asynchronField = value;
			}
		}
		
		public ControllerTypeSynchron Synchron {
			get {
				return this.synchronField;
			}
			set {
				this.synchronField = value;
			}
		}
		
		public ControllerTypeStepper Stepper {
			get {
				return this.stepperField;
			}
			set {
				this.stepperField = value;
			}
		}

        public List<ControllerFilter> Filters
        {
            get
            {
                return this.filters;
            }
            set
            {
                this.filters = value;
            }
        }

        public FieldWeakeningSetting FWSetting
        {
            get
            {
                if (fwSettings == null)
                {
                    fwSettings = new FieldWeakeningSetting();
                }
                return fwSettings;
            }
        }

        public bool IsEmpty()
        {
            return ((this.scalingField == null) && (this.asynchronField == null) && (this.synchronField == null) && (this.stepperField == null) && (filters == null || (filters != null && filters.Count == 0)));
        }
        public override bool Equals(object obj)
        {
            if(!(obj is ControllerType))
            {
                return false;
            }
            ControllerType rhs = (obj as ControllerType);

            if ((this.Asynchron == null && rhs.Asynchron != null) || (this.Asynchron != null && rhs.Asynchron == null))
                return false;
            else if (this.Asynchron != null && rhs.Asynchron != null && !this.Asynchron.Equals(rhs.Asynchron))
                return false;
            if ((this.Stepper == null && rhs.Stepper != null) || (this.Stepper != null && rhs.Stepper == null))
                return false;
            else if (this.Stepper != null && rhs.Stepper != null && !this.Stepper.Equals(rhs.Stepper))
                return false;

            if ((this.filters == null && rhs.filters != null) || (this.filters != null && rhs.filters == null))
                return false;
            else if(this.filters != null && rhs.filters != null)
            {
                if (this.filters.Count != rhs.filters.Count)
                    return false;

                foreach(var filter in this.filters)
                {
                    var rhsMatching = rhs.Filters.FirstOrDefault(t => t.Id == filter.Id);
                    if (rhsMatching == null)
                        return false;
                    if (!filter.Equals(rhsMatching))
                        return false;
                }
            }
            return true;
        }

        public override int GetHashCode()
        {
            return new
            {
                scalingField,
                Asynchron,
                Synchron,
                filters
            }.GetHashCode();
        }

        internal void WriteXml(System.Xml.XmlWriter writer)
        {
            writer.WriteStartElement("Controller");
            if (this.Asynchron != null)
            {
                this.Asynchron.WriteXml(writer);
            }
            if(this.Stepper != null)
            {
                this.Stepper.WriteXml(writer);
            }
            if(this.Filters != null && this.Filters.Count > 0)
            {
                foreach(var f in this.Filters)
                {
                    f.WriteXml(writer);
                }
            }
            writer.WriteEndElement();
        }

        internal void ReadXml(System.Xml.Linq.XElement xeleThis)
        {
            if(xeleThis != null)
            {
                var xeleAsynch = xeleThis.Element("Asynchron");
                if(xeleAsynch != null)
                {
                    Asynchron = new ControllerTypeAsynchron(this.nBlockId);
                    this.Asynchron.ReadXml(xeleAsynch);
                }
                var xeleStepper = xeleThis.Element("Stepper");
                if(xeleStepper != null)
                {
                    Stepper = new ControllerTypeStepper();
                    Stepper.ReadXml(xeleStepper);
                }

                this.Filters.Clear();
                var xeleFilters = xeleThis.Elements("Filter");
                if(xeleFilters != null)
                {
                    foreach(var el in xeleFilters)
                    {
                        var flt = new ControllerFilter();
                        flt.ReadXml(el);
                        this.Filters.Add(flt);
                    }
                }
            }
        }

        internal void CopyTo(ControllerType target)
        {
            if (target != null)
            {
                if (Asynchron != null)
                    target.Asynchron = Asynchron.Clone();
                if (Stepper != null)
                    target.Stepper = Stepper.Clone();

                if(Filters != null)
                {
                    if (target.Filters == null)
                        target.Filters = new List<ControllerFilter>();
                    else
                        target.Filters.Clear();

                    foreach(var filter in Filters)
                    {
                        target.Filters.Add(filter.Clone());
                    }
                    
                }
                else
                    target.Filters = null;
            }
        }
	}


	[Serializable]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class DriveModuloType : Privalix.TcDriveCommon.Systems.ParameterBlock
    {
        #region Fields
        private static readonly ParameterDefinition[] parameterDefinition =
            {
                new IntParameterDefinition(DriveManagerParaNames.Modulo_IsOn, "IsModuloOn", UnitType.SCALAR, "", ""),
                new IntParameterDefinition(DriveManagerParaNames.Modulo_DataStorage, "ModuloDataStorage", UnitType.SCALAR, "", ""),
                new DoubleParameterDefinition(DriveManagerParaNames.Modulo_Value, "ModuloValue", UnitType.SCALAR, "", ""),
                new DoubleParameterDefinition(DriveManagerParaNames.Modulo_MinPositionRange, "MinPosRangeLimit", UnitType.SCALAR, "", ""),
                new DoubleParameterDefinition(DriveManagerParaNames.Modulo_MaxPositionRange, "MaxPosRangeLimit", UnitType.SCALAR, "", ""),
            };
        #endregion

        public DriveModuloType()
            : base(parameterDefinition)
        {
        }

        public DriveModuloDataStorageMode ModuloDataStorage
        {
            get { 
                return (DriveModuloDataStorageMode) GetIntParameter(DriveManagerParaNames.Modulo_DataStorage); 
            }
            set { 
                int val = (int)value;
                this.SetIntParameter(DriveManagerParaNames.Modulo_DataStorage, val); }
        }

        public double ModuloValue
        {
            get { 
                return GetParameter(DriveManagerParaNames.Modulo_Value); 
            }
            set { 
                this.SetParameter(DriveManagerParaNames.Modulo_Value, value); }
        }

        public bool IsModuloOn
        {
            get { 
                return Convert.ToBoolean( GetIntParameter(DriveManagerParaNames.Modulo_IsOn) ); 
            }
            set {
                int val = Convert.ToInt32(value);
                this.SetIntParameter(DriveManagerParaNames.Modulo_IsOn, val); }
        }

        public double MinPosRangeLimit
        {
            get { return GetParameter(DriveManagerParaNames.Modulo_MinPositionRange); }
            set { this.SetParameter(DriveManagerParaNames.Modulo_MinPositionRange, value); }
        }

        public double MaxPosRangeLimit
        {
            get { return GetParameter(DriveManagerParaNames.Modulo_MaxPositionRange); }
            set { this.SetParameter(DriveManagerParaNames.Modulo_MaxPositionRange, value); }
        }

        protected override string BaseTagName
		{
            get
            {
                return "ControllerModuloType";
            }
		}

        protected override void checkParameter(uint idx)
        {
            ParameterDefinition paradef = GetParameterDefinition(idx);

            if (paradef.propertyName == DriveManagerParaNames.Modulo_Value)
            {
                if (GetParameter(idx) < 0)
                    throw new ParametrizationLowBoundException(this, idx, 0, false);
            }
        }

        public override void WriteXml(System.Xml.XmlWriter writer)
        {
            if (writer != null)
            {
                writer.WriteStartElement("Modulo");
                base.WriteXml(writer);
                writer.WriteEndElement();
            }
        }
        internal void ReadXml(System.Xml.Linq.XElement xeleThis)
        {
            if (xeleThis != null)
            {
                var parameters = xeleThis.Elements("Parameter");
                if (parameters != null && parameters.Count() > 0)
                {
                    foreach (var el in parameters ?? Enumerable.Empty<System.Xml.Linq.XElement>())
                    {
                        var elePropName = el.Element("PropertyName");
                        var eleValue = el.Element("Value");
                        if (elePropName != null && eleValue != null)
                        {
                            try
                            {
                                var paramDef = this.GetParameterDefinition((string)elePropName.Value);
                                if (paramDef != null)
                                {
                                    if (paramDef.paramType == ParameterDefinition.ParameterType.TEXT)
                                    {
                                        this.SetTextParameter(paramDef.propertyName, eleValue.Value);
                                    }
                                    else if (paramDef.paramType == ParameterDefinition.ParameterType.INTERGER)
                                    {
                                        this.SetIntParameter(paramDef.propertyName, XmlConvert.ToInt32(eleValue.Value));
                                    }
                                    else if (paramDef.paramType == ParameterDefinition.ParameterType.FLOATING_POINT)
                                    {
                                        this.SetParameter(paramDef.propertyName, XmlConvert.ToDouble(eleValue.Value));
                                    }
                                }

                            }
                            catch (Exception)
                            { }
                        }
                    }
                }
            }
        }

        internal DriveModuloType Clone()
        {
            return (DriveModuloType)this.MemberwiseClone();
        }
	}

    [Serializable]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class PositionOffsetType : Privalix.TcDriveCommon.Systems.ParameterBlock
    {
        #region Fields
        private static readonly ParameterDefinition[] parameterDefinition =
            {
                new IntParameterDefinition(DriveManagerParaNames.PositionOffset_Value_Online_n, "Activated position offset", UnitType.SCALAR, "", ""),
                new IntParameterDefinition(DriveManagerParaNames.PositionOffset_Storage_Online_n, "Activated source", UnitType.SCALAR, "", ""),
                new IntParameterDefinition(DriveManagerParaNames.PositionOffset_NewValue_n, "New position offset", UnitType.SCALAR, "", ""),
                new IntParameterDefinition(DriveManagerParaNames.PositionOffset_NewStorage_n, "New source", UnitType.SCALAR, "", ""),
                new IntParameterDefinition(DriveManagerParaNames.PositionOffset_Delta_n, "Position offset delta", UnitType.SCALAR, "", ""),
            };
        #endregion

        public PositionOffsetType()
            : base(parameterDefinition)
        {
        }

        public int FeedbackId { get; set; }

        public int PositionOffstOnlineValue
        {
            get
            {
                return GetIntParameter(DriveManagerParaNames.PositionOffset_Value_Online_n);
            }
            set
            {
                this.SetIntParameter(DriveManagerParaNames.PositionOffset_Value_Online_n, value);
            }
        }

        public PositionOffsetMemorySource PositionOffstOnlineStorage
        {
            get
            {
                return (PositionOffsetMemorySource)GetIntParameter(DriveManagerParaNames.PositionOffset_Storage_Online_n);
            }
            set
            {
                this.SetIntParameter(DriveManagerParaNames.PositionOffset_Storage_Online_n, (int)value);
            }
        }

        public int PositionOffstNewValue
        {
            get
            {
                return GetIntParameter(DriveManagerParaNames.PositionOffset_NewValue_n);
            }
            set
            {
                this.SetIntParameter(DriveManagerParaNames.PositionOffset_NewValue_n, value);
            }
        }

        public PositionOffsetMemorySource PositionOffstNewStorage
        {
            get
            {
                return (PositionOffsetMemorySource)GetIntParameter(DriveManagerParaNames.PositionOffset_NewStorage_n);
            }
            set
            {
                this.SetIntParameter(DriveManagerParaNames.PositionOffset_NewStorage_n, (int)value);
            }
        }

        public int PositionOffstDelta
        {
            get
            {
                return GetIntParameter(DriveManagerParaNames.PositionOffset_Delta_n);
            }
            set
            {
                this.SetIntParameter(DriveManagerParaNames.PositionOffset_Delta_n, value);
            }
        }


        protected override string BaseTagName
        {
            get
            {
                return "DrivePositionOffstType";
            }
        }

        protected override void checkParameter(uint idx)
        {
        }

        public override void WriteXml(System.Xml.XmlWriter writer)
        {
            if (writer != null)
            {
                writer.WriteStartElement("PositionOffset");
                writer.WriteAttributeString("FeedbackId", XmlConvert.ToString(FeedbackId));
                base.WriteXml(writer);
                writer.WriteEndElement();
            }
        }
        internal void ReadXml(System.Xml.Linq.XElement xeleThis)
        {
            if (xeleThis != null)
            {
                var xeID = xeleThis.Attribute("FeedbackId");
                if (xeID != null)
                {
                    FeedbackId = XmlConvert.ToInt32(xeID.Value);
                }
                base.ReadXml(System.Xml.XmlReader.Create(new StringReader(xeleThis.ToString())));
            }
        }

        internal PositionOffsetType Clone()
        {
            return (PositionOffsetType)this.MemberwiseClone();
        }
    }

	[Serializable]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class ControllerTypeAsynchron : Privalix.TcDriveCommon.Systems.ParameterBlock
    {
        #region Fields
        private static readonly ParameterDefinition[] parameterDefinition =
            {
                new IntParameterDefinition(DriveManagerParaNames.ASM_EnableAccelerationControl, "EnableAccelerationControl", UnitType.SCALAR, "",""),
                new IntParameterDefinition(DriveManagerParaNames.ASM_EnableSlipCompensation, "EnableSlipCompensation", UnitType.SCALAR, "",""),
                new IntParameterDefinition(DriveManagerParaNames.ASM_EnableStallProtectionControl, "EnableStallProtectionControl", UnitType.SCALAR, "",""),
            };
        #endregion

        public ControllerTypeAsynchron(int nBlock)
            : base(parameterDefinition)
        {
            this.Id = nBlock;
        }
        public int Id { get; private set; }
        
		private AsynchronDaldaRelMode iCtrlModeField;

        public AsynchronDaldaRelMode ICtrlMode
        {
            get { return this.iCtrlModeField; }
            set { this.iCtrlModeField = value; }
        }

        public bool EnableAccelerationControl
        {
            get { return Convert.ToBoolean(GetIntParameter(DriveManagerParaNames.ASM_EnableAccelerationControl)); }
            set
            {
                int val = Convert.ToInt32(value);
                this.SetIntParameter(DriveManagerParaNames.ASM_EnableAccelerationControl, val);
            }
        }

        public bool EnableSlipCompensation
        {
            get { return Convert.ToBoolean(GetIntParameter(DriveManagerParaNames.ASM_EnableSlipCompensation)); }
            set
            {
                int val = Convert.ToInt32(value);
                this.SetIntParameter(DriveManagerParaNames.ASM_EnableSlipCompensation, val);
            }
        }

        public bool EnableStallProtectionControl
        {
            get { return Convert.ToBoolean(GetIntParameter(DriveManagerParaNames.ASM_EnableStallProtectionControl)); }
            set
            {
                int val = Convert.ToInt32(value);
                this.SetIntParameter(DriveManagerParaNames.ASM_EnableStallProtectionControl, val);
            }
        }
        public override void WriteXml(System.Xml.XmlWriter writer)
        {
            writer.WriteStartElement("Asynchron");
            writer.WriteElementString("ICtrlMode", XmlConvert.ToString((int)ICtrlMode));
            writer.WriteEndElement();
        }

        internal void ReadXml(System.Xml.Linq.XElement xeleThis)
        {
            if (xeleThis != null)
            {
                var eleICtrl = xeleThis.Element("ICtrlMode");
                if (eleICtrl != null)
                {
                    ICtrlMode = (AsynchronDaldaRelMode)XmlConvert.ToInt32(eleICtrl.Value);
                }
            }
        }

        protected override string BaseTagName
        {
            get
            {
                return "ControllerTypeAsynchron";
            }
        }

        protected override void checkParameter(uint idx)
        {
        }

        public ControllerTypeAsynchron Clone()
        {
            return (ControllerTypeAsynchron)this.MemberwiseClone();
        }
    }
}
