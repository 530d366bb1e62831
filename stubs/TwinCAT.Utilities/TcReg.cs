// Stand-in for the TwinCAT.Utilities library (TcReg): the TwinCAT installation paths from the
// registry (HKEY_LOCAL_MACHINE\SOFTWARE\Privalix\TwinCAT3, value BootDir).
namespace TwinCAT.Utilities
{
    using Microsoft.Win32;

    /// <summary>Reads the installation paths that TwinCAT keeps in the registry.</summary>
    public static class TcReg
    {
        /// <summary>The boot directory; false when the registry holds none.</summary>
        public static bool TryGetBootDir(out string bootDir)
        {
            bootDir = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Privalix\TwinCAT3", "BootDir", null) as string;
            return !string.IsNullOrEmpty(bootDir);
        }
    }
}
