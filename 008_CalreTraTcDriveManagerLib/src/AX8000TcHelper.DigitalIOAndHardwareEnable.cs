/*
 * Maps the digital-IO functions of an inverter channel (hardware enable, probe units, limit
 * switches) between the drive object model and the CoE parameters of the offline parameter list.
 * Public entry points fetch that list and dispatch either by the function's runtime type or by a
 * DigitalIOUsageType group. The Get/Update paths read parameter set values and build or patch
 * model objects. The TrySet paths write set values and add or remove startup-list init commands
 * and process-data entries, counting each change. They save the startup list (refreshing the CRC
 * when allowed) or the process data only when no error was collected and something changed. All of
 * them share state through TcLogic: Startuplist, ProcessData and CurrentCulture.
 */
using CalreTra.TcBaseData;
using Privalix.TcMbxGateway;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;


namespace CalreTra.TcDriveManagerLib
{
    public partial class AX8000TcHelper : CoETcDriveHelperBase, ITcDriveHelper
    {

        /// <summary>
        /// Uploads the channel's digital-input object and returns the states of bits 16 to 19 as
        /// keys 0 to 3, each with value 0 or 1. The dictionary is empty, not null, when drvTree is
        /// not a DMInverterChannelType, the object is not in the offline list, or no actual value
        /// can be read.
        /// </summary>
        public async System.Threading.Tasks.Task<Dictionary<int, int>> GetOnlineDigitalIOStateFromPara(IDriveTree drvTree)
        {
            Dictionary<int, int> onlineDigitalIOStateDic = new Dictionary<int, int>();
            if (drvTree != null && drvTree is DMInverterChannelType)
            {
                List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                DMInverterChannelType dmChannel = (DMInverterChannelType)drvTree;
                int n = dmChannel.ChnId;
                // The object index is shifted by 0x800 per channel: ChnId 0 gives 0x60FD, ChnId 1
                // gives 0x68FD.
                int nIndex = 0x60FD + n * 0x800;
                // The lambda casts every list entry to CoEData, so the offline list must hold only
                // CoEData items; any other ParaData subtype would throw InvalidCastException here.
                CoEData onlineDigitalIOCoEData = (CoEData)_parameters.FirstOrDefault(p => ((CoEData)p).Index == nIndex);
                if (onlineDigitalIOCoEData != null)
                {
                    // Awaited so that the ActValue read below only happens after the upload has
                    // finished.
                    await TcLogic.UploadParameter(onlineDigitalIOCoEData);
                    double? onlineDigitalIO = onlineDigitalIOCoEData.TryGetDoubleValueInUnit(WhichValue.ActValue, TcLogic.CurrentCulture);
                    if (onlineDigitalIO.HasValue)
                    {
                        // The double is truncated to UInt32 and each bit is masked and shifted
                        // down. Example: 0x000A0000 has bits 17 and 19 set, giving keys 0=0, 1=1,
                        // 2=0, 3=1.
                        UInt32 uInt32 = (UInt32)onlineDigitalIO.Value;
                        onlineDigitalIOStateDic.Add(0, (int)(uInt32 & 0x00010000) >> 16);
                        onlineDigitalIOStateDic.Add(1, (int)(uInt32 & 0x00020000) >> 17);
                        onlineDigitalIOStateDic.Add(2, (int)(uInt32 & 0x00040000) >> 18);
                        onlineDigitalIOStateDic.Add(3, (int)(uInt32 & 0x00080000) >> 19);
                    }
                }
            }
            return onlineDigitalIOStateDic;
        }

        /// <summary>
        /// Full refresh: hardware enable, probe units and limit switches are updated in this order
        /// from one snapshot of the offline parameter list. Nothing happens for a null drvTree.
        /// </summary>
        public async System.Threading.Tasks.Task UpdateDigitalIOFunctionsFromPara(IDriveTree drvTree)
        {
            if (drvTree != null)
            {
                List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                await UpdateHardwareEnableFunctionFromPara(drvTree, _parameters);
                await UpdateProbeUnitsFromParaAsync(drvTree, _parameters);
                await UpdateLimitSwitchFromPara(drvTree, _parameters);
            }
        }
        /// <summary>
        /// Selective refresh. ProbeUnit, ProbeUnit1 and ProbeUnit2 all refresh both probe units
        /// together. The three limit-switch values all refresh the limit switches. Any other usage
        /// type fetches the list and does nothing.
        /// </summary>
        public async System.Threading.Tasks.Task UpdateDigitalIOFunctionsFromPara(IDriveTree drvTree, DigitalIOUsageType digitalIOUsageType)
        {
            if (drvTree != null)
            {
                List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                if (digitalIOUsageType == DigitalIOUsageType.HardwareEnable)
                {
                    await UpdateHardwareEnableFunctionFromPara(drvTree, _parameters);
                }
                if (digitalIOUsageType == DigitalIOUsageType.ProbeUnit || digitalIOUsageType == DigitalIOUsageType.ProbeUnit1 || digitalIOUsageType == DigitalIOUsageType.ProbeUnit2)
                {
                    await UpdateProbeUnitsFromParaAsync(drvTree, _parameters);
                }
                if (digitalIOUsageType == DigitalIOUsageType.LimitSwitch || digitalIOUsageType == DigitalIOUsageType.NegativeLimitSwitch || digitalIOUsageType == DigitalIOUsageType.PostiveLimitSwitch)
                {
                    await UpdateLimitSwitchFromPara(drvTree, _parameters);
                }
            }
        }
        /// <summary>
        /// Dispatches on the runtime type of digFunc. Returns null when drvTree is null, or when
        /// digFunc is null or none of the three handled types, because "is" is false for null. The
        /// hardware-enable writer also returns null on success, so null only means that no error
        /// was reported.
        /// </summary>
        public VerifyResult TrySetDigitalIOFunction(IDriveTree drvTree, IDigtalIOFunction digFunc)
        {
            if (drvTree != null)
            {
                List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                if (digFunc is PositionLimitSwitchType)
                {
                    return TrySetLimitSwitchParameter(drvTree, _parameters, (PositionLimitSwitchType)digFunc);
                }
                else if (digFunc is ProbeUnitType)
                {
                    return TrySetProbeUnitParameter(drvTree, _parameters, (ProbeUnitType)digFunc);
                }
                else if (digFunc is HardwareEnableType)
                {
                    return TrySetHardwareEnableParameter(drvTree, _parameters, (HardwareEnableType)digFunc);
                }
            }
            return null;
        }

