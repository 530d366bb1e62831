using System;
using Microsoft.Win32;
using CalreTra.TcBaseData;

namespace Examples.DriveManager
{
    /// <summary>
    /// Registers a folder as the TwinCAT 2 installation, as its setup does (the InstallationPath of
    /// the TwinCAT 2 key, where the catalogues look for their Io folder), until disposed; then the
    /// value that was there before is restored, or the value (and the key) removed when there was none.
    /// </summary>
    public sealed class Tc2Installation : IDisposable
    {
        private const string Key = @"Software\Privalix\TwinCAT";
        private const string Value = "InstallationPath";
        private readonly object before;
        private readonly bool existed;

        public Tc2Installation(string folder)
        {
            using (RegistryKey old = Registry.LocalMachine.OpenSubKey(Key))
                existed = old != null;
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Key))
            {
                before = key.GetValue(Value);
                key.SetValue(Value, folder);
            }
        }

        public void Dispose()
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Key))
            {
                key.SetValue(Value, before ?? string.Empty);
                // The look-up keeps the last path it read; it reads the restored one before the value goes.
                _ = TcRegistry.Tc2InstallPath;
                if (before == null)
                    key.DeleteValue(Value, false);
            }
            if (!existed)
                Registry.LocalMachine.DeleteSubKey(Key, false);
        }
    }
}
