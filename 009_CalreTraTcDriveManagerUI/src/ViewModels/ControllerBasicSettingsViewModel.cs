/*
 * Builds the basic-settings area of a drive device. DeviceBasicSettingsViewModel chooses its
 * setting pages and its online block diagram from the device's data and logic, initialises them,
 * and passes refresh, type-change and download calls to each of them in list order. One of those
 * pages, DeviceCurrentSettingsViewModel, holds a CurrentSettingViewModel for rated current and,
 * unless the product revision matches DriveLogic.EL7062, one for peak current, and joins their
 * warnings into its summary. Each CurrentSettingViewModel compares the sum of the configured
 * channel currents with the device limit, scales bar widths against that limit and derives the
 * torque or force for each channel. Pages exist only after Init has run; power-setting and
 * fieldbus events later trigger refreshes.
 */
namespace CalreTra.TcDriveManagerUI.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;
    using System.Windows;
    using CalreTra.TcDriveBase;
    using CalreTra.TcDriveManagerLib;

    /// <summary>
    /// The ViewModel to create BasicSettingsVM.
    /// The BasicSettingsVM contains a tree of settings retrieved by its parent DriveInverterVM
    /// </summary>
    public class DeviceBasicSettingsViewModel : DMBaseViewModel
    {
        /// <summary>
        /// Parameterless form that chains to the parent constructor with no parent view model.
        /// </summary>
        public DeviceBasicSettingsViewModel() : this(null)
        {
        }

        public DeviceBasicSettingsViewModel(DMBaseViewModel parentVM) : base(parentVM)
        {
            this.Name = Culture.Strings.Basic_settings;
        }

        /// <summary>
        /// Page references kept so that later steps in InitPowerModuleBasicSettingPages can reach
        /// the pages they created; they stay null when the device does not need that page.
        /// </summary>
        DeviceCurrentSettingsViewModel currentDistributer;
        DCLinkSettingViewModel dcLinkSetting;
        InternalBrakeResistorSettingViewModel intBrakeResistor;
        ExternalBrakeResistorSettingViewModel extBrakeResistor;
        ExternalDCLinkConnectionViewModel extDCLinkConnection;
        /// <summary>
        /// Backing field for OnlineDiagram; it holds whichever diagram was assigned last during
        /// page setup, or null if the device matched none of the cases.
        /// </summary>
        PowerSupplyBaseBlockDiagramViewModel onLineValue;

        // 'Online' Block diagram
        public PowerSupplyBaseBlockDiagramViewModel OnlineDiagram
        {
            get { return onLineValue; }
        }

        /// <summary>
        /// Fills BasicSettingPageViewModels from the device flags, in the order the pages will
        /// later be refreshed and downloaded. The collection is not cleared first, so pages are
        /// appended each time this runs. The diagram assignments overwrite one another: a device
        /// that is both power supply and regenerator ends with the regenerator diagram, because
        /// that check comes last.
        /// </summary>
        private void InitPowerModuleBasicSettingPages()
        {
            if (DrvData == null)
                return;

            if (DrvData.IsPowerSupply)
            {
                // 'Infeed module'
                BasicSettingPageViewModels.Add(new PowerSettingsInfeedViewModel(this));
                onLineValue = new PowerSupplyInfeedBlockDiagramViewModel(this);
            }

            // Product revisions beginning with AX8600 get the infeed diagram even when
            // IsPowerSupply is false, but no infeed settings page is added for them.
            if (Regex.IsMatch(DrvData.ProductRevision, "^AX8600"))
            {
                onLineValue = new PowerSupplyInfeedBlockDiagramViewModel(this);
            }

            if (DrvData.IsRegenerator)
            {
                // 'Regenerative module'
                BasicSettingPageViewModels.Add(new PowerSettingsRegeneratorViewModel(this));
                onLineValue = new PowerSupplyRegeneratorBlockDiagramViewModel(this);

                // 'External DC-link connection'
                BasicSettingPageViewModels.Add(new DCLinkConnectionViewModel(this));
            }

            // 'Settings': DC-link enabled
            if (DrvTree is DMInverterTypeDevice && DrvData.NeedDCLinkSettings)
            {
                BasicSettingPageViewModels.Add(this.dcLinkSetting = new DCLinkSettingViewModel(this));
            }

            // The same check is repeated in DeviceCurrentSettingsViewModel.Init, where it decides
            // that page's visibility.
            if (TcLogic != null && this.TcLogic.HasConfiguredChannelCurrents(DrvData))
            {
                // 'Configured Inom / Ipeak'
                BasicSettingPageViewModels.Add(this.currentDistributer = new DeviceCurrentSettingsViewModel(this));
            }

            // 'Internal brake resistor'
            if (DrvData.IsBrakingModule)
            {
                BasicSettingPageViewModels.Add(this.intBrakeResistor = new InternalBrakeResistorSettingViewModel(this));
            }

            // 'External brake resistor'
            if (DrvData.IsChopper)
            {
                BasicSettingPageViewModels.Add(this.extBrakeResistor = new ExternalBrakeResistorSettingViewModel(this));
            }

            // 'External DC-link connection'
            if (this.DrvLogic.IsExternalDCLinkConnectionConfigurable(DrvData))
            {
                BasicSettingPageViewModels.Add(this.extDCLinkConnection = new ExternalDCLinkConnectionViewModel(this));
            }

            // Runs only after both brake resistor pages may have been created, because it sets a
            // flag on each of them; a page that was not created stays null and is skipped.
            BleederConnectionType bleederConnectionType = DrvLogic.GetBleederConnectionType(DrvData);
            if (intBrakeResistor != null)
            {
                // The internal resistor page gets IsInUseEnabled for ExternalBleederOnly,
                // InternalAndExternalBleeder and InternalOrExternalBleeder; any other connection
                // type sets it to false.
                intBrakeResistor.IsInUseEnabled = bleederConnectionType == BleederConnectionType.ExternalBleederOnly
                    || bleederConnectionType == BleederConnectionType.InternalAndExternalBleeder
                    || bleederConnectionType == BleederConnectionType.InternalOrExternalBleeder;
            }
            if (extBrakeResistor != null)
            {
                // The external resistor page gets IsInUseEnabled for InternalBleederOnly,
                // InternalAndExternalBleeder and InternalOrExternalBleeder; any other connection
                // type sets it to false.
                extBrakeResistor.IsInUseEnabled = bleederConnectionType == BleederConnectionType.InternalBleederOnly
                    || bleederConnectionType == BleederConnectionType.InternalAndExternalBleeder
                    || bleederConnectionType == BleederConnectionType.InternalOrExternalBleeder;
            }

            if (DrvLogic.IsCoolingSupported(DrvTree))
            {
                // 'Cooling'
                BasicSettingPageViewModels.Add(new CoolingSettingViewModel(this) { IsActive = true, HasDetails = true });
            }
        }

        /// <summary>
        /// Builds one navigator node for each visible page and skips hidden or collapsed ones. A
        /// node starts selected only when this view model is active and the page already shows its
        /// details.
        /// </summary>
        public override List<NavigatorTreeViewModel> GetNavigatorTreeViewModels()
        {
            List<NavigatorTreeViewModel> treeVMs = new List<NavigatorTreeViewModel>();

            foreach (var page in BasicSettingPageViewModels)
            {
                if (page.Visibility != Visibility.Visible)
                    continue;

                NavigatorTreeViewModel nodeVM = new NavigatorTreeViewModel(page)
                {
                    IsSelected = IsActive && page.DetailsVisibility == Visibility.Visible
                };
                treeVMs.Add(nodeVM);
            }
            return treeVMs;
        }

        /// <summary>
        /// Matches by reference and only among visible pages. The first match opens its details
        /// when HasDetails is set and ends the search; a page that is not in the list or is not
        /// visible has no effect.
        /// </summary>
        protected override void FindAndSelectPage(DMBaseViewModel page)
        {
            foreach (var pageVM in BasicSettingPageViewModels)
            {
                if (pageVM == page && pageVM.Visibility == Visibility.Visible)
                {
                    if (pageVM.HasDetails)
                    {
                        pageVM.DetailsVisibility = Visibility.Visible;
                    }
                    // page found
                    return;
                }
            }
        }

        /// <summary>
        /// Runs base.Init first so that DrvData, DrvLogic and DrvTree are available. With no device
        /// data or no drive logic it returns before building pages, which leaves the page list
        /// empty and no event subscribed.
        /// </summary>
        public override void Init(DriveLogic driveLogic, IDriveTree idrvTree)
        {
            base.Init(driveLogic, idrvTree);

            if (DrvData == null || driveLogic == null)
                return;

            InitPowerModuleBasicSettingPages();
            // The diagram is initialised before the pages; it is null when no diagram case
            // matched.
            this.onLineValue?.Init(driveLogic, idrvTree);

            foreach (var item in BasicSettingPageViewModels)
            {
                item.Init(this.DrvLogic, this.DrvTree);
            }

            // Subscribes on each call, so repeated Init calls add another handler.
            this.DrvLogic.FieldbusConnectivityChanged += DrvLogic_FieldbusConnectivityChanged;
        }

        /// <summary>
        /// The event comes from the shared drive logic, so the sender is compared with this
        /// device's reference, tree and data objects, and only a match triggers a refresh. The work
        /// is dispatched because the refresh updates bound properties.
        /// </summary>
        private void DrvLogic_FieldbusConnectivityChanged(object sender, EventArgs e)
        {
            DispatchIfNecessary(async () =>
            {
                if (sender == this.DrvRef || sender == this.DrvTree || sender == this.DrvData)
                {
                    await RefreshView(TcDMRefreshMode.Normal);
                }
            });
        }

        ObservableCollection<DeviceBasicSettingBaseViewModel> _pageViewModels;


        /// <summary>
        /// Created on first access so that pages can be added before or during Init without a null
        /// check.
        /// </summary>
        public ObservableCollection<DeviceBasicSettingBaseViewModel> BasicSettingPageViewModels
        {
            get
            {
                if (_pageViewModels == null)
                {
                    _pageViewModels = new ObservableCollection<DeviceBasicSettingBaseViewModel>();
                }
                return _pageViewModels;
            }
        }

        /// <summary>
        /// Refreshes the diagram first, then each page one after another. A page that returns false
        /// does not stop the loop or change the result; only an exception gives false, and it also
        /// skips the remaining pages.
        /// </summary>
        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            try
            {
                if (this.onLineValue != null)
                {
                    await this.onLineValue.RefreshView(eRequestMode);
                }

                foreach (var item in BasicSettingPageViewModels)
                {
                    await item.RefreshView(eRequestMode);
                }
                return true;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Passes the state to the base, then to the diagram and to every page, in the same order
        /// that RefreshView uses.
        /// </summary>
        public override void ChangeToCompatibleType(ChangeToCompatibleTypeState state)
        {
            base.ChangeToCompatibleType(state);

            if (this.onLineValue != null)
            {
                this.onLineValue.ChangeToCompatibleType(state);
            }

            foreach (var item in BasicSettingPageViewModels)
            {
                item.ChangeToCompatibleType(state);
            }
        }

        /// <summary>
        /// Downloads all basic setting pages.
        /// </summary>
        /// <returns>True on success</returns>
        public override async Task<bool> Download()
        {
            try
            {
                // Returns false without downloading anything when the base reports that refresh
                // can be ignored or when Init has not supplied drive logic.
                if (CanIgnoreRefreshView() || DrvLogic == null)
                    return false;

                // Pages download in list order; their own results are ignored, and only an
                // exception stops the loop and gives false.
                foreach (var item in BasicSettingPageViewModels)
                {
                    await item.Download();
                }
                return true;
            }
            catch { }
            return false;
        }


        /// <summary>
        /// Drive status changes need no handling at this level; the method just completes.
        /// </summary>
        public override async Task OnDMDriveStatusChanged(TcDMDriveStatus tcDMDriveStatus, string statusProp)
        {
            await DMUtil.CompletedTask;
        }
    }

    /// <summary>
    /// The ViewModel to create CurrentDistributerVM.
    /// </summary>
    public class DeviceCurrentSettingsViewModel : DeviceBasicSettingBaseViewModel
    {
        public DeviceCurrentSettingsViewModel() : this(null)
        {
        }

        /// <summary>
        /// The page has details and is active from the start, and its select and reset buttons stay
        /// hidden.
        /// </summary>
        public DeviceCurrentSettingsViewModel(DMBaseViewModel parentVM) : base(parentVM)
        {
            this.Name = Culture.Strings.Current_settings;
            this.SelectVisibility = Visibility.Hidden;
            this.ResetVisibility = Visibility.Hidden;
            this.HasDetails = true;
            this.IsActive = true;
        }

        /// <summary>
        /// Builds the rated-current view and, if allowed, the peak-current view. Both share a width
        /// scale: the rated bar width of 200 stands for the rated device limit. Any exception is
        /// swallowed, leaving whatever views and visibility were set before it.
        /// </summary>
        public override void Init(DriveLogic driveLogic, IDriveTree idrvTree)
        {
            base.Init(driveLogic, idrvTree);

            try
            {
                if (TcLogic != null && this.TcLogic.HasConfiguredChannelCurrents(DrvData))
                {
                    this.Visibility = Visibility.Visible;
                    double width = 200;

                    CurrentSettingViewModel ratedCurrentVM = new CurrentSettingViewModel(this)
                    {
                        SettingType = CurrentSettingType.In,
                        MaxChnSumCurrentWidth = width
                    };
                    // Init fills SumCurrentLimit from the device database, which the peak width
                    // calculation below divides by.
                    ratedCurrentVM.Init(this.DrvLogic, this.DrvData);
                    this.CurrentSettingVMCol.Add(ratedCurrentVM);

                    // Only devices whose product revision does not match the DriveLogic.EL7062
                    // pattern get a peak-current view.
                    if (!Regex.IsMatch(this.DrvData.ProductRevision, DriveLogic.EL7062))
                    {
                        CurrentSettingViewModel peakCurrentVM = new CurrentSettingViewModel(this)
                        {
                            SettingType = CurrentSettingType.Ipeak
                        };
                        peakCurrentVM.Init(this.DrvLogic, this.DrvData);
                        // Scales the peak bar so that both bars use the same amperes per unit of
                        // width. For example, a rated limit of 10 A and a peak limit of 30 A give
                        // 200 × 30 / 10 = 600. Init ran while the width was still 0, so the peak
                        // view's device bar width is only set right on its next refresh.
                        double peakWidth = width * peakCurrentVM.SumCurrentLimit / ratedCurrentVM.SumCurrentLimit;
                        peakCurrentVM.MaxChnSumCurrentWidth = peakWidth;
                        this.CurrentSettingVMCol.Add(peakCurrentVM);
                    }
                }
                else
                {
                    // Hides the page when the logic is missing or reports no configured channel
                    // currents.
                    this.Visibility = Visibility.Collapsed;
                }
            }
            catch
            { }
        }

        ObservableCollection<CurrentSettingViewModel> distributeCurrentCol;

        public ObservableCollection<CurrentSettingViewModel> CurrentSettingVMCol
        {
            get
            {
                if (distributeCurrentCol == null)
                {
                    distributeCurrentCol = new ObservableCollection<CurrentSettingViewModel>();
                }
                return distributeCurrentCol;
            }
        }

        /// <summary>
        /// Refreshes the VM
        /// </summary>
        /// <returns>True on success.</returns>
        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            // Stops with false when the base refresh fails, leaving the previous Summary in place.
            if (!await base.RefreshView(eRequestMode))
            {
                return false;
            }

            string info = string.Empty;
            // Refreshes each current view so that its page info is up to date, then adds one line
            // to Summary for each view that has page info, joined with CRLF; with no such view
            // Summary becomes empty.
            foreach (CurrentSettingViewModel settingVM in this.CurrentSettingVMCol)
            {
                await settingVM.RefreshView(eRequestMode);
                if (settingVM.HasPageInfo)
                {
                    if (!string.IsNullOrEmpty(info)) info += "\r\n";
                    info += string.Format(Culture.Strings._0_are_required_to_modify, settingVM.Name);
                }
            }
            this.Summary = info;
            return true;
        }
    }

    /// <summary>
    /// Shows one kind of current (rated or peak, chosen by SettingType) for a device and its
    /// channels. MaxChnSumCurrentWidth is the width that stands for SumCurrentLimit amperes, and
    /// every other bar width is scaled against it.
    /// </summary>
    public class CurrentSettingViewModel : DMBaseViewModel
    {
        public CurrentSettingViewModel() : this(null)
        {
        }

        public CurrentSettingViewModel(DMBaseViewModel parentVM) : base(parentVM)
        {
            this.IsActive = true;
        }

        // distributer current setting type
        public CurrentSettingType SettingType { get; internal set; }

        /// <summary>
        /// Default culture for the amp texts until Init copies the culture from TcLogic.
        /// </summary>
        System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.InvariantCulture;
        /// <summary>
        /// Default supply assumptions until UpdatePowerSetting reads the device's power supply
        /// settings; both are passed to every database current lookup.
        /// </summary>
        MainSupplyType mainSupplyType = MainSupplyType.PHASE_3_AC;
        Privalix.TcDriveCommon.Unit.MDDouble umains = new Privalix.TcDriveCommon.Unit.MDDouble(0, new Privalix.TcDriveCommon.Unit.VoltageUnit());

        /// <summary>
        /// SettingType and MaxChnSumCurrentWidth must be set before this runs, since the caption,
        /// the lookups and the width depend on them. Any exception ends Init quietly, so the
        /// channel views and the event subscription may be missing.
        /// </summary>
        public override void Init(DriveLogic driveLogic, IDriveTree idrvTree)
        {
            base.Init(driveLogic, idrvTree);

            if (this.TcLogic != null)
                culture = this.TcLogic.CurrentCulture;

            try
            {
                // caption
                Name = SettingType == CurrentSettingType.In ?
                    Culture.Strings.Configured_channel_rated_curre : Culture.Strings.Configured_channel_peak_currents;

                UpdatePowerSetting();

                // Sum channel current: the maximum device current
                Privalix.TcDriveCommon.Unit.MDDouble maxDeviceCurrent = TcLogic.GetDatabaseDeviceCurrent(DrvData, SettingType, mainSupplyType, umains);
                double val = maxDeviceCurrent != null ? maxDeviceCurrent.ValueInSI : 0;
                // The sum limit and the device current are set to the same database value here,
                // and RefreshView does the same.
                this.SumCurrentLimit = MaxDeviceCurrent = val;

                // Max device current
                MaxDeviceCurrentWidth = MaxChnSumCurrentWidth / SumCurrentLimit * MaxDeviceCurrent;

                // Creates one channel view for each inverter channel; their values are filled by
                // RefreshView, not here.
                foreach (var _channel in DrvData.Inverter.Channels)
                {
                    ChannelCurrentSettingViewModel itemVM = new ChannelCurrentSettingViewModel(this);
                    itemVM.Init(driveLogic, _channel);
                    ChannelCurrentSettingVMCol.Add(itemVM);
                }

                DrvLogic.PowerSettingsChanged += this.DrvLogic_PowerSettingsChanged;
            }
            catch
            { }
        }

        /// <summary>
        /// Reads the supply voltage and supply type through ref parameters and stores the voltage
        /// in SI units in umains for later current lookups.
        /// </summary>
        private void UpdatePowerSetting()
        {
            double dVal = 0;
            DrvLogic.GetPowerSupplySettings(DrvData, ref dVal, ref mainSupplyType, true);
            this.umains.ValueInSI = dVal;
        }

        /// <summary>
        /// An async void handler: it first updates the supply inputs so that the refresh looks up
        /// currents for the new supply. RefreshView catches its own exceptions.
        /// </summary>
        private async void DrvLogic_PowerSettingsChanged(object sender, EventArgs e)
        {
            this.UpdatePowerSetting();
            await RefreshView();
        }

        // current parameter
        public string SettingCaption
        {
            get { return (SettingType == CurrentSettingType.In) ? Culture.Strings.Configured_channel_rated_curre + ":" : Culture.Strings.Configured_channel_peak_currents + ":"; }
        }

        public string ConfiguredCurrentCaption
        {
            get { return (SettingType == CurrentSettingType.In) ? Culture.Strings.Configured_In : Culture.Strings.Configured_Ipeak; }
        }

        public string ConfigurableCurrentLimitCaption
        {
            get { return (SettingType == CurrentSettingType.In) ? Culture.Strings.Max_configurable_In : Culture.Strings.Max_configurable_Ipeak; }
        }

        public string ConfigurableCurrentLimitInfo
        {
            // Combines the channel-limit and motor-current captions into one hint text for the
            // configurable limit.
            get { return string.Format(Culture.Strings.The_smallest_value_of_0_and_1, ChnCurrentLimitCaption, ChnMotorCurrentCaption); }
        }

        public string ChnCurrentLimitCaption
        {
            get { return (SettingType == CurrentSettingType.In) ? Culture.Strings.Max_channel_In : Culture.Strings.Max_channel_Ipeak; }
        }

        public string ChnMotorCurrentCaption
        {
            get { return (SettingType == CurrentSettingType.In) ? Culture.Strings.Motor_In : Culture.Strings.Motor_Ipeak; }
        }

        // current parameters for channel
        public string ChnMotorMorFCaption
        {
            get { return SettingType == CurrentSettingType.In ? Culture.Strings.Motor_MnFn : Culture.Strings.Motor_MpeakFpeak; }
        }

        public string ConfiguredChnMotorMorFCaption
        {
            get { return SettingType == CurrentSettingType.In ? Culture.Strings.Configured_MnFn : Culture.Strings.Configured_MpeakFpeak; }
        }

        public string ConfiguredChnMotorMorFInfo
        {
            // Uses the configured current caption in the hint about how the torque or force value
            // is calculated.
            get { return string.Format(Culture.Strings.The_calculated_value_of_0_mult, ConfiguredCurrentCaption); }
        }

        // max current width corresponds to maximum value of maxDeviceCurrent
        double maxChnSumCurrentWidth;
        public double MaxChnSumCurrentWidth
        {
            get
            {
                return maxChnSumCurrentWidth;
            }
            set { SetProperty(ref maxChnSumCurrentWidth, value); }
        }

        double maxDeviceCurrentWidth;
        public double MaxDeviceCurrentWidth
        {
            get { return maxDeviceCurrentWidth; }
            set { SetProperty(ref maxDeviceCurrentWidth, value); }
        }

        double maxDeviceCurrent;
        public double MaxDeviceCurrent
        {
            get { return maxDeviceCurrent; }
            set
            {
                if (SetProperty(ref maxDeviceCurrent, value))
                {
                    // Formatted with String.Format and the current thread culture, unlike the
                    // other amp texts, which use the culture field.
                    MaxDeviceCurrentText = String.Format("{0}A", value);
                }
            }
        }

        string maxDeviceCurrentText;
        public string MaxDeviceCurrentText
        {
            get { return maxDeviceCurrentText; }
            set { SetProperty(ref maxDeviceCurrentText, value); }
        }

        System.Windows.Media.Brush deviceCurrentBush;
        public System.Windows.Media.Brush DeviceCurrentBush
        {
            get { return deviceCurrentBush; }
            set { SetProperty(ref deviceCurrentBush, value); }
        }

        ObservableCollection<ChannelCurrentSettingViewModel> channelSettingVMCol;
        public ObservableCollection<ChannelCurrentSettingViewModel> ChannelCurrentSettingVMCol
        {
            get
            {
                if (channelSettingVMCol == null)
                {
                    channelSettingVMCol = new ObservableCollection<ChannelCurrentSettingViewModel>();
                }
                return channelSettingVMCol;
            }
        }

        System.Windows.Input.ICommand setMaxChnSumCurrentWidthCommand;
        public System.Windows.Input.ICommand SetMaxChnSumCurrentWidthCommand
        {
            get
            {
                if (setMaxChnSumCurrentWidthCommand == null)
                {
                    // The command can run only when its parameter is already a double; other
                    // types, including strings, are refused by the can-execute check.
                    setMaxChnSumCurrentWidthCommand = new Privalix.TcDriveUICommon.ViewModels.RelayCommand(
                        async p =>
                        {
                            await SetMaxChnSumCurrentWidth((double)p);
                        },
                    p => p is double);
                }
                return setMaxChnSumCurrentWidthCommand;
            }
        }
        private async Task SetMaxChnSumCurrentWidth(double newWidth)
        {
            // Ignores widths that are zero, negative or not above Double.Epsilon, and values equal
            // to the current width, so nothing is refreshed without need.
            if (newWidth <= Double.Epsilon || this.maxChnSumCurrentWidth == newWidth)
                return;

            MaxChnSumCurrentWidth = newWidth;

            // A refresh is needed because every bar width is derived from MaxChnSumCurrentWidth.
            await RefreshView();
        }


        string configuredSumCurrentText;
        public string ConfiguredSumCurrentText
        {
            get { return configuredSumCurrentText; }
            set { SetProperty(ref configuredSumCurrentText, value); }
        }

        double configuredSumCurrent;
        public double ConfiguredSumCurrent
        {
            get { return configuredSumCurrent; }
            set
            {
                if (SetProperty(ref configuredSumCurrent, value))
                {
                    // The text is updated only when SetProperty reports a changed value, so it
                    // follows the number.
                    ConfiguredSumCurrentText = value.ToString(culture) + "A";
                }
            }
        }

        string sumCurrentLimitText;
        public string SumCurrentLimitText
        {
            get { return sumCurrentLimitText; }
            set { SetProperty(ref sumCurrentLimitText, value); }
        }

        double sumCurrentLimit;
        public double SumCurrentLimit
        {
            get { return sumCurrentLimit; }
            set
            {
                if (SetProperty(ref sumCurrentLimit, value))
                {
                    SumCurrentLimitText = value.ToString(culture) + "A";
                }
            }
        }

        /// <summary>
        /// Refreshes the VM
        /// </summary>
        /// <returns>True on success.</returns>
        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            try
            {
                // Calls the base with its default refresh mode rather than eRequestMode. Any
                // exception in the body is swallowed and the method returns false.
                if (!await base.RefreshView())
                {
                    return false;
                }

                Privalix.TcDriveCommon.Unit.MDDouble maxDeviceCurrent = TcLogic.GetDatabaseDeviceCurrent(DrvData, SettingType, mainSupplyType, umains);
                double val = maxDeviceCurrent != null ? maxDeviceCurrent.ValueInSI : 0;

                double sumValLimit = val;

                MaxDeviceCurrent = val;
                    
                SumCurrentLimit = sumValLimit;
                // The device bar gets the width of MaxDeviceCurrent on the scale where
                // MaxChnSumCurrentWidth stands for SumCurrentLimit.
                MaxDeviceCurrentWidth = MaxChnSumCurrentWidth / SumCurrentLimit * MaxDeviceCurrent;

                // Only the first block of each channel is read for motor data and configurable
                // limits.
                int nBlock = 0;
                List<ParaData> _parameters = this.TcLogic.GetOfflineParameterlist();

                double dValSumCurrent = 0;
                foreach (var chnSetting in ChannelCurrentSettingVMCol)
                {
                    // The channel current is shown only when the first block has a synchronous,
                    // asynchronous or rotary stepper motor from the database.
                    chnSetting.IsChnCurrentVisible = chnSetting.DrvChannel.Block?[nBlock].Motor?.SynchronAcMotorDatabase != null
                        || chnSetting.DrvChannel.Block?[nBlock].Motor?.AsynchronAcMotorDatabase != null
                        || chnSetting.DrvChannel.Block?[nBlock].Motor?.RotaryStepperMotorDatabase != null;

                    //Channel current limit
                    Privalix.TcDriveCommon.Unit.MDDouble maxChannelCurrent = TcLogic.GetDatabaseChannelCurrent(DrvData, chnSetting.DrvChannel.ChnId, SettingType, mainSupplyType, umains);
                    chnSetting.ChnCurrentLimit = maxChannelCurrent != null ? maxChannelCurrent.ValueInSI : 0;
                    // Editors are refreshed after ChnCurrentLimit is set, so they see the new
                    // channel limit.
                    await chnSetting.RefreshEditors();

                    Privalix.TcDriveCommon.Unit.MDDouble reConfiguredChnCurrent = TcLogic.GetConfiguredPeakOrRatedChannelCurrent(chnSetting.DrvChannel, _parameters, SettingType);
                    // When no configured current is found, the channel keeps its previous
                    // configured value and width and adds nothing to the sum.
                    if (reConfiguredChnCurrent != null)
                    {
                        chnSetting.ConfiguredChnCurrent = reConfiguredChnCurrent.ValueInSI;

                        // configured current in
                        chnSetting.ChnCurrentWidth = new System.Windows.GridLength(reConfiguredChnCurrent.ValueInSI / SumCurrentLimit * MaxChnSumCurrentWidth);

                        dValSumCurrent += reConfiguredChnCurrent.ValueInSI;
                    }

                    double? reMaxCurrent = TcLogic.GetMaxConfigurableCurrent(chnSetting.DrvChannel, nBlock, SettingType, mainSupplyType, umains);
                    // With no configurable maximum, both the limit and its bar width become 0.
                    chnSetting.ChnConfigurableCurrentLimit = reMaxCurrent != null ? (double)reMaxCurrent : 0;
                    chnSetting.MaxChnCurrentWidth = reMaxCurrent != null ? (double)reMaxCurrent / SumCurrentLimit * MaxChnSumCurrentWidth : 0;


                    var synchronMotor = chnSetting.DrvChannel.Block?[nBlock].Motor?.SynchronAcMotorDatabase;
                    var asynchronMotor = chnSetting.DrvChannel.Block?[nBlock].Motor?.AsynchronAcMotorDatabase;
                    var rotaryStepperMotor = chnSetting.DrvChannel.Block?[nBlock].Motor?.RotaryStepperMotorDatabase;

                    if (synchronMotor != null)
                    {
                        // Synchronous motors use the continuous stall current for rated settings
                        // and the peak current for peak settings.
                        chnSetting.ChnMotorCurrent = SettingType == CurrentSettingType.In ? synchronMotor.ContinousStallCurrent.ValueInSI
                            : SettingType == CurrentSettingType.Ipeak ? synchronMotor.PeakCurrent.ValueInSI : 0;

                        // Torque or force is the configured current times the motor constant, for
                        // example 4 A × 1.5 Nm/A = 6.00 Nm. With no configured current it becomes
                        // 0.
                        chnSetting.ConfiguredChnMotorMorF
                            = (reConfiguredChnCurrent != null ? reConfiguredChnCurrent.ValueInSI : 0) * synchronMotor.TorqueForceConstant.ValueInSI;

                        // The suffix follows the constant's unit: Nm for a torque constant and N
                        // for a force constant. For any other unit the text keeps its previous
                        // value.
                        if (synchronMotor.TorqueForceConstant.Unit is Privalix.TcDriveCommon.Unit.TorqueConstantUnit)
                        {
                            chnSetting.ConfiguredChnMotorMorFText = chnSetting.ConfiguredChnMotorMorF.ToString("F2", culture) + "Nm";
                        }
                        else if (synchronMotor.TorqueForceConstant.Unit is Privalix.TcDriveCommon.Unit.ForceConstantUnit)
                        {
                            chnSetting.ConfiguredChnMotorMorFText = chnSetting.ConfiguredChnMotorMorF.ToString("F2", culture) + "N";
                        }
                    }
                    else if (asynchronMotor != null)
                    {
                        // For peak settings, asynchronous motors scale the nominal current by
                        // IpeakToIn, for example 8 A × 3 = 24 A.
                        chnSetting.ChnMotorCurrent = SettingType == CurrentSettingType.In ? asynchronMotor.NominalCurrent.ValueInSI
                            : SettingType == CurrentSettingType.Ipeak ? asynchronMotor.NominalCurrent.ValueInSI * asynchronMotor.IpeakToIn : 0;

                        // For asynchronous motors the nominal torque is shown as it is, without
                        // using the configured current.
                        chnSetting.ConfiguredChnMotorMorF = asynchronMotor.NominalTorque.ValueInSI;
                        chnSetting.ConfiguredChnMotorMorFText = chnSetting.ConfiguredChnMotorMorF.ToString("F2", culture) + "Nm";
                    }
                    else if (rotaryStepperMotor != null)
                    {
                        // Stepper motors use the nominal current for both rated and peak settings.
                        chnSetting.ChnMotorCurrent = SettingType == CurrentSettingType.In ? rotaryStepperMotor.NominalCurrent.ValueInSI
                            : SettingType == CurrentSettingType.Ipeak ? rotaryStepperMotor.NominalCurrent.ValueInSI * 1 : 0;

                        // Torque scales the standstill torque by configured over nominal current,
                        // for example 2 A × 1.2 Nm / 3 A = 0.80 Nm.
                        chnSetting.ConfiguredChnMotorMorF
                            = (reConfiguredChnCurrent != null ? reConfiguredChnCurrent.ValueInSI : 0) * rotaryStepperMotor.StandstillTorque.ValueInSI / rotaryStepperMotor.NominalCurrent.ValueInSI;
                        chnSetting.ConfiguredChnMotorMorFText = chnSetting.ConfiguredChnMotorMorF.ToString("F2", culture) + "Nm";
                    }
                }

                ConfiguredSumCurrent = dValSumCurrent;
                // The comparison is strict, so a sum exactly equal to the device current still
                // counts as allowed and shows green.
                DeviceCurrentBush = ConfiguredSumCurrent > MaxDeviceCurrent ? System.Windows.Media.Brushes.Red : System.Windows.Media.Brushes.Green;
                // PageInfo holds the warning only while the sum is above the device current;
                // otherwise it is cleared to an empty string.
                PageInfo = ConfiguredSumCurrent > MaxDeviceCurrent ?
                    String.Format(Culture.Strings.The_configured_sum_current_0A_,
                    ConfiguredSumCurrent, MaxDeviceCurrent) + "\r\n"
                    + Culture.Strings.Please_reduce_one_of_the_chann : String.Empty;

                return await Task.FromResult(true);
            }
            catch
            { }
            return await Task.FromResult(false);
        }
    }
}
