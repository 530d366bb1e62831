/*
 * Reads diagnostic and identity data from a drive over SoE parameters and maps it onto the drive's
 * UI and data model. Each online method takes the offline parameter list from TcLogic, finds the
 * parameter it needs with LookupSoEDataItem, uploads or downloads it on a channel, and then reads
 * or writes values through the parameter objects. Error codes from the device are matched against
 * the diagnostics lists in TcLogic.ParaManager. Watch logs are built from fixed alias and IDN
 * tables and later filled in by UpdateWatchLog. Several password helpers share the SERCOS password
 * parameter and the AX5XXX level constants.
 */
using CalreTra.TcBaseData;
using CalreTra.TcDriveBase;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Privalix.TcDriveCommon.Unit;
using Privalix.TcDriveCommon;
using TCatSysManagerLib;



namespace CalreTra.TcDriveManagerLib
{
    public partial class AX5000TcHelper : TcDriveHelperBase, ITcDriveHelper
    {
        /// <summary>
        /// Fills the wrapper's DiagMessage, DiagReset, DiagReaction and DiagType from the first
        /// diagnostics type that defines nErrCode. Each message's TextId is parsed with
        /// ParseHexDecStringToInt and compared as a long, so the text form of the id does not
        /// matter, only its numeric value. If no type defines the code, the wrapper is left as it
        /// came in.
        /// </summary>
        private void UpdateDMDiagMessageWithDiagFile(UInt32 nErrCode, DMDiagMessageType wrapper)
        {
            foreach (DiagnosticsType diagnositcTypeX in TcLogic.ParaManager.BasicDiagnosticsTypeList)
            {
                DiagnosticsTypeDiagMessage diagMessage = diagnositcTypeX.DiagMessage.FirstOrDefault(m => CalreTra.TcBaseData.Extra.ParseHexDecStringToInt(m.TextId) == (long)nErrCode);
                if (diagMessage != null)
                {
                    // The wrapper gets a Clone() of the matched entry, not the entry that sits in
                    // the shared diagnostics list.
                    wrapper.DiagMessage = diagMessage.Clone();
                    // With no Flags, only DiagMessage is set, and the reset, reaction and type
                    // fields stay unset.
                    if (wrapper.DiagMessage.Flags != null)
                    {
                        int nDiagReset = wrapper.DiagMessage.Flags.DiagReset;
                        int nDiagReaction = wrapper.DiagMessage.Flags.DiagReaction;
                        int nDiagType = wrapper.DiagMessage.Flags.DiagType;

                        // Each flag number is looked up in the same diagnostics type's enum table,
                        // and FirstOrDefault leaves the field null when no Enum value matches.
                        wrapper.DiagReset = diagnositcTypeX.DiagReset.FirstOrDefault(e => e.Enum == nDiagReset);
                        wrapper.DiagReaction = diagnositcTypeX.DiagReaction.FirstOrDefault(e => e.Enum == nDiagReaction);
                        wrapper.DiagType = diagnositcTypeX.DiagType.FirstOrDefault(e => e.Enum == nDiagType);
                    }
                    // The first diagnostics type in list order that defines the code wins, and
                    // later types are not searched.
                    break;
                }
            }
        }

        /// <summary>
        /// Uploads the error list parameter for a channel and turns each nonzero entry into a
        /// DMDiagMessageType enriched from the diag files. Returns null when TcLogic is missing,
        /// when the parameter is not found, when no entry is nonzero, or when an exception is
        /// caught and logged.
        /// </summary>
        public async Task<List<DMDiagMessageType>> RefreshLatestDeviceErrs(IDriveTree drvTree, int? ChannelId)
        {
            if (TcLogic != null)
            {
                try
                {
                    // The list is created only when the first error turns up, so callers get null
                    // rather than an empty list when there are no errors.
                    List<DMDiagMessageType> latestDMDiagMegs = null;
                    List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();

                    // A null channel means channel 0.
                    int nChn = ChannelId != null ? (int)ChannelId : 0;
                    int nIdex = SoE.GetIDNfromStr("S-0-0375");
                    SoEData soEData_S375 = (SoEData)LookupSoEDataItem(_parameters,nIdex, null);
          
                    if (soEData_S375 != null)
                    {
                        // The upload must finish before the loop below, because the loop reads the
                        // ActValue of each element.
                        await TcLogic.UploadParameter(soEData_S375, nChn);

                        int nElementCount2 = soEData_S375.Items.Count;
                        for (int i = 0; i < nElementCount2; i++)
                        {
                            // Elements whose value cannot be read as a number are skipped.
                            var itemValue = ((SoEDataItem)soEData_S375.Items[i]).TryGetDoubleValueInUnit(nChn, WhichValue.ActValue, TcLogic.CurrentCulture);
                            if (itemValue != null)
                            {
                                UInt32 nErrCode = (UInt32)itemValue.Value;
                                if (nErrCode != 0)
                                {
                                    // Id is the element's position in the parameter, not a running
                                    // count. For element values [0, 0x1234, 0], one message
                                    // results, with Id 1 and DiagCode 0x1234.
                                    DMDiagMessageType dmDiagMessage = new DMDiagMessageType() { Id = i, DiagCode = (int)nErrCode };

                                    if (latestDMDiagMegs == null)
                                    {
                                        latestDMDiagMegs = new List<DMDiagMessageType>();
                                    }
                                    latestDMDiagMegs.Add(dmDiagMessage);

                                    // The message is added to the list before it is enriched, and
                                    // UpdateDMDiagMessageWithDiagFile then changes that same
                                    // object in place.
                                    this.UpdateDMDiagMessageWithDiagFile(nErrCode, dmDiagMessage);
                                }
                            }
                        }
                    }
                    return latestDMDiagMegs;
                }
                catch (Exception ex)
                {
                    TcLogic.Reporter.OutputError("RefreshLatestDeviceErrs:" + ex.ToString());
                }
            }
            return null;
        }

