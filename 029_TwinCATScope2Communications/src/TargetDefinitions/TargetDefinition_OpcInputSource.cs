/*
 * Describes an OPC UA data source whose TargetInfo XML is turned into an OpcTargetInfo object by
 * XmlSerializer and written back the same way. Clone round-trips through WriteXElement and the
 * XElement constructor, and Compare treats two sources as equal when the base comparison passes
 * and their OpcUaAddress values are equal.
 */
using System;
using System.IO;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace TwinCAT.Scope2.Communications.TargetDefinitions
{
    public class TargetDefinition_OpcInputSource : TargetDefinition_InputSource
    {
        public TargetDefinition_OpcInputSource(XElement xTargetInfo)
            : base(xTargetInfo)
        {
        }

        public TargetDefinition_OpcInputSource(string opcInputSource)
            : base(opcInputSource)
        {
        }

        protected override void Init(XElement xTargetInfo)
        {
            // The whole TargetInfo element is deserialised, so the root name is overridden to
            // TargetInfo to match it; any serializer failure becomes a FormatException.
            base.Init(xTargetInfo);

            try
            {
                var stringarray = xTargetInfo.ToString();
                var xroot = new XmlRootAttribute();
                xroot.ElementName = "TargetInfo";
                var serializer = new XmlSerializer(typeof(OpcTargetInfo), xroot);
                this.TargetInfo = (OpcTargetInfo)serializer.Deserialize(new StringReader(stringarray));
            }
            catch
            {
                throw new FormatException("The OPC input source string is in a wrong format.");
            }
        }

        public OpcTargetInfo TargetInfo
        {
            get; private set;
        }

        public override SymbolInfo CreateSymbolInfo(XElement symbolElement)
        {
            throw new NotImplementedException();
        }
        public override object Clone()
        {
            return new TargetDefinition_OpcInputSource(WriteXElement(TargetDefinitionContentSettings.All));
        }
        public override bool Compare(TargetDefinition_InputSource compSource, TargetDefinitionContentSettings settings = TargetDefinitionContentSettings.Default)
        {
            TargetDefinition_OpcInputSource compOpcInputSource = compSource as TargetDefinition_OpcInputSource;
            if (compOpcInputSource == null) return false;

            if (!base.Compare(compSource, settings)) return false;

            // Beyond the base fields only OpcUaAddress is compared, using that type's own Equals.
            if (!TargetInfo.OpcUaAddress.Equals(compOpcInputSource.TargetInfo.OpcUaAddress)) return false;

            return true;
        }
        public override XElement WriteMainContent()
        {
            // No root override here, so the element name follows XmlSerializer's defaults for the
            // OpcTargetInfo type.
            XmlSerializer serializer = new XmlSerializer(typeof(OpcTargetInfo));
            using (var sw = new StringWriter())
            {
                serializer.Serialize(sw, this.TargetInfo);
                return XElement.Parse(sw.ToString());
            }
        }
    }
}
