/*
 * Builds and caches per-channel tables that map AX8000 data-sheet values (motor, brake, motor
 * temperature sensor, feedback, brake resistor) to CoE object indices and subindices, and reads or
 * changes a channel's position resolution. Each static Get…Mapping method searches its static list
 * by key, and on a miss builds a new mapping, registers it and returns it, so later calls with the
 * same key get the same instance back. The motor mapping asks for the brake and temperature-sensor
 * mappings of the same channel and appends their items to its own. The position-resolution methods
 * work on the offline parameter list taken from TcLogic. Reading can refresh actual values first.
 * Setting goes through the channel's axis-main input, its verification and then ConfigureAxisMain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TwinCAT.Ads;
using System.Xml.Serialization;
using CalreTra.TcDriveBase;
using CalreTra.TcBaseData;
using Privalix.TcDriveCommon;
using CalreTra.TcDriveManagerLib.Culture;
using TwinCAT.TypeSystem;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.ComponentModel.Design;

namespace CalreTra.TcDriveManagerLib
{
    public partial class AX8000TcHelper : CoETcDriveHelperBase, ITcDriveHelper
    {
        #region Member
        List<Tuple<ParaData, bool>> virtualOperationModeParaBoolList;
        private List<ModuleType> TestedModules = new List<ModuleType>();

        //<drive channel nr., axis main input>
        private Dictionary<int, AX8yxxAxisMainInput> dicChnAX8yxxAxisMainInput = new Dictionary<int, AX8yxxAxisMainInput>();
        /// <summary>
        /// Keyed by drive channel number in the same way as the dictionary above, with one CoE
        /// axis-state item per channel.
        /// </summary>
        private Dictionary<int, CoEDataItem> dicChnCoeAxisState = new Dictionary<int, CoEDataItem>();

        // Commands
        readonly string Cmd_CommutationOffset = "Commutation offset";
        readonly string Cmd_SaveElectronicDataSheet = "Save electronic data sheet";
        readonly string Cmd_SaveCommutationOffsetInRotEnc = "Save commutation offset in rotary encoder";
        readonly string Cmd_SaveUserDataInEnc = "Save user data in encoder";
        readonly string Cmd_AdvancedTuning = "Advanced tuning";
        /// <summary>
        /// These check codes run consecutively from 0x80000012 through 0x80000018, and each has the
        /// high bit set.
        /// </summary>
        readonly uint CommandCheckErr_AxisNotReady = 0x80000012;
        readonly uint CommandCheckErr_AxisFault = 0x80000013;
        readonly uint CommandCheckErr_AxisInOperation = 0x80000014;
        readonly uint CommandCheckErr_AxisPendingEnable = 0x80000015;
        readonly uint CommutationOffsetCheckErr_FreeMovementCheckFailed = 0x80000016;
        readonly uint CommutationOffsetCheckErr_FeedbackDirectionCheckFailed = 0x80000017;
        readonly uint CommutationOffsetCheckErr_ExcessiveCurrentDeviation = 0x80000018;

        //Config
        readonly string Conifg_SaveCommutationOffsetInRotEnc_CommutationOffset = "CommutationOffset";
        /// <summary>
        /// Both encoder save commands use the same "FileControl" configuration name, kept in two
        /// separate fields.
        /// </summary>
        readonly string Conifg_SaveCommutationOffsetInRotEnc_FileControl = "FileControl";
        readonly string Conifg_SaveUserDataInEnc_UserData = "UserData";
        readonly string Conifg_SaveUserDataInEnc_FileControl = "FileControl";

        /// <summary>
        /// The AX8820 user-data command has its own "UserData" configuration name, separate from
        /// the encoder one.
        /// </summary>
        readonly string Cmd_SaveUserDataInAX8820 = "Save user data";
        readonly string Conifg_SaveUserDataInAX8820_UserData = "UserData";

        //Check
        readonly uint AdvancedTuningCheckErr_UnsupportedMotorType = 0x80000016;

        #endregion

        /// <summary>
        /// Passes the TwinCAT logic to the base class and sets nothing else, so the dictionaries
        /// and lists start empty from their field initializers.
        /// </summary>
        public AX8000TcHelper(TwinCATLogic tcLogic): base(tcLogic)
        { }

        
        /// <summary>
        /// The lookup key is the motor construction type together with the channel. The async
        /// linear type enters the async branch but builds nothing, and any type outside both
        /// branches does the same. In those cases the method returns null and caches nothing, so
        /// the next call evaluates the type again.
        /// </summary>
        public static MotorDataSheetMapping GetMotorDataSheetMapping(ConstrTypeType constrType, int nChn)
        {
            MotorDataSheetMapping dsMapper = motorMappingList.FirstOrDefault(m => m.MotorConstructType == constrType && m.Channel == nChn);
            if (dsMapper == null)
            {
                if (constrType == ConstrTypeType.SyncRot || constrType == ConstrTypeType.SyncLin || constrType == ConstrTypeType.SyncRot)
                {
                    dsMapper = new MotorDataSheetMapping(EcProtocolType.CoE_DS402, constrType, nChn, 0); ;
                    // Channels are spaced 0x400 apart in this group: channel 0 uses 0x32C0,
                    // channel 1 uses 0x36C0 and channel 2 uses 0x3AC0.
                    int nGroupIndex = 0x32C0 + 0x400 * nChn;
                    dsMapper.AddMappingItem(nGroupIndex, 1, DataNameType.TMotorLimit);
                    // The SyncRot case maps rated and peak current, the inductance item and pole
                    // pitch at subindices 2, 11, 14 and 23. Any other sync type maps coil values
                    // and pole pair distance at 2, 11 and 23, and leaves 14 unmapped.
                    if (constrType == ConstrTypeType.SyncRot || constrType == ConstrTypeType.SyncRot)
                    {
                        dsMapper.AddMappingItem(nGroupIndex, 2, DataNameType.Inrms);
                        dsMapper.AddMappingItem(nGroupIndex, 11, DataNameType.Iprms);
                        dsMapper.AddMappingItem(nGroupIndex, 14, DataNameType.AxisM_MtrPh2InvParPlInd);
                        dsMapper.AddMappingItem(nGroupIndex, 23, DataNameType.AxisM_MtrPolePitch);
                    }
                    else
                    {
                        dsMapper.AddMappingItem(nGroupIndex, 2, DataNameType.AxisM_MtrNomCoil_1_0_a);
                        dsMapper.AddMappingItem(nGroupIndex, 11, DataNameType.AxisM_MtrMaxCoil_1_0_a);
                        dsMapper.AddMappingItem(nGroupIndex, 23, DataNameType.PolePairDist);
                    }
                    // Subindices 3 to 10 and 16 are mapped the same way for every sync motor type.
                    dsMapper.AddMappingItem(nGroupIndex, 3, DataNameType.DataSetId);
                    dsMapper.AddMappingItem(nGroupIndex, 4, DataNameType.R);
                    dsMapper.AddMappingItem(nGroupIndex, 5, DataNameType.Ld);
                    dsMapper.AddMappingItem(nGroupIndex, 6, DataNameType.Lq);
                    dsMapper.AddMappingItem(nGroupIndex, 7, DataNameType.MaximumAmpElectricalRotary);
                    dsMapper.AddMappingItem(nGroupIndex, 8, DataNameType.MinimumControllerInd);
                    dsMapper.AddMappingItem(nGroupIndex, 9, DataNameType.NnUnrms);
                    dsMapper.AddMappingItem(nGroupIndex, 10, DataNameType.AxisM_JLS);
                    dsMapper.AddMappingItem(nGroupIndex, 16, DataNameType.Unrms);

                    // The items in this group are added with an extra numeric argument, 60.0 for
                    // kErms and 2/3 for the flux constant. The argument is stored with the item.
                    nGroupIndex = 0x32C8 + 0x400 * nChn;
                    dsMapper.AddMappingItem(nGroupIndex, 1, DataNameType.kErms, 60.0);
                    dsMapper.AddMappingItem(nGroupIndex, 2, DataNameType.AxisM_MtrFluxConst, 2.0 / 3.0);

                    // Objects from 0x6000 upward use a channel stride of 0x800, not 0x400, so
                    // channel 1 gives 0x6875. For SyncRot, Inrms is then mapped twice, here and at
                    // subindex 2 of the 0x32C0 group.
                    nGroupIndex = 0x6075 + 0x800 * nChn;
                    dsMapper.AddMappingItem(nGroupIndex, 0, DataNameType.Inrms);

                    // Subindex 0 of this object holds rated speed for SyncRot and maximum speed
                    // for other sync types.
                    nGroupIndex = 0x6080 + 0x800 * nChn;
                    if (constrType == ConstrTypeType.SyncRot || constrType == ConstrTypeType.SyncRot)
                    {
                        dsMapper.AddMappingItem(nGroupIndex, 0, DataNameType.NnUnrms);
                    }
                    else
                    {
                        dsMapper.AddMappingItem(nGroupIndex, 0, DataNameType.Nmax);
                    }

                    // Six subindices share one data name and differ by two extra indices. The
                    // first is 0 for subindices 1 to 3 and 1 for subindices 4 to 6. The second
                    // repeats 1, 4, 9 in each half.
                    nGroupIndex = 0x32C2 + 0x400 * nChn;
                    if (constrType == ConstrTypeType.SyncRot || constrType == ConstrTypeType.SyncRot)
                    {
                        dsMapper.AddMappingItem(nGroupIndex, 1, DataNameType.ParaMotorTemperatureMode, 0, 1);
                        dsMapper.AddMappingItem(nGroupIndex, 2, DataNameType.ParaMotorTemperatureMode, 0, 4);
                        dsMapper.AddMappingItem(nGroupIndex, 3, DataNameType.ParaMotorTemperatureMode, 0, 9);
                        dsMapper.AddMappingItem(nGroupIndex, 4, DataNameType.ParaMotorTemperatureMode, 1, 1);
                        dsMapper.AddMappingItem(nGroupIndex, 5, DataNameType.ParaMotorTemperatureMode, 1, 4);
                        dsMapper.AddMappingItem(nGroupIndex, 6, DataNameType.ParaMotorTemperatureMode, 1, 9);
                    }
                    else
                    {
                        dsMapper.AddMappingItem(nGroupIndex, 1, DataNameType.AxisM_MtrTemperatureMode, 0, 1);
                        dsMapper.AddMappingItem(nGroupIndex, 2, DataNameType.AxisM_MtrTemperatureMode, 0, 4);
                        dsMapper.AddMappingItem(nGroupIndex, 3, DataNameType.AxisM_MtrTemperatureMode, 0, 9);
                        dsMapper.AddMappingItem(nGroupIndex, 4, DataNameType.AxisM_MtrTemperatureMode, 1, 1);
                        dsMapper.AddMappingItem(nGroupIndex, 5, DataNameType.AxisM_MtrTemperatureMode, 1, 4);
                        dsMapper.AddMappingItem(nGroupIndex, 6, DataNameType.AxisM_MtrTemperatureMode, 1, 9);
                    }

                    // There are 20 subindices, 1 to 20, split into two rows of ten. For example, i
                    // = 3 gives subindex 4 with indices (0, 3), and i = 12 gives subindex 13 with
                    // indices (1, 2).
                    nGroupIndex = 0x32CC + 0x400 * nChn;
                    for (int i = 0; i < 20; i++)
                    {
                        int subIdx = i + 1;
                        if (i < 10)
                            dsMapper.AddMappingItem(nGroupIndex, (byte)subIdx, DataNameType.TimeConstantI2tParameter, 0, i);
                        else
                            dsMapper.AddMappingItem(nGroupIndex, (byte)subIdx, DataNameType.TimeConstantI2tParameter, 1, i - 10);
                    }

                    // Building the motor mapping also creates and caches the channel's
                    // temperature-sensor and brake mappings if they are not cached yet. Their
                    // items are appended after the motor's own items.
                    MotorTemeratureSensorDataSheetMapping motTempSensorMapping = GetMotorTemperatureSensorDataSheetMapping(nChn);
                    if (motTempSensorMapping != null && motTempSensorMapping.Items != null && motTempSensorMapping.Items.Count > 0)
                    {
                        dsMapper.Items.AddRange(motTempSensorMapping.Items);
                    }
                    MotorBrakeDataSheetMapping motBrakeMapping = GetMotorBrakeDataSheetMapping(nChn);
                    if (motBrakeMapping != null && motBrakeMapping.Items != null && motBrakeMapping.Items.Count > 0)
                    {
                        dsMapper.Items.AddRange(motBrakeMapping.Items);
                    }
                    // The mapping is registered only after all of its items are added, so a cached
                    // instance is complete when it is first found.
                    motorMappingList.Add(dsMapper);
                }
                else if (constrType == ConstrTypeType.AsyncRot || constrType == ConstrTypeType.AsyncLin)
                {
                    // Only the async rotary type gets a mapping here.
                    if (constrType == ConstrTypeType.AsyncRot)
                    {
                        dsMapper = new MotorDataSheetMapping(EcProtocolType.CoE_DS402, constrType, nChn, 0);
                        int nGroupIndex = 0x32C0 + 0x400 * nChn;
                        dsMapper.AddMappingItem(nGroupIndex, 1, DataNameType.TMotorLimit);
                        dsMapper.AddMappingItem(nGroupIndex, 20, DataNameType.TemperaturDetectionMode);
                        dsMapper.AddMappingItem(nGroupIndex, 18, DataNameType.Unrms);
                        // 24693 equals 0x6075 and 24704 equals 0x6080, the same objects the sync
                        // branch uses, written in decimal and with the same 0x800 channel stride.
                        dsMapper.AddMappingItem(24693 + 0x800 * nChn, 0, DataNameType.AxisM_MtrNomFieldVoltage);
                        dsMapper.AddMappingItem(nGroupIndex, 3, DataNameType.DataSetId);
                        dsMapper.AddMappingItem(nGroupIndex, 12, DataNameType.kT);
                        dsMapper.AddMappingItem(nGroupIndex, 4, DataNameType.Iprms);
                        dsMapper.AddMappingItem(24704 + 0x800 * nChn, 0, DataNameType.NnUnrms);

                        MotorTemeratureSensorDataSheetMapping motTempSensorMapping = GetMotorTemperatureSensorDataSheetMapping(nChn);
                        if (motTempSensorMapping != null && motTempSensorMapping.Items != null && motTempSensorMapping.Items.Count > 0)
                        {
                            dsMapper.Items.AddRange(motTempSensorMapping.Items);
                        }
                        MotorBrakeDataSheetMapping motBrakeMapping = GetMotorBrakeDataSheetMapping(nChn);
                        if (motBrakeMapping != null && motBrakeMapping.Items != null && motBrakeMapping.Items.Count > 0)
                        {
                            dsMapper.Items.AddRange(motBrakeMapping.Items);
                        }
                        motorMappingList.Add(dsMapper);
                    }
                }
            }
            return dsMapper;
        }

        /// <summary>
        /// Brake mappings are keyed by channel only. Subindices 1, 3, 4 and 5 of 0x3000 plus 0x400
        /// per channel are mapped. Subindices 3 and 4 carry an extra argument of 2.0, and subindex
        /// 2 is not mapped.
        /// </summary>
        public static MotorBrakeDataSheetMapping GetMotorBrakeDataSheetMapping(int nChn)
        {
            MotorBrakeDataSheetMapping dsMapper = motorBrakeMappingList.FirstOrDefault(m => m.Channel == nChn);
            if (dsMapper == null)
            {
                dsMapper = new MotorBrakeDataSheetMapping(EcProtocolType.CoE_DS402, nChn, 0);
                int nGroupIndex = 0x3000 + 0x400 * nChn;
                dsMapper.AddMappingItem(nGroupIndex, 1, DataNameType.ParaMasterTorqueTol);
                dsMapper.AddMappingItem(nGroupIndex, 3, DataNameType.ParaBrakeClosingDelayOperEnOff, 2.0);
                dsMapper.AddMappingItem(nGroupIndex, 4, DataNameType.ParaBrakeClosingDelayExtChk, 2.0);
                dsMapper.AddMappingItem(nGroupIndex, 5, DataNameType.SignafromSourceBrakeReleasing);
                motorBrakeMappingList.Add(dsMapper);
            }
            return dsMapper;
        }

        /// <summary>
        /// Twenty items fill subindices 1 to 20 in row order. The outer index i gives the row and j
        /// the column, so i = 1, j = 0 lands on subindex 11.
        /// </summary>
        public static MotorTemeratureSensorDataSheetMapping GetMotorTemperatureSensorDataSheetMapping(int nChn)
        {
            MotorTemeratureSensorDataSheetMapping dsMapper = motorTemperatureSensorMappingList.FirstOrDefault(m => m.Channel == nChn);
            if (dsMapper == null)
            {
                dsMapper = new MotorTemeratureSensorDataSheetMapping(EcProtocolType.CoE_DS402, nChn, 0);
                int nGroupIndex = 0x32C7 + 0x400 * nChn;
                int nSubIndex = 1;
                for (int i = 0; i < 2; i++)
                {
                    for (int j = 0; j < 10; j++)
                    {
                        dsMapper.AddMappingItem(nGroupIndex, (byte)nSubIndex, DataNameType.MotorTempSensor, i, j);

                        nSubIndex++;
                    }
                }
                motorTemperatureSensorMappingList.Add(dsMapper);
            }
            return dsMapper;
        }

        /// <summary>
        /// The lookup key is the absolute interface, the rotary flag, the feedback use and the
        /// channel. The relative interface is not part of the key. Combinations that match no
        /// branch return null and are not cached.
        /// </summary>
        public static FeedbackDataSheetMapping GetFeedbackDataSheetMapping(AbsolutePositionInterfaceType absInterface, RelativePositionInterfaceType relInterface, FeedbackTypeFeedbackUse feedbackUse, bool isRotary, int nChn)
        {
            FeedbackDataSheetMapping dsMapper = feedbackMappingList.FirstOrDefault(m => m.AbsoluteInterface == absInterface && m.IsRotary == isRotary && m.FeedbackUse == feedbackUse && m.Channel == nChn);
            if (dsMapper == null)
            {
                if (isRotary)
                {
                    if (absInterface == AbsolutePositionInterfaceType.Item7HiperfaceDSL)
                    {
                        dsMapper = new FeedbackDataSheetMapping(EcProtocolType.CoE_DS402, absInterface, RelativePositionInterfaceType.Item0Nointerface, feedbackUse, isRotary, nChn);
                        // Feedback 2 uses the same layout as feedback 1, shifted by 0x20. For
                        // channel 0 the group moves from 0x32E1 to 0x3301.
                        int nGroupIndex = 0x32E1 + 0x400 * nChn;
                        if (feedbackUse == FeedbackTypeFeedbackUse.Feedback2)
                            nGroupIndex += 0x20;
                        DataSheetMappingItem<FeedbackDataNameType> dsItem = dsMapper.AddMappingItem(nGroupIndex, 9, FeedbackDataNameType.AbsolutePositionData_ResolutionSinglePos);
                        // Expr is a power of two over the database variable, and BackExpr is a
                        // base-2 logarithm over the parameter variable. The two undo each other: a
                        // stored 20 becomes 1048576, and log base 2 of 1048576 gives 20 again.
                        dsItem.Expr = string.Format("2^{0}", dsItem.DatabaseVariable);
                        dsItem.BackExpr = string.Format("logX({0};2)", dsItem.ParaVariable);
                        dsItem = dsMapper.AddMappingItem(nGroupIndex, 10, FeedbackDataNameType.AbsolutePositionData_ResolutionMultiPos);
                        dsItem.Expr = string.Format("2^{0}", dsItem.DatabaseVariable);
                        dsItem.BackExpr = string.Format("logX({0};2)", dsItem.ParaVariable);
                        // In this interface the manufacturer-specific address is at subindex 18
                        // and its companion at subindex 17.
                        dsMapper.AddMappingItem(nGroupIndex, 18, FeedbackDataNameType.ParamDSParaUnsignedMfrSpecAd);
                        dsMapper.AddMappingItem(nGroupIndex, 17, FeedbackDataNameType.ParamDSParaUnsignedMfrSpecAd_hr);
                        feedbackMappingList.Add(dsMapper);
                    }
                    else if (absInterface == AbsolutePositionInterfaceType.Item2EnDat21)
                    {
                        // EnDat 2.1 uses the same group as HIPERFACE DSL but places the two
                        // manufacturer-specific items at subindices 28 and 63.
                        dsMapper = new FeedbackDataSheetMapping(EcProtocolType.CoE_DS402, absInterface, RelativePositionInterfaceType.Item0Nointerface, feedbackUse, isRotary, nChn);
                        int nGroupIndex = 0x32E1 + 0x400 * nChn;
                        if (feedbackUse == FeedbackTypeFeedbackUse.Feedback2)
                            nGroupIndex += 0x20;
                        dsMapper.AddMappingItem(nGroupIndex, 28, FeedbackDataNameType.ParamDSParaUnsignedMfrSpecAd);
                        dsMapper.AddMappingItem(nGroupIndex, 63, FeedbackDataNameType.ParamDSParaUnsignedMfrSpecAd_hr);
                        feedbackMappingList.Add(dsMapper);
                    }
                    else if (absInterface == AbsolutePositionInterfaceType.Item5BiSSC ||
                             absInterface == AbsolutePositionInterfaceType.Item5BiSSC)
                    {
                        dsMapper = new FeedbackDataSheetMapping(EcProtocolType.CoE_DS402, absInterface, RelativePositionInterfaceType.Item0Nointerface, feedbackUse, isRotary, nChn);
                        // BiSS-C data sits in a different group, 0x32EF plus 0x400 per channel.
                        // Feedback 2 on channel 0 therefore uses 0x330F.
                        int nGroupIndex = 0x32EF + 0x400 * nChn;
                        if (feedbackUse == FeedbackTypeFeedbackUse.Feedback2)
                            nGroupIndex += 0x20;
                        DataSheetMappingItem<FeedbackDataNameType> dsItem = dsMapper.AddMappingItem(nGroupIndex, 3, FeedbackDataNameType.AbsolutePositionData_ResolutionSinglePos);
                        dsItem.Expr = string.Format("2^{0}", dsItem.DatabaseVariable);
                        dsItem.BackExpr = string.Format("logX({0};2)", dsItem.ParaVariable);
                        dsItem = dsMapper.AddMappingItem(nGroupIndex, 4, FeedbackDataNameType.AbsolutePositionData_ResolutionMultiPos);
                        dsItem.Expr = string.Format("2^{0}", dsItem.DatabaseVariable);
                        dsItem.BackExpr = string.Format("logX({0};2)", dsItem.ParaVariable);
                        dsMapper.AddMappingItem(nGroupIndex, 9, FeedbackDataNameType.ParamDSParaPositionEncoder_0);
                        dsMapper.AddMappingItem(nGroupIndex, 10, FeedbackDataNameType.ParaEncPosEncoResoGeber_FeedbAbsolutePositionType);
                        dsMapper.AddMappingItem(nGroupIndex, 11, FeedbackDataNameType.ParaEncPosEncoResoGeber_FeedbAbsPosInfoBits);
                        dsMapper.AddMappingItem(nGroupIndex, 12, FeedbackDataNameType.ParaEncPosEncoSingleTurnPolling);
                        dsMapper.AddMappingItem(nGroupIndex, 13, FeedbackDataNameType.ParaEncPosEncoMultiTurnPolling);
                        feedbackMappingList.Add(dsMapper);
                    }
                    else if (absInterface == AbsolutePositionInterfaceType.Item4Hiperface)
                    {
                        // This mapping is registered with no items, so every later lookup for this
                        // key returns the same mapping with no items.
                        dsMapper = new FeedbackDataSheetMapping(EcProtocolType.CoE_DS402, absInterface, RelativePositionInterfaceType.Item0Nointerface, feedbackUse, isRotary, nChn);
                        int nGroupIndex = 0x32E2 + 0x400 * nChn;
                        if (feedbackUse == FeedbackTypeFeedbackUse.Feedback2)
                            nGroupIndex += 0x20;
                        feedbackMappingList.Add(dsMapper);
                    }
                    else if (absInterface == AbsolutePositionInterfaceType.Item0Nointerface &&
                             (relInterface == RelativePositionInterfaceType.Item2IncrementalTTL5V ||
                              relInterface == RelativePositionInterfaceType.Item2IncrementalTTL5V))
                    {
                        // The mapping stores the given relative interface, not Item0Nointerface.
                        // Subindex 6 carries the resolution per rotation and subindex 7 carries
                        // the absolute position type.
                        dsMapper = new FeedbackDataSheetMapping(EcProtocolType.CoE_DS402, AbsolutePositionInterfaceType.Item0Nointerface, relInterface, feedbackUse, isRotary, nChn);
                        int nGroupIndex = 0x32EF + 0x400 * nChn;
                        if (feedbackUse == FeedbackTypeFeedbackUse.Feedback2)
                            nGroupIndex += 0x20;
                        dsMapper.AddMappingItem(nGroupIndex, 6, FeedbackDataNameType.RelativePositonData_ResolutionPerRotation);
                        dsMapper.AddMappingItem(nGroupIndex, 7, FeedbackDataNameType.ParaEncPosEncoResoGeber_FeedbAbsolutePositionType);
                        feedbackMappingList.Add(dsMapper);
                    }//for other cases, do nothing
                }
                else
                {
                    // Non-rotary feedback is handled here. Subindices and data names differ from
                    // the rotary cases even for the same interface.
                    if (absInterface == AbsolutePositionInterfaceType.Item2EnDat21)
                    {
                        dsMapper = new FeedbackDataSheetMapping(EcProtocolType.CoE_DS402, absInterface, RelativePositionInterfaceType.Item0Nointerface, feedbackUse, isRotary, nChn);
                        int nGroupIndex = 0x32E1 + 0x400 * nChn;
                        if (feedbackUse == FeedbackTypeFeedbackUse.Feedback2)
                            nGroupIndex += 0x20;
                        dsMapper.AddMappingItem(nGroupIndex, 28, FeedbackDataNameType.ParamDSParaUnsignedMfrSpecAd);
                        dsMapper.AddMappingItem(nGroupIndex, 63, FeedbackDataNameType.ParamDSParaUnsignedMfrSpecAd_hr);
                        feedbackMappingList.Add(dsMapper);
                    }
                    else if (absInterface == AbsolutePositionInterfaceType.Item5BiSSC ||
                             absInterface == AbsolutePositionInterfaceType.Item5BiSSC)
                    {
                        // Linear BiSS-C adds three protocol items at subindices 3 to 5. Its
                        // remaining five items sit at 10 to 14, one higher than the rotary layout
                        // at 9 to 13.
                        dsMapper = new FeedbackDataSheetMapping(EcProtocolType.CoE_DS402, absInterface, RelativePositionInterfaceType.Item0Nointerface, feedbackUse, isRotary, nChn);
                        int nGroupIndex = 0x32EF + 0x400 * nChn;
                        if (feedbackUse == FeedbackTypeFeedbackUse.Feedback2)
                            nGroupIndex += 0x20;

                        dsMapper.AddMappingItem(nGroupIndex, 3, FeedbackDataNameType.ParaPosEncoProtWord);
                        dsMapper.AddMappingItem(nGroupIndex, 4, FeedbackDataNameType.ParaSSICode);
                        dsMapper.AddMappingItem(nGroupIndex, 5, FeedbackDataNameType.ParaInductosynProperty);

                        dsMapper.AddMappingItem(nGroupIndex, 10, FeedbackDataNameType.ParamDSParaPositionEncoder_0);
                        dsMapper.AddMappingItem(nGroupIndex, 11, FeedbackDataNameType.ParaEncPosEncoResoGeber_FeedbAbsolutePositionType);
                        dsMapper.AddMappingItem(nGroupIndex, 12, FeedbackDataNameType.ParaEncPosEncoResoGeber_FeedbAbsPosInfoBits);
                        dsMapper.AddMappingItem(nGroupIndex, 13, FeedbackDataNameType.ParaEncPosEncoSingleTurnPolling);
                        dsMapper.AddMappingItem(nGroupIndex, 14, FeedbackDataNameType.ParaEncPosEncoMultiTurnPolling);

                        feedbackMappingList.Add(dsMapper);
                    }
                    // This test runs on its own, not as part of the chain above. The interface
                    // values are distinct, so at most one of these branches assigns dsMapper.
                    if (absInterface == AbsolutePositionInterfaceType.Item4Hiperface)
                    {
                        dsMapper = new FeedbackDataSheetMapping(EcProtocolType.CoE_DS402, absInterface, RelativePositionInterfaceType.Item0Nointerface, feedbackUse, isRotary, nChn);
                        int nGroupIndex = 0x32E2 + 0x400 * nChn;
                        if (feedbackUse == FeedbackTypeFeedbackUse.Feedback2)
                            nGroupIndex += 0x20;
                        feedbackMappingList.Add(dsMapper);
                    }
                    else if (absInterface == AbsolutePositionInterfaceType.Item0Nointerface)
                    {
                        // Linear incremental feedback maps length per signal period at subindex 6
                        // and the absolute position type at subindex 8.
                        if (relInterface == RelativePositionInterfaceType.Item2IncrementalTTL5V ||
                         relInterface == RelativePositionInterfaceType.Item2IncrementalTTL5V)
                        {
                            dsMapper = new FeedbackDataSheetMapping(EcProtocolType.CoE_DS402, AbsolutePositionInterfaceType.Item0Nointerface, relInterface, feedbackUse, isRotary, nChn);
                            int nGroupIndex = 0x32EF + 0x400 * nChn;
                            if (feedbackUse == FeedbackTypeFeedbackUse.Feedback2)
                                nGroupIndex += 0x20;
                            dsMapper.AddMappingItem(nGroupIndex, 6, FeedbackDataNameType.RelativePositonData_LengthPerSignalPeriod);
                            dsMapper.AddMappingItem(nGroupIndex, 8, FeedbackDataNameType.ParaEncPosEncoResoGeber_FeedbAbsolutePositionType);
                            feedbackMappingList.Add(dsMapper);
                        }
                    }

                }
            }
            return dsMapper;
        }

        /// <summary>
        /// Brake resistor mappings are keyed by protocol type only. DS402 maps resistance and
        /// overload factor to 0x8000:0x0B and 0x8000:0x0C, and MDP zero maps them to 0x2C17:0x33
        /// and 0x2C17:0x34. Any other protocol type still gets a mapping with no items, and that
        /// mapping is cached.
        /// </summary>
        public static BrakeResistorDataSheetMapping GetBrakeResistorDataSheetMapping(EcProtocolType protocolType)
        {
            BrakeResistorDataSheetMapping dsMapper = dsBRmappingList.FirstOrDefault(m => m.ProtocalType == protocolType);

            if (dsMapper == null)
            {
                dsMapper = new BrakeResistorDataSheetMapping(protocolType);
                if (protocolType == EcProtocolType.CoE_DS402)
                {
                    int nGroupIndex = 0x8000;
                    dsMapper.AddMappingItem(nGroupIndex, 0x0b, BrakeResistanceDataNameType.Resistance);
                    dsMapper.AddMappingItem(nGroupIndex, 0x0c, BrakeResistanceDataNameType.OverloadFactor);
                }
                else if (protocolType == EcProtocolType.CoE_MDPZero)
                {
                    int nGroupIndex = 0x2c17;
                    dsMapper.AddMappingItem(nGroupIndex, 0x33, BrakeResistanceDataNameType.Resistance);
                    dsMapper.AddMappingItem(nGroupIndex, 0x34, BrakeResistanceDataNameType.OverloadFactor);
                }
                dsBRmappingList.Add(dsMapper);
            }
            return dsMapper;
        }

        /// <summary>
        /// This overload takes the offline parameter list from TcLogic and passes it to the
        /// list-based overload. For a node that is not an inverter channel it returns null without
        /// reading anything.
        /// </summary>
        public async Task<ScalingFactor> GetPositionResolutionNumDenom(IDriveTree drvTree, WhichValue wv)
        {
            if (drvTree is DMInverterChannelType)
            {
                DMInverterChannelType drvCh = drvTree as DMInverterChannelType;
                List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                return await this.GetPositionResolutionNumDenom(drvCh, _parameters, wv);
            }
            return null;
        }

        public async Task<ScalingFactor> GetPositionResolutionNumDenom(IDriveTree drvTree, List<ParaData> _parameters, WhichValue whichValue)
        {
            if (drvTree is DMInverterChannelType)
            {
                DMInverterChannelType drvCh = (DMInverterChannelType)drvTree;
                // Both items are found by their drive-model property names with a trailing
                // argument of 0. If either one is missing, the method returns null.
                CoEDataItem posResoNumCoe = (CoEDataItem)GetParamterPerDMPropName(drvCh, _parameters, "AxisMain_DrvPosResoFb1_Num", 0);
                CoEDataItem posResoDenomCoe = (CoEDataItem)GetParamterPerDMPropName(drvCh, _parameters, "AxisMain_DrvPosResoFb1_Denom", 0);
                if (posResoNumCoe != null && posResoDenomCoe != null)
                {
                    if(whichValue == WhichValue.ActValue)
                    {
                        // Actual values are read from the device before they are used. For any
                        // other WhichValue, the values already held in the items are used.
                        await TcLogic.UpdateActValues(new List<ParaData> { posResoNumCoe, posResoDenomCoe });
                    }
                    // Values are rounded to whole numbers. A null value object converts to 0 and
                    // then takes the default below.
                    double posResoNum = Math.Round(Convert.ToDouble(posResoNumCoe.GetValueObject(whichValue)));
                    double posResoDenom = Math.Round(Convert.ToDouble(posResoDenomCoe.GetValueObject(whichValue)));
                    // Any value that is zero or negative after rounding is replaced with 2^32,
                    // which is 4294967296. A stored numerator 0 with denominator 1 therefore gives
                    // 4294967296/1.
                    if (posResoNum <= double.Epsilon)
                        posResoNum = (long)Math.Pow(2, 32);
                    if (posResoDenom <= double.Epsilon)
                        posResoDenom = (long)Math.Pow(2, 32);
                    // After the substitution above, only a NaN value fails this test, and that
                    // leads to null.
                    if (posResoNum > 0 && posResoDenom > 0)
                        return new ScalingFactor() { Numerator = posResoNum, Denominator = posResoDenom };
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the result of ConfigureAxisMain on success or an invalid result for a modulo
        /// conflict. It returns null for a non-channel node, a missing axis-main input, a failed
        /// verification or any exception.
        /// </summary>
        public VerifyResult TrySetPositionResolution(IDriveTree drvTree, double selPosResolution)
        {
            try
            {
                if (drvTree is DMInverterChannelType)
                {
                    DMInverterChannelType drvCh = drvTree as DMInverterChannelType;
                    int chIdx = drvCh.ChnId;
                    List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                    // The axis-main input is refreshed from the offline list before it is fetched,
                    // so the checks below see current parameter values.
                    UpdateAxisMainInput(drvCh, 0, _parameters);
                    AX8yxxAxisMainInput axisMainInput = (AX8yxxAxisMainInput)GetAxisMainInput(drvCh, 0, _parameters);
                    if (axisMainInput != null)
                    {
                        // With modulo on, only the largest supported resolution is accepted.
                        // Keys.Max is evaluated only in that case, and it throws on an empty
                        // dictionary, which the catch below turns into null.
                        if (axisMainInput.DrvModulo.IsModuloOn && (selPosResolution != axisMainInput.SupportedDrvPosResos.Keys.Max()))
                        {
                            return new VerifyResult() { IsValid = false, ErrMessage = Strings.Position_resolution_can_not_be };
                        }
                        // If verification fails, the method falls through and returns null without
                        // an error message.
                        if (AX8yxxAxisMainBuilder.Verify(axisMainInput).IsValid)
                        {
                            // The numerator is written to the feedback whose resolution the drive
                            // control uses. That is feedback 2 when it is used in drive control
                            // and weighted, and feedback 1 otherwise.
                            if (axisMainInput.IsFeedback2UsedInDrvCtrlAndWeighted())
                            {
                                if (axisMainInput.CurPosResoFb2 != null)
                                    axisMainInput.CurPosResoFb2.Numerator = selPosResolution;
                            }
                            else
                            {
                                if (axisMainInput.CurPosResoFb1 != null)
                                    axisMainInput.CurPosResoFb1.Numerator = selPosResolution;
                            }
                            // The new numerator exists only in the in-memory input until
                            // ConfigureAxisMain applies it with the PositionResolution_Changed
                            // cause.
                            return ConfigureAxisMain(drvCh, 0, _parameters, AxisMainBuilderCause.PositionResolution_Changed, false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception text is logged as an information report, and the method then
                // returns null.
                WriteReport(ex.ToString(), ReportType.Information);
            }
            return null;
        }
    }
}
