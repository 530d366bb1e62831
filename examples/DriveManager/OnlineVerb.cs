using System;
using System.IO;
using CalreTra.TcDriveManagerLib;

namespace Examples.DriveManager
{
    /// <summary>
    /// Takes the first drive of a TwinCAT project online against the stand-in devices (system
    /// service, EtherCAT master, drive), prints its state, then requests each slave state given
    /// (e.g. 8 for OP) and prints the state read back.
    /// </summary>
    public class OnlineVerb : IVerb
    {
        public string Name => "dm2online";
        public string Usage => "<project.tsproj> [slave state...]";

        public int Run(string[] args)
        {
            Catalogue.Use(true);
            args[0] = Path.GetFullPath(args[0]);
            var solution = new XaeSolution();
            solution.Open(args[0]).StartRestartTwinCAT();
            var logic = new DriveLogic(solution, Path.GetDirectoryName(Path.GetFullPath(args[0])), null);
            var master = logic.GetEtherCATMasters(args[0])[0];
            TcDMDrive drive = logic.GetDriveRefsFromTwinCATEtherCATMaster(args[0], master, false)[0].Data;
            using (new DriveDevices(drive))
            {
                TwinCATLogic tc = logic.GetTwinCATLogic(drive);
                tc.UpdateTcSysState(drive).Wait();
                Console.WriteLine("{0} ({4}, ready {5}): protocol {1}, online {2}, state {3}", drive.Name, tc.ProtocalType, tc.IsOnline(), tc.ReadSlaveState().Result, drive.TcLink.TcPrjPath, tc.IsReady);
                foreach (string state in args)
                {
                    if (!ushort.TryParse(state, out ushort s)) continue;
                    Console.WriteLine("write state {0}: error {1}, read back {2}", s, tc.WriteSlaveState(s).Result, tc.ReadSlaveState().Result);
                }
                bool online = tc.IsOnline();
                logic.ResetTwinCATLogic(drive);
                return online ? 0 : 2;
            }
        }
    }
}
