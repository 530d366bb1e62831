namespace TwinCAT.Measurement.Scope.API.Properties {
    using System;
    
    
    public partial class Resource {
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Show Series in Chart (Min/Max over Actual Chart Resolution) ähnelt.
        /// </summary>
        public static string MinMaxStyle_ShowMin_DisplayName {
            get {
                return ResourceManager.GetString("MinMaxStyle.ShowMin.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Configuration to Connect ähnelt.
        /// </summary>
        public static string MqttAcquisition_ConnectionSettings_Description {
            get {
                return ResourceManager.GetString("MqttAcquisition.ConnectionSettings.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Connection Settings ähnelt.
        /// </summary>
        public static string MqttAcquisition_ConnectionSettings_DisplayName {
            get {
                return ResourceManager.GetString("MqttAcquisition.ConnectionSettings.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die [Measurement] mqttconfig for &apos;{0}&apos; is not supported. ähnelt.
        /// </summary>
        public static string MqttAcquisition_Description_DataAccessmode___0___not_supported_ {
            get {
                return ResourceManager.GetString("MqttAcquisition_Description_DataAccessmode___0___not_supported_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Host to Connect ähnelt.
        /// </summary>
        public static string MqttAcquisition_Host_Description {
            get {
                return ResourceManager.GetString("MqttAcquisition.Host.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Host ähnelt.
        /// </summary>
        public static string MqttAcquisition_Host_DisplayName {
            get {
                return ResourceManager.GetString("MqttAcquisition.Host.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Definition of acquired data Records ähnelt.
        /// </summary>
        public static string MqttAcquisition_Records_Description {
            get {
                return ResourceManager.GetString("MqttAcquisition.Records.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Records ähnelt.
        /// </summary>
        public static string MqttAcquisition_Records_DisplayName {
            get {
                return ResourceManager.GetString("MqttAcquisition.Records.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Symbol Name of current Channel ähnelt.
        /// </summary>
        public static string MqttAcquisition_SymbolName_Description {
            get {
                return ResourceManager.GetString("MqttAcquisition.SymbolName.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Symbol Name ähnelt.
        /// </summary>
        public static string MqttAcquisition_SymbolName_DisplayName {
            get {
                return ResourceManager.GetString("MqttAcquisition.SymbolName.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Topic to Connect ähnelt.
        /// </summary>
        public static string MqttAcquisition_Topic_Description {
            get {
                return ResourceManager.GetString("MqttAcquisition.Topic.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Topic ähnelt.
        /// </summary>
        public static string MqttAcquisition_Topic_DisplayName {
            get {
                return ResourceManager.GetString("MqttAcquisition.Topic.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die For known PLC Symbols shows start address of value here ähnelt.
        /// </summary>
        public static string MqttAcquisition_ValueByteOffset_Description {
            get {
                return ResourceManager.GetString("MqttAcquisition.ValueByteOffset.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Value Byte Offset ähnelt.
        /// </summary>
        public static string MqttAcquisition_ValueByteOffset_DisplayName {
            get {
                return ResourceManager.GetString("MqttAcquisition.ValueByteOffset.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ähnelt.
        /// </summary>
        public static string NewsInformation {
            get {
                return ResourceManager.GetString("NewsInformation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Cannot analyze data with actual resolution! GDI renderer does not support this aplication. Using &apos;Min/Max&apos; Chart style instead. ähnelt.
        /// </summary>
        public static string No_Bar_With_GDI_And_Log {
            get {
                return ResourceManager.GetString("No_Bar_With_GDI_And_Log", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Record data contains direct referenced timestamps which cannot be displayed with &apos;GDI&apos; renderer. Using Max-Min chartstyle instead. ähnelt.
        /// </summary>
        public static string No_Bar_With_GDI_And_Log_Autoresolved {
            get {
                return ResourceManager.GetString("No_Bar_With_GDI_And_Log_Autoresolved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die &lt;Include no marker tables&gt; ähnelt.
        /// </summary>
        public static string NoMarkerTableScrollData_NoMarkerTableScrollData_Include_no_MarkerTables {
            get {
                return ResourceManager.GetString("NoMarkerTableScrollData_NoMarkerTableScrollData_Include_no_MarkerTables", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die &lt;None&gt; ähnelt.
        /// </summary>
        public static string NoMarkerTableScrollData_NoMarkerTableScrollData_None {
            get {
                return ResourceManager.GetString("NoMarkerTableScrollData_NoMarkerTableScrollData_None", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Type of an &apos;Opc&apos; variable ähnelt.
        /// </summary>
        public static string OpcAcquisition_BaseType_Description {
            get {
                return ResourceManager.GetString("OpcAcquisition.BaseType.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Identifier ähnelt.
        /// </summary>
        public static string OpcAcquisition_BaseType_DisplayName {
            get {
                return ResourceManager.GetString("OpcAcquisition.BaseType.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ähnelt.
        /// </summary>
        public static string OpcAcquisition_BitSize_Description {
            get {
                return ResourceManager.GetString("OpcAcquisition.BitSize.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Bit size ähnelt.
        /// </summary>
        public static string OpcAcquisition_BitSize_DisplayName {
            get {
                return ResourceManager.GetString("OpcAcquisition.BitSize.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die [Measurement] Opc Configuration for &apos;{0}&apos; is not supported. ähnelt.
        /// </summary>
        public static string OpcAcquisition_Description_DataAccessmode___0___not_supported_ {
            get {
                return ResourceManager.GetString("OpcAcquisition_Description_DataAccessmode___0___not_supported_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Dimension of &apos;Opc&apos; variable ähnelt.
        /// </summary>
        public static string OpcAcquisition_Dimension_Description {
            get {
                return ResourceManager.GetString("OpcAcquisition.Dimension.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Dimension ähnelt.
        /// </summary>
        public static string OpcAcquisition_Dimension_DisplayName {
            get {
                return ResourceManager.GetString("OpcAcquisition.Dimension.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Endpoint Name ähnelt.
        /// </summary>
        public static string OpcAcquisition_Endpointname_Description {
            get {
                return ResourceManager.GetString("OpcAcquisition.Endpointname.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Endpoint Name ähnelt.
        /// </summary>
        public static string OpcAcquisition_Endpointname_DisplayName {
            get {
                return ResourceManager.GetString("OpcAcquisition.Endpointname.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ähnelt.
        /// </summary>
        public static string OpcAcquisition_IdentityType_Description {
            get {
                return ResourceManager.GetString("OpcAcquisition.IdentityType.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die IdentityType ähnelt.
        /// </summary>
        public static string OpcAcquisition_IdentityType_DisplayName {
            get {
                return ResourceManager.GetString("OpcAcquisition.IdentityType.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Sets that an &apos;Opc&apos; variable is a matrix variable ähnelt.
        /// </summary>
        public static string OpcAcquisition_IsMatrix_Description {
            get {
                return ResourceManager.GetString("OpcAcquisition.IsMatrix.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Is a Matrix ähnelt.
        /// </summary>
        public static string OpcAcquisition_IsMatrix_DisplayName {
            get {
                return ResourceManager.GetString("OpcAcquisition.IsMatrix.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ähnelt.
        /// </summary>
        public static string OpcAcquisition_NodeClass_Description {
            get {
                return ResourceManager.GetString("OpcAcquisition.NodeClass.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die NodeClass ähnelt.
        /// </summary>
        public static string OpcAcquisition_NodeClass_DisplayName {
            get {
                return ResourceManager.GetString("OpcAcquisition.NodeClass.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ähnelt.
        /// </summary>
        public static string OpcAcquisition_NodeId_Description {
            get {
                return ResourceManager.GetString("OpcAcquisition.NodeId.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die NodeId ähnelt.
        /// </summary>
        public static string OpcAcquisition_NodeId_DisplayName {
            get {
                return ResourceManager.GetString("OpcAcquisition.NodeId.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Namespace of &apos;Opc&apos; variable ähnelt.
        /// </summary>
        public static string OpcAcquisition_OpcNamespaceName_Description {
            get {
                return ResourceManager.GetString("OpcAcquisition.OpcNamespaceName.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die NamespaceName ähnelt.
        /// </summary>
        public static string OpcAcquisition_OpcNamespaceName_DisplayName {
            get {
                return ResourceManager.GetString("OpcAcquisition.OpcNamespaceName.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ähnelt.
        /// </summary>
        public static string OpcAcquisition_SecurityPoliceUri_Description {
            get {
                return ResourceManager.GetString("OpcAcquisition.SecurityPoliceUri.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die SecurityPoliceUri ähnelt.
        /// </summary>
        public static string OpcAcquisition_SecurityPoliceUri_DisplayName {
            get {
                return ResourceManager.GetString("OpcAcquisition.SecurityPoliceUri.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Server URL ähnelt.
        /// </summary>
        public static string OpcAcquisition_ServerURL_Description {
            get {
                return ResourceManager.GetString("OpcAcquisition.ServerURL.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Server URL ähnelt.
        /// </summary>
        public static string OpcAcquisition_ServerURL_DisplayName {
            get {
                return ResourceManager.GetString("OpcAcquisition.ServerURL.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Symbol Name of current Channel ähnelt.
        /// </summary>
        public static string OpcAcquisition_SymbolName_Description {
            get {
                return ResourceManager.GetString("OpcAcquisition.SymbolName.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Symbol Name ähnelt.
        /// </summary>
        public static string OpcAcquisition_SymbolName_DisplayName {
            get {
                return ResourceManager.GetString("OpcAcquisition.SymbolName.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Opc Symbol Path of current Channel ähnelt.
        /// </summary>
        public static string OpcAcquisition_SymbolPath_Description {
            get {
                return ResourceManager.GetString("OpcAcquisition.SymbolPath.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Symbol Path ähnelt.
        /// </summary>
        public static string OpcAcquisition_SymbolPath_DisplayName {
            get {
                return ResourceManager.GetString("OpcAcquisition.SymbolPath.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die User name ähnelt.
        /// </summary>
        public static string OpcAcquisition_UserName_Description {
            get {
                return ResourceManager.GetString("OpcAcquisition.UserName.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die User name ähnelt.
        /// </summary>
        public static string OpcAcquisition_UserName_DisplayName {
            get {
                return ResourceManager.GetString("OpcAcquisition.UserName.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die OPC Credentials are wrong. Please try to log in again ähnelt.
        /// </summary>
        public static string OpcServerNotTrustedException_OpcServerNotTrustedException_Opc_Credentials_are_wrong__Please_try_to_log_in_again_ {
            get {
                return ResourceManager.GetString("OpcServerNotTrustedException_OpcServerNotTrustedException_Opc_Credentials_are_wrong__Please_try_to_log_in_again_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Use TwinCAT.Measurement.Scope.Control.ScopeServerOpcConfiguration to Handle this Exception ähnelt.
        /// </summary>
        public static string OpcServerNotTrustedException_OpcServerNotTrustedException_Use_TwinCAT_Measurement_Scope_Control_ScopeServerOpcConfiguration_to_Handle_this_Exception {
            get {
                return ResourceManager.GetString("OpcServerNotTrustedException_OpcServerNotTrustedException_Use_TwinCAT_Measurement_Scope_Control_ScopeServerOpcConfiguration_to_Handle_this_Exception", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die OPC Credentials are wrong. Please try to log in again ähnelt.
        /// </summary>
        public static string OpcWrongCredentialsException_OpcWrongCredentialsException_Opc_Credentials_are_wrong__Please_try_to_log_in_again_ {
            get {
                return ResourceManager.GetString("OpcWrongCredentialsException_OpcWrongCredentialsException_Opc_Credentials_are_wrong__Please_try_to_log_in_again_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Use TwinCAT.Measurement.Scope.Control.ScopeServerOpcConfiguration to Handle this Exception ähnelt.
        /// </summary>
        public static string OpcWrongCredentialsException_OpcWrongCredentialsException_Use_TwinCAT_Measurement_Scope_Control_ScopeServerOpcConfiguration_to_Handle_this_Exception {
            get {
                return ResourceManager.GetString("OpcWrongCredentialsException_OpcWrongCredentialsException_Use_TwinCAT_Measurement_Scope_Co" +
                        "ntrol_ScopeServerOpcConfiguration_to_Handle_this_Exception", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap OutputArrow {
            get {
                object obj = ResourceManager.GetObject("OutputArrow", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Background color ähnelt.
        /// </summary>
        public static string OverviewChart_BackColor_Description {
            get {
                return ResourceManager.GetString("OverviewChart.BackColor.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Back Color ähnelt.
        /// </summary>
        public static string OverviewChart_BackColor_DisplayName {
            get {
                return ResourceManager.GetString("OverviewChart.BackColor.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Display Group Overview already initialized ähnelt.
        /// </summary>
        public static string OverviewChart_Connect_DisplayGroupOverview_already_initialized_ {
            get {
                return ResourceManager.GetString("OverviewChart_Connect_DisplayGroupOverview_already_initialized_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Foreground color ähnelt.
        /// </summary>
        public static string OverviewChart_ForeColor_Description {
            get {
                return ResourceManager.GetString("OverviewChart.ForeColor.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Fore Color ähnelt.
        /// </summary>
        public static string OverviewChart_ForeColor_DisplayName {
            get {
                return ResourceManager.GetString("OverviewChart.ForeColor.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Overview Chart ähnelt.
        /// </summary>
        public static string OverviewChart_OverviewChart_Overview_Chart {
            get {
                return ResourceManager.GetString("OverviewChart_OverviewChart_Overview_Chart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Sets Control visible/invisible ähnelt.
        /// </summary>
        public static string OverviewChart_OverviewVisible_Description {
            get {
                return ResourceManager.GetString("OverviewChart.OverviewVisible.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Overview visible ähnelt.
        /// </summary>
        public static string OverviewChart_OverviewVisible_DisplayName {
            get {
                return ResourceManager.GetString("OverviewChart.OverviewVisible.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die If a Display Group is bound to this Control the GUID of the Display Group is written here ähnelt.
        /// </summary>
        public static string OverviewChart_Resolution_Description {
            get {
                return ResourceManager.GetString("OverviewChart.Resolution.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Display Group Id ähnelt.
        /// </summary>
        public static string OverviewChart_Resolution_DisplayName {
            get {
                return ResourceManager.GetString("OverviewChart.Resolution.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Display group not initialized. ähnelt.
        /// </summary>
        public static string ParallelScopeExporter_OrderBlock_Display_group_not_initialized_ {
            get {
                return ResourceManager.GetString("ParallelScopeExporter_OrderBlock_Display_group_not_initialized_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die X ähnelt.
        /// </summary>
        public static string Point_X_Description {
            get {
                return ResourceManager.GetString("Point.X.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die X ähnelt.
        /// </summary>
        public static string Point_X_DisplayName {
            get {
                return ResourceManager.GetString("Point.X.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Y ähnelt.
        /// </summary>
        public static string Point_Y_Description {
            get {
                return ResourceManager.GetString("Point.Y.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Y ähnelt.
        /// </summary>
        public static string Point_Y_DisplayName {
            get {
                return ResourceManager.GetString("Point.Y.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap Pointer {
            get {
                object obj = ResourceManager.GetObject("Pointer", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Could not analyze points string.  ähnelt.
        /// </summary>
        public static string PointsStringConverter_ConvertFrom_Could_not_parse_this_string_to_points_ {
            get {
                return ResourceManager.GetString("PointsStringConverter_ConvertFrom_Could_not_parse_this_string_to_points_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Unknown Portname- or -number.  ähnelt.
        /// </summary>
        public static string PortIdConverter_ConvertFrom_Unknown_Portname_or__number_ {
            get {
                return ResourceManager.GetString("PortIdConverter_ConvertFrom_Unknown_Portname_or__number_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Unexpected DateTime Format. ähnelt.
        /// </summary>
        public static string PositionChannelConverter_ConvertFrom_Unexpected_DateTime_Format_ {
            get {
                return ResourceManager.GetString("PositionChannelConverter_ConvertFrom_Unexpected_DateTime_Format_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap Primitive {
            get {
                object obj = ResourceManager.GetObject("Primitive", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap PrimitiveInfo {
            get {
                object obj = ResourceManager.GetObject("PrimitiveInfo", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap PrimitiveInput {
            get {
                object obj = ResourceManager.GetObject("PrimitiveInput", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap PrimitiveMerker {
            get {
                object obj = ResourceManager.GetObject("PrimitiveMerker", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap PrimitiveOutput {
            get {
                object obj = ResourceManager.GetObject("PrimitiveOutput", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Could not load the file :. Please reinstall TwinCAT 3 Scope ähnelt.
        /// </summary>
        public static string ProjectSettingsVM_ProjectSettingsVM_Could_not_load_the_file__Please_reinstall_TwinCAT_3_Scope_ {
            get {
                return ResourceManager.GetString("ProjectSettingsVM_ProjectSettingsVM_Could_not_load_the_file__Please_reinstall_TwinCAT_3_Sc" +
                        "ope_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Scope Server Version: {0} ähnelt.
        /// </summary>
        public static string ProjectSettingsVM_ProjectSettingsVM_Scope_Server_Version___0_ {
            get {
                return ResourceManager.GetString("ProjectSettingsVM_ProjectSettingsVM_Scope_Server_Version___0_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Scope View Version: {0} ähnelt.
        /// </summary>
        public static string ProjectSettingsVM_ProjectSettingsVM_Scope_View_Version___0_ {
            get {
                return ResourceManager.GetString("ProjectSettingsVM_ProjectSettingsVM_Scope_View_Version___0_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die this Key allready Exists ähnelt.
        /// </summary>
        public static string ProjectTable_this_Key_allready_Exists {
            get {
                return ResourceManager.GetString("ProjectTable_this_Key_allready_Exists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Interpreter ähnelt.
        /// </summary>
        public static string PropertyUpdater_Categroy {
            get {
                return ResourceManager.GetString("PropertyUpdater.Categroy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Interpreter ähnelt.
        /// </summary>
        public static string PropertyUpdater_InterpreterGUID_Description {
            get {
                return ResourceManager.GetString("PropertyUpdater.InterpreterGUID.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Interpreter ähnelt.
        /// </summary>
        public static string PropertyUpdater_InterpreterGUID_DisplayName {
            get {
                return ResourceManager.GetString("PropertyUpdater.InterpreterGUID.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Acquisition or Interpreter ähnelt.
        /// </summary>
        public static string PropertyUpdater_ReusedAcquisitionOrInterpreter_Description {
            get {
                return ResourceManager.GetString("PropertyUpdater.ReusedAcquisitionOrInterpreter.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die AcquisitionOrInterpreter ähnelt.
        /// </summary>
        public static string PropertyUpdater_ReusedAcquisitionOrInterpreter_DisplayName {
            get {
                return ResourceManager.GetString("PropertyUpdater.ReusedAcquisitionOrInterpreter.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die As Designed ähnelt.
        /// </summary>
        public static string ReportChartBackgroundConverter_FriendlyNames_AsDesigned {
            get {
                return ResourceManager.GetString("ReportChartBackgroundConverter_FriendlyNames_AsDesigned", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Borderbackground ähnelt.
        /// </summary>
        public static string ReportOptions_BorderBackground_Description {
            get {
                return ResourceManager.GetString("ReportOptions.BorderBackground.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Border background ähnelt.
        /// </summary>
        public static string ReportOptions_BorderBackground_DisplayName {
            get {
                return ResourceManager.GetString("ReportOptions.BorderBackground.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Borderbackgroundcolor ähnelt.
        /// </summary>
        public static string ReportOptions_BorderBackgroundColor_Description {
            get {
                return ResourceManager.GetString("ReportOptions.BorderBackgroundColor.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Border background color ähnelt.
        /// </summary>
        public static string ReportOptions_BorderBackgroundColor_DisplayName {
            get {
                return ResourceManager.GetString("ReportOptions.BorderBackgroundColor.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Chartbackground ähnelt.
        /// </summary>
        public static string ReportOptions_ChartBackground_Description {
            get {
                return ResourceManager.GetString("ReportOptions.ChartBackground.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Chart background ähnelt.
        /// </summary>
        public static string ReportOptions_ChartBackground_DisplayName {
            get {
                return ResourceManager.GetString("ReportOptions.ChartBackground.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Chartbackgroundcolor ähnelt.
        /// </summary>
        public static string ReportOptions_ChartBackgroundColor_Description {
            get {
                return ResourceManager.GetString("ReportOptions.ChartBackgroundColor.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Chart background Color ähnelt.
        /// </summary>
        public static string ReportOptions_ChartBackgroundColor_DisplayName {
            get {
                return ResourceManager.GetString("ReportOptions.ChartBackgroundColor.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Export raw data to Report ähnelt.
        /// </summary>
        public static string ReportOptions_ExportRawData_Description {
            get {
                return ResourceManager.GetString("ReportOptions.ExportRawData.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Export raw data ähnelt.
        /// </summary>
        public static string ReportOptions_ExportRawData_DisplayName {
            get {
                return ResourceManager.GetString("ReportOptions.ExportRawData.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Export raw data ähnelt.
        /// </summary>
        public static string ReportOptions_ExportRawDatatoReport_Description {
            get {
                return ResourceManager.GetString("ReportOptions.ExportRawDatatoReport.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Export to Excel ähnelt.
        /// </summary>
        public static string ReportOptions_ExportRawDatatoReport_DisplayName {
            get {
                return ResourceManager.GetString("ReportOptions.ExportRawDatatoReport.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Shows bars in diagram ähnelt.
        /// </summary>
        public static string ReportOptions_ShowBars_Description {
            get {
                return ResourceManager.GetString("ReportOptions.ShowBars.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Show Bars ähnelt.
        /// </summary>
        public static string ReportOptions_ShowBars_DisplayName {
            get {
                return ResourceManager.GetString("ReportOptions.ShowBars.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Show timebar in chart ähnelt.
        /// </summary>
        public static string ReportOptions_ShowChartTimebar_Toolbar_Description {
            get {
                return ResourceManager.GetString("ReportOptions.ShowChartTimebar/Toolbar.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Show timebar ähnelt.
        /// </summary>
        public static string ReportOptions_ShowChartTimebar_Toolbar_DisplayName {
            get {
                return ResourceManager.GetString("ReportOptions.ShowChartTimebar/Toolbar.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Use custom color ähnelt.
        /// </summary>
        public static string ReportOptions_UseCustomColor_Description {
            get {
                return ResourceManager.GetString("ReportOptions.UseCustomColor.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Use Custom Colors ähnelt.
        /// </summary>
        public static string ReportOptions_UseCustomColor_DisplayName {
            get {
                return ResourceManager.GetString("ReportOptions.UseCustomColor.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Xaxiscolor ähnelt.
        /// </summary>
        public static string ReportOptions_XAxisColor_Description {
            get {
                return ResourceManager.GetString("ReportOptions.XAxisColor.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die X-Axis color ähnelt.
        /// </summary>
        public static string ReportOptions_XAxisColor_DisplayName {
            get {
                return ResourceManager.GetString("ReportOptions.XAxisColor.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Xgridcolor ähnelt.
        /// </summary>
        public static string ReportOptions_XGridColor_Description {
            get {
                return ResourceManager.GetString("ReportOptions.XGridColor.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die X-Grid color ähnelt.
        /// </summary>
        public static string ReportOptions_XGridColor_DisplayName {
            get {
                return ResourceManager.GetString("ReportOptions.XGridColor.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Yaxiscolor ähnelt.
        /// </summary>
        public static string ReportOptions_YAxisColor_Description {
            get {
                return ResourceManager.GetString("ReportOptions.YAxisColor.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Y-Axis color ähnelt.
        /// </summary>
        public static string ReportOptions_YAxisColor_DisplayName {
            get {
                return ResourceManager.GetString("ReportOptions.YAxisColor.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Ygridcolor ähnelt.
        /// </summary>
        public static string ReportOptions_YGridColor_Description {
            get {
                return ResourceManager.GetString("ReportOptions.YGridColor.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Y-Grid color ähnelt.
        /// </summary>
        public static string ReportOptions_YGridColor_DisplayName {
            get {
                return ResourceManager.GetString("ReportOptions.YGridColor.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Aperture to project on the Y-Axis. ähnelt.
        /// </summary>
        public static string RoundShape_Aperture_Description {
            get {
                return ResourceManager.GetString("RoundShape.Aperture.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Aperture Y ähnelt.
        /// </summary>
        public static string RoundShape_Aperture_DisplayName {
            get {
                return ResourceManager.GetString("RoundShape.Aperture.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Center of the drawn Ellipse. ähnelt.
        /// </summary>
        public static string RoundShape_Center_Description {
            get {
                return ResourceManager.GetString("RoundShape.Center.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Center ähnelt.
        /// </summary>
        public static string RoundShape_Center_DisplayName {
            get {
                return ResourceManager.GetString("RoundShape.Center.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Round Shape ähnelt.
        /// </summary>
        public static string RoundShape_RoundShape_Round_Shape {
            get {
                return ResourceManager.GetString("RoundShape_RoundShape_Round_Shape", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die x axis starting angle in degrees ähnelt.
        /// </summary>
        public static string RoundShape_StartDegree_Description {
            get {
                return ResourceManager.GetString("RoundShape.StartDegree.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die StartDegree ähnelt.
        /// </summary>
        public static string RoundShape_StartDegree_DisplayName {
            get {
                return ResourceManager.GetString("RoundShape.StartDegree.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Radius to project on the X-Axis. ähnelt.
        /// </summary>
        public static string RoundShape_XRadius_Description {
            get {
                return ResourceManager.GetString("RoundShape.XRadius.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Radius X ähnelt.
        /// </summary>
        public static string RoundShape_XRadius_DisplayName {
            get {
                return ResourceManager.GetString("RoundShape.XRadius.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Radius to project on the Y-Axis. ähnelt.
        /// </summary>
        public static string RoundShape_YRadius_Description {
            get {
                return ResourceManager.GetString("RoundShape.YRadius.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Radius Y ähnelt.
        /// </summary>
        public static string RoundShape_YRadius_DisplayName {
            get {
                return ResourceManager.GetString("RoundShape.YRadius.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap RoundShapeMask {
            get {
                object obj = ResourceManager.GetObject("RoundShapeMask", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap RoundShapeMaskInvisible {
            get {
                object obj = ResourceManager.GetObject("RoundShapeMaskInvisible", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Exclude ähnelt.
        /// </summary>
        public static string SaveOptionConverter_FriendlyNames_Exclude {
            get {
                return ResourceManager.GetString("SaveOptionConverter_FriendlyNames_Exclude", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Include ähnelt.
        /// </summary>
        public static string SaveOptionConverter_FriendlyNames_Include {
            get {
                return ResourceManager.GetString("SaveOptionConverter_FriendlyNames_Include", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die automatic up and downscale of y values ähnelt.
        /// </summary>
        public static string ScaleMode_AutoGrowNShrink {
            get {
                return ResourceManager.GetString("ScaleMode_AutoGrowNShrink", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die automatic up and downscale of y values but with zero offset ähnelt.
        /// </summary>
        public static string ScaleMode_AutoGrowNShrinkZero {
            get {
                return ResourceManager.GetString("ScaleMode_AutoGrowNShrinkZero", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die autogrow, increase of y values ähnelt.
        /// </summary>
        public static string ScaleMode_AutoGrowOnly {
            get {
                return ResourceManager.GetString("ScaleMode_AutoGrowOnly", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die autogrow, increase of y values but with zero offset ähnelt.
        /// </summary>
        public static string ScaleMode_AutoGrowOnlyZero {
            get {
                return ResourceManager.GetString("ScaleMode_AutoGrowOnlyZero", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die manual adjustments of y values ähnelt.
        /// </summary>
        public static string ScaleMode_MinMax {
            get {
                return ResourceManager.GetString("ScaleMode_MinMax", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Manual ähnelt.
        /// </summary>
        public static string ScaleModeConverter_ConvertFrom_Manual {
            get {
                return ResourceManager.GetString("ScaleModeConverter_ConvertFrom_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Convert SVD to SVDX. ähnelt.
        /// </summary>
        public static string ScopeConverterSVDToSVDX_ConvertSvdToSvdx_Convert_SVD_to_SVDX__ {
            get {
                return ResourceManager.GetString("ScopeConverterSVDToSVDX_ConvertSvdToSvdx_Convert_SVD_to_SVDX__", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Convert SVD to SVDX ähnelt.
        /// </summary>
        public static string ScopeConverterSvdxToSvd_ConvertSvdxToSvd_Convert_SVD_to_SVDX__ {
            get {
                return ResourceManager.GetString("ScopeConverterSvdxToSvd_ConvertSvdxToSvd_Convert_SVD_to_SVDX__", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Wrong File Extension for SaveFilePath:  ähnelt.
        /// </summary>
        public static string ScopeConverterSVProjectToTcScope_ConvertScopeProjectToTcScope_Wrong_File_Extension_for_SaveFilePath_ {
            get {
                return ResourceManager.GetString("ScopeConverterSVProjectToTcScope_ConvertScopeProjectToTcScope_Wrong_File_Extension_for_Sa" +
                        "veFilePath_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Channel not connected. ähnelt.
        /// </summary>
        public static string ScopeExporter_BindChannel_Channel_not_connected_ {
            get {
                return ResourceManager.GetString("ScopeExporter_BindChannel_Channel_not_connected_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Display Group not Initialized. ähnelt.
        /// </summary>
        public static string ScopeExporter_BindChannel_Display_group_not_initialized_ {
            get {
                return ResourceManager.GetString("ScopeExporter_BindChannel_Display_group_not_initialized_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Display group not initialized. ähnelt.
        /// </summary>
        public static string ScopeExporter_BindChannel_Display_group_wrong_initialized_ {
            get {
                return ResourceManager.GetString("ScopeExporter_BindChannel_Display_group_wrong_initialized_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Exporting data to &apos;{0}&apos; canceled. ähnelt.
        /// </summary>
        public static string ScopeExporter_Canceled_Exporting_data_to___0___canceled_ {
            get {
                return ResourceManager.GetString("ScopeExporter_Canceled_Exporting_data_to___0___canceled_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Invalid ExportKonfiguration: no channels selected.. ähnelt.
        /// </summary>
        public static string ScopeExporter_InitChannelList_Invalid_ExportKonfiguration__no_channels_selected_ {
            get {
                return ResourceManager.GetString("ScopeExporter_InitChannelList_Invalid_ExportKonfiguration__no_channels_selected_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Saving Data... ähnelt.
        /// </summary>
        public static string ScopeExporter_StartExport_Saving_Data_ {
            get {
                return ResourceManager.GetString("ScopeExporter_StartExport_Saving_Data_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Invalid file type. ähnelt.
        /// </summary>
        public static string ScopeExporter_ValidatePath_Invalid_file_type_ {
            get {
                return ResourceManager.GetString("ScopeExporter_ValidatePath_Invalid_file_type_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Some data was not copied, because the chosen area contained a time frame without recorded data. Did you restart the record during the measurement? ähnelt.
        /// </summary>
        public static string ScopeProject__Copy_Event_occured_outside_of_the_RecordRange {
            get {
                return ResourceManager.GetString("ScopeProject__Copy_Event_occured_outside_of_the_RecordRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Could not Load Layout of Scope Project from File. ähnelt.
        /// </summary>
        public static string ScopeProject__postLoad_Could_not_Load_Layout_of_Scope_Project_from_File_ {
            get {
                return ResourceManager.GetString("ScopeProject__postLoad_Could_not_Load_Layout_of_Scope_Project_from_File_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Changing ADS Symbol canceled, because of invalid Licence. ähnelt.
        /// </summary>
        public static string ScopeProject_ADSAcquisitions_ValidateSymbolChange_Changing_ADS_Symbol_canceled__because_of_invalid_Licence_ {
            get {
                return ResourceManager.GetString("ScopeProject_ADSAcquisitions_ValidateSymbolChange_Changing_ADS_Symbol_canceled__because_o" +
                        "f_invalid_Licence_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die No connection information available to attach a running record! ähnelt.
        /// </summary>
        public static string ScopeProject_AttachClient_No_connection_information_available_to_attach_a_running_record_ {
            get {
                return ResourceManager.GetString("ScopeProject_AttachClient_No_connection_information_available_to_attach_a_running_recor" +
                        "d_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Client reattached to ScopeServer. ähnelt.
        /// </summary>
        public static string ScopeProject_AttachClient_Reattached_to_ScopeServer_ {
            get {
                return ResourceManager.GetString("ScopeProject_AttachClient_Reattached_to_ScopeServer_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Operation for recorded files when record stops ähnelt.
        /// </summary>
        public static string ScopeProject_Autodeletemode_Description {
            get {
                return ResourceManager.GetString("ScopeProject.Autodeletemode.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Auto Delete ähnelt.
        /// </summary>
        public static string ScopeProject_Autodeletemode_DisplayName {
            get {
                return ResourceManager.GetString("ScopeProject.Autodeletemode.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Could not save file to the specified path ähnelt.
        /// </summary>
        public static string ScopeProject_AutoSaveData_Error_on_AutoSaveData {
            get {
                return ResourceManager.GetString("ScopeProject_AutoSaveData_Error_on_AutoSaveData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Error on &apos;AutoSaveData&apos;
        ///Folder &apos;{0}&apos; does not exists. ähnelt.
        /// </summary>
        public static string ScopeProject_AutoSaveData_Error_on_AutoSaveData__Folder___0___does_not_exists_ {
            get {
                return ResourceManager.GetString("ScopeProject_AutoSaveData_Error_on_AutoSaveData__Folder___0___does_not_exists_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Defines TwinCAT Folder for the AutoSaveData-Function ähnelt.
        /// </summary>
        public static string ScopeProject_AutoSavePath_Description {
            get {
                return ResourceManager.GetString("ScopeProject.AutoSavePath.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Autosave Path ähnelt.
        /// </summary>
        public static string ScopeProject_AutoSavePath_DisplayName {
            get {
                return ResourceManager.GetString("ScopeProject.AutoSavePath.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Timestamp was outside of the record.
        ///If this is a start/stop trigger pair, then this message was triggerd by the destination trigger. ähnelt.
        /// </summary>
        public static string ScopeProject_Chart_AddedTriggerImage_Timestamp_was_outside_of_the_record_ {
            get {
                return ResourceManager.GetString("ScopeProject_Chart_AddedTriggerImage_Timestamp_was_outside_of_the_record_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Cannot start a Record using &apos;AutoSave&apos; without an &apos;AutoSavePath&apos; ähnelt.
        /// </summary>
        public static string ScopeProject_CheckConfiguration_Cannot_start_a_Record_using_AutoSave_without_an_AutoSavePath {
            get {
                return ResourceManager.GetString("ScopeProject_CheckConfiguration_Cannot_start_a_Record_using_AutoSave_without_an_AutoSaveP" +
                        "ath", resourceCulture);
            }
        }
    }
}
