using System;
using System.IO;
using System.Threading;
using CalreTra.TcDriveManagerLib;

namespace Examples.DriveManager
{
    /// <summary>
    /// Times commands as the engine does (each "name:ms" is started, runs for the milliseconds and
    /// is stopped; a name may repeat), writes the report CSV and prints it.
    /// </summary>
    public class StopwatchVerb : IVerb
    {
        public string Name => "stopwatch";
        public string Usage => "<out.csv> <command:ms>...";

        public int Run(string[] args)
        {
            for (int i = 1; i < args.Length; i++)
            {
                string[] command = args[i].Split(':');
                DMStopWatch.Start(command[0]);
                Thread.Sleep(int.Parse(command[1]));
                DMStopWatch.Stop(command[0]);
            }
            DMStopWatch.WriteReportFile(args[0]);
            Console.Write(File.ReadAllText(args[0]));
            return 0;
        }
    }
}
