/*
 * Manages a drive's external brake resistor: which resistor is selected, whether it is in use and,
 * on supported drives, its wiring mode. Init subscribes to the drive logic's data-change event and
 * fills the mode list. Each change from this tree runs RefreshView, which reads the in-use flag
 * and mode from the drive. It then wraps the drive data's resistor in a BrakeResistorViewModel and
 * lets UpdateInfoUI compare it with the resistor read back from the device. Select opens a modal
 * picker, applies the chosen resistor and writes any in-use or mode change. Reset removes the
 * resistor. Both either refresh directly or leave it to SetIsInUse, which refreshes the parent
 * view model instead.
 */
using Privalix.TcDriveCommon.Unit;
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcDriveBase.Models;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;
using CalreTra.TcDriveManagerUI.Views;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// Summary description for External brake resistor
    /// </summary>
    public class ExternalBrakeResistorSettingViewModel : BrakeResistorSettingBaseViewModel
    {
        /// <summary>
        /// Unknown means no mode has been read or chosen; Select then offers TwoWiresMode as the
        /// default, and Summary leaves the mode out.
        /// </summary>
        private ExternalBleederUsageMode selectedExtBrMode = ExternalBleederUsageMode.Unknown;
        private ICommand selectExtBrModeCommand;

        /// <summary>
        /// Resistance and power limits, fetched in Select when still null and then reused for every
        /// later picker.
        /// </summary>
        private Tuple<double, double> allowedResistanceRange;
        private Tuple<double, double> allowedPowerRange;

        public ExternalBrakeResistorSettingViewModel()
            : this(null)
        {
        }

        public ExternalBrakeResistorSettingViewModel(DMBaseViewModel parentVM)
            : base(parentVM)
        {
            this.SelectVisibility = Visibility.Visible;
            this.ResetVisibility = Visibility.Visible;
            this.IsInUseVisibility = Visibility.Visible;
            this.IsActive = true;

            this.Name = Strings.External_brake_resistor;
        }

        public override void Init(DriveLogic driveLogic, IDriveTree idrvTree)
        {
            base.Init(driveLogic, idrvTree);
            //Information about supported ExternalBleeder modes are not served by AdsApi, so we have to set it manually here.
            if (this.DrvData != null)
            {
                // Every data change on the drive logic reaches DrvLogic_DataContentChanged, which
                // filters by tree.
                this.DrvLogic.DataContentChanged += this.DrvLogic_DataContentChanged;

                // Drives without mode support leave SupporetdExtBrModes null, and Select then
                // passes no list to the picker.
                this.HasExtBrMode = this.DrvLogic.IsExternalBleederUsageModeSupported(this.DrvData);
                if (this.HasExtBrMode)
                {
                    this.SupporetdExtBrModes = new List<ExternalBleederUsageMode>();
                    this.SupporetdExtBrModes.Add(ExternalBleederUsageMode.FourWiresMode);
                    this.SupporetdExtBrModes.Add(ExternalBleederUsageMode.TwoWiresMode);
                }
            }
        }

        private void DrvLogic_DataContentChanged(object sender, EventArgs e)
        {
            // The refresh runs through DispatchIfNecessary and only for changes raised by this
            // view's own drive tree.
            DispatchIfNecessary(async () =>
            {
                if (sender == this.DrvTree)
                {
                    await this.RefreshView(TcDMRefreshMode.Normal);
                }
            });
        }

        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            if (this.CanIgnoreRefreshView() || this.DrvLogic == null)
            {
                return false;
            }
            await base.RefreshView(eRequestMode);

            if (this.TcLogic != null)
            {
                // In-use can be edited only when the ExtBRMode parameter exists; in that case both
                // the flag and the mode come from the drive's actual values.
                this.IsInUseEnabled = this.ExtBRMode != null;

                if (this.IsInUseEnabled)
                {
                    Tuple<ExternalBleederUsageMode, bool> res = await this.TcLogic.CheckExternalBrakeResistorStatus(this.DrvTree, this.ExtBRMode.ParaData, CalreTra.TcDriveManagerLib.WhichValue.ActValue);
                    this.IsInUse = res.Item2;
                    // The mode is taken only while the resistor is in use, so a disabled resistor
                    // keeps the last selected mode.
                    if (this.IsInUse)
                    {
                        this.SelectedExtBrMode = res.Item1;
                    }
                }
            }

            if (this.DrvData != null)
            {
                // Only chopper drives update the selected resistor; for other drives it keeps its
                // value, while UpdateInfoUI still runs.
                if (this.DrvData.IsChopper)
                {
                    if (this.DrvData.ExternalBrakeResistor != null && this.DrvData.ExternalBrakeResistor.DatabaseType != null)
                    {
                        // Rewrapped only when none exists or the drive data now holds a different
                        // resistor object, compared by reference.
                        if (this.selectedBrakeResistor == null || (this.selectedBrakeResistor != null && this.selectedBrakeResistor.ExternalBrakeResistor != this.DrvData.ExternalBrakeResistor))
                        {
                            this.SeletedBrakeResistor = new BrakeResistorViewModel(this.DrvData.ExternalBrakeResistor);
                        }
                    }
                    else
                    {
                        this.SeletedBrakeResistor = null;
                    }
                }
                await this.UpdateInfoUI();
            }

            return true;
        }

        private BrakeResistorViewModel selectedBrakeResistor;

        private async Task UpdateInfoUI()
        {
            try
            {
                if (this.TcLogic != null)
                {
                    List<ParaData> parList = this.TcLogic.GetOfflineParameterlist();
                    // Resistor read back from the device's set values using the offline parameter
                    // list, to be compared with the selected one below.
                    ExternalBrakeResistorType checkRes = await this.TcLogic.TryGetExternalBrakeResistorFromDevice(this.DrvTree, parList, CalreTra.TcDriveManagerLib.WhichValue.SetValue);

                    IsResetEnabled = selectedBrakeResistor != null;
                    if (selectedBrakeResistor != null)
                    {
                        ExternalBrakeResistorType setRes = selectedBrakeResistor.ExternalBrakeResistor;
                        Summary = selectedBrakeResistor.Summary;
                        // Appends the mode name when in use, e.g. "<summary>; TwoWiresMode";
                        // Unknown adds nothing.
                        if (IsInUse && this.SelectedExtBrMode != ExternalBleederUsageMode.Unknown)
                        {
                            Summary += string.Format("; {0}", this.SelectedExtBrMode.ToString());
                        }

                        HasDetails = true;

                        // When either resistance model is missing, PageInfo is left as it was.
                        if (checkRes != null && checkRes.BrakeResistanceModel != null
                            && setRes.BrakeResistanceModel != null)
                        {
                            // On a mismatch, PageInfo shows the device's resistance and power; on
                            // a match it is cleared.
                            bool isSame = CompareBrakeResistanceModel(checkRes.BrakeResistanceModel, setRes.BrakeResistanceModel);
                            PageInfo = !isSame ? string.Format(Strings.A_brake_resistor_with_resistan + "\r\n" + Strings.To_get_more_details_go_to_page, checkRes.BrakeResistanceModel.Resistance?.ToString(), checkRes.BrakeResistanceModel.NominalPower?.ToString()) : string.Empty;
                        }
                    }
                    else
                    {
                        Summary = string.Empty;
                        HasDetails = false;
                        this.DetailsVisibility = Visibility.Collapsed;
                        // With nothing selected, a resistor found on the device is still reported
                        // with its values.
                        if (checkRes != null && checkRes.BrakeResistanceModel != null)
                        {
                            PageInfo = string.Format(Strings.A_brake_resistor_with_resistan_1 + "\r\n" + Strings.To_get_more_details_go_to_page, checkRes.BrakeResistanceModel.Resistance?.ToString(), checkRes.BrakeResistanceModel.NominalPower?.ToString());
                        }
                        else
                        {
                            PageInfo = string.Empty;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure from the device reads is reported instead of propagating into
                // RefreshView.
                this.WriteReport(ex);
            }
        }

        /// <summary>
        /// Returns false when any value is null. Otherwise the differences are rounded to whole SI
        /// units, so values match when they differ by less than about 0.5. For example, 47.3
        /// against 47.0 rounds to 0 and matches, while 47.6 against 47.0 rounds to 1 and does not.
        /// Math.Round rounds exactly 0.5 to even, which also gives 0.
        /// </summary>
        private bool CompareBrakeResistanceModel(BrakeResistanceModel brModelA, BrakeResistanceModel brModelB)
        {
            return brModelA.NominalPower != null
                && brModelB.NominalPower != null
                && brModelA.Resistance != null
                && brModelB.Resistance != null
                && Math.Round(Math.Abs(brModelA.NominalPower.ValueInSI - brModelB.NominalPower.ValueInSI), 0) < double.Epsilon
                && Math.Round(Math.Abs(brModelA.Resistance.ValueInSI - brModelB.Resistance.ValueInSI), 0) < double.Epsilon;
        }

        /// <summary>
        /// Set in Init from DrvLogic's check of the drive data.
        /// </summary>
        public bool HasExtBrMode { get; set; }

        public List<ExternalBleederUsageMode> SupporetdExtBrModes { get; private set; }

        public ExternalBleederUsageMode SelectedExtBrMode
        {
            get { return this.selectedExtBrMode; }
            set { this.SetProperty(ref this.selectedExtBrMode, value); }
        }

        private async Task SetSelectedExtBrMode()
        {
            try
            {
                // Writes the in-use flag and the mode together. A refresh follows only when a
                // resistor is selected and the mode is known. Any exception ends the method
                // without a message.
                this.TcLogic.SetExternalBrakeResistorSettings(this.DrvTree, this.ExtBRMode.ParaData, this.IsInUse, this.selectedExtBrMode);

                if (this.SeletedBrakeResistor != null && this.selectedExtBrMode != ExternalBleederUsageMode.Unknown)
                {
                    await RefreshView();
                }
            }
            catch { }
        }

        public ICommand SetSelectedExtBrModeCommand
        {
            get
            {
                if (this.selectExtBrModeCommand == null)
                {
                    // Created on first access and cached; the command parameter is ignored.
                    this.selectExtBrModeCommand = new RelayCommand(async (p) =>
                    {
                        await this.SetSelectedExtBrMode();
                    });
                }

                return this.selectExtBrModeCommand;
            }
        }

        //Popup
        protected override async Task Select()
        {
            try
            {
                if (this.TcLogic == null)
                {
                    return;
                }

                if (this.allowedPowerRange == null || this.allowedPowerRange == null)
                {
                    // Runs only while the power range is still null, and fills both range fields
                    // through out parameters.
                    this.TcLogic.GetAllowedExternalBrakeResistorRange(this.DrvData, out this.allowedResistanceRange, out this.allowedPowerRange);
                }

                this.DrvLogic?.GetDuplicatOrderCodes(DriveLogic.DataBaseType.BrakeResistorDataBase);

                SelectBrakeResistorViewModel selBRViewModel = new SelectBrakeResistorViewModel(this.DrvData, this.allowedResistanceRange, this.allowedPowerRange);
                // The picker starts with in-use set, so confirming it while the drive reports not
                // in use switches the resistor on below.
                selBRViewModel.IsInUse = true;
                selBRViewModel.HasExtBrMode = this.DrvLogic.IsExternalBleederUsageModeSupported(this.DrvData);
                if (selBRViewModel.HasExtBrMode)
                {
                    selBRViewModel.SupporetdExtBrModes = this.SupporetdExtBrModes;
                    // Unknown is replaced by TwoWiresMode as the picker's starting mode.
                    selBRViewModel.SelectedExtBrMode = this.selectedExtBrMode != ExternalBleederUsageMode.Unknown ? this.selectedExtBrMode : ExternalBleederUsageMode.TwoWiresMode;
                }

                Window popup = new Window();
                SelectBrakeResistorView SelectBrakeResistorView = new SelectBrakeResistorView();
                SelectBrakeResistorView.DataContext = selBRViewModel;
                popup.Content = SelectBrakeResistorView;
                popup.Title = Strings.Select_an_external_brake_resis;
                popup.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                popup.Owner = Application.Current.MainWindow;

                selBRViewModel.SelfAsDialog = popup;
                // Blocks until the window closes; a missing or false DialogResult, or no chosen
                // resistor, changes nothing.
                popup.ShowDialog();
                if (popup.DialogResult.HasValue)
                {
                    if (popup.DialogResult.Value)
                    {
                        ExternalBrakeResistorType selectedBR = selBRViewModel.SelectedExternalBrakeResistor;
                        if (selectedBR != null)
                        {
                            bool refreshIt = true;
                            // The view model is replaced before the drive write, so the choice is
                            // shown even when SelectExternalBrakeResistor does not return 0.
                            this.SeletedBrakeResistor = new BrakeResistorViewModel(selectedBR);
                            this.DrvLogic.ClearReporterPopupMessages();

                            // Reporter messages were cleared just before, so only warnings raised
                            // by this call are shown.
                            if (this.DrvLogic.SelectExternalBrakeResistor(this.TcLogic, this.DrvTree, selectedBR) == 0)
                            {
                                string msg = this.DrvLogic.GetReporterPopupMessages();
                                if (!string.IsNullOrEmpty(msg))
                                {
                                    MessageBox.Show(Application.Current.MainWindow, msg, this.Name, MessageBoxButton.OK, MessageBoxImage.Warning);
                                }

                                bool shouldSetMaxDclinkVoltage = true;
                                if (this.IsInUseEnabled)
                                {
                                    // Example: the drive is not in use and the picker is confirmed
                                    // with in-use set. The mode is copied first, so SetIsInUse
                                    // writes it together with the flag. Because SetIsInUse
                                    // refreshes the parent and, on success, updates the DC link
                                    // voltage, both the direct refresh and the voltage call below
                                    // are skipped.
                                    if (this.IsInUse != selBRViewModel.IsInUse)
                                    {
                                        if (selBRViewModel.HasExtBrMode)
                                        {
                                            this.SelectedExtBrMode = selBRViewModel.SelectedExtBrMode;
                                        }
                                        this.IsInUse = selBRViewModel.IsInUse;
                                        await this.SetIsInUse();
                                        refreshIt = false;
                                        shouldSetMaxDclinkVoltage = false;
                                    }

                                    // A mode change alone is written through SetSelectedExtBrMode,
                                    // which refreshes itself. After the in-use branch the modes
                                    // already match, so the mode is not written twice.
                                    if (this.SelectedExtBrMode != selBRViewModel.SelectedExtBrMode && selBRViewModel.HasExtBrMode)
                                    {
                                        this.SelectedExtBrMode = selBRViewModel.SelectedExtBrMode;
                                        await this.SetSelectedExtBrMode();
                                        refreshIt = false;
                                    }
                                }

                                if (shouldSetMaxDclinkVoltage)
                                {
                                    // Runs only when SetIsInUse did not, since SetIsInUse makes
                                    // the same call itself on success.
                                    this.DrvLogic.SetPowerSupplyAndAllFollowersMaxDclinkVoltage(this.DrvTree, false, false);
                                }
                            }

                            if (refreshIt)
                            {
                                await RefreshView();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the picker or the drive writes is shown to the user in full.
                MessageBox.Show(Application.Current.MainWindow, ex.ToString());
            }
        }

        protected override async Task Reset()
        {
            // Does nothing without a selected resistor, matching IsResetEnabled as set in
            // UpdateInfoUI.
            if (this.DrvLogic != null && this.SeletedBrakeResistor != null)
            {
                var refreshIt = true;
                // Removes the resistor first; if it was in use, switching it off through
                // SetIsInUse refreshes the parent instead of the direct refresh below.
                this.DrvLogic.ResetExternalBrakeResistor(this.TcLogic, this.DrvTree, true);

                if (this.IsInUseEnabled && this.IsInUse)
                {
                    this.IsInUse = false;
                    await this.SetIsInUse();
                    refreshIt = false;
                }

                if (refreshIt)
                {
                    await RefreshView();
                }
            }
        }

        public BrakeResistorViewModel SeletedBrakeResistor
        {
            get { return this.selectedBrakeResistor; }
            set { this.SetProperty(ref this.selectedBrakeResistor, value); }
        }

        protected override async Task SetIsInUse()
        {
            try
            {
                if (this.TcLogic != null && this.ExtBRMode != null)
                {
                    // A result of 0 means success and triggers the DC link voltage update for the
                    // power supply and its followers. The parent refresh runs whatever the result,
                    // and any exception ends the method without a message.
                    var setResult = this.TcLogic.SetExternalBrakeResistorSettings(this.DrvTree, this.ExtBRMode.ParaData, this.IsInUse, this.selectedExtBrMode);
                    if (setResult == 0)
                    {
                        this.DrvLogic.SetPowerSupplyAndAllFollowersMaxDclinkVoltage(this.DrvTree, false, false);
                    }

                    if (this.ParentVM != null)
                    {
                        await this.ParentVM.RefreshView(TcDMRefreshMode.Normal);
                    }
                }
            }
            catch { }
        }
    }
}
