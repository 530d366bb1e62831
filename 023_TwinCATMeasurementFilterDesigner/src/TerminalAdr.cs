/*
 * Holds a terminal's name, EtherCAT address and master AmsNetId. parseXmlFile reads an XML
 * document forward and, for each EtherCAT element whose Desc is "EL3751" or "ELM3704", creates an
 * entry from that element's EtherCatAddr attribute plus the latest Name text and Device AmsNetId
 * read before it.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace TwinCAT.Measurement.FilterDesigner
{
    public class TerminalAdr
    {
        private string name;
        private int etherCATAddr;
        private string etherCATMasterNetId;

        

        public TerminalAdr(string name, int etherCATAddr, String etherCATMasterNetId)
        {
            this.name = name;
            this.etherCATAddr = etherCATAddr;
            this.etherCATMasterNetId = etherCATMasterNetId;
        }
        public TerminalAdr()
        {
            
        }

        public string Name
        {
            set { name = value; }
            get { return name; }
        }
        
        public int EtherCATAddr
        {
            set 
            {
                    etherCATAddr = value; 
            }
            get { return etherCATAddr; }
        }

        public string EtherCATMasterNetId
        {
            set { etherCATMasterNetId = value; }
            get { return etherCATMasterNetId; }
        }

        /// <summary>
        /// Uses none of the instance's fields. Name and AmsNetId persist across elements until
        /// overwritten, so an EtherCAT element gets an empty string or the previous value when none
        /// came before it.
        /// </summary>
        public List<TerminalAdr> parseXmlFile(XmlReader xmlReader)
        {
            List<TerminalAdr> filterL = new List<TerminalAdr>();

            string terminalName = string.Empty;
            string amsNewId = string.Empty;

            while (xmlReader.Read())
            {
                if ((xmlReader.NodeType == XmlNodeType.Element) && (xmlReader.Name == "Name"))
                {
                    // ReadElementContentAsString moves the reader past the element's end tag, so
                    // the checks below examine the following node in the same pass.
                    terminalName = xmlReader.ReadElementContentAsString();
                }

                if ((xmlReader.NodeType == XmlNodeType.Element) && (xmlReader.Name == "Device"))
                {
                    if (xmlReader.HasAttributes && (xmlReader.GetAttribute("AmsNetId") != null))
                    {
                        amsNewId = xmlReader.GetAttribute("AmsNetId");
                        
                    }
                }
                if ((xmlReader.NodeType == XmlNodeType.Element) && (xmlReader.Name == "EtherCAT"))
                {
                    if (xmlReader.HasAttributes && (xmlReader.GetAttribute("Desc") != null))
                    {
                        // The Desc match is exact and case-sensitive.
                        if (xmlReader.GetAttribute("Desc").Equals("EL3751"))
                        {
                            // Int32.Parse throws when EtherCatAddr is missing or not a decimal
                            // number, which ends the whole parse.
                            filterL.Add(new TerminalAdr(terminalName, Int32.Parse(xmlReader.GetAttribute("EtherCatAddr")),amsNewId));
                        }
                        else if (xmlReader.GetAttribute("Desc").Equals("ELM3704"))
                        {
                            filterL.Add(new TerminalAdr(terminalName, Int32.Parse(xmlReader.GetAttribute("EtherCatAddr")), amsNewId));
                        }
                    }
                }
            }
            return filterL;

        }
    }
}
