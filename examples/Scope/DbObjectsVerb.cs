using System;
using System.IO;
using TF6420DBSrv.Configuration;
using TF6420DBSrv.Configuration.BaseObjects;

namespace Examples.Scope
{
    /// <summary>Serializes each object of a database-server configuration to its own file and reads them back.</summary>
    public class DbObjectsVerb : IVerb
    {
        public string Name => "dbobjects";
        public string Usage => "<config.xml> <outdir>";

        public int Run(string[] args)
        {
            var file = new ConfigurationFile();
            if (!file.ReadConfigXML(args[0]))
                return 2;
            Directory.CreateDirectory(args[1]);
            TF6420ConfigData c = file.Config, back = new TF6420ConfigData();
            // The server settings have no ID, so their file uses 0.
            back.DBSrvSettings = (IServerSettings)RoundTrip(args[1], c.DBSrvSettings, 0);
            foreach (IDatabase o in c.DatabaseList.Values) back.DatabaseList.Add(o.ID, (IDatabase)RoundTrip(args[1], o, o.ID));
            // Devices are keyed by their dictionary key. The other lists are keyed by the object's
            // ID.
            foreach (var p in c.AdsDeviceList) back.AdsDeviceList.Add(p.Key, (IADSDevice)RoundTrip(args[1], p.Value, p.Value.ID));
            foreach (IAutoLogGroup o in c.AutoLogGroupList.Values) back.AutoLogGroupList.Add(o.ID, (IAutoLogGroup)RoundTrip(args[1], o, o.ID));
            foreach (ITable o in c.TableList.Values) back.TableList.Add(o.ID, (ITable)RoundTrip(args[1], o, o.ID));
            foreach (ISymbolList o in c.SymbolsList.Values)
            {
                // The list is round-tripped whole, then each entry is replaced by its own
                // round-tripped symbol.
                var list = (ISymbolList)RoundTrip(args[1], o, o.ID);
                back.SymbolsList.Add(o.ID, list);
                for (int i = 0; i < o.Count; i++)
                    list[i] = (ISymbol)RoundTrip(args[1], o[i], o.ID * 1000 + o[i].ID);
            }
            string model = DbReadVerb.Describe(back, file.ConfigPwd);
            Console.Write(model);
            // The compared text includes passwords, so they must survive the round trip as well.
            Console.WriteLine("same model: " + (model == DbReadVerb.Describe(c, file.ConfigPwd)));
            return 0;
        }

        private static I_DBSrvObject RoundTrip(string dir, I_DBSrvObject obj, uint id)
        {
            // The name is type_id, so two objects with the same type and id write to the same
            // file.
            string path = Path.Combine(dir, obj.Type + "_" + id + ".xml");
            TF6420BaseObjectXMLSerializer.Serialize(path, obj);
            Console.WriteLine(path + ": " + new FileInfo(path).Length + " bytes");
            return TF6420BaseObjectXMLSerializer.Deserialize(path, obj.Type);
        }
    }
}
