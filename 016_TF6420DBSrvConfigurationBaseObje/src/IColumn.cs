/*
 * Contract for a table column: its name, mode, type and mapped symbol ID, with change notification
 * and Copy into another column.
 */
using System;
using System.ComponentModel;

namespace TF6420DBSrv.Configuration.BaseObjects
{
    public interface IColumn : INotifyPropertyChanged 
    {
        string Name { get; set; }
        E_ColumnMode Mode { get; set; }
        E_ColumnType Type { get; set; }
        uint MappedSymbolID { get; set; }
        void Copy(IColumn col);
    }
}
