namespace CalreTra.TcBaseData {
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <remarks/>
    [System.Serializable()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    public class DiagnosticsTypeDiagMessage {

        private string textIdField;

        private NameType[] messageTextField;

        private NameType[] descriptionField;

        private DiagnosticsTypeDiagMessageFlags flagsField;

        private DiagnosticsTypeDiagMessageCauseRemedy[] causeRemedyField;

        private NameType[] infoField;

        private NameType[] hintField;

        private NameType[] uRLField;

        /// <remarks/>
        public string TextId {
            get {
                return this.textIdField;
            }
            set {
                this.textIdField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("MessageText")]
        public NameType[] MessageText {
            get {
                return this.messageTextField;
            }
            set {
                this.messageTextField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Description")]
        public NameType[] Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }

        /// <remarks/>
        public DiagnosticsTypeDiagMessageFlags Flags {
            get {
                return this.flagsField;
            }
            set {
                this.flagsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("CauseRemedy")]
        public DiagnosticsTypeDiagMessageCauseRemedy[] CauseRemedy {
            get {
                return this.causeRemedyField;
            }
            set {
                this.causeRemedyField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Info")]
        public NameType[] Info {
            get {
                return this.infoField;
            }
            set {
                this.infoField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Hint")]
        public NameType[] Hint {
            get {
                return this.hintField;
            }
            set {
                this.hintField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("URL")]
        public NameType[] URL {
            get {
                return this.uRLField;
            }
            set {
                this.uRLField = value;
            }
        }

        public DiagnosticsTypeDiagMessage Clone()
        {
            var clone = new DiagnosticsTypeDiagMessage();

            clone.TextId = TextId;

            if (MessageText != null)
            {
                clone.MessageText = Extra.CloneNameTypes(MessageText);
            }

            if (Description != null)
            {
                clone.Description = Extra.CloneNameTypes(Description);
            }

            if (Flags != null)
            {
                clone.Flags = Flags.Clone();
            }

            if (CauseRemedy != null)
            {
                var causeRemedies = new List<DiagnosticsTypeDiagMessageCauseRemedy>();

                foreach (var causeRemedy in CauseRemedy)
                {
                    causeRemedies.Add(causeRemedy.Clone());
                }

                clone.CauseRemedy = causeRemedies.ToArray();
            }

            if (Info != null)
            {
                clone.Info = Extra.CloneNameTypes(Info);
            }

            if (Hint != null)
            {
                clone.Hint = Extra.CloneNameTypes(Hint);
            }

            if (URL != null)
            {
                clone.URL = Extra.CloneNameTypes(URL);
            }

            return clone;
        }
    }

    /// <remarks/>
    [System.Serializable()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    public class DiagnosticsTypeDiagMessageFlags {

        private DiagnosticsTypeDiagMessageFlagsDiagClass diagClassField;

        private bool diagClassFieldSpecified;

        private int diagResetField;

        private bool diagResetFieldSpecified;

        private int diagReactionField;

        private bool diagReactionFieldSpecified;

        private int diagTypeField;

        private bool diagTypeFieldSpecified;

        /// <remarks/>
        public DiagnosticsTypeDiagMessageFlagsDiagClass DiagClass {
            get {
                return this.diagClassField;
            }
            set {
                this.diagClassField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DiagClassSpecified {
            get {
                return this.diagClassFieldSpecified;
            }
            set {
                this.diagClassFieldSpecified = value;
            }
        }

        /// <remarks/>
        public int DiagReset {
            get {
                return this.diagResetField;
            }
            set {
                this.diagResetField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DiagResetSpecified {
            get {
                return this.diagResetFieldSpecified;
            }
            set {
                this.diagResetFieldSpecified = value;
            }
        }

        /// <remarks/>
        public int DiagReaction {
            get {
                return this.diagReactionField;
            }
            set {
                this.diagReactionField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DiagReactionSpecified {
            get {
                return this.diagReactionFieldSpecified;
            }
            set {
                this.diagReactionFieldSpecified = value;
            }
        }

        /// <remarks/>
        public int DiagType {
            get {
                return this.diagTypeField;
            }
            set {
                this.diagTypeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DiagTypeSpecified {
            get {
                return this.diagTypeFieldSpecified;
            }
            set {
                this.diagTypeFieldSpecified = value;
            }
        }

        public DiagnosticsTypeDiagMessageFlags Clone()
        {
            return (DiagnosticsTypeDiagMessageFlags)MemberwiseClone();
        }
    }

    /// <remarks/>
    [System.Serializable()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    public class DiagnosticsTypeDiagMessageCauseRemedy {

        private NameType[] causeField;

        private NameType[] remedyField;

        private string idxField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Cause")]
        public NameType[] Cause {
            get {
                return this.causeField;
            }
            set {
                this.causeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Remedy")]
        public NameType[] Remedy {
            get {
                return this.remedyField;
            }
            set {
                this.remedyField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Idx {
            get {
                return this.idxField;
            }
            set {
                this.idxField = value;
            }
        }

        public DiagnosticsTypeDiagMessageCauseRemedy Clone()
        {
            var clone = new DiagnosticsTypeDiagMessageCauseRemedy();

            clone.Idx = Idx;

            if (Cause != null)
            {
                clone.Cause = Extra.CloneNameTypes(Cause);
            }

            if (Remedy != null)
            {
                clone.Remedy = Extra.CloneNameTypes(Remedy);
            }

            return clone;
        }
    }
}
