namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// Values start at 1, so 0 is not a defined alignment.
    /// </summary>
    public enum CursorAlignment
    {
        Vertical = 1,
        Horizontal = 2,
    }
}
