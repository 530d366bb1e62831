namespace TwinCAT.Analytics.DataScout
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using TwinCAT.IoT.Communication.File;
    using TwinCAT.Scope2.Communications.TargetDefinitions;

    /// <summary>
    /// A track source over an analytics file recording: the values of variables are read from
    /// the recording's folder through a <see cref="DataScoutIoTFileInputSource"/>.
    /// </summary>
    public class IotFileSource : Source
    {
        public IotFileSource()
        {
        }

        public IotFileSource(TargetDefinition_IotFileInputSource target) : base(target)
        {
        }

        public IotFileSource(IotFileSource org) : base(org)
        {
        }

        private TargetDefinition_IotFileInputSource Target => TargetInfo as TargetDefinition_IotFileInputSource;

        protected override void UpdateCycleTime()
        {
            if (Target != null)
            {
                // A source without a file target keeps its current cycle time.
                CycleTime = (long)Target.CycleTime;
            }
        }

        /// <summary>The first and last time stamp of the recording in the range; -1 for both when none is.</summary>
        internal override Tuple<long, long> FindBounds(long selectionStart, long selectionEnd)
        {
            // -1 stands for "no sample". Both bounds stay -1 when the range holds no sample.
            long first = -1, last = -1;
            using (TcIoTFile file = new TcIoTSqLiteFile(Target.FilePath, true, false))
            {
                foreach (var sample in file.GetBinaryStreamSamples(selectionStart, selectionEnd, 1))
                {
                    // first takes the first sample enumerated and last the last one, so the bounds
                    // follow the order the file returns samples in.
                    if (first == -1)
                    {
                        first = sample.Timestamp;
                    }
                    last = sample.Timestamp;
                }
            }
            return new Tuple<long, long>(first, last);
        }

        /// <summary>A reader of the range with an input per variable; every sample is read unless a resolution is given.</summary>
        private DataScoutIoTFileInputSource Open(IEnumerable<Variable> variables, long startTime, long endTime, int resolution, out List<IDataScoutIoTFileInput> inputs)
        {
            // A cycle time of zero or less is passed as 1, so the reader never gets 0, and a
            // negative value never wraps in the uint cast.
            var reader = new DataScoutIoTFileInputSource(Target.FilePath, startTime, endTime, (uint)Math.Max(1, CycleTime));
            reader.DisplayStart = startTime;
            reader.DisplayEnd = endTime;
            reader.Resolution = resolution;
            // Resolution 0 means full data: a down sampling of 1 keeps every sample.
            if (resolution == 0)
            {
                reader.DownSampling = 1;
            }
            // Variables the reader cannot add (AddInput gives null) are dropped. So inputs can be
            // shorter than variables, while keeping their order.
            inputs = variables.Select(x => reader.AddInput(x)).Where(x => x != null).ToList();
            return reader;
        }

        public override async Task GetDataAsync(Variable variable, long startTime, long endTime, int resolution, BlockingCollection<SingleValueSample> values, CancellationToken token)
        {
            using (var reader = Open(new[] { variable }, startTime, endTime, resolution, out var inputs))
            {
                // First() throws InvalidOperationException when the variable could not be added.
                await reader.ReadDataAsync(inputs.First(), values, token);
            }
        }

        public override async Task GetDataAsync(IEnumerable<Variable> variables, long startTime, long endTime, int resolution, BlockingCollection<MultiValueSample> values, CancellationToken token)
        {
            using (var reader = Open(variables, startTime, endTime, resolution, out var inputs))
            {
                await reader.ReadDataAsync(inputs, values, token);
            }
        }

        public override void GetData(IEnumerable<Variable> variables, long position, List<SingleValueSample> values, CancellationToken token)
        {
            // The range is one cycle from position, read at full resolution.
            using (var reader = Open(variables, position, position + CycleTime, 0, out var inputs))
            {
                reader.ReadData(inputs, values, token);
            }
        }

        public override Task GetFullDataAsync(IEnumerable<Variable> variables, long startTime, long endTime, BlockingCollection<MultiValueSample> values, CancellationToken token)
        {
            // Full data is the asynchronous read with resolution 0.
            return GetDataAsync(variables, startTime, endTime, 0, values, token);
        }

        public override IEnumerable<MultiValueSample> GetFullData(IEnumerable<Variable> variables, long startTime, long endTime)
        {
            using (var reader = Open(variables, startTime, endTime, 0, out var inputs))
            {
                return reader.ReadData(inputs);
            }
        }

        public override IEnumerable<SingleValueSample> GetFullData(Variable variable, long startTime, long endTime)
        {
            using (var reader = Open(new[] { variable }, startTime, endTime, 0, out var inputs))
            {
                return reader.ReadData(inputs.First());
            }
        }
    }
}
