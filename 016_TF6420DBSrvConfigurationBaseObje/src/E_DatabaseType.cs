/*
 * Lists the supported database types with explicit numbers, from None as -1 up to 22. Because None
 * is -1, the default value of this enum is MS_Compact_Server, numbered 0, not None.
 */
namespace TF6420DBSrv.Configuration.BaseObjects
{
    public enum E_DatabaseType
    {
        None = -1,
        MS_Compact_Server = 0,
        MS_Access = 1,
        MS_Server = 2,
        ASCII = 3,
        ODBC_MySQL = 4,
        ODBC_PostgreSQL = 5,
        ODBC_Oracle = 6,
        ODBC_DB2 = 7,
        ODBC_InterBase = 8,
        ODBC_Firebird = 9,
        XML = 10,
        OCI_Oracle = 11,
        NET_MySQL = 12,
        AzureSQL = 13,
        MS_Excel = 14,
        AS400ISeries = 15,              // AS400 or iSeries
        Database_OleDB = 16,
        Database_Odbc = 17,
        SQLite = 18,
        ODP_Oracle = 19,
        TcCHD = 20,
        MongoDb = 21,
        NpgSql_Postgres = 22
    }
}
