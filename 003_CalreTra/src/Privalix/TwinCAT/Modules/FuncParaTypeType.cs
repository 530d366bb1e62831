namespace Privalix.TwinCAT.Modules {
    using System.Xml.Serialization;


    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    public class FuncParaTypeType : TypeType {
        
        private FuncParaTypeTypeDirection directionField;
        
        private bool directionFieldSpecified;
        
        private FuncParaTypeTypeRpcDirection rpcDirectionField;
        
        private bool rpcDirectionFieldSpecified;
        
        private string rpcLengthIsField;
        
        private string rpcArrayDimField;
        
        private string optionalField;
        
        private bool vA_LISTField;
        
        private bool vA_LISTFieldSpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public FuncParaTypeTypeDirection Direction {
            get {
                return this.directionField;
            }
            set {
                this.directionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DirectionSpecified {
            get {
                return this.directionFieldSpecified;
            }
            set {
                this.directionFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public FuncParaTypeTypeRpcDirection RpcDirection {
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
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string RpcLengthIs {
            get {
                return this.rpcLengthIsField;
            }
            set {
                this.rpcLengthIsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string RpcArrayDim {
            get {
                return this.rpcArrayDimField;
            }
            set {
                this.rpcArrayDimField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Optional {
            get {
                return this.optionalField;
            }
            set {
                this.optionalField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool VA_LIST {
            get {
                return this.vA_LISTField;
            }
            set {
                this.vA_LISTField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VA_LISTSpecified {
            get {
                return this.vA_LISTFieldSpecified;
            }
            set {
                this.vA_LISTFieldSpecified = value;
            }
        }
    }
}
