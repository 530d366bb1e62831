using System;
using System.Windows;

namespace TwinCAT.Measurement.WizardBase
{
    /// <summary>
    /// Loads the XAML of a component from the assembly that holds it, as the generated
    /// InitializeComponent does.
    /// </summary>
    public static class CustomComponentInitializer
    {
        public static void internatInitializeComponent(object component, ref bool contentLoaded, string assemblyName, string componentPath)
        {
            if (contentLoaded)
                return;
            contentLoaded = true;
            var uri = new Uri(string.Format("/{0};component/{1}.xaml", assemblyName, componentPath), UriKind.Relative);
            Application.LoadComponent(component, uri);
        }
    }
}
