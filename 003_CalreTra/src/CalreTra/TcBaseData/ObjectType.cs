using Privalix.TwinCAT.Modules;
namespace CalreTra.TcBaseData
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.Serializable()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    public class ObjectType
    {
        
        private ObjectTypeIndex indexField;
        
        private NameType[] nameField;
        
        private NameType[] commentField;
        
        private string typeField;
        
        private int bitSizeField;
        
        private ObjectInfoType infoField;
        
        private ObjectTypeFlags flagsField;
        
        private PropertyType[] propertiesField;

        private ObjectTypeXml xmlField;
        /// <remarks/>
        public ObjectTypeIndex Index {
            get {
                return this.indexField;
            }
            set {
                this.indexField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Name")]
        public NameType[] Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Comment")]
        public NameType[] Comment {
            get {
                return this.commentField;
            }
            set {
                this.commentField = value;
            }
        }

        /// <remarks/>
        public string Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }

        public string DetailedType { get; set; }

        /// <remarks/>
        public int BitSize {
            get {
                return this.bitSizeField;
            }
            set {
                this.bitSizeField = value;
            }
        }

        /// <remarks/>
        public ObjectInfoType Info {
            get {
                return this.infoField;
            }
            set {
                this.infoField = value;
            }
        }

        /// <remarks/>
        public ObjectTypeFlags Flags {
            get {
                return this.flagsField;
            }
            set {
                this.flagsField = value;
            }
        }
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Property", IsNullable=false)]
        public PropertyType[] Properties {
            get {
                return this.propertiesField;
            }
            set {
                this.propertiesField = value;
            }
        }

        /// <remarks/>
        public ObjectTypeXml Xml
        {
            get { return this.xmlField; }
            set { this.xmlField = value; }
        }

        public ObjectType Clone()
        {
            var clone = (ObjectType)MemberwiseClone();

            if (Index != null)
            {
                clone.Index = Index.Clone();
            }
            
            if (Name != null)
            {
                clone.Name = new NameType[Name.Length];

                for (var i = 0; i < Name.Length; i++)
                {
                    clone.Name[i] = Name[i].Clone();
                }
            }
            
            if (Comment != null)
            {
                clone.Comment = new NameType[Comment.Length];

                for (var i = 0; i < Comment.Length; i++)
                {
                    clone.Comment[i] = Comment[i].Clone();
                }
            }

            if (Info != null)
            {
                clone.Info = Info.Clone();
            }
            
            if (Flags != null)
            {
                clone.Flags = Flags.Clone();
            }
            
            if (Properties != null)
            {
                clone.Properties = new PropertyType[Properties.Length];

                for (var i = 0; i < Properties.Length; i++)
                {
                    clone.Properties[i] = Properties[i].Clone();
                }
            }
            
            if (Xml != null)
            {
                clone.Xml = Xml.Clone();
            }

            return clone;
        }
    }

    /// <remarks/>
    [System.Serializable()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    public class ObjectTypeIndex
    {
        
        private bool dependOnSlotField;
        
        private bool dependOnSlotFieldSpecified;
        
        private bool dependOnSlotGroupField;
        
        private bool dependOnSlotGroupFieldSpecified;
        
        private bool overwrittenByModuleField;
        
        private bool overwrittenByModuleFieldSpecified;
        
        private string valueField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool DependOnSlot {
            get {
                return this.dependOnSlotField;
            }
            set {
                this.dependOnSlotField = value;
                this.dependOnSlotFieldSpecified = true;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DependOnSlotSpecified {
            get {
                return this.dependOnSlotFieldSpecified;
            }
            set {
                this.dependOnSlotFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool DependOnSlotGroup {
            get {
                return this.dependOnSlotGroupField;
            }
            set {
                this.dependOnSlotGroupField = value;
                this.dependOnSlotGroupFieldSpecified = true;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DependOnSlotGroupSpecified {
            get {
                return this.dependOnSlotGroupFieldSpecified;
            }
            set {
                this.dependOnSlotGroupFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool OverwrittenByModule {
            get {
                return this.overwrittenByModuleField;
            }
            set {
                this.overwrittenByModuleField = value;
                if ((value == true)) {
                    this.overwrittenByModuleFieldSpecified = true;
                }
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OverwrittenByModuleSpecified {
            get {
                return this.overwrittenByModuleFieldSpecified;
            }
            set {
                this.overwrittenByModuleFieldSpecified = value;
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

        public ObjectTypeIndex Clone()
        {
            return (ObjectTypeIndex)this.MemberwiseClone();
        }
    }

    [System.Serializable()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    public class ObjectTypeFlags : SubItemTypeFlags
    {
        public ObjectTypeFlags()
        {
        }

        public ObjectTypeFlags(
            SubItemTypeFlags subItemTypeFlags
            )
        {
            Access = subItemTypeFlags.Access;
            Attribute = subItemTypeFlags.Attribute;
            Backup = subItemTypeFlags.Backup;
            BackupSpecified = subItemTypeFlags.BackupSpecified;
            Category = subItemTypeFlags.Category;
            CategorySpecified = subItemTypeFlags.CategorySpecified;
            PdoMapping = subItemTypeFlags.PdoMapping;
            PdoMappingSpecified = subItemTypeFlags.PdoMappingSpecified;
            SafetyMapping = subItemTypeFlags.SafetyMapping;
            SafetyMappingSpecified = subItemTypeFlags.SafetyMappingSpecified;
            Setting = subItemTypeFlags.Setting;
            SettingSpecified = subItemTypeFlags.SettingSpecified;
        }

        private ObjectTypeFlagsTransition transitionField;

        private bool transitionFieldSpecified;

        private ObjectTypeFlagsSdoAccess sdoAccessField;

        private bool sdoAccessFieldSpecified;

        /// <remarks/>
        public ObjectTypeFlagsTransition Transition
        {
            get
            {
                return this.transitionField;
            }
            set
            {
                this.transitionField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TransitionSpecified
        {
            get
            {
                return this.transitionFieldSpecified;
            }
            set
            {
                this.transitionFieldSpecified = value;
            }
        }

        /// <remarks/>
        public ObjectTypeFlagsSdoAccess SdoAccess
        {
            get
            {
                return this.sdoAccessField;
            }
            set
            {
                this.sdoAccessField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SdoAccessSpecified
        {
            get
            {
                return this.sdoAccessFieldSpecified;
            }
            set
            {
                this.sdoAccessFieldSpecified = value;
            }
        }

        public ObjectTypeFlags Clone()
        {
            var result = (ObjectTypeFlags)base.Clone();

            result.Transition = Transition;
            result.TransitionSpecified = TransitionSpecified;

            result.SdoAccess = SdoAccess;
            result.SdoAccessSpecified = SdoAccessSpecified;

            return result;
        }
    }
}
