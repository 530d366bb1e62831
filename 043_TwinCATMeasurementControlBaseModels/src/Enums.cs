namespace TwinCAT.Measurement.ControlBaseModels
{
    /// <summary>
    /// Direction of a cursor line: a vertical line marks a position on the X axis, a horizontal
    /// one a value on the Y axis.
    /// </summary>
    public enum CursorAlignment
    {
        Vertical = 1,
        Horizontal = 2
    }

    /// <summary>
    /// What a marker shows as its title.
    /// </summary>
    public enum ShowTitleFrom
    {
        None,
        Title,
        Position,
        Both
    }
}
