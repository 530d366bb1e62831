using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using CalreTra.TcDriveBase;
using Privalix.TcDriveCommon.Unit;
using Privalix.TcDriveCommon.Systems;
using System.Linq;

namespace CalreTra.TcDriveManagerLib
{
    public partial class DriveLogic : DMReportable, IDisposable
    {
        public bool Rename(DriveRefType drvRef, string label, bool changeTmTreeItemName)
        {
            try {
                var drvData = drvRef.Data;
                if (drvData.Name != label)
                {
                    var oldName = drvData.Name;
                    var oldFileName = drvRef.FileName;
                    drvData.Name = label;
                    // The file name follows the drive name and keeps its folder and extension,
                    // e.g. "C:\\P\\Old.xml" becomes "C:\\P\\New.xml".
                    drvRef.FileName = System.IO.Path.GetDirectoryName(drvRef.FileName) + "\\" + drvData.Name + System.IO.Path.GetExtension(drvRef.FileName);


                    if (changeTmTreeItemName) {
                        try {
                            if (drvData.TcLink != null && !string.IsNullOrEmpty(drvData.TcLink.IoItemPathName)) {
                                // The system manager is initialised lazily, only when a tree item
                                // has to be renamed.
                                if (this.currentSysman == null || (this.currentSysman.IsReady == false))
                                    this.InitSysMan(drvData);

                                if (this.currentSysman != null && this.currentSysman.IsReady)
                                {
                                    var treeItem = this.currentSysman.LookupTreeItem(drvData.TcLink.IoItemPathName);
                                    if (treeItem != null)
                                    {
                                        treeItem.Name = label;
                                        // The tree item may adjust the requested name, so the
                                        // drive name is read back from it and the file name is
                                        // rebuilt from that value.
                                        drvData.Name = treeItem.Name;
                                        drvRef.FileName = System.IO.Path.GetDirectoryName(drvRef.FileName) + "\\" + drvData.Name + System.IO.Path.GetExtension(drvRef.FileName);
                                        // The tree item's path changes with its name, so the
                                        // stored link path is refreshed or later lookups would
                                        // fail.
                                        drvData.TcLink.IoItemPathName = treeItem.PathName;

                                        if (drvRef.Items != null && drvRef.Items.Count > 0) {
                                            //换了root drive名字之后，重新获取子模块信息
                                            var driveRef = GetDriveRef(this.currentSysman.TcPrjPath, drvRef.Id, treeItem, false);
                                            if (driveRef != null)
                                            {
                                                foreach (var childDrvRef in drvRef.Items)
                                                {
                                                    if (childDrvRef.Data.TcLink != null)
                                                    {
                                                        // Children are matched by name and SortId together,
                                                        // so two children with the same name but different
                                                        // SortId are kept apart.
                                                        var matchedDrvRef = driveRef.Items.FirstOrDefault(d => d.Data != null && childDrvRef.Data != null && d.Data.Name == childDrvRef.Data.Name && d.Data.SortId == childDrvRef.Data.SortId);
                                                        if (matchedDrvRef != null && matchedDrvRef.Data.TcLink != null)
                                                        {
                                                            childDrvRef.FileName = matchedDrvRef.FileName;
                                                            childDrvRef.Data.TcLink.IoItemPathName = matchedDrvRef.Data.TcLink.IoItemPathName;
                                                            if (childDrvRef.Data.Inverter != null && childDrvRef.Data.Inverter.Channels != null)
                                                            {
                                                                foreach (var channel in childDrvRef.Data.Inverter.Channels)
                                                                {
                                                                    if (channel.TcLink != null)
                                                                    {
                                                                        // Every channel of a child takes the child's own IO
                                                                        // path, because channels share the tree item of
                                                                        // their module.
                                                                        channel.TcLink.IoItemPathName = matchedDrvRef.Data.TcLink.IoItemPathName;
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
                        catch (Exception ex) {
                            // A failure in the tree update is only reported; the file name and
                            // drive name already changed above stay changed.
                            this.WriteReport(ex, GetReportSrc(drvData), false);
                        }
                    }


                    if (drvRef.Items != null && drvRef.Items.Count > 0) {
                        // The old child folder is derived from the old file path and old name
                        // captured before the rename; drvRef.FileName has already changed by this
                        // point, so it cannot be used here.
                        var oldFolder = System.IO.Path.GetDirectoryName(oldFileName) + "\\" + oldName;
                        if (System.IO.Directory.Exists(oldFolder))
                        {
                            // The new folder is built from the final name, which may be the tree
                            // item's name rather than the label if the tree item adjusted it.
                            var newFolder = System.IO.Path.GetDirectoryName(drvRef.FileName) + "\\" + drvData.Name;
                            try {
                                // If the move throws, the children keep their old file names and
                                // the error is only reported; the rename still returns true.
                                System.IO.Directory.Move(oldFolder, newFolder);
                                foreach (var childDrvRef in drvRef.Items)
                                {
                                    // Children keep their own file names and only change folder,
                                    // e.g. "X\\Old\\Axis1.xml" becomes "X\\New\\Axis1.xml".
                                    childDrvRef.FileName = newFolder + "\\" + System.IO.Path.GetFileName(childDrvRef.FileName);
                                }
                            } catch (Exception ex) {
                                this.WriteReport(string.Format("Rename folder {0} to {1}: {2}", oldFolder, newFolder, ex.ToString()), ReportType.Error, GetReportSrc(drvData), false);
                            }
                        }
                    }

                    // True is returned only when the name actually changed; an equal name, or any
                    // exception before this point, gives false.
                    return true;
                }
            }
            catch (Exception)
            { }
            return false;
        }

        /// <summary>
        /// whether feedback2 interface is supported on this drive
        /// </summary>
        public bool IsFeedback2Supported(TwinCATLogic tcLogic, IDriveTree drvTree)
        {
            // Feedback2 is judged per inverter channel; any other tree node gives false.
            if (drvTree != null && drvTree is DMInverterChannelType)
            {
                var dmDrive = drvTree.GetRootDMDrive();
                if (tcLogic != null)
                {
                    Dictionary<KindType, List<AbsolutePositionInterfaceType>> supportedAbsoluteInterfaces;
                    Dictionary<KindType, List<RelativePositionInterfaceType>> supportedRelativeInterfaces;
                    tcLogic.GetSupportedFeedbackInterfaces(drvTree, FeedbackTypeFeedbackUse.Feedback2, out supportedAbsoluteInterfaces, out supportedRelativeInterfaces);
                    bool b = (supportedAbsoluteInterfaces != null && supportedAbsoluteInterfaces.Count > 0) ||
                        (supportedRelativeInterfaces != null && supportedRelativeInterfaces.Count > 0);
                    //ax8x00不支持，主要用于开环控制
                    if (b)
                    {
                        // On these families, a Feedback2 whose only option is absolute hardware
                        // without absolute feedback counts as unsupported.
                        if (Regex.IsMatch(dmDrive.ProductRevision, AX8xxx) ||
                            Regex.IsMatch(dmDrive.ProductRevision, MD8xxx))
                        {
                            // Only the first listed interface is checked, and only when
                            // AbsoluteHardware is the sole kind offered.
                            if (supportedAbsoluteInterfaces != null && supportedAbsoluteInterfaces.Count == 1 &&
                                supportedAbsoluteInterfaces.ContainsKey(KindType.Item0Rotatory) && supportedAbsoluteInterfaces[KindType.Item0Rotatory] != null &&
                                supportedAbsoluteInterfaces[KindType.Item0Rotatory].First() == AbsolutePositionInterfaceType.Item0Nointerface)
                            {
                                b = false;
                            }
                        }
                    }
                    return b;
                }
            }
            return false;
        }

        /// <summary>
        /// whether Cooling is supported on this drive
        /// </summary>
        public bool IsCoolingSupported(IDriveTree drvTree)
        {
            if (drvTree != null)
            {
                var dmDrive = drvTree.GetRootDMDrive();
                // This must list the same families as GetApplyFanText, or the fan option could
                // show without text or text without the option.
                return Regex.IsMatch(dmDrive.ProductRevision, ELJP74xx) || Regex.IsMatch(dmDrive.ProductRevision, @"^E[LJ]70[34]7") ||
                    Regex.IsMatch(dmDrive.ProductRevision, EL7062) || Regex.IsMatch(dmDrive.ProductRevision, @"^AX5021");
            }
            return false;
        }

        /// <summary>
        /// get fan description in accordance with drive type
        /// </summary>
        public string GetApplyFanText(TcDMDrive dmDrive)
        {
            if (dmDrive != null)
            {
                if (Regex.IsMatch(dmDrive.ProductRevision, ELJP74xx) || Regex.IsMatch(dmDrive.ProductRevision, @"^E[LJ]70[34]7") ||
                    Regex.IsMatch(dmDrive.ProductRevision, EL7062))
                {
                    return "Apply ZB8610 fan cartridge (Be sure to connect the hardware correctly)";
                }
                else if (Regex.IsMatch(dmDrive.ProductRevision, @"^AX5021"))
                {
                    return "Enable external fan";
                }
            }
            return string.Empty;
        }

        public BleederConnectionType GetBleederConnectionType(TcDMDrive dmDrive)
        {
            var orderCode = dmDrive?.OrderCode;
            if (!string.IsNullOrEmpty(orderCode))
            {
                // The AX86 prefix check ignores case; the regex checks below are case-sensitive.
                if (orderCode.StartsWith("AX86", true, System.Globalization.CultureInfo.InvariantCulture))
                {
                    return BleederConnectionType.InternalOrExternalBleeder;
                }
                else if (Regex.IsMatch(orderCode, @"^AX5[1-2][0-2]\d") || Regex.IsMatch(orderCode, @"^AX5021"))
                {
                    return BleederConnectionType.InternalAndExternalBleeder;
                }
                else if (Regex.IsMatch(orderCode, @"^AX5140"))
                {
                    return BleederConnectionType.InternalOrExternalBleeder;
                }
                else if (Regex.IsMatch(orderCode, @"^AX51[6-9]\d"))
                {
                    return BleederConnectionType.ExternalBleederOnly;
                }
            }
            return BleederConnectionType.Unknown;
        }

        public bool IsExternalBleederUsageModeSupported(TcDMDrive dmDrive)
        {
            if (dmDrive != null)
            {
                // These are exactly the drives whose bleeder type is InternalOrExternal or
                // ExternalOnly for AX51xx, plus AX5021.
                if (Regex.IsMatch(dmDrive.OrderCode, @"^AX5140") || Regex.IsMatch(dmDrive.OrderCode, @"^AX51[6-9]\d") || Regex.IsMatch(dmDrive.OrderCode, @"^AX5021"))
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsExternalDCLinkConnectionConfigurable(TcDMDrive dmDrive)
        {
            if (dmDrive != null && Regex.IsMatch(dmDrive.OrderCode, @"^AX5[1-2][0-2]\d"))
            {
                return true;
            }
            return false;
        }

#if DCLINK_ENERGY_MANAGEMENT // energy management of another version: its DC-link model (DCLinkRefType, regenerators) is not in this one
        public async System.Threading.Tasks.Task UpdateEnergyManagement(DriveRefType defDef)
        {
            try
            {
                if (defDef != null)
                {
                    //清除已有的配置
                    if (defDef.Data != null)
                    {
                        // Existing links are cleared first, so a drive that is no longer in any
                        // regen or DC-link group ends up with no links.
                        defDef.Data.DCLinks = null;
                        defDef.Data.Regeners = null;
                    }
                    //获取regen
                    var regenDefDef = defDef.GetContainerItem<DriveRefType>((e) => { return DMProj.Regens.Contains(e); });
                    //获取DCLink
                    var dcLinkDefDef = defDef.GetContainerItem<DriveRefType>((e) => { return DMProj.DCLinks.Contains(e); });

                    if (regenDefDef != null)
                    {
                        //找到所有连接到这个Regen的DCLink
                        var pAllConnectedDclinks = new List<IDriveRefTypeContainer>();
                        // The list is filled recursively, so DC links chained through other
                        // regenerators are collected too.
                        FillConnectedDcLinks(regenDefDef, pAllConnectedDclinks);
                        if (pAllConnectedDclinks != null && pAllConnectedDclinks.Count > 0)
                        {
                            var items = pAllConnectedDclinks.OfType<IDriveRefTypeContainer>().ToList();
                            if (items != null && items.Count > 1)
                                items.Sort((x, y) => { return x.Order.CompareTo(y.Order); });

                            defDef.Data.DCLinks = items.Select(i => GenDCLinkRef(DMUtil.GetDriveRef(i), ProjectDirectory)).ToList();

                            if (DMUtil.GetDriveRef(regenDefDef) != null)
                                defDef.Data.Regeners = new List<DCLinkRefType>() { GenDCLinkRef(DMUtil.GetDriveRef(regenDefDef), ProjectDirectory) };
                        }
                    }
                    else if (dcLinkDefDef != null)
                    {
                        bool bDrvChanged = false;
                        defDef.Data.DCLinks = new List<DCLinkRefType>() { GenDCLinkRef(defDef, ProjectDirectory) };

                        string relativerRegenPath = string.Empty;
                        if (dcLinkDefDef.Data.Converter != null && dcLinkDefDef.Data.Converter.Device != null &&
                            !string.IsNullOrEmpty(dcLinkDefDef.Data.Converter.Device.RegenUrl))
                        {
                            relativerRegenPath = dcLinkDefDef.Data.Converter.Device.RegenUrl;
                            // With relative project independence, RegenUrl is relative to the
                            // DC-link drive's folder and is rebased onto the project directory, so
                            // comparisons with InfeedConnection use the same base.
                            if (defDef.Data.ProjectIndependence == ProjectIndependenceType.Relative)
                            {
                                var fullPath = DMUtil.GetAbsolutePath(System.IO.Path.GetDirectoryName(DMUtil.GetDriveRef(dcLinkDefDef)?.FileName), dcLinkDefDef.Data.Converter.Device.RegenUrl);
                                relativerRegenPath = DMUtil.GetRelativePath(fullPath, ProjectDirectory);
                            }
                        }

                        if (dcLinkDefDef != null && relativerRegenPath != defDef.Data.InfeedConnection)
                        {
                            bDrvChanged = true;
                            defDef.Data.InfeedConnection = relativerRegenPath;
                        }

                        // A drive fed from a DC link has its own DC-link connection and line
                        // voltage output reset to off and zero.
                        if (defDef.Data.IndDCLinkCon != KindOnType.OffNoProblem || defDef.Data.LineVoltageOutput > 0)
                        {
                            bDrvChanged = true;
                            defDef.Data.IndDCLinkCon = KindOnType.OffNoProblem;
                            defDef.Data.LineVoltageOutput = 0;
                        }

                        if (bDrvChanged)
                        {
                            // The DC-link drive is rebuilt and saved only when one of its fields
                            // changed, so unchanged drives are not rewritten.
                            if (DMUtil.GetDriveRef(dcLinkDefDef) != null)
                            {
                                DMUtil.SetupBoardInfo(DriveManagerPrj.Instance, DMUtil.GetDriveRef(dcLinkDefDef) as DriveRefType, dcLinkDefDef.Data as TcDMDrive);
                                DMUtil.SaveDriveRefType(DMUtil.GetDriveRef(dcLinkDefDef));
                            }
                        }

                        //找到所有Regen
                        var allRegens = new List<IDriveRefTypeContainer>();
                        if (DMProj.Regens != null && DMProj.Regens.Count() > 0)
                        {
                            foreach (var regen in DMProj.Regens)
                            {
                                allRegens.Add(regen);
                            }
                        }

                        var regen_ = defDef.GetContainerItem<DriveRefType>((e) => { return allRegens.Contains(e); });
                        if (regen_ != null)
                            defDef.Data.Regeners = new List<DCLinkRefType>() { GenDCLinkRef(DMUtil.GetDriveRef(regen_), ProjectDirectory) };
                    }

                    var inverter = defDef.GetContainerItem<DriveRefType>((e) => { return DriveManagerPrj.Instance.Inverters.Contains(e); });
                    if (inverter != null)
                        defDef.Data.Inverter.Channels[0].PowerSupLink = GenDCLinkRef(DMUtil.GetDriveRef(inverter.Parent), ProjectDirectory);

                    // The definition file is written even when no links were found, so the cleared
                    // state is saved.
                    DriveManagerPrj.Instance.WriteDefinitionFile(true);
                }
            }
            catch (Exception ex)
            {
                WriteReport(ex);
            }
        }
#endif
        private void FillConnectedDcLinks(IDriveRefTypeContainer regenDefDef, List<IDriveRefTypeContainer> connectedDclinks)
        {
            try
            {
                // DC links are matched by the regen path relative to the project directory, the
                // same form GetDCLinkConnectedRegenPath returns.
                var connectedDclinksT = DMProj.DCLinks.Where(d => DriveManagerPrj.GetDCLinkConnectedRegenPath(d) == DMUtil.GetRelativePath(DMUtil.GetDriveRef(regenDefDef)?.FileName, ProjectDirectory));
                if (connectedDclinksT != null && connectedDclinksT.Count() > 0)
                {
                    var addedDclinks = new List<IDriveRefTypeContainer>();
                    foreach (var connectedQueueT in connectedDclinksT)
                    {
                        // Duplicates are skipped, so a DC link reached by more than one path is
                        // listed once.
                        if (!connectedDclinks.Contains(connectedQueueT))
                        {
                            connectedDclinks.Add(connectedQueueT);
                            addedDclinks.Add(connectedQueueT);
                        }
                    }

                    // Recursion goes only into newly listed DC links that are regenerators
                    // themselves, so a cycle of regenerators ends.
                    var T5 = addedDclinks.Where(d => DMUtil.GetDriveRef(d).Data?.IsRegenerator == true);
                    if (T5 != null && T5.Count() > 0)
                    {
                        foreach (var t in T5)
                        {
                            FillConnectedDcLinks(t, connectedDclinks);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteReport(ex);
            }
        }

        /// <summary>
        /// Calculate total capacitance of database for drives of the DC-link circuit. #6. 如果有其中伺服驱动器没有C，能量管理计算C时排除。
        /// </summary>
        /// <param name="items"></param>
        /// <param name="totalC"></param>
        private void CalculateTotalDatabaseCapacitances(IEnumerable<IDriveRefTypeContainer> items, ref double totalC)
        {
            if (items != null && items.Count() > 0)
            {
                foreach (var item in items)
                {
                    MDDouble C = GetCapacitanceInDatabase(item);
                    // Drives with no database capacitance are left out of the sum rather than
                    // counted as zero.
                    if (C != null)
                    {
                        totalC += C.ValueInSI;
                    }
                    // The walk goes depth-first into container items, so nested drives add to the
                    // same total.
                    CalculateTotalDatabaseCapacitances(item.ContainerItems, ref totalC);
                }
            }
        }

        private MDDouble GetCapacitanceInDatabase(IDriveRefTypeContainer driveRefTypeContainer)
        {
            DriveRefType iDriveRefType = null;
            if (driveRefTypeContainer is DriveRefType)
            {
                iDriveRefType = driveRefTypeContainer as DriveRefType;
            }
            else if (driveRefTypeContainer is XCOMMItem)
            {
                iDriveRefType = (driveRefTypeContainer as XCOMMItem).DrvRef;
            }
            var model = iDriveRefType?.Data?.DataBaseModel;
            if (model?.CapacitanceModule != null)
            {
                // The capacitance is always read for the MasterControl supply type.
                return model.CapacitanceModule.getCapacitance(MainSupplyType.PHASE_3_AC);
            }
            return null;
        }

        #region UpdateModel

        /// <summary>
        /// 更新所有子元素的系统报文解析信息与原脚本参数所得出的模型
        /// </summary>
        public void UpdateModel()
        {
            // Cross-communication is reset before the drives are reprocessed.
            SetEtherCATCrossCommunication(null);

            if (DMProj != null)
            {
                UpdateDriveDefDataItems(DMProj.DriveRefs, false);
            }
        }

        public void UpdateDriveDefDataItems(List<DriveRefType> items, bool bNotify)
        {
            if (items != null && items.Count > 0)
            {
                foreach (var item in items)
                {
                    if (item.Data != null)
                    {
                        // The drive is restored from TwinCAT before its model is updated from the
                        // offline parameters.
                        TryRestoreByTcDMDriveInTwinCAT(item.Data);
                        UpdateDriveDefData(item, bNotify);
                        UpdateDriveDefDataItems(item.Items, bNotify);
                    }
                }
            }
        }

        /// <summary>
        /// async void: callers cannot await this, so the recursive update returns before the drives
        /// finish, and exceptions are caught and reported here.
        /// </summary>
        public async void UpdateDriveDefData(DriveRefType defDef, bool bRaiseNotification)
        {
            try {
                var tcLogic = GetTwinCATLogic(defDef.Data);
                if (tcLogic != null && tcLogic.IsReady)
                {
                    var _parameters = tcLogic.GetOfflineParameterlist();

                    int nChangeCount = 0;
                    await tcLogic.UpdateDeviceInfoWithPara(defDef.Data, _parameters);

                    if (defDef.Data.Infeed != null && defDef.Data.Infeed.PowerSupplyMains != null) {
                        if (await tcLogic.UpdateModelWithPara(defDef.Data, _parameters, defDef.Data.Infeed.PowerSupplyMains, WhichValue.SetValue))
                        {
                            ++nChangeCount;
                        }
                    }
                    if (defDef.Data.Inverter != null)
                    {
                        if (defDef.Data.Inverter.Device != null)
                        {
                            if (await tcLogic.UpdateModelWithPara(defDef.Data.Inverter.Device, _parameters, defDef.Data.Inverter.Device, WhichValue.SetValue))
                            {
                                ++nChangeCount;
                            }
                        }

                        if (defDef.Data.Inverter.Channels != null)
                        {
                            foreach (var dmChannel in defDef.Data.Inverter.Channels)
                            {
                                if (dmChannel.Block != null)
                                {
                                    foreach (var block in dmChannel.Block)
                                    {
                                        // Only the Motor getter is called, for its side effect;
                                        // the value is thrown away.
                                        _ = block.Motor;
                                        if (block.Load != null)
                                        {
                                            if (await tcLogic.UpdateModelWithPara(dmChannel, _parameters, block.Load, WhichValue.SetValue))
                                            {
                                                ++nChangeCount;
                                            }
                                        }
                                        if (block.Controller != null && !string.IsNullOrEmpty(defDef.Data.ProductRevision))
                                        {
                                            if (Regex.IsMatch(defDef.Data.ProductRevision, AX8xxx) ||
                                                Regex.IsMatch(defDef.Data.ProductRevision, AMP8xxx) ||
                                                Regex.IsMatch(defDef.Data.ProductRevision, MD8xxx) ||
                                                Regex.IsMatch(defDef.Data.ProductRevision, AMI8xxx) ||
                                                Regex.IsMatch(defDef.Data.ProductRevision, ELM72xx))
                                            {
                                                var filters = tcLogic.GetFilterParameters(dmChannel, _parameters);
                                                // Filters are rebuilt from the parameters each time,
                                                // so filters removed offline do not stay in the
                                                // model.
                                                block.Controller.Filters.Clear();
                                                if (filters != null)
                                                {
                                                    foreach (var filter in filters)
                                                    {
                                                        var items = new ControllerFilter();
                                                        // Only the key is set; UpdateModelWithPara fills in
                                                        // the rest of the filter.
                                                        items.Id = filter.Key;
                                                        block.Controller.Filters.Add(items);
                                                        if (await tcLogic.UpdateModelWithPara(dmChannel, _parameters, items, WhichValue.SetValue))
                                                        {
                                                            ++nChangeCount;
                                                        }
                                                    }
                                                }
                                            }
                                            // ELJP72xx gets a single first-order low-pass filter
                                            // with Id 0 in place of any parsed filters.
                                            if (Regex.IsMatch(defDef.Data.ProductRevision, ELJP72xx)) {
                                                var filter = new ControllerFilter() { Id = 0, FilterType = ControllerFilterType.LowPass1stOrder };
                                                block.Controller.Filters.Clear();
                                                block.Controller.Filters.Add(filter);
                                                if (await tcLogic.UpdateModelWithPara(dmChannel, _parameters, filter, WhichValue.SetValue))
                                                {
                                                    ++nChangeCount;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // One notification covers all changes, and only when at least one model value
                    // changed.
                    if (nChangeCount > 0 && bRaiseNotification)
                    {
                        this.NotifyDataContentChanged(this);
                    }
                }
            }
            catch (Exception ex) {
                WriteReport(ex);
            }
        }

        #endregion

        #region DriveTree Drive

        public List<ControllerFilterType> GetSupportedFilterTypes(TcDMDrive drvData)
        {
            if (!string.IsNullOrEmpty(drvData?.ProductRevision))
            {
                List<ControllerFilterType> supportedFilters = new List<ControllerFilterType>();
                // Both tests can match, so a revision matching several families can get
                // LowPass1stOrder twice.
                if (Regex.IsMatch(drvData.ProductRevision, ELJP72xx))
                {
                    supportedFilters.Add(ControllerFilterType.LowPass1stOrder);
                }
                if (Regex.IsMatch(drvData.ProductRevision, AX5xxx) ||
                    Regex.IsMatch(drvData.ProductRevision, AX8xxx) ||
                    Regex.IsMatch(drvData.ProductRevision, AMP8xxx) ||
                    Regex.IsMatch(drvData.ProductRevision, MD8xxx) ||
                    Regex.IsMatch(drvData.ProductRevision, AMI8xxx) ||
                    Regex.IsMatch(drvData.ProductRevision, ELM72xx) ||
                    Regex.IsMatch(drvData.ProductRevision, ASI8xxx) ||
                    Regex.IsMatch(drvData.ProductRevision, EL7062))
                {
                    supportedFilters.Add(ControllerFilterType.NoFilter);
                    supportedFilters.Add(ControllerFilterType.LowPass1stOrder);
                    supportedFilters.Add(ControllerFilterType.PhaseCorrection1stOrder);
                    supportedFilters.Add(ControllerFilterType.LowPass2ndOrder);
                    supportedFilters.Add(ControllerFilterType.PhaseCorrection2ndOrder);
                    supportedFilters.Add(ControllerFilterType.Notch);
                }
                return supportedFilters;
            }
            // Null means no revision is known; an empty list means a known revision that supports
            // no filters.
            return null;
        }

        public bool IsAddRemoveFilterSupported(TcDMDrive drvData)
        {
            return drvData != null && drvData.IsAxisModule && !string.IsNullOrEmpty(drvData.ProductRevision) && 
                (Regex.IsMatch(drvData.ProductRevision, AX8xxx) || 
                Regex.IsMatch(drvData.ProductRevision, AMP8xxx) ||
                Regex.IsMatch(drvData.ProductRevision, MD8xxx));
        }

        public int SupportedFilterCount(TcDMDrive drvData)
        {
            int count = 0;
            if (drvData != null && drvData.IsAxisModule && !string.IsNullOrEmpty(drvData.ProductRevision))
            {
                // The checks are not exclusive: a later match overwrites the count, so the last
                // matching family wins.
                if (Regex.IsMatch(drvData.ProductRevision, AX5xxx))
                {
                    count = 8;
                }
                if (Regex.IsMatch(drvData.ProductRevision, AX8xxx) || 
                    Regex.IsMatch(drvData.ProductRevision, AMP8xxx) ||
                    Regex.IsMatch(drvData.ProductRevision, MD8xxx))
                {
                    count = 4;
                }
                if (Regex.IsMatch(drvData.ProductRevision, ELJP72xx))
                {
                    count = 1;
                }
                if (Regex.IsMatch(drvData.ProductRevision, AMI8xxx) || Regex.IsMatch(drvData.ProductRevision, ELM72xx) || 
                    Regex.IsMatch(drvData.ProductRevision, ASI8xxx) || Regex.IsMatch(drvData.ProductRevision, EL7062))
                {
                    count = 2;
                }
            }
            return count;
        }

        public List<SafetyFunctionType> GetSupportedSafetyFunctions(TcDMDrive drvData)
        {
            List<SafetyFunctionType> supportedSafetyFuns = null;
            // Unlike the other checks, this one does not guard against a null drive or revision.
            if (Regex.IsMatch(drvData.ProductRevision, AX8xxx) ||
                Regex.IsMatch(drvData.ProductRevision, AMP8xxx) ||
                Regex.IsMatch(drvData.ProductRevision, MD8xxx))
            {
                // These families support every defined safety function.
                supportedSafetyFuns = Enum.GetValues(typeof(SafetyFunctionType)).OfType<SafetyFunctionType>().ToList();
            }
            return supportedSafetyFuns;
        }

        /// <summary>
        /// get or set a action that used to add new scope view
        /// </summary>
        public Action<string> AddScopeViewAction { get; set; } = null;

        public bool IsScanMotorSupported(TcDMDrive drvData)
        {
            var bSupported = drvData != null && drvData.IsAxisModule;
            if (bSupported)
            {
                // A non-axis module or a null drive never gets motor scanning; these families also
                // have it turned off.
                if (Regex.IsMatch(drvData.ProductRevision, ELJP74xx) || Regex.IsMatch(drvData.ProductRevision, ELJP70xx) ||
                    Regex.IsMatch(drvData.ProductRevision, EL7062))
                {
                    bSupported = false;
                }
            }
            return bSupported;
        }

        public bool IsSelectMotorSupported(TcDMDrive drvData)
        {
            var bSupported = drvData != null && drvData.IsAxisModule;
            if (bSupported)
            {
                if (Regex.IsMatch(drvData.ProductRevision, ELJP74xx))
                {
                    bSupported = false;
                }
                else if (Regex.IsMatch(drvData.ProductRevision, AMP8xxx))
                {
                    // An AMP8000 with an integrated motor depends on the AMP motor pool; other
                    // AMP8xxx drives may always select.
                    if (IsAMP8xxxWithMotor(drvData))
                    {
                        if (IsSelectAMP8xxxSupported(drvData))
                            bSupported = true;
                        else
                            bSupported = false;
                    }
                    else
                        bSupported = true;
                }
                else if (Regex.IsMatch(drvData.ProductRevision, AMI8xxx))
                {
                    bSupported = IsSelectAMI8xxxSupported(drvData);
                }
                else if (Regex.IsMatch(drvData.ProductRevision, ASI8xxx))
                {
                    bSupported = IsSelectASI8xxxSupported(drvData);
                }
            }
            return bSupported;
        }

        public bool IsOnlyConfigureMotorSupported(TcDMDrive drvData)
        {
            // Unlike the other checks, this one does not guard against a null drive or revision.
            if (Regex.IsMatch(drvData.ProductRevision, ELJP74xx))
            {
                return true;
            }
            return false;
        }

        public bool IsSelectAM8xxxSupported(TcDMDrive drvData)
        {
            bool bOK = false;
            if (drvData != null && drvData.IsAxisModule)
            {
                // AMP8000 drives with an integrated motor and AMI8xxx drives cannot choose AM8xxx
                // motors.
                bOK = !IsAMP8xxxWithMotor(drvData) && !string.IsNullOrEmpty(drvData.ProductRevision) && !Regex.IsMatch(drvData.ProductRevision, AMI8xxx);
            }
            return bOK;
        }

        public bool IsSelectAM3xxxSupported(TcDMDrive drvData)
        {
            bool bOK = false;
            if (drvData != null && drvData.IsAxisModule && !string.IsNullOrEmpty(drvData.ProductRevision))
            {
                bOK = !Regex.IsMatch(drvData.ProductRevision, AX8xxx) && !Regex.IsMatch(drvData.ProductRevision, MD8xxx) && !Regex.IsMatch(drvData.ProductRevision, AMP8xxx) && !Regex.IsMatch(drvData.ProductRevision, AMI8xxx);
            }
            return bOK;
        }

        public bool IsSelectAMP8xxxSupported(TcDMDrive drvData)
        {
            bool bOK = false;
            if (drvData != null && drvData.IsAxisModule)
            {
                // Selection needs at least one Privalix motor sheet with an AMP group in the pool.
                bOK = CalreTra.TcDriveBase.Pool<MotorDataSheet, MotorPool>.Instance.MotorDataSheetList.FirstOrDefault(m=> 
                string.Compare(m.Vendor?.Name, @"Privalix", true) == 0 && m.MotorGroups.FirstOrDefault(g=>g.Type!=null && g.Type.Value!=null && g.Type.Value.StartsWith("AMP")) != null) != null;
                if (bOK)
                {
                    bOK = IsAMP8xxxWithMotor(drvData);
                    if (!bOK)
                    {
                        // Without an integrated motor, AX5xxx and AX8xxx may select AMP motors
                        // only in developer mode.
                        bOK = !string.IsNullOrEmpty(drvData.ProductRevision) && (Regex.IsMatch(drvData.ProductRevision, AX5xxx) || Regex.IsMatch(drvData.ProductRevision, AX8xxx)) && DMUtil.CheckIfIsDeveloper();
                    }
                }
            }
            return bOK;
        }

        public bool IsSelectAMI8xxxSupported(TcDMDrive drvData)
        {
            bool bOK = false;
            if (drvData != null && drvData.IsAxisModule)
            {
                // AX5xxx may select AMI motors only in developer mode.
                bOK = !string.IsNullOrEmpty(drvData.ProductRevision) && (Regex.IsMatch(drvData.ProductRevision, AMI8xxx) || (DMUtil.CheckIfIsDeveloper() && Regex.IsMatch(drvData.ProductRevision, AX5xxx)));
                if (bOK)
                {
                    bOK = CalreTra.TcDriveBase.Pool<MotorDataSheet, MotorPool>.Instance.MotorDataSheetList.FirstOrDefault(
                        m => string.Compare(m.Vendor?.Name, @"Privalix", true) == 0 && 
                        m.MotorGroups.FirstOrDefault(g => g.Type != null && g.Type.Value != null && g.Type.Value.StartsWith("AMI")) != null) != null;
                }
            }
            return bOK;
        }

        public bool IsSelectASI8xxxSupported(TcDMDrive drvData)
        {
            bool bOK = false;
            if (drvData != null && drvData.IsAxisModule)
            {
                bOK = !string.IsNullOrEmpty(drvData.ProductRevision) && Regex.IsMatch(drvData.ProductRevision, ASI8xxx);
                if (bOK)
                {
                    bOK = CalreTra.TcDriveBase.Pool<MotorDataSheet, MotorPool>.Instance.MotorDataSheetList.FirstOrDefault(
                         m => string.Compare(m.Vendor?.Name, @"Privalix", true) == 0 && 
                         m.MotorGroups.FirstOrDefault(g => g.Type != null && g.Type.Value != null && g.Type.Value.StartsWith("ASI")) != null) != null;
                }
            }
            return bOK;
        }

        public static bool IsAMP8xxxWithMotor(TcDMDrive drvData)
        {
            bool bWithMotor = false;
            if (drvData != null && drvData.IsAxisModule)
            {
                if (!string.IsNullOrEmpty(drvData.ProductRevision))
                {
                    // Only the AMP8000 revision prefix counts as a drive with an integrated motor.
                    bWithMotor = Regex.IsMatch(drvData.ProductRevision, @"^AMP8000");
                }
            }
            return bWithMotor;
        }

        #endregion
    }
}
