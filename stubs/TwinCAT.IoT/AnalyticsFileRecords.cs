// Stand-in for the records of the IoT communication library's analytics files
// (TwinCAT.IoT.Communication: Record; TcIoTFile.Records). A record is the run of data files that
// share a record name: it starts with the first sample of its first data file and ends one cycle
// after the last sample of its last one.
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using TwinCAT.IoT.Communication.File;

namespace TwinCAT.IoT.Communication
{
    public class Record
    {
        public Record(string name, long startTimestamp, long endTimestamp)
        {
            Name = name;
            StartTimestamp = startTimestamp;
            EndTimestamp = endTimestamp;
        }

        public string Name { get; }

        /// <summary>File time of the first sample.</summary>
        public long StartTimestamp { get; }

        /// <summary>File time one cycle after the last sample.</summary>
        public long EndTimestamp { get; }

        /// <summary>The record's number in the folder, counted from 1 in the order of the start times.</summary>
        public long ID { get; internal set; }

        public System.DateTime StartDateTime => System.DateTime.FromFileTime(StartTimestamp);

        public System.DateTime EndDateTime => System.DateTime.FromFileTime(EndTimestamp);
    }
}

namespace TwinCAT.IoT.Communication.File
{
    public partial class TcIoTFile
    {
        private List<Record> records;

        /// <summary>The number of data files read.</summary>
        public int DataFileCount => dataList.Count;

        /// <summary>The records of the folder, in the order of their start times.</summary>
        public List<Record> Records
        {
            get
            {
                if (records == null)
                {
                    records = new List<Record>();
                    foreach (var group in dataList.GroupBy(d => d.RecordName))
                    {
                        var last = group.Last().Data.GetBinaryStreamSamples(long.MinValue, long.MaxValue, CancellationToken.None).LastOrDefault();
                        long start = group.First().Data.Header.StreamStartTime;
                        records.Add(new Record(group.Key, start, last != null ? last.Timestamp + group.Last().Data.Header.CycleTime : start) { ID = records.Count + 1 });
                    }
                }
                return records;
            }
        }
    }
}
