using System;
using System.Windows;

namespace TwinCAT.SupportInfoReport
{
    /// <summary>
    /// Loads a control's XAML from this assembly, as the generated InitializeComponent does; the
    /// component name lets a derived control load its base's XAML (the paragraphs load
    /// UCProgrammInfoParagraph).
    /// </summary>
    internal static class CustomComponentInitializer
    {
        /// <summary>
        /// Loads "componentName.xaml" (the component's own class name when empty) into the
        /// component once.
        /// </summary>
        public static void internatInitializeComponent(object component, ref bool contentLoaded, string componentName)
        {
            if (contentLoaded)
                return;
            contentLoaded = true;
            if (string.IsNullOrEmpty(componentName))
                componentName = component.GetType().Name;
            var uri = new Uri("/" + typeof(CustomComponentInitializer).Assembly.GetName().Name + ";component/" + componentName + ".xaml", UriKind.Relative);
            Application.LoadComponent(component, uri);
        }
    }
}
