/*
 * Reads the motor configuration of one parameter block of an AX5000 drive channel and builds a
 * DMMotorType from it. The method decides whether the motor is synchronous or asynchronous, and
 * rotary or linear, from two items of one block parameter. It uses that class to pick a datasheet
 * mapping and resumes the datasheet parameters that mapping lists. Datasheet entries that are
 * still missing are filled in from further drive parameters, and derived entries are marked with
 * DM2CalculationFlag. The method then copies the block's calc init commands. It returns null when
 * a required input is absent and whenever any exception is thrown, because the catch swallows
 * everything.
 */
using CalreTra.TcDriveBase;
using Privalix.TcMbxGateway;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TwinCAT.Ads;

namespace CalreTra.TcDriveManagerLib
{
    public partial class AX5000TcHelper : TcDriveHelperBase, ITcDriveHelper
    {
        /// <summary>
        /// Returns a new DMMotorType for parameter block nBlock of a channel node, or null.
        /// Parameter values are read through TcLogic.Startuplist and the lookup list _parameters,
        /// and whichValue selects which value of each parameter is used. The result is only
        /// produced when drvTree is a DMInverterChannelType, the parameter list is non-empty, a
        /// startup list exists, the motor class can be decided, a datasheet mapping exists and an
        /// order code can be read.
        /// </summary>
        public async Task<DMMotorType> TryGetChannelMotorFromDevice(IDriveTree drvTree, int nBlock, List<ParaData> _parameters, WhichValue whichValue)
        {
            // Every exception thrown below, including one from an awaited device read, ends in the
            // empty catch and the final return of null, so callers only ever see a motor or null.
            try
            {
                //没有通道，用这个DMInverterChannelType
                if (drvTree is DMInverterChannelType drvChannel)
                {
                    // The channel id is the drive channel used for every parameter read and upload
                    // in this method.
                    int nChn = drvChannel.ChnId;
                    // A null or empty parameter list skips all work, and the method returns null.
                    if (_parameters != null && _parameters.Count > 0 && drvChannel != null)
                    {
                        // The startup list is read once and passed to every value lookup, so all
                        // reads in one call use the same list.
                        Startuplist workStartuplist = TcLogic.Startuplist;

                        if (drvChannel != null && workStartuplist != null)
                        {
                            // Selects the block by its index. The block is only used at the end,
                            // where its calc init commands are copied.
                            DMInverterChannelTypeBlock workBlock = drvChannel.Block[nBlock];
                            // One IDN built from the block number serves both lookups below; the
                            // two values are told apart only by the item name passed to
                            // LookupSoEDataItem.
                            int nIndexConstr = SoE.GetIDNfromStr($"P-{nBlock}-0050");
                            // A value of 0 here makes the motor synchronous. Any other value makes
                            // it asynchronous.
                            double? dValSynchon = await TryGetDoubleFromPara(nChn, workStartuplist, LookupSoEDataItem(_parameters, nIndexConstr, "FunctionalPrinciple"), whichValue, true);//同异步
                            // A value of 0 here makes the motor rotary. Any other value makes it
                            // linear.
                            double? dUseRotaryParaset = await TryGetDoubleFromPara(nChn, workStartuplist, LookupSoEDataItem(_parameters, nIndexConstr, "Construction"), whichValue, false);//直旋转

                            // Only blocks other than 0 get a fallback. For block 0, a missing
                            // value leaves the class undecided, and the method returns null.
                            if (nBlock != 0)
                            {
                                // If either value is missing, both are overwritten, even the one
                                // that was read.
                                if (!dValSynchon.HasValue || !dUseRotaryParaset.HasValue)
                                {
                                    // With the fallback values 0 and 1, rotary becomes true and
                                    // synchon becomes false, so the motor is classed AsyncRot.
                                    dUseRotaryParaset = 0;
                                    dValSynchon = 1;
                                }
                            }
                            // This point is only reached with both values present, either read
                            // from the device or supplied by the fallback above.
                            if (dValSynchon.HasValue && dUseRotaryParaset.HasValue)
                            {
                                // The cast truncates toward zero, so only values in the open range
                                // -1 to 1 count as 0. For example, 0.4 still means synchronous,
                                // while 1.0 means asynchronous.
                                bool synchon = (int)dValSynchon == 0;
                                bool rotary = (int)dUseRotaryParaset == 0;

                                // Combines the two flags into one of the four construction types.
                                // The mapping lookup and all later branches depend on this choice.
                                ConstrTypeType constrType;
                                if (synchon)
                                {
                                    if (rotary)
                                    {
                                        constrType = ConstrTypeType.SyncRot;
                                    }
                                    else
                                    {
                                        constrType = ConstrTypeType.SyncLin;
                                    }
                                }
                                else
                                {
                                    if (rotary)
                                    {
                                        constrType = ConstrTypeType.AsyncRot;
                                    }
                                    else
                                    {
                                        constrType = ConstrTypeType.AsyncLin;
                                    }
                                }

                                // The mapping is chosen with the class as it is at this point. The
                                // order-code check below can change constrType afterwards, but the
                                // mapping is not looked up again.
                                MotorDataSheetMapping dsMapping = GetMotorDataSheetMapping(constrType, drvChannel.ChnId, nBlock);
                                // If no mapping exists for this class, channel and block, the
                                // method returns null.
                                if (dsMapping != null)
                                {
                                    //电机编号
                                    string sOrderCode = await TryGetTextFromPara(nChn, workStartuplist, LookupSoEDataItem(_parameters, SoE.GetIDNfromStr($"P-{nBlock}-0053"), null), whichValue, true);
                                    // An empty or unreadable order code ends the method with null,
                                    // so a motor is never built without one.
                                    if (!string.IsNullOrEmpty(sOrderCode))
                                    {
                                        DMMotorType dmMotor = new DMMotorType();
                                        // The stored OrderCode is wrapped in brackets, while
                                        // ElectricMotorType keeps the raw text. For example, a
                                        // code X becomes OrderCode "[X]" and ElectricMotorType
                                        // "X".
                                        dmMotor.DatabaseType = new DSMotorType() { OrderCode = $"[{sOrderCode}]", ElectricMotorType = sOrderCode };
                                        // A synchronous rotary motor whose order code starts with
                                        // AA is reclassified as asynchronous rotary. Every later
                                        // branch then uses AsyncRot.
                                        if (constrType == ConstrTypeType.SyncRot && sOrderCode.StartsWith("AA"))
                                        {
                                            constrType = ConstrTypeType.AsyncRot;
                                        }

                                        // ConstructType records the class after any
                                        // reclassification.
                                        dmMotor.DatabaseType.ConstructType = constrType;//同步异步或混合  直旋转

                                        // IsAc is set to true for every motor built here.
                                        dmMotor.DatabaseType.IsAc = true;//交流还是直流
                                        // The block number is stored as the motor's current
                                        // parameter set id.
                                        dmMotor.CurrentConfigParasetId = nBlock;
                                        // The control mode is read only for rotary motors. Linear
                                        // motors leave both control mode properties at their
                                        // defaults.
                                        if (constrType == ConstrTypeType.AsyncRot || constrType == ConstrTypeType.SyncRot)
                                        {
                                            //工作模式
                                            SoEDataItem soeDataCtrlModeItem = LookupSoEDataItem(_parameters, SoE.GetIDNfromStr($"P-{nBlock}-0451"), "eControlMode");
                                            // The control mode is read from the block's own
                                            // parameter, using the item name eControlMode.
                                            double? dCtrlMode = await TryGetDoubleFromPara(nChn, workStartuplist, soeDataCtrlModeItem, whichValue, true);
                                            if (dCtrlMode.HasValue)
                                            {
                                                // The cast truncates the mode value before it is
                                                // compared.
                                                int nCtrlMode = (int)dCtrlMode.Value;
                                                // For AsyncRot, only modes 3 and 0 are mapped. Any
                                                // other mode leaves AsynchronICtrlMode unchanged.
                                                if (constrType == ConstrTypeType.AsyncRot)
                                                {
                                                    if (nCtrlMode == 3)
                                                    {
                                                        dmMotor.AsynchronICtrlMode = AsynchronDaldaRelMode.UFControl;
                                                    }
                                                    else if (nCtrlMode == 0)
                                                    {
                                                        dmMotor.AsynchronICtrlMode = AsynchronDaldaRelMode.DaldaRelWithFeedback;
                                                    }
                                                }
                                                else if (constrType == ConstrTypeType.SyncRot)
                                                {
                                                    // For SyncRot, mode 4 selects DaldaRelWithFeedback,
                                                    // and every other mode selects Sensorless.
                                                    dmMotor.SynchronICtrlMode = (nCtrlMode == 4) ? SynchronDaldaRelMode.DaldaRelWithFeedback : SynchronDaldaRelMode.Sensorless;
                                                }
                                            }
                                        }


                                        // Builds the datasheet parameters listed in the mapping
                                        // items from the device values. If the result is null, all
                                        // of the filling below is skipped, but the motor is still
                                        // returned.
                                        List<DSParameterType> dsparas = await TryResumeDatabaseParameterFromParas(nChn, workStartuplist, _parameters, dsMapping.Items, whichValue);

                                        if (dsparas != null)
                                        {
                                            // If no brake type entry is present, one is added as
                                            // an ENUM whose value is the numeric value of
                                            // constrType written as a string.
                                            DSParameterType brakeName = dsparas.FirstOrDefault(p => p.Name == DataNameType.BrakeType);
                                            if (brakeName == null)
                                            {
                                                brakeName = new DSParameterType() { Name = DataNameType.BrakeType, Data = new ParameterTypeData() };
                                                brakeName.Data.type = DataTypeType.ENUM;
                                                brakeName.Data.Value = ((int)constrType).ToString();
                                                dsparas.Add(brakeName);
                                            }

                                            //优先取电机编号描述
                                            DSParameterType dsparaType = dsparas.FirstOrDefault(p => p.Name == DataNameType.ElecType);
                                            if (dsparaType != null && dsparaType.Data != null)
                                            {
                                                double? d = DMUtil.GetDoubleValue(dsparaType.Data);
                                                if (d.HasValue)
                                                {
                                                    int nValue = (int)d.Value;
                                                    if (nValue > 0)
                                                    {
                                                        // The brake name is built from the bracketed order
                                                        // code. For example, an order code X gives
                                                        // "[X]-brake".
                                                        dmMotor.DatabaseType.MotorbrakeType = $"{dmMotor.DatabaseType.OrderCode}-brake";
                                                    }
                                                }
                                            }

                                            // For rotary motors, a rated speed entry is added only
                                            // when the datasheet did not supply one.
                                            if (constrType == ConstrTypeType.SyncRot || constrType == ConstrTypeType.AsyncRot || constrType == ConstrTypeType.AsyncRot)
                                            {
                                                DSParameterType ratedSpeedType = dsparas.FirstOrDefault(p => p.Name == DataNameType.NnUnrms);

                                                //需要取额定值
                                                if (ratedSpeedType == null)
                                                {
                                                    // The rated speed is read from the block's S-series
                                                    // parameter. If it cannot be read, no entry is
                                                    // added.
                                                    double? mSpeedNominal = await TryGetDoubleFromPara(nChn, workStartuplist, LookupSoEDataItem(_parameters, SoE.GetIDNfromStr($"S-{nBlock}-0113"), null), whichValue, true);//需要额定值
                                                    if (mSpeedNominal.HasValue)
                                                    {
                                                        ratedSpeedType = new DSParameterType() { Name = DataNameType.NnUnrms, Data = new ParameterTypeData() };
                                                        ratedSpeedType.Data.type = DataTypeType.real32;
                                                        ratedSpeedType.Data.unitSiNumerator = DataSheetDataUnitType.revolution;
                                                        // The value is written with the invariant culture,
                                                        // so the decimal separator is a point whatever the
                                                        // system locale is.
                                                        ratedSpeedType.Data.Value = mSpeedNominal.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                                                        // DM2CalculationFlag in the comment marks this entry
                                                        // as derived here, not taken from the datasheet.
                                                        ratedSpeedType.Comment = new NameType(DM2CalculationFlag);

                                                        dsparas.Add(ratedSpeedType);
                                                    }
                                                }
                                            }
                                            else if (constrType == ConstrTypeType.SyncLin)
                                            {
                                                //线性同步电机
                                                DSParameterType dtRatedFreqNominal = dsparas.FirstOrDefault(p => p.Name == DataNameType.ASMFRQnrms);

                                                //需要取额定值
                                                if (dtRatedFreqNominal != null && dtRatedFreqNominal.Data != null)
                                                {
                                                    double? dtRatedFreq = DMUtil.GetDoubleValue(dtRatedFreqNominal.Data);
                                                    // Double.Epsilon is the smallest positive double, so
                                                    // this check means the value is strictly positive.
                                                    // Zero or negative values skip both derivations,
                                                    // which keeps the division at the current
                                                    // calculation from dividing by zero.
                                                    if (dtRatedFreq.HasValue && dtRatedFreq.Value >= Double.Epsilon)
                                                    {
                                                        DSParameterType velocityNominal = dsparas.FirstOrDefault(p => p.Name == DataNameType.VelocityMaxProfile);
                                                        if (velocityNominal == null)
                                                        {
                                                            // This reads the same S-series parameter that the
                                                            // rotary branch uses for its rated speed.
                                                            double? ratedSpeed = await TryGetDoubleFromPara(nChn, workStartuplist, LookupSoEDataItem(_parameters, SoE.GetIDNfromStr($"S-{nBlock}-0113"), null), whichValue, true);//需要额定值
                                                            if (ratedSpeed.HasValue)
                                                            {
                                                                // The velocity is the device value times ASMFRQnrms
                                                                // divided by 60. For example, 120 and 0.5 give 120 ×
                                                                // 0.5 / 60 = 1.0, which is stored in metres per
                                                                // second.
                                                                double value = ratedSpeed.Value * dtRatedFreq.Value / 60.0;
                                                                velocityNominal = new DSParameterType() { Name = DataNameType.VelocityMaxProfile, Data = new ParameterTypeData() };
                                                                velocityNominal.Data.type = DataTypeType.real32;
                                                                velocityNominal.Data.unitSiNumerator = DataSheetDataUnitType.metre;
                                                                velocityNominal.Data.unitSiDenominator = DataSheetDataUnitType.second;
                                                                velocityNominal.Data.Value = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                                                                velocityNominal.Comment = new NameType(DM2CalculationFlag);

                                                                dsparas.Add(velocityNominal);
                                                            }
                                                        }

                                                        // An Inrms entry is derived only when the datasheet
                                                        // has none. An existing entry is kept as it is.
                                                        DSParameterType dmLinSMCurrentNominal = dsparas.FirstOrDefault(p => p.Name == DataNameType.Inrms);

                                                        if (dmLinSMCurrentNominal == null)
                                                        {
                                                            double? dCurrentNominal = await TryGetDoubleFromPara(nChn, workStartuplist, LookupSoEDataItem(_parameters, SoE.GetIDNfromStr($"P-{nBlock}-0055"), null), whichValue, true);
                                                            if (dCurrentNominal.HasValue)
                                                            {
                                                                // The current is the device value times 60 divided
                                                                // by ASMFRQnrms times 1000. For example, 3000 and
                                                                // 0.5 give 3000 × 60 / 500 = 360.
                                                                double current = dCurrentNominal.Value * 60.0 / (dtRatedFreq.Value * 1000);
                                                                dmLinSMCurrentNominal = new DSParameterType() { Name = DataNameType.Inrms, Data = new ParameterTypeData() };
                                                                dmLinSMCurrentNominal.Data.type = DataTypeType.real32;
                                                                dmLinSMCurrentNominal.Data.unitSiNumerator = DataSheetDataUnitType.ampere;
                                                                dmLinSMCurrentNominal.Data.unitSiDenominator = DataSheetDataUnitType.none;
                                                                dmLinSMCurrentNominal.Data.Value = current.ToString(System.Globalization.CultureInfo.InvariantCulture);
                                                                dmLinSMCurrentNominal.Comment = new NameType(DM2CalculationFlag);

                                                                dsparas.Add(dmLinSMCurrentNominal);
                                                            }
                                                        }
                                                    }
                                                }
                                            }

                                            #region // 温度传感器类型，默认无，设置数据有几类 temperatureSensorType itemSpread
                                            // Both temperature entries are looked up first. The
                                            // block below runs when either one is missing.
                                            DSParameterType tempSensorTypeDSPara = dsparas.FirstOrDefault(p => p.Name == DataNameType.TempSensorType);
                                            DSParameterType tempConDSPara = dsparas.FirstOrDefault(p => p.Name == DataNameType.TempSensorCon);

                                            // When the block runs, both values are set from the
                                            // device code, so an entry of the other kind that
                                            // already existed is overwritten.
                                            if (tempConDSPara == null || tempSensorTypeDSPara == null)
                                            {
                                                // These defaults are kept when the code cannot be
                                                // read or lies outside 0 to 10. They mean no sensor
                                                // and no connection.
                                                TempSensorTypeEnum tempSensorType = TempSensorTypeEnum.Item0noswitchorsensor;
                                                TempSensorConEnum tempSensorCon = TempSensorConEnum.Item0Noconnect;

                                                // The presence of a non-empty tempSensorRTCompatible
                                                // entry decides codes 7 and 8.
                                                DSParameterType tempRTDSPara = dsparas.FirstOrDefault(p => p.Name == DataNameType.tempSensorRTCompatible); //tempSensorRTCompatible
                                                double? tempType = await TryGetDoubleFromPara(nChn, workStartuplist, LookupSoEDataItem(_parameters, SoE.GetIDNfromStr($"P-{nBlock}-0061"), null), whichValue, true);

                                                if (tempType.HasValue)
                                                {
                                                    // The sensor code is truncated, then mapped to a
                                                    // sensor type and a connection. Codes 0 to 10 are
                                                    // mapped, and every mapped code except 4 sets the
                                                    // connection to the feedback port.
                                                    int nType = (int)tempType.Value;
                                                    if (nType == 0)
                                                    {
                                                        tempSensorType = TempSensorTypeEnum.Item4KTY84130;
                                                        tempSensorCon = TempSensorConEnum.Item1Feedbackport;
                                                    }
                                                    else if (nType == 1)
                                                    {
                                                        tempSensorType = TempSensorTypeEnum.Item5Pt1000;
                                                        tempSensorCon = TempSensorConEnum.Item1Feedbackport;
                                                    }
                                                    else if (nType == 2)
                                                    {
                                                        tempSensorType = TempSensorTypeEnum.Item4KTY84130;
                                                        tempSensorCon = TempSensorConEnum.Item1Feedbackport;
                                                    }
                                                    else if (nType == 3)
                                                    {
                                                        tempSensorType = TempSensorTypeEnum.Item2Temperatureswitch;
                                                        tempSensorCon = TempSensorConEnum.Item1Feedbackport;
                                                    }
                                                    else if (nType == 4)
                                                    {
                                                        tempSensorType = TempSensorTypeEnum.Item0noswitchorsensor;
                                                        tempSensorCon = TempSensorConEnum.Item0Noconnect;
                                                    }
                                                    else if (nType == 5)
                                                    {
                                                        tempSensorType = TempSensorTypeEnum.Item5Pt1000;
                                                        tempSensorCon = TempSensorConEnum.Item1Feedbackport;
                                                    }
                                                    else if (nType == 6)
                                                    {
                                                        tempSensorType = TempSensorTypeEnum.Item2Temperatureswitch;
                                                        tempSensorCon = TempSensorConEnum.Item1Feedbackport;
                                                    }
                                                    else if (nType == 7)
                                                    {
                                                        // For code 7, the sensor is Pt1000 when the
                                                        // RT-compatible entry has data, and KTY84130
                                                        // otherwise.
                                                        if (tempRTDSPara != null && !DMUtil.IsDataEmpty(tempRTDSPara))
                                                        {
                                                            tempSensorType = TempSensorTypeEnum.Item5Pt1000;
                                                        }
                                                        else
                                                        {
                                                            tempSensorType = TempSensorTypeEnum.Item4KTY84130;
                                                        }

                                                        tempSensorCon = TempSensorConEnum.Item1Feedbackport;
                                                    }
                                                    else if (nType == 8)
                                                    {
                                                        // For code 8, the sensor becomes Pt1000 only when
                                                        // the RT-compatible entry has data. Otherwise the
                                                        // type stays at the no-sensor default while the
                                                        // connection still becomes the feedback port.
                                                        if (tempRTDSPara != null && !DMUtil.IsDataEmpty(tempRTDSPara))
                                                        {
                                                            tempSensorType = TempSensorTypeEnum.Item5Pt1000;
                                                        }

                                                        tempSensorCon = TempSensorConEnum.Item1Feedbackport;
                                                    }
                                                    else if (nType == 9)
                                                    {
                                                        tempSensorType = TempSensorTypeEnum.Item2Temperatureswitch;
                                                        tempSensorCon = TempSensorConEnum.Item1Feedbackport;
                                                    }
                                                    else if (nType == 10)
                                                    {
                                                        tempSensorType = TempSensorTypeEnum.Item2Temperatureswitch;
                                                        tempSensorCon = TempSensorConEnum.Item1Feedbackport;
                                                    }
                                                }

                                                if (tempSensorTypeDSPara == null)
                                                {
                                                    // A new sensor-type entry is added before its value
                                                    // is set, and it gets no calculation flag in its
                                                    // comment.
                                                    tempSensorTypeDSPara = new DSParameterType() { Name = DataNameType.TempSensorType, Data = new ParameterTypeData() };//先设置数据，确保导入能成功
                                                    tempSensorTypeDSPara.Data.type = DataTypeType.ENUM;
                                                    dsparas.Add(tempSensorTypeDSPara);
                                                }

                                                // The value is the integer of the enum, written as a
                                                // string.
                                                tempSensorTypeDSPara.Data.Value = ((int)tempSensorType).ToString();

                                                if (tempConDSPara == null)
                                                {
                                                    // A new connection entry is flagged with
                                                    // DM2CalculationFlag, unlike the new sensor-type
                                                    // entry.
                                                    tempConDSPara = new DSParameterType() { Name = DataNameType.TempSensorCon, Data = new ParameterTypeData() };
                                                    tempConDSPara.Data.type = DataTypeType.ENUM;
                                                    tempConDSPara.Comment = new NameType(DM2CalculationFlag);

                                                    dsparas.Add(tempConDSPara);
                                                }

                                                // As with the sensor type, the connection is stored
                                                // as the integer of its enum.
                                                tempConDSPara.Data.Value = ((int)tempSensorCon).ToString();
                                            }
                                            #endregion

                                            // A torque or force entry is derived only for
                                            // synchronous motors, and only when the datasheet did
                                            // not supply one. Rotary motors check MnUnrms, and
                                            // linear motors check ForceNominal.
                                            if (synchon)
                                            {
                                                DSParameterType dTorqueOrForceNominal = null;
                                                if (rotary)
                                                {
                                                    dTorqueOrForceNominal = dsparas.FirstOrDefault(p => p.Name == DataNameType.MnUnrms);
                                                }
                                                else
                                                {
                                                    dTorqueOrForceNominal = dsparas.FirstOrDefault(p => p.Name == DataNameType.ForceNominal);
                                                }

                                                if (dTorqueOrForceNominal == null)
                                                {
                                                    // The divisor comes from the PolePairs datasheet
                                                    // entry, parsed with the invariant culture. If the
                                                    // entry is missing or cannot be parsed, nothing is
                                                    // derived.
                                                    DSParameterType P_POLES = dsparas.FirstOrDefault(p => p.Name == DataNameType.PolePairs);
                                                    double? dPolePairDist = null;
                                                    if (P_POLES != null)
                                                    {
                                                        double dValue = 0;
                                                        if (Double.TryParse(P_POLES.Data.Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out dValue))
                                                        {
                                                            dPolePairDist = dValue;
                                                        }
                                                    }

                                                    // Only a positive divisor is used, so zero or
                                                    // negative values never reach the divisions below.
                                                    if (dPolePairDist.HasValue && dPolePairDist.Value > 0)
                                                    {
                                                        if (rotary)
                                                        {
                                                            // For rotary motors, a further block parameter is
                                                            // read. Only a positive value is used.
                                                            double? dtCurrentRated = await TryGetDoubleFromPara(nChn, workStartuplist, LookupSoEDataItem(_parameters, SoE.GetIDNfromStr($"P-{nBlock}-0070"), null), whichValue, true);

                                                            if (dtCurrentRated.HasValue && dtCurrentRated.Value > 0)
                                                            {
                                                                // The torque entry is that value divided by
                                                                // PolePairs. For example, 10 and 4 give 2.5, which
                                                                // is stored as MnUnrms in newton per ampere.
                                                                double dValueIqTCnstMaxDefW = dtCurrentRated.Value / dPolePairDist.Value;
                                                                dTorqueOrForceNominal = new DSParameterType() { Name = DataNameType.MnUnrms, Data = new ParameterTypeData() };//先设置数据，确保导入能成功
                                                                dTorqueOrForceNominal.Data.type = DataTypeType.real32;
                                                                dTorqueOrForceNominal.Data.unitSiNumerator = DataSheetDataUnitType.newton;
                                                                dTorqueOrForceNominal.Data.unitSiDenominator = DataSheetDataUnitType.ampere;
                                                                dTorqueOrForceNominal.Data.Value = dValueIqTCnstMaxDefW.ToString(System.Globalization.CultureInfo.InvariantCulture);
                                                                dTorqueOrForceNominal.Comment = new NameType(DM2CalculationFlag);

                                                                dsparas.Add(dTorqueOrForceNominal);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // For linear motors, another block parameter is
                                                            // read. Only a positive value is used.
                                                            double? dtDistMaxTorque = await TryGetDoubleFromPara(nChn, workStartuplist, LookupSoEDataItem(_parameters, SoE.GetIDNfromStr($"P-{nBlock}-0126"), null), whichValue, true);

                                                            if (dtDistMaxTorque.HasValue && dtDistMaxTorque.Value > 0)
                                                            {
                                                                // The force entry is computed the same way, as the
                                                                // read value divided by PolePairs. For example, 6
                                                                // and 3 give 2.
                                                                double dValueIqTCnstMaxDefW = dtDistMaxTorque.Value / dPolePairDist.Value;
                                                                dTorqueOrForceNominal = new DSParameterType() { Name = DataNameType.ForceNominal, Data = new ParameterTypeData() };//先设置数据，确保导入能成功
                                                                dTorqueOrForceNominal.Data.type = DataTypeType.real32;
                                                                dTorqueOrForceNominal.Data.unitSiNumerator = DataSheetDataUnitType.ampere;
                                                                dTorqueOrForceNominal.Data.unitSiDenominator = DataSheetDataUnitType.ampere;
                                                                dTorqueOrForceNominal.Data.Value = dValueIqTCnstMaxDefW.ToString(System.Globalization.CultureInfo.InvariantCulture);
                                                                dTorqueOrForceNominal.Comment = new NameType(DM2CalculationFlag);

                                                                dsparas.Add(dTorqueOrForceNominal);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        // The list is assigned even when it is null, so callers
                                        // must allow for null DatabaseParameters.
                                        dmMotor.DatabaseParameters = dsparas;

                                        // The calc section is built only when the whole chain from
                                        // block to calc SoE exists. Otherwise dmMotor.Calc is left
                                        // unset.
                                        if (workBlock != null && workBlock.Motor != null && workBlock.Motor.Calc != null && workBlock.Motor.Calc.SoE != null)
                                        {
                                            dmMotor.Calc = new DMCalc();
                                            dmMotor.Calc.SoE = new DMCalcSoE();


                                            // Each calc init command of the block is matched to a
                                            // parameter with the same IDN in _parameters. Commands
                                            // without a match are skipped.
                                            foreach (DMEtherCATSlaveMailboxSoEInitCmd calcInitCmd in workBlock.Motor.Calc.SoE.InitCmds)
                                            {
                                                SoEData soeData = (SoEData)LookupSoEDataItem(_parameters, calcInitCmd.IDN, null);
                                                if (soeData != null)
                                                {
                                                    // When actual values are requested, the parameter is
                                                    // first uploaded from the device on this channel,
                                                    // before the new command is built from it.
                                                    if (soeData != null && whichValue == WhichValue.ActValue)
                                                    {
                                                        await TcLogic.UploadParameter(soeData, nChn);
                                                    }

                                                    // The new command keeps the sub-item path list of
                                                    // the block's command. A null result is not added.
                                                    DMEtherCATSlaveMailboxSoEInitCmd soeCmd = NewDMSoEInitCmd(drvTree, workStartuplist, soeData, whichValue, calcInitCmd.SubItemPathList);
                                                    if (soeCmd != null)
                                                    {
                                                        dmMotor.Calc.SoE.InitCmds.Add(soeCmd);
                                                    }
                                                }
                                            }
                                        }

                                        // The motor is returned here. This is the only path that
                                        // returns a non-null result.
                                        return dmMotor;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {

            }

            // Reached when any precondition above fails, or after an exception has been swallowed.
            return null;
        }
    }
}
