/*
 * Overview page of the V/f block for one parameter set. It registers four parameter editors for
 * the channel and reads the asynchronous controller settings whose enable flags the page shows.
 * Init finds that controller from the channel's block for this parameter set. RefreshView loads
 * the controller's set values from the drive and copies three enable flags out of it.
 */
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;
using System;
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class VfControlOverviewViewModel : DMBaseViewModelWithParaset
    {
        public VfControlOverviewViewModel()
            : this(null, 0, false)
        {
        }

        public VfControlOverviewViewModel(DMBaseViewModel parentVM, int nParaSet, bool isParasetSupported)
            : base(parentVM, nParaSet)
        {
            this.Name = isParasetSupported ? Strings.Vf_Control_overview + string.Format(" @ {0}", nParaSet) : Strings.Vf_Control_overview;
            // Kept so the page can reach the block's control-mode flags; it stays null for any
            // other parent.
            if (ParentVM is VfControlBlockViewModel)
            {
               this.VfControlBlockVM = (this.ParentVM as VfControlBlockViewModel);
            }
        }

        public VfControlBlockViewModel VfControlBlockVM { get; private set; }
        private ControllerTypeAsynchron controlAsynchron;

        public ParasetParasViewModel PCtrlKp { get; private set; }
        public ParasetParasViewModel Acceleration { get; private set; }
        public ParasetParasViewModel Deceleration { get; private set; }
        public ParasetParasViewModel Vmax { get; private set; }

        protected override void InitEditors()
        {
            // Falls back to channel 0 when the tree node is not an inverter channel.
            int nChnId = 0;
            if (this.DrvTree != null && this.DrvTree is DMInverterChannelType)
            {
                nChnId = (this.DrvTree as DMInverterChannelType).ChnId;
            }

            // The parameter names passed here select the parameters to edit; the orientation sets
            // the editor layout.
            this.PCtrlKp = base.AddParasetParas("PositionControl_Kv", nChnId, Strings.Kv, Orientation.Horizontal);

            this.Acceleration = base.AddParasetParas("Acceleration", nChnId, Strings.Accel, Orientation.Vertical); // Control Acceleration Value
            this.Deceleration = base.AddParasetParas("Deceleration", nChnId, Strings.Decel, Orientation.Vertical); // Control Deceleration Value
            this.Vmax = base.AddParasetParas("VelocityControl_Vmax", nChnId, Strings.Vmax, Orientation.Vertical);
        }

        public override void Init(DriveLogic driveLogic, IDriveTree idrvTree)
        {
            base.Init(driveLogic, idrvTree);
            try
            {
                // Any failure in this chain, such as a tree node that is not a channel, is
                // swallowed and leaves controlAsynchron null. In that case RefreshView skips the
                // controller update.
                this.controlAsynchron = (this.DrvTree as DMInverterChannelType).Block[this.ParasetId].Controller.Asynchron;
            }
            catch (System.Exception)
            {
            }
        }

        public override async System.Threading.Tasks.Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            if (await base.RefreshView(eRequestMode) == false)
            {
                return false;
            }

            if (this.TcLogic != null && this.controlAsynchron != null)
            {
                // Loads the drive's set values into the controller model before its enable flags
                // are read.
                await this.TcLogic.UpdateModelWithPara(DrvTree, this.controlAsynchron, WhichValue.SetValue);

                // These flags are plain auto-properties, so the change notification is raised by
                // hand after each assignment.
                this.IsASMAccelCtrlActive = this.controlAsynchron.EnableAccelerationControl; OnPropertyChanged("IsASMAccelCtrlActive");
                this.IsASMSlipCompensationActive = this.controlAsynchron.EnableSlipCompensation; OnPropertyChanged("IsASMSlipCompensationActive");
                this.IsStallProtectionCtrlActive = this.controlAsynchron.EnableStallProtectionControl; OnPropertyChanged("IsStallProtectionCtrlActive");
            }
            return true;
        }

        public bool IsStallProtectionCtrlActive { get; set; }
        public bool IsASMAccelCtrlActive { get; set; }
        public bool IsASMSlipCompensationActive { get; set; }
    }
}
