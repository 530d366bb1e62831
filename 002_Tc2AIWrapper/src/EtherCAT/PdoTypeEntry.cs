using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Tc2AIWrapper.EtherCAT
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class PdoTypeEntry : EntryType
    {

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Fixed;

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FixedSpecified;

        internal void ReadXml(XElement entryEle)
        {
            base.ReadXml(entryEle);
            if (entryEle.Attribute("Fixed") != null)
            {
                this.Fixed = MyExtensions.ParseStringToBool(entryEle.Attribute("Fixed").Value);
                this.FixedSpecified = true;
            }
        }
    }
}
