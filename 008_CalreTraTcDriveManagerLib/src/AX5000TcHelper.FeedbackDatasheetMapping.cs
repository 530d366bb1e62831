/*
 * Copies feedback settings into an AX5000 drive channel's SoE parameter set and queues every
 * changed parameter for the startup list. Three private routes are used: values from a feedback
 * datasheet mapping, values from XML feedback descriptions, and values derived from the feedback
 * database model's position interfaces and connector. Each route looks a parameter up with
 * LookupSoEDataItem, writes it with SetDisplayValue in the current culture, and collects only
 * writes that returned true in a de-duplicated send list. The collected list is then handed to the
 * startup list, directly or through EnsureSoEDataItemListInStartuplistAndDMCalcSoE, so each
 * parameter is queued once however many values touched it.
 */
using Privalix.TcDriveCommon.Exceptions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CalreTra.TcBaseData;
using CalreTra.TcDriveBase;

namespace CalreTra.TcDriveManagerLib
{
    public partial class AX5000TcHelper : TcDriveHelperBase, ITcDriveHelper
    {
        /// <summary>
        /// Returns true once a startup list exists and the loop has run, even if no item was set.
        /// Returns false without a TcLogic or startup list, or after any exception outside the
        /// per-item handlers; in that case nothing is queued.
        /// </summary>
        private bool MappingParaWithFeedbackDatasheet(DMInverterChannelType drvChannel, List<ParaData> _parameters, List<CalreTra.TcDriveBase.FeedbackParameterType> databaseParameters, FeedbackDataSheetMapping dsMapping)
        {
            try
            {
                if (this.TcLogic == null)
                    return false;

                Startuplist startuplist = this.TcLogic.Startuplist;
                if (startuplist != null)
                {
                    // Holds top-level parameters, not sub-items, and is de-duplicated by Index
                    // only. Several mapped sub-items of one parameter therefore queue that
                    // parameter a single time.
                    List<SoEData> SendList = new List<SoEData>();
                    foreach (DataSheetMappingItem<CalreTra.TcDriveBase.FeedbackDataNameType> mappingItem in dsMapping.Items)
                    {
                        SoEMappingParaRef soeMappingParaRef = mappingItem.ParaRef as SoEMappingParaRef;
                        // Items whose parameter reference cannot be found are skipped without a
                        // report.
                        SoEDataItem soeDataItem = this.LookupSoEDataItem(_parameters, soeMappingParaRef.Index, soeMappingParaRef.SubItemPath);
                        if (soeDataItem != null)
                        {
                            // Matches the datasheet entry by exact name; with duplicate names the
                            // first one wins. A missing entry skips the item silently.
                            CalreTra.TcDriveBase.FeedbackParameterType feedbackParameterType = databaseParameters.FirstOrDefault<CalreTra.TcDriveBase.FeedbackParameterType>(p => p.Name == mappingItem.DataName);
                            if (feedbackParameterType != null)
                            {
                                if (feedbackParameterType.Data != null)
                                {
                                    try
                                    {
                                        // A scalar datasheet value is preferred; the DataTable
                                        // branch is used only when Data is null.
                                        string v = feedbackParameterType.Data.Value;
                                        // String-typed parameters receive the raw datasheet text.
                                        // Other types go through a numeric conversion first.
                                        if (soeDataItem.ValueType != typeof(string))
                                        {
                                            // The datasheet value is always parsed with the
                                            // invariant culture and then formatted in the current
                                            // culture, because SetDisplayValue parses using that
                                            // culture. For example, "0.5" read invariantly and
                                            // returned unchanged becomes "0,5" under a German
                                            // culture. If GetParaValue yields null, v keeps the
                                            // raw datasheet text.
                                            double? paraValue = mappingItem.GetParaValue(new double?(double.Parse(feedbackParameterType.Data.Value, CultureInfo.InvariantCulture)));
                                            if (paraValue.HasValue)
                                                v = paraValue.Value.ToString(this.TcLogic.CurrentCulture);
                                        }
                                        // The queue check runs only when SetDisplayValue reports
                                        // success. A false result here is dropped without a
                                        // report, unlike the table branch.
                                        if (soeDataItem.SetDisplayValue(drvChannel.ChnId, WhichValue.SetValue, v, this.TcLogic.CurrentCulture, false) && SendList.FirstOrDefault<SoEData>(s => s.Index == soeDataItem.Index) == null)
                                            SendList.Add((SoEData)soeDataItem.GetTopPara());
                                    }
                                    catch (BaseException ex)
                                    {
                                        // BaseException failures add their OwnMessage and pass
                                        // true as the last argument. Any other failure, including
                                        // a parse error from the line above, lands in the generic
                                        // report below.
                                        this.WriteReport(string.Format("Failed to set '{0}.{1}' with '{2}' of '{3}': {4}", soeDataItem.IDN, soeDataItem.GetDisplayPath(this.TcLogic.CurrentCulture), feedbackParameterType.Data.Value, feedbackParameterType.Name, ex.OwnMessage), ReportType.Error, null, true);
                                    }
                                    catch
                                    {
                                        this.WriteReport(string.Format("Failed to set '{0}.{1}' with '{2}' of '{3}'.", soeDataItem.IDN, soeDataItem.GetDisplayPath(this.TcLogic.CurrentCulture), feedbackParameterType.Data.Value, feedbackParameterType.Name), ReportType.Error, null, false);
                                    }
                                }
                                else if (feedbackParameterType.DataTable != null)
                                {
                                    // TableId selects the table and ElementId selects the entry
                                    // within it. Either one missing or past the end skips the item
                                    // silently.
                                    if (mappingItem.TableId.HasValue && mappingItem.TableId.Value < feedbackParameterType.DataTable.Length)
                                    {
                                        CalreTra.TcDriveBase.DataTableType dataTableType = feedbackParameterType.DataTable[mappingItem.TableId.Value];
                                        if (dataTableType.item != null && mappingItem.ElementId.HasValue && mappingItem.ElementId.Value < dataTableType.item.Length)
                                        {
                                            string[] strArray = dataTableType.item;
                                            int index = mappingItem.ElementId.Value;
                                            // This parse sits outside the inner try. A malformed
                                            // table entry therefore reaches the outer catch: the
                                            // method reports it, returns false, and abandons the
                                            // remaining items and the queuing.
                                            double? paraValue = mappingItem.GetParaValue(new double?(double.Parse(strArray[index], CultureInfo.InvariantCulture)));
                                            // A null converted value skips the item with no write
                                            // and no report.
                                            if (paraValue.HasValue)
                                            {
                                                string v = paraValue.Value.ToString(this.TcLogic.CurrentCulture);
                                                try
                                                {
                                                    // Here a false result from SetDisplayValue is
                                                    // reported as an error, and the converted value is
                                                    // shown in the report.
                                                    if (soeDataItem.SetDisplayValue(drvChannel.ChnId, WhichValue.SetValue, v, this.TcLogic.CurrentCulture, false))
                                                    {
                                                        if (SendList.FirstOrDefault<SoEData>(s => s.Index == soeDataItem.Index) == null)
                                                            SendList.Add((SoEData)soeDataItem.GetTopPara());
                                                    }
                                                    else
                                                        this.WriteReport(string.Format("Failed to set '{0}.{1}' with '{2}' of '{3}'.", soeDataItem.IDN, soeDataItem.GetDisplayPath(this.TcLogic.CurrentCulture), v, feedbackParameterType.Name), ReportType.Error, null, false);
                                                }
                                                catch (BaseException ex)
                                                {
                                                    this.WriteReport(string.Format("Failed to set '{0}.{1}' with '{2}' of '{3}': {4}", soeDataItem.IDN, soeDataItem.GetDisplayPath(this.TcLogic.CurrentCulture), v, feedbackParameterType.Name, ex.OwnMessage), ReportType.Error, null, true);
                                                }
                                                catch
                                                {
                                                    this.WriteReport(string.Format("Failed to set '{0}.{1}' with '{2}' of '{3}'.", soeDataItem.IDN, soeDataItem.GetDisplayPath(this.TcLogic.CurrentCulture), v, feedbackParameterType.Name), ReportType.Error, null, false);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Queuing happens only after all items are processed, so one init command is
                    // ensured per distinct parameter. The channel's disabled state is passed
                    // along.
                    foreach (SoEData data in SendList)
                        startuplist.EnsureSoEInitCmd(drvChannel.ChnId, data, drvChannel.IsChnDisabled);
                    return true;
                }
            }
            catch (Exception ex)
            {
                // The full exception text, stack trace included, is logged at Information level.
                this.WriteReport(ex.ToString(), ReportType.Information, null, false);
            }
            return false;
        }

        /// <summary>
        /// Writes every IDN/sub-item value from the mechanical and electrical XML feedback
        /// descriptions. Returns false if TcLogic or either description is null, or on an
        /// unexpected exception. Otherwise it returns the result of the final hand-off.
        /// </summary>
        private bool MappingParaWithXmlFeedbacktype(DMInverterChannelType drvChannel, DMFeedbackType dmFeedback, List<ParaData> _parameters, XmlFeedbackType xmlFeedback, XmlElecFeedbackType xmlElecFeedback)
        {
            try
            {
                if (this.TcLogic == null || xmlFeedback == null || xmlElecFeedback == null)
                    return false;
                Startuplist startuplist = this.TcLogic.Startuplist;
                // Calc.SoE is dereferenced for the hand-off at the end, so it must exist before
                // that call.
                if (dmFeedback.Calc == null)
                    dmFeedback.Calc = new DMCalc()
                    {
                        SoE = new DMCalcSoE()
                    };
                List<SoEDataItem> SendList = new List<SoEDataItem>();
                // Mechanical parameters come first and electrical ones after. When both set the
                // same index and sub-item path, both writes run and the later value stays, but the
                // item is queued only once.
                List<XmlFeedbackParamerter> xmlFeedbackParamerterList = new List<XmlFeedbackParamerter>();
                if (xmlFeedback.Parameters?.Count > 0)
                    xmlFeedbackParamerterList.AddRange(xmlFeedback.Parameters);
                if (xmlElecFeedback.Parameters?.Count > 0)
                    xmlFeedbackParamerterList.AddRange(xmlElecFeedback.Parameters);
                // An empty merged list skips the loop, but the hand-off below still runs with an
                // empty send list.
                if (xmlFeedbackParamerterList?.Count > 0)
                {
                    foreach (XmlFeedbackParamerter feedbackParamerter in xmlFeedbackParamerterList)
                    {
                        ushort IDNfromStr = SoE.GetIDNfromStr(feedbackParamerter.IDN);
                        // For the second feedback every XML IDN is shifted by 30 before the
                        // lookup; for example, an IDN that parses to 150 is looked up as 180.
                        if (dmFeedback.FeedbackUse == FeedbackTypeFeedbackUse.Feedback2)
                            IDNfromStr += 30;
                        SoEDataItem soeDataItem = this.LookupSoEDataItem(_parameters, IDNfromStr, feedbackParamerter.SubItem);
                        // Builds the label "IDN.SubItem", or just the IDN when there is no
                        // sub-item. It is used only in failure reports.
                        string str = string.IsNullOrEmpty(feedbackParamerter.SubItem) ? feedbackParamerter.IDN : feedbackParamerter.IDN + "." + feedbackParamerter.SubItem;
                        try
                        {
                            // Unlike the datasheet path, de-duplication here uses both Index and
                            // SubItemPath, and the sub-item itself is queued rather than its top
                            // parameter.
                            if (soeDataItem != null && soeDataItem.SetDisplayValue(drvChannel.ChnId, WhichValue.SetValue, feedbackParamerter.Data, this.TcLogic.CurrentCulture, false) && SendList.FirstOrDefault<SoEDataItem>(s => s.Index == soeDataItem.Index && s.SubItemPath == soeDataItem.SubItemPath) == null)
                                SendList.Add(soeDataItem);
                        }
                        catch (BaseException ex)
                        {
                            this.WriteReport("Failed to set '" + soeDataItem.IDN + "." + soeDataItem.GetDisplayPath(this.TcLogic.CurrentCulture) + "' with '" + feedbackParamerter.Data + "' of '" + str + "': " + ex.OwnMessage, ReportType.Error, null, true);
                        }
                        catch
                        {
                            this.WriteReport("Failed to set '" + soeDataItem.IDN + "." + soeDataItem.GetDisplayPath(this.TcLogic.CurrentCulture) + "' with '" + feedbackParamerter.Data + "' of '" + str + "'.", ReportType.Error, null, false);
                        }
                    }
                }
                // The hand-off receives the channel, the startup list and the feedback's Calc.SoE
                // together with the collected items.
                return this.EnsureSoEDataItemListInStartuplistAndDMCalcSoE(drvChannel, startuplist, dmFeedback.Calc.SoE, SendList);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged here, without a stack trace.
                this.WriteReport(ex.Message, ReportType.Information, null, false);
            }
            return false;
        }

        /// <summary>
        /// Derives the feedback parameter values from the database model: type string,
        /// manufacturer, use, process/parameter interfaces, connectors and, in some cases, a mode
        /// on P-0-0514. It does nothing for trees that are not inverter channels or when no
        /// database model is attached.
        /// </summary>
        private void SetFeedbackCalcParameter(IDriveTree drvTree, DMFeedbackType dmFeedback, Startuplist startuplist, List<ParaData> _parameters)
        {
            if (!(drvTree is DMInverterChannelType))
                return;

            DMInverterChannelType invChannel = (DMInverterChannelType)drvTree;
            int chnId = invChannel.ChnId;
            if (dmFeedback == null || dmFeedback.FeedbackDatabaseModel == null)
                return;

            CalreTra.TcDriveBase.Models.FeedbackModel model = dmFeedback.FeedbackDatabaseModel;
            List<SoEDataItem> SendList = new List<SoEDataItem>();
            // Every lookup below except P-0-0514 uses this one base IDN. The second feedback uses
            // P-0-0180 instead.
            string str1 = "P-0-0150";
            if (dmFeedback.FeedbackUse == FeedbackTypeFeedbackUse.Feedback2)
                str1 = "P-0-0180";
            int IDNfromStr1 = SoE.GetIDNfromStr(str1);
            // Calc.SoE is needed by the final hand-off call.
            if (dmFeedback.Calc == null)
                dmFeedback.Calc = new DMCalc()
                {
                    SoE = new DMCalcSoE()
                };
            // Order code, manufacturer and feedback use are written only when a database type is
            // present. Without one, only the interface and connector values further down are
            // applied.
            if (dmFeedback.DatabaseType != null)
            {
                if (!string.IsNullOrEmpty(dmFeedback.DatabaseType.OrderCode))
                {
                    SoEDataItem soeDataItem = this.LookupSoEDataItem(_parameters, (ushort)IDNfromStr1, "arFeedbackTypeStr");
                    if (soeDataItem != null && soeDataItem.SetDisplayValue(chnId, WhichValue.SetValue, dmFeedback.DatabaseType.OrderCode, this.TcLogic.CurrentCulture, true) && SendList.FirstOrDefault<SoEDataItem>(s => s.Index == soeDataItem.Index && s.SubItemPath == soeDataItem.SubItemPath) == null)
                        SendList.Add(soeDataItem);
                }
                if (!string.IsNullOrEmpty(dmFeedback.DatabaseType.VendorName))
                {
                    SoEDataItem soeDataItem = this.LookupSoEDataItem(_parameters, (ushort)IDNfromStr1, "eManufacturer");
                    if (soeDataItem != null && soeDataItem.EnumInfos != null && soeDataItem.EnumInfos.Count > 0)
                    {
                        // The vendor name is compared case-insensitively with each enum entry's
                        // invariant-culture text. The matched entry is then written using its
                        // current-culture text, because SetDisplayValue parses display text in the
                        // current culture. If no entry matches, the manufacturer is left
                        // unchanged.
                        TcBaseData.EnumInfoType enumInfoType = soeDataItem.EnumInfos.FirstOrDefault<TcBaseData.EnumInfoType>(e => string.Compare(TcBaseData.Extra.GetCultureName(e.Text, CultureInfo.InvariantCulture.LCID), dmFeedback.DatabaseType.VendorName, true) == 0);
                        if (enumInfoType != null)
                        {
                            string text = soeDataItem.GetEnumText(enumInfoType, this.TcLogic.CurrentCulture.LCID);
                            if (soeDataItem.SetDisplayValue(chnId, WhichValue.SetValue, text, this.TcLogic.CurrentCulture, true) && SendList.FirstOrDefault<SoEDataItem>(s => s.Index == soeDataItem.Index && s.SubItemPath == soeDataItem.SubItemPath) == null)
                                SendList.Add(soeDataItem);
                        }
                    }
                }
                SoEDataItem soeDataItem1 = this.LookupSoEDataItem(_parameters, (ushort)IDNfromStr1, "eFeedbackUse");
                // eFeedbackUse receives "0" for commutation and "1" for every other use.
                if (soeDataItem1 != null && soeDataItem1.SetDisplayValue(chnId, WhichValue.SetValue, dmFeedback.FeedbackUse == FeedbackTypeFeedbackUse.Commutation ? "0" : "1", this.TcLogic.CurrentCulture, true) && SendList.FirstOrDefault<SoEDataItem>(s => s.Index == soeDataItem1.Index && s.SubItemPath == soeDataItem1.SubItemPath) == null)
                    SendList.Add(soeDataItem1);
            }
            // The five values feed, in order: stProcessCh.eProcessInterface,
            // stParaCh.eParaInterface, stPowerManagement.eConnector, stParaCh.eConnector and
            // stProcessCh.eConnector. Any value still unset at the end leaves its parameter
            // untouched.
            int? nullable1 = new int?();
            int? nullable2 = new int?();
            int? nullable3 = new int?();
            int? nullable4 = new int?();
            int? nullable5 = new int?();
            // A model with an absolute interface takes this branch. Otherwise the else branch uses
            // the relative interface.
            if (model.AbsolutePositionInterface != AbsolutePositionInterfaceType.Item0Nointerface)
            {
                // For absolute interface value 8, any configured Connector is ignored. Both
                // power-management and process connectors become 4 on channel 0 and 6 on any other
                // channel, the process interface is set to 3, and the parameter interface and
                // connector to 0. Fixed values are also written to seven sub-items under
                // stProcessCh.uData.stResolver.
                if (model.AbsolutePositionInterface == (AbsolutePositionInterfaceType)8)
                {
                    nullable5 = new int?(chnId == 0 ? 4 : 6);
                    nullable3 = nullable5;
                    nullable1 = new int?(3);
                    nullable2 = new int?(0);
                    nullable4 = new int?(0);
                    SoEDataItem soeDataItem1 = this.LookupSoEDataItem(_parameters, (ushort)IDNfromStr1, "stProcessCh.uData.stResolver.nSinCosAmplitudeCorrection_10000");
                    if (soeDataItem1 != null && soeDataItem1.SetDisplayValue(chnId, WhichValue.SetValue, "1", this.TcLogic.CurrentCulture, true) && SendList.FirstOrDefault<SoEDataItem>(s => s.Index == soeDataItem1.Index && s.SubItemPath == soeDataItem1.SubItemPath) == null)
                        SendList.Add(soeDataItem1);
                    SoEDataItem soeDataItem2 = this.LookupSoEDataItem(_parameters, (ushort)IDNfromStr1, "stProcessCh.uData.stResolver.stAmplitudeMonitoring.nMaxLimit");
                    if (soeDataItem2 != null && soeDataItem2.SetDisplayValue(chnId, WhichValue.SetValue, "115", this.TcLogic.CurrentCulture, true) && SendList.FirstOrDefault<SoEDataItem>(s => s.Index == soeDataItem2.Index && s.SubItemPath == soeDataItem2.SubItemPath) == null)
                        SendList.Add(soeDataItem2);
                    SoEDataItem soeDataItem3 = this.LookupSoEDataItem(_parameters, (ushort)IDNfromStr1, "stProcessCh.uData.stResolver.stAmplitudeMonitoring.nMinLimit");
                    if (soeDataItem3 != null && soeDataItem3.SetDisplayValue(chnId, WhichValue.SetValue, "75", this.TcLogic.CurrentCulture, true) && SendList.FirstOrDefault<SoEDataItem>(s => s.Index == soeDataItem3.Index && s.SubItemPath == soeDataItem3.SubItemPath) == null)
                        SendList.Add(soeDataItem3);
                    SoEDataItem soeDataItem4 = this.LookupSoEDataItem(_parameters, (ushort)IDNfromStr1, "stProcessCh.uData.stResolver.stControl.bEnableOffsetAdjustment");
                    if (soeDataItem4 != null && soeDataItem4.SetDisplayValue(chnId, WhichValue.SetValue, "1", this.TcLogic.CurrentCulture, true) && SendList.FirstOrDefault<SoEDataItem>(s => s.Index == soeDataItem4.Index && s.SubItemPath == soeDataItem4.SubItemPath) == null)
                        SendList.Add(soeDataItem4);
                    SoEDataItem soeDataItem5 = this.LookupSoEDataItem(_parameters, (ushort)IDNfromStr1, "stProcessCh.uData.stResolver.stControl.bEnablePhaseAdjustment");
                    if (soeDataItem5 != null && soeDataItem5.SetDisplayValue(chnId, WhichValue.SetValue, "1", this.TcLogic.CurrentCulture, true) && SendList.FirstOrDefault<SoEDataItem>(s => s.Index == soeDataItem5.Index && s.SubItemPath == soeDataItem5.SubItemPath) == null)
                        SendList.Add(soeDataItem5);
                    SoEDataItem soeDataItem6 = this.LookupSoEDataItem(_parameters, (ushort)IDNfromStr1, "stProcessCh.uData.stResolver.stObserver.nBandWidth_Hz");
                    if (soeDataItem6 != null && soeDataItem6.SetDisplayValue(chnId, WhichValue.SetValue, "500", this.TcLogic.CurrentCulture, true) && SendList.FirstOrDefault<SoEDataItem>(s => s.Index == soeDataItem6.Index && s.SubItemPath == soeDataItem6.SubItemPath) == null)
                        SendList.Add(soeDataItem6);
                    SoEDataItem soeDataItem7 = this.LookupSoEDataItem(_parameters, (ushort)IDNfromStr1, "stProcessCh.uData.stResolver.stObserver.nCorrFactorIqToAcc");
                    if (soeDataItem7 != null && soeDataItem7.SetDisplayValue(chnId, WhichValue.SetValue, "1", this.TcLogic.CurrentCulture, true) && SendList.FirstOrDefault<SoEDataItem>(s => s.Index == soeDataItem7.Index && s.SubItemPath == soeDataItem7.SubItemPath) == null)
                        SendList.Add(soeDataItem7);
                }
                else
                {
                    // A configured Connector overrides the channel default and feeds the
                    // power-management and parameter connectors. Only interface value 7 also
                    // copies it to the process connector.
                    if (dmFeedback.Connector.HasValue)
                    {
                        nullable4 = new int?(dmFeedback.Connector.Value);
                        nullable3 = nullable4;
                        if (model.AbsolutePositionInterface == (AbsolutePositionInterfaceType)7)
                            nullable5 = nullable3;
                    }
                    else
                    {
                        // Without a configured Connector the default is 3 on channel 0 and 5
                        // otherwise. For interface 7 all three connectors become 14 on channel 0
                        // and 24 otherwise; for example, channel 1 gets 24 in each.
                        nullable4 = new int?(chnId == 0 ? 3 : 5);
                        nullable3 = nullable4;
                        if (model.AbsolutePositionInterface == (AbsolutePositionInterfaceType)7)
                        {
                            nullable5 = new int?(chnId == 0 ? 14 : 24);
                            nullable3 = nullable4 = nullable5;
                        }
                    }
                    // Maps the absolute interface to the process/parameter interface pair:
                    // 3→(5,3), 5→(1,5), 6→(1,6), 7→(5,7), 4→(1,4), 1→(1,1). Any other value leaves
                    // both unset, so only connectors are written.
                    if (model.AbsolutePositionInterface == (AbsolutePositionInterfaceType)3)
                    {
                        nullable1 = new int?(5);
                        nullable2 = new int?(3);
                    }
                    else if (model.AbsolutePositionInterface == (AbsolutePositionInterfaceType)5)
                    {
                        nullable1 = new int?(1);
                        nullable2 = new int?(5);
                    }
                    else if (model.AbsolutePositionInterface == (AbsolutePositionInterfaceType)6)
                    {
                        nullable1 = new int?(1);
                        nullable2 = new int?(6);
                    }
                    else if (model.AbsolutePositionInterface == (AbsolutePositionInterfaceType)7)
                    {
                        nullable1 = new int?(5);
                        nullable2 = new int?(7);
                    }
                    else if (model.AbsolutePositionInterface == (AbsolutePositionInterfaceType)4)
                    {
                        nullable1 = new int?(1);
                        nullable2 = new int?(4);
                    }
                    else if (model.AbsolutePositionInterface == (AbsolutePositionInterfaceType)1)
                    {
                        nullable1 = new int?(1);
                        nullable2 = new int?(1);
                    }
                }
            }
            else
            {
                // Without an absolute interface the parameter interface is always 0. The
                // connector, configured or defaulting to 3/5 by channel, goes to the
                // power-management and process connectors, while the parameter connector stays
                // unset.
                nullable2 = new int?(0);
                if (dmFeedback.Connector.HasValue)
                {
                    nullable5 = new int?(dmFeedback.Connector.Value);
                    nullable3 = nullable5;
                }
                else
                {
                    nullable5 = new int?(chnId == 0 ? 3 : 5);
                    nullable3 = nullable5;
                }
                // Relative interfaces 1, 2 and 6 set the process interface to the same number. Any
                // other value leaves it unset.
                if (model.RelativePositionInterface == (RelativePositionInterfaceType)1)
                    nullable1 = new int?(1);
                else if (model.RelativePositionInterface == (RelativePositionInterfaceType)2)
                    nullable1 = new int?(2);
                else if (model.RelativePositionInterface == (RelativePositionInterfaceType)6)
                    nullable1 = new int?(6);
            }
            if (nullable1.HasValue)
            {
                SoEDataItem soeDataItem = this.LookupSoEDataItem(_parameters, (ushort)IDNfromStr1, "stProcessCh.eProcessInterface");
                // The int? is written as its plain number text; the HasValue guard keeps a null
                // from producing an empty string.
                if (soeDataItem != null && soeDataItem.SetDisplayValue(chnId, WhichValue.SetValue, nullable1.ToString(), this.TcLogic.CurrentCulture, true) && SendList.FirstOrDefault<SoEDataItem>(s => s.Index == soeDataItem.Index && s.SubItemPath == soeDataItem.SubItemPath) == null)
                    SendList.Add(soeDataItem);
            }
            if (nullable2.HasValue)
            {
                SoEDataItem soeDataItem = this.LookupSoEDataItem(_parameters, (ushort)IDNfromStr1, "stParaCh.eParaInterface");
                if (soeDataItem != null && soeDataItem.SetDisplayValue(chnId, WhichValue.SetValue, nullable2.ToString(), this.TcLogic.CurrentCulture, true) && SendList.FirstOrDefault<SoEDataItem>(s => s.Index == soeDataItem.Index && s.SubItemPath == soeDataItem.SubItemPath) == null)
                    SendList.Add(soeDataItem);
            }
            // The P-0-0514 mode is considered only for commutation feedback, and which rule
            // applies depends on the drive's product revision.
            bool flag = false;
            if (dmFeedback.FeedbackUse == FeedbackTypeFeedbackUse.Commutation)
            {
                string orderText = IDriveTreeHelper.GetRootDMDrive(invChannel).ProductRevision;
                // Matches revisions that start with AX5, then 1 or 2, two digits, a hyphen, four
                // zeros, a hyphen, 021 and a digit.
                if (!string.IsNullOrEmpty(orderText) && System.Text.RegularExpressions.Regex.IsMatch(orderText, "^AX5[1-2]\\d\\d-0{4}-021\\d"))
                {
                    // For these revisions the flag is set by a non-zero parameter interface, or
                    // else by a process interface other than 0 and 3. Example: a relative
                    // interface of 2 gives (2,0), so the flag is set. Interface 8 gives (3,0), so
                    // it is not.
                    flag = nullable2.HasValue && nullable2.Value != 0;
                    if (!flag && nullable1.HasValue)
                        flag = nullable1.Value != 0 && nullable1.Value != 3;
                }
                else
                    flag = nullable2.HasValue && nullable2.Value == 7;
            }
            if (flag)
            {
                // P-0-0514 is looked up directly and is not replaced with a Feedback2 IDN.
                SoEDataItem soeDataItem = this.LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("P-0-0514"), "eMode");
                if (soeDataItem != null && soeDataItem.SetDisplayValue(chnId, WhichValue.SetValue, "1", this.TcLogic.CurrentCulture, true) && SendList.FirstOrDefault<SoEDataItem>(s => s.Index == soeDataItem.Index && s.SubItemPath == soeDataItem.SubItemPath) == null)
                    SendList.Add(soeDataItem);
            }
            if (nullable3.HasValue)
            {
                SoEDataItem soeDataItem = this.LookupSoEDataItem(_parameters, (ushort)IDNfromStr1, "stPowerManagement.eConnector");
                if (soeDataItem != null && soeDataItem.SetDisplayValue(chnId, WhichValue.SetValue, nullable3.ToString(), this.TcLogic.CurrentCulture, true) && SendList.FirstOrDefault<SoEDataItem>(s => s.Index == soeDataItem.Index && s.SubItemPath == soeDataItem.SubItemPath) == null)
                    SendList.Add(soeDataItem);
            }
            if (nullable4.HasValue)
            {
                SoEDataItem soeDataItem = this.LookupSoEDataItem(_parameters, (ushort)IDNfromStr1, "stParaCh.eConnector");
                if (soeDataItem != null && soeDataItem.SetDisplayValue(chnId, WhichValue.SetValue, nullable4.ToString(), this.TcLogic.CurrentCulture, true) && SendList.FirstOrDefault<SoEDataItem>(s => s.Index == soeDataItem.Index && s.SubItemPath == soeDataItem.SubItemPath) == null)
                    SendList.Add(soeDataItem);
            }
            if (nullable5.HasValue)
            {
                SoEDataItem soeDataItem = this.LookupSoEDataItem(_parameters, (ushort)IDNfromStr1, "stProcessCh.eConnector");
                if (soeDataItem != null && soeDataItem.SetDisplayValue(chnId, WhichValue.SetValue, nullable5.ToString(), this.TcLogic.CurrentCulture, true) && SendList.FirstOrDefault<SoEDataItem>(s => s.Index == soeDataItem.Index && s.SubItemPath == soeDataItem.SubItemPath) == null)
                    SendList.Add(soeDataItem);
            }
            // Unlike the XML route, this method ignores the hand-off result.
            this.EnsureSoEDataItemListInStartuplistAndDMCalcSoE(invChannel, startuplist, dmFeedback.Calc.SoE, SendList);
        }
    }
}
