/*
 * Works out which absolute and relative position interfaces a drive channel's feedback slot can
 * offer, reads and writes the feedback polarity parameter and the encoder serial number, and
 * rebuilds a DMFeedbackType from the device's parameters. Online reads (WhichValue.ActValue) use
 * the module id scanned in the slot and upload CoE items through TcLogic. Offline reads ask
 * TcLogic.SlotsManager which module is configured and read stored values.
 * TryGetChannelFeedbackFromDevice chains GetFeedbackInfoFromDevice, which picks the online path or
 * its offline variant, then TryGetFeedbackParameterTypeListFromDevice, then copies the Calc CoE
 * init commands. Per-channel CoE indexes are a base value plus 0x400 times the channel id, plus 32
 * for Feedback2.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using CalreTra.TcBaseData;
using CalreTra.TcDriveBase;
using TwinCAT.Ads;

namespace CalreTra.TcDriveManagerLib
{
    public partial class AX8000TcHelper : CoETcDriveHelperBase, ITcDriveHelper
    {
        /// <summary>
        /// Builds one interface list per KindType (rotary or linear) from the modules listed in the
        /// configured feedback slot, not from a device scan. absItfsDict is non-null only when
        /// drvTree is a DMInverterChannelType. relItfsDict stays null unless an incremental module
        /// is found. If an exception is caught, both out values keep whatever was built before it.
        /// </summary>
        public void GetSupportedFeedbackInterfaces(IDriveTree drvTree, FeedbackTypeFeedbackUse feedbackuse, out Dictionary<CalreTra.TcDriveBase.KindType, List<AbsolutePositionInterfaceType>> absItfsDict, out Dictionary<CalreTra.TcDriveBase.KindType, List<RelativePositionInterfaceType>> relItfsDict)
        {
            // Out parameters must be assigned before the try, so callers get defined values even
            // when the type check fails or an exception is caught.
            absItfsDict = null;
            relItfsDict = null;
            try
            {
                if (drvTree is DMInverterChannelType)
                {
                    absItfsDict = new Dictionary<CalreTra.TcDriveBase.KindType, List<AbsolutePositionInterfaceType>>();
                    DMInverterChannelType channelEx = drvTree as DMInverterChannelType;
                    // The configured slot layout held by TcLogic.SlotsManager; when it is null,
                    // the lists stay empty apart from the 'none' pass below.
                    SlotsManager currentStarterKitEsc = this.TcLogic.SlotsManager;
                    if (channelEx != null && currentStarterKitEsc != null)
                    {
                        // GetFeedbackSlotNr maps the channel id and feedback use to an index into
                        // Slots.
                        int num = GetFeedbackSlotNr(channelEx.ChnId, feedbackuse);

                        // A slot number at or beyond Slots.Count skips the module loop and leaves
                        // absItfsDict empty instead of indexing out of range.
                        if (num < currentStarterKitEsc.Slots.Count)
                        {
                            DMSlotType starterKitEscSlot = currentStarterKitEsc.Slots[num];
                            foreach (ModuleType designModule in starterKitEscSlot.ModuleList)
                            {
                                // Defaults for each module: rotary with no absolute interface. An
                                // unrecognised module id therefore adds nothing, because the check
                                // further down skips Item0Nointerface.
                                KindType kindType = KindType.Item0Rotatory;
                                AbsolutePositionInterfaceType absPosItf = AbsolutePositionInterfaceType.Item0Nointerface;

                                // ModuleIdent is a text value parsed as hex or decimal. Only the
                                // DMUtil.LowWord result is compared with the ModuleId constants,
                                // the same form that the online and offline scans compare.
                                uint moduleId = DMUtil.LowWord(Extra.ParseHexDecStringToUint(designModule.Type.ModuleIdent));
                                // Each branch pairs a rotary and a linear module id. The linear id
                                // switches kindType to Item1Linear, and both ids share one
                                // interface value. The OCT and EnDat30 ids both map to
                                // Item30Privalixinternal.
                                if (moduleId == AX8000TcHelper.ModuleId_Feedback_OCT_Rotary || moduleId == AX8000TcHelper.ModuleId_Feedback_OCT_Linear)
                                {
                                    if (moduleId == AX8000TcHelper.ModuleId_Feedback_OCT_Linear)
                                    {
                                        kindType = KindType.Item1Linear;
                                    }
                                    absPosItf = AbsolutePositionInterfaceType.Item30Privalixinternal;
                                }
                                else if (moduleId == AX8000TcHelper.ModuleId_Feedback_EnDat22_Rotary || moduleId == AX8000TcHelper.ModuleId_Feedback_EnDat22_Linear)
                                {
                                    if (moduleId == AX8000TcHelper.ModuleId_Feedback_EnDat22_Linear)
                                    {
                                        kindType = KindType.Item1Linear;
                                    }
                                    absPosItf = AbsolutePositionInterfaceType.Item3EnDat22;
                                }
                                else if (moduleId == AX8000TcHelper.ModuleId_Feedback_BiSSC_Rotary || moduleId == AX8000TcHelper.ModuleId_Feedback_BiSSC_Linear)
                                {
                                    if (moduleId == AX8000TcHelper.ModuleId_Feedback_BiSSC_Linear)
                                    {
                                        kindType = KindType.Item1Linear;
                                    }
                                    absPosItf = AbsolutePositionInterfaceType.Item5BiSSC;
                                }
                                else if (moduleId == AX8000TcHelper.ModuleId_Feedback_EnDat30_Rotary || moduleId == AX8000TcHelper.ModuleId_Feedback_EnDat30_Linear)
                                {
                                    if (moduleId == AX8000TcHelper.ModuleId_Feedback_EnDat30_Linear)
                                    {
                                        kindType = KindType.Item1Linear;
                                    }
                                    absPosItf = AbsolutePositionInterfaceType.Item30Privalixinternal;
                                }
                                else if (moduleId == AX8000TcHelper.ModuleId_Feedback_Incremental_Rotary || moduleId == AX8000TcHelper.ModuleId_Feedback_Incremental_Linear)
                                {
                                    // Incremental modules set no absolute interface. Instead both
                                    // relative interfaces are offered for the kind, matching the
                                    // two signal-shape values (0 and 1) that
                                    // GetFeedbackInfoFromDevice maps back to these enums.
                                    if (moduleId == AX8000TcHelper.ModuleId_Feedback_Incremental_Linear)
                                    {
                                        kindType = KindType.Item1Linear;
                                    }

                                    // Created only on the first incremental module, so a null
                                    // dictionary means none was seen. The 'none' pass after the
                                    // loop relies on this.
                                    if (relItfsDict == null)
                                    {
                                        relItfsDict = new Dictionary<CalreTra.TcDriveBase.KindType, List<RelativePositionInterfaceType>>();
                                    }

                                    if (!relItfsDict.ContainsKey(kindType))
                                    {
                                        relItfsDict.Add(kindType, new List<RelativePositionInterfaceType>());
                                    }

                                    List<RelativePositionInterfaceType> itfs = relItfsDict[kindType];
                                    // The Contains checks stop duplicates when a slot lists more
                                    // than one module of the same kind.
                                    if (!itfs.Contains(RelativePositionInterfaceType.Item1Sinecosine1Vpp))
                                    {
                                        itfs.Add(RelativePositionInterfaceType.Item1Sinecosine1Vpp);
                                    }
                                    if (!itfs.Contains(RelativePositionInterfaceType.Item2IncrementalTTL5V))
                                    {
                                        itfs.Add(RelativePositionInterfaceType.Item2IncrementalTTL5V);
                                    }
                                }

                                // Incremental modules reach here with absPosItf still
                                // Item0Nointerface, so they never add an absolute entry.
                                if (absPosItf != AbsolutePositionInterfaceType.Item0Nointerface)
                                {
                                    if (!absItfsDict.ContainsKey(kindType))
                                    {
                                        absItfsDict.Add(kindType, new List<AbsolutePositionInterfaceType>());
                                    }
                                    List<AbsolutePositionInterfaceType> itfs = absItfsDict[kindType];
                                    // Item1BiSSB is added only when Item5BiSSC is first inserted
                                    // for a kind, so it appears once, directly after Item5BiSSC.
                                    if (!itfs.Contains(absPosItf))
                                    {
                                        itfs.Add(absPosItf);
                                        // in case of BiSS-C we also allow BiSS-D
                                        if (absPosItf == AbsolutePositionInterfaceType.Item5BiSSC)
                                        {
                                            itfs.Add(AbsolutePositionInterfaceType.Item1BiSSB);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // add for 'none' feedback possibility, plus 'Unknown' for the absolute interface type
                    // (for the case no absolute encoder is present)
                    if (relItfsDict != null)
                    {
                        // Walks only kinds that have relative interfaces. Kinds found only in
                        // absItfsDict get no Item0Nointerface entry, and when relItfsDict is null
                        // no 'none' entry is added at all. Adding to absItfsDict while iterating
                        // relItfsDict is allowed because they are different dictionaries.
                        foreach (KeyValuePair<KindType, List<RelativePositionInterfaceType>> kvp in relItfsDict)
                        {
                            if (!absItfsDict.ContainsKey(kvp.Key))
                            {
                                absItfsDict.Add(kvp.Key, new List<AbsolutePositionInterfaceType>());
                            }
                            List<AbsolutePositionInterfaceType> itfs = absItfsDict[kvp.Key];
                            // Relative 'none' is added only when the kind already has an absolute
                            // interface. Example: BiSSC_Rotary plus Incremental_Rotary gives abs
                            // [None, BiSSC, BiSSB] and rel [None, Sinecosine, TTL].
                            // Incremental_Rotary alone gives abs [None] and rel [Sinecosine, TTL],
                            // so a relative interface must be chosen.
                            if (itfs.Count > 0)
                            {
                                // Inserting into the list value does not change the dictionary
                                // itself, so the foreach over relItfsDict stays valid.
                                kvp.Value.Insert(0, RelativePositionInterfaceType.Item0Nointerface);
                            }
                            itfs.Insert(0, AbsolutePositionInterfaceType.Item0Nointerface);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors here are reported at Information level. Any partial dictionaries are
                // returned as they are.
                WriteReport(ex.ToString(), ReportType.Information);
            }
        }

        /// <summary>
        /// Returns the encoder serial number read from subindex 5 of the channel's object, after
        /// uploading its current value from the device. Returns an empty string when drvTree is not
        /// an inverter channel, the parameter list is null or empty, or the item is not in the
        /// list. Upload exceptions are not caught here and reach the caller.
        /// </summary>
        public async System.Threading.Tasks.Task<string> GetFeedbackOnlineSerialNr(IDriveTree drvTree, List<ParaData> _parameters, FeedbackTypeFeedbackUse feedbackUse)
        {
            string serialNr = string.Empty;
            if (drvTree is DMInverterChannelType && _parameters != null && _parameters.Count > 0)
            {
                DMInverterChannelType drvChannel = drvTree as DMInverterChannelType;
                int nChn = drvChannel.ChnId;
                // Example: channel 0 uses index 13002, and channel 1 uses 13002 + 1024 = 14026.
                int encSerialNrIndex = 13002 + (0x400 * nChn);
                CoEDataItem coeDataItemEncSerialNr = LookupCoEDataItem(_parameters, encSerialNrIndex, 5);
                if (coeDataItemEncSerialNr != null)
                {
                    // The upload refreshes the item's ActValue, so the value read next comes from
                    // the device and not from the stored list.
                    await TcLogic.UploadParameter(coeDataItemEncSerialNr);
                    // Formatted with the fixed locale id 1033, not with TcLogic.CurrentCulture as
                    // the polarity methods use.
                    serialNr = coeDataItemEncSerialNr.GetDisplayValue(WhichValue.ActValue, 1033);
                }
            }
            return serialNr;
        }

        /// <summary>
        /// Reads the stored set value of the invert parameter for the feedback with the requested
        /// use in block nBlock, and caches the result in that feedback's InvertFeedbackDirection.
        /// Returns false when the use is neither Commutation nor Feedback2, when a model item or
        /// parameter is missing, or when an exception is caught.
        /// </summary>
        public bool GetFeedbackPolarityInvert(IDriveTree drvTree, int nBlock, FeedbackTypeFeedbackUse feedbackuse)
        {
            try
            {
                if (drvTree is DMInverterChannelType)
                {
                    DMInverterChannelType drvChannel = drvTree as DMInverterChannelType;
                    DMInverterChannelTypeBlock workBlock = drvChannel.Block[nBlock];
                    if (workBlock != null && workBlock.Feedback != null)
                    {
                        // Only the first feedback entry with a matching FeedbackUse is considered.
                        DMFeedbackType drvFeedback = workBlock.Feedback.FirstOrDefault(f => f.FeedbackUse == feedbackuse);
                        if (drvFeedback != null)
                        {
                            int nChn = drvChannel.ChnId;

                            // The offline parameter list, so the result reflects the project's
                            // SetValue, not a value read from the device.
                            List<ParaData> parameters = this.TcLogic.GetOfflineParameterlist();
                            string paramPropertyName = null;
                            // Only Commutation and Feedback2 map to a parameter name. Any other
                            // use leaves the name null and the method returns false.
                            switch (feedbackuse)
                            {
                                case FeedbackTypeFeedbackUse.Commutation:
                                    paramPropertyName = "AxisMain_InvertFeedback1";
                                    break;
                                case FeedbackTypeFeedbackUse.Feedback2:
                                    paramPropertyName = "AxisMain_InvertFeedback2";
                                    break;
                            }
                            if (!string.IsNullOrEmpty(paramPropertyName))
                            {
                                // The DM property name is resolved for this channel. The 'as' cast
                                // gives null for any other ParaData type, which also ends in
                                // false.
                                CoEDataItem coeDataItem = GetParamterPerDMPropName(drvChannel, parameters, paramPropertyName) as CoEDataItem;
                                if (coeDataItem != null)
                                {
                                    double? value = coeDataItem.TryGetDoubleValueInUnit(WhichValue.SetValue, this.TcLogic.CurrentCulture);
                                    //  0	No inversion of the feedback1 (default value)
                                    //  1	Inversion of the feedback1
                                    //  256	No inversion of the feedback2 (default value)
                                    //  257	Inversion of the feedback2

                                    bool bInvert = (value.HasValue && (int)value.Value == 1);
                                    // Only a value whose integer part is 1 counts as inverted. A
                                    // missing value reads as false. The drive model is updated
                                    // before returning, so it matches what was read.
                                    drvFeedback.InvertFeedbackDirection = bInvert;
                                    return bInvert;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures here are reported as Error, while the setter reports them as
                // Information.
                WriteReport(ex.ToString(), ReportType.Error);
            }
            return false;
        }

        /// <summary>
        /// Writes "1" or "0" into the invert parameter's SetValue, makes sure the startup list
        /// carries a matching CoE init command, saves it and refreshes the CRC when allowed. True
        /// is returned, and the model's InvertFeedbackDirection changed, only when the init command
        /// was created or updated.
        /// </summary>
        public bool SetFeedbackPolarityInvert(IDriveTree drvTree, int nBlock, FeedbackTypeFeedbackUse feedbackuse, bool bInvert)
        {
            try
            {
                if (drvTree is DMInverterChannelType)
                {
                    DMInverterChannelType drvChannel = drvTree as DMInverterChannelType;
                    DMInverterChannelTypeBlock workBlock = drvChannel.Block[nBlock];
                    if (workBlock != null && workBlock.Feedback != null)
                    {
                        DMFeedbackType drvFeedback = workBlock.Feedback.FirstOrDefault(f => f.FeedbackUse == feedbackuse);
                        if (drvFeedback != null)
                        {
                            int nChn = drvChannel.ChnId;

                            List<ParaData> parameters = this.TcLogic.GetOfflineParameterlist();
                            string paramPropertyName = null;
                            switch (feedbackuse)
                            {
                                case FeedbackTypeFeedbackUse.Commutation:
                                    paramPropertyName = "AxisMain_InvertFeedback1";
                                    break;
                                case FeedbackTypeFeedbackUse.Feedback2:
                                    paramPropertyName = "AxisMain_InvertFeedback2";
                                    break;
                            }
                            if (!string.IsNullOrEmpty(paramPropertyName))
                            {
                                CoEDataItem coeDataItem = GetParamterPerDMPropName(drvChannel, parameters, paramPropertyName) as CoEDataItem;
                                // A read-only parameter is left untouched and the method returns
                                // false.
                                if (coeDataItem != null && !coeDataItem.IsReadOnly)
                                {
                                    //  0	No inversion of the feedback1 (default value)
                                    //  1	Inversion of the feedback1
                                    //  256	No inversion of the feedback2 (default value)
                                    //  257	Inversion of the feedback2

                                    string strValue = bInvert ? 1.ToString() : 0.ToString();
                                    // The text is parsed with TcLogic.CurrentCulture. A false
                                    // result leaves both the startup list and the model unchanged.
                                    bool bRet = coeDataItem.SetDisplayValue(WhichValue.SetValue, strValue, this.TcLogic.CurrentCulture);
                                    if (bRet)
                                    {
                                        // CanRefreshCRC is queried before SaveStartuplist runs, so
                                        // the refresh decision reflects the state before saving.
                                        bool bCanRefreshCRC = this.TcLogic.CanRefreshCRC();
                                        // Item2 reports what happened to the startup-list entry.
                                        // Any result other than CreateNew or UpdateExisted returns
                                        // false, although the SetValue written above stays in
                                        // place.
                                        Tuple<EthernCATSlaveMailboxCoEInitCmd, Startuplist.EnsureInitCmdRet> itemx1 = this.TcLogic.Startuplist.EnsureCoEInitCmd(coeDataItem);
                                        if (itemx1.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || itemx1.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                                        {
                                            this.TcLogic.SaveStartuplist(false);
                                            if (bCanRefreshCRC)
                                            {
                                                // The CRC is refreshed only after the startup list
                                                // has been saved.
                                                this.TcLogic.RefreshCRC();
                                            }
                                            // The model flag changes only on this success path, so
                                            // it never moves ahead of the saved startup list.
                                            drvFeedback.InvertFeedbackDirection = bInvert;
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are reported at Information level and the method returns false.
                WriteReport(ex.ToString(), ReportType.Information);
            }
            return false;
        }

        /// <summary>
        /// Decides whether a feedback module can be scanned. The answer defaults to true and stays
        /// true when TcLogic or its ParaManager is missing or an exception is caught. Controllers
        /// at or below revision 0x68 decide by module id. Newer ones read a property from the
        /// module's vendor-specific XML.
        /// </summary>
        private bool IsModuleFeedbackScannable(ModuleType moduleType, uint moduleIndex)
        {
            bool bFeedbackIsScannable = true;

            try
            {
                if (this.TcLogic?.ParaManager != null)
                {
                    // Bits 16 to 31 of RevisionCode are taken. Example: a RevisionCode of
                    // 0x00690000 gives 0x69, which is above 0x68 and so takes the XML path.
                    ulong controllerRevision = ((this.TcLogic.ParaManager.RevisionCode >> (8 * 2)/*skip last two bytes*/) & 0x0000FFFF);
                    if (controllerRevision <= 0x68) // <= AX8000 V1.4+B104
                    {
                        uint moduleIdent = DMUtil.LowWord(moduleIndex);
                        // On these revisions only the BiSSC linear, BiSSC rotary and Simulation
                        // rotary ids report false. The id comes from moduleIndex, not from
                        // moduleType.
                        bFeedbackIsScannable = ((moduleIdent != ModuleId_Feedback_BiSSC_Linear) && (moduleIdent != ModuleId_Feedback_BiSSC_Rotary) && (moduleIdent != ModuleId_Feedback_Simulation_Rotary));
                    }
                    else
                    {
                        if (moduleType.VendorSpecific != null && moduleType.VendorSpecific.Any != null)
                        {
                            // Only the first vendor-specific element named TcDriveManager is read.
                            // Without it, the default true is returned.
                            XmlElement xmlData = moduleType.VendorSpecific.Any.FirstOrDefault(x => x.Name == "TcDriveManager");
                            if (xmlData != null)
                            {
                                // The XmlElement is re-parsed into an XElement so LINQ to XML can
                                // be used. Elements("Property") returns only direct children.
                                var feedbackProperties = XElement.Parse(xmlData.OuterXml)?.Elements("Property");
                                if (feedbackProperties != null)
                                {
                                    foreach (XElement prop in feedbackProperties)
                                    {
                                        XElement elemName = prop.Element("Name");
                                        XElement elemValue = prop.Element("Value");
                                        if (elemName != null && elemValue != null)
                                        {
                                            // Only the first Property with both a Name and a Value
                                            // is checked. It yields true only if it is named
                                            // FeedbackScannable with a non-zero integer value; for
                                            // example Value 1 gives true and Value 0 gives false.
                                            // A non-numeric Value throws before the assignment, so
                                            // the empty catch returns the earlier true.
                                            bFeedbackIsScannable = (elemName.Value == "FeedbackScannable" && int.Parse(elemValue.Value) != 0);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            { }
            return bFeedbackIsScannable;
        }

        /// <summary>
        /// Builds a new DMFeedbackType from what the device or project reports, without changing
        /// the model. Returns null when neither interface is found and the module is not a
        /// simulation, when inputs are missing, or when any exception occurs, including the
        /// NotSupportedException for a block other than 0. Exceptions are swallowed without a
        /// report.
        /// </summary>
        public async System.Threading.Tasks.Task<DMFeedbackType> TryGetChannelFeedbackFromDevice(IDriveTree drvTree, int nBlock, List<ParaData> _parameters, FeedbackTypeFeedbackUse feedbackuse, WhichValue whichValue)
        {
            try
            {
                if (drvTree is DMInverterChannelType)
                {
                    DMInverterChannelType drvChannel = drvTree as DMInverterChannelType;
                    if (_parameters != null && _parameters.Count > 0 && drvChannel != null)
                    {
                        Startuplist currentStartuplist = this.TcLogic.Startuplist;
                        if (drvChannel != null && currentStartuplist != null)
                        {
                            int nChn = drvChannel.ChnId;
                            // Read before the awaits. The Calc CoE copy further down uses this
                            // block's existing feedback of the same use as its template.
                            DMInverterChannelTypeBlock workBlock = drvChannel.Block[nBlock];
                            // Get the feedback info from the device (online and offline). If if fails, the feedback situation is unknown.
                            AX8000FeedbackInfo feedbackInfo = await GetFeedbackInfoFromDevice(drvTree, nBlock, _parameters, feedbackuse, whichValue);
                            if (feedbackInfo != null)
                            {
                                // Either interface being set is enough for a full feedback. An
                                // incremental-only module has Item0Nointerface as its absolute
                                // interface.
                                if (feedbackInfo.AbsItf != AbsolutePositionInterfaceType.Item0Nointerface || feedbackInfo.RelativeItf != RelativePositionInterfaceType.Item0Nointerface)
                                {
                                    DMFeedbackType dmfeedback = new DMFeedbackType();
                                    dmfeedback.FeedbackUse = feedbackuse;
                                    dmfeedback.DatabaseType = new FeedbackType()
                                    {
                                        IsRotary = feedbackInfo.IsRotary,
                                        AbsolutePosInterface = feedbackInfo.AbsItf,
                                        RelativePosInterface = feedbackInfo.RelativeItf
                                    };

                                    // The result is null when no data-sheet mapping exists for
                                    // this combination, and DatabaseParameters is then null as
                                    // well.
                                    List<FeedbackParameterType> drvFeedbackParamTypeColl = await TryGetFeedbackParameterTypeListFromDevice(_parameters, feedbackuse, whichValue, currentStartuplist, nChn, feedbackInfo.AbsItf,feedbackInfo. RelativeItf,feedbackInfo.IsRotary);
                                    dmfeedback.DatabaseParameters = drvFeedbackParamTypeColl;

                                    //  (only those from Feedback DataSheet nodes in the DB not available now)
                                    if (workBlock != null && workBlock.Feedback != null)
                                    {
                                        DMFeedbackType drvFeedback = workBlock.Feedback.FirstOrDefault(f => f.FeedbackUse == feedbackuse);
                                        if (drvFeedback != null && drvFeedback.Calc != null && drvFeedback.Calc.CoE != null)
                                        {
                                            DMCalcCoE drvCalcCoE = new DMCalcCoE();
                                            dmfeedback.Calc = new DMCalc() { CoE = drvCalcCoE };
                                            // Each init command of the existing model feedback is
                                            // looked up by its parsed index and subindex. A fresh
                                            // command is built from the item's current value.
                                            // Commands whose item is not in _parameters, or for
                                            // which NewCoEInitCmd returns null, are dropped.
                                            foreach (EthernCATSlaveMailboxCoEInitCmd drvCoEInitCmd in drvFeedback.Calc.CoE.InitCmds)
                                            {
                                                int calcCoeIndex = Extra.ParseHexDecStringToInt(drvCoEInitCmd.Index);
                                                int subIndex = Extra.ParseHexDecStringToInt(drvCoEInitCmd.SubIndex);
                                                CoEDataItem calCoeDataItem = LookupCoEDataItem(_parameters, calcCoeIndex, subIndex);
                                                if (calCoeDataItem != null)
                                                {
                                                    if (calCoeDataItem != null && whichValue == WhichValue.ActValue)
                                                    {
                                                        // Uploading happens only for online reads. Offline
                                                        // reads use the values already held in the list.
                                                        await this.TcLogic.UploadParameter(calCoeDataItem);
                                                    }
                                                    EthernCATSlaveMailboxCoEInitCmd drvNewCoEInitCmd = NewCoEInitCmd(currentStartuplist, calCoeDataItem, whichValue);
                                                    if (drvNewCoEInitCmd != null)
                                                    {
                                                        drvCalcCoE.InitCmds.Add(drvNewCoEInitCmd);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    return dmfeedback;
                                }
                                else
                                {
                                    // A simulation module has no interfaces. It gets a minimal
                                    // feedback carrying only IsSimulation, the use and the rotary
                                    // flag. Anything else without interfaces returns null.
                                    if (feedbackInfo.IsSimulation)
                                    {
                                        return new DMFeedbackType() { IsSimulation = true, FeedbackUse = feedbackuse, DatabaseType = new FeedbackType() { IsRotary = feedbackInfo.IsRotary } };
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            { }
            return null;
        }

        /// <summary>
        /// For ActValue, the module id scanned in the slot decides the interfaces. Any other
        /// WhichValue goes to the offline variant. Returns null when drvTree is not an inverter
        /// channel or the scan yields no id. Throws for any nBlock other than 0.
        /// </summary>
        private async System.Threading.Tasks.Task<AX8000FeedbackInfo> GetFeedbackInfoFromDevice(IDriveTree drvTree, int nBlock, List<ParaData> _parameters, FeedbackTypeFeedbackUse feedbackUse, WhichValue whichValue)
        {
            if (drvTree is DMInverterChannelType)
            {
                var drvChannel = drvTree as DMInverterChannelType;
                if (drvChannel == null)
                {
                    throw new InvalidOperationException("Inverter channel is null.");
                }
                if (nBlock != 0)
                {
                    throw new NotSupportedException("More than one block in controller is not yet supported.");
                }
                int nSlot = GetFeedbackSlotNr(drvChannel.ChnId, feedbackUse);
                if (whichValue == WhichValue.ActValue)
                {
                    // keep scannigned slot
                    uint? _scanedModuleId = await GetOnlineModuleIdInSlot(_parameters, nSlot);
                    if (_scanedModuleId.HasValue)
                    {
                        uint moduleId = _scanedModuleId.Value;

                        // All flags compare the DMUtil.LowWord part of the scanned id. An id that
                        // matches none of them keeps the defaults: no interface, rotary, not
                        // simulated.
                        bool isRotOct = (DMUtil.LowWord(moduleId) == ModuleId_Feedback_OCT_Rotary);
                        bool isLinOct = (DMUtil.LowWord(moduleId) == ModuleId_Feedback_OCT_Linear);
                        bool isRotEnDat22 = (DMUtil.LowWord(moduleId) == ModuleId_Feedback_EnDat22_Rotary);
                        bool isLinEnDat22 = (DMUtil.LowWord(moduleId) == ModuleId_Feedback_EnDat22_Linear);
                        bool isRotBiSSC = (DMUtil.LowWord(moduleId) == ModuleId_Feedback_BiSSC_Rotary);
                        bool isLinBiSSC = (DMUtil.LowWord(moduleId) == ModuleId_Feedback_BiSSC_Linear);
                        bool isRotEnDat30 = (DMUtil.LowWord(moduleId) == ModuleId_Feedback_EnDat30_Rotary);
                        bool isLinEnDat30 = (DMUtil.LowWord(moduleId) == ModuleId_Feedback_EnDat30_Linear);
                        bool isRotIncremental = (DMUtil.LowWord(moduleId) == ModuleId_Feedback_Incremental_Rotary);
                        bool isLinIncremental = (DMUtil.LowWord(moduleId) == ModuleId_Feedback_Incremental_Linear);
                        bool isRotSimulation = (DMUtil.LowWord(moduleId) == ModuleId_Feedback_Simulation_Rotary);

                        AbsolutePositionInterfaceType absPosItf = AbsolutePositionInterfaceType.Item0Nointerface;
                        RelativePositionInterfaceType relPosItf = RelativePositionInterfaceType.Item0Nointerface;
                        bool isRotary = true;
                        bool isSimulation = false;

                        if (isRotOct)
                        {
                            absPosItf = AbsolutePositionInterfaceType.Item30Privalixinternal;
                            isRotary = true;
                        }
                        else if (isLinOct)
                        {
                            absPosItf = AbsolutePositionInterfaceType.Item30Privalixinternal;
                            isRotary = false;
                        }
                        else if (isRotEnDat22)
                        {
                            absPosItf = AbsolutePositionInterfaceType.Item3EnDat22;
                            isRotary = true;
                        }
                        else if (isLinEnDat22)
                        {
                            absPosItf = AbsolutePositionInterfaceType.Item3EnDat22;
                            isRotary = false;
                        }
                        else if (isRotBiSSC)
                        {
                            absPosItf = AbsolutePositionInterfaceType.Item5BiSSC;
                            isRotary = true;
                        }
                        else if (isLinBiSSC)
                        {
                            absPosItf = AbsolutePositionInterfaceType.Item5BiSSC;
                            isRotary = false;
                        }
                        else if (isRotSimulation)
                        {
                            // Simulation sets no interface, which sends
                            // TryGetChannelFeedbackFromDevice into its simulation branch.
                            isSimulation = true;
                            isRotary = true;
                        }
                        else if (isRotEnDat30)
                        {
                            absPosItf = AbsolutePositionInterfaceType.Item30Privalixinternal;
                            isRotary = true;
                        }
                        else if (isLinEnDat30)
                        {
                            absPosItf = AbsolutePositionInterfaceType.Item30Privalixinternal;
                            isRotary = false;
                        }
                        else if (isRotIncremental || isLinIncremental)
                        {
                            // Example: channel 1 uses 13039 + 1024 = 14063 for Feedback1 and 14095
                            // for Feedback2. Subindex 3 holds the signal shape.
                            int encSignalSetupIndex = 13039 + (0x400 * drvChannel.ChnId);
                            if (feedbackUse == FeedbackTypeFeedbackUse.Feedback2)
                            {
                                encSignalSetupIndex = encSignalSetupIndex + 32;
                            }
                            CoEDataItem dataItem = LookupCoEDataItem(_parameters, encSignalSetupIndex, 3);       // 3: Signal shape AX8000 VST.doc
                            if (dataItem != null)
                            {
                                // The value read is the ActValue, obtained through the awaited
                                // TryGetDoubleFromPara.
                                double? value = await TryGetDoubleFromPara(TcLogic.Startuplist, dataItem, WhichValue.ActValue, this.TcLogic.CurrentCulture);
                                if (value.HasValue)
                                {
                                    // The cast truncates the value. Values other than 0 and 1
                                    // leave relPosItf as Item0Nointerface.
                                    int rowIndex = (int)value.Value;
                                    // 0            Incremental with sin and cos signals
                                    // 1            Incremental with A, B, N signals
                                    if (rowIndex == 0)
                                    {
                                        relPosItf = RelativePositionInterfaceType.Item1Sinecosine1Vpp;
                                    }
                                    else if (rowIndex == 1)
                                    {
                                        relPosItf = RelativePositionInterfaceType.Item2IncrementalTTL5V;
                                    }
                                    // This is set only when a value was read. Otherwise isRotary
                                    // keeps its default true, also for Incremental_Linear.
                                    isRotary = isRotIncremental;
                                }
                            }
                        }
                        // Returned for every matched or unmatched scanned id, so only a missing id
                        // gives null on the online path.
                        return new AX8000FeedbackInfo() { AbsItf = absPosItf, RelativeItf = relPosItf, IsRotary = isRotary, IsSimulation = isSimulation };
                    }
                }
                else
                {
                    // The offline variant is synchronous, and its result is returned directly from
                    // this async method.
                    return GetFeedbackInfoFromDeviceOffline(drvTree, nBlock, _parameters, feedbackUse, whichValue);
                }
            }
            return null;
        }

        private async System.Threading.Tasks.Task<List<FeedbackParameterType>> TryGetFeedbackParameterTypeListFromDevice(List<ParaData> _parameters, FeedbackTypeFeedbackUse feedbackuse, WhichValue whichValue, Startuplist currentStartuplist, int nChn, AbsolutePositionInterfaceType absInterfaceType, RelativePositionInterfaceType relInterfaceType, bool isRotary)
        {
            KindType eFbKind = isRotary ? KindType.Item0Rotatory : KindType.Item1Linear;

            FeedbackDataSheetMapping currentFeedbackDataSheetMapping = GetFeedbackDataSheetMapping(absInterfaceType, relInterfaceType, feedbackuse, isRotary, nChn);
            List<FeedbackParameterType> drvFeedbackParamTypeColl = currentFeedbackDataSheetMapping != null ? await TryResumeDatabaseParameterFromParas(isRotary, _parameters, currentFeedbackDataSheetMapping.Items, whichValue) : null;
            if (drvFeedbackParamTypeColl != null)
            {
                TcDriveHelperBase.CompleteFeedbackParameterTypeListFromDevice(absInterfaceType, relInterfaceType, eFbKind, drvFeedbackParamTypeColl);
            }
            return drvFeedbackParamTypeColl;
        }

        /// <summary>
        /// Scans all encoder informations offline. For better performance it is assumed,
        /// that parameters that are inactive are in the paramters list.
        /// </summary>
        /// <param name="drvTree">The inverter channel to scan</param>
        /// <param name="nBlock">The block number</param>
        /// <param name="_parameters">The list of coe parameters of the device</param>
        /// <param name="feedbackUse">The feedback to scan</param>
        /// <param name="whichValue">Offline whichValue to get value from device</param>
        private AX8000FeedbackInfo GetFeedbackInfoFromDeviceOffline(IDriveTree drvTree, int nBlock, List<ParaData> _parameters, FeedbackTypeFeedbackUse feedbackUse, WhichValue whichValue)
        {
            // Online values are rejected here; GetFeedbackInfoFromDevice sends ActValue to its own
            // scan path instead.
            if (whichValue == WhichValue.ActValue)
            {
                throw new InvalidOperationException($"{whichValue} is not correct for this call.");
            }
            if (drvTree is DMInverterChannelType)
            {
                var drvChannel = drvTree as DMInverterChannelType;
                if (drvChannel == null)
                {
                    throw new InvalidOperationException("Inverter channel is null.");
                }
                if (nBlock != 0)
                {
                    throw new NotSupportedException("More than one block in controller is not yet supported.");
                }
                int nSlot = GetFeedbackSlotNr(drvChannel.ChnId, feedbackUse);

                // Each query returns bool?. A null answer is treated like false by the HasValue
                // checks below.
                bool? isRotOct = TcLogic.SlotsManager.IsSlotWithModuleConfigured(nSlot, ModuleId_Feedback_OCT_Rotary);
                bool? isLinOct = TcLogic.SlotsManager.IsSlotWithModuleConfigured(nSlot, ModuleId_Feedback_OCT_Linear);
                bool? isRotEnDat22 = TcLogic.SlotsManager.IsSlotWithModuleConfigured(nSlot, ModuleId_Feedback_EnDat22_Rotary);
                bool? isLinEnDat22 = TcLogic.SlotsManager.IsSlotWithModuleConfigured(nSlot, ModuleId_Feedback_EnDat22_Linear);
                bool? isRotBiSSC = TcLogic.SlotsManager.IsSlotWithModuleConfigured(nSlot, ModuleId_Feedback_BiSSC_Rotary);
                bool? isLinBiSSC = TcLogic.SlotsManager.IsSlotWithModuleConfigured(nSlot, ModuleId_Feedback_BiSSC_Linear);
                bool? isRotEnDat30 = TcLogic.SlotsManager.IsSlotWithModuleConfigured(nSlot, ModuleId_Feedback_EnDat30_Rotary);
                bool? isLinEnDat30 = TcLogic.SlotsManager.IsSlotWithModuleConfigured(nSlot, ModuleId_Feedback_EnDat30_Linear);
                bool? isRotIncremental = TcLogic.SlotsManager.IsSlotWithModuleConfigured(nSlot, ModuleId_Feedback_Incremental_Rotary);
                bool? isLinIncremental = TcLogic.SlotsManager.IsSlotWithModuleConfigured(nSlot, ModuleId_Feedback_Incremental_Linear);
                bool? isRotSimulation = TcLogic.SlotsManager.IsSlotWithModuleConfigured(nSlot, ModuleId_Feedback_Simulation_Rotary);

                AbsolutePositionInterfaceType absPosItf = AbsolutePositionInterfaceType.Item0Nointerface;
                RelativePositionInterfaceType relPosItf = RelativePositionInterfaceType.Item0Nointerface;
                bool isRotary = true;
                bool isSimulation = false;

                if (isRotOct.HasValue && isRotOct.Value)
                {
                    absPosItf = AbsolutePositionInterfaceType.Item30Privalixinternal;
                    isRotary = true;
                }
                if (isLinOct.HasValue && isLinOct.Value)
                {
                    absPosItf = AbsolutePositionInterfaceType.Item30Privalixinternal;
                    isRotary = false;
                }
                else if (isRotEnDat22.HasValue && isRotEnDat22.Value)
                {
                    absPosItf = AbsolutePositionInterfaceType.Item3EnDat22;
                    isRotary = true;
                }
                else if (isLinEnDat22.HasValue && isLinEnDat22.Value)
                {
                    absPosItf = AbsolutePositionInterfaceType.Item3EnDat22;
                    isRotary = false;
                }
                else if (isRotBiSSC.HasValue && isRotBiSSC.Value)
                {
                    absPosItf = AbsolutePositionInterfaceType.Item5BiSSC;
                    isRotary = true;
                }
                else if (isLinBiSSC.HasValue && isLinBiSSC.Value)
                {
                    absPosItf = AbsolutePositionInterfaceType.Item5BiSSC;
                    isRotary = false;
                }
                else if (isRotSimulation.HasValue && isRotSimulation.Value)
                {
                    isSimulation = true;
                    isRotary = true;
                }
                else if (isRotEnDat30.HasValue && isRotEnDat30.Value)
                {
                    absPosItf = AbsolutePositionInterfaceType.Item30Privalixinternal;
                    isRotary = true;
                }
                else if (isLinEnDat30.HasValue && isLinEnDat30.Value)
                {
                    absPosItf = AbsolutePositionInterfaceType.Item30Privalixinternal;
                    isRotary = false;
                }
                else if ((isRotIncremental.HasValue && isRotIncremental.Value) || (isLinIncremental.HasValue && isLinIncremental.Value))
                {
                    // Same index rule as the online path: base 13039, plus 0x400 per channel, plus
                    // 32 for Feedback2, subindex 3.
                    int encSignalSetupIndex = 13039 + (0x400 * drvChannel.ChnId);
                    if (feedbackUse == FeedbackTypeFeedbackUse.Feedback2)
                    {
                        encSignalSetupIndex = encSignalSetupIndex + 32;
                    }
                    CoEDataItem dataItem = LookupCoEDataItem(_parameters, encSignalSetupIndex, 3);       // 3: Signal shape AX8000 VST.doc
                    if (dataItem != null)
                    {
                        // Reads the stored value for the given whichValue through the startup
                        // list. No device access happens here.
                        double? value = TryGetDoubleFromParaOffline(this.TcLogic.Startuplist, dataItem, whichValue, this.TcLogic.CurrentCulture);
                        if (value.HasValue)
                        {
                            int rowIndex = (int)value.Value;
                            // 0            Incremental with sin and cos signals
                            // 1            Incremental with A, B, N signals
                            if (rowIndex == 0)
                            {
                                relPosItf = RelativePositionInterfaceType.Item1Sinecosine1Vpp;
                            }
                            else if (rowIndex == 1)
                            {
                                relPosItf = RelativePositionInterfaceType.Item2IncrementalTTL5V;
                            }
                            // The rotary flag is taken from the Incremental_Rotary query result.
                            isRotary = isRotIncremental.Value;
                        }
                    }
                }
                // Returned whenever drvTree is an inverter channel, even when no configured module
                // matched, in which case both interfaces are Item0Nointerface.
                return new AX8000FeedbackInfo() { AbsItf = absPosItf, RelativeItf = relPosItf, IsRotary = isRotary, IsSimulation = isSimulation };
            }
            return null;
        }

        /// <summary>
        /// Returns the CoE index and subindex 1 of the feedback connector setting. The base is
        /// 13039, or 13052 when IsEnDat3Encoder is true, plus 0x400 per channel and 32 for
        /// Feedback2. Examples: channel 0 with Feedback2 and no EnDat3 encoder gives (13071, 1);
        /// channel 1 with an EnDat3 encoder on Feedback1 gives (14076, 1).
        /// </summary>
        public Tuple<int, int> GetFeedbackConnectorIndexSubIndex(int nChannel, FeedbackTypeFeedbackUse feedbackuse)
        {
            int nSubIndex = 1;
            int nIndex = 13039 + (0x400 * nChannel);

            if (IsEnDat3Encoder(nChannel, feedbackuse))
            {
                // This replaces the base index, and the Feedback2 offset below is still added
                // afterwards.
                nIndex = 13052 + (0x400 * nChannel);
            }

            if (feedbackuse == FeedbackTypeFeedbackUse.Feedback2)
            {
                nIndex += 32;
            }

            return new Tuple<int, int>(nIndex, nSubIndex);
        }
    }
}
