/*
 * Builds, applies and reverts a set of probe-unit changes for one inverter channel, and reads
 * probe MUX and limit-switch values from SoE parameters. The changes cover two things: SoE init
 * commands in the startup list, and entries in the channel's AT and MDT process-data PDOs together
 * with their links to NC encoder variables. GetProbeUnitPresettings only collects the proposed
 * items into a ProbeUnitPresettings. SetProbeUnitPresettings carries out the selected items, while
 * ResetProbeUnitPresettings reverts a fixed set of IDNs and entries without using a presetting
 * list. Each of these three methods finds the channel's PDOs the same way: index 16 or 24 plus
 * PdoIndexOffsetForSoEChannel times the channel id, searched in PDO groups 3 and 2.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CalreTra.TcBaseData;
using Privalix.TcDriveCommon;
using static CalreTra.TcBaseData.Extra;

namespace CalreTra.TcDriveManagerLib
{
    public partial class AX5000TcHelper : TcDriveHelperBase, ITcDriveHelper
    {
        #region Probe

        /// <summary>
        /// Returns null unless drvTree is a DMInverterChannelType and _parameters and probeUnitType
        /// are non-null. Otherwise it returns a presettings object whose lists may be empty. It
        /// only fills StartuplistItemPresettingList and the process-data item list through the
        /// New_* helpers. It applies nothing to the startup list or the PDOs;
        /// SetProbeUnitPresettings does that later from the same object.
        /// </summary>
        internal ProbeUnitPresettings GetProbeUnitPresettings(IDriveTree drvTree, List<ParaData> _parameters, ProbeUnitType probeUnitType)
        {
            ProbeUnitPresettings presettings = null;
            if (drvTree != null
                && drvTree is DMInverterChannelType
                && _parameters != null
                && probeUnitType != null)
            {
                presettings = new ProbeUnitPresettings();
                // The channel id selects which channel's value SetDisplayValue writes, and it
                // shifts the PDO indices computed further down.
                int nChn = (drvTree as DMInverterChannelType).ChnId;

                #region Configuration

                //-------------------------------------
                //Don't change the sequence of the code
                //-------------------------------------

                List<SoEData> edcs = new List<SoEData>();//edcs : Enabled Download checked soe data
                // Items in edcs become Add or ChangeLink startup entries. Items in dedcs become
                // Delete entries, and only when an init command for their IDN already exists.
                var dedcs = new List<SoEData>();//dedcs : UnEnabled Download checked soe data

                // Only the restricted NC/CNC option writes new values into IDNs 303 and 307. Every
                // other option queues plain clones of them for deletion, so any init commands for
                // 303 and 307 left over from the restricted mode are removed.
                if (probeUnitType.OperationOption == ProbeUnitOperationOption.RestrictedNcOrCncProbeUnit)
                {
                    var scTrigger1Cfg = (SoEData)LookupSoEDataItem(_parameters, 303, null);
                    var scTrigger1CfgClone = scTrigger1Cfg != null ? (SoEData)scTrigger1Cfg.Clone(null) : null;
                    // The clone of 303 gets the display string "S-0-0405" as its set value for
                    // this channel, parsed with the current culture. It is queued only when
                    // SetDisplayValue reports success, so an unparsable value silently drops the
                    // item.
                    if (scTrigger1CfgClone != null && scTrigger1CfgClone.SetDisplayValue(nChn, WhichValue.SetValue, "S-0-0405", TcLogic.CurrentCulture))
                    {
                        edcs.Add(scTrigger1CfgClone);
                    }

                    var scTriggerReaction = (SoEData)LookupSoEDataItem(_parameters, 307, null);
                    var scTriggerReactionClone = scTriggerReaction != null ? (SoEData)scTriggerReaction.Clone(null) : null;
                    // Same as for 303: the clone of 307 is queued only if setting "S-0-0409"
                    // succeeds.
                    if (scTriggerReactionClone != null && scTriggerReactionClone.SetDisplayValue(nChn, WhichValue.SetValue, "S-0-0409", TcLogic.CurrentCulture))
                    {
                        edcs.Add(scTriggerReactionClone);
                    }
                }
                else
                {
                    var scTrigger1CfgDefault = (SoEData)LookupSoEDataItem(_parameters, 303, null);
                    var scTrigger1CfgDefaultClone = scTrigger1CfgDefault != null ? (SoEData)scTrigger1CfgDefault.Clone(null) : null;
                    if (scTrigger1CfgDefaultClone != null)
                    {
                        dedcs.Add(scTrigger1CfgDefaultClone);
                    }

                    var scTriggerReactionDefault = (SoEData)LookupSoEDataItem(_parameters, 307, null);
                    var scTriggerReactionDefaultClone = scTriggerReactionDefault != null ? (SoEData)scTriggerReactionDefault.Clone(null) : null;
                    if (scTriggerReactionDefaultClone != null)
                    {
                        dedcs.Add(scTriggerReactionDefaultClone);
                    }
                }

                // IDN 169 and P-0-0251 and P-0-0250 are queued for download under every operation
                // option whenever they exist in _parameters. A lookup that returns null just skips
                // that item.
                var scSignalSelectionMUX1 = (SoEData)LookupSoEDataItem(_parameters, 169, null);
                var scSignalSelectionMUX1Clone = scSignalSelectionMUX1 != null ? (SoEData)scSignalSelectionMUX1.Clone(null) : null;
                if (scSignalSelectionMUX1Clone != null)
                {
                    edcs.Add(scSignalSelectionMUX1Clone);
                }

                var measuredValueMUX1 = (SoEData)LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("P-0-0251"), null);
                var measuredValueMUX1Clone = measuredValueMUX1 != null ? (SoEData)measuredValueMUX1.Clone(null) : null;
                if (measuredValueMUX1Clone != null)
                {
                    edcs.Add(measuredValueMUX1Clone);
                }

                var measuredValueMUX2 = (SoEData)LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("P-0-0250"), null);
                var measuredValueMUX2Clone = measuredValueMUX2 != null ? (SoEData)measuredValueMUX2.Clone(null) : null;
                if (measuredValueMUX2Clone != null)
                {
                    edcs.Add(measuredValueMUX2Clone);
                }

                foreach (var scData in edcs)
                {
                    // The Action is Add when no init command with the same IDN exists. It is
                    // ChangeLink when one exists. If Startuplist or SoEInitCmdList is null, the ?.
                    // chain yields null and the item becomes Add.
                    var item = new StartuplistItemPresetting()
                    {
                        Action = TcLogic.Startuplist?.SoEInitCmdList?.FirstOrDefault(s => s.IDN == scData.Index) == null ? PrecesstingActionOption.Add : PrecesstingActionOption.ChangeLink,
                        Parameter = scData,
                        IsSeleted = true,
                    };
                    // Every generated startup item starts selected, so SetProbeUnitPresettings
                    // applies it unless a caller clears IsSeleted.
                    presettings.StartuplistItemPresettingList.Add(item);
                }

                foreach (var scData in dedcs)
                {
                    // For example, if the startup list holds no init command for 303, the clone of
                    // 303 produces no Delete item at all.
                    var init = TcLogic.Startuplist?.SoEInitCmdList?.FirstOrDefault(s => s.IDN == scData.Index);
                    if (init != null)
                    {
                        var item = new StartuplistItemPresetting()
                        {
                            Action = PrecesstingActionOption.Delete,
                            Parameter = scData,
                            IsSeleted = true,
                        };
                        presettings.StartuplistItemPresettingList.Add(item);
                    }
                }

                //set process data PDO
                if (TcLogic.ProcessData != null)
                {
                    // Process data is updated from _parameters for groups 2 and 3, the same group
                    // indices searched for MDT and AT just below.
                    TcLogic.UpdateProcessDataWithParameters(_parameters, new int[] { 2, 3 });

                    // Worked example: for channel 0 the AT PDO is the one whose index parses to 16
                    // and the MDT PDO the one at 24. For channel 1 both indices grow by
                    // PdoIndexOffsetForSoEChannel. Index strings are parsed with
                    // ParseHexDecStringToInt before comparing.
                    int nPdoIndexAT = 16 + PdoIndexOffsetForSoEChannel * nChn;
                    var AT = TcLogic.ProcessData.PdoGroups[3].AllPdos.FirstOrDefault(p => p.Pdo.Index.Value.ParseHexDecStringToInt() == nPdoIndexAT);
                    int nPdoIndexMDT = 24 + PdoIndexOffsetForSoEChannel * nChn;
                    var MDT = TcLogic.ProcessData.PdoGroups[2].AllPdos.FirstOrDefault(p => p.Pdo.Index.Value.ParseHexDecStringToInt() == nPdoIndexMDT);
                    // If either PDO is missing, no process-data items are produced, but the
                    // startup-list items gathered above are still returned.
                    if (AT != null && MDT != null)
                    {
                        // An unconfigured probe unit falls to the else branch. That branch removes
                        // the links and all probe entries whatever OperationOption holds.
                        if (probeUnitType.IsConfigured)
                        {
                            switch (probeUnitType.OperationOption)
                            {
                                // Extended NC and manual operation share one path. It first queues
                                // DeleteLink items for entries 134 and 135 (nCtrl1 and nStatus1).
                                // Entry 405 is then either removed (manual) or added and linked to
                                // nCtrl5 (extended).
                                case ProbeUnitOperationOption.ExtendedNcProbeUnit:
                                case ProbeUnitOperationOption.ManualOperation:
                                    {
                                        presettings.New_DeleteLink_MDT_ProcessDataItemPresetting(TcLogic, drvTree, _parameters, MDT, 134, eNcAxisComponentVarSubItem.NcEncoder_Outputs_nCtrl1);
                                        presettings.New_DeleteLink_AT_ProcessDataItemPresetting(TcLogic, drvTree, _parameters, AT, 135, eNcAxisComponentVarSubItem.NcEncoder_Inputs_nStatus1);

                                        if (probeUnitType.OperationOption == ProbeUnitOperationOption.ManualOperation)
                                        {
                                            presettings.New_Delete_MDT_ProcessDataItemPresetting(_parameters, MDT, 405);
                                        }
                                        else
                                        {
                                            presettings.New_Add_MDT_ProcessDataItemPresetting(TcLogic, drvTree, _parameters, MDT, 405, eNcAxisComponentVarSubItem.NcEncoder_Outputs_nCtrl5, eNcAxisComponentVarSubItem.NcAxisComponentVarSubItem_Unknown);//AT_ProbeUnitSelection
                                        }

                                        // With no ProbeControl, no edge entries are touched. Each
                                        // edge adds or deletes a pair of AT entries: 130 and 409
                                        // for the positive edge, 131 and 410 for the negative
                                        // edge.
                                        if (probeUnitType.ProbeControl != null)
                                        {
                                            if (probeUnitType.ProbeControl.ActivePositiveEdge)
                                            {
                                                // This branch passes nInData3 before nInData2
                                                // (nInData4 before nInData2 for the negative edge).
                                                // The restricted branch passes the same pair in the
                                                // reverse order.
                                                presettings.New_Add_AT_ProcessDataItemPresetting(TcLogic, drvTree, _parameters, AT, 130, eNcAxisComponentVarSubItem.NcEncoder_Inputs_nInData3, eNcAxisComponentVarSubItem.NcEncoder_Inputs_nInData2);
                                                presettings.New_Add_AT_ProcessDataItemPresetting(TcLogic, drvTree, _parameters, AT, 409, eNcAxisComponentVarSubItem.NcEncoder_Inputs_nStatus5, eNcAxisComponentVarSubItem.NcAxisComponentVarSubItem_Unknown);
                                            }
                                            else
                                            {
                                                presettings.New_Delete_AT_ProcessDataItemPresetting(_parameters, AT, 130);
                                                presettings.New_Delete_AT_ProcessDataItemPresetting(_parameters, AT, 409);
                                            }

                                            if (probeUnitType.ProbeControl.ActiveNegativeEdge)
                                            {
                                                presettings.New_Add_AT_ProcessDataItemPresetting(TcLogic, drvTree, _parameters, AT, 131, eNcAxisComponentVarSubItem.NcEncoder_Inputs_nInData4, eNcAxisComponentVarSubItem.NcEncoder_Inputs_nInData2);
                                                presettings.New_Add_AT_ProcessDataItemPresetting(TcLogic, drvTree, _parameters, AT, 410, eNcAxisComponentVarSubItem.NcEncoder_Inputs_nStatus6, eNcAxisComponentVarSubItem.NcAxisComponentVarSubItem_Unknown);
                                            }
                                            else
                                            {
                                                presettings.New_Delete_AT_ProcessDataItemPresetting(_parameters, AT, 131);
                                                presettings.New_Delete_AT_ProcessDataItemPresetting(_parameters, AT, 410);
                                            }
                                        }
                                    }
                                    break;
                                // Restricted mode removes 405 and adds 134 and 135 with their
                                // links. For each active edge it adds only the channel-value entry
                                // (130 or 131) and deletes the status entry (409 or 410). Inactive
                                // edges delete both entries.
                                case ProbeUnitOperationOption.RestrictedNcOrCncProbeUnit:
                                    {
                                        presettings.New_Delete_MDT_ProcessDataItemPresetting(_parameters, MDT, 405);
                                        presettings.New_Add_MDT_ProcessDataItemPresetting(TcLogic, drvTree, _parameters, MDT, 134, eNcAxisComponentVarSubItem.NcEncoder_Outputs_nCtrl1, eNcAxisComponentVarSubItem.NcAxisComponentVarSubItem_Unknown);//RestrictedModule_Basic_ComReg
                                        presettings.New_Add_AT_ProcessDataItemPresetting(TcLogic, drvTree, _parameters, AT, 135, eNcAxisComponentVarSubItem.NcEncoder_Inputs_nStatus1, eNcAxisComponentVarSubItem.NcAxisComponentVarSubItem_Unknown);//RestrictedModule_Basic_ComStat
                                        if (probeUnitType.ProbeControl != null)
                                        {
                                            if (probeUnitType.ProbeControl.ActivePositiveEdge)
                                            {
                                                presettings.New_Add_AT_ProcessDataItemPresetting(TcLogic, drvTree, _parameters, AT, 130, eNcAxisComponentVarSubItem.NcEncoder_Inputs_nInData2, eNcAxisComponentVarSubItem.NcEncoder_Inputs_nInData3);//RestrictedModule_Basic_ChannelValue
                                                presettings.New_Delete_AT_ProcessDataItemPresetting(_parameters, AT, 409);
                                            }
                                            else
                                            {
                                                presettings.New_Delete_AT_ProcessDataItemPresetting(_parameters, AT, 130);
                                                presettings.New_Delete_AT_ProcessDataItemPresetting(_parameters, AT, 409);
                                            }

                                            if (probeUnitType.ProbeControl.ActiveNegativeEdge)
                                            {
                                                presettings.New_Add_AT_ProcessDataItemPresetting(TcLogic, drvTree, _parameters, AT, 131, eNcAxisComponentVarSubItem.NcEncoder_Inputs_nInData2, eNcAxisComponentVarSubItem.NcEncoder_Inputs_nInData4);//RestrictedModule_Basic_ChannelValueExt
                                                presettings.New_Delete_AT_ProcessDataItemPresetting(_parameters, AT, 410);
                                            }
                                            else
                                            {
                                                presettings.New_Delete_AT_ProcessDataItemPresetting(_parameters, AT, 131);
                                                presettings.New_Delete_AT_ProcessDataItemPresetting(_parameters, AT, 410);
                                            }
                                        }
                                    }
                                    break;
                                // Any other OperationOption leaves the process-data list empty
                                // even when the unit is configured.
                                default:
                                    break;
                            }
                        }
                        else
                        {
                            // Unconfigured: unlink 134 and 135 from nCtrl1 and nStatus1, then
                            // delete entry 405 from the MDT and entries 130, 409, 131 and 410 from
                            // the AT.
                            presettings.New_DeleteLink_MDT_ProcessDataItemPresetting(TcLogic, drvTree, _parameters, MDT, 134, eNcAxisComponentVarSubItem.NcEncoder_Outputs_nCtrl1);
                            presettings.New_DeleteLink_AT_ProcessDataItemPresetting(TcLogic, drvTree, _parameters, AT, 135, eNcAxisComponentVarSubItem.NcEncoder_Inputs_nStatus1);
                            presettings.New_Delete_MDT_ProcessDataItemPresetting(_parameters, MDT, 405);
                            presettings.New_Delete_AT_ProcessDataItemPresetting(_parameters, AT, 130);
                            presettings.New_Delete_AT_ProcessDataItemPresetting(_parameters, AT, 409);
                            presettings.New_Delete_AT_ProcessDataItemPresetting(_parameters, AT, 131);
                            presettings.New_Delete_AT_ProcessDataItemPresetting(_parameters, AT, 410);
                        }
                    }
                }
                #endregion
            }
            return presettings;
        }

        /// <summary>
        /// Applies only the selected items of a presetting list to the startup list and to the
        /// channel's PDOs. It returns true when at least one init command or PDO entry actually
        /// changed. It returns false for invalid arguments, when nothing changed, or when any
        /// exception is thrown, because the catch swallows every exception.
        /// </summary>
        internal bool SetProbeUnitPresettings(IDriveTree drvTree, List<ParaData> _parameters, ProbeUnitPresettings presettings)
        {
            try
            {
                if (drvTree != null
                    && drvTree is DMInverterChannelType
                    && _parameters != null
                    && presettings != null)
                {
                    var chnInDrv = drvTree as DMInverterChannelType;
                    int nChn = chnInDrv.ChnId;

                    //modify the check option
                    int nProccesedCnt = 0;
                    // Delete items count when RemoveSoEInitCmd returns the removed command. Every
                    // other action, including ChangeLink, goes through EnsureSoEInitCmd. Those
                    // items count only when it reports CreateNew or UpdateExisted.
                    foreach (var p in presettings.StartuplistItemPresettingList)
                    {
                        if (p.IsSeleted)
                        {
                            if (p.Action == PrecesstingActionOption.Delete)
                            {
                                var removedInit = TcLogic.Startuplist.RemoveSoEInitCmd(nChn, (SoEData)p.Parameter);
                                if (removedInit != null)
                                {
                                    nProccesedCnt++;
                                }
                            }
                            else
                            {
                                // The channel's IsChnDisabled flag is handed to EnsureSoEInitCmd
                                // together with the parameter.
                                Tuple<EthernCATSlaveMailboxSoEInitCmd, Startuplist.EnsureInitCmdRet> rt = TcLogic.Startuplist.EnsureSoEInitCmd(nChn, (SoEData)p.Parameter, chnInDrv.IsChnDisabled);
                                if (rt.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || rt.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                                {
                                    nProccesedCnt++;
                                }
                            }
                        }
                    }

                    // The startup list is saved only when at least one init command changed, so a
                    // run with no effect writes nothing.
                    if (nProccesedCnt > 0)
                    {
                        TcLogic.SaveStartuplist(false, false);
                    }


                    //set process data PDO
                    int nPdoProcesedCnt = 0;
                    if (TcLogic.ProcessData != null)
                    {
                        TcLogic.UpdateProcessDataWithParameters(_parameters, new int[] { 2, 3 });

                        // The PDOs are located exactly as in GetProbeUnitPresettings, reusing
                        // nPdoIndex for the AT value and then the MDT value.
                        int nPdoIndex = 16 + PdoIndexOffsetForSoEChannel * nChn;
                        var AT = TcLogic.ProcessData.PdoGroups[3].AllPdos.FirstOrDefault(p => p.Pdo.Index.Value.ParseHexDecStringToInt() == nPdoIndex);
                        nPdoIndex = 24 + PdoIndexOffsetForSoEChannel * nChn;
                        var MDT = TcLogic.ProcessData.PdoGroups[2].AllPdos.FirstOrDefault(p => p.Pdo.Index.Value.ParseHexDecStringToInt() == nPdoIndex);

                        foreach (var p in presettings.ProcessDataItemPresettingList)
                        {
                            if (p.IsSeleted)
                            {
                                // Items whose Group is AT use the AT PDO; every other group value
                                // uses the MDT PDO.
                                DMPdoType pdo = p.Group == ProcessDataItemPresetting.PdoGroup.AT ? AT : MDT;
                                int nIndex = p.Parameter.Index;
                                // Delete counts when ExcludeEntry on subindex 0 returns true. Add
                                // looks up the entry by its parsed index among AllEntries and
                                // counts when IncludeEntry returns true. DeleteLink and ChangeLink
                                // do not change entries here.
                                if (p.Action == PrecesstingActionOption.Delete
                                    && pdo.ExcludeEntry(nIndex, 0))
                                {
                                    nPdoProcesedCnt = nPdoProcesedCnt + 1;
                                }
                                if (p.Action == PrecesstingActionOption.Add)
                                {
                                    var addedEntry = pdo.AllEntries.FirstOrDefault(e => e.Index.Value.ParseHexDecStringToInt() == nIndex);
                                    if (pdo.IncludeEntry(addedEntry))
                                    {
                                        nPdoProcesedCnt = nPdoProcesedCnt + 1;
                                    }
                                }
                            }
                        }

                        // Link changes happen only in this block, after the process data has been
                        // saved. They therefore run only when at least one entry was included or
                        // excluded.
                        if (nPdoProcesedCnt > 0)
                        {
                            TcLogic.SaveProcessData(false);

                            foreach (var p in presettings.ProcessDataItemPresettingList)
                            {
                                if (p.IsSeleted)
                                {
                                    // Unlinking runs before linking within each item. A ChangeLink
                                    // item therefore drops LinkWithToRemove before LinkWith is
                                    // attached. The Unknown value means "no link" and is skipped.
                                    if (p.Action == PrecesstingActionOption.DeleteLink || p.Action == PrecesstingActionOption.ChangeLink)
                                    {
                                        if (p.LinkWithToRemove != eNcAxisComponentVarSubItem.NcAxisComponentVarSubItem_Unknown)
                                        {
                                            TcLogic.UnLinkIoPdoEntryWithNcVariable(drvTree, p.Parameter.Index, 0, p.LinkWithToRemove);
                                        }
                                    }
                                    // The single | between the last two comparisons evaluates both
                                    // operands but yields the same truth value as ||.
                                    if (p.Action == PrecesstingActionOption.Add || p.Action == PrecesstingActionOption.AddLink | p.Action == PrecesstingActionOption.ChangeLink)
                                    {
                                        if (p.LinkWith != eNcAxisComponentVarSubItem.NcAxisComponentVarSubItem_Unknown)
                                        {
                                            TcLogic.LinkIoPdoEntryWithNcVariable(drvTree, p.Parameter.Index, 0, p.LinkWith);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // True if either the startup list or the process data changed.
                    return nProccesedCnt > 0 || nPdoProcesedCnt > 0;
                }
            }
            catch (Exception ex)
            {

            }
            return false;
        }

        /// <summary>
        /// Restores IDNs 303, 307, 169, P-0-0251 and P-0-0250 to their default values and removes
        /// their init commands. It also excludes the probe entries from the channel's PDOs and
        /// unlinks entries 134 and 135. It returns true whenever the argument checks pass and no
        /// exception occurs, even if nothing changed. It returns false otherwise, because the catch
        /// swallows every exception.
        /// </summary>
        internal bool ResetProbeUnitPresettings(IDriveTree drvTree, List<ParaData> _parameters, ProbeUnitPresettings presettings)
        {
            try
            {
                if (drvTree != null
                    && drvTree is DMInverterChannelType
                    && _parameters != null)
                {
                    int nChn = (drvTree as DMInverterChannelType).ChnId;

                    //modify the check options
                    int nProccesedCnt = 0;
                    // These are the same five IDNs that GetProbeUnitPresettings queues for the
                    // startup list.
                    int[] indexs = new int[] { 303, 307, 169, (int)SoE.GetIDNfromStr("P-0-0251"), (int)SoE.GetIDNfromStr("P-0-0250") };
                    foreach (var index in indexs)
                    {
                        // An IDN missing from _parameters is skipped. The cast assumes any match
                        // is an SoEData.
                        var sc = (SoEData)_parameters.FirstOrDefault(p => p.Index == index);
                        if (sc == null)
                        {
                            continue;
                        }
                        // The default value is converted to its startup-list byte form and written
                        // back as this channel's set value. Then the init command for that IDN is
                        // removed.
                        sc.SetValueFromStartuplistBinaryArr(nChn, WhichValue.SetValue, sc.GetStartuplistBinaryArrFromValue(nChn, WhichValue.DefaultValue), TcLogic.CurrentCulture);
                        var removedInit = TcLogic.Startuplist.RemoveSoEInitCmd(nChn, sc);
                        if (removedInit != null)
                        {
                            nProccesedCnt++;
                        }
                    }

                    // As in SetProbeUnitPresettings, the startup list is saved only if at least
                    // one init command was removed.
                    if (nProccesedCnt > 0)
                    {
                        TcLogic.SaveStartuplist(false, false);
                    }

                    //reset probe unit pdo
                    if (TcLogic.ProcessData != null)
                    {
                        TcLogic.UpdateProcessDataWithParameters(_parameters, new int[] { 2, 3 });

                        int nExcludeCnt = 0;
                        int nPdoIndex = 16 + PdoIndexOffsetForSoEChannel * nChn;
                        var AT = TcLogic.ProcessData.PdoGroups[3].AllPdos.FirstOrDefault(p => p.Pdo.Index.Value.ParseHexDecStringToInt() == nPdoIndex);
                        nPdoIndex = 24 + PdoIndexOffsetForSoEChannel * nChn;
                        var MDT = TcLogic.ProcessData.PdoGroups[2].AllPdos.FirstOrDefault(p => p.Pdo.Index.Value.ParseHexDecStringToInt() == nPdoIndex);
                        if (AT != null && MDT != null)
                        {
                            //exclude AT
                            {
                                // AT entries 130, 409, 131 and 410 and MDT entry 405 are excluded
                                // on subindex 0. Each successful exclusion counts, and the process
                                // data is saved only if the count is above zero.
                                var dic = new Dictionary<DMPdoType, List<int>>();
                                dic.Add(AT, new List<int>() { 130, 409, 131, 410, });
                                dic.Add(MDT, new List<int>() { 405, });
                                foreach (var kv in dic)
                                {
                                    foreach (var v in kv.Value)
                                    {
                                        if (kv.Key.ExcludeEntry(v, 0))
                                        {
                                            nExcludeCnt++;
                                        }
                                    }
                                }

                                if (nExcludeCnt > 0)
                                {
                                    TcLogic.SaveProcessData(false);
                                }
                            }
                        }

                        // The unlinking of 134 and 135 happens whenever ProcessData exists, even
                        // when the AT or MDT PDO was not found.
                        TcLogic.UnLinkIoPdoEntryWithNcVariable(drvTree, 134, 0, eNcAxisComponentVarSubItem.NcEncoder_Outputs_nCtrl1);
                        TcLogic.UnLinkIoPdoEntryWithNcVariable(drvTree, 135, 0, eNcAxisComponentVarSubItem.NcEncoder_Inputs_nStatus1);
                    }

                    return true;
                }
            }
            catch (Exception ex)
            {

            }
            return false;
        }

        /// <summary>
        /// Downloads IDN 169, then P-0-0250, then P-0-0251 from the offline parameter list to this
        /// channel. Each download is awaited before the next one starts. Any IDN that is not in the
        /// list is skipped, and nothing happens for a drvTree that is not a DMInverterChannelType.
        /// </summary>
        internal async Task DownloadProbeUnitConfigParameters(IDriveTree drvTree)
        {
            if (drvTree != null && drvTree is DMInverterChannelType)
            {
                int nChn = (drvTree as DMInverterChannelType).ChnId;
                List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();

                var para = _parameters.FirstOrDefault(p => p.Index == 169);
                if (para != null)
                {
                    await TcLogic.DownloadParameter(para, nChn);
                }

                para = _parameters.FirstOrDefault(p => p.Index == SoE.GetIDNfromStr("P-0-0250"));
                if (para != null)
                {
                    await TcLogic.DownloadParameter(para, nChn);
                }

                para = _parameters.FirstOrDefault(p => p.Index == SoE.GetIDNfromStr("P-0-0251"));
                if (para != null)
                {
                    await TcLogic.DownloadParameter(para, nChn);
                }
            }
        }
        #endregion

        #region Helper for Probe Unit MUX Functions
        /// <summary>
        /// Reads the channel's value of logicParaData, truncated to int, and reports whether the
        /// given MUX is in use. MUX 0 is in use unless the value is 1 or 4; MUX 1 is in use unless
        /// it is 0 or 4. For example, value 2 gives true for both, value 4 false for both, and
        /// value 0 true for MUX 0 only. Any other muxId, an unreadable value or a non-SoEDataItem
        /// gives false.
        /// </summary>
        public bool CheckIfProbeUnitMuxUsed(IDriveTree drvTree, int muxId, ParaData logicParaData, WhichValue whichValue)
        {
            if (drvTree != null
                && drvTree is DMInverterChannelType)
            {
                int nChn = (drvTree as DMInverterChannelType).ChnId;
                if (logicParaData != null
                   &&logicParaData is SoEDataItem)
                {
                    var nMUX = (logicParaData as SoEDataItem).TryGetDoubleValueInUnit(nChn, whichValue, TcLogic.CurrentCulture);
                    if (nMUX != null)
                    {
                        if (muxId == 0)
                        {
                            return (int)nMUX.Value != 1 && (int)nMUX.Value != 4;
                        }
                        else if (muxId == 1)
                        {
                            return (int)nMUX.Value != 0 && (int)nMUX.Value != 4;
                        }
                    }

                }
            }            
            return false;

        }
        /// <summary>
        /// Returns true when the channel's value, truncated to int, is 0. If the value cannot be
        /// read, the parameter is not an SoEDataItem, or drvTree is not a channel, it defaults to
        /// true.
        /// </summary>
        public bool CheckIfProbeUnitMuxHightActiveOn(IDriveTree drvTree, ParaData muxOutParaData, WhichValue whichValue)
	    {
		    if (drvTree != null
                && drvTree is DMInverterChannelType)
            { 
                int nChn = (drvTree as DMInverterChannelType).ChnId;
		        if (muxOutParaData != null
                    && muxOutParaData is SoEDataItem)
                {
                    var nMUX = (muxOutParaData as SoEDataItem).TryGetDoubleValueInUnit(nChn, whichValue, TcLogic.CurrentCulture);
                    if (nMUX != null)
                    {
                        return (int)nMUX.Value == 0;
                    }
                }
            }
            return true;  
               }
        /// <summary>
        /// Same rule as the MUX variant: a value of 0 gives true, and true is also the default when
        /// nothing can be read.
        /// </summary>
        public bool CheckIfProbeUnitLogicHighActiveOn(IDriveTree drvTree, ParaData logicOutParaData, WhichValue whichValue)
        {
            if (drvTree != null
                && drvTree is DMInverterChannelType)
            {
                int nChn = (drvTree as DMInverterChannelType).ChnId;
                if (logicOutParaData != null
                    &&logicOutParaData is SoEDataItem)
                {
                    var nMUX = (logicOutParaData as SoEDataItem).TryGetDoubleValueInUnit(nChn, whichValue, TcLogic.CurrentCulture);
                    if (nMUX != null)
                    {
                        return (int)nMUX.Value == 0;
                    }
                }
            }
            return true;  
               }
        /// <summary>
        /// True only when the channel's value truncates to 1. Every other value, and any case where
        /// the value cannot be read, gives false.
        /// </summary>
        public bool CheckIfProbeUnitEdgeEnabledAct(IDriveTree drvTree, ParaData edgeEnabledParaData, WhichValue whichValue)
        {
            if (drvTree != null
                && drvTree is DMInverterChannelType)
            {
                int nChn = (drvTree as DMInverterChannelType).ChnId;
                if (edgeEnabledParaData != null
                    &&edgeEnabledParaData is SoEDataItem)
                {
                    var nMUX = (edgeEnabledParaData as SoEDataItem).TryGetDoubleValueInUnit(nChn, whichValue, TcLogic.CurrentCulture);
                    if (nMUX != null)
                    {
                        return (int)nMUX.Value == 1;
                    }
                }
            }
            return false;  
        }
        #endregion

        #region Online Mux relevant
        /// <summary>
        /// True when drvTree is non-null and the offline parameter list contains P-0-0805. The
        /// drvTree type and nProbeUnitId play no part in the result.
        /// </summary>
        public bool IsForceMuxSignalPossible(IDriveTree drvTree, int nProbeUnitId)
        {
            if (drvTree != null)
            {
                List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                return LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("P-0-0805"), null) != null;
            }
            return false;
        }

        /// <summary>
        /// Returns the channel's actual value (ActValue, not the set value) truncated to int. It
        /// returns null when drvTree is not a channel, paraData is not an SoEDataItem, or no value
        /// can be read.
        /// </summary>
        public int? GetProbeUnitMuxSignalOnlineId(IDriveTree drvTree, ParaData paraData)
        {
            if (drvTree != null
                && drvTree is DMInverterChannelType)
            {
                int nChn = (drvTree as DMInverterChannelType).ChnId;
                if(paraData != null 
                    &&paraData is SoEDataItem)
                {
                    var nMUX = (paraData as SoEDataItem).TryGetDoubleValueInUnit(nChn, WhichValue.ActValue, TcLogic.CurrentCulture);
                    if (nMUX != null)
                    {
                        return (int)nMUX.Value;
                    }
                }
            }
            return null;
        }
        #endregion

        #region Limit switch

        /// <summary>
        /// Fills the channel's PositionLimitSwitch list from the set values in _parameters,
        /// creating the list first if it is null. Pass 0 handles the positive direction and pass 1
        /// the negative one. Each pass passes the direction and its pass number to
        /// GetLimitSwitchFromPara.
        /// </summary>
        private async Task UpdateLimitSwitchFromPara(IDriveTree drvTree, List<ParaData> _parameters)
        {
            if (drvTree != null && drvTree is DMInverterChannelType && _parameters != null)
            {
                var dmChannel = (DMInverterChannelType)drvTree;
                int nChn = dmChannel.ChnId;

                if (dmChannel.PositionLimitSwitch == null)
                {
                    dmChannel.PositionLimitSwitch = new List<PositionLimitSwitchType>();
                }

                int i = 0;
                while (i < 2)
                {
                    PositionLimitSwitchTypeDirection direction = PositionLimitSwitchTypeDirection.Positive;
                    if (i == 1)
                    {
                        direction = PositionLimitSwitchTypeDirection.Negative;
                    }
                    var s = await GetLimitSwitchFromPara(drvTree, _parameters, nChn, direction, i, WhichValue.SetValue);
                    // A null result leaves any existing entry for that direction untouched.
                    if (s != null)
                    {

                        // An existing entry for the direction is updated in place, copying
                        // Configuration, InputNo and Reaction, so other references to that object
                        // see the new values. Only a missing direction gets the new object
                        // appended.
                        var limit = dmChannel.PositionLimitSwitch.FirstOrDefault(l => l.Direction == direction);
                        if (limit == null)
                        {
                            dmChannel.PositionLimitSwitch.Add(s);
                        }
                        else
                        {
                            limit.Configuration = s.Configuration;
                            limit.InputNo = s.InputNo;
                            limit.Reaction = s.Reaction;
                        }
                    }
                    i++;
                }
            }
        }
        #endregion
    }
}
