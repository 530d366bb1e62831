/*
 * Backs a manual button for an NC axis. Its commands start the axis with the configured start type
 * or stop it, using the ADS client and axis id supplied by the parent run-motor settings view
 * model. Errors from either call are handed to the parent, and IsRunning records whether a start
 * was issued.
 */
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Helper;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class DMNcManualButtonViewModel : ObservableObject
    {
        private RunMotorSettingsViewModel parent;
        private bool isRunning;
        /// <summary>
        /// Leaves parent and both commands null; with no parent, starting does nothing and stopping
        /// only clears IsRunning.
        /// </summary>
        public DMNcManualButtonViewModel() { }

        public DMNcManualButtonViewModel(RunMotorSettingsViewModel parent)
        {
            this.parent = parent;
            NcManuellStartCommand = new RelayCommand(async (object p) => { await StartNcAxisManuell(); });
            NcAxisManuellStopCommand = new RelayCommand(async p => { await StopNcAxisManuell(); });
        }
        public string Text { get; set; }
        public string Info { get; set; }

        public uint? NcStartType { get; set; }

        public ICommand NcManuellStartCommand { get; private set; }
        public ICommand NcAxisManuellStopCommand { get; private set; }
        public HotKey HotKey { get; set; }
        public bool IsRunning
        {
            get { return isRunning; }
            set { SetProperty(ref isRunning, value); }
        }
        
        internal async Task StartNcAxisManuell()
        {
            if (parent != null)
            {
                try
                {
                    // Clears the parent's previous error text before a new attempt.
                    parent.NcErrorDetail = string.Empty;
                    if (parent.CanEnableNcAxis)
                    {
                        if (NcStartType != null && parent.TcLogic != null)
                        {
                            // Null means the busy state is unknown; the axis is started only when
                            // it is reported as definitely not busy.
                            bool? IsBusy = await NcAds.IsNcAxisBusy(parent.TcLogic.NcCncMcConfig.NcTcAdsClient, parent.NcAxisId);

                            if (IsBusy != null && !IsBusy.Value)
                            {
                                await NcAds.StartNcAxisManuell(parent.TcLogic.NcCncMcConfig.NcTcAdsClient, parent.NcAxisId, NcStartType.Value);
                                IsRunning = true;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Failures are reported through the parent instead of propagating out of the
                    // command.
                    parent.refreshNcError(ex);
                }

            }
        }

        internal async Task StopNcAxisManuell()
        {
            if (parent != null)
            {
                try
                {
                    parent.NcErrorDetail = string.Empty;
                    if (parent.CanEnableNcAxis)
                    {
                        await NcAds.StopNcAxis(parent.TcLogic.NcCncMcConfig.NcTcAdsClient, parent.NcAxisId);
                    }
                }
                catch (Exception e)
                {
                    parent.refreshNcError(e);
                }
            }
            // Cleared even when there is no parent or the stop call failed.
            IsRunning = false;
            // Also raised explicitly, so listeners are notified even in case SetProperty reported
            // no change because IsRunning was already false.
            RaisePropertyChanged("IsRunning");
        }
    }
}
