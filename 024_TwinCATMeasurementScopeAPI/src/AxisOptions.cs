/*
 * Exposes the axis display settings as a flat set of public properties, each of which reads and
 * writes one member of the settings object returned by ScopeUserSettings.Instance. The class keeps
 * no fields of its own. Every get and set walks from Instance down to AxisGroup,
 * AspectRatioScalingStyle, ValueAxis, TimeAxis, IndexAxis or AxisStyle at the moment of the call,
 * so every AxisOptions object reads and changes the same stored values. The resource attributes
 * supply the category, display name and description for each property, and TypeConverter
 * attributes attach converter classes to several enum-typed properties. No call order is required,
 * since each property stands alone.
 */
namespace TwinCAT.Measurement.Scope.API
{
    using System.ComponentModel;
    using System.Drawing;
    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Measurement.Scope.API.Converter;
    using TwinCAT.Measurement.Scope.Entities.UserSettings;
    using TwinCAT.Scope2.Communications;

    /// <summary>
    /// Class for the axis settings
    /// </summary>
    public class AxisOptions
    {
        /// <summary>
        /// The constructor is internal, so only code in this assembly can create an instance.
        /// Because the class holds no state, a second instance sees exactly the same settings as
        /// the first.
        /// </summary>
        internal AxisOptions()
        {
        }

        #region ' Common axis settings '

        /// <summary>
        /// Color of the canvas
        /// </summary>
        [ResourceDescription(typeof(AxisOptions))]
        [ResourceCategory(typeof(Scope.Entities.Properties.Resources), DefaultResourceKeys.AxisGroupProperty)]
        [ResourceDisplayName(typeof(AxisOptions))]
        public Color CanvasColor
        {
            // Read fresh on each access from AxisGroup.DisplayColor. Color is a struct, so the
            // caller gets a copy, and changing that copy does not alter the stored setting.
            get { return ScopeUserSettings.Instance.AxisGroup.DisplayColor; }
            // Writes straight into AxisGroup.DisplayColor with no check here. This is the group's
            // color and is separate from LineColor, which targets AxisStyle.DisplayColor.
            set { ScopeUserSettings.Instance.AxisGroup.DisplayColor = value; }
        }

        /// <summary>
        /// Comment of the canvas
        /// </summary>
        [ResourceDescription(typeof(AxisOptions))]
        [ResourceCategory(typeof(Scope.Entities.Properties.Resources), DefaultResourceKeys.AxisGroupProperty)]
        [ResourceDisplayName(typeof(AxisOptions))]
        public string Comment
        {
            // Both accessors go through AxisGroup, the same object that CanvasColor and ShowTitle
            // use, which is why these three properties share one category.
            get { return ScopeUserSettings.Instance.AxisGroup.Comment; }
            // A null or empty string is passed on as given, because this class does not filter or
            // trim the text.
            set { ScopeUserSettings.Instance.AxisGroup.Comment = value; }
        }

        /// <summary>
        /// Flag that shows whether the title of the canvas should be shown.
        /// </summary>
        [ResourceDescription(typeof(Scope.Entities.Properties.Resources), "AxisGroup.ShowTitle")]
        [ResourceCategory(typeof(Scope.Entities.Properties.Resources), DefaultResourceKeys.AxisGroupProperty)]
        [ResourceDisplayName(typeof(Scope.Entities.Properties.Resources), "AxisGroup.ShowTitle")]
        [TypeConverter(typeof(UseTitleFromAxisGroupConverter))]
        public UseTitleFrom ShowTitle
        {
            // UseTitleFromAxisGroupConverter formats this value for the component model. ShowName
            // below holds the same UseTitleFrom type but attaches UseTitleFromAxisConverter, so
            // the two may present their choices differently.
            get { return ScopeUserSettings.Instance.AxisGroup.ShowTitle; }
            // The setter stores the raw enum value. The converter affects only string conversion
            // through the component model, not what is written here.
            set { ScopeUserSettings.Instance.AxisGroup.ShowTitle = value; }
        }

        #endregion ' Common axis settings '

        #region ' XY-AXIS '

