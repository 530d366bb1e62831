/*
 * Models one CoE object dictionary entry, with its index, optional sub-index, access flags,
 * limits, units and scaling, and converts its values between raw bytes, typed .NET objects and
 * culture-formatted display text. Five value slots (set, actual, default, min, max) are chosen by
 * a WhichValue argument. The byte, text and display conversions read a slot through GetValueObject
 * and write one through UpdateValue. GetDisplayValue builds text from the raw value by applying an
 * enum lookup, the selected scaling entry and the SI Prefix. ConvertDisplayValueToObject undoes
 * those steps in reverse order and range-checks the result against MinValue and MaxValue. Slot
 * header data flows from a parent item at construction, SetSlotGroupSlotNrIndex pushes it down one
 * level, and Clone with CopyTo duplicates an item with cloned flags, names, units and scaling
 * entries.
 */
using CalreTra.TcBaseData;
using NameType = CalreTra.TcBaseData.NameType;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveManagerLib.Culture;
using CalreTra.TcDriveManagerLib.Exceptions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Builds on ParaData, whose Items, Index, ValueType, BitSize, EnumInfos and DisplayNames
    /// members are used throughout. When Items is non-empty the item acts as a container:
    /// SetValueFromBinaryArr refuses it, and ResetActValue recurses into it.
    /// </summary>
    public class CoEDataItem : ParaData
    {
        /// <summary>
        /// CoEDataItem in DM manager level2(order's data item file)
        /// </summary>
        /// <param name="parent"></param>
        ///
        public CoEDataItem(ParaData parent) : base(parent)
        {
            // The space set here is the separator that TryGetDoubleValueInUnit strips before
            // parsing. ConvertDisplayValueToObject also strips it when useGroupSeparator is set,
            // so "12 345" is read as 12345.
            NumberGroupSeparator = " ";
            // A child created under another CoEDataItem inherits its parent's index and slot
            // header, so sub-items report the same object index. SubIndex is not inherited and
            // must be set separately.
            if (parent is CoEDataItem)
            {
                Index = (parent as CoEDataItem).Index;
                SlotId = (parent as CoEDataItem).SlotId;
                SlotName = (parent as CoEDataItem).SlotName;
                SlotGroupId = (parent as CoEDataItem).SlotGroupId;
                SlotGroupName = (parent as CoEDataItem).SlotGroupName;
                ModuleIndent = (parent as CoEDataItem).ModuleIndent;

            }
        }

        private object minValue;
        /// <summary>
        /// Min Value of the current Value Type, can be null if not applicating.
        /// </summary>
        public object MinValue
        {
            get
            {
                // Limits are only derived for writable entries; a read-only entry returns whatever
                // was assigned, possibly null. A null result from GetLimitValueDependsOnValueType
                // is not cached, so the lookup repeats on every read.
                if (minValue == null && !IsReadOnly)
                {
                    minValue = GetLimitValueDependsOnValueType(true);
                }
                return minValue;
            }
            internal set
            {
                minValue = value;
            }

        }
        private object maxValue;
        /// <summary>
        /// Max Value of the current Value Type, can be null if not applicating.
        /// </summary>
        public object MaxValue
        {
            get
            {
                // Same lazy rule as MinValue, with false requesting the upper limit instead of the
                // lower one.
                if (maxValue == null
                    && !IsReadOnly
                    )
                {
                    maxValue = GetLimitValueDependsOnValueType(false);
                }
                return maxValue;
            }
            internal set
            {
                maxValue = value;
            }
        }
        private object defaultValue;
        /// <summary>
        /// Default Value of the current Value Type, can be null if not applicating.
        /// </summary>
        public object DefaultValue
        {
            get
            {
                // String-typed entries get no computed default, so DefaultValue stays null for
                // them unless UpdateValue or CopyTo assigns one.
                if (defaultValue == null
                    && !IsReadOnly
                    && ValueType != typeof(string)
                    )
                {
                    defaultValue = GetDefaultValueDependsOnValueType();
                }
                return defaultValue;
            }
            internal set
            {
                defaultValue = value;
            }
        }

        /// <summary>
        /// Sub-Index, if the object is an array typed.
        /// </summary>
        public int? SubIndex { get; internal set; }
        /// <summary>
        /// In parameter file(XML files), SubItem can have a custom type without enough information from TcPdoTool when it gets parameter from EtherCAT master.
        /// </summary>
        public string DetailedTypeStringInFile { get; internal set; }
        /// <summary>
        /// Flags of type TcBaseData.ObjectTypeFlags
        /// </summary>
        internal ObjectTypeFlags Flags;
        /// <summary>
        /// Copied element by element with Clone in CopyTo, so a copy never shares these objects
        /// with its source.
        /// </summary>
        internal PropertyType[] Properties;
        /// <summary>
        /// True if the Flags or Flags.Access is null or its value is null or "ro".
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                // Any missing link in the Flags.Access chain counts as read-only. An entry without
                // access flags therefore gets no computed MinValue, MaxValue or DefaultValue.
                return Flags == null ||
                    Flags.Access == null ||
                    Flags.Access.Value == null ||
                    Flags.Access.Value == "ro";
            }
        }

        /// <summary>
        /// Detailed value to Set to Motor, can be null if it is an invalid input.
        /// </summary>
        public object SetValue { get; set; }
        /// <summary>
        /// Actual read value of this parameter on EtherCAT Bus.
        /// </summary>
        public object ActValue { get; internal set; }

        /// <summary>
        /// Access type. Comes from the Flags.Access
        /// </summary>
        public AccessType Access
        {
            // Returns null when Flags is absent, the same case that IsReadOnly treats as
            // read-only.
            get { return Flags == null ? null : Flags.Access; }
        }

        /// <summary>
        /// If the Object is part of slot concept. Then it provides SlotId property.
        /// </summary>
        public int? SlotId { get; internal set; }
        /// <summary>
        /// If the Object is part of slot concept. Then it provides SlotName property for localization language dependenced parameter slot name.
        /// </summary>
        public NameType[] SlotName { get; internal set; }
        /// <summary>
        /// Inherited from a parent CoEDataItem in the constructor and copied as is by CopyTo.
        /// </summary>
        public uint? ModuleIndent { get; internal set; }

        /// <summary>
        /// If the Object is part of slot group concept. Then it provides SlotGroupId property.
        /// </summary>
        public int? SlotGroupId { get; internal set; }
        /// <summary>
        /// If the Object is part of slot group concept. Then it provides SlotGroupName property for localization language dependenced parameter slot group name.
        /// </summary>
        public NameType[] SlotGroupName { get; internal set; }
        /// <summary>
        /// Copy necessary content for parameter header SlotGroup, SlotID and Index when it is a parameter which from order file or parameter file without SubIndex(without Custom SubItem with DataType).
        /// </summary>
        /// <param name="nGroupId"></param>
        /// <param name="slotGroupNames"></param>
        /// <param name="nSlotId"></param>
        /// <param name="nIndex"></param>
        public void SetSlotGroupSlotNrIndex(int? nGroupId, NameType[] slotGroupNames, int? nSlotId, int nIndex)
        {
            // The item itself and each direct CoEDataItem child receive the same group id, slot id
            // and index. Grandchildren are not visited, and children of other ParaData types are
            // skipped.
            SlotGroupId = nGroupId;
            SlotId = nSlotId;
            Index = nIndex;

            // Names are swapped before SlotGroupName is replaced, because ReplaceSlotGroupNames
            // needs the old names to find the text it substitutes.
            ReplaceSlotGroupNames(this, slotGroupNames);

            if (Items != null && Items.Count > 0)
            {
                foreach (ParaData itemChild in Items)
                {
                    if (itemChild is CoEDataItem)
                    {
                        CoEDataItem cdic = itemChild as CoEDataItem;
                        cdic.SlotGroupId = nGroupId;
                        ReplaceSlotGroupNames(cdic, slotGroupNames);
                        cdic.SlotId = nSlotId;
                        cdic.Index = nIndex;
                    }
                }
            }

        }
        /// <summary>
        /// Rewrites occurrences of the old slot-group name inside the item's display names and
        /// Name, then stores the new names. Example: with old group name "Group 1" and new name
        /// "Group 2" for the same LcId, the display name "Group 1 Speed" becomes "Group 2 Speed".
        /// </summary>
        private void ReplaceSlotGroupNames(CoEDataItem data, NameType[] slotGroupNames)
        {
            if (data == null) return;
            // Text substitution needs both the old and the new names. If either is null, only the
            // final assignment runs, so passing null clears SlotGroupName without touching any
            // text.
            if (data.SlotGroupName != null && slotGroupNames != null)
            {
                //Import Display Names
                if (data.DisplayNames != null)
                {
                    foreach (var displayname in data.DisplayNames)
                    {
                        // Old and new names are matched per language by LcId, and a display name
                        // whose language is missing from either array stays unchanged.
                        // String.Replace swaps every occurrence in the text, not only the first.
                        NameType orgSlotGroupName = data.SlotGroupName.FirstOrDefault(sg => sg.LcId == displayname.LcId);
                        NameType newSlotGroupName = slotGroupNames.FirstOrDefault(sg => sg.LcId == displayname.LcId);
                        if (orgSlotGroupName != null && newSlotGroupName != null)
                        {
                            displayname.Value = displayname.Value.Replace(orgSlotGroupName.Value, newSlotGroupName.Value);
                        }
                    }
                }

                //Import Name 
                if (!string.IsNullOrEmpty(data.Name))
                {
                    // Name carries no language, so it is rewritten with the LCID 1033 entries of
                    // both arrays, as looked up by Extra.GetCultureName. An empty result on either
                    // side leaves Name untouched.
                    string orgName = Extra.GetCultureName(data.SlotGroupName, 1033);
                    string newName = Extra.GetCultureName(slotGroupNames, 1033);

                    if (!string.IsNullOrEmpty(orgName) && !string.IsNullOrEmpty(newName))
                    {
                        data.Name = data.Name.Replace(orgName, newName);
                    }
                }
            }

            //Import Slot Group Names
            data.SlotGroupName = slotGroupNames;
        }
        /// <summary>
        /// return the string of Object Index, eg 0x2000:01
        /// </summary>
        /// <returns></returns>
        public string GetObjectIndexString()
        {
            // Index is formatted as four uppercase hex digits and SubIndex as two. Example: Index
            // 8192 with SubIndex 1 gives "0x2000:01"; without a SubIndex the result is just
            // "0x2000".
            string strIndex = string.Format("0x{0:X4}", Index);
            if (SubIndex != null)
            {
                strIndex += string.Format(":{0:X2}", SubIndex);
            }
            return strIndex;
        }

        /// <summary>
        /// If this Object can be added to StartupList as a initial Command.
        /// </summary>
        public bool CanBeAddToStartuplist
        {
            // Only a Setting flag equal to 1 allows the entry in the startup list, and a missing
            // Flags object gives false.
            get { return Flags != null && Flags.Setting == 1; }
        }

        /// <summary>
        /// the data to support Startup List.
        /// </summary>
        public ScalingOptionType Scaling { get; set; }
        public bool IsScalingRefType { get; internal set; }
        /// <summary>
        /// ScalingEntry serves SetValue and every other slot. ScalingEntryAct, when present,
        /// replaces it for ActValue only, in display, parsing and descaling alike.
        /// </summary>
        private ProfileTypeScalingEntry scalingEntrySet;
        public ProfileTypeScalingEntry ScalingEntry
        {
            get
            {
                return scalingEntrySet;
            }
            internal set
            {
                if (scalingEntrySet == value) return;
                scalingEntrySet = value;
            }
        }
        private ProfileTypeScalingEntry scalingEntryAct;
        public ProfileTypeScalingEntry ScalingEntryAct
        {
            get
            {
                return scalingEntryAct;
            }
            internal set
            {
                if (scalingEntryAct == value) return;
                scalingEntryAct = value;
            }
        }
        /// <summary>
        /// Prefix of SI prefix(international system of units prefix).
        /// </summary>
        public int Prefix { get; internal set; }

        /// <summary>
        /// External unit, units only defined by machine manufacture of things like "##".
        /// </summary>
        public CoEExtUnitType ExtUnit { get; internal set; }
        /// <summary>
        /// Unit Definition according to SI unit.
        /// </summary>
        public CoEUnitType Unit { get; internal set; }
        /// <summary>
        /// Display Unit converted from extunit or unit. Friendly for display purpose.
        /// </summary>
        public string DisplayUnit { get; internal set; }
        /// <summary>
        /// Display Unit converted from extunit or unit of Actual value. Friendly for display purpose.
        /// </summary>
        public string DisplayUnitAct { get; internal set; }

        /// <summary>
        /// Set Value to SetValue or ActValue depends on wv
        /// </summary>
        /// <param name="wv"></param>
        /// <param name="byteArr"></param>
        public virtual void SetValueFromBinaryArr(WhichValue wv, byte[] byteArr, int nBitStart = 0)
        {
            try
            {
                // A null or empty array leaves every value untouched and raises nothing.
                if (byteArr != null && byteArr.Length > 0)
                {
                    // A container with children cannot be decoded as one value. The exception is
                    // caught below and rethrown wrapped.
                    if (Items.Count > 0)
                    {
                        throw new DMNotSupportedException("SetValueFromBinaryArr is not implemented for Items in CoEDataItem.");
                    }

                    // Decoding uses the item's ValueType and BitSize, starts nBitStart bits into
                    // the array, and passes CoE.Encoding for text conversion.
                    object valueObj = GetValueFromByteArr(byteArr, ValueType, CoE.Encoding, nBitStart, BitSize);
                    // UpdateValue drops a null decoded value, so the previous value of the slot
                    // stays in place.
                    UpdateValue(wv, valueObj);


                }
            }
            catch (Exception ex)
            {
                // Every failure, DMNotSupportedException included, is rethrown as a plain
                // Exception whose message starts with the object index, such as
                // "SetValueFromBinaryArr at 0x2000:01: ...". The original is not attached as an
                // inner exception.
                throw new Exception(string.Format("SetValueFromBinaryArr at {0}: {1}", GetObjectIndexString(), ex.Message));
            }
        }

        /// <summary>
        /// Convert Set Value to byte array.
        /// </summary>
        /// <param name="wv"></param>
        /// <returns></returns>
        public virtual byte[] GetBinaryArrFromValue(WhichValue wv)
        {
            // Encodes the selected slot with ValueType and CoE.Encoding. For MinValue, MaxValue or
            // DefaultValue, the lazy getters may compute the value first.
            return GetByteArrFromValue(GetValueObject(wv), ValueType, CoE.Encoding);
        }

        /// <summary>
        /// Get Value depends on the WhichValue wv.
        /// </summary>
        /// <param name="wv"></param>
        /// <returns></returns>
        internal object GetValueObject(WhichValue wv)
        {
            // A WhichValue not matched below leaves the result null.
            object valueObj = null;

            if (wv == WhichValue.SetValue)
            {
                valueObj = SetValue;
            }
            else if (wv == WhichValue.ActValue)
            {
                valueObj = ActValue;
            }
            else if (wv == WhichValue.DefaultValue)
            {
                valueObj = DefaultValue;
            }
            else if (wv == WhichValue.MinValue)
            {
                valueObj = MinValue;
            }
            else if (wv == WhichValue.MaxValue)
            {
                valueObj = MaxValue;
            }

            return valueObj;
        }
        /// <summary>
        /// Update Value to SetValue or ActValue depends on wv
        /// </summary>
        /// <param name="wv"></param>
        /// <param name="valueObj"></param>
        private void UpdateValue(WhichValue wv, object valueObj)
        {
            // Null is ignored, so this path cannot clear any slot; ResetActValue assigns ActValue
            // directly for that purpose.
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


        /// <summary>
        /// Parses hex or decimal text into ValueType through Extra.ParseHexDecStringToDataType.
        /// Parse errors reach the caller unchanged.
        /// </summary>
        internal void SetValueFromHexDecValStr(WhichValue whichValue, string hexDecValStr)
        {
            try
            {
                object valueObj = Extra.ParseHexDecStringToDataType(hexDecValStr, ValueType);
                UpdateValue(whichValue, valueObj);
            }
            catch (Exception)
            {
                throw;
            }
        }
        internal void SetValueFromText(WhichValue whichValue, string text)
        {

            // Stores the text verbatim with no length check, unlike ConvertDisplayValueToObject.
            // Any non-string ValueType throws DMNotImplementedException.
            if (ValueType == typeof(string))
            {
                UpdateValue(whichValue, text);
            }
            else
                throw new DMNotImplementedException("ValueType is not string");
        }

        internal void SetDisplayName(string p)
        {
            // The added NameType carries only Value and no LcId.
            DisplayNames.Add(new NameType
            {
                Value = p,
            });
        }

        /// <summary>
        /// Expect a lcid as second parameter.
        /// </summary>
        /// <param name="wv"></param>
        /// <param name="nCulture"></param>
        /// <param name="useScalingIfExist"></param>
        /// <param name="showInHex"></param>
        /// <returns></returns>
        public string GetDisplayValue(WhichValue wv, int nCulture = 1033, bool useScalingIfExist = true, bool showInHex = false)
        {
			// GetCultureInfo throws for an LCID the runtime does not know, before any value is
			// read.
			var culture = System.Globalization.CultureInfo.GetCultureInfo((int)nCulture);

            object valueObj = GetValueObject(wv);

            string strRet = string.Empty;


            // A null value or a null ValueType yields an empty string.
            if (valueObj != null && ValueType != null)
            {
                // When CanShowValueInHex and showInHex are both true, hex output takes priority
                // over enums, scaling and Prefix.
                if (CanShowValueInHex && showInHex)
                {
                    return GetTextNumberGroup(valueObj, DisplayMode.Hex);
                }
                else if (ValueType == typeof(string))
                {
                    strRet = valueObj.ToString();
                }
                else if (ValueType == typeof(bool))
                {
                    // true converts to 1 and false to 0, so an enum entry with Enum 1 or 0
                    // supplies localized text for the bool. Otherwise bool.ToString gives "True"
                    // or "False".
                    long nRetEnum = Convert.ToInt64(valueObj);
                    EnumInfoType et = EnumInfos != null && EnumInfos.Count > 0 ? EnumInfos.FirstOrDefault(e => e.Enum == nRetEnum) : null;
                    if (et != null)
                    {
                        strRet = GetEnumText(et, nCulture);
                    }
                    else
                    {
                        strRet = valueObj.ToString();
                    }

                }
                else if (ValueType == typeof(byte[]))
                {
                    // Bytes are shown as uppercase hex pairs separated by spaces; for example,
                    // bytes 0x12 and 0xAB give "12 AB".
                    strRet = BitConverter.ToString(valueObj as byte[]).Replace("-", " ");
                }
                else if (ValueType == typeof(SByte) || ValueType == typeof(Int16) ||
                    ValueType == typeof(Int32) || ValueType == typeof(Int64) ||
                    ValueType == typeof(byte) || ValueType == typeof(UInt16) ||
                    ValueType == typeof(UInt32) || ValueType == typeof(UInt64))
                {

                    // ActValue uses ScalingEntryAct when present, and every other slot uses
                    // ScalingEntry.
                    ProfileTypeScalingEntry pte = scalingEntrySet;
                    if (wv == WhichValue.ActValue && scalingEntryAct != null)
                    {
                        pte = scalingEntryAct;
                    }

                    // With useScalingIfExist false, or no scaling entry, the raw integer goes
                    // through the enum, Prefix or grouped-number path in the else branch.
                    if (pte != null && useScalingIfExist)
                    {
                        double value = Convert.ToDouble(valueObj);

                        double scaledValue = ScalingValue(pte, value);
                        if (ValueType != typeof(double) && ValueType != typeof(float))
                        {
                            // This snaps the scaled value to the power of ten that covers one raw
                            // step, so the display shows no more digits than one raw count can
                            // resolve. Example: a gradient of 0.1 gives Log10(0.1) = -1, factor
                            // 0.1, and 2.5000000001 is shown as 2.5. The step is the distance
                            // between the scaled values of 0 and 1, so an offset or a negative
                            // gradient does not change it.
                            double decimals = Math.Ceiling(Math.Log10(Math.Abs(ScalingValue(pte, 1) - ScalingValue(pte, 0))));
                            double factor = Math.Pow(10, decimals);
                            scaledValue = Math.Round(scaledValue / factor) * factor;
                        }

                        // The scaling target type decides the formatting. REAL64 and REAL32
                        // targets print the scaled double or float directly, and all other targets
                        // try enums and Prefix first.
                        Type scalingValType = TryGetScalingEntryDataType(pte);
                        if (scalingValType == typeof(double))
                        {
                            strRet = ((double)scaledValue).ToString(culture);
                        }
                        else if (scalingValType == typeof(float))
                        {
                            strRet = ((float)scaledValue).ToString(culture);
                        }
                        else
                        {
                            //find the Enum
                            EnumInfoType et = EnumInfos != null && EnumInfos.Count > 0 ? EnumInfos.FirstOrDefault(e => e.Enum == scaledValue) : null;
                            if (et != null)
                            {
                                strRet = GetEnumText(et, nCulture);
                            }
                            else if (Prefix != 0)
                            {
                                // Prefix is a power of ten applied after scaling. Example: Prefix
                                // -3 turns 2500 into 2.5.
                                var tt = scaledValue * Math.Pow(10, Prefix);

                                strRet = tt.ToString(culture);
                            }
                            else
                            {
                                strRet = scaledValue.ToString(culture);
                            }
                        }
                    }
                    else
                    {
                        EnumInfoType et = null;
                        if (EnumInfos != null && EnumInfos.Count > 0)
                        {
                            // Unscaled integers match enums on the raw value, and a match shows
                            // the localized enum text instead of the number.
                            long nRetEnum = Convert.ToInt64(valueObj);
                            et = EnumInfos.FirstOrDefault(e => e.Enum == nRetEnum);
                        }
                        if (et != null)
                        {
                            strRet = GetEnumText(et, nCulture);
                        }
                        else if (Prefix != 0)
                        {
                            // Example: raw 1500 with Prefix -3 gives 1.5, printed with the
                            // requested culture's decimal separator.
                            var tt = Convert.ToDouble(valueObj);

                            tt *= Math.Pow(10, Prefix);

                            strRet = tt.ToString(culture);
                        }
                        else
                        {
                            // Plain integers without an enum or Prefix are formatted by
                            // GetTextNumberGroup in DictDefined mode rather than with the culture.
                            strRet = GetTextNumberGroup(valueObj, DisplayMode.DictDefined);
                        }
                    }
                }
                else if (valueObj.GetType() == typeof(float))
                {
                    // For a float value, Prefix is applied before scaling, the reverse of the
                    // integer branch, and no step snapping is done.
                    var value = (float)valueObj;

                    if (Prefix != 0)
                    {
                        value = (float)(value * Math.Pow(10, Prefix));
                    }

                    ProfileTypeScalingEntry pte = scalingEntrySet;
                    if (wv == WhichValue.ActValue && scalingEntryAct != null)
                    {
                        pte = scalingEntryAct;
                    }

                    if (pte != null && useScalingIfExist)
                    {

                        // value already includes Prefix at this point, so ScalingValue receives
                        // the prefixed number.
                        double scaledValue = ScalingValue(pte, value);
                        Type scalingValType = TryGetScalingEntryDataType(pte);
                        if (scalingValType == typeof(double))
                        {
                            strRet = ((double)scaledValue).ToString(culture);
                        }
                        else if (scalingValType == typeof(float))
                        {
                            strRet = ((float)scaledValue).ToString(culture);
                        }
                        else
                        {
                            strRet = scaledValue.ToString(culture);
                        }
                    }
                    else
                    {
                        strRet = value.ToString(culture);
                    }

                }
                else if (valueObj.GetType() == typeof(double))
                {
                    // Same order as the float branch: Prefix first, then optional scaling, then
                    // formatting by the scaling target type.
                    var value = (double)valueObj;
                    if (Prefix != 0)
                    {
                        value = value * Math.Pow(10, Prefix);
                    }

                    ProfileTypeScalingEntry pte = scalingEntrySet;
                    if (wv == WhichValue.ActValue && scalingEntryAct != null)
                    {
                        pte = scalingEntryAct;
                    }

                    if (pte != null && useScalingIfExist)
                    {
                        double scaledValue = ScalingValue(pte, value);
                        Type scalingValType = TryGetScalingEntryDataType(pte);
                        if (scalingValType == typeof(double))
                        {
                            strRet = ((double)scaledValue).ToString(culture);
                        }
                        else if (scalingValType == typeof(float))
                        {
                            strRet = ((float)scaledValue).ToString(culture);
                        }
                        else
                        {
                            strRet = scaledValue.ToString(culture);
                        }
                    }
                    else
                    {
                        strRet = value.ToString(culture);
                    }
                }
                else if (Prefix != 0)
                {
                    // This branch covers value types not matched above, and only when Prefix is
                    // set. Prefix is applied before scaling, as for float and double.
                    var tt = Convert.ToDouble(valueObj);
                    tt *= Math.Pow(10, Prefix);

                    ProfileTypeScalingEntry pte = scalingEntrySet;
                    if (wv == WhichValue.ActValue && scalingEntryAct != null)
                    {
                        pte = scalingEntryAct;
                    }

                    if (pte != null && useScalingIfExist)
                    {
                        double scaledValue = ScalingValue(pte, tt);
                        Type scalingValType = TryGetScalingEntryDataType(pte);
                        if (scalingValType == typeof(double))
                        {
                            strRet = ((double)scaledValue).ToString(culture);
                        }
                        else if (scalingValType == typeof(float))
                        {
                            strRet = ((float)scaledValue).ToString(culture);
                        }
                        else
                        {
                            strRet = scaledValue.ToString(culture);
                        }
                    }
                    else
                    {
                        strRet = tt.ToString(culture);
                    }
                }
                else strRet = valueObj.ToString();
            }

            return strRet;
        }

        /// <summary>
        /// Newton iteration x -= f(x) / f'(x), starting from initGuess. The loop ends once the
        /// magnitude of x falls below eps, or after 101 steps, because n is incremented before the
        /// n &lt;= 100 test. A zero derivative makes the decimal division throw
        /// DivideByZeroException.
        /// </summary>
        private decimal NewtonSolver(Func<decimal, decimal> func, Func<decimal, decimal> derivateivefunc, decimal initGuess, decimal eps = 0.0000001M)
        {
            int iters = 100;

            decimal x = initGuess;
            int n = 0;
            do
            {
                n++;
                x -= func(x) / derivateivefunc(x);
            }
            while (Math.Abs(x) >= eps && n <= iters);

            return x;
        }

        /// <summary>
        /// Maps a raw value to engineering units. One form is applied, checked in the order Factor,
        /// Linear, Quadratic. Afterwards, a TargetUnit with a nonzero prefix multiplies the result
        /// by ten to that power.
        /// </summary>
        private double ScalingValue(ProfileTypeScalingEntry scalingEntry, double value)
        {
            double ret = value;
            if (scalingEntry != null)
            {
                if (scalingEntry.Factor != null)
                {
                    throw new NotImplementedException("Factor in ScalingEntry is not yet implemented.");
                }
                else if (scalingEntry.Linear != null)
                {
                    double gradient = 0;
                    double offset = 0;

                    if (scalingEntry.Linear.Function != null)
                    {

                        gradient = (double)scalingEntry.Linear.Function.Gradient;
                        offset = (double)scalingEntry.Linear.Function.Offset;

                        // Example: gradient 0.1, offset 5 and raw value 20 give 20 * 0.1 + 5 = 7.
                        ret = value * gradient + offset;
                    }
                    else if (scalingEntry.Linear.TwoPoints != null)
                    {
                        double x = value;

                        double x1 = (double)scalingEntry.Linear.TwoPoints.ValueA_X;
                        double x2 = (double)scalingEntry.Linear.TwoPoints.ValueB_X;
                        double y1 = (double)scalingEntry.Linear.TwoPoints.ValueA_Y;
                        double y2 = (double)scalingEntry.Linear.TwoPoints.ValueB_Y;
                        // Two points with equal X define no line, so the value passes through
                        // unscaled. Example: A = (0, 0) and B = (1000, 100) map 250 to 0 + 250 /
                        // 1000 * 100 = 25.
                        if (x2 != x1)
                        {
                            ret = y1 + (x - x1) / (x2 - x1) * (y2 - y1);
                        }

                    }

                }
                else if (scalingEntry.Quadratic != null)
                {
                    if (scalingEntry.Quadratic.StandardForm != null)
                    {
                        double a = (double)scalingEntry.Quadratic.StandardForm.CoefficientX2;
                        double b = (double)scalingEntry.Quadratic.StandardForm.CoefficientX1;
                        double c = (double)scalingEntry.Quadratic.StandardForm.CoefficientX0;

                        // A Quadratic entry without StandardForm returns the value unchanged,
                        // apart from the TargetUnit prefix below.
                        ret = a * value * value + b * value + c;
                    }
                }
                if (!string.IsNullOrEmpty(scalingEntry.TargetUnit))
                {
                    // TargetUnit is a hex or decimal unit code string, and only its prefix matters
                    // here. For example, a unit prefix of -3 multiplies the result by 0.001.
                    CoEUnitType unit = new CoEUnitType(Extra.ParseHexDecStringToUlong(scalingEntry.TargetUnit));
                    if (unit != null && unit.Prefix != 0)
                    {
                        ret *= Math.Pow(10, unit.Prefix);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Inverts ScalingValue: the TargetUnit prefix is divided out first, then the linear form
        /// is solved for the raw value. Factor and a Quadratic StandardForm throw
        /// NotImplementedException, since the quadratic inverse is not unique.
        /// </summary>
        private double DescalingValue(ProfileTypeScalingEntry scalingEntry, double value)
        {
            double ret = value;//no change
            if (scalingEntry != null)
            {
                if (!string.IsNullOrEmpty(scalingEntry.TargetUnit))
                {
                    CoEUnitType unit = new CoEUnitType(Extra.ParseHexDecStringToUlong(scalingEntry.TargetUnit));
                    if (unit != null && unit.Prefix != 0)
                    {
                        value = value / Math.Pow(10, unit.Prefix);
                    }
                }
                if (scalingEntry.Factor != null)
                {
                    throw new NotImplementedException("Factor in ScalingEntry is not yet implemented.");
                }
                else if (scalingEntry.Linear != null)
                {
                    if (scalingEntry.Linear.Function != null)
                    {
                        //(value - offset) /linear = orivalue
                        double linear = (double)scalingEntry.Linear.Function.Gradient;
                        double offset = (double)scalingEntry.Linear.Function.Offset;

                        // Example: gradient 0.1, offset 5 and display value 7 give (7 - 5) / 0.1 =
                        // 20, the inverse of the ScalingValue example.
                        ret = ((double)value - offset) / linear;
                    }
                    else if (scalingEntry.Linear.TwoPoints != null)
                    {
                        //according to two points formula to calculate the org value
                        var y = value;                      
                        var x1 = (double)scalingEntry.Linear.TwoPoints.ValueA_X;
                        var x2 = (double)scalingEntry.Linear.TwoPoints.ValueB_X;
                        var y1 = (double)scalingEntry.Linear.TwoPoints.ValueA_Y;
                        var y2 = (double)scalingEntry.Linear.TwoPoints.ValueB_Y;
                        // Equal Y values cannot be inverted, so ret keeps the input value.
                        // Example: A = (0, 0) and B = (1000, 100) map 25 back to 250.
                        if (y2 != y1)
                        {
                            ret = x1 + ((double)y - y1) * (x2 - x1) / (y2 - y1);
                        }
                    }
                }
                else if (scalingEntry.Quadratic != null)
                {
                    if(scalingEntry.Quadratic.StandardForm != null)
                    {
                        throw new NotImplementedException("Quadratic equation has more than one result in DescalingValue function.");	
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Maps the scaling target data type to the smallest .NET type that holds it: 24-bit widths
        /// go to 32-bit types, and 40- to 56-bit widths go to 64-bit types. Any other value, or a
        /// null entry, returns null, which GetDisplayValue treats like an integer target.
        /// </summary>
        private Type TryGetScalingEntryDataType(ProfileTypeScalingEntry scalingEntry)
        {
            if (scalingEntry != null)
            {
                switch (scalingEntry.TargetDataType)
                {
                    case ScalingTypeTargetDataType.INT8:
                        {
                            return typeof(SByte);
                        }
                    case ScalingTypeTargetDataType.INT16:
                        {
                            return typeof(Int16);
                        }
                    case ScalingTypeTargetDataType.INT24:
                    case ScalingTypeTargetDataType.INT32:
                        {
                            return typeof(Int32);
                        }
                    case ScalingTypeTargetDataType.INT40:
                    case ScalingTypeTargetDataType.INT48:
                    case ScalingTypeTargetDataType.INT56:
                    case ScalingTypeTargetDataType.INT64:
                        {
                            return typeof(Int64);
                        }
                    case ScalingTypeTargetDataType.UINT8:
                        {
                            return typeof(byte);
                        }
                    case ScalingTypeTargetDataType.UINT16:
                        {
                            return typeof(UInt16);
                        }
                    case ScalingTypeTargetDataType.UINT24:
                    case ScalingTypeTargetDataType.UINT32:
                        {
                            return typeof(UInt32);
                        }
                    case ScalingTypeTargetDataType.UINT40:
                    case ScalingTypeTargetDataType.UINT48:
                    case ScalingTypeTargetDataType.UINT56:
                    case ScalingTypeTargetDataType.UINT64:
                        {
                            return typeof(UInt64);
                        }
                    case ScalingTypeTargetDataType.REAL32:
                        {
                            return typeof(float);
                        }
                    case ScalingTypeTargetDataType.REAL64:
                        {
                            return typeof(double);
                        }
                }
            }
            return null;
        }

        /// <summary>
        /// Silence : will not thorw exceptions when failed.
        /// </summary>
        /// <param name="wv"></param>
        /// <param name="text"></param>
        /// <param name="culture"></param>
        /// <param name="bSilence"></param>
        public bool SetDisplayValue(WhichValue wv, string text, CultureInfo culture, bool bSilence = true, bool useScalingIfExist = true)
        {
            bool bRet = false;
            try
            {
                // Conversion includes range checking. A null result means nothing is stored and
                // false is returned; otherwise the value replaces the chosen slot. bSilence
                // decides whether failures surface as false or as exceptions.
                object valueObj = ConvertDisplayValueToObject(wv, text, culture, bSilence, useScalingIfExist);
                bRet = valueObj != null;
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
        /// Returns the selected slot as a number in display units. Strings and byte arrays give
        /// null, and bools give 0 or 1.
        /// </summary>
        public double? TryGetDoubleValueInUnit(WhichValue wv, CultureInfo culture, bool useScalingIfExist = true)
        {
            double? dRet = null;
            try
            {
                object valueObj = GetValueObject(wv);
                if (valueObj != null)
                {
                    if (ValueType == typeof(bool))
                    {
                        dRet = Convert.ToDouble(valueObj);
                    }
                    else if (ValueType != typeof(string) && ValueType != typeof(byte[]))
                    {
                        //1) To check whether it is a Enum
                        long? enumVal = null;

                        // An integer type with an enum table returns the raw enum code, not a
                        // scaled unit value.
                        if (ValueType == typeof(Int16) ||
                            ValueType == typeof(Int32) ||
                            ValueType == typeof(Int64) ||
                            ValueType == typeof(sbyte))
                        {
                            enumVal = (Int32)Convert.ToInt64(valueObj);
                        }
                        else if (ValueType == typeof(UInt16) ||
                            ValueType == typeof(UInt32) ||
                            ValueType == typeof(UInt64) ||
                            ValueType == typeof(byte))
                        {
                            enumVal = (long)Convert.ToUInt64(valueObj);

                        }

                        if (enumVal != null && EnumInfos != null && EnumInfos.Count > 0)
                        {
                            dRet = (double)enumVal;
                        }
                        else
                        {
                            double dVal = 0;
                            // Other values are formatted by GetDisplayValue in the given culture,
                            // stripped of the group separator and parsed back, so scaling and
                            // Prefix are included. Example: raw 1500 with Prefix -3 displays "1.5"
                            // and returns 1.5. If parsing fails, null is returned.
                            if (Double.TryParse(
                                GetDisplayValue(wv, (int)culture.LCID, useScalingIfExist, false).Replace(NumberGroupSeparator, string.Empty), 
                                NumberStyles.Float, 
                                culture, 
                                out dVal))
                            {
                                dRet = dVal;
                            }
                        }
                    }


                }
            }
            catch (Exception)
            {
                throw;
            }
            return dRet;
        }

        /// <summary>
        /// Silence : will not thorw exceptions when failed.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="culture"></param>
        /// <param name="bSilence"></param>
        /// <returns></returns>
        private object ConvertDisplayValueToObject(WhichValue wv, string text, CultureInfo culture, bool bSilence, bool useScalingIfExist = true)
        {
            // Parses display text back into a ValueType object by undoing the enum lookup, scaling
            // and Prefix, then range-checks it. Unusable input returns null; with bSilence false,
            // parse, length, overflow and range failures throw instead.
            object valueObj = null;
            if (ValueType == null) return null;

            var isStringTyp = ValueType == typeof(string);
            // Empty text is accepted only for string entries. Every other type returns null
            // without an error, even when bSilence is false.
            if (!isStringTyp && string.IsNullOrEmpty(text)) { return null; }

            if (ValueType == typeof(bool))
            {
                //To find if there is a EnumText match the text
                try
                {
                    // Localized enum text is tried first, then bool.Parse, which accepts "true"
                    // and "false" in any letter case. Any failure falls through to the numeric
                    // attempt in the catch block.
                    EnumInfoType et = LookupEnumInfoType(text, (int)culture.LCID);

                    if (et != null)
                    {
                        valueObj = Convert.ToBoolean(et.Enum);
                    }
                    else
                    {
                        valueObj = bool.Parse(text);
                    }
                }
                catch (Exception)
                {
                    //try number
                    try
                    {
                        //Treat bool as number.
                        if (useGroupSeparator)
                        {
                            text = text.Replace(NumberGroupSeparator, string.Empty);
                        }

                        int nRet = 0;
                        // The hex prefixes "0x" and "&h" are matched case-insensitively, and any
                        // nonzero number means true. Example: "0x10" parses as 16 and gives true,
                        // "0" gives false, and "yes" fails both parses, giving null or a throw.
                        if (text.StartsWith("0x", true, culture) || text.StartsWith("&h", true, culture))
                        {
                            nRet = int.Parse(text.Remove(0, 2), System.Globalization.NumberStyles.HexNumber, culture);
                        }
                        else
                        {
                            // Decimal text here is parsed with the current culture, while the hex
                            // branch uses the culture argument.
                            nRet = int.Parse(text);
                        }
                        valueObj = nRet != 0;
                    }
                    catch (Exception)
                    {
                        if (!bSilence)
                        {
                            throw;
                        }
                    }


                }
            }
            else if (ValueType == typeof(string))
            {
                // The limit is BitSize / 8 and is compared with the character count; for example,
                // BitSize 80 allows up to 10 characters. Longer text gives null in silent mode.
                var bytes = (int)(this.BitSize / 8);
                if (text.Length <= bytes)
                {
                    valueObj = text;
                }
                else if (!bSilence)
                {
                    // The message uses the same index format as GetObjectIndexString.
                    string strIndex = SubIndex != null ? string.Format("0x{0:X4}", Index) + string.Format(":{0:X2}", SubIndex)
                    : string.Format("0x{0:X4}", Index);
                    throw new Exception(string.Format("{0}: The length of {1} is more than allowed length '{2}'.", strIndex, text, bytes));
                }
            }
            else if (ValueType == typeof(byte[]))
            {
                //We will change text from "0x12345678" to 78563412, "12 24" to "1224"
                byte[] diag = Extra.ConvertHexBinaryStringToByteArr(text);

                // The parsed bytes and the entry's byte size go to CheckAndConcatByteArr, which
                // can replace diag through the ref parameter. Byte arrays get no Min/Max range
                // check.
                CheckAndConcatByteArr(ref diag, (int)(this.BitSize / 8), typeof(byte[]));

                valueObj = diag;
            }
            else //Int16 Int32 Int64 Byte Float Double
            {
                // Enum text wins over numeric parsing. The enum code found then goes through the
                // same descaling, Prefix removal and range check as a typed number.
                EnumInfoType et = LookupEnumInfoType(text, (int)culture.LCID);
                double dRet = 0;

                bool bParseSucceed = false;
                if (et != null)
                {
                    dRet = (double)et.Enum;
                    bParseSucceed = true;
                }
                else
                {
                    try
                    {
                        if (ValueType == typeof(double) || ValueType == typeof(float))
                        {
                            // Floating types parse with NumberStyles.Float, which does not accept
                            // group separators.
                            dRet = double.Parse(text, NumberStyles.Float, culture);
                        }
                        else
                        {
                            if (useGroupSeparator)
                            {
                                text = text.Replace(NumberGroupSeparator, string.Empty);

                            }
                            if (text.StartsWith("0x", true, culture) || text.StartsWith("&h", true, culture))
                            {
                                // Hex text is read as a long, so "0xFF" gives 255. Otherwise
                                // NumberStyles.Any accepts signs, decimals, exponents, currency
                                // symbols and the culture's thousands separator.
                                dRet = long.Parse(text.Remove(0, 2), System.Globalization.NumberStyles.HexNumber, culture);
                            }
                            else
                            {
                                dRet = double.Parse(text, NumberStyles.Any, culture);
                            }


                        }
                        bParseSucceed = true;

                    }
                    catch (Exception)
                    {

                        if (!bSilence)
                        {
                            throw;
                        }
                    }

                }
                if (bParseSucceed)
                {
                    //get double value --> enum or raw value or scaling value

                    //Now continue to check if there is scaling entry

                    double numberWithoutPrefix = dRet;
                    // Records whether Prefix was already divided out in the integer scaling
                    // branch, so it is not divided out a second time below.
                    bool bPrefixRemoved = false;

                    ProfileTypeScalingEntry pte = scalingEntrySet;
                    if (wv == WhichValue.ActValue && scalingEntryAct != null)
                    {
                        pte = scalingEntryAct;
                    }

                    if (pte != null && useScalingIfExist)
                    {
                        if (ValueType != typeof(double) && ValueType != typeof(float))
                        {
                            // For integer types the display applies Prefix after scaling, so it
                            // is removed here before snapping and descaling.
                            if (Prefix != 0)
                            {
                                dRet = dRet / Math.Pow(10, Prefix);
                                bPrefixRemoved = true;
                            }
                            // Integer targets are snapped to the scaling step before descaling.
                            // Example: a step of 0.01 gives decimals = -2 and factor
                            // = 0.01, so 12.345 becomes 12.35. A step of 1 or 10 gives factor 1 or
                            // 10.
                            double decimals = Math.Ceiling(Math.Log10(Math.Abs(ScalingValue(pte, 1) - ScalingValue(pte, 0))));
                            double factor = Math.Pow(10, decimals);
                            dRet = Math.Round(dRet / factor) * factor;
                        }

                        // Descaling must come after the snapping above, because the snapping works
                        // in the scaled domain. The order mirrors GetDisplayValue in reverse:
                        // integer types remove Prefix before descaling, float and double after.
                        numberWithoutPrefix = DescalingValue(pte, dRet);
                    }

                    //remove Prefix
                    double dRetTemp = numberWithoutPrefix;
                    // Example without scaling: the text "1.5" with Prefix -3 gives 1.5 / 0.001 =
                    // 1500.
                    if (Prefix != 0 && !bPrefixRemoved)
                    {
                        dRetTemp = numberWithoutPrefix / Math.Pow(10, Prefix);
                    }

                    if (ValueType != typeof(double) && ValueType != typeof(float))
                    {
                        // Math.Round uses banker's rounding here, so 2.5 becomes 2 and 3.5 becomes
                        // 4.
                        dRetTemp = Math.Round(dRetTemp, 0);

                        if (dRetTemp < 0)
                        {
                            // A negative result for an unsigned type is reinterpreted as the
                            // two's-complement pattern of the same width. For example, -1 becomes
                            // 255 for byte and 65535 for UInt16.
                            if (ValueType == typeof(byte) || ValueType == typeof(UInt16) || 
                                ValueType == typeof(UInt32) || ValueType == typeof(UInt64))
                            {
                                if (ValueType == typeof(byte))
                                {
                                    dRetTemp = (byte)((sbyte)dRetTemp);
                                }
                                else if (ValueType == typeof(UInt16))
                                {
                                    dRetTemp = (UInt16)((short)dRetTemp);
                                }
                                else if (ValueType == typeof(UInt32))
                                {
                                    dRetTemp = (UInt32)((Int32)dRetTemp);
                                }
                                else if (ValueType == typeof(UInt64))
                                {
                                    dRetTemp = (UInt64)((Int64)dRetTemp);
                                }
                            }
                        }
                      
                    }

                    // Convert.ChangeType throws OverflowException when dRetTemp does not fit
                    // ValueType. That exception is passed on only when bSilence is false.
                    object convertObj = null;
                    try
                    {
                        convertObj = Convert.ChangeType(dRetTemp, ValueType);
                    }
                    catch (OverflowException)
                    {
                        if (!bSilence)
                        {
                            throw;
                        }
                        // In the silent overflow case, valueObj is still null, so null is
                        // returned.
                        return valueObj;
                    }

                    // The bounds test reads MinValue and MaxValue, which may compute the limits
                    // lazily for writable entries. An out-of-range value returns null in silent
                    // mode.
                    if (Extra.CheckValueBonds(convertObj, MinValue, MaxValue, ValueType))
                    {
                        valueObj = convertObj;
                    }
                    else if (!bSilence)
                    {
                        throw new DMOutofRangeException(string.Format(Strings._0_is_out_of_range_of_1_and_2, convertObj, MinValue, MaxValue));
                    }

                }

            }

            return valueObj;
        }

        /// <summary>
        /// Reset ActValue
        /// </summary>
        internal void ResetActValue()
        {
            // A container recurses into every child, and only leaf items clear ActValue and
            // DisplayUnitAct. Each child must be a CoEDataItem for the recursive call to work.
            if (Items != null && Items.Count > 0)
            {
                foreach (ParaData itemChild in Items)
                {
                    (itemChild as CoEDataItem).ResetActValue();
                }
            }
            else
            {
                ActValue = null;
                DisplayUnitAct = string.Empty;
            }
        }

        /// <summary>
        /// Clone this CoEDataItem.
        /// </summary>
        /// <param name="parent"></param>
        /// <returns></returns>
        public override ParaData Clone(ParaData parent)
        {
            // The constructor first copies the slot header from parent when parent is a
            // CoEDataItem. CopyTo then overwrites SlotId, SlotGroupId and ModuleIndent, and
            // replaces the name arrays when this item has them.
            CoEDataItem ret = new CoEDataItem(parent);

            CopyTo(ret);
            return ret;
        }
        public void CopyTo(CoEDataItem target)
        {
            // The base copy runs first, so ParaData members are set before the CoE-specific
            // fields.
            base.CopyTo(target);

            target.SubIndex = this.SubIndex;
            // SetValue and ActValue are assigned by reference, so a byte[] value ends up as one
            // array shared by both items.
            target.SetValue = this.SetValue;
            target.ActValue = this.ActValue;

            // Reading MinValue, MaxValue and DefaultValue through their getters may compute lazy
            // limits on the source first, so the copy receives computed values rather than nulls.
            target.MinValue = this.MinValue;
            target.MaxValue = this.MaxValue;
            target.DefaultValue = this.DefaultValue;

            target.SlotId = this.SlotId;

            // Name arrays are rebuilt from cloned elements. When the source array is null, the
            // target keeps what its constructor gave it.
            if (this.SlotName != null)
            {
                target.SlotName = new NameType[this.SlotName.Length];
                for (int i = 0; i < this.SlotName.Length; i++)
                {
                    target.SlotName[i] = this.SlotName[i].Clone();
                }
            }

            target.ModuleIndent = this.ModuleIndent;

            target.SlotGroupId = this.SlotGroupId;

            if (this.SlotGroupName != null)
            {
                target.SlotGroupName = new NameType[this.SlotGroupName.Length];
                for (int i = 0; i < this.SlotGroupName.Length; i++)
                {
                    target.SlotGroupName[i] = this.SlotGroupName[i].Clone();
                }
            }

            // Flags is cloned, so changing the copy's access flags does not change this item's
            // read-only state. A null Flags leaves the target's Flags as it was.
            if (Flags != null)
            {
                target.Flags = Flags.Clone();
            }

            if (Properties != null)
            {
                target.Properties = new PropertyType[this.Properties.Length];
                for (int i = 0; i < this.Properties.Length; i++)
                {
                    target.Properties[i] = this.Properties[i].Clone();
                }
            }

            target.Prefix = this.Prefix;

            // Unit objects are cloned only when present; a null unit on the source leaves the
            // target's unit unchanged.
            if (ExtUnit != null)
            {
                target.ExtUnit = ExtUnit.Clone();
            }

            if (Unit != null)
            {
                target.Unit = Unit.Clone();
            }


            if (this.Scaling != null)
            {
                target.Scaling = Scaling.Clone();
            }

            target.IsScalingRefType = IsScalingRefType;

            // Each scaling entry is cloned separately, so the copy's ScalingEntryAct stays
            // independent of its ScalingEntry and of the source.
            if (ScalingEntry != null)
            {
                target.ScalingEntry = ScalingEntry.Clone();
            }

            if (ScalingEntryAct != null)
            {
                target.ScalingEntryAct = ScalingEntryAct.Clone();
            }
            // The display unit strings are copied as they are; only the data they were derived
            // from is cloned above.
            target.DisplayUnit = DisplayUnit;
            target.DisplayUnitAct = DisplayUnitAct;
        }
    }
}
