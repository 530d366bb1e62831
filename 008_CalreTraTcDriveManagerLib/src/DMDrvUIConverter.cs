/*
 * Converts drive velocity, acceleration and jerk values between device units and NC axis units for
 * display and entry, and records which unit each converted parameter should show. A parameter's
 * display unit is sorted as rotary or linear speed, acceleration or jerk. Rotary values are scaled
 * with a feed constant derived from a drive resolution parameter, optional feedback gear ratio
 * parameters and the NC scale factor. Linear values only switch between m and mm. The unit base
 * class keeps the per-parameter unit text that the device-to-UI conversion writes and that the
 * unit query reads back, so the unit query reflects the most recent value conversion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq;
using System.Xml.XPath;
using System.Net.NetworkInformation;
using System.Globalization;

namespace CalreTra.TcDriveManagerLib
{
    internal class AX8000DrvUIConverter : CoEParaUIUnitHelper, IDMDrvUIConverter
    {
        CoEDataItem coeDataDrvReso;
        CoEDataItem coeDataItemGearRatioFb1_Rm;
        CoEDataItem coeDataItemGearRatioFb1_Rg;

        NcAxisDefWrapper ncwrapper;


        /// <summary>
        /// Comparisons ignore case and accept both superscript and caret exponents; rpm is rotary
        /// speed, °/s² or °/s^2 is acceleration, and m/s is linear speed. Any other text, including
        /// plain °/s, gives Unknown and leaves the flag as the caller set it.
        /// </summary>
        private DynamicType GetDynamicType(string unit, ref bool isRotory)
        {
            DynamicType retval = DynamicType.Unknown;

            //For rotary
            if (string.Compare(unit, "rpm", true) == 0 || string.Compare(unit, "°/s²", true) == 0 || string.Compare(unit, "°/s³", true) == 0 || string.Compare(unit, "°/s^2", true) == 0 || string.Compare(unit, "°/s^3", true) == 0)
            {
                isRotory = true;
                retval = DynamicType.Speed;
                if (string.Compare(unit, "°/s²", true) == 0 || string.Compare(unit, "°/s^2", true) == 0)
                {
                    retval = DynamicType.Acceleration;
                }
                else if (string.Compare(unit, "°/s³", true) == 0 || string.Compare(unit, "°/s^3", true) == 0)
                {
                    retval = DynamicType.Jerk;
                }
            }

            //For linear
            else if (string.Compare(unit, "m/s", true) == 0 || string.Compare(unit, "m/s²", true) == 0 || string.Compare(unit, "m/s³", true) == 0 || string.Compare(unit, "m/s^2", true) == 0 || string.Compare(unit, "m/s^3", true) == 0)
            {
                isRotory = false;
                retval = DynamicType.Speed;
                if (string.Compare(unit, "m/s²", true) == 0 || string.Compare(unit, "m/s^2", true) == 0)
                {
                    retval = DynamicType.Acceleration;
                }
                else if (string.Compare(unit, "m/s³", true) == 0 || string.Compare(unit, "m/s^3", true) == 0)
                {
                    retval = DynamicType.Jerk;
                }
            }
            return retval;
        }

        /// <summary>
        /// The three parameter items and the NC wrapper may be null; the methods then skip the
        /// scaling that needs them.
        /// </summary>
        public AX8000DrvUIConverter(CultureInfo curCulture, CoEDataItem coeDataDrvReso, CoEDataItem coeDataItemGearRatioFb1_Rm, CoEDataItem coeDataItemGearRatioFb1_Rg, NcAxisDefWrapper ncwrapper) : base(curCulture)
        {
            this.coeDataDrvReso = coeDataDrvReso;
            this.coeDataItemGearRatioFb1_Rm = coeDataItemGearRatioFb1_Rm;
            this.coeDataItemGearRatioFb1_Rg = coeDataItemGearRatioFb1_Rg;
            this.ncwrapper = ncwrapper;
        }

        #region IDMDrvUIConverter Members

        /// <summary>
        /// When false, every conversion leaves the value and unit as the device gives them.
        /// </summary>
        public bool ShowVeloAndAccelInNcUnit { get; set; }

        /// <summary>
        /// Returns NC units per motor revolution, or null when the NC wrapper has no items, the
        /// resolution parameter is missing or unreadable, or the NC scale factor is unavailable.
        /// </summary>
        private double? GetConfigedNcFeedConstant(int nChn, WhichValue wv)
        {
            if (ncwrapper != null && ncwrapper.Items != null && ncwrapper.Items.Count > 0 && coeDataDrvReso != null)
            {
                double? val = coeDataDrvReso.TryGetDoubleValueInUnit(wv, curCulture, true);
                if (val != null)
                {
                    double counterValue = 1;
                    // A resolution of zero or below is replaced by 2^32 and then divided by the
                    // Rm/Rg gear ratio, provided both values are readable and Rg is positive;
                    // otherwise the divisor stays 1.
                    if (val <= double.Epsilon)
                    {
                        val = Math.Pow(2, 32);
                        if (coeDataItemGearRatioFb1_Rg != null && coeDataItemGearRatioFb1_Rm != null)
                        {
                            double? rmVal = coeDataItemGearRatioFb1_Rm.TryGetDoubleValueInUnit(wv, curCulture, true);
                            double? rgVal = coeDataItemGearRatioFb1_Rg.TryGetDoubleValueInUnit(wv, curCulture, true);
                            if (rmVal != null && rgVal != null && rgVal.Value > double.Epsilon)
                            {
                                counterValue = rmVal.Value / rgVal.Value;
                            }
                        }

                    }
                    double? ncScale = null;
                    double? unitScale = null;
                    // The NC scale is always read from the current value, whatever value kind the
                    // caller asked about.
                    if (ncwrapper.GetNcScaleFactor(NcAxisDefWrapper.NCWhichValue.CurrentValue, ref ncScale, ref unitScale))
                    {
                        if (ncScale != null && unitScale != null && unitScale.Value > double.Epsilon)
                        {
                            // Example: resolution 360, ncScale 1, unitScale 1 and divisor 1 give
                            // 360 × 1 / 1 / 1 = 360 units per revolution.
                            double scale = ncScale.Value / unitScale.Value / counterValue;
                            return val.Value * scale;
                        }
                    }


                }
            }
            return null;
        }

        /// <summary>
        /// Overrides the unit text only if an earlier value conversion stored one; otherwise the
        /// caller's unit stays.
        /// </summary>
        public void FromDeviceToUIUnit(int nChn, ParaData paraData, WhichValue wv, ref string strUnit)
        {
            if (paraData is CoEDataItem)
            {
                string paraUIUnit = GetParaUIUnit(nChn, (CoEDataItem)paraData, wv);
                if (!String.IsNullOrEmpty(paraUIUnit))
                {
                    strUnit = paraUIUnit;
                }
            }
        }


        /// <summary>
        /// Rewrites the device value string in NC units when the option is on and the parameter's
        /// unit is a known dynamic type. The value is left unchanged when parsing fails or, for
        /// rotary values, when no positive feed constant exists.
        /// </summary>
        public void FromDeviceToUIValue(int nChn, ParaData paraData, WhichValue wv, ref string valDevice)
        {

            if (paraData is CoEDataItem)
            {
                CoEDataItem coeItem = paraData as CoEDataItem;
                string unit = coeItem.DisplayUnit;

                // A unit stored by an earlier call is cleared; it is set again below only when the value is converted.
                // Only the set and actual values, whose units are shown, clear it.
                if ((wv == WhichValue.SetValue || wv == WhichValue.ActValue) && GetParaUIUnit(nChn, coeItem, wv) != null)
                {
                    SetParaUIUnit(nChn, coeItem, wv, null);
                }

                // Actual values carry their own display unit, so the type is judged from that one.
                if (wv == WhichValue.ActValue)
                {
                    unit = coeItem.DisplayUnitAct;
                }

                if (ShowVeloAndAccelInNcUnit && ncwrapper != null)
                {
                    bool isRotory = true;
                    DynamicType dType = GetDynamicType(unit, ref isRotory);

                    if (dType != DynamicType.Unknown)
                    {

                        if (isRotory)// rota
                        {
                            double? nFeedConstantNc = GetConfigedNcFeedConstant(nChn, wv);

                            double dValDevice = 0;

                            // Group separators are removed before parsing so values such as 1,500
                            // parse as 1500 under the current culture.
                            if (nFeedConstantNc != null && nFeedConstantNc.Value > double.Epsilon && Double.TryParse(valDevice.Replace(paraData.NumberGroupSeparator, String.Empty), NumberStyles.Any, curCulture, out dValDevice))
                            {
                                //Speed
                                if (dType == DynamicType.Speed)
                                {
                                    // Revolutions per minute become units per second; with a feed
                                    // constant of 360, 3000 rpm gives 3000 × 360 / 60 = 18000.
                                    double valInNC = dValDevice * nFeedConstantNc.Value / 60;
                                    valDevice = valInNC.ToString(curCulture);

                                    SetParaUIUnit(nChn, coeItem, wv, ncwrapper.CurrentUnit + "/s");
                                }
                                //Acceleration,Jerk
                                else
                                {
                                    // Degree-based values become units by dividing by 360 degrees
                                    // per revolution; with a feed constant of 360 the number is
                                    // unchanged.
                                    double valInNC = dValDevice * nFeedConstantNc.Value / 360;
                                    valDevice = valInNC.ToString(curCulture);
                                    if (dType == DynamicType.Acceleration)
                                    {
                                        SetParaUIUnit(nChn, coeItem, wv, ncwrapper.CurrentUnit + "/s²");
                                    }
                                    else if (dType == DynamicType.Jerk)
                                    {
                                        SetParaUIUnit(nChn, coeItem, wv, ncwrapper.CurrentUnit + "/s³");
                                    }
                                }
                            }//end val

                        }
                        else//linear
                        {
                            // Only an NC unit of exactly mm rescales, so 0.5 m/s shows as 500
                            // mm/s; any other unit keeps the number and only swaps the unit text.
                            double devToNCScale = 1;
                            if (ncwrapper.CurrentUnit == "mm")
                            {
                                devToNCScale = 1000;
                            }

                            double dValDevice = 0;

                            if (Double.TryParse(valDevice.Replace(paraData.NumberGroupSeparator, String.Empty), NumberStyles.Any, curCulture, out dValDevice))
                            {
                                double valInNC = dValDevice * devToNCScale;
                                valDevice = valInNC.ToString(curCulture);

                                //Speed
                                if (dType == DynamicType.Speed)
                                {
                                    SetParaUIUnit(nChn, coeItem, wv, ncwrapper.CurrentUnit + "/s");
                                }//Acceleration,Jerk
                                else if (dType == DynamicType.Acceleration)
                                {
                                    SetParaUIUnit(nChn, coeItem, wv, ncwrapper.CurrentUnit + "/s²");
                                }
                                else if (dType == DynamicType.Jerk)
                                {
                                    SetParaUIUnit(nChn, coeItem, wv, ncwrapper.CurrentUnit + "/s³");
                                }
                            }
                        }//end Linear
                    }

                }

            }
        }

        /// <summary>
        /// Reverses the device-to-UI scaling so an entered NC value becomes a device value, with
        /// the same unit selection and the same fallback of leaving the string unchanged. It
        /// expects a CoE parameter item.
        /// </summary>
        public void FromUIToDeviceValue(int nChn, ParaData paraData, WhichValue wv, ref string valUI)
        {
            CoEDataItem coeItem = paraData as CoEDataItem;
            string unit = coeItem.DisplayUnit;

            if (wv == WhichValue.ActValue)
            {
                unit = coeItem.DisplayUnitAct;
            }

            if (ShowVeloAndAccelInNcUnit && ncwrapper != null)
            {
                bool isRotory = true;
                DynamicType dType = GetDynamicType(unit, ref isRotory);
                if (dType != DynamicType.Unknown)
                {
                    if (isRotory)//rota
                    {
                        //convert to device
                        double dValUI = 0;
                        // Parses with Float style, which does not allow group separators; they are
                        // stripped first.
                        if (Double.TryParse(valUI.Replace(paraData.NumberGroupSeparator, String.Empty), NumberStyles.Float, curCulture, out dValUI))
                        {
                            double? nFeedConstantNc = GetConfigedNcFeedConstant(nChn, wv);

                            if (nFeedConstantNc != null && nFeedConstantNc.Value > double.Epsilon)
                            {
                                if (dType == DynamicType.Speed)
                                {
                                    //Speed
                                    double valInDev = dValUI * 60 / nFeedConstantNc.Value;
                                    valUI = valInDev.ToString(curCulture);
                                }
                                else if (dType == DynamicType.Acceleration || dType == DynamicType.Jerk)
                                {
                                    //Acceleration & Jerk
                                    double valInDev = dValUI * 360 / nFeedConstantNc.Value;
                                    valUI = valInDev.ToString(curCulture);
                                }
                            }
                        }
                    }
                    else
                    {
                        double dValUI = 0;
                        if (Double.TryParse(valUI.Replace(paraData.NumberGroupSeparator, String.Empty), NumberStyles.Float, curCulture, out dValUI))
                        {
                            double ncToDevUnit = 1;
                            if (ncwrapper.CurrentUnit == "mm")
                            {
                                ncToDevUnit = 1000;
                            }
                            // 500 entered in mm/s returns 0.5 m/s to the device.
                            double valInDev = dValUI / ncToDevUnit;
                            valUI = valInDev.ToString(curCulture);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// No conversion description is offered for this drive family.
        /// </summary>
        public string GetConvertInfo(int nChn, ParaData paraData)
        {
            return null;
        }
        #endregion
    }

    /// <summary>
    /// Keeps the UI unit text of parameters whose values were converted, looked up by the item's
    /// display path in the current culture.
    /// </summary>
    internal class CoEParaUIUnitHelper
    {
        protected CultureInfo curCulture = CultureInfo.InvariantCulture;

        public CoEParaUIUnitHelper(CultureInfo curCulture)
        {
            this.curCulture = curCulture;
        }

        /// <summary>
        /// Stores one unit for actual values and one for every other value kind, replacing any
        /// earlier text on each set.
        /// </summary>
        class CoEDataItemUIUnit
        {
            internal CoEDataItem Item;

            string ChnUIUnitDict;
            string ChnActUIUnitDict;

            internal void SetUIUnit(int nChn, WhichValue wv, string uiUnit)
            {
                if (wv == WhichValue.ActValue)
                {
                    ChnActUIUnitDict = uiUnit;
                }
                else
                {
                    ChnUIUnitDict = uiUnit;
                }
            }

            internal string GetUIUnit(int nChn, WhichValue wv)
            {
                if (wv == WhichValue.ActValue)
                {
                    return ChnActUIUnitDict;
                }
                else
                {
                    return ChnUIUnitDict;
                }
            }
        }

        //Collect all parameter related with direct conversion between device value and UI Value. 
        List<CoEDataItemUIUnit> paraUIUnitList = new List<CoEDataItemUIUnit>();

        /// <summary>
        /// Items are matched by display path, so different item objects with the same path share
        /// one entry; a new entry is added the first time a path is seen.
        /// </summary>
        protected void SetParaUIUnit(int nChn, CoEDataItem item, WhichValue wv, string uiUnit)
        {
            //Update ParaUIList
            CoEDataItemUIUnit findItem = paraUIUnitList.FirstOrDefault(p => p.Item != null && p.Item.GetDisplayPath(curCulture) == item.GetDisplayPath(curCulture));
            if (findItem == null)
            {
                findItem = new CoEDataItemUIUnit() { Item = item };
                paraUIUnitList.Add(findItem);
            }
            findItem.SetUIUnit(nChn, wv, uiUnit);
        }

        protected string GetParaUIUnit(int nChn, CoEDataItem item, WhichValue wv)
        {
            // Linear search of the list; a path never set returns null, as does a stored null
            // unit.
            CoEDataItemUIUnit findItem = paraUIUnitList.FirstOrDefault(p => p.Item != null && p.Item.GetDisplayPath(curCulture) == item.GetDisplayPath(curCulture));
            if (findItem != null)
            {
                return findItem.GetUIUnit(nChn, wv);
            }
            return null;
        }
    }
}
