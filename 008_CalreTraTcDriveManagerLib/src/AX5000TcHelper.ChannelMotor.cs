using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CalreTra.TcBaseData;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveBase.Models;
using CalreTra.TcDriveManagerLib.Culture;
using Privalix.TcDriveCommon.Systems;
using Privalix.TcDriveCommon.Unit;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Motor members of the AX5000 helper: setting and resetting the channel motor from its data
    /// sheet, reading it back online, brake status (P-x-0096/P-x-0097), temperature sensor, the
    /// supported motor kinds, the position resolution (S-0-0079) and the NC axis parameters.
    /// </summary>
    public partial class AX5000TcHelper
    {
        /// <summary>
        /// Configures the channel for the motor of the block: data sheet values, current and
        /// velocity control (synchronous) or the asynchronous device settings, assembly and
        /// temperature sensor, parameter set and channel currents. Error codes: 1 not a channel or
        /// no startup list, 0x207 no motor, 256 no data sheet, 258 no data sheet parameters, 517
        /// construction not supported, 518 no motor model.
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
            MotorDataSheetMapping dsMapping = GetMotorDataSheetMapping(motor.DatabaseType.ConstructType, dmChannel.ChnId, workBlock.Id);
            if (dsMapping == null)
                return 517;
            bool bAsynchron = motor.DatabaseType.ConstructType == ConstrTypeType.AsyncRot || motor.DatabaseType.ConstructType == ConstrTypeType.AsyncLin;
            if (!bAsynchron && motor.SynchronAcMotorDatabase == null)
                return 518;
            List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
            Startuplist startuplist = TcLogic.Startuplist;
            if (startuplist == null)
                return 1;
            int nChn = dmChannel.ChnId;
            if (motor.Calc?.SoE != null)
                ResetDMCalcSoE(dmChannel, motor.Calc.SoE, startuplist, _parameters);
            motor.Calc = new DMCalc() { SoE = new DMCalcSoE() };
            List<SoEData> paras = GetMappedParaDataListWithMotorDatasheet(dmChannel, _parameters, motor.DatabaseParameters, dsMapping.Items);
            foreach (SoEData para in paras ?? new List<SoEData>())
            {
                EthernCATSlaveMailboxSoEInitCmd cmd = startuplist.EnsureSoEInitCmd(nChn, para, dmChannel.IsChnDisabled).Item1;
                if (cmd != null)
                    EnsureCopiedInitCmdInCalSoE(motor.Calc.SoE, cmd, null);
            }
            if (bAsynchron)
            {
                SetAsynDeviceSettingPara(dmChannel, mainSupplyType, uMainForMotorSpeed, workBlock, _parameters);
                SetAsynICtrlParameter(dmChannel, workBlock, startuplist, _parameters);
            }
            else
            {
                DMFeedbackType dmFeedback1 = workBlock.Feedback?.FirstOrDefault(f => f.FeedbackUse == FeedbackTypeFeedbackUse.Commutation);
                SetICtrlParameter(dmChannel, workBlock, startuplist, _parameters, uMainForMotorSpeed);
                SetVCtrlParameter(dmChannel, workBlock, dmFeedback1, startuplist, _parameters, false);
                SetChannelContinousAndPeakCurrent(dmChannel, workBlock, _parameters, mainSupplyType, uMainForDeviceCurrent, false, true);
            }
            SetAssemblyPara(dmChannel, workBlock, motor.DatabaseParameters, startuplist, _parameters);
            AdjustMotorParameterDueToFeedback(dmChannel, workBlock, startuplist, _parameters);
            SetParasetParameter(dmChannel, startuplist, _parameters);
            TcLogic.SaveStartuplist();
            return 0;
        }

        /// <summary>
        /// Gives the parameters the motor's calculation set their defaults back and removes their
        /// startup commands. Returns 0, 0x208 when nothing was set or 0x207 without a motor.
        /// </summary>
        public long ResetChannelMotor(IDriveTree drvTree, int nBlock, bool shouldResetSlot)
        {
            if (!(drvTree is DMInverterChannelType dmChannel) || dmChannel.Block[nBlock]?.Motor == null)
                return 0x0207;
            DMMotorType motor = dmChannel.Block[nBlock].Motor;
            Startuplist startuplist = TcLogic.Startuplist;
            if (startuplist == null || motor.Calc?.SoE == null)
                return 0x0208;
            List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
            int count = ResetDMCalcSoE(dmChannel, motor.Calc.SoE, startuplist, _parameters);
            motor.Calc.SoE.InitCmds.Clear();
            if (count == 0)
                return 0x0208;
            TcLogic.SaveStartuplist();
            return 0;
        }

        /// <summary>
        /// Compares the motor the drive reports with the given one: the result is invalid when
        /// the drive reports another motor type.
        /// </summary>
        public async Task<VerifyResult> OnlineEvaluateChannelMotor(IDriveTree drvTree, int nBlock, DMMotorType dmMotor, MainSupplyType mainSupplyType)
        {
            Tuple<string, string> online = await GetMotorOnlineTypeAndSerialNr(drvTree, nBlock, TcLogic.GetOfflineParameterlist());
            string configuredType = dmMotor?.DatabaseType?.ElectricMotorType;
            if (string.IsNullOrEmpty(online.Item1) || configuredType == null || string.Compare(online.Item1.Trim(), configuredType.Trim(), true) == 0)
                return new VerifyResult() { IsValid = true };
            return new VerifyResult() { IsValid = false, ErrMessage = string.Format("The drive reports motor '{0}', configured is '{1}'.", online.Item1, configuredType) };
        }

        /// <summary>
        /// The motor type (P-x-0053) and the motor serial number of the electronic nameplate
        /// (P-0-0098) the drive reports; empty strings when they cannot be read.
        /// </summary>
        public async Task<Tuple<string, string>> GetMotorOnlineTypeAndSerialNr(IDriveTree drvTree, int nBlock, List<ParaData> _parameters)
        {
            string type = null, serialNr = null;
            if (drvTree is DMInverterChannelType dmChannel && _parameters != null)
            {
                int nChn = dmChannel.ChnId;
                SoEDataItem typeItem = GetParamterPerDMPropName(drvTree, _parameters, "ConfiguredMotorType", nBlock) as SoEDataItem;
                if (typeItem != null)
                    type = await TryGetTextFromPara(nChn, TcLogic.Startuplist, typeItem, WhichValue.ActValue, true);
                SoEDataItem serialItem = LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("P-0-0098"), "uData.eNamePlateType.stMotorPara.lSerialNumber")
                    ?? LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("P-0-0098"), "uData.stElecDataSheet.stMotorDataElecDataSheet.strSerialNumber");
                if (serialItem != null)
                    serialNr = await TryGetTextFromPara(nChn, TcLogic.Startuplist, serialItem, WhichValue.ActValue, true);
            }
            return new Tuple<string, string>(type ?? string.Empty, serialNr ?? string.Empty);
        }

        /// <summary>
        /// Combines the force control of P-x-0096 (item 0 force lock, item 1 force unlock) with
        /// the brake status of P-x-0097. The status stays Unknown with a null result when either
        /// cannot be read.
        /// </summary>
        public async Task<Tuple<MotorBrakeForceStatusEnum, VerifyResult>> GetForceMotorBrakeStatus(IDriveTree drvTree, int nBlock)
        {
            MotorBrakeForceStatusEnum status = MotorBrakeForceStatusEnum.Unknown;
            VerifyResult verifyRet = null;
            if (drvTree is DMInverterChannelType dmChannel)
            {
                int nChn = dmChannel.ChnId;
                List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                SoEData para0096 = LookupSoEDataItem(_parameters, SoE.GetIDNfromStr(string.Format("P-{0}-0096", nBlock))) as SoEData;
                SoEData para0097 = LookupSoEDataItem(_parameters, SoE.GetIDNfromStr(string.Format("P-{0}-0097", nBlock))) as SoEData;
                if (para0096 != null && para0096.Items.Count >= 2 && para0097 != null)
                {
                    double? dLock = await TryGetDoubleFromPara(nChn, TcLogic.Startuplist, (SoEDataItem)para0096.Items[0], WhichValue.ActValue, true);
                    double? dUnlock = TryGetDoubleFromParaOffline(nChn, TcLogic.Startuplist, (SoEDataItem)para0096.Items[1], WhichValue.ActValue);
                    double? dStatus = await TryGetDoubleFromPara(nChn, TcLogic.Startuplist, para0097, WhichValue.ActValue, true);
                    if (dLock.HasValue && dUnlock.HasValue && dStatus.HasValue)
                    {
                        bool bForced = (int)dLock.Value == 1 || (int)dUnlock.Value == 1;
                        if ((int)dStatus.Value == (int)IDriveMotorBrakeStatus.Closed)
                            status = bForced ? MotorBrakeForceStatusEnum.ForceLocked : MotorBrakeForceStatusEnum.AutomaticLocked;
                        else if ((int)dStatus.Value == (int)IDriveMotorBrakeStatus.De_energized)
                            status = bForced ? MotorBrakeForceStatusEnum.ForceUnlocked : MotorBrakeForceStatusEnum.AutomaticUnlocked;
                        verifyRet = new VerifyResult { IsValid = true };
                    }
                    else
                        verifyRet = new VerifyResult { IsValid = false, ErrMessage = "Can not get force motor brake status." };
                }
            }
            return new Tuple<MotorBrakeForceStatusEnum, VerifyResult>(status, verifyRet);
        }

        /// <summary>
        /// With a sensor, the temperature sensor values of the data sheet go into P-x-0076;
        /// without one, the mapped parameters get their defaults back and lose their startup
        /// commands. Only a manually entered or refurbished motor may change its sensor.
        /// </summary>
        public bool ConfigureMotorTemperatureSensor(IDriveTree drvTree, int nBlock, List<DSParameterType> dsParameters, bool bWithTempSen)
        {
            if (TcLogic == null || !(drvTree is DMInverterChannelType drvChannel) || drvChannel.Block == null || drvChannel.Block.Count <= nBlock)
                return false;
            DMInverterChannelTypeBlock block = drvChannel.Block[nBlock];
            DMMotorType motor = block.Motor;
            if (motor == null || motor.DatabaseParameters == null || motor.DatabaseParameters.Count <= 0)
                return false;
            if (!(motor.IsManualInput || (motor.DatabaseType != null && motor.DatabaseType.ConstructType == ConstrTypeType.Refurbished)))
                return false;
            Startuplist startuplist = TcLogic.Startuplist;
            if (startuplist == null)
                return false;
            List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
            if (bWithTempSen)
            {
                SetTemperatureSensorPara(drvChannel, block, dsParameters ?? motor.DatabaseParameters, startuplist, _parameters);
            }
            else
            {
                int nChn = drvChannel.ChnId;
                foreach (var item in GetMotorTemperatureSensorDataSheetMapping(nChn, block.Id).Items)
                {
                    SoEMappingParaRef soeRef = item.ParaRef as SoEMappingParaRef;
                    SoEData para = soeRef != null ? LookupSoEDataItem(_parameters, soeRef.Index, null) as SoEData : null;
                    byte[] defaultBits = para?.GetStartuplistBinaryArrFromValue(nChn, WhichValue.DefaultValue);
                    if (defaultBits == null)
                        continue;
                    para.SetValueFromStartuplistBinaryArr(nChn, WhichValue.SetValue, defaultBits, TcLogic.CurrentCulture);
                    startuplist.RemoveSoEInitCmd(nChn, para);
                    motor.Calc?.SoE?.InitCmds.RemoveAll(c => c.DriveNo == nChn && ((DeviceTypeMailboxSoEInitCmd)c).IDN == para.Index);
                }
            }
            TcLogic.SaveStartuplist();
            return true;
        }

        /// <summary>The AX5000 configures linear synchronous motors (P-x-0050 construction) on each channel.</summary>
        public bool IsLinearSynMotorSupported(IDriveTree drvTree)
        {
            return drvTree is DMInverterChannelType;
        }

        /// <summary>The AX5000 configures asynchronous motors (P-x-0054, P-x-0089) on each channel.</summary>
        public bool IsAsynchronMotorSupported(IDriveTree drvTree)
        {
            return drvTree is DMInverterChannelType;
        }

        /// <summary>The AX5000 has no electric cylinder configuration.</summary>
        public bool IsElectricCylinderAAxxSupported(IDriveTree drvTree)
        {
            return false;
        }

        /// <summary>Motors entered by hand are configured on each channel.</summary>
        public bool IsThirdPartyMotorSupported(IDriveTree drvTree)
        {
            return drvTree is DMInverterChannelType;
        }

        /// <summary>
        /// The AX5000 has its power supply on board, so there is no power supply address to
        /// write; this answers as the other drives without a separate power supply do.
        /// </summary>
        public void SetPowerSupplyPhysAddr(int psPhysAddr)
        {
        }

        /// <summary>
        /// Sets S-0-0079 to one of the supported resolutions through the axis main builder; with
        /// modulo on only the largest one is accepted. Null when nothing was attempted.
        /// </summary>
        public VerifyResult TrySetPositionResolution(IDriveTree drvTree, double selPosResolution)
        {
            try
            {
                if (drvTree is DMInverterChannelType drvCh)
                {
                    List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                    UpdateAxisMainInput(drvCh, 0, _parameters);
                    AX5000AxisMainInput axisMainInput = GetAxisMainInput(drvCh, 0, _parameters) as AX5000AxisMainInput;
                    if (axisMainInput == null || axisMainInput.SupportedDrvPosResos == null || !axisMainInput.SupportedDrvPosResos.ContainsKey(selPosResolution))
                        return new VerifyResult() { IsValid = false, ErrMessage = string.Format("Position resolution {0} is not supported.", selPosResolution) };
                    if (axisMainInput.IsDrvModuloOn && selPosResolution != axisMainInput.SupportedDrvPosResos.Keys.Max())
                        return new VerifyResult() { IsValid = false, ErrMessage = Strings.Position_resolution_can_not_be };
                    if (AX5000AxisMainBuilder.Verify(axisMainInput).IsValid && axisMainInput.CurPosResoFb1 != null)
                    {
                        axisMainInput.CurPosResoFb1.Numerator = selPosResolution;
                        return ConfigureAxisMain(drvCh, 0, _parameters, AxisMainBuilderCause.PositionResolution_Changed, false);
                    }
                }
            }
            catch (Exception ex)
            {
                WriteReport(ex.ToString(), ReportType.Information);
            }
            return null;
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
            AX5000AxisMainInput input = (AX5000AxisMainInput)GetAxisMainInput(drvChannel, nBlock, _parameters);
            AxisMainVerifyResult verify = AX5000AxisMainBuilder.Verify(input);
            if (!verify.IsValid)
            {
                WriteReport(verify.ErrMessage, ReportType.Warning, null, false);
                return false;
            }
            TreeItem drvTreeItem = ncItem.GetTreeItem();
            ncwrapper.InitResetItemsCurrentValue(ncItem, TcLogic.GetHiddenSmTreeItems(ncItem, drvTreeItem));
            UpdateNcAxisDefWrapperEncDrvNewValue(ncwrapper, load, input, AX5000AxisMainBuilder.GetResult(input));
            if (refreshDynamics && !(UpdateNcAxisDefWrapperMotorProperties(ncwrapper, drvTree, nBlock, umain, fAccTimeInS) && TcLogic.UpdateNcAxisDefWrapperDynamicsNewValue(ncwrapper, load, fAccTimeInS)))
                ncwrapper.ResetNewValue(ncItem, TcLogic.GetHiddenSmTreeItems(ncItem, drvTreeItem), NcAxisDefWrapper.ConfigValueType.Velocity, NcAxisDefWrapper.ConfigValueType.Acceleration, NcAxisDefWrapper.ConfigValueType.Jerk);
            return true;
        }
    }
}
