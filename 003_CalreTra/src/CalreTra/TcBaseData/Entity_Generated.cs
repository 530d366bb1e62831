using System.Xml.Serialization;

namespace CalreTra.TcBaseData {
    [System.Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ObjectInfoType {
        [System.Xml.Serialization.XmlElementAttribute("SubItem", typeof(ObjectInfoTypeSubItem))]
        public ObjectInfoTypeSubItem[] SubItems;
        
        private string unitField;
        
        public string DefaultString {
            get;
            set;
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="hexBinary")]
        public byte[] MinData {
            get;
            set;
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="hexBinary")]
        public byte[] MaxData {
            get;
            set;
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="hexBinary")]
        public byte[] DefaultData {
            get;
            set;
        }
        
        public string MinValue {
            get;
            set;
        }
        
        public string MaxValue {
            get;
            set;
        }
        
        public string DefaultValue {
            get;
            set;
        }

        public string Unit
        {
            get
            {
                return this.unitField;
            }
            set
            {
                this.unitField = value;
            }
        }

        public string ExtUnit {
            get;
            set;
        }
        
        public ScalingOptionType Scaling {
            get;
            set;
        }
        
        public string DisplayName {
            get;
            set;
        }
        
        internal ObjectInfoType Clone()
        {
            var cfg = new ObjectInfoType();
            if (MinData != null)
            {
                cfg.MinData = new byte[MinData.Length];
                System.Buffer.BlockCopy(MinData, 0, cfg.MinData, 0, MinData.Length);
            }
			if (MaxData != null)
            {
                cfg.MaxData = new byte[MaxData.Length];
			    System.Buffer.BlockCopy(MaxData, 0, cfg.MaxData, 0, MaxData.Length);
			}		
			if (DefaultData != null)
	        {
                cfg.DefaultData = new byte[DefaultData.Length];
				System.Buffer.BlockCopy(DefaultData, 0, cfg.DefaultData, 0, DefaultData.Length);
			}
		    if (!string.IsNullOrEmpty(MinValue))
            {
                cfg.MinValue = string.Copy(MinValue);
            }
			if (!string.IsNullOrEmpty(MaxValue))
            {
                cfg.MaxValue = string.Copy(MaxValue);
            }
	        if (!string.IsNullOrEmpty(DefaultValue))
            {
                cfg.DefaultValue = string.Copy(DefaultValue);
            }
	        if (SubItems != null)
            {
                cfg.SubItems = new ObjectInfoTypeSubItem[SubItems.Length];
                for (var i = 0; i < SubItems.Length; i++)
                {
                    cfg.SubItems[i] = SubItems[i].Clone();
                }
            }
			if (!string.IsNullOrEmpty(Unit))
            {
                cfg.Unit = string.Copy(Unit);
            }
			else if (!string.IsNullOrEmpty(ExtUnit))
            {
                cfg.ExtUnit = string.Copy(ExtUnit);
            }
			else if(Scaling != null )
            {
                cfg.Scaling = Scaling.Clone();
            }
            cfg.DefaultString = DefaultString;
            cfg.DisplayName = DisplayName;
			return cfg;
		}
    }
    [System.Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ScalingOptionType {
        
        public ScalingType Value;

        public ScalingOptionObject Object {
            get;
            set;
        }
        public ScalingOptionReferenceId ReferenceId {
            get;
            set;
        }

        internal System.Xml.Linq.XElement GetXElement(string elename)
        {
            var eleObj = new System.Xml.Linq.XElement(elename);
            if (Object != null)
            {
                eleObj.Add(Object.GetXElement("Object"));
            }
            else if (ReferenceId != null)
            {
                eleObj.Add(ReferenceId.GetXElement("ReferenceId"));
            }
            else if (Value != null)
            {
                eleObj.Add(Value.GetXElement("Value"));
            }
            return eleObj;
        }

        public ScalingOptionType Clone()
        {
            var obj = new ScalingOptionType();
            if (Object != null)
            {
                obj.Object = Object.Clone();
            }
            else if (ReferenceId != null)
            {
                obj.ReferenceId = ReferenceId.Clone();
            }
            else if (Value != null)
            {
                obj.Value = Value.Clone();
            }
            return obj;
        }
    }
    [System.Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ScalingOptionObject {
        
        private string indexField;
        
        private string subIndexField;

        private bool dependOnSlotField;
        
        private bool dependOnSlotFieldSpecified;
        
        private string slotGroupIncrementField;
        
        private bool dynamicField;
        
        private bool dynamicFieldSpecified;
        
        private bool dynamicInOpField;
        
        private bool dynamicInOpFieldSpecified;
        
        public string Index {
            get {
                return this.indexField;
            }
            set {
                this.indexField = value;
            }
        }
        
        public string SubIndex {
            get {
                return this.subIndexField;
            }
            set {
                this.subIndexField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool DependOnSlot {
            get {
                return this.dependOnSlotField;
            }
            set {
                if (this.dependOnSlotField == value)
                {
                    return;
                }
                this.dependOnSlotField = value;
                dependOnSlotFieldSpecified = true;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DependOnSlotSpecified {
            get {
                return this.dependOnSlotFieldSpecified;
            }
            set {
                this.dependOnSlotFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string SlotGroupIncrement {
            get {
                return this.slotGroupIncrementField;
            }
            set {
                this.slotGroupIncrementField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Dynamic {
            get {
                return this.dynamicField;
            }
            set {
                this.dynamicField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DynamicSpecified {
            get {
                return this.dynamicFieldSpecified;
            }
            set {
                this.dynamicFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool DynamicInOp {
            get {
                return this.dynamicInOpField;
            }
            set {
                this.dynamicInOpField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DynamicInOpSpecified {
            get {
                return this.dynamicInOpFieldSpecified;
            }
            set {
                this.dynamicInOpFieldSpecified = value;
            }
        }

        internal System.Xml.Linq.XElement GetXElement(string elename)
        {
            var eleObj = new System.Xml.Linq.XElement(elename);
            if(DependOnSlotSpecified)
            {
                eleObj.Add(new System.Xml.Linq.XAttribute("DependOnSlot", DependOnSlot));
            }
			if (!string.IsNullOrEmpty(SlotGroupIncrement))
            {
                eleObj.Add(new System.Xml.Linq.XAttribute("SlotGroupIncrement", SlotGroupIncrement));
            }
            if (DynamicSpecified)
            {
                eleObj.Add(new System.Xml.Linq.XAttribute("Dynamic", Dynamic));
            }
			if (DynamicInOpSpecified)
	        {
                eleObj.Add(new System.Xml.Linq.XAttribute("DynamicInOp", DynamicInOp));
            }
			if (!string.IsNullOrEmpty(Index))
            {
                eleObj.Add(new System.Xml.Linq.XElement("Index", Index));
            }
			if (!string.IsNullOrEmpty(SubIndex))
	        {
                eleObj.Add(new System.Xml.Linq.XElement("SubIndex", SubIndex));
            }
			return eleObj;
		}
        internal ScalingOptionObject Clone()
        {
            return (ScalingOptionObject)this.MemberwiseClone();
        }
    }
    [System.Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ScalingOptionReferenceId {
        
        private bool dependOnSlotField;
        
        private string valueField;
        
        public ScalingOptionReferenceId() {
            this.dependOnSlotField = false;
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool DependOnSlot {
            get {
                return this.dependOnSlotField;
            }
            set {
                this.dependOnSlotField = value;
            }
        }
        
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }

        internal System.Xml.Linq.XElement GetXElement(string elename)
        {
            var eleObj = new System.Xml.Linq.XElement(elename);
            eleObj.Add(new System.Xml.Linq.XAttribute("DependOnSlot", DependOnSlot));
            if (!string.IsNullOrEmpty(Value))
            {
                eleObj.Value = Value;
            }
            return eleObj;
        }
        
        internal ScalingOptionReferenceId Clone()
        {
            return (ScalingOptionReferenceId)this.MemberwiseClone();
        }
    }
    [System.Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ScalingType {
        
        private ScalingTypeFactor factorField;

        private ScalingTypeTargetDataType targetDataTypeField;
        
        private string targetUnitField;
        
        public ScalingTypeFactor Factor {
            get {
                return this.factorField;
            }
            set {
                this.factorField = value;
            }
        }
        
        public ScalingTypeLinear Linear {
            get;
            set;
        }
        
        public ScalingTypeQuadratic Quadratic {
            get;
            set;
        }

        public ScalingTypeTargetDataType TargetDataType {
            get {
                return this.targetDataTypeField;
            }
            set {
                this.targetDataTypeField = value;
            }
        }
        
        public string TargetUnit {
            get {
                return this.targetUnitField;
            }
            set {
                this.targetUnitField = value;
            }
        }

        internal System.Xml.Linq.XElement GetXElement(string elename)
        {
            var eleObj = new System.Xml.Linq.XElement(elename);
            if (Factor != null)
            {
                eleObj.Add(Factor.GetXElement("Factor"));
            }
            if (Linear != null)
            {
                eleObj.Add(Linear.GetXElement("Linear"));
            }
            else if(Quadratic != null)
            {
                eleObj.Add(Quadratic.GetXElement("Quadratic"));
            }
            eleObj.Add(new System.Xml.Linq.XElement("TargetDataType", this.TargetDataType));
			if (!string.IsNullOrEmpty(TargetUnit))
            {
                eleObj.Add(new System.Xml.Linq.XElement("TargetUnit", TargetUnit));
            }
			return eleObj;
		}
        public ScalingType Clone()
        {
            var scaling = new ScalingType();
            this.CopyTo(scaling);
            return scaling;
        }
        
        internal void CopyTo(ScalingType target)
        {
            if (Factor != null)
            {
                target.Factor = Factor.Clone();
            }
            if (Linear != null)
            {
                target.Linear = Linear.Clone();
            }
            else if( Quadratic != null)
            {
               target.Quadratic = Quadratic.Clone();
            }
            target.TargetDataType = TargetDataType;
            if (!string.IsNullOrEmpty(TargetUnit))
            {
                target.TargetUnit = string.Copy(TargetUnit);
            }
        }
    }
    
    [System.Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ScalingTypeFactor {
        
        private string extBase2Field;
        
        private string expBase10Field;

        private string valueField;
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="integer")]
        public string ExtBase2 {
            get {
                return this.extBase2Field;
            }
            set {
                this.extBase2Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="integer")]
        public string ExpBase10 {
            get {
                return this.expBase10Field;
            }
            set {
                this.expBase10Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlTextAttribute(DataType="integer")]
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }

        internal System.Xml.Linq.XElement GetXElement(string elename)
        {
            var eleObj = new System.Xml.Linq.XElement(elename);
            if(!string.IsNullOrEmpty(ExtBase2))
            {
                eleObj.Add(new System.Xml.Linq.XAttribute("ExtBase2", ExtBase2));
            }
			if(!string.IsNullOrEmpty(ExpBase10))
	        {
                eleObj.Add(new System.Xml.Linq.XAttribute("ExpBase10",ExpBase10));
	        }
			if(!string.IsNullOrEmpty(Value))
            {
                eleObj.Value = Value;
            }
			return eleObj;
		}
        internal ScalingTypeFactor Clone()
        {
            return (ScalingTypeFactor)this.MemberwiseClone();
        }
    }
    
    [System.Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ScalingTypeLinear {
        public ScalingTypeLinearFunction Function {
            get;
            set;
        }
        public ScalingTypeLinearTwoPoints TwoPoints {
            get;
            set;
        }
        internal System.Xml.Linq.XElement GetXElement(string elename)
        {
            var eleObj = new System.Xml.Linq.XElement(elename);
            if(Function != null)
            {
                eleObj.Add(Function.GetXElement("Function"));
            }
            else if(TwoPoints != null)
	        {
                eleObj.Add(TwoPoints.GetXElement("TwoPoints"));
	        }
			return eleObj;
		}
        internal ScalingTypeLinear Clone()
        {
            var obj = new ScalingTypeLinear();
            if (Function != null)
            {
                obj.Function = Function.Clone();
            }
            else if (TwoPoints != null)
            {
                obj.TwoPoints = TwoPoints.Clone();
            }
            return obj;
        }
    }
    
    [System.Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ScalingTypeLinearFunction {
        
        private decimal offsetField;
        
        private decimal gradientField;
        
        public ScalingTypeLinearFunction() {
            this.offsetField = ((decimal)(0M));
            this.gradientField = ((decimal)(0M));
        }
        
        [System.ComponentModel.DefaultValueAttribute(typeof(decimal), "0")]
        public decimal Offset {
            get {
                return this.offsetField;
            }
            set {
                this.offsetField = value;
            }
        }
        
        [System.ComponentModel.DefaultValueAttribute(typeof(decimal), "0")]
        public decimal Gradient {
            get {
                return this.gradientField;
            }
            set {
                this.gradientField = value;
            }
        }
        internal System.Xml.Linq.XElement GetXElement(string elename)
        {
            var eleObj = new System.Xml.Linq.XElement(elename);
            eleObj.Add(new System.Xml.Linq.XElement("Offset", Offset));
			eleObj.Add(new System.Xml.Linq.XElement("Gradient", Gradient));
			return eleObj;
        }
        internal ScalingTypeLinearFunction Clone()
        {
            return (ScalingTypeLinearFunction)this.MemberwiseClone();
        }
    }
    
    [System.Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ScalingTypeLinearTwoPoints {
        
        private decimal valueA_XField;
        
        private decimal valueA_YField;
        
        private decimal valueB_XField;
        
        private decimal valueB_YField;
        
        public ScalingTypeLinearTwoPoints() {
            this.valueA_XField = ((decimal)(0M));
            this.valueA_YField = ((decimal)(0M));
            this.valueB_XField = ((decimal)(0M));
            this.valueB_YField = ((decimal)(0M));
        }
        
        [System.ComponentModel.DefaultValueAttribute(typeof(decimal), "0")]
        public decimal ValueA_X {
            get {
                return this.valueA_XField;
            }
            set {
                this.valueA_XField = value;
            }
        }
        
        [System.ComponentModel.DefaultValueAttribute(typeof(decimal), "0")]
        public decimal ValueA_Y {
            get {
                return this.valueA_YField;
            }
            set {
                this.valueA_YField = value;
            }
        }
        
        [System.ComponentModel.DefaultValueAttribute(typeof(decimal), "0")]
        public decimal ValueB_X {
            get {
                return this.valueB_XField;
            }
            set {
                this.valueB_XField = value;
            }
        }
        
        [System.ComponentModel.DefaultValueAttribute(typeof(decimal), "0")]
        public decimal ValueB_Y {
            get {
                return this.valueB_YField;
            }
            set {
                this.valueB_YField = value;
            }
        }
        internal System.Xml.Linq.XElement GetXElement(string elename)
        {
            var eleObj = new System.Xml.Linq.XElement(elename);
            eleObj.Add(new System.Xml.Linq.XElement("ValueA_X", ValueA_X));
			eleObj.Add(new System.Xml.Linq.XElement("ValueA_Y", ValueA_Y));
			eleObj.Add(new System.Xml.Linq.XElement("ValueB_X", ValueB_X));
			eleObj.Add(new System.Xml.Linq.XElement("ValueB_Y", ValueB_Y));
			return eleObj;
        }
        internal ScalingTypeLinearTwoPoints Clone()
        {
            return (ScalingTypeLinearTwoPoints)this.MemberwiseClone();
        }
    }
    
    [System.Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ScalingTypeQuadratic {
        
        private ScalingTypeQuadraticStandardForm standardFormField;
        
        public ScalingTypeQuadraticStandardForm StandardForm {
            get {
                return this.standardFormField;
            }
            set {
                this.standardFormField = value;
            }
        }
        internal System.Xml.Linq.XElement GetXElement(string elename)
        {
            var eleObj = new System.Xml.Linq.XElement(elename);
            if(StandardForm != null)
            {
                eleObj.Add(StandardForm.GetXElement("StandardForm"));
            }
			return eleObj;
		}
        internal ScalingTypeQuadratic Clone()
        {
            var obj = new ScalingTypeQuadratic();
            if (StandardForm != null)
            {
                obj.StandardForm = StandardForm.Clone();
            }
            return obj;
        }
    }
    
    [System.Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ScalingTypeQuadraticStandardForm {
        
        private decimal coefficientX2Field;
        
        private decimal coefficientX1Field;
        
        private decimal coefficientX0Field;
        
        public ScalingTypeQuadraticStandardForm() {
            this.coefficientX2Field = ((decimal)(0M));
            this.coefficientX1Field = ((decimal)(0M));
            this.coefficientX0Field = ((decimal)(0M));
        }
        
        [System.ComponentModel.DefaultValueAttribute(typeof(decimal), "0")]
        public decimal CoefficientX2 {
            get {
                return this.coefficientX2Field;
            }
            set {
                this.coefficientX2Field = value;
            }
        }
        
        [System.ComponentModel.DefaultValueAttribute(typeof(decimal), "0")]
        public decimal CoefficientX1 {
            get {
                return this.coefficientX1Field;
            }
            set {
                this.coefficientX1Field = value;
            }
        }
        
        [System.ComponentModel.DefaultValueAttribute(typeof(decimal), "0")]
        public decimal CoefficientX0 {
            get {
                return this.coefficientX0Field;
            }
            set {
                this.coefficientX0Field = value;
            }
        }
        internal System.Xml.Linq.XElement GetXElement(string elename)
        {
            var eleObj = new System.Xml.Linq.XElement(elename);
            eleObj.Add(new System.Xml.Linq.XElement("CoefficientX2", CoefficientX2));
			eleObj.Add(new System.Xml.Linq.XElement("CoefficientX1", CoefficientX1));
			eleObj.Add(new System.Xml.Linq.XElement("CoefficientX0", CoefficientX0));
			return eleObj;
        }
        internal ScalingTypeQuadraticStandardForm Clone()
        {
            return (ScalingTypeQuadraticStandardForm)this.MemberwiseClone();
        }
    }
    
    [System.Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DiagnosticsType {
        
        private EnumInfoType[] diagResetField;
        
        private EnumInfoType[] diagReactionField;
        
        private EnumInfoType[] diagTypeField;
        
        private DiagnosticsTypeDiagMessage[] diagMessageField;
        
        private string diagSourceField;
        
        [System.Xml.Serialization.XmlElementAttribute("DiagReset")]
        public EnumInfoType[] DiagReset {
            get {
                return this.diagResetField;
            }
            set {
                this.diagResetField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("DiagReaction")]
        public EnumInfoType[] DiagReaction {
            get {
                return this.diagReactionField;
            }
            set {
                this.diagReactionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("DiagType")]
        public EnumInfoType[] DiagType {
            get {
                return this.diagTypeField;
            }
            set {
                this.diagTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("DiagMessage")]
        public DiagnosticsTypeDiagMessage[] DiagMessage {
            get {
                return this.diagMessageField;
            }
            set {
                this.diagMessageField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string DiagSource {
            get {
                return this.diagSourceField;
            }
            set {
                this.diagSourceField = value;
            }
        }
    }
    
    
    [System.Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class EnumInfoType {
        
        private NameType[] textField;
        
        private long enumField;
        
        private NameType[] commentField;
        
        [System.Xml.Serialization.XmlElementAttribute("Text")]
        public NameType[] Text {
            get {
                return this.textField;
            }
            set {
                this.textField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public long Enum {
            get {
                return this.enumField;
            }
            set {
                this.enumField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Enum")]
        public string EnumText {
            get {
                return this.Enum.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            set {
                try
                {
                    Enum = (long)Extra.ParseHexDecStringToDataType(value, typeof(long));
                }
                catch (System.Exception e)
                {
                    throw e;
                }
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Comment")]
        public NameType[] Comment {
            get {
                return this.commentField;
            }
            set {
                this.commentField = value;
            }
        }

        public EnumInfoType Clone()
        {
            var enumObj = new EnumInfoType();
            if(this.Text != null)
            {
                enumObj.Text = new NameType[this.Text.Length];
                for (var i = 0; i < Text.Length; i++)
                {
                    enumObj.Text[i] = Text[i].Clone();
                }
            }
			enumObj.Enum = this.Enum;
			if(Comment != null)
			{
                enumObj.Comment = new NameType[Comment.Length];
                for (var i  = 0; i < Comment.Length; i++)
                {
                    enumObj.Comment[i] = Comment[i].Clone();
                }
            }
            return enumObj;
        }
    }
    

	[System.Serializable()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	public class VendorType {
        public string Id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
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
        
        [System.Xml.Serialization.XmlElementAttribute("Comment")]
        public NameType[] Comment {
            get {
                return this.commentField;
            }
            set {
                this.commentField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("URL")]
        public NameType[] URL {
            get {
                return this.uRLField;
            }
            set {
                this.uRLField = value;
            }
        }
        
        public string DescriptionURL {
            get {
                return this.descriptionURLField;
            }
            set {
                this.descriptionURLField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Image16x14", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("ImageData16x14", typeof(byte[]), DataType="hexBinary")]
        [System.Xml.Serialization.XmlElementAttribute("ImageFile16x14", typeof(string))]
        [System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemElementName")]
        public object Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ImageItemChoiceType ItemElementName {
            get {
                return this.itemElementNameField;
            }
            set {
                this.itemElementNameField = value;
            }
        }
        
        public VendorSpecificType VendorSpecific {
            get {
                return this.vendorSpecificField;
            }
            set {
                this.vendorSpecificField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string UniqueName {
            get {
                return this.uniqueNameField;
            }
            set {
                this.uniqueNameField = value;
            }
        }
        
        private string idField;
        
        private NameType[] nameField;
        
        private NameType[] commentField;
        
        private NameType[] uRLField;
        
        private string descriptionURLField;
        
        private object itemField;
        
        private ImageItemChoiceType itemElementNameField;
        
        private VendorSpecificType vendorSpecificField;
        
        private string uniqueNameField;
    }

    [System.Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class NameType {
        
        private string lcIdField;
        
        private string valueField;
        
        public NameType() {
            this.lcIdField = "1033";
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="integer")]
        [System.ComponentModel.DefaultValueAttribute("1033")]
        public string LcId {
            get {
                return this.lcIdField;
            }
            set {
                this.lcIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
        
        /// <summary>
        /// Checks if the list (array) contains a name target string.
        /// </summary>
        public static bool HasName(NameType[] nametypes, string targetName)
        {
            if (nametypes != null)
            {
                foreach (var namet in nametypes)
                {
                    if (namet.Value == targetName)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public NameType Clone()
        {
            var obj = new NameType();
            obj.LcId = lcIdField;
            obj.Value = valueField;
            return obj;
        }

        internal System.Xml.Linq.XElement GetXElement(string eleName = "Name")
        {
            var eleObj = new System.Xml.Linq.XElement(eleName, Value);
            if (!string.IsNullOrEmpty(LcId))
            {
                eleObj.Add(new System.Xml.Linq.XAttribute("LcId", LcId));
            }
			return eleObj;
		}

        public override bool Equals(object obj)
        {
			if (obj is NameType)
			{
                if (ReferenceEquals(this, obj))
                {
                    return true;
                }
                else
                {
                    var type = obj as NameType;
                    return Extra.IsSameHexDecString(LcId, type.LcId) &&
                        Value == type.Value;
                }
			}
			return false;
        }

        public override int GetHashCode()
        {
            return new { LcId, Value }.GetHashCode();
        }
    }

}
