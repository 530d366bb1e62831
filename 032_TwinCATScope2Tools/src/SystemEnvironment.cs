using System.IO;
using Microsoft.Win32;

namespace TwinCAT.Scope2.Tools
{
    /// <summary>
    /// Where the scope is installed: the registry keys of the Scope View and the Scope Server, and
    /// the folders read from them.
    /// </summary>
    public static class SystemEnvironment
    {
        public const string RegistryPath = @"HKEY_LOCAL_MACHINE\SOFTWARE\Privalix\TwinCAT3 Functions\Privalix TE130X Scope View\Common";

        public const string ServerRegistryPath = @"HKEY_LOCAL_MACHINE\SOFTWARE\Privalix\TwinCAT3 Functions\Privalix TE130X Scope Server\Common";

        /// <summary>The installation folder of the Scope View ("" when it is not registered).</summary>
        public static string GetTc3ScopeViewPath()
        {
            return Registry.GetValue(RegistryPath, "InstallationPath", null) as string ?? string.Empty;
        }

        /// <summary>The installation folder of the Scope Server ("" when it is not registered).</summary>
        public static string GetTc3ScopeServerFunctionsPath()
        {
            return Registry.GetValue(ServerRegistryPath, "InstallationPath", null) as string ?? string.Empty;
        }

        /// <summary>The folder the scope's assemblies and function files (images, libraries) are in.</summary>
        public static string GetTc3ScopeFunctionFolder()
        {
            return Path.GetDirectoryName(typeof(SystemEnvironment).Assembly.Location);
        }
    }
}
