namespace CalreTra.TcBaseData
{
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class ModuleTypeMailboxCoEInitCmdData
    {
        private bool adaptAutomaticallyField;

        private bool adaptAutomaticallyFieldSpecified;

        private byte[] valueField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool AdaptAutomatically
        {
            get
            {
                return this.adaptAutomaticallyField;
            }
            set
            {
                this.adaptAutomaticallyField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AdaptAutomaticallySpecified
        {
            get
            {
                return this.adaptAutomaticallyFieldSpecified;
            }
            set
            {
                this.adaptAutomaticallyFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlTextAttribute(DataType = "hexBinary")]
        public byte[] Value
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
