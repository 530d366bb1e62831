namespace CalreTra.TcBaseData
{
    using System.Linq;
    using System.Xml.Serialization;
    using System.Xml.Linq;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ModuleType
    {

        private ModuleTypeType typeField;

        private NameType[] nameField;

        private PdoType[] rxPdoField;

        private PdoType[] txPdoField;

        private PdoType[] safetyParaMappingField;

        private ModuleTypeMailbox mailboxField;

        private ProfileType profileField;

        private string dcOpModeNameField;

        private object itemField;

        private ImageItemChoiceType itemElementNameField;

        private VendorSpecificType vendorSpecificField;

        public ModuleTypeType Type
        {
            get
            {
                return this.typeField;
            }
            set
            {
                this.typeField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Name")]
        public NameType[] Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("RxPdo")]
        public PdoType[] RxPdo
        {
            get
            {
                return this.rxPdoField;
            }
            set
            {
                this.rxPdoField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("TxPdo")]
        public PdoType[] TxPdo
        {
            get
            {
                return this.txPdoField;
            }
            set
            {
                this.txPdoField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("SafetyParaMapping")]
        public PdoType[] SafetyParaMapping
        {
            get
            {
                return this.safetyParaMappingField;
            }
            set
            {
                this.safetyParaMappingField = value;
            }
        }

        public ModuleTypeMailbox Mailbox
        {
            get
            {
                return this.mailboxField;
            }
            set
            {
                this.mailboxField = value;
            }
        }

        public ProfileType Profile
        {
            get
            {
                return this.profileField;
            }
            set
            {
                this.profileField = value;
            }
        }

        public string DcOpModeName
        {
            get
            {
                return this.dcOpModeNameField;
            }
            set
            {
                this.dcOpModeNameField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Image16x14", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("ImageData16x14", typeof(byte[]), DataType = "hexBinary")]
        [System.Xml.Serialization.XmlElementAttribute("ImageFile16x14", typeof(string))]
        [System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemElementName")]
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

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ImageItemChoiceType ItemElementName
        {
            get
            {
                return this.itemElementNameField;
            }
            set
            {
                this.itemElementNameField = value;
            }
        }

        public VendorSpecificType VendorSpecific
        {
            get
            {
                return this.vendorSpecificField;
            }
            set
            {
                this.vendorSpecificField = value;
            }
        }

        /// <summary>
        /// XML-Elemente aus den Properties (und verschachtelten) zusammensammeln
        /// </summary>
        internal XElement GetXElement(string eleName = "Module")
        {
            XElement mtXEle = new XElement(eleName);

            // Elemente einsammeln
            if (null != Type)
                mtXEle.Add(Type.GetXElement("Type"));
            if (null != Name)
                foreach (var name in Name)
                    mtXEle.Add(name.GetXElement("Name"));
            if (null != RxPdo)
                foreach (var xPdo in RxPdo)
                    mtXEle.Add(xPdo.GetXElement("RxPdo"));
            if (null != TxPdo)
                foreach (var txPdo in TxPdo)
                    mtXEle.Add(txPdo.GetXElement("TxPdo"));
            if (null != SafetyParaMapping)
                foreach (var safetyParaMapping in SafetyParaMapping)
                    mtXEle.Add(safetyParaMapping.GetXElement("SafetyParaMapping"));

            return mtXEle;
        }

        public PdoType LookupPdoInModuleType(int nIndex)
        {
            PdoType foundPdo = null;

            if ((null != TxPdo) && (TxPdo.Count() > 0))
            {
                foundPdo = TxPdo.FirstOrDefault(p => (null != p.Index) 
                        && (Extra.ParseHexDecStringToInt(p.Index.Value) == nIndex));
            }
            if ((null == foundPdo) && (null != RxPdo) && (RxPdo.Count() > 0))
                foundPdo = RxPdo.FirstOrDefault(p => (null != p.Index)
                    && (Extra.ParseHexDecStringToInt(p.Index.Value) == nIndex));

            return foundPdo;
        }
    }
}
