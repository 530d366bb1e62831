namespace CalreTra.TcBaseData
{
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class ModuleTypeMailboxCoEInitCmdIndex
    {
        private bool dependOnSlotField;

        private bool dependOnSlotFieldSpecified;

        private bool dependOnSlotGroupField;

        private bool dependOnSlotGroupFieldSpecified;

        private string valueField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool DependOnSlot
        {
            get
            {
                return this.dependOnSlotField;
            }
            set
            {
                this.dependOnSlotField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DependOnSlotSpecified
        {
            get
            {
                return this.dependOnSlotFieldSpecified;
            }
            set
            {
                this.dependOnSlotFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool DependOnSlotGroup
        {
            get
            {
                return this.dependOnSlotGroupField;
            }
            set
            {
                this.dependOnSlotGroupField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DependOnSlotGroupSpecified
        {
            get
            {
                return this.dependOnSlotGroupFieldSpecified;
            }
            set
            {
                this.dependOnSlotGroupFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }
    }
}
