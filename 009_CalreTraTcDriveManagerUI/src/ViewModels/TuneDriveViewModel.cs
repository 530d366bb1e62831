namespace CalreTra.TcDriveManagerUI.ViewModels
{
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CalreTra.TcDriveBase.Models;
using TcDriveManagerLib;
using TcDriveManagerUI.Resources;
using TcDriveManagerUI.ViewModels;
using System.Text.RegularExpressions;
using CalreTra.TcDriveManagerUI.Culture;
    /// <summary>
    /// Tune drive section; the control pages shown depend on drive product revision and motor
    /// control mode.
    /// </summary>
    public class TuneDriveViewModel : DMBaseWithPagesViewModel
    {
        private CtrlBlockDiagramViewModel ctlBlockDiagramVM;
        private VfControlColViewModel vfControlVM;
        private BlockCommutationControlViewModel blockControlVM;
        private AdvancedTuningViewModel advancedTuningVM;
#if AUTOTUNING_PAGE // the autotuning page of another version, which nothing here creates: see the README
        private AutotuningViewModel AutotuningVM;
#endif
        private StepperDirectControlViewModel stepperDirectControlVM;
        public OperationModeViewModel OperationModeVM { get; private set; }

        public TuneDriveViewModel()
            : this(null)
        { 
        }

        public TuneDriveViewModel(DMBaseViewModel parentVM)
            : base(parentVM)
        {
            this.Name = Strings.Tune_drive;
            this.Symbol = PictureDb.GetXamlPic("Tune drive");
            this.InitPages();
        }

        /// <summary>
        /// The block diagram page is always present and is the default; the other pages start
        /// collapsed until SetControlVisible shows them.
        /// </summary>
        protected override void InitPages()
        {
             
            OperationModeVM = new OperationModeViewModel(this);
            this.PageViewModels.Add(ctlBlockDiagramVM = new CtrlBlockDiagramViewModel(this));
            this.PageViewModels.Add(vfControlVM = new VfControlColViewModel(this) { Visibility = System.Windows.Visibility.Collapsed });
            this.PageViewModels.Add(blockControlVM = new BlockCommutationControlViewModel(this) { Visibility = System.Windows.Visibility.Collapsed });
            this.PageViewModels.Add(stepperDirectControlVM = new StepperDirectControlViewModel(this) { Visibility = System.Windows.Visibility.Collapsed });
            this.PageViewModels.Add(advancedTuningVM = new AdvancedTuningViewModel(this) { Visibility = System.Windows.Visibility.Collapsed });
            CurrentPageViewModel = ctlBlockDiagramVM;
        }

        /// <summary>
        /// The operation mode model is not in PageViewModels and needs its own Init call.
        /// </summary>
        public override void Init(DriveLogic driveLogic, IDriveTree idrvTree)
        {
            base.Init(driveLogic, idrvTree);
            
            OperationModeVM.Init(driveLogic, idrvTree);
            
            foreach (IPageViewModel pageVM in this.PageViewModels)
            {
                if (pageVM is DMBaseViewModel)
                {
                    (pageVM as DMBaseViewModel).Init(driveLogic, idrvTree);
                }
            }
        }

        public override async Task OnDMDriveStatusChanged(TcDMDriveStatus tcDMDriveStatus, string statusProp)
        {
            // Drive online changes refresh only when a status object is given; TwinCAT run mode
            // changes always refresh.
            if ((tcDMDriveStatus != null && statusProp == "IsDriveOnline") || statusProp == "IsTcInRunMode")
            {
                await this.RefreshView();
            }
        }

        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode=TcDMRefreshMode.Normal)
        {
            try
            {
                if (this.CanIgnoreRefreshView() || this.DrvLogic == null)
                {
                    return false;
                }
                // Operation mode is refreshed before page visibility is set, and only the current
                // page is refreshed.
                await OperationModeVM.RefreshView(eRequestMode);
                SetControlVisible();

                if (this.CurrentPageViewModel != null)
                {
                    await (this.CurrentPageViewModel as DMBaseViewModel).RefreshView(eRequestMode);
                }
                return true;
            }
            catch
            {

            }
            return false;
        }

        public override void ChangeToCompatibleType(ChangeToCompatibleTypeState state)
        {
            base.ChangeToCompatibleType(state);
            if (OperationModeVM != null)
            {
                OperationModeVM.ChangeToCompatibleType(state);
            }
        }

        public override List<NavigatorTreeViewModel> GetNavigatorTreeViewModels()
        {
            this.SetControlVisible();

            return base.GetNavigatorTreeViewModels();
        }

        /// <summary>
        /// The V/f page is collapsed for ELJP70xx and ELJP74xx, and block commutation shows only
        /// for ELJP74xx, stepper direct control only for ELJP70xx.
        /// </summary>
        private void SetControlVisible()
        {
            try
            {
   
                if (Regex.IsMatch((this.DrvData as TcDMDriveBase).ProductRevision, DriveLogic.ELJP70xx) || Regex.IsMatch((this.DrvData as TcDMDriveBase).ProductRevision, DriveLogic.ELJP74xx))
                {
                    vfControlVM.Visibility = System.Windows.Visibility.Collapsed;
                }
                blockControlVM.Visibility = Regex.IsMatch((this.DrvData as TcDMDriveBase).ProductRevision, DriveLogic.ELJP74xx) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                stepperDirectControlVM.Visibility = Regex.IsMatch((this.DrvData as TcDMDriveBase).ProductRevision, DriveLogic.ELJP70xx) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                if (vfControlVM != null)
                {
                    // For other drives the V/f page is shown only when some block has an
                    // asynchronous motor database in U_F control mode.
                    bool visb = false;
                    if (this.DrvLogic != null && this.DrvTree != null && this.DrvTree is DMInverterChannelType)
                    {
                        DMInverterChannelType inverterChannel = this.DrvTree as DMInverterChannelType;
                        visb = inverterChannel.Block != null
                                && inverterChannel.Block.FirstOrDefault(b =>
                                                                                    b.Motor != null
                                                                                    && b.Motor.AsynchronAcMotorDatabase != null
                                                                                    && b.Motor.AsynchronICtrlMode == AsynchronDaldaRelMode.UFControl
                                                                                    ) != null;
                    }
                    vfControlVM.Visibility = visb ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;

                    // Leaves a hidden V/f page by switching back to the block diagram.
                    if (!visb)
                    {
                        if (this.CurrentPageViewModel == vfControlVM)
                        {
                            this.CurrentPageViewModel = this.ctlBlockDiagramVM;
                        }
                    }
                }
            }
            catch
            {

            }
        }


        /// <summary>
        /// Downloads the operation mode first, then only the current page.
        /// </summary>
        public override async Task<bool> Download()
        {
            try
            {
                if (this.CanIgnoreRefreshView() || this.DrvLogic == null)
                {
                    return false;
                }
                await OperationModeVM.Download();

                if (this.CurrentPageViewModel != null)
                {
                    await (this.CurrentPageViewModel as DMBaseViewModel).Download();
                }
                return true;
            }
            catch
            {

            }
            return false;
        }
    }
}
