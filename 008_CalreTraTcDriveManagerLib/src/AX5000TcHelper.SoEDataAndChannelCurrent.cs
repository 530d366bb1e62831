/*
 * Reads and writes SoE parameter values held in an offline parameter list, keeps the startup
 * list's SoE init commands in step with them, and mirrors those commands into a motor's DMCalcSoE
 * record. Writes go through SetSoEDataValue, which sets the parameter's SetValue, ensures a
 * matching init command in TcLogic.Startuplist and then copies that command into the calc record
 * with EnsureCopiedInitCmdInCalSoE. The current methods compute a maximum configurable current,
 * write it along that same path, and call TcLogic.SaveStartuplist once at least one value changed.
 * Reads through TryGetDoubleFromPara or TryGetTextFromPara may first upload the live value from
 * the drive and then fall through to the offline variant, which either decodes the startup list's
 * bytes into a clone or reads the requested value directly. Every method that takes an IDriveTree
 * uses the channel's ChnId, or 0 when the tree is not a DMInverterChannelType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CalreTra.TcBaseData;
using CalreTra.TcDriveBase;
using Privalix.TcDriveCommon;
using Privalix.TcDriveCommon.Unit;

namespace CalreTra.TcDriveManagerLib
{
    // 目前只放了少数函数, 作为同时影响到AX5000和Lightbus的这两个版本的函数放在这里
    // 特有的还是在各自的TcHelper中
    public partial class AX5000TcHelper : TcDriveHelperBase, ITcDriveHelper
    {
        #region Helper functions

        /// <summary>
        /// Finds the parameter whose Index equals nIndex. With no subItemPath it returns the whole
        /// parameter; otherwise it returns whatever LookupSubItem gives for the path. It returns
        /// null when no parameter matches. Every list element is cast to SoEData, so the list is
        /// expected to hold only SoE parameters.
        /// </summary>
        internal SoEDataItem LookupSoEDataItem(List<ParaData> _parameters, int nIndex, string subItemPath = null)
        {
            SoEData pa = (SoEData)_parameters.FirstOrDefault(p => ((SoEData)p).Index == nIndex);
            if (pa != null)
            {
                if (string.IsNullOrEmpty(subItemPath))
                    return pa;
                else
                    return pa.LookupSubItem(subItemPath);
            }
            return null;
        }

        private bool SetSoEDataValue(IDriveTree drvTree, DMCalcSoE calcSoE, Startuplist startuplist, List<ParaData> _parameters,
            string idnStr, double dVal)
        {
            // The value is formatted with TcLogic.CurrentCulture, the same culture the string
            // overload parses with, so the number survives the round trip. For example, in a
            // culture using comma decimals, 2.5 becomes "2,5".
            return SetSoEDataValue(drvTree, calcSoE, startuplist, _parameters, idnStr, dVal.ToString(TcLogic.CurrentCulture));
        }

        private bool SetSoEDataValue(IDriveTree drvTree, DMCalcSoE calcSoE, Startuplist startuplist, List<ParaData> _parameters,
            string idnStr, string valStr)
        {
            // A tree that is not an inverter channel writes to drive number 0 and is treated as an
            // enabled channel.
            int nChn = (drvTree is DMInverterChannelType) ? ((DMInverterChannelType)drvTree).ChnId : 0;
            bool bDisabled = (drvTree is DMInverterChannelType) ? ((DMInverterChannelType)drvTree).IsChnDisabled : false;

            // The result is true only when the startup list got a new or updated init command. It
            // stays false when the IDN is unknown, when the value is rejected, or when the command
            // came back with any other result.
            bool bSetToStartuplist = false;
            int nIDN = SoE.GetIDNfromStr(idnStr);
            SoEData para = (SoEData)LookupSoEDataItem(_parameters, nIDN, null);
            if (para != null)
            {
                try
                {
                    // The startup list is touched only after the value is accepted. If
                    // SetDisplayValue returns false, nothing else happens and false is returned.
                    if (para.SetDisplayValue(nChn, WhichValue.SetValue, valStr, TcLogic.CurrentCulture, true))
                    {
                        // This uses TcLogic.Startuplist rather than the startuplist argument, so
                        // callers' startup lists must be that same instance for the two to stay
                        // consistent.
                        Tuple<EthernCATSlaveMailboxSoEInitCmd, Startuplist.EnsureInitCmdRet> ret = TcLogic.Startuplist.EnsureSoEInitCmd(nChn, para, bDisabled);
                        bSetToStartuplist = ret.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || ret.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted;

                        // 添加搬运内容到DMStartuplist
                        EnsureCopiedInitCmdInCalSoE(calcSoE, ret.Item1, null);
                    }
                }
                catch
                {
                    // Any exception from setting, ensuring or copying is reported, not rethrown.
                    // The method then returns bSetToStartuplist, which is still false if the
                    // failure came before the ensure step finished.
                    this.WriteReport("Failed to set '" + para.IDN + "' with '" + valStr + "'.", ReportType.Error);
                }
            }

            return bSetToStartuplist;
        }

        /// <summary>
        /// Returns null when the IDN or the sub-item is not in the list; otherwise it returns the
        /// unit-converted value, which may itself be null.
        /// </summary>
        private double? GetDoubleValue(int nChn, WhichValue wv, List<ParaData> _parameters, string idnStr, string subItemPath = null)
        {
            SoEDataItem para = LookupSoEDataItem(_parameters, SoE.GetIDNfromStr(idnStr), subItemPath);
            if (para != null)
                return para.TryGetDoubleValueInUnit(nChn, wv, TcLogic.CurrentCulture);
            return null;
        }

        /// <summary>
        /// 尝试获取Para的数据
        /// </summary>
        /// <param name="whichValue"></param>
        /// <param name="needUploadIfRequired">需要离线操作时是否上传</param>
        /// <returns></returns>
        private async Task<double?> TryGetDoubleFromPara(int nChn, Startuplist startuplist, SoEDataItem soeDataItem,
                    WhichValue whichValue, bool needUploadIfRequired = true)
        {
            // Only the actual value is read from the drive; Set, Default, Min, Max and Startuplist
            // values are served offline. The upload targets the top-level parameter, so a
            // requested sub-item is refreshed together with its parent.
            if (needUploadIfRequired && whichValue == WhichValue.ActValue)
            {
                SoEData para = (SoEData)soeDataItem?.GetTopPara();

                if (para != null)
                {
                    try
                    {
                        await TcLogic.UploadParameter(para, nChn, false);
                    }
                    catch (Exception e)
                    {
                        // An upload failure is reported, and the offline read below still runs. It
                        // then returns whatever actual value was held before the upload attempt.
                        string message = string.Format("{0} for {1} at {2}: {3}", e.Source,
                                                       para.IDN, DriveLogic.GetInvChnText(nChn), e.Message);
                        this.WriteReport(message, ReportType.Error);
                    }
                }
            }

            // Whether or not an upload happened, the value always comes from the same offline
            // path, so both methods share one set of value-kind rules.
            return TryGetDoubleFromParaOffline(nChn, startuplist, soeDataItem, whichValue);
        }

        /// <summary>
        /// 尝试获取Para的数据
        /// </summary>
        /// <param name="whichValue"></param>
        /// <param name="needUploadIfRequired">需要离线操作时是否上传</param>
        /// <returns></returns>
        private async Task<string> TryGetTextFromPara(int nChn, Startuplist startuplist, SoEDataItem soeDataItem, 
                    WhichValue whichValue, bool needUploadIfRequired)
        {
            // Same flow as TryGetDoubleFromPara, but the result is the display text. Note that
            // needUploadIfRequired has no default here.
            if (needUploadIfRequired && whichValue == WhichValue.ActValue)
            {
                SoEData para = (SoEData)soeDataItem?.GetTopPara();

                if (para != null)
                {
                    try
                    {
                        await TcLogic.UploadParameter(para, nChn, false);
                    }
                    catch (Exception e)
                    {
                        // As with the numeric read, the error is only reported, and the offline
                        // text below is returned anyway.
                        string message = string.Format("{0} for {1} at {2}: {3}", e.Source,
                                                       para.IDN, DriveLogic.GetInvChnText(nChn), e.Message);
                        this.WriteReport(message, ReportType.Error);
                    }
                }
            }

            return TryGetTextFromParaOffline(nChn, startuplist, soeDataItem, whichValue);
        }
        /// <summary>
        /// Reads without contacting the drive. For WhichValue.Startuplist it finds this channel's
        /// init command for the parameter's IDN, decodes its bytes into a clone's SetValue and
        /// reads the clone or the matching sub-item of it. For the five listed value kinds it reads
        /// the item directly. Any other kind, a missing command or a missing sub-item returns null.
        /// </summary>
        private double? TryGetDoubleFromParaOffline(int nChn, Startuplist startuplist, SoEDataItem soeDataItem,
                    WhichValue whichValue)
        {
            if (soeDataItem != null)
            {
                SoEData para = (SoEData)soeDataItem.GetTopPara();
                if (para != null)
                {
                    try
                    {
                        if (whichValue == WhichValue.Startuplist)
                        {
                            // Both the drive number and the IDN must match, because one startup
                            // list holds commands for several channels.
                            EthernCATSlaveMailboxSoEInitCmd initCmd = startuplist.SoEInitCmdList.FirstOrDefault(p =>
                               p.DriveNo == nChn && ((DeviceTypeMailboxSoEInitCmd)p).IDN == para.Index);
                            if (initCmd != null)
                            {
                                // Decoding into a clone leaves the parameter's own SetValue
                                // untouched, so reading the startup list value has no side effect
                                // on the offline list.
                                SoEData tmpSoEData = (SoEData)para.Clone(null);
                                if (tmpSoEData != null)
                                {
                                    tmpSoEData.SetValueFromStartuplistBinaryArr(nChn, WhichValue.SetValue, initCmd.Data, TcLogic.CurrentCulture);
                                    // A top-level request is read from the clone itself. A
                                    // sub-item is looked up again in the clone by its SubItemPath,
                                    // because the caller's sub-item object belongs to the uncloned
                                    // parameter and still shows the old value.
                                    if (soeDataItem is SoEData)
                                        return tmpSoEData.TryGetDoubleValueInUnit(nChn, WhichValue.SetValue, TcLogic.CurrentCulture);
                                    else
                                    {
                                        SoEDataItem subItem = tmpSoEData.LookupSubItem(soeDataItem.SubItemPath);
                                        if (subItem != null)
                                            return subItem.TryGetDoubleValueInUnit(nChn, WhichValue.SetValue, TcLogic.CurrentCulture);
                                    }
                                }
                            }
                        }
                        else if (whichValue == WhichValue.ActValue || whichValue == WhichValue.DefaultValue || whichValue == WhichValue.MaxValue ||
                                whichValue == WhichValue.MinValue || whichValue == WhichValue.SetValue)
                        {
                            return soeDataItem.TryGetDoubleValueInUnit(nChn, whichValue, TcLogic.CurrentCulture);
                        }
                    }
                    catch (Exception e)
                    {
                        // Decode or conversion errors are reported with the exception source, IDN
                        // and channel text, and the method falls through to return null.
                        string message = string.Format("{0} for {1} at {2}: {3}", e.Source,
                                                       para.IDN, DriveLogic.GetInvChnText(nChn), e.Message);
                        this.WriteReport(message, ReportType.Error);
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Text counterpart of TryGetDoubleFromParaOffline with the same branching. It returns
        /// GetDisplayValue output formatted by the current culture's LCID instead of a converted
        /// number.
        /// </summary>
        private string TryGetTextFromParaOffline(int nChn, Startuplist startuplist, SoEDataItem soeDataItem,
                    WhichValue whichValue)
        {
            if (soeDataItem != null)
            {
                SoEData para = (SoEData)soeDataItem.GetTopPara();
                if (para != null)
                {
                    try
                    {
                        if (whichValue == WhichValue.Startuplist)
                        {
                            EthernCATSlaveMailboxSoEInitCmd initCmd = startuplist.SoEInitCmdList.FirstOrDefault(p =>
                               p.DriveNo == nChn && ((DeviceTypeMailboxSoEInitCmd)p).IDN == para.Index);
                            if (initCmd != null)
                            {
                                // Cloned for the same reason as in the numeric version: decoding
                                // must not overwrite the live parameter's SetValue.
                                SoEData tmpSoEData = (SoEData)para.Clone(null);
                                if (tmpSoEData != null)
                                {
                                    tmpSoEData.SetValueFromStartuplistBinaryArr(nChn, WhichValue.SetValue, initCmd.Data, TcLogic.CurrentCulture);
                                    if (soeDataItem is SoEData)
                                        return tmpSoEData.GetDisplayValue(nChn, WhichValue.SetValue, TcLogic.CurrentCulture.LCID, false);
                                    else
                                    {
                                        SoEDataItem subItem = tmpSoEData.LookupSubItem(soeDataItem.SubItemPath);
                                        if (subItem != null)
                                            return subItem.GetDisplayValue(nChn, WhichValue.SetValue, TcLogic.CurrentCulture.LCID, false);
                                    }
                                }
                            }
                        }
                        else if (whichValue == WhichValue.ActValue || whichValue == WhichValue.DefaultValue || whichValue == WhichValue.MaxValue ||
                                whichValue == WhichValue.MinValue || whichValue == WhichValue.SetValue)
                        {
                            return soeDataItem.GetDisplayValue(nChn, whichValue, TcLogic.CurrentCulture.LCID, false);
                        }
                    }
                    catch (Exception e)
                    {
                        string message = string.Format("{0} for {1} at {2}: {3}", e.Source,
                                                       para.IDN, DriveLogic.GetInvChnText(nChn), e.Message);
                        this.WriteReport(message, ReportType.Error);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Keeps one DM copy per drive number and IDN in the calc record. If no copy exists, it
        /// adds a fresh copy carrying the given sub-item paths. If one exists, it replaces only the
        /// data bytes and merges in the paths not yet listed. For example, an existing list ["A"]
        /// merged with ["A","B"] becomes ["A","B"]. Nothing happens when either argument is null.
        /// </summary>
        private void EnsureCopiedInitCmdInCalSoE(DMCalcSoE calcSoE, EthernCATSlaveMailboxSoEInitCmd soeInitCmd, List<string> subItemPaths)
        {
            if (calcSoE != null && soeInitCmd != null)
            {
                DMEtherCATSlaveMailboxSoEInitCmd tmpSoEInitCmd = calcSoE.InitCmds.FirstOrDefault(p => p.DriveNo == soeInitCmd.DriveNo &&
                                                                    ((DeviceTypeMailboxSoEInitCmd)p).IDN == ((DeviceTypeMailboxSoEInitCmd)soeInitCmd).IDN);
                if (tmpSoEInitCmd == null)
                {
                    tmpSoEInitCmd = new DMEtherCATSlaveMailboxSoEInitCmd();
                    soeInitCmd.CopyTo(tmpSoEInitCmd);
                    if (subItemPaths != null && subItemPaths.Count > 0)
                    {
                        tmpSoEInitCmd.SubItemPathList.AddRange(subItemPaths);
                    }
                    calcSoE.InitCmds.Add(tmpSoEInitCmd);
                }
                else
                {
                    // A new array is allocated and filled, rather than sharing the reference, so
                    // later edits to the startup list command's Data do not silently change the
                    // stored copy.
                    tmpSoEInitCmd.Data = new byte[((DeviceTypeMailboxSoEInitCmd)soeInitCmd).Data.Length];
                    Array.Copy(((DeviceTypeMailboxSoEInitCmd)soeInitCmd).Data, tmpSoEInitCmd.Data, ((DeviceTypeMailboxSoEInitCmd)soeInitCmd).Data.Length);
                    if (subItemPaths != null && subItemPaths.Count > 0)
                    {
                        foreach (string subItemPath in subItemPaths)
                        {
                            if (tmpSoEInitCmd.SubItemPathList.FirstOrDefault(p => p == subItemPath) == null)
                            {
                                tmpSoEInitCmd.SubItemPathList.Add(subItemPath);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a detached DM command. For WhichValue.Startuplist it copies the existing startup
        /// list command for this IDN and channel; for any other kind it builds one from that value
        /// via Startuplist.NewSoEInitCmd without adding it to the list. It returns null when
        /// soeData is null or no command is found. subItemPathList goes to List.AddRange, which
        /// throws on null.
        /// </summary>
        private DMEtherCATSlaveMailboxSoEInitCmd NewDMSoEInitCmd(IDriveTree drvTree, Startuplist startuplist,
                SoEData soeData, WhichValue whichValue, List<string> subItemPathList)
        {
            DMEtherCATSlaveMailboxSoEInitCmd tmpSoEInitCmd = null;
            if (soeData != null)
            {
                int nChn = (drvTree is DMInverterChannelType) ? ((DMInverterChannelType)drvTree).ChnId : 0;
                bool bDisabled = (drvTree is DMInverterChannelType) ? ((DMInverterChannelType)drvTree).IsChnDisabled : false;

                EthernCATSlaveMailboxSoEInitCmd soeInitCmd = null;
                if (whichValue == WhichValue.Startuplist)
                {
                    soeInitCmd = startuplist.SoEInitCmdList.FirstOrDefault(s => ((DeviceTypeMailboxSoEInitCmd)s).IDN == soeData.Index && s.DriveNo == nChn);
                }
                else
                {
                    soeInitCmd = Startuplist.NewSoEInitCmd(nChn, soeData, whichValue, bDisabled);
                }

                if (soeInitCmd != null)
                {
                    tmpSoEInitCmd = new DMEtherCATSlaveMailboxSoEInitCmd();
                    soeInitCmd.CopyTo(tmpSoEInitCmd);
                    tmpSoEInitCmd.SubItemPathList.AddRange(subItemPathList);
                }
            }
            return tmpSoEInitCmd;
        }
        /// <summary>
        /// For each calc-record command on this channel, it puts the parameter's default value back
        /// into SetValue and removes the parameter's command from the startup list. The count
        /// includes only commands that RemoveSoEInitCmd actually returned. The calc record's own
        /// InitCmds list is left as it is.
        /// </summary>
        internal int ResetDMCalcSoE(IDriveTree drvTree, DMCalcSoE dMCalcSoE, Startuplist startuplist, List<ParaData> _parameters)
        {
            int nResetCount = 0;
            int nChn = (drvTree is DMInverterChannelType) ? ((DMInverterChannelType)drvTree).ChnId : 0;
            foreach (DMEtherCATSlaveMailboxSoEInitCmd soeInitCmd in dMCalcSoE.InitCmds)
            {
                if (nChn == soeInitCmd.DriveNo)
                {
                    SoEData pTmpData = (SoEData)_parameters.FirstOrDefault(p => ((SoEData)p).Index == ((DeviceTypeMailboxSoEInitCmd)soeInitCmd).IDN);
                    if (pTmpData != null)
                    {
                        // The default is moved through the binary startup list form, so SetValue
                        // receives it in the same encoding used for commands. A null array means
                        // there is no default, and that parameter is skipped.
                        byte[] arrDefaultData = pTmpData.GetStartuplistBinaryArrFromValue(nChn, WhichValue.DefaultValue);
                        if (arrDefaultData != null)
                        {
                            pTmpData.SetValueFromStartuplistBinaryArr(nChn, WhichValue.SetValue, arrDefaultData, TcLogic.CurrentCulture);
                            if (startuplist.RemoveSoEInitCmd(nChn, pTmpData) != null)
                            {
                                nResetCount++;
                            }
                        }
                    }
                }
            }

            return nResetCount;
        }

        /// <summary>
        /// Applies DM startup list items to the offline parameters and then to the startup list. It
        /// returns DMErrorCode.NoError after saving when any value changed, 1536 when none did, and
        /// 1538 at the first non-SoE item. In that last case, values set for earlier items stay set
        /// and nothing is saved. It returns 1 when the startup list is null or the parameter list
        /// is null or empty.
        /// </summary>
        internal long AdjustStartuplistWithDMStartuplistItems(IDriveTree drvTree, Startuplist startuplist,
                List<ParaData> _parameters, List<DMStartupListItem> dmStartuplistItemList)
        {
            long retCode = 1;
            try
            {
                if (startuplist != null && _parameters != null && _parameters.Count > 0)
                {
                    int nChn = (drvTree is DMInverterChannelType) ? ((DMInverterChannelType)drvTree).ChnId : 0;
                    bool bDisabled = (drvTree is DMInverterChannelType) ? ((DMInverterChannelType)drvTree).IsChnDisabled : false;

                    List<SoEData> listSoEData = new List<SoEData>();
                    foreach (DMStartupListItem dmStartuplistItem in dmStartuplistItemList)
                    {
                        if (dmStartuplistItem is SoEDMStartupListItem)
                        {
                            SoEDMStartupListItem soeDMStartuplistItem = (SoEDMStartupListItem)dmStartuplistItem;
                            int nIndex = SoE.GetIDNfromStr(soeDMStartuplistItem.IDN);
                            // Unlike the other lookups, this one compares p.Index on ParaData
                            // directly, and only the match is cast to SoEData.
                            SoEData pTmpData = (SoEData)_parameters.FirstOrDefault(p => p.Index == nIndex);
                            if (pTmpData != null)
                            {
                                string subItemPath = soeDMStartuplistItem.SubItem;
                                if (!string.IsNullOrEmpty(subItemPath))
                                {
                                    SoEDataItem soeDataItem = pTmpData.LookupSubItem(subItemPath);
                                    if (soeDataItem != null && soeDataItem.SetDisplayValue(nChn, WhichValue.SetValue, soeDMStartuplistItem.Data,
                                                                                    TcLogic.CurrentCulture, true))
                                    {
                                        // Each top-level parameter is collected once, so several
                                        // changed sub-items of one parameter lead to a single
                                        // EnsureSoEInitCmd call.
                                        if (listSoEData.FirstOrDefault(s => s.Index == soeDataItem.Index) == null)
                                        {
                                            listSoEData.Add(pTmpData);
                                        }
                                    }
                                }
                                else if (pTmpData.SetDisplayValue(nChn, WhichValue.SetValue, soeDMStartuplistItem.Data, TcLogic.CurrentCulture, true))
                                {
                                    if (listSoEData.FirstOrDefault(s => s.Index == pTmpData.Index) == null)
                                    {
                                        listSoEData.Add(pTmpData);
                                    }
                                }
                            }
                        }
                        else            // 现阶段暂时考虑只保存SoEDMStartupListItem，暂不保存这个类
                        {
                            return 1538;
                        }
                    }

                    if (listSoEData.Count > 0)
                    {
                        // The ensure step runs only after all items are applied, so each command
                        // carries the combined result of every item for its parameter.
                        foreach (SoEData so in listSoEData)
                        {
                            startuplist.EnsureSoEInitCmd(nChn, so, bDisabled);    // 配置

                        }
                        // The save happens once for the whole batch, and only when at least one
                        // parameter changed.
                        TcLogic.SaveStartuplist();
                        retCode = (long)DMErrorCode.NoError;
                    }
                    else
                    {
                        retCode = 1536;
                    }
                }
            }
            catch
            {
                throw;
            }
            return retCode;
        }

        /// <summary>
        /// Groups the items by top-level parameter and gathers their non-empty sub-item paths. It
        /// then ensures one startup list command per parameter and mirrors it with those paths. For
        /// example, sub-items A and B of one parameter plus a second whole parameter give two
        /// entries: one with ["A","B"] and one with []. The result is true whenever the grouping is
        /// non-empty, whatever the ensure result was.
        /// </summary>
        private bool EnsureSoEDataItemListInStartuplistAndDMCalcSoE(DMInverterChannelType drvChannel, Startuplist startuplist,
            DMCalcSoE dmCalcSoE, List<SoEDataItem> soeDataItemList)
        {
            bool bSetToStartuplist = false;
            if (soeDataItemList != null && soeDataItemList.Count > 0 && startuplist != null && dmCalcSoE != null)
            {
                Dictionary<SoEData, List<string>> dictSoEData = new Dictionary<SoEData, List<string>>();
                foreach (SoEDataItem soeDataItem in soeDataItemList)
                {
                    SoEData soeData = (SoEData)soeDataItem.GetTopPara();
                    if (!dictSoEData.ContainsKey(soeData))
                    {
                        List<string> subItemList = new List<string>();
                        if (!string.IsNullOrEmpty(soeDataItem.SubItemPath))
                        {
                            subItemList.Add(soeDataItem.SubItemPath);
                        }
                        dictSoEData.Add(soeData, subItemList);
                    }
                    else
                    {
                        List<string> subItemList = dictSoEData[soeData];
                        if (!string.IsNullOrEmpty(soeDataItem.SubItemPath))
                        {
                            subItemList.Add(soeDataItem.SubItemPath);
                        }
                    }
                }

                foreach (KeyValuePair<SoEData, List<string>> kvp in dictSoEData)
                {
                    // Unlike the other methods, this uses drvChannel directly, with no fallback to
                    // channel 0.
                    EthernCATSlaveMailboxSoEInitCmd soeInitCmd = startuplist.EnsureSoEInitCmd(drvChannel.ChnId, kvp.Key, drvChannel.IsChnDisabled).Item1;
                    EnsureCopiedInitCmdInCalSoE(dmCalcSoE, soeInitCmd, kvp.Value);
                }
                bSetToStartuplist = dictSoEData.Count > 0;
            }
            return bSetToStartuplist;
        }

        #endregion

        #region PWM

        /// <summary>
        /// 获取Channel的PWM频率
        /// </summary>
        /// <param name="drvTree">驱动通道</param>
        /// <returns>Channel的PWM频率</returns>
        internal MDDouble GetChannelConfiguredPWMFrequency(IDriveTree drvTree)
        {
            // Works only for inverter channels. It reads the SetValue of the named parameter from
            // the offline list and wraps it in Hz. It returns null for other trees or when no
            // value can be read.
            if (drvTree is DMInverterChannelType)
            {
                DMInverterChannelType drvChannel = (DMInverterChannelType)drvTree;

                List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                double? frequency = TcLogic.TryGetDoubleValueInUnit(drvTree, _parameters, WhichValue.SetValue, "ConfiguredChannelPWMFrequency", 0);
                if (frequency.HasValue)
                    return new MDDouble(frequency.Value, new FrequencyUnit(FrequencyUnit.FrequencyUnitEnum.Hz));
            }
            return null;
        }

        #endregion

        #region Current Calc

        /// <summary>
        /// 根据最大的可设置电流值，重新计算当前值。
        /// </summary>
        /// <param name="drvTree">需要更改电流值的电机</param>
        /// <param name="mainSupplyType"></param>
        /// <param name="umains"></param>
        /// <param name="compareOldCurrent"></param>
        /// <returns></returns>
        public bool SetChannelContinousAndPeakCurrent(IDriveTree drvTree, MainSupplyType mainSupplyType,
                                                                    MDDouble umains, bool compareOldCurrent)
        {
            // Processes every block whose motor has a synchronous or asynchronous database entry
            // and writes that block's maximum currents. The startup list is saved once, after the
            // loop, if any block changed.
            if (drvTree is DMInverterChannelType)
            {
                int nBlockSetCount = 0;
                DMInverterChannelType drvChannel = (DMInverterChannelType)drvTree;
                foreach (DMInverterChannelTypeBlock workBlock in drvChannel.Block)
                {
                    if (workBlock != null && workBlock.Motor != null && (workBlock.Motor.SynchronAcMotorDatabase != null ||
                            workBlock.Motor.AsynchronAcMotorDatabase != null))
                    {
                        List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                        // A fresh offline parameter list is fetched per block. considerIpeakToIn
                        // is passed as false from this public entry point.
                        if (SetChannelContinousAndPeakCurrent(drvChannel, workBlock, _parameters, mainSupplyType, umains, compareOldCurrent, false))
                        {
                            nBlockSetCount++;
                        }
                    }
                }

                if (nBlockSetCount > 0)
                {
                    TcLogic.SaveStartuplist();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Makes two passes. Pass 0 computes the maximum In and targets P-{block}-0093; pass 1
        /// computes the maximum Ipeak and targets P-{block}-0092. For block 1 that gives "P-1-0093"
        /// and "P-1-0092". A pass is skipped when its maximum is null or its parameter is missing.
        /// </summary>
        private bool SetChannelContinousAndPeakCurrent(DMInverterChannelType drvChannel,
                DMInverterChannelTypeBlock workBlock, List<ParaData> _parameters,
                MainSupplyType mainSupplyType, MDDouble umains, bool compareOldCurrent, bool considerIpeakToIn)
        {
            int nChn = drvChannel.ChnId;
            int nBlock = workBlock.Id;
            int nSetCount = 0;
            for (int i = 0; i < 2; i++)
            {
                double? val = null;
                string idnStr = null;
                if (i == 0)
                {
                    val = TcLogic.GetMaxConfigurableCurrent(drvChannel, workBlock, CurrentSettingType.In,
                                                        mainSupplyType, umains, DefaultSynDrvIpeakToIn, considerIpeakToIn);
                    idnStr = string.Format("P-{0}-0093", nBlock);
                }
                else if (i == 1)
                {
                    val = TcLogic.GetMaxConfigurableCurrent(drvChannel, workBlock, CurrentSettingType.Ipeak,
                                                        mainSupplyType, umains, DefaultSynDrvIpeakToIn, considerIpeakToIn);
                    idnStr = string.Format("P-{0}-0092", nBlock);
                }

                if (val != null && idnStr != null)
                {
                    SoEData para = (SoEData)LookupSoEDataItem(_parameters, SoE.GetIDNfromStr(idnStr), null);
                    if (para != null)
                    {
                        double? sOld = para.TryGetDoubleValueInUnit(nChn, WhichValue.SetValue, TcLogic.CurrentCulture);
                        // With compareOldCurrent set, an existing SetValue is kept only when it is
                        // positive and not above the new maximum. With a maximum of 10, an old
                        // value of 8 stays, while 12 or 0 is replaced by 10. Without the flag, the
                        // maximum is always written.
                        if (!compareOldCurrent || !sOld.HasValue || !(sOld.Value > double.Epsilon) || !(sOld.Value <= val.Value))
                        {
                            // The calc record is created on demand, so SetSoEDataValue always has
                            // a DMCalcSoE to mirror the command into.
                            if (workBlock.Motor.Calc == null)
                            {
                                workBlock.Motor.Calc = new DMCalc() { SoE = new DMCalcSoE() };
                            }
                            if (SetSoEDataValue(drvChannel, workBlock.Motor.Calc.SoE, TcLogic.Startuplist,
                                                 _parameters, idnStr, val.Value))
                            {
                                nSetCount++;
                            }
                        }
                    }
                }
            }

            // True when at least one of the two writes produced a new or updated startup list
            // command.
            return nSetCount > 0;
        }

        /// <summary>
        /// 根据23–0305h Maximum configurable current Ipeak或者23–0307h Maximum configurable current I的改变而相应的改变
        /// 当前的23-0092（peak）或者 23-0093(continuous）的值
        /// </summary>
        /// <param name="settingType"></param>
        /// <param name="dVal"></param>
        /// <returns>是否更改P-0-0092或者P-0-0093的值</returns>
        public bool AdjustConfiguredPeakOrRatedChannelCurrent(DMInverterChannelType drvChannel, int nBlock,
                MainSupplyType mainSupplyType, MDDouble umains, CurrentSettingType settingType, double dVal)
        {
            // Writes dVal to the block's continuous or peak current only when it does not exceed
            // the computed maximum. For example, with a maximum of 20, a value of 25 writes
            // nothing and returns false. Any exception, including a bad block index, also yields
            // false.
            try
            {
                List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();

                // nBlock is used both as the position in drvChannel.Block and as the block number
                // in the IDN string, so the two must coincide.
                DMInverterChannelTypeBlock workBlock = drvChannel.Block[nBlock];
                double? maxValConfigurable = TcLogic.GetMaxConfigurableCurrent(drvChannel, workBlock, settingType,
                                                        mainSupplyType, umains, DefaultSynDrvIpeakToIn, false);

                if (maxValConfigurable.HasValue)
                {
                    int nSetCount = 0;
                    // A null maximum has already been excluded above, so this is a plain numeric
                    // comparison.
                    if (dVal <= maxValConfigurable)
                    {
                        if (workBlock.Motor.Calc == null)
                        {
                            workBlock.Motor.Calc = new DMCalc() { SoE = new DMCalcSoE() };
                        }
                        if (settingType == CurrentSettingType.In)
                        {
                            double val = dVal;
                            string idnStr = string.Format("P-{0}-0093", nBlock);
                            if (SetSoEDataValue(drvChannel, workBlock.Motor.Calc.SoE, TcLogic.Startuplist,
                                                            _parameters, idnStr, val))
                            {
                                nSetCount++;
                            }
                        }
                        else if (settingType == CurrentSettingType.Ipeak)
                        {
                            double val = dVal;
                            string idnStr = string.Format("P-{0}-0092", nBlock);
                            if (SetSoEDataValue(drvChannel, workBlock.Motor.Calc.SoE, TcLogic.Startuplist,
                                                _parameters, idnStr, val))
                            {
                                nSetCount++;
                            }
                        }
                    }

                    if (nSetCount > 0)
                    {
                        // The save happens only after a write produced a new or updated command;
                        // an accepted value that left the command unchanged returns false.
                        TcLogic.SaveStartuplist();
                        return true;
                    }
                }
            }
            catch
            {
                return false;
            }
            return false;
        }

        #endregion

        #region Filters


        /// <summary>
        /// Adding or removing filter slots is not supported by this helper and always throws.
        /// </summary>
        public bool AddFilterSlot(IDriveTree drvTree)
        {
            throw new NotSupportedException();
        }

        public bool RemoveFilterSlot(IDriveTree drvTree, int nFilterId)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Collects up to eight filter parameters keyed by slot 0 to 7. Slot 0 uses P-0-0513 and
        /// slots 1 to 7 use the other IDNs in order. Slots whose IDN is not in the list are left
        /// out. The result is null, not empty, when nothing is found or the tree is not a channel.
        /// </summary>
        public Dictionary<int, ParaData> GetFilterParameters(IDriveTree drvTree, List<ParaData> _parameters)
        {
            Dictionary<int, ParaData> dictFilterPara = null;
            if (drvTree is DMInverterChannelType)
            {
                int nCount = 8;
                for (int i = 0; i < nCount; i++)
                {
                    // Each pass starts from the slot-0 IDN and replaces it for slots 1 to 7, so
                    // every slot maps to exactly one IDN.
                    int nIndex = SoE.GetIDNfromStr("P-0-0513");
                    if (i == 1)
                        nIndex = SoE.GetIDNfromStr("P-0-0515");
                    if (i == 2)
                        nIndex = SoE.GetIDNfromStr("P-0-0516");
                    if (i == 3)
                        nIndex = SoE.GetIDNfromStr("P-0-0517");
                    if (i == 4)
                        nIndex = SoE.GetIDNfromStr("P-0-0526");
                    if (i == 5)
                        nIndex = SoE.GetIDNfromStr("P-0-0527");
                    if (i == 6)
                        nIndex = SoE.GetIDNfromStr("P-0-0528");
                    if (i == 7)
                        nIndex = SoE.GetIDNfromStr("P-0-0529");

                    ParaData para = _parameters.FirstOrDefault(p => p.Index == nIndex);
                    if (para != null)
                    {
                        // The dictionary is created only on the first match; callers must expect
                        // null rather than an empty dictionary.
                        if (dictFilterPara == null)
                        {
                            dictFilterPara = new Dictionary<int, ParaData>();
                        }
                        dictFilterPara.Add(i, para);
                    }
                }
            }
            return dictFilterPara;
        }

        #endregion

    }
}
