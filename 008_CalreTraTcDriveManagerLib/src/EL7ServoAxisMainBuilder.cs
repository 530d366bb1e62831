/*
 * Turns the feedback and load settings of an EL7 servo axis into drive position resolution, gear
 * ratio, NC scaling, encoder masks, encoder offset and soft-end limits. Callers fill an
 * EL7ServoAxisMainInput, run Verify and, only when it reports valid, pass the same input to
 * GetResult, which reads Load without null checks. Verify returns at the first failing check with
 * one error id. GetResult builds each value from ones it set earlier: the resolution bits give the
 * scaling numerator, which then feeds the position scaling, sub mask, modulo factor and offset.
 */
using System;
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcBaseData;
using CalreTra.TcDriveBase;

using CalreTra.TcDriveManagerLib;

namespace CalreTra.TcDriveManagerLib
{
    #region EL7 servo axis main        

    /// <summary>
    /// Input of EL7 servo axis main
    /// </summary>
    internal class EL7ServoAxisMainInput : AxisMainInput
    {
        /// <summary>
        /// The defaults give 20 + 12 = 32 feedback bits, the largest total GetResult keeps as is;
        /// if a caller sets a larger total, the result gets 32 singleturn and 0 multiturn bits
        /// instead.
        /// </summary>
        public EL7ServoAxisMainInput()
        {
            CurFb1SingleturnBits = 20;
            CurFb1MultiturnBits = 12;
        }

        public int CurFb1SingleturnBits { get; set; }
        public int CurFb1MultiturnBits { get; set; }

        /// <summary>
        /// Read by GetResult: a non-null value whose storage mode is not Disabled switches the
        /// whole calculation to output-side modulo.
        /// </summary>
        public DriveModuloType DrvModulo { get; internal set; }

    }// class EL7ServoAxisMainInput

    /// <summary>
    /// Result of axis main
    /// </summary>
    internal class EL7ServoAxisMainResult : AxisMainResult
    {
        /// <summary>
        /// GetResult sets Numerator to 2 to the power of DrvPosResoSingleturnBits, e.g. 1048576 for
        /// 20 bits.
        /// </summary>
        public ScalingFactor DrvPosResoFb1 { get; internal set; }
        public int DrvPosResoSingleturnBits { get; internal set; }
        public int DrvPosResoMultiturnBits { get; internal set; }
    }
    // Builder        
    internal class EL7ServoAxisMainBuilder
    {
        /// <summary>
        /// Input validation
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static AxisMainVerifyResult Verify(EL7ServoAxisMainInput input)
        {
            // Each failing check sets IsValid false with one error id and returns at once, so only
            // the first problem found is reported.
            AxisMainVerifyResult result = new AxisMainVerifyResult();

            if (input == null)
            {
                result.IsValid = false;
                result.ErrId = AxisMainVerifyResult.Err_InputIsNull;
                return result;
            }

            // Without a sync motor model only the default rotary resolution is needed, and the load
            // for a rotary motor; the drive resolution check is skipped.
            if (input.SyncMotorModel == null)
            {
                if (input.DefaultRotaryPosReso == null)
                {
                    result.IsValid = false;
                    result.ErrId = AxisMainVerifyResult.Err_DefaultRotPosResoIsNull;
                    return result;
                }

                // A missing motor model, or one that is not rotary, passes without a load, because
                // GetResult reads Load only for rotary motors.
                if (input.MotorModel != null && input.MotorModel.IsRotary && input.Load == null)
                {
                    result.IsValid = false;
                    result.ErrId = AxisMainVerifyResult.Err_LoadIsNull;
                    return result;
                }

                result.IsValid = true;
                return result;
            }

            //check 2. load
            if (input.Load == null)
            {
                result.IsValid = false;
                result.ErrId = AxisMainVerifyResult.Err_LoadIsNull;
                return result;
            }


            //check 3. default rotary axis position resolution
            if (input.DefaultRotaryPosReso == null)
            {
                result.IsValid = false;
                result.ErrId = AxisMainVerifyResult.Err_DefaultRotPosResoIsNull;
                return result;
            }

            //check 4. the drive has no supported position resolutions
            if (input.SupportedDrvPosResos == null || input.SupportedDrvPosResos.Count == 0)
            {
                // A null list and an empty list give the same error; GetResult itself does not
                // read this list.
                result.ErrId = AxisMainVerifyResult.Err_DrvHasNoSupportedPosResos;
                result.IsValid = false;
                return result;
            }

            result.IsValid = true;

            return result;
        }// end method