        /// <summary>
        /// Runs the drive command at parameter index 99 on the given channel, with channel 0 when
        /// ChannelId is null. Nothing happens if TcLogic is null or the parameter is absent, and
        /// failures are only logged.
        /// </summary>
        public async Task ResetDeviceError(IDriveTree drvTree, int? ChannelId)
        {
            if (TcLogic != null)
            {
                try
                {
                    List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();

                    int nChn = 0;
                    if (ChannelId != null)
                    {
                        nChn = (int)ChannelId;
                    }

                    // This match is on the raw Index of the top-level list entries and does not go
                    // through LookupSoEDataItem. If that entry is not an SoEData, the cast throws,
                    // and the catch below logs it.
                    SoEData soEData_reset = (SoEData)_parameters.FirstOrDefault(p => p.Index == 99);
                    if (soEData_reset != null)
                    {
                        await ExecuteDriveCommand(soEData_reset, nChn, true);
                    }
                }
                catch (Exception ex)
                {
                    TcLogic.Reporter.OutputError("ResetDeviceError:" + ex.ToString());
                }
            }
        }

        /// <summary>
        /// Chooses whether following error is computed inside the drive or outside it from the
        /// operation mode SetValue on the channel. For anything other than an inverter channel, for
        /// a null parameter, or for an unreadable value, the result is Intern.
        /// </summary>
        public NcDriveFollowingErrorMode GetNcDriveFollowingErrorMode(IDriveTree drvTree, ParaData operationModePara)
        {
            if (operationModePara != null && drvTree is DMInverterChannelType)
            {
                DMInverterChannelType dmInverterChannel = drvTree as DMInverterChannelType;
                double? dValue = ((SoEData)operationModePara).TryGetDoubleValueInUnit(dmInverterChannel.ChnId, WhichValue.SetValue, TcLogic.CurrentCulture);
                if (dValue != null)
                {
                    int nOperationMode = (int)dValue.Value;
                    // Modes 0, 1, 2, 0x8001 and 0x8002 are Intern, and every other mode is only a
                    // candidate for Extern. For example, mode 3 is a candidate, but 0x8001 is
                    // Intern at once.
                    NcDriveFollowingErrorMode followingErrorMode = (nOperationMode == 0 || nOperationMode == 1 || nOperationMode == 2 || nOperationMode == 0x8001 || nOperationMode == 0x8002) ? NcDriveFollowingErrorMode.Intern : NcDriveFollowingErrorMode.Extern;
                    if (followingErrorMode == NcDriveFollowingErrorMode.Extern)
                    {
                        // An Extern candidate stays Extern only if PDO entry 189, subindex 0, is
                        // linked to the NC drive input nInData1. Otherwise it falls back to
                        // Intern, so mode 3 without that link yields Intern.
                        followingErrorMode = TcLogic.IsIoPdoEntryLinkedWithNcVariable(drvTree, 189, 0, eNcAxisComponentVarSubItem.NcDrive_Inputs_nInData1) ? NcDriveFollowingErrorMode.Extern : NcDriveFollowingErrorMode.Intern;
                    }
                    return followingErrorMode;
                }
            }
            return NcDriveFollowingErrorMode.Intern;
        }

