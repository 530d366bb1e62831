/*
 * Holds constants and helper types for the AX8000 drive helper, plus code that checks autotuning
 * preconditions and keeps field weakening settings in step with drive parameters. FPGA encoder
 * support is decoded from a 32-bit word: FPGAScanEncConfig splits it into a configuration id and
 * an FPGAScanEncCombination, whose flag bits yield FPGAEncInstance entries listing the feedback
 * module ids each encoder accepts. The response classes form a chain: the base class parses the
 * status, CommandCheckResponse adds an error flag and an error code, and the derived classes read
 * a commutation offset or a Bode plot only on error-free completions. UpdateFieldWeakeningSettings
 * copies offline parameter set values into a block's FieldWeakeningSetting and rebuilds its
 * supported modes. TrySetFieldWeakeningSettingsPara writes a user value back to the parameter,
 * ensures its startup init command, saves the startup list when needed and marks the drive dirty.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TwinCAT.Ads;
using CalreTra.TcBaseData;
using System.Collections.Concurrent;
using Privalix.TcMbxGateway;
using CalreTra.TcDriveManagerLib.Exceptions;
using System.Linq;
using CalreTra.TcDriveBase;


namespace CalreTra.TcDriveManagerLib
{
    #region public partial class AX8000TcHelper : CoETcDriveHelperBase, ITcDriveHelper

    public partial class AX8000TcHelper : CoETcDriveHelperBase, ITcDriveHelper
    {
        #region private class AX8000FeedbackInfo : CiA402.FeedbackInfo

        /// <summary>
        /// Adds a simulation flag to the base FeedbackInfo, which is false after construction until
        /// something sets it.
        /// </summary>
        private class AX8000FeedbackInfo : FeedbackInfo
        {
            internal bool IsSimulation = false;
            public AX8000FeedbackInfo() : base() { }
        }

        #endregion

        #region Static stuff

        /// <summary>
        /// These slot numbers are channel-relative bases. CheckAutotuningFilterSlots adds ChnId
        /// times GetSlotOffsetAtAnotherChannel() to the four filter slots to reach the matching
        /// slots of another channel.
        /// </summary>
        public static readonly int SlotNr_Filter1 = 43;
        public static readonly int SlotNr_Filter2 = 44;
        public static readonly int SlotNr_Filter3 = 45;
        public static readonly int SlotNr_Filter4 = 46;
        public static readonly int SlotNr_Motor = 54;
        public static readonly int SlotNr_Feedback1 = 55;
        public static readonly int SlotNr_Feedback2 = 56;

        //Device Type specific information
        public static readonly uint ModuleId_Motor_SynRot = 22000;
        public static readonly uint ModuleId_Motor_SynLin = 22001;
        public static readonly uint ModuleId_Motor_AsynRot = 22003;
        /// <summary>
        /// Feedback module ids come in rotary/linear pairs, and FPGAScanEncCombination groups each
        /// pair under one encoder flag. ContainsModuleIdLowWord compares against these values
        /// directly, which works because each of them is below 65536 and so equals its own low
        /// word. The simulation id belongs to no FPGA instance.
        /// </summary>
        public static readonly uint ModuleId_Feedback_OCT_Rotary = 23001;
        public static readonly uint ModuleId_Feedback_OCT_Linear = 23002;

        public static readonly uint ModuleId_Feedback_EnDat22_Rotary = 23003;
        public static readonly uint ModuleId_Feedback_EnDat22_Linear = 23004;

        public static readonly uint ModuleId_Feedback_BiSSC_Rotary = 23007;
        public static readonly uint ModuleId_Feedback_BiSSC_Linear = 23008;

        public static readonly uint ModuleId_Feedback_EnDat30_Rotary = 23009;
        public static readonly uint ModuleId_Feedback_EnDat30_Linear = 23010;

        public static readonly uint ModuleId_Feedback_Incremental_Rotary = 23011; //rotary
        public static readonly uint ModuleId_Feedback_Incremental_Linear = 23012; //linear

        public static readonly uint ModuleId_Feedback_Simulation_Rotary = 23005; //Simulation only for Rotary

        /// <summary>
        /// CheckAutotuningFilterSlots compares this id only by low word, so a filter module ident
        /// matches here whatever its high word holds.
        /// </summary>
        public static readonly uint ModuleId_Filter = 11000;
        /// <summary>
        /// At 1000 counts per millimetre, a linear distance of 2.5 mm corresponds to 2500 counts.
        /// </summary>
        public static readonly uint PositionResolutionNum_Linear = 1000; // 1000 counts/mm;

        public static readonly int StartupCRCObjectIndex = 11293;
        public static readonly int StartupCRCObjectSubIndex = 2;

        /// <summary>
        /// The default Ipeak:Irms ratio for synchronous drives in dependence on device type and version
        /// </summary>
        public static readonly int DefaultSynDrvIpeakToIn = 3;

        /// <summary>
        /// Because these lists are static, every AX8000TcHelper instance shares them; they start
        /// empty here.
        /// </summary>
        private static List<MotorDataSheetMapping> motorMappingList = new List<MotorDataSheetMapping>();
        private static List<MotorBrakeDataSheetMapping> motorBrakeMappingList = new List<MotorBrakeDataSheetMapping>();
        private static List<MotorTemeratureSensorDataSheetMapping> motorTemperatureSensorMappingList = new List<MotorTemeratureSensorDataSheetMapping>();
        private static List<FeedbackDataSheetMapping> feedbackMappingList = new List<FeedbackDataSheetMapping>();
        private static List<BrakeResistorDataSheetMapping> dsBRmappingList = new List<BrakeResistorDataSheetMapping>();

        private static readonly byte EnDat3_DefaultSelectedSlaveAddress = 0x01;

        /// <summary>
        /// Each code sets exactly two encoder bits. The list order follows ConfigId 1 to 7 in
        /// FPGAScanEncConfig.IsValid. For example, the fifth entry 0x12 has bits 0x02 and 0x10,
        /// which are the HasEnDat22 and HasEnDat3 pair that ConfigId 5 requires.
        /// </summary>
        private static readonly List<FPGAScanEncCombination> PossibleEncFpgaCombination = new List<FPGAScanEncCombination>()
        {
            new FPGAScanEncCombination(0x03), //HSD + EnDat 2.2
            new FPGAScanEncCombination(0x05), //HSD + BiSSC
            new FPGAScanEncCombination(0x09), //HSD + Incremental
            new FPGAScanEncCombination(0x11), //HSD + EnDat3
            new FPGAScanEncCombination(0x12), //EnDat2.2 + EnDat3
            new FPGAScanEncCombination(0x14), //BiSSC + EnDat3
            new FPGAScanEncCombination(0x18)  //Inc. + EnDat3
        };

        private static readonly int INDEX_Advancedtuning = 12300;
        private static readonly int INDEX_Advancedtuning_Config = 12301;
        #endregion Static stuff

        #region public class FPGAScanEncConfig
        /// <summary>
        /// Splits one 32-bit word into a configuration id in the high half and an encoder
        /// combination code in the low half.
        /// </summary>
        public class FPGAScanEncConfig
        {
            public FPGAScanEncConfig(uint data)
            {
                // Example: data 0x00050012 gives ConfigId 5 and a combination built from code
                // 0x12.
                ConfigId = (ushort)((data & 0xFFFF0000) >> 16);
                FPGACombination = new FPGAScanEncCombination((ushort)(data & 0xFFFF));
            }

            public ushort ConfigId { get; private set; }

            public FPGAScanEncCombination FPGACombination { get; private set; }

            /// <summary>
            /// Each known ConfigId demands two specific encoder flags, and other set bits are not
            /// examined, so code 0x07 with ConfigId 1 still passes. ConfigId 0 or any value above 7
            /// returns false. In the example above, ConfigId 5 with 0x12 has HasEnDat3 and
            /// HasEnDat22, so the result is true.
            /// </summary>
            public bool IsValid()
            {
                if (FPGACombination == null)
                {
                    return false;
                }
                switch (ConfigId)
                {
                    case 1:
                        return FPGACombination.HasHpfDsl && FPGACombination.HasEnDat22;
                    case 2:
                        return FPGACombination.HasHpfDsl && FPGACombination.HasBiSSc;
                    case 3:
                        return FPGACombination.HasHpfDsl && FPGACombination.HasIncEnc;
                    case 4:
                        return FPGACombination.HasHpfDsl && FPGACombination.HasEnDat3;
                    case 5:
                        return FPGACombination.HasEnDat3 && FPGACombination.HasEnDat22;
                    case 6:
                        return FPGACombination.HasEnDat3 && FPGACombination.HasBiSSc;
                    case 7:
                        return FPGACombination.HasEnDat3 && FPGACombination.HasIncEnc;
                    default:
                        return false;
                }
            }
        }
        #endregion

        #region public class FPGAScanEncCombination
        public class FPGAScanEncCombination
        {
            /// <summary>
            /// Decodes the code bit by bit: masks 0x01, 0x02, 0x04, 0x08 and 0x10 map to HasHpfDsl,
            /// HasEnDat22, HasBiSSc, HasIncEnc and HasEnDat3. Bits 5 to 15 are shifted down into
            /// rsvd, so 0x0020 gives rsvd 1.
            /// </summary>
            public FPGAScanEncCombination(ushort combinationCode)
            {
                CombinationCode = combinationCode;
                HasHpfDsl = (combinationCode & 0x01) == 0x01;
                HasEnDat22 = (combinationCode & 0x02) == 0x02;
                HasBiSSc = (combinationCode & 0x04) == 0x04;
                HasIncEnc = (combinationCode & 0x08) == 0x08;
                HasEnDat3 = (combinationCode & 0x10) == 0x10;
                rsvd = (ushort)((combinationCode & 0xFFE0) >> 5);

                // One FPGAEncInstance is added per set flag, in ascending bit order, and its Id
                // equals that flag's mask. For code 0x11 the list holds Id 0x01 followed by Id
                // 0x10.
                FPGAEncInstances = new List<FPGAEncInstance>();
                if (HasHpfDsl)
                {
                    FPGAEncInstances.Add(new FPGAEncInstance() { Id = 0x01, Scannable = true, ModuleLowWordIdList = new List<uint>() { ModuleId_Feedback_OCT_Rotary, ModuleId_Feedback_OCT_Linear } });
                }
                if (HasEnDat22)
                {
                    FPGAEncInstances.Add(new FPGAEncInstance() { Id = 0x02, Scannable = true, ModuleLowWordIdList = new List<uint>() { ModuleId_Feedback_EnDat22_Rotary, ModuleId_Feedback_EnDat22_Linear } });
                }
                if (HasBiSSc)
                {
                    // The BiSS-C and incremental instances are marked not scannable. The HPF DSL,
                    // EnDat 2.2 and EnDat3 instances are scannable.
                    FPGAEncInstances.Add(new FPGAEncInstance() { Id = 0x04, Scannable = false, ModuleLowWordIdList = new List<uint>() { ModuleId_Feedback_BiSSC_Rotary, ModuleId_Feedback_BiSSC_Linear } });
                }
                if (HasIncEnc)
                {
                    FPGAEncInstances.Add(new FPGAEncInstance() { Id = 0x08, Scannable = false, ModuleLowWordIdList = new List<uint>() { ModuleId_Feedback_Incremental_Rotary, ModuleId_Feedback_Incremental_Linear } });
                }
                if (HasEnDat3)
                {
                    FPGAEncInstances.Add(new FPGAEncInstance() { Id = 0x10, Scannable = true, ModuleLowWordIdList = new List<uint>() { ModuleId_Feedback_EnDat30_Rotary, ModuleId_Feedback_EnDat30_Linear } });
                }
            }

            public ushort CombinationCode { get; private set; }
            public bool HasHpfDsl { get; private set; }
            public bool HasEnDat22 { get; private set; }
            public bool HasBiSSc { get; private set; }
            public bool HasIncEnc { get; private set; }
            public bool HasEnDat3 { get; private set; }
            public ushort rsvd { get; private set; }

            public List<FPGAEncInstance> FPGAEncInstances { get; private set; }

            /// <summary>
            /// Searches every instance's id list in order and returns on the first hit. Callers
            /// must pass the low word of a module ident, because the lists hold only these small
            /// ids. If no flag bit is set, the instance list is empty and the result is false.
            /// </summary>
            public bool ContainsModuleIdLowWord(uint nModuleIdLowWord)
            {
                foreach (FPGAEncInstance instance in FPGAEncInstances)
                {
                    if (instance.ModuleLowWordIdList.Contains(nModuleIdLowWord))
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        #endregion

        #region public class FPGAEncInstance
        public class FPGAEncInstance
        {
            public ushort Id { get; set; }
            public bool Scannable { get; set; }
            public List<uint> ModuleLowWordIdList { get; set; }
        }
        #endregion

        #region private class PositionOffsetResponse
        /// <summary>
        /// A plain holder with four single-byte fields followed by two 32-bit ints, declared in
        /// this order. It parses nothing itself.
        /// </summary>
        private class PositionOffsetResponse
        {
            public byte coeCmdStatus;
            public byte rsvd1;
            public byte ErrorCodeAsAnswer;
            public byte rsvd2;
            public int DataStateOrErrorCode;
            public int PositionOffset;
        }
        #endregion

        #region private class CommandCheckResponse : CoETcDriveHelperBase.CoECmdResponse
        /// <summary>
        /// Extends the base response parse with an error flag at byte 2, a reserved byte at byte 3
        /// and, for error responses, a 32-bit error code.
        /// </summary>
        private class CommandCheckResponse : CoETcDriveHelperBase.CoECmdResponse
        {
            protected byte bErrorCode = 0;
            protected byte resv1 = 0;
            internal uint? nErrCode = null;

            public CommandCheckResponse(byte[] byteArr, int nByteCount) : base(byteArr, nByteCount)
            {
                // Nothing beyond the base parse is read unless the array really holds nByteCount
                // bytes and that count covers bytes 0 to 3.
                if (byteArr.Length >= nByteCount && nByteCount >= 4)
                {
                    bErrorCode = byteArr[2];
                    resv1 = byteArr[3];
                    // The error code at bytes 4 to 7 is read only when the status reports an error
                    // with response data and the flag byte is 1. Otherwise nErrCode stays null,
                    // which lets callers tell "no code" apart from a code of 0.
                    if (nByteCount >= 8 && status == CoE.CoeCmdStatus_CmdCompletedErrorRespDataAvailable && bErrorCode == 1)
                    {
                        nErrCode = BitConverter.ToUInt32(byteArr, 4);
                    }
                }
            }
        }
        #endregion

        #region private class CommutationCheckResult : CommandCheckResponse
        private class CommutationCheckResult : CommandCheckResponse
        {
            internal ushort? nCommutationOffset = null;

            /// <summary>
            /// On an error-free completion with data and error flag 0, the commutation offset is
            /// the 16-bit value at bytes 4 and 5. Any other response leaves the offset null.
            /// </summary>
            public CommutationCheckResult(byte[] byteArr, int nByteCount) : base(byteArr, nByteCount)
            {
                if (byteArr.Length >= nByteCount && nByteCount >= 8 && status == CoE.CoeCmdStatus_CmdCompletedNoErrorRespDataAvailable && bErrorCode == 0)
                {
                    nCommutationOffset = BitConverter.ToUInt16(byteArr, 4);
                }
            }
        }
        #endregion

        #region private class AdvancedTuningCheckResult : CommandCheckResponse
        /// <summary>
        /// Parses a Bode plot payload. The header holds the frequency resolution and the point
        /// count, followed by two Int16 tables of equal length, with the second table directly
        /// after the first.
        /// </summary>
        private class AdvancedTuningCheckResult : CommandCheckResponse
        {
            internal DMAdvancedTuningBodePlotModel bodeModel;

            public AdvancedTuningCheckResult(byte[] byteArr, int nByteCount) : base(byteArr, nByteCount)
            {
                if (byteArr.Length >= nByteCount && nByteCount >= 14 && status == CoE.CoeCmdStatus_CmdCompletedNoErrorRespDataAvailable && bErrorCode == 0)
                {
                    // Reading bytes 8..13 needs the 14 bytes checked above.
                    float fFreqResolution = BitConverter.ToSingle(byteArr, 8);
                    ushort nFreqNumber = BitConverter.ToUInt16(byteArr, 12);
                    bodeModel = new DMAdvancedTuningBodePlotModel(fFreqResolution, nFreqNumber);

                    // The tables start at byte 16 with two bytes per point. Example: FreqNumber
                    // 100 puts the second table at 16 + 200 = 216 and needs an nByteCount of at
                    // least 416.
                    int nFirstTableOffset = 16;
                    byte nValueSize = 2;
                    int nSecondTableOffset = nFirstTableOffset + bodeModel.FreqNumber * nValueSize;
                    // A payload too short for both tables yields a null bodeModel rather than a
                    // partly filled one, so callers must check for null as well as for a
                    // successful status.
                    if (nByteCount >= nSecondTableOffset + bodeModel.FreqNumber * nValueSize)
                    {
                        for (int i = 0; i < bodeModel.FreqNumber; i++)
                        {
                            // The frequency of point i is i times the resolution, so point 3 at
                            // resolution 0.5 lies at 1.5. Table values are stored in hundredths,
                            // so a raw 1234 becomes 12.34 and a raw -50 becomes -0.5.
                            double dFrequency = i * bodeModel.FreqResolution;
                            double dFirstValue = BitConverter.ToInt16(byteArr, i * nValueSize + nFirstTableOffset) / 100.0;
                            double dSecondValue = BitConverter.ToInt16(byteArr, i * nValueSize + nSecondTableOffset) / 100.0;
                            bodeModel.FrequencyReponse[i] = new BodePlotFrequencyResponse(dFrequency, dFirstValue, dSecondValue);
                        }
                    }
                    else
                    {
                        bodeModel = null;
                    }
                }
            }
        }
        #endregion

        #region public async Task<VerifyResult> CheckAutotuningFilterSlots(IDriveTree drvTree, List<ParaData> _parameters)
        /// <summary>
        /// Checks if the defined Filter slots defined in the config are actually found in the system
        /// </summary>
        /// <param name="drvTree"></param>
        /// <param name="_parameters"></param>
        /// <returns>TRUE: User definition and system detection match </returns>
        public async Task<VerifyResult> CheckAutotuningFilterSlots(IDriveTree drvTree, List<ParaData> _parameters)
        {
            // The result starts valid. Only inverter channels with a non-empty parameter list are
            // checked; any other input returns valid without a lookup.
            VerifyResult ret = new VerifyResult() { IsValid = true };
            if (drvTree is DMInverterChannelType)
            {
                if (_parameters != null && _parameters.Count > 0)
                {
                    // Example: ChnId 0 checks slots 43 to 46. For ChnId 1, the offset returned by
                    // GetSlotOffsetAtAnotherChannel is added to each of those slot numbers.
                    int nSlotOffsetChannel = ((DMInverterChannelType)drvTree).ChnId * GetSlotOffsetAtAnotherChannel();
                    List<int> aFilterslots = new List<int>() { SlotNr_Filter1 + nSlotOffsetChannel, SlotNr_Filter2 + nSlotOffsetChannel, SlotNr_Filter3 + nSlotOffsetChannel, SlotNr_Filter4 + nSlotOffsetChannel };

                    Dictionary<int, uint> dConfiguredFilterSlotIdsModuleIdents = null;
                    // The lookup is called with false and then with true. The first result is
                    // treated as the configured layout and the second as what the target detected.
                    // Both are narrowed to the four filter slots and to idents whose low word
                    // equals the filter module's low word.
                    Dictionary<int, uint> dSlotIdModuleIdents = await TcLogic.GetSlotIdModuleIndentDictionary(_parameters, false);
                    if (dSlotIdModuleIdents?.Count > 0)
                    {
                        dConfiguredFilterSlotIdsModuleIdents = dSlotIdModuleIdents.Where(p => aFilterslots.Contains(p.Key) && DMUtil.LowWord(p.Value) == DMUtil.LowWord(ModuleId_Filter)).ToDictionary(i => i.Key, i => i.Value);
                    }

                    Dictionary<int, uint> dDetectedSlotIdsModuleIdentsFilter = null;
                    Dictionary<int, uint> dDetectedSlotIdsModuleIdents = await TcLogic.GetSlotIdModuleIndentDictionary(_parameters, true);
                    if (dDetectedSlotIdsModuleIdents?.Count > 0)
                    {
                        dDetectedSlotIdsModuleIdentsFilter = dDetectedSlotIdsModuleIdents.Where(p => aFilterslots.Contains(p.Key) && DMUtil.LowWord(p.Value) == DMUtil.LowWord(ModuleId_Filter)).ToDictionary(i => i.Key, i => i.Value);
                    }
                    bool allConfiguredModuleExistInActivateSlotsOnTarget = false;
                    //For each configured filter slot, there exist an item in the target system that belongs to the same filter slot
                    if (dConfiguredFilterSlotIdsModuleIdents?.Count == dDetectedSlotIdsModuleIdentsFilter?.Count)
                    {
                        allConfiguredModuleExistInActivateSlotsOnTarget = true;
                        if (dConfiguredFilterSlotIdsModuleIdents?.Count > 0)
                        {
                            // Each configured filter slot must also be detected with the identical
                            // full 32-bit ident, high word included, even though filtering above
                            // compared low words only. The first missing slot or mismatch ends the
                            // loop as failed.
                            foreach (KeyValuePair<int, uint> configFilterSlotModuleIndent in dConfiguredFilterSlotIdsModuleIdents)
                            {
                                uint systemModuleIdent = 0;
                                if (dDetectedSlotIdsModuleIdentsFilter.TryGetValue(configFilterSlotModuleIndent.Key, out systemModuleIdent))
                                {
                                    if (systemModuleIdent == configFilterSlotModuleIndent.Value)
                                    { }
                                    else
                                    {
                                        allConfiguredModuleExistInActivateSlotsOnTarget = false;
                                        break;
                                    }
                                }
                                else
                                {
                                    allConfiguredModuleExistInActivateSlotsOnTarget = false;
                                    break;
                                }
                            }
                        }
                    }
                    if (!allConfiguredModuleExistInActivateSlotsOnTarget)
                    {
                        ret.IsValid = false;
                        ret.ErrMessage = "Configured filter slots are not active on the target system. Ensure that the configured filter slots are active on the target system.";
                    }
                }
            }
            return ret;
        } 
        #endregion

        #region public async Task<VerifyResult> CheckAutotuningObserverMode(IDriveTree drvTree, List<ParaData> _parameters)
        /// <summary>
        /// Checks if the observer mode selected is supported by autotuning mode
        /// </summary>
        /// <param name="drvTree"></param>
        /// <param name="_parameters"></param>
        /// <returns></returns>
        public async Task<VerifyResult> CheckAutotuningObserverMode(IDriveTree drvTree, List<ParaData> _parameters)
        {
            // The default result is invalid, so a tree without a VelocityControl_ObserverMode
            // parameter in block 0 is reported as unsupported.
            VerifyResult result = new VerifyResult() { IsValid = false, ErrMessage = "Selected observer type is not supported by autotuning algorithm." };
            var velocityControlObserverMode = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, "VelocityControl_ObserverMode", 0);
            if (velocityControlObserverMode != null)
            {
                //Upload the current value
                await TcLogic.UploadParameter(velocityControlObserverMode);
                // Convert.ToInt32 turns a null ActValue into 0. A value that cannot be converted
                // throws out of this method.
                int nCurrentObserverMode = Convert.ToInt32(velocityControlObserverMode.ActValue);
                // Only modes 0, 1 and 4 are accepted. Any other mode, for example 2, gets the
                // longer message that lists the supported names.
                if (nCurrentObserverMode == 0
                    || nCurrentObserverMode == 1
                    || nCurrentObserverMode == 4
                    )
                {
                    result = new VerifyResult() { IsValid = true };
                }
                else
                {
                    result = new VerifyResult() { IsValid = false, ErrMessage = "Selected observer type is not supported by autotuning algorithm. Supported types are 'Off', 'Basic_for_known_inertia' and 'Basic_for_unknown_inertia'." };
                }
            }
            return result;
        } 
        #endregion

        #region internal void UpdateFieldWeakeningSettings(IDriveTree drvTree, int nBlock)
        /// <summary>
        /// Copies offline parameter set values into the block's FieldWeakeningSetting. Nothing
        /// happens for trees that are not inverter channels or for a block index outside the Block
        /// list.
        /// </summary>
        internal void UpdateFieldWeakeningSettings(IDriveTree drvTree, int nBlock)
        {
            if (drvTree is DMInverterChannelType)
            {
                DMInverterChannelType inverterChannel = (DMInverterChannelType)drvTree;
                if (inverterChannel != null)
                {
                    List<ParaData> paralist = TcLogic.GetOfflineParameterlist();
                    if (inverterChannel.Block != null && inverterChannel.Block.Count > nBlock)
                    {
                        DMInverterChannelTypeBlock drvBlock = inverterChannel.Block[nBlock];
                        // Only SyncRot, SyncLin and AsyncRot motors keep field weakening data. Any
                        // other motor type, or a block without Controller.FWSetting or
                        // SupportedModes, falls through to the clearing at the end.
                        if (drvBlock?.Motor?.DatabaseType != null && (drvBlock.Motor.DatabaseType.ConstructType == ConstrTypeType.SyncRot 
                            || drvBlock.Motor.DatabaseType.ConstructType == ConstrTypeType.SyncLin
                                                                            || drvBlock.Motor.DatabaseType.ConstructType == ConstrTypeType.AsyncRot)                                                                     
                           )
                        {
                            if (drvBlock?.Controller?.FWSetting != null)
                            {
                                if (drvBlock?.Controller?.FWSetting?.SupportedModes != null)
                                {
                                    FieldWeakeningSetting fwSetting = drvBlock.Controller.FWSetting;
                                    CoEDataItem paraSpeedATIn = (CoEDataItem)GetParamterPerDMPropName(drvTree, paralist, DriveManagerParaNames.CurrentControl_FieldWeakeningModeSM, nBlock);
                                    if (paraSpeedATIn != null)
                                    {
                                        // SupportedModes is rebuilt on every call: Disabled is
                                        // always added, and Basic only if the mode parameter
                                        // offers enum value 1. If the mode parameter is missing,
                                        // the old list and the old selection are left as they
                                        // were.
                                        fwSetting.SupportedModes.Clear();
                                        if (!fwSetting.SupportedModes.Contains(FieldWeakeningSetting.Mode.Disabled))
                                        {
                                            //Add support for "Disabled" mode
                                            fwSetting.SupportedModes.Add(FieldWeakeningSetting.Mode.Disabled);
                                        }

                                        if (paraSpeedATIn?.EnumInfos?.FirstOrDefault(e => e.Enum == 1) != null)
                                        {
                                            if (!fwSetting.SupportedModes.Contains(FieldWeakeningSetting.Mode.Basic))
                                            {
                                                //Add support for "Basic FW setting"
                                                fwSetting.SupportedModes.Add(FieldWeakeningSetting.Mode.Basic);
                                            }
                                        }

                                        // The set value is truncated to an int, so 1.0 becomes 1.
                                        // A value of 0 selects Disabled, 1 selects Basic, and any
                                        // other value leaves SelectedMode unchanged.
                                        double? dVal = paraSpeedATIn.TryGetDoubleValueInUnit(WhichValue.SetValue, TcLogic.CurrentCulture, true);
                                        if (dVal != null)
                                        {
                                            int nVal = (int)dVal.Value;
                                            if (nVal == 0)
                                            {
                                                fwSetting.SelectedMode = FieldWeakeningSetting.Mode.Disabled;
                                            }
                                            else if (nVal == 1)
                                            {
                                                fwSetting.SelectedMode = FieldWeakeningSetting.Mode.Basic;
                                            }
                                        }
                                    }

                                    //TryGet FieldWeakening voltage parameters
                                    CoEDataItem fwVoltagePara = (CoEDataItem)GetParamterPerDMPropName(drvTree, paralist, DriveManagerParaNames.CurrentControl_FieldWeakeningVoltage, nBlock);
                                    if (fwVoltagePara != null)
                                    {
                                        double? dVal = fwVoltagePara.TryGetDoubleValueInUnit(WhichValue.SetValue, TcLogic.CurrentCulture, true);
                                        if (dVal != null)
                                        {
                                            // The parameter holds a percentage, so 90 becomes a
                                            // UMainFactor of 0.9. A missing parameter or an
                                            // unreadable value keeps the previous factor.
                                            fwSetting.UMainFactor = dVal.Value / 100.0; //convert percent to factor
                                        }
                                    }
                                    //TryGet FieldWeakening current parameters
                                    CoEDataItem fwCurrentPara = (CoEDataItem)GetParamterPerDMPropName(drvTree, paralist, DriveManagerParaNames.CurrentControl_FieldWeakeningCurrent, nBlock);
                                    if (fwCurrentPara != null)
                                    {
                                        double? dVal = fwCurrentPara.TryGetDoubleValueInUnit(WhichValue.SetValue, TcLogic.CurrentCulture, true);
                                        if (dVal != null)
                                        {
                                            fwSetting.CurrentFactor = dVal.Value / 100.0;       //convert percent to factor
                                        }
                                    }

                                    // Returning here skips the clearing below. That clearing is
                                    // only reached for unsupported motors or for a block without a
                                    // complete FWSetting.
                                    return;
                                }
                            }
                        }
                        // Clearing SupportedModes leaves no field weakening mode selectable for
                        // this block, so TrySetFieldWeakeningSettingsPara rejects every mode value
                        // until the list is rebuilt.
                        if (drvBlock?.Controller?.FWSetting?.SupportedModes != null)
                        {
                            drvBlock.Controller.FWSetting.SupportedModes.Clear();
                        }
                    }
                }
            }
        } 
        #endregion

        #region internal VerifyResult TrySetFieldWeakeningSettingsPara(IDriveTree drvTree, int nBlock, string propName, double dVal)
        /// <summary>
        /// Writes one field weakening value into the offline parameter, mirrors it into
        /// FieldWeakeningSetting and ensures a startup init command for it. The result is null when
        /// nothing was written: the tree is not an inverter channel, the block is null, the motor
        /// type is unsupported, the parameter is not found, the mode is not supported, propName
        /// matches no branch, or SetDisplayValue rejects the text.
        /// </summary>
        internal VerifyResult TrySetFieldWeakeningSettingsPara(IDriveTree drvTree, int nBlock, string propName, double dVal)
        {
            VerifyResult ret = null;
            try
            {
                if (drvTree is DMInverterChannelType)
                {
                    DMInverterChannelType inverterChannel = (DMInverterChannelType)drvTree;
                    int nCh = inverterChannel.ChnId;
                    List<ParaData> paralist = TcLogic.GetOfflineParameterlist();
                    DMInverterChannelTypeBlock drvBlock = inverterChannel.Block[nBlock];
                    if (drvBlock != null)
                    {
                        if (drvBlock?.Motor?.DatabaseType != null && (drvBlock.Motor.DatabaseType.ConstructType == ConstrTypeType.SyncRot
                            || drvBlock.Motor.DatabaseType.ConstructType == ConstrTypeType.SyncLin
                            || drvBlock.Motor.DatabaseType.ConstructType == ConstrTypeType.AsyncRot)                            
                           )
                        {
                            FieldWeakeningSetting fwSetting = drvBlock.Controller.FWSetting;
                            CoEDataItem para = (CoEDataItem)GetParamterPerDMPropName(drvTree, paralist, propName, nBlock);
                            if (para != null)
                            {
                                Tuple<EthernCATSlaveMailboxCoEInitCmd, Startuplist.EnsureInitCmdRet> initCmdRet = null;
                                // The SM and ASM mode names share this path. Both are checked
                                // against SupportedModes, which UpdateFieldWeakeningSettings
                                // fills; an empty list rejects every mode.
                                if (propName == DriveManagerParaNames.CurrentControl_FieldWeakeningModeSM || propName == DriveManagerParaNames.CurrentControl_FieldWeakeningModeASM)
                                {
                                    int nVal = (int)dVal;
                                    if (fwSetting.SupportedModes.Contains((FieldWeakeningSetting.Mode)nVal))
                                    {
                                        // The mode number is lowered by one before it is written
                                        // to the parameter, except for 0. So dVal 2.0 writes 1,
                                        // dVal 1.0 writes 0 and dVal 0.0 writes 0. SelectedMode
                                        // still receives the unshifted number.
                                        int nActVal = (nVal == 0) ? nVal : nVal - 1;
                                        if (para.SetDisplayValue(WhichValue.SetValue, nActVal.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture))
                                        {
                                            fwSetting.SelectedMode = (FieldWeakeningSetting.Mode)nVal;
                                            //create/update init command for this para
                                            initCmdRet = TcLogic.Startuplist.EnsureCoEInitCmd(para);
                                            // Mode 2 also ensures init commands for the voltage,
                                            // current and integral action parameters. Their return
                                            // values play no part in the save decision below.
                                            if (nVal == 2)
                                            {
                                                TcLogic.Startuplist.EnsureCoEInitCmd((CoEDataItem)GetParamterPerDMPropName(drvTree, paralist, DriveManagerParaNames.CurrentControl_FieldWeakeningVoltage, nBlock));
                                                TcLogic.Startuplist.EnsureCoEInitCmd((CoEDataItem)GetParamterPerDMPropName(drvTree, paralist, DriveManagerParaNames.CurrentControl_FieldWeakeningCurrent, nBlock));
                                                TcLogic.Startuplist.EnsureCoEInitCmd((CoEDataItem)GetParamterPerDMPropName(drvTree, paralist, DriveManagerParaNames.CurrentControl_IntegralAction, nBlock));
                                            }
                                        }
                                    }
                                }
                                else if (propName == DriveManagerParaNames.CurrentControl_FieldWeakeningVoltage || propName == DriveManagerParaNames.CurrentControl_FieldWeakeningCurrent)
                                {
                                    // dVal is formatted with the same culture that SetDisplayValue
                                    // parses with. The stored factor is the percentage divided by
                                    // 100, so 80 becomes 0.8.
                                    if (para.SetDisplayValue(WhichValue.SetValue, dVal.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture))
                                    {
                                        if (propName == DriveManagerParaNames.CurrentControl_FieldWeakeningCurrent)
                                        {
                                            fwSetting.CurrentFactor = dVal / 100.0; //convert percent to factor
                                        }
                                        else if (propName == DriveManagerParaNames.CurrentControl_FieldWeakeningVoltage)
                                        {
                                            fwSetting.UMainFactor = dVal / 100.0; //convert percent to factor
                                        }
                                        //create/update init command for this para
                                        initCmdRet = TcLogic.Startuplist.EnsureCoEInitCmd(para);
                                    }
                                }
                                else if (propName == DriveManagerParaNames.CurrentControl_IntegralAction)
                                {
                                    if (para.SetDisplayValue(WhichValue.SetValue, dVal.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture))
                                    {
                                        //create/update init command for this para
                                        initCmdRet = TcLogic.Startuplist.EnsureCoEInitCmd(para);
                                    }
                                }

                                if (initCmdRet != null)
                                {
                                    // The startup list is saved only when an init command was
                                    // created or updated. Any other non-null outcome from
                                    // EnsureCoEInitCmd still counts as success.
                                    if (initCmdRet.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || initCmdRet.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                                    {
                                        TcLogic.SaveStartuplist(false);
                                    }
                                    ret = new VerifyResult() { IsValid = true };
                                }
                            }
                        }
                    }
                }
            }
            catch (DMException dmExc)
            {
                // A DMException is turned into an invalid result that carries its message, rather
                // than propagating to the caller.
                ret = new VerifyResult() { IsValid = false, ErrMessage = dmExc.Message };
            }
            catch (Exception e)
            {
                // Any other exception is written to the report and rethrown, so the dirty marking
                // below is skipped.
                WriteReport(e.ToString(), ReportType.Error);
                throw;
            }

            //Mark the drive configuration to be dirty so that it needs to be saved.
            if (ret?.IsValid == true)
                TcLogic.RootTcDMDrive.SetDirty();

            // ret stays null on the paths that wrote nothing, so callers must handle null as well
            // as IsValid being false.
            return ret;
        } 
        #endregion
    }
    #endregion
}
