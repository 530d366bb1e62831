/*
 * Lists ODBC subtypes. Unknown is 0 and the default, and MySQL to Firebird are 1 to 5.
 */
namespace TF6420DBSrv.Configuration.BaseObjects
{
    public enum E_OdbcSubType
    {
        Unknown = 0,
        MySQL = 1,
        Oracle = 2,
        Postgre = 3,
        DB2 = 4,
        Firebird = 5
    }
}
