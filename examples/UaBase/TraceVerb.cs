using System;
using System.IO;
using NormeTra.UaBase;

namespace Examples.UaBase
{
    /// <summary>Traces a module to a log file at the level given, and prints the file.</summary>
    public class TraceVerb : IVerb
    {
        public string Name { get { return "trace"; } }
        public string Usage { get { return "<logfile> <level>   register module Example, trace one entry per level, print the file"; } }

        public int Run(string[] args)
        {
            if (args.Length < 2) { Console.Error.WriteLine(Usage); return 1; }
            Console.Write(Write(args[0], (TraceLevel)Enum.Parse(typeof(TraceLevel), args[1])));
            return 0;
        }

        /// <summary>Writes an entry for each level from Error to Data through a file listener; returns the file's text.</summary>
        public static string Write(string logFile, TraceLevel level)
        {
            string path = FilePathUtils.GetAbsoluteFilePath(logFile, new FilePathSettings { ReturnValidButMissing = true });
            TraceFileListener listener = new TraceFileListener() { LogFilePath = path, TimestampFormat = "HH:mm:ss" };
            TraceBase.AddListener(listener);

            try
            {
                int module = TraceBase.InitializeModule(typeof(TraceVerb), "Example");
                TraceBase.SetModuleTraceLevel("Example", level);

                foreach (TraceLevel entryLevel in new[] { TraceLevel.Error, TraceLevel.Warning, TraceLevel.Info, TraceLevel.Data })
                {
                    if (entryLevel <= level) TraceBase.Output(module, entryLevel, "{0} entry", entryLevel);
                }
            }
            finally
            {
                TraceBase.RemoveListener(listener);
            }

            return File.ReadAllText(path);
        }
    }

    /// <summary>Resolves file paths and file names as the configuration of an application does.</summary>
    public class PathVerb : IVerb
    {
        public string Name { get { return "path"; } }
        public string Usage { get { return "<path> <name> <pattern>   absolute path, valid file name, and whether the name matches the pattern"; } }

        public int Run(string[] args)
        {
            if (args.Length < 3) { Console.Error.WriteLine(Usage); return 1; }
            Console.WriteLine("absolute: " + FilePathUtils.GetAbsoluteFilePath(args[0], new FilePathSettings { ReturnValidButMissing = true }));
            Console.WriteLine("file name: " + FilePathUtils.MakeValidFileName(args[1]));
            Console.WriteLine("match: " + Utils.Match(args[1], args[2], false));
            return 0;
        }
    }

    /// <summary>Lists the fields that a UADP network or dataset message mask selects.</summary>
    public class UadpVerb : IVerb
    {
        public string Name { get { return "uadp"; } }
        public string Usage { get { return "network|dataset <mask>   the fields a UADP message with this content mask carries"; } }

        public int Run(string[] args)
        {
            if (args.Length < 2) { Console.Error.WriteLine(Usage); return 1; }
            uint mask = args[1].StartsWith("0x") ? Convert.ToUInt32(args[1].Substring(2), 16) : UInt32.Parse(args[1]);
            Console.WriteLine(args[0] == "network" ? ((UadpNetworkMessageContentMask)mask).ToString() : ((UadpDataSetMessageContentMask)mask).ToString());
            return 0;
        }
    }
}
