namespace TwinCAT.Measurement.Scope.API.Properties {
    using System;
    
    
    public partial class Resource {
        
        public static string IotFileAcquisition_SymbolName_DisplayName {
            get {
                return ResourceManager.GetString("IotFileAcquisition.SymbolName.DisplayName", resourceCulture);
            }
        }

        public static string IotFileAcquisition_ValueByteOffset_Description {
            get {
                return ResourceManager.GetString("IotFileAcquisition.ValueByteOffset.Description", resourceCulture);
            }
        }

        public static string IotFileAcquisition_ValueByteOffset_DisplayName {
            get {
                return ResourceManager.GetString("IotFileAcquisition.ValueByteOffset.DisplayName", resourceCulture);
            }
        }

        public static string IotFileSequence_LocalData_Description {
            get {
                return ResourceManager.GetString("IotFileSequence.LocalData.Description", resourceCulture);
            }
        }

        public static string IotFileSequence_LocalData_DisplayName {
            get {
                return ResourceManager.GetString("IotFileSequence.LocalData.DisplayName", resourceCulture);
            }
        }

        public static string IotFileSequence_RefFilePath_Description {
            get {
                return ResourceManager.GetString("IotFileSequence.RefFilePath.Description", resourceCulture);
            }
        }

        public static string IotFileSequence_RefFilePath_DisplayName {
            get {
                return ResourceManager.GetString("IotFileSequence.RefFilePath.DisplayName", resourceCulture);
            }
        }

        public static string IotFileSequence_SymbolName_Description {
            get {
                return ResourceManager.GetString("IotFileSequence.SymbolName.Description", resourceCulture);
            }
        }

        public static string IotFileSequence_SymbolName_DisplayName {
            get {
                return ResourceManager.GetString("IotFileSequence.SymbolName.DisplayName", resourceCulture);
            }
        }

        public static string JPEGExporter_Export_Could_not_clean_up_dir_Name {
            get {
                return ResourceManager.GetString("JPEGExporter_Export_Could_not_clean_up_dir_Name", resourceCulture);
            }
        }

        public static string JPEGExporter_Export_Could_not_export_to_directory_Name {
            get {
                return ResourceManager.GetString("JPEGExporter_Export_Could_not_export_to_directory_Name", resourceCulture);
            }
        }

        public static string JPEGExporter_Export_Error_during_export {
            get {
                return ResourceManager.GetString("JPEGExporter_Export_Error_during_export", resourceCulture);
            }
        }

        public static string LinestateConverter2_LinestateConverter2_Bold {
            get {
                return ResourceManager.GetString("LinestateConverter2_LinestateConverter2_Bold", resourceCulture);
            }
        }

        public static string LinestateConverter2_LinestateConverter2_Colored {
            get {
                return ResourceManager.GetString("LinestateConverter2_LinestateConverter2_Colored", resourceCulture);
            }
        }

        public static string LinestateConverter2_LinestateConverter2_Dashed {
            get {
                return ResourceManager.GetString("LinestateConverter2_LinestateConverter2_Dashed", resourceCulture);
            }
        }

        public static string LinestateConverter2_LinestateConverter2_Invisible {
            get {
                return ResourceManager.GetString("LinestateConverter2_LinestateConverter2_Invisible", resourceCulture);
            }
        }

        public static string LinestateConverter2_LinestateConverter2_Normal {
            get {
                return ResourceManager.GetString("LinestateConverter2_LinestateConverter2_Normal", resourceCulture);
            }
        }

        public static string Magnifier_Color_Description {
            get {
                return ResourceManager.GetString("Magnifier.Color.Description", resourceCulture);
            }
        }

        public static string Magnifier_Color_DisplayName {
            get {
                return ResourceManager.GetString("Magnifier.Color.DisplayName", resourceCulture);
            }
        }

        public static string MainExportWizardVM_GetPageAfterBINPropertySelector_Custom_BIN_Header {
            get {
                return ResourceManager.GetString("MainExportWizardVM_GetPageAfterBINPropertySelector_Custom_BIN_Header", resourceCulture);
            }
        }

