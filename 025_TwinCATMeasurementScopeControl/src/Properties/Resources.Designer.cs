namespace TwinCAT.Measurement.Scope.Control.Properties
{
    /// <summary>
    /// The strings and images of the assembly (Resources.resx).
    /// </summary>
    internal static class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("TwinCAT.Measurement.Scope.Control.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        private static global::System.IO.Stream Data(string name)
        {
            return new global::System.IO.MemoryStream((byte[])ResourceManager.GetObject(name, Culture));
        }

        internal static string RemoveCommentGroupDialogWindowContent => ResourceManager.GetString("RemoveCommentGroupDialogWindowContent", Culture);

        internal static string RemoveCommentDialogWindowTitle => ResourceManager.GetString("RemoveCommentDialogWindowTitle", Culture);

        internal static string RemoveCommentDialogWindowContent => ResourceManager.GetString("RemoveCommentDialogWindowContent", Culture);

        internal static string Exception_ChangeGraphicLib => ResourceManager.GetString("Exception_ChangeGraphicLib", Culture);

        internal static global::System.Drawing.Icon Chart => new global::System.Drawing.Icon(Data("Chart"));

        internal static global::System.Drawing.Icon ChartXY => new global::System.Drawing.Icon(Data("ChartXY"));

        internal static global::System.Drawing.Icon ChartArray => new global::System.Drawing.Icon(Data("ChartArray"));

        internal static global::System.Drawing.Icon DigiChart => new global::System.Drawing.Icon(Data("DigiChart"));

        internal static global::System.Drawing.Icon Y_Axis => new global::System.Drawing.Icon(Data("Y_Axis"));

        internal static global::System.Drawing.Icon XY_Axis => new global::System.Drawing.Icon(Data("XY_Axis"));

        internal static global::System.Drawing.Icon Array_Axis => new global::System.Drawing.Icon(Data("Array_Axis"));

        internal static global::System.Drawing.Icon Digital_Axis => new global::System.Drawing.Icon(Data("Digital_Axis"));

        internal static global::System.Drawing.Icon Image => new global::System.Drawing.Icon(Data("Image"));

        internal static global::System.Drawing.Bitmap TriggerRelease => new global::System.Drawing.Bitmap(Data("TriggerRelease"));

        internal static global::System.Drawing.Bitmap yt_chart_16 => new global::System.Drawing.Bitmap(Data("yt_chart_16"));

        internal static global::System.Drawing.Bitmap xy_chart_16 => new global::System.Drawing.Bitmap(Data("xy_chart_16"));

        internal static global::System.Drawing.Bitmap XYZ => new global::System.Drawing.Bitmap(Data("XYZ"));

        internal static global::System.Drawing.Bitmap array_bar_16 => new global::System.Drawing.Bitmap(Data("array_bar_16"));

        internal static global::System.Drawing.Bitmap SingleBar => new global::System.Drawing.Bitmap(Data("SingleBar"));

        internal static global::System.Drawing.Bitmap DigitalChart => new global::System.Drawing.Bitmap(Data("DigitalChart"));

        internal static global::System.Drawing.Bitmap AxisGroup1 => new global::System.Drawing.Bitmap(Data("AxisGroup1"));

        internal static global::System.Drawing.Bitmap CustomTime => new global::System.Drawing.Bitmap(Data("CustomTime"));

        internal static global::System.Drawing.Bitmap GhostingData => new global::System.Drawing.Bitmap(Data("GhostingData"));

        internal static global::System.Drawing.Bitmap Marker => new global::System.Drawing.Bitmap(Data("Marker"));

        internal static global::System.Drawing.Bitmap TimeDelta => new global::System.Drawing.Bitmap(Data("TimeDelta"));

        internal static global::System.Drawing.Bitmap TriggerGroup => new global::System.Drawing.Bitmap(Data("TriggerGroup"));

        internal static global::System.Drawing.Bitmap Duration => new global::System.Drawing.Bitmap(Data("Duration"));

        internal static global::System.Drawing.Bitmap Channel => new global::System.Drawing.Bitmap(Data("Channel"));

        internal static global::System.Drawing.Bitmap RefCurve => new global::System.Drawing.Bitmap(Data("RefCurve"));

        internal static global::System.Drawing.Bitmap LayerDuration => new global::System.Drawing.Bitmap(Data("LayerDuration"));

        internal static global::System.Drawing.Bitmap NoTime => new global::System.Drawing.Bitmap(Data("NoTime"));

        internal static global::System.Drawing.Bitmap ChannelTile => new global::System.Drawing.Bitmap(Data("ChannelTile"));

        internal static global::System.Drawing.Bitmap DeviceConfig => new global::System.Drawing.Bitmap(Data("DeviceConfig"));

        internal static global::System.Drawing.Bitmap DeviceOnline => new global::System.Drawing.Bitmap(Data("DeviceOnline"));

        internal static global::System.Drawing.Bitmap DeviceOffline => new global::System.Drawing.Bitmap(Data("DeviceOffline"));

        internal static global::System.Drawing.Bitmap StatusCriticalError => new global::System.Drawing.Bitmap(Data("StatusCriticalError"));

        internal static global::System.Drawing.Bitmap StatusWarning => new global::System.Drawing.Bitmap(Data("StatusWarning"));

        internal static global::System.Drawing.Bitmap StatusOK => new global::System.Drawing.Bitmap(Data("StatusOK"));

        internal static global::System.Drawing.Bitmap TcDBSrv_Ready => new global::System.Drawing.Bitmap(Data("TcDBSrv_Ready"));

        internal static global::System.Drawing.Bitmap TcDBSrv_Init => new global::System.Drawing.Bitmap(Data("TcDBSrv_Init"));

        internal static global::System.Drawing.Bitmap TcDBSrv_Invalid => new global::System.Drawing.Bitmap(Data("TcDBSrv_Invalid"));

        internal static global::System.Drawing.Bitmap TcDBSrv_NoLicense => new global::System.Drawing.Bitmap(Data("TcDBSrv_NoLicense"));

        internal static global::System.Drawing.Bitmap TcDBSrv_Unavailable => new global::System.Drawing.Bitmap(Data("TcDBSrv_Unavailable"));

        internal static global::System.Drawing.Bitmap DB => new global::System.Drawing.Bitmap(Data("DB"));

        internal static global::System.Drawing.Bitmap DBTable => new global::System.Drawing.Bitmap(Data("DBTable"));

        internal static global::System.Drawing.Bitmap DBNewTable => new global::System.Drawing.Bitmap(Data("DBNewTable"));

        internal static global::System.Drawing.Bitmap Splash_TC3_714x374px_ScopeServer => new global::System.Drawing.Bitmap(Data("Splash_TC3_714x374px_ScopeServer"));

        internal static global::System.Drawing.Bitmap Scissors => new global::System.Drawing.Bitmap(Data("Scissors"));
    }
}
