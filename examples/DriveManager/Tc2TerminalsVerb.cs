using System;
using System.IO;
using System.Linq;
using Tc2AIWrapper.SystemManager;

namespace Examples.DriveManager
{
    /// <summary>
    /// Registers the folder as the TwinCAT 2 installation and reads its bus-terminal catalogue
    /// (Io\TcTerminals.xml); prints every terminal with its group, then for each "type:subType" the
    /// terminal's name and the terminals it may be, and for each abbreviation the terminal it names.
    /// </summary>
    public class Tc2TerminalsVerb : IVerb
    {
        public string Name => "tc2terminals";
        public string Usage => "<TwinCAT 2 folder> <type:subType, e.g. 1002:10 | abbreviation, e.g. kl1002>...";

        public int Run(string[] args)
        {
            using (new Tc2Installation(Path.GetFullPath(args[0])))
            {
                TcTerminals terminals = TcTerminals.Instance;
                foreach (TcTerminalType t in terminals.AllTcTerminalTypes)
                    Console.WriteLine("{0}: {1} ({2}:{3}), group '{4}'", t.ecadtpye, t.name, t.type, t.subType, t.groupName);
                foreach (string arg in args.Skip(1))
                {
                    string[] parts = arg.Split(':');
                    if (parts.Length == 2)
                        Console.WriteLine("{0}: name '{1}', may be {2}", arg, terminals.GetTerminalName(uint.Parse(parts[0]), uint.Parse(parts[1])),
                            string.Join(", ", terminals.GetAllPossibleTerminals(parts[0], parts[1]).Cast<TcTerminalType>().Select(t => t.ecadtpye)));
                    else
                    {
                        TcTerminalType t = terminals.GetTerminalFromAbbreviation(arg);
                        Console.WriteLine("{0}: {1}", arg, t.IsEmpty ? "none" : t.ToString());
                    }
                }
            }
            return 0;
        }
    }
}
