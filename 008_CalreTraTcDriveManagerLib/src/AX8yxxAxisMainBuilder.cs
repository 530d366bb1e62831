/*
 * Checks an axis description for a supported mix of motor type, second feedback and modulo
 * setting, then works out the drive and NC scaling values for that axis. Verify runs the input
 * through ordered checks and stops at the first failure with an error id. GetResult should only
 * get input that passed, because it and its helpers use the load, the default resolutions and the
 * unit table without checks of their own. GetResult picks a motor-less default, the sync-motor
 * case dispatcher or, for async motors, the rotary one-encoder routine. All helpers fill one
 * shared result object in turn, and later steps overwrite or edit in place what earlier ones set,
 * so their call order matters.
 */
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcBaseData;
using CalreTra.TcDriveBase;
using System;
using System.Collections.Generic;
using System.Linq;




namespace CalreTra.TcDriveManagerLib
{
    internal partial class AX8yxxAxisMainBuilder
    {
        /// <summary>
        /// Returns at the first failed rule with ErrId set, in this order: the input itself, the
        /// motor-less shortcut, then the required load, the default resolutions and the enum
        /// tables, then the motor and feedback combinations. A motor-less input is valid as soon as
        /// DefaultRotaryPosReso exists. That matches the motor-less branch of GetResult, which
        /// starts from a clone of that resolution.
        /// </summary>
        public static AxisMainVerifyResult Verify(AX8yxxAxisMainInput input)
        {
            AxisMainVerifyResult ret = new AxisMainVerifyResult();

            if (input == null)
            {
                ret.IsValid = false;
                ret.ErrId = AxisMainVerifyResult.Err_InputIsNull;
                return ret;
            }

            // With no motor model only the default rotary resolution is required. The load, the
            // linear default and the enum tables are not checked on this path.
            if (input.MotorModel == null)
            {
                if (input.DefaultRotaryPosReso == null)
                {
                    ret.IsValid = false;
                    ret.ErrId = AxisMainVerifyResult.Err_DefaultRotPosResoIsNull;
                    return ret;
                }
                ret.IsValid = true;
                return ret;
            }

            // From here on a motor model exists. The load, both default resolutions and both
            // non-empty enum tables become mandatory, because the result routines use them without
            // null checks.
            if (input.Load == null)
            {
                ret.IsValid = false;
                ret.ErrId = AxisMainVerifyResult.Err_LoadIsNull;
                return ret;
            }

            if (input.DefaultRotaryPosReso == null)
            {
                ret.IsValid = false;
                ret.ErrId = AxisMainVerifyResult.Err_DefaultRotPosResoIsNull;
                return ret;
            }

            if (input.DefaultLinearPosReso == null)
            {
                ret.IsValid = false;
                ret.ErrId = AxisMainVerifyResult.Err_DefaultLinPosResoIsNull;
                return ret;
            }

            // An empty table is rejected just like a null one, so both enum-info lists hold at
            // least one entry before GetNcPosEnumValue and GetNcPosPerSecondEnumValue are called.
            if (input.NcPosEnumInfos == null || input.NcPosEnumInfos.Count == 0)
            {
                ret.IsValid = false;
                ret.ErrId = AxisMainVerifyResult.Err_NcPosEnumInfosIsNull;
                return ret;
            }

            if (input.NcPosPerSecondEnumInfos == null || input.NcPosPerSecondEnumInfos.Count == 0)
            {
                ret.IsValid = false;
                ret.ErrId = AxisMainVerifyResult.Err_NcPosPerSecondEnumInfosIsNull;
                return ret;
            }

            // A linear motor paired with a rotary second feedback is refused before any other
            // motor rule. The rule applies only when both the feedback entry and its model are
            // present. SetResultForSyncMotor has no branch for a linear sync motor with a rotary
            // second feedback.
            if (!input.MotorModel.IsRotary && input.DMFeedback2 != null && input.FeedbackModel2 != null && input.FeedbackModel2.Kind == KindType.Item0Rotatory)
            {
                //当前并未支持的组合：TcDMLinear + TC_ROT_FEEDBACK
                ret.ErrId = AxisMainVerifyResult.Err_LinSynWithRotFb2NotSupported;
                ret.IsValid = false;
                return ret;
            }

            // Every resolution dictionary used below is filtered from this list, so an empty list
            // would leave nothing to choose from.
            if (input.SupportedDrvPosResos == null || input.SupportedDrvPosResos.Count == 0)
            {
                //因为已经是在 Ax8yxx这个代码中，所以，实不会出现该问题。该检查是一个防御式编程。
                ret.ErrId = AxisMainVerifyResult.Err_DrvHasNoSupportedPosResos;
                ret.IsValid = false;
                return ret;
            }

            //异步电机，只支持旋转电机场景。
            if (input.AsyncMotorModel != null)
            {
                // An asynchronous motor ends validation here. A rotary one is accepted with no
                // checks on feedback or modulo, and a linear one is refused, so the sync-motor
                // rules below never apply to it.
                if (input.AsyncMotorModel.IsRotary)
                {
                    ret.IsValid = true;
                    return ret;
                }
                else
                {
                    ret.ErrId = AxisMainVerifyResult.Err_LinASyncMotorNotSupported;
                    ret.IsValid = false;
                    return ret;
                }
            }

            // Only a sync motor gets the detailed checks. With neither a sync nor an async model
            // set, control falls through to the final return with IsValid untouched.
            if (input.SyncMotorModel != null)
            {
                // The rotary/linear split here uses MotorModel.IsRotary, while
                // SetResultForSyncMotor splits on SyncMotorModel.IsRotary.
                if (input.MotorModel.IsRotary)
                {
                    // Modulo counts as active when DrvModulo exists and its storage mode is
                    // anything other than Disabled. The same test recurs in every branch and
                    // result routine in this file.
                    if (input.SyncMotorModel.ConstructType == ConstrTypeType.SyncLin)
                    {
                        // 同步直线驱动器，不支持模零。这已经是一个系统不允许的约束。
                        if (input.DrvModulo != null && input.DrvModulo.ModuloDataStorage != DriveModuloDataStorageMode.Disabled)
                        {
                            ret.IsValid = false;
                            ret.ErrId = AxisMainVerifyResult.Err_ModuloIsNotSupportedForSyncLinActor;
                            return ret;
                        }
                    }

                    //旋转电机，1个编码器，2个编码器在线，2个编码器离线，3种场景，均需要校验。
                    var drvRotPosResoDic = AX8000TcHelper.GetExpectedPosResosDic(input.SupportedDrvPosResos, TcDriveHelperBase.PositionResolutionTypRot);
                    // GetExpectedPosResosDic filters SupportedDrvPosResos by the rotary type. A
                    // null result is treated as the drive offering no rotary resolution at all.
                    if (drvRotPosResoDic == null)
                    {
                        ret.ErrId = AxisMainVerifyResult.Err_DrvHasNoRotPosResos;
                        ret.IsValid = false;
                        return ret;
                    }

                    // Without both a second feedback entry and its model, the one-encoder case
                    // needs nothing further.
                    if (input.DMFeedback2 == null || input.FeedbackModel2 == null)
                    {
                        ret.IsValid = true;
                        return ret;
                    }

                    // With the second encoder in the controller, modulo is forbidden for either
                    // feedback kind. A rotary feedback then passes. A linear one also needs linear
                    // drive resolutions and a load that validates as linear. A kind that is
                    // neither leaves IsValid as it was.
                    if (input.DMFeedback2.UsedInController)
                    {
                        if (input.FeedbackModel2.Kind == KindType.Item0Rotatory)
                        {
                            if (input.DrvModulo != null && input.DrvModulo.ModuloDataStorage != DriveModuloDataStorageMode.Disabled)
                            {
                                ret.IsValid = false;
                                ret.ErrId = AxisMainVerifyResult.Err_ModuloIsButNotSupported;
                                return ret;
                            }
                            ret.IsValid = true;
                        }
                        if (input.FeedbackModel2.Kind == KindType.Item1Linear)
                        {
                            if (input.DrvModulo != null && input.DrvModulo.ModuloDataStorage != DriveModuloDataStorageMode.Disabled)
                            {
                                ret.IsValid = false;
                                ret.ErrId = AxisMainVerifyResult.Err_ModuloIsButNotSupported;
                                return ret;
                            }
                            //旋转驱动器，线性反馈，旋转驱动器仅支持线性位置分辨率。将线性用到旋转设备上。
                            //检查分别率的目的：线性轴需要转换到角度的分别率。使用线性位置分别率。
                            var drvLinPosResoDic2 = AX8000TcHelper.GetExpectedPosResosDic(input.SupportedDrvPosResos, TcDriveHelperBase.PositionResolutionTypLin);
                            // GetLinReasonablePosResos in the result path filters this same linear
                            // list, so a combination with no linear entries is stopped here.
                            if (drvLinPosResoDic2 == null)
                            {
                                ret.IsValid = false;
                                //用这个错误是非常勉强的。
                                ret.ErrId = AxisMainVerifyResult.Err_DrvHasNoLinPosResos;
                                return ret;
                            }

                            // ErrId is passed by reference, so on failure ValidateLoadForLinear
                            // writes its own error code straight into ret while IsValid takes the
                            // returned flag.
                            ret.IsValid = ValidateLoadForLinear(input, ref ret.ErrId);
                        }
                    }
                    else
                    {
                        //这里没有固有的约束
                        ret.IsValid = true;
                    }
                }
                else
                {
                    //同步直线电机，编码器在线，整个同步都是直线的。
                    var drvLinPosResoDic = AX8000TcHelper.GetExpectedPosResosDic(input.SupportedDrvPosResos, TcDriveHelperBase.PositionResolutionTypLin);
                    // A linear sync motor always needs linear drive resolutions, must have modulo
                    // off, and needs a load that validates as linear, checked in that order.
                    if (drvLinPosResoDic == null)
                    {
                        ret.IsValid = false;
                        ret.ErrId = AxisMainVerifyResult.Err_DrvHasNoLinPosResos;
                        return ret;
                    }

                    if (input.DrvModulo != null && input.DrvModulo.ModuloDataStorage != DriveModuloDataStorageMode.Disabled)
                    {
                        //线性电机，反馈也是线性的，可以直接传递。不能管用模零。
                        ret.IsValid = false;
                        ret.ErrId = AxisMainVerifyResult.Err_ModuloIsNotSupportedForLinearMotor;
                        return ret;
                    }

                    ret.IsValid = ValidateLoadForLinear(input, ref ret.ErrId);
                }
            }

            // Reached by the sync-motor branches that did not return early, or when neither a sync
            // nor an async model is set.
            return ret;
        }

