namespace TwinCAT.Measurement.Scope.API.Properties {
    
    
    public partial class Resource {
        
        public static string ScopeProject_CheckConfiguration_Error_in_CheckConfiguration_ {
            get {
                return ResourceManager.GetString("ScopeProject_CheckConfiguration_Error_in_CheckConfiguration_", resourceCulture);
            }
        }
        
        public static string ScopeProject_CheckConfiguration_Main_Server_not_used_for_Headless_Mode__because_no_Acquistion_is_connected_to_Main_Server__Headlessmode_will_use__0_ {
            get {
                return ResourceManager.GetString("ScopeProject_CheckConfiguration_Main_Server_not_used_for_Headless_Mode__because_no_Acquistion_is_connected_to_Main_Server__Headlessmode_will_use__0_", resourceCulture);
            }
        }
        
        public static string ScopeProject_CheckConfiguration_No_enabled_acquisition_in_current_Scope_project_ {
            get {
                return ResourceManager.GetString("ScopeProject_CheckConfiguration_No_enabled_acquisition_in_current_Scope_project_", resourceCulture);
            }
        }
        
        public static string ScopeProject_CheckConfiguration_Scope_is_not_able_to_collect_data_from_different_Ads_Sources {
            get {
                return ResourceManager.GetString("ScopeProject_CheckConfiguration_Scope_is_not_able_to_collect_data_from_different_Ads" +
                        "_Sources", resourceCulture);
            }
        }
        
        public static string ScopeProject_CheckConfiguration_Scope_is_not_able_to_collect_data_from_different_Sources {
            get {
                return ResourceManager.GetString("ScopeProject_CheckConfiguration_Scope_is_not_able_to_collect_data_from_different_Sour" +
                        "ces", resourceCulture);
            }
        }
        
        public static string ScopeProject_CheckConfiguration_The_local_TwinCAT_System_is_not_in_a_reachable_communication_state__TwinCAT_Scope_could_not_refresh_symbol_information_before_start_ {
            get {
                return ResourceManager.GetString("ScopeProject_CheckConfiguration_The_local_TwinCAT_System_is_not_in_a_reachable_commun" +
                        "ication_state__TwinCAT_Scope_could_not_refresh_symbol_information_before_start" +
                        "_", resourceCulture);
            }
        }
        
        public static string ScopeProject_CheckScopeState__0__not_set_correctly_ {
            get {
                return ResourceManager.GetString("ScopeProject_CheckScopeState__0__not_set_correctly_", resourceCulture);
            }
        }
        
        public static string ScopeProject_CheckScopeState__0__of__1__Acquistions_not_set_ {
            get {
                return ResourceManager.GetString("ScopeProject_CheckScopeState__0__of__1__Acquistions_not_set_", resourceCulture);
            }
        }
        
        public static string ScopeProject_CheckScopeState__0__of__1__not_set_ {
            get {
                return ResourceManager.GetString("ScopeProject_CheckScopeState__0__of__1__not_set_", resourceCulture);
            }
        }
        
        public static string ScopeProject_CheckScopeState__0__should_not_be_Empty_ {
            get {
                return ResourceManager.GetString("ScopeProject_CheckScopeState__0__should_not_be_Empty_", resourceCulture);
            }
        }
        
        public static string ScopeProject_Connect_ {
            get {
                return ResourceManager.GetString("ScopeProject_Connect_", resourceCulture);
            }
        }
        
        public static string ScopeProject_Connect_Connect_Server_failed_ {
            get {
                return ResourceManager.GetString("ScopeProject_Connect_Connect_Server_failed_", resourceCulture);
            }
        }
        
        public static string ScopeProject_Connect_Could_not_find_Acquisition_for_revised_SampleTime {
            get {
                return ResourceManager.GetString("ScopeProject_Connect_Could_not_find_Acquisition_for_revised_SampleTime", resourceCulture);
            }
        }
        
        public static string ScopeProject_Connect_Could_not_find_local_Scope_Server {
            get {
                return ResourceManager.GetString("ScopeProject_Connect_Could_not_find_local_Scope_Server", resourceCulture);
            }
        }
        