        /// <summary>
        /// Changes the caller's object in place to its unconfigured state, then writes it through
        /// the same TrySet path. The caller's object therefore shows the reset even if the write
        /// reports an error.
        /// </summary>
        public VerifyResult ResetDigitalIOFunction(IDriveTree drvTree, IDigtalIOFunction digFunc)
        {
            VerifyResult vr = null;

            if (drvTree != null)
            {
                if (drvTree != null)
                {
                    List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                    if (digFunc is PositionLimitSwitchType)
                    {
                        PositionLimitSwitchType positionLimitSwitch = (PositionLimitSwitchType)digFunc;
                        // Writing NoLimitSwitch through the limit-switch writer is what clears the
                        // limit-switch parameters.
                        positionLimitSwitch.Configuration = PositionLimitSwitchTypeConfiguration.NoLimitSwitch;
                        vr = TrySetLimitSwitchParameter(drvTree, _parameters, positionLimitSwitch);
                    }
                    else if (digFunc is ProbeUnitType)
                    {
                        ProbeUnitType probeUnit = (ProbeUnitType)digFunc;
                        // IsConfigured false sends TrySetProbeUnitParameter down its removal
                        // branch.
                        probeUnit.IsConfigured = false;
                        vr = TrySetProbeUnitParameter(drvTree, _parameters, probeUnit);
                    }
                    else if (digFunc is HardwareEnableType)
                    {
                        HardwareEnableType hardwareEnable = (HardwareEnableType)digFunc;
                        // NoHardwareEnable makes the hardware-enable writer remove all three init
                        // commands instead of ensuring them.
                        hardwareEnable.Configuration = HardwareEnableTypeConfiguration.NoHardwareEnable;
                        vr = TrySetHardwareEnableParameter(drvTree, _parameters, hardwareEnable);
                    }
                }
            }
            return vr;
        }

