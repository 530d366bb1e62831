// Stand-in for the TF6420 database server: the service on the target that the server's ADS client
// (TF6420_Config, TF6420_SQL, TF6420_DBCreate, FB_PLCDBCmd) talks to, and the databases behind it.
// It is an in-process device of the ADS stand-in at the target's NetId (port 21372). It knows the
// databases of its configuration file (the XML that the configurator writes), and keeps per
// database the tables created (columns with their database types) and the rows inserted, in memory.
// It understands the commands the client sends: CREATE (through TF6420_DBCreate), bulk inserts
// ("SQLBULK<INSERT>#table"), "DROP TABLE t" and "DELETE FROM t"; other SQL is refused as not supported.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using TF6420DBSrv.Errors;
using TwinCAT.Ads;

namespace TF6420DBSrv.ADSCommunication
{
    public class TF6420Column
    {
        public string Name { get; internal set; }
        /// <summary>The database type as created ("BigInt", "Float", ...).</summary>
        public string DbType { get; internal set; }
        public int Length { get; internal set; }
        public AdsDatatypeId DataType { get; internal set; }
    }

    public class TF6420Table
    {
        public string Name { get; internal set; }
        public List<TF6420Column> Columns { get; } = new List<TF6420Column>();
        /// <summary>The rows, one value per column (null where none was inserted).</summary>
        public List<object[]> Rows { get; } = new List<object[]>();
    }

    public class TF6420Server : AdsDevice
    {
        public const int ServerPort = 21372;

        /// <summary>Database types the server creates columns of, with the ADS type of their values.</summary>
        private static readonly Dictionary<string, AdsDatatypeId> DbTypes = new Dictionary<string, AdsDatatypeId>(StringComparer.OrdinalIgnoreCase)
        {
            { "BigInt", AdsDatatypeId.ADST_INT64 }, { "Integer", AdsDatatypeId.ADST_INT32 }, { "SmallInt", AdsDatatypeId.ADST_INT16 },
            { "TinyInt", AdsDatatypeId.ADST_UINT8 }, { "Bit", AdsDatatypeId.ADST_BIT }, { "Money", AdsDatatypeId.ADST_REAL64 },
            { "Float", AdsDatatypeId.ADST_REAL64 }, { "Real", AdsDatatypeId.ADST_REAL32 }, { "DateTime", AdsDatatypeId.ADST_INT64 },
            { "NText", AdsDatatypeId.ADST_STRING }, { "NChar", AdsDatatypeId.ADST_STRING }, { "NVarChar", AdsDatatypeId.ADST_STRING },
            { "Text_WSTR", AdsDatatypeId.ADST_WSTRING }, { "Char_WSTR", AdsDatatypeId.ADST_WSTRING }, { "VarChar_WSTR", AdsDatatypeId.ADST_WSTRING },
            { "Image", AdsDatatypeId.ADST_BIGTYPE }, { "Binary", AdsDatatypeId.ADST_BIGTYPE }, { "VarBinary", AdsDatatypeId.ADST_BIGTYPE }
        };

        private readonly object sync = new object();
        private readonly Dictionary<uint, List<TF6420Table>> tables = new Dictionary<uint, List<TF6420Table>>();

        /// <summary>Starts the server on the target with the configuration file it reads its databases from.</summary>
        public TF6420Server(AmsNetId netId, string configurationFile) : base(new AmsAddress(netId, ServerPort), "TcDBSrv")
        {
            ConfigurationFile = configurationFile;
        }

        public string ConfigurationFile { get; set; }

        /// <summary>The server on the target; throws as ADS does when there is none.</summary>
        internal static TF6420Server At(AmsNetId netId)
        {
            var servers = AdsRouter.Devices.OfType<TF6420Server>().ToList();
            var server = servers.FirstOrDefault(s => s.Address.NetId == netId || (netId.IsLocal && s.Address.NetId == AdsRouter.LocalNetId));
            if (server == null)
                throw new AdsErrorException("Target machine not found: " + netId + ":" + ServerPort, AdsErrorCode.TargetMachineNotFound);
            return server;
        }

        internal static TcDBSrvException Error(HRESULT.E_Facility facility, int code) => new TcDBSrvException(new HRESULT(facility, true, code));

        /// <summary>The databases of the configuration file.</summary>
        internal List<TF6420_Config.ST_DatabaseInfo> ReadDatabases()
        {
            return XDocument.Load(ConfigurationFile).Descendants("Database").Select(d => new TF6420_Config.ST_DatabaseInfo
            {
                DBID = uint.Parse(((string)d.Element("DBId") ?? "0").Trim(), CultureInfo.InvariantCulture),
                DBConnName = (string)d.Attribute("Name") ?? string.Empty,
                DBName = (string)d.Element("DBDatabase") ?? string.Empty,
                eDBType = Enum.TryParse((string)d.Element("DBType"), out TF6420DBSrv.Configuration.BaseObjects.E_DatabaseType type) ? type : TF6420DBSrv.Configuration.BaseObjects.E_DatabaseType.None
            }).ToList();
        }

