/*
 * Adds validation to a table item. It wires the change events of each MapColumnScrollData2 child
 * as children are added, replaced or removed. After any such change, or a change of
 * MaxColumnCount, it recomputes every column's status and the table's overall status, and those
 * statuses set the icons. The table's SampleTime comes from the first mapped column with a real
 * sample time, and every other mapped column must match it.
 */
using System;
using System.Linq;
using System.Collections.Specialized;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Measurement.Scope.API.Export
{
    public class MapTableScrollData2 : MapTableScrollData
    {
        private int _MaxColumnCount;

        private Status _MapingStatus;
        /// <summary>
        /// int.MaxValue leaves the column count unbounded in practice.
        /// </summary>
        public MapTableScrollData2(DataBaseTableDefinition data) :
            this(data, int.MaxValue)
        { }

        public MapTableScrollData2(DataBaseTableDefinition data, int MaxColumnCount)
            : base(data)
        {
            // The handler is hooked before MaxColumnCount is assigned. Unless the limit passed is
            // 0, that assignment runs the first status evaluation.
            Children.CollectionChanged += new NotifyCollectionChangedEventHandler(Children_CollectionChanged);
            this.MaxColumnCount = MaxColumnCount;
        }

        void Children_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The three events of a column all route to one handler. Removal with a new delegate
            // works because delegates compare by target and method. Reset args from the standard
            // collections carry no OldItems, hence the null check. Move changes no wiring. The
            // status is recomputed after every action.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (var item in e.NewItems.OfType<MapColumnScrollData2>())
                    {
                        item.MapedChannelChanged += new EventHandler(ScrollData_MapedChannelChanged);
                        item.DirectionChanged += new EventHandler(ScrollData_MapedChannelChanged);
                        item.DataTypeChanged += new EventHandler(ScrollData_MapedChannelChanged);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (var item in e.OldItems.OfType<MapColumnScrollData2>())
                    {
                        item.MapedChannelChanged -= new EventHandler(ScrollData_MapedChannelChanged);
                        item.DirectionChanged -= new EventHandler(ScrollData_MapedChannelChanged);
                        item.DataTypeChanged -= new EventHandler(ScrollData_MapedChannelChanged);
                    }
                    break;
                case NotifyCollectionChangedAction.Replace:
                    foreach (var item in e.NewItems.OfType<MapColumnScrollData2>())
                    {
                        item.MapedChannelChanged += new EventHandler(ScrollData_MapedChannelChanged);
                        item.DirectionChanged += new EventHandler(ScrollData_MapedChannelChanged);
                        item.DataTypeChanged += new EventHandler(ScrollData_MapedChannelChanged);
                    }
                    foreach (var item in e.OldItems.OfType<MapColumnScrollData2>())
                    {
                        item.MapedChannelChanged -= new EventHandler(ScrollData_MapedChannelChanged);
                        item.DirectionChanged -= new EventHandler(ScrollData_MapedChannelChanged);
                        item.DataTypeChanged -= new EventHandler(ScrollData_MapedChannelChanged);
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    if (e.OldItems != null)
                    {
                        foreach (var item in e.OldItems.OfType<MapColumnScrollData2>())
                        {
                            item.MapedChannelChanged -= new EventHandler(ScrollData_MapedChannelChanged);
                            item.DirectionChanged -= new EventHandler(ScrollData_MapedChannelChanged);
                            item.DataTypeChanged -= new EventHandler(ScrollData_MapedChannelChanged);
                        }
                    }
                    break;
            }
            UpdateMapingStatus();
        }

        void ScrollData_MapedChannelChanged(object sender, EventArgs e)
        {
            UpdateMapingStatus();
        }

        public int MaxColumnCount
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
                    // Lowering the limit below the current child count turns the table status to
                    // Error.
                    UpdateMapingStatus();
                }
            }
        }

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
                    switch(MapingStatus)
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

        private void UpdateMapingStatus()
        {
            // Evaluation starts from None, or from Error when there are more children than
            // MaxColumnCount, with the table sample time reset to the sentinel.
            Status CurState = Status.None;
            SampleTime = uint.MaxValue;


            bool FirstRun = true;

            if (Children.Count > MaxColumnCount)
            {
                CurState = Status.Error;
            }

            foreach (var item in Children.OfType<MapColumnScrollData2>())
            {
                //Check Column Status
                if (item.MapedChannel == null)
                {
                    // An unmapped column is only a Warning and does not count as an error.
                    item.MapingStatus = Status.Warning;
                }
                else
                {
                    // Until a mapped column reports a sample time other than the sentinel, each
                    // mapped column overwrites SampleTime. Columns judged before that point
                    // compare against the sentinel and match. Example: A unmapped, B at 1000, C at
                    // 2000 gives A Warning, B OK, C Error, so the table is Error.
                    if (FirstRun)
                    {
                        SampleTime = item.MapedChannel.GetSampleTime();
                        if (SampleTime != uint.MaxValue)
                        {
                            FirstRun = false;
                        }
                    }
                    if (!item.CheckDataType())
                    {
                        item.MapingStatus = Status.Error;
                    }
                    else if (!item.CheckSampleTime(SampleTime))
                    {
                        item.MapingStatus = Status.Error;
                    }
                    else
                    {
                        item.MapingStatus = Status.OK;
                    }
                }
                // The table takes the highest status by enum order None < Warning < OK < Error, so
                // one OK column outranks empty ones.
                if (item.MapingStatus > CurState)
                {
                    CurState = item.MapingStatus;
                }
            }
            // When all mapped columns report the sentinel sample time, a table that would be OK
            // becomes Error. A table with no mapped column never reaches OK here.
            if (SampleTime == uint.MaxValue && CurState == Status.OK)
            {
                CurState = Status.Error;
            }

            MapingStatus = CurState;
        }



    }

    /// <summary>
    /// Member order matters: UpdateMapingStatus takes the maximum, so later members outrank earlier
    /// ones.
    /// </summary>
    internal enum Status
    {
        None,
        /// <summary>
        /// Column Is Empty
        /// </summary>
        Warning,
        OK,
        //Until Here Status is Valid
        Error
    }
}
