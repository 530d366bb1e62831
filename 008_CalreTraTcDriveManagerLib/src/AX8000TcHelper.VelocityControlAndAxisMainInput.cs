/*
 * Picks FPGA encoder scan combinations for feedback detection, computes and writes
 * velocity-controller gains and speed limits, and builds the axis-builder input model for AX8000
 * inverter channels. Scan handling runs as a loop: GetCurrentFPGAScanEncConfig reads the active
 * FPGA configuration, GetNextFPGAScanEncCombinations lists the combinations that still fit
 * untested modules, and ConfigureNextScanCombination loads a test module online to switch to one
 * of them. The velocity path goes SuggestVCtrlKpTn, then SetVCtrlKpTn, then SetVCtrlParameter.
 * Each computed value is set on a parameter item, added to the startup list as an init command and
 * copied into the block's calc data. Axis-builder inputs are cached per channel in
 * dicChnAX8yxxAxisMainInput by GetAxisMainInput and are then refreshed in place by
 * UpdateAxisMainInput.
 */
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcBaseData;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveBase.Models;
using Privalix.TcDriveCommon;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CalreTra.TcDriveManagerLib
{
    public partial class AX8000TcHelper : CoETcDriveHelperBase, ITcDriveHelper
    {
        /// <summary>
        /// Returns the entries of PossibleEncFpgaCombination that have at least one FPGA encoder
        /// instance able to take a module in this channel's feedback slot that is not yet in
        /// TestedModules. Each combination appears at most once, in source order, and the result
        /// may be empty. Null is returned only when the candidate set is null.
        /// </summary>
        public List<FPGAScanEncCombination> GetNextFPGAScanEncCombinations(DMInverterChannelType drvChannel, FeedbackTypeFeedbackUse feedbackUse)
        {
            int nSlot = GetFeedbackSlotNr(drvChannel.ChnId, feedbackUse);
            // Module idents are compared as parsed numbers, so a hex and a decimal spelling of the
            // same ident count as equal and the module is dropped as already tested.
            var allModules = GetModuleTypesInSlot(nSlot, true).Where(m => TestedModules.FirstOrDefault(t => t.Type.ModuleIdent.ParseHexDecStringToUint() == m.Type.ModuleIdent.ParseHexDecStringToUint()) == null).ToArray();
            
            IEnumerable<FPGAScanEncCombination> remainingCombinations = PossibleEncFpgaCombination;
            // With two channels, the candidates are narrowed to combinations holding a rotary or
            // linear module of the protocol the other channel already uses. The tests run in the
            // order HiperfaceDSL, EnDat2.2, BiSS-C, incremental, EnDat3, and the first match wins.
            if (TcLogic.RootTcDMDrive.Inverter.Channels.Count == 2)
            {
                // Only ids 0 and 1 are expected here: channel 0 looks at channel 1, and any other
                // id looks at channel 0.
                int nOtherChId = drvChannel.ChnId == 0 ? 1 : 0;
                if(IsHiperfaceDSLEncoder(nOtherChId, feedbackUse))
                    remainingCombinations = PossibleEncFpgaCombination.Where(p => p.ContainsModuleIdLowWord(ModuleId_Feedback_OCT_Rotary) || p.ContainsModuleIdLowWord(ModuleId_Feedback_OCT_Linear));
                else if (IsEnDat22Encoder(nOtherChId, feedbackUse))
                    remainingCombinations = PossibleEncFpgaCombination.Where(p => p.ContainsModuleIdLowWord(ModuleId_Feedback_EnDat22_Rotary) || p.ContainsModuleIdLowWord(ModuleId_Feedback_EnDat22_Linear));
                else if (IsBiSScEncoder(nOtherChId, feedbackUse))
                    remainingCombinations = PossibleEncFpgaCombination.Where(p => p.ContainsModuleIdLowWord(ModuleId_Feedback_BiSSC_Rotary) || p.ContainsModuleIdLowWord(ModuleId_Feedback_BiSSC_Linear));
                else if (IsIncEncoder(nOtherChId, feedbackUse))
                    remainingCombinations = PossibleEncFpgaCombination.Where(p => p.ContainsModuleIdLowWord(ModuleId_Feedback_Incremental_Rotary) || p.ContainsModuleIdLowWord(ModuleId_Feedback_Incremental_Linear));
                else if (IsEnDat3Encoder(nOtherChId, feedbackUse))
                    remainingCombinations = PossibleEncFpgaCombination.Where(p => p.ContainsModuleIdLowWord(ModuleId_Feedback_EnDat30_Rotary) || p.ContainsModuleIdLowWord(ModuleId_Feedback_EnDat30_Linear));
                else
                    remainingCombinations = PossibleEncFpgaCombination;
            }

            
            if (remainingCombinations != null)
            {
                var possibleCombis = new List<FPGAScanEncCombination>();
                foreach (var f in remainingCombinations)
                {
                    foreach (FPGAEncInstance inst in f.FPGAEncInstances)
                    {
                        // Only the low 16 bits of the module id are compared, because instance
                        // lists hold low words. A module matching any single instance is enough to
                        // keep the combination.
                        if (allModules.FirstOrDefault(m => inst.ModuleLowWordIdList.Contains(DMUtil.LowWord(m.Type.ModuleIdent.ParseHexDecStringToUint()))) != null)
                        {
                            // Several instances of one combination can match, so the Contains
                            // check keeps the list free of duplicates.
                            if (!possibleCombis.Contains(f))
                                possibleCombis.Add(f);
                        }
                    }
                }
                return possibleCombis;
            }
            else
                return null;
        }

        /// <summary>
        /// Switches only when both arguments are set and the combination code differs from the
        /// active one. The switch loads into the commutation slot a test module for the first
        /// protocol the new combination adds over the current one, checked in the order
        /// HiperfaceDSL (OCT), EnDat2.2, EnDat3. If the new combination adds only BiSS-C or
        /// incremental, nothing is loaded and false is returned. True means the verify result came
        /// back and is valid.
        /// </summary>
        public async Task<bool> ConfigureNextScanCombination(DMInverterChannelType drvChannel, FPGAScanEncConfig actFpgaConfig, FPGAScanEncCombination combi)
        {
            if (actFpgaConfig != null && combi != null && actFpgaConfig.FPGACombination.CombinationCode != combi.CombinationCode)
            {
                var curParameterlist = TcLogic.GetOfflineParameterlist();
                int nSlotNr = GetFeedbackSlotNr(drvChannel.ChnId, FeedbackTypeFeedbackUse.Commutation);
                List<ModuleType> allModulesCmntSlot = GetModuleTypesInSlot(nSlotNr, true);
                uint? testModudleId = null;
                if (combi.HasHpfDsl && !actFpgaConfig.FPGACombination.HasHpfDsl)
                    testModudleId = ModuleId_Feedback_OCT_Rotary;
                else if (combi.HasEnDat22 && !actFpgaConfig.FPGACombination.HasEnDat22)
                    testModudleId = ModuleId_Feedback_EnDat22_Rotary;
                else if (combi.HasEnDat3 && !actFpgaConfig.FPGACombination.HasEnDat3)
                    testModudleId = ModuleId_Feedback_EnDat30_Rotary;
                
                if (testModudleId.HasValue)
                {
                    uint nModuleId = testModudleId.Value;
                    
                    // The rotary module of the chosen protocol is looked up by low word. If the
                    // slot lists no such module, testModuleType is null and is still handed to
                    // SetOnlineModuleInSlot.
                    var testModuleType = allModulesCmntSlot.FirstOrDefault(m => DMUtil.LowWord(m.Type.ModuleIdent.ParseHexDecStringToUint()) == nModuleId);

                    var verifyResult = await SetOnlineModuleInSlot(curParameterlist, nSlotNr, testModuleType);
                    return verifyResult != null && verifyResult.IsValid;
                }
            }

            return false;
        }

        /// <summary>
        /// Needs object 11295 subindex 8 to be in the given parameter list. Its actual value is
        /// uploaded from the drive first, so the result reflects the drive rather than the offline
        /// list. Returns null if the item is missing or yields no numeric value.
        /// </summary>
        public async Task<FPGAScanEncConfig> GetCurrentFPGAScanEncConfig(List<ParaData> _parameters)
        {
            //Read the configured FPGA encoder instances directly from the drive
            CoEDataItem coeDataitemFpgaConfigInfo = LookupCoEDataItem(_parameters, 11295, 8);
            if (coeDataitemFpgaConfigInfo != null)
            {
                await TcLogic.UploadParameter(coeDataitemFpgaConfigInfo);
                double? dFpgaConfigInfo = coeDataitemFpgaConfigInfo.TryGetDoubleValueInUnit(WhichValue.ActValue, TcLogic.CurrentCulture);
                if (dFpgaConfigInfo.HasValue)
                {
                    // The configuration code sits in the upper 32 bits of the 64-bit value. For
                    // example, 0x12345678_00000000 gives 0x12345678, and the lower word is
                    // discarded.
                    uint nFpgaConfigInfo = (uint)((ulong)dFpgaConfigInfo.Value >> 32);
                    return new FPGAScanEncConfig(nFpgaConfigInfo);
                }
            }

            return null;
        }

        /// <summary>
        /// Produces a suggestion only for an inverter channel block that has both motor and load
        /// and a synchronous database motor model. It uses the offline parameter list and always
        /// includes the load inertia. Kp and Tn are left untouched when false is returned.
        /// </summary>
        public bool SuggestVCtrlKpTn(IDriveTree drvTree, int nBlock, ref float Kp, ref float Tn)
        {
            if (drvTree is DMInverterChannelType)
            {
                DMInverterChannelType drvChannel = (DMInverterChannelType)drvTree;
                DMInverterChannelTypeBlock workBlock = drvChannel.Block[nBlock];
                if (workBlock != null && workBlock.Motor != null && workBlock.Load != null)
                {
                    var curParameterlist = TcLogic.GetOfflineParameterlist();
                    if (workBlock.Motor.DatabaseType != null)
                    {
                        var motorModel = workBlock.Motor.SynchronAcMotorDatabase;
                        if (motorModel != null)
                            return SuggestVCtrlKpTn(drvTree, motorModel, curParameterlist, true, ref Kp, ref Tn);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true whenever the tree is a channel and a motor model is given. Tn is always
        /// 0.008 s, and Kp depends on the construct type.
        /// </summary>
        private bool SuggestVCtrlKpTn(IDriveTree drvTree, SynchronAcMotorModel motorModel, List<ParaData> _parameters, bool bConsiderLoad, ref float Kp_InUnit, ref float Tn)
        {
            if (drvTree is DMInverterChannelType)
            {
                DMInverterChannelType drvChannel = (DMInverterChannelType)drvTree;

                if (motorModel != null)
                {
                    double dLoadInertia = 0;
                    // Load inertia is taken from the LoadInertiaMass set value only when that item
                    // exists and is writable. Otherwise the load counts as 0.
                    if (bConsiderLoad)
                    {
                        var dmParameterEx = GetParamterPerDMPropName(drvChannel, _parameters, "LoadInertiaMass");
                        var coeDataItem = (CoEDataItem)dmParameterEx;
                        if (coeDataItem != null && !coeDataItem.IsReadOnly)
                        {
                            double? doLoadInertia = coeDataItem.TryGetDoubleValueInUnit(WhichValue.SetValue, TcLogic.CurrentCulture);
                            if (doLoadInertia.HasValue)
                                dLoadInertia = doLoadInertia.Value;
                        }
                    }

                    if (motorModel.ConstructType == ConstrTypeType.SyncRot || motorModel.ConstructType == ConstrTypeType.SyncLin)
                    {
                        double dEMotorInertia = motorModel.Inertia.ValueInSI; // [kgm²]
                        double dInertia = dEMotorInertia + dLoadInertia;
                        double TN = 187.5 * 0.000001;  //[s] C1200 Zeitkonstante Drehmomentregelung
                        double DAEMPFUNG = 0.3;
                        double dParaGKV = 0.707;     //Geschlossene-Kreis-Verstärkung: Entspricht einem gleichmäßigen Verlauf der Amplitude des geschlossenen Regelkreises über der Frequenz bis zu dem Punkt an dem der halbe Spannungswert erreicht worden ist.

                        // Worked example with a total inertia of 0.001 and no load:
                        // (2*0.707+1)*187.5e-6 = 4.526e-4, then 0.001/4.526e-4 = 2.209, times
                        // 0.3/1.414 gives about 0.4687.
                        double dvalue = ((dInertia) / ((2 * dParaGKV + 1) * TN)) * DAEMPFUNG / 1.414;
                        Kp_InUnit = (float)dvalue;

                        //Convert into unit
                        var coeDataItem = (CoEDataItem)GetParamterPerDMPropName(drvChannel, _parameters, "VelocityControl_Kp");
                        // Kp is rescaled only when the Kp item is writable and its display unit is
                        // exactly "Nm/rpm". For example, 0.4687 times 60/(2π) gives about 4.476.
                        // For any other unit the raw value stays.
                        if (coeDataItem != null && !coeDataItem.IsReadOnly && coeDataItem.DisplayUnit == "Nm/rpm")
                        {
                            Kp_InUnit = (float)((dvalue * 60) / (2 * Math.PI));
                        }


                        // For rotary motors Kp is halved when object 13023 + 1024*ChnId subindex 0
                        // has set value 1. For channel 1 that object is 14047.
                        if (motorModel.IsRotary)
                        {
                            double? dEncRedActive = LookupCoEDataItem(_parameters, (int)(13023 + 1024 * drvChannel.ChnId), 0)?.TryGetDoubleValueInUnit(WhichValue.SetValue, TcLogic.CurrentCulture);
                            if (dEncRedActive.HasValue && (int)(dEncRedActive.Value) == 1)
                                Kp_InUnit = Kp_InUnit / 2;
                        }


                    }
                    else
                    {
                        // Other construct types get Kp from the coil mass times 2π*50. For
                        // example, a 2 kg coil mass gives about 628.3.
                        Kp_InUnit = (float)(motorModel.CoilMass.ValueInSI * 2 * Math.PI * 50);
                    }

                    Tn = 0.008f;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Recomputes Kp/Tn for one block and stores them in the startup list. A missing Calc is
        /// created together with a new CoE container, but an existing Calc is left as it is.
        /// </summary>
        public bool RecalVCtrlKpTn(IDriveTree drvTree, int nBlock)
        {
            if (drvTree is DMInverterChannelType)
            {
                DMInverterChannelType drvChannel = (DMInverterChannelType)drvTree;
                DMInverterChannelTypeBlock workBlock = drvChannel.Block[nBlock];
                if (workBlock != null && workBlock.Motor != null && workBlock.Load != null)
                {
                    var curParameterlist = TcLogic.GetOfflineParameterlist();
                    SynchronAcMotorModel motorModel = null;
                    if (workBlock.Motor.DatabaseType != null)
                        motorModel = workBlock.Motor.SynchronAcMotorDatabase;
                    if (motorModel != null)
                    {
                        if (workBlock.Motor.Calc == null)
                        {
                            workBlock.Motor.Calc = new DMCalc();
                            workBlock.Motor.Calc.CoE = new DMCalcCoE();
                        }

                        // Captured before the values are written, so whether the CRC is refreshed
                        // depends on the state at entry.
                        bool bIsFinished = TcLogic.CanRefreshCRC();
                        if (SetVCtrlKpTn(drvChannel, workBlock.Motor.Calc.CoE, motorModel, TcLogic.Startuplist, curParameterlist, true))
                        {
                            TcLogic.SaveStartuplist(false);
                            if (bIsFinished) //to save run time, make update only the last time
                                TcLogic.RefreshCRC();
                            
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the suggestion result, even when a parameter is missing, read-only or rejects
        /// the value. Pass 0 writes Kp to VelocityControl_Kp and pass 1 writes Tn to
        /// VelocityControl_Tn. Values are formatted with the current culture so that
        /// SetDisplayValue parses them back in the same culture.
        /// </summary>
        private bool SetVCtrlKpTn(IDriveTree drvTree, DMCalcCoE calcCoE, SynchronAcMotorModel motorModel, Startuplist startuplist, List<ParaData> _parameters, bool bConsiderLoad)
        {
            bool bRes = false;
            if (drvTree is DMInverterChannelType)
            {
                DMInverterChannelType drvChannel = (DMInverterChannelType)drvTree;

                if (motorModel != null)
                {
                    var TnFixed = 0.008f;
                    var Kp = 0f;
                    var Tn = TnFixed;

                    // The assignment stores the suggestion result in bRes, and the writes happen
                    // only when it is true.
                    if (bRes = SuggestVCtrlKpTn(drvChannel, motorModel, _parameters, bConsiderLoad, ref Kp, ref Tn))
                    {
                        string sName = "VelocityControl_Kp";
                        for (int i = 0; i < 2; i++)
                        {
                            string convertString = Kp.ToString(TcLogic.CurrentCulture);
                            if (i == 1)
                            {
                                sName = "VelocityControl_Tn";
                                convertString = Tn.ToString(TcLogic.CurrentCulture);
                            }

                            //Convert unit
                            var coeDataItem = (CoEDataItem)GetParamterPerDMPropName(drvChannel, _parameters, sName);
                            if (coeDataItem != null && !coeDataItem.IsReadOnly)
                            {
                                if (coeDataItem.SetDisplayValue(WhichValue.SetValue, convertString, TcLogic.CurrentCulture, true))
                                {
                                    // Only when the display value was accepted is an init command
                                    // ensured in the startup list. Item1 is that command, and it
                                    // is mirrored into the block's calc data.
                                    var cmd = startuplist.EnsureCoEInitCmd(coeDataItem).Item1;
                                    if (cmd != null)
                                    {
                                        EnsureCopiedInitCmdInCalCoE(calcCoE, cmd);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return bRes;
        }
        
        /// <summary>
        /// Writes Kp/Tn first, then a maximum velocity, then, for linear motors with a pole pair
        /// length, the profile and jog velocities. The Kp/Tn result does not stop the later steps.
        /// </summary>
        private void SetVCtrlParameter(IDriveTree drvTree, DMCalcCoE calcCoE, SynchronAcMotorModel motorModel, DMFeedbackType dmFeedback1, Startuplist startuplist, List<ParaData> _parameters, bool bConsiderLoad)
        {
            if (drvTree is DMInverterChannelType)
            {
                DMInverterChannelType drvChannel = (DMInverterChannelType)drvTree;
                if (motorModel != null)
                {
                    SetVCtrlKpTn(drvChannel, calcCoE, motorModel, startuplist, _parameters, bConsiderLoad);


                    MDDouble dbMaxMechanicalSpeed = DMUtil.GetSynchronAcMotorRealMaxMechnicalSpeed(motorModel);
                    if (dbMaxMechanicalSpeed != null)
                    {
                        // The limit is the smaller of the motor's real maximum mechanical speed
                        // and the feedback's continuous operation speed, when that is known.
                        // Worked example: 6000 and 5000 on a rotary motor give 5000*0.95 = 4750.
                        double dFactor = motorModel.ConstructType == ConstrTypeType.SyncLin ? 1 : 0.95; //Linear motor to 100%, others 95%
                        double? dFbMaxSpeed = null;
                        if (dmFeedback1 != null && dmFeedback1.FeedbackDatabaseModel != null)
                            dFbMaxSpeed = dmFeedback1.FeedbackDatabaseModel.MaxContinousOperationSpeed?.ValueInUnit;

                        double dResVelocitiy = dFbMaxSpeed.HasValue ? Math.Min(dbMaxMechanicalSpeed.ValueInUnit, dFbMaxSpeed.Value) : dbMaxMechanicalSpeed.ValueInUnit;
                        // Math.Round with no mode rounds midpoints to even, so 4750.5 becomes
                        // 4750.
                        dResVelocitiy = Math.Round(dFactor * dResVelocitiy,  0);
                        string convertString = dResVelocitiy.ToString(TcLogic.CurrentCulture);
                        // Channel objects are spaced 1024 apart: 0x3140 for channel 0 and 0x3540
                        // for channel 1.
                        int nIndex = 0x3140 + 1024 * drvChannel.ChnId;
                        int nSubIndex = 3;
                        SetValueInStartuplistAndDMCalcCoE(calcCoE, startuplist, _parameters, nIndex, nSubIndex, convertString);
                    }

                    //Profile vel
                    if (motorModel.ConstructType == ConstrTypeType.SyncLin && motorModel.PolePairLength != null)
                    {
                        double dPoleLength = motorModel.PolePairLength.ValueInSI;
                        // The pole pair length in metres is turned into 100 nm units. For example,
                        // 0.032 m gives 320000, and 5*320000/60 = 26666.67 is the profile value.
                        double dPoleLength_100Nanometer = dPoleLength * Math.Pow(10, 7);
                        double dRes = (5 * dPoleLength_100Nanometer) / 60;

                        //PTP, VL
                        string convertString = dRes.ToString(TcLogic.CurrentCulture);
                        // These profile objects are spaced 2048 per channel, so channel 1 uses
                        // 0x686F, and 0x6885 for jog.
                        int nIndex = 0x606F + (2048) * drvChannel.ChnId;
                        int nSubIndex = 0;
                        SetValueInStartuplistAndDMCalcCoE(calcCoE, startuplist, _parameters, nIndex, nSubIndex, convertString);

                        //Jog
                        convertString = (dPoleLength * 1000 * 1000).ToString(TcLogic.CurrentCulture);
                        nIndex = 0x6085 + (2048) * drvChannel.ChnId;
                        nSubIndex = 0;
                        SetValueInStartuplistAndDMCalcCoE(calcCoE, startuplist, _parameters, nIndex, nSubIndex, convertString);
                    }

                }
            }
        }

        #region AxisBuilder
        public bool IsAxisBuilderVisibleSupported
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Builds the input once per ChnId and stores it in dicChnAX8yxxAxisMainInput. Later calls
        /// return the cached object unchanged, whatever parameter list is passed, and nBlock is not
        /// used here. Non-channel trees give null.
        /// </summary>
        public AxisMainInput GetAxisMainInput(IDriveTree drvTree, int nBlock, List<ParaData> _parameters)
        {
            if (drvTree is DMInverterChannelType)
            {
                DMInverterChannelType drvChannel = (DMInverterChannelType)drvTree;
                AX8yxxAxisMainInput axisMainInput = null;
                dicChnAX8yxxAxisMainInput.TryGetValue(drvChannel.ChnId, out axisMainInput);
                if (axisMainInput == null)
                {
                    int nChannelPartIndex = drvChannel.ChnId;
                    // Scale object 0x3005 + 1024*channel. Subindex 1 provides the NC position enum
                    // infos and subindex 6 the NC position-per-second enum infos.
                    int nIndexScaleIndex = 0x3005 + 1024 * nChannelPartIndex;
                    var posReso_ScaleIndex_Para = (CoEDataItem)_parameters.FirstOrDefault(p => ((CoEDataItem)p).Index == nIndexScaleIndex);
                    CoEDataItem coeDataItemPosReso_ScaleFactorNcPos = LookupCoEDataItem(_parameters, nIndexScaleIndex, 1);
                    CoEDataItem coeDataItemPosReso_ScaleFactorNcPosPerSec = LookupCoEDataItem(_parameters, nIndexScaleIndex, 6);

                    axisMainInput = new AX8yxxAxisMainInput();
                    if (TcLogic?.ParaManager != null)
                    {
                        ulong firmWareRevRead = TcLogic.ParaManager.RevisionCode;
                        // The upper 16 bits of the revision code are compared with 103. For
                        // example, 0x00670000 gives 103 and so true, while 0x00660005 gives 102
                        // and so false.
                        axisMainInput.IsDrvJerkFactorNewCal = ((firmWareRevRead >> 16) & 0xFFFF) >= 103;  //JERK_OVERRIDE_CHANGED; = (103u <<16)
                        // The encoder offset is taken into account exactly when object 0x3007 +
                        // 1024*channel subindex 5 exists in the list.
                        axisMainInput.IsDrvConsiderEncOffset = LookupCoEDataItem(_parameters, 0x3007 + 1024 * nChannelPartIndex, 5) != null;
                    }

                    axisMainInput.SupportedDrvPosResos = GetAllSupportedPositionResolutionsDic(drvChannel, _parameters);
                    axisMainInput.NcPosEnumInfos = coeDataItemPosReso_ScaleFactorNcPos != null && coeDataItemPosReso_ScaleFactorNcPos.EnumInfos != null ? coeDataItemPosReso_ScaleFactorNcPos.EnumInfos : null;
                    axisMainInput.NcPosPerSecondEnumInfos = coeDataItemPosReso_ScaleFactorNcPosPerSec != null && coeDataItemPosReso_ScaleFactorNcPosPerSec.EnumInfos != null ? coeDataItemPosReso_ScaleFactorNcPosPerSec.EnumInfos : null;
                    axisMainInput.DefaultLinearPosReso = new ScalingFactor() { Numerator = AX8000TcHelper.PositionResolutionNum_Linear };

                    // The asynchronous default-resolution read runs on the thread pool and is
                    // blocked on with Result. If it returns null, DefaultRotaryPosReso keeps the
                    // value set by the constructor.
                    var sc = Task.Run(async () => await GetPositionResolutionNumDenom(drvChannel, _parameters, WhichValue.DefaultValue)).Result;
                    if (sc != null)
                        axisMainInput.DefaultRotaryPosReso = sc;

                    // Dictionary.Add throws on an existing key. This point is reached only when
                    // the lookup found no cached input, and only non-null inputs are stored.
                    dicChnAX8yxxAxisMainInput.Add(nChannelPartIndex, axisMainInput);
                }

                return axisMainInput;
            }
            return null;
        }

        /// <summary>
        /// Takes the cached input and refreshes the motor, load, second feedback and modulo from
        /// the block, then the current position resolutions from the parameters.
        /// </summary>
        public void UpdateAxisMainInput(IDriveTree drvTree, int nBlock, List<ParaData> _parameters)
        {
            if (drvTree is DMInverterChannelType)
            {
                DMInverterChannelType drvChannel = (DMInverterChannelType)drvTree;
                var axisMainInput = (AX8yxxAxisMainInput)GetAxisMainInput(drvChannel, nBlock, _parameters);
                if (axisMainInput != null)
                {
                    // An out-of-range nBlock or a missing block list gives null, and then the
                    // block update changes nothing.
                    DMInverterChannelTypeBlock workBlock = drvChannel.Block != null && drvChannel.Block.Count > nBlock ? drvChannel.Block[nBlock] : null;

                    // update Motor + Modulo + Load + Different Position Resolution...etc
                    UpdateAxisMainInputWithWorkBlock(axisMainInput, workBlock);
                    axisMainInput.DrvModulo = drvChannel.Modulo;

                    UpdateAX8yxxAxisMainInputWithParameters(axisMainInput, _parameters, drvChannel);
                }
            }
        }

        //Get the AxisMainInput properties from Inverter block
        public void UpdateAxisMainInputWithWorkBlock(AxisMainInput axisMainInput, DMInverterChannelTypeBlock workBlock)
        {
            // Acts only on AX8yxx inputs and a non-null block. A synchronous database motor takes
            // precedence and also supplies the SincOffset as encoder position offset. An
            // asynchronous one supplies the current controller mode. A motor entry without a
            // database model clears MotorModel, while a missing motor entry leaves it as it was.
            // Load and DMFeedback2 are always overwritten, with null when no Feedback2 entry
            // exists.
            if (axisMainInput != null && workBlock != null && axisMainInput is AX8yxxAxisMainInput)
            {
                var axisMainInputEx = (AX8yxxAxisMainInput)axisMainInput;
                if (workBlock.Motor != null)
                {
                    if (workBlock.Motor.SynchronAcMotorDatabase != null)
                    {
                        axisMainInputEx.MotorModel = workBlock.Motor.SynchronAcMotorDatabase;
                        var encOffsetParam = workBlock.Motor.DatabaseParameters.FirstOrDefault(p => p.Name == DataNameType.SincOffset);
                        if (encOffsetParam != null && encOffsetParam.Data != null)
                            axisMainInputEx.EncPosOff = UnitUtil.CreateMDDouble(encOffsetParam.Data);
                    }
                    else if (workBlock.Motor.AsynchronAcMotorDatabase != null)
                    {
                        axisMainInputEx.MotorModel = workBlock.Motor.AsynchronAcMotorDatabase;
                        if (workBlock.Controller != null && workBlock.Controller.Asynchron != null)
                            axisMainInputEx.AsyncDaldaRelMode = workBlock.Controller.Asynchron.ICtrlMode;
                    }
                    else
                        axisMainInputEx.MotorModel = null;
                }

                axisMainInputEx.Load = workBlock.Load;

                axisMainInputEx.DMFeedback2 = workBlock.Feedback != null && workBlock.Feedback.Count > 0 ? workBlock.Feedback.FirstOrDefault(f => f.FeedbackUse == FeedbackTypeFeedbackUse.Feedback2) : null;
            }
        }

        private void UpdateAX8yxxAxisMainInputWithParameters(AX8yxxAxisMainInput axisMainInput, List<ParaData> _parameters, IDriveTree drvTree)
        {
            if (drvTree is DMInverterChannelType)
            {
                DMInverterChannelType drvChannel = (DMInverterChannelType)drvTree;
                if (axisMainInput != null && _parameters != null)
                {
                    // Reads the set-value resolution of feedback 1, blocking on the async call. A
                    // null result keeps the previous CurPosResoFb1.
                    ScalingFactor scalingFactorFb1 = Task.Run(async () => await GetPositionResolutionNumDenom(drvChannel, _parameters, WhichValue.SetValue)).Result;
                    if (scalingFactorFb1 != null)
                        axisMainInput.CurPosResoFb1 = scalingFactorFb1;

                    double dNum = 0, dDenom = 0;
                    // CurPosResoFb2 is replaced only when the additional resolution could be read.
                    // Otherwise the previous value stays.
                    if (GetAdditionalPositionResolutionNumDenom(drvTree, _parameters, drvChannel.ChnId, ref dNum, ref dDenom, WhichValue.SetValue))
                        axisMainInput.CurPosResoFb2 = new ScalingFactor() { Numerator = dNum, Denominator = dDenom };
                }
            }
        }

        /// <summary>
        /// Only AX8yxx inputs are handed to the builder, and any other input type or null gives
        /// null.
        /// </summary>
        public AxisMainResult GetAxisMainResult(AxisMainInput axisMainInput)
        {
            return (axisMainInput != null && axisMainInput is AX8yxxAxisMainInput) ? AX8yxxAxisMainBuilder.GetResult((AX8yxxAxisMainInput)axisMainInput) : null;
        }
        #endregion //AxisBuilder
    }
}
