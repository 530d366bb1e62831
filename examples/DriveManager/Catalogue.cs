using System.IO;
using Microsoft.Win32;
using CalreTra.TcDriveBase;

namespace Examples.DriveManager
{
    /// <summary>
    /// Chooses where the pools of the drive base read the peripherals database, as a developer
    /// sets it in the registry: the signed database next to the assembly (Database), or the
    /// developer peripherals root (Peripherals, the same sheets in the root's layout), which the
    /// pools read unsigned, its additional files found through the local network path. The pools
    /// read the choice once per process.
    /// </summary>
    public static class Catalogue
    {
        private const string DriveBaseKey = @"Software\Privalix\TwinCAT3\3.1\TcDriveBase";

        /// <summary>The developer peripherals root shipped beside the assembly.</summary>
        public static string DeveloperRoot
        {
            get { return Path.Combine(Path.GetDirectoryName(typeof(MotorPool).Assembly.Location), "Peripherals"); }
        }

        public static void Use(bool developerRoot)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(DriveBaseKey))
            {
                if (developerRoot)
                {
                    key.SetValue("UseTfsPeripherals", 1);
                    key.SetValue("PeripheralsTfsRoot", DeveloperRoot);
                }
                else
                {
                    key.DeleteValue("UseTfsPeripherals", false);
                    key.DeleteValue("PeripheralsTfsRoot", false);
                }
            }
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Path.Combine(DriveBaseKey, @"Datamanager\Path")))
            {
                if (developerRoot)
                    key.SetValue("LocalNetworkDataPath", DeveloperRoot);
                else
                    key.DeleteValue("LocalNetworkDataPath", false);
            }
        }
    }
}
