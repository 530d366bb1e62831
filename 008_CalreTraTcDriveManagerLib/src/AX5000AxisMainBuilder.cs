/*
 * Checks AX5000 axis input data and turns it into NC and MC encoder settings: position scaling,
 * encoder masks, drive modulo value and remainder, soft end limits and velocity scaling. Verify
 * returns the first failing rule as an error id. GetResult computes the settings and reads Load
 * and the other fields it uses without any null checks. Verify requires Load whenever MotorModel
 * is set. Both methods are static and share no state; each call builds a fresh result object from
 * the same input type.
 */
using System;
using System.Linq;
using System.Text;

using CalreTra.TcDriveBase;
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcBaseData;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Static helper with two entry points: Verify checks the input, and GetResult then derives the
    /// encoder and scaling parameters from it.
    /// </summary>
    class AX5000AxisMainBuilder
    {
        /// <summary>
        /// Runs its checks in a fixed order and returns at the first failure with IsValid false and
        /// a specific ErrId, so a caller sees only one error at a time.
        /// </summary>
        public static AxisMainVerifyResult Verify(AX5000AxisMainInput input)
        {
            AxisMainVerifyResult result = new AxisMainVerifyResult();
            // A null input is reported as an error instead of throwing, unlike GetResult, which
            // dereferences input at once.
            if (input == null)
            {
                result.IsValid = false;
                result.ErrId = AxisMainVerifyResult.Err_InputIsNull;
                return result;
            }
            // Without a motor model only the default rotary resolution is needed; the load and the
            // linear default are not checked in that case.
            if (input.MotorModel == null)
            {
                if (input.DefaultRotaryPosReso == null)
                {
                    result.IsValid = false;
                    result.ErrId = AxisMainVerifyResult.Err_DefaultRotPosResoIsNull;
                    return result;
                }
                result.IsValid = true;
                return result;
            }
            // With a motor model, the load and both default resolutions must be present.
            if (input.Load == null)
            {
                result.IsValid = false;
                result.ErrId = AxisMainVerifyResult.Err_LoadIsNull;
                return result;
            }
            else
            {
                if (input.DefaultRotaryPosReso == null)
                {
                    result.IsValid = false;
                    result.ErrId = AxisMainVerifyResult.Err_DefaultRotPosResoIsNull;
                    return result;
                }
                if (input.DefaultLinearPosReso == null)
                {
                    result.IsValid = false;
                    result.ErrId = AxisMainVerifyResult.Err_DefaultLinPosResoIsNull;
                    return result;
                }
            }
            // A linear motor combined with a rotary second feedback is rejected before any of the
            // async or sync checks run.
            if (input.MotorModel.IsRotary == false
                && input.DMFeedback2 != null
                && input.FeedbackModel2 != null
                && input.FeedbackModel2.Kind == KindType.Item0Rotatory
                )
            {
                result.ErrId = AxisMainVerifyResult.Err_LinSynWithRotFb2NotSupported;
                result.IsValid = false;
                return result;
            }
            // An empty list is treated the same as a missing one.
            if (input.SupportedDrvPosResos == null || input.SupportedDrvPosResos.Count == 0)
            {
                result.ErrId = AxisMainVerifyResult.Err_DrvHasNoSupportedPosResos;
                result.IsValid = false;
                return result;
            }
            // When an async motor model is set, its rotary flag alone decides the result and the
            // sync checks below are skipped. The model is cast to DSMotorType to read that flag.
            if (input.AsyncMotorModel != null)
            {
                if (((DSMotorType)input.AsyncMotorModel).IsRotary)
                {
                    result.IsValid = true;
                    return result;
                }
                else
                {
                    result.ErrId = AxisMainVerifyResult.Err_LinASyncMotorNotSupported;
                    result.IsValid = false;
                    return result;
                }
            }
            // If neither an async nor a sync motor model is set, none of the branches below runs
            // and result is returned without IsValid being set here.
            if (input.SyncMotorModel != null)
            {
                if (input.MotorModel.IsRotary)
                {
                    if (input.IsDrvModuloOn)
                    {
                        // Modulo is switched on but no usable value is set: a missing value and a
                        // value of zero are both rejected.
                        if (!input.CurDrvModuloValue.HasValue || input.CurDrvModuloValue.Value == 0)
                        {
                            result.IsValid = false;
                            result.ErrId = AxisMainVerifyResult.Err_ModuloIsOnButValueIsNull;
                            return result;
                        }
                    }
                    // With no second feedback, or with one that is not used in the controller, the
                    // rotary sync motor is accepted.
                    if (input.DMFeedback2 == null
                        || input.FeedbackModel2 == null
                        )
                    {
                        result.IsValid = true;
                    }
                    else if (input.DMFeedback2.UsedInController)
                    {
                        if (input.FeedbackModel2.Kind == KindType.Item0Rotatory)
                        {
                            result.IsValid = true;
                        }
                        else
                        {
                            // A non-rotary second feedback used in the controller is accepted only
                            // while drive modulo is off.
                            if (input.IsDrvModuloOn)
                            {
                                result.IsValid = false;
                                result.ErrId = AxisMainVerifyResult.Err_ModuloIsButNotSupported;
                                return result;
                            }
                            else
                            {
                                result.IsValid = true;
                            }
                        }
                    }
                    else
                    {
                        result.IsValid = true;
                    }
                }
                else
                {
                    // Drive modulo is never accepted for a linear sync motor.
                    if (input.IsDrvModuloOn)
                    {
                        result.IsValid = false;
                        result.ErrId = AxisMainVerifyResult.Err_ModuloIsNotSupportedForLinearMotor;
                        return result;
                    }
                    else
                    {
                        result.IsValid = true;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Builds the encoder and scaling result. It throws on a null input, and it leaves every
        /// field except NcEncModuloFactor at its default when MotorModel is null. Rotary and linear
        /// motors get different scaling paths, and the velocity scaling is then added for both.
        /// </summary>
        public static AX5000AxisMainResult GetResult(AX5000AxisMainInput input)
        {
            AX5000AxisMainResult result = null;
            try
            {
                result = new AX5000AxisMainResult();
                // 360 is the default for the NC modulo factor; only the rotary drive-modulo path
                // below replaces it.
                result.NcEncModuloFactor = 360;
                if (input.MotorModel != null)
                {
                    if (input.MotorModel.IsRotary)
                    {
                        if (input.IsDrvModuloOn)
                        {
                            long Load = input.Load.GearRatioLoadSide;
                            long Motor = input.Load.GearRatioMotorSide;
                            double FC = input.Load.FeedConstant;
                            long res = 0;
                            // The increments per motor turn are multiplied by the motor-side gear
                            // count. Over the load-side count this gives the increments per load
                            // turn as a fraction num/den.
                            long num = (long)(input.CurPosResoFb1.Numerator * Motor);
                            long den = Load;
                            DMUtil.CancellingOut(ref num, ref den);
                            // A nonzero remainder means one load turn is not a whole number of
                            // increments. That case needs the remainder kept in den-ths. Example:
                            // 1048576 increments with gear 1:3 leaves 1048576/3.
                            Math.DivRem(num, den, out res);
                            if (res != 0)
                            {
                                // mK is the application modulo value, or the feed constant when
                                // none is given. ratio is the number of increments per application
                                // modulo span.
                                double mK = input.ApplicationModuloValue ?? FC;
                                double ratio = (mK * num) / (FC * den);

                                // some mathematic calculation...
                                double tmp1 = Math.Ceiling(ratio);
                                // The remainders are scaled by den so they count in den-ths of an
                                // increment. Example: ratio 349525.333 with den 3 gives -2 for the
                                // ceiling and 1 for the floor.
                                double reminder1 = (ratio - tmp1) * den;
                                double tmp2 = Math.Floor(ratio);
                                double reminder2 = (ratio - tmp2) * den;

                                // get Factor between application scale and payload-related modulo value
                                double bigger = Math.Abs(reminder1) > Math.Abs(reminder2) ? tmp2 : tmp1;
                                // The integer nearer to ratio is kept, despite the name "bigger",
                                // and its remainder becomes preReminder. On equal distance the
                                // ceiling wins. In the example, floor 349525 and remainder 1 are
                                // chosen.
                                double preReminder = Math.Abs(reminder1) > Math.Abs(reminder2) ? reminder2 : reminder1;
                                double smaller = den;

                                // The remainder starts as 0/0 and is only filled in when both
                                // parts are clearly nonzero.
                                result.DrvModuloReminder = new ScalingFactor()
                                {
                                    Numerator = 0,
                                    Denominator = 0
                                };
                                if (Math.Abs(preReminder) > double.Epsilon && Math.Abs(smaller) > double.Epsilon)
                                {
                                    // Both parts are rounded to whole numbers. In the example this
                                    // stores 1/3, meaning one third of an increment is lost per
                                    // modulo span.
                                    result.DrvModuloReminder.Numerator = Math.Round(preReminder);
                                    result.DrvModuloReminder.Denominator = Math.Round(smaller);
                                }

                                // NcPosScaling maps DrvModuloValue increments onto mK units, for
                                // example 360 / 349525. The encoder mask is the modulo value minus
                                // one, here 349524, and for McEncMask it is truncated to int.
                                result.DrvModuloValue = (uint)bigger;
                                result.NcPosScaling = new ScalingFactor()
                                {
                                    Numerator = mK,
                                    Denominator = bigger,
                                };
                                ulong mask = (ulong)bigger - 1;
                                result.NcEncMask = mask;
                                result.McEncMask = (int)mask;
                            }
                            else
                            {
                                double mK = input.ApplicationModuloValue ?? FC;
                                double ratio = (mK * num) / (FC * den);

                                // some mathematic calculation...
                                double tmp1 = Math.Ceiling(ratio);
                                // Here the increments per load turn are whole, so the remainders
                                // stay in plain increments. Example: mK 100 and FC 360 with
                                // 1048576 increments give ratio 291271.111, floor 291271 and
                                // remainder about 0.111.
                                double reminder1 = (ratio - tmp1);
                                double tmp2 = Math.Floor(ratio);
                                double reminder2 = (ratio - tmp2);

                                // get Factor between application scale and payload-related modulo value
                                double bigger = Math.Abs(reminder1) > Math.Abs(reminder2) ? tmp2 : tmp1;
                                double preReminder = Math.Abs(reminder1) > Math.Abs(reminder2) ? reminder2 : reminder1;
                                result.DrvModuloReminder = new ScalingFactor()
                                {
                                    Numerator = 0,
                                    Denominator = 0
                                };
                                if (Math.Abs(preReminder) > double.Epsilon)
                                {
                                    int digits = 0;
                                    double mK2 = FC;
                                    // mK2 is the denominator used to express the fractional
                                    // remainder. Feed constants above 1024 are scaled by the gear
                                    // ratio. Smaller ones are multiplied by a power of ten only
                                    // when DMUtil.TryGetDigits succeeds with positive digits and
                                    // the product stays below 1024.
                                    if (FC > 1024)
                                    {
                                        mK2 = FC * Load / Motor;
                                    }
                                    else if (DMUtil.TryGetDigits(FC, ref digits)
                                        && digits > 0
                                        && (FC * Math.Pow(10, digits)) < 1024.0
                                        )
                                    {
                                        mK2 = FC * Math.Pow(10, digits);
                                    }
                                    // The remainder becomes the fraction mr/mk. With mK2 360 and
                                    // remainder 0.111 this gives 40/360 before
                                    // DMUtil.CancellingOut.
                                    long mr = (long)Math.Round(preReminder * mK2);
                                    long mk = (long)mK2;
                                    DMUtil.CancellingOut(ref mr, ref mk);

                                    // Values above 1024 are shrunk by integer division, which
                                    // truncates. The divisor is 10 below 10000 and otherwise ten
                                    // to the power round(log10(max) - 3). Example: max 123456
                                    // gives log10 5.09, exponent 2, divisor 100.
                                    long max = Math.Max(Math.Abs(mr), Math.Abs(mk));
                                    if (max > 1024)
                                    {
                                        long factor = 10;
                                        if (max >= 10000)
                                        {
                                            factor = (int)Math.Pow(10, (int)(Math.Round(Math.Log10((double)max) - 3)));
                                        }
                                        mr = mr / factor;
                                        mk = mk / factor;
                                    }
                                    // The remainder is stored only if neither part became zero
                                    // after the reduction; otherwise it stays 0/0.
                                    if (mr != 0
                                        && mk != 0
                                        )
                                    {
                                        result.DrvModuloReminder.Numerator = mr;
                                        result.DrvModuloReminder.Denominator = mk;
                                    }
                                }
                                result.DrvModuloValue = (uint)bigger;
                                result.NcPosScaling = new ScalingFactor()
                                {
                                    Numerator = mK,
                                    Denominator = bigger,
                                };
                                ulong mask = (ulong)bigger - 1;
                                result.NcEncMask = mask;
                                result.McEncMask = (int)mask;
                            }
                            // Equals DrvModuloValue times mK over DrvModuloValue, so it comes out
                            // as mK. Examples: 349525 * 360 / 349525 = 360, and 291271 * 100 /
                            // 291271 = 100.
                            result.NcEncModuloFactor = (double)result.DrvModuloValue * result.NcPosScaling.Numerator / result.NcPosScaling.Denominator;
                        }
                        else
                        {
                            // Without drive modulo there is no remainder, and the scaling is the
                            // feed constant per load turn over the increments per load turn.
                            result.DrvModuloReminder = new ScalingFactor()
                            {
                                Numerator = 0,
                                Denominator = 0
                            };
                            double FC = input.Load.FeedConstant;
                            long Load = input.Load.GearRatioLoadSide;
                            long Motor = input.Load.GearRatioMotorSide;
                            // The gear ratio is reduced first and then again together with the
                            // resolution denominator, which keeps the long products small.
                            // Example: FC 360, gear 1:1 and resolution 1048576/1 give NcPosScaling
                            // 360/1048576.
                            DMUtil.CancellingOut(ref Load, ref Motor);
                            long num = Load * (long)input.CurPosResoFb1.Denominator;
                            long den = Motor;
                            DMUtil.CancellingOut(ref num, ref den);
                            double MK = (double)FC * num;
                            double MN = (double)input.CurPosResoFb1.Numerator * den;
                            result.NcPosScaling = new ScalingFactor()
                            {
                                Numerator = MK,
                                Denominator = MN
                            };
                            // Enc Mask = 0xFFFF FFFF << 32 Encoder Bits
                            ulong mask = 0xFFFFFFFF;
                            // Without modulo the full 32-bit NC mask and 31-bit MC mask are used,
                            // not a mask taken from a modulo value.
                            result.NcEncMask = mask;
                            // MC Enc Mask : 0x7FFF FFFF << 31 Enc-Bits for MC==Encoder revolution shift
                            result.McEncMask = 0x7fff_ffff;
                        }
                        // FeedCons2 Calculation
                        if (input.FeedbackModel2!=null && input.FeedbackModel2.Kind == KindType.Item1Linear && input.Load!=null && input.Load.MoveStyle== Privalix.TcDriveCommon.Unit.MoveStyle.Rotary) 
                        {
                            // A second linear feedback on a rotary-moving load gets a linear feed
                            // constant: FeedConstant * load gear / motor gear, in the load's
                            // feed-constant unit.
                            DistanceUnit du = new DistanceUnit { Text = input.Load.FeedConstantUnit };
                            long z1 = input.Load.GearRatioLoadSide;
                            long z2 = input.Load.GearRatioMotorSide;                            
                            double feedConstantLinInFb2 = input.Load.FeedConstant * z1 / z2 ;
                            result.FeedConstantLinearFb2 = new MDDouble(feedConstantLinInFb2, du);
                        }
                        // Stepper motors use an absolute NC encoder reference and take their
                        // offset and soft end limits from the input. This block reads
                        // SyncMotorModel, so that model must be set for stepper motors.
                        if (input.MotorModel.ConstructType == ConstrTypeType.StepperRot)
                        {
                            result.NcEncReferenceSystem = AxisMainResult.AbsoluteNcEncReferenceSystem;
                            // When the drive itself applies the encoder offset, the NC offset is
                            // zero so that the offset is not counted twice.
                            if (input.IsDrvConsiderEncOffset)
                            {
                                result.NcEncOffset = 0;
                            }
                            else if(input.EncPosOff != null)
                            {
                                if (input.EncPosOff.Unit is DistanceUnit)
                                {
                                    double v_mm = input.EncPosOff.ValueInSI;
                                    DistanceUnit du = input.EncPosOff.Unit as DistanceUnit;
                                    // The unit object belongs to the input and is changed in
                                    // place. Feed-constant units other than "mm" and "m" keep its
                                    // existing unit, and the SI value is converted into whatever
                                    // unit it holds.
                                    if (input.Load.FeedConstantUnit == "mm")
                                    {
                                        du.UnitEnum = DistanceUnit.DistanceUnitEnum.millimeter;
                                    }
                                    else if (input.Load.FeedConstantUnit == "m")
                                    {
                                        du.UnitEnum = DistanceUnit.DistanceUnitEnum.meter;
                                    }
                                    double v_inUnit = du.ConvertFromSI(v_mm);
                                    result.NcEncOffset = v_inUnit;
                                }
                                else
                                {
                                    // An offset that is not a distance is multiplied by the
                                    // current NC position scaling.
                                    result.NcEncOffset = input.EncPosOff.ValueInSI * result.NcPosScaling.Numerator / result.NcPosScaling.Denominator;
                                }
                            }


                            // The minimum linear position becomes an enabled NC soft end limit. It
                            // is converted the same way as the offset and also changes the input's
                            // unit object.
                            if (input.SyncMotorModel.MinPosLin!=null && input.SyncMotorModel.MinPosLin.Unit is DistanceUnit)
                            {
                                double v_mm = input.SyncMotorModel.MinPosLin.ValueInSI;
                                DistanceUnit du = input.SyncMotorModel.MinPosLin.Unit as DistanceUnit;
                                if (input.Load.FeedConstantUnit == "mm")
                                {
                                    du.UnitEnum = DistanceUnit.DistanceUnitEnum.millimeter;
                                }
                                else if (input.Load.FeedConstantUnit == "m")
                                {
                                    du.UnitEnum = DistanceUnit.DistanceUnitEnum.meter;
                                }
                                double v_inUnit = du.ConvertFromSI(v_mm);
                                result.NcEncSoftEndMinControl = new NcAxisDefTypeEncoderEncParamSoftEndMinControl()
                                {
                                    Enable = true,
                                    Range = v_inUnit,
                                };
                            }
                            // Same conversion for the maximum limit; a missing limit or one that
                            // is not a distance leaves that control unset.
                            if (input.SyncMotorModel.MaxPosLin != null && input.SyncMotorModel.MaxPosLin.Unit is DistanceUnit)
                            {
                                double v_mm = input.SyncMotorModel.MaxPosLin.ValueInSI;
                                DistanceUnit du = input.SyncMotorModel.MaxPosLin.Unit as DistanceUnit;
                                if (input.Load.FeedConstantUnit == "mm")
                                {
                                    du.UnitEnum = DistanceUnit.DistanceUnitEnum.millimeter;
                                }
                                else if (input.Load.FeedConstantUnit == "m")
                                {
                                    du.UnitEnum = DistanceUnit.DistanceUnitEnum.meter;
                                }
                                double v_inUnit = du.ConvertFromSI(v_mm);
                                result.NcEncSoftEndMaxControl = new NcAxisDefTypeEncoderEncParamSoftEndMaxControl()
                                {
                                    Enable = true,
                                    Range = v_inUnit
                                };
                            }
                        }
                    }
                    else
                    {
                        // Linear motors use the same non-modulo scaling and full-width masks as
                        // rotary motors without drive modulo, and they get no feedback-2, stepper
                        // or limit handling.
                        result.DrvModuloReminder = new ScalingFactor()
                        {
                            Numerator = 0,
                            Denominator = 0
                        };
                        double FC = input.Load.FeedConstant;
                        long Load = input.Load.GearRatioLoadSide;
                        long Motor = input.Load.GearRatioMotorSide;
                        DMUtil.CancellingOut(ref Load, ref Motor);
                        long num = Load * (long)input.CurPosResoFb1.Denominator;
                        long den = Motor;
                        DMUtil.CancellingOut(ref num, ref den);
                        double MK = (double)FC * num;
                        double MN = (double)input.CurPosResoFb1.Numerator * den;
                        result.NcPosScaling = new ScalingFactor()
                        {
                            Numerator = MK,
                            Denominator = MN
                        };
                        // Enc Mask = 0xFFFF FFFF << 32 Encoder Bits
                        ulong mask = 0xFFFFFFFF;
                        result.NcEncMask = mask;
                        // MC Enc Mask : 0x7FFF FFFF << 31 Enc-Bits for MC==Encoder revolution shift
                        result.McEncMask = 0x7fff_ffff;
                    }
                    // Sub-mask is increments per turn minus one, for example 1048576 - 1 =
                    // 1048575.
                    result.NcEncSubMask = (ulong)input.CurPosResoFb1.Numerator - 1;
                    // The drive's position and velocity scaling words are split into flags with
                    // the mask constants. These flags pick the base units below.
                    ushort posScal = input.DrvPosDataScalingType;
                    bool isPosCountWork = (posScal & DrivePositionDataScaling.PosScalingTypeMask) == DrivePositionDataScaling.CountScaling;
                    bool isPosRevolutionAsUnit = (posScal & DrivePositionDataScaling.UnitScalingMask) == DrivePositionDataScaling.UnitScaling;
                    bool isVelRpm = (input.DrvVeloDataScalingType & DriveVelocityDataScaling.ScalingTypeMask) == DriveVelocityDataScaling.RPMScaling;
                    bool isVelScaleToPrimaryUnit = (input.DrvVeloDataScalingType & DriveVelocityDataScaling.UnitReferenceMask) == DriveVelocityDataScaling.ScaledWithPrimaryUnit;
                    bool isVelReturnScaled = (input.DrvVeloDataScalingType & DriveVelocityDataScaling.ReturnScaledMask) == DriveVelocityDataScaling.ReturnScaled;

                    // 1. calc the position-scaling: baseline: [%]
                    double primaryPosUnit = 0.0, primaryVelUnit=0.0;
                    if (isPosCountWork)
                    {
                        if(isPosRevolutionAsUnit)
                        {
                            // With count scaling and revolution units, one position unit is one
                            // increment, a 1/Numerator fraction of a turn. Otherwise it is the
                            // fixed fraction 1 / 3600000.
                            primaryPosUnit = 1.0 / input.CurPosResoFb1.Numerator;
                        }
                        else
                        {
                            primaryPosUnit = 1.0 / (360.0 * 10000);
                        }
                    }
                    // 2. calc for velocity-scaling:
                    if(isVelRpm)
                    {
                        if (isVelScaleToPrimaryUnit)
                        {
                            if(isVelReturnScaled)
                            {
                                // Primary-unit referenced velocity uses factor times ten to the
                                // exponent, divided by 60 when the value is not return scaled.
                                primaryVelUnit = input.DrvVeloDataScalingFactor * Math.Pow(10, input.DrvVeloDataScalingExponent);
                            }
                            else
                            {
                                primaryVelUnit = (input.DrvVeloDataScalingFactor * Math.Pow(10, input.DrvVeloDataScalingExponent)) / 60.0;
                            }
                        }
                        else
                        {
                            if(isVelReturnScaled)
                            {
                                // Without the primary-unit reference, fixed base units of
                                // 1/1000000 or 1/600000 are used.
                                primaryVelUnit = 1.0 / (1000.0 * 1000);
                            }
                            else
                            {
                                primaryVelUnit = 1.0 / (10000.0 * 60);
                            }
                            
                        }
                    }
                    // 3... set now the Factors back to the Result
                    if(primaryPosUnit > 0.0 && primaryVelUnit > 0.0)
                    {
                        result.NcVeloScaling = result.McVeloScaling = primaryPosUnit / primaryVelUnit;
                    }
                }
            }
            catch (Exception)
            {
                // Any exception is rethrown unchanged, so no partial result is returned to the
                // caller.
                throw;
            }
            return result;
        }
    }
}