        public static string ScopeProject_Connect_Could_not_find_Scope_Server_at__0_ {
            get {
                return ResourceManager.GetString("ScopeProject_Connect_Could_not_find_Scope_Server_at__0_", resourceCulture);
            }
        }
        
        public static string ScopeProject_Connect_No_valid_Acquisitions_included_in_Scope_Project_ {
            get {
                return ResourceManager.GetString("ScopeProject_Connect_No_valid_Acquisitions_included_in_Scope_Project_", resourceCulture);
            }
        }
        
        public static string ScopeProject_Connect_Task_Context_for___0___changed_to_Base_Context__0__to_retry_record_using_free_sampletime_ {
            get {
                return ResourceManager.GetString("ScopeProject_Connect_Task_Context_for___0___changed_to_Base_Context__0__to_retry_recor" +
                        "d_using_free_sampletime_", resourceCulture);
            }
        }
        
        public static string ScopeProject_Connect_The_entered_Sample_Time_for___0___is_not_supported_from_the_Opc_Ua_Server__But_the_reviced_Sample_Time_of_0ms_is_not_possible_ {
            get {
                return ResourceManager.GetString("ScopeProject_Connect_The_entered_Sample_Time_for___0___is_not_supported_from_the_Opc_U" +
                        "a_Server__But_the_reviced_Sample_Time_of_0ms_is_not_possible_", resourceCulture);
            }
        }
        
        public static string ScopeProject_Connect_The_entered_Sample_Time_for_the__0____1___is_not_supported_from_the_Opc_Ua_Server__The_Sample_Time_is_changed_from__2_ms_to__3_ms_ {
            get {
                return ResourceManager.GetString("ScopeProject_Connect_The_entered_Sample_Time_for_the__0____1___is_not_supported_from_t" +
                        "he_Opc_Ua_Server__The_Sample_Time_is_changed_from__2_ms_to__3_ms_", resourceCulture);
            }
        }
        
        public static string ScopeProject_CreateRecord_Operation_only_valid_in_Reply_State_in_a_SVDX_File_ {
            get {
                return ResourceManager.GetString("ScopeProject_CreateRecord_Operation_only_valid_in_Reply_State_in_a_SVDX_File_", resourceCulture);
            }
        }
        
        public static string ScopeProject_Deletemorethan_Description {
            get {
                return ResourceManager.GetString("ScopeProject.Deletemorethan.Description", resourceCulture);
            }
        }
        
        public static string ScopeProject_Deletemorethan_DisplayName {
            get {
                return ResourceManager.GetString("ScopeProject.Deletemorethan.DisplayName", resourceCulture);
            }
        }
        
        public static string ScopeProject_Deleteolderthan_Description {
            get {
                return ResourceManager.GetString("ScopeProject.Deleteolderthan.Description", resourceCulture);
            }
        }
        
        public static string ScopeProject_Deleteolderthan_DisplayName {
            get {
                return ResourceManager.GetString("ScopeProject.Deleteolderthan.DisplayName", resourceCulture);
            }
        }
        
        public static string ScopeProject_DetachClient__Auto_Restart_Records__is_not_possible_for_a_headless_configuration_and_will_be_disabled_ {
            get {
                return ResourceManager.GetString("ScopeProject_DetachClient__Auto_Restart_Records__is_not_possible_for_a_headless_configu" +
                        "ration_and_will_be_disabled_", resourceCulture);
            }
        }
        
        public static string ScopeProject_DetachClient_As_long_as_a_save_is_in_progress_disconnect_is_not_possible_ {
            get {
                return ResourceManager.GetString("ScopeProject_DetachClient_As_long_as_a_save_is_in_progress_disconnect_is_not_possible" +
                        "_", resourceCulture);
            }
        }
        
        public static string ScopeProject_DetachClient_As_long_as_subsaves_are_running_disconnect_ist_not_possible_ {
            get {
                return ResourceManager.GetString("ScopeProject_DetachClient_As_long_as_subsaves_are_running_disconnect_ist_not_possible" +
                        "_", resourceCulture);
            }
        }
        
        public static string ScopeProject_DetachClient_Detached_from_ScopeServer_ {
            get {
                return ResourceManager.GetString("ScopeProject_DetachClient_Detached_from_ScopeServer_", resourceCulture);
            }
        }
        
