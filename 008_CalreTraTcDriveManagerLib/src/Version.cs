namespace TcDriveManagerLib
{
    /// <summary>File and product version of the drive manager library.</summary>
    internal static class Version
    {
        public const string DM_FILEVERSION = "2.0.0.0";

        public const string DM_PRODUCTVERSION = "2.0.0.0";
    }
}
