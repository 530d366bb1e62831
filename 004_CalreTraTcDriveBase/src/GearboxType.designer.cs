namespace CalreTra.TcDriveBase {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class GearboxType : ElementBaseType {
        
        private string seriesTypeField;

        private string sizeTypeField;

        private NameType[] nameField;

        private string mechanicalGearboxTypeField;

        private string driveSideFlangeTypeField;

        private GearboxParameterType[] parameterField;

        /// <remarks/>
        public string SeriesType {
            get {
                return this.seriesTypeField;
            }
            set {
                this.seriesTypeField = value;
            }
        }

        /// <remarks/>
        public string SizeType {
            get {
                return this.sizeTypeField;
            }
            set {
                this.sizeTypeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Name")]
        public NameType[] Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }

        /// <remarks/>
        public string MechanicalGearboxType {
            get {
                return this.mechanicalGearboxTypeField;
            }
            set {
                this.mechanicalGearboxTypeField = value;
            }
        }

        /// <remarks/>
        public string DriveSideFlangeType {
            get {
                return this.driveSideFlangeTypeField;
            }
            set {
                this.driveSideFlangeTypeField = value;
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
