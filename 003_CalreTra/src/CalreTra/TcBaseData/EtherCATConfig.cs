using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace CalreTra.TcBaseData
{
    /// <summary>Root of an EtherCAT network information (ENI) file.</summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class EtherCATConfig
    {
        /// <remarks/>
        [XmlAttribute()]
        public string Version { get; set; }

        /// <remarks/>
        public EtherCATConfigConfig Config { get; set; }
    }

    /// <summary>
    /// A slave of the network: its identity and address, process data, mailbox, init commands
    /// and the port of the slave before it.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class EtherCATSlaveType
    {
        /// <remarks/>
        public EtherCATSlaveInfoType Info { get; set; }

        /// <remarks/>
        public EtherCATSlaveProcessData ProcessData { get; set; }

        /// <remarks/>
        public EtherCATSlaveMailbox Mailbox { get; set; }

        /// <remarks/>
        [XmlArrayItem("InitCmd", IsNullable = false)]
        public ECatCmdType[] InitCmds { get; set; }

        /// <remarks/>
        [XmlElement("PreviousPort")]
        public EtherCATSlavePreviousPort[] PreviousPort { get; set; }

        /// <summary>
        /// The previous port marked as selected; a single previous port is the selected one.
        /// Null for a slave that follows the master directly.
        /// </summary>
        [XmlIgnore()]
        public EtherCATSlavePreviousPort SelectedPreviousPort
        {
            get
            {
                if (this.PreviousPort == null || this.PreviousPort.Length == 0)
                    return null;
                return this.PreviousPort.FirstOrDefault(p => p.Selected) ?? (this.PreviousPort.Length == 1 ? this.PreviousPort[0] : null);
            }
        }

        /// <summary>Path of the device description (ESI) file of the slave.</summary>
        public string EsiFile { get; set; }

        /// <summary>Path of the compatibility description (SCI) file of the slave.</summary>
        public string SciFile { get; set; }

        /// <remarks/>
        [XmlArrayItem("Slot", IsNullable = false)]
        public EtherCATSlaveSlot[] Slots { get; set; }

        /// <remarks/>
        public EtherCATSlaveDC DC { get; set; }

        /// <remarks/>
        public EtherCATSlaveSyncUnits SyncUnits { get; set; }
    }

    /// <summary>Distributed clock cycle times of a slave, in ns.</summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class EtherCATSlaveDC
    {
        /// <remarks/>
        public int CycleTime0 { get; set; }

        /// <remarks/>
        public int CycleTime1 { get; set; }
    }

    /// <summary>The sync units of a slave.</summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class EtherCATSlaveSyncUnits
    {
        /// <remarks/>
        [XmlElement("SyncUnit")]
        public EtherCATSlaveSyncUnit[] SyncUnit { get; set; }
    }

    /// <summary>A sync unit of a slave and the task it is assigned to.</summary>
    [System.SerializableAttribute()]
    public class EtherCATSlaveSyncUnit
    {
        /// <remarks/>
        [XmlAttribute()]
        public string SuTask { get; set; }

        /// <remarks/>
        [XmlText()]
        public string Value { get; set; }
    }

    /// <summary>Identity and address of a slave.</summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class EtherCATSlaveInfoType
    {
        /// <remarks/>
        public string Name { get; set; }

        /// <remarks/>
        public int PhysAddr { get; set; }

        /// <remarks/>
        public int AutoIncAddr { get; set; }

        /// <summary>One letter per port: Y or K for the physical layer, blank when not used.</summary>
        public string Physics { get; set; }

        /// <remarks/>
        public int VendorId { get; set; }

        /// <remarks/>
        public int ProductCode { get; set; }

        /// <remarks/>
        public int RevisionNo { get; set; }

        /// <remarks/>
        public int SerialNo { get; set; }

        /// <summary>The type name, such as "EL1004-0000-0018".</summary>
        public string ProductRevision { get; set; }

        /// <remarks/>
        public string Type { get; set; }

        /// <remarks/>
        public EtherCATSlaveInfoType Clone()
        {
            return (EtherCATSlaveInfoType)this.MemberwiseClone();
        }

        /// <summary>Writes the info as an element with the given name.</summary>
        public void WriteXml(XmlWriter writer, string ownElementName)
        {
            if (writer != null)
            {
                writer.WriteStartElement(ownElementName);
                if (!string.IsNullOrEmpty(this.Name))
                    writer.WriteElementString("Name", this.Name);
                writer.WriteElementString("PhysAddr", XmlConvert.ToString(this.PhysAddr));
                writer.WriteElementString("AutoIncAddr", XmlConvert.ToString(this.AutoIncAddr));
                if (!string.IsNullOrEmpty(this.Physics))
                    writer.WriteElementString("Physics", this.Physics);
                writer.WriteElementString("VendorId", XmlConvert.ToString(this.VendorId));
                writer.WriteElementString("ProductCode", XmlConvert.ToString(this.ProductCode));
                writer.WriteElementString("RevisionNo", XmlConvert.ToString(this.RevisionNo));
                writer.WriteElementString("SerialNo", XmlConvert.ToString(this.SerialNo));
                if (!string.IsNullOrEmpty(this.ProductRevision))
                    writer.WriteElementString("ProductRevision", this.ProductRevision);
                writer.WriteEndElement();
            }
        }

        /// <summary>Reads the info from an element written by <see cref="WriteXml"/>.</summary>
        public void ReadXml(XElement xeleThis)
        {
            if (xeleThis != null)
            {
                this.Name = (string)xeleThis.Element("Name");
                this.PhysAddr = (int?)xeleThis.Element("PhysAddr") ?? 0;
                this.AutoIncAddr = (int?)xeleThis.Element("AutoIncAddr") ?? 0;
                this.Physics = (string)xeleThis.Element("Physics");
                this.VendorId = (int?)xeleThis.Element("VendorId") ?? 0;
                this.ProductCode = (int?)xeleThis.Element("ProductCode") ?? 0;
                this.RevisionNo = (int?)xeleThis.Element("RevisionNo") ?? 0;
                this.SerialNo = (int?)xeleThis.Element("SerialNo") ?? 0;
                this.ProductRevision = (string)xeleThis.Element("ProductRevision");
            }
        }
    }

    /// <summary>The bit range of a slave's process data in a cyclic frame.</summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class EtherCATSlaveProcessDataSendRecv
    {
        /// <remarks/>
        public int BitStart { get; set; }

        /// <remarks/>
        public int BitLength { get; set; }

        /// <remarks/>
        public XElement GetXElement(string eleName)
        {
            return new XElement(eleName, new XElement("BitStart", this.BitStart), new XElement("BitLength", this.BitLength));
        }
    }

    /// <summary>A cyclic task of the master and the frames it sends.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class EtherCATConfigCyclic
    {
        /// <remarks/>
        public string Comment { get; set; }

        /// <summary>Cycle time in µs.</summary>
        public int CycleTime { get; set; }

        /// <remarks/>
        [XmlElement("Frame")]
        public EtherCATConfigCyclicFrame[] Frame { get; set; }
    }

    /// <summary>A frame of a cyclic task: its commands.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class EtherCATConfigCyclicFrame
    {
        /// <remarks/>
        [XmlElement("Cmd")]
        public ECatCmdType[] Cmd { get; set; }
    }

    /// <summary>The process image of the master: its input and output areas.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class EtherCATConfigProcessImage
    {
        /// <remarks/>
        public EtherCATConfigProcessImageArea Inputs { get; set; }

        /// <remarks/>
        public EtherCATConfigProcessImageArea Outputs { get; set; }
    }

    /// <summary>An area of the process image: its size and variables.</summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class EtherCATConfigProcessImageArea
    {
        /// <remarks/>
        public int ByteSize { get; set; }

        /// <remarks/>
        [XmlElement("Variable")]
        public VariableType[] Variable { get; set; }
    }

    /// <summary>The mailbox state area of the master.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class EtherCATConfigMasterMailboxStates
    {
        /// <summary>The area's elements, kept as they are.</summary>
        [XmlAnyElement()]
        public XmlElement[] Any { get; set; }
    }

    /// <summary>The Ethernet over EtherCAT settings of the master.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class EtherCATConfigMasterEoE
    {
        /// <summary>The settings' elements, kept as they are.</summary>
        [XmlAnyElement()]
        public XmlElement[] Any { get; set; }
    }
}
