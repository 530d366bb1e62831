using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TwinCAT.TargetBrowser.Definition;
using TwinCAT.TargetBrowser.Utilities;

namespace TwinCAT.TargetBrowser.Control
{
    /// <summary>
    /// A record in the record list: its id, alias, time range, tags and the time ranges selected
    /// in it.
    /// </summary>
    internal class RecordVM : ModelBase
    {
        private readonly Record _record;
        private readonly ObservableCollection<RecordTagVM> _tags = new ObservableCollection<RecordTagVM>();
        private readonly ObservableCollection<RngSelectionElementVM> _selections = new ObservableCollection<RngSelectionElementVM>();

        /// <summary>
        /// Without selections (null) the whole time range of the record is selected.
        /// </summary>
        public RecordVM(Record record, IEnumerable<TimeRange> selections)
        {
            _record = record;
            if (record.Tags != null)
            {
                foreach (ITag tag in record.Tags)
                    _tags.Add(new RecordTagVM(tag.Name, tag.Value));
            }
            foreach (TimeRange tr in selections ?? new[] { record.TimeRange })
                _selections.Add(new RngSelectionElementVM(tr.StartTime, tr.EndTime));
        }

        public long ID { get { return _record.ID; } }

        public string Alias { get { return _record.Alias; } }

        /// <summary>
        /// The name the list shows: the alias.
        /// </summary>
        public string Name { get { return _record.Alias; } }

        /// <summary>
        /// The second name of a record, from its id, e.g. "Record3".
        /// </summary>
        public string Name2 { get { return "Record" + _record.ID; } }

        public TimeRange RecTimeRange { get { return _record.TimeRange; } }

        public DateTime StartTime { get { return _record.TimeRange.StartTime; } }

        public DateTime EndTime { get { return _record.TimeRange.EndTime; } }

        public ObservableCollection<RecordTagVM> Tags { get { return _tags; } }

        public ObservableCollection<RngSelectionElementVM> Selections { get { return _selections; } }

        /// <summary>
        /// The selections as time ranges.
        /// </summary>
        public IEnumerable<TimeRange> TimeRanges
        {
            get { return _selections.Select(s => new TimeRange(s.StartTime, s.EndTime)).ToList(); }
        }
    }
}
