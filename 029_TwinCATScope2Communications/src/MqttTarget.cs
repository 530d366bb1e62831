/*
 * Describes an MQTT target: host, topic, layout GUID, records and connection settings. Write emits
 * host and topic as ToByteArray bytes, then the GUID and the records, then a 4-byte length
 * followed by the UTF-8 text of the serialized settings. Read parses the same order and checks
 * that length before reading. The serialized settings text is cached and cleared whenever
 * ConnectionString is replaced. A null ConnectionString serializes as the shared text of a default
 * ConnectionSettings. The stream fields and CycleTime are not part of this serialization.
 */
using System;
using System.IO;
using System.Text;
using TwinCAT.IoT.MQTT;
using TwinCAT.Ads;
using TwinCAT.Scope2.Communications.TargetDefinitions;

namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// This class represents the Mqtt target
    /// </summary>
    public class MqttTarget
    {
        #region Members
        public string Host;
        public string Topic;
        public Guid Layout;

        public RecordsContainer Records = new RecordsContainer();
        public UInt64 CycleTime = 100000; //in ns or Ticks (default: 10ms = 100000 ticks)

        public string StreamTopic = "unknown";
        public string StreamAlias = "unknown";
        public Guid StreamSystemID = Guid.Empty;

        /// <summary>
        /// Built once, on first use, from a default ConnectionSettings, then reused by every
        /// instance whose settings are null.
        /// </summary>
        private static string _EmptyConnectionsSettingsString;
        private static string EmptyConnectionsSettings
        {
            get
            {
                if (null == _EmptyConnectionsSettingsString)
                {
                    new ConnectionSettings().Write(out _EmptyConnectionsSettingsString);
                }
                return _EmptyConnectionsSettingsString;
            }
        }



        ConnectionSettings _connectionString;
        string _serializedConnectionString;
        string SerializedConnectionString
        {
            get
            {
                // Because of this fallback, Write always has a string to encode, so the length
                // field is written even when no settings were given.
                if (null == ConnectionString)
                    return EmptyConnectionsSettings;
                if (null == _serializedConnectionString)
                {
                    ConnectionString.Write(out _serializedConnectionString);
                }
                return _serializedConnectionString;
            }
        }
        public ConnectionSettings ConnectionString
        {
            get { return _connectionString; }
            set
            {
                // The cached text is discarded only when the stored settings are null or differ
                // from the new value by Equals.
                if (null == _connectionString || !_connectionString.Equals(value))
                {
                    _connectionString = value;
                    _serializedConnectionString = null;
                }
            }
        }
        #endregion

        #region C'tor
        public MqttTarget()
        {
            Host = "Local";
            Topic = "Topic";
            Layout = Guid.Empty;
            Records = new RecordsContainer();
        }

        public MqttTarget(string host, string topic, Guid layout, RecordsContainer records,
            ConnectionSettings connectionString, string streamTopic, string streamAlias, UInt64 cycleTime)
        {
            Host = host;
            Topic = topic;
            Layout = layout;
            // When records is null, the container from the field initializer is kept, so Records
            // is never left null by this constructor.
            if (null != records)
                Records = records;
            // Assigning through the property, not the field, resets the serialized cache.
            ConnectionString = connectionString;
            StreamTopic = streamTopic;
            StreamAlias = streamAlias;
            CycleTime = cycleTime;
        }
        #endregion

        #region Data read/write

        /// <summary>
        /// Take a reader and read all members from it
        /// </summary>
        /// <param name="reader"></param>
        private void Read(BinaryReader reader, bool ParseConnectionString = true)
        {
            this.Host = reader.ReadString();
            this.Topic = reader.ReadString();
            this.Layout = reader.ReadGuid();
            // Reads into the existing container. The byte-array constructor creates it through
            // this(), and the reader constructor relies on the field initializer.
            this.Records.Read(reader);

            int length = reader.ReadInt32();
            // Rejects a negative length, or one longer than the bytes left in a seekable stream,
            // before allocating. For example, with 10 bytes remaining, a length of 100 throws
            // InvalidDataException.
            if (length < 0 ||
                (reader.BaseStream.CanSeek && length > reader.BaseStream.Length - reader.BaseStream.Position))
                throw new InvalidDataException("Invalid connection settings length");
            byte[] bbuffer = new byte[length];
            reader.Read(bbuffer, 0, length);
            string stringBuffer = Encoding.UTF8.GetString(bbuffer);
            // When parsing is turned off, the settings bytes are still consumed, keeping the
            // reader positioned after this target, but default settings are stored.
            if (ParseConnectionString)
                ConnectionString = ConnectionSettings.FromString(stringBuffer);
            else
                ConnectionString = new ConnectionSettings();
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
            BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8);
            this.Write(writer);

            return stream;
        }


        public MqttTarget(System.IO.BinaryReader reader, bool ParseConnectionString = true)
        {
            this.Read(reader, ParseConnectionString);
        }

        /// <summary>
        /// this() runs first so Records exists before Read fills it.
        /// </summary>
        public MqttTarget(Byte[] data, bool ParseConnectionString = true) : this()
        {
            BinaryReader reader = new BinaryReader(new AdsStream(data), Encoding.UTF8);
            this.Read(reader, ParseConnectionString);
            reader.Close();
        }

        /// <summary>
        /// Take a writer and write all members to it
        /// </summary>
        /// <param name="writer"></param>
        public void Write(BinaryWriter writer)
        {
            // Host and topic go out as ToByteArray bytes, and Read takes them back with
            // ReadString, so the two must stay in step.
            writer.Write(this.Host.ToByteArray());
            writer.Write(this.Topic.ToByteArray());
            writer.WriteGuid(this.Layout);
            this.Records.Write(writer);
            // Write the serialized version of connection settings
            // Encode this using UTF-8 encoding, 
            // why: its variable length encoding is better
            //      compatible with Unicode
            byte[] buffer = System.Text.Encoding.UTF8.GetBytes(SerializedConnectionString);
            // write the length of this byte sequence
            writer.Write(buffer.Length);
            // write the data itself
            writer.Write(buffer);
        }

        public int GetBufferSize()
        {
            // 16 is the GUID and 4 is the settings length prefix. The doubled term covers host and
            // topic bytes plus StreamTopic and StreamAlias, each plus one, and the records and
            // settings bytes are added on top.
            return 16 + 2 * (this.Host.ToByteArray().Length +
                this.Topic.ToByteArray().Length +
                this.StreamTopic.Length + 1 + this.StreamAlias.Length + 1) +
                Records.GetBufferSize() + 4 + this.GetByteArrayLength();
        }

        private int GetByteArrayLength()
        {
            // Encodes the same string that Write sends, so this count equals the length value
            // Write emits.
            return System.Text.Encoding.UTF8.GetBytes(SerializedConnectionString).Length;
        }
        #endregion

        public override bool Equals(object obj)
        {
            if (obj == null) return false;

            MqttTarget other = obj as MqttTarget;
            if (other == null) return false;

            if (string.Compare(this.Host, other.Host, true) != 0) return false;
            if (string.Compare(this.Topic, other.Topic, true) != 0) return false;
            if (!this.Records.Compare(other.Records)) return false;
            // Two null settings count as equal. Otherwise IsEqualTo decides. Layout and CycleTime
            // are not compared.
            if (null == this.ConnectionString)
            {
                if (null != other.ConnectionString) return false;
            }
            else if (!this.ConnectionString.IsEqualTo(other.ConnectionString)) return false;
            return true;
        }

        public override int GetHashCode()
        {
            // A constant hash keeps Equals and GetHashCode consistent, but every instance shares
            // one bucket.
            return 0;
        }
    }
}
