/*
 * Backs a wizard step that maps scope channels to database table definitions. It keeps two trees:
 * a channel tree built from the project's charts and axis groups, and a tables tree whose
 * top-level table nodes hold column nodes. Init builds both trees and fills the tables per chart,
 * so each table starts with a synthetic timestamp column, channels with equal sample time share a
 * table, and a table is split when MaxColumnCount is reached. After that, selection events drive
 * editing: picking a table element copies its settings into bindable properties that write edits
 * back, and picking a channel remaps the selected column or appends a column to the selected
 * table. Counters on the channel nodes (NextIndex, NextDirection) are shared by the automatic fill
 * and the manual additions, and UpdateCanNext recomputes IsReady, which gates the Tables result.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Drawing;
using System.Windows.Input;

using TwinCAT.Measurement.WizardBase;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.Scope.API.Properties;
using TwinCAT.Scope2.Communications;
using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Measurement.Extensibility.Interop;


using TF6420DBSrv.Configuration.BaseObjects;

namespace TwinCAT.Measurement.Scope.API.Export
{
    public partial class DBCreateNewTablesVM : UserControlViewModelBase
    {
        /// <summary>
        /// Working set of allowed channels. InitChannelTree shows only channels in this list, and
        /// RefreshCurrentView adds to it and removes from it so that it matches the caller's latest
        /// list.
        /// </summary>
        private List<Channel> FilteredChannels;
        /// <summary>
        /// Synthetic channel created by InitTimeStampChannel. Every table built here gets a column
        /// mapped to it first, and RefreshCurrentView compares against this exact reference to spot
        /// tables that hold only the timestamp.
        /// </summary>
        private Channel TimeStampChannel;
        /// <summary>
        /// Source of the Chart, AxisGroup and Channel hierarchy that the channel tree mirrors.
        /// </summary>
        private ScopeProject Project;

        /// <summary>
        /// Decides MaxColumnCount in SetMaxColumnCount.
        /// </summary>
        private E_DatabaseType DataBaseType;
        private Version DBServerVersion;

        public DBCreateNewTablesVM(ScopeProject Project, List<Channel> Channels, E_DatabaseType DataBaseType, Version DBServerVersion)
            : base(Resource.DBCreateNewTablesVM_DBCreateNewTablesVM_Create_new_Table)
        {
            CanNext = true;
            functionality = 11;

            Btn_Remove = new RelayCommand((o) => { OnBtn_Remove(); });
            Btn_Reset = new RelayCommand((o) => { OnBtn_Reset(); });
            Btn_Add = new RelayCommand((o) => { OnBtn_Add(); });

            Btn_ResetTables = new RelayCommand((o) => { OnBtn_ResetTables(); });

            // ToList makes a new list, so the later Add and Remove calls in RefreshCurrentView do
            // not change the caller's list. A null Channels argument throws here, before Init
            // runs.
            FilteredChannels = Channels.ToList();
            this.Project = Project;
            this.DataBaseType = DataBaseType;
            this.DBServerVersion = DBServerVersion;

            // Init must run after the fields above are set, because it reads DataBaseType, Project
            // and FilteredChannels.
            Init();
        }

        /// <summary>
        /// Delegates with a zero version, the same placeholder that the two-argument
        /// RefreshCurrentView passes.
        /// </summary>
        public DBCreateNewTablesVM(ScopeProject Project, List<Channel> Channels, E_DatabaseType DataBaseType)
            : this(Project, Channels, DataBaseType, new Version(0, 0, 0, 0))
        {

        }

        protected override void SaveCurrentState()
        {
        }

        #region Channel and Table Selection

        /// <summary>
        /// Set only from TablesTreeVM's SelectedItemChanged event. The setter below ignores a
        /// repeated value, so re-selecting the same node does not refresh the bound properties.
        /// </summary>
        IScrollData _SelectedTablesElement;
        private IScrollData SelectedTablesElement
        {
            get { return _SelectedTablesElement; }
            set
            {
                if (value != _SelectedTablesElement)
                {
                    // The before-change hook runs only when something was selected before, and it
                    // runs while the old element is still stored.
                    if (_SelectedTablesElement != null)
                    {
                        OnBeforeSelectedTablesElementChanged();
                    }
                    _SelectedTablesElement = value;
                    OnSelectedTablesElementChanged();
                }
            }
        }

        private void OnBeforeSelectedTablesElementChanged()
        {
        }

        /// <summary>
        /// Copies the chosen table element into the bindable editor properties. Several of those
        /// setters write back into the element (SelectedIndex, SelectedComboBoxItem,
        /// SelectedColumnName), but they write back the values just read, so a plain selection
        /// leaves the column unchanged.
        /// </summary>
        private void OnSelectedTablesElementChanged()
        {
            IScrollData selectedItem = SelectedTablesElement;
            if (selectedItem is MapColumnScrollData2 mapedChannel2)
            {
                ColumnRenameEnabled = true;

                // Index editing applies only to array channels, and direction editing only to
                // multidimensional channels. MaximumIndex bounds the index the user can pick.
                CouldSelectIndex = mapedChannel2.MapedChannel.IsArrayChannel();
                MaximumIndex = mapedChannel2.MapedChannel.GetMaxIndex();
                SelectedIndex = mapedChannel2.Index;
                CouldSelectDirection = mapedChannel2.MapedChannel.IsMultiDimensionalChannel();
                // Shows the column's current direction, then enables only the X/Y/Z entries that
                // the mapped channel contains, so the user cannot switch to a direction the
                // channel lacks.
                SelectedComboBoxItem = ComboBoxItemCollection.FirstOrDefault(x => x.Direction == mapedChannel2.Direction);
                foreach (var item in ComboBoxItemCollection)
                {
                    item.Enabled = mapedChannel2.MapedChannel.ContainsDirection(item.Direction);
                }
                SelectedColumnName = mapedChannel2.ColumnName;

                // Finds the channel node by reference, not by name, and selects it so that the
                // channel tree mirrors the column. If the mapped channel is not in the tree (for
                // example, it was removed by RefreshCurrentView), the channel selection is cleared
                // instead.
                ChannelScrollData2 channelScrollData = ChannelsTreeVM.DataList.GetAllScrollData<ChannelScrollData2>().FirstOrDefault(x => ReferenceEquals(x.Data, mapedChannel2.MapedChannel));
                if (channelScrollData == null)
                {
                    ChannelsTreeVM.SelectedItem = null;
                }
                else
                {
                    ChannelsTreeVM.SelectTreeNode(channelScrollData);
                }
            }
            else if (SelectedTablesElement is MapTableScrollData2 mapedTable2)
            {
                ColumnRenameEnabled = true;

                CouldSelectIndex = false;
                CouldSelectDirection = false;
                // For a table, the rename box edits the table title. OnSelectedColumnNameChanged
                // writes back to the table's Data.Title.
                SelectedColumnName = mapedTable2.Data.Title;
                ChannelsTreeVM.SelectedItem = null;
            }
            else
            {
                // Nothing editable is selected. SelectedColumnName keeps its last text, but edits
                // to it reach no element, because OnSelectedColumnNameChanged matches neither node
                // type.
                ColumnRenameEnabled = false;

                CouldSelectIndex = false;
                CouldSelectDirection = false;
                ChannelsTreeVM.SelectedItem = null;
            }
        }

        public bool CouldSelectIndex
        {
            get { return _CouldSelectIndex; }
            set
            {
                if (value != _CouldSelectIndex)
                {
                    RaisePropertyChanging("CouldSelectIndex");
                    _CouldSelectIndex = value;
                    RaisePropertyChanged("CouldSelectIndex");
                }
            }
        }

        public bool CouldSelectDirection
        {
            get { return _CouldSelectDirection; }
            set
            {
                if (value != _CouldSelectDirection)
                {
                    RaisePropertyChanging("CouldSelectDirection");
                    _CouldSelectDirection = value;
                    RaisePropertyChanged("CouldSelectDirection");
                }
            }
        }

        bool _CouldSelectIndex;
        bool _CouldSelectDirection;

        public double SelectedIndex
        {
            get { return _SelectedIndex; }
            set
            {
                if (value != _SelectedIndex)
                {
                    RaisePropertyChanging("SelectedIndex");
                    _SelectedIndex = value;
                    RaisePropertyChanged("SelectedIndex");
                    OnSelectedIndexChanged();
                }
            }
        }

        private void OnSelectedIndexChanged()
        {
            if (SelectedTablesElement is MapColumnScrollData2 mapColumnScrollData)
            {
                // The cast truncates toward zero, so a bound value of 2.7 stores index 2.
                mapColumnScrollData.Index = (int)SelectedIndex;
            }
        }

        public double MaximumIndex
        {
            get { return _MaximumIndex; }
            set
            {
                if (value != _MaximumIndex)
                {
                    RaisePropertyChanging("MaximumIndex");
                    _MaximumIndex = value;
                    RaisePropertyChanged("MaximumIndex");
                }
            }
        }

        double _SelectedIndex;
        double _MaximumIndex;

        ObservableCollection<DataUsageComboBoxItem> _ComboBoxItemCollection;
        public ObservableCollection<DataUsageComboBoxItem> ComboBoxItemCollection
        {
            get { return _ComboBoxItemCollection; }
            set
            {
                if (value != _ComboBoxItemCollection)
                {
                    RaisePropertyChanging("ComboBoxItemCollection");
                    _ComboBoxItemCollection = value;
                    RaisePropertyChanged("ComboBoxItemCollection");
                }
            }
        }

        DataUsageComboBoxItem _SelectedComboBoxItem;
        public DataUsageComboBoxItem SelectedComboBoxItem
        {
            get { return _SelectedComboBoxItem; }
            set
            {
                if (value != _SelectedComboBoxItem)
                {
                    RaisePropertyChanging("SelectedComboBoxItem");
                    _SelectedComboBoxItem = value;
                    RaisePropertyChanged("SelectedComboBoxItem");
                    OnSelectedComboBoxItemChanged();
                }
            }
        }

        private void OnSelectedComboBoxItemChanged()
        {
            if (SelectedComboBoxItem != null)
            {
                if (SelectedTablesElement is MapColumnScrollData2 mapColumnData)
                {
                    // When GetDataType returns VOID for the chosen direction, the column keeps its
                    // previous DataType and Direction and only the combo box selection changes.
                    Scope2DataType dataType = mapColumnData.MapedChannel.GetDataType(SelectedComboBoxItem.Direction);
                    if (dataType != Scope2DataType.VOID)
                    {
                        mapColumnData.DataType = dataType;
                        mapColumnData.Direction = SelectedComboBoxItem.Direction;
                    }
                }
            }
        }
        #endregion

        #region Tree ViewModel
        private ListScrollControlVM _ChannelsTreeVM;
        private ListScrollControlVM _TablesTreeVM;
        
        /// <summary>Selection tree for Channels</summary>
        public ListScrollControlVM ChannelsTreeVM
        {
            get { return _ChannelsTreeVM; }
            set
            {
                if (value != _ChannelsTreeVM)
                {
                    RaisePropertyChanging("ChannelsTreeVM");
                    _ChannelsTreeVM = value;
                    RaisePropertyChanged("ChannelsTreeVM");
                }
            }
        }

        /// <summary>Selection tree for Tables</summary>
        public ListScrollControlVM TablesTreeVM
        {
            get { return _TablesTreeVM; }
            set
            {
                if (value != _TablesTreeVM)
                {
                    RaisePropertyChanging("TablesTreeVM");
                    _TablesTreeVM = value;
                    RaisePropertyChanged("TablesTreeVM");
                }
            }
        }
        #endregion

        #region Table Buttons
        /// <summary>
        /// The command properties store the value without raising change notifications. They are
        /// assigned once in the constructor.
        /// </summary>
        ICommand _Btn_Add;
        public ICommand Btn_Add
        {
            get { return _Btn_Add; }
            set
            {
                if (this._Btn_Add != value)
                {
                    this._Btn_Add = value;
                }
            }
        }

        /// <summary>
        /// GetTableName yields "NewTable", then "NewTable_1", "NewTable_2" and so on. Names already
        /// used by a top-level table are skipped. For example, with TableIndex 0 and an existing
        /// "NewTable", the loop settles on "NewTable_1" and TableIndex ends at 2.
        /// </summary>
        private void OnBtn_Add()
        {
            string TableName;
            do
            {
                TableName = GetTableName();
            }
            while (IsUsedTableName(TableName));

            // The new table is selected, so a following channel click adds columns to it.
            TablesTreeVM.SelectTreeNode(AddTable(TableName));
        }

        /// <summary>
        /// Appends a top-level table whose first column maps TimeStampChannel as UINT64. If Name is
        /// taken, it tries "Name_1", "Name_2" and so on. ChannelsTreeVM_SelectedItemChanged uses
        /// this to spill into a new table: a full "Chart_1" yields "Chart_1_1" when that name is
        /// free.
        /// </summary>
        private MapTableScrollData2 AddTable(string Name)
        {
            string TableName = Name;
            int i = 1;
            while (IsUsedTableName(TableName))
            {
                TableName = string.Format("{0}_{1}", Name, i++);
            }

            MapTableScrollData2 mapTable = new MapTableScrollData2(new DataBaseTableDefinition() { Title = TableName }, MaxColumnCount);
            MapColumnScrollData2 mapColumn = new MapColumnScrollData2(
                new DataBaseColumnDefintion(TimeStampChannel.Name, ""),
                Scope2DataType.UINT64)
            {
                MapedChannel = TimeStampChannel
            };
            mapTable.Children.Add(mapColumn);
            TablesTreeVM.DataList.Add(mapTable);
            // A manually added table can change readiness at once. The IScrollData overload used
            // during InitTablesList does not call this.
            UpdateCanNext();
            return mapTable;
        }

        private string GetTableName()
        {
            string TableName = TableIndex == 0 ? "NewTable" : string.Format("NewTable_{0}", TableIndex);
            TableIndex++;
            return TableName;
        }

        /// <summary>
        /// Only grows. Neither reset command sets it back, so after a reset the next default name
        /// continues the sequence.
        /// </summary>
        int TableIndex = 0;

        private bool IsUsedTableName(string Name)
        {
            // Looks only at top-level entries of the tables tree and compares titles exactly,
            // including case.
            return TablesTreeVM.DataList.OfType<MapTableScrollData>().Any(x => x.Data.Title == Name);
        }

        ICommand _Btn_Remove;
        public ICommand Btn_Remove
        {
            get { return _Btn_Remove; }
            set
            {
                if (this._Btn_Remove != value)
                {
                    this._Btn_Remove = value;
                }
            }
        }

        private void OnBtn_Remove()
        {
            if (SelectedTablesElement != null)
            {
                // The neighbour is looked up while the element is still in the tree, so the
                // selection can move there after removal. Removal goes through the element's
                // parent collection, so it works for a whole table as well as for a single column
                // inside one.
                IScrollData nextScrollData = TablesTreeVM.DataList.GetNextScrollData(SelectedTablesElement);
                TablesTreeVM.DataList.GetParent(SelectedTablesElement).Remove(SelectedTablesElement);
                TablesTreeVM.SelectTreeNode(nextScrollData);
                UpdateCanNext();
            }
        }

        ICommand _Btn_Reset;
        public ICommand Btn_Reset
        {
            get { return _Btn_Reset; }
            set
            {
                if (this._Btn_Reset != value)
                {
                    this._Btn_Reset = value;
                }
            }
        }

        private void OnBtn_Reset()
        {
            // Resets only the per-channel counters, so the next column made from a channel starts
            // again at index 0 and direction X. Existing tables and columns stay as they are.
            foreach (ChannelScrollData2 scrollData2 in ChannelsTreeVM.DataList.GetAllScrollData<ChannelScrollData2>())
            {
                scrollData2.NextIndex = 0;
                scrollData2.NextDirection = DataUsage.X;
            }
        }

        ICommand _Btn_ResetTables;
        public ICommand Btn_ResetTables
        {
            get { return _Btn_ResetTables; }
            set
            {
                if (this._Btn_ResetTables != value)
                {
                    this._Btn_ResetTables = value;
                }
            }
        }

        private void OnBtn_ResetTables()
        {
            // The counters must be reset before rebuilding, because AddChannelToTable starts
            // numbering from NextIndex and NextDirection. Without the reset, rebuilt columns would
            // continue from the old values.
            foreach (ChannelScrollData2 scrollData2 in ChannelsTreeVM.DataList.GetAllScrollData<ChannelScrollData2>())
            {
                scrollData2.NextIndex = 0;
                scrollData2.NextDirection = DataUsage.X;
            }
            TablesTreeVM.DataList.Clear();
            InitTablesList();
        }

        string _SelectedColumnName;
        public string SelectedColumnName
        {
            get { return _SelectedColumnName; }
            set
            {
                if (value != _SelectedColumnName)
                {
                    RaisePropertyChanging("SelectedColumnName");
                    _SelectedColumnName = value;
                    RaisePropertyChanged("SelectedColumnName");
                    OnSelectedColumnNameChanged();
                }
            }
        }

        private void OnSelectedColumnNameChanged()
        {
            // Writes to whatever TablesTreeVM currently reports as selected: a column's title or a
            // table's title.
            if (TablesTreeVM.SelectedItem is MapColumnScrollData2 mapColumnScrollData2)
            {
                mapColumnScrollData2.Data.Title = SelectedColumnName;
            }
            else if (TablesTreeVM.SelectedItem is MapTableScrollData2 mapTable2)
            {
                mapTable2.Data.Title = SelectedColumnName;
            }
        }

        bool _ColumnRenameEnabled;
        public bool ColumnRenameEnabled
        {
            get { return _ColumnRenameEnabled; }
            set
            {
                if (value != _ColumnRenameEnabled)
                {
                    RaisePropertyChanging("ColumnRenameEnabled");
                    _ColumnRenameEnabled = value;
                    RaisePropertyChanged("ColumnRenameEnabled");
                }
            }
        }

        #endregion

        /// <summary>Generierte Tabellen</summary>
        public List<DataBaseTableDefinition> Tables
        {
            get
            {
                // Returns definitions only while IsReady. Otherwise it returns a new empty list,
                // so callers never get a partial mapping. Each top-level table node builds its own
                // definition via CreateTableDefintion.
                if (IsReady)
                    return TablesTreeVM.DataList.OfType<MapTableScrollData2>().Select(x => x.CreateTableDefintion()).ToList();
                return new List<DataBaseTableDefinition>
                {
                };
            }
        }

        #region Init
        private void Init()
        {
            // The order matters. MaxColumnCount must be known before tables are filled,
            // TimeStampChannel must exist before either tree uses it, and InitLists builds the
            // channel tree before the tables tree because InitTablesList reads the channel tree.
            SetMaxColumnCount();
            InitTimeStampChannel();
            InitLists();
        }

        private void InitTimeStampChannel()
        {
            // The timestamp channel is built in memory with a UINT64 acquisition and is not part
            // of Project. Tables reference it through MapedChannel.
            TimeStampChannel = new Channel(new AdsAcquisition
            {
                DataType = Scope2DataType.UINT64,
                SampleTime = uint.MaxValue
            })
            {
                Name = "TimeStamp",
                DisplayColor = Color.Blue
            };
        }

        private void InitLists()
        {
            // The combo box items must exist before any selection handler runs, because
            // OnSelectedTablesElementChanged searches them.
            InitComboBox();
            InitChannelTree();
            InitTablesTree();
        }

        private void InitChannelTree()
        {
            ChannelsTreeVM = new ListScrollControlVM();
            ChannelsTreeVM.SelectedItemChanged += ChannelsTreeVM_SelectedItemChanged;
            // The timestamp node sits at the top level, outside any chart. InitTablesList walks
            // only chart nodes, so it never becomes a data column automatically, but the user can
            // still click it to add it to a table.
            ChannelsTreeVM.DataList.Add(new ChannelScrollData2(TimeStampChannel));
            foreach (Chart chart in Project.SubMember.OfType<Chart>())
            {
                int ChartValueCount = 0;
                ChartScrollData chartScrollData = new ChartScrollData(chart);
                foreach (AxisGroup axisGroup in chart.SubMember.OfType<AxisGroup>())
                {
                    int AxisValueCount = 0;
                    AxisScrollData axisScrollData = new AxisScrollData(axisGroup);

                    foreach (Channel channel in axisGroup.SubMember.OfType<Channel>())
                    {
                        // A channel is listed only if it is enabled, has at least one acquisition
                        // and is in FilteredChannels.
                        if (channel.Enabled && channel.AcquisitionCount > 0 && FilteredChannels.Contains(channel))
                        {
                            ChannelScrollData2 channelScrollData = new ChannelScrollData2(channel);
                            axisScrollData.Children.Add(channelScrollData);
                            ChartValueCount += 1;
                            AxisValueCount += 1;
                        }
                    }
                    // Axis groups and charts with no listed channel are left out. A chart whose
                    // two axes hold qualifying channels on only one axis therefore shows a single
                    // axis node.
                    if (AxisValueCount > 0)
                    {
                        chartScrollData.Children.Add(axisScrollData);
                    }
                }
                if (ChartValueCount > 0)
                    ChannelsTreeVM.DataList.Add(chartScrollData);
            }
        }

        private void InitTablesTree()
        {
            // The selection handler is attached before the list is filled, so the SelectElement
            // call at the end of InitTablesList already reaches SelectedTablesElement.
            TablesTreeVM = new ListScrollControlVM();
            TablesTreeVM.SelectedItemChanged += TablesTreeVM_SelectedItemChanged;
            InitTablesList();
        }

        /// <summary>
        /// Builds default tables chart by chart. Within a chart, each channel's columns go into an
        /// open table with the same sample time. New tables are named after the cleaned chart name
        /// and made unique across all charts of this call, for example "Chart_1", then "Chart_1_1".
        /// </summary>
        private void InitTablesList()
        {
            // Remembers the timestamp column of the first table created, so it can be selected
            // when the build finishes.
            MapColumnScrollData2 firstColumn = null;
            List<string> TableNames = new List<string>();

            foreach (ChartScrollData chartData in ChannelsTreeVM.DataList.OfType<ChartScrollData>())
            {
                List<MapTableScrollData2> Tables = new List<MapTableScrollData2>();

                foreach (ChannelScrollData2 channelData in chartData.GetAllScrollData<ChannelScrollData2>())
                {
                    // The target table is chosen once per channel and only among tables of the
                    // current chart. For example, channels at 1 ms, 1 ms and 10 ms in chart "Axis"
                    // yield table "Axis" with two data columns and table "Axis_1" with one.
                    MapTableScrollData2 table = Tables.FirstOrDefault(x => x.Children.Count < MaxColumnCount && x.SampleTime == channelData.Data.GetSampleTime());
                    // AddChannelToTable is a lazy iterator, so each column advances the channel
                    // node's counters only when this loop asks for it.
                    foreach (MapColumnScrollData2 column in AddChannelToTable(channelData))
                    {
                        if (table == null)
                        {
                            string cleanedName = RemoveIllegalCharacters(chartData.Data.Name);
                            string TableName = cleanedName;
                            int j = 1;
                            while (TableNames.Contains(TableName))
                            {
                                TableName = string.Format("{0}_{1}", cleanedName, j++);
                            }

                            table = new MapTableScrollData2(new DataBaseTableDefinition() { Title = TableName }, MaxColumnCount);
                            MapColumnScrollData2 timestampColumn = new MapColumnScrollData2(
                                new DataBaseColumnDefintion(TimeStampChannel.Name, ""), Scope2DataType.UINT64)
                            {
                                MapedChannel = TimeStampChannel
                            };
                            table.Children.Add(timestampColumn);
                            // Only the first timestamp column ever created is kept.
                            if (firstColumn == null) firstColumn = timestampColumn;
                            TableNames.Add(TableName);
                            Tables.Add(table);
                        }

                        // The title is made unique within the target table. Two channels named
                        // "Pos" in one table become "Pos" and "Pos_1".
                        column.Data.Title = GetFreeColumnName(column.Data.Title, table);
                        table.Children.Add(column);
                        // MaxColumnCount includes the timestamp column, so at 256 a table holds
                        // the timestamp plus 255 data columns. Setting table to null makes the
                        // next column of the same channel open a new table.
                        if (table.Children.Count == MaxColumnCount) table = null;
                    }
                }
                // Tables reach the tree only after the whole chart is processed, in the order they
                // were created.
                foreach (MapTableScrollData2 table in Tables)
                {
                    AddTable(table);
                }
            }
            // With no charts or no channels, firstColumn stays null and that null is passed to
            // SelectTreeNode.
            SelectElement(firstColumn);

            // Initialized switches on here, so UpdateCanNext cannot report readiness until the
            // first build has finished.
            Initialized = true;
            UpdateCanNext();
        }

        private void AddTable(IScrollData Table)
        {
            TablesTreeVM.DataList.Add(Table);
        }

        private bool Initialized;
        /// <summary>
        /// Starts at the default and is changed only by SetMaxColumnCount.
        /// </summary>
        private int MaxColumnCount = MaxDefaultColumnCount;
        /// <summary>
        /// All three limits equal 256, so the database type does not currently change the column
        /// limit.
        /// </summary>
        private const int MaxMSServerColumnCount = 256;
        private const int MaxASCIIColumnCount = 256;
        private const int MaxDefaultColumnCount = 256;

        private void SelectElement(IScrollData Element)
        {
            TablesTreeVM.SelectTreeNode(Element);
        }

        /// <summary>
        /// Yields the columns for one channel. A multidimensional channel gets a "Name_X" style
        /// column per direction, an array channel gets "Name_3" style columns per index, and any
        /// other channel gets one column. Each pass takes the node's counter and then increments
        /// it.
        /// </summary>
        private IEnumerable<MapColumnScrollData2> AddChannelToTable(ChannelScrollData2 channel)
        {
            if (channel.Data.IsMultiDimensionalChannel())
            {
                DataUsage lastDirection;
                do
                {
                    // The loop ends once NextDirection, after the increment, is no longer greater
                    // than the direction just used. How many columns one channel yields therefore
                    // depends on how ChannelScrollData2 advances and bounds NextDirection.
                    lastDirection = channel.NextDirection++;
                    string columnName = RemoveIllegalCharacters(string.Format("{0}_{1}", channel.Data.Name, lastDirection));
                    yield return new MapColumnScrollData2(new DataBaseColumnDefintion(channel.Data.Name, columnName), channel.Data.GetDataType(lastDirection))
                    {
                        MapedChannel = channel.Data,
                        Direction = lastDirection
                    };
                }
                while (lastDirection < channel.NextDirection);
            }
            else if (channel.Data.IsArrayChannel())
            {
                int lastIndex;
                do
                {
                    // The array loop uses the same rule with NextIndex. The current NextDirection
                    // is passed as text and as the data-type selector but is not advanced here.
                    lastIndex = channel.NextIndex++;
                    string columnName = RemoveIllegalCharacters(string.Format("{0}_{1}", channel.Data.Name, lastIndex));
                    yield return new MapColumnScrollData2(new DataBaseColumnDefintion(channel.Data.Name, channel.NextDirection.ToString(), columnName), channel.Data.GetDataType(channel.NextDirection))
                    {
                        MapedChannel = channel.Data,
                        Index = lastIndex
                    };
                }
                while (lastIndex < channel.NextIndex);
            }
            else
            {
                // For a plain channel, the counters are read but not changed.
                string columnName = RemoveIllegalCharacters(channel.Data.Name);
                yield return new MapColumnScrollData2(new DataBaseColumnDefintion(channel.Data.Name, columnName), channel.Data.GetDataType(channel.NextDirection))
                {
                    MapedChannel = channel.Data
                };
            }
        }

        private string RemoveIllegalCharacters(string Title)
        {
            // Whitespace first becomes underscores, then anything other than letters, digits,
            // underscore or dot is dropped. For example, "Motor Speed [rpm]" becomes
            // "Motor_Speed_[rpm]" and then "Motor_Speed_rpm".
            return Regex.Replace(Regex.Replace(Title, "[\\s]", "_"), "[^a-zA-Z0-9_\\.]", "");
        }

        /// <summary>
        /// Suffixes are always built from the original Title, not stacked. If "Pos" and "Pos_1"
        /// exist, the result is "Pos_2". All column nodes returned by the table's GetAllScrollData
        /// are compared by exact title.
        /// </summary>
        private string GetFreeColumnName(string Title, MapTableScrollData2 table)
        {
            string newTitle = Title;
            int j = 0;
            while (table.GetAllScrollData<MapColumnScrollData2>().Any(x => x.Data.Title == newTitle))
            {
                newTitle = string.Format("{0}_{1}", Title, ++j);
            }
            return newTitle;
        }

        private void InitComboBox()
        {
            // X, Y and Z are listed in that order. OnSelectedTablesElementChanged enables each
            // item per selected column.
            ComboBoxItemCollection = new ObservableCollection<DataUsageComboBoxItem>
            {
                new DataUsageComboBoxItem(DataUsage.X),
                new DataUsageComboBoxItem(DataUsage.Y),
                new DataUsageComboBoxItem(DataUsage.Z)
            };
        }
        #endregion

        #region EventHandling For Tree Views
        private void TablesTreeVM_SelectedItemChanged(object sender, ScrollDataEventArgs e)
        {
            // All table-tree selection changes, including programmatic SelectTreeNode calls, go
            // through the SelectedTablesElement setter.
            SelectedTablesElement = e.value;
        }

        private void ChannelsTreeVM_SelectedItemChanged(object sender, ScrollDataEventArgs e)
        {
            // A channel click edits the tables tree. With a column selected, it remaps that
            // column. With a table selected, it appends a new column for the clicked channel.
            // Clicks on chart or axis nodes are ignored.
            if (e.value is ChannelScrollData2 channelData)
            {
                if (TablesTreeVM.SelectedItem is MapColumnScrollData2 mapedChannel)
                {
                    Channel oldChannel = mapedChannel.MapedChannel;
                    mapedChannel.MapedChannel = channelData.Data;
                    // If the click only mirrors the column's current channel (as
                    // OnSelectedTablesElementChanged does), old and new are the same and no
                    // counter advances. Otherwise the column takes the channel's next index and
                    // next direction, and both counters increment.
                    if (oldChannel != mapedChannel.MapedChannel)
                    {
                        mapedChannel.Index = channelData.NextIndex++;
                        mapedChannel.Direction = channelData.NextDirection++;
                        mapedChannel.DataType = channelData.Data.GetDataType(mapedChannel.Direction);
                    }
                    // Refreshes the editor properties, because index range, direction availability
                    // and data type may differ for the new channel.
                    OnSelectedTablesElementChanged();
                }
                else if (TablesTreeVM.SelectedItem is MapTableScrollData2 mapedTable)
                {
                    MapTableScrollData2 lastMapedTable = mapedTable;

                    // A full table is not extended. A fresh table with its own timestamp column
                    // takes the new column instead.
                    if (mapedTable.Children.Count >= MaxColumnCount)
                    {
                        lastMapedTable = AddTable(lastMapedTable.Data.Title);
                    }
                    // Here the array case is tested before the multidimensional case, while
                    // AddChannelToTable tests them in the reverse order. A channel reporting both
                    // gets a different column kind on the two paths.
                    if (channelData.Data.IsArrayChannel())
                    {
                        int index = channelData.NextIndex++;
                        string columnName = GetFreeColumnName(RemoveIllegalCharacters(string.Format("{0}_{1}", channelData.Data.Name, index)), lastMapedTable);
                        lastMapedTable.Children.Add(new MapColumnScrollData2(new DataBaseColumnDefintion(channelData.Data.Name, columnName), channelData.Data.GetDataType(channelData.NextDirection))
                        {
                            MapedChannel = channelData.Data,
                            Index = index
                        });
                    }
                    else if (channelData.Data.IsMultiDimensionalChannel())
                    {
                        DataUsage direction = channelData.NextDirection++;
                        string columnName = GetFreeColumnName(RemoveIllegalCharacters(string.Format("{0}_{1}", channelData.Data.Name, direction)), lastMapedTable);
                        lastMapedTable.Children.Add(new MapColumnScrollData2(new DataBaseColumnDefintion(channelData.Data.Name, columnName), channelData.Data.GetDataType(direction))
                        {
                            MapedChannel = channelData.Data,
                            Direction = direction
                        });
                    }
                    else
                    {
                        string columnName = GetFreeColumnName(RemoveIllegalCharacters(channelData.Data.Name), lastMapedTable);
                        lastMapedTable.Children.Add(new MapColumnScrollData2(new DataBaseColumnDefintion(channelData.Data.Name, columnName), channelData.Data.GetDataType(channelData.NextDirection))
                        {
                            MapedChannel = channelData.Data
                        });
                    }
                    // Clears the channel selection after adding. The table selection moves only
                    // when a new table was created, so further clicks keep filling the newest
                    // table.
                    ChannelsTreeVM.SelectedItem = null;
                    if (lastMapedTable != mapedTable)
                    {
                        TablesTreeVM.SelectTreeNode(lastMapedTable);
                    }
                }
                UpdateCanNext();
            }
        }

        private void UpdateCanNext()
        {
            // Ready means the first build has finished, the tables tree has at least one top-level
            // entry, and no table reports a MapingStatus other than OK.
            IsReady = Initialized
               && TablesTreeVM.DataList.Count > 0
               && !TablesTreeVM.DataList.OfType<MapTableScrollData2>().Any(x => x.MapingStatus != Status.OK);
        }

        private void SetMaxColumnCount()
        {
            int oldMaxColumnCount = MaxColumnCount;

            // Database types not listed keep the current value, which starts at
            // MaxDefaultColumnCount.
            switch (DataBaseType)
            {
                case E_DatabaseType.SQLite:
                    MaxColumnCount = MaxASCIIColumnCount;
                    break;
                case E_DatabaseType.MS_Server:
                    MaxColumnCount = MaxMSServerColumnCount;
                    break;
            }

            // Existing tables are updated only when the limit actually changes. During
            // construction TablesTreeVM is still null, so this step is skipped there.
            if (oldMaxColumnCount != MaxColumnCount && TablesTreeVM != null)
            {
                foreach (MapTableScrollData2 childTable in TablesTreeVM.DataList.OfType<MapTableScrollData2>())
                {
                    childTable.MaxColumnCount = MaxColumnCount;
                }
            }
        }
        #endregion

        internal void RefreshCurrentView(List<Channel> FilteredChannels, E_DatabaseType DataBaseType, Version DBServerVersion)
        {
            // The limit is updated before channels are reconciled, so any column added later uses
            // the new limit.
            this.DataBaseType = DataBaseType;
            this.DBServerVersion = DBServerVersion;
            SetMaxColumnCount();
            RefreshCurrentView(FilteredChannels);
        }
        internal void RefreshCurrentView(List<Channel> FilteredChannels, E_DatabaseType DataBaseType)
        {
            // Passes the same zero version as the three-argument constructor.
            RefreshCurrentView(FilteredChannels, DataBaseType, new Version(0, 0, 0, 0));
        }

        /// <summary>
        /// Update WizardStep to add new inserted channels and to remove deleted channels
        /// </summary>
        /// <param name="FilteredChannels">List of allowed channels</param>
        internal void RefreshCurrentView(List<Channel> FilteredChannels)
        {
            //Remove deleted Channels
            List<Channel> remove = new List<Channel>();//Collection of current Channels not longer allowed
            // Collects tables that lost columns, so that only those tables are checked for
            // emptiness afterwards.
            List<MapTableScrollData2> changedTable = new List<MapTableScrollData2>();
            // The loop enumerates this.FilteredChannels lazily. Removals from it are therefore
            // deferred to the later loop, because changing the list during enumeration would
            // throw.
            foreach (Channel channel in this.FilteredChannels.Where(x => !FilteredChannels.Contains(x)))//Go through all current Channels not longer allowed
            {
                List<MapColumnScrollData2> Channels = null;
                // Each removed channel's columns are taken out of every top-level table. ToList
                // materializes the matches before removal, so Children is not changed while being
                // enumerated.
                foreach (MapTableScrollData2 table in TablesTreeVM.DataList)
                {
                    Channels = table.Children.OfType<MapColumnScrollData2>().Where(x => x.MapedChannel == channel).ToList();
                    if (Channels.Count > 0)
                    {
                        if (!changedTable.Contains(table)) changedTable.Add(table);
                        foreach (MapColumnScrollData2 c in Channels)
                        {
                            table.Children.Remove(c);
                        }
                    }
                }
                RemoveChannelFromTree(channel);
                remove.Add(channel);
            }

            //Remove empty Tables
            foreach (MapTableScrollData2 table in changedTable)
            {
                // Only tables changed by this call are checked. Tables that became empty or hold
                // only the timestamp column are removed, while untouched tables with only a
                // timestamp stay.
                if (table.Children.Count == 0 || (table.Children.Count == 1 && table.Children[0] is MapColumnScrollData2 column && column.MapedChannel == TimeStampChannel))//Childs only the timestamp channel are also empty!!!
                {
                    TablesTreeVM.DataList.Remove(table);
                }
            }

            //update FilteredChannels
            foreach (Channel channel in remove)
            {
                // The deferred removal from this.FilteredChannels.
                this.FilteredChannels.Remove(channel);
            }

            //Insert new Channels
            foreach (Channel channel in FilteredChannels.Where(x => !this.FilteredChannels.Contains(x)))
            {
                // New channels are added only to the channel tree. The user places them into
                // tables by hand. Because the Contains check runs lazily for each element, a
                // channel listed twice in the argument is added once.
                this.FilteredChannels.Add(channel);
                AddChannelToTree(channel);
            }
            UpdateCanNext();
        }

        /// <summary>
        /// Add Channel to ChannelTree
        /// </summary>
        /// <param name="channel">Channel which should be added</param>
        /// <returns>crearted ChannelScrollData</returns>
        private ChannelScrollData2 AddChannelToTree(Channel channel)
        {
            // Placement order: an existing axis node whose group contains the channel, then a new
            // axis node inside an existing chart node, then new chart and axis nodes from Project,
            // and finally the top level. Unlike InitChannelTree, no Enabled or AcquisitionCount
            // check is made.
            ChannelScrollData2 channelScrollData2 = new ChannelScrollData2(channel);
            foreach (ChartScrollData chart2 in ChannelsTreeVM.DataList.OfType<ChartScrollData>())
            {
                foreach (AxisScrollData axis in chart2.Children.OfType<AxisScrollData>())
                {
                    // Axis-level checks pass false to Contains, while chart-level checks pass
                    // true.
                    if (axis.Data.Contains(channel, false))
                    {
                        axis.Children.Add(channelScrollData2);
                        return channelScrollData2;
                    }
                }
                if (chart2.Data.Contains(channel, true))
                {
                    // The first axis group of that chart that contains the channel gets a new
                    // node, appended after the chart's existing axis nodes.
                    AxisScrollData axisScrollData = new AxisScrollData(chart2.Data.SubMember.OfType<AxisGroup>().FirstOrDefault(x => x.Contains(channel, false)));
                    chart2.Children.Add(axisScrollData);
                    axisScrollData.Children.Add(channelScrollData2);
                    return channelScrollData2;
                }
            }

            // Reached when no listed chart matched. The whole chart and axis pair is created for
            // this single channel.
            Chart chart = Project.SubMember.OfType<Chart>().FirstOrDefault(x => x.Contains(channel, true));
            if (chart != null)
            {
                AxisGroup axisGroup = chart.SubMember.OfType<AxisGroup>().FirstOrDefault(x => x.Contains(channel, false));
                if (axisGroup != null)
                {
                    ChartScrollData chartScrollData2 = new ChartScrollData(chart);
                    AxisScrollData axisScrollData2 = new AxisScrollData(axisGroup);
                    ChannelsTreeVM.DataList.Add(chartScrollData2);
                    chartScrollData2.Children.Add(axisScrollData2);
                    axisScrollData2.Children.Add(channelScrollData2);
                    return channelScrollData2;
                }
            }


            // A channel found in no chart goes to the top level, as the timestamp node does.
            ChannelsTreeVM.DataList.Add(channelScrollData2);
            return channelScrollData2;
        }

        /// <summary>
        /// Remove Channel from ChannelTree
        /// </summary>
        /// <param name="channel">Channel which should be removed</param>
        private void RemoveChannelFromTree(Channel channel)
        {
            // Searches only channel nodes under chart and axis nodes. Top-level channel nodes,
            // such as the timestamp or channels placed there by AddChannelToTree, are not found.
            foreach (ChartScrollData chart2 in ChannelsTreeVM.DataList.OfType<ChartScrollData>())
            {
                foreach (AxisScrollData axis in chart2.Children.OfType<AxisScrollData>())
                {
                    ChannelScrollData2 channelScrollData = axis.Children.OfType<ChannelScrollData2>().FirstOrDefault(x => x.Data == channel);
                    if (channelScrollData != null)
                    {
                        axis.Children.Remove(channelScrollData);

                        //Remove empty axis
                        if (axis.Children.Count == 0)
                        {
                            chart2.Children.Remove(axis);

                            //Remove empty chart
                            if (chart2.Children.Count == 0)
                            {
                                ChannelsTreeVM.DataList.Remove(chart2);
                            }
                        }
                        // Returns at once after the first match. Only one node per channel is
                        // removed, and the loops stop before enumerating collections that were
                        // just changed.
                        return;
                    }
                }
            }
        }
    }
}