        /// <summary>
        /// Flag whether to keep the aspect ratio
        /// </summary>
        [ResourceCategory(typeof(Properties.Resource), DefaultResourceKeys.XYAxisConfigurationCategoryKey)]
        [ResourceDisplayName(typeof(Scope.Entities.Properties.Resources), "AxisOptions.Keepaspectratio")]
        public bool KeepAspectRatio
        {
            // Both XY properties take their category from Properties.Resource instead of
            // Scope.Entities.Properties.Resources. Both also live on AspectRatioScalingStyle
            // rather than on an axis object.
            get { return ScopeUserSettings.Instance.AspectRatioScalingStyle.KeepAspectRatio; }
            // Stored independently of ReferenceAxis, so setting one leaves the other unchanged.
            set { ScopeUserSettings.Instance.AspectRatioScalingStyle.KeepAspectRatio = value; }
        }

        /// <summary>
        /// The axis orientation of the XY-chart
        /// </summary>
        [ResourceCategory(typeof(Properties.Resource), DefaultResourceKeys.XYAxisConfigurationCategoryKey)]
        [ResourceDisplayName(typeof(AxisOptions))]
        [TypeConverter(typeof(ReferenceAxisConverter))]
        public AxisOrientation ReferenceAxis
        {
            // ReferenceAxisConverter shapes only how the AxisOrientation value is shown and parsed
            // as text. The getter returns the stored enum directly.
            get { return ScopeUserSettings.Instance.AspectRatioScalingStyle.ReferenceAxis; }
            // Writes the orientation to AspectRatioScalingStyle whatever the value of
            // KeepAspectRatio.
            set { ScopeUserSettings.Instance.AspectRatioScalingStyle.ReferenceAxis = value; }
        }

        #endregion ' XY-AXIS '

        #region ' Value-Axis '

        /// <summary>
        /// Full scale of the value-axis
        /// </summary>
        [ResourceCategory(typeof(Scope.Entities.Properties.Resources), DefaultResourceKeys.ValueAxisConfigurationCategoryKey)]
        [ResourceDisplayName(typeof(Scope.Entities.Properties.Resources), "AxisOptions.ScaleMode")]
        [TypeConverter(typeof(FullScaleModeConverter))]
        public ScaleModes ValueAxisScalingMode
        {
            // ValueAxisScalingMode and IndexAxisScalingMode share the ScaleModes enum but attach
            // different converters: FullScaleModeConverter here and BaseScaleModeConverter on the
            // index axis. The same enum can therefore be offered differently for each axis.
            get { return ScopeUserSettings.Instance.ValueAxis.ScalingMode; }
            // Stores the mode only. ValueAxisManualMin and ValueAxisManualMax remain separate
            // settings, and this class writes them whatever mode is chosen.
            set { ScopeUserSettings.Instance.ValueAxis.ScalingMode = value; }
        }

        /// <summary>
        /// Manual minimum value
        /// </summary>
        [ResourceCategory(typeof(Scope.Entities.Properties.Resources), DefaultResourceKeys.ValueAxisConfigurationCategoryKey)]
        [ResourceDisplayName(typeof(Scope.Entities.Properties.Resources), "AxisOptions.ManualMin")]
        [ResourceDescription(typeof(Scope.Entities.Properties.Resources), "AxisOptions.ManualMin")]
        public double ValueAxisManualMin
        {
            // Returns ValueAxis.ManualMin as stored, even when the current scaling mode may not
            // use it.
            get { return ScopeUserSettings.Instance.ValueAxis.ManualMin; }
            // Each bound is written alone and never compared with the other. Setting ManualMin to
            // 10 while ManualMax holds 5 is stored as given, so any ordering between the two is
            // left to the caller.
            set { ScopeUserSettings.Instance.ValueAxis.ManualMin = value; }
        }

        /// <summary>
        /// Manual maximum value
        /// </summary>
        [ResourceCategory(typeof(Scope.Entities.Properties.Resources), DefaultResourceKeys.ValueAxisConfigurationCategoryKey)]
        [ResourceDisplayName(typeof(Scope.Entities.Properties.Resources), "AxisOptions.ManualMax")]
        [ResourceDescription(typeof(Scope.Entities.Properties.Resources), "AxisOptions.ManualMax")]
        public double ValueAxisManualMax
        {
            // Mirrors ValueAxisManualMin and reads ValueAxis.ManualMax on each access.
            get { return ScopeUserSettings.Instance.ValueAxis.ManualMax; }
            // Independent of the minimum. For example, after setting the minimum to 0 and the
            // maximum to 100, the two getters return 0 and 100 regardless of which setter ran
            // first.
            set { ScopeUserSettings.Instance.ValueAxis.ManualMax = value; }
        }