        /// <summary>
        /// Checks that the load can be expressed in a linear unit: linear-only motion, a non-empty
        /// unit table, an entry for the chosen FeedConstantUnit, and a positive feed constant. The
        /// entry matters because SetResultForSyncMotor indexes FeedConstantUnitValueDic with
        /// FeedConstantUnit, and a missing key would throw KeyNotFoundException. errId is only
        /// written on failure.
        /// </summary>
        private static bool ValidateLoadForLinear(AX8yxxAxisMainInput input, ref long errId)
        {

            if (!input.Load.IsOnlyLinearMoveAllowed)
            {
                errId = AxisMainVerifyResult.Err_LoadFeedConstantShouldBeInLinUnit;
                return false;
            }

            if (input.Load.FeedConstantUnitValueDic == null || input.Load.FeedConstantUnitValueDic.Count == 0)
            {
                errId = AxisMainVerifyResult.Err_LinUnitValueDicIsEmpty;
                return false;
            }

            if (!input.Load.FeedConstantUnitValueDic.ContainsKey(input.Load.FeedConstantUnit))
            {
                errId = AxisMainVerifyResult.Err_LoadFeedConstantUnitNotSupported;
                return false;
            }

            // double.Epsilon is the smallest positive double, so this rejects zero and every
            // negative value, while an ordinary positive value such as 0.001 passes.
            if (input.Load.FeedConstant <= double.Epsilon)
            {
                errId = AxisMainVerifyResult.Err_LoadFeedConstantLessOrIsZero;
                return false;
            }

            return true;
        }


        /*注意：该函数会修改原始数据。在下一个步骤的计算中，我们只需要计算后的值，所以此处直接修改。*/
        static private void EnsureUint32(ref ulong veloNum, ref ulong veloDivisor)
        {
            //注意：这一步是确保值尽可能不超过32位；
            DMUtil.CancellingOut(ref veloNum, ref veloDivisor);
            // Log base 2 exceeds 32 only for values above 2^32, so exactly 2^32 is left alone. A
            // zero argument gives negative infinity and never triggers scaling.
            double logVeloNum = System.Math.Log(veloNum, 2);
            double logVeloDivisor = System.Math.Log(veloDivisor, 2);
            
            //获得第几位是log，不要+1。
            if(logVeloNum > 32 || logVeloDivisor>32)
            {
                // Both terms are divided by the same divisor, so their ratio is kept apart from
                // integer truncation. Example: 2^40 over 2^20 gives maxValue 2^40. Its low 32 bits
                // are zero, so tm is 0 and the divisor is max(2, 256) = 256, turning the pair into
                // 2^32 and 4096.
                ulong maxValue = (veloNum >= veloDivisor) ? veloNum : veloDivisor;

                // tm is 1 whenever the low 32 bits of maxValue are not all zero. The extra one on
                // the divisor brings the scaled maxValue to 2^32 or below. Example: 2^40 + 5 gives
                // 256 + 1 = 257. Max keeps the divisor at least 2.
                long tm = ((maxValue >> 0) & 0xFFFFFFFF) > 0 ? 1 : 0;
                //+1是向上取整，就是说即使32位能够正好满足计算，也需要扩大一位，目的是避免后面取整引起的精度损失。
                ulong divisor = System.Math.Max(2, (maxValue >> 32) + (ulong)tm);

                veloNum = veloNum / divisor;
                veloDivisor = veloDivisor / divisor;
            }
        }

        /// <summary>
        /// Builds the whole result from the input. NcEncModuloFactor starts at 360 and is replaced
        /// only where modulo is active. A motor-less input gets rotary defaults. An input with a
        /// motor goes to SetResultForSyncMotor or, when only an async model exists, to the rotary
        /// one-encoder routine. The catch rethrows, so any exception reaches the caller with its
        /// original stack.
        /// </summary>
        public static AX8yxxAxisMainResult GetResult(AX8yxxAxisMainInput input)
        {
            AX8yxxAxisMainResult ret = null;
            try
            {
                ret = new AX8yxxAxisMainResult();

                ret.NcEncModuloFactor = 360;//这个参数对Privalix AX8000是一个固有参数。

                // Motor-less path: feedback 1 starts from a clone of the default rotary resolution
                // and a newly constructed GearRatio.
                if (input.MotorModel==null)
                {
                    //没有设置轴的功能
                    ret.DrvPosResoFb1 = input.DefaultRotaryPosReso.Clone();
                    ret.DrvGearRatioFb1 = new GearRatio();
                    ret.DrvVeloFactor = new ScalingFactor();
                    // The velocity factor is 600000 × resolution denominator × Rm over resolution
                    // numerator × Rg. Example: resolution 1048576/1 with Rm = Rg = 1 gives 600000
                    // over 1048576. Both are below 2^32, so EnsureUint32 does not scale them after
                    // CancellingOut.
                    ulong veloNum = 600000 * (ulong)ret.DrvPosResoFb1.Denominator * (ulong)ret.DrvGearRatioFb1.Rm;
                    ulong veloDivisor = (ulong)ret.DrvPosResoFb1.Numerator * (ulong)ret.DrvGearRatioFb1.Rg;

                    EnsureUint32(ref veloNum, ref veloDivisor);

                    ret.DrvVeloFactor.Numerator = veloNum;
                    ret.DrvVeloFactor.Denominator = veloDivisor;

                    //设置速度比例系数步骤：2，设置加速度系数
                    ret.DrvAccelFactor = new ScalingFactor() { Numerator = 360, Denominator = 600000 };



                    //设置速度比例系数步骤：3，设置jerk加加速度系数
                    if (input.IsDrvJerkFactorNewCal)
                    {
                        // IsDrvJerkFactorNewCal picks one of two fixed jerk factors, 1/100 or
                        // 360/60e6. The same choice is repeated in every rotary path.
                        ret.DrvJerkFactor = new ScalingFactor() { Numerator = 1, Denominator = 100 };
                    }
                    else
                    {
                        ret.DrvJerkFactor = new ScalingFactor() { Numerator = 360, Denominator = 60e6 };
                    }

                    // GetRotDrvFollowingErr receives ret only after its resolution, gear ratio and
                    // factor fields are filled.
                    ret.DrvFollowingErr = GetRotDrvFollowingErr(input, ret);

                    ret.DrvScalingIndex = new ScalingIndex();

                    long posReso1 = 0, orgPosReso1 = 0;
                    // The resolution numerator is split into posReso1 and orgPosReso1, and that
                    // pair is the key for both enum lookups below.
                    TcDriveHelperBase.GetPositionResolutionBaseAndPow((long)ret.DrvPosResoFb1.Numerator, ref posReso1, ref orgPosReso1);


                    ret.DrvScalingIndex.NcPosScalingIndex = input.GetNcPosEnumValue(posReso1, orgPosReso1);
                    // Rotary paths set every scaling index except the two position ones to 0. The
                    // linear one-encoder routine sets them to 1 instead.
                    ret.DrvScalingIndex.NcVeloScalingIndex = 0;
                    ret.DrvScalingIndex.AccelScalingIndex = 0;
                    ret.DrvScalingIndex.JerkScalingIndex = 0;
                    ret.DrvScalingIndex.TorqueForceScalingIndex = 0;
                    ret.DrvScalingIndex.NcPosPerSecondScalingIndex = input.GetNcPosPerSecondEnumValue(posReso1, orgPosReso1);                   
                    ret.DrvScalingIndex.NcVeloPerSecondScalingIndex = 0;
                    ret.DrvScalingIndex.VeloNativeScalingIndex = 0;
                    ret.DrvScalingIndex.VeloProportinalGainScalingIndex = 0;
                    ret.DrvScalingIndex.SpringRateGainScalingIndex = 0;
                    ret.DrvScalingIndex.InertiaMassScalingIndex = 0;

                    // Feedback 2 gets a default gear ratio and its own clone of the default rotary
                    // resolution, separate from feedback 1's clone.
                    ret.DrvGearRatioFb2 = new GearRatio();
                    ret.DrvPosResoFb2 = input.DefaultRotaryPosReso.Clone();
                }
                else
                {
                    // If MotorModel is set but neither a sync nor an async model is, nothing
                    // beyond NcEncModuloFactor is filled in.
                    if (input.SyncMotorModel!=null)
                    {
                        SetResultForSyncMotor(input, ret);
                    }else if (input.AsyncMotorModel!=null)
                    {
                        SetResultAsCase1_RotMotorNoFd2(input,ret);
                    }

                }
            }catch (Exception)
            {
                throw;
            }

            return ret;
        }



