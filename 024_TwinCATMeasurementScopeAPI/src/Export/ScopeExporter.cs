/*
 * Abstract base for exporters that read recorded data from a TcAdsScopeClient through display
 * groups and write it out in one of several formats. CreateInstanze picks the subclass from the
 * configured format. The constructor maps each enabled acquisition to its client channel, copies
 * the settings and checks the path. A run goes StartExport → ExportEntry → the subclass's
 * ExportInternal, which pages through the time range with OrderSamples or OrderArraySamples. Each
 * request moves the display group dg, asks for a frame and blocks until ReadyEvent or FailedEvent
 * is signalled. Progress, Canceled, Error and the two events are state shared between this class,
 * the background worker and the client's state callback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TwinCAT.Scope2.ScopeClient;
using System.IO;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.Model;
using Logging;
using TwinCAT.Scope2.Communications;
using MessageEventArgs = TwinCAT.Measurement.ProjectBase.MessageEventArgs;

namespace TwinCAT.Measurement.Scope.API.Export
{
    /// <summary>
    /// Disposing it removes the current display group and detaches from the client's state events.
    /// </summary>
    abstract class ScopeExporter : IDisposable
    {
        #region Error handling
        /// <summary>
        /// Holds the exception last passed to Failed; it stays null while no failure has been
        /// recorded.
        /// </summary>
        private Exception _Exception;
        public Exception Exception
        {
            get { return _Exception; }
        }
        #endregion

        /// <summary>
        /// Buffer size shared inside the assembly: 32768 bytes, i.e. 32 KiB.
        /// </summary>
        internal const int FileBufferSize = 32768;
        #region scope Exporter
        /// <summary>
        /// DeleteFiles closes this stream before it deletes the file at FilePath.
        /// </summary>
        protected FileStream ExportStream;
        private bool canceled;
        private BackgroundWorker worker;

        /// <summary>
        /// Share of the 0–100 progress scale given to one channel; InitParams sets it to 100 /
        /// Channels.Count, so 4 channels give 25 each.
        /// </summary>
        protected float ProgressPerChannel;
        protected bool ScaleValues;

        /// <summary>
        /// Sets Error so that OrderSamples and OrderArraySamples stop after the current step.
        /// FailedEvent is then set so a pending wait returns. Because FailedEvent is a
        /// ManualResetEvent, it stays set and every later wait on it returns at once.
        /// </summary>
        protected void Failed(Exception ex)
        {
            _Exception = ex;
            Error = true;
            Errorhandler(ex);
            FailedEvent.Set();
        }

        /// <summary>
        /// The setter only acts on a real change. The warning is raised only when the value goes
        /// from false to true, and resetting it to false is silent.
        /// </summary>
        protected bool Canceled
        {
            get
            {
                return canceled;
            }

            set
            {
                if (value != canceled)
                {
                    canceled = value;
                    if (canceled)
                        Warninghandler(string.Format(Properties.Resource.ScopeExporter_Canceled_Exporting_data_to___0___canceled_, FilePath));
                }
            }
        }

        /// <summary>
        /// Polls the background worker for a cancellation request and latches it into Canceled.
        /// With no worker, as in a direct run, only the client's stop handler or direct assignment
        /// can make this return true.
        /// </summary>
        protected bool Cancel()
        {
            if (worker != null && worker.CancellationPending)
                Canceled = true;
            return Canceled;
        }

        /// <summary>
        /// Provided client to read the data
        /// </summary>
        private TcAdsScopeClient _ActiveClient;

        /// <summary>
        /// Client to read the data
        /// </summary>
        public TcAdsScopeClient ActiveClient
        {
            get { return _ActiveClient; }
            set
            {
                // The reference check keeps the handler from being subscribed twice when the same
                // client is assigned again.
                if (!object.ReferenceEquals(_ActiveClient, value))
                {
                    // The unsubscribe reads ActiveClient, which still holds the old client here,
                    // so it must run before the new value is stored.
                    if (_ActiveClient != null)
                        OnBeforeActiveClientChanged();
                    _ActiveClient = value;
                    OnActiveClientChanged();
                }
            }
        }

        private void OnBeforeActiveClientChanged()
        {
            ActiveClient.scopeStateChangedEvent -= new EventHandler<StateEventArgs>(ActiveClient_scopeStateChangedEvent);
        }

        private void OnActiveClientChanged()
        {
            if (ActiveClient != null)
                ActiveClient.scopeStateChangedEvent += new EventHandler<StateEventArgs>(ActiveClient_scopeStateChangedEvent);
        }

        /// <summary>
        /// An unexpected or automatic stop of the client marks the export as canceled and releases
        /// any pending frame wait through FailedEvent. Error stays false, so the ordering loops end
        /// at their next Cancel() check and return false.
        /// </summary>
        private void ActiveClient_scopeStateChangedEvent(object sender, StateEventArgs e)
        {
            if (e.NewState == ScopeClientStates.UNEXPECTEDSTOP || e.NewState == ScopeClientStates.AUTOSTOP)
            {
                Canceled = true;
                FailedEvent.Set();
            }
        }

        /// <summary>
        /// Values are clamped into the client's recorded range before they are stored.
        /// </summary>
        protected long StartTime
        {
            get { return startTime; }
            set
            {
                value = RoundToClientTimes(value);
                if (value != startTime)
                {
                    startTime = value;
                }
            }
        }

        /// <summary>
        /// Example with a client range of 1000..5000 that is not running: 500 becomes 1000, 6000
        /// becomes 5000 and 3000 is kept. While the client is RUNNING only the lower bound applies.
        /// Without a client, the value is returned unchanged.
        /// </summary>
        private long RoundToClientTimes(long currentTime)
        {
            if (ActiveClient != null)
            {
                if (currentTime < ActiveClient.StartTime)
                    return ActiveClient.StartTime;
                else if (ActiveClient.State != ScopeClientStates.RUNNING && currentTime > ActiveClient.EndTime)
                    return ActiveClient.EndTime;
            }
            return currentTime;
        }

        protected long EndTime
        {
            get { return endTime; }
            set
            {
                value = RoundToClientTimes(value);
                if (value != endTime)
                {
                    endTime = value;
                }
            }
        }

        /// <summary>
        /// The setter forwards the value, truncated to an int (33.9 reports 33), to the worker only
        /// when the value changes and a worker is present.
        /// </summary>
        protected float Progress
        {
            get
            {
                return progress;
            }

            set
            {
                if (value != progress)
                {
                    progress = value;
                    if (worker != null)
                        worker.ReportProgress((int)progress);
                }
            }
        }

        private string _DirectoryName;
        /// <summary>
        /// Assigning a new value creates the folder if it does not exist yet.
        /// </summary>
        protected virtual string DirectoryName
        {
            get { return _DirectoryName; }
            set
            {
                if (value != _DirectoryName)
                {
                    _DirectoryName = value;
                    // The folder of FilePath; a bare file name lies in the current folder.
                    if (!Directory.Exists(DirectoryName))
                        Directory.CreateDirectory(DirectoryName);
                }
            }
        }

        private int _ArraySamplePerBlock;
        internal const int MaxArraySamples = 1000;
        internal const long MaxFrameWidth = 1048576;
        /// <summary>
        /// Values above MaxArraySamples are capped, so 5000 becomes 1000. Smaller values, including
        /// zero or negative ones, are stored as given.
        /// </summary>
        protected int ArraySamplesPerBlock
        {
            get
            {
                return _ArraySamplePerBlock;
            }
            set
            {
                if (value > MaxArraySamples)
                {
                    _ArraySamplePerBlock = MaxArraySamples;
                }
                else
                    _ArraySamplePerBlock = value;
            }
        }

        #endregion

        #region members
        /// <summary>
        /// File name without extension; OnFilePathChanged derives it from FilePath.
        /// </summary>
        protected string FileName;
        protected ScopeProject Project;
        private ExportFormat Format;
        /// <summary>
        /// Samples requested per display frame by OrderSamples and OrderBlock.
        /// </summary>
        protected int SamplesPerBlock;
        #endregion

        #region properties

        protected string filePath;
        public event EventHandler FilePathChanged;
        /// <summary>
        /// Changing the path derives FileName and DirectoryName, which creates the folder, before
        /// FilePathChanged is raised.
        /// </summary>
        public string FilePath
        {
            get { return filePath; }
            set
            {
                if (filePath != value)
                {
                    filePath = value;
                    OnFilePathChanged();
                }
            }
        }

        /// <summary>
        /// FilePath is assigned in InitParams, and the constructor only calls ValidatePath after
        /// that. So the folder is created even when the file extension is later rejected.
        /// </summary>
        protected internal virtual void OnFilePathChanged()
        {
            FileName = Path.GetFileNameWithoutExtension(FilePath);
            DirectoryName = new FileInfo(FilePath).DirectoryName;
            if (FilePathChanged != null)
                FilePathChanged(this, EventArgs.Empty);
        }

        private bool silent;
        public event EventHandler SilentChanged;
        /// <summary>
        /// Only this class and its subclasses can change it; InitParams copies it from the
        /// configuration.
        /// </summary>
        public bool Silent
        {
            get { return silent; }
            protected set
            {
                if (silent != value)
                {
                    silent = value;
                    OnSilentChanged();
                }
            }
        }

        protected internal virtual void OnSilentChanged()
        {
            if (SilentChanged != null)
                SilentChanged(this, EventArgs.Empty);
        }
        #endregion

        /// <summary>
        /// Maps the client's error type to a log severity: operational → Info, external → Warning,
        /// internal → Error. Any other type keeps the Info entry built first.
        /// </summary>
        private void ScopeClientError(object sender, ClientErrorEventArgs e)
        {
            ILog log = new ScopeLog(e.Exception.Message, Severity.Info, null, "Scope View", null, this, null);
            switch (e.ErrorType)
            {
                case ErrorType.OperationalErrors:
                    log = new ScopeLog(e.Exception.Message, Severity.Info, null, "Scope View", null, this, null);
                    break;
                case ErrorType.ExternalErrors:
                    log = new ScopeLog(e.Exception.Message, Severity.Warning, null, "Scope View", null, this, null);
                    break;
                case ErrorType.InternalErrors:
                    log = new ScopeLog(e.Exception.Message, Severity.Error, null, "Scope View", null, this, null);
                    break;
            }
            Logging.LoggingManager.LogLine(log);
        }

        /// <summary>
        /// Example: a channel that resolves to X and Y client channels gives XY. A single client
        /// channel on an array channel gives ARRAY, and anything else, including an empty list,
        /// gives XT.
        /// </summary>
        protected scopeDisplayModes GetDisplayMode(Channel channel, List<ClientChannel> clientChannels)
        {
            if (clientChannels.Count > 1)
                return scopeDisplayModes.XY;

            if (channel.IsArrayChannel())
                return scopeDisplayModes.ARRAY;
            return scopeDisplayModes.XT;
        }

        /// <summary>
        /// Lazily yields the mapped client channel of each interpreter of the channel. Interpreters
        /// whose acquisition is not in ChannelDictionary (not enabled) are skipped.
        /// </summary>
        protected IEnumerable<ClientChannel> FindClientChannels(Channel channel)
        {
            foreach (AcquisitionInterpreter measurementObject in channel.GetSubMember<AcquisitionInterpreter>())
            {
                ClientChannel cChannel = FindClientChannel(measurementObject);
                if (cChannel != null)
                {
                    yield return cChannel;
                }
            }
        }

        /// <summary>
        /// Takes the first interpreter with the requested usage. When there is none, ?. passes a
        /// null acquisition, which the Acquisition overload turns into null.
        /// </summary>
        protected ClientChannel FindClientChannel(Channel channel, DataUsage Usage)
        {
            return FindClientChannel(channel.GetSubMember<AcquisitionInterpreter>().FirstOrDefault(x => x.Usage == Usage)?.Acquisition);
        }

        protected bool TryFindClientChannel(Channel channel, DataUsage Usage, out ClientChannel clientChannel)
        {
            clientChannel = FindClientChannel(channel, Usage);
            return clientChannel != null;
        }

        /// <summary>
        /// Always in X, Y, Z order and only with the channels found. A channel with X and Y yields
        /// two entries, which GetDisplayMode turns into XY; a channel with only Y yields one entry.
        /// </summary>
        protected List<ClientChannel> GetClientChannels(Channel channel)
        {
            List<ClientChannel> clientChannels = new List<ClientChannel>();
            ClientChannel clientChannel;
            if (TryFindClientChannel(channel, DataUsage.X, out clientChannel))
                clientChannels.Add(clientChannel);
            if (TryFindClientChannel(channel, DataUsage.Y, out clientChannel))
                clientChannels.Add(clientChannel);
            if (TryFindClientChannel(channel, DataUsage.Z, out clientChannel))
                clientChannels.Add(clientChannel);
            return clientChannels;
        }

        protected ClientChannel FindClientChannel(AcquisitionInterpreter interpreter)
        {
            return FindClientChannel(interpreter.Acquisition);
        }

        /// <summary>
        /// Returns null for a null acquisition or for one that was not enabled when InitMemberList
        /// built the map.
        /// </summary>
        protected ClientChannel FindClientChannel(Acquisition acq)
        {
            if (acq != null && ChannelDictionary.ContainsKey(acq))
                return ChannelDictionary[acq];
            return null;
        }

        /// <summary>
        /// Set by _InitExport; InitExport uses it so the initialisation runs only once per
        /// instance.
        /// </summary>
        protected bool _IsInit;
        /// <summary>
        /// Filled in InitMemberList with the enabled acquisitions of the project's data pool and
        /// their scope client channels.
        /// </summary>
        private Dictionary<Acquisition, ClientChannel> ChannelDictionary;
        protected List<Channel> Channels;
        protected List<ImageMarker> ImageMarkers;
        private long startTime;
        private long endTime;
        /// <summary>
        /// Current display group, created by SetDisplayGroup and released by RemoveGroup;
        /// OrderBlock and OrderArraySample drive it.
        /// </summary>
        protected DisplayGroup dg;
        protected bool disposed;
        protected bool Error;
        protected string ScopeName;
        private float progress;

        #region methods
        /// <summary>
        /// ActiveClient is set before InitParams, so StartTime and EndTime can be clamped to the
        /// client's range. InitMemberList runs before InitParams because ProgressPerChannel divides
        /// by Channels.Count. With only image markers, that float division yields positive infinity
        /// instead of throwing. Overrides of InitParams and ValidatePath run before the subclass
        /// constructor body. Any failure is reported through the project and then thrown again.
        /// </summary>
        public ScopeExporter(ExportConfiguration ExportKonfig, TcAdsScopeClient activeClient)
        {
            ActiveClient = activeClient;
            try
            {
                Project = ExportKonfig.Project;

                InitMemberList(ExportKonfig);

                InitParams(ExportKonfig);

                ValidatePath();

            }
            catch (Exception ex)
            {
                Errorhandler(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Returns null for a format or database type not listed, so callers must check the result.
        /// For DataBaseServer the cast throws InvalidCastException when Format_Properties is not
        /// DataBaseProperties.
        /// </summary>
        internal static ScopeExporter CreateInstanze(ExportConfiguration exportKonfig, TcAdsScopeClient client)
        {
            switch (exportKonfig.Format)
            {
                case ExportFormat.CSV:
                    return new CSVExporter(exportKonfig, client);
                case ExportFormat.TDMS:
                    return new TDMSExporter(exportKonfig, client);
                case ExportFormat.DAT:
                    return new DATExporter(exportKonfig, client);
                case ExportFormat.BIN:
                    return new BINExporter(exportKonfig, client);
                case ExportFormat.SVD:
                    return new SVDExporter(exportKonfig, client);
                case ExportFormat.Event:
                    return new EventExporter(exportKonfig, client);
                case ExportFormat.DataBaseServer:
                    DataBaseProperties props = (DataBaseProperties)exportKonfig.Format_Properties;
                    switch (props.Type)
                    {
                        case DataBaseProperties.DataBaseType.CSV:
                            return new DataBaseCSVExporter(exportKonfig, client);
                        case DataBaseProperties.DataBaseType.MS_SQL:
                            return new DataBaseSQLExporter(exportKonfig, client);
                    }
                    break;
                case ExportFormat.JPEG:
                    return new JPEGExporter(exportKonfig, client);
            }
            return null;
        }



        /// <summary>
        /// Copies the configured channel and image lists, so later changes to the configuration do
        /// not affect this export. Throws ArgumentException when neither list has entries.
        /// </summary>
        private void InitMemberList(ExportConfiguration ExportKonfig)
        {
            ChannelDictionary = new Dictionary<Acquisition, ClientChannel>();
            foreach (Acquisition acq in Project.DataPool.GetSubMember<Acquisition>().Where(x => x.Enabled))
            {
                ChannelDictionary.Add(acq, acq.ScopeClientChannel);
            }
            ValidateChannelNames(ExportKonfig.Channels);
            Channels = new List<Channel>(ExportKonfig.Channels);
            ImageMarkers = new List<ImageMarker>(ExportKonfig.Images);

            if (Channels.Count == 0 && ImageMarkers.Count == 0)
                throw new ArgumentException(Properties.Resource.ScopeExporter_InitChannelList_Invalid_ExportKonfiguration__no_channels_selected_, "ExportKonfig");
        }

        /// <summary>
        /// For the second and later channels carrying an already seen name, Project.CheckName is
        /// called on that channel. The name is read again afterwards, so whatever name the channel
        /// has then is the one tracked. With "Ch", "Ch", only the second is passed on.
        /// </summary>
        private void ValidateChannelNames(List<Channel> channels)
        {
            HashSet<string> handledNames = new HashSet<string>();
            foreach (Channel c in channels)
            {
                if (handledNames.Contains(c.Name))
                {
                    Project.CheckName(c);
                }
                handledNames.Add(c.Name);
            }
        }

        /// <summary>
        /// FilePath is set first so FileName and DirectoryName exist early. StartTime and EndTime
        /// go through clamping, and ArraySamplesPerBlock is always set to the 1000 maximum.
        /// </summary>
        protected virtual void InitParams(ExportConfiguration ExportKonfig)
        {
            FilePath = ExportKonfig.FilePath;
            Format = ExportKonfig.Format;
            Silent = ExportKonfig.Silent;
            ScaleValues = ExportKonfig.Format_Properties.ScaleValues;
            StartTime = ExportKonfig.ExportStartTime;
            EndTime = ExportKonfig.ExportEndTime;
            ProgressPerChannel = 100f / Channels.Count;
            Project = ExportKonfig.Project;
            ScopeName = ExportKonfig.ScopeName;
            SamplesPerBlock = ExportKonfig.SamplesPerBlock;
            ArraySamplesPerBlock = MaxArraySamples;
            BlockTimeOut = ExportKonfig.BlockTimeOut;
        }

        /// <summary>
        /// Compares the lower-cased extension including its dot: "Data.CSV" gives ".csv".
        /// Extensions must therefore be passed in lower case with a dot. Called with none, it
        /// always throws FileLoadException.
        /// </summary>
        protected virtual void ValidatePath(params string[] Extensions)
        {
            FileInfo fInfo = new FileInfo(FilePath);
            if (!Extensions.Any(x => x == fInfo.Extension.ToLower()))
            {
                throw new FileLoadException(Properties.Resource.ScopeExporter_ValidatePath_Invalid_file_type_);
            }
        }

        protected abstract void ValidatePath();
        protected abstract void DisplayEvent(object sender, DisplayFrameEventArgs e);
        public abstract bool Export();


        /// <summary>
        /// starts exporting asynchronously
        /// </summary>
        /// <param name="DisposeClient">if true the active client will be disconnected and disposed after exporting</param>
        /// <returns>Task returning true if exporting is successful otherwise false</returns>
        public async Task<bool> ExportAsync(bool DisposeClient)
        {
            InitExport();
            IsAsync = true;
            bool result = await Task.Run<bool>(() => Export());
            ActiveClient.IsSaving = false;
            if (DisposeClient)
            {
                using (TcAdsScopeClient _client = ActiveClient)
                {
                    ActiveClient = null;
                    _client.DisconnectServer();
                }
            }
            return result;
        }

        protected abstract bool ExportInternal(BackgroundWorker worker, DoWorkEventArgs e);

        /// <summary>
        /// Sets a width of one sample time holding one sample, then jumps to StartTime − offset +
        /// index × sampleTime. Example: 1000 − 20 + 3 × 100 = 1280. ReadyEvent is reset before
        /// GetDisplay so an earlier signal is not taken for this frame. WaitAny has no timeout.
        /// </summary>
        protected void OrderArraySample(int SampleIndex, uint sampleTime, long StartTimeOffset = 0)
        {
            dg.SetArrayDisplayWidth(sampleTime, 1);
            dg.Goto(StartTime - StartTimeOffset + SampleIndex * sampleTime, false);
            ReadyEvent.Reset();
            dg.GetDisplay();
            WaitHandle.WaitAny(new WaitHandle[] { ReadyEvent, FailedEvent });
        }

        /// <summary>
        /// Sample count is 1 + (EndTime − StartTime) / sampleTime: 1000..1950 at 100 gives 10.
        /// StartOffset aligns the reads to the client's grid. With a client start of 980 it is 20,
        /// so the reads fall at 980, 1080, and so on. Each sample adds ProgressPerChannel / count ×
        /// progressfactor. Returns false on cancel or Error.
        /// </summary>
        protected bool OrderArraySamples(uint sampleTime, float progressfactor = 1)
        {
            long totalSampleCount = 1 + (EndTime - StartTime) / (long)sampleTime;
            long StartOffset = (StartTime - ActiveClient.StartTime) % (long)sampleTime;
            float progress = ProgressPerChannel / totalSampleCount * progressfactor;
            for (int i = 0; i < totalSampleCount; i++)
            {
                if (Cancel()) return false;
                OrderArraySample(i, sampleTime, StartOffset);
                if (Error)
                    return false;
                AddProgress(progress);
            }
            return true;
        }

        /// <summary>
        /// Example: StartTime 0, sample time 10, 100 samples per block and block 2 give offset
        /// 2000. With EndTime 2500 the remaining size is 50 samples, so the width shrinks to 500.
        /// Below one sample it returns without requesting or waiting. The narrowed width is not
        /// restored afterwards.
        /// </summary>
        protected void OrderBlock(int block, uint sampleTime)
        {
            if (dg == null)
                throw new InvalidOperationException(Properties.Resource.ScopeExporter_BindChannel_Display_group_not_initialized_);
            long offset = StartTime + block * sampleTime * SamplesPerBlock;
            long currentBlockSize = (EndTime - offset) / (long)sampleTime;
            if (currentBlockSize < 1)
                return;
            if (currentBlockSize < SamplesPerBlock)
            {
                dg.SetDisplayWidth(currentBlockSize * sampleTime, (uint)currentBlockSize);
            }

            dg.Goto(offset, false);
            ReadyEvent.Reset();
            dg.GetDisplay();
            WaitHandle.WaitAny(new WaitHandle[] { ReadyEvent, FailedEvent });
        }

        /// <summary>
        /// Block count is 1 + span / (SamplesPerBlock × SampleTime): a span of 2500 with 100 × 10
        /// gives 3 blocks at 0, 1000 and 2000. The full block width is set once here, and only
        /// OrderBlock narrows it. Returns false on cancel or Error.
        /// </summary>
        protected bool OrderSamples(uint SampleTime, float progressFactor = 1)
        {
            long totalSampleCount = 1 + (EndTime - StartTime) / (SamplesPerBlock * (long)SampleTime);
            dg.SetDisplayWidth(SamplesPerBlock * SampleTime, (uint)SamplesPerBlock);
            float progress = ProgressPerChannel / totalSampleCount * progressFactor;
            for (int i = 0; i < totalSampleCount; i++)
            {
                if (Cancel()) return false;
                OrderBlock(i, SampleTime);
                if (Error)
                    return false;
                AddProgress(progress);
            }
            return true;
        }

        /// <summary>
        /// Goes through the Progress setter, so each step is reported to the worker when one is
        /// present.
        /// </summary>
        protected void AddProgress(float progressstep)
        {
            Progress += progressstep;
        }

        /// <summary>
        /// ExportEntry resets Progress to zero while holding this lock.
        /// </summary>
        protected object progressLock = new object();
        /// <summary>
        /// Set only by ExportAsync; it makes StartExport call ExportEntry directly.
        /// </summary>
        private bool IsAsync;

        /// <summary>
        /// Stores the worker so Cancel and Progress can use it. The finally block copies Canceled
        /// into e.Cancel even when ExportInternal throws, and the exception still propagates.
        /// </summary>
        private bool ExportEntry(BackgroundWorker worker, DoWorkEventArgs e)
        {
            bool result;
            try
            {
                this.worker = worker;
                lock (progressLock)
                {
                    Progress = 0;
                }
                result = ExportInternal(worker, e);
            }
            finally
            {
                if (e != null)
                    e.Cancel = Canceled;
            }
            return result;

        }

        /// <summary>
        /// ReadyEvent resets itself after releasing one wait. FailedEvent stays signalled until it
        /// is reset.
        /// </summary>
        protected AutoResetEvent ReadyEvent = new AutoResetEvent(false);
        protected ManualResetEvent FailedEvent = new ManualResetEvent(false);

        #region support methods


        protected uint GetSampleTimeFromChannel(Channel channel)
        {
            return GetAcquisition(channel).SampleTime;
        }

        /// <summary>
        /// Suited to List.Sort; orders channels by ascending sample time of their first
        /// acquisition.
        /// </summary>
        protected int CompareSampleTimes(Channel x, Channel y)
        {
            return GetSampleTimeFromChannel(x).CompareTo(GetSampleTimeFromChannel(y));
        }


        /// <summary>
        /// Uses the short form with the oversample factor only when oversampling is forced and
        /// greater than 1. Otherwise the base sample time is used with a factor of 1.
        /// </summary>
        internal Helper.SamplingRate GetSamplingRate(Channel channel)
        {
            Acquisition acq = GetAcquisition(channel);
            if (acq.Oversample > 1 && acq.ForceOversampling)
            {
                return Helper.SamplingRate.CreateShort(acq.BaseSampleTime, acq.Oversample);
            }

            return new Helper.SamplingRate(acq.BaseSampleTime, 1);
        }

        /// <summary>
        /// gets the Acquisition of the channel if any
        /// </summary>
        /// <param name="channel"></param>
        /// <returns></returns>
        private Acquisition GetAcquisition(Channel channel)
        {
            return channel.FirstOrDefault<AcquisitionInterpreter>().Acquisition;
        }

        /// <summary>
        /// First throws InvalidOperationException when no client channel has the handle.
        /// </summary>
        protected string GetClientChannelName(int FileHandle)
        {
            return ActiveClient.Channels.First(x => x.FileHandle == FileHandle).Name;
        }

        protected ClientChannel GetClientChannel(int FileHandle)
        {
            return ActiveClient.Channels.First(x => x.FileHandle == FileHandle);
        }
        /// <summary>
        /// An array acquisition counts as an array channel only when oversampling is not forced.
        /// First throws when the channel has no interpreter.
        /// </summary>
        protected bool IsArrayChannel(Channel channel)
        {
            Acquisition acq = channel.SubMember.OfType<AcquisitionInterpreter>().First().Acquisition;
            return acq.IsArray && !acq.ForceOversampling;
        }

        #endregion

        //Display
        protected virtual void SetDisplayGroup(scopeDisplayModes displayMode)
        {
            if (dg != null)
                RemoveGroup();
            SetDisplayGroup(out dg, displayMode);
        }

        /// <summary>
        /// Creates the group on the client and subscribes DisplayEvent. The group is not stored in
        /// dg, so a caller using this overload must release it with RemoveGroup(displayGroup).
        /// </summary>
        protected virtual void SetDisplayGroup(out DisplayGroup displayGroup, scopeDisplayModes displayMode)
        {
            displayGroup = ActiveClient.CreateGroup(displayMode);
            displayGroup.DisplayEvent += new EventHandler<DisplayFrameEventArgs>(DisplayEvent);
        }

        protected virtual void BindChannel(ClientChannel xChannel, ClientChannel yChannel)
        {
            BindChannel(dg, xChannel, yChannel);
        }

        /// <summary>
        /// The group must be in XY mode and both channels must be set; they are bound in X, Y
        /// order.
        /// </summary>
        protected virtual void BindChannel(DisplayGroup displayGroup, ClientChannel xChannel, ClientChannel yChannel)
        {
            if (displayGroup == null)
                throw new InvalidOperationException(Properties.Resource.ScopeExporter_BindChannel_Display_group_not_initialized_);
            if (displayGroup.DisplayMode != scopeDisplayModes.XY)
                throw new InvalidOperationException(Properties.Resource.ScopeExporter_BindChannel_Display_group_wrong_initialized_);

            if (xChannel == null || yChannel == null)
                throw new ArgumentException(Properties.Resource.ScopeExporter_BindChannel_Channel_not_connected_, "channel");

            if (yChannel == null)
                throw new ArgumentNullException("yChannel");

            displayGroup.BindChannel(new ClientChannel[] { xChannel, yChannel });
        }

        /// <summary>
        /// Requires a group in XY mode and binds three channels in X, Y, Z order.
        /// </summary>
        protected virtual void BindChannel(DisplayGroup displayGroup, ClientChannel xChannel, ClientChannel yChannel, ClientChannel zChannel)
        {
            if (displayGroup == null)
                throw new InvalidOperationException(Properties.Resource.ScopeExporter_BindChannel_Display_group_not_initialized_);
            if (displayGroup.DisplayMode != scopeDisplayModes.XY)
                throw new InvalidOperationException(Properties.Resource.ScopeExporter_BindChannel_Display_group_wrong_initialized_);

            if (xChannel == null || yChannel == null || zChannel == null)
                throw new ArgumentException(Properties.Resource.ScopeExporter_BindChannel_Channel_not_connected_, "channel");

            displayGroup.BindChannel(new ClientChannel[] { xChannel, yChannel, zChannel });
        }

        protected virtual void BindChannel(ClientChannel yChannel)
        {
            BindChannel(dg, yChannel);
        }

        /// <summary>
        /// Rejects XY and XYZ groups, so only single-channel modes such as XT or ARRAY pass.
        /// </summary>
        protected virtual void BindChannel(DisplayGroup displayGroup, ClientChannel yChannel)
        {
            if (displayGroup == null)
                throw new InvalidOperationException(Properties.Resource.ScopeExporter_BindChannel_Display_group_not_initialized_);
            if (displayGroup.DisplayMode == scopeDisplayModes.XY || displayGroup.DisplayMode == scopeDisplayModes.XYZ)
                throw new InvalidOperationException(Properties.Resource.ScopeExporter_BindChannel_Display_group_wrong_initialized_);

            if (yChannel == null)
                throw new ArgumentException(Properties.Resource.ScopeExporter_BindChannel_Channel_not_connected_, "channel");

            displayGroup.BindChannel(new ClientChannel[] { yChannel });
        }

        protected virtual void UnbindChannel(ClientChannel yChannel)
        {
            UnbindChannel(dg, yChannel);
        }

        protected virtual void UnbindChannel(DisplayGroup displayGroup, ClientChannel yChannel)
        {
            if (displayGroup == null)
                throw new InvalidOperationException(Properties.Resource.ScopeExporter_BindChannel_Display_group_not_initialized_);
            if (displayGroup.DisplayMode == scopeDisplayModes.XY || displayGroup.DisplayMode == scopeDisplayModes.XYZ)
                throw new InvalidOperationException(Properties.Resource.ScopeExporter_BindChannel_Display_group_wrong_initialized_);

            if (yChannel == null)
                throw new ArgumentException(Properties.Resource.ScopeExporter_BindChannel_Channel_not_connected_, "channel");

            displayGroup.UnbindChannel(new ClientChannel[] { yChannel }, -1);
        }

        protected virtual void UnbindChannel(ClientChannel xChannel, ClientChannel yChannel)
        {
            UnbindChannel(dg, xChannel, yChannel);
        }

        protected virtual void UnbindChannel(DisplayGroup displayGroup, ClientChannel xChannel, ClientChannel yChannel)
        {
            if (displayGroup == null)
                throw new InvalidOperationException(Properties.Resource.ScopeExporter_BindChannel_Display_group_not_initialized_);
            if (displayGroup.DisplayMode != scopeDisplayModes.XY)
                throw new InvalidOperationException(Properties.Resource.ScopeExporter_BindChannel_Display_group_wrong_initialized_);

            if (xChannel == null || yChannel == null)
                throw new ArgumentException(Properties.Resource.ScopeExporter_BindChannel_Channel_not_connected_, "channel");

            displayGroup.UnbindChannel(new ClientChannel[] { xChannel, yChannel }, -1);
        }

        /// <summary>
        /// Removes the group on the client by handle, disposes it and clears dg, so repeated calls
        /// do nothing.
        /// </summary>
        protected virtual void RemoveGroup()
        {
            if (dg != null)
            {
                ActiveClient.RemoveGroup(dg.ClientHandle);
                dg.Dispose();
                dg = null;
            }
        }

        /// <summary>
        /// Releases the given group only; dg is left as it is.
        /// </summary>
        protected virtual void RemoveGroup(DisplayGroup displayGroup)
        {
            if (displayGroup != null)
            {
                ActiveClient.RemoveGroup(displayGroup.ClientHandle);
                displayGroup.Dispose();
                displayGroup = null;
            }
        }

        /// <summary>
        /// In a synchronous run with a ShowProgress delegate, ExportEntry is handed to it and its
        /// bool? is returned. Otherwise ExportEntry runs directly without a worker, so there are no
        /// progress reports and cancellation comes only through Canceled.
        /// </summary>
        protected bool? StartExport()
        {
            if (!IsAsync && Project.ShowProgress != null)
                return Project.ShowProgress(Properties.Resource.ScopeExporter_StartExport_Saving_Data_, ExportEntry);
            else
                return ExportEntry(null, new DoWorkEventArgs(null));
        }

        /// <summary>
        /// Runs _InitExport at most once per instance.
        /// </summary>
        protected void InitExport()
        {
            if (!_IsInit)
                _InitExport();
        }

        protected virtual void _InitExport()
        {
            _IsInit = true;
        }

        #region DataBase methods

        /// <summary>
        /// Closes the stream first, then deletes the file at FilePath if it exists. Errors are
        /// passed to Errorhandler instead of being thrown.
        /// </summary>
        protected virtual void DeleteFiles()
        {
            try
            {
                if (ExportStream != null)
                {
                    ExportStream.Close();
                }
                if (!String.IsNullOrEmpty(FilePath))
                {
                    FileInfo fInfo = new FileInfo(FilePath);
                    if (fInfo.Exists)
                        fInfo.Delete();
                }
            }
            catch (Exception e)
            {
                Errorhandler(e);
            }
        }

        /// <summary>
        /// Converts StartTime as a file time to local and to UTC and divides the tick difference by
        /// 36,000,000,000 ticks, which is one hour. At UTC+2 that is 72e9 / 36e9 = 2, and at
        /// UTC+5:30 the fraction is truncated to 5.
        /// </summary>
        protected int GetTimeOffset()
        {
            return (int)((DateTime.FromFileTime(StartTime).Ticks - DateTime.FromFileTimeUtc(StartTime).Ticks) / 36000000000);
        }

        /// <summary>
        /// Returns the first channel whose name matches exactly, or null when none does.
        /// </summary>
        protected Channel FindChannel(string ChannelName)
        {
            return Channels.FirstOrDefault(x => x.Name == ChannelName);
        }
        #endregion

        protected int BlockTimeOut;
        protected int exportTimeout = 5000;
        #endregion

        #region dispose

        public bool Disposed
        { get { return disposed; } }

        /// <summary>
        /// An explicit Dispose removes the display group and clears ActiveClient, which detaches
        /// the state handler. The finalizer path touches neither. disposed is set in both cases.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    RemoveGroup();
                    ActiveClient = null;
                }
            }
            disposed = true;
        }

        ~ScopeExporter()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        /// <summary>
        /// Here the sequence yields only FilePath.
        /// </summary>
        internal virtual IEnumerable<string> GetExportPaths()
        {
            yield return FilePath;
        }

        /// <summary>
        /// Errors, information and warnings all go through Project, so Project must be set before
        /// any of these handlers is used.
        /// </summary>
        protected void Errorhandler(Exception ex)
        {
            Project.Errorhandler(ex);
        }

        protected void Informationhandler(string Message)
        {
            Project.RaiseProjectMessage(Message, MessageEventArgs.MessageType.Info);
        }

        protected void Warninghandler(String Message)
        {
            Project.RaiseProjectMessage(Message, MessageEventArgs.MessageType.Warning);
        }
    }
}
