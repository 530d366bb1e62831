using System;
using System.Xml.Serialization;



namespace CalreTra.TcDriveBase
{
    /// <summary>
    /// Filling the database with meaningful content does not only need the component elements 
    /// and their relationships with each other. There are default values and other supplementary
    /// content that is usable for many of the elements of a same type within the database. These
    /// supplementary content is bundled into a ParameterSet. 
    /// </summary>
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType = true)]
    public class GearboxesDataSheetParametersets
    {
        private MechanicalParametersetType[] mechanicalGearboxParametersetField;
        private DriveSideFlangeParametersetType[] driveSideFlangeParametersetField;
        /// <remarks/>
        [XmlElementAttribute("MechanicalGearboxParameterset")]
        public MechanicalParametersetType[] MechanicalGearboxParameterset
        {
            get
            {
                return this.mechanicalGearboxParametersetField;
            }
            set
            {
                this.mechanicalGearboxParametersetField = value;
            }
        }
        /// <remarks/>
        [XmlElementAttribute("DriveSideFlangeParameterset")]
        public DriveSideFlangeParametersetType[] DriveSideFlangeParameterset
        {
            get
            {
                return this.driveSideFlangeParametersetField;
            }
            set
            {
                this.driveSideFlangeParametersetField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class MechanicalParametersetType : ParametersetBaseType
    {

        private string gearboxTypeField;
        private GearboxParameterType[] parameterField;

        /// <remarks/>
        public string GearboxType
        {
            get
            {
                return this.gearboxTypeField;
            }
            set
            {
                this.gearboxTypeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Parameter")]
        public GearboxParameterType[] Parameter
        {
            get
            {
                return this.parameterField;
            }
            set
            {
                this.parameterField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(MechanicalParametersetType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DriveSideFlangeParametersetType))]
    public class ParametersetBaseType {

        private NameType[] commentField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Comment")]
        public NameType[] Comment {
            get {
                return this.commentField;
            }
            set {
                this.commentField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DriveSideFlangeParametersetType : ParametersetBaseType {

        private string flangeTypeField;

        private GearboxParameterType[] parameterField;

        /// <remarks/>
        public string FlangeType {
            get {
                return this.flangeTypeField;
            }
            set {
                this.flangeTypeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Parameter")]
        public GearboxParameterType[] Parameter {
            get {
                return this.parameterField;
            }
            set {
                this.parameterField = value;
            }
        }
    }
}
