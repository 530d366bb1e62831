/*
 * Fills in missing feedback parameters, routes report messages, and derives NC axis velocity
 * limits, encoder settings and velocity scaling from the motor, feedback, load and drive data of
 * one drive channel block. UpdateNcAxisDefWrapperMotorProperties is the central path. It picks a
 * branch by motor model kind and builds a motor speed limit from the per-motor helpers, which
 * merge their candidate limits through GetMinNullableDouble. It then writes the limits, the
 * velocity unit and the maximum velocity in NC units into the wrapper.
 * UpdateNcAxisDefWrapperEncDrvNewValue writes encoder and drive values from an axis calculation
 * result as new values and sets their UI visibility. GetNcCncMcVeloScaling reads back the two
 * velocities stored by the motor update, so it only gives a meaningful ratio after that update has
 * run.
 */
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveBase.Helper;
using CalreTra.TcDriveBase.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace CalreTra.TcDriveManagerLib
{

    /// <summary>
    /// Shares one TcLogic instance across all instance methods. Reporting and the encoder update
    /// tolerate a null TcLogic, but GetNcCncMcVeloScaling and TryGetChannelMotorMFiFromDevice call
    /// into it directly and so need it non-null.
    /// </summary>
    public class TcDriveHelperBase
    {
        /// <summary>
        /// Assigned only by the constructor; the private setter keeps derived classes from
        /// replacing it.
        /// </summary>
        protected TwinCATLogic TcLogic { get; private set; }

        /// <summary>
        /// Declared static readonly rather than const, so other assemblies read the value at run
        /// time instead of copying it in when they compile.
        /// </summary>
        public static readonly string DM2CalculationFlag = "DM2Calculation";

        /// <summary>
        /// The argument is stored as given; null is not rejected here.
        /// </summary>
        public TcDriveHelperBase(TwinCATLogic tcLogic)
        {
            this.TcLogic = tcLogic;
        }

        /// <summary>
        /// Adds the three feedback entries Kind, AbsolutePositionInterface and
        /// RelativePositionInterface, but only those not already present by name. Existing entries
        /// keep their value even if it differs from the argument. A null list does nothing.
        /// Example: a list holding only Kind gets the absolute and then the relative interface
        /// entry appended at its end, in that order.
        /// </summary>
        protected static void CompleteFeedbackParameterTypeListFromDevice(
            AbsolutePositionInterfaceType absInterfaceType,
            RelativePositionInterfaceType relInterfaceType,
            KindType eFbKind, 
            List<FeedbackParameterType> dsparas)
        {
            if (dsparas != null)
            {
                // FirstOrDefault takes the first entry with the name, so duplicates already in the
                // list are neither detected nor removed.
                FeedbackParameterType feedbackKind = dsparas.FirstOrDefault(p => p.Name == FeedbackDataNameType.Kind);
                if (feedbackKind == null)
                {
                    feedbackKind = new FeedbackParameterType()
                    {
                        Name = FeedbackDataNameType.Kind,
                        Data = new DataType()
                    };
                    feedbackKind.Data.type = DataTypeType.ENUM;
                    // Enum values are stored as the decimal text of their underlying integer, so a
                    // member with value 1 is stored as "1" with type ENUM.
                    feedbackKind.Data.Value = ((int)eFbKind).ToString();
                    dsparas.Add(feedbackKind);
                }
                FeedbackParameterType feedbackAbsInterfaceType = dsparas.FirstOrDefault(p => p.Name == FeedbackDataNameType.AbsolutePositionInterface);
                if (feedbackAbsInterfaceType == null)
                {
                    feedbackAbsInterfaceType = new FeedbackParameterType()
                    {
                        Name = FeedbackDataNameType.AbsolutePositionInterface,
                        Data = new DataType()
                    };
                    feedbackAbsInterfaceType.Data.type = DataTypeType.ENUM;
                    feedbackAbsInterfaceType.Data.Value = ((int)absInterfaceType).ToString();
                    dsparas.Add(feedbackAbsInterfaceType);
                }
                FeedbackParameterType feedbackRelInterfaceType = dsparas.FirstOrDefault(p => p.Name == FeedbackDataNameType.RelativePositionInterface);
                if (feedbackRelInterfaceType == null)
                {
                    feedbackRelInterfaceType = new FeedbackParameterType()
                    {
                        Name = FeedbackDataNameType.RelativePositionInterface,
                        Data = new DataType()
                    };
                    feedbackRelInterfaceType.Data.type = DataTypeType.ENUM;
                    feedbackRelInterfaceType.Data.Value = ((int)relInterfaceType).ToString();
                    dsparas.Add(feedbackRelInterfaceType);
                }
                
            }
        }

        /// <summary>
        /// Dispatches on severity: Error and Warning go to their own outputs, and every other
        /// value, including the Information default, goes to OutputMessage. The popup message is an
        /// addition to the log entry and carries only the text, not src. Without TcLogic or its
        /// Reporter the call is silently dropped, popup included.
        /// </summary>
        internal void WriteReport(string message, ReportType reportType = ReportType.Information, string src = null, bool includeInPopup = false)
        {
            if (TcLogic != null && TcLogic.Reporter != null)
            {
                if (reportType == ReportType.Error)
                {
                    TcLogic.Reporter.OutputError(message, src);
                }
                else if (reportType == ReportType.Warning)
                {
                    TcLogic.Reporter.OutputWarning(message, src);
                }
                else
                {
                    TcLogic.Reporter.OutputMessage(message, src);
                }

                if (includeInPopup)
                {
                    TcLogic.Reporter.AddPopupMessage(message);
                }
            }
        }
        /// <summary>
        /// Tries base 2 first, then base 10, and returns the first base whose rounded logarithm
        /// reproduces posRev exactly. 4096 gives log2 = 12 and 2^12 = 4096, so (2, 12). 10000 gives
        /// log2 of about 13.29, rounded to 13, and 2^13 = 8192 fails; log10 = 4 then matches, so
        /// (10, 4). 3000 fails both tries (4096 and 1000) and returns false. The ref arguments are
        /// overwritten even on failure and then hold base 10 and the last rounded power.
        /// </summary>
        internal static bool GetPositionResolutionBaseAndPow(long posRev, ref long nBase, ref long nPow)
        {
            //now only support two format, 
            // one like 4096 = 2^12 = 4.096E3 (%e) => 4.096E3 would be read as 4096			
            // second like 10000 = 10^5 = 1.0E4 (%e) => 1.0E4  is 10000
            // (ignore negative pow  like 1000=1/10^3 = 1E-3)
            // first find 2^...  ,then find 10^...

            if (posRev == 1) //1 should be 10^0
            {
                // Without this case log2(1) = 0 and 2^0 = 1 would match in the first pass and
                // report base 2; here 1 is always reported as base 10.
                nBase = 10; nPow = 0;
                return true;
            }

            // nPow is reset here; the loop below replaces it on each pass.
            nBase = 2; nPow = 0; //find when 2^xx
            for (int iwh = 0; iwh < 2; iwh++)
            {
                if (iwh == 1)
                    nBase = 10;  //find when 10^xx
                // Rounding absorbs floating point error in Math.Log, for example a base-10
                // logarithm of 1000 that comes out just below 3 still becomes 3.
                nPow = (long)System.Math.Round(System.Math.Log(posRev, nBase));
                // The exact integer comparison rejects values that are only close to a power, such
                // as 4000 against 2^12 = 4096.
                if ((long)System.Math.Pow(nBase, nPow) == posRev)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the first entry named dataname, appending a new one to the list if none exists,
        /// and guarantees its Data is non-null. The returned object is the list element itself, so
        /// callers change the list entry by changing the result. A null list throws.
        /// </summary>
        protected DSParameterType EnsureDSParameterWithData(List<DSParameterType> dsParameterTypeList, DataNameType dataname)
        {
            DSParameterType DMInfoPara = dsParameterTypeList.FirstOrDefault(d => d.Name == dataname);
            if (DMInfoPara == null)
            {
                DMInfoPara = new DSParameterType();
                DMInfoPara.Name = dataname;
                dsParameterTypeList.Add(DMInfoPara);
            }
            if (DMInfoPara.Data == null)
            {
                DMInfoPara.Data = new ParameterTypeData();
            }
            return DMInfoPara;
        }

        /// <summary>
        /// Maps a type name to a scope data type by exact, case-sensitive string comparison. Any
        /// name not listed, a differently cased name or a null Value falls through to VOID. A null
        /// argument throws.
        /// </summary>
        protected DMScopeWrapperDataType GetDMScopeWrapperDataType(CalreTra.TcBaseData.EntryTypeDataType entryTypeDataType)
        {
            if (entryTypeDataType.Value == "BIT")
                return DMScopeWrapperDataType.BIT;
            if (entryTypeDataType.Value == "SINT")
                return DMScopeWrapperDataType.INT8;
            if (entryTypeDataType.Value == "BYTE")
                return DMScopeWrapperDataType.UINT8;
            if (entryTypeDataType.Value == "INT")
                return DMScopeWrapperDataType.INT16;
            if (entryTypeDataType.Value == "UINT")
                return DMScopeWrapperDataType.UINT16;
            if (entryTypeDataType.Value == "DINT")
                return DMScopeWrapperDataType.INT32;
            if (entryTypeDataType.Value == "UDINT")
                return DMScopeWrapperDataType.UINT32;
            if (entryTypeDataType.Value == "LINT")
                return DMScopeWrapperDataType.INT64;
            if (entryTypeDataType.Value == "ULINT")
                return DMScopeWrapperDataType.UINT64;
            if (entryTypeDataType.Value == "REAL")
                return DMScopeWrapperDataType.REAL32;
            if (entryTypeDataType.Value == "LREAL")
                return DMScopeWrapperDataType.REAL64;

            return DMScopeWrapperDataType.VOID;
        }

        /// <summary>
        /// Starts from the motor's real maximum mechanical speed and lowers it step by step. With a
        /// commutation feedback model, it applies the feedback's maximum continuous speed and the
        /// drive-limited feedback velocity, but only when the feedback kind matches the motor
        /// construction. It then applies the load's maximum application speed and finally the end
        /// of the stepping-current curve. Each step goes through GetMinNullableDouble, so a missing
        /// or non-positive candidate is skipped instead of forcing zero. The result is null when no
        /// candidate is positive.
        /// </summary>
        protected virtual double? GetSyncMotorVLimitInRpmOrMpersForNc(IDriveTree drvTree, SynchronAcMotorModel syncModel, MDDouble umain, DMFeedbackType dmFeedback, InverterChannelTypeBlockLoad load, AngularSpeedUnit angularVeloUnit)
        {
            // The null-conditional chain leaves vmax null when the helper returns no speed, and
            // the later steps then start from nothing.
            double? vmax = DMUtil.GetSynchronAcMotorRealMaxMechnicalSpeed(syncModel)?.ValueInUnit;

            if (dmFeedback != null && dmFeedback.FeedbackDatabaseModel != null)
            {
                var fbModel = dmFeedback.FeedbackDatabaseModel;
                // A null MaxContinousOperationSpeed gives null here, which GetMinNullableDouble
                // ignores.
                double? vMaxFb = fbModel?.MaxContinousOperationSpeed?.ValueInUnit;

                //正旋 带 绝对值 编码器的标准机 无论限制是什么，都应该小于机械最大转速
                if ((
                     (fbModel.Kind == KindType.Item0Rotatory && (syncModel.ConstructType == ConstrTypeType.SyncRot || syncModel.ConstructType == ConstrTypeType.SyncLinActuator))
                     ||
                     (fbModel.Kind == KindType.Item1Linear && syncModel.ConstructType == ConstrTypeType.SyncLin)
                    ))
                {
                    // The match rule: rotary feedback with a rotary synchronous motor or linear
                    // actuator, or linear feedback with a linear synchronous motor; any other
                    // pairing leaves vmax as it was.
                    vmax = GetMinNullableDouble(vmax, vMaxFb);
                }

                // The drive limit is computed from the root drive of the tree, built into a new
                // DriveModule, together with the feedback model.
                var vMaxDrv = DMUtil.GetDriveLimitedFeedbackMaxAllowedVelo(new DriveModule(IDriveTreeHelper.GetRootDMDrive(drvTree).DataBaseModel), fbModel);
                if (vMaxDrv != null)
                {
                    if (vMaxDrv.Unit is AngularSpeedUnit)
                    {
                        // Changing the unit before reading ValueInUnit makes the value come out in
                        // rpm for angular and millimetres per second for linear speeds. This
                        // mutates the unit of the returned object.
                        vMaxDrv.Unit.UnitEnumByUint = (uint)AngularSpeedUnit.AngularSpeedUnitEnum.revolutionsPerMinute;
                    }
                    else if (vMaxDrv.Unit is LinearSpeedUnit)
                    {
                        vMaxDrv.Unit.UnitEnumByUint = (uint)LinearSpeedUnit.LinearSpeedUnitEnum.millimetersPerSecond;
                    }

                    double? vMaxDrvByVdcUdc = vMaxDrv.ValueInUnit;

                    // A null value compares false here, so a missing drive limit is skipped just
                    // like a zero one.
                    if (vMaxDrvByVdcUdc > double.Epsilon)
                    {
                        if ((
                             (fbModel.Kind == KindType.Item0Rotatory && (syncModel.ConstructType == ConstrTypeType.SyncRot || syncModel.ConstructType == ConstrTypeType.SyncLinActuator))
                             ||
                             (fbModel.Kind == KindType.Item1Linear && syncModel.ConstructType == ConstrTypeType.SyncLin)
                            ))
                        {
                            vmax = GetMinNullableDouble(vmax, vMaxDrvByVdcUdc);
                        }
                    }
                }
            }

            // The application speed is converted with ConvertFromSI into rpm for rotary motors and
            // linear actuators, so it is expected in SI units; for example 104.72 rad/s becomes
            // about 1000 rpm. For a linear motor it is passed on unconverted.
            if (load.MaxApplicationSpeed > 0)
            {
                double? maxAppSpeed = (syncModel.ConstructType == ConstrTypeType.SyncRot || syncModel.ConstructType == ConstrTypeType.SyncLinActuator) ? angularVeloUnit.ConvertFromSI(load.MaxApplicationSpeed) : load.MaxApplicationSpeed;
                vmax = GetMinNullableDouble(vmax, maxAppSpeed);
            }


            //vmax tab vmax 与 3 相正旋 机械特性直线交点 应该取交点中较小值
            var i0vmaxiq = SychronMotorCalHelper.CalculateCurrentSpeedCurve_SteppingCurrent(syncModel, umain, 200, true);

            // The speed taken from the stepping-current curve at its maximum index also caps the
            // result, so the returned limit never exceeds that end point of the curve.
            // The curve's speeds are in rad/s for a rotary motor, the limits above in rpm.
            double? vmaxTmp = i0vmaxiq?.Item1?[i0vmaxiq.Item1.max()];
            if (vmaxTmp.HasValue && syncModel.IsRotary)
                vmaxTmp = angularVeloUnit.ConvertFromSI(vmaxTmp.Value);
            // When the curve calculation returns null, the chain gives null and vmax stays
            // unchanged.
            vmax = GetMinNullableDouble(vmax, vmaxTmp);

            return vmax;
        }

        /// <summary>
        /// Returns the smaller of two values, treating null and anything not above double.Epsilon,
        /// negatives included, as absent. Examples: (3000, 2500) gives 2500; (3000, 0) gives 3000;
        /// (null, -5) gives null; (0, 0) gives null. A non-null result is therefore always
        /// positive.
        /// </summary>
        protected double? GetMinNullableDouble(double? dValue1, double? dValue2)
        {
            if (dValue1.HasValue && dValue2.HasValue)
            {
                if (dValue1.Value > double.Epsilon && dValue2.Value > double.Epsilon)
                {
                    return new double?(Math.Min(dValue1.Value, dValue2.Value));
                }
                else if (dValue1.Value > double.Epsilon)
                {
                    return dValue1;
                }
                else if (dValue2.Value > double.Epsilon)
                {
                    return dValue2;
                }
                else
                {
                    return null;
                }
            }
            else if (dValue1 != null && dValue1.HasValue && dValue1.Value > double.Epsilon)
            {
                return dValue1;
            }
            else if (dValue2 != null && dValue2.HasValue && dValue2.Value > double.Epsilon)
            {
                return dValue2;
            }
            return null;
        }

        /// <summary>
        /// Standard mode computes U / (2 * L_phase-phase * I_nominal) / steps per revolution * 60,
        /// all in SI units. For example 48 V, 0.004 H, 2 A and 200 steps give 48 / 0.016 = 3000
        /// steps per second, 3000 / 200 = 15 rev/s, so 900 rpm. In FOC mode, 48 V and a voltage
        /// constant of 30 in the unit used give 48 / 30 * 1000 = 1600 rpm. Any other mode, a null
        /// model or a null voltage returns null. Exceptions from the model are swallowed into null,
        /// but zero inputs give infinity or NaN, since double division does not throw.
        /// </summary>
        protected virtual double? GetRotStepperMotorMaxSpeedInRpm(IDriveTree drvTree, RotaryStepperMotorModel rotStepperMotorModel, StepperControlType controlMode, MDDouble umain)
        {
            try
            {
                if (rotStepperMotorModel != null && umain != null)
                {
                    if (controlMode == StepperControlType.Standard)
                    {
                        double iPhase = rotStepperMotorModel.NominalCurrent.ValueInSI;
                        double phasePhaseInd = rotStepperMotorModel.InductancePh2Ph.ValueInSI;
                        double stepsPerRevo = rotStepperMotorModel.StepsPerRotation;

                        return umain.ValueInSI / (phasePhaseInd * 2 * iPhase) / stepsPerRevo * 60;
                    }
                    else if (controlMode == StepperControlType.FOCwithEnc)
                    {
                        //calculate according to KeMotor
                        VoltageConstantUnit voltageConstantUnitRmsLLpKrpm = new VoltageConstantUnit(VoltageConstantUnit.VoltageConstantUnitEnum.milliVoltPerRpm);

                        // With encoder, the speed is the supply voltage divided by the voltage
                        // constant expressed per krpm, so the quotient is in krpm and is scaled by
                        // 1000 to rpm.
                        return umain.ValueInSI / (voltageConstantUnitRmsLLpKrpm.ConvertFromSI(rotStepperMotorModel.VoltageConstant.ValueInSI)) * 1000;
                    }
                }
            }
            catch
            {
            }
            // Reached by unsupported control modes, null inputs and swallowed exceptions alike.
            return null;
        }

        /// <summary>
        /// Works like the synchronous limit but with fewer steps: the mechanical maximum, the
        /// feedback's maximum continuous speed when the feedback kind matches, and the application
        /// speed. There is no drive-limited step and no curve step. The application speed is
        /// converted to rpm only for a rotary BLDC motor.
        /// </summary>
        protected virtual double? GetBLDCMotorVLimitInRpmOrMpersForNc(BLDCMotorModel bldcModel, MDDouble umain, DMFeedbackType dmFeedback, InverterChannelTypeBlockLoad load, AngularSpeedUnit angularVeloUnit)
        {
            double? mechMaxSpeed = bldcModel.MaxMechanicalSpeed?.ValueInUnit;

            // Calling with null as the first argument normalises the mechanical speed: a zero or
            // negative value becomes null instead of capping later steps at zero.
            double? vmax = GetMinNullableDouble(null, mechMaxSpeed); ;

            if (dmFeedback != null && dmFeedback.FeedbackDatabaseModel != null)
            {
                var fbModel = dmFeedback.FeedbackDatabaseModel;

                if (fbModel.MaxContinousOperationSpeed != null)
                {
                    double? vMaxFb = fbModel.MaxContinousOperationSpeed.ValueInUnit;

                    // A null ValueInUnit compares false, so such a feedback is skipped.
                    if (vMaxFb > double.Epsilon)
                    {
                        //正旋 带 绝对值 编码器的标准机 无论限制是什么，都应该小于机械最大转速
                        if (((fbModel.Kind == KindType.Item0Rotatory && bldcModel.ConstructType == ConstrTypeType.BLDCRot) || (fbModel.Kind == KindType.Item1Linear && bldcModel.ConstructType == ConstrTypeType.BLDCLin))
                            )
                        {
                            vmax = GetMinNullableDouble(vmax, vMaxFb);
                        }
                    }
                }
            }

            if (load.MaxApplicationSpeed > 0)
            {
                double? maxAppSpeed = (bldcModel.ConstructType == ConstrTypeType.BLDCRot) ? angularVeloUnit.ConvertFromSI(load.MaxApplicationSpeed) : load.MaxApplicationSpeed;
                vmax = GetMinNullableDouble(vmax, maxAppSpeed);
            }
            return vmax;
        }

        /// <summary>
        /// Returns the divisor that turns the motor speed limit into NC units per second. It is 60
        /// for rotary motors and linear actuators, turning rpm into revolutions per second. For
        /// linear motors it is 1e-6 when the root drive's order code matches any of the three
        /// patterns, and the pole pair length in SI otherwise. Any other construction returns null,
        /// which leaves the caller's gear factor at 0.
        /// </summary>
        protected virtual double? GetNcPositionUnitConvertFactor(IDriveTree drvTree, SynchronAcMotorModel syncModel)
        {
            double? mPerRpmRes = null;
            if (syncModel.ConstructType == ConstrTypeType.SyncRot || syncModel.ConstructType == ConstrTypeType.SyncLinActuator)
            {
                mPerRpmRes = 60;
            }
            else if (syncModel.ConstructType == ConstrTypeType.SyncLin)
            {
                var drvRoot = IDriveTreeHelper.GetRootDMDrive(drvTree);
                var orderCode = drvRoot.DataBaseType.OrderCode;
                bool prognostic = Regex.IsMatch(orderCode, DriveLogic.AX8xxx) || Regex.IsMatch(orderCode, DriveLogic.AMP8xxx) || Regex.IsMatch(orderCode, DriveLogic.MD8xxx);
                if (prognostic)
                {
                    mPerRpmRes = 1e-6;
                }
                else
                {
                    mPerRpmRes = syncModel.PolePairLength.ValueInSI;
                }
            }
            return mPerRpmRes;
        }

        /// <summary>
        /// Writes encoder and drive values from the axis calculation result into the wrapper as new
        /// values only, old values are left alone. It returns without any change if any argument is
        /// null. It also marks the reference system, offset and soft end items for display,
        /// depending on the motor construction and on whether the reference system leaves the
        /// absolute one.
        /// </summary>
        protected virtual void UpdateNcAxisDefWrapperEncDrvNewValue(NcAxisDefWrapper ncwrapper, InverterChannelTypeBlockLoad load, AxisMainInput axisMainInput, AxisMainResult axisMainRet)
        {
            if (ncwrapper == null || load == null || axisMainInput == null || axisMainRet == null)
            {
                return;
            }

            // With a null TcLogic the unit is not updated but all steps below still run.
            TcLogic?.SetNcAxisDefWrapperNewUnitWithLoad(ncwrapper, load);

            if (axisMainRet.NcPosScaling != null)
            {
                double numerator = axisMainRet.NcPosScaling.Numerator;
                double denominator = axisMainRet.NcPosScaling.Denominator;
                // The quotient and both of its terms are written together so they stay consistent;
                // for example 360 over 4096 stores 0.087890625 as the scale factor.
                ncwrapper.SetParameter(NcAxisDefWrapper.Encoder_EncParam_ScaleFactor, NcAxisDefWrapper.NCWhichValue.NewValue, numerator / denominator);
                ncwrapper.SetParameter(NcAxisDefWrapper.Encoder_EncParam_ScaleFactorNumerator, NcAxisDefWrapper.NCWhichValue.NewValue, numerator);
                ncwrapper.SetParameter(NcAxisDefWrapper.Encoder_EncParam_ScaleFactorDenominator, NcAxisDefWrapper.NCWhichValue.NewValue, denominator);
            }

            INcAxisDefWrapperParaItemGeneric contextItem = null;
            uint oldMaxRefSystem = 0;

            if (ncwrapper.AxisType == NcCncMcAxisType.NC)
            {
                ncwrapper.SetParameter(NcAxisDefWrapper.Encoder_EncParam_MaxCount, NcAxisDefWrapper.NCWhichValue.NewValue, axisMainRet.NcEncMask);
                // For NC axes the soft sync mask gets no new value (null) when the reference
                // system is 1, and the sub mask otherwise.
                contextItem = ncwrapper.SetParameter(NcAxisDefWrapper.Encoder_EncParam_Inc_RefSoftSyncMask, NcAxisDefWrapper.NCWhichValue.NewValue, axisMainRet.NcEncReferenceSystem == 1u ? (ulong?)null : axisMainRet.NcEncSubMask);
                if (contextItem is NcAxisDefWrapperUlongParaItem)
                {
                    // This mirrors the rule above, where a mask is written only for reference
                    // systems other than 1. An existing old mask is taken to mean old reference
                    // system 0, and a missing one to mean 1.
                    oldMaxRefSystem = (contextItem != null && ((NcAxisDefWrapperUlongParaItem)contextItem).OldValue != null) ? 0u : (uint)1;
                }
            }
            else if (ncwrapper.AxisType == NcCncMcAxisType.MC)
            {
                ncwrapper.SetParameter(NcAxisDefWrapper.Encoder_EncParam_MaxCount, NcAxisDefWrapper.NCWhichValue.NewValue, axisMainRet.McEncMask);
                // MC axes write the sub mask unconditionally and read the old reference system
                // straight from the enum item's old value. It stays 0 if there is none.
                contextItem = ncwrapper.SetParameter(NcAxisDefWrapper.Encoder_EncParam_Inc_RefSoftSyncMask, NcAxisDefWrapper.NCWhichValue.NewValue, axisMainRet.NcEncSubMask);
                var item = ncwrapper.Items.FirstOrDefault(p => p.Path == NcAxisDefWrapper.Encoder_EncParam_ReferenceSystem);
                if (item != null && item is NcAxisDefWrapperEnumParaItem)
                {
                    var oldEnumInnerValue = ((NcAxisDefWrapperEnumParaItem)item).OldValue;
                    if (oldEnumInnerValue != null)
                    {
                        oldMaxRefSystem = oldEnumInnerValue.Value.EnumValue;
                    }
                }
            }
            if (contextItem != null && contextItem is NcAxisDefWrapperUlongParaItem)
            {
                // The mask item is shown only when it received a non-null new value, so it is
                // hidden for an NC axis with reference system 1.
                contextItem.IsUIVisible = (((NcAxisDefWrapperUlongParaItem)contextItem).NewValue != null);
            }
            // Without a modulo factor in the result, any earlier new value in the wrapper is left
            // as it was.
            if (axisMainRet.NcEncModuloFactor != null)
            {
                ncwrapper.SetParameter(NcAxisDefWrapper.Encoder_EncParam_ModuloFactor, NcAxisDefWrapper.NCWhichValue.NewValue, axisMainRet.NcEncModuloFactor.Value);
            }

            bool selected = axisMainInput.MotorModel.ConstructType == ConstrTypeType.SyncLinActuator;
            // True only when the old reference system was the absolute one and the new one differs
            // from it.
            bool visible = (axisMainRet.NcEncReferenceSystem != oldMaxRefSystem && oldMaxRefSystem == AxisMainResult.AbsoluteNcEncReferenceSystem);

            // Collects the items that get the shared visibility and selection rule at the end.
            var lstContextItems = new List<INcAxisDefWrapperParaItemGeneric>();
            // A null return from SetParameter is not collected, so such an item gets no visibility
            // change.
            contextItem = ncwrapper.SetParameter(NcAxisDefWrapper.Encoder_EncParam_ReferenceSystem, NcAxisDefWrapper.NCWhichValue.NewValue, axisMainRet.NcEncReferenceSystem);
            if (contextItem != null)
            {
                lstContextItems.Add(contextItem);
            }
            // A missing offset is written as 0.
            contextItem = ncwrapper.SetParameter(NcAxisDefWrapper.Encoder_EncParam_Offset, NcAxisDefWrapper.NCWhichValue.NewValue, axisMainRet.NcEncOffset ?? 0);
            if (contextItem != null)
            {
                lstContextItems.Add(contextItem);
            }

            // The existing enable item's kind decides the value type: bool true or false, or the
            // enum values 0x04 and 0x00. In the bool branch the found item is collected; in the
            // enum branch it is the item SetParameter returns.
            contextItem = ncwrapper.Items.FirstOrDefault(p => p.Path == NcAxisDefWrapper.Encoder_EncParam_SoftEndMinControl_Enable);
            if (contextItem != null)
            {
                if (contextItem is NcAxisDefWrapperBoolParaItem)
                {
                    ncwrapper.SetParameter(NcAxisDefWrapper.Encoder_EncParam_SoftEndMinControl_Enable, NcAxisDefWrapper.NCWhichValue.NewValue, axisMainRet.NcEncSoftEndMinControl != null ? axisMainRet.NcEncSoftEndMinControl.Enable : false);
                }
                else if (contextItem is NcAxisDefWrapperEnumParaItem)
                {
                    var enumInnerValue = (axisMainRet.NcEncSoftEndMinControl != null && axisMainRet.NcEncSoftEndMinControl.Enable) ? (uint)0x04 : (uint)0x00;
                    contextItem = ncwrapper.SetParameter(NcAxisDefWrapper.Encoder_EncParam_SoftEndMinControl_Enable, NcAxisDefWrapper.NCWhichValue.NewValue, enumInnerValue);
                }
                lstContextItems.Add(contextItem);
            }
            // The range is written even when no enable item exists, and is 0 without a soft end
            // control in the result.
            contextItem = ncwrapper.SetParameter(NcAxisDefWrapper.Encoder_EncParam_SoftEndMinControl_Range, NcAxisDefWrapper.NCWhichValue.NewValue, axisMainRet.NcEncSoftEndMinControl != null ? axisMainRet.NcEncSoftEndMinControl.Range : 0);
            if (contextItem != null)
            {
                lstContextItems.Add(contextItem);
            }



            // Same handling as the minimum soft end above, applied to the maximum.
            contextItem = ncwrapper.Items.FirstOrDefault(p => p.Path == NcAxisDefWrapper.Encoder_EncParam_SoftEndMaxControl_Enable);
            if (contextItem != null)
            {
                if (contextItem is NcAxisDefWrapperBoolParaItem)
                {
                    ncwrapper.SetParameter(NcAxisDefWrapper.Encoder_EncParam_SoftEndMaxControl_Enable, NcAxisDefWrapper.NCWhichValue.NewValue, axisMainRet.NcEncSoftEndMaxControl != null ? axisMainRet.NcEncSoftEndMaxControl.Enable : false);
                }
                else if (contextItem is NcAxisDefWrapperEnumParaItem)
                {
                    var enumInnerValue = (axisMainRet.NcEncSoftEndMaxControl != null && axisMainRet.NcEncSoftEndMaxControl.Enable) ? (uint)0x04 : (uint)0x00;
                    contextItem = ncwrapper.SetParameter(NcAxisDefWrapper.Encoder_EncParam_SoftEndMaxControl_Enable, NcAxisDefWrapper.NCWhichValue.NewValue, enumInnerValue);
                }
                lstContextItems.Add(contextItem);
            }
            contextItem = ncwrapper.SetParameter(NcAxisDefWrapper.Encoder_EncParam_SoftEndMaxControl_Range, NcAxisDefWrapper.NCWhichValue.NewValue, axisMainRet.NcEncSoftEndMaxControl != null ? axisMainRet.NcEncSoftEndMaxControl.Range : 0);
            if (contextItem != null)
            {
                lstContextItems.Add(contextItem);
            }

            // Every collected item becomes visible when the motor is a linear actuator or the
            // reference system leaves the absolute one. Only linear actuators are also selected. A
            // rotary motor keeping its reference system leaves the items hidden and unselected.
            foreach (var pAdditParaItem in lstContextItems)
            {
                pAdditParaItem.IsUIVisible = selected || visible;
                pAdditParaItem.IsSelected = selected;
            }



            // Axis types other than NC and MC get no velocity scale, just as they get no encoder
            // masks above.
            if (ncwrapper.AxisType == NcCncMcAxisType.NC)
            {
                ncwrapper.SetParameter(NcAxisDefWrapper.Drive_DrvParam_Analog_VeloScale, NcAxisDefWrapper.NCWhichValue.NewValue, axisMainRet.NcVeloScaling);
            }
            else if (ncwrapper.AxisType == NcCncMcAxisType.MC)
            {
                ncwrapper.SetParameter(NcAxisDefWrapper.Drive_DrvParam_Analog_VeloScale, NcAxisDefWrapper.NCWhichValue.NewValue, axisMainRet.McVeloScaling);
            }
        }
        /// <summary>
        /// Reads the motor, load and commutation feedback of block nBlock and branches in order:
        /// synchronous, asynchronous, rotary BLDC, rotary stepper. It stores the speed limits and
        /// unit, then returns true only if the maximum velocity in NC units, rounded to three
        /// decimals, is positive. A linear BLDC motor, a missing model, a tree that is not an
        /// inverter channel or a bad block index return false; exceptions are swallowed. Values
        /// written to the wrapper before a failure are kept.
        /// </summary>
        protected virtual bool UpdateNcAxisDefWrapperMotorProperties(NcAxisDefWrapper ncwrapper, IDriveTree drvTree, int nBlock, MDDouble umain, double fAccTimeInS = 1.0, double? dRefMotorSpeedInRpmOrMperS = null)
        {
            try
            {
                var drvInv = (DMInverterChannelType)drvTree;
                var blkVal = drvInv.Block[nBlock];
                var motorType = blkVal.Motor;
                var load = blkVal.Load;
                // Only the first feedback used for commutation is taken; none, or a null list,
                // gives null and the speed helpers skip the feedback steps.
                var dmFeedback = blkVal.Feedback != null ? blkVal.Feedback.FirstOrDefault(f => f.FeedbackUse == FeedbackTypeFeedbackUse.Commutation) : null;
                if (motorType != null && motorType.DatabaseType != null && load != null && umain != null)
                {
                    var angularVeloUnit = new AngularSpeedUnit(AngularSpeedUnit.AngularSpeedUnitEnum.revolutionsPerMinute);
                    double nGearFactor = 0;

                    double fFeedConstant = load.FeedConstant;
                    long gearRatioLoadSide = (long)load.GearRatioLoadSide;
                    long gearRatioMotorSide = (long)load.GearRatioMotorSide;
                    DMUtil.CancellingOut(ref gearRatioLoadSide, ref gearRatioMotorSide);

                    var syncModel = motorType.SynchronAcMotorDatabase;
                    var asyncModel = motorType.AsynchronAcMotorDatabase;
                    var bldcModel = motorType.BLDCMotorDatabase;
                    var rotStepperMotorModel = motorType.RotaryStepperMotorDatabase;

                    if (syncModel != null)
                    {
                        var vlimitArray = syncModel.RmsOperationPoints;                        

                        // The option becomes VThermalMax when at least one RMS operating point has
                        // a mains voltage at or below umain, and VmaxComplex otherwise. For
                        // example, points at 400 V and 600 V with umain 480 V give VThermalMax.
                        // The option is written into the load, and the BLDC and stepper branches
                        // read it without setting it.
                        load.SyncMotorVmaxForNcFavoriteOption = (vlimitArray == null || vlimitArray.FirstOrDefault(p => p.RmsUmain?.ValueInSI <= umain.ValueInSI) == null) ? SyncMotorVmaxForNcFavoriteOptionEnum.VmaxComplex : SyncMotorVmaxForNcFavoriteOptionEnum.VThermalMax;
                        ncwrapper.MotorVLimitForNc = GetSyncMotorVLimitInRpmOrMpersForNc(drvTree, syncModel, umain, dmFeedback, load, angularVeloUnit);

                        MDDouble imax = null;
                        MDDouble vMaxThermal = null;

                        // The thermal maximum current and speed come back through the ref
                        // arguments; on failure the thermal limit is cleared to null.
                        if (SychronMotorCalHelper.GetTermalMaxCurrentSpeed(syncModel, umain, ref imax, ref vMaxThermal))
                        {
                            // The thermal corner speed comes in rad/s for a rotary motor; the limits here are in rpm.
                            ncwrapper.MotorVThermalMaxForNc = Math.Round(syncModel.IsRotary ? angularVeloUnit.ConvertFromSI(vMaxThermal.ValueInSI) : vMaxThermal.ValueInUnit, 3);
                        }
                        else
                        {
                            ncwrapper.MotorVThermalMaxForNc = null;
                        }

                        // Both branches start from the same limit. Only non-actuator motors with
                        // the thermal option take the smaller of limit and thermal speed, so 4500
                        // rpm against 3800 rpm thermal gives 3800.
                        double dVLimitTmp = ncwrapper.MotorVLimitForNc ?? 0;
                        if (syncModel.ConstructType == ConstrTypeType.SyncLinActuator)
                        {
                            dVLimitTmp = ncwrapper.MotorVLimitForNc ?? 0;
                        }
                        else
                        {
                            dVLimitTmp = ncwrapper.MotorVLimitForNc ?? 0;
                            if (load.SyncMotorVmaxForNcFavoriteOption == SyncMotorVmaxForNcFavoriteOptionEnum.VThermalMax && ncwrapper.MotorVThermalMaxForNc != null)
                            {
                                dVLimitTmp = Math.Min((double)ncwrapper.MotorVThermalMaxForNc, dVLimitTmp);
                            }
                        }
                        ncwrapper.MotorVmaxForNc = Math.Round(dVLimitTmp, 3);

                        ncwrapper.MotorVeloUnit = (syncModel.ConstructType == ConstrTypeType.SyncRot || syncModel.ConstructType == ConstrTypeType.SyncLinActuator) ? "rpm" : "m/s";

                        double? mPerRpmRes = GetNcPositionUnitConvertFactor(drvTree, syncModel);
                        if (mPerRpmRes != null)
                        {
                            // Example: 3000 rpm, feed constant 10, gear ratio 1:1 and divisor 60
                            // give 3000 * 10 / 60 = 500. A null divisor leaves the factor at 0, so
                            // the method returns false.
                            nGearFactor = dVLimitTmp * fFeedConstant * gearRatioLoadSide / (mPerRpmRes.Value * gearRatioMotorSide);
                        }

                        nGearFactor = Math.Round(nGearFactor, 3);
                        ncwrapper.VmaxInNcUnit = nGearFactor;

                        return nGearFactor > double.Epsilon;
                    }
                    else if (asyncModel != null)
                    {
                        // Unlike the GetMinNullableDouble helpers, Math.Min does not skip a zero
                        // here. A missing mechanical speed stays 0, and the method returns false.
                        double dAsyMechMaxSpeed = (asyncModel.MaxMechanicalSpeed != null) ? asyncModel.MaxMechanicalSpeed.ValueInUnit : 0;

                        if (load.MaxApplicationSpeed > 0)
                        {
                            double maxAppSpeed = (asyncModel.ConstructType == ConstrTypeType.AsyncRot) ? angularVeloUnit.ConvertFromSI(load.MaxApplicationSpeed) : load.MaxApplicationSpeed;
                            dAsyMechMaxSpeed = Math.Min(dAsyMechMaxSpeed, maxAppSpeed);
                        }

                        ncwrapper.MotorVmaxForNc = Math.Round(dAsyMechMaxSpeed, 3);
                        // The asynchronous motor has no separate thermal limit, so the thermal
                        // value simply mirrors the maximum.
                        ncwrapper.MotorVThermalMaxForNc = ncwrapper.MotorVmaxForNc;
                        ncwrapper.MotorVeloUnit = (asyncModel.ConstructType == ConstrTypeType.AsyncRot) ? "rpm" : "m/s";

                        nGearFactor = dAsyMechMaxSpeed * fFeedConstant * gearRatioLoadSide / (60 * gearRatioMotorSide);

                        nGearFactor = Math.Round(nGearFactor, 3);

                        ncwrapper.VmaxInNcUnit = nGearFactor;

                        return nGearFactor > double.Epsilon;
                    }
                    else if (bldcModel != null && bldcModel.ConstructType == ConstrTypeType.BLDCRot)
                    {
                        ncwrapper.MotorVLimitForNc = GetBLDCMotorVLimitInRpmOrMpersForNc(bldcModel, umain, dmFeedback, load, angularVeloUnit);
                        ncwrapper.MotorVThermalMaxForNc = bldcModel.GetMotorVThermalMaxForNcInRpm(umain);

                        // With the thermal option and a thermal speed present, the thermal speed
                        // is used directly rather than the smaller of the two. Otherwise the limit
                        // is used, and a null limit becomes 0.
                        double dMotorVLimitForNc = (load.SyncMotorVmaxForNcFavoriteOption == SyncMotorVmaxForNcFavoriteOptionEnum.VThermalMax && ncwrapper.MotorVThermalMaxForNc != null) ? (double)ncwrapper.MotorVThermalMaxForNc : ncwrapper.MotorVLimitForNc ?? 0;
                        ncwrapper.MotorVmaxForNc = Math.Round(dMotorVLimitForNc, 3);

                        ncwrapper.MotorVeloUnit = "rpm";

                        nGearFactor = dMotorVLimitForNc * fFeedConstant * gearRatioLoadSide / (60 * gearRatioMotorSide);

                        nGearFactor = Math.Round(nGearFactor, 3);

                        ncwrapper.VmaxInNcUnit = nGearFactor;

                        return nGearFactor > double.Epsilon;
                    }
                    else if (rotStepperMotorModel != null)
                    {
                        // A given reference speed becomes the thermal value and caps the
                        // calculated stepper speed. If that calculation returns null, the
                        // reference speed alone is used before the feedback and application speed
                        // caps.
                        if (dRefMotorSpeedInRpmOrMperS != null)
                        {
                            ncwrapper.MotorVThermalMaxForNc = dRefMotorSpeedInRpmOrMperS.Value;

                            double? vMaxRot = GetRotStepperMotorMaxSpeedInRpm(drvTree, rotStepperMotorModel, drvInv.Block[nBlock].Controller.Stepper.ControlMode, umain);
                            double motorVmaxForNc = vMaxRot != null ? Math.Min((double)vMaxRot, (double)dRefMotorSpeedInRpmOrMperS) : (double)dRefMotorSpeedInRpmOrMperS;

                            if (dmFeedback != null && dmFeedback.FeedbackDatabaseModel != null)
                            {
                                var fbModel = dmFeedback.FeedbackDatabaseModel;
                                var fbVmaxInRpm = fbModel.MaxContinousOperationSpeed; //目前只有 增量编码器 会设置该值 里面涉及 index 脉冲的最大转速
                                // The feedback limit must be positive both in SI and in its unit
                                // before it can lower the speed.
                                if (fbVmaxInRpm != null && fbVmaxInRpm.ValueInSI > 0)
                                {
                                    double dFbVmaxInRpm = fbVmaxInRpm.ValueInUnit;
                                    if (dFbVmaxInRpm > double.Epsilon)
                                    {
                                        if (
                                            (fbModel.Kind == KindType.Item0Rotatory && rotStepperMotorModel.ConstructType == ConstrTypeType.StepperRot) ||
                                            (fbModel.Kind == KindType.Item1Linear && rotStepperMotorModel.ConstructType == ConstrTypeType.StepperLin) //增量编码器里面还涉及index脉冲的最大转速限值
                                        )
                                        {
                                            motorVmaxForNc = Math.Min(motorVmaxForNc, dFbVmaxInRpm);
                                        }
                                    }
                                }
                            }

                            if (load.MaxApplicationSpeed > 0)
                            {
                                double maxAppSpeed = (rotStepperMotorModel.ConstructType == ConstrTypeType.StepperRot) ? angularVeloUnit.ConvertFromSI(load.MaxApplicationSpeed) : load.MaxApplicationSpeed;
                                motorVmaxForNc = Math.Min(motorVmaxForNc, maxAppSpeed);
                            }

                            ncwrapper.MotorVmaxForNc = Math.Round(motorVmaxForNc, 3);
                            ncwrapper.MotorVeloUnit = (rotStepperMotorModel.ConstructType == ConstrTypeType.StepperRot) ? "rpm" : "m/s";

                            // Only a rotary stepper gets a factor; any other construction gives 0,
                            // so the method returns false.
                            nGearFactor = (rotStepperMotorModel.ConstructType == ConstrTypeType.StepperRot) ? (motorVmaxForNc * fFeedConstant * gearRatioLoadSide / (60 * gearRatioMotorSide)) : 0;

                            nGearFactor = Math.Round(nGearFactor, 3);

                            // The reference speed goes through the same conversion as the maximum;
                            // for example 600 rpm, feed constant 5 and ratio 1:1 give 600 * 5 / 60
                            // = 50.
                            double? currVeloRef = (
                                rotStepperMotorModel.ConstructType == ConstrTypeType.StepperRot) ?
                                ((double)dRefMotorSpeedInRpmOrMperS) * fFeedConstant * gearRatioLoadSide / (60 * gearRatioMotorSide) :
                                0;
                            currVeloRef = Math.Round(currVeloRef.Value, 3);

                            ncwrapper.VRefInNcUnit = currVeloRef;
                            ncwrapper.VmaxInNcUnit = nGearFactor;

                            return nGearFactor > double.Epsilon;
                        }
                        else
                        {
                            // Without a reference speed, the limit and the thermal value are both
                            // the calculated stepper speed, so the option choice below yields the
                            // same number. A null speed becomes 0 and returns false.
                            double? motorVmaxForNc = GetRotStepperMotorMaxSpeedInRpm(drvTree, rotStepperMotorModel, drvInv.Block[nBlock].Controller.Stepper.ControlMode, umain);
                            ncwrapper.MotorVLimitForNc = ncwrapper.MotorVThermalMaxForNc = motorVmaxForNc;

                            double dMotorVLimitForNc = (load.SyncMotorVmaxForNcFavoriteOption == SyncMotorVmaxForNcFavoriteOptionEnum.VThermalMax && ncwrapper.MotorVThermalMaxForNc != null) ? (double)ncwrapper.MotorVThermalMaxForNc : ncwrapper.MotorVLimitForNc ?? 0;
                            ncwrapper.MotorVmaxForNc = Math.Round(dMotorVLimitForNc, 3);
                            ncwrapper.MotorVeloUnit = "rpm";
                            nGearFactor = dMotorVLimitForNc * fFeedConstant * gearRatioLoadSide / (60 * gearRatioMotorSide);
                            nGearFactor = Math.Round(nGearFactor, 3);
                            ncwrapper.VmaxInNcUnit = nGearFactor;
                            return nGearFactor > double.Epsilon;
                        }
                    }
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>Position resolution types: rotary resolutions are powers of 2, linear ones powers of 10.</summary>
        public const int PositionResolutionTypRot = 2;
        /// <summary>
        /// These equal the two bases GetPositionResolutionBaseAndPow tries, 2 first and then 10.
        /// </summary>
        public const int PositionResolutionTypLin = 10;

        /// <summary>
        /// Velocity scaling of the linked NC axis: NC velocity units per motor velocity unit (the
        /// axis' maximum velocity over the motor's) and the NC unit; null without an NC axis.
        /// </summary>
        public Tuple<double, string> GetNcCncMcVeloScaling(IDriveTree drvTree)
        {
            NcAxisDefWrapper ncAxis = TcLogic.GetNcAxisDefWrapper(drvTree);
            // A missing axis or a motor maximum not above double.Epsilon returns null, which also
            // rules out dividing by zero.
            if (ncAxis == null || ncAxis.MotorVmaxForNc <= double.Epsilon)
                return null;
            // Example: 500 NC units against a 3000 rpm motor maximum give a scale of about 0.1667
            // per rpm.
            return new Tuple<double, string>(ncAxis.VmaxInNcUnit / ncAxis.MotorVmaxForNc, ncAxis.CurrentUnit);
        }

        /// <summary>
        /// The torque over current curve (IOverI0 table) of the motor read from the drive, and
        /// whether the drive interpolates between its points (a table of more than two points).
        /// </summary>
        public async System.Threading.Tasks.Task<Tuple<DSParameterType, bool>> TryGetChannelMotorMFiFromDevice(IDriveTree drvTree, int nBlock, List<ParaData> _parameters, WhichValue whichValue)
        {
            DMMotorType motor = await TcLogic.TryGetChannelMotorFromDevice(drvTree, nBlock, _parameters, whichValue);
            // Only IOverI0 entries with a table of at least two rows qualify, and the first such
            // entry is used.
            DSParameterType mfi = motor?.DatabaseParameters?.FirstOrDefault(p => p.Name == DataNameType.IOverI0 && p.DataTable != null && p.DataTable.Length >= 2);
            // The flag tests the item count of the first table row and is false when no entry
            // qualifies.
            return new Tuple<DSParameterType, bool>(mfi, mfi != null && mfi.DataTable[0].item.Length > 2);
        }
    }
}
