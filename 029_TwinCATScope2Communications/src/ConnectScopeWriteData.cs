/*
 * Serializes the connect request a client sends to the scope server, and parses it back from
 * either of two byte layouts. The buffer constructor tries Read first, which expects
 * BinaryWriter-style strings with a 7-bit length prefix. If the flag byte at offset 10 is nonzero,
 * Read stops and ReadPLC parses the same bytes again using fixed-width PLC strings. ToAdsStream
 * always produces the first layout. The three string fields keep a lazily built, length-prefixed
 * UTF-8 encoding that is discarded whenever the string changes, and GetBufferSize sums those same
 * byte arrays, so its size matches what ToAdsStream writes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using TwinCAT.Ads;

namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// Class for connect scope message write data (from Client to Server)
    /// </summary>
    public class ConnectScopeWriteData
    {
        /// <summary>
        /// Ctor for creating write data with all members
        /// </summary>
        /// <param name="startMode"></param>
        /// <param name="stopMode"></param>
        /// <param name="serverWorkFolder"></param>
        /// <param name="storeOnDisk"></param>
        /// <param name="useLocalServer"></param>
        /// <param name="netIdString"></param>
        /// <param name="clientName"></param>
        /// <param name="protocollVersion"></param>
        /// <param name="TimeSyncMode"></param>
        /// <param name="isShaddow"></param>
        public ConnectScopeWriteData(RunMode startMode, StopMode stopMode, string serverWorkFolder, bool storeOnDisk,
            bool useLocalServer, string netIdString, string clientName = "unknown", Int32 protocollVersion = 0,
            int TimeSyncMode = -1, bool isShaddow = false, bool levelArrayMinMax = false, int oldConnectinID = -1)
        {
            // startServerFromFile is forced to false here, so any buffer built from these values
            // takes the length-prefixed string path when it is read back.
            this.StartMode = startMode;
            this.StopMode = stopMode;
            this.ServerWorkFolder = serverWorkFolder;
            this.StoreOnDisk = storeOnDisk;
            this.UseLocalServer = useLocalServer;
            this.NetIDString = netIdString;
            this.startServerFromFile = false;
            this.ClientName = clientName;
            this.ProtocollVersion = protocollVersion;
            this.TimeSyncMode = TimeSyncMode;
            this.IsShaddow = isShaddow;
            this.LevelArrayMinMax = levelArrayMinMax;
            this.OldConnectionID = oldConnectinID;
        }

        /// <summary>
        /// Ctor (old) for creating with object
        /// </summary>
        /// <param name="buffer"></param>
        public ConnectScopeWriteData(byte[] buffer)
        {
            // Read returns false only when the flag byte at offset 10 (after two 4-byte modes and
            // two booleans) is nonzero. ReadPLC returns false only when that byte is zero. Each
            // buffer is therefore handled by exactly one of the two parsers.
            if (!this.Read(buffer) && !this.ReadPLC(buffer))
                throw new System.InvalidOperationException("Error Reading Data from Buffer");
        }

        /// <summary>
        /// Both Read's BinaryReader and ToAdsStream's writer use this encoding, and
        /// StringToByteArray uses it too. That keeps the byte lengths in each string prefix
        /// consistent with the bytes that follow.
        /// </summary>
        private static System.Text.Encoding Encoding
        {
            get { return System.Text.Encoding.UTF8; }
        }

        /// <summary>
        /// Try to read buffer
        /// </summary>
        private bool Read(byte[] bytes)
        {
            using (MemoryStream stream = new MemoryStream(bytes))
            using (BinaryReader reader = new BinaryReader(stream, Encoding))
            {
                // Fixed prefix: 4-byte start mode, 4-byte stop mode, then three one-byte booleans,
                // for 11 bytes in total.
                this.StartMode = (RunMode)reader.ReadUInt32();
                this.StopMode = (StopMode)reader.ReadUInt32();
                this.StoreOnDisk = reader.ReadBoolean();
                this.UseLocalServer = reader.ReadBoolean();
                this.startServerFromFile = reader.ReadBoolean();
                // If startServerFromFile == true then we cannot read the rest of the message: It is written from a PlcVariable and does not contain the REST
                if(this.startServerFromFile)
                {
                    // A nonzero flag marks the PLC layout, whose strings are not length-prefixed.
                    // The fields read so far are overwritten again by ReadPLC.
                    return false;
                }

                // BinaryReader.ReadString expects a 7-bit encoded byte count followed by UTF-8
                // bytes, which is exactly what StringToByteArray produces.
                this.ServerWorkFolder = reader.ReadString();
                this.NetIDString = reader.ReadString();

                // The trailing fields are optional and are read in order only while bytes remain.
                // A shorter buffer leaves the rest at their defaults; for example, TimeSyncMode
                // stays -1 and OldConnectionID stays 0.
                if(reader.BaseStream.Position < reader.BaseStream.Length)
                    this.ClientName = reader.ReadString();
                if (reader.BaseStream.Position < reader.BaseStream.Length)
                    this.ProtocollVersion = reader.ReadInt32();

                if (reader.BaseStream.Position < reader.BaseStream.Length)
                    this.TimeSyncMode = reader.ReadInt32();
                if (reader.BaseStream.Position < reader.BaseStream.Length)
                    this.IsShaddow = reader.ReadBoolean();
                if (reader.BaseStream.Position < reader.BaseStream.Length)
                    this.LevelArrayMinMax = reader.ReadBoolean();
                if (reader.BaseStream.Position < reader.BaseStream.Length)
                    this.OldConnectionID = reader.ReadInt32();

                reader.Close();
            }

            return true;
        }

        private bool ReadPLC(byte[] bytes)
        {
            using (TwinCAT.Ads.AdsStream stream = new TwinCAT.Ads.AdsStream(bytes))
            using (TwinCAT.Ads.AdsBinaryReader reader = new TwinCAT.Ads.AdsBinaryReader(stream))
            {
                this.StartMode = (RunMode)reader.ReadUInt32();
                this.StopMode = (StopMode)reader.ReadUInt32();
                this.StoreOnDisk = reader.ReadBoolean();
                this.UseLocalServer = reader.ReadBoolean();
                // In this layout the flag byte is a mode value, not a boolean: 0 means this is not
                // a PLC buffer, 1 selects an 80-wide work folder field, and any other value
                // selects a 255-wide one.
                byte mode = reader.ReadByte();
                this.startServerFromFile = mode > 0;
                // If startServerFromFile == true then we cannot read the rest of the message: It is written from a PlcVariable and does not contain the REST
                if (!(this.startServerFromFile))
                {
                    // Zero here means the buffer uses the length-prefixed layout that Read
                    // handles.
                    return false;
                }
                if(mode == 1)
                {
                    this.ServerWorkFolder = reader.ReadPlcAnsiString(80);
                }
                else
                {
                    this.ServerWorkFolder = reader.ReadPlcAnsiString(255);
                }
                // Each ReadPlcAnsiString call consumes a fixed-width field of the given size, so
                // every later offset depends on these widths.
                this.NetIDString = reader.ReadPlcAnsiString(23);
                
                // The optional tail is read in the same order as in Read, and each field is again
                // guarded by a check for remaining bytes.
                if (reader.BaseStream.Position < reader.BaseStream.Length)
                    this.ClientName = reader.ReadPlcAnsiString(80);
                if (reader.BaseStream.Position < reader.BaseStream.Length)
                    this.ProtocollVersion = reader.ReadInt32();

                if (reader.BaseStream.Position < reader.BaseStream.Length)
                    this.TimeSyncMode = reader.ReadInt32();
                if (reader.BaseStream.Position < reader.BaseStream.Length)
                    this.IsShaddow = reader.ReadBoolean();
                if (reader.BaseStream.Position < reader.BaseStream.Length)
                    this.LevelArrayMinMax = reader.ReadBoolean();
                if (reader.BaseStream.Position < reader.BaseStream.Length)
                    this.OldConnectionID = reader.ReadInt32();
                reader.Close();
            }

            return true;
        }

        /// <summary>
        /// Get the ADS buffer of this instance
        /// </summary>
        /// <returns></returns>
        public byte[] ToAdsBuffer()
        {
            // GetBuffer returns the stream's underlying array. Because ToAdsStream sizes the
            // stream with GetBufferSize, that array holds exactly the written bytes.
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
            AdsStream stream = new AdsStream(this.GetBufferSize());
            // A plain BinaryWriter is used, but strings are not written with Write(string). Each
            // one goes out as a raw byte array that already carries its 7-bit length prefix.
            BinaryWriter writer = new BinaryWriter(stream, Encoding);

            writer.Write((UInt32)this.StartMode);
            writer.Write((UInt32)this.StopMode);
            writer.Write(this.StoreOnDisk);
            writer.Write(this.UseLocalServer);
            // The flag is always written, so a value of true here would make Read stop after the
            // first 11 bytes.
            writer.Write(this.startServerFromFile);

            // Write(byte[]) adds no length of its own. The prefix comes from StringToByteArray
            // through the cached property.
            writer.Write(this.ServerWorkFolderBytes);
            writer.Write(this.NetIDStringBytes);
            writer.Write(this.ClientNameBytes);

            // Every optional tail field is always written, so Read consumes all of them when it
            // parses this output.
            writer.Write(this.ProtocollVersion);
            writer.Write(this.TimeSyncMode);
            writer.Write(this.IsShaddow);

            writer.Write(this.LevelArrayMinMax);
            writer.Write(this.OldConnectionID);
            
            return stream;
        }

        /// <summary>
        /// Buffer size of this in byte
        /// </summary>
        /// <returns></returns>
        public int GetBufferSize()
        {
            // The 8 covers the two 4-byte modes. For example, with folder "C:\x" (5 bytes with
            // prefix), net id "1.2.3.4.1.1" (12) and client "unknown" (8), the size is
            // 8+5+12+8+3+4+4+1+1+4 = 50.
            return 8 + ServerWorkFolderBytes.Length + NetIDStringBytes.Length + ClientNameBytes.Length
                + 3 // (StoreOnDisk + UseLocalServer + startServerFromFile)
                + 4 // protocollVersion
                + 4 // TimeSyncMode
                + 1 // IsShaddow
                + 1 // LevelArrayMinMax
                + 4 // OldConnectionID
                ;
        }

        #region Private
        /// <summary>
        /// Encode 7bit encoded integer
        /// </summary>
        private static byte[] Encode7Bits(int x)
        {
            // Emits 7 bits per byte, low bits first, and sets 0x80 on each byte except the last.
            // For example, 300 becomes 0xAC then 0x02, and 0 becomes the single byte 0x00 because
            // the loop body always runs once.
            var bytes = new List<byte>();
            do
            {
                int nextByte = x & 0x7f;
                x >>= 7;
                if (x > 0) nextByte |= 0x80;
                bytes.Add((byte)nextByte);
            }
            while (x > 0);
            return bytes.ToArray();
        }

        /// <summary>
        /// Convert string for sending over ADS (using encoding above)
        /// </summary>
        private static byte[] StringToByteArray(string value)
        {
            // Null and empty both become one zero byte, which is a zero-length prefix. A null
            // string therefore reads back as an empty string, not null.
            if (string.IsNullOrEmpty(value))
            {
                return new byte[1];
            }
            byte[] byteValue = Encoding.GetBytes(value);

            // The prefix counts UTF-8 bytes, not characters. For example, "ü" encodes to 2 bytes,
            // so its prefix is 0x02.
            byte[] byteSize = Encode7Bits(byteValue.Length);

            var result = new byte[byteValue.Length + byteSize.Length];
            System.Buffer.BlockCopy(byteSize, 0, result, 0, byteSize.Length);
            System.Buffer.BlockCopy(byteValue, 0, result, byteSize.Length, byteValue.Length);

            return result;
        }
        #endregion

        #region Members
        public RunMode StartMode;
        public StopMode StopMode;

        private string _ServerWorkFolder;
        /// <summary>
        /// Client work folder
        /// </summary>
        public string ServerWorkFolder
        {
            get
            {
                return this._ServerWorkFolder;
            }
            set
            {
                // The cached bytes are cleared only when the value actually changes. The next
                // serialization then re-encodes the new string.
                if (value != this._ServerWorkFolder)
                {
                    this._ServerWorkFolderBytes = null;
                    this._ServerWorkFolder = value;
                }
            }
        }

        private byte[] _ServerWorkFolderBytes;
        private byte[] ServerWorkFolderBytes
        {
            get
            {
                // Built on first use and reused by both GetBufferSize and ToAdsStream, so the
                // string is encoded once per change.
                if (this._ServerWorkFolderBytes == null)
                {
                    this._ServerWorkFolderBytes = StringToByteArray(this.ServerWorkFolder);
                }
                return this._ServerWorkFolderBytes;
            }
        }
        public bool StoreOnDisk;
        public bool UseLocalServer;

        private string _NetIDString;
        public string NetIDString
        {
            get
            {
                return this._NetIDString;
            }
            set
            {
                // Same cache invalidation rule as ServerWorkFolder.
                if (value != this._NetIDString)
                {
                    this._NetIDStringBytes = null;
                    this._NetIDString = value;
                }
            }
        }
        private byte[] _NetIDStringBytes;
        private byte[] NetIDStringBytes
        {
            get
            {
                if (this._NetIDStringBytes == null)
                {
                    this._NetIDStringBytes = StringToByteArray(this.NetIDString);
                }
                return this._NetIDStringBytes;
            }
        }
        /// <summary>
        /// Selects which parser accepts the buffer. Only the buffer constructor sets it to true,
        /// when the flag byte is nonzero.
        /// </summary>
        public bool startServerFromFile;

        private string _ClientName;
        public string ClientName
        {
            get
            {
                return this._ClientName;
            }
            set
            {
                // Same cache invalidation rule as ServerWorkFolder.
                if (value != this._ClientName)
                {
                    this._ClientNameBytes = null;
                    this._ClientName = value;
                }
            }
        }
        private byte[] _ClientNameBytes;
        private byte[] ClientNameBytes
        {
            get
            {
                if (this._ClientNameBytes == null)
                {
                    this._ClientNameBytes = StringToByteArray(this.ClientName);
                }
                return this._ClientNameBytes;
            }
        }
        public Int32 ProtocollVersion;

        public bool IsShaddow;
        public bool LevelArrayMinMax;

        public Int32 OldConnectionID;
        #endregion

        /// <summary>
        /// Stays -1 when a received buffer ends before this field.
        /// </summary>
        public int TimeSyncMode = -1;
    }
}
