using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using TwinCAT.Ads;

namespace Examples.SupportInfo
{
    /// <summary>
    /// Plays a remote target's system service (an in-process ADS device at the NetId, port 10000)
    /// as the remote file dialog reaches it: its device manager lists a disk management module
    /// (with the drives) and a file system object module, and its file services find, open, read
    /// and close files. Each drive ("C:") is a folder of this machine.
    /// </summary>
    public sealed class RemoteTarget : IDisposable
    {
        private const uint Mdp = 0xF302, FileOpen = 120, FileClose = 121, FileRead = 122, FileFind = 133;
        private const ushort ModuleList = 0xF020, FileSystemObjectType = 0x000C, DiskManagementType = 0x001D;
        private const ushort DiskManagementId = 1, FileSystemObjectId = 2;
        private readonly AdsDevice device;
        private readonly Dictionary<string, string> drives;
        private readonly List<uint> modules = new List<uint>();
        private readonly Dictionary<uint, FileStream> files = new Dictionary<uint, FileStream>();
        private uint nextHandle = 1;

        /// <summary>drives: drive ("C:") to folder; without fileSystem the target has neither the
        /// file system object nor the disk management module.</summary>
        public RemoteTarget(string netId, IDictionary<string, string> drives, bool fileSystem = true)
        {
            this.drives = new Dictionary<string, string>(drives, StringComparer.OrdinalIgnoreCase);
            if (fileSystem)
            {
                modules.Add((uint)DiskManagementType << 16 | DiskManagementId);
                modules.Add((uint)FileSystemObjectType << 16 | FileSystemObjectId);
            }
            device = new AdsDevice(new AmsAddress(netId, (int)AmsPort.SystemService), "Remote PC");
            device.ReadWriteHandler = Answer;
        }

        private byte[] Answer(uint indexGroup, uint indexOffset, byte[] write, int readLength)
        {
            switch (indexGroup)
            {
                case Mdp:
                    return MdpObject((ushort)(indexOffset >> 16), (ushort)indexOffset);
                case FileFind:
                    return Find(ToText(write));
                case FileOpen:
                    string path = LocalPath(ToText(write));
                    if (Directory.Exists(path))
                        throw new AdsErrorException("Not a file: " + ToText(write), AdsErrorCode.DeviceNotFound);
                    var stream = File.OpenRead(path);
                    files.Add(nextHandle, stream);
                    return BitConverter.GetBytes(nextHandle++);
                case FileRead:
                    var data = new byte[readLength];
                    int count = OpenFile(indexOffset).Read(data, 0, readLength);
                    return data.Take(count).ToArray();
                case FileClose:
                    OpenFile(indexOffset).Dispose();
                    files.Remove(indexOffset);
                    return new byte[0];
            }
            throw new AdsErrorException("Invalid index group", AdsErrorCode.DeviceInvalidGroup);
        }

        private byte[] MdpObject(ushort index, ushort subIndex)
        {
            List<byte[]> entries;
            if (index == ModuleList)
                entries = modules.Select(BitConverter.GetBytes).ToList();
            else if (index == 0x8001 + (DiskManagementId << 4) && modules.Count > 0)
                entries = drives.Keys.Select(d => Encoding.UTF8.GetBytes(d + "\\\0")).ToList();
            else
                throw new AdsErrorException("No such object", AdsErrorCode.DeviceInvalidOffset);
            if (subIndex == 0)
                return BitConverter.GetBytes((ushort)entries.Count);
            if (subIndex > entries.Count)
                throw new AdsErrorException("No such subindex", AdsErrorCode.DeviceInvalidOffset);
            return entries[subIndex - 1];
        }

        /// <summary>The entries matching a pattern such as "C:\Windows\*": a byte (1 for a folder) and the name ending in a zero byte.</summary>
        private byte[] Find(string pattern)
        {
            int split = pattern.LastIndexOf('\\');
            string folder = LocalPath(pattern.Substring(0, split)), mask = pattern.Substring(split + 1);
            if (!Directory.Exists(folder))
                throw new AdsErrorException("Folder not found: " + pattern, AdsErrorCode.DeviceNotFound);
            var listing = new List<byte>();
            foreach (string entry in Directory.GetFileSystemEntries(folder, mask))
            {
                listing.Add((byte)(Directory.Exists(entry) ? 1 : 0));
                listing.AddRange(Encoding.UTF8.GetBytes(Path.GetFileName(entry) + "\0"));
            }
            return listing.ToArray();
        }

        /// <summary>The path on this machine of a target path such as "C:\Windows\win.ini".</summary>
        private string LocalPath(string path)
        {
            string[] parts = path.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || !drives.TryGetValue(parts[0], out string root))
                throw new AdsErrorException("No such drive: " + path, AdsErrorCode.DeviceNotFound);
            string local = Path.Combine(new[] { root }.Concat(parts.Skip(1)).ToArray());
            if (!File.Exists(local) && !Directory.Exists(local))
                throw new AdsErrorException("Not found: " + path, AdsErrorCode.DeviceNotFound);
            return local;
        }

        private FileStream OpenFile(uint handle)
        {
            if (!files.TryGetValue(handle, out var stream))
                throw new AdsErrorException("Invalid file handle", AdsErrorCode.DeviceInvalidOffset);
            return stream;
        }

        private static string ToText(byte[] data)
        {
            int end = Array.IndexOf(data, (byte)0);
            return Encoding.UTF8.GetString(data, 0, end < 0 ? data.Length : end);
        }

        public void Dispose()
        {
            foreach (var stream in files.Values)
                stream.Dispose();
            device.Dispose();
        }
    }
}
