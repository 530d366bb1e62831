using System;
using System.Threading;
using System.Threading.Tasks;
using TwinCAT.Measurement.Export.Utilities;

namespace TwinCAT.Analytics.DataScout
{
    /// <summary>
    /// One export of a track editor to a sink, run in the background once its editor has handed it on (its task started then): the
    /// source is made from the track editor for its time line, the sink from the configuration;
    /// the sink is initialised with the source's properties and channels and pulls the data.
    /// State, progress and a failure's message are reported by events.
    /// </summary>
    public class ExportJob
    {
        private SinkConfiguration _sink;
        private ExportState _state;
        private string _failedMessage;
        private CancellationTokenSource _cancelTokenSource;
        private double _progress;

        /// <summary>The editor's samples: the sinks take the range up to the last one's time, one cycle before the editor's end.</summary>
        public ExportJob(TrackEditor project, SinkConfiguration sink)
            : this(new DataScoutSourceConfiguration(project), project.StartTime, project.EndTime - project.CycleTime, sink)
        {
        }

        public ExportJob(SourceConfiguration source, long startTime, long endTime, SinkConfiguration sink)
        {
            Source = source;
            StartTime = startTime;
            EndTime = endTime;
            _sink = sink;
            _cancelTokenSource = new CancellationTokenSource();
            ExportStart = DateTime.Now;
            ExportTask = new Task(Run);
        }

        public SourceConfiguration Source { get; }
        public long StartTime { get; }
        public long EndTime { get; }
        public DateTime ExportStart { get; }
        /// <summary>The running export; it ends with the job.</summary>
        public Task ExportTask { get; }

        public SinkConfiguration Sink
        {
            get { return _sink; }
            set
            {
                if (_sink != value)
                {
                    SinkChanging?.Invoke(this, EventArgs.Empty);
                    _sink = value;
                    SinkChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public ExportState State
        {
            get { return _state; }
            private set
            {
                if (_state != value)
                {
                    _state = value;
                    StateChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public string FailedMessage
        {
            get { return _failedMessage; }
            private set
            {
                if (_failedMessage != value)
                {
                    _failedMessage = value;
                    FailedMessageChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public CancellationTokenSource CancelTokenSource
        {
            get { return _cancelTokenSource; }
            private set
            {
                if (_cancelTokenSource != value)
                {
                    _cancelTokenSource = value;
                    CancelTokenSourceChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>Percent written, as the sink reports it.</summary>
        public double Progress
        {
            get { return _progress; }
            private set
            {
                if (_progress != value)
                {
                    _progress = value;
                    ProgressChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler SinkChanging;
        public event EventHandler SinkChanged;
        public event EventHandler StateChanged;
        public event EventHandler FailedMessageChanged;
        public event EventHandler CancelTokenSourceChanged;
        public event EventHandler ProgressChanged;

        public void CancelExport()
        {
            CancelTokenSource.Cancel();
        }

        private void Run()
        {
            State = ExportState.Started;
            try
            {
                using (ISource source = Source.CreateSource(StartTime, EndTime))
                using (ISink sink = Sink.CreateSink())
                {
                    source.Init();
                    sink.ProgressChanged += (s, e) => Progress = sink.Progress;
                    sink.Init(source.GlobalProperties, source.Name);
                    sink.InitChannels(source);
                    bool written = sink.WriteData(source, StartTime, EndTime, CancelTokenSource.Token);
                    if (CancelTokenSource.IsCancellationRequested)
                    {
                        State = ExportState.Canceled;
                    }
                    else if (written)
                    {
                        State = ExportState.Finished;
                    }
                    else
                    {
                        FailedMessage = "The sink could not write the data.";
                        State = ExportState.Error;
                    }
                }
            }
            catch (Exception e)
            {
                FailedMessage = e.Message;
                State = CancelTokenSource.IsCancellationRequested ? ExportState.Canceled : ExportState.Error;
            }
        }
    }
}
