using Privalix.TcDriveUICommon.ViewModels;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;
using CalreTra.TcDriveManagerLib;
using System.Text.RegularExpressions;
using CalreTra.TcDriveManagerUI.Culture;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// ViewModel for MotorBrakeControlViewModel
    /// </summary>
    public class MotorBrakeControlViewModel : DMBaseViewModel
    {
        /// <summary>
        /// Brake Control Channel
        /// </summary>
        DMInverterChannelType DrvChannel;

        /// <summary>
        /// indicate whether the MotorbrakeStatusCheckTimer is running
        /// </summary>
        bool bCurMotorbrakeStatusCheckTimerOn = false;
        bool motorbrakeStatusCheckerStarted = false;

        /// <summary>
        /// the index of the motor brake block
        /// </summary>
        private int workBlock = 0;

        /// <summary>
        /// timer for refreshing motor brake status
        /// </summary>
        private DispatcherTimer motorbrakeStatusCheckTimer;

        /// <summary>
        /// refresh motor brake status interval
        /// </summary>
        double motorbrakeStatusCheckInterval = 1000;

        /// <summary>
        /// Initializes a new instance of the MotorBrakeControlViewModel class.
        /// </summary>
        public MotorBrakeControlViewModel()
            : this(null)
        {
        }
        /// <summary>
        /// Initializes a new instance of the MotorBrakeControlViewModel class.
        /// </summary>
        /// <param name="parentVM">Parent view model</param>
        public MotorBrakeControlViewModel(DMBaseViewModel parentVM)
            : base(parentVM)
        {
            //set name from UI text file
            Name = Strings.Motor_brake_force;


            //set active the default
            IsActive = true;

            //init brake control cmd
            ForceLockCommand = new RelayCommand(async (p) =>
            {
                // Each command awaits the request, shows its result in PageInfo, reads the status
                // back and then starts the one-second refresh timer.
                await ForceFuntion(MotorBrakeForceControlEnum.ForceLock);

            });
            ForceUnLockCommand = new RelayCommand(async (p) =>
            {
                // The unlock button sends ResetAndLockMotorBrake. The status text for
                // ResetAndLockedForce is the "manually unlocked" string, so the two must stay
                // paired.
                await ForceFuntion(MotorBrakeForceControlEnum.ResetAndLockMotorBrake);
            });

            ReleaseForceCommand = new RelayCommand(async (p) =>
            {
                await ForceFuntion(MotorBrakeForceControlEnum.Automatic);

            });

        }

        /// <summary>
        /// Initializes the specified drive logic.
        /// </summary>
        /// <param name="driveLogic">The drive logic.</param>
        /// <param name="idrvTree">The idrv tree.</param>
        public override void Init(DriveLogic driveLogic, IDriveTree idrvTree)
        {
            base.Init(driveLogic, idrvTree);
            // Only inverter channels carry brake blocks. For any other tree node DrvChannel stays
            // null, and RefreshVisibility then keeps the view collapsed.
            if (idrvTree is DMInverterChannelType)
            {
                DrvChannel = idrvTree as DMInverterChannelType;

                //allow force motor brake by default
                if (Regex.IsMatch(DrvData.ProductRevision, DriveLogic.AX5xxx) ||
                    Regex.IsMatch(DrvData.ProductRevision, DriveLogic.AX8xxx) ||
                    Regex.IsMatch(DrvData.ProductRevision, DriveLogic.AMP8xxx) ||
                    Regex.IsMatch(DrvData.ProductRevision, DriveLogic.MD8xxx))
                    IsForceUnLockAvailible = IsReleaseForceAvailible = IsForceLockAvailible = true;
                else if (Regex.IsMatch(DrvData.ProductRevision, DriveLogic.ELJP72xx) ||
                    Regex.IsMatch(DrvData.ProductRevision, DriveLogic.AMI8xxx) ||
                    Regex.IsMatch(DrvData.ProductRevision, DriveLogic.ELM72xx))
                {
                    // On these drive families lock is offered only when the drive helper is an
                    // EL7TcDriveHelperBase that reports it for this channel. Otherwise
                    // IsForceLockAvailible stays false.
                    IsReleaseForceAvailible = IsForceUnLockAvailible = true;
                    if (TcLogic.TcDriveHelper is EL7TcDriveHelperBase)
                        IsForceLockAvailible = ((EL7TcDriveHelperBase)TcLogic.TcDriveHelper).IsForceLockAvailible(idrvTree);
                }
                // The availability properties have plain private setters that raise no
                // notification, so bindings only see the new values through these explicit raises.
                RaisePropertyChanged("IsForceLockAvailible");
                RaisePropertyChanged("IsForceUnLockAvailible");
                RaisePropertyChanged("IsReleaseForceAvailible");

            }
        }

        /// <summary>
        /// Refreshes the view.
        /// </summary>
        /// <param name="eRequestMode">The reuqest mode of refreshing, if it is loaded, it will refresh actual values,otherwise it will refresh from buffered data</param>
        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            await base.RefreshView(eRequestMode);

            //refresh whether show the view;

            RefreshVisibility();
            // The status is read only while the view is visible, that is, while the drive is
            // online and block workBlock has a brake. This avoids device reads that cannot
            // succeed.
            if (Visibility == System.Windows.Visibility.Visible)
            {
               await RefreshForceMotorBrakeStatus();
            }

            return true;
        }

        /// <summary>
        /// Changes to compatible type.
        /// </summary>
        /// <param name="state">The state.</param>
        public override void ChangeToCompatibleType(ChangeToCompatibleTypeState state)
        {
            base.ChangeToCompatibleType(state);
            if (state == ChangeToCompatibleTypeState.Bigining)
            {
                // The timer is paused while in compatible mode. The flag remembers that it was
                // running so that leaving the mode can restart it.
                if (motorbrakeStatusCheckTimer != null && motorbrakeStatusCheckerStarted)
                {
                    bCurMotorbrakeStatusCheckTimerOn = true;
                    StartStopMotorBrakeStatusChecker(false);
                }
            }
            else if (bCurMotorbrakeStatusCheckTimerOn)
            {
                StartStopMotorBrakeStatusChecker(true);
            }
        }

        /// <summary>
        /// Refreshes the visibility.
        /// </summary>
        private void RefreshVisibility()
        {
            if (DrvData != null && DrvData.Status != null && DrvChannel!=null && DrvChannel.Block!=null)
                Visibility = DrvData.Status.IsDriveOnline && DrvChannel.Block[workBlock].Brake != null ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            else
                Visibility = System.Windows.Visibility.Collapsed;

        }

        /// <summary>
        /// Refreshes the force motor brake status.
        /// </summary>
        private async Task RefreshForceMotorBrakeStatus()
        {
            if (CanIgnoreRefreshView())
                return;
            if (DrvLogic == null)
                return;

            // Item1 is the brake state. Item2 is the verification result. A null Item2 means the
            // request produced no result at all.
            var statusResult = await TcLogic.GetForceMotorBrakeStatus(DrvTree, workBlock);
            MotorBrakeForceStatusEnum forceStatus = statusResult.Item1;
            VerifyResult result = statusResult.Item2;
            if (result != null)
            {
                if (result.IsValid)
                {
                    if (forceStatus == MotorBrakeForceStatusEnum.AutomaticUnknown)
                        ForceMotorBrakeStatus = Strings.motor_brake_is_automatically;
                    else if (forceStatus == MotorBrakeForceStatusEnum.AutomaticLocked)
                        ForceMotorBrakeStatus = Strings.motor_brake_is_automatically_l;
                    else if (forceStatus == MotorBrakeForceStatusEnum.AutomaticUnlocked)
                        ForceMotorBrakeStatus = Strings.motor_brake_is_automatically_u;
                    else if (forceStatus == MotorBrakeForceStatusEnum.ForceLocked)
                        ForceMotorBrakeStatus = Strings.motor_brake_is_manually_locked;
                    else if (forceStatus == MotorBrakeForceStatusEnum.ResetAndLockedForce)
                        ForceMotorBrakeStatus = Strings.motor_brake_is_manually_unlocked;
                    else if (forceStatus == MotorBrakeForceStatusEnum.Unknown)
                        ForceMotorBrakeStatus = Strings.unknown_1;
                }
                else
                    ForceMotorBrakeStatus = result.ErrMessage;
            }
            else
                ForceMotorBrakeStatus = Strings.Failed_to_get_force_motor_brak;
            // Raised for every outcome, so a bound view shows the error text as well as a state.
            RaisePropertyChanged("ForceMotorBrakeStatus");
        }

        /// <summary>
        /// Gets or sets the force motor brake status.
        /// </summary>
        /// <value>The force motor brake status.</value>
        public string ForceMotorBrakeStatus { get; set; }


        /// <summary>
        /// Runs when drive status changed.
        /// </summary>
        /// <param name="tcDMDriveStatus">The tc dm drive status.</param>
        /// <param name="statusProp">The status prop.</param>
        public async override Task OnDMDriveStatusChanged(TcDMDriveStatus tcDMDriveStatus, string statusProp)
        {
            if (tcDMDriveStatus != null)
            {
                // Sucessfully Logged.
                if (statusProp == "IsDriveOnline")
                {
                    await RefreshView(TcDMRefreshMode.Normal);
                }
            }
        }

        #region new ones
        public ICommand ForceLockCommand { get; private set; }

        public bool IsForceLockAvailible { get; private set; }

        public ICommand ForceUnLockCommand { get; private set; }

        public bool IsForceUnLockAvailible { get; private set; }

        public ICommand ReleaseForceCommand { get; private set; }

        public bool IsReleaseForceAvailible { get; private set; }

        #endregion

        /// <summary>
        /// Fors the funtion.
        /// </summary>
        /// <param name="motorBrakeForceEnum">The motor brake force enum.</param>
        private async Task ForceFuntion(MotorBrakeForceControlEnum motorBrakeForceEnum)
        {
            if (TcLogic != null)
            {
                var vf = await TcLogic.ForceMotorBrake(DrvTree, workBlock, motorBrakeForceEnum);

                // A non-null result always shows its ErrMessage, whether or not it is valid.
                if (vf != null) PageInfo = vf.ErrMessage;
                else PageInfo = Strings.Failed_to_force_motor_brake;
                await RefreshForceMotorBrakeStatus();
                StartStopMotorBrakeStatusChecker(true);
            }
        }

        #region refresh motor brake status timer

        /// <summary>
        /// timer for refreshing motor brake status
        /// </summary>
        private void InitDigitalIOCheckTimer()
        {
            motorbrakeStatusCheckTimer = new DispatcherTimer();
            // The interval is 1000 ms, truncated to int. A fractional interval would lose its
            // fraction.
            motorbrakeStatusCheckTimer.Interval = new TimeSpan(0, 0, 0, 0, (int)motorbrakeStatusCheckInterval);
            motorbrakeStatusCheckTimer.Tick += digitalIOStatusCheckTimer_Tick;
        }

        /// <summary>
        /// Motor brake status check timer tick.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private async void digitalIOStatusCheckTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // The timer is stopped during the awaited read and restarted afterwards. This
                // prevents ticks from overlapping when a device read takes longer than one
                // interval.
                if (sender == motorbrakeStatusCheckTimer)
                {
                    if (motorbrakeStatusCheckTimer != null)
                        motorbrakeStatusCheckTimer.Stop();

                    await RefreshForceMotorBrakeStatus();

                    // If Dispose nulls the field or a pause stops the checker during the await, the
                    // restart is skipped, so a disposed or paused view model does not resume polling.
                    if (motorbrakeStatusCheckTimer != null && motorbrakeStatusCheckerStarted)
                        motorbrakeStatusCheckTimer.Start();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Starts or stops the motor brake status checker.
        /// </summary>
        /// <param name="bStart">if set to <c>true</c> [b start].</param>
        private void StartStopMotorBrakeStatusChecker(bool bStart)
        {
            motorbrakeStatusCheckerStarted = bStart;
            if (bStart)
            {
                // The timer is created lazily on first start, so polling begins only after the
                // first force command or a resume from compatible mode.
                if (motorbrakeStatusCheckTimer == null)
                    InitDigitalIOCheckTimer();

                if (motorbrakeStatusCheckTimer != null)
                    motorbrakeStatusCheckTimer.Start();
            }
            else
            {
                if (motorbrakeStatusCheckTimer != null)
                    motorbrakeStatusCheckTimer.Stop();
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // The timer is stopped before the reference is dropped. Otherwise the running timer's
            // Tick handler would keep this instance alive and polling.
            StartStopMotorBrakeStatusChecker(false);
            motorbrakeStatusCheckTimer = null;
        }
        #endregion

    }
}
