using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Xml.Linq;
using System.Xml;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// This class represent a CoE parameter for watch log, it can be:
    /// Index.SubIndex, such as 8010:01
    /// Or SlotGroupId + SlotId + ModuleIndent + index + subIndex
    /// </summary>
    public class TcDMDriveWatchLogParaCoE
    {
        /// <summary>
        /// Gets, sets value of Index
        /// </summary>
        public int Index
        {
            get; set;
        }

        /// <summary>
        /// Gets, sets value of SubIndex
        /// </summary>
        public int? SubIndex
        {
            get; set;
        }

        /// <summary>
        /// Gets, sets value of SlotGroupId
        /// </summary>
        public int? SlotGroupId
        {
            get; set;
        }

        /// <summary>
        /// Gets, sets value of SlotId
        /// </summary>
        public int? SlotId
        {
            get; set;
        }

        /// <summary>
        /// Gets, sets value of ModuleIndent
        /// </summary>
        public uint? ModuleIndent
        {
            get; set;
        }

        /// <summary>
        /// Get Xml xelement represent this object
        /// </summary>
        /// <param name="xname">set name of xml element</param>
        /// <returns>instance of xml element</returns>
        public XElement GetXElement(string xname = "WatchLogParaCoE")
        {
            XElement xele = new XElement(xname);
            // Index is always written, even when it is 0. ReadXml leaves Index at 0 when the
            // attribute is missing.
            xele.Add(new XAttribute("Index", this.Index.ToString()));

            // Optional address parts are written only when set, so a round trip keeps null as null
            // rather than 0.
            if (SubIndex.HasValue)
            {
                xele.Add(new XAttribute("SubIndex", this.SubIndex.Value.ToString()));
            }

            if (SlotGroupId.HasValue)
            {
                xele.Add(new XAttribute("SlotGroupId", this.SlotGroupId.Value.ToString()));
            }

            if (SlotId.HasValue)
            {
                xele.Add(new XAttribute("SlotId", this.SlotId.Value.ToString()));
            }

            if (ModuleIndent.HasValue)
            {
                xele.Add(new XAttribute("ModuleIndent", this.ModuleIndent.Value.ToString()));
            }
            return xele;
        }

        internal void ReadXml(XElement xeleThis)
        {
            if (xeleThis != null)
            {
                XAttribute attrIndex = xeleThis.Attribute("Index");
                if (attrIndex != null)
                {
                    this.Index = XmlConvert.ToInt32(attrIndex.Value);
                }

                XAttribute attrSubIndex = xeleThis.Attribute("SubIndex");
                if (attrSubIndex != null)
                {
                    this.SubIndex = XmlConvert.ToInt32(attrSubIndex.Value);
                }

                XAttribute attrSlotGroupId = xeleThis.Attribute("SlotGroupId");
                if (attrSlotGroupId != null)
                {
                    this.SlotGroupId = XmlConvert.ToInt32(attrSlotGroupId.Value);
                }

                XAttribute attrSlotId = xeleThis.Attribute("SlotId");
                if (attrSlotId != null)
                {
                    this.SlotId = XmlConvert.ToInt32(attrSlotId.Value);
                }

                XAttribute attrModuleIndent = xeleThis.Attribute("ModuleIndent");
                if (attrModuleIndent != null)
                {
                    // ModuleIndent is unsigned. A negative value in the file throws an
                    // OverflowException.
                    this.ModuleIndent = XmlConvert.ToUInt32(attrModuleIndent.Value);
                }
            }
        }

        internal TcDMDriveWatchLogParaCoE Clone()
        {
            // All members are value types or nullable value types, so a shallow copy is a full
            // copy.
            return (TcDMDriveWatchLogParaCoE)MemberwiseClone();
        }
    }

    /// <summary>
    /// This class represent a SoE parameter for watch log
    /// </summary>
    public class TcDMDriveWatchLogParaSoE
    {
        /// <summary>
        /// Get, set value of Index
        /// </summary>
        public int Index
        {
            get; set;
        }

        /// <summary>
        /// Gets, sets value of SubItemPath such as S1_ or P1_ or P20_ or P21_
        /// </summary>
        public string SubItemPath
        {
            get; set;
        }

        /// <summary>
        /// Get Xml xelement represent this object
        /// </summary>
        /// <param name="xname">set name of xml element</param>
        /// <returns>instance of xml element</returns>
        public XElement GetXElement(string xname = "WatchLogParaSoE")
        {
            XElement xele = new XElement(xname);

            xele.Add(new XAttribute("Index", this.Index.ToString()));

            // Both a null and an empty SubItemPath are omitted, and both read back as null.
            if (!string.IsNullOrEmpty(this.SubItemPath))
            {
                xele.Add(new XAttribute("SubItemPath", SubItemPath));
            }
            return xele;
        }

        internal void ReadXml(XElement xeleThis)
        {
            if (xeleThis != null)
            {
                XAttribute attrIndex = xeleThis.Attribute("Index");
                if (attrIndex != null)
                {
                    this.Index = XmlConvert.ToInt32(attrIndex.Value);
                }

                XAttribute attrSubItemPath = xeleThis.Attribute("SubItemPath");
                if (attrSubItemPath != null)
                {
                    this.SubItemPath = attrSubItemPath.Value;
                }
            }
        }

        internal TcDMDriveWatchLogParaSoE Clone()
        {
            // The string SubItemPath is shared by reference. Strings are immutable, so this
            // shallow copy acts as a full one.
            return (TcDMDriveWatchLogParaSoE)MemberwiseClone();
        }
    }

    /// <summary>
    /// This class represent a dependent condition on a watch log item based on another watch item
    /// It is for CoE signals
    /// </summary>
    public class TcDMDriveWatchLogItemDependOnCondition
    {
        /// <summary>
        /// Gets, set value of condition value
        /// </summary>
        public string ConditionValue
        {
            get; set;
        }

        /// <summary>
        /// Corresponding watch log item
        /// </summary>
        public TcDMDriveWatchLogItem WatchLogItem
        {
            get; set;
        }

        /// <summary>
        /// Get Xml xelement represent this object
        /// </summary>
        /// <param name="xname">set name of xml element</param>
        /// <returns>instance of xml element</returns>
        public XElement GetXElement(string xname = "Condition")
        {
            XElement xele = new XElement(xname);

            // An empty ConditionValue is omitted. Such a condition is then never matched by
            // LookupMatchedConditionWatchLogItem.
            if (!string.IsNullOrEmpty(this.ConditionValue))
            {
                xele.Add(new XAttribute("Value", this.ConditionValue));
            }

            if (this.WatchLogItem != null)
            {
                xele.Add(this.WatchLogItem.GetXElement("WatchLogItem"));
            }
            return xele;
        }

        internal void ReadXml(XElement xeleThis)
        {
            // Unlike the other ReadXml methods, this one has no null check, so xeleThis must not
            // be null.
            XAttribute attrConditionValue = xeleThis.Attribute("Value");
            if (attrConditionValue != null)
            {
                this.ConditionValue = attrConditionValue.Value;
            }

            XElement xeleWatchLogItem = xeleThis.Element("WatchLogItem");
            if (xeleWatchLogItem != null)
            {
                // The condition's item is rebuilt from XML. It is a separate object from any item
                // in the watch log list.
                this.WatchLogItem = new TcDMDriveWatchLogItem();
                this.WatchLogItem.ReadXml(xeleWatchLogItem);
            }

            return;
        }

        internal TcDMDriveWatchLogItemDependOnCondition Clone()
        {
            // A new instance is built here instead of MemberwiseClone, so the nested WatchLogItem
            // is cloned and not shared.
            TcDMDriveWatchLogItemDependOnCondition result = new TcDMDriveWatchLogItemDependOnCondition();
            result.ConditionValue = this.ConditionValue;

            if (this.WatchLogItem != null)
            {
                result.WatchLogItem = this.WatchLogItem.Clone();
            }

            return result;
        }
    }

    /// <summary>
    /// This class represent a dependent value of a signal to another signal condition
    /// For example, The signal FB1_WS_FilterVelWfb is always 0, when signal FB1_WC_VelCtrl is set FALSE.
    /// FB1_WS_FilterVelWfb depends on FB1_WC_VelCtrl, so the Depend object is FB1_WC_VelCtrl
    /// </summary>
    public class TcDMDriveWatchLogItemDependOn
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public TcDMDriveWatchLogItemDependOn()
        {
            this.Conditions = new List<TcDMDriveWatchLogItemDependOnCondition>();
        }

        /// <summary>
        /// Depend on signal
        /// </summary>
        public TcDMDriveWatchLogItem DependOnItem
        {
            get; set;
        }

        /// <summary>
        /// dependent condition based on signal value
        /// </summary>
        public List<TcDMDriveWatchLogItemDependOnCondition> Conditions
        {
            get; private set;
        }

        /// <summary>
        /// Lookup for watch log item when corresponding condition is matched
        /// This only works when the result is CoE signal, not work for SoE signal
        /// </summary>
        /// <param name="dValCondition">condition value</param>
        /// <returns>watch item value</returns>
        public TcDMDriveWatchLogItem LookupMatchedConditionWatchLogItem(double dValCondition)
        {
            // The conditions are tried in list order, and the first one that matches wins. If
            // there are no conditions, or nothing matches, the result is null.
            if (Conditions!=null && Conditions.Count>0)
            {
                foreach (TcDMDriveWatchLogItemDependOnCondition condition in this.Conditions)
                {
                    //we first convert the condition to double, and then compare with dot decimal system
                    //because it depends on locale, for example 0.6 condition in config file, but double.Parse will return 6, not very accurate
                    if (!string.IsNullOrEmpty(condition.ConditionValue) && condition.WatchLogItem!=null)
                    {
                        try
                        {
                            // The invariant culture makes "0.6" parse as 0.6 on any locale.
                            // Without it, a locale that uses a comma as the decimal separator
                            // would read the value differently.
                            double dParaCondition = double.Parse(condition.ConditionValue, CultureInfo.InvariantCulture);
                            // double.Epsilon is the smallest positive double, so this match only
                            // succeeds when the two values are exactly equal. For example, a
                            // condition of "1" matches 1.0 but not 1.0000001.
                            if (double.Epsilon >= Math.Abs(dParaCondition - dValCondition))
                            {
                                return condition.WatchLogItem;
                            }
                        } catch(Exception)
                        {
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Get Xml xelement represent this object
        /// </summary>
        /// <param name="xname">set name of xml element</param>
        /// <returns>instance of xml element</returns>
        public XElement GetXElement(string xname = "DependOn")
        {
            XElement xele = new XElement(xname);
            if (this.DependOnItem != null)
            {
                // The depended-on signal is written under a WatchLogItem child. Condition children
                // share this parent but use their own element name.
                xele.Add(this.DependOnItem.GetXElement("WatchLogItem"));
            }

            if (Conditions != null && Conditions.Count > 0)
            {
                foreach (TcDMDriveWatchLogItemDependOnCondition condition in Conditions)
                {
                    xele.Add(condition.GetXElement("Condition"));
                }
            }

            return xele;
        }

        internal void ReadXml(XElement xeleThis)
        {
            XElement xeleWatchLog = xeleThis.Element("WatchLogItem");
            if (xeleWatchLog != null)
            {
                this.DependOnItem = new TcDMDriveWatchLogItem();
                this.DependOnItem.ReadXml(xeleWatchLog);
            }

            IEnumerable<XElement> condtions = xeleThis.Elements("Condition");
            // The existing conditions are replaced only when the XML holds at least one Condition
            // element.
            if (condtions != null && condtions.Count() > 0)
            {
                this.Conditions.Clear();
                foreach (XElement xeleCondition in condtions)
                {
                    TcDMDriveWatchLogItemDependOnCondition condition = new TcDMDriveWatchLogItemDependOnCondition();
                    condition.ReadXml(xeleCondition);
                    this.Conditions.Add(condition);
                }
            }
        }

        internal TcDMDriveWatchLogItemDependOn Clone()
        {
            // The constructor already creates an empty Conditions list, so the copy gets fresh
            // clones and never shares the source list.
            TcDMDriveWatchLogItemDependOn result = new TcDMDriveWatchLogItemDependOn();

            if (this.DependOnItem != null)
            {
                result.DependOnItem = this.DependOnItem.Clone();
            }

            if (this.Conditions != null && this.Conditions.Count>0)
            {
                if (result.Conditions == null)
                {
                    result.Conditions = new List<TcDMDriveWatchLogItemDependOnCondition>();
                }

                foreach (TcDMDriveWatchLogItemDependOnCondition condition in this.Conditions)
                {
                    result.Conditions.Add(condition.Clone());
                }
            }

            return result;
        }
    }

    /// <summary>
    /// This class represents a watch item for parameter
    /// </summary>
    public class TcDMDriveWatchLogItem
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public TcDMDriveWatchLogItem()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="para">para data item</param>
        public TcDMDriveWatchLogItem(ParaData para)
        {
            // A para that is neither CoE nor SoE gives an item with no parameter address and no
            // Alias.
            if (para is CoEDataItem)
            {
                CoEDataItem coeItem = para as CoEDataItem;
                this.WatchLogParaCoE = new TcDMDriveWatchLogParaCoE()
                {
                    Index = coeItem.Index,
                    SubIndex = coeItem.SubIndex,
                    ModuleIndent = coeItem.ModuleIndent,
                    SlotGroupId = coeItem.SlotGroupId,
                    SlotId = coeItem.SlotId,
                };

                // The display path uses the invariant culture, so the saved Alias does not depend
                // on the UI language.
                this.Alias = coeItem.GetDisplayPath(CultureInfo.InvariantCulture);
            } else if (para is SoEDataItem)
            {
                SoEDataItem soeItem = para as SoEDataItem;
                this.WatchLogParaSoE = new TcDMDriveWatchLogParaSoE()
                {
                    Index = soeItem.Index,
                    SubItemPath = soeItem.SubItemPath,
                };

                this.Alias = soeItem.GetDisplayPath(CultureInfo.InvariantCulture);
            }

            if (para != null)
            {
                // Only the ability is copied here. ShowValueInHex itself stays false until it is
                // set.
                this.CanShowValueInHex = para.CanShowValueInHex;
            }
        }

        /// <summary>
        /// dependent condition based on other signal value
        /// </summary>
        public TcDMDriveWatchLogItemDependOn DependOn
        {
            get; set;
        }

        /// <summary>
        /// Watch log parameter based on CoE, it could be null if the Watch item is based on SoE
        /// </summary>
        public TcDMDriveWatchLogParaCoE WatchLogParaCoE
        {
            get; internal set;
        }

        /// <summary>
        /// Watch log parameter based on SoE, it could be null if the watch item is based on CoE
        /// </summary>
        public TcDMDriveWatchLogParaSoE WatchLogParaSoE
        {
            get; internal set;
        }

        /// <summary>
        /// the alias name which will be  showed in watch log UI, the default value is the display name for the signal, for example Control word(6040hex)
        /// </summary>
        public string Alias
        {
            get; set;
        }

        /// <summary>
        /// Bit mask used to get the value
        /// </summary>
        public uint? ValueMask
        {
            get; set;
        }

        /// <summary>
        /// Only meaningful when the value is a integer type,
        /// If it is true, value will be showed as hex, otherwise as decimal number
        /// </summary>
        public bool ShowValueInHex
        {
            get; set;
        }

        /// <summary>
        /// It is decided by the signal/parameter, if it is true, ShowValueInHex can be changed to true.
        /// </summary>
        public bool CanShowValueInHex
        {
            // CanShowValueInHex is not written to XML. An item loaded through ReadXml keeps false
            // until the setter is called internally.
            get; internal set;
        }

        /// <summary>
        /// Get Xml xelement represent this object
        /// </summary>
        /// <param name="xname">set name of xml element</param>
        /// <returns>instance of xml element</returns>
        public XElement GetXElement(string xname = "WatchLogItem")
        {
            XElement xele = new XElement(xname);
            // DependOn is written first, but ReadXml looks up child elements by name, so the child
            // order is not significant when reading.
            if (this.DependOn != null)
            {
                xele.Add(this.DependOn.GetXElement("DependOn"));
            }

            if (this.WatchLogParaCoE != null)
            {
                xele.Add(this.WatchLogParaCoE.GetXElement("WatchLogParaCoE"));
            }

            if (this.WatchLogParaSoE != null)
            {
                xele.Add(this.WatchLogParaSoE.GetXElement("WatchLogParaSoE"));
            }

            // An empty Alias is not written. After reading, Alias stays null.
            if (!string.IsNullOrEmpty(this.Alias))
            {
                xele.Add(new XElement("Alias", this.Alias));
            }

            if (this.ValueMask.HasValue)
            {
                xele.Add(new XElement("ValueMask", this.ValueMask.Value.ToString()));
            }

            // The flag is written only when true, because a missing element reads back as the
            // default false.
            if (this.ShowValueInHex)
            {
                xele.Add(new XElement("ShowValueInHex", this.ShowValueInHex));
            }

            return xele;
        }

        internal void ReadXml(XElement xeleThis)
        {
            if (xeleThis != null)
            {
                XElement xeleDependOn = xeleThis.Element("DependOn");
                if (xeleDependOn != null)
                {
                    this.DependOn = new TcDMDriveWatchLogItemDependOn();
                    this.DependOn.ReadXml(xeleDependOn);
                }

                XElement xeleWatchLogParaCoE = xeleThis.Element("WatchLogParaCoE");
                if (xeleWatchLogParaCoE != null)
                {
                    this.WatchLogParaCoE = new TcDMDriveWatchLogParaCoE();
                    this.WatchLogParaCoE.ReadXml(xeleWatchLogParaCoE);
                }

                XElement xeleWatchLogParaSoE = xeleThis.Element("WatchLogParaSoE");
                if (xeleWatchLogParaSoE != null)
                {
                    this.WatchLogParaSoE = new TcDMDriveWatchLogParaSoE();
                    this.WatchLogParaSoE.ReadXml(xeleWatchLogParaSoE);
                }

                XElement xeleAlias = xeleThis.Element("Alias");
                if (xeleAlias != null)
                {
                    this.Alias = xeleAlias.Value;
                }

                XElement xeleValueMask = xeleThis.Element("ValueMask");
                if (xeleValueMask != null)
                {
                    // XmlConvert reads only invariant digits, so a ValueMask that is not a plain
                    // decimal number throws here.
                    this.ValueMask = XmlConvert.ToUInt32(xeleValueMask.Value);
                }

                XElement xeleShowInHex = xeleThis.Element("ShowValueInHex");
                if (xeleShowInHex != null)
                {
                    // XmlConvert accepts "true", "false", "1" and "0". XElement writes a bool as
                    // "true" or "false".
                    this.ShowValueInHex = XmlConvert.ToBoolean(xeleShowInHex.Value);
                }
            }
        }

        /// <summary>
        /// The value which will be showed on watch UI grid
        /// </summary>
        public string ParaInfo
        {
            get; set;
        }

        /// <summary>
        /// Parameter or signal online value, it is set by Watch log
        /// </summary>
        public string OnlineValue
        {
            get; set;
        }

        /// <summary>
        /// Parameter online unit, it is set by Watch log
        /// </summary>
        public string OnlineUnit
        {
            get; set;
        }

        internal TcDMDriveWatchLogItem Clone()
        {
            // MemberwiseClone copies Alias, ValueMask, the hex flags and also the runtime fields
            // ParaInfo, OnlineValue and OnlineUnit. The lines below then replace the reference
            // members with deep copies.
            TcDMDriveWatchLogItem result = (TcDMDriveWatchLogItem)this.MemberwiseClone();
            if (this.DependOn != null)
            {
                result.DependOn = this.DependOn.Clone();
            }

            if (this.WatchLogParaCoE != null)
            {
                result.WatchLogParaCoE = this.WatchLogParaCoE.Clone();
            }

            if (this.WatchLogParaSoE != null)
            {
                result.WatchLogParaSoE = this.WatchLogParaSoE.Clone();
            }

            return result;
        }
    }

    /// <summary>
    /// It represents a watch log in a channel
    /// </summary>
    public class TcDMDriveWatchLog
    {
        /// <summary>
        /// Items are kept in insertion order. That order is the order they are written to XML and
        /// read back.
        /// </summary>
        private List<TcDMDriveWatchLogItem> wathLogItems = new List<TcDMDriveWatchLogItem>();

        /// <summary>
        /// Constructor
        /// </summary>
        public TcDMDriveWatchLog(int? nChn = null)
        {
            // 500 ms is the default. ReadXml replaces it only when the UpdateIntervalInMs
            // attribute is present.
            UpdateIntervalInMs = 500;
            this.ChnId = nChn;
        }

        /// <summary>
        /// The drive channel Id
        /// </summary>
        public int? ChnId
        {
            get; private set;
        }

        /// <summary>
        /// Watch log parameter update interval, default value is 500ms
        /// </summary>
        public double UpdateIntervalInMs
        {
            get; set;
        }

        /// <summary>
        /// List of watch log item
        /// </summary>
        public List<TcDMDriveWatchLogItem> WathLogItems
        {
            get
            {
                return wathLogItems;
            }
        }

        /// <summary>
        /// Add a watch item
        /// </summary>
        /// <param name="para">para item to be added to the log</param>
        /// <param name="checkIfExisted">check if the item has been added to the list</param>
        /// <param name="nChn">if this para is for IO, need to specify channel Id</param>
        public TcDMDriveWatchLogItem AddWatchLogItem(ParaData para, bool checkIfExisted = true, int? nChn = null)
        {
            // This stays null when a matching item already exists. Callers get null back instead
            // of the existing item.
            TcDMDriveWatchLogItem watchLogItem = null;

            bool bNeedAdd = true;
            // With checkIfExisted false, the same parameter can be added more than once.
            if (checkIfExisted)
            {
                if (para is CoEDataItem)
                {                 
                    CoEDataItem coeItem = para as CoEDataItem;
                    // A CoE item counts as a duplicate when Index and SubIndex are equal.
                    // SlotGroupId, SlotId and ModuleIndent are not compared, so two slot
                    // parameters with the same Index and SubIndex are treated as the same item.
                    // Two null SubIndex values compare equal.
                    bNeedAdd = WathLogItems.FirstOrDefault(w => w.WatchLogParaCoE != null &&
                           w.WatchLogParaCoE.Index == coeItem.Index &&
                            w.WatchLogParaCoE.SubIndex == coeItem.SubIndex) == null;
                }

                // This uses if, not else if, so this check alone decides bNeedAdd for SoE items.
                if (para is SoEDataItem)
                {
                    SoEDataItem soeItem = para as SoEDataItem;
                    // SubItemPath is compared with ordinal string equality. A null path matches
                    // only another null path, not an empty string.
                    bNeedAdd = WathLogItems.FirstOrDefault(w => w.WatchLogParaSoE != null &&
                                w.WatchLogParaSoE.Index == soeItem.Index &&
                                w.WatchLogParaSoE.SubItemPath == soeItem.SubItemPath) == null;
                }
            }

            if (bNeedAdd)
            {
                // The constructor copies the address, display path and hex capability from para.
                // The item keeps no reference to para.
                watchLogItem = new TcDMDriveWatchLogItem(para);
                wathLogItems.Add(watchLogItem);
            }

            return watchLogItem;
        }

        internal void WriteXml(XmlWriter writer)
        {
            if (writer != null)
            {
                // This writes a WatchLog element with ChnId, when present, and UpdateIntervalInMs
                // as attributes. The WatchLogItem children follow. ReadXml reads back the same
                // names.
                writer.WriteStartElement("WatchLog");

                if (this.ChnId.HasValue)
                {
                    // Numbers are written with the invariant culture, so the int.Parse and
                    // double.Parse calls in ReadXml read them back the same on any locale. For
                    // example, 0.5 ms is written as "0.5", not "0,5".
                    writer.WriteAttributeString("ChnId", this.ChnId.Value.ToString(CultureInfo.InvariantCulture));
                }

                writer.WriteAttributeString("UpdateIntervalInMs", this.UpdateIntervalInMs.ToString(CultureInfo.InvariantCulture));

                if (this.WathLogItems != null && this.WathLogItems.Count > 0)
                {
                    foreach (TcDMDriveWatchLogItem watchItem in this.WathLogItems)
                    {
                        // Each item is built as an XElement and streamed into the writer. The
                        // element name must stay "WatchLogItem" to match ReadXml.
                        XElement xeleWatchLogItem = watchItem.GetXElement("WatchLogItem");
                        xeleWatchLogItem.WriteTo(writer);
                    }
                }

                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Read Xml, deserialize configured watch log
        /// </summary>
        /// <param name="xeleThis">xml element which present this object</param>
        public void ReadXml(XElement xeleThis)
        {
            if (xeleThis != null)
            {
                // A missing attribute leaves the current ChnId unchanged. A value that is not an
                // integer throws a FormatException.
                XAttribute attrChnId = xeleThis.Attribute("ChnId");
                if (attrChnId != null)
                {
                    this.ChnId = int.Parse(attrChnId.Value, CultureInfo.InvariantCulture);
                }

                XAttribute attrUpdateIntervalInMs = xeleThis.Attribute("UpdateIntervalInMs");
                if (attrUpdateIntervalInMs != null)
                {
                    this.UpdateIntervalInMs = double.Parse(attrUpdateIntervalInMs.Value, CultureInfo.InvariantCulture);
                }

                IEnumerable<XElement> xeleWatchLogItems = xeleThis.Elements("WatchLogItem");
                // The existing items are replaced only when at least one WatchLogItem element is
                // present. An element with no items leaves the current list unchanged.
                if (xeleWatchLogItems != null && xeleWatchLogItems.Count() > 0)
                {
                    wathLogItems.Clear();
                    foreach (XElement xeleDiChannel in xeleWatchLogItems)
                    {
                        TcDMDriveWatchLogItem watchLogItem = new TcDMDriveWatchLogItem();
                        watchLogItem.ReadXml(xeleDiChannel);
                        wathLogItems.Add(watchLogItem);
                    }
                }
            }
        }

        internal TcDMDriveWatchLog Clone()
        {
            // Every item is cloned in depth, so changes to the copy's items or their dependencies
            // do not reach this log.
            TcDMDriveWatchLog watchLog = new TcDMDriveWatchLog(this.ChnId);
            watchLog.UpdateIntervalInMs = this.UpdateIntervalInMs;
            if (this.wathLogItems != null)
            {
                watchLog.wathLogItems = new List<TcDMDriveWatchLogItem>();
                foreach(var watchItem in this.wathLogItems)
                {
                    watchLog.wathLogItems.Add(watchItem.Clone());
                }
            }

            return watchLog;
        }
    }
}
