using System;
using TwinCAT.Measurement.Scope.API.Properties;
using TwinCAT.Scope2.Communications;
using TwinCAT.Measurement.ProjectBase;

namespace TwinCAT.Measurement.Scope.API.Model
{
    /// <summary>
    /// X-Axis of the charts which will be in the first intialisation 
    /// </summary>
    public class IndexAxis : MinMaxRangeAxis
    {

        /// <summary>
        /// Initalise the Index-Axis with predefined values
        /// </summary>
        public IndexAxis()
        {
            ((IEnvironmentSettings)this).VSHierarchySettings = HierarchyVisibility.ShowChildsOnly;

            // The X orientation is set before the user settings are copied, so a copied axis can
            // replace it.
            Orientation = AxisOrientation.X;
            Name = Resource.IndexAxis_IndexAxis_Index_Axis;
            Title = Resource.IndexAxis_IndexAxis_Index_Axis;
            ScalingMode = ScaleModes.MinMax;

            ManualMin = 0;
            ManualMax = 10;

            // User settings are applied after the built-in defaults, so they override Manual mode
            // and the 0..10 range.
            if (ScopeProjectBase.UseUserSettings)
            {
                this._SetCopy(ScopeUserSettings.Instance.IndexAxis);
            }

            // This is set after the copy, so the file flag and path never come from the user
            // settings.
            IsFileBased = false;
            FilePath = string.Empty;

            // This reset must come last. Setting ManualMin/ManualMax above and the copy both raise
            // OnManualMinChanged/OnManualMaxChanged, which set the flag. Without the reset, the
            // first switch to ManualMinMax would keep 0..10 instead of taking the display range.
            ManualMinMaxChanged = false;
        }

        /// <summary>
        /// Copy Constructor
        /// </summary>
        /// <param name="Axis"></param>
        public IndexAxis(IndexAxis Axis)
            : base(Axis)
        {

        }

        /// <summary>
        /// Function, for preventing the Index Axis to scale to
        /// Zero or Fitted min max -- not supported
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        protected internal override bool OnScalingModeValidating(ScaleModes value)
        {
            // Zero and FittedMinMax are refused before base runs, so base never captures a display
            // range for them.
            if (value == ScaleModes.ZeroAutoGrowOnly ||
                value == ScaleModes.MinMax)
                return false;

            return base.OnScalingModeValidating(value);
        }

        /// <summary>
        /// Returns the Index Axis 
        /// </summary>
        /// <returns></returns>
        public override Axis GetUserSettingsAxisInstance()
        {
            return ScopeUserSettings.Instance.IndexAxis;
        }

        /// <summary>
        /// Allow show unit does make no sence to our Axis and should not be shown in the menu
        /// </summary>
        /// <param name="axisStyle"></param>
        protected override void OnAxisStyleAdded(AxisStyle axisStyle)
        {
            base.OnAxisStyleAdded(axisStyle);

            // This is set after base, so base cannot switch it back on.
            axisStyle.AllowShowUnit = false;
        }
    }
}
