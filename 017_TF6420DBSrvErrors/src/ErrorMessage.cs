using TF6420DBSrv.Errors.Resources;

namespace TF6420DBSrv.Errors
{
    /// <summary>Turns a database-server result code into a readable text.</summary>
    public class ErrorMessage
    {
        /// <summary>Texts of the internal codes, the code being the index (the configuration's lists
        /// report unknown ids with 3, 4, 18, 19 and 20).</summary>
        private static readonly string[] InternalKeys =
        {
            "Msg_NoError", "Err_UnknownInternal", "Err_InvalidParameter", "Err_UnknownDBID",
            "Err_UnknownADSDevID", "Err_InvalidParameterSize", "Err_NoOpenDBCon", "Err_NoOpenAdsDevCon",
            "Err_TargetSymbolNotFound", "Err_NoValidSymbolType", "Err_NoTableName", "Err_NoDataAvailable",
            "Err_ExecutionTimeOut", "Err_FeatureNotSupported", "Err_AutologStarted", "Err_Init_Autologgroups",
            "Err_ErrorLogWrongFormat", "Err_FBDBReadValueNull", "Err_UnknownAutoLogGrpID", "Err_UnknownTableID",
            "Err_UnknownSymbolListID", "Err_NoOrTooManyMetaDataEntries", "Err_NullValues_N_A",
            "Err_PLCDBCmdNoParameterInList", "Err_PLCDBCmdNoValueInList", "Err_PLCDBWriteValueNotFound",
            "Err_WrongParameterSizeAdsDevice", "Err_XMLDB_NoXMLTable"
        };

        public string GetErrorMsg(HRESULT hr)
        {
            // A zero result means success whatever its facility, so it is checked before the
            // facility switch.
            if (hr.Value == 0)
                return TcDbSrvInternalErrors.Msg_NoError;
            switch (hr.Facility)
            {
                // These facilities have no text table here, so the number and the full result are
                // shown instead.
                case HRESULT.E_Facility.eTcDBSrv_DB:
                    return string.Format("Database error {0} ({1})", hr.Code, hr);
                case HRESULT.E_Facility.eTcDBSrv_ADSDev:
                    return string.Format("ADS error {0} ({1})", hr.Code, hr);
                case HRESULT.E_Facility.eTcDbSrv_NoSqlDB:
                    return string.Format("NoSQL database error {0} ({1})", hr.Code, hr);
                default:
                    // Codes past the table's 28 entries (0 to 27) fall back to the
                    // unknown-internal text. For example, code 40 is shown as unknown.
                    string key = hr.Code < InternalKeys.Length ? InternalKeys[hr.Code] : "Err_UnknownInternal";
                    // Keys must match the resource entries, since a key missing there gives null.
                    return TcDbSrvInternalErrors.ResourceManager.GetString(key, TcDbSrvInternalErrors.Culture);
            }
        }
    }
}
