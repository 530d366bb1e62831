namespace TwinCAT.Scope2.Charting.ChartControlLib_DX.Properties {
    
    /// <summary>
    /// Strongly typed access to the strings of Resource1.resx.
    /// </summary>
    internal class Resource1 {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resource1() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    resourceMan = new global::System.Resources.ResourceManager("TwinCAT.Scope2.Charting.ChartControlLib_DX.Properties.Resource1", typeof(Resource1).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }
        
        internal static string DxChartCanvas_AttemptRecovery_Error_on_AttemptRecovery {
            get { return ResourceManager.GetString("DxChartCanvas_AttemptRecovery_Error_on_AttemptRecovery", resourceCulture); }
        }
        
        internal static string DxChartCanvas_CheckDevice_Error_on_CheckDevice {
            get { return ResourceManager.GetString("DxChartCanvas_CheckDevice_Error_on_CheckDevice", resourceCulture); }
        }
        
        internal static string DxChartCanvas_InitD3D_Adapter_not_available_ {
            get { return ResourceManager.GetString("DxChartCanvas_InitD3D_Adapter_not_available_", resourceCulture); }
        }
        
        internal static string DxChartCanvas_InitD3D_Create_Device_on_screen__0__with_adapter___1__failed_ {
            get { return ResourceManager.GetString("DxChartCanvas_InitD3D_Create_Device_on_screen__0__with_adapter___1__failed_", resourceCulture); }
        }
        
        internal static string DxChartCanvas_InitD3D_Error_on_initializing_DirectX_Device_ {
            get { return ResourceManager.GetString("DxChartCanvas_InitD3D_Error_on_initializing_DirectX_Device_", resourceCulture); }
        }
        
        internal static string DxChartCanvas_Render_Error_on_Render {
            get { return ResourceManager.GetString("DxChartCanvas_Render_Error_on_Render", resourceCulture); }
        }
    }
}