        public static string ScopeProject_Disconnect_ {
            get {
                return ResourceManager.GetString("ScopeProject_Disconnect_", resourceCulture);
            }
        }
        
        public static string ScopeProject_Disconnect_DisConnect_does_not_destroy_the_current_Scope_Client__because_its_saving_data_ {
            get {
                return ResourceManager.GetString("ScopeProject_Disconnect_DisConnect_does_not_destroy_the_current_Scope_Client__because_" +
                        "its_saving_data_", resourceCulture);
            }
        }
        
        public static string ScopeProject_Disconnect_Wait_on__0__pending_AsyncSubSaves_ {
            get {
                return ResourceManager.GetString("ScopeProject_Disconnect_Wait_on__0__pending_AsyncSubSaves_", resourceCulture);
            }
        }
        
        public static string ScopeProject_Export_File_Path_should_not_be_equal_to_Scope_Project_Path {
            get {
                return ResourceManager.GetString("ScopeProject_Export_File_Path_should_not_be_equal_to_Scope_Project_Path", resourceCulture);
            }
        }
        
        public static string ScopeProject_Filename_Description {
            get {
                return ResourceManager.GetString("ScopeProject.Filename.Description", resourceCulture);
            }
        }
        
        public static string ScopeProject_Filename_DisplayName {
            get {
                return ResourceManager.GetString("ScopeProject.Filename.DisplayName", resourceCulture);
            }
        }
        
        public static string ScopeProject_FilenameMask_Description {
            get {
                return ResourceManager.GetString("ScopeProject.FilenameMask.Description", resourceCulture);
            }
        }
        
        public static string ScopeProject_FilenameMask_DisplayName {
            get {
                return ResourceManager.GetString("ScopeProject.FilenameMask.DisplayName", resourceCulture);
            }
        }
        
        public static string ScopeProject_FileStore_Description {
            get {
                return ResourceManager.GetString("ScopeProject.FileStore.Description", resourceCulture);
            }
        }
        
        public static string ScopeProject_FileStore_DisplayName {
            get {
                return ResourceManager.GetString("ScopeProject.FileStore.DisplayName", resourceCulture);
            }
        }
        
        public static string ScopeProject_GetMailAttachments_Failed_to_create_Scope_Data_File___ {
            get {
                return ResourceManager.GetString("ScopeProject_GetMailAttachments_Failed_to_create_Scope_Data_File___", resourceCulture);
            }
        }
        
        public static string ScopeProject_ImageDeletecapacity_Description {
            get {
                return ResourceManager.GetString("ScopeProject.ImageDeletecapacity.Description", resourceCulture);
            }
        }
        
        public static string ScopeProject_ImageDeletecapacity_DisplayName {
            get {
                return ResourceManager.GetString("ScopeProject.ImageDeletecapacity.DisplayName", resourceCulture);
            }
        }
        
        public static string ScopeProject_ImageDeleteMode_Description {
            get {
                return ResourceManager.GetString("ScopeProject.ImageDeleteMode.Description", resourceCulture);
            }
        }
        
        public static string ScopeProject_ImageDeleteMode_DisplayName {
            get {
                return ResourceManager.GetString("ScopeProject.ImageDeleteMode.DisplayName", resourceCulture);
            }
        }
        
        public static string ScopeProject_ImageDeleteOlderThan_Description {
            get {
                return ResourceManager.GetString("ScopeProject.ImageDeleteOlderThan.Description", resourceCulture);
            }
        }
        
        public static string ScopeProject_ImageDeleteOlderThan_DisplayName {
            get {
                return ResourceManager.GetString("ScopeProject.ImageDeleteOlderThan.DisplayName", resourceCulture);
            }
        }
        
        public static string ScopeProject_KeepPeviousImageExports_DisplayName {
            get {
                return ResourceManager.GetString("ScopeProject.KeepPeviousImageExports.DisplayName", resourceCulture);
            }
        }
        
        public static string ScopeProject_Layout_Description {
            get {
                return ResourceManager.GetString("ScopeProject.Layout.Description", resourceCulture);
            }
        }
        
        public static string ScopeProject_Layout_DisplayName {
            get {
                return ResourceManager.GetString("ScopeProject.Layout.DisplayName", resourceCulture);
            }
        }
        
