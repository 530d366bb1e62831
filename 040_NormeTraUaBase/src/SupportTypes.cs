using System;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A capability of a server: its id and what it means (read from the capability list).
    /// </summary>
    public class ServerCapability
    {
        public string Id { get; set; }

        public string Description { get; set; }
    }

    /// <summary>
    /// The object that TraceBase locks while it changes its modules and listeners.
    /// </summary>
    internal sealed class TraceLock
    {
    }

    /// <summary>
    /// The Windows functions that read an icon from an executable's resources.
    /// </summary>
    internal static class Win32
    {
        [System.Runtime.InteropServices.DllImport("kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr LoadLibrary(string fileName);

        [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern IntPtr LoadIcon(IntPtr instance, string iconName);
    }
}

namespace NormeTra.UaBase
{
    /// <summary>
    /// The object that ApplicationLicenseManager locks while it reads or changes the process licence.
    /// </summary>
    internal sealed class ApplicationLicenseManagerLock
    {
    }
}
