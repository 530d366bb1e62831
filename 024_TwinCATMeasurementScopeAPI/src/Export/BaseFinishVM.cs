/*
 * Builds the preview an export wizard's finish page shows: a list of the channels to export, a
 * tree of configuration entries, and the formatted export start and end times. The constructor
 * creates both list view models and then calls RefreshCurrentView, which clears and refills them
 * from an ExportConfiguration. Derived classes override RefreshPropertyTree and call the
 * AddScrollData overloads to append nodes. Every overload ends by adding to
 * PropertyTreeVM.DataList, so the order of the calls is the order of the top-level entries in the
 * tree.
 */
using System.Collections.Generic;
using System.Linq;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.WizardBase;
using TwinCAT.Scope2;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.Tools;

namespace TwinCAT.Measurement.Scope.API.Export
{
    /// <summary>
    /// Base class for every exporter finish page.
    /// </summary>
    public abstract class BaseFinishVM : UserControlViewModelBase
    {
        /// <summary>
        ///  Initializes a new instance of the <see cref="BaseFinishVM"/> class.
        /// </summary>
        /// <param name="Config">Export configuration.</param>
        public BaseFinishVM(ExportConfiguration Config) : base("Finish")
        {
            // Assigning the field rather than the Format property raises no PropertyChanged during
            // construction.
            format = Config.Format;

            // Both view models must exist before RefreshCurrentView runs, because
            // RefreshChannelList and RefreshPropertyTree use their DataList at once. Any override
            // of the virtual refresh methods runs here, before the body of a derived constructor
            // has run.
            SelectedChannelsVM = new ListScrollControlVM();
            PropertyTreeVM = new ListScrollControlVM();
            RefreshCurrentView(Config);
            UseCreate = true;
        }

        private ExportFormat format;
        /// <summary>
        /// Selected exporter.
        /// </summary>
        public ExportFormat Format
        {
            get => format;
            set
            {
                // The setters raise PropertyChanged only when the value changes, so assigning the
                // same value again notifies no one. String properties compare by value, and the
                // view-model properties compare by reference.
                if (format != value)
                {
                    format = value;
                    RaisePropertyChanged(nameof(Format));
                }
            }
        }

        private string exportEndTime;
        /// <summary>
        /// Preview string for export end time.
        /// </summary>
        public string ExportEndTime
        {
            get => exportEndTime;
            set
            {
                if (exportEndTime != value)
                {
                    exportEndTime = value;
                    RaisePropertyChanged(nameof(ExportEndTime));
                }
            }
        }

        private string exportStartTime;
        /// <summary>
        /// Preview string for export start time.
        /// </summary>
        public string ExportStartTime
        {
            get => exportStartTime;
            set
            {
                if (exportStartTime != value)
                {
                    exportStartTime = value;
                    RaisePropertyChanged(nameof(ExportStartTime));
                }
            }
        }

        private ListScrollControlVM selectedChannelsVM;
        /// <summary>
        /// List view model for channel preview.
        /// </summary>
        public ListScrollControlVM SelectedChannelsVM
        {
            get => selectedChannelsVM;
            set
            {
                if (selectedChannelsVM != value)
                {
                    selectedChannelsVM = value;
                    RaisePropertyChanged(nameof(SelectedChannelsVM));
                }
            }
        }

        private ListScrollControlVM propertyTreeVM;
        /// <summary>
        /// Tree list view model for export configuration preview.
        /// </summary>
        public ListScrollControlVM PropertyTreeVM
        {
            get => propertyTreeVM;
            set
            {
                if (propertyTreeVM != value)
                {
                    propertyTreeVM = value;
                    RaisePropertyChanged(nameof(PropertyTreeVM));
                }
            }
        }

        /// <summary>
        /// Convert bool to string.
        /// </summary>
        /// <param name="value">Value to convert.</param>
        /// <returns>String representation of the bool value.</returns>
        protected string BoolToString(bool value)
        {
            // Returns a fixed English text, so the preview reads the same whatever the culture.
            return value ? "True" : "False";
        }

        /// <summary>
        ///  Add header config to property.
        /// </summary>
        /// <param name="config">Header configuration.</param>
        protected void AddScrollData(HeaderKonfig config)
        {
            // Each flag set in config adds one label. The labels follow this fixed order, not the
            // order of the flag values. For example, Name | Unit gives the children "Name" and
            // "Unit". If none of these flags is set, a "Header" node with no children is still
            // added.
            var list = new List<string>();
            if ((HeaderKonfig.Name & config) != 0)
                list.Add("Name");
            if ((HeaderKonfig.SymbolComment & config) != 0)
                list.Add("Comment");
            if ((HeaderKonfig.DataType & config) != 0)
                list.Add("Data type");
            if ((HeaderKonfig.SampleTime & config) != 0)
                list.Add("Sampletime");
            if ((HeaderKonfig.VariableSize & config) != 0)
                list.Add("Variable size");
            if ((HeaderKonfig.SymbolBased & config) != 0)
                list.Add("Symbolbased");
            if ((HeaderKonfig.IndexGroup & config) != 0)
                list.Add("Index Group");
            if ((HeaderKonfig.IndexOffset & config) != 0)
                list.Add("Index Offset");
            if ((HeaderKonfig.SymbolName & config) != 0)
                list.Add("Symbolname");
            if ((HeaderKonfig.NetID & config) != 0)
                list.Add("AmsNetID");
            if ((HeaderKonfig.Port & config) != 0)
                list.Add("Port");
            if ((HeaderKonfig.Offset & config) != 0)
                list.Add("Offset");
            if ((HeaderKonfig.ScaleFactor & config) != 0)
                list.Add("Scalefactor");
            if ((HeaderKonfig.BitMask & config) != 0)
                list.Add("BitMask");
            if ((HeaderKonfig.Unit & config) != 0)
                list.Add("Unit");
            if ((HeaderKonfig.UnitScaleFactor & config) != 0)
                list.Add("Unit-Scalefactor");
            if ((HeaderKonfig.UnitOffset & config) != 0)
                list.Add("Unit-Offset");
            AddScrollData("Header", list.ToArray());
        }

