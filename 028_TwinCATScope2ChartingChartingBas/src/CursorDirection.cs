namespace TwinCAT.Scope2.Charting.ChartingBase
{
    /// <summary>
    /// Values start at 1, so default(CursorDirection) = 0 is not a named member.
    /// </summary>
    public enum CursorDirection
    {
        /// <summary>
        /// Vertikaler Cursor
        /// </summary>
        Vertical = 1,
        /// <summary>
        /// Horizontaler Cursor
        /// </summary>
        Horizontal = 2
    }
}
