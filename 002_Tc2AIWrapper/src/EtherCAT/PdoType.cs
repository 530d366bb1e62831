using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Tc2AIWrapper.EtherCAT
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class PdoType
    {

        /// <remarks/>
        public PdoTypeIndex Index;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Name")]
        public List<NameType> Name;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Exclude")]
        public List<PdoTypeExclude> Exclude;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Entry")]
        public List<PdoTypeEntry> Entry;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Fixed;

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FixedSpecified;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Mandatory;

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MandatorySpecified;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Sm;

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SmSpecified;

        public bool HasName(string targetName)
        {
            if (this.Name == null)
            {
                return false;
            }
            foreach (NameType pdoName in this.Name)
            {
                if (pdoName.Value == targetName)
                {
                    return true;
                }
            }
            return false;
        }

        public PdoTypeEntry FindEntry(string index, string subIndex)
        {
            if (this.Entry == null)
            {
                return null;
            }
            foreach (PdoTypeEntry entry in this.Entry)
            {
                if (entry.Index != null && index != null)
                {
                    if (MyExtensions.ParseHexDecStringToInt(entry.Index.Value) == MyExtensions.ParseHexDecStringToInt(index))
                    {
                        if (subIndex != null)
                        {
                            if (MyExtensions.ParseHexDecStringToInt(entry.SubIndex) != MyExtensions.ParseHexDecStringToInt(subIndex))
                            {
                                continue;
                            }
                            else
                            {
                                return entry;
                            }
                        }
                        else
                        {
                            if (entry.SubIndex == null || MyExtensions.ParseHexDecStringToInt(entry.SubIndex) == 0)
                            {
                                return entry;
                            }
                        }
                    }
                }
            }
            return null;
        }
        //	<Entry>
        //    <Index>#x1000</Index>
        //    <SubIndex>1</SubIndex>
        //    <BitLen>1</BitLen>
        //    <Name>Useful bit</Name>
        //    <DataType>BOOL</DataType>
        //    </Entry>
        public PdoTypeEntry FindEntry(string entryName)
        {
            if (this.Entry == null)
            {
                return null;
            }
            foreach (PdoTypeEntry entry in this.Entry)
            {
                if (entry.Name == null)
                {
                    continue;
                }
                foreach (NameType entryNameItem in entry.Name)
                {
                    if (entryNameItem.Value == entryName)
                    {
                        return entry;
                    }
                }
            }
            return null;
        }

        internal void ReadXml(XElement pdoEle)
        {
            XElement indexEle = pdoEle.Element("Index");
            if (indexEle != null)
            {
                this.Index = new PdoTypeIndex();
                this.Index.ReadXml(indexEle);
            }
            IEnumerable<XElement> nameEles = pdoEle.Elements("Name");
            if (nameEles.Count() > 0)
            {
                this.Name = new List<NameType>();
                foreach (XElement nameEle in nameEles)
                {
                    NameType name = new NameType();
                    name.ReadXml(nameEle);
                    this.Name.Add(name);
                }
            }
            IEnumerable<XElement> excludeEles = pdoEle.Elements("Exclude");
            if (excludeEles.Count() > 0)
            {
                this.Exclude = new List<PdoTypeExclude>();
                foreach (XElement excludeEle in excludeEles)
                {
                    PdoTypeExclude exclude = new PdoTypeExclude();
                    exclude.ReadXml(excludeEle);
                    this.Exclude.Add(exclude);
                }
            }
            IEnumerable<XElement> entryEles = pdoEle.Elements("Entry");
            if (entryEles.Count() > 0)
            {
                this.Entry = new List<PdoTypeEntry>();
                foreach (XElement entryEle in entryEles)
                {
                    PdoTypeEntry entry = new PdoTypeEntry();
                    entry.ReadXml(entryEle);
                    this.Entry.Add(entry);
                }
            }
            XAttribute fixedAttr = pdoEle.Attribute("Fixed");
            if (fixedAttr != null)
            {
                this.Fixed = MyExtensions.ParseStringToBool(fixedAttr.Value);
                this.FixedSpecified = true;
            }
            XAttribute smAttr = pdoEle.Attribute("Sm");
            if (smAttr != null)
            {
                this.Sm = int.Parse(smAttr.Value);
                this.SmSpecified = true;
            }
            XAttribute mandatoryAttr = pdoEle.Attribute("Mandatory");
            if (mandatoryAttr != null)
            {
                this.Mandatory = MyExtensions.ParseStringToBool(mandatoryAttr.Value);
                this.MandatorySpecified = true;
            }
        }
    }
}
