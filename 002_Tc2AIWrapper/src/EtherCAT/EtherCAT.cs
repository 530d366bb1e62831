using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml;
using System.Xml.Serialization;
using TCatSysManagerLib;
using System.Xml.Schema;
using Tc2AIWrapper.Diagnostics;
using System.Xml.Linq;

namespace Tc2AIWrapper.EtherCAT
{
  [System.Serializable]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
  public enum EtherCATPortPhysicTypeEnum {
    NONE,
			
    Y,
			
    F,
			
    B,
			
    K,
  }


  [System.Serializable()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
  public class EntryTypeIndex {
    
    [System.Xml.Serialization.XmlTextAttribute()]
    public string Value;

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public bool DependOnSlot;
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool DependOnSlotSpecified;

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public bool DependOnSlotGroup;
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool DependOnSlotGroupSpecified;

    internal void ReadXml(XElement indexEle)
    {
      if (indexEle.Attribute("DependOnSlot") != null)
      {
        this.DependOnSlot = (bool)indexEle.Attribute("DependOnSlot");
        DependOnSlotSpecified = true;
      }

      if (indexEle.Attribute("DependOnSlotGroup") != null)
      {
        this.DependOnSlotGroup = (bool)indexEle.Attribute("DependOnSlotGroup");
        DependOnSlotGroupSpecified = true;
      }

      this.Value = indexEle.Value;
    }
  }
  
  [System.Serializable]
  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
  public class EntryTypeDataType {
    
    [System.Xml.Serialization.XmlTextAttribute()]
    public string Value;

    internal void ReadXml(XElement dataTypeEle)
    {
      this.Value = dataTypeEle.Value;
    }
  }

  [System.Serializable]
  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
  public enum EntryTypeDataTypeDScale {
    
    [System.Xml.Serialization.XmlEnumAttribute("+/-10")]
    Item10,
    
    [System.Xml.Serialization.XmlEnumAttribute("0-10")]
    Item010,
    
    [System.Xml.Serialization.XmlEnumAttribute("0-20")]
    Item020,
    
    [System.Xml.Serialization.XmlEnumAttribute("4-20")]
    Item420,
    
    [System.Xml.Serialization.XmlEnumAttribute("0.1°")]
    Item01,
    
    [System.Xml.Serialization.XmlEnumAttribute("0-10(16)")]
    Item01016,
    
    [System.Xml.Serialization.XmlEnumAttribute("0-20(16)")]
    Item02016,
    
    [System.Xml.Serialization.XmlEnumAttribute("4-20(16)")]
    Item42016,
    
    [System.Xml.Serialization.XmlEnumAttribute("0.01°")]
    Item001,
    
    [System.Xml.Serialization.XmlEnumAttribute("0-5")]
    Item05,
    
    [System.Xml.Serialization.XmlEnumAttribute("0-30")]
    Item030,
    
    [System.Xml.Serialization.XmlEnumAttribute("0-50")]
    Item050,
    
    [System.Xml.Serialization.XmlEnumAttribute("+/-5")]
    Item5,
    
    [System.Xml.Serialization.XmlEnumAttribute("+/-2.5")]
    Item25,
    
    [System.Xml.Serialization.XmlEnumAttribute("+/-100")]
    Item100,
    
    [System.Xml.Serialization.XmlEnumAttribute("0-5(16)")]
    Item0516,
    
    [System.Xml.Serialization.XmlEnumAttribute("0-30(16)")]
    Item03016,
    
    [System.Xml.Serialization.XmlEnumAttribute("0-50(16)")]
    Item05016,
    
    [System.Xml.Serialization.XmlEnumAttribute("+/-75mV")]
    Item75mV,
  }

  [System.Serializable]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
  public enum EtherCATPhysicPortEnum {
    
    A,
    
    B,
    
    C,
    
    D,
  }
}
