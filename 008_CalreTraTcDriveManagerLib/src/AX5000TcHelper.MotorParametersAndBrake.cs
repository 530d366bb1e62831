/*
 * Converts between the drive's SoE parameters and motor and brake datasheet parameters, adjusts
 * motor speed limits to match the commutation feedback, reports the available and configured motor
 * control modes, and forces the motor brake. TryResumeDatabaseParameterFromParas reads SoE values
 * through a list of mapping items and builds DSParameterType entries.
 * TryGetChannelMotorBrakeFromDrive uses it for brake data. GetMappedParaDataListWithMotorDatasheet
 * goes the other way and writes datasheet values into the SoE set values. Most methods share
 * TcLogic for the offline parameter list, the startup list and the current culture, and they find
 * parameters through LookupSoEDataItem by IDN and subitem path.
 */
using System;
using System.Linq;
using System.Xml.XPath;
using System.Xml.Schema;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using System.Globalization;
using TwinCAT.Ads;
using CalreTra.TcBaseData;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveBase.Models;
using Privalix.TcDriveCommon.Unit;
using Privalix.TcDriveCommon.Exceptions;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Specific helper class for supporting AX5000
    /// </summary>
    public partial class AX5000TcHelper : TcDriveHelperBase, ITcDriveHelper
    {
        #region database parameter

        /// <summary>
        /// Builds datasheet parameters from SoE parameter values in two passes: single values
        /// first, then tables. Returns null if the startup list, the parameter list or the mapping
        /// list is null; otherwise it returns a list, which may be empty. A mapping item that has
        /// only one of TableId and ElementId is handled by neither pass and is ignored.
        /// </summary>
        private async System.Threading.Tasks.Task<List<DSParameterType>> TryResumeDatabaseParameterFromParas(int nChn, Startuplist startuplist, List<ParaData> _parameters,
            List<DataSheetMappingItem<DataNameType>> dsMappingItemlist, WhichValue whichValue)
        {
            if (startuplist != null && _parameters != null && dsMappingItemlist != null)
            {
                List<DSParameterType> dsParameterTypeList = new List<DSParameterType>();
                // Holds the SoE indices already read, across both passes. The saveToAddCfgData
                // flag passed to the read helpers is true only for the first read of a given
                // index; any later mapping of the same index passes false.
                List<int> soeindexlist = new List<int>();

                //single values first
                foreach (var mappingItem in dsMappingItemlist)
                {
                    // ParaRef must be an SoEMappingParaRef here; with any other type the as-cast
                    // yields null, and using it on the next line throws.
                    SoEMappingParaRef soerefStr = mappingItem.ParaRef as SoEMappingParaRef;
                    SoEDataItem soedataitem = LookupSoEDataItem(_parameters, soerefStr.Index, soerefStr.SubItemPath);
                    if (soedataitem != null)
                    {
                        // The flag is computed for every item, but only items without table or
                        // element ids record their index in this pass. Table items record theirs
                        // in the second pass.
                        bool saveToAddCfgData = !soeindexlist.Contains(soedataitem.Index);
                        if (saveToAddCfgData && !mappingItem.TableId.HasValue && !mappingItem.ElementId.HasValue)
                            soeindexlist.Add(soedataitem.Index);

                        if (!mappingItem.TableId.HasValue && !mappingItem.ElementId.HasValue)
                        {
                            if (soedataitem.ValueType != typeof(string))
                            {
                                // Numeric items are read as double and converted by the mapping
                                // item into the datasheet value. A null result at either step
                                // leaves the parameter out entirely.
                                double? paraValue = await TryGetDoubleFromPara(nChn, startuplist, soedataitem, whichValue, saveToAddCfgData);
                                if (paraValue.HasValue)
                                {
                                    double? dbValue = mappingItem.GetDataBaseValue(paraValue.Value);
                                    if (dbValue.HasValue)
                                    {
                                        // The value is stored as real32 text in invariant culture,
                                        // so 1.5 is always written as "1.5" whatever the UI
                                        // culture. The unit comes from the synchronous-motor
                                        // default units for the DataName, whichever mapping list
                                        // is being processed.
                                        DSParameterType dspara = EnsureDSParameterWithData(dsParameterTypeList, mappingItem.DataName);
                                        dspara.Data.type = DataTypeType.real32;
                                        dspara.Data.Value = dbValue.Value.ToString(CultureInfo.InvariantCulture);
                                        UnitFraction unitdb = SynchronAcMotorModel.GetDefaultParameterUnit(mappingItem.DataName);
                                        dspara.Data.unitSiNumerator = unitdb.Numerator;
                                        dspara.Data.unitSiDenominator = unitdb.Denominator;
                                    }
                                }
                            }
                            else
                            {
                                // String items are only taken over when the text is non-empty, and
                                // no unit is attached to them.
                                string textVal = await TryGetTextFromPara(nChn, startuplist, soedataitem, whichValue, saveToAddCfgData);
                                if (!string.IsNullOrEmpty(textVal))
                                {
                                    DSParameterType dspara = EnsureDSParameterWithData(dsParameterTypeList, mappingItem.DataName);
                                    dspara.Data.type = DataTypeType.visibleString;
                                    dspara.Data.Value = textVal;
                                }
                            }
                        }
                    }
                }

                //tables last
                Dictionary<DataNameType, List<DataSheetMappingItem<DataNameType>>> tableParaMap = new Dictionary<DataNameType, List<DataSheetMappingItem<DataNameType>>>();
                // Groups table items by DataName, so that all elements of one named table end up
                // in a single DSParameterType.
                foreach (var mappingItem in dsMappingItemlist)
                {
                    if (mappingItem.TableId.HasValue &&
                        mappingItem.ElementId.HasValue)
                    {
                        List<DataSheetMappingItem<DataNameType>> tableParaList;
                        if (!tableParaMap.TryGetValue(mappingItem.DataName, out tableParaList))
                        {
                            tableParaList = new List<DataSheetMappingItem<DataNameType>>();
                            tableParaMap.Add(mappingItem.DataName, tableParaList);
                        }
                        tableParaList.Add(mappingItem);
                    }
                }

                foreach (var pair in tableParaMap)
                {
                    // A name that already produced a single value in the first pass is not rebuilt
                    // as a table.
                    DSParameterType dspara = dsParameterTypeList.FirstOrDefault(d => d.Name == pair.Key);
                    if (dspara == null)
                    {
                        List<DataSheetMappingItem<DataNameType>> tableList = pair.Value;
                        // The table size comes from the largest ids seen. For example, items with
                        // TableId 0..1 and ElementId 0..9 give 2 tables of 10 doubles each.
                        // Elements that no item maps keep 0.0.
                        int nMaxTableId = 0;
                        int nMaxElementId = 0;
                        foreach (var table in tableList)
                        {
                            nMaxTableId = Math.Max(table.TableId.Value, nMaxTableId);
                            nMaxElementId = Math.Max(table.ElementId.Value, nMaxElementId);
                        }
                        int nCountTableId = nMaxTableId + 1;
                        int nCountElementId = nMaxElementId + 1;
                        dspara = new DSParameterType();
                        dspara.Name = pair.Key;
                        dspara.DataTable = new ParameterTypeDataTable[nCountTableId];
                        UnitFractionPair unitdbTable = SynchronAcMotorModel.GetDefaultParameterTableUnits(dspara.Name);
                        for (int i = 0; i < nCountTableId; i++)
                        {
                            dspara.DataTable[i] = new ParameterTypeDataTable();
                            ParameterTypeDataTable tbl = dspara.DataTable[i];
                            tbl.type = DataTypeType.real641;
                            tbl.item = new double[nCountElementId];
                            // Table 0 gets the X unit, and every later table gets the Y unit.
                            UnitFraction unit = (i == 0 ? unitdbTable.X_Unit : unitdbTable.Y_Unit);
                            tbl.unitSiNumerator = unit.Numerator;
                            tbl.unitSiDenominator = unit.Denominator;
                        }

                        // Counts the elements actually written. If every lookup or conversion
                        // fails, the empty table parameter is dropped rather than returned full of
                        // zeros.
                        int nSetCount = 0;//when every value is null...

                        foreach (var mappingItem in tableList)
                        {
                            SoEMappingParaRef soerefTable = mappingItem.ParaRef as SoEMappingParaRef;
                            SoEDataItem soedataitem = LookupSoEDataItem(_parameters, soerefTable.Index, soerefTable.SubItemPath);
                            if (soedataitem != null)
                            {
                                bool saveToAddCfgData = !soeindexlist.Contains(soedataitem.Index);
                                if (saveToAddCfgData)
                                    soeindexlist.Add(soedataitem.Index);

                                // TableId is always in range here, because the array was sized to
                                // the maximum TableId + 1; the same holds for ElementId against
                                // the item arrays.
                                ParameterTypeDataTable dataTable = dspara.DataTable[mappingItem.TableId.Value];
                                double? paraValue = await TryGetDoubleFromPara(nChn, startuplist, soedataitem, whichValue, saveToAddCfgData);
                                if (paraValue.HasValue)
                                {
                                    double? dbValue = mappingItem.GetDataBaseValue(paraValue.Value);
                                    if (dbValue.HasValue)
                                    {
                                        dataTable.item[mappingItem.ElementId.Value] = dbValue.Value;
                                        nSetCount++;
                                    }
                                }
                            }
                        }

                        if (nSetCount > 0)
                            dsParameterTypeList.Add(dspara);
                    }
                }

                return dsParameterTypeList;
            }

            return null;
        }

        /// <summary>
        /// Specific adjustments to parameters due to other configuration.
        /// </summary>
        /// <param name="dmChannel">Channel</param>
        /// <param name="workBlock">Current editing block</param>
        /// <param name="startuplist">Coresponding startup list</param>
        /// <param name="_parameters">All parameters of startup list</param>
        private void AdjustMotorParameterDueToFeedback(DMInverterChannelType dmChannel, DMInverterChannelTypeBlock workBlock, Startuplist startuplist, List<ParaData> _parameters)
        {
            try
            {
                // Overwrites S-0-0113 and S-0-0091 in the motor's calculated SoE data, using the
                // lower of the motor's own speed limit and the limit allowed by the commutation
                // feedback. Nothing changes unless the motor, Calc, Calc.SoE, the feedback list, a
                // commutation feedback with a database model, the synchronous motor database and a
                // non-null base speed limit all exist.
                DMMotorType motor = workBlock.Motor;
                if (motor != null && motor.Calc != null && motor.Calc.SoE != null &&
                    workBlock.Feedback != null)
                {
                    DMFeedbackType dmFBCom = workBlock.Feedback.FirstOrDefault(f => f.FeedbackUse == FeedbackTypeFeedbackUse.Commutation);
                    if (dmFBCom != null)
                    {
                        FeedbackModel fbmodel = dmFBCom.FeedbackDatabaseModel;
                        if (fbmodel != null)
                        {
                            if (motor.DatabaseType.ConstructType == ConstrTypeType.SyncRot ||
                                motor.DatabaseType.ConstructType == ConstrTypeType.SyncRot ||
                                motor.DatabaseType.ConstructType == ConstrTypeType.SyncRot)
                            {
                                SynchronAcMotorModel db = motor.SynchronAcMotorDatabase;
                                if (db != null)
                                {
                                    // This base limit is the motor-side maximum. A null result
                                    // skips every write below.
                                    MDDouble baseNeededSpeedLimit = DMUtil.GetSynchronAcMotorRealMaxMechnicalSpeed(db);
                                    if (baseNeededSpeedLimit != null)
                                    {
                                        const double fSafetyFactor = 0.95; //The load speed limit is 15% lower than no load, but we still choice 95%, users can set suitable value in their own software.
                                        // The feedback limit depends on both the drive and the
                                        // feedback model, so the drive module is taken from the
                                        // root drive of this channel.
                                        DriveModule drvBase = new DriveModule(IDriveTreeHelper.GetRootDMDrive(dmChannel).DataBaseModel);
                                        if (motor.DatabaseType.ConstructType == ConstrTypeType.SyncRot)
                                        {
                                            // The feedback limit counts only when it is non-null
                                            // and above Double.Epsilon. For example, a motor limit
                                            // of 100 and a feedback limit of 80 give 80, while a
                                            // feedback limit of 0 gives 100.
                                            MDDouble fbSpeedLimit = DMUtil.GetDriveLimitedFeedbackMaxAllowedVelo(drvBase, fbmodel);
                                            double dSpeedMaxUdt00 =
                                                (fbSpeedLimit != null && fbSpeedLimit.ValueInSI > Double.Epsilon) ?
                                                Math.Min(fbSpeedLimit.ValueInSI, baseNeededSpeedLimit.ValueInSI) : baseNeededSpeedLimit.ValueInSI;

                                            // Divides by the pole pair length. For example, 80 *
                                            // 60 / 0.04 gives 120000, which is written unchanged
                                            // to S-0-0113.
                                            double velMaxUdt00 = dSpeedMaxUdt00 * 60 / db.PolePairLength.ValueInSI;
                                            SetSoEDataValue(dmChannel, motor.Calc.SoE, startuplist, _parameters, "S-0-0113", velMaxUdt00);
                                            // S-0-0091 is 95 % of the value above, scaled by
                                            // 2^30/60000. For example, 120000 * 0.95 * 1073741824
                                            // / 60000 = 2040109465.6.
                                            SetSoEDataValue(dmChannel, motor.Calc.SoE, startuplist, _parameters, "S-0-0091",
                                                velMaxUdt00 * fSafetyFactor * Math.Pow(2, 30) / 60000); //p=-3
                                        }
                                        else
                                        {
                                            // In this path both limits are compared in revolutions
                                            // per minute. The feedback limit is only used when its
                                            // unit is an AngularSpeedUnit; otherwise only the
                                            // motor limit applies.
                                            AngularSpeedUnit asUnit = new AngularSpeedUnit(AngularSpeedUnit.AngularSpeedUnitEnum.revolutionsPerMinute);
                                            MDDouble dbFeedbackAllowedMaxVelo = DMUtil.GetDriveLimitedFeedbackMaxAllowedVelo(drvBase, fbmodel);
                                            double? xFeedbackLimitedMaxVelo = null;
                                            if (dbFeedbackAllowedMaxVelo?.Unit is AngularSpeedUnit)
                                            {
                                                xFeedbackLimitedMaxVelo = asUnit.ConvertFromSI(dbFeedbackAllowedMaxVelo.ValueInSI);
                                            }

                                            double xDbLimitedMaxVelo = asUnit.ConvertFromSI(baseNeededSpeedLimit.ValueInSI);

                                            double dSpeedMaxRpm =
                                                (xFeedbackLimitedMaxVelo != null && xFeedbackLimitedMaxVelo.Value > Double.Epsilon) ?
                                                Math.Min(xDbLimitedMaxVelo, xFeedbackLimitedMaxVelo.Value) : xDbLimitedMaxVelo;
                                            
                                            if (motor.DatabaseType.ConstructType == ConstrTypeType.SyncRot)
                                            {
                                                SetSoEDataValue(dmChannel, motor.Calc.SoE, startuplist, _parameters, "S-0-0113", dSpeedMaxRpm);
                                                // For example, 3000 rpm gives 3000 * 0.95 *
                                                // 1073741824 / 60000 = 51002736.64 for S-0-0091.
                                                SetSoEDataValue(dmChannel, motor.Calc.SoE, startuplist, _parameters, "S-0-0091",
                                                dSpeedMaxRpm * fSafetyFactor * Math.Pow(2, 30) / 60000); //p=-3, rpm
                                            }
                                            else if (motor.DatabaseType.ConstructType == ConstrTypeType.SyncRot)
                                            {
                                                // Starts from the database MaxMechanicalSpeed in its
                                                // own unit, falling back to the base limit's unit
                                                // value, and then caps it by the feedback rpm limit
                                                // under the same positive check as above.
                                                double dSpeedMaxRpmUdt00 = (db.MaxMechanicalSpeed != null) ? db.MaxMechanicalSpeed.ValueInUnit : baseNeededSpeedLimit.ValueInUnit;
                                                dSpeedMaxRpmUdt00 =
                                                (xFeedbackLimitedMaxVelo != null && xFeedbackLimitedMaxVelo.Value > Double.Epsilon) ?
                                                Math.Min(dSpeedMaxRpmUdt00, xFeedbackLimitedMaxVelo.Value) : dSpeedMaxRpmUdt00;
                                                
                                                SetSoEDataValue(dmChannel, motor.Calc.SoE, startuplist, _parameters, "S-0-0113", dSpeedMaxRpmUdt00);
                                                // In this branch S-0-0091 is computed from
                                                // dSpeedMaxRpm without fSafetyFactor, while S-0-0113
                                                // takes dSpeedMaxRpmUdt00.
                                                SetSoEDataValue(dmChannel, motor.Calc.SoE, startuplist, _parameters, "S-0-0091",dSpeedMaxRpm * Math.Pow(2, 30) / 60000); 
                                            }                                          
                                        }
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
        }

        /// <summary>
        /// Writes datasheet values into the set values of the mapped SoE parameters and returns the
        /// top-level SoEData of each parameter that changed, with each index at most once. Returns
        /// null when TcLogic or the channel is null, or when either list is null or empty. A
        /// failing item is reported through WriteReport, and the loop continues with the next item.
        /// </summary>
        private List<SoEData> GetMappedParaDataListWithMotorDatasheet(DMInverterChannelType drvChannel,
            List<ParaData> _parameters, List<DSParameterType> databaseParameters, 
            List<DataSheetMappingItem<DataNameType>> mappingItems)
        {
            if (TcLogic == null || drvChannel == null)
                return null;

            if (databaseParameters == null || databaseParameters.Count == 0)
                return null;

            if (mappingItems == null || mappingItems.Count == 0)
                return null;

            int nChn = drvChannel.ChnId;
            List<SoEData> lstParaAffected = new List<SoEData>();

            foreach (var mappingItem in mappingItems)
            {
                SoEMappingParaRef soeref = mappingItem.ParaRef as SoEMappingParaRef;
                SoEDataItem soedataitem = LookupSoEDataItem(_parameters, soeref.Index, soeref.SubItemPath);
                if (soedataitem != null)
                {
                    DSParameterType dspara = databaseParameters.FirstOrDefault(p => p.Name == mappingItem.DataName);
                    if (dspara != null)
                    {
                        // When a datasheet parameter has both a single value and a table, only the
                        // single value is used.
                        if (dspara.Data != null)
                        {
                            try
                            {
                                // The text starts as the datasheet value. For numeric items it is
                                // replaced by the mapped value formatted in the current culture.
                                // If GetParaValue returns null, the raw datasheet text is passed
                                // on unchanged.
                                string newval = dspara.Data.Value;

                                if (soedataitem.ValueType != typeof(string))
                                {
                                    double? paraVal = mappingItem.GetParaValue(DMUtil.GetDoubleValue(dspara.Data));
                                    if (paraVal.HasValue)
                                    {
                                        newval = paraVal.Value.ToString(TcLogic.CurrentCulture);
                                    }
                                }
                                else
                                {
                                    // A string may hold BitSize/8 characters. For example, with a
                                    // BitSize of 64, "ABCDEFGHIJ" becomes "ABCDEFGH" and a warning
                                    // is reported.
                                    int nStringSize = soedataitem.BitSize / 8;
                                    if (newval.Length > nStringSize)
                                    {
                                        newval = newval.Substring(0, nStringSize);
                                        WriteReport(string.Format("'{0}' is too long for '{1}.{2}', therefor it is shortened to {3} characters.",
                                            dspara.Data.Value, soedataitem.IDN, soedataitem.GetDisplayPath(TcLogic.CurrentCulture), nStringSize),
                                            ReportType.Warning, null, true);
                                    }
                                }


                                if (soedataitem.SetDisplayValue(nChn, WhichValue.SetValue, newval, TcLogic.CurrentCulture, false))
                                {
                                    // Several mapping items can point into the same SoE index.
                                    // Checking by Index keeps one entry per top-level parameter in
                                    // the result.
                                    if (lstParaAffected.FirstOrDefault(s => s.Index == soedataitem.Index) == null)
                                    {
                                        lstParaAffected.Add((SoEData)soedataitem.GetTopPara());
                                    }
                                }
                                else
                                {
                                    WriteReport(string.Format("Failed to set '{0}.{1}' with '{2}' of '{3}'.", soedataitem.IDN, soedataitem.GetDisplayPath(TcLogic.CurrentCulture), dspara.Data.Value, dspara.Name),
                                        ReportType.Error, null, false);
                                }
                            }
                            catch (Privalix.TcDriveCommon.Exceptions.BaseException bex)
                            {
                                WriteReport(string.Format("Failed to set '{0}.{1}' with '{2}' of '{3}': {4}", soedataitem.IDN, soedataitem.GetDisplayPath(TcLogic.CurrentCulture), dspara.Data.Value, dspara.Name, bex.OwnMessage),
                                    ReportType.Error, null, true);
                            }
                            catch
                            {
                                WriteReport(string.Format("Failed to set '{0}.{1}' with '{2}' of '{3}'.", soedataitem.IDN, soedataitem.GetDisplayPath(TcLogic.CurrentCulture), dspara.Data.Value, dspara.Name),
                                    ReportType.Error, null, false);
                            }
                        }
                        else if (dspara.DataTable != null)
                        {
                            ParameterTypeDataTable dataTable;
                            // The assignment inside the condition runs only after the TableId
                            // bounds check has passed, thanks to short-circuit evaluation. An
                            // out-of-range id or a null item array skips the item silently, with
                            // no report.
                            if (mappingItem.TableId.HasValue && mappingItem.TableId.Value < dspara.DataTable.Length &&
                                (dataTable = dspara.DataTable[mappingItem.TableId.Value]).item != null &&
                                mappingItem.ElementId.HasValue &&
                                mappingItem.ElementId.Value < dataTable.item.Length)
                            {
                                // The conversion mirrors the single-value path, but the text is
                                // built from the mapped double only. A null mapping result skips
                                // the item.
                                double? paraVal = mappingItem.GetParaValue(DMUtil.GetDoubleValue(dataTable, mappingItem.ElementId.Value));
                                if (paraVal.HasValue)
                                {
                                    string newval = paraVal.Value.ToString(TcLogic.CurrentCulture);
                                    try
                                    {
                                        if (soedataitem.SetDisplayValue(nChn, WhichValue.SetValue, newval, TcLogic.CurrentCulture, false))
                                        {
                                            if (lstParaAffected.FirstOrDefault(s => s.Index == soedataitem.Index) == null)
                                            {
                                                lstParaAffected.Add((SoEData)soedataitem.GetTopPara());
                                            }
                                        }
                                        else
                                        {

                                            WriteReport(string.Format("Failed to set '{0}.{1}' with '{2}' of '{3}'.", soedataitem.IDN, soedataitem.GetDisplayPath(TcLogic.CurrentCulture), newval, dspara.Name),
                                                ReportType.Error, null, false);
                                        }
                                    }
                                    catch (Privalix.TcDriveCommon.Exceptions.BaseException bex)
                                    {
                                        WriteReport(string.Format("Failed to set '{0}.{1}' with '{2}' of '{3}': {4}", soedataitem.IDN, soedataitem.GetDisplayPath(TcLogic.CurrentCulture),
                                            newval, dspara.Name, bex.OwnMessage),
                                            ReportType.Error, null, true);
                                    }
                                    catch
                                    {
                                        WriteReport(string.Format("Failed to set '{0}.{1}' with '{2}' of '{3}'.", soedataitem.IDN, soedataitem.GetDisplayPath(TcLogic.CurrentCulture), newval, dspara.Name),
                                            ReportType.Error, null, false);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return lstParaAffected;
        }

        #endregion

        internal List<AsynchronDaldaRelMode> GetAvailableAsynchronControlModes(IDriveTree drvTree, int? nBlock)
        {
            // Returns the same two modes whatever the tree and block are.
            return new List<AsynchronDaldaRelMode>() { AsynchronDaldaRelMode.UFControl, AsynchronDaldaRelMode.DaldaRelWithFeedback };
        }

        internal List<SynchronDaldaRelMode> GetAvailableSynchronControlModes(IDriveTree drvTree)
        {
            List<SynchronDaldaRelMode> availableList = new List<SynchronDaldaRelMode>();
            // DaldaRelWithFeedback is always offered, so the list is never empty, even when the
            // lookup below throws.
            availableList.Add(SynchronDaldaRelMode.DaldaRelWithFeedback);
            try
            {
                List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                // Sensorless is offered only if the P-0-0451 eControlMode enum defines value 4.
                // Any failure leaves just DaldaRelWithFeedback.
                SoEDataItem soeControlMode = LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("P-0-0451"), "eControlMode");
                if (soeControlMode != null && soeControlMode.EnumInfos != null)
                {
                    if (soeControlMode.EnumInfos.FirstOrDefault(e => e.Enum == 4) != null)
                    {
                        availableList.Add(SynchronDaldaRelMode.Sensorless);
                    }
                }
            }
            catch
            {

            }
            return availableList;
        }

        /// <summary>
        /// Reads the block's MotorControlMode parameter; a null nBlock means block 0. A value of 0
        /// reports DaldaRelWithFeedback. Any other value, a missing parameter, a tree that is not
        /// an inverter channel, or an exception gives UFControl.
        /// </summary>
        internal async System.Threading.Tasks.Task<AsynchronDaldaRelMode> GetConfiguredAsynchronDaldaRelMode(IDriveTree drvTree, int? nBlock, WhichValue whichValue)
        {
            try
            {
                if (drvTree is DMInverterChannelType)
                {
                    DMInverterChannelType dmChannel = (DMInverterChannelType)drvTree;
                    List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                    var idnFocMode = GetIndexSubItemPath(drvTree, "MotorControlMode", nBlock ?? 0);
                    SoEDataItem soeFocMode = LookupSoEDataItem(_parameters, idnFocMode.Item1, idnFocMode.Item2);
                    if (soeFocMode != null)
                    {
                        double? dFOCMode = await TryGetDoubleFromPara(dmChannel.ChnId, TcLogic.Startuplist, soeFocMode, whichValue, true);
                        // The cast truncates toward zero, so 0.7 also counts as 0.
                        if (dFOCMode.HasValue && (int)dFOCMode.Value == 0)
                        {
                            return AsynchronDaldaRelMode.DaldaRelWithFeedback;
                        }
                    }
                }
            }
            catch
            {

            }
            return AsynchronDaldaRelMode.UFControl;
        }

        /// <summary>
        /// Non-channel trees, a missing P-0-0451 subitem or an exception all fall through to the
        /// default returned at the end.
        /// </summary>
        internal async System.Threading.Tasks.Task<SynchronDaldaRelMode> GetConfiguredSynchronDaldaRelMode(IDriveTree drvTree, WhichValue whichValue)
        {

            try
            {
                if (drvTree is DMInverterChannelType)
                {
                    DMInverterChannelType dmChannel = (DMInverterChannelType)drvTree;
                    List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                    SoEDataItem soeControlMode = LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("P-0-0451"), "eControlMode");
                    if (soeControlMode != null)
                    {
                        double? dControlMode = await TryGetDoubleFromPara(dmChannel.ChnId, TcLogic.Startuplist, soeControlMode, whichValue, true);
                        // Value 4 matches the enum entry checked in
                        // GetAvailableSynchronControlModes. Everything else reports
                        // DaldaRelWithFeedback.
                        if (dControlMode.HasValue && (int)dControlMode.Value == 4)
                        {
                            return SynchronDaldaRelMode.Sensorless;
                        }
                    }
                }
            }
            catch
            {

            }
            return SynchronDaldaRelMode.DaldaRelWithFeedback;
        }
        #region Motor Brake

        /// <summary>
        /// Builds a DMBrakeType from the drive parameters of block nBlock. Returns null when the
        /// tree is not an inverter channel, the parameter list is empty, there is no startup list
        /// or brake mapping, no brake type is set, or anything throws; exceptions are swallowed.
        /// </summary>
        public async System.Threading.Tasks.Task<DMBrakeType> TryGetChannelMotorBrakeFromDrive(IDriveTree drvTree, int nBlock, List<ParaData> _parameters, WhichValue whichValue)
        {
            try
            {
                if (drvTree is DMInverterChannelType)
                {
                    DMInverterChannelType dmChannel = (DMInverterChannelType)drvTree;
                    int nChn = dmChannel.ChnId;
                    if (_parameters != null && _parameters.Count > 0 &&
                       dmChannel != null)
                    {
                        Startuplist startuplist = TcLogic.Startuplist;
                        if (dmChannel != null && startuplist != null)
                        {
                            MotorBrakeDataSheetMapping dsMapping = GetMotorBrakeDataSheetMapping(dmChannel.ChnId, nBlock);
                            if (dsMapping != null)
                            {
                                // The IDN text is built from the block number; for example, nBlock
                                // 1 gives "P-1-0060". The read is done through its "Type" subitem.
                                int nIDN0060 = SoE.GetIDNfromStr(string.Format("P-{0}-0060", nBlock)); //P-x-0060,type brake 
                                double? dValBrakeType = await TryGetDoubleFromPara(nChn, startuplist, LookupSoEDataItem(_parameters, nIDN0060, "Type"), whichValue, true);

                                // A brake type of 0 or below, or an unreadable value, means no
                                // brake, and null is returned.
                                if (dValBrakeType.HasValue && (int)dValBrakeType.Value > 0)
                                {
                                    // The parameter list may come back empty. In that case a brake
                                    // with no datasheet parameters is still returned.
                                    List<DSParameterType> theDbList = await TryResumeDatabaseParameterFromParas(nChn, startuplist, _parameters, dsMapping.Items, whichValue);
                                    if (theDbList != null)
                                    {
                                        DMBrakeType dmBrake = new DMBrakeType();
                                        dmBrake.DatabaseType = new DSBrakeType();
                                        // Only type 1 is mapped to HoldingBrake. Any other
                                        // positive type keeps the default BrakeType of the new
                                        // DSBrakeType.
                                        if ((int)dValBrakeType.Value == 1)
                                        {
                                            dmBrake.DatabaseType.BrakeType = BrakeTypeType.HoldingBrake;
                                        }
                                        dmBrake.DatabaseParameters = theDbList;
                                        return dmBrake;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {

            }

            return null;
        }
        #endregion

        /// <summary>
        /// Forces the motor brake by writing the first two subitems of P-x-0096 and then
        /// downloading that whole parameter to the channel. Automatic writes 0/0, ForceLock 1/0 and
        /// ForceUnlock 0/1. Returns null when the tree is not an inverter channel, the parameter is
        /// missing or has fewer than two items, the enum value matches none of the three cases, or
        /// either write reports false.
        /// </summary>
        public async System.Threading.Tasks.Task<VerifyResult> ForceMotorBrake(IDriveTree drvTree, int nBlock, MotorBrakeForceControlEnum motorBrakeForceCtrl)
        {
            if (drvTree is DMInverterChannelType)
            {
                int nChn = ((DMInverterChannelType)drvTree).ChnId;
                List<ParaData> _parameters = TcLogic.GetOfflineParameterlist();
                var path = string.Format("P-{0}-0096", nBlock);
                SoEData para0096 = (SoEData)LookupSoEDataItem(_parameters, SoE.GetIDNfromStr(path), null);

                if (para0096 != null && para0096.Items.Count >= 2)
                {
                    // Items[0] takes the lock flag and Items[1] the unlock flag, following the
                    // value pairs chosen below.
                    SoEDataItem para0096ForceLock = (SoEDataItem)para0096.Items[0];
                    SoEDataItem para0096ForceUnock = (SoEDataItem)para0096.Items[1];
                    string value1 = null;
                    string value2 = null;
                    if (motorBrakeForceCtrl == MotorBrakeForceControlEnum.Automatic)
                    {
                        value1 = "0";
                        value2 = "0";
                    }
                    else if (motorBrakeForceCtrl == MotorBrakeForceControlEnum.ForceLock)
                    {
                        value1 = "1";
                        value2 = "0";
                    }
                    else if (motorBrakeForceCtrl == MotorBrakeForceControlEnum.ForceUnlock)
                    {
                        value1 = "0";
                        value2 = "1";
                    }

                    // The writes are short-circuited: if the first SetDisplayValue returns false,
                    // the second is not attempted and nothing is downloaded, although the first
                    // subitem may already hold its new value.
                    if (!string.IsNullOrEmpty(value1) && !string.IsNullOrEmpty(value2) &&
                        para0096ForceLock.SetDisplayValue(nChn, WhichValue.SetValue, value1, TcLogic.CurrentCulture, true) &&
                        para0096ForceUnock.SetDisplayValue(nChn, WhichValue.SetValue, value2, TcLogic.CurrentCulture, true))
                    {
                        // The download sends the whole P-x-0096 parameter, so both subitems go to
                        // the drive together.
                        return await TcLogic.DownloadParameter(para0096,nChn, false, false);
                    }
                }
            }
            return null;
        }
    }
}
