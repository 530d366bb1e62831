/*
 * Keeps an editable copy of an EtherCAT slave's CoE and SoE startup init commands and writes it
 * back as XML. Updatelist or InitReset fills the two lists from a TreeItem's Mailbox section.
 * InitReset also stores the I/O tree item that Save targets, so it must run before Save can do
 * anything. The Ensure and Remove methods add, update or drop single entries in memory only, and
 * report what changed through EnsureInitCmdRet. RefreshCRC keeps a checksum over the CoE entries
 * in a dedicated CRC entry; Save serializes both lists into a Mailbox fragment and hands it to
 * TwinCATLogic.EnsureConsumeXml.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Privalix.TcDriveCommon;
using CalreTra.TcBaseData;
using System.Text;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Derives from DMReportable so that Save can route caught exceptions through WriteReport
    /// instead of throwing them.
    /// </summary>
    public class Startuplist : DMReportable
    {
        /// <summary>
        /// Outcome of an Ensure call. Failed means nothing was added or changed because the input
        /// was null, was not eligible, or (for SoE) the entry is Fixed. CreateNew means an entry
        /// was appended. UpdateExisted means an existing entry's data or access mode changed.
        /// NoChangeOnExisted means the entry already matched.
        /// </summary>
        public enum EnsureInitCmdRet
        {
            Failed, CreateNew, UpdateExisted, NoChangeOnExisted
        }

        /// <summary>
        /// Target item for Save. Only InitReset sets it, and while it is null Save writes nothing.
        /// </summary>
        TcSmTreeItem ioItem;
        /// <summary>
        /// Creates both lists empty, so the Ensure, Remove and CRC methods can run before any
        /// Updatelist call.
        /// </summary>
        public Startuplist(ITcDriveReporter reporter) 
            : base(reporter)
        {
            CoEInitCmdList = new List<EthernCATSlaveMailboxCoEInitCmd>();
            SoEInitCmdList = new List<EthernCATSlaveMailboxSoEInitCmd>();
        }
   
        /// <summary>
        /// Stores the item Save will write to, then reloads both lists from treeItem. The reload
        /// discards any unsaved in-memory edits.
        /// </summary>
        public void InitReset(TcSmTreeItem ioItem, TreeItem treeItem)
        {
            this.ioItem = ioItem;
            Updatelist(treeItem);
        }
        public List<EthernCATSlaveMailboxCoEInitCmd> CoEInitCmdList { get; private set; }
        public List<EthernCATSlaveMailboxSoEInitCmd> SoEInitCmdList { get; private set; }
        /// <summary>
        /// Replaces the contents of both lists with the init commands found under
        /// treeItem.EtherCAT.Slave.Mailbox. Clearing comes first, so a null treeItem or any missing
        /// level of that path leaves the lists empty. The same list objects are reused, so
        /// references taken from the properties stay valid.
        /// </summary>
        public void Updatelist(TreeItem treeItem)
        {
            CoEInitCmdList.Clear();
            SoEInitCmdList.Clear();
            if (treeItem != null && treeItem.EtherCAT != null && treeItem.EtherCAT.Slave != null && treeItem.EtherCAT.Slave.Mailbox != null)
            {
                if (treeItem.EtherCAT.Slave.Mailbox.CoE != null
                    && treeItem.EtherCAT.Slave.Mailbox.CoE.InitCmds != null)
                {
                    CoEInitCmdList.AddRange(treeItem.EtherCAT.Slave.Mailbox.CoE.InitCmds);
                }
                if (treeItem.EtherCAT.Slave.Mailbox.SoE != null
                    && treeItem.EtherCAT.Slave.Mailbox.SoE.InitCmds != null)
                {
                    SoEInitCmdList.AddRange(treeItem.EtherCAT.Slave.Mailbox.SoE.InitCmds);
                }
            }
        }
        /// <summary>
        /// Makes the CoE list hold the item's current set value and returns the affected entry plus
        /// what happened. The item is skipped (Failed, null entry) unless CanBeAddToStartuplist is
        /// true or bForce is set. A whole object (CoEData) is kept as one entry at sub-index "0". A
        /// sub-item updates its own sub-index entry if present, otherwise folds into its parent
        /// object's sub-index 0 entry, otherwise gets a new single sub-index entry.
        /// </summary>
        public Tuple<EthernCATSlaveMailboxCoEInitCmd, EnsureInitCmdRet> EnsureCoEInitCmd(CoEDataItem coedataitem, bool bForce = false)
        {
            var ret = EnsureInitCmdRet.Failed;
            EthernCATSlaveMailboxCoEInitCmd ci = null;

            if (coedataitem != null
                && (coedataitem.CanBeAddToStartuplist || bForce))
            {
                var wv = WhichValue.SetValue;                

                // Whole-object path: the entry is looked up by parsed index, and its SubIndex must
                // be exactly the text "0", the form this method itself writes when it creates one.
                if (coedataitem is CoEData)
                {
                    CoEData coedata = (CoEData)coedataitem;

                    ci = CoEInitCmdList.FirstOrDefault((c) =>
                    {
                        return !string.IsNullOrEmpty(c.Index)
                            && Extra.ParseHexDecStringToInt(c.Index) == coedataitem.Index
                            && c.SubIndex == "0";
                    });
                    //create item
                    if (ci == null)
                    {
                        // A new whole-object entry uses complete access only for list objects.
                        // Index is written with ToString, and lookups compare it only after
                        // parsing, never as text.
                        ret = EnsureInitCmdRet.CreateNew;
                        ci = new EthernCATSlaveMailboxCoEInitCmd();
                        ci.Index = coedata.Index.ToString();
                        ci.SubIndex = "0";
                        ci.CompleteAccess = coedata.IsList;
                        ci.Comment = coedataitem.Name;
                        ci.Data = new DeviceTypeMailboxCoEInitCmdData();                        
                        ci.Data.Value = coedata.GetStartuplistBinaryArrFromValue(wv);
                        CoEInitCmdList.Add(ci);
                    }
                    else if (ci.CompleteAccess)
                    {
                        var data = coedata.GetStartuplistBinaryArrFromValue(wv);
                        ret = ci.Data.Value.SequenceEqual(data) ? EnsureInitCmdRet.NoChangeOnExisted : EnsureInitCmdRet.UpdateExisted;
                        ci.Data.Value = data;
                    }
                    else if (!coedata.IsList)
                    {
                        var data = coedata.GetStartuplistBinaryArrFromValue(wv);
                        ret = ci.CompleteAccess || !ci.Data.Value.SequenceEqual(data) ? EnsureInitCmdRet.UpdateExisted : EnsureInitCmdRet.NoChangeOnExisted;
                        ci.CompleteAccess = false;
                        ci.Data.Value = data;
                    }
                    else
                    {
                        throw new NotSupportedException("CoEData should be always added to startuplist with CompleteAccess");
                    }
                }
                else
                {
                    // Sub-item path: an exact match needs both index and sub-index to parse equal.
                    // An item with a null SubIndex never matches here.
                    ci = CoEInitCmdList.FirstOrDefault((c) =>
                    {
                        return !string.IsNullOrEmpty(c.Index)
                            && Extra.ParseHexDecStringToInt(c.Index) == coedataitem.Index
                            && coedataitem.SubIndex != null && !string.IsNullOrEmpty(c.SubIndex)
                            && Extra.ParseHexDecStringToInt(c.SubIndex) == coedataitem.SubIndex;
                    });
                    // An exact sub-index entry is always switched to single-value access and given
                    // the item's own bytes from GetBinaryArrFromValue, not the whole-object form.
                    if (ci != null)
                    {
                        //update item if not CompleteAccess style
                        var data = coedataitem.GetBinaryArrFromValue(wv);
                        ret = ci.CompleteAccess || !ci.Data.Value.SequenceEqual(data) ? EnsureInitCmdRet.UpdateExisted : EnsureInitCmdRet.NoChangeOnExisted;
                        ci.CompleteAccess = false;
                        ci.Data.Value = data;
                    }
                    else
                    {
                        // Walks up the Parent chain to the nearest CoEData ancestor, so sub-items
                        // nested several levels deep still resolve to their owning object.
                        var coedataparent = coedataitem.Parent;
                        // here we always make new initcmd in terms of coedata 
                        // because maybe there is already a initcmd for subitem and we need update
                        while (!(coedataparent is CoEData))
                        {
                            coedataparent = coedataparent.Parent;
                        }
                        CoEData coedata = (CoEData)coedataparent;
                        ci = CoEInitCmdList.FirstOrDefault((c) =>
                        {
                            return !string.IsNullOrEmpty(c.Index)
                                && Extra.ParseHexDecStringToInt(c.Index) == coedata.Index
                                && c.SubIndex == "0";
                        });
                        // If the owning object already has a sub-index 0 entry, the whole object's
                        // bytes replace its data, which also carries this sub-item's value. The
                        // entry is promoted to complete access when the object is a list and is
                        // never demoted. Example: item 0x2000:3 has no entry of its own, and the
                        // list object 0x2000 has a :0 entry without complete access. The result is
                        // UpdateExisted with CompleteAccess true, even when the bytes are equal.
                        if (ci != null)
                        {
                            //update
                            var data = coedata.GetStartuplistBinaryArrFromValue(wv);
                            ret = (!ci.CompleteAccess && coedata.IsList) || !ci.Data.Value.SequenceEqual(data) ? EnsureInitCmdRet.UpdateExisted : EnsureInitCmdRet.NoChangeOnExisted;
                            ci.CompleteAccess = ci.CompleteAccess || coedata.IsList;
                            ci.Data.Value = data;
                        }
                        else
                        {
                            // Otherwise a new single-value entry is added for just this sub-index.
                            // Its comment is the parent and item names joined by " / ".
                            ret = EnsureInitCmdRet.CreateNew;
                            ci = new EthernCATSlaveMailboxCoEInitCmd();
                            ci.Index = coedataitem.Index.ToString();
                            ci.SubIndex = coedataitem.SubIndex.ToString();
                            ci.CompleteAccess = false;
                            ci.Comment = coedata.Name + " / " + coedataitem.Name;
                            ci.Data = new DeviceTypeMailboxCoEInitCmdData();
                            ci.Data.Value = coedataitem.GetBinaryArrFromValue(wv);
                            CoEInitCmdList.Add(ci);
                        }
                    }
                }
            }

            // ci is null only when the input was null or not eligible; in every other returned
            // case it is the entry now in the list.
            return new Tuple<EthernCATSlaveMailboxCoEInitCmd, EnsureInitCmdRet>(ci, ret);
        }
        /// <summary>
        /// Removes the entry that exactly represents the item and returns it, or returns null if
        /// none matched. A CoEData removes only its sub-index "0" entry, and a sub-item removes
        /// only its own index/sub-index entry. A sub-item that was folded into its parent's
        /// whole-object entry is therefore not removed by this call.
        /// </summary>
        public EthernCATSlaveMailboxCoEInitCmd RemoveCoEInitCmd(CoEDataItem coedataitem)
        {
            EthernCATSlaveMailboxCoEInitCmd ci = null;

            if (coedataitem != null)
            {
                if (coedataitem is CoEData)
                {
                    ci = CoEInitCmdList.FirstOrDefault((c) =>
                    {
                        return !string.IsNullOrEmpty(c.Index)
                            && Extra.ParseHexDecStringToInt(c.Index) == coedataitem.Index
                            && c.SubIndex == "0";
                    });
                    //found, remove it
                    if (ci != null)
                    {
                        CoEInitCmdList.Remove(ci);
                    }
                }
                else
                {
                    ci = CoEInitCmdList.FirstOrDefault((c) =>
                    {
                        return !string.IsNullOrEmpty(c.Index)
                            && Extra.ParseHexDecStringToInt(c.Index) == coedataitem.Index
                            && coedataitem.SubIndex != null && !string.IsNullOrEmpty(c.SubIndex)
                            && Extra.ParseHexDecStringToInt(c.SubIndex) == coedataitem.SubIndex;
                    });
                    //found, remove it
                    if (ci != null)
                    {
                        CoEInitCmdList.Remove(ci);
                    }
                }
            }

            return ci;
        }
        /// <summary>
        /// Adds or updates the SoE entry keyed by drive number nChn and IDN. Entries marked Fixed
        /// are never changed: the existing entry is returned with Failed.
        /// </summary>
        public Tuple<EthernCATSlaveMailboxSoEInitCmd, EnsureInitCmdRet> EnsureSoEInitCmd(int nChn, SoEData soedata, bool disabled)
        {
            var ret = EnsureInitCmdRet.Failed;
            EthernCATSlaveMailboxSoEInitCmd si = null;

            if (soedata != null
                && soedata.CanBeAddToStartuplist(nChn))
            {
                //For parameter that does not have Optional Flag 64-bit, any value which is not defined as default is enforced by startuplist!!!
                //if item is already present here, Optional Flag 64-bit must be set or item has been updated in Startuplist
                //do not apply default on Device Parameter!!
                if (disabled)
                {
                    // A request to add the entry disabled is overridden for device parameters and
                    // for parameters that GetMustBeInStartuplist reports as required, so they stay
                    // active. NewSoEInitCmd repeats this check for callers that use it directly.
                    if (soedata.IsDeviceParameter
                        || soedata.GetMustBeInStartuplist(nChn))
                        disabled = false;
                }

                var wv = WhichValue.SetValue;

                // FirstOrDefault takes the first match, so if the loaded list holds duplicates for
                // a drive and IDN, only the earliest one is updated.
                si = SoEInitCmdList.FirstOrDefault(s => s.DriveNo == nChn && s.IDN == soedata.Index);
                if (si == null)
                {
                    si = NewSoEInitCmd(nChn, soedata, wv, disabled);
                    if (si != null)
                    {
                        ret = EnsureInitCmdRet.CreateNew;
                        SoEInitCmdList.Add(si);
                    }
                }
                else if (!si.Fixed)
                {
                    // Disabled is overwritten on every update but does not affect the result; only
                    // a byte difference in Data yields UpdateExisted.
                    si.Disabled = disabled;
                    var data = soedata.GetStartuplistBinaryArrFromValue(nChn, wv);
                    ret = si.Data.SequenceEqual(data) ? EnsureInitCmdRet.NoChangeOnExisted : EnsureInitCmdRet.UpdateExisted;
                    si.Data = data;
                }
            }

            return new Tuple<EthernCATSlaveMailboxSoEInitCmd, EnsureInitCmdRet>(si, ret);
        }
        /// <summary>
        /// Builds a new SoE entry without adding it to any list, and returns null only when soedata
        /// is null.
        /// </summary>
        internal static EthernCATSlaveMailboxSoEInitCmd NewSoEInitCmd(int nChn, SoEData soedata, WhichValue wv, bool disabled)
        {
            if (soedata != null)
            {
                //For parameter that does not have Optional Flag 64-bit, any value which is not defined as default is enforced by startuplist!!!
                //if item is already present here, Optional Flag 64-bit must be set or item has been updated in Startuplist
                //do not apply default on Device Parameter!!
                if (disabled)
                {
                    if (soedata.IsDeviceParameter
                        || soedata.GetMustBeInStartuplist(nChn))
                        disabled = false;
                }

                var si = new EthernCATSlaveMailboxSoEInitCmd();
                si.IDN = soedata.Index;
                si.DriveNo = nChn;
                si.Comment = soedata.Name;
                si.Disabled = disabled;

                // Transition defaults to PS. A non-empty DefaultTransition is parsed by enum name
                // with Enum.TryParse, and the result is stored as a one-element array.
                var trans = DeviceTypeMailboxSoEInitCmdTransition.PS;
                if (!string.IsNullOrEmpty(soedata.DefaultTransition))
                {
                    Enum.TryParse(soedata.DefaultTransition, out trans);
                }
                si.Transition = new DeviceTypeMailboxSoEInitCmdTransition[] { trans };

                si.Data = soedata.GetStartuplistBinaryArrFromValue(nChn, wv);

                return si;
            }

            return null;
        }
        /// <summary>
        /// Removes the drive/IDN entry unless it is Fixed. The found entry is returned either way,
        /// so a non-null result does not prove removal.
        /// </summary>
        public EthernCATSlaveMailboxSoEInitCmd RemoveSoEInitCmd(int nChn, SoEData soedata)
        {
            EthernCATSlaveMailboxSoEInitCmd si = null;

            if (soedata != null)
            {
                si = SoEInitCmdList.FirstOrDefault(s => s.DriveNo == nChn && s.IDN == soedata.Index);
                if (si != null && !si.Fixed)
                {
                    SoEInitCmdList.Remove(si);
                }
            }

            return si;
        }
        /// <summary>
        /// Writes both lists back to the bound item as one XML fragment shaped
        /// TreeItem/EtherCAT/Slave/Mailbox with CoE/InitCmds and SoE/InitCmds children. The two
        /// flag attributes appear only when true, and each section appears only when its list is
        /// non-empty. If both lists are empty, nothing is sent. Any exception, including one from
        /// EnsureConsumeXml, goes to WriteReport and is not rethrown.
        /// </summary>
        internal void Save(TwinCATLogic tcLogic, bool bSetInitCmdsOnTarget = false, bool bAddInitCmdsToTargetConfiguration = false)
        {
            try
            {
                if (tcLogic != null && ioItem != null)
                {
                    string xmlstr = string.Empty;

                    XElement xe_mailbox = new XElement("Mailbox");
                    if (bSetInitCmdsOnTarget)
                        xe_mailbox.Add(new XAttribute("SetInitCmdsOnTarget", bSetInitCmdsOnTarget));
                    if (bAddInitCmdsToTargetConfiguration)
                        xe_mailbox.Add(new XAttribute("AddInitCmdsToTargetConfiguration", bAddInitCmdsToTargetConfiguration));
                    string mbxcommstr = null;

                    if (CoEInitCmdList.Count > 0)
                    {
                        var xe_coe = new XElement("CoE");
                        xe_mailbox.Add(xe_coe);
                        XElement xe_coe_initcmds = new XElement("InitCmds");
                        xe_coe.Add(xe_coe_initcmds);
                        // The startup CRC entry is held back and appended after every other CoE
                        // entry, so it is written last whatever its position in the list.
                        EthernCATSlaveMailboxCoEInitCmd crcici = null;
                        foreach (var e in CoEInitCmdList)
                        {
                            if (Extra.ParseHexDecStringToInt(e.Index) == AX8000TcHelper.StartupCRCObjectIndex
                                && Extra.ParseHexDecStringToInt(e.SubIndex) == AX8000TcHelper.StartupCRCObjectSubIndex)
                            {
                                crcici = e;
                                continue;
                            }
                            xe_coe_initcmds.Add(e.GetXElement("InitCmd"));
                        }
                        if (crcici != null)
                        {
                            xe_coe_initcmds.Add(crcici.GetXElement("InitCmd"));
                        }
                        mbxcommstr = xe_mailbox.ToString();
                    }

                    if (SoEInitCmdList.Count > 0)
                    {
                        var xe_soe = new XElement("SoE");
                        xe_mailbox.Add(xe_soe);
                        XElement xe_soe_initcmds = new XElement("InitCmds");
                        xe_soe.Add(xe_soe_initcmds);
                        foreach (var e in SoEInitCmdList)
                        {
                            xe_soe_initcmds.Add(e.GetXElement("InitCmd"));
                        }
                        // The string is rendered again after the SoE section is added, so it holds
                        // both sections when both lists have entries.
                        mbxcommstr = xe_mailbox.ToString();
                    }

                    if (!string.IsNullOrEmpty(mbxcommstr))
                    {
                        xmlstr = string.Format("<TreeItem><EtherCAT><Slave>{0}</Slave></EtherCAT></TreeItem>", mbxcommstr);
                        tcLogic.EnsureConsumeXml(ioItem, xmlstr);
                    }
                }
            }
            catch (Exception ex)
            {
                WriteReport(ex, null, false);
            }
        }
        void checkProtocols(TcSmTreeItem ioItem, string label)
        {
            if (ioItem != null)
            {
                TreeItem xeTreeItem = ioItem.GetTreeItem();
                if (xeTreeItem != null && xeTreeItem.EtherCAT != null && xeTreeItem.EtherCAT.Slave != null
                    && xeTreeItem.EtherCAT.Slave.Mailbox != null && xeTreeItem.EtherCAT.Slave.Mailbox.Protocols != null)
                {
                    StringBuilder sb = new StringBuilder();
                    foreach (var p in xeTreeItem.EtherCAT.Slave.Mailbox.Protocols)
                    {
                        sb.Append(p); sb.Append(";");
                    }
                }
            }
        }
        /// <summary>
        /// Computes the startup CRC over all CoE entries except the CRC entry itself and returns
        /// the UInt32 as four bytes from BitConverter. The running value is seeded with the CRC of
        /// the literal "4711" in code page 1252. Entries whose Transition includes PS are fed
        /// first, then all the others, each group in list order.
        /// </summary>
        private byte[] GetCheckSum()
        {
            CRC32 crc = new CRC32();
            byte[] data = new byte[4];
            UInt32 checksum = 0;

            System.Text.Encoding enc = System.Text.Encoding.GetEncoding(1252);

            data = enc.GetBytes(@"4711");

            //seed
            checksum = crc.calc(data);

            // ipInitCmdList is built eagerly with FindAll. others is a lazy query evaluated in the
            // second pass, and it matches by Index and SubIndex text. A non-PS entry that shares
            // its text pair with a PS entry is therefore left out of both passes.
            var ipInitCmdList = CoEInitCmdList.FindAll(c =>
                {
                    if (c.Transition != null)
                    {
                        foreach (var trans in c.Transition)
                        {
                            if (trans == DeviceTypeMailboxCoEInitCmdTransition.PS)
                            {
                                return true;
                            }
                        }
                    }
                    return false;
                });
            var others = CoEInitCmdList.Where(c => ipInitCmdList.FirstOrDefault(ipc => ipc.Index == c.Index && ipc.SubIndex == c.SubIndex) == null);
            // Two passes fix the order: pass 0 hashes the PS entries and pass 1 the rest.
            // Reordering entries within either group changes the result.
            for (int i = 0; i < 2; i++)
            {
                IEnumerable<EthernCATSlaveMailboxCoEInitCmd> ItemsToProcess = null;
                if (i == 0)
                {
                    ItemsToProcess = ipInitCmdList;
                }
                if (i == 1)
                {
                    ItemsToProcess = others;
                }   
                if(ItemsToProcess != null)
                {     
                    foreach (var c in ItemsToProcess)
                    {
                        if (Extra.ParseHexDecStringToInt(c.Index) != AX8000TcHelper.StartupCRCObjectIndex
                            || Extra.ParseHexDecStringToInt(c.SubIndex) != AX8000TcHelper.StartupCRCObjectSubIndex)
                        {
                           // Each entry contributes its index as a 16-bit value in BitConverter's
                           // machine byte order, then its sub-index truncated to one byte, then
                           // its raw data. Example on a little-endian machine: index 0x1234,
                           // sub-index 2, data AA BB gives 34 12 02 AA BB.
                           List<byte> bArray = new List<byte>();
                           bArray.AddRange(BitConverter.GetBytes((UInt16)Extra.ParseHexDecStringToInt(c.Index)));
                           bArray.Add((byte)Extra.ParseHexDecStringToInt(c.SubIndex));
                           bArray.AddRange(c.Data.Value);
                           checksum = crc.calc(bArray.ToArray(), checksum, true);
                        }
                    }
                }
            }
            return BitConverter.GetBytes(checksum);
        }
        /// <summary>
        /// Returns true when the CoE list has entries but no CRC entry, or when the stored CRC
        /// entry already equals the freshly computed checksum. Returns false for an empty list or a
        /// stale CRC. Exceptions propagate to the caller.
        /// </summary>
        public bool CanRefreshCRC()
        {
            try
            {
                if (CoEInitCmdList.Count > 0)
                {
                    var ci = CoEInitCmdList.FirstOrDefault((c) =>
                    {
                        return !string.IsNullOrEmpty(c.Index)
                            && Extra.ParseHexDecStringToInt(c.Index) == AX8000TcHelper.StartupCRCObjectIndex
                            && !string.IsNullOrEmpty(c.SubIndex)
                            && Extra.ParseHexDecStringToInt(c.SubIndex) == AX8000TcHelper.StartupCRCObjectSubIndex;
                    });
                    //create item
                    if (ci == null)
                    {
                        return true;
                    }
                    else
                    {
                        // Compare computed CRC with stored CRC
                        return GetCheckSum().SequenceEqual(ci.Data.Value);
                    }
                }
            }
            catch (Exception)
            {                
                throw;
            }
            return false;
        }
        /// <summary>
        /// Recomputes the CRC and stores it in the CRC entry, creating that entry with comment
        /// "Startup key" if it is missing. Save runs only when the entry was created or its bytes
        /// changed, and nothing happens for an empty CoE list. Computing before the lookup is sound
        /// because GetCheckSum skips the CRC entry. Save is called with both flags false.
        /// </summary>
        internal void RefreshCRC(TwinCATLogic tcLogic)
        {
            bool bNeedSave = false;

            if (CoEInitCmdList.Count > 0)
            {
                // Compute the new CRC
                var crcValue = GetCheckSum();

                var ci = CoEInitCmdList.FirstOrDefault((c) =>
                   {
                       return !string.IsNullOrEmpty(c.Index) 
                            && Extra.ParseHexDecStringToInt(c.Index) == AX8000TcHelper.StartupCRCObjectIndex
                           && !string.IsNullOrEmpty(c.SubIndex) 
                            && Extra.ParseHexDecStringToInt(c.SubIndex) == AX8000TcHelper.StartupCRCObjectSubIndex;
                   });
                //create item
                if (ci == null)
                {
                    ci = new EthernCATSlaveMailboxCoEInitCmd();
                    ci.Index = AX8000TcHelper.StartupCRCObjectIndex.ToString();
                    ci.SubIndex = AX8000TcHelper.StartupCRCObjectSubIndex.ToString();
                    ci.CompleteAccess = false;
                    ci.Comment = "Startup key";
                    ci.Data = new DeviceTypeMailboxCoEInitCmdData();
                    ci.Data.Value = crcValue;
                    // The new entry is appended at the end of the list, and Save writes it last in
                    // any case.
                    CoEInitCmdList.Add(ci);
                    bNeedSave = true;
                }
                else
                {
                    bNeedSave = !ci.Data.Value.SequenceEqual(crcValue);
                    if (bNeedSave)
                    {
                        ci.Data.Value = crcValue;
                    }
                }
            }

            if(bNeedSave)
                Save(tcLogic, false);
        }
    }
}