        /// <summary>
        /// Switch between logarithmic and linear visualization of the axis.
        /// </summary>
        [ResourceCategory(typeof(Scope.Entities.Properties.Resources), DefaultResourceKeys.ValueAxisConfigurationCategoryKey)]
        [ResourceDisplayName(typeof(Scope.Entities.Properties.Resources), "AxisOptions.Logarithmic")]
        [ResourceDescription(typeof(Scope.Entities.Properties.Resources), "AxisOptions.Logarithmic")]
        public bool ValueAxisLogarithmic
        {
            // This flag sits on ValueAxis next to Inverted. They are separate booleans, and either
            // can be true without the other.
            get { return ScopeUserSettings.Instance.ValueAxis.Logarithmic; }
            // Stored as given, independent of the manual bounds and the scaling mode.
            set { ScopeUserSettings.Instance.ValueAxis.Logarithmic = value; }
        }

        /// <summary>
        /// <c>true</c> if the value-Axis is inverted
        /// </summary>
        [ResourceCategory(typeof(Scope.Entities.Properties.Resources), DefaultResourceKeys.ValueAxisConfigurationCategoryKey)]
        [ResourceDisplayName(typeof(Scope.Entities.Properties.Resources), "AxisOptions.Inverted")]
        [ResourceDescription(typeof(Scope.Entities.Properties.Resources), "AxisOptions.Inverted")]
        public bool ValueAxisInverted
        {
            // Reads ValueAxis.Inverted, which is a different field from TimeAxis.Inverted and
            // IndexAxis.Inverted.
            get { return ScopeUserSettings.Instance.ValueAxis.Inverted; }
            // Changes only the value axis. The time and index axes keep their own inversion flags.
            set { ScopeUserSettings.Instance.ValueAxis.Inverted = value; }
        }

        /// <summary>
        /// Color settings of valueAxis (user-defined or channel-standard)
        /// </summary>
        [ResourceCategory(typeof(Scope.Entities.Properties.Resources), DefaultResourceKeys.ValueAxisConfigurationCategoryKey)]
        [ResourceDisplayName(typeof(Scope.Entities.Properties.Resources), "AxisStyle.ColorMode")]
        [ResourceDescription(typeof(Scope.Entities.Properties.Resources), "AxisStyle.ColorMode")]
        [TypeConverter(typeof(ColorModeConverter))]
        public UseColorFrom ValueColorMode
        {
            // The color mode comes from ValueAxis.Style, a style object nested in the value axis,
            // not from the shared AxisStyle that LineColor uses.
            get { return ScopeUserSettings.Instance.ValueAxis.Style.ColorMode; }
            // TimeColorMode and IndexColorMode use the same ColorModeConverter, but each writes
            // its own axis Style, so the three modes are set separately.
            set { ScopeUserSettings.Instance.ValueAxis.Style.ColorMode = value; }
        }

        /// <summary>
        /// Flag whether the unit of the channel/function should be added to the axis legend
        /// </summary>
        [ResourceCategory(typeof(Scope.Entities.Properties.Resources), DefaultResourceKeys.ValueAxisConfigurationCategoryKey)]
        [ResourceDisplayName(typeof(Scope.Entities.Properties.Resources), "AxisStyle.ShowUnit")]
        [ResourceDescription(typeof(Scope.Entities.Properties.Resources), "AxisStyle.ShowUnit")]
        public UseUnitFrom ShowUnit
        {
            // ShowUnit is exposed only for the value axis in this class. It is read from
            // ValueAxis.Style, alongside ValueColorMode.
            get { return ScopeUserSettings.Instance.ValueAxis.Style.ShowUnit; }
            // Stores the UseUnitFrom value unchanged. No converter is attached, unlike
            // ValueColorMode.
            set { ScopeUserSettings.Instance.ValueAxis.Style.ShowUnit = value; }
        }

        #endregion ' Value-Axis '

        #region ' Time-Axis '

