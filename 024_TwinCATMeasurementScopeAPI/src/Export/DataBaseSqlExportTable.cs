using System;
using System.Collections.Generic;
using System.Threading;
using TF6420DBSrv.ADSCommunication;
using TF6420DBSrv.ADSCommunication.Tc3_Lib_FBs;
using TF6420DBSrv.Data;
using TF6420DBSrv.DatabaseTypes;
using TwinCAT.Ads;
using TwinCAT.Measurement.Scope.API.Helper;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.ScopeClient;

namespace TwinCAT.Measurement.Scope.API.Export
{
    /// <summary>
    /// Represents a Data Base Export Table
    /// </summary>
    internal class DataBaseSqlExportTable : DataBaseExportTable
    {
        /// <summary>
        /// The DB ID
        /// </summary>
        private readonly uint DataBaseID;

        /// <summary>
        /// Title of the table
        /// </summary>
        private readonly string TableName;

        /// <summary>
        /// ADS-Address of the TwinCAT DataBase Server
        /// </summary>
        private readonly AmsNetId NetID;

        /// <summary>
        /// Sample-Time in micro seconds
        /// </summary>
        private readonly uint SampleTime;

        /// <summary>
        /// Data-Informations about the Data Base Table
        /// </summary>
        private DBDataInfo dataInfo;

        /// <summary>
        /// Represents a parameter list of all columns of the Data Base Table
        /// </summary>
        private List<FB_PLCDBCmd.ST_ExpParameter> paraList;

        /// <summary>
        /// Represents the total structure size in bytes
        /// </summary>
        private int StructSize;

        /// <summary>
        /// Creates a new instance of <see cref="DataBaseSqlExportTable"/>
        /// </summary>
        /// <param name="StartTime">Start-Time in Scope-Ticks</param>
        /// <param name="EndTime">End-Time in Scope-Ticks</param>
        /// <param name="DisplayGroups">A list of display groups to wait for, to end execution</param>
        /// <param name="Channels">Indizies for the channels to export</param>
        /// <param name="Indicees">The indizies to export</param>
        /// <param name="DataBaseID">The DB ID</param>
        /// <param name="TableName">Title of the table</param>
        /// <param name="NetID">ADS-Address of the TwinCAT DataBase Server</param>
        /// <param name="SampleTime">Sample-Time in micro seconds</param>
        public DataBaseSqlExportTable(long StartTime, long EndTime, List<Tuple<DisplayGroup, AutoResetEvent, int>> DisplayGroups, List<ClientChannel> Channels, List<int> Indicees, uint DataBaseID, string TableName, AmsNetId NetID, uint SampleTime) : base(StartTime, EndTime, DisplayGroups, Channels, Indicees)
        {
            this.DataBaseID = DataBaseID;
            this.TableName = TableName;
            this.NetID = NetID;

            this.SampleTime = SampleTime;
        }

        /// <summary>
        /// Starts the Exporter
        /// </summary>
        protected internal override void StartExport()
        {
            List<TF6420_SQL.ST_SchemaValue> SchemaTable = null;
            TF6420_SQL SQLDBTools = new TF6420_SQL(NetID);
            // The layout is read back from the server, so columns and sizes come from the actual
            // table, which may be an older matching one.
            SQLDBTools.SQLReadSchemaTable(DataBaseID, TableName, ref SchemaTable);

            dataInfo = new DBDataInfo(SchemaTable.ToDatabaseTypesFormat());

            paraList = new List<FB_PLCDBCmd.ST_ExpParameter>();

            foreach (var column in dataInfo.Schema)
            {
                paraList.Add(new FB_PLCDBCmd.ST_ExpParameter(column.sColumnName, column.DataType.GetDbSize(),
                    column.DataType.ToDbDataType()));
            }
            // This struct size sets both the bulk buffer length per row and the block length
            // below.
            StructSize = GetStructSize(paraList);

            // Rows per bulk insert so one buffer stays within 1 MiB, capped at 1000; e.g. a
            // 24-byte row gives 43690, capped to 1000.
            BlockTime = 1048576 / StructSize;
            if (BlockTime > 1000)
                BlockTime = 1000;

            // Turns the row count into a time span by multiplying by SampleTime; e.g. 1000 rows at
            // 10 gives 10000.
            BlockTime *= SampleTime;

            base.StartExport();
        }

        /// <summary>
        /// Writes the Block to the Data Base
        /// </summary>
        /// <param name="Block">Block to write</param>
        protected override void Write(DataBaseExportBlock Block)
        {
            try
            {
                (dataInfo.Data as List<object[]>).Clear();

                foreach (var row in Block.Rows)
                {
                    (dataInfo.Data as List<object[]>).Add(row);
                }

                // One fixed-size record per row; the adapter fills it using the same 8-byte
                // alignment as GetStructSize.
                byte[] dbBuffer = new byte[StructSize * (dataInfo.Data as List<object[]>).Count];

                DBDataAdapter DBDataConvert = new DBDataAdapter()
                {
                    ByteAlignment = 8
                };

                DBDataConvert.ReadValues(dataInfo.GetRecordInfoList(), ref dbBuffer);

                using (AdsStream ads = new AdsStream(dbBuffer))
                {
                    using (FB_PLCDBCmd cmd = new FB_PLCDBCmd(NetID, 15000))
                    {
                        // The "SQLBULK<INSERT>#" prefix with the table name asks the server for
                        // one bulk insert of all rows in the stream.
                        cmd.Execute(DataBaseID, "SQLBULK<INSERT>#" + TableName, ads,
                            paraList);
                    }
                }

            }
            catch (Exception e)
            {
                // Errors are logged, not rethrown, so a failed block is lost while later blocks
                // are still written.
                Logging.LoggingManager.LogLine(
                        new ScopeLog(e.Message, Logging.Severity.Error, data: this));
            }
        }

