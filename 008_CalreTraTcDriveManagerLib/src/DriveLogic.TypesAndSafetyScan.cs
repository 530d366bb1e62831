/*
 * Holds the static lookup data that `DriveLogic` uses to recognize and configure drive hardware,
 * plus the routine that reads a motor from the connected feedback and selects it for a drive
 * channel. The regex strings match the start of an order code and identify the module family, and
 * a subset of them forms the supported-drive list. The voltage arrays and the power-supply
 * combination table give the allowed mains and DC-link settings. `ScanMotor4Safety` refreshes the
 * TwinCAT state, requires the drive to be online and in PREOP, then picks one connected feedback.
 * It checks the motor's DC-link voltage against the power supply and hands the motor to
 * `InternalSelectMotor`, returning a numeric error id where 0 means success.
 */
namespace CalreTra.TcDriveManagerLib
{
    using Privalix.TcDriveCommon.Systems;
    using Privalix.TcDriveCommon.Unit;
    using CalreTra.TcBaseData;
    using CalreTra.TcDriveBase;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Variant = CalreTra.TcBaseData.TreeItemVariantType;

    /// <summary>
    /// 驱动逻辑类
    /// </summary>
    public partial class DriveLogic : DMReportable, IDisposable
    {
        // 描述 单轴模块 的正则表达式字符串
        public static readonly string AX8xxx = @"^AX8[0-79]\d\d" + "|" + @"^AX88[13-9]\d";
        /// <summary>
        /// `AX8xxx` leaves out AX880x and AX882x: "AX8820" fails both of its branches, because the
        /// digit after "AX88" must be 1 or 3–9. This pattern catches that model separately.
        /// </summary>
        public static readonly string AX8820 = @"^AX8820";
        public static readonly string AX5xxx = @"^AX5\d\d\d";
        public static readonly string ELJP72xx = @"^E[LJP]72\d\d";
        /// <summary>
        /// Only four-digit codes ending in 1 match, e.g. EL7411 or EJ7421, with any digit in the
        /// third place.
        /// </summary>
        public static readonly string ELJP74xx = @"^E[LJP]74\d1";
        /// <summary>
        /// Matches exactly EL7037 and EL7047, and the same codes with J or P as the second letter.
        /// </summary>
        public static readonly string ELJP70xx = @"^E[LJP]70[34]7";
        public static readonly string AMP8xxx = @"^AMP8\d\d\d";
        public static readonly string AMI8xxx = @"^AMI8\d\d\d";
        public static readonly string ELM72xx = @"^ELM72\d\d";
        public static readonly string EL7062 = @"^EL7062";
        public static readonly string ASI8xxx = @"^ASI8\d\d\d";

        public static readonly string MD3xxx = @"^MD3\d\d\d";
        public static readonly string MD6xxx = @"^MD6\d\d\d";
        public static readonly string MD8xxx = @"^MD8\d\d\d";
        public static readonly string MD9xxx = @"^MD9\d\d\d";

        /// <summary>
        /// Each entry is a separate anchored pattern, so a code needs to match just one of them,
        /// e.g. "MS2620…" or "MS2520…".
        /// </summary>
        public static readonly List<string> MSSystemInfeedList = new List<string> { @"^MS2620", @"^MS2520" };

        public static readonly string MO72xx = @"^MO72\d\d";

        // 支持的 驱动类型
        private static List<string> SupportedDriveTypes = new List<string>() { AX8xxx, AX8820,ELJP72xx, AX5xxx, ELJP74xx,AMP8xxx,AMI8xxx,ELJP70xx,ELM72xx,EL7062,ASI8xxx};

        /// <summary>
        /// 可用的主电压的选项
        /// </summary>
        public static readonly double[] MainsVoltageOptions = {
            24,
            48,
            100,
            120,
            200,
            230,
            400,
            480
        };


        /// <summary>
        /// One allowed mains setting: the supply type, the nominal voltage and its negative and
        /// positive tolerances.
        /// </summary>
        public class UmainSettingCombination
        {
            public MainSupplyType MainSupplyType;
            public double MainVoltage;
            public double UTolerancePositive;
            public double UToleranceNegative;

