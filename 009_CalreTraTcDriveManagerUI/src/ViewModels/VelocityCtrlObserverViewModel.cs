using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;
using System;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// Model for the velocity observer section of the velocity control.
    /// </summary>
    public class VelocityCtrlObserverViewModel : DMBaseViewModel
    {
        /// <summary>
        ///  Contains the observer parameters.
        /// </summary>
        private DMParaViewModelExCollector paraViewExColl = new DMParaViewModelExCollector();

        /// <summary>
        /// Contains the motor inertia mass and load inertia mass parameter.
        /// </summary>
        private DMParaViewModelExCollector loadMotorInertiaMassParaViewExColl = new DMParaViewModelExCollector();

        /// <summary>
        /// Constructor with null as the parent ViewModel.
        /// </summary>
        public VelocityCtrlObserverViewModel() : this(null)
        {
        }

        /// <summary>
        /// Constructor, initializes the superclass <see cref="DMBaseViewModel"/>.
        /// </summary>
        public VelocityCtrlObserverViewModel(DMBaseViewModel parentVM) : base(parentVM)
        {
            Name = Strings.Velocity_calculation;
        }

        /// <summary>
        /// On drive changed call the base method and initiate the editors.
        /// </summary>
        /// <param name="driveLogic"></param>
        /// <param name="idrvTree"></param>
        public override void Init(DriveLogic driveLogic, IDriveTree idrvTree)
        {
            base.Init(driveLogic, idrvTree);

            // Without drive logic the editors are never created, so the observer and inertia
            // properties stay null.
            if (null == DrvLogic) return;
            InitEditors();
            // Collections are initialised after InitEditors so that Init sees every parameter view
            // model already added.
            paraViewExColl.Init(this);
            loadMotorInertiaMassParaViewExColl.Init(this);
        }

        /// <summary>
        /// Refreshes the ViewModel parameters.
        /// </summary>
        /// <param name="eRequestMode"></param>
        /// <returns></returns>
        public override async System.Threading.Tasks.Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            try
            {
                // Any exception from either collection is swallowed, and the refresh reports false
                // instead of throwing.
                if (this.CanIgnoreRefreshView()) return false;
                if (null == DrvLogic) return false;
                // The observer parameters are refreshed before the inertia values; if the first
                // refresh throws, the inertia values are not refreshed.
                await paraViewExColl.RefreshView(eRequestMode);
                await loadMotorInertiaMassParaViewExColl.RefreshView(eRequestMode);
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Downloads the values to the drive.
        /// </summary>
        /// <returns></returns>
        public override async System.Threading.Tasks.Task<bool> Download()
        {
            // The same skip check as RefreshView applies, so an ignored view never writes to the
            // drive.
            if (this.CanIgnoreRefreshView()) return false;
            if (null == DrvLogic) return false;

            try
            {
                // If the observer download fails, the inertia values are not sent, but any
                // observer values already written stay on the drive.
                await paraViewExColl.Download();
                await loadMotorInertiaMassParaViewExColl.Download();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// ParaViewModel for observer mode.
        /// </summary>
        public ParaViewModelEx VeloObsMode
        {
            get;
            private set;
        }

        /// <summary>
        /// ParaViewModel for observer bandwidth.
        /// </summary>
        public ParaViewModelEx VeloObsBandwidth
        {
            get;
            private set;
        }

        /// <summary>
        /// ParaViewModel for observer feedforward.
        /// </summary>
        public ParaViewModelEx VeloObsFeedforward
        {
            get;
            private set;
        }

        /// <summary>
        /// ParaViewModel for observer  correction factor.
        /// </summary>
        public ParaViewModelEx VeloObsCorrectFactor
        {
            get;
            private set;
        }

        /// <summary>
        /// ParaViewModel for observer damping.
        /// </summary>
        public ParaViewModelEx VeloObsDamping
        {
            get;
            private set;
        }

        /// <summary>
        /// ParaViewModel for the motor inertia mass.
        /// </summary>
        public ParaViewModelEx MotorInertiaMass
        {
            get;
            private set;
        }

        /// <summary>
        /// ParaViewModel for the load inertia mass.
        /// </summary>
        public ParaViewModelEx LoadInertiaMass
        {
            get;
            private set;
        }

        /// <summary>
        /// Contains the observer parameters.
        /// </summary>
        public DMParaViewModelExCollector ParaViewExColl
        {
            get { return paraViewExColl; }
        }

        /// <summary>
        /// Initializes the para viewmodels.
        /// </summary>
        private void InitEditors()
        {
            // Inverter Channel?
            Int32? iChannelId = null;
            // Only an inverter channel supplies a channel id; otherwise the parameters are created
            // without one.
            if (this.DrvTree != null && this.DrvTree is DMInverterChannelType)
            {
                iChannelId = (DrvTree as DMInverterChannelType).ChnId;
            }

            // Observer Mode
            paraViewExColl.AddParaViewModelEx(
                VeloObsMode = (new ParaViewModelEx("VelocityControl_ObserverMode", iChannelId)
                {
                    DisplayName = CalreTra.TcDriveManagerUI.Culture.Strings.Mode,
                    Alignment = System.Windows.Controls.Orientation.Horizontal
                }));

            // Observer Bandwidth
            paraViewExColl.AddParaViewModelEx(
                VeloObsBandwidth = (new ParaViewModelEx("VelocityControl_ObserverBandwidth", iChannelId)
                {
                    DisplayName = CalreTra.TcDriveManagerUI.Culture.Strings.Bandwidth,
                    Alignment = System.Windows.Controls.Orientation.Horizontal
                }));

            // Observer Feedforward
            paraViewExColl.AddParaViewModelEx(
                VeloObsFeedforward = (new ParaViewModelEx("VelocityControl_ObserverFeedforward", iChannelId)
                {
                    DisplayName = CalreTra.TcDriveManagerUI.Culture.Strings.Feedforward,
                    Alignment = System.Windows.Controls.Orientation.Horizontal
                }));

            // Velocity Observer Correction factor (TorqueToAccel)
            paraViewExColl.AddParaViewModelEx(
                VeloObsCorrectFactor = (new ParaViewModelEx("VelocityControl_ObserverCorrectionFactorTorqueToAccel", iChannelId)
                {
                    DisplayName = CalreTra.TcDriveManagerUI.Culture.Strings.Correction_factor_torque_acceleration,
                    Alignment = System.Windows.Controls.Orientation.Horizontal
                }));

            // Observer Damping
            paraViewExColl.AddParaViewModelEx(
                VeloObsDamping = (new ParaViewModelEx("VelocityControl_ObserverDamping", iChannelId)
                {
                    DisplayName = CalreTra.TcDriveManagerUI.Culture.Strings.Damping,
                    Alignment = System.Windows.Controls.Orientation.Horizontal
                }));

            // Velocity Observer Motor Inertia Mass
            loadMotorInertiaMassParaViewExColl.AddParaViewModelEx(
                MotorInertiaMass = (new ParaViewModelEx("MotorInertiaMass", iChannelId)
                {
                    Alignment = System.Windows.Controls.Orientation.Horizontal
                }));

            // Velocity Observer Load Inertia Mass
            loadMotorInertiaMassParaViewExColl.AddParaViewModelEx(
                LoadInertiaMass = (new ParaViewModelEx("LoadInertiaMass", iChannelId)
                {
                    Alignment = System.Windows.Controls.Orientation.Horizontal
                }));
        }
    }
}
