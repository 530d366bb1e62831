/*
 * Builds a list of CoE parameters from EtherCAT device and dictionary data. Each dictionary object
 * becomes a CoEData entry with sub items, value types, enum infos, default/min/max values and unit
 * information. Modules plugged into slots add their own objects, with indices shifted by slot or
 * slot group. The FillParameterList overloads first create all entries and then run a second pass
 * that resolves display units, because ExtUnit and Scaling point at other entries of the same
 * list. Type resolution recurses through DataTypes and DetailedDataTypes, and all unit, module and
 * scaling-table lookups go through the shared ParaDataManager. Most problems are reported through
 * the inherited WriteReport instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Reflection;
using System.ComponentModel;
using System.Globalization;
using System.Xml.Serialization;

using CalreTra.TcBaseData;
using CalreTra.TcDriveBase;
using Privalix.TcDriveCommon;
using Privalix.TcDriveCommon.Exceptions;
using Privalix.TcDriveCommon.Unit;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Reports go through the DMReportable base, which receives the reporter given to the
    /// constructor. An instance holds one ParaDataManager and the device read from it, and every
    /// lookup of unit types, modules, module dictionaries and scaling tables goes through those
    /// two, so one instance serves one device.
    /// </summary>
    internal class CoEDataGenHelper : DMReportable
    {
        /// <summary>
        /// Name of the SubItem that marks an array of elements inside a DataType.
        /// InitCoEDataWithType compares it case-insensitively, so "ELEMENTS" or "elements" also
        /// trigger element expansion.
        /// </summary>
        private static readonly string XML_ETHERCAT_ELEMENTS = "Elements";
        private ParaDataManager paraManager;
        private CalreTra.TcBaseData.EtherCATInfoDescriptionsDevice etherCatDevice;
        /// <summary>
        /// Dictionary type names. TryGetValueType and TryGetDisplayFormat compare them with ==,
        /// which is case-sensitive, so a lower-case "uint" maps to no type. Only the BaseType
        /// checks in the ArrayInfo branches of ImportCoEDataItemType and
        /// ImportCoEDataItemDetailedType ignore case.
        /// </summary>
        private readonly string DICXML_DATATYPE_BOOL = "BOOL";
        private readonly string DICXML_DATATYPE_BYTE = "BYTE";
        private readonly string DICXML_DATATYPE_DINT = "DINT";
        private readonly string DICXML_DATATYPE_INT = "INT";
        private readonly string DICXML_DATATYPE_SINT = "SINT";
        private readonly string DICXML_DATATYPE_UDINT = "UDINT";
        private readonly string DICXML_DATATYPE_UINT = "UINT";
        private readonly string DICXML_DATATYPE_LINT = "LINT";
        private readonly string DICXML_DATATYPE_ULINT = "ULINT";
        private readonly string DICXML_DATATYPE_USINT = "USINT";
        private readonly string DICXML_DATATYPE_STRING = "STRING";
        private readonly string DICXML_DATATYPE_LREAL = "LREAL";
        private readonly string DICXML_DATATYPE_REAL = "REAL";
        private readonly string DICXML_DATATYPE_BIT1 = "BIT1";
        private readonly string DICXML_DATATYPE_BIT2 = "BIT2";
        private readonly string DICXML_DATATYPE_BIT3 = "BIT3";
        private readonly string DICXML_DATATYPE_BIT4 = "BIT4";
        private readonly string DICXML_DATATYPE_BIT5 = "BIT5";
        private readonly string DICXML_DATATYPE_BIT6 = "BIT6";
        private readonly string DICXML_DATATYPE_BIT7 = "BIT7";
        private readonly string DICXML_DATATYPE_BIT9 = "BIT9";
        private readonly string DICXML_DATATYPE_BIT10 = "BIT10";
        private readonly string DICXML_DATATYPE_BIT11 = "BIT11";
        private readonly string DICXML_DATATYPE_BIT12 = "BIT12";
        private readonly string DICXML_DATATYPE_BIT13 = "BIT13";
        private readonly string DICXML_DATATYPE_BIT14 = "BIT14";
        private readonly string DICXML_DATATYPE_BIT15 = "BIT15";

        private List<CalreTra.TcBaseData.UnitTypeType> unitTypeList = new List<CalreTra.TcBaseData.UnitTypeType>();
        /// <summary>
        /// When false, GetScalingEntry returns null at once. Items whose only unit source is
        /// Scaling then get no ScalingEntry and an empty DisplayUnit. Starts as true.
        /// </summary>
        private bool bShouldConsiderScaling = true;

        /// <summary>
        /// paraManager is dereferenced here, so it must not be null. The device is read once, here.
        /// If paraManager later exposes a different device object, the slot and scaling-table code
        /// keeps using the one read at construction.
        /// </summary>
        public CoEDataGenHelper(ParaDataManager paraManager, ITcDriveReporter reporter)
            : base(reporter)
        {
            this.paraManager = paraManager;
            this.etherCatDevice = paraManager.EtherCatDevice;
        }

        /// <summary>
        /// Merges the objects of every basic dictionary into paralist, keyed by their parsed index.
        /// paralist may already hold entries. An object whose index is already present, from the
        /// list or from an earlier dictionary, is skipped with a warning, so the first definition
        /// wins and dictionary order matters. Every element of paralist must be a CoEData, because
        /// the display-unit loop casts each one. Nothing happens when paraManager is null.
        /// </summary>
        public void FillParameterList(ref List<ParaData> paralist, CultureInfo culture)
        {
            if (this.paraManager != null)
            {
                foreach (CalreTra.TcBaseData.DictionaryType dictType in this.paraManager.BasicDictionaryTypeList)
                {
                    foreach (CalreTra.TcBaseData.ObjectType objType in dictType.Objects)
                    {
                        if (objType.Index != null)
                        {
                            // The index text is parsed as hex or decimal, and the number is the
                            // key for duplicate detection. Two texts that parse to the same number
                            // therefore count as duplicates.
                            int nIndex = objType.Index.Value.ParseHexDecStringToInt();
                            CoEData newCoEData = (CoEData)paralist.FirstOrDefault(p => p is CoEData && ((CoEData)p).Index == nIndex);
                            if (newCoEData == null)
                            {
                                newCoEData = new CoEData();
                                newCoEData.Index = nIndex;
                                this.InitCoEDataWithObject(newCoEData, objType, dictType);
                                paralist.Add(newCoEData);
                            }
                            else
                            {
                                // The exception object only formats the message and is not thrown.
                                // A duplicate index is reported as a warning, and loading
                                // continues with the next object.
                                Privalix.TcDriveCommon.Exceptions.NotImplementedException notImplEx = new Privalix.TcDriveCommon.Exceptions.NotImplementedException(string.Format("An object {0} with same index is found.", nIndex), 1, "TcDriveManagerLib", "FillParameterList");
                                this.WriteReport(notImplEx.Message, ReportType.Warning);
                            }
                        }
                    }

                    // Display units are resolved only once objects are in the list, because
                    // ExtUnit and Scaling can refer to other entries by index. This pass sits
                    // inside the dictionary loop, so it runs once per dictionary over everything
                    // added so far. SetOfflineDisplayUnit assigns DisplayUnit afresh each time, so
                    // repeated runs recompute the value rather than add to it.
                    foreach (CoEData coeData in paralist)
                    {
                        this.SetOfflineDisplayUnit(coeData, paralist, culture);
                        // Direct sub items get their own display units. Items nested below sub
                        // items are not visited by this pass.
                        foreach (CoEDataItem item in coeData.Items)
                        {
                            this.SetOfflineDisplayUnit(item, paralist, culture);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Picks one unit source in a fixed order: Unit, then ExtUnit, then Scaling.
        /// SetCoEDataItemWithInfo sets at most one of them. DisplayUnit is always assigned, and it
        /// is the empty string when no source is set or the chosen source resolves to nothing.
        /// </summary>
        private void SetOfflineDisplayUnit(CoEDataItem coeitem, List<ParaData> paralist, CultureInfo culture)
        {
            string sDisplayUnit = string.Empty;
            if (coeitem.Unit != null)
            {
                sDisplayUnit = this.GetDisplayUnit(coeitem.Unit);
                coeitem.Prefix = coeitem.Unit.Prefix;
            }
            else if (coeitem.ExtUnit != null)
            {
                // The ExtUnit prefix is the starting value. GetDisplayUnit adds the numerator
                // unit's prefix and subtracts the denominator unit's prefix when they come from
                // referenced parameters. Example: ExtUnit prefix 0, numerator prefix 3 and
                // denominator prefix 0 give Prefix 0 + 3 − 0 = 3.
                int nPrefix = coeitem.ExtUnit.Prefix;
                sDisplayUnit = this.GetDisplayUnit(coeitem.ExtUnit, ref nPrefix, paralist);
                coeitem.Prefix = nPrefix;
            }
            else if (coeitem.Scaling != null)
            {
                // true makes an Object-form scaling read the reference parameter's SetValue, so
                // the offline unit follows the configured value. The entry is stored even when it
                // has no TargetUnit, and in that case DisplayUnit stays empty.
                coeitem.ScalingEntry = this.GetScalingEntry(coeitem, paralist, true, culture);
                if (coeitem.ScalingEntry != null && !string.IsNullOrEmpty(coeitem.ScalingEntry.TargetUnit))
                {
                    // TargetUnit is numeric text, parsed as hex or decimal, holding a unit code.
                    // CoEUnitType splits it into numerator, denominator and prefix, and it is then
                    // rendered like a plain Unit.
                    CoEUnitType derivedUnitType = new CoEUnitType(coeitem.ScalingEntry.TargetUnit.ParseHexDecStringToUlong());
                    sDisplayUnit = this.GetDisplayUnit(derivedUnitType);
                }
            }
            coeitem.DisplayUnit = sDisplayUnit;
        }

        /// <summary>
        /// Recomputes the offline unit, then the unit that follows the actual value. DisplayUnitAct
        /// starts as a copy of DisplayUnit. Items without Scaling, or whose actual-value entry is
        /// missing or has no TargetUnit, therefore show the same unit in both. The reference
        /// parameter must be in paralist for the scaling lookup to find it.
        /// </summary>
        internal void UpdateDisplayUnits(CoEDataItem coeitem, List<ParaData> paralist, CultureInfo culture)
        {
            this.SetOfflineDisplayUnit(coeitem, paralist, culture);
            coeitem.DisplayUnitAct = coeitem.DisplayUnit;

            if (coeitem.Scaling != null)
            {
                // false makes GetScalingEntry read ActValue of the referenced parameter. A
                // different actual value can thus select a different table entry than the one
                // behind DisplayUnit.
                coeitem.ScalingEntryAct = this.GetScalingEntry(coeitem, paralist, false, culture);
                if (coeitem.ScalingEntryAct != null && !string.IsNullOrEmpty(coeitem.ScalingEntryAct.TargetUnit))
                {
                    CoEUnitType derivedUnitType = new CoEUnitType(coeitem.ScalingEntryAct.TargetUnit.ParseHexDecStringToUlong());
                    coeitem.DisplayUnitAct = this.GetDisplayUnit(derivedUnitType);
                }
            }
        }

        /// <summary>
        /// Finds the parameter whose value selects coeitem's scaling entry; only the Object form of
        /// Scaling is resolved. Null comes back when there is no Scaling, another form is used, the
        /// computed index is missing, or a named SubIndex is not among that object's Items. Without
        /// a SubIndex the whole CoEData is returned. An empty Index throws NullReferenceException.
        /// Searched entries must be CoEData because of the casts in the lookups.
        /// </summary>
        internal CoEDataItem GetScalingParaRef(CoEDataItem coeitem, List<ParaData> paralist)
        {
            // - Scaling element is not optional, either its reference to a ScalingEntry determined by an ID or 
            //    its obtain by an object with this entry.
            // - Addressed object can be determined by 
            //    - Index, 
            //    - Index and SlotGroupIncrement*SlotGroup or 
            //    - Index and SlotIncrement*Slot

            CalreTra.TcBaseData.ScalingOptionType scalingOption = coeitem.Scaling;

            if (scalingOption == null)
            {
                return null;
            }

            if (scalingOption.Object != null)
            {
                // Scaling option is determined by an object with this entry
                CalreTra.TcBaseData.ScalingOptionObject scaleObj = scalingOption.Object;
                if (string.IsNullOrEmpty(scaleObj.Index))
                {
                    throw new System.NullReferenceException("Index in Scaling Object should not be null");
                }

                // With DependOnSlot set, only entries with the same SlotId as coeitem are
                // searched. The same index in another slot then cannot be picked.
                List<ParaData> searches = paralist;
                if (scaleObj.DependOnSlotSpecified && scaleObj.DependOnSlot)
                {
                    searches = paralist.FindAll(p => ((CoEDataItem)p).SlotId == coeitem.SlotId);
                }

                int nIndexRef = scaleObj.Index.ParseHexDecStringToInt();
                int? nSubIndexRef = null;
                if (!string.IsNullOrEmpty(scaleObj.SubIndex))
                {
                    nSubIndexRef = scaleObj.SubIndex.ParseHexDecStringToInt();
                }

                // The slot-group shift matches the one AddSlotParameters applies to slot objects.
                // Example: Index 0x2000, SlotGroupId 2 and SlotGroupIncrement 0x10 give 0x2000 + 2
                // × 0x10 = 0x2020. Without a SlotGroupId or an increment, the plain index is used.
                if (coeitem.SlotGroupId.HasValue && !string.IsNullOrEmpty(scaleObj.SlotGroupIncrement))
                {
                    nIndexRef += coeitem.SlotGroupId.Value * scaleObj.SlotGroupIncrement.ParseHexDecStringToInt();
                }

                // The first CoEData with the computed index wins. CoEData is itself a CoEDataItem,
                // so the object serves as the reference when no SubIndex is named.
                CoEData scalingRefObj = (CoEData)searches.FirstOrDefault(p => ((CoEData)p).Index == nIndexRef);
                CoEDataItem scalingRefItem = scalingRefObj;
                if (scalingRefObj != null && nSubIndexRef.HasValue)
                {
                    // An object without a matching sub item yields null here; the lookup does not
                    // fall back to the object itself.
                    scalingRefItem = (CoEDataItem)(scalingRefObj.Items.FirstOrDefault(p => ((CoEDataItem)p).SubIndex == nSubIndexRef));
                }

                return scalingRefItem;
            }

            return null;
        }

        /// <summary>
        /// GetScalingEntry reads this on every call. Changing it affects the next display-unit pass
        /// but not units already stored on items.
        /// </summary>
        public bool ShouldConsiderScaling
        {
            get { return bShouldConsiderScaling; }
            set { bShouldConsiderScaling = value; }
        }

        /// <summary>
        /// Resolves the scaling entry in two steps: first a table id, then the entry with that id
        /// in a scaling table. The id comes from the ReferenceId text, or from the numeric value of
        /// the parameter found by GetScalingParaRef. Returns null when scaling is switched off, no
        /// Scaling is set, no id is found, or no table entry matches.
        /// </summary>
        private CalreTra.TcBaseData.ProfileTypeScalingEntry GetScalingEntry(CoEDataItem coeitem, List<ParaData> paralist, bool useScalingSetValue, CultureInfo culture)
        {
            // If user does not want us to consider reference value for Scaling, return null.

            if (!this.bShouldConsiderScaling)
                return null;

            // - Scaling element is not optional, either its reference to a ScalingEntry determined by an ID or 
            //    its obtain by an object with this entry.
            // - Addressed object can be determined by 
            //    - Index, 
            //    - Index and SlotGroupIncrement*SlotGroup or 
            //    - Index and SlotIncrement*Slot
            // If scaling ReferenceToId, find scaling entry with the ID found in mddProfile.
            // Otherwise, read scaling option from coe object identified by value of mddProfile or by the specified Slot object.

            CalreTra.TcBaseData.ScalingOptionType scalingOption = coeitem.Scaling;
            if (scalingOption == null)
            {
                return null;
            }

            CalreTra.TcBaseData.ProfileTypeScalingEntry scaleEntry = null;

            // Only the ReferenceId form can make the lookup slot-dependent. An id taken from a
            // referenced parameter always searches the device profile table.
            bool bDependsOnSlot = false;
            int? nScalingTableId = null;
            if (scalingOption.ReferenceId != null)
            {
                bDependsOnSlot = scalingOption.ReferenceId.DependOnSlot;
                nScalingTableId = scalingOption.ReferenceId.Value.ParseHexDecStringToInt();
            }
            else if (scalingOption.Value != null)
            {
                throw new System.NotImplementedException();
            }
            else if (scalingOption.Object != null)
            {
                CoEDataItem coeDataItem = this.GetScalingParaRef(coeitem, paralist);
                if (coeDataItem != null)
                {
                    // Marks the referenced parameter as one whose value selects a scaling entry.
                    // This happens on every lookup, even when its value later turns out to be
                    // missing.
                    coeDataItem.IsScalingRefType = true;
                    // SetValue is read first and replaced by ActValue when useScalingSetValue is
                    // false. If ActValue has no value while SetValue does, no id is found and the
                    // result is null.
                    double? dVal = coeDataItem.TryGetDoubleValueInUnit(WhichValue.SetValue, culture, true);
                    if (useScalingSetValue == false)
                    {
                        dVal = coeDataItem.TryGetDoubleValueInUnit(WhichValue.ActValue, culture, true);
                    }

                    if (dVal.HasValue)
                    {
                        // The double is truncated toward zero. Example: 3.0 and 3.7 both give
                        // table id 3.
                        nScalingTableId = (int)dVal.Value;
                    }
                }

            }

            if (nScalingTableId.HasValue)
            {
                // A slot-dependent id is looked up in the profile of the item's module, found by
                // ModuleIndent. The result is null if the item has no ModuleIndent, the module is
                // unknown, or the module has no profile or scaling table.
                if (bDependsOnSlot)
                {
                    if (coeitem.ModuleIndent.HasValue)
                    {
                        CalreTra.TcBaseData.ModuleType modType = this.paraManager.LookupModuleType(coeitem.ModuleIndent.Value);
                        if (modType != null && modType.Profile != null)
                        {
                            if (modType.Profile.ScalingTable != null)
                            {
                                // Table entries are matched by their Id parsed as a number, so
                                // different texts with the same numeric value match. Entries with
                                // an empty Id are skipped, and the first match wins.
                                scaleEntry = modType.Profile.ScalingTable.FirstOrDefault(s => (!string.IsNullOrEmpty(s.Id) && s.Id.ParseHexDecStringToInt() == nScalingTableId));
                            }
                        }
                    }
                }
                else
                {
                    // Only the first profile of the device is consulted; scaling tables of further
                    // profiles are not searched.
                    CalreTra.TcBaseData.DeviceTypeProfile devType = etherCatDevice.Profile.FirstOrDefault();
                    if (devType != null)
                    {
                        if (devType.ScalingTable != null)
                        {
                            scaleEntry = devType.ScalingTable.FirstOrDefault(s => (!string.IsNullOrEmpty(s.Id) && s.Id.ParseHexDecStringToInt() == nScalingTableId));
                        }
                    }
                }
            }

            return scaleEntry;
        }

        /// <summary>
        /// Returns the Unit used by GetMDDouble and sets nPrefix to the applicable prefix. A plain
        /// Unit is converted directly, and an ExtUnit goes through the referenced parameters. An
        /// item with neither, including one whose only unit source is Scaling, gets a new
        /// ScaleUnit. The ExtUnit path returns null when its parts cannot be combined.
        /// </summary>
        public Privalix.TcDriveCommon.Unit.Unit GetMDDoubleUnit(CoEDataItem coeitem, ref int nPrefix, List<ParaData> paralist)
        {
            if (coeitem.Unit != null)
            {
                nPrefix = coeitem.Unit.Prefix;
                return this.GetMDDoubleUnit(coeitem.Unit);
            }
            else if (coeitem.ExtUnit != null)
            {
                nPrefix = coeitem.ExtUnit.Prefix;
                return this.GetMDDoubleUnit(coeitem.ExtUnit, ref nPrefix, paralist);
            }

            return new ScaleUnit();

        }

        /// <summary>
        /// Looks up the numerator and denominator unit types of the code, then converts the pair.
        /// </summary>
        private Privalix.TcDriveCommon.Unit.Unit GetMDDoubleUnit(CoEUnitType coeUnitType)
        {
            return GetMDDoubleUnit(this.GetUnitTypeTypeNumDenomPair(coeUnitType));
        }

        /// <summary>
        /// Turns a numerator/denominator pair of unit types into a Unit via UnitUtil. Each side's
        /// NotationIndex text is parsed and cast with Enum.ToObject, which also accepts numbers
        /// that no DataSheetDataUnitType member names. A null side becomes
        /// DataSheetDataUnitType.none, and a null pair gives null.
        /// </summary>
        private static Privalix.TcDriveCommon.Unit.Unit GetMDDoubleUnit(Tuple<CalreTra.TcBaseData.UnitTypeType, CalreTra.TcBaseData.UnitTypeType> numDenomPair)
        {
            if (numDenomPair != null)
            {
                DataSheetDataUnitType nominator = DataSheetDataUnitType.none;
                DataSheetDataUnitType denominator = DataSheetDataUnitType.none;

                CalreTra.TcBaseData.UnitTypeType nomunitType = numDenomPair.Item1;
                if (nomunitType != null)
                {
                    int nNotationCode = nomunitType.NotationIndex.ParseHexDecStringToInt();
                    nominator = (DataSheetDataUnitType)Enum.ToObject(typeof(DataSheetDataUnitType), nNotationCode);
                }

                CalreTra.TcBaseData.UnitTypeType denomunitType = numDenomPair.Item2;
                if (denomunitType != null)
                {
                    int nNotationCode = denomunitType.NotationIndex.ParseHexDecStringToInt();
                    denominator = (DataSheetDataUnitType)Enum.ToObject(typeof(DataSheetDataUnitType), nNotationCode);
                }
                return UnitUtil.GetUnitFromNumDenom(nominator, denominator);
            }

            return null;
        }

        /// <summary>
        /// Resolves the ExtUnit's numerator and denominator, each to a unit-type pair, then reduces
        /// the four parts to one pair. Three cases are supported. Numerator only: its own pair is
        /// used. Numerator and denominator, neither with a denominator of its own: num/den.
        /// Denominator only, without its own denominator: 1/den. Every other mix gives null, and
        /// some of those mixes are reported as information. nPrefix is reset to the ExtUnit prefix.
        /// </summary>
        private Privalix.TcDriveCommon.Unit.Unit GetMDDoubleUnit(CoEExtUnitType coeExtUnitType, ref int nPrefix, List<ParaData> paralist)
        {
            nPrefix = coeExtUnitType.Prefix;
            // Both sides are resolved the same way. A reference below 0x400, or from 0x500 up to
            // 0xFFF, resolves to null and counts as absent.
            Tuple<CalreTra.TcBaseData.UnitTypeType, CalreTra.TcBaseData.UnitTypeType> numUtPair = GetUnitTypeTypeFromExtUnitAndIndexSubIndex(paralist, coeExtUnitType.NumeratorIndex, coeExtUnitType.NumeratorSubIndex, ref nPrefix, true);
            Tuple<CalreTra.TcBaseData.UnitTypeType, CalreTra.TcBaseData.UnitTypeType> denomUtPair = GetUnitTypeTypeFromExtUnitAndIndexSubIndex(paralist, coeExtUnitType.DenominatorIndex, coeExtUnitType.DenominatorSubIndex, ref nPrefix, true);

            if (numUtPair != null)
            {
                if (denomUtPair == null)
                {
                    return GetMDDoubleUnit(numUtPair);
                }

                if (numUtPair.Item1 != null && numUtPair.Item2 == null && denomUtPair.Item1 != null && denomUtPair.Item2 == null)
                {
                    return GetMDDoubleUnit(new Tuple<CalreTra.TcBaseData.UnitTypeType, CalreTra.TcBaseData.UnitTypeType>(numUtPair.Item1, denomUtPair.Item1));
                }

                Privalix.TcDriveCommon.Exceptions.NotImplementedException notImplEx = new Privalix.TcDriveCommon.Exceptions.NotImplementedException(string.Format("GetMDDouble: not implemented for {0}/{1}", numUtPair, denomUtPair), 0, "GetMDDoubleUnit", "GetMDDoubleUnit");
                this.WriteReport(notImplEx.Message, ReportType.Information);
            }
            else if (denomUtPair != null)
            {
                // Reached when the numerator reference resolved to nothing. A placeholder
                // numerator with Name none and Symbol 1 is paired with the denominator's unit
                // type.
                if (denomUtPair.Item1 != null && denomUtPair.Item2 == null)
                {
                    // i.e. Num = 'Dimensionless' and Den = denomUnitType
                    return GetMDDoubleUnit(new Tuple<UnitTypeType, UnitTypeType>(new UnitTypeType() { Index = System.Convert.ToString(1024), Name = "none", Symbol = "1" }, denomUtPair.Item1));
                }
                else if (denomUtPair.Item1 == null && denomUtPair.Item2 != null)
                {
                    string sMsg = String.Format("GetMDDouble: not implemented for 1/{0}", denomUtPair.Item2);
                    this.WriteReport(sMsg, ReportType.Information);
                }
            }

            return null;
        }

        /// <summary>
        /// Turns one ExtUnit reference into a unit-type pair. From 0x1000 upward the index names a
        /// parameter whose value holds a unit code. From 0x400 to 0x4FF it names a unit type
        /// directly, giving a pair with a null denominator. Anything else gives null, as does a
        /// parameter that is not found, has no SetValue, or is not typed UInt32 or UInt64.
        /// </summary>
        private Tuple<CalreTra.TcBaseData.UnitTypeType, CalreTra.TcBaseData.UnitTypeType> GetUnitTypeTypeFromExtUnitAndIndexSubIndex(List<ParaData> paralist, int index, int subIndex, ref int nPrefix, bool bAddPrfix)
        {
            if (index >= 0x1000)
            {
                // Only the top-level entries of paralist are searched, not their Items. SubIndex 0
                // selects a whole CoEData by Index. Any other SubIndex needs an entry whose own
                // SubIndex matches.
                CoEDataItem pd = (CoEDataItem)paralist.FirstOrDefault(p =>
                {
                    if (subIndex == 0 && p is CoEData && ((CoEData)p).Index == index)
                    {
                        return true;
                    }
                    else if (p is CoEDataItem && ((CoEDataItem)p).Index == index && ((CoEDataItem)p).SubIndex != null && ((CoEDataItem)p).SubIndex == subIndex)
                    {
                        return true;
                    }

                    return false;
                });

                if (pd != null && pd.SetValue != null)
                {
                    ulong? ulVal = null;
                    // SetValue is unboxed to exactly the type named by ValueType. Other integer
                    // types such as UInt16 are not accepted, and such a reference resolves to
                    // null.
                    if (pd.ValueType == typeof(UInt32))
                    {
                        ulVal = (UInt32)pd.SetValue;
                    }
                    else if (pd.ValueType == typeof(UInt64))
                    {
                        ulVal = (UInt64)pd.SetValue;
                    }

                    if (ulVal != null)
                    {
                        CoEUnitType coeExtDenomUnitType = new CoEUnitType(ulVal.Value);
                        return this.GetUnitTypeTypeNumDenomPair(coeExtDenomUnitType);
                    }
                }
            }
            else if (index >= 0x400 && index < 0x500)
            {
                // The direct form has no prefix of its own and no denominator.
                return new Tuple<UnitTypeType, UnitTypeType>(this.paraManager.LookupUnitTypePerIndex(index), null);
            }

            return null;
        }

        /// <summary>
        /// Both lookups use the codes CoEUnitType splits out, and either may be null when no unit
        /// type has that notation index. The returned tuple itself is never null.
        /// </summary>
        private Tuple<CalreTra.TcBaseData.UnitTypeType, CalreTra.TcBaseData.UnitTypeType> GetUnitTypeTypeNumDenomPair(CoEUnitType coeUnitType)
        {
            CalreTra.TcBaseData.UnitTypeType nominator = this.paraManager.LookupUnitTypePerNotationIndex(coeUnitType.NumeratorCode);
            CalreTra.TcBaseData.UnitTypeType denominator = this.paraManager.LookupUnitTypePerNotationIndex(coeUnitType.DenominatorCode);
            return new Tuple<CalreTra.TcBaseData.UnitTypeType, CalreTra.TcBaseData.UnitTypeType>(nominator, denominator);
        }

        /// <summary>
        /// Combines the value chosen by wv (set, actual, default, min or max) with the item's unit
        /// into an MDDouble. Null comes back for a null item, for a missing value, or when no unit
        /// can be formed, for example an unsupported ExtUnit combination.
        /// </summary>
        public MDDouble GetMDDouble(WhichValue wv, CoEDataItem coeDataItem, List<ParaData> _parameters, CultureInfo culture)
        {
            if (coeDataItem != null)
            {
                int nPrefix = coeDataItem.Prefix;
                Privalix.TcDriveCommon.Unit.Unit mdUnit = this.GetMDDoubleUnit(coeDataItem, ref nPrefix, _parameters);
                double? dVal = coeDataItem.TryGetDoubleValueInUnit(wv, culture, true);
                if (dVal.HasValue && mdUnit != null)
                {
                    return new MDDouble(dVal.Value, mdUnit);
                }
            }
            return null;
        }

        /// <summary>
        /// Renders a unit code as text from the symbols of its numerator and denominator unit
        /// types, without applying the prefix. A denominator containing '/' is bracketed so the
        /// text reads unambiguously. Examples: m and s give "m/s"; no numerator with s gives "1/s";
        /// kg with m/s gives "kg/(m/s)". Without a denominator the numerator symbol alone is used,
        /// except for numerator code 0, which gives an empty string.
        /// </summary>
        internal string GetDisplayUnit(CoEUnitType coeUnitType)
        {
            string sDisplayUnit = String.Empty;
            CalreTra.TcBaseData.UnitTypeType nominator = this.paraManager.LookupUnitTypePerNotationIndex(coeUnitType.NumeratorCode);
            CalreTra.TcBaseData.UnitTypeType denominator = this.paraManager.LookupUnitTypePerNotationIndex(coeUnitType.DenominatorCode);

            if (denominator != null)
            {
                string sDenomSymbol = denominator.Symbol;
                if (sDenomSymbol.Contains('/'))
                {
                    sDenomSymbol = "(" + sDenomSymbol + ")";
                }

                if (nominator != null)
                {
                    sDisplayUnit = nominator.Symbol + "/" + sDenomSymbol;
                }
                else
                {
                    sDisplayUnit = "1/" + sDenomSymbol;
                }
            }
            else if (nominator != null && coeUnitType.NumeratorCode != 0) // number 0: no unit defined.
            {
                sDisplayUnit = nominator.Symbol;
            }

            return sDisplayUnit;
        }

        /// <summary>
        /// Builds the text for an ExtUnit from its two references and accumulates their prefixes
        /// into nPrefix: the numerator's is added, the denominator's subtracted. An empty
        /// denominator or one whose text is "1" counts as no denominator, so "m" over "1" gives
        /// "m". Bracketing and the "1/x" form work as in the CoEUnitType overload.
        /// </summary>
        internal string GetDisplayUnit(CoEExtUnitType coeExtUnitType, ref int nPrefix, List<ParaData> paralist)
        {
            string sDisplayUnit = String.Empty;
            string nominator = GetDisplayUnitFromExtUnitAndIndexSubIndex(paralist, coeExtUnitType.NumeratorIndex, coeExtUnitType.NumeratorSubIndex, ref nPrefix, true);
            string denominator = GetDisplayUnitFromExtUnitAndIndexSubIndex(paralist, coeExtUnitType.DenominatorIndex, coeExtUnitType.DenominatorSubIndex, ref nPrefix, false);

            if (!string.IsNullOrEmpty(denominator) && denominator != "1")
            {
                if (denominator.Contains('/'))
                {
                    denominator = "(" + denominator + ")";
                }

                if (!string.IsNullOrEmpty(nominator))
                {
                    sDisplayUnit = nominator + "/" + denominator;
                }
                else
                {
                    sDisplayUnit = "1/" + denominator;
                }
            }
            else if (!string.IsNullOrEmpty(nominator))
            {
                sDisplayUnit = nominator;
            }

            return sDisplayUnit;
        }

        /// <summary>
        /// Text counterpart of GetUnitTypeTypeFromExtUnitAndIndexSubIndex, with the same index
        /// ranges and parameter search. A referenced parameter's value is split as a unit code. Its
        /// prefix is added to nPrefix when bAddPrfix is true and subtracted otherwise, and its text
        /// comes from GetDisplayUnit. A direct unit type (0x400 to 0x4FF) gives its Symbol and
        /// leaves nPrefix unchanged. Anything unresolved gives the empty string.
        /// </summary>
        internal string GetDisplayUnitFromExtUnitAndIndexSubIndex(List<ParaData> paralist, int index, int subIndex, ref int nPrefix, bool bAddPrfix)
        {
            string retString = string.Empty;
            if (index >= 0x1000)
            {
                CoEDataItem pd = (CoEDataItem)paralist.FirstOrDefault(p =>
                {
                    if (subIndex == 0 && p is CoEData && ((CoEData)p).Index == index)
                    {
                        return true;
                    }
                    else if (p is CoEDataItem && ((CoEDataItem)p).Index == index && ((CoEDataItem)p).SubIndex != null && ((CoEDataItem)p).SubIndex == subIndex)
                    {
                        return true;
                    }

                    return false;
                });

                if (pd != null && pd.SetValue != null)
                {
                    ulong? ulVal = null;
                    if (pd.ValueType == typeof(UInt32))
                    {
                        ulVal = (UInt32)pd.SetValue;
                    }
                    else if (pd.ValueType == typeof(UInt64))
                    {
                        ulVal = (UInt64)pd.SetValue;
                    }

                    if (ulVal != null)
                    {
                        CoEUnitType coeDenomUnitType = new CoEUnitType(ulVal.Value);
                        if (bAddPrfix) nPrefix += coeDenomUnitType.Prefix;
                        else nPrefix -= coeDenomUnitType.Prefix;
                        retString = this.GetDisplayUnit(coeDenomUnitType);
                    }
                }

            }
            else if (index >= 0x400 && index < 0x500)
            {
                CalreTra.TcBaseData.UnitTypeType unitType = this.paraManager.LookupUnitTypePerIndex(index);
                if (unitType != null)
                {
                    retString = unitType.Symbol;
                }
            }

            return retString;
        }

        /// <summary>
        /// Says whether a slot accepts a module ident. Only ModuleIdent entries are compared, by
        /// their Value parsed as a number. ModuleClass entries are reported as information and
        /// skipped, so a slot listing only classes accepts nothing. A slot without ModuleItems
        /// gives false.
        /// </summary>
        private bool CheckIfModuleSupportedInSlot(uint nModuelIdent, CalreTra.TcBaseData.SlotType slotType)
        {
            if (slotType.ModuleItems != null)
            {
                foreach (object mClass in slotType.ModuleItems)
                {
                    if (mClass is CalreTra.TcBaseData.SlotTypeModuleClass)
                    {
                        this.WriteReport("SlotTypeModuleClass not yet implemented.", ReportType.Information);
                        continue;
                    }
                    else if (mClass is CalreTra.TcBaseData.SlotTypeModuleIdent)
                    {
                        CalreTra.TcBaseData.SlotTypeModuleIdent mIdent = (CalreTra.TcBaseData.SlotTypeModuleIdent)mClass;
                        if (!string.IsNullOrEmpty(mIdent.Value))
                        {
                            // An int compared with a uint is widened to long on both sides, so a
                            // negative parsed value never equals the ident.
                            if (mIdent.Value.ParseHexDecStringToInt() == nModuelIdent)
                                return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Takes the slot number and module ident as one pair and forwards them unchanged.
        /// </summary>
        private void AddSlotParameters(ref List<ParaData> paralist, Tuple<int, uint> nSlotModuleIdentPair, bool shouldAdd)
        {
            int nSlotId = nSlotModuleIdentPair.Item1;
            uint nModueIdent = nSlotModuleIdentPair.Item2;
            this.AddSlotParameters(ref paralist, nSlotId, nModueIdent, shouldAdd);
        }

        /// <summary>
        /// Adds the objects of the module plugged into slot nSlot. Ident 0 means no module and adds
        /// nothing. The slot must exist and list the ident among its ModuleIdent entries, otherwise
        /// nothing is added. Any exception raised while building, such as an out-of-range slot
        /// number or a detailed-type bit-size mismatch, is caught and reported. paralist can then
        /// be left partly filled.
        /// </summary>
        private void AddSlotParameters(ref List<ParaData> paralist, int nSlot, uint nModuelIdent, bool shouldAdd)
        {
            try
            {
                if (nModuelIdent > 0)
                {
                    // Slot numbers are positions in the device's Slot array and so start at 0.
                    CalreTra.TcBaseData.SlotType slot = etherCatDevice.Slots.Slot[nSlot];
                    // Checks Slot and ModuleIdent
                    if (slot == null)
                    {
                        string sMsg = String.Format("Required Slot with number {0} can not be found.", nSlot);
                        this.WriteReport(sMsg, ReportType.Error);
                        return;
                    }
                    if (!CheckIfModuleSupportedInSlot(nModuelIdent, slot))
                    {
                        return;
                    }
                    CalreTra.TcBaseData.ModuleType moduleType = this.paraManager.LookupModuleType(nModuelIdent);
                    // A missing module type is reported without returning. The next overload
                    // checks for null and then adds nothing.
                    if (moduleType == null)
                    {
                        string sMsg = String.Format("Required ModuleType with number {0} can not be found.", nModuelIdent);
                        this.WriteReport(sMsg, ReportType.Error);
                    }

                    AddSlotParameters(ref paralist, nSlot, slot, moduleType, true);
                }
            }
            catch (Exception ex)
            {
                this.WriteReport(ex);
            }
        }

        /// <summary>
        /// Parses the slot's attributes and finds the module's dictionary. It then registers the
        /// dictionary's unit types and turns each object with an Index into a parameter. An object
        /// the module lists as a PDO is shifted by the PDO increments; any other object is shifted
        /// by the index increments. Nothing happens when the slot or module type is null or the
        /// module has no dictionary.
        /// </summary>
        private void AddSlotParameters(ref List<ParaData> paralist, int nSlotId, CalreTra.TcBaseData.SlotType slot, CalreTra.TcBaseData.ModuleType moduleType, bool shouldAdd)
        {
            if (slot != null && moduleType != null)
            {
                int? nSlotGroupId = null;
                int? nMinInstances = null;
                int? nMaxInstances = null;
                int? nSlotPdoIncrement = null;
                int? nSlotGroupPdoIncrement = null;
                int? nSlotIndexIncrement = null;
                int? nSlotGroupIndexIncrement = null;

                // Each attribute is parsed only when present. Absent ones stay null, which later
                // turns off the matching index shift.
                if (!string.IsNullOrEmpty(slot.SlotGroup))
                {
                    nSlotGroupId = slot.SlotGroup.ParseHexDecStringToInt();
                }

                if (!string.IsNullOrEmpty(slot.MinInstances))
                {
                    nMinInstances = slot.MinInstances.ParseHexDecStringToInt();
                }

                if (!string.IsNullOrEmpty(slot.MaxInstances))
                {
                    nMaxInstances = slot.MaxInstances.ParseHexDecStringToInt();
                }

                if (!string.IsNullOrEmpty(slot.SlotPdoIncrement))
                {
                    nSlotPdoIncrement = slot.SlotPdoIncrement.ParseHexDecStringToInt();
                }

                if (!string.IsNullOrEmpty(slot.SlotGroupPdoIncrement))
                {
                    nSlotGroupPdoIncrement = slot.SlotGroupPdoIncrement.ParseHexDecStringToInt();
                }

                if (!string.IsNullOrEmpty(slot.SlotIndexIncrement))
                {
                    nSlotIndexIncrement = slot.SlotIndexIncrement.ParseHexDecStringToInt();
                }

                if (!string.IsNullOrEmpty(slot.SlotGroupIndexIncrement))
                {
                    nSlotGroupIndexIncrement = slot.SlotGroupIndexIncrement.ParseHexDecStringToInt();
                }

                // In devicedescription.xml, the mdp file is stored per module.
                CalreTra.TcBaseData.DictionaryType dicType = this.paraManager?.ModuleContentList?.FirstOrDefault(p => p.Module == moduleType)?.Dictionary;
                if (dicType != null)
                {
                    // Unit types are handed to paraManager before any object is built. This also
                    // precedes the display-unit pass, which runs only after all slots are added.
                    if (dicType.UnitTypes != null)
                    {
                        foreach (CalreTra.TcBaseData.UnitTypeType unitType in dicType.UnitTypes)
                        {
                            this.paraManager.AddUnitType(unitType);
                        }
                    }

                    foreach (CalreTra.TcBaseData.ObjectType objType in dicType.Objects)
                    {
                        if (objType.Index != null)
                        {
                            // This is the unshifted index from the module dictionary. The PDO
                            // check also works from this value.
                            int nIndex = objType.Index.Value.ParseHexDecStringToInt();

                            // Try to add ObjectType as PDO within Slot
                            bool pdoAdded = this.CheckAndAddSlotParameterIfPdo(ref paralist, objType, nSlotId, slot, moduleType, dicType, shouldAdd);
                            // Objects not handled as PDOs get the index shift, and a slot-group
                            // dependency with both values present takes precedence over a slot
                            // dependency. Example: Index 0x6000 in slot 2 with SlotIndexIncrement
                            // 0x10 becomes 0x6020. With DependOnSlotGroup, SlotGroup 1 and
                            // SlotGroupIndexIncrement 0x100, it becomes 0x6100. Missing increments
                            // leave the index unchanged.
                            if (!pdoAdded)
                            {
                                // adapt the nIndex if slot dependent.
                                if (objType.Index.DependOnSlotGroup && nSlotGroupId.HasValue && nSlotGroupIndexIncrement.HasValue)
                                {
                                    nIndex += nSlotGroupId.Value * nSlotGroupIndexIncrement.Value;
                                }
                                else if (objType.Index.DependOnSlot && nSlotIndexIncrement.HasValue)
                                {
                                    nIndex += nSlotId * nSlotIndexIncrement.Value;
                                }

                                // Add ObjectType as CoEData
                                this.AddSlotObject(ref paralist, objType, nIndex, nSlotId, slot, moduleType, dicType, shouldAdd); 
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Adds or removes the parameter with index nIndex. With shouldAdd true, a new CoEData is
        /// made only if paralist has no entry with that index. It carries the slot number and name,
        /// the module ident and the slot group id and name, and is then filled from the object.
        /// With shouldAdd false an existing entry is removed. Returns the entry found before the
        /// change, so null after a fresh add.
        /// </summary>
        private ParaData AddSlotObject(ref List<ParaData> paralist, CalreTra.TcBaseData.ObjectType obj, int nIndex, int nSlotId, CalreTra.TcBaseData.SlotType slot, CalreTra.TcBaseData.ModuleType moduleType, CalreTra.TcBaseData.DictionaryType dictionaryType, bool shouldAdd)
        {
            // Every entry is cast to CoEData in this search. The slot callers pass a list holding
            // only the current slot's entries, so the same index in two slots does not collide
            // here.
            ParaData pd = paralist.FirstOrDefault(p => ((CoEData)p).Index == nIndex);
            if (shouldAdd)
            {
                if (pd == null) // Not exist yet
                {
                    CoEData coedata = new CoEData();
                    coedata.SlotId = nSlotId;
                    coedata.SlotName = slot.Name;
                    coedata.ModuleIndent = moduleType.Type.ModuleIdent.ParseHexDecStringToUint();
                    coedata.Index = nIndex;
                    CalreTra.TcBaseData.DeviceTypeSlotsSlotGroupData sgData = null;
                    if (etherCatDevice.Slots.SlotGroupData != null)
                    {
                        // The slot's group is matched against SlotGroupData by parsed number.
                        // Without a match, SlotGroupId and SlotGroupName stay unset and any [SG]
                        // placeholder stays in the names.
                        sgData = etherCatDevice.Slots.SlotGroupData.FirstOrDefault(g => g.SlotGroup.ParseHexDecStringToInt() == slot.SlotGroup.ParseHexDecStringToInt());
                        if (sgData != null)
                        {
                            coedata.SlotGroupId = sgData.SlotGroup.ParseHexDecStringToInt();
                            coedata.SlotGroupName = sgData.Name;
                        }
                    }

                    // The names must be filled by InitCoEDataWithObject before
                    // CheckAndAttachObjectNameWithSlotGroupName can replace placeholders in them.
                    this.InitCoEDataWithObject(coedata, obj, dictionaryType);
                    paralist.Add(coedata);
                    this.CheckAndAttachObjectNameWithSlotGroupName(coedata);
                }
                else
                {
                    this.WriteReport(string.Format("Parameter with Index ({0} exists already.", nIndex), ReportType.Information);
                }
            }
            else
            {
                if (pd != null) // Exist
                {
                    paralist.Remove(pd);
                }
            }

            return pd;
        }

        /// <summary>
        /// Handles objects that the module type lists as PDOs, looked up by the object's unshifted
        /// index. If one is found, the index is shifted by SlotPdoIncrement per slot or
        /// SlotGroupPdoIncrement per slot group. The object is then added or removed via
        /// AddSlotObject, and true is returned. False tells the caller to treat the object as an
        /// ordinary one.
        /// </summary>
        private bool CheckAndAddSlotParameterIfPdo(ref List<ParaData> paralist, CalreTra.TcBaseData.ObjectType obj, int nSlotId, CalreTra.TcBaseData.SlotType slot, CalreTra.TcBaseData.ModuleType moduleType, CalreTra.TcBaseData.DictionaryType dictionaryType, bool shouldAdd)
        {
            bool bPdo = false;
            int? nSlotGroupId = null;
            int? nSlotPdoIncrement = null;
            int? nSlotGroupPdoIncrement = null;
            if (!string.IsNullOrEmpty(slot.SlotPdoIncrement))
            {
                nSlotPdoIncrement = slot.SlotPdoIncrement.ParseHexDecStringToInt();
            }

            if (!string.IsNullOrEmpty(slot.SlotGroupPdoIncrement))
            {
                nSlotGroupPdoIncrement = slot.SlotGroupPdoIncrement.ParseHexDecStringToInt();
            }

            if (!string.IsNullOrEmpty(slot.SlotGroup))
            {
                nSlotGroupId = slot.SlotGroup.ParseHexDecStringToInt();
            }

            int nIndex = obj.Index.Value.ParseHexDecStringToInt();
            CalreTra.TcBaseData.PdoType pdo = moduleType.LookupPdoInModuleType(nIndex);
            if (pdo != null)
            {
                // Slot dependence is checked first, and each flag counts only when its Specified
                // flag is set. Example: a slot-dependent PDO Index 0x1600 in slot 3 with
                // SlotPdoIncrement 0x4 gives 0x1600 + 3 × 0x4 = 0x160C.
                if (pdo.Index.DependOnSlotSpecified && pdo.Index.DependOnSlot)
                {
                    if (nSlotPdoIncrement.HasValue)
                    {
                        nIndex += nSlotId * nSlotPdoIncrement.Value;
                    }
                    else
                    {
                        string sMsg = string.Format("SlotPdoInc has no value in Pdo with Index {0} even if it is required.", pdo.Index.Value);
                        this.WriteReport(sMsg, ReportType.Error);
                    }
                }
                else if (pdo.Index.DependOnSlotGroupSpecified && pdo.Index.DependOnSlotGroup)
                {
                    if (nSlotGroupId.HasValue && nSlotGroupPdoIncrement.HasValue)
                    {
                        nIndex += nSlotGroupId.Value * nSlotGroupPdoIncrement.Value;
                    }
                    else
                    {
                        // Missing values are reported as errors naming what is absent. The object
                        // is still added under its unshifted index, and true is returned.
                        if (!nSlotGroupId.HasValue && !nSlotGroupPdoIncrement.HasValue)
                        {
                            string sMsg = string.Format("SlotGroup and SlotGroupPdoInc have no value in Pdo with Index {0} even if it is required.", pdo.Index.Value);
                            this.WriteReport(sMsg, ReportType.Error);
                        }
                        else if (!nSlotGroupId.HasValue)
                        {
                            string sMsg = string.Format("SlotGroup has no value in Pdo with Index {0} even if it is required.", pdo.Index.Value);
                            this.WriteReport(sMsg, ReportType.Error);
                        }
                        else if (!nSlotGroupPdoIncrement.HasValue)
                        {
                            string sMsg = string.Format("SlotGroupPdoInc has no value in Pdo with Index {0} even if it is required.", pdo.Index.Value);
                            this.WriteReport(sMsg, ReportType.Error);
                        }
                    }
                }

                this.AddSlotObject(ref paralist, obj, nIndex, nSlotId, slot, moduleType, dictionaryType, shouldAdd);
                bPdo = true;
            }
            return bPdo;
        }

        /// <summary>
        /// Replaces the [SG] and [SL] placeholders in a new slot object's names with the slot group
        /// name and slot name. Each localized display name uses replacement text in its own
        /// language. A display name without LcId takes a replacement without LcId if one exists,
        /// otherwise the en-US text. The main Name always uses en-US. A placeholder stays when the
        /// replacement text is empty, and Replace changes every occurrence.
        /// </summary>
        private void CheckAndAttachObjectNameWithSlotGroupName(CoEData data)
        {
            if (data == null)
                return;

            foreach (CalreTra.TcBaseData.NameType name in data.DisplayNames)
            {
                if (name.Value.Contains("[SG]") && data.SlotGroupName != null)
                {
                    if (string.IsNullOrEmpty(name.LcId))
                    {
                        //Firstly, check if there is name type without any language id.
                        CalreTra.TcBaseData.NameType noLangIdName = data.SlotGroupName.FirstOrDefault(nt => string.IsNullOrEmpty(nt.LcId));
                        if (noLangIdName != null)
                        {
                            string sSlotGroup = noLangIdName.Value;
                            if (!string.IsNullOrEmpty(sSlotGroup))
                            {
                                name.Value = name.Value.Replace("[SG]", sSlotGroup);
                            }
                        }
                        else
                        {
                            // Fall back to English if no language id is set.
                            string sSlotGroup = data.SlotGroupName.GetCultureName(CultureInfo.GetCultureInfo("en-US").LCID);
                            if (!string.IsNullOrEmpty(sSlotGroup))
                            {
                                name.Value = name.Value.Replace("[SG]", sSlotGroup);
                            }
                        }
                    }
                    else
                    {
                        // The LcId text is parsed as a number and passed as the culture id to
                        // GetCultureName.
                        int nLcId = name.LcId.ParseHexDecStringToInt();
                        string sSlotGroup = data.SlotGroupName.GetCultureName(nLcId);
                        if (!string.IsNullOrEmpty(sSlotGroup))
                        {
                            name.Value = name.Value.Replace("[SG]", sSlotGroup);
                        }
                    }
                }

                if (name.Value.Contains("[SL]") && data.SlotName != null)
                {
                    if (string.IsNullOrEmpty(name.LcId))
                    {
                        //Firstly, check if there is name type without any language id.
                        CalreTra.TcBaseData.NameType noLangIdName = data.SlotName.FirstOrDefault(nt => string.IsNullOrEmpty(nt.LcId));
                        if (noLangIdName != null)
                        {
                            string sSlotGroupName = noLangIdName.Value;
                            if (!string.IsNullOrEmpty(sSlotGroupName))
                            {
                                name.Value = name.Value.Replace("[SL]", sSlotGroupName);
                            }
                        }
                        else
                        {
                            // Fall back to English if no language id is set.
                            string sSlotGroupName = data.SlotName.GetCultureName(CultureInfo.GetCultureInfo("en-US").LCID);
                            if (!string.IsNullOrEmpty(sSlotGroupName))
                            {
                                name.Value = name.Value.Replace("[SL]", sSlotGroupName);
                            }
                        }
                    }
                    else
                    {
                        int nLcId = name.LcId.ParseHexDecStringToInt();
                        string sSlotGroupName = data.SlotName.GetCultureName(nLcId);
                        if (!string.IsNullOrEmpty(sSlotGroupName))
                        {
                            name.Value = name.Value.Replace("[SL]", sSlotGroupName);
                        }
                    }
                }
            }

            //Also, change main name. use English as default.
            if (!string.IsNullOrEmpty(data.Name))
            {
                // Name is a single string with no language id, so en-US text is used for its
                // replacement.
                if (data.Name.Contains("[SG]") && data.SlotGroupName != null)
                {
                    string sSlotGroup = data.SlotGroupName.GetCultureName(CultureInfo.GetCultureInfo("en-US").LCID);
                    if (!string.IsNullOrEmpty(sSlotGroup))
                    {
                        data.Name = data.Name.Replace("[SG]", sSlotGroup);
                    }
                }

                if (data.Name.Contains("[SL]") && data.SlotName != null && data.SlotName != null)
                {
                    string sSlotName = data.SlotName.GetCultureName(CultureInfo.GetCultureInfo("en-US").LCID);
                    if (!string.IsNullOrEmpty(sSlotName))
                    {
                        data.Name = data.Name.Replace("[SL]", sSlotName);
                    }
                }
            }
        }

        /// <summary>
        /// Fills a new CoEData from a dictionary object in this order: names and comments, type
        /// strings, bit size, flags and properties, then the type structure, then Info. The type
        /// must come before Info, because SetCoEDataWithInfo matches sub-item info against the
        /// Items that InitCoEDataWithType creates. SubIndex is null for the object itself.
        /// </summary>
        private void InitCoEDataWithObject(CoEData data, CalreTra.TcBaseData.ObjectType obj, CalreTra.TcBaseData.DictionaryType dictionaryType)
        {
            data.ObjectInProfile = obj;
            data.SubIndex = null;

            if (obj.Name != null)
            {
                foreach (CalreTra.TcBaseData.NameType name in obj.Name)
                {
                    // New NameType objects are created, so placeholder replacement on DisplayNames
                    // leaves the dictionary object's names untouched. Several slots with the same
                    // module share that dictionary object.
                    data.DisplayNames.Add(new CalreTra.TcBaseData.NameType { LcId = name.LcId, Value = name.Value });
                }
            }

            // Name holds the text for paraManager's current culture at this moment; later culture
            // changes do not update it.
            data.Name = obj.Name.GetCultureName(this.paraManager.CurrentCulture.LCID);

            if (obj.Comment != null)
            {
                foreach (CalreTra.TcBaseData.NameType comment in obj.Comment)
                {
                    data.Comments.Add(new CalreTra.TcBaseData.NameType { LcId = comment.LcId, Value = comment.Value });
                }
            }

            data.DataTypeStringInFile = obj.Type;
            data.BitSize = obj.BitSize;
            data.Flags = obj.Flags;
            data.Properties = obj.Properties;

            data.DetailedTypeStringInFile = obj.DetailedType;

            this.InitCoEDataWithType(data, dictionaryType);

            if (obj.Info != null)
            {
                this.SetCoEDataWithInfo(data, obj.Info);
            }
        }

        /// <summary>
        /// Applies the object-level Info to the object itself. Each SubItem Info then goes to the
        /// first item with the same Name, and sub-item info with no matching item is ignored.
        /// </summary>
        private void SetCoEDataWithInfo(CoEData data, CalreTra.TcBaseData.ObjectInfoType objectInfoType)
        {
            if (objectInfoType != null)
            {
                this.SetCoEDataItemWithInfo(data, objectInfoType);

                if (objectInfoType.SubItems != null)
                {
                    foreach (CalreTra.TcBaseData.ObjectInfoTypeSubItem subInfoValue in objectInfoType.SubItems)
                    {
                        ParaData pd = data.Items.FirstOrDefault(it => ((CoEDataItem)it).Name == subInfoValue.Name);
                        if (pd != null)
                        {
                            this.SetCoEDataItemWithInfo((CoEDataItem)pd, subInfoValue.Info);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets at most one unit source (Unit, else ExtUnit, else Scaling) and the display name,
        /// then the default, max and min values. For each value, binary data is applied first,
        /// numeric text next and DefaultString last, so a later source overwrites an earlier one.
        /// Finally SetValue starts out as DefaultValue.
        /// </summary>
        private void SetCoEDataItemWithInfo(CoEDataItem coeItem, CalreTra.TcBaseData.ObjectInfoType objectInfoType)
        {
            if (objectInfoType != null)
            {
                if (!string.IsNullOrEmpty(objectInfoType.Unit))
                {
                    coeItem.Unit = new CoEUnitType(objectInfoType.Unit.ParseHexDecStringToUlong());
                }
                else if (!string.IsNullOrEmpty(objectInfoType.ExtUnit))
                {
                    coeItem.ExtUnit = new CoEExtUnitType(objectInfoType.ExtUnit.ParseHexDecStringToUlong());
                }
                else if (objectInfoType.Scaling != null)
                {
                    coeItem.Scaling = objectInfoType.Scaling;
                }

                if (!string.IsNullOrEmpty(objectInfoType.DisplayName))
                {
                    coeItem.SetDisplayName(objectInfoType.DisplayName);
                }

                if (objectInfoType.DefaultData != null)
                {
                    coeItem.SetValueFromBinaryArr(WhichValue.DefaultValue, objectInfoType.DefaultData, 0);
                }
                if (objectInfoType.MaxData != null)
                {
                    coeItem.SetValueFromBinaryArr(WhichValue.MaxValue, objectInfoType.MaxData, 0);
                }
                if (objectInfoType.MinData != null)
                {
                    coeItem.SetValueFromBinaryArr(WhichValue.MinValue, objectInfoType.MinData, 0);
                }

                if (!string.IsNullOrEmpty(objectInfoType.DefaultValue))
                {
                    coeItem.SetValueFromHexDecValStr(WhichValue.DefaultValue, objectInfoType.DefaultValue);
                }
                if (!string.IsNullOrEmpty(objectInfoType.MaxValue))
                {
                    coeItem.SetValueFromHexDecValStr(WhichValue.MaxValue, objectInfoType.MaxValue);
                }
                if (!string.IsNullOrEmpty(objectInfoType.MinValue))
                {
                    coeItem.SetValueFromHexDecValStr(WhichValue.MinValue, objectInfoType.MinValue);
                }

                if (!string.IsNullOrEmpty(objectInfoType.DefaultString))
                {
                    coeItem.SetValueFromText(WhichValue.DefaultValue, objectInfoType.DefaultString);
                }

                //copy info
                coeItem.SetValue = coeItem.DefaultValue;
            }
        }

        /// <summary>
        /// Uses the object's DataType to set ValueType, enum infos and Items; a type name missing
        /// from DataTypes leaves all of them unset. ValueType falls back to the BaseType's type,
        /// one level deep. Sub items come from SubItem entries with a SubIdx, or are generated from
        /// an "Elements" entry whose type is an array. If no items result and a DetailedType is
        /// named, the detailed type supplies the structure.
        /// </summary>
        private void InitCoEDataWithType(CoEData data, CalreTra.TcBaseData.DictionaryType dictionaryType)
        {
            CalreTra.TcBaseData.EtherCATDataTypeType dt = dictionaryType.DataTypes.FirstOrDefault(t => t.Name == data.DataTypeStringInFile);
            if (dt != null)
            {
                data.ValueType = TryGetValueType(dt);
                if (data.ValueType == null)
                {
                    CalreTra.TcBaseData.EtherCATDataTypeType baseDt = dictionaryType.DataTypes.FirstOrDefault(t => t.Name == dt.BaseType);
                    if (baseDt != null)
                    {
                        data.ValueType = TryGetValueType(baseDt);
                    }
                }

                if (dt.Items != null)
                {
                    foreach (object item in dt.Items)
                    {
                        if (item is CalreTra.TcBaseData.EnumInfoType)
                        {
                            CalreTra.TcBaseData.EnumInfoType enuminfo = item as CalreTra.TcBaseData.EnumInfoType;
                            data.EnumInfos.Add(enuminfo);
                        }
                        else if (!(item is CalreTra.TcBaseData.ArrayInfoType) && item is CalreTra.TcBaseData.SubItemType)
                        {
                            CalreTra.TcBaseData.SubItemType sItem = (CalreTra.TcBaseData.SubItemType)item;
                            if (!string.IsNullOrEmpty(sItem.SubIdx))
                            {
                                CoEDataItem subItem = new CoEDataItem(data);
                                this.InitCoEDataItemWithSubItemType(subItem, sItem, dictionaryType);
                                data.Items.Add(subItem);
                            }
                            else if (string.Compare(sItem.Name, CoEDataGenHelper.XML_ETHERCAT_ELEMENTS, true) == 0)
                            {
                                // The Elements entry's own type must have an ArrayInfo as its
                                // first item and a BaseType found in DataTypes. Otherwise no items
                                // are made; only the BaseType cases are reported, as information.
                                CalreTra.TcBaseData.EtherCATDataTypeType arrSubDt = dictionaryType.DataTypes.FirstOrDefault(t => t.Name == sItem.Type);
                                if (arrSubDt != null && arrSubDt.Items != null)
                                {
                                    object arrSubItem = arrSubDt.Items.FirstOrDefault();
                                    if (arrSubItem != null && arrSubItem is CalreTra.TcBaseData.ArrayInfoType)
                                    {
                                        if (!string.IsNullOrEmpty(arrSubDt.BaseType))
                                        {
                                            CalreTra.TcBaseData.EtherCATDataTypeType baseDt = dictionaryType.DataTypes.FirstOrDefault(t => t.Name == arrSubDt.BaseType);
                                            if (baseDt != null)
                                            {
                                                // Each element gets an equal share of the array's
                                                // bits by integer division. Example: BitSize 64,
                                                // Elements 4 and LBound 1, with the Elements entry
                                                // at BitOffs 16, give sub-indices 1 to 4, named
                                                // "SubIndex 001" to "SubIndex 004". Each is 16 bits
                                                // wide, at offsets 16, 32, 48 and 64. Zero elements,
                                                // or more elements than bits, give length 0 and no
                                                // items.
                                                int nLbound = ((CalreTra.TcBaseData.ArrayInfoType)arrSubItem).LBound.ParseHexDecStringToInt();
                                                int nElements = ((CalreTra.TcBaseData.ArrayInfoType)arrSubItem).Elements.ParseHexDecStringToInt();
                                                int nElementBitLen = 0;
                                                if (nElements > 0)
                                                {
                                                    nElementBitLen = arrSubDt.BitSize / nElements;
                                                }

                                                if (nElementBitLen > 0)
                                                {
                                                    for (int i = 0; i < nElements; i++)
                                                    {
                                                        CoEDataItem subItem = new CoEDataItem(data);
                                                        subItem.SubIndex = nLbound + i;
                                                        subItem.Name = string.Format("SubIndex {0:D3}", subItem.SubIndex);
                                                        subItem.DataTypeStringInFile = baseDt.Name;
                                                        subItem.BitSize = nElementBitLen;
                                                        subItem.BitOffs = sItem.BitOffs + i * nElementBitLen;
                                                        if (sItem.Flags != null)
                                                        {
                                                            subItem.Flags = new CalreTra.TcBaseData.ObjectTypeFlags(sItem.Flags);
                                                        }
                                                        subItem.Properties = sItem.Property;

                                                        this.ImportCoEDataItemType(subItem, dictionaryType);
                                                        data.Items.Add(subItem);
                                                    }
                                                }

                                            }
                                            else
                                            {
                                                string sMsg = string.Format("{0} ({1}): BaseType {2} can not be found.", data.Name, data.GetObjectIndexString(), arrSubDt.BaseType);
                                                this.WriteReport(sMsg, ReportType.Information);
                                            }
                                        }
                                        else
                                        {
                                            string sMsg = string.Format("{0} ({1}): DataType with ArrayInfo should have BaseType.", data.Name, data.GetObjectIndexString());
                                            this.WriteReport(sMsg, ReportType.Information);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Only objects without sub items and with a known ValueType reach the detailed
                // type. An object with sub items keeps the structure taken from DataTypes.
                if ((data.Items == null || !data.Items.Any()) && data.ValueType != null)
                {
                    // In this case, I need to get dt with DetailedType.
                    if (!string.IsNullOrEmpty(data.DetailedTypeStringInFile))
                    {
                        this.InitCoEDataItemWithDetailedType(data, dictionaryType);
                    }
                }
            }
        }

        /// <summary>
        /// Builds an object's Items from its DetailedType: enum infos, array elements and named sub
        /// items. Unlike ImportCoEDataItemDetailedType, a bit-size mismatch throws
        /// InvalidOperationException. The basic FillParameterList path lets it propagate, while
        /// AddSlotParameters catches and reports it.
        /// </summary>
        private void InitCoEDataItemWithDetailedType(CoEDataItem data, CalreTra.TcBaseData.DictionaryType dictionaryType)
        {
            if (!string.IsNullOrEmpty(data.DetailedTypeStringInFile))
            {
                CalreTra.TcBaseData.EtherCATDetailedDataTypeType dtDetailed = dictionaryType.DetailedDataTypes.FirstOrDefault(t => t.Name == data.DetailedTypeStringInFile);
                if (dtDetailed != null)
                {
                    if (dtDetailed.BitSize != data.BitSize) // parent bit size should be same as a child bitsize
                        throw new InvalidOperationException($"DetailedType '{dtDetailed.Name}' has different BitSize ({dtDetailed.BitSize}) as the BitSize ({data.BitSize})defined in Data '{data.GetDisplayPath(CultureInfo.InvariantCulture)}'");

                    if (dtDetailed.Items != null)
                    {
                        foreach (object item in dtDetailed.Items)
                        {
                            if (item is CalreTra.TcBaseData.EnumInfoType)
                            {
                                CalreTra.TcBaseData.EnumInfoType enuminfo = item as CalreTra.TcBaseData.EnumInfoType;
                                data.EnumInfos.Add(enuminfo);
                            }
                            else if (item is CalreTra.TcBaseData.ArrayInfoType)
                            {
                                if (!string.IsNullOrEmpty(dtDetailed.BaseType))
                                {
                                    CalreTra.TcBaseData.ArrayInfoType arrayInfo = item as CalreTra.TcBaseData.ArrayInfoType;
                                    CalreTra.TcBaseData.EtherCATDetailedDataTypeType baseDt = dictionaryType.DetailedDataTypes.FirstOrDefault(t => t.Name == dtDetailed.BaseType);
                                    if (baseDt != null)
                                    {
                                        // Array elements are named "[0]", "[1]" and so on, with
                                        // BitOffs counted from 0 within this object. Example:
                                        // BitSize 32 and Elements 4 give four 8-bit items at
                                        // offsets 0, 8, 16 and 24.
                                        int nLbound = arrayInfo.LBound.ParseHexDecStringToInt();
                                        int nElements = arrayInfo.Elements.ParseHexDecStringToInt();
                                        int nElementBitLen = 0;
                                        if (nElements > 0)
                                        {
                                            nElementBitLen = dtDetailed.BitSize / nElements;
                                        }

                                        if (nElementBitLen > 0)
                                        {
                                            for (int i = 0; i < nElements; i++)
                                            {
                                                CoEDataItem subItem = new CoEDataItem(data);
                                                subItem.Name = string.Format("[{0}]", i);
                                                subItem.DetailedTypeStringInFile = baseDt.Name;
                                                subItem.BitSize = nElementBitLen;
                                                subItem.BitOffs = i * nElementBitLen;
                                                this.ImportCoEDataItemDetailedType(subItem, dictionaryType);
                                                data.Items.Add(subItem);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        string sMsg = $"{data.Name} ({data.GetDisplayPath(CultureInfo.InvariantCulture)}): BaseType {dtDetailed.BaseType} can not be found in DetailedDataTypes.";
                                        this.WriteReport(sMsg, ReportType.Information);
                                    }
                                }
                                else
                                {
                                    string sMsg = $"{data.Name} ({data.GetDisplayPath(CultureInfo.InvariantCulture)}): DataType with ArrayInfo should have BaseType.";
                                    this.WriteReport(sMsg, ReportType.Information);
                                }
                            }
                            else if (item is CalreTra.TcBaseData.SubItemBaseType)
                            {
                                // Named sub items are built from their own detailed types,
                                // recursively.
                                CoEDataItem subItem = new CoEDataItem(data);
                                this.InitCoEDataItemWithSubItemBaseType(subItem, (CalreTra.TcBaseData.SubItemBaseType)item, dictionaryType);
                                data.Items.Add(subItem);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies name, comments, type name, bit size, offset and properties of a detailed sub
        /// item. It then resolves the sub item's type, which may create nested items.
        /// </summary>
        private void InitCoEDataItemWithSubItemBaseType(CoEDataItem coeItem, CalreTra.TcBaseData.SubItemBaseType sItem, CalreTra.TcBaseData.DictionaryType dictionaryType)
        {
            coeItem.Name = sItem.Name;

            if (sItem.Comment != null)
            {
                foreach (CalreTra.TcBaseData.NameType comment in sItem.Comment)
                {
                    coeItem.Comments.Add(new CalreTra.TcBaseData.NameType { LcId = comment.LcId, Value = comment.Value });
                }
            }

            coeItem.DetailedTypeStringInFile = sItem.Type;
            coeItem.BitSize = sItem.BitSize;
            coeItem.BitOffs = sItem.BitOffs;
            coeItem.Properties = sItem.Property;

            this.ImportCoEDataItemDetailedType(coeItem, dictionaryType);
        }

        /// <summary>
        /// Resolves an item's ValueType and nested items from its detailed type, recursing through
        /// arrays and sub items. A bit-size mismatch is reported as an error, and processing
        /// continues. A type without items takes its value type from itself or its BaseType. An
        /// unknown detailed type name leaves the item unchanged.
        /// </summary>
        private void ImportCoEDataItemDetailedType(CoEDataItem coeItem, CalreTra.TcBaseData.DictionaryType dictionaryType)
        {
            CalreTra.TcBaseData.EtherCATDetailedDataTypeType dtDetailed = dictionaryType.DetailedDataTypes.FirstOrDefault(t => t.Name == coeItem.DetailedTypeStringInFile);
            if (dtDetailed != null)
            {
                if (dtDetailed.BitSize != coeItem.BitSize) // parent bit size should be same as a child bitsize
                {
                    string sMsg = $"{coeItem.Name} ({coeItem.GetDisplayPath(CultureInfo.InvariantCulture)}): BitSize is defined differently in its DetailedDataType '{dtDetailed.Name}'({dtDetailed.BitSize}) and '{((CoEData)coeItem.Parent).DetailedTypeStringInFile}.{coeItem.Name}'({coeItem.BitSize})";
                    this.WriteReport(sMsg, ReportType.Error);
                }

                if (dtDetailed.Items == null || dtDetailed.Items.Count() == 0)
                {
                    coeItem.ValueType = this.TryGetValueType(dtDetailed);
                    if (coeItem.ValueType == null)
                    {
                        CalreTra.TcBaseData.EtherCATDetailedDataTypeType baseDt = dictionaryType.DetailedDataTypes.FirstOrDefault(t => t.Name == dtDetailed.BaseType);
                        if (baseDt != null)
                        {
                            coeItem.ValueType = TryGetValueType(baseDt);
                        }
                    }
                }
                else
                {
                    foreach (object item in dtDetailed.Items)
                    {
                        if (item is CalreTra.TcBaseData.EnumInfoType)
                        {
                            coeItem.ValueType = this.TryGetValueType(dtDetailed);
                            if (coeItem.ValueType == null)
                            {
                                CalreTra.TcBaseData.EtherCATDetailedDataTypeType baseDt = dictionaryType.DetailedDataTypes.FirstOrDefault(t => t.Name == dtDetailed.BaseType);
                                if (baseDt != null)
                                {
                                    coeItem.ValueType = this.TryGetValueType(baseDt);
                                }
                            }

                            CalreTra.TcBaseData.EnumInfoType enuminfo = item as CalreTra.TcBaseData.EnumInfoType;
                            coeItem.EnumInfos.Add(enuminfo);
                        }
                        else if (item is CalreTra.TcBaseData.ArrayInfoType)
                        {
                            // An ArrayInfo must be the only item of its type. Otherwise an error
                            // is reported and no elements are made.
                            if (dtDetailed.Items.Count() != 1)
                            {
                                string sMsg = $"{coeItem.Name} ({coeItem.GetDisplayPath(CultureInfo.InvariantCulture)}): More than one ArrayInfo in DataType {dtDetailed.Name}";
                                this.WriteReport(sMsg, ReportType.Error);
                            }
                            else
                            {
                                CalreTra.TcBaseData.ArrayInfoType arrayInfo = item as CalreTra.TcBaseData.ArrayInfoType;
                                if (arrayInfo != null)
                                {
                                    if (!string.IsNullOrEmpty(dtDetailed.BaseType))
                                    {
                                        // A BYTE base type, in any letter case, gives one byte[]
                                        // value and no element items.
                                        if (string.Compare(dtDetailed.BaseType, DICXML_DATATYPE_BYTE, true) == 0)
                                        {
                                            coeItem.ValueType = typeof(byte[]);
                                        }
                                        else
                                        {
                                            CalreTra.TcBaseData.EtherCATDetailedDataTypeType baseDt = dictionaryType.DetailedDataTypes.FirstOrDefault(t => t.Name == dtDetailed.BaseType);
                                            if (baseDt != null)
                                            {
                                                int nElements = arrayInfo.Elements.ParseHexDecStringToInt();
                                                int nElementBitLen = 0;
                                                if (nElements > 0)
                                                {
                                                    nElementBitLen = dtDetailed.BitSize / nElements;
                                                }

                                                if (nElementBitLen > 0)
                                                {
                                                    // Each element's ValueType is preset from the base
                                                    // type and then resolved again by the recursive
                                                    // call, which can also add nested items to it.
                                                    Type valType = TryGetValueType(baseDt);
                                                    for (int i = 0; i < nElements; i++)
                                                    {
                                                        CoEDataItem subItem = new CoEDataItem(coeItem);
                                                        subItem.Name = string.Format("[{0}]", i);
                                                        subItem.BitSize = nElementBitLen;
                                                        subItem.BitOffs = i * nElementBitLen;
                                                        if (coeItem.Flags != null)
                                                        {
                                                            subItem.Flags = coeItem.Flags;
                                                        }
                                                        subItem.DetailedTypeStringInFile = dtDetailed.BaseType;
                                                        subItem.ValueType = valType;

                                                        this.ImportCoEDataItemDetailedType(subItem, dictionaryType);
                                                        coeItem.Items.Add(subItem);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                string sMsg = $"{coeItem.Name} ({coeItem.GetDisplayPath(CultureInfo.InvariantCulture)}): BaseType {dtDetailed.BaseType} can not be found in DetailedDataTypes.";
                                                this.WriteReport(sMsg, ReportType.Error);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        string sMsg = $"{coeItem.Name} ({coeItem.GetDisplayPath(CultureInfo.InvariantCulture)}): DetailedDataType {dtDetailed.BaseType} with ArrayInfo should have BaseType";
                                        this.WriteReport(sMsg, ReportType.Error);
                                    }
                                }
                            }
                        }
                        else if (item is CalreTra.TcBaseData.SubItemBaseType)
                        {
                            // Sub items are accepted only on a detailed type without a BaseType. A
                            // type with both gets an error and no items from these entries.
                            if (string.IsNullOrEmpty(dtDetailed.BaseType))
                            {
                                CoEDataItem subItem = new CoEDataItem(coeItem);
                                this.InitCoEDataItemWithSubItemBaseType(subItem, (CalreTra.TcBaseData.SubItemBaseType)item, dictionaryType);
                                coeItem.Items.Add(subItem);
                            }
                            else
                            {
                                string sMsg = $"{coeItem.Name} ({coeItem.GetDisplayPath(CultureInfo.InvariantCulture)}): DetailedDatatype '{dtDetailed.Name}' with Subitems should not have BaseType '{dtDetailed.BaseType}'";
                                this.WriteReport(sMsg, ReportType.Error);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps the detailed type's name and bit size to a .NET type, or null.
        /// </summary>
        private Type TryGetValueType(CalreTra.TcBaseData.EtherCATDetailedDataTypeType dtDetailed)
        {
            return this.TryGetValueType(dtDetailed.Name, dtDetailed.BitSize);
        }

        /// <summary>
        /// Chooses how array elements are shown: DINT, INT and SINT as signed, any name containing
        /// STRING as ASCII, LREAL as float, a BYTE-based array type as a byte array. Everything
        /// else, including a null type, is unsigned.
        /// </summary>
        private CoEDisplayFormat TryGetDisplayFormat(CalreTra.TcBaseData.EtherCATDataTypeType dt)
        {
            CoEDisplayFormat displayFormat = CoEDisplayFormat.Unsigned;
            if (dt != null)
            {
                string dtName = dt.Name;
                if (dtName == DICXML_DATATYPE_DINT || dtName == DICXML_DATATYPE_INT || dtName == DICXML_DATATYPE_SINT)
                {
                    displayFormat = CoEDisplayFormat.Signed;
                }
                else if (dtName.IndexOf(DICXML_DATATYPE_STRING) != -1)
                {
                    displayFormat = CoEDisplayFormat.ASCII;
                }
                else if (dtName == DICXML_DATATYPE_LREAL)
                {
                    displayFormat = CoEDisplayFormat.Float;
                }
                else if (dtName.IndexOf(DICXML_DATATYPE_BYTE) != -1 && dt.BaseType == DICXML_DATATYPE_BYTE && dt.Items != null && dt.Items.FirstOrDefault() is CalreTra.TcBaseData.ArrayInfoType)
                {
                    displayFormat = CoEDisplayFormat.Bytearr;
                }
            }

            return displayFormat;
        }

        /// <summary>
        /// Maps a DataType by name and bit size. A type whose name contains BYTE, whose BaseType is
        /// BYTE and whose first item is an ArrayInfo also becomes byte[]. Null is returned when
        /// neither rule applies, which lets callers try the BaseType instead.
        /// </summary>
        private Type TryGetValueType(CalreTra.TcBaseData.EtherCATDataTypeType dt)
        {
            string dtName = dt.Name;
            Type valType = this.TryGetValueType(dtName, dt.BitSize);

            if (valType == null && dtName.IndexOf(DICXML_DATATYPE_BYTE) != -1 && dt.BaseType == DICXML_DATATYPE_BYTE && dt.Items != null && dt.Items.FirstOrDefault() is CalreTra.TcBaseData.ArrayInfoType)
            {
                valType = typeof(byte[]);
            }
            return valType;
        }

        /// <summary>
        /// Maps a type name and bit size to a .NET type, and both must agree. Examples: ("UINT",
        /// 16) gives UInt16, ("UINT", 32) gives null, ("BIT3", 3) gives byte and ("BIT12", 12)
        /// gives UInt16. A name containing STRING gives string except at bit sizes 2 to 7 and 9 to
        /// 15, where the BIT branches catch it first and give null.
        /// </summary>
        private Type TryGetValueType(string type, int bitsize)
        {
            Type valType = null;
            if (bitsize == 1 && (type == DICXML_DATATYPE_BOOL || type == DICXML_DATATYPE_BIT1))
            {
                valType = typeof(bool);
            }
            else if (bitsize > 1 && bitsize < 8)
            {
                if (type == DICXML_DATATYPE_BIT2 || type == DICXML_DATATYPE_BIT3 || type == DICXML_DATATYPE_BIT4 || type == DICXML_DATATYPE_BIT5 || type == DICXML_DATATYPE_BIT6 || type == DICXML_DATATYPE_BIT7)
                {
                    valType = typeof(byte);
                }
            }
            else if (bitsize == 8 && type == DICXML_DATATYPE_SINT)
            {
                valType = typeof(sbyte);
            }
            else if (bitsize == 8 && (type == DICXML_DATATYPE_BYTE || type == DICXML_DATATYPE_USINT))
            {
                valType = typeof(byte);
            }
            else if (bitsize == 16 && type == DICXML_DATATYPE_INT)
            {
                valType = typeof(Int16);
            }
            else if (bitsize == 16 && type == DICXML_DATATYPE_UINT)
            {
                valType = typeof(UInt16);
            }
            else if (bitsize > 8 && bitsize < 16)
            {
                if (type == DICXML_DATATYPE_BIT9 || type == DICXML_DATATYPE_BIT10 || type == DICXML_DATATYPE_BIT11 || type == DICXML_DATATYPE_BIT12 || type == DICXML_DATATYPE_BIT13 || type == DICXML_DATATYPE_BIT14 || type == DICXML_DATATYPE_BIT15)
                {
                    valType = typeof(UInt16);
                }
            }
            else if (bitsize == 32 && type == DICXML_DATATYPE_DINT)
            {
                valType = typeof(Int32);
            }
            else if (bitsize == 32 && type == DICXML_DATATYPE_UDINT)
            {
                valType = typeof(UInt32);
            }
            else if (bitsize == 64 && type == DICXML_DATATYPE_LINT)
            {
                valType = typeof(Int64);
            }
            else if (bitsize == 64 && type == DICXML_DATATYPE_ULINT)
            {
                valType = typeof(UInt64);
            }
            else if (bitsize == 32 && type == DICXML_DATATYPE_REAL)
            {
                valType = typeof(float);
            }
            else if (bitsize == 64 && type == DICXML_DATATYPE_LREAL)
            {
                valType = typeof(double);
            }
            else if (type.IndexOf(DICXML_DATATYPE_STRING) != -1)
            {
                valType = typeof(string);
            }

            return valType;
        }

        /// <summary>
        /// Fills a sub item from a SubItem entry of a DataType, including its parsed sub-index. It
        /// then resolves the sub item's type recursively.
        /// </summary>
        private void InitCoEDataItemWithSubItemType(CoEDataItem coeItem, CalreTra.TcBaseData.SubItemType sItem, CalreTra.TcBaseData.DictionaryType dictionaryType)
        {
            coeItem.SubIndex = sItem.SubIdx.ParseHexDecStringToInt();
            coeItem.Name = sItem.Name;

            if (sItem.Comment != null)
            {
                foreach (CalreTra.TcBaseData.NameType comment in sItem.Comment)
                {
                    coeItem.Comments.Add(new CalreTra.TcBaseData.NameType { LcId = comment.LcId, Value = comment.Value });
                }
            }

            coeItem.DataTypeStringInFile = sItem.Type;
            coeItem.BitSize = sItem.BitSize;
            coeItem.BitOffs = sItem.BitOffs;
            if (sItem.Flags != null)
                coeItem.Flags = new CalreTra.TcBaseData.ObjectTypeFlags(sItem.Flags);
            coeItem.Properties = sItem.Property;

            this.ImportCoEDataItemType(coeItem, dictionaryType);
        }

        /// <summary>
        /// Resolves an item's ValueType, enum infos and nested items from its DataType, then from
        /// that DataType's DetailedType if one is named. The DataType's DetailedType replaces the
        /// item's DetailedTypeStringInFile. Arrays and sub items defined in DataTypes still work
        /// but draw a warning asking for DetailedType. An unknown type name leaves the item
        /// unchanged.
        /// </summary>
        private void ImportCoEDataItemType(CoEDataItem coeItem, CalreTra.TcBaseData.DictionaryType dictionaryType)
        {
            CalreTra.TcBaseData.EtherCATDataTypeType dt = dictionaryType.DataTypes.FirstOrDefault(t => t.Name == coeItem.DataTypeStringInFile);
            if (dt != null)
            {
                coeItem.DetailedTypeStringInFile = dt.DetailedType;

                if (dt.BitSize != coeItem.BitSize) // parent bit size should be same as a child bitsize
                {
                    string sMsg = $"{coeItem.Name} ({coeItem.GetObjectIndexString()}): BitSize is defined differently in its DataType '{dt.Name}'({dt.BitSize}) and '{((CoEData)coeItem.Parent).DataTypeStringInFile}.{coeItem.Name}'({coeItem.BitSize})";
                    this.WriteReport(sMsg, ReportType.Error);
                }


                if (dt.Items == null || dt.Items.Count() == 0)
                {
                    coeItem.ValueType = TryGetValueType(dt);
                    if (coeItem.ValueType == null)
                    {
                        // Try to get Basic CoEDT from its BaseType.
                        CalreTra.TcBaseData.EtherCATDataTypeType baseDt = dictionaryType.DataTypes.FirstOrDefault(t => t.Name == dt.BaseType);
                        if (baseDt != null)
                        {
                            coeItem.ValueType = TryGetValueType(baseDt);
                        }
                    }
                }
                else
                {
                    foreach (object item in dt.Items)
                    {
                        if (item is CalreTra.TcBaseData.EnumInfoType)
                        {
                            coeItem.ValueType = this.TryGetValueType(dt);
                            if (coeItem.ValueType == null)
                            {
                                CalreTra.TcBaseData.EtherCATDataTypeType baseDt = dictionaryType.DataTypes.FirstOrDefault(t => t.Name == dt.BaseType);
                                if (baseDt != null)
                                {
                                    coeItem.ValueType = TryGetValueType(baseDt);
                                }
                            }
                            CalreTra.TcBaseData.EnumInfoType enuminfo = item as CalreTra.TcBaseData.EnumInfoType;
                            coeItem.EnumInfos.Add(enuminfo);
                        }
                        else if (item is CalreTra.TcBaseData.ArrayInfoType)
                        {
                            if (dt.Items.Count() != 1)
                            {
                                string sMsg = string.Format("{0} ({1}): More than one ArrayInfo in DataType {2}", coeItem.Name, coeItem.GetObjectIndexString(), dt.Name);
                                this.WriteReport(sMsg, ReportType.Error);
                            }
                            else
                            {
                                CalreTra.TcBaseData.ArrayInfoType arrayInfo = item as CalreTra.TcBaseData.ArrayInfoType;
                                if (arrayInfo != null)
                                {
                                    if (!string.IsNullOrEmpty(dt.BaseType))
                                    {
                                        if (string.Compare(dt.BaseType, DICXML_DATATYPE_BYTE, true) == 0)
                                        {
                                            coeItem.ValueType = typeof(byte[]);
                                        }
                                        else
                                        {
                                            CalreTra.TcBaseData.EtherCATDataTypeType baseDt = dictionaryType.DataTypes.FirstOrDefault(t => t.Name == dt.BaseType);
                                            if (baseDt != null)
                                            {
                                                string sMsg = string.Format("Use DetailedType to define SubItems or Array for the SubItem '{0}'", coeItem.GetObjectIndexString());
                                                this.WriteReport(sMsg, ReportType.Warning);

                                                // Element size is the array's BitSize divided by the
                                                // element count. Example: BitSize 48 with 3 elements
                                                // gives 16-bit elements "[0]" to "[2]" at offsets 0,
                                                // 16 and 32.
                                                int nLbound = arrayInfo.LBound.ParseHexDecStringToInt();
                                                int nElements = arrayInfo.Elements.ParseHexDecStringToInt();
                                                int nElementBitLen = 0;
                                                if (nElements > 0)
                                                {
                                                    nElementBitLen = dt.BitSize / nElements;
                                                }

                                                if (nElementBitLen > 0)
                                                {
                                                    CoEDisplayFormat cedf = TryGetDisplayFormat(baseDt);
                                                    Type valType = TryGetValueType(baseDt);
                                                    for (int i = 0; i < nElements; i++)
                                                    {
                                                        CoEDataItem subItem = new CoEDataItem(coeItem);
                                                        subItem.Name = string.Format("[{0}]", i);
                                                        subItem.BitSize = nElementBitLen;
                                                        subItem.BitOffs = i * nElementBitLen;
                                                        if (coeItem.Flags != null)
                                                        {
                                                            subItem.Flags = coeItem.Flags;
                                                        }
                                                        subItem.DataTypeStringInFile = dt.BaseType;
                                                        subItem.ValueType = valType; 

                                                        this.ImportCoEDataItemType(subItem, dictionaryType);
                                                        coeItem.Items.Add(subItem);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                string sMsg = string.Format("{0} ({1}): BaseType {2} can not be found.", coeItem.Name, coeItem.GetObjectIndexString(), dt.BaseType);
                                                this.WriteReport(sMsg, ReportType.Error);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        string sMsg = string.Format("{0} ({1}): DataType {2} with ArrayInfo should have BaseType", coeItem.Name, coeItem.GetObjectIndexString(), dt.BaseType);
                                        this.WriteReport(sMsg, ReportType.Error);
                                    }
                                }
                            }
                        }
                        else if (item is CalreTra.TcBaseData.SubItemType)
                        {
                            if (string.IsNullOrEmpty(dt.BaseType)) 
                            {
                                string sMsg = string.Format("Use DetailedType to define SubItems or Array for the SubItem '{0}'", coeItem.GetObjectIndexString());
                                this.WriteReport(sMsg, ReportType.Warning);

                                CoEDataItem subItem = new CoEDataItem(coeItem);
                                this.InitCoEDataItemWithSubItemType(subItem, (CalreTra.TcBaseData.SubItemType)item, dictionaryType);
                                coeItem.Items.Add(subItem);
                            }
                            else
                            {
                                string sMsg = string.Format("{0} ({1}): Datatype '{2}' with Subitems should not have BaseType '{3}'", coeItem.Name, coeItem.GetObjectIndexString(), dt.Name, dt.BaseType);
                                this.WriteReport(sMsg, ReportType.Error);
                            }
                        }
                    }
                }

                // Detailed-type processing runs after the DataType items, so it can add more items
                // and overwrite the ValueType set above.
                if (!string.IsNullOrEmpty(dt.DetailedType))
                {
                    this.ImportCoEDataItemDetailedType(coeItem, dictionaryType);
                }
            }
        }


        /// <summary>
        /// Adds the parameters of every configured slot module to paralist. Slot numbers count
        /// every entry of slotsManager.Slots, including entries without a module, so numbers match
        /// slot positions. Each slot is built in its own list and appended, so AddSlotObject's
        /// duplicate check sees only that slot, and an index can appear once per slot. Display
        /// units are then resolved over the whole list, which must hold only CoEData.
        /// </summary>
        internal void FillParameterList(SlotsManager slotsManager, ref List<ParaData> paralist, CultureInfo culture)
        {
            if (slotsManager != null)
            {
                int nSlotId = 0;
                foreach (DMSlotType dmSlot in slotsManager.Slots)
                {
                    if (dmSlot.ConfigSlot != null && dmSlot.ConfigSlot.Module != null)
                    {
                        CalreTra.TcBaseData.EtherCATSlaveSlotModuleType moduleType = dmSlot.ConfigSlot.Module;
                        List<ParaData> paralistInSlot = new List<ParaData>();
                        // The configured module's ident text is parsed as an unsigned number; 0
                        // adds nothing.
                        this.AddSlotParameters(ref paralistInSlot, nSlotId, moduleType.ModuleIdent.ParseHexDecStringToUint(), true);
                        paralist.AddRange(paralistInSlot);
                    }
                    // The counter increments outside the if, so an empty slot still takes its
                    // number.
                    nSlotId++;
                }

                foreach (CoEData coeData in paralist)
                {
                    this.SetOfflineDisplayUnit(coeData, paralist, culture);

                    foreach (CoEDataItem item in coeData.Items)
                    {
                        this.SetOfflineDisplayUnit(item, paralist, culture);
                    }
                }
            }
        }

        /// <summary>
        /// Works like the SlotsManager overload, but slot numbers and module idents come from the
        /// dictionary. slotsManager must be non-null for anything to happen. The dictionary's
        /// enumeration order decides the order in which slots are appended.
        /// </summary>
        internal void FillParameterList(SlotsManager slotsManager, ref List<ParaData> paralist, CultureInfo culture, Dictionary<int, uint> dictSlotNrModuleIdentPairDict)
        {
            if (slotsManager != null && dictSlotNrModuleIdentPairDict != null)
            {
                foreach (KeyValuePair<int, uint> kvp in dictSlotNrModuleIdentPairDict)
                {
                    int nSlotId = kvp.Key;
                    uint nModuleIdent = kvp.Value;
                    List<ParaData> paralistInSlot = new List<ParaData>();
                    this.AddSlotParameters(ref paralistInSlot, nSlotId, nModuleIdent, true);
                    paralist.AddRange(paralistInSlot);
                }

                foreach (CoEData coeData in paralist)
                {
                    this.SetOfflineDisplayUnit(coeData, paralist, culture);
                    foreach (CoEDataItem item in coeData.Items)
                    {
                        this.SetOfflineDisplayUnit(item, paralist, culture);
                    }
                }
            }
        }

        /// <summary>
        /// Builds one slot's parameters into paralistInSlot and resolves display units against that
        /// list alone. ExtUnit or Scaling references to entries outside paralistInSlot resolve to
        /// nothing here. UpdateDisplayUnits can redo them later with a fuller list.
        /// </summary>
        internal void FillParameterList(ref List<ParaData> paralistInSlot, int nSlot, uint nModuleIdent, CultureInfo culture)
        {
            this.AddSlotParameters(ref paralistInSlot, nSlot, nModuleIdent, true);
            foreach (CoEData coeData in paralistInSlot)
            {
                this.SetOfflineDisplayUnit(coeData, paralistInSlot, culture);

                foreach (CoEDataItem item in coeData.Items)
                {
                    this.SetOfflineDisplayUnit(item, paralistInSlot, culture);
                }
            }
        }
    }
}