        public static string ScopeProject_Main_Server_Description {
            get {
                return ResourceManager.GetString("ScopeProject.Main-Server.Description", resourceCulture);
            }
        }
        
        public static string ScopeProject_Main_Server_DisplayName {
            get {
                return ResourceManager.GetString("ScopeProject.Main-Server.DisplayName", resourceCulture);
            }
        }
        
        public static string ScopeProject_OnUseAutoSaveChanged_Error_on_creating_Directory_for_AutoSave_at___0__ {
            get {
                return ResourceManager.GetString("ScopeProject_OnUseAutoSaveChanged_Error_on_creating_Directory_for_AutoSave_at___0__", resourceCulture);
            }
        }
        
        public static string ScopeProject_Possible_missing_values_due_to_incorrect_analytics_configuration {
            get {
                return ResourceManager.GetString("ScopeProject_Possible_missing_values_due_to_incorrect_analytics_configuration", resourceCulture);
            }
        }
        
        public static string ScopeProject_RecordTime_Description {
            get {
                return ResourceManager.GetString("ScopeProject.RecordTime.Description", resourceCulture);
            }
        }
        
        public static string ScopeProject_RecordTime_DisplayName {
            get {
                return ResourceManager.GetString("ScopeProject.RecordTime.DisplayName", resourceCulture);
            }
        }
        
        public static string ScopeProject_RefreshHistoricDisplayWidth_AllCharts_To_improve_performance_with_historical_data_the_DisplayWidth_will_be_increased_to__0_ {
            get {
                return ResourceManager.GetString("ScopeProject_RefreshHistoricDisplayWidth_AllCharts_To_improve_performance_with_histori" +
                        "cal_data_the_DisplayWidth_will_be_increased_to__0_", resourceCulture);
            }
        }
        
        public static string ScopeProject_RemoveDoubledAcquisitions_Doubled_Acquisitions_must_be_removed_from_Configuration_before_starting_the_record_ {
            get {
                return ResourceManager.GetString("ScopeProject_RemoveDoubledAcquisitions_Doubled_Acquisitions_must_be_removed_from_Confi" +
                        "guration_before_starting_the_record_", resourceCulture);
            }
        }
        
        public static string ScopeProject_RemoveDoubledAcquisitions_Remove_Acquisitions_ {
            get {
                return ResourceManager.GetString("ScopeProject_RemoveDoubledAcquisitions_Remove_Acquisitions_", resourceCulture);
            }
        }
        
        public static string ScopeProject_RestartRecord_Description {
            get {
                return ResourceManager.GetString("ScopeProject.RestartRecord.Description", resourceCulture);
            }
        }
        
        public static string ScopeProject_RestartRecord_DisplayName {
            get {
                return ResourceManager.GetString("ScopeProject.RestartRecord.DisplayName", resourceCulture);
            }
        }
        
        public static string ScopeProject_Ringbuffer_Description {
            get {
                return ResourceManager.GetString("ScopeProject.Ringbuffer.Description", resourceCulture);
            }
        }
        
        public static string ScopeProject_Ringbuffer_DisplayName {
            get {
                return ResourceManager.GetString("ScopeProject.Ringbuffer.DisplayName", resourceCulture);
            }
        }
        
        public static string ScopeProject_SaveData_Invalid_Argument__path__at_SaveData {
            get {
                return ResourceManager.GetString("ScopeProject_SaveData_Invalid_Argument__path__at_SaveData", resourceCulture);
            }
        }
        
        public static string ScopeProject_SaveDataBackground_Data_Client_in_invalid_state___0_ {
            get {
                return ResourceManager.GetString("ScopeProject_SaveDataBackground_Data_Client_in_invalid_state___0_", resourceCulture);
            }
        }
        
        public static string ScopeProject_SaveDataBackground_Data_Client_is_in_invalid_state___0___and_will_be_interuppted_for_a_1000_ms_ {
            get {
                return ResourceManager.GetString("ScopeProject_SaveDataBackground_Data_Client_is_in_invalid_state___0___and_will_be_inter" +
                        "uppted_for_a_1000_ms_", resourceCulture);
            }
        }
        
