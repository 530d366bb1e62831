using System;
using TwinCAT.Measurement.Scope.API.Properties;
using TwinCAT.Scope2.Communications;
using System.ComponentModel;
using System.Drawing.Design;
using TwinCAT.Measurement.ProjectBase;

namespace TwinCAT.Measurement.Scope.API.Model
{
    /// <summary>
    /// X-Axis of the charts which will be in the first intialisation 
    /// </summary>
    public class TimeAxis : Axis
    {
        #region Variables

        /// <summary>
        /// Choose if the x-Axis should show relative or absolute time data.
        /// </summary>
        TimesAbsoluteTypes _ShowAbsoluteTimes;

        /// <summary>
        /// Format for the axis if <see cref="ShowAbsoluteTimes"/>
        /// is 'Custom'.
        /// </summary>
        string _AbsoluteTimesFormat;
        
        #endregion

        #region Constructor
        
        /// <summary>
        /// Initalise the Time-Axis with predefined values
        /// </summary>
        public TimeAxis ()
            : base ()
        {
            ((IEnvironmentSettings)this).VSHierarchySettings = HierarchyVisibility.ShowChildsOnly;

            // The mode is set before Name, Title and Orientation are set.
            ScalingMode = ScaleModes.MinMax;

            Name = Resource.TimeAxis_TimeAxis_Time_Axis;
            Title = Resource.TimeAxis_TimeAxis_Time_Axis;
            Orientation = AxisOrientation.X;

            ScalingMode = ScaleModes.MinMax;
            ShowAbsoluteTimes = TimesAbsoluteTypes.None;
            // This is a .NET custom time format: 24-hour hours, minutes, seconds and milliseconds,
            // e.g. 13:05:09.042.
            AbsoluteTimesFormat = @"HH:mm:ss.fff";

            if (ScopeProjectBase.UseUserSettings)
            {
                // Via the _SetCopy override, the copy also brings in the format and the
                // absolute-time mode.
                this._SetCopy( ScopeUserSettings.Instance.TimeAxis );
            }

            // These are set after the copy, so the file flag and path never come from the user
            // settings.
            IsFileBased = false;
            FilePath = string.Empty;

            // default range
            ManualMin = 0;
            // The range is assigned after the user settings are copied, so these values are
            // applied last, subject to validation.
            ManualMax = 100000000;
        }

        /// <summary>
        /// Copy Constructor
        /// </summary>
        /// <param name="Axis"></param>
        public TimeAxis(TimeAxis Axis)
            : base(Axis)
        {

        }
        #endregion

        /// <summary>
        /// choose if axis should show relative or absolute time data. 
        /// In case UI shows times based on 'OxT', the t-axis fresets the
        /// OxT values and shows absolute times.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [Visible(true)]
        [ResourceDisplayName("TimeAxis.ShowAbsoluteTimes", null)]
        [ResourceDescription("TimeAxis.ShowAbsoluteTimes", null)]
        [ResourceCategory("Time-Axis-Shared", null)]
        public TimesAbsoluteTypes ShowAbsoluteTimes
        {
            set
            {
                if (_ShowAbsoluteTimes != value &&
                    OnShowAbsoluteTimesValidating(value))
                {
                    // The axis Namespace is used directly. Unlike the MinMaxRangeAxis properties,
                    // the command is always appended, whatever the autoscale state.
                    MeasurementCommand cmd = new MeasurementCommand(
                        String.Format(@"{0}.ShowAbsoluteTimes <{1}->{2}>", 
                        Title, value, _ShowAbsoluteTimes), Namespace);
                    cmd.PreValue = _ShowAbsoluteTimes;
                    cmd.SetValue = value;
                    // Undo and redo bypass validation and append nothing, but still raise the
                    // notifications.
                    cmd.UndoAction = delegate(object preVal)
                    {
                        OnBeforeShowAbsoluteTimesChanged();
                        _ShowAbsoluteTimes = (TimesAbsoluteTypes)preVal;
                        OnShowAbsoluteTimesChanged();
                    };
                    cmd.RedoAction = delegate(object setVal)
                    {
                        OnBeforeShowAbsoluteTimesChanged();
                        _ShowAbsoluteTimes = (TimesAbsoluteTypes)setVal;
                        OnShowAbsoluteTimesChanged();
                    };

                    OnBeforeShowAbsoluteTimesChanged();
                    _ShowAbsoluteTimes = value;
                    OnShowAbsoluteTimesChanged();

                    UndoRedoManager.Instance.Append(cmd);
                }
            }
            get { return _ShowAbsoluteTimes; }
        }

