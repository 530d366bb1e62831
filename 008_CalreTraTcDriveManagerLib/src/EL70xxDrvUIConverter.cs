/*
 * Presents the CoE item at index 0x8011, subindex 2, as a time Tn in seconds instead of its device
 * value, and converts entered times back. Both directions combine the value with the Kp read from
 * a second CoE item passed to the constructor. Without that item, or when a value does not parse
 * or is not positive, the string is passed through unchanged. FromDeviceToUIValue records the unit
 * "s" only on a successful conversion, and FromDeviceToUIUnit later reads that stored unit back,
 * so the value must be converted before the unit is requested.
 */
namespace CalreTra.TcDriveManagerLib
{
    using System;
    using System.Globalization;

    /// <summary>
    /// 针对 EL70x1, 在UI上显示Tn(s) 但设备却只认识CA2-Kp 需要对其数据进行转换
    /// </summary>
    internal class EL70xxDrvUIConverter : CoEParaUIUnitHelper, IDMDrvUIConverter
    {
        /// <summary>
        /// Source of the Kp used in both conversions; may be null, which turns value conversion
        /// off.
        /// </summary>
        CoEDataItem coeDataItemICtrlKp = null;

        public EL70xxDrvUIConverter(CultureInfo curCulture, CoEDataItem coeDataItemICtrlKp)
            : base(curCulture)
        {
            this.coeDataItemICtrlKp = coeDataItemICtrlKp;
        }

        public void FromDeviceToUIUnit(int nChn, ParaData paraData, WhichValue wv, ref string strUnit)
        {
            if (paraData is CoEDataItem)
            {
                CoEDataItem coeDataItem = (CoEDataItem)paraData;
                if (coeDataItem.Index == 0x8011 && coeDataItem.SubIndex == 2)
                {
                    var paraUIUnit = GetParaUIUnit(nChn, (CoEDataItem)paraData, wv);
                    if (!string.IsNullOrEmpty(paraUIUnit))
                    {
                        strUnit = paraUIUnit;
                    }
                }
            }
        }

        public void FromDeviceToUIValue(int nChn, ParaData paraData, WhichValue wv, ref string valDevice)
        {
            if (coeDataItemICtrlKp != null && paraData != null && paraData is CoEDataItem)
            {
                CoEDataItem coeDataItem = (CoEDataItem)paraData;
                if (coeDataItem.Index == 0x8011 && coeDataItem.SubIndex == 2)
                {
                    double valueEL70xx = 0;

                    // Group separators are stripped so the text parses as a plain number in
                    // curCulture.
                    if (double.TryParse(valDevice.Replace(paraData.NumberGroupSeparator, string.Empty), NumberStyles.Any, curCulture, out valueEL70xx))
                    {
                        double? valCA32_3 = coeDataItemICtrlKp.TryGetDoubleValueInUnit(wv, curCulture, true);
                        if (valueEL70xx > double.Epsilon && valCA32_3 != null)
                        {
                            var valCA32_3_2 = valCA32_3.Value;
                            // When the Kp item has no display unit its value is divided by 10
                            // before use, the same way in both directions.
                            if (string.IsNullOrEmpty(coeDataItemICtrlKp.DisplayUnit))
                            {
                                valCA32_3_2 = valCA32_3.Value / 10;
                            }

                            // Tn = Kp / device * 1.7 / 1000; e.g. Kp 20 and device value 34 give
                            // 20 / 34 * 1.7 = 1, so 0.001 s.
                            var valTiIncrement = (valCA32_3_2 / valueEL70xx) * 1.7;
                            var valTI = valTiIncrement / 1000;
                            valDevice = valTI.ToString(curCulture);
                            SetParaUIUnit(nChn, coeDataItem, wv, "s");
                        }
                    }
                }
            }
        }

        public void FromUIToDeviceValue(int nChn, ParaData paraData, WhichValue wv, ref string valUI)
        {
            if (coeDataItemICtrlKp != null && paraData != null && paraData is CoEDataItem)
            {
                CoEDataItem coeDataItem = (CoEDataItem)paraData;
                if (coeDataItem.Index == 0x8011 && coeDataItem.SubIndex == 2)
                {
                    var valueTi = 0d;
                    if (double.TryParse(valUI.Replace(paraData.NumberGroupSeparator, string.Empty),
                        NumberStyles.Any, curCulture, out valueTi))
                    {
                        double? valCA32_3 = coeDataItemICtrlKp.TryGetDoubleValueInUnit(wv, curCulture, true);
                        if (valueTi > double.Epsilon && valCA32_3 != null)
                        {
                            var valCA32_3_2 = valCA32_3.Value;
                            if (string.IsNullOrEmpty(coeDataItemICtrlKp.DisplayUnit))
                            {
                                valCA32_3_2 = valCA32_3.Value / 10;
                            }

                            // Inverse of the device-to-UI formula: Tn 0.001 s with Kp 20 gives 20
                            // / 1 * 1.7 = 34, the original device value.
                            var valKp = (valCA32_3_2 / (valueTi * 1000)) * 1.7;
                            valUI = valKp.ToString(curCulture);
                        }
                    }
                }
            }
        }

        public string GetConvertInfo(int nChn, ParaData paraData)
        {
            if (paraData is CoEDataItem)
            {
                CoEDataItem coeDataItem = (CoEDataItem)paraData;
                if (coeDataItem.Index == 0x8011 && coeDataItem.SubIndex == 2)
                {
                    // Suffix marking that this item is shown converted; every other item gets
                    // null.
                    return " => Tn";
                }
            }
            return null;
        }
    }
}