        public static string ScopeProject_SaveDataBackground_Leaving_Autosave_in_Background {
            get {
                return ResourceManager.GetString("ScopeProject_SaveDataBackground_Leaving_Autosave_in_Background", resourceCulture);
            }
        }
        
        public static string ScopeProject_SaveDataBackground_Saving_data_to_file_aborted_ {
            get {
                return ResourceManager.GetString("ScopeProject_SaveDataBackground_Saving_data_to_file_aborted_", resourceCulture);
            }
        }
        
        public static string ScopeProject_SaveDataBackground_Starting_Autosave_in_Background_ {
            get {
                return ResourceManager.GetString("ScopeProject_SaveDataBackground_Starting_Autosave_in_Background_", resourceCulture);
            }
        }
        
        public static string ScopeProject_SaveSubData_A_triggered_Sub_Save_was_stored_at___0___ {
            get {
                return ResourceManager.GetString("ScopeProject_SaveSubData_A_triggered_Sub_Save_was_stored_at___0___", resourceCulture);
            }
        }
        
        public static string ScopeProject_SaveSubData_Error_on_storing_Sub_Save_ {
            get {
                return ResourceManager.GetString("ScopeProject_SaveSubData_Error_on_storing_Sub_Save_", resourceCulture);
            }
        }
        
        public static string ScopeProject_SaveSubDataAsync_ {
            get {
                return ResourceManager.GetString("ScopeProject_SaveSubDataAsync_", resourceCulture);
            }
        }
        
        public static string ScopeProject_SaveToFile_Invalid_File_Extension_for_ScopeProjects {
            get {
                return ResourceManager.GetString("ScopeProject_SaveToFile_Invalid_File_Extension_for_ScopeProjects", resourceCulture);
            }
        }
        
        public static string ScopeProject_ScopeClient_ClientStateChanged_Error_in_ScopeControl_OnCientStateChanged___0_ {
            get {
                return ResourceManager.GetString("ScopeProject_ScopeClient_ClientStateChanged_Error_in_ScopeControl_OnCientStateChanged__" +
                        "_0_", resourceCulture);
            }
        }
        
        public static string ScopeProject_ScopeProject_Scope_Project {
            get {
                return ResourceManager.GetString("ScopeProject_ScopeProject_Scope_Project", resourceCulture);
            }
        }
        
        public static string ScopeProject_SetProjectState_To_much_Triggerevents_in_queue__Scope_was_stopped_ {
            get {
                return ResourceManager.GetString("ScopeProject_SetProjectState_To_much_Triggerevents_in_queue__Scope_was_stopped_", resourceCulture);
            }
        }
        
        public static string ScopeProject_StartMode_Description {
            get {
                return ResourceManager.GetString("ScopeProject.StartMode.Description", resourceCulture);
            }
        }
        
        public static string ScopeProject_StartMode_DisplayName {
            get {
                return ResourceManager.GetString("ScopeProject.StartMode.DisplayName", resourceCulture);
            }
        }
        
        public static string ScopeProject_StartRecord_Could_not_start_a_Record_from_an__svdx_File__Extract_Configuration_first_to_start_a_new_Record_ {
            get {
                return ResourceManager.GetString("ScopeProject_StartRecord_Could_not_start_a_Record_from_an__svdx_File__Extract_Configu" +
                        "ration_first_to_start_a_new_Record_", resourceCulture);
            }
        }
        
        public static string ScopeProject_SynchronisationMode_Description {
            get {
                return ResourceManager.GetString("ScopeProject.SynchronisationMode.Description", resourceCulture);
            }
        }
        
        public static string ScopeProject_SynchronisationMode_DisplayName {
            get {
                return ResourceManager.GetString("ScopeProject.SynchronisationMode.DisplayName", resourceCulture);
            }
        }
        
        public static string ScopeProject_UseAutoSave_Description {
            get {
                return ResourceManager.GetString("ScopeProject.UseAutoSave.Description", resourceCulture);
            }
        }
        
        public static string ScopeProject_UseAutoSave_DisplayName {
            get {
                return ResourceManager.GetString("ScopeProject.UseAutoSave.DisplayName", resourceCulture);
            }
        }
        
        public static string ScopeProject_ValidateFeature_Auto_restart_Record {
            get {
                return ResourceManager.GetString("ScopeProject_ValidateFeature_Auto_restart_Record", resourceCulture);
            }
        }
        
