using System;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Privalix.TcDriveCommon.Helper.Exchange;

namespace Examples.DriveManager
{
    /// <summary>
    /// Reads an exchange file (DC links, drives, axes with values and units) as the drive manager
    /// imports it, prints it, writes it to a new file and reads that back.
    /// </summary>
    public class ExchangeVerb : IVerb
    {
        public string Name => "exchange";
        public string Usage => "<exchange.xml> <out.xml>";

        public int Run(string[] args)
        {
            // This is a round trip: the input is read, written to args[1], and args[1] is read
            // back and printed. The printout shows what survives a write and a read, not the input
            // file itself.
            TcMD2TcDM project = Read(args[0]);
            using (var writer = XmlWriter.Create(args[1], new XmlWriterSettings { Indent = true }))
                new XmlSerializer(typeof(TcMD2TcDM)).Serialize(writer, project);
            Print(Read(args[1]));
            return 0;
        }

        public static TcMD2TcDM Read(string file)
        {
            // Comments, processing instructions and whitespace are skipped, so the serializer sees
            // only elements and text.
            var settings = new XmlReaderSettings { IgnoreComments = true, IgnoreProcessingInstructions = true, IgnoreWhitespace = true };
            using (var reader = XmlReader.Create(file, settings))
                return (TcMD2TcDM)new XmlSerializer(typeof(TcMD2TcDM)).Deserialize(reader);
        }

        private static void Print(TcMD2TcDM project)
        {
            var c = CultureInfo.InvariantCulture;
            Console.WriteLine("project " + project.Name);
            foreach (var link in project.DcLinks)
            {
                Console.WriteLine("  DC link {0}: Umain {1}, chopper {2}, supply {3}, infeed {4}", link.Name, link.UMain.ToString(c), link.ChopperThreshold.ToString(c), link.SupplyType, link.InfeedModule);
                foreach (var drive in link.Drives)
                {
                    Console.WriteLine("    drive {0} ({1}), accessories: {2}", drive, drive.UnconfiguredOrderCode, string.Join(", ", drive.Accessories));
                    // A linear axis shows its feed constant, any other axis its gear ratio. A
                    // missing max torque or inertia prints as "-"; a missing speed prints as
                    // empty.
                    foreach (var axis in drive.Channels)
                        Console.WriteLine("      axis {0}: motor {1}, {2}, max speed {3} at the load, {4} at the motor, max torque {5}, max inertia {6}",
                            axis.Name, axis.Motor, axis.HasLinearKinematics ? "feed " + axis.FeedconstantMDDouble.ToString(c) : "gear " + axis.GearRatio.ToString(c),
                            axis.MaxVelocityLoad?.ToString(c), axis.MaxVelocityMotor?.ToString(c), axis.MaxTorque?.ToString(c) ?? "-", axis.MaxInertia?.ToString(c) ?? "-");
                }
            }
        }
    }
}
