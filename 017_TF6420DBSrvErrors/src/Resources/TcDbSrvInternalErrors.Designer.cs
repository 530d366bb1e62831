namespace TF6420DBSrv.Errors.Resources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class TcDbSrvInternalErrors {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal TcDbSrvInternalErrors() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("TF6420DBSrv.Errors.Resources.TcDbSrvInternalErrors", typeof(TcDbSrvInternalErrors).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string Err_AutologStarted {
            get {
                return ResourceManager.GetString("Err_AutologStarted", resourceCulture);
            }
        }
        
        public static string Err_ErrorLogWrongFormat {
            get {
                return ResourceManager.GetString("Err_ErrorLogWrongFormat", resourceCulture);
            }
        }
        
        public static string Err_ExecutionTimeOut {
            get {
                return ResourceManager.GetString("Err_ExecutionTimeOut", resourceCulture);
            }
        }
        
        public static string Err_FBDBReadValueNull {
            get {
                return ResourceManager.GetString("Err_FBDBReadValueNull", resourceCulture);
            }
        }
        
        public static string Err_FeatureNotSupported {
            get {
                return ResourceManager.GetString("Err_FeatureNotSupported", resourceCulture);
            }
        }
        
        public static string Err_Init_Autologgroups {
            get {
                return ResourceManager.GetString("Err_Init_Autologgroups", resourceCulture);
            }
        }
        
        public static string Err_InvalidParameter {
            get {
                return ResourceManager.GetString("Err_InvalidParameter", resourceCulture);
            }
        }
        
        public static string Err_InvalidParameterSize {
            get {
                return ResourceManager.GetString("Err_InvalidParameterSize", resourceCulture);
            }
        }
        
        public static string Err_NoDataAvailable {
            get {
                return ResourceManager.GetString("Err_NoDataAvailable", resourceCulture);
            }
        }
        
        public static string Err_NoOpenAdsDevCon {
            get {
                return ResourceManager.GetString("Err_NoOpenAdsDevCon", resourceCulture);
            }
        }
        
        public static string Err_NoOpenDBCon {
            get {
                return ResourceManager.GetString("Err_NoOpenDBCon", resourceCulture);
            }
        }
        
        public static string Err_NoOrTooManyMetaDataEntries {
            get {
                return ResourceManager.GetString("Err_NoOrTooManyMetaDataEntries", resourceCulture);
            }
        }
        
        public static string Err_NoTableName {
            get {
                return ResourceManager.GetString("Err_NoTableName", resourceCulture);
            }
        }
        
        public static string Err_NoValidSymbolType {
            get {
                return ResourceManager.GetString("Err_NoValidSymbolType", resourceCulture);
            }
        }
        
        public static string Err_NullValues_N_A {
            get {
                return ResourceManager.GetString("Err_NullValues_N_A", resourceCulture);
            }
        }
        
        public static string Err_PLCDBCmdNoParameterInList {
            get {
                return ResourceManager.GetString("Err_PLCDBCmdNoParameterInList", resourceCulture);
            }
        }
        
        public static string Err_PLCDBCmdNoValueInList {
            get {
                return ResourceManager.GetString("Err_PLCDBCmdNoValueInList", resourceCulture);
            }
        }
        
        public static string Err_PLCDBWriteValueNotFound {
            get {
                return ResourceManager.GetString("Err_PLCDBWriteValueNotFound", resourceCulture);
            }
        }
        
        public static string Err_TargetSymbolNotFound {
            get {
                return ResourceManager.GetString("Err_TargetSymbolNotFound", resourceCulture);
            }
        }
        
        public static string Err_UnknownADSDevID {
            get {
                return ResourceManager.GetString("Err_UnknownADSDevID", resourceCulture);
            }
        }
        
        public static string Err_UnknownAutoLogGrpID {
            get {
                return ResourceManager.GetString("Err_UnknownAutoLogGrpID", resourceCulture);
            }
        }
        
        public static string Err_UnknownDBID {
            get {
                return ResourceManager.GetString("Err_UnknownDBID", resourceCulture);
            }
        }
        
        public static string Err_UnknownInternal {
            get {
                return ResourceManager.GetString("Err_UnknownInternal", resourceCulture);
            }
        }
        
        public static string Err_UnknownSymbolListID {
            get {
                return ResourceManager.GetString("Err_UnknownSymbolListID", resourceCulture);
            }
        }
        
        public static string Err_UnknownTableID {
            get {
                return ResourceManager.GetString("Err_UnknownTableID", resourceCulture);
            }
        }
        
        public static string Err_WrongParameterSizeAdsDevice {
            get {
                return ResourceManager.GetString("Err_WrongParameterSizeAdsDevice", resourceCulture);
            }
        }
        
        public static string Err_XMLDB_NoXMLTable {
            get {
                return ResourceManager.GetString("Err_XMLDB_NoXMLTable", resourceCulture);
            }
        }
        
        public static string Msg_NoError {
            get {
                return ResourceManager.GetString("Msg_NoError", resourceCulture);
            }
        }
    }
}