        /// <summary>
        /// Only a rotary motor model fills the scaling fields; otherwise the result keeps only the
        /// 360 modulo factor. Load is dereferenced without a null check, so Verify should pass
        /// first.
        /// </summary>
        public static AxisMainResult GetResult(EL7ServoAxisMainInput input)
        {
            EL7ServoAxisMainResult result = null;

            try
            {
                // 360 is the fallback modulo factor; the output-side modulo case further down is
                // the only place that replaces it.
                result = new EL7ServoAxisMainResult
                {
                    NcEncModuloFactor = 360,
                };

                if (input.MotorModel != null && input.MotorModel.IsRotary)
                {
                    // Example: a null DrvModulo or a Disabled storage mode gives false, and the
                    // bits then come from the feedback settings.
                    bool isOutputSideModulo = input.DrvModulo != null && input.DrvModulo.ModuloDataStorage !=
                                              DriveModuloDataStorageMode.Disabled;
                    result.DrvPosResoFb1 = new ScalingFactor();
                    if (isOutputSideModulo)
                    {
                        // Output-side modulo ignores the feedback bits and uses a full 32-bit
                        // singleturn range, so the numerator is 2^32 = 4294967296.
                        result.DrvPosResoSingleturnBits = 32;
                        result.DrvPosResoMultiturnBits = 0;
                        result.DrvPosResoFb1.Numerator = Math.Pow(2, 32);
                    }
                    else
                    {
                        // With the defaults, 20 + 12 = 32, the feedback bits are kept and the
                        // numerator is 2^20 = 1048576; 24 + 12 = 36 exceeds 32 and falls back to
                        // 32/0 with numerator 2^32.
                        if (input.CurFb1SingleturnBits + input.CurFb1MultiturnBits <= 32)
                        {
                            result.DrvPosResoSingleturnBits = input.CurFb1SingleturnBits;
                            result.DrvPosResoMultiturnBits = input.CurFb1MultiturnBits;
                        }
                        else
                        {
                            result.DrvPosResoSingleturnBits = 32;
                            result.DrvPosResoMultiturnBits = 0;
                        }
                        result.DrvPosResoFb1.Numerator = Math.Pow(2, result.DrvPosResoSingleturnBits);
                    }

                    // drive-gear-ratio            
                    result.DrvGearRatioFb1 = new GearRatio();
                    // Only output-side modulo carries the load gear into the drive ratio;
                    // otherwise the drive ratio is 1:1 and the gear enters through NcPosScaling
                    // instead.
                    result.DrvGearRatioFb1.Rm = isOutputSideModulo ? input.Load.GearRatioMotorSide : 1;
                    result.DrvGearRatioFb1.Rg = isOutputSideModulo ? input.Load.GearRatioLoadSide : 1;
                    var feedConstant = input.Load.FeedConstant;
                    //if the values of a power are larger than 4 bytes, an overflow will occur.
                    long loadGearRatio = input.Load.GearRatioLoadSide;
                    long motorGearRatio = input.Load.GearRatioMotorSide;
                    // Both values are passed by reference, so the helper can change them in place
                    // before they are used; the second pair further down is handled the same way.
                    DMUtil.CancellingOut(ref loadGearRatio, ref motorGearRatio);

                    // In output-side modulo both factors are 1, so the NC scaling reduces to feed
                    // constant over 2^32, e.g. 360 / 4294967296 per increment.
                    var loadGearRatio2 = isOutputSideModulo ? 1 : (loadGearRatio * (long)result.DrvPosResoFb1.Denominator);
                    var motorGearRatio2 = isOutputSideModulo ? 1 : motorGearRatio;
                    DMUtil.CancellingOut(ref loadGearRatio2, ref motorGearRatio2);

                    // NcPosScaling is feed constant times the load-side factor, divided by the
                    // resolution numerator times the motor-side factor; the modulo factor and the
                    // non-distance offset below reuse this same ratio.
                    var numerator = feedConstant * loadGearRatio2;
                    var denominator = result.DrvPosResoFb1.Numerator * motorGearRatio2;
                    result.NcPosScaling = new ScalingFactor()
                    {
                        Numerator = numerator,
                        Denominator = denominator
                    };

                    // nc-enc-mask
                    ulong maskFb1System = unchecked((ulong) UInt32.MaxValue);
                    // The mask covers the feedback bits: 17 + 12 = 29 bits gives 2^29 - 1 =
                    // 536870911, while 32 or more bits gives the full 32-bit value 4294967295.
                    ulong maskFb1 = (input.CurFb1SingleturnBits + input.CurFb1MultiturnBits) < 32
                        ? ((ulong) Math.Pow(2, input.CurFb1SingleturnBits + input.CurFb1MultiturnBits)) - 1
                        : maskFb1System;
                    ulong mask = isOutputSideModulo ? ((ulong) input.DrvModulo.ModuloValue) - 1 : maskFb1;
                    // McEncMask below is an int, so at 32 or more bits it is int.MaxValue,
                    // 2147483647, not 2^32 - 1. The sub mask after it is the resolution numerator
                    // times Rg/Rm, rounded, minus one: e.g. 2^20 - 1 = 1048575 with a 1:1 drive
                    // ratio, or round(2^32 / 3) - 1 = 1431655764 for output-side modulo with Rm 3
                    // and Rg 1.
                    result.NcEncMask = mask;
                    // mc-enc-mask
                    result.McEncMask = (input.CurFb1SingleturnBits + input.CurFb1MultiturnBits < 32) ?
                        (int)Math.Pow(2, input.CurFb1SingleturnBits + input.CurFb1MultiturnBits) - 1 : int.MaxValue;

                    // nc-enc-sub-mask
                    result.NcEncSubMask = (ulong)Math.Round(result.DrvPosResoFb1.Numerator * result.DrvGearRatioFb1.Rg / result.DrvGearRatioFb1.Rm) - 1;

                    // nc-enc-modulo-factor
                    if (isOutputSideModulo)
                    {
                        // Converts the drive modulo value into NC units through the same
                        // NcPosScaling ratio.
                        result.NcEncModuloFactor = input.DrvModulo.ModuloValue * result.NcPosScaling.Numerator /
                                                   result.NcPosScaling.Denominator;
                    }

                    // velo-scaling
                    result.NcVeloScaling = 32;

                    result.McVeloScaling = 0.256;

                    // Only synchronous rotary motors get an absolute reference system, an encoder
                    // offset and soft-end limits; other rotary types leave these fields as the
                    // result was constructed.
                    if (input.MotorModel.ConstructType == ConstrTypeType.SyncRot)
                    {
                        result.NcEncReferenceSystem = AxisMainResult.AbsoluteNcEncReferenceSystem;
                        // When the drive already applies the encoder offset, the NC offset is 0;
                        // when EncPosOff is null, the offset is not set at all.
                        if (input.IsDrvConsiderEncOffset)
                        {
                            result.NcEncOffset = 0;
                        }
                        else if (input.EncPosOff != null)
                        {
                            // An offset in a distance unit is converted from SI into the feed
                            // constant's unit; an offset in any other unit is scaled by
                            // NcPosScaling instead.
                            if (input.EncPosOff.Unit is DistanceUnit)
                            {
                                var encPos = input.EncPosOff.ValueInSI;
                                // The as-cast returns the same unit object, so setting UnitEnum
                                // also changes the unit inside input.EncPosOff; a feed constant
                                // unit other than "mm" or "m" keeps that unit's existing setting.
                                var distanceUnit = input.EncPosOff.Unit as DistanceUnit;
                                if (input.Load.FeedConstantUnit == "mm")
                                {
                                    distanceUnit.UnitEnum = DistanceUnit.DistanceUnitEnum.millimeter;
                                }
                                else if (input.Load.FeedConstantUnit == "m")
                                {
                                    distanceUnit.UnitEnum = DistanceUnit.DistanceUnitEnum.meter;
                                }
                                var convPos = distanceUnit.ConvertFromSI(encPos);
                                result.NcEncOffset = convPos;
                            }
                            else
                            {
                                result.NcEncOffset = input.EncPosOff.ValueInSI
                                                     * result.NcPosScaling.Numerator /
                                                     result.NcPosScaling.Denominator;
                            }
                        }

                        // soft-end
                        if (input.SyncMotorModel != null && input.SyncMotorModel.MinPosLin != null &&
                            input.SyncMotorModel.MinPosLin.Unit is DistanceUnit)
                        {

                            // Soft-end limits are set only when the sync motor model gives a limit
                            // in a distance unit; each one is converted to the feed constant's
                            // unit like the offset and is enabled.
                            var minPos = input.SyncMotorModel.MinPosLin.ValueInSI;
                            var distanceUnit = input.SyncMotorModel.MinPosLin.Unit as DistanceUnit;
                            if (input.Load.FeedConstantUnit == "mm")
                            {
                                distanceUnit.UnitEnum = DistanceUnit.DistanceUnitEnum.millimeter;
                            }
                            else if (input.Load.FeedConstantUnit == "m")
                            {
                                distanceUnit.UnitEnum = DistanceUnit.DistanceUnitEnum.meter;
                            }
                            var convMinPos = distanceUnit.ConvertFromSI(minPos);

                            result.NcEncSoftEndMinControl = new NcAxisDefTypeEncoderEncParamSoftEndMinControl()
                            {
                                Enable = true,
                                Range = convMinPos
                            };
                        }
                        if (input.SyncMotorModel != null && input.SyncMotorModel.MaxPosLin != null &&
                            input.SyncMotorModel.MaxPosLin.Unit is DistanceUnit)
                        {
                            // Same conversion as for the minimum, and it also changes the unit
                            // object of the motor model's limit in place.
                            var minPos = input.SyncMotorModel.MaxPosLin.ValueInSI;
                            var distanceUnit = input.SyncMotorModel.MaxPosLin.Unit as DistanceUnit;
                            if (input.Load.FeedConstantUnit == "mm")
                            {
                                distanceUnit.UnitEnum = DistanceUnit.DistanceUnitEnum.millimeter;
                            }
                            else if (input.Load.FeedConstantUnit == "m")
                            {
                                distanceUnit.UnitEnum = DistanceUnit.DistanceUnitEnum.meter;
                            }
                            var convMinPos = distanceUnit.ConvertFromSI(minPos);

                            result.NcEncSoftEndMaxControl =
                                new NcAxisDefTypeEncoderEncParamSoftEndMaxControl()
                                {
                                    Enable = true,
                                    Range = convMinPos
                                };
                        }

                    }

                }
            }
            catch (Exception ex)
            {
                throw;
            }
            // The declared return type is AxisMainResult, so callers must cast to
            // EL7ServoAxisMainResult to read the drive resolution fields.
            return result;
        }

    }// class

    #endregion

}// namespace