        public static string ScopeProject_ValidateFeature_Auto_Save_after_Stop {
            get {
                return ResourceManager.GetString("ScopeProject_ValidateFeature_Auto_Save_after_Stop", resourceCulture);
            }
        }
        
        public static string ScopeProject_ValidateFeature_BaseLayer {
            get {
                return ResourceManager.GetString("ScopeProject_ValidateFeature_BaseLayer", resourceCulture);
            }
        }
        
        public static string ScopeProject_ValidateFeature_Change_ADS_Variable {
            get {
                return ResourceManager.GetString("ScopeProject_ValidateFeature_Change_ADS_Variable", resourceCulture);
            }
        }
        
        public static string ScopeProject_ValidateFeature_Change_StopMode {
            get {
                return ResourceManager.GetString("ScopeProject_ValidateFeature_Change_StopMode", resourceCulture);
            }
        }
        
        public static string ScopeProject_ValidateFeature_Control_Tool {
            get {
                return ResourceManager.GetString("ScopeProject_ValidateFeature_Control_Tool", resourceCulture);
            }
        }
        
        public static string ScopeProject_ValidateFeature_Create_new_Channel {
            get {
                return ResourceManager.GetString("ScopeProject_ValidateFeature_Create_new_Channel", resourceCulture);
            }
        }
        
        public static string ScopeProject_ValidateFeature_Export_to_CSV__Bin_or_Event {
            get {
                return ResourceManager.GetString("ScopeProject_ValidateFeature_Export_to_CSV__Bin_or_Event", resourceCulture);
            }
        }
        
        public static string ScopeProject_ValidateFeature_Export_to_DAT_or_TDMS {
            get {
                return ResourceManager.GetString("ScopeProject_ValidateFeature_Export_to_DAT_or_TDMS", resourceCulture);
            }
        }
        
        public static string ScopeProject_ValidateFeature_FullLayer {
            get {
                return ResourceManager.GetString("ScopeProject_ValidateFeature_FullLayer", resourceCulture);
            }
        }
        
        public static string ScopeProject_ValidateFeature_Headless_Mode {
            get {
                return ResourceManager.GetString("ScopeProject_ValidateFeature_Headless_Mode", resourceCulture);
            }
        }
        
        public static string ScopeProject_ValidateFeature_Integrate_ScopeViewControl_in_a__NET_application_ {
            get {
                return ResourceManager.GetString("ScopeProject_ValidateFeature_Integrate_ScopeViewControl_in_a__NET_application_", resourceCulture);
            }
        }
        
        public static string ScopeProject_ValidateFeature_Long_term_records___60min_ {
            get {
                return ResourceManager.GetString("ScopeProject_ValidateFeature_Long_term_records___60min_", resourceCulture);
            }
        }
        
        public static string ScopeProject_ValidateFeature_Reporting {
            get {
                return ResourceManager.GetString("ScopeProject_ValidateFeature_Reporting", resourceCulture);
            }
        }
        
        public static string ScopeProject_ValidateFeature_SubSaveTrigger {
            get {
                return ResourceManager.GetString("ScopeProject_ValidateFeature_SubSaveTrigger", resourceCulture);
            }
        }
        
        public static string ScopeProject_ValidateFeature_Unit_from_Terminal_Value {
            get {
                return ResourceManager.GetString("ScopeProject_ValidateFeature_Unit_from_Terminal_Value", resourceCulture);
            }
        }
        
        public static string ScopeProject_ValidateFeature_Validate_Feature___0___not_possible_ {
            get {
                return ResourceManager.GetString("ScopeProject_ValidateFeature_Validate_Feature___0___not_possible_", resourceCulture);
            }
        }
        
        public static string ScopeProject_ValidateFeatureInter_Connect_more_than_X_channels_to_a_MQTT_target_ {
            get {
                return ResourceManager.GetString("ScopeProject_ValidateFeatureInter_Connect_more_than_X_channels_to_a_MQTT_target_", resourceCulture);
            }
        }
        
