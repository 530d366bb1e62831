/*
 * Reads TwinCAT 3 settings from the 32-bit view of HKEY_LOCAL_MACHINE. GetEtherCATInfoPath returns
 * null when its key or value is missing. GetCurrentInstallDir and GetCurrentVersion instead throw
 * with a message naming the missing key or value. The install directory is found by first reading
 * the current version string and then opening the subkey with that name.
 */
namespace Privalix.TwinCAT.XAE.Vsx {
  using System;
  using System.IO;
  using Microsoft.Win32;

  public class TcRegistry {

    internal const string szTwinCAT3RootRegistryKey				  = @"Software\Privalix\TwinCAT3";
    internal const string szTwinCAT3CurrentVersionValueName   = @"CurrentVersion";
    internal const string szTwinCAT3EtherCATInfoPathKey       = @"Software\Privalix\TwinCAT3\IO";
    internal const string szTwinCAT3EtherCATInfoPathValueName = @"EtherCATInfoPath";

    /// <summary>
    /// Returns the XML device description path
    /// </summary>
    public static string GetEtherCATInfoPath() {
      string path     = null;
      RegistryKey hklm     = null, subKey   = null;

      try {
        // The 32-bit registry view is requested explicitly, so a 64-bit process reads the same
        // keys as a 32-bit one.
        hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
        subKey  = hklm.OpenSubKey(szTwinCAT3EtherCATInfoPathKey);
        if(subKey != null) {
          // The value is cast directly, so a stored non-string value raises InvalidCastException
          // rather than returning null.
          path = (string) subKey.GetValue(szTwinCAT3EtherCATInfoPathValueName, null);
        }
      }
      finally {
        // Both keys are closed even if opening or reading throws.
        if(subKey != null)
          subKey.Close();
        if(hklm != null)
          hklm.Close();
      }
      return path;
    }


    public static string GetCurrentInstallDir() {
      RegistryKey localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
      if(localKey == null) {
        throw new Exception(string.Format("Base registry key not found"));
      }
      using(var key3 = localKey.OpenSubKey(szTwinCAT3RootRegistryKey)) {
        if(key3 == null) {
          throw new Exception(string.Format("TwinCAT3 root registry key {0} not found", szTwinCAT3RootRegistryKey));
        }
        var currentVersion = key3.GetValue(szTwinCAT3CurrentVersionValueName) as string;
        if(currentVersion == null) {
          throw new Exception(string.Format("TwinCAT3 Value {0} not found under key {1}", szTwinCAT3CurrentVersionValueName, szTwinCAT3RootRegistryKey));
        }
        // The version string itself is the subkey name; for a version value v, the key opened is
        // the root key path followed by a backslash and v.
        using(var key2 = key3.OpenSubKey(currentVersion)) {
          if(key2 == null) {
            // Path.Combine is used only to build the key path for the message, joining the parts
            // with a backslash.
            throw new Exception(string.Format("TwinCAT registry key {0} not found", Path.Combine(szTwinCAT3RootRegistryKey, currentVersion)));
          }
          string valueName = "InstallDir";
          var installDir = key2.GetValue(valueName) as string;
          if(installDir == null) {
            throw new Exception(string.Format("TwinCAT3 value {0} not found under key {1}", valueName, Path.Combine(szTwinCAT3RootRegistryKey, currentVersion)));
          }
          return installDir;
        }
      }
    }

    public static string GetCurrentVersion() {
      RegistryKey localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
      if(localKey == null) {
        throw new Exception(string.Format("Base registry key not found"));
      }
      using(var key3 = localKey.OpenSubKey(szTwinCAT3RootRegistryKey)) {
        if(key3 == null) {
          throw new Exception(string.Format("TwinCAT3 root registry key {0} not found", szTwinCAT3RootRegistryKey));
        }
        var currentVersion = key3.GetValue(szTwinCAT3CurrentVersionValueName) as string;
        if(currentVersion == null) {
          throw new Exception(string.Format("TwinCAT3 Value {0} not found under key {1}", szTwinCAT3CurrentVersionValueName, szTwinCAT3RootRegistryKey));
        }
        return currentVersion;
      }
    }
  }
}
