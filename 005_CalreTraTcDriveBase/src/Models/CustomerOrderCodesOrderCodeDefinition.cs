using System;

namespace CalreTra.TcDriveBase.Models
{
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="https://www.vendor.example/customerOrderCodes")]
    public class CustomerOrderCodesOrderCodeDefinition {
        
        private string privalixOrderCodeField;

        private string generalPrivalixOrderCodeField;
        
        private string customerOrderCodeField;

        private string groupField;

        private string commentField;

        public string PrivalixOrderCode {
            get {
                return this.privalixOrderCodeField;
            }
            set {
                this.privalixOrderCodeField = value;
            }
        }

        public string GeneralPrivalixOrderCode {
            get {
                return this.generalPrivalixOrderCodeField;
            }
            set {
                this.generalPrivalixOrderCodeField = value;
            }
        }

        public string CustomerOrderCode {
            get {
                return this.customerOrderCodeField;
            }
            set {
                this.customerOrderCodeField = value;
            }
        }

        public string Group {
            get {
                return this.groupField;
            }
            set {
                this.groupField = value;
            }
        }

        public string Comment {
            get {
                return this.commentField;
            }
            set {
                this.commentField = value;
            }
        }

        public CustomerOrderCodesOrderCodeDefinition()
        { }

        public CustomerOrderCodesOrderCodeDefinition(CustomerOrderCodesOrderCodeDefinition x)
        {
            this.PrivalixOrderCode = x.PrivalixOrderCode;
            this.GeneralPrivalixOrderCode = x.GeneralPrivalixOrderCode;
            this.CustomerOrderCode = x.CustomerOrderCode;
            this.Group = x.Group;
            this.Comment = x.Comment;
        }

        public override string ToString()
        {
            return this.PrivalixOrderCode + ", " + this.GeneralPrivalixOrderCode + ", " + this.CustomerOrderCode + ", " + this.Group + ", " + this.Comment;
        }

        public bool IsEmpty
        {
            get
            {
                // ignore the base order code. Its there by default
                return String.IsNullOrEmpty(this.Group) && String.IsNullOrEmpty(this.CustomerOrderCode) && String.IsNullOrEmpty(this.Comment);
            }
        }
    }

}
