/*
 * Keeps a drive channel's process data mapping and parameter-set lists in line with its operation
 * mode, and reads or classifies that mode. ModifyProcessDataDueToOperationMode reads
 * operation-mode set values from the offline parameter list. It builds IDN lists that must stay in
 * the channel's input and output PDOs, optionally excludes IDNs only other modes need, and saves
 * the process data when anything changed. GetActiveOperationModeId uploads the status word to read
 * the running mode, and the Check methods classify a mode value into nested sets.
 * SetIfParameterSetParameterWorks and GetIfParameterSetParameterWorks write and query the
 * P-0-0360/P-0-0361 pair through the startup list. EnsureNcScopeChartWrapper makes sure IDN 84 is
 * mapped and linked to the NC axis.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalreTra.TcBaseData;
using TwinCAT.Ads;
using Privalix.TcDriveCommon;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace CalreTra.TcDriveManagerLib
{
    public partial class AX5000TcHelper : TcDriveHelperBase, ITcDriveHelper
    {
        /// <summary>
        /// Brings the channel's input and output PDO mapping in line with the operation modes set
        /// in the offline parameter list, and returns how many include or exclude calls returned
        /// true. It works in two passes. The first pass collects, across every mode value from
        /// GetOperationModeParameters, the IDNs that must stay mapped. The second pass runs only in
        /// Compact mode and collects IDNs used by other modes for exclusion, skipping any IDN the
        /// first pass already needs. Returns 0 for a null channel, a null mode list or missing
        /// process data.
        /// </summary>
        private int ModifyProcessDataDueToOperationMode(DMInverterChannelType drvChannel, ModifyProcessDataModedOnOperationmodeChanged mode)
        {
            // Counts ExcludeEntry and IncludeEntry calls that returned true; a nonzero count is
            // also what triggers the save at the end.
            int cnt = 0;
            if (drvChannel != null)
            {
                int nChn = drvChannel.ChnId;
                List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                // Each tuple's first item is read as SoEData, and its set value is taken as an
                // operation mode number that selects the IDNs below.
                List<Tuple<ParaData, bool>> lst = GetOperationModeParameters(drvChannel, _parameters);

                if (lst != null)
                {
                    //important, these IDNs need always to be activated when switchover from 1 operation mode to another
                    List<int> lstIDNs_fixedInProcessData = new List<int> { 135, nIndex_S51_Fb1ActPos };
                    List<int> lstIDNs_fixedOutProcessData = new List<int> { 134 };    

                    // First pass: the set value is truncated to int, so 3.0 selects the 3/11
                    // branch. Unknown values and items with no set value add nothing.
                    foreach (var item in lst)
                    {
                        var dval = (item.Item1 as SoEData).TryGetDoubleValueInUnit(nChn, WhichValue.SetValue, TcLogic.CurrentCulture);
                        if (dval.HasValue)
                        {
                            int iVal = (int)dval.Value;
                            if (iVal == 1)
                            {
                                AddToIdnList(lstIDNs_fixedInProcessData, nIndex_S84_TorqueAct);

                                AddToIdnList(lstIDNs_fixedOutProcessData, nIndex_S80_TorqueCmd);
                                AddToIdnList(lstIDNs_fixedOutProcessData, nIndex_P484_LowVeloLimit);
                                AddToIdnList(lstIDNs_fixedOutProcessData, nIndex_P485_HighVeloLimit);
                            }
                            else if (iVal == 2)
                            {
                                AddToIdnList(lstIDNs_fixedOutProcessData, nIndex_S36_VeloCmd);
                            }
                            else if (iVal == 3 || iVal == 11)
                            {
                                // Values 3 and 11 share one branch, as do 4 and 12 below; the 4/12
                                // branch additionally keeps the second feedback position mapped on
                                // the input side.
                                AddToIdnList(lstIDNs_fixedInProcessData, nIndex_S189_FollowingDist);

                                AddToIdnList(lstIDNs_fixedOutProcessData, nIndex_S47_PosCmd);
                            }
                            else if (iVal == 4 || iVal == 12)
                            {
                                AddToIdnList(lstIDNs_fixedInProcessData, nIndex_S53_Fb2ActPos);
                                AddToIdnList(lstIDNs_fixedInProcessData, nIndex_S189_FollowingDist);

                                AddToIdnList(lstIDNs_fixedOutProcessData, nIndex_S47_PosCmd);
                            }
                        }
                    }

                    // IDNs to exclude from the input and output PDOs. They stay empty unless mode
                    // is Compact, in which case the method only includes entries and never removes
                    // any.
                    var lstCommonInfoIdnsForInputs = new List<int>();
                    var lstCommonInfoIdnsForOutputs = new List<int>();
                    //"real" compaction
                    if (mode == ModifyProcessDataModedOnOperationmodeChanged.Compact)
                    {
                        // The second pass must run after the first has finished, because each
                        // exclusion is skipped when any mode in lst already needs that IDN.
                        // Example: with modes 1 and 4 both set, S189 is already in the fixed input
                        // list from mode 4, so mode 1 does not queue it for exclusion.
                        foreach (var item in lst)
                        {
                            var dval = (item.Item1 as SoEData).TryGetDoubleValueInUnit(nChn, WhichValue.SetValue, TcLogic.CurrentCulture);
                            if (dval.HasValue)
                            {
                                int iVal = (int)dval.Value;

                                if (iVal == 1)
                                {
                                    if (!lstIDNs_fixedInProcessData.Contains(nIndex_S53_Fb2ActPos))
                                    {
                                        AddToIdnList(lstCommonInfoIdnsForInputs, nIndex_S53_Fb2ActPos);
                                    }

                                    if (!lstIDNs_fixedInProcessData.Contains(nIndex_S189_FollowingDist))
                                    {
                                        AddToIdnList(lstCommonInfoIdnsForInputs, nIndex_S189_FollowingDist);
                                    }

                                    if (!lstIDNs_fixedOutProcessData.Contains(nIndex_S36_VeloCmd))
                                    {
                                        AddToIdnList(lstCommonInfoIdnsForOutputs, nIndex_S36_VeloCmd);
                                    }

                                    if (!lstIDNs_fixedOutProcessData.Contains(nIndex_S47_PosCmd))
                                    {
                                        AddToIdnList(lstCommonInfoIdnsForOutputs, nIndex_S47_PosCmd);
                                    }
                                }
                                else if (iVal == 2)
                                {
                                    if (!lstIDNs_fixedInProcessData.Contains(nIndex_S53_Fb2ActPos))
                                    {
                                        AddToIdnList(lstCommonInfoIdnsForInputs, nIndex_S53_Fb2ActPos);
                                    }
                                    if (!lstIDNs_fixedInProcessData.Contains(nIndex_S189_FollowingDist))
                                    {
                                        AddToIdnList(lstCommonInfoIdnsForInputs, nIndex_S189_FollowingDist);
                                    }

                                    if (!lstIDNs_fixedOutProcessData.Contains(nIndex_S84_TorqueAct))
                                    {
                                        AddToIdnList(lstCommonInfoIdnsForOutputs, nIndex_S84_TorqueAct);
                                    }
                                    if (!lstIDNs_fixedOutProcessData.Contains(nIndex_S47_PosCmd))
                                    {
                                        AddToIdnList(lstCommonInfoIdnsForOutputs, nIndex_S47_PosCmd);
                                    }
                                    if (!lstIDNs_fixedOutProcessData.Contains(nIndex_S80_TorqueCmd))
                                    {
                                        AddToIdnList(lstCommonInfoIdnsForOutputs, nIndex_S80_TorqueCmd);
                                    }
                                    if (!lstIDNs_fixedOutProcessData.Contains(nIndex_P484_LowVeloLimit))
                                    {
                                        AddToIdnList(lstCommonInfoIdnsForOutputs, nIndex_P484_LowVeloLimit);
                                    }
                                    if (!lstIDNs_fixedOutProcessData.Contains(nIndex_P485_HighVeloLimit))
                                    {
                                        AddToIdnList(lstCommonInfoIdnsForOutputs, nIndex_P485_HighVeloLimit);
                                    }
                                }
                                else if (iVal == 3 || iVal == 11)
                                {
                                    if (!lstIDNs_fixedInProcessData.Contains(nIndex_S53_Fb2ActPos))
                                    {
                                        AddToIdnList(lstCommonInfoIdnsForInputs, nIndex_S53_Fb2ActPos);
                                    }

                                    if (!lstIDNs_fixedOutProcessData.Contains(nIndex_S84_TorqueAct))
                                    {
                                        AddToIdnList(lstCommonInfoIdnsForOutputs, nIndex_S84_TorqueAct);
                                    }
                                    if (!lstIDNs_fixedOutProcessData.Contains(nIndex_S36_VeloCmd))
                                    {
                                        AddToIdnList(lstCommonInfoIdnsForOutputs, nIndex_S36_VeloCmd);
                                    }
                                    if (!lstIDNs_fixedOutProcessData.Contains(nIndex_S80_TorqueCmd))
                                    {
                                        AddToIdnList(lstCommonInfoIdnsForOutputs, nIndex_S80_TorqueCmd);
                                    }
                                    if (!lstIDNs_fixedOutProcessData.Contains(nIndex_P484_LowVeloLimit))
                                    {
                                        AddToIdnList(lstCommonInfoIdnsForOutputs, nIndex_P484_LowVeloLimit);
                                    }
                                    if (!lstIDNs_fixedOutProcessData.Contains(nIndex_P485_HighVeloLimit))
                                    {
                                        AddToIdnList(lstCommonInfoIdnsForOutputs, nIndex_P485_HighVeloLimit);
                                    }
                                }
                                else if (iVal == 4 || iVal == 12)
                                {
                                    if (!lstIDNs_fixedOutProcessData.Contains(nIndex_S84_TorqueAct))
                                    {
                                        AddToIdnList(lstCommonInfoIdnsForOutputs, nIndex_S84_TorqueAct);
                                    }
                                    if (!lstIDNs_fixedOutProcessData.Contains(nIndex_S36_VeloCmd))
                                    {
                                        AddToIdnList(lstCommonInfoIdnsForOutputs, nIndex_S36_VeloCmd);
                                    }
                                    if (!lstIDNs_fixedOutProcessData.Contains(nIndex_S80_TorqueCmd))
                                    {
                                        AddToIdnList(lstCommonInfoIdnsForOutputs, nIndex_S80_TorqueCmd);
                                    }
                                    if (!lstIDNs_fixedOutProcessData.Contains(nIndex_P484_LowVeloLimit))
                                    {
                                        AddToIdnList(lstCommonInfoIdnsForOutputs, nIndex_P484_LowVeloLimit);
                                    }
                                    if (!lstIDNs_fixedOutProcessData.Contains(nIndex_P485_HighVeloLimit))
                                    {
                                        AddToIdnList(lstCommonInfoIdnsForOutputs, nIndex_P485_HighVeloLimit);
                                    }
                                }
                            }
                        }
                    }

                    // Without process data, the computed lists are dropped and 0 is returned.
                    if (TcLogic.ProcessData != null)
                    {
                        // Refreshes PDO groups 2 and 3 from the offline parameters first. These
                        // are the same two groups searched below, so the include and exclude calls
                        // act on refreshed entries.
                        TcLogic.UpdateProcessDataWithParameters(_parameters, new int[] { 2, 3 });

                        // The channel's input PDO is found by its parsed index: channel times
                        // PdoIndexOffsetForSoEChannel plus 16, which is 16 for channel 0. If no
                        // PDO in group 3 has that index, the input side is skipped without a
                        // report.
                        int nPdoIndex = PdoIndexOffsetForSoEChannel * nChn + 16;
                        DMPdoType pdo = TcLogic.ProcessData.PdoGroups[3].AllPdos.FirstOrDefault(p => Extra.ParseHexDecStringToInt(p.Pdo.Index.Value) == nPdoIndex);
                        if (pdo != null)
                        {
                            // Exclusions run before inclusions. The compaction pass already guards
                            // each exclusion against the matching fixed list, so the two lists
                            // never share an IDN.
                            foreach (int nIndex in lstCommonInfoIdnsForInputs)
                            {
                                if (pdo.ExcludeEntry(nIndex, 0))
                                {
                                    cnt++;
                                }
                            }

                            foreach (int nIndex in lstIDNs_fixedInProcessData)
                            {
                                // An IDN is only included when the offline parameter list holds a
                                // parameter with that index; otherwise no PDO entry is searched
                                // for it.
                                if (_parameters.FirstOrDefault(p => p.Index == nIndex) != null)
                                {
                                    var entry = pdo.AllEntries.FirstOrDefault(e => Extra.ParseHexDecStringToInt(e.Index.Value) == nIndex);
                                    if (pdo.IncludeEntry(entry))
                                    {
                                        cnt++;
                                    }
                                }
                            }
                        }

                        // The output side mirrors the input side: group 2, channel index plus 24,
                        // exclusions first, then inclusions.
                        nPdoIndex = PdoIndexOffsetForSoEChannel * nChn + 24;
                        pdo = TcLogic.ProcessData.PdoGroups[2].AllPdos.FirstOrDefault(p => Extra.ParseHexDecStringToInt(p.Pdo.Index.Value) == nPdoIndex);
                        if (pdo != null)
                        {
                            foreach (int nIndex in lstCommonInfoIdnsForOutputs)
                            {
                                if (pdo.ExcludeEntry(nIndex, 0))
                                {
                                    cnt++;
                                }
                            }

                            foreach (int nIndex in lstIDNs_fixedOutProcessData)
                            {
                                if (_parameters.FirstOrDefault(p => p.Index == nIndex) != null)
                                {
                                    var entry = pdo.AllEntries.FirstOrDefault(e => Extra.ParseHexDecStringToInt(e.Index.Value) == nIndex);
                                    if (pdo.IncludeEntry(entry))
                                    {
                                        cnt++;
                                    }
                                }
                            }
                        }

                        // Saves only when at least one include or exclude call returned true.
                        if (cnt > 0)
                        {
                            TcLogic.SaveProcessData(false);
                        }
                    }
                }
            }
            // Returns the change count; 0 means nothing was saved.
            return cnt;
        }

        /// <summary>
        /// Reads the mode the drive is running. It uploads the S-0-0135 item for the channel, then
        /// takes the actual value of the ActualOperationMode sub item, truncated to int. Returns 0
        /// when drvTree is not an inverter channel or when the sub item or its value is missing.
        /// There is no try block, so any exception from the awaited upload reaches the caller.
        /// </summary>
        public async Task<int> GetActiveOperationModeId(IDriveTree drvTree)
        {
            if (drvTree is DMInverterChannelType)
            {
                var drvChannel = (DMInverterChannelType)drvTree;
                var nChn = drvChannel.ChnId;
                var _parameters = TcLogic.GetOfflineParameterlist();
                
                var modeData = LookupSoEDataItem(_parameters, 135, null); // S-0-0135 drive status word
                SoEData drvState = (SoEData)modeData;

                // Awaited before the sub item is read, so the read never overlaps the upload.
                await TcLogic.UploadParameter(drvState, nChn);

                var opData = drvState?.LookupSubItem("ActualOperationMode");

                if (opData != null)
                {
                    var dval = opData.TryGetDoubleValueInUnit(nChn, WhichValue.ActValue, TcLogic.CurrentCulture);
                    if (dval.HasValue)
                    {
                        return (int)dval.Value;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// True when the operation mode's actual value, truncated to int, is 3, 4, 11 or 12. False
        /// for a null parameter, a non-channel tree node or a missing value. The parameter is cast
        /// to SoEData, so another ParaData type throws InvalidCastException.
        /// </summary>
        public bool CheckIfDrivePCtrlActive(IDriveTree drvTree, ParaData operationModeParaData)
        {
            if (operationModeParaData != null)
            {
                if (drvTree is DMInverterChannelType)
                {
                    int nChn = ((DMInverterChannelType)drvTree).ChnId;
                    var dval = ((SoEData)operationModeParaData).TryGetDoubleValueInUnit(nChn, WhichValue.ActValue, TcLogic.CurrentCulture);
                    if (dval.HasValue)
                    {
                        int opMod = (int)dval.Value;
                        if (opMod == 3 || opMod == 4 || opMod == 11 || opMod == 12)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Narrower test than CheckIfDrivePCtrlActive: only 4 and 12 count, so any value that
        /// passes here also passes there and in CheckIfDriveVCtrlActive.
        /// </summary>
        public bool CheckIfDrivePCtrlWithFb2Active(IDriveTree drvTree, ParaData operationModeParaData)
        {
            if (operationModeParaData != null)
            {
                if (drvTree is DMInverterChannelType)
                {
                    int nChn = ((DMInverterChannelType)drvTree).ChnId;
                    var dval = ((SoEData)operationModeParaData).TryGetDoubleValueInUnit(nChn, WhichValue.ActValue, TcLogic.CurrentCulture);
                    if (dval.HasValue)
                    {
                        int opMod = (int)dval.Value;
                        if (opMod == 4 || opMod == 12)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Accepts 2 as well as every value CheckIfDrivePCtrlActive accepts. For example, mode 2
        /// gives true here and false there, while mode 1 gives false in all three checks.
        /// </summary>
        public bool CheckIfDriveVCtrlActive(IDriveTree drvTree, ParaData operationModeParaData)
        {
            if (operationModeParaData != null)
            {
                if (drvTree is DMInverterChannelType)
                {
                    int nChn = ((DMInverterChannelType)drvTree).ChnId;
                    var dval = ((SoEData)operationModeParaData).TryGetDoubleValueInUnit(nChn, WhichValue.ActValue, TcLogic.CurrentCulture);
                    if (dval.HasValue)
                    {
                        int opMod = (int)dval.Value;
                        return opMod == 2 || opMod == 3 || opMod == 4 || opMod == 11 || opMod == 12;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Appends an IDN only if it is absent, so each IDN gets at most one include or exclude
        /// call per PDO.
        /// </summary>
        private void AddToIdnList(List<int> idnList, int nIdn)
        {
            if (!idnList.Contains(nIdn))
            {
                idnList.Add(nIdn);
            }
        }

        /// <summary>
        /// Adds the parameter-set-0 form of a parameter's IDN to the P-0-0361 slots when
        /// shouldInclude is true, or removes it otherwise. This only happens when the item's
        /// ParaSetId is at most the P-0-0360 set value. If P-0-0360 is still 0, it is first raised
        /// to the value from GetPrearrangementParaIdDesiredValue, provided that value covers
        /// ParaSetId. Changed parameters get init commands in the startup list, which is saved once
        /// at the end if anything changed. Any exception is swallowed, leaving whatever was written
        /// before it.
        /// </summary>
        internal void SetIfParameterSetParameterWorks(IDriveTree drvTree, ParaData paraData, bool shouldInclude)
        {
            try
            {
                if (drvTree != null && paraData is SoEDataItem)
                {
                    // Non-channel nodes use channel 0 and isForKV_at false. A channel's
                    // IsChnDisabled flag is passed to every EnsureSoEInitCmd call.
                    int nChn = drvTree is DMInverterChannelType ? (drvTree as DMInverterChannelType).ChnId : 0;
                    bool isForKV_at = drvTree is DMInverterChannelType driveChannel ? driveChannel.IsChnDisabled : false;

                    List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                    Startuplist startuplist = TcLogic.Startuplist;

                    if (_parameters != null)
                    {
                        var se = paraData as SoEDataItem;
                        // Only ParaSetId 1 and above proceed; parameter set 0 items have nothing
                        // to register.
                        if (se.ParaSetId > 0)
                        {
                            SoEData prepareArrangementPara = (SoEData)_parameters.FirstOrDefault(p => p.Index == SoE.GetIDNfromStr("P-0-0360"));
                            if (prepareArrangementPara != null)
                            {
                                var dval0 = prepareArrangementPara.TryGetDoubleValueInUnit(nChn, WhichValue.SetValue, TcLogic.CurrentCulture);
                                if (dval0.HasValue)
                                {
                                    int nTotalParaSetCnt = 0;
                                    int nPrearrangementListIndex = (int)dval0.Value;
                                    // Example: P-0-0360 is 0, the desired value is 3 and ParaSetId
                                    // is 2. P-0-0360 is set to 3, and once its init command is
                                    // created or updated, the local index becomes 3, so the check
                                    // below passes. With ParaSetId 4, nothing is written and the
                                    // report branch runs.
                                    if (nPrearrangementListIndex == 0)
                                    {
                                        int nMaxIdxParaSetId = GetPrearrangementParaIdDesiredValue(startuplist, nChn);
                                        if (se.ParaSetId <= nMaxIdxParaSetId)
                                        {
                                            // If SetDisplayValue rejects the value, or
                                            // EnsureSoEInitCmd neither creates nor updates a
                                            // command, the local index stays 0 and the item falls
                                            // to the report branch.
                                            if (prepareArrangementPara.SetDisplayValue(nChn, WhichValue.SetValue, nMaxIdxParaSetId.ToString(), TcLogic.CurrentCulture, true))
                                            {
                                                Tuple<EthernCATSlaveMailboxSoEInitCmd, Startuplist.EnsureInitCmdRet> tupSoEInitCmd = startuplist.EnsureSoEInitCmd(nChn, prepareArrangementPara, isForKV_at);
                                                if (tupSoEInitCmd != null)
                                                {
                                                    if (tupSoEInitCmd.Item2 == Startuplist.EnsureInitCmdRet.CreateNew
                                                        || tupSoEInitCmd.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                                                    {
                                                        nPrearrangementListIndex = nMaxIdxParaSetId;
                                                        ++nTotalParaSetCnt;
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    if (se.ParaSetId <= nPrearrangementListIndex)
                                    {
                                        int nCnt = 0;

                                        SoEData switchPosPara = (SoEData)_parameters.FirstOrDefault(p => p.Index == SoE.GetIDNfromStr("P-0-0361"));
                                        if (switchPosPara != null && switchPosPara.Items != null)
                                        {
                                            // Masking with 0x8FFF clears bits 12 to 14, so items
                                            // of different parameter sets map to one value; for
                                            // example, 0x1234 becomes 0x0234. That value is what
                                            // P-0-0361 slots are compared with and written as.
                                            int nIndexParaInParaset0 = se.Index & 0x8FFF;
                                            if (shouldInclude)
                                            {
                                                // Adding is skipped when the IDN is already listed,
                                                // so repeated calls do not fill slots with
                                                // duplicates.
                                                if (switchPosPara.Items.FirstOrDefault(p =>
                                                {
                                                    var dval = ((SoEDataItem)p).TryGetDoubleValueInUnit(nChn, WhichValue.SetValue, TcLogic.CurrentCulture);
                                                    return dval.HasValue && (int)dval.Value == nIndexParaInParaset0;
                                                }) == null)
                                                {
                                                    // A slot counts as free when it has no value or
                                                    // holds 0, and the first free slot is used. With no
                                                    // free slot, nothing is written and nCnt stays 0.
                                                    SoEDataItem freeSwitchPosData = (SoEDataItem)switchPosPara.Items.FirstOrDefault(p =>
                                                    {
                                                        var dval = ((SoEDataItem)p).TryGetDoubleValueInUnit(nChn, WhichValue.SetValue, TcLogic.CurrentCulture);
                                                        return !dval.HasValue || (int)dval.Value == 0;
                                                    });
                                                    if (freeSwitchPosData != null && freeSwitchPosData.SetDisplayValue(nChn, WhichValue.SetValue, SoE.GetIDNstr((ushort)nIndexParaInParaset0), TcLogic.CurrentCulture, true))
                                                    {
                                                        ++nCnt;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                bool isFound = false;   //whether the IDN exists in the "List of connected parameter sets" yet
                                                List<int> bearableMdtIdxIDNs = new List<int>();//idn bearable of mdtList

                                                // Splits the nonzero slots into the target, which
                                                // sets isFound, and the rest, which keep their
                                                // original order.
                                                foreach (SoEDataItem switchPosData in switchPosPara.Items)
                                                {
                                                    var dval = switchPosData.TryGetDoubleValueInUnit(nChn, WhichValue.SetValue, TcLogic.CurrentCulture);
                                                    if (dval.HasValue)
                                                    {
                                                        int idnOft = (int)dval.Value;
                                                        if (idnOft > 0)
                                                        {
                                                            if (idnOft == nIndexParaInParaset0)
                                                            {
                                                                isFound = true;
                                                            }
                                                            else
                                                            {
                                                                bearableMdtIdxIDNs.Add(idnOft);
                                                            }
                                                        }
                                                    }
                                                }

                                                // Removal rewrites slots only when the target was
                                                // present; otherwise nothing changes.
                                                if (isFound)
                                                {
                                                    if (bearableMdtIdxIDNs.Count == 0)
                                                    {
                                                        // With no other IDN listed, slot 0 is written with
                                                        // IDN 0.
                                                        SoEDataItem sw0Data = (SoEDataItem)switchPosPara.Items[0];
                                                        if (sw0Data.SetDisplayValue(nChn, WhichValue.SetValue, SoE.GetIDNstr(0), TcLogic.CurrentCulture, true))
                                                        {
                                                            ++nCnt;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Rewrites every slot: the remaining IDNs move to
                                                        // the front in order and the tail is zeroed.
                                                        // Example: slots [A, X, B, 0] with X removed become
                                                        // [A, B, 0, 0]. nCnt counts each accepted write.
                                                        for (int n = 0; n < switchPosPara.Items.Count; ++n)
                                                        {
                                                            SoEDataItem sw0Data = (SoEDataItem)switchPosPara.Items[n];
                                                            if (n < bearableMdtIdxIDNs.Count)
                                                            {
                                                                if (sw0Data.SetDisplayValue(nChn, WhichValue.SetValue, SoE.GetIDNstr((ushort)bearableMdtIdxIDNs[n]), TcLogic.CurrentCulture, true))
                                                                {
                                                                    ++nCnt;
                                                                }
                                                            }
                                                            else if (sw0Data.SetDisplayValue(nChn, WhichValue.SetValue, SoE.GetIDNstr(0), TcLogic.CurrentCulture, true))
                                                            {
                                                                ++nCnt;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            // When any slot changed, the P-0-0361 init command is
                                            // ensured, and the startup list is marked for saving
                                            // whatever EnsureSoEInitCmd returns.
                                            if (nCnt > 0)
                                            {
                                                startuplist.EnsureSoEInitCmd(nChn, switchPosPara, isForKV_at);

                                                ++nTotalParaSetCnt;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Reached when ParaSetId is above the prearrangement
                                        // index. Only an informational report is written, and
                                        // P-0-0361 is left unchanged.
                                        WriteReport($"The value of {prepareArrangementPara.IDN}({prepareArrangementPara.Name} " +
                                                    $"should not be less than {se.ParaSetId}", ReportType.Information);
                                    }

                                    if (nTotalParaSetCnt > 0)
                                    {
                                        // One save covers both the P-0-0360 and the P-0-0361 init
                                        // commands.
                                        TcLogic.SaveStartuplist(false, false);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Read-only counterpart of SetIfParameterSetParameterWorks. Returns true only when
        /// ParaSetId is above 0 and not above the P-0-0360 set value, and the masked IDN appears in
        /// a P-0-0361 slot. It works on the caller's list and has no raise-from-0 step, so a
        /// P-0-0360 value of 0 gives false. Any exception also gives false.
        /// </summary>
        internal bool GetIfParameterSetParameterWorks(IDriveTree drvTree, List<ParaData> _parameters, ParaData paraData)
        {
            try
            {
                if (drvTree != null && paraData is SoEDataItem && _parameters != null)
                {
                    int nChn = drvTree is DMInverterChannelType ? (drvTree as DMInverterChannelType).ChnId : 0;
                    var se = paraData as SoEDataItem;
                    if (se.ParaSetId > 0)
                    {
                        var prepareArrangementPara = (SoEData)_parameters.FirstOrDefault(p => p.Index == SoE.GetIDNfromStr("P-0-0360"));
                        if (prepareArrangementPara != null)
                        {
                            var dval0 = prepareArrangementPara.TryGetDoubleValueInUnit(nChn, WhichValue.SetValue, TcLogic.CurrentCulture);
                            if (dval0.HasValue && se.ParaSetId <= (int)dval0.Value)
                            {
                                var switchPosPara = (SoEData)_parameters.FirstOrDefault(p => p.Index == SoE.GetIDNfromStr("P-0-0361"));
                                if (switchPosPara != null && switchPosPara.Items != null)
                                {
                                    // Uses the same 0x8FFF mask as the setter, so both sides
                                    // compare identical values.
                                    int nIndexParaInParaset0 = se.Index & 0x8FFF;
                                    // The pattern "is double dVal0" fails for a null nullable, so
                                    // slots without a set value never match.
                                    return switchPosPara.Items.FirstOrDefault(p => ((SoEDataItem)p).TryGetDoubleValueInUnit(nChn, WhichValue.SetValue, TcLogic.CurrentCulture) is double dVal0
                                                                                        && (int)dVal0 == nIndexParaInParaset0) != null;
                                }
                            }
                        }
                    }
                }
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Makes sure IDN 84 is mapped in the channel's input or output PDO for the linked NC axis.
        /// Returns true when it had to include the entry; the process data is then saved and the
        /// axis relinked. Returns false when the first PDO holding the entry already had it
        /// included; only the NC link to nInData3 is then made. Returns null for no channel, no NC
        /// configuration, no linked axis, a missing PDO, no PDO holding the entry, failed include
        /// attempts, or a reported exception.
        /// </summary>
        public bool? EnsureNcScopeChartWrapper(IDriveTree drvTree)
        {
            try
            {
                if (drvTree is DMInverterChannelType driveChannel)
                {
                    if (TcLogic.NcCncMcConfig != null)
                    {
                        var nChn = driveChannel.ChnId;

                        // An axis without an SmTreeItem counts as not linked, and nothing is
                        // changed.
                        if (TcLogic.NcCncMcConfig.GetLinkedNcCncMcAxis(driveChannel.TcLink.IoItemPathName, driveChannel.ChnId)?.SmTreeItem == null)
                        {
                            return null;
                        }

                        int nIndexOfF14 = 0;
                        _ = driveChannel.Block[nIndexOfF14];
                        List<ParaData> _parameters1 = TcLogic.GetOfflineParameterlist();

                        if (TcLogic.ProcessData != null)
                        {
                            // Same refresh and PDO lookup as ModifyProcessDataDueToOperationMode:
                            // group 3 at channel index plus 16 for inputs, group 2 at plus 24 for
                            // outputs.
                            TcLogic.UpdateProcessDataWithParameters(_parameters1, new int[] { 2, 3 });
                            int nPdoIndex_inDataIn = PdoIndexOffsetForSoEChannel * nChn + 16;
                            var pdo_inDataIn = TcLogic.ProcessData.PdoGroups[3].AllPdos.FirstOrDefault(p => Extra.ParseHexDecStringToInt(p.Pdo.Index.Value) == nPdoIndex_inDataIn);

                            int nPdoIndex_inDataOut = PdoIndexOffsetForSoEChannel * nChn + 24;
                            var pdo_inDataOut = TcLogic.ProcessData.PdoGroups[2].AllPdos.FirstOrDefault(p => Extra.ParseHexDecStringToInt(p.Pdo.Index.Value) == nPdoIndex_inDataOut);

                            // Both PDOs must exist; if either is missing, the method returns null
                            // without touching the other.
                            if (pdo_inDataIn != null && pdo_inDataOut != null)
                            {
                                var pdoArray = new DMPdoType[] { pdo_inDataIn, pdo_inDataOut };
                                // The input PDO is tried first. The loop ends at the first PDO
                                // that holds entry 84, unless its include attempt fails, in which
                                // case it moves on to the output PDO.
                                foreach (var p in pdoArray)
                                {
                                    int nIndex = 84; //S-0-0084
                                    var entry = p.AllEntries.FirstOrDefault(e => Extra.ParseHexDecStringToInt(e.Index.Value) == nIndex);
                                    if (entry != null)
                                    {
                                        if (p.IsEntryIncluded(entry) != true)
                                        {
                                            if (p.IncludeEntry(entry))
                                            {
                                                // Process data is saved before the axis is relinked
                                                // with the same offline parameter list.
                                                TcLogic.SaveProcessData(false);
                                                RelinkNcCncMcAxisAndMore(driveChannel, _parameters1);
                                                return true;
                                            }
                                            else
                                            {
                                                continue;
                                            }
                                        }
                                        else
                                        {
                                            // Already included: only the NC variable link is made,
                                            // and false tells the caller that no mapping changed.
                                            TcLogic.LinkIoPdoEntryWithNcVariable(driveChannel, nIndex, 0, eNcAxisComponentVarSubItem.NcDrive_Inputs_nInData3);
                                            return false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ae)
            {
                // Errors are reported instead of thrown, and the method then returns null like the
                // other no-change cases.
                WriteReport(ae.ToString(), ReportType.Error);
            }

            return null;
        }
    }
}
