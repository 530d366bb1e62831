/*
 * Finds install folders, the current version string and cache file paths by reading the 32-bit
 * view of HKEY_LOCAL_MACHINE and checking the file system. Most lookups keep their result in a
 * static field and look again only while that field is null or empty, so a failed lookup runs
 * again on the next call; Tc2InstallPath, GetTc3CurrentVersion and GetDriveManager2InstallPath
 * query the registry on every call. The cache-path properties build on the install-path ones:
 * EtherCATCacheDirTc3 needs Tc3InstallPath and GetTc3CurrentVersion, and
 * DefaultEtherCATCachePathTc3 appends the file name to that directory. A missing key or value
 * usually raises a plain Exception, while a missing file or folder yields null.
 */
using System;
using System.IO;
using Microsoft.Win32;


namespace CalreTra.TcBaseData
{
public class TcRegistry
{
    /// <summary>
    /// Subkey paths are relative to HKEY_LOCAL_MACHINE in its 32-bit registry view, which each
    /// lookup opens first.
    /// </summary>
    internal const string szTwinCAT3RootRegistryKey = @"Software\Privalix\TwinCAT3";
    internal const string szTwinCAT3CurrentVersionValueName = "CurrentVersion";
    internal const string szTwinCAT3FuntionsRegisterKey = @"Software\Privalix\TwinCAT3 Functions";

    /// <summary>
    /// Empty means not yet resolved; Tc3InstallPath fills it on first success and returns it
    /// unchanged afterwards.
    /// </summary>
    private static string tcPathTc3 = string.Empty;
    /// <summary>
    /// Overwritten on every Tc2InstallPath read where the key exists, and read directly by
    /// EtherCATCachePathTc2 right after that getter runs.
    /// </summary>
    private static string tcPathTc2 = string.Empty;
    public static readonly string EtherCATCacheFileName = "EtherCATCache.xml";
    /// <summary>
    /// These caches start as null and are set only once the probed file, folder or registry value
    /// is found.
    /// </summary>
    private static string etherCATCachePathTc2;
    private static string etherCATCachePathTc3;
    private static string etherCATCacheFolderTc3;
    private static string scopeView3InstallPath;
    private static string measurementInstallPath;

    /// <summary>
    /// Get The Install folder of Twincat 3.
    /// </summary>
    public static string Tc3InstallPath
    {
        // Lazy lookup: if GetTc3CurrentInstallDir throws, the field stays empty and the exception
        // reaches the caller, so the next read tries again.
        get {
            if ( String.IsNullOrEmpty( tcPathTc3 ) )
            {
                tcPathTc3 = GetTc3CurrentInstallDir();
            }

            return tcPathTc3;
        }
    }

