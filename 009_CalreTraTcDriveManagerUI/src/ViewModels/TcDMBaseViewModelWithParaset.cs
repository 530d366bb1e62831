/*
 * Builds the view models behind editors that show each drive parameter both at parameter set 0 and
 * at a chosen parameter set N, and lets the user choose which copy the drive uses.
 * DMBaseViewModelWithParaset owns a DMParaViewModelExCollector and a list of ParasetParasViewModel
 * rows. Subclasses fill both through AddParasetParas from their InitEditors override, which Init
 * calls only when drive logic is present. RefreshView refreshes the collector first, then
 * recomputes each row's availability, active and enabled flags and info text from the offline
 * parameter list. A row's toggle command, or SetAllParaVMatParasetNActive, asks for confirmation,
 * writes the choice through TcLogic and refreshes the rows.
 */
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;
using CalreTra.TcDriveManagerUI.Helper;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// One editor row for a single parameter key. ParaVMatParaset0 holds the paraset-0 copy and
    /// ParaVMatParasetN the copy at the owner's ParasetId; AddParasetParas leaves ParaVMatParasetN
    /// null when that id is 0. The owner's refresh writes the flag and text properties, and each
    /// change raises a notification through SetProperty.
    /// </summary>
    public class ParasetParasViewModel : ObservableObject
    {
        /// <summary>
        /// Parameter name that AddParasetParas passes to both ParaViewModelEx constructors; the
        /// standstill magnetizing view model compares incoming property changes against it.
        /// </summary>
        public string Key { get; set; }

        private string info;
        /// <summary>
        /// Explanatory text built by RefreshParasetParaVMs; the message depends on whether the
        /// paraset-N copy exists and whether it is active.
        /// </summary>
        public string Info
        {
            get
            {
                return info;
            }
            set
            {
                SetProperty(ref info, value, "Info");
            }
        }

        private bool hasInfo;
        /// <summary>
        /// Set true by the refresh only when the owner's ParasetId is 1 or more.
        /// </summary>
        public bool HasInfo
        {
            get
            {
                return hasInfo;
            }
            set
            {
                SetProperty(ref hasInfo, value, "HasInfo");
            }
        }

        private bool isAvailable;
        /// <summary>
        /// True when either copy has ParaData.
        /// </summary>
        public bool IsAvailable
        {
            get
            {
                return isAvailable;
            }
            set
            {
                SetProperty(ref isAvailable, value, "IsAvailable");
            }
        }

        public ParaViewModelEx ParaVMatParaset0 { get; set; }
        private bool isParaVMatParaset0Active;
        /// <summary>
        /// The refresh sets this to false only when the paraset-N copy exists and is reported
        /// active.
        /// </summary>
        public bool IsParaVMatParaset0Active
        {
            get
            {
                return isParaVMatParaset0Active;
            }
            set
            {
                SetProperty(ref isParaVMatParaset0Active, value, "IsParaVMatParaset0Active");
            }
        }
        private bool isParaVMatParaset0Enabled;
        /// <summary>
        /// True only when the owner's ParasetId is above 0 and the paraset-N copy is not marked
        /// active, so with ParasetId 0 it is always false.
        /// </summary>
        public bool IsParaVMatParaset0Enabled
        {
            get
            {
                return isParaVMatParaset0Enabled;
            }
            set
            {
                SetProperty(ref isParaVMatParaset0Enabled, value, "IsParaVMatParaset0Enabled");
            }
        }

        public ParaViewModelEx ParaVMatParasetN { get; set; }
        private bool isParaVMatParasetNAvailible;
        /// <summary>
        /// True when ParaVMatParasetN has ParaData; the refresh queries the active state only when
        /// this is set.
        /// </summary>
        public bool IsParaVMatParasetNAvailible
        {
            get
            {
                return isParaVMatParasetNAvailible;
            }
            set
            {
                SetProperty(ref isParaVMatParasetNAvailible, value, "IsParaVMatParasetNAvailible");
            }
        }
        private bool isParaVMatParasetNActive;
        /// <summary>
        /// Read from TcLogic during refresh. The toggle command sends this field's current value,
        /// so whatever a bound control last wrote here is the state that gets requested.
        /// </summary>
        public bool IsParaVMatParasetNActive
        {
            get
            {
                return isParaVMatParasetNActive;
            }
            set
            {
                SetProperty(ref isParaVMatParasetNActive, value, "IsParaVMatParasetNActive");
            }
        }

        private ICommand setIsParaVMatParasetNActiveCommand;
        /// <summary>
        /// Created lazily on first access and then reused. It does nothing while
        /// SetParaVMatParasetNActiveAction is unset, which is the case for rows created with
        /// ParasetId 0.
        /// </summary>
        public ICommand SetIsParaVMatParasetNActiveCommand
        {
            get
            {
                if (setIsParaVMatParasetNActiveCommand == null)
                {
                    setIsParaVMatParasetNActiveCommand = new RelayCommand((object p) =>
                    {
                        SetParaVMatParasetNActiveAction?.Invoke(this, isParaVMatParasetNActive);
                    });
                }
                return setIsParaVMatParasetNActiveCommand;
            }
        }

        /// <summary>
        /// AddParasetParas points this at the owner's SetParaVMatParasetNActive, which receives
        /// this row and the requested state.
        /// </summary>
        public Action<ParasetParasViewModel, bool> SetParaVMatParasetNActiveAction { get; set; }
    }

    /// <summary>
    /// Base for editor pages whose parameters exist per parameter set. ParasetId fixes which set
    /// the second copy of each row addresses.
    /// </summary>
    public class DMBaseViewModelWithParaset : DMBaseViewModel
    {
        /// <summary>
        /// No parent and ParasetId 0, so every row added later gets only the paraset-0 copy.
        /// </summary>
        public DMBaseViewModelWithParaset() : this(null, 0) { }
        
        #region ParaViewExColl
        /// <summary>
        /// Receives every ParaViewModelEx created by AddParasetParas, both copies of each row;
        /// RefreshView and Download work through it.
        /// </summary>
        private DMParaViewModelExCollector paraViewExColl = new DMParaViewModelExCollector();

        #region ParasetParaVMs
        /// <summary>
        /// Rows in the order AddParasetParas added them; ParasetParaVMs exposes this same instance.
        /// </summary>
        private ObservableCollection<ParasetParasViewModel> parasetParaVMs = new ObservableCollection<ParasetParasViewModel>();
        #endregion

        #endregion

        #region Paraset
        public DMBaseViewModelWithParaset(DMBaseViewModel parentVM, int nParaset) : base(parentVM)
        {
            ParasetId = nParaset;
        }

        public int ParasetId { get; private set; }

        /// <summary>
        /// Applies one active state to every row's paraset-N copy after a Yes/No confirmation. Rows
        /// without a paraset-N copy are skipped, so with ParasetId 0 nothing is written. The
        /// refresh runs whether or not the user confirmed, so row flags are reloaded from TcLogic
        /// in both cases. An exception from the write or the refresh is shown in an error box
        /// rather than propagated.
        /// </summary>
        internal void SetAllParaVMatParasetNActive(bool active)
        {
            #region for all Paraset parameters
            try
            {
                // The first message line depends on the requested state; when activating, the
                // format fills both placeholders with ParasetId.
                string sMsg1 = (active ? string.Format(Strings.The_value_of_the_parameter0_wi_1, ParasetId, ParasetId) : Strings.The_value_of_the_parameter0_wi);
                string sMsg2 = Strings.You_need_to_activate_the_TwinC;
                string sMsg3 = Strings.Continue_1;

                if (MessageBoxResult.Yes == MessageBox.Show(Application.Current.MainWindow, (sMsg1 + Environment.NewLine + sMsg2 + Environment.NewLine + sMsg3), Strings.Parameter_set, MessageBoxButton.YesNo))
                {
                    foreach (var v in this.ParasetParaVMs)
                    {
                        if (v?.ParaVMatParasetN != null)
                        {
                            TcLogic.SetIfParameterSetParameterWorks(DrvTree, v.ParaVMatParasetN.ParaData, active);
                        }
                    }
                }
                // Refresh
                RefreshParasetParaVMs();
            }
            catch (Exception ex)
            {
                MessageBox.Show(Application.Current.MainWindow, ex.Message, Strings.Parameter_set, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            #endregion
        }
        #endregion

        #region Commands
        private ICommand setIsVeloAndAccelShownInNCUnitCommand;
        /// <summary>
        /// Created lazily; it only runs RefreshView in Normal mode, which refreshes the collector
        /// and then the paraset rows.
        /// </summary>
        public ICommand SetIsVeloAndAccelShownInNCUnitCommand
        {
            get
            {
                if (setIsVeloAndAccelShownInNCUnitCommand == null)
                {
                    setIsVeloAndAccelShownInNCUnitCommand = new RelayCommand(async (object p) =>
                    {
                        await this.RefreshView();
                    });
                }
                return setIsVeloAndAccelShownInNCUnitCommand;
            }
        }
        #endregion

        /// <summary>
        /// Pass-through to the collector's ShowDynamicsInNcUnit; the setter raises no change
        /// notification of its own.
        /// </summary>
        public bool IsVeloAndAccelShownInNCUnit
        {
            get
            {
                return paraViewExColl.ShowDynamicsInNcUnit;
            }
            set
            {
                paraViewExColl.ShowDynamicsInNcUnit = value;
            }
        }

        /// <summary>
        /// Empty hook that subclasses override to add their rows with AddParasetParas.
        /// </summary>
        protected virtual void InitEditors()
        {
        }

        #region DB-Creation
        /// <summary>
        /// DrvLogic is checked after base.Init; when it is null, neither the editors nor the
        /// collector are initialized.
        /// </summary>
        public override void Init(DriveLogic driveLogic, IDriveTree idrvTree)
        {
            base.Init(driveLogic, idrvTree);

            if (DrvLogic != null)
            {
                // InitEditors runs before the collector's Init, so the parameter view models that
                // subclasses add are already registered when the collector is initialized with
                // this view model.
                this.InitEditors();
                this.paraViewExColl.Init(this);
            }
        }
        #endregion

        /// <summary>
        /// Returns false and changes nothing when the refresh may be ignored or no drive logic is
        /// set. Otherwise it awaits the collector's refresh before recomputing the paraset rows, so
        /// the row flags are computed after that refresh finishes.
        /// </summary>
        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            if (CanIgnoreRefreshView() || DrvLogic == null)
                return false;

            await this.paraViewExColl.RefreshView(eRequestMode, false);

            // TECHNOLOGY-PACKAGE // PARASET-CONCEPT
            RefreshParasetParaVMs();

            return true;
        }

        /// <summary>
        /// Uses the same guards as RefreshView. Any exception from the collector's download is
        /// caught and reported only as a false result.
        /// </summary>
        public override async Task<bool> Download()
        {
            try
            {
                if (CanIgnoreRefreshView() || DrvLogic == null)
                    return false;

                await this.paraViewExColl.Download(false);

                return true;
            }
            catch
            {
                return false;
            }
        }

        #region ParasetParaVMs
        /// <summary>
        /// Getter only, so bindings always see the one collection created with this view model.
        /// </summary>
        public ObservableCollection<ParasetParasViewModel> ParasetParaVMs
        {
            get
            {
                return parasetParaVMs;
            }
        }

        internal ParasetParasViewModel AddParasetParas(string key, int channelId, string displayName = null , Orientation alignment = Orientation.Horizontal)
        {
            var newParasetParas = new ParasetParasViewModel() { 
                Key = key, 
                ParaVMatParaset0 = new ParaViewModelEx(key, channelId, 0, false, false, false) { DisplayName = displayName, Alignment = alignment }, 
            };
            paraViewExColl.AddParaViewModelEx(newParasetParas.ParaVMatParaset0);

            if (ParasetId > 0)
            {
                newParasetParas.ParaVMatParaset0.DisplayName = displayName + "@0";

                newParasetParas.ParaVMatParasetN = new ParaViewModelEx(key, channelId, ParasetId, false, false, false) { DisplayName = displayName + $"@{ParasetId}", Alignment = alignment };
                paraViewExColl.AddParaViewModelEx(newParasetParas.ParaVMatParasetN);

                newParasetParas.SetParaVMatParasetNActiveAction = SetParaVMatParasetNActive;
            }

            ParasetParaVMs.Add(newParasetParas);

            // Removing the handler before adding it keeps exactly one forwarding subscription on
            // the collector, however many rows are added.
            paraViewExColl.ParaExViewModelPropertyChanged -= ParaViewExColl_ParaExViewModelPropertyChanged;
            paraViewExColl.ParaExViewModelPropertyChanged += ParaViewExColl_ParaExViewModelPropertyChanged;

            return newParasetParas;
        }

        /// <summary>
        /// Re-raises the collector's property-change events with their original sender, so
        /// subclasses can react to edits of individual parameter copies.
        /// </summary>
        public event PropertyChangedEventHandler ParaExViewModelPropertyChanged;

        private void ParaViewExColl_ParaExViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ParaExViewModelPropertyChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// Does nothing when TcLogic is null; the offline parameter list is fetched once and reused
        /// for every row. Example with ParasetId 2 and an active paraset-N copy: IsAvailable,
        /// IsParaVMatParasetNAvailible and IsParaVMatParasetNActive are true, both paraset-0 flags
        /// are false, and HasInfo is true. With ParasetId 0 there is no paraset-N copy, so paraset
        /// 0 is active but not enabled, and HasInfo is false.
        /// </summary>
        private void RefreshParasetParaVMs()
        {
            if (TcLogic != null)
            {
                var offlineParas = TcLogic.GetOfflineParameterlist();

                foreach (var v in ParasetParaVMs)
                {
                    v.IsAvailable = v.ParaVMatParaset0?.ParaData != null || v.ParaVMatParasetN?.ParaData != null;
                    v.IsParaVMatParasetNAvailible = v.ParaVMatParasetN?.ParaData != null;
                    // When the paraset-N copy has no data, its active flag keeps its previous
                    // value.
                    if (v.IsParaVMatParasetNAvailible)
                    {
                        // With ParasetId 0 this yields false without querying TcLogic.
                        v.IsParaVMatParasetNActive = ParasetId > 0 ? TcLogic.GetIfParameterSetParameterWorks(DrvTree, offlineParas, v.ParaVMatParasetN.ParaData) : false;
                    }

                    v.IsParaVMatParaset0Active = !v.IsParaVMatParasetNAvailible || !v.IsParaVMatParasetNActive;
                    v.IsParaVMatParaset0Enabled = ParasetId > 0 && !v.IsParaVMatParasetNActive;

                    // Three cases: the paraset-N copy is active; it exists but is inactive, which
                    // adds a second line naming ParasetId; or it does not exist.
                    v.Info = v.IsParaVMatParasetNAvailible ? (
                        v.IsParaVMatParasetNActive ?
                        String.Format(Strings.The_value_of_the_parameter0_wi_1, ParasetId, ParasetId) :
                        Strings.The_value_of_the_parameter0_wi + Environment.NewLine + String.Format(Strings.To_let_the_parameter0_work_che, ParasetId))
                        :
                        String.Format(Strings.Since_there_is_no_parameter_fo, ParasetId);

                    v.HasInfo = (1 <= ParasetId);
                }
            }
        }

        #region DMSetIsParameterSetParameterWorksCommand
        /// <summary>
        /// Per-row counterpart of SetAllParaVMatParasetNActive, reached through a row's toggle
        /// command, with the same confirmation, unconditional refresh and error box. The paraset-N
        /// copy is used without a null check; AddParasetParas wires this action only on rows it
        /// gives a paraset-N copy.
        /// </summary>
        private void SetParaVMatParasetNActive(ParasetParasViewModel parasetParas, bool active)
        {
            #region for one edit box
            try
            {
                string sMsg1 = (active ? string.Format(Strings.The_value_of_the_parameter0_wi_1, ParasetId, ParasetId) : Strings.The_value_of_the_parameter0_wi);
                string sMsg2 = Strings.You_need_to_activate_the_TwinC;
                string sMsg3 = Strings.Continue_1;

                if (MessageBoxResult.Yes == MessageBox.Show(Application.Current.MainWindow, (sMsg1 + Environment.NewLine + sMsg2 + Environment.NewLine + sMsg3), Strings.Parameter_set, MessageBoxButton.YesNo))
                {
                    TcLogic.SetIfParameterSetParameterWorks(DrvTree, parasetParas.ParaVMatParasetN.ParaData, active);
                }

                // Refresh
                RefreshParasetParaVMs();
            }
            catch (Exception ex)
            {
                MessageBox.Show(Application.Current.MainWindow, ex.Message, Strings.Parameter_set, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            #endregion
        }
        #endregion
        #endregion
    }

    // ASM
    public class ASMStallProtectionControlViewModel : DMBaseViewModelWithParaset
    {
        public ASMStallProtectionControlViewModel() : base() { }
        /// <summary>
        /// The paraset number is appended to the displayed name only when isParasetSupported is
        /// true; ParasetId is set from nParaSet in either case.
        /// </summary>
        public ASMStallProtectionControlViewModel(DMBaseViewModel parentVM, int nParaSet, bool isParasetSupported) : base(parentVM, nParaSet)
        {
            this.Name = (isParasetSupported ? Strings.ASM_stall_protection_control + $" @ Paraset {nParaSet}" : Strings.ASM_stall_protection_control);
        }

        #region Virtual overrides
        /// <summary>
        /// Channel id stays 0 unless DrvTree is a DMInverterChannelType; rows appear in the order
        /// they are added here.
        /// </summary>
        protected override void InitEditors()
        {
            int channelId = 0;
            if (DrvTree != null && DrvTree is DMInverterChannelType)
            {
                channelId = (DrvTree as DMInverterChannelType).ChnId;
            }

            AddParasetParas(DriveManagerParaNames.ASM_EnableStallProtectionControl, channelId, Strings.Enable_stall_protection_control, Orientation.Horizontal);
            AddParasetParas(DriveManagerParaNames.ASM_StallProtectionControl_Kp, channelId, Strings.Kp, Orientation.Horizontal);
            AddParasetParas(DriveManagerParaNames.ASM_StallProtectionControl_Tn, channelId, Strings.Tn, Orientation.Horizontal);
            AddParasetParas(DriveManagerParaNames.ASM_StallProtectionControl_TorqueLimit, channelId, Strings.Tlimit, Orientation.Horizontal);
        }
        #endregion
    }

    // ASM
    public class ASMAccelerationControlViewModel : DMBaseViewModelWithParaset
    {
        public ASMAccelerationControlViewModel() : base() { }
        /// <summary>
        /// The name gets the paraset suffix only when isParasetSupported is true.
        /// </summary>
        public ASMAccelerationControlViewModel(DMBaseViewModel parentVM, int nParaSet, bool isParasetSupported) : base(parentVM, nParaSet)
        {
            this.Name = (isParasetSupported ? Strings.ASM_acceleration_control + $" @ Paraset {nParaSet}" : Strings.ASM_acceleration_control);
        }

        #region Virtual overrides
        /// <summary>
        /// Same channel fallback as the other ASM views; this view adds an enable flag, Kp, Tn and
        /// a torque limit.
        /// </summary>
        protected override void InitEditors()
        {
            int channelId = 0;
            if (DrvTree != null && DrvTree is DMInverterChannelType)
            {
                channelId = (DrvTree as DMInverterChannelType).ChnId;
            }

            AddParasetParas(DriveManagerParaNames.ASM_EnableAccelerationControl, channelId, Strings.Enable_acceleration_control, Orientation.Horizontal);
            AddParasetParas(DriveManagerParaNames.ASM_AccelerationControl_Kp, channelId, Strings.Kp, Orientation.Horizontal);
            AddParasetParas(DriveManagerParaNames.ASM_AccelerationControl_Tn, channelId, Strings.Tn, Orientation.Horizontal);
            AddParasetParas(DriveManagerParaNames.ASM_AccelerationControl_TorqueLimit, channelId, Strings.Tlimit, Orientation.Horizontal);
        }
        #endregion
    }

    // ASM
    public class ASMSlipCompensationViewModel : DMBaseViewModelWithParaset
    {
        public ASMSlipCompensationViewModel() : base() { }
        /// <summary>
        /// The name gets the paraset suffix only when isParasetSupported is true.
        /// </summary>
        public ASMSlipCompensationViewModel(DMBaseViewModel parentVM, int nParaSet, bool isParasetSupported) : base(parentVM, nParaSet)
        {
            this.Name = (isParasetSupported ? Strings.ASM_slip_compensation + $" @ Paraset {nParaSet}" : Strings.ASM_slip_compensation);
        }

        #region Virtual overrides
        /// <summary>
        /// Same channel fallback to 0; this view adds two rows, the enable flag and the
        /// compensation factor.
        /// </summary>
        protected override void InitEditors()
        {
            int channelId = 0;
            if (DrvTree != null && DrvTree is DMInverterChannelType)
            {
                channelId = (DrvTree as DMInverterChannelType).ChnId;
            }

            AddParasetParas(DriveManagerParaNames.ASM_EnableSlipCompensation, channelId, Strings.Enable_slip_control, Orientation.Horizontal);
            AddParasetParas(DriveManagerParaNames.ASM_SlipCompensationFactor, channelId, Strings.Slip_compensation_factor, Orientation.Horizontal);
        }
        #endregion
    }

    // ASM
    public class ASMStandstillMagnetizingViewModel : DMBaseViewModelWithParaset
    {
        public ASMStandstillMagnetizingViewModel() : base() { }
        /// <summary>
        /// The name gets the paraset suffix only when isParasetSupported is true.
        /// </summary>
        public ASMStandstillMagnetizingViewModel(DMBaseViewModel parentVM, int nParaSet, bool isParasetSupported) : base(parentVM, nParaSet)
        {
            this.Name = (isParasetSupported ? Strings.ASM_standstill_magnetizing + $" @ Paraset {nParaSet}" : Strings.ASM_standstill_magnetizing);
        }

        /// <summary>
        /// Rows kept so the change handler can compare against the boost voltage key. InitEditors
        /// sets them; they stay null until it runs.
        /// </summary>
        public ParasetParasViewModel ASMBoostVoltage { get; private set; }
        public ParasetParasViewModel ASMDCbreakAvailiableFor { get; private set; }
        public ParasetParasViewModel ASMDCbreakCommandMode { get; private set; }
        public ParasetParasViewModel ASMDCbreakCurrentLevel { get; private set; }

        /// <summary>
        /// Null unless the parent is a VfControlBlockViewModel; each access reads the parent's
        /// current diagram.
        /// </summary>
        public IndividualFitCharacteristicDiagram VfCharcteristicDiagram
        {
            get
            { 
                IndividualFitCharacteristicDiagram vfCharcteristicDiagram = null;
                if (ParentVM is VfControlBlockViewModel)
                {
                    vfCharcteristicDiagram = (ParentVM as VfControlBlockViewModel).VfCharcteristicDiagram;
                }
                return vfCharcteristicDiagram;
            }
        }

        #region Virtual overrides
        protected override void InitEditors()
        {
            int channelId = 0;
            if (DrvTree != null && DrvTree is DMInverterChannelType)
            {
                channelId = (DrvTree as DMInverterChannelType).ChnId;
            }


            //Boost Voltage
            ASMBoostVoltage = AddParasetParas(DriveManagerParaNames.VfControl_BoostVoltage, channelId, Strings.Boost_Voltage, Orientation.Horizontal);

            //DC-brake
            ASMDCbreakAvailiableFor = AddParasetParas(DriveManagerParaNames.DCbreak_ASM_AvailiableFor, channelId, Strings.Availiable, Orientation.Horizontal);
            ASMDCbreakCommandMode = AddParasetParas(DriveManagerParaNames.DCbreak_ASM_CommandMode, channelId, Strings.Command_mode, Orientation.Horizontal);
            ASMDCbreakCurrentLevel = AddParasetParas(DriveManagerParaNames.DCbreak_ASM_CurrentLevel, channelId, Strings.Current_level, Orientation.Horizontal);

            // Subscribed after the rows are added, so ASMBoostVoltage is already set when the
            // handler first runs.
            ParaExViewModelPropertyChanged += ParaViewExColl_ParaExViewModelPropertyChanged;
        }

        /// <summary>
        /// Reacts only to SetValue changes from a ParaViewModelEx whose Name equals the boost
        /// voltage key, which can match either copy of that row. The parent's diagram refresh is
        /// awaited before VfCharcteristicDiagram is announced, so bindings read the refreshed
        /// diagram.
        /// </summary>
        private async void ParaViewExColl_ParaExViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (sender is ParaViewModelEx)
            {
                ParaViewModelEx paraVM = sender as ParaViewModelEx;
                if (e.PropertyName == "SetValue" && paraVM.Name == ASMBoostVoltage.Key)
                {
                    if (ParentVM is VfControlBlockViewModel)
                    {
                        await (ParentVM as VfControlBlockViewModel).RefreshCharacteristicDiagram();
                        this.OnPropertyChanged("VfCharcteristicDiagram");
                    }
                }
            }
        }
        #endregion
    }
}
