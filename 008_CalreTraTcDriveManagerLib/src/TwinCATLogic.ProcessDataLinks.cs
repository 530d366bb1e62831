/*
 * Finds EtherCAT process data entries in a slave's configuration tree and maps them to System
 * Manager tree items, whose paths are the item path, an optional slot module name, the PDO name
 * and the variable name joined with "^". GetProcessDataEntrysLinks records the links of matching
 * entries, and RelinkVariableLinksWithExclusion restores that record through LinkVariables,
 * skipping links that are excluded or already present. AddPdoEntries first refreshes ProcessData
 * from the offline parameter list, then adds entries, saves, and optionally notifies. The
 * remaining members either build an instance from a tree item or pass calls to TcDriveHelper,
 * choosing the helper call by its runtime type. Missing helpers and unsupported helper types
 * return fixed defaults.
 */
using CalreTra.TcBaseData;
using CalreTra.TcDriveBase;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using TwinCAT.Ads;

namespace CalreTra.TcDriveManagerLib
{
    public partial class TwinCATLogic : DMReportable, IDisposable
    {
        /// <summary>
        /// Searches one variable item and, when needed, its descendants for a link. A variable
        /// whose LinkedWith array is non-null ends the search at that level: it returns true on an
        /// exact, case-sensitive match (or on any link when checkExactPath is false), and otherwise
        /// returns false without visiting its children. Recursion into children happens only while
        /// LinkedWith is null. A missing TreeItem or VarDef returns false without descending.
        /// </summary>
        static bool IsVariableLinked(TcSmTreeItem varSmTreeItem, string linkedVarPathName, bool checkExactPath = true)
        {
            bool isLinked = false;
            TreeItem treeItem = varSmTreeItem.GetTreeItem();
            if (treeItem != null && treeItem.VarDef != null)
            {
                VarDefTypeLinkedWith[] llinks = treeItem.VarDef.LinkedWith;
                isLinked = llinks != null;
                if (isLinked)
                {
                    if (!checkExactPath)
                    {
                        return true;
                    }
                    else
                    {
                        // With checkExactPath, the answer comes from the Value strings of this
                        // item's own links only.
                        VarDefTypeLinkedWith l = llinks.FirstOrDefault(l => l.Value == linkedVarPathName);
                        return l != null;
                    }
                }

                // Reached only when this item has no link array, so a parent structure is treated
                // as linked if any child is.
                if (varSmTreeItem.ChildCount > 0)
                {
                    foreach (var child in varSmTreeItem.GetChilds())
                    {
                        if (IsVariableLinked(child, linkedVarPathName, checkExactPath))
                        {
                            return true;
                        }
                    }
                }
            }

            return isLinked;
        }

