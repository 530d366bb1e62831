/*
 * Shows and edits the field weakening settings of a drive channel. It uses four parameter editors
 * (mode, flux current ratio, voltage utilization and the voltage controller integral action time)
 * held in a DMParaViewModelExCollector, plus lists of the supported and selected modes. Init must
 * run first: it builds the editors, reads the modes, copies the settings into the motor setting
 * block view model found under the root page, and sets the visibility. After an editor value or
 * SelectedMode is written through TcLogic, the settings are read again, copied to the motor block
 * and its view is refreshed.
 */
namespace CalreTra.TcDriveManagerUI.ViewModels
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Globalization;
	using System.Linq;
	using System.Threading.Tasks;
	using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    using Privalix.TcDriveUICommon.ViewModels;
    
    using TcDriveManagerLib;
    using Culture;

    public class FieldWeakeningCtrlViewModel : DMBaseViewModel
	{
		/// <summary>
		/// Owns the editors. RefreshView and Download hand the parameter reads and writes to it,
		/// and its change event drives the write-back handler.
		/// </summary>
		private DMParaViewModelExCollector paraViewExColl = new DMParaViewModelExCollector();
		public ParaViewModelEx Mode { get; private set; }
		public ParaViewModelEx VoltageUtil { get; private set; }
		public ParaViewModelEx FluxCurrentPercentage { get; private set; }
		public ParaViewModelEx UCtrlIntegralActionTime { get; private set; }
		/// <summary>
		/// Set by InitEditors. It stays null when the root view model is not an
		/// InverterChnPageViewModel; then the mode lists, chart refresh and curve options do
		/// nothing, and IsFWSupported is false.
		/// </summary>
		MotorSetttingBlockViewModel motorSettingBlockVM;

		private List<string> supportedModes = new List<string>();
		private string selectedMode = string.Empty;
		private ICommand setSelectedModeCommand;

		#region Construction

		/// <summary>
		/// Builds the editors at once. With no DrvTree, their channel index is null.
		/// </summary>
		public FieldWeakeningCtrlViewModel() : base(null)
        {
            InitEditors();
		}

		public FieldWeakeningCtrlViewModel(DMBaseViewModel parentVM) : base(parentVM)
		{
			Name = Culture.Strings.Field_weakening;
        }

        public CtrlBlockDiagramViewModel CtrlBlockVM { get { return (CtrlBlockDiagramViewModel)ParentVM; } }
        #endregion

        #region Method
        /// <summary>
        /// Initialize, should be called once when Initialization
        /// </summary>
        public override async void Init(DriveLogic driveLogic, IDriveTree idrvTree)
        {
            base.Init(driveLogic, idrvTree);
            if (DrvLogic != null)
            {
                InitEditors();

                paraViewExColl.Init(this);
                RefreshSupportedModes();
                RefreshMotorSettingBlockVM();

                Visibility = IsFWSupported ? Visibility.Visible : Visibility.Collapsed;
                await ParaViewExColl.RefreshView(TcDMRefreshMode.Normal, true);
            }
            else
                Visibility = Visibility.Collapsed;
        }

        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            try
            {
                if (DrvLogic == null)
                    return false;

                await paraViewExColl.RefreshView(eRequestMode, false);

                // The mode editor stays collapsed after each refresh, because the SelectedMode
                // setter writes the mode parameter instead.
                if(Mode != null)
                    Mode.Visibility = Visibility.Collapsed;

                // The order matters. Modes are read again before editor visibility, which depends
                // on SelectedMode, and the settings are copied to the motor block before its chart
                // refresh.
                RefreshSupportedModes();
                RefreshEditorVisibility();
                RefreshMotorSettingBlockVM();

                await RefreshChart();
                return true;
            }
            catch (Exception ex)
            {
                WriteReport(ex, null);
            }

            return false;
        }

        /// <summary>
        /// Download method.
        /// </summary>
        public override async Task<bool> Download()
        {
            try
            {
                // Returns false without writing when the refresh may be skipped or there is no
                // drive logic. Exceptions from the collector are swallowed and also give false.
                if (CanIgnoreRefreshView() || DrvLogic == null)
                    return false;

                await paraViewExColl.Download(false);
                return true;
            }
            catch
            {

            }
            return false;
        }

        public override async Task OnDMDriveStatusChanged(TcDMDriveStatus tcDMDriveStatus, string statusProp)
        {
            await base.OnDMDriveStatusChanged(tcDMDriveStatus, statusProp);
            // Refreshes only when the linked NC item path of this channel changed: channel 0 pairs
            // with ChnA and channel 1 with ChnB.
            if (DrvTree != null && DrvTree is DMInverterChannelType && tcDMDriveStatus != null)
            {
                int chnId = (DrvTree as DMInverterChannelType).ChnId;
                if ((statusProp == "LinkedTcNcItemPathChnA" && chnId == 0) ||
                    ((statusProp == "LinkedTcNcItemPathChnB" && chnId == 1)))
                {
                    await RefreshView(TcDMRefreshMode.Normal);
                }
            }
        }

        /// <summary>
        /// Writes changed set values of the parameter editors to the field weakening settings
        /// </summary>
        async private void ParaViewExColl_ParaExViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is ParaViewModelEx)
            {
                ParaViewModelEx viewModelEx = sender as ParaViewModelEx;
                // Only SetValue changes are written, and the value is parsed with the invariant
                // culture. A non-numeric SetValue makes double.Parse throw inside this async void
                // handler.
                if (e.PropertyName == "SetValue" && viewModelEx != null)
                {
                    TcLogic.TrySetFieldWeakeningSettingsPara(this.DrvTree, 0, viewModelEx.Key, double.Parse(viewModelEx.SetValue, CultureInfo.InvariantCulture));
                    RefreshMotorSettingBlockVM();
                    await RefreshChart();
                }
            }
        }

        private void InitEditors()
        {
            int? chiIndex = DrvTree == null ? (int?)null : (DrvTree as DMInverterChannelType).ChnId;

            // Each editor is keyed by a drive parameter name and the channel index. Only Mode
            // starts collapsed; RefreshEditorVisibility sets the visibility of the other three.
            paraViewExColl.AddParaViewModelEx(Mode = new ParaViewModelEx(DriveManagerParaNames.CurrentControl_FieldWeakeningModeSM, chiIndex, 0)
            { DisplayName = Culture.Strings.Field_weakening_mode, Visibility = Visibility.Collapsed, Alignment = Orientation.Horizontal});
            paraViewExColl.AddParaViewModelEx(FluxCurrentPercentage = new ParaViewModelEx(DriveManagerParaNames.CurrentControl_FieldWeakeningCurrent, chiIndex, 0)
            { DisplayName = Culture.Strings.Field_weakening_current_ratio, Alignment = Orientation.Horizontal });
            paraViewExColl.AddParaViewModelEx(VoltageUtil = new ParaViewModelEx(DriveManagerParaNames.CurrentControl_FieldWeakeningVoltage, chiIndex, 0) 
            { DisplayName = Culture.Strings.Field_weakening_voltage_utilization, Alignment = Orientation.Horizontal });
            paraViewExColl.AddParaViewModelEx(UCtrlIntegralActionTime = new ParaViewModelEx(DriveManagerParaNames.CurrentControl_IntegralAction, chiIndex, 0) 
            { DisplayName = Culture.Strings.Voltage_controller_integral_action_time, Alignment = Orientation.Horizontal });
            paraViewExColl.ParaExViewModelPropertyChanged += ParaViewExColl_ParaExViewModelPropertyChanged;

            // Climbs the ParentVM links to the root, then goes down to BasicSettingsViewModel,
            // then MotorSettingViewModel, then the first entry of SubBasicSettingVMCol. If a step
            // is missing, motorSettingBlockVM is left unchanged; if that first entry has another
            // type, it is set to null.
            DMBaseViewModel vm = this;
            while (vm != null && vm.ParentVM != null)
            {
                vm = vm.ParentVM;
            }

            if (vm != null && vm is InverterChnPageViewModel)
            {
                var subVM = ((InverterChnPageViewModel)vm).PageViewModels.FirstOrDefault(p => p is BasicSettingsViewModel) as BasicSettingsViewModel;
                if (subVM != null)
                {
                    var motorSubVM = subVM.BasicSettingPageViewModels.FirstOrDefault(p => p is MotorSettingViewModel) as MotorSettingViewModel;
                    if(motorSubVM != null)
                    {                       
                        motorSettingBlockVM = motorSubVM.SubBasicSettingVMCol[0] as MotorSetttingBlockViewModel;
                    }
                }                
            }
        }

        public MotorSetttingBlockViewModel MotorSettingBlockVM { get { return motorSettingBlockVM; } }

        private async Task RefreshChart()
        {
            if (MotorSettingBlockVM != null)
            {
                await MotorSettingBlockVM.RefreshView(TcDMRefreshMode.Normal);
            }
        }

        public void RefreshMotorSettingBlockVM()
        {
            // A null workBlock, Controller or FWSetting along the chain sets FWSettings to null.
            if(MotorSettingBlockVM != null)
                MotorSettingBlockVM.FWSettings = MotorSettingBlockVM?.workBlock?.Controller?.FWSetting;
        }

        private void RefreshSupportedModes()
        {
            try
            {
                // TcLogic updates the settings first, so the modes read below are current. The
                // list and selectedMode change only when both exist, and the field is assigned
                // directly so the setter's write does not run. Both notifications are always
                // raised.
                TcLogic?.UpdateFieldWeakeningSettings(DrvTree, 0);
                if (MotorSettingBlockVM?.workBlock?.Controller?.FWSetting?.SelectedMode != null)
                {
                    if (MotorSettingBlockVM?.workBlock?.Controller?.FWSetting?.SupportedModes != null)
                    {
                        SupportedModes = MotorSettingBlockVM.workBlock.Controller.FWSetting.SupportedModes.Select(p => p.ToString()).ToList();
                        selectedMode = MotorSettingBlockVM.workBlock.Controller.FWSetting.SelectedMode.ToString();
                    }
                }

                OnPropertyChanged("SupportedModes");
                OnPropertyChanged("SelectedMode");
            }
            catch (Exception ex)
            {
                WriteReport(ex, null);
            }
        }

        private void RefreshEditorVisibility()
        {
            try
            {
                Visibility v = Visibility.Collapsed;
                // The three editors show only in AVS mode, and each one only when its ParaData
                // exists. For example, AVS mode with a null VoltageUtil.ParaData hides voltage
                // utilization and shows the other two.
                if (!string.IsNullOrEmpty(SelectedMode))
                {
                    if (SelectedMode.Equals(FieldWeakeningSetting.Mode.AVS.ToString()))
                    {
                        v = Visibility.Visible;
                    }
                }
                FluxCurrentPercentage.Visibility = FluxCurrentPercentage.ParaData != null ? v : Visibility.Collapsed;
                VoltageUtil.Visibility = VoltageUtil.ParaData != null ? v : Visibility.Collapsed;
                UCtrlIntegralActionTime.Visibility = UCtrlIntegralActionTime.ParaData != null ? v : Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                WriteReport(ex, null);
            }
        }

        #endregion

        #region Properties
        public bool CombinedCurves
        {
            // Passes through to the motor curve view model. It reads false and ignores writes when
            // the block or its curve view model is missing, and it raises no notification of its
            // own.
            get { return MotorSettingBlockVM == null || MotorSettingBlockVM.MotorCurveVM == null ? false : MotorSettingBlockVM.MotorCurveVM.CombinedCurves; }
            set
            {
                if (MotorSettingBlockVM != null && MotorSettingBlockVM.MotorCurveVM != null &&
                    MotorSettingBlockVM.MotorCurveVM.CombinedCurves != value)
                {
                    MotorSettingBlockVM.MotorCurveVM.CombinedCurves = value;
                }
            }
        }

        public bool PlotNegativeVoltageTolerance
        {
            // Follows the same pass-through rule as CombinedCurves.
            get { return MotorSettingBlockVM == null || MotorSettingBlockVM.MotorCurveVM == null ? false : MotorSettingBlockVM.MotorCurveVM.PlotNegativeVoltageTolerance; }
            set
            {
                if (MotorSettingBlockVM != null && MotorSettingBlockVM.MotorCurveVM != null &&
                    MotorSettingBlockVM.MotorCurveVM.PlotNegativeVoltageTolerance != value)
                {
                    MotorSettingBlockVM.MotorCurveVM.PlotNegativeVoltageTolerance = value;
                }
            }
        }

        public List<string> SupportedModes
        {
            get { return supportedModes; }
            set
            {
                SetProperty(ref supportedModes, value, "SupportedModes");
            }
        }

		public string SelectedMode
		{
			get { return selectedMode; }
			set
			{
				// Equal or empty values are ignored. A name outside FieldWeakeningSetting.Mode
				// makes Enum.Parse throw, and the catch then reads the current state again.
				if (selectedMode != value && !string.IsNullOrEmpty(value))
				{
					try
					{
						FieldWeakeningSetting.Mode enumValue = (FieldWeakeningSetting.Mode)Enum.Parse(typeof(FieldWeakeningSetting.Mode), value);
						// The mode is written as its enum integer. written is true only when a
						// result exists and it is valid.
						bool written = TcLogic.TrySetFieldWeakeningSettingsPara(this.DrvTree, 0, DriveManagerParaNames.CurrentControl_FieldWeakeningModeSM, (double)((int)enumValue))?.IsValid == true;
						// This refresh reads selectedMode again before the assignment below, so
						// after a failed write the mode that was read back stays in place.
						RefreshSupportedModes();
						RefreshEditorVisibility();
						RefreshMotorSettingBlockVM();
						Mode.RaisePropertyChanged("IsActSetValueNotSame");
                        if (written)
                            selectedMode = value;
					}
					catch(Exception)
					{
                        RefreshSupportedModes();
                        RefreshEditorVisibility();
					}              
                   
					// Raised on both success and failure, so a bound view reads the actual value
					// again and drops a rejected choice.
					OnPropertyChanged("SelectedMode");	
				}
			}
		}

		public ICommand SetSelectedModeCommand
		{
			get
			{
				// Created on first read. It ignores its parameter and only refreshes the motor
				// block view.
				if (setSelectedModeCommand == null)
					setSelectedModeCommand = new RelayCommand(async p => await RefreshChart());

				return setSelectedModeCommand;
			}
		}

		/// <summary>
		/// False when no motor setting block was found.
		/// </summary>
		public bool IsFWSupported => MotorSettingBlockVM?.IsFWSupported ?? false;

        public DMParaViewModelExCollector ParaViewExColl
        {
            get { return paraViewExColl; }
        }
        #endregion
    }
}
