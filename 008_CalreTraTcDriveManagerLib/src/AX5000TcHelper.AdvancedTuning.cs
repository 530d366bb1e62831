/*
 * Reads and writes drive parameters for advanced tuning, autotuning and field weakening of an
 * AX5000 channel, as one part of AX5000TcHelper. The Bode plot is gathered by building a command
 * model around the advanced tuning access parameter. Then, for each parameter set in its enum, the
 * set is downloaded, the command is executed and the result is uploaded, and the segments are
 * joined into one frequency response. Tuning inputs are uploaded from the drive and converted to
 * SI units, and tuning results are converted back to display units. Field weakening state is
 * mirrored between the offline parameter list and the block's FWSetting, and writes go through the
 * startup list, which is saved when an entry changes.
 */
using CalreTra.TcBaseData;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveManagerLib.Culture;
using CalreTra.TcDriveManagerLib.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Interface for AX5000 specific task.
    /// </summary>
    public partial class AX5000TcHelper : TcDriveHelperBase, ITcDriveHelper
    {
        /// <summary>
        /// Finds the command mode value.
        /// The commands are sent via commandMode
        /// Returns Null if no commandMode can be found.
        /// </summary>
        /// <param name="drvTree"></param>
        /// <param name="command"></param>
        /// <returns></returns>
        internal string GetAdvancedTuningCommandMode(IDriveTree drvTree, DMCommandModel command)
        {
            // The tree must be an inverter channel with a first block. Any other tree, a null
            // command or a null configuration list reaches the null return at the end.
            DMInverterChannelType drive = drvTree as DMInverterChannelType;
            if (drvTree != null && drive != null && drive.Block != null && drive.Block[0] != null)
            {
                // The channel id selects which channel's set value is formatted into the returned
                // text.
                int nChn = drive.ChnId;

                // find the command mode for Analysis Advanced tuning
                if (command != null && command.ConfigParaList != null)
                {
                    // The name match ignores case, so "eCommandMode" and "ECOMMANDMODE" both
                    // qualify. Entries with a null name are skipped, and when several match, the
                    // first one in list order is used.
                    if (command.ConfigParaList.Exists(p => p.Name != null && p.Name.ToLower().Equals("ecommandmode")))
                    {
                        ParaData d = command.ConfigParaList.First(p => p.Name != null && p.Name.ToLower().Equals("ecommandmode"));
                        // Only an SoEDataItem with enum entries is accepted, because the returned
                        // text is the enum's display text for the current set value. A plain
                        // numeric item or any other ParaData yields null.
                        if (d != null && d is SoEDataItem)
                        {
                            SoEDataItem soeDataItem = d as SoEDataItem;
                            if (soeDataItem.EnumInfos != null && soeDataItem.EnumInfos.Count > 0)
                            {
                                // Formatting uses the fixed culture identifier 1033 rather than
                                // TcLogic.CurrentCulture, so the returned text does not change
                                // with the UI culture.
                                return soeDataItem.GetDisplayValue(nChn, WhichValue.SetValue, 1033, false);
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Reports whether two parameters carry the same unit on channel nChn. The unit texts are
        /// compared with all whitespace removed and case ignored, so "Hz / rev" and "hz/rev" match.
        /// Returns false when either parameter is not an SoEDataItem or either unit is null or
        /// empty, so two unitless items never count as equal.
        /// </summary>
        private bool HasSameUnit(int nChn, ParaData paraDataA, ParaData paraDataB)
        {
            if (paraDataA is SoEDataItem && paraDataB is SoEDataItem)
            {
                SoEDataItem soeDataItemA = (SoEDataItem)paraDataA;
                SoEDataItem soeDataItemB = (SoEDataItem)paraDataB;

                string sUnitA = soeDataItemA.GetChnUnit(nChn);
                string sUnitB = soeDataItemB.GetChnUnit(nChn);
                if (!string.IsNullOrEmpty(sUnitA) && !string.IsNullOrEmpty(sUnitB))
                {
                    string _sUnitA = new string(sUnitA.Where(c => !Char.IsWhiteSpace(c)).ToArray());
                    string _sUnitB = new string(sUnitB.Where(c => !Char.IsWhiteSpace(c)).ToArray());
                    return String.Compare(_sUnitA, _sUnitB, ignoreCase: true) == 0;
                }
            }

            return false;
        }

        /// <summary>
        /// Hz compare hz, hz compare hz/rev
        /// </summary>
        /// <param name="nChn"></param>
        /// <param name="paraDataA"></param>
        /// <param name="paraDataB"></param>
        /// <returns></returns>
        private bool ContainSameUnit(int nChn, ParaData paraDataA, ParaData paraDataB)
        {
            // Both parameters must be SoEDataItems with non-empty units on the channel; otherwise
            // the result is false, as in HasSameUnit.
            if (paraDataA is SoEDataItem && paraDataB is SoEDataItem)
            {
                SoEDataItem soeDataItemA = (SoEDataItem)paraDataA;
                SoEDataItem soeDataItemB = (SoEDataItem)paraDataB;

                string sUnitA = soeDataItemA.GetChnUnit(nChn);
                string sUnitB = soeDataItemB.GetChnUnit(nChn);
                if (!string.IsNullOrEmpty(sUnitA) && !string.IsNullOrEmpty(sUnitB))
                {
                    string _sUnitA = new string(sUnitA.Where(c => !Char.IsWhiteSpace(c)).ToArray());
                    string _sUnitB = new string(sUnitB.Where(c => !Char.IsWhiteSpace(c)).ToArray());
                    // The shorter whitespace-free unit must occur inside the longer one, so "Hz"
                    // matches "Hz/rev". string.Contains compares ordinally, so unlike HasSameUnit
                    // this test is case-sensitive: "hz" does not match "Hz". With equal lengths it
                    // reduces to an exact match.
                    if (_sUnitA.Length <= _sUnitB.Length)
                        return _sUnitB.Contains(_sUnitA);
                    else
                        return _sUnitA.Contains(_sUnitB);
                }
            }

            return false;
        }

        /// <summary>
        /// Read Bode Plot parameters from drive
        /// </summary>
        /// <returns></returns>
        private DMCommandModel GetAdvancedTuningBodePlotCommandModel(IDriveTree drvTree, List<ParaData> _parameters)
        {
            // A null tree, a null list or an access parameter missing from _parameters all give a
            // null command model. The access parameter is found by comparing each Index with the
            // IDN parsed from IDN_AnalysisAdvancedtuningAccess.
            if (drvTree != null && _parameters != null)
            {
                // Analysis Advanced tuning Response + Result
                SoEData soeDataAdvancedTuningAccess = (SoEData)_parameters.FirstOrDefault(p => p.Index == SoE.GetIDNfromStr(IDN_AnalysisAdvancedtuningAccess));
              
                if (soeDataAdvancedTuningAccess != null)
                {   
                    // define the command model for AdvancedTuning BodePlot
                    DMCommandModel cmd = new DMCommandModel()
                    {
                        CommandPara = soeDataAdvancedTuningAccess,
                        CommandStatusPara = soeDataAdvancedTuningAccess,
                        ActionName = string.Format("{0}: {1}", soeDataAdvancedTuningAccess.IDN, "Analysis Advanced tuning access (pc)")
                    };

                    // The same access parameter serves as both command and status parameter. Its
                    // related IDNs become the configuration list in their listed order. IDNs not
                    // present in _parameters are skipped without error, so the list can be shorter
                    // than RelatedIdns or even empty.
                    if (soeDataAdvancedTuningAccess.RelatedIdns != null && soeDataAdvancedTuningAccess.RelatedIdns.Count > 0)
                    {
                        // ConfigParaList is created only here. With no related IDNs it stays null,
                        // which GetAdvancedTuningBodePlot handles with a null-conditional lookup.
                        cmd.ConfigParaList = new List<ParaData>();

                        foreach (int nIndex in soeDataAdvancedTuningAccess.RelatedIdns)
                        {
                            // If _parameters holds duplicates of an index, the first one in list
                            // order is taken.
                            SoEData soeData = (SoEData)_parameters.FirstOrDefault(p => p.Index == nIndex);
                            if (soeData != null)
                            {
                                cmd.ConfigParaList.Add(soeData);
                            }
                        }
                    }

                    return cmd;
                }
            }

            return null;
        }

        /// <summary>
        /// Measures the Bode plot by running the advanced tuning command once per entry of the
        /// eParameterSet enum and joining the segments. For each entry the set is selected and
        /// downloaded, the command is executed and the whole result parameter is uploaded. A
        /// failure at any of these steps skips that entry without stopping the loop. Returns null
        /// unless the joined point count equals the number of frequency points the drive reports.
        /// </summary>
        internal async Task<DMAdvancedTuningBodePlotModel> GetAdvancedTuningBodePlot(IDriveTree drvTree, List<ParaData> _parameters)
        {
            // define the command model for AdvancedTuning BodePlot
            DMCommandModel advancedTuningBodePlotCmd = GetAdvancedTuningBodePlotCommandModel(drvTree, _parameters);
            
            // A null command model means the access parameter was not found, and the method
            // returns null.
            if (advancedTuningBodePlotCmd != null)
            {
                // The result parameter is looked up in ConfigParaList. That list is filled only
                // when the access parameter has related IDNs. With none, ConfigParaList stays null
                // and no result parameter is found, so the method returns null.
                SoEData soeDataAdvancedTuningAccess_Config_Result = (SoEData)advancedTuningBodePlotCmd.ConfigParaList?.FirstOrDefault(p => p.Index == SoE.GetIDNfromStr(IDN_AnalysisAdvancedtuningAccess_Config_Result));
                
                if (soeDataAdvancedTuningAccess_Config_Result != null )
                {
                    // Trees that are not inverter channels fall back to channel 0.
                    int nChn = drvTree is DMInverterChannelType ? ((DMInverterChannelType)drvTree).ChnId : 0;

                    // All five sub items are looked up by their path inside the result parameter.
                    // The set selector and the four response fields must all exist, or the method
                    // returns null.
                    SoEDataItem soeDataItemReq = soeDataAdvancedTuningAccess_Config_Result.LookupSubItem("eParameterSet");
                    SoEDataItem soeDataItemRes_FreqRsolution = soeDataAdvancedTuningAccess_Config_Result.LookupSubItem("stResponse.Summary.fFrequencyResolution");
                    SoEDataItem soeDataItemRes_FreqNumber = soeDataAdvancedTuningAccess_Config_Result.LookupSubItem("stResponse.Summary.uiNumbOfFreqPoints");
                    SoEDataItem soeDataItemRes_Magnitude = soeDataAdvancedTuningAccess_Config_Result.LookupSubItem("stResponse.Magnitude");
                    SoEDataItem soeDataItemRes_Phase = soeDataAdvancedTuningAccess_Config_Result.LookupSubItem("stResponse.Phase");

                    if (soeDataItemReq != null && soeDataItemRes_FreqRsolution != null && soeDataItemRes_FreqNumber != null && soeDataItemRes_Magnitude != null && soeDataItemRes_Phase != null)
                    {
                        // Magnitude and phase need the same number of elements, because each
                        // element index k gives one frequency point with one gain and one phase.
                        // The selector also needs enum entries, since their count sets how many
                        // segments are measured.
                        if (soeDataItemRes_Magnitude.Items.Count == soeDataItemRes_Phase.Items.Count &&  soeDataItemReq.EnumInfos != null)
                        {
                            // These lists gather the points of every segment in measurement order
                            // and stay index-aligned: entry i of each list belongs to the same
                            // point.
                            List<double> wholeFrequencyList = new List<double>();
                            List<double> wholeGainList = new List<double>();
                            List<double> wholePhaseList = new List<double>();

                            // Both values are overwritten by every successful upload, so after the
                            // loop they hold what the last successful segment reported.
                            double? dFreqRsolution = null;
                            double? dFreqNumber = null;

                            // Entries are processed in enum list order n = 0, 1, and so on. The
                            // frequency formula below uses n as the segment position, so that
                            // order fixes where each segment lands on the frequency axis.
                            for (int nCount = soeDataItemReq.EnumInfos.Count, n = 0; n < nCount; n++)
                            {
                                EnumInfoType enumInfoType = soeDataItemReq.EnumInfos[n];
                                // The enum number is written as display text in
                                // TcLogic.CurrentCulture. If the text is not accepted, this entry
                                // is skipped.
                                bool bSet = soeDataItemReq.SetDisplayValue(nChn, WhichValue.SetValue, enumInfoType.Enum.ToString(), TcLogic.CurrentCulture, true);
                                if (bSet)
                                {
                                    // download parameter
                                    VerifyResult verifyResultDownload = await TcLogic.DownloadParameter(soeDataItemReq, nChn, false);
                                    // The selection is downloaded before the command runs and the
                                    // result is uploaded after it, so each upload reads the
                                    // outcome of the segment that was just selected.
                                    if (verifyResultDownload.IsValid)
                                    {
                                        // ExecuteDriveCommand runs the access parameter as a
                                        // command on the channel. An invalid result skips the
                                        // segment.
                                        VerifyResult commandResult = await ExecuteDriveCommand(advancedTuningBodePlotCmd.CommandPara, nChn, true);
                                        if (commandResult.IsValid)
                                        {
                                            // Read verbose Information about Analysis
                                            long ret = await TcLogic.UploadParameter(soeDataAdvancedTuningAccess_Config_Result, nChn, false);
                                            // An upload return value of 0 is treated as success;
                                            // any other value skips this segment.
                                            if (ret == 0)
                                            {
                                                // Resolution and point count are read as actual
                                                // values in their units after each upload.
                                                dFreqRsolution = soeDataItemRes_FreqRsolution.TryGetDoubleValueInUnit(nChn, WhichValue.ActValue, TcLogic.CurrentCulture);
                                                dFreqNumber = soeDataItemRes_FreqNumber.TryGetDoubleValueInUnit(nChn, WhichValue.ActValue, TcLogic.CurrentCulture);
                                                // Without a frequency resolution no frequencies can
                                                // be computed, so the whole segment is dropped.
                                                if (dFreqRsolution.HasValue)
                                                {
                                                    List<double> currentFrequencyList = new List<double>();
                                                    List<double> currentGainList = new List<double>();
                                                    List<double> currentPhaseList = new List<double>();

                                                    // Gains and frequencies are added together, so an
                                                    // element whose magnitude cannot be read loses its
                                                    // frequency too, and these two lists stay paired.
                                                    int nCountSubItems = soeDataItemRes_Magnitude.Items.Count;
                                                    for (int k = 0; k < nCountSubItems; k++)
                                                    {
                                                        double? dVal = ((SoEDataItem)soeDataItemRes_Magnitude.Items[k]).TryGetDoubleValueInUnit(nChn, WhichValue.ActValue, TcLogic.CurrentCulture);
                                                        if (dVal.HasValue)
                                                        {
                                                            currentGainList.Add(dVal.Value);

                                                            // The frequency counts points across segments: the
                                                            // global point index n * nCountSubItems + k, times
                                                            // the resolution. With 100 elements per segment and
                                                            // 2 Hz resolution, element k = 5 of segment n = 1 is
                                                            // (100 * 1 + 5) * 2 = 210 Hz, and segment 0 covers 0
                                                            // to 198 Hz.
                                                            double dFrequency = (nCountSubItems * n + k) * dFreqRsolution.Value;
                                                            currentFrequencyList.Add(dFrequency);
                                                        }
                                                    }

                                                    // Phases are collected separately. An unreadable
                                                    // phase is dropped without its frequency, which the
                                                    // length check below detects.
                                                    for (int k = 0; k < nCountSubItems; k++)
                                                    {
                                                        double? dVal = ((SoEDataItem)soeDataItemRes_Phase.Items[k]).TryGetDoubleValueInUnit(nChn, WhichValue.ActValue, TcLogic.CurrentCulture);
                                                        if (dVal.HasValue)
                                                        {
                                                            currentPhaseList.Add(dVal.Value);
                                                        }
                                                    }

                                                    // A segment is kept only when frequencies, gains and
                                                    // phases have equal counts. Otherwise the whole
                                                    // segment is discarded, so the joined lists never
                                                    // get out of step.
                                                    if (currentFrequencyList.Count == currentGainList.Count && currentFrequencyList.Count == currentPhaseList.Count)
                                                    {
                                                        wholeFrequencyList.AddRange(currentFrequencyList);
                                                        wholeGainList.AddRange(currentGainList);
                                                        wholePhaseList.AddRange(currentPhaseList);
                                                    }
                                                }

                                            }
                                        }
                                    }
                                }
                            }

                            // The joined point count must equal the count reported by the drive. A
                            // dropped or failed segment leaves fewer points, and the method
                            // returns null. For example, three segments of 100 points match a
                            // reported 300, while losing one segment leaves 200 and fails.
                            if (dFreqNumber.HasValue && wholeFrequencyList.Count == (int)dFreqNumber.Value)
                            {
                                DMAdvancedTuningBodePlotModel bodePlotModel = new DMAdvancedTuningBodePlotModel()
                                    {
                                        FreqNumber = (int)dFreqNumber.Value,
                                        FreqResolution = dFreqRsolution.Value
                                    };

                                // One response entry is built per point from the aligned lists, in
                                // ascending segment order.
                                bodePlotModel.FrequencyReponse = new BodePlotFrequencyResponse[wholeFrequencyList.Count];

                                for (int i = 0; i < wholeFrequencyList.Count; i++)
                                {
                                    bodePlotModel.FrequencyReponse[i] = new BodePlotFrequencyResponse(wholeFrequencyList[i], wholeGainList[i], wholePhaseList[i]);
                                }

                                return bodePlotModel;
                            }
                        }

                    }
                }
            }

            // Null covers every failed precondition and any count mismatch; no partial plot is
            // returned.
            return null;
        }

        /// <summary>
        /// Collects the current controller gains and motor data for the advanced tuning calculation
        /// on channel nChannelNr, uploads them from the drive and converts them to SI units.
        /// Returns an invalid VerifyResult with no model if any parameter is missing. Returns the
        /// filled model together with an invalid VerifyResult if resistance, inductance or inertia
        /// is not positive.
        /// </summary>
        internal async Task<Tuple<VerifyResult, DMAdvancedTuningInputModel>> GetAdvancedTuningInputModel(IDriveTree drvTree, List<ParaData> _parameters, int nChannelNr)
        {
            VerifyResult verifyResult = new VerifyResult { IsValid = true };

            // Every parameter is added before the null check, but the list is only uploaded after
            // all entries are known to exist.
            List<ParaData> readParas = new List<ParaData>();

            // P-0-0057 Kp/Ki Stromregelung
            SoEData soeKpI = (SoEData)GetParamterPerDMPropName(drvTree, _parameters, "TorqueControl_Kp");
            readParas.Add(soeKpI);

            // P-0-0058 Tn/Ti Stromregelung
            SoEData soeTnI = (SoEData)GetParamterPerDMPropName(drvTree, _parameters, "TorqueControl_Tn");
            readParas.Add(soeTnI);

            // P-0-0051 Motor inertia
            SoEDataItem motorInertia = (SoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, "MotorInertiaMass");
            readParas.Add(motorInertia);

            // P-0-0085 Motor resistance
            SoEDataItem motorResistance = (SoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, "MotorResistance");
            readParas.Add(motorResistance);

            //P-0-0086 Motor inductance
            SoEDataItem motorInductance = (SoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, "MotorInductance");
            readParas.Add(motorInductance);

            //P-0-0050 Type Motors
            SoEData soeDataMotorConstrutionType = (SoEData)LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("P-0-0050"));
            readParas.Add(soeDataMotorConstrutionType);

            // Any missing parameter ends the method before the upload, with the generic localized
            // read error.
            if (soeKpI == null || soeTnI == null || motorInertia == null || motorResistance == null || motorInductance == null || soeDataMotorConstrutionType == null)
            {
                verifyResult.IsValid = false;
                verifyResult.ErrMessage = Strings.Something_went_wrong_while_rea;
                // The tuple carries a null model whenever the result is invalid because of missing
                // parameters.
                return new Tuple<VerifyResult, DMAdvancedTuningInputModel>(verifyResult, null);
            }

            // Read values from drive
            await TcLogic.UploadParameters(readParas, nChannelNr);

            // fill up input model
            DMAdvancedTuningInputModel _advancedTuningInputModel = new DMAdvancedTuningInputModel();
            // Each value below is formatted as display text with culture identifier 1033 and
            // parsed back with that same culture and NumberStyles.Any, so the decimal separators
            // match regardless of TcLogic.CurrentCulture. Double.Parse throws FormatException if
            // the text is not a number. Tn is divided by 1000, so 5 ms becomes 0.005 s.
            _advancedTuningInputModel.EnableSmithPredictor = true; // Enabled Smith predictor by default

            // Kp
            _advancedTuningInputModel.KpI = Double.Parse(soeKpI.GetDisplayValue(nChannelNr, WhichValue.ActValue, 1033, false), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.GetCultureInfo(1033));
            // Tn
            _advancedTuningInputModel.TnI = Double.Parse(soeTnI.GetDisplayValue(nChannelNr, WhichValue.ActValue, 1033, false), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.GetCultureInfo(1033)) / 1000d; // convert to [s]

            //Resistance
            _advancedTuningInputModel.MotorResistance = Double.Parse(motorResistance.GetDisplayValue(nChannelNr, WhichValue.ActValue, 1033, false), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.GetCultureInfo(1033));
            //Inductance
            _advancedTuningInputModel.MotorInductance = Double.Parse(motorInductance.GetDisplayValue(nChannelNr, WhichValue.ActValue, 1033, false), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.GetCultureInfo(1033)) / 1000d; // We need [H]

            //MotorConstructionType
            bool bIsRotary = true;
            bool bIsPlanar = false;
            // The construction type is read from the set value, while all other inputs use the
            // uploaded actual value. The out arguments replace the initial true and false values.
            // For rotary motors the inertia is divided by 10000, so 2.5 becomes 0.00025. Otherwise
            // the value is used unchanged.
            GetMotorConstructionTypeFromPara(soeDataMotorConstrutionType, nChannelNr, WhichValue.SetValue, TcLogic.CurrentCulture, out bIsRotary, out bIsPlanar);

            // Motor Inertia Mass
            _advancedTuningInputModel.MotorInertiaMass = bIsRotary ? Double.Parse(motorInertia.GetDisplayValue(nChannelNr, WhichValue.ActValue, 1033, false), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.GetCultureInfo(1033)) / 10000d // [kgm^2], i.e. to convert units from [kgcm^2] to [kgm^2].
                                                                                   : Double.Parse(motorInertia.GetDisplayValue(nChannelNr, WhichValue.ActValue, 1033, false), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.GetCultureInfo(1033)); //[kg], for linear motor             

            // Only resistance, inductance and inertia are range-checked; the controller gains are
            // passed on as read. The model is still returned with the invalid result, so the
            // caller receives both the message and the values.
            if (_advancedTuningInputModel.MotorResistance <= 0
                || _advancedTuningInputModel.MotorInductance <= 0
                || _advancedTuningInputModel.MotorInertiaMass <= 0)
            {
                verifyResult.IsValid = false;
                verifyResult.ErrMessage = string.Format("Invalid value for motor resistance (IDN: {0}), \nmotor inductance (IDN: {1}) or \nmotor inertia/mass (IDN: {2}).",
                    motorResistance.IDN,
                    motorInductance.IDN,
                    motorInertia.IDN);
            }

            return new Tuple<VerifyResult, DMAdvancedTuningInputModel>(verifyResult, _advancedTuningInputModel);
        }

        /// <summary>
        /// Runs the advanced tuning calculation on the measured Bode plot and the SI input model.
        /// The suggested values are converted to display units, formatted in TcLogic.CurrentCulture
        /// and written into the matching entries of dmCommand.Results. Nothing happens if the
        /// command, the plot or the input model is null.
        /// </summary>
        internal void UpdateAdvancedTuningResult(IDriveTree drvTree, List<ParaData> _parameters, DMCommandModel dmCommand, DMAdvancedTuningBodePlotModel bodePlotModel, DMAdvancedTuningInputModel advancedTuningInputModel, int nChannelNr)
        {
            if (dmCommand != null && bodePlotModel != null && advancedTuningInputModel != null)
            {
                DMInverterChannelType drive = drvTree as DMInverterChannelType;
                // The variable is reassigned with the calculation result on the next statement, so
                // every value written below comes from DMAdvancedTuning.CalcCSharp.
                DMAdvancedTuningOutputModel advancedTuningOutput = drive.Block[0].AdvancedTuningOutput;

                // estimation tuning output
                advancedTuningOutput = DMAdvancedTuning.CalcCSharp(advancedTuningInputModel, bodePlotModel);

                //MotorConstructionType
                SoEData soeDataMotorConstrutionType = (SoEData)LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("P-0-0050"));
                bool bIsRotary = true;
                bool bIsPlanar = false;
                // The construction type is read again from the set value of P-0-0050, so the
                // inertia result follows the same rotary-or-linear rule as the input model.
                GetMotorConstructionTypeFromPara(soeDataMotorConstrutionType, nChannelNr, WhichValue.SetValue, TcLogic.CurrentCulture, out bIsRotary, out bIsPlanar);

                // update result in DMCommandModel Results
                for (int i = 0; i < dmCommand.Results.Count; i++)
                {
                    DMCommandResultItem commandResultItem = dmCommand.Results[i];

                    // Results are matched by key; entries with any other key keep their current
                    // value.
                    switch (commandResultItem.Key)
                    {
                        case "mechanicSystem":
                            commandResultItem.Value = DMUtil.GetDescription(advancedTuningOutput.IdentifiedStructure);
                            break;
                        case "LoadInertiaMass":
                            // For rotary motors the value is multiplied by 10000, the inverse of
                            // the input conversion, so 0.00025 becomes 2.5.
                            commandResultItem.Value = bIsRotary ? (advancedTuningOutput.TotalInertiaMass * 10000d).ToString(TcLogic.CurrentCulture) // Note, unit is [kgm^2] for rotary motor, [kg] for linear motor
                                                                                  : advancedTuningOutput.TotalInertiaMass.ToString(TcLogic.CurrentCulture);
                            break;
                        case "VelocityControl_Kp":
                            commandResultItem.Value = advancedTuningOutput.SuggestedKp.ToString(TcLogic.CurrentCulture);
                            break;
                        case "VelocityControl_Tn":
                            // For example, a suggested Tn of 0.005 s is shown as 5.
                            commandResultItem.Value = (advancedTuningOutput.SuggestedTn * 1000.0).ToString(TcLogic.CurrentCulture); // convert to [ms]
                            break;
                        case "PositionControl_Kv":
                            // Kv is multiplied by 60 and divided by 1000, so 1000 becomes 60.
                            commandResultItem.Value = (advancedTuningOutput.SuggestedKv * 60.0 / 1000.0).ToString(TcLogic.CurrentCulture); // convert to [min-1/10V]
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Like GetAdvancedTuningInputModel, this gathers and uploads the current controller, motor
        /// and feedback filter data and converts it to SI units, here into the autotuning input
        /// wrapper and without the Smith predictor flag. The same missing-parameter and
        /// non-positive-value rules decide the returned VerifyResult.
        /// </summary>
        internal async Task<Tuple<VerifyResult, DMAutotuningInputWrapper>> GetAutotuningInputModel(IDriveTree drvTree, List<ParaData> _parameters, int nChannelNr)
        {
            VerifyResult verifyResult = new VerifyResult { IsValid = true };

            List<ParaData> readParas = new List<ParaData>();

            // P-0-0057 Kp Stromregelung
            SoEData soeKpI = GetParamterPerDMPropName(drvTree, _parameters, "TorqueControl_Kp") as SoEData;
            readParas.Add(soeKpI);

            // P-0-0058 Tn Stromregelung
            SoEData soeTnI = GetParamterPerDMPropName(drvTree, _parameters, "TorqueControl_Tn") as SoEData;
            readParas.Add(soeTnI);

            // P-0-0051 Motor inertia
            SoEDataItem motorInertia = GetParamterPerDMPropName(drvTree, _parameters, "MotorInertiaMass") as SoEDataItem;
            readParas.Add(motorInertia);

            // P-0-0085 Motor resistance
            SoEDataItem motorResistance = GetParamterPerDMPropName(drvTree, _parameters, "MotorResistance") as SoEDataItem;
            readParas.Add(motorResistance);

            //P-0-0086 Motor inductance
            SoEDataItem motorInductance = GetParamterPerDMPropName(drvTree, _parameters, "MotorInductance") as SoEDataItem;
            readParas.Add(motorInductance);

            //P-0-0050 Type Motors
            SoEData soeDataMotorConstrutionType = LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("P-0-0050")) as SoEData;
            readParas.Add(soeDataMotorConstrutionType);

            // The feedback filter is uploaded with the other parameters and later parsed into
            // SpeedFilterBandwidth without unit conversion.
            SoEDataItem motorFeedbackFilter = GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.MotorFeedbackFilter) as SoEDataItem;
            readParas.Add(motorFeedbackFilter);


            // Any of these six parameters missing returns the generic read error before anything
            // is uploaded.
            if (soeKpI == null || soeTnI == null || motorInertia == null || motorResistance == null || motorInductance == null || soeDataMotorConstrutionType == null)
            {
                verifyResult.IsValid = false;
                verifyResult.ErrMessage = Strings.Something_went_wrong_while_rea;
                return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyResult, null);
            }

            // Read values from drive
            await TcLogic.UploadParameters(readParas, nChannelNr);

            // fill up input model
            DMAutotuningInputWrapper _autotuningInputModel = new DMAutotuningInputWrapper();

            // Kp
            _autotuningInputModel.Kpi = Double.Parse(soeKpI.GetDisplayValue(nChannelNr, WhichValue.ActValue, 1033, false), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.GetCultureInfo(1033));
            // Tn
            _autotuningInputModel.Tni = Double.Parse(soeTnI.GetDisplayValue(nChannelNr, WhichValue.ActValue, 1033, false), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.GetCultureInfo(1033)) / 1000d; // convert to [s]

            //Resistance
            _autotuningInputModel.R_ph_ph = Double.Parse(motorResistance.GetDisplayValue(nChannelNr, WhichValue.ActValue, 1033, false), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.GetCultureInfo(1033));
            //Inductance
            _autotuningInputModel.L_ph_ph = Double.Parse(motorInductance.GetDisplayValue(nChannelNr, WhichValue.ActValue, 1033, false), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.GetCultureInfo(1033)) / 1000d; // We need [H]

            //MotorConstructionType
            bool bIsRotary = true;
            bool bIsPlanar = false;
            // The construction type again comes from the set value. Rotary inertia is divided by
            // 10000, as in the advanced tuning input.
            GetMotorConstructionTypeFromPara(soeDataMotorConstrutionType, nChannelNr, WhichValue.SetValue, TcLogic.CurrentCulture, out bIsRotary, out bIsPlanar);

            // Motor Inertia Mass
            _autotuningInputModel.MotorMomentInertia = bIsRotary ? Double.Parse(motorInertia.GetDisplayValue(nChannelNr, WhichValue.ActValue, 1033, false), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.GetCultureInfo(1033)) / 10000d // [kgm^2], i.e. to convert units from [kgcm^2] to [kgm^2].
                                                                                    : Double.Parse(motorInertia.GetDisplayValue(nChannelNr, WhichValue.ActValue, 1033, false), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.GetCultureInfo(1033)); //[kg], for linear motor             

            // SpeedFilter1I_CutoffFrequency
            _autotuningInputModel.SpeedFilterBandwidth = Double.Parse(motorFeedbackFilter.GetDisplayValue(nChannelNr, WhichValue.ActValue, 1033, false), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.GetCultureInfo(1033));

            // As in the advanced tuning input, the wrapper is returned even when this check fails.
            if (_autotuningInputModel.R_ph_ph <= 0
                || _autotuningInputModel.L_ph_ph <= 0
                || _autotuningInputModel.MotorMomentInertia <= 0)
            {
                verifyResult.IsValid = false;
                verifyResult.ErrMessage = string.Format("Invalid value for motor resistance (IDN: {0}), \nmotor inductance (IDN: {1}) or \nmotor inertia/mass (IDN: {2}).",
                    motorResistance.IDN,
                    motorInductance.IDN,
                    motorInertia.IDN);
            }

            return new Tuple<VerifyResult, DMAutotuningInputWrapper>(verifyResult, _autotuningInputModel);
        }

        /// <summary>
        /// Converts an autotuning result from SI to display units. Tn goes from s to ms and Kv is
        /// multiplied by 0.06. For rotary motors, load and motor inertia are multiplied by 10000,
        /// while linear motor masses stay in kg. The converted output is returned in a new wrapper.
        /// </summary>
        public DMAutotuningOutputWrapper ConvertAutotuningOutputFromSItoDisplayUnit(IDriveTree drvTree, List<ParaData> _parameters, int nChannelNr, DMAutotuningOutputWrapper outputwrapper)
        {
            // Worked values: a Tn of 0.005 becomes 5, and a Kv of 1000 becomes 60, the same factor
            // as the 60 / 1000 used for advanced tuning results.
            AutotuningOutput autotuningOutput = outputwrapper.AutotuningOutput;
            // *1000.0: convert Tn to [ms]
            autotuningOutput.fSuggestedTn = autotuningOutput.fSuggestedTn * 1000.0;
            //convert Kv to [min-1/10V]
            autotuningOutput.fSuggestedKv = autotuningOutput.fSuggestedKv * 0.06;

            //MotorConstructionType
            SoEData soeDataMotorConstrutionType = (SoEData)LookupSoEDataItem(_parameters, SoE.GetIDNfromStr("P-0-0050"));
            bool bIsRotary = true;
            bool bIsPlanar = false;
            GetMotorConstructionTypeFromPara(soeDataMotorConstrutionType, nChannelNr, WhichValue.SetValue, TcLogic.CurrentCulture, out bIsRotary, out bIsPlanar);

            // Both inertia values use the rotary flag from the set value of P-0-0050; for example,
            // 0.00025 becomes 2.5.
            autotuningOutput.fLoadInertiaMass = bIsRotary ? autotuningOutput.fLoadInertiaMass * 10000.0 // Note, unit is [kgm^2] for rotary motor, [kg] for linear motor
                                                    : autotuningOutput.fLoadInertiaMass;

            autotuningOutput.fMotorMomentOfInertia = bIsRotary ? autotuningOutput.fMotorMomentOfInertia * 10000.0 // Note, unit is [kgm^2] for rotary motor, [kg] for linear motor
                                                    : autotuningOutput.fMotorMomentOfInertia;

            return new DMAutotuningOutputWrapper(autotuningOutput);
        }

        /// <summary>
        /// Chooses the autotuning firmware interface from the parameter list alone: the velocity
        /// interface by default, and the velocity-and-torque interface when the torque offset
        /// remote parameter is present. No value is read from the drive.
        /// </summary>
        public AutotuningFirmwareInterface CheckAutotuningFirmwareInterface(IDriveTree drvTree, List<ParaData> _parameters)
        {
            AutotuningFirmwareInterface retInterface = AutotuningFirmwareInterface.VeloInterface;

            var autotuningTorqueOffsetRemote = GetParamterPerDMPropName(drvTree, _parameters, DriveManagerParaNames.AutotuningTorqueOffsetRemote);

            if (autotuningTorqueOffsetRemote != null)
            {
                retInterface = AutotuningFirmwareInterface.VeloAndTorqueInterface;
            }

            return retInterface;
        }

        /// <summary>
        /// Checks that the channel's velocity observer mode is one the autotuning supports, reading
        /// the latest actual value from the drive first. The result is invalid, with a generic
        /// message, when the tree is not an inverter channel, the list is null or empty, or the
        /// observer mode parameter is missing.
        /// </summary>
        public async Task<VerifyResult> CheckAutotuningObserverMode(IDriveTree drvTree, List<ParaData> _parameters)
        {
            // The result starts invalid, so every path that does not reach the mode check returns
            // this message.
            VerifyResult retVerifyResult = new VerifyResult { IsValid = false, ErrMessage = "Selected observer type is not supported by autotuning algorithm." };

            DMInverterChannelType drvChannel = drvTree as DMInverterChannelType;

            if (drvChannel != null)
            {
                // The null-conditional count treats a null list like an empty one.
                if (_parameters?.Count > 0)
                {
                    SoEDataItem observerMode = (SoEDataItem)GetParamterPerDMPropName(drvTree, _parameters, "VelocityControl_ObserverMode");
                    if (observerMode != null)
                    {
                        //retrieve the latest values from drive
                        await TcLogic.UploadParameter(observerMode, drvChannel.ChnId, false);

                        // The nullable double is boxed, so Convert.ToInt32 returns 0 when no value
                        // could be read, and a fractional value is rounded to the nearest integer.
                        int nObserverType = Convert.ToInt32(observerMode.TryGetDoubleValueInUnit(drvChannel.ChnId, WhichValue.ActValue, TcLogic.CurrentCulture));

                        // Only modes 0 and 1 are accepted; any other value gives the message that
                        // lists the supported types. Because an unreadable value converts to 0, it
                        // also passes this check.
                        if (nObserverType == 0 || nObserverType == 1 /*Off or Basic Observer */)
                        {
                            retVerifyResult = new VerifyResult { IsValid = true };
                        }
                        else
                        {
                            retVerifyResult = new VerifyResult { IsValid = false, ErrMessage = "Selected observer type is not supported by autotuning algorithm. Supported types are 'Off' and 'Basic'." };
                        }
                    }
                }
            }
            return retVerifyResult;
        }

        /// <summary>
        /// Mirrors the field weakening parameters of block nBlock from the offline parameter list
        /// into the block's FWSetting: supported modes, selected mode, voltage factor and current
        /// factor. Only synchronous rotary motors get values. For other construction types, or when
        /// the block lacks a motor database type, the supported modes are cleared.
        /// TrySetFieldWeakeningSettingsPara accepts only modes listed here, so this must run before
        /// a mode is set.
        /// </summary>
        internal void UpdateFieldWeakeningSettings(IDriveTree drvTree, int nBlock)
        {
            if (drvTree is DMInverterChannelType)
            {
                DMInverterChannelType drive = (DMInverterChannelType)drvTree;

                if (drive != null)
                {
                    int nChn = drive.ChnId;
                    // Set values are read from the offline parameter list; nothing is uploaded
                    // here.
                    List<ParaData> paraDataList = TcLogic.GetOfflineParameterlist();
                    // The count check keeps an nBlock beyond the block list from being indexed.
                    // Failing it falls through to the clearing at the end.
                    if (drive.Block != null && drive.Block.Count > nBlock && drive.Block[nBlock]?.Motor?.DatabaseType != null)
                    {
                        DMInverterChannelTypeBlock block = drive.Block[nBlock];
                        // Both FWSetting and its SupportedModes list must exist, because the
                        // update clears and refills that list.
                        if (block?.Controller?.FWSetting != null && block?.Controller?.FWSetting?.SupportedModes != null)
                        {
                            // Only ConstrTypeType.SyncRot enters the update branch.
                            if (block.Motor.DatabaseType.ConstructType == ConstrTypeType.SyncRot || block.Motor.DatabaseType.ConstructType == ConstrTypeType.SyncRot || block.Motor.DatabaseType.ConstructType == ConstrTypeType.SyncRot)
                            {
                                FieldWeakeningSetting fWSetting = block.Controller.FWSetting;

                                // update supported modes
                                SoEDataItem fWMode = (SoEDataItem)GetParamterPerDMPropName(drive, paraDataList, DriveManagerParaNames.CurrentControl_FieldWeakeningModeSM, nBlock);
                                // If the mode parameter is missing, the supported and selected
                                // modes are left as they were, and only voltage and current are
                                // refreshed.
                                if (fWMode != null)
                                {
                                    // update fWMode
                                    fWSetting.SupportedModes.Clear();
                                    // The mode parameter's enum decides the mode set: an entry
                                    // with number 2 gives Disabled and Basic, and any other enum
                                    // gives Disabled and Compatibility. The list was cleared just
                                    // before, so the Contains guards only keep each mode from
                                    // appearing twice.
                                    if (fWMode.EnumInfos != null && fWMode.EnumInfos.FirstOrDefault(e => e.Enum == 2/*basic*/) != null)
                                    {
                                        if (!fWSetting.SupportedModes.Contains(FieldWeakeningSetting.Mode.Disabled))
                                        {
                                            fWSetting.SupportedModes.Add(FieldWeakeningSetting.Mode.Disabled);
                                        }

                                        if (!fWSetting.SupportedModes.Contains(FieldWeakeningSetting.Mode.Basic))
                                        {
                                            fWSetting.SupportedModes.Add(FieldWeakeningSetting.Mode.Basic);
                                        }
                                    }
                                    else // supports Compatibility
                                    {
                                        if (!fWSetting.SupportedModes.Contains(FieldWeakeningSetting.Mode.Disabled))
                                        {
                                            fWSetting.SupportedModes.Add(FieldWeakeningSetting.Mode.Disabled);
                                        }

                                        if (!fWSetting.SupportedModes.Contains(FieldWeakeningSetting.Mode.Compatibility))
                                        {
                                            fWSetting.SupportedModes.Add(FieldWeakeningSetting.Mode.Compatibility);
                                        }
                                    }

                                    // update selected settings
                                    double? fWModeValue = fWMode.TryGetDoubleValueInUnit(nChn, WhichValue.SetValue, TcLogic.CurrentCulture);
                                    // Set values 0, 1 and 2 select Disabled, Compatibility and
                                    // Basic. Any other value, or an unreadable one, keeps the
                                    // previous SelectedMode.
                                    if (fWModeValue.HasValue)
                                    {
                                        int fWModeInt = (int)fWModeValue.Value;
                                        switch (fWModeInt)
                                        {
                                            case 0: // Field weakening is deactivated
                                                fWSetting.SelectedMode = FieldWeakeningSetting.Mode.Disabled;
                                                break;
                                            case 1: // Field weakening current is compatible
                                                // A stored value of 1 is accepted even when the enum
                                                // offered Basic, by adding Compatibility to the
                                                // supported list so that the selection stays among
                                                // the supported modes.
                                                if (!fWSetting.SupportedModes.Contains(FieldWeakeningSetting.Mode.Compatibility))
                                                {
                                                    fWSetting.SupportedModes.Add(FieldWeakeningSetting.Mode.Compatibility);
                                                }
                                                fWSetting.SelectedMode = FieldWeakeningSetting.Mode.Compatibility;
                                                break;
                                            case 2: // Basic field weakening is active
                                                fWSetting.SelectedMode = FieldWeakeningSetting.Mode.Basic;
                                                break;
                                        }
                                    }
                                }

                                // update fWVoltage
                                SoEDataItem fWVoltage = (SoEDataItem)GetParamterPerDMPropName(drive, paraDataList, DriveManagerParaNames.CurrentControl_FieldWeakeningVoltage, nBlock);
                                if (fWVoltage != null)
                                {
                                    double? voltageVal = fWVoltage.TryGetDoubleValueInUnit(nChn, WhichValue.SetValue, TcLogic.CurrentCulture);
                                    if (voltageVal.HasValue)
                                    {
                                        // Voltage and current are stored as percentages and kept
                                        // as factors, so 90 becomes 0.9.
                                        fWSetting.UMainFactor = voltageVal.Value / 100.0;
                                    }
                                }

                                // update fWCurrent
                                SoEDataItem fWCurrent = (SoEDataItem)GetParamterPerDMPropName(drive, paraDataList, DriveManagerParaNames.CurrentControl_FieldWeakeningCurrent, nBlock);
                                if (fWCurrent != null)
                                {
                                    double? currentVal = fWCurrent.TryGetDoubleValueInUnit(nChn, WhichValue.SetValue, TcLogic.CurrentCulture);
                                    if (currentVal.HasValue)
                                    {
                                        fWSetting.CurrentFactor = currentVal.Value / 100.0;
                                    }
                                }


                                // Returning here skips the clearing at the end, which is reached
                                // only when the block did not qualify.
                                return;
                            }
                            else
                            {
                                // invalidate results
                                block.Controller.FWSetting.SupportedModes.Clear();
                            }
                        }
                    }

                    // also invalidate results
                    if (drive.Block != null && drive.Block.Count > nBlock && drive.Block[nBlock]?.Controller?.FWSetting != null && drive.Block[nBlock]?.Controller?.FWSetting?.SupportedModes != null)
                    {
                        // Reached when the block index, the motor database type or the FWSetting
                        // prerequisites fail, and also after a non-synchronous motor already
                        // cleared the list. With no supported mode,
                        // TrySetFieldWeakeningSettingsPara then rejects every mode value.
                        drive.Block[nBlock].Controller.FWSetting.SupportedModes.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Sets a field weakening setting (mode, voltage, current) or the integral action of the current control on the drive. 
        /// </summary>
        /// <param name="drvTree">Drivetree</param>
        /// <param name="dVal"></param>
        /// <returns></returns>
        internal VerifyResult TrySetFieldWeakeningSettingsPara(IDriveTree drvTree, int nBlock, string propName, double dVal)
        {
            // Stays null unless a parameter was written and its startup list entry was ensured, so
            // callers get null rather than an invalid result when nothing was changed.
            VerifyResult retVerifyResult = null;

            try
            {
                if (drvTree is DMInverterChannelType)
                {
                    DMInverterChannelType drive = (DMInverterChannelType)drvTree;

                    int nChn = drive.ChnId;
                    List<ParaData> paraDataList = TcLogic.GetOfflineParameterlist();
                    DMInverterChannelTypeBlock block = drive.Block[nBlock];
                    if (block != null && block.Motor != null && block.Motor.DatabaseType != null)
                    {
                        // Only synchronous rotary motors can be changed here; for other motors the
                        // method returns null.
                        if (block.Motor.DatabaseType.ConstructType == ConstrTypeType.SyncRot || block.Motor.DatabaseType.ConstructType == ConstrTypeType.SyncRot || block.Motor.DatabaseType.ConstructType == ConstrTypeType.SyncRot)
                        {
                            FieldWeakeningSetting fWSetting = block.Controller.FWSetting;

                            SoEDataItem paraDataItem = (SoEDataItem)GetParamterPerDMPropName(drive, paraDataList, propName, nBlock);
                            if (paraDataItem != null)
                            {
                                Tuple<EthernCATSlaveMailboxSoEInitCmd, Startuplist.EnsureInitCmdRet> tupEthernCATSlaveMailboxSoEInitCmdInfo = null;

                                // Mode values for both the synchronous and the asynchronous mode
                                // names are cast to the mode enum and written only if that mode is
                                // in SupportedModes. The int cast truncates a fractional dVal, so
                                // 2.7 becomes 2.
                                if (propName == DriveManagerParaNames.CurrentControl_FieldWeakeningModeSM || propName == DriveManagerParaNames.CurrentControl_FieldWeakeningModeASM)
                                {
                                    int _val = (int)dVal;
                                    if (fWSetting.SupportedModes.Contains((FieldWeakeningSetting.Mode)_val))
                                    {
                                        if (paraDataItem.SetDisplayValue(nChn, WhichValue.SetValue, _val.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture))
                                        {
                                            fWSetting.SelectedMode = (FieldWeakeningSetting.Mode)_val;
                                            // After the parameter accepts the new value, the whole
                                            // top-level parameter containing this item is ensured
                                            // in the channel's startup list.
                                            tupEthernCATSlaveMailboxSoEInitCmdInfo = TcLogic.Startuplist.EnsureSoEInitCmd(nChn, (SoEData)paraDataItem.GetTopPara(), drive.IsChnDisabled);
                                        }
                                    }
                                }

                                // Voltage and current are written as the given percentages and
                                // mirrored into FWSetting as factors, so 80 becomes 0.8, but only
                                // when the parameter accepts the text.
                                if (propName == DriveManagerParaNames.CurrentControl_FieldWeakeningVoltage || propName == DriveManagerParaNames.CurrentControl_FieldWeakeningCurrent)
                                {
                                    double _val = dVal;
                                    if (paraDataItem.SetDisplayValue(nChn, WhichValue.SetValue, _val.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture))
                                    {
                                        if (propName == DriveManagerParaNames.CurrentControl_FieldWeakeningCurrent)
                                        {
                                            fWSetting.CurrentFactor = dVal / 100.0;
                                        }
                                        else if (propName == DriveManagerParaNames.CurrentControl_FieldWeakeningVoltage)
                                        {
                                            fWSetting.UMainFactor = dVal / 100.0;
                                        }
                                        tupEthernCATSlaveMailboxSoEInitCmdInfo = TcLogic.Startuplist.EnsureSoEInitCmd(nChn, (SoEData)paraDataItem.GetTopPara(), drive.IsChnDisabled);
                                    }
                                }

                                // Integral action only writes the parameter and its startup entry;
                                // FWSetting is not changed for it.
                                if (propName == DriveManagerParaNames.CurrentControl_IntegralAction)
                                {
                                    double _val = dVal;
                                    {
                                        if (paraDataItem.SetDisplayValue(nChn, WhichValue.SetValue, _val.ToString(TcLogic.CurrentCulture), TcLogic.CurrentCulture))
                                        {
                                            tupEthernCATSlaveMailboxSoEInitCmdInfo = TcLogic.Startuplist.EnsureSoEInitCmd(nChn, (SoEData)paraDataItem.GetTopPara(), drive.IsChnDisabled);
                                        }
                                    }
                                }

                                // update startupliste
                                if (tupEthernCATSlaveMailboxSoEInitCmdInfo != null)
                                {
                                    // The startup list is saved only when an entry was created or
                                    // updated. Any other outcome of the ensure call still counts
                                    // as success.
                                    if (tupEthernCATSlaveMailboxSoEInitCmdInfo.Item2 == Startuplist.EnsureInitCmdRet.CreateNew ||
                                    tupEthernCATSlaveMailboxSoEInitCmdInfo.Item2 == Startuplist.EnsureInitCmdRet.UpdateExisted)
                                        TcLogic.SaveStartuplist();

                                    retVerifyResult = new VerifyResult
                                    {
                                        IsValid = true
                                    };
                                }
                            }
                        }
                    }
                }
            }
            catch (DMException ex)
            {
                // A DMException becomes an invalid result carrying its message. Any other
                // exception is written to the report and rethrown unchanged.
                retVerifyResult = new VerifyResult
                {
                    IsValid = false,
                    ErrMessage = ex.Message
                };
            }
            catch (Exception ex)
            {
                WriteReport(ex.ToString(), ReportType.Error);
                throw;
            }

            // Only a successful write marks the root drive as dirty; null and invalid results
            // leave it untouched.
            if (retVerifyResult != null && retVerifyResult.IsValid)
            {
                TcLogic.RootTcDMDrive.SetDirty();
            }

            return retVerifyResult;
        }

        /// <summary>
        /// Function block is applying to set fan control mode
        /// </summary>
        /// <param name="drvTree"></param>
        /// <returns></returns>
        internal bool IsFanApplied(IDriveTree drvTree, ParaData paraData)
        {
            // Returns true when the Bit6 sub item of P-0-0204 has a set value of 1 on channel 0.
            // Returns false when the tree is null, the item cannot be found or its value cannot be
            // read.
            bool bIsFanApplied = false;
            if (drvTree != null)
            {
                // const
                SoEDataItem soeDataItem = null;
                int nIDN = SoE.GetIDNfromStr("P-0-0204");
                string subItemPath = "Bit6";

                // A passed paraData is used directly only when it is exactly that sub item, which
                // avoids the lookup. Anything else falls back to the offline parameter list.
                if (paraData != null &&
                    paraData is SoEDataItem && paraData.Index == nIDN
                    && ((SoEDataItem)paraData).SubItemPath == subItemPath)
                    soeDataItem = (SoEDataItem)paraData;
                else
                {
                    // The lookup goes by IDN and sub item path in the offline list.
                    List<ParaData> paraDataList = TcLogic.GetOfflineParameterlist();
                    soeDataItem = LookupSoEDataItem(paraDataList, nIDN, subItemPath) as SoEDataItem;
                }

                if (soeDataItem != null)
                {
                    // Channel 0 is read regardless of the tree's own channel.
                    double? dbVal = soeDataItem.TryGetDoubleValueInUnit(0, WhichValue.SetValue, TcLogic.CurrentCulture);
                    if (dbVal.HasValue)
                    {
                        // The value is truncated to int before comparing, so 1.5 also counts as 1.
                        return (int)dbVal.Value == 1;
                    }
                }
            }

            return bIsFanApplied;
        }

    }
}
