using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CalreTra.TcBaseData;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveBase.Models;
using Privalix.TcDriveCommon.Systems;
using Privalix.TcDriveCommon.Unit;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Members of the AX8000 helper that its other parts and ITcDriveHelper call: motor set and
    /// reset, position resolutions, operation modes, filters, position offsets, controller and NC
    /// axis update. Channel objects lie 0x800 (DS402 area) or 0x400 (vendor area) apart.
    /// </summary>
    public partial class AX8000TcHelper
    {
        /// <summary>The resolutions of the dictionary that are whole powers (2^1 and up) of the resolution type.</summary>
        public static Dictionary<double, string> GetExpectedPosResosDic(Dictionary<double, string> posResos, int posResoType)
        {
            return posResos?.Where(kv => IsPositionResolutionExpected((long)kv.Key, posResoType)).ToDictionary(kv => kv.Key, kv => kv.Value);
        }

        /// <summary>
        /// A rotary resolution (type 2) is a power of two, a linear one (type 10) a power of ten,
        /// e.g. 2^20 is a rotary and 1000 a linear resolution.
        /// </summary>
        public static bool IsPositionResolutionExpected(long posReso, int posResoType)
        {
            if (posReso < posResoType)
                return false;
            while (posReso % posResoType == 0)
                posReso /= posResoType;
            return posReso == 1;
        }

        /// <summary>
        /// The rotary (2^n) and linear (10^n) resolutions the position resolution parameter of
        /// feedback 1 takes, between its minimum and maximum (2^10 to 2^32 where it gives none).
        /// </summary>
        private Dictionary<double, string> GetAllSupportedPositionResolutionsDic(DMInverterChannelType drvChannel, List<ParaData> _parameters)
        {
            CoEDataItem numItem = GetParamterPerDMPropName(drvChannel, _parameters, "AxisMain_DrvPosResoFb1_Num") as CoEDataItem;
            double dMin = numItem?.TryGetDoubleValueInUnit(WhichValue.MinValue, TcLogic.CurrentCulture, false) ?? Math.Pow(2, 10);
            double dMax = numItem?.TryGetDoubleValueInUnit(WhichValue.MaxValue, TcLogic.CurrentCulture, false) ?? Math.Pow(2, 32);
            Dictionary<double, string> resolutions = new Dictionary<double, string>();
            foreach (int nBase in new[] { PositionResolutionTypRot, PositionResolutionTypLin })
            {
                for (int nPow = 1; Math.Pow(nBase, nPow) <= dMax; nPow++)
                {
                    double dReso = Math.Pow(nBase, nPow);
                    if (dReso >= dMin && !resolutions.ContainsKey(dReso))
                        resolutions.Add(dReso, string.Format("{0} ({1}{2})", (long)dReso, nBase, Extra.ToSuperscriptNumber(nPow)));
                }
            }
            return resolutions;
        }

        public Dictionary<double, string> GetSupportedPositionResolutionsDic(IDriveTree drvTree)
        {
            return drvTree is DMInverterChannelType drvChannel ? GetAllSupportedPositionResolutionsDic(drvChannel, TcLogic.GetOfflineParameterlist()) : null;
        }

        /// <summary>The position resolution of feedback 2; false when its parameters are missing or zero.</summary>
        private bool GetAdditionalPositionResolutionNumDenom(IDriveTree drvTree, List<ParaData> _parameters, int nChn, ref double dNum, ref double dDenom, WhichValue whichValue)
        {
            CoEDataItem numItem = GetParamterPerDMPropName(drvTree, _parameters, "AxisMain_DrvPosResoFb2_Num") as CoEDataItem;
            CoEDataItem denomItem = GetParamterPerDMPropName(drvTree, _parameters, "AxisMain_DrvPosResoFb2_Denom") as CoEDataItem;
            double? num = numItem?.TryGetDoubleValueInUnit(whichValue, TcLogic.CurrentCulture, false);
            double? denom = denomItem?.TryGetDoubleValueInUnit(whichValue, TcLogic.CurrentCulture, false);
            if (num > 0 && denom > 0)
            {
                dNum = num.Value;
                dDenom = denom.Value;
                return true;
            }
            return false;
        }

        public void RelinkNcCncMcAxisAndMore(DMInverterChannelType drvChannel, List<ParaData> _parameters)
        {
            try
            {
                TcLogic.NcCncMcConfig.RelinkNcCncMcAxis(drvChannel.TcLink.IoItemPathName, drvChannel.ChnId, TcLogic.ProtocalType, CheckIfDrivePCtrlWithFb2Active(drvChannel, GetOperationModeParameters(drvChannel, _parameters)?.FirstOrDefault()?.Item1) ? 2 : 0);
            }
            catch (Exception err)
            {
                WriteReport(err.ToString(), ReportType.Information, null, false);
            }
        }

        /// <summary>The controller of the channel's current block with the control modes configured in the drive.</summary>
        public async Task<ControllerType> UpdateController(IDriveTree drvTree, WhichValue whichValue)
        {
            if (!(drvTree is DMInverterChannelType drvChannel) || drvChannel.Block == null || drvChannel.Block.Count <= drvChannel.CurrentBlockId)
                return null;
            DMInverterChannelTypeBlock block = drvChannel.Block[drvChannel.CurrentBlockId];
            if (block.Controller == null)
                block.Controller = new ControllerType(block.Id);
            block.Controller.Asynchron = block.Controller.Asynchron ?? new ControllerTypeAsynchron(block.Id);
            block.Controller.Asynchron.ICtrlMode = await GetConfiguredAsynchronDaldaRelMode(drvTree, whichValue);
            block.Controller.Synchron = block.Controller.Synchron ?? new ControllerTypeSynchron();
            block.Controller.Synchron.DaldaRelMode = await GetConfiguredSynchronDaldaRelMode(drvTree, whichValue);
            return block.Controller;
        }

        /// <summary>The channel's modes of operation object (0x6060), which exists on every AX8000 channel.</summary>
        public List<Tuple<ParaData, bool>> GetOperationModeParameters(IDriveTree drvTree, List<ParaData> _parameters)
        {
            if (drvTree is DMInverterChannelType drvChannel)
            {
                ParaData mode = LookupCoEDataItem(_parameters, 0x6060 + 0x800 * drvChannel.ChnId, 0);
                if (mode != null)
                    return new List<Tuple<ParaData, bool>>() { new Tuple<ParaData, bool>(mode, true) };
            }
            return null;
        }

        /// <summary>
        /// Keeps the operation mode in the startup list, adjusts the process data to it and sets
        /// the NC axis' following error mode.
        /// </summary>
        public bool SetOperationModeParameter(IDriveTree drvTree, ParaData operationModePara, bool isParaReallyExisted, out bool isNcParaSet)
        {
            isNcParaSet = false;
            if (!(drvTree is DMInverterChannelType drvChannel) || !(operationModePara is CoEDataItem modeItem))
                return false;
            int nChangeCount = 0;
            if (isParaReallyExisted)
            {
                var ret = TcLogic.Startuplist.EnsureCoEInitCmd(modeItem, true);
                if (ret.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || ret.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                {
                    TcLogic.SaveStartuplist();
                    nChangeCount++;
                }
            }
            nChangeCount += ModifyProcessDataDueToOperationMode(drvChannel, drvChannel.SelectedModifyOptPDOsMode);
            TcSmTreeItem ncItem = drvChannel.TcLink != null ? TcLogic.NcCncMcConfig?.GetLinkedNcCncMcAxis(drvChannel.TcLink.IoItemPathName, drvChannel.ChnId)?.SmTreeItem : null;
            if (ncItem != null)
                isNcParaSet = TcLogic.SetNcDriveFollowingErrorMode(ncItem, GetNcDriveFollowingErrorMode(drvTree, operationModePara));
            return nChangeCount > 0;
        }

        /// <summary>The type parameters of the channel's filters, by filter number, until the first missing one.</summary>
        public Dictionary<int, ParaData> GetFilterParameters(IDriveTree drvTree, List<ParaData> _parameters)
        {
            Dictionary<int, ParaData> filters = new Dictionary<int, ParaData>();
            ParaData filterType;
            while ((filterType = GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.Filter_Type_n + filters.Count)) != null)
                filters.Add(filters.Count, filterType);
            return filters.Count > 0 ? filters : null;
        }

        /// <summary>The AX8000 has a fixed number of filters: none can be added.</summary>
        public bool AddFilterSlot(IDriveTree drvTree)
        {
            return false;
        }

        /// <summary>The AX8000 has a fixed number of filters: none can be removed.</summary>
        public bool RemoveFilterSlot(IDriveTree drvTree, int nFilterId)
        {
            return false;
        }

        private static readonly ControllerFilterType[] FilterTypeCodes = { ControllerFilterType.NoFilter, ControllerFilterType.LowPass1stOrder, ControllerFilterType.PhaseCorrection1stOrder, ControllerFilterType.LowPass2ndOrder, ControllerFilterType.PhaseCorrection2ndOrder, ControllerFilterType.Notch };

        /// <summary>
        /// Writes the filter's type (codes 0 to 5) and its parameters into the startup list;
        /// values the parameters refuse are reported in the result.
        /// </summary>
        public VerifyResult TrySetFilterParameter(IDriveTree drvTree, ControllerFilter filter, List<ParaData> _parameters)
        {
            VerifyResult result = new VerifyResult() { IsValid = true };
            for (uint i = 0; i < filter.NrOfParameters; i++)
            {
                ParameterDefinition paraDef = filter.GetParameterDefinition(i);
                if (!(GetParamterPerDMPropName(drvTree, _parameters, paraDef?.propertyName + filter.Id) is CoEDataItem item) || item.IsReadOnly)
                    continue;
                double dValue = paraDef.propertyName == DriveManagerParaNames.Filter_Type_n ? Math.Max(0, Array.IndexOf(FilterTypeCodes, filter.FilterType)) : filter.GetParameter(i);
                if (item.SetDisplayValue(WhichValue.SetValue, dValue.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture, false, true))
                    TcLogic.Startuplist.EnsureCoEInitCmd(item);
                else
                {
                    result.IsValid = false;
                    result.ErrMessage += string.Format("{0}: {1}\r\n", paraDef.propertyName + filter.Id, dValue);
                }
            }
            TcLogic.SaveStartuplist(false);
            return result;
        }

        /// <summary>
        /// Configures the channel for the motor of the block: data sheet values, motor data,
        /// current and velocity control (synchronous) or the asynchronous motor data, device
        /// settings, temperature sensor and channel currents. Error codes: 0x207 no motor, 256 no
        /// data sheet, 258 no data sheet parameters, 517 construction not supported, 518 no motor model.
        /// </summary>
        public long SetChannelMotor(IDriveTree drvTree, int nBlock, MainSupplyType mainSupplyType, MDDouble uMainForDeviceCurrent, MDDouble uMainForMotorSpeed)
        {
            if (!(drvTree is DMInverterChannelType dmChannel))
                return 1;
            DMInverterChannelTypeBlock workBlock = dmChannel.Block[nBlock];
            DMMotorType motor = workBlock?.Motor;
            if (motor == null)
                return 0x0207;
            if (motor.DatabaseType == null)
                return 256;
            if (motor.DatabaseParameters == null)
                return 258;
            MotorDataSheetMapping dsMapping = GetMotorDataSheetMapping(motor.DatabaseType.ConstructType, dmChannel.ChnId);
            if (dsMapping == null)
                return 517;
            bool bAsynchron = motor.DatabaseType.ConstructType == ConstrTypeType.AsyncRot || motor.DatabaseType.ConstructType == ConstrTypeType.AsyncLin;
            SynchronAcMotorModel motorModel = motor.SynchronAcMotorDatabase;
            if (!bAsynchron && motorModel == null)
                return 518;
            List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
            Startuplist startuplist = TcLogic.Startuplist;
            if (startuplist == null)
                return 1;
            int nChn = dmChannel.ChnId;
            DMFeedbackType dmFeedback1 = workBlock.Feedback?.FirstOrDefault(f => f.FeedbackUse == FeedbackTypeFeedbackUse.Commutation);
            CheckAndModifyTemperatureSensorSettings(workBlock);
            MappingParaDataWithMotorDatasheet(_parameters, startuplist, motor.DatabaseParameters, dsMapping);
            motor.Calc = new DMCalc() { CoE = new DMCalcCoE() };
            if (bAsynchron)
            {
                SetAsynCalMotorDataPara(nChn, workBlock, startuplist, _parameters, dsMapping);
                SetAsynICtrlParameter(dmChannel, workBlock, startuplist, _parameters);
            }
            else
            {
                SetCalMotorDataPara(nChn, motor.Calc.CoE, motor, motorModel, startuplist, _parameters, dsMapping);
                SetICtrlParameter(nChn, motor.Calc.CoE, motorModel, startuplist, _parameters);
                SetVCtrlParameter(dmChannel, motor.Calc.CoE, motorModel, dmFeedback1, startuplist, _parameters, false);
            }
            SetDeviceSettingPara(dmChannel, workBlock, _parameters, mainSupplyType, uMainForMotorSpeed);
            SetTemperatureSensorPara(nChn, motor.Calc.CoE, motor.DatabaseParameters, startuplist, _parameters, dmFeedback1);
            SetChannelContinousAndPeakCurrent(dmChannel, workBlock, _parameters, mainSupplyType, uMainForDeviceCurrent, false);
            TcLogic.SaveStartuplist(false);
            return 0;
        }

        /// <summary>
        /// Gives the motor's data sheet parameters and the commands of its calculation their
        /// defaults back. Returns 0, 0x208 when nothing was set or 0x207 without a motor.
        /// </summary>
        public long ResetChannelMotor(IDriveTree drvTree, int nBlock, bool shouldResetSlot)
        {
            if (!(drvTree is DMInverterChannelType dmChannel) || dmChannel.Block[nBlock]?.Motor == null)
                return 0x0207;
            DMMotorType motor = dmChannel.Block[nBlock].Motor;
            MotorDataSheetMapping dsMapping = motor.DatabaseType != null ? GetMotorDataSheetMapping(motor.DatabaseType.ConstructType, dmChannel.ChnId) : null;
            long ret = ResetMappedParametersToDefault(dmChannel, dsMapping?.Items.Select(m => m.ParaRef as CoEMappingParaRef), motor.Calc?.CoE);
            if (shouldResetSlot)
                TcLogic.SlotsManager?.ResetSlot(SlotNr_Motor + dmChannel.ChnId * GetSlotOffsetAtAnotherChannel());
            return ret;
        }

        /// <summary>
        /// Compares the motor the drive reports with the configured one: the result is invalid when
        /// the drive reports another motor type.
        /// </summary>
        public async Task<VerifyResult> OnlineEvaluateChannelMotor(IDriveTree drvTree, int nBlock, DMMotorType dmMotor, MainSupplyType mainSupplyType)
        {
            DMMotorType onlineMotor = await TryGetChannelMotorFromDevice(drvTree, nBlock, TcLogic.GetOfflineParameterlist(), WhichValue.ActValue);
            string onlineType = onlineMotor?.DatabaseType?.ElectricMotorType;
            string configuredType = dmMotor?.DatabaseType?.ElectricMotorType;
            if (onlineType == null || configuredType == null || string.Compare(onlineType, configuredType, true) == 0)
                return new VerifyResult() { IsValid = true };
            return new VerifyResult() { IsValid = false, ErrMessage = string.Format("The drive reports motor '{0}', configured is '{1}'.", onlineType, configuredType) };
        }

        /// <summary>The motor type the drive reports (its configured motor type text); the drive reports no serial number there.</summary>
        public async Task<Tuple<string, string>> GetMotorOnlineTypeAndSerialNr(IDriveTree drvTree, int nBlock, List<ParaData> _parameters)
        {
            CoEDataItem typeItem = GetParamterPerDMPropName(drvTree, _parameters, "ConfiguredMotorType") as CoEDataItem;
            string type = typeItem != null ? await TryGetTextFromPara(TcLogic.Startuplist, typeItem, WhichValue.ActValue, TcLogic.CurrentCulture) : null;
            return new Tuple<string, string>(type ?? string.Empty, string.Empty);
        }

        /// <summary>Writes the position offset of the feedback into the drive's new value (0 clears it); only the drive memory is supported.</summary>
        public async Task<VerifyResult> StorePositionOffset(IDriveTree drvTree, int feedbackId, PositionOffsetMemorySource memorySource, long posOffVal, bool bStore)
        {
            CoEDataItem item = memorySource == PositionOffsetMemorySource.Drive ? GetParamterPerDMPropName(drvTree, TcLogic.GetOfflineParameterlist(), DriveManagerParaNames.PositionOffset_NewValue_n + feedbackId) as CoEDataItem : null;
            if (item == null)
                return new VerifyResult() { IsValid = false, ErrMessage = string.Format("No position offset in the {0} memory for feedback {1}.", memorySource, feedbackId) };
            if (!item.SetDisplayValue(WhichValue.SetValue, (bStore ? posOffVal : 0).ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture))
                return new VerifyResult() { IsValid = false, ErrMessage = posOffVal.ToString() };
            return await TcLogic.DownloadParameter(item);
        }

        /// <summary>The position offset the drive holds for the feedback; 0 when it cannot be read.</summary>
        public async Task<long> GetStoredPositionOffset(IDriveTree drvTree, int feedbackId, PositionOffsetMemorySource memorySource)
        {
            return (long)(await ReadPositionOffsetValue(drvTree, DriveManagerParaNames.PositionOffset_Value_Online_n, feedbackId) ?? 0);
        }

        public async Task<bool> EnableStoredPositionOffset(IDriveTree drvTree, int feedbackId, PositionOffsetMemorySource memorySource)
        {
            return await WritePositionOffsetStorage(drvTree, feedbackId, memorySource);
        }

        public async Task<bool> DisableStoredPositionOffset(IDriveTree drvTree, int feedbackId)
        {
            return await WritePositionOffsetStorage(drvTree, feedbackId, PositionOffsetMemorySource.None);
        }

        /// <summary>The memory the drive takes the feedback's position offset from, and the offset.</summary>
        public async Task<Tuple<PositionOffsetMemorySource, long>> GetEnabledPositionOffset(IDriveTree drvTree, int feedbackId)
        {
            double? source = await ReadPositionOffsetValue(drvTree, DriveManagerParaNames.PositionOffset_Storage_Online_n, feedbackId);
            double? value = await ReadPositionOffsetValue(drvTree, DriveManagerParaNames.PositionOffset_Value_Online_n, feedbackId);
            return new Tuple<PositionOffsetMemorySource, long>((PositionOffsetMemorySource)(int)(source ?? 0), (long)(value ?? 0));
        }

        /// <summary>The offset memory set in the configuration; false when the feedback has none.</summary>
        public bool GetConfiguredPositionOffset(IDriveTree drvTree, int feedbackId, out PositionOffsetMemorySource configuredMemorySource)
        {
            CoEDataItem item = GetParamterPerDMPropName(drvTree, TcLogic.GetOfflineParameterlist(), DriveManagerParaNames.PositionOffset_NewStorage_n + feedbackId) as CoEDataItem;
            double? source = item?.TryGetDoubleValueInUnit(WhichValue.SetValue, TcLogic.CurrentCulture, false);
            configuredMemorySource = (PositionOffsetMemorySource)(int)(source ?? 0);
            return source.HasValue;
        }

        private async Task<double?> ReadPositionOffsetValue(IDriveTree drvTree, string propName, int feedbackId)
        {
            CoEDataItem item = GetParamterPerDMPropName(drvTree, TcLogic.GetOfflineParameterlist(), propName + feedbackId) as CoEDataItem;
            if (item == null)
                return null;
            await TcLogic.UpdateActValues(new List<ParaData> { item });
            return item.TryGetDoubleValueInUnit(WhichValue.ActValue, TcLogic.CurrentCulture, false);
        }

        private async Task<bool> WritePositionOffsetStorage(IDriveTree drvTree, int feedbackId, PositionOffsetMemorySource memorySource)
        {
            CoEDataItem item = GetParamterPerDMPropName(drvTree, TcLogic.GetOfflineParameterlist(), DriveManagerParaNames.PositionOffset_NewStorage_n + feedbackId) as CoEDataItem;
            if (item == null || !item.SetDisplayValue(WhichValue.SetValue, ((int)memorySource).ToString(), TcLogic.CurrentCulture))
                return false;
            TcLogic.Startuplist.EnsureCoEInitCmd(item);
            TcLogic.SaveStartuplist(false);
            VerifyResult ret = await TcLogic.DownloadParameter(item);
            return ret == null || ret.IsValid;
        }

        /// <summary>
        /// Fills the NC axis wrapper with the scaling of the axis main result and, if asked, with
        /// the motor's dynamics; false when the axis main input does not verify.
        /// </summary>
        public bool UpdateNcAxisDefWrapper(NcAxisDefWrapper ncwrapper, TcSmTreeItem ncItem, IDriveTree drvTree, int nBlock, MDDouble umain, bool refreshDynamics, double fAccTimeInS = 1)
        {
            if (ncItem == null || ncwrapper == null || !(drvTree is DMInverterChannelType drvChannel) || (ncwrapper.AxisType != NcCncMcAxisType.NC && ncwrapper.AxisType != NcCncMcAxisType.MC))
                return false;
            InverterChannelTypeBlockLoad load = drvChannel.Block[nBlock].Load;
            if (drvChannel.Block[nBlock].Motor?.DatabaseType == null || load == null || load.FeedConstant <= double.Epsilon || load.GearRatioLoadSide <= 0 || load.GearRatioMotorSide <= 0)
                return false;
            List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
            UpdateAxisMainInput(drvChannel, nBlock, _parameters);
            AX8yxxAxisMainInput input = (AX8yxxAxisMainInput)GetAxisMainInput(drvChannel, nBlock, _parameters);
            AxisMainVerifyResult verify = AX8yxxAxisMainBuilder.Verify(input);
            if (!verify.IsValid)
            {
                WriteReport(verify.ErrMessage, ReportType.Warning, null, false);
                return false;
            }
            TreeItem drvTreeItem = ncItem.GetTreeItem();
            ncwrapper.InitResetItemsCurrentValue(ncItem, TcLogic.GetHiddenSmTreeItems(ncItem, drvTreeItem));
            UpdateNcAxisDefWrapperEncDrvNewValue(ncwrapper, load, input, AX8yxxAxisMainBuilder.GetResult(input));
            if (refreshDynamics && !(UpdateNcAxisDefWrapperMotorProperties(ncwrapper, drvTree, nBlock, umain, fAccTimeInS) && TcLogic.UpdateNcAxisDefWrapperDynamicsNewValue(ncwrapper, load, fAccTimeInS)))
                ncwrapper.ResetNewValue(ncItem, TcLogic.GetHiddenSmTreeItems(ncItem, drvTreeItem), NcAxisDefWrapper.ConfigValueType.Velocity, NcAxisDefWrapper.ConfigValueType.Acceleration, NcAxisDefWrapper.ConfigValueType.Jerk);
            return true;
        }
    }
}
