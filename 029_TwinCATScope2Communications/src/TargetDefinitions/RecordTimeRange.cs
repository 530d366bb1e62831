using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Text;
using System.IO;
using TwinCAT.Ads;
using TwinCAT.TargetBrowser.Definition;
using TwinCAT.TargetBrowser.Utilities;

namespace TwinCAT.Scope2.Communications.TargetDefinitions
{
    /// <summary>
    /// This class combines a single Record and a collection of TimeRange into one object, named RecordTimeRange.
    /// To store a single Record object, store RecordTimeRange[0]
    /// To store TimeRanges, store RecordTimeRange[i], where i > 0
    /// </summary>
    [Serializable()]
    public partial class RecordTimeRange : ICloneable
    {

        /// <summary>
        /// Constructor
        /// </summary>
        public RecordTimeRange()
        {
            this._record = new Record(0L, new TimeRange(), "");
            _selections = new List<TimeRange>();
        }

        /// <summary>
        /// The RecordTimeRange constructor that takes a Record object and List of TimeRange objects
        /// </summary>
        /// <param name="record"></param>
        /// <param name="selections"></param>
        public RecordTimeRange(Record record, List<TimeRange> selections)
        {
            this._record = record;
            this._selections = selections;
        }
        
        /// <summary>
        /// The RecordTimeRange constructor that takes a Record object and a TimeRange object.
        /// </summary>
        /// <param name="record"></param>
        /// <param name="selections"></param>
        public RecordTimeRange(Record record, TimeRange selections)
        {
            this._record = record;
            this._selections = new List<TimeRange> { selections };
        }

        /// <summary>
        /// Constructor that reads an Ads binary buffer into a RecordTimeRange.
        /// </summary>
        /// <param name="data"></param>
        public RecordTimeRange(byte[] data)
            : this()
        {
            using (BinaryReader reader = new BinaryReader(new AdsStream(data), Encoding.UTF8))
            {
                Read(reader);
            }
        }

        /// <summary>
        /// Constructor that reads a RecordTimeRange from a BinaryReader.
        /// </summary>
        /// <param name="reader"></param>
        public RecordTimeRange(BinaryReader reader)
        {
            Read(reader);
        }

        /// <summary>
        /// Record
        /// </summary>
        public Record Record
        {
            get { return _record; }
            set { this._record = value; }
        }

        /// <summary>
        /// List of TimeRange objects
        /// </summary>
        public List<TimeRange> Selections
        {
            get { return _selections; }
            set { _selections = value; }
        }

        /// <summary>
        /// Converts to string.
        /// </summary>
        /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            if (ReferenceEquals(Record, null))
            {
                stringBuilder.Append("Empty");
            }
            else
            {
                if (!String.IsNullOrEmpty(Record.Alias))
                {
                    stringBuilder.AppendFormat("'{0}':", Record.Alias);
                }
                else
                {
                    stringBuilder.AppendFormat("<{0}>: ", Record.ID);
                }
                foreach (TimeRange tr in Selections)
                {
                    if (tr.IsEmpty || !tr.IsValid)
                    {
                        stringBuilder.Append(" [Empty]");
                    }
                    else
                    {
                        stringBuilder.AppendFormat(" [{0} - {1}]", tr.StartTime, tr.EndTime);
                    }
                }
            }
            return stringBuilder.ToString();
        }


