/*
 * Overview page of the stepper direct controller. It creates five parameter editors: position
 * gain, speed range, motor full steps, and torque gain and Tn. Each editor is bound to the drive
 * channel and added to the collector inherited from the base class, through which they are shown
 * and edited. Editors are built in InitEditors, which the base class calls.
 */
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;
using System.ComponentModel;
using System.Windows.Controls;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// The Overview View Model der PID  Commands
    /// </summary>
    public class StepperDirectCtrlOverviewViewModel : DMBaseViewModelWithParaViewModelExCollector
    {
        #region Constructor
        public StepperDirectCtrlOverviewViewModel() : base() { }
        public StepperDirectCtrlOverviewViewModel(DMBaseViewModel parentVM) : base(parentVM, 0)
        {
            this.Name = Strings.Direct_controller_overview;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Null when the parent is not a StepperDirectControlViewModel, so callers must check
        /// before use.
        /// </summary>
        public StepperDirectControlViewModel CtrlBlockVM => this.ParentVM is StepperDirectControlViewModel ? this.ParentVM as StepperDirectControlViewModel : null;

        public ParaViewModelEx PCtrlKp { get; private set; }

        public ParaViewModelEx Speedrange { get; private set; }

        public ParaViewModelEx MotorFullsteps { get; private set; }

        public ParaViewModelEx TCtrlKp { get; private set; }

        public ParaViewModelEx TCtrlTn { get; private set; }
        #endregion

        #region Init
        protected override void InitEditors()
        {
            // Stays null when the drive tree is not an inverter channel, and every editor below is
            // then created without a channel id.
            int? chn = null;

            if (this.DrvTree != null && this.DrvTree is DMInverterChannelType invChn)
            {
                chn = invChn.ChnId;
            }

            // The position-loop gain is bound to the PositionControl_Kv parameter and labelled Kv,
            // although the property is named PCtrlKp. Its name is a literal string, like both
            // torque parameters, while speed range and full steps come from DriveManagerParaNames.
            this.ParaViewExColl.AddParaViewModelEx(this.PCtrlKp = new ParaViewModelEx("PositionControl_Kv",
                                                                                      chn,
                                                                                      0,
                                                                                      false,
                                                                                      false, false)
            { DisplayName = Strings.Kv });

            // Speed range and full steps are the only editors laid out vertically; the other three
            // keep the default alignment.
            this.ParaViewExColl.AddParaViewModelEx(this.Speedrange = new ParaViewModelEx(DriveManagerParaNames.Stepper_Speedrange,
                                                                                         chn,
                                                                                         0,
                                                                                         false,
                                                                                         false, false)
            { DisplayName = Strings.Speed_range, Alignment = Orientation.Vertical });

            this.ParaViewExColl.AddParaViewModelEx(this.MotorFullsteps = new ParaViewModelEx(DriveManagerParaNames.Stepper_FullSteps,
                                                                                             chn,
                                                                                             0,
                                                                                             false,
                                                                                             false, false)
            { DisplayName = Strings.Motor_fullsteps, Alignment = Orientation.Vertical });

            // Gain and reset time of the torque loop, shown on this page next to the position
            // gain.
            this.ParaViewExColl.AddParaViewModelEx(this.TCtrlKp = new ParaViewModelEx("TorqueControl_Kp",
                                                                                      chn,
                                                                                      0,
                                                                                      false,
                                                                                      false, false)
            { DisplayName = Strings.Kp });

            this.ParaViewExColl.AddParaViewModelEx(this.TCtrlTn = new ParaViewModelEx("TorqueControl_Tn", chn, 0, false,
                                                                                      false, false)
            { DisplayName = Strings.Tn });
        }
        #endregion

    }
}
