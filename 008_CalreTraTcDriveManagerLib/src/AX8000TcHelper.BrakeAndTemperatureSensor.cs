/*
 * Writes and reads drive-channel parameters for motor control mode, motor brake and motor
 * temperature sensor, and checks whether a channel's slot modules support various motor and
 * feedback kinds. Parameters are CoE items looked up in the offline parameter list, at an index
 * computed from a base plus a per-channel stride times ChnId, and a subindex. Configuration writes
 * put a value into an item's SetValue and ensure or remove a matching init command in the
 * Startuplist, often mirroring that command into the motor's DMCalcCoE. The brake force calls
 * instead download or upload single items to the drive through TcLogic.
 * ConfigureMotorTemperatureSensor saves the startup list only when it counted at least one changed
 * item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CalreTra.TcBaseData;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveBase.Models;
using Privalix.TcDriveCommon.Unit;

namespace CalreTra.TcDriveManagerLib
{
    public partial class AX8000TcHelper : CoETcDriveHelperBase, ITcDriveHelper
    {
        /// <summary>
        /// Set the control mode related parameters like CheckStandstill/DaldaRelMode
        /// </summary>
        private void SetControlModeSettingsPara(                                        
                DMInverterChannelType drvChannel,
                DMInverterChannelTypeBlock workBlock,
                List<ParaData> _parameters,
                Startuplist startuplist,
                SynchronAcMotorModel motorModel,
                MainSupplyType mainSupplyType,
                MDDouble umains
            )
        {
            // Nothing is written when the channel is missing, or when the block has no
            // Motor.Calc.CoE, because every write below also mirrors into that CoE object.
            if (drvChannel == null)
                return;

            DMCalcCoE motorCalcCoE = (workBlock?.Motor?.Calc?.CoE);
            if (motorCalcCoE == null)
                return;

            // Only the two modes below write anything; any other SynchronICtrlMode leaves the
            // startup list and CoE untouched.
            switch (workBlock.Motor.SynchronICtrlMode)
            {
                case SynchronDaldaRelMode.DaldaRelWithFeedback:
                    {
                        //DaldaRelMode=8
                        SetValueInStartuplistAndDMCalcCoE(motorCalcCoE, startuplist, _parameters, 24672 + 2048 * drvChannel.ChnId, 0, "8");
                        // This index uses a stride of 1024 per channel while the one above uses
                        // 2048, so for ChnId 1 the writes go to 26720 and 14047. The value is "0"
                        // here and "1" in the sensorless case.
                        SetValueInStartuplistAndDMCalcCoE(motorCalcCoE, startuplist, _parameters, 13023 + 1024 * drvChannel.ChnId, 0, "0");
                        break;
                    }
                case SynchronDaldaRelMode.Sensorless:
                    {
                        //DaldaRelMode=9
                        SetValueInStartuplistAndDMCalcCoE(motorCalcCoE, startuplist, _parameters, 24672 + 2048 * drvChannel.ChnId, 0, "9");
                        SetValueInStartuplistAndDMCalcCoE(motorCalcCoE, startuplist, _parameters, 13023 + 1024 * drvChannel.ChnId, 0, "1");

                        // CheckStandstill values are only derived in sensorless mode, and only
                        // when a motor model is given; without one only the two mode values are
                        // written.
                        if (motorModel != null)
                        {
                            // Fallback order when no speed is known at the given mains voltage:
                            // the speed at nominal mains voltage, then the first operating point's
                            // speed, then the maximum mechanical speed. If all are null, rmsSpeed
                            // stays null and nothing more is written.
                            MDDouble rmsSpeed = motorModel.GetRmsSpeedAtUmain(umains);

                            if (rmsSpeed == null)
                            {
                                if (motorModel.RmsSpeedAtNomRmsUmain != null)
                                    rmsSpeed = motorModel.RmsSpeedAtNomRmsUmain;
                                else
                                {
                                    if (motorModel.RmsOperationPoints?.Count > 0 && motorModel.RmsOperationPoints[0].RmsSpeed != null)
                                        rmsSpeed = motorModel.RmsOperationPoints[0].RmsSpeed;
                                    else
                                    {
                                        if (motorModel.MaxMechanicalSpeed != null)
                                            rmsSpeed = motorModel.MaxMechanicalSpeed;
                                    }
                                }
                            }

                            // A zero or negative speed also skips both writes, so subindices 7 and
                            // 8 keep whatever they held before.
                            if (rmsSpeed != null && rmsSpeed.ValueInUnit > 0)
                            {
                                // Both values round up, in the speed's own unit. Example: 3000
                                // gives an amount of 450 and a hold time of 300; a speed of 1
                                // gives 1 and 1, because Ceiling lifts 0.15 and 0.1 to 1.
                                int nCheckStandstillAmount = (int)Math.Ceiling(rmsSpeed.ValueInUnit * 0.15);
                                int nCheckStandstillHoldTime = (int)Math.Ceiling(rmsSpeed.ValueInUnit * 0.1);

                                // Amount and hold time share one index per channel and differ only
                                // by subindex, 7 and 8.
                                SetValueInStartuplistAndDMCalcCoE(motorCalcCoE, startuplist, _parameters, 13008 + 1024 * drvChannel.ChnId, 7, nCheckStandstillAmount.ToString());
                                SetValueInStartuplistAndDMCalcCoE(motorCalcCoE, startuplist, _parameters, 13008 + 1024 * drvChannel.ChnId, 8, nCheckStandstillHoldTime.ToString());
                            }
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Rebuilds a brake description from the drive parameters: reads the brake control item at
        /// subindex 1, and only when its value is above Brake.Disable rebuilds the datasheet
        /// parameters named by the channel's brake mapping. Returns null when the list is empty,
        /// the tree node is not a channel, there is no startup list or mapping, the value is
        /// missing or not above Disable, or the rebuild yields null. Any exception also yields
        /// null.
        /// </summary>
        public async Task<DMBrakeType> TryGetChannelMotorBrakeFromDrive(IDriveTree drvTree, int nBlock, List<ParaData> _parameters, WhichValue whichValue)
        {
            try
            {
                DMInverterChannelType drvChannel = drvTree as DMInverterChannelType;
                if (_parameters != null && _parameters.Count > 0)
                {
                    if (drvChannel != null)
                    {
                        Startuplist startuplist = TcLogic.Startuplist;
                        if (drvChannel != null && startuplist != null)
                        {
                            // The mapping lists which datasheet items are rebuilt from CoE
                            // parameters for this channel.
                            MotorBrakeDataSheetMapping dsMapping = GetMotorBrakeDataSheetMapping(drvChannel.ChnId); 
                            if (dsMapping != null)
                            {
                                // For ChnId 2 this reads index 14336, subindex 1.
                                int nPara1Idx = 12288 + 1024 * drvChannel.ChnId; // Brake Control
                                int nPara1SIdx = 1;

                                CoEDataItem firstCoeDataItem = LookupCoEDataItem(_parameters, nPara1Idx, nPara1SIdx);
                                // Reads the value selected by whichValue, handing over the startup
                                // list and the current culture for number parsing.
                                double? dVal = await TryGetDoubleFromPara(startuplist, firstCoeDataItem, whichValue, TcLogic.CurrentCulture, true);
                                // Both sides are cast to int, so a stored 1.9 compares as 1.
                                if (dVal.HasValue && (int)dVal.Value > (int)Brake.Disable)
                                {
                                    List<DSParameterType> databaseParameters = await TryResumeDatabaseParameterFromParas(_parameters, dsMapping.Items, whichValue);
                                    if (databaseParameters != null)
                                    {
                                        DMBrakeType drvBrake = new DMBrakeType();
                                        {
                                            drvBrake.DatabaseType = new DSBrakeType();
                                            // Only Brake.External sets a brake type; any other
                                            // enabled value leaves BrakeType at whatever a new
                                            // DSBrakeType holds.
                                            if ((int)dVal.Value == (int)Brake.External)
                                                drvBrake.DatabaseType.BrakeType = BrakeTypeType.HoldingBrake; //24 V external
                                            drvBrake.DatabaseParameters = databaseParameters;
                                        }
                                        return drvBrake;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }

            // One exit for every failed check and for any caught exception.
            return null;
        }

        /// <summary>
        /// Looks up the item bound to the AxisMain_ForceMotorBrake property, writes the enum's
        /// integer value as its SetValue and downloads just that item to the drive. Returns the
        /// download result, or null when the node is not a channel or no such item exists.
        /// </summary>
        public async Task<VerifyResult> ForceMotorBrake(IDriveTree drvTree, int nBlock, MotorBrakeForceControlEnum motorBrakeForceControl)
        {
            if (drvTree is DMInverterChannelType)
            {
                DMInverterChannelType drvChannel = (DMInverterChannelType)drvTree;
                List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                CoEDataItem dataItemMotorBrakeControl = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, "AxisMain_ForceMotorBrake", 0);
                if (dataItemMotorBrakeControl != null)
                {
                    // The enum is sent as its integer text, so the drive receives the numeric
                    // value of the chosen mode.
                    string szVal = ((int)motorBrakeForceControl).ToString();
                    dataItemMotorBrakeControl.SetDisplayValue(WhichValue.SetValue, szVal, TcLogic.CurrentCulture, false, true);
                    return await TcLogic.DownloadParameter(dataItemMotorBrakeControl);
                }
            }

            return null;
        }

        /// <summary>
        /// Uploads the force-control and brake-status items, then combines their actual values: the
        /// status item decides locked or unlocked, and the control item decides automatic or
        /// forced. Both ForceUnlock and ForceLock map to the forced result that matches the actual
        /// brake state, so a ForceUnlock request with a closed brake reports ForceLocked.
        /// </summary>
        public async Task<Tuple<MotorBrakeForceStatusEnum, VerifyResult>> GetForceMotorBrakeStatus(IDriveTree drvTree, int nBlock)
        {
            // Unknown and a null result are what callers get when the node is not a channel, an
            // item is missing, or an exception is caught.
            MotorBrakeForceStatusEnum motorBrakeForceStatus = MotorBrakeForceStatusEnum.Unknown;
            VerifyResult verifyRet = null;

            try
            {
                if (drvTree is DMInverterChannelType)
                {
                    DMInverterChannelType drvChannel = (DMInverterChannelType)drvTree;
                    List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                    CoEDataItem coeDataItemMotorBrakeControl = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, "AxisMain_ForceMotorBrake", 0);
                    CoEDataItem coeDataItemMotorBrakeStatus = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, "AxisMain_MotorBrakeStatus", 0);
                    if (coeDataItemMotorBrakeControl != null && coeDataItemMotorBrakeStatus != null)
                    {
                        // Uploading first makes ActValue reflect the drive rather than the offline
                        // list; the reads below depend on this order.
                        await TcLogic.UploadParameter(coeDataItemMotorBrakeControl);
                        await TcLogic.UploadParameter(coeDataItemMotorBrakeStatus);
                        double? doubleMotorBrakeControl = coeDataItemMotorBrakeControl.TryGetDoubleValueInUnit(WhichValue.ActValue, TcLogic.CurrentCulture);
                        double? doubleMotorBrakeStatus = coeDataItemMotorBrakeStatus.TryGetDoubleValueInUnit(WhichValue.ActValue, TcLogic.CurrentCulture);
                        if (doubleMotorBrakeStatus != null && doubleMotorBrakeControl != null)
                        {
                            // A status value other than Closed or De_energized leaves Unknown with
                            // a null result. A control value outside the three known modes leaves
                            // Unknown but still reports a valid result.
                            switch ((int)doubleMotorBrakeStatus.Value)
                            {
                                case (int)IDriveMotorBrakeStatus.Closed:
                                    switch ((int)doubleMotorBrakeControl.Value)
                                    {
                                        case (int)MotorBrakeForceControlEnum.Automatic:
                                            motorBrakeForceStatus = MotorBrakeForceStatusEnum.AutomaticLocked;
                                            break;
                                        case (int)MotorBrakeForceControlEnum.ForceUnlock:
                                        case (int)MotorBrakeForceControlEnum.ForceLock:
                                            motorBrakeForceStatus = MotorBrakeForceStatusEnum.ForceLocked;
                                            break;
                                    }
                                    verifyRet = new VerifyResult { IsValid = true };
                                    break;
                                case (int)IDriveMotorBrakeStatus.De_energized:
                                    switch ((int)doubleMotorBrakeControl.Value)
                                    {
                                        case (int)MotorBrakeForceControlEnum.Automatic:
                                            motorBrakeForceStatus = MotorBrakeForceStatusEnum.AutomaticUnlocked;
                                            break;
                                        case (int)MotorBrakeForceControlEnum.ForceUnlock:
                                        case (int)MotorBrakeForceControlEnum.ForceLock:
                                            motorBrakeForceStatus = MotorBrakeForceStatusEnum.ForceUnlocked;
                                            break;
                                    }
                                    verifyRet = new VerifyResult { IsValid = true };
                                    break;
                            }
                        }
                        else
                            verifyRet = new VerifyResult { IsValid = false, ErrMessage = "Can not get force motor brake status." };
                    }
                }
            }
            catch (Exception ex)
            {
            }

            return new Tuple<MotorBrakeForceStatusEnum, VerifyResult>(motorBrakeForceStatus, verifyRet);
        }

        /// <summary>
        /// Chooses a machine temperature sensor value for a channel and writes it to index 12992 +
        /// 1024 * nChn, subindex 15, adding its init command. The sensor value comes from the first
        /// rule that gives one: an IndMachineTempSensor entry whose high byte is set, a feedback
        /// whose absolute position interface is 12, or the IndTempIntegration value when both
        /// IndTempIntegration and IndTempExtern exist.
        /// </summary>
        private void SetTemperatureSensorPara(int nChn, DMCalcCoE calcCoE, List<DSParameterType> databaseParameters, Startuplist startuplist, List<ParaData> _parameters, DMFeedbackType dmFeedback1)
        {
            // Without datasheet parameters the item is left as it is.
            if (databaseParameters == null || databaseParameters.Count == 0)
                return;

            int nPara1Idx = 12992 + 1024 * nChn; // Ind. Cont. Adv. Config.
            int nPara1SIdx = 15;
            CoEDataItem di = (CoEDataItem)LookupCoEDataItem(_parameters, nPara1Idx, nPara1SIdx);
            if (di != null)
            {
                int? nMachineTempSensor = null;

                DSParameterType dsp = databaseParameters.FirstOrDefault(p => p.Name == DataNameType.IndMachineTempSensor);
                if (dsp != null)
                {
                    try
                    {
                        // Masks bits 8 to 15, so the test only passes when all of them are set.
                        // Example: 0xFF03 masks to 0xFF00 and matches, 0x0103 masks to 0x0100 and
                        // does not. A value that fails to parse is ignored and the next rule is
                        // tried.
                        if (((int)double.Parse(dsp.Data.Value, TcLogic.CurrentCulture) & 0xFF00) >= 0xFF00)
                            nMachineTempSensor = (int)Privalix.TcDriveCommon.CanOpen.Gp.MachineTempSensorType.FeedbackIntegr;
                    }
                    catch { }
                }

                // Find DS PropName via BiSSC-B Cfg-Data witch don't have temperature sensor
                if (nMachineTempSensor == null)
                {
                    // A missing feedback, database type or interface counts as 0 and falls to the
                    // datasheet rule below.
                    if ((int)(dmFeedback1?.DatabaseType?.AbsolutePosInterface ?? 0) == 12) // BiSSCB
                        nMachineTempSensor = (int)Privalix.TcDriveCommon.CanOpen.Gp.MachineTempSensorType.FeedbackIntegr;
                    else
                    {
                        DSParameterType dsp1 = databaseParameters.FirstOrDefault(p => p.Name == DataNameType.IndTempIntegration);
                        DSParameterType dsp2 = databaseParameters.FirstOrDefault(p => p.Name == DataNameType.IndTempExtern);
                        if (dsp1 != null && dsp2 != null)
                        {
                            // This parse is outside any try, so a non-numeric IndTempIntegration
                            // value propagates its exception to the caller.
                            double dOut = double.Parse(dsp1.Data.Value, TcLogic.CurrentCulture);
                            nMachineTempSensor = (int)dOut;
                        }
                    }
                }

                // Zero or a negative value writes nothing, so the item keeps its current SetValue.
                if (nMachineTempSensor != null && nMachineTempSensor > 0)
                {
                    if (di.SetDisplayValue(WhichValue.SetValue, nMachineTempSensor.Value.ToString(), TcLogic.CurrentCulture))
                    {
                        // The returned command is only mirrored into calcCoE when both it and
                        // calcCoE exist.
                        var retInitCmd = startuplist.EnsureCoEInitCmd(di);
                        if (calcCoE != null && retInitCmd != null)
                            this.EnsureCopiedInitCmdInCalCoE(calcCoE, retInitCmd.Item1);
                    }
                }
            }
        }


        /// <summary>
        /// Set the related parameters about the temperature sensor
        /// </summary>
        public bool ConfigureMotorTemperatureSensor(IDriveTree drvTree, int nBlock, List<DSParameterType> dsParameters, bool bWithTempSen)
        {
            // Returns false without changing anything when TcLogic is missing, the node is not a
            // channel, nBlock is past the block list, the motor has no datasheet parameters, or
            // the motor is neither manual input nor of refurbished construction. Otherwise it
            // returns true, even when no parameter changed.
            if (TcLogic == null || drvTree == null || !(drvTree is DMInverterChannelType))
                return false;

            DMInverterChannelType drvChannel = drvTree as DMInverterChannelType;
            if (drvChannel.Block == null || drvChannel.Block.Count <= nBlock)
                return false;
            DMInverterChannelTypeBlock drvChannelBlock = drvChannel.Block[nBlock];
            if (drvChannelBlock.Motor == null || drvChannelBlock.Motor.DatabaseParameters == null
                || drvChannelBlock.Motor.DatabaseParameters.Count <= 0)
                return false;
            if (!(drvChannelBlock.Motor.IsManualInput || (drvChannelBlock.Motor.DatabaseType != null && drvChannelBlock.Motor.DatabaseType.ConstructType == ConstrTypeType.Refurbished)))//only valid for Manual Input || Refurbished type
                return false;

            // All lookups and writes below act on the offline parameter list, not on the drive.
            List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
            int nCntParaChanged = 0;

            // Driver datasheet parameter update
            MotorTemeratureSensorDataSheetMapping tempSensorDataSheetMapping = GetMotorTemperatureSensorDataSheetMapping(drvChannel.ChnId);
            // calcCoe may be null here and is passed on as it is.
            DMCalcCoE calcCoe = drvChannelBlock.Motor != null && drvChannelBlock.Motor.Calc != null ? drvChannelBlock.Motor.Calc.CoE : null;
            // Setting up needs both the flag and a parameter list; a true flag with a null list
            // takes the clearing branch instead.
            if (bWithTempSen && dsParameters != null)
            {
                foreach (DSParameterType dsPara in dsParameters)
                {
                    // Merges by Name: a missing entry is added as a clone, an existing one is
                    // overwritten in place, and entries absent from dsParameters are kept.
                    DSParameterType dsDst = drvChannelBlock.Motor.DatabaseParameters.FirstOrDefault(d => d.Name == dsPara.Name);
                    if(dsDst == null)
                        drvChannelBlock.Motor.DatabaseParameters.Add(BaseTypeSerializer.Clone(dsPara));
                    else
                        BaseTypeSerializer.CopyTo(dsPara, dsDst);    
                }
                // Each mapped CoE item gets an init command, and a change is counted whenever the
                // returned command is non-null.
                var coeItems = GetMappedParaDataListWithMotorDatasheet(_parameters, dsParameters, tempSensorDataSheetMapping.Items);
                foreach (ParaData para in coeItems)
                {
                    var retInitCmd = TcLogic.Startuplist.EnsureCoEInitCmd((CoEDataItem)para);
                    if (retInitCmd.Item1 != null)
                        nCntParaChanged++;
                }

                DSParameterType dsp1 = dsParameters.FirstOrDefault(p => p.Name == DataNameType.IndTempIntegration);
                DSParameterType dsp2 = dsParameters.FirstOrDefault(p => p.Name == DataNameType.IndTempExtern);
                if (dsp1 != null && dsp2 != null)
                {
                    // Only values 1 and 2 are written to the advanced configuration item; any
                    // other value leaves it unchanged in this branch.
                    int nMachineTempSensor = (int)double.Parse(dsp1.Data.Value, TcLogic.CurrentCulture);

                    // Sensor integrated in or attached to the feedback: write it to IndContAdvConfig
                    if (nMachineTempSensor == 1 || nMachineTempSensor == 2)
                    {
                        // For ChnId 1 this is index 14016, subindex 15, the same item
                        // SetTemperatureSensorPara writes.
                        int nPara1Idx = 12992 + 1024 * drvChannel.ChnId; // Ind. Cont. Adv. Config.
                        int nPara1SIdx = 15;
                        CoEDataItem di = (CoEDataItem)LookupCoEDataItem(_parameters, nPara1Idx, nPara1SIdx);
                        if(di != null && di.SetDisplayValue(WhichValue.SetValue, nMachineTempSensor.ToString(), TcLogic.CurrentCulture))
                        {
                            var retInitCmd = TcLogic.Startuplist.EnsureCoEInitCmd(di);
                            if (retInitCmd.Item1 != null)
                            {
                                nCntParaChanged++;
                                this.EnsureCopiedInitCmdInCalCoE(calcCoe, retInitCmd.Item1);
                            }
                        }
                    }
                }
            }
            else
            {
                DSParameterType dsDst = null;
                // Removes the first entry with each of the three sensor names, so the motor keeps
                // no sensor datasheet data.
                dsDst = drvChannelBlock.Motor.DatabaseParameters.FirstOrDefault(d => d.Name == DataNameType.IndTempIntegration);//clear m.b. configured by DriveSuite
                if (dsDst != null)
                    drvChannelBlock.Motor.DatabaseParameters.Remove(dsDst);
                dsDst = drvChannelBlock.Motor.DatabaseParameters.FirstOrDefault(d => d.Name == DataNameType.IndTempExtern);//clear m.b. configured by DriveSuite
                if (dsDst != null)
                    drvChannelBlock.Motor.DatabaseParameters.Remove(dsDst);
                dsDst = drvChannelBlock.Motor.DatabaseParameters.FirstOrDefault(d => d.Name == DataNameType.IndMachineTempSensor);//clear m.b. configured by DriveSuite
                if (dsDst != null)
                    drvChannelBlock.Motor.DatabaseParameters.Remove(dsDst);

                // Reset the mapped parameters to their default values
                foreach (DataSheetMappingItem<DataNameType> itemMapping in tempSensorDataSheetMapping.Items)
                {
                    CoEMappingParaRef coeMapRef = (itemMapping.ParaRef as CoEMappingParaRef);
                    // Read-only items and items without a default value are skipped, leaving their
                    // value and init command in place.
                    CoEDataItem para = LookupCoEDataItem(_parameters, coeMapRef);
                    if(para != null && !para.IsReadOnly)
                    {
                        byte[] data = para.GetBinaryArrFromValue(WhichValue.DefaultValue);
                        if(data != null)
                        {
                            // Copying the default through its binary form sets SetValue to exactly
                            // the default bytes before the init command is dropped.
                            para.SetValueFromBinaryArr(WhichValue.SetValue, data, 0);
                            var retInitCmd = TcLogic.Startuplist.RemoveCoEInitCmd(para);
                            // Only a removal that returns a command counts as a change.
                            if(retInitCmd  != null)
                                nCntParaChanged++;
                        }
                    }
                }
                // Also reset IndContAdvConfig
                int nPara1Idx = 12992 + 1024 * drvChannel.ChnId; // Ind. Cont. Adv. Config.
                int nPara1SIdx = 15;
                // The advanced configuration item is reset the same way, and its removed command
                // is also taken out of calcCoe so the two stay in step.
                CoEDataItem diContAdvConfig = (CoEDataItem)LookupCoEDataItem(_parameters, nPara1Idx, nPara1SIdx);
                if (diContAdvConfig != null && !diContAdvConfig.IsReadOnly)
                {
                    byte[] data = diContAdvConfig.GetBinaryArrFromValue(WhichValue.DefaultValue);
                    if (data != null)
                    {
                        diContAdvConfig.SetValueFromBinaryArr(WhichValue.SetValue, data, 0);
                        var retCmd = TcLogic.Startuplist.RemoveCoEInitCmd(diContAdvConfig);
                        if (retCmd != null)
                        {
                            nCntParaChanged++;
                            this.RemoveCopiedInitCmdInCalCoE(calcCoe, retCmd);
                        }
                    }
                }
            }

            // The startup list is saved only when at least one init command was added or removed.
            if (nCntParaChanged > 0)
                TcLogic.SaveStartuplist(false);

            return true;
        }

        /// <summary>
        /// Returns true when the channel's motor slot holds a module whose ident low word equals
        /// ModuleId_Motor_SynLin. Returns false when the root drive check on DriveLogic is true,
        /// the slot index is past the slot list, or no module matches. Exceptions are reported as
        /// information and give false.
        /// </summary>
        public bool IsLinearSynMotorSupported(IDriveTree drvTree)
        {
            try
            {
                if (drvTree is DMInverterChannelType)
                {
                    if (DriveLogic.IsAMP8xxxWithMotor(IDriveTreeHelper.GetRootDMDrive(drvTree)))
                        return false;

                    DMInverterChannelType drvChannel = (DMInverterChannelType)drvTree;
                    SlotsManager slotsman = TcLogic.SlotsManager;
                    if (drvChannel != null && slotsman != null)
                    {
                        // Each channel's motor slot lies one offset further on, so ChnId 0 uses
                        // SlotNr_Motor itself and ChnId 1 adds one GetSlotOffsetAtAnotherChannel
                        // step.
                        int nSlotNr_MotorAxis = SlotNr_Motor + drvChannel.ChnId * GetSlotOffsetAtAnotherChannel();
                        // ModuleIdent is parsed as a hex or decimal string, and only its lower 16
                        // bits are compared with the module id.
                        if (slotsman.Slots.Count > nSlotNr_MotorAxis && slotsman.Slots[nSlotNr_MotorAxis].ModuleList.FirstOrDefault(m => DMUtil.LowWord(m.Type.ModuleIdent.ParseHexDecStringToUint()) == ModuleId_Motor_SynLin) != null)
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteReport(ex.ToString(), ReportType.Information);
            }

            return false;
        }

        /// <summary>
        /// Same slot lookup as IsLinearSynMotorSupported, but it matches ModuleId_Motor_AsynRot
        /// instead.
        /// </summary>
        public bool IsAsynchronMotorSupported(IDriveTree drvTree)
        {
            try
            {
                if (drvTree is DMInverterChannelType)
                {
                    if (DriveLogic.IsAMP8xxxWithMotor(IDriveTreeHelper.GetRootDMDrive(drvTree)))
                        return false;

                    DMInverterChannelType drvChannel = (DMInverterChannelType)drvTree;
                    SlotsManager slotsman = TcLogic.SlotsManager;
                    if (drvChannel != null && slotsman != null)
                    {
                        int nSlotNr_MotorAxis = SlotNr_Motor + drvChannel.ChnId * GetSlotOffsetAtAnotherChannel();
                        if (slotsman.Slots.Count > nSlotNr_MotorAxis && slotsman.Slots[nSlotNr_MotorAxis].ModuleList.FirstOrDefault(m => DMUtil.LowWord(m.Type.ModuleIdent.ParseHexDecStringToUint()) == ModuleId_Motor_AsynRot) != null)
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteReport(ex.ToString(), ReportType.Information);
            }

            return false;
        }

        /// <summary>
        /// Any channel node passes unless the root drive check on DriveLogic is true; exceptions
        /// give false without a report.
        /// </summary>
        public bool IsThirdPartyMotorSupported(IDriveTree drvTree)
        {
            try
            {
                if (drvTree is DMInverterChannelType)
                {
                    if (DriveLogic.IsAMP8xxxWithMotor(IDriveTreeHelper.GetRootDMDrive(drvTree)))
                        return false;
                    return true;
                }
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Support is decided only by whether the offline list contains the item at 12295 + 1024 *
        /// ChnId, subindex 5; its value is not read. Exceptions give false without a report.
        /// </summary>
        public bool IsElectricCylinderAAxxSupported(IDriveTree drvTree)
        {
            try
            {
                if (drvTree is DMInverterChannelType)
                {
                    if (DriveLogic.IsAMP8xxxWithMotor(IDriveTreeHelper.GetRootDMDrive(drvTree)))
                        return false;

                    DMInverterChannelType drvChannel = (DMInverterChannelType)drvTree;
                    int nPara1Idx = 12295 + 1024 * drvChannel.ChnId;
                    int nPara1SIdx = 5;
                    List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                    if (LookupCoEDataItem(_parameters, nPara1Idx, nPara1SIdx) != null)
                        return true;
                    return false;
                }
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Looks in the feedback slot that GetFeedbackSlotNr gives for this channel and feedback
        /// use. Returns true as soon as a module's ident low word matches one of the four linear
        /// feedback ids; an out-of-range slot or no match gives false.
        /// </summary>
        public bool IsLinearFeedbackSupported(IDriveTree drvTree, FeedbackTypeFeedbackUse feedbackuse)
        {
            try
            {
                if (drvTree is DMInverterChannelType)
                {
                    DMInverterChannelType drvChannel = (DMInverterChannelType)drvTree;
                    SlotsManager slotsman = TcLogic.SlotsManager;
                    if (drvChannel != null && slotsman != null)
                    {
                        int nSlotNr = GetFeedbackSlotNr(drvChannel.ChnId, feedbackuse);
                        if (slotsman.Slots.Count > nSlotNr)
                        {
                            foreach (ModuleType module in slotsman.Slots[nSlotNr].ModuleList)
                            {
                                UInt32 uIedentId = DMUtil.LowWord(module.Type.ModuleIdent.ParseHexDecStringToUint());
                                if (uIedentId == ModuleId_Feedback_EnDat22_Linear
                                    || uIedentId == ModuleId_Feedback_BiSSC_Linear
                                    || uIedentId == ModuleId_Feedback_Incremental_Linear
                                    || uIedentId == ModuleId_Feedback_EnDat30_Linear)
                                    return true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions, such as a module without a parsable ident, are reported as
                // information and the method falls through to false.
                WriteReport(ex.ToString(), ReportType.Information);
            }

            return false;
        }
    }
}