        public static string MainExportWizardVM_GetPageAfterCSVPropertySelector_Custom_CSV_Header {
            get {
                return ResourceManager.GetString("MainExportWizardVM_GetPageAfterCSVPropertySelector_Custom_CSV_Header", resourceCulture);
            }
        }

        public static string MapColumnScrollData_UpdateText_ {
            get {
                return ResourceManager.GetString("MapColumnScrollData_UpdateText_", resourceCulture);
            }
        }

        public static string Marker_Bandwidth_Description {
            get {
                return ResourceManager.GetString("Marker.Bandwidth.Description", resourceCulture);
            }
        }

        public static string Marker_Bandwidth_DisplayName {
            get {
                return ResourceManager.GetString("Marker.Bandwidth.DisplayName", resourceCulture);
            }
        }

        public static string Marker_BindAxisvalue_Description {
            get {
                return ResourceManager.GetString("Marker.BindAxisvalue.Description", resourceCulture);
            }
        }

        public static string Marker_BindAxisvalue_DisplayName {
            get {
                return ResourceManager.GetString("Marker.BindAxisvalue.DisplayName", resourceCulture);
            }
        }

        public static string Marker_Color_Description {
            get {
                return ResourceManager.GetString("Marker.Color.Description", resourceCulture);
            }
        }

        public static string Marker_Color_DisplayName {
            get {
                return ResourceManager.GetString("Marker.Color.DisplayName", resourceCulture);
            }
        }

        public static string Marker_LineStyle_Description {
            get {
                return ResourceManager.GetString("Marker.LineStyle.Description", resourceCulture);
            }
        }

        public static string Marker_LineStyle_DisplayName {
            get {
                return ResourceManager.GetString("Marker.LineStyle.DisplayName", resourceCulture);
            }
        }

        public static string Marker_Locked_Description {
            get {
                return ResourceManager.GetString("Marker.Locked.Description", resourceCulture);
            }
        }

        public static string Marker_Locked_DisplayName {
            get {
                return ResourceManager.GetString("Marker.Locked.DisplayName", resourceCulture);
            }
        }

        public static string Marker_Marker_Marker {
            get {
                return ResourceManager.GetString("Marker_Marker_Marker", resourceCulture);
            }
        }

        public static string Marker_OnBandwidthValidating_Bandwidth_could_not_be_less_than_0_ {
            get {
                return ResourceManager.GetString("Marker_OnBandwidthValidating_Bandwidth_could_not_be_less_than_0_", resourceCulture);
            }
        }

        public static string Marker_OnWidthValidating_Width_could_not_be_less_than_1_ {
            get {
                return ResourceManager.GetString("Marker_OnWidthValidating_Width_could_not_be_less_than_1_", resourceCulture);
            }
        }

        public static string Marker_Position_Description {
            get {
                return ResourceManager.GetString("Marker.Position.Description", resourceCulture);
            }
        }

        public static string Marker_Position_DisplayName {
            get {
                return ResourceManager.GetString("Marker.Position.DisplayName", resourceCulture);
            }
        }

        public static string Marker_Precision_Description {
            get {
                return ResourceManager.GetString("Marker.Precision.Description", resourceCulture);
            }
        }

        public static string Marker_Precision_DisplayName {
            get {
                return ResourceManager.GetString("Marker.Precision.DisplayName", resourceCulture);
            }
        }

        public static string Marker_ShowPosition_Description {
            get {
                return ResourceManager.GetString("Marker.ShowPosition.Description", resourceCulture);
            }
        }

        public static string Marker_ShowPosition_DisplayName {
            get {
                return ResourceManager.GetString("Marker.ShowPosition.DisplayName", resourceCulture);
            }
        }

        public static string Marker_ShowTitle_Description {
            get {
                return ResourceManager.GetString("Marker.ShowTitle.Description", resourceCulture);
            }
        }

        public static string Marker_ShowTitle_DisplayName {
            get {
                return ResourceManager.GetString("Marker.ShowTitle.DisplayName", resourceCulture);
            }
        }

        public static string Marker_TimePosition_Description {
            get {
                return ResourceManager.GetString("Marker.TimePosition.Description", resourceCulture);
            }
        }

