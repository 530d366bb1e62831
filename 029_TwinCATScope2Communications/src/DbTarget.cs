/*
 * Describes a database target: an id, five strings, and a records container. Read and Write handle
 * the fields in the same order: a UInt32 id, the five strings, then the container's own data.
 * ToAdsStream allocates GetBufferSize bytes up front and then calls Write. Equality compares the
 * id, the five strings without regard to case, and the records.
 */
using System;

using TwinCAT.Ads;
using TwinCAT.Scope2.Communications.TargetDefinitions;

namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// This class represents the Db target
    /// </summary>
    public class DbTarget
    {
        public DbTarget()
        {
            // Starting every string as empty, not null, lets GetBufferSize read each Length
            // without a null check.
            this.Id = 0;
            this.ServerNetId = "";
            this.Type = "";
            this.Table = "";
            this.Select = "";
            this.Column = "";

            Records = new RecordsContainer();
        }
        /// <summary>
        /// Chaining to this() first ensures Records exists before Read calls Records.Read on it.
        /// </summary>
        public DbTarget(Byte[] data) : this()
        {
            AdsBinaryReader reader = new AdsBinaryReader(new AdsStream(data));
            this.Read(reader);
            reader.Close();
        }

        /// <summary>
        /// This constructor does not chain to this(). Records comes only from its field
        /// initializer, which still runs, so Read can fill it. The strings stay null until Read
        /// sets them.
        /// </summary>
        public DbTarget(AdsBinaryReader reader)
        {
            this.Read(reader);
        }

        /// <summary>
        /// Take a reader and read all members from it
        /// </summary>
        /// <param name="reader"></param>
        private void Read(AdsBinaryReader reader)
        {
            this.Id = reader.ReadUInt32();
            this.ServerNetId = reader.ReadString();
            this.Type = reader.ReadString();
            this.Table = reader.ReadString();
            this.Select = reader.ReadString();
            this.Column = reader.ReadString();

            // The container reads itself from the current reader position, so it must come after
            // the five strings.
            this.Records.Read(reader);
        }

        /// <summary>
        /// Get the ADS buffer of this instance
        /// </summary>
        /// <returns></returns>
        public byte[] ToAdsBuffer()
        {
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
            // The stream wraps a new array of GetBufferSize bytes, and Write then fills it from
            // the start.
            AdsStream stream = new AdsStream(new byte[this.GetBufferSize()]);
            AdsBinaryWriter writer = new AdsBinaryWriter(stream);
            this.Write(writer);

            return stream;
        }

        /// <summary>
        /// Take a writer and write all members to it
        /// </summary>
        /// <param name="writer"></param>
        public void Write(AdsBinaryWriter writer)
        {
            writer.Write(this.Id);
            writer.Write(this.ServerNetId);
            writer.Write(this.Type);
            writer.Write(this.Table);
            writer.Write(this.Select);
            writer.Write(this.Column);

            this.Records.Write(writer);
        }


        public int GetBufferSize()
        {
            // Counts two bytes for each character plus one for each of the five strings, then adds
            // 4 for the id and the records' own size. For example, with all strings empty the
            // result is 2*5 + 4 = 14, plus the records.
            return 2 * (
                this.ServerNetId.Length + 1 +
                this.Type.Length + 1 +
                this.Table.Length + 1 +
                this.Select.Length + 1 +
                this.Column.Length + 1) + 4 + this.Records.GetBufferSize();
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;

            DbTarget other = obj as DbTarget;
            if (other == null) return false;

            if (this.Id != other.Id) return false;
            // The true argument makes these string comparisons ignore case, so "Table1" and
            // "TABLE1" count as equal. CycleTime is not read, written or compared in this class.
            if (string.Compare(this.ServerNetId, other.ServerNetId, true) != 0) return false;
            if (string.Compare(this.Type, other.Type, true) != 0) return false;
            if (string.Compare(this.Table, other.Table, true) != 0) return false;
            if (string.Compare(this.Select, other.Select, true) != 0) return false;
            if (string.Compare(this.Column, other.Column, true) != 0) return false;
            if (!this.Records.Compare(other.Records)) return false;

            return true;
        }

        public override int GetHashCode()
        {
            // A constant hash keeps equal objects hashing alike, but it places every instance in
            // the same hash bucket.
            return 0;
        }

        #region Members
        public UInt32 Id;
        public string ServerNetId;
        public string Type;
        public string Table;
        public string Select;
        public string Column;

        public RecordsContainer Records = new RecordsContainer();
        public UInt64 CycleTime = 100000; //in ns or Ticks (default: 10ms = 100000 ticks);
        #endregion
    }
}
