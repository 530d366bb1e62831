using TwinCAT.Scope2.Communications;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.Properties;
using TwinCAT.Measurement.Scope.API.Converter;
using TwinCAT.Measurement.Scope.API;
using System.ComponentModel;
using System.Xml.Serialization;

namespace TwinCAT.Measurement.Scope.API.Model
{
    /// <summary>
    /// Y-Axis of the charts which will be in the first intialisation 
    /// </summary>
    public class ValueAxis : MinMaxRangeAxis
    {
        #region Variables
        /// <summary>
        /// Scaling is to be zero based by client
        /// This excludes <see cref="ScaleModes.AutoGrowNShrink"/> 
        /// and <see cref="ScaleModes.MinMax"/> from <see cref="ScalingMode"/>.
        /// 
        /// When <see cref="ScaleModes.AutoGrowNShrink"/> is set,
        /// it is changed to <see cref="ScaleModes.ZeroAutoGrowOnly"/>
        /// </summary>
        bool _UseZerobasedScalingOnly;

        #endregion

        #region Constructor

        /// <summary>
        /// Initalise the Value-Axis/Y-Axis with predefined values
        /// </summary>
        public ValueAxis()
            : base()
        {
            ((IEnvironmentSettings)this).VSHierarchySettings = HierarchyVisibility.ShowChildsOnly;
            Orientation = AxisOrientation.Y;
           
            Name = Resource.ValueAxis_ValueAxis_Value_Axis;
            Title = Resource.ValueAxis_ValueAxis_Value_Axis;

            if (ScopeProjectBase.UseUserSettings)
            {
                // User settings override the defaults set above.
                this._SetCopy(ScopeUserSettings.Instance.ValueAxis);
            }

            // These are set after the copy, so the file flag and path never come from the user
            // settings.
            IsFileBased = false;
            FilePath = string.Empty;

            // The flag is reset last because the copy may have marked the manual range as changed.
            // Without the reset, the display range would not be captured on the first switch to
            // ManualMinMax.
            ManualMinMaxChanged = false;
        }

        public ValueAxis(AxisOrientation Orientation)
            : this()
        {
            // This runs after this(), so it overrides both the default Y and any orientation from
            // the user settings.
            this.Orientation = Orientation;
        }
        /// <summary>
        /// Copy Constructor
        /// </summary>
        /// <param name="org"></param>
        public ValueAxis(ValueAxis org)
            : base(org)
        {

        }
        #endregion

        /// <summary>
        /// Scaling is to be zero based by client
        /// This excludes <see cref="ScaleModes.AutoGrowNShrink"/> 
        /// and <see cref="ScaleModes.MinMax"/> from <see cref="ScalingMode"/>.
        /// 
        /// When <see cref="ScaleModes.AutoGrowNShrink"/> is set,
        /// it is changed to <see cref="ScaleModes.ZeroAutoGrowOnly"/>
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        internal bool UseZerobasedScalingOnly
        {
            set 
            {
                // Assigning the same value does not rerun the mode adjustment.
                if( value != _UseZerobasedScalingOnly )
                {
                    _UseZerobasedScalingOnly = value;
                    OnUseZerobasedScalingOnlyChanged();
                }
            }
            get { return _UseZerobasedScalingOnly; }
        }

        protected virtual void OnUseZerobasedScalingOnlyChanged()
        {
            if (UseZerobasedScalingOnly)
            {
                if (ScalingMode == ScaleModes.AutoGrowNShrink)
                {
                    // This assignment runs through OnScalingModeValidating, which now accepts
                    // Zero.
                    ScalingMode = ScaleModes.ZeroAutoGrowOnly;
                }
                else if (ScalingMode == ScaleModes.MinMax)
                {
                    ScalingMode = ScaleModes.ZeroAutoGrowOnly;
                }
            }
        }

        #region Update Property Attributes
        public override void UpdatePropertyAttributes()
        {
            base.UpdatePropertyAttributes();

            // The converter limits the grid's choices to the modes that validation accepts.
            if (UseZerobasedScalingOnly)
            {
                // only zero based values
                this.SetConverter(typeof(ZeroScaleModeConverter), 
                    new string[] { "ScalingMode"});
            }
            else
            {
                // regular case, all values
                this.SetConverter(typeof(FullScaleModeConverter), 
                    new string[] { "ScalingMode"});
            }
        }
        #endregion
        
        #region Interface Implementation

        /// <summary>
        /// When scaling is zero based only, <see cref="ScaleModes.AutoGrowNShrink"/>
        /// and <see cref="ScaleModes.MinMax"/> are not valid
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        protected internal override bool OnScalingModeValidating(ScaleModes value)
        {
            // Base runs first, including its ManualMinMax range capture, before the zero-based
            // limit is checked.
            if (base.OnScalingModeValidating(value))
            {
                if (!UseZerobasedScalingOnly)
                    return true; // no limitation

                if (value != ScaleModes.AutoGrowNShrink && 
                    value != ScaleModes.MinMax)
                    return true; // limitation and right value
            }

            return false;
        }

        /// <summary>
        /// Returns the Value Axis 
        /// </summary>
        /// <returns></returns>
        public override Axis GetUserSettingsAxisInstance()
        {
            return ScopeUserSettings.Instance.ValueAxis;
        }
        #endregion
    }
}