        public static string ScopeProject_ValidateFeatureInter_Connect_more_than_X_channels_to_a_TwinCAT_Data_Base_Server {
            get {
                return ResourceManager.GetString("ScopeProject_ValidateFeatureInter_Connect_more_than_X_channels_to_a_TwinCAT_Data_Base_" +
                        "Server", resourceCulture);
            }
        }
        
        public static string ScopeProject_ValidateFeatureInter_Connect_more_than_X_channels_to_an_Analytics_File {
            get {
                return ResourceManager.GetString("ScopeProject_ValidateFeatureInter_Connect_more_than_X_channels_to_an_Analytics_File", resourceCulture);
            }
        }
        
        public static string ScopeProject_ValidateFeatureInter_Connect_more_than_X_channels_to_an_OPC_UA_source_ {
            get {
                return ResourceManager.GetString("ScopeProject_ValidateFeatureInter_Connect_more_than_X_channels_to_an_OPC_UA_source_", resourceCulture);
            }
        }
        
        public static string ScopeProject_ValidateFeatureInter_Connect_more_than_X_image_channels {
            get {
                return ResourceManager.GetString("ScopeProject_ValidateFeatureInter_Connect_more_than_X_image_channels", resourceCulture);
            }
        }
        
        public static string ScopeProject_ValidateFeatureInter_Connect_up_to_X_channels_to_a_MQTT_target_ {
            get {
                return ResourceManager.GetString("ScopeProject_ValidateFeatureInter_Connect_up_to_X_channels_to_a_MQTT_target_", resourceCulture);
            }
        }
        
        public static string ScopeProject_ValidateFeatureInter_Connect_up_to_X_channels_to_a_TwinCAT_Data_Base_Server {
            get {
                return ResourceManager.GetString("ScopeProject_ValidateFeatureInter_Connect_up_to_X_channels_to_a_TwinCAT_Data_Base_Serv" +
                        "er", resourceCulture);
            }
        }
        
        public static string ScopeProject_ValidateFeatureInter_Connect_up_to_X_channels_to_an_Analytics_File {
            get {
                return ResourceManager.GetString("ScopeProject_ValidateFeatureInter_Connect_up_to_X_channels_to_an_Analytics_File", resourceCulture);
            }
        }
        
        public static string ScopeProject_ValidateFeatureInter_Connect_up_to_X_channels_to_an_OPC_UA_source_ {
            get {
                return ResourceManager.GetString("ScopeProject_ValidateFeatureInter_Connect_up_to_X_channels_to_an_OPC_UA_source_", resourceCulture);
            }
        }
        
        public static string ScopeProject_ValidateFeatureInter_Connect_up_to_X_image_channels {
            get {
                return ResourceManager.GetString("ScopeProject_ValidateFeatureInter_Connect_up_to_X_image_channels", resourceCulture);
            }
        }
        
        public static string ScopeProject_ViewDetailLevel_Description {
            get {
                return ResourceManager.GetString("ScopeProject.ViewDetailLevel.Description", resourceCulture);
            }
        }
        
        public static string ScopeProject_ViewDetailLevel_DisplayName {
            get {
                return ResourceManager.GetString("ScopeProject.ViewDetailLevel.DisplayName", resourceCulture);
            }
        }
        
        public static string ScopeProject_WriteAnalyticsParameter_Write_Parameter_failed__No_Analytics_Project_found_ {
            get {
                return ResourceManager.GetString("ScopeProject_WriteAnalyticsParameter_Write_Parameter_failed__No_Analytics_Project_found_", resourceCulture);
            }
        }
        
        public static string ScopeProjectBase_ValidateFeature_CommentByTrigger {
            get {
                return ResourceManager.GetString("ScopeProjectBase_ValidateFeature_CommentByTrigger", resourceCulture);
            }
        }
        
        public static string ScopeProjectBase_ValidateFeature_CommentTemplates {
            get {
                return ResourceManager.GetString("ScopeProjectBase_ValidateFeature_CommentTemplates", resourceCulture);
            }
        }
        
        public static string ScopeProjectBase_ValidateFeature_Data_track_editor {
            get {
                return ResourceManager.GetString("ScopeProjectBase_ValidateFeature_Data_track_editor", resourceCulture);
            }
        }
        
