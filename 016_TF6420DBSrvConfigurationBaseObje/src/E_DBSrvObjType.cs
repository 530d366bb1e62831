namespace TF6420DBSrv.Configuration.BaseObjects
{
    /// <summary>
    /// Values follow declaration order from Database as 0, so reordering members changes them.
    /// </summary>
    public enum E_DBSrvObjType
    {
        Database,
        AutoLogGroup,
        DBSrvSettings,
        Symbol,
        ADSDevice,
        Table,
        SymbolList
    }
}
