/*
 * Implements the stepper-channel operations of the drive helper: motor online evaluation,
 * detecting a connected motor and feedback from an electronic nameplate, setting up scope charts
 * from process-data entries, and reading the DC-link voltage and filter parameters. Each method
 * starts from the offline parameter list returned by TcLogic.GetOfflineParameterlist and looks up
 * CoE items by index and subindex. For the per-channel objects, the index is a base value plus a
 * per-channel offset, and the base chosen depends on whether TcLogic.ProtocalType is CoE_DS402 or
 * not. Online methods upload or download through TcLogic and await each step before the next.
 * Scope chart wrappers are cached per channel in dmDriveScopeChartWrapperList, so later calls
 * reuse and refresh them instead of adding duplicates.
 */
using CalreTra.TcBaseData;
using NameType = CalreTra.TcDriveBase.NameType;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveManagerLib;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace CalreTra.TcDriveManagerLib
{
    public partial class ELNewStepperDriveHelper : EL7TcDriveHelperBase, ITcDriveHelper
    {
        /// <summary>
        /// Writes the motor's datasheet values to the device, runs an evaluation command on the
        /// channel, and on success copies the measured resistance and inductance back into
        /// dmMotor.DatabaseParameters. It returns the VerifyResult of the command wait, or null
        /// when any precondition, lookup or command request fails.
        /// </summary>
        public override async Task<VerifyResult> OnlineEvaluateChannelMotor(IDriveTree drvTree, int nBlock, DMMotorType dmMotor, MainSupplyType mainSupplyType)
        {
            try
            {
                var rootDMDrive = IDriveTreeHelper.GetRootDMDrive(drvTree);
                // Runs only for an inverter channel whose root drive is online; any other tree
                // node falls through to the null result.
                if (drvTree is DMInverterChannelType drvChannel && rootDMDrive.Status.IsDriveOnline)
                {
                    // The command sequence is attempted only in the EtherCAT OP state; in any
                    // other phase nothing is written and null is returned.
                    if (rootDMDrive.Status.EtherCATState.Phase == EcAdsDef.EC_DEVICE_STATE_OP)
                    {
                        var dmAxis = drvChannel.Block[nBlock];
                        var nChn = drvChannel.ChnId;
                        if (dmMotor != null && dmMotor.DatabaseParameters != null)
                        {
                            // The mapping links datasheet entries to this channel's CoE objects
                            // for a rotary stepper under the current protocol; without it no
                            // download or command takes place.
                            var motorIndexOffset = GetMotorDataSheetMapping(TcLogic.ProtocalType, CalreTra.TcDriveBase.ConstrTypeType.StepperRot, nChn);
                            if (motorIndexOffset != null)
                            {
                                var _parameters = TcLogic.GetOfflineParameterlist();
                                // Only the offline items matched by the mapping are collected, so
                                // the download below writes the motor datasheet values and nothing
                                // else.
                                var paraListNeedWrite = GetMappedParaDataListWithMotorDatasheet(_parameters, dmMotor.DatabaseParameters, motorIndexOffset.Items);
                                // The download is awaited, so the datasheet values are on the
                                // device before the evaluation command is issued.
                                await TcLogic.DownloadParameters(paraListNeedWrite);
                                // Subindices 1, 2 and 3 of this one object are used as the command
                                // input, command status and command response items, and all three
                                // must exist to continue.
                                var nIndex = 0x0000FB00;
                                var nSubIndex = 1;
                                var coeItemCmdIn = LookupCoEDataItem(_parameters, nIndex, nSubIndex);
                                nSubIndex = 2;
                                var coeItemCmdStatus = LookupCoEDataItem(_parameters, nIndex, nSubIndex);
                                nSubIndex = 3;
                                var coeItemCmdResponse = LookupCoEDataItem(_parameters, nIndex, nSubIndex);
                                if (coeItemCmdIn != null && coeItemCmdStatus != null && coeItemCmdResponse != null)
                                {
                                    // The command word adds 0x10 per channel to a base value; for
                                    // example channel 1 gives 0x8007 + 0x10 = 0x8017, which
                                    // BitConverter turns into the bytes 0x17, 0x80 on a
                                    // little-endian host.
                                    var cmdSetting = (ushort)(0x8007 + (nChn * 0x0010));
                                    var cmdData = BitConverter.GetBytes(cmdSetting);
                                    var executeCmd = cmdSetting != 0;
                                    if (executeCmd)
                                    {
                                        // RequestCmd writes the command bytes using the input and
                                        // status items; a false result ends the method with null.
                                        executeCmd = await RequestCmd(coeItemCmdIn, coeItemCmdStatus, cmdData);
                                    }
                                    if (executeCmd)
                                    {
                                        // Waits until the status item reports a completed command
                                        // without response data; a null result is returned as is,
                                        // while an invalid result goes to the error branch below.
                                        var verifyRet = await WaitCmdForReady(coeItemCmdStatus, new byte[] { CoE.CoeCmdStatus_CmdCompletedNoErrorNoRespData });
                                        if (verifyRet != null)
                                        {
                                            if (verifyRet.IsValid)
                                            {
                                                var nCount = 0;
                                                // Per-channel base of the motor object; resistance
                                                // sits at subindex 0x30 and inductance at 0x19. For
                                                // channel 0 the index is 0x8011.
                                                var nIndexMotor = 0x8011 + (ELNewStepper_ModuleChnIndexOffset_MDP742 * nChn);
                                                var coeItemMotorResistance = LookupCoEDataItem(_parameters, nIndexMotor, 0x30);
                                                if (coeItemMotorResistance != null)
                                                {
                                                    var uploadRet = await TcLogic.UploadParameter(coeItemMotorResistance);
                                                    // A zero return from the upload counts as success;
                                                    // on any other value the datasheet entry keeps its
                                                    // old value.
                                                    if (uploadRet == 0L)
                                                    {
                                                        var dsPara = dmMotor.DatabaseParameters.FirstOrDefault(p => p.Name == DataNameType.R);
                                                        if (dsPara != null && dsPara.Data != null)
                                                        {
                                                            // The uploaded actual value is stored as display
                                                            // text in the datasheet entry named R, which changes
                                                            // dmMotor in place for the caller.
                                                            dsPara.Data.Value = coeItemMotorResistance.GetDisplayValue(WhichValue.ActValue, 1033, true);
                                                            nCount++;
                                                        }
                                                    }
                                                }
                                                var coeItemMotorInductance = LookupCoEDataItem(_parameters, nIndexMotor, 0x19);
                                                if (coeItemMotorInductance != null)
                                                {
                                                    var uploadRet = await TcLogic.UploadParameter(coeItemMotorInductance);
                                                    if (uploadRet == 0L)
                                                    {
                                                        var dsPara = dmMotor.DatabaseParameters.FirstOrDefault(p => p.Name == DataNameType.Lq);
                                                        if (dsPara != null && dsPara.Data != null)
                                                        {
                                                            // Same as the resistance step, but the inductance
                                                            // goes into the entry named Lq; if either entry is
                                                            // missing from the datasheet, that value is skipped
                                                            // without error.
                                                            dsPara.Data.Value = coeItemMotorInductance.GetDisplayValue(WhichValue.ActValue, 1033, true);
                                                            nCount++;
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // On a failed command the response item is read to
                                                // get an error code for this channel.
                                                var onlineEvalResp = await GetOnlineEvaluateCmdResponse(coeItemCmdResponse, ((DMInverterChannelType)drvTree).ChnId);
                                                // An error code is taken only when the response
                                                // status says the command finished with an error and
                                                // has response data.
                                                if (onlineEvalResp != null && onlineEvalResp.status == CoE.CoeCmdStatus_CmdCompletedErrorRespDataAvailable && onlineEvalResp != null && onlineEvalResp.nErrCode != null)
                                                {
                                                    // X2 pads to at least two hex digits, e.g. code 5
                                                    // gives "0x05"; when the code is in the dictionary
                                                    // it becomes "0x05:(first text) second text".
                                                    var errResultString = $"0x{onlineEvalResp.nErrCode:X2}";
                                                    if (OnlineEvaluateErrTextDictionary.ContainsKey(onlineEvalResp.nErrCode.Value))
                                                    {
                                                        var errTuple = OnlineEvaluateErrTextDictionary[onlineEvalResp.nErrCode.Value];
                                                        errResultString += $":({errTuple.Item1}) {errTuple.Item2}";
                                                    }
                                                    // Code and text are written into the VerifyResult
                                                    // from the wait, so the caller gets the invalid
                                                    // result together with its reason.
                                                    verifyRet.ErrId = onlineEvalResp.nErrCode.Value;
                                                    verifyRet.ErrMessage = errResultString;
                                                }
                                            }
                                        }
                                        return verifyRet;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            // Reached when the drive is offline, not in OP, the motor has no datasheet, or a
            // mapping or item lookup fails.
            return null;
        }
        /// <summary>
        /// Reads the electronic nameplate file from the device and builds one ConnectedFeedback
        /// with a motor datasheet and the feedback parameters read from the channel. It returns
        /// null when the product revision does not match, the file is missing, or an exception is
        /// reported.
        /// </summary>
        public override async Task<List<ConnectedFeedback>> DetectConnectedFeedbackAtChn(IDriveTree drvTree, FeedbackTypeFeedbackUse feedbackUse, int? nConnector)
        {
            try
            {
                // Only revisions that match the DriveLogic.ASI8xxx regex pattern on an inverter
                // channel are handled; for every other device the method returns null without
                // accessing the device.
                if (Regex.IsMatch(TcLogic.RootTcDMDrive.ProductRevision, DriveLogic.ASI8xxx) && drvTree is DMInverterChannelType drvChannel)
                {
                    // The nameplate file is loaded over FoE and its bytes are decoded with
                    // CoE.Encoding here and in both parsing calls below.
                    var nameplatebytes = await TcLogic.FoELoadFile("NAMEPLTE", 0, CoE.Encoding);
                    if (nameplatebytes != null)
                    {
                        // The feedback is always treated as rotary with the Item2EnDat21 absolute
                        // interface; these two values are used for both the motor result and the
                        // feedback datasheet below.
                        AbsolutePositionInterfaceType aeFbInterfaceType = AbsolutePositionInterfaceType.Item2EnDat21;
                        bool aisRotary = true;
                        var conFb = new ConnectedFeedback()
                        {
                            AbsPositionInterface = aeFbInterfaceType,
                            IsDefault = true,
                            IsRotary = aisRotary,
                        };
                        conFb.DMMotorType = new DMMotorType();
                        conFb.ElectronicNameplate = ElectronicDataSheet.GetNamePlate(nameplatebytes, CoE.Encoding);
                        // The datasheet is built from the parsed nameplate; when it has no
                        // parameters, the enrichment below is skipped but the feedback part is
                        // still filled.
                        conFb.DMMotorType.DatabaseType = ElectronicDataSheet.GetDSMotorFromNameplate(conFb.ElectronicNameplate, CoE.Encoding);
                        if (conFb.DMMotorType?.DatabaseType?.Parameter != null)
                        {
                            // ToList copies the array, so entries added below take effect only
                            // through the assignment back to Parameter at the end of this block.
                            var pParameterlist = conFb.DMMotorType.DatabaseType.Parameter.ToList();
                            DSParameterType pMaxCurrent = pParameterlist.FirstOrDefault(p => p.Name == DataNameType.Iprms);
                            if (pMaxCurrent != null && pMaxCurrent.Data != null)
                            {
                                conFb.DMMotorType.SerialNo = pMaxCurrent.Data.Value;
                            }
                            DSParameterType pCurrent = pParameterlist.FirstOrDefault(p => p.Name == DataNameType.Inrms);
                            DSParameterType pVoltage = pParameterlist.FirstOrDefault(p => p.Name == DataNameType.Unrms);
                            DSParameterType pRatedPower = pParameterlist.FirstOrDefault(p => p.Name == DataNameType.ASMPnrms);
                            // Every entry created below is added only when the nameplate lacks it,
                            // and each is marked with a DM2CalculationFlag comment.
                            if (pRatedPower == null)
                            {
                                if (pCurrent?.Data != null && pVoltage?.Data != null)
                                {
                                    var currentval = pCurrent.Data.GetDoubleValue();
                                    var voltageval = pVoltage.Data.GetDoubleValue();
                                    if (currentval != null && voltageval != null)
                                    {
                                        // Rated power is current times voltage, e.g. 2 and 48 give
                                        // 96, stored as invariant-culture text with unit watt.
                                        var powerval = currentval.Value * voltageval.Value;
                                        pRatedPower = new DSParameterType()
                                        {
                                            Name = DataNameType.ASMPnrms,
                                            Data = new ParameterTypeData()
                                            {
                                                type = DataTypeType.real32,
                                                unitSiNumerator = DataSheetDataUnitType.watt,
                                                Value = powerval.ToString(CultureInfo.InvariantCulture),
                                            },
                                            Comment = new NameType(DM2CalculationFlag),
                                        };
                                        pParameterlist.Add(pRatedPower);
                                    }
                                }
                            }

                            DSParameterType pRatedSpeed = pParameterlist.FirstOrDefault(p => p.Name == DataNameType.NnUnrms);
                            if (pRatedSpeed == null)
                            {
                                if (pVoltage?.Data != null)
                                {
                                    // The voltage entry is cloned whole and only renamed and
                                    // re-marked, so the new NnUnrms entry carries the voltage's
                                    // value and data type.
                                    pRatedSpeed = BaseTypeSerializer.Clone(pVoltage);
                                    pRatedSpeed.Name = DataNameType.NnUnrms;
                                    pRatedSpeed.Comment = new NameType(DM2CalculationFlag);
                                    pParameterlist.Add(pRatedSpeed);
                                }
                            }

                            DSParameterType pNominalTorque = pParameterlist.FirstOrDefault(p => p.Name == DataNameType.MnUnrms);
                            DSParameterType pnominalCurrent = pParameterlist.FirstOrDefault(p => p.Name == DataNameType.Inrms);
                            if (pNominalTorque == null)
                            {
                                if (pnominalCurrent?.Data != null)
                                {
                                    // Built the same way from the Inrms entry; its value is also
                                    // copied into ElectricMotorType of the datasheet.
                                    pNominalTorque = BaseTypeSerializer.Clone(pnominalCurrent);
                                    pNominalTorque.Name = DataNameType.MnUnrms;
                                    pNominalTorque.Comment = new NameType(DM2CalculationFlag);
                                    pParameterlist.Add(pNominalTorque);
                                    conFb.DMMotorType.DatabaseType.ElectricMotorType = pNominalTorque.Data.Value;
                                }
                            }

                            DSParameterType pNominalHoldingTorque = pParameterlist.FirstOrDefault(p => p.Name == DataNameType.MBrake);
                            DSParameterType pCurrRed = pParameterlist.FirstOrDefault(p => p.Name == DataNameType.cMOTOR_CURRENT_REDUCTION);
                            if (pNominalHoldingTorque == null)
                            {
                                if (pCurrRed?.Data != null)
                                {
                                    // A new MBrake entry is created only when the current
                                    // reduction value parses as a number.
                                    var dbvalue = pCurrRed.Data.GetDoubleValue();
                                    if (dbvalue != null)
                                    {
                                        // The value is the current reduction times 4, truncated to
                                        // an integer, e.g. 0.6 gives 2.4 and the text "2".
                                        pNominalHoldingTorque = new DSParameterType()
                                        {
                                            Name = DataNameType.MBrake,
                                            Data = new ParameterTypeData()
                                            {
                                                type = DataTypeType.real32,
                                                Value = ((int)(dbvalue.Value * 4)).ToString(),
                                            },
                                            Comment = new NameType(DM2CalculationFlag),
                                        };
                                    }
                                    pParameterlist.Add(pNominalHoldingTorque);
                                }
                            }
                            // Writes the enlarged list back, replacing the parameter array of the
                            // datasheet.
                            conFb.DMMotorType.DatabaseType.Parameter = pParameterlist.ToArray();
                        }
                        var _parameters = TcLogic.GetOfflineParameterlist();
                        var dmfeedback = new DMFeedbackType()
                        {
                            DataSource = DMDataSource.FeedbackMemory,
                            FeedbackUse = feedbackUse,
                        };
                        // The feedback datasheet gets the same rotary flag and absolute interface
                        // as the ConnectedFeedback, and the order code "Scanned".
                        dmfeedback.DatabaseType = new FeedbackType()
                        {
                            IsRotary = aisRotary,
                            AbsolutePosInterface = aeFbInterfaceType,
                            OrderCode = "Scanned",
                        };
                        // Feedback parameters come from the channel's actual values, with no
                        // relative interface and no startup list.
                        var dbparameters = await TryGetFeedbackParameterTypeListFromDevice(_parameters, feedbackUse, WhichValue.ActValue, null, drvChannel.ChnId, aeFbInterfaceType, RelativePositionInterfaceType.Item0Nointerface, aisRotary);
                        dmfeedback.DatabaseParameters = dbparameters;
                        conFb.DMFeedbackType = dmfeedback;
                        // The stepper control mode is read from the actual values after the
                        // feedback is attached.
                        conFb.DMMotorType.StepperControlMode = await GetConfiguredStepperControlMode(drvTree, WhichValue.ActValue);

                        // The list always holds exactly one entry, marked IsDefault.
                        return new List<ConnectedFeedback>() { conFb };
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are reported and end in the null result instead of being passed on.
                WriteReport(ex.ToString());
            }
            return null;
        }

        /// <summary>
        /// Builds a feedback datasheet parameter list for one channel from parameter values and
        /// completes it with device-derived entries; a missing mapping gives an empty list, not
        /// null.
        /// </summary>
        private async Task<List<FeedbackParameterType>> TryGetFeedbackParameterTypeListFromDevice(List<ParaData> _parameters, FeedbackTypeFeedbackUse feedbackuse, WhichValue whichValue, Startuplist startuplist, int nChn, AbsolutePositionInterfaceType eFbInterfaceType, RelativePositionInterfaceType relFbInterfaceType, bool isRotary)
        {
            // The kind for the completion step follows isRotary: rotary or linear.
            var eFbKind = isRotary ? KindType.Item0Rotatory : KindType.Item1Linear;
            var mapping = GetFeedbackDataSheetMapping(TcLogic.ProtocalType, eFbInterfaceType, relFbInterfaceType, feedbackuse, isRotary, nChn);
            // Values are read from the parameters named by the protocol and interface mapping,
            // using the value kind given by whichValue.
            var retList = mapping != null ? await TryResumeDatabaseParameterFromParas(isRotary, _parameters, mapping.Items, whichValue) : new List<FeedbackParameterType>();
            if (retList != null)
            {
                // Completion also runs on the empty list from a missing mapping; it is skipped
                // only when the resume step returns null.
                CompleteFeedbackParameterTypeListFromDevice(eFbInterfaceType, relFbInterfaceType, eFbKind, retList);
            }
            return retList;
        }

        /// <summary>
        /// Makes sure the torque-related input of this channel is in the process data and linked to
        /// the NC axis input nInData3. Returns true when the entry was added and saved, false when
        /// it already existed and was only linked, and null when nothing could be done or an
        /// exception was reported.
        /// </summary>
        public override bool? EnsureNcScopeChartWrapper(IDriveTree drvTree)
        {
            try
            {
                if (drvTree is DMInverterChannelType drvChannel && TcLogic.NcCncMcConfig != null)
                {
                    var nChnId = drvChannel.ChnId;
                    // A linked NC/CNC/MC axis is required; channels without one end in null.
                    var ncDrive = TcLogic.NcCncMcConfig.GetLinkedNcCncMcAxis(drvChannel.TcLink.IoItemPathName, drvChannel.ChnId)?.SmTreeItem;
                    if (ncDrive != null)
                    {
                        int nBlock = 0;
                        var dmAxis = drvChannel.Block[nBlock];
                        var _parameters = TcLogic.GetOfflineParameterlist();
                        var scanSubindices = new[] { 2, 3 };
                        // The process data is refreshed from the parameters for subindices 2 and 3
                        // before the entry is checked.
                        TcLogic.UpdateProcessDataWithParameters(_parameters, scanSubindices);
                        var proDM = TcLogic.ProcessData;
                        if (proDM != null)
                        {
                            // The non-DS402 default is subindex 8 of the per-channel 0x6010
                            // object; DS402 uses object 0x6077 with subindex 0, each offset by its
                            // own per-channel constant.
                            int nIndex = 0x00006010 + (ELNewStepper_ModuleChnIndexOffset_MDP742 * nChnId);
                            int nSubIndex = 0x8;
                            if (TcLogic.ProtocalType == EcProtocolType.CoE_DS402)
                            {
                                nIndex = 0x6077 + (ELNewStepper_ModuleChnIndexOffset_DS402 * nChnId);
                                nSubIndex = 0;
                            }
                            // A null answer is handled like "not included", so the entry is then
                            // added.
                            var hasEntry = proDM.IsEntryIncluded(nIndex, nSubIndex, scanSubindices, false);
                            if (hasEntry == null || !hasEntry.Value)
                            {
                                // When the add did not report an update, the method falls through
                                // and returns null.
                                var tupleCreatedUpdated = proDM.AddEntry(nIndex, nSubIndex, scanSubindices);
                                if (tupleCreatedUpdated != null && tupleCreatedUpdated.Item2)
                                {
                                    // The changed process data is saved first, and then the NC
                                    // axis and its links are set up again so they match it.
                                    TcLogic.SaveProcessData(false);
                                    RelinkNcCncMcAxisAndMore(drvChannel, _parameters);
                                    return true;
                                }
                            }
                            else
                            {
                                // With the entry already present, only the link to nInData3 is
                                // made, without saving process data.
                                TcLogic.LinkIoPdoEntryWithNcVariable(drvChannel, nIndex, nSubIndex, eNcAxisComponentVarSubItem.NcDrive_Inputs_nInData3);
                                return false;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteReport(ex.ToString(), ReportType.Error);
            }
            return null;
        }
        /// <summary>
        /// Uploads the online DC-link voltage item (0xF900:0x12) and returns its actual value
        /// converted with the current culture, or null when the item is not in the list.
        /// </summary>
        public override async Task<double?> GetAxisModuleOnlineDcLinkVoltage(IDriveTree drvTree)
        {
            var _parameters = TcLogic.GetOfflineParameterlist();
            var nIndex = 0xF900;
            int nSubIndex = 0x12;
            var coeDataItem = LookupCoEDataItem(_parameters, nIndex, nSubIndex);
            if (coeDataItem != null)
            {
                await TcLogic.UploadParameter(coeDataItem);
                return coeDataItem.TryGetDoubleValueInUnit(WhichValue.ActValue, TcLogic.CurrentCulture, true);
            }
            return null;
        }

        /// <summary>
        /// Returns this channel's scope chart wrapper, creating it on first use and adding one
        /// process-data channel per available actual or set signal. On an exception it reports the
        /// error and returns whatever wrapper was obtained so far, or null.
        /// </summary>
        public override async Task<DMScopeChartWrapper> GetDriveScopeChartWrapper(IDriveTree drvTree)
        {
            DMScopeChartWrapper dmDriveScopeChartWrapper = null;
            try
            {
                if (drvTree is DMInverterChannelType drvChannel)
                {
                    var isStorage = drvChannel.Modulo != null ? drvChannel.Modulo.ModuloDataStorage != DriveModuloDataStorageMode.Disabled : false;
                    int nBlock = 0;
                    var dmAxis = drvChannel.Block[nBlock];
                    int nChannel = drvChannel.ChnId;
                    // One wrapper per channel number is kept in the list, so repeated calls reuse
                    // it instead of adding a second.
                    dmDriveScopeChartWrapper = dmDriveScopeChartWrapperList.FirstOrDefault(p => p.ChannelNr == nChannel);
                    if (dmDriveScopeChartWrapper == null)
                    {
                        dmDriveScopeChartWrapper = new DMScopeChartWrapper(nChannel);
                        dmDriveScopeChartWrapper.Name = "Drive process data";
                        dmDriveScopeChartWrapperList.Add(dmDriveScopeChartWrapper);
                    }

                    // Position
                    DMScopeAxisWrapper dmAxisPosition = dmDriveScopeChartWrapper.Axes.FirstOrDefault(a => a.Name == "Position");
                    // The Position, Velocity, Lag and Torque axes follow one pattern: the axis is
                    // created and added when missing, otherwise its available scales are reset
                    // before the channels are added again.
                    if (dmAxisPosition == null)
                    {
                        dmAxisPosition = new DMScopeAxisWrapper()
                        {
                            Name = "Position",
                            Caption = "Position",
                            ColorValue = -16776961,
                        };
                        dmDriveScopeChartWrapper.Axes.Add(dmAxisPosition);
                    }
                    else
                    {
                        dmAxisPosition.ResetAvailableScales();
                    }

                    // Velocity
                    DMScopeAxisWrapper dmAxisVelocity = dmDriveScopeChartWrapper.Axes.FirstOrDefault(a => a.Name == "Velocity");
                    if (dmAxisVelocity == null)
                    {
                        dmAxisVelocity = new DMScopeAxisWrapper()
                        {
                            Name = "Velocity",
                            Caption = "Velocity",
                            ColorValue = -16744384,
                        };
                        dmDriveScopeChartWrapper.Axes.Add(dmAxisVelocity);
                    }
                    else
                    {
                        dmAxisVelocity.ResetAvailableScales();
                    }

                    // Lag
                    DMScopeAxisWrapper dmAxisLag = dmDriveScopeChartWrapper.Axes.FirstOrDefault(a => a.Name == "Lag");
                    if (dmAxisLag == null)
                    {
                        dmAxisLag = new DMScopeAxisWrapper()
                        {
                            Name = "Lag",
                            Caption = "Lag",
                            ColorValue = -65281,
                        };
                        dmDriveScopeChartWrapper.Axes.Add(dmAxisLag);
                    }
                    else
                    {
                        dmAxisLag.ResetAvailableScales();
                    }

                    // Torque
                    DMScopeAxisWrapper dmAxisTorque = dmDriveScopeChartWrapper.Axes.FirstOrDefault(a => a.Name == "Torque");
                    if (dmAxisTorque == null)
                    {
                        dmAxisTorque = new DMScopeAxisWrapper()
                        {
                            Name = "Torque",
                            Caption = "Torque",
                            ColorValue = -8355840,
                        };
                        dmDriveScopeChartWrapper.Axes.Add(dmAxisTorque);
                    }
                    else
                    {
                        dmAxisTorque.ResetAvailableScales();
                    }

                    // The process data is first refreshed from the parameters for subindices 2 and
                    // 3; the same subindex set is passed to each channel-wrapper call below.
                    var _parameters = TcLogic.GetOfflineParameterlist();
                    var scanSubindices = new[] { 0x2, 0x3 };
                    TcLogic.UpdateProcessDataWithParameters(_parameters, scanSubindices);
                    var proDM = TcLogic.ProcessData;
                    // Passed by ref to each channel-wrapper call; a value above zero after all of
                    // them leads to saving the process data.
                    int nScanEntry = 0;
                    // Each signal below uses a per-channel non-DS402 object and subindex, replaced
                    // with a DS402 object at subindex 0 when that protocol is active.
                    int nIndex = 0x00006000 + (ELNewStepper_ModuleChnIndexOffset_MDP742 * nChannel);
                    int nSubIndex = 0x0011;
                    if (TcLogic.ProtocalType == EcProtocolType.CoE_DS402)
                    {
                        nIndex = 0x00006064 + (ELNewStepper_ModuleChnIndexOffset_DS402 * nChannel);
                        nSubIndex = 0;
                    }
                    // A signal is added only when its object exists in the parameter list, so a
                    // device without some of them gets an axis with fewer channels.
                    if (LookupCoEDataItem(_parameters, nIndex, nSubIndex) != null)
                    {
                        // Actual position goes on the Position axis; set position follows, then
                        // actual and set velocity, the position difference on Lag, and actual and
                        // set torque.
                        AddDMScopeChannelWrapper(dmAxisPosition, "ACTPOS", -14774017, proDM, nIndex, nSubIndex, scanSubindices, ref nScanEntry);
                    }

                    nIndex = 0x00007010 + (ELNewStepper_ModuleChnIndexOffset_MDP742 * nChannel);
                    nSubIndex = 0x0005;
                    if (TcLogic.ProtocalType == EcProtocolType.CoE_DS402)
                    {
                        nIndex = 0x0000607A + (ELNewStepper_ModuleChnIndexOffset_DS402 * nChannel);
                        nSubIndex = 0;
                    }
                    if (LookupCoEDataItem(_parameters, nIndex, nSubIndex) != null)
                    {
                        AddDMScopeChannelWrapper(dmAxisPosition, "SETPOS", -16776961, proDM, nIndex, nSubIndex, scanSubindices, ref nScanEntry);
                    }

                    nIndex = 0x00006010 + (ELNewStepper_ModuleChnIndexOffset_MDP742 * nChannel);
                    nSubIndex = 0x0007;
                    if (TcLogic.ProtocalType == EcProtocolType.CoE_DS402)
                    {
                        nIndex = 0x0000606C + (ELNewStepper_ModuleChnIndexOffset_DS402 * nChannel);
                        nSubIndex = 0;
                    }
                    if (LookupCoEDataItem(_parameters, nIndex, nSubIndex) != null)
                    {
                        AddDMScopeChannelWrapper(dmAxisVelocity, "ACTVELO", -16711936, proDM, nIndex, nSubIndex, scanSubindices, ref nScanEntry);
                    }

                    nIndex = 0x00007010 + (ELNewStepper_ModuleChnIndexOffset_MDP742 * nChannel);
                    nSubIndex = 0x0006;
                    if (TcLogic.ProtocalType == EcProtocolType.CoE_DS402)
                    {
                        nIndex = 0x000060FF + (ELNewStepper_ModuleChnIndexOffset_DS402 * nChannel);
                        nSubIndex = 0;
                    }
                    if (LookupCoEDataItem(_parameters, nIndex, nSubIndex) != null)
                    {
                        AddDMScopeChannelWrapper(dmAxisVelocity, "SETVELO", -16744448, proDM, nIndex, nSubIndex, scanSubindices, ref nScanEntry);
                    }

                    nIndex = 0x00006010 + (ELNewStepper_ModuleChnIndexOffset_MDP742 * nChannel);
                    nSubIndex = 0x0006;
                    if (TcLogic.ProtocalType == EcProtocolType.CoE_DS402)
                    {
                        nIndex = 0x000060F4 + (ELNewStepper_ModuleChnIndexOffset_DS402 * nChannel);
                        nSubIndex = 0;
                    }
                    if (LookupCoEDataItem(_parameters, nIndex, nSubIndex) != null)
                    {
                        AddDMScopeChannelWrapper(dmAxisLag, "POSDIFF", -65281, proDM, nIndex, nSubIndex, scanSubindices, ref nScanEntry);
                    }

                    nIndex = 0x00006010 + (ELNewStepper_ModuleChnIndexOffset_MDP742 * nChannel);
                    nSubIndex = 0x0008;
                    if (TcLogic.ProtocalType == EcProtocolType.CoE_DS402)
                    {
                        nIndex = 0x00006077 + (ELNewStepper_ModuleChnIndexOffset_DS402 * nChannel);
                        nSubIndex = 0;
                    }
                    if (LookupCoEDataItem(_parameters, nIndex, nSubIndex) != null)
                    {
                        AddDMScopeChannelWrapper(dmAxisTorque, "ACTTORQ", -8355840, proDM, nIndex, nSubIndex, scanSubindices, ref nScanEntry);
                    }

                    nIndex = 0x00007010 + (ELNewStepper_ModuleChnIndexOffset_MDP742 * nChannel);
                    nSubIndex = 0x0009;
                    if (TcLogic.ProtocalType == EcProtocolType.CoE_DS402)
                    {
                        nIndex = 0x00006071 + (ELNewStepper_ModuleChnIndexOffset_DS402 * nChannel);
                        nSubIndex = 0;
                    }
                    if (LookupCoEDataItem(_parameters, nIndex, nSubIndex) != null)
                    {
                        AddDMScopeChannelWrapper(dmAxisTorque, "SETTORQ", 12092939, proDM, nIndex, nSubIndex, scanSubindices, ref nScanEntry);
                    }
                    // The process data is saved only when at least one channel wrapper raised the
                    // counter.
                    if (nScanEntry > 0)
                    {
                        TcLogic.SaveProcessData(false);
                    }
                    // The EtherCAT ADS server is enabled on every successful pass, whether or not
                    // anything was saved.
                    TcLogic.EnableEtherCATAdsServer(true);
                }
            }
            catch (Exception ex)
            {
                WriteReport(ex.ToString(), ReportType.Error);
            }
            // Awaiting Task.FromResult only returns the wrapper already held; nothing else is
            // awaited here.
            return await Task.FromResult(dmDriveScopeChartWrapper);
        }

        /// <summary>
        /// Collects up to two filter-type parameters of the channel, keyed 0 and 1; returns null,
        /// not an empty dictionary, when none is found or drvTree is not an inverter channel.
        /// </summary>
        public Dictionary<int, ParaData> GetFilterParameters(IDriveTree drvTree, List<ParaData> _parameters)
        {
            Dictionary<int, ParaData> dictoutput = null;
            if (drvTree is DMInverterChannelType drvChannel)
            {
                for (int cnt = 0; cnt < 2; cnt++)
                {
                    // The parameter name is Filter_Type_n combined with the loop counter; an
                    // explicit cast of a found item that is not a CoEDataItem throws.
                    var filterParameters = (CoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.Filter_Type_n + cnt, 0);
                    if (filterParameters != null)
                    {
                        if (dictoutput == null)
                        {
                            dictoutput = new Dictionary<int, ParaData>();
                        }
                        // Keys are the counter values, so each key is added at most once and Add
                        // never meets a duplicate.
                        dictoutput.Add(cnt, filterParameters);
                    }
                }
            }
            return dictoutput;
        }
        /// <summary>
        /// Returns the DC-link voltage limit from the offline item 0xF800:0x12 as a set value,
        /// without accessing the device, or null when the item is missing.
        /// </summary>
        public override double? GetMaxDcLinkVoltage(IDriveTree drvTree)
        {
            double? busVoltageAvailableOffline = null;
            var _parameters = TcLogic.GetOfflineParameterlist();
            var nIndex = 0xF800;
            int nSubIndex = 0x12;
            var coeDataItem = LookupCoEDataItem(_parameters, nIndex, nSubIndex);
            if (coeDataItem != null)
            {
                // Unlike the online reading above, this takes SetValue and passes false as the
                // last argument of the conversion.
                busVoltageAvailableOffline = coeDataItem.TryGetDoubleValueInUnit(WhichValue.SetValue, TcLogic.CurrentCulture, false);
            }
            return busVoltageAvailableOffline;
        }
    }
}
