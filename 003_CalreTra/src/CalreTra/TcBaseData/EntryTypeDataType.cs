using System;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace CalreTra.TcBaseData
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class EntryTypeDataType
    {

        private string dScaleField;

        private EntryTypeDataTypeSwapData swapDataField;

        private bool swapDataFieldSpecified;

        private string valueField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string DScale
        {
            get
            {
                return this.dScaleField;
            }
            set
            {
                this.dScaleField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public EntryTypeDataTypeSwapData SwapData
        {
            get
            {
                return this.swapDataField;
            }
            set
            {
                this.swapDataField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute("SwapData")]
        public string SwapDataString
        {
            get { return SwapData.ToString(); }
            set
            {
                if (string.IsNullOrEmpty(value)) SwapData = EntryTypeDataTypeSwapData.Unknown;
                else SwapData = (EntryTypeDataTypeSwapData)Enum.Parse(typeof(EntryTypeDataTypeSwapData), value); ;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SwapDataSpecified
        {
            get
            {
                return this.swapDataFieldSpecified;
            }
            set
            {
                this.swapDataFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }

        /// <remarks/>
        public XElement GetXElement(string eleName = "DataType")
        {
            return new XElement(eleName, Value);
        }

        /// <remarks/>
        public EntryTypeDataType Clone()
        {
            var target = new EntryTypeDataType();
            target.dScaleField = this.dScaleField;
            target.swapDataField = this.swapDataField;
            target.swapDataFieldSpecified = this.swapDataFieldSpecified;
            target.valueField = this.valueField;
            return target;
        }
    }
}
