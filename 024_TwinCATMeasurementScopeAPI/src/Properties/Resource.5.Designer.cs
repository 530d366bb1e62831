namespace TwinCAT.Measurement.Scope.API.Properties {
    using System;
    
    
    public partial class Resource {
        
        /// <summary>
        ///   Looks up a localized string similar to Unable to add data to the acquisition {0} because the sample count whould exceed the max sample count of {1} samples.
        /// </summary>
        public static string Sequence_InsertData_Unable_to_add_data_to_the_acquisition__0__because_the_sample_count_would_exceed_the_max_sample_count_of__1__samples {
            get {
                return ResourceManager.GetString("Sequence_InsertData_Unable_to_add_data_to_the_acquisition__0__because_the_sample_co" +
                        "unt_would_exceed_the_max_sample_count_of__1__samples", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sequence.
        /// </summary>
        public static string Sequence_Sequence_Sequence {
            get {
                return ResourceManager.GetString("Sequence_Sequence_Sequence", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The provided value could not be deserialized to type {0}.
        /// </summary>
        public static string SerializationHelper_Deserialize_Could_not_Deserialize_to__0_ {
            get {
                return ResourceManager.GetString("SerializationHelper_Deserialize_Could_not_Deserialize_to__0_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The Provided AmsNetId must consist out of 6 single Bytes.
        /// </summary>
        public static string SerializationHelper_DeserializeNetID_ {
            get {
                return ResourceManager.GetString("SerializationHelper_DeserializeNetID_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies the anti-aliasing activity in the chart.
        ///It enables smoothing of jagged edges..
        /// </summary>
        public static string SeriesStyle_Antialias_Description {
            get {
                return ResourceManager.GetString("SeriesStyle.Antialias.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Anti-Aliasing.
        /// </summary>
        public static string SeriesStyle_Antialias_DisplayName {
            get {
                return ResourceManager.GetString("SeriesStyle.Antialias.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies the color that is used to fill the series.
        /// </summary>
        public static string SeriesStyle_FillColor_Description {
            get {
                return ResourceManager.GetString("SeriesStyle.FillColor.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fill color.
        /// </summary>
        public static string SeriesStyle_FillColor_DisplayName {
            get {
                return ResourceManager.GetString("SeriesStyle.FillColor.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies which region in the chart gets filled including the series.
        /// </summary>
        public static string SeriesStyle_FillMode_Description {
            get {
                return ResourceManager.GetString("SeriesStyle.FillMode.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fill mode.
        /// </summary>
        public static string SeriesStyle_FillMode_DisplayName {
            get {
                return ResourceManager.GetString("SeriesStyle.FillMode.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies the transparency of the filling region (0% = opaque; 100% = fully transparent).
        /// </summary>
        public static string SeriesStyle_FillTransparency_Description {
            get {
                return ResourceManager.GetString("SeriesStyle.FillTransparency.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fill transparency.
        /// </summary>
        public static string SeriesStyle_FillTransparency_DisplayName {
            get {
                return ResourceManager.GetString("SeriesStyle.FillTransparency.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies the drawing shape of the series.
        /// </summary>
        public static string SeriesStyle_GraphType_Description {
            get {
                return ResourceManager.GetString("SeriesStyle.GraphType.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Graph type.
        /// </summary>
        public static string SeriesStyle_GraphType_DisplayName {
            get {
                return ResourceManager.GetString("SeriesStyle.GraphType.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies the width of the line drawn by the series.
        /// </summary>
        public static string SeriesStyle_LineWidth_Description {
            get {
                return ResourceManager.GetString("SeriesStyle.LineWidth.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Line width.
        /// </summary>
        public static string SeriesStyle_LineWidth_DisplayName {
            get {
                return ResourceManager.GetString("SeriesStyle.LineWidth.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies the drawing color of the markers.
        /// </summary>
        public static string SeriesStyle_MarkColor_Description {
            get {
                return ResourceManager.GetString("SeriesStyle.MarkColor.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mark color.
        /// </summary>
        public static string SeriesStyle_MarkColor_DisplayName {
            get {
                return ResourceManager.GetString("SeriesStyle.MarkColor.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies the drawing size of the markers.
        /// </summary>
        public static string SeriesStyle_MarkSize_Description {
            get {
                return ResourceManager.GetString("SeriesStyle.MarkSize.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mark size.
        /// </summary>
        public static string SeriesStyle_MarkSize_DisplayName {
            get {
                return ResourceManager.GetString("SeriesStyle.MarkSize.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies whether the markers of the series should be drawn.
        /// </summary>
        public static string SeriesStyle_MarkState_Description {
            get {
                return ResourceManager.GetString("SeriesStyle.MarkState.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mark mode.
        /// </summary>
        public static string SeriesStyle_MarkState_DisplayName {
            get {
                return ResourceManager.GetString("SeriesStyle.MarkState.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Series style.
        /// </summary>
        public static string SeriesStyle_SeriesStyle_Series_Style {
            get {
                return ResourceManager.GetString("SeriesStyle_SeriesStyle_Series_Style", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Extended.
        /// </summary>
        public static string SeriesTypeConverter_ConvertFrom_extended {
            get {
                return ResourceManager.GetString("SeriesTypeConverter_ConvertFrom_extended", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Extended.
        /// </summary>
        public static string SeriesTypeConverter_ConvertTo_Extended {
            get {
                return ResourceManager.GetString("SeriesTypeConverter_ConvertTo_Extended", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Disabled.
        /// </summary>
        public static string ShapeFillModeConverter_ConvertFrom_disabled {
            get {
                return ResourceManager.GetString("ShapeFillModeConverter_ConvertFrom_disabled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enabled.
        /// </summary>
        public static string ShapeFillModeConverter_ConvertFrom_enabled {
            get {
                return ResourceManager.GetString("ShapeFillModeConverter_ConvertFrom_enabled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid Property Value for {0} (Fillmode).
        /// </summary>
        public static string ShapeFillModeConverter_ConvertFrom_Invalid_Property_Value_for_Fillmode {
            get {
                return ResourceManager.GetString("ShapeFillModeConverter_ConvertFrom_Invalid_Property_Value_for_Fillmode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Disabled.
        /// </summary>
        public static string ShapeFillModeConverter_ConvertTo_Disabled {
            get {
                return ResourceManager.GetString("ShapeFillModeConverter_ConvertTo_Disabled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enabled.
        /// </summary>
        public static string ShapeFillModeConverter_ConvertTo_Enabled {
            get {
                return ResourceManager.GetString("ShapeFillModeConverter_ConvertTo_Enabled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies the color used to fill the shape..
        /// </summary>
        public static string ShapeStyle_FillColor_Description {
            get {
                return ResourceManager.GetString("ShapeStyle.FillColor.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fill color.
        /// </summary>
        public static string ShapeStyle_FillColor_DisplayName {
            get {
                return ResourceManager.GetString("ShapeStyle.FillColor.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies whether the insides of a shape will be filled and how the filling is aligned..
        /// </summary>
        public static string ShapeStyle_Fillmode_Description {
            get {
                return ResourceManager.GetString("ShapeStyle.Fillmode.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fillmode.
        /// </summary>
        public static string ShapeStyle_Fillmode_DisplayName {
            get {
                return ResourceManager.GetString("ShapeStyle.Fillmode.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies the transparency of the fill color.
        ///It specifies a transparency ranging from 0 to 100 %, where 0 % is opaque and 100% completely transparent..
        /// </summary>
        public static string ShapeStyle_FillTransparency_Description {
            get {
                return ResourceManager.GetString("ShapeStyle.FillTransparency.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fill transparency.
        /// </summary>
        public static string ShapeStyle_FillTransparency_DisplayName {
            get {
                return ResourceManager.GetString("ShapeStyle.FillTransparency.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies the line width of the shape..
        /// </summary>
        public static string ShapeStyle_LineWidth_Description {
            get {
                return ResourceManager.GetString("ShapeStyle.LineWidth.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Line width.
        /// </summary>
        public static string ShapeStyle_LineWidth_DisplayName {
            get {
                return ResourceManager.GetString("ShapeStyle.LineWidth.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Shape style.
        /// </summary>
        public static string ShapeStyle_ShapeStyle_Shape_Style {
            get {
                return ResourceManager.GetString("ShapeStyle_ShapeStyle_Shape_Style", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies whether the shape is drawn or not..
        /// </summary>
        public static string ShapeStyle_Visible_Description {
            get {
                return ResourceManager.GetString("ShapeStyle.Visible.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Visible.
        /// </summary>
        public static string ShapeStyle_Visible_DisplayName {
            get {
                return ResourceManager.GetString("ShapeStyle.Visible.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon SingleBar_Axis {
            get {
                object obj = ResourceManager.GetObject("SingleBar_Axis", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon SingleBar_Axis_Disabled {
            get {
                object obj = ResourceManager.GetObject("SingleBar_Axis_Disabled", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon SingleBar_Axis_Invisible {
            get {
                object obj = ResourceManager.GetObject("SingleBar_Axis_Invisible", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A display group has already be used to initialize the chart!.
        /// </summary>
        public static string SingleValuesChart_Connect_DisplayGroup_already_initialized_ {
            get {
                return ResourceManager.GetString("SingleValuesChart_Connect_DisplayGroup_already_initialized_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies an interval in which the chart is checking for data and refreshes..
        /// </summary>
        public static string SingleValuesChart_RefreshTime_ms__Description {
            get {
                return ResourceManager.GetString("SingleValuesChart.RefreshTime[ms].Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Refresh time[ms].
        /// </summary>
        public static string SingleValuesChart_RefreshTime_ms__DisplayName {
            get {
                return ResourceManager.GetString("SingleValuesChart.RefreshTime[ms].DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap Struct {
            get {
                object obj = ResourceManager.GetObject("Struct", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Could not find Copy of Acquistion {0}.
        /// </summary>
        public static string SVDExporter_CreateProject_Could_not_finde_Copy_of_Acquistion {
            get {
                return ResourceManager.GetString("SVDExporter_CreateProject_Could_not_finde_Copy_of_Acquistion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Export SVD: Export to &apos;{0}&apos; failed. Enable tracing for more informations.
        /// </summary>
        public static string SVDExporter_Export_SVD_Export_to___0___failed__Enable_tracing_for_more_informations_ {
            get {
                return ResourceManager.GetString("SVDExporter_Export_SVD_Export_to___0___failed__Enable_tracing_for_more_informations" +
                        "_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Export SVD: Export to &apos;{0}&apos; succeeded..
        /// </summary>
        public static string SVDExporter_Export_SVD_Export_to___0___succeeded_ {
            get {
                return ResourceManager.GetString("SVDExporter_Export_SVD_Export_to___0___succeeded_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The specified SVDExportKonfiguration is null.
        /// </summary>
        public static string SVDExporter_SVDExporter_Invalid_ExportKonfiguration {
            get {
                return ResourceManager.GetString("SVDExporter_SVDExporter_Invalid_ExportKonfiguration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The ScopeView within the specified SVDExportKonfiguration is null.
        /// </summary>
        public static string SVDExporter_SVDExporter_ScopeView_within_ExportKonfig_is_null {
            get {
                return ResourceManager.GetString("SVDExporter_SVDExporter_ScopeView_within_ExportKonfig_is_null", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Scope data file [..]\{0}\{1}.
        /// </summary>
        public static string SVDFinishVM_SVDFinishVM_Scope_data_file____0______0_ {
            get {
                return ResourceManager.GetString("SVDFinishVM_SVDFinishVM_Scope_data_file____0______0_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Additional path specified by the user does not necessarily point to the location of the symbol..
        /// </summary>
        public static string SvdxAcqisition_AdditionalPath_Description {
            get {
                return ResourceManager.GetString("SvdxAcqisition.AdditionalPath.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Additional Path.
        /// </summary>
        public static string SvdxAcqisition_AdditionalPath_DisplayName {
            get {
                return ResourceManager.GetString("SvdxAcqisition.AdditionalPath.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Defines the index of the array element to be loaded into the data set..
        /// </summary>
        public static string SvdxAcqisition_ArrayIndex_Description {
            get {
                return ResourceManager.GetString("SvdxAcqisition.ArrayIndex.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Array Index.
        /// </summary>
        public static string SvdxAcqisition_ArrayIndex_DisplayName {
            get {
                return ResourceManager.GetString("SvdxAcqisition.ArrayIndex.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Indicates whether the task symbol is part of the acquisition record..
        /// </summary>
        public static string SvdxAcqisition_DataIncluded_Description {
            get {
                return ResourceManager.GetString("SvdxAcqisition.DataIncluded.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Data Included.
        /// </summary>
        public static string SvdxAcqisition_DataIncluded_DisplayName {
            get {
                return ResourceManager.GetString("SvdxAcqisition.DataIncluded.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Indicates whether the task symbol is part of the acquisition record..
        /// </summary>
        public static string SvdxAcqisition_OriginalArrayLength_Description {
            get {
                return ResourceManager.GetString("SvdxAcqisition.OriginalArrayLength.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Original Array Length.
        /// </summary>
        public static string SvdxAcqisition_OriginalArrayLength_DisplayName {
            get {
                return ResourceManager.GetString("SvdxAcqisition.OriginalArrayLength.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Absolute path to the offline data file..
        /// </summary>
        public static string SvdxAcqisition_Path_Description {
            get {
                return ResourceManager.GetString("SvdxAcqisition.Path.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Path.
        /// </summary>
        public static string SvdxAcqisition_Path_DisplayName {
            get {
                return ResourceManager.GetString("SvdxAcqisition.Path.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to All records read from the file..
        /// </summary>
        public static string SvdxAcqisition_Records_Description {
            get {
                return ResourceManager.GetString("SvdxAcqisition.Records.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Records.
        /// </summary>
        public static string SvdxAcqisition_Records_DisplayName {
            get {
                return ResourceManager.GetString("SvdxAcqisition.Records.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Handle to file access object..
        /// </summary>
        public static string SvdxAcqisition_SvdxFileHandle_Description {
            get {
                return ResourceManager.GetString("SvdxAcqisition.SvdxFileHandle.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SVDX File Handle.
        /// </summary>
        public static string SvdxAcqisition_SvdxFileHandle_DisplayName {
            get {
                return ResourceManager.GetString("SvdxAcqisition.SvdxFileHandle.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The symbol that is stored in comma-separated file..
        /// </summary>
        public static string SvdxAcqisition_SymbolName_Description {
            get {
                return ResourceManager.GetString("SvdxAcqisition.SymbolName.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Symbol Name.
        /// </summary>
        public static string SvdxAcqisition_SymbolName_DisplayName {
            get {
                return ResourceManager.GetString("SvdxAcqisition.SymbolName.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Check Invalid configuration on acquisition {0} / {1}.
        /// </summary>
        public static string SvdxAcquisition__Check_Invalid_configuration_on_acquisition__0______1_ {
            get {
                return ResourceManager.GetString("SvdxAcquisition__Check_Invalid_configuration_on_acquisition__0______1_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error in RefreshSymbol Info.
        /// </summary>
        public static string SvdxAcquisition_RefreshSymbolInfo_Error_in_RefreshSymbol_Info {
            get {
                return ResourceManager.GetString("SvdxAcquisition_RefreshSymbolInfo_Error_in_RefreshSymbol_Info", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to GetRecords could not be canceled !.
        /// </summary>
        public static string SvdxFileRecordProvider_Close_GetRecords_could_not_be_canceled_ {
            get {
                return ResourceManager.GetString("SvdxFileRecordProvider_Close_GetRecords_could_not_be_canceled_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SVDX Properties.
        /// </summary>
        public static string SVDXPropertySelectorVM_SVDXPropertySelectorVM_SVDX_Properties {
            get {
                return ResourceManager.GetString("SVDXPropertySelectorVM_SVDXPropertySelectorVM_SVDX_Properties", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon TcMeasurementScope {
            get {
                object obj = ResourceManager.GetObject("TcMeasurementScope", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon TcMeasurementScopeSVD {
            get {
                object obj = ResourceManager.GetObject("TcMeasurementScopeSVD", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ExportTimeAxis: Writing data in tdms format failed!.
        /// </summary>
        public static string TDMSExporter_DisplayEvent_ExportTimeAxis_Writing_data_in_TDMS_format_failed_ {
            get {
                return ResourceManager.GetString("TDMSExporter_DisplayEvent_ExportTimeAxis_Writing_data_in_TDMS_format_failed_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Export TDMS: Export to &apos;{0}&apos; failed. Enable tracing for more informations.
        /// </summary>
        public static string TDMSExporter_Export_TDMS_Export_to___0___failed__Enable_tracing_for_more_informations_ {
            get {
                return ResourceManager.GetString("TDMSExporter_Export_TDMS_Export_to___0___failed__Enable_tracing_for_more_informatio" +
                        "ns_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Export TDMS: Export to &apos;{0}&apos; succeeded..
        /// </summary>
        public static string TDMSExporter_Export_TDMS_Export_to___0___succeeded_ {
            get {
                return ResourceManager.GetString("TDMSExporter_Export_TDMS_Export_to___0___succeeded_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error on exporting data to TDMS format.
        /// </summary>
        public static string TDMSExporter_ExportInternal_Error_on_exporting_data_to_TDMS_format {
            get {
                return ResourceManager.GetString("TDMSExporter_ExportInternal_Error_on_exporting_data_to_TDMS_format", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The specified TDMSExportKonfiguration is null.
        /// </summary>
        public static string TDMSExporter_TDMSExporter_Invalid_ExportKonfiguration {
            get {
                return ResourceManager.GetString("TDMSExporter_TDMSExporter_Invalid_ExportKonfiguration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to All timelines.
        /// </summary>
        public static string TDMSFinishVM_RefreshCurrentView_All_timelines {
            get {
                return ResourceManager.GetString("TDMSFinishVM_RefreshCurrentView_All_timelines", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Author.
        /// </summary>
        public static string TDMSFinishVM_RefreshCurrentView_Author {
            get {
                return ResourceManager.GetString("TDMSFinishVM_RefreshCurrentView_Author", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Export time.
        /// </summary>
        public static string TDMSFinishVM_RefreshCurrentView_Export_time {
            get {
                return ResourceManager.GetString("TDMSFinishVM_RefreshCurrentView_Export_time", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to File per.
        /// </summary>
        public static string TDMSFinishVM_RefreshCurrentView_File_per {
            get {
                return ResourceManager.GetString("TDMSFinishVM_RefreshCurrentView_File_per", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Group by.
        /// </summary>
        public static string TDMSFinishVM_RefreshCurrentView_Group_by {
            get {
                return ResourceManager.GetString("TDMSFinishVM_RefreshCurrentView_Group_by", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Include Min/Max.
        /// </summary>
        public static string TDMSFinishVM_RefreshCurrentView_Include_Min_Max {
            get {
                return ResourceManager.GetString("TDMSFinishVM_RefreshCurrentView_Include_Min_Max", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Title.
        /// </summary>
        public static string TDMSFinishVM_RefreshCurrentView_Title {
            get {
                return ResourceManager.GetString("TDMSFinishVM_RefreshCurrentView_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to TDMS data file [..]\{0}\{1}.
        /// </summary>
        public static string TDMSFinishVM_TDMSFinishVM_TDMS_data_file____0______0_ {
            get {
                return ResourceManager.GetString("TDMSFinishVM_TDMSFinishVM_TDMS_data_file____0______0_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to TDMS Properties.
        /// </summary>
        public static string TDMSPropertySelectorVM_TDMSPropertySelectorVM_TDMS_Properties {
            get {
                return ResourceManager.GetString("TDMSPropertySelectorVM_TDMSPropertySelectorVM_TDMS_Properties", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bigger.
        /// </summary>
        public static string ThresholdCompareOperatorConverter_ThresholdCompareOperatorConverter_Bigger {
            get {
                return ResourceManager.GetString("ThresholdCompareOperatorConverter_ThresholdCompareOperatorConverter_Bigger", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bigger or Equal.
        /// </summary>
        public static string ThresholdCompareOperatorConverter_ThresholdCompareOperatorConverter_Bigger_or_Equal {
            get {
                return ResourceManager.GetString("ThresholdCompareOperatorConverter_ThresholdCompareOperatorConverter_Bigger_or_Equal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Smaller.
        /// </summary>
        public static string ThresholdCompareOperatorConverter_ThresholdCompareOperatorConverter_Smaller {
            get {
                return ResourceManager.GetString("ThresholdCompareOperatorConverter_ThresholdCompareOperatorConverter_Smaller", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Smaller or Equal.
        /// </summary>
        public static string ThresholdCompareOperatorConverter_ThresholdCompareOperatorConverter_Smaller_or_Equal {
            get {
                return ResourceManager.GetString("ThresholdCompareOperatorConverter_ThresholdCompareOperatorConverter_Smaller_or_Equal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies how a value has to compare to the threshold..
        /// </summary>
        public static string ThresholdCondition_Operator_Description {
            get {
                return ResourceManager.GetString("ThresholdCondition.Operator.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Operator.
        /// </summary>
        public static string ThresholdCondition_Operator_DisplayName {
            get {
                return ResourceManager.GetString("ThresholdCondition.Operator.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies the threshold to compare the data with..
        /// </summary>
        public static string ThresholdCondition_Threshold_Description {
            get {
                return ResourceManager.GetString("ThresholdCondition.Threshold.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Threshold.
        /// </summary>
        public static string ThresholdCondition_Threshold_DisplayName {
            get {
                return ResourceManager.GetString("ThresholdCondition.Threshold.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ThresholdConditionBigger {
            get {
                object obj = ResourceManager.GetObject("ThresholdConditionBigger", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ThresholdConditionSmaller {
            get {
                object obj = ResourceManager.GetObject("ThresholdConditionSmaller", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies the date-time format of the time axis labels..
        /// </summary>
        public static string TimeAxis_AbsoluteTimesFormat_Description {
            get {
                return ResourceManager.GetString("TimeAxis.AbsoluteTimesFormat.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Absolute times format.
        /// </summary>
        public static string TimeAxis_AbsoluteTimesFormat_DisplayName {
            get {
                return ResourceManager.GetString("TimeAxis.AbsoluteTimesFormat.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies whether the graph uses absolute or relative time format..
        /// </summary>
        public static string TimeAxis_ShowAbsoluteTimes_Description {
            get {
                return ResourceManager.GetString("TimeAxis.ShowAbsoluteTimes.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Show absolute times.
        /// </summary>
        public static string TimeAxis_ShowAbsoluteTimes_DisplayName {
            get {
                return ResourceManager.GetString("TimeAxis.ShowAbsoluteTimes.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Time Axis.
        /// </summary>
        public static string TimeAxis_TimeAxis_Time_Axis {
            get {
                return ResourceManager.GetString("TimeAxis_TimeAxis_Time_Axis", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies either that the markers have to cover the whole arrays of the relevant variables or only the data points in the visible chart range.
        ///True - market covers the whole array of variables.
        ///False - markers cover the visible range of the graph. They are re-positioned when scrolling..
        /// </summary>
        public static string TimeMarker_ShowFullArray_Description {
            get {
                return ResourceManager.GetString("TimeMarker.ShowFullArray.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Show full array.
        /// </summary>
        public static string TimeMarker_ShowFullArray_DisplayName {
            get {
                return ResourceManager.GetString("TimeMarker.ShowFullArray.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies how the time marker is drawn in the chart, e.g. style, colors..
        /// </summary>
        public static string TimeMarker_Style_Description {
            get {
                return ResourceManager.GetString("TimeMarker.Style.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Style.
        /// </summary>
        public static string TimeMarker_Style_DisplayName {
            get {
                return ResourceManager.GetString("TimeMarker.Style.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies the 3D-Style of the time marker..
        /// </summary>
        public static string TimeMarker_Style3D_Description {
            get {
                return ResourceManager.GetString("TimeMarker.Style3D.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 3D-Style.
        /// </summary>
        public static string TimeMarker_Style3D_DisplayName {
            get {
                return ResourceManager.GetString("TimeMarker.Style3D.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Time Marker.
        /// </summary>
        public static string TimeMarker_TimeMarker_Time_Marker {
            get {
                return ResourceManager.GetString("TimeMarker_TimeMarker_Time_Marker", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to End Record.
        /// </summary>
        public static string TimeSelectorVM_InitEndExportComboBox_End_Record {
            get {
                return ResourceManager.GetString("TimeSelectorVM_InitEndExportComboBox_End_Record", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Start Record.
        /// </summary>
        public static string TimeSelectorVM_InitStartExportComboBox_Start_Record {
            get {
                return ResourceManager.GetString("TimeSelectorVM_InitStartExportComboBox_Start_Record", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Time.
        /// </summary>
        public static string TimeSelectorVM_TimeSelectorVM_Time {
            get {
                return ResourceManager.GetString("TimeSelectorVM_TimeSelectorVM_Time", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies the time between the beginning of the array and the trigger..
        /// </summary>
        public static string TimeShiftStyle_TimeShift_µs__Description {
            get {
                return ResourceManager.GetString("TimeShiftStyle.TimeShift[µs].Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Time shift [µs].
        /// </summary>
        public static string TimeShiftStyle_TimeShift_µs__DisplayName {
            get {
                return ResourceManager.GetString("TimeShiftStyle.TimeShift[µs].DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon Trigger {
            get {
                object obj = ResourceManager.GetObject("Trigger", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Export.
        /// </summary>
        public static string TriggerEventActionConverter_FriendlyNames_Export {
            get {
                return ResourceManager.GetString("TriggerEventActionConverter_FriendlyNames_Export", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Report Data.
        /// </summary>
        public static string TriggerEventActionConverter_FriendlyNames_Report_Data {
            get {
                return ResourceManager.GetString("TriggerEventActionConverter_FriendlyNames_Report_Data", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Report Data and Trigger.
        /// </summary>
        public static string TriggerEventActionConverter_FriendlyNames_Report_DataTrigger {
            get {
                return ResourceManager.GetString("TriggerEventActionConverter_FriendlyNames_Report_DataTrigger", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Report Trigger.
        /// </summary>
        public static string TriggerEventActionConverter_FriendlyNames_Report_Trigger {
            get {
                return ResourceManager.GetString("TriggerEventActionConverter_FriendlyNames_Report_Trigger", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Restart Display.
        /// </summary>
        public static string TriggerEventActionConverter_FriendlyNames_Restart_Display {
            get {
                return ResourceManager.GetString("TriggerEventActionConverter_FriendlyNames_Restart_Display", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Set Mark.
        /// </summary>
        public static string TriggerEventActionConverter_FriendlyNames_Set_Mark {
            get {
                return ResourceManager.GetString("TriggerEventActionConverter_FriendlyNames_Set_Mark", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Start Record.
        /// </summary>
        public static string TriggerEventActionConverter_FriendlyNames_Start_Record {
            get {
                return ResourceManager.GetString("TriggerEventActionConverter_FriendlyNames_Start_Record", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Start Subsave.
        /// </summary>
        public static string TriggerEventActionConverter_FriendlyNames_Start_Subsave {
            get {
                return ResourceManager.GetString("TriggerEventActionConverter_FriendlyNames_Start_Subsave", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Stop Display.
        /// </summary>
        public static string TriggerEventActionConverter_FriendlyNames_Stop_Display {
            get {
                return ResourceManager.GetString("TriggerEventActionConverter_FriendlyNames_Stop_Display", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Stop Record.
        /// </summary>
        public static string TriggerEventActionConverter_FriendlyNames_Stop_Record {
            get {
                return ResourceManager.GetString("TriggerEventActionConverter_FriendlyNames_Stop_Record", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Stop Subsave.
        /// </summary>
        public static string TriggerEventActionConverter_FriendlyNames_Stop_Subsave {
            get {
                return ResourceManager.GetString("TriggerEventActionConverter_FriendlyNames_Stop_Subsave", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Last Data.
        /// </summary>
        public static string TriggerExportTimeModesConverter_FriendlyNames_LastData {
            get {
                return ResourceManager.GetString("TriggerExportTimeModesConverter_FriendlyNames_LastData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Since Last Trigger.
        /// </summary>
        public static string TriggerExportTimeModesConverter_FriendlyNames_SinceLastTrigger {
            get {
                return ResourceManager.GetString("TriggerExportTimeModesConverter_FriendlyNames_SinceLastTrigger", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Time Range.
        /// </summary>
        public static string TriggerExportTimeModesConverter_FriendlyNames_TimeRange {
            get {
                return ResourceManager.GetString("TriggerExportTimeModesConverter_FriendlyNames_TimeRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Could not copy File {0} to ProjectPath {1} because {2}.
        /// </summary>
        public static string TriggerGroup__Copy_Could_not_copy_File_to_ProjectPath {
            get {
                return ResourceManager.GetString("TriggerGroup__Copy_Could_not_copy_File_to_ProjectPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies a text comment that is added to the next trigger (if OnTrigger-Event was configured to export data).
        ///default-value: &apos;&apos;.
        /// </summary>
        public static string TriggerGroup_AddComment_Description {
            get {
                return ResourceManager.GetString("TriggerGroup.AddComment.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add Comment.
        /// </summary>
        public static string TriggerGroup_AddComment_DisplayName {
            get {
                return ResourceManager.GetString("TriggerGroup.AddComment.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to TriggerGroup: &apos;{0}&apos; released a &apos;{1}&apos; Event at {2}.
        /// </summary>
        public static string TriggerGroup_AddTrigger_Triggergroup___0___released_a___1___Event_at___2___ {
            get {
                return ResourceManager.GetString("TriggerGroup_AddTrigger_Triggergroup___0___released_a___1___Event_at___2___", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unable to load the specified content &apos;{0}&apos;!.
        /// </summary>
        public static string TriggerGroup_AddTrigger_Unable_to_load_the_specified_content_value_ {
            get {
                return ResourceManager.GetString("TriggerGroup_AddTrigger_Unable_to_load_the_specified_content_value_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies whether triggers or exports should be deleted. E.g. setting it to &apos;Export-Time&apos; will delete the exports older than the specified time range..
        /// </summary>
        public static string TriggerGroup_Autodeletemode_Description {
            get {
                return ResourceManager.GetString("TriggerGroup.Autodeletemode.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Autodelete Mode.
        /// </summary>
        public static string TriggerGroup_Autodeletemode_DisplayName {
            get {
                return ResourceManager.GetString("TriggerGroup.Autodeletemode.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies whether the connected charts are cleared when a trigger event is executed..
        /// </summary>
        public static string TriggerGroup_ClearChart_Description {
            get {
                return ResourceManager.GetString("TriggerGroup.ClearChart.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Clear Chart.
        /// </summary>
        public static string TriggerGroup_ClearChart_DisplayName {
            get {
                return ResourceManager.GetString("TriggerGroup.ClearChart.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Color.
        /// </summary>
        public static string TriggerGroup_Color_DisplayName {
            get {
                return ResourceManager.GetString("TriggerGroup.Color.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies the charts that are executing trigger-events..
        /// </summary>
        public static string TriggerGroup_ConnectedCharts_Description {
            get {
                return ResourceManager.GetString("TriggerGroup.ConnectedCharts.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Connected Charts.
        /// </summary>
        public static string TriggerGroup_ConnectedCharts_DisplayName {
            get {
                return ResourceManager.GetString("TriggerGroup.ConnectedCharts.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies the maximal amount of trigger or exports. E.g setting it to &apos;Export-Amount&apos; limits the exports to the latest &apos;n&apos; amount..
        /// </summary>
        public static string TriggerGroup_Deletemorethan_Description {
            get {
                return ResourceManager.GetString("TriggerGroup.Deletemorethan.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DeleteMoreThan.
        /// </summary>
        public static string TriggerGroup_Deletemorethan_DisplayName {
            get {
                return ResourceManager.GetString("TriggerGroup.Deletemorethan.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies the time range of triggers or exports. E.g setting it to &apos;Trigger-Time&apos; will discard triggers oder than the specified time range. If &apos;Auto-Delete&apos; only considers exports oder in comparison to the latest data..
        /// </summary>
        public static string TriggerGroup_Deleteolderthan_Description {
            get {
                return ResourceManager.GetString("TriggerGroup.Deleteolderthan.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DeleteOlderThan.
        /// </summary>
        public static string TriggerGroup_Deleteolderthan_DisplayName {
            get {
                return ResourceManager.GetString("TriggerGroup.Deleteolderthan.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies whether the trigger-events are executed or if this trigger-group is disabled..
        /// </summary>
        public static string TriggerGroup_Enabled_Description {
            get {
                return ResourceManager.GetString("TriggerGroup.Enabled.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enabled.
        /// </summary>
        public static string TriggerGroup_Enabled_DisplayName {
            get {
                return ResourceManager.GetString("TriggerGroup.Enabled.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies the configuration used for data exports..
        /// </summary>
        public static string TriggerGroup_Exportconfig_Description {
            get {
                return ResourceManager.GetString("TriggerGroup.Exportconfig.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Export Configuration.
        /// </summary>
        public static string TriggerGroup_Exportconfig_DisplayName {
            get {
                return ResourceManager.GetString("TriggerGroup.Exportconfig.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies the path where all exports are saved at..
        /// </summary>
        public static string TriggerGroup_ExportPath_Description {
            get {
                return ResourceManager.GetString("TriggerGroup.ExportPath.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Export Path.
        /// </summary>
        public static string TriggerGroup_ExportPath_DisplayName {
            get {
                return ResourceManager.GetString("TriggerGroup.ExportPath.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies the mode the exports are cut..
        /// </summary>
        public static string TriggerGroup_ExportTimeRange_Description {
            get {
                return ResourceManager.GetString("TriggerGroup.ExportTimeRange.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Export Time Mode.
        /// </summary>
        public static string TriggerGroup_ExportTimeRange_DisplayName {
            get {
                return ResourceManager.GetString("TriggerGroup.ExportTimeRange.DisplayName", resourceCulture);
            }
        }
    }
}
