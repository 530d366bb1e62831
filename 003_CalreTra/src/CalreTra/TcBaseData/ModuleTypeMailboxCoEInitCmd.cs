namespace CalreTra.TcBaseData
{
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class ModuleTypeMailboxCoEInitCmd
    {

        private ModuleTypeMailboxCoEInitCmdTransition[] transitionField;

        private ModuleTypeMailboxCoEInitCmdIndex indexField;

        private string subIndexField;

        private ModuleTypeMailboxCoEInitCmdData dataField;

        private string commentField;

        private bool fixedField;

        private bool fixedFieldSpecified;

        private bool completeAccessField;

        private bool completeAccessFieldSpecified;

        [System.Xml.Serialization.XmlElementAttribute("Transition")]
        public ModuleTypeMailboxCoEInitCmdTransition[] Transition
        {
            get
            {
                return this.transitionField;
            }
            set
            {
                this.transitionField = value;
            }
        }

        public ModuleTypeMailboxCoEInitCmdIndex Index
        {
            get
            {
                return this.indexField;
            }
            set
            {
                this.indexField = value;
            }
        }

        public string SubIndex
        {
            get
            {
                return this.subIndexField;
            }
            set
            {
                this.subIndexField = value;
            }
        }

        public ModuleTypeMailboxCoEInitCmdData Data
        {
            get
            {
                return this.dataField;
            }
            set
            {
                this.dataField = value;
            }
        }

        public string Comment
        {
            get
            {
                return this.commentField;
            }
            set
            {
                this.commentField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Fixed
        {
            get
            {
                return this.fixedField;
            }
            set
            {
                this.fixedField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FixedSpecified
        {
            get
            {
                return this.fixedFieldSpecified;
            }
            set
            {
                this.fixedFieldSpecified = value;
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
    }
}
