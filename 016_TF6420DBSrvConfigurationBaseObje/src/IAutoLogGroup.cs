/*
 * Contract for an auto-log group: write direction, write, start and log modes, a ring-buffer
 * parameter and cycle time, and uint IDs that link it to a database, two tables, an ADS device and
 * a symbol list. It also carries temporary and disabled flags and a Copy method.
 */
using System.ComponentModel;

namespace TF6420DBSrv.Configuration.BaseObjects
{
    public interface IAutoLogGroup : I_DBSrvObject, INotifyPropertyChanged
    {
        #region Namespace Members

        string Name { get; set; }
        E_WriteDirection WriteDirection { get; set; }
        E_WriteMode WriteMode { get; set; }
        E_StartMode StartMode { get; set; }
        E_LogMode LogMode { get; set; }
        uint RingBuffParameter { get; set; }

        uint CycleTime { get; set; }
        uint DBID { get; set; }
        uint DBTableID { get; set; }
        uint FailOverDBTableID { get; set; }

        uint ADSDevID { get; set; }
        uint SymbolListID { get; set; }
        bool Temporary { get; set; }
        bool Disabled { get; set; }

        void Copy(IAutoLogGroup group);
        #endregion

    }
}
