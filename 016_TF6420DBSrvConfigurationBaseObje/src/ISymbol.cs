/*
 * Describes one symbol by name, allocation name, data type, index group, index offset and bit
 * size, with change notification.
 */
using System.ComponentModel;

namespace TF6420DBSrv.Configuration.BaseObjects {
    public interface ISymbol : I_DBSrvObject, INotifyPropertyChanged {

        string Name { get; set; }
        string AllocationName { get; set; }
        string DataType { get; set; }
        uint IndexGroup { get; set; }
        uint IndexOffset { get; set; }
        uint BitSize { get; set; }

        void Copy( ISymbol sym );
    }
}
