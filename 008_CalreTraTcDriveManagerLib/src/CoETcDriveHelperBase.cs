using Privalix.TcDriveCommon.Exceptions;
using CalreTra.TcBaseData;
using Privalix.TcDriveCommon;
using CalreTra.TcDriveManagerLib;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Base helper for CoE drives. Most members are internal or protected building blocks used by
    /// derived helpers. The public virtual members give defaults that a derived helper can
    /// override: watch log, device info, safety info and operation mode checks.
    /// </summary>
    public class CoETcDriveHelperBase : TcDriveHelperBase
    {
        /// <summary>
        /// Reference date for diagnostic timestamps. Message times are added to it as milliseconds,
        /// and UTC now is measured from it to find the drive's time offset.
        /// </summary>
        protected static readonly DateTime TwinCATDcStartDateTime = new DateTime(2000, 1, 1, 0, 0, 0);
        /// <summary>
        /// Milliseconds between UTC now, measured from the reference date, and the drive's reported
        /// time. CoEUpdateDiagManager computes it only while it is zero and sets it back to zero
        /// when the drive reports no time, so one measurement is reused across calls.
        /// </summary>
        private double localTimeOffset = 0;
        protected List<DMScopeChartWrapper> dmDriveScopeChartWrapperList = new List<DMScopeChartWrapper>();

        /// <summary>
        /// Hands the TwinCAT logic to the base class, which exposes it as TcLogic. Nearly every
        /// method below reads the current culture, the startup list or the device connection
        /// through it.
        /// </summary>
        public CoETcDriveHelperBase(TwinCATLogic tcLogic) : base(tcLogic)
        {
        }

        /// <summary>
        /// Tries to resume the database parameters from the given parameters.
        /// </summary>
        internal async Task<List<CalreTra.TcDriveBase.DSParameterType>> TryResumeDatabaseParameterFromParas(List<ParaData> _parameters, List<DataSheetMappingItem<CalreTra.TcDriveBase.DataNameType>> dsMappingItemlist, WhichValue whichValue)
        {
            // Any missing input gives null. An empty list instead means the inputs were present
            // but no mapped value could be read or converted.
            if (TcLogic != null && _parameters != null && dsMappingItemlist != null)
            {
                // The startup list is read only when whichValue is Startuplist; in that case the
                // value comes from the stored init command and not from the item itself.
                Startuplist startuplist = TcLogic.Startuplist;
                List<CalreTra.TcDriveBase.DSParameterType> dsParameterTypeList = new List<CalreTra.TcDriveBase.DSParameterType>();
                // First pass: scalar mappings, those with neither TableId nor ElementId. A mapping
                // with only one of the two set is taken by neither this pass nor the table pass
                // below.
                foreach (DataSheetMappingItem<CalreTra.TcDriveBase.DataNameType> mappingItem in dsMappingItemlist)
                {
                    // A ParaRef that is not a CoEMappingParaRef becomes null here, and
                    // LookupCoEDataItem then returns null, so that mapping is skipped without a
                    // report.
                    CoEMappingParaRef coeMappingItem = mappingItem.ParaRef as CoEMappingParaRef;
                    CoEDataItem coeDataItem = LookupCoEDataItem(_parameters, coeMappingItem);
                    // Read-only objects are left out of the motor datasheet. The feedback and
                    // brake resistor overloads below accept them.
                    if (coeDataItem != null && !coeDataItem.IsReadOnly)
                    {
                        if (!mappingItem.TableId.HasValue && !mappingItem.ElementId.HasValue)
                        {
                            // Numeric objects take the scaled double path and get a real64 entry.
                            // String objects are read as text and get a visibleString entry.
                            if (coeDataItem.ValueType != typeof(string))
                            {
                                // useScalingIfExist is true, so the value comes back in the item's
                                // scaled unit before GetDataBaseValue converts it to the datasheet
                                // value. A null from either step drops the mapping silently.
                                double? axValue = await TryGetDoubleFromPara(startuplist, coeDataItem, whichValue, TcLogic.CurrentCulture, true);
                                if (axValue != null)
                                {
                                    double? dbValue = mappingItem.GetDataBaseValue(axValue.Value);
                                    if (dbValue != null)
                                    {
                                        // The returned entry is filled in place. Its data type,
                                        // value and SI unit are overwritten by every scalar
                                        // mapping with this DataName that gets this far, so with
                                        // duplicates the last successful mapping wins.
                                        CalreTra.TcDriveBase.DSParameterType dspara = EnsureDSParameterWithData(dsParameterTypeList, mappingItem.DataName);
                                        dspara.Data.type = CalreTra.TcDriveBase.DataTypeType.real64;
                                        // Written with the invariant culture so the datasheet text
                                        // uses a dot separator, e.g. 1.5 and not 1,5, whatever
                                        // TcLogic.CurrentCulture is.
                                        dspara.Data.Value = dbValue.Value.ToString(CultureInfo.InvariantCulture);
                                        // The SI unit comes from the synchronous AC motor model's
                                        // default for this DataName, not from the CoE item's own
                                        // unit.
                                        CalreTra.TcDriveBase.UnitFraction unit = CalreTra.TcDriveBase.Models.SynchronAcMotorModel.GetDefaultParameterUnit(mappingItem.DataName);
                                        dspara.Data.unitSiNumerator = unit.Numerator;
                                        dspara.Data.unitSiDenominator = unit.Denominator;
                                    }
                                }
                            }
                            else
                            {
                                // TryGetTextFromPara uploads first when whichValue is ActValue and
                                // returns an empty string when nothing is found.
                                string lwValue = await TryGetTextFromPara(startuplist, coeDataItem, whichValue, TcLogic.CurrentCulture);
                                // An empty or null text creates no entry, so a blank string
                                // parameter does not appear in the datasheet.
                                if (!string.IsNullOrEmpty(lwValue))
                                {
                                    CalreTra.TcDriveBase.DSParameterType dspara = EnsureDSParameterWithData(dsParameterTypeList, mappingItem.DataName);
                                    dspara.Data.type = CalreTra.TcDriveBase.DataTypeType.visibleString;
                                    dspara.Data.Value = lwValue;
                                }
                            }
                        }
                    }
                }
                // search for data table items
                Dictionary<CalreTra.TcDriveBase.DataNameType, List<DataSheetMappingItem<CalreTra.TcDriveBase.DataNameType>>> dtDictionary = new Dictionary<CalreTra.TcDriveBase.DataNameType, List<DataSheetMappingItem<CalreTra.TcDriveBase.DataNameType>>>();
                // Second pass: table mappings are grouped by DataName, so all elements of one
                // characteristic end up in the same DSParameterType.
                foreach (DataSheetMappingItem<CalreTra.TcDriveBase.DataNameType> mappingItem in dsMappingItemlist)
                {
                    if (mappingItem.TableId.HasValue && mappingItem.ElementId.HasValue)
                    {
                        if (!dtDictionary.TryGetValue(mappingItem.DataName, out List<DataSheetMappingItem<CalreTra.TcDriveBase.DataNameType>> dtList))
                        {
                            dtList = new List<DataSheetMappingItem<CalreTra.TcDriveBase.DataNameType>>();
                            dtDictionary.Add(mappingItem.DataName, dtList);
                        }
                        dtList.Add(mappingItem);
                    }
                }
                // Each group becomes at most one table entry. The scalar entries from the first
                // pass are checked first by name.
                foreach (KeyValuePair<CalreTra.TcDriveBase.DataNameType, List<DataSheetMappingItem<CalreTra.TcDriveBase.DataNameType>>> pair in dtDictionary)
                {
                    // If a scalar entry with the same DataName already exists, it wins and the
                    // table mappings for that name are ignored.
                    CalreTra.TcDriveBase.DSParameterType dspara = dsParameterTypeList.FirstOrDefault(d => d.Name == pair.Key);
                    if (dspara == null)
                    {
                        List<DataSheetMappingItem<CalreTra.TcDriveBase.DataNameType>> mappingItems = pair.Value;
                        // Table dimensions come from the highest indices in the group. For
                        // example, mappings at (0,0), (0,3) and (1,3) give maxTableId 1 and
                        // maxElementId 3, so two tables of four elements each.
                        int maxTableId = 0;
                        int maxElementId = 0;
                        foreach (DataSheetMappingItem<CalreTra.TcDriveBase.DataNameType> mappingItem in mappingItems)
                        {
                            maxTableId = Math.Max(mappingItem.TableId.Value, maxTableId);
                            maxElementId = Math.Max(mappingItem.ElementId.Value, maxElementId);
                        }
                        int tableCount = maxTableId + 1;
                        int elementCount = maxElementId + 1;
                        dspara = new CalreTra.TcDriveBase.DSParameterType();
                        dspara.Name = pair.Key;
                        // Every table index up to the maximum is allocated even when no mapping
                        // points at it. Elements that are never set stay 0.0.
                        dspara.DataTable = new CalreTra.TcDriveBase.ParameterTypeDataTable[tableCount];
                        // Table 0 gets the X unit and every other table the Y unit of the motor
                        // model's default unit pair for this name.
                        CalreTra.TcDriveBase.UnitFractionPair dtUnits = CalreTra.TcDriveBase.Models.SynchronAcMotorModel.GetDefaultParameterTableUnits(dspara.Name);
                        for (int i = 0; i < tableCount; i++)
                        {
                            dspara.DataTable[i] = new CalreTra.TcDriveBase.ParameterTypeDataTable();
                            CalreTra.TcDriveBase.ParameterTypeDataTable dt = dspara.DataTable[i];
                            dt.type = CalreTra.TcDriveBase.DataTypeType.int81;
                            dt.item = new double[elementCount];
                            CalreTra.TcDriveBase.UnitFraction dtUnit = i == 0 ? dtUnits.X_Unit : dtUnits.Y_Unit;
                            dt.unitSiNumerator = dtUnit.Numerator;
                            dt.unitSiDenominator = dtUnit.Denominator;
                        }
                        // Counts elements that actually received a value. A table whose reads all
                        // failed is not added to the result.
                        int nSetCount = 0;
                        foreach (DataSheetMappingItem<CalreTra.TcDriveBase.DataNameType> mappingItem in mappingItems)
                        {
                            // Each element is resolved and read the same way as a scalar,
                            // including the read-only filter, which leaves a skipped element at
                            // 0.0.
                            CoEMappingParaRef coeMappingItem = mappingItem.ParaRef as CoEMappingParaRef;
                            CoEDataItem coeDataItem = LookupCoEDataItem(_parameters, coeMappingItem);
                            if (coeDataItem != null && !coeDataItem.IsReadOnly)
                            {
                                // The data table is initialized
                                CalreTra.TcDriveBase.ParameterTypeDataTable dataTable = dspara.DataTable[mappingItem.TableId.Value];
                                // This upload-and-read happens once per element, so a table of n
                                // elements costs n device reads when whichValue is ActValue.
                                double? axValue = await TryGetDoubleFromPara(startuplist, coeDataItem, whichValue, TcLogic.CurrentCulture, true);
                                if (axValue != null)
                                {
                                    double? dbValue = mappingItem.GetDataBaseValue(axValue.Value);
                                    if (dbValue != null)
                                    {
                                        // ElementId lies within the array because the array was
                                        // sized from the largest ElementId of this group. TableId
                                        // likewise lies within the DataTable array.
                                        dataTable.item[mappingItem.ElementId.Value] = dbValue.Value;
                                        nSetCount++;
                                    }
                                }
                            }
                        }
                        // Only tables with at least one value set are returned.
                        if (nSetCount > 0)
                        {
                            dsParameterTypeList.Add(dspara);
                        }
                    }
                }
                // The list holds the scalar entries first, then the table entries in dictionary
                // enumeration order.
                return dsParameterTypeList;
            }
            return null;
        }

        /// <summary>
        /// Tries to resume the database parameters from the given parameters.
        /// </summary>
        internal async Task<List<CalreTra.TcDriveBase.FeedbackParameterType>> TryResumeDatabaseParameterFromParas(bool isRotary, List<ParaData> _parameters, List<DataSheetMappingItem<CalreTra.TcDriveBase.FeedbackDataNameType>> dsMappingItemlist, WhichValue whichValue)
        {
            // Same two-pass scheme as the motor overload, with three differences: read-only
            // objects are included, only the first scalar per DataName that yields a value is
            // kept, and table elements are stored as invariant-culture strings.
            if (TcLogic != null && _parameters != null && dsMappingItemlist != null)
            {
                Startuplist startuplist = TcLogic.Startuplist;
                List<CalreTra.TcDriveBase.FeedbackParameterType> dsParameterTypeList = new List<CalreTra.TcDriveBase.FeedbackParameterType>();
                foreach (DataSheetMappingItem<CalreTra.TcDriveBase.FeedbackDataNameType> mappingItem in dsMappingItemlist)
                {
                    CoEMappingParaRef coeMappingItem = mappingItem.ParaRef as CoEMappingParaRef;
                    CoEDataItem coeDataItem = LookupCoEDataItem(_parameters, coeMappingItem);
                    // No IsReadOnly filter here, so values of read-only feedback objects also
                    // reach the datasheet.
                    if (coeDataItem != null)
                    {
                        if (!mappingItem.TableId.HasValue && !mappingItem.ElementId.HasValue)
                        {
                            // Once a DataName is in the list, later mappings with that name are
                            // skipped. A failed read adds nothing, so the next mapping with the
                            // same name still gets a chance.
                            CalreTra.TcDriveBase.FeedbackParameterType dspara = dsParameterTypeList.FirstOrDefault(d => d.Name == mappingItem.DataName);
                            if (dspara == null)
                            {
                                dspara = new CalreTra.TcDriveBase.FeedbackParameterType();
                                dspara.Name = mappingItem.DataName;
                                dspara.Data = new CalreTra.TcDriveBase.DataType();
                                // The data type is set before reading, so a numeric read that
                                // fails leaves Value null, and the check below drops the entry.
                                if (coeDataItem.ValueType != typeof(string))
                                {
                                    dspara.Data.type = CalreTra.TcDriveBase.DataTypeType.real64;
                                    // Scaled double read, then conversion to the datasheet value;
                                    // either step can return null.
                                    double? axValue = await TryGetDoubleFromPara(startuplist, coeDataItem, whichValue, TcLogic.CurrentCulture, true);
                                    if (axValue != null)
                                    {
                                        double? dbValue = mappingItem.GetDataBaseValue(axValue.Value);
                                        if (dbValue != null)
                                        {
                                            dspara.Data.Value = dbValue.Value.ToString(CultureInfo.InvariantCulture);
                                            // FeedbackModel picks the default SI unit by name and
                                            // by rotary or linear feedback. This is the only use
                                            // of isRotary.
                                            CalreTra.TcDriveBase.UnitFraction unit = CalreTra.TcDriveBase.Models.FeedbackModel.GetDefaultParameterUnit(mappingItem.DataName, isRotary);
                                            dspara.Data.unitSiNumerator = unit.Numerator;
                                            dspara.Data.unitSiDenominator = unit.Denominator;
                                        }
                                    }
                                }
                                else
                                {
                                    dspara.Data.type = CalreTra.TcDriveBase.DataTypeType.visibleString;
                                    // For text, whatever TryGetTextFromPara returns becomes the
                                    // value, including an empty string, which the check below
                                    // filters out.
                                    dspara.Data.Value = await TryGetTextFromPara(startuplist, coeDataItem, whichValue, TcLogic.CurrentCulture);
                                }
                                // This one check covers both branches: only entries with a
                                // non-empty Value are kept.
                                if (!string.IsNullOrEmpty(dspara.Data.Value))
                                {
                                    dsParameterTypeList.Add(dspara);
                                }
                            }
                        }
                    }
                }
                // search data table items
                Dictionary<CalreTra.TcDriveBase.FeedbackDataNameType, List<DataSheetMappingItem<CalreTra.TcDriveBase.FeedbackDataNameType>>> dtDictionary = new Dictionary<CalreTra.TcDriveBase.FeedbackDataNameType, List<DataSheetMappingItem<CalreTra.TcDriveBase.FeedbackDataNameType>>>();
                // Table mappings are grouped by DataName exactly as in the motor overload.
                foreach (DataSheetMappingItem<CalreTra.TcDriveBase.FeedbackDataNameType> mappingItem in dsMappingItemlist)
                {
                    if (mappingItem.TableId.HasValue && mappingItem.ElementId.HasValue)
                    {
                        if (!dtDictionary.TryGetValue(mappingItem.DataName, out List<DataSheetMappingItem<CalreTra.TcDriveBase.FeedbackDataNameType>> dtList))
                        {
                            dtList = new List<DataSheetMappingItem<CalreTra.TcDriveBase.FeedbackDataNameType>>();
                            dtDictionary.Add(mappingItem.DataName, dtList);
                        }
                        dtList.Add(mappingItem);
                    }
                }
                foreach (KeyValuePair<CalreTra.TcDriveBase.FeedbackDataNameType, List<DataSheetMappingItem<CalreTra.TcDriveBase.FeedbackDataNameType>>> pair in dtDictionary)
                {
                    // Table mappings for a name already present as a scalar are dropped.
                    CalreTra.TcDriveBase.FeedbackParameterType dspara = dsParameterTypeList.FirstOrDefault(d => d.Name == pair.Key);
                    if (dspara == null)
                    {
                        List<DataSheetMappingItem<CalreTra.TcDriveBase.FeedbackDataNameType>> mappingItems = pair.Value;
                        int maxTableId = 0;
                        int maxElementId = 0;
                        foreach (DataSheetMappingItem<CalreTra.TcDriveBase.FeedbackDataNameType> mappingItem in mappingItems)
                        {
                            maxTableId = Math.Max(mappingItem.TableId.Value, maxTableId);
                            maxElementId = Math.Max(mappingItem.ElementId.Value, maxElementId);
                        }
                        // Sizes follow the same rule as the motor tables, e.g. a largest TableId
                        // of 1 and ElementId of 5 give two tables of six elements; elements never
                        // set stay null.
                        int tableCount = maxTableId + 1;
                        int elementCount = maxElementId + 1;
                        dspara = new CalreTra.TcDriveBase.FeedbackParameterType();
                        dspara.Name = pair.Key;
                        // Unlike the motor tables, these tables carry no SI units.
                        dspara.DataTable = new CalreTra.TcDriveBase.DataTableType[tableCount];
                        for (int i = 0; i < tableCount; i++)
                        {
                            dspara.DataTable[i] = new CalreTra.TcDriveBase.DataTableType();
                            CalreTra.TcDriveBase.DataTableType dt = dspara.DataTable[i];
                            dt.type = CalreTra.TcDriveBase.DataTypeType.int81;
                            dt.item = new string[elementCount];
                        }
                        int nSetCount = 0;
                        foreach (DataSheetMappingItem<CalreTra.TcDriveBase.FeedbackDataNameType> mappingItem in mappingItems)
                        {
                            CoEMappingParaRef coeMappingItem = mappingItem.ParaRef as CoEMappingParaRef;
                            // Read-only items are included here as well, matching the scalar pass
                            // of this overload.
                            CoEDataItem coeDataItem = LookupCoEDataItem(_parameters, coeMappingItem);
                            if (coeDataItem != null)
                            {
                                // The data table is initialized
                                CalreTra.TcDriveBase.DataTableType dataTable = dspara.DataTable[mappingItem.TableId.Value];
                                double? axValue = await TryGetDoubleFromPara(startuplist, coeDataItem, whichValue, TcLogic.CurrentCulture, true);
                                if (axValue != null)
                                {
                                    double? dbValue = mappingItem.GetDataBaseValue(axValue.Value);
                                    if (dbValue != null)
                                    {
                                        // Stored as invariant-culture text because DataTableType
                                        // items are strings.
                                        dataTable.item[mappingItem.ElementId.Value] = dbValue.Value.ToString(CultureInfo.InvariantCulture);
                                        nSetCount++;
                                    }
                                }
                            }
                        }
                        // A table is returned only when at least one element was set.
                        if (nSetCount > 0)
                        {
                            dsParameterTypeList.Add(dspara);
                        }
                    }
                }
                return dsParameterTypeList;
            }
            return null;
        }


        /// <summary>
        /// Tries to resume the database parameters from the given parameters.
        /// </summary>
        internal async Task<List<CalreTra.TcDriveBase.BrakeResistanceParameterType>> TryResumeDatabaseParameterFromParas(List<ParaData> _parameters, List<DataSheetMappingItem<CalreTra.TcDriveBase.BrakeResistanceDataNameType>> dsMappingItemlist, WhichValue whichValue)
        {
            // Mirrors the feedback overload, with the SI unit taken from BrakeResistanceModel and
            // no rotary flag. Read-only objects are included, and null is returned for missing
            // inputs.
            if (TcLogic != null && _parameters != null && dsMappingItemlist != null)
            {
                Startuplist startuplist = TcLogic.Startuplist;
                List<CalreTra.TcDriveBase.BrakeResistanceParameterType> dsParameterTypeList = new List<CalreTra.TcDriveBase.BrakeResistanceParameterType>();
                foreach (DataSheetMappingItem<CalreTra.TcDriveBase.BrakeResistanceDataNameType> mappingItem in dsMappingItemlist)
                {
                    CoEMappingParaRef coeMappingItem = mappingItem.ParaRef as CoEMappingParaRef;
                    CoEDataItem coeDataItem = LookupCoEDataItem(_parameters, coeMappingItem);
                    // No read-only filter, as in the feedback overload.
                    if (coeDataItem != null)
                    {
                        if (!mappingItem.TableId.HasValue && !mappingItem.ElementId.HasValue)
                        {
                            // The first mapping per DataName that yields a non-empty value wins;
                            // later duplicates are skipped.
                            CalreTra.TcDriveBase.BrakeResistanceParameterType dspara = dsParameterTypeList.FirstOrDefault(d => d.Name == mappingItem.DataName);
                            if (dspara == null)
                            {
                                dspara = new CalreTra.TcDriveBase.BrakeResistanceParameterType();
                                dspara.Name = mappingItem.DataName;
                                dspara.Data = new CalreTra.TcDriveBase.DataType();
                                // Numeric items become real64 with a unit, string items
                                // visibleString without one.
                                if (coeDataItem.ValueType != typeof(string))
                                {
                                    dspara.Data.type = CalreTra.TcDriveBase.DataTypeType.real64;
                                    double? axValue = await TryGetDoubleFromPara(startuplist, coeDataItem, whichValue, TcLogic.CurrentCulture, true);
                                    if (axValue != null)
                                    {
                                        double? dbValue = mappingItem.GetDataBaseValue(axValue.Value);
                                        if (dbValue != null)
                                        {
                                            dspara.Data.Value = dbValue.Value.ToString(CultureInfo.InvariantCulture);
                                            // The default unit for brake resistor parameters
                                            // depends only on the DataName.
                                            CalreTra.TcDriveBase.UnitFraction unit = CalreTra.TcDriveBase.Models.BrakeResistanceModel.GetDefaultParameterUnit(mappingItem.DataName);
                                            dspara.Data.unitSiNumerator = unit.Numerator;
                                            dspara.Data.unitSiDenominator = unit.Denominator;
                                        }
                                    }
                                }
                                else
                                {
                                    dspara.Data.type = CalreTra.TcDriveBase.DataTypeType.visibleString;
                                    dspara.Data.Value = await TryGetTextFromPara(startuplist, coeDataItem, whichValue, TcLogic.CurrentCulture);
                                }
                                // A failed numeric read leaves Value null and a blank text is
                                // empty; neither is added.
                                if (!string.IsNullOrEmpty(dspara.Data.Value))
                                {
                                    dsParameterTypeList.Add(dspara);
                                }
                            }
                        }
                    }
                }
                // search data table items
                Dictionary<CalreTra.TcDriveBase.BrakeResistanceDataNameType, List<DataSheetMappingItem<CalreTra.TcDriveBase.BrakeResistanceDataNameType>>> dtDictionary = new Dictionary<CalreTra.TcDriveBase.BrakeResistanceDataNameType, List<DataSheetMappingItem<CalreTra.TcDriveBase.BrakeResistanceDataNameType>>>();
                foreach (DataSheetMappingItem<CalreTra.TcDriveBase.BrakeResistanceDataNameType> mappingItem in dsMappingItemlist)
                {
                    // Table mappings need both TableId and ElementId; they are grouped per
                    // DataName.
                    if (mappingItem.TableId.HasValue && mappingItem.ElementId.HasValue)
                    {
                        if (!dtDictionary.TryGetValue(mappingItem.DataName, out List<DataSheetMappingItem<CalreTra.TcDriveBase.BrakeResistanceDataNameType>> dtList))
                        {
                            dtList = new List<DataSheetMappingItem<CalreTra.TcDriveBase.BrakeResistanceDataNameType>>();
                            dtDictionary.Add(mappingItem.DataName, dtList);
                        }
                        dtList.Add(mappingItem);
                    }
                }
                foreach (KeyValuePair<CalreTra.TcDriveBase.BrakeResistanceDataNameType, List<DataSheetMappingItem<CalreTra.TcDriveBase.BrakeResistanceDataNameType>>> pair in dtDictionary)
                {
                    // A scalar entry with the same name takes precedence over the table.
                    CalreTra.TcDriveBase.BrakeResistanceParameterType dspara = dsParameterTypeList.FirstOrDefault(d => d.Name == pair.Key);
                    if (dspara == null)
                    {
                        List<DataSheetMappingItem<CalreTra.TcDriveBase.BrakeResistanceDataNameType>> mappingItems = pair.Value;
                        int maxTableId = 0;
                        int maxElementId = 0;
                        foreach (DataSheetMappingItem<CalreTra.TcDriveBase.BrakeResistanceDataNameType> mappingItem in mappingItems)
                        {
                            maxTableId = Math.Max(mappingItem.TableId.Value, maxTableId);
                            maxElementId = Math.Max(mappingItem.ElementId.Value, maxElementId);
                        }
                        // One table per index from 0 to the largest TableId, each as long as the
                        // largest ElementId plus one.
                        int tableCount = maxTableId + 1;
                        int elementCount = maxElementId + 1;
                        dspara = new CalreTra.TcDriveBase.BrakeResistanceParameterType();
                        dspara.Name = pair.Key;
                        dspara.DataTable = new CalreTra.TcDriveBase.DataTableType[tableCount];
                        for (int i = 0; i < tableCount; i++)
                        {
                            dspara.DataTable[i] = new CalreTra.TcDriveBase.DataTableType();
                            CalreTra.TcDriveBase.DataTableType dt = dspara.DataTable[i];
                            dt.type = CalreTra.TcDriveBase.DataTypeType.int81;
                            dt.item = new string[elementCount];
                        }
                        int nSetCount = 0;
                        foreach (DataSheetMappingItem<CalreTra.TcDriveBase.BrakeResistanceDataNameType> mappingItem in mappingItems)
                        {
                            CoEMappingParaRef coeMappingItem = mappingItem.ParaRef as CoEMappingParaRef;
                            CoEDataItem coeDataItem = LookupCoEDataItem(_parameters, coeMappingItem);
                            // Every item that exists is read, read-only or not.
                            if (coeDataItem != null)
                            {
                                // The data table is initialized
                                CalreTra.TcDriveBase.DataTableType dataTable = dspara.DataTable[mappingItem.TableId.Value];
                                double? axValue = await TryGetDoubleFromPara(startuplist, coeDataItem, whichValue, TcLogic.CurrentCulture, true);
                                if (axValue != null)
                                {
                                    double? dbValue = mappingItem.GetDataBaseValue(axValue.Value);
                                    if (dbValue != null)
                                    {
                                        // Invariant-culture text, so the datasheet does not depend
                                        // on the user's culture.
                                        dataTable.item[mappingItem.ElementId.Value] = dbValue.Value.ToString(CultureInfo.InvariantCulture);
                                        nSetCount++;
                                    }
                                }
                            }
                        }
                        // Empty tables are not returned.
                        if (nSetCount > 0)
                        {
                            dsParameterTypeList.Add(dspara);
                        }
                    }
                }
                return dsParameterTypeList;
            }
            return null;
        }

        /// <summary>
        /// Resolves a mapping reference to a live item of _parameters by its Index and SubIndex. A
        /// null reference, including one whose ParaRef was not a CoEMappingParaRef, gives null.
        /// </summary>
        internal CoEDataItem LookupCoEDataItem(List<ParaData> _parameters, CoEMappingParaRef coeMappingItem)
        {
            if (coeMappingItem != null)
            {
                return LookupCoEDataItem(_parameters, coeMappingItem.Index, coeMappingItem.SubIndex);
            }
            return null;
        }

        /// <summary>
        /// Searches the top-level objects for the index, then their subitems for the subindex. An
        /// object without subitems counts as its own subindex 0, so (0x1008, 0) returns the object
        /// itself. An object with subitems matches only through a subitem whose SubIndex equals the
        /// request.
        /// </summary>
        internal CoEDataItem LookupCoEDataItem(List<ParaData> _parameters, int nIndex, int nSubIndex)
        {
            // Every entry of _parameters is cast to CoEData inside the predicate, so the list is
            // expected to hold only CoE objects. Only the first object with the index is searched.
            CoEData coeData = _parameters.FirstOrDefault(p => ((CoEData)p).Index == nIndex) as CoEData;
            if (coeData != null)
            {
                if (coeData.Items.Count == 0 && nSubIndex == 0)
                {
                    return coeData;
                }
                // First subitem with the requested SubIndex. When none matches, the result is
                // null, never the parent object.
                CoEDataItem coeDataItem = coeData.Items.FirstOrDefault(p => ((CoEDataItem)p).SubIndex == nSubIndex) as CoEDataItem;
                if (coeDataItem != null)
                {
                    return coeDataItem;
                }
            }
            return null;
        }

        /// <summary>
        /// Builds a standalone init command for the item's value. For Startuplist it copies the
        /// command already stored for the item; for any other whichValue it encodes that value
        /// afresh. Returns null for a null item or when no stored command exists.
        /// </summary>
        internal EthernCATSlaveMailboxCoEInitCmd NewCoEInitCmd(Startuplist startuplist, CoEDataItem coedataitem, WhichValue whichValue)
        {
            EthernCATSlaveMailboxCoEInitCmd coeInitCmd = null;
            if (coedataitem != null)
            {
                if (whichValue == WhichValue.Startuplist)
                {
                    int nIndex = coedataitem.Index;
                    // A null SubIndex marks a top-level object, so the stored command is matched
                    // on index alone and the first such command is taken.
                    int? nSubIndex = coedataitem.SubIndex;
                    EthernCATSlaveMailboxCoEInitCmd initCmd = null;
                    if (nSubIndex != null)
                    {
                        // Index and SubIndex of stored commands are strings. Empty ones never
                        // match; the rest are compared after ParseHexDecStringToInt.
                        initCmd = startuplist.CoEInitCmdList.FirstOrDefault(c => !string.IsNullOrEmpty(c.Index) && c.Index.ParseHexDecStringToInt() == nIndex &&
                                                                                     !string.IsNullOrEmpty(c.SubIndex) && c.SubIndex.ParseHexDecStringToInt() == nSubIndex);
                    }
                    else
                    {
                        initCmd = startuplist.CoEInitCmdList.FirstOrDefault(c => !string.IsNullOrEmpty(c.Index) && c.Index.ParseHexDecStringToInt() == nIndex);
                    }
                    if (initCmd != null)
                    {
                        // A clone is returned, so the caller can add it to another list without
                        // sharing the instance the startup list holds.
                        coeInitCmd = initCmd.Clone();
                    }
                }
                else
                {
                    // A whole object is written at subindex 0 with
                    // GetStartuplistBinaryArrFromValue. A subitem keeps its own subindex and is
                    // encoded with GetBinaryArrFromValue.
                    if (coedataitem is CoEData)
                    {
                        CoEData coeData = (CoEData)coedataitem;
                        coeInitCmd = new EthernCATSlaveMailboxCoEInitCmd();
                        // The index is written with int.ToString, so it is decimal text, e.g. 8200
                        // and not 0x2008.
                        coeInitCmd.Index = coeData.Index.ToString();
                        coeInitCmd.SubIndex = "0";
                        coeInitCmd.CompleteAccess = false;
                        coeInitCmd.Comment = coedataitem.Name;
                        coeInitCmd.Data = new CalreTra.TcBaseData.DeviceTypeMailboxCoEInitCmdData();
                        coeInitCmd.Data.Value = coeData.GetStartuplistBinaryArrFromValue(whichValue);
                    }
                    else
                    {
                        coeInitCmd = new EthernCATSlaveMailboxCoEInitCmd();
                        coeInitCmd.Index = coedataitem.Index.ToString();
                        coeInitCmd.SubIndex = coedataitem.SubIndex.ToString();
                        coeInitCmd.CompleteAccess = false;
                        // The comment joins the parent object's name and the subitem's name with "
                        // / ", e.g. "Motor settings / Rated current".
                        coeInitCmd.Comment = ((CoEData)coedataitem.GetTopPara()).Name + " / " + coedataitem.Name;
                        coeInitCmd.Data = new CalreTra.TcBaseData.DeviceTypeMailboxCoEInitCmdData();
                        coeInitCmd.Data.Value = coedataitem.GetBinaryArrFromValue(whichValue);
                    }
                }
            }
            return coeInitCmd;
        }

        /// <summary>
        /// Restores default values for the parameters listed in a calculation's init commands and
        /// removes their startup commands; the calculation's own list is left as it is. Returns how
        /// many startup commands were actually removed.
        /// </summary>
        internal int ResetDMCalcCoE(IDriveTree drvTree, DMCalcCoE dMCalcCoE, Startuplist startuplist, List<ParaData> _parameters)
        {
            int nCount = 0;
            foreach (EthernCATSlaveMailboxCoEInitCmd initCmd in dMCalcCoE.InitCmds)
            {
                // The calc commands store index and subindex as strings, so they are parsed before
                // the lookup. Commands whose parameter is not found are skipped.
                int nIndex = initCmd.Index.ParseHexDecStringToInt();
                int nSubIndex = initCmd.SubIndex.ParseHexDecStringToInt();
                CoEDataItem coedataitem = LookupCoEDataItem(_parameters, nIndex, nSubIndex);
                if (coedataitem != null)
                {
                    // A parameter is restored when it has no slot group, belongs to group 0, or on
                    // an inverter channel belongs to that channel's group, which is ChnId + 1. For
                    // example, ChnId 1 restores group 2 and leaves group 1 alone.
                    bool bRestore = !coedataitem.SlotGroupId.HasValue;
                    if (!bRestore)
                    {
                        bRestore = coedataitem.SlotGroupId.Value == 0;
                        if (!bRestore && drvTree is DMInverterChannelType)
                        {
                            bRestore = coedataitem.SlotGroupId.Value == ((DMInverterChannelType)drvTree).ChnId + 1;
                        }
                    }
                    if (bRestore)
                    {
                        // The default value is copied into SetValue as raw bytes, so no unit
                        // conversion or culture is involved. An item without default bytes is left
                        // untouched.
                        byte[] oldbytes = coedataitem.GetBinaryArrFromValue(WhichValue.DefaultValue);
                        if (oldbytes != null)
                        {
                            coedataitem.SetValueFromBinaryArr(WhichValue.SetValue, oldbytes, 0);
                            // Only removals that found a command are counted, so a parameter that
                            // had no startup command adds nothing to the total.
                            if (startuplist.RemoveCoEInitCmd(coedataitem) != null)
                            {
                                nCount++;
                            }
                        }
                    }
                }
            }
            return nCount;
        }

        /// <summary>
        /// Parses displayValue in TcLogic.CurrentCulture into the item's SetValue, then writes the
        /// matching startup command and mirrors it into calcCoE. Returns true only when the startup
        /// list reports it created or updated a command. The calc copy is made whenever
        /// EnsureCoEInitCmd returns a result, whatever it reports.
        /// </summary>
        internal bool SetValueInStartuplistAndDMCalcCoE(DMCalcCoE calcCoE, Startuplist startuplist, List<ParaData> _parameters, int nIndex, int nSubIndex, string displayValue)
        {
            bool bRet = false;
            CoEDataItem coed = LookupCoEDataItem(_parameters, nIndex, nSubIndex);
            // A missing, read-only or unparsable item stops here with false, and nothing is
            // written.
            if (coed != null && !coed.IsReadOnly && coed.SetDisplayValue(WhichValue.SetValue, displayValue, TcLogic.CurrentCulture, true))
            {
                Tuple<EthernCATSlaveMailboxCoEInitCmd, Startuplist.EnsureInitCmdRet> t = startuplist.EnsureCoEInitCmd(coed);
                if (t != null)
                {
                    // Any other EnsureInitCmdRet value still gives a tuple, but the method then
                    // returns false.
                    bRet = t.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || t.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted;
                    EnsureCopiedInitCmdInCalCoE(calcCoE, t.Item1);
                }
            }
            return bRet;
        }

        /// <summary>
        /// Keeps calcCoE's list in step with one startup command, matching on parsed index and
        /// subindex. A new entry is added as a clone; an existing one keeps its instance, and
        /// CopyTo only overwrites its contents.
        /// </summary>
        internal void EnsureCopiedInitCmdInCalCoE(DMCalcCoE calcCoE, EthernCATSlaveMailboxCoEInitCmd coeInitCmd)
        {
            if (calcCoE != null && coeInitCmd != null)
            {
                EthernCATSlaveMailboxCoEInitCmd calcCoeInitCmd = calcCoE.InitCmds.FirstOrDefault(p => (p.Index.ParseHexDecStringToInt() == coeInitCmd.Index.ParseHexDecStringToInt() && p.SubIndex.ParseHexDecStringToInt() == coeInitCmd.SubIndex.ParseHexDecStringToInt()));
                if (calcCoeInitCmd == null)
                {
                    calcCoE.InitCmds.Add(coeInitCmd.Clone());
                }
                else
                {
                    coeInitCmd.CopyTo(calcCoeInitCmd);
                }
            }
        }

        /// <summary>
        /// Removes only the first calc command with the same parsed index and subindex. The startup
        /// list is not touched; null arguments do nothing.
        /// </summary>
        internal void RemoveCopiedInitCmdInCalCoE(DMCalcCoE calcCoE, EthernCATSlaveMailboxCoEInitCmd coeInitCmd)
        {
            if (calcCoE != null && coeInitCmd != null)
            {
                EthernCATSlaveMailboxCoEInitCmd calcCoeInitCmd = calcCoE.InitCmds.FirstOrDefault(p => (p.Index.ParseHexDecStringToInt() == coeInitCmd.Index.ParseHexDecStringToInt() && p.SubIndex.ParseHexDecStringToInt() == coeInitCmd.SubIndex.ParseHexDecStringToInt()));
                if (calcCoeInitCmd != null)
                {
                    calcCoE.InitCmds.Remove(calcCoeInitCmd);
                }
            }
        }

        /// <summary>
        /// Fills in the motor's temperature sensor characteristic table when it is missing or holds
        /// no data, based on the sensor kind stored in the TempSensor scalar. A table that already
        /// has data is left alone.
        /// </summary>
        internal void CheckAndModifyTemperatureSensorSettings(DMInverterChannelTypeBlock workBlock)
        {
            CalreTra.TcDriveBase.DSParameterType tempSensorTable = workBlock.Motor.DatabaseParameters.FirstOrDefault(p => (p.Name == CalreTra.TcDriveBase.DataNameType.TempSensorCharacteristic));
            if (tempSensorTable == null || DMUtil.IsDataEmpty(tempSensorTable))
            {
                CalreTra.TcDriveBase.DSParameterType tempSensorType = workBlock.Motor.DatabaseParameters.FirstOrDefault(p => p.Name == CalreTra.TcDriveBase.DataNameType.TempSensor);
                // Without a TempSensor scalar carrying text, nothing can be derived and the method
                // ends.
                if (tempSensorType != null && tempSensorType.Data != null && !string.IsNullOrEmpty(tempSensorType.Data.Value))
                {
                    double tsKind = 0;
                    // The kind is stored as invariant text, as the TryResume methods write it, so
                    // it is parsed the same way.
                    if (double.TryParse(tempSensorType.Data.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out tsKind))
                    {
                        // The kind is split into bytes after truncation to int: the high byte
                        // selects the unit type and the low byte the sensor type. For example,
                        // 0x0203 gives unit type 2 and sensor type 3.
                        CalreTra.TcDriveBase.TempSensorUnitType unitType = (CalreTra.TcDriveBase.TempSensorUnitType)(((int)tsKind & 0xFF00) >> 8);
                        TempSensorTypeEnum tsTypeEnum = (TempSensorTypeEnum)((int)tsKind & 0xFF);
                        // A missing table is created only for a real-device unit type, and added
                        // only if the default table has data. Any other kind without a table
                        // changes nothing.
                        if (tempSensorTable == null && unitType == CalreTra.TcDriveBase.TempSensorUnitType.RealDevice)
                        {
                            tempSensorTable = DMUtil.GetDefaultTempSensorRTDSParameterType(tsTypeEnum);
                            if (tempSensorTable != null && !DMUtil.IsDataEmpty(tempSensorTable))
                            {
                                workBlock.Motor.DatabaseParameters.Add(tempSensorTable);
                            }
                        }
                        else if (tempSensorTable != null)
                        {
                            // An existing but empty table gets default temperature and calibration
                            // arrays in its tables 0 and 1, and the sensor kind is overwritten.
                            // When no defaults exist for the sensor type, nothing changes.
                            double[] tempValue = null, calValue = null;
                            if (DMUtil.GetDefautlMotorTempSensorRTValues(tsTypeEnum, ref tempValue, ref calValue))
                            {
                                tempSensorTable.DataTable[0].item = tempValue;
                                tempSensorTable.DataTable[1].item = calValue;
                                tempSensorType.Data.Value = (1).ToString(); // Tempsensor is not 0.
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies motor datasheet values to the CoE items through
        /// GetMappedParaDataListWithMotorDatasheet, then writes a startup command for each item
        /// that accepted a value. Any exception, from the helper or the startup list, is swallowed;
        /// the only trace is the reports the helper wrote.
        /// </summary>
        protected void MappingParaDataWithMotorDatasheet(List<ParaData> _parameters, Startuplist startuplist, List<CalreTra.TcDriveBase.DSParameterType> databaseParameters, MotorDataSheetMapping dsMapping)
        {
            try
            {
                if (startuplist != null && dsMapping != null)
                {
                    List<ParaData> paraDataList = GetMappedParaDataListWithMotorDatasheet(_parameters, databaseParameters, dsMapping.Items);
                    foreach (ParaData item in paraDataList)
                    {
                        // The cast holds because the helper adds only CoEDataItem objects to its
                        // result.
                        startuplist.EnsureCoEInitCmd((CoEDataItem)item);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Brake resistor version of the datasheet-to-parameter mapping, with the conversion
        /// inline. For each writable mapped item it converts the datasheet scalar or table element
        /// with GetParaValue, sets it as SetValue and writes a startup command at once. Failures
        /// for one item are reported and the loop goes on; anything thrown outside them is
        /// swallowed.
        /// </summary>
        protected void MappingParaWithBrakeResistorDatasheet(List<ParaData> _parameters, Startuplist startuplist, List<CalreTra.TcDriveBase.BrakeResistanceParameterType> databaseParameters, BrakeResistorDataSheetMapping dsMapping)
        {
            try
            {
                if (startuplist != null && dsMapping != null && TcLogic != null)
                {
                    // Mapping items are processed in list order, so when two items write the same
                    // parameter, the later one leaves its value.
                    foreach (DataSheetMappingItem<CalreTra.TcDriveBase.BrakeResistanceDataNameType> mappingItem in dsMapping.Items)
                    {
                        CoEMappingParaRef coeMappingItem = mappingItem.ParaRef as CoEMappingParaRef;
                        CoEDataItem coeDataItem = LookupCoEDataItem(_parameters, coeMappingItem);
                        if (coeDataItem != null && !coeDataItem.IsReadOnly)
                        {
                            // Only the first datasheet parameter with the mapped name is used.
                            CalreTra.TcDriveBase.BrakeResistanceParameterType dbPara = databaseParameters.FirstOrDefault(p => (p.Name == mappingItem.DataName));
                            if (dbPara != null)
                            {
                                if (dbPara.Data != null)
                                {
                                    try
                                    {
                                        // Starts from the raw datasheet text. Numeric items
                                        // replace it with the converted value formatted in
                                        // TcLogic.CurrentCulture, the culture SetDisplayValue
                                        // parses with. If conversion gives null, the raw invariant
                                        // text is passed on.
                                        string dbDataValue = dbPara.Data.Value;
                                        if (coeDataItem.ValueType != typeof(string))
                                        {
                                            double? parValue = mappingItem.GetParaValue(DMUtil.GetDoubleValue(dbPara.Data));
                                            if (parValue != null)
                                            {
                                                dbDataValue = parValue.Value.ToString(TcLogic.CurrentCulture);
                                            }
                                        }
                                        // On success the value is persisted as a startup command.
                                        // On failure an error naming the object, its path and the
                                        // datasheet value is reported, and nothing is written.
                                        if (coeDataItem.SetDisplayValue(WhichValue.SetValue, dbDataValue, TcLogic.CurrentCulture, false, true))
                                        {
                                            startuplist.EnsureCoEInitCmd(coeDataItem);
                                        }
                                        else
                                        {
                                            WriteReport(string.Format("Failed to set '{0}({1})' with '{2}' of '{3}'", coeDataItem.GetObjectIndexString(), coeDataItem.GetDisplayPath(TcLogic.CurrentCulture), dbPara.Data.Value, dbPara.Name), ReportType.Error);
                                        }
                                    }
                                    catch (BaseException exc)
                                    {
                                        // BaseException brings its own message, which is appended
                                        // to the report. Other exceptions are reported without
                                        // detail.
                                        WriteReport(string.Format("Failed to set '{0}({1})' with '{2}' of '{3}': {4}", coeDataItem.GetObjectIndexString(), coeDataItem.GetDisplayPath(TcLogic.CurrentCulture), dbPara.Data.Value, dbPara.Name, exc.OwnMessage), ReportType.Error, null, true);
                                    }
                                    catch
                                    {
                                        WriteReport(string.Format("Failed to set '{0}({1})' with '{2}' of '{3}'", coeDataItem.GetObjectIndexString(), coeDataItem.GetDisplayPath(TcLogic.CurrentCulture), dbPara.Data.Value, dbPara.Name), ReportType.Error);
                                    }
                                }
                                else if (dbPara.DataTable != null)
                                {
                                    // Data Table Type
                                    if (mappingItem.TableId.HasValue && mappingItem.TableId.Value < dbPara.DataTable.Length)
                                    {
                                        // Table elements are used only when both TableId and
                                        // ElementId fall inside the datasheet arrays. Out-of-range
                                        // mappings are skipped without a report.
                                        CalreTra.TcDriveBase.DataTableType dataTable = dbPara.DataTable[mappingItem.TableId.Value];
                                        if (dataTable.item != null)
                                        {
                                            if (mappingItem.ElementId.HasValue && mappingItem.ElementId.Value < dataTable.item.Length)
                                            {
                                                // DMUtil.GetDoubleValue reads the element and
                                                // GetParaValue converts it; a null result skips the
                                                // item silently.
                                                double? dbDataValue = mappingItem.GetParaValue(DMUtil.GetDoubleValue(dataTable, mappingItem.ElementId.Value));
                                                if (dbDataValue != null)
                                                {
                                                    // Formatted in the current culture because
                                                    // SetDisplayValue parses it back in that culture.
                                                    string strValue = dbDataValue.Value.ToString(TcLogic.CurrentCulture);
                                                    try
                                                    {
                                                        if (coeDataItem.SetDisplayValue(WhichValue.SetValue, strValue, TcLogic.CurrentCulture, false, true))
                                                        {
                                                            startuplist.EnsureCoEInitCmd(coeDataItem);
                                                        }
                                                        else
                                                        {
                                                            WriteReport(string.Format("Failed to set '{0}({1})' with '{2}' of '{3}'", coeDataItem.GetObjectIndexString(), coeDataItem.GetDisplayPath(TcLogic.CurrentCulture), strValue, dbPara.Name), ReportType.Error);
                                                        }
                                                    }
                                                    catch (BaseException exc)
                                                    {
                                                        WriteReport(string.Format("Failed to set '{0}({1})' with '{2}' of '{3}': {4}", coeDataItem.GetObjectIndexString(), coeDataItem.GetDisplayPath(TcLogic.CurrentCulture), strValue, dbPara.Name, exc.OwnMessage), ReportType.Error, null, true);
                                                    }
                                                    catch
                                                    {
                                                        WriteReport(string.Format("Failed to set '{0}({1})' with '{2}' of '{3}'", coeDataItem.GetObjectIndexString(), coeDataItem.GetDisplayPath(TcLogic.CurrentCulture), strValue, dbPara.Name), ReportType.Error);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Resets every writable brake resistor parameter to its default, removes its startup
        /// command, then resets the external brake resistor's calculation commands as well. Returns
        /// the number of startup commands removed; an exception ends the work early and returns the
        /// count so far.
        /// </summary>
        protected int ResetExternalBrakeResistor(IDriveTree drvTree, TcDMDrive dmDrive, List<ParaData> _parameters, Startuplist startuplist, BrakeResistorDataSheetMapping dsMapping)
        {
            int nCount = 0;
            try
            {
                if (_parameters != null && startuplist != null)
                {
                    // A null mapping or an empty item list skips this step but still allows the
                    // calc reset below.
                    if (dsMapping?.Items?.Count > 0)
                    {
                        foreach (DataSheetMappingItem<CalreTra.TcDriveBase.BrakeResistanceDataNameType> item in dsMapping.Items)
                        {
                            CoEMappingParaRef coeMappingItem = item.ParaRef as CoEMappingParaRef;
                            CoEDataItem coedataitem = LookupCoEDataItem(_parameters, coeMappingItem);
                            if (coedataitem != null && !coedataitem.IsReadOnly)
                            {
                                // Defaults are copied as raw bytes into SetValue; items without
                                // default bytes are skipped and not counted.
                                byte[] oldbytes = coedataitem.GetBinaryArrFromValue(WhichValue.DefaultValue);
                                if (oldbytes != null)
                                {
                                    coedataitem.SetValueFromBinaryArr(WhichValue.SetValue, oldbytes, 0);
                                    // Counts only startup commands that were actually removed.
                                    if (startuplist.RemoveCoEInitCmd(coedataitem) != null)
                                    {
                                        nCount++;
                                    }
                                }
                            }
                        }
                    }
                    // The null-conditional chain makes the calc reset optional, and its count is
                    // added to the total.
                    if (dmDrive?.ExternalBrakeResistor?.Calc?.CoE != null)
                    {
                        int nCalcCount = ResetDMCalcCoE(drvTree, dmDrive.ExternalBrakeResistor.Calc.CoE, startuplist, _parameters);
                        nCount += nCalcCount;
                    }
                }
            }
            catch
            {
            }
            return nCount;
        }

        /// <summary>
        /// Builds an ExternalBrakeResistorType from the device's values. Returns null when no
        /// mapping is given, no datasheet value could be read or there is no startup list.
        /// </summary>
        protected async Task<ExternalBrakeResistorType> GetExteranlBrakeResistorFromDevice(TcDMDrive dmDrive, List<ParaData> _parameters, Startuplist startuplist, BrakeResistorDataSheetMapping brMapping, WhichValue whichValue)
        {
            ExternalBrakeResistorType extBr = null;
            List<CalreTra.TcDriveBase.BrakeResistanceParameterType> dbParams;
            // Datasheet parameters come from the brake resistor overload of
            // TryResumeDatabaseParameterFromParas, which does its own uploads for ActValue.
            dbParams = brMapping == null ? null : await TryResumeDatabaseParameterFromParas(_parameters, brMapping.Items, whichValue);
            if (dbParams != null && dbParams.Count > 0 && startuplist != null)
            {
                extBr = new ExternalBrakeResistorType();
                // DatabaseType is created empty; only DatabaseParameters and Calc carry data.
                extBr.DatabaseType = new CalreTra.TcDriveBase.BrakeResistanceType();
                extBr.DatabaseParameters = dbParams;
                // Calc commands are copied only when the drive already has a calc for its external
                // brake resistor. Each listed parameter is looked up again and passed to
                // NewCoEInitCmd.
                if (dmDrive.ExternalBrakeResistor != null && dmDrive.ExternalBrakeResistor.Calc != null)
                {
                    extBr.Calc = new DMCalc();
                    extBr.Calc.CoE = new DMCalcCoE();
                    foreach (EthernCATSlaveMailboxCoEInitCmd initCmd in dmDrive.ExternalBrakeResistor.Calc.CoE.InitCmds)
                    {
                        int nIndex = initCmd.Index.ParseHexDecStringToInt();
                        int nSubIndex = initCmd.SubIndex.ParseHexDecStringToInt();
                        CoEDataItem calCoeDataItem = LookupCoEDataItem(_parameters, nIndex, nSubIndex);
                        if (calCoeDataItem != null)
                        {
                            if (calCoeDataItem != null && whichValue == WhichValue.ActValue)
                            {
                                // For ActValue the item is uploaded first, so NewCoEInitCmd
                                // encodes the device's value. The upload result is not checked.
                                await TcLogic.UploadParameter(calCoeDataItem);
                            }
                            // For Startuplist this is a clone of the stored command; for other
                            // value kinds it is a freshly encoded command. A null result is left
                            // out.
                            EthernCATSlaveMailboxCoEInitCmd calCoeInitCmd = NewCoEInitCmd(startuplist, calCoeDataItem, whichValue);
                            if (calCoeInitCmd != null)
                            {
                                extBr.Calc.CoE.InitCmds.Add(calCoeInitCmd);
                            }
                        }
                    }
                }
            }
            return extBr;
        }

        /// <summary>
        /// Uploads a command response object and splits its bytes into a CoECmdResponse. Returns
        /// null when the item is null, the upload returns nonzero, the bytes are empty or anything
        /// throws.
        /// </summary>
        internal async Task<CoECmdResponse> GetCoECmdResponse(CoEDataItem coeItemCmdResponse, int? channelNr)
        {
            try
            {
                if (coeItemCmdResponse != null)
                {
                    long nRet = await TcLogic.UploadParameter(coeItemCmdResponse);
                    if (nRet == 0)
                    {
                        byte[] responseBytes = coeItemCmdResponse.GetBinaryArrFromValue(WhichValue.ActValue);
                        if (!responseBytes.IsNullOrEmpty())
                        {
                            // The response length comes from the object's BitSize, e.g. 48 bits
                            // give 6 bytes; the byte array itself may be longer.
                            int nResponseByteSize = coeItemCmdResponse.BitSize / 8;
                            return new CoECmdResponse(responseBytes, nResponseByteSize);
                        }
                    }
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Writes a command request after checking that the previous command is not still
        /// executing. Returns true only when the download verified as valid. A busy status reports
        /// and returns false without writing.
        /// </summary>
        internal async Task<bool> RequestCmd(CoEDataItem coeItemCmdRequest, CoEDataItem coeItemCmdStatus, byte[] cmdRequestBytes)
        {
            bool ret = false;

            // Without a status object, or when its upload fails, the busy check is skipped and the
            // request is still written.
            bool isReady = coeItemCmdStatus != null;
            if (isReady)
            {
                long lRet = await TcLogic.UploadParameter(coeItemCmdStatus);
                isReady = lRet == 0;
            }
            if (isReady)
            {
                // Convert.ToByte rounds the double to a byte. Only the executing code blocks the
                // request; other status codes do not.
                double? currValue = coeItemCmdStatus.TryGetDoubleValueInUnit(WhichValue.ActValue, TcLogic.CurrentCulture);
                if (currValue != null && 
                    Convert.ToByte(currValue) == CoE.CoeCmdStatus_CmdIsExecuting)
                {
                    WriteReport(string.Format("The command 0x{0:X4} is busy. Please try it again after a while.", coeItemCmdStatus.Index), ReportType.Information);
                    return ret;
                }
            }
            if (coeItemCmdRequest != null)
            {
                // The request bytes go into SetValue from offset 0, and DownloadParameter then
                // sends the item.
                coeItemCmdRequest.SetValueFromBinaryArr(WhichValue.SetValue, cmdRequestBytes, 0);
                VerifyResult v = await TcLogic.DownloadParameter(coeItemCmdRequest);
                ret = v != null && v.IsValid;
            }
            return ret;
        }

        /// <summary>
        /// Same wait with a fixed timeout of 30 seconds.
        /// </summary>
        internal async Task<VerifyResult> WaitCmdForReady(CoEDataItem coeItemStatus, params byte[] readyByte)
        {
            return await WaitCmdForReady(coeItemStatus, 30, readyByte);
        }

        /// <summary>
        /// Waits the cmd for ready.
        /// </summary>
        /// <param name="coeItemStatus">The coe item status.</param>
        /// <param name="nTimeoutInSeconds">The timeout in seconds.</param>
        /// <param name="readyByte">The ready byte.</param>
        /// <returns></returns>
        internal async Task<VerifyResult> WaitCmdForReady(CoEDataItem coeItemStatus, int nTimeoutInSeconds, params byte[] readyByte)
        {
            // Starts as invalid; it becomes valid only when a final status byte is one of
            // readyByte.
            VerifyResult verifyRet = new VerifyResult() { IsValid = false };

            // Check if still busy. If not exit.
            if (coeItemStatus != null)
            {
                DateTime dt = DateTime.Now;
                // nRetries grows by one for each busy or progress reading. The loop therefore
                // keeps polling until a final status, a failed upload, a null reading or the
                // timeout ends it.
                int nRetries = 1;
                byte retByteBackup = 0;
                for (int retries = 0; retries < nRetries; retries++)
                {
                    // The timeout runs from the start, or from the last time the progress byte
                    // changed. A command that keeps reporting new progress can therefore run
                    // longer than nTimeoutInSeconds in total.
                    if (DateTime.Now.Subtract(dt).TotalSeconds > nTimeoutInSeconds)
                    {
                        string err = string.Format("Waiting for '{2}' from '{0}' has a timeout of {1} s.", coeItemStatus.GetObjectIndexString(), nTimeoutInSeconds, readyByte);
                        WriteReport(err, ReportType.Information);
                        verifyRet.ErrMessage = err;
                        return verifyRet;
                    }
                    long nRet = await TcLogic.UploadParameter(coeItemStatus);
                    if (nRet == 0)
                    {
                        double? currValue = coeItemStatus.TryGetDoubleValueInUnit(WhichValue.ActValue, TcLogic.CurrentCulture);
                        // A null reading adds no retry, so the loop ends and the result stays
                        // invalid without an error message.
                        if (currValue != null)
                        {
                            byte currByte = Convert.ToByte(currValue);
                            if (currByte == CoE.CoeCmdStatus_CmdIsExecuting)
                            {
                                nRetries++; // This only means that the before cmd is handling, so please wait.

                            }
                            else if (currByte >= CoE.CoeCmdStatus_CmdIsExecutingProcessBeginn && currByte <= CoE.CoeCmdStatus_CmdIsExecutingProcessEnd)
                            {
                                // Progress codes lie between the two process constants. The report
                                // shows currByte minus 100 as the percentage.
                                nRetries++;
                                WriteReport(string.Format("Executed {0}%... waitForReady nRetries = {1}", currByte - 100, nRetries), ReportType.Information);

                                // Restarts the timeout clock when the progress value changes: 120
                                // then 125 restarts it, while 125 repeated lets it run on.
                                if (currByte != retByteBackup)
                                {
                                    retByteBackup = currByte;
                                    dt = DateTime.Now;
                                }
                            }
                            else
                            {
                                // Any other status is final: valid only if it is one of the ready
                                // bytes, e.g. readyByte {0} accepts status 0 and rejects every
                                // other code.
                                verifyRet.IsValid = readyByte.Contains(Convert.ToByte(currByte));
                                return verifyRet;
                            }
                        }
                    }
                    else
                    {
                        // An upload error ends the wait with the combined ADS and device error
                        // text.
                        verifyRet.ErrMessage = TcLogic.GetAdsAndDevErrMessage(nRet);
                        return verifyRet;
                    }
                    // The 500 ms pause comes only after the first busy or progress reading, so a
                    // final status on the first read returns at once.
                    if (nRetries > 1)
                    {
                        await Task.Delay(500);
                    }
                }
            }
            else
            {
                verifyRet.ErrMessage = "No relevant status parameter.";
            }
            return verifyRet;
        }

        /// <summary>
        /// Converts datasheet values for each writable mapped motor parameter, stores them as
        /// SetValue and returns the items that accepted a value. Nothing is written to the startup
        /// list here; the caller does that. Returns null when TcLogic is missing or either input
        /// list is null or empty.
        /// </summary>
        internal List<ParaData> GetMappedParaDataListWithMotorDatasheet(List<ParaData> _parameters, List<CalreTra.TcDriveBase.DSParameterType> databaseParameters, List<DataSheetMappingItem<CalreTra.TcDriveBase.DataNameType>> mappingItems)
        {
            if (TcLogic == null)
            {
                return null;
            }
            if (databaseParameters == null || databaseParameters.Count == 0)
            {
                return null;
            }
            if (mappingItems == null || mappingItems.Count == 0)
            {
                return null;
            }

            List<ParaData> retList = new List<ParaData>();
            foreach (DataSheetMappingItem<CalreTra.TcDriveBase.DataNameType> mappingItem in mappingItems)
            {
                // A ParaRef that is not a CoEMappingParaRef resolves to null and the mapping is
                // skipped.
                CoEMappingParaRef coeMappingItem = mappingItem.ParaRef as CoEMappingParaRef;
                CoEDataItem coedataitem = LookupCoEDataItem(_parameters, coeMappingItem);
                if (coedataitem != null && !coedataitem.IsReadOnly)
                {
                    // Only the first datasheet parameter with the mapped name is used; a mapping
                    // without one is skipped.
                    CalreTra.TcDriveBase.DSParameterType dbPara = databaseParameters.FirstOrDefault(p => (p.Name == mappingItem.DataName));
                    if (dbPara != null)
                    {
                        if (dbPara.Data != null)
                        {
                            try
                            {
                                // Starts from the raw datasheet text. Numeric items replace it
                                // with the converted value in the current culture; string items
                                // may be shortened below.
                                string dbDataValue = dbPara.Data.Value;
                                if (coedataitem.ValueType != typeof(string))
                                {
                                    double? parValue = mappingItem.GetParaValue(DMUtil.GetDoubleValue(dbPara.Data));
                                    if (parValue != null)
                                    {
                                        dbDataValue = parValue.Value.ToString(TcLogic.CurrentCulture);
                                    }
                                }
                                else
                                {
                                    // Text is cut to the object's byte size, one character per
                                    // byte. For example, BitSize 80 allows 10 characters, so a
                                    // 14-character value is cut to 10 and a warning is reported.
                                    int nStringLengthInBytes = coedataitem.BitSize / 8;
                                    if (dbDataValue.Length > nStringLengthInBytes)
                                    {
                                        dbDataValue = dbDataValue.Substring(0, nStringLengthInBytes);
                                        WriteReport(string.Format("'{0}' is too long for '{1}({2})', therefor it is shortened to {3} characters.", dbPara.Data.Value,
                                            coedataitem.GetObjectIndexString(), coedataitem.GetDisplayPath(TcLogic.CurrentCulture), nStringLengthInBytes), ReportType.Warning, null, true);
                                    }
                                }
                                // Only items whose SetDisplayValue succeeds are returned. Failures
                                // are reported as errors and the loop goes on.
                                if (coedataitem.SetDisplayValue(WhichValue.SetValue, dbDataValue, TcLogic.CurrentCulture, false))
                                {
                                    retList.Add(coedataitem);
                                }
                                else
                                {
                                    WriteReport(string.Format("Failed to set '{0}({1})' with '{2}' of '{3}'", coedataitem.GetObjectIndexString(), coedataitem.GetDisplayPath(TcLogic.CurrentCulture), dbPara.Data.Value, dbPara.Name), ReportType.Error);
                                }
                            }
                            catch (BaseException exc)
                            {
                                // A BaseException's own message is appended; any other exception
                                // gives the plain failure report.
                                WriteReport(string.Format("Failed to set '{0}({1})' with '{2}' of '{3}': {4}", coedataitem.GetObjectIndexString(), coedataitem.GetDisplayPath(TcLogic.CurrentCulture), dbPara.Data.Value, dbPara.Name, exc.OwnMessage), ReportType.Error, null, true);
                            }
                            catch
                            {
                                WriteReport(string.Format("Failed to set '{0}({1})' with '{2}' of '{3}'", coedataitem.GetObjectIndexString(), coedataitem.GetDisplayPath(TcLogic.CurrentCulture), dbPara.Data.Value, dbPara.Name), ReportType.Error);
                            }
                        }
                        else if (dbPara.DataTable != null)
                        {
                            // Data Table Type
                            if (mappingItem.TableId.HasValue && mappingItem.TableId.Value < dbPara.DataTable.Length)
                            {
                                // Table elements are resolved with the same bounds checks as in
                                // the brake resistor mapping; items out of range are skipped
                                // silently.
                                CalreTra.TcDriveBase.ParameterTypeDataTable dataTable = dbPara.DataTable[mappingItem.TableId.Value];
                                if (dataTable.item != null)
                                {
                                    if (mappingItem.ElementId.HasValue && mappingItem.ElementId.Value < dataTable.item.Length)
                                    {
                                        double? dbDataValue = mappingItem.GetParaValue(DMUtil.GetDoubleValue(dataTable, mappingItem.ElementId.Value));
                                        if (dbDataValue != null)
                                        {
                                            // Current-culture text, parsed back by SetDisplayValue
                                            // in the same culture.
                                            string strValue = dbDataValue.Value.ToString(TcLogic.CurrentCulture);
                                            try
                                            {
                                                if (coedataitem.SetDisplayValue(WhichValue.SetValue, strValue, TcLogic.CurrentCulture, false))
                                                {
                                                    retList.Add(coedataitem);
                                                }
                                                else
                                                {
                                                    WriteReport(string.Format("Failed to set '{0}({1})' with '{2}' of '{3}'", coedataitem.GetObjectIndexString(), coedataitem.GetDisplayPath(TcLogic.CurrentCulture), strValue, dbPara.Name), ReportType.Error);
                                                }
                                            }
                                            catch (BaseException exc)
                                            {
                                                WriteReport(string.Format("Failed to set '{0}({1})' with '{2}' of '{3}': {4}", coedataitem.GetObjectIndexString(), coedataitem.GetDisplayPath(TcLogic.CurrentCulture), strValue, dbPara.Name, exc.OwnMessage), ReportType.Error, null, true);
                                            }
                                            catch
                                            {
                                                WriteReport(string.Format("Failed to set '{0}({1})' with '{2}' of '{3}'", coedataitem.GetObjectIndexString(), coedataitem.GetDisplayPath(TcLogic.CurrentCulture), strValue, dbPara.Name), ReportType.Error);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // May be empty when nothing could be set, which differs from the null returned for
            // missing inputs.
            return retList;
        }

        /// <summary>
        /// Feedback version of the datasheet-to-parameter mapping. Like the brake resistor one, it
        /// writes a startup command for each item that accepts a value. It takes the startup list
        /// from TcLogic and has no outer exception handler.
        /// </summary>
        internal void MappingParaWithFeedbackDatasheet(List<ParaData> _parameters, List<CalreTra.TcDriveBase.FeedbackParameterType> databaseParameters, FeedbackDataSheetMapping dsMapping)
        {
            if (TcLogic == null)
            {
                return;
            }
            Startuplist startuplist = TcLogic.Startuplist;
            if (startuplist != null)
            {
                // dsMapping and databaseParameters are used without a null check, so both must be
                // supplied.
                foreach (DataSheetMappingItem<CalreTra.TcDriveBase.FeedbackDataNameType> mappingItem in dsMapping.Items)
                {
                    CoEMappingParaRef coeMappingItem = mappingItem.ParaRef as CoEMappingParaRef;
                    CoEDataItem coeDataItem = LookupCoEDataItem(_parameters, coeMappingItem);
                    // Read-only items are skipped when writing, although the feedback TryResume
                    // overload does read them.
                    if (coeDataItem != null && !coeDataItem.IsReadOnly)
                    {
                        CalreTra.TcDriveBase.FeedbackParameterType dbPara = databaseParameters.FirstOrDefault(p => (p.Name == mappingItem.DataName));
                        if (dbPara != null)
                        {
                            if (dbPara.Data != null)
                            {
                                try
                                {
                                    // The raw datasheet text is used for strings and as a fallback
                                    // when conversion gives null.
                                    string dbDataValue = dbPara.Data.Value;
                                    if (coeDataItem.ValueType != typeof(string))
                                    {
                                        double? parValue = mappingItem.GetParaValue(DMUtil.GetDoubleValue(dbPara.Data));
                                        if (parValue != null)
                                        {
                                            dbDataValue = parValue.Value.ToString(TcLogic.CurrentCulture);
                                        }
                                    }
                                    // On success the item's startup command is created or updated
                                    // right away.
                                    if (coeDataItem.SetDisplayValue(WhichValue.SetValue, dbDataValue, TcLogic.CurrentCulture, false))
                                    {
                                        startuplist.EnsureCoEInitCmd(coeDataItem);
                                    }
                                    else
                                    {
                                        WriteReport(string.Format("Failed to set '{0}({1})' with '{2}' of '{3}'", coeDataItem.GetObjectIndexString(), coeDataItem.GetDisplayPath(TcLogic.CurrentCulture), dbPara.Data.Value, dbPara.Name), ReportType.Error);
                                    }
                                }
                                catch (BaseException exc)
                                {
                                    // A BaseException's own message is appended to the error
                                    // report.
                                    WriteReport(string.Format("Failed to set '{0}({1})' with '{2}' of '{3}': {4}", coeDataItem.GetObjectIndexString(), coeDataItem.GetDisplayPath(TcLogic.CurrentCulture), dbPara.Data.Value, dbPara.Name, exc.OwnMessage), ReportType.Error, null, true);
                                }
                                catch
                                {
                                    WriteReport(string.Format("Failed to set '{0}({1})' with '{2}' of '{3}'", coeDataItem.GetObjectIndexString(), coeDataItem.GetDisplayPath(TcLogic.CurrentCulture), dbPara.Data.Value, dbPara.Name), ReportType.Error);
                                }
                            }
                            else if (dbPara.DataTable != null)
                            {
                                // Data Table Type
                                if (mappingItem.TableId.HasValue && mappingItem.TableId.Value < dbPara.DataTable.Length)
                                {
                                    CalreTra.TcDriveBase.DataTableType dataTable = dbPara.DataTable[mappingItem.TableId.Value];
                                    if (dataTable.item != null)
                                    {
                                        if (mappingItem.ElementId.HasValue && mappingItem.ElementId.Value < dataTable.item.Length)
                                        {
                                            // The element is read by DMUtil.GetDoubleValue and
                                            // converted by the mapping; null skips the item.
                                            double? dbDataValue = mappingItem.GetParaValue(DMUtil.GetDoubleValue(dataTable, mappingItem.ElementId.Value));
                                            if (dbDataValue != null)
                                            {
                                                string strValue = dbDataValue.Value.ToString(TcLogic.CurrentCulture);
                                                try
                                                {
                                                    if (coeDataItem.SetDisplayValue(WhichValue.SetValue, strValue, TcLogic.CurrentCulture, false))
                                                    {
                                                        startuplist.EnsureCoEInitCmd(coeDataItem);
                                                    }
                                                    else
                                                    {
                                                        WriteReport(string.Format("Failed to set '{0}({1})' with '{2}' of '{3}'", coeDataItem.GetObjectIndexString(), coeDataItem.GetDisplayPath(TcLogic.CurrentCulture), strValue, dbPara.Name), ReportType.Error);
                                                    }
                                                }
                                                catch (BaseException exc)
                                                {
                                                    WriteReport(string.Format("Failed to set '{0}({1})' with '{2}' of '{3}': {4}", coeDataItem.GetObjectIndexString(), coeDataItem.GetDisplayPath(TcLogic.CurrentCulture), strValue, dbPara.Name, exc.OwnMessage), ReportType.Error, null, true);
                                                }
                                                catch
                                                {
                                                    WriteReport(string.Format("Failed to set '{0}({1})' with '{2}' of '{3}'", coeDataItem.GetObjectIndexString(), coeDataItem.GetDisplayPath(TcLogic.CurrentCulture), strValue, dbPara.Name), ReportType.Error);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads an item's value as text. ActValue is uploaded from the device first, and any
        /// upload exception propagates, unlike in TryGetDoubleFromPara.
        /// </summary>
        internal async Task<string> TryGetTextFromPara(Startuplist startuplist, CoEDataItem coeDataItem, WhichValue whichValue, CultureInfo culture)
        {
            // 2020-07-26: always upload basis parameters if device access is online:
            if (coeDataItem != null && whichValue == WhichValue.ActValue)
            {
                await TcLogic.UploadParameter(coeDataItem);
            }
            return TryGetTextFromParaOffline(startuplist, coeDataItem, whichValue, culture);
        }

        /// <summary>
        /// Returns display text for the requested value without device access. For Startuplist it
        /// decodes the stored init command's bytes; for the five plain value kinds it formats the
        /// item directly. Any other kind, a null item or a missing command gives an empty string.
        /// </summary>
        internal string TryGetTextFromParaOffline(Startuplist startuplist, CoEDataItem coeDataItem, WhichValue whichValue, CultureInfo culture)
        {
            if (coeDataItem != null)
            {
                if (whichValue == WhichValue.Startuplist)
                {
                    int nIndex = coeDataItem.Index;
                    int? nSubIndex = coeDataItem.SubIndex;
                    EthernCATSlaveMailboxCoEInitCmd initCmd;
                    // A top-level object, without SubIndex, is matched on index alone, and the
                    // first matching command is used.
                    if (nSubIndex.HasValue)
                    {
                        initCmd = startuplist.CoEInitCmdList.FirstOrDefault(c => !string.IsNullOrEmpty(c.Index) && c.Index.ParseHexDecStringToInt() == nIndex &&
                                                                                 !string.IsNullOrEmpty(c.SubIndex) && c.SubIndex.ParseHexDecStringToInt() == nSubIndex);
                    }
                    else
                    {
                        initCmd = startuplist.CoEInitCmdList.FirstOrDefault(c => !string.IsNullOrEmpty(c.Index) && c.Index.ParseHexDecStringToInt() == nIndex);
                    }
                    // The command's bytes are loaded into a clone, so decoding does not change the
                    // live item's SetValue.
                    if (initCmd != null)
                    {
                        CoEDataItem cloneItem = GetClonedCoEDataItem(coeDataItem);
                        if (cloneItem != null)
                        {
                            cloneItem.SetValueFromBinaryArr(WhichValue.SetValue, initCmd.Data.Value, 0);
                            // Startup list text is formatted for en-US, while the branch below
                            // uses the caller's culture.
                            return cloneItem.GetDisplayValue(WhichValue.SetValue, CultureInfo.GetCultureInfo("en-US").LCID, true);
                        }
                    }
                }
                else if (whichValue == WhichValue.ActValue || whichValue == WhichValue.DefaultValue || whichValue == WhichValue.MaxValue || whichValue == WhichValue.MinValue || whichValue == WhichValue.SetValue)
                {
                    return coeDataItem.GetDisplayValue(whichValue, culture.LCID, true);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Tries to get the value of the given CoE data item.
        /// </summary>
        /// <param name="coeDataItem">The selected CoE data item.</param>
        /// <returns>If successfull, the parameter contains an actual value, otherwise null.</returns>
        internal async Task<double?> TryGetDoubleFromPara(Startuplist startuplist, CoEDataItem coeDataItem, WhichValue whichValue, CultureInfo culture, bool useScalingIfExist = false)
        {
            // 2020-07-26: always upload basis parameters if device access is online:
            if (coeDataItem != null)
            {
                try
                {
                    // Only ActValue needs fresh device data; the other value kinds are read as
                    // cached.
                    if (whichValue == WhichValue.ActValue)
                    {
                        await TcLogic.UploadParameter(coeDataItem);
                    }
                }
                catch
                {
                    // Don't know why, sometimes this fails...
                }
            }
            // Whether or not the upload succeeded, the value is read from the item as it now
            // stands, so it may be an earlier one.
            return TryGetDoubleFromParaOffline(startuplist, coeDataItem, whichValue, culture, useScalingIfExist);
        }

        /// <summary>
        /// Numeric counterpart of TryGetTextFromParaOffline. Startuplist decodes the stored command
        /// into a clone; the plain value kinds read the item. The value is in the item's unit,
        /// scaled when useScalingIfExist is true; anything not found or unreadable gives null.
        /// </summary>
        internal double? TryGetDoubleFromParaOffline(Startuplist startuplist, CoEDataItem coeDataItem, WhichValue whichValue, CultureInfo culture, bool useScalingIfExist = false)
        {
            if (coeDataItem != null)
            {
                if (whichValue == WhichValue.Startuplist)
                {
                    int nIndex = coeDataItem.Index;
                    int? nSubIndex = coeDataItem.SubIndex;
                    EthernCATSlaveMailboxCoEInitCmd initCmd;
                    if (nSubIndex.HasValue)
                    {
                        initCmd = startuplist.CoEInitCmdList.FirstOrDefault(c => !string.IsNullOrEmpty(c.Index) && c.Index.ParseHexDecStringToInt() == nIndex &&
                                                                                 !string.IsNullOrEmpty(c.SubIndex) && c.SubIndex.ParseHexDecStringToInt() == nSubIndex);
                    }
                    else
                    {
                        initCmd = startuplist.CoEInitCmdList.FirstOrDefault(c => !string.IsNullOrEmpty(c.Index) && c.Index.ParseHexDecStringToInt() == nIndex);
                    }
                    if (initCmd != null)
                    {
                        CoEDataItem cloneItem = GetClonedCoEDataItem(coeDataItem);
                        if (cloneItem != null)
                        {
                            cloneItem.SetValueFromBinaryArr(WhichValue.SetValue, initCmd.Data.Value, 0);
                            // Unlike the text path, the caller's culture is used here too.
                            return cloneItem.TryGetDoubleValueInUnit(WhichValue.SetValue, culture, useScalingIfExist);
                        }
                    }
                }
                else if (whichValue == WhichValue.ActValue || whichValue == WhichValue.DefaultValue || whichValue == WhichValue.MaxValue || whichValue == WhichValue.MinValue || whichValue == WhichValue.SetValue)
                {
                    return coeDataItem.TryGetDoubleValueInUnit(whichValue, culture, useScalingIfExist);
                }
            }
            return null;
        }

        /// <summary>
        /// Makes a copy of an item that can be written without touching the parameter list. The
        /// clone is always made of the whole top object; for a subitem, the subitem with the same
        /// SubIndex is then picked from the cloned object.
        /// </summary>
        private CoEDataItem GetClonedCoEDataItem(CoEDataItem coeDataItem)
        {
            if (coeDataItem != null)
            {
                int? nSubIndex = coeDataItem.SubIndex;
                if (nSubIndex.HasValue)
                {
                    CoEData clonedCoEData = (CoEData)((CoEData)coeDataItem.GetTopPara()).Clone(null);
                    // Returns null when the cloned object has no subitem with that SubIndex.
                    return (CoEDataItem)clonedCoEData.Items.FirstOrDefault(p => ((CoEDataItem)p).SubIndex.Value == coeDataItem.SubIndex.Value);
                }
                else
                {
                    return (CoEData)((CoEData)coeDataItem).Clone(null);
                }
            }
            return null;
        }

        /// <summary>
        /// Refreshes each watch-log entry with the live value of the CoE item it names. An entry
        /// with DependOn first uploads the controlling item and lets its value choose which
        /// condition entry's item to show; other entries name their item directly. An exception
        /// anywhere stops the update and is reported once.
        /// </summary>
        public virtual async Task UpdateWatchLog(TcDMDriveWatchLog watchLog)
        {
            try
            {
                if (watchLog != null && watchLog.WathLogItems != null && watchLog.WathLogItems.Count > 0)
                {
                    // The offline parameter list is the structure used for lookups; values come
                    // from the uploads below.
                    List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                    foreach (TcDMDriveWatchLogItem watchlogitem in watchLog.WathLogItems)
                    {
                        // -1 marks that no item was chosen. Only an index above 0 leads to a
                        // lookup, so an unmatched condition leaves the entry's previous values.
                        int nIdex = -1;
                        int nSubIndex = 0;
                        if (watchlogitem.DependOn != null)
                        {
                            if (watchlogitem.DependOn.DependOnItem != null && watchlogitem.DependOn.DependOnItem.WatchLogParaCoE != null
                                && watchlogitem.DependOn.Conditions != null && watchlogitem.DependOn.Conditions.Count > 0)
                            {
                                int nDependOnIndex = watchlogitem.DependOn.DependOnItem.WatchLogParaCoE.Index;
                                // A missing subindex becomes 0, which LookupCoEDataItem resolves
                                // to the object itself when it has no subitems.
                                int nDependOnSubIndex = (watchlogitem.DependOn.DependOnItem.WatchLogParaCoE.SubIndex == null) ? 0 : watchlogitem.DependOn.DependOnItem.WatchLogParaCoE.SubIndex.Value;
                                CoEDataItem coeDataItemDependOn = LookupCoEDataItem(_parameters, nDependOnIndex, nDependOnSubIndex);
                                if (coeDataItemDependOn != null)
                                {
                                    await TcLogic.UploadParameter(coeDataItemDependOn);
                                    double? dependOnValue = coeDataItemDependOn.TryGetDoubleValueInUnit(WhichValue.ActValue, TcLogic.CurrentCulture);
                                    if (dependOnValue != null)
                                    {
                                        // The condition is picked by the controlling item's
                                        // ActValue in its unit.
                                        TcDMDriveWatchLogItem matchItem = watchlogitem.DependOn.LookupMatchedConditionWatchLogItem(dependOnValue.Value);
                                        if (matchItem != null && matchItem.WatchLogParaCoE != null)
                                        {
                                            nIdex = matchItem.WatchLogParaCoE.Index;
                                            nSubIndex = (matchItem.WatchLogParaCoE.SubIndex == null) ? 0 : matchItem.WatchLogParaCoE.SubIndex.Value;
                                        }
                                    }
                                }
                            }
                        }
                        else if (watchlogitem.WatchLogParaCoE != null)
                        {
                            nIdex = watchlogitem.WatchLogParaCoE.Index;
                            nSubIndex = (watchlogitem.WatchLogParaCoE.SubIndex == null) ? 0 : watchlogitem.WatchLogParaCoE.SubIndex.Value;
                        }

                        if (nIdex > 0)
                        {
                            CoEDataItem coeDataItem = LookupCoEDataItem(_parameters, nIdex, nSubIndex);
                            if (coeDataItem != null)
                            {
                                await TcLogic.UploadParameter(coeDataItem);
                                watchlogitem.CanShowValueInHex = coeDataItem.CanShowValueInHex;
                                // Formatted with the fixed locale id 1033 rather than the current
                                // culture, and as hex when the entry asks for it.
                                watchlogitem.OnlineValue = coeDataItem.GetDisplayValue(WhichValue.ActValue, 1033, true, watchlogitem.ShowValueInHex);
                                watchlogitem.OnlineUnit = coeDataItem.DisplayUnitAct;
                                // The info text pairs the object index string with its display
                                // path in the current culture.
                                watchlogitem.ParaInfo = string.Format("{0} {1}", coeDataItem.GetObjectIndexString(), coeDataItem.GetDisplayPath(TcLogic.CurrentCulture));
                            }
                        }
                    }

                    return;
                }
            }
            catch (Exception exc)
            {
                TcLogic.Reporter.OutputError("UpdateWatchLog:" + exc.ToString(), null);
            }
        }
    
        /// <summary>
        /// Checks only that both safety objects exist in the parameter description. Nothing is
        /// uploaded, so it works offline.
        /// </summary>
        public virtual bool IsSafetyInfoAvailable(IDriveTree drvTree, List<ParaData> _parameters)
        {
            if (_parameters != null && _parameters.Count > 0)
            {
                //Safety Device Name: Index0xF9C0h//SubIndex 0x01
                CoEDataItem coeSafDevNameData = LookupCoEDataItem(_parameters, 0xF9C0, 1);
                CoEDataItem coeSafDevSoftwareVersionData = LookupCoEDataItem(_parameters, 0xF9C0, 2);
                if (coeSafDevNameData != null && coeSafDevSoftwareVersionData != null)
                {
                    return true;
                }
            }
            return false;
        }
        

        /// <summary>
        /// Uploads the drive's identity objects and copies each value read into the root drive.
        /// Each object is read on its own: a missing object or a failed upload leaves that field as
        /// it was. Returns true when at least one field changed.
        /// </summary>
        public virtual async Task<bool> UpdateDeviceInfoWithPara(IDriveTree drvTree, List<ParaData> _parameters)
        {
            if (drvTree is TcDMDrive || drvTree is DMInverterTypeDevice)
            {
                if (_parameters != null && _parameters.Count > 0)
                {
                    // Values go to the root drive of the tree, even when drvTree is an inverter
                    // device below it.
                    TcDMDrive dmDrive = IDriveTreeHelper.GetRootDMDrive(drvTree);
                    int nChangeCount = 0;
                    // Catalog No 0x1008h
                    CoEDataItem coeData;
                    long nRet;
                    string strValue;
                    coeData = LookupCoEDataItem(_parameters, 0x1008, 0);
                    if (coeData != null)
                    {
                        nRet = await TcLogic.UploadParameter(coeData);
                        if (nRet == 0)
                        {
                            // Identity texts are formatted with the fixed locale id 1033,
                            // independent of CurrentCulture.
                            strValue = coeData.GetDisplayValue(WhichValue.ActValue, 1033, true);
                            // Only a real difference counts as a change, so a repeated call with
                            // unchanged values returns false.
                            if (strValue != dmDrive.CatalogNo)
                            {
                                dmDrive.CatalogNo = strValue;
                                nChangeCount++;
                            }
                        }
                    }
                    // Hardware Version 0x1009h
                    coeData = LookupCoEDataItem(_parameters, 0x1009, 0);
                    if (coeData != null)
                    {
                        nRet = await TcLogic.UploadParameter(coeData);
                        if (nRet == 0)
                        {
                            string strDriveHardwareVersion = coeData.GetDisplayValue(WhichValue.ActValue, 1033, true);
                            if (strDriveHardwareVersion != dmDrive.HardwareVersion)
                            {
                                dmDrive.HardwareVersion = strDriveHardwareVersion;
                                nChangeCount++;
                            }
                        }
                    }
                    // Software Version 0x100Ah
                    coeData = LookupCoEDataItem(_parameters, 0x100A, 0);
                    if (coeData != null)
                    {
                        nRet = await TcLogic.UploadParameter(coeData);
                        if (nRet == 0)
                        {
                            string strDriveFirmwareVersion = coeData.GetDisplayValue(WhichValue.ActValue, 1033, true);
                            if (strDriveFirmwareVersion != dmDrive.FirmwareVersion)
                            {
                                dmDrive.FirmwareVersion = strDriveFirmwareVersion;
                                nChangeCount++;
                            }
                        }
                    }
                    // Serial Number: Index0x1018h//SubIndex 0x04
                    coeData = LookupCoEDataItem(_parameters, 0x1018, 4);
                    if (coeData != null)
                    {
                        nRet = await TcLogic.UploadParameter(coeData);
                        if (nRet == 0)
                        {
                            string strDriveSerialNumber = coeData.GetDisplayValue(WhichValue.ActValue, 1033, true);
                            if (strDriveSerialNumber != dmDrive.SerialNr)
                            {
                                dmDrive.SerialNr = strDriveSerialNumber;
                                nChangeCount++;
                            }
                        }
                    }
                    // BIC: Index 0x10E2 (PrivalixIndentificationCode)
                    coeData = LookupCoEDataItem(_parameters, 0x10E2, 1);
                    if (coeData != null)
                    {
                        nRet = await TcLogic.UploadParameter(coeData);
                        if (nRet == 0)
                        {
                            string strBIC = coeData.GetDisplayValue(WhichValue.ActValue, 1033, true);
                            if (strBIC != dmDrive.BIC)
                            {
                                dmDrive.BIC = strBIC;
                                nChangeCount++;
                            }
                        }
                    }
                    //Safety Device Name: Index0xF9C0h//SubIndex 0x01
                    coeData = LookupCoEDataItem(_parameters, 0xF9C0, 1);
                    if (coeData != null)
                    {
                        nRet = await TcLogic.UploadParameter(coeData);
                        if (nRet == 0)
                        {
                            string strSafDevName = coeData.GetDisplayValue(WhichValue.ActValue, 1033, true);
                            if (strSafDevName != dmDrive.SafetyDeviceName)
                            {
                                dmDrive.SafetyDeviceName = strSafDevName;
                                nChangeCount++;
                            }
                        }
                    }
                    //Safety Software Version: Index0xF9C0h//SubIndex 0x02
                    coeData = LookupCoEDataItem(_parameters, 0xF9C0, 2);
                    if (coeData != null)
                    {
                        nRet = await TcLogic.UploadParameter(coeData);
                        if (nRet == 0)
                        {
                            string strSafDevSoftwareVersion = coeData.GetDisplayValue(WhichValue.ActValue, 1033, true);
                            if (strSafDevSoftwareVersion != dmDrive.SafetySoftwareVersion)
                            {
                                dmDrive.SafetySoftwareVersion = strSafDevSoftwareVersion;
                                nChangeCount++;
                            }
                        }
                    }
                    return nChangeCount > 0;
                }
            }
            return false;
        }

        /// <summary>
        /// The base returns 0 for every tree without any device access; the method is virtual, so a
        /// derived helper can replace it.
        /// </summary>
        public virtual async Task<int> GetActiveOperationModeId(IDriveTree drvTree)
        {
            return await Task.FromResult(0);
        }

        /// <summary>
        /// True only for an inverter channel whose ActValue, truncated to an integer, is 8 or 131;
        /// a fractional 8.6 also counts as 8. Any other tree type or an unreadable value gives
        /// false.
        /// </summary>
        public virtual bool CheckIfDrivePCtrlActive(IDriveTree drvTree, ParaData operationModePara)
        {
            if (operationModePara != null && drvTree is DMInverterChannelType)
            {
                double? nOpMode = ((CoEDataItem)operationModePara).TryGetDoubleValueInUnit(WhichValue.ActValue, TcLogic.CurrentCulture);
                if (nOpMode.HasValue)
                {
                    return (((int)nOpMode.Value == 8) || ((int)nOpMode.Value == 131));
                }
            }
            return false;
        }

        /// <summary>
        /// Same test with one more accepted value, 9, so every case that passes
        /// CheckIfDrivePCtrlActive also passes here.
        /// </summary>
        public virtual bool CheckIfDriveVCtrlActive(IDriveTree drvTree, ParaData operationModePara)
        {
            if (operationModePara != null && drvTree is DMInverterChannelType)
            {
                double? nOpMode = ((CoEDataItem)operationModePara).TryGetDoubleValueInUnit(WhichValue.ActValue, TcLogic.CurrentCulture);
                if (nOpMode.HasValue)
                {
                    return (((int)nOpMode == 8) || ((int)nOpMode == 9) || ((int)nOpMode == 131));
                }
            }
            return false;
        }

        /// <summary>
        /// Decides from the SetValue, not the ActValue. 8, 131 or -1 give Extern; any other
        /// readable value, a non-channel tree or an unreadable value gives Intern.
        /// </summary>
        public virtual NcDriveFollowingErrorMode GetNcDriveFollowingErrorMode(IDriveTree drvTree, ParaData operationModePara)
        {
            if (operationModePara != null && drvTree is DMInverterChannelType)
            {
                double? nOpMode = ((CoEDataItem)operationModePara).TryGetDoubleValueInUnit(WhichValue.SetValue, TcLogic.CurrentCulture);
                if (nOpMode.HasValue)
                {
                    if (((int)nOpMode != 8) && ((int)nOpMode != 131) && ((int)nOpMode != -1))
                    {
                        return NcDriveFollowingErrorMode.Intern;
                    }
                    return NcDriveFollowingErrorMode.Extern;
                }
            }
            return NcDriveFollowingErrorMode.Intern;
        }

        /// <summary>
        /// Ensures a process data entry for the index and subindex, then creates or updates the
        /// scope channel of that name on the axis. nPdoChanged is incremented when AddEntry reports
        /// a change, so the caller can add up changes over several calls. Returns null when no
        /// entry comes back.
        /// </summary>
        internal DMScopeChannelWrapper AddDMScopeChannelWrapper(DMScopeAxisWrapper dmScopeAxisWrapper, string name, int colorValue, ProcessDataManager processData, int nIndex, int nSubIndex, int[] sms, ref int nPdoChanged)
        {
            Tuple<EtherCATSlavePdoEntryType, bool> ret = processData.AddEntry(nIndex, nSubIndex, sms);
            if (ret.Item2 == true)
            {
                nPdoChanged++;
            }
            EtherCATSlavePdoEntryType pdoEntry = ret?.Item1;
            if (pdoEntry != null)
            {
                // Channels are matched by name, so a second call with the same name updates the
                // existing channel and does not add another.
                DMScopeChannelWrapper channelWrapper = dmScopeAxisWrapper.Channels.FirstOrDefault(c => (c.Name == name));
                if (channelWrapper == null)
                {
                    channelWrapper = new DMScopeChannelWrapper(pdoEntry);
                    dmScopeAxisWrapper.Channels.Add(channelWrapper);
                }
                channelWrapper.ColorValue = colorValue;
                channelWrapper.Name = name;
                // Data type, symbol name, size and scale are refreshed on every call, even for an
                // existing channel.
                channelWrapper.DataType = GetDMScopeWrapperDataType(pdoEntry.DataType);
                channelWrapper.SymbolName = pdoEntry.Name.GetCultureName(TcLogic.CurrentCulture.LCID);
                // Size in bytes from the entry's bit length, e.g. 32 bits give 4; bit lengths
                // below 8 give 0.
                channelWrapper.VariableSize = (uint)(pdoEntry.BitLen / 8);
                // The scale factor is taken from the axis' selected scale at the time of the call;
                // later scale changes are not followed.
                channelWrapper.ScaleFactor = dmScopeAxisWrapper.SelectedDMScopeScale.ScaleFactor;
                return channelWrapper;
            }
            return null;
        }

        /// <summary>
        /// Reads the drive's diagnostic history object and appends each stored message to the
        /// DiagManager's log, dated from the drive's timestamps. Exceptions are reported and
        /// swallowed.
        /// </summary>
        internal virtual async Task CoEUpdateDiagManager(List<ParaData> _parameters, DiagManager diagManager)
        {
            try
            {
                // Update Diag Msg Object 0x10F3h
                DMDiagMessageColBase diagMessageCol = diagManager.DiagMessageColBase;

                if (diagMessageCol != null)
                {
                    DateTime localDateTime = DateTime.Now;
                    DateTime utcDateTime = DateTime.UtcNow;
                    // Local time minus UTC now, e.g. one hour for a zone one hour ahead; it is
                    // added to every message time below.
                    TimeSpan utcOffset = localDateTime.Subtract(utcDateTime);
                    // Current drive time from object 0x10F8, used below to tie drive time to
                    // wall-clock time.
                    diagMessageCol.ActualTimestamp = await CoEGetTimeSpan(_parameters, 0x10F8, 0);
                    if (diagMessageCol.ActualTimestamp != TimeSpan.Zero)
                    {
                        // Ask the offset of the local time to utc time
                        if (localTimeOffset == 0)
                        {
                            // Offset = UTC now since the reference date minus the drive time. For
                            // example, UTC 1000 ms after the reference with drive time 400 ms
                            // gives 600 ms.
                            TimeSpan tsUtcSpan = utcDateTime.Subtract(TwinCATDcStartDateTime);
                            localTimeOffset = tsUtcSpan.TotalMilliseconds - diagMessageCol.ActualTimestamp.TotalMilliseconds;
                        }
                    }
                    else
                    {
                        localTimeOffset = 0;
                    }

                    int nIndex = 0x10F3;
                    CoEData coeData = _parameters.FirstOrDefault(p => (((CoEData)p).Index == nIndex)) as CoEData;
                    if (coeData != null)
                    {
                        // The whole object is uploaded in one call before its subitems are read,
                        // so their ActValue fields are current.
                        long nRet = await TcLogic.UploadParameter(coeData);
                        if (nRet == 0)
                        {
                            // Message Count
                            if (coeData.Items.Count > 5)
                            {
                                // 0x10F3.(0x01-0x05) are overwriteable, the item 0x10F3.0x06 ist the figure 1 and messages will be started from 0x10F3.0x07
                                int msgCount = Convert.ToInt32(((CoEDataItem)(coeData.Items[0])).ActValue); // 0x10F3.0x01
                                // Subitems are read by position, not SubIndex: Items[0] holds the
                                // count. A count of 10 gives a message total of 5.
                                diagMessageCol.MessageCount = msgCount - 5;
                                CoEDataItem maxMsgCountItem = (CoEDataItem)coeData.Items[1]; // 0x10F3.0x02
                                diagMessageCol.MaxMessageCount = Convert.ToInt32(maxMsgCountItem.ActValue);
                                CoEDataItem newestMsgIdItem = (CoEDataItem)coeData.Items[2]; // 0x10F3.0x03
                                // Message ids are shifted by 6, so the first message position maps
                                // to id 0.
                                diagMessageCol.NewestMessageId = Convert.ToInt32(newestMsgIdItem.ActValue) - 6;
                                int nNewestAckMsgId = Convert.ToInt32(((CoEDataItem)(coeData.Items[3])).ActValue);
                                // The acknowledged id is copied only when it points into the
                                // stored range from 6 to msgCount; otherwise the earlier value
                                // stays.
                                if (nNewestAckMsgId >= 6 && nNewestAckMsgId <= msgCount)
                                {
                                    diagMessageCol.NewestAcknowledgedMessageId = nNewestAckMsgId - 6;
                                }
                                // 0x10F3.(0x06-)
                                for (int i = 6; i <= msgCount; i++)
                                {
                                    // Positions 6 to msgCount are read. With msgCount 10 that is
                                    // five entries with ids 0 to 4, and empty entries are skipped
                                    // without shifting the ids.
                                    byte[] ba = ((CoEDataItem)(coeData.Items[i])).GetBinaryArrFromValue(WhichValue.ActValue);
                                    if (!ba.IsNullOrEmpty())
                                    {
                                        CoEDiagType diagCoE = new CoEDiagType(ba);
                                        DMDiagMessageType dmDiagMsg = new DMDiagMessageType(diagCoE);
                                        dmDiagMsg.Id = i - 6;
                                        dmDiagMsg.TimeStamp = TimeSpan.FromMilliseconds(diagCoE.TimeStamp / 1000000.0); // Time Conversation from ns to ms;
                                        if (diagCoE.Flags != null && diagCoE.Flags.IsLocalTimeStamp)
                                        {
                                            // Local-time stamps get both the drive-to-UTC offset
                                            // and the zone offset; other stamps get only the zone
                                            // offset.
                                            dmDiagMsg.DateTime = TwinCATDcStartDateTime.AddMilliseconds(dmDiagMsg.TimeStamp.TotalMilliseconds + localTimeOffset + utcOffset.TotalMilliseconds);
                                        }
                                        else
                                        {
                                            dmDiagMsg.DateTime = TwinCATDcStartDateTime.AddMilliseconds(dmDiagMsg.TimeStamp.TotalMilliseconds + utcOffset.TotalMilliseconds);
                                        }
                                        // LogDiagItems is not cleared here, so each call appends
                                        // every stored message again.
                                        diagMessageCol.LogDiagItems.Add(dmDiagMsg);
                                        // Adds description text, slot data and class from the
                                        // diagnostics data.
                                        UpdateDMDiagMessageWithDiagFile(dmDiagMsg);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                TcLogic.Reporter.OutputError("UpdateDiagManager:" + exc.ToString(), null);
            }
        }

        /// <summary>
        /// Attaches the matching description to a diagnostic entry. Messages with a slot number are
        /// looked up in the diagnostics of the module in that slot; others in the basic diagnostics
        /// lists. Either way the message is found by TextId, and its reset, reaction and type flags
        /// are resolved to their enum entries.
        /// </summary>
        internal void UpdateDMDiagMessageWithDiagFile(DMDiagMessageType wrapper)
        {
            if (wrapper != null)
            {
                CoEDiagType diagMsgData = wrapper.CoeDiagType;
                if (diagMsgData.SlotNr != null)
                {
                    if (TcLogic?.SlotsManager != null)
                    {
                        // Device Diag Message
                        DMSlotType dmSlot = TcLogic.SlotsManager.Slots.FirstOrDefault(s => (s.SelectedModule != null && s.SlotId == ((int?)diagMsgData.SlotNr)));
                        if (dmSlot != null && dmSlot.SelectedModule != null)
                        {
                            if (dmSlot.SelectedModule.Type != null)
                            {
                                try
                                {
                                    // Module content is matched by comparing both ModuleIdent
                                    // strings after ParseHexDecStringToUint; entries without an
                                    // ident are passed over.
                                    ParaDataManager.ModuleContent moduleContent = TcLogic.ParaManager?.ModuleContentList.FirstOrDefault(p => 
                                        (!string.IsNullOrEmpty(p.Module?.Type?.ModuleIdent) && p.Module.Type.ModuleIdent.ParseHexDecStringToUint() == dmSlot.SelectedModule.Type.ModuleIdent.ParseHexDecStringToUint()));
                                    if (moduleContent != null)
                                    {
                                        DiagnosticsType diag = moduleContent.Diagnostics;
                                        if (diag != null)
                                        {
                                            wrapper.SlotGroupName = dmSlot.SlotGroupName;
                                            wrapper.SlotGroupId = dmSlot.SlotGroupId;
                                            wrapper.SlotName = dmSlot.ConfigSlot.Name.ToArray().GetCultureName(TcLogic.CurrentCulture.LCID);
                                            string strModuleName = dmSlot.SelectedModule.Name.ToArray().GetCultureName(TcLogic.CurrentCulture.LCID);
                                            if (!string.IsNullOrEmpty(strModuleName))
                                            {
                                                // ModuleName is set only when the name contains
                                                // "[SG]", and then without those four characters,
                                                // e.g. "Axis [SG]" becomes "Axis ".
                                                int i = strModuleName.IndexOf("[SG]");
                                                if (i != -1)
                                                {
                                                    strModuleName = strModuleName.Remove(i, 4);
                                                    wrapper.ModuleName = strModuleName;
                                                }
                                            }
                                            DiagnosticsTypeDiagMessage diagMsg = diag.DiagMessage?.FirstOrDefault(m => (m.TextId.ParseHexDecStringToInt() == diagMsgData.TextID));
                                            if (diagMsg != null)
                                            {
                                                // The description is cloned, so the flag changes
                                                // below do not alter the shared diagnostics data.
                                                wrapper.DiagMessage = diagMsg.Clone();
                                                if (wrapper.DiagMessage.Flags != null)
                                                {
                                                    int nReset = wrapper.DiagMessage.Flags.DiagReset;
                                                    int nReaction = wrapper.DiagMessage.Flags.DiagReaction;
                                                    int nType = wrapper.DiagMessage.Flags.DiagType;
                                                    wrapper.DiagReset = diag.DiagReset?.FirstOrDefault(e => e.Enum == nReset);
                                                    wrapper.DiagReaction = diag.DiagReaction?.FirstOrDefault(e => e.Enum == nReaction);
                                                    wrapper.DiagType = diag.DiagType?.FirstOrDefault(e => e.Enum == nType);
                                                }
                                            }
                                        }
                                    }
                                }
                                catch (Exception exc)
                                {
                                    TcLogic.Reporter.OutputError("UpdateDiagManager:" + exc.ToString(), null);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Drive Diag Message
                    foreach (DiagnosticsType basicDiag in TcLogic.ParaManager.BasicDiagnosticsTypeList)
                    {
                        // Drive messages take the first basic diagnostics list that has the text
                        // id; the loop stops there.
                        DiagnosticsTypeDiagMessage diagMsg = basicDiag.DiagMessage?.FirstOrDefault(m => (m.TextId.ParseHexDecStringToInt() == diagMsgData.TextID));
                        if (diagMsg != null)
                        {
                            wrapper.DiagMessage = diagMsg.Clone();
                            if (wrapper.DiagMessage.Flags != null)
                            {
                                int nReset = wrapper.DiagMessage.Flags.DiagReset;
                                int nReaction = wrapper.DiagMessage.Flags.DiagReaction;
                                int nType = wrapper.DiagMessage.Flags.DiagType;
                                wrapper.DiagReset = basicDiag.DiagReset?.FirstOrDefault(e => e.Enum == nReset);
                                wrapper.DiagReaction = basicDiag.DiagReaction?.FirstOrDefault(e => e.Enum == nReaction);
                                wrapper.DiagType = basicDiag.DiagType?.FirstOrDefault(e => e.Enum == nType);
                            }
                            break;
                        }
                    }
                }
                // Has Diag Message or not
                if (wrapper.DiagMessage != null)
                {
                    // A found message always ends up with a Flags object, so DiagClass can be set.
                    if (wrapper.DiagMessage.Flags == null)
                    {
                        wrapper.DiagMessage.Flags = new CalreTra.TcBaseData.DiagnosticsTypeDiagMessageFlags();
                    }
                    // Specific diag class
                    if (wrapper.CoeDiagType.Flags.DiagType == (byte)CalreTra.TcBaseData.CoEDiagFlagsDiagType.Alarm)
                    {
                        // The class follows the CoE flag type read from the drive and overrides
                        // any class in the description. Other type values keep the description's
                        // class.
                        wrapper.DiagMessage.Flags.DiagClass = CalreTra.TcBaseData.DiagnosticsTypeDiagMessageFlagsDiagClass.Alarm;
                    }
                    else if (wrapper.CoeDiagType.Flags.DiagType == (byte)CalreTra.TcBaseData.CoEDiagFlagsDiagType.Warning)
                    {
                        wrapper.DiagMessage.Flags.DiagClass = CalreTra.TcBaseData.DiagnosticsTypeDiagMessageFlagsDiagClass.Warning;
                    }
                    else if (wrapper.CoeDiagType.Flags.DiagType == (byte)CalreTra.TcBaseData.CoEDiagFlagsDiagType.Information)
                    {
                        wrapper.DiagMessage.Flags.DiagClass = CalreTra.TcBaseData.DiagnosticsTypeDiagMessageFlagsDiagClass.Information;
                    }
                }
            }
        }

        /// <summary>
        /// Uploads the item and returns its ActValue as a TimeSpan. A missing item, failed upload
        /// or unreadable value gives TimeSpan.Zero, which CoEUpdateDiagManager reads as no drive
        /// time.
        /// </summary>
        internal async Task<TimeSpan> CoEGetTimeSpan(List<ParaData> _parameters, int nIndex, int nSubIndex)
        {
            CoEDataItem coeDataItemTime = LookupCoEDataItem(_parameters, nIndex, nSubIndex);
            if (coeDataItemTime != null)
            {
                long nRet = await TcLogic.UploadParameter(coeDataItemTime);
                if (nRet == 0)
                {
                    double? dOffsetTimeInUs = coeDataItemTime.TryGetDoubleValueInUnit(WhichValue.ActValue, TcLogic.CurrentCulture);
                    if (dOffsetTimeInUs.HasValue)
                    {
                        // Items displayed in seconds are converted directly; all others go through
                        // the millisecond branch.
                        if (coeDataItemTime.DisplayUnit == "s")
                        {
                            return TimeSpan.FromSeconds(dOffsetTimeInUs.Value);
                        }
                        else
                        {
                            return TimeSpan.FromMilliseconds(dOffsetTimeInUs.Value / 1000000.0);
                        }
                    }
                }
            }

            return TimeSpan.Zero;
        }

        /// <summary>
        /// Applies a list of startup items to the CoE parameters and saves the startup list.
        /// Returns 0 on success, 1 when the startup list or parameters are missing, 1536 when no
        /// item could be set, and 1539 as soon as a non-CoE item is met. Exceptions are rethrown to
        /// the caller.
        /// </summary>
        internal long AdjustStartuplistWithDMStartuplistItems(Startuplist startuplist, List<ParaData> _parameters, List<DMStartupListItem> dmStartuplistItemList)
        {
            long lResult = 1;
            
            try
            {
                if (startuplist != null && _parameters != null && _parameters.Count > 0)
                {
                    List<CoEDataItem> modifiedCoeDataItemList = new List<CoEDataItem>();
                    foreach (DMStartupListItem dmstartuplistitem in dmStartuplistItemList)
                    {
                        if (dmstartuplistitem is CoEDMStartupListItem)
                        {
                            CoEDMStartupListItem coeDMstartuplistitem = (CoEDMStartupListItem)dmstartuplistitem;
                            int nIndex = coeDMstartuplistitem.Index.ParseHexDecStringToInt();
                            // An empty SubIndex means subindex 0.
                            int nSubIndex = string.IsNullOrEmpty(coeDMstartuplistitem.SubIndex) ? 0 : coeDMstartuplistitem.SubIndex.ParseHexDecStringToInt();
                            CoEDataItem coeDataItem = LookupCoEDataItem(_parameters, nIndex, nSubIndex);
                            if (coeDataItem != null)
                            {
                                // Items not found or not parsable in the current culture are
                                // skipped without a report.
                                if (coeDataItem.SetDisplayValue(WhichValue.SetValue, coeDMstartuplistitem.Data, TcLogic.CurrentCulture, true))
                                {
                                    modifiedCoeDataItemList.Add(coeDataItem);
                                }
                            }
                        }
                        else
                        {
                            // Returns before any startup command is written, although earlier
                            // items in the list already have their SetValue changed.
                            return 1539;
                        }
                    }
                    if (modifiedCoeDataItemList.Count > 0)
                    {
                        foreach (CoEDataItem modiCoeDataItem in modifiedCoeDataItemList)
                        {
                            // Commands are written only after the whole list was processed, so a
                            // rejected list writes none of them.
                            startuplist.EnsureCoEInitCmd(modiCoeDataItem);
                        }
                        // The startup list is saved once, after all commands are in place.
                        TcLogic.SaveStartuplist(false, false);
                        lResult = 0;
                    }
                    else
                    {
                        lResult = 1536;
                    }
                }
            }
            catch
            {
                throw;
            }
            return lResult;
        }

        /// <summary>
        /// Splits a raw command response into a status byte, a second byte and the remaining
        /// service data.
        /// </summary>
        internal class CoECmdResponse
        {
            internal byte[] rawData;
            internal byte status;
            protected byte resv_ETG1020; // for "? ETG.1020 applies:"
            internal byte[] serviceResponseData;

            public CoECmdResponse(byte[] byteArr, int nByteCount)
            {
                rawData = byteArr;
                status = 0;
                resv_ETG1020 = 0;
                // Fields are filled only when the buffer holds at least nByteCount bytes and
                // nByteCount is at least 2; otherwise status stays 0 and serviceResponseData stays
                // null. For example, 6 bytes give the status, the second byte and 4 bytes of
                // service data.
                if (byteArr.Length >= nByteCount && nByteCount >= 2)
                {
                    status = byteArr[0];
                    resv_ETG1020 = byteArr[1];
                    if (nByteCount > 2)
                    {
                        serviceResponseData = new byte[nByteCount - 2];
                        Array.Copy(byteArr, 2, serviceResponseData, 0, nByteCount - 2);
                    }
                }
            }
        }

        /// <summary>
        /// Gives the writable mapped parameters their default values back, removes their startup
        /// commands and resets the commands of the calculation. Returns 0, or 0x208 when nothing
        /// was set.
        /// </summary>
        protected long ResetMappedParametersToDefault(IDriveTree drvTree, IEnumerable<CoEMappingParaRef> mappingRefs, DMCalcCoE calcCoE)
        {
            // Works on the offline parameter list and the current startup list of TcLogic.
            List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
            Startuplist startuplist = TcLogic.Startuplist;
            int nReset = 0;
            // Distinct keeps an item referenced by several mappings from being reset and counted
            // twice. Null references and read-only items are dropped before that.
            foreach (CoEDataItem item in (mappingRefs ?? Enumerable.Empty<CoEMappingParaRef>()).Select(r => LookupCoEDataItem(_parameters, r)).Where(p => p != null && !p.IsReadOnly).Distinct())
            {
                byte[] defaultValue = item.GetBinaryArrFromValue(WhichValue.DefaultValue);
                if (defaultValue == null)
                    continue;
                item.SetValueFromBinaryArr(WhichValue.SetValue, defaultValue, 0);
                // The startup command is removed whether or not one existed, and the item counts
                // either way, unlike ResetDMCalcCoE, which counts only removals.
                startuplist.RemoveCoEInitCmd(item);
                nReset++;
            }
            if (calcCoE != null)
                nReset += ResetDMCalcCoE(drvTree, calcCoE, startuplist, _parameters);
            // When nothing was reset, the startup list is not saved.
            if (nReset == 0)
                return 0x0208;
            TcLogic.SaveStartuplist(false);
            return 0;
        }
    }
}