        public static string Marker_TimePosition_DisplayName {
            get {
                return ResourceManager.GetString("Marker.TimePosition.DisplayName", resourceCulture);
            }
        }

        public static string Marker_Visible_Description {
            get {
                return ResourceManager.GetString("Marker.Visible.Description", resourceCulture);
            }
        }

        public static string Marker_Visible_DisplayName {
            get {
                return ResourceManager.GetString("Marker.Visible.DisplayName", resourceCulture);
            }
        }

        public static string Marker_Width_Description {
            get {
                return ResourceManager.GetString("Marker.Width.Description", resourceCulture);
            }
        }

        public static string Marker_Width_DisplayName {
            get {
                return ResourceManager.GetString("Marker.Width.DisplayName", resourceCulture);
            }
        }

        public static string Marker3DStyle_AllLines {
            get {
                return ResourceManager.GetString("Marker3DStyle.AllLines", resourceCulture);
            }
        }

        public static string Marker3DStyle_AllPoints {
            get {
                return ResourceManager.GetString("Marker3DStyle.AllPoints", resourceCulture);
            }
        }

        public static string Marker3DStyle_DataPoint {
            get {
                return ResourceManager.GetString("Marker3DStyle.DataPoint", resourceCulture);
            }
        }

        public static string Marker3DStyle_LineOnGrid {
            get {
                return ResourceManager.GetString("Marker3DStyle.LineOnGrid", resourceCulture);
            }
        }

        public static string Marker3DStyle_LineToGrid {
            get {
                return ResourceManager.GetString("Marker3DStyle.LineToGrid", resourceCulture);
            }
        }

        public static string Marker3DStyle_PointOnAxis {
            get {
                return ResourceManager.GetString("Marker3DStyle.PointOnAxis", resourceCulture);
            }
        }

        public static string Marker3DStyle_PointOnGrid {
            get {
                return ResourceManager.GetString("Marker3DStyle.PointOnGrid", resourceCulture);
            }
        }

        public static string Marker3DStyle_ShowFull {
            get {
                return ResourceManager.GetString("Marker3DStyle.ShowFull", resourceCulture);
            }
        }

        public static string MarkerContainer__AddMember_Max_Image_Amount_is_reached_ {
            get {
                return ResourceManager.GetString("MarkerContainer__AddMember_Max_Image_Amount_is_reached_", resourceCulture);
            }
        }

        public static string MarkerContainer_MarkerContainer_Marker_Container {
            get {
                return ResourceManager.GetString("MarkerContainer_MarkerContainer_Marker_Container", resourceCulture);
            }
        }

        public static string MarkerControlStyle_AutoMarkerDiffs_Description {
            get {
                return ResourceManager.GetString("MarkerControlStyle.AutoMarkerDiffs.Description", resourceCulture);
            }
        }

        public static string MarkerControlStyle_AutoMarkerDiffs_DisplayName {
            get {
                return ResourceManager.GetString("MarkerControlStyle.AutoMarkerDiffs.DisplayName", resourceCulture);
            }
        }

        public static string MarkerControlStyle_CreateNewMember_Element_allready_exists_in_the_MarkerTable__0_ {
            get {
                return ResourceManager.GetString("MarkerControlStyle_CreateNewMember_Element_allready_exists_in_the_MarkerTable__0_" +
                        "", resourceCulture);
            }
        }

        public static string MarkerControlStyle_MarkerControlStyle_Marker_Control_Style {
            get {
                return ResourceManager.GetString("MarkerControlStyle_MarkerControlStyle_Marker_Control_Style", resourceCulture);
            }
        }

        public static string MarkerControlStyle_MarkerInRows_Description {
            get {
                return ResourceManager.GetString("MarkerControlStyle.MarkerInRows.Description", resourceCulture);
            }
        }

        public static string MarkerControlStyle_MarkerInRows_DisplayName {
            get {
                return ResourceManager.GetString("MarkerControlStyle.MarkerInRows.DisplayName", resourceCulture);
            }
        }

        public static string MarkerControlStyle_ReferencedMember_Description {
            get {
                return ResourceManager.GetString("MarkerControlStyle.ReferencedMember.Description", resourceCulture);
            }
        }

