/*
 * Overview page of the block commutation controller, offering three gain editors: position Kv and
 * voltage-mode velocity Kp and Tn, each with a localized label. InitEditors registers them in the
 * collector inherited from the base class, tied to the channel number when the tree node is an
 * inverter channel.
 */
using Privalix.TcMbxGateway;
using CalreTra.TcBaseData;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class BlockControlOverviewViewModel : DMBaseViewModelWithParaViewModelExCollector
    {
        #region ctor

        public BlockControlOverviewViewModel()
        {
        }

        public BlockControlOverviewViewModel(DMBaseViewModel parentVM) : base(parentVM, 0)
        {
            this.Name = Strings.Block_commutation_controller_o;
        }

        #endregion

        #region Parent 

        public BlockCommutationControlViewModel CtrlBlockVM
        {
            // A direct cast: it throws InvalidCastException when the parent is another view model
            // type and returns null when there is no parent.
            get { return (BlockCommutationControlViewModel)this.ParentVM; }
        }

        #endregion

        #region Controller Kp

        public ParaViewModelEx PCtrlKp
        {
            get; private set;
        }

        public ParaViewModelEx VCtrlKp
        {
            get; private set;
        }

        public ParaViewModelEx VCtrlTn
        {
            get; private set;
        }

        #endregion

        #region Init Editors
        protected override void InitEditors()
        {
            // Stays null for non-channel nodes, so the editors are then not tied to a channel.
            int? chn = null;
            if (DrvTree != null && DrvTree is DMInverterChannelType)
                chn = (DrvTree as DMInverterChannelType).ChnId;

            ParaViewExColl.AddParaViewModelEx(PCtrlKp = new ParaViewModelEx("PositionControl_Kv", chn)
            {
                DisplayName = Strings.Kv
            });

            ParaViewExColl.AddParaViewModelEx(VCtrlKp = new ParaViewModelEx("VelocityControl_Kp_VoltageMode", chn)
            {
                DisplayName = Strings.Kp
            });

            ParaViewExColl.AddParaViewModelEx(VCtrlTn = new ParaViewModelEx("VelocityControl_Tn_VoltageMode", chn)
            {
                DisplayName = Strings.Tn
            });
        }
        #endregion

    }
}
