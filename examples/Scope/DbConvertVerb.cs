using System;
using TF6420DBSrv.Configuration;

namespace Examples.Scope
{
    /// <summary>Converts a database-server configuration to another file version and writes it.</summary>
    public class DbConvertVerb : IVerb
    {
        public string Name => "dbconvert";
        public string Usage => "<config.xml> <out.xml> <1.0|2.1>";

        public int Run(string[] args)
        {
            var file = new ConfigurationFile();
            if (!file.ReadConfigXML(args[0]))
                return 2;
            // Any argument other than "1.0", including "2.1", targets FileType2_0.
            var target = args[2] == "1.0" ? ConfigurationFile.ConfigurationFileType.FileType1_0 : ConfigurationFile.ConfigurationFileType.FileType2_0;
            file.Config.Convert(file.ConfigFileType, target);
            // FileVersion is stored as the argument text exactly as given.
            file.FileVersion = args[2];
            if (!file.WriteConfigXML(args[1], file.TargetSystem))
                return 2;
            // The written file is read again so that the printed version and model are what is on
            // disk.
            var converted = new ConfigurationFile();
            converted.ReadConfigXML(args[1]);
            Console.WriteLine("{0} -> {1}: version {2}", args[0], args[1], converted.FileVersion);
            Console.Write(DbReadVerb.Describe(converted.Config, converted.ConfigPwd));
            return 0;
        }
    }
}