        /// <summary>
        /// Flag whether the Timeaxis is inverted
        /// </summary>
        [ResourceCategory(typeof(Scope.Entities.Properties.Resources), DefaultResourceKeys.TimeAxisConfigurationCategoryKey)]
        [ResourceDisplayName(typeof(Scope.Entities.Properties.Resources), DefaultResourceKeys.InvertedText)]
        [ResourceDescription(typeof(Scope.Entities.Properties.Resources), DefaultResourceKeys.InvertedText)]
        public bool TimeAxisInverted
        {
            // The time axis exposes an inversion flag here but, unlike the value and index axes,
            // no scaling mode or manual bounds.
            get { return ScopeUserSettings.Instance.TimeAxis.Inverted; }
            // Writes TimeAxis.Inverted only, leaving ValueAxisInverted and IndexAxisInverted as
            // they were.
            set { ScopeUserSettings.Instance.TimeAxis.Inverted = value; }
        }

        /// <summary>
        /// Color settings of timeAxis (user-defined or channel-standard)
        /// </summary>
        [ResourceCategory(typeof(Scope.Entities.Properties.Resources), DefaultResourceKeys.TimeAxisConfigurationCategoryKey)]
        [ResourceDisplayName(typeof(Scope.Entities.Properties.Resources), "AxisStyle.ColorMode")]
        [ResourceDescription(typeof(Scope.Entities.Properties.Resources), "AxisStyle.ColorMode")]
        [TypeConverter(typeof(ColorModeConverter))]
        public UseColorFrom TimeColorMode
        {
            // Read from TimeAxis.Style, which is separate from the Style objects behind
            // ValueColorMode and IndexColorMode.
            get { return ScopeUserSettings.Instance.TimeAxis.Style.ColorMode; }
            // Changing the time axis color mode does not affect the other two axes.
            set { ScopeUserSettings.Instance.TimeAxis.Style.ColorMode = value; }
        }

        /// <summary>
        /// Sets the showing of absolute times in the time strip.
        /// </summary>
        [ResourceDescription(typeof(Scope.Entities.Properties.Resources), "TimeAxis.ShowAbsoluteTimes")]
        [ResourceCategory(typeof(Scope.Entities.Properties.Resources), DefaultResourceKeys.TimeAxisConfigurationCategoryKey)]
        [ResourceDisplayName(typeof(Scope.Entities.Properties.Resources), "TimeAxis.ShowAbsoluteTimes")]
        public TimesAbsoluteTypes ShowAbsoluteTimes
        {
            // Returns the stored TimesAbsoluteTypes value. No converter attribute is placed on
            // this property.
            get { return ScopeUserSettings.Instance.TimeAxis.ShowAbsoluteTimes; }
            // Stored independently of AbsoluteTimesFormat, so changing one leaves the other as it
            // was.
            set { ScopeUserSettings.Instance.TimeAxis.ShowAbsoluteTimes = value; }
        }

        /// <summary>
        /// Gets or sets the format of the absolute times.
        /// </summary>
        [ResourceDescription(typeof(Scope.Entities.Properties.Resources), "TimeAxis.AbsoluteTimesFormat")]
        [ResourceCategory(typeof(Scope.Entities.Properties.Resources), DefaultResourceKeys.TimeAxisConfigurationCategoryKey)]
        [ResourceDisplayName(typeof(Scope.Entities.Properties.Resources), "TimeAxis.AbsoluteTimesFormat")]
        public string AbsoluteTimesFormat
        {
            // Returns the stored string, which may be null or empty. Nothing here parses or checks
            // it.
            get { return ScopeUserSettings.Instance.TimeAxis.AbsoluteTimesFormat; }
            // The string is written unchanged, because this class does not validate it as a format
            // pattern.
            set { ScopeUserSettings.Instance.TimeAxis.AbsoluteTimesFormat = value; }
        }

        #endregion ' Time-Axis '

        #region ' Index-Axis '

        /// <summary>
        /// Display of the value axes on the complete scale
        /// </summary>
        [ResourceCategory(typeof(Scope.Entities.Properties.Resources), DefaultResourceKeys.IndexAxisConfigurationCategoryKey)]
        [ResourceDisplayName(typeof(Scope.Entities.Properties.Resources), "AxisOptions.ScaleMode")]
        [TypeConverter(typeof(BaseScaleModeConverter))]
        public ScaleModes IndexAxisScalingMode
        {
            // The index axis uses BaseScaleModeConverter, while ValueAxisScalingMode uses
            // FullScaleModeConverter for the same ScaleModes type.
            get { return ScopeUserSettings.Instance.IndexAxis.ScalingMode; }
            // Writes IndexAxis.ScalingMode only. The value axis mode is untouched.
            set { ScopeUserSettings.Instance.IndexAxis.ScalingMode = value; }
        }

