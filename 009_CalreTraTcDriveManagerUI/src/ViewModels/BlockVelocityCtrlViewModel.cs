/*
 * Exposes the velocity-controller parameters for voltage mode as editor entries, under a parent
 * view model that is expected to be a BlockCommutationControlViewModel. InitEditors overrides the
 * base hook: it builds one ParaViewModelEx per drive parameter name and registers each in the
 * inherited ParaViewExColl collector. When the drive tree node is an inverter channel, its channel
 * id is passed along as an offset.
 */
using CalreTra.TcDriveManagerLib;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class BlockVelocityCtrlViewModel : DMBaseViewModelWithParaViewModelExCollector
    {
        public BlockVelocityCtrlViewModel() : base() { }
        /// <summary>
        /// The second base argument is fixed at 0. Name is set only in this constructor; the
        /// parameterless one leaves it to the base.
        /// </summary>
        public BlockVelocityCtrlViewModel(DMBaseViewModel parentVM) : base(parentVM, 0)
        {
            Name = Culture.Strings.Velocity_controller_voltage_mode;
        }

        /// <summary>
        /// A plain cast: a null parent yields null, and a parent of any other type throws
        /// InvalidCastException on access.
        /// </summary>
        public BlockCommutationControlViewModel CtrlBlockVM
        {
            get
            {
                return (BlockCommutationControlViewModel)ParentVM;
            }
        }

        public ParaViewModelEx Acceleration { get; private set; }
        public ParaViewModelEx VSet { get; private set; }
        public ParaViewModelEx Vmax { get; private set; }
        public ParaViewModelEx VCtrlKp { get; private set; }
        public ParaViewModelEx VCtrlTn { get; private set; }
        public ParaViewModelEx VeloFeedforward { get; private set; }
        public ParaViewModelEx VeloFeedback { get; private set; }
        public ParaViewModelEx VeloStandStill { get; private set; }
        public ParaViewModelEx VeloStandStillTime { get; private set; }
        public ParaViewModelEx TAct { get; private set; }
        public ParaViewModelEx PosActFb1 { get; private set; }

        protected override void InitEditors()
        {
            // Stays null when DrvTree is null or is not a DMInverterChannelType, so every
            // parameter below is then created without a channel offset.
            int? ctrlOffset = null;
            if ((DrvTree != null) && (DrvTree is DMInverterChannelType))
            {
                ctrlOffset = (DrvTree as DMInverterChannelType).ChnId;
            }

            // Each property is assigned inside the call, so the property and the collector entry
            // are the same object. Acceleration, VSet, Vmax, the feedforward and feedback entries,
            // TAct and PosActFb1 get vertical alignment; Kp, Tn and the two standstill entries
            // keep the default.
            ParaViewExColl.AddParaViewModelEx(
                Acceleration = new ParaViewModelEx("Acceleration", ctrlOffset) { DisplayName = Culture.Strings.Accel, Alignment = System.Windows.Controls.Orientation.Vertical }
            );
            ParaViewExColl.AddParaViewModelEx(
                VSet = new ParaViewModelEx("VelocitySet", ctrlOffset) { DisplayName = Culture.Strings.V_set, Alignment = System.Windows.Controls.Orientation.Vertical }
            );
            ParaViewExColl.AddParaViewModelEx(
                VCtrlKp = new ParaViewModelEx("VelocityControl_Kp_VoltageMode", ctrlOffset) { DisplayName = Culture.Strings.Kp }
            );
            ParaViewExColl.AddParaViewModelEx(
                VCtrlTn = new ParaViewModelEx("VelocityControl_Tn_VoltageMode", ctrlOffset) { DisplayName = Culture.Strings.Tn }
            );
            ParaViewExColl.AddParaViewModelEx(
                Vmax = new ParaViewModelEx("VelocityControl_Vmax", ctrlOffset) { DisplayName = Culture.Strings.Vmax, Alignment = System.Windows.Controls.Orientation.Vertical }
            );
            ParaViewExColl.AddParaViewModelEx(
                VeloFeedforward = new ParaViewModelEx("VelocityControl_Feedforward", ctrlOffset) { DisplayName = Culture.Strings.Feedforward, Alignment = System.Windows.Controls.Orientation.Vertical }
            );
            ParaViewExColl.AddParaViewModelEx(
                VeloFeedback = new ParaViewModelEx("VelocityControl_VeloFeedback", ctrlOffset) { DisplayName = Culture.Strings.Velo_feedback, Alignment = System.Windows.Controls.Orientation.Vertical }
            );
            ParaViewExColl.AddParaViewModelEx(
                VeloStandStill = new ParaViewModelEx("VelocityControl_VeloStandStill", ctrlOffset) { DisplayName = Culture.Strings.Standstill_window }
            );
            ParaViewExColl.AddParaViewModelEx(
                VeloStandStillTime = new ParaViewModelEx("VelocityControl_VeloStandStillTime", ctrlOffset) { DisplayName = Culture.Strings.Monitoring_time }
            );
            ParaViewExColl.AddParaViewModelEx(
                TAct = new ParaViewModelEx("TorqueControl_TAct", ctrlOffset) { DisplayName = Culture.Strings.T_act, Alignment = System.Windows.Controls.Orientation.Vertical }
            );

            // PosActFb1 uses the same channel offset as the controller parameters.
            ParaViewExColl.AddParaViewModelEx(
                PosActFb1 = new ParaViewModelEx("PosActFb1", ctrlOffset) { DisplayName = Culture.Strings.P_act_Fb1, Alignment = System.Windows.Controls.Orientation.Vertical }
            );
        }
    }
}
