namespace TwinCAT.Measurement.Scope.API
{
    using System.ComponentModel;
    using System.Drawing;

    using TwinCAT.Measurement.Scope.API.Converter;
    using TwinCAT.Measurement.Scope.Entities.UserSettings;
    using TwinCAT.Scope2.Communications;

    /// <summary>
    /// Class for the channel settings
    /// </summary>
    public class ChannelOptions
    {
        /// <summary>
        /// Internal so that only this assembly can create it. All properties go through the shared
        /// user settings, so every instance sees the same values.
        /// </summary>
        internal ChannelOptions()
        {
        }

        #region ' Common '

        /// <summary>
        /// Gets or sets the comment of the channel
        /// </summary>
        [ResourceDescription(typeof(ChannelOptions))]
        [ResourceCategory(typeof(Scope.Entities.Properties.Resources), DefaultResourceKeys.CategoryCommonText)]
        [ResourceDisplayName(typeof(ChannelOptions))]
        public string Comment
        {
            // Stored in the Channel settings, apart from the axis and chart comments.
            get { return ScopeUserSettings.Instance.Channel.Comment; }
            set { ScopeUserSettings.Instance.Channel.Comment = value; }
        }

        /// <summary>
        /// Gets or sets the visibility of the channel
        /// </summary>
        [ResourceDescription(typeof(Scope.Entities.Properties.Resources), "ChannelOptions.Visibility")]
        [ResourceCategory(typeof(Scope.Entities.Properties.Resources), DefaultResourceKeys.CategoryCommonText)]
        [ResourceDisplayName(typeof(Scope.Entities.Properties.Resources), "ChannelOptions.Visibility")]
        public bool Visible
        {
            // Visibility comes from ChannelStyle, while marks, line and fill come from
            // SeriesStyle.
            get { return ScopeUserSettings.Instance.ChannelStyle.Visible; }
            set { ScopeUserSettings.Instance.ChannelStyle.Visible = value; }
        }
        #endregion ' Common '

        #region ' Marks '

        /// <summary>
        /// Gets or sets a value indicating whether a mark (symbol at the position of the sampling point) is displayed or not
        /// Selectable Display
        /// </summary>
        [ResourceDescription(typeof(Scope.Entities.Properties.Resources), "ChannelOptions.MarkState")]
        [ResourceCategory(typeof(Scope.Entities.Properties.Resources), DefaultResourceKeys.CategoryMarkStyleText)]
        [ResourceDisplayName(typeof(Scope.Entities.Properties.Resources), "ChannelOptions.MarkState")]
        public MarkConfiguration Marks
        {
            // Mark state, color and size are independent, so color and size are kept even while no
            // mark is shown.
            get { return ScopeUserSettings.Instance.SeriesStyle.MarkState; }
            set { ScopeUserSettings.Instance.SeriesStyle.MarkState = value; }
        }

        /// <summary>
        /// Gets or sets the color of the mark symbol
        /// </summary>
        [ResourceDescription(typeof(ChannelOptions))]
        [ResourceCategory(typeof(Scope.Entities.Properties.Resources), DefaultResourceKeys.CategoryMarkStyleText)]
        [ResourceDisplayName(typeof(ChannelOptions))]
        public Color MarkColor
        {
            get { return ScopeUserSettings.Instance.SeriesStyle.MarkColor; }
            set { ScopeUserSettings.Instance.SeriesStyle.MarkColor = value; }
        }

        /// <summary>
        /// Gets or sets the size of the mark symbol.
        /// </summary>
        [ResourceDescription(typeof(ChannelOptions))]
        [ResourceCategory(typeof(Scope.Entities.Properties.Resources), DefaultResourceKeys.CategoryMarkStyleText)]
        [ResourceDisplayName(typeof(ChannelOptions))]
        public int MarkSize
        {
            get { return ScopeUserSettings.Instance.SeriesStyle.MarkSize; }
            set { ScopeUserSettings.Instance.SeriesStyle.MarkSize = value; }
        }

        #endregion ' Marks '

        #region ' Line '
        /// <summary>
        /// Gets or sets a value indicating whether the channel is displayed shaded.
        /// </summary>
        [ResourceDescription(typeof(ChannelOptions))]
        [ResourceCategory(typeof(Scope.Entities.Properties.Resources), DefaultResourceKeys.LineStyleCategoryText)]
        [ResourceDisplayName(typeof(ChannelOptions))]
        public bool Antialias
        {
            // The member is named Antialias, while the summary speaks of shaded display.
            get { return ScopeUserSettings.Instance.SeriesStyle.Antialias; }
            set { ScopeUserSettings.Instance.SeriesStyle.Antialias = value; }
        }