        public static string MarkerControlStyle_ReferencedMember_DisplayName {
            get {
                return ResourceManager.GetString("MarkerControlStyle.ReferencedMember.DisplayName", resourceCulture);
            }
        }

        public static string MarkerControlStyle_ReferencedMemberGuid_Description {
            get {
                return ResourceManager.GetString("MarkerControlStyle.ReferencedMemberGuid.Description", resourceCulture);
            }
        }

        public static string MarkerControlStyle_ReferencedMemberGuid_DisplayName {
            get {
                return ResourceManager.GetString("MarkerControlStyle.ReferencedMemberGuid.DisplayName", resourceCulture);
            }
        }

        public static string MarkerControlStyle_ShowAbsoluteTimes_Description {
            get {
                return ResourceManager.GetString("MarkerControlStyle.ShowAbsoluteTimes.Description", resourceCulture);
            }
        }

        public static string MarkerControlStyle_ShowAbsoluteTimes_DisplayName {
            get {
                return ResourceManager.GetString("MarkerControlStyle.ShowAbsoluteTimes.DisplayName", resourceCulture);
            }
        }

        public static string MarkerControlStyle_ShowColoredDot_Description {
            get {
                return ResourceManager.GetString("MarkerControlStyle.ShowColoredDot.Description", resourceCulture);
            }
        }

        public static string MarkerControlStyle_ShowColoredDot_DisplayName {
            get {
                return ResourceManager.GetString("MarkerControlStyle.ShowColoredDot.DisplayName", resourceCulture);
            }
        }

        public static string MarkerControlStyle_ShowColoredText_Description {
            get {
                return ResourceManager.GetString("MarkerControlStyle.ShowColoredText.Description", resourceCulture);
            }
        }

        public static string MarkerControlStyle_ShowColoredText_DisplayName {
            get {
                return ResourceManager.GetString("MarkerControlStyle.ShowColoredText.DisplayName", resourceCulture);
            }
        }

        public static string MarkerControlStyle_ShowHexValues_Description {
            get {
                return ResourceManager.GetString("MarkerControlStyle.ShowHexValues.Description", resourceCulture);
            }
        }

        public static string MarkerControlStyle_ShowHexValues_DisplayName {
            get {
                return ResourceManager.GetString("MarkerControlStyle.ShowHexValues.DisplayName", resourceCulture);
            }
        }

        public static string MarkerControlStyle_ShowUnits_Description {
            get {
                return ResourceManager.GetString("MarkerControlStyle.ShowUnits.Description", resourceCulture);
            }
        }

        public static string MarkerControlStyle_ShowUnits_DisplayName {
            get {
                return ResourceManager.GetString("MarkerControlStyle.ShowUnits.DisplayName", resourceCulture);
            }
        }

