using CalreTra.TcBaseData;
namespace Privalix.TwinCAT.Modules {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DataAreaType {
        
        private DataAreaTypeAreaNo areaNoField;
        
        private string nameField;
        
        private LangTextType displayNameField;
        
        private LangTextType commentField;
        
        private string contextIdField;
        
        private DataAreaTypeByteSize byteSizeField;
        
        private string[] excludeField;
        
        private SymbolType[] symbolField;
        
        private PropertyType[] propertiesField;
        
        private RelationsTypeRelation[] relationsField;
        
        private DataAreaTypeXml xmlField;
        
        private bool disableCodeGenerationField;
        
        private bool disableCodeGenerationFieldSpecified;
        
        /// <remarks/>
        public DataAreaTypeAreaNo AreaNo {
            get {
                return this.areaNoField;
            }
            set {
                this.areaNoField = value;
            }
        }
        
        /// <remarks/>
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        public LangTextType DisplayName {
            get {
                return this.displayNameField;
            }
            set {
                this.displayNameField = value;
            }
        }
        
        /// <remarks/>
        public LangTextType Comment {
            get {
                return this.commentField;
            }
            set {
                this.commentField = value;
            }
        }
        
        /// <remarks/>
        public string ContextId {
            get {
                return this.contextIdField;
            }
            set {
                this.contextIdField = value;
            }
        }
        
        /// <remarks/>
        public DataAreaTypeByteSize ByteSize {
            get {
                return this.byteSizeField;
            }
            set {
                this.byteSizeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Exclude")]
        public string[] Exclude {
            get {
                return this.excludeField;
            }
            set {
                this.excludeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Symbol")]
        public SymbolType[] Symbol {
            get {
                return this.symbolField;
            }
            set {
                this.symbolField = value;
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
        [System.Xml.Serialization.XmlArrayItemAttribute("Relation", IsNullable=false)]
        public RelationsTypeRelation[] Relations {
            get {
                return this.relationsField;
            }
            set {
                this.relationsField = value;
            }
        }
        
        /// <remarks/>
        public DataAreaTypeXml Xml {
            get {
                return this.xmlField;
            }
            set {
                this.xmlField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool DisableCodeGeneration {
            get {
                return this.disableCodeGenerationField;
            }
            set {
                this.disableCodeGenerationField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DisableCodeGenerationSpecified {
            get {
                return this.disableCodeGenerationFieldSpecified;
            }
            set {
                this.disableCodeGenerationFieldSpecified = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class DataAreaTypeAreaNo {
        
        private DataAreaTypeAreaNoAreaType areaTypeField;
        
        private bool areaTypeFieldSpecified;
        
        private bool childAreaField;
        
        private bool childAreaFieldSpecified;
        
        private bool allowChildAreasField;
        
        private bool allowChildAreasFieldSpecified;
        
        private bool createSymbolsField;
        
        private bool createSymbolsFieldSpecified;
        
        private bool createSymbolAreaTypeField;
        
        private bool createSymbolAreaTypeFieldSpecified;
        
        private string createDataTypeField;
        
        private bool showSymbolsField;
        
        private bool showSymbolsFieldSpecified;
        
        private string areaSpanField;
        
        private bool disableGetField;
        
        private bool disableGetFieldSpecified;
        
        private bool disableSetField;
        
        private bool disableSetFieldSpecified;
        
        private bool dynamicAreaField;
        
        private bool dynamicAreaFieldSpecified;
        
        private bool optionalAreaField;
        
        private bool optionalAreaFieldSpecified;
        
        private bool disabledField;
        
        private bool disabledFieldSpecified;
        
        private bool flexibleAreaField;
        
        private bool flexibleAreaFieldSpecified;
        
        private int alignmentBitsField;
        
        private bool alignmentBitsFieldSpecified;
        
        private string valueField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public DataAreaTypeAreaNoAreaType AreaType {
            get {
                return this.areaTypeField;
            }
            set {
                this.areaTypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AreaTypeSpecified {
            get {
                return this.areaTypeFieldSpecified;
            }
            set {
                this.areaTypeFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool ChildArea {
            get {
                return this.childAreaField;
            }
            set {
                this.childAreaField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ChildAreaSpecified {
            get {
                return this.childAreaFieldSpecified;
            }
            set {
                this.childAreaFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool AllowChildAreas {
            get {
                return this.allowChildAreasField;
            }
            set {
                this.allowChildAreasField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AllowChildAreasSpecified {
            get {
                return this.allowChildAreasFieldSpecified;
            }
            set {
                this.allowChildAreasFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool CreateSymbols {
            get {
                return this.createSymbolsField;
            }
            set {
                this.createSymbolsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CreateSymbolsSpecified {
            get {
                return this.createSymbolsFieldSpecified;
            }
            set {
                this.createSymbolsFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool CreateSymbolAreaType {
            get {
                return this.createSymbolAreaTypeField;
            }
            set {
                this.createSymbolAreaTypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CreateSymbolAreaTypeSpecified {
            get {
                return this.createSymbolAreaTypeFieldSpecified;
            }
            set {
                this.createSymbolAreaTypeFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string CreateDataType {
            get {
                return this.createDataTypeField;
            }
            set {
                this.createDataTypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool ShowSymbols {
            get {
                return this.showSymbolsField;
            }
            set {
                this.showSymbolsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ShowSymbolsSpecified {
            get {
                return this.showSymbolsFieldSpecified;
            }
            set {
                this.showSymbolsFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string AreaSpan {
            get {
                return this.areaSpanField;
            }
            set {
                this.areaSpanField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool DisableGet {
            get {
                return this.disableGetField;
            }
            set {
                this.disableGetField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DisableGetSpecified {
            get {
                return this.disableGetFieldSpecified;
            }
            set {
                this.disableGetFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool DisableSet {
            get {
                return this.disableSetField;
            }
            set {
                this.disableSetField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DisableSetSpecified {
            get {
                return this.disableSetFieldSpecified;
            }
            set {
                this.disableSetFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool DynamicArea {
            get {
                return this.dynamicAreaField;
            }
            set {
                this.dynamicAreaField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DynamicAreaSpecified {
            get {
                return this.dynamicAreaFieldSpecified;
            }
            set {
                this.dynamicAreaFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool OptionalArea {
            get {
                return this.optionalAreaField;
            }
            set {
                this.optionalAreaField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OptionalAreaSpecified {
            get {
                return this.optionalAreaFieldSpecified;
            }
            set {
                this.optionalAreaFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Disabled {
            get {
                return this.disabledField;
            }
            set {
                this.disabledField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DisabledSpecified {
            get {
                return this.disabledFieldSpecified;
            }
            set {
                this.disabledFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool FlexibleArea {
            get {
                return this.flexibleAreaField;
            }
            set {
                this.flexibleAreaField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FlexibleAreaSpecified {
            get {
                return this.flexibleAreaFieldSpecified;
            }
            set {
                this.flexibleAreaFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int AlignmentBits {
            get {
                return this.alignmentBitsField;
            }
            set {
                this.alignmentBitsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AlignmentBitsSpecified {
            get {
                return this.alignmentBitsFieldSpecified;
            }
            set {
                this.alignmentBitsFieldSpecified = value;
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
