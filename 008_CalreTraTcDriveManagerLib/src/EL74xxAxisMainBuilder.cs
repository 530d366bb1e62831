/*
 * Checks an axis input and derives the position and velocity scaling and encoder masks for a
 * rotary motor. Verify checks the input step by step and stops at the first missing item,
 * returning its error id. GetResult builds the position scaling fraction from the load's feed
 * constant, its gear ratio and the current feedback position resolution. It then derives velocity
 * scaling from that fraction.
 */
using System;
using TwinCAT.TypeSystem;
using static CalreTra.TcDriveManagerLib.AxisMainResult;

namespace CalreTra.TcDriveManagerLib
{
    public class EL74xxAxisMainBuilder
    {
        public static AxisMainVerifyResult Verify(AxisMainInput input)
        {
            AxisMainVerifyResult result = new AxisMainVerifyResult();
            if (input == null)
            {
                result.IsValid = false;
                result.ErrId = AxisMainVerifyResult.Err_InputIsNull;
                return result;
            }
            // Without a BLDC motor model only the default rotary resolution is needed; Load and
            // the supported resolutions are not checked.
            if (input.BldcMotorModel == null)
            {
                //offline with only default pos reso
                if (input.DefaultRotaryPosReso == null)
                {
                    result.IsValid = false;
                    result.ErrId = AxisMainVerifyResult.Err_DefaultRotPosResoIsNull;
                    return result;
                }
                else
                {
                    result.IsValid = true;
                    return result;
                }
            }
            //online mode needs a bldc motor
            //rotary
            if(input.Load==null)
            {
                result.IsValid = false;
                result.ErrId = AxisMainVerifyResult.Err_LoadIsNull;
                return result;
            }
            if(input.DefaultRotaryPosReso==null)
            {
                result.IsValid = false;
                result.ErrId = AxisMainVerifyResult.Err_DefaultRotPosResoIsNull;
                return result;
            }
            // A null list and an empty list fail with the same error id.
            if(input.SupportedDrvPosResos==null || input.SupportedDrvPosResos.Count==0)
            {
                result.ErrId = AxisMainVerifyResult.Err_DrvHasNoSupportedPosResos;
                result.IsValid = false;
                return result;
            }
            result.IsValid = true;
            return result;
        }
        public static AxisMainResult GetResult(AxisMainInput input)
        {
            AxisMainResult result = null;
            try
            {
                result=new AxisMainResult();
                // Reads MotorModel, not BldcMotorModel; for a non-rotary or null model the result
                // keeps its default field values.
                if(input.MotorModel!=null && input.MotorModel.IsRotary)
                {
                    result.DrvGearRatioFb1 = new GearRatio { Rg = 1.0, Rm = 1.0 };
                    double loadScale = input.Load.FeedConstant;
                    long numerator = input.Load.GearRatioLoadSide;
                    long denominator = input.Load.GearRatioMotorSide;
                    // The gear pair is cancelled out before it is multiplied by the resolution
                    // denominator, so the long product stays smaller.
                    DMUtil.CancellingOut(ref numerator, ref denominator);
                    long tmpNumerator = numerator * (long)input.CurPosResoFb1.Denominator;
                    long tmpDenominator = denominator;
                    DMUtil.CancellingOut(ref tmpNumerator, ref tmpDenominator);
                    // Scaling is feed × loadGear × resoDenominator / (resoNumerator × motorGear);
                    // e.g. feed 360, gear 1:1, resolution 4096/1 gives 360/4096 ≈ 0.0879 per
                    // increment.
                    double finalNumerator = loadScale * tmpNumerator;
                    double finalDenominator = input.CurPosResoFb1.Numerator * tmpDenominator;
                    result.NcPosScaling = new ScalingFactor { Numerator = finalNumerator, Denominator = finalDenominator };
                    //4294967295  = 2^32 -1
                    UInt64 NcEncMask = 4294967295;
                    result.NcEncMask=NcEncMask;
                    //mc encoder mask is 31 bit unsigned. 
                    int McEncMask = Int32.MaxValue;
                    result.McEncMask=McEncMask;
                    // The sub mask is the resolution numerator minus one, e.g. 4096 gives 4095.
                    result.NcEncSubMask = (UInt64)input.CurPosResoFb1.Numerator-1;
                    //125 is a hardcoded constant!
                    double TimeTicks_Ms = 125;
                    // With the 4096 example this is 360/4096 ≈ 0.0879, and the NC value below
                    // becomes about 10.99.
                    result.McVeloScaling = 360/finalDenominator;
                    //Scaling for conversion of velocity (mc:360/Denominator, nc:mc*timeTicks)
                    result.NcVeloScaling = result.McVeloScaling* TimeTicks_Ms;
                }
            }
            catch (Exception)
            {
                // A bare throw keeps the original stack trace, and no partial result is returned.
                throw;
            }
            return result;
        }
    }
}
