/*
 * Window that hosts a symbol browser: it loads its XAML content, initializes the browser with the
 * dark theme colors, and closes the browser once the window starts closing.
 */
namespace TwinCAT.TargetBrowser.Control
{
    using System.ComponentModel;
    using System.Windows;
    using TwinCAT.TargetBrowser.Utilities;

    public partial class SymbolBrowserHost : Window
    {
        public SymbolBrowserHost()
        {
            CustomComponentInitializer.internatInitializeComponent(this, ref _contentLoaded, "TwinCAT.TargetBrowser.Control", "Controls/SymbolBrowserHost");

            SymbolBrowser.Init(new object[] { TargetBrowserColors.DarkTheme });

            // Subscribing here ties the browser's shutdown to the window's Closing event, so the
            // browser is closed before the window goes away.
            Closing += new CancelEventHandler(SymbolBrowserHost_Closing);
        }

        private void SymbolBrowserHost_Closing(object sender, CancelEventArgs e)
        {
            SymbolBrowser.Close();
        }
    }
}
