using System;
using System.Linq;
using Privalix.TcDriveCommon.CmdLineArg;
using Privalix.TcDriveCommon.FileFilter;

namespace Examples.DriveManager
{
    /// <summary>
    /// Lists the files of a folder with given suffixes, and with a root element given only the XML
    /// files with that root; the options are parsed by the command-line parser (-h prints help).
    /// </summary>
    public class FilesVerb : IVerb
    {
        public string Name => "files";
        public string Usage => "<folder> [-s .xml|.csv] [-r <root element>] [-a] [-h]";

        public int Run(string[] args)
        {
            var parser = new CmdLineParse(new OptionArg[]
            {
                new ArgumentArg("FOLDER", "folder", "The folder whose files are listed."),
                new VariableArg("SUFFIX", "-s", "suffixes", 1, "File suffixes separated by '|', e.g. .xml|.csv (default .xml).", "--suffix"),
                new VariableArg("ROOT", "-r", "root element", 1, "Only XML files whose first element has this name.", "--root"),
                new FlagArg("ALL", "-a", "subfolders", "Include the subfolders.", "--all"),
            }.ToList()) { ProgramName = "DriveManager files" };
            parser.ParseCmdArgs(args);
            // With -h the help has been printed and nothing is listed.
            if (parser.Options["PARSE_INFO_HELP"].IsSet)
                return 0;
            if (!parser.Options["FOLDER"].IsSet)
            {
                Console.WriteLine("missing argument FOLDER (-h for help)");
                // Exit code 2 marks a usage error, as in the other verbs.
                return 2;
            }
            string folder = System.IO.Path.GetFullPath(parser.Options["FOLDER"].Arguments[0]);
            // A variable option's value is read at index 1, the FOLDER argument's at index 0.
            // Without -s only .xml files are listed.
            string suffix = parser.Options["SUFFIX"].IsSet ? parser.Options["SUFFIX"].Arguments[1] : ".xml";
            bool all = parser.Options["ALL"].IsSet;
            // With -r, the XML filter keeps only files whose first element has that name. Without
            // -r, the suffix alone decides.
            FileFilter filter = parser.Options["ROOT"].IsSet
                ? new XmlFileFilter(folder, suffix, parser.Options["ROOT"].Arguments[1], all)
                : new FileFilter(folder, suffix, all);
            foreach (var name in filter.Filenames)
                Console.WriteLine(name);
            return 0;
        }
    }
}
