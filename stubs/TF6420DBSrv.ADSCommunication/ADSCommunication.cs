// Stand-in for the TF6420 database server's ADS client (TF6420DBSrv.ADSCommunication: TF6420_Config,
// TF6420_SQL, TF6420_DBCreate; .Tc3_Lib_FBs: FB_PLCDBCmd). Each call goes to the server stand-in
// (TF6420Server) at the NetId; errors of the server come back as TcDBSrvException, or as the
// result code where the call returns one (CreateTable).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TF6420DBSrv.Data;
using TwinCAT.Ads;

namespace TF6420DBSrv.ADSCommunication
{
    public class TF6420_Config
    {
        private readonly AmsNetId netId;

        public struct ST_DatabaseInfo
        {
            public uint DBID;
            /// <summary>The connection's name in the configuration.</summary>
            public string DBConnName;
            /// <summary>The database on the database server.</summary>
            public string DBName;
            /// <summary>The kind of database server of the connection.</summary>
            public TF6420DBSrv.Configuration.BaseObjects.E_DatabaseType eDBType;
        }

        public TF6420_Config(AmsNetId netId)
        {
            this.netId = netId;
        }

        /// <summary>The databases of the server's configuration.</summary>
        public List<ST_DatabaseInfo> ReadDBXmlInfo() => TF6420Server.At(netId).ReadDatabases();
    }

    public class TF6420_SQL
    {
        private readonly AmsNetId netId;

        public enum E_SQLCmdType
        {
            eCmd_DeleteTable,
            TABLEDROP = eCmd_DeleteTable
        }

        /// <summary>A column of a table as the server reports it; after ToDatabaseTypesFormat
        /// nLength is the byte size of its values in a record.</summary>
        public struct ST_SchemaValue
        {
            public string sColumnName;
            public AdsDatatypeId DataType;
            public uint nLength;
        }

        /// <summary>A table of a database: schema and name.</summary>
        public struct ST_ObjSchema
        {
            public string sSchema;
            public string sName;

            public override string ToString() => string.IsNullOrEmpty(sSchema) ? sName : sSchema + "." + sName;
        }

        public TF6420_SQL(AmsNetId netId)
        {
            this.netId = netId;
        }

        /// <summary>The SQL text of the command on the table: with generateDeleteCmd the table is
        /// dropped, otherwise its rows are deleted.</summary>
        public static string CreateSQLCmd(E_SQLCmdType type, TF6420_Config.ST_DatabaseInfo dbInfo, ST_ObjSchema table, bool generateDeleteCmd = false)
        {
            return (generateDeleteCmd ? "DROP TABLE " : "DELETE FROM ") + table;
        }

        public void SQLExecute(uint dbid, string sqlCmd) => TF6420Server.At(netId).Execute(dbid, sqlCmd);

        public void SQLReadTableNames(TF6420_Config.ST_DatabaseInfo dbInfo, out List<string> tableNames)
        {
            tableNames = TF6420Server.At(netId).GetTables(dbInfo.DBID).Select(t => t.Name).ToList();
        }

        public void SQLReadTableNames(TF6420_Config.ST_DatabaseInfo dbInfo, out List<ST_ObjSchema> tables)
        {
            tables = TF6420Server.At(netId).GetTables(dbInfo.DBID).Select(t => new ST_ObjSchema { sSchema = string.Empty, sName = t.Name }).ToList();
        }

        /// <summary>The columns of the table, in order.</summary>
        public void SQLReadSchemaTable(uint dbid, string tableName, ref List<ST_SchemaValue> schema)
        {
            schema = TF6420Server.At(netId).GetTable(dbid, tableName).Columns
                .Select(c => new ST_SchemaValue { sColumnName = c.Name, DataType = c.DataType, nLength = (uint)c.Length }).ToList();
        }
    }

    public class TF6420_DBCreate
    {
        private readonly AmsNetId netId;

        /// <summary>A column to create: name, database type, length and extra properties.</summary>
        public struct ColumnInfo
        {
            public string name;
            public string datatype;
            public string len;
            public string property;
        }

        public TF6420_DBCreate(AmsNetId netId)
        {
            this.netId = netId;
        }

        /// <summary>Creates the table; returns 0 or the server's result code (e.g. when it exists).</summary>
        public int CreateTable(uint dbid, string tableName, List<ColumnInfo> columns) => TF6420Server.At(netId).CreateTable(dbid, tableName, columns);
    }
}

namespace TF6420DBSrv.ADSCommunication.Tc3_Lib_FBs
{
    /// <summary>The PLC function block that sends a command with parameters to the server.</summary>
    public class FB_PLCDBCmd : IDisposable
    {
        private readonly AmsNetId netId;

