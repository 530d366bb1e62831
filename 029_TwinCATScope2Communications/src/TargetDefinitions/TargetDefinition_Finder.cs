/*
 * Chooses which concrete input source class to build from an XML target description by checking
 * which address element it holds. Both public entry points feed one private dispatcher, and the
 * string overload parses the text into an element first. The dispatcher checks the target's direct
 * children for seven address element names in a fixed order. It passes the whole target element to
 * the constructor for the first kind found, which then reads its own fields from it. If no known
 * address element is present, it returns null instead of throwing.
 */
namespace TwinCAT.Scope2.Communications.TargetDefinitions
{
    /// <summary>
    /// Provides methods to create specific target defintions.
    /// </summary>
    public static class TargetDefinition_Finder
    {
        /// <summary>
        /// Gets the target definition based on an xml string.
        /// </summary>
        /// <param name="xmlText">The xml text.</param>
        /// <returns>A TargetDefinition object.</returns>
        public static TargetDefinition_InputSource GetTargetDefinition(string xmlText)
        {
            // Malformed XML text fails here in XElement.Parse, before any dispatch happens.
            return _GetTargetDefinition(System.Xml.Linq.XElement.Parse(xmlText));
        }

        /// <summary>
        /// Gets the target definition based on an xml structure.
        /// </summary>
        /// <param name="target">The xml structure.</param>
        /// <returns>A TargetDefinition object.</returns>
        public static TargetDefinition_InputSource GetTargetDefinition(System.Xml.Linq.XElement target)
        {
            return _GetTargetDefinition(target);
        }

        /// <summary>
        /// Only direct children are checked, so an address element nested deeper is not found. The
        /// order of the checks settles ties: a target holding both AmsAddress and TcDBAddress
        /// becomes an ADS input source.
        /// </summary>
        static TargetDefinition_InputSource _GetTargetDefinition(System.Xml.Linq.XElement xTarget)
        {
            System.Collections.Generic.IEnumerable<System.Xml.Linq.XElement> xAmsElements = xTarget.Elements("AmsAddress");
            // The loop returns on its first element, so it only tests whether at least one such
            // child exists.
            foreach (System.Xml.Linq.XElement xAmsElement in xAmsElements)
            {
                return new TargetDefinition_AdsInputSource(xTarget);
            }

            System.Collections.Generic.IEnumerable<System.Xml.Linq.XElement> xOpcElements = xTarget.Elements("OpcUaAddress");
            foreach (System.Xml.Linq.XElement xOpcElement in xOpcElements)
            {
                return new TargetDefinition_OpcInputSource(xTarget);
            }

            System.Collections.Generic.IEnumerable<System.Xml.Linq.XElement> xMqttElements = xTarget.Elements("MQTTAddress");
            foreach (System.Xml.Linq.XElement xMqttElement in xMqttElements)
            {
                return new TargetDefinition_MqttInputSource(xTarget);
            }

            System.Collections.Generic.IEnumerable<System.Xml.Linq.XElement> xIotElements = xTarget.Elements("AnalyticsFileAddress");
            foreach (System.Xml.Linq.XElement xIotElement in xIotElements)
            {
                return new TargetDefinition_IotFileInputSource(xTarget);
            }

            System.Collections.Generic.IEnumerable<System.Xml.Linq.XElement> xDbElements = xTarget.Elements("TcDBAddress");
            foreach (System.Xml.Linq.XElement xDbElement in xDbElements)
            {
                return new TargetDefinition_DbInputSource(xTarget);
            }

            System.Collections.Generic.IEnumerable<System.Xml.Linq.XElement> xScopeElements = xTarget.Elements("ScopeFileAddress");
            foreach (System.Xml.Linq.XElement xScopeElement in xScopeElements)
            {
                return new TargetDefinition_SVDFileInputSource(xTarget);
            }


            System.Collections.Generic.IEnumerable<System.Xml.Linq.XElement> xAdsPushElements = xTarget.Elements("AdsPushAddress");
            foreach (System.Xml.Linq.XElement xAdsPushElement in xAdsPushElements)
            {
                return new TargetDefinition_AdsPushInputSource(xTarget);
            }

            // Callers must handle null for targets whose address element name is none of the seven
            // above.
            return null;
        }

    }
}