        public static System.Drawing.Icon MarkerGroup {
            get {
                object obj = ResourceManager.GetObject("MarkerGroup", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        public static string MarkerTable_Container_Type_Description {
            get {
                return ResourceManager.GetString("MarkerTable_Container.Type.Description", resourceCulture);
            }
        }

        public static string MarkerTable_Container_Type_DisplayName {
            get {
                return ResourceManager.GetString("MarkerTable_Container.Type.DisplayName", resourceCulture);
            }
        }

        public static string MarkerTable_PairContainer_FirstElement_Description {
            get {
                return ResourceManager.GetString("MarkerTable_PairContainer.FirstElement.Description", resourceCulture);
            }
        }

        public static string MarkerTable_PairContainer_FirstElement_DisplayName {
            get {
                return ResourceManager.GetString("MarkerTable_PairContainer.FirstElement.DisplayName", resourceCulture);
            }
        }

        public static string MarkerTable_PairContainer_GuidFirstElement_Description {
            get {
                return ResourceManager.GetString("MarkerTable_PairContainer.GuidFirstElement.Description", resourceCulture);
            }
        }

        public static string MarkerTable_PairContainer_GuidFirstElement_DisplayName {
            get {
                return ResourceManager.GetString("MarkerTable_PairContainer.GuidFirstElement.DisplayName", resourceCulture);
            }
        }

        public static string MarkerTable_PairContainer_GuidSecondElement_Description {
            get {
                return ResourceManager.GetString("MarkerTable_PairContainer.GuidSecondElement.Description", resourceCulture);
            }
        }

        public static string MarkerTable_PairContainer_GuidSecondElement_DisplayName {
            get {
                return ResourceManager.GetString("MarkerTable_PairContainer.GuidSecondElement.DisplayName", resourceCulture);
            }
        }

        public static string MarkerTable_PairContainer_SecondElement_Description {
            get {
                return ResourceManager.GetString("MarkerTable_PairContainer.SecondElement.Description", resourceCulture);
            }
        }

        public static string MarkerTable_PairContainer_SecondElement_DisplayName {
            get {
                return ResourceManager.GetString("MarkerTable_PairContainer.SecondElement.DisplayName", resourceCulture);
            }
        }

        public static string MarkerTable_SingleContainer_GuidUsedValue_Description {
            get {
                return ResourceManager.GetString("MarkerTable_SingleContainer.GuidUsedValue.Description", resourceCulture);
            }
        }

        public static string MarkerTable_SingleContainer_GuidUsedValue_DisplayName {
            get {
                return ResourceManager.GetString("MarkerTable_SingleContainer.GuidUsedValue.DisplayName", resourceCulture);
            }
        }

        public static string MarkerTable_SingleContainer_UsedValue_Description {
            get {
                return ResourceManager.GetString("MarkerTable_SingleContainer.UsedValue.Description", resourceCulture);
            }
        }

        public static string MarkerTable_SingleContainer_UsedValue_DisplayName {
            get {
                return ResourceManager.GetString("MarkerTable_SingleContainer.UsedValue.DisplayName", resourceCulture);
            }
        }

        public static string MarkerTypeConverter_ConvertTo_Invisible {
            get {
                return ResourceManager.GetString("MarkerTypeConverter_ConvertTo_Invisible", resourceCulture);
            }
        }

        public static string MarkerWindow_MissingSelection {
            get {
                return ResourceManager.GetString("MarkerWindow_MissingSelection", resourceCulture);
            }
        }

        public static string Message_Acquisition_DbRecords_Caption {
            get {
                return ResourceManager.GetString("Message_Acquisition_DbRecords_Caption", resourceCulture);
            }
        }

        public static string Message_Acquisition_DbRecords_Text {
            get {
                return ResourceManager.GetString("Message_Acquisition_DbRecords_Text", resourceCulture);
            }
        }

        public static string Message_Acquisition_IotFileRecords_Caption {
            get {
                return ResourceManager.GetString("Message_Acquisition_IotFileRecords_Caption", resourceCulture);
            }
        }

        public static string Message_Acquisition_IotFileRecords_Text {
            get {
                return ResourceManager.GetString("Message_Acquisition_IotFileRecords_Text", resourceCulture);
            }
        }

        public static string Message_Acquisition_IrregularOversampling {
            get {
                return ResourceManager.GetString("Message_Acquisition_IrregularOversampling", resourceCulture);
            }
        }

        public static string Message_Acquisition_MqttRecords_Caption {
            get {
                return ResourceManager.GetString("Message_Acquisition_MqttRecords_Caption", resourceCulture);
            }
        }

        public static string Message_Acquisition_MqttRecords_Text {
            get {
                return ResourceManager.GetString("Message_Acquisition_MqttRecords_Text", resourceCulture);
            }
        }

        public static string Message_Acquisition_SVDXRecords_Caption {
            get {
                return ResourceManager.GetString("Message_Acquisition_SVDXRecords_Caption", resourceCulture);
            }
        }

        public static string Message_Acquisition_SVDXRecords_Text {
            get {
                return ResourceManager.GetString("Message_Acquisition_SVDXRecords_Text", resourceCulture);
            }
        }

        public static string Message_Acquisition_ToLongSequenceData_Text {
            get {
                return ResourceManager.GetString("Message_Acquisition_ToLongSequenceData_Text", resourceCulture);
            }
        }

        public static string Message_Acquisition_ToLongSequenceData_Title {
            get {
                return ResourceManager.GetString("Message_Acquisition_ToLongSequenceData_Title", resourceCulture);
            }
        }

        public static string Message_Acquisition_UseSubSymbolsOfAStruct_Text {
            get {
                return ResourceManager.GetString("Message_Acquisition_UseSubSymbolsOfAStruct_Text", resourceCulture);
            }
        }

        public static string Message_Acquisition_UseSubSymbolsOfAStruct_Title {
            get {
                return ResourceManager.GetString("Message_Acquisition_UseSubSymbolsOfAStruct_Title", resourceCulture);
            }
        }

        public static string Message_ArrayAcquisition_ToLongSequenceData_Text {
            get {
                return ResourceManager.GetString("Message_ArrayAcquisition_ToLongSequenceData_Text", resourceCulture);
            }
        }

        public static string Message_ArrayBarChart_UpdateAdsSampleTime_Text {
            get {
                return ResourceManager.GetString("Message_ArrayBarChart_UpdateAdsSampleTime_Text", resourceCulture);
            }
        }

        public static string Message_ArrayBarChart_UpdateAdsSampleTime_Title {
            get {
                return ResourceManager.GetString("Message_ArrayBarChart_UpdateAdsSampleTime_Title", resourceCulture);
            }
        }

        public static string Message_AxisGroup_RefreshMarkerPositionAfterChangingOffsetOfAChannel_Text {
            get {
                return ResourceManager.GetString("Message_AxisGroup_RefreshMarkerPositionAfterChangingOffsetOfAChannel_Text", resourceCulture);
            }
        }

        public static string Message_AxisGroup_RefreshMarkerPositionAfterChangingOffsetOfAChannel_Title {
            get {
                return ResourceManager.GetString("Message_AxisGroup_RefreshMarkerPositionAfterChangingOffsetOfAChannel_Title", resourceCulture);
            }
        }

        public static string Message_AxisGroup_RefreshMarkerPositionAfterChangingScaleFactorOfAChannel_Text {
            get {
                return ResourceManager.GetString("Message_AxisGroup_RefreshMarkerPositionAfterChangingScaleFactorOfAChannel_Text", resourceCulture);
            }
        }

        public static string Message_AxisGroup_RefreshMarkerPositionAfterChangingScaleFactorOfAChannel_Title {
            get {
                return ResourceManager.GetString("Message_AxisGroup_RefreshMarkerPositionAfterChangingScaleFactorOfAChannel_Title", resourceCulture);
            }
        }

        public static string Message_Caption_ProgressDataSave {
            get {
                return ResourceManager.GetString("Message_Caption_ProgressDataSave", resourceCulture);
            }
        }

        public static string Message_CC_DifferentSampletimes_Text {
            get {
                return ResourceManager.GetString("Message_CC_DifferentSampletimes_Text", resourceCulture);
            }
        }

        public static string Message_CC_DifferentSampletimes_Title {
            get {
                return ResourceManager.GetString("Message_CC_DifferentSampletimes_Title", resourceCulture);
            }
        }

        public static string Message_Ghosting_RefreshVisibilityInGhost_Text {
            get {
                return ResourceManager.GetString("Message_Ghosting_RefreshVisibilityInGhost_Text", resourceCulture);
            }
        }

        public static string Message_Ghosting_RefreshVisibilityInGhost_Title {
            get {
                return ResourceManager.GetString("Message_Ghosting_RefreshVisibilityInGhost_Title", resourceCulture);
            }
        }

        public static string Message_ImageStreamStyle_MarkerColorToMagnifier_Text {
            get {
                return ResourceManager.GetString("Message_ImageStreamStyle_MarkerColorToMagnifier_Text", resourceCulture);
            }
        }

        public static string Message_ImageStreamStyle_MarkerColorToMagnifier_Title {
            get {
                return ResourceManager.GetString("Message_ImageStreamStyle_MarkerColorToMagnifier_Title", resourceCulture);
            }
        }

        public static string Message_MarkerControl_ChangeOrientation_Message {
            get {
                return ResourceManager.GetString("Message_MarkerControl_ChangeOrientation_Message", resourceCulture);
            }
        }

        public static string Message_MarkerControl_ChangeOrientation_Title {
            get {
                return ResourceManager.GetString("Message_MarkerControl_ChangeOrientation_Title", resourceCulture);
            }
        }

        public static string Message_PropertyValueOutOfRange {
            get {
                return ResourceManager.GetString("Message_PropertyValueOutOfRange", resourceCulture);
            }
        }

        public static string Message_RouterStop {
            get {
                return ResourceManager.GetString("Message_RouterStop", resourceCulture);
            }
        }

        public static string Message_ScopeProject_Disconnect_Text {
            get {
                return ResourceManager.GetString("Message_ScopeProject_Disconnect_Text", resourceCulture);
            }
        }

        public static string Message_ScopeProject_Disconnect_Title {
            get {
                return ResourceManager.GetString("Message_ScopeProject_Disconnect_Title", resourceCulture);
            }
        }

        public static string Message_ScopeProject_DisconnectDetached_Text {
            get {
                return ResourceManager.GetString("Message_ScopeProject_DisconnectDetached_Text", resourceCulture);
            }
        }

        public static string Message_ScopeProject_DisconnectDetached_Title {
            get {
                return ResourceManager.GetString("Message_ScopeProject_DisconnectDetached_Title", resourceCulture);
            }
        }

        public static string Message_ScopeProject_GetMailAttachments_Message {
            get {
                return ResourceManager.GetString("Message_ScopeProject_GetMailAttachments_Message", resourceCulture);
            }
        }

        public static string Message_ScopeProject_GetMailAttachments_Title {
            get {
                return ResourceManager.GetString("Message_ScopeProject_GetMailAttachments_Title", resourceCulture);
            }
        }

        public static string Message_ScopeProject_LastAcquistionReferenceRemoved_Text {
            get {
                return ResourceManager.GetString("Message_ScopeProject_LastAcquistionReferenceRemoved_Text", resourceCulture);
            }
        }

        public static string Message_ScopeProject_LastAcquistionReferenceRemoved_Title {
            get {
                return ResourceManager.GetString("Message_ScopeProject_LastAcquistionReferenceRemoved_Title", resourceCulture);
            }
        }

        public static string Message_ScopeProject_LastReferencedAcquistionRemoved_Text {
            get {
                return ResourceManager.GetString("Message_ScopeProject_LastReferencedAcquistionRemoved_Text", resourceCulture);
            }
        }

        public static string Message_ScopeProject_LastReferencedAcquistionRemoved_Title {
            get {
                return ResourceManager.GetString("Message_ScopeProject_LastReferencedAcquistionRemoved_Title", resourceCulture);
            }
        }

        public static string Message_ScopeProject_RetryStartLocalServer {
            get {
                return ResourceManager.GetString("Message_ScopeProject_RetryStartLocalServer", resourceCulture);
            }
        }

        public static string Message_ScopeProject_RetryStartRemoteServer {
            get {
                return ResourceManager.GetString("Message_ScopeProject_RetryStartRemoteServer", resourceCulture);
            }
        }

        public static string Message_ScopeProject_SearchMissingFolder_Text {
            get {
                return ResourceManager.GetString("Message_ScopeProject_SearchMissingFolder_Text", resourceCulture);
            }
        }

        public static string Message_ScopeProject_SearchMissingFolder_Title {
            get {
                return ResourceManager.GetString("Message_ScopeProject_SearchMissingFolder_Title", resourceCulture);
            }
        }

        public static string Message_ScopeProject_StartRemoteServer_Text {
            get {
                return ResourceManager.GetString("Message_ScopeProject_StartRemoteServer_Text", resourceCulture);
            }
        }

        public static string Message_ScopeProject_StartRemoteServer_Title {
            get {
                return ResourceManager.GetString("Message_ScopeProject_StartRemoteServer_Title", resourceCulture);
            }
        }

        public static string Message_ScopeProject_StopRecord_Text {
            get {
                return ResourceManager.GetString("Message_ScopeProject_StopRecord_Text", resourceCulture);
            }
        }

        public static string Message_ScopeProject_StopRecord_Title {
            get {
                return ResourceManager.GetString("Message_ScopeProject_StopRecord_Title", resourceCulture);
            }
        }

        public static string Message_ScopeProject_UseExtendedViewDetailLevel_Text {
            get {
                return ResourceManager.GetString("Message_ScopeProject_UseExtendedViewDetailLevel_Text", resourceCulture);
            }
        }

        public static string Message_ScopeProject_UseExtendedViewDetailLevel_Title {
            get {
                return ResourceManager.GetString("Message_ScopeProject_UseExtendedViewDetailLevel_Title", resourceCulture);
            }
        }

        public static string Message_ScopeProjectBase_SaveProjectForMail_Text {
            get {
                return ResourceManager.GetString("Message_ScopeProjectBase_SaveProjectForMail_Text", resourceCulture);
            }
        }

        public static string Message_ScopeProjectBase_SaveProjectForMail_Title {
            get {
                return ResourceManager.GetString("Message_ScopeProjectBase_SaveProjectForMail_Title", resourceCulture);
            }
        }

        public static string Message_SeriesStyle_LineColorToFillColor_Text {
            get {
                return ResourceManager.GetString("Message_SeriesStyle_LineColorToFillColor_Text", resourceCulture);
            }
        }

        public static string Message_SeriesStyle_LineColorToFillColor_Title {
            get {
                return ResourceManager.GetString("Message_SeriesStyle_LineColorToFillColor_Title", resourceCulture);
            }
        }

        public static string Message_SeriesStyle_LineColorToMarkColor_Text {
            get {
                return ResourceManager.GetString("Message_SeriesStyle_LineColorToMarkColor_Text", resourceCulture);
            }
        }

        public static string Message_SeriesStyle_LineColorToMarkColor_Title {
            get {
                return ResourceManager.GetString("Message_SeriesStyle_LineColorToMarkColor_Title", resourceCulture);
            }
        }

        public static string Message_ServerOverload {
            get {
                return ResourceManager.GetString("Message_ServerOverload", resourceCulture);
            }
        }

        public static string Message_ServerReset {
            get {
                return ResourceManager.GetString("Message_ServerReset", resourceCulture);
            }
        }

        public static string Message_ServerRouterStop {
            get {
                return ResourceManager.GetString("Message_ServerRouterStop", resourceCulture);
            }
        }

        public static string Message_StartException {
            get {
                return ResourceManager.GetString("Message_StartException", resourceCulture);
            }
        }

        public static string Message_Text_SaveDataFailed {
            get {
                return ResourceManager.GetString("Message_Text_SaveDataFailed", resourceCulture);
            }
        }

        public static string Message_TriggerGroup_AutoDeleteFileLoss_Message {
            get {
                return ResourceManager.GetString("Message_TriggerGroup_AutoDeleteFileLoss_Message", resourceCulture);
            }
        }

        public static string Message_TriggerGroup_AutoDeleteFileLoss_Title {
            get {
                return ResourceManager.GetString("Message_TriggerGroup_AutoDeleteFileLoss_Title", resourceCulture);
            }
        }

        public static string Message_TriggerOverload {
            get {
                return ResourceManager.GetString("Message_TriggerOverload", resourceCulture);
            }
        }

        public static string Message_TriggerStop {
            get {
                return ResourceManager.GetString("Message_TriggerStop", resourceCulture);
            }
        }

        public static string Message_UnexpectedStop {
            get {
                return ResourceManager.GetString("Message_UnexpectedStop", resourceCulture);
            }
        }

        public static string MinMaxStyle_MinMaxStyle_Min_Max_Style {
            get {
                return ResourceManager.GetString("MinMaxStyle_MinMaxStyle_Min_Max_Style", resourceCulture);
            }
        }

        public static string MinMaxStyle_ShowMax_Description {
            get {
                return ResourceManager.GetString("MinMaxStyle.ShowMax.Description", resourceCulture);
            }
        }

        public static string MinMaxStyle_ShowMax_DisplayName {
            get {
                return ResourceManager.GetString("MinMaxStyle.ShowMax.DisplayName", resourceCulture);
            }
        }

        public static string MinMaxStyle_ShowMin_Description {
            get {
                return ResourceManager.GetString("MinMaxStyle.ShowMin.Description", resourceCulture);
            }
        }
    }
}
