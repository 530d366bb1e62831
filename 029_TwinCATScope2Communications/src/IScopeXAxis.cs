/*
 * Gives a chart's single X axis a style, a sort priority and an Invert switch.
 */
namespace TwinCAT.Scope2.Communications
{
    public interface IScopeXAxis
    {
        IScopeXAxisStyle Style { get; set; }

        int SortPriority { get; set; }
        bool Invert { get; set; }
    }
}
