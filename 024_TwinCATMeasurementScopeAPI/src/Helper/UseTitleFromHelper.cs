/*
 * Maps a UseTitleFrom choice to the axis whose title it names. Every value other than the three
 * axis titles maps to Undefined, and IsFromAxis uses this to tell axis-based choices apart.
 */
namespace TwinCAT.Measurement.Scope.API.Helper
{
    internal static class UseTitleFromHelper
    {
        internal static AxisOrientation ToOrientation(this UseTitleFrom useTitleFrom)
        {
            switch (useTitleFrom)
            {
                case UseTitleFrom.XAxisTitle:
                    return AxisOrientation.X;
                case UseTitleFrom.YAxisTitle:
                    return AxisOrientation.Y;
                case UseTitleFrom.ZAxisTitle:
                    return AxisOrientation.Z;
                default:
                    return AxisOrientation.Undefined;
            }
        }
        internal static bool IsFromAxis(this UseTitleFrom useTitle)
        {
            return useTitle.ToOrientation() != AxisOrientation.Undefined;
        }
    }
}