        /// <summary>
        /// Picks a numbered case from whether the sync motor is rotary and whether a second
        /// feedback exists and of which kind. It fills ret, usually by running a one-encoder
        /// routine first and then overriding feedback-2 fields. Branches are tested in order, and a
        /// linear motor with a rotary second feedback matches none. Later branches can use
        /// DMFeedback2 because they are only reached when the no-feedback test for the same
        /// IsRotary value failed while FeedbackModel2 is non-null.
        /// </summary>
        static private void SetResultForSyncMotor(AX8yxxAxisMainInput input,AX8yxxAxisMainResult ret)
        {
            if ((input.SyncMotorModel.IsRotary && (input.DMFeedback2 == null || input.FeedbackModel2 == null)))
            {
                /*情形1：
                    3.1.1	Syn	            Rot	                 无         
                     */
                SetResultAsCase1_RotMotorNoFd2(input, ret);

                // Case 1 gives feedback 2 a fresh clone of the default rotary resolution,
                // replacing the one the routine set. It also adds the default gear ratio that the
                // routine does not set.
                ret.DrvGearRatioFb2 = new GearRatio();
                ret.DrvPosResoFb2 = input.DefaultRotaryPosReso.Clone();
            }
            else if ((!input.SyncMotorModel.IsRotary && (input.DMFeedback2 == null || input.FeedbackModel2 == null)))
            {
                /*情形2：
                    Syn	            Lin	                 无         
                     */
                SetResultAsCase2_LinMotorNoFb2(input, ret);

                // Case 2 also gives feedback 2 a rotary default and gear ratio, replacing the
                // rotary default SetResultAsCase2_LinMotorNoFb2 already assigned.
                ret.DrvGearRatioFb2 = new GearRatio();
                ret.DrvPosResoFb2 = input.DefaultRotaryPosReso.Clone();
            }
            else if ((input.SyncMotorModel.IsRotary && input.FeedbackModel2 != null && input.FeedbackModel2.Kind == KindType.Item0Rotatory))
            {
                /*情形3：
                    3.1.4	Syn	            Rot	                Rot	                1
                    3.1.5	Syn	            Rot	                Rot	                2
                 */
                if ((input.DMFeedback2.UsedInController))
                {
                    //预计不会有什么特殊情况
                    if ((input.DMFeedback2.HasWeight))
                    {
                        /*情形3.1：
                            3.1.4	Syn	            Rot	                Rot	                1                
                        */
                        ret.DrvGearRatioFb1 = new GearRatio();
                        // Weighted case: feedback 1's gear ratio comes straight from the load,
                        // motor side to Rm and load side to Rg, without cancelling. Both feedbacks
                        // then share one resolution chosen from GetRotReasonablePosResos.
                        ret.DrvGearRatioFb1.Rm = input.Load.GearRatioMotorSide;
                        ret.DrvGearRatioFb1.Rg = input.Load.GearRatioLoadSide;

                        //情形8：判断编码器是否有权重
                        //1）	编码器无权重，则用驱动器分辨率；
                        //2）	编码器有权重，则需计算，若匹配，使用最小分辨率，作为编码器的分辨率；否则使用最小分辨率；

                        //1、取能使用的分辨率列表。
                        ret.DrvPossiblePosResos = GetRotReasonablePosResos(input);
                        ret.DrvPosResoFb1 = new ScalingFactor();
                        ret.DrvPosResoFb2 = new ScalingFactor();
                        ret.DrvGearRatioFb2 = new GearRatio();

                        // Keys.Max below throws InvalidOperationException on an empty candidate
                        // dictionary. With modulo active, both feedbacks take the largest
                        // candidate. Otherwise they take the current feedback-2 value if it is an
                        // expected rotary one, else the default, each capped at that maximum.
                        // Example: with candidates up to 2^24, a current value of 2^26 gives 2^24,
                        // while 2^20 stays 2^20.
                        bool isModuloEnabled = input.DrvModulo != null && input.DrvModulo.ModuloDataStorage != DriveModuloDataStorageMode.Disabled;

                        //2、取最大值
                        double maxPosReso = ret.DrvPossiblePosResos.Keys.Max();

                        if (isModuloEnabled)
                        {
                            //max
                            ret.DrvPosResoFb1.Numerator = ret.DrvPosResoFb2.Numerator = maxPosReso;
                        }
                        else //在编码器两个端口下，我们取相同分辨率
                        {
                            //AX8000是处理成功的，TwinCAT中也识别到了AX8000的初值
                            if (input.CurPosResoFb2 != null)
                            {
                                //check curPosResoFb2值是否合法，如果不合法，则选取默认旋转分辨率
                                //20211008增加校验是否是旋转型分辨率。
                                if(AX8000TcHelper.IsPositionResolutionExpected((long)input.CurPosResoFb2.Numerator, TcDriveHelperBase.PositionResolutionTypRot))
                                {
                                    ret.DrvPosResoFb1.Numerator = ret.DrvPosResoFb2.Numerator = System.Math.Min(input.CurPosResoFb2.Numerator, maxPosReso);
                                }
                                else
                                {
                                    ret.DrvPosResoFb1.Numerator = ret.DrvPosResoFb2.Numerator = System.Math.Min(input.DefaultRotaryPosReso.Numerator, maxPosReso);
                                }
                            }
                            else
                            {
                                ret.DrvPosResoFb1.Numerator = ret.DrvPosResoFb2.Numerator = System.Math.Min(input.DefaultRotaryPosReso.Numerator, maxPosReso);
                            }
                        }
                        ret.DrvVeloFactor = new ScalingFactor();
                        // Same velocity formula as the one-encoder routine, but Rm and Rg here are
                        // the load's raw gear sides. Example: resolution numerator 1048576,
                        // denominator 1, Rm 3 and Rg 1 give 1800000 over 1048576 before
                        // CancellingOut and EnsureUint32.
                        ulong veloNum = 600000 * (ulong)ret.DrvPosResoFb1.Denominator * (ulong)ret.DrvGearRatioFb1.Rm;
                        ulong veloDivisor = (ulong)ret.DrvPosResoFb1.Numerator * (ulong)ret.DrvGearRatioFb1.Rg;
                        EnsureUint32(ref veloNum, ref veloDivisor);
                        ret.DrvVeloFactor.Numerator = veloNum;
                        ret.DrvVeloFactor.Denominator = veloDivisor;

                        //设置速度比例系数步骤：2，设置加速度系数
                        ret.DrvAccelFactor = new ScalingFactor() { Numerator = 360, Denominator = 600000 };

                        //设置速度比例系数步骤：3，设置jerk加加速度系数
                        if (input.IsDrvJerkFactorNewCal)
                        {
                            ret.DrvJerkFactor = new ScalingFactor() { Numerator = 1, Denominator = 100 };
                        }
                        else
                        {
                            ret.DrvJerkFactor = new ScalingFactor() { Numerator = 360, Denominator = 60e6 };
                        }

                        ret.DrvFollowingErr = GetRotDrvFollowingErr(input, ret);

                        ret.DrvScalingIndex = new ScalingIndex();

                        long posReso = 0, orgPosReso = 0;
                        TcDriveHelperBase.GetPositionResolutionBaseAndPow((long)ret.DrvPosResoFb1.Numerator, ref posReso, ref orgPosReso);

                        ret.DrvScalingIndex.NcPosScalingIndex = input.GetNcPosEnumValue(posReso, orgPosReso);
                        ret.DrvScalingIndex.NcVeloScalingIndex = 0;
                        ret.DrvScalingIndex.AccelScalingIndex = 0;
                        ret.DrvScalingIndex.JerkScalingIndex = 0;
                        ret.DrvScalingIndex.TorqueForceScalingIndex = 0;
                        ret.DrvScalingIndex.NcPosPerSecondScalingIndex = input.GetNcPosPerSecondEnumValue(posReso, orgPosReso);
                        ret.DrvScalingIndex.NcVeloPerSecondScalingIndex = 0;
                        ret.DrvScalingIndex.VeloNativeScalingIndex = 0;
                        ret.DrvScalingIndex.VeloProportinalGainScalingIndex = 0;
                        ret.DrvScalingIndex.SpringRateGainScalingIndex = 0;
                        ret.DrvScalingIndex.InertiaMassScalingIndex = 0;

                        double feedConstant = input.Load.FeedConstant;

                        long gearRatioLoadSide = input.Load.GearRatioLoadSide, gearRatioMotorSide = input.Load.GearRatioMotorSide;
                        DMUtil.CancellingOut(ref gearRatioLoadSide, ref gearRatioMotorSide);

                        // Here NcPosScaling is the feed constant over the feedback-1 resolution
                        // numerator. Example: feed constant 360 and numerator 1048576 give
                        // 360/1048576.
                        double ncPosNumeratorFactor = feedConstant;
                        double ncPosDenominatorFactor = ret.DrvPosResoFb1.Numerator;

                        ret.NcPosScaling = new ScalingFactor() { Numerator = ncPosNumeratorFactor, Denominator = ncPosDenominatorFactor };



                        // With modulo, both masks are ModuloValue − 1, so 1048576 gives 0xFFFFF.
                        // Without modulo, NcEncMask is the full 32-bit mask and McEncMask is
                        // int.MaxValue.
                        ulong ncEncMask = (isModuloEnabled) ? (ulong)input.DrvModulo.ModuloValue - 1 : 0xFFFFFFFF;
                        ret.NcEncMask = ncEncMask;
                        ret.McEncMask = (isModuloEnabled) ? (int)input.DrvModulo.ModuloValue - 1 : int.MaxValue;

                        //20210706:明确NcEncSubMask的定义：先计算尽可能接近的电机子分辨率：进行四舍五入。其次，电机一圈位置内最大值即是显示位。Mask取最大值，所以减1。显示位从0开始。
                        ret.NcEncSubMask = (ulong)System.Math.Round(ret.DrvPosResoFb1.Numerator * ret.DrvGearRatioFb1.Rg / ret.DrvGearRatioFb1.Rm) - 1;

                        //存储结果
                        if (isModuloEnabled)
                        {
                            // The modulo factor is ModuloValue passed through NcPosScaling.
                            // Example: ModuloValue 1048576, feed constant 360 and numerator
                            // 1048576 give 360, the same as the starting value set in GetResult.
                            ret.NcEncModuloFactor = input.DrvModulo.ModuloValue * ret.NcPosScaling.Numerator / ret.NcPosScaling.Denominator;
                        }

                        // Velocity scaling is constant here: 600000 / 2^20 = 0.57220458984375 for
                        // McVeloScaling, and 125 times that, 71.52557373046875, for NcVeloScaling.
                        double twoPow20 = System.Math.Pow(2, 20);
                        double ncVeloBase = 125;
                        double factorTcMdp1Rev = 1;//force the <> of motor spins.
                        ret.McVeloScaling = 600000 * factorTcMdp1Rev / twoPow20 / 1;
                        ret.NcVeloScaling = ret.McVeloScaling * ncVeloBase;

                        // SyncLin settings apply only to that construct type. They come last
                        // because a non-distance encoder offset is converted through the
                        // NcPosScaling set above.
                        if(input.MotorModel.ConstructType== ConstrTypeType.SyncLin)
                        {
                            //同步直线驱动器，不支持模零。这已经是一个系统不允许的约束。

                            SetNcIfSyncLinActuator(input, ret);
                        }
                    }
                    else
                    {
                        //情形3.2：
                        //3.1.5	Syn	            Rot	                Rot	                2                
                        SetResultAsCase1_RotMotorNoFd2(input,ret);

                        // Unweighted case: feedback 1 comes from the one-encoder routine and
                        // feedback 2 takes a clone of its resolution. Feedback 2's gear ratio is
                        // the load ratio inverted, load side as Rm and motor side as Rg.
                        ret.DrvPosResoFb2 = ret.DrvPosResoFb1 != null ? ret.DrvPosResoFb1.Clone() : null;

                        // A GearRatio is created only when ret holds none. An existing one is
                        // reused and both of its sides are overwritten.
                        if (ret.DrvGearRatioFb2 == null)
                        {
                            ret.DrvGearRatioFb2 = new GearRatio();
                        }
                        ret.DrvGearRatioFb2.Rm = input.Load.GearRatioLoadSide;
                        ret.DrvGearRatioFb2.Rg = input.Load.GearRatioMotorSide;
                    }
                }
                else
                {
                    //编码器不受控，驱动器不受控；那么，位置通道应该不存在，那么，这个时候怎么设置NC解析度？
                    SetResultAsCase1_RotMotorNoFd2(input, ret);

                    // A second feedback not used in the controller gets only a resolution: the
                    // current value if it is a valid rotary one, else the default.
                    ret.DrvPosResoFb2 = new ScalingFactor();
                    // Feedback 2 keeps the current numerator only if it is an expected rotary one.
                    // Any other current value, or none, gives the default rotary numerator. Only
                    // Numerator is assigned, so the denominator is whatever a new ScalingFactor
                    // holds.
                    if (input.CurPosResoFb2 != null)
                    {
                        //AX8000是处理成功的，TwinCAT中也识别到了AX8000的初值
                        if (input.CurPosResoFb2 != null)
                        {

                            //依次检查，校验是否一致
                            //check curPosResoFb2值是否合法
                            //需要按类型查找，如果不合法，则选取默认旋转型分辨率
                            if (AX8000TcHelper.IsPositionResolutionExpected((long)input.CurPosResoFb2.Numerator, TcDriveHelperBase.PositionResolutionTypRot))
                            {
                                ret.DrvPosResoFb2.Numerator = input.CurPosResoFb2.Numerator;
                            }
                            else
                            {
                                ret.DrvPosResoFb2.Numerator = input.DefaultRotaryPosReso.Numerator;
                            }
                        }
                    }
                    else
                    {
                        ret.DrvPosResoFb2.Numerator = input.DefaultRotaryPosReso.Numerator;
                    }
                }
            }
            else if ((input.SyncMotorModel.IsRotary && input.FeedbackModel2 != null && input.FeedbackModel2.Kind == KindType.Item1Linear))
            {
                /*情形4：
                    3.1.6	Syn	            Rot	                Lin	                3
                    3.1.7	Syn	            Rot	                Lin	                4                    
                 */
                if ((input.DMFeedback2.UsedInController))
                {
                    //预计不会有什么特殊情况
                    if ((input.DMFeedback2.HasWeight))
                    {
                        /* 20210511
                         * 根据情形6，存在2种组合。
                        3.1.6	Syn	            Rot	                Lin	                3                        
                         */
                        double feedConstant = input.Load.FeedConstant;
                        // Verify's rotary branch runs ValidateLoadForLinear for a linear second
                        // feedback in the controller, and that check requires this key to exist.
                        // When TryGetNumDenom succeeds on the unit factor dd, the feed constant is
                        // multiplied by the resulting uuDenom.
                        double dd = input.Load.FeedConstantUnitValueDic[input.Load.FeedConstantUnit];
                        int uuNum = 0, uuDenom = 0;
                        if (DMUtil.TryGetNumDenom(dd, ref uuNum, ref uuDenom))
                        {
                            feedConstant = input.Load.FeedConstant * uuDenom;
                        }
                        // The second TryGetNumDenom overwrites uuNum and uuDenom for the scaled
                        // feed constant. DrvGearRatioFb1 is built only on success, as motor side ×
                        // uuDenom against load side × uuNum, cancelled together. Example: load
                        // side 3, motor side 1, uuNum 5 and uuDenom 2 give Rg 15 and Rm 2, which
                        // share no factor.
                        if (DMUtil.TryGetNumDenom(feedConstant, ref uuNum, ref uuDenom))
                        {
                            ret.DrvGearRatioFb1 = new GearRatio();
                            long gearRatioLoadSide = input.Load.GearRatioLoadSide * uuNum, gearRatioMotorSide = input.Load.GearRatioMotorSide * uuDenom;
                            DMUtil.CancellingOut(ref gearRatioMotorSide, ref gearRatioLoadSide);
                            ret.DrvGearRatioFb1.Rm = gearRatioMotorSide;
                            ret.DrvGearRatioFb1.Rg = gearRatioLoadSide;
                        }

                        // The candidates are the linear drive resolutions no larger than the limit
                        // derived from this gear ratio.
                        ret.DrvPossiblePosResos = GetLinReasonablePosResos(input, ret.DrvGearRatioFb1);

                        ret.DrvGearRatioFb2 = new GearRatio();
                        ret.DrvPosResoFb2 = new ScalingFactor();
                        // Feedback 2 keeps the current numerator only if it is one of those
                        // candidates, else it takes the default linear one. Feedback 1 then takes
                        // a clone, so both encoders use the same linear resolution.
                        if (input.CurPosResoFb2 != null)
                        {
                            //AX8000线性分辨率
                            if (ret.DrvPossiblePosResos != null && ret.DrvPossiblePosResos.ContainsKey(input.CurPosResoFb2.Numerator))
                            {
                                ret.DrvPosResoFb2.Numerator = input.CurPosResoFb2.Numerator;
                            }
                            else
                            {
                                ret.DrvPosResoFb2.Numerator = input.DefaultLinearPosReso.Numerator;
                            }
                        }
                        else
                        {
                            ret.DrvPosResoFb2.Numerator = input.DefaultLinearPosReso.Numerator;
                        }
                        ret.DrvPosResoFb1 = ret.DrvPosResoFb2.Clone();

                        ret.DrvVeloFactor = new ScalingFactor();
                        // The velocity factor uses the converted gear ratio from above with the
                        // same 600000 formula as the rotary cases, then is bounded by
                        // EnsureUint32.
                        ulong veloNum = 600000 * (ulong)ret.DrvPosResoFb1.Denominator * (ulong)ret.DrvGearRatioFb1.Rm;
                        ulong veloDivisor = (ulong)ret.DrvPosResoFb1.Numerator * (ulong)ret.DrvGearRatioFb1.Rg;
                        EnsureUint32(ref veloNum, ref veloDivisor);
                        ret.DrvVeloFactor.Numerator = veloNum;
                        ret.DrvVeloFactor.Denominator = veloDivisor;

                        //设置速度比例系数步骤：2，设置加速度系数
                        ret.DrvAccelFactor = new ScalingFactor() { Numerator = 360, Denominator = 600000 };

                        //设置速度比例系数步骤：3，设置jerk加加速度系数
                        if (input.IsDrvJerkFactorNewCal)
                        {
                            ret.DrvJerkFactor = new ScalingFactor() { Numerator = 1, Denominator = 100 };
                        }
                        else
                        {
                            ret.DrvJerkFactor = new ScalingFactor() { Numerator = 360, Denominator = 60e6 };
                        }

                        ret.DrvFollowingErr = GetRotDrvFollowingErr(input, ret);

                        ret.DrvScalingIndex = new ScalingIndex();

                        long posReso = 0, orgPosReso = 0;
                        // The position index pair comes from feedback 2's numerator, which equals
                        // feedback 1's after the clone above.
                        TcDriveHelperBase.GetPositionResolutionBaseAndPow((long)ret.DrvPosResoFb2.Numerator, ref posReso, ref orgPosReso);

                        ret.DrvScalingIndex.NcPosScalingIndex = input.GetNcPosEnumValue(posReso, orgPosReso);
                        ret.DrvScalingIndex.NcVeloScalingIndex = 0;
                        ret.DrvScalingIndex.AccelScalingIndex = 0;
                        ret.DrvScalingIndex.JerkScalingIndex = 0;
                        ret.DrvScalingIndex.TorqueForceScalingIndex = 0;
                        ret.DrvScalingIndex.NcPosPerSecondScalingIndex = input.GetNcPosPerSecondEnumValue(posReso, orgPosReso);
                        ret.DrvScalingIndex.NcVeloPerSecondScalingIndex = 0;
                        ret.DrvScalingIndex.VeloNativeScalingIndex = 0;
                        ret.DrvScalingIndex.VeloProportinalGainScalingIndex = 0;
                        ret.DrvScalingIndex.SpringRateGainScalingIndex = 0;
                        ret.DrvScalingIndex.InertiaMassScalingIndex = 0;

                        // Unlike the rotary cases, the position scaling numerator is the unit
                        // factor dd, not the feed constant, over the feedback-2 numerator. The
                        // masks take the non-modulo values because Verify forbids modulo for this
                        // combination.
                        ret.NcPosScaling = new ScalingFactor() { Numerator = dd, Denominator = ret.DrvPosResoFb2.Numerator };
                        ret.NcEncMask = 0xFFFFFFFF;
                        ret.McEncMask = int.MaxValue;
                        //20210706:明确NcEncSubMask的定义：先计算尽可能接近的电机子分辨率：进行四舍五入。其次，电机一圈位置内最大值即是显示位。Mask取最大值，所以减1。显示位从0开始。
                        ret.NcEncSubMask = (ulong)System.Math.Round(ret.DrvPosResoFb1.Numerator * ret.DrvGearRatioFb1.Rg / ret.DrvGearRatioFb1.Rm) - 1;

                        double twoPow20 = System.Math.Pow(2, 20);
                        double ncVeloBase = 125;
                        double factorTcMdp1Rev = 1;//force the <> of motor spins.
                        ret.McVeloScaling = 600000 * factorTcMdp1Rev / twoPow20 / 1;
                        ret.NcVeloScaling = ret.McVeloScaling * ncVeloBase;

                        // Called unconditionally here, but it does nothing unless MotorModel's
                        // construct type is SyncLin.
                        SetNcIfSyncLinActuator(input, ret);
                    }
                    else
                    {
                        //情形5：
                        //3.1.7	Syn	            Rot	                Lin	                4
                        SetResultAsCase1_RotMotorNoFd2(input, ret);

                        // Unweighted linear feedback: feedback 1 comes from the one-encoder
                        // routine and feedback 2 takes a clone of its resolution. Feedback 2's
                        // gear ratio is then derived from the load and unit conversion as in the
                        // weighted case, but with the sides swapped: the load product goes in Rm
                        // and the motor product in Rg. It is set only if the second TryGetNumDenom
                        // succeeds.
                        ret.DrvPosResoFb2 = ret.DrvPosResoFb1 != null ? ret.DrvPosResoFb1.Clone() : null;

                        //20210511

                        double feedConstant = input.Load.FeedConstant;
                        double dd = input.Load.FeedConstantUnitValueDic[input.Load.FeedConstantUnit];
                        int uuNum = 0, uuDenom = 0;
                        if (DMUtil.TryGetNumDenom(dd, ref uuNum, ref uuDenom))
                        {
                            feedConstant = input.Load.FeedConstant * uuDenom;
                        }
                        if (DMUtil.TryGetNumDenom(feedConstant, ref uuNum, ref uuDenom))
                        {
                            ret.DrvGearRatioFb2 = new GearRatio();
                            long gearRatioLoadSide = input.Load.GearRatioLoadSide * uuNum, gearRatioMotorSide = input.Load.GearRatioMotorSide * uuDenom;
                            DMUtil.CancellingOut(ref gearRatioLoadSide, ref gearRatioMotorSide);
                            ret.DrvGearRatioFb2.Rm = gearRatioLoadSide;
                            ret.DrvGearRatioFb2.Rg = gearRatioMotorSide;
                        }
                    }
                }
                else
                {
                    // Second feedback not in the controller: feedback 2 gets only a resolution.
                    // That is the current one if it is an expected linear value, else the default
                    // linear numerator.
                    SetResultAsCase1_RotMotorNoFd2(input, ret);

                    //编码器不受控，驱动器不受控；那么，位置通道应该不存在，那么，这个时候怎么设置NC解析度？
                    ret.DrvPosResoFb2 = new ScalingFactor();
                    if (input.CurPosResoFb2 != null)
                    {
                        //AX8000是处理成功的，TwinCAT中也识别到了AX8000的初值
                        if (input.CurPosResoFb2 != null)
                        {
                            //依次检查，校验是否一致
                            //20211008线性相关的分辨率  check curPosResoFb2值是否合法 && isExpectedPosReso(curPosResoFb2值, pos_linear)
                            //需要按类型查找，如果不合法，则选取默认线性型分辨率
                            if (AX8000TcHelper.IsPositionResolutionExpected((long)input.CurPosResoFb2.Numerator, TcDriveHelperBase.PositionResolutionTypLin))
                            {
                                ret.DrvPosResoFb2.Numerator = input.CurPosResoFb2.Numerator;
                            }
                            else
                            {
                                ret.DrvPosResoFb2.Numerator = input.DefaultLinearPosReso.Numerator;
                            }
                        }
                    }
                    else
                    {
                        ret.DrvPosResoFb2.Numerator = input.DefaultLinearPosReso.Numerator;
                    }
                }
            }
            else if ((!input.SyncMotorModel.IsRotary && input.FeedbackModel2 != null && input.FeedbackModel2.Kind == KindType.Item1Linear))
            {
                /*情形6：
                    Syn	            Lin	                Lin                     
                 */
                SetResultAsCase2_LinMotorNoFb2(input,ret);

                // Case 6 runs the linear one-encoder routine first. That way DrvPosResoFb1,
                // DrvVeloFactor and DrvScalingIndex already exist before the weighted branch below
                // edits them in place.
                ret.DrvPosResoFb2 = new ScalingFactor();
                if (input.CurPosResoFb2 != null)
                {
                    //依次检查，校验是否一致
                    //check curPosResoFb2值是否合法 && isExpectedPosReso(curPosResoFb2值, pos_linear)
                    //需要按类型查找，如果不合法，则选取默认线性型分辨率
                    if (AX8000TcHelper.IsPositionResolutionExpected((long)input.CurPosResoFb2.Numerator, TcDriveHelperBase.PositionResolutionTypLin))
                    {
                        ret.DrvPosResoFb2.Numerator = input.CurPosResoFb2.Numerator;
                    }
                    else
                    {
                        ret.DrvPosResoFb2.Numerator = input.DefaultLinearPosReso.Numerator;
                    }
                }
                else
                {
                    ret.DrvPosResoFb2.Numerator = input.DefaultLinearPosReso.Numerator;
                }

                // A weighted encoder in the controller moves feedback 1 onto feedback 2's
                // resolution. It then recomputes the velocity factor, position indexes,
                // NcPosScaling and NcEncSubMask from it. When unweighted, feedback 2 takes clones
                // of feedback 1's resolution and gear ratio, replacing the resolution chosen
                // above.
                if (input.DMFeedback2.UsedInController)
                {
                    if (input.DMFeedback2.HasWeight)
                    {
                        ret.DrvPosResoFb1.Numerator = ret.DrvPosResoFb2.Numerator;
                        ret.DrvPosResoFb1.Denominator = ret.DrvPosResoFb2.Denominator;

                        // Uses the same formulas as the linear one-encoder routine: velocity
                        // factor 10 × denominator over numerator, and submask numerator − 1.
                        // Example: numerator 1000000 with denominator 1 gives 10/1000000 and
                        // 999999.
                        ret.DrvVeloFactor.Numerator = 10 * (long)ret.DrvPosResoFb1.Denominator;
                        ret.DrvVeloFactor.Denominator = ret.DrvPosResoFb1.Numerator;
                        long posReso = 0, orgPosReso = 0;
                        TcDriveHelperBase.GetPositionResolutionBaseAndPow((long)ret.DrvPosResoFb1.Numerator, ref posReso, ref orgPosReso);
                        ret.DrvScalingIndex.NcPosScalingIndex = input.GetNcPosEnumValue(posReso, orgPosReso);
                        ret.DrvScalingIndex.NcPosPerSecondScalingIndex = input.GetNcPosPerSecondEnumValue(posReso, orgPosReso);
                        ret.NcPosScaling = new ScalingFactor() { Numerator = input.Load.FeedConstant * ret.DrvPosResoFb1.Denominator, Denominator = ret.DrvPosResoFb1.Numerator };
                        ret.NcEncSubMask = (ulong)ret.DrvPosResoFb1.Numerator - 1;
                    }
                    else
                    {
                        ret.DrvPosResoFb2 = ret.DrvPosResoFb1 != null ? ret.DrvPosResoFb1.Clone() : null;
                        ret.DrvGearRatioFb2 = ret.DrvGearRatioFb1 != null ? ret.DrvGearRatioFb1.Clone() : null;
                    }
                }
            }

        }

