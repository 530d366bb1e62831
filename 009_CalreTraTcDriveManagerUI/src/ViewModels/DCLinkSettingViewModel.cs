/*
 * Presents and edits the DC link voltage parameters of an inverter-type device. Init loads actual
 * values from the drive into the device model. InitResetEditors then builds numeric editors whose
 * get and set callbacks read and write device parameters by name. It also fills a list of standard
 * voltages that lie within the database's allowed range, followed by an Other entry. Picking a
 * list entry writes MaxAllowedMainVoltage; picking Other shows the free-value editor bound to the
 * same parameter. RefreshView, driven by DataContentChanged, reloads the model, redraws unfocused
 * editors and realigns the selection without writing back, while OnlineCheck offers to adopt the
 * voltage measured on the online drive.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using Privalix.TcDriveCommon.Systems;
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// View model class for the DC link settings provided by the power supply, regenerator or axis module
    /// </summary>
    public class DCLinkSettingViewModel : DeviceBasicSettingBaseViewModel
    {
        /// <summary>
        /// Marker entry placed after the preset voltages; selecting it shows the free-value editor
        /// for MaxAllowedMainVoltage instead of writing a preset.
        /// </summary>
        const string OtherVoltageText = "Other";
        /// <summary>
        /// Set in Init only when the drive tree is an inverter-type device; while it is null,
        /// editor creation, parameter reads and writes, and the summary are all skipped.
        /// </summary>
        DMInverterTypeDevice invertDevice;

        /// <summary>
        /// initiates a new Instance of DCLinkSettingViewModel 
        /// </summary>
        public DCLinkSettingViewModel()
            :this(null)
        {
        }

        /// <summary>
        /// Member variable to store DMComplexEditorViewModels
        /// </summary>
        private List<DMComplexEditorViewModel> mdEditors = new List<DMComplexEditorViewModel>();
        /// <summary>
        /// Culture used to parse the voltage entries back into numbers in
        /// RefreshSelectedDcLinkVoltage and in the SelectedDcLinkVoltage setter.
        /// </summary>
        private CultureInfo curCulture = CultureInfo.InvariantCulture;

        /// <summary>
        /// initiates a new Instance of DCLinkSettingViewModel
        /// </summary>
        public DCLinkSettingViewModel(DMBaseViewModel parentVM)
            : base(parentVM)
        {
            this.Name = Strings.DC_Link_settings;
            // Of the base page's buttons only the online check is shown for this setting; select
            // and reset stay hidden.
            this.SelectVisibility = Visibility.Hidden;
            this.ResetVisibility = Visibility.Hidden;
            this.OnlineCheckVisibility = Visibility.Visible;
            this.HasDetails = true;
            this.IsActive = true;
            // Created empty here so bindings have a collection before Init fills it.
            this.PossibleDcLinkVoltages = new ObservableCollection<string>();
        }

        /// <summary>
        /// Gets possible DC link voltages
        /// </summary>
        public ObservableCollection<string> PossibleDcLinkVoltages { get; private set; }

        /// <summary>
        /// the current selected dc link voltage
        /// </summary>
        private string selectedDcLinkVoltage = "";

        /// <summary>
        /// initiates this view model 
        /// </summary>
        /// <param name="driveLogic">the drive logic</param>
        /// <param name="idrvTree">the target drive tree</param>
        public override async void Init(DriveLogic driveLogic, IDriveTree idrvTree)
        {
            base.Init(driveLogic, idrvTree);
            // Everything below needs the device model, so a tree that is not inverter-type, or a
            // missing TcLogic, leaves the page with no editors and an empty voltage list.
            if (this.DrvTree is DMInverterTypeDevice && this.TcLogic != null)
            {
                this.invertDevice = (DMInverterTypeDevice)this.DrvTree;

                // Actual values are loaded before the editors are built, because InitResetEditors
                // reads MaxAllowedMainVoltage to preselect a list entry.
                await this.TcLogic.UpdateModelWithPara(idrvTree, this.invertDevice, WhichValue.ActValue);

                this.InitResetEditors();
            }

            if (this.DrvLogic != null)
            {
                // Subscribed after the editors exist, so a content change can refresh them.
                this.DrvLogic.DataContentChanged += this.DrvLogic_DataContentChanged;
            }
        }

        /// <summary>
        /// data content is changed
        /// </summary>
        /// <param name="sender">the sender</param>
        /// <param name="e">event arg</param>
        protected void DrvLogic_DataContentChanged(object sender, EventArgs e)
        {
            this.DispatchIfNecessary(
           async () =>
           {
               // Only changes raised by this page's own drive reference, tree or data trigger a
               // refresh; events from other senders are ignored.
               if (sender == this.DrvRef || sender == this.DrvTree || sender == this.DrvData)
               {
                   if (this.DrvLogic != null)
                   {
                       await RefreshView(TcDMRefreshMode.Normal);
                   }
               }
           });
        }
        /// <summary>
        /// Gets and sets the other dc link voltage
        /// </summary>
        public DMComplexEditorViewModel OtherDcLinkVoltageVM { get; private set; }
        /// <summary>
        /// Gets and sets the min dc link voltage
        /// </summary>
        public DMComplexEditorViewModel MinDcLinkVoltageVM { get; private set; }
        /// <summary>
        /// Gets and sets the max dc link voltage
        /// </summary>
        public DMComplexEditorViewModel MaxDcLinkVoltageVM { get; private set; }

        /// <summary>
        /// initiates the reset editors
        /// </summary>
        private void InitResetEditors()
        {
            // The list is rebuilt from scratch on each call, so calling this again from
            // OnlineCheck does not register duplicate editors for refresh.
            this.mdEditors.Clear();
            if (this.invertDevice != null)
            {
                //MaxAllowedMainVoltage
                ParameterDefinition def = this.invertDevice.GetParameterDefinition("MaxAllowedMainVoltage");
                if (def != null)
                {
                    // Editor for a free MaxAllowedMainVoltage value. All three editors route reads
                    // and writes through GetSIValue and SetSIValue using their Name, which is the
                    // parameter name.
                    this.OtherDcLinkVoltageVM = new DMComplexEditorViewModel(def.unit) { Name = def.propertyName, };
                    this.OtherDcLinkVoltageVM.ColDescriptionWidth = 1;
                    this.OtherDcLinkVoltageVM.GetSIValueCallBack = this.GetSIValue;
                    this.OtherDcLinkVoltageVM.SetSIValueCallBack = this.SetSIValue;
                    this.mdEditors.Add(this.OtherDcLinkVoltageVM);
                }

                //MinDcLinkVoltage
                def = this.invertDevice.GetParameterDefinition("MinDcLinkVoltage");
                if (def != null)
                {
                    this.MinDcLinkVoltageVM = new DMComplexEditorViewModel(def.unit) { Name = def.propertyName, Description = def.propertyName };
                    this.MinDcLinkVoltageVM.ColDescriptionWidth = 20;
                    this.MinDcLinkVoltageVM.GetSIValueCallBack = this.GetSIValue;
                    this.MinDcLinkVoltageVM.SetSIValueCallBack = this.SetSIValue;
                    this.mdEditors.Add(this.MinDcLinkVoltageVM);
                }

                //Max DC Link
                def = this.invertDevice.GetParameterDefinition("MaxDcLinkVoltage");
                if (def != null)
                {
                    this.MaxDcLinkVoltageVM = new DMComplexEditorViewModel(def.unit) { Name = def.propertyName, Description = def.propertyName };
                    this.MaxDcLinkVoltageVM.ColDescriptionWidth = 20;
                    this.MaxDcLinkVoltageVM.GetSIValueCallBack = this.GetSIValue;
                    this.MaxDcLinkVoltageVM.SetSIValueCallBack = this.SetSIValue;
                    this.mdEditors.Add(this.MaxDcLinkVoltageVM);
                }

                //ComboBox content
                this.PossibleDcLinkVoltages.Clear();
                // Without a database model or either bound, the list stays empty and no Other
                // entry is added, so the selection stays empty and OtherVoltageVisibility is
                // Collapsed.
                MDDouble allowedMin = this.DrvData.DataBaseModel != null ? this.DrvData.DataBaseModel.AllowedMinNomDcLink : null;
                MDDouble allowedMax = this.DrvData.DataBaseModel != null ? this.DrvData.DataBaseModel.AllowedMaxNomDcLink : null;
                if (allowedMin != null && allowedMax != null)
                {
                    foreach (double option in DriveLogic.DCVoltageOptions)
                    {
                        // Inclusive range check: for example, with bounds of 400 and 800 an option
                        // of 600 becomes the entry 600 V, while 900 is skipped.
                        if (option >= allowedMin.ValueInSI && option <= allowedMax.ValueInSI)
                        {
                            this.PossibleDcLinkVoltages.Add(option.ToString() + " V");

                            if (this.invertDevice.MaxAllowedMainVoltage == option)
                            {
                                // Going through the property setter reaches SetSIValue, but the
                                // value already equals the device's MaxAllowedMainVoltage, so the
                                // rounded comparison there suppresses any write.
                                this.SelectedDcLinkVoltage = this.PossibleDcLinkVoltages[this.PossibleDcLinkVoltages.Count - 1];
                            }
                        }
                    }

                    // Added after the presets, so Other is the last entry whenever the list is
                    // filled here.
                    this.PossibleDcLinkVoltages.Add(OtherVoltageText);
                }
            }
        }

        /// <summary>
        ///  gets value for an edit control
        /// </summary>
        /// <param name="editor">the target editor View model</param>
        /// <returns>a Task</returns>
        private async Task<double?> GetSIValue(DMComplexEditorViewModel editor)
        {
            if (editor != null)
            {
                // The editor's Name is the parameter name it was given in InitResetEditors.
                return await this.GetSIValue(editor.Name);
            }

            return null;
        }

        /// <summary>
        /// get value for edit control 
        /// </summary>
        /// <param name="dmPropName">the target parameter name</param>
        /// <returns>a Task</returns>
        private async Task<double?> GetSIValue(string dmPropName)
        {
            try
            {
                if (this.invertDevice != null)
                {
                    ParameterDefinition def = this.invertDevice.GetParameterDefinition(dmPropName);
                    if (def != null && this.TcLogic != null)
                    {
                        // Pulls the drive's current value into the device model before reading it,
                        // so the editor shows the drive's actual value rather than a cached one.
                        await this.TcLogic.TryUpdateDMParaWithDrivePara(this.DrvTree, this.invertDevice, def.propertyName, WhichValue.ActValue);
                        object value = this.invertDevice.GetObjectParameter(dmPropName);
                        // Any failure in the update, lookup or conversion lands in the catch and
                        // yields null, which the editor receives instead of a number.
                        return Convert.ToDouble(value);
                    }
                }
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// sets si value of the target edit control
        /// </summary>
        /// <param name="editor">the target editor View model</param>
        /// <param name="dVal">the value</param>
        /// <returns>a Task</returns>
        private async Task<bool> SetSIValue(DMComplexEditorViewModel editor, double dVal)
        {
            // The override cursor in effect on entry is put back in the finally block, even if the
            // write or the display refresh throws.
            System.Windows.Input.Cursor _previousCursor = System.Windows.Input.Mouse.OverrideCursor;

            try
            {
                if (editor != null)
                {
                    // A rejected value leaves the parameter unchanged and places the verify
                    // message in the editor's ErrorInfo. A null result means nothing was written,
                    // for example because the value did not change.
                    VerifyResult res = this.SetSIValue(editor.Name, dVal);
                    if (res != null && !res.IsValid)
                    {
                        editor.ErrorInfo = res.ErrMessage;
                    }

                    // The editor is redisplayed after every attempt, whether it was accepted or
                    // not.
                    await editor.RefreshDisplayValue();
                }
            }
            finally
            {
                System.Windows.Input.Mouse.OverrideCursor = _previousCursor;
            }

            return false;
        }

        /// <summary>
        /// sets SI value
        /// </summary>
        /// <param name="propName">the target parameter name</param>
        /// <param name="dVal">the value</param>
        /// <returns>the verify result</returns>
        private VerifyResult SetSIValue(string propName, double dVal)
        {
            VerifyResult res = null;
            if (this.invertDevice != null && this.invertDevice.GetParameterDefinition(propName) != null && this.TcLogic != null)
            {
                // Both values are rounded to five decimals so tiny floating differences do not
                // cause a write; for example, 600.000001 and 600 both round to 600 and nothing is
                // sent.
                double currVal = Math.Round(this.invertDevice.GetParameter(propName), 5);
                double newValRounded = Math.Round(dVal, 5);

                if (currVal != newValRounded)
                {
                    // Only a real change reaches TrySetDriveManagerParameter. Otherwise res stays
                    // null, as it also does when the device, the definition or TcLogic is missing.
                    res = this.TcLogic.TrySetDriveManagerParameter(this.DrvTree, this.invertDevice, propName, dVal);
                }
            }

            // Only an accepted change of MaxAllowedMainVoltage notifies the drive logic of changed
            // power settings and updates the summary; min and max limit changes do neither.
            if (res != null && res.IsValid && propName == "MaxAllowedMainVoltage")
            {
                this.DrvLogic.NotifyPowerSettingsChanged(this.TcLogic, this.DrvTree, propName);
                this.RefreshSummary();
            }

            return res;
        }

        /// <summary>
        /// refreshes view per request mode
        /// </summary>
        /// <param name="eRequestMode">view refresh mode</param>
        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            if (this.CanIgnoreRefreshView() || this.DrvLogic == null)
            {
                return false;
            }

            await base.RefreshView(eRequestMode);

            // The online button follows the drive's online state on every refresh, auto uploads
            // included.
            this.IsOnlineCheckEnabled = this.DrvData.Status.IsDriveOnline;

            // Auto uploads stop here, after the base refresh and the online flag, without
            // reloading parameters or touching the editors.
            if (eRequestMode == TcDMRefreshMode.AutoUpload)
            {
                return false;
            }

            await this.RefreshEditors(eRequestMode);

            this.RefreshSummary();

            return true;
        }

        /// <summary>
        /// refreshs editors
        /// </summary>
        /// <param name="eRequestMode">view refresh mode</param>
        private async Task RefreshEditors(TcDMRefreshMode eRequestMode)
        {
            if (this.TcLogic != null && this.invertDevice != null && eRequestMode != TcDMRefreshMode.AutoUpload)
            {
                // Reloads actual values from the drive into the device model before the editors
                // redraw from it.
                await this.TcLogic.UpdateModelWithPara(this.DrvTree, this.invertDevice, WhichValue.ActValue);

                foreach (DMComplexEditorViewModel editor in this.mdEditors)
                {
                    // An editor with keyboard focus is skipped so a refresh does not overwrite
                    // what the user is typing.
                    if (!editor.IsValueGotFocus)
                    {
                        await editor.RefreshDisplayValue();
                    }
                }

                // After the editors are redrawn, the list selection is realigned with the device's
                // MaxAllowedMainVoltage.
                this.RefreshSelectedDcLinkVoltage();
            }
        }

        /// <summary>
        /// refreshes dc link voltage
        /// </summary>
        private void RefreshSelectedDcLinkVoltage()
        {
            try
            {
                bool valueFound = false;
                if (this.PossibleDcLinkVoltages?.Count > 0)
                {
                    foreach (string possValue in this.PossibleDcLinkVoltages)
                    {
                        // Entries look like 600 V, and the text before the V suffix is parsed: 600
                        // V gives 600. Other has no such suffix and is skipped.
                        int idx = possValue.IndexOf(" V");
                        if (idx != -1)
                        {
                            // An entry matches only when its parsed number equals the device's
                            // MaxAllowedMainVoltage.
                            if (Math.Abs(double.Parse(possValue.Remove(idx), this.curCulture) - this.invertDevice.MaxAllowedMainVoltage) <= double.Epsilon)
                            {
                                // The field is set directly, bypassing the property setter, so
                                // realigning the selection never writes the parameter back to the
                                // drive.
                                this.selectedDcLinkVoltage = possValue;
                                valueFound = true;
                                break;
                            }
                        }
                    }
                    
                    if (!valueFound)
                    {
                        // When no preset matches, the last entry is selected. That is Other as
                        // built by InitResetEditors, so the free-value editor is shown.
                        this.selectedDcLinkVoltage = this.PossibleDcLinkVoltages.LastOrDefault();
                    }
                }

                // Notifications are raised by hand because the field was changed without the
                // setter.
                this.RaisePropertyChanged("SelectedDcLinkVoltage");
                this.RaisePropertyChanged("OtherVoltageVisibility");
            }
            catch
            {
            }
        }

        /// <summary>
        /// called on drive status changed
        /// </summary>
        /// <param name="tcDMDriveStatus">the Drive Manager status</param>
        /// <param name="statusProp">the target prorperty name</param>
        public override async Task OnDMDriveStatusChanged(TcDMDriveStatus tcDMDriveStatus, string statusProp)
        {
            if (tcDMDriveStatus != null && statusProp == "IsDriveOnline")
            {
                // Keeps the online button in step when the drive goes online or offline between
                // refreshes.
                this.IsOnlineCheckEnabled = this.DrvData.Status.IsDriveOnline;
            }

            await DMUtil.CompletedTask;
        }
        /// <summary>
        /// Gets visibility of the OtherVoltageVisibility control
        /// </summary>
        public Visibility OtherVoltageVisibility
        {
            get
            {
                // Visible only while Other is selected; with the initial empty selection the
                // control is Collapsed.
                if (!this.SelectedDcLinkVoltage.Equals(OtherVoltageText))
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }
        /// <summary>
        /// Gets and sets selected dc link voltage
        /// </summary>
        public string SelectedDcLinkVoltage
        {
            get
            {
                return this.selectedDcLinkVoltage;
            }

            set
            {
                // Null is ignored, leaving both the selection and the parameter unchanged.
                if (value == null)
                {
                    return;
                }

                this.SetProperty(ref this.selectedDcLinkVoltage, value);

                if (this.selectedDcLinkVoltage.Equals(OtherVoltageText))
                {
                    // Choosing Other writes nothing; the Other editor is told to redisplay, so it
                    // shows the current MaxAllowedMainVoltage.
                    this.OtherDcLinkVoltageVM.RaisePropertyChanged("DisplayValue");
                }
                else
                {
                    double v = 0;
                    // For example, 600 V becomes 600 and goes to SetSIValue, which skips the write
                    // if that equals the current value. Text that fails to parse writes nothing.
                    if (double.TryParse(this.selectedDcLinkVoltage.Replace(" V", ""), NumberStyles.Any, this.curCulture, out v))
                    {
                        this.SetSIValue("MaxAllowedMainVoltage", v);
                    }
                }

                this.OnPropertyChanged("OtherVoltageVisibility");
                this.RefreshSummary();
            }
        }

        /// <summary>
        /// refreshes summary
        /// </summary>
        private void RefreshSummary()
        {
            if (this.invertDevice != null)
            {
                // Shows the current MaxAllowedMainVoltage, for example DC 600 V.
                this.Summary = string.Format("DC {0} V", this.invertDevice.MaxAllowedMainVoltage);
            }
        }

        /// <summary>
        /// starts online check
        /// </summary>
        /// <returns>a Task</returns>
        protected async override Task OnlineCheck()
        {
            if (this.TcLogic != null)
            {
                MainSupplyType mainType = MainSupplyType.PHASE_3_AC;
                double? voltage = await this.TcLogic.GetAxisModuleOnlineDcLinkVoltage(this.invertDevice);

                // The measured value is passed on with the three-phase AC supply type and mapped
                // against DCVoltageOptions. A null result means there is no usable online value,
                // and the user is told so instead.
                double? prettyVoltage = DriveLogic.GetPrettyVoltage(mainType, voltage, DriveLogic.DCVoltageOptions);
                if (prettyVoltage != null)
                {
                    StringBuilder mes = new StringBuilder();
                    mes.AppendLine(Strings.The_following_online_values_ar);
                    mes.AppendLine(string.Format(Strings.DC_link_voltage_0_V, prettyVoltage));
                    mes.AppendLine(Strings.Do_you_want_set_the_power_supp);

                    if (MessageBoxResult.Yes == MessageBox.Show(Application.Current.MainWindow, mes.ToString(), this.Name, MessageBoxButton.YesNo))
                    {
                        // The value is written only after the user confirms; on success the
                        // editors and list are rebuilt so the new voltage becomes the selected
                        // entry.
                        VerifyResult setRet = this.SetSIValue("MaxAllowedMainVoltage", (double)prettyVoltage);
                        if (setRet != null && setRet.IsValid)
                        {
                            this.InitResetEditors();
                        }
                    }
                }
                else
                {
                    MessageBox.Show(Application.Current.MainWindow, Strings.No_DC_link_voltage_online_valu);
                }

                // Refreshes whatever the outcome, including when the user declines or no value was
                // found.
                await RefreshView(TcDMRefreshMode.Normal);
            }
        }
    }
}
