namespace CalreTra.TcBaseData
{
    using System.Xml.Serialization;
 
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class VariableType
    {
        private string nameField;

        private string commentField;

        private string dataTypeField;

        private int bitSizeField;

        private int bitOffsField;

        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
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

        public string DataType
        {
            get
            {
                return this.dataTypeField;
            }
            set
            {
                this.dataTypeField = value;
            }
        }

        public int BitSize
        {
            get
            {
                return this.bitSizeField;
            }
            set
            {
                this.bitSizeField = value;
            }
        }

        public int BitOffs
        {
            get
            {
                return this.bitOffsField;
            }
            set
            {
                this.bitOffsField = value;
            }
        }
    }
}
