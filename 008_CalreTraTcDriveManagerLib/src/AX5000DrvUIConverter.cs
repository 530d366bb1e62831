/*
 * Converts AX5000 SoE parameter values and unit labels between what the drive holds and what the
 * UI shows. FromDeviceToUIValue turns raw speed units into rpm. It then passes rpm, rad/s² or
 * rad/s³ values to CheckAndConvertRotaryDynamicToLinearDynamic, which expresses them in NC axis
 * units per second or, for a linear motor, in m-based units. FromUIToDeviceValue and
 * CheckAndConvertLinearDynamicToRotaryDynamic run the same chain backwards. Each conversion that
 * changes a unit records the new label in paraUIUnitList, keyed by parameter path, channel and
 * value kind. FromDeviceToUIUnit reads that label back, so it only reports a converted unit after
 * the value for that channel has been converted. The motor construction type, pole pair distance
 * and drive feed parameters given to the constructor are handed to the helper methods on every
 * call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using Privalix.TcDriveCommon;

namespace CalreTra.TcDriveManagerLib
{
    class AX5000DrvUIConverter : IDMDrvUIConverter
    {
        /// <summary>
        /// Replaced by the constructor argument, and used for every parse and format below, so
        /// decimal and group separators follow the culture passed in.
        /// </summary>
        CultureInfo curCulture = CultureInfo.InvariantCulture;

        /// <summary>
        /// Measured mains voltage; when it is set, it replaces the actual value shown for P-0-0200
        /// in FromDeviceToUIValue.
        /// </summary>
        double? onlineMainsVoltage;
        /// <summary>
        /// Source parameters for motor construction type, pole pair distance and the drive value
        /// that GetConfigedNcFeedConstant scales into an NC feed constant.
        /// </summary>
        SoEData soeDataMotorConstrutionType;
        SoEData soeDataPolePairDistance;
        SoEData soeDataDrvReso;

        /// <summary>
        /// Optional NC axis definition; without it the NC-unit display path is never taken and only
        /// the motor-kind path can convert.
        /// </summary>
        NcAxisDefWrapper ncwrapper;
        public AX5000DrvUIConverter(CultureInfo curCulture, SoEData soeDataMotorConstrutionType, SoEData soeDataPolePairDistance, SoEData soeDataDrvReso, double? onlineMainsVoltage, NcAxisDefWrapper ncwrapper = null)
        {
            this.curCulture = curCulture;
            this.soeDataMotorConstrutionType = soeDataMotorConstrutionType;
            this.soeDataPolePairDistance = soeDataPolePairDistance;
            this.soeDataDrvReso = soeDataDrvReso;
            this.ncwrapper = ncwrapper;
            this.onlineMainsVoltage = onlineMainsVoltage;
            // Motor-kind conversion is on by default, while NC-unit display
            // (ShowVeloAndAccelInNcUnit) stays off until a caller sets it.
            ConvertDueToMotorKind = true;
        }

        /// <summary>
        /// When false, values are never rescaled for a linear motor and the advanced-tuning
        /// parameters keep the device unit label.
        /// </summary>
        public bool ConvertDueToMotorKind { get; set; }

        /// <summary>
        /// Takes precedence over motor-kind conversion whenever a feed constant above
        /// double.Epsilon can be computed.
        /// </summary>
        public bool ShowVeloAndAccelInNcUnit { get; set; }

        /// <summary>
        /// Maps a unit string, trimmed and compared case-insensitively, to the kind of quantity:
        /// "rpm" gives Speed, "rad/s^2" Acceleration and "rad/s^3" Jerk. Null, empty or any other
        /// unit gives Unknown, which callers treat as leave the value alone.
        /// </summary>
        DynamicType GetDynamicType(string unit)
        {
            DynamicType type = DynamicType.Unknown;
            
            if (!string.IsNullOrEmpty(unit))
            {
                if ((string.Compare(unit.Trim(), "rpm", true) == 0) ||
                    (string.Compare(unit.Trim(), "rad/s^2", true) == 0) ||
                    (string.Compare(unit.Trim(), "rad/s^3", true) == 0))
                {
                    type = DynamicType.Speed;
                    if (string.Compare(unit.Trim(), "rad/s^2", true) == 0)
                    {
                        type = DynamicType.Acceleration;
                    }
                    else if (string.Compare(unit.Trim(), "rad/s^3", true) == 0)
                    {
                        type = DynamicType.Jerk;
                    }
                }
            }
            return type;
        }

        /// <summary>
        /// Rewrites valDevice in place into the string the UI shows, reading the actual-value unit
        /// for ActValue and the normal unit otherwise. Non-SoE parameters and units with no rule
        /// pass through unchanged.
        /// </summary>
        public void FromDeviceToUIValue(int nChn, ParaData paraData, WhichValue wv, ref string valDevice)
        {
            if (paraData is SoEDataItem)
            {
                SoEDataItem item = (SoEDataItem)paraData;
                string unit = item.GetChnUnit(nChn);
                if (wv == WhichValue.ActValue)
                {
                    unit = item.GetChnUnitAct(nChn);
                }

                // For P-0-0200 the actual value is replaced by the measured mains voltage,
                // formatted with channel 0's decimal places whatever nChn is. The unit checks
                // below still run on the replaced string.
                if (item.IDN == "P-0-0200" && onlineMainsVoltage != null && wv == WhichValue.ActValue)
                {
                    string format = string.Format("F{0}", item.GetChnDecimalPlaces(0));
                    valDevice = ((double)onlineMainsVoltage).ToString(format, curCulture);
                }

                // Raw speed units are scaled to rpm by 60000 / 2^30 before the rotary-to-linear
                // step, e.g. 17895697 becomes about 1000 rpm. Both listed units use this same
                // factor.
                if (string.Compare(unit, "rev/(2^30 ms)", true) == 0 ||
                    string.Compare(unit, "inc/(1024 ms)", true) == 0)
                {
                    // A null result from parsing the display string leaves valDevice as it was.
                    object tempVal = item.ConvertDisplayValueToObject(nChn, wv, valDevice, this.curCulture, true);
                    if (tempVal != null)
                    {
                        double convertedVal = Convert.ToDouble(tempVal, curCulture) * 60000 / (double)0x40000000;
                        CheckAndConvertRotaryDynamicToLinearDynamic(nChn, item, wv, convertedVal, DynamicType.Speed, 
                            ref valDevice);
                    }
                }
                else if (unit == AX5000TcHelper.S100Unit_Nmper_RadperS_or_Nper_mpers ||
                    unit == AX5000TcHelper.AdvancedTuningUnit_deg_mm ||
                    unit == AX5000TcHelper.AdvancedTuningUnit_rpm_mmpers ||
                    unit == AX5000TcHelper.AdvancedTuningUnit_0_0001kgm2_kg)
                {
                    // In this branch only the unit label changes; the value stays as the device
                    // gives it.
                    if (ConvertDueToMotorKind)
                    {
                        // Bits 12 to 14 of the parameter index; only 0 gets a motor-specific
                        // label, e.g. index 0x0064 gives 0 and 0x1064 gives 1.
                        int axisType = (item.Index & 0x7000) >> 12;
                        bool bRotary = true;
                        bool bOverWrite = true;

                        // bOverWrite is not consulted in this branch, so the label follows bRotary
                        // alone.
                        AX5000TcHelper.GetMotorConstructionTypeFromPara(soeDataMotorConstrutionType, nChn, wv,
                            curCulture, out bRotary, out bOverWrite);

                        if (axisType == 0)
                        {
                            if (unit == AX5000TcHelper.S100Unit_Nmper_RadperS_or_Nper_mpers)
                            {
                                string uiUnit = bRotary ? "Nm/(rad/s)" : "N/(m/s)";
                                this.SetParaUIUnit(nChn, item, wv, uiUnit);
                            }
                            else if (unit == AX5000TcHelper.AdvancedTuningUnit_deg_mm)
                            {
                                string uiUnit = bRotary ? "deg" : "mm";
                                this.SetParaUIUnit(nChn, item, wv, uiUnit);
                            }
                            else if (unit == AX5000TcHelper.AdvancedTuningUnit_rpm_mmpers)
                            {
                                string uiUnit = bRotary ? "rpm" : "mm/s";
                                this.SetParaUIUnit(nChn, item, wv, uiUnit);
                            }
                            else if (unit == AX5000TcHelper.AdvancedTuningUnit_0_0001kgm2_kg)
                            {
                                string uiUnit = bRotary ? "*0.0001 kgm^2" : "kg";
                                this.SetParaUIUnit(nChn, item, wv, uiUnit);
                            }
                        }
                    }
                }
                else  
                {
                    // Units already in rpm, rad/s^2 or rad/s^3 go straight to the rotary-to-linear
                    // step once group separators are removed; text that does not parse stays
                    // unchanged.
                    DynamicType dynamicType = GetDynamicType(unit);
                    if (dynamicType != DynamicType.Unknown)
                    {
                        double dVal;
                        if (double.TryParse(valDevice.Replace(paraData.NumberGroupSeparator, string.Empty), System.Globalization.NumberStyles.Any, curCulture, out dVal))
                        {
                            CheckAndConvertRotaryDynamicToLinearDynamic(nChn, item, wv, dVal, dynamicType, ref valDevice);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Formats a rotary value for display and records the matching unit label. The NC-unit path
        /// wins when it is enabled and a feed constant above double.Epsilon exists. Otherwise a
        /// linear motor on an axis type 0 parameter is converted to m-based units through the pole
        /// pair distance. Failing both, the rotary value is reformatted in its own unit.
        /// </summary>
        private void CheckAndConvertRotaryDynamicToLinearDynamic(int nChn, SoEDataItem soeDataItem, WhichValue wv ,double dVal_Dynamic_rot, DynamicType dynamicType,
            ref string valDevice)
        {
            bool bConverted = false;
            // Converted values are rounded to 2 significant digits; the rotary fallback below uses
            // fixed-point formats instead.
            int decPlaceNum = 2;
            if (this.ShowVeloAndAccelInNcUnit && ncwrapper != null) //show nc feedconstant in NC unit
            {
                double? nFeedConst = GetConfigedNcFeedConstant(nChn, wv);
                if (nFeedConst != null && (double)nFeedConst > double.Epsilon)
                {
                    if (dynamicType == DynamicType.Speed)
                    {
                        // rpm times the feed constant per revolution, divided by 60 seconds: 3000
                        // rpm with a feed constant of 10 gives 500 NC units/s.
                        double dVal_velo_line = dVal_Dynamic_rot * (double)nFeedConst / 60.0;
                        valDevice = dVal_velo_line.RoundToSignificantDigits(decPlaceNum).ToString(curCulture);
                        this.SetParaUIUnit(nChn, soeDataItem, wv, ncwrapper.CurrentUnit + "/s");
                    }
                    else if (dynamicType == DynamicType.Acceleration)
                    {
                        // Acceleration is in radians, so dividing by 2π turns it into revolutions
                        // before scaling: 2π rad/s² with a feed constant of 10 gives 10 units/s².
                        double dVal_Accel_line = dVal_Dynamic_rot * (double)nFeedConst / (2.0 * Math.PI);
                        valDevice = dVal_Accel_line.RoundToSignificantDigits(decPlaceNum).ToString(curCulture);
                        this.SetParaUIUnit(nChn, soeDataItem, wv, ncwrapper.CurrentUnit + "/s²");
                    }
                    else if (dynamicType == DynamicType.Jerk)
                    {
                        double dVal_Jerk_line = dVal_Dynamic_rot * (double)nFeedConst / (2.0 * Math.PI);
                        valDevice = dVal_Jerk_line.RoundToSignificantDigits(decPlaceNum).ToString(curCulture);
                        this.SetParaUIUnit(nChn, soeDataItem, wv, ncwrapper.CurrentUnit + "/s³");
                    }
                    // Set once the feed constant is valid, whatever the dynamic type, which skips
                    // the motor-kind path below.
                    bConverted = true;
                }
            }

            if (!bConverted)
            {
                double? convertedDynamic = null;
                if (ConvertDueToMotorKind)
                {
                    int axisType = (soeDataItem.Index & 0x7000) >> 12;
                    bool bRotary = true;
                    bool bOverWrite = true;
                    AX5000TcHelper.GetMotorConstructionTypeFromPara(soeDataMotorConstrutionType, nChn, wv,
                        curCulture, out bRotary, out bOverWrite);

                    // A linear conversion needs bOverWrite as well as a non-rotary motor, unlike
                    // the label-only branch in FromDeviceToUIValue.
                    if (bOverWrite && (!bRotary))
                    {
                        if (axisType == 0)
                        {
                            double? polePairDistInMM = AX5000TcHelper.GetPolePairDistanceInMMFromPara(soeDataPolePairDistance, nChn, wv,  curCulture);
                            if (polePairDistInMM != null && (double)polePairDistInMM > 0)
                            {
                                // The pole pair distance goes from mm to m, so the result is in
                                // m-based units.
                                convertedDynamic = AX5000TcHelper.ConvertRotaryDynamicToLinearDynamic(((double)polePairDistInMM) / 1000, dVal_Dynamic_rot, dynamicType);
                            }
                        }
                    }
                }
                if (convertedDynamic != null)
                {
                    valDevice = ((double)convertedDynamic).RoundToSignificantDigits(decPlaceNum).ToString(curCulture);
                    if (dynamicType == DynamicType.Speed)
                    {
                        this.SetParaUIUnit(nChn, soeDataItem, wv, "m/s");
                    }
                    else if (dynamicType == DynamicType.Acceleration)
                    {
                        this.SetParaUIUnit(nChn, soeDataItem, wv, "m/s²");
                    }
                    else if (dynamicType == DynamicType.Jerk)
                    {
                        this.SetParaUIUnit(nChn, soeDataItem, wv, "m/s³");
                    }
                }
                else
                {
                    // Uses the channel's decimal places; speed overrides this to whole rpm.
                    string format = string.Format("F{0}", soeDataItem.GetChnDecimalPlaces(nChn));
                    if (dynamicType == DynamicType.Speed)
                    {
                        format = "F0";
                        valDevice = dVal_Dynamic_rot.ToString(format, curCulture);
                        this.SetParaUIUnit(nChn, soeDataItem, wv, "rpm");
                    }
                    else if (dynamicType == DynamicType.Acceleration)
                    {
                        valDevice = dVal_Dynamic_rot.ToString(format, curCulture);
                        this.SetParaUIUnit(nChn, soeDataItem, wv, "rad/s²");
                    }
                    else if (dynamicType == DynamicType.Jerk)
                    {
                        valDevice = dVal_Dynamic_rot.ToString(format, curCulture);
                        this.SetParaUIUnit(nChn, soeDataItem, wv, "rad/s³");
                    }
                }
            }
        }


        /// <summary>
        /// Reverses FromDeviceToUIValue. valUI is parsed with group separators stripped, converted
        /// back to the rotary unit and, for raw speed units, on to device increments. Unparsable
        /// text or units with no rule leave valUI unchanged.
        /// </summary>
        public void FromUIToDeviceValue(int nChn, ParaData paraData, WhichValue wv, ref string valUI)
        {
            if (paraData is SoEDataItem)
            {
                SoEDataItem item = (SoEDataItem)paraData;
                string unit = item.GetChnUnit(nChn);
                if (wv == WhichValue.ActValue)
                {
                    unit = item.GetChnUnitAct(nChn);
                }

                if (string.Compare(unit, "rev/(2^30 ms)", true) == 0 || 
                    string.Compare(unit, "inc/(1024 ms)", true) == 0)
                {
                    double dVal;
                    if (double.TryParse(valUI.Replace(paraData.NumberGroupSeparator, string.Empty), System.Globalization.NumberStyles.Float, curCulture, out dVal))
                    {
                        // valUI now holds rpm, either converted from a linear or NC value or the
                        // original text when no conversion applied, so the second parse always
                        // reads rpm.
                        CheckAndConvertLinearDynamicToRotaryDynamic(nChn, item, wv, dVal, DynamicType.Speed, ref valUI);

                        dVal = 0;
                        if (double.TryParse(valUI.Replace(paraData.NumberGroupSeparator, string.Empty), System.Globalization.NumberStyles.Float, curCulture, out dVal))
                        {
                            // Inverse of the display factor: 1000 rpm gives 1000 × 2^30 / 60000 ≈
                            // 17895697.07, written as "17895697".
                            double convertedVal = dVal * (double)0x40000000 / 60000;
                            valUI = convertedVal.ToString("F0", curCulture);
                        }
                    }
                }
                else  
                {
                    DynamicType dynamicType = GetDynamicType(unit);
                    if (dynamicType != DynamicType.Unknown)
                    {
                        double dVal;
                        if (double.TryParse(valUI.Replace(paraData.NumberGroupSeparator, string.Empty), System.Globalization.NumberStyles.Float, curCulture, out dVal))
                        {
                            CheckAndConvertLinearDynamicToRotaryDynamic(nChn, item, wv, dVal, dynamicType, ref valUI);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rewrites only valUI and never records unit labels. Results are formatted with the
        /// channel's decimal places, not rounded to significant digits. When neither path applies,
        /// valUI keeps the user's number, which is then taken to be rotary already.
        /// </summary>
        private void CheckAndConvertLinearDynamicToRotaryDynamic(int nChn, SoEDataItem soeDataItem, WhichValue wv, double dVal_Dynamic_line, 
            DynamicType dynamicType, ref string valUI)
        {
            bool bConvertedSuccessfully = false;

            // A missing ncwrapper needs no check here, because GetConfigedNcFeedConstant returns
            // null without one.
            if (this.ShowVeloAndAccelInNcUnit) //show nc feedconstant in NC unit
            {
                double? nFeedConst = GetConfigedNcFeedConstant(nChn, wv);
                if (nFeedConst != null && (double)nFeedConst > double.Epsilon)
                {
                    string format = string.Format("F{0}", soeDataItem.GetChnDecimalPlaces(nChn));
                    if (dynamicType == DynamicType.Speed)
                    {
                        // Inverse of the display step: 500 units/s with a feed constant of 10
                        // gives 500 × 60 / 10 = 3000 rpm.
                        double dVal_Velocity_Rot = dVal_Dynamic_line * 60.0 / (double)nFeedConst;
                        valUI = dVal_Velocity_Rot.ToString(format, curCulture);
                    }
                    else if (dynamicType == DynamicType.Acceleration || dynamicType == DynamicType.Jerk)
                    {
                        // Acceleration and jerk share one factor: 10 units/s² with a feed constant
                        // of 10 gives 2π ≈ 6.28 rad/s².
                        double dVal_Acc_Jerk_Rot = dVal_Dynamic_line * 2.0 * Math.PI / (double)nFeedConst;
                        valUI = dVal_Acc_Jerk_Rot.ToString(format, curCulture);
                    }
                    bConvertedSuccessfully = true;
                }
            }

            if (!bConvertedSuccessfully && ConvertDueToMotorKind)
            {
                int axisType = (soeDataItem.Index & 0x7000) >> 12;
                bool bRotary = true;
                bool bOverWrite = true;
                AX5000TcHelper.GetMotorConstructionTypeFromPara(this.soeDataMotorConstrutionType, nChn, wv,
                    curCulture, out bRotary, out bOverWrite);

                if (bOverWrite && (!bRotary))
                {
                    if (axisType == 0)
                    {
                        double? polePairDistInMM = AX5000TcHelper.GetPolePairDistanceInMMFromPara(soeDataPolePairDistance, nChn, wv, curCulture);
                        if (polePairDistInMM != null && (double)polePairDistInMM > 0)
                        {
                            double? convertedValue = AX5000TcHelper.ConvertLinearDynamicToRotaryDynamic(((double)polePairDistInMM) / 1000, dVal_Dynamic_line, dynamicType);
                            if (convertedValue != null)
                            {
                                string format = string.Format("F{0}", soeDataItem.GetChnDecimalPlaces(nChn));
                                valUI = ((double)convertedValue).ToString(format, curCulture);
                            }
                        }
                    }
                }
            }
        }  

        /// <summary>
        /// Replaces strUnit only when a label has been recorded for this parameter, channel and
        /// value kind; otherwise the caller's unit stays.
        /// </summary>
        public void FromDeviceToUIUnit(int nChn, ParaData paraData, WhichValue wv, ref string strUnit)
        {
            if (paraData is SoEDataItem)
            {
                SoEDataItem item = (SoEDataItem)paraData;
                string uiUnit = GetParaUIUnit(nChn, item, wv);
                if (!string.IsNullOrEmpty(uiUnit))
                {
                    strUnit = uiUnit;
                }
            }
        }

        /// <summary>
        /// Computes the feed per motor revolution in NC units as the drive parameter's value in its
        /// unit, times the NC precision, divided by the NC unit factor; e.g. 5 with precision 2 and
        /// factor 1 gives 10. Returns null when the NC axis has no items, the drive parameter is
        /// missing or unreadable, or the unit factor is missing or not above double.Epsilon.
        /// </summary>
        private double? GetConfigedNcFeedConstant(int nChn, WhichValue wv)
        {
            if (ncwrapper != null && ncwrapper.Items != null && ncwrapper.Items.Count > 0 && soeDataDrvReso != null)
            {
                double? nFeedConstant = soeDataDrvReso.TryGetDoubleValueInUnit(nChn, wv, curCulture);

                if (nFeedConstant != null)
                {
                    double? ncPrecision = null;
                    double? ncUnitFactor = null;
                    if (ncwrapper.GetNcScaleFactor(NcAxisDefWrapper.NCWhichValue.CurrentValue, ref ncPrecision, ref ncUnitFactor) &&
                        ncPrecision != null && ncUnitFactor != null && (double)ncUnitFactor > double.Epsilon)
                    {
                        return (double)nFeedConstant * (double)ncPrecision / (double)ncUnitFactor;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Label store for one parameter, keyed by channel: one dictionary serves ActValue and the
        /// other serves every other WhichValue, so all non-actual value kinds share labels.
        /// </summary>
        class SoEDataItemUIUnit
        {
            internal SoEDataItem Item;

            Dictionary<int, string> ChnUIUnitDict = new Dictionary<int, string>();
            Dictionary<int, string> ChnActUIUnitDict = new Dictionary<int, string>();
            
            /// <summary>
            /// Adds or overwrites the label; entries are never removed, so a label stays until a
            /// later conversion replaces it.
            /// </summary>
            internal void SetUIUnit(int nChn, WhichValue wv, string uiUnit)
            {
                if (wv == WhichValue.ActValue)
                {
                    if (ChnActUIUnitDict.ContainsKey(nChn))
                    {
                        ChnActUIUnitDict[nChn] = uiUnit;
                    }
                    else
                    {
                        ChnActUIUnitDict.Add(nChn, uiUnit);
                    }
                }
                else
                {
                    if (ChnUIUnitDict.ContainsKey(nChn))
                    {
                        ChnUIUnitDict[nChn] = uiUnit;
                    }
                    else
                    {
                        ChnUIUnitDict.Add(nChn, uiUnit);
                    }
                }
            }

            /// <summary>
            /// Returns null when no label was recorded, which FromDeviceToUIUnit treats as keep the
            /// device unit.
            /// </summary>
            internal string GetUIUnit(int nChn, WhichValue wv)
            {
                if (wv == WhichValue.ActValue)
                {
                    if (ChnActUIUnitDict.ContainsKey(nChn))
                    {
                        return ChnActUIUnitDict[nChn];
                    }
                }
                else
                {
                    if (ChnUIUnitDict.ContainsKey(nChn))
                    {
                        return ChnUIUnitDict[nChn];
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Searched linearly and matched by GetPath(true), so different SoEDataItem objects with
        /// the same path share one entry.
        /// </summary>
        List<SoEDataItemUIUnit> paraUIUnitList = new List<SoEDataItemUIUnit>();

        private void SetParaUIUnit(int nChn, SoEDataItem item, WhichValue wv, string uiUnit)
        {
            SoEDataItemUIUnit paraUIUnit = paraUIUnitList.FirstOrDefault(p => p.Item != null && p.Item.GetPath(true) == item.GetPath(true));
            if (paraUIUnit == null)
            {
                paraUIUnit = new SoEDataItemUIUnit() { Item = item };
                paraUIUnitList.Add(paraUIUnit);
            }
            paraUIUnit.SetUIUnit(nChn, wv, uiUnit);
        }

        private string GetParaUIUnit(int nChn, SoEDataItem item, WhichValue wv)
        {
            SoEDataItemUIUnit paraUIUnit = paraUIUnitList.FirstOrDefault(p => p.Item != null && p.Item.GetPath(true) == item.GetPath(true));
            if (paraUIUnit != null)
            {
                return paraUIUnit.GetUIUnit(nChn, wv);
            }
            return null;
        }


        /// <summary>
        /// Returns null for every channel and parameter.
        /// </summary>
        public string GetConvertInfo(int nChn, ParaData paraData)
        {
            return null;
        }
    }
}
