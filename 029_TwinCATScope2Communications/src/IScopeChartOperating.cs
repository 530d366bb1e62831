/*
 * Holds the one operating value a chart carries, its display width as a long.
 */
namespace TwinCAT.Scope2.Communications
{
    public interface IScopeChartOperating
    {
        long DisplayWidth { get; set; }
    }
}
