namespace TwinCAT.Measurement.Scope.Entities.Properties
{
    /// <summary>
    /// The resources of the scope entities. The scope's resource attributes name this type and look
    /// their keys up in the scope API's resources, which it hands on.
    /// </summary>
    public class Resources
    {
        /// <summary>
        /// Gets the resource manager of the scope API's resources.
        /// </summary>
        public static System.Resources.ResourceManager ResourceManager
        {
            get { return TwinCAT.Measurement.Scope.API.Properties.Resource.ResourceManager; }
        }
    }
}

namespace TwinCAT.Measurement.Scope.Entities.UserSettings
{
    /// <summary>
    /// Resource keys of the categories, names and descriptions that the option pages share.
    /// </summary>
    public static class DefaultResourceKeys
    {
        public const string AxisGroupProperty = "AxisGroup";
        public const string CategoryBehaviourText = "Behaviour";
        public const string CategoryColorText = "Color";
        public const string CategoryCommonText = "Common";
        public const string CategoryMarkStyleText = "Marks";
        public const string GridAxisConfigurationCategoryKey = "Grid";
        public const string IndexAxisConfigurationCategoryKey = "Index-Axis";
        public const string InvertedText = "Inverted";
        public const string LineStyleCategoryText = "Line";
        public const string StyleAxisConfigurationCategoryKey = "Style";
        public const string TimeAxisConfigurationCategoryKey = "Time-Axis";
        public const string ValueAxisConfigurationCategoryKey = "Value-Axis";
        public const string ValueAxisTabText = "Value-Axis";
        public const string XYAxisConfigurationCategoryKey = "XY-Axis";
    }
}
