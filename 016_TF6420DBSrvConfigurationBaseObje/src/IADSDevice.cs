/*
 * Contract for an ADS device entry: its name, its AMS Net ID both as an AmsNetId and as a string,
 * its port, timeout, connection type and temporary flag, with change notification.
 */
using System.ComponentModel;

using TwinCAT.Ads;

namespace TF6420DBSrv.Configuration.BaseObjects
{
    public interface IADSDevice : I_DBSrvObject, INotifyPropertyChanged
    {
        string Name { get; set; }
        AmsNetId DeviceNetID { get; set; }        
        string NetID { get; set; }
        uint DevicePort { get; set; }
        int Timeout { get; set; }
        E_ConnectionType ConnectionType { get; set; }
        bool Temporary { get; set; }
        void Copy(IADSDevice adsDev);
    }
}
