using System;
using System.Globalization;
using System.Linq;
using CalreTra.TcDriveManagerLib;
using Privalix.TcDriveCommon.Systems;

namespace Examples.DriveManager
{
    /// <summary>
    /// Parameters of a project's first drive of the SoE kind (AX5000), online on the stand-in drive:
    /// sets each `IDN=value` (e.g. S-0-0109=2.5), downloads them, uploads them back and prints set
    /// value, value read and the bytes the drive keeps; `password:<command IDN>` checks the
    /// command's password protection, writes the default password the engine offers and checks
    /// again; prints whether the drive may be reset to manufacturer settings.
    /// </summary>
    public class Dm2SoeVerb : IVerb
    {
        public string Name => "dm2soe";
        public string Usage => "<project.tsproj> <ESI folder> <out dir> (IDN=value | password:<command IDN>)...";

        public int Run(string[] args)
        {
            using (var online = new Dm2Online(args[0], args[1], args[2]))
            {
                var parameters = online.Tc.GetOfflineParameterlist();
                SoEData Find(string idn) => parameters.OfType<SoEData>().First(d => d.Index == SoE.GetIDNfromStr(idn));
                var set = args.Skip(3).Where(a => a.Contains('=')).Select(a => a.Split('='))
                    .Select(a => { var d = Find(a[0]); d.SetDisplayValue(0, WhichValue.SetValue, a[1], CultureInfo.InvariantCulture); return d; }).ToList();
                Console.WriteLine("{0}: protocol {1}, online {2}, {3} parameters", online.DriveRef.Data.Name, online.Tc.ProtocalType, online.Tc.IsOnline(), parameters.Count);
                online.Tc.DownloadParameters(set.Cast<ParaData>().ToList(), 0).Wait();
                Console.WriteLine("upload: " + online.Tc.UploadParameters(set.Cast<ParaData>().ToList(), 0).Result);
                int differ = 0;
                foreach (SoEData d in set)
                {
                    string s = d.GetDisplayValue(0, WhichValue.SetValue), a = d.GetDisplayValue(0, WhichValue.ActValue);
                    differ += s == a ? 0 : 1;
                    Console.WriteLine("  {0}: set {1}, read {2}, drive {3}", d.Name, s, a, MailboxFile.Hex(online.Devices.Drive.Read(DriveDevices.Sercos, DriveDevices.Idn(d.Index), d.BitSize / 8)));
                }
                foreach (string cmd in args.Skip(3).Where(a => a.StartsWith("password:")).Select(a => a.Substring(9)))
                {
                    var state = online.Tc.CheckPasswordProtectedAndLevel(parameters, Find(cmd), 0).Result;
                    Console.WriteLine("{0}: level {1}, protected {2}, default password {3}", cmd, state.PasswordProtectedLevel, state.IsPasswordProtected, state.DefaultPassword);
                    Console.WriteLine("write password: " + online.Tc.WritePassword(parameters, state.DefaultPassword, 0).Result);
                    state = online.Tc.CheckPasswordProtectedAndLevel(parameters, Find(cmd), 0).Result;
                    Console.WriteLine("{0}: protected {1}, drive reports '{2}'", cmd, state.IsPasswordProtected, Find("S-0-0267").GetDisplayValue(0, WhichValue.ActValue));
                    differ += state.IsPasswordProtected ? 1 : 0;
                }
                Console.WriteLine("reset to manufacturer settings allowed: " + online.Tc.CanResetToManufacturerSettings(online.DriveRef.Data.Inverter.Channels[0]).Result);
                return differ == 0 ? 0 : 2;
            }
        }
    }
}
