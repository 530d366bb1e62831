namespace TwinCAT.Measurement.Scope.API.Model
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Xml.Serialization;
    using TwinCAT.Ads;
    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Measurement.ProjectBase.QuestionManager;
    using TwinCAT.Measurement.Scope.API.Export;
    using TwinCAT.Scope2.Communications;
    using TwinCAT.Scope2.ScopeClient;
    using TwinCAT.Scope2.Tools;

    /// <summary>
    /// The record settings, the connection to the scope server, the trigger groups' wiring and the
    /// look-ups of a scope project that its other parts use.
    /// </summary>
    public partial class ScopeProject
    {
        #region Command names

        // The names of the commands that the host answers itself (windows and dialogs).
        private const string NewTimeMarker = nameof(NewTimeMarker);
        private const string NewImageChart = nameof(NewImageChart);
        private const string AddToMWindow = nameof(AddToMWindow);
        private const string ChangeAmsNetId = nameof(ChangeAmsNetId);
        private const string ClearErrorList = nameof(ClearErrorList);
        private const string Detached = nameof(Detached);
        private const string LoadDetachedConfig = nameof(LoadDetachedConfig);
        private const string ReloadInWizard = nameof(ReloadInWizard);
        private const string ReloadSVDX = nameof(ReloadSVDX);
        private const string SaveDataToSVD = nameof(SaveDataToSVD);
        private const string ScopeStatistics = nameof(ScopeStatistics);
        private const string SendInfoReport = nameof(SendInfoReport);
        private const string StartReport = nameof(StartReport);
        private const string UploadConfig = nameof(UploadConfig);

        #endregion

        #region Record settings

        /// <summary>
        /// How long a record lasts, in 100 ns ticks.
        /// </summary>
        [ResourceCategory("Record")]
        [ResourceDisplayName("ScopeProject.RecordTime")]
        [ResourceDescription("ScopeProject.RecordTime")]
        [TypeConverter(typeof(Converter.TimeSpanConverter7))]
        public long RecordTime
        {
            get { return _recordTime; }
            set
            {
                if (_recordTime != value)
                {
                    if (value <= 0)
                    {
                        throw new ArgumentOutOfRangeException(nameof(RecordTime), value, "The record time must be positive.");
                    }
                    Change(nameof(RecordTime), _recordTime, value, v => { RaisePropertyChanging(nameof(RecordTime)); _recordTime = v; RaisePropertyChanged(nameof(RecordTime), true); RecordTimeChanged?.Invoke(this, EventArgs.Empty); });
                }
            }
        }

        public event EventHandler RecordTimeChanged;

        /// <summary>
        /// The record time that the project runs with: one minute for a licence without long-term
        /// records, else <see cref="RecordTime"/>.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public long UseRecordTime
        {
            get { return _recordTime; }
        }

        /// <summary>
        /// Whether the scope server keeps the record in a file rather than in memory.
        /// </summary>
        [ResourceCategory("Record")]
        [ResourceDisplayName("ScopeProject.UseFileStore")]
        [ResourceDescription("ScopeProject.UseFileStore")]
        public bool UseFileStore
        {
            get { return _useFileStore; }
            set
            {
                if (_useFileStore != value)
                {
                    Change(nameof(UseFileStore), _useFileStore, value, v => { RaisePropertyChanging(nameof(UseFileStore)); _useFileStore = v; RaisePropertyChanged(nameof(UseFileStore), true); });
                }
            }
        }

        /// <summary>
        /// Whether the charts connect to the scope server with the project.
        /// </summary>
        [ResourceCategory("Common")]
        [ResourceDisplayName("ScopeProject.AutoConnectCharts")]
        [ResourceDescription("ScopeProject.AutoConnectCharts")]
        public bool AutoConnectCharts
        {
            get { return _AutoConnectCharts; }
            set
            {
                if (_AutoConnectCharts != value)
                {
                    Change(nameof(AutoConnectCharts), _AutoConnectCharts, value, v => { RaisePropertyChanging(nameof(AutoConnectCharts)); _AutoConnectCharts = v; RaisePropertyChanged(nameof(AutoConnectCharts), true); });
                }
            }
        }

        /// <summary>
        /// Whether exported images of earlier records are kept when the image auto delete runs.
        /// </summary>
        [ResourceCategory("Auto Save")]
        [ResourceDisplayName("ScopeProject.KeepPreviousImageExports")]
        [ResourceDescription("ScopeProject.KeepPreviousImageExports")]
        public bool KeepPreviousImageExports
        {
            get { return _KeepPreviousImageExports; }
            set
            {
                if (_KeepPreviousImageExports != value)
                {
                    Change(nameof(KeepPreviousImageExports), _KeepPreviousImageExports, value, v => { RaisePropertyChanging(nameof(KeepPreviousImageExports)); _KeepPreviousImageExports = v; RaisePropertyChanged(nameof(KeepPreviousImageExports), true); });
                }
            }
        }

        /// <summary>
        /// How the times of the targets are synchronised.
        /// </summary>
        [ResourceCategory("Common")]
        [ResourceDisplayName("ScopeProject.SynchronisationMode")]
        [ResourceDescription("ScopeProject.SynchronisationMode")]
        public TimeSynchronisationModes SynchronisationMode
        {
            get { return _SynchronisationMode; }
            set
            {
                if (_SynchronisationMode != value)
                {
                    Change(nameof(SynchronisationMode), _SynchronisationMode, value, v => { RaisePropertyChanging(nameof(SynchronisationMode)); _SynchronisationMode = v; RaisePropertyChanged(nameof(SynchronisationMode), true); });
                }
            }
        }

        /// <summary>
        /// The configuration file of the analytics engine that the project's analytics
        /// acquisitions run in.
        /// </summary>
        [Browsable(false)]
        public string AnalyticsEngineConfig
        {
            get { return _analyticsEngineConfig; }
            set
            {
                if (_analyticsEngineConfig != value)
                {
                    _analyticsEngineConfig = value;
                    RaisePropertyChanged(nameof(AnalyticsEngineConfig), true);
                }
            }
        }

        /// <summary>
        /// The bytes received from the scope server during the record.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public long ReceivedBytes
        {
            get { return _receivedBytes; }
            private set
            {
                if (_receivedBytes != value)
                {
                    _receivedBytes = value;
                    RaisePropertyChanged(nameof(ReceivedBytes));
                }
            }
        }

        /// <summary>
        /// The number of channels a data file of the project holds: one per distinct acquisition.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public int DataRowCount
        {
            get { return CollectDifferentAcquisitions().Count(); }
        }

        #endregion

        #region Events and hooks of the host

        /// <summary>
        /// Runs a long work with a progress window; null when the host shows none.
        /// </summary>
        public Func<string, ProgressBox.WorkDelegate, bool?> ShowProgress;

        /// <summary>
        /// Shows how many triggers remain, asking the given function for the count.
        /// </summary>
        public Action<string, Func<uint>> ShowRemainingTrigger;

        /// <summary>
        /// Raised before recorded data are saved as a data file; the host may cancel.
        /// </summary>
        public event EventHandler<CancelEventArgs> SaveToSVDX;

        /// <summary>
        /// Asks the host to clear its error list.
        /// </summary>
        public event EventHandler RequestClearErrorList;

        #endregion

        #region Look-ups

        /// <summary>
        /// The trigger groups of the project.
        /// </summary>
        public IEnumerable<TriggerGroup> GetTriggerGroups()
        {
            return SubMember.OfType<TriggerModule>().SelectMany(x => x.SubMember.OfType<TriggerGroup>());
        }

        /// <summary>
        /// The marker container of the project, created when asked to.
        /// </summary>
        public MarkerContainer GetMarkerContainer(bool createIfNotExists = false)
        {
            MarkerContainer container = SubMember.OfType<MarkerContainer>().FirstOrDefault();
            if (container == null && createIfNotExists)
            {
                container = new MarkerContainer();
                AddMember(container);
            }
            return container;
        }

        /// <summary>
        /// The largest image size of the trigger groups, or 0.
        /// </summary>
        public int GetMaxImageSize()
        {
            return GetTriggerGroups().Select(x => x.ImageSize).DefaultIfEmpty(0).Max();
        }

        /// <summary>
        /// The count of triggers that the scope client reported.
        /// </summary>
        internal uint GetTriggerCount()
        {
            return _TriggerCount;
        }

        /// <summary>
        /// The enabled acquisitions of the data pool that the interpreters or image markers use, each once.
        /// </summary>
        internal IEnumerable<Acquisition> CollectDifferentAcquisitions()
        {
            var used = new HashSet<Acquisition>(GetAllAcquisitionInterpreter(this).Select(x => x.Acquisition)
                .Concat(GetAllMarker<ImageMarker>(true, true).Select(x => x.ImageAcquisition)).Where(x => x != null));
            return (DataPool?.SubMember.OfType<Acquisition>() ?? Enumerable.Empty<Acquisition>()).Where(x => x.Enabled && used.Contains(x)).Distinct().ToList();
        }

        /// <summary>
        /// The symbol name of an acquisition, the name of one without symbol.
        /// </summary>
        private string _GetAcquisitionSymbolName(Acquisition acquisition)
        {
            return (acquisition as AdsAcquisition)?.SymbolName ?? acquisition.Name;
        }

        /// <summary>
        /// Whether the time lies inside the current record.
        /// </summary>
        internal bool InsideRecord(long timestamp)
        {
            return StartRecordTime != 0 && timestamp >= StartRecordTime && (EndRecordTime == 0 || timestamp <= EndRecordTime);
        }

        /// <summary>
        /// Whether a sequence may show its detail settings: only while the project is configured.
        /// </summary>
        private bool AllowDetailSettings()
        {
            return ScopeState <= ScopeViewState.Config_SVDX;
        }

        /// <summary>
        /// Whether the NetId is that of a target of the project's acquisitions or its server.
        /// </summary>
        private bool IsNetIdValid(object sender, AmsNetId netId)
        {
            return netId != null && (netId == MainServer || netId == AmsNetId.Local || netId == AmsNetId.LocalHost || CollectDifferentAcquisitions().Any(x => x.AmsNetId == netId));
        }

        #endregion

        #region Configuration checks

        /// <summary>
        /// Removes the acquisitions of the data pool that repeat another with the same target;
        /// interpreters of a repeat are pointed at the first. False when nothing is left to record.
        /// </summary>
        private bool RemoveDoubledAcquisitions()
        {
            if (DataPool == null)
            {
                return false;
            }

            var acquisitions = DataPool.SubMember.OfType<Acquisition>().ToList();
            for (int i = 0; i < acquisitions.Count; i++)
            {
                for (int j = i + 1; j < acquisitions.Count; j++)
                {
                    if (acquisitions[j].HasSameTarget(acquisitions[i]))
                    {
                        foreach (var interpreter in GetAcquisitionRefs(acquisitions[j]).ToList())
                        {
                            interpreter.Acquisition = acquisitions[i];
                        }
                        DataPool.RemoveMember(acquisitions[j]);
                        acquisitions.RemoveAt(j--);
                    }
                }
            }

            return CollectDifferentAcquisitions().Any();
        }

        /// <summary>
        /// Validates the charts and their channels before a record; the messages of the charts
        /// are raised by them.
        /// </summary>
        private void CheckConfiguration()
        {
            foreach (Chart chart in SubMember.OfType<Chart>())
            {
                chart.Validate();
            }
        }

        /// <summary>
        /// Forgets the connections of a shadow project.
        /// </summary>
        private void ClearShadowInfos()
        {
            HeadlessServerConnectionId = Guid.Empty;
            TargetConnectionIds = null;
        }

        #endregion

        #region Connection to the scope server

        /// <summary>
        /// Creates the scope client of the project when it has none.
        /// </summary>
        private void SetScopeClient()
        {
            if (ScopeClient == null)
            {
                ScopeClient = new TcAdsScopeClient();
            }
        }

        /// <summary>
        /// Asks whether the changed auto delete setting may delete files; true (cancel the change)
        /// when the answer is no. Silent projects do not ask.
        /// </summary>
        private bool AutoDeleteValidatingMessage()
        {
            if (SuppressMessages)
            {
                return false;
            }

            var answer = QuestionerManager.Instance[typeof(ScopeProject)].AskQuestion(new YesNoQuestion(
                Properties.Resource.Message_TriggerGroup_AutoDeleteFileLoss_Title,
                Properties.Resource.Message_TriggerGroup_AutoDeleteFileLoss_Message,
                "AutoDeleteFileLoss", StandardAnswers.Yes)) as StandardAnswer;
            return answer != null && answer.Result != StandardAnswers.Yes;
        }

        protected internal virtual void OnImageAutoDeleteCapacityChanged()
        {
            this.ImageAutoDeleteCapacityChanged?.Invoke(this, EventArgs.Empty);
            base.RaisePropertyChanged(nameof(this.ImageAutoDeleteCapacity), true);
        }

        /// <summary>
        /// The start mode follows the trigger groups: a group that starts the record makes the
        /// project start by trigger, else the client starts it.
        /// </summary>
        private void refreshStartMode()
        {
            _startMode = GetTriggerGroups().Any(x => x.Enabled && x.TriggerAction == TriggerEventAction.START_RECORD) ? API.RunMode.TrigerStart : API.RunMode.ClientStart;
        }

        /// <summary>
        /// Loads the recorded data of the data file: the project connects view-only to the local
        /// scope server with the file, which replays it.
        /// </summary>
        public void LoadData()
        {
            if (ScopeState == ScopeViewState.Config_SVDX && File.Exists(FilePath))
            {
                Connect(false, FilePath);
                ScopeState = ScopeViewState.Reply;
            }
        }

        /// <summary>
        /// Connects the project to the scope server: each target, each acquisition as a channel,
        /// the trigger groups; the project then runs.
        /// </summary>
        private void Connect(bool isShaddow, string dataFile = null)
        {
            SetScopeClient();
            IsShaddow = isShaddow;
            foreach (Acquisition acquisition in CollectDifferentAcquisitions())
            {
                ScopeClient.AddTarget(acquisition.AmsNetId, dataFile != null || acquisition.UseLocalServer);
            }

            var runMode = (TwinCAT.Scope2.Communications.RunMode)StartMode | (dataFile != null ? TwinCAT.Scope2.Communications.RunMode.ViewOnly : 0);
            ScopeClient.ConnectServer(runMode, StopMode, dataFile ?? "default", UseFileStore, FilePath ?? Name);
            ScopeClient.SetRecordMode(UseRecordTime);
            ReConnectAcquisitions(CollectDifferentAcquisitions(), dataFile != null);
            SetTimeTriggerChannels();
            TriggerModule?.BindTrigger(ScopeClient);
            ScopeState = ScopeViewState.Running;
        }

        /// <summary>
        /// Adds each acquisition as a channel of the scope client.
        /// </summary>
        private void ReConnectAcquisitions(IEnumerable<Acquisition> acquisitions, bool local = false)
        {
            foreach (Acquisition acquisition in acquisitions)
            {
                acquisition.ScopeClientChannel = ScopeClient.AddChannel(acquisition.Name, acquisition.AmsNetId, local || acquisition.UseLocalServer, acquisition.Description, acquisition.SampleTime, acquisition.FileHandle);
                acquisition.FileHandle = acquisition.ScopeClientChannel.FileHandle;
            }
        }

        /// <summary>
        /// Gives the time trigger sets a channel of the client to take the time from.
        /// </summary>
        private void SetTimeTriggerChannels()
        {
            ClientChannel channel = CollectDifferentAcquisitions().Select(x => x.ScopeClientChannel).FirstOrDefault(x => x != null);
            foreach (var triggerSet in GetTriggerGroups().SelectMany(x => x.SubMember.OfType<TimeTriggerSet>()))
            {
                triggerSet.ClientChannel = channel;
            }
        }

        /// <summary>
        /// Starts the display of every chart, without waiting for them.
        /// </summary>
        private void StartAllCharts_Async()
        {
            Task.Run(() => StartAllCharts(false));
        }

        #endregion
    }
}
