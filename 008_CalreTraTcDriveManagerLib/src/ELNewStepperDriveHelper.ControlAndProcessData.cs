/*
 * Configures a stepper-drive channel by writing CoE parameters, choosing process data and setting
 * NC links, and rebuilds motor, brake and feedback descriptions by reading parameters back from
 * the device. Most setters follow one chain: look up a CoE item by drive-manager property name or
 * by index/subindex, set its display value in the current culture, then ensure a matching
 * startup-list init command and either copy it into the calculated CoE block or save the startup
 * list. SetOperationModeParameter updates the startup list, includes or excludes PDOs for the
 * selected mode, relinks the NC axis and links two PDO entries to NC variables, adding up every
 * change. The async TryGet methods swallow exceptions and return null when nothing could be
 * rebuilt. Shared state lives in TcLogic: the offline parameter list, startup list, process data,
 * NC configuration and protocol type.
 */
using Privalix.TcDriveCommon;
using Privalix.TcDriveCommon.Systems;
using CalreTra.TcBaseData;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveBase.Models;
using Privalix.TcDriveCommon.Unit;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace CalreTra.TcDriveManagerLib
{
    public partial class ELNewStepperDriveHelper : EL7TcDriveHelperBase, ITcDriveHelper
    {
        #region reserved methods

        /// <summary>
        /// Computes velocity-controller gains from the motor model and load inertia and writes them
        /// into the channel's CoE items. Nothing is written when the model is null or the gain
        /// suggestion fails. Each item that accepts its value also gets a startup-list init
        /// command, which is copied into calcCoE so the calculated configuration carries it.
        /// </summary>
        private void SetVCtrlParameter(IDriveTree drvTree, DMCalcCoE calcCoE,
            RotaryStepperMotorModel motorModel, double dJLoad, Startuplist startuplist, List<ParaData> _parameters)
        {
            if (motorModel != null)
            {
                float Kp = 0;
                float Tn = 0;
                // Kp and Tn are only meaningful when the suggestion returns true; otherwise both
                // stay at 0 and the loop is skipped.
                if (SuggestVCtrlKpTn(motorModel, dJLoad, ref Kp, ref Tn))
                {
                    // Runs exactly twice: pass 0 writes Kp and pass 1 writes Tn. Both passes share
                    // the same lookup, write and init-command code.
                    for (int i = 0; i < 2; i++)
                    {
                        string propName = "VelocityControl_Kp";
                        string value = Kp.ToString(TcLogic.CurrentCulture);
                        if (i == 1)
                        {
                            propName = "VelocityControl_Tn";
                            value = Tn.ToString(TcLogic.CurrentCulture);
                        }
                        // A missing or read-only parameter is skipped silently, so one gain can be
                        // written while the other is not.
                        var pKp = GetParamterPerDMPropName(drvTree, _parameters, propName) as CoEDataItem;
                        if (pKp != null && !pKp.IsReadOnly)
                        {
                            if (pKp.SetDisplayValue(WhichValue.SetValue, value, TcLogic.CurrentCulture))
                            {
                                // Item1 is the init command that EnsureCoEInitCmd created or
                                // found. It can be null, in which case calcCoE is left unchanged.
                                var ret = startuplist.EnsureCoEInitCmd(pKp);
                                var coeInitCmd = ret.Item1;
                                if (coeInitCmd != null)
                                    EnsureCopiedInitCmdInCalCoE(calcCoE, coeInitCmd);
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region Implementation of ITcDriveHelper

        /// <summary>
        /// Writes motor-dependent defaults into CoE and mirrors each accepted value into calcCoE
        /// through a startup-list init command: the commutation offset when the motor database has
        /// none, the maximum application speed when one can be derived, and two brake-related
        /// values when the motor has a brake. Each write is independent, so a parameter that is
        /// missing or read-only skips only that step.
        /// </summary>
        public void SetCalMotorDataPara(IDriveTree drvTree, DMCalcCoE calcCoE,
            DMMotorType dmMotorType, RotaryStepperMotorModel motorModel,
            Startuplist startuplist, List<ParaData> _parameters, MotorDataSheetMapping dsMapping, MDDouble umain)
        {
            //write CommutationOffs to CoE only when CommutationOffs not included in motor database
            if (dmMotorType != null && dmMotorType.DatabaseParameters != null && dmMotorType.DatabaseParameters.FirstOrDefault(p => p.Name == DataNameType.MechComOffs) == null)
            {
                // Runs only when a motor type with database parameters is given and MechComOffs is
                // absent from them. A null dmMotorType or null DatabaseParameters skips this block
                // entirely.
                var pCommutationOffs = GetParamterPerDMPropName(drvTree, _parameters, "CommutationOffs") as CoEDataItem;
                if (pCommutationOffs != null && !pCommutationOffs.IsReadOnly)
                {
                    // The fixed offset is formatted in the current culture before it is written,
                    // because SetDisplayValue parses the text using that same culture.
                    double value = 270f;
                    if (pCommutationOffs.SetDisplayValue(WhichValue.SetValue, value.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture))
                    {
                        var ret = startuplist.EnsureCoEInitCmd(pCommutationOffs);
                        var coeInitCmd = ret.Item1;
                        if (coeInitCmd != null)
                            EnsureCopiedInitCmdInCalCoE(calcCoE, coeInitCmd);
                    }
                }
            }

            // The speed is computed for field-oriented control with encoder, using umain as the
            // supply voltage. A null result leaves MaxApplicationSpeed untouched.
            double? dMaxSpeedInUsr = GetRotStepperMotorMaxSpeedInRpm(drvTree, motorModel, StepperControlType.FOCwithEnc, umain);
            if (dMaxSpeedInUsr.HasValue)
            {
                var pMaxAppSpeed = GetParamterPerDMPropName(drvTree, _parameters, "MaxApplicationSpeed") as CoEDataItem;
                if (pMaxAppSpeed != null && !pMaxAppSpeed.IsReadOnly)
                {
                    double value = dMaxSpeedInUsr.Value;
                    if (pMaxAppSpeed.SetDisplayValue(WhichValue.SetValue, value.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture))
                    {
                        var ret = startuplist.EnsureCoEInitCmd(pMaxAppSpeed);
                        var coeInitCmd = ret.Item1;
                        if (coeInitCmd != null)
                            EnsureCopiedInitCmdInCalCoE(calcCoE, coeInitCmd);
                    }
                }
            }

            // motorModel is read directly here, so callers must pass a non-null model.
            if (motorModel.HasBrake)
            {
                var pErrReacDTime = GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.ErrorReactionDelayTime) as CoEDataItem;
                if (pErrReacDTime != null && !pErrReacDTime.IsReadOnly)
                {
                    // When a brake is present, the error-reaction delay is set to zero.
                    double value = 0.0;
                    if (pErrReacDTime.SetDisplayValue(WhichValue.SetValue, value.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture))
                    {
                        var ret = startuplist.EnsureCoEInitCmd(pErrReacDTime);
                        var coeInitCmd = ret.Item1;
                        if (coeInitCmd != null)
                            EnsureCopiedInitCmdInCalCoE(calcCoE, coeInitCmd);
                    }
                }

                var pVeloSs = GetParamterPerDMPropName(drvTree, _parameters, "VelocityControl_VeloStandStill") as CoEDataItem;
                if (pVeloSs != null && !pVeloSs.IsReadOnly)
                {
                    // When a brake is present, the standstill velocity threshold is set to 10 in
                    // the parameter's display unit.
                    double value = 10.0;
                    if (pVeloSs.SetDisplayValue(WhichValue.SetValue, value.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture))
                    {
                        var ret = startuplist.EnsureCoEInitCmd(pVeloSs);
                        var coeInitCmd = ret.Item1;
                        if (coeInitCmd != null)
                            EnsureCopiedInitCmdInCalCoE(calcCoE, coeInitCmd);
                    }
                }
            }
        }

        /// <summary>
        /// Returns 1, labelled motor encoder, when no feedback or no feedback type is attached.
        /// Otherwise it returns whatever SetChannelFeedback reports for the feedback's use, so the
        /// result depends on that call for every real feedback.
        /// </summary>
        public long SetChannelScannedFeedback(IDriveTree drvTree, int nBlock, ConnectedFeedback connectedFeedback)
        {
            long loadType = 1; //motor enc
            if (connectedFeedback != null && connectedFeedback.DMFeedbackType != null)
            {
                loadType = SetChannelFeedback(drvTree, nBlock, connectedFeedback.DMFeedbackType.FeedbackUse);
            }
            return loadType;
        }

        /// <summary>
        /// Copies a value from a device-level parameter block into the CoE item of the same
        /// drive-manager property name. This only happens when the block is an inverter device and
        /// actually has that property.
        /// </summary>
        public void SetDriveParaWithDMPara(IDriveTree drvTree, List<ParaData> _parameters, IParameterBlock iparablock, string propName)
        {
            if (iparablock is DMInverterTypeDevice)
            {
                var pMotorPrimaryFeedbackSingleTurn = GetParamterPerDMPropName(drvTree, _parameters, propName) as CoEDataItem;
                // Unlike the other setters, read-only items are not skipped. The startup list is
                // updated even when SetDisplayValue reports failure.
                if (pMotorPrimaryFeedbackSingleTurn != null && iparablock.HasParameter(propName))
                {
                    double value = iparablock.GetParameter(propName);
                    pMotorPrimaryFeedbackSingleTurn.SetDisplayValue(WhichValue.SetValue, value.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture);
                    // Uses the global TcLogic startup list rather than one passed in by the
                    // caller.
                    var ret = TcLogic.Startuplist.EnsureCoEInitCmd(pMotorPrimaryFeedbackSingleTurn);
                    // The startup list is persisted only when an init command was created or
                    // updated, so an unchanged command causes no save.
                    if ((ret.Item2 == Startuplist.EnsureInitCmdRet.CreateNew)
                    || (ret.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted))
                    {
                        TcLogic.SaveStartuplist(false, false);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the maximum DC-link voltage to a fixed CoE object in the offline parameter list
        /// and records it in the startup list. Returns true only when the value was accepted and an
        /// init command was created or updated and saved. A missing or read-only item, a rejected
        /// value, a null startup list or an unchanged command all yield false.
        /// </summary>
        public override bool SetMaxDcLinkVoltage(IDriveTree drvTree, double dMaxDcLinkVoltage)
        {
            var lstParameters = TcLogic.GetOfflineParameterlist();

            // The object is addressed by a fixed index and subindex that do not depend on the
            // channel or the protocol type.
            int nIndex = 0xF800;
            int nSubIndex = 0x12;

            var pDeltaUDCdataItem = LookupCoEDataItem(lstParameters, nIndex, nSubIndex);
            if (pDeltaUDCdataItem != null && !pDeltaUDCdataItem.IsReadOnly)
            {
                string valStr = dMaxDcLinkVoltage.ToString(TcLogic.CurrentCulture);
                if (pDeltaUDCdataItem.SetDisplayValue(WhichValue.SetValue, valStr, TcLogic.CurrentCulture))
                {
                    if (TcLogic.Startuplist != null)
                    {
                        var ret = TcLogic.Startuplist.EnsureCoEInitCmd(pDeltaUDCdataItem);
                        if ((ret.Item2 == Startuplist.EnsureInitCmdRet.CreateNew)
                        || (ret.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted))
                        {
                            TcLogic.SaveStartuplist(false, false);
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Applies a changed operation mode. It records the mode in the startup list, adapts the
        /// PDO selection, and re-establishes the NC axis link and following-error mode. The result
        /// is true when at least one of these steps changed something. isNcParaSet reports only
        /// whether the NC following-error mode was set successfully.
        /// </summary>
        public override bool SetOperationModeParameter(IDriveTree drvTree, ParaData operationModePara, bool isParaReallyExisted, out bool isNcParaSet)
        {
            // Running total of changes: one for a startup-list update, plus the number of PDOs
            // toggled, plus the number of PDO entries linked to NC variables.
            int n = 0;
            isNcParaSet = false;
            if ((drvTree is DMInverterChannelType) && (operationModePara != null) && (operationModePara is CoEDataItem))
            {
                var pOpmode = operationModePara as CoEDataItem;
                var drvChannel = drvTree as DMInverterChannelType;
                if (pOpmode != null)
                {
                    if (isParaReallyExisted)
                    {
                        // The second argument is passed only on this path; the other
                        // EnsureCoEInitCmd calls in this class use the one-argument form.
                        var ret = TcLogic.Startuplist.EnsureCoEInitCmd(pOpmode, true);
                        if ((ret.Item2 == Startuplist.EnsureInitCmdRet.CreateNew)
                        || (ret.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted))
                        {
                            TcLogic.SaveStartuplist(false, false);
                            n++;
                        }
                    }

                    // PDO adjustment runs even when the parameter does not really exist on the
                    // device. The NC steps below require isParaReallyExisted.
                    n += _AdjustProcessDataDueToOperationMode(pOpmode, drvChannel.ChnId, drvChannel.SelectedModifyOptPDOsMode);

                    var tcLink = drvChannel.TcLink;
                    if ((tcLink != null) & isParaReallyExisted)
                    {
                        var ioItemPathName = tcLink.IoItemPathName;
                        var ncItemPathName = tcLink.NcItemPathName?.Value;

                        if (!string.IsNullOrEmpty(ioItemPathName)
                        && !string.IsNullOrEmpty(ncItemPathName)
                        && TcLogic.NcCncMcConfig != null)
                        {
                            // The IO item is unlinked before it is linked again, so an existing
                            // link is replaced with one made under the current protocol type.
                            TcLogic.NcCncMcConfig.UnLinkedNcCncMcAxis(ioItemPathName, drvChannel.ChnId);
                            TcLogic.NcCncMcConfig.LinkNcCncMcAxis(ncItemPathName, ioItemPathName, drvChannel.ChnId, TcLogic.ProtocalType);

                            // The axis is looked up again after linking. If no linked axis or tree
                            // item is found, the following-error mode and NC variable links are
                            // skipped and isNcParaSet stays false.
                            var linkedNcCncMcAxis = TcLogic.NcCncMcConfig.GetLinkedNcCncMcAxis(ioItemPathName, drvChannel.ChnId);
                            var ncsmTreeItem = linkedNcCncMcAxis?.SmTreeItem;
                            if (ncsmTreeItem != null)
                            {
                                var mode = GetNcDriveFollowingErrorMode(drvTree, operationModePara);
                                bool bSet = TcLogic.SetNcDriveFollowingErrorMode(ncsmTreeItem, mode);
                                // SetNcDriveFollowingErrorMode does not add to n, so a successful
                                // NC mode change alone still returns false unless another step
                                // counted.
                                isNcParaSet = bSet;
                                n += EnsureProcessEntriesWithNcVarLinks(drvChannel);
                            }
                        }
                    }
                }
            }
            // Example: a new startup-list command (1), three PDOs toggled (3) and both NC links
            // made (2) give n = 6 and a result of true.
            return n > 0;
        }

        /// <summary>
        /// Links one input PDO entry and one output PDO entry of the channel to NC drive variables
        /// and returns how many links succeeded, from 0 to 2. The object index depends on the
        /// protocol type and is shifted per channel by a protocol-specific offset.
        /// </summary>
        protected override int EnsureProcessEntriesWithNcVarLinks(DMInverterChannelType drvChannel)
        {
            int nModifiedPdoItems = 0;

            // Default addressing uses the MDP742 channel offset. For channel 0 the index is the
            // bare base 0x6010 with subindex 8.
            int nObjIndex = 0x6010 + ELNewStepper_ModuleChnIndexOffset_MDP742 * drvChannel.ChnId;
            int nObjSubindex = 0x8;

            // Under CoE_DS402 both the base index and the channel offset change, and the subindex
            // becomes 0.
            if (TcLogic.ProtocalType == EcProtocolType.CoE_DS402)
            {
                nObjIndex = 0x6077 + ELNewStepper_ModuleChnIndexOffset_DS402 * drvChannel.ChnId;
                nObjSubindex = 0x0;
            }

            // The input entry is bound to the NC drive input variable nInData3.
            // LinkIoPdoEntryWithNcVariable returns whether a link was made, and only a true result
            // is counted.
            if (TcLogic.LinkIoPdoEntryWithNcVariable(
                drvChannel,
                nObjIndex,
                nObjSubindex,
                eNcAxisComponentVarSubItem.NcDrive_Inputs_nInData3))
            {
                nModifiedPdoItems++;
            }

            // The output entry is handled the same way, bound to nOutData4, with its own MDP742
            // and DS402 addresses.
            nObjIndex = 0x7010 + ELNewStepper_ModuleChnIndexOffset_MDP742 * drvChannel.ChnId;
            nObjSubindex = 0x9;

            if (TcLogic.ProtocalType == EcProtocolType.CoE_DS402)
            {
                nObjIndex = 0x6071 + ELNewStepper_ModuleChnIndexOffset_DS402 * drvChannel.ChnId;
                nObjSubindex = 0;
            }

            if (TcLogic.LinkIoPdoEntryWithNcVariable(
                drvChannel,
                nObjIndex,
                nObjSubindex,
                eNcAxisComponentVarSubItem.NcDrive_Outputs_nOutData4))
            {
                nModifiedPdoItems++;
            }
            return nModifiedPdoItems;
        }

        /// <summary>
        /// Includes the PDOs needed by the operation mode held in the parameter's set value. In
        /// Compact mode it also excludes every other PDO of this channel's known set. It returns
        /// how many PDOs changed state and saves the process data only if at least one did.
        /// Exceptions are logged as information without a message box, and the count reached so far
        /// is returned.
        /// </summary>
        private int _AdjustProcessDataDueToOperationMode(CoEDataItem operationModePara, int nChn, ModifyProcessDataModedOnOperationmodeChanged mode)
        {
            int adjustedItemCount = 0;

            try
            {
                if (operationModePara != null)
                {
                    // A set value that cannot be read as a number leaves the process data
                    // untouched and returns 0.
                    double? pOpmodeValue = operationModePara.TryGetDoubleValueInUnit(WhichValue.SetValue, TcLogic.CurrentCulture, false);
                    if (pOpmodeValue.HasValue)
                    {
                        // Each PDO index is its base index plus the channel's PDO offset times the
                        // channel number, so channel 0 uses the bare base indices.
                        int PdoIdxOffset = ELNewStepper_PdoChnIndexOffset;
                        // A fractional mode value is truncated toward zero by the int cast.
                        int nOpmode = (int)pOpmodeValue.Value;

                        //required pdos
                        var pdoIndexListRequired = new List<int>();
                        //unrequired pdos
                        var pdoIndexListUnrequired = new List<int>();

                        int Modallimit = 0x1600 + PdoIdxOffset * nChn;
                        int TerAvRPdo = 0x1A01 + PdoIdxOffset * nChn;

                        // Every mode except 131 requires Modallimit and TerAvRPdo. The required
                        // list is therefore never empty, and in Compact mode an unlisted mode such
                        // as 3 keeps only these two and excludes the other nine.
                        if (nOpmode != 131)
                        {
                            pdoIndexListRequired.Add(Modallimit);
                            pdoIndexListRequired.Add(TerAvRPdo);
                        }

                        int VelMode = 0x1606 + PdoIdxOffset * nChn;
                        int SynPos = 0x1601 + PdoIdxOffset * nChn;
                        int CyclePos = 0x1602 + PdoIdxOffset * nChn;
                        int CyclePos2 = 0x1603 + PdoIdxOffset * nChn;

                        int AccLim = 0x1A00 + PdoIdxOffset * nChn;
                        int TerAvRPdo4 = 0x1A06 + PdoIdxOffset * nChn;
                        int TerAvRPdo2 = 0x1A03 + PdoIdxOffset * nChn;
                        int HomingMode = 0x1A60 + PdoIdxOffset * nChn;
                        int DcSyncMode = 0x1660 + PdoIdxOffset * nChn;

                        // The full set of eleven channel PDOs that this method manages. In Compact
                        // mode, anything here that is not required becomes unrequired; PDOs
                        // outside this list are never touched.
                        var pdoIndexListAll = new List<int>()
                        {
                            Modallimit,
                            TerAvRPdo,
                            VelMode,
                            AccLim,
                            TerAvRPdo4,
                            SynPos,
                            CyclePos,
                            CyclePos2,
                            TerAvRPdo2,
                            HomingMode,
                            DcSyncMode
                        };

                        // Mode-specific additions. Example: mode 9 requires Modallimit, TerAvRPdo,
                        // SynPos and AccLim, and in Compact mode the remaining seven are excluded.
                        // Mode 131 requires only HomingMode and DcSyncMode.
                        if (8 == nOpmode)
                        {
                            pdoIndexListRequired.Add(VelMode);
                            pdoIndexListRequired.Add(AccLim);
                            pdoIndexListRequired.Add(TerAvRPdo4);
                        }
                        else if (9 == nOpmode)
                        {
                            pdoIndexListRequired.Add(SynPos);
                            pdoIndexListRequired.Add(AccLim);
                        }
                        else if (10 == nOpmode)
                        {
                            pdoIndexListRequired.Add(CyclePos);
                            pdoIndexListRequired.Add(AccLim);
                            pdoIndexListRequired.Add(TerAvRPdo2);
                        }
                        else if (11 == nOpmode)
                        {
                            pdoIndexListRequired.Add(CyclePos);
                            pdoIndexListRequired.Add(CyclePos2);
                            pdoIndexListRequired.Add(AccLim);
                        }
                        else if (131 == nOpmode)
                        {
                            pdoIndexListRequired.Add(HomingMode);
                            pdoIndexListRequired.Add(DcSyncMode);
                        }

                        // In any mode other than Compact, the unrequired list stays empty, so PDOs
                        // are only ever added and never removed.
                        if (pdoIndexListRequired.Count > 0 && mode == ModifyProcessDataModedOnOperationmodeChanged.Compact)
                        {
                            foreach(var a in pdoIndexListAll)
                            {
                                if (!pdoIndexListRequired.Contains(a))
                                {
                                    pdoIndexListUnrequired.Add(a);
                                }
                            }
                        }

                        if (pdoIndexListRequired.Count > 0 || pdoIndexListUnrequired.Count > 0)
                        {
                            // Only the Outputs and Inputs groups are searched. Each index is
                            // looked up in both groups, and an index absent from a group is simply
                            // not found there.
                            foreach (var pdoGroup in TcLogic.ProcessData.PdoGroups)
                            {
                                if ((pdoGroup.Key == (int)ProcessDataGroupEnum.Outputs)
                                || (pdoGroup.Key == (int)ProcessDataGroupEnum.Inputs))
                                {
                                    // check and modify PDOs
                                    foreach (var nPdoIndex in pdoIndexListRequired)
                                    {
                                        // Pdo.Index is stored as text and parsed as a hex or
                                        // decimal string before the numeric comparison. The first
                                        // match wins.
                                        var deviceItem = pdoGroup.Value.AllPdos.FirstOrDefault(p => p.Pdo.Index.Value.ParseHexDecStringToInt() == nPdoIndex);
                                        if (deviceItem != null
                                        && deviceItem.IsIncluded == false)
                                        {
                                            // Only PDOs whose inclusion state actually changes are
                                            // counted, so repeated calls with the same mode return
                                            // 0 and skip the save.
                                            deviceItem.IsIncluded = true;
                                            adjustedItemCount++;
                                        }
                                    }
                                    foreach (var nPdoIndex in pdoIndexListUnrequired)
                                    {
                                        var deviceItem = pdoGroup.Value.AllPdos.FirstOrDefault(p => p.Pdo.Index.Value.ParseHexDecStringToInt() == nPdoIndex);
                                        if (deviceItem != null
                                        && deviceItem.IsIncluded == true)
                                        {
                                            deviceItem.IsIncluded = false;
                                            adjustedItemCount++;
                                        }
                                    }
                                }
                            }

                            // The false argument suppresses error reports during the save, as the
                            // inline comment states.
                            if (adjustedItemCount > 0)
                            {
                                TcLogic.SaveProcessData(false); //false: supress error reports  
                            }
                        }                        
                    }
                }
            }
            catch (Exception exp)
            {
                // The exception is reported as information only. The count returned reflects
                // toggles made before the failure.
                WriteReport(exp.ToString(), ReportType.Information); // no message box
            }
            return adjustedItemCount;
        }

        /// <summary>
        /// Suggests Kp and Tn for the given block's rotary stepper motor and load. Kp is then
        /// passed through a clone of the Kp CoE item so the returned value matches what the
        /// parameter would actually hold. The offline parameter itself is not modified.
        /// </summary>
        public bool SuggestVCtrlKpTn(IDriveTree drvTree, int nBlock, ref float Kp, ref float Tn)
        {
            bool bSuccess = false;
            if (drvTree is DMInverterChannelType)
            {
                var drvChannel = (DMInverterChannelType)drvTree;

                // The indexer must accept nBlock. A block with no motor or no load yields false
                // and leaves Kp and Tn unchanged.
                var workBlock = drvChannel.Block[nBlock];
                if (workBlock != null && workBlock.Motor != null && workBlock.Load != null)
                {
                    var lstParameters = TcLogic.GetOfflineParameterlist();
                    if (workBlock.Motor.DatabaseType != null)
                    {
                        var motorModel = workBlock.Motor.RotaryStepperMotorDatabase;
                        if (motorModel != null)
                        {
                            bSuccess = SuggestVCtrlKpTn(motorModel, workBlock.Load.LoadInertiaMass, ref Kp, ref Tn);

                            // If the Kp item is missing or read-only, the raw computed Kp and Tn
                            // are returned together with the success of the computation.
                            var pKp = GetParamterPerDMPropName(drvTree, lstParameters, "VelocityControl_Kp") as CoEDataItem;
                            if (bSuccess && pKp != null && !pKp.IsReadOnly)
                            {
                                // Cloning lets the value be set and read back without changing the
                                // offline parameter or the startup list.
                                var copyKp = pKp.Clone(null) as CoEDataItem;
                                string valStr = Kp.ToString(TcLogic.CurrentCulture);

                                bSuccess = copyKp.SetDisplayValue(WhichValue.SetValue, valStr, TcLogic.CurrentCulture);

                                // Reading back with the unit flag set returns the value after the
                                // parameter's own parsing and conversion. Tn is not passed through
                                // this round trip.
                                var dKp = copyKp.TryGetDoubleValueInUnit(WhichValue.SetValue, TcLogic.CurrentCulture, true);
                                // The final result depends only on reading the value back. An
                                // earlier failure from SetDisplayValue is
                                // overwritten here.
                                bSuccess = dKp.HasValue;
                                if (bSuccess)
                                {
                                    // Example: a computed Kp of 0.1414 is replaced by whatever
                                    // value the clone reports back after formatting and parsing.
                                    Kp = (float)dKp.Value;
                                }
                            }
                        }
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// Estimates velocity-loop gains from motor data and load inertia, all in SI units. It
        /// returns true with the results, or false when the model is null or an exception occurs.
        /// Tn is always 15 ms.
        /// </summary>
        private bool SuggestVCtrlKpTn(RotaryStepperMotorModel motorModel, double dJLoad, ref float fKp, ref float fTn)
        {
            try
            {
                if (motorModel != null)
                {
                    // Motor inertia plus dJLoad gives the total inertia that the loop must
                    // accelerate.
                    var J_mot = motorModel.Inertia.ValueInSI;

                    // The torque constant is estimated as standstill torque divided by nominal
                    // current.
                    var k_mot = motorModel.StandstillTorque.ValueInSI / motorModel.NominalCurrent.ValueInSI;

                    // The nominal period is 1/32000 s, and the control delay is assumed to be 1.5
                    // times that, about 46.9 µs.
                    double T_nom = 1.0 / 32000;
                    double T_ctrl = 1.5 * T_nom; // conservatively assumed

                    double transT_request = 0.4; // [s] conservatively assumed

                    // coef_T_ is 2 × 0.707 + 1 = 2.414.
                    double coef_T_ = 2.0 * 0.707 + 1.0;

                    // Example: J_mot = 1e-5 and dJLoad = 1e-5 kg·m² give 0.4 × 2e-5 / (2.414 ×
                    // 4.6875e-5) ≈ 0.0707. With k_mot = 0.5 Nm/A this yields Kp ≈ 0.1414, or ≈
                    // 0.0424 after the 0.3 scaling applied when the root drive's product revision
                    // matches the EL7062 pattern.
                    double Kp_out = transT_request * (J_mot + dJLoad) / (coef_T_ * T_ctrl) / k_mot;
                    // parameter scaling
                    if (Regex.IsMatch(TcLogic.RootTcDMDrive.ProductRevision, DriveLogic.EL7062))
                        Kp_out *= 0.3f;

                    fKp = (float)Kp_out;
                    fTn = 15.0f / 1000; // [s] = 15ms value in unit of s
                    return true;
                }
            }
            catch (Exception exp)
            {
                WriteReport(exp.ToString(), ReportType.Information); // no message box
            }
            return false;
        }


        /// <summary>
        /// Rebuilds the channel's rotary feedback description from device parameters. It picks the
        /// absolute and relative interfaces the channel supports, reads the feedback database
        /// parameters, and copies the existing block feedback's calculated init commands with fresh
        /// values. It returns null on missing input, when no parameters are found, or on any
        /// exception.
        /// </summary>
        public async Task<DMFeedbackType> TryGetChannelFeedbackFromDevice(
            IDriveTree drvTree,
            int nBlock,
            List<ParaData> _parameters,
            FeedbackTypeFeedbackUse feedbackUse,
            WhichValue whichValue)
        {

            try
            {
                if (drvTree is DMInverterChannelType)
                {
                    var drvChannel = drvTree as DMInverterChannelType;
                    if (_parameters != null && _parameters.Count > 0 && drvChannel != null)
                    {
                        var startuplist = TcLogic.Startuplist;
                        if (drvChannel != null && startuplist != null)
                        {
                            int iChn = drvChannel.ChnId;
                            var workBlock = drvChannel.Block[nBlock];

                            // Both interfaces start as none and are set only when the channel
                            // supports exactly one interface of that kind.
                            AbsolutePositionInterfaceType absFbInterfaceType = AbsolutePositionInterfaceType.Item0Nointerface;
                            RelativePositionInterfaceType relFbInterfaceType = RelativePositionInterfaceType.Item0Nointerface;

                            // Only rotary feedback is handled here, so the lookup key is always
                            // the rotary kind.
                            bool bIsRotary = true;
                            KindType kind = bIsRotary ? KindType.Item0Rotatory : KindType.Item1Linear;

                            GetSupportedFeedbackInterfaces(drvChannel, feedbackUse, out Dictionary<KindType, List<AbsolutePositionInterfaceType>> absPosInterfaceDict, out Dictionary<KindType, List<RelativePositionInterfaceType>> relPosInterfaceDict);

                            if (absPosInterfaceDict != null && absPosInterfaceDict.ContainsKey(kind))
                            {
                                if (absPosInterfaceDict[kind] != null && absPosInterfaceDict[kind].Count == 1)
                                {
                                    absFbInterfaceType = absPosInterfaceDict[kind].First();
                                }
                            }
                            if (relPosInterfaceDict != null && relPosInterfaceDict.ContainsKey(kind))
                            {
                                if (relPosInterfaceDict[kind] != null && relPosInterfaceDict[kind].Count == 1)
                                {
                                    // The relative interface also depends on the configured
                                    // encoder type read from the device or the startup list. An
                                    // unreadable value keeps it at none, and types 0 and 7 force
                                    // it to none.
                                    var para = GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.Stepper_Enc_Type);
                                    if (para != null)
                                    {
                                        var value = await TryGetDoubleFromPara(startuplist, para as CoEDataItem, whichValue, TcLogic.CurrentCulture, false);
                                        if (value.HasValue)
                                        {
                                            int encoder_type = (int)value.Value;
                                            relFbInterfaceType =
                                                (encoder_type != 0 && encoder_type != 7) ?
                                                (relPosInterfaceDict[kind].First()) : RelativePositionInterfaceType.Item0Nointerface;
                                        }
                                    }
                                }
                            }

                            // At least one interface is needed to read feedback parameters. When
                            // both are none, the NotImplementedException thrown below is caught by
                            // the empty handler, so the method returns null.
                            if (absFbInterfaceType != AbsolutePositionInterfaceType.Item0Nointerface
                            || relFbInterfaceType != RelativePositionInterfaceType.Item0Nointerface)
                            {
                                var dbParams = await TryGetFeedbackParameterTypeListFromDevice(
                                _parameters,
                                feedbackUse,
                                whichValue,
                                startuplist,
                                iChn,
                                absFbInterfaceType,
                                relFbInterfaceType,
                                bIsRotary);

                                // An empty or null parameter list falls through and the method
                                // returns null.
                                if (dbParams != null && dbParams.Count > 0)
                                {
                                    var dmfeedback = new DMFeedbackType();
                                    dmfeedback.FeedbackUse = feedbackUse;
                                    dmfeedback.DatabaseType = new FeedbackType()
                                    {
                                        IsRotary = bIsRotary,
                                        AbsolutePosInterface = absFbInterfaceType,
                                        RelativePosInterface = relFbInterfaceType
                                    };
                                    dmfeedback.DatabaseParameters = dbParams;

                                    if (workBlock != null && workBlock.Feedback != null)
                                    {
                                        // Calculated init commands are copied only from the
                                        // block's existing feedback with the same use. Without
                                        // one, the result has no Calc.
                                        var fb = workBlock.Feedback.FirstOrDefault(f => f.FeedbackUse == feedbackUse);
                                        if (fb != null && fb.Calc != null && fb.Calc.CoE != null)
                                        {
                                            dmfeedback.Calc = new DMCalc()
                                            {
                                                CoE = new DMCalcCoE()
                                            };
                                            foreach (var initCmd in fb.Calc.CoE.InitCmds)
                                            {
                                                // Each init command is cast to the CoE mailbox type
                                                // to get its index and subindex. A command of any
                                                // other type throws, which ends the method with
                                                // null.
                                                int nIndex = ((DeviceTypeMailboxCoEInitCmd)initCmd).Index.ParseHexDecStringToInt();
                                                int nSubindex = ((DeviceTypeMailboxCoEInitCmd)initCmd).SubIndex.ParseHexDecStringToInt();
                                                var calCoeDataItem = LookupCoEDataItem(_parameters, nIndex, nSubindex);
                                                if (calCoeDataItem != null)
                                                {
                                                    // When actual values are requested, the parameter is
                                                    // uploaded from the device first, so the new init
                                                    // command carries the live value.
                                                    if (calCoeDataItem != null && whichValue == WhichValue.ActValue)
                                                        await TcLogic.UploadParameter(calCoeDataItem);

                                                    var coeInitCmd = NewCoEInitCmd(startuplist, calCoeDataItem, whichValue);
                                                    if (coeInitCmd != null)
                                                    {
                                                        dmfeedback.Calc.CoE.InitCmds.Add(coeInitCmd);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // The feedback is returned even when no init commands could be
                                    // rebuilt.
                                    return dmfeedback;
                                }
                            }
                            else
                            {
                                throw new NotImplementedException("TryGetChannelFeedbackFromDevice is not yet implemented for none oct or entdata22 rotary feedback.");
                            }
                        }

                    }
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Rebuilds a holding-brake description when the channel's brake parameter reads as a
        /// positive value. The brake's database parameters are then restored from the
        /// protocol-specific data-sheet mapping. It returns null when there is no brake, no
        /// mapping, no parameters, or an exception.
        /// </summary>
        public async Task<DMBrakeType> TryGetChannelMotorBrakeFromDrive(IDriveTree drvTree, int nBlock, List<ParaData> _parameters, WhichValue whichValue)
        {
            try
            {
                if (drvTree is DMInverterChannelType)
                {
                    var drvChannel = drvTree as DMInverterChannelType;
                    if (_parameters != null && _parameters.Count > 0 && drvChannel != null)
                    {
                        var startuplist = TcLogic.Startuplist;
                        if (drvChannel != null && startuplist != null)
                        {
                            // The brake parameter shares subindex 0x11 across protocols. Only the
                            // base index and the per-channel offset change under CoE_DS402.
                            int nIndex = 0x8012 + ELNewStepper_ModuleChnIndexOffset_MDP742 * drvChannel.ChnId;
                            int nSubIndex = 0x11;
                            if (TcLogic.ProtocalType == EcProtocolType.CoE_DS402)
                            {
                                nIndex = 0x2004 + ELNewStepper_ModuleChnIndexOffset_DS402 * drvChannel.ChnId;
                            }

                            var coeDataItem = LookupCoEDataItem(_parameters, nIndex, nSubIndex);
                            var value = await TryGetDoubleFromPara(startuplist, coeDataItem, whichValue, TcLogic.CurrentCulture, true);
                            // Greater than Double.Epsilon means any positive value. Zero, negative
                            // or unreadable values are treated as no brake.
                            if (value.HasValue && (value.Value > Double.Epsilon))
                            {
                                // The mapping is chosen by protocol type and channel, so parameter
                                // addresses follow the same layout used above.
                                var dsMapping = GetMotorBrakeDataSheetMapping(TcLogic.ProtocalType, drvChannel.ChnId);
                                if (dsMapping != null)
                                {
                                    // TryResumeDatabaseParameterFromParas turns the mapped items
                                    // into database parameters. A null result means no brake is
                                    // reported.
                                    var dbParams = await TryResumeDatabaseParameterFromParas(_parameters, dsMapping.Items, whichValue);
                                    if (dbParams != null)
                                    {
                                        //Brake 复原
                                        var dmBrake = new DMBrakeType();
                                        // The brake type is always recorded as a holding brake,
                                        // because nothing in the parameters read here
                                        // distinguishes any other type.
                                        dmBrake.DatabaseType = new DSBrakeType();
                                        dmBrake.DatabaseType.BrakeType = BrakeTypeType.HoldingBrake;
                                        dmBrake.DatabaseParameters = dbParams;
                                        return dmBrake;
                                    }
                                }
                            }

                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Rebuilds the channel's motor as a rotary stepper from device parameters using the
        /// synchronous-rotary data-sheet mapping, then attaches the stepper control mode configured
        /// on the drive. It returns null for a non-channel tree item, empty parameters, a motor
        /// that cannot be rebuilt, or any exception.
        /// </summary>
        public async Task<DMMotorType> TryGetChannelMotorFromDevice(IDriveTree drvTree, int nBlock, List<ParaData> _parameters, WhichValue whichValue)
        {
            try
            {
                if (drvTree is DMInverterChannelType)
                {
                    var drvChannel = drvTree as DMInverterChannelType;
                    if (_parameters != null && _parameters.Count > 0 && drvChannel != null)
                    {
                        // The construction type is fixed to synchronous rotary, so the mapping is
                        // always the rotary stepper layout for the current protocol and channel.
                        ConstrTypeType constrType = ConstrTypeType.SyncRot; //rotary stepper
                        var dsMapping = GetMotorDataSheetMapping(TcLogic.ProtocalType, constrType, drvChannel.ChnId);
                        DMMotorType dmMotor = await TryGetChannelStepperRotMotorFromDevice(drvTree, nBlock,
                            _parameters, whichValue, dsMapping);
                        if (dmMotor != null)
                        {
                            //Load generalized motor info from drv
                            var mode = await GetConfiguredStepperControlMode(drvTree, whichValue);
                            // The control mode is read only for a successfully rebuilt motor. A
                            // null motor is returned without this extra device read.
                            dmMotor.StepperControlMode = mode;
                        }
                        return dmMotor;
                    }
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        #endregion
    }
}
