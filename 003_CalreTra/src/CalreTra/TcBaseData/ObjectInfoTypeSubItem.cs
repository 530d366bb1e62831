namespace CalreTra.TcBaseData
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.Serializable()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    public class ObjectInfoTypeSubItem
    {
        private string nameField;

        /// <remarks/>
        public string Name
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

        
        private ObjectInfoType infoField;

        /// <remarks/>
        public ObjectInfoType Info
        {
            get
            {
                return this.infoField;
            }
            set
            {
                this.infoField = value;
            }
        }

        internal ObjectInfoTypeSubItem Clone()
        {
            var clone = new ObjectInfoTypeSubItem();

            if (!string.IsNullOrEmpty(Name))
            {
                clone.Name = string.Copy(Name);
            }

            if (Info != null)
            {
                clone.Info = Info.Clone();
            }

            return clone;
        }
    }
}