        /// <summary>
        /// Returns the linear drive resolutions not above 9.223372036854776e18 × Rm / Rg, or null
        /// when none qualify or the drive has no linear list. That constant is long.MaxValue as a
        /// double. Example: Rm 1 and Rg 2 keep resolutions up to about 4.6e18. gearRatio must not
        /// be null. The dictionary is created lazily, so an empty result is null rather than empty.
        /// </summary>
        static Dictionary<double, string> GetLinReasonablePosResos(AX8yxxAxisMainInput input,GearRatio gearRatio )
        {
            Dictionary<double, string> ret = null;

            double maxPossiblePosReso = 9.223372036854776e+18 * gearRatio.Rm / gearRatio.Rg;
            var linearPosReso = AX8000TcHelper.GetExpectedPosResosDic(input.SupportedDrvPosResos, TcDriveHelperBase.PositionResolutionTypLin);
            if (linearPosReso != null)
            {
                foreach (var kv in linearPosReso)
                {
                    if (kv.Key <= maxPossiblePosReso)
                    {
                        if(ret==null)
                        {
                            ret = new Dictionary<double, string>();
                        }
                        // The keys come from a dictionary, so Add never meets a duplicate here.
                        ret.Add(kv.Key, kv.Value);
                    }
                }
            }

            return ret;
        }

