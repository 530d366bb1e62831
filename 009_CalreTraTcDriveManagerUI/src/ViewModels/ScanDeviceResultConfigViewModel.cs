/*
 * Builds and runs a dialog that turns a scanned drive project into a tree of simple setting rows,
 * lets the user adjust them, and then writes the choices back into the drive model. Init walks the
 * project's drive references recursively and creates one view model per power supply, regenerator,
 * coupling zone, DC-link-configured axis module and inverter channel. While it walks, it also
 * records which hardware families were seen and whether any channel can scan a motor or configure
 * NC. Continue, or OK when no channel is scannable, runs UpdateModel. UpdateModel walks the same
 * tree again, applies power-supply and DC-link settings, scans motors per channel, and reports
 * progress. OK then checks the motor-cable-length entries before letting the base dialog close.
 */
using Privalix.TcDriveCommon.Systems;
using Privalix.TcDriveCommon.Unit;
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;
using CalreTra.TcDriveManagerUI.Helper;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// Dialog view model whose state is filled by Init and the recursive InitResetSimplySettingVMS
    /// overloads. It must be initialised before any command or button handler runs, because those
    /// all read driveLogic and the SimplySettingVMs tree.
    /// </summary>
    public class ScanDeviceResultConfigViewModel : DMDialogVMBase
    {
        /// <summary>
        /// Sticky flags that are set while the tree is built once any drive's ProductRevision
        /// matches the matching DriveLogic pattern. They are never cleared, and OnOkButton reads
        /// them to decide whether to show the migration notice.
        /// </summary>
        private bool hasAnyEL72xx = false;
        private bool hasAnyAX5000 = false;
        /// <summary>
        /// Assigned only in Init. Nearly every other method dereferences it, so Init has to run
        /// first.
        /// </summary>
        private DriveLogic driveLogic;

        public ScanDeviceResultConfigViewModel() 
        {
        }

        /// <summary>
        /// Glyphs written into each row's StatusText by the UpdateXxxModel methods: Succeeded when
        /// a write or scan works and Failed when it does not. NotReady and Disabled are not
        /// referenced in this class.
        /// </summary>
        internal static readonly string Status_Succeeded = "✔";
        internal static readonly string Status_Failed = "✘";
        internal static readonly string Status_NotReady = "?";
        internal static readonly string Status_Disabled = "⛔";
        private ObservableCollection<ScanDeviceSimplySettingBaseViewModel> simplySettingVMs;
        /// <summary>
        /// Builds the settings tree for the whole project when targetDrvRef is null, or for that
        /// single drive reference otherwise. In the single-drive case the existing items are not
        /// cleared, so new rows are appended after whatever is already there.
        /// </summary>
        public async Task Init(DriveLogic driveLogic, DriveRefType targetDrvRef)
        {
            // All three buttons stay hidden while the tree is built, so the user cannot act on a
            // half-filled list.
            IsCancelButtonVisible = IsContinueButtonVisible = IsOkButtonVisible = false;

            try
            {
                this.driveLogic = driveLogic;

                // The parameterless overload clears SimplySettingVMs and rebuilds it from
                // driveLogic.DMProj.DriveRefs.
                if (targetDrvRef == null)
                {
                    await InitResetSimplySettingVMS();
                }
                else
                {
                    await InitResetSimplySettingVMS(targetDrvRef, SimplySettingVMs);
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                // These assignments run even if building the tree throws. When some channel can
                // scan a motor, the dialog offers Continue and the options menu, and OK stays
                // hidden until UpdateModel swaps the buttons. Otherwise OK is shown and enabled at
                // once, and OnOkButton then runs UpdateModel itself.
                IsOptionsEnabled = IsContinueButtonVisible = CanScanAnyInverterChannel;
                IsOkButtonEnabled = IsOkButtonVisible = !IsContinueButtonVisible;
                IsCancelButtonVisible = true;
            }
        }

        /// <summary>
        /// Rebuilds from scratch. A null driveLogic or project leaves the list empty rather than
        /// throwing.
        /// </summary>
        private async Task InitResetSimplySettingVMS()
        {
            SimplySettingVMs.Clear();

            if (driveLogic?.DMProj != null)
            {
                await InitResetSimplySettingVMS(driveLogic.DMProj.DriveRefs, SimplySettingVMs);
            }
        }

        /// <summary>
        /// Created lazily, so callers never see null. It is the root of the tree: each row's Items
        /// holds its children.
        /// </summary>
        public ObservableCollection<ScanDeviceSimplySettingBaseViewModel> SimplySettingVMs
        {
            get
            {
                if (simplySettingVMs == null)
                {
                    simplySettingVMs = new ObservableCollection<ScanDeviceSimplySettingBaseViewModel>();
                }

                return simplySettingVMs;
            }
        }

        private bool canScanAnyInverterChn = false;
        /// <summary>
        /// Becomes true once any channel row added by AddNewInvertChannelSimpleSetingVM reports
        /// CanScanMotor. This class never sets it back to false, and it chooses between the
        /// Continue flow and the OK-only flow.
        /// </summary>
        public bool CanScanAnyInverterChannel 
        { 
            get
            {
                return canScanAnyInverterChn;
            }
            set
            {
                SetProperty(ref canScanAnyInverterChn, value);
            } 
        }

        private bool canConfigAnyNC = false;
        /// <summary>
        /// True when at least one channel row can configure NC. The build step and
        /// ShowOptionsCommand can only turn it on, CheckAllScanMotor(false) and ShowOptionsCommand
        /// can turn it off, and CheckAllScanMotor(true) recomputes it.
        /// </summary>
        public bool CanConfigAnyNC
        {
            get
            {
                return canConfigAnyNC;
            }
            set
            {
                SetProperty(ref canConfigAnyNC, value);
            }
        }

        /// <summary>
        /// Applies the single-drive overload to each reference in order, appending to settingVMs. A
        /// null list adds nothing.
        /// </summary>
        private async Task InitResetSimplySettingVMS(List<DriveRefType> drvDefs, ObservableCollection<ScanDeviceSimplySettingBaseViewModel> settingVMs)
        {
            if (drvDefs != null)
            {
                foreach (DriveRefType drvRef in drvDefs)
                {
                    await InitResetSimplySettingVMS(drvRef, settingVMs);
                }
            }
        }

        /// <summary>
        /// Turns one drive reference into rows, checking its kind in this order: power supply,
        /// coupling module, regenerator, axis module. The first match wins, so a power supply that
        /// is also an axis module is handled by the power-supply branch, which adds its channels as
        /// children. References with null Data, or that match none of the kinds, add nothing.
        /// </summary>
        private async Task InitResetSimplySettingVMS(DriveRefType drvRef, ObservableCollection<ScanDeviceSimplySettingBaseViewModel> settingVMs)
        {

            if (drvRef?.Data != null)
            {
                // Once a flag is true the regex is skipped for every later drive.
                if (!hasAnyAX5000)
                {
                    hasAnyAX5000 = Regex.IsMatch(drvRef.Data.ProductRevision, DriveLogic.AX5xxx);
                }

                if (!hasAnyEL72xx)
                {
                    hasAnyEL72xx = Regex.IsMatch(drvRef.Data.ProductRevision, DriveLogic.ELJP72xx);
                }

                // A parameterizable power supply gets an editable row. A non-parameterizable one
                // gets only a name-only grouping row, so its children still appear in the tree.
                if (drvRef.Data.IsPowerSupply)
                {
                    if (drvRef.Data.IsParameterizable)
                    {
                        // If there is no TwinCAT logic, no infeed, or no database model, the
                        // supply and its whole subtree are left out of the tree.
                        var tcLogic = driveLogic.GetTwinCATLogic(drvRef.Data);
                        
                        var infeed = drvRef.Data.Infeed;
                        
                        if (infeed != null && tcLogic != null)
                        {
                            var drvPowerSupplyMain = infeed.PowerSupplyMains;
                            
                            if (drvPowerSupplyMain?.DatabaseModel != null)
                            {
                                // Loads default parameter values into the mains model before the
                                // row reads it, so the row starts from defaults.
                                await tcLogic.UpdateModelWithPara(drvRef.Data, drvPowerSupplyMain, WhichValue.DefaultValue);
                                
                                // For AX5xxx drives with a known voltage but no supply type, the
                                // type is inferred from the voltage. For example, 48 V gives
                                // PHASE_1_AC and 400 V gives PHASE_3_AC, while 230 V falls between
                                // the two limits and leaves the type at NONE.
                                if(Regex.IsMatch(drvRef.Data.ProductRevision, DriveLogic.AX5xxx) && drvPowerSupplyMain.MainVoltage > Double.Epsilon && drvPowerSupplyMain.PowerSupplyType == MainSupplyType.NONE)
                                {
                                    if (drvPowerSupplyMain.MainVoltage <= 48)
                                        drvPowerSupplyMain.PowerSupplyType = MainSupplyType.PHASE_1_AC;
                                    else if (drvPowerSupplyMain.MainVoltage >= 400)
                                        drvPowerSupplyMain.PowerSupplyType = MainSupplyType.PHASE_3_AC;
                                }

                                PowerSupplySimplySettingViewModel powSupplySetting = new PowerSupplySimplySettingViewModel();

                                await powSupplySetting.Init(tcLogic, drvRef.Data);

                                // Lets later voltage or supply-type edits refresh the motor-cable
                                // rows below and run the AMP compatibility check. Only
                                // power-supply rows are subscribed.
                                powSupplySetting.PropertyChanged += PowerSupplySetting_PropertyChanged;

                                settingVMs.Add(powSupplySetting);

                                // A combined supply-and-axis device lists its own channels
                                // directly under its supply row, before the rows for its child
                                // references.
                                if (drvRef.Data.IsAxisModule)
                                {
                                    var dminverter = drvRef.Data.Inverter;
                                    
                                    if (dminverter != null)
                                    {
                                        await AddNewInvertChannelSimpleSetingVM(dminverter, powSupplySetting.Items);
                                    }
                                }

                                // Children are recursed into the supply row's Items, so the tree
                                // mirrors the drive hierarchy.
                                if (drvRef?.Items?.Count > 0)
                                {
                                    await InitResetSimplySettingVMS(drvRef.Items, powSupplySetting.Items);
                                }
                            } 
                        }
                    }
                    else
                    {
                        // Used for a power supply that cannot be parameterised. The plain row
                        // carries only a name, and UpdateModel treats it as a container whose
                        // children are processed through SortInvertChnAndUpdateModel.
                        ScanDeviceSimplySettingBaseViewModel subPowDeviceSetting = new ScanDeviceSimplySettingBaseViewModel
                        {
                            Name = drvRef.Data.Name
                        };

                        settingVMs.Add(subPowDeviceSetting);
                        
                        if (drvRef.Data.IsAxisModule)
                        {
                            var dminverter = drvRef.Data.Inverter;
                            if (dminverter != null)
                            {
                                await AddNewInvertChannelSimpleSetingVM(dminverter, subPowDeviceSetting.Items);
                            }
                        }
                        if (drvRef.Items != null && drvRef.Items.Count > 0)
                        {
                            await InitResetSimplySettingVMS(drvRef.Items, subPowDeviceSetting.Items);
                        }
                    }
                }
                else if (drvRef.Data.IsCouplingModule)
                {
                    // A coupling module never gets settings of its own. It only groups its child
                    // references under a named row.
                    ScanDeviceSimplySettingBaseViewModel subDDCZone = new ScanDeviceSimplySettingBaseViewModel
                    {
                        Name = drvRef.Data.Name
                    };

                    settingVMs.Add(subDDCZone);

                    if (drvRef.Items != null && drvRef.Items.Count > 0)
                    {
                        await InitResetSimplySettingVMS(drvRef.Items, subDDCZone.Items);
                    }
                }
                else if (drvRef.Data.IsRegenerator)
                {
                    // Same pattern as the power supply: an editable row if the device is
                    // parameterizable, otherwise a named grouping row. Regenerator rows are not
                    // subscribed to PropertyChanged, and their own axis channels are not added
                    // here.
                    if (drvRef.Data.IsParameterizable)
                    {
                        var tcLogic = driveLogic.GetTwinCATLogic(drvRef.Data);
                        
                        var reg = drvRef.Data.Regenerator;
                        
                        if (reg != null && tcLogic != null)
                        {
                            var drvRegenMains = reg.RegenTypePowerSupplyMains;
                            
                            if (drvRegenMains?.DatabaseModel != null)
                            {
                                await tcLogic.UpdateModelWithPara(drvRef.Data, drvRegenMains, WhichValue.DefaultValue);

                                // UpdateModel has no branch for this type, so only the row's
                                // children are applied, through SortInvertChnAndUpdateModel.
                                RegeneratorSimplySettingViewModel regenSetting = new RegeneratorSimplySettingViewModel();

                                await regenSetting.Init(tcLogic, drvRef.Data);

                                settingVMs.Add(regenSetting);

                                if (drvRef.Items != null && drvRef.Items.Count > 0)
                                {
                                    await InitResetSimplySettingVMS(drvRef.Items, regenSetting.Items);
                                }
                            } 
                        }
                    }
                    else
                    {
                        ScanDeviceSimplySettingBaseViewModel subRegDevice = new ScanDeviceSimplySettingBaseViewModel
                        {
                            Name = drvRef.Data.Name
                        };

                        settingVMs.Add(subRegDevice);

                        if (drvRef.Items != null && drvRef.Items.Count > 0)
                        {
                            await InitResetSimplySettingVMS(drvRef.Items, subRegDevice.Items);
                        }
                    }
                }
                else if(drvRef.Data.IsAxisModule)
                {

                    // Axis modules that need a DC-link voltage get a DC-link row with their
                    // channels nested beneath it. Other axis modules add their channel rows
                    // straight into the current collection, with no row of their own.
                    if (drvRef.Data.NeedDCLinkSettings)
                    {
                        var tcLogic = driveLogic.GetTwinCATLogic(drvRef.Data);

                        var dminverter = drvRef.Data.Inverter;

                        if (dminverter != null && tcLogic != null)
                        {
                            await tcLogic.UpdateModelWithPara(drvRef.Data, dminverter.Device, WhichValue.DefaultValue);

                            InvertDClinkSimplySettingViewModel dminverterdcSetting = new InvertDClinkSimplySettingViewModel();

                            await dminverterdcSetting.Init(tcLogic, drvRef.Data);

                            settingVMs.Add(dminverterdcSetting);

                            await AddNewInvertChannelSimpleSetingVM(dminverter, dminverterdcSetting.Items);
                        }
                    }
                    else
                    {
                        // No database-model check is made on this path, unlike the DC-link path.
                        // Only the TwinCAT system state is refreshed before the channels are
                        // added.
                        TwinCATLogic tcLogic = driveLogic.GetTwinCATLogic(drvRef.Data);

                        var dminverter = drvRef.Data.Inverter;

                        if (dminverter != null && tcLogic != null)
                        {
                            await tcLogic.UpdateTcSysState(dminverter);

                            await AddNewInvertChannelSimpleSetingVM(dminverter, settingVMs);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds one row per channel of the inverter, in channel order. It also raises
        /// CanScanAnyInverterChannel and CanConfigAnyNC as soon as any channel allows scanning or
        /// NC configuration.
        /// </summary>
        private async Task AddNewInvertChannelSimpleSetingVM(DMInverterType dminverter, ObservableCollection<ScanDeviceSimplySettingBaseViewModel> settingVMs)
        {
            foreach (var dmchn in dminverter.Channels)
            {
                InverterChannelSimplySettingViewModel dmchnSimpleSettingVM = new InverterChannelSimplySettingViewModel();
                
                await dmchnSimpleSettingVM.Init(dmchn, DriveLogic.DefaultLoadMoveStyle);

                var tcLogic = driveLogic.GetTwinCATLogic(dmchn);

                // Must be set before UpdataMotorCableUI, which does nothing for channels without
                // voltage compensation.
                dmchnSimpleSettingVM.IsVoltageCompensationAvailible = tcLogic.IsVoltageCompensationAvailible(dmchn);

                // The cable-length lookup searches only the top-level rows for this channel's
                // power supply. The supply row therefore has to be added before its channels,
                // which the build order guarantees, and only a top-level supply is found.
                UpdataMotorCableUI(dmchnSimpleSettingVM);

                settingVMs.Add(dmchnSimpleSettingVM);

                // The check keeps the flag sticky: once one channel is scannable, later channels
                // that are not scannable cannot clear it.
                if(!CanScanAnyInverterChannel)
                {
                    CanScanAnyInverterChannel = dmchnSimpleSettingVM.CanScanMotor;
                }

                if(!CanConfigAnyNC)
                {
                    CanConfigAnyNC = dmchnSimpleSettingVM.CanConfigNC;
                }
            }
        }

        /// <summary>
        /// Reacts to edits on a power-supply row. A voltage change recalculates the motor-cable
        /// requirement for every channel below it, and a supply-type change asks driveLogic whether
        /// the AMP follower hardware still fits.
        /// </summary>
        private void PowerSupplySetting_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(sender is PowerSupplySimplySettingViewModel)
            {
                var powerSupplySettingVM = sender as PowerSupplySimplySettingViewModel;
                // Property names are compared as literal strings, so renaming those properties on
                // the row type would silently stop these updates.
                if (e.PropertyName == "InputMainVoltage" || e.PropertyName == "SelectedMainVoltage")
                {
                    UpdateAllMotorCableUI(powerSupplySettingVM.Items);
                }
                else if(e.PropertyName == "SelectedPowerSupplyType")
                {
                    // A null result, or a valid one, shows nothing. Only an invalid result pops a
                    // modal error owned by the main window, titled with the drive's name.
                    var infeed = driveLogic.CheckAMPPowerSupplyFollowerHardwareCompatible(powerSupplySettingVM.DMDrive);
                    if(infeed != null && !infeed.IsValid)
                    {
                        MessageBox.Show(Application.Current.MainWindow, infeed.ErrMessage, powerSupplySettingVM.DMDrive.Name, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Opens the options popup after recomputing CanConfigAnyNC from the current rows.
        /// </summary>
        public ICommand ShowOptionsCommand
        {
            get
            {
                if (showOptionsCommand == null)
                {
                    showOptionsCommand = new RelayCommand(p =>
                    {
                        // This walk can only turn CanConfigAnyNC on. The next check forces it off
                        // when nothing can be scanned, because NC configuration only happens as
                        // part of a motor scan.
                        RefreshConfigNcOptionsVisible(SimplySettingVMs);

                        if(!CanScanAnyInverterChannel) 
                        {
                            CanConfigAnyNC = false;
                        }

                        IsOptionsOpen = true;

                        // IsOptionsOpen is a plain auto-property with no change notification, so
                        // the binding has to be told explicitly.
                        OnPropertyChanged(nameof(IsOptionsOpen));
                    });
                }

                return showOptionsCommand;
            }
        }

        /// <summary>
        /// Depth-first walk that sets CanConfigAnyNC to true once any channel row reports
        /// CanConfigNC. Later rows are still visited, but the flag is not changed again.
        /// </summary>
        private void RefreshConfigNcOptionsVisible(ObservableCollection<ScanDeviceSimplySettingBaseViewModel> settingVMs)
        {
            if (settingVMs != null && settingVMs.Count > 0)
            {
                foreach (ScanDeviceSimplySettingBaseViewModel baseSetting in settingVMs)
                {
                    if (baseSetting is InverterChannelSimplySettingViewModel)
                    {
                        InverterChannelSimplySettingViewModel invertChnSettingVM = (InverterChannelSimplySettingViewModel)baseSetting;

                        if(!CanConfigAnyNC)
                        {
                            CanConfigAnyNC = invertChnSettingVM.CanConfigNC;
                        }
                    }

                    RefreshConfigNcOptionsVisible(baseSetting.Items);
                }
            }
        }

        private ICommand showOptionsCommand;
        private bool isOptionsEnabled = false;
        public bool IsOptionsEnabled
        {
            get
            {
                return isOptionsEnabled;
            }
            set
            {
                SetProperty(ref isOptionsEnabled, value);
            } 
        }

        /// <summary>
        /// Bound to the options popup. Whoever sets it must call OnPropertyChanged, as the commands
        /// here do.
        /// </summary>
        public bool IsOptionsOpen { get; set; }

        public ICommand CheckAllScanMotorCommand
        {
            get
            {
                if (checkAllScanMotorCommand == null)
                {
                    checkAllScanMotorCommand = new RelayCommand(p =>
                    {
                        CheckAllScanMotor(true);
                    });
                }

                return checkAllScanMotorCommand;
            }
        }

        public ICommand UnCheckAllScanMotorCommand
        {
            get
            {
                if (unCheckAllScanMotorCommand == null)
                {
                    unCheckAllScanMotorCommand = new RelayCommand(p =>
                    {
                        CheckAllScanMotor(false);
                    });
                }

                return unCheckAllScanMotorCommand;
            }
        }

        private ICommand checkAllScanMotorCommand;
        private ICommand unCheckAllScanMotorCommand;

        /// <summary>
        /// Accepts a bool or a string that bool.Parse understands. For example, "True" checks all
        /// and "false" unchecks all. Null does nothing and leaves the popup open. Any exception,
        /// such as an unparseable string, is swallowed, and then the popup is also left open.
        /// </summary>
        private void CheckAllScanMotor(object obj)
        {
            try
            {
                if (obj == null)
                {
                    return;
                }

                // Stays null for any other argument type, so no rows change but the popup still
                // closes.
                bool? isCheckAll = null;

                if (obj is string)
                {
                    isCheckAll = bool.Parse((string)obj);
                }
                else if (obj is bool)
                {
                    isCheckAll = (bool)obj;
                }

                if(isCheckAll != null)
                {
                    CheckAllScanMotor(SimplySettingVMs, isCheckAll);
                }

                // Closing is signalled by hand, for the same reason as in ShowOptionsCommand.
                IsOptionsOpen = false;
                OnPropertyChanged(nameof(IsOptionsOpen));
            }
            catch(Exception) 
            { 
            }
        }

        /// <summary>
        /// Sets ShouldScanMotor on every channel row at every depth. A row ends up true only when
        /// checking all and the row can scan, so rows that cannot scan are always cleared.
        /// </summary>
        private void CheckAllScanMotor(ObservableCollection<ScanDeviceSimplySettingBaseViewModel> settingVMs, bool? isCheckAll)
        {
            if (settingVMs != null && settingVMs.Count > 0)
            {
                foreach (ScanDeviceSimplySettingBaseViewModel baseSetting in settingVMs)
                {
                    if (baseSetting is InverterChannelSimplySettingViewModel)
                    {
                        InverterChannelSimplySettingViewModel invertChnSettingVM = (InverterChannelSimplySettingViewModel)baseSetting;

                        // For a null or false isCheckAll, this expression is false for every
                        // channel.
                        invertChnSettingVM.ShouldScanMotor = (isCheckAll.HasValue && isCheckAll.Value && invertChnSettingVM.CanScanMotor);

                        // Checking all rescans every channel, so NC becomes available as soon as
                        // any channel can configure it. Unchecking means no channel will be
                        // scanned, and NC configuration depends on scanning, so it is turned off.
                        if (isCheckAll.HasValue && isCheckAll.Value)
                        {
                            if (!CanConfigAnyNC)
                            {
                                CanConfigAnyNC = invertChnSettingVM.CanConfigNC;
                            }
                        }
                        else
                        {
                            if(CanConfigAnyNC)
                            {
                                CanConfigAnyNC = false;
                            }
                        }
                    }

                    // Recursion is done for channel rows too. It is harmless for channel rows that
                    // have no Items.
                    CheckAllScanMotor(baseSetting.Items, isCheckAll);
                }
            }
        }


        public ICommand CheckAllConfigNCCommand
        {
            get
            {
                if (checkAllConfigNCCommand == null)
                {
                    checkAllConfigNCCommand = new RelayCommand(p =>
                    {
                        CheckAllConfigNC(true);
                    });
                }

                return checkAllConfigNCCommand;
            }
        }

        public ICommand UnCheckAllConfigNCCommand
        {
            get
            {
                if (unCheckAllConfigNCCommand == null)
                {
                    unCheckAllConfigNCCommand = new RelayCommand(p =>
                    {
                        CheckAllConfigNC(false);
                    });
                }

                return unCheckAllConfigNCCommand;
            }
        }

        private ICommand checkAllConfigNCCommand;
        private ICommand unCheckAllConfigNCCommand;

        /// <summary>
        /// Sets WantConfigNc on every NC-capable channel and then closes the popup. Exceptions are
        /// swallowed, and in that case the popup stays open.
        /// </summary>
        private void CheckAllConfigNC(bool isCheckAll)
        {
            try
            {
                CheckAllConfigNC(SimplySettingVMs, isCheckAll);

                IsOptionsOpen = false;
                OnPropertyChanged(nameof(IsOptionsOpen));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Rows whose CanConfigNC is false keep their current WantConfigNc, whether checking or
        /// unchecking.
        /// </summary>
        private void CheckAllConfigNC(ObservableCollection<ScanDeviceSimplySettingBaseViewModel> settingVMs, bool isCheckAll)
        {
            if (settingVMs != null && settingVMs.Count > 0)
            {
                foreach (ScanDeviceSimplySettingBaseViewModel baseSetting in settingVMs)
                {
                    if (baseSetting is InverterChannelSimplySettingViewModel)
                    {
                        InverterChannelSimplySettingViewModel invertChnSettingVM = (InverterChannelSimplySettingViewModel)baseSetting;

                        if (invertChnSettingVM.CanConfigNC)
                        {
                            invertChnSettingVM.WantConfigNc = isCheckAll;
                        }
                    }

                    CheckAllConfigNC(baseSetting.Items, isCheckAll);
                }
            }
        }
        

        private bool isProgressBarVisible = false;
        public bool IsProgressBarVisible
        {
            get
            {
                return isProgressBarVisible;
            }
            set
            {
                SetProperty(ref isProgressBarVisible, value);
            }
        }

        private int currentProgress = 0;
        /// <summary>
        /// Percentage from 0 to 100 for the progress bar. The UpdateXxxModel methods write it from
        /// the shared counters, and UpdateModel sets it to 100 at the end.
        /// </summary>
        public int CurrentProgress
        {
            get
            {
                return currentProgress;
            }
            set
            {
                SetProperty(ref currentProgress, value);
            }
        }

        private string currentProgressInfo = String.Empty;
        public string CurrentProgressInfo
        {
            get
            {
                return currentProgressInfo;
            }
            set
            {
                SetProperty(ref currentProgressInfo, value);
            }
        }

        /// <summary>
        /// Counters shared by every UpdateXxxModel call during one UpdateModel run. totalCount is
        /// the number of rows at all depths, and nCurrentProcessCount counts the rows that have
        /// reported progress so far.
        /// </summary>
        int totalCount = 0;
        int nCurrentProcessCount = 0;
        /// <summary>
        /// Continue is only offered when some channel is scannable. UpdateModel then hides Continue
        /// and shows OK, so the user confirms in a second step.
        /// </summary>
        internal override async Task OnContinueButton()
        {
            IsProgressBarVisible = true;

            await UpdateModel();
        }

        /// <summary>
        /// When no channel was scannable the Continue step never happened, so the model is written
        /// here before validation.
        /// </summary>
        internal override async Task OnOkButton()
        {
            if (!CanScanAnyInverterChannel)
            {
                await UpdateModel();
            }

            // Applies or resets voltage compensation for each channel's motor cable. The dialog
            // only closes when this returns null or a valid result.
            var errorMsg = UpdateAllMotorCableModel();
            // On an invalid result the method returns without calling base.OnOkButton, so the
            // dialog stays open and the user can fix the cable lengths shown with errors.
            if (errorMsg != null && !errorMsg.IsValid)
            {
                MessageBox.Show(errorMsg.ErrMessage, Strings.Drive_Manager_2, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                // The notice names the hardware families that were seen while the tree was built.
                if (hasAnyAX5000 || hasAnyEL72xx)
                {
                    StringBuilder stBuilder = new StringBuilder();
                    stBuilder.Append(Strings.The_configuration_migration_fr);
                    if (hasAnyAX5000)
                    {
                        stBuilder.Append("AX5xxx");
                        if (hasAnyEL72xx)
                        {
                            stBuilder.Append("and EL72xx");
                        }
                    }
                    else
                    {
                        stBuilder.Append("EL72xx");
                    }
                    stBuilder.Append(" is done!");
                    stBuilder.AppendLine();
                    stBuilder.AppendLine(Strings.Please_keep_using_Drive_Manage);
                    stBuilder.AppendLine(Strings.Otherwise_the_modification_whi);

                    MessageBox.Show(stBuilder.ToString(), Strings.Drive_Manager_2, MessageBoxButton.OK, MessageBoxImage.Information);
                }

                await base.OnOkButton();
            }
        }

        /// <summary>
        /// Runs UpdateMotorCableModel for each top-level power-supply row that has children, using
        /// that row's selected supply type and input voltage. It returns null when there are no
        /// rows or when no channel needed a cable length. Otherwise IsValid is true only when no
        /// error text was collected.
        /// </summary>
        private VerifyResult UpdateAllMotorCableModel()
        {
            // Only top-level power supplies are visited. Channels below a supply that sits inside
            // a coupling-zone row are not covered here.
            if (SimplySettingVMs?.Count > 0)
            {
                string strMsg = string.Empty;
                int nCount = 0;

                foreach (var baseSetting in SimplySettingVMs)
                {
                    if (baseSetting is PowerSupplySimplySettingViewModel)
                    {
                        var powerSupplyVM = baseSetting as PowerSupplySimplySettingViewModel;

                        if (powerSupplyVM != null && powerSupplyVM.Items.Count > 0)
                        {
                            MainSupplyType mainSupply = powerSupplyVM.SelectedPowerSupplyType;

                            MDDouble umains = new MDDouble(powerSupplyVM.InputMainVoltage, new VoltageUnit(VoltageUnit.VoltageUnitEnum.volt));

                            UpdateMotorCableModel(powerSupplyVM.Items, mainSupply, umains, ref strMsg, ref nCount);
                        }
                    }
                }

                // nCount counts the channels that required a cable length. With zero, the result
                // is null, which OnOkButton treats as success.
                if (nCount > 0)
                {
                    return new VerifyResult { IsValid = string.IsNullOrEmpty(strMsg), ErrMessage = strMsg };
                }
            }
            
            return null;
        }

        /// <summary>
        /// Depth-first walk over the rows under a power supply. Channel rows are handled and not
        /// descended into, and every other row is recursed. msg collects one line per out-of-range
        /// channel, and nCount counts every channel that needed a length.
        /// </summary>
        private void UpdateMotorCableModel(ObservableCollection<ScanDeviceSimplySettingBaseViewModel> items, MainSupplyType mainSupply, MDDouble umains, ref string msg, ref int nCount)
        {
            if (items?.Count > 0)
            {
                foreach (var baseSetting in items)
                {
                    if (baseSetting is InverterChannelSimplySettingViewModel)
                    {
                        var invertChannelSettingVM = baseSetting as InverterChannelSimplySettingViewModel;

                        if (invertChannelSettingVM.IsVoltageCompensationAvailible)
                        {
                            var dmInverterChn = invertChannelSettingVM.InverterChannel;
                            var dminverterChnBlk = dmInverterChn?.Block?.FirstOrDefault();

                            if (dmInverterChn != null && dminverterChnBlk != null)
                            {
                                var tcLogic = driveLogic.GetTwinCATLogic(invertChannelSettingVM.InverterChannel);
                                
                                if (tcLogic != null)
                                {
                                    // Channels that need a length are counted whether or not their
                                    // value is valid. Channels that do not need one have any
                                    // earlier compensation reset.
                                    if (invertChannelSettingVM.NeedToConfigMotorCableLength)
                                    {
                                        nCount++;
                                        // The valid range excludes zero and includes the maximum.
                                        // For example, 0 m or anything above
                                        // MaxMotorCableLength4Vcmpd_m goes to the error branch,
                                        // while exactly the maximum is accepted.
                                        if (invertChannelSettingVM.MotorCableLengthEditor.ValueInSI > double.Epsilon &&
                                            invertChannelSettingVM.MotorCableLengthEditor.ValueInSI <= DriveLogic.MaxMotorCableLength4Vcmpd_m)
                                        {
                                            tcLogic.SetVoltageCompensationForMotorCable(dmInverterChn, dminverterChnBlk, mainSupply, umains, invertChannelSettingVM.MotorCableLengthEditor.ValueInSI);
                                        }
                                        else
                                        {
                                            var motor = dminverterChnBlk?.Motor;
                                            // Error text is added only when the motor's order code
                                            // is known. A channel without one still increases
                                            // nCount but adds no text, so on its own it does not
                                            // make the result invalid.
                                            if (dmInverterChn != null && !string.IsNullOrEmpty(motor?.DatabaseType?.OrderCode))
                                            {
                                                string motorDesc = string.Format("{0} @{1} {2}: ", motor.DatabaseType.OrderCode, IDriveTreeHelper.GetRootDMDrive(dmInverterChn).Name, DriveLogic.GetInvChnText(dmInverterChn.ChnId));

                                                invertChannelSettingVM.MotorCableLengthEditor.ErrorInfo = string.Format(Strings.The_complete_length_from_motor, DriveLogic.MaxMotorCableLength4Vcmpd_m);

                                                msg += $"{motorDesc}{invertChannelSettingVM.MotorCableLengthEditor.ErrorInfo}\r\n";
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Clears compensation for channels whose requirement no
                                        // longer asks for a cable length, for example after the
                                        // supply voltage was changed.
                                        tcLogic.ResetVoltageCompensationForMotorCable(dmInverterChn, dminverterChnBlk);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Container rows such as DC-link or grouping rows pass the same supply
                        // type and voltage down to their children.
                        UpdateMotorCableModel(baseSetting.Items, mainSupply, umains, ref msg, ref nCount);
                    }
                }
            }
        }

        
        /// <summary>
        /// Recalculates the cable-length requirement for every channel row under items, at any
        /// depth, reaching channels below DC-link or grouping rows.
        /// </summary>
        private void UpdateAllMotorCableUI(ObservableCollection<ScanDeviceSimplySettingBaseViewModel> items)
        {
            if (items?.Count > 0)
            {
                foreach (var baseSetting in items)
                {
                    if (baseSetting is InverterChannelSimplySettingViewModel)
                    {
                        UpdataMotorCableUI(baseSetting as InverterChannelSimplySettingViewModel);
                    }
                    else
                    {
                        UpdateAllMotorCableUI(baseSetting.Items);
                    }
                }
            }
        }

        /// <summary>
        /// Finds the power-supply row that feeds this channel and uses its current type and voltage
        /// to decide whether a cable length must be entered. It also resets the editor to the
        /// motor's stored length. Nothing changes if compensation is unavailable or no matching
        /// top-level supply row exists.
        /// </summary>
        private void UpdataMotorCableUI(InverterChannelSimplySettingViewModel dmchnSimpleSettingVM)
        {
            if (dmchnSimpleSettingVM != null && dmchnSimpleSettingVM.IsVoltageCompensationAvailible)
            {
                var drvPowerSupply = driveLogic.GetPowerSupplyDrive(dmchnSimpleSettingVM.InverterChannel);

                if(drvPowerSupply != null)
                {
                    // Rows are matched by reference equality on DMDrive, so the supply row must
                    // wrap the same drive object that GetPowerSupplyDrive returns.
                    var powerSupplySetting = SimplySettingVMs?.FirstOrDefault(p => p is PowerSupplySimplySettingViewModel && (p as PowerSupplySimplySettingViewModel).DMDrive == drvPowerSupply) as PowerSupplySimplySettingViewModel;
                    if (powerSupplySetting != null)
                    {
                        MDDouble umains = new MDDouble(powerSupplySetting.InputMainVoltage, new VoltageUnit(VoltageUnit.VoltageUnitEnum.volt));

                        MainSupplyType mainSupply = powerSupplySetting.SelectedPowerSupplyType;

                        var motor = dmchnSimpleSettingVM.InverterChannel.Block?.FirstOrDefault()?.Motor;

                        // A missing motor or an unset stored length shows as 0, and OK treats 0 as
                        // out of range whenever a length is required.
                        double dDist = motor != null && motor.MotorCableLength.HasValue ? motor.MotorCableLength.Value : 0;

                        // The requirement is looked up against the root drive of the channel,
                        // using the selected mains settings. Only ShouldDo makes the length
                        // mandatory.
                        var enVcmpdReq = DriveLogic.GetVoltageCompensationForMotorCableRequirement(IDriveTreeHelper.GetRootDMDrive(dmchnSimpleSettingVM.InverterChannel), motor?.DatabaseType, mainSupply, umains);

                        dmchnSimpleSettingVM.NeedToConfigMotorCableLength = enVcmpdReq == DriveLogic.VCmpd4MotorCableReq.ShouldDo;

                        // Invariant culture keeps the decimal point as '.', so for example 12.5
                        // becomes "12.5" on any locale and the editor's formula parses the same
                        // way everywhere.
                        dmchnSimpleSettingVM.MotorCableLengthEditor.Formula = dDist.ToString(CultureInfo.InvariantCulture);

                        dmchnSimpleSettingVM.MotorCableLengthEditor.ResetDisplayValue();
                    }
                }
            }
        }

        /// <summary>
        /// Becomes true once any channel is both scanned successfully and saved with NC settings.
        /// Nothing in this class resets it.
        /// </summary>
        public bool IsAnyNCConfigured { get; set; }

        /// <summary>
        /// Applies every row to the drive model under a wait cursor and with the buttons disabled.
        /// On success, progress is set to 100 and the OK/Cancel layout is shown.
        /// </summary>
        private async Task UpdateModel()
        {
            totalCount = 0;
            nCurrentProcessCount = 0;

            var _previousCursor = Mouse.OverrideCursor;
            
            try
            {
                // The cursor is restored in finally, even if a row update throws. In that case the
                // buttons stay disabled.
                Mouse.OverrideCursor = Cursors.Wait;

                IsCancelButtonEnabled = IsOptionsEnabled = IsOkButtonEnabled = false;

                if (SimplySettingVMs != null && SimplySettingVMs.Count > 0)
                {
                    driveLogic.Reporter.OutputMessage(Strings.Start_setting_the_basic_settin, null);

                    // Counts rows at every depth. For example, a supply row with two channel rows
                    // gives totalCount 3.
                    GetTotalSettingVMsCount(SimplySettingVMs, ref totalCount);

                    await UpdateModel(SimplySettingVMs);
                    
                    // Set to 100 explicitly, because the per-row updates report the count before
                    // incrementing. Container rows never report, so the last reported value stays
                    // below 100.
                    CurrentProgress = 100;

                    CurrentProgressInfo = Strings.Completedclick_Ok_to_accept_or;

                    driveLogic.Reporter.OutputMessage(Strings.Completed_to_set_the_basic_set, null);

                    IsContinueButtonVisible = false;
                    IsOkButtonVisible = true;
                    IsCancelButtonVisible = true;
                    IsCancelButtonEnabled = IsOkButtonEnabled = true;
                }
            }
            finally
            {
                Mouse.OverrideCursor = _previousCursor;
            }
        }

        /// <summary>
        /// Adds the size of each collection and recurses into each item's Items. A null collection
        /// adds nothing.
        /// </summary>
        private void GetTotalSettingVMsCount(ObservableCollection<ScanDeviceSimplySettingBaseViewModel> settingVMs, ref int nTotalCount)
        {
            if (settingVMs is not null)
            {
                nTotalCount += settingVMs.Count;

                foreach(var item in settingVMs)
                {
                    GetTotalSettingVMsCount(item.Items, ref nTotalCount);
                }
            }
        }

        /// <summary>
        /// Disables each row and dispatches it by type. Power-supply, DC-link and container rows
        /// start tasks that are awaited together at the end. Channel rows at this level are scanned
        /// one after another, awaited in place.
        /// </summary>
        private async Task UpdateModel(ObservableCollection<ScanDeviceSimplySettingBaseViewModel> settingVMs)
        {
            var _previousCursor = Mouse.OverrideCursor;

            if (settingVMs?.Count > 0)
            {
                List<Task> taskList = new List<Task>();
                
                foreach (var itemViewModel in settingVMs)
                {
                    // The row is locked from further edits while its settings are written.
                    itemViewModel.IsUIEnabled = false;
                    if(itemViewModel is PowerSupplySimplySettingViewModel)
                    {
                        var powSupplySetting = itemViewModel as PowerSupplySimplySettingViewModel;
                        // The method runs synchronously up to its first await, so the supply's own
                        // parameters are written before the next row is visited. Only its child
                        // processing can overlap with other rows.
                        var task = UpdatePowerSupplyModel(powSupplySetting);
                        if (task is not null)
                        {
                            taskList.Add(task);
                        }
                    }
                    else if(itemViewModel is InvertDClinkSimplySettingViewModel)
                    {
                        var dminverterdcSetting = itemViewModel as InvertDClinkSimplySettingViewModel;
                        var task = UpdateInvertDCLinkModel(dminverterdcSetting);
                        if (task is not null)
                        {
                            taskList.Add(task);
                        }
                    }
                    else if(itemViewModel is InverterChannelSimplySettingViewModel)
                    {
                        // Channel rows at this level are awaited one at a time, so these scans
                        // never overlap with each other, unlike the rows handled through
                        // SortInvertChnAndUpdateModel.
                        await UpdateInvertChannelModel(itemViewModel as InverterChannelSimplySettingViewModel);
                    }
                    else
                    {
                        var task = SortInvertChnAndUpdateModel(itemViewModel);
                        if (task is not null)
                        {
                            taskList.Add(task);
                        }
                    }
                }
                // Waits until every started row, and its subtree, has finished before UpdateModel
                // sets the progress to 100.
                await Task.WhenAll(taskList);

            }
        }

        /// <summary>
        /// Copies the row's selections into the infeed mains model, writes them into the drive's
        /// offline parameter list, and then processes the supply's children. Success shown to the
        /// user depends only on setting the minimum DC-link voltage.
        /// </summary>
        private async Task UpdatePowerSupplyModel(PowerSupplySimplySettingViewModel powSupplySetting)
        {
            InfeedTypePowerSupplyMains drvPowerSupplyMain = powSupplySetting.DrvPowerSupplyMain;

            // The copy order matters: the AMP tolerance lookup below reads the type and voltage
            // that were just copied.
            drvPowerSupplyMain.PowerSupplyType = powSupplySetting.SelectedPowerSupplyType;

            // Phase-error detection is enabled only for three-phase AC; any other type writes 0.
            drvPowerSupplyMain.UmainsPhaseErrDetection = powSupplySetting.SelectedPowerSupplyType == MainSupplyType.PHASE_3_AC ? 1 : 0;
            
            drvPowerSupplyMain.MainVoltage = powSupplySetting.InputMainVoltage;

            // For AMP8xxx drives the voltage tolerances come from a fixed table row that matches
            // both the type and the exact voltage. With no match, the existing tolerances are
            // kept.
            if (Regex.IsMatch(powSupplySetting.DMDrive.ProductRevision, DriveLogic.AMP8xxx))
            {
                var umainSettingCombination = DriveLogic.AMPPowersupplyUmainCombis.FirstOrDefault(p => p.MainSupplyType == drvPowerSupplyMain.PowerSupplyType && p.MainVoltage == drvPowerSupplyMain.MainVoltage);
                if (umainSettingCombination != null)
                {
                    drvPowerSupplyMain.UToleranceNegative = umainSettingCombination.UToleranceNegative;
                    drvPowerSupplyMain.UTolerancePositive = umainSettingCombination.UTolerancePositive;
                }
            }

            // bRet is the sole source of this row's success or failure status.
            bool bRet = driveLogic.TrySetInfeedTypePowerSupplyMainsMinDcLinkVoltage(drvPowerSupplyMain);

            var tcLogic = driveLogic.GetTwinCATLogic(powSupplySetting.DMDrive);

            // Each of the six mains fields is written into the same offline parameter list. If
            // there is no TwinCAT logic, only the model fields above change.
            List<ParaData> parameterList = null;
            if(tcLogic != null)
            {
                parameterList = tcLogic.GetOfflineParameterlist();
                tcLogic.SetDriveParaWithDMPara(powSupplySetting.DMDrive, parameterList, drvPowerSupplyMain, nameof(InfeedTypePowerSupplyMains.PowerSupplyType));
                tcLogic.SetDriveParaWithDMPara(powSupplySetting.DMDrive, parameterList, drvPowerSupplyMain, nameof(InfeedTypePowerSupplyMains.UmainsPhaseErrDetection));
                tcLogic.SetDriveParaWithDMPara(powSupplySetting.DMDrive, parameterList, drvPowerSupplyMain, nameof(InfeedTypePowerSupplyMains.MainVoltage));
                tcLogic.SetDriveParaWithDMPara(powSupplySetting.DMDrive, parameterList, drvPowerSupplyMain, nameof(InfeedTypePowerSupplyMains.UToleranceNegative));
                tcLogic.SetDriveParaWithDMPara(powSupplySetting.DMDrive, parameterList, drvPowerSupplyMain, nameof(InfeedTypePowerSupplyMains.UTolerancePositive));
                tcLogic.SetDriveParaWithDMPara(powSupplySetting.DMDrive, parameterList, drvPowerSupplyMain, nameof(InfeedTypePowerSupplyMains.MinDcLinkVoltage));
            }

            // Lets the axis modules fed by this supply pick up device parameters from the new
            // mains settings.
            driveLogic.SetAxisModulesDeviceParametersBasedOnPowersupply(powSupplySetting.DMDrive);

            // Post-increment means this row reports the count before itself. For example, with
            // totalCount 3 the first row to report shows 0 and the second shows 33.
            CurrentProgress = (int)((double)(nCurrentProcessCount++) / totalCount * 100);

            powSupplySetting.StatusText = bRet ? Status_Succeeded : Status_Failed;

            powSupplySetting.StatusTextColor = bRet ? Brushes.Green : Brushes.Red;

            CurrentProgressInfo = powSupplySetting.StatusInfo = bRet
                ? string.Format(Strings.Succeeded_in_setting_power_sup, powSupplySetting.Name)
                : string.Format(Strings.Failed_to_set_power_supply_0, powSupplySetting.Name);

            driveLogic.Reporter.OutputMessage(CurrentProgressInfo, null);

            // Children are processed after the supply, so channel scans see the new mains
            // settings.
            await SortInvertChnAndUpdateModel(powSupplySetting);
        }

        /// <summary>
        /// Writes the row's DC-link voltage into the inverter as the MaxAllowedMainVoltage manager
        /// parameter, reports the result, and then processes the channels below.
        /// </summary>
        private async Task UpdateInvertDCLinkModel(InvertDClinkSimplySettingViewModel dminverterdcSetting)
        {
            VerifyResult lResult = null;

            var tcLogic = driveLogic.GetTwinCATLogic(dminverterdcSetting.InverterDevice);
            
            if(tcLogic != null)
            {
                // With no TwinCAT logic, lResult stays null and the row is reported as failed.
                lResult = tcLogic.TrySetDriveManagerParameter(dminverterdcSetting.InverterDevice, dminverterdcSetting.InverterDevice, "MaxAllowedMainVoltage", dminverterdcSetting.InputDcLinkVoltage);
            }

            CurrentProgress = (int)((double)(nCurrentProcessCount++) / totalCount * 100);

            // Success requires a non-null, valid result.
            dminverterdcSetting.StatusText = lResult != null && lResult.IsValid ? Status_Succeeded : Status_Failed;
            
            dminverterdcSetting.StatusTextColor = lResult != null && lResult.IsValid ? Brushes.Green : Brushes.Red;

            CurrentProgressInfo = dminverterdcSetting.StatusInfo = lResult != null && lResult.IsValid
                ? string.Format(Strings.Succeeded_in_setting_DC_link_v, dminverterdcSetting.Name)
                : string.Format(Strings.Failed_to_set_DC_link_voltage_, dminverterdcSetting.Name);

            driveLogic.Reporter.OutputMessage(CurrentProgressInfo, null);

            await SortInvertChnAndUpdateModel(dminverterdcSetting);
        }

        /// <summary>
        /// Processes a row's children. Channel rows are grouped by their channel's Parent. Each
        /// group is scanned one channel at a time, while the groups run concurrently. Non-channel
        /// children are then handled through UpdateModel, which recurses into deeper levels.
        /// </summary>
        private async Task SortInvertChnAndUpdateModel(ScanDeviceSimplySettingBaseViewModel itemViewModel)
        {
            if (itemViewModel?.Items?.Count > 0)
            {
                // Keyed by the parent drive object, so channels of the same inverter end up in one
                // list and are never scanned at the same time.
                Dictionary<IDriveTree, List<InverterChannelSimplySettingViewModel>> dminvertparent2InvertChannels = new Dictionary<IDriveTree, List<InverterChannelSimplySettingViewModel>>();
                
                ObservableCollection<ScanDeviceSimplySettingBaseViewModel> nonInvertSetting = new ObservableCollection<ScanDeviceSimplySettingBaseViewModel>();

                foreach (var item in itemViewModel.Items)
                {
                    item.IsUIEnabled = false;

                    if (item is InverterChannelSimplySettingViewModel)
                    {
                        var invertChnSetting = item as InverterChannelSimplySettingViewModel;

                        List<InverterChannelSimplySettingViewModel> invertChnList = null;
                        
                        // A row that already appears in its parent's list is not added a second
                        // time.
                        if (dminvertparent2InvertChannels.TryGetValue(invertChnSetting.InverterChannel.Parent, out invertChnList))
                        {
                            if (invertChnList != null && !invertChnList.Contains(invertChnSetting))
                            {
                                invertChnList.Add(invertChnSetting);
                            }
                        }
                        else
                        {
                            invertChnList = new List<InverterChannelSimplySettingViewModel>();
                            invertChnList.Add(invertChnSetting);

                            dminvertparent2InvertChannels.Add(invertChnSetting.InverterChannel.Parent, invertChnList);
                        }

                        continue;
                    }

                    nonInvertSetting.Add(item);
                }

                // One task per parent, each returning the error codes of its channels in order.
                // Skipped channels return 1.
                List<Task<List<long>>> updateModelChannelTasks = new List<Task<List<long>>>();
                foreach (var dminvertChannels in dminvertparent2InvertChannels)
                {
                    var task = UpdateInvertChannelModelList(dminvertChannels.Value);
                    updateModelChannelTasks.Add(task);
                }

                if(updateModelChannelTasks.Count > 0)
                {
                    // All groups must finish before the DC-link limits are recalculated.
                    var nErrListArray = await Task.WhenAll(updateModelChannelTasks);

                    bool isSucceeded = false;
                    if (nErrListArray != null)
                    {
                        foreach (var nErrList in nErrListArray)
                        {
                            // Any channel whose scan returned 0 counts. A single success anywhere
                            // is enough to trigger the recalculation.
                            if (nErrList.Contains(0L))
                            {
                                isSucceeded = true;
                                break;
                            }
                        }
                    }

                    if (isSucceeded)
                    {
                        // The recalculation is anchored on the first channel of the dictionary's
                        // first entry. It applies to that channel's power supply and all of its
                        // followers.
                        driveLogic.SetPowerSupplyAndAllFollowersMaxDclinkVoltage(dminvertparent2InvertChannels.First().Value.First().InverterChannel, false, false);
                    }
                }

                // Non-channel children are processed only after the channel scans here have
                // completed.
                if (nonInvertSetting.Count > 0)
                {
                    await UpdateModel(nonInvertSetting);
                }
            }
        }
        
        /// <summary>
        /// Scans the given channels strictly in sequence and collects each error code in list
        /// order.
        /// </summary>
        private async Task<List<long>> UpdateInvertChannelModelList(List<InverterChannelSimplySettingViewModel> inverterChnSettingList)
        {
            List<long> nErrList = new List<long>();

            foreach(var invChnSetting in inverterChnSettingList)
            {
                long nErr = await UpdateInvertChannelModel(invChnSetting);
                nErrList.Add(nErr);
            }

            return nErrList;
        }

        /// <summary>
        /// Returns 0 when the motor scan succeeded. It returns 1 unchanged when the row was not
        /// marked to scan or cannot scan, and such rows also do not update status or progress.
        /// </summary>
        private async Task<long> UpdateInvertChannelModel(InverterChannelSimplySettingViewModel inverterChnSetting)
        {
            // The default of 1 means a skipped channel never counts as a success in
            // SortInvertChnAndUpdateModel.
            long nErr = 1;

            if (inverterChnSetting.CanScanMotor && inverterChnSetting.ShouldScanMotor)
            {
                var dmChannel = inverterChnSetting.InverterChannel;

                // NC settings are saved only when the channel supports NC and the user asked for
                // it.
                bool bSaveNcSettings = inverterChnSetting.CanConfigNC && inverterChnSetting.WantConfigNc;

                if (bSaveNcSettings)
                {
                    if(inverterChnSetting.TemplateLoad != null)
                    {
                        if(dmChannel.Block?.Count > 0)
                        {
                            // The first block gets a load created from the template's rotary and
                            // linear-only flags if it has none, so the template can then be copied
                            // into it.
                            if(dmChannel.Block[0].Load == null)
                            {
                                dmChannel.Block[0].CreateLoad(inverterChnSetting.TemplateLoad.IsMotorRotary, inverterChnSetting.TemplateLoad.IsOnlyLinearMoveAllowed);
                            }

                            if (dmChannel.Block[0].Load != null)
                            {
                                // Template values overwrite the block's load before scanning, so
                                // the scan saves NC settings from the user's template.
                                inverterChnSetting.TemplateLoad.CopyTo(dmChannel.Block[0].Load);
                            }
                        }
                    }
                }

                // The scan sets the motor defaults and, when bSaveNcSettings is true, saves the NC
                // settings. Zero is treated as success.
                nErr = await driveLogic.TryScanAndSetMotorDefault(dmChannel, bSaveNcSettings, false);

                var isSucceeded = nErr == 0;

                // Sticky: once one channel has configured NC, later failures do not clear the
                // flag.
                if (!IsAnyNCConfigured)
                {
                    IsAnyNCConfigured = isSucceeded && bSaveNcSettings;
                }

                inverterChnSetting.StatusText = isSucceeded ? Status_Succeeded : Status_Failed;

                inverterChnSetting.StatusTextColor = isSucceeded ? Brushes.Green : Brushes.Red;

                // The order code of the scanned motor is shown only on success. Otherwise the
                // row's result text is cleared to null.
                inverterChnSetting.ScanMotorRet = isSucceeded && dmChannel.Block?[0].Motor?.DatabaseType != null ? dmChannel.Block[0].Motor.DatabaseType.OrderCode : null;

                if (isSucceeded)
                {
                    if(dmChannel.Block?[0].Load != null)
                    {
                        inverterChnSetting.RefreshLoad(dmChannel.Block[0].Load);
                    }
                }

                // The scan may have replaced the motor, so the cable-length requirement and the
                // stored length are refreshed from the new motor.
                UpdataMotorCableUI(inverterChnSetting);

                // Progress is advanced only for channels that were actually scanned.
                CurrentProgress = (int)((double)(nCurrentProcessCount++) / totalCount * 100);

                CurrentProgressInfo = inverterChnSetting.StatusInfo = isSucceeded
                    ? string.Format(Strings.Succeeded_in_scanning_motor_fo, DriveLogic.GetReportSrc(inverterChnSetting.InverterChannel), inverterChnSetting.ScanMotorRet)
                    : string.Format(Strings.Failed_to_scan_motor_for_0, DriveLogic.GetReportSrc(inverterChnSetting.InverterChannel));

                driveLogic.Reporter.OutputMessage(CurrentProgressInfo, null);
            }

            return nErr;
        }
    }
}
