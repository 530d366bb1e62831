/*
 * Checks and computes axis settings for EL70x1 stepper drives outside the DriveManager screens.
 * Verify reports the first missing input as an error id. Without a rotary stepper model it only
 * needs the default rotary position resolution. Otherwise it also needs a load and at least one
 * supported drive resolution. GetResult reads Load and CurPosResoFb1 without null checks, fixes
 * the feedback gear ratio at 1:1 and derives the NC position scaling from the load's feed
 * constant, its gear ratio and the current position resolution.
 */
namespace CalreTra.TcDriveManagerLib
{
    using CalreTra.TcDriveBase.Models;
    using System;
    using TwinCAT.Ads;

    /// <summary>
    /// EL70x1 这种旧的伺服驱动器， 这些伺服器有很多坑无法通过DriveManager的画面设置到正确的位置
    /// 由此 用这个类来自己计算 并且填写设置到DM的数据包里面
    /// </summary>
    internal class EL70xxAxisMainBuilder
    {
        public static AxisMainVerifyResult Verify(AxisMainInput input)
        {
            AxisMainVerifyResult ret = new AxisMainVerifyResult();

            if (input == null)
            {
                ret.IsValid = false;
                ret.ErrId = AxisMainVerifyResult.Err_InputIsNull;
                return ret;
            }

            // Without a rotary stepper model only the default rotary resolution is required, and
            // the load and drive resolution checks below are skipped.
            if (input.RotStepperMotorModel == null)
            {
                if (input.DefaultRotaryPosReso == null)
                {
                    ret.IsValid = false;
                    ret.ErrId = AxisMainVerifyResult.Err_DefaultRotPosResoIsNull;
                    return ret;
                }
                else
                {
                    ret.IsValid = true;
                    return ret;
                }
            }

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

            if (input.SupportedDrvPosResos == null || input.SupportedDrvPosResos.Count == 0)
            {
                ret.ErrId = AxisMainVerifyResult.Err_DrvHasNoSupportedPosResos;
                ret.IsValid = false;
                return ret;
            }

            ret.IsValid = true;
            return ret;
        }

        public static AxisMainResult GetResult(AxisMainInput input)
        {
            AxisMainResult ret = null;
            try
            {
                ret = new AxisMainResult();
                // For any other motor model the result is returned with both fields left unset.
                if (input.MotorModel != null && input.MotorModel is RotaryStepperMotorModel)
                {
                    ret.DrvGearRatioFb1 = new GearRatio() { Rg = 1, Rm = 1 };
                    double scalingFecFactor = input.Load.FeedConstant;
                    long numerator = input.Load.GearRatioLoadSide;
                    long denominator = input.Load.GearRatioMotorSide;
                    DMUtil.CancellingOut(ref numerator, ref denominator);

                    // Scaling = FeedConstant * loadGear * resoDenominator / (motorGear *
                    // resoNumerator); e.g. feed constant 5, gear 1:2 and resolution 1/1000 give 5
                    // * 1 * 1000 / (2 * 1) = 2500. The gear ratio is reduced before multiplying,
                    // which keeps the long product smaller.
                    long nume = numerator * (long)input.CurPosResoFb1.Denominator;
                    long deno = denominator;
                    DMUtil.CancellingOut(ref nume, ref deno);

                    double finalNume = scalingFecFactor * nume;
                    double finalDeno = input.CurPosResoFb1.Numerator * deno;
                    ret.NcPosScaling = new ScalingFactor() { Numerator = finalNume, Denominator = finalDeno };
                }
            }
            catch (Exception)
            {
                throw;
            }
            return ret;
        }
    }
}
