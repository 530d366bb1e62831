/*
 * Holds communication data as a tree of ParaData nodes and keeps each node's value in five slots
 * (set, actual, default, minimum, maximum), chosen by WhichValue. Display text reaches a slot
 * through SetDisplayValue. ConvertDisplayValueToObject parses the text by ValueType, maps enum
 * texts to numbers and checks numeric results against MinValue and MaxValue. UpdateValue then
 * stores the result. Binary input goes through SetValueFromBinaryArr, which decodes a bit range
 * with the CoE encoding. A TComData root with children cuts the byte window for each child from
 * its BitOffs and BitSize and passes that slice with a rebased bit offset.
 */
namespace CalreTra.TcDriveManagerLib
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Resources;
    using System.Security.AccessControl;
    using System.Xml.Serialization;
    using CalreTra.TcBaseData;
    using TCatSysManagerLib;

#pragma warning disable 1591

    #region class TComDataItem

    /// <summary>
    /// A node of the data tree. Its children live in the inherited Items list and the link upward
    /// is Parent, and GetPath and LookupSubItem walk these links.
    /// </summary>
    public class TComDataItem : ParaData
    {
        /// <summary>
        /// Backing fields for the lazily filled limits and default. Null means not yet assigned or
        /// computed, which makes the property getters compute a value from the type.
        /// </summary>
        private object minValue;
        private object maxValue;
        private object defaultValue;

        public TComDataItem(ParaData parent) : base(parent)
        {
        }

        public override ParaData Clone(ParaData parent)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Builds the dotted path by prefixing each ancestor's Name while walking Parent up to the
        /// root. For example, "Speed" under "Axis" under "Drive" gives "Drive.Axis.Speed", so the
        /// root's own name is always the first segment.
        /// </summary>
        public string GetPath()
        {
            string path = this.Name;
            ParaData parent = this.Parent;
            if (parent != null)
            {
                path = this.Name;
                while (parent != null)
                {
                    path = parent.Name + "." + path;
                    parent = parent.Parent;
                }
            }
            return path;
        }

        /// <summary>
        /// Depth-first search of the subtree. Each child's full GetPath is compared before that
        /// child's own children are searched, so the first match in that order wins. The node
        /// itself is never compared, and every comparison rebuilds the path up to the root. Returns
        /// null when Items is null or empty or nothing matches.
        /// </summary>
        public TComDataItem LookupSubItem(string subItemPath)
        {
            if (Items != null && Items.Count > 0)
            {
                foreach (TComDataItem comDataItem in Items)
                {
                    if (comDataItem.GetPath() == subItemPath)
                    {
                        return comDataItem;
                    }
                    TComDataItem foundCmDataItem = comDataItem.LookupSubItem(subItemPath);
                    if (foundCmDataItem != null)
                    {
                        return foundCmDataItem;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// converts the value to double
        /// Bool => 1 or 0 
        /// string, byte[] => null
        /// </summary>
        public double? TryGetDoubleValue(WhichValue wv)
        {
            // Stays null for string and byte[] types and when the selected slot holds null.
            double? d = null;

            try
            {
                object convObj = this.GetValueObject(wv);
                if (convObj != null)
                {
                    if (ValueType == typeof(System.Boolean))
                    {
                        d = Convert.ToDouble(convObj);
                    }
                    else if (ValueType == typeof(System.String) || ValueType == typeof(byte[]))
                    {
                        d = null;
                    }
                    else
                    {
                        long? i = null;

                        if (ValueType == typeof(System.SByte) || ValueType == typeof(System.Int16) || ValueType == typeof(System.Int32) || ValueType == typeof(System.Int64))
                        {
                            i = (int)Convert.ToInt64(convObj);
                        }
                        else if (ValueType == typeof(System.Byte) || ValueType == typeof(System.UInt16) || ValueType == typeof(System.UInt32) || ValueType == typeof(System.UInt64))
                        {
                            i = (long)Convert.ToUInt64(convObj);
                        }

                        if (i != null && EnumInfos != null && EnumInfos.Count > 0)
                        {
                            d = (double)i.Value;
                        }
                        else
                        {
                            d = Convert.ToDouble(convObj);
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }

            return d;
        }

        /// <summary>
        /// Maps the WhichValue selector onto the matching property and returns null for a selector
        /// not listed. Reading MinValue, MaxValue or DefaultValue this way can trigger their lazy
        /// computation.
        /// </summary>
        internal object GetValueObject(WhichValue wv)
        {
            object convObj = null;

            if (wv == WhichValue.SetValue)
            {
                convObj = SetValue;
            }
            else if (wv == WhichValue.ActValue)
            {
                convObj = ActValue;
            }
            else if (wv == WhichValue.DefaultValue)
            {
                convObj = DefaultValue;
            }
            else if (wv == WhichValue.MinValue)
            {
                convObj = MinValue;
            }
            else if (wv == WhichValue.MaxValue)
            {
                convObj = MaxValue;
            }

            return convObj;
        }

        /// <summary>
        /// setting value
        /// </summary>
        public object SetValue { get; set; }

        /// <summary>
        /// actual value
        /// </summary>
        public object ActValue { get; internal set; }

        /// <summary>
        /// minimum value
        /// </summary>
        public object MinValue
        {
            get
            {
                // For non-string types, a null minimum is computed once from the value type (true
                // asks for the lower limit) and cached. String items keep null, so
                // TryGetDoubleValue and the bounds check see no limit for them.
                if (minValue == null && this.ValueType != typeof(string))
                {
                    minValue = this.GetLimitValueDependsOnValueType(true);
                }

                return minValue;
            }
            internal set
            {
                minValue = value;
            }
        }

        /// <summary>
        /// maximum value
        /// </summary>
        public object MaxValue
        {
            get
            {
                // Same lazy rule as MinValue, with false asking for the upper limit of the value
                // type.
                if (maxValue == null && this.ValueType != typeof(string))
                {
                    maxValue = this.GetLimitValueDependsOnValueType(false);
                }

                return maxValue;
            }
            internal set
            {
                maxValue = value;
            }
        }

        /// <summary>
        /// default value
        /// </summary>
        public object DefaultValue
        {
            get
            {
                // Computed once from the value type when nothing was assigned. String items keep
                // null.
                if (defaultValue == null && this.ValueType != typeof(string))
                {
                    defaultValue = this.GetDefaultValueDependsOnValueType();
                }

                return defaultValue;
            }
            internal set
            {
                defaultValue = value;
            }
        }

        /// <summary>
        /// Returns true only when the text converted to a non-null value, which is then stored in
        /// the slot chosen by wv. A false return leaves every slot unchanged. Exceptions raised
        /// during conversion reach the caller.
        /// </summary>
        public bool SetDisplayValue(WhichValue wv, string text, CultureInfo culture)
        {
            bool bRet = false;

            try
            {
                object valueObj = this.ConvertDisplayValueToObject(wv, text, culture);
                bRet = valueObj != null ? true : false;

                if (bRet)
                {
                    UpdateValue(wv, valueObj);
                }
            }
            catch (Exception)
            {
                throw;
            }

            return bRet;


        }

        /// <summary>
        /// Parses text according to ValueType. With throwEx false, it returns null rather than
        /// throwing for a null ValueType, empty text on a non-string type, unparsable text, a
        /// string that is too long or a number out of range.
        /// </summary>
        private object ConvertDisplayValueToObject(WhichValue wv, string text, CultureInfo culture)
        {
            bool throwEx = false;
            object valueObj = null;

            if (this.ValueType == null)
            {
                return null;
            }

            if (this.ValueType != typeof(string) && string.IsNullOrEmpty(text))
            {
                return null;
            }

            // A bool first tries an enum text for the culture's LCID, then Boolean.Parse. If both
            // fail, it falls back to an integer, decimal or hex with a 0x or &h prefix, and any
            // non-zero number means true. For example, "0x10" reads as 16 and becomes true, while
            // "0" becomes false.
            if (this.ValueType == typeof(bool))
            {
                try
                {
                    EnumInfoType enumInfoType = this.LookupEnumInfoType(text, culture.LCID);

                    if (enumInfoType != null)
                    {
                        valueObj = Convert.ToBoolean(enumInfoType.Enum);
                    }
                    else
                    {
                        valueObj = Boolean.Parse(text);
                    }
                }
                catch
                {
                    try
                    {
                        // Group separators are removed before the integer parse, so with ',' as
                        // separator "1,000" reads as 1000.
                        if (this.useGroupSeparator)
                        {
                            text = text.Replace(this.NumberGroupSeparator, string.Empty);
                        }

                        int vint = 0;
                        if (text.StartsWith("0x", true, culture) || text.StartsWith("&h", true, culture))
                        {
                            vint = Int32.Parse(text.Remove(0, 2), NumberStyles.HexNumber, culture);
                        }
                        else
                        {
                            vint = Int32.Parse(text);
                        }

                        valueObj = (vint != 0) ? true : false;
                    }
                    catch
                    {
                        if (throwEx) throw;
                    }
                }
            }
            else if (this.ValueType == typeof(string))
            {
                // A string fits when its length is at most BitSize/8. With BitSize 64 the limit is
                // 8 characters, and a 9-character text leaves valueObj null.
                int bytes = (int)((double)this.BitSize / 8.0);
                if (text.Length <= bytes)
                {
                    valueObj = text;
                }
                else
                {
                    if (throwEx)
                    {
                        // short name: length of the string is more than allowed length...
                        string nFullPathName = this.GetPath();
                        throw new Exception(string.Format("{0}: The length of {1} is more than allowed length \'{2}\'.", nFullPathName, text, bytes));
                    }
                }
            }
            else if (this.ValueType == typeof(byte[]))
            {
                // A byte[] item is read from a hex text and passed to CheckAndConcatByteArr with
                // the item's byte length, BitSize/8. This branch has no null result of its own, so
                // a conversion failure throws.
                byte[] arrVal = Extra.ConvertHexBinaryStringToByteArr(text);
                ParaData.CheckAndConcatByteArr(ref arrVal, this.BitSize / 8, typeof(byte[]));
                valueObj = arrVal;
            }
            else
            {
                // All remaining types are numeric. A text equal to an enum entry's name for the
                // culture's LCID gives that entry's value directly and skips parsing.
                EnumInfoType enumInfo = this.EnumInfos?.FirstOrDefault(p => Extra.GetCultureName(p.Text, culture.LCID) == text);

                double dValue = 0;
                bool bOk = false;
                if (enumInfo != null)
                {
                    dValue = enumInfo.Enum;
                    bOk = true;
                }
                else
                {
                    try
                    {
                        // Float and double parse with NumberStyles.Float in the given culture.
                        // Integer types first strip group separators, then accept a 0x or &h hex
                        // prefix, or otherwise parse as double with NumberStyles.Any. For example,
                        // in a culture with '.' as decimal point, "1.5e3" on an Int32 item yields
                        // 1500 before narrowing.
                        if (this.ValueType == typeof(double) || this.ValueType == typeof(float))
                        {
                            dValue = double.Parse(text, NumberStyles.Float, culture);
                        }
                        else
                        {
                            if (this.useGroupSeparator)
                            {
                                text = text.Replace(this.NumberGroupSeparator, string.Empty);
                            }
                            if (text.StartsWith("0x", true, culture) || text.StartsWith("&h", true, culture))
                            {
                                dValue = Int64.Parse(text.Remove(0, 2), NumberStyles.HexNumber, culture);
                            }
                            else
                            {
                                dValue = double.Parse(text, NumberStyles.Any, culture);
                            }
                        }
                        bOk = true;
                    }
                    catch
                    {
                        if (throwEx) throw;
                    }
                }
                if (bOk)
                {
                    // Narrows the parsed double to the exact ValueType through
                    // DMUtil.NumericConvertTo, so the bounds check compares like types. A numeric
                    // type missing from this list leaves valueToCheckObj null, and the method
                    // returns null.
                    object valueToCheckObj = null;
                    if (this.ValueType == typeof(sbyte))
                    {
                        valueToCheckObj = (sbyte)DMUtil.NumericConvertTo<sbyte>(dValue);
                    }
                    else if (this.ValueType == typeof(byte))
                    {
                        valueToCheckObj = (byte)DMUtil.NumericConvertTo<byte>(dValue);
                    }
                    else if (this.ValueType == typeof(Int16))
                    {
                        valueToCheckObj = (Int16)DMUtil.NumericConvertTo<Int16>(dValue);
                    }
                    else if (this.ValueType == typeof(UInt16))
                    {
                        valueToCheckObj = (UInt16)DMUtil.NumericConvertTo<UInt16>(dValue);
                    }
                    else if (this.ValueType == typeof(Int32))
                    {
                        valueToCheckObj = (Int32)DMUtil.NumericConvertTo<Int32>(dValue);
                    }
                    else if (this.ValueType == typeof(UInt32))
                    {
                        valueToCheckObj = (UInt32)DMUtil.NumericConvertTo<UInt32>(dValue);
                    }
                    else if (this.ValueType == typeof(Int64))
                    {
                        valueToCheckObj = (Int64)DMUtil.NumericConvertTo<Int64>(dValue);
                    }
                    else if (this.ValueType == typeof(UInt64))
                    {
                        valueToCheckObj = (UInt64)DMUtil.NumericConvertTo<UInt64>(dValue);
                    }
                    else if (this.ValueType == typeof(float))
                    {
                        valueToCheckObj = Convert.ToSingle(dValue);
                    }
                    else if (this.ValueType == typeof(double))
                    {
                        valueToCheckObj = dValue;
                    }

                    if (valueToCheckObj != null)
                    {
                        // Only values inside MinValue and MaxValue, as judged by
                        // Extra.CheckValueBonds, are returned. Reading those properties here may
                        // first compute the type limits.
                        if (Extra.CheckValueBonds(valueToCheckObj, this.MinValue, this.MaxValue, this.ValueType))
                        {
                            valueObj = valueToCheckObj;
                        }
                        else
                        {
                            if (throwEx)
                            {
                                throw new Exceptions.DMOutofRangeException(string.Format(Culture.Strings._0_is_out_of_range_of_1_and_2, valueToCheckObj, this.MinValue, this.MaxValue));
                            }
                        }
                    }
                }
            }

            return valueObj;
        }

        /// <summary>
        /// Stores a non-null value in the slot chosen by wv and ignores null, so a failed
        /// conversion cannot clear a slot. Assigning MinValue, MaxValue or DefaultValue replaces
        /// any limit computed earlier from the type.
        /// </summary>
        private void UpdateValue(WhichValue wv, object valueObj)
        {
            if (valueObj != null)
            {
                if (wv == WhichValue.SetValue)
                {
                    SetValue = valueObj;
                }
                else if (wv == WhichValue.ActValue)
                {
                    ActValue = valueObj;
                }
                else if (wv == WhichValue.DefaultValue)
                {
                    DefaultValue = valueObj;
                }
                else if (wv == WhichValue.MinValue)
                {
                    MinValue = valueObj;
                }
                else if (wv == WhichValue.MaxValue)
                {
                    MaxValue = valueObj;
                }
            }
        }

        #region Make a PAra Values From ByteArr

        /// <summary>
        /// Decodes this leaf's value from byteArr, starting at bit nBitStart for BitSize bits, and
        /// stores it in the wv slot. A null or empty array does nothing, and an item with children
        /// is refused. Any failure, including that refusal, is rethrown as a plain Exception whose
        /// message is prefixed with the item's path.
        /// </summary>
        public virtual void SetValueFromBinaryArr(WhichValue wv, byte[] byteArr, int nBitStart = 0)
        {
            try
            {
                if (byteArr != null && byteArr.Length > 0)
                {
                    if (this.Items.Count > 0)
                    {
                        throw new Exceptions.DMNotSupportedException("SetValueFromBinaryArr is not implemented for Items in TComDataItem.");
                    }

                    object valueObj = ParaData.GetValueFromByteArr(byteArr, this.ValueType, CoE.Encoding, nBitStart, this.BitSize);

                    this.UpdateValue(wv, valueObj);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("SetValueFromBinaryArr at {0}: {1}", this.GetPath(), ex.Message));
            }
        }
        #endregion


    }

    #endregion

    #region TComData

    /// <summary>
    /// The root of a data tree. It adds two identifiers and counts as a list whenever it has
    /// children.
    /// </summary>
    public class TComData : TComDataItem
    {
        public TComData(ParaData parent) : base(parent)
        {
        }

        public ulong PTCID
        {
            get;
            set;
        }

        internal ulong TargetSmTreeItemObjectId
        {
            get;
            set;
        }

        public bool IsList
        {
            get { return Items != null && Items.Count > 0; }
        }

        #region MakeValueFromByteArr

        /// <summary>
        /// With children, the same byte array is shared out to each child according to that child's
        /// bit position. Without children, the whole array is decoded as this item's own value from
        /// bit 0.
        /// </summary>
        public void SetValueFromByteArr(WhichValue wv, byte[] byteArr)
        {
            if (this.IsList)
            {
                for (int i = 0; i < this.Items.Count; i++)
                {
                    // Each entry of Items is cast to TComDataItem, so only items of that type can
                    // be filled here.
                    TComDataItem item = (TComDataItem)Items[i];

                    this._SetItemValueFromCompleteBinaryArr(item, wv, byteArr);
                }
            }
            else
            {
                this.SetValueFromBinaryArr(wv, byteArr, 0);
            }
        }

        /// <summary>
        /// Cuts out the bytes that cover bits BitOffs through BitOffs+BitSize-1 and rebases the
        /// offset onto that slice. For example, BitOffs 12 and BitSize 8 give start byte 1 and end
        /// index 3 (20/8 rounded up), so bytes 1 and 2 are taken and the child reads from bit 4 of
        /// the two-byte slice.
        /// </summary>
        private void _SetItemValueFromCompleteBinaryArr(TComDataItem comDataItem, WhichValue wv, byte[] byteArr)
        {
            int byteIdxStart = (int)Math.Floor((double)comDataItem.BitOffs / 8.0);
            int byteIdxEnd = (int)Math.Ceiling((double)(comDataItem.BitOffs + comDataItem.BitSize) / 8.0);

            List<byte> curByteArrL = new List<byte>();

            for (int iByteIdx = byteIdxStart; iByteIdx < byteIdxEnd; iByteIdx++)
            {
                // Byte indices past the array end are skipped, so a short array gives a shorter
                // slice. When no byte remains, the child's value is left unchanged.
                if (iByteIdx < byteArr.Length)
                {
                    curByteArrL.Add(byteArr[iByteIdx]);
                }
            }

            if (curByteArrL.Count > 0)
            {
                int inBitStart = comDataItem.BitOffs - (byteIdxStart * 8);
                comDataItem.SetValueFromBinaryArr(wv, curByteArrL.ToArray(), inBitStart);
            }
        }

        #endregion
    }

    #endregion

}