        /// <summary>
        /// Gets or sets the display color of the channel
        /// </summary>
        [ResourceDescription(typeof(ChannelOptions))]
        [ResourceCategory(typeof(Scope.Entities.Properties.Resources), DefaultResourceKeys.LineStyleCategoryText)]
        [ResourceDisplayName(typeof(ChannelOptions))]
        public Color LineColor
        {
            get { return ScopeUserSettings.Instance.SeriesStyle.DisplayColor; }
            set { ScopeUserSettings.Instance.SeriesStyle.DisplayColor = value; }
        }

        /// <summary>
        /// Gets or sets the width of the channel line
        /// </summary>
        [ResourceDescription(typeof(ChannelOptions))]
        [ResourceCategory(typeof(Scope.Entities.Properties.Resources), DefaultResourceKeys.LineStyleCategoryText)]
        [ResourceDisplayName(typeof(ChannelOptions))]
        public float LineWidth
        {
            // Float width, unlike the integer axis line width.
            get { return ScopeUserSettings.Instance.SeriesStyle.LineWidth; }
            set { ScopeUserSettings.Instance.SeriesStyle.LineWidth = value; }
        }

        /// <summary>
        /// Gets or sets type of the channel graphic (Point, Line, Step)
        /// </summary>
        [ResourceDescription(typeof(ChannelOptions))]
        [ResourceCategory(typeof(Scope.Entities.Properties.Resources), DefaultResourceKeys.LineStyleCategoryText)]
        [ResourceDisplayName(typeof(ChannelOptions))]
        public SeriesTypes GraphType
        {
            get { return ScopeUserSettings.Instance.SeriesStyle.SeriesType; }
            set { ScopeUserSettings.Instance.SeriesStyle.SeriesType = value; }

        }

        /// <summary>
        /// Shows a value indicating whether the channel is filled with a color.
        /// </summary>
        [ResourceDescription(typeof(ChannelOptions))]
        [ResourceCategory(typeof(Scope.Entities.Properties.Resources), DefaultResourceKeys.LineStyleCategoryText)]
        [ResourceDisplayName(typeof(ChannelOptions))]
        [DefaultValue(GraphFillMode.None)]
        [TypeConverter(typeof(FillModeConverter))]
        public GraphFillMode FillMode
        {
            // The DefaultValue attribute only tells the property grid what counts as the default.
            // It does not set the stored value.
            get { return ScopeUserSettings.Instance.SeriesStyle.FillMode; }
            set { ScopeUserSettings.Instance.SeriesStyle.FillMode = value; }
        }

        /// <summary>
        /// Shows a value indicating whether the channel is filled with a color.
        /// </summary>
        [ResourceDescription(typeof(ChannelOptions))]
        [ResourceCategory(typeof(Scope.Entities.Properties.Resources), DefaultResourceKeys.LineStyleCategoryText)]
        [ResourceDisplayName(typeof(ChannelOptions))]
        [DefaultValue(GraphFillMode.FromHorizontalZero)]
        [TypeConverter(typeof(FillModeConverterUserSettingsYT))]
        public GraphFillMode FillModeBool
        {
            // This property has the same enum type as FillMode but a different store
            // (GeneralOptionsMember), converter and DefaultValue. Its converter shows the choices
            // for YT charts.
            get { return ScopeUserSettings.Instance.GeneralOptionsMember.FillModeBool; }
            set { ScopeUserSettings.Instance.GeneralOptionsMember.FillModeBool = value; }
        }

        /// <summary>
        /// Gets or sets the color of the channel filling
        /// </summary>
        [ResourceDescription(typeof(ChannelOptions))]
        [ResourceCategory(typeof(Scope.Entities.Properties.Resources), DefaultResourceKeys.LineStyleCategoryText)]
        [ResourceDisplayName(typeof(ChannelOptions))]
        public Color FillColor
        {
            // The fill color is stored even when the fill mode turns filling off.
            get { return ScopeUserSettings.Instance.SeriesStyle.FillColor; }
            set { ScopeUserSettings.Instance.SeriesStyle.FillColor = value; }
        }

        #endregion ' Line '
    }
}