            /// <summary>
            /// `MemberwiseClone` makes a shallow copy. Callers can then change a copy without
            /// altering the entries of the shared static table below.
            /// </summary>
            public UmainSettingCombination Clone()
            {
                return (UmainSettingCombination)this.MemberwiseClone();
            }
        }

        /// <summary>
        /// 可用的DC Link电压的选项
        /// </summary>
        public static readonly double[] DCVoltageOptions = {
            24,
            48,
            96,
            320,
            560,
            680,
            890
        };

        /// <summary>
        /// Allowed supply type and voltage pairs, each with its tolerance band. For example,
        /// three-phase 400 has tolerance 20 negative and 10 positive, while three-phase 480 has
        /// only 8 positive. The 200 entry has a negative tolerance of 12 for single-phase but 8 for
        /// three-phase.
        /// </summary>
        public static readonly List<UmainSettingCombination> AMPPowersupplyUmainCombis = new List<UmainSettingCombination>()
        {
            new UmainSettingCombination(){MainSupplyType=MainSupplyType.PHASE_1_AC,MainVoltage=120 ,UToleranceNegative=8,UTolerancePositive=10 },
            new UmainSettingCombination(){MainSupplyType=MainSupplyType.PHASE_1_AC,MainVoltage=200 ,UToleranceNegative=12,UTolerancePositive=10 },
            new UmainSettingCombination(){MainSupplyType=MainSupplyType.PHASE_1_AC,MainVoltage=220 ,UToleranceNegative=20,UTolerancePositive=10 },
            new UmainSettingCombination(){MainSupplyType=MainSupplyType.PHASE_1_AC,MainVoltage=230 ,UToleranceNegative=20,UTolerancePositive=10 },
            new UmainSettingCombination(){MainSupplyType=MainSupplyType.PHASE_3_AC,MainVoltage=200 ,UToleranceNegative=8, UTolerancePositive=10},
            new UmainSettingCombination(){MainSupplyType=MainSupplyType.PHASE_3_AC,MainVoltage=230 ,UToleranceNegative=20,UTolerancePositive=10 },
            new UmainSettingCombination(){MainSupplyType=MainSupplyType.PHASE_3_AC,MainVoltage=400 ,UToleranceNegative=20,UTolerancePositive=10 },
            new UmainSettingCombination(){MainSupplyType=MainSupplyType.PHASE_3_AC,MainVoltage=480 ,UToleranceNegative=20,UTolerancePositive=8 }
        };

        /// <summary>
        /// Holds 65, the code of 'A', so adding an index n gives the n-th capital letter. For
        /// example, 65 + 2 is 'C'.
        /// </summary>
        private static readonly int AsciiCode_A = (int)'A';

        /// <summary>
        /// A message raised about a tree location. `Remedys` lists the options offered, and
        /// `SelectedRemedy` holds the one the user picked. The list starts empty, never null.
        /// </summary>
        public class DMMessage
        {
            public IDriveTree Location;
            public DMMessageCause Cause; // 消息原因
            public DMMessageRemedy SelectedRemedy; // 用户选择的对策
            public string Description; // 用做提示
            public List<DMMessageRemedy> Remedys = new List<DMMessageRemedy>();  // 选项       
        }

        public enum DMMessageRemedy
        {
            ResetMotor,
            ResetExternalBrakeResistor
        }

        public enum DMMessageCause
        {
            PowerSupplyMaxDcLinkVoltageTooHigh
        }

        public static readonly double MaxMotorCableLength4Vcmpd_m = 100;


        /// <summary>
        /// 查询Ax8xxx和EL7xxx模块的信息时需要使用
        /// </summary>
        private enum AxisModuleFeatureCode
        {
            /// <summary>
            /// The later members take the implicit values 1 and 2.
            /// </summary>
            ChannelCount = 0,
            Hardware,
            SoftwareVersion,
        }

        #region Scan Motor Related Task Reason

        /// <summary>
        /// One shared default feed-constant unit per move style, linear here and rotary below.
        /// </summary>
        private static LoadFeedConstantValueUnit defaultTranslatoryFeedConstantValueUnit = new LoadFeedConstantValueUnit(MoveStyle.Linear);

