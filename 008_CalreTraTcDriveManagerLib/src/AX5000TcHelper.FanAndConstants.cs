/*
 * Supports AX5000 drives: one method sets a single bit of parameter P-0-0204 and records it in the
 * startup list, and the rest holds shared constants, IDN indices, unit strings and static mapping
 * lists. ApplyFanOnOff takes the P-0-0204 item either from the given parameter or from the offline
 * parameter list. It then writes the bit, ensures a SoE init command for the item's top-level
 * parameter, and saves the startup list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalreTra.TcBaseData;
using CalreTra.TcDriveBase;
using Privalix.TcDriveCommon;

namespace CalreTra.TcDriveManagerLib
{
    #region AX5000TcHelper

    // Global function helpers

    public partial class AX5000TcHelper : TcDriveHelperBase, ITcDriveHelper
    {
        /// <summary>
        /// Returns true only when the bit was accepted and the startup list gained or updated an
        /// init command and was saved. A null tree, a missing parameter or a rejected value all
        /// give false.
        /// </summary>
        internal bool ApplyFanOnOff(IDriveTree drvTree, ParaData paraData, bool bOn)
        {
            bool bRet = false;
            if (drvTree != null)
            {
                SoEDataItem SpDatItem_AL_Control_Option = null;
                // The target is sub item "Bit6" of P-0-0204. The passed parameter is used only if
                // both its index and its sub item path match.
                int nIndex_P204_ALControlOption = SoE.GetIDNfromStr("P-0-0204");
                string strSubItemPath_P204_ALControlOption = "Bit6";
                // from current parameter data
                if (paraData != null && (paraData is SoEDataItem) &&
                    (paraData.Index == nIndex_P204_ALControlOption &&
                    ((SoEDataItem)paraData).SubItemPath == strSubItemPath_P204_ALControlOption))
                {
                    SpDatItem_AL_Control_Option = (SoEDataItem)paraData;
                }
                else
                {
                    // Fallback when the caller's parameter is another item. If the lookup finds
                    // nothing, the item stays null and the method returns false.
                    List<ParaData> parameters = TcLogic.GetOfflineParameterlist();
                    SpDatItem_AL_Control_Option = LookupSoEDataItem(parameters, nIndex_P204_ALControlOption, strSubItemPath_P204_ALControlOption);
                }
                if (SpDatItem_AL_Control_Option != null)
                {
                    // bOn true writes "1" and false writes "0". The text is parsed with the
                    // current culture into element 0.
                    int nBit6_FanOnOffDisplayedFalColor = bOn ? 1 : 0;
                    if (SpDatItem_AL_Control_Option.SetDisplayValue(0, WhichValue.SetValue, nBit6_FanOnOffDisplayedFalColor.ToString(), TcLogic.CurrentCulture, false))
                    {
                        // The init command is built from the top-level parameter, so the startup
                        // entry carries the whole P-0-0204 value rather than only the bit.
                        Tuple<EthernCATSlaveMailboxSoEInitCmd, Startuplist.EnsureInitCmdRet> RetEnsureSoEInitCmd = TcLogic.Startuplist.EnsureSoEInitCmd(0, (SoEData)SpDatItem_AL_Control_Option.GetTopPara(), true);
                        // Any other result skips the save and leaves the method returning false,
                        // even though the parameter value has already changed.
                        if (RetEnsureSoEInitCmd.Item2 == Startuplist.EnsureInitCmdRet.CreateNew ||
                            RetEnsureSoEInitCmd.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                        {
                            TcLogic.SaveStartuplist(false, false);
                            bRet = true;
                        }
                    }
                }
            }
            return bRet;
        }

        public static readonly string AX5XXX_LEVEL2_PASSWORD = "AX5000";
        public static readonly string AX5XXX_LEVEL1_UNLOCKED = "Level 1 unlocked";
        public static readonly string AX5XXX_LEVEL2_UNLOCKED = "Level 2 unlocked";
        public static readonly int DefaultSynDrvIpeakToIn = 2;

        public static readonly int PdoIndexOffsetForSoEChannel = 0x1000;

        /// <summary>
        /// These static mapping lists are shared by every helper instance.
        /// </summary>
        private static List<MotorDataSheetMapping> motorMappingList = new List<MotorDataSheetMapping>();
        private static List<MotorBrakeDataSheetMapping> motorBrakeMappingList = new List<MotorBrakeDataSheetMapping>();
        private static List<MotorTemeratureSensorDataSheetMapping> motorTemperatureSensorMappingList = new List<MotorTemeratureSensorDataSheetMapping>();
        private static List<FeedbackDataSheetMapping> feedbackMappingList = new List<FeedbackDataSheetMapping>();
        private static BrakeResistorDataSheetMapping dsBRmapping = null;

        /// <summary>
        /// Maps channel 0 and channel 1 to the connector numbers that belong to each.
        /// </summary>
        private static readonly Dictionary<int, List<int>> ChannelDependedConnectors = new Dictionary<int, List<int>>
        {
            { 0, new List<int>(){ 3, 4, 14, 41 } },
            { 1, new List<int>(){ 5, 6, 24, 42 } },
        };

        #region [S/P-100]

        internal static string S100Unit_Aper_RadperS = "A/(rad/s)";
        /// <summary>
        /// The "|" separates two alternative unit forms, a rotary one and a linear one.
        /// </summary>
        internal static string S100Unit_Nmper_RadperS_or_Nper_mpers = "Nm/(rad/s)|N/(m/s)";

        #endregion

        #region [S/P-Feedbacks]

        /// <summary>
        /// S-0-0051
        /// </summary>
        private static readonly int nIndex_S51_Fb1ActPos = 51;
        private static readonly int nIndex_S53_Fb2ActPos = 53;
        private static readonly int nIndex_S189_FollowingDist = 189;
        private static readonly int nIndex_S84_TorqueAct = 84;
        private static readonly int nIndex_S80_TorqueCmd = 80;

        /// <summary>
        /// These P indices are converted from their text form when the type is initialised, while
        /// the S indices are written as plain numbers.
        /// </summary>
        private static readonly int nIndex_P484_LowVeloLimit = SoE.GetIDNfromStr("P-0-0484");
        private static readonly int nIndex_P485_HighVeloLimit = SoE.GetIDNfromStr("P-0-0485");
        private static readonly int nIndex_S36_VeloCmd = 36;
        private static readonly int nIndex_S47_PosCmd = 47;

        #endregion [S/P-Feedbacks]

        // Advanced Tuning
        private static readonly string IDN_Advancedtuning = "P-0-0650";
        /// <summary>
        /// These IDNs stay as strings and are converted only where they are used.
        /// </summary>
        private static readonly string IDN_Advancedtuning_Config_Result = "P-0-0651";
        private static readonly string IDN_AnalysisAdvancedtuningAccess = "P-0-0652";
        private static readonly string IDN_AnalysisAdvancedtuningAccess_Config_Result = "P-0-0653";
        /// <summary>
        /// These use the same "|" convention, with the rotary unit first and the linear unit
        /// second.
        /// </summary>
        internal static readonly string AdvancedTuningUnit_deg_mm = "deg|mm";
        internal static readonly string AdvancedTuningUnit_rpm_mmpers = "rpm|mm/s";
        internal static readonly string AdvancedTuningUnit_0_0001kgm2_kg = "*0.0001 kgm^2|kg";
    }

    #endregion AX5000TcHelper

}