        /// <summary>
        /// Determines whether this instance and another specified Object have the same value.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object" /> to compare to this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            if (obj is RecordTimeRange)
            {
                // Equality looks only at the record ID, the record's tick range and start ticks,
                // and the tick ranges of the selections in order; the alias, the tags and the end
                // time beyond the tick range are not compared.
                if (Record.ID.Equals(((RecordTimeRange)obj).Record.ID))
                {
                    if (Record.TimeRange.TickRange.Equals(((RecordTimeRange)obj).Record.TimeRange.TickRange))
                    {
                        if (Record.TimeRange.StartTime.Ticks.Equals(((RecordTimeRange)obj).Record.TimeRange.StartTime.Ticks))
                        {
                            int i = 0;
                            // The counter i only grows while both selection lists agree at the
                            // same position, so once one pair differs every later index is off by
                            // one and the final count check fails.
                            foreach (TimeRange t in Selections)
                            {
                                if (((RecordTimeRange)obj).Selections.Count > i)
                                {
                                    if (t.TickRange.Equals(((RecordTimeRange)obj).Selections[i].TickRange))
                                    {
                                        i++;
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            // Equal only when every selection of this instance was matched and
                            // both instances have the same number of selections.
                            if (i == this.Selections.Count && i == ((RecordTimeRange)obj).Selections.Count)
                            {
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.
        /// </returns>
        public override int GetHashCode()
        {
            // A constant hash keeps Equals and GetHashCode consistent, since every instance lands
            // in the same bucket, but hashed collections then degrade to linear search.
            return 0;
        }

        /// <summary>
        /// Converts a pair of strings to a RecordTimeRange.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static RecordTimeRange ConvertFromString(string value)
        {
            RecordTimeRange info = new RecordTimeRange();
            string[] list = value.Split(';');
            foreach (string item in list)
            {
                // Replace returns a new string and the result is discarded here, so the parts
                // passed to DateTime.Parse still carry their spaces.
                item.Replace(" ", "");
            }

            // Expects at least two parts separated by ';', for example "start;end"; fewer parts
            // throw IndexOutOfRangeException, and extra parts are ignored.
            info.Record.TimeRange.StartTime = DateTime.Parse(list[0]);
            info.Record.TimeRange.EndTime = DateTime.Parse(list[1]);

            return info;
        }

        /// <summary>
        /// Converts an XML-formatted string into a RecordTimeRange
        /// </summary>
        /// <param name="xmlText">Xml formatted string</param>
        /// <returns></returns>
        public static RecordTimeRange ConvertFromXml(string xmlText)
        {
            try
            {
                XElement element = XElement.Parse(xmlText);
                RecordTimeRange recordTimeRange = new RecordTimeRange();
                recordTimeRange.Parse(element);
                return recordTimeRange;
            }
            catch
            {
                throw new FormatException("The xml text is in wrong format to convert to RecordTimeRange.");
            }
        }

        /// <summary>
        /// Assigns the values obtained from an XML-formatted text string to this RecordTimeRange object.
        /// </summary>
        /// <param name="xRecord"></param>
        public void Parse(XElement xRecord)
        {
            try
            {
                // A null element leaves the instance unchanged.
                if (xRecord == null)
                {
                    return;
                }
                // Parsing only fills an instance whose selection list is empty or null, so
                // selections are never merged with existing ones; the exception is rethrown as
                // FormatException by the outer catch.
                if (_selections?.Count > 0)
                {
                    throw new InvalidOperationException("The Selections in this RecordTimeRange are not empty!");
                }
                _selections = new List<TimeRange>();
                long id = long.Parse(xRecord.Element("Id").Value);
                string alias = xRecord.Element("Alias").Value;
                DateTime startTime;
                DateTime endTime;

                // The newer layout stores times as Windows file-time numbers directly under
                // Record; the older layout nests XML date strings under a TimeRange element, read
                // as local time.
                XElement xStartTime = xRecord.Element("StartTime");     // new format
                if (xStartTime != null)
                {
                    startTime = DateTime.FromFileTime(long.Parse(xStartTime.Value));
                    endTime = DateTime.FromFileTime(long.Parse(xRecord.Element("EndTime").Value));
                }
                else                                                    // old format
                {
                    XElement xTimeRange = xRecord.Element("TimeRange");
                    startTime = XmlConvert.ToDateTime(xTimeRange.Element("StartTime").Value, XmlDateTimeSerializationMode.Local);
                    endTime = XmlConvert.ToDateTime(xTimeRange.Element("EndTime").Value, XmlDateTimeSerializationMode.Local);
                }

                TimeRange timeRange = new TimeRange(startTime, endTime);

                // A TimeRangeSelections element, even an empty one, takes precedence, and the old
                // Selections element is then ignored.
                XElement xTimeRangeSelections = xRecord.Element("TimeRangeSelections"); // new format
                if (xTimeRangeSelections != null)
                {
                    foreach (XElement xTimeRangeSelection in xTimeRangeSelections.Elements("TimeRangeSelection"))
                    {
                        DateTime s = DateTime.FromFileTime(long.Parse(xTimeRangeSelection.Element("StartTime").Value));
                        DateTime e = DateTime.FromFileTime(long.Parse(xTimeRangeSelection.Element("EndTime").Value));
                        _selections.Add(new TimeRange(s, e));
                    }
                }
                else
                {
                    XElement xSelections = xRecord.Element("Selections");   // old format
                    if (xSelections != null)
                    {
                        foreach (XElement xSelection in xSelections.Elements("Selection"))
                        {
                            DateTime s = XmlConvert.ToDateTime(xSelection.Element("StartTime").Value, XmlDateTimeSerializationMode.Local);
                            DateTime e = XmlConvert.ToDateTime(xSelection.Element("EndTime").Value, XmlDateTimeSerializationMode.Local);
                            _selections.Add(new TimeRange(s, e));
                        }
                    }
                }
                // No matter what is the format, at least one selection is generated
                if (_selections.Count == 0)
                {
                    _selections.Add(new TimeRange(startTime, endTime)); 
                }

                ITagCollection tags = CollectionInitializer.CreateTagCollection();
                // Tag errors are swallowed, so a malformed Tags section yields a record with the
                // tags read up to that point instead of failing the whole parse.
                try
                {
                    XElement xTags = xRecord.Element("Tags");
                    if (xTags != null)
                    {
                        foreach (XElement xTag in xTags.Elements("Tag"))
                        {
                            string name = xTag.Element("Name").Value;
                            string value = xTag.Element("Value").Value;
                            tags.Add(new Tag(name, value));
                        }
                    }
                }
                catch
                {
                }

                // The record is replaced only at the end, so a parse failure leaves the previous
                // record in place while the selection list has already been reset.
                Record = new Record(id, timeRange, alias, tags);
            }
            catch
            {
                throw new FormatException("The xml text is in wrong format to convert to RecordTimeRange.");
            }
        }

        /// <summary>
        /// Converts the RecordTimeRange object to an Ads buffer.
        /// </summary>
        /// <returns></returns>
        public byte[] ToAdsBuffer()
        {
            AdsStream stream = ToAdsStream();

            try
            {
                // GetBuffer returns the whole backing array, which is sized exactly by
                // GetBufferSize, so the result has no unused trailing bytes as long as Write and
                // GetBufferSize agree.
                return stream.GetBuffer();
            }
            finally
            {
                stream.Close();
            }
        }

        /// <summary>
        ///  Converts the RecordTimeRange object to an Ads binary stream.
        /// </summary>
        /// <returns></returns>
        public AdsStream ToAdsStream()
        {
            // The stream has a fixed capacity, so GetBufferSize must cover every byte Write
            // produces or writing overruns the buffer.
            AdsStream stream = new AdsStream(new byte[GetBufferSize()]);
            BinaryWriter writer = new BinaryWriter(stream);
            Write(writer);
            return stream;
        }

        /// <summary>
        /// Reads a RecordTimeRange object from a BinaryReader object.
        /// </summary>
        /// <param name="reader"></param>
        public void Read(BinaryReader reader)
        {
            // Binary layout: the record, then an Int32 selection count, then that many time
            // ranges; Write produces the same order.
            _record = new Record();
            _record.Read(reader);
            // A count of zero or below leaves the selection list empty.
            int sele_cnt = reader.ReadInt32();
            _selections = new List<TimeRange>(); 
            for (int i = 0; i < sele_cnt; i++)
            {
                TimeRange r = new TimeRange();
                r.Read(reader);
                _selections.Add(r);
            }
        }

        /// <summary>
        /// Writes a RecordTimeRange object to a BinaryWriter object.
        /// </summary>
        /// <param name="writer"></param>
        public void Write(BinaryWriter writer)
        {
            _record.Write(writer);
            // A null selection list is replaced with an empty one, so writing changes the instance
            // and a zero count is written.
            if (_selections == null)
            {
                _selections = new List<TimeRange>();
            }
            writer.Write(_selections.Count);
            foreach (TimeRange s in _selections)
            {
                s.Write(writer);
            }
        }

        /// <summary>
        /// Writes a RecordTimeRange object to an XML-formatted text-string.
        /// </summary>
        /// <param name="xmlText"></param>
        public void Write(out string xmlText)
        {
            XElement xRecord = WriteXElement();
            xmlText = xRecord.ToString();
        }

        /// <summary>
        /// Writes a RecordTimeRange object to an XML-element object.
        /// </summary>
        /// <returns></returns>
        public XElement WriteXElement()
        {
            XElement xRecord = new XElement("Record");

            XElement xId = new XElement("Id");
            xId.Value = Record.ID.ToString();
            xRecord.Add(xId);

            XElement xAlias = new XElement("Alias");
            xAlias.Value = Record.Alias;
            xRecord.Add(xAlias);

            XElement xStartTime = new XElement("StartTime");
            // File time is an Int64 count of 100-ns intervals since 1601 UTC; ToFileTime converts
            // local times to UTC and Parse turns it back with FromFileTime, so times round-trip
            // regardless of time zone.
            xStartTime.Value = Record.TimeRange.StartTime.ToFileTime().ToString();
            xRecord.Add(xStartTime);

            XElement xEndTime = new XElement("EndTime");
            xEndTime.Value = Record.TimeRange.EndTime.ToFileTime().ToString();
            xRecord.Add(xEndTime);

            XElement xSelections = new XElement("TimeRangeSelections");
            xRecord.Add(xSelections);
            foreach (TimeRange range in Selections)
            {
                XElement timeRangeSelection = new XElement("TimeRangeSelection");
                xSelections.Add(timeRangeSelection);

                XElement xStTime = new XElement("StartTime");
                xStTime.Value = range.StartTime.ToFileTime().ToString();
                timeRangeSelection.Add(xStTime);

                XElement xEdTime = new XElement("EndTime");
                xEdTime.Value = range.EndTime.ToFileTime().ToString();
                timeRangeSelection.Add(xEdTime);
            }

            XElement xTags = new XElement("Tags");
            xRecord.Add(xTags);
            foreach (ITag tag in Record.Tags)
            {
                XElement xTag = new XElement("Tag");
                xTags.Add(xTag);
                XElement xName = new XElement("Name", tag.Name);
                xTag.Add(xName);
                XElement xValue = new XElement("Value", tag.Value);
                xTag.Add(xValue);
            }

            return xRecord;
        }

        /// <summary>
        /// Calculates the buffer size of this instance.
        /// buffer: Record + TimeRange(1)...TimeRange(n)+ number of selections.
        /// </summary>
        /// <returns></returns>
        public int GetBufferSize()
        {
            int selbuffSize = 0;
            if (_selections != null)
            {
                foreach (TimeRange range in _selections)
                {
                    selbuffSize += range.GetBufferSize();
                }
            }
            // The extra 4 bytes hold the Int32 selection count; for example a record of 40 bytes
            // and two ranges of 16 bytes each give 40 + 32 + 4 = 76.
            return this._record.GetBufferSize() + selbuffSize + 4; // data type: int, 4bytes
        }

        /// <summary>
        /// Makes a deep copy of the RecordTimeRange object
        /// </summary>
        /// <returns></returns>
        public RecordTimeRange Clone()
        {
            // This typed copy relies on the Clone methods of Record and TimeRange, while the
            // ICloneable version below rebuilds the record and ranges through their constructors.
            return new RecordTimeRange
            {
                Record = this.Record.Clone(),
                Selections = new List<TimeRange>(Selections.Select(x => x.Clone()))
            };
        }

        /// <summary>
        /// Creates a copy of the current RecordTimeRange instance.
        /// </summary>
        /// <returns></returns>
        object ICloneable.Clone()
        {
            ITagCollection tags = CollectionInitializer.CreateTagCollection();
            foreach (ITag tag in this._record.Tags)
            {
                tags.Add(new Tag(tag.Name, tag.Value));
            }
            // The tags are copied one by one into a new collection so the copy does not share tag
            // objects with this instance.
            Record record = new Record(this._record.ID, new TimeRange(this._record.TimeRange.StartTime, this._record.TimeRange.EndTime), this._record.Alias, tags);

            List<TimeRange> selections = new List<TimeRange>(_selections.Count);
            foreach (TimeRange range in _selections)
            {
                selections.Add(new TimeRange(range.StartTime, range.EndTime));
            }


            return new RecordTimeRange(record, selections);
        }

        /// <summary>
        /// Compares two Records.
        /// </summary>
        /// <param name="r1"></param>
        /// <param name="r2"></param>
        /// <returns></returns>
        public static bool Compare(Record r1, Record r2)
        {
            if (ReferenceEquals(r1, r2))
            {
                return true;
            }
            else if (ReferenceEquals(r1, null) || ReferenceEquals(r2, null))
            {
                return false;
            }

            if (r1.ID != r2.ID)
            {
                return false;
            }
            // Time ranges are equal when start and end times are equal; unlike Equals this uses
            // the DateTime values and also compares alias and tags.
            if (Compare(r1.TimeRange, r2.TimeRange) != 0)
            {
                return false;
            }
            // string.Compare uses the current culture and is case-sensitive; two null aliases
            // count as equal.
            if (string.Compare(r1.Alias, r2.Alias) != 0)
            {
                return false;
            }
            if (!Compare(r1.Tags, r2.Tags))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Compares two TimeRanges.
        /// </summary>
        /// <param name="tr1"></param>
        /// <param name="tr2"></param>
        /// <returns></returns>
        public static int Compare(ITimeRange tr1, ITimeRange tr2)
        {
            if (tr1 == null && tr2 == null)
            {
                return 0;
            }
            else if (tr1 == null)
            {
                // A null range sorts after a non-null one; the magnitude 2 only marks the null
                // case, callers should test the sign.
                return 2;
            }
            else if (tr2 == null)
            {
                return -2;
            }

            int val = DateTime.Compare(tr1.StartTime, tr2.StartTime);
            if (val == 0)
            {
                val = DateTime.Compare(tr1.EndTime, tr2.EndTime);
            }
            return val;
        }

        /// <summary>
        /// Compares two TagCollections.
        /// </summary>
        /// <param name="tgs1"></param>
        /// <param name="tgs2"></param>
        /// <returns></returns>
        public static bool Compare(ITagCollection tgs1, ITagCollection tgs2)
        {
            if (tgs1 == null && tgs2 == null)
            {
                return true;
            }
            else if (tgs1 == null)
            {
                return false;
            }
            else if (tgs2 == null)
            {
                return false;
            }

            if (tgs1.Count != tgs2.Count)
            {
                return false;
            }
            else
            {
                // Tags are compared by position, so the same tags in a different order make the
                // collections unequal.
                for (int i = 0; i < tgs1.Count; i++)
                {
                    if (!Compare(tgs1[i], tgs2[i]))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Compares two Tags.
        /// </summary>
        /// <param name="t1"></param>
        /// <param name="t2"></param>
        /// <returns></returns>
        public static bool Compare(ITag t1, ITag t2)
        {
            if (t1 == null && t2 == null)
            {
                return true;
            }
            else if (t1 == null)
            {
                return false;
            }
            else if (t2 == null)
            {
                return false;
            }

            if (string.Compare(t1.Name, t2.Name) != 0)
            {
                return false;
            }
            if (string.Compare(t1.Value, t2.Value) != 0)
            {
                return false;
            }

            return true;
        }


        private Record _record;
        private List<TimeRange> _selections;

    }
}
