using System;
using System.Linq;
using System.Windows.Forms;
using TwinCAT.BaseUI;
using TwinCAT.PlugInFramework;
using TwinCAT.Services;

namespace Examples.Scope
{
    /// <summary>Shows the About box of the named product and version with the licence state that the licence service reports.</summary>
    public class AboutVerb : IVerb
    {
        public string Name => "about";
        public string Usage => "<product name> <version> [snapshot.png]";

        public int Run(string[] args)
        {
            // Name and version are set on the shared service before the dialog is created.
            ApplicationInfoService info = SingletonPlugIn<ApplicationInfoService>.Instance;
            info.ProductName = args[0];
            // Version needs two to four numeric components: "3.1" parses, while "3" throws
            // ArgumentException.
            info.ProductVersion = new Version(args[1]);
            using (var about = new AboutDialog())
            {
                about.Show();
                // Gives the shown dialog time to process its messages before its texts are read.
                Ui.Pump(500);
                Console.WriteLine("title: '{0}'", about.Text);
                // ToString(3) throws ArgumentException if the TwinCAT version has fewer than three
                // components.
                Console.WriteLine("product: '{0}', version: '{1}', TwinCAT: {2}", about.ProductName, about.VersionText, info.TwinCATVersion.ToString(3));
                Console.WriteLine("licence: '{0}', licensed: {1}", about.SerialKeyText, SingletonPlugIn<LicenseService>.Instance.IsProductLicensed);
                // Without a third argument, null is passed as the snapshot path.
                Ui.Save(about, args.Length > 2 ? args[2] : null);
            }
            return 0;
        }
    }
}
