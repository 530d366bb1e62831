namespace CalreTra.TcBaseData
{
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class ECatCmdTypeValidate
    {

        private byte[] dataField;

        private byte[] dataMaskField;

        private int timeoutField;

        private ECatCmdTypeValidateType typeField;

        private bool signedField;

        public ECatCmdTypeValidate()
        {
            this.typeField = ECatCmdTypeValidateType.EQ;
            this.signedField = false;
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType="hexBinary")]
        public byte[] Data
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

        [System.Xml.Serialization.XmlElementAttribute(DataType = "hexBinary")]
        public byte[] DataMask
        {
            get
            {
                return this.dataMaskField;
            }
            set
            {
                this.dataMaskField = value;
            }
        }

        public int Timeout
        {
            get
            {
                return this.timeoutField;
            }
            set
            {
                this.timeoutField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(ECatCmdTypeValidateType.EQ)]
        public ECatCmdTypeValidateType Type
        {
            get
            {
                return this.typeField;
            }
            set
            {
                this.typeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool Signed
        {
            get
            {
                return this.signedField;
            }
            set
            {
                this.signedField = value;
            }
        }
    }
}
