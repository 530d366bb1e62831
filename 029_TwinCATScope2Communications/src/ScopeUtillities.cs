/*
 * Reads the installed product version from a fixed subkey under HKEY_LOCAL_MACHINE.
 */
using System;

namespace TwinCAT.Scope2.Communications
{
    public static class ScopeUtillities
    {
        public static string ReadInstallerVersion()
        {
            string installerVersion = "unknown";
            try
            {
                // A missing subkey makes OpenSubKey return null and the next call throw, and a
                // non-string value makes the cast fail; the empty catch turns both into "unknown",
                // as does a missing value through GetValue's default.
                installerVersion=(string) Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE").OpenSubKey("Privalix").OpenSubKey("TwinCAT Scope2").GetValue("ProductVersion", "unknown");
            }
            catch(Exception)
            {
            }
            return installerVersion;
        }
    }
}
