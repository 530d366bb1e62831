/*
 * Covers several drive tasks. It reads the sizes of dynamic containers over ADS, and finds their
 * IDs in the System Manager tree. It resets startup-list parameters to their defaults, and it
 * gates and starts a manufacturer reset. It also routes fan, field-weakening, oversampling and
 * motor-cable voltage-compensation requests to the drive helper chosen by the runtime type of
 * TcDriveHelper. The methods share instance state: Startuplist, TcDriveHelper, sysMan, ioItem and
 * NcCncMcConfig. Most methods catch exceptions and then either report them with WriteReport or
 * return false, null or a default value.
 */
using Privalix.TcDriveCommon;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Compression;
using System.Linq;
using System.Media;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using TwinCAT;
using TwinCAT.Ads;
using System.Threading.Tasks;

using CalreTra.TcBaseData;
using CalreTra.TcDriveBase;

namespace CalreTra.TcDriveManagerLib
{
    public partial class TwinCATLogic : DMReportable, IDisposable
    {
        public static readonly long ERR_DRIVEMANAGER_OFFLINE = 0xffff;

        /// <summary>
        /// Static, so every TwinCATLogic instance in the process shares this one dictionary.
        /// </summary>
        private static Dictionary<string, string> onlyReportOnceErrDic = new Dictionary<string, string>();
        private static List<ParaDataManager> ParaDataManagerList = new List<ParaDataManager>();
        private static readonly string InitCmdLockKeyWord = "[LOCK]";
        private static readonly string SciFileExtension = ".sci";

        #region PdoListView suggest
        /// <summary>
        /// Pairs a target PDO with the entries to add to it or remove from it, plus a message for
        /// the user.
        /// </summary>
        public class ModifyPdoSuggestion
        {
            public enum ModifyPrompt
            {
                Add = 0,
                Remove
            }

            public DMPdoType TargetPdo;
            public List<EtherCATSlavePdoEntryType> PdoEntryListToModify;
            public ModifyPrompt Prompt;
            public string Message;
        }
        #endregion

        /// <summary>
        /// Carries the state, error code, message and progress percentage of a drive command.
        /// </summary>
        public class DriveCommandStatus
        {
            public DriveCommandStatusEnum StatusEnum;
            public long nErr;
            public string Message;
            public int ProcessInPercentage;
        }

        /// <summary>
        /// Opens its own ADS client to TcComServerPort on the given net id. It returns one
        /// (container id, payload length) pair for each dynamic container that returns data. On an
        /// exception, the pairs collected so far are still returned.
        /// </summary>
        public async Task<IEnumerable<Tuple<uint, uint>>> GetDynamicContainers(AmsNetId netId)
        {
            List<Tuple<uint, uint>> ret = new List<Tuple<uint, uint>>();
            TcDM2Ads tcAdsClient = new TcDM2Ads();
            try
            {
                await tcAdsClient.Connect(new AmsAddress(netId, (AmsPort)TcComServerPort));

                #region Get all dynamic sub networks
                // Container ids come from the CATID_DynContainer category. If no members are
                // found, the loop is skipped and an empty list is returned.
                List<uint> dynamicContainerIDs = (List<uint>)await GetCategoryMembers(tcAdsClient, CATID_DynContainer);
                if (dynamicContainerIDs?.Count > 0)
                {
                    for (int i = 0; i < dynamicContainerIDs.Count; i++)
                    {
                        uint dynContainerId = dynamicContainerIDs[i];
                        // Reads a fixed 32-byte header block for each container. A null or empty
                        // reply skips that container and adds no entry.
                        byte[] data = await tcAdsClient.Read(dynContainerId, IdxOff_DynContainers, 32);
                        if (data != null && data.Length > 0)
                        {
                            // The length is the UInt32 at byte offset 16. Subtracting 12 gives the
                            // value that is stored. For example, a stored value of 76 yields 64. A
                            // stored value below 12 wraps around in unchecked uint arithmetic.
                            uint length = BitConverter.ToUInt32(data, 16);
                            length -= 12;
                            ret.Add(new Tuple<uint, uint>(dynContainerId, length));
                        }
                    }
                }
                #endregion 
            }
            catch (Exception ex)
            {
                // The exception is reported and not rethrown, so callers cannot tell a failure
                // from a result that is partial or empty.
                WriteReport(ex);
            }
            finally
            {
                // Disconnects only when the connection succeeded, so a failed Connect does not
                // lead to a second failure here.
                if (tcAdsClient?.IsConnected ?? false)
                {
                    await tcAdsClient.Disconnect();
                }
            }
            return ret;
        }

