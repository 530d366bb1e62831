using System;
using System.IO;
using System.Linq;
using Tc2AIWrapper;
using Tc2AIWrapper.EtherCAT;

namespace Examples.DriveManager
{
    /// <summary>
    /// Registers the folder as the TwinCAT 2 installation and loads the EtherCAT product catalogue of
    /// its Io\EtherCAT folder (or of the cache written before, when the files are unchanged); prints
    /// the latest device of each product, then for each type name or identity whether the catalogue
    /// holds it, its latest device and the Profibus GSD file of that product name.
    /// </summary>
    public class Tc2CatalogVerb : IVerb
    {
        public string Name => "tc2catalog";
        public string Usage => "<TwinCAT 2 folder> <type name, e.g. EL1008-0000-0016 | V2_P3F03052_R100000 | BK3150>...";

        public int Run(string[] args)
        {
            using (new Tc2Installation(Path.GetFullPath(args[0])))
            {
                PrivalixProducts products = PrivalixProducts.Instance;
                Console.WriteLine("cache {0}: {1} file(s)", Path.Combine(products.GetTcEcadImportAppDataPath(), "PrivalixProducts.xml"), products.CheckFiles.Count);
                foreach (EtherCATBox box in products.LatestEtherCATList)
                    Console.WriteLine("{0} {1}: {2}; hides {3}; ports {4}", box.Type.Text, box.Type.ProductRevision, box.Name,
                        string.Join(", ", box.HideTypes.Select(h => h.ProductRevision)), string.Join(", ", box.Ports.Select(p => p.PhysicPort + ":" + p.PhysicType + " " + p.Label)));
                foreach (string type in args.Skip(1))
                {
                    EtherCATBox latest = products.LookupLatestEtherCATBox(type);
                    Console.WriteLine("{0}: in catalogue {1}, latest {2}, GSD {3}", type, products.ContainsEtherCATBox(type),
                        latest == null ? "none" : latest.Type.ProductRevision, products.GetProfibusBoxGsdFullpath(type));
                }
            }
            return 0;
        }
    }
}
