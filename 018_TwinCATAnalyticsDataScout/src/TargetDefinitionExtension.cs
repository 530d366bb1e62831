/*
 * Fills an IoT file input target definition from an analytics file folder by opening it as a
 * TcIoTFile. It copies the folder path, rebuilds the record list with one time range per record,
 * and takes compression and cycle time from the first header. A folder that does not exist leaves
 * the definition unchanged.
 */
using System.Collections.Generic;
using TwinCAT.IoT.Communication.File;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Scope2.Communications.TargetDefinitions;
using TwinCAT.TargetBrowser.Utilities;
using TwinCAT.TargetBrowser.Definition;

namespace TwinCAT.Analytics.DataScout
{
    public static class TargetDefinitionExtension
    {
        public static void SetFromAlyFile(this TargetDefinition_IotFileInputSource td, string folder)
        {
            if (System.IO.Directory.Exists(folder))
            {
                // The using block disposes the file after the records and header are read,
                // including when a read throws.
                using (TcIoTFile f = new TcIoTFile(folder))
                {
                    td.FilePath = folder;
                    RecordsContainer records = new RecordsContainer();
                    foreach (var item in f.Records)
                    {
                        // Each record gets exactly one time range spanning its start and end. The
                        // list entry and the record's own range are separate but equal TimeRange
                        // instances.
                        var timeRangeList = new List<TimeRange>() { new TimeRange(item.StartDateTime, item.EndDateTime) };
                        TimeRange tr = new TimeRange(item.StartDateTime, item.EndDateTime);
                        Record r = new Record(item.ID, tr, item.Name);
                        records.Add(new RecordTimeRange(r, timeRangeList));
                    }
                    td.UpdateRecords(records);

                    // Without a first header, compression and cycle time keep their previous
                    // values. Compression is stored as the enum's name text.
                    var header = f.GetFirstHeader();
                    if (header != null)
                    {
                        td.Compression = header.Compression.ToString();
                        td.CycleTime = header.CycleTime;
                    }
                }
            }
        }
    }
}
