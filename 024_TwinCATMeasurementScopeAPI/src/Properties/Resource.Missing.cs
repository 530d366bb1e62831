namespace TwinCAT.Measurement.Scope.API.Properties {

    /// <summary>
    /// The resources that the scope API reads and the generated parts of <see cref="Resource"/> lack.
    /// </summary>
    public partial class Resource {
        
        /// <summary>
        /// Each getter looks up its key when it is called, so a resource missing from the resource
        /// file shows up as a null return, not as a build error. The key string, not the property
        /// name, must match the entry.
        /// </summary>
        public static string Message_ScopeProject_RemoveChannel_Title {
            get {
                return ResourceManager.GetString("Message_ScopeProject_RemoveChannel_Title", resourceCulture);
            }
        }
        
        /// <summary>
        /// Like the getter above, this yields null when no culture in the fallback chain defines
        /// the key.
        /// </summary>
        public static string Message_ScopeProject_RemoveChannel_Text {
            get {
                return ResourceManager.GetString("Message_ScopeProject_RemoveChannel_Text", resourceCulture);
            }
        }
        
        /// <summary>
        /// The cast throws InvalidCastException if the entry is stored as anything other than a
        /// Bitmap. A missing entry yields null, which the cast lets through.
        /// </summary>
        public static System.Drawing.Bitmap Disabled {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("Disabled", resourceCulture);
            }
        }
        
        /// <summary>
        /// The trailing underscore is part of the key and must be kept when the entry is renamed or
        /// moved.
        /// </summary>
        public static string DoubleArrayCollectionEditor_GetDisplayText_Point_ {
            get {
                return ResourceManager.GetString("DoubleArrayCollectionEditor_GetDisplayText_Point_", resourceCulture);
            }
        }
        
        public static string DroppedTriggerGroup_DroppedTriggerGroup_Dropped_Triggergroup {
            get {
                return ResourceManager.GetString("DroppedTriggerGroup_DroppedTriggerGroup_Dropped_Triggergroup", resourceCulture);
            }
        }
        
        /// <summary>
        /// The four DynamicStyle images are separate entries. Each one is looked up on its own, so
        /// a missing image affects only its own getter.
        /// </summary>
        public static System.Drawing.Bitmap DynamicStyleBold {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("DynamicStyleBold", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap DynamicStyleDashed {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("DynamicStyleDashed", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap DynamicStyleInvisible {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("DynamicStyleInvisible", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap DynamicStyleNormal {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("DynamicStyleNormal", resourceCulture);
            }
        }
        
        /// <summary>
        /// The repeated word in the key is part of the entry name and has to match as written.
        /// </summary>
        public static string DynamicStyle_DynamicStyle_Dynamic_Style {
            get {
                return ResourceManager.GetString("DynamicStyle_DynamicStyle_Dynamic_Style", resourceCulture);
            }
        }
        
        public static string EventExporter_DisplayEventCollums_Error_on_exporting_data_event_handler {
            get {
                return ResourceManager.GetString("EventExporter_DisplayEventCollums_Error_on_exporting_data_event_handler", resourceCulture);
            }
        }
        
        public static string EventExporter_EventExporter_Invalid_ExportKonfiguration {
            get {
                return ResourceManager.GetString("EventExporter_EventExporter_Invalid_ExportKonfiguration", resourceCulture);
            }
        }
        
        public static string Exception_Export_CannotQueue {
            get {
                return ResourceManager.GetString("Exception_Export_CannotQueue", resourceCulture);
            }
        }
        
        /// <summary>
        /// This key and the next differ only by their suffix. They are distinct entries, and each
        /// needs its own text.
        /// </summary>
        public static string Exception_Message_DisplayOverload {
            get {
                return ResourceManager.GetString("Exception_Message_DisplayOverload", resourceCulture);
            }
        }
        
        public static string Exception_Message_DisplayOverload_Difference {
            get {
                return ResourceManager.GetString("Exception_Message_DisplayOverload_Difference", resourceCulture);
            }
        }
        
        public static string Exception_Message_LoadDataFile_FileTypeInvalid {
            get {
                return ResourceManager.GetString("Exception_Message_LoadDataFile_FileTypeInvalid", resourceCulture);
            }
        }
        
        public static string Exception_WrongChildType {
            get {
                return ResourceManager.GetString("Exception_WrongChildType", resourceCulture);
            }
        }
        
        public static string Export_Error_ScopeServerVersion {
            get {
                return ResourceManager.GetString("Export_Error_ScopeServerVersion", resourceCulture);
            }
        }
        
        public static string FileHelper_CouldNotFindFreeFilePath {
            get {
                return ResourceManager.GetString("FileHelper_CouldNotFindFreeFilePath", resourceCulture);
            }
        }
        
        /// <summary>
        /// There is one key per friendly name. A new fill mode name needs both a getter here and a
        /// matching entry in the resource file.
        /// </summary>
        public static string FillModeConverter_FriendlyNames_Bottom {
            get {
                return ResourceManager.GetString("FillModeConverter_FriendlyNames_Bottom", resourceCulture);
            }
        }
        
        public static string FillModeConverter_FriendlyNames_Center {
            get {
                return ResourceManager.GetString("FillModeConverter_FriendlyNames_Center", resourceCulture);
            }
        }
        
        public static string FillModeConverter_FriendlyNames_Horizontal_Zero {
            get {
                return ResourceManager.GetString("FillModeConverter_FriendlyNames_Horizontal_Zero", resourceCulture);
            }
        }
        
        public static string FillModeConverter_FriendlyNames_Left {
            get {
                return ResourceManager.GetString("FillModeConverter_FriendlyNames_Left", resourceCulture);
            }
        }
        
        public static string FillModeConverter_FriendlyNames_None {
            get {
                return ResourceManager.GetString("FillModeConverter_FriendlyNames_None", resourceCulture);
            }
        }
        
        public static string FillModeConverter_FriendlyNames_Right {
            get {
                return ResourceManager.GetString("FillModeConverter_FriendlyNames_Right", resourceCulture);
            }
        }
        
        public static string FillModeConverter_FriendlyNames_Source {
            get {
                return ResourceManager.GetString("FillModeConverter_FriendlyNames_Source", resourceCulture);
            }
        }
        
        public static string FillModeConverter_FriendlyNames_Top {
            get {
                return ResourceManager.GetString("FillModeConverter_FriendlyNames_Top", resourceCulture);
            }
        }
        
        public static string FillModeConverter_FriendlyNames_Vertical_Zero {
            get {
                return ResourceManager.GetString("FillModeConverter_FriendlyNames_Vertical_Zero", resourceCulture);
            }
        }
        
        /// <summary>
        /// The same cast rule applies as for the other bitmaps: a wrongly typed entry throws, and a
        /// missing one yields null.
        /// </summary>
        public static System.Drawing.Bitmap Float {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("Float", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap ImageAcquisition {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("ImageAcquisition", resourceCulture);
            }
        }
        
        /// <summary>
        /// In the keys of this group, each underscore counts, including the doubled one in the
        /// OlderThan key.
        /// </summary>
        public static string ImageDeleteModeConverter_FriendlyNames_Capacity {
            get {
                return ResourceManager.GetString("ImageDeleteModeConverter_FriendlyNames_Capacity", resourceCulture);
            }
        }
        
        public static string ImageDeleteModeConverter_FriendlyNames_CapacityOrOlderThan {
            get {
                return ResourceManager.GetString("ImageDeleteModeConverter_FriendlyNames_CapacityOrOlderThan", resourceCulture);
            }
        }
        
        public static string ImageDeleteModeConverter_FriendlyNames_Disabled {
            get {
                return ResourceManager.GetString("ImageDeleteModeConverter_FriendlyNames_Disabled", resourceCulture);
            }
        }
        
        public static string ImageDeleteModeConverter_FriendlyNames_SameSettingsLikeData {
            get {
                return ResourceManager.GetString("ImageDeleteModeConverter_FriendlyNames_SameSettingsLikeData", resourceCulture);
            }
        }
        
        public static string ImageDeleteModeConverter_FriendlyNames__OlderThan {
            get {
                return ResourceManager.GetString("ImageDeleteModeConverter_FriendlyNames__OlderThan", resourceCulture);
            }
        }
        
        /// <summary>
        /// This entry is read as an Icon, not a Bitmap. If it were stored as a bitmap, the cast
        /// would throw.
        /// </summary>
        public static System.Drawing.Icon ImageMarker {
            get {
                return (System.Drawing.Icon)ResourceManager.GetObject("ImageMarker", resourceCulture);
            }
        }
        
        /// <summary>
        /// The repeated class name in the key is kept as written, because the lookup compares the
        /// full string.
        /// </summary>
        public static string ImageMarker_ImageMarker_Image {
            get {
                return ResourceManager.GetString("ImageMarker_ImageMarker_Image", resourceCulture);
            }
        }
        
        public static string ImageMarker_RefreshValue_Could_not_update_the_images_ {
            get {
                return ResourceManager.GetString("ImageMarker_RefreshValue_Could_not_update_the_images_", resourceCulture);
            }
        }
        
        public static string IndexAxis_IndexAxis_Index_Axis {
            get {
                return ResourceManager.GetString("IndexAxis_IndexAxis_Index_Axis", resourceCulture);
            }
        }
        
        public static string IndexScaling_IndexScaling_Index_Scaling {
            get {
                return ResourceManager.GetString("IndexScaling_IndexScaling_Index_Scaling", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap InputArrow {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("InputArrow", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap Int {
            get {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("Int", resourceCulture);
            }
        }
        
        /// <summary>
        /// This long key must be reproduced character for character, including the doubled
        /// underscores. ResourceManager finds an entry only by its exact name.
        /// </summary>
        public static string InteractionHelper_GetFreeFilePath_Could_not_find_free_FilePath_for_this_Combination_of_Path_and_Name_Counter_exceed_Maximum_of__0_ {
            get {
                return ResourceManager.GetString("InteractionHelper_GetFreeFilePath_Could_not_find_free_FilePath_for_this_Combination_of_Path_and_Name_Counter_exceed_Maximum_of__0_", resourceCulture);
            }
        }
        
        /// <summary>
        /// The same exact-match rule applies. A single changed character in this key makes the
        /// getter return null.
        /// </summary>
        public static string InvalidProductLevelException_InvalidProductLevelException_A_feature_is_denied____0____A_level_of___1___is_required__current_level_is___2____Activate_a_TE130X_license_in_the_current_TwinCAT_project_ {
            get {
                return ResourceManager.GetString("InvalidProductLevelException_InvalidProductLevelException_A_feature_is_denied____0____A_level_of___1___is_required__current_level_is___2____Activate_a_TE130X_license_in_the_current_TwinCAT_project_", resourceCulture);
            }
        }
        
        /// <summary>
        /// The doubled and tripled underscores belong to the key. Trimming them breaks the lookup.
        /// </summary>
        public static string IotFileAcquisition_Description_DataAccessmode___0___not_supported_ {
            get {
                return ResourceManager.GetString("IotFileAcquisition_Description_DataAccessmode___0___not_supported_", resourceCulture);
            }
        }
        
        /// <summary>
        /// This is another entry read as an Icon. Its stored type must stay an icon for the cast to
        /// succeed.
        /// </summary>
        public static System.Drawing.Icon VisionAcquisition {
            get {
                return (System.Drawing.Icon)ResourceManager.GetObject("VisionAcquisition", resourceCulture);
            }
        }
            /// <summary>
            /// This is read like the others. It returns null if the export wizard entry is absent
            /// for every culture in the fallback chain.
            /// </summary>
            public static string Export_Wizard_CSVProperties_Information {
            get {
                return ResourceManager.GetString("Export_Wizard_CSVProperties_Information", resourceCulture);
            }
        }

        public static string Export_Wizard_ChannelSelector_Information {
            get {
                return ResourceManager.GetString("Export_Wizard_ChannelSelector_Information", resourceCulture);
            }
        }

        /// <summary>
        /// The BIN and CSV headings are separate keys, so each format needs its own entry.
        /// </summary>
        public static string Export_Wizard_CustomHeader_BINHeading {
            get {
                return ResourceManager.GetString("Export_Wizard_CustomHeader_BINHeading", resourceCulture);
            }
        }

        public static string Export_Wizard_CustomHeader_CSVHeading {
            get {
                return ResourceManager.GetString("Export_Wizard_CustomHeader_CSVHeading", resourceCulture);
            }
        }

        public static string Export_Wizard_Finish_Information {
            get {
                return ResourceManager.GetString("Export_Wizard_Finish_Information", resourceCulture);
            }
        }

        public static string Export_Wizard_FormatSelector_Information {
            get {
                return ResourceManager.GetString("Export_Wizard_FormatSelector_Information", resourceCulture);
            }
        }

        /// <summary>
        /// Every FinishVM_AddScrollData getter reads its own key. Adding a row label means adding
        /// both a getter and a resource entry.
        /// </summary>
        public static string FinishVM_AddScrollData_AmsNetID {
            get {
                return ResourceManager.GetString("FinishVM_AddScrollData_AmsNetID", resourceCulture);
            }
        }

        public static string FinishVM_AddScrollData_BitMask {
            get {
                return ResourceManager.GetString("FinishVM_AddScrollData_BitMask", resourceCulture);
            }
        }

        public static string FinishVM_AddScrollData_Comment {
            get {
                return ResourceManager.GetString("FinishVM_AddScrollData_Comment", resourceCulture);
            }
        }

        public static string FinishVM_AddScrollData_Data_type {
            get {
                return ResourceManager.GetString("FinishVM_AddScrollData_Data_type", resourceCulture);
            }
        }

        public static string FinishVM_AddScrollData_Header {
            get {
                return ResourceManager.GetString("FinishVM_AddScrollData_Header", resourceCulture);
            }
        }

        /// <summary>
        /// This key and the next share a prefix but name different entries. Neither falls back to
        /// the other.
        /// </summary>
        public static string FinishVM_AddScrollData_Index_Group {
            get {
                return ResourceManager.GetString("FinishVM_AddScrollData_Index_Group", resourceCulture);
            }
        }

        public static string FinishVM_AddScrollData_Index_Offset {
            get {
                return ResourceManager.GetString("FinishVM_AddScrollData_Index_Offset", resourceCulture);
            }
        }

        public static string FinishVM_AddScrollData_Name {
            get {
                return ResourceManager.GetString("FinishVM_AddScrollData_Name", resourceCulture);
            }
        }

        public static string FinishVM_AddScrollData_Offset {
            get {
                return ResourceManager.GetString("FinishVM_AddScrollData_Offset", resourceCulture);
            }
        }

        public static string FinishVM_AddScrollData_Port {
            get {
                return ResourceManager.GetString("FinishVM_AddScrollData_Port", resourceCulture);
            }
        }

        public static string FinishVM_AddScrollData_Sampletime {
            get {
                return ResourceManager.GetString("FinishVM_AddScrollData_Sampletime", resourceCulture);
            }
        }

        public static string FinishVM_AddScrollData_Scalefactor {
            get {
                return ResourceManager.GetString("FinishVM_AddScrollData_Scalefactor", resourceCulture);
            }
        }

        public static string FinishVM_AddScrollData_Symbolbased {
            get {
                return ResourceManager.GetString("FinishVM_AddScrollData_Symbolbased", resourceCulture);
            }
        }

        public static string FinishVM_AddScrollData_Symbolname {
            get {
                return ResourceManager.GetString("FinishVM_AddScrollData_Symbolname", resourceCulture);
            }
        }

        public static string FinishVM_AddScrollData_Unit {
            get {
                return ResourceManager.GetString("FinishVM_AddScrollData_Unit", resourceCulture);
            }
        }

        /// <summary>
        /// Unit_Offset and Unit_Scalefactor are distinct from the plain Offset and Scalefactor keys
        /// above, and each needs its own entry.
        /// </summary>
        public static string FinishVM_AddScrollData_Unit_Offset {
            get {
                return ResourceManager.GetString("FinishVM_AddScrollData_Unit_Offset", resourceCulture);
            }
        }

        public static string FinishVM_AddScrollData_Unit_Scalefactor {
            get {
                return ResourceManager.GetString("FinishVM_AddScrollData_Unit_Scalefactor", resourceCulture);
            }
        }

        public static string FinishVM_AddScrollData_Variable_size {
            get {
                return ResourceManager.GetString("FinishVM_AddScrollData_Variable_size", resourceCulture);
            }
        }

        /// <summary>
        /// The doubled FinishVM in this key is part of the entry name.
        /// </summary>
        public static string FinishVM_FinishVM_Finish {
            get {
                return ResourceManager.GetString("FinishVM_FinishVM_Finish", resourceCulture);
            }
        }

        /// <summary>
        /// The doubled underscores around the 0 belong to the key and have to be kept exactly.
        /// </summary>
        public static string FinishVM_FinishVM_Selected__0__Configuration {
            get {
                return ResourceManager.GetString("FinishVM_FinishVM_Selected__0__Configuration", resourceCulture);
            }
        }

        public static string FinishVM_RefreshCurrentView_Scale_values {
            get {
                return ResourceManager.GetString("FinishVM_RefreshCurrentView_Scale_values", resourceCulture);
            }
        }

        /// <summary>
        /// The doubled FormatSelectorVM in the key is part of the entry name and has to match as
        /// written.
        /// </summary>
        public static string FormatSelectorVM_FormatSelectorVM_Format {
            get {
                return ResourceManager.GetString("FormatSelectorVM_FormatSelectorVM_Format", resourceCulture);
            }
        }
    }
}
