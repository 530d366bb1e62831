/*
 * Declares a table configuration contract: table and fail-over table names, table mode, extra
 * parameters and columns, with change notification.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace TF6420DBSrv.Configuration.BaseObjects {
    public interface ITable : I_DBSrvObject, INotifyPropertyChanged {
        string Name { get; set; }
        string TableName { get; set; }
        string FailOverTableName { get; set; }
        E_TableMode TableMode { get; set; }
        List<AdditionalParameter> AdditionalSettings { get; set; }
        BindingList<IColumn> Columns { get; set; }
        /// <summary>
        /// ColumnList has only a getter, while Columns can be replaced whole.
        /// </summary>
        List<String> ColumnList { get; }

        void Copy(ITable tbl);
    }
}
