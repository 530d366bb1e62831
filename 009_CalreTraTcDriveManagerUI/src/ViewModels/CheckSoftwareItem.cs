/*
 * Serves as the view model for one check in a software-check tree. It compares a configured value
 * against three other sources: the startup list, the database and the online value. Each source
 * has a CompareOption. CompareResultItems holds one row per parameter, with a text column for each
 * source. SetType stores the instance for a source in an ICheckSoftwareConfig, sets that option's
 * enabled state and info text, and for the startup list, database and online sources also builds a
 * take-over command. FillCompareResultItemsWithDMCalc walks the CoE or SoE init commands of a
 * DMCalc. For each command it finds the matching command in every source's container and decodes
 * its bytes through a cloned parameter description into "value unit" text.
 * RefreshCompareResultItemsOnlineDataWithDMCalc rewrites only the online column, finding rows by
 * the same generated names, so both passes must build names identically.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcBaseData;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;
using CalreTra.TcDriveManagerUI.Helper;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// Implements ITree through GetItems, which exposes the result rows as children, and
    /// IExpandableViewModel through ExpandKey and IsExpanded.
    /// </summary>
    public class CheckSoftwareItem : ObservableObject, ITree, IExpandableViewModel
    {
        private string name;
        private bool isExpanded;
        /// <summary>
        /// The three data columns start collapsed and become visible only when their option is
        /// selected, or when SetType receives startup list data.
        /// </summary>
        private Visibility startuplistDataVisibility = Visibility.Collapsed;
        private Visibility databaseDataVisibility = Visibility.Collapsed;
        private Visibility onlineDataVisibility = Visibility.Collapsed;
        /// <summary>
        /// The check type's ToString text becomes the initial Name, which also serves as ExpandKey.
        /// </summary>
        public CheckSoftwareItem(CheckTypeEnum checkType)
        {
            CheckType = checkType;
            Name = checkType.ToString();
            CompareOptions = new ObservableCollection<CompareOption>();
            // ConfiguredOption is kept out of CompareOptions, so it is not listed with the others
            // and its selection changes are not observed by option_PropertyChanged.
            ConfiguredOption = new CompareOption(CompareSourceEnum.ScanedOrSelected);
            // Insertion order fixes the order of CompareOptions: startup list, database, online.
            CompareOptions.Add(StartuplistOption = new CompareOption(CompareSourceEnum.Startuplist));
            CompareOptions.Add(DatabaseOption = new CompareOption(CompareSourceEnum.Database));
            CompareOptions.Add(OnlineOption = new CompareOption(CompareSourceEnum.Online));
            // Each option's IsSelected change drives the visibility of its data column through
            // option_PropertyChanged.
            foreach (CompareOption option in CompareOptions)
            {
                option.PropertyChanged += option_PropertyChanged;
            }
            CompareResultItems = new ObservableCollection<CompareResultItem>();
        }

        /// <summary>
        /// The base implementation does no work and reports success with an already completed task.
        /// </summary>
        internal virtual async System.Threading.Tasks.Task<bool> Init()
        {
            return await Task.FromResult<bool>(true);
        }

        /// <summary>
        /// The base implementation does no work and completes at once.
        /// </summary>
        internal virtual async System.Threading.Tasks.Task RefreshOnlineType()
        {
            await Task.FromResult<bool>(true);
        }

        /// <summary>
        /// Reacts only to IsSelected changes and identifies the sender by reference. Selected maps
        /// to Visible and unselected to Collapsed for the matching column; any other sender or
        /// property name is ignored.
        /// </summary>
        void option_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is CompareOption && e.PropertyName == nameof(CompareOption.IsSelected))
            {
                if (sender == StartuplistOption)
                {
                    StartuplistDataVisibility = StartuplistOption.IsSelected ? Visibility.Visible : Visibility.Collapsed;
                }
                else if (sender == DatabaseOption)
                {
                    DatabaseDataVisibility = DatabaseOption.IsSelected ? Visibility.Visible : Visibility.Collapsed;
                }
                else if (sender == OnlineOption)
                {
                    OnlineDataVisibility = OnlineOption.IsSelected ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        public CompareOption ConfiguredOption { get; private set; }

        public CompareOption StartuplistOption { get; private set; }

        public CompareOption DatabaseOption { get; private set; }

        public CompareOption OnlineOption { get; private set; }

        public string Name
        {
            get { return name; }
            set { SetProperty(ref name, value); }
        }

        public CheckTypeEnum CheckType { get; private set; }

        public ObservableCollection<CompareOption> CompareOptions { get; private set; }

        /// <summary>
        /// The base implementation is empty.
        /// </summary>
        internal virtual void Compare()
        {
        }

        /// <summary>
        /// The base implementation is empty.
        /// </summary>
        internal virtual void RefreshCompareResultItemsOnlineData()
        {
        }

        public ObservableCollection<CompareResultItem> CompareResultItems { get; private set; }

        /// <summary>
        /// Returns null rather than an empty sequence when the collection is null or has no rows.
        /// </summary>
        public IEnumerable GetItems()
        {
            if (CompareResultItems != null && CompareResultItems.Count > 0)
            {
                return CompareResultItems;
            }

            return null;
        }

        /// <summary>
        /// Follows Name, so a later change to Name also changes the key.
        /// </summary>
        public string ExpandKey
        {
            get { return Name; }
        }

        /// <summary>
        /// Raises the dedicated IsExpandedPropertyChanged event for IsExpanded, separate from the
        /// PropertyChanged notification that SetProperty raises.
        /// </summary>
        public void OnIsExpandedChanged()
        {
            if (this.IsExpandedPropertyChanged != null)
            {
                this.IsExpandedPropertyChanged(this, new PropertyChangedEventArgs(nameof(IsExpanded)));
            }
        }

        [Browsable(false)]
        public bool IsExpanded
        {
            get { return this.isExpanded; }
            set
            {
                // The dedicated event is raised only when SetProperty returns true.
                if (SetProperty(ref this.isExpanded, value, nameof(this.IsExpanded)))
                {
                    this.OnIsExpandedChanged();
                }
            }
        }

        public event PropertyChangedEventHandler IsExpandedPropertyChanged;

        public Visibility StartuplistDataVisibility
        {
            get
            {
                return startuplistDataVisibility;
            }
            set
            {
                SetProperty(ref startuplistDataVisibility, value, "StartuplistDataVisibility");
            }
        }

        public Visibility DatabaseDataVisibility
        {
            get
            {
                return databaseDataVisibility;
            }
            set
            {
                SetProperty(ref databaseDataVisibility, value, "DatabaseDataVisibility");
            }
        }

        public Visibility OnlineDataVisibility
        {
            get
            {
                return onlineDataVisibility;
            }
            set
            {
                SetProperty(ref onlineDataVisibility, value, "OnlineDataVisibility");
            }
        }

        /// <summary>
        /// The base implementation only awaits a completed task. The take-over commands built in
        /// SetType call this method with their own source.
        /// </summary>
        public virtual async Task TakeOver(CompareSourceEnum compareSoruce)
        {
            await DMUtil.CompletedTask;
        }

        /// <summary>
        /// These commands stay null until SetType receives a non-null instance for the matching
        /// source. Each such call replaces the command with a new RelayCommand.
        /// </summary>
        public ICommand TakeOverStartuplistCommand { get; set; }

        public ICommand TakeOverDatabaseCommand { get; set; }

        public ICommand TakeOverOnlineCommand { get; set; }

        /// <summary>
        /// Builds a localized label from T for the four known types. Any other T leaves the label
        /// empty, so the "No {0} ..." messages are formatted with an empty placeholder.
        /// </summary>
        protected void SetType<T>(ICheckSoftwareConfig<T> iCheckSoftwareConfig, T instance, CompareSourceEnum compareSoruce)
        {
            string strCheckItem = string.Empty;

            if (typeof(T) == typeof(DMMotorType))
            {
                strCheckItem = Culture.Strings.motor_1;
            }
            else if (typeof(T) == typeof(DMBrakeType))
            {
                strCheckItem = Culture.Strings.motor_brake;
            }
            else if (typeof(T) == typeof(DMFeedbackType))
            {
                strCheckItem = Culture.Strings.feedback_1;
            }
            else if (typeof(T) == typeof(ExternalBrakeResistorType))
            {
                strCheckItem = Culture.Strings.brake_resistor;
            }
            // The four source checks are independent ifs, but one call matches exactly one source.
            // The instance is always stored in the config, even when it is null.
            if (compareSoruce == CompareSourceEnum.ScanedOrSelected)
            {
                iCheckSoftwareConfig.ConfiguredType = instance;
                // Info is set to a message when there is no instance and cleared to null when
                // there is one. IsEnabled is only ever set to true here, never back to false.
                this.ConfiguredOption.Info = instance == null ? string.Format(Culture.Strings.No_0_is_configured, strCheckItem) : null;
                if (instance != null)
                {
                    this.ConfiguredOption.IsEnabled = true;
                }
            }
            if (compareSoruce == CompareSourceEnum.Startuplist)
            {
                iCheckSoftwareConfig.StartuplistType = instance;
                this.StartuplistOption.Info = instance == null ? string.Format(Culture.Strings.No_0_data_can_be_found_in_star, strCheckItem) : null;
                if (instance != null)
                {
                    this.StartuplistOption.IsEnabled = true;
                    // Only the startup list source is selected automatically. Selecting it also
                    // fires option_PropertyChanged, which already sets the visibility; the
                    // explicit assignment below produces the same value.
                    this.StartuplistOption.IsSelected = true;

                    this.TakeOverStartuplistCommand = new RelayCommand(async p =>
                    {
                        await TakeOver(CompareSourceEnum.Startuplist);
                    });
                    this.StartuplistDataVisibility = Visibility.Visible;
                }
            }
            // The online source is enabled but not selected, so its column stays as it was.
            if (compareSoruce == CompareSourceEnum.Online)
            {
                iCheckSoftwareConfig.OnlineType = instance;
                this.OnlineOption.Info = instance == null ? string.Format(Culture.Strings.No_online_0_data_can_be_found, strCheckItem) : null;
                if (instance != null)
                {
                    this.OnlineOption.IsEnabled = true;

                    this.TakeOverOnlineCommand = new RelayCommand(async p =>
                    {
                        await TakeOver(CompareSourceEnum.Online);
                    });
                }
            }
            if (compareSoruce == CompareSourceEnum.Database)
            {
                iCheckSoftwareConfig.DatabaseType = instance;
                // The database message is a fixed string and does not use the type label.
                this.DatabaseOption.Info = instance != null ? null : Culture.Strings.Not_found_in_database;
                if (instance != null)
                {
                    this.DatabaseOption.IsEnabled = true;

                    this.TakeOverDatabaseCommand = new RelayCommand(async p =>
                    {
                        await TakeOver(CompareSourceEnum.Database);
                    });
                }
            }
        }

        /// <summary>
        /// Builds result rows from the command list of dmCalc. CoE commands take precedence, and
        /// SoE commands are read only when CoE is null. Rows are appended, since the list is not
        /// cleared here. tcLogic is dereferenced for its culture, so it must not be null whenever a
        /// command is processed.
        /// </summary>
        protected void FillCompareResultItemsWithDMCalc<T>(DMCalc dmCalc, TwinCATLogic tcLogic, List<ParaData> _parameters, ICheckSoftwareConfig<T> iCheckSoftwareConfig)
        {
            if (dmCalc != null)
            {
                if (dmCalc.CoE != null)
                {
                    foreach (EthernCATSlaveMailboxCoEInitCmd initcmd in dmCalc.CoE.InitCmds)
                    {
                        CompareResultItem resultItem = new CompareResultItem(this);
                        // The name doubles as the lookup key in
                        // RefreshCompareResultItemsOnlineDataWithDMCalc, which rebuilds it with
                        // the same call.
                        string itemCommentName = GetName(initcmd, tcLogic, _parameters);
                        resultItem.Name = itemCommentName;
                        // Each column looks up the same Index and SubIndex in that source's
                        // container. A source without a container, or without CoE data, yields an
                        // empty string.
                        resultItem.ConfiguredData = this.GetDataString(initcmd, CompareSourceEnum.ScanedOrSelected, iCheckSoftwareConfig, _parameters, tcLogic.CurrentCulture);
                        resultItem.StartuplistData = this.GetDataString(initcmd, CompareSourceEnum.Startuplist, iCheckSoftwareConfig, _parameters, tcLogic.CurrentCulture);
                        resultItem.DatabaseData = this.GetDataString(initcmd, CompareSourceEnum.Database, iCheckSoftwareConfig, _parameters, tcLogic.CurrentCulture);
                        resultItem.OnlineData = this.GetDataString(initcmd, CompareSourceEnum.Online, iCheckSoftwareConfig, _parameters, tcLogic.CurrentCulture);

                        this.CompareResultItems.Add(resultItem);
                    }
                }
                else
                {
                    if (dmCalc.SoE != null)
                    {
                        foreach (DMEtherCATSlaveMailboxSoEInitCmd initcmd in dmCalc.SoE.InitCmds)
                        {
                            string itemCommentName = initcmd.Comment;
                            if (string.IsNullOrEmpty(itemCommentName)) //Fill with name of the idn
                            {
                                itemCommentName = SoE.GetIDNstr((ushort)initcmd.IDN);
                            }

                            // A command without sub-item paths gives a single row. Otherwise there
                            // is one row per path, named "comment(path)"; for example, comment
                            // "Speed" with path "2" gives "Speed(2)".
                            if (initcmd.SubItemPathList == null || initcmd.SubItemPathList.Count == 0)
                            {
                                CompareResultItem resultItem = new CompareResultItem(this);
                                resultItem.Name = itemCommentName;
                                resultItem.ConfiguredData = this.GetDataString(initcmd, CompareSourceEnum.ScanedOrSelected, null, iCheckSoftwareConfig, _parameters, tcLogic.CurrentCulture);
                                resultItem.StartuplistData = this.GetDataString(initcmd, CompareSourceEnum.Startuplist, null, iCheckSoftwareConfig, _parameters, tcLogic.CurrentCulture);
                                resultItem.DatabaseData = this.GetDataString(initcmd, CompareSourceEnum.Database, null, iCheckSoftwareConfig, _parameters, tcLogic.CurrentCulture);
                                resultItem.OnlineData = this.GetDataString(initcmd, CompareSourceEnum.Online, null, iCheckSoftwareConfig, _parameters, tcLogic.CurrentCulture);

                                this.CompareResultItems.Add(resultItem);
                            }
                            else
                            {
                                foreach (string subItemPath in initcmd.SubItemPathList)
                                {
                                    CompareResultItem resultItem = new CompareResultItem(this);
                                    resultItem.Name = string.Format("{0}({1})", itemCommentName, subItemPath);
                                    resultItem.ConfiguredData = this.GetDataString(initcmd, CompareSourceEnum.ScanedOrSelected, subItemPath, iCheckSoftwareConfig, _parameters, tcLogic.CurrentCulture);
                                    resultItem.StartuplistData = this.GetDataString(initcmd, CompareSourceEnum.Startuplist, subItemPath, iCheckSoftwareConfig, _parameters, tcLogic.CurrentCulture);
                                    resultItem.DatabaseData = this.GetDataString(initcmd, CompareSourceEnum.Database, subItemPath, iCheckSoftwareConfig, _parameters, tcLogic.CurrentCulture);
                                    resultItem.OnlineData = this.GetDataString(initcmd, CompareSourceEnum.Online, subItemPath, iCheckSoftwareConfig, _parameters, tcLogic.CurrentCulture);

                                    this.CompareResultItems.Add(resultItem);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Recomputes only OnlineData for rows that already exist. Each command's row name is
        /// rebuilt exactly as Fill builds it and matched with FirstOrDefault. Names with no row are
        /// skipped, and when two rows share a name only the first is updated.
        /// </summary>
        protected void RefreshCompareResultItemsOnlineDataWithDMCalc<T>(DMCalc dmCalc, TwinCATLogic tcLogic, List<ParaData> _parameters, ICheckSoftwareConfig<T> iCheckSoftwareConfig)
        {
            if (dmCalc != null)
            {
                if (dmCalc.CoE != null)
                {
                    foreach (EthernCATSlaveMailboxCoEInitCmd initcmd in dmCalc.CoE.InitCmds)
                    {
                        string itemCommentName = GetName(initcmd, tcLogic, _parameters);

                        CompareResultItem item = this.CompareResultItems.FirstOrDefault(p => p.Name == itemCommentName);

                        if (item != null)
                        {
                            item.OnlineData = this.GetDataString(initcmd, CompareSourceEnum.Online, iCheckSoftwareConfig, _parameters, tcLogic.CurrentCulture);
                        }
                    }
                }
                else if (dmCalc.SoE != null)
                {
                    foreach (DMEtherCATSlaveMailboxSoEInitCmd initcmd in dmCalc.SoE.InitCmds)
                    {
                        string itemCommentName = initcmd.Comment;
                        if (string.IsNullOrEmpty(itemCommentName)) //Fill with name of the idn
                        {
                            itemCommentName = SoE.GetIDNstr((ushort)initcmd.IDN);
                        }

                        if (initcmd.SubItemPathList == null || initcmd.SubItemPathList.Count == 0)
                        {
                            CompareResultItem item = this.CompareResultItems.FirstOrDefault(p => p.Name == itemCommentName);

                            if (item != null)
                            {
                                item.OnlineData = this.GetDataString(initcmd, CompareSourceEnum.Online, null, iCheckSoftwareConfig, _parameters, tcLogic.CurrentCulture);
                            }
                        }
                        else
                        {
                            foreach (string subItemPath in initcmd.SubItemPathList)
                            {
                                // This must match the "{0}({1})" format used when the rows were
                                // created, or the lookup finds nothing.
                                string subItemName = string.Format("{0}({1})", itemCommentName, subItemPath);

                                CompareResultItem item = this.CompareResultItems.FirstOrDefault(p => p.Name == subItemName);

                                if (item != null)
                                {
                                    item.OnlineData = this.GetDataString(initcmd, CompareSourceEnum.Online, subItemPath, iCheckSoftwareConfig, _parameters, tcLogic.CurrentCulture);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Asks the config for the instance of the given source. Only a DMCalContainer whose Calc
        /// has CoE data is searched; any other case returns an empty string, so that column shows
        /// blank.
        /// </summary>
        private string GetDataString<T>(EthernCATSlaveMailboxCoEInitCmd initcmdRef, CompareSourceEnum compareSourceEnum, ICheckSoftwareConfig<T> iCheckSoftwareConfig,
            List<ParaData> _parameters, System.Globalization.CultureInfo culture)
        {
            T instance = iCheckSoftwareConfig.GetCompareType(compareSourceEnum);

            if (instance != null && instance is DMCalContainer)
            {
                DMCalContainer dmCalContainer = instance as DMCalContainer;
                if (dmCalContainer.Calc != null && dmCalContainer.Calc.CoE != null)
                {
                    return this.GetDataString(initcmdRef, compareSourceEnum, dmCalContainer.Calc.CoE.InitCmds, _parameters, culture);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// The SoE counterpart of the CoE overload above. It needs a DMCalContainer whose Calc has
        /// SoE data, and returns an empty string otherwise.
        /// </summary>
        private string GetDataString<T>(EthernCATSlaveMailboxSoEInitCmd initcmdRef, CompareSourceEnum compareSourceEnum, string subItemPath, ICheckSoftwareConfig<T> iCheckSoftwareConfig,
            List<ParaData> _parameters, System.Globalization.CultureInfo culture)
        {
            T instance = iCheckSoftwareConfig.GetCompareType(compareSourceEnum);

            if (instance != null && instance is DMCalContainer)
            {
                DMCalContainer dmCalContainer = instance as DMCalContainer;
                if (dmCalContainer.Calc != null && dmCalContainer.Calc.SoE != null)
                {
                    return this.GetDataString(initcmdRef, compareSourceEnum, dmCalContainer.Calc.SoE.InitCmds, subItemPath, _parameters, culture);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Finds the source command with the same Index and SubIndex as the reference command. When
        /// a parameter description exists, the bytes are decoded into a clone, so the entries in
        /// _parameters are not written to.
        /// </summary>
        private string GetDataString(EthernCATSlaveMailboxCoEInitCmd initcmdRef, CompareSourceEnum compareSourceEnum, List<EthernCATSlaveMailboxCoEInitCmd> coeInitCmds, List<ParaData> _parameters, System.Globalization.CultureInfo culture)
        {
            EthernCATSlaveMailboxCoEInitCmd initcmd = coeInitCmds.FirstOrDefault(
                c => c.Index == initcmdRef.Index &&
                c.SubIndex == initcmdRef.SubIndex);
            if (initcmd != null && initcmd.Data != null && initcmd.Data.Value != null)
            {
                CoEData coeDataClone;
                CoEDataItem coeDataItemClone;
                this.CloneParaData(out coeDataClone, out coeDataItemClone, initcmd.Index, initcmd.SubIndex, _parameters);
                if (coeDataItemClone != null)
                {
                    // The value is always decoded into and read from the Startuplist slot of the
                    // clone, whichever source is being shown.
                    TwinCATLogic.SetParaValueWithInitCmd(coeDataClone, coeDataItemClone, initcmd, WhichValue.Startuplist, culture);
                    string v = coeDataItemClone.GetDisplayValue(WhichValue.Startuplist, culture.LCID, true, false);
                    // The online column uses the actual display unit (DisplayUnitAct), while every
                    // other source uses DisplayUnit.
                    string unitDisplay = compareSourceEnum == CompareSourceEnum.Online ? coeDataItemClone.DisplayUnitAct : coeDataItemClone.DisplayUnit;
                    return string.Format("{0} {1}", v, unitDisplay);
                }
                else
                {
                    // When no parameter description matches, the raw bytes are shown as hex
                    // without separators. For example, bytes 0x01, 0xA0 give "01-A0" from
                    // BitConverter and then "01A0".
                    return BitConverter.ToString(initcmd.Data.Value).Replace("-", string.Empty);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Finds the CoEData whose Index equals the parsed index string and clones it. The item
        /// output defaults to the whole clone. It is replaced by the list entry with the parsed
        /// subindex only when the subindex is non-empty, greater than zero and the clone is a list.
        /// That lookup returns null if no entry has the subindex. Both outputs stay null when
        /// _parameters is null or no CoEData matches.
        /// </summary>
        protected void CloneParaData(
            out CoEData coeDataClone, out CoEDataItem coeDataItemClone,
            string strIndex, string strSubIndex,
            List<ParaData> _parameters)
        {
            coeDataClone = null;
            coeDataItemClone = null;
            if (_parameters != null)
            {
                CoEData coeData = _parameters.FirstOrDefault(p => p.Index == Extra.ParseHexDecStringToInt(strIndex)) as CoEData;
                if (coeData != null)
                {
                    coeDataClone = coeData.Clone(null) as CoEData;
                    coeDataItemClone = coeDataClone;
                    int? nSubIndex = string.IsNullOrEmpty(strSubIndex) ? (int?)null : Extra.ParseHexDecStringToInt(strSubIndex);
                    // A subindex of "0", or an empty one, keeps the whole object as the item.
                    if (!string.IsNullOrEmpty(strSubIndex) && Extra.ParseHexDecStringToInt(strSubIndex) > 0 && coeDataClone.IsList)
                    {
                        coeDataItemClone = (CoEDataItem)coeDataClone.Items.FirstOrDefault(
                            p => ((CoEDataItem)p).SubIndex == nSubIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when the parameter has scalar Data or exactly two DataTable entries, and
        /// false otherwise. nameStr is rewritten only when a unit symbol is found. Scalar data
        /// gives "Name unit". A table gives "Name(axis, curve)", and one unit may be empty; for
        /// example, an axis in "s" with a unitless curve gives "Name(s, )".
        /// </summary>
        protected bool CheckNameAndUnit(DSParameterType para, ref string nameStr)
        {
            bool _exist = false;
            if (para.Data != null)
            {
                _exist = true;
                string resultUnit = DataSheetDataHelper.GetDisplayUnitInSymbol(para.Data.unitSiNumerator, para.Data.unitSiDenominator);

                if (!string.IsNullOrEmpty(resultUnit))
                {
                    nameStr = string.Format("{0} {1}", para.Name, resultUnit);
                }
            }
            else if (para.DataTable != null && para.DataTable.Length == 2)
            {
                _exist = true;
                ParameterTypeDataTable pTable = para.DataTable[0];
                string resultAxis = DataSheetDataHelper.GetDisplayUnitInSymbol(pTable.unitSiNumerator, pTable.unitSiDenominator);
                ParameterTypeDataTable pTable2 = para.DataTable[1];
                string resultCurve = DataSheetDataHelper.GetDisplayUnitInSymbol(pTable2.unitSiNumerator, pTable2.unitSiDenominator);
                if (!string.IsNullOrEmpty(resultAxis) || !string.IsNullOrEmpty(resultCurve))
                {
                    nameStr = para.Name.ToString() + string.Format("({0}, {1})", resultAxis, resultCurve);
                }
            }
            return _exist;
        }

        /// <summary>
        /// Works like the DSParameterType overload, but appends the units to the nameStr passed in
        /// instead of starting from a parameter name.
        /// </summary>
        protected bool CheckNameAndUnit(DataType data, DataTableType[] dataTable, ref string nameStr)
        {
            bool _exist = false;
            if (data != null)
            {
                _exist = true;
                string resultUnit = DataSheetDataHelper.GetDisplayUnitInSymbol(data.unitSiNumerator, data.unitSiDenominator);

                if (!string.IsNullOrEmpty(resultUnit))
                {
                    nameStr = string.Format("{0} {1}", nameStr, resultUnit);
                }
            }
            else if (dataTable != null && dataTable.Length == 2)
            {
                _exist = true;
                DataTableType pTable = dataTable[0];
                string resultAxis = DataSheetDataHelper.GetDisplayUnitInSymbol(pTable.unitSiNumerator, pTable.unitSiDenominator);
                DataTableType pTable2 = dataTable[1];
                string resultCurve = DataSheetDataHelper.GetDisplayUnitInSymbol(pTable2.unitSiNumerator, pTable2.unitSiDenominator);
                if (!string.IsNullOrEmpty(resultAxis) || !string.IsNullOrEmpty(resultCurve))
                {
                    nameStr = nameStr + string.Format("({0}, {1})", resultAxis, resultCurve);
                }
            }
            return _exist;
        }

        /// <summary>
        /// Builds the row name, which both Fill and Refresh use as the row key. The command comment
        /// is the base. When it holds the slot placeholders, they are replaced with the slot group
        /// and slot names of the cloned parameter in the current culture.
        /// </summary>
        protected string GetName(EthernCATSlaveMailboxCoEInitCmd initcmd, TwinCATLogic tcLogic, List<ParaData> _parameters)
        {
            string nameStr = initcmd.Comment;
            if (!string.IsNullOrEmpty(nameStr))
            {
                // The test looks for "[SG]" or "[SL", while the replacements below target "[SG]"
                // and "[SL]". Each replacement runs only when its name object is not null.
                if (nameStr.Contains("[SG]") || nameStr.Contains("[SL"))
                {
                    CoEData coeDataClone;
                    CoEDataItem coeDataItemClone;
                    this.CloneParaData(out coeDataClone, out coeDataItemClone, initcmd.Index, initcmd.SubIndex, _parameters);
                    if (coeDataClone != null)
                    {
                        if (coeDataClone.SlotGroupName != null)
                        {
                            nameStr = nameStr.Replace("[SG]", coeDataClone.SlotGroupName.GetCultureName(tcLogic.CurrentCulture.LCID));
                        }

                        if (coeDataClone.SlotName != null)
                        {
                            nameStr = nameStr.Replace("[SL]", coeDataClone.SlotName.GetCultureName(tcLogic.CurrentCulture.LCID));
                        }
                    }
                }
            }
            if (string.IsNullOrEmpty(nameStr))
            {
                CoEData coeDataClone2;
                CoEDataItem coeDataItemClone2;
                this.CloneParaData(out coeDataClone2, out coeDataItemClone2, initcmd.Index, initcmd.SubIndex, _parameters);
                if (coeDataClone2 != null && coeDataItemClone2 != null)
                {
                    // When the comment is empty, the parameter's display path is used; the name
                    // stays null or empty if the index or subindex is unknown.
                    nameStr = coeDataItemClone2.GetDisplayPath(tcLogic.CurrentCulture);
                }
            }
            return nameStr;
        }

        /// <summary>
        /// Finds SoE data by integer index, with no parsing, and clones it. An item is looked up
        /// only when a sub-item path is given; otherwise the item output stays null.
        /// </summary>
        protected void CloneParaData(
            out SoEData soeDataClone, out SoEDataItem soeDataItemClone,
            int nIdex, string subItemPath,
            List<ParaData> _parameters)
        {
            soeDataClone = null;
            soeDataItemClone = null;
            if (_parameters != null)
            {
                SoEData soeData = _parameters.FirstOrDefault(p => p.Index == nIdex) as SoEData;
                if (soeData != null)
                {
                    soeDataClone = soeData.Clone(null) as SoEData;
                    if (!string.IsNullOrEmpty(subItemPath))
                    {
                        // The SoE data item
                        soeDataItemClone = soeDataClone.LookupSubItem(subItemPath);
                    }
                }
            }
        }

        /// <summary>
        /// Finds the source command with the same IDN and drive number as the reference command. It
        /// decodes that command's bytes into a clone for that channel and formats "value unit". Any
        /// exception thrown during lookup or decoding is caught, and an empty string is returned.
        /// </summary>
        private string GetDataString(EthernCATSlaveMailboxSoEInitCmd initcmdRef, CompareSourceEnum compareSourceEnum, List<DMEtherCATSlaveMailboxSoEInitCmd> dmSoeInitCmds, string subItemPath, List<ParaData> _parameters, System.Globalization.CultureInfo culture)
        {
            try
            {
                int nChn = initcmdRef.DriveNo;

                EthernCATSlaveMailboxSoEInitCmd initcmd = (EthernCATSlaveMailboxSoEInitCmd)dmSoeInitCmds.FirstOrDefault(
                    s => s.IDN == initcmdRef.IDN && s.DriveNo == nChn);
                if (initcmd != null && initcmd.Data != null)
                {
                    SoEData soeDataClone;
                    SoEDataItem soeDataItemClone;
                    this.CloneParaData(out soeDataClone, out soeDataItemClone, initcmdRef.IDN, subItemPath, _parameters);
                    if (soeDataClone != null)
                    {
                        // The bytes are decoded into the Startuplist slot for the channel, and the
                        // display values below read that same slot.
                        soeDataClone.SetValueFromStartuplistBinaryArr(nChn, WhichValue.Startuplist, initcmd.Data, culture);
                        if (string.IsNullOrEmpty(subItemPath))
                        {
                            string v = soeDataClone.GetDisplayValue(nChn, WhichValue.Startuplist, culture.LCID, false);
                            // The online column uses the actual channel unit (GetChnUnitAct),
                            // while every other source uses GetChnUnit.
                            string unitDisplay = compareSourceEnum == CompareSourceEnum.Online ? soeDataClone.GetChnUnitAct(nChn) : soeDataClone.GetChnUnit(nChn);
                            return string.Format("{0} {1}", v, unitDisplay);
                        }
                        else
                        {
                            // When a path was given but no sub-item matched, the raw bytes are
                            // shown in hex, just as when no parameter description exists.
                            if(soeDataItemClone != null)
                            {
                                string v = soeDataItemClone.GetDisplayValue(nChn, WhichValue.Startuplist, culture.LCID, false);
                                string unitDisplay = compareSourceEnum == CompareSourceEnum.Online ? soeDataItemClone.GetChnUnitAct(nChn) : soeDataItemClone.GetChnUnit(nChn);
                                return string.Format("{0} {1}", v, unitDisplay);
                            }
                            else
                            {
                                return BitConverter.ToString(initcmd.Data).Replace("-", string.Empty);
                            }
                        }
                    }
                    else
                    {
                        return BitConverter.ToString(initcmd.Data).Replace("-", string.Empty);
                    }
                }
            }
            catch (Exception)
            {

            }

            return string.Empty;
        }

        /// <summary>
        /// Expects exactly two tables, axis then curve, and returns an empty string otherwise. Each
        /// axis entry becomes one line, followed by " | curve" when the curve has an entry at that
        /// position. There is no trailing newline. For example, axis [0, 1] with curve [5, 7] gives
        /// "0 | 5" and "1 | 7" on two lines.
        /// </summary>
        protected string GetParameterTypeDataTableString(DataTableType[] dataTables)
        {
            if (dataTables != null && dataTables.Length == 2)
            {
                StringBuilder resultBuilder = new StringBuilder();
                DataTableType axisInfo = dataTables[0];
                DataTableType curveInfo = dataTables[1];
                if (axisInfo != null && axisInfo.item != null)
                {
                    for (int i = 0; i < axisInfo.item.Length; i++)
                    {
                        resultBuilder.Append(axisInfo.item[i]);
                        if (curveInfo != null && curveInfo.item != null && i < curveInfo.item.Length)
                        {
                            resultBuilder.Append(" | ");
                            resultBuilder.Append(curveInfo.item[i]);
                        }
                        // The line break is added only between entries, so the last line ends
                        // without one.
                        if (i < axisInfo.item.Length - 1)
                        {
                            resultBuilder.AppendLine();
                        }
                    }
                }
                return resultBuilder.ToString();
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Builds the same layout as the DataTableType overload, but formats each number with the
        /// invariant culture, so 1.5 always prints with a dot.
        /// </summary>
        protected string GetParameterTypeDataTableString(ParameterTypeDataTable[] parameterTypeDataTable)
        {
            if (parameterTypeDataTable != null && parameterTypeDataTable.Length == 2)
            {
                StringBuilder resultBuilder = new StringBuilder();
                ParameterTypeDataTable axisInfo = parameterTypeDataTable[0];
                ParameterTypeDataTable curveInfo = parameterTypeDataTable[1];
                if (axisInfo != null && axisInfo.item != null)
                {
                    for (int i = 0; i < axisInfo.item.Length; i++)
                    {
                        // A curve shorter than the axis leaves the extra axis entries without a "
                        // | " part; extra curve entries are never printed.
                        resultBuilder.Append(axisInfo.item[i].ToString(System.Globalization.CultureInfo.InvariantCulture));
                        if (curveInfo != null && curveInfo.item != null && i < curveInfo.item.Length)
                        {
                            resultBuilder.Append(" | ");
                            resultBuilder.Append(curveInfo.item[i].ToString(System.Globalization.CultureInfo.InvariantCulture));
                        }
                        if (i < axisInfo.item.Length - 1)
                        {
                            resultBuilder.AppendLine();
                        }
                    }
                }
                return resultBuilder.ToString();
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