        private static LoadFeedConstantValueUnit defaultRotatoryFeedConstantValueUnit = new LoadFeedConstantValueUnit(MoveStyle.Rotary);


        #endregion

        #region Scan Motor Reason

        /// <summary>
        /// Returns 0 on success. Other return values are: 1 if no TwinCAT logic is found, PREOP
        /// can't be reached, or an exception occurs before any other code is set; 4 if the drive is
        /// offline; 512 if no feedback or motor is found; 515 if the DC-link voltage doesn't suit;
        /// 517 for an unsupported linear actuator; 518 if several feedbacks exist but none carries
        /// a motor type.
        /// </summary>
        public async Task<Int64> ScanMotor4Safety(DMInverterChannelType drvChannel, bool bSaveNcSettings, bool bSetPowerSupplyTrack)
        {
            // Stays 1 on early exits, so a failed PREOP switch reports 1.
            Int64 errId = 1;

            try
            {
                TcDMDrive tcDrive = drvChannel.GetRootDMDrive();
                TwinCATLogic tcLogic = GetTwinCATLogic(drvChannel);
                if (tcLogic == null)
                {
                    return errId;
                }

                // The status must be refreshed first, because the online flag and the EtherCAT
                // state are read from it next.
                await tcLogic.UpdateTcSysState(drvChannel);

                if (tcDrive.Status.IsDriveOnline)
                {
                    bool isPreOpState = true;
                    EcSlaveState state = tcDrive.Status.EtherCATState;

                    if (state.Phase != EcAdsDef.EC_DEVICE_STATE_PREOP)
                    {
                        // Reading motor data from the feedback needs PREOP. If the switch fails,
                        // nothing else runs and errId stays 1.
                        isPreOpState = await SetPreOpPhaseForScan(tcLogic, tcDrive, drvChannel);
                    }

                    if (isPreOpState)
                    {
                        // Connected feedback are needed for later to get motor information
                        var conectedFeedbackList = await tcLogic.DetectConnectedFeedbackAtChn(drvChannel, FeedbackTypeFeedbackUse.Commutation);

                        if (conectedFeedbackList != null && conectedFeedbackList.Count > 0)
                        {
                            ConnectedFeedback connectedFeedback = null;
                            if (conectedFeedbackList.Count == 1)
                            {
                                connectedFeedback = conectedFeedbackList.ElementAt(0);
                            }
                            else
                            {
                                // 如果存在多个反馈时, 先找 指定绝对位置接口 类型的反馈
                                var absFeedback = conectedFeedbackList.FirstOrDefault(cf => cf.AbsPositionInterface == AbsolutePositionInterfaceType.Item30Privalixinternal);
                                if (absFeedback != null)
                                {
                                    connectedFeedback = absFeedback;
                                }
                                else
                                {
                                    var connectedDriveFeed = conectedFeedbackList.Where(cf => cf.DMMotorType != null && cf.DMMotorType.DatabaseType != null);
                                    if (connectedDriveFeed != null && connectedDriveFeed.Count() > 0)
                                    {
                                        connectedFeedback = connectedDriveFeed.First();
                                    }
                                    else
                                    {
                                        // No feedback qualified, so `connectedFeedback` stays null
                                        // and the next check returns 518.
                                        errId = 518;
                                    }
                                }
                            }

                            if (connectedFeedback == null) { return errId; }

                            // The null-conditionals make this false when the motor type or its
                            // database entry is missing, so only a known linear actuator is
                            // checked. The report below can therefore dereference `DatabaseType`.
                            if ((connectedFeedback.DMMotorType?.DatabaseType?.ConstructType == ConstrTypeType.SyncLinActuator)
                                && !tcLogic.IsElectricCylinderAAxxSupported(drvChannel))
                            {
                                errId = 517;
                                WriteReport($"'{connectedFeedback.DMMotorType.DatabaseType.OrderCode}' is found but not supported for '{tcDrive.ProductRevision}'.", ReportType.Information, GetReportSrc(drvChannel), false);
                                return errId;
                            }

                            // On failure the out value may give its own `ErrId`. If it doesn't,
                            // 512 is used.
                            DMMotorType motorType = TryGetDMMotorTypeFromConnectedFeedback(connectedFeedback, out VerifyResult getMotorFailedReason);
                            if (motorType != null)
                            {
                                // Only motors with a synchronous AC model are checked against the
                                // power supply's maximum DC-link voltage. Any other motor is
                                // treated as valid.
                                var vr = (motorType.SynchronAcMotorDatabase != null)
                                    ? CheckIfMotorMaxDcLinkgVoltageSuitable(motorType.SynchronAcMotorDatabase, tcDrive.DataBaseModel, GetMaxDclinkVoltageBasedonPowerSupply(drvChannel), tcLogic.CurrentCulture)
                                    : new VerifyResult() { IsValid = true };
                                if (vr.IsValid)
                                {
                                    // The feedback type is passed only when the motor data came
                                    // from feedback memory. The serial number is passed whenever
                                    // the feedback has a type.
                                    DMFeedbackType selFdbck = (motorType.DataSource == DMDataSource.FeedbackMemory) ? connectedFeedback.DMFeedbackType : null;
                                    string fdbckSerialNo = (connectedFeedback.DMFeedbackType != null) ? connectedFeedback.DMFeedbackType.SerialNo : null;

                                    errId = InternalSelectMotor(tcLogic, drvChannel, 0, motorType, selFdbck, fdbckSerialNo, bSaveNcSettings,false);

                                    // Power-supply tracking is updated only after a successful
                                    // selection, and only when the caller asks for it.
                                    if (errId == 0 && bSetPowerSupplyTrack)
                                    {
                                        SetPowerSupplyAndAllFollowersMaxDclinkVoltage(drvChannel, false, false);
                                    }
                                }
                                else
                                {
                                    errId = 515;
                                }
                            }
                            else
                            {
                                errId = getMotorFailedReason?.ErrId ?? 512;
                            }
                        }
                        else
                        {
                            errId = 512;
                        }
                    }
                }
                else
                {
                    errId = 4;
                }
            }
            catch (Exception exp)
            {
                // The exception is reported and not rethrown. The method returns whatever errId
                // held at that point, so a failure after a successful selection still returns 0.
                this.WriteReport(exp, GetReportSrc(drvChannel), false);
            }

            return errId;
        }

