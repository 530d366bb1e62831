/*
 * Installs a one-time AppDomain.AssemblyResolve handler that looks for assemblies the runtime
 * could not load, in folders next to this assembly. AssemblyResolver.Initialize takes the
 * directory of this assembly and, under a double-checked lock, creates one AssemblyResolverBase
 * for it, whose constructor subscribes the handler; later calls return true without doing
 * anything. The concrete subclass is chosen by process bitness and only supplies the "x86" or
 * "x64" folder name. On each resolve request the handler tries four folder layouts in a fixed
 * order and accepts a file only when its version equals the requested version.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
namespace CalreTra.TcDriveManager
{
    static class AssemblyResolver
    {
        private static readonly object SYNC_ROOT = new object();

        /// <summary>
        /// Set once by Initialize and null until then, so InstancePath returns null before a
        /// successful initialization.
        /// </summary>
        private static AssemblyResolverBase Instance
        {
            get;
            set;
        }
        internal static bool IsInitialized
        {
            get;
            private set;
        }
        internal static string InstancePath
        {
            get
            {
                return Instance?.DirectoryPath;
            }
        }
        /// <summary>
        /// Returns false without setting IsInitialized when the assembly's directory does not
        /// exist, so a later call tries again. The second IsInitialized check inside the lock keeps
        /// two racing callers from creating two resolvers and subscribing the handler twice.
        /// </summary>
        internal static bool Initialize()
        {

            if (IsInitialized)
            {
                return true;
            }
            lock (SYNC_ROOT)
            {
                if (IsInitialized)
                {
                    return true;
                }
                var path = Path.GetDirectoryName(typeof(AssemblyResolver).Assembly.Location);
                if (!Directory.Exists(path))
                {
                    return false;
                }
                Instance = AssemblyResolverBase.CreateInstance(path);
                IsInitialized = true;
            }
            return true;
        }

    }
	public abstract class AssemblyResolverBase
	{
        static string ASSEMBLY_VARIANTS_DIR = "AssemblyVariants";
		public string DirectoryPath { get; }
		protected abstract string ArchitectureFolder { get; }
		protected AssemblyResolverBase(string path)
		{
			DirectoryPath = path;
			AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
		}

		private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
		{
			var assemblyName = new AssemblyName(args.Name);
			return
				LoadFromVersionFolder(assemblyName) ??
				LoadFromGlobalFolder(assemblyName) ??
				LoadFromArchitectureFolder(assemblyName) ??
				LoadFromVersionedArchitectureFolder(assemblyName);
		}
        /// <summary>
        /// A request that carries no version skips the variant folders entirely. The four-part
        /// folder is tried before the three-part one, and a file found in either is loaded before
        /// its version is compared.
        /// </summary>
        private Assembly LoadFromVersionFolder(AssemblyName assemblyName)
        {
            if (assemblyName.Version == null)
            {
                return null;
            }

            var path = string.Empty;
            path = Path.Combine(DirectoryPath, ASSEMBLY_VARIANTS_DIR, assemblyName.Name ?? "", "V" + assemblyName.Version.ToString(4), assemblyName.Name + ".dll");

            if (File.Exists(path))
            {
                var assembly = Assembly.LoadFrom(path);

                if (assembly != null && assembly.GetName().Version == assemblyName.Version)
                {
                    return assembly;
                }
            }

            path = Path.Combine(DirectoryPath, ASSEMBLY_VARIANTS_DIR, assemblyName.Name ?? "", "V" + assemblyName.Version.ToString(3), assemblyName.Name + ".dll");

            if (File.Exists(path))
            {
                var assembly = Assembly.LoadFrom(path);

                if (assembly != null && assembly.GetName().Version == assemblyName.Version)
                {
                    return assembly;
                }
            }
            return null;
        }
		private Assembly LoadFromGlobalFolder(AssemblyName assemblyName)
		{
			var path = Path.Combine(DirectoryPath, assemblyName.Name + ".dll");
			if (File.Exists(path))
			{
				var assembly = Assembly.LoadFrom(path);

				if (assembly != null && assembly.GetName().Version == assemblyName.Version)
				{
					return assembly;
				}
			}
			return null;
		}
		/// <summary>
		/// Probes &lt;base&gt;\x86 or &lt;base&gt;\x64, depending on the subclass, with the same
		/// exact-version test as the other probes.
		/// </summary>
		protected Assembly LoadFromArchitectureFolder(AssemblyName assemblyName)
		{
			var path = Path.Combine(DirectoryPath, ArchitectureFolder, assemblyName.Name + ".dll");
			if (File.Exists(path))
			{
				var assembly = Assembly.LoadFrom(path);

				if (assembly != null && assembly.GetName().Version == assemblyName.Version)
				{
					return assembly;
				}
			}
			return null;
		}
		protected Assembly LoadFromVersionedArchitectureFolder(AssemblyName assemblyName)
		{
            if (assemblyName.Version == null)
            {
                return null;
            }

            var path = string.Empty;
            path = Path.Combine(DirectoryPath, ASSEMBLY_VARIANTS_DIR, assemblyName.Name ?? "", "V" + assemblyName.Version.ToString(4), ArchitectureFolder, assemblyName.Name + ".dll");

            if (File.Exists(path))
            {
                var assembly = Assembly.LoadFrom(path);

                if (assembly != null && assembly.GetName().Version == assemblyName.Version)
                {
                    return assembly;
                }
            }

            path = Path.Combine(DirectoryPath, ASSEMBLY_VARIANTS_DIR, assemblyName.Name ?? "", "V" + assemblyName.Version.ToString(3), ArchitectureFolder, assemblyName.Name + ".dll");

            if (File.Exists(path))
            {
                var assembly = Assembly.LoadFrom(path);

                if (assembly != null && assembly.GetName().Version == assemblyName.Version)
                {
                    return assembly;
                }
            }
            return null;
		}

		/// <summary>
		/// Environment.Is64BitProcess picks the subclass, so the architecture folder follows the
		/// bitness of the running process.
		/// </summary>
		public static AssemblyResolverBase CreateInstance(string path)
		{
			return Environment.Is64BitProcess ? (AssemblyResolverBase)new AssemblyResolverX64(path) : new AssemblyResolverX86(path);
		}
	}
	class AssemblyResolverX86 : AssemblyResolverBase
	{
		public AssemblyResolverX86(string path) : base(path)
		{
		}
		protected override string ArchitectureFolder => "x86";
	}
	class AssemblyResolverX64 : AssemblyResolverBase
	{
		public AssemblyResolverX64(string path) : base(path)
		{
		}

		protected override string ArchitectureFolder => "x64";
	}
}