        //处理情形1，及处理旋转电机1编码器的情形
        static void SetResultAsCase1_RotMotorNoFd2(AX8yxxAxisMainInput input, AX8yxxAxisMainResult ret)
        {
            // Fills every feedback-1 field for a rotary motor treated as having one encoder. The
            // sync cases and the async path reuse it. The gear ratio is the load's only with
            // modulo and 1:1 otherwise, and that choice also decides how NcPosScaling is formed.
            // It ends by applying the SyncLin settings, after NcPosScaling has been set.
            ret.DrvPosResoFb1 = new ScalingFactor();
            ret.DrvPossiblePosResos = GetRotReasonablePosResos(input);

            bool isModuloEnabled = input.DrvModulo != null && input.DrvModulo.ModuloDataStorage != DriveModuloDataStorageMode.Disabled;

            // Keys.Max throws InvalidOperationException when the candidate dictionary is empty.
            // Example: with candidates up to 2^24 and a current rotary value of 2^26, the result
            // is 2^24 both with and without modulo. A current value of 2^20 gives 2^20 only
            // without modulo.
            double maxPosReso = ret.DrvPossiblePosResos.Keys.Max();
            if (isModuloEnabled)
            {
                ret.DrvPosResoFb1.Numerator = maxPosReso;
            }
            else
            {
                //AX8000是处理成功的，TwinCAT中也识别到了AX8000的初值
                if (input.CurPosResoFb1 != null)
                {
                    //依次检查，校验是否一致
                    //check curPosResoFb1值是否合法
                    //20211008需要按类型查找，如果合法，则选取其中最大的AX8yxx位置分辨率值
                    if (AX8000TcHelper.IsPositionResolutionExpected((long)input.CurPosResoFb1.Numerator, TcDriveHelperBase.PositionResolutionTypRot))
                    {
                        ret.DrvPosResoFb1.Numerator = System.Math.Min(input.CurPosResoFb1.Numerator, maxPosReso);
                    }
                    else
                    {
                        ret.DrvPosResoFb1.Numerator = System.Math.Min(input.DefaultRotaryPosReso.Numerator, maxPosReso);
                    }
                }
                else
                {
                    ret.DrvPosResoFb1.Numerator = System.Math.Min(input.DefaultRotaryPosReso.Numerator, maxPosReso);
                }
            }

            //为模零计算GearRatio
            ret.DrvGearRatioFb1 = new GearRatio();
            // With modulo, the load gear ratio goes to the drive. Without it, the drive runs 1:1
            // and the gear enters NcPosScaling instead.
            ret.DrvGearRatioFb1.Rm = (isModuloEnabled) ? input.Load.GearRatioMotorSide : 1;
            ret.DrvGearRatioFb1.Rg = (isModuloEnabled) ? input.Load.GearRatioLoadSide : 1;

            // Feedback 2 gets a clone of the default rotary resolution, and callers override it
            // where their case needs another.
            ret.DrvPosResoFb2 = input.DefaultRotaryPosReso.Clone();

            //1.速度分辨率替换
            ret.DrvVeloFactor = new ScalingFactor();
            // Example: with a 1:1 gear and resolution 1048576/1 this gives 600000 over 1048576.
            // With modulo and load Rm 10, Rg 1 it gives 6000000 over 1048576, still below 2^32.
            ulong veloNum = 600000 * (ulong)ret.DrvPosResoFb1.Denominator * (ulong)ret.DrvGearRatioFb1.Rm;
            ulong veloDivisor = (ulong)ret.DrvPosResoFb1.Numerator * (ulong)ret.DrvGearRatioFb1.Rg;

            EnsureUint32(ref veloNum, ref veloDivisor);

            ret.DrvVeloFactor.Numerator = veloNum;
            ret.DrvVeloFactor.Denominator = veloDivisor;

            //2.加速度分辨率替换
            ret.DrvAccelFactor = new ScalingFactor() { Numerator = 360, Denominator = 600000 };

            //3.jerk分辨率替换
            if (input.IsDrvJerkFactorNewCal)
            {
                ret.DrvJerkFactor = new ScalingFactor() { Numerator = 1, Denominator = 100 };
            }
            else
            {
                ret.DrvJerkFactor = new ScalingFactor() { Numerator = 360, Denominator = 60e6 };
            }

            ret.DrvFollowingErr = GetRotDrvFollowingErr(input, ret);

            ret.DrvScalingIndex = new ScalingIndex();

            long posReso = 0, orgPosReso = 0;
            TcDriveHelperBase.GetPositionResolutionBaseAndPow((long)ret.DrvPosResoFb1.Numerator, ref posReso, ref orgPosReso);


            ret.DrvScalingIndex.NcPosScalingIndex = input.GetNcPosEnumValue(posReso, orgPosReso);



            ret.DrvScalingIndex.NcVeloScalingIndex = 0;
            ret.DrvScalingIndex.AccelScalingIndex = 0;
            ret.DrvScalingIndex.JerkScalingIndex = 0;
            ret.DrvScalingIndex.TorqueForceScalingIndex = 0;
            ret.DrvScalingIndex.NcPosPerSecondScalingIndex = input.GetNcPosPerSecondEnumValue(posReso, orgPosReso);
            ret.DrvScalingIndex.NcVeloPerSecondScalingIndex = 0;
            ret.DrvScalingIndex.VeloNativeScalingIndex = 0;
            ret.DrvScalingIndex.VeloProportinalGainScalingIndex = 0;
            ret.DrvScalingIndex.SpringRateGainScalingIndex = 0;
            ret.DrvScalingIndex.InertiaMassScalingIndex = 0;

            double feedConstant = input.Load.FeedConstant;

            long gearRatioLoadSide = input.Load.GearRatioLoadSide, gearRatioMotorSide = input.Load.GearRatioMotorSide;
            DMUtil.CancellingOut(ref gearRatioLoadSide, ref gearRatioMotorSide);

            // Without modulo, position scaling takes in the cancelled load ratio: feed constant ×
            // load side × resolution denominator over resolution numerator × motor side. With
            // modulo both multipliers are 1, since the gear already sits in the drive. Example:
            // feed 360, load side 1, motor side 10 and resolution 1048576/1 give 360 over
            // 10485760.
            long nom = (isModuloEnabled) ? 1 : gearRatioLoadSide * (long)ret.DrvPosResoFb1.Denominator;
            long denom = (isModuloEnabled) ? 1 : gearRatioMotorSide;
            DMUtil.CancellingOut(ref nom, ref denom);

            double ncPosNumeratorFactor = feedConstant * nom;
            double ncPosDenominatorFactor = ret.DrvPosResoFb1.Numerator * denom;

            ret.NcPosScaling = new ScalingFactor() { Numerator = ncPosNumeratorFactor, Denominator = ncPosDenominatorFactor };



            // Same mask rule as the weighted rotary case: ModuloValue − 1 with modulo, full masks
            // without.
            ulong ncEncMask = (isModuloEnabled) ? (ulong)input.DrvModulo.ModuloValue - 1 : 0xFFFFFFFF;
            ret.NcEncMask = ncEncMask;
            ret.McEncMask = (isModuloEnabled) ? (int)input.DrvModulo.ModuloValue - 1 : int.MaxValue;

            //20210706:明确NcEncSubMask的定义：先计算尽可能接近的电机子分辨率：进行四舍五入。其次，电机一圈位置内最大值即是显示位。Mask取最大值，所以减1。显示位从0开始。
            ret.NcEncSubMask = (ulong)System.Math.Round(ret.DrvPosResoFb1.Numerator * ret.DrvGearRatioFb1.Rg / ret.DrvGearRatioFb1.Rm) - 1;

            //存储结果
            if (isModuloEnabled)
            {
                // Example with modulo: ModuloValue 1048576, feed 360 and resolution 1048576 give
                // NcPosScaling 360/1048576 and a modulo factor of 360.
                ret.NcEncModuloFactor = input.DrvModulo.ModuloValue * ret.NcPosScaling.Numerator / ret.NcPosScaling.Denominator;
            }

            double twoPow20 = System.Math.Pow(2, 20);
            double ncVeloBase = 125;
            double factorTcMdp1Rev = 1;//force the <> of motor spins.
            ret.McVeloScaling = 600000 * factorTcMdp1Rev / twoPow20 / 1;
            ret.NcVeloScaling = ret.McVeloScaling * ncVeloBase;

            // Runs last because a non-distance encoder offset is converted through the
            // NcPosScaling set above.
            SetNcIfSyncLinActuator(input, ret);
        }

