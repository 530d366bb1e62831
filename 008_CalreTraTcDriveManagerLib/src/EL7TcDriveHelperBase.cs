/*
 * Maps drive-manager requests for one inverter channel onto CoE objects through the TcLogic passed
 * to the constructor. Most methods fetch the offline parameter list and find an item by CoE index
 * and subindex (with other object numbers under CoE_DS402) or by drive-manager property name. They
 * then set it and record it as a startup init command, download or upload it, or toggle PDOs in
 * the process data. Axis builder inputs are cached and reused per channel, and UpdateAxisMainInput
 * refreshes them before verification; process data are refreshed from parameters before entries
 * are queried. Many virtual members are plain defaults.
 */
using Privalix.TcDriveCommon.Unit;
using Privalix.TcDriveCommon.Systems;
using CalreTra.TcBaseData;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveBase.Models;
using CalreTra.TcDriveManagerLib.Culture;
using Privalix.TcMbxGateway;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using TwinCAT.Ads;
using System.Data;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Adds two caches and defines defaults for the drive-manager operations; every instance member
    /// reaches the device, the startup list and the process data only through the inherited
    /// TcLogic.
    /// </summary>
    public class EL7TcDriveHelperBase : CoETcDriveHelperBase
    {
        #region protected
        /// <summary>
        /// Status item of the last channel passed to GetAxisState; that method overwrites it on
        /// every call before reading it, so its value never carries over between channels.
        /// </summary>
        private CoEDataItem coeDataStatusEL7 = null;
        /// <summary>
        /// Axis builder inputs keyed by channel ChnId. GetAxisMainInput adds an entry the first
        /// time a channel is seen and never removes it, so the same object is refreshed and edited
        /// across calls: values set by TrySetPositionResolution persist until the next
        /// UpdateAxisMainInput overwrites them, and fields that a refresh leaves unassigned keep
        /// their earlier values.
        /// </summary>
        private Dictionary<int, EL7ServoAxisMainInput> dicChnELM72xxAxisMainInput = new Dictionary<int, EL7ServoAxisMainInput>();

        /// <summary>
        /// Only forwards tcLogic to the base class; both caches start empty from their
        /// initializers.
        /// </summary>
        public EL7TcDriveHelperBase(TwinCATLogic tcLogic) : base(tcLogic)
        {
        }
        #endregion

        #region static

        /// <summary>
        /// Returns 0 when tcLogic is null. Otherwise indices strictly between 0x1FFF and 0xF000
        /// give 1 and all others 0, e.g. 0x8010 gives 1 and 0x1018 gives 0. When the current drive
        /// helper is an ELM72xxTcHelper or ELNewStepperDriveHelper, that helper's own static
        /// GetParameterGroupId decides, given the protocol type, and the range result is discarded.
        /// </summary>
        public static int GetParameterGroupId(TwinCATLogic tcLogic, int nIndex)
        {
            int nGroupId = 0;
            if (tcLogic != null)
            {
                // Both bounds are exclusive: 0x1FFF and 0xF000 themselves stay in group 0.
                if (nIndex > 0x1FFF && nIndex < 0xF000)
                {
                    nGroupId = 1;
                }

                if (tcLogic?.TcDriveHelper is ELM72xxTcHelper)
                {
                    return ELM72xxTcHelper.GetParameterGroupId(nIndex, tcLogic.ProtocalType);
                }
                else if (tcLogic?.TcDriveHelper is ELNewStepperDriveHelper)
                {
                    return ELNewStepperDriveHelper.GetParameterGroupId(nIndex, tcLogic.ProtocalType);
                }
            }

            return nGroupId;
        }

        /// <summary>
        /// Dispatches on the runtime type of TcLogic.TcDriveHelper to the matching static helper; a
        /// null tcLogic, a null helper or any other helper type yields an offset of 0.
        /// </summary>
        public static int GetIndexOffsetAtAnotherChannel(TwinCATLogic tcLogic, CoEData coeData)
        {
            if (tcLogic?.TcDriveHelper != null)
            {
                if (tcLogic.TcDriveHelper is ELM72xxTcHelper)
                {
                    return ELM72xxTcHelper.GetIndexOffsetAtAnotherChannel(tcLogic, coeData);
                }
                else if (tcLogic.TcDriveHelper is ELNewStepperDriveHelper)
                {
                    return ELNewStepperDriveHelper.GetIndexOffsetAtAnotherChannel(tcLogic, coeData);
                }
            }

            return 0;
        }

        #endregion

        #region IDriveManagerHelper - Drive

        /// <summary>
        /// Default: no filter slot can be added, and false reports that nothing changed.
        /// </summary>
        public virtual bool AddFilterSlot(IDriveTree drvTree)
        {
            return false;
        }

        /// <summary>
        /// Default: nothing is removed and nFilterId is ignored, so the result is always false.
        /// </summary>
        public virtual bool RemoveFilterSlot(IDriveTree drvTree, int nFilterId)
        {
            return false;
        }

        /// <summary>
        /// Default writes no nameplate and returns null in place of a task.
        /// </summary>
        public virtual Task<VerifyResult> WriteNamePlate(IDriveTree drvTree, List<ParaData> _parameters, NAMEPLATE nameplate)
        {
            return null;
        }

        /// <summary>
        /// Default supplies no command model for saving the nameplate.
        /// </summary>
        public virtual DMCommandModel GetSaveNameplateDMCommandModel(IDriveTree drvTree)
        {
            return null;
        }

        /// <summary>
        /// Rebuilds the diagnosis entries from the offline parameter list. It returns at once when
        /// TcLogic has no DiagManager; otherwise it clears the manager first, so
        /// CoEUpdateDiagManager fills an empty manager and entries from an earlier call do not
        /// remain.
        /// </summary>
        public virtual async Task UpdateDiagManager(IDriveTree drvTree)
        {
            DiagManager diagManager = TcLogic.DiagManager;
            if (diagManager == null)
            {
                return;
            }
            List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
            diagManager.Clear();
            await CoEUpdateDiagManager(_parameters, diagManager);
        }

        /// <summary>
        /// Default completes with a null list rather than an empty one.
        /// </summary>
        public virtual async Task<List<DMDiagMessageType>> RefreshLatestDeviceErrs(IDriveTree drvTree, int? ChannelId)
        {
            return await Task.FromResult((List<DMDiagMessageType>)null);
        }

        /// <summary>
        /// Default completes without touching the device error state.
        /// </summary>
        public virtual async Task ResetDeviceError(IDriveTree drvTree, int? ChannelId)
        {
            await DMUtil.CompletedTask;
        }

        #endregion

        #region Drive - Power Supply

        /// <summary>
        /// Default ignores the physical address.
        /// </summary>
        public virtual void SetPowerSupplyPhysAddr(int psPhysAddr)
        {
        }

        /// <summary>
        /// Default changes no current limits and returns false.
        /// </summary>
        public virtual bool SetChannelContinousAndPeakCurrent(IDriveTree drvTree, MainSupplyType mainSupplyType, MDDouble umains, bool compareOldCurrent)
        {
            return false;
        }

        /// <summary>
        /// Default completes with the enum's default supply type and no voltage.
        /// </summary>
        public virtual Task<Tuple<MainSupplyType, double?>> GetInfeedOnlineMainsTypeAndVoltage(IDriveTree drvTree)
        {
            return Task.FromResult(new Tuple<MainSupplyType, double?>(default(MainSupplyType), null));
        }

        /// <summary>
        /// Reads the configured limit offline from the set value of object 0x8010:1B, or 0x2002:1B
        /// under DS402; nothing is read from the device. Returns null when the object is absent
        /// from the parameter list or its value cannot be converted.
        /// </summary>
        public virtual double? GetMaxDcLinkVoltage(IDriveTree drvTree)
        {
            double? maxDcLinkVoltage = null;

            List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
            int nIndex = 0x8010;
            int nSubIndex = 0x1B;
            // Only the index changes for DS402; subindex 0x1B is kept. GetMaxDcLinkVoltageLimit
            // and SetMaxDcLinkVoltage use the same pair.
            if (TcLogic.ProtocalType == EcProtocolType.CoE_DS402)
            {
                nIndex = 0x2002;
            }

            CoEDataItem coeDataItem = LookupCoEDataItem(_parameters, nIndex, nSubIndex);
            if (coeDataItem != null)
            {
                maxDcLinkVoltage = coeDataItem.TryGetDoubleValueInUnit(WhichValue.SetValue, TcLogic.CurrentCulture, false);
            }

            return maxDcLinkVoltage;
        }

        /// <summary>
        /// Returns the minimum or maximum allowed for the same object that GetMaxDcLinkVoltage
        /// reads, through TryGetDoubleFromPara with the startup list and current culture; null when
        /// the object is absent.
        /// </summary>
        public virtual async Task<double?> GetMaxDcLinkVoltageLimit(IDriveTree drvTree, WhichValue whichValue)
        {
            double? maxDcLinkVoltageLimit = null;
            // Only MinValue and MaxValue are accepted; any other WhichValue throws before the
            // parameter list is fetched.
            if (whichValue == WhichValue.MinValue || whichValue == WhichValue.MaxValue)
            {
                List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                int nIndex = 0x8010;
                int nSubIndex = 0x1B;
                if (TcLogic.ProtocalType == EcProtocolType.CoE_DS402)
                {
                    nIndex = 0x2002;
                }

                CoEDataItem coeDataItem = LookupCoEDataItem(_parameters, nIndex, nSubIndex);
                if (coeDataItem != null)
                {
                    maxDcLinkVoltageLimit = await TryGetDoubleFromPara(TcLogic.Startuplist, coeDataItem, whichValue, TcLogic.CurrentCulture);
                }
            }
            else
            {
                throw new InvalidOperationException($"{whichValue} is not argument for the function GetMaxDcLinkVoltageLimit(WhichValue whichValue).");
            }

            return maxDcLinkVoltageLimit;
        }

        /// <summary>
        /// Writes the new limit as the object's set value and stores it as a startup init command.
        /// True only when the startup list gained a new command or had one updated, and was saved.
        /// False when the object is missing or read-only, the text is rejected, there is no startup
        /// list, or the command already held this value.
        /// </summary>
        public virtual bool SetMaxDcLinkVoltage(IDriveTree drvTree, double dMaxDcLinkVoltage)
        {
            List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
            int nIndex = 0x8010;
            int nSubIndex = 0x1B;
            if (TcLogic.ProtocalType == EcProtocolType.CoE_DS402)
            {
                nIndex = 0x2002;
            }

            CoEDataItem coeDataItem = LookupCoEDataItem(_parameters, nIndex, nSubIndex);
            if (coeDataItem != null && !coeDataItem.IsReadOnly)
            {
                // The number is formatted with the same culture SetDisplayValue parses with, so
                // decimal separators match, e.g. 600.5 becomes "600,5" under a German culture.
                string strValue = dMaxDcLinkVoltage.ToString(TcLogic.CurrentCulture);
                if (coeDataItem.SetDisplayValue(WhichValue.SetValue, strValue, TcLogic.CurrentCulture))
                {
                    if (TcLogic.Startuplist != null)
                    {
                        var retInitCmd = TcLogic.Startuplist.EnsureCoEInitCmd(coeDataItem);
                        // Any other EnsureInitCmdRet skips the save and leads to false, even
                        // though the item's set value was already changed above.
                        if (retInitCmd.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || retInitCmd.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                        {
                            TcLogic.SaveStartuplist();
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Reads the present DC link voltage from the device. Object 0x9010:12, or 0x2040:12 under
        /// DS402, is uploaded into the item and then its actual value is converted. Null only when
        /// the object is missing from the parameter list.
        /// </summary>
        public virtual async Task<double?> GetAxisModuleOnlineDcLinkVoltage(IDriveTree drvTree)
        {
            List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
            int nIndex = 0x9010;
            int nSubIndex = 0x12;
            if (TcLogic.ProtocalType == EcProtocolType.CoE_DS402)
            {
                nIndex = 0x2040;
                nSubIndex = 0x12;
            }
            CoEDataItem coeDataItem = LookupCoEDataItem(_parameters, nIndex, nSubIndex);
            if (coeDataItem != null)
            {
                // The upload comes first because the conversion below reads ActValue, which the
                // upload fills.
                await TcLogic.UploadParameter(coeDataItem);
                return coeDataItem.TryGetDoubleValueInUnit(WhichValue.ActValue, TcLogic.CurrentCulture, true);
            }

            return null;
        }

        #endregion

        #region Drive - Nameplate

        /// <summary>
        /// Reads the file named "nameplte" over FoE and parses it with the same CoE encoding. Null
        /// when drvTree is not an inverter channel or no file data comes back.
        /// </summary>
        public virtual async Task<NAMEPLATE> ReadNamePlate(IDriveTree drvTree)
        {
            NAMEPLATE nameplate = null;
            if (drvTree is DMInverterChannelType)
            {
                DMInverterChannelType drvChannel = drvTree as DMInverterChannelType;

                // read nameplate file
                byte[] nameplateFile = await TcLogic.FoELoadFile("nameplte", 0, CoE.Encoding);

                // If nameplate exists
                if (nameplateFile != null)
                {
                    nameplate = ElectronicDataSheet.GetNamePlate(nameplateFile, CoE.Encoding);
                }
            }

            return await Task.FromResult(nameplate);
        }

        #endregion

        #region Motor operation modes

        /// <summary>
        /// Applies a changed operation mode and counts every resulting change. Three steps run in
        /// order. First, the mode parameter becomes a startup init command, only if it really
        /// exists on the drive. Second, PDOs are switched to match the mode. Third, the linked NC
        /// axis is rebuilt, its following error mode set and PDO entries re-linked. Returns true
        /// when any step counted a change. isNcParaSet reports only whether
        /// SetNcDriveFollowingErrorMode succeeded and is not counted as a change.
        /// </summary>
        public virtual bool SetOperationModeParameter(IDriveTree drvTree, ParaData operationModePara, bool isParaReallyExisted, out bool isNcParaSet)
        {
            int nChangeCount = 0;
            // The out value must be assigned on every path, so false is set before any check.
            isNcParaSet = false;
            if (drvTree is DMInverterChannelType && operationModePara != null && operationModePara is CoEDataItem)
            {
                DMInverterChannelType drvChannel = drvTree as DMInverterChannelType;
                {
                    if (isParaReallyExisted)
                    {
                        var retInitCmd = TcLogic.Startuplist.EnsureCoEInitCmd(operationModePara as CoEDataItem, true);
                        if (retInitCmd.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || retInitCmd.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                        {
                            TcLogic.SaveStartuplist();
                            nChangeCount++;
                        }
                    }

                    // Runs even when isParaReallyExisted is false, so the process data follow the
                    // mode value held in the parameter item either way.
                    nChangeCount += AdjustProcessDataDueToOperationMode((CoEDataItem)operationModePara, drvChannel.SelectedModifyOptPDOsMode);

                    TcLinkType tcLink = drvChannel.TcLink;
                    // NC linking is skipped for parameters that do not exist on the drive and for
                    // channels without a TcLink.
                    if (tcLink != null && isParaReallyExisted)
                    {
                        string strIoItemPathName = tcLink.IoItemPathName;
                        string strNcItemPathName = tcLink.NcItemPathName?.Value;
                        if (!string.IsNullOrEmpty(strIoItemPathName) && !string.IsNullOrEmpty(strNcItemPathName))
                        {
                            if (TcLogic.NcCncMcConfig != null)
                            {
                                // Unlinking first means an existing link for this I/O item and
                                // channel is replaced rather than doubled; the NC item is then
                                // looked up again from the fresh link.
                                TcLogic.NcCncMcConfig.UnLinkedNcCncMcAxis(strIoItemPathName, drvChannel.ChnId);
                                TcLogic.NcCncMcConfig.LinkNcCncMcAxis(strNcItemPathName, strIoItemPathName, drvChannel.ChnId, TcLogic.ProtocalType);
                                TcSmTreeItem ncItem = TcLogic.NcCncMcConfig.GetLinkedNcCncMcAxis(strIoItemPathName, drvChannel.ChnId)?.SmTreeItem;
                                if (ncItem != null)
                                {
                                    // The following error mode is derived from the operation mode
                                    // parameter and then written into the NC axis item.
                                    NcDriveFollowingErrorMode ncMode = GetNcDriveFollowingErrorMode(drvTree, operationModePara);
                                    isNcParaSet = TcLogic.SetNcDriveFollowingErrorMode(ncItem, ncMode);
                                    // Adds 0 to 2 more changes for the position entries linked to
                                    // NC variables.
                                    nChangeCount += this.EnsureProcessEntriesWithNcVarLinks(drvChannel);
                                }
                            }
                        }
                    }
                }
            }

            return nChangeCount > 0;
        }
        #endregion

        #region Drive - PDO link data to NC variable
        /// <summary>
        /// Rebuilds the NC axis link for the channel's I/O item, then links its position PDO
        /// entries to NC variables. The change count returned by EnsureProcessEntriesWithNcVarLinks
        /// is discarded.
        /// </summary>
        public virtual void RelinkNcCncMcAxisAndMore(DMInverterChannelType drvChannel, List<ParaData> _parameters)
        {
            try
            {
                // Failures from here on, including a null TcLink, are logged as information and
                // do not propagate. The encoder keeps its default position source (0).
                TcLogic.NcCncMcConfig.RelinkNcCncMcAxis(drvChannel.TcLink.IoItemPathName, drvChannel.ChnId, TcLogic.ProtocalType, 0);

                // Reached only when the relink did not throw, so entries are linked against the
                // rebuilt axis link.
                this.EnsureProcessEntriesWithNcVarLinks(drvChannel);
            }
            catch (Exception err)
            {
                WriteReport(err.ToString(), ReportType.Information, null, false);
            }

        }

        /// <summary>
        /// Links the actual-position input entry to NcDrive_Inputs_nInData3 and the set-position
        /// output entry to NcDrive_Outputs_nOutData4. Returns how many of the two links reported a
        /// change (0 to 2). Any protocol other than CoE_MDP742 and CoE_DS402 returns 0 without
        /// linking.
        /// </summary>
        protected virtual int EnsureProcessEntriesWithNcVarLinks(DMInverterChannelType drvChannel)
        {
            int nChangeCount = 0;
            if (TcLogic.ProtocalType == EcProtocolType.CoE_MDP742 || TcLogic.ProtocalType == EcProtocolType.CoE_DS402)
            {
                int nActPosEntryIndex = 0x6010;
                int nActPosEntrySubIndex = 8;
                // Under DS402 the input entry becomes 0x6077:00 instead of 0x6010:08.
                // EnsureNcScopeChartWrapper uses the same pair for its NC input link.
                if (TcLogic.ProtocalType == EcProtocolType.CoE_DS402)
                {
                    nActPosEntryIndex = 0x6077;
                    nActPosEntrySubIndex = 0;
                }
                if (TcLogic.LinkIoPdoEntryWithNcVariable(drvChannel, nActPosEntryIndex, nActPosEntrySubIndex, eNcAxisComponentVarSubItem.NcDrive_Inputs_nInData3))
                {
                    nChangeCount++;
                }

                int nSetPosEntryIndex = 0x7010;
                int nSetPosEntrySubIndex = 9;
                // Under DS402 the output entry becomes 0x6071:00 instead of 0x7010:09.
                if (TcLogic.ProtocalType == EcProtocolType.CoE_DS402)
                {
                    nSetPosEntryIndex = 0x6071;
                    nSetPosEntrySubIndex = 0;
                }
                if (TcLogic.LinkIoPdoEntryWithNcVariable(drvChannel, nSetPosEntryIndex, nSetPosEntrySubIndex, eNcAxisComponentVarSubItem.NcDrive_Outputs_nOutData4))
                {
                    nChangeCount++;
                }
            }
            return nChangeCount;
        }
        #endregion

        #region Drive - Motor operation modes - modify process data

        /// <summary>
        /// Switches PDOs in process data groups 2 and 3 to suit the operation mode held as the
        /// parameter's set value, and returns how many PDOs changed state. Modes 8 to 11 select
        /// PDOs to include; Compact mode also excludes every other PDO of the seven candidates. Any
        /// other mode or protocol, or an unreadable value, changes nothing. Exceptions are logged
        /// as information and the count reached so far is returned; process data are saved only
        /// when the count is positive.
        /// </summary>
        protected virtual int AdjustProcessDataDueToOperationMode(CoEDataItem operationModePara, ModifyProcessDataModedOnOperationmodeChanged mode)
        {
            int nPdoChangeCount = 0;
            try
            {
                if (operationModePara != null)
                {
                    double? dVal = operationModePara.TryGetDoubleValueInUnit(WhichValue.SetValue, TcLogic.CurrentCulture, false);
                    if (dVal != null)
                    {
                        // The double is truncated to an int, e.g. a set value of 10.0 selects mode
                        // 10.
                        int nOperationMode = (int)dVal.Value;

                        List<int> includePDOindexlist = new List<int>();
                        List<int> excludePDOindexlist = new List<int>();

                        // operation mode
                        if (TcLogic.ProtocalType == EcProtocolType.CoE_MDP742 || TcLogic.ProtocalType == EcProtocolType.CoE_DS402)
                        {
                            int nCyclicPosPdoIndex = 0x1606;
                            // Under DS402 the modulo-position and motor-position PDOs are 0x1A01
                            // and 0x1A04 instead of 0x1A00 and 0x1A06; the other five indices are
                            // the same for both protocols.
                            int nModuloPosPdoIndex = 0x1A00;
                            if (TcLogic.ProtocalType == EcProtocolType.CoE_DS402)
                            {
                                nModuloPosPdoIndex = 0x1A01;
                            }
                            int nMotorPosActPdoIndex = 0x1A06;
                            if (TcLogic.ProtocalType == EcProtocolType.CoE_DS402)
                            {
                                nMotorPosActPdoIndex = 0x1A04;
                            }
                            int nVelocityPdoIndex = 0x1601;
                            int nTorquePdoIndex = 0x1602;
                            int nVelocityOffsetPdoIndex = 0x1603;
                            int nReducedTorquePdoIndex = 0x1A03;

                            // This candidate set is used only to build the Compact exclusion list.
                            List<int> allPDOindex = new List<int>() { nCyclicPosPdoIndex, nModuloPosPdoIndex, nMotorPosActPdoIndex, nVelocityPdoIndex, nTorquePdoIndex, nVelocityOffsetPdoIndex, nReducedTorquePdoIndex };
                            // 8 Cyclic position
                            if (nOperationMode == 0x08)
                            {
                                includePDOindexlist.Add(nCyclicPosPdoIndex);
                                includePDOindexlist.Add(nModuloPosPdoIndex);
                                includePDOindexlist.Add(nMotorPosActPdoIndex);
                            }
                            // 9 Cyclic velocity
                            else if (nOperationMode == 0x09)
                            {
                                includePDOindexlist.Add(nVelocityPdoIndex);
                                includePDOindexlist.Add(nModuloPosPdoIndex);
                            }
                            // 10 Cyclic torque
                            else if (nOperationMode == 0x0A)
                            {
                                includePDOindexlist.Add(nTorquePdoIndex);
                                includePDOindexlist.Add(nModuloPosPdoIndex);
                                includePDOindexlist.Add(nReducedTorquePdoIndex);
                            }
                            // 11 Cyclic torque with velocity feedforward
                            else if (nOperationMode == 0x0B)
                            {
                                includePDOindexlist.Add(nTorquePdoIndex);
                                includePDOindexlist.Add(nVelocityOffsetPdoIndex);
                                includePDOindexlist.Add(nModuloPosPdoIndex);
                            }

                            // In any mode but Compact only inclusions are applied, and PDOs
                            // outside the list keep whatever state they had. Example: Compact
                            // under CoE_MDP742 with mode 9 includes 0x1601 and 0x1A00 and excludes
                            // 0x1606, 0x1A06, 0x1602, 0x1603 and 0x1A03.
                            if (includePDOindexlist.Count > 0)
                            {
                                if (mode == ModifyProcessDataModedOnOperationmodeChanged.Compact)
                                {
                                    foreach (var pdoIndex in allPDOindex)
                                    {
                                        if (!includePDOindexlist.Contains(pdoIndex))
                                        {
                                            excludePDOindexlist.Add(pdoIndex);
                                        }
                                    }
                                }
                            }
                        }

                        if (includePDOindexlist.Count > 0 || excludePDOindexlist.Count > 0)
                        {
                            foreach (var kvGroup in TcLogic.ProcessData.PdoGroups)
                            {
                                // Only groups keyed 2 and 3 are edited, the same numbers passed as
                                // sms elsewhere in this class.
                                if (kvGroup.Key == 2 || kvGroup.Key == 3)
                                {
                                    foreach (var nPdoIndex in includePDOindexlist)
                                    {
                                        // PDO indices are held as strings and parsed with
                                        // Extra.ParseHexDecStringToInt before comparing; the first
                                        // match in a group wins.
                                        DMPdoType dmPdo = kvGroup.Value.AllPdos.FirstOrDefault(p => Extra.ParseHexDecStringToInt(p.Pdo.Index.Value) == nPdoIndex);
                                        // State is flipped only when it differs, so the count
                                        // holds real changes and a repeated call with the same
                                        // mode returns 0.
                                        if (dmPdo != null && !dmPdo.IsIncluded)
                                        {
                                            dmPdo.IsIncluded = true;
                                            nPdoChangeCount++;
                                        }
                                    }
                                    foreach (var nPdoIndex in excludePDOindexlist)
                                    {
                                        DMPdoType dmPdo = kvGroup.Value.AllPdos.FirstOrDefault(p => Extra.ParseHexDecStringToInt(p.Pdo.Index.Value) == nPdoIndex);
                                        if (dmPdo != null && dmPdo.IsIncluded)
                                        {
                                            dmPdo.IsIncluded = false;
                                            nPdoChangeCount++;
                                        }
                                    }
                                }
                            }

                            // Saving is skipped when nothing changed.
                            if (nPdoChangeCount > 0)
                            {
                                TcLogic.SaveProcessData();
                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {
                WriteReport(err.ToString(), ReportType.Information, null, false);
            }
            return nPdoChangeCount;
        }

        #endregion

        #region Drive - online scope chart

        /// <summary>
        /// Makes sure the NC-linked position input entry (0x6010:08, or 0x6077:00 under DS402) is
        /// in the process data. Returns true when the entry was missing and has been added, saved
        /// and the NC axis relinked. Returns false when it was already included, after only
        /// re-linking it to NcDrive_Inputs_nInData3. Returns null for a non-channel drvTree, no NC
        /// configuration, linked axis or process data, a failed add, or an exception logged as
        /// error.
        /// </summary>
        public virtual bool? EnsureNcScopeChartWrapper(IDriveTree drvTree)
        {
            try
            {
                if (drvTree is DMInverterChannelType)
                {
                    var drvChannel = drvTree as DMInverterChannelType;
                    if (TcLogic.NcCncMcConfig != null)
                    {
                        int nChannelIndex = drvChannel.ChnId;
                        // Without an NC axis linked to this channel's I/O item, null is returned
                        // before the process data are touched.
                        var ncItem = TcLogic.NcCncMcConfig.GetLinkedNcCncMcAxis(drvChannel.TcLink.IoItemPathName, drvChannel.ChnId)?.SmTreeItem;
                        if (ncItem == null)
                        {
                            return null;
                        }

                        var drvChannelBlock = drvChannel.Block[0];
                        List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                        ProcessDataManager pdmgr = TcLogic.ProcessData;
                        if (pdmgr != null)
                        {
                            int[] sms = new int[] { 2, 3 };
                            // Process data are refreshed from the parameter list first, so
                            // IsEntryIncluded sees the current PDO assignment.
                            TcLogic.UpdateProcessDataWithParameters(_parameters, sms);

                            int nPosDrvChannelStatusIndex = 0x6010;
                            int nPosDrvChannelStatusSubIndex = 8;
                            if (TcLogic.ProtocalType == EcProtocolType.CoE_DS402)
                            {
                                nPosDrvChannelStatusIndex = 0x6077;
                                nPosDrvChannelStatusSubIndex = 0;
                            }

                            bool? isIncluded = pdmgr.IsEntryIncluded(nPosDrvChannelStatusIndex, nPosDrvChannelStatusSubIndex, sms);
                            // An unknown state (null) is treated like not included and leads to
                            // AddEntry.
                            if (!isIncluded.HasValue || !isIncluded.Value)
                            {
                                var entryAndPdo = pdmgr.AddEntry(nPosDrvChannelStatusIndex, nPosDrvChannelStatusSubIndex, sms);
                                // Saving and relinking happen only when the second item of
                                // AddEntry's result is true; otherwise the method falls through to
                                // null.
                                if (entryAndPdo != null && entryAndPdo.Item2)
                                {
                                    TcLogic.SaveProcessData();
                                    RelinkNcCncMcAxisAndMore(drvChannel, _parameters);
                                    return true;
                                }
                            }
                            else
                            {
                                TcLogic.LinkIoPdoEntryWithNcVariable(drvChannel, nPosDrvChannelStatusIndex, nPosDrvChannelStatusSubIndex, eNcAxisComponentVarSubItem.NcDrive_Inputs_nInData3);
                                return false;
                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {
                WriteReport(err.ToString(), ReportType.Error, null, false);
            }

            return null;
        }

        /// <summary>
        /// Uploads the channel's DriveStatus object and returns the low four bits of its actual
        /// value, e.g. 0x0237 gives 7. Returns 0 when drvTree is not a channel, the object is
        /// missing, the upload reports a non-zero error or any exception occurs, so 0 is also the
        /// result of every failure.
        /// </summary>
        public virtual async Task<int> GetAxisState(IDriveTree drvTree)
        {
            try
            {
                if (drvTree is DMInverterChannelType)
                {
                    int chNr = (drvTree as DMInverterChannelType).ChnId;
                    
                    // The status item is looked up on each call, since it belongs to the given channel.
                    List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                    // Found by drive-manager property name, with argument 0, through the current
                    // drive helper.
                    coeDataStatusEL7 = (CoEDataItem)TcLogic.TcDriveHelper.GetParamterPerDMPropName(drvTree, _parameters, "DriveStatus", 0);
                    if (coeDataStatusEL7 != null)
                    {
                        var error = await TcLogic.UploadParameter(coeDataStatusEL7);
                        // The (ushort) cast on ActValue unboxes, so it succeeds only when the
                        // value is a boxed ushort; any other type throws and the empty catch turns
                        // that into 0.
                        if (error == 0)
                            return ((ushort)coeDataStatusEL7.ActValue & (ushort)0x0F);
                    }
                }
            }
            catch (Exception err) { }
            return 0;
        }

        /// <summary>
        /// Returns the scope chart description for the channel. One wrapper per channel is kept in
        /// dmDriveScopeChartWrapperList and reused. Four axes named Position, Velocity, Lag and
        /// Torque are ensured on it, and up to seven signals are added for the CoE objects present
        /// in the parameter list. Process data are saved when any signal changed them, and the
        /// EtherCAT ADS server is enabled on each successful call. Null when drvTree is not a
        /// channel or an exception was logged.
        /// </summary>
        public virtual async Task<DMScopeChartWrapper> GetDriveScopeChartWrapper(IDriveTree drvTree)
        {
            try
            {
                if (drvTree is DMInverterChannelType)
                {
                    DMInverterChannelType drvChannel = drvTree as DMInverterChannelType;

                    int nWorkBlock = 0;
                    DMInverterChannelTypeBlock workBlock = drvChannel.Block[nWorkBlock];
                    var driveScopeChartDefaultName = "Drive process data";
                    int nChannel = drvChannel.ChnId;

                    // Looked up by ChannelNr, so repeated calls for a channel return the same
                    // wrapper with its existing axes.
                    var drivechartWrapper = dmDriveScopeChartWrapperList.FirstOrDefault(p => p.ChannelNr == nChannel);
                    if (drivechartWrapper == null)
                    {
                        drivechartWrapper = new DMScopeChartWrapper(nChannel);
                        drivechartWrapper.Name = driveScopeChartDefaultName;
                        dmDriveScopeChartWrapperList.Add(drivechartWrapper);
                    }

                    // Axes are found by Name. An axis that already exists keeps its settings and
                    // only has its available scales reset, so the names must stay identical for
                    // reuse.
                    var rangeAxis = drivechartWrapper.Axes.FirstOrDefault(a => a.Name == "Position");
                    if (rangeAxis == null)
                    {
                        rangeAxis = new DMScopeAxisWrapper() { Name = "Position", Caption = "Position", ColorValue = Color.Blue.ToArgb() };
                        drivechartWrapper.Axes.Add(rangeAxis);
                    }
                    else
                    {
                        rangeAxis.ResetAvailableScales();
                    }

                    var velocityAxis = drivechartWrapper.Axes.FirstOrDefault(a => a.Name == "Velocity");
                    if (velocityAxis == null)
                    {
                        velocityAxis = new DMScopeAxisWrapper() { Name = "Velocity", Caption = "Velocity", ColorValue = Color.FromArgb(255, 0, 128, 64).ToArgb() };
                        drivechartWrapper.Axes.Add(velocityAxis);
                    }
                    else
                    {
                        velocityAxis.ResetAvailableScales();
                    }

                    var laggingError = drivechartWrapper.Axes.FirstOrDefault(a => a.Name == "Lag");
                    if (laggingError == null)
                    {
                        laggingError = new DMScopeAxisWrapper() { Name = "Lag", Caption = "Lag", ColorValue = Color.Magenta.ToArgb() };
                        drivechartWrapper.Axes.Add(laggingError);
                    }
                    else
                    {
                        laggingError.ResetAvailableScales();
                    }

                    var torqueAxis = drivechartWrapper.Axes.FirstOrDefault(a => a.Name == "Torque");
                    if (torqueAxis == null)
                    {
                        torqueAxis = new DMScopeAxisWrapper() { Name = "Torque", Caption = "Torque", ColorValue = Color.Olive.ToArgb() };
                        drivechartWrapper.Axes.Add(torqueAxis);
                    }
                    else
                    {
                        torqueAxis.ResetAvailableScales();
                    }

                    // These are the same two process data groups as elsewhere; they are refreshed
                    // from the parameter list before any signal is added.
                    int[] sms = new int[] { 2, 3 };
                    List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                    ProcessDataManager pdmgr = TcLogic.ProcessData;
                    TcLogic.UpdateProcessDataWithParameters(_parameters, sms);

                    // ACTPOS = 0x6000:11 or 0x6064
                    int chIndexOffset = 0;
                    int nIndex = 0x6000;
                    int nSubIndex = 0x11;
                    if (TcLogic.ProtocalType == EcProtocolType.CoE_DS402)
                    {
                        nIndex = 0x6064;
                        nSubIndex = 0;
                    }
                    // A signal is added only when its object exists in the offline parameter list;
                    // a missing object just leaves that signal out.
                    CoEDataItem coeActPos = LookupCoEDataItem(_parameters, nIndex, nSubIndex);
                    if (coeActPos != null)
                    {
                        // chIndexOffset is passed by reference through every
                        // AddDMScopeChannelWrapper call; a positive value afterwards makes the
                        // method save the process data once.
                        AddDMScopeChannelWrapper(rangeAxis, "ACTPOS", Color.DodgerBlue.ToArgb(), pdmgr, nIndex, nSubIndex, sms, ref chIndexOffset);
                    }

                    // SETPOS = 0x7010:05 or 0x607A
                    nIndex = 0x7010;
                    nSubIndex = 0x05;
                    if (TcLogic.ProtocalType == EcProtocolType.CoE_DS402)
                    {
                        nIndex = 0x607A;
                        nSubIndex = 0;
                    }

                    CoEDataItem coeSetPos = LookupCoEDataItem(_parameters, nIndex, nSubIndex);
                    if (coeSetPos != null)
                    {
                        AddDMScopeChannelWrapper(rangeAxis, "SETPOS", Color.Blue.ToArgb(), pdmgr, nIndex, nSubIndex, sms, ref chIndexOffset);
                    }

                    // ACTVELO = 0x6010:07 or 0x606C
                    nIndex = 0x6010;
                    nSubIndex = 0x07;
                    if (TcLogic.ProtocalType == EcProtocolType.CoE_DS402)
                    {
                        nIndex = 0x606C;
                        nSubIndex = 0;
                    }

                    CoEDataItem coeActVel = LookupCoEDataItem(_parameters, nIndex, nSubIndex);
                    if (coeActVel != null)
                    {
                        AddDMScopeChannelWrapper(velocityAxis, "ACTVELO", Color.Lime.ToArgb(), pdmgr, nIndex, nSubIndex, sms, ref chIndexOffset);
                    }

                    // SETVELO = 0x7010:06 or 0x60FF
                    nIndex = 0x7010;
                    nSubIndex = 0x06;
                    if (TcLogic.ProtocalType == EcProtocolType.CoE_DS402)
                    {
                        nIndex = 0x60FF;
                        nSubIndex = 0;
                    }

                    CoEDataItem coeSetVel = LookupCoEDataItem(_parameters, nIndex, nSubIndex);
                    if (coeSetVel != null)
                    {
                        AddDMScopeChannelWrapper(velocityAxis, "SETVELO", Color.FromArgb(255, 0, 128, 000).ToArgb(), pdmgr, nIndex, nSubIndex, sms, ref chIndexOffset);
                    }

                    // LAGERR = 0x6010:06 or 0x60F4
                    nIndex = 0x6010;
                    nSubIndex = 0x06;
                    if (TcLogic.ProtocalType == EcProtocolType.CoE_DS402)
                    {
                        nIndex = 0x60F4;
                        nSubIndex = 0;
                    }

                    CoEDataItem coeLagErr = LookupCoEDataItem(_parameters, nIndex, nSubIndex);
                    if (coeLagErr != null)
                    {
                        // The lag signal is added under the name POSDIFF on the Lag axis.
                        AddDMScopeChannelWrapper(laggingError, "POSDIFF", Color.Magenta.ToArgb(), pdmgr, nIndex, nSubIndex, sms, ref chIndexOffset);
                    }

                    // ACTTORQ = 0x6010:08 or 0x6077
                    nIndex = 0x6010;
                    nSubIndex = 0x08;
                    if (TcLogic.ProtocalType == EcProtocolType.CoE_DS402)
                    {
                        nIndex = 0x6077;
                        nSubIndex = 0;
                    }

                    CoEDataItem coeActTorq = LookupCoEDataItem(_parameters, nIndex, nSubIndex);
                    if (coeActTorq != null)
                    {
                        AddDMScopeChannelWrapper(torqueAxis, "ACTTORQ", Color.Olive.ToArgb(), pdmgr, nIndex, nSubIndex, sms, ref chIndexOffset);
                    }

                    // SETTORQ = 0x7010:09 or 0x6071
                    nIndex = 0x7010;
                    nSubIndex = 0x09;
                    if (TcLogic.ProtocalType == EcProtocolType.CoE_DS402)
                    {
                        nIndex = 0x6071;
                        nSubIndex = 0;
                    }

                    CoEDataItem coeSetTorq = LookupCoEDataItem(_parameters, nIndex, nSubIndex);
                    if (coeSetTorq != null)
                    {
                        AddDMScopeChannelWrapper(torqueAxis, "SETTORQ", Color.FromArgb(0, 184, 134, 11).ToArgb(), pdmgr, nIndex, nSubIndex, sms, ref chIndexOffset);
                    }

                    // One save covers all signals added above.
                    if (chIndexOffset > 0)
                    {
                        TcLogic.SaveProcessData();
                    }

                    // Runs on each successful call, even when no signal was added.
                    TcLogic.EnableEtherCATAdsServer(true);

                    return await Task.FromResult(drivechartWrapper);
                }
            }
            catch (Exception err)
            {
                WriteReport(err.ToString(), ReportType.Error, null, false);
            }

            return null;
        }

        #endregion

        #region IO Links

        /// <summary>
        /// Collects the channel's probe units as digital I/O functions from the offline parameter
        /// list and process data. The list is empty, not null, when drvTree is not a channel or no
        /// probe units come back.
        /// </summary>
        public virtual async Task<List<IDigtalIOFunction>> GetOnlineDigitalIOFunctionsFromPara(IDriveTree drvTree)
        {
            List<IDigtalIOFunction> digFuncs = new List<IDigtalIOFunction>();

            if (drvTree != null && drvTree is DMInverterChannelType)
            {
                List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();

                var tmpProbeUnitFuncs = GetProbeUnitFunctionFromPara(drvTree, _parameters, WhichValue.ActValue);
                if (tmpProbeUnitFuncs?.Count > 0)
                {
                    digFuncs.AddRange(tmpProbeUnitFuncs);
                }
            }

            return await Task.FromResult(digFuncs);
        }

        /// <summary>
        /// Merges probe unit state from the offline parameter list into the channel model; a null
        /// drvTree does nothing.
        /// </summary>
        public virtual async Task UpdateDigitalIOFunctionsFromPara(IDriveTree drvTree)
        {
            if (drvTree != null)
            {
                List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                await UpdateProbeUnitFunctionFromPara(drvTree, _parameters);
            }
        }

        /// <summary>
        /// Works like the overload above, but only for the ProbeUnit1 and ProbeUnit2 usage types;
        /// either one refreshes both probe units, not only the one named.
        /// </summary>
        public virtual async Task UpdateDigitalIOFunctionsFromPara(IDriveTree drvTree, DigitalIOUsageType digitalIOUsageType)
        {
            if (drvTree != null)
            {
                List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();

                if (digitalIOUsageType == DigitalIOUsageType.ProbeUnit1
                    || digitalIOUsageType == DigitalIOUsageType.ProbeUnit2)
                {
                    await UpdateProbeUnitFunctionFromPara(drvTree, _parameters);
                }
            }
        }

        /// <summary>
        /// Fills drvChannel.ProbeUnit from the process data. A null list is replaced by the fresh
        /// list. Otherwise fresh units are matched by ID: missing ones are added, and existing ones
        /// get IsConfigured and both edge flags copied. Units in the model without a fresh
        /// counterpart stay untouched.
        /// </summary>
        public virtual async Task UpdateProbeUnitFunctionFromPara(IDriveTree drvTree, List<ParaData> _parameters)
        {
            if (drvTree != null && drvTree is DMInverterChannelType && _parameters != null)
            {
                var drvDM = IDriveTreeHelper.GetRootDMDrive(drvTree);
                DMInverterChannelType drvChannel = drvTree as DMInverterChannelType;
                int nChannel = drvChannel.ChnId;

                var procUnitFuncs = GetProbeUnitFunctionFromPara(drvTree, _parameters, WhichValue.SetValue);
                if (procUnitFuncs != null)
                {
                    if (drvChannel.ProbeUnit == null)
                    {
                        // The fresh list object itself becomes the model's list.
                        drvChannel.ProbeUnit = procUnitFuncs;
                    }
                    else
                    {
                        foreach (var probeUnit in procUnitFuncs)
                        {
                            var dmProbeUnit = drvChannel.ProbeUnit.FirstOrDefault(p => p.ID == probeUnit.ID);
                            if (dmProbeUnit == null)
                            {
                                drvChannel.ProbeUnit.Add(probeUnit);
                            }
                            else
                            {
                                dmProbeUnit.IsConfigured = probeUnit.IsConfigured;
                                dmProbeUnit.ProbeControl.ActivePositiveEdge = probeUnit.ProbeControl.ActivePositiveEdge;
                                dmProbeUnit.ProbeControl.ActiveNegativeEdge = probeUnit.ProbeControl.ActiveNegativeEdge;
                            }
                        }
                    }
                }
            }
            await DMUtil.CompletedTask;
        }

        /// <summary>
        /// Builds probe units 0 and 1 and derives from the included PDO entries whether each is
        /// configured. Without the probe control entry in group 2, both are unconfigured. With it,
        /// a probe counts as configured when its positive or negative edge entry is included in
        /// group 3, and each edge flag mirrors its entry. Returns null when drvTree is not a
        /// channel, the parameter list is null or there is no process data.
        /// </summary>
        public virtual List<ProbeUnitType> GetProbeUnitFunctionFromPara(IDriveTree drvTree, List<ParaData> _parameters, WhichValue wv)
        {
            if (drvTree != null && drvTree is DMInverterChannelType && _parameters != null)
            {
                var drvDM = IDriveTreeHelper.GetRootDMDrive(drvTree);
                if (TcLogic.ProcessData != null)
                {
                    int[] sms = new int[] { 2, 3 };
                    // Process data are refreshed first so the inclusion checks below reflect the
                    // parameter list.
                    TcLogic.UpdateProcessDataWithParameters(_parameters, sms);

                    // builds the list of standard probes
                    var probe1 = DriveLogic.NewCoEProbeUnit(drvDM, 0);
                    var probe2 = DriveLogic.NewCoEProbeUnit(drvDM, 1);
                    List<ProbeUnitType> probeUnits = new List<ProbeUnitType>()
                    {
                        probe1, probe2
                    };

                    // check if both probe function are really configured
                    int[] smCtrl = { 2 };
                    int[] smSta = { 3 };
                    int nProbeCtrlIndex = 0x7001;
                    int nProbeCtrlSubindex = 0x1;
                    // The control entry is 0x7001:01, or 0x60B8:00 under DS402.
                    if (TcLogic.ProtocalType == EcProtocolType.CoE_DS402)
                    {
                        nProbeCtrlIndex = 0x60B8;
                        nProbeCtrlSubindex = 0;
                    }
                    CoEDataItem coeItemProbeCtrl = LookupCoEDataItem(_parameters, nProbeCtrlIndex, nProbeCtrlSubindex);
                    // A control object missing from the parameter list gives null, which is
                    // treated like not included.
                    bool? isCtrlIncluded = coeItemProbeCtrl != null ? TcLogic.ProcessData.IsEntryIncluded(coeItemProbeCtrl.Index, coeItemProbeCtrl.SubIndex ?? 0, smCtrl) : null;

                    // nothing is configured for the probe control
                    if (isCtrlIncluded != true)
                    {
                        foreach (var probeUnit in probeUnits)
                        {
                            probeUnit.IsConfigured = false;
                        }
                    }
                    else
                    {
                        for (int probeindex = 0; probeindex < 2; probeindex++)
                        {
                            ProbeUnitType probe = probeUnits.FirstOrDefault(p => p.ID == probeindex);

                            int nProbePosIndex = 0x6001;
                            // Edge entries are paired per probe: probe 0 uses 0x6001:11 and
                            // 0x6001:12, probe 1 uses 0x6001:13 and 0x6001:14. Under DS402 probe 0
                            // uses 0x60BA and 0x60BB and probe 1 uses 0x60BC and 0x60BD, all with
                            // subindex 0.
                            int nProbePosSubindex = 0x11 + 2 * probeindex;
                            int nProbeNegIndex = 0x6001;
                            int nProbeNegSubindex = 0x12 + 2 * probeindex;
                            if (TcLogic.ProtocalType == EcProtocolType.CoE_DS402)
                            {
                                nProbePosIndex = 0x60BA + 2 * probeindex;
                                nProbePosSubindex = 0;
                                nProbeNegIndex = 0x60BB + 2 * probeindex;
                                nProbeNegSubindex = 0;
                            }
                            CoEDataItem coeItemProbePos = LookupCoEDataItem(_parameters, nProbePosIndex, nProbePosSubindex);
                            CoEDataItem coeItemProbeNeg = LookupCoEDataItem(_parameters, nProbeNegIndex, nProbeNegSubindex);

                            bool? retPositivePDO = coeItemProbePos != null ? TcLogic.ProcessData.IsEntryIncluded(coeItemProbePos.Index, coeItemProbePos.SubIndex ?? 0, smSta) : null;
                            bool? retNegativePDO = coeItemProbeNeg != null ? TcLogic.ProcessData.IsEntryIncluded(coeItemProbeNeg.Index, coeItemProbeNeg.SubIndex ?? 0, smSta) : null;
                            // Either included edge is enough to mark the probe configured; an edge
                            // whose object or entry is missing counts as inactive.
                            if ((retPositivePDO != null && retPositivePDO.Value) || (retNegativePDO != null && retNegativePDO.Value))
                            {
                                probe.IsConfigured = true;
                                probe.ProbeControl.ActivePositiveEdge = retPositivePDO != null && retPositivePDO.Value;
                                probe.ProbeControl.ActiveNegativeEdge = retNegativePDO != null && retNegativePDO.Value;
                            }
                            else
                            {
                                probe.IsConfigured = false;
                                probe.ProbeControl.ActivePositiveEdge = false;
                                probe.ProbeControl.ActiveNegativeEdge = false;
                            }
                        }
                    }

                    return probeUnits;
                }
            }
            return null;
        }

        /// <summary>
        /// Only probe units are handled; any other function type, or a null drvTree, returns null.
        /// </summary>
        public virtual VerifyResult TrySetDigitalIOFunction(IDriveTree drvTree, IDigtalIOFunction digFunc)
        {
            VerifyResult verifyRet = null;
            if (drvTree != null)
            {
                List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();

                if (digFunc is ProbeUnitType)
                {
                    return TrySetProbeUnitParameter(drvTree, _parameters, digFunc as ProbeUnitType);
                }
            }
            return verifyRet;
        }

        /// <summary>
        /// Clears IsConfigured on the object passed in, so the caller's probe unit changes too,
        /// then applies it the same way TrySetDigitalIOFunction does.
        /// </summary>
        public virtual VerifyResult ResetDigitalIOFunction(IDriveTree drvTree, IDigtalIOFunction digFunc)
        {
            VerifyResult verifyRet = null;
            if (drvTree != null)
            {
                List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();

                if (digFunc is ProbeUnitType)
                {
                    var tmpProbe = digFunc as ProbeUnitType;
                    tmpProbe.IsConfigured = false;
                    verifyRet = TrySetProbeUnitParameter(drvTree, _parameters, tmpProbe);
                }
            }

            return verifyRet;
        }

        /// <summary>
        /// Writes one probe unit's state into the process data. The probe control PDO (0x1607) and
        /// status PDO (0x1A07, or 0x1A05 under DS402) are searched in groups 2 and 3. A configured
        /// probe includes both PDOs and adds or removes its edge entries per edge flag. An
        /// unconfigured one removes both entries and excludes the shared PDOs only when the other
        /// probe is unconfigured too. When anything changed, process data are saved, the NC axis
        /// relinked and a valid result returned; otherwise null.
        /// </summary>
        protected virtual VerifyResult TrySetProbeUnitParameter(IDriveTree drvTree, List<ParaData> _parameters, ProbeUnitType probeUnit)
        {
            VerifyResult verifyRet = null;
            if (drvTree != null && drvTree is DMInverterChannelType && _parameters != null && probeUnit != null)
            {
                DMInverterChannelType drvChannel = drvTree as DMInverterChannelType;

                if (TcLogic.ProcessData != null)
                {
                    int probeUnitCtrlPdoIndex = 0x1607;
                    int probeUnitStatusPdoIndex = 0x1A07;
                    if (TcLogic.ProtocalType == EcProtocolType.CoE_DS402)
                    {
                        probeUnitStatusPdoIndex = 0x1A05;
                    }
                    DMPdoType probeUnitCtrlPdo = null;
                    DMPdoType probeUnitStatusPdo = null;

                    int[] sms = new int[] { 2, 3 }; // including byte input and byte output 
                    TcLogic.UpdateProcessDataWithParameters(_parameters, sms);
                    for (int ismIndex = 0; ismIndex < sms.Length; ismIndex++)
                    {
                        int runningSm = sms[ismIndex];
                        DMPdoList pdoList = null;
                        // Groups are visited in the order 2 then 3, so a PDO found in group 3
                        // replaces one with the same index found in group 2.
                        if (TcLogic.ProcessData.PdoGroups.TryGetValue(runningSm, out pdoList) && pdoList != null)
                        {
                            // PDOs without an index string are skipped instead of being parsed.
                            var foundPdo = pdoList.AllPdos.FirstOrDefault(p => p.Pdo?.Index?.Value != null && Extra.ParseHexDecStringToInt(p.Pdo.Index.Value) == probeUnitCtrlPdoIndex);
                            if (foundPdo != null)
                            {
                                probeUnitCtrlPdo = foundPdo;
                            }

                            foundPdo = pdoList.AllPdos.FirstOrDefault(p => p.Pdo?.Index?.Value != null && Extra.ParseHexDecStringToInt(p.Pdo.Index.Value) == probeUnitStatusPdoIndex);
                            if (foundPdo != null)
                            {
                                probeUnitStatusPdo = foundPdo;
                            }
                        }
                    }

                    int nChangeCounter = 0;
                    int[] smOut = { 2 };
                    int[] smIn = { 3 };
                    int nChannelIndex = drvChannel.ChnId;
                    int nProbePosIndex = 0x6001;
                    // Same entry numbering as GetProbeUnitFunctionFromPara, e.g. probe ID 1 gives
                    // 0x6001:13 and 0x6001:14.
                    int nProbePosSubindex = 0x11 + 2 * probeUnit.ID;
                    int nProbeNegIndex = 0x6001;
                    int nProbeNegSubindex = 0x12 + 2 * probeUnit.ID;
                    if (TcLogic.ProtocalType == EcProtocolType.CoE_DS402)
                    {
                        nProbePosIndex = 0x60BA + 2 * probeUnit.ID;
                        nProbePosSubindex = 0;
                        nProbeNegIndex = 0x60BB + 2 * probeUnit.ID;
                        nProbeNegSubindex = 0;
                    }

                    CoEDataItem coeItemProbePos = LookupCoEDataItem(_parameters, nProbePosIndex, nProbePosSubindex);
                    CoEDataItem coeItemProbeNeg = LookupCoEDataItem(_parameters, nProbeNegIndex, nProbeNegSubindex);
                    // Both edge objects must exist in the parameter list; if either is missing
                    // nothing changes and null is returned.
                    if (coeItemProbePos != null && coeItemProbeNeg != null)
                    {
                        if (probeUnit.IsConfigured)
                        {
                            if (probeUnitCtrlPdo != null && !probeUnitCtrlPdo.IsIncluded)
                            {
                                probeUnitCtrlPdo.IsIncluded = true;
                                nChangeCounter++;
                            }
                            if (probeUnitStatusPdo != null && !probeUnitStatusPdo.IsIncluded)
                            {
                                probeUnitStatusPdo.IsIncluded = true;
                                nChangeCounter++;
                            }

                            if (probeUnit.ProbeControl.ActivePositiveEdge)
                            {
                                // Adding an entry can count one change; removing one excludes its
                                // whole PDO, as EnsureRemoveProbeUnitPdo does.
                                EnsureAddProbeUnitProcessDataEntry(coeItemProbePos.Index, coeItemProbePos.SubIndex ?? 0, smIn, ref nChangeCounter);
                            }
                            else
                            {
                                EnsureRemoveProbeUnitPdo(coeItemProbePos.Index, coeItemProbePos.SubIndex ?? 0, smIn, ref nChangeCounter);
                            }

                            if (probeUnit.ProbeControl.ActiveNegativeEdge)
                            {
                                EnsureAddProbeUnitProcessDataEntry(coeItemProbeNeg.Index, coeItemProbeNeg.SubIndex ?? 0, smIn, ref nChangeCounter);
                            }
                            else
                            {
                                EnsureRemoveProbeUnitPdo(coeItemProbeNeg.Index, coeItemProbeNeg.SubIndex ?? 0, smIn, ref nChangeCounter);
                            }
                        }
                        else
                        {
                            // if Probe1 is selected then take a look if Probe2 uses related PDO
                            int nAnotherOne = probeUnit.ID == 0 ? 1 : 0;
                            // Precondition: drvChannel.ProbeUnit must hold a unit with the other
                            // ID, for example after UpdateProbeUnitFunctionFromPara, because First
                            // throws when none matches.
                            var probe2 = drvChannel.ProbeUnit.First(p => p.ID == nAnotherOne);
                            if (probe2 == null || !probe2.IsConfigured)
                            {
                                // Control and status PDOs are shared by both probes, so they are
                                // excluded only when the other probe is not configured.
                                if (probeUnitCtrlPdo != null && probeUnitCtrlPdo.IsIncluded)
                                {
                                    probeUnitCtrlPdo.IsIncluded = false;
                                    nChangeCounter++;
                                }
                                if (probeUnitStatusPdo != null && probeUnitStatusPdo.IsIncluded)
                                {
                                    probeUnitStatusPdo.IsIncluded = false;
                                    nChangeCounter++;
                                }
                            }

                            // Both edge entries are removed whatever the other probe does, since
                            // their numbers are derived from this probe's ID alone.
                            EnsureRemoveProbeUnitPdo(coeItemProbePos.Index, coeItemProbePos.SubIndex ?? 0, smIn, ref nChangeCounter);
                            EnsureRemoveProbeUnitPdo(coeItemProbeNeg.Index, coeItemProbeNeg.SubIndex ?? 0, smIn, ref nChangeCounter);
                        }
                    }

                    if (verifyRet == null && nChangeCounter > 0)
                    {
                        // The save runs before RelinkNcCncMcAxisAndMore re-links the NC axis and
                        // its position entries.
                        TcLogic.SaveProcessData();
                        RelinkNcCncMcAxisAndMore(drvChannel, _parameters);
                        return new VerifyResult() { IsValid = true };
                    }
                }
            }

            return verifyRet;
        }

        /// <summary>
        /// Adds an entry to the given groups when it is not known to be included (null or false).
        /// One change is counted only when AddEntry's second result item is true; an entry already
        /// included is left alone.
        /// </summary>
        protected void EnsureAddProbeUnitProcessDataEntry(int nIndex, int nSubIndex, int[] sms, ref int nChangeCount)
        {
            bool? isExisted = TcLogic.ProcessData.IsEntryIncluded(nIndex, nSubIndex, sms);
            if (!isExisted.HasValue || (isExisted.HasValue && !isExisted.Value))
            {
                var entryAndPdo = TcLogic.ProcessData.AddEntry(nIndex, nSubIndex, sms);
                if (entryAndPdo != null && entryAndPdo.Item2)
                {
                    nChangeCount++;
                }
            }
        }

        /// <summary>
        /// Acts only on an entry that is currently included, and then excludes the whole PDO
        /// holding it rather than just the entry, counting one change. Every other entry in that
        /// PDO is excluded along with it.
        /// </summary>
        protected void EnsureRemoveProbeUnitPdo(int nIndex, int nSubIndex, int[] sms, ref int nChangeCount)
        {
            bool? isExisted = TcLogic.ProcessData.IsEntryIncluded(nIndex, nSubIndex, sms);
            if (isExisted.HasValue && isExisted.Value)
            {
                var isItemAndPdoAndPdolist = TcLogic.ProcessData.LookupEntryAndItsPdoAndItsPdolist(nIndex, nSubIndex, sms);
                var retPdo = isItemAndPdoAndPdolist.Item2;
                if (retPdo != null && retPdo.IsIncluded)
                {
                    retPdo.IsIncluded = false;
                    nChangeCount++;
                }
            }
        }

        #endregion

        #region Synchronizing drive - motor

        /// <summary>
        /// Writes a fixed hexadecimal value as the set value of the object shown and downloads it
        /// to the device. Nothing is sent when the object is missing or the text is rejected;
        /// exceptions propagate to the caller unchanged.
        /// </summary>
        internal async Task ResetToManufacturerSettings(IDriveTree drvTree)
        {
            try
            {
                List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                // Key: 0x1011:1
                CoEDataItem resetCommandData = LookupCoEDataItem(_parameters, 0x1011, 0x1);
                if (resetCommandData != null && resetCommandData.SetDisplayValue(WhichValue.SetValue, "0x64616F6C", TcLogic.CurrentCulture))
                {
                    await TcLogic.DownloadParameter(resetCommandData);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// Reconstructs a synchronous AC motor description from drive parameters. Database
        /// parameters are resumed through dsMapping and a placeholder motor type is created. A
        /// product-line entry is added from the mapping's construct type if missing, a brake type
        /// is set when the brake parameter is above 0, and the work block's calculation init
        /// commands are rebuilt from current parameter values. Any failure or exception ends in
        /// null.
        /// </summary>
        protected async Task<DMMotorType> TryGetChannelSynRotMotorFromDevice(IDriveTree drvTree, int nBlock, List<ParaData> _parameters, WhichValue whichValue, MotorDataSheetMapping dsMapping)
        {
            if (drvTree != null)
            {
                try
                {
                    if (drvTree is DMInverterChannelType)
                    {
                        DMInverterChannelType drvChannel = drvTree as DMInverterChannelType;

                        // Needs a non-empty parameter list and a startup list; NewCoEInitCmd below
                        // builds commands against that startup list.
                        if (_parameters != null && _parameters.Count > 0 && drvChannel != null)
                        {
                            Startuplist ECStartuplist = TcLogic.Startuplist;
                            if (drvChannel != null && ECStartuplist != null)
                            {
                                DMInverterChannelTypeBlock workBlock = drvChannel.Block[nBlock];

                                if (dsMapping != null)
                                {
                                    var dsParameters = await TryResumeDatabaseParameterFromParas(_parameters, dsMapping.Items, whichValue);
                                    if (dsParameters != null)
                                    {
                                        string motorType = "motortype_startuplist";
                                        var dmmotor = new DMMotorType();
                                        // string.Format yields the order code
                                        // "[motortype_startuplist]", which later also prefixes the
                                        // brake type.
                                        dmmotor.DatabaseType = new DSMotorType() { OrderCode = string.Format("[{0}]", motorType), ElectricMotorType = motorType };
                                        dmmotor.DatabaseType.ConstructType = dsMapping.MotorConstructType;
                                        dmmotor.DatabaseType.IsAc = true;

                                        var dsPara = dsParameters.FirstOrDefault(p => p.Name == DataNameType.Win32_InArchivProductLine);
                                        if (dsPara == null)
                                        {
                                            dsPara = new DSParameterType() { Name = DataNameType.Win32_InArchivProductLine, Data = new ParameterTypeData() };
                                            dsPara.Data.type = DataTypeType.ENUM;
                                            // The enum is stored as its integer text, e.g. a
                                            // construct type with value 3 becomes "3".
                                            dsPara.Data.Value = ((int)dsMapping.MotorConstructType).ToString();
                                            dsParameters.Add(dsPara);
                                        }

                                        var dsBrakePara = dsParameters.FirstOrDefault(p => p.Name == DataNameType.Win32_MotorBrakeConfigured);
                                        if (dsBrakePara != null && dsBrakePara.Data != null)
                                        {
                                            var motorBrake = DMUtil.GetDoubleValue(dsBrakePara.Data);
                                            // The value is truncated before the test, so 0.9
                                            // counts as no brake and 1.0 as a brake.
                                            if (motorBrake != null && (int)motorBrake.Value > 0)
                                            {
                                                // The brake type becomes
                                                // "[motortype_startuplist]-brake".
                                                dmmotor.DatabaseType.MotorbrakeType = dmmotor.DatabaseType.OrderCode + "-brake";
                                            }
                                        }

                                        dmmotor.DatabaseParameters = dsParameters;
                                        // To be added into ECDrive
                                        if (workBlock != null && workBlock.Motor != null && workBlock.Motor.Calc != null && workBlock.Motor.Calc.CoE != null)
                                        {
                                            // Calculation commands are copied only when the work
                                            // block already has a CoE calc section; otherwise the
                                            // built motor has no Calc at all.
                                            dmmotor.Calc = new DMCalc() { CoE = new DMCalcCoE() };
                                            foreach (var calcToBeReadInitCmd in workBlock.Motor.Calc.CoE.InitCmds)
                                            {
                                                // Index and subindex strings are parsed with
                                                // ParseHexDecStringToInt and then looked up in the
                                                // current parameter list; commands whose object is
                                                // missing are skipped.
                                                int nIndex = calcToBeReadInitCmd.Index.ParseHexDecStringToInt();
                                                int nSubIndex = calcToBeReadInitCmd.SubIndex.ParseHexDecStringToInt();
                                                CoEDataItem calCoeDataItem = LookupCoEDataItem(_parameters, nIndex, nSubIndex);
                                                if (calCoeDataItem != null)
                                                {
                                                    // Only for ActValue is the object uploaded first, so
                                                    // the new init command carries the device value;
                                                    // otherwise the offline value is used.
                                                    if (calCoeDataItem != null && whichValue == WhichValue.ActValue)
                                                    {
                                                        await TcLogic.UploadParameter(calCoeDataItem);
                                                    }
                                                    EthernCATSlaveMailboxCoEInitCmd calInitCmd = NewCoEInitCmd(ECStartuplist, calCoeDataItem, whichValue);
                                                    if (calInitCmd != null)
                                                    {
                                                        dmmotor.Calc.CoE.InitCmds.Add(calInitCmd);
                                                    }
                                                }
                                            }
                                        }

                                        return dmmotor;
                                    }
                                }
                                else
                                {
                                    // This exception is caught by the method's own handler below,
                                    // so a null mapping also ends in null.
                                    throw new NotImplementedException("TryGetChannelMotorFromDevice is not yet implemented for none synchrous rotary motor.");
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            return null;
        }

        /// <summary>
        /// Same procedure as TryGetChannelSynRotMotorFromDevice, applied to a stepper motor; any
        /// failure, including the exception for a null mapping, is caught and ends in null.
        /// </summary>
        protected async Task<DMMotorType> TryGetChannelStepperRotMotorFromDevice(IDriveTree drvTree, int nBlock, List<ParaData> _parameters, WhichValue whichValue, MotorDataSheetMapping dsMapping)
        {
            if (drvTree != null)
            {
                try
                {
                    if (drvTree is DMInverterChannelType)
                    {
                        DMInverterChannelType drvChannel = drvTree as DMInverterChannelType;

                        if (_parameters != null && _parameters.Count > 0 && drvChannel != null)
                        {
                            Startuplist ECStartuplist = TcLogic.Startuplist;
                            if (drvChannel != null && ECStartuplist != null)
                            {
                                DMInverterChannelTypeBlock workBlock = drvChannel.Block[nBlock];

                                if (dsMapping != null)
                                {
                                    var dsParameters = await TryResumeDatabaseParameterFromParas(_parameters, dsMapping.Items, whichValue);
                                    if (dsParameters != null)
                                    {
                                        string motorType = "motortype_startuplist";
                                        var dmmotor = new DMMotorType();
                                        dmmotor.DatabaseType = new DSMotorType() { OrderCode = string.Format("[{0}]", motorType), ElectricMotorType = motorType };
                                        dmmotor.DatabaseType.ConstructType = dsMapping.MotorConstructType;
                                        // IsAc is false here, where the synchronous variant sets
                                        // true; the rest of the built motor follows the same
                                        // rules.
                                        dmmotor.DatabaseType.IsAc = false;

                                        var dsPara = dsParameters.FirstOrDefault(p => p.Name == DataNameType.Win32_InArchivProductLine);
                                        if (dsPara == null)
                                        {
                                            dsPara = new DSParameterType() { Name = DataNameType.Win32_InArchivProductLine, Data = new ParameterTypeData() };
                                            dsPara.Data.type = DataTypeType.ENUM;
                                            dsPara.Data.Value = ((int)dsMapping.MotorConstructType).ToString();
                                            dsParameters.Add(dsPara);
                                        }

                                        var dsBrakePara = dsParameters.FirstOrDefault(p => p.Name == DataNameType.Win32_MotorBrakeConfigured);
                                        if (dsBrakePara != null && dsBrakePara.Data != null)
                                        {
                                            var motorBrake = DMUtil.GetDoubleValue(dsBrakePara.Data);
                                            if (motorBrake != null && (int)motorBrake.Value > 0)
                                            {
                                                dmmotor.DatabaseType.MotorbrakeType = dmmotor.DatabaseType.OrderCode + "-brake";
                                            }
                                        }


                                        dmmotor.DatabaseParameters = dsParameters;
                                        // To be added into ECDrive
                                        if (workBlock != null && workBlock.Motor != null && workBlock.Motor.Calc != null && workBlock.Motor.Calc.CoE != null)
                                        {
                                            dmmotor.Calc = new DMCalc() { CoE = new DMCalcCoE() };
                                            foreach (var calcToBeReadInitCmd in workBlock.Motor.Calc.CoE.InitCmds)
                                            {
                                                int nIndex = calcToBeReadInitCmd.Index.ParseHexDecStringToInt();
                                                int nSubIndex = calcToBeReadInitCmd.SubIndex.ParseHexDecStringToInt();
                                                CoEDataItem calCoeDataItem = LookupCoEDataItem(_parameters, nIndex, nSubIndex);
                                                if (calCoeDataItem != null)
                                                {
                                                    if (calCoeDataItem != null && whichValue == WhichValue.ActValue)
                                                    {
                                                        // As in the synchronous variant, device values are
                                                        // uploaded only when ActValue is requested.
                                                        await TcLogic.UploadParameter(calCoeDataItem);
                                                    }
                                                    EthernCATSlaveMailboxCoEInitCmd calInitCmd = NewCoEInitCmd(ECStartuplist, calCoeDataItem, whichValue);
                                                    if (calInitCmd != null)
                                                    {
                                                        dmmotor.Calc.CoE.InitCmds.Add(calInitCmd);
                                                    }
                                                }
                                            }
                                        }

                                        return dmmotor;
                                    }
                                }
                                else
                                {
                                    throw new NotImplementedException("TryGetChannelMotorFromDevice is not yet implemented for none stepper rotary motor.");
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            return null;
        }

        /// <summary>
        /// Converts an application torque in Nm into a permille of the usable torque. The current
        /// base is the rated current, lowered to the configured channel peak current and the motor
        /// peak current when those are positive; usable torque is that current times the torque
        /// constant. Example: rated 2 A, channel peak 5 A, motor peak 6 A and 0.5 Nm/A give 1 Nm,
        /// so 0.75 Nm returns 750. Null when rated current or torque constant is missing or not
        /// above double.Epsilon.
        /// </summary>
        protected int? CalculateAppMaxTorqueInPermil(IDriveTree drvTree, List<ParaData> _parameters, double dMaxTorquInNm)
        {
            double? configuredChannelPeakCurrent = null;
            CoEDataItem itemConfiguredChannelPeakCurrent = (CoEDataItem)TcLogic.TcDriveHelper.GetParamterPerDMPropName(drvTree, _parameters, "ConfiguredChannelPeakCurrent");
            if (itemConfiguredChannelPeakCurrent != null)
            {
                configuredChannelPeakCurrent = itemConfiguredChannelPeakCurrent.TryGetDoubleValueInUnit(WhichValue.SetValue, TcLogic.CurrentCulture, true);
            }

            double? motorMaxPeakCurrent = null;
            CoEDataItem itemMotorPeakcurrent = (CoEDataItem)TcLogic.TcDriveHelper.GetParamterPerDMPropName(drvTree, _parameters, "MotorPeakCurrent");
            if (itemMotorPeakcurrent != null)
            {
                motorMaxPeakCurrent = itemMotorPeakcurrent.TryGetDoubleValueInUnit(WhichValue.SetValue, TcLogic.CurrentCulture, true);
            }

            CoEDataItem itemMotorContinuousCurrent = (CoEDataItem)TcLogic.TcDriveHelper.GetParamterPerDMPropName(drvTree, _parameters, "MotorRatedCurrent");
            CoEDataItem itemMotorEffectiveTorqueConstant = (CoEDataItem)TcLogic.TcDriveHelper.GetParamterPerDMPropName(drvTree, _parameters, "MotorTorqueConstant");
            if (itemMotorContinuousCurrent != null && itemMotorEffectiveTorqueConstant != null)
            {
                double? ContinousTorqCurrent = itemMotorContinuousCurrent.TryGetDoubleValueInUnit(WhichValue.SetValue, TcLogic.CurrentCulture, true);
                double? EffectiveTorqConstant = itemMotorEffectiveTorqueConstant.TryGetDoubleValueInUnit(WhichValue.SetValue, TcLogic.CurrentCulture, true);

                if (ContinousTorqCurrent != null && ContinousTorqCurrent.Value > double.Epsilon &&
                    EffectiveTorqConstant != null && EffectiveTorqConstant.Value > double.Epsilon)
                {
                    double configcurrent = ContinousTorqCurrent.Value;
                    if (configuredChannelPeakCurrent.HasValue && configuredChannelPeakCurrent.Value > double.Epsilon)
                    {
                        // Math.Min keeps the smallest of the available limits; a limit that is
                        // missing or not positive is left out instead of forcing the base to zero.
                        configcurrent = Math.Min(configcurrent, configuredChannelPeakCurrent.Value);
                    }
                    if (motorMaxPeakCurrent.HasValue && motorMaxPeakCurrent.Value > double.Epsilon)
                    {
                        configcurrent = Math.Min(configcurrent, motorMaxPeakCurrent.Value);
                    }

                    double appmaxtorgInNm = configcurrent * EffectiveTorqConstant.Value;

                    // Math.Round uses banker's rounding by default, so 750.5 becomes 750 and 751.5
                    // becomes 752. The divisor is positive here because both factors passed the
                    // epsilon test.
                    var maxTorquePermil = (int)Math.Round(dMaxTorquInNm / appmaxtorgInNm * 1000);
                    return maxTorquePermil;
                }
            }

            return null;
        }

        /// <summary>
        /// Inverse of CalculateAppMaxTorqueInPermil with the same current base: usable torque times
        /// permille divided by 1000, e.g. 1 Nm usable and 750 permille give 0.75 Nm. Returns null
        /// under the same missing-value conditions.
        /// </summary>
        protected double? CalculateAppMaxTorqueInNm(IDriveTree drvTree, List<ParaData> _parameters, double dMaxTorquInPermil)
        {
            double? configuredChannelPeakCurrent = null;
            CoEDataItem itemConfiguredChannelPeakCurrent = (CoEDataItem)TcLogic.TcDriveHelper.GetParamterPerDMPropName(drvTree, _parameters, "ConfiguredChannelPeakCurrent");
            if (itemConfiguredChannelPeakCurrent != null)
            {
                configuredChannelPeakCurrent = itemConfiguredChannelPeakCurrent.TryGetDoubleValueInUnit(WhichValue.SetValue, TcLogic.CurrentCulture, true);
            }

            double? motorMaxPeakCurrent = null;
            CoEDataItem itemMotorPeakcurrent = (CoEDataItem)TcLogic.TcDriveHelper.GetParamterPerDMPropName(drvTree, _parameters, "MotorPeakCurrent");
            if (itemMotorPeakcurrent != null)
            {
                motorMaxPeakCurrent = itemMotorPeakcurrent.TryGetDoubleValueInUnit(WhichValue.SetValue, TcLogic.CurrentCulture, true);
            }

            CoEDataItem itemMotorContinuousCurrent = (CoEDataItem)TcLogic.TcDriveHelper.GetParamterPerDMPropName(drvTree, _parameters, "MotorRatedCurrent");
            CoEDataItem itemMotorEffectiveTorqueConstant = (CoEDataItem)TcLogic.TcDriveHelper.GetParamterPerDMPropName(drvTree, _parameters, "MotorTorqueConstant");
            if (itemMotorContinuousCurrent != null && itemMotorEffectiveTorqueConstant != null)
            {
                double? ContinousTorqCurrent = itemMotorContinuousCurrent.TryGetDoubleValueInUnit(WhichValue.SetValue, TcLogic.CurrentCulture, true);
                double? EffectiveTorqConstant = itemMotorEffectiveTorqueConstant.TryGetDoubleValueInUnit(WhichValue.SetValue, TcLogic.CurrentCulture, true);

                if (ContinousTorqCurrent != null && ContinousTorqCurrent.Value > double.Epsilon &&
                    EffectiveTorqConstant != null && EffectiveTorqConstant.Value > double.Epsilon)
                {
                    double configcurrent = ContinousTorqCurrent.Value;
                    if (configuredChannelPeakCurrent.HasValue && configuredChannelPeakCurrent.Value > double.Epsilon)
                    {
                        configcurrent = Math.Min(configcurrent, configuredChannelPeakCurrent.Value);
                    }
                    if (motorMaxPeakCurrent.HasValue && motorMaxPeakCurrent.Value > double.Epsilon)
                    {
                        configcurrent = Math.Min(configcurrent, motorMaxPeakCurrent.Value);
                    }

                    double appmaxtorgInNm = configcurrent * EffectiveTorqConstant.Value * dMaxTorquInPermil / 1000;

                    return appmaxtorgInNm;
                }
            }

            return null;
        }

        /// <summary>
        /// Derives the application maximum torque for a synchronous AC motor model and records it.
        /// The configured channel peak current times the model's torque constant gives a torque.
        /// The smaller of that and the model's peak torque, divided by its RMS torque and
        /// multiplied by 1000, is written to MaxApplicationTorqueForce. It is then ensured as an
        /// init command in the given startup list and copied into calcCoE. The startup list is not
        /// saved here.
        /// </summary>
        protected void SetDeviceSettingPara(IDriveTree drvTree, DMCalcCoE calcCoE, SynchronAcMotorModel motorModel, Startuplist startuplist, List<ParaData> _parameters)
        {
            if (motorModel != null)
            {
                double? rmsTorquesForcesInSI = motorModel.RmsTorqueForce?.ValueInSI;
                double? peakTorquesForcesInSI = motorModel.PeakTorqueForce?.ValueInSI;
                double? configuredChannelPeakCurrent = null;
                CoEDataItem itemConfiguredChannelPeakCurrent = (CoEDataItem)TcLogic.TcDriveHelper.GetParamterPerDMPropName(drvTree, _parameters, "ConfiguredChannelPeakCurrent");
                if (itemConfiguredChannelPeakCurrent != null)
                {
                    double? dTorqueConstInSI = motorModel.TorqueForceConstant?.ValueInSI;
                    double? dChannelpeakcurrentInSI = itemConfiguredChannelPeakCurrent.TryGetDoubleValueInUnit(WhichValue.SetValue, TcLogic.CurrentCulture, true);
                    if (dTorqueConstInSI.HasValue && dChannelpeakcurrentInSI.HasValue)
                    {
                        // The product of current and torque constant is stored in
                        // configuredChannelPeakCurrent, so from here on that variable holds a
                        // torque.
                        configuredChannelPeakCurrent = dChannelpeakcurrentInSI * dTorqueConstInSI;
                    }
                }

                // Set parameter 'application max torque'
                if (configuredChannelPeakCurrent != null && peakTorquesForcesInSI.HasValue && rmsTorquesForcesInSI.HasValue &&
                configuredChannelPeakCurrent > double.Epsilon && peakTorquesForcesInSI > double.Epsilon && rmsTorquesForcesInSI > double.Epsilon)
                {
                    // Example: 10 A times 0.5 Nm/A gives 5 Nm; with peak torque 4 Nm and RMS
                    // torque 2 Nm, 1000 * 4 / 2 = 2000.
                    double appMaxTorqInPrc = 1000 * Math.Min(configuredChannelPeakCurrent.Value, peakTorquesForcesInSI.Value) / rmsTorquesForcesInSI.Value;

                    CoEDataItem itemAppMaxTorqInPrc = (CoEDataItem)TcLogic.TcDriveHelper.GetParamterPerDMPropName(drvTree, _parameters, "MaxApplicationTorqueForce");
                    if (itemAppMaxTorqInPrc != null && !itemAppMaxTorqInPrc.IsReadOnly)
                    {
                        // The value is not rounded before formatting, so a ratio such as 5/3 is
                        // written with all its decimals in the current culture.
                        string strValue = appMaxTorqInPrc.ToString(TcLogic.CurrentCulture);
                        if (itemAppMaxTorqInPrc.SetDisplayValue(WhichValue.SetValue, strValue, TcLogic.CurrentCulture))
                        {
                            var retInitCmd = startuplist.EnsureCoEInitCmd(itemAppMaxTorqInPrc);
                            EthernCATSlaveMailboxCoEInitCmd initCmd = retInitCmd.Item1;
                            // The command is copied into calcCoE whenever EnsureCoEInitCmd
                            // returned one, whatever its create or update status.
                            if (initCmd != null)
                            {
                                EnsureCopiedInitCmdInCalCoE(calcCoE, initCmd);
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region PositionOffset
        /// <summary>
        /// Checks position offset support for feedback 0 only: true when the property name
        /// PositionOffset_NewValue_n plus "0" resolves to an item in a non-empty parameter list.
        /// </summary>
        internal virtual bool IsPositionOffsetSupported(IDriveTree drvTree)
        {
            if (drvTree is DMInverterChannelType && TcLogic.TcDriveHelper != null)
            {
                List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                if (_parameters?.Count > 0)
                {
                    string poffsetValPara = DriveManagerParaNames.PositionOffset_NewValue_n + "0";
                    CoEDataItem itemPosOffsetVal = (CoEDataItem)TcLogic.TcDriveHelper.GetParamterPerDMPropName(drvTree, _parameters, poffsetValPara);
                    return itemPosOffsetVal != null;
                }
            }
            return false;
        }

        /// <summary>
        /// Drive storage is offered whenever a parameter list exists; Encoder is added only when
        /// the feedback 0 memory source item has more than two enum entries. Null when there is no
        /// drive helper or the parameter list is empty.
        /// </summary>
        internal virtual List<PositionOffsetMemorySource> GetPositonOffsetStorageSourceList(IDriveTree drvTree)
        {
            List<PositionOffsetMemorySource> ret = null;
            if (TcLogic.TcDriveHelper != null)
            {
                List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                if (_parameters?.Count > 0)
                {
                    ret = new List<PositionOffsetMemorySource>();
                    string poffsetSrcPara = DriveManagerParaNames.PositionOffset_MemorySource_n + "0";
                    CoEDataItem itemPosMemorySource = (CoEDataItem)TcLogic.TcDriveHelper.GetParamterPerDMPropName(drvTree, _parameters, poffsetSrcPara);
                    if (itemPosMemorySource?.EnumInfos?.Count > 2)
                    {
                        ret.Add(PositionOffsetMemorySource.Drive);
                        ret.Add(PositionOffsetMemorySource.Encoder);
                    }
                    else
                    {
                        ret.Add(PositionOffsetMemorySource.Drive);
                    }
                }
            }
            return ret;
        }

        // return null if not supported, otherwise return isValid VerifyResult
        public virtual async Task<VerifyResult> StorePositionOffset(IDriveTree drvTree, int feedbackId, PositionOffsetMemorySource memorySource, long posOffVal, bool bStore)
        {
            // For Drive storage, writes the value into the feedback's new-value item and returns
            // the download result. For Encoder storage, runs a command sequence on subitems 1, 2,
            // 6 and 5 of the command object's index. Each download runs only while the latest
            // result is valid, and WaitForReady finally checks subitem 5. Missing items give an
            // invalid result naming the product revision; a Drive value that is rejected ends in
            // null.
            if (drvTree is DMInverterChannelType && TcLogic.TcDriveHelper != null)
            {
                bool bNotSupported = false;

                List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                if (memorySource == PositionOffsetMemorySource.Drive)
                {
                    string poffsetValPara = DriveManagerParaNames.PositionOffset_NewValue_n + feedbackId.ToString();
                    CoEDataItem itemPosOffsetVal = (CoEDataItem)TcLogic.TcDriveHelper.GetParamterPerDMPropName(drvTree, _parameters, poffsetValPara);
                    if (itemPosOffsetVal != null)
                    {
                        // With bStore false, 0 is written through the same item.
                        long val = bStore ? posOffVal : 0;
                        if (itemPosOffsetVal.SetDisplayValue(WhichValue.SetValue, val.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture))
                        {
                            return await TcLogic.DownloadParameter(itemPosOffsetVal);
                        }
                    }
                    else
                    {
                        string strFbdNo = feedbackId.ToString();
                        return new VerifyResult() { IsValid = false, ErrMessage = string.Format("'{0}' does not support position offset function for feedback {1}", IDriveTreeHelper.GetRootDMDrive(drvTree)?.ProductRevision, strFbdNo) };
                    }
                }
                else if (memorySource == PositionOffsetMemorySource.Encoder)
                {
                    string cmdPara = DriveManagerParaNames.PositionOffset_Enc_MemoryCommand_n + feedbackId.ToString();
                    CoEDataItem itemPosOffsetCmd = (CoEDataItem)TcLogic.TcDriveHelper.GetParamterPerDMPropName(drvTree, _parameters, cmdPara);
                    if (itemPosOffsetCmd != null)
                    {
                        int index = itemPosOffsetCmd.Index;
                        // The command object found by property name only supplies the index; the
                        // four subitems are then looked up directly, and all four must exist,
                        // otherwise Encoder storage is reported as unsupported.
                        CoEDataItem coeItemPosOffsetCmdReq = LookupCoEDataItem(_parameters, index, 0x1);
                        CoEDataItem coeItemPosOffsetCmdDataLen = LookupCoEDataItem(_parameters, index, 0x2);
                        CoEDataItem coeItemPosOffsetCmdCtrlStatus = LookupCoEDataItem(_parameters, index, 0x5);
                        CoEDataItem coeItemPosOffsetCmdData = LookupCoEDataItem(_parameters, index, 0x6);

                        if (coeItemPosOffsetCmdReq != null && coeItemPosOffsetCmdDataLen != null && coeItemPosOffsetCmdCtrlStatus != null && coeItemPosOffsetCmdData != null)
                        {
                            VerifyResult verifyRet = null;
                            bool isValid = false;

                            // Subitem 1 gets 16 and subitem 2 gets 4 before the data is written;
                            // each step's VerifyResult gates the next.
                            int typeVal = 16;
                            if (coeItemPosOffsetCmdReq.SetDisplayValue(WhichValue.SetValue, typeVal.ToString(), TcLogic.CurrentCulture))
                            {
                                verifyRet = await TcLogic.DownloadParameter(coeItemPosOffsetCmdReq);
                                if (verifyRet != null && verifyRet.IsValid)
                                {
                                    int type32Val = 4;
                                    if (coeItemPosOffsetCmdDataLen.SetDisplayValue(WhichValue.SetValue, type32Val.ToString(), TcLogic.CurrentCulture))
                                    {
                                        verifyRet = await TcLogic.DownloadParameter(coeItemPosOffsetCmdDataLen);
                                    }
                                    if (verifyRet != null && verifyRet.IsValid)
                                    {
                                        isValid = false;
                                        long val = bStore ? posOffVal : 0;
                                        // A byte-array item takes the value as bytes: BitConverter
                                        // gives the 8 bytes of the long, which
                                        // CheckAndConcatByteArr fits to BitSize / 8 bytes, e.g. 4
                                        // bytes for a 32-bit item. The display value is then
                                        // formatted with LCID 1033 (en-US).
                                        if (coeItemPosOffsetCmdData.ValueType == typeof(byte[]))
                                        {
                                            try
                                            {
                                                byte[] b = BitConverter.GetBytes(val);
                                                int byteCount = coeItemPosOffsetCmdData.BitSize / 8;
                                                ParaData.CheckAndConcatByteArr(ref b, byteCount, typeof(byte[]));
                                                coeItemPosOffsetCmdData.SetValue = b;
                                                coeItemPosOffsetCmdData.GetDisplayValue(WhichValue.SetValue, 1033);
                                            }
                                            catch
                                            {
                                            }

                                            isValid = true;
                                        }
                                        else
                                        {
                                            // Other item types take the value as text in the
                                            // current culture.
                                            isValid = coeItemPosOffsetCmdData.SetDisplayValue(WhichValue.SetValue, val.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture);
                                        }
                                        if (isValid)
                                        {
                                            verifyRet = await TcLogic.DownloadParameter(coeItemPosOffsetCmdData);
                                        }
                                        if (verifyRet != null && verifyRet.IsValid)
                                        {
                                            // 1 is written to subitem 5 last, and WaitForReady
                                            // then accepts only 3 from that same subitem.
                                            typeVal = 1;
                                            if (coeItemPosOffsetCmdCtrlStatus.SetDisplayValue(WhichValue.SetValue, typeVal.ToString(), TcLogic.CurrentCulture))
                                            {
                                                verifyRet = await TcLogic.DownloadParameter(coeItemPosOffsetCmdCtrlStatus);
                                            }

                                            if (verifyRet != null && verifyRet.IsValid)
                                            {
                                                // wait for ready
                                                if (!await WaitForReady(coeItemPosOffsetCmdCtrlStatus, 3))
                                                {
                                                    // verifyRet is non-null here, so a failed wait is
                                                    // reported by turning the download's own result
                                                    // invalid, with a message naming the memory source
                                                    // and the drive.
                                                    verifyRet.IsValid = false;
                                                    verifyRet.ErrMessage = string.Format("Failed to store position offset in {0} of {1}", memorySource, IDriveTreeHelper.GetRootDMDrive(drvTree).Name);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // Returns the last step's result, or null when subitem 1 rejected the
                            // value before any download.
                            return verifyRet;
                        }
                        bNotSupported = true;
                    }
                    else
                    {
                        bNotSupported = true;
                    }
                }
                else
                {
                    bNotSupported = true;
                }

                if (bNotSupported)
                {
                    return new VerifyResult() { IsValid = false, ErrMessage = string.Format("'{0}' does not support memory source '{1}'", IDriveTreeHelper.GetRootDMDrive(drvTree)?.ProductRevision, memorySource.ToString()) };
                }
            }

            return null;
        }

        // not calculated value, but stored value
        public virtual async Task<long> GetStoredPositionOffset(IDriveTree drvTree, int feedbackId, PositionOffsetMemorySource memorySource)
        {
            // Uploads the stored offset from the device. Drive reads the PositionOffset_NewValue_n
            // item and Encoder the PositionOffset_Enc_NewValue_n item, both suffixed with
            // feedbackId; the actual value is returned truncated to long. 0 is returned for an
            // unsupported source, a missing item or an unreadable value, so it cannot be told
            // apart from a stored offset of 0.
            if (drvTree is DMInverterChannelType && TcLogic.TcDriveHelper != null)
            {
                List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();

                CoEDataItem itemPosOffset;
                if (memorySource == PositionOffsetMemorySource.Drive)
                {
                    string poffsetValPara = DriveManagerParaNames.PositionOffset_NewValue_n + feedbackId.ToString();
                    // Items here are resolved through TcLogic.GetParamterPerDMPropName rather than
                    // the drive helper, as in the other position offset readers below.
                    itemPosOffset = (CoEDataItem)TcLogic.GetParamterPerDMPropName(drvTree, _parameters, poffsetValPara);
                    if (itemPosOffset != null)
                    {
                        await TcLogic.UploadParameter(itemPosOffset);
                        double? dVal = itemPosOffset.TryGetDoubleValueInUnit(WhichValue.ActValue, TcLogic.CurrentCulture, false);
                        if (dVal != null)
                        {
                            return (long)dVal.Value;
                        }
                    }
                }
                else if (memorySource == PositionOffsetMemorySource.Encoder)
                {
                    string poffsetValPara = DriveManagerParaNames.PositionOffset_Enc_NewValue_n + feedbackId.ToString();
                    itemPosOffset = (CoEDataItem)TcLogic.GetParamterPerDMPropName(drvTree, _parameters, poffsetValPara);
                    if (itemPosOffset != null)
                    {
                        await TcLogic.UploadParameter(itemPosOffset);
                        double? dVal = itemPosOffset.TryGetDoubleValueInUnit(WhichValue.ActValue, TcLogic.CurrentCulture, false);
                        if (dVal != null)
                        {
                            return (long)dVal.Value;
                        }
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Selects where the drive takes its position offset from. With a memory source item,
        /// Encoder writes 1, Drive 2 and any other source 0. The value is recorded in the startup
        /// list, which is saved when the command was created or updated, and then downloaded; the
        /// download result decides. Without that item only Drive can succeed: the new-value item is
        /// uploaded, and true means a value was readable; nothing is written.
        /// </summary>
        public virtual async Task<bool> EnableStoredPositionOffset(IDriveTree drvTree, int feedbackId, PositionOffsetMemorySource memorySource)
        {
            if (drvTree is DMInverterChannelType && TcLogic.TcDriveHelper != null)
            {
                List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();

                string memorySourcePara = DriveManagerParaNames.PositionOffset_MemorySource_n + feedbackId.ToString();
                CoEDataItem coeItemPositionMemorySource = (CoEDataItem)TcLogic.GetParamterPerDMPropName(drvTree, _parameters, memorySourcePara);
                if (coeItemPositionMemorySource == null)
                {
                    // memory source item doesn't exist, but possibly track value drive item exists
                    string poffsetValPara = DriveManagerParaNames.PositionOffset_NewValue_n + feedbackId.ToString();
                    CoEDataItem coeItemPosOffset = (CoEDataItem)TcLogic.GetParamterPerDMPropName(drvTree, _parameters, poffsetValPara);
                    if (coeItemPosOffset != null)
                    {
                        if (memorySource == PositionOffsetMemorySource.Drive)
                        {
                            await TcLogic.UploadParameter(coeItemPosOffset);
                            double? dVal = coeItemPosOffset.TryGetDoubleValueInUnit(WhichValue.ActValue, TcLogic.CurrentCulture, true);
                            return dVal != null;
                        }
                    }
                }
                else // enable memory source
                {
                    int poffSourceType = 0;
                    if (memorySource == PositionOffsetMemorySource.Encoder)
                    {
                        poffSourceType = 1;
                    }
                    else if (memorySource == PositionOffsetMemorySource.Drive)
                    {
                        poffSourceType = 2;
                    }
                    string memorySourceVal = poffSourceType.ToString();
                    if (coeItemPositionMemorySource.SetDisplayValue(WhichValue.SetValue, memorySourceVal, TcLogic.CurrentCulture, true, false))
                    {
                        var retInitCmd = TcLogic.Startuplist.EnsureCoEInitCmd(coeItemPositionMemorySource);
                        if (retInitCmd.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || retInitCmd.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                        {
                            TcLogic.SaveStartuplist();
                        }

                        // The download runs even when the startup list already held this value.
                        VerifyResult retVerify = await TcLogic.DownloadParameter(coeItemPositionMemorySource);
                        return retVerify != null && retVerify.IsValid;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Turns the drive's position offset off. With a memory source item it writes 0, records
        /// that in the startup list and downloads it. Without one it writes 0 to the drive
        /// new-value item and only downloads, leaving the startup list alone. True only when the
        /// download result is valid.
        /// </summary>
        public virtual async Task<bool> DisableStoredPositionOffset(IDriveTree drvTree, int feedbackId)
        {
            if (drvTree is DMInverterChannelType && TcLogic.TcDriveHelper != null)
            {
                List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();

                string memorySourcePara = DriveManagerParaNames.PositionOffset_MemorySource_n + feedbackId.ToString();
                CoEDataItem coeItemPositionMemorySource = (CoEDataItem)TcLogic.GetParamterPerDMPropName(drvTree, _parameters, memorySourcePara);
                if (coeItemPositionMemorySource == null)
                {
                    // memory source item doesn't exist, but possibly track value drive item exists
                    string poffsetValPara = DriveManagerParaNames.PositionOffset_NewValue_n + feedbackId.ToString();
                    CoEDataItem coeItemPosOffset = (CoEDataItem)TcLogic.GetParamterPerDMPropName(drvTree, _parameters, poffsetValPara);
                    if (coeItemPosOffset != null)
                    {
                        if (coeItemPosOffset.SetDisplayValue(WhichValue.SetValue, "0", TcLogic.CurrentCulture))
                        {
                            VerifyResult retVerify = await TcLogic.DownloadParameter(coeItemPosOffset);
                            return retVerify != null && retVerify.IsValid;
                        }
                    }
                }
                else // disable memory source
                {
                    string memorySourceVal = "0";
                    if (coeItemPositionMemorySource.SetDisplayValue(WhichValue.SetValue, memorySourceVal, TcLogic.CurrentCulture, true, false))
                    {
                        var retInitCmd = TcLogic.Startuplist.EnsureCoEInitCmd(coeItemPositionMemorySource);
                        if (retInitCmd.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || retInitCmd.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                        {
                            TcLogic.SaveStartuplist();
                        }

                        VerifyResult retVerify = await TcLogic.DownloadParameter(coeItemPositionMemorySource);
                        return retVerify != null && retVerify.IsValid;
                    }
                }
            }

            return false;
        }

        // can only return applied position offset
        public virtual async Task<Tuple<PositionOffsetMemorySource, long>> GetEnabledPositionOffset(IDriveTree drvTree, int feedbackId)
        {
            // Reports the source the drive actually uses, and its offset, uploaded from the
            // device. Without a memory source item the drive new-value item alone decides. With
            // one, the uploaded source 2 means Drive and 1 means Encoder, the codes
            // EnableStoredPositionOffset writes, and the matching new-value item is uploaded next.
            // (None, 0) is returned for a non-channel drvTree, a missing helper, an unreadable
            // value or any other source code.
            PositionOffsetMemorySource retMemory = PositionOffsetMemorySource.None;
            long retPosOff = 0;
            if (drvTree is DMInverterChannelType && TcLogic.TcDriveHelper != null)
            {
                List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();

                string memorySourcePara = DriveManagerParaNames.PositionOffset_MemorySource_n + feedbackId.ToString();
                CoEDataItem coeItemPositionMemorySource = (CoEDataItem)TcLogic.GetParamterPerDMPropName(drvTree, _parameters, memorySourcePara);
                if (coeItemPositionMemorySource == null)
                {
                    // memory source item doesn't exist, but possibly track value drive item exists
                    string poffsetValPara = DriveManagerParaNames.PositionOffset_NewValue_n + feedbackId.ToString();
                    CoEDataItem coeItemPosOffset = (CoEDataItem)TcLogic.GetParamterPerDMPropName(drvTree, _parameters, poffsetValPara);
                    if (coeItemPosOffset != null)
                    {
                        await TcLogic.UploadParameter(coeItemPosOffset);
                        double? dVal = coeItemPosOffset.TryGetDoubleValueInUnit(WhichValue.ActValue, TcLogic.CurrentCulture, false);
                        if (dVal != null)
                        {
                            // Any readable value counts as Drive here, including 0.
                            retMemory = PositionOffsetMemorySource.Drive;
                            retPosOff = (long)dVal.Value;
                        }
                    }
                }
                else
                {
                    // The source is uploaded first because its actual value, not the offline set
                    // value, is tested.
                    await TcLogic.UploadParameter(coeItemPositionMemorySource);
                    double? dMemorySrcVal = coeItemPositionMemorySource.TryGetDoubleValueInUnit(WhichValue.ActValue, TcLogic.CurrentCulture, false);
                    if (dMemorySrcVal != null)
                    {
                        int nMemorySrcVal = (int)dMemorySrcVal.Value;
                        if (nMemorySrcVal == 2)
                        {
                            CoEDataItem coeItemPosOffset = (CoEDataItem)TcLogic.GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.PositionOffset_NewValue_n + feedbackId.ToString());
                            if (coeItemPosOffset != null)
                            {
                                await TcLogic.UploadParameter(coeItemPosOffset);
                                double? dVal = coeItemPosOffset.TryGetDoubleValueInUnit(WhichValue.ActValue, TcLogic.CurrentCulture, false);
                                if (dVal != null)
                                {
                                    retMemory = PositionOffsetMemorySource.Drive;
                                    retPosOff = (long)dVal.Value;
                                }
                            }
                        }
                        else if (nMemorySrcVal == 1)
                        {
                            CoEDataItem coeItemPosOffset = (CoEDataItem)TcLogic.GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.PositionOffset_Enc_NewValue_n + feedbackId.ToString());
                            if (coeItemPosOffset != null)
                            {
                                await TcLogic.UploadParameter(coeItemPosOffset);
                                double? dVal = coeItemPosOffset.TryGetDoubleValueInUnit(WhichValue.ActValue, TcLogic.CurrentCulture, false);
                                if (dVal != null)
                                {
                                    retMemory = PositionOffsetMemorySource.Encoder;
                                    retPosOff = (long)dVal.Value;
                                }
                            }
                        }
                    }
                }

            }

            return new Tuple<PositionOffsetMemorySource, long>(retMemory, retPosOff);
        }

        // configured source is written into drive
        // return true: drive is configured posoff or not supported, return false: do nothing -> plc configured posoff
        public virtual bool GetConfiguredPositionOffset(IDriveTree drvTree, int feedbackId, out PositionOffsetMemorySource configuredMemorySource)
        {
            // Reads the memory source offline from its set value, with no upload. Drive is
            // reported when only the drive new-value item exists or the source is 2, and Encoder
            // when it is 1. False with None covers every other case, including a non-channel
            // drvTree, a missing helper, a source of 0 and an unreadable value.
            configuredMemorySource = PositionOffsetMemorySource.None;
            if (drvTree is DMInverterChannelType && TcLogic.TcDriveHelper != null)
            {
                List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                string memorySourcePara = DriveManagerParaNames.PositionOffset_MemorySource_n + feedbackId.ToString();
                CoEDataItem coeItemPositionMemorySource = (CoEDataItem)TcLogic.GetParamterPerDMPropName(drvTree, _parameters, memorySourcePara);
                if (coeItemPositionMemorySource == null)
                {
                    // memory source item doesn't exist, but possibly track value drive item exists
                    string poffsetValPara = DriveManagerParaNames.PositionOffset_NewValue_n + feedbackId.ToString();
                    CoEDataItem coeItemPosOffset = (CoEDataItem)TcLogic.GetParamterPerDMPropName(drvTree, _parameters, poffsetValPara);
                    if (coeItemPosOffset != null)
                    {
                        configuredMemorySource = PositionOffsetMemorySource.Drive;
                        return true; 
                    }
                }
                else
                {
                    var posoffSrcOff = coeItemPositionMemorySource.TryGetDoubleValueInUnit(WhichValue.SetValue, TcLogic.CurrentCulture, false);
                    if (posoffSrcOff != null)
                    {
                        int nMemorySrcVal = (int)posoffSrcOff.Value;
                        if (nMemorySrcVal == 2)
                        {
                            configuredMemorySource = PositionOffsetMemorySource.Drive;
                            return true;
                        }
                        else if (nMemorySrcVal == 1)
                        {
                            configuredMemorySource = PositionOffsetMemorySource.Encoder;
                            return true; 
                        }
                        
                    }
                }

            }

            return false;
        }

        /// <summary>
        /// Polls a status item on the device until it holds something other than 2, then reports
        /// whether that value is one of readyWords. An upload error returns false at once. Each 2
        /// extends the loop by one pass with a 500 ms pause; after 30 s a timeout is logged as
        /// information and false returned. Example with readyWords {3}: the values 2, 2, 3 give two
        /// pauses and true, and a single 4 gives false without waiting.
        /// </summary>
        internal async Task<bool> WaitForReady(CoEDataItem coeItemDSLAccessStatus, params int[] readyWords)
        {
            bool ret = false;

            if (coeItemDSLAccessStatus != null)
            {
                DateTime dt = DateTime.Now;
                int nTimeOutSeconds = 30;
                int nRetries = 1; // Warm Restart state will be detected on each second
                int retries = 0;
                // The loop runs while retries < nRetries, and the two start one apart, so only a
                // value of 2, which raises nRetries, buys another pass.
                while (retries < nRetries)
                {
                    if (DateTime.Now.Subtract(dt).TotalSeconds > nTimeOutSeconds)
                    {
                        WriteReport($"Waiting for '{string.Join(", ", readyWords)}' from '{coeItemDSLAccessStatus.GetObjectIndexString()}' has a timeout of {nTimeOutSeconds} s.", ReportType.Information, null, false);
                        return false;
                    }

                    long nErrCode = await TcLogic.UploadParameter(coeItemDSLAccessStatus);
                    if (nErrCode == 0)
                    {
                        var val = coeItemDSLAccessStatus.TryGetDoubleValueInUnit(WhichValue.ActValue, TcLogic.CurrentCulture, true);
                        // An upload that succeeds but yields no value ends the loop without
                        // raising nRetries, so the method returns false.
                        if (val != null)
                        {
                            //Warm Restart
                            if ((int)val.Value == 2)
                            {
                                nRetries++;
                            }
                            else
                                return readyWords.Contains(Convert.ToInt32(val));
                        }
                    }
                    else
                    {
                        return false;
                    }
                    if (nRetries > 1)
                    {
                        // The pause runs only once a 2 has been seen.
                        await Task.Delay(500);
                    }
                    retries++;
                }
            }

            return ret;
        }

        #endregion

        #region PositionResolution
        /// <summary>
        /// Applies a selected position resolution for feedback 1 in one of two ways. With axis
        /// builder support, the cached axis input gets the new numerator and bit split, and
        /// ConfigureAxisMain writes the results. Otherwise the single-turn and multi-turn bit
        /// parameters are written directly and saved in the startup list. Returns an invalid result
        /// when modulo is on and the selection is not the largest supported resolution, a valid or
        /// axis result on success, and null when nothing was applied or an exception was swallowed.
        /// </summary>
        public virtual VerifyResult TrySetPositionResolution(IDriveTree drvTree, double selPosResolution)
        {
            try
            {
                if (drvTree is DMInverterChannelType && TcLogic.TcDriveHelper != null)
                {
                    List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();

                    if (TcLogic.TcDriveHelper.IsAxisBuilderVisibleSupported)
                    {
                        UpdateAxisMainInput(drvTree, 0, _parameters);
                        EL7ServoAxisMainInput axisMainInput = GetAxisMainInput(drvTree, 0, _parameters) as EL7ServoAxisMainInput;
                        if (axisMainInput != null)
                        {
                            // With modulo active only the largest key of SupportedDrvPosResos is
                            // accepted, e.g. if 2^16 and 2^20 are supported only 1048576 passes.
                            if (axisMainInput.DrvModulo.IsModuloOn && selPosResolution != axisMainInput.SupportedDrvPosResos.Keys.Max())
                            {
                                return new VerifyResult() { IsValid = false, ErrMessage = Strings.Position_resolution_can_not_be };
                            }
                            else if (EL7ServoAxisMainBuilder.Verify(axisMainInput).IsValid)
                            {
                                if (axisMainInput.CurPosResoFb1 != null)
                                {
                                    axisMainInput.CurPosResoFb1.Numerator = selPosResolution;

                                    long base2pow = 0;
                                    long power2pow = 0;
                                    // The bit split always sums to 32: if
                                    // GetPositionResolutionBaseAndPow reports a power of 20 for
                                    // 1048576, single-turn becomes 20 and multi-turn 12. When it
                                    // reports false the bit counts keep their old values, but the
                                    // numerator has already changed.
                                    if (GetPositionResolutionBaseAndPow((long)selPosResolution, ref base2pow, ref power2pow))
                                    {
                                        axisMainInput.CurFb1SingleturnBits = (int)power2pow;
                                        axisMainInput.CurFb1MultiturnBits = 32 - (int)power2pow;
                                    }
                                }
                                // shouldUpdateInputFirst is false so the values just set on the
                                // cached input are not overwritten by UpdateAxisMainInput before
                                // the builder runs. A failed verification inside ConfigureAxisMain
                                // makes it return null.
                                return ConfigureAxisMain(drvTree, 0, _parameters, AxisMainBuilderCause.PositionResolution_Changed, false);
                            }
                        }
                    }
                    else
                    {
                        CoEDataItem para1 = (CoEDataItem)TcLogic.TcDriveHelper.GetParamterPerDMPropName(drvTree, _parameters, "Feedback1_SingleTurnBits");
                        if (para1 != null)
                        {
                            CoEDataItem para2 = (CoEDataItem)TcLogic.TcDriveHelper.GetParamterPerDMPropName(drvTree, _parameters, "Feedback1_MutiTurnBits");
                            if (para2 != null)
                            {
                                long base2pow = 0;
                                long power2pow = 0;
                                if (GetPositionResolutionBaseAndPow((long)selPosResolution, ref base2pow, ref power2pow))
                                {
                                    int nSingleTurnResoInBits = (int)power2pow;
                                    int nMultiTurnResoInBits = 32 - (int)power2pow;

                                    // write back new reso-settings to startup list
                                    int changedCounter = 0;
                                    if (para1.SetDisplayValue(WhichValue.SetValue, nSingleTurnResoInBits.ToString(), TcLogic.CurrentCulture, true, false))
                                    {
                                        var retInitCmdPara1 = TcLogic.Startuplist.EnsureCoEInitCmd(para1);
                                        if (retInitCmdPara1.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || retInitCmdPara1.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                                        {
                                            changedCounter++;
                                        }
                                    }

                                    if (para2.SetDisplayValue(WhichValue.SetValue, nMultiTurnResoInBits.ToString(), TcLogic.CurrentCulture, true, false))
                                    {
                                        var retInitCmdPara2 = TcLogic.Startuplist.EnsureCoEInitCmd(para2);
                                        if (retInitCmdPara2.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || retInitCmdPara2.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                                        {
                                            changedCounter++;
                                        }
                                    }

                                    // The startup list is saved, and success reported, only when
                                    // at least one of the two commands was created or updated;
                                    // otherwise the method ends with null.
                                    if (changedCounter > 0)
                                    {
                                        TcLogic.SaveStartuplist();
                                        return new VerifyResult() { IsValid = true };
                                    }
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
        /// ModuloValue Application Settings
        /// </summary>
        public virtual double GetApplicationModuloValue(IDriveTree drvTree, double drvModuloValueInInc)
        {
            // Converts a drive modulo value in increments into application units: one increment
            // equals FeedConstant divided by Numerator / Denominator of the feedback 1 resolution.
            // Example: feed constant 10, numerator 1048576, denominator 1 and 524288 increments
            // give 5. Returns 0 when modulo storage is disabled, verification fails, no load is
            // attached, or an exception occurs, e.g. when drvTree is not a channel and the axis
            // input is null.
            try
            {
                DMInverterChannelType drvChannel = drvTree as DMInverterChannelType;
                List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();

                UpdateAxisMainInput(drvChannel, 0, _parameters);
                EL7ServoAxisMainInput axisMainInput = GetAxisMainInput(drvChannel, 0, _parameters) as EL7ServoAxisMainInput;
                if (axisMainInput.DrvModulo.ModuloDataStorage != DriveModuloDataStorageMode.Disabled)
                {
                    AxisMainVerifyResult axisMainRet = EL7ServoAxisMainBuilder.Verify(axisMainInput);
                    if (axisMainRet != null && axisMainRet.IsValid && axisMainInput.Load != null)
                    {
                        double dnOneTurnDrive = axisMainInput.Load.FeedConstant / (axisMainInput.CurPosResoFb1.Numerator / (axisMainInput.CurPosResoFb1.Denominator));

                        var drvModuloValueInRat = drvModuloValueInInc * dnOneTurnDrive;

                        return  drvModuloValueInRat;
                    }
                }
            }
            catch
            {
            }
            return 0;
        }

        /// <summary>
        /// ModuloValue Application Settings
        /// </summary>
        public virtual VerifyResult SetApplicationModuloValue(IDriveTree drvTree, double ncModuloValue)
        {
            // Inverse of GetApplicationModuloValue: the NC modulo value is divided by the same
            // per-increment factor, e.g. 5 / (10 / 1048576) gives 524288, and stored as the
            // drive-manager Modulo_Value parameter. Returns that call's result on success;
            // otherwise the verification result, which may be invalid, or null, including after
            // any swallowed exception.
            AxisMainVerifyResult verifyRet = null;
            try
            {
                if (drvTree != null && drvTree is DMInverterChannelType)
                {
                    DMInverterChannelType drvChannel = drvTree as DMInverterChannelType;
                    List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();

                    UpdateAxisMainInput(drvChannel, 0, _parameters);
                    EL7ServoAxisMainInput axisMainInput = GetAxisMainInput(drvChannel, 0, _parameters) as EL7ServoAxisMainInput;

                    if (axisMainInput.DrvModulo.ModuloDataStorage != DriveModuloDataStorageMode.Disabled)
                    {
                        verifyRet = EL7ServoAxisMainBuilder.Verify(axisMainInput);
                        if (verifyRet != null && verifyRet.IsValid && axisMainInput.Load != null)
                        {
                            double dnOneTurnDrive = axisMainInput.Load.FeedConstant / (axisMainInput.CurPosResoFb1.Numerator / (axisMainInput.CurPosResoFb1.Denominator));
                            double dAppliedModuloValue = ncModuloValue / dnOneTurnDrive;

                            return TcLogic.TcDriveHelper.TrySetDriveManagerParameter(drvTree, axisMainInput.DrvModulo, DriveManagerParaNames.Modulo_Value, dAppliedModuloValue);
                        }
                    }
                }
            }
            catch
            {
            }
            return verifyRet;
        }

        /// <summary>
        /// Returns the cached axis input for the channel, creating and caching an empty one on
        /// first use, and refreshes IsDrvConsiderEncOffset from the drive helper on every call.
        /// Null when drvTree is not a channel, the helper is missing or an exception is swallowed.
        /// </summary>
        public virtual AxisMainInput GetAxisMainInput(IDriveTree drvTree, int nBlock, List<ParaData> _parameters)
        {
            try
            {
                if (drvTree is DMInverterChannelType && TcLogic.TcDriveHelper != null)
                {
                    DMInverterChannelType drvChannel = drvTree as DMInverterChannelType;

                    // Create or update axis main input data
                    EL7ServoAxisMainInput axisMainInput = null;
                    dicChnELM72xxAxisMainInput.TryGetValue(drvChannel.ChnId, out axisMainInput);
                    if (axisMainInput == null)
                    {
                        axisMainInput = new EL7ServoAxisMainInput();
                        dicChnELM72xxAxisMainInput.Add(drvChannel.ChnId, axisMainInput);
                    }

                    axisMainInput.IsDrvConsiderEncOffset = TcLogic.TcDriveHelper.IsElectricCylinderAAxxSupported(drvTree);

                    return axisMainInput;
                }
            }
            catch (Exception err)
            {
            }
            return null;
        }

        #endregion

        #region Axis Builder

        /// <summary>
        /// Refreshes the cached axis input from the channel model in a fixed order: work block
        /// (motor, feedbacks, load) when the block index exists, then the channel's modulo
        /// settings, then the feedback 1 resolution from parameters. An out-of-range nBlock passes
        /// a null block, which UpdateAxisMainInputWithWorkBlock ignores.
        /// </summary>
        public virtual void UpdateAxisMainInput(IDriveTree drvTree, int nBlock, List<ParaData> _parameters)
        {
            if (drvTree is DMInverterChannelType)
            {
                DMInverterChannelType drvChannel = drvTree as DMInverterChannelType;
                EL7ServoAxisMainInput axisMainInput = (EL7ServoAxisMainInput)GetAxisMainInput(drvChannel, nBlock, _parameters);
                if (axisMainInput != null && drvChannel != null)
                {
                    DMInverterChannelTypeBlock workBlock = drvChannel.Block != null && drvChannel.Block.Count > nBlock ? drvChannel.Block[nBlock] : null;
                    UpdateAxisMainInputWithWorkBlock(axisMainInput, workBlock);

                    // attach DM modulo config here
                    axisMainInput.DrvModulo = drvChannel.Modulo;

                    // attach DM parameters
                    UpdateELM72xxAxisMainInputWithParameters(axisMainInput, _parameters, drvChannel);
                }
            }
        }

        /// <summary>
        /// Copies motor, feedback and load data of a work block into the axis input. The motor
        /// model comes from the first database present in the order synchronous AC, asynchronous
        /// AC, BLDC, rotary stepper, and the encoder position offset is read only for synchronous
        /// AC motors. Feedback 1 is the first feedback used for commutation and feedback 2 the
        /// first with use Feedback2, each null when absent. A null input or block changes nothing.
        /// </summary>
        public virtual void UpdateAxisMainInputWithWorkBlock(AxisMainInput axisMainInput, DMInverterChannelTypeBlock workBlock)
        {
            if (axisMainInput != null && workBlock != null)
            {
                #region Attach DM Motor here
                // Without a motor, the previous MotorModel and EncPosOff stay on the cached input.
                if (workBlock.Motor != null)
                {
                    if (workBlock.Motor.SynchronAcMotorDatabase != null)
                    {
                        axisMainInput.MotorModel = workBlock.Motor.SynchronAcMotorDatabase;
                        var dsPara = workBlock.Motor.DatabaseParameters.FirstOrDefault(p => p.Name == DataNameType.EncPosOff);
                        if (dsPara != null && dsPara.Data != null)
                        {
                            axisMainInput.EncPosOff = UnitUtil.CreateMDDouble(dsPara.Data);
                        }
                    }
                    else if (workBlock.Motor.AsynchronAcMotorDatabase != null)
                    {
                        axisMainInput.MotorModel = workBlock.Motor.AsynchronAcMotorDatabase;
                    }
                    else if (workBlock.Motor.BLDCMotorDatabase != null)
                    {
                        axisMainInput.MotorModel = workBlock.Motor.BLDCMotorDatabase;
                    }
                    else if (workBlock.Motor.RotaryStepperMotorDatabase != null)
                    {
                        axisMainInput.MotorModel = workBlock.Motor.RotaryStepperMotorDatabase;
                    }
                }
                axisMainInput.DMFeedback1 = (workBlock.Feedback != null && workBlock.Feedback.Count > 0) ? workBlock.Feedback.FirstOrDefault(f => f.FeedbackUse == FeedbackTypeFeedbackUse.Commutation) : null;
                #endregion

                #region Attach DM data
                // attach DM load 
                axisMainInput.Load = workBlock.Load;
                // attach DM feedback2
                axisMainInput.DMFeedback2 = (workBlock.Feedback != null && workBlock.Feedback.Count > 0) ? workBlock.Feedback.FirstOrDefault(f => f.FeedbackUse == FeedbackTypeFeedbackUse.Feedback2) : null;
                #endregion

            }
        }

        /// <summary>
        /// Sets the feedback 1 bit counts and resolution from the parameters. The resolution
        /// becomes 2^singleturnBits over 1, e.g. 18 bits give 262144 increments per turn.
        /// DefaultRotaryPosReso is assigned the same ScalingFactor, and SupportedDrvPosResos is
        /// refreshed from the drive helper. If only one count is readable, the other takes its
        /// default of 20 or 12; if neither is, nothing changes.
        /// </summary>
        void UpdateELM72xxAxisMainInputWithParameters(EL7ServoAxisMainInput elm72xxAxisMainInput, List<ParaData> _parameters, DMInverterChannelType drvChannel)
        {
            if (elm72xxAxisMainInput != null && elm72xxAxisMainInput as EL7ServoAxisMainInput != null)
            {
                double multiturnResoInc = (long)Math.Pow(2, 20);
                double multiturnResoRat = 1;
                int singleTurnBits = 20;
                int multiTurnBits = 12;
                if (GetFeedbackSingleAndMutiTurnBits(drvChannel, ref singleTurnBits, ref multiTurnBits))
                {
                    elm72xxAxisMainInput.CurFb1SingleturnBits = singleTurnBits;
                    elm72xxAxisMainInput.CurFb1MultiturnBits = multiTurnBits;

                    // total multiturn value
                    multiturnResoInc = Math.Pow(2, (long)singleTurnBits);
                    if (elm72xxAxisMainInput.CurPosResoFb1 == null)
                    {
                        elm72xxAxisMainInput.CurPosResoFb1 = new ScalingFactor();
                    }

                    elm72xxAxisMainInput.CurPosResoFb1.Numerator = multiturnResoInc;
                    elm72xxAxisMainInput.CurPosResoFb1.Denominator = multiturnResoRat;

                    elm72xxAxisMainInput.SupportedDrvPosResos = TcLogic.TcDriveHelper.GetSupportedPositionResolutionsDic(drvChannel);
                    elm72xxAxisMainInput.DefaultRotaryPosReso = elm72xxAxisMainInput.CurPosResoFb1;
                }
            }
        }

        /// <summary>
        /// Reads the single-turn and multi-turn bit counts of feedback 1 from set values in a
        /// freshly fetched parameter list. Each ref argument is overwritten only when its value is
        /// readable, and the multi-turn item is looked for only when the single-turn item exists.
        /// True when at least one count was read.
        /// </summary>
        protected bool GetFeedbackSingleAndMutiTurnBits(IDriveTree drvTree, ref int nSingleturnBits, ref int nMultiturnBits)
        {
            bool ret = false;
            if (drvTree is DMInverterChannelType && TcLogic.TcDriveHelper != null)
            {
                DMInverterChannelType drvChannel = drvTree as DMInverterChannelType;

                List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                CoEDataItem coeData1 = (CoEDataItem)TcLogic.TcDriveHelper.GetParamterPerDMPropName(drvTree, _parameters, "Feedback1_SingleTurnBits");
                if (coeData1 != null)
                {
                    int nCount = 0;
                    var val1 = coeData1.TryGetDoubleValueInUnit(WhichValue.SetValue, TcLogic.CurrentCulture, true);
                    if (val1 != null)
                    {
                        nSingleturnBits = (int)val1.Value;
                        nCount++;
                    }
                    CoEDataItem coeData2 = (CoEDataItem)TcLogic.TcDriveHelper.GetParamterPerDMPropName(drvTree, _parameters, "Feedback1_MutiTurnBits");
                    if (coeData2 != null)
                    {
                        var val2 = coeData2.TryGetDoubleValueInUnit(WhichValue.SetValue, TcLogic.CurrentCulture, true);
                        if (val2 != null)
                        {
                            nMultiturnBits = (int)val2.Value;
                            nCount++;
                        }
                    }
                    ret = nCount > 0;
                }
            }
            return ret;
        }

        /// <summary>
        /// Builds the axis result only for an EL7ServoAxisMainInput; other or null inputs give
        /// null.
        /// </summary>
        public virtual AxisMainResult GetAxisMainResult(AxisMainInput axisMainInput)
        {
            if (axisMainInput != null && axisMainInput is EL7ServoAxisMainInput)
            {
                EL7ServoAxisMainInput elm72xxAxisMainInput = (EL7ServoAxisMainInput)axisMainInput;
                return EL7ServoAxisMainBuilder.GetResult(elm72xxAxisMainInput);
            }
            return null;
        }

        /// <summary>
        /// Lists up to four parameters the axis builder result would set: the single-turn and
        /// multi-turn bits when DrvPosResoFb1 is present, and the two gear ratio parts when
        /// DrvGearRatioFb1 is present. Parameters that are missing or read-only are left out, so
        /// the list can be empty. Null when the tree or result type does not match or an exception
        /// is swallowed.
        /// </summary>
        public virtual List<AxisMainResultPreviewItem> GetAxisMainResultPreviewItems(IDriveTree drvTree, AxisMainResult axisMainRet, List<ParaData> _parameters)
        {
            try
            {
                List<AxisMainResultPreviewItem> retList = null;
                if (drvTree is DMInverterChannelType)
                {
                    DMInverterChannelType drvChannel = drvTree as DMInverterChannelType;

                    if (axisMainRet != null && axisMainRet is EL7ServoAxisMainResult)
                    {
                        EL7ServoAxisMainResult elm72xxAxisMainRet = (EL7ServoAxisMainResult)axisMainRet;

                        retList = new List<AxisMainResultPreviewItem>();
                        if (elm72xxAxisMainRet.DrvPosResoFb1 != null)
                        {
                            // Values are cast to ulong to match NewAxisMainResultItem's parameter
                            // type.
                            var item = NewAxisMainResultItem(drvChannel, "DrvPosResoSingleturnBits", null, _parameters, "Feedback1_SingleTurnBits", (ulong)elm72xxAxisMainRet.DrvPosResoSingleturnBits);
                            if (item != null)
                            {
                                retList.Add(item);
                            }
                            item = NewAxisMainResultItem(drvChannel, "DrvPosResoMultiturnBits", null, _parameters, "Feedback1_MutiTurnBits", (ulong)elm72xxAxisMainRet.DrvPosResoMultiturnBits);
                            if (item != null)
                            {
                                retList.Add(item);
                            }
                        }
                        if (elm72xxAxisMainRet.DrvGearRatioFb1 != null)
                        {
                            var item = NewAxisMainResultItem(drvChannel, "DrvGearRatioFb1", "Rm", _parameters, "AxisMain_DrvGearRatioFb1_Rm", (ulong)elm72xxAxisMainRet.DrvGearRatioFb1.Rm);
                            if (item != null)
                            {
                                retList.Add(item);
                            }
                            item = NewAxisMainResultItem(drvChannel, "DrvGearRatioFb1", "Rg", _parameters, "AxisMain_DrvGearRatioFb1_Rg", (ulong)elm72xxAxisMainRet.DrvGearRatioFb1.Rg);
                            if (item != null)
                            {
                                retList.Add(item);
                            }
                        }

                        return retList;
                    }
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Describes one pending parameter change: the current set value, the new value, their enum
        /// texts in the current culture, and CanSet. CanSet is true when there is no current value
        /// or the current value, truncated to ulong, differs; e.g. current 20 and new 18 give true,
        /// current 18 gives false. Null when the parameter is missing or read-only.
        /// </summary>
        AxisMainResultPreviewItem NewAxisMainResultItem(IDriveTree drvTree, string name, string subName, List<ParaData> _parameters, string propName, ulong nValue)
        {
            if (drvTree is DMInverterChannelType)
            {
                DMInverterChannelType drvChannel = drvTree as DMInverterChannelType;

                CoEDataItem coeData = (CoEDataItem)TcLogic.TcDriveHelper.GetParamterPerDMPropName(drvChannel, _parameters, propName);
                if (coeData != null && !coeData.IsReadOnly)
                {
                    Type nValueType = nValue.GetType();

                    double? oldvalue = coeData.TryGetDoubleValueInUnit(WhichValue.SetValue, TcLogic.CurrentCulture, false);
                    bool bCanConfigureDrive = oldvalue == null || (oldvalue != null && (ulong)oldvalue.Value != nValue);
                    // Enum texts are found by comparing enum numbers with the truncated values; no
                    // match leaves the text null.
                    EnumInfoType einfo = oldvalue != null ? coeData.EnumInfos.FirstOrDefault(e => e.Enum == (long)oldvalue.Value) : null;
                    EnumInfoType einfo2 = coeData.EnumInfos.FirstOrDefault(e => e.Enum == (long)nValue);

                    AxisMainResultPreviewItem item = new AxisMainResultPreviewItem()
                    {
                        Name = name,
                        SubItemName = subName,
                        Para = coeData,
                        CurrentValue = oldvalue != null ? (ulong?)oldvalue.Value : null,
                        CurrentValueEnumText = einfo != null ? Extra.GetCultureName(einfo.Text, TcLogic.CurrentCulture.LCID) : null,
                        NewValue = nValue,
                        NewValueEnumText = einfo2 != null ? Extra.GetCultureName(einfo2.Text, TcLogic.CurrentCulture.LCID) : null,
                        CanSet = bCanConfigureDrive
                    };

                    if (nValueType == typeof(double))
                    {
                        item.CurrentValue = oldvalue != null ? (double?)oldvalue.Value : null;
                    }
                    else
                    {
                        item.CurrentValue = oldvalue != null ? (ulong?)oldvalue.Value : null;
                    }
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Verifies only EL7ServoAxisMainInput instances; any other input gives null.
        /// </summary>
        public virtual AxisMainVerifyResult VerifyAxisMain(AxisMainInput axisMainInput)
        {
            if (axisMainInput as EL7ServoAxisMainInput != null)
            {
                EL7ServoAxisMainInput elm72xxAxisMainInput = (EL7ServoAxisMainInput)axisMainInput;
                return EL7ServoAxisMainBuilder.Verify(elm72xxAxisMainInput);
            }
            return null;
        }

        /// <summary>
        /// Refreshes the cached input for the channel and verifies it. Only block 0 is handled;
        /// another block, another tree type or an exception gives null.
        /// </summary>
        public virtual AxisMainVerifyResult VerifyAxisMain(IDriveTree drvTree, int nBlock, List<ParaData> _parameters)
        {
            try
            {
                if (drvTree is DMInverterChannelType && nBlock == 0)
                {
                    DMInverterChannelType drvChannel = drvTree as DMInverterChannelType;
                    DMInverterChannelTypeBlock workBlock = drvChannel.Block[nBlock];
                    int nChannel = drvChannel.ChnId;

                    UpdateAxisMainInput(drvChannel, nBlock, _parameters);
                    return EL7ServoAxisMainBuilder.Verify((EL7ServoAxisMainInput)GetAxisMainInput(drvChannel, nBlock, _parameters));
                }
            }
            catch (Exception err)
            {
            }
            return null;
        }

        /// <summary>
        /// Verifies the cached axis input and, when valid, writes every settable preview item as a
        /// set value and startup init command, saving the startup list once if any command was
        /// created or updated. Returns the valid verification result whenever a builder result
        /// exists, even if nothing changed. Null when verification fails, no result is built, or an
        /// exception occurs, which is logged as error.
        /// </summary>
        public virtual AxisMainVerifyResult ConfigureAxisMain(IDriveTree drvTree, int nBlock, List<ParaData> _parameters, AxisMainBuilderCause axisMainBuilderCause, bool shouldUpdateInputFirst)
        {
            try
            {
                if (drvTree is DMInverterChannelType)
                {
                    DMInverterChannelType drvChannel = drvTree as DMInverterChannelType;

                    // Callers that already edited the cached input pass false so their edits
                    // survive.
                    if (shouldUpdateInputFirst)
                    {
                        UpdateAxisMainInput(drvChannel, nBlock, _parameters);
                    }
                    EL7ServoAxisMainInput elm72xxAxisMainInput = (EL7ServoAxisMainInput)GetAxisMainInput(drvChannel, nBlock, _parameters);
                    AxisMainVerifyResult axisMainRet = EL7ServoAxisMainBuilder.Verify(elm72xxAxisMainInput);

                    if (axisMainRet.IsValid)
                    {
                        int nChangeCount = 0;
                        AxisMainResult result = EL7ServoAxisMainBuilder.GetResult(elm72xxAxisMainInput);
                        if (result != null)
                        {
                            var results = GetAxisMainResultPreviewItems(drvChannel, result, _parameters);
                            if (results != null && results.Count > 0)
                            {
                                foreach (var r in results)
                                {
                                    if (r.CanSet && r.Para is CoEDataItem)
                                    {
                                        CoEDataItem coeData = r.Para as CoEDataItem;

                                        // The new value goes through its display form in the
                                        // current culture, the same culture SetDisplayValue parses
                                        // with.
                                        string dispNewVal = r.GetDisplayNewValue(TcLogic.CurrentCulture);
                                        if (coeData.SetDisplayValue(WhichValue.SetValue, dispNewVal, TcLogic.CurrentCulture, true, false))
                                        {
                                            var ret = TcLogic.Startuplist.EnsureCoEInitCmd(coeData);
                                            if (ret.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || ret.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                                            {
                                                nChangeCount++;
                                            }
                                        }
                                    }
                                }

                                if (nChangeCount > 0)
                                {
                                    TcLogic.SaveStartuplist();
                                }
                            }

                            return axisMainRet;
                        }
                    }
                }
            }
            catch (Exception err)
            {
                WriteReport(err.ToString(), ReportType.Error, null, false);
            }

            return null;
        }

        #endregion

        #region IO-Link - Motor brake forcing

        /// <summary>
        /// True when the AxisMain_ForceMotorBrake item belongs to a top parameter that has a
        /// subitem with subindex 2, the subitem ForceMotorBrake writes for lock or unlock.
        /// </summary>
        public bool IsForceLockAvailible(IDriveTree drvTree)
        {
            if (drvTree is DMInverterChannelType)
            {
                DMInverterChannelType drvChannel = drvTree as DMInverterChannelType;
                List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                CoEDataItem coeData = (CoEDataItem)TcLogic.TcDriveHelper?.GetParamterPerDMPropName(drvTree, _parameters, "AxisMain_ForceMotorBrake");
                if (coeData != null)
                {
                    // is item include sub-index 2
                    return (CoEDataItem)coeData.GetTopPara().Items.FirstOrDefault(p => (p as CoEDataItem).SubIndex == 2) != null;
                }
            }
            return false;
        }

        /// <summary>
        /// Sets the brake override. Automatic writes false to the override item and downloads it.
        /// ForceLock and ForceUnlock enable the override; when subindex 2 exists, the lock state (1
        /// to lock, 0 to unlock) is downloaded first and the override second, the latter only if
        /// the first download was valid. Without subindex 2, ForceLock fails with a message and
        /// ForceUnlock only enables the override. Null when the override item is missing or
        /// read-only, or for any other enum value.
        /// </summary>
        public virtual async Task<VerifyResult> ForceMotorBrake(IDriveTree drvTree, int nBlock, MotorBrakeForceControlEnum motorBrakeForceEnum)
        {
            VerifyResult verifyRet = null;
            if (drvTree is DMInverterChannelType)
            {
                DMInverterChannelType drvChannel = drvTree as DMInverterChannelType;
                List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                CoEDataItem coeDataItemEnableManualOverride = (CoEDataItem)TcLogic.TcDriveHelper?.GetParamterPerDMPropName(drvTree, _parameters, "AxisMain_ForceMotorBrake");
                if (coeDataItemEnableManualOverride != null && !coeDataItemEnableManualOverride.IsReadOnly)
                {
                    bool bEnableManual = false;
                    int nValue = 0;
                    if (motorBrakeForceEnum == MotorBrakeForceControlEnum.Automatic)
                    {
                        bEnableManual = false;

                        if (coeDataItemEnableManualOverride.SetDisplayValue(WhichValue.SetValue, bEnableManual.ToString(), TcLogic.CurrentCulture, false, true))
                        {
                            verifyRet = await TcLogic.DownloadParameter(coeDataItemEnableManualOverride);
                        }
                    }
                    else if (motorBrakeForceEnum == MotorBrakeForceControlEnum.ForceLock || motorBrakeForceEnum == MotorBrakeForceControlEnum.ForceUnlock)
                    {
                        bEnableManual = true;

                        nValue = (motorBrakeForceEnum == MotorBrakeForceControlEnum.ForceLock) ? 1 : 0;
                        CoEDataItem coeDataItemManualBrakeState = (CoEDataItem)coeDataItemEnableManualOverride.GetTopPara().Items.FirstOrDefault(p => (p as CoEDataItem).SubIndex == 2);
                        if (coeDataItemManualBrakeState == null)
                        {
                            if (motorBrakeForceEnum == MotorBrakeForceControlEnum.ForceLock)
                            {
                                verifyRet = new VerifyResult() { IsValid = false, ErrMessage = "This drive does not support to force lock the motor brake" };
                            }
                            else if (motorBrakeForceEnum == MotorBrakeForceControlEnum.ForceUnlock)
                            {
                                coeDataItemEnableManualOverride.SetDisplayValue(WhichValue.SetValue, bEnableManual.ToString(), TcLogic.CurrentCulture, false, true);

                                verifyRet = await TcLogic.DownloadParameter(coeDataItemEnableManualOverride);
                            }
                        }
                        else
                        {
                            // Both values are staged offline before any download, so a failed
                            // state download leaves the enable value set offline but not sent.
                            bool setLockState = coeDataItemManualBrakeState.SetDisplayValue(WhichValue.SetValue, nValue.ToString(), TcLogic.CurrentCulture, false, true);
                            bool setEnableOk = coeDataItemEnableManualOverride.SetDisplayValue(WhichValue.SetValue, bEnableManual.ToString(), TcLogic.CurrentCulture, false, true);
                            if (setLockState)
                            {
                                verifyRet = await TcLogic.DownloadParameter(coeDataItemManualBrakeState);
                            }

                            if (setEnableOk && verifyRet != null && verifyRet.IsValid)
                            {
                                verifyRet = await TcLogic.DownloadParameter(coeDataItemEnableManualOverride);
                            }
                        }
                    }
                }
            }

            return verifyRet;
        }

        /// <summary>
        /// Reads the brake override from the device and returns a status with a VerifyResult. For a
        /// boolean override, true reads subindex 2, where 1 is ForceLocked, 0 ForceUnlocked and
        /// other values Unknown; ForceUnlocked is used when subindex 2 is absent. False reads
        /// AxisMain_MotorBrakeStatus, where 0 is AutomaticLocked, 1 AutomaticUnlocked and anything
        /// else AutomaticUnknown. A failed upload leaves Unknown with a null result, and exceptions
        /// are swallowed, keeping the values reached so far.
        /// </summary>
        public virtual async Task<Tuple<MotorBrakeForceStatusEnum, VerifyResult>> GetForceMotorBrakeStatus(IDriveTree drvTree, int nBlock)
        {
            MotorBrakeForceStatusEnum motorBrakeForceStatusEnum = MotorBrakeForceStatusEnum.Unknown;
            VerifyResult verifyRet = null;
            try
            {
                if (drvTree is DMInverterChannelType)
                {
                    DMInverterChannelType drvChannel = drvTree as DMInverterChannelType;
                    List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                    CoEDataItem coeDataItemEnableManualOverride = (CoEDataItem)TcLogic.TcDriveHelper?.GetParamterPerDMPropName(drvTree, _parameters, "AxisMain_ForceMotorBrake");
                    if (coeDataItemEnableManualOverride != null)
                    {
                        long nErrCode = await TcLogic.UploadParameter(coeDataItemEnableManualOverride);
                        if (nErrCode == 0 && coeDataItemEnableManualOverride.ActValue != null)
                        {
                            if (coeDataItemEnableManualOverride.ValueType == typeof(bool))
                            {
                                if ((bool)coeDataItemEnableManualOverride.ActValue)
                                {
                                    CoEDataItem coeDataItemManualBrakeState = (CoEDataItem)coeDataItemEnableManualOverride.GetTopPara().Items.FirstOrDefault(p => (p as CoEDataItem).SubIndex == 2);
                                    if (coeDataItemManualBrakeState != null)
                                    {
                                        await TcLogic.UploadParameter(coeDataItemManualBrakeState);
                                        double? motorBrakeForceStat = coeDataItemManualBrakeState.TryGetDoubleValueInUnit(WhichValue.ActValue, TcLogic.CurrentCulture, true);
                                        if (motorBrakeForceStat != null)
                                        {
                                            int nValue = (int)motorBrakeForceStat.Value;
                                            motorBrakeForceStatusEnum = nValue == 1 ? MotorBrakeForceStatusEnum.ForceLocked : (nValue == 0 ? MotorBrakeForceStatusEnum.ForceUnlocked : MotorBrakeForceStatusEnum.Unknown);
                                        }
                                    }
                                    else
                                    {
                                        motorBrakeForceStatusEnum = MotorBrakeForceStatusEnum.ForceUnlocked;
                                    }

                                    verifyRet = new VerifyResult() { IsValid = true };
                                }
                                else
                                {
                                    motorBrakeForceStatusEnum = MotorBrakeForceStatusEnum.AutomaticUnknown;
                                    CoEDataItem coeDataItemManualBrakeState = (CoEDataItem)TcLogic.TcDriveHelper?.GetParamterPerDMPropName(drvTree, _parameters, "AxisMain_MotorBrakeStatus");
                                    if (coeDataItemManualBrakeState != null)
                                    {
                                        await TcLogic.UploadParameter(coeDataItemManualBrakeState);
                                        double? motBrksVal = coeDataItemManualBrakeState.TryGetDoubleValueInUnit(WhichValue.ActValue, TcLogic.CurrentCulture, true);
                                        if (motBrksVal != null)
                                        {
                                            int nValue = (int)motBrksVal.Value;
                                            if (nValue == 0)
                                            {
                                                motorBrakeForceStatusEnum = MotorBrakeForceStatusEnum.AutomaticLocked;
                                            }
                                            else if (nValue == 1)
                                            {
                                                motorBrakeForceStatusEnum = MotorBrakeForceStatusEnum.AutomaticUnlocked;
                                            }
                                        }
                                    }
                                    verifyRet = new VerifyResult() { IsValid = true };
                                }
                            }
                            else
                            {
                                // For a numeric override, 0 gives Unknown and 1 ForceLocked, both
                                // valid. Any value above 1 gives an invalid result naming it, and
                                // a negative one stays Unknown but valid.
                                double? brakeOverride = coeDataItemEnableManualOverride.TryGetDoubleValueInUnit(WhichValue.ActValue, TcLogic.CurrentCulture, false);
                                if (brakeOverride != null)
                                {
                                    int nRet = (int)brakeOverride.Value;
                                    if (nRet <= 1)
                                    {
                                        if (nRet == 0)
                                        {
                                            motorBrakeForceStatusEnum = MotorBrakeForceStatusEnum.Unknown;
                                        }
                                        else if (nRet == 1)
                                        {
                                            motorBrakeForceStatusEnum = MotorBrakeForceStatusEnum.ForceLocked;
                                        }
                                        verifyRet = new VerifyResult() { IsValid = true };
                                    }
                                    else
                                    {
                                        verifyRet = new VerifyResult() { IsValid = false, ErrMessage = string.Format(Strings.Invalid_force_motor_brake_stat, nRet) };
                                    }
                                }
                                else
                                {
                                    verifyRet = new VerifyResult() { IsValid = false, ErrMessage = Strings.Can_not_get_force_motor_brake_ };
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {
            }

            return new Tuple<MotorBrakeForceStatusEnum, VerifyResult>(motorBrakeForceStatusEnum, verifyRet);
        }

        #endregion

        #region NC

        /// <summary>
        /// Fills the NC axis wrapper from the channel's axis builder result, for NC or MC axes
        /// only. The cached axis input is refreshed and verified; an invalid result is logged as a
        /// warning and false returned. With a valid result the wrapper's reset values are
        /// initialised and encoder and drive values mapped. If refreshDynamics is set, velocity,
        /// acceleration and jerk are refreshed from the motor, or reset when that fails. True only
        /// when the mapping ran; exceptions are rethrown.
        /// </summary>
        public virtual bool UpdateNcAxisDefWrapper(NcAxisDefWrapper ncwrapper, TcSmTreeItem ncItem, IDriveTree drvTree, int nBlock, MDDouble umain, bool refreshDynamics, double fAccTimeInS = 1)
        {
            try
            {
                if (ncItem != null && ncwrapper != null && drvTree != null)
                {
                    if (drvTree is DMInverterChannelType)
                    {
                        DMInverterChannelType drvChannel = drvTree as DMInverterChannelType;

                        if (ncwrapper.AxisType == NcCncMcAxisType.NC || ncwrapper.AxisType == NcCncMcAxisType.MC)
                        {
                            DMInverterChannelTypeBlock drvChannelBlock = drvChannel.Block[nBlock];
                            DMMotorType dmMotor = drvChannelBlock.Motor;
                            InverterChannelTypeBlockLoad drvChannelBlockLoad = drvChannelBlock.Load;

                            if (dmMotor != null && dmMotor.DatabaseType != null && drvChannelBlockLoad != null)
                            {
                                List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                                UpdateAxisMainInput(drvChannel, nBlock, _parameters);
                                EL7ServoAxisMainInput elm72xxAxisMainInput = (EL7ServoAxisMainInput)GetAxisMainInput(drvChannel, nBlock, _parameters);
                                AxisMainVerifyResult axisMainRet = EL7ServoAxisMainBuilder.Verify(elm72xxAxisMainInput);

                                if (axisMainRet.IsValid)
                                {
                                    AxisMainResult axisMainResult = EL7ServoAxisMainBuilder.GetResult(elm72xxAxisMainInput);
                                    if (axisMainResult != null)
                                    {

                                        TreeItem drvTreeItem = ncItem.GetTreeItem();

                                        ncwrapper.InitResetItemsCurrentValue(ncItem, TcLogic.GetHiddenSmTreeItems(ncItem, drvTreeItem));

                                        // Mapping needs a positive feed constant and both gear
                                        // ratio sides above 0; otherwise false is returned after
                                        // the reset values were already initialised.
                                        if (drvChannelBlockLoad.FeedConstant > double.Epsilon && drvChannelBlockLoad.GearRatioLoadSide > 0 && drvChannelBlockLoad.GearRatioMotorSide > 0)
                                        {
                                            // mapping
                                            UpdateNcAxisDefWrapperEncDrvNewValue(ncwrapper, drvChannelBlockLoad, (EL7ServoAxisMainInput)elm72xxAxisMainInput, axisMainResult);

                                            if (refreshDynamics)
                                            {
                                                bool ncValRefreshed = false;
                                                // Dynamics are computed only after the motor
                                                // properties were accepted, using the same
                                                // acceleration time fAccTimeInS, 1 s by default.
                                                if (UpdateNcAxisDefWrapperMotorProperties(ncwrapper, drvTree, nBlock, umain, fAccTimeInS))
                                                {
                                                    ncValRefreshed = TcLogic.UpdateNcAxisDefWrapperDynamicsNewValue(ncwrapper, drvChannelBlockLoad, fAccTimeInS);
                                                }

                                                if (!ncValRefreshed)
                                                {
                                                    // If either step failed, the three dynamics values
                                                    // are reset rather than left from an earlier run.
                                                    ncwrapper.ResetNewValue(ncItem, TcLogic.GetHiddenSmTreeItems(ncItem, drvTreeItem), NcAxisDefWrapper.ConfigValueType.Velocity, NcAxisDefWrapper.ConfigValueType.Acceleration, NcAxisDefWrapper.ConfigValueType.Jerk);
                                                }
                                            }
                                            return true;
                                        }
                                    }
                                }
                                else
                                {
                                    WriteReport(axisMainRet.ErrMessage, ReportType.Warning, null, false);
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

            return false;
        }
        #endregion

        #region Externel Brake Resistor / ExtDCLink Connection

        /// <summary>
        /// Default: position control with feedback 2 is never reported as active.
        /// </summary>
        public virtual bool CheckIfDrivePCtrlWithFb2Active(IDriveTree drvTree, ParaData operationModeParaData)
        {
            return false;
        }

        /// <summary>
        /// Default completes with Unknown usage and false.
        /// </summary>
        public virtual async Task<Tuple<ExternalBleederUsageMode, bool>> CheckExternalBrakeResistorStatus(IDriveTree drvTree, ParaData extBRpara, WhichValue whichvalue)
        {
            return await Task.FromResult(new Tuple<ExternalBleederUsageMode, bool>(ExternalBleederUsageMode.Unknown, false));
        }

        /// <summary>
        /// Default reports no external DC link connection.
        /// </summary>
        public virtual bool CheckIfExternalDCLinkConnected(IDriveTree drvTree, ParaData extBRpara, WhichValue whichvalue)
        {
            return false;
        }

        /// <summary>
        /// Default reports the internal brake resistor as off.
        /// </summary>
        public virtual async Task<bool> CheckIfInternalBrakeResistorOn(IDriveTree drvTree, ParaData intBRpara, WhichValue whichvalue)
        {
            return await Task.FromResult(false);
        }

        /// <summary>
        /// Has no implementation here and throws NotImplementedException on every call.
        /// </summary>
        public virtual bool SetInternalBrakeResistorOnOff(IDriveTree drvTree, ParaData intBRpara, bool bOn)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Throws NotImplementedException on every call.
        /// </summary>
        public virtual long SetExternalBrakeResistor(IDriveTree drvTree)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Throws NotSupportedException, unlike the neighbouring members that throw
        /// NotImplementedException.
        /// </summary>
        public virtual long ResetExternalBrakeResistor(IDriveTree drvTree)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Throws NotImplementedException on every call.
        /// </summary>
        public virtual long SetExternalBrakeResistorSettings(IDriveTree drvTree, ParaData extBRpara, bool bOn, ExternalBleederUsageMode brUseMode)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Throws NotImplementedException on every call.
        /// </summary>
        public virtual bool SetExternalDCLinkConnectionOnOff(IDriveTree drvTree, ParaData intBRpara, bool bOn)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Throws before assigning either out range.
        /// </summary>
        public virtual void GetAllowedExternalBrakeResistorRange(IDriveTree drvTree, out Tuple<double, double> allowedResistanceRange, out Tuple<double, double> allowedPowerRange)
        {
            throw new NotImplementedException();
        }

        #endregion


        #region - Linear motor support -
        /// <summary>
        /// Default: linear synchronous motors are not supported.
        /// </summary>
        public virtual bool IsLinearSynMotorSupported(IDriveTree drvTree)
        {
            return false;
        }

        /// <summary>
        /// Default: asynchronous motors are not supported.
        /// </summary>
        public virtual bool IsAsynchronMotorSupported(IDriveTree drvTree)
        {
            return false;
        }
        /// <summary>
        /// Default: third-party motors are not supported.
        /// </summary>
        public virtual bool IsThirdPartyMotorSupported(IDriveTree drvTree)
        {
            return false;
        }

        /// <summary>
        /// Default: reports no electric cylinder support; GetAxisMainInput copies the drive
        /// helper's answer to this check into IsDrvConsiderEncOffset.
        /// </summary>
        public virtual bool IsElectricCylinderAAxxSupported(IDriveTree drvTree)
        {
            return false;
        }
        #endregion

        #region - Online evaluation on motor' data -
        /// <summary>
        /// Maps an online evaluation error ID from 1 to 4 to a pair of resource strings. The byte
        /// key matches the type of nErrCode, and an indexer lookup of any other ID throws
        /// KeyNotFoundException.
        /// </summary>
        protected static readonly Dictionary<byte, Tuple<string, string>> OnlineEvaluateErrTextDictionary = new Dictionary<byte, Tuple<string, string>>()
        {
            // nErrorId
            { 1, new Tuple<string,string>(Strings.Invalidstartupstate, Strings.Axis_is_already_enabled_eg_via) },
            { 2, new Tuple<string,string>(Strings.Timeout, Strings.Timeout_during_scan_process) },
            { 3, new Tuple<string,string>(Strings.Driveerror, Strings.An_error_occured_during_scan_p) },
            { 4, new Tuple<string,string>(Strings.Invalid_EtherCAT_state, Strings.Ethercat_slave_is_not_in_state) },
        };

        /// <summary>
        /// Response whose first service data byte is taken as the error code; nErrCode stays null
        /// when the base parser leaves serviceResponseData null.
        /// </summary>
        internal class OnlineEvaluateCmdResponse : CoECmdResponse
        {
            internal byte? nErrCode;

            public OnlineEvaluateCmdResponse(byte[] byteArr, int nByteCount) : base(byteArr, nByteCount)
            {
                if (this.serviceResponseData != null)
                {
                    nErrCode = this.serviceResponseData[0];
                }
            }
        }

        /// <summary>
        /// Uploads the command response object and parses its actual value as bytes; the byte count
        /// is BitSize / 8, e.g. 64 bits give 8. Null when the item is null, the upload fails, the
        /// value is empty or an exception is swallowed.
        /// </summary>
        internal async Task<OnlineEvaluateCmdResponse> GetOnlineEvaluateCmdResponse(CoEDataItem coeItemCmdResponse, int? channelNr)
        {
            try
            {
                if (coeItemCmdResponse != null)
                {
                    long nErrCode = await TcLogic.UploadParameter(coeItemCmdResponse);
                    if (nErrCode == 0)
                    {
                        var ba = coeItemCmdResponse.GetBinaryArrFromValue(WhichValue.ActValue);
                        if (!Extra.IsNullOrEmpty(ba))
                        {
                            int nByteCount = coeItemCmdResponse.BitSize / 8;
                            return new OnlineEvaluateCmdResponse(ba, nByteCount);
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
        /// Throws NotImplementedException on every call.
        /// </summary>
        public virtual Task<VerifyResult> OnlineEvaluateChannelMotor(IDriveTree drvTree, int nBlock, DMMotorType dmMotor, MainSupplyType mainSupplyType)
        {
            throw new NotImplementedException();
        }
        #endregion

        #region - Additional motor temperature sensing support -
        /// <summary>
        /// Default configures no temperature sensor and returns false.
        /// </summary>
        public virtual bool ConfigureMotorTemperatureSensor(IDriveTree drvTree, int nBlock, List<DSParameterType> dsParameters, bool bWithTempSen)
        {
            return false;
        }
        #endregion


        #region DSLAccess

        /// <summary>
        /// Throws NotImplementedException on every call.
        /// </summary>
        public virtual Task<bool> UpdateDSLAccess(DSLAccess dslAccess, int nChn)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region PDO Feedback-Connections

        /// <summary>
        /// Default offers no connectors and returns null.
        /// </summary>
        public virtual Dictionary<int, string> GetFeedbackPossibleConnectors(IDriveTree drvTree, int nBlock, FeedbackTypeFeedbackUse feedbackuse, bool bForScanPurpose)
        {
            return null;
        }

        /// <summary>
        /// Default reports connector 0.
        /// </summary>
        public virtual int GetFeedbackSelectedConnector(IDriveTree drvTree, int nBlock, FeedbackTypeFeedbackUse feedbackuse)
        {
            return 0;
        }

        /// <summary>
        /// Default sets nothing and returns null.
        /// </summary>
        public virtual VerifyResult TrySetFeedbackConnector(IDriveTree drvTree, int nBlock, FeedbackTypeFeedbackUse feedbackuse, int nSelConnector)
        {
            return null;
        }

        #endregion

        #region - Linear Feedback -
        /// <summary>
        /// Default completes with an empty serial number.
        /// </summary>
        public virtual async Task<string> GetFeedbackOnlineSerialNr(IDriveTree drvTree, List<ParaData> _parameters, FeedbackTypeFeedbackUse feedbackUse)
        {
            return await Task.FromResult(string.Empty);
        }

        /// <summary>
        /// Default: no linear feedback for any use.
        /// </summary>
        public virtual bool IsLinearFeedbackSupported(IDriveTree drvTree, FeedbackTypeFeedbackUse feedbackuse)
        {
            return false;
        }

        /// <summary>
        /// Default completes with a null list.
        /// </summary>
        public virtual async Task<List<ConnectedFeedback>> DetectConnectedFeedbackAtChn(IDriveTree drvTree, FeedbackTypeFeedbackUse feedbackUse, int? nConnector)
        {
            return await Task.FromResult<List<ConnectedFeedback>>(null);
        }
        #endregion

        #region Feedback Polarity
        /// <summary>
        /// Reads the feedback polarity from AxisMain_InvertFeedback1 (commutation) or
        /// AxisMain_InvertFeedback2 (feedback 2); a set value of exactly 1 means inverted. The
        /// result is also written to the model feedback's InvertFeedbackDirection. Returns false
        /// for an unsupported use, a missing feedback or item, and after an exception, e.g. a block
        /// index out of range, which is logged as information.
        /// </summary>
        public virtual bool GetFeedbackPolarityInvert(IDriveTree drvTree, int nBlockId, FeedbackTypeFeedbackUse feedbackuse)
        {
            try
            {
                if (drvTree is DMInverterChannelType)
                {
                    DMInverterChannelType drvChannel = drvTree as DMInverterChannelType;
                    var block = drvChannel.Block[nBlockId];
                    if (block != null && block.Feedback != null)
                    {
                        var feedback = block.Feedback.FirstOrDefault(f => f.FeedbackUse == feedbackuse);
                        if (feedback != null)
                        {
                            int nChn = drvChannel.ChnId;
                            List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                            string driveModePara = null;
                            if (feedbackuse == FeedbackTypeFeedbackUse.Commutation)
                            {
                                driveModePara = "AxisMain_InvertFeedback1";
                            }
                            else if (feedbackuse == FeedbackTypeFeedbackUse.Feedback2)
                            {
                                driveModePara = "AxisMain_InvertFeedback2";
                            }
                            if (!string.IsNullOrEmpty(driveModePara))
                            {
                                CoEDataItem coeDataitemInvert = (CoEDataItem)TcLogic.TcDriveHelper?.GetParamterPerDMPropName(drvTree, _parameters, driveModePara);
                                if (coeDataitemInvert != null)
                                {
                                    var val = coeDataitemInvert.TryGetDoubleValueInUnit(WhichValue.SetValue, TcLogic.CurrentCulture, false);
                                    // Any value other than 1, including 2 or an unreadable value,
                                    // counts as not inverted.
                                    bool isInverted = val != null && (int)val.Value == 1;
                                    feedback.InvertFeedbackDirection = isInverted;
                                    return isInverted;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {
                WriteReport(err.ToString(), ReportType.Information, null, false);
            }

            return false;
        }

        /// <summary>
        /// Writes "1" or "0" to the matching invert parameter and records it in the startup list.
        /// Returns true, with the list saved and the model's InvertFeedbackDirection updated, only
        /// when the init command was created or updated. When the startup list already held the
        /// value, false is returned and the model is left as it was.
        /// </summary>
        public virtual bool SetFeedbackPolarityInvert(IDriveTree drvTree, int nBlock, FeedbackTypeFeedbackUse feedbackuse, bool bInvert)
        {
            try
            {
                if (drvTree is DMInverterChannelType)
                {
                    DMInverterChannelType drvChannel = drvTree as DMInverterChannelType;
                    var block = drvChannel.Block[nBlock];
                    if (block != null && block.Feedback != null)
                    {
                        var feedback = block.Feedback.FirstOrDefault(f => f.FeedbackUse == feedbackuse);
                        if (feedback != null)
                        {
                            int nChn = drvChannel.ChnId;
                            List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                            string driveModePara = null;
                            if (feedbackuse == FeedbackTypeFeedbackUse.Commutation)
                            {
                                driveModePara = "AxisMain_InvertFeedback1";
                            }
                            else if (feedbackuse == FeedbackTypeFeedbackUse.Feedback2)
                            {
                                driveModePara = "AxisMain_InvertFeedback2";
                            }
                            if (!string.IsNullOrEmpty(driveModePara))
                            {
                                CoEDataItem coeDataitemInvert = (CoEDataItem)TcLogic.TcDriveHelper?.GetParamterPerDMPropName(drvTree, _parameters, driveModePara);
                                if (coeDataitemInvert != null && !coeDataitemInvert.IsReadOnly)
                                {
                                    string strVal = bInvert ? "1" : "0";
                                    if (coeDataitemInvert.SetDisplayValue(WhichValue.SetValue, strVal, TcLogic.CurrentCulture))
                                    {
                                        var retInitCmd = TcLogic.Startuplist.EnsureCoEInitCmd(coeDataitemInvert);
                                        if (retInitCmd.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || retInitCmd.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                                        {
                                            TcLogic.SaveStartuplist();
                                            feedback.InvertFeedbackDirection = bInvert;
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {
                WriteReport(err.ToString(), ReportType.Information, null, false);
            }
            return false;
        }
        #endregion
    }
}
