namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// How a display refreshes.
    /// </summary>
    public enum UpdateModes : int
    {
        None        = 0,
        Timer       = 1,
        Delay       = 2,
        Live        = 3
    }
}
