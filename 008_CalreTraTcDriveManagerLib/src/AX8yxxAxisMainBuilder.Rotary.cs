using System.Collections.Generic;

namespace CalreTra.TcDriveManagerLib
{
    internal partial class AX8yxxAxisMainBuilder
    {
        /// <summary>The rotary (power of 2) resolutions the drive supports.</summary>
        static Dictionary<double, string> GetRotReasonablePosResos(AX8yxxAxisMainInput input)
        {
            return AX8000TcHelper.GetExpectedPosResosDic(input.SupportedDrvPosResos, TcDriveHelperBase.PositionResolutionTypRot);
        }

        /// <summary>
        /// Following error window of a rotary axis: one motor revolution in increments of feedback
        /// 1 on the load side (times Rg/Rm), capped at 2^30.
        /// </summary>
        static double GetRotDrvFollowingErr(AX8yxxAxisMainInput input, AX8yxxAxisMainResult ret)
        {
            double dPerRev = ret.DrvPosResoFb1 != null && ret.DrvPosResoFb1.Denominator > 0 ? ret.DrvPosResoFb1.Numerator / ret.DrvPosResoFb1.Denominator : System.Math.Pow(2, 20);
            double dGear = ret.DrvGearRatioFb1 != null && ret.DrvGearRatioFb1.Rm > 0 ? (double)ret.DrvGearRatioFb1.Rg / ret.DrvGearRatioFb1.Rm : 1;
            return System.Math.Min(dPerRev * dGear, System.Math.Pow(2, 30));
        }
    }
}
