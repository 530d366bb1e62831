using System.Collections.Generic;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Helper of the EL74xx BLDC terminals: one channel with the EL7 CoE object layout of the
    /// AMI8000 helper, plus the terminal fan (0xF800:24) and the BLDC commutation types.
    /// </summary>
    public class EL74xxTcHelper : AMI8000TcHelper
    {
        private const int FanIndex = 0xF800;
        private const int FanSubIndex = 24;

        /// <summary>How a BLDC motor is commutated.</summary>
        public enum BLDCCommutationType
        {
            ENC,
            HALL,
            SENSORLESSSixStep,
            ENCWITHHALLSENSOR,
            INTERNAL,
            FOLLOWING_ERROR,
            // Names of the drive manager's pages that no member above stands for.
            eBLDCCommutationSinusoidal,
            eBLDCCommutationFieldOriented,
            Hamming128Div3,
            Inband_Delta_Sin_128_Div3,
        }

        public EL74xxTcHelper(TwinCATLogic tcLogic)
            : base(tcLogic)
        {
        }

        /// <summary>The commutation type set for the channel (its BLDC commutation type parameter); ENC when it has none.</summary>
        public BLDCCommutationType GetBLDCCommutationType(IDriveTree drvTree, WhichValue wv = WhichValue.SetValue)
        {
            double? dVal = drvTree != null ? (GetParamterPerDMPropName(drvTree, TcLogic.GetOfflineParameterlist(), DriveManagerParaNames.BLDC_CommutationType) as CoEDataItem)?.TryGetDoubleValueInUnit(wv, TcLogic.CurrentCulture) : null;
            return dVal.HasValue && System.Enum.IsDefined(typeof(BLDCCommutationType), (int)dVal.Value) ? (BLDCCommutationType)(int)dVal.Value : BLDCCommutationType.ENC;
        }

        /// <summary>The fan object of the configuration, the given item when it is that object.</summary>
        private CoEDataItem GetFanItem(ParaData paraData)
        {
            CoEDataItem item = paraData as CoEDataItem;
            return item != null && item.Index == FanIndex && item.SubIndex == FanSubIndex ? item : LookupCoEDataItem(TcLogic.GetOfflineParameterlist(), FanIndex, FanSubIndex);
        }

        /// <summary>The fan is on when its set value is 1.</summary>
        internal bool IsFanApplied(IDriveTree drvTree, ParaData paraData)
        {
            double? dVal = drvTree != null ? GetFanItem(paraData)?.TryGetDoubleValueInUnit(WhichValue.SetValue, TcLogic.CurrentCulture, true) : null;
            return dVal.HasValue && (int)dVal.Value == 1;
        }

        /// <summary>Switches the fan in the startup list; true when the command was created or changed.</summary>
        internal bool ApplyFanOnOff(IDriveTree drvTree, ParaData paraData, bool bOn)
        {
            CoEDataItem fan = drvTree != null ? GetFanItem(paraData) : null;
            if (fan == null || !fan.SetDisplayValue(WhichValue.SetValue, bOn ? "1" : "0", TcLogic.CurrentCulture, false, true))
                return false;
            Startuplist.EnsureInitCmdRet ret = TcLogic.Startuplist.EnsureCoEInitCmd(fan, false).Item2;
            if (ret != Startuplist.EnsureInitCmdRet.CreateNew && ret != Startuplist.EnsureInitCmdRet.UpdateExisted)
                return false;
            TcLogic.SaveStartuplist(false, false);
            return true;
        }
    }
}