        /// <summary>
        /// Builds a map from resolved variable path to that variable's current links, for every
        /// entry of every PDO whose Sm is in targetSMs. The slave's own TxPdos are scanned before
        /// its RxPdos, and then each slot module's TxPdo and RxPdo arrays. Null arguments or a tree
        /// item without EtherCAT slave data return an empty map.
        /// </summary>
        internal static Dictionary<string, VarDefTypeLinkedWith[]> GetProcessDataEntrysLinks(TcSysManager tcSysMan, TcSmTreeItem ioSmItem, int[] targetSMs, int nCulture = 1033)
        {
            Dictionary<string, VarDefTypeLinkedWith[]> desperateEntries = new Dictionary<string, VarDefTypeLinkedWith[]>();
            try
            {
                if (tcSysMan != null && ioSmItem != null && targetSMs != null)
                {
                    TreeItem treeItem = ioSmItem.GetTreeItem();
                    if (treeItem != null && treeItem.EtherCAT != null && treeItem.EtherCAT.Slave != null)
                    {
                        EtherCATSlaveProcessData pd = treeItem.EtherCAT.Slave.ProcessData;
                        if (pd != null)
                        {
                            List<EtherCATSlavePdoType> pdoList = pd.TxPdos;
                            // Two passes reuse one loop body: row 0 scans the transmit PDOs and
                            // row 1 switches to the receive PDOs.
                            for (int row = 0; row < 2; row++)
                            {
                                if (row == 1)
                                {
                                    pdoList = pd.RxPdos;
                                }
                                if (pdoList != null)
                                {
                                    foreach (EtherCATSlavePdoType pdo in pdoList)
                                    {
                                        if (targetSMs.Contains(pdo.Sm))
                                        {
                                            foreach (EtherCATSlavePdoEntryType entry in pdo.Entry)
                                            {
                                                // For example, a PDO named "P" with entry "A__B"
                                                // gives "P^A", and with ioSmItem.PathName "X" the
                                                // lookup path becomes "X^P^A".
                                                string entryPath = TryGetProcessDataEntryPathNameFromPdo(pdo, entry, nCulture);
                                                if (!string.IsNullOrEmpty(entryPath))
                                                {
                                                    string fullPath = ioSmItem.PathName + "^" + entryPath;
                                                    TcSmTreeItem varTcSmTreeItem = CheckAndGetFinalTcSmTreeItem(tcSysMan, fullPath);
                                                    // CheckAndGetFinalTcSmTreeItem may return the last
                                                    // child of an array variable, so the dictionary key
                                                    // is that resolved item's path and can differ from
                                                    // fullPath.
                                                    VarDefTypeLinkedWith[] links = varTcSmTreeItem?.GetTreeItem()?.VarDef.LinkedWith;
                                                    // Entries without links are not recorded, and when
                                                    // two entries resolve to the same path the first one
                                                    // found keeps its links.
                                                    if (links != null && links.Length > 0 && !desperateEntries.ContainsKey(varTcSmTreeItem.PathName))
                                                    {
                                                        desperateEntries.Add(varTcSmTreeItem.PathName, links);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Slot modules are scanned even when the slave has no ProcessData, and
                        // their paths insert the module name between the slave path and the PDO
                        // name.
                        if (treeItem.EtherCAT.Slave.Slots != null)
                        {
                            foreach (var slot in treeItem.EtherCAT.Slave.Slots)
                            {
                                if (slot.Module != null)
                                {
                                    EtherCATSlavePdoType[] pdoList = slot.Module.TxPdo;
                                    for (int row = 0; row < 2; row++)
                                    {
                                        if (row == 1)
                                        {
                                            pdoList = slot.Module.RxPdo;
                                        }
                                        if (pdoList != null)
                                        {
                                            foreach (EtherCATSlavePdoType pdo in pdoList)
                                            {
                                                if (targetSMs.Contains(pdo.Sm))
                                                {
                                                    foreach (EtherCATSlavePdoEntryType entry in pdo.Entry)
                                                    {
                                                        string entryPath = TryGetProcessDataEntryPathNameFromPdo(pdo, entry, nCulture);
                                                        if (!string.IsNullOrEmpty(entryPath))
                                                        {
                                                            // For example, slave "X", module "M", PDO "P" and
                                                            // entry "A" give "X^M^P^A".
                                                            string fullPath = ioSmItem.PathName + "^" + slot.Module.Name + "^" + entryPath;
                                                            TcSmTreeItem varTcSmTreeItem = CheckAndGetFinalTcSmTreeItem(tcSysMan, fullPath);
                                                            VarDefTypeLinkedWith[] links = varTcSmTreeItem?.GetTreeItem()?.VarDef.LinkedWith;
                                                            if (links != null && links.Length > 0 && !desperateEntries.ContainsKey(varTcSmTreeItem.PathName))
                                                            {
                                                                desperateEntries.Add(varTcSmTreeItem.PathName, links);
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
                }
            }
            catch (Exception)
            {

            }
            // Any exception stops collection, and the entries gathered up to that point are
            // returned.
            return desperateEntries;
        }

        /// <summary>
        /// Replays links recorded in a dictionary shaped like the output of
        /// GetProcessDataEntrysLinks. Each key is looked up again by path, and each recorded link
        /// is passed back to LinkVariables with its offsA, offsB and size. Returns how many
        /// LinkVariables calls completed without throwing.
        /// </summary>
        internal static int RelinkVariableLinksWithExclusion(TcSysManager tcSysMan, Dictionary<string, VarDefTypeLinkedWith[]> dicLinks, string[] excludedStartsWith)
        {
            int nRelinkCnt = 0;
            try
            {
                if (tcSysMan != null && dicLinks?.Count > 0)
                {
                    foreach (KeyValuePair<string, VarDefTypeLinkedWith[]> kvp in dicLinks)
                    {
                        if (!string.IsNullOrEmpty(kvp.Key) && kvp.Value != null)
                        {
                            // A key whose item can no longer be found is skipped, with all of its
                            // links.
                            TcSmTreeItem tcSmItem = tcSysMan.LookupTreeItem(kvp.Key);
                            if (tcSmItem != null && kvp.Value.Length > 0)
                            {
                                foreach (VarDefTypeLinkedWith llinkedTo in kvp.Value)
                                {
                                    string linkedToPathName = llinkedTo.Value;
                                    if (!string.IsNullOrEmpty(linkedToPathName))
                                    {
                                        //we shouldn't relink for some variables because of their uniqueness
                                        bool shouldRelink = true;
                                        if (excludedStartsWith != null && excludedStartsWith.Length > 0)
                                        {
                                            foreach (string excludedStartWith in excludedStartsWith)
                                            {
                                                // Matching is a case-insensitive prefix test. For
                                                // example, an excluded prefix "abc" blocks a target
                                                // "ABC^x".
                                                if (linkedToPathName.StartsWith(excludedStartWith, StringComparison.InvariantCultureIgnoreCase))
                                                {
                                                    shouldRelink = false;
                                                    break;
                                                }
                                            }
                                        }

                                        if (shouldRelink)
                                        {
                                            // An exact link to this target already on the item, or
                                            // on a child when the item itself has no links, means
                                            // no new link is made, so replaying the same
                                            // dictionary twice does not add duplicates.
                                            if (!IsVariableLinked(tcSmItem, linkedToPathName))
                                            {
                                                try
                                                {
                                                    // A failure on one link is swallowed and not
                                                    // counted, and the loop goes on with the next link.
                                                    tcSysMan.LinkVariables(tcSmItem.PathName, linkedToPathName, llinkedTo.offsA, llinkedTo.offsB, llinkedTo.size);
                                                    nRelinkCnt++;
                                                }
                                                catch
                                                {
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
            // An exception outside the per-link try ends the loop early, and the count reached so
            // far is returned.
            return nRelinkCnt;
        }


        /// <summary>
        /// Resolves the tree item for a CoE object index and, optionally, subindex by scanning PDO
        /// definitions. The order is the slave's TxPdos, then its RxPdos, then each slot module's
        /// TxPdo and RxPdo. The first PDO that yields an entry name decides the result, even if the
        /// final lookup returns null. Exceptions propagate to the caller. currentSysman must be
        /// non-null once a match is found.
        /// </summary>
        public static TcSmTreeItem GetCoEProcessDataEntryTcSmTreeItem(TcSysManager currentSysman, TcSmTreeItem smItem, int nIndex, int? nSubIndex = null)
        {
            try
            {
                if (smItem != null)
                {
                    TreeItem treeItem = smItem.GetTreeItem();
                    if (treeItem != null && treeItem.EtherCAT != null && treeItem.EtherCAT.Slave != null)
                    {
                        EtherCATSlaveProcessData pd = treeItem.EtherCAT.Slave.ProcessData;
                        if (pd != null)
                        {
                            List<EtherCATSlavePdoType> pdoList = pd.TxPdos;
                            for (int row = 0; row < 2; row++)
                            {
                                if (row == 1)
                                {
                                    pdoList = pd.RxPdos;
                                }
                                if (pdoList != null)
                                {
                                    // Without nSubIndex, the first entry whose index matches is
                                    // taken, whatever its subindex.
                                    var entryName = TryGetProcessDataEntryPathNameFromPdos(pdoList.ToArray(), nIndex, nSubIndex);
                                    if (!string.IsNullOrEmpty(entryName))
                                    {
                                        string fullPath = smItem.PathName + "^" + entryName;
                                        return CheckAndGetFinalTcSmTreeItem(currentSysman, fullPath);
                                    }
                                }
                            }
                        }
                        // Slots are searched only when no entry name was produced from the slave's
                        // own process data.
                        if (treeItem.EtherCAT.Slave.Slots != null)
                        {
                            foreach (var slot in treeItem.EtherCAT.Slave.Slots)
                            {
                                if (slot.Module != null)
                                {
                                    EtherCATSlavePdoType[] pdoList = slot.Module.TxPdo;
                                    for (int row = 0; row < 2; row++)
                                    {
                                        if (row == 1)
                                        {
                                            pdoList = slot.Module.RxPdo;
                                        }
                                        if (pdoList != null)
                                        {
                                            var entryName = TryGetProcessDataEntryPathNameFromPdos(pdoList, nIndex, nSubIndex);
                                            if (!string.IsNullOrEmpty(entryName))
                                            {
                                                string fullPath = smItem.PathName + "^" + slot.Module.Name + "^" + entryName;
                                                return CheckAndGetFinalTcSmTreeItem(currentSysman, fullPath);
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
                throw;
            }
            return null;
        }

        /// <summary>
        /// Returns the first non-empty entry path produced by the PDOs in array order, or null.
        /// pdos must not be null, because iterating a null array throws and the catch rethrows.
        /// </summary>
        static string TryGetProcessDataEntryPathNameFromPdos(EtherCATSlavePdoType[] pdos, int nIndex, int? nSubIndex, int nCulture = 1033)
        {
            try
            {
                foreach (var pdo in pdos)
                {
                    var entry = TryGetProcessDataEntryPathNameFromPdo(pdo, nIndex, nSubIndex, nCulture);
                    if (!string.IsNullOrEmpty(entry))
                    {
                        return entry;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return null;
        }

        /// <summary>
        /// Resolves an SoE entry for channel nChn by first choosing one PDO by its index and then
        /// the entry matching both nIndex and nSubIndex inside it. Unlike the CoE lookup, slot
        /// modules are not searched.
        /// </summary>
        public static TcSmTreeItem GetSoEProcessDataEntryTcSmTreeItem(TcSysManager currentSysman, int nChn, TcSmTreeItem smItem, int nIndex, int nSubIndex)
        {
            try
            {
                if (smItem != null)
                {
                    TreeItem treeItem = smItem.GetTreeItem();
                    if (treeItem != null && treeItem.EtherCAT != null && treeItem.EtherCAT.Slave != null)
                    {
                        EtherCATSlaveProcessData pd = treeItem.EtherCAT.Slave.ProcessData;
                        if (pd != null)
                        {
                            List<EtherCATSlavePdoType> pdoList = pd.TxPdos;
                            for (int row = 0; row < 2; row++)
                            {
                                // The PDO index is a base plus a per-channel offset: for channel 0
                                // it is 0x10 for transmit and 0x18 for receive, and each further
                                // channel adds PdoIndexOffsetForSoEChannel.
                                int nPdoIndex = 0x10 + AX5000TcHelper.PdoIndexOffsetForSoEChannel * nChn;
                                if (row == 1)
                                {
                                    pdoList = pd.RxPdos;
                                    nPdoIndex = 0x18 + AX5000TcHelper.PdoIndexOffsetForSoEChannel * nChn;
                                }
                                if (pdoList != null)
                                {
                                    // The PDO Index text is parsed with ParseHexDecStringToInt
                                    // before comparison, and only the first PDO with that value is
                                    // used.
                                    var pdo = pdoList.FirstOrDefault(p => p.Index.Value.ParseHexDecStringToInt() == nPdoIndex);
                                    if (pdo != null)
                                    {
                                        var entryName = TryGetProcessDataEntryPathNameFromPdo(pdo, nIndex, nSubIndex);
                                        if (!string.IsNullOrEmpty(entryName))
                                        {
                                            string fullPath = smItem.PathName + "^" + entryName;
                                            return CheckAndGetFinalTcSmTreeItem(currentSysman, fullPath);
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
                throw;
            }
            return null;
        }

        /// <summary>
        /// Looks a full path up in the System Manager and returns the item that should carry the
        /// link. A plain variable returns its own item. A VarType ending in "_ARR" returns the last
        /// child instead, or null if it has no children. An empty VarType, an empty path or a
        /// failed lookup gives null. The found item's VarDef must not be null.
        /// </summary>
        static TcSmTreeItem CheckAndGetFinalTcSmTreeItem(TcSysManager currentSysman, string entryFullPathName)
        {
            if (!string.IsNullOrEmpty(entryFullPathName))
            {
                TcSmTreeItem entryTcSmTreeItem = currentSysman.LookupTreeItem(entryFullPathName);
                if (entryTcSmTreeItem != null)
                {
                    TreeItem varEntryTreeItem = entryTcSmTreeItem.GetTreeItem();
                    if (!string.IsNullOrEmpty(varEntryTreeItem.VarDef.VarType))
                    {
                        if (varEntryTreeItem.VarDef.VarType.EndsWith("_ARR"))
                        {
                            // The loop keeps overwriting this variable, so with children c0, c1
                            // and c2 the result is c2.
                            TcSmTreeItem var_tcSmTreeItem = null;
                            foreach (var arrEntry in entryTcSmTreeItem.GetChilds())
                            {
                                var_tcSmTreeItem = arrEntry;
                            }
                            return var_tcSmTreeItem;
                        }
                        else
                        {
                            return entryTcSmTreeItem;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Picks one entry of a single PDO by index, and also by subindex when one is given, then
        /// formats its path with the overload below. An entry without a SubIndex can never match
        /// when nSubIndex is set. A null pdo or no matching entry returns null.
        /// </summary>
        static string TryGetProcessDataEntryPathNameFromPdo(EtherCATSlavePdoType pdo, int nIndex, int? nSubIndex, int nCulture = 1033)
        {
            if (pdo != null)
            {
                EtherCATSlavePdoEntryType entry = nSubIndex.HasValue ? pdo.Entry.FirstOrDefault(e => e.Index != null && e.Index.Value.ParseHexDecStringToInt() == nIndex && !string.IsNullOrEmpty(e.SubIndex) && e.SubIndex.ParseHexDecStringToInt() == nSubIndex) 
                    : pdo.Entry.FirstOrDefault(e => e.Index != null && e.Index.Value.ParseHexDecStringToInt() == nIndex);
                return TryGetProcessDataEntryPathNameFromPdo(pdo, entry, nCulture);
            }
            return null;
        }
        /// <summary>
        /// Formats "pdoName^varName" from the names chosen by nCulture. Either name missing gives
        /// null.
        /// </summary>
        static string TryGetProcessDataEntryPathNameFromPdo(EtherCATSlavePdoType pdo, EtherCATSlavePdoEntryType entry, int nCulture = 1033)
        {
            if (entry != null)
            {
                string pdoName = pdo.Name.GetCultureName(nCulture);
                if (!string.IsNullOrEmpty(pdoName))
                {
                    string entryName = entry.Name.GetCultureName(nCulture);
                    if (!string.IsNullOrEmpty(entryName))
                    {
                        // Only the text before the first "__" is kept. For example, "Pos__Val"
                        // gives "Pos", while "__Val" leaves an empty prefix and yields null.
                        int index = entryName.IndexOf("__");
                        if (index != -1)
                        {
                            string varName = entryName.Substring(0, index);
                            if (!string.IsNullOrEmpty(varName))
                            {
                                return pdoName + "^" + varName;
                            }
                        }
                        else
                        {
                            return pdoName + "^" + entryName;
                        }
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Adds each listed pair to the process data through the sync managers in sms. The pair's
        /// two values are passed unchanged as the first two arguments of IsEntryIncluded and
        /// AddEntry. A null or empty list, or a missing ProcessData manager, returns DMNotReady.
        /// </summary>
        internal DMErrorCode AddPdoEntries(IDriveTree drvTree, List<Tuple<int, int>> list, bool raiseNodification)
        {
            DMErrorCode nDevErrNr = DMErrorCode.DMNotReady;
            try
            {
                if (list?.Count > 0)
                {
                    // The same sync manager set is used both to refresh the process data and to
                    // check and add every entry.
                    int[] sms = new int[] { 0x02, 0x03 };
                    var pdoConfigurations = GetOfflineParameterlist();
                    // Process data is refreshed from the offline parameters before any inclusion
                    // check, so the checks see the current parameter state.
                    UpdateProcessDataWithParameters(pdoConfigurations, sms);
                    var pdMgr = this.ProcessData;
                    if (pdMgr != null)
                    {
                        int nSucceedCnt = 0;
                        int nExistCnt = 0;
                        // Channel-specific entries use the channel id of a DMInverterChannelType,
                        // and every other tree node uses channel 0.
                        int chn = drvTree is DMInverterChannelType ? ((DMInverterChannelType)drvTree).ChnId : 0;
                        foreach (var data in list)
                        {
                            // Entries already present are counted separately and never added a
                            // second time.
                            var result = pdMgr.IsEntryIncluded(data.Item1, data.Item2, sms, searchAllPdos: false, Chn: chn);
                            if (result.HasValue && result.Value)
                            {
                                nExistCnt++;
                                continue;
                            }
                            var tuple = pdMgr.AddEntry(data.Item1, data.Item2, sms, chn);
                            if (tuple != null && tuple.Item2)
                            {
                                nSucceedCnt++;
                            }
                        }
                        if (nSucceedCnt > 0)
                        {
                            SaveProcessData(false);
                            // Existing entries count against full success. For example, with 3
                            // pairs of which 1 already exists and 2 are added, the result is
                            // DM_AddPdoEntriesIsNotAllExcuted.
                            nDevErrNr = nSucceedCnt == list.Count ? DMErrorCode.NoError : DMErrorCode.DM_AddPdoEntriesIsNotAllExcuted;
                            if (raiseNodification)
                            {
                                NotifyContentChanged();
                            }
                        }
                        else
                        {
                            // Nothing was added. If every pair already existed the result is
                            // DM_AddPdoEntriesIsAlreadyIncluded, and any mix with failures, such
                            // as 2 existing and 1 failing, gives DM_AddPdoEntries_Failed.
                            nDevErrNr = nExistCnt == list.Count ? DMErrorCode.DM_AddPdoEntriesIsAlreadyIncluded : DMErrorCode.DM_AddPdoEntries_Failed;
                        }
                    }
                }
            }
            catch (Exception excec)
            {
                // The returned code is whatever was set before the exception: DMNotReady if
                // SaveProcessData threw, or the computed code if NotifyContentChanged threw.
                WriteReport(excec);
            }
            return nDevErrNr;
        }

        /// <summary>
        /// Builds an instance directly from a configuration tree item, with a null first
        /// constructor argument. The parameter, slot, startup list and process data managers are
        /// set up in a fixed order. Returns null for a null treeItem, or after an exception has
        /// been sent to reporter as text.
        /// </summary>
        public static TwinCATLogic CreateInstanceWithoutAds(TreeItem treeItem, TcDMDrive rootTcDMDrive, TwinCATVersion tcVersion, Privalix.TcDriveCommon.ITcDriveReporter reporter)
        {
            try
            {
                if (treeItem != null)
                {
                    TwinCATLogic instance = new TwinCATLogic(null, reporter);
                    instance.RootTcDMDrive = rootTcDMDrive;
                    instance.protocalType = TryGetProtocolType(treeItem, reporter);

                    // isReady stays false until every manager has been initialised, and is set
                    // true only after the last one succeeds.
                    instance.isReady = false;
                    instance.InitResetParameterManager(treeItem, tcVersion);
                    // When slots are absent they are created before InitResetSlotsManager is
                    // called with the same tree item. If EtherCAT or Slave is itself null, the
                    // call below throws and the factory returns null.
                    if (treeItem.EtherCAT?.Slave?.Slots == null)
                    {
                        instance.CheckAndCreateSlotsIfNecessary(treeItem.EtherCAT.Slave);
                    }
                    instance.InitResetSlotsManager(null, treeItem, false);
                    instance.InitResetStartuplist(null, treeItem);
                    instance.InitResetProcessDataManager(null, treeItem);
                    instance.isReady = true;
                    return instance;
                }
            }
            catch (Exception excep)
            {
                if (reporter != null)
                {
                    reporter.OutputError(excep.ToString());
                }
            }
            return null;
        }

        public bool IsLinearFeedbackSupported(IDriveTree drvTree, FeedbackTypeFeedbackUse feedbackuse)
        {
            return TcDriveHelper != null ? TcDriveHelper.IsLinearFeedbackSupported(drvTree, feedbackuse) : false;
        }

        public void GetSupportedFeedbackInterfaces(IDriveTree drvTree, FeedbackTypeFeedbackUse feedbackTypeFeedbackUse, out Dictionary<KindType, List<AbsolutePositionInterfaceType>> absItfs, out Dictionary<KindType, List<RelativePositionInterfaceType>> relItfs)
        {
            absItfs = null;
            relItfs = null;
            try
            {
                if (TcDriveHelper != null)
                {
                    TcDriveHelper.GetSupportedFeedbackInterfaces(drvTree, feedbackTypeFeedbackUse, out absItfs, out relItfs);
                }
            }
            catch (Exception excep)
            {
                WriteReport(excep, DriveLogic.GetReportSrc(drvTree));
            }
        }

        /// <summary>
        /// Forwards the controller update to the helper according to its runtime type. Only the
        /// AX5000 helper receives nBlock, and the EL70xx helper also receives the offline parameter
        /// list. Any other helper, or none, gives null.
        /// </summary>
        public async Task<ControllerType> UpdateController(IDriveTree drvTree, int? nBlock, WhichValue whichValue)
        {
            if (TcDriveHelper != null)
            {
                if (TcDriveHelper is AX5000TcHelper)
                {
                    return await ((AX5000TcHelper)TcDriveHelper).UpdateController(drvTree, nBlock, whichValue);
                }
                else if (TcDriveHelper is AX8000TcHelper)
                {
                    return await ((AX8000TcHelper)TcDriveHelper).UpdateController(drvTree, whichValue);
                }
                else if (TcDriveHelper is EL70xxTcHelper)
                {
                    return await ((EL70xxTcHelper)TcDriveHelper).UpdateController(drvTree, GetOfflineParameterlist(), whichValue);
                }
            }
            return null;
        }

        /// <summary>
        /// The AX8000 helper ignores nBlock, while the AX5000 helper receives it. Any other helper
        /// type, or none, returns null.
        /// </summary>
        public List<AsynchronDaldaRelMode> GetAvailableAsynchronControlModes(IDriveTree drvTree, int? nBlock)
        {
            if (TcDriveHelper != null)
            {
                if (TcDriveHelper is AX8000TcHelper)
                {
                    return ((AX8000TcHelper)TcDriveHelper).GetAvailableAsynchronControlModes(drvTree);
                }
                else if (TcDriveHelper is AX5000TcHelper)
                {
                    return ((AX5000TcHelper)TcDriveHelper).GetAvailableAsynchronControlModes(drvTree, nBlock);
                }
            }
            return null;
        }

        /// <summary>
        /// Same type dispatch as the asynchronous variant, but the helpers get no block number.
        /// </summary>
        public List<SynchronDaldaRelMode> GetAvailableSynchronControlModes(IDriveTree drvTree)
        {
            if (TcDriveHelper != null)
            {
                if (TcDriveHelper is AX8000TcHelper)
                {
                    return ((AX8000TcHelper)TcDriveHelper).GetAvailableSynchronControlModes(drvTree);
                }
                else if (TcDriveHelper is AX5000TcHelper)
                {
                    return ((AX5000TcHelper)TcDriveHelper).GetAvailableSynchronControlModes(drvTree);
                }
            }
            // Drive types other than AX8000 and AX5000, and a missing helper, fall back to the
            // single mode `DaldaRelWithFeedback`.
            return new List<SynchronDaldaRelMode>() { SynchronDaldaRelMode.DaldaRelWithFeedback };
        }

        /// <summary>
        /// The AX5000 helper receives nBlock and the AX8000 helper does not.
        /// </summary>
        public async Task<AsynchronDaldaRelMode> GetConfiguredAsynchronDaldaRelMode(IDriveTree drvTree, int? nBlock, WhichValue whichValue)
        {
            if (TcDriveHelper != null)
            {
                if (TcDriveHelper is AX8000TcHelper)
                {
                    return await ((AX8000TcHelper)TcDriveHelper).GetConfiguredAsynchronDaldaRelMode(drvTree, whichValue);
                }
                else if (TcDriveHelper is AX5000TcHelper)
                {
                    return await ((AX5000TcHelper)TcDriveHelper).GetConfiguredAsynchronDaldaRelMode(drvTree, nBlock, whichValue);
                }
            }
            // Fallback when no helper, or a helper of another type, is present.
            return AsynchronDaldaRelMode.UFControl;
        }

        public async Task<SynchronDaldaRelMode> GetConfiguredSynchronDaldaRelMode(IDriveTree drvTree, WhichValue whichValue)
        {
            if (TcDriveHelper != null)
            {
                if (TcDriveHelper is AX8000TcHelper)
                {
                    return await ((AX8000TcHelper)TcDriveHelper).GetConfiguredSynchronDaldaRelMode(drvTree, whichValue);
                }
                else if (TcDriveHelper is AX5000TcHelper)
                {
                    return await ((AX5000TcHelper)TcDriveHelper).GetConfiguredSynchronDaldaRelMode(drvTree, whichValue);
                }
            }
            // Fallback matches the default list returned by GetAvailableSynchronControlModes.
            return SynchronDaldaRelMode.DaldaRelWithFeedback;
        }

        /// <summary>
        /// Only the EL70xx and ELNewStepperDriveHelper types are consulted. The EL70xx helper also
        /// receives the offline parameter list.
        /// </summary>
        public async Task<StepperControlType> GetConfiguredStepperControlMode(IDriveTree drvTree, WhichValue whichValue)
        {
            if (TcDriveHelper != null)
            {
                if (TcDriveHelper is EL70xxTcHelper)
                {
                    return await ((EL70xxTcHelper)TcDriveHelper).GetConfiguredStepperControlMode(drvTree, GetOfflineParameterlist(), WhichValue.SetValue);
                }
                else if (TcDriveHelper is ELNewStepperDriveHelper)
                {
                    return await ((ELNewStepperDriveHelper)TcDriveHelper).GetConfiguredStepperControlMode(drvTree, WhichValue.SetValue);
                }
            }
            // Fallback when no helper, or a helper of another type, is present.
            return StepperControlType.Standard;
        }
        public bool IsLinearSynMotorSupported(IDriveTree drvTree)
        {
            return TcDriveHelper != null ? TcDriveHelper.IsLinearSynMotorSupported(drvTree) : false;
        }

        public bool IsAsynchronMotorSupported(IDriveTree drvTree)
        {
            return TcDriveHelper != null ? TcDriveHelper.IsAsynchronMotorSupported(drvTree) : false;
        }
        
        /// <summary>
        /// Decided from the root drive's ProductRevision alone, without the helper. A revision
        /// matching either DriveLogic pattern, or starting with the literal prefix, is unsupported.
        /// </summary>
        public bool IsACMotorSupported(IDriveTree drvTree)
        {
            if (drvTree != null)
            {
                var revision = IDriveTreeHelper.GetRootDMDrive(drvTree).ProductRevision;
                return !Regex.IsMatch(revision, DriveLogic.ELJP70xx) && !Regex.IsMatch(revision, DriveLogic.ELJP74xx) && !Regex.IsMatch(revision, @"^AMP8000");
            }
            // A null drvTree reports AC motors as supported, unlike the helper-based checks, which
            // return false without a helper.
            return true;
        }

        public bool IsThirdPartyMotorSupported(IDriveTree drvTree)
        {
            return TcDriveHelper != null ? TcDriveHelper.IsThirdPartyMotorSupported(drvTree) : false;
        }
        public bool IsElectricCylinderAAxxSupported(IDriveTree drvTree)
        {
            // && binds tighter than ?:, so both drvTree and TcDriveHelper must be non-null before
            // the helper is called.
            return drvTree != null && TcDriveHelper != null ? TcDriveHelper.IsElectricCylinderAAxxSupported(drvTree) : false;
        }

        /// <summary>
        /// Reads the full online parameter list only when the target runtime is started and the
        /// root drive reports itself online. The protocol type picks the CoE or the SoE reader. A
        /// null reader result, another protocol or a caught exception returns null.
        /// </summary>
        public async Task<List<ParaData>> GetOnlineParameterList(CancellationToken token)
        {

            try
            {
                // A token that is already cancelled returns null before any device access.
                if (token.IsCancellationRequested)
                {
                    return null;
                }
                if (IsTargetTwinCATStarted() && RootTcDMDrive.Status.IsDriveOnline)
                {
                    // Protocol values from TcComServerPort inclusive up to 100 exclusive are
                    // handled as CoE, and SoE is checked only when that range does not match.
                    if (((int)ProtocalType >= TcComServerPort) && ((int)ProtocalType < 100))
                    {
                        if (coe != null)
                        {
                            var coEResult = await coe.GetOnlineCoEDataList(token);
                            if (coEResult != null)
                            {
                                // The reader's result is copied into a new List<ParaData>.
                                List<ParaData> results = new List<ParaData>();
                                results.AddRange(coEResult);
                                return results;
                            }
                        }
                    }
                    else if (ProtocalType == EcProtocolType.SoE)
                    {
                        if (soe != null)
                        {
                            var soeResult = await soe.GetOnlineSoEDataList(token);
                            if (soeResult != null)
                            {
                                List<ParaData> results = new List<ParaData>();
                                results.AddRange(soeResult);
                                return results;
                            }
                        }
                    }
                }
            }
            catch (Exception excep)
            {
                WriteReport(excep);
            }
            return null;
        }

        /// <summary>
        /// Reads a single online parameter under the same started and online conditions as
        /// GetOnlineParameterList. For CoE, nIndex is cast to ushort, so indexes are expected in 0
        /// to 65535, and includePlaceHolder is passed on. For SoE, nChn defaults to channel 0.
        /// </summary>
        internal async Task<ParaData> GetOnlineParameter(int nIndex, int? nChn = null, bool includePlaceHolder = false)
        {
            try
            {
                if (IsTargetTwinCATStarted() && RootTcDMDrive.Status.IsDriveOnline)
                {
                    if (((int)ProtocalType >= TcComServerPort) && ((int)ProtocalType < 100))
                    {
                        if (coe != null)
                        {
                            return await coe.GetOnlineCoEData((ushort)nIndex, includePlaceHolder);
                        }
                    }
                    else if (ProtocalType == EcProtocolType.SoE)
                    {
                        if (soe != null)
                        {
                            return await soe.GetOnlineSoEData(nChn.HasValue ? nChn.Value : 0, nIndex);
                        }
                    }
                }
            }
            catch (Exception excep)
            {
                WriteReport(excep);
            }
            return null;
        }

        /// <summary>
        /// Requires a startup list and delegates the decision to it.
        /// </summary>
        public bool CanRefreshCRC()
        {
            return this.Startuplist != null && this.Startuplist.CanRefreshCRC();
        }

        /// <summary>
        /// Runs only for an AX8000 helper that reports CRC support. It does not call CanRefreshCRC,
        /// so the two checks are independent.
        /// </summary>
        public void RefreshCRC()
        {
            if (tcDriveHelper is AX8000TcHelper && ((AX8000TcHelper)tcDriveHelper).IsCRCSupported())
            {
                this.Startuplist.RefreshCRC(this);
            }
        }

        /// <summary>
        /// Without a helper, false is returned, the same value as "not inverted".
        /// </summary>
        public bool GetFeedbackPolarityInvert(IDriveTree drvTree, int nBlockId, FeedbackTypeFeedbackUse feedbackuse)
        {
            if (TcDriveHelper != null)
            {
                return TcDriveHelper.GetFeedbackPolarityInvert(drvTree, nBlockId, feedbackuse);
            }
            return false;
        }
        /// <summary>
        /// A false result can mean either that no helper is present or that the helper returned
        /// false.
        /// </summary>
        public bool SetFeedbackPolarityInvert(IDriveTree drvTree, int nBlockId, FeedbackTypeFeedbackUse feedbackuse, bool bInvert)
        {
            if (TcDriveHelper != null)
            {
                return TcDriveHelper.SetFeedbackPolarityInvert(drvTree, nBlockId, feedbackuse, bInvert);
            }
            return false;
        }
    }
}
