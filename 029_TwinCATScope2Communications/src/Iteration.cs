namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// Runtime generation of a target. NONE means no version is known.
    /// </summary>
    public enum Iteration
    {
        NONE, // no version info available
        TC2,
        TC30,
        TC31,
        TC32
    }
}
