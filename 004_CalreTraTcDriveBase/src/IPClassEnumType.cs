namespace CalreTra.TcDriveBase
{
    /// <summary>
    /// International protection class of an article as the data sheets give it: the number is the
    /// IP code itself (IP65 -> 65); IP69K is 691. No entry gives Undefined (also called Unknown).
    /// </summary>
    public enum IPClassEnumType
    {
        Undefined = 0,
        Unknown = Undefined,
        _20 = 20,
        _54 = 54,
        _64 = 64,
        _65 = 65,
        _69 = 69,
        _691 = 691,
    }
}
