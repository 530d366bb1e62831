namespace TwinCAT.Scope2.Communications.Properties
{
    /// <summary>
    /// The strings of the assembly, from Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("TwinCAT.Scope2.Communications.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string Exception_Message_InvalidScopeFile
        {
            get { return ResourceManager.GetString("Exception_Message_InvalidScopeFile", Culture); }
        }
    }
}