        /// <summary>
        /// Add string data to property.
        /// </summary>
        /// <param name="data">Property to add.</param>
        protected void AddScrollData(string data)
        {
            // Adds a flat top-level entry with no children.
            PropertyTreeVM.DataList.Add(new ScrollData<string>(data));
        }

        /// <summary>
        /// Add string data with sub children to property.
        /// </summary>
        /// <param name="parentdata">Parent property.</param>
        /// <param name="childdata">Array of children property.</param>
        protected void AddScrollData(string parentdata, params string[] childdata)
        {
            // When it is called with only a parent, childdata is an empty array and the node has
            // no children.
            var scrolldata = new ScrollData<string>(parentdata);
            foreach (var data in childdata)
            {
                scrolldata.Children.Add(new ScrollData<string>(data));
            }
            PropertyTreeVM.DataList.Add(scrolldata);
        }

        /// <summary>
        /// Add bool data to property.
        /// </summary>
        /// <param name="categoryname">Category name.</param>
        /// <param name="value">Bool value.</param>
        protected void AddScrollData(string categoryname, bool value)
        {
            // For example, ("Category", true) adds the entry "Category: True".
            AddScrollData(categoryname + ": " + BoolToString(value));
        }

        /// <summary>
        /// Add table and child details to property tree.
        /// </summary>
        /// <param name="TableDefintion">Defintion of database tables.</param>
        /// <param name="Channels">Selected channel list.</param>
        protected void AddScrollData(List<DataBaseTableDefinition> TableDefintion, List<Channel> Channels)
        {
            // Builds one "Tables" root with a node for each table and one child for each column,
            // in the order of the definitions.
            var parent = new ScrollData<string>("Tables");
            foreach (var table in TableDefintion)
            {
                var tablescroll = new MapTableScrollData(table);

                foreach (var column in table.Columns)
                {
                    // Matches by exact, case-sensitive name. If several channels share a name, the
                    // first one wins. An empty Channels list leaves every column unmatched.
                    var channel = Channels.FirstOrDefault(x => x.Name == column.ChannelName);
                    // A column with no matching channel becomes a plain text child showing its
                    // title and channel name. It carries no data type, index or direction.
                    if (channel == null && column.ChannelName == "TimeStamp")
                    {
                        tablescroll.Children.Add(new ScrollData<string>($"{column.Title} => TimeStamp"));
                        continue;
                    }
                    if (channel == null)
                    {
                        tablescroll.Children.Add(new ScrollData<string>($"{column.Title} => {column.ChannelName}"));
                        continue;
                    }
                    // A matched column becomes a typed child, with its index, direction and the
                    // channel it maps to.
                    int index = column.Index;
                    // The parse ignores case. A Direction text that names no DataUsage member
                    // throws, and this stops the whole tree build before anything is added to
                    // PropertyTreeVM.
                    DataUsage direction = (DataUsage)System.Enum.Parse(typeof(DataUsage), column.Direction, true);
                    // The data type shown depends on the parsed direction, so one channel can show
                    // different types in different columns.
                    Scope2DataType datatype = channel.GetDataType(direction);

                    var scroll = new MapColumnScrollData(column, datatype)
                    {
                        MapedChannel = channel,
                        Index = index,
                        Direction = direction
                    };
                    tablescroll.Children.Add(scroll);
                }
                parent.Children.Add(tablescroll);
            }
            // The "Tables" root is added only after every table is built, so a failure part-way
            // leaves no partial node in the tree.
            PropertyTreeVM.DataList.Add(parent);
        }

        /// <summary>
        /// Refresh all content.
        /// </summary>
        /// <param name="Config">Export configuration.</param>
        public virtual void RefreshCurrentView(ExportConfiguration Config)
        {
            // Refills the channel list and the property tree first, then formats the two time
            // bounds into their preview strings. Each step sets its own property, so each view
            // updates separately.
            RefreshChannelList(Config);
            RefreshPropertyTree(Config);
            ExportStartTime = TimeNDateConversions.DateToDMYHMSF(Config.ExportStartTime);
            ExportEndTime = TimeNDateConversions.DateToDMYHMSF(Config.ExportEndTime);
        }

        /// <summary>
        /// Refresh channel list.
        /// </summary>
        /// <param name="Config">Exporter configuration.</param>
        protected virtual void RefreshChannelList(ExportConfiguration Config)
        {
            // Clearing first lets the view refresh many times without stacking duplicate rows.
            // Each ChannelScrollData wraps one channel, in the order of Config.Channels.
            SelectedChannelsVM.DataList.Clear();
            foreach (var channel in Config.Channels)
            {
                SelectedChannelsVM.DataList.Add(new ChannelScrollData(channel));
            }
        }

        /// <summary>
        /// Refresh scroll data list.
        /// </summary>
        /// <param name="Config">Exporter configuration.</param>
        protected virtual void RefreshPropertyTree(ExportConfiguration Config)
        {
            // The base only empties the tree. An override that skips this call keeps the entries
            // from the previous refresh, and its new entries are added after them.
            PropertyTreeVM.DataList.Clear();
        }
    }
}
