using System.Collections.Generic;

namespace TwinCAT.TargetBrowser.Utilities
{
	/// <summary>
	/// Class provides a list of enabled or disabled extensions.
	/// </summary>
    public class TargetBrowserExtensionSelector
    {
		/// <summary>
		/// Contructor enables all extensions.
		/// </summary>
		public TargetBrowserExtensionSelector()
		{
			AllExtensionsEnabled = true;
			// An empty array is used instead of null, so readers can enumerate it without a null
			// check.
			EnabledExtensionNames = new string[0];
		}

		/// <summary>
		/// Constructor enables or disables the extensions with the given names. Enabled or disabled depends on the value of
		/// AllExtensionsEnabled.
		/// </summary>
		/// <param name="enabledExtensionNames">List of extension names to be treated as enabled or disabled.</param>
        public TargetBrowserExtensionSelector(string[] enabledExtensionNames)
        {
			EnabledExtensionNames = enabledExtensionNames;
			// Null or an empty list both mean all extensions are enabled; EnabledExtensionNames
			// may then still be null.
			AllExtensionsEnabled = (enabledExtensionNames == null) || ((enabledExtensionNames != null) && (enabledExtensionNames.Length == 0));
        }
        
		/// <summary>
		/// Specifies whether all extensions are enabled or enabled the extensions specified by the EnabledExtensionNames list.
		/// </summary>
        public bool AllExtensionsEnabled { get; }

		/// <summary>
		/// List of extensions to be treated as enabled or disabled depending on the AllExtensionsEnabled property value.
		/// </summary>
        public string[] EnabledExtensionNames { get; private set; }
    }
}
