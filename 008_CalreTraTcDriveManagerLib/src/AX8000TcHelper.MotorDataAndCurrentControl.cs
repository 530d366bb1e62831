/*
 * Turns UI selections and motor data for one drive channel into CoE object values, with separate
 * paths for synchronous and asynchronous motors. Each setter works out a value and passes the
 * index, subindex and culture-formatted text to SetValueInStartuplistAndDMCalcCoE, together with
 * the startup list and the motor block's calculated CoE set. Indices in the 0x3xxx range move by
 * 0x400 per channel and 0x6xxx objects by 0x800, so channel 1 writes 0x36C0 and 0x68C0 where
 * channel 0 writes 0x32C0 and 0x60C0. The query methods read the "MotorControlMode" parameter of
 * the channel's motor module and turn every error into an empty list or a default mode.
 */
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcBaseData;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveBase.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using DataNameType = CalreTra.TcDriveBase.DataNameType;

namespace CalreTra.TcDriveManagerLib
{
    public partial class AX8000TcHelper : CoETcDriveHelperBase, ITcDriveHelper
    {
        #region ====UI数据写入到startuplist等方法====
        /// <summary>
        /// 将UI的数据写入到startuplist.xti
        /// </summary>
        /// <param name="drvChannel"></param>
        /// <param name="workBlock">模块Id</param>
        /// <param name="_parameters">组态参数集合</param>
        /// <param name="mainSupplyType"></param>
        /// <param name="umains">驱动器电源电压</param>
        private void SetDeviceSettingPara(DMInverterChannelType drvChannel,
            DMInverterChannelTypeBlock workBlock,
            List<ParaData> _parameters,
            MainSupplyType mainSupplyType,
            MDDouble umains)
        {
            // Nothing is written unless both the channel and its block are present, and the block
            // must also carry a motor.
            if (drvChannel != null && workBlock != null)
            {
                if (workBlock.Motor != null)
                {
                    #region Set 可选功能:选中编码器模块 = 光学6-SSI编码器
                    // Object 0x1008:0 is read as display text with LCID 1033, so the copied text
                    // does not depend on the user's culture.
                    CoEDataItem coe_DL_1 = LookupCoEDataItem(_parameters, 0x1008, 0);
                    if (coe_DL_1 != null)
                    {
                        // The Calc and CoE containers are created before the write because the
                        // value is also stored in Calc.CoE; with a null container that copy would
                        // be lost.
                        if (workBlock.Motor.Calc == null)
                            workBlock.Motor.Calc = new DMCalc { CoE = new DMCalcCoE() }; //确保Calc不能为空，在SetValueInStartuplistAndDMCalcCoE中，只是用非空的Calc
                        string opt = coe_DL_1.GetDisplayValue(WhichValue.SetValue, 1033);
                        // The option text is copied to subindex 6 of the channel's 0x3000 object;
                        // for channel 1 the index is 0x3000 + 0x400 = 0x3400.
                        int index = 0x3000 + 0x400 * drvChannel.ChnId;
                        var subitem = 6;
                        SetValueInStartuplistAndDMCalcCoE(workBlock.Motor.Calc?.CoE, TcLogic.Startuplist,
                            _parameters, index, subitem, opt);
                    }
                    #endregion

                    //更新NominalCurrent和PeakCurrent
                    SetChannelContinousAndPeakCurrent(drvChannel, workBlock, _parameters,
                        mainSupplyType, umains, false, true);

                    // Runs after the current limits are updated, on the same block and parameter
                    // list.
                    SetChannelMaximalTotalEarthLeakageCurrent(drvChannel, workBlock, _parameters);
                }
            }
        }

