/*
 * Shows a database server target as a wizard list entry whose icon reflects router and server
 * state, and which can be chosen only while the server is up.
 */
using TF6420ADSCommunication = TF6420DBSrv.ADSCommunication;
using TF6420DBSrv.ADSCommunication.TF6420Target;
namespace TwinCAT.Measurement.Scope.API.Export
{
   public class DataBaserServerTargetScrollData : WizardBase.ScrollData<DBServerTarget>
   {
      public DataBaserServerTargetScrollData(DBServerTarget data) : base(data)
      {
         // Selection needs both the running flag and a state of running or logging; a running
         // server in any other state cannot be selected.
         this.Selectable = data.DBServerRunning &&
            (data.State == TF6420ADSCommunication.TF6420Target.TcDBSrvState.TC_DB_STATE_RUNNING ||
            data.State == TF6420ADSCommunication.TF6420Target.TcDBSrvState.TC_DB_STATE_LOGGING);
      }

      public override string IconName
      {
         get
         {
            // The router check comes first, so an offline router shows the offline icon whatever
            // the server state is.
            if (!this.Data.AdsRouterRunning)
            {
               return "DBDeviceOfflinePicture";
            }
            switch (this.Data.State)
            {
               case TF6420ADSCommunication.TF6420Target.TcDBSrvState.TC_DB_STATE_NOT_RESPONDING:
                  {
                     return "DBServerUnavailable";
                  }
               case TF6420ADSCommunication.TF6420Target.TcDBSrvState.TC_DB_STATE_RUNNING:
               case TF6420ADSCommunication.TF6420Target.TcDBSrvState.TC_DB_STATE_LOGGING:
                  {
                     // A running or logging state still shows unavailable when the server flag is
                     // off, which matches the selection rule in the constructor.
                     if (!this.Data.DBServerRunning)
                     {
                        return "DBServerUnavailable";
                     }

                     return "DBServerReady";
                  }
               case TF6420ADSCommunication.TF6420Target.TcDBSrvState.TC_DB_STATE_NO_LICENCE:
                  {
                     return "DBServerNoLicence";
                  }
               case TF6420ADSCommunication.TF6420Target.TcDBSrvState.TC_DB_STATE_INIT:
                  {
                     return "DBServerInit";
                  }
               default:
                  {
                     return "DBServerInvalid";
                  }
            }
         }
      }

   }
}
