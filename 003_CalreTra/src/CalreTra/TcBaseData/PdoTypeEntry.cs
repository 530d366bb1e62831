using System.Xml.Linq;

namespace CalreTra.TcBaseData
{
    /// <summary>
    /// An entry of a PDO: the entry type of the description plus whether it is fixed.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class PdoTypeEntry : EntryType
    {
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Fixed { get; set; }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FixedSpecified { get; set; }

        /// <remarks/>
        public new XElement GetXElement(string elename)
        {
            XElement item = base.GetXElement(elename);
            // A false Fixed is written only when FixedSpecified is set; a true value is always
            // written.
            if (this.FixedSpecified || this.Fixed)
                item.Add(new XAttribute("Fixed", this.Fixed));
            return item;
        }

        /// <remarks/>
        public new PdoTypeEntry Clone()
        {
            PdoTypeEntry target = new PdoTypeEntry();
            this.CopyTo(target);
            return target;
        }

        /// <remarks/>
        public void CopyTo(PdoTypeEntry target)
        {
            base.CopyTo(target);
            target.Fixed = this.Fixed;
            target.FixedSpecified = this.FixedSpecified;
        }
    }
}