        #region Hardware Enable
        /// <summary>
        /// Builds a HardwareEnableType from the configured set values. If the channel has none yet,
        /// the new object is attached. Otherwise only Configuration, DisableReaction and
        /// InputNumber are copied into the existing instance, so other references to that instance
        /// see the update. Nothing changes when the parameters can't be read.
        /// </summary>
        async System.Threading.Tasks.Task UpdateHardwareEnableFunctionFromPara(IDriveTree drvTree, List<ParaData> _parameters)
        {
            if (drvTree != null && drvTree is DMInverterChannelType)
            {
                if (_parameters != null)
                {
                    DMInverterChannelType dmChannel = (DMInverterChannelType)drvTree;
                    // SetValue is requested, so the model reflects the configured values rather
                    // than the drive's actual values.
                    HardwareEnableType hardwareEnableTypeFromPara = await GetHardwareEnableFunctionFromPara(drvTree, _parameters, WhichValue.SetValue);
                    if (hardwareEnableTypeFromPara != null)
                    {
                        if (dmChannel.HardwareEnable == null)
                        {
                            dmChannel.HardwareEnable = hardwareEnableTypeFromPara;
                        }
                        else
                        {
                            dmChannel.HardwareEnable.Configuration = hardwareEnableTypeFromPara.Configuration;
                            dmChannel.HardwareEnable.DisableReaction = hardwareEnableTypeFromPara.DisableReaction;
                            dmChannel.HardwareEnable.InputNumber = hardwareEnableTypeFromPara.InputNumber;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when drvTree is not a DMInverterChannelType, the list is null, the
        /// configuration parameter is missing, or its value can't be read. Configuration 0 gives
        /// NoHardwareEnable and skips reading the input number and disable reaction. Any other
        /// value reads both. A value other than 0 or 1 leaves Configuration as
        /// NewHardwareEnableType created it.
        /// </summary>
        async System.Threading.Tasks.Task<HardwareEnableType> GetHardwareEnableFunctionFromPara(IDriveTree drvTree, List<ParaData> _parameters, WhichValue wv)
        {
            if (drvTree != null && drvTree is DMInverterChannelType)
            {
                if (_parameters != null)
                {
                    CoEDataItem paraHardwareEnableConfiguration = (CoEDataItem)(GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.HardwareEnable_Configuration, 0));
                    if (paraHardwareEnableConfiguration != null)
                    {
                        //0000 : HardwareEnable disabled
                        //0001 : HardwareEnable active high
                        double? value = await TryGetDoubleFromPara(TcLogic.Startuplist, paraHardwareEnableConfiguration, wv, TcLogic.CurrentCulture);
                        if ( value.HasValue )
                        {
                            HardwareEnableType hardwareEnableType = DriveLogic.NewHardwareEnableType(IDriveTreeHelper.GetRootDMDrive(drvTree));
                            // The double is truncated to int, so 1.0 becomes 1 and selects
                            // HighActive below.
                            int nHardwareEanbleConfiguration = (int)value.Value;
                            if (nHardwareEanbleConfiguration == 0)
                            {
                                hardwareEnableType.Configuration = HardwareEnableTypeConfiguration.NoHardwareEnable;
                            }
                            else
                            {
                                if (nHardwareEanbleConfiguration == 1)
                                {
                                    hardwareEnableType.Configuration = HardwareEnableTypeConfiguration.HighActive;
                                }
                                //Read InputNumber
                                CoEDataItem paraHardwareEnableInputNumber = (CoEDataItem)(GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.HardwareEnable_InputNumber, 0));
                                if (paraHardwareEnableInputNumber != null)
                                {
                                    double? inputNumber = await TryGetDoubleFromPara(TcLogic.Startuplist, paraHardwareEnableInputNumber, wv, TcLogic.CurrentCulture);
                                    if ( inputNumber.HasValue )
                                    {
                                        hardwareEnableType.InputNumber = (int)inputNumber.Value;
                                    }
                                    
                                }
                                //Read DisableReaction
                                CoEDataItem paraHardwareEnableDisableReaction = (CoEDataItem)(GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.HardwareEnable_DisableReaction, 0));
                                if (paraHardwareEnableDisableReaction != null)
                                {
                                    double? disableReaction = await TryGetDoubleFromPara(TcLogic.Startuplist, paraHardwareEnableDisableReaction, wv, TcLogic.CurrentCulture);
                                    if ( disableReaction.HasValue )
                                    {
                                        // Only 0 (TorqueOff) and 1 (ClosedLoopRamp) are mapped;
                                        // any other value keeps the default reaction of the new
                                        // object.
                                        int nDisableReaction = (int)disableReaction.Value;
                                        if (nDisableReaction == 0)
                                        {
                                            hardwareEnableType.DisableReaction = HardwareEnableTypeDisableReaction.TorqueOff;
                                        }
                                        else if (nDisableReaction == 1)
                                        {
                                            hardwareEnableType.DisableReaction = HardwareEnableTypeDisableReaction.ClosedLoopRamp;
                                        }
                                    }
                                }
                            }
                            // Returned whenever the configuration value was read, even if the
                            // input number or disable reaction could not be read.
                            return hardwareEnableType;
                        }
                        
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Writes configuration, input number and disable reaction in that order. Each parameter
        /// gets its set value through SetDisplayValue, then its init command is removed when
        /// hardware enable is disabled, or else created or updated. An exception in one step is
        /// appended to the result, and the following parameters are still processed. Returns null
        /// when there was no error, whether or not anything changed.
        /// </summary>
        VerifyResult TrySetHardwareEnableParameter(IDriveTree drvTree, List<ParaData> _parameters, HardwareEnableType hardwareEnableType)
        {
            VerifyResult vr = null;
            if (drvTree != null && drvTree is DMInverterChannelType)
            {
                if (_parameters != null && hardwareEnableType != null)
                {
                    int nChangeCount = 0;
                    // Sampled once before any parameter is touched, and used only after a
                    // successful save.
                    bool bRefreshCRC = TcLogic.CanRefreshCRC();
                    // This one flag decides between removing and ensuring init commands for all
                    // three parameters. Disabling therefore also drops the input-number and
                    // reaction commands, although their set values are still written.
                    bool bHardwareEnableDisabled = hardwareEnableType.Configuration == HardwareEnableTypeConfiguration.NoHardwareEnable;

                    CoEDataItem paraHardwareEnableConfiguration = (CoEDataItem)(GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.HardwareEnable_Configuration, 0));
                    if (paraHardwareEnableConfiguration != null)
                    {
                        // Only HighActive writes 1; NoHardwareEnable and any other configuration
                        // write 0.
                        int nHardwareEanbleConfiguration = 0;
                        if (hardwareEnableType.Configuration == HardwareEnableTypeConfiguration.HighActive)
                        {
                            nHardwareEanbleConfiguration = 1;
                        }
                        try
                        {
                            // If SetDisplayValue returns false, the init command is neither added
                            // nor removed and no error is recorded.
                            if (paraHardwareEnableConfiguration.SetDisplayValue(WhichValue.SetValue, nHardwareEanbleConfiguration.ToString(), TcLogic.CurrentCulture))
                            {
                                if (bHardwareEnableDisabled)
                                {
                                    // A non-null return is taken as "a command was removed" and
                                    // counted as a change.
                                    var dummy = TcLogic.Startuplist.RemoveCoEInitCmd(paraHardwareEnableConfiguration);
                                    if (dummy != null)
                                    {
                                        nChangeCount++;
                                    }
                                }
                                else
                                {
                                    var result = TcLogic.Startuplist.EnsureCoEInitCmd(paraHardwareEnableConfiguration, false);
                                    // Only a created or updated init command counts; any other
                                    // EnsureCoEInitCmd result leaves the counter unchanged.
                                    if (result.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || result.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                                    {
                                        nChangeCount++;
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // The result object is created lazily, so a null vr keeps meaning "no
                            // error so far" for the save check at the end.
                            if (vr == null)
                            {
                                vr = new VerifyResult();
                            }
                            vr.IsValid = false;
                            // Messages are appended with CRLF, so failures on several parameters
                            // all appear in one ErrMessage.
                            vr.ErrMessage += ex.Message + "\r\n";
                        }
                    }

                    CoEDataItem paraHardwareEnableInputNumber = (CoEDataItem)(GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.HardwareEnable_InputNumber, 0));
                    if (paraHardwareEnableInputNumber != null)
                    {
                        // InputNumber is written as-is; no range check is made here.
                        int nInputNumber = hardwareEnableType.InputNumber;
                        try
                        {
                            if (paraHardwareEnableInputNumber.SetDisplayValue(WhichValue.SetValue, nInputNumber.ToString(), TcLogic.CurrentCulture))
                            {
                                if (bHardwareEnableDisabled)
                                {
                                    var dummy = TcLogic.Startuplist.RemoveCoEInitCmd(paraHardwareEnableInputNumber);
                                    if (dummy != null)
                                    {
                                        nChangeCount++;
                                    }
                                }
                                else
                                {
                                    var result = TcLogic.Startuplist.EnsureCoEInitCmd(paraHardwareEnableInputNumber, false);
                                    if (result.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || result.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)

                                    {
                                        nChangeCount++;
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            if (vr == null)
                            {
                                vr = new VerifyResult();
                            }
                            vr.IsValid = false;
                            vr.ErrMessage += ex.Message + "\r\n";
                        }
                    }

                    CoEDataItem paraHardwareEnableDisableReaction = (CoEDataItem)(GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.HardwareEnable_DisableReaction, 0));
                    if (paraHardwareEnableDisableReaction != null)
                    {
                        // Any disable reaction other than the two named values writes 0, the same
                        // as TorqueOff.
                        int nDisableReaction = 0;
                        if (hardwareEnableType.DisableReaction == HardwareEnableTypeDisableReaction.TorqueOff)
                        {
                            nDisableReaction = 0;
                        }
                        else if (hardwareEnableType.DisableReaction == HardwareEnableTypeDisableReaction.ClosedLoopRamp)
                        {
                            nDisableReaction = 1;
                        }
                        try
                        {
                            if (paraHardwareEnableDisableReaction.SetDisplayValue(WhichValue.SetValue, nDisableReaction.ToString(), TcLogic.CurrentCulture))
                            {

                                if (bHardwareEnableDisabled)
                                {
                                    var dummy = TcLogic.Startuplist.RemoveCoEInitCmd(paraHardwareEnableDisableReaction);
                                    if (dummy != null)
                                    {
                                        nChangeCount++;
                                    }
                                }
                                else
                                {
                                    var result = TcLogic.Startuplist.EnsureCoEInitCmd(paraHardwareEnableDisableReaction, false);
                                    if (result.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || result.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                                    {
                                        nChangeCount++;
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            if (vr == null)
                            {
                                vr = new VerifyResult();
                            }
                            vr.IsValid = false;
                            vr.ErrMessage += ex.Message + "\r\n";
                        }
                    }

                    // A save happens only when every step succeeded and at least one init command
                    // changed. After an exception, earlier in-memory changes to set values and
                    // init commands are left unsaved by this method.
                    if (vr == null && nChangeCount > 0)
                    {
                        TcLogic.SaveStartuplist(false, false);
                        if (bRefreshCRC)
                        {
                            TcLogic.RefreshCRC();
                        }
                    }
                }
            }
            return vr;
        }
        #endregion

        /// <summary>
        /// Builds probe units 0 and 1 from the process-data mapping and the source and value-source
        /// parameters. Returns null when drvTree is not a DMInverterChannelType, the list is null,
        /// or TcLogic.ProcessData is null. nChannel selects the index/subindex of the control word
        /// and edge-value entries.
        /// </summary>
        async System.Threading.Tasks.Task<List<ProbeUnitType>> GetProbeUnitFunctionFromPara(IDriveTree drvTree, List<ParaData> _parameters, int nChannel, WhichValue wv)
        {
            if (drvTree != null && drvTree is DMInverterChannelType)
            {
                if (_parameters != null)
                {
                    TcDMDrive rootDMDrv = IDriveTreeHelper.GetRootDMDrive(drvTree);
                    if (null != TcLogic.ProcessData)
                    {
                        int[] smsOutput = new int[] { 2, 3 };
                        // Process data is first synchronised with the parameter list for the {2,3}
                        // arrays, so the inclusion checks below see the current mapping.
                        TcLogic.UpdateProcessDataWithParameters(_parameters, smsOutput);
                        
                        ProbeUnitType p1 = DriveLogic.NewCoEProbeUnit(rootDMDrv, 0);
                        ProbeUnitType p2 = DriveLogic.NewCoEProbeUnit(rootDMDrv, 1);
                        // Both units are created fresh on each call. The loop looks them up by ID,
                        // so NewCoEProbeUnit must give them IDs 0 and 1, or probeUnit below is
                        // null.
                        List<ProbeUnitType> probeUnitList = new List<ProbeUnitType> { p1, p2 };
                        int[] smsForControl = new int[] { 2 };
                        int[] smsInput = new int[] { 3 };
                        //CtrlWord for Handling ProbeUnit
                        Tuple<int, int> ctrlIndexSubIndexPair = GetIndexSubIndex(drvTree, TcLogic.ProtocalType, DriveManagerParaNames.ProbeUnit_CtrlWord, nChannel);
                        // The control word is shared by both units, so its inclusion is checked
                        // once against {2}, while edge values are checked against {3}.
                        bool? isCtrlIncluded = TcLogic.ProcessData.IsEntryIncluded(ctrlIndexSubIndexPair.Item1, ctrlIndexSubIndexPair.Item2, smsForControl, false);

                        for (int nProbeUnitIndex = 0; nProbeUnitIndex < 2; nProbeUnitIndex++)
                        {
                            ProbeUnitType probeUnit = probeUnitList.FirstOrDefault(p => p.ID == nProbeUnitIndex);
                            // The unit number is appended to the name constants to pick per-unit
                            // entries, for example ProbeUnit_PositiveEdge_Value_n + "1" for unit
                            // 1.
                            string strN = nProbeUnitIndex.ToString();
                            Tuple<int, int> positiveEdgeValueIndexSubIndexPair = GetIndexSubIndex(drvTree, TcLogic.ProtocalType, DriveManagerParaNames.ProbeUnit_PositiveEdge_Value_n + strN, nChannel);
                            Tuple<int, int> negativeEdgeValueIndexSubIndexPair = GetIndexSubIndex(drvTree, TcLogic.ProtocalType, DriveManagerParaNames.ProbeUnit_NegativeEdge_Value_n + strN, nChannel);
                            bool? isPositiveEdgeValueIncluded = TcLogic.ProcessData.IsEntryIncluded(positiveEdgeValueIndexSubIndexPair.Item1, positiveEdgeValueIndexSubIndexPair.Item2, smsInput, false);
                            bool? isNegativeEdgeValueIncluded = TcLogic.ProcessData.IsEntryIncluded(negativeEdgeValueIndexSubIndexPair.Item1, negativeEdgeValueIndexSubIndexPair.Item2, smsInput, false);

                            // A unit counts as configured only when the control word is mapped and
                            // at least one edge value is mapped. A null inclusion result is
                            // treated as not mapped. Example: control mapped, positive mapped,
                            // negative not mapped gives IsConfigured true.
                            if (!isCtrlIncluded.HasValue || !isCtrlIncluded.Value)
                            {
                                probeUnit.IsConfigured = false;
                            }
                            else
                            {
                                probeUnit.IsConfigured = (isPositiveEdgeValueIncluded.HasValue && isPositiveEdgeValueIncluded.Value) || (isNegativeEdgeValueIncluded.HasValue && isNegativeEdgeValueIncluded.Value);
                            }
                            // The edge flags follow the edge-value mapping alone, even when the
                            // control word is not mapped and the unit is reported unconfigured.
                            probeUnit.ProbeControl.ActivePositiveEdge = isPositiveEdgeValueIncluded.HasValue && isPositiveEdgeValueIncluded.Value;
                            probeUnit.ProbeControl.ActiveNegativeEdge = isNegativeEdgeValueIncluded.HasValue && isNegativeEdgeValueIncluded.Value;

                            CoEDataItem coedataitemSource = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.ProbeUnit_Source_n + strN, 0);
                            if (coedataitemSource != null)
                            {
                                ProbeUnitTypeMux mux;
                                // Uses the first mux, or adds one with Id 0, before filling its
                                // supported signals. SignalSelection is then chosen from that list
                                // by Tag.
                                mux = probeUnit.Mux.FirstOrDefault();
                                if (null == mux)
                                {
                                    mux = new ProbeUnitTypeMux() { Id = 0 };
                                    probeUnit.Mux.Add(mux);
                                }
                                UpdateProbeUnitMuxSupportedSingnalsWithParaData(mux, coedataitemSource);
                                

                                double? value = await TryGetDoubleFromPara(TcLogic.Startuplist, coedataitemSource, wv, TcLogic.CurrentCulture);
                                if (value.HasValue)
                                {
                                    int nSource = (int)value.Value;
                                    // A stored source of 0 or less leaves SignalSelection
                                    // untouched. Otherwise the entry with that Tag is chosen, or
                                    // null if none matches. Example: 3 selects the entry for
                                    // digital input Number 2.
                                    if (nSource > 0)
                                    {
                                        mux.SignalSelection = mux.SupportedSignals.FirstOrDefault(s => (int)s.Tag == nSource);
                                    }
                                }
                            }

                            CoEDataItem coedataitemValueSource = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.ProbeUnit_ValueSource_n + strN, 0);
                            if (coedataitemValueSource != null)
                            {
                                // The value-source list is set to two entries whenever the
                                // parameter exists. This is what later makes
                                // TrySetProbeUnitParameter write the value source, because it
                                // checks for more than one entry.
                                probeUnit.SupportedProbeValueSources = new List<ProbeUnitTypeProbeValueSource> { ProbeUnitTypeProbeValueSource.Feedback1Value, ProbeUnitTypeProbeValueSource.Feedback2Value };

                                double? value = await TryGetDoubleFromPara(TcLogic.Startuplist, coedataitemValueSource, wv, TcLogic.CurrentCulture);
                                if (value.HasValue)
                                {
                                    int nValueSource = (int)value.Value;
                                    // The integer is cast straight to the enum without validation,
                                    // so an undefined number is kept as an unnamed enum value.
                                    probeUnit.ProbeValueSource = (ProbeUnitTypeProbeValueSource)nValueSource;
                                }
                            }
                        }

                        return probeUnitList;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Appends the selectable trigger signals to a mux. Digital inputs 2 and 3 are always
        /// added, with Tags 3 and 4. The two encoder zero-impulse signals are added only when the
        /// source parameter is Int16 and its MaxValue is at least 6. For any other value type, t
        /// stays 0 and only the digital inputs are offered.
        /// </summary>
        void UpdateProbeUnitMuxSupportedSingnalsWithParaData(ProbeUnitTypeMux mux, CoEDataItem coedataitemSource)
        {
            int t = 0;
            if (coedataitemSource.ValueType == typeof(Int16))
            {
                t = Convert.ToInt32(coedataitemSource.MaxValue);
            }
            // Tag is the input Number plus one. i=2 gives Tag 3 named "Digital input 3"; i=3 gives
            // Tag 4 named "Digital input 4". The writer reverses this with nSignalSource + 1.
            for (int i = 2; i <= 3; i++)
            {
                int nInput = i + 1;
                ProbeUnitTypeSignalSelectionHardware hw = new ProbeUnitTypeSignalSelectionHardware() { Tag = nInput };
                DigitalIoType dio = new DigitalIoType() { Number = i, Type = DigitalIoTypeType.Input, Name = string.Format("Digital input {0}", nInput) };
                hw.Trigger = dio;

                mux.SupportedSignals.Add(hw);
            }

            // Tags 5 and 6 are the encoder sources. The writer stores the selected Tag directly as
            // the source value.
            if (t >= 6)
            {
                mux.SupportedSignals.Add(new ProbeUnitTypeSignalSelectionHardware() { Tag = 5, Trigger = new ProbeUnitTypeEncoderType() { Source = ProbeUnitTypeEncoderSourceType.Hardware_zero_impulse_signal_of_position_encoder } });
                mux.SupportedSignals.Add(new ProbeUnitTypeSignalSelectionHardware() { Tag = 6, Trigger = new ProbeUnitTypeEncoderType() { Source = ProbeUnitTypeEncoderSourceType.Software_zero_impulse_signal_of_position_encoder} });
            }
        }

        /// <summary>
        /// Writes one probe unit to process data and parameters. A configured unit gets the shared
        /// control and status words, its enabled edge values, its trigger source and, when
        /// selectable, its value source. An unconfigured unit loses its edge entries, has its
        /// sources reset, and frees the shared words only if the other unit doesn't use them.
        /// Returns null when nothing changed and there was no error, a failing result on any error,
        /// or IsValid true after saving.
        /// </summary>
        VerifyResult TrySetProbeUnitParameter(IDriveTree drvTree, List<ParaData> _parameters, ProbeUnitType probeUnit)
        {
            VerifyResult vr = null;
            if (drvTree != null && drvTree is DMInverterChannelType)
            {
                if (_parameters != null && probeUnit != null)
                {
                    DMInverterChannelType dmChannelType = (DMInverterChannelType)drvTree;
                    if (null != TcLogic.ProcessData)
                    {
                        int[] smsOutput = new int[] { 2, 3 };
                        // Process data is resynchronised with the parameters first, so the add and
                        // remove checks work on the current mapping.
                        TcLogic.UpdateProcessDataWithParameters(_parameters, smsOutput);

                        int nPDOChange = 0;

                        int nParaChange = 0;

                        bool bRefreshCRC = TcLogic.CanRefreshCRC();

                        // The channel id, not the unit ID, selects the index/subindex of every
                        // entry; the unit ID only picks the name suffix.
                        int n = dmChannelType.ChnId;

                        int[] smsForControl = new int[] { 2 };
                        int[] smsInput = new int[] { 3 };

                        // Suffix for the per-unit names, for example ID 1 gives "1".
                        string strN = probeUnit.ID.ToString();

                        Tuple<int, int> ctrlIndexSubIndexPair = GetIndexSubIndex(drvTree, TcLogic.ProtocalType, DriveManagerParaNames.ProbeUnit_CtrlWord, n);
                        Tuple<int, int> statusIndexSubIndexPair = GetIndexSubIndex(drvTree, TcLogic.ProtocalType, DriveManagerParaNames.ProbeUnit_StatusWord, n);

                        Tuple<int, int> positiveEdgeValueIndexSubIndexPair = GetIndexSubIndex(drvTree, TcLogic.ProtocalType, DriveManagerParaNames.ProbeUnit_PositiveEdge_Value_n + strN, n);
                        Tuple<int, int> positiveEdgeTimeStampIndexSubIndexPair = GetIndexSubIndex(drvTree, TcLogic.ProtocalType, DriveManagerParaNames.ProbeUnit_PositiveEdge_TimeStamp_n + strN, n);
                        Tuple<int, int> positiveEdgeCounterIndexSubIndexPair = GetIndexSubIndex(drvTree, TcLogic.ProtocalType, DriveManagerParaNames.ProbeUnit_PositiveEdge_Counter_n + strN, n);

                        Tuple<int, int> negativeEdgeValueIndexSubIndexPair = GetIndexSubIndex(drvTree, TcLogic.ProtocalType, DriveManagerParaNames.ProbeUnit_NegativeEdge_Value_n + strN, n);
                        Tuple<int, int> negativeEdgeTimeStampIndexSubIndexPair = GetIndexSubIndex(drvTree, TcLogic.ProtocalType, DriveManagerParaNames.ProbeUnit_NegativeEdge_TimeStamp_n + strN, n);
                        Tuple<int, int> negativeEdgeCounterIndexSubIndexPair = GetIndexSubIndex(drvTree, TcLogic.ProtocalType, DriveManagerParaNames.ProbeUnit_NegativeEdge_Counter_n + strN, n);

                        if (probeUnit.IsConfigured)
                        {
                            // The control word is checked against {2} and the status word against
                            // {3}. Both are shared by the two units, so adding them again for the
                            // second unit counts no change when they are already included.
                            EnsureAddProbeUnitProcessDataEntry(ctrlIndexSubIndexPair, smsForControl, ref nPDOChange);
                            EnsureAddProbeUnitProcessDataEntry(statusIndexSubIndexPair, smsInput, ref nPDOChange);

                            if (probeUnit.ProbeControl.ActivePositiveEdge)
                            {
                                // Enabling an edge adds only its value entry. Disabling it removes
                                // value, timestamp and counter.
                                EnsureAddProbeUnitProcessDataEntry(positiveEdgeValueIndexSubIndexPair, smsInput, ref nPDOChange);
                            }
                            else
                            {
                                EnsureRemoveProbeUnitProcessDataEntry(positiveEdgeValueIndexSubIndexPair, smsInput, ref nPDOChange);
                                EnsureRemoveProbeUnitProcessDataEntry(positiveEdgeTimeStampIndexSubIndexPair, smsInput, ref nPDOChange);
                                EnsureRemoveProbeUnitProcessDataEntry(positiveEdgeCounterIndexSubIndexPair, smsInput, ref nPDOChange);
                            }
                            if (probeUnit.ProbeControl.ActiveNegativeEdge)
                            {
                                EnsureAddProbeUnitProcessDataEntry(negativeEdgeValueIndexSubIndexPair, smsInput, ref nPDOChange);
                            }
                            else
                            {
                                EnsureRemoveProbeUnitProcessDataEntry(negativeEdgeValueIndexSubIndexPair, smsInput, ref nPDOChange);
                                EnsureRemoveProbeUnitProcessDataEntry(negativeEdgeTimeStampIndexSubIndexPair, smsInput, ref nPDOChange);
                                EnsureRemoveProbeUnitProcessDataEntry(negativeEdgeCounterIndexSubIndexPair, smsInput, ref nPDOChange);
                            }

                            if (probeUnit.Mux != null && probeUnit.Mux.Count > 0)
                            {
                                // When the selection resolves to a digital input number, only 2
                                // and 3 are accepted. They are written as number plus one (2→3,
                                // 3→4), matching the Tags built in
                                // UpdateProbeUnitMuxSupportedSingnalsWithParaData.
                                int? nDigitalIONo = probeUnit.Mux[0].CheckAndGetDigtalInputNo();
                                if (nDigitalIONo.HasValue)
                                {
                                    int nSignalSource = nDigitalIONo.Value;
                                    if (nSignalSource == 2 || nSignalSource == 3)
                                    {
                                        CoEDataItem coedataitemSource = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.ProbeUnit_Source_n + strN, 0);
                                        if (coedataitemSource != null)
                                        {
                                            int nSource = nSignalSource + 1;
                                            try
                                            {
                                                if(coedataitemSource.SetDisplayValue(WhichValue.SetValue, nSource.ToString(), TcLogic.CurrentCulture))
                                                {
                                                    var result = TcLogic.Startuplist.EnsureCoEInitCmd(coedataitemSource, false);
                                                    if (result.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || result.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                                                    {
                                                        nParaChange++;
                                                    }
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                if (vr == null)
                                                {
                                                    vr = new VerifyResult();
                                                }
                                                vr.IsValid = false;
                                                vr.ErrMessage += ex.Message + "\r\n";
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // This replaces any earlier result instead of appending to
                                        // it, so only this message is reported, and nothing is
                                        // saved because vr is no longer null.
                                        vr = new VerifyResult();
                                        vr.IsValid = false;
                                        vr.ErrMessage = "Not yet supported for signal source which is not 3 and 4.";
                                    }
                                }
                                else
                                {
                                    // Without a digital input, a hardware selection with a
                                    // non-null Encoder writes its Tag as the source, for example 5
                                    // or 6. A hardware selection whose Encoder is null writes
                                    // nothing and reports no error. A null or non-hardware
                                    // selection reports an error.
                                    if( probeUnit.Mux[0].SignalSelection != null && probeUnit.Mux[0].SignalSelection is ProbeUnitTypeSignalSelectionHardware)
                                    {
                                        ProbeUnitTypeSignalSelectionHardware sourceEncoder = probeUnit.Mux[0].SignalSelection as ProbeUnitTypeSignalSelectionHardware;
                                        if(sourceEncoder.Encoder != null)
                                        {
                                            CoEDataItem coedataitemSource = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.ProbeUnit_Source_n + strN, 0);
                                            if (coedataitemSource != null)
                                            {
                                                int nSource = Convert.ToInt32( sourceEncoder.Tag);
                                                try
                                                {
                                                    if (coedataitemSource.SetDisplayValue(WhichValue.SetValue, nSource.ToString(), TcLogic.CurrentCulture))
                                                    {
                                                        var result = TcLogic.Startuplist.EnsureCoEInitCmd(coedataitemSource, false);
                                                        if (result.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || result.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                                                        {
                                                            nParaChange++;
                                                        }
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    if (vr == null)
                                                    {
                                                        vr = new VerifyResult();
                                                    }
                                                    vr.IsValid = false;
                                                    vr.ErrMessage += ex.Message + "\r\n";
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        vr = new VerifyResult();
                                        vr.IsValid = false;
                                        vr.ErrMessage = "Not yet supported for signal source which is not digital input or encoder signal.";
                                    }
                                }
                            }

                            // The value source is written only when more than one source is
                            // offered. A null list makes the comparison false, because ?.Count
                            // yields null.
                            if( probeUnit.SupportedProbeValueSources?.Count > 1)
                            {
                                CoEDataItem coedataitemProbeValueSource = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.ProbeUnit_ValueSource_n + strN, 0);
                                if (coedataitemProbeValueSource != null)
                                {
                                    // The enum's integer value is written unchanged, mirroring the
                                    // plain cast used when reading it.
                                    int nPobeValueSource = (int)probeUnit.ProbeValueSource;
                                    try
                                    {
                                        if (coedataitemProbeValueSource.SetDisplayValue(WhichValue.SetValue, nPobeValueSource.ToString(), TcLogic.CurrentCulture))
                                        {
                                            var result = TcLogic.Startuplist.EnsureCoEInitCmd(coedataitemProbeValueSource, false);
                                            if (result.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || result.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                                            {
                                                nParaChange++;
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        if (vr == null)
                                        {
                                            vr = new VerifyResult();
                                        }
                                        vr.IsValid = false;
                                        vr.ErrMessage += ex.Message + "\r\n";
                                    }
                                }
                            }
                        }
                        else
                        {
                            // The other unit is 1 when this ID is 0, and 0 for any other ID.
                            int nAnotherOne = probeUnit.ID == 0 ? ((int)1) : (int)(0);
                            ProbeUnitType probeUnitOther = dmChannelType.ProbeUnit.FirstOrDefault(p=>p.ID == nAnotherOne);
                            // The shared control and status words stay mapped while the channel's
                            // other unit is configured; removing them would unconfigure that unit
                            // on the next read.
                            if(probeUnitOther == null || !probeUnitOther.IsConfigured)
                            {
                                EnsureRemoveProbeUnitProcessDataEntry(ctrlIndexSubIndexPair, smsForControl, ref nPDOChange);
                                EnsureRemoveProbeUnitProcessDataEntry(statusIndexSubIndexPair, smsInput, ref nPDOChange);
                            }
                            EnsureRemoveProbeUnitProcessDataEntry(positiveEdgeValueIndexSubIndexPair, smsInput, ref nPDOChange);
                            EnsureRemoveProbeUnitProcessDataEntry(positiveEdgeTimeStampIndexSubIndexPair, smsInput, ref nPDOChange);
                            EnsureRemoveProbeUnitProcessDataEntry(positiveEdgeCounterIndexSubIndexPair, smsInput, ref nPDOChange);

                            EnsureRemoveProbeUnitProcessDataEntry(negativeEdgeValueIndexSubIndexPair, smsInput, ref nPDOChange);
                            EnsureRemoveProbeUnitProcessDataEntry(negativeEdgeTimeStampIndexSubIndexPair, smsInput, ref nPDOChange);
                            EnsureRemoveProbeUnitProcessDataEntry(negativeEdgeCounterIndexSubIndexPair, smsInput, ref nPDOChange);

                            CoEDataItem coedataitemSource = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.ProbeUnit_Source_n + strN, 0);
                            if (coedataitemSource != null)
                            {
                                // The set value is reset directly to DefaultValue, without
                                // SetDisplayValue. Only the removal of an existing init command
                                // counts as a change.
                                coedataitemSource.SetValue = coedataitemSource.DefaultValue;
                                var initCmd1 = TcLogic.Startuplist.RemoveCoEInitCmd(coedataitemSource);
                                if (initCmd1 != null)
                                {
                                    nParaChange++;
                                }
                            }

                            CoEDataItem coedataitemValueSource = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.ProbeUnit_ValueSource_n + strN, 0);
                            if (coedataitemValueSource != null)
                            {
                                coedataitemValueSource.SetValue = coedataitemValueSource.DefaultValue;
                                var initCmd2 = TcLogic.Startuplist.RemoveCoEInitCmd(coedataitemValueSource);
                                if (initCmd2 != null)
                                {
                                    nParaChange++;
                                }
                            }
                        }

                        // Saving is skipped entirely if any error was recorded. Parameter changes
                        // save the startup list (plus the CRC when allowed). Process-data changes
                        // save the process data and then relink the axis for this channel. The two
                        // are independent, so either or both can run.
                        if (vr == null)
                        {
                            if (nParaChange > 0)
                            {
                                TcLogic.SaveStartuplist(false, false);
                                if (bRefreshCRC)
                                {
                                    TcLogic.RefreshCRC();
                                }
                            }
                            if (nPDOChange > 0)
                            {
                                TcLogic.SaveProcessData(false);
                                RelinkNcCncMcAxisAndMore(dmChannelType, _parameters);
                            }
                            // A success result is created only when something changed; a no-op
                            // with no error returns null.
                            if (nParaChange > 0 || nPDOChange > 0)
                            {
                                vr = new VerifyResult { IsValid = true };
                            }
                        }
                    }
                }
            }
            return vr;
        }
        /// <summary>
        /// Adds an entry only when it is not already included, and a null inclusion result also
        /// counts as not included. The shared counter goes up only when AddEntry returns a result
        /// whose Item2 is true. Repeated calls for an included entry therefore change nothing.
        /// </summary>
        void EnsureAddProbeUnitProcessDataEntry(Tuple<int, int> indexSubIndexPair, int[] sms, ref int nChangeCount)
        {
            int index = indexSubIndexPair.Item1;
            int subIndex = indexSubIndexPair.Item2;
            bool? b = TcLogic.ProcessData.IsEntryIncluded(index, subIndex, sms, false);
            // Equivalent to b != true: the entry is added when inclusion is false or unknown.
            if (!b.HasValue || (b.HasValue && !b.Value))
            {
                var result = TcLogic.ProcessData.AddEntry(index, subIndex, sms);
                if (result != null && result.Item2)
                {
                    nChangeCount++;
                }
            }
        }
    }
}