        /// <summary>
        /// Lazily loads and caches, in a static field, the SoE diag messages from an XML file under
        /// DiagFiles\AX5000 next to the executing assembly. The result is shared by every instance.
        /// </summary>
        internal static List<DiagnosticsTypeDiagMessage> SoEDiagMessages
        {
            get
            {
                // The cache stays null when the file is missing, when deserialization throws, or
                // when the file has no DiagMessages. In those cases the next access tries the load
                // again.
                if (soEDiagMessages == null)
                {
                    string fullDiagFilePath = new DirectoryInfo(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)).FullName + @"\DiagFiles\AX5000\Privalix AX5xxx-xxxx-xxxx Diag SoE.xml";
                    if (File.Exists(fullDiagFilePath))
                    {
                        try
                        {
                            XmlSerializer xmlSerializer = new XmlSerializer(typeof(EtherCATDiag));
                            // Comments, processing instructions and whitespace are skipped while
                            // the XML is read. The using block closes the file even when
                            // Deserialize throws.
                            using (var reader = System.Xml.XmlReader.Create(fullDiagFilePath, new System.Xml.XmlReaderSettings() { IgnoreComments = true, IgnoreProcessingInstructions = true, IgnoreWhitespace = true }))
                            {
                                EtherCATDiag drvDiag = (EtherCATDiag)xmlSerializer.Deserialize(reader);
                                if (drvDiag != null && drvDiag.DiagMessages != null)
                                {
                                    // The list is assigned only after a successful parse, so a
                                    // failed attempt never leaves a half-filled cache.
                                    soEDiagMessages = new List<DiagnosticsTypeDiagMessage>();
                                    soEDiagMessages.AddRange(drvDiag.DiagMessages.DiagMessage);
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                return soEDiagMessages;
            }
        }

        /// <summary>
        /// Builds the default watch log layout for a drive tree node. The TcDMDrive case is checked
        /// first and gives a log with a null channel; a DMInverterChannelType gives a log bound to
        /// its ChnId. Any other node gives null. Items only name the parameter IDN and optional sub
        /// item path, and no values are read here.
        /// </summary>
        internal static TcDMDriveWatchLog NewWatchlog(IDriveTree drvTree)
        {
            if (drvTree is TcDMDrive)
            {
                TcDMDrive tcDrive = (TcDMDrive)drvTree;
                TcDMDriveWatchLog wachlog = new TcDMDriveWatchLog(null);

                wachlog.WathLogItems.Add(new TcDMDriveWatchLogItem() { Alias = "Type", WatchLogParaSoE = new TcDMDriveWatchLogParaSoE() { Index = SoE.GetIDNfromStr("P-0-0324") } });
                wachlog.WathLogItems.Add(new TcDMDriveWatchLogItem() { Alias = "Serial Nr", WatchLogParaSoE = new TcDMDriveWatchLogParaSoE() { Index = SoE.GetIDNfromStr("S-0-0432") } });
                wachlog.WathLogItems.Add(new TcDMDriveWatchLogItem() { Alias = "Firmware version", WatchLogParaSoE = new TcDMDriveWatchLogParaSoE() { Index = SoE.GetIDNfromStr("S-0-0030") } });
                wachlog.WathLogItems.Add(new TcDMDriveWatchLogItem() { Alias = "PCB temperature", WatchLogParaSoE = new TcDMDriveWatchLogParaSoE() { Index = SoE.GetIDNfromStr("P-0-0312") } });

                // The role flags are checked one after another, not as alternatives, so a drive
                // with several roles gets each matching item in this order.
                if (tcDrive.IsPowerSupply)
                {
                    wachlog.WathLogItems.Add(new TcDMDriveWatchLogItem() { Alias = "DC bus voltage", WatchLogParaSoE = new TcDMDriveWatchLogParaSoE() { Index = SoE.GetIDNfromStr("S-0-0380") } });
                }

                if (tcDrive.IsBrakingModule)
                {
                    wachlog.WathLogItems.Add(new TcDMDriveWatchLogItem() { Alias = "Int. brake resistor power", WatchLogParaSoE = new TcDMDriveWatchLogParaSoE() { Index = SoE.GetIDNfromStr("P-0-0209") } });
                }

                if (tcDrive.IsChopper)
                {
                    wachlog.WathLogItems.Add(new TcDMDriveWatchLogItem() { Alias = "Ext. brake resistor power", WatchLogParaSoE = new TcDMDriveWatchLogParaSoE() { Index = SoE.GetIDNfromStr("P-0-0210") } });
                }
                return wachlog;
            }
            else if (drvTree is DMInverterChannelType)
            {
                DMInverterChannelType dmInverterChannel = (DMInverterChannelType)drvTree;
                TcDMDriveWatchLog wachlog = new TcDMDriveWatchLog(dmInverterChannel.ChnId) { WathLogItems = { new TcDMDriveWatchLogItem () { Alias = "Motor type", WatchLogParaSoE = new TcDMDriveWatchLogParaSoE () { Index = SoE.GetIDNfromStr("P-0-0053") } } } };

                // Motor SN has no fixed source of its own. At refresh time the eNamePlateType sub
                // item of P-0-0098 is read, and its value picks one of the conditions below.
                TcDMDriveWatchLogItem dependOnWatchLogItem = new TcDMDriveWatchLogItem() { Alias = "Motor SN", DependOn = new TcDMDriveWatchLogItemDependOn() { DependOnItem = new TcDMDriveWatchLogItem() { WatchLogParaSoE = new TcDMDriveWatchLogParaSoE() { Index = SoE.GetIDNfromStr("P-0-0098"), SubItemPath = "eNamePlateType" } } } };
                // A value of 1 selects the lSerialNumber path, a value of 2 selects the
                // strSerialNumber path, and for any other value UpdateWatchLog leaves the item
                // unresolved.
                dependOnWatchLogItem.DependOn.Conditions.Add(new TcDMDriveWatchLogItemDependOnCondition() { ConditionValue = "1", WatchLogItem = new TcDMDriveWatchLogItem() { WatchLogParaSoE = new TcDMDriveWatchLogParaSoE() { Index = SoE.GetIDNfromStr("P-0-0098"), SubItemPath = "uData.eNamePlateType.stMotorPara.lSerialNumber" } } });
                dependOnWatchLogItem.DependOn.Conditions.Add(new TcDMDriveWatchLogItemDependOnCondition() { ConditionValue = "2", WatchLogItem = new TcDMDriveWatchLogItem() { WatchLogParaSoE = new TcDMDriveWatchLogParaSoE() { Index = SoE.GetIDNfromStr("P-0-0098"), SubItemPath = "uData.stElecDataSheet.stMotorDataElecDataSheet.strSerialNumber" } } });
                wachlog.WathLogItems.Add(dependOnWatchLogItem);

                wachlog.WathLogItems.Add(new TcDMDriveWatchLogItem() { Alias = "Feedback SN", WatchLogParaSoE = new TcDMDriveWatchLogParaSoE() { Index = SoE.GetIDNfromStr("P-0-0151"), SubItemPath = "stParaCh.llSerialNumber" } });
                // Axis state and Actual operation mode both read S-0-0135. Axis state adds a
                // ValueMask, while the other item reads a sub item.
                wachlog.WathLogItems.Add(new TcDMDriveWatchLogItem() { Alias = "Axis state", WatchLogParaSoE = new TcDMDriveWatchLogParaSoE() { Index = SoE.GetIDNfromStr("S-0-0135") }, ValueMask = 0xE008, }); 
                wachlog.WathLogItems.Add(new TcDMDriveWatchLogItem() { Alias = "Actual operation mode", WatchLogParaSoE = new TcDMDriveWatchLogParaSoE() { Index = SoE.GetIDNfromStr("S-0-0135"),  SubItemPath = "ActualOperationMode" } });
                wachlog.WathLogItems.Add(new TcDMDriveWatchLogItem() { Alias = "Motor I²T", WatchLogParaSoE = new TcDMDriveWatchLogParaSoE() { Index = SoE.GetIDNfromStr("P-0-0063") } });
                wachlog.WathLogItems.Add(new TcDMDriveWatchLogItem() { Alias = "Motor temperature", WatchLogParaSoE = new TcDMDriveWatchLogParaSoE() { Index = SoE.GetIDNfromStr("S-0-0383") } });
                wachlog.WathLogItems.Add(new TcDMDriveWatchLogItem() { Alias = "Thermistor resistor", WatchLogParaSoE = new TcDMDriveWatchLogParaSoE() { Index = SoE.GetIDNfromStr("P-0-0065") } });
                wachlog.WathLogItems.Add(new TcDMDriveWatchLogItem() { Alias = "Amplifier temperature", WatchLogParaSoE = new TcDMDriveWatchLogParaSoE() { Index = SoE.GetIDNfromStr("S-0-0384") } });
                wachlog.WathLogItems.Add(new TcDMDriveWatchLogItem() { Alias = "Motor current", WatchLogParaSoE = new TcDMDriveWatchLogParaSoE() { Index = SoE.GetIDNfromStr("P-0-0461") } });
                wachlog.WathLogItems.Add(new TcDMDriveWatchLogItem() { Alias = "Velocity command", WatchLogParaSoE = new TcDMDriveWatchLogParaSoE() { Index = SoE.GetIDNfromStr("S-0-0036") } });
                wachlog.WathLogItems.Add(new TcDMDriveWatchLogItem() { Alias = "Actual velocity", WatchLogParaSoE = new TcDMDriveWatchLogParaSoE() { Index = SoE.GetIDNfromStr("S-0-0040") } });
                wachlog.WathLogItems.Add(new TcDMDriveWatchLogItem() { Alias = "Motor ratation angle", WatchLogParaSoE = new TcDMDriveWatchLogParaSoE() { Index = SoE.GetIDNfromStr("S-0-0051") } });
                return wachlog;
            }

            return null;
        }
        /// <summary>
        /// Refreshes every watch log item from the device. Each item's IDN and sub item path are
        /// resolved, its top-level parameter is uploaded, and OnlineValue, OnlineUnit,
        /// CanShowValueInHex and ParaInfo are written back onto the item. Exceptions are logged,
        /// and null or empty logs are ignored.
        /// </summary>
        public async Task UpdateWatchLog(TcDMDriveWatchLog watchLog)
        {
            if (TcLogic != null)
            {
                try
                {
                    if (watchLog != null && watchLog.WathLogItems != null && watchLog.WathLogItems.Count > 0)
                    {
                        // A watch log with a null ChnId is read from channel 0.
                        int nChn = watchLog.ChnId != null ? (int)watchLog.ChnId : 0;
                        List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                        // Tracks which top-level parameters have already been uploaded in this
                        // call, so a parameter shared by several items is uploaded once. For
                        // example, S-0-0135 serves two items but is uploaded once.
                        List<SoEData> soeDataList = new List<SoEData>();
                        foreach (TcDMDriveWatchLogItem watchlogitem in watchLog.WathLogItems)
                        {
                            // The value -1 marks an item that did not resolve, and the check
                            // further down then skips it without touching its values.
                            int nIdex = -1;
                            string subItemPath = null;
                            // Items with DependOn use the first branch only. Their own
                            // WatchLogParaSoE is not used as a fallback.
                            if (watchlogitem.DependOn != null)
                            {
                                if (watchlogitem.DependOn.DependOnItem != null && watchlogitem.DependOn.DependOnItem.WatchLogParaSoE != null && watchlogitem.DependOn.Conditions != null && watchlogitem.DependOn.Conditions.Count > 0)
                                {
                                    int nIdexDependOn = watchlogitem.DependOn.DependOnItem.WatchLogParaSoE.Index;
                                    string subItemPathDependOn = watchlogitem.DependOn.DependOnItem.WatchLogParaSoE.SubItemPath;
                                    SoEDataItem soeDataItemDependOn = LookupSoEDataItem(_parameters,nIdexDependOn, subItemPathDependOn);
                                    if (soeDataItemDependOn != null)
                                    {
                                        // The upload always works on the top-level parameter that
                                        // holds the sub item, because a sub item is not uploaded
                                        // on its own.
                                        SoEData soeDataDependOn = (SoEData)((SoEDataItem)soeDataItemDependOn).GetTopPara();
                                        if (soeDataList.FirstOrDefault(p => p.Index == soeDataDependOn.Index) == null)
                                        {
                                            soeDataList.Add(soeDataDependOn);
                                            // The controlling parameter is uploaded before its
                                            // value is read just below. Because it is recorded in
                                            // soeDataList, the condition item that reads the same
                                            // P-0-0098 does not upload it again.
                                            await TcLogic.UploadParameter(soeDataDependOn, nChn);
                                        }

                                        var itemValue = ((SoEDataItem)soeDataItemDependOn).TryGetDoubleValueInUnit(nChn, WhichValue.ActValue, TcLogic.CurrentCulture);
                                        if (itemValue != null)
                                        {
                                            // The numeric value picks a condition. If nothing
                                            // matches, nIdex stays -1 and the item keeps its
                                            // previous display values.
                                            var matchedWatchLogItem = watchlogitem.DependOn.LookupMatchedConditionWatchLogItem(itemValue.Value);
                                            if (matchedWatchLogItem != null && matchedWatchLogItem.WatchLogParaSoE != null)
                                            {
                                                nIdex = matchedWatchLogItem.WatchLogParaSoE.Index;
                                                subItemPath = matchedWatchLogItem.WatchLogParaSoE.SubItemPath;
                                            }
                                        }
                                    }
                                }
                            }
                            else if (watchlogitem.WatchLogParaSoE != null)
                            {
                                nIdex = watchlogitem.WatchLogParaSoE.Index;
                                subItemPath = watchlogitem.WatchLogParaSoE.SubItemPath;
                            }

                            if (nIdex > 0)
                            {
                                SoEDataItem soeDataItem = LookupSoEDataItem(_parameters, nIdex, subItemPath);
                                if (soeDataItem != null)
                                {
                                    SoEData soeData = (SoEData)((SoEDataItem)soeDataItem).GetTopPara();
                                    if (soeDataList.FirstOrDefault(p => p.Index == soeData.Index) == null)
                                    {
                                        soeDataList.Add(soeData);
                                        await TcLogic.UploadParameter(soeData, nChn);
                                    }
                                    watchlogitem.CanShowValueInHex = ((SoEDataItem)soeDataItem).CanShowValueInHex;
                                    // The value is formatted with the item's current
                                    // ShowValueInHex setting, so switching that flag takes effect
                                    // on the next refresh.
                                    watchlogitem.OnlineValue = ((SoEDataItem)soeDataItem).GetDisplayValue(nChn, WhichValue.ActValue, 1033, watchlogitem.ShowValueInHex);
                                    watchlogitem.OnlineUnit = ((SoEDataItem)soeDataItem).GetChnUnitAct(nChn);
                                    // ParaInfo joins the parameter path and its display path in
                                    // the current culture, separated by one space.
                                    watchlogitem.ParaInfo = string.Format("{0} {1}", soeDataItem.GetPath(true), soeDataItem.GetDisplayPath(TcLogic.CurrentCulture));
                                }
                            }
                        }


                        return;
                    }
                }
                catch (Exception ex)
                {
                    TcLogic.Reporter.OutputError("UpdateWatchLog:" + ex.ToString());
                }
            }
        }

        /// <summary>
        /// Creates the UI converter for a drive tree node, or returns null for null input or for
        /// node types it does not handle. A power supply gets a converter built only from the
        /// second element of the infeed mains lookup. An inverter channel gets one built from three
        /// uploaded parameters and the NC axis configuration.
        /// </summary>
        public async Task<IDMDrvUIConverter> GetDrvUIConverter(IDriveTree drvTree, int nBlock, List<ParaData> parameters, bool showDynamicsInNcUnit)
        {
            if (drvTree != null && parameters != null)
            {
                if (drvTree is TcDMDrive && ((TcDMDrive)drvTree).IsPowerSupply)
                {
                    var result = await GetInfeedOnlineMainsTypeAndVoltage(drvTree, parameters);
                    return new AX5000DrvUIConverter(TcLogic.CurrentCulture, null, null, null, result.Item2);
                }
                else if (drvTree is DMInverterChannelType)
                {
                    // All three uploads below target this channel's ChnId, and they run in
                    // sequence so that each parameter has its value before it is passed to the
                    // converter.
                    int nChn = ((DMInverterChannelType)drvTree).ChnId;

                    SoEData soeDataMotorConstrutionType = (SoEData)LookupSoEDataItem(parameters, SoE.GetIDNfromStr("P-0-0050"), null);
                    await TcLogic.UploadParameter(soeDataMotorConstrutionType, nChn);

                    SoEData soeDataPolePairDistance = (SoEData)LookupSoEDataItem(parameters, SoE.GetIDNfromStr("P-0-0125"), null);
                    await TcLogic.UploadParameter(soeDataPolePairDistance, nChn);

                    SoEData soeDataDrvReso = (SoEData)LookupSoEDataItem(parameters, SoE.GetIDNfromStr("S-0-0079"), null);
                    await TcLogic.UploadParameter(soeDataDrvReso, nChn);

                    // Only the first tuple element, the NcAxisDefWrapper, is used. nBlock is
                    // passed through, with null, false and 1.0 for the other arguments.
                    var result = TcLogic.UpdateNcAxisDefWrapperConfig(drvTree, nBlock, null, false, 1.0);
                    NcAxisDefWrapper ncAxisDefWrapper = result.Item1;

                    return new AX5000DrvUIConverter(TcLogic.CurrentCulture, soeDataMotorConstrutionType, soeDataPolePairDistance, soeDataDrvReso, null, ncAxisDefWrapper) { ShowVeloAndAccelInNcUnit = showDynamicsInNcUnit };
                }
            }
            return null;
        }

        /// <summary>
        /// Makes sure password level 2 is unlocked on the channel. Returns false if the password
        /// parameter is missing or its upload returns a nonzero result. When the ActValue already
        /// shows the level 2 unlocked text, it returns true without writing. Otherwise it writes
        /// the level 2 password and returns the download's verification result.
        /// </summary>
        private async Task<bool> UnlockPasswordLevel2(int nChn, List<ParaData> _parameters)
        {
            SoEData soeDataPW = (SoEData)LookupSoEDataItem(_parameters, SoE.SERCOS_PASSWORDPARA_INDEX, null);
            if (soeDataPW != null)
            {
                long lResult = await TcLogic.UploadParameter(soeDataPW, nChn);
                if (lResult == 0)
                {
                    string strUnlocked = soeDataPW.GetDisplayValue(nChn, WhichValue.ActValue);
                    // SetDisplayValue runs only when the parameter is not yet unlocked, because of
                    // the short-circuit &&. Whenever the && condition is false, no download
                    // happens and the method returns true.
                    if (strUnlocked != AX5XXX_LEVEL2_UNLOCKED && soeDataPW.SetDisplayValue(nChn, WhichValue.SetValue, AX5XXX_LEVEL2_PASSWORD, TcLogic.CurrentCulture, true))
                    {
                        VerifyResult verifyResult = await TcLogic.DownloadParameter(soeDataPW, nChn);
                        return verifyResult != null && verifyResult.IsValid;
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reports whether the command parameter's top-level SoE parameter is protected at level 1
        /// or 2, and whether that level is currently locked. Returns null for null input, for a
        /// parameter that is not an SoEDataItem, or for any other protection level.
        /// </summary>
        public async Task<PasswordProtectedStateAndLevel> CheckPasswordProtectedAndLevel(int nChn, List<ParaData> _parameters, ParaData paraDataCmd)
        {
            PasswordProtectedStateAndLevel pwdProtecedStateAndLevel = null;
            if (_parameters != null && paraDataCmd != null)
            {
                if (paraDataCmd is SoEDataItem)
                {
                    SoEData soeData_cmd = (SoEData)paraDataCmd.GetTopPara();
                    int nPwdProtectedLevel = soeData_cmd.PwdProtectionLevel;
                    if (nPwdProtectedLevel == 1 || nPwdProtectedLevel == 2)
                    {
                        // The object is created before the password parameter is read. If that
                        // parameter cannot be found, the caller still gets the level, with
                        // IsPasswordProtected left at its default.
                        pwdProtecedStateAndLevel = new PasswordProtectedStateAndLevel() { PasswordProtectedLevel = nPwdProtectedLevel };

                        SoEData soeDataPW = (SoEData)LookupSoEDataItem(_parameters, SoE.SERCOS_PASSWORDPARA_INDEX, null);
                        if (soeDataPW != null)
                        {
                            await TcLogic.UploadParameter(soeDataPW, nChn);
                            string strUnlocked = soeDataPW.GetDisplayValue(nChn, WhichValue.ActValue);
                            // Each level is compared only against its own unlocked text, so a
                            // parameter unlocked for level 1 still counts as protected for a level
                            // 2 command.
                            if (nPwdProtectedLevel == 1 && strUnlocked != AX5XXX_LEVEL1_UNLOCKED)
                            {
                                pwdProtecedStateAndLevel.IsPasswordProtected = true;
                            }
                            else if (nPwdProtectedLevel == 2 && strUnlocked != AX5XXX_LEVEL2_UNLOCKED)
                            {
                                pwdProtecedStateAndLevel.IsPasswordProtected = true;
                                // Only level 2 supplies a default password for the caller to
                                // offer. Level 1 sets the protected flag alone.
                                pwdProtecedStateAndLevel.DefaultPassword = AX5XXX_LEVEL2_PASSWORD;
                            }
                        }
                    }
                }
            }
            return pwdProtecedStateAndLevel;
        }

        /// <summary>
        /// Writes the given password to the SERCOS password parameter on a channel. Returns true
        /// only when the value is accepted by SetDisplayValue and the download's VerifyResult is
        /// valid. A null or empty password, or missing parameters, returns false without contacting
        /// the device.
        /// </summary>
        internal async Task<bool> WritePassword(int nChn, List<ParaData> _parameters, string password)
        {
            if (_parameters != null && !string.IsNullOrEmpty(password))
            {
                SoEData soeDataPW = (SoEData)LookupSoEDataItem(_parameters, SoE.SERCOS_PASSWORDPARA_INDEX, null);
                if (soeDataPW != null)
                {
                    if (soeDataPW.SetDisplayValue(nChn, WhichValue.SetValue, password, TcLogic.CurrentCulture, true))
                    {
                        VerifyResult verifyResult = await TcLogic.DownloadParameter(soeDataPW, nChn);
                        if (verifyResult != null && verifyResult.IsValid)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Refreshes catalog number, hardware version, firmware version and serial number on the
        /// root TcDMDrive of the given node, and for axis modules also the dual-use and
        /// frequency-limit flags. Returns true only when at least one of these fields changed.
        /// </summary>
        public async Task<bool> UpdateDeviceInfoWithPara(IDriveTree drvTree, List<ParaData> _parameters)
        {
            if (drvTree is TcDMDrive || drvTree is DMInverterTypeDevice)
            {
                if (_parameters != null && _parameters.Count > 0)
                {
                    // The values are stored on the root drive even when the node passed in is a
                    // DMInverterTypeDevice, and all uploads use channel 0.
                    TcDMDrive dmDrive = IDriveTreeHelper.GetRootDMDrive(drvTree);
                    int nChangeCount = 0;

                    SoEData soeData = (SoEData)LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("P-0-0324"), null);
                    if (soeData != null)
                    {
                        long lResult = await TcLogic.UploadParameter(soeData, 0);
                        // A field is updated only after a successful upload (result 0) and only
                        // when the new display value differs. A failed upload leaves the old value
                        // in place and does not count as a change.
                        if (lResult == 0)
                        {
                            string strCatalogNo = soeData.GetDisplayValue(0, WhichValue.ActValue);
                            if (strCatalogNo != dmDrive.CatalogNo)
                            {
                                dmDrive.CatalogNo = strCatalogNo;
                                nChangeCount++;
                            }
                        }
                    }

                    soeData = (SoEData)LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("S-0-0031"), null);
                    if (soeData != null)
                    {
                        long lResult = await TcLogic.UploadParameter(soeData, 0);
                        if (lResult == 0)
                        {
                            string strHardwareVersion = soeData.GetDisplayValue(0, WhichValue.ActValue);
                            if (strHardwareVersion != dmDrive.HardwareVersion)
                            {
                                dmDrive.HardwareVersion = strHardwareVersion;
                                nChangeCount++;
                            }
                        }
                    }

                    soeData = (SoEData)LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("S-0-0030"), null);
                    if (soeData != null)
                    {
                        long lResult = await TcLogic.UploadParameter(soeData, 0);
                        if (lResult == 0)
                        {
                            string strFirmwareVersion = soeData.GetDisplayValue(0, WhichValue.ActValue);
                            if (strFirmwareVersion != dmDrive.FirmwareVersion)
                            {
                                dmDrive.FirmwareVersion = strFirmwareVersion;
                                nChangeCount++;
                            }
                        }
                    }

                    soeData = (SoEData)LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("S-0-0432"), null);
                    if (soeData != null)
                    {
                        long lResult = await TcLogic.UploadParameter(soeData, 0);
                        if (lResult == 0)
                        {
                            string strSerialNr = soeData.GetDisplayValue(0, WhichValue.ActValue);
                            if (strSerialNr != dmDrive.SerialNr)
                            {
                                dmDrive.SerialNr = strSerialNr;
                                nChangeCount++;
                            }
                        }
                    }

                    if (dmDrive.IsAxisModule)
                    {
                        SoEDataItem soeDataItemFirmwareIndex = LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("P-0-0322"), "ControlPcb.HwId_3.FirmwareIndex");
                        // Dual-use info counts as present only when the parameter list has this
                        // exact sub item path. Its presence is recorded even when the upload that
                        // follows fails.
                        bool hasDualUseInfo = soeDataItemFirmwareIndex != null;
                        if (dmDrive.HasDualUseInfo != hasDualUseInfo)
                        {
                            dmDrive.HasDualUseInfo = hasDualUseInfo;
                            nChangeCount++;
                        }

                        if (hasDualUseInfo)
                        {
                            long lResult = await TcLogic.UploadParameter(soeDataItemFirmwareIndex, 0);
                            if (lResult == 0)
                            {
                                double? dValue = ((SoEDataItem)soeDataItemFirmwareIndex).TryGetDoubleValueInUnit(0, WhichValue.ActValue, TcLogic.CurrentCulture);
                                if (dValue != null)
                                {
                                    // Bit 0x80 of the firmware index sets the flag. For example,
                                    // 0x83 & 0x80 = 0x80 gives true, and 0x03 gives false.
                                    bool operatingFrequencyLimitation = (((int)dValue.Value) & 0x80) == 0x80;
                                    if (dmDrive.OperatingFrequencyLimitation != operatingFrequencyLimitation)
                                    {
                                        dmDrive.OperatingFrequencyLimitation = operatingFrequencyLimitation;
                                        nChangeCount++;
                                    }
                                }
                            }
                        }
                    }

                    // For example, if only the firmware version differed, nChangeCount is 1 and
                    // the method returns true.
                    return nChangeCount > 0;
                }
            }

            return false;
        }

        /// <summary>
        /// Convenience overload that uses TcLogic's offline parameter list for a power supply. For
        /// any other node it returns NONE with a null voltage and does not contact the device.
        /// </summary>
        public async Task<Tuple<MainSupplyType, double?>> GetInfeedOnlineMainsTypeAndVoltage(IDriveTree drvTree)
        {
            MainSupplyType mainSupplyType = MainSupplyType.NONE;
            double? dMainsVoltage = null;
            if (drvTree is TcDMDrive && ((TcDMDrive)drvTree).IsPowerSupply)
            {
                List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                return await GetInfeedOnlineMainsTypeAndVoltage(drvTree, _parameters);
            }
            return new Tuple<MainSupplyType, double?>(mainSupplyType, dMainsVoltage);
        }
    }
}
