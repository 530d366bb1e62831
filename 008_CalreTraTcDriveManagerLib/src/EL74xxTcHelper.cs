using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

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
            return GetBLDCCommutationType(drvTree != null ? GetParamterPerDMPropName(drvTree, TcLogic.GetOfflineParameterlist(), DriveManagerParaNames.BLDC_CommutationType) : null, wv);
        }

        /// <summary>The commutation type that the channel's commutation type parameter holds; ENC when it holds none.</summary>
        public BLDCCommutationType GetBLDCCommutationType(ParaData commutationType, WhichValue wv = WhichValue.SetValue)
        {
            double? dVal = (commutationType as CoEDataItem)?.TryGetDoubleValueInUnit(wv, TcLogic.CurrentCulture);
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

        /// <summary>
        /// Stores the commutation type in the start-up list, then switches the sensor supplies that the type
        /// needs (see EnsureFeedbackDueToCommutationType); true when a start-up command was created or changed.
        /// </summary>
        public bool ConfigureFeedbackDueToCommutationType(IDriveTree drvTree, ParaData commutationType)
        {
            if (drvTree == null || !(commutationType is CoEDataItem item))
                return false;
            bool stored = EnsureInitCmd(item);
            if (stored)
                TcLogic.SaveStartuplist(false, false);
            return EnsureFeedbackDueToCommutationType(drvTree, commutationType) | stored;
        }

        /// <summary>
        /// Keeps the encoder supply on for the commutation types that read the encoder (ENC, ENCWITHHALLSENSOR) and the
        /// Hall sensor supply on for those that read the Hall sensors (HALL, ENCWITHHALLSENSOR), each off otherwise;
        /// true when a start-up command was created or changed.
        /// </summary>
        public bool EnsureFeedbackDueToCommutationType(IDriveTree drvTree, ParaData commutationType)
        {
            BLDCCommutationType type = GetBLDCCommutationType(commutationType);
            bool changed = EnsureSupply(drvTree, DriveManagerParaNames.BLDC_Enc_EnablePowerSupply, type == BLDCCommutationType.ENC || type == BLDCCommutationType.ENCWITHHALLSENSOR);
            changed |= EnsureSupply(drvTree, DriveManagerParaNames.BLDC_HALL_EnablePowerSupply, type == BLDCCommutationType.HALL || type == BLDCCommutationType.ENCWITHHALLSENSOR);
            if (changed)
                TcLogic.SaveStartuplist(false, false);
            return changed;
        }

        private bool EnsureSupply(IDriveTree drvTree, string propName, bool bOn)
        {
            CoEDataItem supply = drvTree != null ? GetParamterPerDMPropName(drvTree, TcLogic.GetOfflineParameterlist(), propName) as CoEDataItem : null;
            if (supply == null || !supply.SetDisplayValue(WhichValue.SetValue, bOn ? "1" : "0", TcLogic.CurrentCulture, true, false))
                return false;
            return EnsureInitCmd(supply);
        }

        /// <summary>Adds or updates the item's start-up command; true when it was created or changed.</summary>
        private bool EnsureInitCmd(CoEDataItem item)
        {
            Startuplist.EnsureInitCmdRet ret = TcLogic.Startuplist.EnsureCoEInitCmd(item).Item2;
            return ret == Startuplist.EnsureInitCmdRet.CreateNew || ret == Startuplist.EnsureInitCmdRet.UpdateExisted;
        }

        /// <summary>The feedback parameters of the channel that the drive must hold as configured.</summary>
        private static readonly string[] FeedbackParaNames = { DriveManagerParaNames.BLDC_CommutationType, DriveManagerParaNames.BLDC_Enc_Type,
            DriveManagerParaNames.BLDC_Enc_PosResolution, DriveManagerParaNames.BLDC_Enc_Direction, DriveManagerParaNames.BLDC_HALL_Phasing, DriveManagerParaNames.BLDC_HALL_CommutationAdjust };

        /// <summary>
        /// Reads the channel's feedback parameters from the drive and compares them with the configured ones: null when
        /// the channel has none or they cannot be read; invalid, naming each parameter the drive holds otherwise.
        /// </summary>
        public async Task<VerifyResult> OnlineEvaluateChannelFeedback(IDriveTree drvTree, int nBlock)
        {
            List<CoEDataItem> paras = drvTree is DMInverterChannelType ? FeedbackParaNames.Select(n => GetParamterPerDMPropName(drvTree, TcLogic.GetOfflineParameterlist(), n, nBlock) as CoEDataItem).Where(p => p != null).ToList() : new List<CoEDataItem>();
            if (paras.Count == 0 || !await TcLogic.UploadParameters(paras.Cast<ParaData>().ToList(), ((DMInverterChannelType)drvTree).ChnId))
                return null;
            string diffs = string.Join("\r\n", paras.Where(p => p.GetDisplayValue(WhichValue.ActValue) != p.GetDisplayValue(WhichValue.SetValue))
                .Select(p => string.Format("{0}: {1} ({2} configured)", p.Name, p.GetDisplayValue(WhichValue.ActValue), p.GetDisplayValue(WhichValue.SetValue))));
            return new VerifyResult() { IsValid = diffs.Length == 0, ErrMessage = diffs };
        }
    }
}
