using System;
using System.Xml.Serialization;
using System.Xml.Linq;
using Privalix.TcDriveCommon.Systems;
using System.Xml;
using Privalix.TcDriveCommon.Unit;
using System.IO;

namespace CalreTra.TcDriveManagerLib
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class DMInverterTypeDevice : ParameterBlock, IDriveTree
    {
        private static readonly ParameterDefinition[] _parameterDefinition =
        {
            new DoubleParameterDefinition("MaxAllowedMainVoltage", "Max allowed main voltage", UnitType.VOLTAGE, "U", "", null),
            new DoubleParameterDefinition("MinDcLinkVoltage", "Min DcLink voltage", UnitType.VOLTAGE, "U", "", null),
            new DoubleParameterDefinition("MaxDcLinkVoltage", "Max DcLink voltage", UnitType.VOLTAGE, "U", "", null),
        };

        public DMInverterTypeDevice(IDriveTree parent) : base(_parameterDefinition)
        {
            Parent = parent;
        }

        public double MaxAllowedMainVoltage
        {
            get { return GetParameter("MaxAllowedMainVoltage"); }
            set { this.SetParameter("MaxAllowedMainVoltage", value); }
        }

        public double MinDcLinkVoltage
        {
            get { return GetParameter("MinDcLinkVoltage"); }
            set { this.SetParameter("MinDcLinkVoltage", value); }
        }

        public double MaxDcLinkVoltage
        {
            get { return GetParameter("MaxDcLinkVoltage"); }
            set { this.SetParameter("MaxDcLinkVoltage", value); }
        }

        

        private string connectedExternalInfeedField;

        public string ConnectedExternalInfeed
        {
            get
            {
                return this.connectedExternalInfeedField;
            }
            set
            {
                this.connectedExternalInfeedField = value;
            }
        }

        public override void WriteXml(XmlWriter writer)
        {
            if (writer != null)
            {
                writer.WriteStartElement("Device");
                base.WriteXml(writer);

                writer.WriteEndElement();
            }
        }

        internal void ReadXml(XElement xeleThis)
        {
            if (xeleThis != null)
            {
                base.ReadXml(XmlReader.Create(new StringReader(xeleThis.ToString())));
            }
        }

        public IDriveTree Parent
        {
            get;
            set;
        }

        protected override string BaseTagName
        {
            get { return "DMInverterTypeDevice"; }
        }

        protected override void checkParameter(uint idx)
        {
        }

        internal void CopyTo(DMInverterTypeDevice target)
        {
            if (target != null)
            {
                target.MaxAllowedMainVoltage = MaxAllowedMainVoltage;
                target.MinDcLinkVoltage = MinDcLinkVoltage;
                target.MaxDcLinkVoltage = MaxDcLinkVoltage;
            }
        }
    }

}
