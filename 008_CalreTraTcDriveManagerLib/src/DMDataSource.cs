namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Where drive data came from; Unknown (0) is the default for an unset value.
    /// </summary>
    public enum DMDataSource
    {
        Unknown = 0,
        Database = 1,
        FeedbackMemory = 2,
        // Names of the drive manager's pages that no member above stands for.
        Offline = 1002,
    }
}