        private List<TF6420Table> Tables(uint dbid)
        {
            if (!ReadDatabases().Any(d => d.DBID == dbid))
                throw Error(HRESULT.E_Facility.eTcDBSrv_Internal, 3);
            if (!tables.TryGetValue(dbid, out var list))
                tables[dbid] = list = new List<TF6420Table>();
            return list;
        }

        /// <summary>The tables of the database (a copy of the list).</summary>
        public List<TF6420Table> GetTables(uint dbid)
        {
            lock (sync) return Tables(dbid).ToList();
        }

        /// <summary>The table; unknown names are refused.</summary>
        public TF6420Table GetTable(uint dbid, string name)
        {
            lock (sync)
            {
                return Tables(dbid).FirstOrDefault(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase))
                    ?? throw Error(HRESULT.E_Facility.eTcDBSrv_Internal, 10);
            }
        }

        /// <summary>Creates the table; 0, or the result code when it exists or a column type is unknown.</summary>
        internal int CreateTable(uint dbid, string name, List<TF6420_DBCreate.ColumnInfo> columns)
        {
            lock (sync)
            {
                List<TF6420Table> list;
                try { list = Tables(dbid); }
                catch (TcDBSrvException e) { return e.ErrorCode.Value; }
                if (string.IsNullOrEmpty(name))
                    return new HRESULT(HRESULT.E_Facility.eTcDBSrv_Internal, true, 10).Value;
                if (list.Any(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase)))
                    return new HRESULT(HRESULT.E_Facility.eTcDBSrv_DB, true, 1).Value;
                var table = new TF6420Table { Name = name };
                foreach (var c in columns)
                {
                    if (c.datatype == null || !DbTypes.TryGetValue(c.datatype, out var type))
                        return new HRESULT(HRESULT.E_Facility.eTcDBSrv_Internal, true, 9).Value;
                    int.TryParse(c.len, NumberStyles.Integer, CultureInfo.InvariantCulture, out int length);
                    table.Columns.Add(new TF6420Column { Name = c.name, DbType = c.datatype, Length = length, DataType = type });
                }
                list.Add(table);
                return 0;
            }
        }

        /// <summary>Carries out "DROP TABLE t" or "DELETE FROM t".</summary>
        internal void Execute(uint dbid, string sql)
        {
            var m = Regex.Match(sql ?? string.Empty, @"^\s*(DROP\s+TABLE|DELETE\s+FROM)\s+(\S+?)\s*;?\s*$", RegexOptions.IgnoreCase);
            if (!m.Success)
                throw Error(HRESULT.E_Facility.eTcDBSrv_Internal, 13);
            lock (sync)
            {
                var table = GetTable(dbid, m.Groups[2].Value);
                if (m.Groups[1].Value.StartsWith("DROP", StringComparison.OrdinalIgnoreCase))
                    Tables(dbid).Remove(table);
                else
                    table.Rows.Clear();
            }
        }

        /// <summary>Appends rows given as values of the named columns.</summary>
        internal void Insert(uint dbid, string tableName, IList<string> columnNames, IEnumerable<object[]> rows)
        {
            lock (sync)
            {
                var table = GetTable(dbid, tableName);
                var index = columnNames.Select(n => table.Columns.FindIndex(c => string.Equals(c.Name, n, StringComparison.OrdinalIgnoreCase))).ToArray();
                if (index.Any(i => i < 0))
                    throw Error(HRESULT.E_Facility.eTcDBSrv_Internal, 2);
                foreach (var values in rows)
                {
                    var row = new object[table.Columns.Count];
                    for (int i = 0; i < index.Length; i++)
                        row[index[i]] = ToColumnValue(values[i], table.Columns[index[i]].DataType);
                    table.Rows.Add(row);
                }
            }
        }

        private static object ToColumnValue(object value, AdsDatatypeId type)
        {
            if (value == null || value is byte[] || value is string)
                return value;
            switch (type)
            {
                case AdsDatatypeId.ADST_INT64: return Convert.ToInt64(value);
                case AdsDatatypeId.ADST_INT32: return Convert.ToInt32(value);
                case AdsDatatypeId.ADST_INT16: return Convert.ToInt16(value);
                case AdsDatatypeId.ADST_UINT8: return Convert.ToByte(value);
                case AdsDatatypeId.ADST_BIT: return Convert.ToBoolean(value);
                case AdsDatatypeId.ADST_REAL64: return Convert.ToDouble(value);
                case AdsDatatypeId.ADST_REAL32: return Convert.ToSingle(value);
                default: return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }
    }
}
