/*
 * Turns a probe unit configuration for one AX5000 inverter channel into drive parameter values,
 * start-up list commands, process data entries and NC links. TrySetProbeUnitParameter writes the
 * items named Bit0, Bit1, Bit5 and Bit8 of parameter 0x00A9 and sub-items of "P-0-0250" and
 * "P-0-0251" into the channel's set values. It collects the top-level SoEData of each item it
 * changed, then adds or removes their init commands in the start-up list according to
 * IsConfigured, saving the list only when it changed. It then calls
 * TryModifyProcessDataAndNcLinksForProbeUnit, which includes or excludes entries in the channel's
 * input and output PDOs and, if any entry changed, saves the process data and links selected
 * entries to NC encoder variables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using TwinCAT.Ads;
using CalreTra.TcBaseData;
using System.Linq.Expressions;

namespace CalreTra.TcDriveManagerLib
{
    using ComponentList = List<ITcDriveHelper>;

    public partial class AX5000TcHelper : TcDriveHelperBase, ITcDriveHelper
    {
        /// <summary>
        /// Returns null when the inputs are unusable or when no parameter item accepted a value,
        /// and a valid VerifyResult otherwise. Values are written as invariant-free strings through
        /// SetDisplayValue using TcLogic.CurrentCulture, so each numeric code below is passed as
        /// its decimal text.
        /// </summary>
        private VerifyResult TrySetProbeUnitParameter(IDriveTree drvTree, List<ParaData> _parameters, ProbeUnitType probeUnitType)
        {
            VerifyResult retRes = null;
            // Only inverter channel nodes are handled; any other tree node, or a null parameter
            // list or probe unit, falls straight through to return null.
            if (null != drvTree && drvTree is DMInverterChannelType && null != _parameters && null != probeUnitType)
            {
                DMInverterChannelType invChn = drvTree as DMInverterChannelType;
                int chnId = invChn.ChnId;
                // Counts every item whose SetDisplayValue returned true; it gates both the
                // start-up list update and the process data step.
                int nSoEModifierCount = 0;
                // Holds one top-level SoEData per Index, so several sub-items of the same
                // parameter (for example Bit0 and Bit1 of 0x00A9) add their parent only once and
                // get a single init command.
                List<SoEData> lstModifiedSoE = new List<SoEData>();
                if (null != probeUnitType.ProbeControl)
                {
                    // When the probe unit is not configured both edge bits are forced to 0,
                    // whatever ProbeControl says; Mode, AutoActivation, the multiplexers, Logic
                    // and the value source are written regardless of IsConfigured.
                    int nValue = probeUnitType.IsConfigured && probeUnitType.ProbeControl.ActivePositiveEdge ? 1 : 0;
                    SoEDataItem soeDataItemPosEdge = LookupSoEDataItem(_parameters, 0x00A9, "Bit0");
                    if(null != soeDataItemPosEdge && soeDataItemPosEdge.SetDisplayValue(chnId, WhichValue.SetValue, nValue.ToString(), TcLogic.CurrentCulture, false))
                    {
                        // The parent is looked up by the item's Index, relying on sub-items
                        // sharing the Index of their top-level parameter.
                        if(null == lstModifiedSoE.FirstOrDefault(s => s.Index == soeDataItemPosEdge.Index))
                            lstModifiedSoE.Add(soeDataItemPosEdge.GetTopPara() as SoEData);
                        ++nSoEModifierCount;
                    }
                    nValue = probeUnitType.IsConfigured && probeUnitType.ProbeControl.ActiveNegativeEdge ? 1 : 0;
                    SoEDataItem soeDataItemNegEdge = LookupSoEDataItem(_parameters, 0x00A9, "Bit1");
                    if (null != soeDataItemNegEdge && soeDataItemNegEdge.SetDisplayValue(chnId, WhichValue.SetValue, nValue.ToString(), TcLogic.CurrentCulture, false))
                    {
                        if (null == lstModifiedSoE.FirstOrDefault(s => s.Index == soeDataItemNegEdge.Index))
                            lstModifiedSoE.Add(soeDataItemNegEdge.GetTopPara() as SoEData);
                        ++nSoEModifierCount;
                    }
                }
                // ContinousMeasuring writes 1 into Bit5; every other mode writes 0.
                uint uNice = (probeUnitType.Mode == ProbeUnitTypeMode.ContinousMeasuring) ? (uint)1 : (uint)0;
                SoEDataItem soedataitemMode = LookupSoEDataItem(_parameters, 0x00A9, "Bit5");
                if (null != soedataitemMode && soedataitemMode.SetDisplayValue(chnId, WhichValue.SetValue, uNice.ToString(), TcLogic.CurrentCulture, false))
                {
                    if (null == lstModifiedSoE.FirstOrDefault(s => s.Index == soedataitemMode.Index))
                        lstModifiedSoE.Add(soedataitemMode.GetTopPara() as SoEData);
                    ++nSoEModifierCount;
                }
                // ActivationWithCommand writes 1 into Bit8; any other activation setting writes 0.
                uint uLen = (probeUnitType.AutoActivation == ProbeUnitTypeAutoActivation.ActivationWithCommand) ? (uint)1 : (uint)0;
                SoEDataItem soedataitemActivation = LookupSoEDataItem(_parameters, 0x00A9, "Bit8");
                if (null != soedataitemActivation && soedataitemActivation.SetDisplayValue(chnId, WhichValue.SetValue, uLen.ToString(), TcLogic.CurrentCulture, false))
                {
                    if (null == lstModifiedSoE.FirstOrDefault(s => s.Index == soedataitemActivation.Index))
                        lstModifiedSoE.Add(soedataitemActivation.GetTopPara() as SoEData);
                    ++nSoEModifierCount;
                }
                // Multiplexer 1 only takes a digital input number as its signal; without a
                // DigitalIO source the signal item is left as it is but the negation item is still
                // written.
                if (null != probeUnitType.Mux[0])
                {
                    if (null != probeUnitType.Mux[0].HardwareSignal && null != probeUnitType.Mux[0].HardwareSignal.DigitalIO)
                    {
                        DigitalIoType digitalIo = probeUnitType.Mux[0].HardwareSignal.DigitalIO;
                        SoEDataItem soedataitemMux1Signal = LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("P-0-0251"), "nMultiplexer1.nSignal");
                        if (null != soedataitemMux1Signal && soedataitemMux1Signal.SetDisplayValue(chnId, WhichValue.SetValue, digitalIo.Number.ToString(), TcLogic.CurrentCulture, false))
                        {
                            if (null == lstModifiedSoE.FirstOrDefault(s => s.Index == soedataitemMux1Signal.Index))
                                lstModifiedSoE.Add(soedataitemMux1Signal.GetTopPara() as SoEData);
                            ++nSoEModifierCount;
                        }
                    }
                    // Negation is the inverse of HighActive: a high-active input writes 0, a
                    // low-active one writes 1.
                    uint uNeg = probeUnitType.Mux[0].HighActive ? (uint)0 : (uint)1;
                    SoEDataItem soedataitemMux1OutNegation = LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("P-0-0251"), "nMultiplexer1.nNeg");
                    if (null != soedataitemMux1OutNegation && soedataitemMux1OutNegation.SetDisplayValue(chnId, WhichValue.SetValue, uNeg.ToString(), TcLogic.CurrentCulture, false))
                    {
                        if (null == lstModifiedSoE.FirstOrDefault(s => s.Index == soedataitemMux1OutNegation.Index))
                            lstModifiedSoE.Add(soedataitemMux1OutNegation.GetTopPara() as SoEData);
                        ++nSoEModifierCount;
                    }
                }
                if (null != probeUnitType.Mux[1])
                {
                    // Stays null when multiplexer 2 has no usable source, in which case the signal
                    // item is not written.
                    int? uNoO2 = null;
                    if (null != probeUnitType.Mux[1].HardwareSignal)
                    {
                        if (null != probeUnitType.Mux[1].HardwareSignal.DigitalIO)
                            uNoO2 = probeUnitType.Mux[1].HardwareSignal.DigitalIO.Number;
                        // Connector is checked after DigitalIO, so if both are present the
                        // connector code wins: ReferenceSignalFeedback1 gives 8, any other source
                        // gives 9. A software signal is only considered when HardwareSignal is
                        // null and needs a non-empty ParameterIndexPath, giving 10.
                        if (null != probeUnitType.Mux[1].HardwareSignal.Connector)
                            uNoO2 = (probeUnitType.Mux[1].HardwareSignal.Connector.Source == ProbeUnitTypeOtherConnectorSourceType.ReferenceSignalFeedback1) ? 8 : 9;
                    }
                    else if (null != probeUnitType.Mux[1].SoftwareSignal && !String.IsNullOrEmpty(probeUnitType.Mux[1].SoftwareSignal.ParameterIndexPath))
                        uNoO2 = 10;
                    if (null != uNoO2)
                    {
                        SoEDataItem soedataitemMux2Signal = LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("P-0-0251"), "nMultiplexer2.nSignal");
                        if (null != soedataitemMux2Signal && soedataitemMux2Signal.SetDisplayValue(chnId, WhichValue.SetValue, uNoO2.Value.ToString(), TcLogic.CurrentCulture, false))
                        {
                            if (null == lstModifiedSoE.FirstOrDefault(s => s.Index == soedataitemMux2Signal.Index))
                                lstModifiedSoE.Add(soedataitemMux2Signal.GetTopPara() as SoEData);
                            ++nSoEModifierCount;
                        }
                    }
                    uint uNegO2 = probeUnitType.Mux[1].HighActive ? (uint)0 : (uint)1;
                    SoEDataItem soedataitemMux2OutNegation = LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("P-0-0251"), "nMultiplexer2.nNeg");
                    if (null != soedataitemMux2OutNegation && soedataitemMux2OutNegation.SetDisplayValue(chnId, WhichValue.SetValue, uNegO2.ToString(), TcLogic.CurrentCulture, false))
                    {
                        if (null == lstModifiedSoE.FirstOrDefault(s => s.Index == soedataitemMux2OutNegation.Index))
                            lstModifiedSoE.Add(soedataitemMux2OutNegation.GetTopPara() as SoEData);
                        ++nSoEModifierCount;
                    }
                }
                if (null != probeUnitType.Logic)
                {
                    int? uLogicOp = null;
                    // Maps the operation to a code: Mux1 is 0, Mux2 is 1, Mux1AndMux2 is 2,
                    // Mux1AndRisingEdgeMux2 is 3 and Mux1OrMux2 is 5; any other operation leaves
                    // uLogicOp null and the logic item untouched.
                    if (ProbeUnitTypeLogicLogicOperation.Mux1 == probeUnitType.Logic.LogicOperation)
                        uLogicOp = 0;
                    else if (ProbeUnitTypeLogicLogicOperation.Mux2 == probeUnitType.Logic.LogicOperation)
                        uLogicOp = 1;
                    else if (ProbeUnitTypeLogicLogicOperation.Mux1AndMux2 == probeUnitType.Logic.LogicOperation)
                        uLogicOp = 2;
                    else if (ProbeUnitTypeLogicLogicOperation.Mux1AndRisingEdgeMux2 == probeUnitType.Logic.LogicOperation)
                        uLogicOp = 3;
                    else if (ProbeUnitTypeLogicLogicOperation.Mux1OrMux2 == probeUnitType.Logic.LogicOperation)
                        uLogicOp = 5;
                    // The negation item below is written even when the operation code was not set.
                    if (null != uLogicOp)
                    {
                        SoEDataItem soedataitemLogic = LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("P-0-0251"), "nLogic.nLogic");
                        if (null != soedataitemLogic && soedataitemLogic.SetDisplayValue(chnId, WhichValue.SetValue, uLogicOp.Value.ToString(), TcLogic.CurrentCulture, false))
                        {
                            if (null == lstModifiedSoE.FirstOrDefault(s => s.Index == soedataitemLogic.Index))
                                lstModifiedSoE.Add(soedataitemLogic.GetTopPara() as SoEData);
                            ++nSoEModifierCount;
                        }
                    }
                    uint uNegLogic = probeUnitType.Logic.HighActive ? (uint)0 : (uint)1;
                    SoEDataItem soedataitemLogicOutNegation = LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("P-0-0251"), "nLogic.nNeg");
                    if (null != soedataitemLogicOutNegation && null != soedataitemLogicOutNegation && soedataitemLogicOutNegation.SetDisplayValue(chnId, WhichValue.SetValue, uNegLogic.ToString(), TcLogic.CurrentCulture, false))
                    {
                        if (null == lstModifiedSoE.FirstOrDefault(s => s.Index == soedataitemLogicOutNegation.Index))
                            lstModifiedSoE.Add(soedataitemLogicOutNegation.GetTopPara() as SoEData);
                        ++nSoEModifierCount;
                    }
                }
                // Feedback1Value selects 1 in "nValueSource" of "P-0-0250"; every other source
                // selects 0.
                uint uValueSrc = (ProbeUnitTypeProbeValueSource.Feedback1Value == probeUnitType.ProbeValueSource) ? (uint)1 : (uint)0;
                SoEDataItem soedataitemValueSrc = LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("P-0-0250"), "nValueSource");
                if (null != soedataitemValueSrc && soedataitemValueSrc.SetDisplayValue(chnId, WhichValue.SetValue, uValueSrc.ToString(), TcLogic.CurrentCulture, false))
                {
                    if (null == lstModifiedSoE.FirstOrDefault(s => s.Index == soedataitemValueSrc.Index))
                        lstModifiedSoE.Add(soedataitemValueSrc.GetTopPara() as SoEData);
                    ++nSoEModifierCount;
                }
                // Nothing is sent to the start-up list or process data unless at least one item
                // accepted its new value.
                if (null == retRes && nSoEModifierCount > 0)
                {
                    int countSoeChanged = 0;
                    foreach (SoEData soeData in lstModifiedSoE)
                    {
                        // A configured unit ensures an init command for each changed parameter,
                        // counting only newly created or updated commands; an unconfigured unit
                        // removes them, counting each removal that returned a command.
                        if (probeUnitType.IsConfigured)
                        {
                            var ret_chg_flag = TcLogic.Startuplist.EnsureSoEInitCmd(chnId, soeData, invChn.IsChnDisabled);
                            if (Startuplist.EnsureInitCmdRet.CreateNew == ret_chg_flag.Item2 || Startuplist.EnsureInitCmdRet.UpdateExisted == ret_chg_flag.Item2)
                                ++countSoeChanged;
                        }
                        else
                        {
                            // Removal for an unconfigured unit is why the edge bits were cleared
                            // above: the drive falls back to its own values once the init command
                            // is gone.
                            var mboxCmd = TcLogic.Startuplist.RemoveSoEInitCmd(chnId, soeData);
                            if(null != mboxCmd)
                                ++countSoeChanged;
                        }
                    }
                    // The start-up list is saved only when a command was actually added, updated
                    // or removed, so repeated calls with the same settings do not rewrite it.
                    if (countSoeChanged > 0)
                        TcLogic.SaveStartuplist(false, false);
                    // Process data and NC links are revisited whenever a parameter value changed,
                    // even if the start-up list itself was unchanged.
                    TryModifyProcessDataAndNcLinksForProbeUnit(drvTree, _parameters, probeUnitType);
                    retRes = new VerifyResult { IsValid = true };
                }
            }
            return retRes;
        }

        /// <summary>
        /// Builds four lists of PDO entry indices, entries to include and to exclude for the input
        /// and output PDO, from IsConfigured, OperationOption and the edge flags, then applies them
        /// to the channel's PDOs.
        /// </summary>
        private void TryModifyProcessDataAndNcLinksForProbeUnit(IDriveTree drvTree, List<ParaData> _parameters, ProbeUnitType probeUnitType)
        {
            if (null != drvTree && drvTree is DMInverterChannelType && null != _parameters && null != probeUnitType)
            {
                DMInverterChannelType invChn = drvTree as DMInverterChannelType;
                int chnId = invChn.ChnId;
                // lstInp and lstOut also drive the NC linking at the end, so only included entries
                // get linked; excluded ones are not unlinked here.
                List<int> lstInp = new List<int>();
                List<int> lstOut = new List<int>();
                List<int> lstInputExc = new List<int>();
                List<int> lstOutputExc = new List<int>();
                // Example: ExtendedNcProbeUnit with only the positive edge active gives lstOut
                // {405}, lstInp {130, 409} and lstInputExc {131, 410}; ManualOperation gives the
                // same input lists but moves 405 into lstOutputExc.
                if (probeUnitType.IsConfigured)
                {
                    ProbeUnitOperationOption opOption = probeUnitType.OperationOption;
                    // An operation option other than the three handled ones leaves all four lists
                    // empty, so no PDO entry is changed.
                    if (ProbeUnitOperationOption.ExtendedNcProbeUnit == opOption || ProbeUnitOperationOption.ManualOperation == opOption)
                    {
                        if(ProbeUnitOperationOption.ManualOperation == opOption)
                            lstOutputExc.Add(405);
                        else
                            lstOut.Add(405);
                        if (null != probeUnitType.ProbeControl)
                        {
                            if (probeUnitType.ProbeControl.ActivePositiveEdge)
                            {
                                lstInp.Add(130);
                                lstInp.Add(409);
                            }
                            else
                            {
                                lstInputExc.Add(130);
                                lstInputExc.Add(409);
                            }
                            if (probeUnitType.ProbeControl.ActiveNegativeEdge)
                            {
                                lstInp.Add(131);
                                lstInp.Add(410);
                            }
                            else
                            {
                                lstInputExc.Add(131);
                                lstInputExc.Add(410);
                            }
                        }
                    }
                    else if(ProbeUnitOperationOption.RestrictedNcOrCncProbeUnit == opOption)
                    {
                        // The restricted option always excludes 405 and entries 409 and 410,
                        // includes 134 and 135, and includes 130 or 131 only for an active edge.
                        lstOutputExc.Add(405);
                        lstInp.Add(134); 
                        lstInp.Add(135);
                        if (null != probeUnitType.ProbeControl)
                        {
                            if (probeUnitType.ProbeControl.ActivePositiveEdge)
                            {
                                lstInp.Add(130);
                                lstInputExc.Add(409);
                            }
                            else
                            {
                                lstInputExc.Add(130);
                                lstInputExc.Add(409);
                            }
                            if (probeUnitType.ProbeControl.ActiveNegativeEdge)
                            {
                                lstInp.Add(131);
                                lstInputExc.Add(410);
                            }
                            else
                            {
                                lstInputExc.Add(131);
                                lstInputExc.Add(410);
                            }
                        }
                    }
                }
                else
                {
                    // An unconfigured unit excludes every probe entry from both PDOs and includes
                    // nothing, so no links are created afterwards.
                    lstOutputExc.Add(405);
                    lstInputExc.Add(130);
                    lstInputExc.Add(409);
                    lstInputExc.Add(131);
                    lstInputExc.Add(410);
                }
                // Without process data no PDO change or NC link is attempted.
                if (null != TcLogic.ProcessData)
                {
                    TcLogic.UpdateProcessDataWithParameters(_parameters, new int[] { 2, 3 });//To be control PDOs in Ups list, since this function is called while SOE changed, not equal to PDO changed.
                    int countModified = 0;
                    // The input PDO of a channel is found by index 0x10 plus a per-channel offset
                    // in PDO group 3; channel 0 uses 0x10 itself. Index strings are parsed with
                    // ParseHexDecStringToInt, so hex and decimal notation both match.
                    int nPdoIndex = 0x10 + PdoIndexOffsetForSoEChannel * chnId;
                    DMPdoType inpPdo = TcLogic.ProcessData.PdoGroups[3].AllPdos.FirstOrDefault(p => Extra.ParseHexDecStringToInt(p.Pdo.Index.Value) == nPdoIndex);
                    if (null != inpPdo)
                    {
                        foreach (int nIndex in lstInputExc)
                        {
                            // Entries are excluded at sub-index 0; only calls that report a change
                            // add to countModified.
                            if (inpPdo.ExcludeEntry(nIndex, 0))
                                ++countModified;
                        }
                        foreach(int nIndex in lstInp)
                        {
                            // The entry is looked up among all entries of the PDO by parsed index
                            // before it is passed to IncludeEntry.
                            EtherCATSlavePdoEntryType eType = inpPdo.AllEntries.FirstOrDefault(e => Extra.ParseHexDecStringToInt(e.Index.Value) == nIndex);
                            if (inpPdo.IncludeEntry(eType))
                                ++countModified;
                        }
                    }
                    // The output PDO uses index 0x18 plus the same per-channel offset, searched in
                    // PDO group 2.
                    nPdoIndex = 0x18 + PdoIndexOffsetForSoEChannel * chnId;
                    DMPdoType outPdo = TcLogic.ProcessData.PdoGroups[2].AllPdos.FirstOrDefault(p => Extra.ParseHexDecStringToInt(p.Pdo.Index.Value) == nPdoIndex);
                    if (null != outPdo)
                    {
                        foreach (int nIndex in lstOutputExc)
                        {
                            if (outPdo.ExcludeEntry(nIndex, 0))
                                ++countModified;
                        }
                        foreach (int nIndex in lstOut)
                        {
                            EtherCATSlavePdoEntryType eType = outPdo.AllEntries.FirstOrDefault(e => Extra.ParseHexDecStringToInt(e.Index.Value) == nIndex);
                            if (outPdo.IncludeEntry(eType))
                                ++countModified;
                        }
                    }
                    // Process data is saved and links are made only when at least one include or
                    // exclude call reported a change.
                    if(countModified > 0)
                    {
                        TcLogic.SaveProcessData(false);
                        // The first pass links output entries from lstOut, the second pass
                        // switches to lstInp for the input entries.
                        List<int> lstTmpLinks = lstOut;
                        for (int i = 0; i < 2; ++i)
                        {
                            if (1 == i)
                                lstTmpLinks = lstInp;
                            foreach(int nIndex in lstTmpLinks)
                            {
                                // Only entries 405, 130, 409, 131 and 410 are linked, each to its
                                // fixed NC encoder sub-item; 134 and 135 are included in the PDO
                                // but get no link here.
                                if (405 == nIndex)
                                    TcLogic.LinkIoPdoEntryWithNcVariable(drvTree, nIndex, 0, eNcAxisComponentVarSubItem.NcEncoder_Outputs_nCtrl5);
                                else if (130 == nIndex)
                                    TcLogic.LinkIoPdoEntryWithNcVariable(drvTree, nIndex, 0, eNcAxisComponentVarSubItem.NcEncoder_Inputs_nInData3);
                                else if (409 == nIndex)
                                    TcLogic.LinkIoPdoEntryWithNcVariable(drvTree, nIndex, 0, eNcAxisComponentVarSubItem.NcEncoder_Inputs_nStatus5);
                                else if (131 == nIndex)
                                    TcLogic.LinkIoPdoEntryWithNcVariable(drvTree, nIndex, 0, eNcAxisComponentVarSubItem.NcEncoder_Inputs_nInData4);
                                else if (410 == nIndex)
                                    TcLogic.LinkIoPdoEntryWithNcVariable(drvTree, nIndex, 0, eNcAxisComponentVarSubItem.NcEncoder_Inputs_nStatus6);
                            }
                        }
                    }
                }
            }
        }
    }
}
