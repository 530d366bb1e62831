using System;
using TwinCAT.Analytics.DataScout;
using TwinCAT.Scope2.Communications.TargetDefinitions;

namespace Examples.Analytics
{
    /// <summary>An analytics folder as the data scout reads it: its records with their time ranges, compression and cycle time.</summary>
    public class AlyRecordsVerb : IVerb
    {
        public string Name => "alyrecords";
        public string Usage => "<analytics folder>";

        public int Run(string[] args)
        {
            var target = new TargetDefinition_IotFileInputSource();
            target.SetFromAlyFile(args[0]);
            Console.WriteLine("{0}: compression {1}, cycle time {2} ticks", target.FilePath, target.Compression, target.CycleTime);
            foreach (var record in target.Records)
                foreach (var range in record.Selections)
                    Console.WriteLine("record {0} '{1}': {2:o} .. {3:o}", record.Record.ID, record.Record.Alias, range.StartTime, range.EndTime);
            return 0;
        }
    }
}
