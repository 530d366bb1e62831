// Stand-in for the TwinCAT.Services library: what the host application tells its components
// about itself. The values come from the entry assembly; the host may set them.
namespace TwinCAT.Services
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Windows.Forms;
    using TwinCAT.PlugInFramework;

    public class ApplicationInfoService : SingletonPlugIn<ApplicationInfoService>
    {
        private readonly List<FunctionLicenseInfo> _licenseLevels = new List<FunctionLicenseInfo>();

        public ApplicationInfoService()
            : base("TwinCAT.ApplicationInfo", new Guid("4310b69e-1659-4f9a-b5a8-e77fe324390d"), new Version(1, 0))
        {
            Assembly entry = Assembly.GetEntryAssembly() ?? typeof(ApplicationInfoService).Assembly;
            var product = (AssemblyProductAttribute)Attribute.GetCustomAttribute(entry, typeof(AssemblyProductAttribute));
            ProductName = product != null ? product.Product : entry.GetName().Name;
            ProductVersion = entry.GetName().Version;
            ApplicationDirectory = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
            // The runtime that this host runs on; no runtime is installed here, so the host sets it.
            TwinCATVersion = new Version(3, 1, 0, 0);
        }

        public string ProductName { get; set; }
        public Version ProductVersion { get; set; }
        public Version TwinCATVersion { get; set; }
        public string ApplicationDirectory { get; set; }
        public Form MainWindow { get; set; }

        /// <summary>The product's folder under the user's application data; created when missing.</summary>
        public string UserAppDataPath
        {
            get
            {
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ProductName);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>The function licences that this application asks the licence service about.</summary>
        public IList<FunctionLicenseInfo> LicenseLevels
        {
            get { return _licenseLevels.AsReadOnly(); }
        }

        public void SetLicenseLevels(List<FunctionLicenseInfo> licenseLevels)
        {
            _licenseLevels.Clear();
            _licenseLevels.AddRange(licenseLevels);
        }
    }

    /// <summary>A function licence that the application can ask for: its id and function key.</summary>
    public class FunctionLicenseInfo
    {
        public FunctionLicenseInfo(Guid licenseId, string functionKey)
        {
            LicenseId = licenseId;
            FunctionKey = functionKey;
        }

        public Guid LicenseId { get; private set; }
        public string FunctionKey { get; private set; }
    }
}
