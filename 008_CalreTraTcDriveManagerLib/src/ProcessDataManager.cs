/*
 * Builds an editable model of an EtherCAT slave's process-data configuration, with PDOs grouped by
 * sync manager id, and writes edited configuration back to the I/O tree item. InitReset must run
 * first: it stores the tree item and logic objects, calls Update to rebuild pdoGroups from the
 * slave's ProcessData and slot modules, and empties the static cache of available entries. Cleanup
 * brings the visible SM2/SM3 PDOs and slot module PDO arrays in line with the device description,
 * then calls Save if anything changed. Save copies the configured PDO indices into the Sm2–Sm7
 * assignment arrays, realigns entry layouts, serializes the result as XML and passes it to
 * twinCATLogic.EnsureConsumeXml. The remaining public methods look up, test, include or exclude
 * single entries by index and subindex across the groups built by Update.
 */
using Privalix.TcDriveCommon;
using CalreTra.TcBaseData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using TCatSysManagerLib;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Errors go through the DMReportable base, which receives the reporter given to the
    /// constructor; Save reports caught exceptions with base.WriteReport, and UpdateGroupedPdoList
    /// passes Reporter on to every DMPdoType it creates.
    /// </summary>
    public class ProcessDataManager : DMReportable
    {
        /// <summary>
        /// System manager item for the drive. It stays null until InitReset runs, and Update,
        /// Cleanup and Save do nothing while it is null.
        /// </summary>
        TcSmTreeItem ioItem = null;
        /// <summary>
        /// Parsed view of the tree item. Update replaces it with ioItem.GetTreeItem() whenever
        /// ioItem is set; otherwise the value given to InitReset is kept.
        /// </summary>
        TreeItem treeItem = null;
        /// <summary>
        /// Supplies the protocol type, ParaManager, SlotsManager, offline parameter list, current
        /// culture and the drive helper that other methods consult.
        /// </summary>
        TwinCATLogic twinCATLogic = null;
        /// <summary>
        /// Set only when InitReset gets a non-null twinCATLogic. With a null logic object, the
        /// previous paraManager is kept.
        /// </summary>
        ParaDataManager paraManager = null;
        /// <summary>
        /// Points at the ProcessData object inside treeItem. Save edits it in place before
        /// serializing it, so it must come from the same Update as pdoGroups.
        /// </summary>
        EtherCATSlaveProcessData processData = null;
        /// <summary>
        /// Slot array from the tree item. Cleanup maps a PDO's slot to SlotsManager.Slots by its
        /// position in this array, so both must keep the same order.
        /// </summary>
        EtherCATSlaveSlot[] slots = null;
        /// <summary>
        /// Maps a sync manager id to the PDOs assigned to it. Update clears and rebuilds it, and
        /// every lookup and edit method searches it.
        /// </summary>
        Dictionary<int, DMPdoList> pdoGroups = new Dictionary<int, DMPdoList>();

        /// <summary>
        /// Static, so it is shared by every instance. Entries are keyed by slot reference, PDO
        /// direction and property name, and a call to InitReset on any instance clears the whole
        /// list.
        /// </summary>
        static List<AvailibleEntriesMap> availibleEntriesMaplist = new List<AvailibleEntriesMap>();


        /// <summary>
        /// When true and a slot is given, GetAllAvailibleEntries only considers CoE parameters
        /// whose SlotId and ModuleIndent match that slot's ids.
        /// </summary>
        static readonly bool onlyInSlot = true;

        /// <summary>
        /// Sets no state. Until InitReset has been called, all fields are null and pdoGroups is
        /// empty.
        /// </summary>
        public ProcessDataManager(ITcDriveReporter reporter)
            : base(reporter)
        {
            
        }

        /// <summary>
        /// The order of steps matters: Update reads paraManager for the fixed-attribute check, so
        /// paraManager is assigned before Update runs. The cache is emptied last.
        /// </summary>
        public void InitReset(TcSmTreeItem ioItem, TreeItem treeItem, TwinCATLogic twinCATLogic)
        {
            this.ioItem = ioItem;
            this.treeItem = treeItem;
            this.twinCATLogic = twinCATLogic;

            if (twinCATLogic != null)
            {
                this.paraManager = twinCATLogic.ParaManager;
            }
            Update();

            // Cached entry lists were built from the previous parameter set and slot objects, so
            // they are dropped once the model has been rebuilt.
            availibleEntriesMaplist.Clear();
        }

        /// <summary>
        /// Runs only when a tree, ioItem and processData are all present. Any exception is
        /// swallowed, and nothing is saved unless at least one change was counted. The visibility
        /// arguments are passed through unchanged to DriveLogic.CheckPdoUIVisible.
        /// </summary>
        internal void Cleanup(IDriveTree drvTree, bool isShowOnlyCurrent, DriveLogic.ParaUIVisibleFilterOption paraUIVisibleFilter, uint? selectedModuleIdent, string selectedSlotName)
        {
            try
            {
                if (drvTree != null && ioItem != null && processData != null)
                {
                    // Under SoE, an entry only matches a description entry when both index and
                    // subindex agree. Other protocols compare the index alone.
                    bool bIsSoE = twinCATLogic.ProtocalType == EcProtocolType.SoE;
                    var root = drvTree.GetRootDMDrive();
                    int nChanges = 0;

                    foreach (KeyValuePair<int, DMPdoList> kv in PdoGroups)
                    {
                        int nSm = kv.Key;
                        DMPdoList pdoList = kv.Value;

                        // Only the Rx and Tx groups are reconciled. PDOs in other sync manager
                        // groups are left as they are.
                        if (nSm == 2 || nSm == 3)// 2:Rx , 3:Tx
                        {
                            foreach (var dmPdo in pdoList.AllPdos)
                            {
                                // Only PDOs that are visible, carry no CRC32 and have Su 0 are
                                // checked against the device description. A PDO that fails any of
                                // these tests, has no matching description PDO, or whose
                                // description Sm is not 0, 2 or 3 falls through to the slot step
                                // below.
                                if (DriveLogic.CheckPdoUIVisible(dmPdo, drvTree, root, twinCATLogic, isShowOnlyCurrent, paraUIVisibleFilter, selectedModuleIdent, selectedSlotName) && !dmPdo.HasCrc32 && dmPdo.Pdo.Su == 0)
                                {
                                    // The description PDO is found by comparing numeric indices,
                                    // in the RxPdo or TxPdo list depending on the PDO's direction.
                                    PdoType planPdo = null;
                                    if (dmPdo.PdoType == PdoTypeEnum.Rx)
                                    {
                                        planPdo = paraManager.EtherCatDevice?.RxPdo?.FirstOrDefault(p => p.Index.Value.ParseHexDecStringToInt() == dmPdo.Pdo.Index.Value.ParseHexDecStringToInt());
                                    } 
                                    else if (dmPdo.PdoType == PdoTypeEnum.Tx)
                                    {
                                        planPdo = paraManager.EtherCatDevice?.TxPdo?.FirstOrDefault(p => p.Index.Value.ParseHexDecStringToInt() == dmPdo.Pdo.Index.Value.ParseHexDecStringToInt());
                                    }

                                    if (planPdo != null)
                                    {
                                        // The description does not assign this PDO by default, so
                                        // it is switched off unless marked Mandatory. The continue
                                        // skips the slot step for it.
                                        if (planPdo.Sm == 0)
                                        {
                                            if (dmPdo.IsIncluded && !planPdo.Mandatory)
                                            {
                                                dmPdo.IsIncluded = false;
                                                nChanges++;
                                            }
                                            continue;
                                        }
                                        else if (planPdo.Sm == 2 || planPdo.Sm == 3)
                                        {
                                            // For an included PDO, each non-fixed entry is
                                            // included or excluded depending on whether the
                                            // description PDO lists it. A PDO that is currently
                                            // excluded is only switched on, and its entries are
                                            // not touched in this pass.
                                            if (dmPdo.IsIncluded)
                                            {
                                                foreach (var pdoEntry in dmPdo.AllEntries)
                                                {
                                                    // Fixed entries are never included or excluded here.
                                                    if (pdoEntry.Fixed)
                                                        continue;

                                                    int nIndex = pdoEntry.Index.Value.ParseHexDecStringToInt();
                                                    int? nSubIndex = null;

                                                    bool bShouldInclude = false;

                                                    if (!string.IsNullOrEmpty(pdoEntry.SubIndex))
                                                    {
                                                        nSubIndex = pdoEntry.SubIndex.ParseHexDecStringToInt();
                                                    }

                                                    // For example, if the description lists index 0x1234
                                                    // with subindex 2, a CoE entry 0x1234:05 is still
                                                    // kept because only the index is compared, while
                                                    // under SoE it would be excluded.
                                                    if (bIsSoE)
                                                    {
                                                        bShouldInclude = planPdo?.Entry.FirstOrDefault(e => e.Index.Value.ParseHexDecStringToInt() == nIndex && !string.IsNullOrEmpty(e.SubIndex) && nSubIndex != null && e.SubIndex.ParseHexDecStringToInt() == nSubIndex.Value) != null;
                                                    }
                                                    else
                                                    {
                                                        bShouldInclude = planPdo?.Entry.FirstOrDefault(e => e.Index.Value.ParseHexDecStringToInt() == nIndex) != null;
                                                    }

                                                    if (bShouldInclude)
                                                    {
                                                        // IncludeEntry and ExcludeEntry are counted as
                                                        // changes only when they return true.
                                                        if (dmPdo.IncludeEntry(pdoEntry))
                                                        {
                                                            nChanges++;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (dmPdo.ExcludeEntry(pdoEntry))
                                                        {
                                                            nChanges++;
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                dmPdo.IsIncluded = true;
                                                nChanges++;
                                            }
                                            continue;
                                        }
                                    }
                                }

                                // Slot step. Whenever the module in the slot is known to
                                // SlotsManager, the module's PDO arrays are replaced by the ones
                                // SlotsManager derives for it.
                                if (dmPdo.Slot != null)
                                {
                                    // Gets the slot's position in the slots array. The same
                                    // position is then used to read SlotsManager.Slots.
                                    var slotIndex = Array.IndexOf(slots, dmPdo.Slot);

                                    if (dmPdo.Slot.Module != null)
                                    {
                                        var slotType = twinCATLogic.SlotsManager.Slots[slotIndex];

                                        // The module type is matched by comparing the numeric
                                        // ModuleIdent values.
                                        var moduleType = slotType.ModuleList.FirstOrDefault(m => m.Type.ModuleIdent.ParseHexDecStringToUint() == dmPdo.Slot.Module.ModuleIdent.ParseHexDecStringToUint());
                                        if (moduleType != null)
                                        {
                                            var rxpdos = twinCATLogic.SlotsManager.GetPdos(slotType, moduleType, PdoTypeEnum.Rx);
                                            // The array is replaced and counted as a change only
                                            // when Extra.IsSamePdoArr reports a difference. Tx
                                            // PDOs are checked separately below.
                                            if (!Extra.IsSamePdoArr(rxpdos, dmPdo.Slot.Module.RxPdo))
                                            {
                                                dmPdo.Slot.Module.RxPdo = rxpdos;
                                                nChanges++;
                                            }

                                            var txpdos = twinCATLogic.SlotsManager.GetPdos(slotType, moduleType, PdoTypeEnum.Tx);
                                            if (!Extra.IsSamePdoArr(txpdos, dmPdo.Slot.Module.TxPdo))
                                            {
                                                dmPdo.Slot.Module.TxPdo = txpdos;
                                                nChanges++;
                                            }
                                        }
                                    }

                                }
                            }
                        }

                    }

                    if (nChanges > 0)
                    {
                        // Passes true, so PDOs that need realignment get the optimized layout,
                        // which uses parameter data.
                        Save(true);// to correct PDOs SM2, SM3 in ProcessData and slots
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Fully rebuilds pdoGroups, processData and slots from the tree item. Because these are
        /// cleared first, a tree item without EtherCAT slave data leaves the model empty.
        /// </summary>
        public void Update()
        {
            ClearPdoGroups();

            processData = null;
            slots = null;

            if (ioItem != null)
            {
                treeItem = ioItem.GetTreeItem() as TreeItem;
            }

            if (treeItem != null && treeItem.EtherCAT != null && treeItem.EtherCAT.Slave != null)
            {
                if (treeItem.EtherCAT.Slave.ProcessData != null)
                {
                    processData = treeItem.EtherCAT.Slave.ProcessData;

                    // True only when a paraManager exists and its product revision string matches
                    // the DriveLogic.ELJP72xx pattern. It enables the Fixed-attribute correction,
                    // and only for device-level PDOs; slot PDOs below never get it.
                    bool bBitsArrangementCheck = paraManager != null ? Regex.IsMatch(paraManager.GetProductRevString(), DriveLogic.ELJP72xx) : false;

                    if (processData.RxPdos != null && processData.RxPdos.Count > 0)
                    {
                        // For example, if the first PDO has Sm unspecified and the second has Sm
                        // 2, the group id is 2. PDOs with Sm 0 are ignored when choosing the
                        // group.
                        int? nSmId = GetPdoSmId(processData.RxPdos.ToArray());
                        if (nSmId == null) nSmId = 2; // always put into SM2 if unavailable

                        // All Rx PDOs go into the single group chosen above, even if an individual
                        // PDO names a different Sm.
                        UpdateGroupedPdoList(nSmId.Value, PdoTypeEnum.Rx, processData.RxPdos, null, bBitsArrangementCheck);
                    }

                    if (processData.TxPdos != null && processData.TxPdos.Count > 0)
                    {
                        int? nSmId = GetPdoSmId(processData.TxPdos.ToArray());
                        if (nSmId == null) nSmId = 3; // always put into SM3 if unavailable

                        UpdateGroupedPdoList(nSmId.Value, PdoTypeEnum.Tx, processData.TxPdos, null, bBitsArrangementCheck);
                    }

                }

                if (treeItem.EtherCAT.Slave.Slots != null && treeItem.EtherCAT.Slave.Slots.Count() > 0)
                {
                    // Slot module PDOs are added to the same sync manager groups as the
                    // device-level PDOs. Each DMPdoType records its slot so that Save and Cleanup
                    // can tell the two kinds apart.
                    slots = treeItem.EtherCAT.Slave.Slots;

                    foreach (var slot in slots)
                    {
                        if (slot.Module != null)
                        {
                            if (slot.Module.RxPdo != null && slot.Module.RxPdo.Count() > 0)
                            {
                                int? nSmId = GetPdoSmId(slot.Module.RxPdo);
                                if (nSmId == null) nSmId = 2; // always put into SM2 if unavailable
                                UpdateGroupedPdoList(nSmId.Value, PdoTypeEnum.Rx, slot.Module.RxPdo.ToList(), slot);
                            }

                            if (slot.Module.TxPdo != null && slot.Module.TxPdo.Count() > 0)
                            {
                                int? nSmId = GetPdoSmId(slot.Module.TxPdo);
                                if (nSmId == null) nSmId = 3; // always put into SM3 if unavailable
                                UpdateGroupedPdoList(nSmId.Value, PdoTypeEnum.Tx, slot.Module.TxPdo.ToList(), slot);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns a cached list when one exists for the same slot object, direction and property
        /// name. nSlotId and nMoudleIndent are not part of the key. A null result, which means an
        /// empty parameter list, is not cached and comes back as a new empty list, so the next call
        /// tries again.
        /// </summary>
        internal static List<EtherCATSlavePdoEntryType> LookupAllAvaiibleEntries(ParaDataManager paraManager, List<ParaData> paralist, PdoTypeEnum pdoTypeEnum, EtherCATSlaveSlot slot, int? nSlotId, uint? nMoudleIndent
            , string pdoMapPropName, ITcDriveReporter reporter)
        {
            var cachedMap = availibleEntriesMaplist.FirstOrDefault(l => l.Slot == slot && l.PdoType == pdoTypeEnum && l.PdoMapPropName == pdoMapPropName);
            if (cachedMap == null)
            {
                var getList = GetAllAvailibleEntries(paraManager, paralist, pdoTypeEnum, slot, nSlotId, nMoudleIndent, pdoMapPropName, reporter);
                if (getList != null)
                {
                    var newMap = new AvailibleEntriesMap { Slot = slot, PdoType = pdoTypeEnum, PdoMapPropName = pdoMapPropName, AllEntries = getList };
                    availibleEntriesMaplist.Add(newMap);
                    cachedMap = newMap;
                }
            }

            // On a cache hit, callers get the cached list instance itself, so changes they make to
            // it show up in later calls.
            return cachedMap?.AllEntries ?? new List<EtherCATSlavePdoEntryType>();
        }

        /// <summary>
        /// One cache record: the available entries for a slot (null for the device level), a PDO
        /// direction and a property-name filter.
        /// </summary>
        class AvailibleEntriesMap
        {
            internal EtherCATSlaveSlot Slot;
            internal PdoTypeEnum PdoType;
            internal string PdoMapPropName;
            internal List<EtherCATSlavePdoEntryType> AllEntries;
        }

        /// <summary>
        /// Builds candidate PDO entries from the parameter list. CoE protocols are those from
        /// CoE_DS402 up to, but not including, SoE in enum order; SoE has its own branch; any other
        /// protocol yields an empty list. Duplicate index/subindex pairs are skipped, and the first
        /// one found wins.
        /// </summary>
        private static List<EtherCATSlavePdoEntryType> GetAllAvailibleEntries(ParaDataManager paraManager, List<ParaData> paralist, PdoTypeEnum pdoTypeEnum, EtherCATSlaveSlot Slot, int? nSlotId, uint? nMoudleIndent
            , string pdoMapPropName, ITcDriveReporter reporter)
        {
            if (paralist == null || paralist.Count == 0)
                return null;

            List<EtherCATSlavePdoEntryType> availibleEntries = new List<EtherCATSlavePdoEntryType>();
            if (paraManager.ProtocalType >= EcProtocolType.CoE_DS402 && paraManager.ProtocalType < EcProtocolType.SoE)
            {
                List<ParaData> paralist_in_slot = paralist;
                if (Slot != null && ProcessDataManager.onlyInSlot)
                {
                    // Both SlotId and ModuleIndent must be set and equal to the given ids.
                    // Parameters that are not CoEData are dropped.
                    paralist_in_slot = paralist.FindAll(p => p is CoEData && ((CoEData)p).SlotId != null && ((CoEData)p).ModuleIndent != null && ((CoEData)p).SlotId == nSlotId && ((CoEData)p).ModuleIndent == nMoudleIndent);
                }

                foreach (ParaData paraInSlot in paralist_in_slot)
                {
                    var coeDataInSlot = (CoEData)paraInSlot;

                    // Skips objects whose index is itself one of the module's Tx or Rx PDO
                    // indices, so PDO mapping objects are never offered as entries.
                    if (Slot != null && Slot.Module != null && ((Slot.Module.TxPdo != null && Slot.Module.TxPdo.FirstOrDefault(p => p.Index.Value.ParseHexDecStringToInt() == coeDataInSlot.Index) != null)
                        || (Slot.Module.RxPdo != null && Slot.Module.RxPdo.FirstOrDefault(p => p.Index.Value.ParseHexDecStringToInt() == coeDataInSlot.Index) != null)))
                    {
                        continue;
                    }

                    // Objects with null Flags are skipped entirely. If the object as a whole
                    // qualifies, it becomes one entry with subindex "0"; otherwise each of its
                    // items is tested on its own.
                    if (coeDataInSlot.Flags != null)
                    {
                        if (CheckIfShouldInclude(coeDataInSlot, pdoTypeEnum, pdoMapPropName))
                        {
                            var entry = new EtherCATSlavePdoEntryType();
                            entry.Index = new EntryTypeIndex();
                            entry.Index.Value = coeDataInSlot.Index.ToString();
                            // Slot dependency settings are copied from the profile object's index
                            // when one is present.
                            if (coeDataInSlot.ObjectInProfile != null && coeDataInSlot.ObjectInProfile.Index != null)
                            {
                                entry.Index.DependOnSlotSpecified = coeDataInSlot.ObjectInProfile.Index.DependOnSlotSpecified;
                                entry.Index.DependOnSlot = coeDataInSlot.ObjectInProfile.Index.DependOnSlot;
                                entry.Index.DependOnSlotGroupSpecified = coeDataInSlot.ObjectInProfile.Index.DependOnSlotGroupSpecified;
                                entry.Index.DependOnSlotGroup = coeDataInSlot.ObjectInProfile.Index.DependOnSlotGroup;
                            }
                            entry.SubIndex = "0";
                            entry.Name = new NameType[1];
                            entry.Name[0] = new NameType();
                            entry.Name[0].Value = coeDataInSlot.Name;
                            entry.DataType = new EntryTypeDataType();
                            entry.DataType.Value = TryGetPdoEntryDataTypeString(coeDataInSlot, reporter);
                            entry.BitLen = coeDataInSlot.BitSize;

                            // Duplicates are detected with IsSameEntry, which compares numeric
                            // index and subindex.
                            if (availibleEntries.FirstOrDefault(e => IsSameEntry(e, entry)) == null)
                            {
                                availibleEntries.Add(entry);
                            }
                        }
                        else
                        {
                            if (coeDataInSlot.Items.Count > 0)
                            {
                                foreach (var dataItem in coeDataInSlot.Items)
                                {
                                    if (CheckIfShouldInclude((CoEDataItem)dataItem, pdoTypeEnum, pdoMapPropName))
                                    {
                                        var entry = new EtherCATSlavePdoEntryType();
                                        entry.Index = new EntryTypeIndex();
                                        entry.Index.Value = dataItem.Index.ToString();
                                        // An item without a SubIndex leaves the entry's SubIndex
                                        // null. IsSameEntry treats that as different from "0".
                                        if (((CoEDataItem)dataItem).SubIndex != null)
                                        {
                                            entry.SubIndex = ((CoEDataItem)dataItem).SubIndex.ToString();
                                        }
                                        entry.Name = new NameType[1];
                                        entry.Name[0] = new NameType();
                                        entry.Name[0].Value = dataItem.Name;
                                        // The first display name, when there is one, replaces the
                                        // item's Name.
                                        if (dataItem.DisplayNames != null && dataItem.DisplayNames.Count > 0)
                                        {
                                            entry.Name[0].Value = dataItem.DisplayNames[0].Value;
                                        }
                                        entry.DataType = new EntryTypeDataType();
                                        entry.DataType.Value = TryGetPdoEntryDataTypeString(dataItem, reporter);
                                        entry.BitLen = dataItem.BitSize;

                                        if (availibleEntries.FirstOrDefault(e => IsSameEntry(e, entry)) == null)
                                        {
                                            availibleEntries.Add(entry);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else if (paraManager.ProtocalType == EcProtocolType.SoE)
            {
                foreach (var para in paralist)
                {
                    // Each SoE parameter becomes one entry with subindex "0".
                    var soeData = para as SoEData;

                    // As in CheckIfShouldInclude: RxPdo objects are offered for Rx lists, and
                    // TxPdo objects for Tx lists.
                    if ((soeData.PdoMapping == FlagsPdoMapping.RxPdo && pdoTypeEnum == PdoTypeEnum.Rx)
                        || (soeData.PdoMapping == FlagsPdoMapping.TxPdo && pdoTypeEnum == PdoTypeEnum.Tx))
                    {
                        var entry = new EtherCATSlavePdoEntryType();
                        entry.Index = new EntryTypeIndex();
                        entry.Index.Value = soeData.Index.ToString();
                        entry.SubIndex = "0";
                        entry.Name = new NameType[1];
                        entry.Name[0] = new NameType();
                        entry.Name[0].Value = soeData.Name;
                        entry.DataType = new EntryTypeDataType();
                        entry.DataType.Value = TryGetPdoEntryDataTypeString(soeData, reporter);
                        entry.BitLen = soeData.BitSize;

                        if (availibleEntries.FirstOrDefault(e => IsSameEntry(e, entry)) == null)
                        {
                            availibleEntries.Add(entry);
                        }
                    }
                }
            }

            return availibleEntries;
        }

        /// <summary>
        /// Two entries match when their numeric indices are equal and their subindices are either
        /// both null or empty, or both present and numerically equal. For example, SubIndex "0" and
        /// a null SubIndex do not match. Any exception, such as a null Index, gives false.
        /// </summary>
        private static bool IsSameEntry(EntryType e, EntryType entry)
        {
            try {
                return (e.Index.Value.ParseHexDecStringToInt() == entry.Index.Value.ParseHexDecStringToInt()) 
                    && ((string.IsNullOrEmpty(e.SubIndex) && string.IsNullOrEmpty(entry.SubIndex)) 
                        || (!string.IsNullOrEmpty(e.SubIndex) && !string.IsNullOrEmpty(entry.SubIndex) && e.SubIndex.ParseHexDecStringToInt() == entry.SubIndex.ParseHexDecStringToInt()));
            }
            catch
            {

            }
            return false;
        }

        /// <summary>
        /// Objects flagged for any direction always qualify. The single-direction flags are matched
        /// against pdoTypeEnum (R/RxPdo into Rx, T/TxPdo into Tx). When a property name is given, the object must also carry
        /// a property of that name.
        /// </summary>
        private static bool CheckIfShouldInclude(CoEDataItem coeDataInSlot, PdoTypeEnum pdoTypeEnum, string pdoMapPropName)
        {
            bool bShouldInclude =
                (((SubItemTypeFlags)coeDataInSlot.Flags).PdoMapping == FlagsPdoMapping.AnyRxAndTx
                || ((SubItemTypeFlags)coeDataInSlot.Flags).PdoMapping == FlagsPdoMapping.OptionalRxOrTx
                || ((SubItemTypeFlags)coeDataInSlot.Flags).PdoMapping == FlagsPdoMapping.RxAndTxHasToBeMapped
                || ((SubItemTypeFlags)coeDataInSlot.Flags).PdoMapping == FlagsPdoMapping.TxAndRxHasToBeMapped);

            if (!bShouldInclude)
            {
                bShouldInclude = (pdoTypeEnum == PdoTypeEnum.Rx && (((SubItemTypeFlags)coeDataInSlot.Flags).PdoMapping == FlagsPdoMapping.RxPdo || (((SubItemTypeFlags)coeDataInSlot.Flags).PdoMapping == FlagsPdoMapping.RxHasToBeMapped)))
                    || (pdoTypeEnum == PdoTypeEnum.Tx && (((SubItemTypeFlags)coeDataInSlot.Flags).PdoMapping == FlagsPdoMapping.TxPdo || (((SubItemTypeFlags)coeDataInSlot.Flags).PdoMapping == FlagsPdoMapping.TxHasToBeMapped)));
            }

            if (bShouldInclude && !string.IsNullOrEmpty(pdoMapPropName))
            {
                // If Properties is null, the lookup gives null, so an object is rejected whenever
                // a property name is required.
                bShouldInclude &= coeDataInSlot.Properties?.FirstOrDefault(p => p.Name == pdoMapPropName) != null;
            }

            return bShouldInclude;
        }

        /// <summary>
        /// Maps the parameter's CLR value type to a PLC data type name, such as Int16 to "INT" or
        /// UInt32 to "UDINT". An unmapped type keeps Type.ToString() and logs a warning for CoE and
        /// SoE items. A null ValueType logs an error and returns null, and a null parameter returns
        /// null without a report.
        /// </summary>
        private static string TryGetPdoEntryDataTypeString(ParaData paraData, ITcDriveReporter reporter)
        {
            if (paraData != null)
            {
                var valueType = paraData.ValueType;
                if (valueType != null)
                {
                    var data_type = valueType.ToString();
                    if (valueType == typeof(bool))
                        data_type = "BIT";
                    else if (valueType == typeof(sbyte))
                        data_type = "SINT";
                    else if (valueType == typeof(byte))
                        data_type = "BYTE";
                    else if (valueType == typeof(Int16))
                        data_type = "INT";
                    else if (valueType == typeof(UInt16))
                        data_type = "UINT";
                    else if (valueType == typeof(Int32))
                        data_type = "DINT";
                    else if (valueType == typeof(UInt32))
                        data_type = "UDINT";
                    else if (valueType == typeof(Int64))
                        data_type = "LINT";
                    else if (valueType == typeof(UInt64))
                        data_type = "ULINT";
                    else if (valueType == typeof(float))
                        data_type = "REAL";
                    else if (valueType == typeof(double))
                        data_type = "LREAL";
                    else if (valueType == typeof(string))
                        data_type = "STRING";
                    else if (valueType == typeof(byte[]))
                    {
                        // The upper bound comes from BitSize. For example, 48 bits gives "ARRAY
                        // [0..5] OF BYTE".
                        data_type = string.Format("ARRAY [0..{0}] OF BYTE", (paraData.BitSize / 8) - 1);
                    }
                    else if (paraData is CoEDataItem)
                    {
                        CoEDataItem coedataInSlot = (CoEDataItem)paraData;
                        // Only CoE and SoE items trigger the warning. Other ParaData kinds return
                        // the raw type name without a report.
                        reporter.OutputWarning(string.Format("'{0}' is not implemented in 'TryGetPdoEntryDataTypeString' method for the object '{1} ({2})'.", data_type, coedataInSlot.GetObjectIndexString(), coedataInSlot.Name));
                    }
                    else if (paraData is SoEDataItem)
                    {
                        var soedataInSlot = (SoEDataItem)paraData;
                        reporter.OutputWarning(string.Format("'{0}' is not implemented in 'TryGetPdoEntryDataTypeString' method for the object '{1} ({2})'.", data_type, soedataInSlot.IDN, soedataInSlot.Name));
                    }

                    return data_type;
                }
                else
                {
                    if (paraData is CoEDataItem)
                    {
                        CoEDataItem coedataInSlot = (CoEDataItem)paraData;
                        reporter.OutputError(string.Format("The ValueType of the object '{0} ({1})' is NULL", coedataInSlot.GetObjectIndexString(), coedataInSlot.Name));
                    }
                    else if (paraData is SoEDataItem)
                    {
                        var soedataInSlot = (SoEDataItem)paraData;
                        reporter.OutputError(string.Format("The ValueType of the object '{0} ({1})' is NULL", soedataInSlot.IDN, soedataInSlot.Name));
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the description's sync manager at that position, or null when description data
        /// is missing or smId is at or beyond the end of the Sm array.
        /// </summary>
        public DeviceTypeSM GetDeviceTypeSM(int smId)
        {
            if (paraManager != null && paraManager.EtherCatDevice != null && paraManager.EtherCatDevice.Sm != null
                && (smId < paraManager.EtherCatDevice.Sm.Length))
            {
                return paraManager.EtherCatDevice.Sm[smId];
            }
            return null;
        }

        /// <summary>
        /// Uses the Sm of the first PDO that has Sm specified and greater than zero. It returns
        /// null for a null array or when no PDO qualifies, and the callers then fall back to 2 for
        /// Rx and 3 for Tx.
        /// </summary>
        private int? GetPdoSmId(EtherCATSlavePdoType[] pdos)
        {
            int? nSmId = null;

            if (pdos != null)
            {
                var pdoPhysicalSM = pdos.FirstOrDefault(p => p.SmSpecified && p.Sm > 0);

                if (pdoPhysicalSM != null)
                {
                    nSmId = pdoPhysicalSM.Sm;
                }
            }

            return nSmId;
        }

        /// <summary>
        /// Writes the model back to the I/O item. bShouldOptimized decides whether misaligned PDOs
        /// are laid out with GetOptimizedEntries or with GetSimpleAlignedEntries. Exceptions are
        /// reported, not thrown.
        /// </summary>
        internal void Save(bool bShouldOptimized)
        {
            try
            {
                if (twinCATLogic != null && ioItem != null && processData != null)
                {
                    string treeItemXml = string.Empty;
                    // SM
                    foreach (KeyValuePair<int, DMPdoList> kv in PdoGroups)
                    {
                        int nSm = kv.Key;
                        DMPdoList pdoList = kv.Value;

                        // Only the PDOs that are configured contribute their indices. Each branch
                        // below turns this lazy sequence into an array.
                        var configPdos = pdoList.ConfiguredPdos.Select(dmpdo => dmpdo.Pdo.Index.Value.ParseHexDecStringToInt());

                        // Only groups 2 to 7 are written to an assignment array. Any other group
                        // id is ignored.
                        if (nSm == 2)//Rx
                        {
                            processData.Sm2.Pdos = configPdos.ToArray();
                        }
                        else if (nSm == 3)//Tx
                        {
                            processData.Sm3.Pdos = configPdos.ToArray();
                        }
                        else if (nSm == 4)//SM4
                        {
                            processData.Sm4.Pdos = configPdos.ToArray();
                        }
                        else if (nSm == 5)//SM5
                        {
                            processData.Sm5.Pdos = configPdos.ToArray();
                        }
                        else if (nSm == 6)//SM6
                        {
                            processData.Sm6.Pdos = configPdos.ToArray();
                        }
                        else if (nSm == 7)//SM7
                        {
                            processData.Sm7.Pdos = configPdos.ToArray();
                        }

                        List<EtherCATSlavePdoType> pdos = null;

                        // Device-level PDO bodies are only written back for SM2 and SM3. Groups 4
                        // to 7 only get their assignment list.
                        if (nSm == 2)
                        {
                            pdos = processData.RxPdos;
                        }
                        else if (nSm == 3)
                        {
                            pdos = processData.TxPdos;
                        }

                        if (pdos != null)
                        {
                            foreach (var rxpdo in pdos)
                            {
                                // The model PDO is matched by numeric index. Its Sm and entries
                                // are copied only for PDOs that do not belong to a slot, and the
                                // layout is then realigned.
                                DMPdoType dmPdo = pdoList.AllPdos.FirstOrDefault(p => p.Pdo.Index.Value.ParseHexDecStringToInt() == rxpdo.Index.Value.ParseHexDecStringToInt());
                                if (dmPdo?.Slot == null && dmPdo.Pdo != null)
                                {
                                    rxpdo.Sm = dmPdo.Pdo.Sm;
                                    rxpdo.SmSpecified = dmPdo.Pdo.SmSpecified;
                                    rxpdo.Entry = dmPdo.Pdo.Entry;

                                    CheckSMandAdjustPdoAlignmentsAndOverSampling(rxpdo, bShouldOptimized);
                                }
                            }
                        }
                    }

                    // Serialized after the edits above, so the XML includes the updated
                    // assignments and entries.
                    treeItemXml = processData.GetXElement("ProcessData").ToString();

                    // slots
                    var strSlotXml = string.Empty;
                    if (slots != null)
                    {
                        // Slot module PDOs are realigned in place. Every slot is then serialized,
                        // including slots without a module.
                        foreach (var slot in slots)
                        {
                            if (slot.Module != null)
                            {
                                if (slot.Module.RxPdo != null)
                                {
                                    foreach (var rxpdo in slot.Module.RxPdo)
                                    {
                                        CheckSMandAdjustPdoAlignmentsAndOverSampling(rxpdo, bShouldOptimized);
                                    }
                                }

                                if (slot.Module.TxPdo != null)
                                {
                                    foreach (var txpdo in slot.Module.TxPdo)
                                    {
                                        CheckSMandAdjustPdoAlignmentsAndOverSampling(txpdo, bShouldOptimized);
                                    }
                                }
                            }

                            var strSlot = slot.GetXElement("Slot").ToString();
                            strSlotXml += Environment.NewLine + strSlot;
                        }
                    }

                    if (!string.IsNullOrEmpty(treeItemXml))
                    {
                        // Wraps ProcessData and the Slot elements in the TreeItem/EtherCAT/Slave
                        // structure before handing them to EnsureConsumeXml.
                        treeItemXml = string.Format("<TreeItem><EtherCAT><Slave>{0}{1}</Slave></EtherCAT></TreeItem>", treeItemXml, strSlotXml);
                        twinCATLogic.EnsureConsumeXml(ioItem, treeItemXml);
                    }
                }
            }
            catch (Exception exc)
            {
                base.WriteReport(exc);
            }
        }

        /// <summary>
        /// Adds up bit lengths in order and returns true when a typed entry other than BIT ends off
        /// a byte boundary, or when the total is not a whole number of bytes. For example, a BIT
        /// entry of 1 followed by an INT of 16 ends at bit 17, so the result is true. Entries
        /// without a data type count bits but are never checked on their own.
        /// </summary>
        private bool NeedsBitsAlignment(EtherCATSlavePdoType pdo)
        {
            int nTotalBits = 0;
            foreach (var pdoEntry in pdo.Entry)
            {
                nTotalBits += pdoEntry.BitLen;
                if (pdoEntry.DataType != null && !string.IsNullOrEmpty(pdoEntry.DataType.Value) && pdoEntry.DataType.Value != "BIT")
                {
                    int nRet = 0;
                    Math.DivRem(nTotalBits, 8, out nRet);
                    if (nRet != 0)
                    {
                        return true;
                    }
                }
            }

            int nRet2 = 0;
            Math.DivRem(nTotalBits, 8, out nRet2);
            return (nRet2 != 0);
        }

        private void CheckSMandAdjustPdoAlignmentsAndOverSampling(EtherCATSlavePdoType pdo, bool bShouldOptimized)
        {
            if (pdo != null)
            {
                // if no any entry available in this pdo, then think PDO.Sm = 0
                if (pdo.Entry?.Count > 0)
                {
                    //check & adjust pdo SM
                    if (pdo.Fixed)
                        return;

                    // Fixed PDOs and PDOs outside SM2/SM3 are left exactly as they are.
                    if (pdo.Sm != 2 && pdo.Sm != 3)
                        return;

                    //check & adjust pdo alignment
                    if (NeedsBitsAlignment(pdo))
                    {
                        List<EtherCATSlavePdoEntryType> aligned = new List<EtherCATSlavePdoEntryType>();
                        // The optimized layout needs twinCATLogic for parameter data, so it falls
                        // back to the simple layout without it.
                        if (bShouldOptimized && twinCATLogic != null)
                        {
                            aligned = GetOptimizedEntries(pdo.Entry);
                        }
                        else
                        {
                            aligned = GetSimpleAlignedEntries(pdo.Entry);
                        }

                        pdo.Entry = aligned;
                    }

                    // The oversampling check runs even when no realignment was needed.
                    CheckAndEnsureDetectOversampling(pdo);

                    return;
                }

                // Reached only when the PDO has no entries. Such a PDO is taken out of any sync
                // manager.
                pdo.Sm = 0;
                pdo.SmSpecified = false;
            }
        }

        /// <summary>
        /// Sets DetectOversampling once any entry with a non-zero index occurs more than once, as
        /// judged by IsSameEntry. It never clears the flag, skips entries with index zero, and
        /// swallows exceptions.
        /// </summary>
        private void CheckAndEnsureDetectOversampling(EtherCATSlavePdoType pdo)
        {
            try
            {
                if (!pdo.DetectOversampling)
                {
                    foreach (var pdoEntry in pdo.Entry)
                    {
                        if (pdoEntry.Index != null && pdoEntry.Index.Value.ParseHexDecStringToInt() != 0)
                        {
                            var occurencies = pdo.Entry.Where(e => IsSameEntry(e, pdoEntry));
                            if (occurencies != null && occurencies.Count() > 0)
                            {
                                var item = occurencies.FirstOrDefault();
                                if (occurencies.Count() > 1)
                                {
                                    pdo.DetectOversampling = true;
                                    break;// only one need to be configured
                                }
                            }
                        }
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Two passes. The first keeps fixed entries and typed entries and drops non-fixed entries
        /// without a DataType, which includes padding created here, so running it again rebuilds
        /// the padding. The second lays the kept entries out in their original order, padding
        /// before typed entries other than BIT and at the end.
        /// </summary>
        private List<EtherCATSlavePdoEntryType> GetSimpleAlignedEntries(List<EtherCATSlavePdoEntryType> oriEntries)
        {
            List<EtherCATSlavePdoEntryType> alignedEntries = new List<EtherCATSlavePdoEntryType>();

            foreach (var entry in oriEntries)
            {
                if (entry.Fixed)
                {
                    alignedEntries.Add(entry.Clone());
                }
                else
                {
                    if (entry.DataType != null)
                    {
                        alignedEntries.Add(entry.Clone());
                    }
                }
            }

            List<EtherCATSlavePdoEntryType> fixedEntries = new List<EtherCATSlavePdoEntryType>();

            int nBitOffs = 0;
            foreach (var entry in alignedEntries)
            {
                if (entry.Fixed)
                {
                    var newFixedEntry = entry.Clone();

                    fixedEntries.Add(newFixedEntry);

                    // Fixed entries are appended with no padding before them, but their bits still
                    // move the offset.
                    nBitOffs += entry.BitLen;
                }
                else
                {
                    FillAlignedEntries(fixedEntries, entry, ref nBitOffs);
                }
            }

            // Pads the end to a byte boundary. For example, an offset of 13 leaves a remainder of
            // 5, so 3 padding bits bring it to 16.
            int nRet = 0;
            Math.DivRem(nBitOffs, 8, out nRet);

            if (nRet != 0)
            {
                var align = new EtherCATSlavePdoEntryType();
                align.Index = new EntryTypeIndex();
                align.Index.Value = "#x0";
                align.BitLen = 8 - nRet;

                fixedEntries.Add(align);

                nBitOffs += align.BitLen;
            }

            return fixedEntries;
        }

        /// <summary>
        /// Typed entries other than BIT must start on a byte boundary. For example, at offset 3 an
        /// INT gets 5 padding bits first and ends at 24. BIT entries and untyped entries are
        /// appended at the current offset. nBitOffs is advanced past everything added.
        /// </summary>
        private void FillAlignedEntries(List<EtherCATSlavePdoEntryType> alignedEntries, EtherCATSlavePdoEntryType entry, ref int nBitOffs)
        {
            if (entry.DataType != null && !string.IsNullOrEmpty(entry.DataType.Value) && entry.DataType.Value != "BIT")
            {
                int nRet = 0;
                Math.DivRem(nBitOffs, 8, out nRet);
                if (nRet != 0)
                {
                    var padding = new EtherCATSlavePdoEntryType();
                    padding.Index = new EntryTypeIndex();
                    padding.Index.Value = "#x0";
                    padding.BitLen = 8 - nRet;
                    alignedEntries.Add(padding);

                    nBitOffs += padding.BitLen;
                }

                var newEntry = entry.Clone();
                alignedEntries.Add(newEntry);

                nBitOffs += entry.BitLen;
            }
            else
            {
                var newEntry = entry.Clone();
                alignedEntries.Add(newEntry);

                nBitOffs += entry.BitLen;
            }
        }

        /// <summary>
        /// Optimized layout: fixed entries keep their order and are padded to a byte. The non-fixed
        /// entries are then sorted by index and subindex and laid out group by group for each
        /// index, and the whole list is padded to a byte at the end. Missing comments are filled in
        /// from parameter data.
        /// </summary>
        private List<EtherCATSlavePdoEntryType> GetOptimizedEntries(List<EtherCATSlavePdoEntryType> oriEntries)
        {
            // Without a logic object, the original list is returned, not a copy.
            if (twinCATLogic == null)
                return oriEntries;

            List<EtherCATSlavePdoEntryType> alignedEntries = new List<EtherCATSlavePdoEntryType>();

            List<ParaData> parameters = twinCATLogic.GetOfflineParameterlist();

            List<EtherCATSlavePdoEntryType> fixedEntries = new List<EtherCATSlavePdoEntryType>();
            List<EtherCATSlavePdoEntryType> withoutFixedEntries = new List<EtherCATSlavePdoEntryType>();

            int nFixedOffs = 0;

            foreach (var entry in oriEntries)
            {
                var newEntry = entry.Clone();
                if (string.IsNullOrEmpty(newEntry.Comment))// medentifier comment is firstly used if not customized in template settings
                {
                    var coeData = GetCoEDataItem(parameters, entry);
                    if (coeData != null && coeData.Comments?.Count() > 0)
                    {
                        // The comment text is chosen by the current culture's LCID.
                        newEntry.Comment = coeData.Comments.ToArray().GetCultureName(twinCATLogic.CurrentCulture.LCID);
                    }
                }

                if (entry.Fixed)
                {
                    fixedEntries.Add(newEntry);
                    nFixedOffs += entry.BitLen;
                }
                else
                {
                    withoutFixedEntries.Add(newEntry);
                }
            }

            alignedEntries.AddRange(fixedEntries);

            int nRet = 0;
            Math.DivRem(nFixedOffs, 8,out nRet);

            // Pads after the fixed block so that the non-fixed entries start on a byte boundary.
            // For example, 12 fixed bits get 4 padding bits.
            if (nRet != 0)
            {
                var align = new EtherCATSlavePdoEntryType();
                align.Index = new EntryTypeIndex();
                align.Index.Value = "#x0";
                align.BitLen = 8 - nRet;

                alignedEntries.Add(align);

                nFixedOffs += align.BitLen;
            }

            // This also removes entries with a null Index, so the sort and grouping below never
            // see one.
            withoutFixedEntries.RemoveAll(e => e.Index == null || e.Index.Value.ParseHexDecStringToInt() == 0);// should remove empty padding entry

            // Orders by numeric index, then puts an entry without a subindex before one with a
            // subindex, then orders by numeric subindex. For example, 0x7000:02, 0x7000 and
            // 0x7000:01 become 0x7000, 0x7000:01, 0x7000:02.
            withoutFixedEntries.Sort((EtherCATSlavePdoEntryType x, EtherCATSlavePdoEntryType y) => 
            {
                int nCmp = x.Index.Value.ParseHexDecStringToInt().CompareTo(y.Index.Value.ParseHexDecStringToInt());
                if (nCmp != 0)
                {
                    return nCmp;
                }

                if (string.IsNullOrEmpty(x.SubIndex) && string.IsNullOrEmpty(y.SubIndex))
                {
                    return 0;
                }
                else if (string.IsNullOrEmpty(x.SubIndex) && !string.IsNullOrEmpty(y.SubIndex))
                {
                    return -1;
                }
                else if (!string.IsNullOrEmpty(x.SubIndex) && string.IsNullOrEmpty(y.SubIndex))
                {
                    return 1;
                }
                else
                {
                    int nSubIdxX = x.SubIndex.ParseHexDecStringToInt();
                    int nSubIdxY = y.SubIndex.ParseHexDecStringToInt();

                    return nSubIdxX.CompareTo(nSubIdxY);
                }
            });

            // group by entry.Index
            Dictionary<int, List<EtherCATSlavePdoEntryType>> group_by_idx = new Dictionary<int, List<EtherCATSlavePdoEntryType>>();

            foreach (var entry in withoutFixedEntries)
            {
                // Entries arrive here already sorted, so each group's list keeps the subindex
                // order.
                int nIndex = entry.Index.Value.ParseHexDecStringToInt();
                List<EtherCATSlavePdoEntryType> entriesWithSameIdx = null;
                if (!group_by_idx.TryGetValue(nIndex, out entriesWithSameIdx))
                {
                    entriesWithSameIdx = new List<EtherCATSlavePdoEntryType>();
                    group_by_idx.Add(nIndex, entriesWithSameIdx);
                }

                entriesWithSameIdx.Add(entry);
            }

            int nBitOffs = nFixedOffs;
            foreach (var kv in group_by_idx)
            {
                List<EtherCATSlavePdoEntryType> entries_with_same_index = kv.Value;
                List<EtherCATSlavePdoEntryType> entries_more_align = new List<EtherCATSlavePdoEntryType>();

                // nBitOffs2 counts bits from the start of this index group, not from the start of
                // the PDO. The groups follow one another with no padding between them, so entries
                // wider than one bit are aligned on their offset in the PDO, nBitOffs + nBitOffs2;
                // bit entries take their place in the byte from the start of the group.
                int nBitOffs2 = 0;
                for (int i = 0; i < entries_with_same_index.Count; i ++)
                {
                    var entry_with_same_idx = entries_with_same_index[i];

                    // A null result, which happens when no CoE helper or no parameter is found,
                    // sends the entry to FillAlignedEntries instead.
                    var coeData = GetCoEDataItem(parameters, entry_with_same_idx);
                    if (coeData != null)
                    {
                        if (coeData.BitSize == 1)
                        {
                            int nBitsOffsetInBytes1 = coeData.BitOffs - 16;// the 3rd word means control words, 1st and 2nd words are reserved
                            // nRet is the bit position within its byte, counted after the first 16
                            // bits. For example, BitOffs 21 gives 5 and a remainder of 5.
                            Math.DivRem(nBitsOffsetInBytes1, 8, out nRet);

                            // The first bit in a group gets padding equal to that remainder. With
                            // remainder 5, the group holds 5 padding bits and then the bit, so
                            // nBitOffs2 becomes 6.
                            if (i == 0)
                            {
                                if (nRet != 0)
                                {
                                    var padding = new EtherCATSlavePdoEntryType();
                                    padding.Index = new EntryTypeIndex();
                                    padding.Index.Value = "#x0";
                                    padding.BitLen = nRet;
                                    entries_more_align.Add(padding);

                                    nBitOffs2 += padding.BitLen;
                                }

                               var entry1 = entry_with_same_idx.Clone();
                                entries_more_align.Add(entry1);

                                nBitOffs2 += entry_with_same_idx.BitLen;
                            }
                            else
                            {
                                if (nRet != 0)
                                {
                                    // Later bits are padded up to their full offset after the
                                    // first 16 bits, and only when their remainder is not zero.
                                    // For example, with nBitOffs2 at 6 and BitOffs 26 (10 after
                                    // subtracting 16, remainder 2), 4 padding bits are added and
                                    // the bit ends the group at 11.
                                    if (nBitsOffsetInBytes1 > nBitOffs2)
                                    {
                                        var padding = new EtherCATSlavePdoEntryType();
                                        padding.Index = new EntryTypeIndex();
                                        padding.Index.Value = "#x0";
                                        padding.BitLen = nBitsOffsetInBytes1 - nBitOffs2;
                                        entries_more_align.Add(padding);

                                        nBitOffs2 += padding.BitLen;
                                    }
                                }

                                var entry2 = entry_with_same_idx.Clone();
                                entries_more_align.Add(entry2);

                                nBitOffs2 += entry_with_same_idx.BitLen;
                            }
                        }
                        else
                        {
                            // For example, with 16 bits before the group and 3 bits already in it,
                            // the PDO offset is 19, so 5 padding bits put the entry on bit 24.
                            Math.DivRem(nBitOffs + nBitOffs2, 8, out nRet);
                            if (nRet != 0)
                            {
                                var padding = new EtherCATSlavePdoEntryType();
                                padding.Index = new EntryTypeIndex();
                                padding.Index.Value = "#x0";
                                padding.BitLen = 8 - nRet;

                                entries_more_align.Add(padding);

                                nBitOffs2 += padding.BitLen;
                            }

                            var entry1 = entry_with_same_idx.Clone();
                            entries_more_align.Add(entry1);

                            nBitOffs2 += entry_with_same_idx.BitLen;
                        }
                    }
                    else
                    {
                        // Converts to a PDO-relative offset for FillAlignedEntries and then back
                        // again. For example, nBitOffs 16 plus nBitOffs2 3 gives 19; a typed entry
                        // of 16 bits after 5 padding bits ends at 40, so nBitOffs2 becomes 24.
                        int nGroupOffs = nBitOffs + nBitOffs2;
                        FillAlignedEntries(entries_more_align, entry_with_same_idx, ref nGroupOffs);
                        nBitOffs2 = nGroupOffs - nBitOffs;
                    }
                }

                alignedEntries.AddRange(entries_more_align);

                nBitOffs += nBitOffs2;
            }

            nRet = 0;
            // Final padding to a whole byte. For example, ending at 41 bits adds 7.
            Math.DivRem(nBitOffs, 8, out nRet);

            if (nRet != 0)
            {
                var align = new EtherCATSlavePdoEntryType();
                align.Index = new EntryTypeIndex();
                align.Index.Value = "#x0";
                align.BitLen = 8 - nRet;

                alignedEntries.Add(align);

                nBitOffs += align.BitLen;
            }

            return alignedEntries;
        }

        /// <summary>
        /// Looks up the parameter item only when the drive helper is a CoETcDriveHelperBase. A null
        /// SubIndex is looked up as 0, and any exception or other helper gives null.
        /// </summary>
        private CoEDataItem GetCoEDataItem(List<ParaData> _parameters, EtherCATSlavePdoEntryType entry)
        {
            try
            {
                if (twinCATLogic != null && _parameters != null)
                {
                    if (entry?.Index != null && twinCATLogic.TcDriveHelper is CoETcDriveHelperBase)
                    {
                        return ((CoETcDriveHelperBase)twinCATLogic.TcDriveHelper).LookupCoEDataItem(_parameters,
                            entry.Index.Value.ParseHexDecStringToInt(), entry.SubIndex != null ? entry.SubIndex.ParseHexDecStringToInt() : 0);
                    }
                }
            }
            catch
            {

            }
            return null;
        }
        /// <summary>
        /// Returns one Slot element for each slot, in array order.
        /// </summary>
        private XElement[] GetSlotsXElement(EtherCATSlaveSlot[] slots)
        {
            List<XElement> list = new List<XElement>();
            foreach (var item in slots)
            {
                list.Add(item.GetXElement("Slot"));
            }

            return list.ToArray();
        }

        private void ClearPdoGroups()
        {
            pdoGroups.Clear();
        }

        /// <summary>
        /// Creates a group the first time its smId is used, with the direction of that first list.
        /// Each PDO gets its own DMPdoType with the direction passed here, after the optional
        /// Fixed-attribute correction.
        /// </summary>
        private void UpdateGroupedPdoList(int smId, PdoTypeEnum pdoTypeEnum, List<EtherCATSlavePdoType> pdos, EtherCATSlaveSlot slot = null, bool checkAndCorrectFixed = false)
        {
            foreach (EtherCATSlavePdoType pdo in pdos)
            {
                DMPdoList pdolist = null;
                if (!pdoGroups.TryGetValue(smId, out pdolist))
                {
                    pdolist = new DMPdoList(pdoTypeEnum);
                    pdoGroups.Add(smId, pdolist);
                }

                if (pdolist != null)
                {
                    CheckAndCorrectMissingFixedAttribute(pdoTypeEnum, pdo, paraManager, checkAndCorrectFixed);

                    DMPdoType pdoType = new DMPdoType(smId, pdoTypeEnum, pdo, paraManager, slot, Reporter);
                    pdolist.AllPdos.Add(pdoType);
                }
            }
        }

        /// <summary>
        /// When enabled, copies Fixed from the description PDO with the same numeric index.
        /// FixedSpecified gets the same value, so a description value of false clears both.
        /// Exceptions are swallowed.
        /// </summary>
        static private void CheckAndCorrectMissingFixedAttribute(PdoTypeEnum pdoTypeEnum, EtherCATSlavePdoType pdo, ParaDataManager paraManager, bool checkAndCorrectFixed)
        {
            try
            {
                if (pdo != null && paraManager != null && checkAndCorrectFixed)
                {
                    PdoType refPdo = null;
                    if (pdoTypeEnum == PdoTypeEnum.Rx)
                    {
                        refPdo = paraManager.EtherCatDevice?.RxPdo?.FirstOrDefault(p => p.Index.Value.ParseHexDecStringToInt() == pdo.Index.Value.ParseHexDecStringToInt());
                    }
                    else if (pdoTypeEnum == PdoTypeEnum.Tx)
                    {
                        refPdo = paraManager.EtherCatDevice?.TxPdo?.FirstOrDefault(p => p.Index.Value.ParseHexDecStringToInt() == pdo.Index.Value.ParseHexDecStringToInt());
                    }

                    if (refPdo != null)
                    {
                        if (pdo.Fixed != refPdo.Fixed)
                            pdo.Fixed = pdo.FixedSpecified = refPdo.Fixed;
                    }
                }
            }
            catch
            {

            }

        }

        /// <summary>
        /// Returns the live dictionary, so callers see the changes made by Update and by the entry
        /// methods.
        /// </summary>
        public Dictionary<int, DMPdoList> PdoGroups
        {
            get { return pdoGroups; }
        }


        /// <summary>
        /// Searches the sync managers in the order given, and the first PDO that contains the entry
        /// wins. It returns null when nothing is found or an exception occurs.
        /// </summary>
        public Tuple<EtherCATSlavePdoEntryType, DMPdoType, DMPdoList> LookupEntryAndItsPdoAndItsPdolist(int nIndex, int nSubIndex, int[] sms, int? Chn = null)
        {
            try
            {
                if (sms != null && PdoGroups != null && PdoGroups.Count > 0)
                {
                    foreach (int nSm in sms)
                    {
                        DMPdoList pdolist = null;
                        if (PdoGroups.TryGetValue(nSm, out pdolist) && pdolist != null)
                        {
                            foreach (DMPdoType dmPdo in pdolist.AllPdos)
                            {
                                if (this.twinCATLogic?.TcDriveHelper is AX5000TcHelper)
                                {
                                    // Filter for AX5000TcHelper drives. Channel 0, also used when
                                    // Chn is null, skips PDOs whose index is above
                                    // PdoIndexOffsetForSoEChannel, and channel 1 skips those below
                                    // it. A PDO exactly at the offset passes for both channels,
                                    // and other channel numbers filter nothing.
                                    int nChannelIndex = Chn != null ? Chn.Value : 0;

                                    if ((nChannelIndex == 0 && (dmPdo.Pdo.Index.Value.ParseHexDecStringToInt() > AX5000TcHelper.PdoIndexOffsetForSoEChannel))
                                        || (nChannelIndex == 1 && (dmPdo.Pdo.Index.Value.ParseHexDecStringToInt() < AX5000TcHelper.PdoIndexOffsetForSoEChannel)))
                                    {
                                        continue;
                                    }
                                }

                                var entries = dmPdo.LookupEntryInPdo(nIndex, nSubIndex);
                                var entryInPdo = entries?.FirstOrDefault();
                                if (entryInPdo != null)
                                {
                                    return new Tuple<EtherCATSlavePdoEntryType, DMPdoType, DMPdoList>(entryInPdo, dmPdo, pdolist);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Returns true when the entry is included in an included PDO. Without searchAllPdos, the
        /// first PDO that contains the entry decides between true and false. With it, the search
        /// goes on and returns false only if every PDO that holds the entry leaves it out. Null
        /// means the entry was not found at all.
        /// </summary>
        public bool? IsEntryIncluded(int nIndex, int nSubIndex, int[] sms, bool searchAllPdos = false, int? Chn = null)
        {
            bool? bFoundUnfixedButExcludedInDefault = null;

            try
            {
                if (sms != null && PdoGroups != null && PdoGroups.Count > 0)
                {
                    foreach (int nSm in sms)
                    {
                        DMPdoList pdolist = null;
                        if (PdoGroups.TryGetValue(nSm, out pdolist) && pdolist != null)
                        {
                            foreach (DMPdoType dmPdo in pdolist.AllPdos)
                            {
                                if ( this.twinCATLogic?.TcDriveHelper is AX5000TcHelper)
                                {
                                    int nChannelIndex = Chn != null ? Chn.Value : 0;

                                    if ( (nChannelIndex == 0 && (dmPdo.Pdo.Index.Value.ParseHexDecStringToInt() > AX5000TcHelper.PdoIndexOffsetForSoEChannel))
                                        || (nChannelIndex == 1 && (dmPdo.Pdo.Index.Value.ParseHexDecStringToInt() < AX5000TcHelper.PdoIndexOffsetForSoEChannel)))
                                    {
                                        continue;
                                    }
                                }

                                // Entries with an empty SubIndex never match, so objects without a
                                // subindex cannot be found here.
                                var entryInPdo = dmPdo.AllEntries.FirstOrDefault(e => e.Index.Value.ParseHexDecStringToInt() == nIndex && !string.IsNullOrEmpty(e.SubIndex) && e.SubIndex.ParseHexDecStringToInt() == nSubIndex);
                                if (entryInPdo != null)
                                {
                                    if (!searchAllPdos)
                                    {
                                        return dmPdo.IsEntryIncluded(entryInPdo) && dmPdo.IsIncluded;
                                    }
                                    else
                                    {
                                        if (dmPdo.IsEntryIncluded(entryInPdo) && dmPdo.IsIncluded)// the entry is found in configured PDO
                                        {
                                            return true;
                                        }
                                        else
                                        {
                                            bFoundUnfixedButExcludedInDefault = false;// found in PDO but excluded in default setting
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
            return bFoundUnfixedButExcludedInDefault;
        }

        /// <summary>
        /// Includes the entry in the first PDO where it is already included or where IncludeEntry
        /// succeeds, and switches that PDO on if needed. The bool is true when the entry or the
        /// PDO's inclusion changed. If IncludeEntry fails, the search moves on to the next PDO, and
        /// (null, false) means no PDO could take the entry.
        /// </summary>
        public Tuple<EtherCATSlavePdoEntryType, bool> AddEntry(int nIndex, int nSubIndex, int[] sms, int? Chn = null)
        {
            try
            {
                if (sms != null && PdoGroups != null && PdoGroups.Count > 0)
                {
                    foreach (int nSm in sms)
                    {
                        DMPdoList pdolist = null;
                        if (PdoGroups.TryGetValue(nSm, out pdolist) && pdolist != null)
                        {
                            foreach (DMPdoType dmPdo in pdolist.AllPdos)
                            {
                                if (this.twinCATLogic?.TcDriveHelper is AX5000TcHelper)
                                {
                                    int nChannelIndex = Chn != null ? Chn.Value : 0;

                                    if ((nChannelIndex == 0 && (dmPdo.Pdo.Index.Value.ParseHexDecStringToInt() > AX5000TcHelper.PdoIndexOffsetForSoEChannel))
                                        || (nChannelIndex == 1 && (dmPdo.Pdo.Index.Value.ParseHexDecStringToInt() < AX5000TcHelper.PdoIndexOffsetForSoEChannel)))
                                    {
                                        continue;
                                    }
                                }

                                var entryInPdo = dmPdo.AllEntries.FirstOrDefault(e => e.Index.Value.ParseHexDecStringToInt() == nIndex && !string.IsNullOrEmpty(e.SubIndex) && e.SubIndex.ParseHexDecStringToInt() == nSubIndex);
                                if (entryInPdo != null)
                                {
                                    var bIsIncluded = dmPdo.IsEntryIncluded(entryInPdo);
                                    var bNewIncluded = false;
                                    if (!bIsIncluded)
                                    {
                                        bNewIncluded = dmPdo.IncludeEntry(entryInPdo);
                                    }

                                    if (bIsIncluded || bNewIncluded)
                                    {
                                        var bPdoIsIncludedChanged = bNewIncluded;
                                        if (!dmPdo.IsIncluded)
                                        {
                                            dmPdo.IsIncluded = true;
                                            bPdoIsIncludedChanged = true;
                                        }

                                        return new Tuple<EtherCATSlavePdoEntryType, bool>(entryInPdo, bPdoIsIncludedChanged);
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
            return new Tuple<EtherCATSlavePdoEntryType, bool>(null, false);
        }

        /// <summary>
        /// Excludes the entry from the first PDO where it is currently included and returns it, or
        /// returns null. ExcludeEntry's result is ignored, and the PDO stays included even if it
        /// now has no entries.
        /// </summary>
        public EtherCATSlavePdoEntryType RemoveEntry(int nIndex, int nSubIndex, int[] sms, int? Chn = null)
        {
            try
            {
                if (sms != null && PdoGroups != null && PdoGroups.Count > 0)
                {
                    foreach (int nSm in sms)
                    {
                        DMPdoList pdolist = null;
                        if (PdoGroups.TryGetValue(nSm, out pdolist) && pdolist != null)
                        {
                            foreach (DMPdoType dmPdo in pdolist.AllPdos)
                            {
                                if (this.twinCATLogic?.TcDriveHelper is AX5000TcHelper)
                                {
                                    int nChannelIndex = Chn != null ? Chn.Value : 0;

                                    if ((nChannelIndex == 0 && (dmPdo.Pdo.Index.Value.ParseHexDecStringToInt() > AX5000TcHelper.PdoIndexOffsetForSoEChannel))
                                        || (nChannelIndex == 1 && (dmPdo.Pdo.Index.Value.ParseHexDecStringToInt() < AX5000TcHelper.PdoIndexOffsetForSoEChannel)))
                                    {
                                        continue;
                                    }
                                }

                                var entryInPdo = dmPdo.AllEntries.FirstOrDefault(e => e.Index.Value.ParseHexDecStringToInt() == nIndex && !string.IsNullOrEmpty(e.SubIndex) && e.SubIndex.ParseHexDecStringToInt() == nSubIndex);
                                if (entryInPdo != null && dmPdo.IsEntryIncluded(entryInPdo))
                                {
                                    dmPdo.ExcludeEntry(entryInPdo);

                                    return entryInPdo;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Reads the AlternativeSmMapping elements under the first vendor-specific element with the
        /// given name in the device description. It returns null when there are none, and each
        /// assignment receives its position in the node list.
        /// </summary>
        internal List<PredefinedPDOAssignment> GetPredefinedPDOAssignmentList()
        {
            List<PredefinedPDOAssignment> list = null;

            var vendorData = paraManager?.EtherCatDevice?.Info?.VendorSpecific;
            if (vendorData != null && vendorData.Any != null)
            {
                var twincat = vendorData.Any.FirstOrDefault(e => e.Name == "TwinCAT");
                if (twincat != null)
                {
                    var maps = twincat.GetElementsByTagName("AlternativeSmMapping");
                    if (maps != null && maps.Count > 0)
                    {
                        list = new List<PredefinedPDOAssignment>();

                        for (int i = 0; i < maps.Count; i++)
                        {
                            if (maps[i].NodeType == XmlNodeType.Element)
                            {
                                var ele = (XmlElement)maps[i];
                                var refmap = new PredefinedPDOAssignment(ele, i);
                                list.Add(refmap);
                            }
                        }
                    }
                }
                
            }

            return list;
        }
    }
}
