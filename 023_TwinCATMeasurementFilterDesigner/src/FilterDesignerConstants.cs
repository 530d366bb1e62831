/// <summary>
/// Measurement
/// </summary>
namespace TwinCAT.Measurement.FilterDesigner
{
    /// <summary>
    /// FilterDesigner Constant Values
    /// </summary>
    public static class FilterDesignerConstants
    {
        /// <summary>
        /// This repeats the namespace as a literal, so renaming the namespace does not change it.
        /// </summary>
        public const string NameSpace = "TwinCAT.Measurement.FilterDesigner";

        public const int SortPriority_FilterSet = 1000;
        public const int SortPriority_ResultSet = 2000;
    }
}
