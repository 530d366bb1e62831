namespace Privalix.TwinCAT.Modules {
    using System.Xml.Serialization;


    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    public class DataTypeTypeMethodReturnType : TypeType {
        
        private DataTypeTypeMethodReturnTypeRpcDirection rpcDirectionField;
        
        private bool rpcDirectionFieldSpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public DataTypeTypeMethodReturnTypeRpcDirection RpcDirection {
            get {
                return this.rpcDirectionField;
            }
            set {
                this.rpcDirectionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RpcDirectionSpecified {
            get {
                return this.rpcDirectionFieldSpecified;
            }
            set {
                this.rpcDirectionFieldSpecified = value;
            }
        }
    }
}
