using System;
using System.Xml;
using TF6420DBSrv.Configuration;
using TF6420DBSrv.Configuration.BaseObjects;
using TF6420DBSrv.Errors;
using TwinCAT.Ads;

namespace Examples.Scope
{
    /// <summary>Edits a database-server configuration file in place, reading it again after each step.</summary>
    public class DbEditVerb : IVerb
    {
        public string Name => "dbedit";
        public string Usage => "<config.xml> <step>...  (db:id:name:type:server:database:user:password, dev:id:name:netid:port, pwd:id:password, del:id, get:id)";

        public int Run(string[] args)
        {
            var file = new ConfigurationFile();
            if (!file.ReadConfigXML(args[0]))
                return 2;
            for (int i = 1; i < args.Length; i++)
            {
                // Fields are split on ':', so no field may itself contain a colon. Every step
                // needs an id in the second field, and an unknown step kind only re-reads the
                // file.
                string[] p = args[i].Split(':');
                uint id = uint.Parse(p[1]);
                switch (p[0])
                {
                    case "db":
                        // An empty password turns authentication off.
                        var db = new Database { ID = id, Name = p[2], DBType = (E_DatabaseType)Enum.Parse(typeof(E_DatabaseType), p[3]),
                            ServerName = p[4], DatabaseName = p[5], UserID = p[6], Password = p[7], Authentication = p[7] != "" };
                        file.AddDatabaseConfig(db);
                        break;
                    case "dev":
                        file.AddADSDeviceConfig(new ADSDevice { ID = id, Name = p[2], DeviceNetID = new AmsNetId(p[3]), DevicePort = uint.Parse(p[4]) });
                        break;
                    case "pwd":
                        // The file is freshly loaded from disk because AddPassword takes the
                        // document and its path.
                        var doc = new XmlDocument();
                        doc.Load(args[0]);
                        file.AddPassword(id, p[2], ref doc, args[0], true);
                        break;
                    case "del":
                        file.DeleteDatabase(id);
                        break;
                    case "get":
                        // A lookup failure arrives as TcDBSrvException and is printed with its
                        // code instead of ending the run.
                        try
                        {
                            IDatabase found = file.Config.DatabaseList[id];
                            Console.WriteLine("database {0}: '{1}' password '{2}'", id, found.Name, found.Password);
                        }
                        catch (TcDBSrvException e)
                        {
                            Console.WriteLine("database {0}: {1} (code {2})", id, e.Message, e.ErrorCode.Code);
                        }
                        break;
                }
                // The file is re-read after each step so the next step starts from the file on
                // disk. The result is ignored.
                file.ReadConfigXML(args[0]);
            }
            Console.Write(DbReadVerb.Describe(file.Config, file.ConfigPwd));
            return 0;
        }
    }
}
