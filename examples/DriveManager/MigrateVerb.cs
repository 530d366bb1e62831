using System;
using System.IO;
using System.Linq;
using CalreTra.TcDriveManagerLib;

namespace Examples.DriveManager
{
    /// <summary>
    /// Makes a drive manager project from a TwinCAT 3 project whose drives hold the configuration of
    /// the older drive tool: each drive's channels take over its motor, brake, start-up commands and
    /// feedback; prints them with the migration errors, saves the drive files and prints the motors
    /// read back from them.
    /// </summary>
    public class MigrateVerb : IVerb
    {
        public string Name => "migrate";
        public string Usage => "<project.tsproj> <out dir>";

        public int Run(string[] args)
        {
            Catalogue.Use(true);
            var host = new Dm2Host();
            var logic = host.OpenProject(Path.GetFullPath(args[0]), Path.GetFullPath(args[1]));
            foreach (var drvRef in logic.DMProj.DriveRefs)
                Print(drvRef.Data);
            logic.SaveProject(false);
            Console.WriteLine("read back:");
            foreach (var drvRef in logic.DMProj.DriveRefs)
                Print(logic.LoadTcDMDrive(drvRef.FileName));
            return 0;
        }

        private static void Print(TcDMDrive drive)
        {
            foreach (var channel in drive.Inverter.Channels)
            {
                var block = channel.Block[0];
                var motor = block.Motor;
                var error = block.DM1MigrationError;
                Console.WriteLine(drive.Name + " channel " + channel.ChnId + ": motor " + (motor == null ? "none" : motor.DatabaseType.OrderCode
                    + (motor.IsManualInput ? " (manual input)" : "") + ", " + (motor.DatabaseParameters?.Count ?? 0) + " parameters")
                    + ", brake " + (block.Brake?.DatabaseType?.BrakeType.ToString() ?? "none")
                    + ", start-up " + string.Join(" ", motor?.Calc?.CoE?.InitCmds?.Select(c => c.Index + ":" + c.SubIndex + "=" + BitConverter.ToString(c.Data.Value)) ?? new string[0])
                    + ", feedback " + string.Join(" ", block.Feedback?.Select(f => f.DatabaseType.OrderCode + " (" + f.DataSource + ")") ?? new string[0])
                    + (error == null ? "" : ", migration errors: " + string.Join(" ", new[] { error.NoMotorConfigFound ? "no motor" : null, error.NoMotorParametersFound ? "no motor parameters" : null,
                        error.NoFeedback1ParametersFound ? "no feedback parameters" : null, error.NoChannelConfigFound ? "no channel" : null }.Where(e => e != null).DefaultIfEmpty("none"))));
            }
        }
    }
}
