/*
 * Represents one database column in a channel-to-column mapping. It holds the column's expected
 * data type, the mapped channel, and which direction (multi-dimensional channels) or index (array
 * channels) is read. Assigning a channel first raises ValidateMapedChannel, and a cancelled
 * assignment is dropped. On a change, the column picks a direction whose type matches, resets an
 * unknown index, caches the channel's sample time and selected type, raises MapedChannelChanged
 * and rebuilds its text. CheckDataType and CheckSampleTime let a parent table judge the mapping,
 * and CreateDefinition turns a mapped column into a column definition.
 */
using System;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.WizardBase;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Measurement.Scope.API.Export
{
    public class MapColumnScrollData : ScrollData<DataBaseColumnDefintion>, IClearable
    {
        private Scope2DataType _DataType;
        /// <summary>
        /// uint.MaxValue means no channel is mapped. CheckSampleTime treats this value as matching
        /// any table sample time.
        /// </summary>
        private uint SampleTime = uint.MaxValue;
        /// <summary>
        /// Data type of the mapped channel in the current Direction, or 0 when unmapped.
        /// CheckDataType compares DataType against it.
        /// </summary>
        private Scope2DataType SelectedDataType;
        private Channel _MapedChannel;
        private int _Index;
        private DataUsage _Direction = DataUsage.Y;


        public event EventHandler DataTypeChanged;


        /// <summary>
        /// ColumnName is set before DataType because the DataType setter calls UpdateText, which
        /// formats ColumnName. The TitleChanged subscription keeps the name in step with renames.
        /// The final UpdateText covers a DataType equal to the default value, where the setter does
        /// nothing.
        /// </summary>
        public MapColumnScrollData(DataBaseColumnDefintion Column, Scope2DataType DataType) :
            base(Column)
        {
            ColumnName = Column.Title;
            this.DataType = DataType;
            Column.TitleChanged += new EventHandler(Column_TitleChanged);
            UpdateText();
        }

        void Column_TitleChanged(object sender, EventArgs e)
        {
            ColumnName = Data.Title;
            UpdateText();
        }
        #region Columnproperties

        public Scope2DataType DataType
        {
            get
            {
                return _DataType;
            }
            set
            {
                // DataTypeChanged is raised before the text refresh. Direction and
                // SelectedDataType are not recomputed here.
                if (value != _DataType)
                {
                    _DataType = value;
                    if (DataTypeChanged != null)
                    {
                        DataTypeChanged(this, EventArgs.Empty);
                    }
                    UpdateText();
                }
            }
        }

        public string ColumnName { get; private set; }

        #endregion Columnproperties

        #region Channelproperties

        public Channel MapedChannel
        {
            get
            {
                return _MapedChannel;
            }
            set
            {
                // Assigning the same channel does nothing. Validation runs only for a different
                // channel, and a cancelled validation keeps the old mapping.
                if (value != _MapedChannel)
                {
                    if (OnValidateMapedChannel(value))
                    {
                        _MapedChannel = value;
                        OnMapedChannelChanged();
                    }
                }
            }
        }

        public event EventHandler<ValidatingEventArgs> ValidateMapedChannel;

        /// <summary>
        /// Every handler receives the same args object, so any handler can set Cancel to veto the
        /// assignment. The result is true when Cancel ends up false.
        /// </summary>
        private bool OnValidateMapedChannel(Channel Value)
        {
            ValidatingEventArgs validating = new ValidatingEventArgs(Value);
            if (ValidateMapedChannel != null)
            {
                ValidateMapedChannel(this, validating);
            }
            return !validating.Cancel;

        }

        public event EventHandler MapedChannelChanged;

        private void OnMapedChannelChanged()
        {
            if (MapedChannel != null)
            {
                SampleTime = MapedChannel.GetSampleTime();
                // When the current direction's type differs from DataType, Y, X and Z are tried in
                // that order. Each match assigns Direction, so a later match overrides an earlier
                // one: if Y and Z both match, Z wins. Each assignment passes through the
                // validating Direction setter.
                if (DataType != MapedChannel.GetDataType(Direction))
                {
                    if (DataType == MapedChannel.GetDataType(DataUsage.Y))
                    {
                        Direction = DataUsage.Y;
                    }
                    if (DataType == MapedChannel.GetDataType(DataUsage.X))
                    {
                        Direction = DataUsage.X;
                    }
                    if (DataType == MapedChannel.GetDataType(DataUsage.Z))
                    {
                        Direction = DataUsage.Z;
                    }
                }
                // Index 0 is always kept. Any other index that the new channel lacks is reset to
                // 0.
                if (Index != 0 && !MapedChannel.ContainsIndex(Index))
                {
                    Index = 0;
                }
                // This is read after Direction was adjusted. If no direction matched, it holds the
                // type of the unchanged direction and CheckDataType fails.
                SelectedDataType = MapedChannel.GetDataType(Direction);
            }
            else
            {
                // When unmapped, the sample time returns to the sentinel and the selected type to
                // 0.
                SampleTime = uint.MaxValue;
                SelectedDataType = 0;
            }

            // Listeners are notified after the cached values are updated, so a table's status
            // recalculation reads the new state.
            if (MapedChannelChanged != null)
            {
                MapedChannelChanged(this, EventArgs.Empty);
            }
            UpdateText();
        }

        public int Index
        {
            get
            {
                return _Index;
            }
            set
            {
                if (_Index != value)
                {
                    if (OnValidateIndex(value))
                    {
                        _Index = value;
                        OnIndexChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Accepts every value. Indices are checked against the channel only in
        /// OnMapedChannelChanged.
        /// </summary>
        bool OnValidateIndex(int value)
        {
            return true;
        }

        void OnIndexChanged()
        {
            UpdateText();
        }

        public DataUsage Direction
        {
            get
            {
                return _Direction;
            }
            set
            {
                if (value != _Direction)
                {
                    if (OnValidateDirection(value))
                    {
                        _Direction = value;
                        OnDirectionChanged();
                    }
                }
            }
        }

        bool OnValidateDirection(DataUsage value)
        {
            // Without a channel any direction is accepted. With one, only a direction whose data
            // type equals DataType is accepted, so a mismatching assignment is silently ignored.
            if (MapedChannel == null)
                return true;
            return MapedChannel.GetDataType(value) == DataType;
        }

        public event EventHandler DirectionChanged;

        private void OnDirectionChanged()
        {
            // Refreshes the cached type for the new direction, or sets it to 0 when there is no
            // channel.
            SelectedDataType = MapedChannel == null ? SelectedDataType = 0 : MapedChannel.GetDataType(Direction);
            if (DirectionChanged != null)
            {
                DirectionChanged(this, EventArgs.Empty);
            }
            UpdateText();
        }
        #endregion Channelproperties

        #region AdditionalProberties (Text, IconName)

        /// <summary>
        /// Multi-dimensional channels show Direction in brackets, array channels show Index, and
        /// others show just the channel name. The multi-dimensional test comes first.
        /// AdditionalText adds the column type, selected type and sample time. Column "Temp" mapped
        /// to array channel "Ch1" at index 2 gives "Temp =&gt; Ch1[2]". An unmapped column gives
        /// "Temp =&gt; Empty (type)".
        /// </summary>
        private void UpdateText()
        {
            if (MapedChannel != null)
            {
                if (MapedChannel.IsMultiDimensionalChannel())
                {
                    Text = string.Format("{0} => {1}[{2}]", ColumnName, MapedChannel.Name, Direction);
                    AdditionalText = string.Format(
                        "{0} ({1}) => {2}[{3}] ({4}/{5})",
                        ColumnName,
                        DataType,
                        MapedChannel.Name,
                        Direction,
                        SelectedDataType,
                        SampleTime.ToSampleTimeString());
                }
                else if (MapedChannel.IsArrayChannel())
                {
                    Text = string.Format("{0} => {1}[{2}]", ColumnName, MapedChannel.Name, Index);
                    AdditionalText = string.Format(
                        "{0} ({1}) => {2}[{3}] ({4}/{5})",
                        ColumnName,
                        DataType,
                        MapedChannel.Name,
                        Index,
                        SelectedDataType,
                        SampleTime.ToSampleTimeString());
                }
                else
                {
                    Text = ColumnName + " => " + MapedChannel.Name;
                    AdditionalText = string.Format(
                        "{0} ({1}) => {2} ({3}/{4})",
                        ColumnName,
                        DataType,
                        MapedChannel.Name,
                        SelectedDataType,
                        SampleTime.ToSampleTimeString());
                }
            }
            else
            {
                Text = string.Format("{0} => Empty ({1})", ColumnName, DataType);
                AdditionalText = Text;
            }
        }




        #endregion AdditionalProberties (Text, IconName)

        /// <summary>
        /// Throws InvalidOperationException when unmapped. Otherwise it uses the same precedence as
        /// UpdateText: the direction name for multi-dimensional channels, the index for arrays, or
        /// the channel name alone, each with ColumnName.
        /// </summary>
        public DataBaseColumnDefintion CreateDefinition()
        {
            if (MapedChannel == null)
                throw new InvalidOperationException("Could not Create a Dinfintion of an unmaped Column");
            if (MapedChannel.IsMultiDimensionalChannel())
            {
                return new DataBaseColumnDefintion(MapedChannel.Name, Direction.ToString(), ColumnName);
            }
            else if (MapedChannel.IsArrayChannel())
            {
                return new DataBaseColumnDefintion(MapedChannel.Name, Index, ColumnName); 
            }
            else
            {
                return new DataBaseColumnDefintion(MapedChannel.Name, ColumnName);
            }
        }

        /// <summary>
        /// Goes through the MapedChannel setter, so validation handlers can cancel the unmapping.
        /// On success, cached values are reset and MapedChannelChanged is raised. Nothing happens
        /// if the column is already unmapped.
        /// </summary>
        public void Clear()
        {
            MapedChannel = null;
        }

        internal bool CheckDataType()
        {
            // An unmapped column compares DataType with 0, so it fails unless DataType itself is
            // 0.
            return DataType == SelectedDataType;
        }

        internal bool CheckSampleTime(uint SampleTime)
        {
            // An unmapped column matches any sample time. Otherwise equality is exact: a cached
            // 1000 passes against 1000 and fails against 2000.
            return this.SampleTime == uint.MaxValue || this.SampleTime == SampleTime;
        }
    }
}
