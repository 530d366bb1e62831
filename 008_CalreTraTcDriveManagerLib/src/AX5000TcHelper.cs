/*
 * Builds and caches SoE mappings between drive parameter IDNs and data-sheet fields for motors,
 * motor brakes, temperature sensors, feedback devices and the brake resistor, converts rotary
 * motor quantities to linear ones and back through the pole pair distance, and reads the position
 * resolution from S-0-0079. Each mapping getter first searches a static list by its key and only
 * builds and adds a new mapping on a miss, so every later call with the same key gets the same
 * object. The motor mapping takes in the items of the temperature sensor and brake mappings for
 * the same channel and block, which builds those if needed. The resolution methods that take only
 * a drive tree fetch the offline parameter list from TcLogic and pass it to their overloads that
 * take a list.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using CalreTra.TcBaseData;
using Privalix.TcDriveCommon;
using CalreTra.TcDriveBase;

namespace CalreTra.TcDriveManagerLib
{
    public partial class AX5000TcHelper : TcDriveHelperBase, ITcDriveHelper
    {
        Dictionary<int, AX5000AxisMainInput> dicChnAX5000AxisMainInput = new Dictionary<int, AX5000AxisMainInput>();

        /// <summary>
        /// The _so e data status
        /// </summary>
        SoEData soeDataStatus;
        /// <summary>
        /// Static, so one list is shared by every AX5000TcHelper instance instead of each having
        /// its own.
        /// </summary>
        static List<DiagnosticsTypeDiagMessage> soEDiagMessages;

        List<DMScopeChartWrapper> dmDriveScopeChartWrapperList = new List<DMScopeChartWrapper>();

        /// <summary>
        /// The TwinCATLogic is only handed to the base constructor; no other setup is done here.
        /// </summary>
        public AX5000TcHelper(TwinCATLogic tcLogic)
            : base(tcLogic)
        {

        }

        /// <summary>
        /// MotorDataSheetMapping doesn't depend on PLC instance nor device data, can suppoet
        /// getting data sheet from a drive script.
        /// </summary>
        /// <param name="contrType"></param>
        /// <param name="nChn"></param>
        /// <returns></returns>
        public static MotorDataSheetMapping GetMotorDataSheetMapping(ConstrTypeType contrType, int nChn, int nBlock)
        {
            // Ends as the cached mapping, a newly built one, or null when nothing matches and no
            // branch below builds one.
            MotorDataSheetMapping dsmapping;

            // Asynchronous motor mappings are always stored with paraset 0, so the lookup ignores
            // nBlock here; for example AsyncLin on channel 1 with nBlock 2 is searched with
            // Paraset 0.
            if (contrType == ConstrTypeType.AsyncRot ||
                    contrType == ConstrTypeType.AsyncRot ||
                    contrType == ConstrTypeType.AsyncLin)
            {
                dsmapping = motorMappingList.FirstOrDefault(m => m.MotorConstructType == contrType &&
                    m.Channel == nChn && m.Paraset == 0 // paraset use 0, not from parameter
                    );
            }
            else
            {
                // For the other construction types, channel and nBlock together form the key, so
                // each parameter block gets its own mapping.
                dsmapping = motorMappingList.FirstOrDefault(m => m.MotorConstructType == contrType &&
            m.Channel == nChn && m.Paraset == nBlock);
            }

            // Building happens only on a cache miss; the result is added to motorMappingList, so
            // later calls return this same instance and changes to it are seen by every caller.
            if (dsmapping == null)
            {
                if (contrType == ConstrTypeType.AsyncRot ||
                    contrType == ConstrTypeType.AsyncRot ||
                    contrType == ConstrTypeType.AsyncLin)
                {
                    // Paraset 0 here matches the asynchronous lookup above, so this mapping is
                    // found on the next call.
                    dsmapping = new MotorDataSheetMapping(EcProtocolType.SoE, contrType, nChn, 0);

                    // The first item carries only the IDN, with no sub-variable, data name or
                    // factor.
                    dsmapping.AddMappingItem(@"P-0-0053");
                    // Rotary motors map the torque constant (factor 1.0) and the rotor inertia
                    // (factor 10000); the linear branch maps the force constant (factor 1000) and
                    // the coil mass instead.
                    if(contrType == ConstrTypeType.AsyncRot ||
                        contrType== ConstrTypeType.AsyncRot)
                    {
                        dsmapping.AddMappingItem(@"P-0-0051", null, DataNameType.kT, 1.0);
                        dsmapping.AddMappingItem(
                            @"P-0-0071", "RotorMomentOfInertia", DataNameType.J, 10000);
                    }
                    else
                    {
                        dsmapping.AddMappingItem(@"P-0-0125", null, DataNameType.kF, 1000.0);
                        dsmapping.AddMappingItem(
@"P-0-0127", "CoilUnitMass", DataNameType.CoilMass, 1);
                    }
                    var dsmpItem = dsmapping.AddMappingItem(@"P-0-0057", null, DataNameType.Iprms);
                    // Expr and BackExpr undo each other: Expr adds 270.0 to the database value and
                    // BackExpr subtracts it from the parameter value, so 90 becomes 360 and 360
                    // goes back to 90.
                    dsmpItem.Expr = $"{dsmpItem.DatabaseVariable}+270.0";
                    dsmpItem.BackExpr = $"{dsmpItem.ParaVariable}-270.0";

                    dsmapping.AddMappingItem(@"S-0-0111", null, DataNameType.CurrentController_n);

                    dsmapping.AddMappingItem(@"S-0-0196", null, DataNameType.CurrentController_Tn);

                    dsmapping.AddMappingItem(@"S-0-0109", null, DataNameType.Inrms);

                    dsmapping.AddMappingItem(@"P-0-0077", null, DataNameType.HighestOperatingVelocity);

                    dsmapping.AddMappingItem(@"P-0-0067", null, DataNameType.ElecType);

                    // P-0-0066 is mapped twice through different sub-variables: the resistance as
                    // it is and the inductance with factor 1000.
                    dsmapping.AddMappingItem(@"P-0-0066", "WindingResistance", DataNameType.R);

                    dsmapping.AddMappingItem(@"P-0-0066", "WindingInductance", DataNameType.Lq, 1000.0);

                    dsmapping.AddMappingItem(@"S-0-0201", null, DataNameType.DriveImax);
                    dsmapping.AddMappingItem(@"S-0-0204", null, DataNameType.DriveImaxRedTime);
                    dsmapping.AddMappingItem(@"P-0-0055", null, DataNameType.PolePairs, 1000.0);
                    // P-0-0062 also feeds two data names, one through nTimeConstant with factor 60
                    // and one through nTimeConstant2 with factor 1/1.5, about 0.667.
                    dsmapping.AddMappingItem(@"P-0-0062", "nTimeConstant", DataNameType.Mtc, 60.0);
                    dsmapping.AddMappingItem(@"P-0-0062", "nTimeConstant2", DataNameType.RotorTorqueConstant, 1.0 / 1.5);
                    
                    if (contrType == ConstrTypeType.AsyncRot ||
                        contrType == ConstrTypeType.AsyncRot)
                    {
                        dsmapping.AddMappingItem(@"P-0-0073", null, DataNameType.CoolingTemperatureMax);
                    }
                    else
                    {
                        dsmapping.AddMappingItem(@"P-0-0128", null, DataNameType.TMotorLimit);
                    }
                    // Adds ten rows of the P-0-0075 table; each index i gets two items for the
                    // same data name, told apart by the argument 0 or 1, and only the Lq.[i] item
                    // carries factor 1000.
                    for (int i = 0; i < 10; i++)
                    {
                        string strParaVariable = $"Iq.[{i}]";
                        string strDatabaseVariable = $"Lq.[{i}]";

                        dsmapping.AddMappingItem(@"P-0-0075", strParaVariable, DataNameType.PhaseCurrent, 0, i);
                        dsmapping.AddMappingItem(@"P-0-0075", strDatabaseVariable, DataNameType.PhaseCurrent, 1, i, 1000.0);
                    }

                    // The ten-row P-0-0074 table goes under IOverI0 for rotary motors and under
                    // OffLoadForceCurve for linear ones; the sub-variable names are the same in
                    // both.
                    if (contrType == ConstrTypeType.AsyncRot ||
                        contrType == ConstrTypeType.AsyncRot)
                    {
                        for (int i = 0; i < 10; i++)
                        {
                            string strParaVariable = $"Iq.[{i}]";
                            string strDatabaseVariable = $"M.[{i}]";

                            dsmapping.AddMappingItem(@"P-0-0074", strParaVariable, DataNameType.IOverI0, 0, i);
                            dsmapping.AddMappingItem(@"P-0-0074", strDatabaseVariable, DataNameType.IOverI0, 1, i);
                        }
                    }
                    else
                    {
                        for (int i = 0; i < 10; i++)
                        {
                            string strParaVariable = $"Iq.[{i}]";
                            string strDatabaseVariable = $"M.[{i}]";

                            dsmapping.AddMappingItem(@"P-0-0074", strParaVariable, DataNameType.OffLoadForceCurve, 0, i);
                            dsmapping.AddMappingItem(@"P-0-0074", strDatabaseVariable, DataNameType.OffLoadForceCurve, 1, i);
                        }
                    }

                    // The temperature sensor and brake mappings are fetched with the real nBlock
                    // even though this motor mapping is keyed with paraset 0, and their items are
                    // appended only when that list exists and is not empty.
                    var mtsMapping = GetMotorTemperatureSensorDataSheetMapping(nChn, nBlock);
                    if (mtsMapping != null && mtsMapping.Items != null && mtsMapping.Items.Count > 0)
                    {
                        dsmapping.Items.AddRange(mtsMapping.Items);
                    }

                    var mbMapping = GetMotorBrakeDataSheetMapping(nChn, nBlock);

                    if (mbMapping != null && mbMapping.Items != null && mbMapping.Items.Count > 0)
                    {
                        dsmapping.Items.AddRange(mbMapping.Items);
                    }

                    // Caching here is what keeps the building above from running again for the
                    // same construction type and channel.
                    motorMappingList.Add(dsmapping);
                }
                else if (contrType == ConstrTypeType.SyncRot ||
                    contrType == ConstrTypeType.SyncLin)
                {
                    if (contrType == ConstrTypeType.SyncRot)
                    {
                        // The block number becomes the middle field of every IDN, so nBlock 1
                        // turns P-{nBlock}-0104 into "P-1-0104".
                        dsmapping = new MotorDataSheetMapping(EcProtocolType.SoE, contrType, nChn, nBlock);
                        dsmapping.AddMappingItem($"P-{nBlock}-0053");

                        dsmapping.AddMappingItem($"P-{nBlock}-0104", null, DataNameType.AsyncTorqueConstant);

                        dsmapping.AddMappingItem($"P-{nBlock}-0106", null, DataNameType.AsyncRotorMomentOfInertia);
                        dsmapping.AddMappingItem($"P-{nBlock}-0102", null, DataNameType.CoilMaximumCurrent);
                        dsmapping.AddMappingItem($"S-{nBlock}-0196", null, DataNameType.CurrentControllerTn);
                        dsmapping.AddMappingItem($"S-{nBlock}-0111", null, DataNameType.CurrentController_n);
                        dsmapping.AddMappingItem($"S-{nBlock}-0109", null, DataNameType.Inrms);
                        dsmapping.AddMappingItem($"P-{nBlock}-0100", null, DataNameType.NominalTorque);
                        // NominalTorque is mapped twice, from P-…-0100 without a factor and from
                        // S-…-0091 with factor 17895.
                        dsmapping.AddMappingItem($"S-{nBlock}-0091", null, DataNameType.NominalTorque, 17895);
                        dsmapping.AddMappingItem($"P-{nBlock}-0101", null, DataNameType.MaximumModTorque);
                        dsmapping.AddMappingItem($"S-{nBlock}-0113", null, DataNameType.MaximumVelocity);
                        // As in the asynchronous branch, the temperature sensor and brake items
                        // for the same channel and block are appended when present.
                        var mtsMapping = GetMotorTemperatureSensorDataSheetMapping(nChn, nBlock);
                        if (mtsMapping != null && mtsMapping.Items != null && mtsMapping.Items.Count > 0)
                        {
                            dsmapping.Items.AddRange(mtsMapping.Items);
                        }

                        var mbMapping = GetMotorBrakeDataSheetMapping(nChn, nBlock);
                        if (mbMapping != null && mbMapping.Items != null && mbMapping.Items.Count > 0)
                        {
                            dsmapping.Items.AddRange(mbMapping.Items);
                        }

                        motorMappingList.Add(dsmapping);
                    }
                }
            }

            return dsmapping;
        }

        /// <summary>
        /// Gets the motor brake data sheet mapping.
        /// </summary>
        /// <param name="nChn">The n chn.</param>
        /// <returns>MotorBrakeDataSheetMapping.</returns>
        public static MotorBrakeDataSheetMapping GetMotorBrakeDataSheetMapping(int nChn, int nBlock)
        {
            // Brake mappings are keyed by channel and parameter block and cached in
            // motorBrakeMappingList, so the motor mapping and direct callers share one instance.
            var dsmapping = motorBrakeMappingList.FirstOrDefault(m => m.Channel == nChn && m.Paraset == nBlock);

            if (dsmapping == null)
            {
                dsmapping = new MotorBrakeDataSheetMapping(EcProtocolType.SoE, nChn, nBlock);

                dsmapping.AddMappingItem($"P-{nBlock}-0060", "Type", DataNameType.Type);
                // The brake engage and release times both use factor 2000; the holding torque is
                // read through the nHoldingTorque sub-variable.
                dsmapping.AddMappingItem($"S-{nBlock}-0206", null, DataNameType.TBrakeOn, 2000);
                dsmapping.AddMappingItem($"S-{nBlock}-0207", null, DataNameType.TBrakeOff, 2000);
                dsmapping.AddMappingItem($"P-{nBlock}-0059", null, DataNameType.ReleasingMaximumSpeed);
                dsmapping.AddMappingItem($"P-{nBlock}-0072", "nHoldingTorque", DataNameType.MBrake);

                motorBrakeMappingList.Add(dsmapping);
            }

            return dsmapping;
        }

        /// <summary>
        /// Gets the motor temperature sensor data sheet mapping.
        /// </summary>
        /// <param name="nChn">The n chn.</param>
        /// <returns>MotorTemeratureSensorDataSheetMapping.</returns>
        public static MotorTemeratureSensorDataSheetMapping GetMotorTemperatureSensorDataSheetMapping(int nChn, int nBlock)
        {
            // Temperature sensor mappings are keyed by channel and parameter block like the brake
            // ones and cached in their own static list.
            var dsmapping = motorTemperatureSensorMappingList.FirstOrDefault(m => m.Channel == nChn && m.Paraset == nBlock);

            if (dsmapping == null)
            {
                dsmapping = new MotorTemeratureSensorDataSheetMapping(EcProtocolType.SoE, nChn, nBlock);

                // Ten table rows, each pairing Temperature.[i] (argument 0) with Resistance.[i]
                // (argument 1) of P-{nBlock}-0076 under the same data name TempSensorRT.
                for (int i = 0; i < 10; i++)
                {
                    string strParaVariable = $"Temperature.[{i}]";
                    string strDatabaseVariable = $"Resistance.[{i}]";

                    dsmapping.AddMappingItem($"P-{nBlock}-0076", strParaVariable, DataNameType.TempSensorRT, 0, i);
                    dsmapping.AddMappingItem($"P-{nBlock}-0076", strDatabaseVariable, DataNameType.TempSensorRT, 1, i);
                }

                motorTemperatureSensorMappingList.Add(dsmapping);
            }

            return dsmapping;
        }

        /// <summary>
        /// Gets the feedback data sheet mapping.
        /// </summary>
        /// <param name="absInterface">The feedback interface.</param>
        /// <param name="isRotary">if set to <c>true</c> [is rotary].</param>
        /// <param name="nChn">The n CHN.</param>
        /// <returns>FeedbackDataSheetMapping.</returns>
        public static FeedbackDataSheetMapping GetFeedbackDataSheetMapping(AbsolutePositionInterfaceType absInterface,
            RelativePositionInterfaceType relInterface, FeedbackTypeFeedbackUse feedbackUse, bool isRotary, int nChn)
        {
            // The cache key has five parts: both interface types, rotary or linear, the feedback
            // use and the channel.
            var dsmapping = feedbackMappingList.FirstOrDefault(m => m.AbsoluteInterface == absInterface && m.RelativeInterface == relInterface
            && m.IsRotary == isRotary && m.FeedbackUse == feedbackUse && m.Channel == nChn);

            if (dsmapping == null)
            {
                // When both interfaces are Item0Nointerface, nothing is built or cached and null
                // is returned, so each such call searches the list again.
                if (absInterface != AbsolutePositionInterfaceType.Item0Nointerface ||
                    relInterface != RelativePositionInterfaceType.Item0Nointerface)
                {
                    const string strFeedback = "P-0-0150";
                    const string strFeedback2 = "P-0-0180";

                    string idnStr = strFeedback;
                    // Feedback2 reads from P-0-0180, and any other feedback use from P-0-0150.
                    if(feedbackUse == FeedbackTypeFeedbackUse.Feedback2)
                    {
                        idnStr = strFeedback2;
                    }

                    dsmapping = new FeedbackDataSheetMapping(EcProtocolType.SoE, absInterface, relInterface, feedbackUse, isRotary, nChn);

                    FillFeedbackDataSheetMappingItems(dsmapping, idnStr);
                    feedbackMappingList.Add(dsmapping);
                }
            }

            return dsmapping;
        }

        /// <summary>
        /// Adds the items to the given mapping: the common fields first, then fields that depend on
        /// the absolute or relative interface, and the rotary and linear branches differ in factors
        /// and fields.
        /// </summary>
        private static void FillFeedbackDataSheetMappingItems(FeedbackDataSheetMapping dsmapping, string idnStr)
        {
            if (dsmapping.IsRotary)
            {
                if (dsmapping.AbsoluteInterface != AbsolutePositionInterfaceType.Item0Nointerface ||
                dsmapping.RelativeInterface != RelativePositionInterfaceType.Item0Nointerface)
                {
                    dsmapping.AddMappingItem(idnStr, "eType", FeedbackDataNameType.TypeOfConstruction);
                    // For rotary feedback the frequency limit gets factor 1/60, so 6000 becomes
                    // 100; the linear branch below uses 1000 instead.
                    dsmapping.AddMappingItem(idnStr, "stLimits.nFrequencyLimit_U_s",
                        FeedbackDataNameType.MaxContinousOperationSpeed, 1.0 / 60.0);
                    dsmapping.AddMappingItem(idnStr, "stLimits.nMaxTemperature_C",
                        FeedbackDataNameType.MaxTemperature);

                    dsmapping.AddMappingItem(idnStr, "stPowerManagement.eControlVoltage",
                        FeedbackDataNameType.PowerManagement_PowerSupply);

                    dsmapping.AddMappingItem(idnStr, "stPowerManagement.nDelayTimeAfterPowerUp_ms",
                        FeedbackDataNameType.PowerManagement_DelayTimeAfterPowerUp, 1000.0);

                    // Only an absolute interface adds the single-turn and multi-turn bit
                    // resolutions, and only a resolver adds its four extra fields, with the
                    // excitation frequency scaled by 0.001.
                    if (dsmapping.AbsoluteInterface != AbsolutePositionInterfaceType.Item0Nointerface)
                    {
                        dsmapping.AddMappingItem(idnStr, "stParaCh.nBitResolutionSinglePos",
                            FeedbackDataNameType.AbsolutePositionData_ResolutionSinglePos);

                        dsmapping.AddMappingItem(idnStr, "stParaCh.nBitResolutionMultiPos",
                            FeedbackDataNameType.AbsolutePositionData_ResolutionMultiPos);

                        if (dsmapping.AbsoluteInterface == AbsolutePositionInterfaceType.Item8Resolver)
                        {
                            dsmapping.AddMappingItem(idnStr, "stProcessCh.uData.stResolver.nNumberOfPoles",
                                FeedbackDataNameType.AbsolutePositionData_Resolver_NumberOfPoles);
                            dsmapping.AddMappingItem(idnStr, "stProcessCh.uData.stResolver.nExcitationFreq",
                                FeedbackDataNameType.AbsolutePositionData_Resolver_ExcitationFrequency, 0.001);
                            dsmapping.AddMappingItem(idnStr, "stProcessCh.uData.stResolver.nPhaseShift",
                                FeedbackDataNameType.AbsolutePositionData_Resolver_PhaseShift);
                            dsmapping.AddMappingItem(idnStr, "stProcessCh.uData.stResolver.nTransformationRatio_100",
                                FeedbackDataNameType.AbsolutePositionData_Resolver_TransformationRatio);
                        }
                        

                    }

                    // A rotary relative interface adds both the SinCos and the TTL resolution
                    // fields under the same data name, RelativePositonData_ResolutionPerRotation.
                    if (dsmapping.RelativeInterface != RelativePositionInterfaceType.Item0Nointerface)
                    {
                        dsmapping.AddMappingItem(idnStr, "stProcessCh.uData.stSinCos1Vss.lResolutionOfFbPerRotation",
                                FeedbackDataNameType.RelativePositonData_ResolutionPerRotation);

                        dsmapping.AddMappingItem(idnStr, "stProcessCh.uData.stTTL.lResolutionOfFbPerRotation",
                                FeedbackDataNameType.RelativePositonData_ResolutionPerRotation);
                    }
                }
            }
            else
            {
                if (dsmapping.AbsoluteInterface != AbsolutePositionInterfaceType.Item0Nointerface ||
                    dsmapping.RelativeInterface != RelativePositionInterfaceType.Item0Nointerface)
                {

                    dsmapping.AddMappingItem(idnStr, "eType", FeedbackDataNameType.TypeOfConstruction);
                    dsmapping.AddMappingItem(idnStr, "stLimits.nFrequencyLimit_U_s",
                        FeedbackDataNameType.MaxContinousOperationSpeed, 1000.0);
                    dsmapping.AddMappingItem(idnStr, "stLimits.nMaxTemperature_C",
                        FeedbackDataNameType.MaxTemperature);

                    dsmapping.AddMappingItem(idnStr, "stPowerManagement.eControlVoltage",
                        FeedbackDataNameType.PowerManagement_PowerSupply);

                    dsmapping.AddMappingItem(idnStr, "stPowerManagement.nDelayTimeAfterPowerUp_ms",
                        FeedbackDataNameType.PowerManagement_DelayTimeAfterPowerUp, 1000.0);

                    // Linear absolute feedback maps only the single position resolution, with no
                    // multi-turn field.
                    if (dsmapping.AbsoluteInterface != AbsolutePositionInterfaceType.Item0Nointerface)
                    {
                        dsmapping.AddMappingItem(idnStr, "stParaCh.nBitResolutionSinglePos",
                            FeedbackDataNameType.AbsolutePositionData_ResolutionSinglePos);
                    }

                    // The length per signal period is scaled by 10^9, so a value of 0.00002
                    // becomes 20000.
                    if (dsmapping.RelativeInterface != RelativePositionInterfaceType.Item0Nointerface)
                    {
                        dsmapping.AddMappingItem(idnStr, "stProcessCh.uData.stSinCos1Vss.lLengthPerSignalperiod_nm",
                            FeedbackDataNameType.RelativePositonData_LengthPerSignalPeriod, Math.Pow(10, 9));
                    }
                }
            }
        }

        /// <summary>
        /// One brake resistor mapping serves everything: it is built on the first call, stored in
        /// dsBRmapping and returned unchanged after that, with no key.
        /// </summary>
        public static BrakeResistorDataSheetMapping GetBrakeResistorDataSheetMapping()
        {
            if (dsBRmapping == null)
            {
                dsBRmapping = new BrakeResistorDataSheetMapping(EcProtocolType.SoE);

                string str = @"P-0-0208";
                dsBRmapping.AddMappingItem(str, "Resistance", BrakeResistanceDataNameType.Resistance);
                dsBRmapping.AddMappingItem(str, "ContinuousPower", BrakeResistanceDataNameType.NominalPower);
            }

            return dsBRmapping;
        }

        #region Convert

        /// <summary>
        /// The pole pair distance must be positive; zero or a negative value returns null instead
        /// of dividing by it. Force = torque·2π/distance, so 1 Nm at 0.032 m gives about 196.35 N.
        /// </summary>
        internal static double? ConvertTorqueToForce(double dPolePairDistance_m, double dTorque_Nm)
        {
            if (dPolePairDistance_m > 0)
            {
                return dTorque_Nm * 2.0 * Math.PI / dPolePairDistance_m;
            }
            return null;
        }

        /// <summary>
        /// Undoes ConvertTorqueToForce: 196.35 N at 0.032 m gives back about 1 Nm, and a distance
        /// of zero or less gives null.
        /// </summary>
        internal static double? ConvertForceToTorque(double dPolePairDistance_m, double dforce)
        {
            if (dPolePairDistance_m > 0)
            {
                return dforce * dPolePairDistance_m / (2.0 * Math.PI);
            }
            return null;
        }

        /// <summary>
        /// One revolution moves one pole pair distance, so 600 rpm at 0.032 m is 600·0.032/60 =
        /// 0.32 m/s; a distance of zero or less gives null.
        /// </summary>
        internal static double? ConvertRpmToMperS(double dPolePairDistance_m, double rpm)
        {
            if (dPolePairDistance_m > 0)
            {
                return rpm * dPolePairDistance_m / 60.0;
            }
            return null;
        }

        /// <summary>
        /// Undoes ConvertRpmToMperS: 0.32 m/s at 0.032 m gives 600 rpm.
        /// </summary>
        internal static double? ConvertMperSToRpm(double dPolePairDistance_m, double mPerS)
        {
            if (dPolePairDistance_m > 0)
            {
                return mPerS * 60.0 / dPolePairDistance_m;
            }
            return null;
        }

        /// <summary>
        /// Speed is scaled like the rpm conversion (divided by 60), while acceleration and jerk are
        /// multiplied by distance/2π; any other DynamicType, or a distance of zero or less, gives
        /// null.
        /// </summary>
        internal static double? ConvertRotaryDynamicToLinearDynamic(double dPolePairDistance_m, double rotaryDynamic, DynamicType dynamicType)
        {
            if (dPolePairDistance_m > 0)
            {
                if (dynamicType == DynamicType.Speed)
                {
                    return rotaryDynamic * dPolePairDistance_m / 60.0;
                }
                else if (dynamicType == DynamicType.Acceleration ||
                   dynamicType == DynamicType.Jerk)
                {
                    return dPolePairDistance_m / (2.0 * Math.PI) * rotaryDynamic;
                }
            }
            return null;
        }

        /// <summary>
        /// Undoes ConvertRotaryDynamicToLinearDynamic per type: speed is multiplied by 60/distance,
        /// acceleration and jerk by 2π/distance, and other types give null.
        /// </summary>
        internal static double? ConvertLinearDynamicToRotaryDynamic(double dPolePairDistance_m, double linerDynamic, DynamicType dynamicType)
        {
            if (dPolePairDistance_m > 0)
            {
                if (dynamicType == DynamicType.Speed)
                {
                    return linerDynamic * 60.0 / dPolePairDistance_m;
                }
                else if (dynamicType == DynamicType.Acceleration ||
                   dynamicType == DynamicType.Jerk)
                {
                    return linerDynamic * 2.0 * Math.PI / dPolePairDistance_m;
                }
            }
            return null;
        }

        /// <summary>
        /// Same factor as the torque-to-force conversion, applied per ampere: 1 Nm/A at 0.032 m
        /// gives about 196.35 N/A.
        /// </summary>
        internal static double? ConvertNmpAToFpA(double dPolePairDistance_m, double dNmpA)
        {
            if (dPolePairDistance_m > 0)
            {
                return dNmpA * 2.0 * Math.PI / dPolePairDistance_m;
            }
            return null;
        }

        internal static double? ConvertFpAToNmpA(double dPolePairDistance_m, double dFpA)
        {
            if (dPolePairDistance_m > 0)
            {
                //FpA(N/Arms) = NmpA * PolePairDistance(m/p) /2.PI(rad/p)
                //NmpA(N/Arms) = FpA* 2.PI(rad/p) /PolePairDistance(m/p)
                return dFpA * dPolePairDistance_m / (2.0 * Math.PI);
            }
            return null;
        }

        /// <summary>
        /// At 0.03 m, 1 m/s equals 2000 rpm, so 1 V/rpm is 1·60/0.03 = 2000 V per m/s; a distance
        /// of zero or less gives null.
        /// </summary>
        internal static double? ConvertVpRpmToVpMps(double dPolePairDistance_m, double dVpRpm)
        {
            if (dPolePairDistance_m > 0)
            {
                return dVpRpm * 60.0 / dPolePairDistance_m;
            }
            return null;
        }

        /// <summary>
        /// Undoes ConvertVpRpmToVpMps: 2000 V per m/s at 0.03 m gives 1 V/rpm.
        /// </summary>
        internal static double? ConvertVpMpsToVpRpm(double dPolePairDistance_m, double dVpMps)
        {
            if (dPolePairDistance_m > 0)
            {
                return dVpMps * dPolePairDistance_m / 60.0;
            }
            return null;
        }

        #endregion Convert

        /// <summary>
        /// Gets the supported position resolutions dic.
        /// </summary>
        /// <param name="drvTree">The drv tree.</param>
        /// <returns>Dictionary&lt;System.Double, System.String&gt;.</returns>
        public Dictionary<double, string> GetSupportedPositionResolutionsDic(IDriveTree drvTree)
        {
            // Only inverter channel nodes are handled; any other tree node returns null without
            // reading parameters.
            if (drvTree is DMInverterChannelType)
            {
                var _parameters = TcLogic.GetOfflineParameterlist();
                return GetSupportedPositionResolutionsDic(drvTree, _parameters);
            }
            return null;
        }

        /// <summary>
        /// Gets the supported position resolutions dic.
        /// </summary>
        /// <param name="drvTree">The drv tree.</param>
        /// <param name="_parameters">The _parameters.</param>
        /// <returns>Dictionary&lt;System.Double, System.String&gt;.</returns>
        public Dictionary<double, string> GetSupportedPositionResolutionsDic(IDriveTree drvTree, List<ParaData> _parameters)
        {
            // Any exception, including the one Dictionary.Add throws for a repeated key, is
            // reported as an error and ends in null.
            try
            {
                if (drvTree is DMInverterChannelType)
                {
                    // S-0-0079 is looked up in the given list; when it is not there, the method
                    // returns null.
                    var soEData = (SoEData)LookupSoEDataItem(_parameters, (int)79);//S-0-0079:Position data scaling factor

                    if (soEData != null)
                    {
                        // Each enum value gets an entry only when GetPositionResolutionBaseAndPow
                        // succeeds; the label is the value followed by base and superscript power,
                        // so base 2 and power 20 would give "1048576 (2²⁰)".
                        if (soEData.EnumInfos != null && soEData.EnumInfos.Count > 0)
                        {
                            var retDic = new Dictionary<double, string>();

                            foreach (var einfo in soEData.EnumInfos)
                            {
                                var curResolution = einfo.Enum;
                                long posBase = 0;
                                long posPow = 0;
                                if (GetPositionResolutionBaseAndPow(curResolution, ref posBase, ref posPow))
                                {
                                    retDic.Add(curResolution, $"{curResolution} ({posBase}{Extra.ToSuperscriptNumber(posPow)})");
                                }
                            }
                            return retDic;
                        }
                        else
                        {
                            // Without enum values, the channel's default value is used as the only
                            // candidate; casting to long drops any fraction before it is used as
                            // the key.
                            var chn = ((DMInverterChannelType)drvTree).ChnId;
                            var minMaxDef = soEData.TryGetDoubleValueInUnit(chn, WhichValue.DefaultValue, TcLogic.CurrentCulture);   
                            
                            if (minMaxDef.HasValue)
                            {
                                var retDic = new Dictionary<double, string>();

                                var curResolution = (long)minMaxDef.Value;                                
                                long posBase = 0;
                                long posPow = 0;
                                // When the value cannot be split into base and power, an empty
                                // dictionary is returned rather than null, unlike the cases where
                                // no default value is found.
                                if (GetPositionResolutionBaseAndPow(curResolution, ref posBase, ref posPow))
                                {
                                    retDic.Add(curResolution, $"{curResolution} ({posBase}{Extra.ToSuperscriptNumber(posPow)})");
                                }
                                return retDic;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                WriteReport(e.ToString(), ReportType.Error, null, false);
            }
            return null;
        }

        /// <summary>
        /// Gets the position resolution num denom.
        /// </summary>
        /// <param name="drvTree">Tree</param>
        /// <param name="wv">Which one Actual, Def, etc</param>
        /// <returns>ScalingFactor.</returns>
        public async Task<ScalingFactor> GetPositionResolutionNumDenom(IDriveTree drvTree, WhichValue wv)
        {
            ScalingFactor ret = null;

            if (drvTree is DMInverterChannelType)
            {
                var chn = ((DMInverterChannelType)drvTree).ChnId;
                var _parameters = TcLogic.GetOfflineParameterlist();

                // Asks for the set value first and falls back to the default value only when the
                // first call gives null; non-inverter nodes return null.
                ret = await GetPositionResolutionNumDenom(drvTree, _parameters, WhichValue.SetValue);

                if (ret == null)
                {
                    ret = await GetPositionResolutionNumDenom(drvTree, _parameters, WhichValue.DefaultValue);
                }
                return ret;
            }

            return ret;
        }

        /// <summary>
        /// Gets the position resolution num denom.
        /// </summary>
        /// <param name="drvTree">The drv tree.</param>
        /// <param name="_parameters">The _parameters.</param>
        /// <returns>ScalingFactor.</returns>
        public async Task<ScalingFactor> GetPositionResolutionNumDenom(IDriveTree drvTree, List<ParaData> _parameters, WhichValue whichValue)
        {
            ScalingFactor ret = null;

            if (drvTree is DMInverterChannelType)
            {
                var chn = ((DMInverterChannelType)drvTree).ChnId;

                // S-0-0079 found in the list is read for the channel through TryGetDoubleFromPara,
                // with TcLogic.Startuplist also passed.
                var soEData = (SoEData)LookupSoEDataItem(_parameters, (int)79);//S-0-0079:Position data scaling factor

                if (soEData != null)
                {
                    var val = await TryGetDoubleFromPara(chn, TcLogic.Startuplist, soEData, whichValue, true);

                    if (val.HasValue)
                    {
                        // The read value becomes the numerator over a denominator of 1, so 10000
                        // gives 10000/1; a missing value leaves the result null.
                        ret = new ScalingFactor() { Numerator = val.Value, Denominator = 1 };
                    }
                }
            }
            return ret;
        }
    }
}
