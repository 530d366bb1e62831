/*
 * Symbol description for MQTT sources that adds a BitOffset, read as an unsigned number from the
 * symbol's BitOffset child.
 */
using System.Xml.Linq;

namespace TwinCAT.Scope2.Communications.TargetDefinitions
{
    public class MqttSymbolInfo : SymbolInfo
    {
        public MqttSymbolInfo(XElement element, TargetDefinition_InputSource targetId)
                : base(element, targetId)
        {
            BitOffset = ParseUint(element.Element(XName.Get("BitOffset")));
        }

        public uint BitOffset { get; }
    }
}
