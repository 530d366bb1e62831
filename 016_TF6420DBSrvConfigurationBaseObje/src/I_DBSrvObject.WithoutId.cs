using System;

namespace TF6420DBSrv.Configuration.BaseObjects
{
    /// <summary>
    /// Each class returns one fixed kind, e.g. Symbol always returns E_DBSrvObjType.Symbol.
    /// </summary>
    public interface I_DBSrvObject
    {
        E_DBSrvObjType Type { get; }
    }
}
