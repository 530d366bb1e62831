namespace CalreTra.TcBaseData
{
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class EtherCATConfigConfig
    {

        private EtherCATConfigMaster masterField;

        private EtherCATSlaveType[] slaveField;

        private EtherCATConfigCyclic[] cyclicField;

        private EtherCATConfigProcessImage processImageField;

        public EtherCATConfigMaster Master
        {
            get
            {
                return this.masterField;
            }
            set
            {
                this.masterField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Slave")]
        public EtherCATSlaveType[] Slave
        {
            get
            {
                return this.slaveField;
            }
            set
            {
                this.slaveField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Cyclic")]
        public EtherCATConfigCyclic[] Cyclic
        {
            get
            {
                return this.cyclicField;
            }
            set
            {
                this.cyclicField = value;
            }
        }

        public EtherCATConfigProcessImage ProcessImage
        {
            get
            {
                return this.processImageField;
            }
            set
            {
                this.processImageField = value;
            }
        }
    }
}
