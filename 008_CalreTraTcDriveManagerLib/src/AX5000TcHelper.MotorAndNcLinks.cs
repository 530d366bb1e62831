using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using CalreTra.TcBaseData;
using CalreTra.TcDriveBase;
using Privalix.TcDriveCommon.Systems;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Members of the AX5000 helper that its other parts call: motor construction and pole pair
    /// distance from P-x-0050 and the pole pair parameter, the NC position source from S-0-0032,
    /// feedback interface read back from P-0-0150/P-0-0180, temperature sensor setting, controller
    /// update and NC relinking.
    /// </summary>
    public partial class AX5000TcHelper
    {
        /// <summary>
        /// Reads the "Construction" sub item of P-x-0050 (0 is rotary). bValid is false when the
        /// parameter or its value is missing; bRotary then stays true.
        /// </summary>
        public static void GetMotorConstructionTypeFromPara(SoEData para, int nChn, WhichValue wv, CultureInfo culture, out bool bRotary, out bool bValid)
        {
            bRotary = true;
            bValid = false;
            SoEDataItem item = para?.LookupSubItem("Construction") ?? para;
            double? dVal = item?.TryGetDoubleValueInUnit(nChn, wv, culture);
            if (dVal.HasValue)
            {
                bRotary = ((int)dVal.Value) == 0;
                bValid = true;
            }
        }

        /// <summary>The pole pair distance of a linear motor in mm, or null when it cannot be read.</summary>
        internal static double? GetPolePairDistanceInMMFromPara(SoEData para, int nChn, WhichValue wv, CultureInfo culture)
        {
            return para?.TryGetDoubleValueInUnit(nChn, wv, culture);
        }

        /// <summary>
        /// S-0-0032 modes 4 and 12 control the position with feedback 2, 3 and 11 with feedback 1;
        /// every other mode leaves the NC position source at its default.
        /// </summary>
        private NcEncPosSrc_Sercos GetNcEncPositionSourceSetValue(int nChn, SoEData soeDataModeOfOp)
        {
            double? dVal = soeDataModeOfOp?.TryGetDoubleValueInUnit(nChn, WhichValue.SetValue, TcLogic.CurrentCulture);
            if (dVal.HasValue)
            {
                int nMode = (int)dVal.Value;
                if (nMode == 4 || nMode == 12)
                    return NcEncPosSrc_Sercos.Feedback2;
                if (nMode == 3 || nMode == 11)
                    return NcEncPosSrc_Sercos.Feedback1;
            }
            return NcEncPosSrc_Sercos.Default;
        }

        /// <summary>
        /// Links the actual position of the feedback the NC position comes from (S-0-0051 or
        /// S-0-0053) to the NC drive input 1 and the position command S-0-0047 to output 1.
        /// Returns the number of links made.
        /// </summary>
        private int EnsureProcessEntriesWithNcVarLinks(DMInverterChannelType drvChannel, SoEData soeDataModeOfOp)
        {
            int nChangeCount = 0;
            int nActPos = GetNcEncPositionSourceSetValue(drvChannel.ChnId, soeDataModeOfOp) == NcEncPosSrc_Sercos.Feedback2 ? nIndex_S53_Fb2ActPos : nIndex_S51_Fb1ActPos;
            if (TcLogic.LinkIoPdoEntryWithNcVariable(drvChannel, nActPos, 0, eNcAxisComponentVarSubItem.NcDrive_Inputs_nInData1))
                nChangeCount++;
            if (TcLogic.LinkIoPdoEntryWithNcVariable(drvChannel, nIndex_S47_PosCmd, 0, eNcAxisComponentVarSubItem.NcDrive_Outputs_nOutData1))
                nChangeCount++;
            return nChangeCount;
        }

        public void RelinkNcCncMcAxisAndMore(DMInverterChannelType drvChannel, List<ParaData> _parameters)
        {
            try
            {
                SoEData soeDataModeOfOp = LookupSoEDataItem(_parameters, 32, null) as SoEData;
                TcLogic.NcCncMcConfig.RelinkNcCncMcAxis(drvChannel.TcLink.IoItemPathName, drvChannel.ChnId, TcLogic.ProtocalType, (int)GetNcEncPositionSourceSetValue(drvChannel.ChnId, soeDataModeOfOp));
                EnsureProcessEntriesWithNcVarLinks(drvChannel, soeDataModeOfOp);
            }
            catch (Exception err)
            {
                WriteReport(err.ToString(), ReportType.Information, null, false);
            }
        }

        /// <summary>
        /// Writes the temperature/resistance table of the motor's data sheet into P-x-0076 and
        /// keeps the commands in the startup list and the motor's calculation.
        /// </summary>
        private void SetTemperatureSensorPara(DMInverterChannelType drvChannel, DMInverterChannelTypeBlock workBlock, List<DSParameterType> databaseParameters, Startuplist startuplist, List<ParaData> _parameters)
        {
            MotorTemeratureSensorDataSheetMapping mapping = GetMotorTemperatureSensorDataSheetMapping(drvChannel.ChnId, workBlock.Id);
            List<SoEData> paras = GetMappedParaDataListWithMotorDatasheet(drvChannel, _parameters, databaseParameters, mapping.Items);
            if (paras == null)
                return;
            foreach (SoEData para in paras)
            {
                EthernCATSlaveMailboxSoEInitCmd cmd = startuplist.EnsureSoEInitCmd(drvChannel.ChnId, para, drvChannel.IsChnDisabled).Item1;
                if (workBlock.Motor?.Calc?.SoE != null && cmd != null)
                    EnsureCopiedInitCmdInCalSoE(workBlock.Motor.Calc.SoE, cmd, null);
            }
        }

        /// <summary>
        /// Reads the interfaces of a feedback from its configuration parameter: the parameter
        /// interface is the absolute interface, the process interfaces 1, 2 and 6 are relative ones.
        /// </summary>
        private async Task<FeedbackInfo> GetFeedbackInfoFromDevice(int nChn, SoEData soeDataFeedback, WhichValue wv, bool needUpload)
        {
            if (soeDataFeedback == null)
                return null;
            Startuplist startuplist = TcLogic.Startuplist;
            double? dAbs = await TryGetDoubleFromPara(nChn, startuplist, soeDataFeedback.LookupSubItem("stParaCh.eParaInterface"), wv, needUpload);
            double? dRel = await TryGetDoubleFromPara(nChn, startuplist, soeDataFeedback.LookupSubItem("stProcessCh.eProcessInterface"), wv, false);
            FeedbackInfo info = new FeedbackInfo() { AbsItf = AbsolutePositionInterfaceType.Item0Nointerface, RelativeItf = RelativePositionInterfaceType.Item0Nointerface, IsRotary = true };
            if (dAbs.HasValue)
                info.AbsItf = (AbsolutePositionInterfaceType)(int)dAbs.Value;
            if (dRel.HasValue && ((int)dRel.Value == 1 || (int)dRel.Value == 2 || (int)dRel.Value == 6))
                info.RelativeItf = (RelativePositionInterfaceType)(int)dRel.Value;
            return info;
        }

        /// <summary>
        /// The feedback data sheet values of the mapping's single-value items, read from the
        /// drive; items whose value cannot be read are left out.
        /// </summary>
        private async Task<List<FeedbackParameterType>> TryGetFeedbackParameterTypeListFromDevice(List<ParaData> _parameters, FeedbackDataSheetMapping mapping, WhichValue wv)
        {
            List<FeedbackParameterType> list = new List<FeedbackParameterType>();
            List<int> uploaded = new List<int>();
            foreach (var mappingItem in mapping.Items.Where(m => m.TableId == null && m.ElementId == null))
            {
                SoEMappingParaRef soeRef = mappingItem.ParaRef as SoEMappingParaRef;
                SoEDataItem soeDataItem = soeRef != null ? LookupSoEDataItem(_parameters, soeRef.Index, soeRef.SubItemPath) : null;
                if (soeDataItem == null)
                    continue;
                bool bUpload = !uploaded.Contains(soeDataItem.Index);
                uploaded.Add(soeDataItem.Index);
                double? dValue = await TryGetDoubleFromPara(mapping.Channel, TcLogic.Startuplist, soeDataItem, wv, bUpload);
                double? dbValue = dValue.HasValue ? mappingItem.GetDataBaseValue(dValue.Value) : null;
                if (dbValue.HasValue)
                {
                    list.Add(new FeedbackParameterType() { Name = mappingItem.DataName, Data = new DataType() { type = DataTypeType.real32, Value = dbValue.Value.ToString(CultureInfo.InvariantCulture) } });
                }
            }
            return list;
        }

        /// <summary>
        /// Refreshes the controller of the block (block 0 when none is given) with the asynchronous
        /// and synchronous control modes configured in the drive.
        /// </summary>
        public async Task<ControllerType> UpdateController(IDriveTree drvTree, int? nBlock, WhichValue whichValue)
        {
            DMInverterChannelType drvChannel = drvTree as DMInverterChannelType;
            int n = nBlock ?? 0;
            if (drvChannel?.Block == null || drvChannel.Block.Count <= n)
                return null;
            DMInverterChannelTypeBlock block = drvChannel.Block[n];
            if (block.Controller == null)
                block.Controller = new ControllerType(block.Id);
            if (block.Controller.Asynchron == null)
                block.Controller.Asynchron = new ControllerTypeAsynchron(block.Id);
            block.Controller.Asynchron.ICtrlMode = await GetConfiguredAsynchronDaldaRelMode(drvTree, n, whichValue);
            if (block.Controller.Synchron == null)
                block.Controller.Synchron = new ControllerTypeSynchron();
            block.Controller.Synchron.DaldaRelMode = await GetConfiguredSynchronDaldaRelMode(drvTree, whichValue);
            return block.Controller;
        }

        /// <summary>
        /// The NC reads the actual position of the feedback it is set to (S-0-0051 or S-0-0053)
        /// and writes the position command S-0-0047: each of these entries that a configured
        /// process data object of the channel offers but does not hold is suggested for adding.
        /// </summary>
        public List<TwinCATLogic.ModifyPdoSuggestion> SuggestProcessDataSettingForMotor(IDriveTree drvTree, int nBlock, DMMotorType dmMotor)
        {
            List<TwinCATLogic.ModifyPdoSuggestion> suggestions = new List<TwinCATLogic.ModifyPdoSuggestion>();
            DMInverterChannelType drvChannel = drvTree as DMInverterChannelType;
            if (drvChannel == null || dmMotor == null || TcLogic.ProcessData?.PdoGroups == null)
                return suggestions;
            SoEData soeDataModeOfOp = LookupSoEDataItem(TcLogic.GetOfflineParameterlist(), 32, null) as SoEData;
            int nActPos = GetNcEncPositionSourceSetValue(drvChannel.ChnId, soeDataModeOfOp) == NcEncPosSrc_Sercos.Feedback2 ? nIndex_S53_Fb2ActPos : nIndex_S51_Fb1ActPos;
            foreach (var group in TcLogic.ProcessData.PdoGroups)
            {
                int nIdn = group.Key == (int)Privalix.TcDriveCommon.ProcessDataGroupEnum.Inputs ? nActPos : nIndex_S47_PosCmd;
                foreach (DMPdoType pdo in group.Value.ConfiguredPdos)
                {
                    List<EtherCATSlavePdoEntryType> missing = pdo.Pdo?.Entry?.Where(e => e.Index != null && Extra.ParseHexDecStringToInt(e.Index.Value) == nIdn && !pdo.IsEntryIncluded(e)).ToList();
                    if (missing != null && missing.Count > 0)
                    {
                        suggestions.Add(new TwinCATLogic.ModifyPdoSuggestion() { TargetPdo = pdo, PdoEntryListToModify = missing, Prompt = TwinCATLogic.ModifyPdoSuggestion.ModifyPrompt.Add, Message = string.Format("Add S-0-{0:D4} to the process data", nIdn) });
                    }
                }
            }
            return suggestions;
        }
    }
}
