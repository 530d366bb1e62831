/*
 * Reads, writes and resets drive parameters for brake resistor data, the maximum DC link voltage
 * and the digital I/O functions of a drive, working on the offline parameter list and startup list
 * held by TcLogic. Brake resistor data flows from data sheet mapping items through
 * TryResumeDatabaseParameterFromParas, which turns parameter values into named single-value and
 * table entries. TryGetExternalBrakeResistorFromDevice wraps these entries with rebuilt copies of
 * the root drive's calculated SoE init commands. Parameters are uploaded from the device before
 * actual values are read from them. Writes and resets change the in-memory parameter value, then
 * add, update or remove the matching startup list init command, and save the startup list only
 * when a command changed. Digital I/O methods dispatch to per-function helpers by usage type or by
 * runtime type.
 */
using CalreTra.TcBaseData;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveBase.Models;
using Privalix.TcMbxGateway;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CalreTra.TcDriveManagerLib
{
    public partial class AX5000TcHelper : TcDriveHelperBase, ITcDriveHelper
    {
        /// <summary>
        /// reset downloaded external brake resistor data and setting at device
        /// only for chopper module (AX5805-007x)
        /// </summary>
        /// <param name="drvTree"></param>
        /// <returns>error code of the reset</returns>
        public long ResetExternalBrakeResistor(IDriveTree drvTree) {
            // Stays DMNotReady when the node is not a TcDMDrive or the startup list is missing;
            // every other path overwrites it.
            DMErrorCode errCode = DMErrorCode.DMNotReady;
            try {
                if (drvTree is TcDMDrive) {
                    TcDMDrive rootDMDrive = drvTree as TcDMDrive;
                    //only for chopper module
                    if (rootDMDrive.IsChopper) {
                        // Channel 0 is used for every read, write and removal below.
                        int nChn = 0;
                        // Counts init commands removed from the startup list, both by the mapping
                        // loop and by ResetDMCalcSoE; this count alone decides whether the list is
                        // saved and which code is returned.
                        int nRemoveCounts = 0;
                        List<ParaData> _parameters = this.TcLogic.GetOfflineParameterlist();
                        Startuplist startuplist = this.TcLogic.Startuplist;
                        if (startuplist != null) {
                            BrakeResistorDataSheetMapping brMapping = GetBrakeResistorDataSheetMapping();
                            if (brMapping != null && brMapping.Items.Count > 0) {
                                //parameter in data sheet mapping
                                List<int> soeindexlist = new List<int>();
                                // Several mapping items can point at the same parameter index with
                                // different sub-items; collecting distinct indexes first means
                                // each parameter is reset and removed once, e.g. items on indexes
                                // 5, 5 and 7 give the list 5, 7.
                                foreach (var mappingItem in brMapping.Items) {
                                    SoEMappingParaRef soeRef = mappingItem.ParaRef as SoEMappingParaRef;
                                    if (!soeindexlist.Contains(soeRef.Index))
                                        soeindexlist.Add(soeRef.Index);
                                }
                                foreach (int idn in soeindexlist) {
                                    // An index with no parameter in the offline list is skipped.
                                    SoEData soeData = (SoEData)_parameters.FirstOrDefault(p => p.Index == idn);
                                    if (soeData != null) {
                                        //set default value
                                        byte[] defaultValue = soeData.GetStartuplistBinaryArrFromValue(nChn, WhichValue.DefaultValue);
                                        // The default is taken in startup-list binary form and
                                        // written back as the set value, so the in-memory
                                        // parameter matches the state once its init command is
                                        // gone; a parameter with no default keeps both its value
                                        // and its init command.
                                        if (defaultValue != null) {
                                            soeData.SetValueFromStartuplistBinaryArr(nChn, WhichValue.SetValue, defaultValue, this.TcLogic.CurrentCulture);
                                            //remove from startuplist
                                            if (startuplist.RemoveSoEInitCmd(nChn, soeData) != null)
                                                nRemoveCounts += 1;
                                        }
                                    }
                                }
                            }
                            //parameters from DM#.Drive.ExternalBrakeResistor.Calc.SoE
                            if (rootDMDrive.ExternalBrakeResistor != null) {
                                if (rootDMDrive.ExternalBrakeResistor.Calc != null) {
                                    if (rootDMDrive.ExternalBrakeResistor.Calc.SoE != null) {
                                        // ResetDMCalcSoE handles the init commands listed under
                                        // the calculated SoE block and returns how many it
                                        // removed, which is added to the same counter.
                                        var removeResult = this.ResetDMCalcSoE(drvTree, rootDMDrive.ExternalBrakeResistor.Calc.SoE, startuplist, _parameters);
                                        nRemoveCounts += removeResult;
                                    }
                                }
                            }

                            // Saves only if at least one init command was removed; with nothing
                            // removed, a drive that has brake resistor data gets NoChange and one
                            // without it gets NoErrorStartuplistIsEmpty.
                            if (nRemoveCounts > 0) {
                                this.TcLogic.SaveStartuplist(false, false);
                                errCode = DMErrorCode.NoError;
                            }
                            else {
                                if (rootDMDrive.ExternalBrakeResistor != null)
                                    errCode = DMErrorCode.NoChange;
                                else
                                    errCode = DMErrorCode.NoErrorStartuplistIsEmpty;
                            }
                        }
                    }
                    else {
                        // Non-chopper drives get their own error code without any parameter or the
                        // startup list being touched.
                        errCode = DMErrorCode.Device_IsNotChopperModule;
                    }
                }
            } catch(Exception) {
                throw;
            }
            // The enum is cast to int and then widened to the long return type.
            return (int)errCode;
        }

        /// <summary>
        /// Returns the allowed resistance and power range of the external brake resistor from the connected drive
        /// </summary>
        /// <param name="drvTree"></param>
        /// <returns></returns>
        public void GetAllowedExternalBrakeResistorRange(IDriveTree drvTree, out Tuple<double, double> allowedResistanceRange, out Tuple<double, double> allowedPowerRange) {
            // Both outputs start as null and stay null for a non-chopper node, or when their
            // parameter is missing or has neither bound, so callers must check each one
            // separately.
            allowedResistanceRange = null;
            allowedPowerRange = null;
            try {
                TcDMDrive rootDMDrive = drvTree as TcDMDrive;
                //only for chopper module
                if (rootDMDrive is TcDMDrive && rootDMDrive.IsChopper) {
                    int nChn = 0;
                    List<ParaData> _parameters = this.TcLogic.GetOfflineParameterlist();
                    //Resistance             P-0-0207
                    //External brake power   P-0-0208
                    //two parameter
                    for (int i=0; i<2; i++) {
                        // Pass 0 fills the resistance range and pass 1 the maximum power range,
                        // each parameter found through its drive model property name.
                        SoEDataItem soeData = null;
                        if (i == 0) {
                            soeData = (SoEDataItem)this.GetParamterPerDMPropName(drvTree, _parameters, "ExternalBrakeResistor_Resistance", 0);
                        }
                        if (i == 1) {
                            soeData = (SoEDataItem)this.GetParamterPerDMPropName(drvTree, _parameters, "ExternalBrakeResistor_MaxPower", 0);
                        }
                        if (soeData != null) {
                            // Bounds are read in the parameter's unit with the current culture;
                            // either one may be absent.
                            double? min = soeData.TryGetDoubleValueInUnit(nChn, WhichValue.MinValue, TcLogic.CurrentCulture);
                            double? max = soeData.TryGetDoubleValueInUnit(nChn, WhichValue.MaxValue, TcLogic.CurrentCulture);
                            // A missing bound becomes 0 as long as the other exists, e.g. min 10
                            // with no max gives the pair (10, 0), so an upper bound of 0 can mean
                            // the bound was not given.
                            if(min.HasValue || max.HasValue) {
                                if(i == 0) {
                                    allowedResistanceRange =  new Tuple<double, double>((min.HasValue ? min.Value : 0), (max.HasValue ? max.Value : 0));
                                }
                                if(i == 1) {
                                    allowedPowerRange = new Tuple<double, double>((min.HasValue ? min.Value : 0), (max.HasValue ? max.Value : 0));
                                }
                            }
                        }
                    }
                            
                }
            } catch(Exception) {
                throw;
            }
        }

        /// <summary>
        /// use this function only for chopper
        /// get external brake resistor from connected device
        /// </summary>
        /// <param name="drvTree"></param>
        /// <param name="_parameters"></param>
        /// <param name="whichValue"></param>
        /// <returns></returns>
        public async Task<ExternalBrakeResistorType> TryGetExternalBrakeResistorFromDevice(IDriveTree drvTree, List<ParaData> _parameters, WhichValue whichValue) {
            // Any exception is swallowed and null is returned, the same result as a missing
            // parameter list, mode parameter, mapping or startup list, so callers cannot tell a
            // failure from absent data.
            try {
                if (_parameters != null && _parameters.Count > 0 && drvTree is TcDMDrive) {
                    // The calc init commands come from the root drive held by TcLogic, not from
                    // drvTree, which is only type-checked here and passed on to the lookups.
                    TcDMDrive dmDrive = this.TcLogic.RootTcDMDrive;
                    if (dmDrive != null) {
                        int nChn = 0;
                        Startuplist startuplist = this.TcLogic.Startuplist;
                        if (startuplist != null) {

                            BrakeResistorDataSheetMapping brMapping = GetBrakeResistorDataSheetMapping();
                            //External brake resistor mode ExternalBrakeResistorMode    P-0-0043 (address offset = 0x130D)
                            SoEDataItem swdSoeData = (SoEDataItem)this.GetParamterPerDMPropName(drvTree, _parameters, "ExternalBrakeResistorMode", 0);
                            // Without the mode parameter nothing is built and null is returned;
                            // for ActValue the parameter is uploaded from the device first.
                            if (swdSoeData != null) {
                                if (swdSoeData != null) {
                                    if (whichValue == WhichValue.ActValue) {
                                        await this.TcLogic.UploadParameter(swdSoeData, nChn);
                                    }
                                    // Stays null when there is no data sheet mapping, which also
                                    // leads to a null result.
                                    List<BrakeResistanceParameterType> defaultParas = null;
                                    //resume parameter from Data sheet mapping
                                    if (brMapping != null) {
                                        defaultParas = await this.TryResumeDatabaseParameterFromParas(nChn, _parameters, brMapping.Items, whichValue);
                                    }
                                    // A result is returned only when at least one database
                                    // parameter was resumed; the database type is a new empty
                                    // object and only the parameter list carries values.
                                    if (defaultParas != null && defaultParas.Count > 0) {
                                        ExternalBrakeResistorType extBr = new ExternalBrakeResistorType() {
                                            DatabaseType = new BrakeResistanceType(),
                                            DatabaseParameters = defaultParas
                                        };
                                        //resume DM.Drive.ExternalBrakeResistor.Calc
                                        if (dmDrive.ExternalBrakeResistor != null && dmDrive.ExternalBrakeResistor.Calc != null && dmDrive.ExternalBrakeResistor.Calc.SoE != null) {
                                            // Each init command of the root drive's calc block is
                                            // rebuilt from the parameter with the same IDN,
                                            // keeping its sub-item paths; commands whose IDN is
                                            // not in the parameter list, or for which
                                            // NewDMSoEInitCmd returns null, are left out.
                                            extBr.Calc = new DMCalc() { SoE = new DMCalcSoE() };
                                            foreach (DMEtherCATSlaveMailboxSoEInitCmd calcInitCmd in dmDrive.ExternalBrakeResistor.Calc.SoE.InitCmds) {
                                                SoEData soeData = (SoEData)this.LookupSoEDataItem(_parameters, calcInitCmd.IDN, null);
                                                if (soeData != null) {
                                                    // For ActValue each referenced parameter is uploaded
                                                    // before NewDMSoEInitCmd reads the value chosen by
                                                    // whichValue.
                                                    if (soeData != null && whichValue == WhichValue.ActValue) {
                                                        await this.TcLogic.UploadParameter(soeData, nChn);
                                                    }
                                                    DMEtherCATSlaveMailboxSoEInitCmd newdminitcmd = this.NewDMSoEInitCmd(drvTree, startuplist, soeData, whichValue, calcInitCmd.SubItemPathList);
                                                    if (newdminitcmd != null) {
                                                        extBr.Calc.SoE.InitCmds.Add(newdminitcmd);
                                                    }
                                                }
                                            }
                                        }
                                        return extBr;
                                    }
                                }
                            }
                        }
                    }
                }
            } catch (Exception) {

            }
            return null;
        }

        /// <summary>
        /// Builds the data sheet parameter list in three passes: single values from mapping items
        /// without table coordinates, tables from items with both TableId and ElementId, and, when
        /// a non-zero nominal power was found, an overload table derived from energy sub-items of
        /// P-0-0208. Returns null when TcLogic, the parameter list or the mapping list is null;
        /// otherwise it returns a list that may be empty.
        /// </summary>
        private async Task<List<BrakeResistanceParameterType>> TryResumeDatabaseParameterFromParas(int nChn, List<ParaData> _parameters, List<DataSheetMappingItem<BrakeResistanceDataNameType>> dsMappingItemlist, WhichValue whichValue) {
            if (this.TcLogic != null && _parameters != null && dsMappingItemlist != null) {
                // Nominal power taken from the single-value pass; it gates and scales the overload
                // table at the end.
                double? dPn = null;
                Startuplist startuplist = this.TcLogic.Startuplist;
                List<BrakeResistanceParameterType> dsParameterTypeList = new List<BrakeResistanceParameterType>();
                // Indexes already met in this call; the first mapping item that reaches an index
                // passes true as the last argument of TryGetDoubleFromPara or TryGetTextFromPara,
                // and later items on the same index pass false.
                List<int> soeindexlist = new List<int>();
                foreach (var mappingItem in dsMappingItemlist) {
                    SoEMappingParaRef soeRef = mappingItem.ParaRef as SoEMappingParaRef;
                    SoEDataItem soeDataItem = this.LookupSoEDataItem(_parameters, soeRef.Index, soeRef.SubItemPath);
                    if (soeDataItem != null) {
                        // The index is recorded here only for single-value items, while table
                        // items record theirs in the table pass.
                        bool bUploaded = !soeindexlist.Contains(soeDataItem.Index);
                        if (bUploaded && mappingItem.TableId == null && mappingItem.ElementId == null) {
                            soeindexlist.Add(soeDataItem.Index);
                        }
                        //for single value table
                        if (mappingItem.TableId == null && mappingItem.ElementId == null) {
                            // Entries are keyed by data name, and once a name has been added,
                            // later items with that name are ignored; a name whose value came out
                            // empty is not added, so a later item with the same name can still
                            // fill it.
                            var dspara = dsParameterTypeList.FirstOrDefault(d => d.Name == mappingItem.DataName);
                            if (dspara == null) {
                                dspara = new BrakeResistanceParameterType();
                                dspara.Name = mappingItem.DataName;
                                dspara.Data = new DataType();
                                // Any non-string parameter is stored as a real32 number; the
                                // mapping item converts the value into its database form, which is
                                // written with the invariant culture, e.g. 2.5 becomes "2.5" and
                                // never "2,5".
                                if (soeDataItem.ValueType != typeof(string)) {
                                    dspara.Data.type = DataTypeType.real32;
                                    double? dvalue = await this.TryGetDoubleFromPara(nChn, startuplist, soeDataItem, whichValue, bUploaded);
                                    if (dvalue != null) {
                                        double? dbvalue = mappingItem.GetDataBaseValue(dvalue.Value);
                                        if (dbvalue != null) {
                                            dspara.Data.Value = dbvalue.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                                            // Only the nominal power entry gets an explicit SI
                                            // unit fraction, and its database value is kept in dPn
                                            // for the overload table.
                                            if(dspara.Name == BrakeResistanceDataNameType.NominalPower) {
                                                dPn = dbvalue.Value;
                                                UnitFraction u = BrakeResistanceModel.GetDefaultParameterUnit(mappingItem.DataName);
                                                dspara.Data.unitSiNumerator = u.Numerator;
                                                dspara.Data.unitSiDenominator = u.Denominator;
                                            }
                                        }
                                    }
                                }
                                else {
                                    dspara.Data.type = DataTypeType.visibleString;
                                    dspara.Data.Value = await this.TryGetTextFromPara(nChn, startuplist, soeDataItem, whichValue, bUploaded);
                                }
                                // Entries with no value, because the read or the conversion
                                // failed, are dropped.
                                if (!string.IsNullOrEmpty(dspara.Data.Value)) {
                                    dsParameterTypeList.Add(dspara);
                                }
                            }
                        }
                    }
                }
                //for table item
                Dictionary<BrakeResistanceDataNameType, List<DataSheetMappingItem<BrakeResistanceDataNameType>>> dsMappingCalcRef = new Dictionary<BrakeResistanceDataNameType, List<DataSheetMappingItem<BrakeResistanceDataNameType>>>();
                // Groups table items by data name; items missing either coordinate take no part in
                // the table pass.
                foreach (var mappingItem in dsMappingItemlist) {
                    if (mappingItem.TableId != null && mappingItem.ElementId != null) {
                        List<DataSheetMappingItem<BrakeResistanceDataNameType>> mappingCalcs = null;
                        if (!dsMappingCalcRef.TryGetValue(mappingItem.DataName, out mappingCalcs)) {
                            mappingCalcs = new List<DataSheetMappingItem<BrakeResistanceDataNameType>>();
                            dsMappingCalcRef.Add(mappingItem.DataName, mappingCalcs);
                        }
                        mappingCalcs.Add(mappingItem);
                    }
                }
                foreach (var pair in dsMappingCalcRef) {
                    var dspara = dsParameterTypeList.FirstOrDefault(d => d.Name == pair.Key);
                    // A name already filled as a single value is not rebuilt as a table.
                    if (dspara == null) {
                        //calc table dimension
                        List<DataSheetMappingItem<BrakeResistanceDataNameType>> mappingItemList = pair.Value;
                        // Dimensions come from the largest coordinates, which are zero-based:
                        // items in tables 0 and 1 with elements up to 4 give 2 tables of 5 strings
                        // each, and positions with no mapping item stay null.
                        int maxTableId = 0;
                        int maxElementId = 0;
                        foreach (DataSheetMappingItem<BrakeResistanceDataNameType> it in mappingItemList) {
                            maxTableId = Math.Max((int)it.TableId, maxTableId);
                            maxElementId = Math.Max((int)it.ElementId, maxElementId);
                        }
                        int nTableCount = maxTableId + 1;
                        int nElementCount = maxElementId + 1;
                        //make paraobject dspara
                        dspara = new BrakeResistanceParameterType();
                        dspara.Name = pair.Key;
                        dspara.DataTable = new DataTableType[nTableCount];
                        for (int i = 0; i < nTableCount; i++) {
                            dspara.DataTable[i] = new DataTableType();
                            DataTableType table = dspara.DataTable[i];
                            table.type = DataTypeType.visibleString1;
                            table.item = new string[nElementCount];
                        }

                        // Counts cells actually written; a table in which every read or conversion
                        // failed is not added.
                        int nSetCount = 0;
                        foreach (var mappingItem in mappingItemList) {
                            SoEMappingParaRef soeRef = mappingItem.ParaRef as SoEMappingParaRef;
                            SoEDataItem soeDataItem = this.LookupSoEDataItem(_parameters, soeRef.Index, soeRef.SubItemPath);
                            if (soeDataItem != null) {
                                // Table items share the seen-index list with the single-value
                                // pass, so an index already read there passes false here.
                                bool bUploaded = !soeindexlist.Contains(soeDataItem.Index);
                                if (bUploaded) {
                                    soeindexlist.Add(soeDataItem.Index);
                                }
                                // The coordinates index straight into the arrays sized from their
                                // maximum above, so they always fit.
                                DataTableType dataTable = dspara.DataTable[(int)mappingItem.TableId];
                                double? dvalue = await this.TryGetDoubleFromPara(nChn, startuplist, soeDataItem, whichValue, bUploaded);
                                if (dvalue != null) {
                                    double? doDataBaseValue = mappingItem.GetDataBaseValue(dvalue.Value);
                                    if (doDataBaseValue != null) {
                                        dataTable.item[(int)mappingItem.ElementId] = doDataBaseValue.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                                        nSetCount += 1;
                                    }
                                }
                            }
                        }
                        if (nSetCount > 0) {
                            dsParameterTypeList.Add(dspara);
                        }
                    }
                }
                // The overload table is built only when a nominal power was found and is not zero,
                // which also keeps the division below from dividing by zero.
                if (dPn != null && Math.Abs((double)dPn) > double.Epsilon) {
                    int idn_P0208_ExternalBrakeEnergy = SoE.GetIDNfromStr("P-0-0208");
                    SoEData soeDataExtBr = (SoEData)this.LookupSoEDataItem(_parameters, idn_P0208_ExternalBrakeEnergy, null);
                    if (soeDataExtBr != null) {
                        if (whichValue == WhichValue.ActValue) {
                            await this.TcLogic.UploadParameter(soeDataExtBr, nChn);
                        }
                        // Five duty fractions; each one selects an energy sub-item of P-0-0208 by
                        // name.
                        double[] dPercents = { 0.4, 0.2, 0.1, 0.01, 0.001 };
                        double[] dOverloads = new double[5];
                        int nSetCount = 0;
                        for(int i=0; i<dPercents.Length; i++) {
                            string name;
                            // The first four names use the fraction times 100 as a whole number,
                            // e.g. 0.4 gives lMaxEnergyBy_40ED_J and 0.01 gives
                            // lMaxEnergyBy_1ED_J; 0.001 would truncate to 0, so the last one has a
                            // fixed name.
                            if (i != dPercents.Length - 1)
                                name = $"lMaxEnergyBy_{ (int)(dPercents[i] * 100) }ED_J";
                            else {
                                name = "lMaxEnergyBy_0ED1_J";
                            }
                            SoEDataItem subbeItem = soeDataExtBr.LookupSubItem(name);
                            if(subbeItem != null) {
                                // Sub-items are read with false as the last argument, after any
                                // upload of the whole parameter above.
                                double? maxEnergy = await this.TryGetDoubleFromPara(nChn, startuplist, subbeItem, whichValue, false);
                                if(maxEnergy != null) {
                                    // Ratio of maximum energy to nominal power times the fraction
                                    // times 100, rounded to two decimals: with dPn 100 and
                                    // fraction 0.4 the divisor is 4000, so an energy of 12000
                                    // gives 3.
                                    dOverloads[i] = Math.Round((double)maxEnergy/(((double)dPn) * dPercents[i] * 100),2);
                                    nSetCount += 1;
                                }
                            }
                        }
                        // The table is added only if all five sub-items gave a value, so every
                        // slot of dOverloads has been filled.
                        if(nSetCount == dPercents.Length) {
                            BrakeResistanceParameterType brPara = new BrakeResistanceParameterType();
                            brPara.Name = BrakeResistanceDataNameType.MaxDCLinkVoltage;
                            // Two rows of five, stored under the data name MaxDCLinkVoltage: row 0
                            // holds the fractions and row 1 the matching ratios, both written with
                            // the invariant culture.
                            brPara.DataTable = new DataTableType[2];
                            for(int i=0; i<2; i++) {
                                brPara.DataTable[i] = new DataTableType();
                                DataTableType table = brPara.DataTable[i];
                                table.type = DataTypeType.visibleString1;
                                table.item = new string[nSetCount];
                                for (int j = 0; j<nSetCount; j++) {
                                    if (i == 0)
                                    {
                                        table.item[j] = dPercents[j].ToString(System.Globalization.CultureInfo.InvariantCulture);
                                    }
                                    else if (i == 1)
                                    {
                                        table.item[j] = dOverloads[j].ToString(System.Globalization.CultureInfo.InvariantCulture);
                                    }
                                        
                                }
                            }
                            dsParameterTypeList.Add(brPara);
                        }
                    }
                }
                return dsParameterTypeList;
            }
            return null;
        }

        /// <summary>
        /// while Motor type selection = "Kombi VM" motor; Max DC link voltage will be updated by lookingup table
        /// </summary>
        /// <param name="drvTree"></param>
        /// <returns></returns>
        public double? GetMaxDcLinkVoltage(IDriveTree drvTree) {
            // Channel 0 unless the node is an inverter channel.
            int nChn = 0;
            double? ret = null;
            var _parameters = this.TcLogic.GetOfflineParameterlist();
            SoEDataItem soeDataItem = (SoEDataItem)this.GetParamterPerDMPropName(drvTree, _parameters, "MaxDcLinkVoltage", 0);
            if (soeDataItem != null) {
                // For an inverter channel the set value is returned only when the configured motor
                // type's set value differs from its default; both display strings are produced
                // with the same arguments, so only the value decides, and with the default motor
                // type the result is null.
                if (drvTree is DMInverterChannelType) {
                    nChn = (drvTree as DMInverterChannelType).ChnId;
                    SoEDataItem motorTypeSelSoeItem = (SoEDataItem)this.GetParamterPerDMPropName(drvTree, _parameters, "ConfiguredMotorType", 0);
                    if (motorTypeSelSoeItem != null) {
                        if (motorTypeSelSoeItem.GetDisplayValue(nChn, WhichValue.SetValue, 0x409, false) != motorTypeSelSoeItem.GetDisplayValue(nChn, WhichValue.DefaultValue, 0x409, false)) {
                            ret = soeDataItem.TryGetDoubleValueInUnit(nChn, WhichValue.SetValue, this.TcLogic.CurrentCulture);
                        }
                    }
                }
                else {
                    // Any other node returns the set value on channel 0 without the motor type
                    // check.
                    ret = soeDataItem.TryGetDoubleValueInUnit(nChn, WhichValue.SetValue, this.TcLogic.CurrentCulture);
                }
            }
            // Null also when the MaxDcLinkVoltage parameter cannot be found.
            return ret;
        }

        /// <summary>
        /// min and max limit of the max DC link voltage parameter
        /// </summary>
        /// <param name="drvTree"></param>
        /// <param name="whichValue"></param>
        /// <returns></returns>
        public async Task<double?> GetMaxDcLinkVoltageLimit(IDriveTree drvTree, WhichValue whichValue) {
            double? ret = null;
            // Only the two bounds are accepted; any other WhichValue throws before any parameter
            // is touched.
            if (whichValue == WhichValue.MinValue || whichValue == WhichValue.MaxValue) {
                int nChn = 0;
                if (drvTree is DMInverterChannelType) {
                    nChn = (drvTree as DMInverterChannelType).ChnId;
                }
                var _parameters = this.TcLogic.GetOfflineParameterlist();
                //while Motor type selection = "Kombi VM" motor; Max DC link voltage will be updated by lookingup table
                SoEDataItem soeDataItem = (SoEDataItem)this.GetParamterPerDMPropName(drvTree, _parameters, "MaxDcLinkVoltage", 0);
                if (soeDataItem != null) {
                   // Reads the bound through TryGetDoubleFromPara with true as the last argument,
                   // as for the first read of an index.
                   ret = await this.TryGetDoubleFromPara(nChn, this.TcLogic.Startuplist, soeDataItem, whichValue, true);
                }
            }
            else {
                throw new InvalidOperationException($"{whichValue} is not argument for the function GetMaxDcLinkVoltageLimit(WhichValue whichValue).");
            }
            return ret;
        }

        /// <summary>
        /// Set max voltage allowed value
        /// </summary>
        /// <param name="drvTree"></param>
        /// <param name="dMaxDcLinkVoltage"></param>
        /// <returns></returns>
        public bool SetMaxDcLinkVoltage(IDriveTree drvTree, double dMaxDcLinkVoltage) {
            int nChn = 0;
            // Only inverter channels supply a channel number and a disabled flag; other nodes use
            // channel 0 and count as not disabled.
            bool bChnDisabled = false;
            if(drvTree is DMInverterChannelType) {
                nChn = (drvTree as DMInverterChannelType).ChnId;
                bChnDisabled = (drvTree as DMInverterChannelType).IsChnDisabled;
            }
            var _parameters = this.TcLogic.GetOfflineParameterlist();
            //while Motor type selection = "Kombi VM" motor; Max DC link voltage will be updated by lookingup table
            SoEDataItem soeDataItem = (SoEDataItem)this.GetParamterPerDMPropName(drvTree, _parameters, "MaxDcLinkVoltage", 0);
            // A read-only parameter is left untouched and false is returned.
            if (soeDataItem != null && !soeDataItem.IsReadOnly(nChn)) {
                // The value is formatted and parsed back with the same current culture, so the
                // decimal separator round-trips, e.g. 48.5 becomes "48,5" under a comma culture
                // and is parsed back as 48.5.
                string sMaxV = dMaxDcLinkVoltage.ToString(this.TcLogic.CurrentCulture);
                if (soeDataItem.SetDisplayValue(nChn, WhichValue.SetValue, sMaxV, this.TcLogic.CurrentCulture, true)) {
                    if (this.TcLogic.Startuplist != null) {
                        //if value is dirty, store the value to startuplist
                        Tuple<EthernCATSlaveMailboxSoEInitCmd, Startuplist.EnsureInitCmdRet> soeInitCmdTuple = this.TcLogic.Startuplist.EnsureSoEInitCmd(nChn, (SoEData)soeDataItem.GetTopPara(), bChnDisabled);
                        if (soeInitCmdTuple.Item2 == Startuplist.EnsureInitCmdRet.CreateNew || soeInitCmdTuple.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted) {
                            this.TcLogic.SaveStartuplist(false, false);
                            return true;
                        }
                    }
                }
            }
            // False also covers a value that was accepted in memory but not written to the startup
            // list, because the list is missing or the init command was neither created nor
            // updated.
            return false;
        }
        
        /// <summary>
        /// get online dc link voltage from DevReg.xml AxisModule_DcLinkVoltage_Online and Index=0x3087
        /// </summary>
        /// <param name="drvTree"></param>
        /// <returns>Dc link voltage V</returns>
        public async Task<double?> GetAxisModuleOnlineDcLinkVoltage(IDriveTree drvTree) {
            // Channel 0 unless an inverter channel is passed.
            int nChn = 0;
            if (drvTree is DMInverterChannelType) {
                nChn = (drvTree as DMInverterChannelType).ChnId;
            }
            var _parameters = this.TcLogic.GetOfflineParameterlist();
            //Upload AxisModule_DcLinkVoltage_Online and Index=0x3087
            SoEDataItem soeDataItem = (SoEDataItem)this.GetParamterPerDMPropName(drvTree, _parameters, "AxisModule_DcLinkVoltage_Online", 0);
            if (soeDataItem != null) {
                // The parameter is uploaded first, so the ActValue read afterwards comes from the
                // device; null when the parameter is not found or its value can't be read as a
                // number.
                await this.TcLogic.UploadParameter(soeDataItem, nChn);
                return soeDataItem.TryGetDoubleValueInUnit(nChn, WhichValue.ActValue, this.TcLogic.CurrentCulture);
            }
            return null;
        }

        /// <summary>
        /// Refreshes all four digital I/O function groups from one offline parameter list, awaited
        /// one after another in a fixed order; a null node does nothing.
        /// </summary>
        public async Task UpdateDigitalIOFunctionsFromPara(IDriveTree drvTree) {
            if (drvTree != null) {
                var _parameters = this.TcLogic.GetOfflineParameterlist();
                await this.UpdateHardwareEnableFunctionFromPara(drvTree, _parameters);
                await this.UpdateProbeUnitFromPara(drvTree, _parameters);
                await this.UpdateLimitSwitchFromPara(drvTree, _parameters);
                await this.UpdateDiagnosticOutputFromPara(drvTree, _parameters);
            }
        }

        /// <summary>
        /// Refreshes only the group that matches the usage type; both probe unit kinds share one
        /// update and the three limit switch kinds share another, while any other usage type does
        /// nothing.
        /// </summary>
        public async Task UpdateDigitalIOFunctionsFromPara(IDriveTree drvTree, DigitalIOUsageType digitalIOUsageType) //Added AX5000-1658
        {
            if (drvTree != null)
            {
                var _parameters = this.TcLogic.GetOfflineParameterlist();

                if (digitalIOUsageType == DigitalIOUsageType.HardwareEnable)
                {
                    await this.UpdateHardwareEnableFunctionFromPara(drvTree, _parameters);
                }
                if(digitalIOUsageType == DigitalIOUsageType.ProbeUnit || 
                   digitalIOUsageType == DigitalIOUsageType.ProbeUnit1)
                {
                    await this.UpdateProbeUnitFromPara(drvTree, _parameters);
                }
                if(digitalIOUsageType == DigitalIOUsageType.LimitSwitch ||
                   digitalIOUsageType == DigitalIOUsageType.NegativeLimitSwitch || //Added AX5000-1660
                   digitalIOUsageType == DigitalIOUsageType.PostiveLimitSwitch)    //Added AX5000-1660
                 {
                    await this.UpdateLimitSwitchFromPara(drvTree, _parameters);
                }
                if(digitalIOUsageType == DigitalIOUsageType.DiagnosticOutput)
                {
                    await this.UpdateDiagnosticOutputFromPara(drvTree, _parameters);
                }
            }
        }

        /// <summary>
        /// Returns an empty list for a null node or for any node that is not an inverter channel.
        /// </summary>
        public async Task<List<IDigtalIOFunction>> GetOnlineDigitalIOFunctionsFromPara(IDriveTree drvTree) {
            List<IDigtalIOFunction> onlineDigitalIOFunctions = new List<IDigtalIOFunction>();
            if (drvTree != null) {
                if(drvTree is DMInverterChannelType) {
                    var _parameters = this.TcLogic.GetOfflineParameterlist();
                    var dmDrive = drvTree as DMInverterChannelType;
                    int nChn = dmDrive.ChnId;
                    // Every function is read as its actual value on the node's channel.
                    WhichValue wv = WhichValue.ActValue;
                    //HardwareEnable always exist 
                    {
                        HardwareEnableType hardwareEnableTypeFunc = await this.GetHardwareEnableFunctionFromPara(drvTree, _parameters, nChn, wv);
                        if (hardwareEnableTypeFunc != null) {
                            onlineDigitalIOFunctions.Add(hardwareEnableTypeFunc);
                        }
                    }
                    //ProbeUnitFunction always exist
                    {
                        // Only probe unit 0 is read.
                        int proboeUnitId = 0;
                        ProbeUnitType probeUnitTypeFunc = await this.GetProbeUnitFunctionFromPara(drvTree, _parameters, nChn, proboeUnitId, wv);
                        if (probeUnitTypeFunc != null) {
                                onlineDigitalIOFunctions.Add(probeUnitTypeFunc);
                            }
                    }
                    //Limit-switch Function0 & Function1
                    for (int i=0; i<2; i++) {
                        // Pass 0 reads the positive limit switch and pass 1 the negative one, so
                        // the list order is hardware enable, probe unit, positive, negative and
                        // diagnostic output, leaving out any that came back null.
                        PositionLimitSwitchTypeDirection dir = PositionLimitSwitchTypeDirection.Positive;
                        if(i == 1)
                            dir = PositionLimitSwitchTypeDirection.Negative;
                        PositionLimitSwitchType lpFunc = await this.GetLimitSwitchFromPara(drvTree, _parameters, nChn, dir, i, wv);
                        if (lpFunc != null) {
                            onlineDigitalIOFunctions.Add(lpFunc);
                        }
                    }
                    //DiagnosticOutput
                    {
                        DiagnosticOutputType diagFunc = await this.GetDiagnosticOutputFromPara(drvTree, _parameters, nChn, wv);
                        if (diagFunc != null) {
                            onlineDigitalIOFunctions.Add(diagFunc);
                        }
                    }
                }
            }
            return onlineDigitalIOFunctions;
        }

        /// <summary>
        /// online Digital Inputs status; "1" high, "0"low
        /// </summary>
        /// <param name="drvTree"></param>
        /// <returns></returns>
        public async Task<Dictionary<int, int>> GetOnlineDigitalIOStateFromPara(IDriveTree drvTree)
        {
            // Maps input number to state; inputs whose sub-item is missing or whose value is not
            // numeric are absent, so the dictionary can hold fewer than eight keys.
            Dictionary<int, int> onlineDigitalIOStateDic = new Dictionary<int, int>();
            if (drvTree != null)
            {
                if (drvTree is DMInverterChannelType)
                {
                    var _parameters = this.TcLogic.GetOfflineParameterlist();
                    var dmDrive = drvTree as DMInverterChannelType;
                    int nChn = dmDrive.ChnId;
                    // The inputs are read from parameter P-0-0801, which is uploaded once for the
                    // channel before its eight sub-items are read.
                    int nIndex = SoE.GetIDNfromStr("P-0-0801");
                    SoEData soeData = (SoEData)_parameters.FirstOrDefault(p => ((SoEData)p).Index == nIndex);
                    if (soeData != null)
                    {
                        await this.TcLogic.UploadParameter(soeData, nChn);
                        for (int i = 0; i < 8; i++)
                        {
                            // Sub-items are named DigIn_0 to DigIn_7, and that number is the
                            // dictionary key.
                            string sSoeSubItem = string.Format("DigIn_{0}", i);
                            SoEDataItem soeSubItem = soeData.LookupSubItem(sSoeSubItem);
                            if (soeSubItem != null)
                            {
                                double? dValue = soeSubItem.TryGetDoubleValueInUnit(nChn, WhichValue.ActValue, TcLogic.CurrentCulture);
                                if (dValue.HasValue)
                                {
                                    // The value is truncated to int, so a high input gives 1 and a
                                    // low input gives 0.
                                    onlineDigitalIOStateDic.Add(i, (int)dValue.Value);
                                }
                            }
                        }
                    }
                }
            }
            return onlineDigitalIOStateDic;
        }

        /// <summary>
        /// Dispatches on the runtime type of the function and returns the result of the first
        /// matching setter; returns null for a null node or for a function type that none of the
        /// four checks match.
        /// </summary>
        public VerifyResult TrySetDigitalIOFunction(IDriveTree drvTree, IDigtalIOFunction digFunc) {
            if (drvTree != null) {
                var _parameters = this.TcLogic.GetOfflineParameterlist();
                if (digFunc is PositionLimitSwitchType) {
                    return this.TrySetLimitSwitchParameter(drvTree, _parameters, digFunc as PositionLimitSwitchType);
                }
                if(digFunc is ProbeUnitType) {
                    return this.TrySetProbeUnitParameter(drvTree, _parameters, digFunc as ProbeUnitType);
                }
                if (digFunc is HardwareEnableType) {
                    return this.TrySetHardwareEnableParameter(drvTree, _parameters, digFunc as HardwareEnableType);
                }
                if (digFunc is DiagnosticOutputType) {
                    return this.TrySetDiagnosticOutputParameter(drvTree, _parameters, digFunc as DiagnosticOutputType);
                }
            }
            return null;
        }
    }
}
