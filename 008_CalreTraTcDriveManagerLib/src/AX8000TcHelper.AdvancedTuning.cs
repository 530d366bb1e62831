/*
 * Builds, runs and evaluates the advanced tuning command of an AX8000 drive channel, and sets up
 * that command's configuration entries when a motor is selected or reset.
 * GetAdvancedTuningCommandModel gathers the channel's command and config objects into a
 * DMCommandModel, whose result rows are each tied to a target parameter.
 * GetAdvancedTuningInputModel uploads and parses the torque-loop and motor values.
 * ExecuteAdvancedTuningCommand triggers the command through subindex 1, waits on the status at
 * subindex 2 and reads the response at subindex 3. GetAdvancedTuningBodePlot decodes the Bode
 * data, and UpdateAdvancedTuningResult turns it into suggested values written back into the rows.
 * The builder and the updater match result rows by the same key strings, so those keys must stay
 * in step.
 */
using CalreTra.TcBaseData;
using CalreTra.TcDriveManagerLib.Culture;
using CalreTra.TcDriveManagerLib.Exceptions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Privalix.TcMbxGateway;

namespace CalreTra.TcDriveManagerLib
{
    public partial class AX8000TcHelper : CoETcDriveHelperBase, ITcDriveHelper
    {
        /// <summary>
        /// Returns null unless drvTree is a DMInverterChannelType whose first block exists and the
        /// channel's command object is found in _parameters. Block 0 gets an empty
        /// AdvancedTuningOutput when it has none, so the result texts below and later calls always
        /// find an output model.
        /// </summary>
        internal DMCommandModel GetAdvancedTuningCommandModel(IDriveTree drvTree, List<ParaData> _parameters)
        {
            // The conditions short-circuit left to right, so Block[0] is only indexed after
            // drvTree, _parameters and Block have been checked for null.
            if ((drvTree != null) && (_parameters != null) && (drvTree is DMInverterChannelType chnDrive) && (chnDrive.Block != null) && (chnDrive.Block[0] != null))
            {
                int nChannelNr = chnDrive.ChnId;

                DMAdvancedTuningOutputModel blockDataOutput = null;

                if (chnDrive.Block[0].AdvancedTuningOutput == null)
                {
                    chnDrive.Block[0].AdvancedTuningOutput = new DMAdvancedTuningOutputModel();
                }
                blockDataOutput = chnDrive.Block[0].AdvancedTuningOutput;


                // Each channel's objects sit 0x400 above those of the previous channel; for
                // example channel 2 uses INDEX_Advancedtuning + 0x800.
                int nIndex = INDEX_Advancedtuning + nChannelNr * 0x400;
                // The lambda casts each scanned entry to CoEData, so every entry it reaches before
                // a match must be a CoEData or an InvalidCastException is thrown.
                if (_parameters.FirstOrDefault(p => ((CoEData)p).Index == nIndex) is CoEData coeCmd)
                {
                    // CommandStatusPara is taken by list position as the third item, while
                    // ExecuteAdvancedTuningCommand looks the status up by SubIndex 2; the two
                    // agree when the item list starts at subindex 0.
                    DMCommandModel command = new DMCommandModel
                    {
                        WarningBeforeExecution = Strings.Attention_During_this_process_,

                        CommandPara = coeCmd,
                        CommandStatusPara = coeCmd.Items[2],

                        ActionName = $"{coeCmd.Index}: {Cmd_AdvancedTuning} (pc)"
                    };



                    // The configuration object uses the same per-channel offset as the command
                    // object.
                    nIndex = INDEX_Advancedtuning_Config + nChannelNr * 0x400;

                    CoEData coeCmdConfigPara = _parameters.FirstOrDefault(p => ((CoEData)p).Index == nIndex) as CoEData;

                    // Without config items the command is returned with ConfigParaList,
                    // DMCommandTargetItemList and Results left null, and
                    // GetAdvancedTuningCommandMode then returns null for it.
                    if (coeCmdConfigPara.Items != null && coeCmdConfigPara.Items.Count > 0)
                    {
                        command.ConfigParaList = new List<ParaData>();
                        command.DMCommandTargetItemList = new List<DMCommandTargetItem>();

                        if (coeCmdConfigPara.Items != null)
                        {
                            foreach (ParaData paraData in coeCmdConfigPara.Items)
                            {
                                // Only leaf entries are offered for editing. Entries whose names
                                // contain "subindex" or "version", or that start with "nrsvd", are
                                // left out; all three tests ignore case.
                                if (paraData.Items == null || paraData.Items.Count == 0)
                                {
                                    if (!paraData.Name.ToLower().Contains("subindex") &&
                                        !paraData.Name.ToLower().Contains("version") &&
                                        !paraData.Name.ToLower().StartsWith("nrsvd", StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        command.ConfigParaList.Add(paraData);
                                    }
                                }
                            }
                        }

                        // Rows are added in display order: mechanic system first, then load
                        // inertia, Kp, Tn and Kv, each of the last four only when its target
                        // parameter is found.
                        command.Results = new List<DMCommandResultItem>();

                        string sResult = blockDataOutput != null ? DMUtil.GetDescription(blockDataOutput.IdentifiedStructure) : string.Empty;
                        // The mechanic-system row starts with an empty value and no unit;
                        // UpdateAdvancedTuningResult fills it from IdentifiedStructure.
                        command.Results.Add(new DMCommandResultItem("mechanicSystem", Strings.Identified_mechanic_system, "", ""));



                        // Both the load and the motor inertia parameter must exist for this row.
                        // The motor inertia becomes SubtractParaData of the target item, and the
                        // row is not taken over by default (ShouldTakeOverAsDefault false);
                        // TakeOverInfo gives the text shown for it.
                        CoEDataItem coeLoadInertiaMass = GetParamterPerDMPropName(drvTree, _parameters, "LoadInertiaMass", 0) as CoEDataItem;
                        CoEDataItem coeMotorInertiaMass = GetParamterPerDMPropName(drvTree, _parameters, "MotorInertiaMass", 0) as CoEDataItem;
                        if (coeLoadInertiaMass != null && coeMotorInertiaMass != null)
                        {
                            // Values are formatted with TcLogic.CurrentCulture, the culture used
                            // to parse them back, so the decimal separator matches; 0.5 becomes
                            // "0,5" under a German culture.
                            sResult = blockDataOutput != null ? blockDataOutput.TotalInertiaMass.ToString(TcLogic.CurrentCulture) : string.Empty;
                            DMCommandResultItem dmComandResultItem = new DMCommandResultItem("LoadInertiaMass", Strings.Total_inertia_or_mass_related_, sResult, coeLoadInertiaMass.DisplayUnit);
                            command.Results?.Add(dmComandResultItem);

                            command.DMCommandTargetItemList.Add(new DMCommandTargetItem
                            {
                                TargetParaData = coeLoadInertiaMass,
                                SubtractParaData = coeMotorInertiaMass,
                                ResultItem = dmComandResultItem,
                                ShouldTakeOverAsDefault = false,
                                TakeOverInfo = Strings.Load_inertiamass_affects_veloc
                            });
                        }


                        // Unlike load inertia, the Kp, Tn and Kv suggestions are marked for
                        // take-over by default.
                        CoEDataItem coeVelocityControlKp = GetParamterPerDMPropName(drvTree, _parameters, "VelocityControl_Kp", 0) as CoEDataItem;
                        if (coeVelocityControlKp != null)
                        {
                            sResult = blockDataOutput != null ? blockDataOutput.SuggestedKp.ToString(TcLogic.CurrentCulture) : string.Empty;
                            DMCommandResultItem dmComandResultItem = new DMCommandResultItem("VelocityControl_Kp", Strings.Suggested_velocity_loop_propor, sResult, coeVelocityControlKp.DisplayUnit);
                            command.Results?.Add(dmComandResultItem);

                            command.DMCommandTargetItemList.Add(new DMCommandTargetItem
                            {
                                TargetParaData = coeVelocityControlKp,
                                ResultItem = dmComandResultItem,
                                ShouldTakeOverAsDefault = true
                            });
                        }



                        CoEDataItem coeVelocityControlTn = GetParamterPerDMPropName(drvTree, _parameters, "VelocityControl_Tn", 0) as CoEDataItem;
                        if (coeVelocityControlTn != null)
                        {
                            sResult = blockDataOutput != null ? blockDataOutput.SuggestedTn.ToString(TcLogic.CurrentCulture) : string.Empty;
                            DMCommandResultItem dmComandResultItem = new DMCommandResultItem("VelocityControl_Tn", Strings.Suggested_velocity_loop_integr, sResult, coeVelocityControlTn.DisplayUnit);
                            command.Results?.Add(dmComandResultItem);

                            command.DMCommandTargetItemList.Add(new DMCommandTargetItem
                            {
                                TargetParaData = coeVelocityControlTn,
                                ResultItem = dmComandResultItem,
                                ShouldTakeOverAsDefault = true
                            });
                        }


                        CoEDataItem coePositionControlKv = GetParamterPerDMPropName(drvTree, _parameters, "PositionControl_Kv", 0) as CoEDataItem;
                        if (coePositionControlKv != null)
                        {
                            sResult = blockDataOutput != null ? blockDataOutput.SuggestedKv.ToString(TcLogic.CurrentCulture) : string.Empty;
                            DMCommandResultItem dmComandResultItem = new DMCommandResultItem("PositionControl_Kv", Strings.Suggested_position_loop_Kvfact, sResult, coePositionControlKv.DisplayUnit);
                            command.Results?.Add(dmComandResultItem);

                            command.DMCommandTargetItemList.Add(new DMCommandTargetItem
                            {
                                TargetParaData = coePositionControlKv,
                                ResultItem = dmComandResultItem,
                                ShouldTakeOverAsDefault = true
                            });
                        }
                    }

                    return command;
                }

            }
            return null;
        }

        /// <summary>
        /// Returns an invalid result with a null model, before any upload, when any of the five
        /// parameters is missing. Otherwise it uploads all five from channel nChannelNr in one call
        /// and parses their actual values. The parsed model is returned even when the plausibility
        /// check fails, so callers must test IsValid first.
        /// </summary>
        internal async Task<Tuple<VerifyResult, DMAdvancedTuningInputModel>> GetAdvancedTuningInputModel(IDriveTree drvTree, List<ParaData> _parameters, int nChannelNr)
        {
            VerifyResult verifyRet = new VerifyResult { IsValid = true };

            List<ParaData> feedbackParas = new List<ParaData>();
            CoEDataItem coeKpI = GetParamterPerDMPropName(drvTree, _parameters, "TorqueControl_Kp", 0) as CoEDataItem;
            feedbackParas.Add(coeKpI);
            CoEDataItem coeTnI = GetParamterPerDMPropName(drvTree, _parameters, "TorqueControl_Tn", 0) as CoEDataItem;
            feedbackParas.Add(coeTnI);

            CoEDataItem motorInertia = GetParamterPerDMPropName(drvTree, _parameters, "MotorInertiaMass", 0) as CoEDataItem;
            feedbackParas.Add(motorInertia);
            CoEDataItem motorResistance = GetParamterPerDMPropName(drvTree, _parameters, "MotorResistance", 0) as CoEDataItem;
            feedbackParas.Add(motorResistance);
            CoEDataItem motorInductance = GetParamterPerDMPropName(drvTree, _parameters, "MotorInductance", 0) as CoEDataItem;
            feedbackParas.Add(motorInductance);

            if (coeKpI == null || coeTnI == null || motorInertia == null || motorResistance == null || motorInductance == null)
            {
                verifyRet.IsValid = false;
                verifyRet.ErrMessage = Strings.Something_went_wrong_while_rea;

                return new Tuple<VerifyResult, DMAdvancedTuningInputModel>(verifyRet, null);
            }


            // The upload must come before the parsing below, which reads the ActValue this call
            // refreshes.
            await TcLogic.UploadParameters(feedbackParas, nChannelNr);

            DMAdvancedTuningInputModel inputModel = new DMAdvancedTuningInputModel();
            // The Smith predictor is switched on for every input model built here.
            inputModel.EnableSmithPredictor = true;
            // Each displayed actual value is parsed with NumberStyles.Any in the current culture;
            // a display text that is not a number makes double.Parse throw a FormatException out
            // of this method.
            inputModel.KpI = double.Parse(coeKpI.GetDisplayValue(WhichValue.ActValue), NumberStyles.Any, TcLogic.CurrentCulture);
            inputModel.TnI = double.Parse(coeTnI.GetDisplayValue(WhichValue.ActValue), NumberStyles.Any, TcLogic.CurrentCulture);
            inputModel.MotorInertiaMass = double.Parse(motorInertia.GetDisplayValue(WhichValue.ActValue), NumberStyles.Any, TcLogic.CurrentCulture);
            inputModel.MotorResistance = double.Parse(motorResistance.GetDisplayValue(WhichValue.ActValue), NumberStyles.Any, TcLogic.CurrentCulture);
            inputModel.MotorInductance = double.Parse(motorInductance.GetDisplayValue(WhichValue.ActValue), NumberStyles.Any, TcLogic.CurrentCulture);
            // Resistance, inductance and inertia must all be above zero. The message receives the
            // object indices in the order resistance, inductance, inertia, for placeholders {0} to
            // {2}.
            if (inputModel.MotorResistance <= 0 || inputModel.MotorInductance <= 0 || inputModel.MotorInertiaMass <= 0)
            {
                verifyRet.IsValid = false;
                verifyRet.ErrMessage = string.Format(Strings.Invalid_value_for_motor_resist, motorResistance.Index, motorInductance.Index, motorInertia.Index);
            }

            return new Tuple<VerifyResult, DMAdvancedTuningInputModel>(verifyRet, inputModel);
        }

        /// <summary>
        /// Returns the SetValue display text of the config entry named "command mode" (any case),
        /// but only when it is a CoEDataItem that has enum infos; in all other cases it returns
        /// null.
        /// </summary>
        internal string GetAdvancedTuningCommandMode(IDriveTree drvTree, DMCommandModel command)
        {
            if (command != null && command.ConfigParaList != null)
            {
                if (command.ConfigParaList.Exists(p => p.Name != null && (p.Name.ToLower().Equals("command mode"))))
                {
                    // First cannot throw here because Exists has just confirmed that a matching
                    // entry exists.
                    ParaData item = command.ConfigParaList.First(p => p.Name != null && (p.Name.ToLower().Equals("command mode")));
                    if (item != null && (item is CoEDataItem cedi))
                    {
                        CoEDataItem coeItemCommandMode = item as CoEDataItem;
                        if (coeItemCommandMode.EnumInfos != null && coeItemCommandMode.EnumInfos.Count > 0)
                        {
                            return coeItemCommandMode.GetDisplayValue(WhichValue.SetValue);
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Reads the response item of the channel's command object and decodes it into a Bode plot
        /// model. It returns null when drvTree is not a channel, the object is missing, it has
        /// fewer than four items, the upload reports a nonzero code, or the response is empty. It
        /// throws a DMException when the drive reports that the command completed with an error.
        /// </summary>
        internal async Task<DMAdvancedTuningBodePlotModel> GetAdvancedTuningBodePlot(IDriveTree drvTree, List<ParaData> _parameters)
        {
            DMAdvancedTuningBodePlotModel bodeModel = null;

            if ((drvTree != null) && (drvTree is DMInverterChannelType chnDrive))
            {
                int nChannelNr = chnDrive.ChnId;

                int nIndex = INDEX_Advancedtuning + nChannelNr * 0x400;
                // _parameters must not be null here; Enumerable.FirstOrDefault throws an
                // ArgumentNullException for a null source.
                if (_parameters.FirstOrDefault(p => ((CoEData)p).Index == nIndex) is CoEData coeCmd)
                {
                    if (coeCmd.Items != null && coeCmd.Items.Count >= 4)
                    {
                        // Items[3] is taken by position; with items starting at subindex 0 this is
                        // subindex 3, the response item that ExecuteAdvancedTuningCommand also
                        // reads.
                        CoEDataItem coeItemCmdResponse = coeCmd.Items[3] as CoEDataItem;

                        // A return of zero means the upload succeeded. Any other code leaves
                        // bodeModel null without an error.
                        long nErrUploadCmdResp = await TcLogic.UploadParameter(coeItemCmdResponse);
                        if (nErrUploadCmdResp == 0)
                        {
                            byte[] baCmdResponse = coeItemCmdResponse.GetBinaryArrFromValue(WhichValue.ActValue);
                            if (!baCmdResponse.IsNullOrEmpty())
                            {
                                // The item size in bytes comes from its bit size; a 32-bit item
                                // gives 4.
                                int nSizeCmdResponseItem = coeItemCmdResponse.BitSize / 8;
                                AdvancedTuningCheckResult atResult = new AdvancedTuningCheckResult(baCmdResponse, nSizeCmdResponseItem);
                                if (atResult != null)
                                {
                                    // The model is taken before the status check, but an error
                                    // status throws below, so a model only reaches the caller when
                                    // the status is not an error.
                                    bodeModel = atResult.bodeModel;

                                    if (atResult.status == CoE.CoeCmdStatus_CmdCompletedErrorRespDataAvailable)
                                    {
                                        string sErrInfo = null;
                                        // Known error codes get a localized text followed by the
                                        // code as eight hex digits; a code of 255 prints as
                                        // "(0x000000FF)".
                                        if (atResult.nErrCode == CommandCheckErr_AxisNotReady)
                                        {
                                            sErrInfo = string.Format(Strings.Axis_is_not_ready + " (0x{0:X8})", atResult.nErrCode);
                                        }
                                        else if (atResult.nErrCode == CommandCheckErr_AxisFault)
                                        {
                                            sErrInfo = string.Format(Strings.Axis_is_fault + " (0x{0:X8})", atResult.nErrCode);
                                        }
                                        else if (atResult.nErrCode == CommandCheckErr_AxisInOperation)
                                        {
                                            sErrInfo = string.Format(Strings.Axis_is_in_operation + " (0x{0:X8})", atResult.nErrCode);
                                        }
                                        else if (atResult.nErrCode == CommandCheckErr_AxisPendingEnable)
                                        {
                                            sErrInfo = string.Format(Strings.Axis_is_pending_enable + " (0x{0:X8})", atResult.nErrCode);
                                        }
                                        else if (atResult.nErrCode == AdvancedTuningCheckErr_UnsupportedMotorType)
                                        {
                                            sErrInfo = string.Format(Strings.Unsupported_motor_type_or_moto + " (0x{0:X8})", atResult.nErrCode);
                                        }
                                        else
                                        {
                                            // Unknown codes are shown as the bare hex value.
                                            sErrInfo = string.Format("0x{0:X8}", atResult.nErrCode);
                                        }

                                        // nErrCode is nullable, and .Value throws
                                        // InvalidOperationException if the response carried no
                                        // code.
                                        throw new DMException(atResult.nErrCode.Value, string.Format(Strings.Advanced_tuning_command_failed_0, sErrInfo));
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return bodeModel;
        }


        /// <summary>
        /// Finds the command, status and response items by SubIndex 1, 2 and 3, writes the command,
        /// waits for completion and then checks the response. It returns null if any of the three
        /// items is missing or the request fails.
        /// </summary>
        async Task<VerifyResult> ExecuteAdvancedTuningCommand(DMCommandModel dmCommand, int? channelNr)
        {
            CoEData coeCmd = dmCommand.CommandPara as CoEData;

            int nSubIndex = 1;
            // The lambda casts every scanned item to CoEDataItem, so all items it reaches must be
            // of that type.
            CoEDataItem coeItemCmd = coeCmd.Items.FirstOrDefault(p => ((CoEDataItem)p).SubIndex.HasValue && ((CoEDataItem)p).SubIndex.Value == nSubIndex) as CoEDataItem;
            nSubIndex = 2;
            CoEDataItem coeItemCmdStatus = coeCmd.Items.FirstOrDefault(p => ((CoEDataItem)p).SubIndex.HasValue && ((CoEDataItem)p).SubIndex.Value == nSubIndex) as CoEDataItem;
            nSubIndex = 3;
            CoEDataItem coeItemCmdResponse = coeCmd.Items.FirstOrDefault(p => ((CoEDataItem)p).SubIndex.HasValue && ((CoEDataItem)p).SubIndex.Value == nSubIndex) as CoEDataItem;

            if (coeItemCmd != null && coeItemCmdStatus != null && coeItemCmdResponse != null)
            {
                int nCmd = 1;

                // BitConverter uses the machine byte order; on a little-endian host 1 becomes the
                // bytes 01 00 00 00.
                byte[] baCmd = BitConverter.GetBytes((uint)nCmd);

                // With nCmd fixed at 1 the flag starts true, so the request is always sent.
                bool sucCmd = (nCmd != 0);

                if (sucCmd)
                {
                    sucCmd = await RequestCmd(coeItemCmd, coeItemCmdStatus, baCmd);
                }

                if (sucCmd)
                {
                    // Both completion states are accepted as ready; which of the two was reached
                    // is decided afterwards from the response.
                    VerifyResult verifyRet = await WaitCmdForReady(coeItemCmdStatus, new byte[] { CoE.CoeCmdStatus_CmdCompletedNoErrorRespDataAvailable, CoE.CoeCmdStatus_CmdCompletedErrorRespDataAvailable });

                    // When no response can be read, or its status is not an error, the result of
                    // the wait is returned unchanged.
                    CommandCheckResponse cmdCheckRes = await GetCommandCheckResponse(coeItemCmdResponse, channelNr);
                    if (cmdCheckRes != null)
                    {
                        if (cmdCheckRes.status == CoE.CoeCmdStatus_CmdCompletedErrorRespDataAvailable)
                        {
                            string sErrInfo = null;
                            if (cmdCheckRes.nErrCode == CommandCheckErr_AxisNotReady)
                            {
                                sErrInfo = string.Format(Strings.Axis_is_not_ready + " (0x{0:X8})", cmdCheckRes.nErrCode);
                            }
                            else if (cmdCheckRes.nErrCode == CommandCheckErr_AxisFault)
                            {
                                sErrInfo = string.Format(Strings.Axis_is_fault + " (0x{0:X8})", cmdCheckRes.nErrCode);
                            }
                            else if (cmdCheckRes.nErrCode == CommandCheckErr_AxisInOperation)
                            {
                                sErrInfo = string.Format(Strings.Axis_is_in_operation + " (0x{0:X8})", cmdCheckRes.nErrCode);
                            }
                            else if (cmdCheckRes.nErrCode == CommandCheckErr_AxisPendingEnable)
                            {
                                sErrInfo = string.Format(Strings.Axis_is_pending_enable + " (0x{0:X8})", cmdCheckRes.nErrCode);
                            }
                            else if (cmdCheckRes.nErrCode == AdvancedTuningCheckErr_UnsupportedMotorType)
                            {
                                sErrInfo = string.Format(Strings.Unsupported_motor_type_or_moto + " (0x{0:X8})", cmdCheckRes.nErrCode);
                            }
                            else
                            {
                                sErrInfo = string.Format("0x{0:X8}", cmdCheckRes.nErrCode);
                            }

                            // The wait result is replaced by an invalid result whose message names
                            // the command's ActionName and the error text built above.
                            verifyRet.IsValid = false;
                            verifyRet.ErrMessage = string.Format(Strings.Command_0_is_completed_but_wit, dmCommand.ActionName, sErrInfo);
                        }
                    }

                    return verifyRet;
                }
            }

            return null;
        }

        /// <summary>
        /// Nothing happens unless the command, the Bode model and the input model are all non-null.
        /// The suggested values are calculated from the input and Bode models, then formatted into
        /// the command's result rows by key.
        /// </summary>
        internal void UpdateAdvancedTuningResult(IDriveTree drvTree, List<ParaData> _parameters, DMCommandModel dmCommand, DMAdvancedTuningBodePlotModel bodePlotModel, DMAdvancedTuningInputModel advancedTuningInputModel, int nChannelNr)
        {
            if (dmCommand != null &&  bodePlotModel != null && advancedTuningInputModel != null)
            {
                // drvTree must be a DMInverterChannelType with a Block[0], or the cast and
                // indexing throw.
                DMAdvancedTuningOutputModel blockDataOutput = (drvTree as DMInverterChannelType).Block[0].AdvancedTuningOutput;


                // The rows below are filled from this calculated output.
                blockDataOutput = DMAdvancedTuning.CalcCSharp(advancedTuningInputModel, bodePlotModel);


                // update command model results
                for (int nIndex = 0; nIndex < dmCommand.Results.Count; nIndex++)
                {
                    // Results must be non-null here; the builder leaves it null when the config
                    // object has no items. Rows whose key matches no case below keep their value.
                    DMCommandResultItem item = dmCommand.Results[nIndex];

                    switch (item.Key)
                    {
                        case "mechanicSystem":
                            item.Value = DMUtil.GetDescription(blockDataOutput.IdentifiedStructure);
                            break;

                        case "LoadInertiaMass":
                            item.Value = blockDataOutput.TotalInertiaMass.ToString(TcLogic.CurrentCulture);
                            break;

                        case "VelocityControl_Kp":
                            item.Value = blockDataOutput.SuggestedKp.ToString(TcLogic.CurrentCulture);
                            break;

                        case "VelocityControl_Tn":
                            item.Value = blockDataOutput.SuggestedTn.ToString(TcLogic.CurrentCulture);
                            break;

                        case "PositionControl_Kv":
                            item.Value = blockDataOutput.SuggestedKv.ToString(TcLogic.CurrentCulture);
                            break;
                    }
                }

            }
        }


        /// <summary>
        /// Acts only when the cause is Motor_Select or Motor_Reset. It changes config entries at
        /// subindex 5 and above, together with their startup-list init commands, and returns how
        /// many init commands were created, updated or removed. Any exception is reported and the
        /// count reached so far is returned.
        /// </summary>
        int CheckAndSetSetValueForAdvancedTuningConfigParas(DMInverterChannelType drvChannel, AxisMainBuilderCause axisMainBuilderCause)
        {
            int nCountUpdated = 0;
            try
            {
                if (axisMainBuilderCause == AxisMainBuilderCause.Motor_Select || axisMainBuilderCause == AxisMainBuilderCause.Motor_Reset)
                {
                    // The channel is reset with InitReset before its offline parameter list is
                    // read.
                    TcLogic.InitReset(drvChannel, false);

                    // The config object is looked up in the offline list with the same
                    // 0x400-per-channel offset.
                    CoEData coeCmdConfigPara = TcLogic.GetOfflineParameterlist().FirstOrDefault(p => ((CoEData)p).Index == INDEX_Advancedtuning_Config + 0x0400 * drvChannel.ChnId) as CoEData;

                    // Whether the CRC can be refreshed is read before anything changes; the
                    // refresh only runs later if an entry was counted.
                    bool bCRCRefresh = TcLogic.Startuplist.CanRefreshCRC();

                    if (coeCmdConfigPara != null)
                    {
                        if (axisMainBuilderCause == AxisMainBuilderCause.Motor_Select)
                        {
                            bool? bSlotCfgMotor = null;
                            // The motor slot moves by GetSlotOffsetAtAnotherChannel for each
                            // channel.
                            int nSlotNrMotor = SlotNr_Motor + drvChannel.ChnId * GetSlotOffsetAtAnotherChannel();

                            // A null answer leaves every entry unchanged on Motor_Select. True
                            // writes 0.01, 0.01, 0.02 and 0.01 to subindices 5 to 8; false writes
                            // 360, 360, 60 and 30.
                            bSlotCfgMotor = TcLogic.SlotsManager.IsSlotWithModuleConfigured(nSlotNrMotor, ModuleId_Motor_SynLin);

                            if (bSlotCfgMotor.HasValue)
                            {
                                // Each item is cast to CoEDataItem by the foreach, so the list
                                // must hold only that type.
                                foreach (CoEDataItem coeDataItem in coeCmdConfigPara.Items)
                                {
                                    if (coeDataItem.SubIndex.HasValue)
                                    {
                                        // Subindices above 8 are visited but get no value, so
                                        // bReadValue stays false and they are not counted.
                                        if (coeDataItem.SubIndex.Value >= 5)
                                        {
                                            if (bSlotCfgMotor.Value)
                                            {
                                                bool bReadValue = false;
                                                if (coeDataItem.SubIndex.Value == 5)
                                                {
                                                    // The value is formatted in the same culture the
                                                    // setter parses with, so 0.01 keeps a matching
                                                    // decimal separator.
                                                    bReadValue = coeDataItem.SetDisplayValue(WhichValue.SetValue, (0.01).ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture);
                                                }
                                                if (coeDataItem.SubIndex.Value == 6)
                                                {
                                                    bReadValue = coeDataItem.SetDisplayValue(WhichValue.SetValue, (0.01).ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture);
                                                }
                                                if (coeDataItem.SubIndex.Value == 7)
                                                {
                                                    bReadValue = coeDataItem.SetDisplayValue(WhichValue.SetValue, (0.02).ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture);
                                                }
                                                if (coeDataItem.SubIndex.Value == 8)
                                                {
                                                    bReadValue = coeDataItem.SetDisplayValue(WhichValue.SetValue, (0.01).ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture);
                                                }
                                                if (bReadValue)
                                                {
                                                    // Only CreateNew and UpdateExisted count as a
                                                    // change; any other result of EnsureCoEInitCmd
                                                    // leaves the count as it is.
                                                    Tuple<EthernCATSlaveMailboxCoEInitCmd, Startuplist.EnsureInitCmdRet> retManageStartlInitCmd = TcLogic.Startuplist.EnsureCoEInitCmd(coeDataItem, false);
                                                    if (retManageStartlInitCmd.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || retManageStartlInitCmd.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                                                    {
                                                        nCountUpdated++;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                bool bReadValue = false;
                                                if (coeDataItem.SubIndex.Value == 5)
                                                {
                                                    bReadValue = coeDataItem.SetDisplayValue(WhichValue.SetValue, (360).ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture);
                                                }
                                                if (coeDataItem.SubIndex.Value == 6)
                                                {
                                                    bReadValue = coeDataItem.SetDisplayValue(WhichValue.SetValue, (360).ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture);
                                                }
                                                if (coeDataItem.SubIndex.Value == 7)
                                                {
                                                    bReadValue = coeDataItem.SetDisplayValue(WhichValue.SetValue, (60).ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture);
                                                }
                                                if (coeDataItem.SubIndex.Value == 8)
                                                {
                                                    bReadValue = coeDataItem.SetDisplayValue(WhichValue.SetValue, (30).ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture);
                                                }
                                                if (bReadValue)
                                                {
                                                    Tuple<EthernCATSlaveMailboxCoEInitCmd, Startuplist.EnsureInitCmdRet> retManageStartlInitCmd = TcLogic.Startuplist.EnsureCoEInitCmd(coeDataItem, false);
                                                    if (retManageStartlInitCmd.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || retManageStartlInitCmd.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                                                    {
                                                        nCountUpdated++;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (axisMainBuilderCause == AxisMainBuilderCause.Motor_Reset)
                        {
                            // On reset, each writable entry at subindex 5 or above gets its
                            // default value copied into SetValue as raw bytes, and its startup
                            // init command is removed. It is counted only when RemoveCoEInitCmd
                            // returns non-null; read-only entries are skipped.
                            foreach (CoEDataItem coeDataItem in coeCmdConfigPara.Items)
                            {
                                if (!coeDataItem.IsReadOnly)
                                {
                                    if (coeDataItem.SubIndex.HasValue)
                                    {
                                        if (coeDataItem.SubIndex.Value >= 5)
                                        {
                                            byte[] baValueFactory = coeDataItem.GetBinaryArrFromValue(WhichValue.DefaultValue);
                                            if (baValueFactory != null)
                                            {
                                                coeDataItem.SetValueFromBinaryArr(WhichValue.SetValue, baValueFactory);
                                                if (TcLogic.Startuplist.RemoveCoEInitCmd(coeDataItem) != null)
                                                {
                                                    nCountUpdated++;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // The startup list is saved, and the CRC refreshed if allowed, only when
                        // at least one init command changed; with a count of zero nothing is
                        // written.
                        if (nCountUpdated > 0)
                        {
                            TcLogic.SaveStartuplist(false, false);

                            if (bCRCRefresh)
                            {
                                TcLogic.RefreshCRC();
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                // ToString gives the exception type, its message and the stack trace, and the
                // whole text is reported as an error.
                string message = string.Format("{0}", ex.ToString());
                WriteReport(message, ReportType.Error);
            }

            return nCountUpdated;
        }

        /// <summary>
        /// Returns VeloAndTorqueInterface when the drive has the AutotuningTorqueOffsetRemote
        /// parameter; otherwise it returns VeloInterface.
        /// </summary>
        public AutotuningFirmwareInterface CheckAutotuningFirmwareInterface(IDriveTree drvTree, List<ParaData> _parameters)
        {
            AutotuningFirmwareInterface ret = AutotuningFirmwareInterface.VeloInterface;

            ParaData paraData = GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.AutotuningTorqueOffsetRemote, 0);
            if (paraData != null)
            {
                ret = AutotuningFirmwareInterface.VeloAndTorqueInterface;
            }

            return ret;
        }
    }
}
