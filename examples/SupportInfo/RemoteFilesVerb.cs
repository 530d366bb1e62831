using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TwinCAT.Ads;
using TwinCAT.SupportInfoReport;

namespace Examples.SupportInfo
{
    /// <summary>
    /// Browses a remote target as the remote file dialog does and copies one of its files: the
    /// target (an in-process ADS device at the NetId) has the folder of this machine as drive C:.
    /// Prints the modules, the drives and the entries of the target folder, copies the target
    /// file into outdir.
    /// </summary>
    public class RemoteFilesVerb : IVerb
    {
        public string Name => "remote";
        public string Usage => "<netid> <folder as C:> <target folder, e.g. C:\\Boot> <target file> <outdir>  (browse a target, copy a file)";

        public int Run(string[] args)
        {
            using (new RemoteTarget(args[0], new Dictionary<string, string>() { { "C:", args[1] } }))
            {
                var mdp = new MDPCommunication() { LocalFolder = args[4] };
                if (!mdp.Connect(new AmsNetId(args[0])))
                {
                    Console.WriteLine("the target does not answer");
                    return 2;
                }
                Console.WriteLine("file system object: " + mdp.FileSystemObjectAvailable() + ", disk management: " + mdp.DiskManagementAvailable());
                if (mdp.DriveLetter(out List<string> drives))
                    Console.WriteLine("drives: " + string.Join(", ", drives.Select(d => d.Replace("\\", ""))));
                List<ST_DirInfo> entries;
                try
                {
                    mdp.FileSystemObject(args[2] + "\\*", out entries);
                }
                catch (AdsException e)
                {
                    Console.WriteLine(e.Message);
                    return 2;
                }
                foreach (var entry in entries.OrderBy(e => !e.isDirectory).ThenBy(e => e.Name, StringComparer.Ordinal))
                    Console.WriteLine((entry.isDirectory ? "folder " : "file   ") + args[2] + "\\" + entry.Name);
                bool copied = mdp.CopyFile(args[3]);
                Console.WriteLine("copy " + args[3] + ": " + (copied ? Path.Combine(args[4], args[3].Substring(args[3].LastIndexOf('\\') + 1)) : "failed"));
                return copied ? 0 : 2;
            }
        }
    }
}