        /// <summary>
        /// Acts only for the SyncLin construct type. It marks the encoder reference system
        /// absolute, sets the encoder offset, and turns the sync motor's minimum and maximum linear
        /// positions into enabled soft-end limits. Distance values are converted from SI into
        /// millimetres or metres based on FeedConstantUnit. Any other unit text leaves the value's
        /// own unit in place. SyncMotorModel must be non-null.
        /// </summary>
        static void SetNcIfSyncLinActuator(AX8yxxAxisMainInput input, AX8yxxAxisMainResult ret)
        {
            if (input.MotorModel.ConstructType == ConstrTypeType.SyncLin)
            {
                //同步直线驱动器，不支持模零。这已经是一个系统不允许的约束。
                ret.NcEncReferenceSystem = AxisMainResult.AbsoluteNcEncReferenceSystem;

                // With IsDrvConsiderEncOffset the NC offset is forced to 0. Otherwise it is
                // assigned only when EncPosOff exists.
                if (input.IsDrvConsiderEncOffset)
                {
                    //与硬件对齐，给0；
                    ret.NcEncOffset = 0;
                }
                else
                {
                    if (input.EncPosOff != null)
                    {
                        if (input.EncPosOff.Unit is DistanceUnit)
                        {
                            double valueInSI = input.EncPosOff.ValueInSI;

                            // The cast returns the same unit object held by EncPosOff, so setting
                            // UnitEnum below changes the input's unit itself, not a copy.
                            DistanceUnit distanceUnit = input.EncPosOff.Unit as DistanceUnit;

                            //TwinCAT中只支持matter(M,MM),imperial(IN,FT)这2种分类，imperial种类是以MM为存储的基础的。
                            if (input.Load.FeedConstantUnit=="mm")
                            {
                                distanceUnit.UnitEnum = DistanceUnit.DistanceUnitEnum.millimeter;
                            }else if (input.Load.FeedConstantUnit == "m")
                            {
                                distanceUnit.UnitEnum = DistanceUnit.DistanceUnitEnum.meter;
                            }

                            double valueConvertedFromSI = distanceUnit.ConvertFromSI(valueInSI);

                            ret.NcEncOffset = valueConvertedFromSI;
                        }
                        else
                        {
                            // A non-distance offset is scaled by the NcPosScaling numerator over
                            // denominator. Example: 1048576 with scaling 360/1048576 gives 360.
                            ret.NcEncOffset = (input.EncPosOff.ValueInSI * ret.NcPosScaling.Numerator / ret.NcPosScaling.Denominator);
                        }
                    }

                }

                // The minimum soft end is created only when the limit exists with a distance unit;
                // otherwise NcEncSoftEndMinControl is not assigned here. The unit object of the
                // motor model is changed in place, as with the offset.
                if (input.SyncMotorModel.MinPosLin != null && input.SyncMotorModel.MinPosLin.Unit is DistanceUnit)
                {
                    double valueInSI = input.SyncMotorModel.MinPosLin.ValueInSI;
                    DistanceUnit distanceUnit = input.SyncMotorModel.MinPosLin.Unit as DistanceUnit;
                    //TwinCAT中只支持matter(M,MM),imperial(IN,FT)这2种分类，imperial种类是以MM为存储的基础的。
                    if (input.Load.FeedConstantUnit == "mm")
                    {
                        distanceUnit.UnitEnum = DistanceUnit.DistanceUnitEnum.millimeter;
                    }
                    else if (input.Load.FeedConstantUnit == "m")
                    {
                        distanceUnit.UnitEnum = DistanceUnit.DistanceUnitEnum.meter;
                    }

                    double valueConvertedFromSI = distanceUnit.ConvertFromSI(valueInSI);
                    ret.NcEncSoftEndMinControl = new NcAxisDefTypeEncoderEncParamSoftEndMinControl
                    {
                        Enable = true,
                        Range = valueConvertedFromSI,
                    };
                }

                // The maximum soft end follows the same steps and conditions as the minimum.
                if (input.SyncMotorModel.MaxPosLin != null && input.SyncMotorModel.MaxPosLin.Unit is DistanceUnit)
                {
                    double valueInSI = input.SyncMotorModel.MaxPosLin.ValueInSI;
                    DistanceUnit distanceUnit = input.SyncMotorModel.MaxPosLin.Unit as DistanceUnit;
                    //TwinCAT中只支持matter(M,MM),imperial(IN,FT)这2种分类，imperial种类是以MM为存储的基础的。
                    if (input.Load.FeedConstantUnit == "mm")
                    {
                        distanceUnit.UnitEnum = DistanceUnit.DistanceUnitEnum.millimeter;
                    }
                    else if (input.Load.FeedConstantUnit == "m")
                    {
                        distanceUnit.UnitEnum = DistanceUnit.DistanceUnitEnum.meter;
                    }

                    double valueConvertedFromSI = distanceUnit.ConvertFromSI(valueInSI);
                    ret.NcEncSoftEndMaxControl = new NcAxisDefTypeEncoderEncParamSoftEndMaxControl
                    {
                        Enable = true,
                        Range = valueConvertedFromSI,
                    };
                }
            }
        }

