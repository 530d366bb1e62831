namespace Privalix.TwinCAT.Modules
{
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class DataTypeTypeName {
        
        private string gUIDField;
        
        private string namespaceField;
        
        private bool globalTypeField;
        
        private bool globalTypeFieldSpecified;
        
        private bool tcBaseTypeField;
        
        private bool tcBaseTypeFieldSpecified;
        
        private bool iecBaseTypeField;
        
        private bool iecBaseTypeFieldSpecified;
        
        private bool iecLibraryTypeField;
        
        private bool iecLibraryTypeFieldSpecified;
        
        private bool signedValueField;
        
        private bool signedValueFieldSpecified;
        
        private bool hexadecimalField;
        
        private bool hexadecimalFieldSpecified;
        
        private bool floatingPointField;
        
        private bool floatingPointFieldSpecified;
        
        private bool stringTypeField;
        
        private bool stringTypeFieldSpecified;
        
        private bool wStringTypeField;
        
        private bool wStringTypeFieldSpecified;
        
        private bool bitTypeField;
        
        private bool bitTypeFieldSpecified;
        
        private bool persistentTypeField;
        
        private bool persistentTypeFieldSpecified;
        
        private bool autoDeleteTypeField;
        
        private bool autoDeleteTypeFieldSpecified;
        
        private bool oversampleTypeField;
        
        private bool oversampleTypeFieldSpecified;
        
        private int legacyVTypeField;
        
        private bool legacyVTypeFieldSpecified;
        
        private bool hideTypeField;
        
        private bool hideTypeFieldSpecified;
        
        private bool hideSubItemsField;
        
        private bool hideSubItemsFieldSpecified;
        
        private string cNameField;
        
        private string cNameX64Field;
        
        private string iecDeclarationField;
        
        private string iecDeclarationX64Field;
        
        private string removableEnumPrefixField;
        
        private string valueField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string GUID {
            get {
                return this.gUIDField;
            }
            set {
                this.gUIDField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Namespace {
            get {
                return this.namespaceField;
            }
            set {
                this.namespaceField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool GlobalType {
            get {
                return this.globalTypeField;
            }
            set {
                this.globalTypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool GlobalTypeSpecified {
            get {
                return this.globalTypeFieldSpecified;
            }
            set {
                this.globalTypeFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool TcBaseType {
            get {
                return this.tcBaseTypeField;
            }
            set {
                this.tcBaseTypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TcBaseTypeSpecified {
            get {
                return this.tcBaseTypeFieldSpecified;
            }
            set {
                this.tcBaseTypeFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool IecBaseType {
            get {
                return this.iecBaseTypeField;
            }
            set {
                this.iecBaseTypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IecBaseTypeSpecified {
            get {
                return this.iecBaseTypeFieldSpecified;
            }
            set {
                this.iecBaseTypeFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool IecLibraryType {
            get {
                return this.iecLibraryTypeField;
            }
            set {
                this.iecLibraryTypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IecLibraryTypeSpecified {
            get {
                return this.iecLibraryTypeFieldSpecified;
            }
            set {
                this.iecLibraryTypeFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool SignedValue {
            get {
                return this.signedValueField;
            }
            set {
                this.signedValueField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SignedValueSpecified {
            get {
                return this.signedValueFieldSpecified;
            }
            set {
                this.signedValueFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Hexadecimal {
            get {
                return this.hexadecimalField;
            }
            set {
                this.hexadecimalField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HexadecimalSpecified {
            get {
                return this.hexadecimalFieldSpecified;
            }
            set {
                this.hexadecimalFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool FloatingPoint {
            get {
                return this.floatingPointField;
            }
            set {
                this.floatingPointField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FloatingPointSpecified {
            get {
                return this.floatingPointFieldSpecified;
            }
            set {
                this.floatingPointFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool StringType {
            get {
                return this.stringTypeField;
            }
            set {
                this.stringTypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool StringTypeSpecified {
            get {
                return this.stringTypeFieldSpecified;
            }
            set {
                this.stringTypeFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool WStringType {
            get {
                return this.wStringTypeField;
            }
            set {
                this.wStringTypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool WStringTypeSpecified {
            get {
                return this.wStringTypeFieldSpecified;
            }
            set {
                this.wStringTypeFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool BitType {
            get {
                return this.bitTypeField;
            }
            set {
                this.bitTypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BitTypeSpecified {
            get {
                return this.bitTypeFieldSpecified;
            }
            set {
                this.bitTypeFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool PersistentType {
            get {
                return this.persistentTypeField;
            }
            set {
                this.persistentTypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PersistentTypeSpecified {
            get {
                return this.persistentTypeFieldSpecified;
            }
            set {
                this.persistentTypeFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool AutoDeleteType {
            get {
                return this.autoDeleteTypeField;
            }
            set {
                this.autoDeleteTypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AutoDeleteTypeSpecified {
            get {
                return this.autoDeleteTypeFieldSpecified;
            }
            set {
                this.autoDeleteTypeFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool OversampleType {
            get {
                return this.oversampleTypeField;
            }
            set {
                this.oversampleTypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OversampleTypeSpecified {
            get {
                return this.oversampleTypeFieldSpecified;
            }
            set {
                this.oversampleTypeFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int LegacyVType {
            get {
                return this.legacyVTypeField;
            }
            set {
                this.legacyVTypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LegacyVTypeSpecified {
            get {
                return this.legacyVTypeFieldSpecified;
            }
            set {
                this.legacyVTypeFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool HideType {
            get {
                return this.hideTypeField;
            }
            set {
                this.hideTypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HideTypeSpecified {
            get {
                return this.hideTypeFieldSpecified;
            }
            set {
                this.hideTypeFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool HideSubItems {
            get {
                return this.hideSubItemsField;
            }
            set {
                this.hideSubItemsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HideSubItemsSpecified {
            get {
                return this.hideSubItemsFieldSpecified;
            }
            set {
                this.hideSubItemsFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string CName {
            get {
                return this.cNameField;
            }
            set {
                this.cNameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string CNameX64 {
            get {
                return this.cNameX64Field;
            }
            set {
                this.cNameX64Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string IecDeclaration {
            get {
                return this.iecDeclarationField;
            }
            set {
                this.iecDeclarationField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string IecDeclarationX64 {
            get {
                return this.iecDeclarationX64Field;
            }
            set {
                this.iecDeclarationX64Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string RemovableEnumPrefix {
            get {
                return this.removableEnumPrefixField;
            }
            set {
                this.removableEnumPrefixField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlTextAttribute()]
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
