/*
 * Holds the X axis look: axis and grid colours as ints, grid and sub-grid switches, tick count,
 * line widths, sub-divisions and a comment; unlike the Y axis style it has no scaling or
 * visibility settings.
 */
namespace TwinCAT.Scope2.Communications
{
    public interface IScopeXAxisStyle
    {
        int ColorValue { get; set; }
        bool UseGrid { get; set; }
        int Ticks { get; set; }
        int LineWidth { get; set; }
        int GridColorValue { get; set; }
        int GridLineWidth { get; set; }
        bool UseSubGrid { get; set; }
        int SubDivisions { get; set; }
        string Comment { get; set; }
    }
}
