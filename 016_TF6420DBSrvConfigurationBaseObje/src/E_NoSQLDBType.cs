/*
 * Lists NoSQL database types. Unknown is 0 and so is the default value.
 */
namespace TF6420DBSrv.Configuration.BaseObjects
{
    public enum E_NoSQLDBType
    {
        Unknown = 0,
        DocumentDB = 1
    }
}
