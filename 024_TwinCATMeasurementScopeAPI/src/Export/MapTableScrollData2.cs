/*
 * Keeps one export table's column mappings in Children and keeps the table's mapping status
 * current. It subscribes to change events on each MapColumnScrollData2 child as children are
 * added, replaced or removed. Any collection change, child change or MaxColumnCount change reruns
 * UpdateMapingStatus. That method grades every column, combines the grades into one table status,
 * and checks the column count against MaxColumnCount. The MapingStatus setter turns the result
 * into an IconName.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.Properties;
using TwinCAT.Measurement.WizardBase;
using TwinCAT.Measurement.Scope.API.Model;

namespace TwinCAT.Measurement.Scope.API.Export
{
    public class MapTableScrollData2 : MapTableScrollData
    {
        /// <summary>
        /// Defaults to int.MaxValue, so the column-count check cannot fail.
        /// </summary>
        public MapTableScrollData2(TwinCAT.Scope2.Communications.DataBaseTableDefinition data) : this(data, int.MaxValue) { }

        public MapTableScrollData2(TwinCAT.Scope2.Communications.DataBaseTableDefinition data, int MaxColumnCount) : base(data)
        {
            // The handler is attached before MaxColumnCount is set. Setting a value other than the
            // field's initial 0 therefore runs the first status update.
            Children.CollectionChanged += Children_CollectionChanged;
            this.MaxColumnCount = MaxColumnCount;
        }

        /// <summary>
        /// Items of other types in the change lists are ignored by OfType. The status is recomputed
        /// for every action, including Move, after the subscriptions are adjusted.
        /// </summary>
        void Children_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (MapColumnScrollData2 newItem in e.NewItems.OfType<MapColumnScrollData2>())
                    {
                        newItem.MapedChannelChanged += ScrollData_MapedChannelChanged;
                        newItem.DirectionChanged += ScrollData_MapedChannelChanged;
                        newItem.DataTypeChanged += ScrollData_MapedChannelChanged;
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (MapColumnScrollData2 oldItem in e.OldItems.OfType<MapColumnScrollData2>())
                    {
                        oldItem.MapedChannelChanged -= ScrollData_MapedChannelChanged;
                        oldItem.DirectionChanged -= ScrollData_MapedChannelChanged;
                        oldItem.DataTypeChanged -= ScrollData_MapedChannelChanged;
                    }
                    break;
                case NotifyCollectionChangedAction.Replace:
                    foreach (MapColumnScrollData2 newItem in e.NewItems.OfType<MapColumnScrollData2>())
                    {
                        newItem.MapedChannelChanged += ScrollData_MapedChannelChanged;
                        newItem.DirectionChanged += ScrollData_MapedChannelChanged;
                        newItem.DataTypeChanged += ScrollData_MapedChannelChanged;
                    }
                    foreach (MapColumnScrollData2 oldItem in e.OldItems.OfType<MapColumnScrollData2>())
                    {
                        oldItem.MapedChannelChanged -= ScrollData_MapedChannelChanged;
                        oldItem.DirectionChanged -= ScrollData_MapedChannelChanged;
                        oldItem.DataTypeChanged -= ScrollData_MapedChannelChanged;
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // OldItems may be null on Reset, so an empty array is used and the loop then
                    // does nothing.
                    foreach (MapColumnScrollData2 oldItem in (e.OldItems ?? new object[0]).OfType<MapColumnScrollData2>())
                    {
                        oldItem.MapedChannelChanged -= ScrollData_MapedChannelChanged;
                        oldItem.DirectionChanged -= ScrollData_MapedChannelChanged;
                        oldItem.DataTypeChanged -= ScrollData_MapedChannelChanged;
                    }
                    break;
            }
            UpdateMapingStatus();
        }

        void ScrollData_MapedChannelChanged(object sender, EventArgs e)
        {
            UpdateMapingStatus();
        }

        private int _MaxColumnCount;
        private Status _MapingStatus;
        
        public Int32 MaxColumnCount
        {
            get
            {
                return _MaxColumnCount;
            }
            set
            {
                if (value != _MaxColumnCount)
                {
                    _MaxColumnCount = value;
                    UpdateMapingStatus();
                }
            }
        }

        /// <summary>
        /// Error, None and any other value all map to the error icon. The icon changes only when
        /// the status actually changes.
        /// </summary>
        internal Status MapingStatus
        {
            get
            {
                return _MapingStatus;
            }
            set
            {
                if (value != _MapingStatus)
                {
                    _MapingStatus = value;
                    switch (MapingStatus)
                    {
                        case Status.OK:
                            IconName = "StatusOK";
                            break;
                        case Status.Warning:
                            IconName = "StatusWarning";
                            break;
                        default:
                            IconName = "StatusError";
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// The table status starts at None and becomes Error when Children holds more entries than
        /// MaxColumnCount. Each column is then graded, and the table takes the highest column grade
        /// by the Status enum's ordering.
        /// </summary>
        private void UpdateMapingStatus()
        {
            Status MpStatus = Status.None;
            // The reference sample time comes from the first mapped channel whose GetSampleTime is
            // not UInt32.MaxValue. Example: channel A reports MaxValue and channel B reports 10. A
            // is checked against MaxValue, then SampleTime becomes 10 and B and all later channels
            // are checked against 10.
            SampleTime = UInt32.MaxValue;
            bool InitSampleTime = true;
            if(Children.Count > MaxColumnCount)
            {
                MpStatus = Status.Error;
            }
            foreach (MapColumnScrollData2 mapScrollData in Children.OfType<MapColumnScrollData2>())
            {
                // An unmapped column is only a warning and adds nothing to the sample-time
                // reference.
                if(mapScrollData.MapedChannel == default(Channel))
                {
                    mapScrollData.MapingStatus = Status.Warning;
                }
                else
                {
                    if (InitSampleTime)
                    {
                        SampleTime = mapScrollData.MapedChannel.GetSampleTime();
                        if (SampleTime != UInt32.MaxValue)
                        {
                            InitSampleTime = false;
                        }
                    }
                    // The data type is checked first, so a type mismatch is reported as Error even
                    // when the sample time would also fail.
                    if (!mapScrollData.CheckDataType())
                    {
                        mapScrollData.MapingStatus = Status.Error;
                    }
                    else if (!mapScrollData.CheckSampleTime(SampleTime))
                    {
                        mapScrollData.MapingStatus = Status.Error;
                    }
                    else
                    {
                        mapScrollData.MapingStatus = Status.OK;
                    }
                }

                if(mapScrollData.MapingStatus > MpStatus)
                {
                    MpStatus = mapScrollData.MapingStatus;
                }
            }
            // If no mapped channel yields a usable sample time, a status that would otherwise be
            // OK becomes Error.
            if(SampleTime == UInt32.MaxValue && MpStatus == Status.OK)
            {
                MpStatus = Status.Error;
            }
            MapingStatus = MpStatus;
        }
    }
}
