using System.Xml.Serialization;

namespace CalreTra.TcBaseData
{
    // Item definitions of the System Manager tree-item XML (TreeItem) that the TreeItem class
    // names: boxes, EtherCAT slaves, tasks, PLC projects, routes, CNC axes and files.

    /// <summary>A box (bus coupler or slave) item.</summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class BoxDefType
    {
        /// <remarks/>
        public BoxDefTypeProfibusSlave ProfibusSlave { get; set; }
    }

    /// <summary>The Profibus part of a box item.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class BoxDefTypeProfibusSlave
    {
        /// <remarks/>
        public string ModelName { get; set; }
    }

    /// <summary>The EtherCAT part of a box item: the slave as in the network information, its AMS address and the axes linked to its channels.</summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class EtherCATType
    {
        /// <remarks/>
        public EtherCATSlaveType Slave { get; set; }

        /// <remarks/>
        public AmsAddressType AmsAddress { get; set; }

        /// <remarks/>
        [XmlElement("LinkedAxis")]
        public EtherCATTypeLinkedAxis[] LinkedAxis { get; set; }
    }

    /// <summary>The path of the axis linked to a channel of an EtherCAT slave.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class EtherCATTypeLinkedAxis
    {
        /// <remarks/>
        [XmlAttribute()]
        public int Chn { get; set; }

        /// <remarks/>
        [XmlText()]
        public string Value { get; set; }
    }

    /// <summary>A task item.</summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class TaskDefType
    {
        /// <remarks/>
        public int AmsPort { get; set; }

        /// <remarks/>
        public int Priority { get; set; }

        /// <remarks/>
        public int CycleTime { get; set; }
    }

    /// <summary>The routes of a project.</summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class RoutePrjType
    {
        /// <remarks/>
        public RoutePrjTypeStaticRoutes StaticRoutes { get; set; }

        /// <remarks/>
        public RoutePrjTypeProjectRoutes ProjectRoutes { get; set; }

        /// <remarks/>
        public RoutePrjTypeAddRoute AddRoute { get; set; }

        /// <remarks/>
        public RoutePrjTypeAddProjectRoute AddProjectRoute { get; set; }
    }

    /// <summary>A list of routes.</summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class RouteCollectionType
    {
        /// <summary>The item's elements, kept as they are.</summary>
        [XmlAnyElement()]
        public System.Xml.XmlElement[] Any { get; set; }
    }

    /// <summary>A real-time settings item.</summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class RTimeSetDefType
    {
        /// <summary>The item's elements, kept as they are.</summary>
        [XmlAnyElement()]
        public System.Xml.XmlElement[] Any { get; set; }
    }

    /// <summary>A PLC project (IEC) item.</summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class PlcIecProjectDefType
    {
        /// <summary>The item's elements, kept as they are.</summary>
        [XmlAnyElement()]
        public System.Xml.XmlElement[] Any { get; set; }
    }

    /// <summary>A PLC library item.</summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class PlcLibDefType
    {
        /// <summary>The item's elements, kept as they are.</summary>
        [XmlAnyElement()]
        public System.Xml.XmlElement[] Any { get; set; }
    }

    /// <summary>A PLC project item.</summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class PlcProjectDefType
    {
        /// <summary>The item's elements, kept as they are.</summary>
        [XmlAnyElement()]
        public System.Xml.XmlElement[] Any { get; set; }
    }

    /// <summary>The language of a POU item.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class PlcPouDefTypeIECLanguage
    {
        /// <remarks/>
        [XmlAttribute()]
        public accessAttr access { get; set; }

        /// <remarks/>
        [XmlText()]
        public string Value { get; set; }
    }

    /// <summary>The declaration part of a POU item.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class PlcPouDefTypeDeclaration
    {
        /// <remarks/>
        [XmlAttribute()]
        public accessAttr access { get; set; }

        /// <remarks/>
        [XmlText()]
        public string Value { get; set; }
    }

    /// <summary>The implementation part of a POU item.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class PlcPouDefTypeImplementation
    {
        /// <remarks/>
        [XmlAttribute()]
        public accessAttr access { get; set; }

        /// <remarks/>
        [XmlText()]
        public string Value { get; set; }
    }

    /// <summary>A CNC axis item and the IO items linked to it.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class TreeItemIsgAxisDef
    {
        /// <remarks/>
        public IOItemType IoItem { get; set; }

        /// <remarks/>
        public IOItemType IoItemDrv { get; set; }

        /// <remarks/>
        public IOItemType IoItemEnc { get; set; }
    }

    /// <summary>A CNC axis group item.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class TreeItemIsgAxisGroupDef
    {
        /// <summary>The item's elements, kept as they are.</summary>
        [XmlAnyElement()]
        public System.Xml.XmlElement[] Any { get; set; }
    }

    /// <summary>A CNC channel item.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class TreeItemIsgChannelDef
    {
        /// <summary>The item's elements, kept as they are.</summary>
        [XmlAnyElement()]
        public System.Xml.XmlElement[] Any { get; set; }
    }

    /// <summary>A CNC geometry task item.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class TreeItemIsgGeoTaskDef
    {
        /// <summary>The item's elements, kept as they are.</summary>
        [XmlAnyElement()]
        public System.Xml.XmlElement[] Any { get; set; }
    }

    /// <summary>An external file item.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class TreeItemExtFileDef
    {
        /// <summary>The item's elements, kept as they are.</summary>
        [XmlAnyElement()]
        public System.Xml.XmlElement[] Any { get; set; }
    }

    /// <summary>A module class (TMC) file item.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class TreeItemTmcFileDef
    {
        /// <summary>The item's elements, kept as they are.</summary>
        [XmlAnyElement()]
        public System.Xml.XmlElement[] Any { get; set; }
    }

    /// <summary>Visual Studio properties of an item.</summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class VSPropertiesType
    {
        /// <remarks/>
        [XmlAnyElement()]
        public System.Xml.XmlElement[] Any { get; set; }
    }

    /// <summary>The Sercos master part of a device item.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class DeviceDefTypeSercosMaster
    {
        /// <summary>The item's elements, kept as they are.</summary>
        [XmlAnyElement()]
        public System.Xml.XmlElement[] Any { get; set; }
    }

    /// <summary>The C1220 card part of a device item.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class DeviceDefTypeDevC1220Def
    {
        /// <summary>The item's elements, kept as they are.</summary>
        [XmlAnyElement()]
        public System.Xml.XmlElement[] Any { get; set; }
    }

    /// <summary>The Fieldbus card part of a device item.</summary>
    [System.SerializableAttribute()]
    [XmlType(AnonymousType = true)]
    public class DeviceDefTypeFcxxxx
    {
        /// <summary>The item's elements, kept as they are.</summary>
        [XmlAnyElement()]
        public System.Xml.XmlElement[] Any { get; set; }
    }

    /// <summary>An AMS net id (six numbers separated by dots).</summary>
    [System.SerializableAttribute()]
    public class amsnetid
    {
        /// <remarks/>
        [XmlText()]
        public string Value { get; set; }

        /// <remarks/>
        public override string ToString()
        {
            return this.Value;
        }
    }

    /// <summary>An IP address.</summary>
    [System.SerializableAttribute()]
    public class ipaddress
    {
        /// <remarks/>
        [XmlText()]
        public string Value { get; set; }

        /// <remarks/>
        public override string ToString()
        {
            return this.Value;
        }
    }
}
