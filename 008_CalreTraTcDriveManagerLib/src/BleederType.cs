namespace CalreTra.TcDriveManagerLib
{
    using System;
    using System.Xml;
    using System.Xml.Serialization;
    using System.Xml.Linq;

    [SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    public class BleederType : IDriveTree
    {
        private BrakeResistorType internalBrakeResistorField;
        private ExternalBrakeResistorType externalBrakeResistorField;

        private IDriveTree parent;

        public BleederType(IDriveTree parent)
        {
            this.parent = parent;
        }

        public BrakeResistorType InternalBrakeResistor
        {
            get { return this.internalBrakeResistorField; }
            set { this.internalBrakeResistorField = value; }
        }

        public ExternalBrakeResistorType ExternalBrakeResistor
        {
            get { return this.externalBrakeResistorField; }
            set { this.externalBrakeResistorField = value; }
        }

        internal void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Bleeder");

            writer.WriteEndElement();
        }

        internal  void ReadXml(XElement bleederEle)
        {

        }

        public IDriveTree Parent
        {
            get { return this.parent; }
            set { this.parent = value; }
        }

       internal void CopyTo(BleederType bleederType)
        {

        }
    }
}
