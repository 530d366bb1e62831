using System;
using System.Threading;
using TwinCAT.Measurement.Export.Utilities;

namespace Examples.Scope
{
    /// <summary>
    /// The export job's steps for a source the host has opened: the sink takes the source's
    /// properties and channels, then pulls the data of the time range. (The job itself,
    /// ExportJob, belongs to the data scout 018 and exports a track editor.)
    /// </summary>
    public static class ExportRun
    {
        public static bool Run(ISource source, SinkConfiguration configuration, long startTime, long endTime, CancellationToken token = default(CancellationToken))
        {
            using (ISink sink = configuration.CreateSink())
            {
                sink.Init(source.GlobalProperties, source.Name);
                sink.InitChannels(source);
                bool written = sink.WriteData(source, startTime, endTime, token);
                Console.WriteLine("{0}: {1}, progress {2:0.#} %", sink.GetType().Name, written ? "written" : "not written", sink.Progress);
                return written;
            }
        }
    }
}
