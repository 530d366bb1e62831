using System.Xml.Serialization;

namespace CalreTra.TcBaseData
{
    /// <summary>
    /// Root of an EtherCAT slave information (ESI) file: the vendor and the description of its
    /// groups and devices.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class EtherCATInfo
    {
        /// <remarks/>
        [XmlAttribute()]
        public string Version { get; set; }

        /// <remarks/>
        [XmlElement("InfoReference")]
        public string[] InfoReference { get; set; }

        /// <remarks/>
        public VendorType Vendor { get; set; }

        /// <remarks/>
        public EtherCATInfoDescriptions Descriptions { get; set; }
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class EtherCATInfoDescriptions
    {
        /// <remarks/>
        [XmlArrayItem("Group", IsNullable = false)]
        public EtherCATInfoDescriptionsGroup[] Groups { get; set; }

        /// <remarks/>
        [XmlArrayItem("Device", IsNullable = false)]
        public EtherCATInfoDescriptionsDevice[] Devices { get; set; }

        /// <remarks/>
        [XmlArrayItem("Module", IsNullable = false)]
        public EtherCATModuleType[] Modules { get; set; }
    }

    /// <summary>A group of devices of the description, shown as one folder.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class EtherCATInfoDescriptionsGroup
    {
        /// <remarks/>
        [XmlAttribute()]
        public int SortOrder { get; set; }

        /// <remarks/>
        public string Type { get; set; }

        /// <remarks/>
        public string ParentGroup { get; set; }

        /// <remarks/>
        [XmlElement("Name")]
        public NameType[] Name { get; set; }

        /// <remarks/>
        [XmlElement("Comment")]
        public NameType[] Comment { get; set; }
    }

    /// <summary>A device of an ESI file.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class EtherCATInfoDescriptionsDevice : DeviceType
    {
    }

    /// <summary>
    /// The description of an EtherCAT slave: its identity, names, process data, sync managers,
    /// mailbox, distributed clocks and slots.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DeviceType
    {
        /// <remarks/>
        [XmlAttribute()]
        public string Physics { get; set; }

        /// <remarks/>
        public DeviceTypeType Type { get; set; }

        /// <remarks/>
        [XmlElement("HideType")]
        public DeviceTypeHideType[] HideType { get; set; }

        /// <remarks/>
        [XmlElement("SubDevice")]
        public DeviceTypeSubDevice[] SubDevice { get; set; }

        /// <remarks/>
        [XmlElement("Name")]
        public NameType[] Name { get; set; }

        /// <remarks/>
        [XmlElement("Comment")]
        public NameType[] Comment { get; set; }

        /// <remarks/>
        public InfoType Info { get; set; }

        /// <remarks/>
        public string GroupType { get; set; }

        /// <remarks/>
        [XmlElement("Profile")]
        public DeviceTypeProfile[] Profile { get; set; }

        /// <remarks/>
        [XmlElement("Fmmu")]
        public DeviceTypeFmmu[] Fmmu { get; set; }

        /// <remarks/>
        [XmlElement("Sm")]
        public DeviceTypeSM[] Sm { get; set; }

        /// <remarks/>
        [XmlElement("Su")]
        public DeviceTypeSU[] Su { get; set; }

        /// <remarks/>
        [XmlElement("RxPdo")]
        public PdoType[] RxPdo { get; set; }

        /// <remarks/>
        [XmlElement("TxPdo")]
        public PdoType[] TxPdo { get; set; }

        /// <remarks/>
        public DeviceTypeMailbox Mailbox { get; set; }

        /// <remarks/>
        public DeviceTypeDC Dc { get; set; }

        /// <remarks/>
        public DeviceTypeSlots Slots { get; set; }

        /// <summary>The compatibility description (SCI) part, set when the file describes a configured device.</summary>
        public DeviceTypeSci Sci { get; set; }

        /// <remarks/>
        public VendorSpecificType VendorSpecific { get; set; }
    }

    /// <summary>A type (product code and revision) that this device hides in the catalog.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class DeviceTypeHideType
    {
        /// <remarks/>
        [XmlAttribute()]
        public string ProductCode { get; set; }

        /// <remarks/>
        [XmlAttribute()]
        public string RevisionNo { get; set; }

        /// <remarks/>
        [XmlAttribute()]
        public string ModuleIdent { get; set; }

        /// <remarks/>
        [XmlText()]
        public string Value { get; set; }

        /// <remarks/>
        public DeviceTypeHideType Clone()
        {
            return (DeviceTypeHideType)MemberwiseClone();
        }
    }

    /// <summary>A profile of a device (CiA profile number, channels, dictionary, diagnosis).</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class DeviceTypeProfile : ProfileType
    {
    }

    /// <summary>Electrical and timing information of a device, with its ports.</summary>
    [System.SerializableAttribute()]
    public class InfoType
    {
        /// <remarks/>
        [XmlElement("Port")]
        public InfoTypePort[] Port { get; set; }

        /// <remarks/>
        public VendorSpecificType VendorSpecific { get; set; }
    }

    /// <summary>Who created a compatibility description, and its target specific settings.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class DeviceTypeSci
    {
        /// <remarks/>
        public DeviceTypeSciCreatedBy CreatedBy { get; set; }

        /// <remarks/>
        public DeviceTypeSciTargetSpecific TargetSpecific { get; set; }
    }

    /// <summary>A physical port of a device.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class InfoTypePort
    {
        /// <remarks/>
        public string Type { get; set; }

        /// <remarks/>
        public string Connection { get; set; }

        /// <remarks/>
        public string Label { get; set; }
    }

    /// <summary>The slots of a modular device and the groups they belong to.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class DeviceTypeSlots
    {
        /// <remarks/>
        [XmlAttribute()]
        public string SlotPdoIncrement { get; set; }

        /// <remarks/>
        [XmlAttribute()]
        public string SlotIndexIncrement { get; set; }

        /// <remarks/>
        [XmlAttribute()]
        public string SlotGroupIndexIncrement { get; set; }

        /// <remarks/>
        [XmlElement("Slot")]
        public SlotType[] Slot { get; set; }

        /// <remarks/>
        [XmlElement("SlotGroupData")]
        public DeviceTypeSlotsSlotGroupData[] SlotGroupData { get; set; }
    }

    /// <summary>Name and number of a slot group.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class DeviceTypeSlotsSlotGroupData
    {
        /// <remarks/>
        [XmlAttribute()]
        public string SlotGroup { get; set; }

        /// <remarks/>
        [XmlElement("Name")]
        public NameType[] Name { get; set; }
    }

    /// <summary>A slot of a modular device and the modules that it takes.</summary>
    [System.SerializableAttribute()]
    public class SlotType
    {
        /// <remarks/>
        [XmlAttribute()]
        public string MinInstances { get; set; }

        /// <remarks/>
        [XmlAttribute()]
        public string MaxInstances { get; set; }

        /// <remarks/>
        [XmlAttribute()]
        public string SlotGroup { get; set; }

        /// <remarks/>
        [XmlAttribute()]
        public string SlotPdoIncrement { get; set; }

        /// <remarks/>
        [XmlAttribute()]
        public string SlotIndexIncrement { get; set; }

        /// <remarks/>
        [XmlAttribute()]
        public string SlotGroupPdoIncrement { get; set; }

        /// <remarks/>
        [XmlAttribute()]
        public string SlotGroupIndexIncrement { get; set; }

        /// <remarks/>
        [XmlElement("Name")]
        public NameType[] Name { get; set; }

        /// <remarks/>
        [XmlElement("ModuleClass", typeof(SlotTypeModuleClass))]
        [XmlElement("ModuleIdent", typeof(SlotTypeModuleIdent))]
        public object[] ModuleItems { get; set; }
    }

    /// <summary>A module class that a slot takes.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class SlotTypeModuleClass
    {
        /// <remarks/>
        [XmlAttribute()]
        public string Class { get; set; }

        /// <remarks/>
        [XmlAttribute()]
        public bool Default { get; set; }
    }

    /// <summary>A module ident that a slot takes.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class SlotTypeModuleIdent
    {
        /// <remarks/>
        [XmlAttribute()]
        public bool Default { get; set; }

        /// <remarks/>
        [XmlText()]
        public string Value { get; set; }
    }

    /// <summary>Identity of a module: its ident and class.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class ModuleTypeType
    {
        /// <remarks/>
        [XmlAttribute()]
        public string ModuleIdent { get; set; }

        /// <remarks/>
        [XmlAttribute()]
        public string ModuleClass { get; set; }

        /// <remarks/>
        [XmlText()]
        public string Value { get; set; }

        /// <remarks/>
        internal System.Xml.Linq.XElement GetXElement(string eleName = "Type")
        {
            var ret = new System.Xml.Linq.XElement(eleName, this.Value);
            if (!string.IsNullOrEmpty(this.ModuleIdent))
                ret.Add(new System.Xml.Linq.XAttribute("ModuleIdent", this.ModuleIdent));
            if (!string.IsNullOrEmpty(this.ModuleClass))
                ret.Add(new System.Xml.Linq.XAttribute("ModuleClass", this.ModuleClass));
            return ret;
        }
    }

    /// <summary>Mailbox of a module: its CoE init commands.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class ModuleTypeMailbox
    {
        /// <remarks/>
        public ModuleTypeMailboxCoE CoE { get; set; }
    }

    /// <summary>File access over EtherCAT of a device's mailbox.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class DeviceTypeMailboxFoE
    {
    }

    /// <summary>Vendor specific protocol over EtherCAT of a device's mailbox.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class DeviceTypeMailboxVoE
    {
    }

    /// <summary>SYNC0 cycle time of a DC operation mode.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class DeviceTypeDCOpModeCycleTimeSync0
    {
        /// <remarks/>
        [XmlAttribute()]
        public int Factor { get; set; }

        /// <remarks/>
        [XmlText()]
        public int Value { get; set; }
    }

    /// <summary>SYNC1 cycle time of a DC operation mode.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class DeviceTypeDCOpModeCycleTimeSync1
    {
        /// <remarks/>
        [XmlAttribute()]
        public int Factor { get; set; }

        /// <remarks/>
        [XmlText()]
        public int Value { get; set; }
    }

    /// <summary>A sync manager of a DC operation mode and its PDOs.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class DeviceTypeDCOpModeSM
    {
        /// <remarks/>
        [XmlAttribute()]
        public int No { get; set; }

        /// <remarks/>
        [XmlElement("Pdo")]
        public string[] Pdo { get; set; }
    }

    /// <summary>The tool that created a compatibility description.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class DeviceTypeSciCreatedByTool
    {
        /// <remarks/>
        [XmlAttribute()]
        public string Version { get; set; }

        /// <remarks/>
        [XmlText()]
        public string Value { get; set; }
    }

    /// <summary>AoE net id of a compatibility description.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class DeviceTypeSciTargetSpecificAoeNetId
    {
        /// <remarks/>
        [XmlText()]
        public string Value { get; set; }
    }

    /// <summary>EoE MAC and IP address of a compatibility description.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class DeviceTypeSciTargetSpecificEoeMacIp
    {
        /// <remarks/>
        [XmlText()]
        public string Value { get; set; }
    }

    /// <summary>DC cycle time of a compatibility description.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class DeviceTypeSciTargetSpecificDcCycleTime
    {
        /// <remarks/>
        [XmlText()]
        public string Value { get; set; }
    }

    /// <summary>Root of a device dictionary file.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class EtherCATDict
    {
        /// <remarks/>
        public DictionaryType Dictionary { get; set; }
    }

    /// <summary>Root of a device diagnosis file.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class EtherCATDiag
    {
        /// <remarks/>
        public DiagnosticsType DiagMessages { get; set; }
    }

    /// <summary>Root of a module description file.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class EtherCATModule
    {
        /// <remarks/>
        public VendorType Vendor { get; set; }

        /// <remarks/>
        [XmlArrayItem("Module", IsNullable = false)]
        public EtherCATModuleType[] Modules { get; set; }
    }

    /// <summary>A module of a module description file.</summary>
    [System.SerializableAttribute()]
    public class EtherCATModuleType : ModuleType
    {
        /// <summary>CRC32 of the module's process data, when the module carries one.</summary>
        public string Crc32 { get; set; }
    }
}
