using System;
using System.Globalization;
using System.IO;
using CalreTra.TcDriveManagerLib;

namespace Examples.DriveManager
{
    /// <summary>
    /// The speed controller's Kp and Tn that the drive manager suggests for each drive channel of a
    /// project from the channel's motor and load.
    /// </summary>
    public class SuggestVerb : IVerb
    {
        public string Name => "suggest";
        public string Usage => "<project.tsproj> <out dir>";

        public int Run(string[] args)
        {
            Catalogue.Use(true);
            var host = new Dm2Host();
            var logic = host.OpenProject(Path.GetFullPath(args[0]), Path.GetFullPath(args[1]));
            foreach (var drvRef in logic.DMProj.DriveRefs)
            {
                foreach (var channel in drvRef.Data.Inverter.Channels)
                {
                    float kp = 0, tn = 0;
                    bool suggested = logic.GetTwinCATLogic(channel).SuggestVCtrlKpTn(channel, 0, ref kp, ref tn);
                    Console.WriteLine(drvRef.Data.Name + " channel " + channel.ChnId + ": " + (suggested
                        ? "Kp " + kp.ToString("G4", CultureInfo.InvariantCulture) + " A/(rad/s), Tn " + (tn * 1000).ToString("G4", CultureInfo.InvariantCulture) + " ms" : "no suggestion"));
                }
            }
            Dm2Host.CloseProject(logic);
            return 0;
        }
    }
}
