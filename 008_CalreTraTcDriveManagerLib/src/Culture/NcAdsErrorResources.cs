namespace CalreTra.TcDriveManagerLib.Culture
{
    /// <summary>
    /// Texts of the NC's own error codes (0x4000 to 0x4FFF), keyed "nc_0x" and the code in four
    /// upper-case hex digits, in NcAdsErrorResources.resx. A code without text gives null.
    /// </summary>
    internal class NcAdsErrorResources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("CalreTra.TcDriveManagerLib.Culture.NcAdsErrorResources", typeof(NcAdsErrorResources).Assembly);
                return resourceMan;
            }
        }
    }
}
