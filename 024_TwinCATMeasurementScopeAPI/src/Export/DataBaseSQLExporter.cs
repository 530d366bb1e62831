using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Formatters;
using System.Threading;
using System.Xml.Serialization;
using TF6420DBSrv.ADSCommunication;
using static TF6420DBSrv.ADSCommunication.TF6420_SQL;
using TF6420DBSrv.Data;
using TF6420DBSrv.Errors;
using TwinCAT.Ads;
using TwinCAT.Measurement.Scope.API.Helper;
using TwinCAT.Measurement.Scope.API.Properties;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.ScopeClient;

namespace TwinCAT.Measurement.Scope.API.Export
{
    /// <summary>
    /// Represents a Exporter to write data over SQL to the TwinCAT Database Server
    /// </summary>
    internal class DataBaseSQLExporter : DataBaseExporter
    {
        /// <summary>
        /// ADS-Address of the TwinCAT DataBase Server
        /// </summary>
        private AmsNetId AmsNetId;
        /// <summary>
        /// Selects which of the server's configured databases receives the data; InitParams throws
        /// if the server does not list this ID.
        /// </summary>
        private uint DataBaseID;
        /// <summary>
        /// When set, a new table is always created, under a numbered title if the configured one
        /// already exists.
        /// </summary>
        private bool CreateNewTables;
        /// <summary>
        /// When set, an existing table with the configured title is dropped before the existence
        /// check, so it gets recreated.
        /// </summary>
        private bool OverwriteTables;
        /// <summary>
        /// Informationen about the Data Base
        /// </summary>
        private TF6420_Config.ST_DatabaseInfo dbo;

        /// <summary>
        /// Mapping from Db-Data-Types to Column-Types
        /// </summary>
        private readonly string[] _columnTypes = new string[]
        {
            "BigInt",
            "Integer",
            "SmallInt",
            "TinyInt",
            "Bit",
            "Money",
            "Float",
            "Real",
            "DateTime",
            "NText",
            "NChar",
            "Image",
            "NVarChar",
            "Binary",
            "VarBinary",
            "Text_WSTR",
            "Char_WSTR",
            "VarChar_WSTR"
        };
        /// <summary>
        /// Mapping from Db-Data-Types to Column-Types Length
        /// </summary>
        private readonly int[] _columnLength = new int[]
        {
            8, //LINT                          
            4, //DINT
            2, //INT
            1, //SINT
            1, //BOOL
            8, //DEZIMAL
            8, //LREAL
            4, //REAL
            8, //DATETIME
            255, //STRING
            1, //CHAR
            255, //BINARY_Big
            255, //VARCHAR
            255, //BINARY_Small
            255, //VARBINARY
            255, //WSTRING
            255, //WCHAR
            255 //WVARCHAR
        };

        /// <summary>
        /// ColumnDataTypes
        /// </summary>
        private enum ColumnDataTypes
        {
            /// <summary>
            /// The numeric order must match _columnTypes and _columnLength, which are indexed by
            /// the cast value of this enum.
            /// </summary>
            LINT, //0
            DINT, //1
            INT, //2
            SINT, //3
            BOOL, //4
            DEZIMAL, //5
            LREAL, //6
            REAL, //7
            DATETIME, //8
            STRING, //9
            CHAR, //10
            BINARY_Big, //11
            VARCHAR, //12
            BINARY_Small, //13
            VARBINARY, //14
            WSTRING, //15
            WCHAR, //16
            WVARCHAR //17
        }

        /// <summary>
        /// Creates a new Instance of <see cref="DataBaseSQLExporter"/>
        /// </summary>
        /// <param name="ExportKonfig">Configuration for the Export</param>
        /// <param name="activeClient">The instance of the scope.</param>
        public DataBaseSQLExporter(ExportConfiguration ExportKonfig, TcAdsScopeClient activeClient) : base(ExportKonfig, activeClient)
        {
            
        }

        /// <summary>
        /// Initializes the parameter for Exporting
        /// </summary>
        /// <param name="DBProperties">Parameter for exporting</param>
        protected override void InitParams(DataBaseProperties DBProperties)
        {
            // Base parameters are set first; the checks below depend on the net ID and database ID
            // copied here.
            base.InitParams(DBProperties);

            // Display name only, in the form "<AmsNetId> ID: <id>"; it is not used to address the
            // server.
            DataBaseName = $"{DBProperties.AmsNetId} ID: {DBProperties.DataBaseID}";
            CreateNewTables = DBProperties.CreateTables;
            OverwriteTables = DBProperties.OverwriteTables;

            AmsNetId = DBProperties.AmsNetId;
            DataBaseID = DBProperties.DataBaseID;

            TF6420_Config SQLConnectionConfig = new TF6420_Config(AmsNetId);
            List<TF6420_Config.ST_DatabaseInfo> lDB = SQLConnectionConfig.ReadDBXmlInfo();
            // Failing here, before any table work, keeps a missing database from surfacing later
            // as a table creation error.
            if(!lDB.Any(x => x.DBID == (DataBaseID)))
                throw new InvalidOperationException(String.Format(Resource.DataBaseSQLExporter_InitParams_DataBase_with_ID__0__not_connected_to_DataBase_Server___1__, DataBaseID, AmsNetId));
            
            // If the server lists the ID more than once, the first entry is used.
            dbo = lDB.First(x => x.DBID == (DataBaseID)); ;

            DBProperties.ValidateTables(true);
        }

