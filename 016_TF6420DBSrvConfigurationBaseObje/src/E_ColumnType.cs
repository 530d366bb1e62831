/*
 * Lists the column data types, implicitly numbered from BigInt as 0 to Struct as 18. Table stores
 * them by name, so inserting a member renumbers the later ones but does not change stored XML.
 */
using System;

namespace TF6420DBSrv.Configuration.BaseObjects
{
    public enum E_ColumnType
    {
        #region Standard Data Types
        BigInt,
        Integer,
        SmallInt,
        TinyInt,
        Bit,
        Money,              
        Float,
        Real,
        DateTime,

        NText,
        NChar,
        Image,
        NVarChar,
        Binary,
        VarBinary,
        #endregion

        #region WSTRING-Support Data Types
        Text_WStr,
        Char_WStr,
        VarChar_WStr,
        #endregion

        #region Structs    
        Struct
        #endregion
    }
}
