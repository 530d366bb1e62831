using System;
using System.Globalization;
using Tc2AIWrapper;

namespace Examples.DriveManager
{
    /// <summary>
    /// Converts EtherCAT type names of a vendor to product code and revision and back, and
    /// product code and revision (hex, "code:revision") to the type name, as the catalogue does.
    /// </summary>
    public class ProdCodeVerb : IVerb
    {
        public string Name => "prodcode";
        public string Usage => "<vendor id> <type name, e.g. EL1008-0020 | hex code:revision, e.g. 3F03051:14>...";

        public int Run(string[] args)
        {
            int vendor = int.Parse(args[0]);
            int result = 0;
            for (int i = 1; i < args.Length; i++)
            {
                string[] parts = args[i].Split(':');
                long code, revision;
                if (parts.Length == 2)
                {
                    code = long.Parse(parts[0], NumberStyles.HexNumber);
                    revision = long.Parse(parts[1], NumberStyles.HexNumber);
                }
                else if (!PrivalixProducts.ConvertStringToProductCode(vendor, args[i], out code, out revision))
                {
                    Console.WriteLine("{0}: no type name of vendor {1}", args[i], vendor);
                    result = 2;
                    continue;
                }
                string name = PrivalixProducts.ConvertProductCodeToString((int)code, (int)revision, 0, vendor);
                Console.WriteLine("{0}: product code 0x{1:X8}, revision 0x{2:X8} ({2}), type name '{3}'", args[i], code, revision, name);
            }
            return result;
        }
    }
}
