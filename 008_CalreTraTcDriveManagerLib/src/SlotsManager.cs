/*
 * Keeps the drive's list of slot wrappers built from the EtherCAT slave slots of a tree item, and
 * rebuilds it when forced or when the CoE init command for index 0xF030 changes. ConfigSlot,
 * ResetSlot and ResetSlots change a slot's module through InternalConfigSlot and then call
 * SaveSlotsConfig. SaveSlotsConfig writes all slots back as XML into the I/O item, rebuilds the
 * list and syncs the startup-list 0xF030 data with the new module IDs. InitReset must run first,
 * because it stores the I/O item and TwinCAT context that saving needs. GetPdos derives per-slot
 * PDO copies whose indices are shifted by slot or slot-group increments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;

using CalreTra.TcBaseData;
using Privalix.TcDriveCommon;

namespace CalreTra.TcDriveManagerLib
{
    public class SlotsManager : DMReportable
    {
        /// <summary>
        /// CoE object index whose init command carries the slot configuration bytes; compared
        /// against index strings after ParseHexDecStringToInt.
        /// </summary>
        const int cConfigSlotId = 0xF030;

        public SlotsManager(ITcDriveReporter reporter) : base(reporter)
        {
            // Starts empty so IsEmpty and the slot loops work before any InitReset.
            Slots = new List<DMSlotType>();
        }
        /// <summary>
        /// Set by InitReset; SaveSlotsConfig does nothing while ioItem or twinCATLogic is still
        /// null.
        /// </summary>
        private TcSmTreeItem ioItem = null;
        TwinCATLogic twinCATLogic = null;
        private ParaDataManager paraManager = null;

        /// <summary>
        /// Null-aware byte comparison: two nulls are equal, exactly one null is unequal, otherwise
        /// lengths and then each element must match.
        /// </summary>
        private bool IsBytesEqual(byte[] bytesA, byte[] bytesB)
        {
            if (bytesA == null && bytesB == null)
                return true;

            if ((bytesA != null && bytesB == null) || (bytesA == null && bytesB != null))
                return false;

            if (bytesA.Length != bytesB.Length)
                return false;

            var r= bytesA.SequenceEqual(bytesB);

            for (int i = 0; i < bytesA.Length; i++)
            {
                if (bytesA[i] != bytesB[i])
                {
                    return false;
                }
            }

            return true;
        }

        // current configured CoE-Item 0xF030
        private EthernCATSlaveMailboxCoEInitCmd curConfiguredSlotCoEInitCmd = null;

        /// <summary>
        /// Stores the context, then rebuilds Slots only when bforce is set or the 0xF030 command
        /// differs from the cached one. Nothing happens when twinCATLogic is null or the tree item
        /// lacks slots.
        /// </summary>
        public void InitReset(TcSmTreeItem ioItem, TreeItem treeItem, TwinCATLogic twinCATLogic, bool bforce, bool bRaiseNotification)
        {
            this.ioItem = ioItem;
            this.twinCATLogic = twinCATLogic;

            if (twinCATLogic != null)
            {
                var tracer = new DM2PerfermanceTracer("TcDriveManagerLib.SlotsManager.InitReset @" + twinCATLogic.RootTcDMDrive.ProductRevision);

                paraManager = twinCATLogic.ParaManager;

                if (treeItem != null && treeItem.EtherCAT != null && treeItem.EtherCAT.Slave != null && treeItem.EtherCAT.Slave.Slots != null)
                {
                    try
                    {
                        // Takes the first 0xF030 init command from the slave's CoE mailbox, or
                        // null when the mailbox or CoE section is missing.
                        EthernCATSlaveMailboxCoEInitCmd foundConfiguredSlotCoEInitCmd = treeItem.EtherCAT.Slave.Mailbox != null && treeItem.EtherCAT.Slave.Mailbox.CoE != null ? treeItem.EtherCAT.Slave.Mailbox.CoE.InitCmds.FirstOrDefault(c => c.Index.ParseHexDecStringToInt() == cConfigSlotId) : null;

                        // Reload when nothing is cached yet (first call or after a failure), or
                        // when both commands exist and their data bytes differ. A cached command
                        // with no command found in the tree does not reload unless forced.
                        bool bReloadConfig = curConfiguredSlotCoEInitCmd == null || (curConfiguredSlotCoEInitCmd != null && foundConfiguredSlotCoEInitCmd != null && !IsBytesEqual(curConfiguredSlotCoEInitCmd.Data.Value, foundConfiguredSlotCoEInitCmd.Data.Value));

                        if (bforce || bReloadConfig)
                        {
                            // Keeps a clone of the found command as the comparison base for the
                            // next call, or null if none was found.
                            curConfiguredSlotCoEInitCmd = foundConfiguredSlotCoEInitCmd != null ? foundConfiguredSlotCoEInitCmd.Clone() : null;

                            List<DMSlotType> cachingSlots = new List<DMSlotType>();

                            // Slot IDs are positions 0, 1, 2... in the tree's slot order; GetPdos
                            // multiplies this ID by the slot increments.
                            int nSlotId = 0;
                            foreach (var slot in treeItem.EtherCAT.Slave.Slots)
                            {
                                DMSlotType dmSlot = new DMSlotType(nSlotId, slot, paraManager, twinCATLogic.Reporter);

                                cachingSlots.Add(dmSlot);

                                nSlotId++;
                            }
                            // The list is replaced only after every wrapper was built, so an
                            // exception while building leaves the previous slots in place.
                            Slots.Clear();

                            Slots.AddRange(cachingSlots);

                            if (bRaiseNotification)
                                NotifyContentChanged();
                        }
                    }
                    catch (Exception eCOM)
                    {
                        // Clearing the cache forces a reload on the next InitReset.
                        curConfiguredSlotCoEInitCmd = null;
                    }
                }
            }
        }

        public List<DMSlotType> Slots { get; private set; }

        public bool IsEmpty
        {
            get
            {
                return Slots.Count == 0;
            }
        }

        public event EventHandler ContentChanged;
        /// <summary>
        /// Raised by InitReset when bRaiseNotification is set, and once by SaveSlotsConfig after
        /// its own silent rebuild.
        /// </summary>
        public void NotifyContentChanged()
        {
            if (ContentChanged != null)
                ContentChanged(this, EventArgs.Empty);
        }

        public void SaveSlotsConfig()
        {
            if (twinCATLogic != null && ioItem != null)
            {
                try
                {
                    string slotsXml = string.Empty;

                    foreach (var slot in Slots)
                    {
                        // Concatenates each slot's configuration as a Slot element, in Slots
                        // order.
                        slotsXml += slot.ConfigSlot.GetXElement("Slot").ToString();
                    }

                    string xmlString = string.Format("<TreeItem><EtherCAT><Slave><Slots>{0}</Slots></Slave></EtherCAT></TreeItem>", slotsXml);

                    // The wrapper nests the slots under TreeItem/EtherCAT/Slave/Slots so the I/O
                    // item consumes only the slot section.
                    twinCATLogic.EnsureConsumeXml(ioItem, xmlString);

                    // Forced rebuild from the updated tree with notification suppressed, because
                    // ContentChanged is raised explicitly below.
                    this.InitReset(ioItem, ioItem.GetTreeItem(), twinCATLogic, true, false);

                    // Runs after the XML is consumed so it reads the tree item with the new
                    // modules.
                    RefreshConfiguredSlotCoEInitCmdInStartuplist();

                    NotifyContentChanged();

                    twinCATLogic.NotifyContentChanged();
                }
                catch (System.Runtime.InteropServices.COMException eCOM)
                {
                    WriteReport(eCOM, null, false);
                }
            }
        }

        /// <summary>
        /// Updates the startup list's 0xF030 data only when it differs from the tree item's 0xF030
        /// data and the tree data already equals the bytes computed from the current Slots. Any
        /// exception is reported, not thrown.
        /// </summary>
        private void RefreshConfiguredSlotCoEInitCmdInStartuplist()
        {
            try
            {
                if (twinCATLogic != null && twinCATLogic.Startuplist != null && twinCATLogic.Startuplist.CoEInitCmdList != null)
                {
                    var configInitCmd = twinCATLogic.Startuplist.CoEInitCmdList.FirstOrDefault(c => !string.IsNullOrEmpty(c.Index) && c.Index.ParseHexDecStringToInt() == cConfigSlotId);

                    if (configInitCmd != null && configInitCmd.Data != null && configInitCmd.Data.Value != null)
                    {
                        var curConfigData = configInitCmd.Data.Value;

                        var newSlotsConfigBytes = GetSlotsConfigBytes();

                        var treeItem = ioItem.GetTreeItem();

                        if (treeItem != null && treeItem.EtherCAT != null && treeItem.EtherCAT.Slave != null && treeItem.EtherCAT.Slave.Slots != null)
                        {
                            EthernCATSlaveMailboxCoEInitCmd configuredSlotCoEInitCmd = treeItem.EtherCAT.Slave.Mailbox != null && treeItem.EtherCAT.Slave.Mailbox.CoE != null ? treeItem.EtherCAT.Slave.Mailbox.CoE.InitCmds.FirstOrDefault(c => c.Index.ParseHexDecStringToInt() == cConfigSlotId) : null;

                            var beforeChangeSlotsConfigBytes = configuredSlotCoEInitCmd.Data.Value;

                            // True when the freshly computed bytes match the 0xF030 data now held
                            // by the tree item.
                            bool hasConfiguredSlotsChanged = IsBytesEqual(newSlotsConfigBytes, beforeChangeSlotsConfigBytes);

                            // Example: the startup list holds the count-1 data, the tree and the
                            // new bytes both hold count 2; the data differ and the tree matches,
                            // so the startup list receives the new bytes.
                            var changed = (!IsBytesEqual(curConfigData, beforeChangeSlotsConfigBytes) && hasConfiguredSlotsChanged);

                            if (changed)
                            {
                                configInitCmd.Data.Value = newSlotsConfigBytes;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                WriteReport(e, null, false);
            }
        }

        /// <summary>
        /// Builds the 0xF030 payload: a count byte, a zero byte, then four bytes per counted slot
        /// holding its module ID in BitConverter (machine) byte order. Slots without a module write
        /// ID 0.
        /// </summary>
        private byte[] GetSlotsConfigBytes()
        {
            List<byte> slotsConfigBytes = new List<byte>();

            int cntSlots = 0;

            for (int i=0;i<Slots.Count;i++)
            {
                var slot = Slots[i];

                UInt32 moduleId = 0;

                if (slot.ConfigSlot != null && slot.ConfigSlot.Module != null)
                {
                    moduleId = slot.ConfigSlot.Module.ModuleIdent.ParseHexDecStringToUint();
                }

                // Every slot except the last is always counted; the last one only when it has a
                // nonzero module ID. Example: IDs 0x1001, 0, 0 give count 2 and bytes 2, 0, 01 10
                // 00 00, 00 00 00 00 on a little-endian machine.
                if ((i<Slots.Count-1) || (i == Slots.Count - 1 && moduleId > 0))
                {
                    var slotBytes = BitConverter.GetBytes(moduleId);
                    slotsConfigBytes.AddRange(slotBytes);
                    cntSlots++;
                }
            }

            // Inserting at position 0 twice puts the count first and the zero second; the byte
            // cast keeps only the low 8 bits of the count.
            slotsConfigBytes.Insert(0, 0);
            slotsConfigBytes.Insert(0, (byte)cntSlots);

            return slotsConfigBytes.ToArray();
        }

        /// <summary>
        /// Returns null when the index is out of range or the lookup throws (for example a negative
        /// index). Otherwise it returns whether the selected module's ident matches moduleId in the
        /// low 16 bits only, so 0x00021001 matches 0x00011001.
        /// </summary>
        public bool? IsSlotWithModuleConfigured(int nSlotNr, UInt32 moduleId)
        {
            if (nSlotNr < Slots.Count)
            {
                try
                {
                    var slot = Slots[nSlotNr];

                    return slot.SelectedModule != null && slot.SelectedModule.Type.ModuleIdent.ParseHexDecStringToUint().LowWord() == moduleId.LowWord();
                }
                catch (Exception e)
                {
                }
            }
            else
                return null;

            return null;
        }

        internal enum EnsureSlotRet { SlotNotExisted, ModuleNotExisted, NoChnange, ModuleChanged };

        /// <summary>
        /// An index at or past the end of Slots yields SlotNotExisted without any change.
        /// </summary>
        internal EnsureSlotRet ConfigSlot(int nSlotNr, UInt32 moduleId)
        {
            EnsureSlotRet ret = EnsureSlotRet.SlotNotExisted;

            if (nSlotNr < Slots.Count)
            {
                DMSlotType slot = Slots[nSlotNr];
                ret = ConfigSlot(slot, moduleId);
            }

            return ret;
        }

        /// <summary>
        /// Saves only on ModuleChanged, so NoChnange and the failure results leave the
        /// configuration untouched.
        /// </summary>
        internal EnsureSlotRet ConfigSlot(DMSlotType slot, UInt32 moduleId)
        {
            EnsureSlotRet ret = InternalConfigSlot(slot, moduleId);

            if (ret == EnsureSlotRet.ModuleChanged)
            {
                SaveSlotsConfig();
            }

            return ret;
        }

        /// <summary>
        /// Looks for moduleId in the slot's module list by low word. It returns ModuleNotExisted if
        /// the module is absent and NoChnange if the configured module already has that low word.
        /// Otherwise it sets the module and its PDOs and returns ModuleChanged. It never saves;
        /// callers decide that.
        /// </summary>
        private EnsureSlotRet InternalConfigSlot(DMSlotType slot, UInt32 moduleId)
        {
            EnsureSlotRet ret = EnsureSlotRet.SlotNotExisted;

            if (slot != null)
            {
                ModuleType module = slot.ModuleList.FirstOrDefault(m => m.Type.ModuleIdent.ParseHexDecStringToUint().LowWord() == moduleId.LowWord());

                if (module != null)
                {
                    if (slot.ConfigSlot.Module == null || !(slot.ConfigSlot.Module.ModuleIdent.ParseHexDecStringToUint().LowWord() == moduleId.LowWord()))
                    {
                        if (slot.ConfigSlot.Module == null)
                            slot.ConfigSlot.Module = new EtherCATSlaveSlotModuleType();

                        // The ident is copied from the module-list entry, not from moduleId, so
                        // the stored high word comes from the list.
                        slot.ConfigSlot.Module.ModuleIdent = module.Type.ModuleIdent;
                        slot.ConfigSlot.Module.RxPdo = this.GetPdos(slot, module, PdoTypeEnum.Rx);
                        slot.ConfigSlot.Module.TxPdo = this.GetPdos(slot, module, PdoTypeEnum.Tx);

                        ret = EnsureSlotRet.ModuleChanged;
                    }
                    else
                        ret = EnsureSlotRet.NoChnange;
                }
                else
                {
                    ret = EnsureSlotRet.ModuleNotExisted;
                }
            }

            return ret;
        }

        /// <summary>
        /// Out-of-range indices are ignored without feedback.
        /// </summary>
        internal void ResetSlot(int nSlotNr)
        {
            if (nSlotNr < Slots.Count)
            {
                DMSlotType slot = Slots[nSlotNr];

                ResetSlot(slot);
            }
        }

        /// <summary>
        /// Resets every non-fixed slot whose group is listed, to its default module or to no
        /// module. It saves once at the end if anything changed and returns true only then. It
        /// returns false for null or empty groups.
        /// </summary>
        internal bool ResetSlots(params int[] nSlotGroups)
        {
            bool bRet = false;

            if (Slots != null && nSlotGroups != null && nSlotGroups.Length > 0)
            {
                int nCntChanges = 0;

                foreach (var slot in Slots)
                {
                    if (!slot.IsFixed && nSlotGroups.Contains(slot.SlotGroupId))
                    {
                        if (slot.DefaultModule != null)
                        {
                            UInt32 moduleId = slot.DefaultModule.Type.ModuleIdent.ParseHexDecStringToUint();

                            if (this.InternalConfigSlot(slot, moduleId) == EnsureSlotRet.ModuleChanged)
                                nCntChanges++;
                        }
                        else if (slot.ConfigSlot.Module != null)
                        {
                            slot.ConfigSlot.Module = null;
                            nCntChanges++;
                        }
                    }
                }

                if (nCntChanges > 0)
                {
                    bRet = true;
                    this.SaveSlotsConfig();
                }
            }

            return bRet;
        }

        private void ResetSlot(DMSlotType slot)
        {
            if (slot != null && !slot.IsFixed)
            {
                // Saves through ConfigSlot only on an actual change, while the no-default path
                // below always saves, even if no module was set.
                if (slot.DefaultModule != null)
                {
                    UInt32 moduleId = slot.DefaultModule.Type.ModuleIdent.ParseHexDecStringToUint();

                    ConfigSlot(slot, moduleId);
                }
                else
                {
                    slot.ConfigSlot.Module = null;
                    SaveSlotsConfig();
                }
            }
        }

        /// <summary>
        /// Returns the slots of the given group whose module list holds moduleId (low-word match);
        /// the list is empty when none qualify.
        /// </summary>
        internal List<DMSlotType> GetTargetSlots(int slotGroupId, UInt32 moduleId)
        {
            List<DMSlotType> targetSlots = new List<DMSlotType>();

            foreach (var slot in this.Slots)
            {
                if (slot.SlotGroupId == slotGroupId && slot.ModuleList != null)
                {
                    var module = slot.ModuleList.FirstOrDefault(m => m.Type.ModuleIdent.ParseHexDecStringToUint().LowWord() == moduleId.LowWord());

                    if (module != null)
                    {
                        targetSlots.Add(slot);
                    }
                }
            }

            return targetSlots;
        }

        /// <summary>
        /// Copies each Rx or Tx PDO of the module and shifts its index, and its entry indices, by
        /// increments from the slot's description type. It also replaces "[SG]" in names with the
        /// slot group name. It returns null when the slot, its description type or the module is
        /// missing.
        /// </summary>
        public EtherCATSlavePdoType[] GetPdos(DMSlotType slot, ModuleType moduleType, PdoTypeEnum pdoTypeEnum)
        {
            if (slot != null && slot.SlotTypeInDescriptionFile != null && moduleType != null)
            {
                var pdos = new List<EtherCATSlavePdoType>();

                int slotId = slot.SlotId;
                SlotType slotType = slot.SlotTypeInDescriptionFile;
                int? nSlotGroupId = null;
                int? nSlotPdoIncrement = null;
                int? nSlotGroupPdoIncrement = null;
                int? nSlotIndexIncrement = null;
                int? nSlotGroupIndexIncrement = null;

                // Increments stay null when their string is empty; a null increment means no shift
                // is applied.
                if (!string.IsNullOrEmpty(slotType.SlotGroup))
                    nSlotGroupId = slotType.SlotGroup.ParseHexDecStringToInt();

                if (!string.IsNullOrEmpty(slotType.MinInstances))
                    slotType.MinInstances.ParseHexDecStringToInt();

                if (!string.IsNullOrEmpty(slotType.MaxInstances))
                    slotType.MaxInstances.ParseHexDecStringToInt();

                if (!string.IsNullOrEmpty(slotType.SlotPdoIncrement))
                    nSlotPdoIncrement = slotType.SlotPdoIncrement.ParseHexDecStringToInt();

                if (!string.IsNullOrEmpty(slotType.SlotGroupPdoIncrement))
                    nSlotGroupPdoIncrement = slotType.SlotGroupPdoIncrement.ParseHexDecStringToInt();

                if (!string.IsNullOrEmpty(slotType.SlotIndexIncrement))
                    nSlotIndexIncrement = slotType.SlotIndexIncrement.ParseHexDecStringToInt();

                if (!string.IsNullOrEmpty(slotType.SlotGroupIndexIncrement))
                    nSlotGroupIndexIncrement = slotType.SlotGroupIndexIncrement.ParseHexDecStringToInt();

                PdoType[] srcPdos = null;

                if (pdoTypeEnum == PdoTypeEnum.Rx)
                    srcPdos = moduleType.RxPdo;
                else if (pdoTypeEnum == PdoTypeEnum.Tx)
                    srcPdos = moduleType.TxPdo;

                if (srcPdos != null)
                {
                    foreach (var pdo in srcPdos)
                    {
                        if (pdo.Index != null)
                        {
                            EtherCATSlavePdoType configPdo = new EtherCATSlavePdoType();

                            configPdo.CopeFrom(pdo);

                            pdos.Add(configPdo);

                            int nOffsetIndex = pdo.Index.Value.ParseHexDecStringToInt();

                            // A slot dependency takes precedence over a group dependency. Example:
                            // index 0x1600, slot ID 2, SlotPdoIncrement 0x10 give 0x1620.
                            if (pdo.Index.DependOnSlotSpecified && pdo.Index.DependOnSlot)
                            {
                                if (nSlotPdoIncrement.HasValue)
                                    nOffsetIndex += slotId * nSlotPdoIncrement.Value;
                            }
                            else
                            {
                                if (pdo.Index.DependOnSlotGroupSpecified && pdo.Index.DependOnSlotGroup)
                                {
                                    if (nSlotGroupId.HasValue && nSlotGroupPdoIncrement.HasValue)
                                        nOffsetIndex += nSlotGroupId.Value * nSlotGroupPdoIncrement.Value;
                                }
                            }

                            // Written back with ToString, so 0x1620 is stored as the decimal
                            // string "5664".
                            configPdo.Index.Value = nOffsetIndex.ToString();

                            if (configPdo.Name != null)
                            {
                                foreach (var name in configPdo.Name)
                                {
                                    name.Value = name.Value.Replace("[SG]", slot.SlotGroupName);
                                }
                            }

                            // For entries, group dependency is checked first and slot dependency
                            // only as the fallback, the reverse of the PDO index order. Example:
                            // entry 0x7000, group 1, group index increment 0x10 give 0x7010.
                            foreach (var pdoEntry in configPdo.Entry)
                            {
                                if (pdoEntry.Index != null)
                                {
                                    int nOffsetEntryIndex = pdoEntry.Index.Value.ParseHexDecStringToInt();

                                    if (pdoEntry.Index.DependOnSlotGroup && nSlotGroupId.HasValue && nSlotGroupIndexIncrement.HasValue)
                                    {
                                        nOffsetEntryIndex += nSlotGroupId.Value * nSlotGroupIndexIncrement.Value;
                                    }
                                    else
                                    {
                                        if (pdoEntry.Index.DependOnSlot && nSlotIndexIncrement.HasValue)
                                        {
                                            nOffsetEntryIndex += slotId * nSlotIndexIncrement.Value;
                                        }
                                    }

                                    pdoEntry.Index.Value = nOffsetEntryIndex.ToString();

                                    if (pdoEntry.Name != null)
                                    {
                                        foreach (var name in pdoEntry.Name)
                                        {
                                            if (!string.IsNullOrEmpty(name.Value))
                                            {
                                                name.Value = name.Value.Replace("[SG]", slot.SlotGroupName);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                return pdos.ToArray();
            }

            return null;
        }
    }
}
