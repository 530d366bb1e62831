using System;
using System.IO;
using TF6420DBSrv.Configuration;

namespace Examples.Scope
{
    /// <summary>Reads a database-server configuration, writes it for a target NetId and reads it back.</summary>
    public class DbWriteVerb : IVerb
    {
        public string Name => "dbwrite";
        public string Usage => "<config.xml> <out.xml> <target ams net id>";

        public int Run(string[] args)
        {
            var file = new ConfigurationFile();
            // Short-circuit: nothing is written if the read fails, and both failures give the same
            // message and code 2.
            if (!file.ReadConfigXML(args[0]) || !file.WriteConfigXML(args[1], args[2]))
            {
                Console.Error.WriteLine("cannot read " + args[0] + " or write " + args[1]);
                return 2;
            }
            Console.Write(File.ReadAllText(args[1]));
            var again = new ConfigurationFile();
            again.ReadConfigXML(args[1]);
            Console.WriteLine();
            Console.WriteLine("read back: version {0}, target {1}", again.FileVersion, again.TargetSystem);
            string model = DbReadVerb.Describe(again.Config, again.ConfigPwd);
            Console.Write(model);
            // Describe leaves out the file version and target, so those are checked only by the
            // line printed above.
            Console.WriteLine("same model: " + (model == DbReadVerb.Describe(file.Config, file.ConfigPwd)));
            return 0;
        }
    }
}