        /// <summary>
        /// Get all dynamic child device of a drive
        /// </summary>
        /// <param name="drvTree">The drive tree entry</param>
        /// <returns>Retrun all id(s) of dynamic IXxR child node</returns>
        public IEnumerable<uint> GetDynamicContainerIDs(IDriveTree drvTree)
        {
            // Returns an empty list unless the root drive has a TcLink and sysMan is ready.
            List<uint> ret = new List<uint>();
            var tcDMDriveItem = IDriveTreeHelper.GetRootDMDrive(drvTree);
            if (tcDMDriveItem?.TcLink != null)
            {
                if (sysMan?.IsReady ?? false)
                {
                    TcSmTreeItem rootTreeItem = sysMan.LookupTreeItem("TIID");
                    if (rootTreeItem != null)
                    {
                        // Each direct child of the "TIID" tree item is compared with the drive's
                        // I/O path. Every child whose PathName is a prefix of that path adds its
                        // IXXR containers.
                        var subTreeItems = rootTreeItem.GetChilds();
                        foreach (var subTreeItem in subTreeItems)
                        {
                            // Find in all drives 
                            if (tcDMDriveItem.TcLink.IoItemPathName?.StartsWith(subTreeItem.PathName) ?? false)
                            {
                                var dynamicContanier = subTreeItem.GetChilds()?.FindAll(p => p.ItemType == (int)TCatSysManagerLib.TREEITEMTYPES.TREEITEMTYPE_IXXRCONTAINER);
                                // ObjectId is parsed as hex after dropping its first two
                                // characters. For example, "0x01010010" becomes "01010010", which
                                // is 16842768.
                                dynamicContanier.ForEach(p => ret.Add(uint.Parse(p.GetTreeItem().ObjectId.Substring(2), NumberStyles.AllowHexSpecifier)));
                            }
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Reset to manufacture settin.
        /// </summary>
        internal bool ResetParameters(IDriveTree drvTree)
        {
            // Returns true only when at least one startup entry was removed and the startup list
            // was saved.
            bool bRet = false;
            if (this.Startuplist != null)
            {
                int count = 0;
                var paraList = GetOfflineParameterlist();
                // Channel nodes use their ChnId. Device and drive nodes keep channel 0, and that
                // value is used both as the SoE DriveNo and as the CoE slot-group base.
                int nChn = 0;
                if (drvTree is DMInverterChannelType)
                {
                    nChn = (drvTree as DMInverterChannelType).ChnId;
                }
                foreach (var para in paraList)
                {
                    if (ProtocalType == EcProtocolType.SoE)
                    {
                        SoEData soeData = para as SoEData;
                        // Read-only parameters are skipped, so their startup entries stay in
                        // place.
                        if (soeData.IsReadOnly(nChn) == false)
                        {
                            bool updateStartupEntry = false;
                            if (drvTree is DMInverterChannelType)
                            {
                                // A channel node resets only channel parameters, while a device or
                                // drive node resets only device parameters. Any other node type
                                // resets nothing.
                                updateStartupEntry = !soeData.IsDeviceParameter;
                            }
                            else if (drvTree is DMInverterTypeDevice || drvTree is TcDMDrive)
                            {
                                updateStartupEntry = soeData.IsDeviceParameter;
                            }

                            if (updateStartupEntry && this.Startuplist.SoEInitCmdList != null)
                            {
                                var soeCmd = this.Startuplist.SoEInitCmdList.FirstOrDefault(s => s.DriveNo == nChn
                                    && s.IDN == soeData.Index);
                                // Fixed commands are protected. The parameter takes its default
                                // value, and its command is removed, only when the first command
                                // matching DriveNo and IDN is not Fixed.
                                if (soeCmd != null && soeCmd.Fixed == false)
                                {
                                    // The default value is copied into the set value through the
                                    // startup-list binary form, using currentCulture.
                                    soeData.SetValueFromStartuplistBinaryArr(nChn, WhichValue.SetValue
                                        , soeData.GetStartuplistBinaryArrFromValue(nChn, WhichValue.DefaultValue)
                                        , currentCulture);
                                    this.Startuplist.SoEInitCmdList.Remove(soeCmd);
                                    count += 1;
                                }
                            }
                        }
                    }
                    else if (ProtocalType >= EcProtocolType.CoE_DS402 && (int)ProtocalType < 100)
                    {
                        CoEData coeData = para as CoEData;
                        // A plain parameter qualifies if it is writable. A list parameter
                        // qualifies if at least one of its items is writable.
                        if (coeData.IsList == false && coeData.IsReadOnly == false
                            || coeData.IsList == true && coeData.Items.Any(p => !((CoEDataItem)p).IsReadOnly))
                        {
                            bool updateStartupEntry = false;
                            if (drvTree is DMInverterChannelType)
                            {
                                if (coeData.SlotGroupId != null)
                                {
                                    // Channel n owns slot group n+1. For example, channel 0
                                    // matches group 1 and channel 1 matches group 2.
                                    updateStartupEntry = (coeData.SlotGroupId == nChn + 1);
                                }
                                else
                                {
                                    // Without a SlotGroupId, the EL7 helper supplies the group
                                    // from the object index. With any other helper, the parameter
                                    // is always treated as belonging to this node.
                                    updateStartupEntry = TcDriveHelper is EL7TcDriveHelperBase ? (EL7TcDriveHelperBase.GetParameterGroupId(this, coeData.Index) == nChn + 1) : true;
                                }
                            }
                            else if (drvTree is DMInverterTypeDevice || drvTree is TcDMDrive)
                            {
                                if (coeData.SlotGroupId != null)
                                {
                                    // Slot group 0 holds the device-level parameters.
                                    updateStartupEntry = (coeData.SlotGroupId == 0);
                                }
                                else
                                {
                                    updateStartupEntry = TcDriveHelper is EL7TcDriveHelperBase ? (EL7TcDriveHelperBase.GetParameterGroupId(this, coeData.Index) == 0) : true;
                                }
                            }

                            if (updateStartupEntry && this.Startuplist.CoEInitCmdList != null)
                            {
                                // Command indices are strings, parsed as hex or decimal, so
                                // "0x8010" and "32784" both match index 0x8010. Commands with an
                                // empty index are ignored.
                                var coeCmdList = this.Startuplist.CoEInitCmdList.FindAll(c => !string.IsNullOrEmpty(c.Index)
                                    && Extra.ParseHexDecStringToInt(c.Index) == coeData.Index);
                                if (coeCmdList != null && coeCmdList.Count > 0)
                                {
                                    // If any command for this index is Fixed, none of the commands
                                    // are removed and the value is left unchanged.
                                    var hasfixedcoeCmd = coeCmdList.FirstOrDefault(f => f.Fixed);
                                    if (hasfixedcoeCmd == null)
                                    {
                                        coeData.SetValueFromStartuplistBinaryArr(WhichValue.SetValue
                                        , coeData.GetStartuplistBinaryArrFromValue(WhichValue.DefaultValue)
                                        , currentCulture);
                                        foreach (var cmd in coeCmdList)
                                        {
                                            // Every command for the index is removed, and each
                                            // removal adds to count.
                                            this.Startuplist.CoEInitCmdList.Remove(cmd);
                                            count += 1;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                if (count > 0)
                {
                    // Saving happens once, after all parameters are processed, and only if
                    // something changed.
                    SaveStartuplist(false, false);
                    bRet = true;
                }
            }
            return bRet;
        }
        #region AX8000

        /// <summary>
        /// True only for a channel of an online drive whose ProductRevision matches one of the four
        /// patterns. Otherwise the result stays false.
        /// </summary>
        public async Task<bool> CanResetToManufacturerSettings(IDriveTree drvTree)
        {
            bool ret = false;
            try
            {
                if (drvTree is DMInverterChannelType)
                {
                    DMInverterChannelType drvChannel = (DMInverterChannelType)drvTree;
                    var drv = IDriveTreeHelper.GetRootDMDrive(drvTree);
                    if (Regex.IsMatch(drv.ProductRevision, DriveLogic.ELJP74xx) ||
                        Regex.IsMatch(drv.ProductRevision, DriveLogic.ELJP72xx) ||
                        Regex.IsMatch(drv.ProductRevision, DriveLogic.AMI8xxx) ||
                        Regex.IsMatch(drv.ProductRevision, DriveLogic.ELJP70xx))
                    {
                        if (drv.Status.IsDriveOnline)
                        {
                            // Starts as allowed. Without an NC ADS client, or without a linked NC
                            // axis, the result stays true.
                            ret = true;
                            var TcClient = NcCncMcConfig?.NcTcAdsClient;
                            if (TcClient != null)
                            {
                                var linkedNcCncMcItem = NcCncMcConfig.GetLinkedNcCncMcAxis(drvChannel.TcLink.IoItemPathName, drvChannel.ChnId);
                                if (linkedNcCncMcItem != null &&
                                    linkedNcCncMcItem.NcCncMcAxisType == NcCncMcAxisType.NC)
                                {
                                    // Uses -1 as the tree id when the linked axis has no tree
                                    // item.
                                    var treeId = linkedNcCncMcItem.SmTreeItem?.GetTreeItem()?.ItemId ?? -1;
                                    var axisEnable = await NcAds.GetNcAxisEnable(TcClient, treeId);
                                    // The axis counts as enabled only when the controller and both
                                    // feed directions are enabled and the override is above 0%.
                                    // For example, an override of 0% leaves the reset allowed even
                                    // with the controller on.
                                    bool isEnables = axisEnable.bController &&
                                                axisEnable.bFeedBw &&
                                                axisEnable.bFeedFw &&
                                                axisEnable.nOverride_InPercent > 0;
                                    ret = !isEnables;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception thrown after the online check leaves ret at the true value it
                // already had.
                WriteReport(ex);
            }
            return ret;
        }

        /// <summary>
        /// Uses the same revision filter but does not check the online or axis-enable state;
        /// CanResetToManufacturerSettings performs those checks. The reset is done only through an
        /// EL7TcDriveHelperBase helper; with any other helper, nothing happens.
        /// </summary>
        public async Task ResetToManufacturerSettings(IDriveTree drvTree)
        {
            try
            {
                if (drvTree is DMInverterChannelType)
                {
                    var drv = IDriveTreeHelper.GetRootDMDrive(drvTree);
                    if (Regex.IsMatch(drv.ProductRevision, DriveLogic.ELJP74xx) ||
                        Regex.IsMatch(drv.ProductRevision, DriveLogic.ELJP72xx) ||
                        Regex.IsMatch(drv.ProductRevision, DriveLogic.AMI8xxx) ||
                        Regex.IsMatch(drv.ProductRevision, DriveLogic.ELJP70xx))
                    {
                        if (TcDriveHelper is EL7TcDriveHelperBase)
                        {
                            await ((EL7TcDriveHelperBase)TcDriveHelper).ResetToManufacturerSettings(drvTree);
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
        /// Defaults to true, so a null tree, a drive family outside the three patterns, a missing
        /// resolution or an exception all report rotary.
        /// </summary>
        public bool IsDrivePositionResolutionRotary(IDriveTree drvTree, double? dPosResolution)
        {
            bool ret = true;
            try
            {
                if (drvTree != null)
                {
                    if (Regex.IsMatch(IDriveTreeHelper.GetRootDMDrive(drvTree).ProductRevision, DriveLogic.AX8xxx) ||
                        Regex.IsMatch(IDriveTreeHelper.GetRootDMDrive(drvTree).ProductRevision, DriveLogic.AMP8xxx) ||
                        Regex.IsMatch(IDriveTreeHelper.GetRootDMDrive(drvTree).ProductRevision, DriveLogic.MD8xxx))
                    {
                        if (dPosResolution.HasValue)
                        {
                            long b = 0, c = 0;
                            // The resolution is truncated to long and split into a base and power.
                            // It counts as rotary only for a power of two with a positive
                            // exponent. For example, 1048576 is 2^20, which gives true.
                            if (TcDriveHelperBase.GetPositionResolutionBaseAndPow((long)dPosResolution.Value, ref b, ref c))
                            {
                                ret = b == 2 && c > 0;
                            }
                        }
                    }
                }
            }
            catch (Exception) { }
            return ret;
        }

        /// <summary>
        /// Only channel nodes are handled, and only by the AX5000, AX8000 and ELNewStepperDrive
        /// helpers. Other helpers do nothing, and exceptions are swallowed without a report.
        /// </summary>
        public void UpdateFieldWeakeningSettings(IDriveTree drvTree, int nBlock)
        {
            try
            {
                if (drvTree is DMInverterChannelType && TcDriveHelper != null)
                {
                    if (TcDriveHelper is AX5000TcHelper)
                    {
                        ((AX5000TcHelper)TcDriveHelper).UpdateFieldWeakeningSettings(drvTree, nBlock);
                    }
                    else if (TcDriveHelper is AX8000TcHelper)
                    {
                        ((AX8000TcHelper)TcDriveHelper).UpdateFieldWeakeningSettings(drvTree, nBlock);
                    }
                    else if (TcDriveHelper is ELNewStepperDriveHelper)
                    {
                        ((ELNewStepperDriveHelper)TcDriveHelper).UpdateFieldWeakeningSettings(drvTree, nBlock);
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Returns null for non-channel nodes and for any helper other than AX5000 or AX8000. This
        /// method has no try block, so helper exceptions reach the caller.
        /// </summary>
        public VerifyResult TrySetFieldWeakeningSettingsPara(IDriveTree drvTree, int nBlock, string propName, double dVal)
        {
            if (drvTree is DMInverterChannelType && TcDriveHelper != null)
            {
                if (TcDriveHelper is AX5000TcHelper)
                {
                    return ((AX5000TcHelper)TcDriveHelper).TrySetFieldWeakeningSettingsPara(drvTree, nBlock, propName, dVal);
                }
                else if (TcDriveHelper is AX8000TcHelper)
                {
                    return ((AX8000TcHelper)TcDriveHelper).TrySetFieldWeakeningSettingsPara(drvTree, nBlock, propName, dVal);
                }
            }
            return null;
        }

        /// <summary>
        /// The helper types are tested in order, and the first match decides the result. For
        /// AX5000, the fan is considered only when RootTcDMDrive's revision starts with "AX5021".
        /// This uses the instance's root drive, not the drive found from drvTree.
        /// </summary>
        public bool IsFanApplied(IDriveTree drvTree, ParaData paraData = null)
        {
            if (drvTree != null)
            {
                if (TcDriveHelper is EL74xxTcHelper)
                {
                    return ((EL74xxTcHelper)TcDriveHelper).IsFanApplied(drvTree, paraData);
                }
                else if (TcDriveHelper is EL70xxTcHelper)
                {
                    return ((EL70xxTcHelper)TcDriveHelper).IsFanApplied(drvTree, paraData);
                }
                else if (TcDriveHelper is ELNewStepperDriveHelper)
                {
                    return ((ELNewStepperDriveHelper)TcDriveHelper).IsFanApplied(drvTree, paraData);
                }
                else if (TcDriveHelper is AX5000TcHelper && Regex.IsMatch(RootTcDMDrive.ProductRevision, "^AX5021"))
                {
                    return ((AX5000TcHelper)TcDriveHelper).IsFanApplied(drvTree, paraData);
                }
            }
            return false;
        }

        /// <summary>
        /// Uses the same helper order and AX5021 check as IsFanApplied. Returns false when no
        /// helper matches.
        /// </summary>
        public bool ApplyFanOnOff(IDriveTree drvTree, ParaData paraData, bool bOn)
        {
            if (drvTree != null)
            {
                if (TcDriveHelper is EL74xxTcHelper)
                {
                    return ((EL74xxTcHelper)TcDriveHelper).ApplyFanOnOff(drvTree, paraData, bOn);
                }
                else if (TcDriveHelper is EL70xxTcHelper)
                {
                    return ((EL70xxTcHelper)TcDriveHelper).ApplyFanOnOff(drvTree, paraData, bOn);
                }
                else if (TcDriveHelper is ELNewStepperDriveHelper)
                {
                    return ((ELNewStepperDriveHelper)TcDriveHelper).ApplyFanOnOff(drvTree, paraData, bOn);
                }
                else if (TcDriveHelper is AX5000TcHelper && Regex.IsMatch(RootTcDMDrive.ProductRevision, "^AX5021"))
                {
                    return ((AX5000TcHelper)TcDriveHelper).ApplyFanOnOff(drvTree, paraData, bOn);
                }
            }
            return false;
        }

        /// <summary>
        /// Needs an axis module from the AMP8, AX8 or MD8 families, link info and valid cycle
        /// times. Only the success of the cycle-time query matters here; the times themselves are
        /// not compared.
        /// </summary>
        public bool IsPdoEntryOversamplingSupported(IDriveTree drvTree)
        {
            if (drvTree != null)
            {
                TcDMDrive drv = IDriveTreeHelper.GetRootDMDrive(drvTree);

                if (drv.IsAxisModule)
                {
                    if (Regex.IsMatch(drv.ProductRevision, DriveLogic.AMP8xxx) ||
                        Regex.IsMatch(drv.ProductRevision, DriveLogic.AX8xxx) ||
                        Regex.IsMatch(drv.ProductRevision, DriveLogic.MD8xxx))
                    {
                        double drvCycleTime_ns = 0, synUnitTaskCycleTime_ns = 0;
                        if (drv.TcLink?.Info != null &&
                            GetDriveAndSyncUnitCycleTimeInNS(drvTree, ref drvCycleTime_ns, ref synUnitTaskCycleTime_ns))
                        {
                            // Uses the upper 16 bits of RevisionNo as the revision and requires at
                            // least 0x67 (103). For example, 0x00680000 gives 0x68 (104), which
                            // returns true.
                            return ((drv.TcLink.Info.RevisionNo >> 16) & 0xffff) >= 0x67;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Reads the DC cycle times from the instance's ioItem, not from drvTree, which is only
        /// null-checked. The sync-unit time is CycleTime1 plus CycleTime0. For example, 250000 and
        /// 750000 give a drive cycle of 250000 ns and a sync unit of 1000000 ns.
        /// </summary>
        public bool GetDriveAndSyncUnitCycleTimeInNS(IDriveTree drvTree, ref double drvCycleTime_ns, ref double synUnitTaskCycleTime_ns)
        {
            try
            {
                if (drvTree != null && ioItem != null)
                {
                    var ioItemInfo = ioItem.GetTreeItem();
                    drvCycleTime_ns = ioItemInfo.EtherCAT.Slave.DC.CycleTime0;
                    synUnitTaskCycleTime_ns = ioItemInfo.EtherCAT.Slave.DC.CycleTime1 + drvCycleTime_ns;
                    // The ref values are already assigned when this returns false because one of
                    // them is not positive.
                    return drvCycleTime_ns > 0 && synUnitTaskCycleTime_ns > 0;
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Only the AX8000 helper can report voltage compensation. Any other helper, a null tree or
        /// an exception returns false.
        /// </summary>
        public bool IsVoltageCompensationAvailible(IDriveTree drvTree)
        {
            try
            {
                if (drvTree != null && TcDriveHelper is AX8000TcHelper)
                {
                    return ((AX8000TcHelper)TcDriveHelper).IsVoltageCompensationAvailible(drvTree);
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// The AX8000 helper writes the compensation into Startuplist and the offline parameter
        /// list. Only if it succeeds is the cable length stored on the motor and the startup list
        /// saved.
        /// </summary>
        public bool SetVoltageCompensationForMotorCable(IDriveTree drvTree, DMInverterChannelTypeBlock workBlock, MainSupplyType mainSupplyType, Privalix.TcDriveCommon.Unit.MDDouble umains, double? motorCableLen_m)
        {
            try
            {
                if (drvTree != null && drvTree is DMInverterChannelType &&
                    workBlock != null && TcDriveHelper is AX8000TcHelper)
                {
                    if (((AX8000TcHelper)TcDriveHelper).SetVoltageCompensationForMotorCable((DMInverterChannelType)drvTree, workBlock, this.Startuplist, GetOfflineParameterlist(), mainSupplyType, umains, motorCableLen_m))
                    {
                        if (workBlock.Motor != null)
                        {
                            // Runs only after the helper succeeded, so a failed attempt keeps the
                            // previous cable length.
                            workBlock.Motor.MotorCableLength = motorCableLen_m;
                        }
                        // save all voltage compenstion chagnes to startup list.
                        SaveStartuplist(false, false);
                        return true;
                    }
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Mirrors SetVoltageCompensationForMotorCable but does not clear the motor's stored cable
        /// length. The startup list is saved only when the helper reports success.
        /// </summary>
        public bool ResetVoltageCompensationForMotorCable(IDriveTree drvTree, DMInverterChannelTypeBlock workBlock)
        {
            try
            {
                if (drvTree != null && drvTree is DMInverterChannelType &&
                    workBlock != null && TcDriveHelper is AX8000TcHelper)
                {
                    if (((AX8000TcHelper)TcDriveHelper).ResetVoltageCompensationForMotorCable((DMInverterChannelType)drvTree, workBlock, this.Startuplist, GetOfflineParameterlist()))
                    {
                        // save all voltage compenstion chagnes to startup list.
                        SaveStartuplist(false, false);
                        return true;
                    }
                }
            }
            catch { }
            return false;
        }

        #endregion
    }
}
