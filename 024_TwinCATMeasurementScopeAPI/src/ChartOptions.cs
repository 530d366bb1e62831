namespace TwinCAT.Measurement.Scope.API
{
    using System.ComponentModel;
    using System.Drawing;
    using TwinCAT.Measurement.Scope.API.Converter;
    using TwinCAT.Measurement.Scope.Entities.UserSettings;

    /// <summary>
    /// Class for the chart settings
    /// </summary>
    public class ChartOptions
    {
        /// <summary>
        /// Internal so that only this assembly can create it. The instance holds no state of its
        /// own and reads and writes the shared user settings.
        /// </summary>
        internal ChartOptions()
        {
        }

        #region Common options

        /// <summary>
        /// Gets or sets a value indicating whether the chart title is displayed
        /// </summary>
        [ResourceDescription(typeof(ChartOptions))]
        [ResourceCategory(typeof(Scope.Entities.Properties.Resources), DefaultResourceKeys.CategoryCommonText)]
        [ResourceDisplayName(typeof(ChartOptions))]
        public bool ShowName
        {
            // Chart title visibility, kept separate from the axis ShowName setting.
            get { return ScopeUserSettings.Instance.ChartStyle.ShowName; }
            set { ScopeUserSettings.Instance.ChartStyle.ShowName = value; }
        }

        /// <summary>
        /// Gets or sets an additional comment for the chart
        /// </summary>
        [ResourceDescription(typeof(ChartOptions))]
        [ResourceCategory(typeof(Scope.Entities.Properties.Resources), DefaultResourceKeys.CategoryCommonText)]
        [ResourceDisplayName(typeof(ChartOptions))]
        public string Comment
        {
            get { return ScopeUserSettings.Instance.Chart.Comment; }
            set { ScopeUserSettings.Instance.Chart.Comment = value; }
        }

        /// <summary>
        /// Gets or sets the minimum display size of the chart
        /// </summary>
        [ResourceDescription(typeof(ChartOptions))]
        [ResourceCategory(typeof(Scope.Entities.Properties.Resources), DefaultResourceKeys.CategoryCommonText)]
        [ResourceDisplayName(typeof(ChartOptions))]
        public Size MinChartSize
        {
            // The getter builds a new Size on every read, so changing Width or Height on the
            // returned value does not write back. The whole Size must be assigned.
            get { return new Size() {Width =ScopeUserSettings.Instance.GeneralOptionsMember.MinChartWidth, Height= ScopeUserSettings.Instance.GeneralOptionsMember.MinChartHeight} ; }
            set
            {
                // Height is written before Width, so each is stored alone. A reader in between can
                // see the new height paired with the old width.
                ScopeUserSettings.Instance.GeneralOptionsMember.MinChartHeight = value.Height;
                ScopeUserSettings.Instance.GeneralOptionsMember.MinChartWidth = value.Width;
            }
        }

        #endregion

        #region Behaviour Options

        /// <summary>
        /// Gets or sets the default display width of the chart
        /// </summary>
        [ResourceDescription(typeof(ChartOptions))]
        [ResourceCategory(typeof(Scope.Entities.Properties.Resources), DefaultResourceKeys.CategoryBehaviourText)]
        [ResourceDisplayName(typeof(ChartOptions))]
        [TypeConverter(typeof(TimeSpanConverter1))]
        public long DefaultDisplayWidth
        {
            // Stored as a long number. TimeSpanConverter1 decides how the grid shows and parses it
            // as a duration, and the unit is not set here.
            get { return ScopeUserSettings.Instance.Chart.DefaultDisplayWidth; }
            set { ScopeUserSettings.Instance.Chart.DefaultDisplayWidth = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the the TIME-Bar is displayed
        /// </summary>
        [ResourceDescription(typeof(ChartOptions))]
        [ResourceCategory(typeof(Scope.Entities.Properties.Resources), DefaultResourceKeys.CategoryBehaviourText)]
        [ResourceDisplayName(typeof(ChartOptions))]
        public bool TimeBar
        {
            // The time bar and tool bar map to the time strip and tool strip visibility of
            // ChartMenuStyle.
            get { return ScopeUserSettings.Instance.ChartMenuStyle.VisibleTimeStrip; }
            set { ScopeUserSettings.Instance.ChartMenuStyle.VisibleTimeStrip = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the ToolBar is displayed
        /// </summary>
        [ResourceDescription(typeof(ChartOptions))]
        [ResourceCategory(typeof(Scope.Entities.Properties.Resources), DefaultResourceKeys.CategoryBehaviourText)]
        [ResourceDisplayName(typeof(ChartOptions))]
        public bool ToolBar
        {
            get { return ScopeUserSettings.Instance.ChartMenuStyle.VisibleToolStrip; }
            set { ScopeUserSettings.Instance.ChartMenuStyle.VisibleToolStrip = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the chart display should be restarted when a measurement starts
        /// </summary>
        [ResourceDescription(typeof(Scope.Entities.Properties.Resources), "ChartOptions.AutoStart")]
        [ResourceCategory(typeof(Scope.Entities.Properties.Resources), DefaultResourceKeys.CategoryBehaviourText)]
        [ResourceDisplayName(typeof(Scope.Entities.Properties.Resources), "ChartOptions.AutoStart")]
        public bool AutoStartOnRecord
        {
            // The property is named AutoStartOnRecord, while the store member is Chart.AutoStart.
            get { return ScopeUserSettings.Instance.Chart.AutoStart; }
            set { ScopeUserSettings.Instance.Chart.AutoStart = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the data tool tip is enabled.
        /// </summary>
        [ResourceDescription(typeof(Scope.Entities.Properties.Resources), "ChartOptions.DataToolTip")]
        [ResourceCategory(typeof(Scope.Entities.Properties.Resources), DefaultResourceKeys.CategoryBehaviourText)]
        [ResourceDisplayName(typeof(Scope.Entities.Properties.Resources), "ChartOptions.DataToolTip")]
        public bool ToolTipEnabled
        {
            get { return ScopeUserSettings.Instance.ChartStyle.ToolTipEnabled; }
            set { ScopeUserSettings.Instance.ChartStyle.ToolTipEnabled = value; }
        }
        #endregion

        #region  Color Options

        /// <summary>
        /// Gets or sets the border color of the chart.
        /// </summary>
        [ResourceDescription(typeof(ChartOptions))]
        [ResourceCategory(typeof(Scope.Entities.Properties.Resources), DefaultResourceKeys.CategoryColorText)]
        [ResourceDisplayName(typeof(ChartOptions))]
        public Color BorderColor
        {
            // The border color is stored as Chart.DisplayColor.
            get { return ScopeUserSettings.Instance.Chart.DisplayColor; }
            set { ScopeUserSettings.Instance.Chart.DisplayColor = value; }
        }

        #endregion

        #region  Value Axes Options


        /// <summary>
        /// Gets or sets a value indicating whether the zoom function in y-direction is activated
        /// </summary>
        [ResourceDescription(typeof(Scope.Entities.Properties.Resources), "ChartOptions.Y-Zoom")]
        [ResourceCategory(typeof(Scope.Entities.Properties.Resources), DefaultResourceKeys.ValueAxisTabText)]
        [ResourceDisplayName(typeof(Scope.Entities.Properties.Resources), "ChartOptions.Y-Zoom")]
        public bool YZoom
        {
            // Y-zoom and scale-on-zoom are separate flags in ChartZoomStyle, and no dependency
            // between them is enforced here.
            get { return ScopeUserSettings.Instance.ChartZoomStyle.YZoom; }
            set { ScopeUserSettings.Instance.ChartZoomStyle.YZoom = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the y-Axes are adapted to the zoom
        /// </summary>
        [ResourceDescription(typeof(Scope.Entities.Properties.Resources), "ChartOptions.ScaleonZoom")]
        [ResourceCategory(typeof(Scope.Entities.Properties.Resources), DefaultResourceKeys.ValueAxisTabText)]
        [ResourceDisplayName(typeof(Scope.Entities.Properties.Resources), "ChartOptions.ScaleonZoom")]
        public bool ScaleOnZoom
        {
            get { return ScopeUserSettings.Instance.ChartZoomStyle.ScaleOnZoom; }
            set { ScopeUserSettings.Instance.ChartZoomStyle.ScaleOnZoom = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the y-Axes are stacked
        /// </summary>
        [ResourceDescription(typeof(Scope.Entities.Properties.Resources), "ChartOptions.StackedY-Axes")]
        [ResourceCategory(typeof(Scope.Entities.Properties.Resources), DefaultResourceKeys.ValueAxisTabText)]
        [ResourceDisplayName(typeof(Scope.Entities.Properties.Resources), "ChartOptions.StackedY-Axes")]
        public bool StackedYAxis
        {
            // Stacking is a ChartStyle setting, even though the grid lists it in the value-axis
            // category.
            get { return ScopeUserSettings.Instance.ChartStyle.StackedAxes; }
            set { ScopeUserSettings.Instance.ChartStyle.StackedAxes = value; }
        }
        #endregion
    }
}