        /// <summary>
        /// 写入电机参数配置
        /// 是以AX5000的方式配置
        /// </summary>
        /// <param name="nChn"></param>
        /// <param name="calcCoE"></param>
        /// <param name="dmMotorType"></param>
        /// <param name="motorModel"></param>
        /// <param name="_parameters"></param>
        private void SetCalMotorDataPara(int nChn, DMCalcCoE calcCoE,
            DMMotorType dmMotorType, SynchronAcMotorModel motorModel, Startuplist startuplist,
            List<ParaData> _parameters, MotorDataSheetMapping dsMapping)
        {
            #region Set Motor reset
            // Setting 0x10F3:5 to "1" comes first, ahead of every motor value written below.
            CoEDataItem coe_eMotor_18_5 = LookupCoEDataItem(_parameters, 0x10F3, 5);
            if (coe_eMotor_18_5 != null)
            {
                // Only writable items are changed, and the startup command is created only if
                // SetDisplayValue accepted the text.
                if (!coe_eMotor_18_5.IsReadOnly)
                    if (coe_eMotor_18_5.SetDisplayValue(WhichValue.SetValue, "1", TcLogic.CurrentCulture, true, true))
                    {
                        //写入startuplist
                        var cmd = startuplist.EnsureCoEInitCmd(coe_eMotor_18_5, true).Item1;
                        if (cmd != null)
                        {
                            // When the command has exactly one transition it is forced to PS;
                            // commands with zero or several transitions are left as they are.
                            if (cmd.Transition?.Length == 1)
                            {
                                if (cmd.Transition[0] != DeviceTypeMailboxCoEInitCmdTransition.PS)
                                    cmd.Transition[0] = DeviceTypeMailboxCoEInitCmdTransition.PS;
                            }
                        }
                    }
            }
            #endregion

            #region Set CoE Object 0x32C0
            // The motor type string goes to 0x32C0:1 only when the database type gives a non-empty
            // value; otherwise the object keeps what it had.
            if (!string.IsNullOrEmpty(dmMotorType?.DatabaseType?.ElectricMotorType))
            {
                int index = 0x32C0 + 0x400 * nChn;
                var subitem = 0x01;
                SetValueInStartuplistAndDMCalcCoE(calcCoE, startuplist, _parameters, index, subitem, dmMotorType.DatabaseType.ElectricMotorType);
            }
            #endregion

            #region Set reference torque
            //额定转矩
            var drvRefTorque = dsMapping.Items.FirstOrDefault(item => item.DataName == DataNameType.DriveRefereceMotorTorque);
            // The mapping entry is optional; without it the reference torque is left unchanged.
            if (drvRefTorque != null)
            {
                var paraRef = drvRefTorque.ParaRef as CoEMappingParaRef;
                var refTorqueItem = LookupCoEDataItem(_parameters, paraRef);
                if (refTorqueItem != null && !refTorqueItem.IsReadOnly)
                {
                    var refTorque = refTorqueItem.TryGetDoubleValueInUnit(WhichValue.SetValue, TcLogic.CurrentCulture, false);
                    // A set value of zero (below double.Epsilon in magnitude) is replaced by the
                    // item's own maximum; any non-zero torque already set is kept.
                    if (refTorque.HasValue && (Math.Abs(refTorque.Value) < double.Epsilon))
                    {
                        if (refTorqueItem.SetDisplayValue(WhichValue.SetValue, refTorqueItem.GetDisplayValue(WhichValue.MaxValue, TcLogic.CurrentCulture.LCID), TcLogic.CurrentCulture, true, true))
                        {
                            // The init command is created with false as second argument, unlike
                            // the reset command, and is then copied into the calculated CoE set so
                            // both hold the same entry.
                            var cmd_ref = startuplist.EnsureCoEInitCmd(refTorqueItem, false).Item1;
                            if (cmd_ref != null)
                            {
                                EnsureCopiedInitCmdInCalCoE(calcCoE, cmd_ref);
                            }
                        }
                    }
                }
            }
            #endregion

            #region Set CoE Object 0x60C0
            // 0x60C0:0 receives the fixed text "-2" for every motor; on channel 1 the index is
            // 0x68C0.
            var coe_eMotor_3300_0 = 0x60C0 + 0x800 * nChn;
            SetValueInStartuplistAndDMCalcCoE(calcCoE, startuplist, _parameters, coe_eMotor_3300_0, 0, "-2");
            #endregion

            #region Set CoE Object 0x32C8
            // Both cooling-related writes are nested under this mapping entry, so without a
            // DriveCoolingSystem entry neither subindex 5 nor subindex 6 of 0x32C8 is written.
            var drvCooling = dsMapping.Items.FirstOrDefault(item => item.DataName == DataNameType.DriveCoolingSystem);
            if (drvCooling != null)
            {
                var paraRef = drvCooling.ParaRef as CoEMappingParaRef;
                // Subindex 5 gets "2" only when the mapped cooling parameter exists in the
                // parameter list.
                if (LookupCoEDataItem(_parameters, paraRef) != null)
                {
                    var coe_eMotor_3400_5 = 0x32C8 + 0x400 * nChn;
                    SetValueInStartuplistAndDMCalcCoE(calcCoE, startuplist, _parameters, coe_eMotor_3400_5, 5, "2");
                }

                if (dsMapping.Items.FirstOrDefault(item => item.DataName == DataNameType.DriveType) != null)
                {
                    // "25" is written when the motor's database parameters contain an entry named
                    // DriveType, otherwise "0".
                    var motorType = dmMotorType?.DatabaseParameters?.FirstOrDefault(p => p.Name == DataNameType.DriveType) != null ? "25" : "0";
                    var coe_eMotor_3400_6 = 0x32C8 + 0x400 * nChn;
                    SetValueInStartuplistAndDMCalcCoE(calcCoE, startuplist, _parameters, coe_eMotor_3400_6, 6, motorType);
                }
            }
            #endregion


            #region Set CoE Object 0x32C0
            {
                // The speed at nominal mains voltage is preferred; the speed at maximum mains
                // voltage is the fallback, and if both are missing 0x32C0:0x0C is not written.
                var umottap = motorModel.RmsSpeedAtNomRmsUmain;
                if (umottap == null)
                    umottap = motorModel.RmsSpeedAtMaxRmsUmain;

                if (umottap != null)
                {
                    var coe_eMotor_3200_12 = 0x32C0 + 0x400 * nChn;
                    // This speed is written in its own unit (ValueInUnit), while the torque below
                    // is written in SI.
                    SetValueInStartuplistAndDMCalcCoE(calcCoE, startuplist, _parameters, coe_eMotor_3200_12, 0x0C, umottap.ValueInUnit.ToString(TcLogic.CurrentCulture));
                }
                if (motorModel.RmsTorqueForce != null)
                {
                    var coe_eMotor_3200_13 = 0x32C0 + 0x400 * nChn;
                    SetValueInStartuplistAndDMCalcCoE(calcCoE, startuplist, _parameters, coe_eMotor_3200_13, 0x0D, motorModel.RmsTorqueForce.ValueInSI.ToString(TcLogic.CurrentCulture));
                }

                //Cont. stall current
                var icont = motorModel.ContinousStallTorqueForce.ValueInSI;
                var drvIcont = dsMapping.Items.FirstOrDefault(item => item.DataName == DataNameType.DriveStallCurrent);
                if (drvIcont != null)
                {
                    // GetParaValue receives the motor value and returns the value to use; a null
                    // result keeps the motor value.
                    var icont1 = drvIcont.GetParaValue(icont);
                    if (icont1.HasValue)
                        icont = icont1.Value;
                }
                // Zero or negative values skip both the 0x6076 write and the torque limits.
                if (icont > 0)
                {
                    {
                        // Written to 0x6076:0; on channel 1 that is 0x6076 + 0x800 = 0x6876.
                        var coe_IxR_3080_16 = 0x6076 +
                            0x800 * nChn;
                        SetValueInStartuplistAndDMCalcCoE(calcCoE, startuplist, _parameters,
                            coe_IxR_3080_16, 0, icont.ToString(TcLogic.CurrentCulture));
                    }
                    {
                        //Positive (0x60E0) and negative (0x60E1) torque limit
                        var coe_TorqueLimit_60E0 = 0x60E0 + 0x800 * nChn;
                        // The loop writes "200" first to 0x60E0 and then, after switching the
                        // index on the second pass, to 0x60E1, both shifted by 0x800 per channel.
                        for (int nIndex = 0; nIndex < 2; nIndex++)
                        {
                            if (nIndex == 1)
                                coe_TorqueLimit_60E0 = 0x60E1 + 0x800 * nChn;
                            SetValueInStartuplistAndDMCalcCoE(calcCoE, startuplist, _parameters,
                                coe_TorqueLimit_60E0, 0, "200");
                        }
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// 设置电流环参数
        /// </summary>
        /// <param name="nChn"></param>
        /// <param name="calcCoE"></param>
        /// <param name="motorModel"></param>
        /// <param name="_parameters"></param>
        private void SetICtrlParameter(int nChn, DMCalcCoE calcCoE,
            SynchronAcMotorModel motorModel, Startuplist startuplist, List<ParaData> _parameters)
        {
            // With no motor model nothing is written, neither the current loop gains nor the
            // sensorless minimum speed.
            if (motorModel != null)
            {
                #region Set Current Control
                // The loop delay TTOT adds a quarter PWM period to the sample time: 1/(4 × 8000) =
                // 31.25 µs, plus 0 for t_in_mue, plus 10 µs, giving 41.25 µs.
                double fPwm = 8000;
                double t_in_mue = 0.0000;
                //For sensor resolution t_in_mue
                double t_SampleTime = 0.00001; // sample time of feldbus

                double TTOT = 1 / (4 * fPwm) + t_in_mue + t_SampleTime;

                // With xsi = 0.707 the factor is 2 × 0.707 + 1 = 2.414, used once for Kp and
                // squared for Tn.
                double xsi = 0.707;
                double factor = 2 * xsi + 1;

                // The phase-to-phase inductance is divided by 2.8 before use; 2.8 mH gives LsTotal
                // = 1 mH.
                double LsTotal = motorModel.WindingInductancePh2Ph.ValueInSI / 2.8; //根据UM的计算方式增加的系数

                // Kp = LsTotal / (2.414 × 41.25 µs) = LsTotal / 99.58 µs, so 1 mH gives Kp ≈
                // 10.04; Tn = 2.414² × 41.25 µs ≈ 240 µs whatever the motor.
                double kp = LsTotal / (factor * TTOT);
                double TN = factor * factor * TTOT;
                //Control Loop Kp (subindex 1) and Tn (subindex 2)
                var coe_IctrkP_3074_1 = 0x3240 + 0x400 * nChn;
                var coe_IctrkP_3074_1Sub = 1;
                // Pass 0 writes Kp to subindex 1 and pass 1 writes Tn to subindex 2 of the
                // channel's 0x3240 object, since the subindex is incremented after each write.
                for (int nIndex = 0; nIndex < 2; nIndex++)
                {
                    var coe_IctrkP_3074_1Value = kp.ToString(TcLogic.CurrentCulture);
                    if (nIndex == 1)
                        coe_IctrkP_3074_1Value = (TN).ToString(TcLogic.CurrentCulture);

                    SetValueInStartuplistAndDMCalcCoE(calcCoE, startuplist, _parameters,
                        coe_IctrkP_3074_1, coe_IctrkP_3074_1Sub, coe_IctrkP_3074_1Value);
                    coe_IctrkP_3074_1Sub++;
                }

                //DaldaRelMode=Sensorless:设置同步旋转
                if (motorModel.IsRotary)
                {
                    // The minimum speed is only set for rotary motors whose 0x32DF:0 for this
                    // channel has set value 1; on any other value, or if the item is missing,
                    // nothing more is written.
                    var item = LookupCoEDataItem(_parameters, 0x32DF + 0x400 * nChn, 0);
                    var value = item?.TryGetDoubleValueInUnit(WhichValue.SetValue, TcLogic.CurrentCulture, true);
                    //AxisOptions.EnUseSensorless=Yes
                    if (value.HasValue && (int)value.Value == 1)
                    {
                        double? pole = null;

                        #region Minimum speed (sensorless)
                        // pole starts as null, so this first source is always tried.
                        if (!pole.HasValue)
                        {
                            // Subindex 3 of object 0x3240 is used when it is non-zero; halved, a
                            // value of 20 becomes 10.
                            var paraInCurrent = LookupCoEDataItem(_parameters, 0x3240, 3)?.TryGetDoubleValueInUnit(WhichValue.SetValue, TcLogic.CurrentCulture, true);
                            if (paraInCurrent.HasValue)
                            {
                                if (paraInCurrent.Value.CompareTo(0) != 0)
                                {
                                    pole = paraInCurrent.Value / 2;
                                }
                            }
                        }

                        // Only if subindex 3 gave nothing or zero is subindex 1 used, also halved;
                        // here a zero value is kept.
                        if (!pole.HasValue)
                        {
                            var paraInCurrent = LookupCoEDataItem(_parameters, 0x3240, 1)?.TryGetDoubleValueInUnit(WhichValue.SetValue, TcLogic.CurrentCulture, true);
                            if (paraInCurrent.HasValue)
                            {
                                pole = paraInCurrent.Value / 2;
                            }
                        }

                        // If neither subindex could be read, 0x32D0:6 is left unchanged.
                        if (pole.HasValue)
                        {
                            var minimumSpeed = pole.Value;

                            //Minimum speed (sensorless)
                            var coe_QSTOP_3040_1 = 0x32D0 + 0x400 * nChn;
                            SetValueInStartuplistAndDMCalcCoE(calcCoE, startuplist, _parameters,
                                coe_QSTOP_3040_1, 0x06, minimumSpeed.ToString(TcLogic.CurrentCulture));
                        }
                        #endregion
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// 异步电机
        /// </summary>
        /// <param name="nChn"></param>
        /// <param name="workBlock"></param>
        /// <param name="startuplist"></param>
        /// <param name="_parameters"></param>
        /// <param name="dsMapping"></param>
        private void SetAsynCalMotorDataPara(int nChn,
            DMInverterChannelTypeBlock workBlock,
            Startuplist startuplist, List<ParaData> _parameters,
            MotorDataSheetMapping dsMapping)
        {
            // Returns without writing when the block or its motor is missing; calcCoE below may
            // still be null, because Calc is not created on this path.
            if (workBlock == null)
                return;
            var dmMotorType = workBlock.Motor;
            if (dmMotorType == null)
                return;
            var calcCoE = dmMotorType.Calc?.CoE;
            var motorModel = dmMotorType.AsynchronAcMotorDatabase;

            #region Set Motor reset
            //将电机的目录设置为自定义模式。
            var coe_eMotor_18_5 = LookupCoEDataItem(_parameters, 0x10F3, 5);
            // Same reset as on the synchronous path: 0x10F3:5 set to "1", with a single transition
            // forced to PS.
            if (coe_eMotor_18_5 != null)
            {
                if (!coe_eMotor_18_5.IsReadOnly)
                    if (coe_eMotor_18_5.SetDisplayValue(WhichValue.SetValue, "1", TcLogic.CurrentCulture, true, true))
                    {
                        //写入startuplist
                        var cmd = startuplist.EnsureCoEInitCmd(coe_eMotor_18_5, true).Item1;
                        if (cmd != null)
                        {
                            if (cmd.Transition?.Length == 1)
                            {
                                if (cmd.Transition[0] != DeviceTypeMailboxCoEInitCmdTransition.PS)
                                    cmd.Transition[0] = DeviceTypeMailboxCoEInitCmdTransition.PS;
                            }
                        }
                    }
            }
            #endregion

            //设置电机参数值
            if (motorModel != null)
            {
                // All asynchronous motor values are written only when the database model has
                // construction type SyncRot; for any other type this method stops after the reset.
                if (motorModel.ConstructType == ConstrTypeType.SyncRot)
                {
                    var coe_eRot_15_REG_TEMP_MAX = 0x32C0 + 0x400 * nChn;
                    // 0x32C0:5 receives the fixed text "850".
                    SetValueInStartuplistAndDMCalcCoE(calcCoE, startuplist, _parameters, coe_eRot_15_REG_TEMP_MAX, 5, "850");

                    //Pole Pairs
                    var polePairs = motorModel.PolePairs;
                    if (polePairs != null)
                    {
                        var coe_eMotor_0x3200_02_NUM_POL = 0x32C0 + 0x400 * nChn;
                        // The pole pair count is written in SI to 0x32C0:2; without a value the
                        // subindex is left as it is.
                        SetValueInStartuplistAndDMCalcCoE(calcCoE, startuplist, _parameters, coe_eMotor_0x3200_02_NUM_POL, 2, polePairs.ValueInSI.ToString(TcLogic.CurrentCulture));
                    }

                    //NOMINAL_TORQUE
                    if (motorModel.NominalTorque != null)
                    {
                        // The nominal torque text is written twice: to 0x32C0 subindex 13 (0x0D)
                        // and to 0x6076:0.
                        var nominalTorqueStr = motorModel.NominalTorque.ValueInSI.ToString(TcLogic.CurrentCulture);
                        var coe_eRot_0x3200_19 = 0x32C0 + 0x400 * nChn;
                        SetValueInStartuplistAndDMCalcCoE(calcCoE, startuplist, _parameters, coe_eRot_0x3200_19, 13, nominalTorqueStr);

                        var coe_eFld_3080 = 0x6076 + 0x800 * nChn;
                        SetValueInStartuplistAndDMCalcCoE(calcCoE, startuplist, _parameters, coe_eFld_3080, 0, nominalTorqueStr);
                    }

                    // Converts SI angular speed to revolutions per minute for the nominal speed
                    // and the maximum speed written below.
                    var hzUnit = new AngularSpeedUnit(AngularSpeedUnit.AngularSpeedUnitEnum.revolutionsPerMinute);
                    // Any exception in this block, for example from a missing power factor, speed,
                    // frequency or pole pair value, is written as an information report, and the
                    // remaining writes in the block are skipped.
                    try
                    {
                        var powerFactor = motorModel.PowerFactor.ValueInSI; //额定功率因数
                        var nominalSpeed = hzUnit.ConvertFromSI(motorModel.NominalSpeed.ValueInSI); //额定转速
                        var nominalFrequency = motorModel.NominalFrequency.ValueInSI; //额定频率
                        var polePairValue = motorModel.PolePairs.ValueInSI; //极对数

                        //计算连杆之前转速（号称额定转速） = 额定频率-（额定转速 × 极对数 / 60）
                        var freqSub = Math.Max(Math.Abs(nominalFrequency - nominalSpeed * polePairValue / 60), 0.1);
                        //额定功率因数对应的感生电抗值 ＝ 1/(tan（ArcCos(额定功率因数)）× 连杆之前转速（号称额定转速） × 2 × π)
                        var reactance = (1 / (Math.Tan(Math.Acos(powerFactor)) * freqSub * 2 * Math.PI));

                        #region Set CoE Mutual reactance (index 0x13)
                        // The item's maximum at 0x32C0:0x13 caps the computed reactance; without a
                        // readable maximum the computed value is used as is.
                        double? dsMotorContStallCurrent = LookupCoEDataItem(_parameters, 0x32C0 + 0x400 * nChn, 0x13).TryGetDoubleValueInUnit(WhichValue.MaxValue, TcLogic.CurrentCulture, true);
                        if (dsMotorContStallCurrent.HasValue && reactance >= dsMotorContStallCurrent.Value)
                            reactance = dsMotorContStallCurrent.Value;

                        var coe_eMotor_0x3200_11_LM = 0x32C0 + 0x400 * nChn;
                        SetValueInStartuplistAndDMCalcCoE(calcCoE, startuplist, _parameters, coe_eMotor_0x3200_11_LM, 0x13, reactance.ToString(TcLogic.CurrentCulture));
                        #endregion

                        #region Set nominal speed (index 3)
                        // The nominal speed in rpm, not a frequency, goes to 0x3140:3, shifted by
                        // 0x400 per channel.
                        var syncRotationalfrequency = nominalSpeed;

                        var coe_eFld_3082_3 = 0x3140 + 0x400 * nChn;
                        SetValueInStartuplistAndDMCalcCoE(calcCoE, startuplist, _parameters, coe_eFld_3082_3, 0x03, syncRotationalfrequency.ToString(TcLogic.CurrentCulture));
                        #endregion
                    }
                    catch (Exception ex)
                    {
                        WriteReport(ex.ToString(), ReportType.Information);
                    }

                    // Lies outside the try block, so it still runs when the reactance calculation
                    // failed; the maximum speed at maximum torque is written in rpm to
                    // 0x32C0:0x11.
                    if (motorModel.MaxSpeedAtMaxTorque != null)
                    {
                        var maxSpeedAtMaxTorque = hzUnit.ConvertFromSI(motorModel.MaxSpeedAtMaxTorque.ValueInSI);

                        var coe_eRot_3080_17 = 0x32C0 + 0x400 * nChn;
                        SetValueInStartuplistAndDMCalcCoE(calcCoE, startuplist, _parameters, coe_eRot_3080_17, 0x11, maxSpeedAtMaxTorque.ToString(TcLogic.CurrentCulture));
                    }
                }
            }
        }

        /// <summary>
        /// Asynchronous counterpart of SetDeviceSettingPara: it copies the option text and updates
        /// currents and earth leakage, then writes the control mode and feedback selection.
        /// </summary>
        private void SetAsynDeviceSettingPara(IDriveTree drvTree,
            Startuplist startuplist, List<ParaData> _parameters,
            MainSupplyType mainSupplyType,
            MDDouble umains,
            DMInverterChannelTypeBlock workBlock)
        {
            // Stops when the block or motor is missing; unlike the synchronous path it does not
            // create Calc, so calcCoE can be null here.
            if (workBlock == null)
                return;

            if (workBlock.Motor == null)
                return;
            var calcCoE = workBlock.Motor.Calc?.CoE;

            // Everything below runs only when the tree node is an inverter channel, since its
            // ChnId sets every index offset.
            if ((drvTree as DMInverterChannelType) is DMInverterChannelType drvChannel)
			{
                #region Set 可选功能:选中编码器模块 = 光学6-SSI编码器
                CoEDataItem coe_DL_1 = LookupCoEDataItem(_parameters, 0x1008, 0);
                if (coe_DL_1 != null)
                {
                    // Read in LCID 1033 and written to subindex 6 of the channel's 0x3000 object,
                    // as on the synchronous path.
                    string opt = coe_DL_1.GetDisplayValue(WhichValue.SetValue, 1033);
                    int index = 0x3000 + 0x400 * drvChannel.ChnId;
                    var subitem = 6;
                    SetValueInStartuplistAndDMCalcCoE(calcCoE, startuplist, _parameters, index, subitem, opt);
                }
                #endregion

                //更新NominalCurrent和PeakCurrent
                SetChannelContinousAndPeakCurrent(drvChannel, workBlock, _parameters,
                    mainSupplyType, umains, false, true);

                // Runs after the current limits, before the control mode is written.
                SetChannelMaximalTotalEarthLeakageCurrent(drvChannel, workBlock, _parameters);

                // Without a controller or asynchronous controller settings, neither the mode nor
                // the feedback selection is written.
                if (workBlock.Controller != null)
                {
                    if (workBlock.Controller.Asynchron != null)
                    {
                        // UFControl writes mode 9 and feedback selection 0. DaldaRelWithFeedback
                        // writes mode 8 and feedback selection 1. Any other mode writes neither
                        // value.
                        if (workBlock.Controller.Asynchron.ICtrlMode == AsynchronDaldaRelMode.UFControl)
                        {
                            var coe_ctrl_mode_value = 9;
                            var coe_rot_IMode_2 = 0x6060 + 0x800 * drvChannel.ChnId;
                            SetValueInStartuplistAndDMCalcCoE(calcCoE, startuplist, _parameters, coe_rot_IMode_2, 0, coe_ctrl_mode_value.ToString());

                            var coe_FeedbackSel_2 = 0x32DF + 0x400 * drvChannel.ChnId;
                            SetValueInStartuplistAndDMCalcCoE(calcCoE, startuplist, _parameters, coe_FeedbackSel_2, 0, "0");
                        }
                        else if (workBlock.Controller.Asynchron.ICtrlMode == AsynchronDaldaRelMode.DaldaRelWithFeedback)
                        {
                            var coe_ctrl_mode_value = 8;
                            var coe_rot_IMode_2 = 0x6060 + 0x800 * drvChannel.ChnId;
                            SetValueInStartuplistAndDMCalcCoE(calcCoE, startuplist, _parameters, coe_rot_IMode_2, 0, coe_ctrl_mode_value.ToString());


                            var FeedbackSel = 1; //多圈SSI编码器 
                            var coe_FeedbackSel_2 = 0x32DF + 0x400 * drvChannel.ChnId;
                            SetValueInStartuplistAndDMCalcCoE(calcCoE, startuplist, _parameters, coe_FeedbackSel_2, 0, FeedbackSel.ToString());
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Writes the current controller gains for asynchronous motors; the values come from
        /// nominal motor data, not from the inductance formula used for synchronous motors.
        /// </summary>
        private void SetAsynICtrlParameter(IDriveTree drvTree, DMInverterChannelTypeBlock workBlock,
            Startuplist startuplist, List<ParaData> _parameters)
        {
            if (workBlock == null)
                return;

            if (workBlock.Motor == null)
                return;

            // As in the other asynchronous methods, a tree node that is not an inverter channel
            // leads to no writes.
            if ((drvTree as DMInverterChannelType) is DMInverterChannelType drvChannel)
			{
                var nChn = drvChannel.ChnId;
                var motorModel = workBlock.Motor.AsynchronAcMotorDatabase;
                if (motorModel != null)
                {
                    if (workBlock.Controller != null)
                    {
                        if (workBlock.Controller.Asynchron != null)
                        {
                            // Gains are written only for these two modes; any other mode leaves
                            // 0x3240 subindices 1 and 2 untouched.
                            if (workBlock.Controller.Asynchron.ICtrlMode == AsynchronDaldaRelMode.UFControl || 
                                workBlock.Controller.Asynchron.ICtrlMode == AsynchronDaldaRelMode.DaldaRelWithFeedback)
                            {
                                var calcCoE = workBlock.Motor.Calc?.CoE;

                                #region Set current controller Kp (subindex 1) and Tn (subindex 2)
                                var coe_LR_3074_1 = 0x3240 + 0x400 * nChn;
                                // Kp = 0.5 × nominal voltage / nominal current; 400 V and 10 A
                                // give 20.
                                var coe_LR_3074_1UFVlaue = (0.5 * motorModel.NominalVoltage.ValueInSI / motorModel.NominalCurrent.ValueInSI).ToString(TcLogic.CurrentCulture);
                                // Tn is fixed at 0.002 whatever the motor data.
                                var coe_LR_3074_1ICVlaue = (0.002).ToString(TcLogic.CurrentCulture);

                                SetValueInStartuplistAndDMCalcCoE(calcCoE, startuplist, _parameters,
                                    coe_LR_3074_1, 1, coe_LR_3074_1UFVlaue);

                                SetValueInStartuplistAndDMCalcCoE(calcCoE, startuplist, _parameters,
                                    coe_LR_3074_1, 2, coe_LR_3074_1ICVlaue);

                                #endregion
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only UFControl and DaldaRelWithFeedback are reported, in that order. Any error gives an
        /// empty list instead of an exception.
        /// </summary>
        internal List<AsynchronDaldaRelMode> GetAvailableAsynchronControlModes(IDriveTree drvTree)
        {
            // The result is built in a fixed order from the available enum entries, so it never
            // holds modes outside these two.
            List<AsynchronDaldaRelMode> availableModes = new List<AsynchronDaldaRelMode>();
            try
            {
                var pios = GetAvailableControlModes<AsynchronDaldaRelMode>(drvTree);
                // If the helper returns null, an empty list is returned.
                if (pios != null)
                {
                    if (pios.Exists(p => p.Enum == (long)AsynchronDaldaRelMode.UFControl))
                        availableModes.Add(AsynchronDaldaRelMode.UFControl);
                    if (pios.Exists(p => p.Enum == (long)AsynchronDaldaRelMode.DaldaRelWithFeedback))
                        availableModes.Add(AsynchronDaldaRelMode.DaldaRelWithFeedback);
                }
            }
            catch
            {

            }

            return availableModes;
        }


        /// <summary>
        /// Only DaldaRelWithFeedback and Sensorless are reported, in that order. Any error gives an
        /// empty list.
        /// </summary>
        internal List<SynchronDaldaRelMode> GetAvailableSynchronControlModes(IDriveTree drvTree)
        {
            // Same pattern as the asynchronous list: a fresh list filled only from the enum
            // entries found.
            List<SynchronDaldaRelMode> availableModes = new List<SynchronDaldaRelMode>();
            try
            {
                var pios = GetAvailableControlModes<SynchronDaldaRelMode>(drvTree);
                if (pios != null)
                {
                    if (pios.Exists(p => p.Enum == (long)SynchronDaldaRelMode.DaldaRelWithFeedback))
                        availableModes.Add(SynchronDaldaRelMode.DaldaRelWithFeedback);
                    if (pios.Exists(p => p.Enum == (long)SynchronDaldaRelMode.Sensorless))
                        availableModes.Add(SynchronDaldaRelMode.Sensorless);
                }
            }
            catch
            {

            }
            return availableModes;
        }

        /// <summary>
        /// Returns the enum entries of the "MotorControlMode" parameter of the channel's motor
        /// module; T chooses the module, and any T other than the two mode enums gives an empty
        /// list.
        /// </summary>
        private List<EnumInfoType> GetAvailableControlModes<T>(IDriveTree drvTree)
        {
            List<EnumInfoType> availableModes = new List<EnumInfoType>();
            try
            {
                if ((drvTree as DMInverterChannelType) is DMInverterChannelType drvChannel)
                {
                    // T is checked by exact type equality, so only SynchronDaldaRelMode and
                    // AsynchronDaldaRelMode select a module id.
                    bool isSyn = typeof(T).Equals(typeof(SynchronDaldaRelMode));
                    bool isAsyn = typeof(T).Equals(typeof(AsynchronDaldaRelMode));
                    uint? motorModule = null;
                    if (isSyn) motorModule = ModuleId_Motor_SynRot;
                    else if (isAsyn) motorModule = ModuleId_Motor_AsynRot;
                    if (motorModule.HasValue)
                    {
                        // The motor slot moves by the channel offset, so channel 0 uses
                        // SlotNr_Motor and channel n adds n times GetSlotOffsetAtAnotherChannel().
                        int slotNr = SlotNr_Motor + drvChannel.ChnId * GetSlotOffsetAtAnotherChannel();
                        var motorModuleTypes = GetModuleTypesInSlot(slotNr);
                        // Only the low word of the parsed module ident is compared with the motor
                        // module id; the full ident is then used to load that module's parameter
                        // list.
                        var motorModuleType = motorModuleTypes?.FirstOrDefault(p => DMUtil.LowWord(Extra.ParseHexDecStringToUint(p.Type.ModuleIdent)) == motorModule);
                        if (motorModuleType != null)
                        {
                            List<ParaData> pParams = new List<ParaData>();
                            TcLogic.GetParameterlist(ref pParams, slotNr, Extra.ParseHexDecStringToUint(motorModuleType.Type.ModuleIdent));
                            // The index and subindex of "MotorControlMode" depend on protocol and
                            // channel, so they are resolved rather than fixed.
                            var paraicontid = GetIndexSubIndex(drvTree, TcLogic.ProtocalType, "MotorControlMode", drvChannel.ChnId);
                            var para_slope = LookupCoEDataItem(pParams, paraicontid.Item1, paraicontid.Item2);
                            if (para_slope != null)
                            {
                                // The item's own EnumInfos list is returned as is, so it may be
                                // null if the item holds none; callers check for null.
                                availableModes = para_slope.EnumInfos;
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            return availableModes;
        }

        internal async Task<AsynchronDaldaRelMode> GetConfiguredAsynchronDaldaRelMode(IDriveTree drvTree, WhichValue whichValue)
        {
            try
            {
                // The raw mode number is compared with the enum value, so only a value exactly
                // equal to DaldaRelWithFeedback changes the result.
                var iCtrlMode = await GetConfiguredMotorDaldaRelMode<AsynchronDaldaRelMode>(drvTree, whichValue);
                // Every result other than DaldaRelWithFeedback, including a missing value or an
                // error, is reported as UFControl.
                if (iCtrlMode.HasValue && iCtrlMode.Value == (int)AsynchronDaldaRelMode.DaldaRelWithFeedback)
                    return AsynchronDaldaRelMode.DaldaRelWithFeedback;
            }
            catch
            {
            }
            return AsynchronDaldaRelMode.UFControl;
        }

        internal async Task<SynchronDaldaRelMode> GetConfiguredSynchronDaldaRelMode(IDriveTree drvTree, WhichValue whichValue)
        {
            try
            {
                // As in the asynchronous version, only an exact match with the Sensorless value
                // changes the default.
                var iCtrlMode = await GetConfiguredMotorDaldaRelMode<SynchronDaldaRelMode>(drvTree, whichValue);
                // Every result other than Sensorless, including a missing value or an error, is
                // reported as DaldaRelWithFeedback.
                if (iCtrlMode.HasValue && iCtrlMode.Value == (int)SynchronDaldaRelMode.Sensorless)
                    return SynchronDaldaRelMode.Sensorless;
            }
            catch
            {
            }
            return SynchronDaldaRelMode.DaldaRelWithFeedback;
        }

        /// <summary>
        /// Returns the raw control mode number for the channel's motor module, or null when the
        /// channel, module, slot configuration or parameter is missing or any error occurs.
        /// </summary>
        private async Task<int?> GetConfiguredMotorDaldaRelMode<T>(IDriveTree drvTree, WhichValue whichValue)
        {
            int? nICtrlMode = null;
            try
            {
                if ((drvTree as DMInverterChannelType) is DMInverterChannelType drvChannel)
                {
                    bool isSyn = typeof(T).Equals(typeof(SynchronDaldaRelMode));
                    bool isAsyn = typeof(T).Equals(typeof(AsynchronDaldaRelMode));
                    uint? motorModule = null;
                    if (isSyn) motorModule = ModuleId_Motor_SynRot;
                    else if (isAsyn) motorModule = ModuleId_Motor_AsynRot;
                    if (motorModule.HasValue)
                    {
                        int slotNr = SlotNr_Motor + drvChannel.ChnId * GetSlotOffsetAtAnotherChannel();
                        //get Module Type
                        var moduletype = TcLogic.SlotsManager.IsSlotWithModuleConfigured(slotNr, motorModule.Value);
                        if (moduletype.HasValue && moduletype.Value)
                        {
                            // Unlike the available-mode lookup, this one uses the offline
                            // parameter list rather than the list of one module type.
                            List<ParaData> pParams = TcLogic.GetOfflineParameterlist();
                            var paraicontid = GetIndexSubIndex(drvTree, TcLogic.ProtocalType, "MotorControlMode", drvChannel.ChnId);
                            var para_icontmode = LookupCoEDataItem(pParams, paraicontid.Item1, paraicontid.Item2);
                            if (para_icontmode != null)
                            {
                                // The value is read through the startup list for the requested
                                // WhichValue, so a value already queued there is what gets
                                // reported.
                                var icontmode = await TryGetDoubleFromPara(TcLogic.Startuplist, para_icontmode, whichValue, TcLogic.CurrentCulture);
                                // A found parameter whose value cannot be read as a double gives
                                // 0, not null; readable values are truncated to int, so 8.9
                                // becomes 8.
                                nICtrlMode = icontmode.HasValue ? (int)icontmode.Value : 0;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            // null here means the parameter was never found, which callers turn into their default
            // mode.
            return nICtrlMode;
        }
        #endregion
    }
}
