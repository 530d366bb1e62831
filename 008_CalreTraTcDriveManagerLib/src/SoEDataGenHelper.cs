/*
 * Builds SoE parameter entries from the parameter manager's dictionary types, and answers
 * parameter-group and parameter-set queries from the same dictionaries. FillParameterList walks
 * each dictionary's objects and creates one SoEData per new index. InitSoEDataWithObject fills
 * that entry from names, the Sercos attribute word, limits and properties, then passes the
 * object's datatype to InitSoEDataWithType. TrySetItems and InitSoEDataItemWithSubItem call each
 * other to build the nested item tree from subitems, enums and arrays, and TryGetValueType maps
 * datatype names and bit sizes to CLR types. Once the items exist, the parent's limits and default
 * are split into per-item values by bit position, and GetParameterGroups and GetParameterSets
 * cache their results in fields after the first call that finds data.
 */
using Privalix.TcDriveCommon;
using Privalix.TcDriveCommon.Exceptions;
using CalreTra.TcBaseData;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Reports through the DMReportable base, whose WriteReport and Reporter carry warnings and
    /// errors; failures during FillParameterList reach its caller only as error reports, never as
    /// exceptions.
    /// </summary>
    internal class SoEDataGenHelper : DMReportable
    {
        /// <summary>
        /// Source of the dictionary types and the current culture; when it is null,
        /// FillParameterList does nothing and both getters return null.
        /// </summary>
        ParaDataManager paraManager;
        /// <summary>
        /// Taken once from paraManager in the constructor; its SoE InitCmd entries decide, per
        /// channel, which new parameters must be in the startup list.
        /// </summary>
        EtherCATInfoDescriptionsDevice etherCatDevice;
        /// <summary>
        /// Cache for GetParameterGroups; it stays null, and is searched for again on the next call,
        /// while no dictionary defines PROP_GROUP enums.
        /// </summary>
        List<EnumInfoType> gpEnumInfos;
        /// <summary>
        /// Cache for GetParameterSets; it stays null while no object with a non-empty index has
        /// been seen.
        /// </summary>
        List<int> listParaSets;

        #region member
        /// <summary>
        /// Datatype names compared in TryGetValueType: BOOL, SINT, ULINT, BYTE, USINT, DINT, LINT,
        /// REAL and LREAL must match exactly, while BIT, UINT, UDINT, INT and STRING are matched as
        /// prefixes.
        /// </summary>
        readonly string DICXML_DATATYPE_BOOL = "BOOL";
        readonly string DICXML_DATATYPE_BYTE = "BYTE";
        readonly string DICXML_DATATYPE_DINT = "DINT";
        readonly string DICXML_DATATYPE_INT = "INT";
        readonly string DICXML_DATATYPE_SINT = "SINT";
        readonly string DICXML_DATATYPE_UDINT = "UDINT";
        readonly string DICXML_DATATYPE_UINT = "UINT";
        readonly string DICXML_DATATYPE_LINT = "LINT";
        readonly string DICXML_DATATYPE_ULINT = "ULINT";
        readonly string DICXML_DATATYPE_USINT = "USINT";
        readonly string DICXML_DATATYPE_STRING = "STRING";
        readonly string DICXML_DATATYPE_LREAL = "LREAL";
        readonly string DICXML_DATATYPE_REAL = "REAL";
        readonly string DICXML_DATATYPE_BIT = "BIT";      // BIT0, BIT1, BIT4 etc
        #endregion

        /// <summary>
        /// Property names read by SetProperties, compared exactly and case-sensitively; PROP_GROUP
        /// is also the name of the datatype that lists the group enums.
        /// </summary>
        readonly string AX5XXX_DICXML_PROPERTY_UIVISIBLE = "UIVisible";
        readonly string AX5XXX_DICXML_PROPERTY_DECIMALPLACES = "DecimalPlaces";
        readonly string AX5XXX_DICXML_PROPERTY_DISPLAYFORMAT = "DisplayFormat";
        readonly string AX5XXX_DICXML_PROPERTY_DEVICEPARAMETER = "DeviceParameter";
        readonly string AX5XXX_DICXML_PROPERTY_PWDPROTECTIONLEVEL = "PwdProtectionLevel";
        readonly string AX5XXX_DICXML_PROPERTY_POSSIBLELISTMEMBEROF = "PossibleListMemberOf";
        /// <summary>
        /// Both this spelling and StartupList are accepted, and both store the property text into
        /// DefaultTransition.
        /// </summary>
        readonly string AX5XXX_DICXML_PROPERTY_STARUPLIST = "StarupList";
        readonly string AX5XXX_DICXML_PROPERTY_STARTUPLIST = "StartupList";
        readonly string AX5XXX_DICXML_PROPERTY_REFDIAGXML = "RefDiagXml";
        readonly string AX5XXX_DICXML_PROPERTY_RETAINDATA = "RetainData";
        readonly string AX5XXX_DICXML_PROPERTY_UIREADONLY = "UIReadonly";
        readonly string AX5XXX_DICXML_PROPERTY_UNITNAME = "UnitName";
        readonly string AX5XXX_DICXML_PROPERTY_PROP_GROUP = "PROP_GROUP";
        readonly string AX5XXX_DICXML_PROPERTY_PROP_GROUP_EXT_VIEW = "PROP_GROUP_EXT_VIEW";
        readonly string AX5XXX_DICXML_PROPERTY_RELATED_PARAMETER_IDN = "RELATED_PARAMETER_IDN";
        readonly string AX5XXX_DICXML_PROPERTY_DEFAULTVALUE = "DefaultValue";
        readonly string AX5XXX_DICXML_PROPERTY_MINVALUE = "MinValue";
        readonly string AX5XXX_DICXML_PROPERTY_MAXVALUE = "MaxValue";

        /// <summary>
        /// Name of the subitem that InitSoEDataWithType looks up in a list-type datatype; its Type
        /// names the datatype of each list element.
        /// </summary>
        readonly string AX5XXX_DICXML_SUBITEM_ELEMENTS = "Elements";

        /// <summary>
        /// The reporter goes to the base class; etherCatDevice stays null when paraManager is null.
        /// </summary>
        public SoEDataGenHelper(ParaDataManager paraManager, Privalix.TcDriveCommon.ITcDriveReporter tcDriveReporter) : base(tcDriveReporter)
        {
            this.paraManager = paraManager;
            if (paraManager != null)
            {
                this.etherCatDevice = paraManager.EtherCatDevice;
            }
        }

        /// <summary>
        /// The list is extended in place. A parameter already present with the same index is kept,
        /// and the duplicate is only reported as a warning. Any exception thrown while filling is
        /// reported as an error and not rethrown, so a failing dictionary leaves the list partly filled.
        /// </summary>
        internal void FillParameterList(ref List<ParaData> paralist, CultureInfo culture)
        {
            // Everything below runs inside one try, so an exception from one object also stops the
            // remaining objects and dictionaries.
            try
            {
                if (this.paraManager != null)
                {
                    // Dictionaries are processed in list order; the member-list and group passes
                    // below run after each dictionary, over the whole list built so far, including
                    // entries the caller passed in.
                    foreach (DictionaryType softype in paraManager.BasicDictionaryTypeList)
                    {
                        // parameter objects
                        foreach (ObjectType obj in softype.Objects)
                        {
                            // Objects without an Index are skipped entirely.
                            if (obj.Index != null)
                            {
                                // Duplicates are detected by this parsed integer, not by the index
                                // text.
                                int nIndex = Extra.ParseHexDecStringToInt(obj.Index.Value);
                                // A linear search over the whole list runs for each object, so the
                                // fill grows quadratically with the number of parameters; entries
                                // that are not SoEData never match.
                                var soedata = paralist.FirstOrDefault(p => (p is SoEData && ((SoEData)p).Index == nIndex)) as SoEData;
                                if (soedata == null)
                                {
                                    soedata = new SoEData();
                                    soedata.Index = nIndex;
                                    InitSoEDataWithObject(soedata, obj, softype, culture);
                                    // Each InitCmd whose IDN equals the new index marks its
                                    // channel, so several commands can mark several channels of
                                    // one parameter.
                                    if (etherCatDevice != null
                                        && etherCatDevice.Mailbox != null
                                        && etherCatDevice.Mailbox.SoE != null
                                        && etherCatDevice.Mailbox.SoE.InitCmd != null)
                                    {
                                        foreach (var initcmd in etherCatDevice.Mailbox.SoE.InitCmd)
                                        {
                                            if (initcmd.IDN == soedata.Index)
                                            {
                                                soedata.SetMustBeInStartuplist(initcmd.Chn, true);
                                            }
                                        }
                                    }
                                    // Only new entries are added; an existing entry is left
                                    // untouched, and nothing from the duplicate object is merged
                                    // into it.
                                    paralist.Add(soedata);
                                }
                                else
                                {
                                    // The exception object only carries the message text; it is
                                    // reported as a warning and never thrown.
                                    var excep = new Privalix.TcDriveCommon.Exceptions.NotImplementedException(string.Format("An object {0} with same index is found.", nIndex),
                                        1, "TcDriveManagerLib", nameof(FillParameterList));
                                    WriteReport(excep.Message, ReportType.Warning);
                                }
                            }
                        }

                        // PossibleListMemberOf holds, by index, the list parameter an entry may be
                        // placed in, and zero or less means none; entries are grouped by that
                        // target index.
                        var listDataList = paralist.Where(p => (p is SoEData && ((SoEData)p).PossibleListMemberOf > 0));
                        var dicListData = new Dictionary<int, List<SoEData>>();
                        foreach (var soedata in listDataList)
                        {
                            SoEData sodata = soedata as SoEData;
                            List<SoEData> containedBySoeDatas;
                            if (!dicListData.TryGetValue(sodata.PossibleListMemberOf, out containedBySoeDatas))
                            {
                                containedBySoeDatas = new List<SoEData>();
                                dicListData.Add(sodata.PossibleListMemberOf, containedBySoeDatas);
                            }
                            containedBySoeDatas.Add(sodata);
                        }
                        // For example, entries 0x10 and 0x11 with PossibleListMemberOf 0x20 give
                        // the parameter whose Index is 0x20 two members keyed 0x10 and 0x11, each
                        // shown as "IDN: Name". A target index with no entry in the list is
                        // ignored.
                        foreach (var pair in dicListData)
                        {
                            var listSoeData = paralist.FirstOrDefault(p => (p is SoEData && ((SoEData)p).Index == pair.Key)) as SoEData;
                            if (listSoeData != null)
                            {
                                // PossibleMembers is replaced on every pass, so after the last
                                // dictionary it reflects all entries gathered from every
                                // dictionary.
                                listSoeData.PossibleMembers = new Dictionary<int, string>();
                                foreach (var soedata in pair.Value)
                                {
                                    listSoeData.PossibleMembers.Add(soedata.Index, string.Format("{0}: {1}", soedata.IDN, soedata.Name));
                                }
                            }
                        }

                        // groups
                        EtherCATDataTypeType groupInfoType = softype.DataTypes.FirstOrDefault<EtherCATDataTypeType>(
                            t => t.Name == AX5XXX_DICXML_PROPERTY_PROP_GROUP);
                        // Group enums come from this dictionary's PROP_GROUP datatype; if any of
                        // its items is not an EnumInfoType, group texts are not filled from this
                        // dictionary.
                        if (groupInfoType != null && groupInfoType.Items != null)
                        {
                            if (groupInfoType.Items.All(e => e is EnumInfoType))
                            {
                                var allPummerGroups = new List<EnumInfoType>();
                                foreach (var e in groupInfoType.Items)
                                {
                                    // Working copies of the enums are searched by their Enum
                                    // value.
                                    allPummerGroups.Add(((EnumInfoType)e).Clone());
                                }
                                // Each group of an entry whose Enum matches a PROP_GROUP enum gets
                                // its Text replaced by fresh copies of that enum's names; a group
                                // with no match keeps its Text.
                                foreach (var soedata in paralist)
                                {
                                    foreach (var group in (soedata as SoEData).Groups)
                                    {
                                        var jointGroup = allPummerGroups.FirstOrDefault(g => (g.Enum == group.Enum));
                                        if (jointGroup != null)
                                        {
                                            var names = new List<NameType>();
                                            if (jointGroup.Text != null)
                                            {
                                                foreach (var nameType in jointGroup.Text)
                                                {
                                                    names.Add(nameType.Clone());
                                                }
                                            }
                                            // A matching enum without Text gives the group an
                                            // empty array, not null.
                                            group.Text = names.ToArray();
                                        }
                                    }
                                }
                            }
                        }
                    }       // foreach all dictionary types
                }
            }
            catch (Exception ex)
            {
                // The full exception text, including its stack, is reported under the method name.
                WriteReport(string.Format("{0} method: {1}", nameof(FillParameterList), ex.ToString()), ReportType.Error);
            }
        }

        #region helper function
        /// <summary>
        /// Order matters here. ValueType must come from the attribute before the Info limits are
        /// parsed, since GetObjectInValueType returns null without it. Object properties are
        /// applied before datatype properties, so a property defined in both ends with the
        /// datatype's value. The items must exist before the last call splits the limits into them.
        /// </summary>
        void InitSoEDataWithObject(SoEData soedata, ObjectType obj, DictionaryType dictionaryType, CultureInfo culture)
        {
            // Kept so the later split can check the object's own Info strings.
            soedata.ObjectInProfile = obj;

            // name
            if (obj.Name != null)
            {
                foreach (var val in obj.Name)
                {
                    // Names are copied per language into DisplayNames.
                    soedata.DisplayNames.Add(new NameType()
                    {
                        LcId = val.LcId,
                        Value = val.Value
                    });
                }
            }

            // The single Name is chosen from the object's names by the manager's current culture
            // LCID.
            soedata.Name = Extra.GetCultureName(obj.Name, this.paraManager.CurrentCulture.LCID);
            // comment
            if (obj.Comment != null)
            {
                foreach (var val in obj.Comment)
                {
                    soedata.Comments.Add(new NameType()
                    {
                        LcId = val.LcId,
                        Value = val.Value
                    });
                }
            }

            // datatype
            soedata.BitSize = obj.BitSize;
            // Keeps the raw type name, which also selects the datatype looked up below.
            soedata.DataTypeStringInFile = obj.Type;

            if (obj.Flags != null)
            {
                if (!string.IsNullOrEmpty(obj.Flags.Attribute))
                {
                    // The attribute number is parsed and decoded by SercosAttrInfo; its decimal
                    // places and display format become values that properties may overwrite later.
                    soedata.AttributeInFile = new SercosAttrInfo(Extra.ParseHexDecStringToUint(obj.Flags.Attribute));
                    soedata.DecimalPlacesInFile = soedata.AttributeInFile.Comma;
                    soedata.DisplayFormat = soedata.AttributeInFile.DataTypeAndDisplayFormat;
                    // Sets ValueType only for the length and format pairs that method maps; any
                    // other pair leaves ValueType as it was.
                    TrySetValueTypeFromAttribute(soedata);
                }
                // PdoMapping is copied even when the attribute text is empty.
                soedata.PdoMapping = obj.Flags.PdoMapping;
            }

            // Each limit is parsed into ValueType; a parse failure is reported and rethrown by
            // GetObjectInValueType, which ends the whole fill.
            if (obj.Info != null)
            {
                if (obj.Info.MinValue != null)
                {
                    soedata.MinValueInFile = GetObjectInValueType(soedata, obj.Info.MinValue);
                }
                if (obj.Info.MaxValue != null)
                {
                    soedata.MaxValueInFile = GetObjectInValueType(soedata, obj.Info.MaxValue);
                }
                if (obj.Info.DefaultValue != null)
                {
                    soedata.DefaultValueInFile = GetObjectInValueType(soedata, obj.Info.DefaultValue);
                }
            }

            //OBJECT Properties
            SetProperties(soedata, obj.Properties);
            // Looked up by exact name in the same dictionary; when nothing matches,
            // InitSoEDataWithType does nothing.
            EtherCATDataTypeType dt = dictionaryType.DataTypes.FirstOrDefault(t => t.Name == obj.Type);
            InitSoEDataWithType(dictionaryType, soedata, dt);   // that is to find proper 'MinValue', 'MaxValue' and 'DefaultValue' as it can be embedded in the datatype
            // Runs last because it needs the item tree built just above.
            InitNoListSoEDataItemsMinMaxDefaultValueInFile(soedata);
        }

        /// <summary>
        /// Splits the parent's own min, max and default values into its leaf items. A value is
        /// split only when the object's Info gave it as non-empty text, but the bytes come from the
        /// current MinValueInFile and its siblings, which later properties may have replaced. Data
        /// lengths at or above the 8-byte constant, the 8-byte case included, are skipped.
        /// </summary>
        void InitNoListSoEDataItemsMinMaxDefaultValueInFile(SoEData soedata)
        {
            try
            {
                if (soedata.ObjectInProfile != null
                    && soedata.ObjectInProfile.Info != null
                    && soedata.AttributeInFile.DataLength < SoE.SERCOSATTRIB_LEN_8BYTE
                    && soedata.Items != null
                    && soedata.Items.Count > 0)
                {
                    byte[] arr = null;
                    if (soedata.MinValueInFile != null
                        && !string.IsNullOrEmpty(soedata.ObjectInProfile.Info.MinValue))
                    {
                        // The parsed value is turned back into bytes using ValueType and the SoE
                        // encoding, so each item can read its own bits from them.
                        arr = ParaData.GetByteArrFromValue(soedata.MinValueInFile, soedata.ValueType, SoE.Encoding);
                        SetItemsMinMaxDefaultValueFromByteArr(WhichValue.MinValue, soedata, arr, soedata);
                    }
                    if (soedata.MaxValueInFile != null
                        && !string.IsNullOrEmpty(soedata.ObjectInProfile.Info.MaxValue))
                    {
                        arr = ParaData.GetByteArrFromValue(soedata.MaxValueInFile, soedata.ValueType, SoE.Encoding);
                        SetItemsMinMaxDefaultValueFromByteArr(WhichValue.MaxValue, soedata, arr, soedata);
                    }
                    if (soedata.DefaultValueInFile != null
                        && !string.IsNullOrEmpty(soedata.ObjectInProfile.Info.DefaultValue))
                    {
                        arr = ParaData.GetByteArrFromValue(soedata.DefaultValueInFile, soedata.ValueType, SoE.Encoding);
                        SetItemsMinMaxDefaultValueFromByteArr(WhichValue.DefaultValue, soedata, arr, soedata);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors here are reported with the exception source and the IDN and then
                // swallowed, so one entry's failure does not stop the fill.
                WriteReport(string.Format("{0} method for {1}: {2}", ex.Source, soedata.IDN, ex.ToString()), ReportType.Error);
            }
        }

        /// <summary>
        /// Walks the tree depth first; only leaf items, those with no children, get a value. Inner
        /// items are entered by recursion with the same relativeData, so every bit position is
        /// measured against the top-level entry.
        /// </summary>
        void SetItemsMinMaxDefaultValueFromByteArr(WhichValue wv, SoEDataItem parent, byte[] valBytes, SoEDataItem relativeData)
        {
            foreach (var item in parent.Items)
            {
                if (item.Items == null || item.Items.Count == 0)
                {
                    int startbyte = ParaData.GetStartByte(item, relativeData);
                    // An item starting at or past the end of the value bytes is left without a
                    // value.
                    if (startbyte < valBytes.Length)
                    {
                        // Only the bit offset inside the start byte is kept; for example, a start
                        // bit of 13 gives 5 here, and with BitSize 6 the copy below takes 2 bytes,
                        // of which bits 5 to 10 are read.
                        int startbit = ParaData.GetStartBit(item, relativeData) % 8;
                        // Item bytes are rounded up. For example, BitSize 12 gives 2 bytes. The
                        // startbit offset is counted, so a field crossing into the next byte is copied whole.
                        int bytecount = (int)Math.Ceiling((startbit + item.BitSize) / ((double)8));
                        byte[] bits0 = new byte[bytecount];
                        // If the item runs past the end of valBytes, Array.Copy throws an
                        // ArgumentException, which the caller reports.
                        Array.Copy(valBytes, startbyte, bits0, 0, bytecount);
                        var v = ParaData.GetValueFromByteArr(bits0, item.ValueType, SoE.Encoding, startbit, item.BitSize);
                        // wv picks the property to set; the value is already converted to the
                        // item's ValueType.
                        if (wv == WhichValue.MinValue)
                        {
                            ((SoEDataItem)item).MinValueInFile = v;
                        }
                        else if (wv == WhichValue.MaxValue)
                        {
                            ((SoEDataItem)item).MaxValueInFile = v;
                        }
                        else if (wv == WhichValue.DefaultValue)
                        {
                            ((SoEDataItem)item).DefaultValueInFile = v;
                        }
                    }
                }
                else
                {
                    SetItemsMinMaxDefaultValueFromByteArr(wv, (SoEDataItem)item, valBytes, relativeData);
                }
            }
        }

        /// <summary>
        /// Maps the attribute's data length and display format to a CLR type. V1BYTE gives string.
        /// Lengths of 2, 4 and 8 bytes give unsigned types for binary, hex, ID and unsigned
        /// formats, and signed types for the signed format. The float format gives Single at 4
        /// bytes and Double at 8. Any other pair, a 2-byte float for instance, leaves ValueType
        /// unchanged.
        /// </summary>
        void TrySetValueTypeFromAttribute(SoEData soedata)
        {
            if (soedata.AttributeInFile != null)
            {
                if (soedata.AttributeInFile.DataLength == SoE.SERCOSATTRIB_LEN_V1BYTE)
                {
                    soedata.ValueType = typeof(string);
                }
                else if (soedata.AttributeInFile.DataLength > SoE.SERCOSATTRIB_LEN_RESERVED
                    && soedata.AttributeInFile.DataLength < SoE.SERCOSATTRIB_LEN_V1BYTE)
                {
                    if (soedata.AttributeInFile.DataLength == SoE.SERCOSATTRIB_LEN_2BYTE)
                    {
                        if (soedata.AttributeInFile.DataTypeAndDisplayFormat == SoE.SERCOSATTRIB_TYPE_BIN
                            || soedata.AttributeInFile.DataTypeAndDisplayFormat == SoE.SERCOSATTRIB_TYPE_HEX
                            || soedata.AttributeInFile.DataTypeAndDisplayFormat == SoE.SERCOSATTRIB_TYPE_ID
                            || soedata.AttributeInFile.DataTypeAndDisplayFormat == SoE.SERCOSATTRIB_TYPE_UNSIGNED)
                        {
                            soedata.ValueType = typeof(UInt16);
                        }
                        else if (soedata.AttributeInFile.DataTypeAndDisplayFormat == SoE.SERCOSATTRIB_TYPE_SIGNED)
                        {
                            soedata.ValueType = typeof(Int16);
                        }
                    }
                    else if (soedata.AttributeInFile.DataLength == SoE.SERCOSATTRIB_LEN_4BYTE)
                    {
                        if (soedata.AttributeInFile.DataTypeAndDisplayFormat == SoE.SERCOSATTRIB_TYPE_BIN
                            || soedata.AttributeInFile.DataTypeAndDisplayFormat == SoE.SERCOSATTRIB_TYPE_HEX
                            || soedata.AttributeInFile.DataTypeAndDisplayFormat == SoE.SERCOSATTRIB_TYPE_ID
                            || soedata.AttributeInFile.DataTypeAndDisplayFormat == SoE.SERCOSATTRIB_TYPE_UNSIGNED)
                        {
                            soedata.ValueType = typeof(UInt32);
                        }
                        else if (soedata.AttributeInFile.DataTypeAndDisplayFormat == SoE.SERCOSATTRIB_TYPE_SIGNED)
                        {
                            soedata.ValueType = typeof(Int32);
                        }
                        else if (soedata.AttributeInFile.DataTypeAndDisplayFormat == SoE.SERCOSATTRIB_TYPE_FLOAT)
                        {
                            soedata.ValueType = typeof(Single);
                        }
                    }
                    else if (soedata.AttributeInFile.DataLength == SoE.SERCOSATTRIB_LEN_8BYTE)
                    {
                        if (soedata.AttributeInFile.DataTypeAndDisplayFormat == SoE.SERCOSATTRIB_TYPE_BIN
                            || soedata.AttributeInFile.DataTypeAndDisplayFormat == SoE.SERCOSATTRIB_TYPE_HEX
                            || soedata.AttributeInFile.DataTypeAndDisplayFormat == SoE.SERCOSATTRIB_TYPE_ID
                            || soedata.AttributeInFile.DataTypeAndDisplayFormat == SoE.SERCOSATTRIB_TYPE_UNSIGNED)
                        {
                            soedata.ValueType = typeof(UInt64);
                        }
                        else if (soedata.AttributeInFile.DataTypeAndDisplayFormat == SoE.SERCOSATTRIB_TYPE_SIGNED)
                        {
                            soedata.ValueType = typeof(Int64);
                        }
                        else if (soedata.AttributeInFile.DataTypeAndDisplayFormat == SoE.SERCOSATTRIB_TYPE_FLOAT)
                        {
                            soedata.ValueType = typeof(Double);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reports a bit-size mismatch without stopping, applies the datatype's properties over the
        /// object's, then builds the items. Lengths above V1BYTE are list types whose elements come
        /// from the Elements subitem's datatype; lengths between RESERVED and V1BYTE take their
        /// items straight from this datatype at offset 0.
        /// </summary>
        void InitSoEDataWithType(DictionaryType dictionaryType, SoEData soedata, EtherCATDataTypeType dt)
        {
            if (dt != null)
            {
                if (dt.BitSize != soedata.BitSize)
                {
                    // Only reported; the object's own BitSize is kept.
                    WriteReport(string.Format("'{0}' has different BitSize ({1}) than the one ({2}) defined in datatype ({3})", soedata.IDN, soedata.BitSize, dt.BitSize, dt.Name), ReportType.Error);
                }

                SetProperties(soedata, dt.Properties);

                // Without AttributeInFile no items are set from the data type.
                if (soedata.AttributeInFile?.DataLength > SoE.SERCOSATTRIB_LEN_V1BYTE)
                {
                    if (dt.Items != null && dt.Items.Length > 0)
                    {
                        // Any item that is not a SubItemType throws below, and the exception ends
                        // the fill in FillParameterList.
                        if (dt.Items.All(s => s is SubItemType))
                        {
                            var subItemEles = dt.Items.FirstOrDefault(s => (s as SubItemType).Name == AX5XXX_DICXML_SUBITEM_ELEMENTS) as SubItemType;
                            if (subItemEles != null)
                            {
                                // If the element datatype is not found, no items are built and
                                // nothing is reported.
                                EtherCATDataTypeType dtListElements = dictionaryType.DataTypes.FirstOrDefault(t => t.Name == subItemEles.Type);
                                if (dtListElements != null)
                                {
                                    if (subItemEles.BitSize != dtListElements.BitSize)
                                    {
                                        WriteReport(string.Format("'{0}' has different BitSize ({1}) than the one ({2}) defined in datatype ({3})", subItemEles.Name, subItemEles.BitSize, dtListElements.BitSize, dtListElements.Name), ReportType.Error);
                                        // The shared datatype object is changed here, so later
                                        // objects using the same element datatype see the
                                        // subitem's BitSize.
                                        dtListElements.BitSize = subItemEles.BitSize;
                                    }
                                    // The Elements subitem's BitOffs becomes the starting bit of
                                    // the first element.
                                    TrySetItems(dictionaryType, soedata, dtListElements, subItemEles.BitOffs);
                                }
                            }
                            else
                            {
                                // Thrown when the datatype has subitems but none named Elements.
                                throw new InvalidOperationException("SoEData with a list type must be defined at first with a SubItemType named with 'Elements'.");
                            }
                        }
                        else
                        {
                            throw new InvalidOperationException("SoEData with a list type must be defined at first with three SubItemType data type.");
                        }
                    }
                }
                else if (soedata.AttributeInFile?.DataLength > SoE.SERCOSATTRIB_LEN_RESERVED
                        && soedata.AttributeInFile?.DataLength < SoE.SERCOSATTRIB_LEN_V1BYTE
                        && dt.Items != null && dt.Items.Length > 0)
                {
                    TrySetItems(dictionaryType, soedata, dt, 0);
                }
            }
        }

        /// <summary>
        /// Returns null for a null datatype, for items that are not all enums, and for any name or
        /// bit size it does not map. An enum takes the type of its BaseType, looked up by name and
        /// resolved recursively, or else a signed type chosen by bit size.
        /// </summary>
        Type TryGetValueType(DictionaryType dictionaryType, EtherCATDataTypeType dt)
        {
            if (dt == null)
            {
                return null;
            }

            Type vt = null;
            if (dt.Items != null)
            {
                if (dt.Items.All(t => t is EnumInfoType))
                {
                    if (!string.IsNullOrEmpty(dt.BaseType))
                    {
                        EtherCATDataTypeType enumBaseType = dictionaryType.DataTypes.FirstOrDefault(t => t.Name == dt.BaseType);
                        vt = TryGetValueType(dictionaryType, enumBaseType);
                    }
                    else
                    {
                        // For example, an enum of BitSize 12 without a BaseType maps to Int16.
                        if (dt.BitSize >= 1 && dt.BitSize <= 8)
                        {
                            vt = typeof(sbyte);
                        }
                        else if (dt.BitSize > 8 && dt.BitSize <= 16)
                        {
                            vt = typeof(Int16);
                        }
                        else if (dt.BitSize > 16 && dt.BitSize <= 32)
                        {
                            vt = typeof(Int32);
                        }
                        else if (dt.BitSize > 32 && dt.BitSize <= 64)
                        {
                            vt = typeof(Int64);
                        }
                    }
                }
            }
            else
            {
                if (dt.Name == DICXML_DATATYPE_BOOL)
                {
                    vt = typeof(bool);
                }
                else if (dt.Name.StartsWith(DICXML_DATATYPE_BIT) || dt.Name.StartsWith(DICXML_DATATYPE_UINT))
                {
                    // BIT and UINT prefixes are sized by bits: BIT3 with BitSize 3 gives byte, and
                    // UINT with BitSize 16 gives UInt16. USINT and UDINT do not start with UINT,
                    // so they fall through to later branches.
                    if (dt.BitSize >= 1 && dt.BitSize <= 8)
                    {
                        vt = typeof(byte);
                    }
                    else if (dt.BitSize > 8 && dt.BitSize <= 16)
                    {
                        vt = typeof(UInt16);
                    }
                    else if (dt.BitSize > 16 && dt.BitSize <= 32)
                    {
                        vt = typeof(UInt32);
                    }
                    else if (dt.BitSize > 32 && dt.BitSize <= 64)
                    {
                        vt = typeof(UInt64);
                    }
                }
                else if (dt.BitSize == 8 && dt.Name == DICXML_DATATYPE_SINT)
                {
                    // Exact-name types must also have the expected bit size; SINT with BitSize 16,
                    // for example, matches no branch, because SINT does not start with INT, and
                    // ends as null.
                    vt = typeof(sbyte);
                }
                else if (dt.BitSize == 32 && dt.Name.StartsWith(DICXML_DATATYPE_UDINT))
                {
                    vt = typeof(uint);
                }
                else if (dt.BitSize == 64 && dt.Name == DICXML_DATATYPE_ULINT)
                {
                    vt = typeof(UInt64);
                }
                else if (dt.BitSize == 8 && (dt.Name == DICXML_DATATYPE_BYTE || dt.Name == DICXML_DATATYPE_USINT))
                {
                    vt = typeof(byte);
                }
                else if (dt.Name.StartsWith(DICXML_DATATYPE_INT))
                {
                    // The INT prefix accepts any size up to 64 bits; DINT and LINT do not start
                    // with INT and use their own exact-size branches.
                    if (dt.BitSize >= 1 && dt.BitSize <= 8)
                    {
                        vt = typeof(sbyte);
                    }
                    else if (dt.BitSize > 8 && dt.BitSize <= 16)
                    {
                        vt = typeof(Int16);
                    }
                    else if (dt.BitSize > 16 && dt.BitSize <= 32)
                    {
                        vt = typeof(Int32);
                    }
                    else if (dt.BitSize > 32 && dt.BitSize <= 64)
                    {
                        vt = typeof(Int64);
                    }
                }
                else if (dt.BitSize == 32 && dt.Name == DICXML_DATATYPE_DINT)
                {
                    vt = typeof(int);
                }
                else if (dt.BitSize == 64 && dt.Name == DICXML_DATATYPE_LINT)
                {
                    vt = typeof(Int64);
                }
                else if (dt.BitSize == 32 && dt.Name == DICXML_DATATYPE_REAL)
                {
                    vt = typeof(Single);
                }
                else if (dt.BitSize == 64 && dt.Name == DICXML_DATATYPE_LREAL)
                {
                    vt = typeof(Double);
                }
                else if (dt.Name.StartsWith(DICXML_DATATYPE_STRING))
                {
                    // Any name starting with STRING maps to string, whatever its bit size.
                    vt = typeof(string);
                }
            }

            return vt;
        }

        /// <summary>
        /// Sets ValueType before applying the subitem's properties, so their limits parse in that
        /// type. TrySetItems then adds the datatype's properties, which overwrite same-named ones,
        /// and any nested items.
        /// </summary>
        void InitSoEDataItemWithSubItem(DictionaryType dictionaryType, SoEDataItem soedataitem, SubItemType subItem, int nBitsOffToParent)
        {
            soedataitem.Name = subItem.Name;
            if (subItem.DisplayName != null)
            {
                foreach (var name in subItem.DisplayName)
                {
                    soedataitem.DisplayNames.Add(name.Clone());
                }
            }
            soedataitem.BitSize = subItem.BitSize;
            // The subitem offset is shifted by the parent's start, so 4 plus 16 gives 20; nested
            // children get offset 0 from TrySetItems and keep their own offsets.
            soedataitem.BitOffs = subItem.BitOffs + nBitsOffToParent;
            soedataitem.DataTypeStringInFile = subItem.Type;

            EtherCATDataTypeType dt = dictionaryType.DataTypes.FirstOrDefault(t => t.Name == soedataitem.DataTypeStringInFile);
            soedataitem.ValueType = TryGetValueType(dictionaryType, dt);
            SetProperties(soedataitem, subItem.Property);
            TrySetItems(dictionaryType, soedataitem, dt, 0);
        }

        /// <summary>
        /// Works by recursion with InitSoEDataItemWithSubItem: subitems become child items, enum
        /// items are cloned into EnumInfos, and a single ArrayInfo expands into one child per
        /// element. Items of mixed kinds add nothing.
        /// </summary>
        void TrySetItems(DictionaryType dictionaryType, SoEDataItem soedataitem, EtherCATDataTypeType dt, int nBitsOffToParent)
        {
            if (dt != null)
            {
                // Properties are applied even when the datatype has no items.
                SetProperties(soedataitem, dt.Properties);

                if (dt.Items != null)
                {
                    if (dt.Items.All(s => s is SubItemType))
                    {
                        foreach (SubItemType subItem in dt.Items)
                        {
                            // Each child is created with its parent passed to the constructor.
                            SoEDataItem subData = new SoEDataItem(soedataitem);
                            InitSoEDataItemWithSubItem(dictionaryType, subData, subItem, nBitsOffToParent);
                            soedataitem.Items.Add(subData);
                        }
                    }
                    else if (dt.Items.All(s => s is EnumInfoType))
                    {
                        foreach (EnumInfoType enumInfo in dt.Items)
                        {
                            soedataitem.EnumInfos.Add(enumInfo.Clone());
                        }
                    }
                    else if (dt.Items.All(s => s is ArrayInfoType))     // array types: such as "SINT[0..3971]"
                    {
                        if (!string.IsNullOrEmpty(dt.BaseType))
                        {
                            if (dt.Items.Length == 1)
                            {
                                ArrayInfoType ai = dt.Items[0] as ArrayInfoType;
                                var itemDtType = dictionaryType.DataTypes.FirstOrDefault(t => t.Name == dt.BaseType);
                                var itemType = TryGetValueType(dictionaryType, itemDtType);
                                int lbound = Extra.ParseHexDecStringToInt(ai.LBound);
                                int nElem = Extra.ParseHexDecStringToInt(ai.Elements);
                                // Element size is the array's bit size divided evenly with
                                // truncation: BitSize 32 with 4 elements gives 8 bits each, and an
                                // Elements value of 0 throws DivideByZeroException.
                                int bitsize = dt.BitSize / nElem;
                                int offBits = nBitsOffToParent;
                                // Names follow the lower bound: LBound 1 with 3 elements of 8 bits
                                // gives [1], [2] and [3] at offsets base, base+8 and base+16.
                                for (int i = lbound; i < lbound + nElem; i++)
                                {
                                    var item = new SoEDataItem(soedataitem);
                                    item.Name = string.Format("[{0}]", i);
                                    item.BitSize = bitsize;
                                    item.BitOffs = offBits;
                                    item.DataTypeStringInFile = dt.BaseType;
                                    item.ValueType = itemType;
                                    // The element's own datatype is expanded first and the array
                                    // datatype's properties come after, so they overwrite
                                    // same-named element properties.
                                    TrySetItems(dictionaryType, item, itemDtType, 0);
                                    SetProperties(item, dt.Properties);
                                    soedataitem.Items.Add(item);
                                    offBits += item.BitSize;        
                                }
                                // IsSimpleArrayList is true when the element datatype has no items
                                // of its own.
                                if (soedataitem is SoEData) // otherwise, do not set
                                {
                                    ((SoEData)soedataitem).IsSimpleArrayList = (itemDtType.Items == null || itemDtType.Items.Length == 0);
                                }
                            }
                            else
                            {
                                throw new InvalidOperationException(string.Format("ArrayInfo of DataType '{0}' can only defined once.", dt.Name));
                            }
                        }
                        else
                        {
                            throw new InvalidOperationException(string.Format("ArrayInfo of DataType '{0}' requires a basetype.", dt.Name));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies named properties to an item, and later calls overwrite earlier values for the
        /// same name. Unknown names are ignored. Group, startup and the other entry-level
        /// properties apply only when the item is a SoEData. bool.Parse and int.Parse throw on
        /// malformed text, and the exception propagates.
        /// </summary>
        void SetProperties(SoEDataItem soedataitem, PropertyType[] properties)
        {
            if (properties != null && properties.Length > 0)
            {
                SoEData soedata = null;
                if (soedataitem is SoEData)
                {
                    soedata = (SoEData)soedataitem;
                }
                foreach (var prop in properties)
                {
                    if (prop.Name == AX5XXX_DICXML_PROPERTY_UNITNAME)
                    {
                        // An empty Value falls back to Desc; if both are missing, the unit keeps
                        // its earlier value.
                        if (string.IsNullOrEmpty(prop.Value))
                        {
                            if (prop.Desc != null)
                            {
                                soedataitem.UnitInFile = prop.Desc;
                            }
                        }
                        else
                        {
                            soedataitem.UnitInFile = prop.Value;
                        }
                    }
                    if (prop.Name == AX5XXX_DICXML_PROPERTY_UIVISIBLE)
                    {
                        soedataitem.IsUIVisible = bool.Parse(prop.Value);
                    }
                    if (prop.Name == AX5XXX_DICXML_PROPERTY_UIREADONLY)
                    {
                        soedataitem.IsUIReadOnly = bool.Parse(prop.Value);
                    }
                    if (prop.Name == AX5XXX_DICXML_PROPERTY_DECIMALPLACES)   // it must be int
                    {
                        soedataitem.DecimalPlacesInFile = int.Parse(prop.Value);
                    }
                    #region min, max, default
                    // Limits are parsed in the item's current ValueType, so they become null if
                    // that is not yet set.
                    if (prop.Name == AX5XXX_DICXML_PROPERTY_MINVALUE)
                    {
                        soedataitem.MinValueInFile = GetObjectInValueType(soedataitem, prop.Value);
                    }
                    if (prop.Name == AX5XXX_DICXML_PROPERTY_MAXVALUE)
                    {
                        soedataitem.MaxValueInFile = GetObjectInValueType(soedataitem, prop.Value);
                    }
                    if (prop.Name == AX5XXX_DICXML_PROPERTY_DEFAULTVALUE)
                    {
                        soedataitem.DefaultValueInFile = GetObjectInValueType(soedataitem, prop.Value);
                    }
                    #endregion
                    // Matching is exact and case-sensitive, and unrecognised texts leave
                    // DisplayFormat unchanged.
                    if (prop.Name == AX5XXX_DICXML_PROPERTY_DISPLAYFORMAT)
                    {
                        if (prop.Value == "binary")
                        {
                            soedataitem.DisplayFormat = SoE.SERCOSATTRIB_TYPE_BIN;
                        }
                        else if (prop.Value == "unsigned decimal")
                        {
                            soedataitem.DisplayFormat = SoE.SERCOSATTRIB_TYPE_UNSIGNED;
                        }
                        else if (prop.Value == "signed decimal")
                        {
                            soedataitem.DisplayFormat = SoE.SERCOSATTRIB_TYPE_SIGNED;
                        }
                        else if (prop.Value == "hexadecimal")
                        {
                            soedataitem.DisplayFormat = SoE.SERCOSATTRIB_TYPE_HEX;
                        }
                        else if (prop.Value == "text")
                        {
                            soedataitem.DisplayFormat = SoE.SERCOSATTRIB_TYPE_ASCII;
                        }
                        else if (prop.Value == "float")
                        {
                            soedataitem.DisplayFormat = SoE.SERCOSATTRIB_TYPE_FLOAT;
                        }
                        else if (prop.Value == "IDN")
                        {
                            soedataitem.DisplayFormat = SoE.SERCOSATTRIB_TYPE_ID;
                        }
                    }
                    if (soedata != null)
                    {
                        if (prop.Name == AX5XXX_DICXML_PROPERTY_PROP_GROUP)
                        {
                            // SetGroupId and SetRelatedIdns receive a decimal integer parsed from
                            // the property value.
                            soedata.SetGroupId(int.Parse(prop.Value));
                        }
                        // The presence of the property alone sets this flag, as with
                        // DeviceParameter and RetainData; the property value is not read.
                        if (prop.Name == AX5XXX_DICXML_PROPERTY_PROP_GROUP_EXT_VIEW)
                        {
                            soedata.IsShownInExtView = true;
                        }
                        if (prop.Name == AX5XXX_DICXML_PROPERTY_RELATED_PARAMETER_IDN)
                        {
                            soedata.SetRelatedIdns(int.Parse(prop.Value));
                        }
                        if (prop.Name == AX5XXX_DICXML_PROPERTY_DEVICEPARAMETER)
                        {
                            soedata.IsDeviceParameter = true;
                        }
                        if (prop.Name == AX5XXX_DICXML_PROPERTY_RETAINDATA)
                        {
                            soedata.IsRetainData = true;
                        }
                        if (prop.Name == AX5XXX_DICXML_PROPERTY_PWDPROTECTIONLEVEL)
                        {
                            soedata.PwdProtectionLevel = int.Parse(prop.Value);
                        }
                        if (prop.Name == AX5XXX_DICXML_PROPERTY_POSSIBLELISTMEMBEROF)
                        {
                            soedata.PossibleListMemberOf = int.Parse(prop.Value);
                        }
                        if (prop.Name == AX5XXX_DICXML_PROPERTY_STARTUPLIST || prop.Name == AX5XXX_DICXML_PROPERTY_STARUPLIST)
                        {
                            soedata.DefaultTransition = prop.Value;
                        }
                        if (prop.Name == AX5XXX_DICXML_PROPERTY_REFDIAGXML)
                        {
                            soedata.RefDiagXmlSrc = prop.Value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Converts limit or default text into the item's ValueType. It returns null without
        /// parsing when ValueType is unknown. On a parse failure it reports the error with the
        /// item's path to the reporter, if there is one, and rethrows.
        /// </summary>
        private object GetObjectInValueType(SoEDataItem soedataitem, string xmlString)
        {
            object val = null;
            if (soedataitem.ValueType == null)
            {
                return null;
            }
            try
            {
                val = Extra.ParseHexDecStringToDataType(xmlString, soedataitem.ValueType);
            }
            catch (Exception ex)
            {
                if (this.Reporter != null)
                {
                    this.Reporter.OutputError(ex.ToString(), soedataitem?.GetPath(true));
                }
                throw ex;
            }
            return val;
        }
        #endregion

        /// <summary>
        /// Collects the PROP_GROUP enums of every dictionary once and stores cloned copies; the
        /// cached list itself is returned, so all callers share it.
        /// </summary>
        internal List<EnumInfoType> GetParameterGroups()
        {
            if (this.paraManager != null && this.gpEnumInfos == null)
            {
                foreach (DictionaryType softype in paraManager.BasicDictionaryTypeList)
                {
                    EtherCATDataTypeType groupInfoType = softype.DataTypes.FirstOrDefault<EtherCATDataTypeType>(
                        t => t.Name == AX5XXX_DICXML_PROPERTY_PROP_GROUP);
                    if (groupInfoType != null && groupInfoType.Items != null)
                    {
                        if (groupInfoType.Items.All(e => e is EnumInfoType))
                        {
                            // The list is made for the first dictionary that has PROP_GROUP, and
                            // later such dictionaries add their groups to it.
                            gpEnumInfos = gpEnumInfos ?? new List<EnumInfoType>();
                            foreach (var e in groupInfoType.Items)
                            {
                                var enumInfo = ((EnumInfoType)e);
                                // the first text is used
                                if (gpEnumInfos.FirstOrDefault(g => (g.Enum == enumInfo.Enum)) == null)
                                {
                                    gpEnumInfos.Add(enumInfo.Clone());
                                }
                            }
                        }
                    }
                }
            }
            return gpEnumInfos;
        }

        internal List<int> GetParameterSets()
        {
            // The scan runs only while the cache is unset, so dictionary changes after the first
            // successful scan are not picked up.
            if (this.paraManager != null && this.listParaSets == null)
            {
                foreach (DictionaryType softype in paraManager.BasicDictionaryTypeList)
                {
                    foreach (var dt in softype.Objects)
                    {
                        if (dt.Index != null && !string.IsNullOrEmpty(dt.Index.Value))
                        {
                            // Bits 12 to 14 of the index give the set number: 0x1023 gives 1,
                            // 0x7FFF gives 7, and 0x8005 gives 0 because bit 15 is masked off.
                            int paraset = (Extra.ParseHexDecStringToInt(dt.Index.Value) & 0x7000) >> 12;
                            if (this.listParaSets == null)
                            {
                                this.listParaSets = new List<int>();
                            }
                            // Each set number appears once, in order of first appearance.
                            if (!this.listParaSets.Contains(paraset))
                            {
                                this.listParaSets.Add(paraset);
                            }
                        }
                    }
                }
            }
            return this.listParaSets;
        }
    }
}
