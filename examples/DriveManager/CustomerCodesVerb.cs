using System;
using System.IO;
using System.Linq;
using CalreTra.TcDriveBase.Models;

namespace Examples.DriveManager
{
    /// <summary>
    /// Keeps a customer's own order codes for order codes of the catalogue: reads the customer
    /// order code file (a new one if it is missing), sets the codes given, writes the file, reads
    /// it back, exports it to CSV and imports that CSV again. The file is read with the
    /// deserialization that CustomerOrderCodes.ReadXmlFile runs: that method also names WPF's
    /// message box for its error messages, so Mono cannot compile it.
    /// </summary>
    public class CustomerCodesVerb : IVerb
    {
        public string Name => "customercodes";
        public string Usage => "<codes.xml> <out.csv> [order code=customer code[/group] ...]";

        public int Run(string[] args)
        {
            Catalogue.Use(true);
            var codes = File.Exists(args[0]) ? Read(args[0])
                : new CustomerOrderCodes { OrderCodeDefinition = new CustomerOrderCodesOrderCodeDefinition[0] };
            foreach (var pair in args.Skip(2).Select(a => a.Split('=')))
            {
                var customer = pair[1].Split('/');
                var configuration = Catalogue.Configure(pair[0]);
                codes.SetOrderCode(new CustomerOrderCodesOrderCodeDefinition
                {
                    PrivalixOrderCode = pair[0],
                    GeneralPrivalixOrderCode = configuration?.GeneralOrderCode,
                    CustomerOrderCode = customer[0],
                    Group = customer.Length > 1 ? customer[1] : null,
                });
            }
            codes.WriteXmlFile(args[0]);
            var read = Read(args[0]);
            foreach (var definition in read.OrderCodeDefinition)
                Console.WriteLine(read.LookupOrderCode(definition.PrivalixOrderCode));
            var csv = read.ExportCSV();
            var separator = ";";
            File.WriteAllLines(args[1], new[] { string.Join(separator, csv.HeaderLine) }.Concat(csv.Select(line => string.Join(separator, line))));
            Console.Write(File.ReadAllText(args[1]));
            var imported = CustomerOrderCodes.ImportCSV(args[1]);
            Console.WriteLine("imported from CSV: {0} order codes", imported.OrderCodeDefinition.Length);
            return 0;
        }

        public static CustomerOrderCodes Read(string file)
        {
            return (CustomerOrderCodes)Privalix.TcDriveCommon.Helper.XmlUtil.DeserializeXmlFile(file, typeof(CustomerOrderCodes), false);
        }
    }
}
