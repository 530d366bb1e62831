namespace CalreTra.TcBaseData
{
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class ModuleTypeMailboxCoE
    {

        private ModuleTypeMailboxCoEInitCmd[] initCmdField;

        private bool sdoInfoField;

        private bool sdoInfoFieldSpecified;

        private bool pdoAssignField;

        private bool pdoAssignFieldSpecified;

        private bool pdoConfigField;

        private bool pdoConfigFieldSpecified;

        private bool pdoUploadField;

        private bool pdoUploadFieldSpecified;

        private bool completeAccessField;

        private bool completeAccessFieldSpecified;

        private string edsFileField;

        private bool segmentedSdoField;

        private bool segmentedSdoFieldSpecified;

        private bool moduleODField;

        private bool moduleODFieldSpecified;

        [System.Xml.Serialization.XmlElementAttribute("InitCmd")]
        public ModuleTypeMailboxCoEInitCmd[] InitCmd
        {
            get
            {
                return this.initCmdField;
            }
            set
            {
                this.initCmdField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool SdoInfo
        {
            get
            {
                return this.sdoInfoField;
            }
            set
            {
                this.sdoInfoField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SdoInfoSpecified
        {
            get
            {
                return this.sdoInfoFieldSpecified;
            }
            set
            {
                this.sdoInfoFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool PdoAssign
        {
            get
            {
                return this.pdoAssignField;
            }
            set
            {
                this.pdoAssignField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PdoAssignSpecified
        {
            get
            {
                return this.pdoAssignFieldSpecified;
            }
            set
            {
                this.pdoAssignFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool PdoConfig
        {
            get
            {
                return this.pdoConfigField;
            }
            set
            {
                this.pdoConfigField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PdoConfigSpecified
        {
            get
            {
                return this.pdoConfigFieldSpecified;
            }
            set
            {
                this.pdoConfigFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool PdoUpload
        {
            get
            {
                return this.pdoUploadField;
            }
            set
            {
                this.pdoUploadField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PdoUploadSpecified
        {
            get
            {
                return this.pdoUploadFieldSpecified;
            }
            set
            {
                this.pdoUploadFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool CompleteAccess
        {
            get
            {
                return this.completeAccessField;
            }
            set
            {
                this.completeAccessField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CompleteAccessSpecified
        {
            get
            {
                return this.completeAccessFieldSpecified;
            }
            set
            {
                this.completeAccessFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string EdsFile
        {
            get
            {
                return this.edsFileField;
            }
            set
            {
                this.edsFileField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool SegmentedSdo
        {
            get
            {
                return this.segmentedSdoField;
            }
            set
            {
                this.segmentedSdoField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SegmentedSdoSpecified
        {
            get
            {
                return this.segmentedSdoFieldSpecified;
            }
            set
            {
                this.segmentedSdoFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool ModuleOD
        {
            get
            {
                return this.moduleODField;
            }
            set
            {
                this.moduleODField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ModuleODSpecified
        {
            get
            {
                return this.moduleODFieldSpecified;
            }
            set
            {
                this.moduleODFieldSpecified = value;
            }
        }
    }
}
