namespace CalreTra.TcBaseData
{
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class ECatCmdType
    {

        private TransitionType[] transitionField;

        private bool beforeSlaveField;

        private bool beforeSlaveFieldSpecified;

        private string commentField;

        private ECatCmdTypeRequires requiresField;

        private bool requiresFieldSpecified;

        private int cmdField;

        private int[] itemsField;

        private ECatCmdTypeItemsChoiceType[] itemsElementNameField;

        private object itemField;

        private int cntField;

        private bool cntFieldSpecified;

        private int retriesField;

        private bool retriesFieldSpecified;

        private object item1Field;

        [System.Xml.Serialization.XmlElementAttribute("Transition")]
        public TransitionType[] Transition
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

        public bool BeforeSlave
        {
            get
            {
                return this.beforeSlaveField;
            }
            set
            {
                this.beforeSlaveField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BeforeSlaveSpecified
        {
            get
            {
                return this.beforeSlaveFieldSpecified;
            }
            set
            {
                this.beforeSlaveFieldSpecified = value;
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

        public ECatCmdTypeRequires Requires
        {
            get
            {
                return this.requiresField;
            }
            set
            {
                this.requiresField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RequiresSpecified
        {
            get
            {
                return this.requiresFieldSpecified;
            }
            set
            {
                this.requiresFieldSpecified = value;
            }
        }

        public int Cmd
        {
            get
            {
                return this.cmdField;
            }
            set
            {
                this.cmdField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Addr", typeof(int))]
        [System.Xml.Serialization.XmlElementAttribute("Ado", typeof(int))]
        [System.Xml.Serialization.XmlElementAttribute("Adp", typeof(int))]
        [System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemsElementName")]
        public int[] Items
        {
            get
            {
                return this.itemsField;
            }
            set
            {
                this.itemsField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("ItemsElementName")]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ECatCmdTypeItemsChoiceType[] ItemsElementName
        {
            get
            {
                return this.itemsElementNameField;
            }
            set
            {
                this.itemsElementNameField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Data", typeof(byte[]), DataType = "hexBinary")]
        [System.Xml.Serialization.XmlElementAttribute("DataLength", typeof(int))]
        public object Item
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

        public int Cnt
        {
            get
            {
                return this.cntField;
            }
            set
            {
                this.cntField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CntSpecified
        {
            get
            {
                return this.cntFieldSpecified;
            }
            set
            {
                this.cntFieldSpecified = value;
            }
        }

        public int Retries
        {
            get
            {
                return this.retriesField;
            }
            set
            {
                this.retriesField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RetriesSpecified
        {
            get
            {
                return this.retriesFieldSpecified;
            }
            set
            {
                this.retriesFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Timeout", typeof(int))]
        [System.Xml.Serialization.XmlElementAttribute("Validate", typeof(ECatCmdTypeValidate))]
        public object Item1
        {
            get
            {
                return this.item1Field;
            }
            set
            {
                this.item1Field = value;
            }
        }
    }
}
