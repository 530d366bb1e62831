#pragma warning disable 1591

namespace TwinCAT.Measurement.Scope.API.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public partial class Resource {
        
        public static string TriggerGroup_FileNameMask_Description {
            get {
                return ResourceManager.GetString("TriggerGroup.FileNameMask.Description", resourceCulture);
            }
        }
        
        public static string TriggerGroup_FileNameMask_DisplayName {
            get {
                return ResourceManager.GetString("TriggerGroup.FileNameMask.DisplayName", resourceCulture);
            }
        }
        
        public static string TriggerGroup_FolderPath_Description {
            get {
                return ResourceManager.GetString("TriggerGroup.FolderPath.Description", resourceCulture);
            }
        }
        
        public static string TriggerGroup_FolderPath_DisplayName {
            get {
                return ResourceManager.GetString("TriggerGroup.FolderPath.DisplayName", resourceCulture);
            }
        }
        
        public static System.Drawing.Icon TriggerGroup_Invisible {
            get {
                object obj = ResourceManager.GetObject("TriggerGroup_Invisible", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        public static string TriggerGroup_IsReleased_Description {
            get {
                return ResourceManager.GetString("TriggerGroup.IsReleased.Description", resourceCulture);
            }
        }
        
        public static string TriggerGroup_IsReleased_DisplayName {
            get {
                return ResourceManager.GetString("TriggerGroup.IsReleased.DisplayName", resourceCulture);
            }
        }
        
        public static string TriggerGroup_LastRelease_Description {
            get {
                return ResourceManager.GetString("TriggerGroup.LastRelease.Description", resourceCulture);
            }
        }
        
        public static string TriggerGroup_LastRelease_DisplayName {
            get {
                return ResourceManager.GetString("TriggerGroup.LastRelease.DisplayName", resourceCulture);
            }
        }
        
        public static string TriggerGroup_OnVisibleReleaseInfoCapacityChanged_Automatic_refresh_the_Trigger_Capacity__after_setting_the_Visible_Trigger_Capacity_larger_than_the_Trigger_Capacity_ {
            get {
                return ResourceManager.GetString("TriggerGroup_OnVisibleReleaseInfoCapacityChanged_Automatic_refresh_the_Trigger_Capacity" +
                        "__after_setting_the_Visible_Trigger_Capacity_larger_than_the_Trigger_Capacity_" +
                        "", resourceCulture);
            }
        }
        
        public static string TriggerGroup_Post_Trigger_Description {
            get {
                return ResourceManager.GetString("TriggerGroup.Post-Trigger.Description", resourceCulture);
            }
        }
        
        public static string TriggerGroup_Post_Trigger_DisplayName {
            get {
                return ResourceManager.GetString("TriggerGroup.Post-Trigger.DisplayName", resourceCulture);
            }
        }
        
        public static string TriggerGroup_Pre_Trigger_Description {
            get {
                return ResourceManager.GetString("TriggerGroup.Pre-Trigger.Description", resourceCulture);
            }
        }
        
        public static string TriggerGroup_Pre_Trigger_DisplayName {
            get {
                return ResourceManager.GetString("TriggerGroup.Pre-Trigger.DisplayName", resourceCulture);
            }
        }
        
        public static string TriggerGroup_RecordTime_Description {
            get {
                return ResourceManager.GetString("TriggerGroup.RecordTime.Description", resourceCulture);
            }
        }
        
        public static string TriggerGroup_RecordTime_DisplayName {
            get {
                return ResourceManager.GetString("TriggerGroup.RecordTime.DisplayName", resourceCulture);
            }
        }
        
        public static string TriggerGroup_Reporting_TimeRangeMode_Description {
            get {
                return ResourceManager.GetString("TriggerGroup.Reporting.TimeRangeMode.Description", resourceCulture);
            }
        }
        
        public static string TriggerGroup_Reporting_TimeRangeMode_DisplayName {
            get {
                return ResourceManager.GetString("TriggerGroup.Reporting.TimeRangeMode.DisplayName", resourceCulture);
            }
        }
        
        public static string TriggerGroup_Reportingconfig_ConfigAliasDataKeys_Description {
            get {
                return ResourceManager.GetString("TriggerGroup.Reportingconfig.ConfigAliasDataKeys.Description", resourceCulture);
            }
        }
        
        public static string TriggerGroup_Reportingconfig_ConfigAliasDataKeys_DisplayName {
            get {
                return ResourceManager.GetString("TriggerGroup.Reportingconfig.ConfigAliasDataKeys.DisplayName", resourceCulture);
            }
        }
        
        public static string TriggerGroup_Reportingconfig_IncludeCommentWindow_Description {
            get {
                return ResourceManager.GetString("TriggerGroup.Reportingconfig.IncludeCommentWindow.Description", resourceCulture);
            }
        }
        
        public static string TriggerGroup_Reportingconfig_IncludeCommentWindow_DisplayName {
            get {
                return ResourceManager.GetString("TriggerGroup.Reportingconfig.IncludeCommentWindow.DisplayName", resourceCulture);
            }
        }
        
        public static string TriggerGroup_Reportingconfig_IncludeMarkerWindow_Description {
            get {
                return ResourceManager.GetString("TriggerGroup.Reportingconfig.IncludeMarkerWindow.Description", resourceCulture);
            }
        }
        
        public static string TriggerGroup_Reportingconfig_IncludeMarkerWindow_DisplayName {
            get {
                return ResourceManager.GetString("TriggerGroup.Reportingconfig.IncludeMarkerWindow.DisplayName", resourceCulture);
            }
        }
        
        public static string TriggerGroup_Reportingconfig_IncludeTriggerWindow_Description {
            get {
                return ResourceManager.GetString("TriggerGroup.Reportingconfig.IncludeTriggerWindow.Description", resourceCulture);
            }
        }
        
        public static string TriggerGroup_Reportingconfig_IncludeTriggerWindow_DisplayName {
            get {
                return ResourceManager.GetString("TriggerGroup.Reportingconfig.IncludeTriggerWindow.DisplayName", resourceCulture);
            }
        }
        
        public static string TriggerGroup_ReportingTimeRange_Description {
            get {
                return ResourceManager.GetString("TriggerGroup.ReportingTimeRange.Description", resourceCulture);
            }
        }
        
        public static string TriggerGroup_ReportingTimeRange_DisplayName {
            get {
                return ResourceManager.GetString("TriggerGroup.ReportingTimeRange.DisplayName", resourceCulture);
            }
        }
        
        public static string TriggerGroup_RestartRecord_Description {
            get {
                return ResourceManager.GetString("TriggerGroup.RestartRecord.Description", resourceCulture);
            }
        }
        
        public static string TriggerGroup_RestartRecord_DisplayName {
            get {
                return ResourceManager.GetString("TriggerGroup.RestartRecord.DisplayName", resourceCulture);
            }
        }
        
        public static string TriggerGroup_SavePath_Description {
            get {
                return ResourceManager.GetString("TriggerGroup.SavePath.Description", resourceCulture);
            }
        }
        
        public static string TriggerGroup_SavePath_DisplayName {
            get {
                return ResourceManager.GetString("TriggerGroup.SavePath.DisplayName", resourceCulture);
            }
        }
        
        public static string TriggerGroup_SeparateDirectoryPerExport_Description {
            get {
                return ResourceManager.GetString("TriggerGroup.SeparateDirectoryPerExport.Description", resourceCulture);
            }
        }
        
        public static string TriggerGroup_SeparateDirectoryPerExport_DisplayName {
            get {
                return ResourceManager.GetString("TriggerGroup.SeparateDirectoryPerExport.DisplayName", resourceCulture);
            }
        }
        
        public static string TriggerGroup_Silent_Description {
            get {
                return ResourceManager.GetString("TriggerGroup.Silent.Description", resourceCulture);
            }
        }
        
        public static string TriggerGroup_Silent_DisplayName {
            get {
                return ResourceManager.GetString("TriggerGroup.Silent.DisplayName", resourceCulture);
            }
        }
        
        public static string TriggerGroup_SubSaveOnlyConnectedCharts_Description {
            get {
                return ResourceManager.GetString("TriggerGroup.SubSaveOnlyConnectedCharts.Description", resourceCulture);
            }
        }
        
        public static string TriggerGroup_SubSaveOnlyConnectedCharts_DisplayName {
            get {
                return ResourceManager.GetString("TriggerGroup.SubSaveOnlyConnectedCharts.DisplayName", resourceCulture);
            }
        }
        
        public static string TriggerGroup_TimeRangeMode_Description {
            get {
                return ResourceManager.GetString("TriggerGroup.TimeRangeMode.Description", resourceCulture);
            }
        }
        
        public static string TriggerGroup_TimeRangeMode_DisplayName {
            get {
                return ResourceManager.GetString("TriggerGroup.TimeRangeMode.DisplayName", resourceCulture);
            }
        }
        
        public static string TriggerGroup_TimeTrigger_StartRecord_Error {
            get {
                return ResourceManager.GetString("TriggerGroup_TimeTrigger_StartRecord_Error", resourceCulture);
            }
        }
        
        public static string TriggerGroup_Tri_ImageMissingEvent_The_path__0__does_not_contains_an_image_ {
            get {
                return ResourceManager.GetString("TriggerGroup_Tri_ImageMissingEvent_The_path__0__does_not_contains_an_image_", resourceCulture);
            }
        }
        
        public static string TriggerGroup_TriggerAction_Description {
            get {
                return ResourceManager.GetString("TriggerGroup.TriggerAction.Description", resourceCulture);
            }
        }
        
        public static string TriggerGroup_TriggerAction_DisplayName {
            get {
                return ResourceManager.GetString("TriggerGroup.TriggerAction.DisplayName", resourceCulture);
            }
        }
        
        public static string TriggerGroup_TriggerCategory_Description {
            get {
                return ResourceManager.GetString("TriggerGroup.TriggerCategory.Description", resourceCulture);
            }
        }
        
        public static string TriggerGroup_TriggerCategory_DisplayName {
            get {
                return ResourceManager.GetString("TriggerGroup.TriggerCategory.DisplayName", resourceCulture);
            }
        }
        
        public static string TriggerGroup_TriggerCategoryDirectory_Description {
            get {
                return ResourceManager.GetString("TriggerGroup.TriggerCategoryDirectory.Description", resourceCulture);
            }
        }
        
        public static string TriggerGroup_TriggerCategoryDirectory_DisplayName {
            get {
                return ResourceManager.GetString("TriggerGroup.TriggerCategoryDirectory.DisplayName", resourceCulture);
            }
        }
        
        public static string TriggerGroup_TriggerCategoryImage_Description {
            get {
                return ResourceManager.GetString("TriggerGroup.TriggerCategoryImage.Description", resourceCulture);
            }
        }
        
        public static string TriggerGroup_TriggerCategoryImage_DisplayName {
            get {
                return ResourceManager.GetString("TriggerGroup.TriggerCategoryImage.DisplayName", resourceCulture);
            }
        }
        
        public static string TriggerGroup_TriggerGroup_Triggergroup {
            get {
                return ResourceManager.GetString("TriggerGroup_TriggerGroup_Triggergroup", resourceCulture);
            }
        }
        
        public static string TriggerGroup_TriggerImageSize_Description {
            get {
                return ResourceManager.GetString("TriggerGroup.TriggerImageSize.Description", resourceCulture);
            }
        }
        
        public static string TriggerGroup_TriggerImageSize_DisplayName {
            get {
                return ResourceManager.GetString("TriggerGroup.TriggerImageSize.DisplayName", resourceCulture);
            }
        }
        
        public static string TriggerGroup_TriggerPosition_Description {
            get {
                return ResourceManager.GetString("TriggerGroup.TriggerPosition.Description", resourceCulture);
            }
        }
        
        public static string TriggerGroup_TriggerPosition_DisplayName {
            get {
                return ResourceManager.GetString("TriggerGroup.TriggerPosition.DisplayName", resourceCulture);
            }
        }
        
        public static string TriggerGroup_TriggerReleaseCapacity_Description {
            get {
                return ResourceManager.GetString("TriggerGroup.TriggerReleaseCapacity.Description", resourceCulture);
            }
        }
        
        public static string TriggerGroup_TriggerReleaseCapacity_DisplayName {
            get {
                return ResourceManager.GetString("TriggerGroup.TriggerReleaseCapacity.DisplayName", resourceCulture);
            }
        }
        
        public static string TriggerGroup_TriggerText_Description {
            get {
                return ResourceManager.GetString("TriggerGroup.TriggerText.Description", resourceCulture);
            }
        }
        
        public static string TriggerGroup_TriggerText_DisplayName {
            get {
                return ResourceManager.GetString("TriggerGroup.TriggerText.DisplayName", resourceCulture);
            }
        }
        
        public static string TriggerGroup_UsePost_Trigger_Description {
            get {
                return ResourceManager.GetString("TriggerGroup.UsePost-Trigger.Description", resourceCulture);
            }
        }
        
        public static string TriggerGroup_UsePost_Trigger_DisplayName {
            get {
                return ResourceManager.GetString("TriggerGroup.UsePost-Trigger.DisplayName", resourceCulture);
            }
        }
        
        public static string TriggerGroup_UsePre_Trigger_Description {
            get {
                return ResourceManager.GetString("TriggerGroup.UsePre-Trigger.Description", resourceCulture);
            }
        }
        
        public static string TriggerGroup_UsePre_Trigger_DisplayName {
            get {
                return ResourceManager.GetString("TriggerGroup.UsePre-Trigger.DisplayName", resourceCulture);
            }
        }
        
        public static string TriggerGroup_UseServerFileSystem_Description {
            get {
                return ResourceManager.GetString("TriggerGroup.UseServerFileSystem.Description", resourceCulture);
            }
        }
        
        public static string TriggerGroup_UseServerFileSystem_DisplayName {
            get {
                return ResourceManager.GetString("TriggerGroup.UseServerFileSystem.DisplayName", resourceCulture);
            }
        }
        
        public static string TriggerGroup_Visible_Description {
            get {
                return ResourceManager.GetString("TriggerGroup.Visible.Description", resourceCulture);
            }
        }
        
        public static string TriggerGroup_Visible_DisplayName {
            get {
                return ResourceManager.GetString("TriggerGroup.Visible.DisplayName", resourceCulture);
            }
        }
        
        public static string TriggerGroup_VisibleTriggerReleaseCapacity_Description {
            get {
                return ResourceManager.GetString("TriggerGroup.VisibleTriggerReleaseCapacity.Description", resourceCulture);
            }
        }
        
        public static string TriggerGroup_VisibleTriggerReleaseCapacity_DisplayName {
            get {
                return ResourceManager.GetString("TriggerGroup.VisibleTriggerReleaseCapacity.DisplayName", resourceCulture);
            }
        }
        
        public static System.Drawing.Icon TriggerGroupDisabled {
            get {
                object obj = ResourceManager.GetObject("TriggerGroupDisabled", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        public static string TriggerModule_TriggerModule_Trigger {
            get {
                return ResourceManager.GetString("TriggerModule_TriggerModule_Trigger", resourceCulture);
            }
        }

        public static string TriggerReleaseInfo_ContentValue_Description {
            get {
                return ResourceManager.GetString("TriggerReleaseInfo.ContentValue.Description", resourceCulture);
            }
        }
        
        public static string TriggerReleaseInfo_ContentValue_DisplayName {
            get {
                return ResourceManager.GetString("TriggerReleaseInfo.ContentValue.DisplayName", resourceCulture);
            }
        }
        
        public static string TriggerReleaseInfo_FolderPath_Description {
            get {
                return ResourceManager.GetString("TriggerReleaseInfo.FolderPath.Description", resourceCulture);
            }
        }
        
        public static string TriggerReleaseInfo_FolderPath_DisplayName {
            get {
                return ResourceManager.GetString("TriggerReleaseInfo.FolderPath.DisplayName", resourceCulture);
            }
        }
        
        public static string TriggerReleaseInfo_ImageSize_Description {
            get {
                return ResourceManager.GetString("TriggerReleaseInfo.ImageSize.Description", resourceCulture);
            }
        }
        
        public static string TriggerReleaseInfo_ImageSize_DisplayName {
            get {
                return ResourceManager.GetString("TriggerReleaseInfo.ImageSize.DisplayName", resourceCulture);
            }
        }
        
        public static string TriggerReleaseInfo_TriggerReleaseInfo_Trigger_Releaseinfo {
            get {
                return ResourceManager.GetString("TriggerReleaseInfo_TriggerReleaseInfo_Trigger_Releaseinfo", resourceCulture);
            }
        }
        
        public static string TriggerReleaseInfo_Visible_Description {
            get {
                return ResourceManager.GetString("TriggerReleaseInfo.Visible.Description", resourceCulture);
            }
        }
        
        public static string TriggerReleaseInfo_Visible_DisplayName {
            get {
                return ResourceManager.GetString("TriggerReleaseInfo.Visible.DisplayName", resourceCulture);
            }
        }
        
        public static string TriggerReleaseOptionsConverter_FriendlyNames_Falling_Edge {
            get {
                return ResourceManager.GetString("TriggerReleaseOptionsConverter_FriendlyNames_Falling_Edge", resourceCulture);
            }
        }
        
        public static string TriggerReleaseOptionsConverter_FriendlyNames_Rising_Edge {
            get {
                return ResourceManager.GetString("TriggerReleaseOptionsConverter_FriendlyNames_Rising_Edge", resourceCulture);
            }
        }
        
        public static string TriggerSet_Enabled_Description {
            get {
                return ResourceManager.GetString("TriggerSet.Enabled.Description", resourceCulture);
            }
        }
        
        public static string TriggerSet_Enabled_DisplayName {
            get {
                return ResourceManager.GetString("TriggerSet.Enabled.DisplayName", resourceCulture);
            }
        }
        
        public static string TriggerSet_IsReleased_Description {
            get {
                return ResourceManager.GetString("TriggerSet.IsReleased.Description", resourceCulture);
            }
        }
        
        public static string TriggerSet_IsReleased_DisplayName {
            get {
                return ResourceManager.GetString("TriggerSet.IsReleased.DisplayName", resourceCulture);
            }
        }
        
        public static string TriggerSet_TriggerSet_Triggerset {
            get {
                return ResourceManager.GetString("TriggerSet_TriggerSet_Triggerset", resourceCulture);
            }
        }
        
        public static System.Drawing.Icon TriggerSingle_Green {
            get {
                object obj = ResourceManager.GetObject("TriggerSingle_Green", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        public static System.Drawing.Icon TriggerSingle_Red {
            get {
                object obj = ResourceManager.GetObject("TriggerSingle_Red", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        public static string TriggerTimeOffset_TimeOffset_µs__Description {
            get {
                return ResourceManager.GetString("TriggerTimeOffset.TimeOffset[µs].Description", resourceCulture);
            }
        }
        
        public static string TriggerTimeOffset_TimeOffset_µs__DisplayName {
            get {
                return ResourceManager.GetString("TriggerTimeOffset.TimeOffset[µs].DisplayName", resourceCulture);
            }
        }
        
        public static string TriggerTimeOffset_TriggerTimeOffset_Trigger_Time_Offset {
            get {
                return ResourceManager.GetString("TriggerTimeOffset_TriggerTimeOffset_Trigger_Time_Offset", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap Unknown {
            get {
                object obj = ResourceManager.GetObject("Unknown", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string UnkownProductVersionException_UnkownProductVersionException_It_is_not_possible_to_determine_a_product_level_for__0___Please_try_to_reinstall_and_try_again_ {
            get {
                return ResourceManager.GetString("UnkownProductVersionException_UnkownProductVersionException_It_is_not_possible_to_determ" +
                        "ine_a_product_level_for__0___Please_try_to_reinstall_and_try_again_", resourceCulture);
            }
        }
        
        public static string UnkownProductVersionException_UnkownProductVersionException_TwinCAT_3_Scope {
            get {
                return ResourceManager.GetString("UnkownProductVersionException_UnkownProductVersionException_TwinCAT_3_Scope", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap Unsigned {
            get {
                object obj = ResourceManager.GetObject("Unsigned", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string UseTitleFrom_Channel {
            get {
                return ResourceManager.GetString("UseTitleFrom_Channel", resourceCulture);
            }
        }
        
        public static string UseTitleFrom_False {
            get {
                return ResourceManager.GetString("UseTitleFrom_False", resourceCulture);
            }
        }
        
        public static string UseTitleFrom_Name {
            get {
                return ResourceManager.GetString("UseTitleFrom_Name", resourceCulture);
            }
        }
        
        public static string UseTitleFrom_Name_Of_AxisGroup {
            get {
                return ResourceManager.GetString("UseTitleFrom_Name_Of_AxisGroup", resourceCulture);
            }
        }
        
        public static string UseTitleFrom_True {
            get {
                return ResourceManager.GetString("UseTitleFrom_True", resourceCulture);
            }
        }
        
        public static string UseTitleFrom_XAxisTitle {
            get {
                return ResourceManager.GetString("UseTitleFrom_XAxisTitle", resourceCulture);
            }
        }
        
        public static string UseTitleFrom_YAxisTitle {
            get {
                return ResourceManager.GetString("UseTitleFrom_YAxisTitle", resourceCulture);
            }
        }
        
        public static string UseTitleFrom_ZAxisTitle {
            get {
                return ResourceManager.GetString("UseTitleFrom_ZAxisTitle", resourceCulture);
            }
        }
        
        public static string ValueAxis_ValueAxis_Value_Axis {
            get {
                return ResourceManager.GetString("ValueAxis_ValueAxis_Value_Axis", resourceCulture);
            }
        }

        public static string VisibleAmount_ConvertTo_Show_Last__0_ {
            get {
                return ResourceManager.GetString("VisibleAmount_ConvertTo_Show_Last__0_", resourceCulture);
            }
        }
        
        public static string VisibleAmount_visibleAmounts_Hide_all {
            get {
                return ResourceManager.GetString("VisibleAmount_visibleAmounts_Hide_all", resourceCulture);
            }
        }
        
        public static string VisibleAmount_visibleAmounts_Show_All {
            get {
                return ResourceManager.GetString("VisibleAmount_visibleAmounts_Show_All", resourceCulture);
            }
        }
        
        public static string VisibleAmount_visibleAmounts_Show_Last {
            get {
                return ResourceManager.GetString("VisibleAmount_visibleAmounts_Show_Last", resourceCulture);
            }
        }
        
        public static string VisibleAmount_visibleAmounts_Show_Last_10 {
            get {
                return ResourceManager.GetString("VisibleAmount_visibleAmounts_Show_Last_10", resourceCulture);
            }
        }
        
        public static string VisibleAmount_visibleAmounts_Show_Last_2 {
            get {
                return ResourceManager.GetString("VisibleAmount_visibleAmounts_Show_Last_2", resourceCulture);
            }
        }
        
        public static string VisibleAmount_visibleAmounts_Show_Last_20 {
            get {
                return ResourceManager.GetString("VisibleAmount_visibleAmounts_Show_Last_20", resourceCulture);
            }
        }
        
        public static string VisibleAmount_visibleAmounts_Show_Last_5 {
            get {
                return ResourceManager.GetString("VisibleAmount_visibleAmounts_Show_Last_5", resourceCulture);
            }
        }
        
        public static string VisibleAmount_visibleAmounts_Show_Last_50 {
            get {
                return ResourceManager.GetString("VisibleAmount_visibleAmounts_Show_Last_50", resourceCulture);
            }
        }
        
        public static string Warning_License_DeniedLayerFeatures {
            get {
                return ResourceManager.GetString("Warning_License_DeniedLayerFeatures", resourceCulture);
            }
        }
        
        public static string Warning_License_NeededLicenseForBasicLayerFeatures {
            get {
                return ResourceManager.GetString("Warning_License_NeededLicenseForBasicLayerFeatures", resourceCulture);
            }
        }
        
        public static string Warning_License_NeededLicenseForFullLayerFeatures {
            get {
                return ResourceManager.GetString("Warning_License_NeededLicenseForFullLayerFeatures", resourceCulture);
            }
        }
        
        public static string Warning_License_OnlyBaseLayerFeatures {
            get {
                return ResourceManager.GetString("Warning_License_OnlyBaseLayerFeatures", resourceCulture);
            }
        }
        
        public static string Warning_ScopeProject_UnusedAcquistionOnStartRecord {
            get {
                return ResourceManager.GetString("Warning_ScopeProject_UnusedAcquistionOnStartRecord", resourceCulture);
            }
        }
        
        public static string WrongConfigurationException_WrongConfigurationException_Invalid_Acquisition___0___at__1__Channel__2_ {
            get {
                return ResourceManager.GetString("WrongConfigurationException_WrongConfigurationException_Invalid_Acquisition___0___at__1__" +
                        "Channel__2_", resourceCulture);
            }
        }
        
        public static string WrongConfigurationException_WrongConfigurationException_Invalid_configuration_at__0__channel__1_ {
            get {
                return ResourceManager.GetString("WrongConfigurationException_WrongConfigurationException_Invalid_configuration_at__0__cha" +
                        "nnel__1_", resourceCulture);
            }
        }
        
        public static string WrongDisplayModeException_Message_DisplayMode__0__not_implemented_in_current_Scope_Version_ {
            get {
                return ResourceManager.GetString("WrongDisplayModeException_Message_DisplayMode__0__not_implemented_in_current_Scope_Vers" +
                        "ion_", resourceCulture);
            }
        }
        
        public static string WrongDisplayModeException_Message_DisplayMode__0__not_valid_for_this_Element_ {
            get {
                return ResourceManager.GetString("WrongDisplayModeException_Message_DisplayMode__0__not_valid_for_this_Element_", resourceCulture);
            }
        }
        
        public static string WrongFormat {
            get {
                return ResourceManager.GetString("WrongFormat", resourceCulture);
            }
        }
        
        public static string WrongScopeStateException_WrongScopeStateException_Invalid_ScopeState___0__requested__actual___1_ {
            get {
                return ResourceManager.GetString("WrongScopeStateException_WrongScopeStateException_Invalid_ScopeState___0__requested__act" +
                        "ual___1_", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap XMarker {
            get {
                object obj = ResourceManager.GetObject("XMarker", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Icon XY_Axis {
            get {
                object obj = ResourceManager.GetObject("XY_Axis", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        public static System.Drawing.Icon XY_Axis_Disabled {
            get {
                object obj = ResourceManager.GetObject("XY_Axis_Disabled", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        public static System.Drawing.Icon XY_Axis_Invisible {
            get {
                object obj = ResourceManager.GetObject("XY_Axis_Invisible", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        public static string XYChart_Connect_DisplayGroup_already_initialized_ {
            get {
                return ResourceManager.GetString("XYChart_Connect_DisplayGroup_already_initialized_", resourceCulture);
            }
        }
        
        public static string XYChart_MaxDataPoints_Description {
            get {
                return ResourceManager.GetString("XYChart.MaxDataPoints.Description", resourceCulture);
            }
        }
        
        public static string XYChart_MaxDataPoints_DisplayName {
            get {
                return ResourceManager.GetString("XYChart.MaxDataPoints.DisplayName", resourceCulture);
            }
        }
        
        public static string XYChart_OnDisplayWidthValidating_New_DisplayWidth_is_bigger_than_maximal_resolution_of__0__and_is_changed_to___1_ {
            get {
                return ResourceManager.GetString("XYChart_OnDisplayWidthValidating_New_DisplayWidth_is_bigger_than_maximal_resolution_of_" +
                        "_0__and_is_changed_to___1_", resourceCulture);
            }
        }
        
        public static string XYChart_XYChart_XY_Chart {
            get {
                return ResourceManager.GetString("XYChart_XYChart_XY_Chart", resourceCulture);
            }
        }
        
        public static System.Drawing.Icon XYZ_Axis {
            get {
                object obj = ResourceManager.GetObject("XYZ_Axis", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        public static string XYZChart_Connect_DisplayGroup_already_initialized_ {
            get {
                return ResourceManager.GetString("XYZChart_Connect_DisplayGroup_already_initialized_", resourceCulture);
            }
        }
        
        public static string XYZChart_MaxDataPoints_Description {
            get {
                return ResourceManager.GetString("XYZChart.MaxDataPoints.Description", resourceCulture);
            }
        }
        
        public static string XYZChart_MaxDataPoints_DisplayName {
            get {
                return ResourceManager.GetString("XYZChart.MaxDataPoints.DisplayName", resourceCulture);
            }
        }
        
        public static string XYZChart_OnDisplayWidthValidating_New_DisplayWidth_is_bigger_than_maximal_resolution_of__0__and_is_changed_to___1_ {
            get {
                return ResourceManager.GetString("XYZChart_OnDisplayWidthValidating_New_DisplayWidth_is_bigger_than_maximal_resolution_of" +
                        "__0__and_is_changed_to___1_", resourceCulture);
            }
        }
        
        public static string XYZChart_XYZChart_XYZ_Chart {
            get {
                return ResourceManager.GetString("XYZChart_XYZChart_XYZ_Chart", resourceCulture);
            }
        }
        
        public static System.Drawing.Icon Y_Axis {
            get {
                object obj = ResourceManager.GetObject("Y_Axis", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        public static System.Drawing.Icon Y_Axis_Disabled {
            get {
                object obj = ResourceManager.GetObject("Y_Axis_Disabled", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        public static System.Drawing.Icon Y_Axis_Invisible {
            get {
                object obj = ResourceManager.GetObject("Y_Axis_Invisible", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        public static System.Drawing.Bitmap YMarker {
            get {
                object obj = ResourceManager.GetObject("YMarker", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string YTChart_Connect_DisplayGroup_already_initialized_ {
            get {
                return ResourceManager.GetString("YTChart_Connect_DisplayGroup_already_initialized_", resourceCulture);
            }
        }
        
        public static string YTChart_DisplayoverwriteMode_Description {
            get {
                return ResourceManager.GetString("YTChart.DisplayoverwriteMode.Description", resourceCulture);
            }
        }
        
        public static string YTChart_DisplayoverwriteMode_DisplayName {
            get {
                return ResourceManager.GetString("YTChart.DisplayoverwriteMode.DisplayName", resourceCulture);
            }
        }
        
        public static string YTChart_YTChart_YT_Chart {
            get {
                return ResourceManager.GetString("YTChart_YTChart_YT_Chart", resourceCulture);
            }
        }
    }
}

#pragma warning restore 1591
