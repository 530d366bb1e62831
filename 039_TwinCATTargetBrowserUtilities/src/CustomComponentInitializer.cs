using System;
using System.Windows;

namespace TwinCAT.TargetBrowser.Utilities
{
    /// <summary>
    /// Loads the XAML of a control from the assembly that holds it.
    /// </summary>
    public static class CustomComponentInitializer
    {
        /// <summary>
        /// Loads "/assemblyName;component/path.xaml" into the component once; path is the XAML
        /// file's path in that assembly without extension, e.g. "Controls/SymbolBrowserUC".
        /// </summary>
        public static void internatInitializeComponent(object component, ref bool contentLoaded, string assemblyName, string path)
        {
            if (contentLoaded)
                return;
            contentLoaded = true;
            Application.LoadComponent(component, new Uri("/" + assemblyName + ";component/" + path + ".xaml", UriKind.Relative));
        }
    }
}
