using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace CalreTra.TcBaseData
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class EtherCATSlavePdoType
    {

        public PdoTypeIndex Index { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("Name")]
        public NameType[] Name { get; set; }

        public string Comment { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("Exclude")]
        public PdoTypeExclude[] Exclude { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("Entry")]
        public List<EtherCATSlavePdoEntryType> Entry { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("ExcludedSm")]
        public int[] ExcludedSm { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Fixed { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FixedSpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Mandatory { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MandatorySpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Virtual { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VirtualSpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Sm { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SmSpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Su { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SuSpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int PdoOrder { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PdoOrderSpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int OSFac { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OSFacSpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int OSMin { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OSMinSpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int OSMax { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OSMaxSpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int OSIndexInc { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OSIndexIncSpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool OverwrittenByModule { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OverwrittenByModuleSpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool DetectOversampling { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool SRA_Parameter { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SRA_ParameterSpecified { get; set; }

        internal XElement GetXElement(string name)
        {
            XElement xele = new XElement(name);
            #region set attribute
            if (this.Fixed)
            {
                xele.Add(new XAttribute("Fixed", this.Fixed));
            }
            if (this.Mandatory)
            {
                xele.Add(new XAttribute("Mandatory", this.Mandatory));
            }
            if (this.Virtual)
            {
                xele.Add(new XAttribute("Virtual", this.Virtual));
            }
            if (this.SmSpecified)
            {
                xele.Add(new XAttribute("Sm", this.Sm));
            }
            if (this.SuSpecified)
            {
                xele.Add(new XAttribute("Su", this.Su));
            }
            if (this.PdoOrderSpecified)
            {
                xele.Add(new XAttribute("PdoOrder", this.PdoOrder));
            }
            if (this.OSFacSpecified)
            {
                xele.Add(new XAttribute("OSFac", this.OSFac));
            }
            if (this.OSMinSpecified)
            {
                xele.Add(new XAttribute("OSMin", this.OSMin));
            }
            if (this.OSMaxSpecified)
            {
                xele.Add(new XAttribute("OSMax", this.OSMax));
            }
            if (this.OSIndexIncSpecified)
            {
                xele.Add(new XAttribute("OSIndexInc", this.OSIndexInc));
            }
            if (this.OverwrittenByModuleSpecified)
            {
                xele.Add(new XAttribute("OverwrittenByModule", this.OverwrittenByModule));
            }
            if (this.DetectOversampling)
            {
                xele.Add(new XAttribute("DetectOversampling", this.DetectOversampling));
            }
            if (SRA_ParameterSpecified)
            {
                xele.Add(new XAttribute("SRA_Parameter", this.SRA_Parameter));
            }
            #endregion
            #region set element
            if (this.Index != null)
            {
                xele.Add(this.Index.GetXElement("Index"));
            }
            if (Name != null)
            {
                foreach (NameType nt in Name)
                {
                    xele.Add(nt.GetXElement("Name"));
                }
            }
            if (!String.IsNullOrEmpty(this.Comment))
            {
                xele.Add(new XElement("Comment", this.Comment));
            }
            if (this.Exclude != null)
            {
                foreach (PdoTypeExclude pte in Exclude)
                {
                    if (pte != null)
                    {
                        xele.Add(pte.GetXElement("Exclude"));
                    }
                }
            }
            if (this.ExcludedSm != null)
            {
                foreach (int iSm in this.ExcludedSm)
                {
                    xele.Add(new XElement("ExcludedSm", iSm));
                }
            }
            if (Entry != null)
            {
                foreach (var pdo in Entry)
                {
                    //get rid of any entry that we've emptied out
                    if ((pdo.Index != null) && (Extra.ParseHexDecStringToInt(pdo.Index.Value) >= 0))
                    {
                        xele.Add(pdo.GetXElement("Entry"));
                    }
                }
            }
            #endregion
            return xele;
        }

        /// <summary>
        /// Deep copy of this PDO, including a copy of every member of
        /// <see cref="EtherCATSlavePdoType.Entry"/>.
        /// </summary>
        public EtherCATSlavePdoType Clone()
        {
            EtherCATSlavePdoType result = new EtherCATSlavePdoType();
            result.MandatorySpecified = this.MandatorySpecified;
            result.Mandatory = this.Mandatory;
            result.SmSpecified = this.SmSpecified;
            result.Sm = this.Sm;
            result.SuSpecified = this.SuSpecified;
            result.Su = this.Su;
            result.Fixed = this.Fixed;
            result.FixedSpecified = this.FixedSpecified;
            if (null != Index)
            {
                result.Index = this.Index.Clone();
            }
            if (null != this.Name  &&  0 < this.Name.Length)
            {
                result.Name = new NameType[this.Name.Length];
                for (int ix = 0; ix < this.Name.Length; ++ix)
                {
                    result.Name[ix] = this.Name[ix].Clone();
                }
            }
            if (null != this.Exclude  &&  0 < this.Exclude.Length)
            {
                result.Exclude = new PdoTypeExclude[this.Exclude.Length];
                for (int ix = 0; ix < this.Exclude.Length; ++ix)
                {
                    result.Exclude[ix] = this.Exclude[ix].Clone();
                }
            }
            result.ExcludedSm = this.ExcludedSm;
            if (this.Entry != null)
            {
                result.Entry = new List<EtherCATSlavePdoEntryType>();
                foreach (var entry in this.Entry)
                {
                    result.Entry.Add(entry.Clone());
                }
            }
            result.OSFac = this.OSFac;
            result.OSFacSpecified = this.OSFacSpecified;
            result.OSIndexInc = this.OSIndexInc;
            result.OSIndexIncSpecified = this.OSIndexIncSpecified;
            result.OSMax = this.OSMax;
            result.OSMaxSpecified = this.OSMaxSpecified;
            result.OSMin = this.OSMin;
            result.OSMinSpecified = this.OSMinSpecified;
            result.OverwrittenByModule = this.OverwrittenByModule;
            result.OverwrittenByModuleSpecified = this.OverwrittenByModuleSpecified;
            result.DetectOversampling = this.DetectOversampling;
            result.PdoOrder = this.PdoOrder;
            result.PdoOrderSpecified = this.PdoOrderSpecified;
            result.SRA_Parameter = this.SRA_Parameter;
            result.SRA_ParameterSpecified = this.SRA_ParameterSpecified;
            result.Virtual = this.Virtual;
            result.VirtualSpecified = this.VirtualSpecified;
            return result;
        }

        /// <summary>
        /// Deep-cope content from a <see cref="PdoType"/>
        /// </summary>
        public void CopeFrom(PdoType pdo)
        {
            if (pdo != null)
            {
                this.Entry = pdo.Entry != null ? new List<EtherCATSlavePdoEntryType>() : null;
                if (pdo.Entry != null)
                {
                    foreach (var entry in pdo.Entry)
                    {
                        var newEntry = new EtherCATSlavePdoEntryType();
                        newEntry.BitLen = entry.BitLen;
                        newEntry.Comment = entry.Comment;
                        newEntry.DataType = entry.DataType;
                        newEntry.Fixed = entry.Fixed;
                        newEntry.FixedSpecified = entry.FixedSpecified;
                        newEntry.Index = entry.Index.Clone();
                        if (entry.Name != null)
                        {
                            newEntry.Name = new NameType[entry.Name.Length];
                            for (int ix = 0; ix < entry.Name.Length; ++ix)
                            {
                                newEntry.Name[ix] = entry.Name[ix].Clone();
                            }
                        }
                        newEntry.Scaling = entry.Scaling != null ? entry.Scaling.Clone() : null;
                        newEntry.SubIndex = entry.SubIndex;

                        this.Entry.Add(newEntry);
                    }
                }
                this.Exclude = pdo.Exclude != null ? new PdoTypeExclude[pdo.Exclude.Length] : null;
                if (pdo.Exclude != null)
                {
                    for (int ix = 0; ix < pdo.Exclude.Length; ++ix)
                    {
                        this.Exclude[ix] = pdo.Exclude[ix].Clone();
                    }
                }
                this.ExcludedSm = pdo.ExcludedSm;
                this.Fixed = pdo.Fixed;
                this.FixedSpecified = pdo.FixedSpecified;
                this.Index = pdo.Index.Clone();
                this.Mandatory = pdo.Mandatory;
                this.MandatorySpecified = pdo.MandatorySpecified;
                this.Name = pdo.Name != null ? new NameType[pdo.Name.Length] : null;
                if (pdo.Name != null)
                {
                    for (int ix = 0; ix < pdo.Name.Length; ++ix)
                    {
                        this.Name[ix] = pdo.Name[ix].Clone();
                    }
                }
                this.OSFac = pdo.OSFac;
                this.OSFacSpecified = pdo.OSFacSpecified;
                this.OSIndexInc = pdo.OSIndexInc;
                this.OSIndexIncSpecified = pdo.OSIndexIncSpecified;
                this.OSMax = pdo.OSMax;
                this.OSMaxSpecified = pdo.OSMaxSpecified;
                this.OSMin = pdo.OSMin;
                this.OSMinSpecified = pdo.OSMinSpecified;
                this.OverwrittenByModule = pdo.OverwrittenByModule;
                this.OverwrittenByModuleSpecified = pdo.OverwrittenByModuleSpecified;
                this.PdoOrder = pdo.PdoOrder;
                this.PdoOrderSpecified = pdo.PdoOrderSpecified;
                this.Sm = pdo.Sm;
                this.SmSpecified = pdo.SmSpecified;
                this.Su = pdo.Su;
                this.SuSpecified = pdo.SuSpecified;
                this.SRA_Parameter = pdo.SRA_Parameter;
                this.SRA_ParameterSpecified = pdo.SRA_ParameterSpecified;
                this.Virtual = pdo.Virtual;
                this.VirtualSpecified = pdo.VirtualSpecified;
            }
        }
    }

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class EtherCATSlaveSlotModuleType
    {
        public string Name { get; set; }

        public string ModuleIdent { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("RxPdo")]
        public EtherCATSlavePdoType[] RxPdo { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("TxPdo")]
        public EtherCATSlavePdoType[] TxPdo { get; set; }

        internal XElement GetXElement(string eleName = "Module")
        {
            var xele = new XElement(eleName);

            if (!String.IsNullOrEmpty(Name))
            {
                xele.Add(new XElement("Name", Name));
            }

            if (!String.IsNullOrEmpty(ModuleIdent))
            {
                xele.Add(new XElement("ModuleIdent", ModuleIdent));
            }

            if (RxPdo != null)
            {
                foreach (var pdo in RxPdo)
                {
                    xele.Add(pdo.GetXElement("RxPdo"));
                }
            }

            if (TxPdo != null)
            {
                foreach (var pdo in TxPdo)
                {
                    xele.Add(pdo.GetXElement("TxPdo"));
                }
            }

            return xele;
        }

        internal EtherCATSlaveSlotModuleType Clone()
        {
            var module = new EtherCATSlaveSlotModuleType();
            module.ModuleIdent = this.ModuleIdent;
            module.Name = this.Name;
            if (RxPdo != null)
            {
                module.RxPdo = new EtherCATSlavePdoType[RxPdo.Length];
                for (int ix = 0; ix < RxPdo.Length; ++ix)
                {
                    module.RxPdo[ix] = RxPdo[ix].Clone();
                }
            }
            if (TxPdo != null)
            {
                module.TxPdo = new EtherCATSlavePdoType[TxPdo.Length];
                for (int ix = 0; ix < TxPdo.Length; ++ix)
                {
                    module.TxPdo[ix] = TxPdo[ix].Clone();
                }
            }
            return module;
        }
    }

    #region module
    [System.SerializableAttribute()]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class EtherCATSlaveSlot
    {

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string SlotGroup { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string MinInstances { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string MaxInstances { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string SlotPdoIncrement { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string SlotGroupPdoIncrement { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string SlotIndexIncrement { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string SlotGroupIndexIncrement { get; set; }

        [System.Xml.Serialization.XmlAttribute()]
        public int MdpChannel { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("Name")]
        public NameType[] Name { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("ModuleIdent")]
        public string[] ModuleIdent { get; set; }

        public EtherCATSlaveSlotModuleType Module { get; set; }

        public XElement GetXElement(string eleName = "Slot")
        {
            XElement ele = new XElement(eleName);
            if (!String.IsNullOrEmpty(SlotGroup))
            {
                ele.Add(new XAttribute("SlotGroup", SlotGroup));
            }
            if (!String.IsNullOrEmpty(MinInstances))
            {
                ele.Add(new XAttribute("MinInstances", MinInstances));
            }
            if (!String.IsNullOrEmpty(MaxInstances))
            {
                ele.Add(new XAttribute("MaxInstances", MaxInstances));
            }
            if (!String.IsNullOrEmpty(SlotPdoIncrement))
            {
                ele.Add(new XAttribute("SlotPdoIncrement", SlotPdoIncrement));
            }
            if (!String.IsNullOrEmpty(SlotGroupPdoIncrement))
            {
                ele.Add(new XAttribute("SlotGroupPdoIncrement", SlotGroupPdoIncrement));
            }
            if (!String.IsNullOrEmpty(SlotIndexIncrement))
            {
                ele.Add(new XAttribute("SlotIndexIncrement", SlotIndexIncrement));
            }
            if (!String.IsNullOrEmpty(SlotGroupIndexIncrement))
            {
                ele.Add(new XAttribute("SlotGroupIndexIncrement", SlotGroupIndexIncrement));
            }

            ele.Add(new XAttribute("MdpChannel", MdpChannel));

            if (Name != null)
            {
                foreach (NameType nt in Name)
                {
                    ele.Add(nt.GetXElement("Name"));
                }
            }
            if (ModuleIdent != null && ModuleIdent.Length > 0)
            {
                foreach (var item in ModuleIdent)
                {
                    if (!String.IsNullOrEmpty(item))
                    {
                        ele.Add(new XElement("ModuleIdent", item));
                    }
                }
            }
            if (this.Module != null)
            {
                ele.Add(this.Module.GetXElement("Module"));
            }
            return ele;
        }

        public EtherCATSlaveSlot Clone()
        {
            var result = new EtherCATSlaveSlot();
            result.MaxInstances = this.MaxInstances;
            result.MdpChannel = this.MdpChannel;
            result.MinInstances = this.MinInstances;

            if (this.Module != null)
            {
                result.Module = this.Module.Clone();
            }
            if (this.ModuleIdent != null)
            {
                result.ModuleIdent = new string[this.ModuleIdent.Length];
                for (int ix = 0; ix < this.ModuleIdent.Length; ++ix)
                {
                    result.ModuleIdent[ix] = this.ModuleIdent[ix];
                }
            }
            if (this.Name != null)
            {
                result.Name = new NameType[this.Name.Length];
                for (int ix = 0; ix < this.Name.Length; ++ix)
                {
                    result.Name[ix] = this.Name[ix].Clone();
                }
            }
            result.SlotGroup = this.SlotGroup;
            result.SlotGroupIndexIncrement = this.SlotGroupIndexIncrement;
            result.SlotGroupPdoIncrement = this.SlotGroupPdoIncrement;
            result.SlotIndexIncrement = this.SlotIndexIncrement;
            result.SlotPdoIncrement = this.SlotPdoIncrement;
            return result;
        }
    }
    #endregion

    #region channel
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class EtherCATSlavePreviousPort
    {

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Selected;

        [Browsable(false)]
        [XmlIgnore]
        public string Label { get; set; }

        [ReadOnly(true)]
        public string Port { get; set; }

        [ReadOnly(true)]
        public int PhysAddr { get; set; }

        [ReadOnly(true)]
        public int? Esc {get; set;}

        public void WriteXml(System.Xml.XmlWriter writer, string ownElementName)
        {
            if (null != writer)
            {
                writer.WriteStartElement(ownElementName);
                if (true == this.Selected)
                {
                    writer.WriteAttributeString("Selected", System.Xml.XmlConvert.ToString(this.Selected));
                }
                if (!String.IsNullOrEmpty(this.Port))
                {
                    writer.WriteElementString("Port", Port);
                }
                writer.WriteElementString("PhysAddr", this.PhysAddr.ToString());
                if (this.Esc.HasValue)
                {
                    writer.WriteElementString("Esc", this.Esc.ToString());
                }
                writer.WriteEndElement();
            }
        }

        public void ReadXml(XElement xeleThis)
        {
            if (null != xeleThis)
            {
                var xattrSelected = xeleThis.Attribute("Selected");
                if (xattrSelected != null)
                {
                    this.Selected = XmlConvert.ToBoolean(xattrSelected.Value);
                }
                var xeleThisSelected = xeleThis.Element("Port");
                if (null != xeleThisSelected)
                {
                    this.Port = xeleThisSelected.Value;
                }
                var xele = xeleThis.Element("PhysAddr");
                if (null != xele)
                {
                    this.PhysAddr = XmlConvert.ToInt32(xele.Value);
                }
                xele = xeleThis.Element("Esc");
                if (null != xele)
                {
                    this.Esc = XmlConvert.ToInt32(xele.Value);
                }
            }
        }

        public EtherCATSlavePreviousPort Clone()
        {
            return (EtherCATSlavePreviousPort)this.MemberwiseClone();
        }

        public override string ToString()
        {
            var sb = new System.Text.StringBuilder();
            sb.AppendFormat("PhysAddr={0}", this.PhysAddr);
            if (Esc.HasValue)
            {
                if (Esc.Value > 0)
                {
                    if (sb.Length > 0)
                        sb.Append(";");
                    sb.AppendFormat("ESC {0}", Esc.Value);
                }
            }
            if (!String.IsNullOrEmpty(Port))
            {
                if (sb.Length > 0)
                    sb.Append(";");
                sb.AppendFormat("Port={0}", Port);
            }
            return sb.ToString();
        }
    }
    #endregion
}
