using System;
using System.IO;
using TF6420DBSrv.Configuration;
using TF6420DBSrv.Configuration.BaseObjects;

namespace Examples.Scope
{
    /// <summary>Reads a database-server configuration file (format 1.0 or 2.x) and prints its model.</summary>
    public class DbReadVerb : IVerb
    {
        public string Name => "dbread";
        public string Usage => "<config.xml>  (database-server configuration, format 1.0 or 2.x)";

        public int Run(string[] args)
        {
            var file = new ConfigurationFile();
            // Returns exit code 2 on an unreadable file, the same as the other db verbs.
            if (!file.ReadConfigXML(args[0]))
            {
                Console.Error.WriteLine("cannot read " + args[0]);
                return 2;
            }
            Console.WriteLine("file version {0} ({1}), target {2}, by {3}", file.FileVersion, file.ConfigFileType, file.TargetSystem, file.CreatedBy);
            Console.Write(Describe(file.Config, file.ConfigPwd));
            return 0;
        }

        /// <summary>The model of a configuration, one line per object, passwords in plain text.</summary>
        public static string Describe(TF6420ConfigData c, string configPwd)
        {
            // StringWriter formats numbers with the current culture. Models compared in one
            // process still match, but text differs between locales.
            var w = new StringWriter();
            IServerSettings s = c.DBSrvSettings;
            // Other verbs compare this text to check round trips. A field left out here is not
            // checked by those comparisons.
            w.WriteLine("config password '{0}'; log {1} '{2}' max {3}; impersonate {4}; DBNULL {5}; timeouts {6}/{7}; max bytes {8}, string {9}; WSTRING {10}",
                configPwd, s.LogMode, s.LogPath, s.LogMaxLength, s.Impersonate, s.DBNULLAllowed, s.DBConnectionTimeout, s.DBCommandTimeout, s.MaxByteArrayLength, s.MaxStringLength, s.WSTRINGSupportActive);
            foreach (IDatabase db in c.DatabaseList.Values)
            {
                w.WriteLine("database {0} '{1}' {2}: server '{3}' database '{4}' table '{5}' provider '{6}' driver '{7}' port {8} user '{9}' password '{10}' auth {11}",
                    db.ID, db.Name, db.DBType, db.ServerName, db.DatabaseName, db.TableName, db.Provider, db.Driver, db.Port, db.UserID, db.Password, db.Authentication);
                foreach (ConnStringParameter p in db.ParameterList)
                    w.WriteLine("  parameter {0} {1}={2} ({3})", p.ID, p.ParameterName, p.ParameterValue, p.ParameterType);
                // The SSL line is written only when a CA is set. A certificate path or password
                // without a CA goes unprinted.
                if (!string.IsNullOrEmpty(db.SslCa))
                    w.WriteLine("  {0} ca '{1}' certificate '{2}' password '{3}'", db.AuthenticationMechanism, db.SslCa, db.SslCertFilePath, db.SslCertPassword);
            }
            foreach (IADSDevice d in c.AdsDeviceList.Values)
                w.WriteLine("device {0} '{1}': {2}:{3} {4} timeout {5}", d.ID, d.Name, d.DeviceNetID, d.DevicePort, d.ConnectionType, d.Timeout);
            foreach (IAutoLogGroup g in c.AutoLogGroupList.Values)
                w.WriteLine("group {0} '{1}': {2} {3} {4} ring {5} {6} {7} ms; database {8} table {9} device {10} symbols {11}",
                    g.ID, g.Name, g.StartMode, g.WriteDirection, g.WriteMode, g.RingBuffParameter, g.LogMode, g.CycleTime, g.DBID, g.DBTableID, g.ADSDevID, g.SymbolListID);
            foreach (ITable t in c.TableList.Values)
            {
                w.WriteLine("table {0} '{1}' {2} failover '{3}'", t.ID, t.TableName, t.TableMode, t.FailOverTableName);
                foreach (IColumn col in t.Columns)
                    w.WriteLine("  column '{0}' {1} {2} symbol {3}", col.Name, col.Type, col.Mode, col.MappedSymbolID);
            }
            foreach (ISymbolList l in c.SymbolsList.Values)
            {
                w.WriteLine("symbol list {0}:", l.ID);
                foreach (ISymbol sym in l)
                    w.WriteLine("  symbol {0} '{1}' {2} {3}:{4} {5} bits -> '{6}'", sym.ID, sym.Name, sym.DataType, sym.IndexGroup, sym.IndexOffset, sym.BitSize, sym.AllocationName);
            }
            return w.ToString();
        }
    }
}
