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
        Live        = 3,
        // How much a fusion chart redraws while one of its graphs is modified.
        Light       = 4,
        Strong      = 5,
        OnFinish    = 6
    }
}
