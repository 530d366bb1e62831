/*
 * Pushes a drive group's EtherCAT cross-communication settings into the TwinCAT system manager and
 * works out the values those settings need. The public SetEtherCATCrossCommunication overloads
 * walk a tree of XCOMMItem nodes from each top item down through its followers. For each node they
 * apply the power-supply control word, the DC-link-out word, the power-supply physical address and
 * the process-data links, and they assign a sync-unit task. The NC/CNC task id is found once per
 * top-level call and passed down. Helpers find that id from the first linked axis, find the AMP8
 * port a device hangs on from its EtherCAT device description, and build display paths or tree ids
 * for link items.
 */
namespace CalreTra.TcDriveManagerLib
{
    using System;
    using System.Text;
    using System.IO;
    using System.Linq;
    using CalreTra.TcDriveBase;
    using CalreTra.TcBaseData;
    using System.Xml.Linq;
    using System.Diagnostics;
    using System.Collections.Generic;

    public partial class DriveLogic : DMReportable, IDisposable
    {
        /// <summary>
        /// Applies one node's settings and then, if asked, recurses into its followers. Each
        /// follower call passes searchNcCncTaskObjectId = false, so the task id found for the top
        /// item is reused throughout the subtree. Each call has its own try/catch. An exception in
        /// a follower is reported and stops only that follower's branch. An exception before the
        /// follower loop skips all of that node's followers. Nothing happens when currentSysman or
        /// xcommItem is null.
        /// </summary>
        public void SetEtherCATCrossCommunication(XCOMMItem xcommItem, bool setFollowersAsWell = true, string nccnctaskObjectId = null, bool searchNcCncTaskObjectId = true)
        {
            try
            {
                if (this.currentSysman != null && xcommItem != null)
                {
                    if (searchNcCncTaskObjectId)
                    {
                        // When searching, the caller's nccnctaskObjectId is overwritten, even with
                        // null if no task is found.
                        nccnctaskObjectId = GetNCCNCTaskObjectId(xcommItem);
                    }

                    // Fetched at most once per call, and only when one of the two blocks below
                    // needs it. If GetTwinCATLogic gives null, those writes are skipped, but the
                    // process-data linking further down still runs.
                    TwinCATLogic twinCATLogic = null;

                    if (xcommItem.IsMultiPowerSupply.HasValue || xcommItem.ScheduledDcLinkOutConfigWord.HasValue)
                    {
                        if (twinCATLogic == null) { twinCATLogic = GetTwinCATLogic(xcommItem.DrvRef.Data); }

                        if (twinCATLogic != null)
                        {
                            if (xcommItem.IsMultiPowerSupply.HasValue)
                            {
                                twinCATLogic.SetMultiPowerSupplyControlWord(xcommItem.DrvRef.Data, xcommItem.IsMultiPowerSupply.Value);
                            }

                            if (xcommItem.ScheduledDcLinkOutConfigWord.HasValue)
                            {
                                twinCATLogic.SetDcLinkOutConfiguration(xcommItem.DrvRef.Data, xcommItem.ScheduledDcLinkOutConfigWord.Value);
                            }
                        }
                    }

                    // A scheduled XCOMM setting and the power-supply infeed handling are
                    // exclusive. A power supply that has a scheduled setting does not get its axis
                    // modules' device parameters set in this call.
                    if (xcommItem.ScheduledXCOMMSetting != null)
                    {
                        if (twinCATLogic == null) { twinCATLogic = GetTwinCATLogic(xcommItem.DrvRef.Data); }

                        if (twinCATLogic != null)
                        {
                            twinCATLogic.SetPowerSupplyPhysAddr(xcommItem.ScheduledXCOMMSetting.TargetPhysAddr);
                        }

                        // The process data is linked after the physical address is set and before
                        // the sync-unit XML is applied.
                        xcommItem.ScheduledXCOMMSetting.CheckAndLinkProcessData(this.currentSysman);

                        // Sync-unit assignment needs both a target tree item and a known task id.
                        // Without a task id, the process data is still linked but no task is set.
                        if (xcommItem.ScheduledXCOMMSetting.TagetSmTreeItem != null && !string.IsNullOrEmpty(nccnctaskObjectId))
                        {
                            TcSmTreeItem tSmTreeItem = xcommItem.ScheduledXCOMMSetting.TagetSmTreeItem;
                            var tItem = tSmTreeItem.GetTreeItem();
                            if (tItem != null)
                            {
                                var prodRevision = tItem.EtherCAT?.Slave?.Info?.ProductRevision;
                                if (!string.IsNullOrEmpty(prodRevision))
                                {
                                    var syncUnit = tItem.EtherCAT?.Slave?.SyncUnits?.SyncUnit?.Where(p => !string.IsNullOrEmpty(p.SuTask));
                                    if (syncUnit == null || syncUnit.Count() == 0)
                                    {
                                        // The CDATA text of the sync unit depends only on whether
                                        // the product revision matches the AMP8xxx pattern.
                                        string ampNo = System.Text.RegularExpressions.Regex.IsMatch(prodRevision, AMP8xxx) ? "AMPBox" : "<default>";

                                        var syncUnitXCLement = new XElement("SyncUnit",
                                                  new XAttribute("SuTask", nccnctaskObjectId),
                                                  new XCData(ampNo));
                                        // The single SyncUnit element is wrapped in the
                                        // TreeItem/EtherCAT/Slave/SyncUnits nesting so the system
                                        // manager can merge it into the target item's XML.
                                        StringBuilder sb = new StringBuilder("<TreeItem><EtherCAT><Slave><SyncUnits>");
                                        sb.Append(syncUnitXCLement.ToString(SaveOptions.None));
                                        sb.Append("</SyncUnits></Slave></EtherCAT></TreeItem>");

                                        this.currentSysman.EnsureConsumeXml(tSmTreeItem, sb.ToString());
                                    }
                                }
                            }
                        }
                    }
                    else if (xcommItem.DrvRef.Data.IsPowerSupply && xcommItem.DrvRef.Data.Infeed != null)
                    {
                        if (xcommItem?.ContainerItems != null)
                        {
                            // Device parameters of the axis modules are derived from this supply's
                            // drive data and its container items.
                            this.SetAxisModulesDeviceParametersBasedOnPowersupply(xcommItem.DrvRef.Data, xcommItem.ContainerItems);
                        }
                    }

                    if (setFollowersAsWell && xcommItem.HasFollowers)
                    {
                        List<XCOMMItem> followers = xcommItem.GetFollowers();
                        foreach (XCOMMItem item in followers)
                        {
                            this.SetEtherCATCrossCommunication(item, setFollowersAsWell, nccnctaskObjectId, false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.WriteReport(ex);
            }
        }

        /// <summary>
        /// Checks for a task containing cyclic connected axes of this drive group system.
        /// </summary>
        /// <param name="xcommItem">The XCOM item.</param>
        /// <returns>Returns eiter taskobject id or null if non exist.</returns>
        private string GetNCCNCTaskObjectId(XCOMMItem xcommItem)
        {
            // Returns the task object id for the drive group that xcommItem belongs to, or null.
            // The item's own linked axis is tried first; otherwise the whole group is searched
            // from its top.
            string firstNcItemPath = null;

            if (xcommItem.DrvRef.Data.IsAxisModule)
            {
                // Any exception while reading the linked axis is swallowed, and the code falls
                // through to the group search.
                try
                {
                    firstNcItemPath = xcommItem.SmTreeItem
                        ?.GetTreeItem()
                        ?.EtherCAT
                        ?.LinkedAxis
                        ?.FirstOrDefault()?.Value;
                }
                catch { }
            }

            if (string.IsNullOrEmpty(firstNcItemPath))
            {
                // Lookup first axis module of this drive group system; precondition: PLC/NC/CNC items need be sorted according to their cross communication.
                XCOMMItem topXCOMMItem = xcommItem;
                // Walks the PreviousXCOMMItem chain to its start, so the search below always
                // starts from the group's top item, whichever item was passed in.
                while (topXCOMMItem.PreviousXCOMMItem != null)
                {
                    topXCOMMItem = topXCOMMItem.PreviousXCOMMItem;
                }

                firstNcItemPath = this.LookupFirstNcItemPath(topXCOMMItem);
            }

            if (!string.IsNullOrEmpty(firstNcItemPath))
            {
                return GetNCCNCTaskObjectId(this.currentSysman, firstNcItemPath);
            }

            return null;
        }

        /// <summary>
        /// Maps an NC/CNC item path to the object id of the task that runs it. The path is split on
        /// '^' and needs at least three segments. The first two segments form the root; for "A^B^C"
        /// the root is "A^B". The first segment chooses between the CNC and NC branch. Any other
        /// root, a system manager that is not ready, or a path that is too short gives null.
        /// </summary>
        private string GetNCCNCTaskObjectId(TcSysManager sysman, string firstNcItemPathName)
        {
            if (sysman != null && sysman.IsReady)
            {
                if (!string.IsNullOrEmpty(firstNcItemPathName))
                {
                    var splitPath = firstNcItemPathName.Split('^');
                    if (splitPath != null && splitPath.Length > 2)
                    {
                        string rootPathName = splitPath[0] + "^" + splitPath[1];
                        if (splitPath[0] == NcCncMcConfig.NcCncRootName_CNC)
                        {
                            // search CNC ParameterSetList/ParameterSet
                            var treeItems = sysman.LookupTreeItem(rootPathName).GetChilds();
                            // Only the first child of type CNC parameter-set list is used. The
                            // method returns from that list even when it holds no matching
                            // parameter set, giving null.
                            foreach (var treeItem in treeItems)
                            {
                                if (treeItem.ItemType == (int)TCatSysManagerLib.TREEITEMTYPES.TREEITEMTYPE_CNCPARAMSETLIST)
                                {
                                    string objectId = null;
                                    int priority = int.MaxValue;
                                    var paramSets = treeItem.GetChilds();
                                    foreach (var paramSet in paramSets)
                                    {
                                        if (paramSet.ItemType == (int)TCatSysManagerLib.TREEITEMTYPES.TREEITEMTYPE_CNCPARAMSET)
                                        {
                                            var paramSetTItem = paramSet.GetTreeItem();
                                            // Picks the parameter set with the lowest
                                            // TaskDef.Priority value. The comparison is strict, so
                                            // of two sets with the same priority the first one
                                            // seen is kept. Sets without TaskDef are ignored.
                                            if (paramSetTItem != null && paramSetTItem.TaskDef != null && priority > paramSetTItem.TaskDef.Priority)
                                            {
                                                priority = paramSetTItem.TaskDef.Priority;
                                                objectId = paramSetTItem.ObjectId;
                                            }
                                        }
                                    }

                                    return objectId;
                                }
                            }
                        }
                        else if (splitPath[0] == NcCncMcConfig.NcCncRootName_NC)
                        {
                            // search NC Task
                            TcSmTreeItem foundNcTask = sysman.LookupTreeItem(rootPathName);
                            if (foundNcTask != null)
                            {
                                TreeItem foundNcTaskTi = foundNcTask.GetTreeItem();
                                if (foundNcTaskTi != null)
                                {
                                    return foundNcTaskTi.ObjectId;
                                }
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Depth-first search for the first linked-axis path in a group. An axis module is checked
        /// only through its own link. If it has no linked axis, null is returned for that branch
        /// and its followers are not searched. Other items defer to their followers in order, and
        /// the first non-empty result wins.
        /// </summary>
        private string LookupFirstNcItemPath(XCOMMItem xcommItem)
        {
            if (xcommItem.DrvRef.Data.IsAxisModule)
            {
                try
                {
                    string ncItemPath = xcommItem.SmTreeItem
                                                ?.GetTreeItem()
                                                ?.EtherCAT
                                                ?.LinkedAxis
                                                ?.FirstOrDefault()?.Value;
                    if (!string.IsNullOrEmpty(ncItemPath))
                    {
                        return ncItemPath;
                    }
                }
                catch { }
            }
            else if (xcommItem.HasFollowers)
            {
                var followers = xcommItem.GetFollowers();
                foreach (XCOMMItem item in followers)
                {
                    string itemName = LookupFirstNcItemPath(item);
                    if (!string.IsNullOrEmpty(itemName))
                    {
                        return itemName;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Entry point for the whole project, or for one selected drive. The tree is rebuilt on
        /// each call. Only top items that have followers are processed, so a single drive without
        /// followers gets no settings here. With selDrvDef set, only the top item whose subtree
        /// holds that drive reference is processed, and the selected drive is matched by reference,
        /// not by value. Errors are reported, not thrown.
        /// </summary>
        public void SetEtherCATCrossCommunication(DriveRefType selDrvDef = null)
        {
            try
            {
                var xcommItemTree = this.BuildEtherCATCrossCommunicationTree(false);
                if (xcommItemTree?.Count > 0)
                {
                    if (selDrvDef != null)
                    {
                        // Gives the top-level item of the group that holds the selected drive, so
                        // the whole group is set even when a follower was selected.
                        var foundX1XCOMMItem = this.LookupTopXCOMItemMwithSelectedDrvRef(xcommItemTree, selDrvDef);
                        if (foundX1XCOMMItem != null && foundX1XCOMMItem.HasFollowers)
                        {
                            this.SetEtherCATCrossCommunication(foundX1XCOMMItem);
                        }
                    }
                    else
                    {
                        foreach (XCOMMItem topXCOMMItem in xcommItemTree)
                        {
                            if (topXCOMMItem.HasFollowers)
                            {
                                this.SetEtherCATCrossCommunication(topXCOMMItem);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.WriteReport(ex);
            }
        }

        /// <summary>
        /// for Power Supply or AMP8 coupling module.
        /// </summary>
        /// <param name="topXCOMMItem"></param>
        private void CheckAndSetXComItemAMPDcLinkOutConfig(XCOMMItem topXCOMMItem)
        {
            // Schedules a DC-link-out config word on a power supply or coupling module from the
            // AMP8 devices among its direct followers. Each such follower whose connected port
            // label starts with "X4" gets an AMPPortConfig. The port number is the label with its
            // first two characters removed, so "X41" gives port 1, compared without case.
            // Followers with followers are handled by a recursive call, which only does something
            // when that follower is itself a power supply or coupling module.
            if (topXCOMMItem != null && topXCOMMItem.HasFollowers)
            {
                // Travers down drive group 
                if (topXCOMMItem.DrvRef?.Data != null && !string.IsNullOrEmpty(topXCOMMItem.DrvRef.Data.ProductRevision))
                {
                    if (topXCOMMItem.DrvRef.Data.IsPowerSupply || topXCOMMItem.DrvRef.Data.IsCouplingModule)
                    {
                        {
                            List<AMPPortConfig> ampPortconfigs = new List<AMPPortConfig>();

                            // Travers down for configured AMPs
                            foreach (XCOMMItem itemFollower in topXCOMMItem.GetFollowers())
                            {
                                if (itemFollower.DrvRef?.Data != null)
                                {
                                    if (System.Text.RegularExpressions.Regex.IsMatch(itemFollower.DrvRef.Data.ProductRevision, AMP8xxx))
                                    {
                                        var connPort = this.GetAMP8ConnectedPort(itemFollower.SmTreeItem);
                                        if (connPort != null && connPort.Label.StartsWith("X4", true, System.Globalization.CultureInfo.InvariantCulture))
                                        {
                                            if (int.TryParse(connPort.Label.Remove(0, 2), out int port))
                                            {
                                                // The measurement mode defaults to eUnused for an
                                                // AMP8 device that is neither an axis module nor a
                                                // coupling module. The port still gets an entry.
                                                AMPCurrentMeasurementMode currentMode = AMPCurrentMeasurementMode.eUnused;
                                                if (itemFollower.DrvRef.Data.IsAxisModule)
                                                {
                                                    currentMode = AMPCurrentMeasurementMode.eAMPAxis;
                                                }
                                                else if (itemFollower.DrvRef.Data.IsCouplingModule)
                                                {
                                                    currentMode = AMPCurrentMeasurementMode.eAMP88xx;
                                                }

                                                itemFollower.AMPPortConfig = new AMPPortConfig()
                                                {
                                                    Port = port,
                                                    CurrentMeasurementMode = currentMode,
                                                    Label = connPort.Label
                                                };
                                                // The config is kept on the follower as well as
                                                // collected here for building the word.
                                                ampPortconfigs.Add(itemFollower.AMPPortConfig);
                                            }
                                        }
                                    }
                                }

                                if (itemFollower.HasFollowers)
                                {
                                    this.CheckAndSetXComItemAMPDcLinkOutConfig(itemFollower);
                                }
                            }

                            // When no follower qualified, ScheduledDcLinkOutConfigWord is left
                            // unchanged, not cleared.
                            if (ampPortconfigs.Count > 0)
                            {
                                int dwWord = 0;
                                foreach (AMPPortConfig ampPortconfig in ampPortconfigs)
                                {
                                    // Each port takes a four-bit field: the mode's byte value is
                                    // shifted left by Port * 4. For example, a mode value of 1 on
                                    // port 2 adds 1 << 8 = 0x100, and the same value on port 0
                                    // adds 0x1. Fields are combined by addition, so different
                                    // ports do not overlap.
                                    dwWord += (byte)ampPortconfig.CurrentMeasurementMode << (ampPortconfig.Port * 4);
                                }

                                topXCOMMItem.ScheduledDcLinkOutConfigWord = dwWord;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds the port description of the AMP8 device that smTreeItem's slave is connected from.
        /// It follows SelectedPreviousPort to the previous slave, identified by physical address
        /// and port character. If that slave matches the AMP8xxx pattern, its EtherCAT device
        /// description is read to get the port entry. If not, the method recurses from the previous
        /// slave. Any exception along the way, and every case without a match, gives null.
        /// </summary>
        private InfoTypePort GetAMP8ConnectedPort(TcSmTreeItem smTreeItem)
        {
            TreeItem tItem = null;

            try
            {
                var xcommStartItem = this.LookupTcSmTreeItemTreeItemKeyValuePair(smTreeItem);
                tItem = xcommStartItem.Value;
                if (tItem != null)
                {
                    if (tItem.EtherCAT?.Slave?.SelectedPreviousPort != null)
                    {
                        int physAddr = tItem.EtherCAT.Slave.SelectedPreviousPort.PhysAddr;
                        // The first character of the previous port string is turned into an index
                        // into the device's Port array by subtracting AsciiCode_A.
                        int nPPortA = Encoding.ASCII.GetBytes(tItem.EtherCAT.Slave.SelectedPreviousPort.Port)[0] - AsciiCode_A;
                        // Esc, when above zero, selects a sub-device by a one-based index. The
                        // port is then read from that sub-device's own description instead of the
                        // main device's.
                        int? nEsc = tItem.EtherCAT.Slave.SelectedPreviousPort.Esc;

                        DriveRefType prevDrivRef = this.LookupDriveRef(this.DMProj.DriveRefs, physAddr, tItem.Disabled);
                        // The previous item is found by its I/O path when the drive reference has
                        // one, and otherwise by physical address.
                        var previousXcommStartItem = string.IsNullOrEmpty(prevDrivRef.Data?.TcLink?.IoItemPathName)
                                                    ? this.LookupTcSmTreeItemTreeItemKeyValuePair(physAddr)
                                                    : this.LookupTcSmTreeItemTreeItemKeyValuePair(prevDrivRef.Data.TcLink.IoItemPathName);
                        TcSmTreeItem previousSmTreeItem = previousXcommStartItem.Key;
                        TreeItem previousTreeItem = previousXcommStartItem.Value;

                        if (previousSmTreeItem != null && previousTreeItem != null)
                        {
                            if (!string.IsNullOrEmpty(previousTreeItem?.EtherCAT?.Slave?.Info?.ProductRevision)
                                && System.Text.RegularExpressions.Regex.IsMatch(previousTreeItem.EtherCAT.Slave.Info.ProductRevision, AMP8xxx))
                            {
                                // The previous item's own physical address must equal the address
                                // taken from the port link; if not, null is returned.
                                if (previousTreeItem.EtherCAT.Slave.Info.PhysAddr != physAddr)
                                {
                                    Debug.Fail("Somewhere this Item (PhyAddr) may be manipulated by another thread than the main thread!?");
                                    return null;
                                }

                                #region <determine port>
                                string sciFileName = null;
                                // The slave's own SCI file is preferred when it exists on disk.
                                // Otherwise a file from the EtherCAT cache is used that describes
                                // the same product code and revision.
                                if (!string.IsNullOrEmpty(previousTreeItem.EtherCAT.Slave.SciFile) && File.Exists(previousTreeItem.EtherCAT.Slave.SciFile))
                                {
                                    sciFileName = previousTreeItem.EtherCAT.Slave.SciFile;
                                }

                                // Lookup from EtherCAT cache
                                if (string.IsNullOrEmpty(sciFileName))
                                {
                                    sciFileName = this.LookupEtherCATCacheFile(previousTreeItem.EtherCAT.Slave.Info.ProductCode, previousTreeItem.EtherCAT.Slave.Info.RevisionNo)?.Path;
                                }

                                if (!string.IsNullOrEmpty(sciFileName) && File.Exists(sciFileName))
                                {
                                    var sciFileObj = EtherCATDevicePool.Instance.GetEtherCATInfo(sciFileName);
                                    var foundSciDevice = sciFileObj.Descriptions.Devices.FirstOrDefault(d =>
                                    {
                                        // Both product code and revision number must match after
                                        // ParseHexDecStringToInt. Entries with no type or empty
                                        // codes are skipped.
                                        return d.Type != null
                                            && !string.IsNullOrEmpty(d.Type.ProductCode) && !string.IsNullOrEmpty(d.Type.RevisionNo)
                                            && d.Type.ProductCode.ParseHexDecStringToInt() == previousTreeItem.EtherCAT.Slave.Info.ProductCode
                                            && d.Type.RevisionNo.ParseHexDecStringToInt() == previousTreeItem.EtherCAT.Slave.Info.RevisionNo;
                                    });
                                    if (foundSciDevice != null)
                                    {
                                        // The sub-device branch is taken only when Esc is at least
                                        // 1 and Esc - 1 is inside the SubDevice array. For
                                        // example, Esc = 2 needs at least two sub-devices and uses
                                        // SubDevice[1]. Otherwise the main device's Port array is
                                        // used.
                                        if (nEsc.HasValue && nEsc.Value > 0 && nEsc.Value - 1 < foundSciDevice.SubDevice?.Length)
                                        {
                                            var deviceTypeSub = foundSciDevice.SubDevice[nEsc.Value - 1];
                                            // A sub-device entry without product code or revision
                                            // ends the search with null, with no fallback to the
                                            // main device's ports.
                                            if (deviceTypeSub == null || string.IsNullOrEmpty(deviceTypeSub.ProductCode) || string.IsNullOrEmpty(deviceTypeSub.RevisionNo))
                                            {
                                                return null;
                                            }

                                            // The sub-device's ports are described by its own
                                            // device entry in the same SCI file, looked up by the
                                            // sub-device's product code and revision.
                                            var foundSubDevice = sciFileObj.Descriptions.Devices.FirstOrDefault(d =>
                                            {
                                                return d.Type != null
                                                    && !string.IsNullOrEmpty(d.Type.ProductCode) && !string.IsNullOrEmpty(d.Type.RevisionNo)
                                                    && d.Type.ProductCode.ParseHexDecStringToInt() == deviceTypeSub.ProductCode.ParseHexDecStringToInt()
                                                    && d.Type.RevisionNo.ParseHexDecStringToInt() == deviceTypeSub.RevisionNo.ParseHexDecStringToInt();
                                            });

                                            // If the port index is outside the Port array, no port
                                            // is returned and the method falls through to null.
                                            if (foundSubDevice != null && foundSubDevice.Info.Port?.Length > nPPortA)
                                            {
                                                return foundSubDevice.Info.Port[nPPortA];
                                            }
                                        }
                                        else if (foundSciDevice.Info.Port?.Length > nPPortA)
                                        {
                                            return foundSciDevice.Info.Port[nPPortA];
                                        }
                                    }
                                }
                                #endregion
                            }
                            else
                            {
                                // go deeper down to find AMP8
                                var foundPort = GetAMP8ConnectedPort(previousSmTreeItem);
                                if (foundPort != null)
                                {
                                    return foundPort;
                                }
                            }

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
        /// Picks the EtherCAT cache that fits the current system manager's TwinCAT version (V2x,
        /// V3x or ENI). It returns the first cache file that holds a device with the given product
        /// code and revision. Any other version, a missing cache, or no match gives null.
        /// </summary>
        private EtherCATCacheFile LookupEtherCATCacheFile(int nProductCode, int nRevsionNo)
        {
            if (this.currentSysman != null)
            {
                EtherCATCache etherCATCache = null;

                if (currentSysman.TcVersion == TwinCATVersion.V2x)
                {
                    etherCATCache = EtherCATDevicePool.Instance.EtherCATCacheTc2;
                }
                else if (currentSysman.TcVersion == TwinCATVersion.V3x)
                {
                    etherCATCache = EtherCATDevicePool.Instance.EtherCATCacheTc3;
                }
                else if (currentSysman.TcVersion == TwinCATVersion.ENI)
                {
                    etherCATCache = EtherCATDevicePool.Instance.EtherCatCacheENI;
                }

                if (etherCATCache?.Files != null)
                {
                    foreach (var file in etherCATCache.Files)
                    {
                        var foundDevice = file.Descriptions.Devices.FirstOrDefault(d =>
                        {
                            return d.Type != null &&
                            !string.IsNullOrEmpty(d.Type.ProductCode) && !string.IsNullOrEmpty(d.Type.RevisionNo)
                            && d.Type.ProductCode.ParseHexDecStringToInt() == nProductCode && d.Type.RevisionNo.ParseHexDecStringToInt() == nRevsionNo;
                        });

                        if (foundDevice != null)
                        {
                            return file;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the item from this list level whose subtree holds selDrvDef. That is the item
        /// itself or any follower at any depth, compared by reference. On recursion, the top-level
        /// item is returned, not the deeper match, so the outermost call gives the group's top
        /// item.
        /// </summary>
        private XCOMMItem LookupTopXCOMItemMwithSelectedDrvRef(List<XCOMMItem> list, DriveRefType selDrvDef)
        {
            if (list != null && list.Count > 0)
            {
                foreach (XCOMMItem item in list)
                {
                    if (item.DrvRef == selDrvDef)
                    {
                        return item;
                    }

                    if (item.HasFollowers)
                    {
                        if (this.LookupTopXCOMItemMwithSelectedDrvRef(item.GetFollowers(), selDrvDef) != null)
                        {
                            return item;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Sets MinDcLinkVoltage from the mains voltage minus the negative tolerance in percent and
        /// minus 5, times sin(2π/3) ≈ 0.866. For a three-phase AC supply that product is the
        /// result. Any other supply type is also multiplied by √2. With tolerance 0, three-phase
        /// 400 gives (400 − 5) · 0.866 ≈ 342.1, and 230 on another type gives 1.414 · 225 · 0.866 ≈
        /// 275.6. Returns false only after an exception, which is reported.
        /// </summary>
        public bool TrySetInfeedTypePowerSupplyMainsMinDcLinkVoltage(InfeedTypePowerSupplyMains infeedTypePowerSupplyMains)
        {
            try
            {
                if (infeedTypePowerSupplyMains.PowerSupplyType == MainSupplyType.PHASE_3_AC)
                {
                    infeedTypePowerSupplyMains.MinDcLinkVoltage = (infeedTypePowerSupplyMains.MainVoltage * (1 - infeedTypePowerSupplyMains.UToleranceNegative / 100) - 5) * Math.Sin(2 * Math.PI / 3);
                }
                else
                {
                    infeedTypePowerSupplyMains.MinDcLinkVoltage = Math.Sqrt(2) * (infeedTypePowerSupplyMains.MainVoltage * (1 - infeedTypePowerSupplyMains.UToleranceNegative / 100) - 5) * Math.Sin(2 * Math.PI / 3);
                }

                return true;
            }
            catch (Exception ex)
            {
                this.WriteReport(ex);
            }

            return false;
        }

        /// <summary>
        /// Builds the display path of a linked I/O or NC/CNC item. '^' separators become
        /// backslashes, the root id at the start is replaced by the display name of the root item,
        /// and the I/O path is prefixed by the names of both the inputs and the outputs items.
        /// Returns an empty string when the link, the system manager, or the item cannot be
        /// resolved. Errors only raise Debug.Fail.
        /// </summary>
        public string GetTcLinkPathInVsSolutionExplorer(TcLinkType tcLinkType, TcLinkPathInVsSolution sysmanItemType)
        {
            string fullPathName = string.Empty;

            try
            {
                if (tcLinkType != null && this.currentSysman != null && this.currentSysman.IsReady)
                {
                    if (sysmanItemType == TcLinkPathInVsSolution.IoItem)
                    {
                        if (!string.IsNullOrEmpty(tcLinkType.IoItemPathName) && this.currentSysman.LookupTreeItem(tcLinkType.IoItemPathName) != null)
                        {
                            TcSmTreeItem smTreeItemInputs = this.currentSysman.LookupTreeItem("TIIC"); // "I/O - Configuration\\I/O-Devices\\Inputs";
                            if (smTreeItemInputs != null)
                            {
                                string inputsName = smTreeItemInputs.Name;
                                TcSmTreeItem smTreeItemOutputs = this.currentSysman.LookupTreeItem("TIID"); // "I/O - Configuration\\I/O-Devices\\Outputs";
                                if (smTreeItemOutputs != null)
                                {
                                    string outputsName = smTreeItemOutputs.Name;
                                    // The first "TIID".Length characters of the I/O path are
                                    // dropped whatever they are, so the path is expected to begin
                                    // with that root. For "TIID^Dev^Term" the tail is "\Dev\Term",
                                    // placed after the inputs name and the outputs name.
                                    fullPathName = $"{inputsName}\\{outputsName}{tcLinkType.IoItemPathName.Replace("^", "\\").Remove(0, "TIID".Length)}";
                                }
                            }
                        }
                    }
                    else if (sysmanItemType == TcLinkPathInVsSolution.NC_CNC_Item)
                    {
                        if (!string.IsNullOrEmpty(tcLinkType.NcItemPathName?.Value) && this.currentSysman.LookupTreeItem(tcLinkType.NcItemPathName.Value) != null)
                        {
                            // The NC root is tested before the CNC root. If the NC root name were
                            // a prefix of the CNC one, a CNC path would take the NC branch. A path
                            // under neither root keeps the empty result.
                            if (tcLinkType.NcItemPathName.Value.StartsWith(NcCncMcConfig.NcCncRootName_NC))
                            {
                                fullPathName = $@"{this.currentSysman.LookupTreeItem(NcCncMcConfig.NcCncRootName_NC).Name}{tcLinkType.NcItemPathName.Value.Replace("^", "\\").Remove(0, NcCncMcConfig.NcCncRootName_NC.Length)}";
                            }
                            else if (tcLinkType.NcItemPathName.Value.StartsWith(NcCncMcConfig.NcCncRootName_CNC))
                            {
                                fullPathName = $@"{this.currentSysman.LookupTreeItem(NcCncMcConfig.NcCncRootName_CNC).Name}{tcLinkType.NcItemPathName.Value.Replace("^", "\\").Remove(0, NcCncMcConfig.NcCncRootName_CNC.Length)}";
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.Fail(ex.Message);
            }

            return fullPathName;
        }

        /// <summary>
        /// Resolves the same link item as the path method and returns its TreeItemId. Returns null
        /// when the link is null, the system manager is not ready, the path is empty or not found,
        /// or an exception occurs.
        /// </summary>
        public uint? GetTcLinkItemIdInVsSolutionExplorer(TcLinkType tcLinkType, TcLinkPathInVsSolution sysmanItemType)
        {
            uint? treeItemId = null;

            try
            {
                if (tcLinkType != null && this.currentSysman != null && this.currentSysman.IsReady)
                {
                    TcSmTreeItem smTreeItem = null;

                    if (sysmanItemType == TcLinkPathInVsSolution.IoItem)
                    {
                        smTreeItem = !string.IsNullOrEmpty(tcLinkType.IoItemPathName) ? this.currentSysman.LookupTreeItem(tcLinkType.IoItemPathName) : null;
                    }
                    else if (sysmanItemType == TcLinkPathInVsSolution.NC_CNC_Item)
                    {
                        smTreeItem = !string.IsNullOrEmpty(tcLinkType.NcItemPathName?.Value) ? this.currentSysman.LookupTreeItem(tcLinkType.NcItemPathName.Value) : null;
                    }

                    if (smTreeItem != null)
                    {
                        treeItemId = smTreeItem.TreeItemId;
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.Fail(ex.Message);
            }

            return treeItemId;
        }

    }
}