    /// <summary>
    /// Not cached. It reads TwinCATDir from the root key itself, not from a version subkey, and
    /// adds a fixed relative folder to it.
    /// </summary>
    public static string GetDriveManager2InstallPath() {
        // Registry32 picks the 32-bit view, so a 64-bit process reads the same keys as a 32-bit
        // one.
        var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
        if(baseKey == null)
            throw new Exception(string.Format("Base registry key not found"));

        // A missing root key throws here, but a missing value or folder only leads to the null
        // return below.
        using (RegistryKey key = baseKey.OpenSubKey(szTwinCAT3RootRegistryKey))
        {
            if (key == null)
                throw new Exception(string.Format("TwinCAT3 root registry key {0} not found", szTwinCAT3RootRegistryKey));

            string twinCatDir = key.GetValue("TwinCATDir") as string;

            if(! string.IsNullOrEmpty(twinCatDir))
            {
                string path =  Path.Combine(twinCatDir, @"Functions\TE5950-Drive-Manager-2");

                if (Directory.Exists(path))
                {
                    return path;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Get the install path of the current Twincat Version.
    /// </summary>
    private static string GetTc3CurrentInstallDir()
    {
        // Two-step lookup: the CurrentVersion value under the root key names a subkey, and
        // InstallDir is read from that subkey; if CurrentVersion held 3.1, the result comes from
        // the root key's 3.1 subkey.
        RegistryKey baseKey = RegistryKey.OpenBaseKey( RegistryHive.LocalMachine, RegistryView.Registry32 );
        if ( baseKey == null )
            throw new Exception( string.Format( "Base registry key not found" ) );

        using ( RegistryKey key = baseKey.OpenSubKey( szTwinCAT3RootRegistryKey ) )
        {
            if ( key == null )
                throw new Exception( string.Format( "TwinCAT3 root registry key {0} not found",
                    szTwinCAT3RootRegistryKey
                    ) );

            // The as-cast turns a value of a non-string type into null, so it gets the same
            // message as a missing value.
            string currentVersion = key.GetValue( szTwinCAT3CurrentVersionValueName ) as string;
            if ( currentVersion == null )
                throw new Exception( string.Format( "TwinCAT3 Value {0} not found under key {1}",
                    szTwinCAT3CurrentVersionValueName, szTwinCAT3RootRegistryKey ) );

            // Path.Combine below is used only to build the key path shown in the error message.
            using ( RegistryKey versionKey = key.OpenSubKey( currentVersion ) )
            {
                if ( versionKey == null )
                    throw new Exception( string.Format( "TwinCAT registry key {0} not found",
                        Path.Combine( szTwinCAT3RootRegistryKey, currentVersion ) ) );

                string subKeyName = "InstallDir";
                string installDir = versionKey.GetValue( subKeyName ) as string;
                if ( installDir == null )
                    throw new Exception( string.Format( "TwinCAT3 value {0} not found under key {1}",
                        subKeyName, Path.Combine( szTwinCAT3RootRegistryKey, currentVersion ) ) );
                return installDir;
            }
        }
    }

    /// <summary>
    /// Repeats the first half of GetTc3CurrentInstallDir and returns the raw version string without
    /// caching it; EtherCATCacheDirTc3 uses it as a folder name.
    /// </summary>
    public static string GetTc3CurrentVersion()
    {
        RegistryKey baseKey = RegistryKey.OpenBaseKey( RegistryHive.LocalMachine, RegistryView.Registry32 );
        if ( baseKey == null )
            throw new Exception( string.Format( "Base registry key not found" ) );

        using ( RegistryKey key = baseKey.OpenSubKey( szTwinCAT3RootRegistryKey ) )
        {
            if ( key == null )
                throw new Exception( string.Format( "TwinCAT3 root registry key {0} not found",
                    szTwinCAT3RootRegistryKey
                    ) );

            string currentVersion = key.GetValue( szTwinCAT3CurrentVersionValueName ) as string;
            if ( currentVersion == null )
                throw new Exception( string.Format( "TwinCAT3 Value {0} not found under key {1}",
                    szTwinCAT3CurrentVersionValueName, szTwinCAT3RootRegistryKey ) );
            return currentVersion;
        }
    }

    /// <summary>
    /// Get The Install folder of Twincat 2.
    /// </summary>
    public static string Tc2InstallPath
    {
        // Queries the registry on every read. A missing key leaves the previous value (at first
        // empty); a missing value sets null.
        get {
            RegistryKey baseKey = RegistryKey.OpenBaseKey( RegistryHive.LocalMachine, RegistryView.Registry32 );
            if ( baseKey == null )
                throw new Exception( string.Format( "Base registry key not found" ) );

            RegistryKey key = baseKey.OpenSubKey( @"Software\Privalix\TwinCAT" );
            if ( key != null )
            {
                // A direct cast, unlike the as-casts elsewhere, so a value that is not a string
                // throws InvalidCastException.
                tcPathTc2 = (string)key.GetValue( "InstallationPath" );
            }

            return tcPathTc2;
        }
    }

    /// <summary>
    /// Get the full filename of the EtherCAT cache.
    /// </summary>
    public static string EtherCATCachePathTc2
    {
        get {
            // Each use of Tc2InstallPath here reads the registry again; the result is cached only
            // once the file exists.
            if ( String.IsNullOrEmpty( etherCATCachePathTc2 ) && !String.IsNullOrEmpty( Tc2InstallPath ) )
            {
                string rootPath = Path.GetPathRoot( Tc2InstallPath );
                // Strips the drive root to get a relative folder name: for C:\Tc the root C:\ has
                // length 3, and Substring(3, 5 - 3) gives Tc.
                string dir = Tc2InstallPath.Substring( rootPath.Length, tcPathTc2.Length - rootPath.Length );
                string applicationDirectory = Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData );

                string testTc2EtherCatCacheDir = string.Format
                                                 (
                                                     @"{0}\Privalix\TwinCAT\{1}\Io\{2}",
                                                     applicationDirectory,
                                                     dir,
                                                     EtherCATCacheFileName
                                                 );

                // If the file is absent the field stays null and null is returned, so the probe
                // repeats on later reads.
                if ( File.Exists( testTc2EtherCatCacheDir ) )
                    etherCATCachePathTc2 = testTc2EtherCatCacheDir;

            }
            return etherCATCachePathTc2;
        }
    }


    /// <summary>
    /// Returns the default path for the Ethercat cache file.
    /// </summary>
    public static string DefaultEtherCATCachePathTc3
    {
        get {
            
            if ( string.IsNullOrEmpty( etherCATCachePathTc3 ) )
            {
                // Plain concatenation works because the folder built by EtherCATCacheDirTc3 ends
                // in a backslash.
                string etherCATCachePath = EtherCATCacheDirTc3 + EtherCATCacheFileName;

                //we keep the check if the File was written!!!
                if ( File.Exists( etherCATCachePath ) )
                    etherCATCachePathTc3 = etherCATCachePath;

                
            }

            return etherCATCachePathTc3;
        }
    }

    public static string EtherCATCacheDirTc3
    {
        get {
            // Reading Tc3InstallPath here can throw when the version-3 keys are missing, so this
            // property can throw as well.
            if ( string.IsNullOrEmpty( etherCATCacheFolderTc3 ) && !String.IsNullOrEmpty( Tc3InstallPath ) )
            {
                string applicationDirectory = Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData );
                
                string version = GetTc3CurrentVersion();

                string testTc3EtherCatCacheDir = string.Format
                                                 (
                                                     @"{0}\Privalix\TwinCAT\{1}\Components\Base\",
                                                     applicationDirectory,
                                                     version
                                                 );

                // Cached only if the folder exists; otherwise null is returned and the next read
                // probes again.
                if ( Directory.Exists( testTc3EtherCatCacheDir ) )
                    etherCATCacheFolderTc3 = testTc3EtherCatCacheDir;
            }

            return etherCATCacheFolderTc3;

        }
    }

    /// <summary>
    /// Returns the cached path when set; otherwise it tries two key paths and then two value names
    /// before giving up.
    /// </summary>
    public static string GetScopeView3InstallPath()
    {
        if (string.IsNullOrEmpty(scopeView3InstallPath))
        {
            RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            if (baseKey == null)
                throw new Exception(string.Format("Base registry key not found"));

            string key_path = @"Software\Privalix\TwinCAT3 Functions\TE130X Scope View\Common";
            RegistryKey key = null;
            try
            {
                // The older key path is tried first; the prefixed name is the fallback, and if
                // neither exists it throws.
                key = baseKey.OpenSubKey(key_path);

                //now the registry keys have been changed to "Privalix TE130X Scope View\Common"
                if (key == null)
                {
                    key_path = @"Software\Privalix\TwinCAT3 Functions\Privalix TE130X Scope View\Common";
                    key = baseKey.OpenSubKey(key_path);
                    if (key == null)
                        throw new Exception(string.Format("TwinCAT3 Scope View registry key '{0}' under key '{1}' can not be found.", key_path, baseKey));       
                }

                if (key != null)
                {
                    // The spaced value name is read first, with the unspaced one as fallback; if
                    // neither holds a string it throws.
                    string value_name = "Installation Path";
                    scopeView3InstallPath = key.GetValue(value_name) as string;
                    if (scopeView3InstallPath == null)
                    {
                        value_name = "InstallationPath";
                        scopeView3InstallPath = key.GetValue(value_name) as string;
                        if (scopeView3InstallPath == null)
                            throw new Exception(string.Format("TwinCAT3 Scope View Value '{0}' can not be found under key '{1}'", value_name, key));
                    }
                    // Returning inside try still runs the finally block, which flushes and closes
                    // the key.
                    return scopeView3InstallPath;
                }
                    
            }
            finally
            {
                // Runs on success and on every exception after the subkey was opened, so the
                // handle is always released.
                if (key != null)
                {
                    key.Flush();
                    key.Close();
                }
            }
        }
        return scopeView3InstallPath;
    }

    /// <summary>
    /// Same pattern as GetScopeView3InstallPath, except the prefixed key path is tried first and
    /// only one value name is checked.
    /// </summary>
    public static string GetMeasurementBaseInstallPath()
    {
        if (string.IsNullOrEmpty(measurementInstallPath))
        {
            RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            if (baseKey == null)
                throw new Exception(string.Format("Base registry key not found"));

            string key_path = @"Software\Privalix\TwinCAT3 Functions\Privalix TwinCAT 3 Measurement Base\Common";
            RegistryKey key = null;
            try
            {
                key = baseKey.OpenSubKey(key_path);

                if (key == null)
                {
                    key_path = @"Software\Privalix\TwinCAT3 Functions\TwinCAT 3 Measurement Base\Common";
                    key = baseKey.OpenSubKey(key_path);
                    if (key == null)
                        throw new Exception(string.Format("TwinCAT3 Meauserement base registry key '{0}' under key '{1}' can not be found.", key_path, baseKey));
                }

                if (key != null)
                {
                    string value_name = "InstallationPath";
                    measurementInstallPath = key.GetValue(value_name) as string;
                    if (measurementInstallPath == null)
                        throw new Exception(string.Format("TwinCAT3 Measurement '{0}' can not be found under key '{1}'", value_name, key));
                    return measurementInstallPath;
                }

            }
            finally
            {
                if (key != null)
                {
                    key.Flush();
                    key.Close();
                }
            }
        }
        return measurementInstallPath;
    }

}

}
