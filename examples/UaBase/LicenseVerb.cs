using System;
using System.IO;
using System.Xml.Serialization;
using NormeTra.UaBase;

namespace Examples.UaBase
{
    /// <summary>Issues a licence for a product of its own, saves it to a file, loads and validates it.</summary>
    public class LicenseVerb : IVerb
    {
        public string Name { get { return "license"; } }
        public string Usage { get { return "<dir> <owner>   make a product key, save a licence for <owner> to <dir>/license.xml, load and validate it"; } }

        public int Run(string[] args)
        {
            if (args.Length < 2) { Console.Error.WriteLine(Usage); return 1; }
            string productKey = NewProductKey(Path.Combine(args[0], "product"));
            string file = Path.Combine(args[0], "license.xml");
            Save(productKey, args[1], file);

            EncryptedLicense loaded = ApplicationLicenseManager.LoadLicenses(file);
            ApplicationLicense license = new LicensedProduct(loaded.ProductKey).ValidateLicence(loaded.EncryptedData);
            Console.WriteLine("loaded: " + license.GetStatusString());
            Console.WriteLine("process licence: " + (ApplicationLicenseManager.GetAvailableLicense() == null ? "none" : "found"));
            return 0;
        }

        /// <summary>A product key: the PKCS#12 file of a new self-signed product certificate, as Base64.</summary>
        public static string NewProductKey(string storePath)
        {
            ICertificate certificate = CertificateVerb.Create(storePath, "Example Product");
            using (DirectoryCertificateStore store = new DirectoryCertificateStore(storePath, false))
            {
                return Convert.ToBase64String(File.ReadAllBytes(store.GetPrivateKeyFilePath(certificate.Thumbprint)));
            }
        }

        /// <summary>Signs a server licence for the owner with the product's key and saves it.</summary>
        public static void Save(string productKey, string owner, string file)
        {
            ApplicationLicense.XmlData data = new ApplicationLicense.XmlData()
            {
                ProductId = "Example Product",
                OwnerName = owner,
                Features = new[] { new ApplicationLicense.Feature() { name = "ServerSDK", isEnabled = true } }
            };

            MemoryStream xml = new MemoryStream();
            new XmlSerializer(typeof(ApplicationLicense.XmlData)).Serialize(xml, data);
            xml.Position = 0;

            EncryptedLicense encrypted = new LicensedProduct(productKey).EncryptLicense(ApplicationLicense.Deserialize(xml));
            ApplicationLicenseManager.SaveLicence(file, encrypted);
        }
    }
}