        /// <summary>
        /// Gets the total size of a structure
        /// </summary>
        /// <param name="ParaList">list of struct elements</param>
        /// <returns>The total struct size in bytes</returns>
        private int GetStructSize(List<FB_PLCDBCmd.ST_ExpParameter> ParaList)
        {
            // Determine total size of the structure without termiantion due to alignment
            int StructSize = 0;

            if (ParaList.Count > 0)
            {
                // Follows the padding rules of an 8-byte aligned record; e.g. INT(2) then LREAL(8)
                // gives 2, padded to 8, plus 8, so 16.
                int nTotalSize = (int)ParaList[0].nParaSize;

                bool bReAligment =
                    ParaList[0].eParaType == FB_PLCDBCmd.E_ExpParameterType.ePT_STRING ||
                    ParaList[0].eParaType == FB_PLCDBCmd.E_ExpParameterType.ePT_WSTRING ||
                    ParaList[0].eParaType == FB_PLCDBCmd.E_ExpParameterType.ePT_Binary;

                if (!bReAligment)
                    StructSize = (int)ParaList[0].nParaSize;

                for (int i = 1; i < ParaList.Count; i++)
                {
                    FB_PLCDBCmd.ST_ExpParameter ExpPara = ParaList[i];

                    bool bDoAlignment = false;

                    switch (ExpPara.eParaType)
                    {
                        case FB_PLCDBCmd.E_ExpParameterType.ePT_ByteArray:
                            {
                                // Byte streams add their size without padding but may still raise
                                // the final alignment.
                                StructSize = StructSize < ExpPara.nParaSize ? (int)ExpPara.nParaSize : StructSize;
                                bDoAlignment = false;
                                break;
                            }
                        case FB_PLCDBCmd.E_ExpParameterType.ePT_STRING:
                        case FB_PLCDBCmd.E_ExpParameterType.ePT_WSTRING:
                            {
                                // Strings are not padded themselves, but the next aligned field is
                                // padded as if a fresh record started.
                                bReAligment = true;
                                bDoAlignment = false;
                                break;
                            }
                        case FB_PLCDBCmd.E_ExpParameterType.ePT_Binary:
                            {
                                bReAligment = true;
                                bDoAlignment = true;
                                break;
                            }
                        case FB_PLCDBCmd.E_ExpParameterType.ePT_Bool:
                        case FB_PLCDBCmd.E_ExpParameterType.ePT_Byte:
                        case FB_PLCDBCmd.E_ExpParameterType.ePT_Int16:
                        case FB_PLCDBCmd.E_ExpParameterType.ePT_Int32:
                        case FB_PLCDBCmd.E_ExpParameterType.ePT_Int64:
                        case FB_PLCDBCmd.E_ExpParameterType.ePT_UInt16:
                        case FB_PLCDBCmd.E_ExpParameterType.ePT_UInt32:
                        case FB_PLCDBCmd.E_ExpParameterType.ePT_Single:
                        case FB_PLCDBCmd.E_ExpParameterType.ePT_Double:
                            {
                                bDoAlignment = true;
                                break;
                            }
                    }

                    if (bDoAlignment)
                    {
                        StructSize = StructSize < ExpPara.nParaSize ? (int)ExpPara.nParaSize : StructSize;

                        // Alignment never exceeds 8, so a larger field such as a big blob aligns
                        // to 8.
                        int nAlignment = ExpPara.nParaSize > 8 ? 8 : (int)ExpPara.nParaSize;

                        if (bReAligment)
                        {
                            nTotalSize += nTotalSize % nAlignment != 0 ? nAlignment - (nTotalSize % nAlignment) : 0;
                            bReAligment = false;
                        }
                        if (nTotalSize % nAlignment != 0)
                            nTotalSize += nAlignment - (nTotalSize % nAlignment);
                    }

                    nTotalSize += (int)ExpPara.nParaSize;
                }

                // The total is rounded up to the widest aligned field, at most 8, so records in an
                // array stay aligned.
                int nNewAlignment = StructSize > 8 ? 8 : StructSize;

                if (nNewAlignment > 0)
                    nTotalSize += nTotalSize % nNewAlignment != 0 ? nNewAlignment - (nTotalSize % nNewAlignment) : 0;

                return nTotalSize;
            }
            // An empty column list gives size 0, which makes the block length division in
            // StartExport throw.
            return 0;
        }

        /// <summary>
        /// Finalize
        /// </summary>
        ~DataBaseSqlExportTable()
        {
            Dispose(false);
        }
    }
}
