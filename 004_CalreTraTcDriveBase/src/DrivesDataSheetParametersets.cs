#pragma warning disable 1591

namespace CalreTra.TcDriveBase
{
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class DrivesDataSheetParametersets {
        
        private InfeedParametersetType[] infeedParametersetField;
        
        private AxisParametersetType[] axisParametersetField;
        
        private CapacitanceParametersetType[] capacitanceParametersetField;
        
        private ChopperParametersetType[] chopperParametersetField;
        
        private RegeneratorParametersetType[] regeneratorParametersetField;
        
        private CouplingParametersetType[] couplingParametersetField;
        
        private DriveGroupParametersetType[] driveGroupParametersetField;

        [System.Xml.Serialization.XmlElementAttribute("InfeedParameterset")]
        public InfeedParametersetType[] InfeedParameterset {
            get {
                return this.infeedParametersetField;
            }
            set {
                this.infeedParametersetField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("AxisParameterset")]
        public AxisParametersetType[] AxisParameterset {
            get {
                return this.axisParametersetField;
            }
            set {
                this.axisParametersetField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("CapacitanceParameterset")]
        public CapacitanceParametersetType[] CapacitanceParameterset {
            get {
                return this.capacitanceParametersetField;
            }
            set {
                this.capacitanceParametersetField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("ChopperParameterset")]
        public ChopperParametersetType[] ChopperParameterset {
            get {
                return this.chopperParametersetField;
            }
            set {
                this.chopperParametersetField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("RegeneratorParameterset")]
        public RegeneratorParametersetType[] RegeneratorParameterset {
            get {
                return this.regeneratorParametersetField;
            }
            set {
                this.regeneratorParametersetField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("CouplingParameterset")]
        public CouplingParametersetType[] CouplingParameterset {
            get {
                return this.couplingParametersetField;
            }
            set {
                this.couplingParametersetField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("DriveGroupParameterset")]
        public DriveGroupParametersetType[] DriveGroupParameterset {
            get {
                return this.driveGroupParametersetField;
            }
            set {
                this.driveGroupParametersetField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class InfeedParametersetType : ParametersetBaseType {
        
        private string infeedTypeField;
        
        private DriveParameterType[] parameterField;
        
        public string InfeedType {
            get {
                return this.infeedTypeField;
            }
            set {
                this.infeedTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Parameter")]
        public DriveParameterType[] Parameter {
            get {
                return this.parameterField;
            }
            set {
                this.parameterField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DriveGroupParametersetType : ParametersetBaseType {
        
        private string driveGroupTypeField;
        
        private DriveParameterType[] parameterField;
        
        public string DriveGroupType {
            get {
                return this.driveGroupTypeField;
            }
            set {
                this.driveGroupTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Parameter")]
        public DriveParameterType[] Parameter {
            get {
                return this.parameterField;
            }
            set {
                this.parameterField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class CouplingParametersetType : ParametersetBaseType {
        
        private string couplingTypeField;
        
        private DriveParameterType[] parameterField;
        
        public string CouplingType {
            get {
                return this.couplingTypeField;
            }
            set {
                this.couplingTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Parameter")]
        public DriveParameterType[] Parameter {
            get {
                return this.parameterField;
            }
            set {
                this.parameterField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class RegeneratorParametersetType : ParametersetBaseType {
        
        private string regeneratorTypeField;
        
        private DriveParameterType[] parameterField;
        
        public string RegeneratorType {
            get {
                return this.regeneratorTypeField;
            }
            set {
                this.regeneratorTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Parameter")]
        public DriveParameterType[] Parameter {
            get {
                return this.parameterField;
            }
            set {
                this.parameterField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ChopperParametersetType : ParametersetBaseType {
        
        private string chopperTypeField;
        
        private DriveParameterType[] parameterField;
        
        public string ChopperType {
            get {
                return this.chopperTypeField;
            }
            set {
                this.chopperTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Parameter")]
        public DriveParameterType[] Parameter {
            get {
                return this.parameterField;
            }
            set {
                this.parameterField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class CapacitanceParametersetType : ParametersetBaseType {
        
        private string capacitanceTypeField;
        
        private DriveParameterType[] parameterField;
        
        public string CapacitanceType {
            get {
                return this.capacitanceTypeField;
            }
            set {
                this.capacitanceTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Parameter")]
        public DriveParameterType[] Parameter {
            get {
                return this.parameterField;
            }
            set {
                this.parameterField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class AxisParametersetType : ParametersetBaseType {
        
        private string axisTypeField;
        
        private DriveParameterType[] parameterField;
        
        public string AxisType {
            get {
                return this.axisTypeField;
            }
            set {
                this.axisTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Parameter")]
        public DriveParameterType[] Parameter {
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
