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
    public class PdoTypeExclude
    {

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool DependOnSlot;

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DependOnSlotSpecified;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool DependOnSlotGroup;

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DependOnSlotGroupSpecified;

        /// <remarks/>
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value;

        internal void ReadXml(XElement excludeEle)
        {
            if (excludeEle.Attribute("DependOnSlot") != null)
            {
                this.DependOnSlot = (bool)excludeEle.Attribute("DependOnSlot");
            }
            if (excludeEle.Attribute("DependOnSlotGroup") != null)
            {
                this.DependOnSlotGroup = (bool)excludeEle.Attribute("DependOnSlotGroup");
            }
            this.Value = excludeEle.Value;
        }
    }
}
