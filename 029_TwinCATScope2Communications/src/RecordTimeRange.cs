/*
 * Pairs a Record with a list of TimeRange selections and carries them to and from ADS binary
 * buffers. Read and Write share one layout: the record, then an Int32 selection count, then each
 * selection. GetBufferSize adds up the same parts so that ToAdsStream can allocate an exactly
 * sized buffer before Write fills it. Equals compares the record ID, the record tick range and the
 * selection tick ranges in order. Clone builds a deep copy using the RecordExtension helpers for
 * the record and its tags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TwinCAT.Ads;
using TwinCAT.TargetBrowser.Definition;

namespace TwinCAT.Scope2.Communications
{
    [Serializable]
    public class RecordTimeRange
    {
        private Record _record;
        private List<TimeRange> _selections;

        /// <summary>
        /// Starts with a record of ID 0, a default TimeRange and an empty alias, plus an empty
        /// selection list.
        /// </summary>
        public RecordTimeRange()
        {
            _record = new Record(0, new TimeRange(), "");
            _selections = new List<TimeRange>();
        }

        public RecordTimeRange(Record record, List<TimeRange> selections)
        {
            _record = record;
            _selections = selections;
        }

        /// <summary>
        /// Chaining to the default constructor gives the fields values, but Read replaces both; the
        /// reader is closed once the record and selections have been read.
        /// </summary>
        public RecordTimeRange(byte[] data)
            : this()
        {
            AdsStream stream = new AdsStream(data);
            AdsBinaryReader reader = new AdsBinaryReader(stream);
            Read(reader);
            reader.Close();
        }

        /// <summary>
        /// Does not close the reader, so the caller can keep reading whatever follows in the same
        /// stream.
        /// </summary>
        public RecordTimeRange(AdsBinaryReader reader)
        {
            Read(reader);
        }

        public Record Record
        {
            get { return _record; }
            set { _record = value; }
        }

        public List<TimeRange> Selections
        {
            get { return _selections; }
            set { _selections = value; }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            if (Record == null)
            {
                sb.Append("Empty");
                return sb.ToString();
            }

            // A non-empty alias is shown in quotes, otherwise the ID in angle brackets; a record
            // with alias A and one valid selection prints as 'A': [start - end].
            if (!string.IsNullOrEmpty(Record.Alias))
            {
                sb.AppendFormat("'{0}':", Record.Alias);
            }
            else
            {
                sb.AppendFormat("<{0}>: ", Record.ID);
            }

            foreach (var selection in Selections)
            {
                if (selection.IsEmpty || !selection.IsValid)
                {
                    sb.Append(" [Empty]");
                }
                else
                {
                    sb.AppendFormat(" [{0} - {1}]", selection.StartTime, selection.EndTime);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Test for Equals with only relevant parameters
        /// </summary>
        public override bool Equals(object obj)
        {
            // Alias and tags play no part; only the IDs and the TickRange values are compared.
            if (obj is RecordTimeRange)
            {
                if (Record.ID.Equals(((RecordTimeRange)obj).Record.ID))
                {
                    if (Record.TimeRange.TickRange.Equals(((RecordTimeRange)obj).Record.TimeRange.TickRange))
                    {
                        int i = 0;
                        foreach (var selection in Selections)
                        {
                            if (((RecordTimeRange)obj).Selections.Count > i)
                            {
                                // A mismatch leaves i unchanged, so the final count check fails;
                                // for [x, y] against [x, z], i stops at 1 while both lists have
                                // two entries, giving false.
                                if (selection.TickRange.Equals(((RecordTimeRange)obj).Selections[i].TickRange))
                                {
                                    i++;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        // Extra selections on the other side are rejected, so both lists must have
                        // the same length.
                        return (i == Selections.Count && i == ((RecordTimeRange)obj).Selections.Count) ? true : false;
                    }
                }

                return false;
            }

            return false;

        }

        /// <summary>
        /// Only the first two ';'-separated parts are used, as the start and end of the record's
        /// time range; the ID, alias and selections keep their defaults. Input without ';' has one
        /// part, so parts[1] throws IndexOutOfRangeException.
        /// </summary>
        public static RecordTimeRange ConvertFromString(string value)
        {
            RecordTimeRange recordTimeRange = new RecordTimeRange();

            string[] parts = value.Split(';');
            foreach (var item in parts)
            {
                item.Replace(" ", "");
            }

            recordTimeRange.Record.TimeRange.StartTime = DateTime.Parse(parts[0]);
            recordTimeRange.Record.TimeRange.EndTime = DateTime.Parse(parts[1]);

            return recordTimeRange;
        }

        public byte[] ToAdsBuffer()
        {
            // The stream is closed in finally, after the buffer has been taken from it.
            AdsStream stream = ToAdsStream();
            try
            {
                return stream.GetBuffer();
            }
            finally
            {
                stream.Close();
            }
        }

        public AdsStream ToAdsStream()
        {
            // The buffer length comes from GetBufferSize, so Write must produce exactly the bytes
            // that GetBufferSize counts; the writer is left open and the caller gets the stream.
            AdsStream stream = new AdsStream(new byte[GetBufferSize()]);
            AdsBinaryWriter writer = new AdsBinaryWriter(stream);
            Write(writer);
            return stream;
        }

        /// <summary>
        /// Must mirror Write: record, then Int32 count, then that many TimeRanges. Both fields are
        /// replaced with new objects rather than filled in place.
        /// </summary>
        public void Read(AdsBinaryReader reader)
        {
            _record = new Record(reader);

            var selections = reader.ReadInt32();
            _selections = new List<TimeRange>();
            for (int i = 0; i < selections; i++)
            {
                var tr = new TimeRange(reader);
                _selections.Add(tr);
            }
        }

        public void Write(AdsBinaryWriter writer)
        {
            _record.Write(writer);

            // A null list is replaced by an empty one, so a count of 0 is written and the field
            // stays non-null afterwards.
            if (_selections == null)
            {
                _selections = new List<TimeRange>();
            }

            writer.Write(_selections.Count);
            foreach (var tr in _selections)
            {
                tr.Write(writer);
            }
        }

        public int GetBufferSize()
        {
            var selectionBufferSize = 0;
            if (_selections != null)
            {
                foreach (var tr in _selections)
                {
                    selectionBufferSize += tr.GetBufferSize();
                }
            }

            // The extra 4 bytes hold the Int32 selection count; a record of 40 bytes with two
            // 16-byte selections gives 40 + 32 + 4 = 76.
            return _record.GetBufferSize() + selectionBufferSize + 4;
        }

        /// <summary>
        /// Creates a Deep-Copy of RecordTimeRange and returns the new object.
        /// </summary>
        public RecordTimeRange Clone()
        {
            // Each selection is copied through TimeRange.Clone, so the new list shares no
            // TimeRange objects with this one.
            RecordTimeRange retValue = new RecordTimeRange();
            retValue.Record = Record.Clone();
            retValue.Selections = new List<TimeRange>(Selections.Select(x => TimeRange.Clone(x)));
            return retValue;
        }
    }

    /// <summary>
    /// Deep-copy helpers used by RecordTimeRange.Clone.
    /// </summary>
    static class RecordExtension
    {
        internal static Record Clone(this Record record)
        {
            // The tag list is rebuilt from new Tag objects carrying the same name and value, so
            // adding or removing tags on the copy leaves the source record unchanged.
            return new Record(record.ID, TimeRange.Clone(record.TimeRange), record.Alias, record.Tags.Clone());
        }

        static List<Record.Tag> Clone(this List<Record.Tag> Tags)
        {
            return new List<Record.Tag>(Tags.Select(x => x.Clone()));
        }

        static Record.Tag Clone(this Record.Tag Tag)
        {
            return new Record.Tag(Tag.Name, Tag.Value);
        }
    }
}
