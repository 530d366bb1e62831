/*
 * Lists three database categories, implicitly numbered SQL 0, NoSQL 1 and FileBased 2.
 */
namespace TF6420DBSrv.Configuration.BaseObjects
{
    public enum E_DB
    {
        SQL,
        NoSQL,
        FileBased
    }
}