        public enum E_ExpParameterType
        {
            ePT_Empty, ePT_Bool, ePT_Byte, ePT_Int16, ePT_Int32, ePT_Int64, ePT_UInt16, ePT_UInt32, ePT_UInt64,
            ePT_Single, ePT_Double, ePT_DateTime, ePT_STRING, ePT_WSTRING, ePT_Binary, ePT_ByteArray
        }

        /// <summary>A parameter of the command: column name, byte size and type of its value in a record.</summary>
        public struct ST_ExpParameter
        {
            public string sParaName;
            public uint nParaSize;
            public E_ExpParameterType eParaType;

            public ST_ExpParameter(string name, uint size, E_ExpParameterType type)
            {
                sParaName = name;
                nParaSize = size;
                eParaType = type;
            }

            internal bool IsText => eParaType == E_ExpParameterType.ePT_STRING || eParaType == E_ExpParameterType.ePT_WSTRING
                || eParaType == E_ExpParameterType.ePT_ByteArray || eParaType == E_ExpParameterType.ePT_Binary;
        }

        public FB_PLCDBCmd(AmsNetId netId, int timeout)
        {
            this.netId = netId;
            Timeout = timeout;
        }

        public int Timeout { get; }

        /// <summary>Sends the command. "SQLBULK&lt;INSERT&gt;#table" inserts the records of the
        /// stream (laid out as DBDataAdapter writes them, 8-byte alignment) into the table.</summary>
        public void Execute(uint dbid, string cmd, AdsStream data, List<ST_ExpParameter> parameters)
        {
            const string bulkInsert = "SQLBULK<INSERT>#";
            if (cmd == null || !cmd.StartsWith(bulkInsert, StringComparison.OrdinalIgnoreCase))
                throw TF6420Server.Error(TF6420DBSrv.Errors.HRESULT.E_Facility.eTcDBSrv_Internal, 13);
            int[] offsets = DBRecordLayout.Offsets(parameters.Select(p => ((int)p.nParaSize, p.IsText)).ToList(), 8, out int recordSize);
            byte[] bytes = data.ToArray();
            var rows = new List<object[]>();
            for (int r = 0; recordSize > 0 && (r + 1) * recordSize <= bytes.Length; r++)
            {
                var row = new object[parameters.Count];
                for (int i = 0; i < parameters.Count; i++)
                    row[i] = Decode(bytes, r * recordSize + offsets[i], parameters[i]);
                rows.Add(row);
            }
            TF6420Server.At(netId).Insert(dbid, cmd.Substring(bulkInsert.Length), parameters.Select(p => p.sParaName).ToList(), rows);
        }

        private static object Decode(byte[] b, int at, ST_ExpParameter p)
        {
            switch (p.eParaType)
            {
                case E_ExpParameterType.ePT_Bool: return b[at] != 0;
                case E_ExpParameterType.ePT_Byte: return b[at];
                case E_ExpParameterType.ePT_Int16: return BitConverter.ToInt16(b, at);
                case E_ExpParameterType.ePT_UInt16: return BitConverter.ToUInt16(b, at);
                case E_ExpParameterType.ePT_Int32: return BitConverter.ToInt32(b, at);
                case E_ExpParameterType.ePT_UInt32: return BitConverter.ToUInt32(b, at);
                case E_ExpParameterType.ePT_Int64: return BitConverter.ToInt64(b, at);
                case E_ExpParameterType.ePT_UInt64: return BitConverter.ToUInt64(b, at);
                case E_ExpParameterType.ePT_Single: return BitConverter.ToSingle(b, at);
                case E_ExpParameterType.ePT_Double: return BitConverter.ToDouble(b, at);
                case E_ExpParameterType.ePT_DateTime: return DateTime.FromFileTimeUtc(BitConverter.ToInt64(b, at));
                case E_ExpParameterType.ePT_STRING: return DBRecordLayout.ReadText(b, at, (int)p.nParaSize, Encoding.UTF8);
                case E_ExpParameterType.ePT_WSTRING: return DBRecordLayout.ReadText(b, at, (int)p.nParaSize, Encoding.Unicode);
                case E_ExpParameterType.ePT_Binary:
                case E_ExpParameterType.ePT_ByteArray: return b.Skip(at).Take((int)p.nParaSize).ToArray();
                default: return null;
            }
        }

        public void Dispose()
        {
        }
    }
}

namespace TF6420DBSrv.ADSCommunication.TF6420Target
{
    /// <summary>The states that a database server reports.</summary>
    public enum TcDBSrvState
    {
        TC_DB_STATE_INIT,
        TC_DB_STATE_RUNNING,
        TC_DB_STATE_LOGGING,
        TC_DB_STATE_NO_LICENCE,
        TC_DB_STATE_NOT_RESPONDING
    }

    /// <summary>A target with a database server: whether its ADS router and server run, and the server's state.</summary>
    public class DBServerTarget
    {
        public bool AdsRouterRunning { get; set; }

        public bool DBServerRunning { get; set; }

        public TcDBSrvState State { get; set; }
    }
}
