using System;
using System.IO;

namespace TwinCAT.TargetBrowser.Definition
{
    /// <summary>
    /// A recording of a historical data source (file, database, broker): its id, alias, the time
    /// range it covers and its tags. Binary form: Int64 id, alias as a length-prefixed UTF-8
    /// string, the time range, then the tags.
    /// </summary>
    [Serializable]
    public class Record : IBinarySerializable
    {
        public Record()
            : this(0L, new TimeRange(), "")
        {
        }

        public Record(long id, TimeRange timeRange, string alias)
            : this(id, timeRange, alias, new TagCollection())
        {
        }

        public Record(long id, TimeRange timeRange, string alias, ITagCollection tags)
        {
            this.ID = id;
            this.TimeRange = timeRange;
            this.Alias = alias;
            this.Tags = tags;
        }

        public Record(BinaryReader reader)
            : this()
        {
            Read(reader);
        }

        public long ID { get; private set; }

        public string Alias { get; private set; }

        public TimeRange TimeRange { get; private set; }

        public ITagCollection Tags { get; private set; }

        /// <summary>
        /// A deep copy: new time range and new tags.
        /// </summary>
        public Record Clone()
        {
            TagCollection tags = new TagCollection();
            if (this.Tags != null)
            {
                foreach (ITag tag in this.Tags)
                    tags.Add(new Tag(tag.Name, tag.Value));
            }
            return new Record(this.ID, TimeRange.Clone(this.TimeRange), this.Alias, tags);
        }

        public void Read(BinaryReader reader)
        {
            this.ID = reader.ReadInt64();
            this.Alias = reader.ReadString();
            this.TimeRange = new TimeRange(reader);
            TagCollection tags = new TagCollection();
            tags.Read(reader);
            this.Tags = tags;
        }

        public void Write(BinaryWriter writer)
        {
            writer.Write(this.ID);
            writer.Write(this.Alias ?? "");
            (this.TimeRange ?? new TimeRange()).Write(writer);
            (this.Tags ?? new TagCollection()).Write(writer);
        }

        public int GetBufferSize()
        {
            return 8 + Tag.StringSize(this.Alias) + 16 + (this.Tags ?? new TagCollection()).GetBufferSize();
        }

        public override string ToString()
        {
            return string.IsNullOrEmpty(this.Alias) ? "<" + this.ID + ">" : this.Alias;
        }
    }
}