        /// <summary>
        /// Creates a new DataBase Table
        /// </summary>
        /// <param name="table">Scope-Configuration</param>
        /// <returns></returns>
        protected override Tuple<DataBaseExportTable, List<Tuple<DisplayGroup, AutoResetEvent, int>>, uint> CreateTable(DataBaseTableDefinition table)
        {
            List<Tuple<DisplayGroup, AutoResetEvent, int>> lExpParam;
            List<ClientChannel> lChannels;
            List<int> lOffsets;
            uint StructSize;
            List<Scope2DataType> DataTypes;

            // The data types collected here decide the column types and drive the schema
            // comparison against an existing table.
            CreateLists(table, out lExpParam, out lChannels, out lOffsets, out StructSize, out DataTypes);
            
            string tableTitle;
            // The title may come back with a numeric suffix, so the export table must be built
            // with tableTitle, not table.Title.
            CreateTable(ref table, DataTypes, out tableTitle);

            // StructSize is passed in the SampleTime position; the export table multiplies its
            // block length by this value.
            DataBaseSqlExportTable exportTable  = new DataBaseSqlExportTable(StartTime, EndTime, lExpParam, lChannels, lOffsets, DataBaseID, tableTitle, AmsNetId, StructSize);
            return new Tuple<DataBaseExportTable, List<Tuple<DisplayGroup, AutoResetEvent, int>>, uint>(exportTable, lExpParam, StructSize);
        }

        /// <summary>
        /// Drops at most one table: the first listed name that matches with or without the "dbo."
        /// prefix.
        /// </summary>
        private void DeleteTable(string TableName, TF6420_SQL sql, TF6420_Config.ST_DatabaseInfo dbInfo)
        {
            List<TF6420_SQL.ST_ObjSchema> ObjList;
            sql.SQLReadTableNames(dbInfo, out ObjList);
            foreach (TF6420_SQL.ST_ObjSchema ObjSchema in ObjList)
            {
                // A bare title also matches a listed "dbo.<title>", so tables under the default
                // schema are found without it.
                if (!MatchTable(TableName, ObjSchema))
                    continue;

                string SQLCmd = TF6420_SQL.CreateSQLCmd(TF6420_SQL.E_SQLCmdType.TABLEDROP, dbInfo, ObjSchema);
                sql.SQLExecute(dbInfo.DBID, SQLCmd);
                break;
            }
        }

        /// <summary>
        /// The comparison is exact and case sensitive against the schema's string form.
        /// </summary>
        private bool MatchTable(string TableName, TF6420_SQL.ST_ObjSchema schema)
        {
            string shortTitle = schema.ToString();

            return shortTitle == TableName || shortTitle == "dbo." + TableName;
        }

        /// <summary>
        /// Creates the definition Table of the Data Base Table
        /// </summary>
        /// <param name="table">Configuration of the table as scope</param>
        /// <param name="DataTypes">Data-Types of values</param>
        /// <param name="usedTitle">Return used Title</param>
        private void CreateTable(ref DataBaseTableDefinition table, List<Scope2DataType> DataTypes, out string usedTitle)
        {
            try
            {
                usedTitle = table.Title;

                TF6420_SQL sql = new TF6420_SQL(AmsNetId);

                // Dropping first means the next name read no longer holds the title, so the table
                // is recreated under its own name and not renamed.
                if (OverwriteTables)
                    DeleteTable(table.Title, sql, dbo);

                List<String> TableTitles;
                sql.SQLReadTableNames(dbo, out TableTitles);

                // An existing table is reused only if creation is not forced and its columns match
                // in count, order, name and type.
                if (CreateNewTables || !ContainsTable(TableTitles, table.Title)  || !ValidateTable(table, DataTypes))
                {
                    // Only a clash needs a new title; a missing table is created under the
                    // configured title.
                    if (ContainsTable(TableTitles, table.Title))
                        usedTitle = GetFreeTitle(table.Title, TableTitles.Union(Tables.Select(x => x.Title)).ToList());

                    AddTableToDataBase(table, DataTypes, usedTitle);
                }
            }
            catch (Exception ex)
            {
                // Wraps every failure with the table title while keeping the inner exception.
                throw new Exception(String.Format(Resource.DataBaseSQLExporter_CreateTable_Error_while_Creating_Table__0_____1__, table.Title, ex.Message), ex);
            }
        }

        /// <summary>
        /// Determines if the list of tables contains a certain table
        /// </summary>
        /// <param name="tables">The total list of tables.</param>
        /// <param name="newTableName">The new table name.</param>
        /// <returns>bool</returns>
        public bool ContainsTable(List<string> tables, string newTableName)
        {
            // Tables may be listed with or without the "dbo." schema prefix, so both forms count
            // as a match.
            return tables.Contains(newTableName) || tables.Contains("dbo." + newTableName);
        }

