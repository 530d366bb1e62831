// ReSharper disable once CheckNamespace
namespace TwinCAT.Analytics.DataScout
{
    using System.Xml.Serialization;
    using TwinCAT.Measurement.Scope.API;
    using TwinCAT.Measurement.Scope.API.Model;
    using TwinCAT.Scope2.Communications;

    /// <summary>
    /// A fusion axis.
    /// </summary>
    public class FusionAxis : ValueAxis
    {
        /// <summary>
        /// Initialize a new instance of <see cref="FusionAxis"/>
        /// </summary>
        public FusionAxis()
        {
            // The axis is always shown in the hierarchy, runs along X and scales itself
            // automatically; the validators below keep these scaling and direction settings at
            // these defaults.
            VSHierarchySettings = TwinCAT.Measurement.ProjectBase.HierarchyVisibility.Always;
            this.Orientation = AxisOrientation.X;
            ScalingMode = ScaleModes.AutoGrowNShrink;
        }


        /// <summary>
        /// Cloning constructor.
        /// </summary>
        public FusionAxis(FusionAxis axis) : base(axis)
        {
        }

        /// <inheritdoc/>
        [XmlIgnore]
        public override bool Inverted
        {
            // These overrides only add XmlIgnore, so Inverted, Logarithmic and ScalingMode are not
            // written when the project is serialized.
            get => base.Inverted;
            set => base.Inverted = value;
        }

        /// <inheritdoc/>
        [XmlIgnore]
        public override bool Logarithmic
        {
            get => base.Logarithmic;
            set => base.Logarithmic = value;
        }

        /// <inheritdoc/>
        [XmlIgnore]
        public override ScaleModes ScalingMode
        {
            get => base.ScalingMode;
            set => base.ScalingMode = value;
        }

        /// <inheritdoc/>
        protected override bool OnScalingModeValidating(ScaleModes value)
        {
            // Only AutoGrowNShrink passes, and only if the base also accepts it.
            return value == ScaleModes.AutoGrowNShrink && base.OnScalingModeValidating(value);
        }

        /// <inheritdoc/>
        protected override bool OnInvertedValidating(bool value)
        {
            // Turning inversion on is always refused; turning it off is left to the base
            // validator.
            if (value)
                return false;
            return base.OnInvertedValidating(value);
        }

        /// <inheritdoc/>
        protected override bool OnLogarithmicValidating(bool value)
        {
            // Logarithmic scaling is refused the same way; a linear scale is left to the base
            // validator.
            if (value)
                return false;
            return base.OnLogarithmicValidating(value);
        }

        /// <inheritdoc/>
        public override void UpdatePropertyAttributes()
        {
            base.UpdatePropertyAttributes();
            // Hides the fixed properties, and the manual range limits, from the property browser
            // after the base class has set up its attributes.
            SetBrowsable(false, nameof(Inverted), nameof(Logarithmic), nameof(ManualMax), nameof(ManualMin),
                nameof(ScalingMode));
        }
    }
}
