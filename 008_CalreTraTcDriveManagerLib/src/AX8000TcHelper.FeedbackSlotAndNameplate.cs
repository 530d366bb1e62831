/*
 * Selects and configures the feedback-module slot for a drive channel, and turns feedback database
 * models into CoE parameter values that are written both to the startup list and to the feedback's
 * DMCalc CoE record. ConfigChannelFeedbackSlot maps the absolute/relative position interfaces and
 * the rotary/linear kind to a module ID, then hands it to the slots manager through
 * GetFeedbackSlotNr. SetFeedbackParameter maps datasheet values into the parameter list and then
 * runs SetFeedbackCalcParameter, which derives detail, power, reset, operation-mode and inversion
 * values. The nameplate methods move electronic datasheet bytes between the drive and NAMEPLATE
 * objects through download/upload calls. The Is*Encoder helpers report which module a feedback
 * slot currently holds.
 */
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcBaseData;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveBase.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CalreTra.TcDriveManagerLib
{
    public partial class AX8000TcHelper : CoETcDriveHelperBase, ITcDriveHelper
    {
        /// <summary>
        /// Returns false when dmFeedback is null or has no FeedbackModel, and in that case no slot
        /// is touched. Otherwise it always calls the slots manager, even when no branch below
        /// matched and the default module ID is kept.
        /// </summary>
        private bool ConfigChannelFeedbackSlot(int nChn, DMFeedbackType dmFeedback, FeedbackTypeFeedbackUse feedbackUse)
        {
            if (dmFeedback != null &&
                dmFeedback.FeedbackDatabaseModel is FeedbackModel feedback)
            {
                // This is the fallback for interfaces not listed below, such as SSI, and for the
                // no-interface case when the relative interface is neither TTL nor HTL.
                uint feedbackModuleId = ModuleId_Feedback_OCT_Rotary;
                if (feedback.AbsolutePositionInterface == AbsolutePositionInterfaceType.Item30Privalixinternal)
                {
                    feedbackModuleId = ModuleId_Feedback_OCT_Rotary;
                    // Each interface family picks its rotary ID first and switches to the linear
                    // ID only for KindType.Item1Linear, so any other kind value counts as rotary.
                    if (feedback.Kind == KindType.Item1Linear)
                        feedbackModuleId = ModuleId_Feedback_OCT_Linear;
                }
                else if (feedback.AbsolutePositionInterface == AbsolutePositionInterfaceType.Item3EnDat22)
                {
                    feedbackModuleId = ModuleId_Feedback_EnDat22_Rotary;
                    if (feedback.Kind == KindType.Item1Linear)
                        feedbackModuleId = ModuleId_Feedback_EnDat22_Linear;
                }
                else if (feedback.AbsolutePositionInterface == AbsolutePositionInterfaceType.Item5BiSSC ||
                         feedback.AbsolutePositionInterface == AbsolutePositionInterfaceType.Item6BiSSCunidirectional)
                {
                    feedbackModuleId = ModuleId_Feedback_BiSSC_Rotary;
                    if (feedback.Kind == KindType.Item1Linear)
                        feedbackModuleId = ModuleId_Feedback_BiSSC_Linear;
                }
                else if (feedback.AbsolutePositionInterface == AbsolutePositionInterfaceType.Item12EnDat302wire)
                {
                    feedbackModuleId = ModuleId_Feedback_EnDat30_Rotary;
                    if (feedback.Kind == KindType.Item1Linear)
                        feedbackModuleId = ModuleId_Feedback_EnDat30_Linear;
                }
                else if (feedback.AbsolutePositionInterface == AbsolutePositionInterfaceType.Item0Nointerface)
                {
                    // An incremental module is chosen only when there is no absolute interface and
                    // the relative interface is TTL 5V or HTL.
                    if (feedback.RelativePositionInterface == RelativePositionInterfaceType.Item2IncrementalTTL5V ||
                        feedback.RelativePositionInterface == RelativePositionInterfaceType.Item6IncrementalHTL)
                    {
                        feedbackModuleId = ModuleId_Feedback_Incremental_Rotary;

                        if (feedback.Kind == KindType.Item1Linear)
                            feedbackModuleId = ModuleId_Feedback_Incremental_Linear;
                    }
                }

                // ModuleChanged and NoChnange both count as success, because the slot ends up
                // holding the wanted module either way. Every other result returned by ConfigSlot
                // yields false.
                SlotsManager.EnsureSlotRet ensureSlotRet = ConfigChannelFeedbackSlotWithModuleId(nChn, feedbackUse, feedbackModuleId);
                return ensureSlotRet == SlotsManager.EnsureSlotRet.ModuleChanged || ensureSlotRet == SlotsManager.EnsureSlotRet.NoChnange;
            }

            return false;
        }


        /// <summary>
        /// Resolves the physical slot for the channel and feedback use, then asks the shared slots
        /// manager to ensure that this module sits in it. The manager's result is passed on
        /// unchanged.
        /// </summary>
        private SlotsManager.EnsureSlotRet ConfigChannelFeedbackSlotWithModuleId(int nChn, FeedbackTypeFeedbackUse feedbackUse, uint feedbackModuleId)
        {
            int nSlot = GetFeedbackSlotNr(nChn, feedbackUse);
            return TcLogic.SlotsManager.ConfigSlot(nSlot, feedbackModuleId);
        }

        /// <summary>
        /// Returns 0 on success. It returns 771 when there is no FeedbackType, 772 when the model
        /// or parameter list is missing, and 773 when no datasheet mapping exists for this
        /// interface combination. It keeps 1 when drvTree is not an inverter channel.
        /// </summary>
        private long SetFeedbackParameter(IDriveTree drvTree, DMFeedbackType dmFeedback, Startuplist startuplist, List<ParaData> _parameters, FeedbackTypeFeedbackUse feedbackUse)
        {
            long ret = 1;

            try
            {
                if (drvTree is DMInverterChannelType axis)
                {
                    if (dmFeedback != null
                        && dmFeedback.DatabaseType is FeedbackType feedbackType)
                    {
                        if (dmFeedback.FeedbackDatabaseModel is FeedbackModel feedback
                            && dmFeedback.DatabaseParameters is List<FeedbackParameterType> feedbackParameters)
                        {
                            // The mapping is keyed by both position interfaces, the feedback use,
                            // rotary or not, and the channel, so the same encoder can map
                            // differently on another channel or use.
                            FeedbackDataSheetMapping mapping = GetFeedbackDataSheetMapping(feedback.AbsolutePositionInterface,
                                feedback.RelativePositionInterface, feedbackUse, feedbackType.IsRotary, axis.ChnId);
                            if (mapping != null)
                            {
                                // Datasheet values must be mapped into _parameters first, because
                                // SetFeedbackCalcParameter reads and writes those same parameter
                                // objects.
                                MappingParaWithFeedbackDatasheet(_parameters, feedbackParameters, mapping);
                                SetFeedbackCalcParameter(axis, dmFeedback, startuplist, _parameters);
                                ret = 0;
                            }
                            else
                            {
                                ret = 773;
                            }
                        }
                        else
                        {
                            ret = 772;
                        }
                    }
                    else
                    {
                        ret = 771;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }

            return ret;
        }

        /// <summary>
        /// Rebuilds dmFeedback.Calc from scratch and fills it with every CoE value it derives. Each
        /// value also goes into the startup list, so the caller's startuplist and _parameters are
        /// changed in place. Nothing happens unless drvTree is an inverter channel and the feedback
        /// has a FeedbackModel.
        /// </summary>
        private void SetFeedbackCalcParameter(IDriveTree drvTree, DMFeedbackType dmFeedback, Startuplist startuplist, List<ParaData> _parameters)
        {
            if (drvTree is DMInverterChannelType axis)
            {
                if (dmFeedback != null && dmFeedback.FeedbackDatabaseModel is FeedbackModel feedback)
                {
                    // A new DMCalc replaces any earlier one, so values calculated on a previous
                    // run are dropped and not merged.
                    dmFeedback.Calc = new DMCalc() { CoE = new DMCalcCoE() };

                    if (dmFeedback.FeedbackUse == FeedbackTypeFeedbackUse.Commutation)
                    {
                        bool isAbsFBUsed = feedback.AbsolutePositionInterface != AbsolutePositionInterfaceType.Item0Nointerface &&
                            feedback.AbsolutePositionInterface != AbsolutePositionInterfaceType.Item0Nointerface;
                        bool isIncFBUsed = feedback.RelativePositionInterface != RelativePositionInterfaceType.Item0Nointerface;
                        // For commutation feedback with any absolute or relative interface, the
                        // code writes subindex 4 of the per-axis command object at 0x3143 + 0x400
                        // * channel. For example, channel 1 gives 0x3543.
                        if (isAbsFBUsed || isIncFBUsed)
                        {
                            int feedbackIndex = 0x3143 + (0x400 * axis.ChnId);//0x3143(Axis.{x}.Param.Command1) + (0x400 * axis_n)

                            int subIndex = 4;
                            string value = "1";
                            // It prefers enum value 4 when the parameter definition offers an enum
                            // entry with that value. If the item, its enum list or that entry is
                            // missing, it keeps "1".
                            EnumInfoType resetRelToInc2 = LookupCoEDataItem(_parameters, feedbackIndex, subIndex)?.EnumInfos?.FirstOrDefault(e => e.Enum == 4);
                            if (resetRelToInc2 != default)
                                value = "4";

                            SetValueInStartuplistAndDMCalcCoE(dmFeedback.Calc.CoE, startuplist, _parameters, feedbackIndex, subIndex, value);
                        }
                    }

                    // BiSS-C and SSI encoders share the detail-object handling below. The power
                    // flag is subindex 2, and the bit-padding values follow the data layout and
                    // the kind.
                    if (feedback.AbsolutePositionInterface == AbsolutePositionInterfaceType.Item5BiSSC ||
                        feedback.AbsolutePositionInterface == AbsolutePositionInterfaceType.Item6BiSSCunidirectional ||
                        feedback.AbsolutePositionInterface == AbsolutePositionInterfaceType.Item10SSIbinary)
                    {
                        // Feedback2 sits 0x20 above Feedback1 in each axis block. For example,
                        // Feedback2 on channel 1 gives 0x32EF + 0x400 + 0x20 = 0x370F.
                        int detailIndex = 0x32EF + (0x400 * axis.ChnId);//0x32EF(Feedback1.Detail) and 0x330F(Feedback2.Detail) + (0x400 * axis_n)
                        if (dmFeedback.FeedbackUse == FeedbackTypeFeedbackUse.Feedback2)
                            detailIndex += 0x20;

                        // Writes 1 only for a 5 V supply without sense and 0 for every other
                        // supply type.
                        int value_IsPowerFromIF = (int)(feedback.PowerManagement.PowerSupply == FeedbackPowerSupplyType.Item35Vwithoutsense ? 1 : 0);
                        SetValueInStartuplistAndDMCalcCoE(dmFeedback.Calc.CoE, startuplist, _parameters, detailIndex, 2, value_IsPowerFromIF.ToString());

                        if (feedback.Kind == KindType.Item0Rotatory)
                        {
                            // A missing resolution or clock-cycle value counts as 0, and ValueInSI
                            // is truncated to an int.
                            int resolutionMultiPos = feedback.AbsolutePositionData.ResolutionMultiPos != default ? (int)feedback.AbsolutePositionData.ResolutionMultiPos.ValueInSI : 0;
                            int resolutionSinglePos = feedback.AbsolutePositionData.ResolutionSinglePos != default ? (int)feedback.AbsolutePositionData.ResolutionSinglePos.ValueInSI : 0;
                            int numberOfClockCyclesForMultiPos = feedback.AbsolutePositionData.NumberOfClockCyclesForMultiPos != default ? (int)feedback.AbsolutePositionData.NumberOfClockCyclesForMultiPos.ValueInSI : 0;
                            int numberOfClockCyclesForSinglePos = feedback.AbsolutePositionData.NumberOfClockCyclesForSinglePos != default ? (int)feedback.AbsolutePositionData.NumberOfClockCyclesForSinglePos.ValueInSI : 0;

                            // Extra clock cycles beyond the data bits. For example, 16 + 26 clock
                            // cycles against 12 + 23 resolution bits gives 42 - 35 = 7.
                            int multiTurnAddBits = numberOfClockCyclesForMultiPos + numberOfClockCyclesForSinglePos - (resolutionMultiPos + resolutionSinglePos);

                            // In the left-aligned layout the surplus goes to subindex 7, and
                            // subindexes 5 and 6 are set to 0. In the right-aligned layout it goes
                            // to subindex 6. Any other layout writes none of these three.
                            if (feedback.AbsolutePositionData.BiSS.DataLayout == FeedbackDataLayoutType.Item0Msbfirstleftalignedmultipositionsinglepositionstatuscrcmcd)
                            {
                                SetValueInStartuplistAndDMCalcCoE(dmFeedback.Calc.CoE, startuplist, _parameters, detailIndex, 5, (0).ToString());
                                SetValueInStartuplistAndDMCalcCoE(dmFeedback.Calc.CoE, startuplist, _parameters, detailIndex, 6, (0).ToString());
                                SetValueInStartuplistAndDMCalcCoE(dmFeedback.Calc.CoE, startuplist, _parameters, detailIndex, 7, multiTurnAddBits.ToString());
                            }
                            else if (feedback.AbsolutePositionData.BiSS.DataLayout == FeedbackDataLayoutType.Item1Msbfirstrightalignedmultipositionsinglepositionstautscrc)
                            {
                                SetValueInStartuplistAndDMCalcCoE(dmFeedback.Calc.CoE, startuplist, _parameters, detailIndex, 5, (0).ToString());
                                SetValueInStartuplistAndDMCalcCoE(dmFeedback.Calc.CoE, startuplist, _parameters, detailIndex, 6, multiTurnAddBits.ToString());
                                SetValueInStartuplistAndDMCalcCoE(dmFeedback.Calc.CoE, startuplist, _parameters, detailIndex, 7, (0).ToString());
                            }
                        }
                        else if (feedback.Kind == KindType.Item1Linear)
                        {
                            int resolutionSinglePos = feedback.AbsolutePositionData.ResolutionSinglePos != default ? (int)feedback.AbsolutePositionData.ResolutionSinglePos.ValueInSI : 0;
                            int numberOfClockCyclesForSinglePos = feedback.AbsolutePositionData.NumberOfClockCyclesForSinglePos != default ? (int)feedback.AbsolutePositionData.NumberOfClockCyclesForSinglePos.ValueInSI : 0;

                            // For example, 40 single-position clock cycles against 32 resolution
                            // bits gives 8.
                            int multiTurnAddBits = numberOfClockCyclesForSinglePos - resolutionSinglePos;

                            if (feedback.AbsolutePositionData.BiSS.DataLayout == FeedbackDataLayoutType.Item0Msbfirstleftalignedmultipositionsinglepositionstatuscrcmcd)
                            {
                                SetValueInStartuplistAndDMCalcCoE(dmFeedback.Calc.CoE, startuplist, _parameters, detailIndex, 6, (0).ToString());
                                SetValueInStartuplistAndDMCalcCoE(dmFeedback.Calc.CoE, startuplist, _parameters, detailIndex, 7, (0).ToString());
                                SetValueInStartuplistAndDMCalcCoE(dmFeedback.Calc.CoE, startuplist, _parameters, detailIndex, 8, multiTurnAddBits.ToString());
                            }
                            else if (feedback.AbsolutePositionData.BiSS.DataLayout == FeedbackDataLayoutType.Item1Msbfirstrightalignedmultipositionsinglepositionstautscrc)
                            {
                                SetValueInStartuplistAndDMCalcCoE(dmFeedback.Calc.CoE, startuplist, _parameters, detailIndex, 6, (0).ToString());
                                SetValueInStartuplistAndDMCalcCoE(dmFeedback.Calc.CoE, startuplist, _parameters, detailIndex, 7, multiTurnAddBits.ToString());
                                SetValueInStartuplistAndDMCalcCoE(dmFeedback.Calc.CoE, startuplist, _parameters, detailIndex, 8, (0).ToString());
                            }
                        }
                    }

                    // Pure incremental TTL or HTL feedback, with no absolute interface, gets its
                    // source, power and reset values written into the detail object.
                    if (feedback.AbsolutePositionInterface == AbsolutePositionInterfaceType.Item0Nointerface)
                    {
                        if (feedback.RelativePositionInterface == RelativePositionInterfaceType.Item2IncrementalTTL5V ||
                            feedback.RelativePositionInterface == RelativePositionInterfaceType.Item6IncrementalHTL)
                        {
                            int detailIndex = 0x32EF + (0x400 * axis.ChnId);//0x32EF(Feedback1.Detail) and 0x330F(Feedback2.Detail) + (0x400 * axis_n)
                            if (dmFeedback.FeedbackUse == FeedbackTypeFeedbackUse.Feedback2)
                                detailIndex += 0x20;

                            //Source
                            int subIndex = 3;
                            string value = "0";//INDUSTRIAL_INC_ENC(0) / Analog_Hall(2)
                            // HTL selects source 1. TTL keeps 0.
                            if (feedback.RelativePositionInterface == RelativePositionInterfaceType.Item6IncrementalHTL)
                                value = "1";//DIGITAL_Hall(1)

                            SetValueInStartuplistAndDMCalcCoE(dmFeedback.Calc.CoE, startuplist, _parameters, detailIndex, subIndex, value);

                            //Power
                            if (feedback.PowerManagement != null)
                            {
                                int value_PowerSource = 0;//No calc
                                if (feedback.PowerManagement.PowerSupply == FeedbackPowerSupplyType.Item35Vwithoutsense)
                                    value_PowerSource = 1;//Supplied by interface(SinCos)
                                else if (feedback.PowerManagement.PowerSupply == FeedbackPowerSupplyType.Item0Novoltage)
                                    value_PowerSource = 2;//Externally

                                SetValueInStartuplistAndDMCalcCoE(dmFeedback.Calc.CoE, startuplist, _parameters, detailIndex, 2, value_PowerSource.ToString());
                            }

                            //Reset
                            {
                                // The reset value always goes to the Feedback1 detail object of
                                // this channel, even when the feedback use is Feedback2.
                                detailIndex = 0x32EF + (0x400 * axis.ChnId);//0x32EF(Feedback1.Detail) + (0x400 * axis_n)

                                subIndex = 7;
                                value = "0.8";
                                SetValueInStartuplistAndDMCalcCoE(dmFeedback.Calc.CoE, startuplist, _parameters, detailIndex, subIndex, value);
                            }
                        }
                    }

                    // For commutation feedback, the first operation-mode parameter is set to "8"
                    // only if it is a writable CoE item and SetDisplayValue accepts the value.
                    // Only then is an init command ensured and copied into Calc.
                    if (dmFeedback.FeedbackUse == FeedbackTypeFeedbackUse.Commutation)
                    {
                        var displayOperationModes = GetOperationModeParameters(axis, _parameters);
                        if (displayOperationModes != default)
                        {
                            // FirstOrDefault on a non-empty sequence takes the first tuple. This
                            // relies on GetOperationModeParameters returning at least one entry
                            // whenever it is not default.
                            ParaData op = displayOperationModes.FirstOrDefault().Item1;
                            if (op is CoEDataItem dataItem &&
                                !dataItem.IsReadOnly)
                            {
                                string opModeFeedbackBased = "8";
                                if (dataItem.SetDisplayValue(WhichValue.SetValue, opModeFeedbackBased, TcLogic.CurrentCulture))
                                {
                                    var result = startuplist.EnsureCoEInitCmd(dataItem, false);
                                    if (result != null)
                                    {
                                        EnsureCopiedInitCmdInCalCoE(dmFeedback.Calc.CoE, result.Item1);
                                    }
                                }
                            }
                        }
                    }
                    
                    // The commutation feedback resets the Feedback1 invert flag to its default
                    // value, and Feedback2 resets the Feedback2 flag. Read-only or missing items
                    // are skipped.
                    var axisFeedbackData1 = dmFeedback.FeedbackUse == FeedbackTypeFeedbackUse.Commutation ?
                        GetParamterPerDMPropName(axis, _parameters, "AxisMain_InvertFeedback1", 0) as CoEDataItem : default;
                    if (axisFeedbackData1 != default && !axisFeedbackData1.IsReadOnly)
                    {
                        // The default value is written back to SetValue, so the startup list
                        // carries the non-inverted default and not whatever value was set before.
                        axisFeedbackData1.SetValue = axisFeedbackData1.DefaultValue;
                        var result = startuplist.EnsureCoEInitCmd(axisFeedbackData1, false);
                        if (result != null)
                        {
                            EnsureCopiedInitCmdInCalCoE(dmFeedback.Calc.CoE, result.Item1);
                        }
                    }
                    var axisFeedbackData2 = dmFeedback.FeedbackUse == FeedbackTypeFeedbackUse.Feedback2 ?
                        GetParamterPerDMPropName(axis, _parameters, "AxisMain_InvertFeedback2", 0) as CoEDataItem : default;
                    if (axisFeedbackData2 != default && !axisFeedbackData2.IsReadOnly)
                    {
                        axisFeedbackData2.SetValue = axisFeedbackData2.DefaultValue;
                        var result = startuplist.EnsureCoEInitCmd(axisFeedbackData2, false);
                        if (result != null)
                        {
                            EnsureCopiedInitCmdInCalCoE(dmFeedback.Calc.CoE, result.Item1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the electronic nameplate of the channel's feedback from the device. It downloads
        /// the connector selection first, so the drive knows where to read. It then uploads the
        /// datasheet object at 0x32E4 + 0x400 * channel. Null is returned when any step fails or
        /// the file-presence flag is 0.
        /// </summary>
        public async Task<NAMEPLATE> ReadNamePlate(IDriveTree drvTree)
        {
            if (drvTree != default && drvTree is DMInverterChannelType axis)
            {
                int nChn = axis.ChnId;
                var reportSrc = DriveLogic.GetReportSrc(drvTree);
                // This works on the offline parameter list, so the uploaded values land in those
                // shared parameter objects.
                List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                if (GetParamterPerDMPropName(drvTree, _parameters, "Feedback1_ElectronicNameplateConnector", 0) is CoEDataItem feedback1_ElectronicNameplateConnector)
                {
                    await TcLogic.DownloadParameter(feedback1_ElectronicNameplateConnector);
                    int nIndexDataSheet = 0x32E4/*13028(Axis.{x}.Param.ElectronicNameplate)*/ + (0x400/*1024(per axis_n)*/ * nChn);
                    // The cast to CoEData inside the lambda assumes every entry in the list is
                    // CoEData.
                    CoEData? coeDataDataSheet = _parameters.FirstOrDefault(p => ((CoEData)p).Index == nIndexDataSheet) as CoEData;
                    if (coeDataDataSheet != null)
                    {
                        await TcLogic.UploadParameter(coeDataDataSheet);
                        // Items are taken by position: the item at position 1 is the file-presence
                        // flag and the item at position 2 holds the datasheet bytes. The bytes are
                        // parsed only when the flag is non-zero.
                        if (coeDataDataSheet.Items[1] is CoEDataItem PresenceOfTheFileOnTheFeedback &&
                            PresenceOfTheFileOnTheFeedback.TryGetDoubleValueInUnit(WhichValue.ActValue, TcLogic.CurrentCulture, true) is double isPresenceOfTheFileOnTheFeedback &&
                            (int)isPresenceOfTheFileOnTheFeedback != 0 &&
                            coeDataDataSheet.Items[2] is CoEDataItem dataSheetHexArr &&
                            dataSheetHexArr.GetBinaryArrFromValue(WhichValue.ActValue) is byte[] coeEdsArr)
                        {
                            return ElectronicDataSheet.GetNamePlate(coeEdsArr, CoE.Encoding);
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Variant that reads a user nameplate from an already located datasheet object. For the
        /// EnDat 3.0 two-wire interface, the enable flag and the name data sit one item position
        /// later, at 2 and 3 instead of 1 and 2.
        /// </summary>
        private async Task<NAMEPLATE> ReadNamePlate(CoEData? coeDataDataSheet, AbsolutePositionInterfaceType absItf)
        {
            if (coeDataDataSheet != null)
            {
                await TcLogic.UploadParameter(coeDataDataSheet);
                // The direct cast throws if the item at that position is not a CoEDataItem, so the
                // null check below only covers a null entry.
                CoEDataItem? GeneralInformation_EnableUserNameplate = absItf == AbsolutePositionInterfaceType.Item12EnDat302wire ? (CoEDataItem)coeDataDataSheet.Items[2] : (CoEDataItem)coeDataDataSheet.Items[1];
                // A user nameplate is read only when the enable flag is exactly 1. Any other value
                // returns null.
                if (GeneralInformation_EnableUserNameplate != null &&
                    GeneralInformation_EnableUserNameplate.TryGetDoubleValueInUnit(WhichValue.ActValue, TcLogic.CurrentCulture, true) is double isEnableUserNameplate &&
                    (int)isEnableUserNameplate == 1)
                {
                    CoEDataItem? GeneralInformation_UserName = absItf == AbsolutePositionInterfaceType.Item12EnDat302wire ? (CoEDataItem)coeDataDataSheet.Items[3] : (CoEDataItem)coeDataDataSheet.Items[2];
                    if (GeneralInformation_UserName != null &&
                        GeneralInformation_UserName.GetBinaryArrFromValue(WhichValue.ActValue) is byte[] CoE_Eds_DriveName)
                    {
                        var ret = ElectronicDataSheet.GetNamePlate(CoE_Eds_DriveName, CoE.Encoding);

                        return ret;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Serializes the nameplate and writes it into subindex 2 of the datasheet object at 0x32E4
        /// + 0x400 * channel. It returns null when the channel, the nameplate, the serialized bytes
        /// or the target item are missing.
        /// </summary>
        public async Task<VerifyResult> WriteNamePlate(IDriveTree drvTree, List<ParaData> _parameters, NAMEPLATE nameplate)
        {
            if (drvTree != default && drvTree is DMInverterChannelType axis && nameplate != null)
            {
                byte[] bytes = ElectronicDataSheet.GetBytes(nameplate);
                if (bytes != null &&
                    drvTree != default && drvTree is DMInverterChannelType axis2)
                {
                    int nChn = axis2.ChnId;
                    int nIndex = 0x32E4/*13028(Axis.{x}.Param.ElectronicNameplate)*/ + (0x400/*1024(per axis_n)*/ * nChn);
                    int subIndex = 2;
                    var coeItem = LookupCoEDataItem(_parameters, nIndex, subIndex);
                    if (coeItem != null)
                    {
                        // The bytes are placed into SetValue starting at offset 0 and then
                        // downloaded.
                        coeItem.SetValueFromBinaryArr(WhichValue.SetValue, bytes, 0);
                        var result = await TcLogic.DownloadParameter(coeItem);
                        // After a valid download, the whole parent object is uploaded again to
                        // check what the device accepted. A non-zero upload code becomes an
                        // invalid result that carries the ADS/device error text.
                        if (result.IsValid)
                        {
                            long uploadRet = await TcLogic.UploadParameter(coeItem.GetTopPara());
                            if (uploadRet != 0)
                                return new VerifyResult() { IsValid = false, ErrMessage = TcLogic.GetAdsAndDevErrMessage(uploadRet) };
                            subIndex = 1;
                            var coeItemData1 = LookupCoEDataItem(_parameters, nIndex, subIndex);
                            if (coeItemData1 != null)
                            {
                                var data1 = coeItemData1.TryGetDoubleValueInUnit(WhichValue.ActValue, TcLogic.CurrentCulture, true);
                                // Subindex 1 is read back as a status. A missing value or a value
                                // of 0 gives an invalid result, and the two cases get different
                                // messages.
                                if (!data1.HasValue || (int)data1.Value == 0)
                                    return new VerifyResult() { IsValid = false, ErrMessage = data1.HasValue ? "Electronic data sheet data is invalid." : "No file state can be determined." };
                            }
                        }

                        // Also reached when the download failed or subindex 1 is missing, so the
                        // download result is then returned as it is.
                        return result;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Builds the command that stores the electronic datasheet on the feedback. It uses the
        /// object at 0x32ED + 0x400 * channel, with subindex 2 as command status and subindex 3 as
        /// the evaluated result. The command requires a user code. Null is returned if the channel
        /// or any of the three parameters is missing.
        /// </summary>
        public DMCommandModel GetSaveNameplateDMCommandModel(IDriveTree drvTree)
        {
            List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();

            if (drvTree != default && drvTree is DMInverterChannelType axis)
            {
                int nChn = axis.ChnId;
                int nIndex = 0x32ED/*13037(Axis.{x}.Param.ElectronicNameplate->hColaFeedback)*/ + (0x400/*1024(per axis_n)*/ * nChn);
                // The lookup uses the offline parameter list, so the command works on those shared
                // objects.
                var cmdPara = _parameters.FirstOrDefault(p => p.Index == nIndex) as CoEData; 
                // Items are matched by SubIndex, not by position, unlike the nameplate readers
                // above.
                CoEDataItem? statusPara = cmdPara != default ? (CoEDataItem)cmdPara.Items.FirstOrDefault(p => ((CoEDataItem)p).SubIndex == 2) : default;
                CoEDataItem? evaPara = cmdPara != default ? (CoEDataItem)cmdPara.Items.FirstOrDefault(p => ((CoEDataItem)p).SubIndex == 3) : default;
                if (cmdPara != default && statusPara != default && evaPara != default)
                {
                    return new DMCommandModel()
                    {
                        ActionName = Cmd_SaveElectronicDataSheet,
                        CommandPara = cmdPara,
                        CommandStatusPara = statusPara,
                        EvaluatedParaList = new List<ParaData>() { evaPara },
                        IsUserCodeRequired = true
                    };
                }
            }

            return null;
        }

        /// <summary>
        /// Channel 1 adds the slot offset to the Feedback1 or Feedback2 base slot. Every other
        /// channel number, including 0, uses the base slot unchanged.
        /// </summary>
        private static int GetFeedbackSlotNr(int nChn, FeedbackTypeFeedbackUse feedbackUse)
        {
            int slotNr = SlotNr_Feedback1;
            if (feedbackUse == FeedbackTypeFeedbackUse.Feedback2)
            {
                slotNr = SlotNr_Feedback2;
            }

            if (nChn == 1)
            {
                slotNr += GetSlotOffsetAtAnotherChannel();
            }

            return slotNr;
        }

        /// <summary>
        /// True when the feedback slot for this channel and use holds either the rotary or the
        /// linear EnDat 3.0 module. If TcLogic or SlotsManager is null, both results are null and
        /// the method returns false.
        /// </summary>
        private bool IsEnDat3Encoder(int nChn, FeedbackTypeFeedbackUse feedbackUse)
        {
            int nSlot = GetFeedbackSlotNr(nChn, feedbackUse);

            var b1 = TcLogic?.SlotsManager?.IsSlotWithModuleConfigured(nSlot, ModuleId_Feedback_EnDat30_Rotary);
            var b2 = TcLogic?.SlotsManager?.IsSlotWithModuleConfigured(nSlot, ModuleId_Feedback_EnDat30_Linear);

            return ((b1 != null && b1.Value) ||
                (b2 != null && b2.Value));
        }

        /// <summary>
        /// Checks the slot against the OCT module pair, rotary and linear, which is the same pair
        /// ConfigChannelFeedbackSlot uses for the internal absolute interface.
        /// </summary>
        private bool IsHiperfaceDSLEncoder(int nChn, FeedbackTypeFeedbackUse feedbackUse)
        {
            int nSlot = GetFeedbackSlotNr(nChn, feedbackUse);

            var b1 = TcLogic?.SlotsManager?.IsSlotWithModuleConfigured(nSlot, ModuleId_Feedback_OCT_Rotary);
            var b2 = TcLogic?.SlotsManager?.IsSlotWithModuleConfigured(nSlot, ModuleId_Feedback_OCT_Linear);

            return ((b1 != null && b1.Value) ||
                (b2 != null && b2.Value));
        }

        /// <summary>
        /// BiSS-C check for the slot. ConfigChannelFeedbackSlot chooses this module pair for both
        /// bidirectional and unidirectional BiSS-C.
        /// </summary>
        private bool IsBiSScEncoder(int nChn, FeedbackTypeFeedbackUse feedbackUse)
        {
            int nSlot = GetFeedbackSlotNr(nChn, feedbackUse);

            var b1 = TcLogic?.SlotsManager?.IsSlotWithModuleConfigured(nSlot, ModuleId_Feedback_BiSSC_Rotary);
            var b2 = TcLogic?.SlotsManager?.IsSlotWithModuleConfigured(nSlot, ModuleId_Feedback_BiSSC_Linear);

            return ((b1 != null && b1.Value) ||
                (b2 != null && b2.Value));
        }

        /// <summary>
        /// EnDat 2.2 check for the slot. A missing TcLogic or SlotsManager gives false, as in the
        /// other checks.
        /// </summary>
        private bool IsEnDat22Encoder(int nChn, FeedbackTypeFeedbackUse feedbackUse)
        {
            int nSlot = GetFeedbackSlotNr(nChn, feedbackUse);

            var b1 = TcLogic?.SlotsManager?.IsSlotWithModuleConfigured(nSlot, ModuleId_Feedback_EnDat22_Rotary);
            var b2 = TcLogic?.SlotsManager?.IsSlotWithModuleConfigured(nSlot, ModuleId_Feedback_EnDat22_Linear);

            return ((b1 != null && b1.Value) ||
                (b2 != null && b2.Value));
        }

        /// <summary>
        /// Incremental check for the slot. These modules are configured only for TTL or HTL
        /// feedback with no absolute interface.
        /// </summary>
        private bool IsIncEncoder(int nChn, FeedbackTypeFeedbackUse feedbackUse)
        {
            int nSlot = GetFeedbackSlotNr(nChn, feedbackUse);

            var b1 = TcLogic?.SlotsManager?.IsSlotWithModuleConfigured(nSlot, ModuleId_Feedback_Incremental_Rotary);
            var b2 = TcLogic?.SlotsManager?.IsSlotWithModuleConfigured(nSlot, ModuleId_Feedback_Incremental_Linear);

            return ((b1 != null && b1.Value) ||
                (b2 != null && b2.Value));
        }

        /// <summary>
        /// True only when some FPGA encoder instance lists the low 16 bits of the module ID and is
        /// marked scannable. Without an FPGA combination it returns false.
        /// </summary>
        private bool IsModuleConfiguredAndScannableInFPGA(ModuleType module, FPGAScanEncConfig fPGAFeedbackConfig)
        {
            if (fPGAFeedbackConfig?.FPGACombination != null)
            {
                // The module ident string is parsed as hex or decimal, and only its low word is
                // compared. Modules that differ only in the high word therefore match the same
                // instances.
                uint moduleIdLowWord = DMUtil.LowWord(Extra.ParseHexDecStringToUint(module.Type.ModuleIdent));
                return fPGAFeedbackConfig.FPGACombination.FPGAEncInstances.FirstOrDefault(f => f.ModuleLowWordIdList.Contains(moduleIdLowWord) && f.Scannable) != default;
            }

            return false;
        }
    }
}
