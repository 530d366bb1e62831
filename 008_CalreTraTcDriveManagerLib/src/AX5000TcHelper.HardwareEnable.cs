/*
 * Translates a drive channel's hardware-enable and probe-unit settings between the model objects
 * on a DMInverterChannelType and the SoE parameter items in a parameter list. Reading starts at
 * parameter items, found by drive-manager property name or by IDN and field path. Their values
 * come through TryGetDoubleFromPara against TcLogic.Startuplist and go into a newly built model
 * object, whose enum properties are chosen from the integer values. Writing runs the other way:
 * model enums become integer strings for SetDisplayValue, and the touched top-level parameters are
 * collected. Their init commands in the startup list are then removed or ensured, and the list is
 * saved. ResetDigitalIOFunction switches a function off by setting its model to the "none"
 * configuration and pushing it through the matching setter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalreTra.TcBaseData; //kind of TcBase.dll
using System.Threading.Tasks;
using TwinCAT.Ads;

namespace CalreTra.TcDriveManagerLib
{
    public partial class AX5000TcHelper : TcDriveHelperBase, ITcDriveHelper
    {
        /// <summary>
        /// Sets the given function to its inactive state and writes that state to the channel's
        /// parameters. The object passed in is changed in place before the write, so the caller's
        /// model shows the reset even if the write fails. Returns null when drvTree is null or
        /// digFunc is none of the four handled types; otherwise it returns what the matching setter
        /// or probe branch produces.
        /// </summary>
        public VerifyResult ResetDigitalIOFunction(IDriveTree drvTree, IDigtalIOFunction digFunc)
        {
            VerifyResult vr = null;
            if (drvTree != null)
            {
                // Every branch works against this offline parameter list, fetched once per call
                // and handed down to the setters.
                List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                if (digFunc is PositionLimitSwitchType)
                {
                    PositionLimitSwitchType pls = (PositionLimitSwitchType)digFunc;
                    pls.Configuration = PositionLimitSwitchTypeConfiguration.NoLimitSwitch;
                    vr = TrySetLimitSwitchParameter(drvTree, _parameters, pls);
                }
                else if (digFunc is ProbeUnitType)
                {
                    ((ProbeUnitType)digFunc).IsConfigured = false;
                    // Only a true result produces a VerifyResult; any other result leaves vr null.
                    if (ResetProbeUnitPresettings(drvTree, _parameters, null) == true)
                    {
                        vr = new VerifyResult() { IsValid = true };
                    }
                }
                else if (digFunc is HardwareEnableType)
                {
                    HardwareEnableType hwEn = (HardwareEnableType)digFunc;
                    hwEn.Configuration = HardwareEnableTypeConfiguration.NoHardwareEnable;
                    // TrySetHardwareEnableParameter returns null both when its writes succeed and
                    // when nothing was written, so a null vr from this branch does not by itself
                    // mean failure.
                    vr = TrySetHardwareEnableParameter(drvTree, _parameters, hwEn);
                }
                else if (digFunc is DiagnosticOutputType)
                {
                    DiagnosticOutputType doOut = (DiagnosticOutputType)digFunc;
                    doOut.Configuration = DiagnosticOutputTypeConfigration.NoOutput;
                    vr = TrySetDiagnosticOutputParameter(drvTree, _parameters, doOut);
                }
            }
            return vr;
        }

        /// <summary>
        /// Refreshes the channel's HardwareEnable from the set values in the parameter list.
        /// Nothing changes when the tree is not a DMInverterChannelType, the list is null, or the
        /// read yields no object.
        /// </summary>
        private async Task UpdateHardwareEnableFunctionFromPara(IDriveTree drvTree, List<ParaData> _parameters)
        {
            if (drvTree != null && drvTree is DMInverterChannelType && _parameters != null)
            {
                DMInverterChannelType dmChannel = (DMInverterChannelType)drvTree;
                // The channel id selects which channel's values are read from the parameter items
                // and the startup list.
                int nChn = dmChannel.ChnId;
                HardwareEnableType dmHardwareEnableFunc = await GetHardwareEnableFunctionFromPara(drvTree, _parameters, nChn, WhichValue.SetValue);
                if (dmHardwareEnableFunc != null)
                {
                    // When the channel already has an object, four properties are copied into it
                    // in place rather than replacing it, so references to that object keep seeing
                    // current values.
                    if (dmChannel.HardwareEnable == null)
                    {
                        dmChannel.HardwareEnable = dmHardwareEnableFunc;
                    }
                    else
                    {
                        dmChannel.HardwareEnable.Configuration = dmHardwareEnableFunc.Configuration;
                        dmChannel.HardwareEnable.Diagnostic = dmHardwareEnableFunc.Diagnostic;
                        dmChannel.HardwareEnable.DisableReaction = dmHardwareEnableFunc.DisableReaction;
                        dmChannel.HardwareEnable.InputNumber = dmHardwareEnableFunc.InputNumber;
                    }
                }
            }
        }
        /// <summary>
        /// Builds a new HardwareEnableType from the configuration, input-number and
        /// disable-reaction items, reading the value kind chosen by wv. Returns null when the
        /// configuration item is missing or yields no value. The other two items are optional and,
        /// when absent or unread, leave the defaults from NewHardwareEnableType.
        /// </summary>
        private async Task<HardwareEnableType> GetHardwareEnableFunctionFromPara(IDriveTree drvTree, List<ParaData> _parameters, int nChn, WhichValue wv)
        {
            if (drvTree != null && drvTree is DMInverterChannelType && _parameters != null)
            {
                SoEDataItem soedataitemConfig = (SoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.HardwareEnable_Configuration, 0);
                if (soedataitemConfig != null)
                {
                    double? dConfig = await TryGetDoubleFromPara(nChn, TcLogic.Startuplist, soedataitemConfig, wv, true);
                    if (dConfig != null)
                    {
                        HardwareEnableType dmHardwareEnableFunc = DriveLogic.NewHardwareEnableType(drvTree.GetRootDMDrive());
                        // The cast truncates toward zero, so a stored 1.0 gives 1 and a fractional
                        // 0.7 gives 0.
                        int nConfig = (int)(dConfig.Value);
                        // Zero means disabled: input number and disable reaction are then not read
                        // at all and keep the new object's defaults.
                        if (nConfig == 0)
                        {
                            dmHardwareEnableFunc.Configuration = HardwareEnableTypeConfiguration.NoHardwareEnable;
                        }
                        else
                        {
                            // Only 1 maps to HighActive; any other nonzero value keeps the
                            // configuration the new object was created with, but still goes on to
                            // read the input number and reaction.
                            if (nConfig == 1)
                            {
                                dmHardwareEnableFunc.Configuration = HardwareEnableTypeConfiguration.HighActive;
                            }

                            SoEDataItem soedataitemSource = (SoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.HardwareEnable_InputNumber, 0);
                            if (soedataitemSource != null)
                            {
                                double? dSource = await TryGetDoubleFromPara(nChn, TcLogic.Startuplist, soedataitemSource, wv, false);
                                if (dSource != null)
                                {
                                    dmHardwareEnableFunc.InputNumber = (int)dSource.Value;
                                }
                            }

                            SoEDataItem soedataitemReaction = (SoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.HardwareEnable_DisableReaction, 0);
                            if (soedataitemReaction != null)
                            {
                                double? dReaction = await TryGetDoubleFromPara(nChn, TcLogic.Startuplist, soedataitemReaction, wv, false);
                                if (dReaction != null)
                                {
                                    // Values 0 to 3 map to TorqueOff, SlowDownToConfigedValue,
                                    // EmergencyRamp and HaltRamp, the inverse of the mapping in
                                    // TrySetHardwareEnableParameter, so both must change together.
                                    // Any other value leaves DisableReaction at its default.
                                    int nReaction = (int)dReaction.Value;
                                    if (nReaction == 0)
                                    {
                                        dmHardwareEnableFunc.DisableReaction = HardwareEnableTypeDisableReaction.TorqueOff;
                                    }
                                    else if (nReaction == 1)
                                    {
                                        dmHardwareEnableFunc.DisableReaction = HardwareEnableTypeDisableReaction.SlowDownToConfigedValue;
                                    }
                                    else if (nReaction == 2)
                                    {
                                        dmHardwareEnableFunc.DisableReaction = HardwareEnableTypeDisableReaction.EmergencyRamp;
                                    }
                                    else if (nReaction == 3)
                                    {
                                        dmHardwareEnableFunc.DisableReaction = HardwareEnableTypeDisableReaction.HaltRamp;
                                    }
                                }
                            }
                        }
                        return dmHardwareEnableFunc;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Writes a HardwareEnableType to the configuration, input-number and disable-reaction
        /// items for the channel, then syncs their init commands in the startup list. Each of the
        /// three writes is tried on its own: a missing item is skipped, and an exception is caught
        /// and recorded before the next item is tried. The result is null when no exception
        /// occurred, whether or not anything was written, and otherwise a VerifyResult with IsValid
        /// false and the collected messages.
        /// </summary>
        private VerifyResult TrySetHardwareEnableParameter(IDriveTree drvTree, List<ParaData> _parameters, HardwareEnableType hardwareEnableType)
        {
            VerifyResult vr = null;
            if (drvTree != null && drvTree is DMInverterChannelType && _parameters != null && hardwareEnableType != null)
            {
                DMInverterChannelType dmChannel = drvTree as DMInverterChannelType;
                int nChn = dmChannel.ChnId;
                // Counts writes that SetDisplayValue accepted; the startup list is touched only
                // when this is above zero.
                int nCount = 0;
                // Collects the top-level parameters owning the written items, so each is handled
                // once in the startup-list pass.
                List<SoEData> listModifiedTop = new List<SoEData>();
                SoEDataItem soedataitemConfig = (SoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.HardwareEnable_Configuration, 0);
                if (soedataitemConfig != null)
                {
                    // HighActive is the only configuration written as 1; NoHardwareEnable and
                    // every other value are written as 0, matching the read side where 0 means
                    // disabled.
                    int nConfig = 0;
                    if (hardwareEnableType.Configuration == HardwareEnableTypeConfiguration.HighActive)
                    {
                        nConfig = 1;
                    }

                    try
                    {
                        if (soedataitemConfig.SetDisplayValue(nChn, WhichValue.SetValue, nConfig.ToString(), TcLogic.CurrentCulture, false) == true)
                        {
                            // A top parameter is added only when no entry already listed has the
                            // same Index as this item.
                            if (listModifiedTop.FirstOrDefault(s => s.Index == soedataitemConfig.Index) == null)
                            {
                                listModifiedTop.Add(soedataitemConfig.GetTopPara() as SoEData);
                            }
                            //counter: 总计执行参数数量
                            nCount++;
                        }
                    }
                    catch (Exception ex)
                    {
                        // vr is created on the first exception only, so its presence is what later
                        // blocks the startup-list pass; each message is appended with a line
                        // break, so all failures of the three writes are kept.
                        if (vr == null) vr = new VerifyResult();
                        vr.IsValid = false;
                        vr.ErrMessage = vr.ErrMessage + ex.Message + "\r\n";
                    }
                }
                SoEDataItem soedataitemSource = (SoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.HardwareEnable_InputNumber, 0);
                if (soedataitemSource != null)
                {
                    // InputNumber is written as a plain integer string, for example 3 becomes "3".
                    int nSource = (int)hardwareEnableType.InputNumber;

                    try
                    {
                        if (soedataitemSource.SetDisplayValue(nChn, WhichValue.SetValue, nSource.ToString(), TcLogic.CurrentCulture, false))
                        {
                            if (listModifiedTop.FirstOrDefault(s => s.Index == soedataitemSource.Index) == null)
                            {
                                listModifiedTop.Add(soedataitemSource.GetTopPara() as SoEData);
                            }

                            //counter: 总计执行参数数量
                            nCount++;
                        }
                    }
                    catch (Exception ex)
                    {
                        if (vr == null) vr = new VerifyResult();
                        vr.IsValid = false;
                        vr.ErrMessage = vr.ErrMessage + ex.Message + "\r\n";
                    }
                }
                SoEDataItem soedataitemReaction = (SoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.HardwareEnable_DisableReaction, 0);
                if (soedataitemReaction != null)
                {
                    // Starting at 0 means a DisableReaction outside the four handled values is
                    // written as 0, the same as TorqueOff.
                    int nReaction = 0;
                    if (hardwareEnableType.DisableReaction == HardwareEnableTypeDisableReaction.TorqueOff)
                    {
                        nReaction = 0;
                    }
                    else if (hardwareEnableType.DisableReaction == HardwareEnableTypeDisableReaction.SlowDownToConfigedValue)
                    {
                        nReaction = 1;
                    }
                    else if (hardwareEnableType.DisableReaction == HardwareEnableTypeDisableReaction.EmergencyRamp)
                    {
                        nReaction = 2;
                    }
                    else if (hardwareEnableType.DisableReaction == HardwareEnableTypeDisableReaction.HaltRamp)
                    {
                        nReaction = 3;
                    }

                    try
                    {
                        if (soedataitemReaction.SetDisplayValue(nChn, WhichValue.SetValue, nReaction.ToString(), TcLogic.CurrentCulture, false))
                        {
                            if (listModifiedTop.FirstOrDefault(s => s.Index == soedataitemReaction.Index) == null)
                            {
                                listModifiedTop.Add(soedataitemReaction.GetTopPara() as SoEData);
                            }
                            //counter: 总计执行参数数量
                            nCount++;
                        }
                    }
                    catch (Exception ex)
                    {
                        if (vr == null) vr = new VerifyResult();
                        vr.IsValid = false;
                        vr.ErrMessage = vr.ErrMessage + ex.Message + "\r\n";
                    }
                }

                // Startup-list changes happen only when all three writes finished without an
                // exception and at least one was accepted; after any exception, accepted writes
                // stay in the items but their init commands are left as they were.
                if (vr == null && nCount > 0)
                {
                    // Disabling hardware enable removes the init commands of the touched
                    // parameters; any other configuration creates or updates them, passing whether
                    // the channel is disabled.
                    bool bRemove = (hardwareEnableType.Configuration == HardwareEnableTypeConfiguration.NoHardwareEnable);

                    int nCount2 = 0;
                    foreach (SoEData topPara in listModifiedTop)
                    {
                        if (bRemove == true)
                        {
                            // A non-null return is counted as a removal.
                            if (TcLogic.Startuplist.RemoveSoEInitCmd(nChn, topPara) != null)
                            {
                                nCount2++;
                            }
                        }
                        else
                        {
                            var v = TcLogic.Startuplist.EnsureSoEInitCmd(nChn, topPara, dmChannel.IsChnDisabled);
                            // Only a newly created or updated command counts; other return kinds
                            // leave nCount2 unchanged.
                            if (v.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || v.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                            {
                                nCount2++;
                            }
                        }
                    }
                    // The startup list is saved once after the loop, and only when at least one
                    // command was removed, created or updated.
                    if (nCount2 > 0)
                    {
                        TcLogic.SaveStartuplist(false, false);
                    }
                }
            }
            return vr;
        }

        /// <summary>
        /// Builds a new ProbeUnitType with the given id from bit fields of IDN 169 and from fields
        /// of P-0-0251 and P-0-0250, reading the value kind chosen by wv. Returns null when the
        /// tree is not a DMInverterChannelType, the list is null, or either edge bit is not found.
        /// All later items are optional, and when missing or unread they leave the defaults of
        /// NewSoEProbeUnit.
        /// </summary>
        private async Task<ProbeUnitType> GetProbeUnitFunctionFromPara(IDriveTree drvTree, List<ParaData> _parameters, int nChn, int nProbeUnitId, WhichValue wv)
        {
            if (drvTree != null && drvTree is DMInverterChannelType && _parameters != null)
            {
                DMInverterChannelType dmChannel = (DMInverterChannelType)drvTree;
                TcDMDrive dmDrive = dmChannel.GetRootDMDrive();

                SoEDataItem pPosEdge = LookupSoEDataItem(_parameters, 169, "Bit0");
                SoEDataItem pNegEdge = LookupSoEDataItem(_parameters, 169, "Bit1");
                if (pNegEdge != null && pPosEdge != null)
                {
                    ProbeUnitType dmProbeUnitFunc = DriveLogic.NewSoEProbeUnit(nProbeUnitId);

                    double? dNegEdge = await TryGetDoubleFromPara(nChn, TcLogic.Startuplist, pNegEdge, wv, true);
                    double? dPosEdge = await TryGetDoubleFromPara(nChn, TcLogic.Startuplist, pPosEdge, wv, false);
                    // The unit counts as configured when either edge bit reads 1. Example: Bit0 =
                    // 1 and Bit1 = 0 give IsConfigured true, ActivePositiveEdge true and
                    // ActiveNegativeEdge false; both 0 or both unread give all three false.
                    if ((dNegEdge != null && (int)(dNegEdge.Value) == 1) || (dPosEdge != null && (int)(dPosEdge.Value) == 1))
                    {
                        dmProbeUnitFunc.IsConfigured = true;
                        dmProbeUnitFunc.ProbeControl.ActivePositiveEdge = (dPosEdge != null && (int)(dPosEdge.Value) == 1);
                        dmProbeUnitFunc.ProbeControl.ActiveNegativeEdge = (dNegEdge != null && (int)(dNegEdge.Value) == 1);
                    }
                    else
                    {
                        dmProbeUnitFunc.IsConfigured = false;
                        dmProbeUnitFunc.ProbeControl.ActivePositiveEdge = false;
                        dmProbeUnitFunc.ProbeControl.ActiveNegativeEdge = false;
                    }

                    SoEDataItem pLatch = LookupSoEDataItem(_parameters, 169, "Bit5");
                    if (pLatch != null)
                    {
                        //Latch mode
                        double? dLatch = await TryGetDoubleFromPara(nChn, TcLogic.Startuplist, pLatch, wv, false);
                        if (dLatch != null)
                        {
                            // 0 selects SingleMeasuring and 1 ContinousMeasuring; other values
                            // keep the default Mode.
                            int nLatch = (int)(dLatch.Value);
                            if (nLatch == 0)
                            {
                                dmProbeUnitFunc.Mode = ProbeUnitTypeMode.SingleMeasuring;
                            }
                            else if (nLatch == 1)
                            {
                                dmProbeUnitFunc.Mode = ProbeUnitTypeMode.ContinousMeasuring;
                            }
                        }
                    }

                    SoEDataItem pAutoActivation = LookupSoEDataItem(_parameters, 169, "Bit8");
                    if (pAutoActivation != null)
                    {
                        //Auto activation
                        double? dActivation = await TryGetDoubleFromPara(nChn, TcLogic.Startuplist, pAutoActivation, wv, false);
                        if (dActivation != null)
                        {
                            // 0 selects ActivationWithCommand and 1 AutoActivationFromSafteOpToOP;
                            // other values keep the default.
                            int nActivation = (int)(dActivation.Value);
                            if (nActivation == 0)
                            {
                                dmProbeUnitFunc.AutoActivation = ProbeUnitTypeAutoActivation.ActivationWithCommand;
                            }
                            else if (nActivation == 1)
                            {
                                dmProbeUnitFunc.AutoActivation = ProbeUnitTypeAutoActivation.AutoActivationFromSafteOpToOP;
                            }
                        }
                    }

                    //impulse logic
                    {
                        // The logic, its inversion and both multiplexers are fields of the same
                        // P-0-0251 parameter, each addressed by its field path.
                        SoEDataItem soedataitemLogic = LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("P-0-0251"), "nLogic.nLogic");
                        if (soedataitemLogic != null)
                        {
                            double? dLogic = await TryGetDoubleFromPara(nChn, TcLogic.Startuplist, soedataitemLogic, wv, true);
                            if (dLogic != null)
                            {
                                // Values 0, 1, 2, 3 and 5 are mapped; 4 and any other value leave
                                // LogicOperation at its default.
                                int nLogicOp = (int)(dLogic.Value);
                                if (nLogicOp == 0)
                                {
                                    //single
                                    dmProbeUnitFunc.Logic.LogicOperation = ProbeUnitTypeLogicLogicOperation.Mux1;
                                }
                                else if (nLogicOp == 1)
                                {
                                    dmProbeUnitFunc.Logic.LogicOperation = ProbeUnitTypeLogicLogicOperation.Mux2;
                                }
                                else if (nLogicOp == 2)
                                {
                                    dmProbeUnitFunc.Logic.LogicOperation = ProbeUnitTypeLogicLogicOperation.Mux1AndMux2;
                                }
                                else if (nLogicOp == 3)
                                {
                                    dmProbeUnitFunc.Logic.LogicOperation = ProbeUnitTypeLogicLogicOperation.Mux1AndRisingEdgeMux2;
                                }
                                else if (nLogicOp == 5)
                                {
                                    dmProbeUnitFunc.Logic.LogicOperation = ProbeUnitTypeLogicLogicOperation.Mux1OrMux2;
                                }
                            }
                        }

                        SoEDataItem soedataitemLogicNeg = LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("P-0-0251"), "nLogic.nNeg");
                        if (soedataitemLogicNeg != null)
                        {
                            double? dNeg = await TryGetDoubleFromPara(nChn, TcLogic.Startuplist, soedataitemLogicNeg, wv, false);
                            if (dNeg != null)
                            {
                                // A stored 0 gives HighActive true and any other value false; both
                                // multiplexers below use the same rule.
                                dmProbeUnitFunc.Logic.HighActive = ((int)(dNeg.Value) == 0);
                            }
                        }
                    }

                    //Mux 1
                    {
                        SoEDataItem soedataitemMuxSignal = LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("P-0-0251"), "nMultiplexer1.nSignal");
                        if (soedataitemMuxSignal != null)
                        {
                            // The supported signals are filled from the item's enum list first,
                            // because the selection below is looked up among them by Tag.
                            UpdateProbeUnitMuxSupportedSingnalsWithParaData(nChn, dmProbeUnitFunc.Mux[0], soedataitemMuxSignal);

                            double? dSignal = await TryGetDoubleFromPara(nChn, TcLogic.Startuplist, soedataitemMuxSignal, wv, false);
                            if (dSignal != null)
                            {
                                int nInputNumber = (int)(dSignal.Value);
                                // FirstOrDefault yields null when no supported signal has a Tag
                                // equal to the read value, so an unlisted value leaves the
                                // selection null.
                                dmProbeUnitFunc.Mux[0].SignalSelection = dmProbeUnitFunc.Mux[0].SupportedSignals.FirstOrDefault(s => (int)s.Tag == nInputNumber);
                            }
                        }
                    }
                    {
                        SoEDataItem soedataitemMuxSignal = LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("P-0-0251"), "nMultiplexer1.nNeg");
                        if (soedataitemMuxSignal != null)
                        {
                            double? dNeg = await TryGetDoubleFromPara(nChn, TcLogic.Startuplist, soedataitemMuxSignal, wv, false);
                            if (dNeg != null)
                            {
                                dmProbeUnitFunc.Mux[0].HighActive = (int)(dNeg.Value) == 0;
                            }
                        }
                    }

                    //Mux 2
                    {
                        SoEDataItem soedataitemMuxSignal = LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("P-0-0251"), "nMultiplexer2.nSignal");
                        if (soedataitemMuxSignal != null)
                        {
                            // Same steps as for Mux[0], using the second multiplexer's fields; Mux
                            // must hold at least two entries or this index throws.
                            UpdateProbeUnitMuxSupportedSingnalsWithParaData(nChn, dmProbeUnitFunc.Mux[1], soedataitemMuxSignal);

                            double? dSignal = await TryGetDoubleFromPara(nChn, TcLogic.Startuplist, soedataitemMuxSignal, wv, false);
                            if (dSignal != null)
                            {
                                int nInputNumber = (int)(dSignal.Value);
                                dmProbeUnitFunc.Mux[1].SignalSelection = dmProbeUnitFunc.Mux[1].SupportedSignals.FirstOrDefault(s => (int)s.Tag == nInputNumber);
                            }
                        }
                    }
                    {
                        SoEDataItem soedataitemMuxSignal = LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("P-0-0251"), "nMultiplexer2.nNeg");
                        if (soedataitemMuxSignal != null)
                        {
                            double? dNeg = await TryGetDoubleFromPara(nChn, TcLogic.Startuplist, soedataitemMuxSignal, wv, false);
                            if (dNeg != null)
                            {
                                dmProbeUnitFunc.Mux[1].HighActive = (int)(dNeg.Value) == 0;
                            }
                        }
                    }

                    //Probe value soruce
                    {
                        SoEDataItem soedataitemLogic = LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("P-0-0250"), "nValueSource");
                        if (soedataitemLogic != null)
                        {
                            double? dLogic = await TryGetDoubleFromPara(nChn, TcLogic.Startuplist, soedataitemLogic, wv, true);
                            if (dLogic != null)
                            {
                                // 0 selects Feedback1Value and 1 Feedback2Value as the probe value
                                // source; other values keep the default.
                                int nLogicOp = (int)(dLogic.Value);
                                if (nLogicOp == 0)
                                {
                                    dmProbeUnitFunc.ProbeValueSource = ProbeUnitTypeProbeValueSource.Feedback1Value;
                                }
                                else if (nLogicOp == 1)
                                {
                                    dmProbeUnitFunc.ProbeValueSource = ProbeUnitTypeProbeValueSource.Feedback2Value;
                                }
                            }
                        }
                    }

                    return dmProbeUnitFunc;
                }
            }
            return null;
        }
        /// <summary>
        /// Fills a multiplexer's SupportedSignals from the enum entries of its signal parameter
        /// item. It acts only when the item has enum entries and the list is still empty, so
        /// repeated calls never add duplicates. An item with a null or empty enum list leaves the
        /// multiplexer unchanged.
        /// </summary>
        private void UpdateProbeUnitMuxSupportedSingnalsWithParaData(int nChn, ProbeUnitTypeMux mux, SoEDataItem soedataitemMuxSignal)
        {
            if (soedataitemMuxSignal.EnumInfos != null && soedataitemMuxSignal.EnumInfos.Count > 0)
            {
                if (mux.SupportedSignals.Count == 0)
                {
                    foreach (EnumInfoType enumInfo in soedataitemMuxSignal.EnumInfos)
                    {
                        // Enum values fall into three ranges: up to 7 become digital inputs, 8 and
                        // 9 external connector inputs, and 10 a software sync-timer signal; values
                        // above 10 are skipped. Each entry's Tag holds the raw enum value that
                        // GetProbeUnitFunctionFromPara matches the read selection against.
                        int nProbeEnum = (int)(enumInfo.Enum);

                        if (nProbeEnum <= 7)
                        {
                            //digital inputs
                            ProbeUnitTypeSignalSelectionHardware swHW = new ProbeUnitTypeSignalSelectionHardware() { Tag = nProbeEnum };
                            swHW.Trigger = new DigitalIoType() { Number = nProbeEnum, Type = DigitalIoTypeType.Input, Name = string.Format("Digital input {0}", nProbeEnum) };
                            mux.SupportedSignals.Add(swHW);
                        }
                        else if (nProbeEnum >= 8 && nProbeEnum <= 9)
                        {
                            //Input external mark 0/1
                            ProbeUnitTypeSignalSelectionHardware swHW = new ProbeUnitTypeSignalSelectionHardware() { Tag = nProbeEnum };
                            // The label depends on channel and value: channel 0 gives X11 for 8
                            // and X41 for 9, any other channel gives X42 for 8 and X21 for 9. The
                            // source is feedback 1 for 8 and feedback 2 for 9.
                            swHW.Trigger = new ProbeUnitTypeOtherConnectorType()
                            {
                                Label = nChn == 0 ? (nProbeEnum == 8 ? "X11" : "X41") : (nProbeEnum == 9 ? "X21" : "X42"),
                                Source = (nProbeEnum == 8 ? ProbeUnitTypeOtherConnectorSourceType.ReferenceSignalFeedback1 : ProbeUnitTypeOtherConnectorSourceType.ReferenceSignalFeedback2)
                            };
                            mux.SupportedSignals.Add(swHW);
                        }
                        else if (nProbeEnum == 10)
                        {
                            //Sync timer
                            ProbeUnitTypeSignalSelectionSoftware swSW = new ProbeUnitTypeSignalSelectionSoftware() { Tag = nProbeEnum };
                            // The software signal points to its parameter by this index path
                            // instead of having a hardware trigger.
                            swSW.ParameterIndexPath = "P-0-0611";

                            mux.SupportedSignals.Add(swSW);
                        }
                    }
                }
            }
        }
    }
}
