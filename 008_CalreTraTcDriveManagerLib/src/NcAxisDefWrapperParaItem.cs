/*
 * Holds one configuration parameter with three value slots: online, current (stored as Old) and
 * new. Each slot is a nullable T, or a string when T is TextStruct. Callers fill the slots through
 * SetValue or the enum helpers. ValueChanged then compares new against current, GetDisplayValue
 * renders a slot as text, and FillXElement writes only the new value into an XML tree, placed
 * either as a Name/Value pair or under nested elements built from the dot-separated Path. The
 * small subclasses fix T to a concrete type, and the enum subclass maps numbers or text onto
 * entries of its Enums list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Because T is constrained to struct, every T? here is Nullable&lt;T&gt;, and null means the
    /// slot is unset. For TextStruct items the real data lives in the OnlineText/OldText/NewText
    /// strings instead.
    /// </summary>
    public class NcAxisDefWrapperParaItemGeneric<T> : INcAxisDefWrapperParaItemGeneric where T : struct
    {
        /// <summary>
        /// Type used for formatting decisions: string for TextStruct, otherwise T itself.
        /// </summary>
        Type dataType;
        public NcAxisDefWrapperParaItemGeneric(NcAxisDefWrapper.ConfigValueType configValType, string displayName, string path )
        {
            ConfigValueType = configValType;
            DisplayName = displayName;
            Path = path;
            // New items start selected and visible, so GetThisXElement includes them until a
            // caller clears one of these flags.
            IsSelected = true;
            IsUIVisible = true;
            // Reporting TextStruct as string is what sends GetDisplayValue to the text properties
            // rather than to the nullable value slots.
            if (typeof(T) == typeof(TextStruct))
            {
                dataType = typeof(string);
            }
            else
            {
                dataType = typeof(T);
            }
        }

        public NcAxisDefWrapper.ConfigValueType ConfigValueType { get; set; }
        public string Path { get; set; }
        public string DisplayName { get; set; }
        public bool IsSelected { get; set; }
        public bool IsUIVisible { get; set; }
        /// <summary>
        /// Read only by GetDisplayValue, and only when DMUtil.IsInteger accepts DataType;
        /// FillXElement always writes decimal.
        /// </summary>
        public bool ShowIntegerInHexFormat { get; set; }
        public Type DataType { get { return dataType;} }
        /// <summary>
        /// True when the new slot holds something that differs from the current slot. An unset new
        /// value never counts as a change.
        /// </summary>
        public bool ValueChanged
        {
            get
            {
                if (typeof(T) == typeof(TextStruct))
                {
                    // A null or empty NewText is never reported as a change, even when OldText
                    // holds text.
                    return !string.IsNullOrEmpty(NewText) && NewText != OldText;
                }
                else
                {
                    // Boxing a Nullable with a value yields a boxed T, so Equals compares the
                    // underlying values. A set NewValue with an unset OldValue counts as changed.
                    bool isChanged = NewValue.HasValue && !object.Equals(NewValue, OldValue);
                    // Doubles are re-checked by their 15-significant-digit invariant text. For
                    // example, 0.30000000000000004 and 0.3 both print "0.3", so that pair is not
                    // changed. OldValue must be set here because unboxing a null OldValue would
                    // throw.
                    if (isChanged && dataType==typeof(double) && OldValue.HasValue)
                    {
                        string newDoubleStrValInvariant = ((double)(object)NewValue).ToString("G15", CultureInfo.InvariantCulture);
                        string strOldDoubleStrValInvariant = ((double)(object)OldValue).ToString("G15", CultureInfo.InvariantCulture);
                        isChanged = !newDoubleStrValInvariant.Equals(strOldDoubleStrValInvariant);
                    }
                    return isChanged;
                }

            }
        }
        /// <summary>
        /// When set, FillXElement writes a Name/Value pair named by this object's path instead of
        /// walking Path. Enum items then write their text rather than their number.
        /// </summary>
        public TComDataItem MCParaData { get; set; }
        public string OnlineText { get; set; }
        public string OldText { get; set; }
        public string NewText { get; set; }
        /// <summary>
        /// Online, Old and New mirror the text properties for non-text types; Old is the slot
        /// addressed as CurrentValue.
        /// </summary>
        public T? OnlineValue { get; set; }
        public T? OldValue { get; set; }
        public T? NewValue { get; set; }

        /// <summary>
        /// CurrentValue maps to OldValue. OnlineValue and any unlisted enum value return
        /// OnlineValue.
        /// </summary>
        public T? GetValue(NcAxisDefWrapper.NCWhichValue ncwhichvalue)
        {
            switch (ncwhichvalue)
            {
                case NcAxisDefWrapper.NCWhichValue.CurrentValue:
                    return OldValue;
                case NcAxisDefWrapper.NCWhichValue.NewValue:
                    return NewValue;
                case NcAxisDefWrapper.NCWhichValue.OnlineValue:
                default:
                    return OnlineValue;
            }
        }

        /// <summary>
        /// Uses the same slot mapping as GetValue, so an unlisted selector writes the online slot.
        /// </summary>
        public void SetValue(NcAxisDefWrapper.NCWhichValue ncwhichvalue, T? value)
        {
            switch (ncwhichvalue)
            {
                case NcAxisDefWrapper.NCWhichValue.CurrentValue:
                    OldValue = value;
                    break;
                case NcAxisDefWrapper.NCWhichValue.NewValue:
                    NewValue = value;
                    break;
                case NcAxisDefWrapper.NCWhichValue.OnlineValue:
                default:
                    OnlineValue = value;
                    break;
            }
        }
        /// <summary>
        /// Text items return the selected string as is, which may be null. Enum items return
        /// EnumText. Other types are formatted with the given culture, and an unset slot yields an
        /// empty string.
        /// </summary>
        public string GetDisplayValue(NcAxisDefWrapper.NCWhichValue ncWhichValue, CultureInfo culture)
        {
             
            if(DataType==typeof(System.String))
            {
                switch (ncWhichValue)
                {
                    case NcAxisDefWrapper.NCWhichValue.CurrentValue:
                        return OldText;
                    case NcAxisDefWrapper.NCWhichValue.NewValue:
                        return NewText;
                    case NcAxisDefWrapper.NCWhichValue.OnlineValue:
                    default:
                        return OnlineText;
                }
            }
            else if (DataType == typeof(EnumStruct))
            {
                T? t = GetValue(ncWhichValue);
                if (t.HasValue)
                {
                    EnumStruct enumStruct =(EnumStruct)(object)t;
                    return enumStruct.EnumText;
                }
            }
            else
            {
                T? t = GetValue(ncWhichValue);
                if (t.HasValue)
                {

                    // transform to hex string presentation
                    if (DMUtil.IsInteger(DataType) && this.ShowIntegerInHexFormat==true)
                    {
                        // Produces text of the form "0x" followed by what
                        // DMUtil.GeNumerictHexString returns for the value.
                        return string.Format("0x{0}", DMUtil.GeNumerictHexString(t));
                    }
                    else
                    {
                        // Uses the caller's culture, so 1.5 shows as "1,5" under a comma-decimal
                        // culture.
                        return Convert.ToString(t, culture);
                    }
                }
                return string.Empty;

            }
            return string.Empty;
            
        }

        /// <summary>
        /// Returns the element that should receive the value, creating it if needed. It returns
        /// null when the parent is null or the item is deselected or hidden, and FillXElement then
        /// writes nothing.
        /// </summary>
        private System.Xml.Linq.XElement GetThisXElement(System.Xml.Linq.XElement xeleParent)
        {
            if (xeleParent != null && IsSelected && IsUIVisible)
            {
                if (this.MCParaData != null)
                {

                    // Each call appends a fresh Value entry, so filling the same parent twice
                    // yields duplicate entries. The Path branch instead reuses existing elements.
                    XElement xelemNcPara = new XElement("Value");
                    var p1 = new XElement("Name", this.MCParaData.GetPath());
                    xelemNcPara.Add(p1);
                    // The inner element that is returned is named EnumText for enum items and
                    // Value for every other type.
                    var p2 = typeof(T) == typeof(EnumStruct) ? new XElement("EnumText") : new XElement("Value");
                    xelemNcPara.Add(p2);
                    xeleParent.Add(xelemNcPara);
                    return p2;
                }
                else
                {
                    // For example, Path "A.B.C" finds or creates A under the parent, B under A,
                    // then C under B, and returns C. Items sharing a prefix therefore share parent
                    // elements. Each segment must be a valid XML name, or the conversion to XName
                    // throws.
                    string[] nodes = Path.Split(new char[] { '.' });
                    System.Xml.Linq.XElement xele_result = null;
                    System.Xml.Linq.XElement xele_tmp = xeleParent;
                    foreach (string node in nodes)
                    {
                        xele_result = xele_tmp.Element(node);
                        if (xele_result == null)
                        {
                            xele_result = new System.Xml.Linq.XElement(node);
                            xele_tmp.Add(xele_result);
                        }
                        xele_tmp = xele_result;
                    }
                    return xele_result;
                }
            }
            return null;
        }
        /// <summary>
        /// Serialises only the new slot, never the current or online slots. An item whose new value
        /// is unset still gets its element created, but the element is left empty.
        /// </summary>
        public virtual void FillXElement(XElement xeleParent)
        {
            XElement xele = this.GetThisXElement(xeleParent);
            if (xele != null)
            {
                if (typeof(T) == typeof(TextStruct))
                {
                    // Null text is written as an empty string, so the element always gets an
                    // explicit value.
                    xele.Value = this.NewText ?? string.Empty;
                }
                else if (typeof(T) == typeof(EnumStruct))
                {
                    if (NewValue.HasValue)
                    {
                        // Enum items write EnumText under a Name/Value pair and the numeric
                        // EnumValue under a Path element.
                        if (MCParaData != null)
                        {
                            xele.Value = ((EnumStruct)(object)NewValue).EnumText;
                        }
                        else
                        {
                            xele.Value = System.Xml.XmlConvert.ToString(((EnumStruct)(object)NewValue.Value).EnumValue);
                        }
                    }

                }
                else
                {
                    // XmlConvert gives culture-independent XML Schema text, for example true as
                    // "true" and 1.5 as "1.5". Only one of the following checks can match because
                    // T is fixed. A T not listed leaves the element empty.
                    if (NewValue.HasValue)
                    {
                        if (typeof(T) == typeof(System.Boolean))
                        {
                            xele.Value = System.Xml.XmlConvert.ToString((System.Boolean)(System.Object)NewValue.Value);
                        }

                        if (typeof(T) == typeof(System.Double))
                        {
                            xele.Value = System.Xml.XmlConvert.ToString((System.Double)(System.Object)NewValue.Value);
                        }

                        if (typeof(T) == typeof(System.UInt64))
                        {
                            xele.Value = System.Xml.XmlConvert.ToString((System.UInt64)(System.Object)NewValue.Value);
                        }

                        if (typeof(T) == typeof(System.UInt32))
                        {
                            xele.Value = System.Xml.XmlConvert.ToString((System.UInt32)(System.Object)NewValue.Value);
                        }

                        if (typeof(T) == typeof(System.Int64))
                        {
                            xele.Value = System.Xml.XmlConvert.ToString((System.Int64)(System.Object)NewValue.Value);
                        }

                        if (typeof(T) == typeof(System.Int32))
                        {
                            xele.Value = System.Xml.XmlConvert.ToString((System.Int32)(System.Object)NewValue.Value);
                        }

                        if (typeof(T) == typeof(System.Int16))
                        {
                            xele.Value = System.Xml.XmlConvert.ToString((System.Int16)(System.Object)NewValue.Value);
                        }

                        if (typeof(T) == typeof(System.UInt16))
                        {
                            xele.Value = System.Xml.XmlConvert.ToString((System.UInt16)(System.Object)NewValue.Value);
                        }

                        if (typeof(T) == typeof(System.Byte))
                        {
                            xele.Value = System.Xml.XmlConvert.ToString((System.Byte)(System.Object)NewValue.Value);
                        }

                        if (typeof(T) == typeof(System.SByte))
                        {
                            xele.Value = System.Xml.XmlConvert.ToString((System.SByte)(System.Object)NewValue.Value);
                        }

                        if (typeof(T) == typeof(System.Single))
                        {
                            xele.Value = System.Xml.XmlConvert.ToString((System.Single)(System.Object)NewValue.Value);
                        }
                    }

                }
            }
        }
    }
    /// <summary>
    /// Each subclass only fixes T, so the type of a parameter can be chosen by constructing the
    /// matching class.
    /// </summary>
    public class NcAxisDefWrapperTextParaItem : NcAxisDefWrapperParaItemGeneric<TextStruct>
    {
        public NcAxisDefWrapperTextParaItem(NcAxisDefWrapper.ConfigValueType configValType, string displayName, string path )
            : base(configValType, displayName, path) { }
    }
    public class NcAxisDefWrapperUlongParaItem : NcAxisDefWrapperParaItemGeneric<ulong>
    {
        public NcAxisDefWrapperUlongParaItem(NcAxisDefWrapper.ConfigValueType configValType, string displayName, string path )
            : base(configValType, displayName, path) { }
    }
    public class NcAxisDefWrapperLongParaItem : NcAxisDefWrapperParaItemGeneric<long>
    {
        public NcAxisDefWrapperLongParaItem(NcAxisDefWrapper.ConfigValueType configValType, string displayName, string path )
            : base(configValType, displayName, path) { }
    }
    public class NcAxisDefWrapperInt32ParaItem : NcAxisDefWrapperParaItemGeneric<Int32>
    {
        public NcAxisDefWrapperInt32ParaItem(NcAxisDefWrapper.ConfigValueType configValType, string displayName, string path )
            : base(configValType, displayName, path) { }
    }
    public class NcAxisDefWrapperUint32ParaItem : NcAxisDefWrapperParaItemGeneric<UInt32>
    {
        public NcAxisDefWrapperUint32ParaItem(NcAxisDefWrapper.ConfigValueType configValType, string displayName, string path )
            : base(configValType, displayName, path) { }
    }
    public class NcAxisDefWrapperInt16ParaItem : NcAxisDefWrapperParaItemGeneric<Int16>
    {
        public NcAxisDefWrapperInt16ParaItem(NcAxisDefWrapper.ConfigValueType configValType, string displayName, string path )
            : base(configValType, displayName, path) { }
    }
    public class NcAxisDefWrapperUint16ParaItem : NcAxisDefWrapperParaItemGeneric<UInt16>
    {
        public NcAxisDefWrapperUint16ParaItem(NcAxisDefWrapper.ConfigValueType configValType, string displayName, string path )
            : base(configValType, displayName, path) { }
    }
    public class NcAxisDefWrapperDoubleParaItem : NcAxisDefWrapperParaItemGeneric<double>
    {
        public NcAxisDefWrapperDoubleParaItem(NcAxisDefWrapper.ConfigValueType configValType, string displayName, string path )
            : base(configValType, displayName, path) { }
    }
    public class NcAxisDefWrapperBoolParaItem : NcAxisDefWrapperParaItemGeneric<bool>
    {
        public NcAxisDefWrapperBoolParaItem(NcAxisDefWrapper.ConfigValueType configValType, string displayName, string path )
            : base(configValType, displayName, path) { }
    }
    public class NcAxisDefWrapperByteParaItem : NcAxisDefWrapperParaItemGeneric<Byte>
    {
        public NcAxisDefWrapperByteParaItem(NcAxisDefWrapper.ConfigValueType configValType, string displayName, string path )
            : base(configValType, displayName, path) { }
    }
    public class NcAxisDefWrapperSByteParaItem : NcAxisDefWrapperParaItemGeneric<SByte>
    {
        public NcAxisDefWrapperSByteParaItem(NcAxisDefWrapper.ConfigValueType configValType, string displayName, string path )
            : base(configValType, displayName, path) { }
    }
    public class NcAxisDefWrapperFloatParaItem : NcAxisDefWrapperParaItemGeneric<float>
    {
        public NcAxisDefWrapperFloatParaItem(NcAxisDefWrapper.ConfigValueType configValType, string displayName, string path )
            : base(configValType, displayName, path) { }
    }
    /// <summary>
    /// Adds lookups that fill a slot from the allowed entries in Enums, either by number or by
    /// display text.
    /// </summary>
    public class NcAxisDefWrapperEnumParaItem : NcAxisDefWrapperParaItemGeneric<EnumStruct>
    {
        public NcAxisDefWrapperEnumParaItem(NcAxisDefWrapper.ConfigValueType configValType, string displayName, string path )
            : base(configValType, displayName, path) { }

        /// <summary>
        /// Both setters below do nothing and return false while this list is null or empty.
        /// </summary>
        public List<EnumStruct> Enums { get; internal set; }
        
        /// <summary>
        /// Returns true whenever Enums has entries, even if no entry matches. In that case
        /// FirstOrDefault yields a default EnumStruct, which is stored as a set value rather than
        /// null. A null nEnum clears the selected slot.
        /// </summary>
        public bool SetValueWithEnumValue(NcAxisDefWrapper.NCWhichValue ncwhichvalue, uint? nEnum)
        {
            if (Enums?.Count > 0)
            {
                if (nEnum.HasValue)
                {
                    // Compares the entry's EnumValue with the nullable argument, which here always
                    // has a value.
                    EnumStruct currentValue = Enums.FirstOrDefault<EnumStruct>(p => p.EnumValue == nEnum);

                    // This switch has no default case, so an unlisted selector changes no slot yet
                    // still returns true. SetValue, by contrast, would write the online slot.
                    switch (ncwhichvalue)
                    {
                        case NcAxisDefWrapper.NCWhichValue.CurrentValue:
                            OldValue = currentValue;
                            break;
                        case NcAxisDefWrapper.NCWhichValue.NewValue:
                            NewValue = currentValue;
                            break;
                        case NcAxisDefWrapper.NCWhichValue.OnlineValue:
                            OnlineValue = currentValue;
                            break;
                    }
                }
                else
                {
                    switch (ncwhichvalue)
                    {
                        case NcAxisDefWrapper.NCWhichValue.CurrentValue:
                            OldValue = null;
                            break;
                        case NcAxisDefWrapper.NCWhichValue.NewValue:
                            NewValue = null;
                            break;
                        case NcAxisDefWrapper.NCWhichValue.OnlineValue:
                            OnlineValue = null;
                            break;
                    }
                }
                return true;
            }
            else
            {
                return false;
            }
            
        }
        /// <summary>
        /// Works like SetValueWithEnumValue but matches on EnumText using case-sensitive ordinal
        /// string equality. A null or empty text clears the selected slot, and unmatched text
        /// stores a default EnumStruct.
        /// </summary>
        public bool SetValueWithEnumText(NcAxisDefWrapper.NCWhichValue ncwhichvalue, string enumText )
        {
            if (Enums?.Count > 0)
            {
                if (!string.IsNullOrEmpty(enumText))
                {
                    EnumStruct currentValue = Enums.FirstOrDefault<EnumStruct>(p => p.EnumText == enumText);
                    switch (ncwhichvalue)
                    {
                        case NcAxisDefWrapper.NCWhichValue.CurrentValue:
                            OldValue = currentValue;
                            break;
                        case NcAxisDefWrapper.NCWhichValue.NewValue:
                            NewValue = currentValue;
                            break;
                        case NcAxisDefWrapper.NCWhichValue.OnlineValue:
                            OnlineValue = currentValue;
                            break;
                    }
                }
                else
                {
                    switch (ncwhichvalue)
                    {
                        case NcAxisDefWrapper.NCWhichValue.CurrentValue:
                            OldValue = null;
                            break;
                        case NcAxisDefWrapper.NCWhichValue.NewValue:
                            NewValue = null;
                            break;
                        case NcAxisDefWrapper.NCWhichValue.OnlineValue:
                            OnlineValue = null;
                            break;
                    }
                }
                return true;

            }
            else
            {
                return false;
            }

        }
    }
}
