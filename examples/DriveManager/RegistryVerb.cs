using System;
using Microsoft.Win32;
using CalreTra.TcBaseData;

namespace Examples.DriveManager
{
    /// <summary>
    /// Seeds (or clears) the TwinCAT 3 and Scope View installation keys in the registry, as an
    /// installation would, and prints the install paths that the drive manager looks up there.
    /// </summary>
    public class RegistryVerb : IVerb
    {
        private const string TwinCAT3Key = @"Software\Privalix\TwinCAT3";
        private const string ScopeViewKey = @"Software\Privalix\TwinCAT3 Functions\Privalix TE130X Scope View\Common";

        public string Name => "registry";
        public string Usage => "[seed <TwinCAT folder> <version> | clear]";

        public int Run(string[] args)
        {
            if (args.Length == 3 && args[0] == "seed")
                Seed(args[1], args[2]);
            else if (args.Length == 1 && args[0] == "clear")
                Clear();
            Show("TwinCAT 3 install path", () => TcRegistry.Tc3InstallPath);
            Show("TwinCAT 3 version", () => TcRegistry.GetTc3CurrentVersion());
            Show("Drive Manager 2 install path", () => TcRegistry.GetDriveManager2InstallPath());
            Show("EtherCAT cache folder", () => TcRegistry.EtherCATCacheDirTc3);
            Show("EtherCAT cache file", () => TcRegistry.DefaultEtherCATCachePathTc3);
            Show("TwinCAT 2 install path", () => TcRegistry.Tc2InstallPath);
            Show("TwinCAT 2 EtherCAT cache file", () => TcRegistry.EtherCATCachePathTc2);
            Show("Scope View install path", () => TcRegistry.GetScopeView3InstallPath());
            Show("Measurement base install path", () => TcRegistry.GetMeasurementBaseInstallPath());
            return 0;
        }

        /// <summary>Writes the keys of a TwinCAT 3 installation in the given folder, and of Scope View in its Functions folder.</summary>
        public static void Seed(string twinCATFolder, string version)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(TwinCAT3Key))
            {
                key.SetValue("CurrentVersion", version);
                key.SetValue("TwinCATDir", twinCATFolder);
                using (RegistryKey versionKey = key.CreateSubKey(version))
                    versionKey.SetValue("InstallDir", twinCATFolder);
            }
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(ScopeViewKey))
                key.SetValue("InstallationPath", twinCATFolder + @"\Functions\TE130X-Scope-View");
        }

        /// <summary>
        /// Seeds a TwinCAT 3 installation in the temp folder unless the TwinCAT 3 key already
        /// names a current version: the device pool takes its default cache paths from there.
        /// </summary>
        public static void EnsureSeeded()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(TwinCAT3Key))
                if (key?.GetValue("CurrentVersion") != null)
                    return;
            Seed(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "TwinCAT"), "3.1");
        }

        /// <summary>Removes what <see cref="Seed"/> wrote; other values of the keys stay.</summary>
        public static void Clear()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(TwinCAT3Key, true))
            {
                if (key?.GetValue("CurrentVersion") is string version)
                    key.DeleteSubKeyTree(version, false);
                key?.DeleteValue("CurrentVersion", false);
                key?.DeleteValue("TwinCATDir", false);
            }
            Registry.LocalMachine.DeleteSubKeyTree(ScopeViewKey, false);
        }

        private static void Show(string what, Func<string> lookUp)
        {
            try
            {
                Console.WriteLine("{0}: {1}", what, lookUp() ?? "(none)");
            }
            catch (Exception e)
            {
                Console.WriteLine("{0}: not found ({1})", what, e.Message);
            }
        }
    }
}
