using System.Collections.Generic;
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
    public class PdoType {

        private PdoTypeIndex indexField;

        private NameType[] nameField;

        private PdoTypeExclude[] excludeField;

        private List<PdoTypeEntry> entryField = new List<PdoTypeEntry>();

        private int[] excludedSmField;

        private bool fixedField;

        private bool fixedFieldSpecified;

        private bool mandatoryField;

        private bool mandatoryFieldSpecified;

        private bool virtualField;

        private bool virtualFieldSpecified;

        private int smField;

        private bool smFieldSpecified;

        private int suField;

        private bool suFieldSpecified;

        private int pdoOrderField;

        private bool pdoOrderFieldSpecified;

        private int oSFacField;

        private bool oSFacFieldSpecified;

        private int oSMinField;

        private bool oSMinFieldSpecified;

        private int oSMaxField;

        private bool oSMaxFieldSpecified;

        private int oSIndexIncField;

        private bool oSIndexIncFieldSpecified;

        private bool overwrittenByModuleField;

        private bool overwrittenByModuleFieldSpecified;

        private bool sRA_ParameterField;

        private bool sRA_ParameterFieldSpecified;

        /// <remarks/>
        public PdoTypeIndex Index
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
        [System.Xml.Serialization.XmlElementAttribute("Exclude")]
        public PdoTypeExclude[] Exclude
        {
            get
            {
                return this.excludeField;
            }
            set
            {
                this.excludeField = value;
            }
        }

        /// <remarks/>
        [XmlElement("Entry")]
        public List<PdoTypeEntry> Entry
        {
            get
            {
                return this.entryField;
            }
            set
            {
                this.entryField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ExcludedSm")]
        public int[] ExcludedSm
        {
            get
            {
                return this.excludedSmField;
            }
            set
            {
                this.excludedSmField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Fixed
        {
            get
            {
                return this.fixedField;
            }
            set
            {
                this.fixedField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FixedSpecified
        {
            get
            {
                return this.fixedFieldSpecified;
            }
            set
            {
                this.fixedFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Mandatory
        {
            get
            {
                return this.mandatoryField;
            }
            set
            {
                this.mandatoryField = value;
                this.MandatorySpecified = true;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MandatorySpecified
        {
            get
            {
                return this.mandatoryFieldSpecified;
            }
            set
            {
                this.mandatoryFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Virtual
        {
            get
            {
                return this.virtualField;
            }
            set
            {
                this.virtualField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VirtualSpecified
        {
            get
            {
                return this.virtualFieldSpecified;
            }
            set
            {
                this.virtualFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Sm
        {
            get
            {
                return this.smField;
            }
            set
            {
                this.smField = value;
                this.SmSpecified = (value > 0);
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SmSpecified
        {
            get
            {
                return this.smFieldSpecified;
            }
            set
            {
                this.smFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Su
        {
            get
            {
                return this.suField;
            }
            set
            {
                this.suField = value;
                this.SuSpecified = (value > 0);
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SuSpecified
        {
            get
            {
                return this.suFieldSpecified;
            }
            set
            {
                this.suFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int PdoOrder
        {
            get
            {
                return this.pdoOrderField;
            }
            set
            {
                this.pdoOrderField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PdoOrderSpecified
        {
            get
            {
                return this.pdoOrderFieldSpecified;
            }
            set
            {
                this.pdoOrderFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int OSFac
        {
            get
            {
                return this.oSFacField;
            }
            set
            {
                this.oSFacField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OSFacSpecified
        {
            get
            {
                return this.oSFacFieldSpecified;
            }
            set
            {
                this.oSFacFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int OSMin
        {
            get
            {
                return this.oSMinField;
            }
            set
            {
                this.oSMinField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OSMinSpecified
        {
            get
            {
                return this.oSMinFieldSpecified;
            }
            set
            {
                this.oSMinFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int OSMax
        {
            get
            {
                return this.oSMaxField;
            }
            set
            {
                this.oSMaxField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OSMaxSpecified
        {
            get
            {
                return this.oSMaxFieldSpecified;
            }
            set
            {
                this.oSMaxFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int OSIndexInc
        {
            get
            {
                return this.oSIndexIncField;
            }
            set
            {
                this.oSIndexIncField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OSIndexIncSpecified
        {
            get
            {
                return this.oSIndexIncFieldSpecified;
            }
            set
            {
                this.oSIndexIncFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool OverwrittenByModule
        {
            get
            {
                return this.overwrittenByModuleField;
            }
            set
            {
                this.overwrittenByModuleField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OverwrittenByModuleSpecified
        {
            get
            {
                return this.overwrittenByModuleFieldSpecified;
            }
            set
            {
                this.overwrittenByModuleFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool SRA_Parameter
        {
            get
            {
                return this.sRA_ParameterField;
            }
            set
            {
                this.sRA_ParameterField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SRA_ParameterSpecified
        {
            get
            {
                return this.sRA_ParameterFieldSpecified;
            }
            set
            {
                this.sRA_ParameterFieldSpecified = value;
            }
        }

        internal XElement GetXElement(string name)
        {
            var rt = new XElement(name);
            if (Mandatory) rt.Add(new XAttribute("Mandatory", Mandatory));
            if (Fixed) rt.Add(new XAttribute("Fixed", Fixed));
            if (SmSpecified) rt.Add(new XAttribute("Sm", Sm));
            if (SuSpecified) rt.Add(new XAttribute("Su", Su));
            if (Index != null)
                rt.Add(Index.GetXElement("Index"));
            if (Name != null)
            {
                foreach (var name1 in Name)
                    rt.Add(name1.GetXElement("Name"));
            }
            if (Entry != null)
            {
                foreach (var entry in Entry)
                {
                    if (entry.Index == null || Extra.ParseHexDecStringToInt(entry.Index.Value)<0) continue;
                    rt.Add(entry.GetXElement("Entry"));
                }
            }

            return rt;
        }

        /// <remarks/>
        public PdoType Clone()
        {
            var target = new PdoType();
            target.mandatoryFieldSpecified = this.mandatoryFieldSpecified;
            target.mandatoryField = this.mandatoryField;
            target.smFieldSpecified = this.smFieldSpecified;
            target.smField = this.smField;
            target.suFieldSpecified = this.suFieldSpecified;
            target.suField = this.suField;
            
            target.Fixed = Fixed;
            target.FixedSpecified = FixedSpecified;

            if ((this.indexField != null))
            {
                target.indexField = this.indexField.Clone();
            }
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
            if ((this.entryField != null))
            {
                target.entryField = new List<PdoTypeEntry>();
                foreach (var item in this.entryField)
                {
                    target.entryField.Add(item.Clone());
                }
            }
            return target;
        }
    }


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class PdoTypeIndex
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

        internal XElement GetXElement(string eleName)
        {
            var item =  new XElement(eleName, Value);
            if (DependOnSlotSpecified)
                item.Add(new XAttribute("DependOnSlot", DependOnSlot));
            if (DependOnSlotGroupSpecified)
                item.Add(new XAttribute("DependOnSlotGroup", DependOnSlotGroup));
            return item;
        }

        /// <remarks/>
        public PdoTypeIndex Clone()
        {
            return new PdoTypeIndex()
            {
                dependOnSlotField = this.dependOnSlotField,
                dependOnSlotFieldSpecified = this.dependOnSlotFieldSpecified,
                dependOnSlotGroupField = this.dependOnSlotGroupField,
                dependOnSlotGroupFieldSpecified = this.dependOnSlotGroupFieldSpecified,
                valueField = this.valueField,
            };
        }

    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class PdoTypeExclude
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

        internal XElement GetXElement(string eleName)
        {
            var item = new XElement(eleName, Value);
            if (DependOnSlotSpecified)
                item.Add(new XAttribute("DependOnSlot", DependOnSlot));
            if (DependOnSlotGroupSpecified)
                item.Add(new XAttribute("DependOnSlotGroup", DependOnSlotGroup));
            return item;
        }

        /// <remarks/>
        public PdoTypeExclude Clone()
        {
            return this.MemberwiseClone() as PdoTypeExclude;
        }
    }
}
