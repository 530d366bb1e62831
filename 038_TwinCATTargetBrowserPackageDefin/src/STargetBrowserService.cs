using System.Runtime.InteropServices;

namespace TwinCAT.TargetBrowser.Package.Definition.Service
{
    /// <summary>
    /// Service type under which the target browser service is offered to Visual Studio and other
    /// tools; they ask the service provider for this type and get an ITargetBrowserService.
    /// </summary>
    [Guid("2B6C9A4E-7F1D-4C35-9E0B-6A3D8F52C174")]
    [ComVisible(true)]
    public interface STargetBrowserService
    {
    }
}
