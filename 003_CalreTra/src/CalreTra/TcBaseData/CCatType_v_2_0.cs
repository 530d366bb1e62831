namespace CalreTra.TcBaseData {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class CCatType {
        
        private object[] itemsField;
        
        [System.Xml.Serialization.XmlElementAttribute("ScanSlots", typeof(methodTriggerSimpleType))]
        [System.Xml.Serialization.XmlElementAttribute("Slot", typeof(CCatSlotType))]
        public object[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class CCatSlotType {
        
        private string typeField;
        
        private string revisionField;
        
        private string paraField;
        
        private string addrField;
        
        private string sizeField;
        
        private string slotNoField;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="NMTOKEN")]
        public string Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="positiveInteger")]
        public string Revision {
            get {
                return this.revisionField;
            }
            set {
                this.revisionField = value;
            }
        }
        
        public string Para {
            get {
                return this.paraField;
            }
            set {
                this.paraField = value;
            }
        }
        
        public string Addr {
            get {
                return this.addrField;
            }
            set {
                this.addrField = value;
            }
        }
        
        public string Size {
            get {
                return this.sizeField;
            }
            set {
                this.sizeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="positiveInteger")]
        public string SlotNo {
            get {
                return this.slotNoField;
            }
            set {
                this.slotNoField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class AddressInfoTypeIo_Isa {
        
        private int portField;
        
        private int addressField;
        
        private int irqNoField;
        
        private bool irqNoFieldSpecified;
        
        public int Port {
            get {
                return this.portField;
            }
            set {
                this.portField = value;
            }
        }
        
        public int Address {
            get {
                return this.addressField;
            }
            set {
                this.addressField = value;
            }
        }
        
        public int IrqNo {
            get {
                return this.irqNoField;
            }
            set {
                this.irqNoField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IrqNoSpecified {
            get {
                return this.irqNoFieldSpecified;
            }
            set {
                this.irqNoFieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class AddressInfoRenteTor {
        
        private int addressField;
        
        private int irqNoField;
        
        private bool irqNoFieldSpecified;
        
        public int Address {
            get {
                return this.addressField;
            }
            set {
                this.addressField = value;
            }
        }
        
        public int IrqNo {
            get {
                return this.irqNoField;
            }
            set {
                this.irqNoField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IrqNoSpecified {
            get {
                return this.irqNoFieldSpecified;
            }
            set {
                this.irqNoFieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class AddressInfoTypePci {
        
        private int addressField;
        
        private int busNoField;
        
        private bool busNoFieldSpecified;
        
        private int slotNoField;
        
        private int vendorIdField;
        
        private bool vendorIdFieldSpecified;
        
        private int deviceIdField;
        
        private bool deviceIdFieldSpecified;
        
        private int subVendorIdField;
        
        private bool subVendorIdFieldSpecified;
        
        private int subSystemIdField;
        
        private bool subSystemIdFieldSpecified;
        
        private int irqNoField;
        
        private bool irqNoFieldSpecified;
        
        private int fcChannelField;
        
        private bool fcChannelFieldSpecified;
        
        public int Address {
            get {
                return this.addressField;
            }
            set {
                this.addressField = value;
            }
        }
        
        public int BusNo {
            get {
                return this.busNoField;
            }
            set {
                this.busNoField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BusNoSpecified {
            get {
                return this.busNoFieldSpecified;
            }
            set {
                this.busNoFieldSpecified = value;
            }
        }
        
        public int SlotNo {
            get {
                return this.slotNoField;
            }
            set {
                this.slotNoField = value;
            }
        }
        
        public int VendorId {
            get {
                return this.vendorIdField;
            }
            set {
                this.vendorIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VendorIdSpecified {
            get {
                return this.vendorIdFieldSpecified;
            }
            set {
                this.vendorIdFieldSpecified = value;
            }
        }
        
        public int DeviceId {
            get {
                return this.deviceIdField;
            }
            set {
                this.deviceIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DeviceIdSpecified {
            get {
                return this.deviceIdFieldSpecified;
            }
            set {
                this.deviceIdFieldSpecified = value;
            }
        }
        
        public int SubVendorId {
            get {
                return this.subVendorIdField;
            }
            set {
                this.subVendorIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SubVendorIdSpecified {
            get {
                return this.subVendorIdFieldSpecified;
            }
            set {
                this.subVendorIdFieldSpecified = value;
            }
        }
        
        public int SubSystemId {
            get {
                return this.subSystemIdField;
            }
            set {
                this.subSystemIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SubSystemIdSpecified {
            get {
                return this.subSystemIdFieldSpecified;
            }
            set {
                this.subSystemIdFieldSpecified = value;
            }
        }
        
        public int IrqNo {
            get {
                return this.irqNoField;
            }
            set {
                this.irqNoField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IrqNoSpecified {
            get {
                return this.irqNoFieldSpecified;
            }
            set {
                this.irqNoFieldSpecified = value;
            }
        }
        
        public int FcChannel {
            get {
                return this.fcChannelField;
            }
            set {
                this.fcChannelField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FcChannelSpecified {
            get {
                return this.fcChannelFieldSpecified;
            }
            set {
                this.fcChannelFieldSpecified = value;
            }
        }
    }
}
