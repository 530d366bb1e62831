/*
 * Keeps the latest symbol-selection string and passes acquisition double-clicks on to subscribers.
 * The host writes through SetSelectedSymbols and RaiseAcquisitionDoubleClicked, while consumers
 * read GetSelectedSymbols or subscribe to AcquisitionDoubleClicked.
 */
using System;
using System.Diagnostics;

using Microsoft.VisualStudio.OLE.Interop;

namespace TwinCAT.TargetBrowser.Package.Definition.Service
{
    public class TargetBrowserService : STargetBrowserService, ITargetBrowserHostService
    {
        private Microsoft.VisualStudio.OLE.Interop.IServiceProvider serviceProvider;
        /// <summary>
        /// Starts empty, so GetSelectedSymbols returns an empty string until the host sets one.
        /// </summary>
        private string SelectedSymbolInfo = string.Empty;

        //
        // Notes:
        //          Please pay attention that the IServiceProvider is *not* a .Net Framework service but a native Interop UI service
        public TargetBrowserService(Microsoft.VisualStudio.OLE.Interop.IServiceProvider sp)
        {
            System.Diagnostics.Trace.WriteLine("Constructing TargetBrowser Service...");
            serviceProvider = sp;
        }

        public event EventHandler AcquisitionDoubleClicked;

        public int RaiseAcquisitionDoubleClicked(string xmlFormattedString)
        {
            TcTargetBrowserServiceEventArgs args = new TcTargetBrowserServiceEventArgs();
            args.XmlSymbolInfo = xmlFormattedString;
            // Skips raising the event when there are no subscribers, since invoking a null
            // delegate would throw.
            if (AcquisitionDoubleClicked != null)
            {
                AcquisitionDoubleClicked(this, args);
            }
            // Returns zero whether or not any handler ran.
            return (0);
        }


        public string GetSelectedSymbols()
        {
            return (SelectedSymbolInfo);
        }

        public void SetSelectedSymbols(string symbolInfo)
        {
            SelectedSymbolInfo = symbolInfo;
        }

    }

    //Need a class for passing argument into event handler
    public class TcTargetBrowserServiceEventArgs : EventArgs
    {
        /// <summary>
        /// Handlers receive this object typed as EventArgs and must cast it to read the XML.
        /// </summary>
        public string XmlSymbolInfo;
    }
}
