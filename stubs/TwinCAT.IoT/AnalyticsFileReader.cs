// Stand-in for the reader of the IoT communication library's analytics files
// (TwinCAT.IoT.Communication.File: TcIoTFile, TcIoTFile_Data). It opens a folder written by
// TcIoTFileWriter (or a file in it): the symbol layout and the data files written with it, in the
// order of their start times. A data file written with another layout is refused.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using TwinCAT.IoT.Communication.PayLoad;
using TwinCAT.IoT.Communication.Stream;

namespace TwinCAT.IoT.Communication.File
{
    /// <summary>A data file of the folder: its record name and its samples.</summary>
    public class TcIoTFile_Data
    {
        internal TcIoTFile_Data(TcIoTBinaryStream data)
        {
            Data = data;
        }

        public string RecordName => Data.Header.RecordName;

        public TcIoTBinaryStream Data { get; }
    }

    /// <summary>The library's reader of a recording kept in its local database; here it reads the same folder.</summary>
    public class TcIoTSqLiteFile : TcIoTFile
    {
        public TcIoTSqLiteFile(string path, bool readOnly, bool cacheSamples) : base(path, false, readOnly, cacheSamples, false, -1L)
        {
        }
    }

    public partial class TcIoTFile : IDisposable
    {
        private List<TcIoTFile_Data> dataList;

        public TcIoTFile(string path) : this(path, false, false, false, false, -1L)
        {
        }

        /// <summary>Opens the folder (or the folder of the file). With includeSubFolders data files
        /// of sub-folders count too; maxDataFiles (when not negative) limits the data files read.
        /// The other options of the library's reader are taken and not needed here.</summary>
        public TcIoTFile(string path, bool includeSubFolders, bool readOnly, bool cacheSamples, bool preload, long maxDataFiles)
        {
            string folder = Directory.Exists(path) ? path : Path.GetDirectoryName(path);
            string layout = Path.Combine(folder, TcIoTFileWriter.LayoutFileName);
            if (!System.IO.File.Exists(layout))
                throw new FileNotFoundException("No analytics file layout in " + folder, layout);
            Folder = folder;
            Symbols = new TcIoTStream_Symbols(TcIoTSymbolStream.FromXml(XElement.Load(layout)));
            var files = Directory.GetFiles(folder, "*.tay", includeSubFolders ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly)
                .Select(f => new TcIoTFile_Data(new TcIoTBinaryStream(f)))
                .OrderBy(d => d.Data.Header.StreamStartTime).ThenBy(d => d.Data.FilePath, StringComparer.Ordinal).ToList();
            var foreign = files.FirstOrDefault(d => d.Data.Header.Hash != Symbols.SymbolStream.Header.Hash);
            if (foreign != null)
                throw new InvalidDataException(string.Format("{0} was written with another symbol layout.", foreign.Data.FilePath));
            dataList = maxDataFiles >= 0 ? files.Take((int)maxDataFiles).ToList() : files;
        }

        public string Folder { get; }

        public TcIoTStream_Symbols Symbols { get; }

        public IEnumerable<TcIoTFile_Data> DataList => dataList;

        /// <summary>The data files holding samples from start to end.</summary>
        public IEnumerable<TcIoTFile_Data> GetSubDataList(long start, long end)
        {
            for (int i = 0; i < dataList.Count; i++)
            {
                long next = i + 1 < dataList.Count ? dataList[i + 1].Data.Header.StreamStartTime : long.MaxValue;
                if (dataList[i].Data.Header.StreamStartTime <= end && next > start)
                    yield return dataList[i];
            }
        }

        /// <summary>The header of the first data file; null when there is none.</summary>
        public TcIoTBinaryStreamHeader GetFirstHeader() => dataList.FirstOrDefault()?.Data.Header;

        /// <summary>The samples of all data files from start to end, every downSampling-th one.</summary>
        public IEnumerable<TcIoTBinaryStreamSample> GetBinaryStreamSamples(long start, long end, uint downSampling = 1, CancellationToken? token = null)
        {
            long n = 0;
            foreach (var data in GetSubDataList(start, end))
            {
                foreach (var sample in data.Data.GetBinaryStreamSamples(start, end, token ?? CancellationToken.None))
                {
                    if (n++ % Math.Max(1, downSampling) == 0)
                        yield return sample;
                }
            }
        }

        public void Dispose()
        {
            dataList = new List<TcIoTFile_Data>();
        }
    }
}
