namespace TwinCAT.Scope2.Charting.ChartingBase.Properties {
    using System.Drawing;
    using System.IO;

    /// <summary>
    /// Strongly typed access to Resource1.resx. The images are kept as PNG bytes and turned into
    /// bitmaps on each read.
    /// </summary>
    internal class Resource1 {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resource1() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    resourceMan = new global::System.Resources.ResourceManager("TwinCAT.Scope2.Charting.ChartingBase.Properties.Resource1", typeof(Resource1).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }
        
        internal static string ChartCanvasBase_PrepareToolTip_X_Axes_ {
            get { return ResourceManager.GetString("ChartCanvasBase_PrepareToolTip_X_Axes_", resourceCulture); }
        }
        
        internal static string ChartCanvasBase_PrepareToolTip_Y_Axes_ {
            get { return ResourceManager.GetString("ChartCanvasBase_PrepareToolTip_Y_Axes_", resourceCulture); }
        }
        
        internal static string Chart_AddGraph_Axis_not_found_in_local_Chart_ {
            get { return ResourceManager.GetString("Chart_AddGraph_Axis_not_found_in_local_Chart_", resourceCulture); }
        }
        
        internal static Bitmap Lock {
            get { return GetBitmap("Lock"); }
        }
        
        internal static Bitmap LockOverlay {
            get { return GetBitmap("LockOverlay"); }
        }

        private static Bitmap GetBitmap(string name) {
            byte[] data = (byte[])ResourceManager.GetObject(name, resourceCulture);
            return new Bitmap(new MemoryStream(data));
        }
    }
}
