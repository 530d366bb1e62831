/*
 * Declares the server-wide settings contract: logging, impersonation, database timeouts, size
 * limits for byte arrays and strings, and the target net ID, with property change notification.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace TF6420DBSrv.Configuration.BaseObjects {
    public interface IServerSettings : I_DBSrvObject, INotifyPropertyChanged {

        int LogMode { get; set; }
        string LogPath { get; set; }
        int LogMaxLength { get; set; }
        bool Impersonate { get; set; }
        bool DBNULLAllowed { get; set; }
        int DBCommandTimeout { get; set; }
        int DBConnectionTimeout { get; set; }
        int MaxByteArrayLength { get; set; }
        int MaxStringLength { get; set; }
        bool WSTRINGSupportActive { get; set; }
        string TargetNetID { get; set; }

        /// <summary>
        /// Getter only, so the collection is edited in place; ObservableCollection raises
        /// CollectionChanged on each add or remove.
        /// </summary>
        ObservableCollection<string> TcDbSrvProjectItems { get; }

        void Copy( IServerSettings settings );
    }

}