        /// <summary>
        /// Validate the table settings 
        /// </summary>
        /// <param name="table"></param>
        /// <param name="dataTypes"></param>
        private bool ValidateTable(DataBaseTableDefinition table, List<Scope2DataType> dataTypes)
        {
            TF6420_SQL sql = new TF6420_SQL(AmsNetId);

            List<TF6420_SQL.ST_SchemaValue> schema = new List<TF6420_SQL.ST_SchemaValue>();

            // Columns are compared by position, so a table with the same columns in another order
            // fails validation.
            sql.SQLReadSchemaTable(DataBaseID, table.Title, ref schema);

            // if schema number of colmuns is wrong dont bother checking the rest.
            if (schema.Count != dataTypes.Count)
                return false;

            for (int i = 0; i < schema.Count; i++)
            {
                // Assumes table.Columns has at least as many entries as dataTypes, which the count
                // check above does not verify.
                if (((ST_SchemaValue)schema[i]).sColumnName != table.Columns[i].Title)
                    return false;

                // Unsigned scope types map to signed columns, so the column read back is compared
                // by the column type both map to; a column no scope type maps to never matches.
                Scope2DataType columnType = ((ST_SchemaValue)schema[i]).DataType.ToScopeDataType();
                if (columnType == Scope2DataType.VOID || Scope2ToColumnDataType(columnType) != Scope2ToColumnDataType(dataTypes[i])) 
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Add the new table to the data base
        /// </summary>
        /// <param name="table">Configuration of the table as scope</param>
        /// <param name="DataTypes">Data-Types of values</param>
        /// <param name="TableTitle">Title of the new Data Base Table</param>
        private void AddTableToDataBase(DataBaseTableDefinition table, List<Scope2DataType> DataTypes, string TableTitle)
        {
            TF6420_DBCreate createTable = new TF6420_DBCreate(AmsNetId);

            List<TF6420_DBCreate.ColumnInfo> lInfos = new List<TF6420_DBCreate.ColumnInfo>();
            // Column names come from table.Columns by the same index as DataTypes, so both lists
            // must be in the same order.
            for (int i = 0; i < DataTypes.Count; i++)
            {
                TF6420_DBCreate.ColumnInfo info = new TF6420_DBCreate.ColumnInfo()
                {
                    name = table.Columns[i].Title,
                    datatype = _columnTypes[(int)Scope2ToColumnDataType(DataTypes[i])],
                    len =_columnLength[(int)Scope2ToColumnDataType(DataTypes[i])].ToString(),
                    property = ""
                };

                lInfos.Add(info);
            }

            int nErrorID = createTable.CreateTable(DataBaseID, TableTitle, lInfos);
            // A nonzero return is turned into an HRESULT message; no partial table is cleaned up
            // here.
            if (nErrorID != 0)
            {
                ErrorMessage m = new ErrorMessage();
                throw new Exception(m.GetErrorMsg(new HRESULT(nErrorID)));
            }

        }

        /// <summary>
        /// Mapps a <see cref="Scope2DataType"/> to Column-Data-Type
        /// </summary>
        /// <param name="type">Scope2-Data-Type</param>
        /// <returns>Associated DataBase-Data-Type</returns>
        private ColumnDataTypes Scope2ToColumnDataType(Scope2DataType type)
        {
            // Unsigned types share the signed column of the same width, e.g. UDINT goes into a
            // 4-byte Integer column; any other type throws.
            switch (type)
            {
                case Scope2DataType.BIT:
                    return ColumnDataTypes.BOOL;
                case Scope2DataType.INT16:
                    return ColumnDataTypes.INT;
                case Scope2DataType.INT32:
                    return ColumnDataTypes.DINT;
                case Scope2DataType.INT64:
                    return ColumnDataTypes.LINT;
                case Scope2DataType.INT8:
                    return ColumnDataTypes.SINT;
                case Scope2DataType.REAL32:
                    return ColumnDataTypes.REAL;
                case Scope2DataType.REAL64:
                    return ColumnDataTypes.LREAL;
                case Scope2DataType.UINT16:
                    return ColumnDataTypes.INT;
                case Scope2DataType.UINT32:
                    return ColumnDataTypes.DINT;
                case Scope2DataType.UINT64:
                    return ColumnDataTypes.LINT;
                case Scope2DataType.UINT8:
                    return ColumnDataTypes.SINT;
                default:
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Gets new Title
        /// </summary>
        /// <param name="RefTitle">Title to rename</param>
        /// <param name="UsedTitles">Titles to ignore</param>
        /// <returns>New Title</returns>
        private string GetFreeTitle(string RefTitle, List<string> UsedTitles)
        {
            // Numbering starts at 1, e.g. "Temp" becomes "Temp_1", or "Temp_2" if "Temp_1" is also
            // taken.
            int i = 1;
            string NewTitle;


            do
            {
                NewTitle = $"{RefTitle}_{i++}";
            }
            while (ContainsTable(UsedTitles, NewTitle));

            return NewTitle;
        }

    }
}
