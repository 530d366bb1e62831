/*
 * Wraps a database server target as a scroll item. Its icon reflects the router and server state,
 * and it is selectable only when the server runs and is ready, with or without licence.
 */
using TwinCAT.Measurement.WizardBase;
using TF6420DBSrv.ADSCommunication.TF6420Target;

namespace TwinCAT.Measurement.Scope.API.Export
{
    public class DataBaserServerTargetScrollData : ScrollData<DBServerTarget>
    {
        public DataBaserServerTargetScrollData(DBServerTarget data) :
            base(data)
        {
            // Chooseable is computed once, from the state at construction. IconName reads the
            // target's fields on every get.
            Chooseable = data.DBServerRunning && (data.State == TcDBSrvState.Running_Ready || data.State == TcDBSrvState.Running_NoLicence);
        }


        public override string IconName
        {
            get
            {
                // An offline ADS router overrides every server state.
                if (!data.AdsRouterRunning)
                    return "DBDeviceOfflinePicture";
                switch (data.State)
                {
                    case TcDBSrvState.NotInstalled:
                        return "DBServerUnavailable";
                    case TcDBSrvState.Running_NoLicence:
                    case TcDBSrvState.Running_Ready:
                        // A ready state still shows as unavailable when the server process is not
                        // running.
                        if (!data.DBServerRunning)
                            return "DBServerUnavailable";
                        return "DBServerReady";
                    case TcDBSrvState.ServerLicenceNotReady:
                        return "DBServerNoLicence";
                    case TcDBSrvState.Starting:
                        return "DBServerInit";
                    default:
                        return "DBServerInvalid";
                }
            }
        }
    }
}
