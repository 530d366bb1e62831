/*
 * View models for comparing a drive channel's motor settings across four sources: the motor
 * configured in the channel's block, the startup-list values read from the device, the matching
 * motor database sheet, and the online actual values. CheckMotorConfig collects one DMMotorType
 * per source in Init and then calls Compare, which builds one CompareResultItem row per parameter.
 * Each row's brushes highlight any value that differs from the configured one. RefreshOnlineType
 * later fills only the online column of rows that Compare already built, so Init has to run first.
 * TakeOver copies a chosen source's motor into the block through dialogs and then reloads the
 * view. CompareOption describes one selectable source.
 */
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;
using CalreTra.TcDriveManagerUI.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// One selectable comparison source. Its display name starts out as the enum value's ToString
    /// text, and its enabled, selected and info state raise change notifications for binding.
    /// </summary>
    public class CompareOption : ObservableObject
    {
        private string name;
        public CompareOption(CompareSourceEnum checkSource)
        {
            this.CheckSource = checkSource;
            this.Name = checkSource.ToString();
        }

        public string Name 
        {
            get
            {
                return name;
            }
            set
            {
                SetProperty(ref name, value);
            }
        }
        public CompareSourceEnum CheckSource { get; private set; }

        private bool isEnabled;
        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }
            set
            {
                SetProperty(ref isEnabled, value);
            }
        }

        private bool isSelected;
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                SetProperty(ref isSelected, value);
            }
        }

        private string info;
        public string Info
        {
            get
            {
                return info;
            }
            set
            {
                SetProperty(ref info, value);
            }
        }
    }

    /// <summary>
    /// One row of the comparison: a parameter name plus its value as text from each of the four
    /// sources. The row also acts as a tree node whose expansion is tracked through ExpandKey.
    /// </summary>
    public class CompareResultItem 
        : ObservableObject
        , CalreTra.TcDriveManagerUI.Helper.ITree
        , IExpandableViewModel
    {
        private string name;
        private string configratedData;
        private string databaseData;
        private string startuplistData;
        private string onlineData;
        /// <summary>
        /// Set when the parameter's comment carries the DM2 calculation flag. It turns a
        /// startup-list mismatch gold instead of red.
        /// </summary>
        private bool isDM2CalculationFlagOn;

        public CheckSoftwareItem CheckItem { get; private set; }

        private bool isExpanded;
        private System.Windows.Media.Brush notSameBrush = System.Windows.Media.Brushes.Red;
        private System.Windows.Media.Brush normalBrush = System.Windows.Media.Brushes.Black;


        /// <summary>
        /// The owning check item is kept so that a row can be traced back to the motor comparison
        /// that created it.
        /// </summary>
        public CompareResultItem(CheckSoftwareItem checkMotorConfig, bool isDM2CalculationFlagOn = false)
        {
            this.CheckItem = checkMotorConfig;
            this.isDM2CalculationFlagOn = isDM2CalculationFlagOn;
        }

        public string Name 
        {
            get
            {
                return name;
            }
            set
            {
                SetProperty(ref name, value);
            }
        }

        public string ConfiguredData 
        {
            get
            {
                return configratedData;
            }
            set
            {
                SetProperty(ref configratedData, value);
            }
        }

        public string DatabaseData 
        { 
            get
            {
                return databaseData;
            }
            set
            {
                SetProperty(ref databaseData, value);
            }
        }

        public string StartuplistData
        {
            get
            {
                return startuplistData;
            }
            set
            {
                SetProperty(ref startuplistData, value);
            }
        }

        public string OnlineData
        {
            get
            {
                return onlineData;
            }
            set
            {
                SetProperty(ref onlineData, value);
            }
        }

        /// <summary>
        /// Computed on each read, so it only reflects the current values when the binding re-reads
        /// it. The comparison ignores case, so "ABC" and "abc" count as equal and give black, while
        /// "1.5" and "1.50" differ as text and give red.
        /// </summary>
        public System.Windows.Media.Brush DatabaseDataBrush
        {
            get
            {
                if (string.Compare(ConfiguredData, DatabaseData, ignoreCase: true) != 0)
                {
                    return notSameBrush;
                }

                return normalBrush;
            }
        }

        /// <summary>
        /// Same text comparison against the configured value as the other brushes. The only
        /// difference is that a flagged DM2 calculation parameter differs in gold rather than red,
        /// because such values are expected to be calculated by the device.
        /// </summary>
        public System.Windows.Media.Brush StartuplistDataBrush
        {
            get
            {
                if (this.isDM2CalculationFlagOn)
                {
                    if (string.Compare(ConfiguredData, StartuplistData, ignoreCase: true) != 0)
                    {
                        return System.Windows.Media.Brushes.Gold;
                    }
                }
                else
                {
                    if (string.Compare(ConfiguredData, StartuplistData, ignoreCase: true) != 0)
                    {
                        return notSameBrush;
                    }
                }

                return normalBrush;
            }
        }

        public System.Windows.Media.Brush OnlineDataBrush
        {
            get
            {
                if (string.Compare(ConfiguredData, OnlineData, ignoreCase: true) != 0)
                {
                    return notSameBrush;
                }

                return normalBrush;
            }
        }


        /// <summary>
        /// Child rows for the tree. The private setter means only this class can assign it, and
        /// GetItems treats a null or empty collection as having no children.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<CompareResultItem> CompareResultItems { get; private set; }

        /// <summary>
        /// Returns null instead of an empty collection, so a row without children shows up in the
        /// tree as a leaf.
        /// </summary>
        public System.Collections.IEnumerable GetItems()
        {
            if (CompareResultItems == null || CompareResultItems.Count <= 0)
                return null;

            return CompareResultItems;
        }

        /// <summary>
        /// Expansion state is keyed by the row name, so two rows with the same name share the same
        /// key.
        /// </summary>
        public string ExpandKey 
        {
            get
            {
                return this.Name;
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler IsExpandedPropertyChanged;

        public void OnIsExpandedChanged()
        {
            if (this.IsExpandedPropertyChanged != null)
            {
                this.IsExpandedPropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("IsExpanded"));
            }
        }

        [System.ComponentModel.Browsable(false)]
        public bool IsExpanded
        {
            get
            {
                return isExpanded;
            }
            set
            {
                // SetProperty returns true only when the stored value actually changed. Because of
                // that, the separate expansion event is raised only on a real toggle and not when
                // the same value is set again.
                if (SetProperty(ref this.isExpanded, value, "IsExpanded"))
                {
                    this.OnIsExpandedChanged();
                }
            }
        }
    }

    /// <summary>
    /// Motor comparison for one parameter block (nBlock) of the inverter channel held by the owning
    /// CheckSoftwareConfigViewModel.
    /// </summary>
    public class CheckMotorConfig : CheckSoftwareItem
        , ICheckSoftwareConfig<DMMotorType>
    {
        CheckSoftwareConfigViewModel checkSoftwareConfigViewModel;

        TwinCATLogic tcLogic;
        DriveLogic drvLogic;

        DMInverterChannelType drvChn;
        int nBlock;
        /// <summary>
        /// Offline parameter list from TwinCATLogic. It is passed to every device read and to the
        /// DMCalc fill and refresh calls.
        /// </summary>
        List<ParaData> _parameters;

        public CheckMotorConfig( CheckSoftwareConfigViewModel checkSoftwareConfigViewModel, int nBlock)
            :base(CheckTypeEnum.Motor)
        {
            this.checkSoftwareConfigViewModel = checkSoftwareConfigViewModel;

            // When the view model has no DriveLogic, tcLogic and drvChn stay null, nBlock stays 0
            // and no parameter list is loaded. Init then returns false and RefreshOnlineType does
            // nothing.
            this.drvLogic = checkSoftwareConfigViewModel.DrvLogic;
            if (this.drvLogic != null)
            {
                tcLogic = checkSoftwareConfigViewModel.TcLogic;
                // The tree node is cast with "as", so drvChn ends up null if the node is not an
                // inverter channel, and Init and RefreshOnlineType then skip their work.
                drvChn = checkSoftwareConfigViewModel.DrvTree as DMInverterChannelType;

                this.nBlock = nBlock;

                _parameters = tcLogic.GetOfflineParameterlist();
            }
        }

        /// <summary>
        /// Builds three of the four sources in a fixed order and then runs Compare. The configured
        /// motor comes from the block. The startup list is read from the device using set values.
        /// The database motor is looked up in the motor pool by the configured motor's order code.
        /// Any exception is swallowed and reported as false, the same as a missing channel.
        /// </summary>
        internal override async Task<bool> Init()
        {
            try
            {
                if (tcLogic != null && drvChn != null)
                {
                    DMMotorType configuratedDMMotor = GetConfiguratedWorkMotorType();

                    // Uses WhichValue.SetValue, which fills the startup-list column.
                    // RefreshOnlineType makes the same call with ActValue for the online column.
                    var resutlMotor = await tcLogic.TryGetChannelMotorFromDevice(drvChn, nBlock, _parameters, WhichValue.SetValue);

                    DMMotorType databaseMotor = null;
                    // The database lookup needs the configured motor's order code, so without a
                    // configured motor the database column stays empty.
                    if (configuratedDMMotor != null && configuratedDMMotor.DatabaseType != null)
                    {
                        MotorDataSheet mds = CalreTra.TcDriveBase.Pool<CalreTra.TcDriveBase.MotorDataSheet, CalreTra.TcDriveBase.MotorPool>.Instance.LookupMotorDataSheet(configuratedDMMotor.DatabaseType.OrderCode);

                        if (mds != null)
                        {
                            // The sheet found by order code can hold several motors, so the entry
                            // with exactly the same order code is picked. If none matches,
                            // databaseMotor stays null.
                            var dsm = mds.Motors.FirstOrDefault(m => m.OrderCode == configuratedDMMotor.DatabaseType.OrderCode);

                            if (dsm != null)
                            {
                                databaseMotor = new DMMotorType();
                                databaseMotor.CurrentConfigParasetId = nBlock;
                                databaseMotor.DatabaseType = dsm;
                                databaseMotor.DatabaseParameters = DriveLogic.GetDatabaseParameters(dsm);

                                // If the sheet has a data version but its parameters have no
                                // Version entry, one is added as a visible string. The version
                                // then gets a comparison row whenever the database motor is the
                                // one that supplies the row names.
                                var motDataVersion = databaseMotor.DatabaseParameters.FirstOrDefault(p => p.Name == DataNameType.Version);
                                if(motDataVersion == null && !string.IsNullOrEmpty(mds.DataVersion))
                                {
                                    motDataVersion = new DSParameterType()
                                    {
                                        Name = DataNameType.Version,
                                        Comment = new NameType("Data version"),
                                        Data = new ParameterTypeData { type = DataTypeType.visibleString, Value = mds.DataVersion }
                                    };
                                    databaseMotor.DatabaseParameters.Add(motDataVersion);
                                }
                            }
                        }
                    }

                    // Each source is stored before Compare runs, because Compare and GetDataString
                    // read these motors back through GetCompareType.
                    this.SetType(this, configuratedDMMotor, CompareSourceEnum.ScanedOrSelected);
                    this.SetType(this, resutlMotor, CompareSourceEnum.Startuplist);
                    this.SetType(this, databaseMotor, CompareSourceEnum.Database);

                    this.Compare();

                    return true;
                }
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Runs only while the drive reports itself online. It reads actual values, stores them as
        /// the online source, and updates existing rows instead of rebuilding them. Exceptions are
        /// swallowed, so a failed read leaves the old online column in place.
        /// </summary>
        internal override async Task RefreshOnlineType()
        {
            try
            {
                if (tcLogic != null && this.drvChn != null
                    && checkSoftwareConfigViewModel.DrvData.Status.IsDriveOnline)
                {
                    DMMotorType dbm = await tcLogic.TryGetChannelMotorFromDevice(this.drvChn, nBlock, _parameters, WhichValue.ActValue);

                    // The online source is stored even when the read returned null. The rows are
                    // only refreshed when a motor came back and the row collection exists.
                    this.SetType(this, dbm, CompareSourceEnum.Online);

                    if (dbm != null && this.CompareResultItems != null)
                    {
                        RefreshCompareResultItemsOnlineData();
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Updates only the OnlineData of rows Compare already created, matching them by name after
        /// CheckNameAndUnit. Online parameters with no matching row are skipped and no rows are
        /// added. The DMCalc values are refreshed afterwards.
        /// </summary>
        internal override void RefreshCompareResultItemsOnlineData()
        {
            if (this.OnlineType != null)
            {
                foreach (var dsp in this.OnlineType.DatabaseParameters)
                {
                    var nameStr = dsp.Name.ToString();

                    // CheckNameAndUnit can rewrite nameStr through the ref argument. The row
                    // lookup therefore has to use the rewritten name, exactly as Compare did when
                    // it named the row.
                    if (!this.CheckNameAndUnit(dsp, ref nameStr)) continue;

                    var result = this.CompareResultItems.FirstOrDefault(r => r.Name == nameStr);

                    if (result == null) continue;
                    
                    result.OnlineData = this.GetDataString(dsp.Name, CompareSourceEnum.Online);
                }

                DMCalc dMCalc = this.OnlineType.Calc;
                RefreshCompareResultItemsOnlineDataWithDMCalc(dMCalc, this.tcLogic, this._parameters, this);
            }
        }

        /// <summary>
        /// Returns the block's motor only when the block index is in range and the motor has a
        /// database type. For example, with two blocks and nBlock 2 the result is null, and so is
        /// the result for a manually entered motor that has no DatabaseType.
        /// </summary>
        private DMMotorType GetConfiguratedWorkMotorType()
        {
            DMMotorType configuratedDMMotor = null;
            if (this.drvChn != null && this.drvChn.Block != null && this.drvChn.Block.Count > this.nBlock)
            {
                var dmBlock = this.drvChn.Block[this.nBlock];

                if (dmBlock != null 
                && dmBlock.Motor != null 
                && dmBlock.Motor.DatabaseType != null)
                {
                    configuratedDMMotor = dmBlock.Motor;
                }
            }

            return configuratedDMMotor;
        }

        /// <summary>
        /// Rebuilds all rows from scratch. The parameter names come from the first non-null source
        /// in the order configured, startup list, database, online. A parameter that exists only in
        /// a later source therefore gets no row while an earlier source is present. Each row then
        /// takes its value text from all four sources, and the DMCalc rows are appended last.
        /// </summary>
        internal override void Compare()
        {
            this.CompareResultItems.Clear();

            DMMotorType dmMotor = this.ConfiguredType;
            if (dmMotor == null) dmMotor = this.StartuplistType;
            if (dmMotor == null) dmMotor = this.DatabaseType;
            if (dmMotor == null) dmMotor = this.OnlineType;

            if (dmMotor != null)
            {
                foreach (var dsp in dmMotor.DatabaseParameters)
                {
                    var nameStr = dsp.Name.ToString();

                    if (!this.CheckNameAndUnit(dsp, ref nameStr)) continue;

                    // A null comment yields null from the ?. operator, so the parameter is
                    // compared as a normal, non-DM2 value.
                    CompareResultItem result = new CompareResultItem(this, dsp.Comment?.Value == TcDriveHelperBase.DM2CalculationFlag);
                    result.Name = nameStr;
                    result.ConfiguredData = this.GetDataString(dsp.Name, CompareSourceEnum.ScanedOrSelected);
                    result.StartuplistData = this.GetDataString(dsp.Name, CompareSourceEnum.Startuplist);
                    result.DatabaseData = this.GetDataString(dsp.Name, CompareSourceEnum.Database);
                    result.OnlineData = this.GetDataString(dsp.Name, CompareSourceEnum.Online);

                    this.CompareResultItems.Add(result);
                }


                DMCalc dMCalc = dmMotor.Calc;
                FillCompareResultItemsWithDMCalc(dMCalc, this.tcLogic, this._parameters, this);
            }
        }

        /// <summary>
        /// Looks up the first parameter with the given name in the chosen source. A scalar Data
        /// value takes precedence over a DataTable, which is turned into a single string. A missing
        /// source, a missing parameter or a parameter with neither gives an empty string, so the
        /// cell shows blank and counts as different from any non-empty value.
        /// </summary>
        private string GetDataString(DataNameType name, CompareSourceEnum compareSourceEnum)
        {
            DMMotorType dMMotor = GetCompareType(compareSourceEnum);

            if (dMMotor != null && dMMotor.DatabaseParameters != null)
            {
                var parameter = dMMotor.DatabaseParameters.FirstOrDefault(p => p.Name == name);

                
                if (parameter != null)
                {
                    if (parameter.Data != null)
                    {
                        return parameter.Data.Value;
                    }
                    else if (parameter.DataTable != null)
                    {
                        return GetParameterTypeDataTableString(parameter.DataTable);
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Writes a motor into block nBlock. The result is null when the user cancels either
        /// dialog, false when the block was replaced directly without recalculation, and true when
        /// a recalculation through SelectMotor was attempted. With takeAsItIs the dialogs are
        /// skipped and a clone is stored as manual input.
        /// </summary>
        internal static bool? TakeOverMotor(
            string dialogName,
            DriveLogic drvLogic,
            TwinCATLogic tcLogic,
            DMInverterChannelType drvChn, int nBlock, DMMotorType motorType, CompareSourceEnum compareSourceEnum, bool takeAsItIs)
        {
            bool? result = null;

            if (takeAsItIs)
            {
                // The clone is stored instead of the source motor, so later edits to the block do
                // not change the comparison source it came from.
                var newMotorType = motorType.Clone();
                newMotorType.IsManualInput = true;

                drvChn.Block[nBlock].Motor = newMotorType;
                // A motor with a brake gets a brake object built from its own database type and
                // parameters. The brake type is read from the BrakeType parameter as a number and
                // cast to the enum, and it stays 0 when that parameter is missing or not numeric.
                // A motor without a brake clears any old brake.
                if (newMotorType.DatabaseType.HasBrake)
                {
                    DSBrakeType newBrakeType = new DSBrakeType(newMotorType.DatabaseType);
                    DMBrakeType brakeType = new DMBrakeType();
                    brakeType.DatabaseType = newBrakeType;
                    brakeType.DatabaseParameters = DriveLogic.GetBrakeDatabaseParameters(newMotorType.DatabaseParameters);
                    var btp = brakeType.DatabaseParameters.FirstOrDefault(p => p.Name == DataNameType.BrakeType);

                    BrakeTypeType bt = 0;
                    if (btp != null && btp.Data != null)
                    {
                        var bts = DMUtil.GetDoubleValue(btp.Data);
                        if (bts.HasValue) bt = (BrakeTypeType)bts.Value;
                    }
                    newBrakeType.BrakeType = bt;

                    drvChn.Block[nBlock].Brake = brakeType;
                }
                else
                {
                    drvChn.Block[nBlock].Brake = null;
                }

                // The load is rebuilt when there is none, when its rotary setting no longer
                // matches the motor, or when a SyncLin motor meets a load that allows more than
                // linear movement. For example, replacing a linear motor with a rotary non-SyncLin
                // one on an existing linear load rebuilds it with CreateLoad(true, false).
                bool recreateLoad = drvChn.Block[nBlock].Load == null || drvChn.Block[nBlock].Load.IsMotorRotary != newMotorType.DatabaseType.IsRotary;
                if (newMotorType.DatabaseType.ConstructType == ConstrTypeType.SyncLin && drvChn.Block[nBlock].Load != null && !drvChn.Block[nBlock].Load.IsOnlyLinearMoveAllowed)
                {
                    recreateLoad = true;
                }
                if (recreateLoad)
                {
                    drvChn.Block[nBlock].CreateLoad(newMotorType.DatabaseType.IsRotary, !newMotorType.DatabaseType.IsRotary || newMotorType.DatabaseType.ConstructType == ConstrTypeType.SyncLin);
                }
                // The load is adjusted after any rebuild and before the change notification, so
                // listeners see the final block contents.
                drvLogic.AdjustLoad(drvChn.GetRootDMDrive(), drvChn.Block[nBlock], false);

                drvLogic.NotifyDataContentChanged(drvChn);

                result = false;
            }
            else
            {
                TakeOverMotorViewModel vm = new TakeOverMotorViewModel(
                    drvLogic, drvChn, motorType, nBlock);

                var window = new Window();

                TakeOverMotorView editView = new TakeOverMotorView();
                editView.DataContext = vm;
                window.Content = editView;

                window.Title = string.Format(Strings.Take_over_motor_parameters_fro, compareSourceEnum);
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                window.Owner = Application.Current.MainWindow;

                // The view model gets the window so it can set the dialog result and close it.
                // ShowDialog blocks until that happens.
                vm.SelfAsDialog = window;

                window.ShowDialog();

                if (window.DialogResult.HasValue
                    && window.DialogResult.Value)
                {
                    DMSimpleSelectionWindow selectorWin = new DMSimpleSelectionWindow();
                    selectorWin.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    if (!string.IsNullOrEmpty(dialogName))
                    {
                        selectorWin.Title = dialogName;
                    }
                    // A second confirmation reuses the generic selection window. Its combo box is
                    // hidden, and its checkbox is used to decide whether the device is
                    // recalculated.
                    selectorWin.lblDescription.Text = Strings.Are_you_sure_to_continue;
                    selectorWin.lblDescription.FontSize = 14;
                    selectorWin.cmbSeletions.Visibility = Visibility.Collapsed;
                    selectorWin.chkOption.Visibility = Visibility.Visible;
                    selectorWin.chkOption.Content = Strings.Recalculate_the_device_and_its;
                    selectorWin.Owner = Application.Current.MainWindow;
                    selectorWin.ShowDialog();

                    if (selectorWin.DialogResult.HasValue
                    && selectorWin.DialogResult.Value)
                    {
                        // An unchecked or indeterminate checkbox both count as no recalculation.
                        bool recalculate = selectorWin.chkOption.IsChecked.HasValue ? selectorWin.chkOption.IsChecked.Value : false;
                        DMMotorType dmMotorType = vm.SelectedDMMotor;

                        if (recalculate)
                        {
                            // The wait cursor stays on after a successful SelectMotor. TakeOver
                            // clears it in its finally block, and only the failure path here
                            // clears it before showing the message box.
                            Mouse.OverrideCursor = Cursors.Wait;
                            var comErr = drvLogic.SelectMotor(tcLogic, drvChn, nBlock, dmMotorType, null, null, true, true);

                            // A return code of 0 is treated as success, and only then is the
                            // DC-link voltage limit of the power supply and its followers updated.
                            if (comErr == 0)
                            {
                                drvLogic.SetPowerSupplyAndAllFollowersMaxDclinkVoltage(drvChn, false, false);
                            }
                            else
                            {
                                Mouse.OverrideCursor = null;

                                MessageBox.Show(Application.Current.MainWindow,
                                    Strings.Failed_to_take_over_See_detail,
                                    dialogName, MessageBoxButton.OK, MessageBoxImage.Error);
                            }

                            // true is returned even after a failure, so the caller reloads the
                            // view to show what the device ended up with.
                            result = true;
                        }
                        else
                        {
                            // The dialog's selected motor object is stored directly, without a
                            // clone as in the takeAsItIs path.
                            drvChn.Block[nBlock].Motor = dmMotorType;
                            drvChn.Block[nBlock].Motor.DatabaseParameters = dmMotorType.DatabaseParameters;
                            // The asynchronous controller settings follow the new motor. They are
                            // created if missing and get the motor's current control mode when the
                            // motor has asynchronous AC data, and they are removed when it has
                            // none. Without a controller this step is skipped.
                            if (drvChn.Block[nBlock].Controller != null)
                            {
                                if (dmMotorType.AsynchronAcMotorDatabase != null)
                                {
                                    if (drvChn.Block[nBlock].Controller.Asynchron == null)
                                        drvChn.Block[nBlock].Controller.Asynchron = new ControllerTypeAsynchron(nBlock);

                                    drvChn.Block[nBlock].Controller.Asynchron.ICtrlMode = dmMotorType.AsynchronICtrlMode;
                                }
                                else
                                {
                                    drvChn.Block[nBlock].Controller.Asynchron = null;
                                }
                            }

                            // The brake and load handling below repeats the takeAsItIs path step
                            // for step, using the dialog's selected motor instead of a clone.
                            if (dmMotorType.DatabaseType.HasBrake)
                            {
                                DSBrakeType brk = new DSBrakeType(dmMotorType.DatabaseType);
                                DMBrakeType bT = new DMBrakeType();
                                bT.DatabaseType = brk;
                                bT.DatabaseParameters = DriveLogic.GetBrakeDatabaseParameters(dmMotorType.DatabaseParameters);
                                var btp = bT.DatabaseParameters.FirstOrDefault(p => p.Name == DataNameType.BrakeType);

                                BrakeTypeType bt = 0;
                                if (btp != null && btp.Data != null)
                                {
                                    var bts = DMUtil.GetDoubleValue(btp.Data);
                                    if (bts.HasValue) bt = (BrakeTypeType)bts.Value;
                                }
                                brk.BrakeType = bt;

                                drvChn.Block[nBlock].Brake = bT;
                            }
                            else
                            {
                                drvChn.Block[nBlock].Brake = null;
                            }

                            bool recreateLoad = drvChn.Block[nBlock].Load == null || drvChn.Block[nBlock].Load.IsMotorRotary != dmMotorType.DatabaseType.IsRotary;
                            if (dmMotorType.DatabaseType.ConstructType == ConstrTypeType.SyncLin && drvChn.Block[nBlock].Load != null && !drvChn.Block[nBlock].Load.IsOnlyLinearMoveAllowed)
                            {
                                recreateLoad = true;
                            }
                            if (recreateLoad)
                            {
                                drvChn.Block[nBlock].CreateLoad(dmMotorType.DatabaseType.IsRotary, !dmMotorType.DatabaseType.IsRotary || dmMotorType.DatabaseType.ConstructType == ConstrTypeType.SyncLin);
                            }
                            drvLogic.AdjustLoad(drvChn.GetRootDMDrive(), drvChn.Block[nBlock], false);

                            drvLogic.NotifyDataContentChanged(drvChn);

                            result = false;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Takes over the motor of the chosen source through the dialogs, never the direct path. A
        /// source that lacks a motor, a database type or parameters is ignored. Exceptions are
        /// shown to the user, and the finally block always resets the wait cursor that
        /// TakeOverMotor may have left on.
        /// </summary>
        public async override Task TakeOver(CompareSourceEnum compareSourceEnum)
        {
            var dmMotor = this.GetCompareType(compareSourceEnum);

            if (dmMotor != null && dmMotor.DatabaseType != null && dmMotor.DatabaseParameters != null)
            {
                try
                {
                    var takeOverResult = TakeOverMotor(Name, drvLogic, this.tcLogic, this.drvChn, this.nBlock,
                        dmMotor, compareSourceEnum, false);
                    // true (the motor was selected with recalculation) and false (the block was
                    // replaced without recalculation) both refresh the whole view from the changed
                    // channel; null (cancelled) changes nothing.
                    if (takeOverResult.HasValue)
                    {
                        await checkSoftwareConfigViewModel.RefreshView(TcDMRefreshMode.Normal);
                    }
                }
                catch(Exception ex)
                {
                    MessageBox.Show(Application.Current.MainWindow,
                            Strings.Failed_to_take_over + "\r\n" + ex.Message,
                            this.Name, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                finally
                {
                    Mouse.OverrideCursor = null;
                }
            }
        }

        /// <summary>
        /// One motor per comparison source, read through GetCompareType. A null entry leaves that
        /// source's column empty.
        /// </summary>
        public DMMotorType ConfiguredType { get; set; }
        public DMMotorType StartuplistType { get; set; }
        public DMMotorType DatabaseType { get; set; }
        public DMMotorType OnlineType { get; set; }

        /// <summary>
        /// Maps a source to its stored motor. Any enum value other than the four handled ones
        /// returns null, and callers treat that as an empty source.
        /// </summary>
        public DMMotorType GetCompareType(CompareSourceEnum compareSourceEnum)
        {
            DMMotorType dMMotor = null;
            if (compareSourceEnum == CompareSourceEnum.ScanedOrSelected) dMMotor = this.ConfiguredType;
            if (compareSourceEnum == CompareSourceEnum.Startuplist) dMMotor = this.StartuplistType;
            if (compareSourceEnum == CompareSourceEnum.Database) dMMotor = this.DatabaseType;
            if (compareSourceEnum == CompareSourceEnum.Online) dMMotor = this.OnlineType;

            return dMMotor;
        }


    }
}
