/*
 * Describes a file target: a path, a records container, a cycle time and a compression name. Read
 * takes the path with BinaryReader.ReadString and builds a new RecordsContainer from the same
 * reader. Write emits the path's ToByteArray bytes and then the records. CycleTime and Compression
 * are not serialized, but Equals does compare them.
 */
using System;
using System.IO;
using System.Text;
using TwinCAT.Ads;
using TwinCAT.Scope2.Communications.TargetDefinitions;

namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// This class represents the IoT file target
    /// </summary>
    public class IotFileTarget
    {
        public IotFileTarget()
        {
            FilePath = "unknown";
            Records = new RecordsContainer();
        }

        /// <summary>
        /// The records argument is stored as given, without a null check.
        /// </summary>
        public IotFileTarget(string filePath, RecordsContainer records, uint cycletime)
        {
            FilePath = filePath;
            Records = records;
            CycleTime = cycletime;
        }
        /// <summary>
        /// this() sets defaults first. Read then replaces FilePath and Records with the parsed
        /// values.
        /// </summary>
        public IotFileTarget(Byte[] data) : this()
        {
            BinaryReader reader = new BinaryReader(new AdsStream(data));
            this.Read(reader);
            reader.Close();
        }

        /// <summary>
        /// FilePath and Records come only from Read here. CycleTime and Compression keep their
        /// field initializers.
        /// </summary>
        public IotFileTarget(System.IO.BinaryReader reader)
        {
            this.Read(reader);
        }

        /// <summary>
        /// Take a reader and read all members from it
        /// </summary>
        /// <param name="reader"></param>
        private void Read(BinaryReader reader)
        {
            this.FilePath = reader.ReadString();
            // A fresh container is built from the reader, replacing the one the default
            // constructor created.
            this.Records = new RecordsContainer(reader);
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
            AdsStream stream = new AdsStream(new byte[this.GetBufferSize()]);
            // UTF-8 is given to the writer explicitly. Write itself emits only raw byte arrays and
            // the records.
            BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8);
            this.Write(writer);

            return stream;
        }

        /// <summary>
        /// Take a writer and write all members to it
        /// </summary>
        /// <param name="writer"></param>
        public void Write(BinaryWriter writer)
        {
            writer.Write(this.FilePath.ToByteArray());
            this.Records.Write(writer);
        }

        public int GetBufferSize()
        {
            // Doubles the byte count of the path's ToByteArray result and adds the records' size.
            // The result is the array length that ToAdsStream allocates.
            return 2 * this.FilePath.ToByteArray().Length + this.Records.GetBufferSize();
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;

            IotFileTarget other = obj as IotFileTarget;
            if (other == null) return false;

            // Unlike DbTarget, the path comparison here is case-sensitive. "a.csv" and "A.csv" are
            // different targets.
            if (string.Compare(this.FilePath, other.FilePath) != 0) return false;
            if (!this.Records.Compare(other.Records)) return false;
            if (CycleTime != other.CycleTime) return false;
            if (Compression != other.Compression) return false;

            return true;
        }

        public override int GetHashCode()
        {
            // A constant hash keeps Equals and GetHashCode consistent, but it puts all instances
            // in one bucket.
            return 0;
        }

        #region Members
        public string FilePath;
        public TwinCAT.Scope2.Communications.TargetDefinitions.RecordsContainer Records;
        public UInt64 CycleTime = 100000; //in ns or Ticks (default: 10ms = 100000 ticks)
        public string Compression = "Analytics_Compression_None";
        #endregion
    }
}
