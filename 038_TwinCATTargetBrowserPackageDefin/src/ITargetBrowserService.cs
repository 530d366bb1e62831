using System;
using Microsoft.VisualStudio.OLE.Interop;

namespace TwinCAT.TargetBrowser.Package.Definition.Service
{
    /// <summary>
    /// Read-only view for other tools: read the selection and subscribe to double clicks.
    /// </summary>
    public interface ITargetBrowserService
    {

        // On a double click for a tag in the acquisition selection, it fires the event passing the symbols in XML format.
        event EventHandler AcquisitionDoubleClicked;

        /// <summary>
        /// Returns whatever string was last set, or empty if none.
        /// </summary>
        string GetSelectedSymbols();
    }
}