        /// <summary>
        /// Manual min value entered
        /// </summary>
        [ResourceCategory(typeof(Scope.Entities.Properties.Resources), DefaultResourceKeys.IndexAxisConfigurationCategoryKey)]
        [ResourceDisplayName(typeof(Scope.Entities.Properties.Resources), "AxisOptions.ManualMin")]
        [ResourceDescription(typeof(Scope.Entities.Properties.Resources), "AxisOptions.ManualMin")]
        public double IndexAxisManualMin
        {
            // Read from IndexAxis.ManualMin, which is separate from the value axis bounds of the
            // same name.
            get { return ScopeUserSettings.Instance.IndexAxis.ManualMin; }
            // Stored without comparing it with IndexAxisManualMax, so the caller keeps the pair
            // ordered.
            set { ScopeUserSettings.Instance.IndexAxis.ManualMin = value; }
        }

        /// <summary>
        /// Manual max value entered
        /// </summary>
        [ResourceCategory(typeof(Scope.Entities.Properties.Resources), DefaultResourceKeys.IndexAxisConfigurationCategoryKey)]
        [ResourceDisplayName(typeof(Scope.Entities.Properties.Resources), "AxisOptions.ManualMax")]
        [ResourceDescription(typeof(Scope.Entities.Properties.Resources), "AxisOptions.ManualMax")]
        public double IndexAxisManualMax
        {
            // Mirrors IndexAxisManualMin and reads IndexAxis.ManualMax on each access.
            get { return ScopeUserSettings.Instance.IndexAxis.ManualMax; }
            // Written alone. The minimum is neither read nor adjusted here.
            set { ScopeUserSettings.Instance.IndexAxis.ManualMax = value; }
        }

        /// <summary>
        /// <c>true</c> if the Index-Axis is inverted
        /// </summary>
        [ResourceCategory(typeof(Scope.Entities.Properties.Resources), DefaultResourceKeys.IndexAxisConfigurationCategoryKey)]
        [ResourceDisplayName(typeof(Scope.Entities.Properties.Resources), "AxisOptions.Inverted")]
        [ResourceDescription(typeof(Scope.Entities.Properties.Resources), "AxisOptions.Inverted")]
        public bool IndexAxisInverted
        {
            // Reads IndexAxis.Inverted, one of three independent inversion flags in this class.
            get { return ScopeUserSettings.Instance.IndexAxis.Inverted; }
            // Changes only the index axis. The value and time axes keep their own flags.
            set { ScopeUserSettings.Instance.IndexAxis.Inverted = value; }
        }

        /// <summary>
        /// Color settings of IndexAxis (user-defined or channel-standard)
        /// </summary>
        [ResourceCategory(typeof(Scope.Entities.Properties.Resources), DefaultResourceKeys.IndexAxisConfigurationCategoryKey)]
        [ResourceDisplayName(typeof(Scope.Entities.Properties.Resources), "AxisStyle.ColorMode")]
        [ResourceDescription(typeof(Scope.Entities.Properties.Resources), "AxisStyle.ColorMode")]
        [TypeConverter(typeof(ColorModeConverter))]
        public UseColorFrom IndexColorMode
        {
            // Read from IndexAxis.Style, which is separate from the value and time axis styles.
            get { return ScopeUserSettings.Instance.IndexAxis.Style.ColorMode; }
            // Shares ColorModeConverter with the other color modes but writes only the index axis
            // style.
            set { ScopeUserSettings.Instance.IndexAxis.Style.ColorMode = value; }
        }

        #endregion ' Index-Axis '

        #region ' Style-Axis '

        /// <summary>
        /// Number of decimal positions shown
        /// </summary>
        [ResourceDescription(typeof(AxisOptions))]
        [ResourceCategory(typeof(Scope.Entities.Properties.Resources), DefaultResourceKeys.StyleAxisConfigurationCategoryKey)]
        [ResourceDisplayName(typeof(AxisOptions))]
        public int Precision
        {
            // Precision and every style and grid property below read the single AxisStyle object.
            // Nothing in this class ties them to the value, time or index axis, so one setting
            // covers whatever AxisStyle serves.
            get { return ScopeUserSettings.Instance.AxisStyle.Precision; }
            // The int is stored with no range check here, so a negative or very large count
            // reaches AxisStyle unchanged.
            set { ScopeUserSettings.Instance.AxisStyle.Precision = value; }
        }