        /// <summary>
        /// Validate the setting <see cref="ShowAbsoluteTimes"/>
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        protected internal virtual bool OnShowAbsoluteTimesValidating(TimesAbsoluteTypes value)
        {
            return this.RaiseValidationEvent(ShowAbsoluteTimesValidating, value);
        }

        /// <summary>
        /// Absolute times setting change validate event
        /// </summary>
        public event EventHandler<ValidatingEventArgs>
           ShowAbsoluteTimesValidating;

        protected internal virtual void OnBeforeShowAbsoluteTimesChanged()
        {
            this.RaisePropertyChanging( "ShowAbsoluteTimes" );
        }
        /// <summary>
        /// Absolute times setting changed event
        /// </summary>
        public event System.EventHandler ShowAbsoluteTimesChanged;
        protected internal virtual void OnShowAbsoluteTimesChanged()
        {
            this.RaisePropertyChanged( "ShowAbsoluteTimes",
                ShowAbsoluteTimesChanged, true );

            // The grid must refresh because AbsoluteTimesFormat is browsable only when this is
            // Custom.
            RaiseRefreshPropertyGrid();
        }
        
        /// <summary>
        /// format for the axis if 'ShowAbsoluteTimes'
        /// is 'Custom'.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [ResourceDisplayName("TimeAxis.AbsoluteTimesFormat", null)]
        [ResourceDescription("TimeAxis.AbsoluteTimesFormat", null)]
        [ResourceCategory("Time-Axis-Shared", null)]
        [Visible(false)]
        public string AbsoluteTimesFormat
        {
            set
            {
                // Equal strings are ignored. A handler can veto, including a null or empty format.
                if (_AbsoluteTimesFormat != value &&
                    OnAbsoluteTimesFormatValidating(value))
                {
                    MeasurementCommand cmd = new MeasurementCommand(
                        String.Format(@"{0}.AbsoluteTimesFormat <{1}->{2}>",
                        Title, value, _AbsoluteTimesFormat), Namespace);
                    cmd.PreValue = _AbsoluteTimesFormat;
                    cmd.SetValue = value;
                    cmd.UndoAction = delegate(object preVal)
                    {
                        OnBeforeAbsoluteTimesFormatChanged();
                        _AbsoluteTimesFormat = (string)preVal;
                        OnAbsoluteTimesFormatChanged();
                    };
                    cmd.RedoAction = delegate(object setVal)
                    {
                        OnBeforeAbsoluteTimesFormatChanged();
                        _AbsoluteTimesFormat = (string)setVal;
                        OnAbsoluteTimesFormatChanged();
                    };

                    OnBeforeAbsoluteTimesFormatChanged();
                    _AbsoluteTimesFormat = value;
                    OnAbsoluteTimesFormatChanged();

                    UndoRedoManager.Instance.Append(cmd);
                }
            }
            get { return _AbsoluteTimesFormat; }
        }
        /// <summary>
        /// Validate the setting <see cref="AbsoluteTimesFormat"/>
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        protected internal virtual bool OnAbsoluteTimesFormatValidating(string value)
        {
            return this.RaiseValidationEvent(AbsoluteTimesFormatValidating, value);
        }
        /// <summary>
        /// Absolute times format change validate event
        /// </summary>
        public event EventHandler<ValidatingEventArgs>
           AbsoluteTimesFormatValidating;
        protected internal virtual void OnBeforeAbsoluteTimesFormatChanged()
        {
            this.RaisePropertyChanging("AbsoluteTimesFormat");
        }
        /// <summary>
        /// Absolute times format changed event
        /// </summary>
        public event System.EventHandler AbsoluteTimesFormatChanged;
        protected internal virtual void OnAbsoluteTimesFormatChanged()
        {
            this.RaisePropertyChanged("AbsoluteTimesFormat",
                AbsoluteTimesFormatChanged, true);
        }

