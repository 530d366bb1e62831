using System;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace CalreTra.TcBaseData
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class EntryType
    {
        
        private EntryTypeIndex indexField;
        
        private string subIndexField;
        
        private int bitLenField;
        
        private NameType[] nameField;
        
        private string commentField;
        
        private EntryTypeDataType dataTypeField;

        /// <remarks/>
        public EntryTypeIndex Index
        {
            get
            {
                return this.indexField;
            }
            set
            {
                this.indexField = value;
            }
        }
        
        /// <remarks/>
        public string SubIndex
        {
            get
            {
                return this.subIndexField;
            }
            set
            {
                this.subIndexField = value;
            }
        }
        
        /// <remarks/>
        public int BitLen
        {
            get
            {
                return this.bitLenField;
            }
            set
            {
                this.bitLenField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Name")]
        public NameType[] Name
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
        
        /// <remarks/>
        public string Comment
        {
            get
            {
                return this.commentField;
            }
            set
            {
                this.commentField = value;
            }
        }
        
        /// <remarks/>
        public EntryTypeDataType DataType
        {
            get
            {
                return this.dataTypeField;
            }
            set
            {
                this.dataTypeField = value;
            }
        }

        /// <remarks/>
        public ScalingOptionType Scaling { get; set; }

        /// <remarks/>
        public XElement GetXElement(string elename)
        {
            var item = new XElement(elename);
            if (Index != null)
                item.Add(Index.GetXElement("Index"));
            if (!string.IsNullOrEmpty(SubIndex))
                item.Add(new XElement("SubIndex", SubIndex));
            item.Add(new XElement("BitLen", BitLen));
            if (Name != null)
            {
                foreach (var name in Name)
                    item.Add(name.GetXElement("Name"));
            }
            if (!string.IsNullOrEmpty(Comment))
                item.Add(new XElement("Comment", Comment));
            if (DataType != null)
                item.Add(DataType.GetXElement("DataType"));
            else if (Scaling != null)
                item.Add(Scaling.GetXElement("Scaling"));
            return item;
        }

        /// <remarks/>
        internal EntryType Clone()
        {
            EntryType target = new EntryType();
            this.CopyTo(target);
            return target;
        }
        
        internal void CopyTo(EntryType target)
        {
            if ((this.indexField != null))
            {
                target.indexField = this.indexField.Clone();
            }
            target.subIndexField = this.subIndexField;
            target.bitLenField = this.bitLenField;
            if ((this.nameField != null))
            {
                if ((this.nameField.Length != 0))
                {
                    target.nameField = new NameType[this.nameField.Length];
                    for (int i = 0; (i < this.nameField.Length); i = (i + 1))
                    {
                        target.nameField[i] = this.nameField[i].Clone();
                    }
                }
            }
            target.commentField = this.commentField;
            if ((this.dataTypeField != null))
            {
                target.dataTypeField = this.dataTypeField.Clone();
            }
            if (Scaling != null)
            {
                target.Scaling = this.Scaling.Clone();
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class EntryTypeIndex
    {
        
        private bool dependOnSlotField;
        
        private bool dependOnSlotFieldSpecified;
        
        private bool dependOnSlotGroupField;
        
        private bool dependOnSlotGroupFieldSpecified;
        
        private string valueField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool DependOnSlot
        {
            get
            {
                return this.dependOnSlotField;
            }
            set
            {
                this.dependOnSlotField = value;
                this.DependOnSlotSpecified = true;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DependOnSlotSpecified
        {
            get
            {
                return this.dependOnSlotFieldSpecified;
            }
            set
            {
                this.dependOnSlotFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool DependOnSlotGroup
        {
            get
            {
                return this.dependOnSlotGroupField;
            }
            set
            {
                this.dependOnSlotGroupField = value;
                this.DependOnSlotGroupSpecified = true;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DependOnSlotGroupSpecified
        {
            get
            {
                return this.dependOnSlotGroupFieldSpecified;
            }
            set
            {
                this.dependOnSlotGroupFieldSpecified = value;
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

        internal XElement GetXElement(string eleName = "Index")
        {
            var item = new XElement(eleName, Value);
            if (DependOnSlotSpecified)
                item.Add(new XAttribute("DependOnSlot", DependOnSlot));
            if (DependOnSlotGroupSpecified)
                item.Add(new XAttribute("DependOnSlotGroup", DependOnSlotGroup));
            return item;
        }

        /// <remarks/>
        internal EntryTypeIndex Clone()
        {
            var target = new EntryTypeIndex();
            target.dependOnSlotField = this.dependOnSlotField;
            target.dependOnSlotFieldSpecified = this.dependOnSlotFieldSpecified;
            target.dependOnSlotGroupField = this.dependOnSlotGroupField;
            target.dependOnSlotGroupFieldSpecified = this.dependOnSlotGroupFieldSpecified;
            target.valueField = this.valueField;
            return target;
        }
    }
}
