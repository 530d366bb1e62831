using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace TwinCAT.Scope2.Communications.TargetDefinitions
{
    /// <summary>
    /// Wraps a list of record ranges; GetRecords returns the same list instance, not a copy.
    /// Binary form: Int32 count, then each record range. XML form: a Records element with one
    /// Record element per range.
    /// </summary>
    public class RecordsContainer : IEnumerable<RecordTimeRange>, ICloneable
    {
        public RecordsContainer()
            : this(new List<RecordTimeRange>())
        {
        }

        public RecordsContainer(List<RecordTimeRange> records)
        {
            Records = records ?? new List<RecordTimeRange>();
        }

        public RecordsContainer(BinaryReader reader)
            : this()
        {
            Read(reader);
        }

        List<RecordTimeRange> Records { get; }

        public List<RecordTimeRange> GetRecords()
            => Records;

        public int Count => Records.Count;

        public void Add(RecordTimeRange record)
        {
            Records.Add(record);
        }

        public void Read(BinaryReader reader)
        {
            Records.Clear();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                RecordTimeRange record = new RecordTimeRange();
                record.Read(reader);
                Records.Add(record);
            }
        }

        public void Write(BinaryWriter writer)
        {
            writer.Write(Records.Count);
            foreach (RecordTimeRange record in Records)
            {
                record.Write(writer);
            }
        }

        public int GetBufferSize()
        {
            return sizeof(int) + Records.Sum(x => x.GetBufferSize());
        }

        /// <summary>
        /// Reads the Record elements of the Records element of a target definition.
        /// </summary>
        public void Parse(XElement xTargetInfo)
        {
            Records.Clear();
            XElement xRecords = xTargetInfo.Element("Records");
            if (xRecords == null)
            {
                return;
            }
            foreach (XElement xRecord in xRecords.Elements("Record"))
            {
                RecordTimeRange record = new RecordTimeRange();
                record.Parse(xRecord);
                Records.Add(record);
            }
        }

        /// <summary>
        /// Adds a Records element to a target definition; none when there are no records.
        /// </summary>
        public void WriteTo(XElement xTargetInfo)
        {
            if (Records.Count > 0)
            {
                xTargetInfo.Add(new XElement("Records", Records.Select(x => x.WriteXElement())));
            }
        }

        /// <summary>
        /// Same records with the same selections, in the same order.
        /// </summary>
        public bool Compare(RecordsContainer other)
        {
            return other != null && Records.SequenceEqual(other.Records);
        }

        public object Clone()
        {
            return new RecordsContainer(Records.Select(x => x.Clone()).ToList());
        }

        public IEnumerator<RecordTimeRange> GetEnumerator()
        {
            return Records.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public override string ToString()
        {
            string retValue = string.Empty;
            foreach (var item in Records)
            {
                // Items are joined with ", "; an empty list yields an empty string.
                if (string.IsNullOrEmpty(retValue))
                {
                    retValue += item.ToString();
                }
                else
                {
                    retValue += string.Format(", {0}", item);
                }
            }
            return retValue;
        }
    }
}