        /// <summary>
        /// Negative minimum values are not allowed
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        protected internal override bool OnManualMinValidating(double value)
        {
            // Zero is allowed. Negative values are refused before base validation runs.
            if (value < 0)
                return false;

            return base.OnManualMinValidating(value);
        }

        /// <summary>
        /// Negative maximum values are not allowed
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        protected internal override bool OnManualMaxValidating(double value)
        {
            // Zero is allowed. Negative values are refused before base validation runs.
            if (value < 0)
                           return false;

            return base.OnManualMaxValidating(value);

        }

        #region Update Property Attributes
        public override void UpdatePropertyAttributes()
        {
            base.UpdatePropertyAttributes();

            // Category
            this.SetCategory("Time-Axis-Shared", new string[] {"Inverted", "Title"});

            // Browsable
            this.SetBrowsable(false, new string[] 
            { "ScalingMode", "ManualMax", "ManualMin", "Logarithmic"});
            // The format is shown only for Custom. It is recomputed each time attributes are
            // updated.
            this.SetBrowsable( ShowAbsoluteTimes == TimesAbsoluteTypes.Custom, new string[] {"AbsoluteTimesFormat"});


            // DisplayName
            this.SetDisplayName("TimeAxis.ShowAbsoluteTimes[$SUFFIX$] (t)", "ShowAbsoluteTimes", null);
            this.SetDisplayName("TimeAxis.AbsoluteTimesFormat[$SUFFIX$] (t)", "AbsoluteTimesFormat", null);

        }

        /// <summary>
        /// Set the 't' suffix when creating style objects
        /// </summary>
        protected override void SetDisplayNames()
        {
            // The suffix matches the " (t)" used in the display names above.
            this.SetDisplayNames (" (t)");
        }
        #endregion

        #region Style

        protected override void SetStyleOrientation(AxisStyle style)
        {
            style.Orientation       = "Time";
            style.OrientationIndex  = "t";
            style.CanUseScientificNotation = false;
        }

        
        #endregion
        
        #region Interface Implementation

        /// <summary>
        /// Must be <see cref="ScaleModes.MinMax"/>
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        protected internal override bool OnScalingModeValidating(ScaleModes value)
        {
            // Only ManualMinMax is accepted, and base is not asked. This makes it the only mode
            // the axis can hold.
            return (value == ScaleModes.MinMax);
        }

        protected internal override bool  OnLogarithmicValidating(bool value)
        {
            // Only false passes, so logarithmic scaling can never be switched on.
            return !value;
        }

        /// <summary>
        /// Returns the Time Axis 
        /// </summary>
        /// <returns></returns>
        public override Axis GetUserSettingsAxisInstance()
        {
            return ScopeUserSettings.Instance.TimeAxis;
        }

        protected override void _SetCopy(MeasurementMemberBase org)
        {
            // Base fields are copied first, then the time-specific fields.
            base._SetCopy (org);
            
            TimeAxis tOrg = org as TimeAxis;
            if (tOrg != null)
            {
                // The fields are written directly, so copying raises no validation, no events and
                // no undo commands.
                this._AbsoluteTimesFormat = tOrg.AbsoluteTimesFormat;
                this._ShowAbsoluteTimes = tOrg.ShowAbsoluteTimes;
            }
        }

        /// <summary>
        /// Allow show unit does make no sence to our Axis and should not be shown in the menu
        /// </summary>
        /// <param name="axisStyle"></param>
        protected override void OnAxisStyleAdded(AxisStyle axisStyle)
        {
            base.OnAxisStyleAdded(axisStyle);

            axisStyle.AllowShowUnit     = false;
            // This places the style's properties in the shared category key.
            axisStyle.ExtendCatKey      = "Shared";
        }
        #endregion
    }
}