        /// <summary>
        /// Flag whether to use the scientific notation
        /// </summary>
        [ResourceDescription(typeof(Scope.Entities.Properties.Resources), "AxisStyle.UseScientificNotation")]
        [ResourceCategory(typeof(Scope.Entities.Properties.Resources), DefaultResourceKeys.StyleAxisConfigurationCategoryKey)]
        [ResourceDisplayName(typeof(Scope.Entities.Properties.Resources), "AxisStyle.UseScientificNotation")]
        public bool UseScientificNotation
        {
            // Read from AxisStyle.UseScientificNotation and kept separately from Precision.
            get { return ScopeUserSettings.Instance.AxisStyle.UseScientificNotation; }
            // Setting this flag does not change Precision, so both values stay stored together.
            set { ScopeUserSettings.Instance.AxisStyle.UseScientificNotation = value; }
        }

        /// <summary>
        /// Sets the visibility of the Axis.
        /// </summary>
        [ResourceDescription(typeof(Scope.Entities.Properties.Resources), "AxisOptions.Visibility")]
        [ResourceCategory(typeof(Scope.Entities.Properties.Resources), DefaultResourceKeys.StyleAxisConfigurationCategoryKey)]
        [ResourceDisplayName(typeof(Scope.Entities.Properties.Resources), "AxisOptions.Visibility")]
        public bool Visible
        {
            // Reads AxisStyle.Visible, a single flag that is not split per axis kind in this
            // class.
            get { return ScopeUserSettings.Instance.AxisStyle.Visible; }
            // Stored as given. The grid and line settings keep their values whether the flag is
            // true or false.
            set { ScopeUserSettings.Instance.AxisStyle.Visible = value; }
        }

        /// <summary>
        /// Sets the width of the axis line.
        /// </summary>
        [ResourceDescription(typeof(AxisOptions))]
        [ResourceCategory(typeof(Scope.Entities.Properties.Resources), DefaultResourceKeys.StyleAxisConfigurationCategoryKey)]
        [ResourceDisplayName(typeof(AxisOptions))]
        public int LineWidth
        {
            // An int width read from AxisStyle.LineWidth. ChannelOptions.LineWidth, by contrast,
            // is a float.
            get { return ScopeUserSettings.Instance.AxisStyle.LineWidth; }
            // Zero or negative widths are written through unchanged by this class.
            set { ScopeUserSettings.Instance.AxisStyle.LineWidth = value; }
        }

