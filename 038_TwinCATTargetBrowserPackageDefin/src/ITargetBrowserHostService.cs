/*
 * Adds host-side calls that fire the double-click event and store the current symbol selection.
 */
namespace TwinCAT.TargetBrowser.Package.Definition.Service
{
    public interface ITargetBrowserHostService : ITargetBrowserService
    {
        int RaiseAcquisitionDoubleClicked(string xmlFormattedString);

        void SetSelectedSymbols(string symbolInfo);
    }
}
