/*
 * Builds a motor description for one inverter channel from CoE parameter data, either from live
 * device values or from the configured values, depending on WhichValue. The slot module identifies
 * the construction type, and that type selects a datasheet mapping. The configured motor type name
 * then becomes the order code. Datasheet parameters are collected and missing entries are filled
 * in from further CoE objects: construction type, temperature sensor, torque or force constant,
 * and kErms. The motor's init commands are copied last. Any failed precondition yields null, and
 * any exception is swallowed so the caller also gets null.
 */
using CalreTra.TcBaseData;
using CalreTra.TcDriveBase;
using Privalix.TcDriveCommon;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using TwinCAT.TypeSystem;


namespace CalreTra.TcDriveManagerLib {
    public partial class AX8000TcHelper : CoETcDriveHelperBase, ITcDriveHelper {

        /// <summary>
        /// try to get a motor for a channel from the given parameters
        /// </summary>
        /// <param name="drvTree">(in) channel of the drive</param>
        /// <param name="_parameters">(in)</param>
        /// <param name="whichValue">(in) type of value</param>
        /// <param name="nBlock"></param>
        /// <returns>found motor or null</returns>
        public async Task<DMMotorType> TryGetChannelMotorFromDevice(IDriveTree drvTree, int nBlock, List<ParaData> _parameters, WhichValue whichValue) {
            // Every exception thrown inside this block, including from the awaited helpers, ends
            // in the silent catch below, and the method then returns null.
            try {
                // Only inverter channels are handled, and an empty or null parameter list gives no
                // motor. Each nested check that fails falls through to the final return null.
                if (drvTree is DMInverterChannelType chn) {
                    if (_parameters != null && _parameters.Count > 0 && chn != null) {
                        // The startup list is passed to every value read below, so without it
                        // nothing can be resolved and null is returned.
                        Startuplist EccSlaves = TcLogic.Startuplist;
                        if (chn != null && EccSlaves != null) {

                            // The block at nBlock supplies the motor init commands at the end. If
                            // the indexer throws, the catch turns that into a null result.
                            DMInverterChannelTypeBlock blk = chn.Block[nBlock];
                            // Each channel's motor slot is shifted by one per-channel offset. For
                            // example, channel 0 uses SlotNr_Motor itself and channel 1 uses
                            // SlotNr_Motor plus one offset.
                            int idxSlot = SlotNr_Motor + chn.ChnId * GetSlotOffsetAtAnotherChannel();

                            // get minimum informations
                            bool? isSynRot = null, isSyschronLinearMotor = null, isAsyn = null;

                            // Live values take the module id actually present in the online slot.
                            // Every other WhichValue asks the slots manager whether the slot is
                            // configured with each motor module.
                            if (whichValue == WhichValue.ActValue) {
                                // get from online-slot individual
                                uint? modId = await GetOnlineModuleIdInSlot(_parameters, idxSlot);
                                // If no module id could be read, all three flags stay null and the
                                // method returns null at the next check.
                                if (modId != null) {
                                    // Only the low word of the module id is compared with the
                                    // motor module ids.
                                    isSynRot = DMUtil.LowWord(modId.Value) == ModuleId_Motor_SynRot;
                                    isSyschronLinearMotor = DMUtil.LowWord(modId.Value) == ModuleId_Motor_SynLin;
                                    isAsyn = DMUtil.LowWord(modId.Value) == ModuleId_Motor_AsynRot;
                                }
                            }
                            else {
                                isSynRot = TcLogic.SlotsManager.IsSlotWithModuleConfigured(idxSlot, ModuleId_Motor_SynRot);
                                isSyschronLinearMotor = TcLogic.SlotsManager.IsSlotWithModuleConfigured(idxSlot, ModuleId_Motor_SynLin);
                                isAsyn = TcLogic.SlotsManager.IsSlotWithModuleConfigured(idxSlot, ModuleId_Motor_AsynRot);
                            }

                            // At least one flag must be known. A flag that is known but false
                            // still counts, so the type chosen below can fall back to SyncLin.
                            if (isSynRot != null || isSyschronLinearMotor != null || isAsyn != null) {

                                // isAsyn takes precedence, then isSynRot, and anything else
                                // becomes SyncLin. For example, isAsyn false and isSynRot true
                                // give SyncRot, while all three false give SyncLin.
                                ConstrTypeType type = (isAsyn != null && isAsyn.Value ? ConstrTypeType.AsyncLin :
                                    isSynRot != null && isSynRot.Value ? ConstrTypeType.SyncRot : ConstrTypeType.SyncLin);

                                // get sheet with data from name
                                var mapItem = GetMotorDataSheetMapping(type, chn.ChnId);

                                // Without a datasheet mapping for this type and channel, no motor
                                // is built.
                                if (mapItem != null) {

                                    // check motor-type-direct entry
                                    CoEDataItem itemType = (CoEDataItem)GetParamterPerDMPropName(chn, _parameters, "ConfiguredMotorType");
                                    // The configured motor type name is read as text in the
                                    // requested value kind and culture.
                                    string paraMotorTypeName = (await TryGetTextFromPara(EccSlaves, itemType, whichValue, TcLogic.CurrentCulture));
                                    // A motor is created only when the name is non-empty and
                                    // differs from the item's default display value, compared
                                    // case-insensitively. A name still equal to its default
                                    // therefore yields null.
                                    if (!string.IsNullOrEmpty(paraMotorTypeName) && string.Compare(paraMotorTypeName, itemType.GetDisplayValue(WhichValue.DefaultValue), true) != 0) {

                                        // create motor
                                        DMMotorType result = new DMMotorType {
                                            DatabaseType = new DSMotorType {
                                                OrderCode = string.Format("[{0}]", paraMotorTypeName), ElectricMotorType = paraMotorTypeName
                                            }
                                        };

                                        // This reclassification happens after the datasheet
                                        // mapping was fetched, so an "AA" motor keeps the SyncRot
                                        // mapping but is stored and processed below as AsyncRot.
                                        if (type == ConstrTypeType.SyncRot && paraMotorTypeName.StartsWith("AA"))
                                            type = ConstrTypeType.AsyncRot;

                                        // The final type, including any AA adjustment, is what the
                                        // motor and the ConstrType parameter carry.
                                        result.DatabaseType.ConstructType = type;
                                        result.DatabaseType.IsAc = true;

                                        // AsyncRot has no case here, so its control modes keep the
                                        // defaults of a new DMMotorType.
                                        switch (type) {
                                            // For AsyncLin the default is U/f control with
                                            // simulation feedback, and a mode value of exactly 1
                                            // switches to DaldaRelWithFeedback.
                                            case ConstrTypeType.AsyncLin:
                                                result.HasSimulationFeedbackAsDefault = true; // asynchron has always an internal feedback 
                                                result.AsynchronICtrlMode = AsynchronDaldaRelMode.UFControl;

                                                // The command object index moves by 0x400 per
                                                // channel. For example, channel 1 gives 13023 + 1024
                                                // = 14047, subindex 0.
                                                int nidxCmd = 13023 + 0x400 * chn.ChnId;
                                                CoEDataItem item = LookupCoEDataItem(_parameters, nidxCmd, 0);
                                                if (item != null) {
                                                    result.HasSimulationFeedbackAsDefault = true;
                                                    double? mode = await TryGetDoubleFromPara(EccSlaves, item, whichValue, TcLogic.CurrentCulture);
                                                    // The double is compared without truncation here, so
                                                    // only exactly 1 changes the mode.
                                                    if (mode != null && mode.Value == 1) {
                                                        result.AsynchronICtrlMode = AsynchronDaldaRelMode.DaldaRelWithFeedback;
                                                    }
                                                }
                                                break;
                                            case ConstrTypeType.SyncLin:
                                                // Synchronous linear motors always use
                                                // DaldaRelWithFeedback and read no mode object.
                                                result.SynchronICtrlMode = SynchronDaldaRelMode.DaldaRelWithFeedback;
                                                break;
                                            case ConstrTypeType.SyncRot:
                                                result.SynchronICtrlMode = SynchronDaldaRelMode.DaldaRelWithFeedback;
                                                // SyncRot reuses the same per-channel command object
                                                // as AsyncLin.
                                                nidxCmd = 13023 + 0x400 * chn.ChnId;
                                                item = LookupCoEDataItem(_parameters, nidxCmd, 0);
                                                if (item != null) {
                                                    double? mode = await TryGetDoubleFromPara(EccSlaves, item, whichValue, TcLogic.CurrentCulture);
                                                    // The value is truncated to int here, so for example
                                                    // 1.5 also selects Sensorless. Any other value, or a
                                                    // missing item, leaves DaldaRelWithFeedback.
                                                    if (mode != null && (int)mode.Value == 1) {
                                                        result.SynchronICtrlMode = SynchronDaldaRelMode.Sensorless;
                                                    }
                                                }
                                                break;
                                        }

                                        // get member properties from datasheet

                                        var resultingParameters = await TryResumeDatabaseParameterFromParas(_parameters, mapItem.Items, whichValue);
                                        if (resultingParameters != null) {

                                            // make sure the construction type is in the list
                                            DSParameterType constructType = resultingParameters.FirstOrDefault(p => p.Name == DataNameType.ConstrType);
                                            // The ConstrType entry is added only when the
                                            // datasheet did not supply one. It stores the final
                                            // type's integer value as text.
                                            if (constructType == null) {
                                                constructType = new DSParameterType {
                                                    Name = DataNameType.ConstrType,
                                                    Data = new ParameterTypeData(),
                                                };
                                                constructType.Data.type = DataTypeType.uint32;
                                                constructType.Data.Value = ((int)type).ToString();
                                                resultingParameters.Add(constructType);
                                            }

                                            // check temp sensor        
                                            DSParameterType simuType = resultingParameters.FirstOrDefault(p => p.Name == DataNameType.FbType);

                                            // get brake
                                            DSParameterType brakeType = resultingParameters.FirstOrDefault(p => p.Name == DataNameType.BrakeType);
                                            if (brakeType != null) {
                                                if (brakeType.Data != null) {
                                                    double? useBrake = DMUtil.GetDoubleValue(brakeType.Data);
                                                    // A brake value that truncates to a positive integer
                                                    // gives the motor a brake name derived from the
                                                    // order code. For example, "[M1]" becomes
                                                    // "[M1]-brake".
                                                    if ((useBrake != null) && (int)useBrake.Value > 0) {
                                                        result.DatabaseType.MotorbrakeType = result.DatabaseType.OrderCode + "-brake";
                                                    }
                                                }
                                            }

                                            // determine sensor appending
                                            DSParameterType tempEvalUnitType = resultingParameters.FirstOrDefault(p => p.Name == DataNameType.TempSensorType);
                                            DSParameterType tempConType = resultingParameters.FirstOrDefault(p => p.Name == DataNameType.TempSensorCon);
                                            // When either temperature entry is missing, both are
                                            // written from the telegram type. An entry that
                                            // already exists has its value overwritten too.
                                            if (tempEvalUnitType == null || tempConType == null) {
                                                TempSensorUnitType unit;
                                                TempSensorTypeEnum sensor;
                                                TempSensorConEnum connect;

                                                // These defaults remain when the telegram type
                                                // cannot be read or has a value other than 1, 2 or
                                                // 3.
                                                unit = TempSensorUnitType.None;
                                                sensor = TempSensorTypeEnum.Item0noswitchorsensor;
                                                connect = TempSensorConEnum.Item0Noconnect;

                                                // read the real telegram type
                                                int nidxCmd = 12992 + 0x400 * chn.ChnId;
                                                CoEDataItem item = LookupCoEDataItem(_parameters, nidxCmd, 15);
                                                double? telegramType = await TryGetDoubleFromPara(EccSlaves, item, whichValue, TcLogic.CurrentCulture);

                                                // evaluate, if temp-sensor
                                                if (telegramType != null) {
                                                    // Values 1 and 2 report a sensor only when a
                                                    // feedback type is present. Value 3 always sets the
                                                    // BIT8 unit and the feedback port, and adds the
                                                    // table sensor only with a feedback type.
                                                    switch ((int)telegramType.Value) {
                                                        case 1:
                                                        case 2:
                                                            if ((simuType != null) && (!DMUtil.IsDataEmpty(simuType))) {
                                                                sensor = TempSensorTypeEnum.Item1CharacteristicsTable;
                                                                // Telegram type 1 connects the sensor through the
                                                                // feedback port and type 2 through the motor cable.
                                                                if ((int)telegramType.Value == 1) {
                                                                    connect = TempSensorConEnum.Item1Feedbackport;
                                                                }
                                                                else if ((int)telegramType.Value == 2) {
                                                                    connect = TempSensorConEnum.Item2MotorCable;
                                                                }
                                                            }
                                                            break;
                                                        case 3:
                                                            if ((simuType != null) && (!DMUtil.IsDataEmpty(simuType))) {
                                                                sensor = TempSensorTypeEnum.Item1CharacteristicsTable;
                                                            }
                                                            unit = TempSensorUnitType.BIT8;
                                                            connect = TempSensorConEnum.Item1Feedbackport;
                                                            break;
                                                    }
                                                }

                                                // the next actions need an existing parameter
                                                if (tempEvalUnitType == null) {
                                                    // A newly created entry is added to the list before
                                                    // its data is filled in. This works because the list
                                                    // holds the object, not a copy of it.
                                                    tempEvalUnitType = new DSParameterType {
                                                        Name = DataNameType.TempSensorType,
                                                        Data = new ParameterTypeData(),
                                                    };

                                                    resultingParameters.Add(tempEvalUnitType);
                                                    tempEvalUnitType.Data.type = DataTypeType.uint32;
                                                    // The DM2CalculationFlag comment marks this entry as
                                                    // derived here rather than read from the datasheet.
                                                    tempEvalUnitType.Comment = new CalreTra.TcDriveBase.NameType(DM2CalculationFlag);
                                                }

                                                // The sensor sits in the low byte and the unit is
                                                // shifted up by 8 bits. For example, a sensor value
                                                // of 1 and a unit value of 2 give 1 | 512 = 513.
                                                tempEvalUnitType.Data.Value = ((int)sensor | ((int)unit << 8)).ToString();

                                                if (tempConType == null) {
                                                    tempConType = new DSParameterType {
                                                        Name = DataNameType.TempSensorCon,
                                                        Data = new ParameterTypeData(),
                                                    };

                                                    resultingParameters.Add(tempConType);
                                                    tempConType.Data.type = DataTypeType.uint32;
                                                    tempConType.Comment = new CalreTra.TcDriveBase.NameType(DM2CalculationFlag);
                                                }

                                                // The connection is stored as its plain enum
                                                // integer.
                                                tempConType.Data.Value = ((int)connect).ToString();
                                            }

                                            // AsyncLin is not in this set, so for that type no
                                            // torque or force constant and no kErms is derived.
                                            if (type == ConstrTypeType.SyncRot || type == ConstrTypeType.AsyncRot ||
                                                type == ConstrTypeType.SyncLin) {
                                                
                                                DSParameterType paraVoltageConstant = null;
                                                // Rotary types need the torque constant kT and
                                                // linear motors need the force constant kF. If the
                                                // datasheet already has it, nothing is computed.
                                                if (type == ConstrTypeType.SyncRot || type == ConstrTypeType.AsyncRot) {
                                                    paraVoltageConstant = resultingParameters.FirstOrDefault(p => p.Name == DataNameType.kT);
                                                }
                                                else {
                                                    paraVoltageConstant = resultingParameters.FirstOrDefault(p => p.Name == DataNameType.kF);
                                                }

                                                if (paraVoltageConstant == null) {
                                                    // get the velocity factor and the amplitude
                                                    itemType = LookupCoEDataItem(_parameters, 24693 + 0x800 * chn.ChnId, 0);
                                                    double? velocityfactor = await TryGetDoubleFromPara(EccSlaves, itemType, whichValue, TcLogic.CurrentCulture);

                                                    itemType = LookupCoEDataItem(_parameters, 24694 + 0x800 * chn.ChnId, 0);
                                                    double? amplitude = await TryGetDoubleFromPara(EccSlaves, itemType, whichValue, TcLogic.CurrentCulture);

                                                    // calculate Kt
                                                    if ((velocityfactor != null) && (amplitude != null) && (velocityfactor.Value > 0) && (amplitude.Value > 0)) {
                                                        // The constant is amplitude divided by velocity
                                                        // factor. For example, 2.0 / 4.0 gives 0.5.
                                                        double factorKt = (amplitude.Value / velocityfactor.Value);
                                                        if ((type == ConstrTypeType.SyncRot) || (type == ConstrTypeType.AsyncRot)) {
                                                            paraVoltageConstant = new DSParameterType {
                                                                Name = DataNameType.kT,
                                                                Data = new ParameterTypeData(),
                                                            };
                                                            paraVoltageConstant.Data.type = DataTypeType.real32;
                                                            paraVoltageConstant.Data.unitSiNumerator = DataSheetDataUnitType.newtonmetre;
                                                            paraVoltageConstant.Data.unitSiDenominator = DataSheetDataUnitType.ampere;
                                                            // Invariant culture keeps '.' as the decimal
                                                            // separator whatever TcLogic.CurrentCulture is, for
                                                            // example "0.5".
                                                            paraVoltageConstant.Data.Value = factorKt.ToString(CultureInfo.InvariantCulture);
                                                            paraVoltageConstant.Comment = new CalreTra.TcDriveBase.NameType(DM2CalculationFlag);
                                                            resultingParameters.Add(paraVoltageConstant);
                                                        }
                                                        else {
                                                            // Linear motors get the same ratio stored as kF in
                                                            // newton per ampere.
                                                            paraVoltageConstant = new DSParameterType {
                                                                Name = DataNameType.kF,
                                                                Data = new ParameterTypeData(),
                                                            };
                                                            paraVoltageConstant.Data.type = DataTypeType.real32;
                                                            paraVoltageConstant.Data.unitSiNumerator = DataSheetDataUnitType.newton;
                                                            paraVoltageConstant.Data.unitSiDenominator = DataSheetDataUnitType.ampere;
                                                            paraVoltageConstant.Data.Value = factorKt.ToString(CultureInfo.InvariantCulture);
                                                            paraVoltageConstant.Comment = new CalreTra.TcDriveBase.NameType(DM2CalculationFlag);
                                                            resultingParameters.Add(paraVoltageConstant);
                                                        }

                                                        // kErms is derived only when the constant was
                                                        // computed here and the datasheet has no kErms of
                                                        // its own.
                                                        DSParameterType paraElM = resultingParameters.FirstOrDefault(p => p.Name == DataNameType.kErms);
                                                        if (paraElM == null) {
                                                            // The rated value comes from subindex 13 of the same
                                                            // per-channel object that holds the telegram type.
                                                            itemType = LookupCoEDataItem(_parameters, 12992 + 0x400 * chn.ChnId, 13);
                                                            double? rated = await TryGetDoubleFromPara(EccSlaves, itemType, whichValue, TcLogic.CurrentCulture);

                                                            if ((rated != null) && (factorKt > 0)) {
                                                                // kErms is the rated value divided by the constant.
                                                                // For example, 3.0 / 0.5 gives 6.0, stored with
                                                                // ampere as numerator only.
                                                                double valueElM = rated.Value / factorKt;
                                                                paraElM = new DSParameterType {
                                                                    Name = DataNameType.kErms,
                                                                    Data = new ParameterTypeData(),
                                                                };
                                                                paraElM.Data.type = DataTypeType.real32;
                                                                paraElM.Data.unitSiNumerator = DataSheetDataUnitType.ampere;
                                                                paraElM.Data.Value = valueElM.ToString(CultureInfo.InvariantCulture);
                                                                paraElM.Comment = new CalreTra.TcDriveBase.NameType(DM2CalculationFlag);
                                                                resultingParameters.Add(paraElM);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        // This is assigned even when resultingParameters is null.
                                        result.DatabaseParameters = resultingParameters;

                                        // take over the init commands of the motor
                                        if (blk != null && blk.Motor != null && blk.Motor.Calc != null && blk.Motor.Calc.CoE != null) {
                                            result.Calc = new DMCalc {
                                                CoE = new DMCalcCoE()
                                            };

                                            foreach (EthernCATSlaveMailboxCoEInitCmd initCmd in blk.Motor.Calc.CoE.InitCmds) {
                                                // Index and subindex are held as strings and are
                                                // parsed so the matching parameter can be looked up.
                                                // A command with no matching parameter is skipped.
                                                int index = Extra.ParseHexDecStringToInt(initCmd.Index);
                                                int subIndex = Extra.ParseHexDecStringToInt(initCmd.SubIndex);
                                                CoEDataItem coeItem = LookupCoEDataItem(_parameters, index, subIndex);
                                                if (coeItem != null) {
                                                    // For live values the parameter is uploaded from the
                                                    // device before NewCoEInitCmd builds the command
                                                    // from it.
                                                    if (whichValue == WhichValue.ActValue) {
                                                        await TcLogic.UploadParameter(coeItem, null, false);
                                                    }

                                                    EthernCATSlaveMailboxCoEInitCmd newCmd = NewCoEInitCmd(EccSlaves, coeItem, whichValue);
                                                    // Commands for which NewCoEInitCmd returns null are
                                                    // left out of the motor.
                                                    if (newCmd != null) {
                                                        result.Calc.CoE.InitCmds.Add(newCmd);
                                                    }
                                                }
                                            }
                                        }

                                        // This is the only successful exit. Every other path
                                        // reaches the null return below.
                                        return result;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch {
                // if motor calculation error occurs, cancel it silently
            }

            // Reached when any precondition fails, no module is identified, no mapping exists, the
            // motor type name is empty or still the default, or an exception was caught.
            return null;
        }
    }
}
