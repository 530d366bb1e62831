using System;
using System.Collections.Generic;
using CalreTra.TcBaseData;

namespace CalreTra.TcDriveManagerLib
{
    public partial class ELNewStepperDriveHelper
    {
        /// <summary>
        /// 2^n increments a revolution for each number n of single turn bits of feedback 1 that
        /// its parameter allows (TrySetPositionResolution writes that exponent); 2^20 alone when
        /// the limits cannot be read.
        /// </summary>
        public Dictionary<double, string> GetSupportedPositionResolutionsDic(IDriveTree drvTree)
        {
            if (!(drvTree is DMInverterChannelType))
                return null;
            CoEDataItem bitsItem = GetParamterPerDMPropName(drvTree, TcLogic.GetOfflineParameterlist(), DriveManagerParaNames.Feedback1_SingleTurnBits) as CoEDataItem;
            double? min = bitsItem?.TryGetDoubleValueInUnit(WhichValue.MinValue, TcLogic.CurrentCulture, false);
            double? max = bitsItem?.TryGetDoubleValueInUnit(WhichValue.MaxValue, TcLogic.CurrentCulture, false);
            int nFrom = min.HasValue && max.HasValue ? Math.Max(1, (int)min.Value) : 20;
            int nTo = min.HasValue && max.HasValue ? Math.Min(32, (int)max.Value) : 20;
            Dictionary<double, string> resolutions = new Dictionary<double, string>();
            for (int nPow = nFrom; nPow <= nTo; nPow++)
            {
                long lRes = (long)Math.Pow(2, nPow);
                resolutions.Add(lRes, string.Format("{0} (2{1})", lRes, Extra.ToSuperscriptNumber(nPow)));
            }
            return resolutions;
        }
    }
}
