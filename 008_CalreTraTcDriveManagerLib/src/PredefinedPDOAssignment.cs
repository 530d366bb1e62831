/*
 * Reads an alternative sync manager mapping element into an id, a default flag, a name and, for
 * each sync manager number, the list of PDO indices with their channel numbers. All parsing
 * happens once in the constructor, and the properties only expose the result. Several Sm elements
 * with the same number merge into one list in document order.
 */
using CalreTra.TcBaseData;
using System.Collections.Generic;
using System.Xml;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// One PDO of a predefined assignment: its index, parsed from the element text, and a
    /// zero-based channel number.
    /// </summary>
    internal class PredefinedPDO
    {
        public int ChannelNo { get; set; }
        public int Index { get; set; }
    }

    internal class PredefinedPDOAssignment  //Alternative SM mapping
    {
        /// <summary>
        /// create from Alternative SM mapping
        /// </summary>
        /// <param name="xmlAlternativeSmMapping">The alternative SM mapping element of the device description.</param>
        /// <param name="nId">Id of this assignment.</param>
        public PredefinedPDOAssignment(XmlElement xmlAlternativeSmMapping, int nId)
        {
            // A null element leaves every property at its default, including Id and a null
            // SMPdoListDict.
            if (xmlAlternativeSmMapping != null)
            {
                this.Id = nId;
                if (xmlAlternativeSmMapping.HasAttribute("Default"))
                {
                    string sDefault = xmlAlternativeSmMapping.GetAttribute("Default");
                    if (!string.IsNullOrEmpty(sDefault))
                    {
                        // XmlConvert.ToBoolean accepts "true", "false", "1" or "0"; any other text
                        // throws, and this constructor does not catch it.
                        this.IsDefault = System.Xml.XmlConvert.ToBoolean(sDefault);
                    }
                }

                // GetElementsByTagName searches all descendants, so the first Name element
                // anywhere below the mapping wins.
                XmlNodeList nameElements = xmlAlternativeSmMapping.GetElementsByTagName("Name");
                if (nameElements != null && nameElements.Count > 0)
                {
                    this.Name = nameElements[0].InnerText;
                }

                XmlNodeList smElements = xmlAlternativeSmMapping.GetElementsByTagName("Sm");
                if (smElements != null && smElements.Count > 0)
                {
                    this.SMPdoListDict = new Dictionary<int, List<PredefinedPDO>>();

                    for (int i = 0; i < smElements.Count; i++)
                    {
                        if (smElements[i].NodeType == XmlNodeType.Element)
                        {
                            XmlElement smElement = smElements[i] as XmlElement;
                            // An Sm element with no No attribute, or an empty one, is filed under
                            // sync manager 0.
                            int nSMNo = 0;
                            if (smElement.HasAttribute("No"))
                            {
                                string sNo = smElement.GetAttribute("No");
                                if (!string.IsNullOrEmpty(sNo))
                                {
                                    nSMNo = System.Xml.XmlConvert.ToInt32(sNo);
                                }
                            }

                            // This is a descendant search too, so Pdo elements nested deeper under
                            // this Sm are collected as well.
                            XmlNodeList pdoElements = smElement.GetElementsByTagName("Pdo");
                            if (pdoElements != null && pdoElements.Count > 0)
                            {
                                List<PredefinedPDO> pdoList = new List<PredefinedPDO>();

                                for (int j = 0; j < pdoElements.Count; j++)
                                {
                                    var pdoNode = pdoElements[j];

                                    int nChannelNo = 0;
                                    // The index text may be hex or decimal; the shared parser
                                    // turns either into an int.
                                    int nIndex = TcBaseData.Extra.ParseHexDecStringToInt(pdoNode.InnerText);

                                    // optional attribute "ChannelNo" 
                                    if (pdoNode.Attributes != null)
                                    {
                                        XmlNode channelNoAttribute = pdoNode.Attributes.GetNamedItem("ChannelNo");
                                        if (channelNoAttribute != null)
                                        {
                                            nChannelNo = TcBaseData.Extra.ParseHexDecStringToInt(channelNoAttribute.InnerText);
                                            // Example: ChannelNo="1" becomes 0 and "2" becomes 1,
                                            // while "0" stays 0, so both "0" and "1" end up as
                                            // channel 0.
                                            if (nChannelNo > 0)
                                            {
                                                nChannelNo--;       // channel index always start form 0, some esi start from 1
                                            }
                                        }
                                    }

                                    pdoList.Add(new PredefinedPDO() { ChannelNo = nChannelNo, Index = nIndex });
                                }
                                if (pdoList.Count > 0)
                                {
                                    // Example: two Sm elements with No="2", each listing one Pdo,
                                    // leave key 2 with a list of two PDOs in document order.
                                    if (this.SMPdoListDict.ContainsKey(nSMNo))
                                    {
                                        this.SMPdoListDict[nSMNo].AddRange(pdoList);
                                    }
                                    else
                                    {
                                        this.SMPdoListDict.Add(nSMNo, pdoList);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        public int Id { get; private set; }
        public bool IsDefault { get; private set; }
        public string Name { get; private set; }
        /// <summary>
        /// Stays null when the mapping has no Sm element, and is empty when Sm elements exist but
        /// none holds a Pdo.
        /// </summary>
        public Dictionary<int, List<PredefinedPDO>> SMPdoListDict { get; private set; }

    }
}
