/*
 * Shows and edits the velocity-controller settings of one drive channel, such as acceleration and
 * deceleration, setpoints, Kp and Tn, standstill monitoring and actual values. Each value is a
 * ParaViewModelEx editor that is exposed as a property and also registered in a single collector.
 * Refresh, download and the NC-unit display flag are all handed on to that collector. Init must
 * run with a non-null drive logic before the editors are built and bound to this view model. A
 * refresh happens when the caller asks for one, when the NC-unit command runs, or when this
 * channel's linked NC item path changes.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;

using Privalix.TcDriveUICommon.ViewModels;

using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;
using CalreTra.TcDriveManagerUI.Views;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class VelocityCtrlViewModel : DMBaseViewModel
    {
        /// <summary>
        /// Holds every editor that InitEditors registers, so one RefreshView or Download call on it
        /// covers all of them. It is created with the instance and never replaced, so the members
        /// below can use it without checking for null.
        /// </summary>
        DMParaViewModelExCollector paraViewExColl = new DMParaViewModelExCollector();

        bool isVeloAndAccelShownInNCUnit;
        ICommand setIsVeloAndAccelShownInNCUnitCommand;

        /// <summary>
        /// Plain cast, so a parent of any other type throws here, while a null parent gives null.
        /// </summary>
        public CtrlBlockDiagramViewModel CtrlBlockVM { get { return (CtrlBlockDiagramViewModel)ParentVM; } }


        /// <summary>
        /// This constructor builds the editors at once, without Init, and has no parent view model.
        /// </summary>
        public VelocityCtrlViewModel()
            : base(null)
        {
            InitEditors();
        }

        /// <summary>
        /// This constructor sets only the display name and leaves building the editors to Init.
        /// </summary>
        public VelocityCtrlViewModel(DMBaseViewModel parentVM)
            : base(parentVM)
        {
            Name = Strings.Velocity_controller;
        }

        /// <summary>
        /// The base Init sets DrvLogic and DrvTree, and InitEditors reads DrvTree for the channel
        /// id, so the base call has to come first.
        /// </summary>
        public override void Init(DriveLogic driveLogic, IDriveTree idrvTree)
        {
            base.Init(driveLogic, idrvTree);

            if (DrvLogic != null)
            {
                InitEditors();
                paraViewExColl.Init(this);
            }
        }

        bool isNcAvailable;

        public async override Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            try
            {
                // Skipped refreshes return false and leave IsNcAvailable unchanged. Otherwise NC
                // availability becomes true only when a linked NC item exists, TcLogic is set, and
                // its drive helper is an AX5000TcHelper or AX8000TcHelper.
                if (CanIgnoreRefreshView() || DrvLogic == null)
                    return false;

                //see if we can use the dynamic-values from the ncItem
                IsNcAvailable = DrvLogic.IsLInkedNcItemExisted(DrvTree) && (TcLogic != null && (TcLogic.TcDriveHelper is AX5000TcHelper || TcLogic.TcDriveHelper is AX8000TcHelper));

                // All registered editors are reloaded through the collector in one awaited call.
                await paraViewExColl.RefreshView(eRequestMode, false);

                return true;
            }
            catch
            {
            }
            // Exceptions from the NC check or the collector are swallowed and reported to the
            // caller only as false.
            return false;
        }

        public async override Task<bool> Download()
        {
            try
            {
                if (CanIgnoreRefreshView() || DrvLogic == null)
                    return false;

                // Writes the values of all registered editors through the collector, with the same
                // skip conditions as RefreshView.
                await paraViewExColl.Download(false);
                return true;
            }
            catch
            {
            }
            return false;
        }

        public async override Task OnDMDriveStatusChanged(TcDMDriveStatus tcDMDriveStatus, string statusProp)
        {
            await base.OnDMDriveStatusChanged(tcDMDriveStatus, statusProp);

            if (DrvTree != null && DrvTree is DMInverterChannelType)
            {
                var id = ((DMInverterChannelType)DrvTree).ChnId;
                // && binds tighter than ||, so channel 0 reacts only to the ChnA property and
                // channel 1 only to ChnB. For example, channel 1 receiving
                // "LinkedTcNcItemPathChnA" does not refresh.
                if (statusProp == "LinkedTcNcItemPathChnA" && id == 0 || statusProp == "LinkedTcNcItemPathChnB" && id == 1)
                {
                    await RefreshView();
                }
            }
        }

        public ParaViewModelEx Acceleration { get; private set; }
        public ParaViewModelEx Deceleration { get; private set; }
        public ParaViewModelEx VSet { get; private set; }
        public ParaViewModelEx VSetAdd { get; private set; }

        public ParaViewModelEx VCtrlKp { get; private set; }
        public ParaViewModelEx VCtrlTn { get; private set; }
        public ParaViewModelEx VeloFeedback { get; private set; }
        public ParaViewModelEx VeloStandStill { get; private set; }
        public ParaViewModelEx VeloStandStillTime { get; private set; }
        public ParaViewModelEx EffVeloCmdValue { get; private set; }
        public ParaViewModelEx Vmax { get; private set; }
        public ParaViewModelEx VeloError { get; private set; }
        public ParaViewModelEx TAct { get; private set; }
        public ParaViewModelEx PosActFb1 { get; private set; }
        public ParaViewModelEx PCtrlVeloDemandValue { get; private set; }
        public ParaViewModelEx IPOLVeloDemandValue { get; private set; }

        /// <summary>
        /// Each editor is assigned to its property inside the Add call, so the view and the
        /// collector share the same instance. When DrvTree is not an inverter channel, channelId
        /// stays null for all of them.
        /// </summary>
        private void InitEditors()
        {
            int? channelId = null;
            if (DrvTree != null && DrvTree is DMInverterChannelType)
            {
                channelId = (DrvTree as DMInverterChannelType).ChnId;
            }

            paraViewExColl.AddParaViewModelEx(Acceleration = new ParaViewModelEx("Acceleration", channelId, 0, false, false, false)
            {
                DisplayName = Strings.Accel,
                Alignment = Orientation.Vertical
            });

            paraViewExColl.AddParaViewModelEx(Deceleration = new ParaViewModelEx("Deceleration", channelId, 0, false, false, false)
            {
                DisplayName = Strings.Decel,
                Alignment = Orientation.Vertical
            });
            paraViewExColl.AddParaViewModelEx(VSet = new ParaViewModelEx("VelocitySet", channelId, 0, false, false, false)
            {
                DisplayName = Strings.V_set,
                Alignment = Orientation.Vertical
            });
            paraViewExColl.AddParaViewModelEx(VSetAdd = new ParaViewModelEx("VelocitySetAdd", channelId, 0, false, false, false)
            {
                DisplayName = Strings.V_set_add,
                Alignment = Orientation.Vertical
            });

            // The position-controller and interpolated velocity demand values both use the V_star
            // label with the label collapsed, so the label text itself is not shown.
            paraViewExColl.AddParaViewModelEx(PCtrlVeloDemandValue = new ParaViewModelEx(DriveManagerParaNames.VelocityControl_VeloDemmandValue, channelId, 0, false, false, false)
            {
                DisplayName = Strings.V_star,
                DisplayNameVisibility = System.Windows.Visibility.Collapsed
            });
            paraViewExColl.AddParaViewModelEx(IPOLVeloDemandValue = new ParaViewModelEx(DriveManagerParaNames.InterpolatedVeloDemmandValue, channelId, 0, false, false, false)
            {
                DisplayName = Strings.V_star,
                DisplayNameVisibility = System.Windows.Visibility.Collapsed
            });

            paraViewExColl.AddParaViewModelEx(VCtrlKp = new ParaViewModelEx("VelocityControl_Kp", channelId, 0, false, false, false) { DisplayName = Strings.Kp });
            paraViewExColl.AddParaViewModelEx(VCtrlTn = new ParaViewModelEx("VelocityControl_Tn", channelId, 0, false, false, false) { DisplayName = Strings.Tn });
            paraViewExColl.AddParaViewModelEx(VeloFeedback = new ParaViewModelEx("VelocityControl_VeloFeedback", channelId, 0, false, false, false)
            {
                DisplayName = Strings.Velo_feedback,
                Alignment = Orientation.Vertical
            });
            paraViewExColl.AddParaViewModelEx(VeloStandStill = new ParaViewModelEx("VelocityControl_VeloStandStill", channelId, 0, false, false, false) { DisplayName = Strings.Standstill_window });
            paraViewExColl.AddParaViewModelEx(VeloStandStillTime = new ParaViewModelEx("VelocityControl_VeloStandStillTime", channelId, 0, false, false, false) { DisplayName = Strings.Monitoring_time });
            paraViewExColl.AddParaViewModelEx(EffVeloCmdValue = new ParaViewModelEx("VelocityControl_EffVeloCmdValue", channelId, 0, false, false, false)
            {
                DisplayName = Strings.Eff_velo_command_value,
                Alignment = Orientation.Vertical
            });
            paraViewExColl.AddParaViewModelEx(Vmax = new ParaViewModelEx("VelocityControl_Vmax", channelId, 0, false, false, false)
            {
                DisplayName = Strings.Vmax,
                Alignment = Orientation.Vertical
            });

            paraViewExColl.AddParaViewModelEx(VeloError = new ParaViewModelEx("VelocityControl_VeloError", channelId, 0, false, false, false)
            {
                DisplayName = Strings.Velo_error,
                Alignment = Orientation.Vertical
            });
            paraViewExColl.AddParaViewModelEx(TAct = new ParaViewModelEx("TorqueControl_TAct", channelId, 0, false, false, false)
            {
                DisplayName = Strings.T_act,
                Alignment = Orientation.Vertical
            });
            paraViewExColl.AddParaViewModelEx(PosActFb1 = new ParaViewModelEx("PosActFb1", channelId, 0, false, false, false)
            {
                DisplayName = Strings.P_act_Fb1,
                Alignment = Orientation.Vertical
            });

        }

        /// <summary>
        /// The collector field is set at construction and is not reassigned, so the getter returns
        /// the collector's flag. The backing field is only a fallback for a null collector.
        /// </summary>
        public bool IsVeloAndAccelShownInNCUnit
        {
            get
            {
                if (paraViewExColl != null)
                    return paraViewExColl.ShowDynamicsInNcUnit;
                return isVeloAndAccelShownInNCUnit;

            }
            set
            {
                // SetProperty compares the new value with the backing field, not with the
                // collector. The collector is updated only when that field actually changes.
                if (SetProperty(ref isVeloAndAccelShownInNCUnit, value))
                {
                    paraViewExColl.ShowDynamicsInNcUnit = value;
                }
            }
        }

        /// <summary>
        /// Created once on first access. The command changes no flag itself; it only runs
        /// RefreshView again so the editors reload their values.
        /// </summary>
        public ICommand SetIsVeloAndAccelShownInNCUnitCommand
        {
            get
            {
                if (setIsVeloAndAccelShownInNCUnitCommand == null)
                    setIsVeloAndAccelShownInNCUnitCommand = new RelayCommand(async (p) =>
                    {
                        await RefreshView();
                    });
                return setIsVeloAndAccelShownInNCUnitCommand;
            }
        }
        /// <summary>
        /// Set by RefreshView. SetProperty raises the change notification only when the value
        /// changes.
        /// </summary>
        public bool IsNcAvailable
        {
            get { return isNcAvailable; }
            set { SetProperty(ref isNcAvailable, value); }
        }

    }
}
