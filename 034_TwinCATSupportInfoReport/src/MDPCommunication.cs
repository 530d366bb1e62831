using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using TwinCAT.Ads;

namespace TwinCAT.SupportInfoReport
{
    /// <summary>
    /// Reaches a target's system service (ADS port 10000): its device manager (MDP) tells which
    /// modules the target has and the drives of its disk management; its file services list a
    /// folder and read a file, which CopyFile copies into LocalFolder.
    /// </summary>
    internal class MDPCommunication
    {
        /// <summary>MDP objects: the index offset holds the object's index in its high word and the
        /// subindex in its low word; the write data is empty and the object's bytes are read.</summary>
        internal const uint MdpIndexGroup = 0xF302;
        /// <summary>Module list: subindex 0 the number of modules (UINT), subindex n the type of the
        /// n-th module in the high word and its id in the low word (UDINT).</summary>
        internal const ushort ModuleListIndex = 0xF020;
        internal const ushort FileSystemObjectType = 0x000C;
        internal const ushort DiskManagementType = 0x001D;
        /// <summary>Drive list of the disk management module with id n: index 0x8001 + (n &lt;&lt; 4);
        /// subindex 0 the number of drives (UINT), subindex n the n-th drive's name (STRING, e.g. "C:\").</summary>
        internal const ushort DriveListIndex = 0x8001;
        /// <summary>File services: find (write the search pattern; read per entry a byte, 1 for a folder,
        /// and the name ending in a zero byte), open for reading (write the path; read the handle,
        /// UDINT), read (offset: the handle; read the next bytes) and close (offset: the handle).</summary>
        internal const uint FileOpen = 120, FileClose = 121, FileRead = 122, FileFind = 133;
        private const int ListingSize = 0x10000, ChunkSize = 0x4000, StringSize = 256;

        private TcAdsClient client;

        /// <summary>The local folder that CopyFile copies into.</summary>
        public string LocalFolder { get; set; } = Path.Combine(Path.GetTempPath(), "SupportInfoReport");

        /// <summary>Connects to the target's system service; false when the target does not answer.</summary>
        public bool Connect(AmsNetId amsNetId)
        {
            try
            {
                if (client != null)
                    client.Dispose();
                client = new TcAdsClient();
                client.Connect(amsNetId, (int)AmsPort.SystemService);
                client.ReadState();
                return true;
            }
            catch (AdsException)
            {
                return false;
            }
        }

        public bool FileSystemObjectAvailable()
        {
            return ModuleId(FileSystemObjectType) >= 0;
        }

        public bool DiskManagementAvailable()
        {
            return ModuleId(DiskManagementType) >= 0;
        }

        /// <summary>The target's drives; false when it has no disk management.</summary>
        public bool DriveLetter(out List<string> drives)
        {
            drives = new List<string>();
            int id = ModuleId(DiskManagementType);
            if (id < 0)
                return false;
            ushort index = (ushort)(DriveListIndex + (id << 4));
            int count = BitConverter.ToUInt16(ReadObject(index, 0, 2), 0);
            for (int i = 1; i <= count; i++)
                drives.Add(ToText(ReadObject(index, (ushort)i, StringSize)));
            return true;
        }

        /// <summary>The folders and files that match the search pattern, e.g. "C:\Windows\*".</summary>
        public bool FileSystemObject(string searchPattern, out List<ST_DirInfo> entries)
        {
            entries = new List<ST_DirInfo>();
            byte[] listing = ReadWrite(FileFind, 0, ListingSize, ToBytes(searchPattern));
            for (int start = 0; start < listing.Length;)
            {
                int end = Array.IndexOf(listing, (byte)0, start + 1);
                if (end < 0)
                    end = listing.Length;
                entries.Add(new ST_DirInfo() { isDirectory = listing[start] == 1, Name = Encoding.UTF8.GetString(listing, start + 1, end - start - 1) });
                start = end + 1;
            }
            return true;
        }

        /// <summary>Copies the target's file into LocalFolder under its name; false when it cannot be read.</summary>
        public bool CopyFile(string path)
        {
            try
            {
                uint handle = BitConverter.ToUInt32(ReadWrite(FileOpen, 0, 4, ToBytes(path)), 0);
                try
                {
                    Directory.CreateDirectory(LocalFolder);
                    using (var file = File.Create(Path.Combine(LocalFolder, path.Substring(path.LastIndexOf('\\') + 1))))
                    {
                        byte[] chunk;
                        do
                        {
                            chunk = ReadWrite(FileRead, handle, ChunkSize, new byte[0]);
                            file.Write(chunk, 0, chunk.Length);
                        }
                        while (chunk.Length == ChunkSize);
                    }
                }
                finally
                {
                    ReadWrite(FileClose, handle, 0, new byte[0]);
                }
                return true;
            }
            catch (AdsException)
            {
                return false;
            }
            catch (IOException)
            {
                return false;
            }
        }

        /// <summary>The id of the target's first module of the type; -1 when it has none.</summary>
        private int ModuleId(ushort type)
        {
            int count = BitConverter.ToUInt16(ReadObject(ModuleListIndex, 0, 2), 0);
            for (int i = 1; i <= count; i++)
            {
                uint module = BitConverter.ToUInt32(ReadObject(ModuleListIndex, (ushort)i, 4), 0);
                if (module >> 16 == type)
                    return (int)(module & 0xFFFF);
            }
            return -1;
        }

        private byte[] ReadObject(ushort index, ushort subIndex, int length)
        {
            return ReadWrite(MdpIndexGroup, (uint)index << 16 | subIndex, length, new byte[0]);
        }

        private byte[] ReadWrite(uint indexGroup, uint indexOffset, int readLength, byte[] write)
        {
            byte[] read = new byte[readLength];
            int count = client.ReadWrite(indexGroup, indexOffset, read, 0, readLength, write, 0, write.Length);
            Array.Resize(ref read, count);
            return read;
        }

        private static byte[] ToBytes(string text)
        {
            return Encoding.UTF8.GetBytes(text + "\0");
        }

        private static string ToText(byte[] data)
        {
            int end = Array.IndexOf(data, (byte)0);
            return Encoding.UTF8.GetString(data, 0, end < 0 ? data.Length : end);
        }
    }
}