        //处理直线电机1编码器的情形
        static void SetResultAsCase2_LinMotorNoFb2(AX8yxxAxisMainInput input, AX8yxxAxisMainResult ret)
        {
            // Fills feedback-1 fields for a linear motor with one encoder. It uses a linear
            // resolution (the current one if expected, else the default), a 1:1 gear, fixed linear
            // factors and indexes of 1. The candidate list is every linear drive resolution, with
            // no gear-based limit. Case 6 runs this first and then edits several of these objects
            // in place.
            ret.DrvPosResoFb1 = new ScalingFactor();

            ret.DrvPossiblePosResos = AX8000TcHelper.GetExpectedPosResosDic(input.SupportedDrvPosResos, TcDriveHelperBase.PositionResolutionTypLin);

            if (input.CurPosResoFb1 != null)
            {
                //依次检查，校验是否一致
                //check curPosResoFb1值是否合法 && isExpectedPosReso(curPosResoFb1值, pos_linear)
                //需要按类型查找，如果不合法，则选取默认线性型分辨率
                if (AX8000TcHelper.IsPositionResolutionExpected((long)input.CurPosResoFb1.Numerator, TcDriveHelperBase.PositionResolutionTypLin))
                {
                    ret.DrvPosResoFb1.Numerator = input.CurPosResoFb1.Numerator;
                }
                else
                {
                    ret.DrvPosResoFb1.Numerator = input.DefaultLinearPosReso.Numerator;
                }
            }
            else
            {
                ret.DrvPosResoFb1.Numerator = input.DefaultLinearPosReso.Numerator;
            }

            //GearRatio缺省情况下是1:1
            ret.DrvGearRatioFb1 = new GearRatio();
            ret.DrvGearRatioFb1.Rm = 1;
            ret.DrvGearRatioFb1.Rg = 1;

            // Feedback 2 defaults to the rotary resolution. Case 2 replaces it with a fresh rotary
            // default and case 6 with a linear value.
            ret.DrvPosResoFb2 = input.DefaultRotaryPosReso.Clone();

            //1.实际解析度与位置分辨率一样，精度没有提高，或是没有新的增加的分辨率；解决方法：使用GearRatio比率，可以提高速度等参数的分辨率。
            ret.DrvVeloFactor = new ScalingFactor();
            long scaling = 10;
            // The velocity factor is 10 × denominator over numerator, with no EnsureUint32 step.
            // Example: resolution 1000000/1 gives 10/1000000.
            ret.DrvVeloFactor.Numerator = scaling * (long)ret.DrvPosResoFb1.Denominator;
            ret.DrvVeloFactor.Denominator = ret.DrvPosResoFb1.Numerator;

            //2.根据经验值，从RM手册中线性向导配置中截取的参数。
            ret.DrvAccelFactor = new ScalingFactor() { Numerator = 1, Denominator = 10000 };
            // Acceleration and jerk factors are fixed at 1/10000 and 1/100 for the linear motor,
            // regardless of IsDrvJerkFactorNewCal.
            ret.DrvJerkFactor = new ScalingFactor() { Numerator = 1, Denominator = 100 };

            if (input.SyncMotorModel != null && input.SyncMotorModel.PolePairLength != null)
            {
                // The following error is the pole-pair length in SI × 1e9 × Rg/Rm, where the ratio
                // is 1 here, capped at 2^30 = 1073741824. Example: 0.032 gives 3.2e7, which is
                // kept, while 2 gives 2e9, which is capped. With no sync model or pole-pair
                // length, DrvFollowingErr is not set here.
                double drvFollowingErr = (input.SyncMotorModel.PolePairLength.ValueInSI * 1e9) * ret.DrvGearRatioFb1.Rg / ret.DrvGearRatioFb1.Rm;
                ret.DrvFollowingErr = (drvFollowingErr - System.Math.Pow(2, 30)) >= double.Epsilon ? (System.Math.Pow(2, 30)) : drvFollowingErr;
            }

            ret.DrvScalingIndex = new ScalingIndex();

            long posReso = 0, orgPosReso = 0;
            TcDriveHelperBase.GetPositionResolutionBaseAndPow((long)ret.DrvPosResoFb1.Numerator, ref posReso, ref orgPosReso);


            ret.DrvScalingIndex.NcPosScalingIndex = input.GetNcPosEnumValue(posReso, orgPosReso);

            // Linear indexes are all 1, against 0 in the rotary routines. Only the two position
            // indexes come from the enum tables.
            ret.DrvScalingIndex.NcVeloScalingIndex = (int)(1);
            ret.DrvScalingIndex.AccelScalingIndex = (int)(1);
            ret.DrvScalingIndex.JerkScalingIndex = (int)(1);
            ret.DrvScalingIndex.TorqueForceScalingIndex = (int)(1);
            ret.DrvScalingIndex.NcPosPerSecondScalingIndex = input.GetNcPosPerSecondEnumValue(posReso, orgPosReso);
            ret.DrvScalingIndex.NcVeloPerSecondScalingIndex = (int)(1);
            ret.DrvScalingIndex.VeloNativeScalingIndex = (int)(1);
            ret.DrvScalingIndex.VeloProportinalGainScalingIndex = (int)(1);
            ret.DrvScalingIndex.SpringRateGainScalingIndex = (int)(1);
            ret.DrvScalingIndex.InertiaMassScalingIndex = (int)(1);

            //计算系数
            //(1) 来自 C0500，C0501位置比例系数
            double ncPosNumeratorFactor = input.Load.FeedConstant * ret.DrvPosResoFb1.Denominator;
            double ncPosDenominatorFactor = ret.DrvPosResoFb1.Numerator;

            ret.NcPosScaling = new ScalingFactor() { Numerator = ncPosNumeratorFactor, Denominator = ncPosDenominatorFactor };

            //(2) 来自C0509，C050C，C0510编码器掩码
            //垂直给出计算值，相信TwinCAT的代码也是这样工作的。
            ret.NcEncMask = 0xFFFFFFFF;
            ret.McEncMask = int.MaxValue;
            //20210706:明确NcEncSubMask的定义：先计算尽可能接近的电机子分辨率：进行四舍五入。其次，电机一圈位置内最大值即是显示位。Mask取最大值，所以减1。显示位从0开始。
            ret.NcEncSubMask = (ulong)ret.DrvPosResoFb1.Numerator - 1;


            //计算速度系数
            double twoPow20 = System.Math.Pow(2, 20);
            double ncVeloBase = 125;
            double factorTcMdp1Rev = 1;//force the <> of motor spins.
            // Linear velocity scaling is 10 / 2^20 = 9.5367431640625e-6 for McVeloScaling, and 125
            // times that, about 0.0011920929, for NcVeloScaling.
            ret.McVeloScaling = 10 * factorTcMdp1Rev / twoPow20;
            ret.NcVeloScaling = ret.McVeloScaling * ncVeloBase;

        }
    }
}
