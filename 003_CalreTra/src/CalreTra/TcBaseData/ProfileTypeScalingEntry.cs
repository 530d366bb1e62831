using System.Xml.Serialization;

namespace CalreTra.TcBaseData
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ProfileTypeScalingEntry : ScalingType
    {
        
        private string idField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Id
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
            }
        }

        /// <remarks/>
        public new ProfileTypeScalingEntry Clone()
        {
            var item = base.Clone();
            var target = new ProfileTypeScalingEntry();
            item.CopyTo(target);
            target.Id = Id;
            return target;
        }
    }
}
