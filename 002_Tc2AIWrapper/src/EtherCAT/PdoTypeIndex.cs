using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Xml.Linq;

namespace Tc2AIWrapper.EtherCAT
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class PdoTypeIndex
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

        internal void ReadXml(XElement indexEle)
        {
            if (indexEle.Attribute("DependOnSlot") != null)
            {
                this.DependOnSlot = (bool)indexEle.Attribute("DependOnSlot");
            }
            if (indexEle.Attribute("DependOnSlotGroup") != null)
            {
                this.DependOnSlotGroup = (bool)indexEle.Attribute("DependOnSlotGroup");
            }
            this.Value = indexEle.Value;
        }
    }
}
