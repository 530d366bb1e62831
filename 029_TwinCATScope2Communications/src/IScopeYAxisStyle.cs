/*
 * Holds a Y axis's visibility, enable switch, colours, grid and tick settings and its scaling: an
 * AutoScale switch, fixed AxisMin and AxisMax bounds, a logarithmic switch and a ScaleModes value,
 * plus value precision and whether the name and cursor value are shown.
 */
namespace TwinCAT.Scope2.Communications
{
    public interface IScopeYAxisStyle
    {
        bool Visible { get; set; }
        bool Enabled { get; set; }
        int ColorValue { get; set; }
        bool UseGrid { get; set; }
        int Ticks { get; set; }
        int LineWidth { get; set; }
        bool AutoScale { get; set; }
        double AxisMin { get; set; }
        double AxisMax { get; set; }
        bool ShowCursorValue { get; set; }
        int GridColorValue { get; set; }
        int GridLineWidth { get; set; }
        bool UseSubGrid { get; set; }
        int SubDivisions { get; set; }
        bool Logarithmic { get; set; }
        string Comment { get; set; }
        bool ShowName { get; set; }
        int Precision { get; set; }
        /// <summary>
        /// ScaleMode takes one of eight ScaleModes, numbered 0 to 7.
        /// </summary>
        ScaleModes ScaleMode { get; set; }
    }
}