        #endregion

        #region ScanDrive

        internal static readonly bool ShouldConsiderExtrernBRMaxDClinkVoltage = true;

        #endregion

        /// <summary>
        /// Error ids 100–102 are a separate range from the scan codes above.
        /// </summary>
        public static readonly Int64 ERR_DRIVELOGIC_NoSynchronAcMotorModel = 100;

        public static readonly Int64 ERR_DRIVELOGIC_MotorMaxDCLinkVoltageOutOfRangeOfAppMaxDcLinkVoltage = 101;
        public static readonly Int64 ERR_DRIVELOGIC_MotorMaxRmsUmainOutOfRangeOfDriveRmsUmain = 102;


        #region AddAxis4Mc Utility


        public enum DataBaseType
        {
            Unknown = 0,
            MotorDataBase = 1,
            FeedbackDataBase = 2,
            DriveDataBase = 3,
            BrakeResistorDataBase = 4
        }

        public enum ParaUIVisibleFilterOption
        {
            WritableAndReadOnly = 0,
            OnlyWritable = 1,
            OnlyReadOnly = 2
        }

        public enum VCmpd4MotorCableReq
        {
            None = 0,
            /// <summary>
            /// Set after the motor cable length is changed; a VCmpd setup must follow.
            /// </summary>
            ShouldDo = 1, // 进行了 motor cable length 修改. 需要 VCmpd setup !!
            /// <summary>
            /// Set after an online VCmpd test; the drive must be reset.
            /// </summary>
            ShouldReset = 2 // 进行了 vCmpd 在线测试. 需要 Reset 驱动 !! 
        }

        #endregion

        #region E8xxx coupler
        public enum TcLinkPathInVsSolution
        {
            IoItem = 0,
            NC_CNC_Item = 1
        }
        #endregion


    }
}
