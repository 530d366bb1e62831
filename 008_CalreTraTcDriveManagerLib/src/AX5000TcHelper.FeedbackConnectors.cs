using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CalreTra.TcBaseData;
using CalreTra.TcDriveBase;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Feedback members of the AX5000 helper. The feedback configuration is P-0-0150 for the
    /// commutation feedback and P-0-0180 for feedback 2; their detection status (with the
    /// encoder's serial number and type) follows at P-0-0151 and P-0-0181.
    /// </summary>
    public partial class AX5000TcHelper
    {
        /// <summary>
        /// nOffset 1 selects the detection status that follows the configuration (P-0-0151 or
        /// P-0-0181). Feedback uses other than Commutation and Feedback2 give null.
        /// </summary>
        private SoEData LookupFeedbackConfig(List<ParaData> _parameters, FeedbackTypeFeedbackUse feedbackUse, int nOffset = 0)
        {
            int nIdn = feedbackUse == FeedbackTypeFeedbackUse.Commutation ? SoE.GetIDNfromStr("P-0-0150") : feedbackUse == FeedbackTypeFeedbackUse.Feedback2 ? SoE.GetIDNfromStr("P-0-0180") : 0;
            return nIdn != 0 ? LookupSoEDataItem(_parameters, nIdn + nOffset) as SoEData : null;
        }

        /// <summary>Rotary and linear feedbacks take the parameter and process interfaces P-0-0150/P-0-0180 offer.</summary>
        public void GetSupportedFeedbackInterfaces(IDriveTree drvTree, FeedbackTypeFeedbackUse feedbackuse, out Dictionary<KindType, List<AbsolutePositionInterfaceType>> absItfs, out Dictionary<KindType, List<RelativePositionInterfaceType>> relItfs)
        {
            absItfs = null;
            relItfs = null;
            // Only inverter channels have a feedback configuration. For other tree nodes, or when
            // the configuration is missing, both dictionaries stay null.
            SoEData fbCfg = drvTree is DMInverterChannelType ? LookupFeedbackConfig(TcLogic.GetOfflineParameterlist(), feedbackuse) : null;
            if (fbCfg == null)
                return;
            // Enum value 0 is left out of the parameter interfaces. The process interfaces keep
            // only enum values 1, 2 and 6. A missing sub item gives an empty list, not null.
            List<AbsolutePositionInterfaceType> abs = fbCfg.LookupSubItem("stParaCh.eParaInterface")?.EnumInfos?.Where(e => e.Enum != 0).Select(e => (AbsolutePositionInterfaceType)(int)e.Enum).ToList() ?? new List<AbsolutePositionInterfaceType>();
            List<RelativePositionInterfaceType> rel = fbCfg.LookupSubItem("stProcessCh.eProcessInterface")?.EnumInfos?.Where(e => e.Enum == 1 || e.Enum == 2 || e.Enum == 6).Select(e => (RelativePositionInterfaceType)(int)e.Enum).ToList() ?? new List<RelativePositionInterfaceType>();
            // The linear entry gets its own copy of each list, so changing one kind's list leaves
            // the other unchanged.
            absItfs = new Dictionary<KindType, List<AbsolutePositionInterfaceType>>() { { KindType.Item0Rotatory, abs }, { KindType.Item1Linear, abs.ToList() } };
            relItfs = new Dictionary<KindType, List<RelativePositionInterfaceType>>() { { KindType.Item0Rotatory, rel }, { KindType.Item1Linear, rel.ToList() } };
        }

        /// <summary>Linear feedbacks are configured for both feedback uses (see CalculateAndAjustParameterForLinearMotorWithLinearFeedback).</summary>
        public bool IsLinearFeedbackSupported(IDriveTree drvTree, FeedbackTypeFeedbackUse feedbackuse)
        {
            return drvTree is DMInverterChannelType && (feedbackuse == FeedbackTypeFeedbackUse.Commutation || feedbackuse == FeedbackTypeFeedbackUse.Feedback2);
        }

        /// <summary>The direction element of P-x-0150/P-x-0180; 1 means inverted. The feedback's flag follows the value read.</summary>
        public bool GetFeedbackPolarityInvert(IDriveTree drvTree, int nBlockId, FeedbackTypeFeedbackUse feedbackuse)
        {
            DMFeedbackType feedback = (drvTree as DMInverterChannelType)?.Block[nBlockId]?.Feedback?.FirstOrDefault(f => f.FeedbackUse == feedbackuse);
            SoEDataItem item = feedback != null ? GetFeedbackDirectionItem(drvTree, nBlockId, feedbackuse) : null;
            double? val = item?.TryGetDoubleValueInUnit(((DMInverterChannelType)drvTree).ChnId, WhichValue.SetValue, TcLogic.CurrentCulture);
            // An unreadable value returns false and leaves the feedback's flag unchanged. A read
            // value sets the flag, so the flag follows the parameter and not the other way round.
            if (!val.HasValue)
                return false;
            feedback.InvertFeedbackDirection = (int)val.Value == 1;
            return feedback.InvertFeedbackDirection;
        }

        /// <summary>
        /// Writes 1 or 0 into the direction element, adds an init command for the top parameter to
        /// the startup list, copies it into the feedback's calculation, then saves. Returns false
        /// when no feedback of that use exists, the item or the startup list is missing, or the
        /// write fails.
        /// </summary>
        public bool SetFeedbackPolarityInvert(IDriveTree drvTree, int nBlock, FeedbackTypeFeedbackUse feedbackuse, bool bInvert)
        {
            DMInverterChannelType drvChannel = drvTree as DMInverterChannelType;
            DMFeedbackType feedback = drvChannel?.Block[nBlock]?.Feedback?.FirstOrDefault(f => f.FeedbackUse == feedbackuse);
            SoEDataItem item = feedback != null ? GetFeedbackDirectionItem(drvTree, nBlock, feedbackuse) : null;
            // The startup list is checked before the write, so a missing list leaves the parameter
            // value untouched.
            if (item == null || TcLogic.Startuplist == null || !item.SetDisplayValue(drvChannel.ChnId, WhichValue.SetValue, bInvert ? "1" : "0", TcLogic.CurrentCulture))
                return false;
            // The init command covers the whole top parameter. The copy into the feedback's
            // calculation is limited to the direction sub item path.
            EthernCATSlaveMailboxSoEInitCmd cmd = TcLogic.Startuplist.EnsureSoEInitCmd(drvChannel.ChnId, (SoEData)item.GetTopPara(), drvChannel.IsChnDisabled).Item1;
            if (cmd != null && feedback.Calc?.SoE != null)
                EnsureCopiedInitCmdInCalSoE(feedback.Calc.SoE, cmd, new List<string>() { item.SubItemPath });
            // The flag is set and the startup list saved only after the init command has been
            // ensured.
            feedback.InvertFeedbackDirection = bInvert;
            TcLogic.SaveStartuplist();
            return true;
        }

        private SoEDataItem GetFeedbackDirectionItem(IDriveTree drvTree, int nBlock, FeedbackTypeFeedbackUse feedbackuse)
        {
            // Only the commutation feedback and feedback 2 have a direction property; other uses
            // give null.
            string propName = feedbackuse == FeedbackTypeFeedbackUse.Commutation ? "AxisMain_InvertFeedback1" : feedbackuse == FeedbackTypeFeedbackUse.Feedback2 ? "AxisMain_InvertFeedback2" : null;
            return propName != null ? GetParamterPerDMPropName(drvTree, TcLogic.GetOfflineParameterlist(), propName, nBlock) as SoEDataItem : null;
        }

        /// <summary>The serial number the connected encoder reports (P-0-0151/P-0-0181), empty when there is none.</summary>
        public async Task<string> GetFeedbackOnlineSerialNr(IDriveTree drvTree, List<ParaData> _parameters, FeedbackTypeFeedbackUse feedbackUse)
        {
            if (!(drvTree is DMInverterChannelType drvChannel) || _parameters == null)
                return string.Empty;
            // Offset 1 reads the detection status, where the encoder reports its serial number.
            // The configuration parameter itself is not used.
            SoEDataItem item = LookupFeedbackConfig(_parameters, feedbackUse, 1)?.LookupSubItem("stParaCh.llSerialNumber");
            // A null text also gives an empty string, so callers never receive null.
            return item != null ? await TryGetTextFromPara(drvChannel.ChnId, TcLogic.Startuplist, item, WhichValue.ActValue, true) ?? string.Empty : string.Empty;
        }

        /// <summary>The connectors the parameter channel of the feedback can be set to (enumeration of stParaCh.eConnector).</summary>
        public Dictionary<int, string> GetFeedbackPossibleConnectors(IDriveTree drvTree, int nBlock, FeedbackTypeFeedbackUse feedbackuse, bool bForScanPurpose)
        {
            if (!(drvTree is DMInverterChannelType) || ((DMInverterChannelType)drvTree).Block[nBlock] == null)
                return null;
            SoEDataItem item = LookupFeedbackConfig(TcLogic.GetOfflineParameterlist(), feedbackuse)?.LookupSubItem("stParaCh.eConnector");
            if (item?.EnumInfos == null || item.EnumInfos.Count == 0)
                return null;
            Dictionary<int, string> ret = new Dictionary<int, string>();
            foreach (EnumInfoType ei in item.EnumInfos)
                ret[(int)ei.Enum] = Extra.GetCultureName(ei.Text, TcLogic.CurrentCulture.LCID);
            return ret;
        }

        /// <summary>The connector set for the feedback's parameter channel; 0 when it cannot be read.</summary>
        public int GetFeedbackSelectedConnector(IDriveTree drvTree, int nBlock, FeedbackTypeFeedbackUse feedbackuse)
        {
            if (!(drvTree is DMInverterChannelType drvChannel) || drvChannel.Block[nBlock] == null)
                return 0;
            SoEDataItem item = LookupFeedbackConfig(TcLogic.GetOfflineParameterlist(), feedbackuse)?.LookupSubItem("stParaCh.eConnector");
            double? val = item?.TryGetDoubleValueInUnit(drvChannel.ChnId, WhichValue.SetValue, TcLogic.CurrentCulture);
            // The read value is truncated to int.
            return val.HasValue ? (int)val.Value : 0;
        }

        /// <summary>
        /// Moves the power, parameter and process channel of the feedback to the connector and
        /// keeps it as the feedback's connector. Null when nothing could be set.
        /// </summary>
        public VerifyResult TrySetFeedbackConnector(IDriveTree drvTree, int nBlock, FeedbackTypeFeedbackUse feedbackuse, int nSelConnector)
        {
            DMInverterChannelType drvChannel = drvTree as DMInverterChannelType;
            if (drvChannel?.Block[nBlock] == null || TcLogic.Startuplist == null)
                return null;
            List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
            SoEData fbCfg = LookupFeedbackConfig(_parameters, feedbackuse);
            if (fbCfg == null)
                return null;
            List<SoEDataItem> items = new List<SoEDataItem>();
            // Each of the three channels is set on its own. A sub item that is missing or cannot
            // be set is skipped, and only the ones that were set get startup commands.
            foreach (string path in new[] { "stPowerManagement.eConnector", "stParaCh.eConnector", "stProcessCh.eConnector" })
            {
                SoEDataItem item = fbCfg.LookupSubItem(path);
                if (item != null && item.SetDisplayValue(drvChannel.ChnId, WhichValue.SetValue, nSelConnector.ToString(), TcLogic.CurrentCulture, true))
                    items.Add(item);
            }
            // An error result is returned only when none of the three could be set. A partial
            // success counts as valid.
            if (items.Count == 0)
                return new VerifyResult() { IsValid = false, ErrMessage = string.Format("Connector {0} can not be set.", nSelConnector) };
            // When no feedback of this use is configured, the commands still go to the startup
            // list, but nothing is copied into a calculation.
            DMFeedbackType feedback = drvChannel.Block[nBlock].Feedback?.FirstOrDefault(f => f.FeedbackUse == feedbackuse);
            if (feedback != null)
            {
                feedback.Connector = nSelConnector;
                // The calculation and its SoE part are created on demand so that the startup
                // commands can be copied into them.
                if (feedback.Calc == null)
                    feedback.Calc = new DMCalc();
                if (feedback.Calc.SoE == null)
                    feedback.Calc.SoE = new DMCalcSoE();
            }
            EnsureSoEDataItemListInStartuplistAndDMCalcSoE(drvChannel, TcLogic.Startuplist, feedback?.Calc?.SoE, items);
            TcLogic.SaveStartuplist();
            return new VerifyResult() { IsValid = true };
        }

        /// <summary>
        /// The feedback the drive is configured with: its interfaces from P-0-0150/P-0-0180, the
        /// data sheet values mapped for them, and the commands of the configured feedback's
        /// calculation read back. Null when no interface is set.
        /// </summary>
        public async Task<DMFeedbackType> TryGetChannelFeedbackFromDevice(IDriveTree drvTree, int nBlock, List<ParaData> _parameters, FeedbackTypeFeedbackUse feedbackuse, WhichValue whichValue)
        {
            if (!(drvTree is DMInverterChannelType drvChannel) || _parameters == null || _parameters.Count == 0 || TcLogic.Startuplist == null)
                return null;
            int nChn = drvChannel.ChnId;
            SoEData fbCfg = LookupFeedbackConfig(_parameters, feedbackuse);
            FeedbackInfo info = await GetFeedbackInfoFromDevice(nChn, fbCfg, whichValue, true);
            // The feedback counts as absent only when both interfaces are Item0Nointerface; one
            // set interface is enough.
            if (info == null || (info.AbsItf == AbsolutePositionInterfaceType.Item0Nointerface && info.RelativeItf == RelativePositionInterfaceType.Item0Nointerface))
                return null;
            DMFeedbackType dmfeedback = new DMFeedbackType() { FeedbackUse = feedbackuse };
            dmfeedback.DatabaseType = new FeedbackType() { IsRotary = info.IsRotary, AbsolutePosInterface = info.AbsItf, RelativePosInterface = info.RelativeItf };
            FeedbackDataSheetMapping mapping = new FeedbackDataSheetMapping(EcProtocolType.SoE, info.AbsItf, info.RelativeItf, feedbackuse, info.IsRotary, nChn);
            FillFeedbackDataSheetMappingItems(mapping, fbCfg.IDN);
            dmfeedback.DatabaseParameters = await TryGetFeedbackParameterTypeListFromDevice(_parameters, mapping, whichValue);
            double? dConnector = fbCfg.LookupSubItem("stParaCh.eConnector")?.TryGetDoubleValueInUnit(nChn, whichValue, TcLogic.CurrentCulture);
            if (dConnector.HasValue)
                dmfeedback.Connector = (int)dConnector.Value;
            DMFeedbackType configured = drvChannel.Block[nBlock]?.Feedback?.FirstOrDefault(f => f.FeedbackUse == feedbackuse);
            if (configured?.Calc?.SoE != null)
            {
                dmfeedback.Calc = new DMCalc() { SoE = new DMCalcSoE() };
                // Only commands for this channel are read back. Commands whose IDN is not in the
                // list are skipped.
                foreach (DMEtherCATSlaveMailboxSoEInitCmd cmd in configured.Calc.SoE.InitCmds.Where(c => c.DriveNo == nChn))
                {
                    SoEData para = LookupSoEDataItem(_parameters, ((DeviceTypeMailboxSoEInitCmd)cmd).IDN) as SoEData;
                    if (para == null)
                        continue;
                    // The result of this read is discarded; the read runs before the new command
                    // is built from para.
                    await TryGetDoubleFromPara(nChn, TcLogic.Startuplist, para, whichValue, true);
                    DMEtherCATSlaveMailboxSoEInitCmd newCmd = NewDMSoEInitCmd(drvChannel, TcLogic.Startuplist, para, whichValue, cmd.SubItemPathList);
                    if (newCmd != null)
                        dmfeedback.Calc.SoE.InitCmds.Add(newCmd);
                }
            }
            return dmfeedback;
        }

        /// <summary>
        /// Type code and serial number of the commutation encoder as its detection status
        /// (P-0-0151) reports them; false when the channel has no such status.
        /// </summary>
        public async Task<bool> UpdateDSLAccess(DSLAccess dslAccess, int nChn)
        {
            // dslAccess is cleared first, so a false return leaves it cleared.
            dslAccess.Clear();
            List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
            // Offset 1 selects the commutation detection status P-0-0151, not its configuration.
            SoEData status = LookupFeedbackConfig(_parameters, FeedbackTypeFeedbackUse.Commutation, 1);
            SoEDataItem typeItem = status?.LookupSubItem("arFeedbackTypeStr");
            SoEDataItem serialItem = status?.LookupSubItem("stParaCh.llSerialNumber");
            if (typeItem == null && serialItem == null)
                return false;
            if (typeItem != null)
                dslAccess.EncoderTypeCode = await TryGetTextFromPara(nChn, TcLogic.Startuplist, typeItem, WhichValue.ActValue, true);
            if (serialItem != null)
                dslAccess.EncoderSerialNummer = TryGetTextFromParaOffline(nChn, TcLogic.Startuplist, serialItem, WhichValue.ActValue);
            return true;
        }

        /// <summary>
        /// Moves the connectors of a feedback configuration (power, parameter and process channel) that
        /// belong to the source channel to the connector at the same place of the target channel, as an
        /// imported configuration of the other channel needs. Item1 tells whether one moved, Item2 which.
        /// </summary>
        public static Tuple<bool, string> CheckAndAdjustFeedbackConnectors(SoEData para, int nSrcChn, int nTargetChn, System.Globalization.CultureInfo culture)
        {
            List<string> moved = new List<string>();
            // Nothing moves when the channels are equal, when para is null, or when either channel
            // has no entry in ChannelDependedConnectors.
            if (para != null && nSrcChn != nTargetChn && ChannelDependedConnectors.TryGetValue(nSrcChn, out var src) && ChannelDependedConnectors.TryGetValue(nTargetChn, out var dst))
                foreach (string path in new[] { "stPowerManagement.eConnector", "stParaCh.eConnector", "stProcessCh.eConnector" })
                {
                    SoEDataItem item = para.LookupSubItem(path);
                    double? val = item?.TryGetDoubleValueInUnit(nSrcChn, WhichValue.SetValue, culture);
                    // Connectors are matched by position: the source channel's connector at index
                    // i becomes the target channel's connector at index i. A value not in the
                    // source list stays unchanged.
                    int i = val.HasValue ? src.IndexOf((int)val.Value) : -1;
                    // The new value is written under the source channel's id, where it was read.
                    if (i >= 0 && item.SetDisplayValue(nSrcChn, WhichValue.SetValue, dst[i].ToString(), culture, true))
                        moved.Add(string.Format("{0}: {1} -> {2}", path, src[i], dst[i]));
                }
            return new Tuple<bool, string>(moved.Count > 0, string.Join("; ", moved));
        }
    }
}
