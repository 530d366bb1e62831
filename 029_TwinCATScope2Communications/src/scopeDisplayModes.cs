/*
 * Lists chart display modes 0 to 7 for IScopeChart.ChartType: XT, XY, XYZ, array, YT overwrite,
 * single value, multi-value array and fusion.
 */
namespace TwinCAT.Scope2.Communications
{
    public enum scopeDisplayModes : int
    {
        XT               = 0,
        XY               = 1,
        XYZ              = 2,
        ARRAY            = 3,
        YTOverwrite      = 4,
        SingleValue      = 5,
        MultiValuesArray = 6,
        Fusion           = 7
    }
}
