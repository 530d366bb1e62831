/*
 * Reads and writes which physical connector an inverter channel's feedback uses, and gathers
 * encoder and sHUB diagnostics over a DSL register interface of the drive. The connector methods
 * locate one CoE object in the offline parameter list. Its index is a base plus 1024 per channel,
 * with a different base for EnDat3 encoders and 32 added for Feedback2. A setting is written into
 * the object's set value and also kept as a startup init command. Each DSL register read follows
 * the same order: RequestDSL writes a command into the request object, a fixed 500 ms pause
 * follows, WaitForReady polls the status object, and GetDSLResponseData uploads the response
 * object. These steps share one request/status/response triple, so UpdateDSLAccess and GetDSLsHub
 * await every read before starting the next.
 */
using TwinCAT.Ads;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CalreTra.TcBaseData;

namespace CalreTra.TcDriveManagerLib
{
    public partial class AX8000TcHelper : CoETcDriveHelperBase, ITcDriveHelper
    {
        #region Feedback Settings

        /// <summary>
        /// Returns a map from connector number to display text, built one of two ways. For a scan
        /// it is built from the module types found in the feedback slot. Otherwise it comes from
        /// the enum entries of the connector CoE object. The result is null when drvTree is not an
        /// inverter channel, the block is null, the slot has no module types, or the object has no
        /// enum entries. A scan for a use other than Commutation, or for Feedback2 with only one
        /// module type, returns an empty map rather than null.
        /// </summary>
        public Dictionary<int, string> GetFeedbackPossibleConnectors(IDriveTree drvTree, int nBlock, FeedbackTypeFeedbackUse feedbackuse, bool bForScanPurpose)
        {
            if (drvTree is DMInverterChannelType)
            {
                DMInverterChannelType chnInverterlType = (DMInverterChannelType)drvTree;
                int nChn = chnInverterlType.ChnId;

                if (chnInverterlType.Block[nBlock] != null)
                {
                    if (bForScanPurpose)
                    {
                        // The slot is chosen from the channel id and the feedback use, and every
                        // scan-path answer depends on which module types that slot reports.
                        int slotNr = GetFeedbackSlotNr(chnInverterlType.ChnId, feedbackuse);
                        var modTypes = GetModuleTypesInSlot(slotNr, true);
                        if (modTypes != null && modTypes.Count > 0)
                        {
                            Dictionary<int, string> ret = new Dictionary<int, string>();
                            if (feedbackuse == FeedbackTypeFeedbackUse.Commutation)
                            {
                                // With a single module type, the low 16 bits of its parsed
                                // ModuleIdent decide which one default text is offered. Connectors
                                // 1 and 2 are never listed in this case.
                                if (modTypes.Count == 1)
                                {
                                    var val = Extra.ParseHexDecStringToUint(modTypes[0].Type.ModuleIdent);
                                    if (DMUtil.LowWord(val) == ModuleId_Feedback_OCT_Rotary || DMUtil.LowWord(val) == ModuleId_Feedback_OCT_Linear)//OCT Rotary or OCT Linear
                                    {
                                        ret.Add(0, $"Default HpfDSL connector (corresponding to drive channel)");
                                    }
                                    else
                                    {
                                        ret.Add(0, $"Default connector front (corresponding to drive channel)");
                                    }
                                }
                                else
                                {
                                    // Starts at 1 so that any exception while walking to the root
                                    // drive's axis module leaves only the default entry. The empty
                                    // catch swallows that exception.
                                    int nrOfPhysicalChannels = 1;
                                    try
                                    {
                                        nrOfPhysicalChannels = (int)IDriveTreeHelper.GetRootDMDrive(chnInverterlType).DataBaseModel.AxisModule.NrOfChannels;
                                    }
                                    catch
                                    {
                                    }


                                    ret.Add(0, $"Default connector (corresponding to drive channel)");
                                    // Only a drive reporting more than one channel adds the two
                                    // front connectors. With NrOfChannels 2 the keys are 0, 1 and
                                    // 2; with 1 the key is only 0.
                                    if (nrOfPhysicalChannels > 1)
                                    {
                                        ret.Add(1, $"Connector front left");
                                        ret.Add(2, $"Connector front right");
                                    }
                                }                                
                            }
                            else if(feedbackuse == FeedbackTypeFeedbackUse.Feedback2 && modTypes.Count>1)
                            {
                                int nrOfPhysicalChannels = 1;
                                try
                                {
                                    nrOfPhysicalChannels = (int)IDriveTreeHelper.GetRootDMDrive(chnInverterlType).DataBaseModel.AxisModule.NrOfChannels;
                                }
                                catch
                                {
                                }


                                ret.Add(0, $"Default connector (corresponding to drive channel)");
                                if (nrOfPhysicalChannels > 1)
                                {
                                    ret.Add(1, $"Connector front left");
                                    ret.Add(2, $"Connector front right");
                                }
                            }

                            return ret;
                        }

                    }
                    else
                    {
                        List<ParaData> listParam = TcLogic.GetOfflineParameterlist();

                        int nSubIndex = 1;
                        // For channel 1 this is 0x32EF + 0x400 = 0x36EF. The EnDat3 base gives
                        // 0x36FC instead, and Feedback2 adds 32, for example 0x36EF becomes
                        // 0x370F. The same three steps are repeated in
                        // GetFeedbackSelectedConnector and TrySetFeedbackConnector, so all three
                        // must change together.
                        int nIndex = 0x32EF + 1024 * nChn;//01 longname Selected connector for commutation (1…2) 13039-1024*nA (0x32EF+1024*nA )
                        if (IsEnDat3Encoder(nChn, feedbackuse))
                        {
                            nIndex = 0x32FC + 1024 * nChn;//01 longname Selected connector for commutation (1…2) 13052-1024*nA (0x32FC+1024*nA )
                        }
                        if (feedbackuse == FeedbackTypeFeedbackUse.Feedback2)
                        {
                            nIndex += 32;
                        }
                        // The object is looked up in the offline list from TcLogic, not read from
                        // the device. The null check below treats null as "not present".
                        CoEDataItem coeItemSelectedConnectorForCommutation = LookupCoEDataItem(listParam, nIndex, nSubIndex);

                        if (coeItemSelectedConnectorForCommutation != null)//EDS-File Subindex Datatype bitSize EnumType EnumInfo Access Min Max Default Description
                        {// (13553)	    01	Selected connector for commutation (1...2)	USINT	8	    ENM_HPF_NUM	[(0)Default, (1) Connector front left, (2) Connector front right]	 	1	2	1
                            if (coeItemSelectedConnectorForCommutation.EnumInfos != null && coeItemSelectedConnectorForCommutation.EnumInfos.Count > 0)
                            {
                                Dictionary<int, string> ret = new Dictionary<int, string>();
                                foreach (EnumInfoType ei in coeItemSelectedConnectorForCommutation.EnumInfos)
                                {
                                    // Each key is the raw enum number and each value is its text
                                    // in the current UI culture. The numbers match what
                                    // TrySetFeedbackConnector expects as nSelConnector.
                                    ret.Add((int)ei.Enum, Extra.GetCultureName(ei.Text, TcLogic.CurrentCulture.LCID));
                                }

                                return ret;
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Reads the configured connector number from the set value of the same CoE object that
        /// GetFeedbackPossibleConnectors and TrySetFeedbackConnector use. It reads the offline set
        /// value, not the device's actual value. Every failure path (wrong tree type, missing
        /// block, missing object, non-numeric value) falls back to 0.
        /// </summary>
        public int GetFeedbackSelectedConnector(IDriveTree drvTree, int nBlock, FeedbackTypeFeedbackUse feedbackuse)
        {

            if (drvTree is DMInverterChannelType)
            {
                DMInverterChannelType chnInverterlType = (DMInverterChannelType)drvTree;
                int nChn = chnInverterlType.ChnId;

                if (chnInverterlType.Block[nBlock] != null)
                {
                    List<ParaData> listParam = TcLogic.GetOfflineParameterlist();

                    int nSubIndex = 1;
                    int nIndex = 0x32EF + 1024 * nChn;//01 longname Selected connector for commutation (1…2) 13039-1024*nA (0x32EF+1024*nA )
                    if (IsEnDat3Encoder(nChn, feedbackuse))
                    {
                        nIndex = 0x32FC + 1024 * nChn;//01 longname Selected connector for commutation (1…2) 13052-1024*nA (0x32FC+1024*nA )
                    }
                    if (feedbackuse == FeedbackTypeFeedbackUse.Feedback2)
                    {
                        nIndex += 32;
                    }

                    CoEDataItem coeItemSelectedConnectorForCommutation = LookupCoEDataItem(listParam, nIndex, nSubIndex);

                    if (coeItemSelectedConnectorForCommutation != null)//EDS-File Subindex Datatype bitSize EnumType EnumInfo Access Min Max Default Description
                    {// (13553)	    01	Selected connector for commutation (1...2)	USINT	8	    ENM_HPF_NUM	[(0)Default, (1) Connector front left, (2) Connector front right]	 	1	2	1
                        // Reading WhichValue.SetValue returns what was configured, including a
                        // value just written by TrySetFeedbackConnector before any download.
                        double? val = coeItemSelectedConnectorForCommutation.TryGetDoubleValueInUnit(WhichValue.SetValue, TcLogic.CurrentCulture);
                        if (val.HasValue)
                        {
                            // The cast truncates toward zero, so a stored 2.0 gives connector 2.
                            return (int)val.Value;
                        }
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Writes nSelConnector as display text into the object's set value, then makes sure the
        /// startup list holds an init command for that object and saves the list. A VerifyResult
        /// with IsValid true is returned only when the init command was newly created or updated. A
        /// missing object, a rejected display value, or any other EnsureCoEInitCmd outcome returns
        /// null rather than an invalid result.
        /// </summary>
        public VerifyResult TrySetFeedbackConnector(IDriveTree drvTree, int nBlock, FeedbackTypeFeedbackUse feedbackuse, int nSelConnector)
        {
            if (drvTree is DMInverterChannelType)
            {
                DMInverterChannelType chnInverterlType = (DMInverterChannelType)drvTree;
                int nChn = chnInverterlType.ChnId;

                if (chnInverterlType.Block[nBlock] != null)
                {
                    List<ParaData> listParam = TcLogic.GetOfflineParameterlist();

                    int nSubIndex = 1;
                    int nIndex = 0x32EF + 1024 * nChn;//01 longname Selected connector for commutation (1…2) 13039-1024*nA (0x32EF+1024*nA )
                    if (IsEnDat3Encoder(nChn, feedbackuse))
                    {
                        nIndex = 0x32FC + 1024 * nChn;//01 longname Selected connector for commutation (1…2) 13052-1024*nA (0x32FC+1024*nA )
                    }
                    if (feedbackuse == FeedbackTypeFeedbackUse.Feedback2)
                    {
                        nIndex += 32;
                    }

                    CoEDataItem coeItemSelectedConnectorForCommutation = LookupCoEDataItem(listParam, nIndex, nSubIndex);
                    // SetDisplayValue must succeed first because EnsureCoEInitCmd is handed the
                    // same item and builds the init command from its current value. A rejected
                    // value stops the method before the startup list is touched.
                    if (coeItemSelectedConnectorForCommutation != null && coeItemSelectedConnectorForCommutation.SetDisplayValue(WhichValue.SetValue, nSelConnector.ToString(), TcLogic.CurrentCulture))
                    {

                        Tuple<EthernCATSlaveMailboxCoEInitCmd, Startuplist.EnsureInitCmdRet> ret = TcLogic.Startuplist.EnsureCoEInitCmd(coeItemSelectedConnectorForCommutation);
                        if (ret.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || ret.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                        {
                            //save startup list
                            TcLogic.SaveStartuplist(false, false);

                            // The startup list is saved only after the init command changed, so an
                            // unchanged entry is not saved again.
                            return new VerifyResult { IsValid = true };
                        }
                    }
                }
            }

            return null;
        }
        /// <summary>
        /// Fills dslAccess with the commutation encoder's type code, serial number, operating time,
        /// error log and, for non-EnDat3 encoders, sHUB data. Data is read only when the encoder is
        /// Hiperface DSL; EnDat3 handling applies only when that check also holds. It returns true
        /// once the three DSL access objects are found, even if individual reads fail. Fields whose
        /// reads fail keep the state Clear left them in.
        /// </summary>
        public async Task<bool> UpdateDSLAccess(DSLAccess dslAccess, int nChn)
        {
            bool ret = false;
            // Clearing first means values from a previous channel or call cannot survive a failed
            // read. The later fallbacks also rely on this, since they test for empty or zero.
            dslAccess.Clear();

            bool isHiperfaceDSL = IsHiperfaceDSLEncoder(nChn, FeedbackTypeFeedbackUse.Commutation);
            bool isEnDat3Encoder = IsEnDat3Encoder(nChn, FeedbackTypeFeedbackUse.Commutation);

            if (isHiperfaceDSL)
            {
                List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();

                // Channel 2 gives 13025 + 2048 = 15073 with subindices 11 and 12. EnDat3 uses
                // 13026 + 2048 = 15074 with subindices 16 and 18.
                int nIndexInfo = 13025 + 1024 * nChn;
                int nSubIndexTypeCode = 11;
                int nSubIndexSerialNummer = 12;
                if (isEnDat3Encoder)
                {
                    nIndexInfo = 13026 + 1024 * nChn;
                    nSubIndexTypeCode = 16;
                    nSubIndexSerialNummer = 18;
                }

                //Type code of measuring system
                CoEDataItem coeitmeEncoderTypeCode = LookupCoEDataItem(_parameters, nIndexInfo, nSubIndexTypeCode);
                if (coeitmeEncoderTypeCode != null)
                {
                    // Uploading copies the device value into the item's actual value. Only on
                    // NoError is that value taken as display text; otherwise the field stays as
                    // cleared.
                    if (await TcLogic.UploadParameter(coeitmeEncoderTypeCode) == (long)AdsErrorCode.NoError)
                    {
                        dslAccess.EncoderTypeCode = coeitmeEncoderTypeCode.GetDisplayValue(WhichValue.ActValue);
                    }
                }

                //Serial number of measuring system
                CoEDataItem coeitmeEncoderSerialNummer = LookupCoEDataItem(_parameters, nIndexInfo, nSubIndexSerialNummer);
                if (coeitmeEncoderSerialNummer != null)
                {
                    if(await TcLogic.UploadParameter(coeitmeEncoderSerialNummer) == (long)AdsErrorCode.NoError)
                    {
                        dslAccess.EncoderSerialNummer = coeitmeEncoderSerialNummer.GetDisplayValue(WhichValue.ActValue);
                    }
                }

                // Only non-EnDat3 encoders read the operating time from this object. The number is
                // taken as minutes, so 90 becomes 1 h 30 min.
                if (!isEnDat3Encoder)
                {//Encoder operation time
                    int nIndex = 13026 + 1024 * nChn;
                    int nSubIndex = 18;
                    CoEDataItem coeitmeEncoderOpTime = LookupCoEDataItem(_parameters, nIndex, nSubIndex);
                    if (coeitmeEncoderOpTime != null)
                    {
                        if (await TcLogic.UploadParameter(coeitmeEncoderOpTime) == (long)AdsErrorCode.NoError)
                        {
                            double? val = coeitmeEncoderOpTime.TryGetDoubleValueInUnit(WhichValue.ActValue, TcLogic.CurrentCulture);
                            if (val.HasValue)
                            {
                                dslAccess.EncoderOperatingTime = TimeSpan.FromMinutes(val.Value);
                            }
                        }
                    }
                }

                //////////////////
                int nIndex2 = 13032 + 1024 * nChn;
                if (isEnDat3Encoder)
                {
                    nIndex2 = 13041 + 1024 * nChn;
                }

                int nSubIndex2 = 1;
                CoEDataItem coeItemDSLAccessRequest = LookupCoEDataItem(_parameters, nIndex2, nSubIndex2);

                nSubIndex2 = 2;
                CoEDataItem coeItemDSLAccessStatus = LookupCoEDataItem(_parameters, nIndex2, nSubIndex2);

                nSubIndex2 = 3;
                CoEDataItem coeItemDSLAccessResponse = LookupCoEDataItem(_parameters, nIndex2, nSubIndex2);

                // All three objects are required because every DSL read writes the request, polls
                // the status and uploads the response. Without any one of them the register reads
                // are skipped and the method returns false.
                if (coeItemDSLAccessRequest != null && coeItemDSLAccessStatus != null && coeItemDSLAccessResponse != null)
                {
                    // Null makes RequestDSL omit the 4-byte slave-address prefix. Only EnDat3
                    // requests carry the default address.
                    byte? selSlaveAddr = null;
                    if(isEnDat3Encoder)
                    {
                        selSlaveAddr = EnDat3_DefaultSelectedSlaveAddress;
                    }

                    {
                        //Encoder Serial number
                        if (string.IsNullOrEmpty(dslAccess.EncoderSerialNummer))
                        {
                            dslAccess.EncoderSerialNummer = await ReadEncoderSerialNumer(coeItemDSLAccessRequest, coeItemDSLAccessStatus, coeItemDSLAccessResponse, selSlaveAddr, 0);
                        }

                        //Encoder Operation Time
                        if (System.TimeSpan.Zero == dslAccess.EncoderOperatingTime)
                        {
                            dslAccess.EncoderOperatingTime = await ReadEncoderOperationTime(coeItemDSLAccessRequest, coeItemDSLAccessStatus, coeItemDSLAccessResponse, selSlaveAddr, 0);
                        }

                        //Encoder Error Entry Count
                        dslAccess.EncoderErrCount  = await ReadEncoderErrorCount(coeItemDSLAccessRequest, coeItemDSLAccessStatus, coeItemDSLAccessResponse, selSlaveAddr, 0);

                        if (dslAccess.EncoderErrCount > 0)
                        {
                            //Encoder Error Entry
                            for (int i = 0; i < dslAccess.EncoderErrCount; i++)
                            {
                                uint errId = Convert.ToUInt32(i + 1);
                                DSLErr dslErr = await ReadEncoderError(coeItemDSLAccessRequest, coeItemDSLAccessStatus, coeItemDSLAccessResponse, selSlaveAddr, errId, 0);
                                // Entries that fail to read are skipped, so EncoderErrs can hold
                                // fewer items than EncoderErrCount.
                                if (dslErr != null)
                                {
                                    dslAccess.EncoderErrs.Add(dslErr);
                                }
                            }
                        }
                    }

                    // The sHUB block is fetched only for non-EnDat3 encoders. The result may be
                    // null, and then DSLsHub is null.
                    if (!isEnDat3Encoder)//sHUB screenshot available
                    {
                        //get the sHub type (display in "OCT1" tab in AX8000)
                        dslAccess.DSLsHub = await GetDSLsHub(_parameters, nChn, coeItemDSLAccessRequest, coeItemDSLAccessStatus, coeItemDSLAccessResponse, selSlaveAddr);
                    }

                    ret = true;
                }
            }

            return ret;
        }

        /// <summary>
        /// Builds sHUB diagnostics the same way UpdateDSLAccess builds encoder diagnostics. It uses
        /// subindices 4, 5 and 6 of object 13053 + 1024 * nChn, and adds RID_sHUB_OFFSET to every
        /// register id. It returns null unless the device-type value uploads successfully and is
        /// positive.
        /// </summary>
        private async Task<DSLAccessBase> GetDSLsHub(List<ParaData> _parameters, int nChn, 
                                                CoEDataItem coeItemDSLAccessRequest, CoEDataItem coeItemDSLAccessStatus, CoEDataItem coeItemDSLAccessResponse,
                                                byte? selSlaveAddr)
        {
            DSLAccessBase sHub = null;

            //sHUB device type
            {
                int nIndex = 13053 + 1024 * nChn;
                int nSubIndex = 4;
                CoEDataItem coeItemDSLsHubDeviceType = LookupCoEDataItem(_parameters, nIndex, nSubIndex);
                if (coeItemDSLsHubDeviceType != null)
                {
                    if (await TcLogic.UploadParameter(coeItemDSLsHubDeviceType) == (long)AdsErrorCode.NoError)
                    {
                        double? val = coeItemDSLsHubDeviceType.TryGetDoubleValueInUnit(WhichValue.ActValue, TcLogic.CurrentCulture);
                        // A device type of 0, a negative value, a non-numeric value or a failed
                        // upload all leave sHub null. None of the type code, serial or register
                        // reads then happen.
                        if (val.HasValue && (int)val.Value >0)//sHUB screenshot available
                        {
                            sHub = new DSLAccessBase();

                            int nIndexInfo = 13053 + 1024 * nChn;
                            int nSubIndexTypeCode = 5;
                            //Type code of sHUB
                            CoEDataItem coeitmesHubTypeCode = LookupCoEDataItem(_parameters, nIndexInfo, nSubIndexTypeCode);
                            if (coeitmesHubTypeCode != null)
                            {
                                if (await TcLogic.UploadParameter(coeitmesHubTypeCode) == (long)AdsErrorCode.NoError)
                                {
                                    sHub.EncoderTypeCode = coeitmesHubTypeCode.GetDisplayValue(WhichValue.ActValue);
                                }
                            }

                            int nSubIndexSerialNummer = 6;
                            //Serial number of sHUB
                            CoEDataItem coeitmesHubSerialNummer = LookupCoEDataItem(_parameters, nIndexInfo, nSubIndexSerialNummer);
                            if (coeitmesHubSerialNummer != null)
                            {
                                if (await TcLogic.UploadParameter(coeitmesHubSerialNummer) == (long)AdsErrorCode.NoError)
                                {
                                    sHub.EncoderSerialNummer = coeitmesHubSerialNummer.GetDisplayValue(WhichValue.ActValue);
                                }
                            }

                            // Repeats the caller's null check because this method receives the
                            // three objects as parameters. When any is null, only the object-based
                            // type code and serial are filled.
                            if (coeItemDSLAccessRequest != null && coeItemDSLAccessStatus != null && coeItemDSLAccessResponse != null)
                            {
                                //Encoder Serial number
                                if (string.IsNullOrEmpty(sHub.EncoderSerialNummer))
                                {
                                    // As for the encoder, the register serial number is read only
                                    // when the object left it empty.
                                    sHub.EncoderSerialNummer = await ReadEncoderSerialNumer(coeItemDSLAccessRequest, coeItemDSLAccessStatus, coeItemDSLAccessResponse, selSlaveAddr, DSLAccess.RID_sHUB_OFFSET);
                                }

                                //Encoder Operation Time
                                if (System.TimeSpan.Zero == sHub.EncoderOperatingTime)
                                {
                                    sHub.EncoderOperatingTime = await ReadEncoderOperationTime(coeItemDSLAccessRequest, coeItemDSLAccessStatus, coeItemDSLAccessResponse, selSlaveAddr, DSLAccess.RID_sHUB_OFFSET);
                                }

                                //Encoder Error Entry Count
                                sHub.EncoderErrCount = await ReadEncoderErrorCount(coeItemDSLAccessRequest, coeItemDSLAccessStatus, coeItemDSLAccessResponse, selSlaveAddr, DSLAccess.RID_sHUB_OFFSET);

                                if (sHub.EncoderErrCount > 0)
                                {
                                    //Encoder Error Entry
                                    for (int i = 0; i < sHub.EncoderErrCount; i++)
                                    {
                                        uint errId = Convert.ToUInt32(i + 1);
                                        DSLErr dslErr = await ReadEncoderError(coeItemDSLAccessRequest, coeItemDSLAccessStatus, coeItemDSLAccessResponse, selSlaveAddr, errId, DSLAccess.RID_sHUB_OFFSET);
                                        if (dslErr != null)
                                        {
                                            sHub.EncoderErrs.Add(dslErr);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return sHub;
        }

        /// <summary>
        /// Reads 2 bytes from register RID_SUPVOLT plus nRIDOffset and returns the first two
        /// response bytes as a little-endian UInt16. Any failed step returns 0, so 0 also means
        /// "not read".
        /// </summary>
        private async Task<UInt16> ReadEncoderPowersupply(CoEDataItem coeItemDSLAccessRequest, CoEDataItem coeItemDSLAccessStatus, CoEDataItem coeItemDSLAccessResponse, byte? selSlaveAddr, uint nRIDOffset)
        {//Read Power supply voltage of encoder
            //To read this information stored in register RID_SUPVOLT, we have to pass command DSLEncoderCommand.EncReadIndirect
            //RID - Parameter ID
            uint nRID = DSLAccess.RID_SUPVOLT + nRIDOffset;
            //CID - Command ID
            uint nCID = 0;
            //nErrorOff - Error Log Offset
            uint nCRCommandDataOffset = 0;
            //nByteSize - ByteSize
            byte nByteSize = 2;
            //nTimeout_ms - Max Timeout in ms
            uint nTimeoutMs = 1000;
            //Command DSLEncoderCommand.EncReadIndirect is not executed right away after writing the data, we need to wait a while
            if (await RequestDSL(coeItemDSLAccessStatus, coeItemDSLAccessRequest, 
                selSlaveAddr,
                DSLEncoderCommand.EncReadIndirect, nRID, nCID, nCRCommandDataOffset, nByteSize, nTimeoutMs))
            {
                //Wait for a while
                await Task.Delay(500);
                // Only the status that signals completion without error and with response data
                // counts as ready. Any other final status returns false and the read yields 0.
                if (await WaitForReady(coeItemDSLAccessStatus, CoE.CoeCmdStatus_CmdCompletedNoErrorRespDataAvailable))
                {
                    byte[] responseData = await GetDSLResponseData(coeItemDSLAccessResponse, CoE.CoeCmdStatus_CmdCompletedNoErrorRespDataAvailable);
                    if (responseData != null)
                    {
                        return BitConverter.ToUInt16(responseData, 0);
                    }
                }
            }

            return 0;
        }
        /// <summary>
        /// Reads one error-log entry in two 8-byte requests, using nErrId as the command id with
        /// offsets 0 and 256. Since RequestDSL sums register, id and offset into one dword, entry 3
        /// is requested at RID_ERRORLOG + 3 and RID_ERRORLOG + 259 (plus nRIDOffset). Each
        /// successful response appends its whole payload to ByteList. A pass whose request or wait
        /// fails is skipped. The result is null when no pass returns data or when a response upload
        /// yields nothing.
        /// </summary>
        private async Task<DSLErr> ReadEncoderError(CoEDataItem coeItemDSLAccessRequest, CoEDataItem coeItemDSLAccessStatus, CoEDataItem coeItemDSLAccessResponse, byte? selSlaveAddr, uint nErrId, uint nRIDOffset)
        {//Read ERROR LOG INFO, We have to access 2 - times in case need to read 2 command
            DSLErr dslErr = null;

            //RID - Parameter ID
            uint nRID = DSLAccess.RID_ERRORLOG + nRIDOffset;
            //nErrorOff - Error Log Offset
            uint nErrOffset = 0;
            //nByteSize - ByteSize
            byte nByteSize = 8;

            // Two passes, offset 0 on the first and 256 on the second. The if blocks only set the
            // offset and the request is otherwise identical.
            for (int i = 0; i < 2; i++)
            {
                //2 - FirstErrorOccurrenceDate(or nErrorLogOff is 0)
                //3 - LastErrorOccurrenceDate(or nErrorLogOff is 256)
                if (i == 0)
                {
                    nErrOffset = 0;
                }
                if (i == 1)
                {
                    nErrOffset = 256;
                }
                if (await RequestDSL(coeItemDSLAccessStatus, coeItemDSLAccessRequest, selSlaveAddr, DSLEncoderCommand.EncReadIndirect, nRID, nErrId, nErrOffset, nByteSize, 1000))
                {
                    //Wait for a while
                    await Task.Delay(500);
                    if (await WaitForReady(coeItemDSLAccessStatus, CoE.CoeCmdStatus_CmdCompletedNoErrorRespDataAvailable))
                    {
                        byte[] errLogInfo = await GetDSLResponseData(coeItemDSLAccessResponse, CoE.CoeCmdStatus_CmdCompletedNoErrorRespDataAvailable);
                        if (errLogInfo != null)
                        {
                            if (dslErr == null)
                            {
                                dslErr = new DSLErr();
                            }
                            //Process the returned data is applicated via TcCOE demo, so the return result might not right
                            dslErr.ByteList.AddRange(errLogInfo);
                        }
                        else
                        {
                            // A null response discards any bytes collected in the first pass,
                            // because the method returns null at once.
                            return null;
                        }
                    }
                }
            }

            return dslErr;
        }
        /// <summary>
        /// Reads register RID_ERRORLOG plus nRIDOffset with command id 0. The first four response
        /// bytes, read as a little-endian UInt32, are the number of error-log entries. Any failed
        /// step returns 0, so callers then read no entries.
        /// </summary>
        private async Task<int> ReadEncoderErrorCount(CoEDataItem coeItemDSLAccessRequest, CoEDataItem coeItemDSLAccessStatus, CoEDataItem coeItemDSLAccessResponse, byte? selSlaveAddr, uint nRIDOffset)
        {//Read ERROR LOG INFO
            //RID - Parameter ID
            uint nRID = DSLAccess.RID_ERRORLOG + nRIDOffset;
            //CID - Command ID
            uint nCID = 0;
            //nErrorOff - Error Log Offset
            uint nCRCommandDataOffset = 0;
            //nByteSize - ByteSize
            byte nByteSize = 8;

            if (await RequestDSL(coeItemDSLAccessStatus, coeItemDSLAccessRequest, selSlaveAddr, DSLEncoderCommand.EncReadIndirect, nRID, nCID, nCRCommandDataOffset, nByteSize, 1000))
            {
                //Wait for a while
                await Task.Delay(500);
                if (await WaitForReady(coeItemDSLAccessStatus, CoE.CoeCmdStatus_CmdCompletedNoErrorRespDataAvailable))
                {
                    byte[] errCountInfo = await GetDSLResponseData(coeItemDSLAccessResponse, CoE.CoeCmdStatus_CmdCompletedNoErrorRespDataAvailable);
                    if (errCountInfo != null)
                    {
                        return (int)BitConverter.ToUInt32(errCountInfo, 0);
                    }
                }
            }

            return 0;
        }
        /// <summary>
        /// Reads the 4-byte lifetime register and converts its split whole-minute and fractional
        /// parts into a TimeSpan. The request, wait and response steps are the same as in the other
        /// register reads.
        /// </summary>
        private async Task<TimeSpan> ReadEncoderOperationTime(CoEDataItem coeItemDSLAccessRequest, CoEDataItem coeItemDSLAccessStatus, CoEDataItem coeItemDSLAccessResponse, byte? selSlaveAddr, uint nRIDOffset)
        {//Encoder Operation Time in min
            //RID - Parameter ID
            uint nRID = DSLAccess.RID_LIFETIME + nRIDOffset;
            //CID - Command ID
            uint nCID = 0;
            //nErrorOff - Error Log Offset
            uint nCRCommandDataOffset = 0;
            //nByteSize - ByteSize
            byte nByteSize = 4;
            //nTimeout_ms - Max Timeout in ms
            uint nTimeoutMs = 1000;
            //EDS|D.3.4.52 - Content of RID_LIFETIME
            //(Byte 0)The leading two bytes each contain the whole part 
            //(upper part and the lower part) of the value for the operating time in 
            //minutes. (Byte 2)Remaining 2 bytes represent the fractional part of the operating
            //time.The sub - minute range, i.e. seconds, is not stored in this way. 
            //Bytes 2 and 3 are not signaling a buffer overflow under normal circumstances, i.e.
            //they cannot contain a value corresponding to 65536 minutes.The different
            //Byte order around 16 - bit boundaries is used for the optimal calculation of the
            //display in the default operating unit.
            if (await RequestDSL(coeItemDSLAccessStatus, coeItemDSLAccessRequest, selSlaveAddr, DSLEncoderCommand.EncReadIndirect, nRID, nCID, nCRCommandDataOffset, nByteSize, nTimeoutMs))
            {
                //Wait for a while
                await Task.Delay(500);
                if (await WaitForReady(coeItemDSLAccessStatus, CoE.CoeCmdStatus_CmdCompletedNoErrorRespDataAvailable))
                {
                    byte[] responseData = await GetDSLResponseData(coeItemDSLAccessResponse, CoE.CoeCmdStatus_CmdCompletedNoErrorRespDataAvailable);
                    if (responseData != null)
                    {
                        UInt32 lower = (UInt32)BitConverter.ToUInt16(responseData, 0);
                        // Each 16-bit half of RID_LIFETIME is stored with its bytes swapped
                        // relative to BitConverter's little-endian read, so each half is
                        // byte-swapped before combining. For example, bytes 00 01 00 00 give lower
                        // 0x0100, swapped to 0x0001; the fraction is 0, and value = 0x0001 << 16 =
                        // 65536, which is 1 minute.
                        UInt32 lowerSwap = ((lower >> 8) & 0x00FF) | ((lower & 0x00FF) << 8);
                        UInt32 fraction = (UInt32)BitConverter.ToUInt16(responseData, 2);
                        UInt32 fractionSwap = ((fraction >> 8) & 0x00FF) | ((fraction & 0x00FF) << 8);
                        // The whole-minute part goes in the upper 16 bits and the fractional part
                        // in the lower 16 bits. The combined 32-bit number is divided by 65536
                        // before it is passed to FromMinutes.
                        UInt32 value = (lowerSwap << 16) | fractionSwap;

                        return TimeSpan.FromMinutes(value / 65536.0);
                    }
                }
            }
            // Zero on any failure. UpdateDSLAccess and GetDSLsHub treat zero as "no value yet"
            // when deciding whether to read.
            return TimeSpan.Zero;
        }
        /// <summary>
        /// Reads the serial number in two requests on the same register: 8 bytes at offset 0, then
        /// 2 bytes at offset 8. Each successful response appends its payload and failed passes are
        /// skipped. The collected bytes are decoded with CoE.Encoding, and an empty string is
        /// returned if nothing was read.
        /// </summary>
        private async Task<string> ReadEncoderSerialNumer(CoEDataItem coeItemDSLAccessRequest, CoEDataItem coeItemDSLAccessStatus, CoEDataItem coeItemDSLAccessResponse, byte? selSlaveAddr, uint nRIDOffset)
        {//Read Serial number of the encoder, get a buffer of 10bytes for usage
            List<byte> encSerialNummerByteList = new List<byte>();
            //RID - Parameter ID
            uint nRID = DSLAccess.RID_SERIALNO + nRIDOffset;
            //CID - Command ID
            uint nErrId = 0;
            //nErrorOff - Error Log Offset
            uint nCRCommandDataOffset = 0;
            //nByteSize - ByteSize
            byte nByteSize = 8;

            for (int i = 0; i < 2; i++)
            {
                // The second pass moves the data offset past the first 8 bytes and asks for the
                // remaining 2, giving the 10 bytes named in the comment above.
                if (i == 1)
                {
                    nErrId = 0;
                    nCRCommandDataOffset = 8;
                    nByteSize = 2;
                }

                if (await RequestDSL(coeItemDSLAccessStatus, coeItemDSLAccessRequest, selSlaveAddr, DSLEncoderCommand.EncReadIndirect, nRID, nErrId, nCRCommandDataOffset, nByteSize, 1000))
                {
                    //Wait for a while
                    await Task.Delay(500);
                    if (await WaitForReady(coeItemDSLAccessStatus, CoE.CoeCmdStatus_CmdCompletedNoErrorRespDataAvailable))
                    {
                        byte[] serialNummerRaw = await GetDSLResponseData(coeItemDSLAccessResponse, CoE.CoeCmdStatus_CmdCompletedNoErrorRespDataAvailable);
                        if (serialNummerRaw != null)
                        {
                            encSerialNummerByteList.AddRange(serialNummerRaw);
                        }
                    }
                }
            }

            if (encSerialNummerByteList.Count > 0)
            {
                return Extra.ConvertByteArrayToString(encSerialNummerByteList.ToArray(), CoE.Encoding);
            }

            return string.Empty;
        }
        /// <summary>
        /// Polls the status object until it stops reporting CmdIsExecuting, then returns whether
        /// the final status byte is one of readyByte. nRetries starts at 1 and grows by one on each
        /// executing reading, so the loop runs while execution continues, pausing 500 ms between
        /// polls. It stops after more than 30 s from the start. An upload failure returns false. A
        /// non-numeric status ends the loop after one pass with false. Trace: executing sets
        /// nRetries to 2, waits 500 ms, polls again; status ready then returns true.
        /// </summary>
        private async Task<bool> WaitForReady(CoEDataItem coeItemDSLAccessStatus, params byte[] readyByte)
        {
            bool ret = false;
            if (coeItemDSLAccessStatus != null)
            {
                DateTime dt = DateTime.Now;
                int nTimeOutSeconds = 30;
                int nRetries = 1;
                int retries = 0;
                while (retries < nRetries)
                {
                    // The timeout is measured from the first poll, not per retry, so a
                    // long-running command ends here with false after 30 s.
                    if (DateTime.Now.Subtract(dt).TotalSeconds > nTimeOutSeconds)
                    {
                        WriteReport(string.Format("Waiting for '{2}' from '{0}' has a timeout of {1} s.", coeItemDSLAccessStatus.GetObjectIndexString(), nTimeOutSeconds, readyByte), ReportType.Information);
                        return false;
                    }

                    //upload Status DSL access
                    long ret3 = await TcLogic.UploadParameter(coeItemDSLAccessStatus);
                    if (ret3 == (long)AdsErrorCode.NoError)
                    {
                        double? val1 = coeItemDSLAccessStatus.TryGetDoubleValueInUnit(WhichValue.ActValue, TcLogic.CurrentCulture, true);
                        if (val1.HasValue)
                        {
                            if (Convert.ToByte(val1) == CoE.CoeCmdStatus_CmdIsExecuting)
                            {
                                nRetries++;
                            }
                            else
                            {
                                return readyByte.Contains(Convert.ToByte(val1));
                            }
                        }
                    }
                    else
                    {
                        return false;
                    }

                    // The pause happens only after at least one executing reading, so a status
                    // that is already final returns without any delay.
                    if (nRetries > 1)
                    {
                        await Task.Delay(500);//Wait until ready
                    }
                    retries++;
                }
            }

            return ret;
        }

        /// <summary>
        /// "IndexInfo		Subindex," 	EncoderRW Request interface		EncoderRW Status interface		EncoderRW Response interface
        ///  13032  		        01                      Request DSL access              02 Status DSL access            03 Response DSL access 
        ///  13032  		        04                      Selected Slave-Address
        /// //EDS|Encoder Command|RID		 	CID 	Nerror 	"nErrorOff
        /// //2...3"     nByteSize nTimeout_ms RequestData
        /// // 0x57ad                0x0097      0x00                      0x0000     0x00            0x00        0x83E7      0x0048      4x nn
        /// </summary>
        /// <param name="coeItemDSLAccessStatus"></param>
        /// <param name="coeItemDSLAccessRequest"></param>
        /// <param name="selSlaveAddr"></param>
        /// <param name="encCommand"></param>
        /// <param name="nRID"></param>
        /// <param name="nErrId"></param>
        /// <param name="nErrOffset"></param>
        /// <param name="nByteSize"></param>
        /// <param name="nTimeOut_ms"></param>
        /// <returns></returns>
        private async Task<bool> RequestDSL(CoEDataItem coeItemDSLAccessStatus, CoEDataItem coeItemDSLAccessRequest, 
                                            byte? selSlaveAddr, //1 byte
                                            DSLEncoderCommand encCommand, //2 bytes
                                            uint nRID, //4 bytes
                                            uint nErrId,//4bytes
                                            uint nErrOffset,//4 bytes
                                            byte nByteSize,//1 byte
                                            uint nTimeOut_ms = 1000)
        {
            // Refuses to send when an upload of the request object reads back CmdIsExecuting,
            // logging a busy message and returning false. This keeps a running command from being
            // overwritten. If that upload fails, the method still goes on to write.
            bool ret = false;

            if (coeItemDSLAccessRequest != null)
            {
                long ret2 = await TcLogic.UploadParameter(coeItemDSLAccessRequest);
                if (ret2 == (long)AdsErrorCode.NoError)
                {
                    double? val = coeItemDSLAccessRequest.TryGetDoubleValueInUnit(WhichValue.ActValue, TcLogic.CurrentCulture, true);
                    if(val.HasValue && Convert.ToByte(val) == CoE.CoeCmdStatus_CmdIsExecuting)
                    {
                        WriteReport(string.Format("The command 0x{0:X4} is busy. Please try it again after a while.", coeItemDSLAccessRequest.Index), ReportType.Information);
                        return ret;
                    }
                }
            }

            if (coeItemDSLAccessRequest != null)
            {
                int nSizeOfDSLAccessRequest = coeItemDSLAccessRequest.BitSize / 8;

                // The fixed part after the optional address is 12 bytes: command 2, byte size 1,
                // error-table offset 1, timeout 4, combined offset 4. An object of 12 bytes or
                // less is never written and false is returned.
                if (nSizeOfDSLAccessRequest > 12)
                {
                    List<byte> dataList = new List<byte>();
                    if(selSlaveAddr.HasValue)
                    {
                        // The slave address takes one byte followed by three zero bytes, so the
                        // command starts on a 4-byte boundary.
                        dataList.Add(selSlaveAddr.Value);
                        dataList.AddRange(new byte[3]);
                    }
                    //EncoderCommand
                    dataList.AddRange(BitConverter.GetBytes((UInt16)encCommand));

                    //ByteSize
                    dataList.Add(nByteSize);

                    byte nErrorTabOff = 0;
                    dataList.Add(nErrorTabOff);

                    //Timeout
                    dataList.AddRange(BitConverter.GetBytes(nTimeOut_ms));

                    // Register id, command id and data offset are added into one dword rather than
                    // sent as separate fields. With register r, id 3 and offset 256, the dword is
                    // r + 259, and a timeout of 1000 is written as E8 03 00 00.
                    UInt32 nCRCommandDataOffset = nRID + nErrId + nErrOffset;
                    dataList.AddRange(BitConverter.GetBytes(nCRCommandDataOffset));

                    // The tail is zero-filled so the array matches the object's byte size counted
                    // from the 12 fixed bytes. The loop repeats the zeros that new byte[] already
                    // holds.
                    int nRemainDataSize = nSizeOfDSLAccessRequest - 12;
                    byte[] remainData = new byte[nRemainDataSize];
                    for (int i = 0; i < nRemainDataSize; i++)
                    {
                        remainData[i] = 0;
                    }

                    dataList.AddRange(remainData);

                    // The request is written into the set value and then downloaded. Success means
                    // DownloadParameter returned a non-null result marked valid. The device then
                    // starts the command, which WaitForReady observes through the status object.
                    coeItemDSLAccessRequest.SetValueFromBinaryArr(WhichValue.SetValue, dataList.ToArray());

                    var ret2 = await TcLogic.DownloadParameter(coeItemDSLAccessRequest);
                    ret = ret2 != null && ret2.IsValid;
                }
            }
            return ret;
        }
        /// <summary>
        /// Uploads the response object and splits its bytes. Byte 0 is the status, compared with
        /// readyByte, and bytes 4 onward are the payload. For a 36-byte object the payload is 32
        /// bytes and starts with binArr[4]. Null is returned when the upload fails, the array is
        /// shorter than the object size, or the status byte is not listed in readyByte.
        /// </summary>
        private async Task<byte[]> GetDSLResponseData(CoEDataItem coeItemDSLAccessResponse, params byte[] readyByte)
        {
            if (coeItemDSLAccessResponse != null)
            {
                long ret2 = await TcLogic.UploadParameter(coeItemDSLAccessResponse);
                if (ret2 == (long)AdsErrorCode.NoError)
                {
                    byte[] binArr = coeItemDSLAccessResponse.GetBinaryArrFromValue(WhichValue.ActValue);
                    //12 - 32 Mybe 11 - 32 is signal
                    //DriveTask: 11 - 15 Signal DWORD 32 ResponseDataBuffer[0 ... 1]  0x0 TRUE ResponseData is delivered by CoE. 
                    //DSP: 0 - 2 EncError Word 16 Response...of command execution 14 - 15 PreviousState Word 16 Previously executed command. Command entitie[see →5.3.2.3.1], 256..266 and 774
                    int numBytes = coeItemDSLAccessResponse.BitSize / 8;
                    if (binArr.Length >= numBytes)
                    {
                        byte encError = binArr[0];
                        // The payload always covers the whole rest of the object, not the byte
                        // size requested. Callers that read two passes therefore append
                        // full-length blocks.
                        byte[] responseData = new byte[numBytes - 4];
                        for (int i = 4; i < numBytes; i++)
                        {
                            responseData[i - 4] = binArr[i];
                        }

                        if (readyByte != null && readyByte.Contains(encError))
                        {
                            return responseData;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Forwards to the four-argument overload with its last argument set to true and returns
        /// that overload's list unchanged.
        /// </summary>
        public async Task<List<ConnectedFeedback>> DetectConnectedFeedbackAtChn(IDriveTree drvTree, FeedbackTypeFeedbackUse feedbackUse, int? nConnector)//after reboot Feedback1, save Feedback2
        {
            return await DetectConnectedFeedbackAtChn(drvTree, feedbackUse, nConnector, true);
        }

        #endregion
    }
}
