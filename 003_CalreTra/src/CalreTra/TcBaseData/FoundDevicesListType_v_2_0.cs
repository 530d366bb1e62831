namespace CalreTra.TcBaseData {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DeviceGrpDefType {
        
        private DeviceGrpDefTypeDevice[] foundDevicesField;
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Device", IsNullable=false)]
        public DeviceGrpDefTypeDevice[] FoundDevices {
            get {
                return this.foundDevicesField;
            }
            set {
                this.foundDevicesField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class DeviceGrpDefTypeDevice {
        
        private int itemSubTypeField;
        
        private string itemSubTypeNameField;
        
        private AddressInfoType addressInfoField;
        
        private CCatType cCatField;
        
        public int ItemSubType {
            get {
                return this.itemSubTypeField;
            }
            set {
                this.itemSubTypeField = value;
            }
        }
        
        public string ItemSubTypeName {
            get {
                return this.itemSubTypeNameField;
            }
            set {
                this.itemSubTypeNameField = value;
            }
        }
        
        public AddressInfoType AddressInfo {
            get {
                return this.addressInfoField;
            }
            set {
                this.addressInfoField = value;
            }
        }
        
        public CCatType CCat {
            get {
                return this.cCatField;
            }
            set {
                this.cCatField = value;
            }
        }
    }
}
