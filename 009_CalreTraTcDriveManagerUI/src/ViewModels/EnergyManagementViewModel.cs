using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Threading;
using Privalix.TcDriveCommon.Systems;
using CalreTra.TcDriveManagerLib;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// Shows the regenerator's energy-management parameters and refreshes them on a timer while the
    /// drive is online and the details are visible.
    /// </summary>
    public class EnergyManagementViewModel : DMBaseViewModel
    {
        public EnergyManagementViewModel() { }

        public EnergyManagementViewModel(DMBaseViewModel parentVM) : base(parentVM)
        {
            this.Name = "Energy management";

            this.IsActive = true;
        }

        public override void Init(DriveLogic driveLogic, IDriveTree idrvTree)
        {
            base.Init(driveLogic, idrvTree);

            this.InitLabels();
        }
        public ObservableCollection<DMLabelViewModel> InfoItemVMs { get; private set; }
        public DMLabelViewModel UmainsPeakVoltageVM { get; private set; }
        public DMLabelViewModel SwitchOnVoltageVM { get; private set; }
        public DMLabelViewModel MaxPowerVoltageVM { get; private set; }
        public DMLabelViewModel ChoperSwitchOnVoltageVM { get; private set; }
        public DMLabelViewModel EnergyStoredInDcLinkVM { get; private set; }
        public DMLabelViewModel EnergyFeedbackToMainsVM { get; private set; }
        public DMLabelViewModel EnergyFeedbackToGridVM { get; private set; }

        private void InitLabels()
        {
            // Labels are built only when all dependencies are present; with no energy-management
            // data, InfoItemVMs stays null and the timer never starts.
            if (this.DrvLogic != null && this.DrvData != null && this.DrvTree != null && this.TcLogic != null)
            {
                RegenEnergyManagementType regenEnergyMagamementData = this.DrvData.Regenerator.RegenEnergyManagement;

                if (regenEnergyMagamementData != null)
                {
                    this.InfoItemVMs = new ObservableCollection<DMLabelViewModel>();

                    // Reparse parameter data
                    for (int i = 0; i < regenEnergyMagamementData.NrOfParameters; ++i)
                    {
                        ParameterDefinition paramDef = regenEnergyMagamementData.GetParameterDefinition((uint)i);

                        var labelItem = new DMLabelViewModel
                        {
                            Name = paramDef.propertyName,
                            DisplayName = paramDef.name,
                            DisplayValue = regenEnergyMagamementData.GetParameter(paramDef.propertyName).ToString("0.##",
                                                                                                                  this.TcLogic.CurrentCulture),
                            DisplayUnit = UnitHelper.GetUnitFromUnitType(paramDef.unit).Text
                        };

                        // Named labels are kept for direct binding; all of them also go into
                        // InfoItemVMs.
                        if (paramDef.propertyName == "UmainsPeakVoltage")
                        {
                            this.UmainsPeakVoltageVM = labelItem;
                        }

                        if (paramDef.propertyName == "PowerSupplyRegeneratorSwitchOnVoltageThreshold")
                        {
                            this.SwitchOnVoltageVM = labelItem;
                        }

                        if (paramDef.propertyName == "PowerSupplyRegeneratorSwitchOffVoltageThreshold")
                        {
                            this.MaxPowerVoltageVM = labelItem;
                        }

                        if (paramDef.propertyName == "EnergyStoredInDcLink")
                        {
                            this.EnergyStoredInDcLinkVM = labelItem;
                        }

                        if (paramDef.propertyName == "EnergyFeedbackToMains")
                        {
                            this.EnergyFeedbackToMainsVM = labelItem;
                        }

                        this.InfoItemVMs.Add(labelItem);
                    }
                }
            }
        }

        private async Task UpdateLabels()
        {
            try
            {
                // Taken before the update call and read again after it, so values must be
                // refreshed within this same object.
                var energyMan = this.DrvData.Regenerator.RegenEnergyManagement;

                // Values are read from the device first, then every label is reformatted with two
                // decimals at most, for example 12.345 shows as "12.35".
#if DCLINK_ENERGY_MANAGEMENT // energy management of another version (see DriveLogic)
                await this.DrvLogic.UpdateEnergyManagement(DrvRef);
#endif

                foreach (var item in this.InfoItemVMs)
                {
                    ParameterDefinition paramDef = energyMan.GetParameterDefinition(item.Name);
                    item.DisplayValue = energyMan.GetParameter(paramDef.propertyName).ToString("0.##", this.TcLogic.CurrentCulture);
                }
            }
            catch { }
        }

        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            try
            {
                // Skipped refreshes return false; also false when an exception is swallowed.
                if (this.CanIgnoreRefreshView() || this.DrvLogic == null)
                {
                    return false;
                }

                if (this.DrvData != null)
                {
                    // Polling runs only while online and while the parent's details are visible;
                    // any other state stops it.
                    if (this.DrvData.Status.IsDriveOnline && (this.ParentVM as DCLinkConnectionViewModel).DetailsVisibility == System.Windows.Visibility.Visible)
                    {
                        this.StartUpdateWatchLogTimer();
                    }
                    else
                    {
                        this.StopUpdateWatchLogTimer();
                    }
                }

                return true;
            }
            catch
            {
            }

            return await Task.FromResult(false);
        }

        public override void ChangeToCompatibleType(ChangeToCompatibleTypeState state)
        {
            base.ChangeToCompatibleType(state);

            // The timer is paused while the type changes and restarted afterwards only if it was
            // running at the start.
            if (state == ChangeToCompatibleTypeState.Bigining)
            {
                // Backup the cs update watch log timer state.
                if (this.updateWatchLogTimer != null && updateWatchLogTimer.IsEnabled)
                {
                    bCurUpdateWatchLogTimerOn = true;
                    // Stop the timer temporarily here.
                    this.StopUpdateWatchLogTimer();
                }
            }
            else
            {
                // Restore the update watch log timer state.
                if (bCurUpdateWatchLogTimerOn)
                {
                    StartUpdateWatchLogTimer();
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            this.StopUpdateWatchLogTimer();
        }

        public override async Task OnDMDriveStatusChanged(TcDMDriveStatus tcDMDriveStatus, string statusProp)
        {
            if (tcDMDriveStatus != null  && statusProp == nameof(TcDMDriveStatus.IsDriveOnline))
            {
                await this.RefreshView();
            }
        }

        private void InitUpdateWatchLogTimer()
        {
            this.updateWatchLogTimer = new DispatcherTimer();
            // updateWatchLogInterval is in milliseconds, so 500 gives two refreshes per second.
            this.updateWatchLogTimer.Interval = new TimeSpan(0, 0, 0, 0, (int)updateWatchLogInterval);
            this.updateWatchLogTimer.Tick += new EventHandler(this.updateWatchLogTimer_Tick);
        }

        private async void updateWatchLogTimer_Tick(object sender, EventArgs e)
        {
            // The timer is stopped during the asynchronous update so ticks cannot overlap, and
            // restarted only after it has finished.
            this.updateWatchLogTimer.Stop();

            try
            {
                await UpdateLabels();
            }
            catch (Exception)
            {
            }

            if (!this.bStopRequested)
                this.StartUpdateWatchLogTimer();
        }

        private void StopUpdateWatchLogTimer()
        {
            this.bStopRequested = true;
            if (this.updateWatchLogTimer != null && this.updateWatchLogTimer.IsEnabled)
                this.updateWatchLogTimer.Stop();
        }

        private void StartUpdateWatchLogTimer()
        {
            this.bStopRequested = false;
            if (this.updateWatchLogTimer == null)
                InitUpdateWatchLogTimer();

            // Nothing is started while labels are missing or refreshes are being ignored.
            if (this.updateWatchLogTimer != null && this.InfoItemVMs != null)
            {
                if (this.CanIgnoreRefreshView())
                    return;

                if (!this.updateWatchLogTimer.IsEnabled)
                    this.updateWatchLogTimer.Start();
            }
        }

        private bool bCurUpdateWatchLogTimerOn = false;
        private bool bStopRequested = false;
        DispatcherTimer updateWatchLogTimer;
        double updateWatchLogInterval = 500;
    }
}
