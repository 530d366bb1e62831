using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace CalreTra.TcBaseData
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class TreeItem {
        
        private string itemNameField;
        
        private string commentField;
        
        private string pathNameField;
        
        private int itemTypeField;
        
        private bool itemTypeFieldSpecified;
        
        private int itemIdField;
        
        private bool itemIdFieldSpecified;
        
        private int itemSubTypeField;
        
        private bool itemSubTypeFieldSpecified;
        
        private string itemSubTypeNameField;
        
        private int childCountField;
        
        private bool childCountFieldSpecified;
        
        private bool disabledField;
        
        private bool disabledFieldSpecified;
        
        private DeviceDefType deviceDefField;
        
        private DeviceGrpDefType deviceGrpDefField;
        
        private BoxDefType boxDefField;
        
        private TaskDefType taskDefField;
        
        private NcAxisDefType ncAxisDefField;
        
        private VarDefType varDefField;
        
        private TreeItemIsgAxisDef isgAxisDefField;
        
        private TreeItemIsgAxisGroupDef isgAxisGroupDefField;
        
        private TreeItemIsgChannelDef isgChannelDefField;
        
        private TreeItemIsgGeoTaskDef isgGeoTaskDefField;
        
        private RoutePrjType routePrjField;
        
        private RTimeSetDefType rTimeSetDefField;
        
        private PlcIecProjectDefType iECProjectDefField;
        
        private PlcLibDefType plcLibDefField;
        
        private PlcPouDefType plcPouDefField;
        
        private PlcTaskDefType plcTaskDefField;
        
        private object plcConfigDefField;
        
        private PlcDefType plcDefField;
        
        private PlcProjectDefType plcProjectDefField;
        
        private TreeItemExtFileDef extFileDefField;
        
        private TreeItemTmcFileDef tmcFileDefField;
        
        private VSPropertiesType vSPropertiesField;

        public string ItemName
        {
            get
            {
                return this.itemNameField;
            }
            set
            {
                this.itemNameField = value;
            }
        }
        public string Comment
        {
            get
            {
                return this.commentField;
            }
            set
            {
                this.commentField = value;
            }
        }

        public string PathName
        {
            get
            {
                return this.pathNameField;
            }
            set
            {
                this.pathNameField = value;
            }
        }

        public int ItemType
        {
            get
            {
                return this.itemTypeField;
            }
            set
            {
                this.itemTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ItemTypeSpecified
        {
            get
            {
                return this.itemTypeFieldSpecified;
            }
            set
            {
                this.itemTypeFieldSpecified = value;
            }
        }
        
        public int ItemId
        {
            get
            {
                return this.itemIdField;
            }
            set
            {
                this.itemIdField = value;
            }
        }
        public string ObjectId { get; set; }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ItemIdSpecified
        {
            get
            {
                return this.itemIdFieldSpecified;
            }
            set
            {
                this.itemIdFieldSpecified = value;
            }
        }
        
        public int ItemSubType
        {
            get
            {
                return this.itemSubTypeField;
            }
            set
            {
                this.itemSubTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ItemSubTypeSpecified
        {
            get
            {
                return this.itemSubTypeFieldSpecified;
            }
            set
            {
                this.itemSubTypeFieldSpecified = value;
            }
        }
        
        public string ItemSubTypeName
        {
            get
            {
                return this.itemSubTypeNameField;
            }
            set
            {
                this.itemSubTypeNameField = value;
            }
        }
        
        public int ChildCount
        {
            get
            {
                return this.childCountField;
            }
            set
            {
                this.childCountField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ChildCountSpecified
        {
            get
            {
                return this.childCountFieldSpecified;
            }
            set
            {
                this.childCountFieldSpecified = value;
            }
        }
        
        public bool Disabled
        {
            get
            {
                return this.disabledField;
            }
            set
            {
                this.disabledField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DisabledSpecified
        {
            get
            {
                return this.disabledFieldSpecified;
            }
            set
            {
                this.disabledFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("TreeImageData16x14", typeof(byte[]), DataType="hexBinary")]
        public byte[] TreeImageData16x14
        {
            get;set;
        }

        public TreeItemProjectVariantType ProjectVariant { get; set; }

        /// <summary>
        /// Contains XML Elements that are not defined in the data contract model.
        /// The user is free to add such elements.
        /// The information can be get from and set to TreeItem.
        /// TreeItem automatically serializes the information.
        /// </summary>
        public TreeItemXml Xml { get; set; }
        
        public SystemDef System { get; set; }
        
        public DeviceDefType DeviceDef
        {
            get
            {
                return this.deviceDefField;
            }
            set
            {
                this.deviceDefField = value;
            }
        }
        
        public DeviceGrpDefType DeviceGrpDef
        {
            get
            {
                return this.deviceGrpDefField;
            }
            set
            {
                this.deviceGrpDefField = value;
            }
        }
        
        public BoxDefType BoxDef
        {
            get
            {
                return this.boxDefField;
            }
            set
            {
                this.boxDefField = value;
            }
        }
        
        public EtherCATType EtherCAT { get; set; }
        
        public TaskDefType TaskDef
        {
            get
            {
                return this.taskDefField;
            }
            set
            {
                this.taskDefField = value;
            }
        }
        
        public NcAxisDefType NcAxisDef
        {
            get
            {
                return this.ncAxisDefField;
            }
            set
            {
                this.ncAxisDefField = value;
            }
        }
        
        public VarDefType VarDef
        {
            get
            {
                return this.varDefField;
            }
            set
            {
                this.varDefField = value;
            }
        }
        
        public TreeItemIsgAxisDef IsgAxisDef
        {
            get
            {
                return this.isgAxisDefField;
            }
            set
            {
                this.isgAxisDefField = value;
            }
        }
        
        public TreeItemIsgAxisGroupDef IsgAxisGroupDef
        {
            get
            {
                return this.isgAxisGroupDefField;
            }
            set
            {
                this.isgAxisGroupDefField = value;
            }
        }
        
        public TreeItemIsgChannelDef IsgChannelDef
        {
            get
            {
                return this.isgChannelDefField;
            }
            set
            {
                this.isgChannelDefField = value;
            }
        }
        
        public TreeItemIsgGeoTaskDef IsgGeoTaskDef
        {
            get
            {
                return this.isgGeoTaskDefField;
            }
            set
            {
                this.isgGeoTaskDefField = value;
            }
        }
        
        public RoutePrjType RoutePrj
        {
            get
            {
                return this.routePrjField;
            }
            set
            {
                this.routePrjField = value;
            }
        }

        public RTimeSetDefType RTimeSetDef
        {
            get
            {
                return this.rTimeSetDefField;
            }
            set
            {
                this.rTimeSetDefField = value;
            }
        }
        
        public PlcIecProjectDefType IECProjectDef
        {
            get
            {
                return this.iECProjectDefField;
            }
            set
            {
                this.iECProjectDefField = value;
            }
        }
        
        public PlcLibDefType PlcLibDef
        {
            get
            {
                return this.plcLibDefField;
            }
            set
            {
                this.plcLibDefField = value;
            }
        }
        
        public PlcPouDefType PlcPouDef
        {
            get
            {
                return this.plcPouDefField;
            }
            set
            {
                this.plcPouDefField = value;
            }
        }

        public PlcTaskDefType PlcTaskDef
        {
            get
            {
                return this.plcTaskDefField;
            }
            set
            {
                this.plcTaskDefField = value;
            }
        }
        
        public object PlcConfigDef
        {
            get
            {
                return this.plcConfigDefField;
            }
            set
            {
                this.plcConfigDefField = value;
            }
        }

        public PlcDefType PlcDef
        {
            get
            {
                return this.plcDefField;
            }
            set
            {
                this.plcDefField = value;
            }
        }
        
        public PlcProjectDefType PlcProjectDef
        {
            get
            {
                return this.plcProjectDefField;
            }
            set
            {
                this.plcProjectDefField = value;
            }
        }
        
        public TreeItemExtFileDef ExtFileDef
        {
            get
            {
                return this.extFileDefField;
            }
            set
            {
                this.extFileDefField = value;
            }
        }
        
        public TreeItemTmcFileDef TmcFileDef
        {
            get
            {
                return this.tmcFileDefField;
            }
            set
            {
                this.tmcFileDefField = value;
            }
        }

        public VSPropertiesType VSProperties
        {
            get
            {
                return this.vSPropertiesField;
            }
            set
            {
                this.vSPropertiesField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("HiddenChild", IsNullable = false)]
        public string[] HiddenChilds
        {
            get;
            set;
        }

        public Privalix.TwinCAT.Modules.TcModuleInstance TcModuleInstance
        {
            get;
            set;
        }

        public McAxis McAxis
        {
            get;
            set;
        }
    }

    [System.Serializable]
    public class McAxis
    {
        [XmlAttribute]
        public bool ShowHiddenChilds
        {
            get;
            set;
        }


        public string AxisIoType
        {
            get;
            set;
        }
        public IOItemType IoItem
        {
            get;
            set;
        }

    }

    [System.Serializable()]
    public class TreeItemProjectVariantType
    {
        [System.Xml.Serialization.XmlAttributeAttribute("PvUseDisable")]
        public bool PvUseDisable
        {
            get;
            set;
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("PvUseParameter")]
        public bool PvUseParameter
        {
            get;
            set;
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("PvUseLink")]
        public bool PvUseLink
        {
            get;
            set;
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Variant")]
        public TreeItemVariantType[] Variants
        {
            get;
            set;
        }
    }

    [System.Serializable()]
    public class TreeItemVariantTypeParameterInitCmd
    {
        [System.Xml.Serialization.XmlElementAttribute(DataType = "hexBinary")]
        public byte[] MBoxUserCmdData
        {
            get;
            set;
        }
    }

    [System.Serializable()]
    public class TreeItemVariantTypeParameterInitCmds
    {
        
        [System.Xml.Serialization.XmlElementAttribute("MBoxUserCmdData")]
        public List<TreeItemVariantTypeParameterInitCmd> MBoxUserCmdDatas
        {
            get;
            set;
        }
    }

    [System.Serializable()]
    public class TreeItemVariantTypeParameters
    {
        public TreeItemVariantTypeParameterInitCmds InitCmds
        {
            get;
            set;
        }
    }

    [System.Serializable()]
    public class TreeItemVariantType
    {
        
        [System.Xml.Serialization.XmlElementAttribute("Name")]
        public string[] Names
        {
            get;
            set;
        }

        public TreeItemVariantTypeParameters Parameters
        {
            get;
            set;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class TreeItemXml
    {

        private System.Xml.XmlElement[] anyField;

        [System.Xml.Serialization.XmlAnyElementAttribute()]
        public System.Xml.XmlElement[] Any
        {
            get
            {
                return this.anyField;
            }
            set
            {
                this.anyField = value;
            }
        }

        /// <summary>
        /// Ändert den Textbricht diese Instanz in eine Zeichenfolge um.
        /// </summary>
        /// <returns>
        /// Eine Zeichenfolge, die diese Instanz repräsentiert.
        /// </returns>
        /// <exception cref="T:System.OutOfMemoryException">
        /// Der erforderliche zusätzliche Arbeitsspeicher kann nicht zugeordnet werden. 
        /// </exception>
        public override string ToString()
        {
            if (this.Any != null)
            {
                StringBuilder builder = new StringBuilder();
                builder.Append("<Xml>");
                foreach (System.Xml.XmlElement element in this.Any)
                {
                    builder.Append(element.OuterXml);
                }
                builder.Append("</Xml>");
                return builder.ToString();
            }
            return base.ToString();
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SystemDef {
        
        public AmsAddressType AmsAddress { get; set; }
    }


    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DeviceDefType {
        
        private int amsPortField;
        
        private bool amsPortFieldSpecified;
        
        private AddressInfoType addressInfoField;
        
        private int maxBoxesField;
        
        private bool maxBoxesFieldSpecified;
        
        private methodTriggerSimpleType scanBoxesField;
        
        private DeviceDefTypeSercosMaster sercosMasterField;
        
        private object itemField;
        
        public int AmsPort
        {
            get
            {
                return this.amsPortField;
            }
            set
            {
                this.amsPortField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AmsPortSpecified
        {
            get
            {
                return this.amsPortFieldSpecified;
            }
            set
            {
                this.amsPortFieldSpecified = value;
            }
        }
        
        public AddressInfoType AddressInfo
        {
            get
            {
                return this.addressInfoField;
            }
            set
            {
                this.addressInfoField = value;
            }
        }
        
        public int MaxBoxes
        {
            get
            {
                return this.maxBoxesField;
            }
            set
            {
                this.maxBoxesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MaxBoxesSpecified
        {
            get
            {
                return this.maxBoxesFieldSpecified;
            }
            set
            {
                this.maxBoxesFieldSpecified = value;
            }
        }
        
        public methodTriggerSimpleType ScanBoxes
        {
            get
            {
                return this.scanBoxesField;
            }
            set
            {
                this.scanBoxesField = value;
            }
        }
        
        public DeviceDefTypeSercosMaster SercosMaster
        {
            get
            {
                return this.sercosMasterField;
            }
            set
            {
                this.sercosMasterField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("CCat", typeof(CCatType))]
        [System.Xml.Serialization.XmlElementAttribute("DevC1220Def", typeof(DeviceDefTypeDevC1220Def))]
        [System.Xml.Serialization.XmlElementAttribute("Fcxxxx", typeof(DeviceDefTypeFcxxxx))]
        public object Item
        {
            get
            {
                return this.itemField;
            }
            set
            {
                this.itemField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class AddressInfoType {
        
        private object itemField;
        
        [System.Xml.Serialization.XmlElementAttribute("Io", typeof(AddressInfoTypeIO))]
        [System.Xml.Serialization.XmlElementAttribute("Io_Isa", typeof(AddressInfoTypeIo_Isa))]
        [System.Xml.Serialization.XmlElementAttribute("Isa", typeof(AddressInfoRenteTor))]
        [System.Xml.Serialization.XmlElementAttribute("Pci", typeof(AddressInfoTypePci))]
        public object Item
        {
            get
            {
                return this.itemField;
            }
            set
            {
                this.itemField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class AddressInfoTypeIO {
        
        private int portField;
        
        public int Port
        {
            get
            {
                return this.portField;
            }
            set
            {
                this.portField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class PlcTaskDefType {
        
        private PlcTaskDefTypeLinkedTask linkedTaskField;

        public PlcTaskDefTypeLinkedTask LinkedTask
        {
            get
            {
                return this.linkedTaskField;
            }
            set
            {
                this.linkedTaskField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class PlcTaskDefTypeLinkedTask {
        
        private string accessField;
        
        private string valueField;
        
        public PlcTaskDefTypeLinkedTask() {
            this.accessField = "readwrite";
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string access
        {
            get
            {
                return this.accessField;
            }
            set
            {
                this.accessField = value;
            }
        }
        
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class PlcConfigDefType {
        
        private string runTimesField;
        
        private string clearInvalidRetainDataField;
        
        private string clearInvalidPersistentDataField;
        
        private string loadBootPrjRetainData1Field;
        
        private string loadBootPrjRetainData2Field;
        
        private string loadBootPrjRetainData3Field;
        
        private string loadBootPrjRetainData4Field;
        
        private string dynamicSymbolHandlesField;
        
        private string connectionTimeoutMSecField;

        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string RunTimes
        {
            get
            {
                return this.runTimesField;
            }
            set
            {
                this.runTimesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string ClearInvalidRetainData
        {
            get
            {
                return this.clearInvalidRetainDataField;
            }
            set
            {
                this.clearInvalidRetainDataField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string ClearInvalidPersistentData
        {
            get
            {
                return this.clearInvalidPersistentDataField;
            }
            set
            {
                this.clearInvalidPersistentDataField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string LoadBootPrjRetainData1
        {
            get
            {
                return this.loadBootPrjRetainData1Field;
            }
            set
            {
                this.loadBootPrjRetainData1Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string LoadBootPrjRetainData2
        {
            get
            {
                return this.loadBootPrjRetainData2Field;
            }
            set
            {
                this.loadBootPrjRetainData2Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string LoadBootPrjRetainData3
        {
            get
            {
                return this.loadBootPrjRetainData3Field;
            }
            set
            {
                this.loadBootPrjRetainData3Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string LoadBootPrjRetainData4
        {
            get
            {
                return this.loadBootPrjRetainData4Field;
            }
            set
            {
                this.loadBootPrjRetainData4Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string DynamicSymbolHandles
        {
            get
            {
                return this.dynamicSymbolHandlesField;
            }
            set
            {
                this.dynamicSymbolHandlesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string ConnectionTimeoutMSec
        {
            get
            {
                return this.connectionTimeoutMSecField;
            }
            set
            {
                this.connectionTimeoutMSecField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class PlcPouDefType {
        
        private PlcPouDefTypeReturnType returnTypeField;
        
        private PlcPouDefTypeIECLanguage iECLanguageField;
        
        private PlcPouDefTypeDeclaration declarationField;
        
        private PlcPouDefTypeImplementation implementationField;

        public PlcPouDefTypeReturnType ReturnType
        {
            get
            {
                return this.returnTypeField;
            }
            set
            {
                this.returnTypeField = value;
            }
        }
        
        public PlcPouDefTypeIECLanguage IECLanguage
        {
            get
            {
                return this.iECLanguageField;
            }
            set
            {
                this.iECLanguageField = value;
            }
        }
        
        public PlcPouDefTypeDeclaration Declaration
        {
            get
            {
                return this.declarationField;
            }
            set
            {
                this.declarationField = value;
            }
        }
        
        public PlcPouDefTypeImplementation Implementation
        {
            get
            {
                return this.implementationField;
            }
            set
            {
                this.implementationField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class PlcPouDefTypeReturnType {
        
        private accessAttr accessField;
        
        private bool accessFieldSpecified;
        
        private string valueField;
        
        public PlcPouDefTypeReturnType() {
            this.accessField = accessAttr.readwrite;
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public accessAttr access {
            get {
                return this.accessField;
            }
            set {
                this.accessField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool accessSpecified {
            get {
                return this.accessFieldSpecified;
            }
            set {
                this.accessFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlTextAttribute(DataType="NMTOKEN")]
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
}
