/*
 * Exports measurement channels from a source into database tables through a TF6420 database server
 * reached over ADS. InitChannels groups the selected channels by sample time into one table per
 * distinct sample time. It then creates, reuses or replaces each table according to the configured
 * mode, and precomputes its block length, schema, parameter list and packed row size. WriteData
 * then reads rows per table, reshapes them to match the table's time column, buffers them and
 * sends each full block as a bulk insert through WriteDataADS, flushing the rest at the end.
 * CreatedTables is the state shared by all these steps, so InitChannels must run before WriteData.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Threading;
using TwinCAT.Ads;
using TF6420DBSrv.ADSCommunication;
using TF6420DBSrv.Data;
using TF6420DBSrv.DatabaseTypes;
using TwinCAT.IoT.Communication;
using System.Text.RegularExpressions;
using TF6420DBSrv.ADSCommunication.Tc3_Lib_FBs;
using System.Collections.ObjectModel;
using static TF6420DBSrv.ADSCommunication.TF6420_SQL;

namespace TwinCAT.Measurement.Export.Utilities
{
    /// <summary>
    /// Pull-only sink: CanPull is true, CanPush is false, and the push methods WriteDataColumn and
    /// WriteDataRow throw NotSupportedException.
    /// </summary>
    public class SqlSink : ISink, IDisposable
    {
        readonly AmsNetId NetID;
        readonly uint DBID;
        /// <summary>
        /// May be null or empty from the configuration, in which case Init replaces it with the
        /// source name; every table name is derived from it.
        /// </summary>
        string BaseTableName = null;
        readonly TableMode Mode = TableMode.Create;
        readonly bool IncludeTime = false;

        /// <summary>
        /// One entry per distinct channel sample time, holding that table's name, channels, row
        /// buffer and insert parameters; empty until InitChannels runs.
        /// </summary>
        Dictionary<ulong /*SampleTime*/, TableInfo> CreatedTables = new Dictionary<ulong, TableInfo>();        
        /// <summary>
        /// Caps the rows sent in one bulk insert; MaxSamplesPerBlock caps rows times columns.
        /// Example: 5 channels plus time give 6 columns, 12000 / 6 = 2000 rows; 10 channels plus
        /// time give 11 columns, 12000 / 11 = 1090 rows.
        /// </summary>
        const int MaxRowCount = 2000;
        const int MaxSamplesPerBlock = 12000;

        public SqlSink(SqlSinkConfiguration Configuration)
        {
            NetID = Configuration.NetID;
            DBID = Configuration.DBID;
            BaseTableName = Configuration.TableName;
            Mode = Configuration.Mode;
            IncludeTime = Configuration.IncludeTime;
        }

        /// <summary>
        /// Concatenates the channels of every table in CreatedTables; public WriteData hands this
        /// array to Source.InitRead, so it is empty if InitChannels has not run.
        /// </summary>
        IChannel[] AllChannels
        {
            get
            {
                List<IChannel> channels = new List<IChannel>();
                foreach (var tInfo in CreatedTables.Values)
                {
                    channels.AddRange(tInfo.Channels);
                }
                return channels.ToArray();
            }
        }

        #region ISink implementation

        double _Progress;
        public double Progress
        {
            get { return _Progress; }

            set
            {
                // Raises ProgressChanged only when the value really changes, so repeated equal
                // percentages cause no events.
                if (_Progress != value)
                {
                    _Progress = value;
                    OnProgressChanged();
                }
            }
        }
        public event EventHandler ProgressChanged;

        private void OnProgressChanged()
        {
            if (ProgressChanged != null)
                ProgressChanged(this, EventArgs.Empty);
        }

        public bool CanPull
        {
            get { return true; }
        }

        public bool CanPush
        {
            get { return false; }
        }

        public int CanHandleColumn
        {
            get { return 0; }
        }

        public int CanHandleRow
        {
            get { return 1; }
        }

        public int RowCount
        {
            get { return 1; }
        }

        /// <summary>
        /// Yields a single configuration made of all the source's channels, not only the selected
        /// ones.
        /// </summary>
        public IEnumerable<IChannel[]> GetRowConfigurations(ISource Source)
        {
            var ch = Source.Channels.ToArray();
            yield return ch;
        }

        public void Init(ReadOnlyCollection<IProperty> GlobalProperties, string SourceName)
        {
            // A configured table name wins; the source name is only a fallback.
            if (string.IsNullOrEmpty(BaseTableName))
            {
                BaseTableName = SourceName;
            }
        }

        /// <summary>
        /// Builds one TableInfo per sample time and makes sure a matching table exists before any
        /// data is written. Table names are read from the server once here and used for every
        /// existence check below.
        /// </summary>
        public void InitChannels(ISource source)
        {
            TF6420_Config tf6420_Config = new TF6420_Config(this.NetID);
            List<TF6420DBSrv.ADSCommunication.TF6420_Config.ST_DatabaseInfo> list = tf6420_Config.ReadDBXmlInfo();
            // Fails early if the configured DBID is not among the databases the server reports.
            if (!list.Any((TF6420DBSrv.ADSCommunication.TF6420_Config.ST_DatabaseInfo x) => x.DBID == this.DBID))
            {
                throw new InvalidOperationException(string.Format("DataBase with ID {0} not connected to DataBase Server {1}", this.DBID, this.NetID));
            }
            TF6420_Config.ST_DatabaseInfo dbInfo = list.First((TF6420DBSrv.ADSCommunication.TF6420_Config.ST_DatabaseInfo x) => x.DBID == this.DBID);
            TF6420_SQL _SQL = new TF6420_SQL(this.NetID);
            List<string> allTableNames;
            _SQL.SQLReadTableNames(dbInfo, out allTableNames);


            //Channels are in the same Groupe --> Only one table with basename
            if (source.SelectedChannels.Select(x => x.SampleTime).Distinct().Count() == 1)
            {
                // Exactly one distinct sample time guarantees at least one channel, so
                // FirstOrDefault is not null here. With no selected channels the count is 0, the
                // else branch adds nothing, and CreatedTables stays empty.
                CreatedTables.Add(source.SelectedChannels.FirstOrDefault().SampleTime, new TableInfo(BaseTableName));
            }
            else
            {
                foreach (var channel in source.SelectedChannels)
                {
                    //Channel is not in Dictionary
                    if (!CreatedTables.ContainsKey(channel.SampleTime))
                    {
                        //Generate new Tablename based on Groupename
                        TimeSpan timeSpan = TimeSpan.FromTicks((long)(channel.SampleTime));
                        // Treats SampleTime as TimeSpan ticks of 100 ns. Examples: 5000 ticks give
                        // "500_µs"; 100000 ticks (10 ms) give "10_ms"; 15000000 ticks (1.5 s) have
                        // Milliseconds 500, so they give "1500_ms"; 10000000 ticks give "1_s";
                        // 600000000 ticks (60 s) have Seconds 0, so they give "1_m".
                        string postfix = String.Empty;
                        if (timeSpan.Ticks < 10000)
                            postfix = String.Format("{0}_µs", timeSpan.Ticks / 10);
                        else if (timeSpan.Milliseconds != 0)
                            postfix = String.Format("{0}_ms", timeSpan.TotalMilliseconds);
                        else if (timeSpan.Seconds != 0)
                            postfix = String.Format("{0}_s", timeSpan.TotalSeconds);
                        else
                            postfix = String.Format("{0}_m", timeSpan.TotalMinutes);

                        // For example a base name "Data" and a 10 ms group yield the table
                        // "Data_10_ms".
                        CreatedTables.Add(channel.SampleTime, new TableInfo(BaseTableName + "_" + postfix));
                    }
                }
            }

            // Each TableInfo is a reference object, so the assignments below update the entries
            // stored in CreatedTables.
            foreach (var tableInfo in CreatedTables.ToList())
            {
                // The order of SelectedChannels becomes the column order, which MatchValueColumns
                // later relies on when appending.
                var channelList = new ReadOnlyCollection<IChannel>(source.SelectedChannels.Where(x => x.SampleTime == tableInfo.Key).ToList());

                #region Create Table
                // ContainsTable accepts the name with or without a "dbo." prefix.
                if (ContainsTable(allTableNames, tableInfo.Value.TableName))
                {
                    switch (Mode)
                    {
                        // Keeps the existing table and writes to a new one with a numeric suffix.
                        // The changed TableName is what the schema read and every later insert
                        // use.
                        case TableMode.Create:
                            string newTableName = tableInfo.Value.TableName;
                            FindFreeTableName(allTableNames, ref newTableName);
                            CreateTable(newTableName, channelList);
                            tableInfo.Value.TableName = newTableName;
                            break;
                        // Appends only if the existing columns match this channel layout;
                        // otherwise it falls through to Create and writes to a suffixed new table.
                        case TableMode.CreateOrAppend:
                            if (MatchTableConfig(tableInfo.Value.TableName, channelList, _SQL))
                            {
                                break;
                            }
                            else
                            {
                                goto case TableMode.Create;
                            }                            
                        // Drops the existing table and recreates it under the same name with the
                        // current layout.
                        case TableMode.Overwrite:
                            DeleteTable(tableInfo.Value.TableName, _SQL, dbInfo);
                            CreateTable(tableInfo.Value.TableName, channelList);
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    // No table of that name exists, so it is created under the computed name.
                    CreateTable(tableInfo.Value.TableName, channelList);
                }
                #endregion

                #region InitData
                // Row width in columns, used to derive BlockLength. Example: 3 channels without
                // time give 3 columns, 12000 / 3 = 4000, capped to MaxRowCount 2000.
                int rowSize = channelList.Count + (IncludeTime ? 1 : 0);
                int maxBlockSize = MaxSamplesPerBlock / rowSize;
                tableInfo.Value.BlockLength = maxBlockSize > MaxRowCount ? MaxRowCount : maxBlockSize;
                #endregion

                List<ST_SchemaValue> val = null;
                // The schema is read back from the database, so the buffer and parameters follow
                // the table's real columns, including an appended table's existing ones.
                _SQL.SQLReadSchemaTable(DBID, tableInfo.Value.TableName, ref val);

                #region Init Data to Buffer
                // The row buffer is preallocated for one block; WriteData adds rows and
                // WriteDataADS empties it.
                tableInfo.Value.DataInfo = new DBDataInfo(val.ToDatabaseTypesFormat(), new List<object[]>(tableInfo.Value.BlockLength));

                #region FB_PLCDBCmd
                tableInfo.Value.ParaList = new List<FB_PLCDBCmd.ST_ExpParameter>();
                // One insert parameter per schema column, in schema order. GetDbSize gives 0 for
                // types it does not list, such as strings.
                foreach (var item in tableInfo.Value.DataInfo.Schema)
                {
                    tableInfo.Value.ParaList.Add(new FB_PLCDBCmd.ST_ExpParameter(item.sColumnName, GetDbSize(item.DataType), ToDbDataType(item.DataType)));
                }
                // Packed byte size of one row; WriteDataADS multiplies it by the buffered row
                // count to size the send buffer.
                tableInfo.Value.StructSize = GetStructSize(tableInfo.Value.ParaList);
                #endregion
                #endregion

                // Stored last; WriteData and AllChannels read the channels from here.
                tableInfo.Value.Channels = channelList.ToList();
            }
        }

        /// <summary>
        /// The &amp;&amp; chain checks the column count first, so MatchValueColumns only indexes
        /// within a list whose length fits the channel count.
        /// </summary>
        private bool MatchTableConfig(string TableName, ReadOnlyCollection<IChannel> Channels, TF6420_SQL sql)
        {
            var targetStruct = new List<ST_SchemaValue>();
            sql.SQLReadSchemaTable(DBID, TableName, ref targetStruct);

            return MatchColumCount(Channels, targetStruct) && MatchTimeColumn(targetStruct[0]) && MatchValueColumns(targetStruct, Channels);
        }

        private bool MatchColumCount(ReadOnlyCollection<IChannel> Channels, List<ST_SchemaValue> val)
        {
            // Example: 3 channels with IncludeTime need exactly 4 columns; without it, exactly 3.
            return (val.Count - Channels.Count) == (IncludeTime ? 1 : 0);
        }

        private bool MatchTimeColumn(ST_SchemaValue val)
        {
            // With a time column, the first column must be a 64-bit integer, the type CreateTable
            // gives "Time" (BigInt).
            return !IncludeTime || val.DataType == AdsDatatypeId.ADST_INT64;
        }

        private bool MatchValueColumns(List<ST_SchemaValue> val, ReadOnlyCollection<IChannel> Channels)
        {
            // Skips the time column; column x + add is compared with channel x, so a table with
            // the same columns in another order does not match.
            var add = IncludeTime ? 1 : 0;
            for (int x = 0; x < Channels.Count; x++)
            {
                if (!MatchValueColumn(val[x + add], Channels[x]))
                    return false;
            }
            return true;
        }

        private bool MatchValueColumn(ST_SchemaValue val, IChannel Channel)
        {
            // CreateTable writes the cleaned name, and an unsigned channel into the signed column of
            // its width, so the types are compared by their column type.
            TypeCode columnType = ToTypeCode(val.DataType);
            // The name check and the Empty guard run first, so column types such as strings return
            // false instead of reaching TypeCodeToColumnDataType, which throws for them. Example:
            // a UInt16 channel and an INT16 column both map to INT and match.
            return (val.sColumnName == RemoveIllegalCharacters(Channel.FullName)) && columnType != TypeCode.Empty && TypeCodeToColumnDataType(columnType) == TypeCodeToColumnDataType(Channel.TypeCode);
        }

        /// <summary>
        /// Maps a schema column's ADS type to the parameter type sent with the bulk insert. INT8
        /// and UINT8 both become ePT_Byte; unlisted types become ePT_Empty.
        /// </summary>
        private static FB_PLCDBCmd.E_ExpParameterType ToDbDataType(AdsDatatypeId DataType)
        {
            switch (DataType)
            {
                case AdsDatatypeId.ADST_VOID:
                    return FB_PLCDBCmd.E_ExpParameterType.ePT_Empty;
                case AdsDatatypeId.ADST_INT8:
                    return FB_PLCDBCmd.E_ExpParameterType.ePT_Byte;
                case AdsDatatypeId.ADST_UINT8:
                    return FB_PLCDBCmd.E_ExpParameterType.ePT_Byte;
                case AdsDatatypeId.ADST_INT16:
                    return FB_PLCDBCmd.E_ExpParameterType.ePT_Int16;
                case AdsDatatypeId.ADST_UINT16:
                    return FB_PLCDBCmd.E_ExpParameterType.ePT_UInt16;
                case AdsDatatypeId.ADST_INT32:
                    return FB_PLCDBCmd.E_ExpParameterType.ePT_Int32;
                case AdsDatatypeId.ADST_UINT32:
                    return FB_PLCDBCmd.E_ExpParameterType.ePT_UInt32;
                case AdsDatatypeId.ADST_INT64:
                    return FB_PLCDBCmd.E_ExpParameterType.ePT_Int64;
                case AdsDatatypeId.ADST_UINT64:
                    return FB_PLCDBCmd.E_ExpParameterType.ePT_UInt64;
                case AdsDatatypeId.ADST_REAL32:
                    return FB_PLCDBCmd.E_ExpParameterType.ePT_Single;
                case AdsDatatypeId.ADST_REAL64:
                    return FB_PLCDBCmd.E_ExpParameterType.ePT_Double;
                case AdsDatatypeId.ADST_BIGTYPE:
                    return FB_PLCDBCmd.E_ExpParameterType.ePT_Binary;
                case AdsDatatypeId.ADST_STRING:
                    return FB_PLCDBCmd.E_ExpParameterType.ePT_STRING;
                case AdsDatatypeId.ADST_WSTRING:
                    return FB_PLCDBCmd.E_ExpParameterType.ePT_WSTRING;
                case AdsDatatypeId.ADST_BIT:
                    return FB_PLCDBCmd.E_ExpParameterType.ePT_Bool;
                case AdsDatatypeId.ADST_MAXTYPES:
                    return FB_PLCDBCmd.E_ExpParameterType.ePT_ByteArray;
                default:
                    return FB_PLCDBCmd.E_ExpParameterType.ePT_Empty;
            }
        }

        /// <summary>
        /// Fixed byte width of each numeric or bit column. Every other type returns 0 and so adds
        /// nothing to the row size in GetStructSize.
        /// </summary>
        internal static UInt32 GetDbSize(AdsDatatypeId DataType)
        {
            switch (DataType)
            {
                case AdsDatatypeId.ADST_INT8:
                case AdsDatatypeId.ADST_UINT8:
                case AdsDatatypeId.ADST_BIT:
                    return 1;
                case AdsDatatypeId.ADST_INT16:
                case AdsDatatypeId.ADST_UINT16:
                    return 2;
                case AdsDatatypeId.ADST_INT32:
                case AdsDatatypeId.ADST_REAL32:
                case AdsDatatypeId.ADST_UINT32:
                    return 4;
                case AdsDatatypeId.ADST_REAL64:
                case AdsDatatypeId.ADST_INT64:
                case AdsDatatypeId.ADST_UINT64:
                    return 8;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Each value's ordinal indexes _columnTypes and _columnLength, so all three lists must
        /// keep the same order.
        /// </summary>
        internal enum ColumnDataTypes
        {
            LINT,
            DINT,
            INT,
            SINT,
            BOOL,
            DEZIMAL,
            LREAL,
            REAL,
            DATETIME,
            STRING,
            CHAR,
            BINARY_Big,
            VARCHAR,
            BINARY_Small,
            VARBINARY,
            WSTRING,
            WCHAR,
            WVARCHAR
        }

        /// <summary>
        /// SQL type name for each ColumnDataTypes ordinal, e.g. DINT (1) gives "Integer".
        /// </summary>
        private string[] _columnTypes = new string[]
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
        /// Column length for the same ordinal, e.g. DINT (1) gives 4 and LINT (0) gives 8.
        /// </summary>
        private int[] _columnLength = new int[]
        {
            8,
            4,
            2,
            1,
            1,
            8,
            8,
            4,
            8,
            255,
            1,
            255,
            255,
            255,
            255,
            255,
            255,
            255
        };

        /// <summary>
        /// Converts a schema column type to a TypeCode for comparison with channel types; any type
        /// not listed, including strings, gives Empty.
        /// </summary>
        private TypeCode ToTypeCode(AdsDatatypeId dataType)
        {
            switch (dataType)
            {
                case AdsDatatypeId.ADST_VOID:
                    return TypeCode.Empty;
                case AdsDatatypeId.ADST_INT8:
                    return TypeCode.SByte;
                case AdsDatatypeId.ADST_UINT8:
                    return TypeCode.Byte;
                case AdsDatatypeId.ADST_INT16:
                    return TypeCode.Int16;
                case AdsDatatypeId.ADST_UINT16:
                    return TypeCode.UInt16;
                case AdsDatatypeId.ADST_INT32:
                    return TypeCode.Int32;
                case AdsDatatypeId.ADST_UINT32:
                    return TypeCode.UInt32;
                case AdsDatatypeId.ADST_INT64:
                    return TypeCode.Int64;
                case AdsDatatypeId.ADST_UINT64:
                    return TypeCode.UInt64;
                case AdsDatatypeId.ADST_REAL32:
                    return TypeCode.Single;
                case AdsDatatypeId.ADST_REAL64:
                    return TypeCode.Double;
                case AdsDatatypeId.ADST_BIT:
                    return TypeCode.Boolean;
                default:
                    return TypeCode.Empty;
            }
        }

        /// <summary>
        /// Signed and unsigned types of the same width share a column type, e.g. UInt32 and Int32
        /// both become DINT ("Integer"). Any other code, such as String or Decimal, throws, which
        /// aborts table creation or matching.
        /// </summary>
        private ColumnDataTypes TypeCodeToColumnDataType(System.TypeCode type)
        {
            switch (type)
            {
                case TypeCode.Boolean:
                    return ColumnDataTypes.BOOL;                    
                case TypeCode.Int16:
                    return ColumnDataTypes.INT;                    
                case TypeCode.Int32:
                    return ColumnDataTypes.DINT;                    
                case TypeCode.Int64:
                    return ColumnDataTypes.LINT;                    
                case TypeCode.Byte:
                    return ColumnDataTypes.SINT;                    
                case TypeCode.Single:
                    return ColumnDataTypes.REAL;                    
                case TypeCode.Double:
                    return ColumnDataTypes.LREAL;                    
                case TypeCode.UInt16:
                    return ColumnDataTypes.INT;                    
                case TypeCode.UInt32:
                    return ColumnDataTypes.DINT;                    
                case TypeCode.UInt64:
                    return ColumnDataTypes.LINT;                    
                case TypeCode.SByte:
                    return ColumnDataTypes.SINT;                    
                default:
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Builds the column list, with an optional "Time" BigInt first and then one column per
        /// channel in the given order, and creates the table in one server call.
        /// </summary>
        void CreateTable(string TableName, ReadOnlyCollection<IChannel> Channels)
        {
            TF6420_DBCreate tf6420_DBCreate = new TF6420_DBCreate(NetID);
            List<TF6420_DBCreate.ColumnInfo> ColumnInfoList = new List<TF6420_DBCreate.ColumnInfo>();

            if (IncludeTime)
            {
                var timeinfo = new TF6420_DBCreate.ColumnInfo
                {
                    name = "Time",
                    datatype = _columnTypes[0],
                    len = _columnLength[0].ToString(),
                    property = "",
                };
                ColumnInfoList.Add(timeinfo);
            }

            foreach (var channel in Channels)
            {
                var newtableInfo = new TF6420_DBCreate.ColumnInfo
                {
                    name = GetFreeColumnName(RemoveIllegalCharacters(channel.FullName), ColumnInfoList),
                    datatype = _columnTypes[(int)TypeCodeToColumnDataType(channel.TypeCode)],
                    len = _columnLength[(int)TypeCodeToColumnDataType(channel.TypeCode)].ToString(),
                    property = "",
                };
                ColumnInfoList.Add(newtableInfo);
            }

            // A nonzero result is turned into an exception carrying the server's error text, which
            // stops InitChannels.
            int errorCode = tf6420_DBCreate.CreateTable(this.DBID, TableName, ColumnInfoList);
            if (errorCode != 0)
            {
                throw new Exception(new TF6420DBSrv.Errors.ErrorMessage().GetErrorMsg(new TF6420DBSrv.Errors.HRESULT(errorCode)));
            }

        }

        string RemoveIllegalCharacters(string Title)
        {
            // First turns each whitespace character into "_", then removes anything other than
            // ASCII letters, digits, "_" and ".". Example: "Axis 1/Pos" becomes "Axis_1Pos".
            return Regex.Replace(Regex.Replace(Title, "[\\s]", "_"), "[^a-zA-Z0-9_\\.]", "");
        }

        /// <summary>
        /// The suffix is always appended to the original title, not to an earlier try. Example:
        /// with "Pos" and "Pos_1" taken, the loop yields "Pos_2".
        /// </summary>
        private string GetFreeColumnName(string Title, List<TF6420_DBCreate.ColumnInfo> columns)
        {
            string newTitle = Title;
            int suffix = 0;
            while (columns.Any(x => x.name == newTitle))
            {
                newTitle = String.Format("{0}_{1}", Title, ++suffix);
            }
            return newTitle;
        }

        /// <summary>
        /// Reads the schema objects fresh, deletes the first one whose name matches, and stops; if
        /// none match, nothing happens.
        /// </summary>
        void DeleteTable(string TableName, TF6420_SQL sql, TF6420_Config.ST_DatabaseInfo dbInfo)
        {
            List<ST_ObjSchema> allTableNames;
            sql.SQLReadTableNames(dbInfo, out allTableNames);
            foreach (var item in allTableNames)
            {
                if (MatchTable(TableName, item))
                {
                    string sqlcmd = TF6420_SQL.CreateSQLCmd(TF6420_SQL.E_SQLCmdType.eCmd_DeleteTable, dbInfo, item, generateDeleteCmd: true);
                    sql.SQLExecute(dbInfo.DBID, sqlcmd);
                    return;
                }
            }
        }
        private bool MatchTable(string TableName, ST_ObjSchema schema)
        {
            // The schema object's string form may carry a "dbo." prefix, so both forms are
            // accepted.
            string name = schema.ToString();
            return name == TableName || name == "dbo." + TableName;
        }

        /// <summary>
        /// Always appends at least "_1", even when the bare name is free. Example: with "Data_1"
        /// taken, "Data" becomes "Data_2".
        /// </summary>
        void FindFreeTableName(List<string> TableNames, ref string NewTableName)
        {
            int i = 1;
            string key;
            do
            {
                key = String.Format("{0}_{1}", NewTableName, i++);
            } while (ContainsTable(TableNames, key));
            NewTableName = key;
        }

        /// <summary>
        /// Computes the padded byte size of one row. Numeric members are aligned to their own size,
        /// capped at 8, and the total is padded to the largest member size, also capped at 8.
        /// Example: Int64, Int32, Int16 give 8, then 12, then 14, padded to 16. Bool then Int32
        /// give 1, aligned to 4, then 8, which needs no end padding.
        /// </summary>
        int GetStructSize(List<FB_PLCDBCmd.ST_ExpParameter> ParaList)
        {
            int byteOffset = 0;
            int streamPos = 0;

            if (ParaList.Count > 0)
            {
                byteOffset = (int)ParaList[0].nParaSize;
                bool isString = ParaList[0].eParaType == FB_PLCDBCmd.E_ExpParameterType.ePT_STRING ||
                    ParaList[0].eParaType == FB_PLCDBCmd.E_ExpParameterType.ePT_WSTRING ||
                    ParaList[0].eParaType == FB_PLCDBCmd.E_ExpParameterType.ePT_ByteArray;
                if (!isString)
                {
                    // A leading string or byte array does not count toward the final padding
                    // width.
                    streamPos = (int)ParaList[0].nParaSize;
                }
                for (int i = 1; i < ParaList.Count; i++)
                {
                    var element = ParaList[i];

                    bool nextAlign = false;
                    switch (element.eParaType)
                    {
                        case FB_PLCDBCmd.E_ExpParameterType.ePT_Bool:
                        case FB_PLCDBCmd.E_ExpParameterType.ePT_Byte:
                            // Bool and Byte members raise the padding width but are placed without
                            // alignment.
                            streamPos = (streamPos < element.nParaSize) ? (int)element.nParaSize : streamPos;
                            nextAlign = false;
                            break;
                        case FB_PLCDBCmd.E_ExpParameterType.ePT_STRING:
                        case FB_PLCDBCmd.E_ExpParameterType.ePT_WSTRING:
                            // Marks that a variable-length member came before, so the next aligned
                            // member is aligned first.
                            isString = true;
                            nextAlign = false;
                            break;
                        case FB_PLCDBCmd.E_ExpParameterType.ePT_ByteArray:
                            isString = true;
                            nextAlign = true;
                            break;
                        case FB_PLCDBCmd.E_ExpParameterType.ePT_Int16:
                        case FB_PLCDBCmd.E_ExpParameterType.ePT_Int32:
                        case FB_PLCDBCmd.E_ExpParameterType.ePT_Int64:
                        case FB_PLCDBCmd.E_ExpParameterType.ePT_UInt16:
                        case FB_PLCDBCmd.E_ExpParameterType.ePT_UInt32:
                        case FB_PLCDBCmd.E_ExpParameterType.ePT_UInt64:
                        case FB_PLCDBCmd.E_ExpParameterType.ePT_DateTime:
                        case FB_PLCDBCmd.E_ExpParameterType.ePT_Single:
                        case FB_PLCDBCmd.E_ExpParameterType.ePT_Double:
                            nextAlign = true;
                            break;
                        default:
                            break;
                    }
                    if (nextAlign)
                    {
                        streamPos = (streamPos < element.nParaSize) ? (int)element.nParaSize : streamPos;
                        // Alignment never exceeds 8 bytes, so a larger member is aligned to 8.
                        int dbOffSet = (int)((element.nParaSize > 8) ? 8 : element.nParaSize);
                        if (isString)
                        {
                            byteOffset += (byteOffset % dbOffSet != 0) ? dbOffSet - byteOffset % dbOffSet : 0;
                            isString = false;
                        }
                        if (byteOffset % dbOffSet != 0)
                            byteOffset += dbOffSet - byteOffset % dbOffSet;
                    }
                    byteOffset += (int)element.nParaSize;
                }
                // Final padding uses the largest member size seen, capped at 8; a value of 0 means
                // no padding.
                int streamOffset = (streamPos > 8) ? 8 : streamPos;
                if (streamOffset > 0)
                {
                    byteOffset += (byteOffset % streamOffset != 0) ? streamOffset - byteOffset % streamOffset : 0;
                }
            }
            return byteOffset;
        }

        int GetExpectedSamples(long StartTime, long EndTime, TableInfo tableInfo)
        {
            // All channels of one table share a sample time, so the first channel's is used.
            return GetExpectedSamples(StartTime, EndTime, tableInfo.Channels.FirstOrDefault().SampleTime);
        }

        int GetExpectedSamples(long StartTime, long EndTime, ulong SampleTime)
        {
            // Counts both end points. Example: a range of 1000 times 100 is 100000; divided by a
            // SampleTime of 10000 that gives 10, plus 1, so 11 samples.
            return ((int)((ulong)((EndTime - StartTime) * 100) / SampleTime)) + 1;
        }

        double GetPercentage(long StartTime, long EndTime, long CurrentTime)
        {
            // Share of the time range already covered. Example: start 0, end 200, current 50 gives
            // 25.
            return ((double)(CurrentTime - StartTime) / (double)(EndTime - StartTime)) * 100;
        }

        double GetPercentage(int ExpectedSamples, int CurrentSamples)
        {
            // Example: 30 of 120 expected rows give 25.
            return ((double)CurrentSamples / (double)ExpectedSamples) * 100;
        }

        void WriteDataADS(TableInfo tableInfo)
        {
            // The buffer holds exactly StructSize bytes per buffered row; the adapter then writes
            // the records into it with 8-byte alignment.
            byte[] buffer = new byte[tableInfo.StructSize * tableInfo.DataInfo.Data.Count];
            DBDataAdapter dBDataAdapter = new DBDataAdapter
            {
                ByteAlignment = 8
            };
            dBDataAdapter.ReadValues(tableInfo.DataInfo.GetRecordInfoList(), ref buffer);

            using (AdsStream stream = new AdsStream(buffer))
            {
                using (FB_PLCDBCmd _FB_PLCDBCmd = new FB_PLCDBCmd(NetID, 15000))
                {
                    // The whole block goes out as one bulk insert command named after the table,
                    // described by the parameter list built in InitChannels.
                    _FB_PLCDBCmd.Execute(DBID, "SQLBULK<INSERT>#" + tableInfo.TableName, stream, tableInfo.ParaList);
                }
            }
            // Emptying the buffer starts the next block; if Execute throws, this line is not
            // reached and the exception reaches public WriteData.
            tableInfo.DataInfo.Data.Clear();
        }

        /// <summary>
        /// Tables are exported one after another, each with its own ReadRowValues pass over the
        /// source.
        /// </summary>
        void WriteData(ISource Source, long StartTime, long EndTime, CancellationToken Token, bool StartWithTime)
        {
            int readRow = 0;
            // Total over all tables, used for progress when rows carry no time.
            int expectedSamples = CreatedTables.Values.Sum(x => GetExpectedSamples(StartTime, EndTime, x));
            
            int tableCounter = 0;

            foreach (var tableInfo in CreatedTables)
            {
                List<IChannel> channels = new List<IChannel>();
                if (StartWithTime == true)
                {
                    // The placeholder is put first so the channel array lines up with rows whose
                    // element 0 holds the time.
                    channels.Add(null);
                }
                channels.AddRange(tableInfo.Value.Channels);

                foreach (var values in Source.ReadRowValues(Token, channels.ToArray(), InterpolationMode.Stair))
                {
                    readRow++;
                    double percentage = 0;

                    // Cancellation ends this table's loop. Each later table's loop then stops on
                    // its first row, and the check below skips every final flush.
                    if (Token.IsCancellationRequested)
                        break;

                    if (StartWithTime == true && values[0] is Int64)
                    {
                        long currentTime = (Int64)values[0];
                        // Each table gets an equal share of 100. Example: the second of two tables
                        // (tableCounter 1) halfway through its time range gives 50 / 2 + 100 / 2 *
                        // 1 = 75. 100 / Count is integer division, so three tables get 33 each.
                        percentage = ((GetPercentage(StartTime, EndTime, currentTime) / CreatedTables.Keys.Count) + 100 / CreatedTables.Keys.Count * tableCounter);
                    }
                    else
                    {
                        // readRow is not reset between tables, so this is measured against the
                        // total over all tables.
                        percentage = GetPercentage(expectedSamples, readRow);
                    }

                    //Same source/destination --> no changes needs    
                    object[] newValues;
                    // Rows are reshaped when the source's time column and the table's differ. Both
                    // the same: the row is used as is. Source has time but the table does not: the
                    // time is dropped. The table wants time but the source has none: the running
                    // row counter is prepended as an Int64.
                    if (StartWithTime == IncludeTime)
                    {
                        newValues = values;
                    }
                    else if (StartWithTime == true)
                    {
                        newValues = new object[values.Length - 1];
                        Array.Copy(values, 1, newValues, 0, newValues.Length);
                    }
                    else
                    {
                        newValues = new object[values.Length + 1];
                        newValues[0] = ((Int64)readRow);
                        Array.Copy(values, 0, newValues, 1, values.Length);
                    }

                    tableInfo.Value.DataInfo.Data.Add(newValues);
                    // A full block is sent at once, so at most BlockLength rows are held per
                    // table.
                    if (tableInfo.Value.DataInfo.Data.Count >= tableInfo.Value.BlockLength)
                    {
                        WriteDataADS(tableInfo.Value);
                    }
                    Progress = percentage;
                }


                // Sends the last, partial block; after cancellation buffered rows are not sent.
                if (!Token.IsCancellationRequested)
                {
                    WriteDataADS(tableInfo.Value);
                }
                tableCounter++;
            }
        }

        public bool ContainsTable(List<string> tables, string newTableName)
        {
            // Existing table names may carry a "dbo." schema prefix, so both forms count as
            // present.
            return tables.Contains(newTableName) || tables.Contains("dbo." + newTableName);
        }

        public bool WriteData(ISource Source, long StartTime, long EndTime, CancellationToken Token)
        {
            // Starts as true; InitRead may change it by reference to say whether the rows it
            // returns begin with a time value.
            bool StartWithTime = true;
            Source.InitRead(AllChannels, StartTime, EndTime, ref StartWithTime);

            try
            {
                WriteData(Source, StartTime, EndTime, Token, StartWithTime);
                // A cancelled export reports false even though blocks already sent stay in the
                // database.
                return !Token.IsCancellationRequested;
            }
            catch
            {
                // Any exception during reading or inserting is turned into false, without its
                // details.
                return false;
            }
            finally
            {
                // CompleteRead runs after success, cancellation or failure alike, closing what
                // InitRead opened.
                Source.CompleteRead();
            }
        }

        public void WriteDataColumn(IChannel Channel, object[] Values)
        { throw new NotSupportedException(); }

        public void WriteDataRow(IChannel[] Channels, object[] Values)
        { throw new NotSupportedException(); }
        #endregion

        #region "IDisposable Support"
        protected bool disposed = false;
        
        /// <summary>
        /// Only records that disposal happened; no resources are released here, and repeated calls
        /// return at once.
        /// </summary>
        protected virtual void Dispose(Boolean disposing)
        {
            if (this.disposed)
                return;
            disposed = true;
        }
        
        public void Dispose()
        {
            Dispose(true);            
            // Dispose(true) has already run, so the finalizer is suppressed.
            GC.SuppressFinalize(this);
        }

        ~SqlSink()
        {
            Dispose(false);
        }
        #endregion
    }
}
