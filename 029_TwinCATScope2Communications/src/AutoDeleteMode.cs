namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// When AutoDelete removes old record files: never, above a capacity, above an age, or on
    /// either.
    /// </summary>
    public enum AutoDeleteMode
    {
        Disabled = 0,
        Capacity = 1,
        OlderThan = 2,
        CapacityOrOlderThan = 3
    }
}
