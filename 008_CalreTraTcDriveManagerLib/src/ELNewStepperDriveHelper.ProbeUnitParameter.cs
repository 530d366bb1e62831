/*
 * Applies one probe unit's settings for a stepper drive channel to the TwinCAT process data and
 * startup list. TrySetProbeUnitParameter first finds the channel's probe control and status PDOs,
 * then resolves the CoE entries for the positive and negative edge for the active protocol. Next
 * it includes, excludes, adds or removes those entries, and writes the source and value-source
 * parameters as CoE init commands. Two counters record the changes so that the process data and
 * startup list are saved, and the NC axis relinked, only when something changed and no error
 * occurred. The final method reads the offline parameter list and passes it to the list-based
 * overload.
 */
using Privalix.TcDriveCommon.Systems;
using CalreTra.TcDriveBase;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CalreTra.TcDriveManagerLib
{
    public partial class ELNewStepperDriveHelper : EL7TcDriveHelperBase, ITcDriveHelper
    {
        /// <summary>
        /// Returns null when the inputs are unusable, process data is absent or nothing changed.
        /// Returns an error result if any step failed, and a result with IsValid true after saving
        /// changes.
        /// </summary>
        protected override VerifyResult TrySetProbeUnitParameter(IDriveTree drvTree, List<ParaData> _parameters, ProbeUnitType probeUnit)
        {
            var vr = default(VerifyResult);
            // Only inverter channel nodes carry a ChnId and a ProbeUnit collection, so any other
            // tree node falls through and returns null.
            if (drvTree != null && drvTree is DMInverterChannelType && _parameters != null && probeUnit != null)
            {
                var axis = (DMInverterChannelType)drvTree;
                var _chnId = axis.ChnId;
                if (TcLogic.ProcessData != null)
                {
                    var offsetChnBase = ELNewStepper_PdoChnIndexOffset;
                    // Each channel shifts the PDO indices by the same stride, so channel 0 uses
                    // 0x1607 for control and 0x1A07 for status, and later channels add ChnId times
                    // the offset.
                    var probeUnitCtrlPdoIndex = 0x1607 + (offsetChnBase * _chnId);
                    var probeUnitStatusPdoIndex = 0x1A07 + (offsetChnBase * _chnId);
                    DMPdoType ptProbeUnitCtrl = null, ptProbeUnitStatus = null;
                    int[] grpPdo_ProbeUnit = { 2, 3 };
                    // Groups 2 and 3 go through this update before they are searched, so the
                    // lookup sees process data that reflects the current parameter list.
                    TcLogic.UpdateProcessDataWithParameters(_parameters, grpPdo_ProbeUnit);
                    foreach (var cGroup in grpPdo_ProbeUnit)
                    {
                        DMPdoList grp = null;
                        // A missing or null group is skipped. If both groups hold a matching PDO,
                        // the one found in group 3 overwrites the one from group 2.
                        if (TcLogic.ProcessData.PdoGroups.TryGetValue((int)cGroup, out grp) && grp != null)
                        {
                            // PDO indices are stored as text, so each one is parsed to an int
                            // before it is compared with the computed index.
                            var pt = grp.AllPdos.FirstOrDefault(p => p.Pdo?.Index?.Value != null &&
                                                     CalreTra.TcBaseData.Extra.ParseHexDecStringToInt(p.Pdo.Index.Value) == probeUnitCtrlPdoIndex);
                            if (pt != null)
                                ptProbeUnitCtrl = pt;
                            pt = grp.AllPdos.FirstOrDefault(p => p.Pdo?.Index?.Value != null &&
                                                  CalreTra.TcBaseData.Extra.ParseHexDecStringToInt(p.Pdo.Index.Value) == probeUnitStatusPdoIndex);
                            if (pt != null)
                                ptProbeUnitStatus = pt;
                        }
                    }
                    // rChg counts process-data changes and csChg counts startup-list changes, and
                    // these counts decide what gets saved at the end.
                    int rChg = 0, csChg = 0;
                    var _nodeObjId = axis.ChnId;
                    // Edge entries are added to or removed from group 3 only.
                    int[] grpCoE_ProbeUnit = { 3 };
                    String sProbeUnitID = probeUnit.ID.ToString();

                    // For MDP742 the edge entries share one channel object, and sub-index 0x11 +
                    // 2*ID picks the edge, so probe 0 uses 0x11 and 0x12, and probe 1 uses 0x13
                    // and 0x14.
                    int _idxPD_posEdgeInMDP742 = 0x6001 + (_nodeObjId * ELNewStepper_ModuleChnIndexOffset_MDP742);
                    int _idxPD_negEdgeInMDP742 = 0x6001 + (_nodeObjId * ELNewStepper_ModuleChnIndexOffset_MDP742);
                    // For DS402 each edge has its own object, so probe 1 on node 0 gives 0x60BC
                    // for the positive edge and 0x60BD for the negative edge.
                    int _idxPD_posEdgeInDS402 = 0x60BA + 2 * probeUnit.ID + (_nodeObjId * ELNewStepper_ModuleChnIndexOffset_DS402);
                    int _idxPD_negEdgeInDS402 = 0x60BB + 2 * probeUnit.ID + (_nodeObjId * ELNewStepper_ModuleChnIndexOffset_DS402);
                    int ds402PosEdgeSubIdx = 0x11 + 2 * probeUnit.ID;
                    int ds402NegEdgeSubIdx = 0x12 + 2 * probeUnit.ID;
                    // Under DS402 the DS402 indices replace the MDP742 ones and the sub-index
                    // becomes 0, because the object itself already selects the edge.
                    if (TcLogic.ProtocalType == EcProtocolType.CoE_DS402)
                    {
                        _idxPD_posEdgeInMDP742 = _idxPD_posEdgeInDS402;
                        ds402PosEdgeSubIdx = 0;
                        _idxPD_negEdgeInMDP742 = _idxPD_negEdgeInDS402;
                        ds402NegEdgeSubIdx = 0;
                    }
                    CoEDataItem positivePdo = LookupCoEDataItem(_parameters, _idxPD_posEdgeInMDP742, ds402PosEdgeSubIdx);
                    CoEDataItem negativePdo = LookupCoEDataItem(_parameters, _idxPD_negEdgeInMDP742, ds402NegEdgeSubIdx);
                    // Without both edge entries in the parameter list, nothing in the PDO or
                    // source handling below runs.
                    if (positivePdo != null && negativePdo != null)
                    {
                        // A unit that is not configured follows the else branch, which removes its
                        // edge entries.
                        if (probeUnit.IsConfigured == true)
                        {
                            if (ptProbeUnitCtrl != null && ptProbeUnitCtrl.IsIncluded == false)
                            {
                                ptProbeUnitCtrl.IsIncluded = true;
                                rChg++;
                            }
                            if (ptProbeUnitStatus != null && ptProbeUnitStatus.IsIncluded == false)
                            {
                                ptProbeUnitStatus.IsIncluded = true;
                                rChg++;
                            }
                            // Each edge flag independently adds or removes its own entry, and a
                            // missing SubIndex is treated as 0.
                            if (probeUnit.ProbeControl.ActivePositiveEdge == true)
                                EnsureAddProbeUnitProcessDataEntry(positivePdo.Index, positivePdo.SubIndex.HasValue ? positivePdo.SubIndex.Value : 0, grpCoE_ProbeUnit, ref rChg);
                            else
                                EnsureRemoveProbeUnitPdo(positivePdo.Index, positivePdo.SubIndex.HasValue ? positivePdo.SubIndex.Value : 0, grpCoE_ProbeUnit, ref rChg);
                            if (probeUnit.ProbeControl.ActiveNegativeEdge == true)
                                EnsureAddProbeUnitProcessDataEntry(negativePdo.Index, negativePdo.SubIndex.HasValue ? negativePdo.SubIndex.Value : 0, grpCoE_ProbeUnit, ref rChg);
                            else
                                EnsureRemoveProbeUnitPdo(negativePdo.Index, negativePdo.SubIndex.HasValue ? negativePdo.SubIndex.Value : 0, grpCoE_ProbeUnit, ref rChg);
                        }
                        else
                        {
                            // remove the probe unit PDOs if the other probe unit is not configured either
                            var nAnotherOne = (probeUnit.ID == 0 ? 1 : 0);
                            // The partner is unit 1 when this is unit 0, and unit 0 for any other
                            // ID.
                            var anotherProbeUnit = axis.ProbeUnit.FirstOrDefault(p => p.ID == nAnotherOne);
                            // The control and status PDOs are shared by both probe units, so they
                            // are excluded only when the partner is absent or also not configured.
                            if (anotherProbeUnit == null || anotherProbeUnit.IsConfigured == false)
                            {
                                if (ptProbeUnitCtrl != null && ptProbeUnitCtrl.IsIncluded == true)
                                {
                                    ptProbeUnitCtrl.IsIncluded = false;
                                    rChg++;
                                }
                                if (ptProbeUnitStatus != null && ptProbeUnitStatus.IsIncluded == true)
                                {
                                    ptProbeUnitStatus.IsIncluded = false;
                                    rChg++;
                                }
                            }
                            // Both edge entries of an unconfigured unit are removed whether or not
                            // its partner still needs the shared PDOs.
                            EnsureRemoveProbeUnitPdo(positivePdo.Index, positivePdo.SubIndex.HasValue ? positivePdo.SubIndex.Value : 0, grpCoE_ProbeUnit, ref rChg);
                            EnsureRemoveProbeUnitPdo(negativePdo.Index, negativePdo.SubIndex.HasValue ? negativePdo.SubIndex.Value : 0, grpCoE_ProbeUnit, ref rChg);
                        }
                        // Only the first Mux entry decides the input source.
                        if (probeUnit.Mux != null && probeUnit.Mux.Count > 0)
                        {
                            var digtalInputNo = probeUnit.Mux[0].CheckAndGetDigtalInputNo();
                            if (digtalInputNo != null)
                            {
                                // Probe input source is digital input signal
                                var dmPropName = DriveManagerParaNames.ProbeUnit_Source_n + sProbeUnitID;
                                var iparam = GetParamterPerDMPropName(drvTree, _parameters, dmPropName) as CoEDataItem;
                                if (iparam != null)
                                {
                                    // The source parameter counts digital inputs from 1, so input
                                    // number 0 is written as "1".
                                    int nSelDI = digtalInputNo.Value + 1;
                                    try
                                    {
                                        // The value is written as text in the current culture. An
                                        // init command is created or updated only when
                                        // SetDisplayValue reports success.
                                        if (iparam.SetDisplayValue(WhichValue.SetValue, $"{nSelDI}", TcLogic.CurrentCulture))
                                        {
                                            var m = TcLogic.Startuplist.EnsureCoEInitCmd(iparam);
                                            // Only a new or updated init command counts as a
                                            // startup-list change.
                                            if (m.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || m.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted) csChg++;
                                        }
                                    }
                                    catch (Exception err) { if (vr == null) vr = new VerifyResult(); vr.IsValid = false; vr.ErrMessage += err.Message + "\r\n"; }
                                }
                            }
                            else if (probeUnit.Mux[0].SignalSelection != null && probeUnit.Mux[0].SignalSelection is ProbeUnitTypeSignalSelectionHardware)
                            {
                                var hdEnc = probeUnit.Mux[0].SignalSelection as ProbeUnitTypeSignalSelectionHardware;
                                if (hdEnc.Encoder != null)
                                {
                                    // Probe input source is encoder signal
                                    var dmPropName = DriveManagerParaNames.ProbeUnit_Source_n + sProbeUnitID;
                                    var iparam = GetParamterPerDMPropName(drvTree, _parameters, dmPropName) as CoEDataItem;
                                    if (iparam != null)
                                    {
                                        // The encoder's Tag becomes the selector number written to
                                        // the same source parameter used for digital inputs.
                                        var nSelEnc = Convert.ToInt32(hdEnc.Tag);
                                        try
                                        {
                                            if (iparam.SetDisplayValue(WhichValue.SetValue, $"{nSelEnc}", TcLogic.CurrentCulture))
                                            {
                                                var m = TcLogic.Startuplist.EnsureCoEInitCmd(iparam);
                                                if (m.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || m.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted) csChg++;
                                            }
                                        }
                                        catch (Exception err) { if (vr == null) vr = new VerifyResult(); vr.IsValid = false; vr.ErrMessage += err.Message + "\r\n"; }
                                    }
                                }
                            }
                            else
                                vr = new VerifyResult() { IsValid = false, ErrMessage = "Not yet supported for signal source which is not digital input or encoder signal." };
                        }
                        // The value-source parameter is written only when more than one source is
                        // supported, so a unit with one source or a null list leaves it alone.
                        if (probeUnit.SupportedProbeValueSources?.Count > 1)
                        {
                            var dmPropName = DriveManagerParaNames.ProbeUnit_ValueSource_n + sProbeUnitID;
                            var iparam = GetParamterPerDMPropName(drvTree, _parameters, dmPropName) as CoEDataItem;
                            if (iparam != null)
                            {
                                // The enum's numeric value is the selector written to the drive
                                // parameter.
                                int nSel = (int)probeUnit.ProbeValueSource;
                                try
                                {
                                    if (iparam.SetDisplayValue(WhichValue.SetValue, $"{nSel}", TcLogic.CurrentCulture))
                                    {
                                        var m = TcLogic.Startuplist.EnsureCoEInitCmd(iparam);
                                        if (m.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || m.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted) csChg++;
                                    }
                                }
                                catch (Exception err) { if (vr == null) vr = new VerifyResult(); vr.IsValid = false; vr.ErrMessage += err.Message + "\r\n"; }
                            }
                        }
                    }
                    // When any step set an error, nothing is saved and the error result is
                    // returned.
                    if (vr == null)
                    {
                        if (csChg > 0) TcLogic.SaveStartuplist(false);
                        if (rChg > 0)
                        {
                            TcLogic.SaveProcessData(false);
                            // A change in the process data layout means the NC/CNC/MC axis links
                            // must be rebuilt against the new PDO set.
                            RelinkNcCncMcAxisAndMore(axis, _parameters);
                        }
                        if (csChg > 0 || rChg > 0)
                            return new VerifyResult() { IsValid = true };
                    }
                }
            }
            // This returns null when nothing changed or the inputs were unusable, and the error
            // result when one was recorded.
            return vr;
        }

        /// <summary>
        /// Convenience overload that works on the offline parameter list.
        /// </summary>
        public VerifyResult TrySetDriveManagerParameter(IDriveTree drvTree, IParameterBlock iparablock, string propName, double dVal)
        {
            // A fresh offline list is fetched on each call and handed to the list-based overload
            // together with the same arguments.
            List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
            return TrySetDriveManagerParameter(drvTree, _parameters, iparablock, propName, dVal);
        }
    }
}
