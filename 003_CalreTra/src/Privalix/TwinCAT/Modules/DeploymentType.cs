namespace Privalix.TwinCAT.Modules {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DeploymentType {
        
        private DeploymentTypeFileEntry[] fileEntryField;
        
        private DeploymentTypeDependsOn[] dependsOnField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("FileEntry")]
        public DeploymentTypeFileEntry[] FileEntry {
            get {
                return this.fileEntryField;
            }
            set {
                this.fileEntryField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("DependsOn")]
        public DeploymentTypeDependsOn[] DependsOn {
            get {
                return this.dependsOnField;
            }
            set {
                this.dependsOnField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class DeploymentTypeFileEntry {
        
        private DeploymentTypeFileEntryEvent eventField;
        
        private object[] itemsField;
        
        private ItemsChoiceType3[] itemsElementNameField;

        private string targetPlatformField;
        
        private DeploymentTypeFileEntryCheckSource checkSourceField;
        
        private bool checkSourceFieldSpecified;
        
        private bool renameDestinationField;
        
        private bool renameDestinationFieldSpecified;
        
        private DeploymentTypeFileEntryEncryptionBehavior encryptionBehaviorField;
        
        private bool encryptionBehaviorFieldSpecified;
        
        /// <remarks/>
        public DeploymentTypeFileEntryEvent Event {
            get {
                return this.eventField;
            }
            set {
                this.eventField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("DestinationFile", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("Execute", typeof(DeploymentTypeFileEntryExecute))]
        [System.Xml.Serialization.XmlElementAttribute("ProjectFile", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("SourceFile", typeof(string))]
        [System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemsElementName")]
        public object[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ItemsElementName")]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ItemsChoiceType3[] ItemsElementName {
            get {
                return this.itemsElementNameField;
            }
            set {
                this.itemsElementNameField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string TargetPlatform {
            get {
                return this.targetPlatformField;
            }
            set {
                this.targetPlatformField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public DeploymentTypeFileEntryCheckSource CheckSource {
            get {
                return this.checkSourceField;
            }
            set {
                this.checkSourceField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CheckSourceSpecified {
            get {
                return this.checkSourceFieldSpecified;
            }
            set {
                this.checkSourceFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool RenameDestination {
            get {
                return this.renameDestinationField;
            }
            set {
                this.renameDestinationField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RenameDestinationSpecified {
            get {
                return this.renameDestinationFieldSpecified;
            }
            set {
                this.renameDestinationFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public DeploymentTypeFileEntryEncryptionBehavior EncryptionBehavior {
            get {
                return this.encryptionBehaviorField;
            }
            set {
                this.encryptionBehaviorField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EncryptionBehaviorSpecified {
            get {
                return this.encryptionBehaviorFieldSpecified;
            }
            set {
                this.encryptionBehaviorFieldSpecified = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class DeploymentTypeFileEntryEvent {
        
        private bool activateConfigurationField;
        
        private bool activateConfigurationFieldSpecified;
        
        private bool plcDownloadField;
        
        private bool plcDownloadFieldSpecified;
        
        private bool plcOnlineChangeField;
        
        private bool plcOnlineChangeFieldSpecified;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool ActivateConfiguration {
            get {
                return this.activateConfigurationField;
            }
            set {
                this.activateConfigurationField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ActivateConfigurationSpecified {
            get {
                return this.activateConfigurationFieldSpecified;
            }
            set {
                this.activateConfigurationFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool PlcDownload {
            get {
                return this.plcDownloadField;
            }
            set {
                this.plcDownloadField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PlcDownloadSpecified {
            get {
                return this.plcDownloadFieldSpecified;
            }
            set {
                this.plcDownloadFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool PlcOnlineChange {
            get {
                return this.plcOnlineChangeField;
            }
            set {
                this.plcOnlineChangeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PlcOnlineChangeSpecified {
            get {
                return this.plcOnlineChangeFieldSpecified;
            }
            set {
                this.plcOnlineChangeFieldSpecified = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class DeploymentTypeDependsOn {
        
        private object itemField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("CLSID", typeof(CLSIDType))]
        [System.Xml.Serialization.XmlElementAttribute("LibraryId", typeof(string))]
        public object Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class CLSIDType {
        
        private string classFactoryField;
        
        private bool realTimeInstantiableField;
        
        private bool realTimeInstantiableFieldSpecified;
        
        private string valueField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ClassFactory {
            get {
                return this.classFactoryField;
            }
            set {
                this.classFactoryField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool RealTimeInstantiable {
            get {
                return this.realTimeInstantiableField;
            }
            set {
                this.realTimeInstantiableField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RealTimeInstantiableSpecified {
            get {
                return this.realTimeInstantiableFieldSpecified;
            }
            set {
                this.realTimeInstantiableFieldSpecified = value;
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