        /// <summary>
        /// Sets the color of the axis line.
        /// </summary>
        [ResourceDescription(typeof(Scope.Entities.Properties.Resources), "AxisOptions.Color")]
        [ResourceCategory(typeof(Scope.Entities.Properties.Resources), DefaultResourceKeys.StyleAxisConfigurationCategoryKey)]
        [ResourceDisplayName(typeof(Scope.Entities.Properties.Resources), "AxisOptions.Color")]
        public Color LineColor
        {
            // Reads AxisStyle.DisplayColor, the same member name that CanvasColor reads on
            // AxisGroup. The two objects are distinct, so the colors differ.
            get { return ScopeUserSettings.Instance.AxisStyle.DisplayColor; }
            // Writes only the axis line color. GridColor is stored separately on AxisStyle.
            set { ScopeUserSettings.Instance.AxisStyle.DisplayColor = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating how and whether to show the axis title
        /// </summary>
        [ResourceDescription(typeof(AxisOptions))]
        [ResourceCategory(typeof(Scope.Entities.Properties.Resources), DefaultResourceKeys.StyleAxisConfigurationCategoryKey)]
        [ResourceDisplayName(typeof(AxisOptions))]
        [TypeConverter(typeof(UseTitleFromAxisConverter))]
        public UseTitleFrom ShowName
        {
            // Read from AxisStyle.ShowName and formatted by UseTitleFromAxisConverter, not by the
            // converter attached to ShowTitle.
            get { return ScopeUserSettings.Instance.AxisStyle.ShowName; }
            // Stores the enum value as given. The AxisGroup title setting is untouched.
            set { ScopeUserSettings.Instance.AxisStyle.ShowName = value; }
        }
        #endregion ' Style-Axis '

        #region ' Grid-Axis '

        /// <summary>
        /// Use grid setting
        /// </summary>
        [ResourceDescription(typeof(AxisOptions))]
        [ResourceCategory(typeof(Scope.Entities.Properties.Resources), DefaultResourceKeys.GridAxisConfigurationCategoryKey)]
        [ResourceDisplayName(typeof(AxisOptions))]
        public bool UseGrid
        {
            // UseGrid maps to AxisStyle.Grid and UseSubGrid maps to AxisStyle.SubGrid, so the
            // names differ between this API and the stored settings.
            get { return ScopeUserSettings.Instance.AxisStyle.Grid; }
            // Turning the grid off does not reset GridDivisions, GridColor or GridLineWidth, which
            // keep their stored values.
            set { ScopeUserSettings.Instance.AxisStyle.Grid = value; }
        }

        /// <summary>
        /// Use sub grid setting
        /// </summary>
        [ResourceDescription(typeof(AxisOptions))]
        [ResourceCategory(typeof(Scope.Entities.Properties.Resources), DefaultResourceKeys.GridAxisConfigurationCategoryKey)]
        [ResourceDisplayName(typeof(AxisOptions))]
        public bool UseSubGrid
        {
            // Read independently of UseGrid, so this can report true while UseGrid is false.
            get { return ScopeUserSettings.Instance.AxisStyle.SubGrid; }
            // Written without reference to UseGrid or SubGridDivisions.
            set { ScopeUserSettings.Instance.AxisStyle.SubGrid = value; }
        }

        /// <summary>
        /// Amount of grid divisions
        /// </summary>
        [ResourceDescription(typeof(Scope.Entities.Properties.Resources), "AxisOptions.Grid-Divisions")]
        [ResourceCategory(typeof(Scope.Entities.Properties.Resources), DefaultResourceKeys.GridAxisConfigurationCategoryKey)]
        [ResourceDisplayName(typeof(Scope.Entities.Properties.Resources), "AxisOptions.Grid-Divisions")]
        public int GridDivisions
        {
            // Division count read from AxisStyle.GridDivisions.
            get { return ScopeUserSettings.Instance.AxisStyle.GridDivisions; }
            // There is no check for zero or negative counts here, so 0 is stored as given.
            set { ScopeUserSettings.Instance.AxisStyle.GridDivisions = value; }
        }

        /// <summary>
        /// Amount of sub grid divisions
        /// </summary>
        [ResourceDescription(typeof(Scope.Entities.Properties.Resources), "AxisOptions.SubGrid-Divisions")]
        [ResourceCategory(typeof(Scope.Entities.Properties.Resources), DefaultResourceKeys.GridAxisConfigurationCategoryKey)]
        [ResourceDisplayName(typeof(Scope.Entities.Properties.Resources), "AxisOptions.SubGrid-Divisions")]
        public int SubGridDivisions
        {
            // Read from AxisStyle.SubGridDivisions, separately from GridDivisions.
            get { return ScopeUserSettings.Instance.AxisStyle.SubGridDivisions; }
            // Stored unchanged and not related to GridDivisions by this class.
            set { ScopeUserSettings.Instance.AxisStyle.SubGridDivisions = value; }
        }

        /// <summary>
        /// Grid color
        /// </summary>
        [ResourceDescription(typeof(AxisOptions))]
        [ResourceCategory(typeof(Scope.Entities.Properties.Resources), DefaultResourceKeys.GridAxisConfigurationCategoryKey)]
        [ResourceDisplayName(typeof(AxisOptions))]
        public Color GridColor
        {
            // Returns a copy of the Color struct stored in AxisStyle.GridColor.
            get { return ScopeUserSettings.Instance.AxisStyle.GridColor; }
            // Writes only the grid color. LineColor keeps its own value.
            set { ScopeUserSettings.Instance.AxisStyle.GridColor = value; }
        }

        /// <summary>
        /// Gridline width
        /// </summary>
        [ResourceDescription(typeof(AxisOptions))]
        [ResourceCategory(typeof(Scope.Entities.Properties.Resources), DefaultResourceKeys.GridAxisConfigurationCategoryKey)]
        [ResourceDisplayName(typeof(AxisOptions))]
        public int GridLineWidth
        {
            // An int width, like LineWidth, read from AxisStyle.GridLineWidth.
            get { return ScopeUserSettings.Instance.AxisStyle.GridLineWidth; }
            // Stored as given. The axis line width is a separate setting.
            set { ScopeUserSettings.Instance.AxisStyle.GridLineWidth = value; }
        }

        #endregion ' Grid-Axis '
    }
}
