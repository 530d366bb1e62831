using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using EtherCATMailboxGateway;
using Privalix.TcMbxGateway;

namespace Examples.DriveManager
{
    /// <summary>
    /// Starts the mailbox gateway stand-in at the gateway address of the settings with the slave
    /// objects of a file (`coe slave index sub hex...` and `soe slave drive idn hex...` lines).
    /// </summary>
    public static class MailboxFile
    {
        /// <summary>The gateway settings as the drive manager's dialog gives them, here on the loopback.</summary>
        public static MbxGatewaySettings Settings() =>
            new MbxGatewaySettings { LocalIP = IPAddress.Parse("127.0.0.2"), GatewayIP = IPAddress.Parse("127.0.0.1") };

        public static GatewayDevice Start(string file, MbxGatewaySettings settings)
        {
            var device = new GatewayDevice(settings.GatewayIP);
            foreach (string[] f in File.ReadAllLines(file).Select(l => l.Trim()).Where(l => l.Length > 0 && l[0] != '#')
                .Select(l => l.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)))
            {
                byte[] value = Hex(string.Concat(f.Skip(4)));
                if (f[0] == "coe")
                    device.SetCoE(Number<ushort>(f[1]), Number<ushort>(f[2]), Number<byte>(f[3]), value);
                else
                    device.SetSoE(Number<ushort>(f[1]), Number<byte>(f[2]), Number<ushort>(f[3]), value);
            }
            return device;
        }

        /// <summary>
        /// Starts the stand-in with the file's objects (args[0]), opens the gateway as the drive
        /// manager does and runs each operation (args[2..], fields split at ':') on the slave at
        /// args[1]; an operation that fails or throws gives exit code 2.
        /// </summary>
        public static int Run(string[] args, Func<MbxGatewayAccess, string[], bool> operation)
        {
            MbxGatewaySettings settings = Settings();
            int rc = 0;
            using (Start(args[0], settings))
            {
                var gateway = new MbxGateway(settings.LocalIP, settings.GatewayIP);
                var access = new MbxGatewayAccess(gateway, Number<ushort>(args[1]));
                Console.WriteLine("gateway {0} ready: {1}", settings.GatewayIP, new ENIManager(gateway).IsMailBoxGateWayReady());
                foreach (string op in args.Skip(2))
                {
                    Console.Write(op + ": ");
                    try
                    {
                        if (!operation(access, op.Split(':')))
                            rc = 2;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                        rc = 2;
                    }
                }
                gateway.Disconnect();
            }
            return rc;
        }

        public static T Number<T>(string text) => (T)Convert.ChangeType(text.StartsWith("0x")
            ? long.Parse(text.Substring(2), NumberStyles.HexNumber) : long.Parse(text), typeof(T));

        public static byte[] Hex(string text)
        {
            text = text.Replace(" ", "");
            return Enumerable.Range(0, text.Length / 2).Select(i => Convert.ToByte(text.Substring(2 * i, 2), 16)).ToArray();
        }

        public static string Hex(byte[] bytes) => bytes == null ? "null" : BitConverter.ToString(bytes).Replace("-", " ");
    }
}