        public static string ScopeProjectBase_ValidateFeature_Transform {
            get {
                return ResourceManager.GetString("ScopeProjectBase_ValidateFeature_Transform", resourceCulture);
            }
        }
        
        public static System.Drawing.Icon ScopeProjectDetached {
            get {
                object obj = ResourceManager.GetObject("ScopeProjectDetached", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        public static string ScopeProjectOptions_Comment_Description {
            get {
                return ResourceManager.GetString("ScopeProjectOptions.Comment.Description", resourceCulture);
            }
        }
        
        public static string ScopeProjectOptions_Comment_DisplayName {
            get {
                return ResourceManager.GetString("ScopeProjectOptions.Comment.DisplayName", resourceCulture);
            }
        }
        
        public static string ScopeProjectOptions_FileStore_Description {
            get {
                return ResourceManager.GetString("ScopeProjectOptions.FileStore.Description", resourceCulture);
            }
        }
        
        public static string ScopeProjectOptions_FileStore_DisplayName {
            get {
                return ResourceManager.GetString("ScopeProjectOptions.FileStore.DisplayName", resourceCulture);
            }
        }
        
        public static string ScopeProjectOptions_MarkerinRows_Description {
            get {
                return ResourceManager.GetString("ScopeProjectOptions.MarkerinRows.Description", resourceCulture);
            }
        }
        
        public static string ScopeProjectOptions_MarkerinRows_DisplayName {
            get {
                return ResourceManager.GetString("ScopeProjectOptions.MarkerinRows.DisplayName", resourceCulture);
            }
        }
        
        public static string ScopeProjectOptions_RecordTime_Description {
            get {
                return ResourceManager.GetString("ScopeProjectOptions.RecordTime.Description", resourceCulture);
            }
        }
        
        public static string ScopeProjectOptions_RecordTime_DisplayName {
            get {
                return ResourceManager.GetString("ScopeProjectOptions.RecordTime.DisplayName", resourceCulture);
            }
        }
        
        public static string ScopeProjectOptions_Ringbuffer_Description {
            get {
                return ResourceManager.GetString("ScopeProjectOptions.Ringbuffer.Description", resourceCulture);
            }
        }
        
        public static string ScopeProjectOptions_Ringbuffer_DisplayName {
            get {
                return ResourceManager.GetString("ScopeProjectOptions.Ringbuffer.DisplayName", resourceCulture);
            }
        }
        
        public static System.Drawing.Icon ScopeProjectRecording {
            get {
                object obj = ResourceManager.GetObject("ScopeProjectRecording", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        public static System.Drawing.Icon ScopeProjectReply {
            get {
                object obj = ResourceManager.GetObject("ScopeProjectReply", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        public static string ScopeShape_Color_DisplayName {
            get {
                return ResourceManager.GetString("ScopeShape.Color.DisplayName", resourceCulture);
            }
        }
        
        public static string ScopeShape_Save_Could_not_load_default_Shape_Folder {
            get {
                return ResourceManager.GetString("ScopeShape_Save_Could_not_load_default_Shape_Folder", resourceCulture);
            }
        }
        
        public static string ScopeShape_ScopeShape_Scope_Shape {
            get {
                return ResourceManager.GetString("ScopeShape_ScopeShape_Scope_Shape", resourceCulture);
            }
        }
        
        public static System.Drawing.Icon ScopeSvdDisconnected {
            get {
                object obj = ResourceManager.GetObject("ScopeSvdDisconnected", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        public static string SelectedCPUCores_SelectedCPUCores__default {
            get {
                return ResourceManager.GetString("SelectedCPUCores_SelectedCPUCores__default", resourceCulture);
            }
        }
        
        public static string SelectedCPUCores_ToString_Default {
            get {
                return ResourceManager.GetString("SelectedCPUCores_ToString_Default", resourceCulture);
            }
        }
        
        public static string Sequence_DeleteDataFiles_Delete_Data {
            get {
                return ResourceManager.GetString("Sequence_DeleteDataFiles_Delete_Data", resourceCulture);
            }
        }
        
        public static string Sequence_DeleteDataFiles_Delete_data_for_acquisition__0_ {
            get {
                return ResourceManager.GetString("Sequence_DeleteDataFiles_Delete_data_for_acquisition__0_", resourceCulture);
            }
        }
    }
}
