using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CalreTra.TcBaseData;
using TwinCAT.Ads;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Parameter transfer to and from the drive, the device description, the slots and the process
    /// data of one drive.
    /// </summary>
    public partial class TwinCATLogic : DMReportable, IDisposable
    {
        #region Parameter transfer

        /// <summary>
        /// Reads the actual value of a parameter from the drive (CoE SDO or SoE IDN). Returns 0, the
        /// ADS error code of a failed read, or ERR_DRIVEMANAGER_OFFLINE when the drive cannot be
        /// reached.
        /// </summary>
        public async Task<long> UploadParameter(ParaData data, int? nChn = null, bool forceCompleteAccess = false)
        {
            if (data == null)
                return (long)AdsErrorCode.DeviceInvalidOffset;
            if (!IsOnline())
                return ERR_DRIVEMANAGER_OFFLINE;
            try
            {
                if ((ProtocalType >= EcProtocolType.CoE_DS402) && (ProtocalType < EcProtocolType.SoE) && coe != null)
                {
                    await UploadCoEParameter(data, forceCompleteAccess);
                }
                else if (ProtocalType == EcProtocolType.SoE && soe != null)
                {
                    await UploadSoEParameter(data, nChn);
                }
                else
                {
                    return ERR_DRIVEMANAGER_OFFLINE;
                }
                return 0;
            }
            catch (AdsErrorException adsEx)
            {
                WriteReport(string.Format("Read {0} ({1}): {2}", GetParaAddressText(data), data.Name, adsEx.Message), ReportType.Error);
                return (long)adsEx.ErrorCode;
            }
        }

        /// <summary>
        /// Writes the set value of a parameter to the drive. With checkProtectionLevel a SoE
        /// parameter protected by a password level is not written. Returns 0 or the error code as
        /// UploadParameter does.
        /// </summary>
        internal async Task<long> InternalDownloadParameter(ParaData data, int? nChn, bool checkProtectionLevel = false, bool forceCompleteAccess = false)
        {
            if (data == null)
                return (long)AdsErrorCode.DeviceInvalidOffset;
            if (!IsOnline())
                return ERR_DRIVEMANAGER_OFFLINE;
            try
            {
                bool bWritten = false;
                if ((ProtocalType >= EcProtocolType.CoE_DS402) && (ProtocalType < EcProtocolType.SoE) && coe != null)
                {
                    if (data is CoEData coeData)
                    {
                        if (coeData.IsList)
                        {
                            if (forceCompleteAccess || coeData.Flags == null || coeData.Flags.SdoAccess != ObjectTypeFlagsSdoAccess.Item)
                            {
                                bWritten = await coe.WriteVal(coeData.Index, 0x00, coeData.GetStartuplistBinaryArrFromValue(WhichValue.SetValue), true);
                            }
                            else
                            {
                                bWritten = true;
                                foreach (CoEDataItem item in coeData.Items)
                                {
                                    if (!item.IsReadOnly && item.SubIndex.HasValue)
                                        bWritten &= await coe.WriteVal(item.Index, item.SubIndex.Value, item.GetBinaryArrFromValue(WhichValue.SetValue), false);
                                }
                            }
                        }
                        else
                        {
                            bWritten = await coe.WriteVal(coeData.Index, 0x00, coeData.GetStartuplistBinaryArrFromValue(WhichValue.SetValue), false);
                        }
                    }
                    else if (data is CoEDataItem coeItem)
                    {
                        bWritten = await coe.WriteVal(coeItem.Index, coeItem.SubIndex ?? 0, coeItem.GetBinaryArrFromValue(WhichValue.SetValue), false);
                    }
                }
                else if (ProtocalType == EcProtocolType.SoE && soe != null)
                {
                    var soeData = data.GetTopPara() as SoEData;
                    if (soeData != null)
                    {
                        if (checkProtectionLevel && soeData.PwdProtectionLevel > 0)
                        {
                            WriteReport(string.Format("{0} ({1}) is protected by password level {2} and is not written.", SoE.GetIDNstr((ushort)soeData.Index), soeData.Name, soeData.PwdProtectionLevel), ReportType.Warning);
                            return (long)AdsErrorCode.DeviceServiceNotSupported;
                        }
                        // Device parameters are always written on channel 0.
                        int chn = (nChn == null || soeData.IsDeviceParameter) ? 0 : nChn.Value;
                        bWritten = await soe.WriteVal(chn, soeData.Index, soeData.GetStartuplistBinaryArrFromValue(chn, WhichValue.SetValue));
                        // The mailbox gateway reports its failures as exceptions and a successful
                        // write as false.
                        bWritten |= mbxGatewayAccess != null;
                    }
                }
                return bWritten ? 0 : (long)AdsErrorCode.DeviceServiceNotSupported;
            }
            catch (AdsErrorException adsEx)
            {
                WriteReport(string.Format("Write {0} ({1}): {2}", GetParaAddressText(data), data.Name, adsEx.Message), ReportType.Error);
                return (long)adsEx.ErrorCode;
            }
        }

        private static string GetParaAddressText(ParaData data)
        {
            if (data is CoEDataItem coeItem)
                return coeItem.SubIndex.HasValue ? string.Format("0x{0:X4}:{1:X2}", coeItem.Index, coeItem.SubIndex.Value) : string.Format("0x{0:X4}", coeItem.Index);
            return SoE.GetIDNstr((ushort)data.Index);
        }

        /// <summary>
        /// Starts or stops a SoE procedure command on the channel: the command's set value is
        /// written as command control (3 start, 0 stop).
        /// </summary>
        public async Task<VerifyResult> CommitSoECommand(int nChn, SoEData soeDataCmd, bool bStartOrStopCommand)
        {
            if (soeDataCmd == null)
                return new VerifyResult { IsValid = false, ErrMessage = "No command." };
            if (!IsOnline() || soe == null)
                return new VerifyResult { IsValid = false, ErrId = ERR_DRIVEMANAGER_OFFLINE, ErrMessage = GetAdsAndDevErrMessage(ERR_DRIVEMANAGER_OFFLINE) };
            try
            {
                int chn = soeDataCmd.IsDeviceParameter ? 0 : nChn;
                await soe.StartStopCommand(chn, soeDataCmd.Index, soeDataCmd.GetStartuplistBinaryArrFromValue(chn, WhichValue.SetValue), bStartOrStopCommand);
                return new VerifyResult { IsValid = true };
            }
            catch (AdsErrorException adsEx)
            {
                return new VerifyResult { IsValid = false, ErrId = (long)adsEx.ErrorCode, ErrMessage = GetAdsAndDevErrMessage((long)adsEx.ErrorCode) };
            }
        }

        public int CurrentCultureLCID
        {
            get { return currentCulture.LCID; }
        }

        #endregion

        #region Device description

        /// <summary>
        /// The description file of the drive: its configuration (SCI) file when it has one, else
        /// the file of the EtherCAT cache of the TwinCAT version that describes the product code
        /// and revision. Null when none is found.
        /// </summary>
        private string GetDescriptionFilePath(TreeItem treeItem, ulong nProdCode, ulong nRevNo, TwinCATVersion tcVersion)
        {
            string sciFile = GetSciFileFullPath(treeItem);
            if (!string.IsNullOrEmpty(sciFile))
                return sciFile;

            EtherCATCache cache = null;
            if (tcVersion == TwinCATVersion.V2x)
                cache = EtherCATDevicePool.Instance.EtherCATCacheTc2;
            else if (tcVersion == TwinCATVersion.V3x)
                cache = EtherCATDevicePool.Instance.EtherCATCacheTc3;
            else if (tcVersion == TwinCATVersion.ENI)
                cache = EtherCATDevicePool.Instance.EtherCatCacheENI;

            if (cache?.Files == null)
            {
                if (!bReportedEtherCATCacheNotFound)
                {
                    WriteReport(string.Format("The EtherCAT cache '{0}' can not be found.", GetEtherCATCacheFullnameForReport(tcVersion)), ReportType.Error);
                    bReportedEtherCATCacheNotFound = true;
                }
                return null;
            }

            var files = cache.Files.Where(f => IsTargetEtherCATCacheFile(f, nProdCode, nRevNo)).ToList();
            if (files.Count > 1 && !bReportedMultiDescFiles)
            {
                WriteReport(string.Format("Several description files describe ProductCode({0}) and RevisionNo({1}); '{2}' is used.", nProdCode, nRevNo, files[0].Path), ReportType.Warning);
                bReportedMultiDescFiles = true;
            }
            return files.FirstOrDefault()?.Path;
        }

        #endregion

        #region Slots

        public SlotsManager SlotsManager { get; private set; }

        private void InitResetSlotsManager(TcSmTreeItem ioItem, TreeItem treeItem, bool bRaiseNotification)
        {
            if (this.SlotsManager == null)
                this.SlotsManager = new SlotsManager(this.Reporter);
            this.SlotsManager.InitReset(ioItem, treeItem, this, false, bRaiseNotification);
        }

        private void ResetSlotsManager(TcSmTreeItem ioItem, TreeItem treeItem, bool bRaiseNotification)
        {
            if (this.SlotsManager == null)
                this.SlotsManager = new SlotsManager(this.Reporter);
            this.SlotsManager.InitReset(ioItem, treeItem, this, true, bRaiseNotification);
        }

        /// <summary>
        /// Puts the default module of the device description into every slot that is not fixed
        /// and reloads the parameters. True when a slot changed.
        /// </summary>
        public bool ResetSlotsManager(IDriveTree drvTree)
        {
            if (this.SlotsManager?.Slots == null)
                return false;
            var groups = this.SlotsManager.Slots.Select(s => s.SlotGroupId).Distinct().ToArray();
            bool bChanged = this.SlotsManager.ResetSlots(groups);
            if (bChanged)
            {
                Task.Run(async () => await InitResetFinalParalistAsync(false, true)).Wait();
                this.ProcessData?.Update();
            }
            return bChanged;
        }

        /// <summary>
        /// A slave without slots whose description has slots gets one empty slot per slot of the
        /// description, so the slots can be configured.
        /// </summary>
        private void CheckAndCreateSlotsIfNecessary(EtherCATSlaveType slave)
        {
            var deviceSlots = this.paraManager?.EtherCatDevice?.Slots;
            if (slave == null || slave.Slots != null || deviceSlots?.Slot == null)
                return;

            slave.Slots = deviceSlots.Slot.Select(s => new EtherCATSlaveSlot
            {
                SlotGroup = s.SlotGroup,
                MinInstances = s.MinInstances,
                MaxInstances = s.MaxInstances,
                SlotPdoIncrement = s.SlotPdoIncrement ?? deviceSlots.SlotPdoIncrement,
                SlotIndexIncrement = s.SlotIndexIncrement ?? deviceSlots.SlotIndexIncrement,
                SlotGroupPdoIncrement = s.SlotGroupPdoIncrement,
                SlotGroupIndexIncrement = s.SlotGroupIndexIncrement ?? deviceSlots.SlotGroupIndexIncrement,
                Name = s.Name,
                ModuleIdent = s.ModuleItems?.OfType<SlotTypeModuleIdent>().Select(m => m.Value).ToArray(),
            }).ToArray();
        }

        /// <summary>
        /// The module ident per slot (slot number from 0): the modules detected by the drive
        /// (0xF050, read from the drive) or the configured ones (0xF030, set values).
        /// </summary>
        internal async Task<Dictionary<int, uint>> GetSlotIdModuleIndentDictionary(List<ParaData> _parameters, bool bDetected)
        {
            int nIndex = bDetected ? 0xF050 : 0xF030;
            var coeData = _parameters?.FirstOrDefault(p => p is CoEData && p.Index == nIndex) as CoEData;
            if (coeData == null || !coeData.IsList)
                return null;

            var wv = WhichValue.SetValue;
            if (bDetected)
            {
                if (await UploadParameter(coeData) != 0)
                    return null;
                wv = WhichValue.ActValue;
            }

            var dict = new Dictionary<int, uint>();
            foreach (CoEDataItem item in coeData.Items)
            {
                // Subindex 0 holds the number of slots, subindex n the module of slot n-1.
                if (item.SubIndex.HasValue && item.SubIndex.Value > 0)
                {
                    byte[] bytes = item.GetBinaryArrFromValue(wv);
                    if (bytes != null && bytes.Length >= 4)
                        dict[item.SubIndex.Value - 1] = BitConverter.ToUInt32(bytes, 0);
                }
            }
            return dict;
        }

        #endregion

        #region Process data

        public ProcessDataManager ProcessData { get; private set; }

        private void InitResetProcessDataManager(TcSmTreeItem ioItem, TreeItem treeItem)
        {
            if (this.ProcessData == null)
                this.ProcessData = new ProcessDataManager(this.Reporter);
            this.ProcessData.InitReset(ioItem, treeItem, this);
        }

        /// <summary>
        /// Fills the PDOs of the given sync managers with the entries that the parameters offer.
        /// </summary>
        public void UpdateProcessDataWithParameters(List<ParaData> parameters, params int[] sms)
        {
            if (this.ProcessData == null || parameters == null || sms == null)
                return;
            foreach (int sm in sms)
            {
                if (this.ProcessData.PdoGroups.TryGetValue(sm, out DMPdoList pdoList))
                {
                    foreach (var pdo in pdoList.AllPdos)
                        pdo.Update(parameters);
                }
            }
        }

        public void SaveProcessData(bool bShouldOptimized = true)
        {
            this.ProcessData?.Save(bShouldOptimized);
        }

        #endregion

        #region Startup list

        /// <summary>
        /// Brings each CoE init command in line with the set value of its parameter.
        /// </summary>
        private void EnsureCoEDataInStartuplist()
        {
            var paralist = GetOfflineParameterlist();
            if (paralist == null)
                return;
            foreach (var initCmd in this.Startuplist.CoEInitCmdList.ToList())
            {
                if (string.IsNullOrEmpty(initCmd.Index) || initCmd.Fixed)
                    continue;
                int nIndex = Extra.ParseHexDecStringToInt(initCmd.Index);
                int nSubIndex = string.IsNullOrEmpty(initCmd.SubIndex) ? 0 : Extra.ParseHexDecStringToInt(initCmd.SubIndex);
                var coeData = paralist.FirstOrDefault(p => p is CoEData && p.Index == nIndex) as CoEData;
                if (coeData == null)
                    continue;
                CoEDataItem item = coeData;
                if (!initCmd.CompleteAccess && coeData.IsList)
                    item = coeData.Items.OfType<CoEDataItem>().FirstOrDefault(i => i.SubIndex == nSubIndex);
                if (item != null)
                    this.Startuplist.EnsureCoEInitCmd(item, true);
            }
        }

        /// <summary>
        /// Brings each SoE init command in line with the set value of its parameter on its channel.
        /// </summary>
        private void EnsureSoEDataInStartuplist()
        {
            var paralist = GetOfflineParameterlist();
            if (paralist == null)
                return;
            foreach (var initCmd in this.Startuplist.SoEInitCmdList.ToList())
            {
                if (initCmd.Fixed)
                    continue;
                var soeData = paralist.FirstOrDefault(p => p is SoEData && p.Index == initCmd.IDN) as SoEData;
                if (soeData != null)
                    this.Startuplist.EnsureSoEInitCmd(initCmd.DriveNo, soeData, initCmd.Disabled);
            }
        }

        #endregion
    }
}
