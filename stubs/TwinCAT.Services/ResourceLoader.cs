// Stand-in for the TwinCAT.Services library: loads images embedded in assemblies.
namespace TwinCAT.Services
{
    using System;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using TwinCAT.PlugInFramework;

    public class ResourceLoader : SingletonPlugIn<ResourceLoader>
    {
        public ResourceLoader()
            : base("TwinCAT.ResourceLoader", new Guid("2135f4cb-0d35-47d8-93c0-19c712d134ff"), new Version(1, 0))
        {
        }

        /// <summary>The bitmap stored under the name (or a name ending in "." + name), or null when there is none.</summary>
        public Bitmap LoadBitmapFromManifest(Assembly assembly, string resourceName)
        {
            string name = assembly.GetManifestResourceNames().FirstOrDefault(n => n == resourceName || n.EndsWith("." + resourceName, StringComparison.Ordinal));
            if (name == null)
                return null;
            using (Stream stream = assembly.GetManifestResourceStream(name))
            using (var image = Image.FromStream(stream))
                return new Bitmap(image);
        }
    }
}
