using System;
using System.ComponentModel;
using System.Linq;
using TwinCAT.Ads;
using TwinCAT.Measurement.Scope.API.Converter;
using TwinCAT.Measurement.Scope.API.Properties;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Scope2.Communications;
using static TwinCAT.Scope2.Communications.DataAccessMode;
using TwinCAT.Scope2.ScopeClient;
using System.Xml.Serialization;
using MessageEventArgs = TwinCAT.Measurement.ProjectBase.MessageEventArgs;

namespace TwinCAT.Measurement.Scope.API.Model
{
    /// <summary>
    /// scope acquisition sequence configuration
    /// </summary>
    [Serializable]
    public class AcquisitionSequence : Sequence
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="AcquisitionSequence"/> class.
        /// </summary>
        public AcquisitionSequence()
            : base()
        {           
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AcquisitionSequence"/> class.
        /// </summary>
        /// <param name="acquisition">The acquisition.</param>
        public AcquisitionSequence(AcquisitionSequence acquisition) : base(acquisition)
        {
           
        }
        #endregion Constructor        
        #region ReferenceConnected
        /// <summary>
        /// defines if the reference acquisition sequence if connected and is availabe
        /// </summary>
        /// <value><c>true</c> if [reference connected]; otherwise, <c>false</c>.</value>
        [XmlIgnore]
        [ReadOnly(true)]
        [Browsable(true)]
        [ResourceDisplayName("AcquisitionSequence.ReferenceConnected", null)]
        [ResourceDescription("AcquisitionSequence.ReferneceConnected", null)]
        [ResourceCategory("Reference", null)]
        public bool ReferenceConnected
        {
            get { return _referenceConnected; }
            private set
            {
                if (_referenceConnected != value)
                {
                    this.OnBeforeReferenceConnectedChanged();
                    _referenceConnected = value;
                    this.OnReferenceConnectedChanged();
                }
            }
        }
        private bool _referenceConnected;

        /// <summary>
        /// Called before ReferenceConnected changes.
        /// </summary>
        private void OnBeforeReferenceConnectedChanged()
        {
        }

        /// <summary>
        /// Called after ReferenceConnected has changed.
        /// </summary>
        private void OnReferenceConnectedChanged()
        {
        }
        #endregion ReferenceConnected
        #region Reference
        /// <summary>
        /// stores the reference to the scopeview
        /// </summary>
        /// <value>The reference.</value>
        [RefreshProperties(RefreshProperties.All)]
        [Category("Misc")]
        [XmlIgnore]
        [Browsable(false)]
        public Acquisition Reference
        {
            get { return _reference; }
            set
            {
                if (!ReferenceEquals(_reference, value))
                {
                    // The command text is built before validation. It is only used if validation
                    // passes.
                    var command = new MeasurementCommand(string.Format("{0}.Reference <{1}->{2}>", this.Title, value, _reference), Namespace);

                    if (this.OnReferenceValidating(value))
                    {
                        command.PreValue = this._reference;
                        command.SetValue = value;

                        command.UndoAction = delegate (object preVal)
                        {
                            this.OnBeforeReferenceChanged();
                            _reference = (Acquisition)preVal;
                            this.OnReferenceChanged();
                        };
                        command.RedoAction = delegate (object setVal)
                        {
                            this.OnBeforeReferenceChanged();
                            _reference = (Acquisition)setVal;
                            this.OnReferenceChanged();
                        };
                        // The changing notification fires only when an old reference exists.
                        // OnBeforeReferenceChanged also unsubscribes from that old reference and
                        // may reset Name.
                        if (_reference != null)
                        {
                            this.OnBeforeReferenceChanged();
                        }

                        // The field must be assigned before OnReferenceChanged, because that
                        // method reads Reference to subscribe and to copy its settings.
                        _reference = value;
                        this.OnReferenceChanged();

                        // The command is appended after the change is applied. Undo and redo
                        // replay the same before/after pair, so the subscriptions stay balanced.
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }
        private Acquisition _reference;

        /// <summary>
        /// Occurs when a Reference needs validation.
        /// </summary>
        /// <value>The reference validating.</value>
        public event EventHandler<ValidatingEventArgs> ReferenceValidating;
        /// <summary>
        /// Raises the validating event for the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns><c>true</c> if the value was not rejected.</returns>
        protected internal virtual bool OnReferenceValidating(Acquisition value)
        {
            ValidatingEventArgs eventArgs = new ValidatingEventArgs(value);
            eventArgs.Cancel = false;

            if (this.ReferenceValidating != null)
            {
                this.ReferenceValidating(this, eventArgs);
            }
            return !eventArgs.Cancel;
        }

        /// <summary>
        /// Detaches from the current reference and raises the changing notification.
        /// </summary>
        protected internal virtual void OnBeforeReferenceChanged()
        {
            if (Reference != null)
            {
                // Unsubscribing here keeps a replaced reference from still driving
                // CheckReferenceAvailability on this sequence.
                Reference.ProjectStateChanged -= new EventHandler(this.Reference_ProjectStateChanged);
                // If Name was derived from the old reference, it is reset so OnReferenceChanged
                // does not keep the stale name. The reset value does not start with "Sequence", so
                // OnReferenceChanged will not rename it.
                if (Name.StartsWith(Reference.Name))
                {
                    Name = "Acquisition";
                }
            }
            this.RaisePropertyChanging("Reference");
        }
        /// <summary>
        /// Occurs when [reference changed].
        /// </summary>
        /// <value>The reference changed.</value>
        public event EventHandler ReferenceChanged;
        /// <summary>
        /// Attaches to the new reference and raises the change notifications.
        /// </summary>
        protected internal virtual void OnReferenceChanged()
        {
            if (Reference != null)
            {
                DataType = Reference.DataType;

                Reference.ProjectStateChanged += new EventHandler(this.Reference_ProjectStateChanged);

                // Only names that still start with "Sequence" take the reference name. User-chosen
                // names are kept.
                if (Name.StartsWith("Sequence"))
                {
                    Name = Reference.Name;
                }
                // SampleTime is copied only when it is unset (0), so an existing sample time is
                // never overwritten.
                if (SampleTime == 0)
                {
                    SampleTime = Reference.SampleTime;
                }
                this.UpdateReferenceInfos();
            }
            // This runs even when Reference is null, so clearing the reference also sets
            // ReferenceConnected to false.
            this.CheckReferenceAvailability();
            if (this.ReferenceChanged != null)
            {
                this.ReferenceChanged(this, EventArgs.Empty);
            }

            this.RaisePropertyChanged("Reference", true);
        }
        #endregion Reference 
        #region LastEndTime
        /// <summary>
        /// stores the last recorded stop time for the acquisition on the reference server
        /// </summary>
        /// <value>The last end time.</value>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(true)]
        [Browsable(true)]
        [TypeConverter(typeof(TimeStampConverter))]
        [ResourceDisplayName("AcquisitionSequence.LastEndTime", null)]
        [ResourceDescription("AcquisitionSequence.LastEndTime", null)]
        [ResourceCategory("Reference", null)]
        public long LastEndTime
        {
            get { return _lastEndTime; }
            set
            {
                if (_lastEndTime != value)
                {
                    // The "Data" suffix files this command under a separate undo namespace from
                    // Reference, which uses Namespace alone.
                    var command = new MeasurementCommand(string.Format("{0}.LastEndTime <{1}->{2}>", this.Title, value, _lastEndTime), Namespace + "Data");

                    if (this.OnLastEndTimeValidating(value))
                    {
                        command.PreValue = this._lastEndTime;
                        command.SetValue = value;

                        command.UndoAction = delegate (object preVal)
                        {
                            this.OnBeforeLastEndTimeChanged();
                            _lastEndTime = (long)preVal;
                            this.OnLastEndTimeChanged();
                        };
                        command.RedoAction = delegate (object setVal)
                        {
                            this.OnBeforeLastEndTimeChanged();
                            _lastEndTime = (long)setVal;
                            this.OnLastEndTimeChanged();
                        };
                        // Unlike Reference, the changing notification here is raised on every
                        // accepted change.
                        this.OnBeforeLastEndTimeChanged();
                        _lastEndTime = value;

                        this.OnLastEndTimeChanged();

                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }
        private long _lastEndTime;

        /// <summary>
        /// Occurs when a LastEndTime needs validation.
        /// </summary>
        /// <value>The last end time validating.</value>
        public event EventHandler<ValidatingEventArgs> LastEndTimeValidating;
        /// <summary>
        /// Raises the validating event for the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns><c>true</c> if the value was not rejected.</returns>
        protected internal virtual bool OnLastEndTimeValidating(long value)
        {
            ValidatingEventArgs eventArgs = new ValidatingEventArgs(value);
            eventArgs.Cancel = false;

            if (this.LastEndTimeValidating != null)
            {
                this.LastEndTimeValidating(this, eventArgs);
            }
            return !eventArgs.Cancel;
        }

        /// <summary>
        /// Raises the changing notification for LastEndTime.
        /// </summary>
        protected internal virtual void OnBeforeLastEndTimeChanged()
        {
            this.RaisePropertyChanging("LastEndTime");
        }
        /// <summary>
        /// Occurs when [last end time changed].
        /// </summary>
        /// <value>The last end time changed.</value>
        public event EventHandler LastEndTimeChanged;
        /// <summary>
        /// Raises the change notifications for LastEndTime.
        /// </summary>
        protected internal virtual void OnLastEndTimeChanged()
        {
            if (this.LastEndTimeChanged != null)
            {
                this.LastEndTimeChanged(this, EventArgs.Empty);
            }

            this.RaisePropertyChanged("LastEndTime", true);
        }
        #endregion LastEndTime 
        #region LastStartTime
        /// <summary>
        /// stores the last recorded start time from the acquisition of the reference server
        /// </summary>
        /// <value>The last start time.</value>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(true)]
        [Browsable(true)]
        [TypeConverter(typeof(TimeStampConverter))]
        [ResourceDisplayName("AcquisitionSequence.LastStartTime", null)]
        [ResourceDescription("AcquisitionSequence.LastStartTime", null)]
        [ResourceCategory("Reference", null)]
        public long LastStartTime
        {
            get { return _lastStartTime; }
            set
            {
                if (_lastStartTime != value)
                {
                    var command = new MeasurementCommand(string.Format("{0}.LastStartTime <{1}->{2}>", this.Title, value, _lastStartTime), Namespace + "Data");

                    if (this.OnLastStartTimeValidating(value))
                    {
                        command.PreValue = this._lastStartTime;
                        command.SetValue = value;

                        command.UndoAction = delegate (object preVal)
                        {
                            this.OnBeforeLastStartTimeChanged();
                            _lastStartTime = (long)preVal;
                            this.OnLastStartTimeChanged();
                        };
                        command.RedoAction = delegate (object setVal)
                        {
                            this.OnBeforeLastStartTimeChanged();
                            _lastStartTime = (long)setVal;
                            this.OnLastStartTimeChanged();
                        };
                        this.OnBeforeLastStartTimeChanged();
                        _lastStartTime = value;

                        this.OnLastStartTimeChanged();

                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }
        private long _lastStartTime;

        /// <summary>
        /// Occurs when a LastStartTime needs validation.
        /// </summary>
        /// <value>The last start time validating.</value>
        public event EventHandler<ValidatingEventArgs> LastStartTimeValidating;
        /// <summary>
        /// Raises the validating event for the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns><c>true</c> if the value was not rejected.</returns>
        protected internal virtual bool OnLastStartTimeValidating(long value)
        {
            ValidatingEventArgs eventArgs = new ValidatingEventArgs(value);
            eventArgs.Cancel = false;

            if (this.LastStartTimeValidating != null)
            {
                this.LastStartTimeValidating(this, eventArgs);
            }
            return !eventArgs.Cancel;
        }

        /// <summary>
        /// Raises the changing notification for LastStartTime.
        /// </summary>
        protected internal virtual void OnBeforeLastStartTimeChanged()
        {
            this.RaisePropertyChanging("LastStartTime");
        }
        /// <summary>
        /// Occurs when [last start time changed].
        /// </summary>
        /// <value>The last start time changed.</value>
        public event EventHandler LastStartTimeChanged;
        /// <summary>
        /// Raises the change notifications for LastStartTime.
        /// </summary>
        protected internal virtual void OnLastStartTimeChanged()
        {
            if (this.LastStartTimeChanged != null)
            {
                this.LastStartTimeChanged(this, EventArgs.Empty);
            }

            this.RaisePropertyChanged("LastStartTime", true);
        }
        #endregion LastStartTime 

        #region RefAmsNetId
        /// <summary>
        /// stores the device ams net Id
        /// </summary>
        /// <value>The ref ams net id.</value>
        [ReadOnly(true)]
        [Browsable(true)]
        [ResourceDisplayName("AcquisitionSequence.RefAmsNetId", null)]
        [ResourceDescription("AcquisitionSequence.RefAmsNetId", null)]
        [ResourceCategory("Reference", null)]
        [TypeConverter(typeof(TargetNetIdConverter))]
        public AmsNetId RefAmsNetId
        {
            get { return _refAmsNetId; }
            set
            {
                if (_refAmsNetId != value)
                {
                    _refAmsNetId = value;
                    this.OnRefAmsNetIdChanged();
                }
            }
        }
        private AmsNetId _refAmsNetId;

        /// <summary>
        /// Raises the change notification for RefAmsNetId.
        /// </summary>
        protected internal virtual void OnRefAmsNetIdChanged()
        {
            this.RaisePropertyChanged("RefAmsNetId", true);
        }
        #endregion RefAmsNetId 
        #region RefLocalServer
        /// <summary>
        /// stores information about if acquisition is configured to use local server
        /// </summary>
        /// <value><c>true</c> if [ref local server]; otherwise, <c>false</c>.</value>
        [ReadOnly(true)]
        [Browsable(true)]
        [ResourceDisplayName("AcquisitionSequence.RefLocalServer", null)]
        [ResourceDescription("AcquisitionSequence.RefLocalServer", null)]
        [ResourceCategory("Reference", null)]
        public bool RefLocalServer
        {
            get { return _refLocalServer; }
            set
            {
                if (_refLocalServer != value)
                {
                    _refLocalServer = value;
                    this.OnRefLocalServerChanged();
                }
            }
        }
        private bool _refLocalServer;

        /// <summary>
        /// Raises the change notification for RefLocalServer.
        /// </summary>
        protected internal virtual void OnRefLocalServerChanged()
        {
            this.RaisePropertyChanged("RefLocalServer", true);
        }
        #endregion RefLocalServer 
        #region RefDataType
        /// <summary>
        /// stores the data type of the scope configuration on the plc device
        /// </summary>
        /// <value>The type of the ref data.</value>
        [ReadOnly(true)]
        [Browsable(true)]
        [ResourceDisplayName("AcquisitionSequence.RefDataType", null)]
        [ResourceDescription("AcquisitionSequence.RefDataType", null)]
        [ResourceCategory("Reference", null)]
        public Scope2DataType RefDataType
        {
            get { return _refDataType; }
            set
            {
                if (_refDataType != value)
                {
                    _refDataType = value;
                    this.OnRefDataTypeChanged();
                }
            }
        }
        private Scope2DataType _refDataType;

        /// <summary>
        /// Raises the change notification for RefDataType.
        /// </summary>
        protected internal virtual void OnRefDataTypeChanged()
        {
            this.RaisePropertyChanged("RefDataType", true);
        }
        #endregion RefDataType 
        #region RefProtocoll
        /// <summary>
        /// stores the communication protocol used in the scope configuration
        /// </summary>
        /// <value>The ref protocoll.</value>
        [ReadOnly(true)]
        [Browsable(true)]
        [ResourceDisplayName("AcquisitionSequence.RefProtocoll", null)]
        [ResourceDescription("AcquisitionSequence.RefProtocoll", null)]
        [ResourceCategory("Reference", null)]
        public ProtocollType RefProtocoll
        {
            get { return _refProtocoll; }
            set
            {
                if (_refProtocoll != value)
                {
                    _refProtocoll = value;
                    this.OnRefProtocollChanged();
                }
            }
        }
        private ProtocollType _refProtocoll;

        /// <summary>
        /// Raises the change notification for RefProtocoll.
        /// </summary>
        protected internal virtual void OnRefProtocollChanged()
        {
            this.RaisePropertyChanged("RefProtocoll", true);
        }
        #endregion RefProtocoll 
        #region RefSampleTime
        /// <summary>
        /// stores the sample time configured for the scope configuration
        /// </summary>
        /// <value>The ref sample time.</value>
        [ReadOnly(true)]
        [Browsable(true)]
        [ResourceDisplayName("AcquisitionSequence.RefSampleTime", null)]
        [ResourceDescription("AcquisitionSequence.RefSampleTime", null)]
        [ResourceCategory("Reference", null)]
        [TypeConverter(typeof(TimeSpanConverter4))]
        public uint RefSampleTime
        {
            get { return _refSampleTime; }
            set
            {
                if (_refSampleTime != value)
                {
                    _refSampleTime = value;
                    this.OnRefSampleTimeChanged();
                }
            }
        }
        private uint _refSampleTime;

        /// <summary>
        /// Raises the change notification for RefSampleTime.
        /// </summary>
        protected internal virtual void OnRefSampleTimeChanged()
        {
            this.RaisePropertyChanged("RefSampleTime", true);
        }
        #endregion RefSampleTime 
        #region RefFilePath
        /// <summary>
        /// stores the file path of the scope project on the plc device
        /// </summary>
        /// <value>The ref file path.</value>
        [ReadOnly(true)]
        [Browsable(true)]
        [ResourceDisplayName("AcquisitionSequence.RefFilePath", null)]
        [ResourceDescription("AcquisitionSequence.RefFilePath", null)]
        [ResourceCategory("Reference", null)]
        public string RefFilePath
        {
            get { return _refFilePath; }
            set
            {
                if (_refFilePath != value)
                {
                    _refFilePath = value;
                    this.OnRefFilePathChanged();
                }
            }
        }
        private string _refFilePath;

        /// <summary>
        /// Raises the change notification for RefFilePath.
        /// </summary>
        protected internal virtual void OnRefFilePathChanged()
        {
            this.RaisePropertyChanged("RefFilePath", true);
        }
        #endregion RefFilePath 
        #region RefFullName
        /// <summary>
        /// stores the full qualified path for scope configuration on the plc device
        /// </summary>
        /// <value>The name of the ref full.</value>
        [ReadOnly(true)]
        [Browsable(true)]
        [ResourceDisplayName("AcquisitionSequence.RefFullName", null)]
        [ResourceDescription("AcquisitionSequence.RefFullName", null)]
        [ResourceCategory("Reference", null)]
        public string RefFullName
        {
            get { return _refFullName; }
            set
            {
                if (_refFullName != value)
                {
                    _refFullName = value;
                    this.OnRefFullNameChanged();
                }
            }
        }
        private string _refFullName;

        /// <summary>
        /// Raises the change notification for RefFullName.
        /// </summary>
        protected internal virtual void OnRefFullNameChanged()
        {
            this.RaisePropertyChanged("RefFullName", true);
        }
        #endregion RefFullName 
        #region RefGuid
        /// <summary>
        /// stores the unique identifier of the scope project on the plc device
        /// </summary>
        /// <value>The ref GUID.</value>
        [ReadOnly(true)]
        [Browsable(false)]
        public Guid RefGuid
        {
            get { return _refGuid; }
            set
            {
                if (_refGuid != value)
                {
                    _refGuid = value;
                    this.OnRefGuidChanged();
                }
            }
        }
        private Guid _refGuid;

        /// <summary>
        /// Raises the change notification for RefGuid.
        /// </summary>
        protected internal virtual void OnRefGuidChanged()
        {
            this.RaisePropertyChanged("RefGuid", true);
        }
        #endregion RefGuid 

        #region protected methods
        /// <summary>
        /// Checks the reference availability.
        /// </summary>
        protected virtual void CheckReferenceAvailability()
        {
            // Only the two Reply states count as connected. Every other state, and a null
            // reference, means disconnected.
            ReferenceConnected = (Reference != null) && (Reference.ScopeState == ScopeViewState.Reply || Reference.ScopeState == ScopeViewState.Reply_SVDX);            
        }

        /// <summary>
        /// Updates the reference infos.
        /// </summary>
        protected virtual void UpdateReferenceInfos()
        {
            if (Reference != null)
            {
                RefAmsNetId = Reference.AmsNetId;
                RefLocalServer = Reference.UseLocalServer;
                RefDataType = Reference.DataType;
                // When there is no data access, the protocol is set to NONE.
                RefProtocoll = Reference.DataAccess == null ? ProtocollType.NONE : Reference.DataAccess.Protocoll;
                RefSampleTime = Reference.SampleTime;
                RefFilePath = Reference.FilePath;
                RefFullName = Reference.GetFullName();
                RefGuid = Reference.Guid;
            }
        }

        /// <summary>
        /// Sets the times.
        /// </summary>
        /// <param name="start">The start.</param>
        /// <param name="end">The end.</param>
        private void SetTimes(long start, long end)
        {
            // A value of 0 is treated as "no time recorded yet", so the first call always takes
            // the given bounds. After that, the end only grows and the start only shrinks.
            if (LastEndTime == 0 || LastEndTime < end)
            {
                LastEndTime = end;
            }
            if (LastStartTime == 0 || LastStartTime > start)
            {
                LastStartTime = start;
            }
        }
        #endregion protected methods
        #region public methods
        /// <summary>
        /// Adds data from time range
        /// </summary>
        /// <param name="start">The start.</param>
        /// <param name="end">The end.</param>
        public void AddFromTimeRange(long start, long end)
        {
            if (Reference?.ScopeClientChannel != null)
            {
                //restrict acquisition size to max sample count
                if ((end - start) / Reference.SampleTime > 100000L)
                {
                    long num = (end - start) / Reference.SampleTime;				
                    // Clips the end back to about 4 samples under the 100000 limit. Example:
                    // SampleTime 10 and range 0..1000100 give num = 100010; end moves back by
                    // (100010 - 100000 + 4) * 10 = 140 to 999960, which is 99996 sample intervals.
                    end -= (num - 100000L + 4) * Reference.SampleTime;
                    // The range is shortened and the fetch still goes ahead. The message only
                    // reports the shortening.
                    RaiseMessage(string.Format(Resource.AcquisitionSequence_AddFromTimeRange_Shortened_the_acquired_timerange_of_acquisition__0__to_not_exceed_the_maximum_sample_count, Name, MaxSampleCount), MessageEventArgs.MessageType.Error);
                }                
                SingleChannelFrame channelFrame = Reference.OrderValues(start, end);                
                if (channelFrame != null && channelFrame.Values.Count > 0)
                {
                    // New samples are appended after the existing data. The times below are then
                    // merged with the earlier times.
                    _insertData(Data.Count, channelFrame.Values);                    
                    // SetTimes goes through the public setters, so validation, change
                    // notification and undo entries apply to these two times.
                    SetTimes(channelFrame.Times.Min(), channelFrame.Times.Max());
                }
            }
        }

        /// <summary>
        /// Adds data to the start of the measurment
        /// </summary>
        /// <param name="numSamples">The num samples.</param>
        public override void ExtendDataStart(long numSamples)
        {
            // When the limit would be exceeded, nothing is fetched and the call returns early.
            if (this.SampleCount + numSamples > MaxSampleCount)
            {
                RaiseMessage(string.Format(Resource.Sequence_InsertData_Unable_to_add_data_to_the_acquisition__0__because_the_sample_count_would_exceed_the_max_sample_count_of__1__samples, Name, MaxSampleCount), MessageEventArgs.MessageType.Error);
                return;
            }

            if (Reference != null)
            {
                // Converts the sample count into a timestamp before the current start. Example:
                // LastStartTime 5000, 3 samples, SampleTime 100 gives 4700.
                ExtendDataStartTimeStamp(this.LastStartTime - (numSamples * this.Reference.SampleTime));
            }
        }

        /// <summary>
        /// extend the measurment data from start till given timestamp
        /// </summary>
        /// <param name="to">The to.</param>
        public void ExtendDataStartTimeStamp(long to)
        {
            if (Reference?.ScopeClientChannel != null)
            {
                SingleChannelFrame channelFrame = this.Reference.OrderValues(to, this.LastStartTime);
                
                if (channelFrame != null && channelFrame.Values.Count > 0)
                {
                    // Counts the returned samples at or after the current start. These overlap
                    // data already held and must not be inserted twice.
                    int num = channelFrame.Times.Where(x => x >= this.LastStartTime).Count();
                    // If every returned sample overlaps, nothing is inserted and LastStartTime
                    // stays as it is.
                    if (channelFrame.Values.Count > num)
                    {
                        // Cuts that overlap from the tail of Values. This assumes the frame is
                        // ordered by time, so every sample with Time >= LastStartTime sits at the
                        // end.
                        channelFrame.Values.RemoveRange(channelFrame.Values.Count - num, num);
                        InsertData(0, channelFrame.Values);
                        // LastStartTime only ever moves earlier here. A value of 0 is treated as
                        // "not yet set".
                        if (this.LastStartTime == 0 || this.LastStartTime > channelFrame.Times.Min())
                        {
                            this.LastStartTime = channelFrame.Times.Min();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds data to the end of the measurment
        /// </summary>
        /// <param name="numSamples">The num samples.</param>
        public override void ExtendDataEnd(long numSamples)
        {
            if (this.SampleCount + numSamples > 100000L)
            {
                RaiseMessage(string.Format(Resource.Sequence_InsertData_Unable_to_add_data_to_the_acquisition__0__because_the_sample_count_would_exceed_the_max_sample_count_of__1__samples, Name, MaxSampleCount), MessageEventArgs.MessageType.Error);
                return;
            }

            if (Reference != null)
            {
                // Example: LastEndTime 5000, 3 samples, SampleTime 100 asks for data up to 5300.
                ExtendDataEndTimeStamp(this.LastEndTime + (numSamples * this.Reference.SampleTime));
            }
        }

        /// <summary>
        /// extend the measurment data from end till given timestamp
        /// </summary>
        /// <param name="to">The to.</param>
        public void ExtendDataEndTimeStamp(long to)
        {
            if (Reference?.ScopeClientChannel != null)
            {
                SingleChannelFrame channelFrame = this.Reference.OrderValues(this.LastEndTime, to);
                
                if (channelFrame != null && channelFrame.Values.Count > 0)
                {
                    // Counts the returned samples at or before the current end. With an ordered
                    // frame these are the first entries and already exist in Data.
                    int num = channelFrame.Times.Where(x => x <= this.LastEndTime).Count();
                    if (channelFrame.Values.Count > num)
                    {
                        // Drops the overlapping head so the appended data continues right after
                        // the existing end.
                        channelFrame.Values.RemoveRange(0, num);
                        AddData(channelFrame.Values);
                        // SetTimes only widens the range. LastEndTime grows to the new maximum,
                        // and the start is left alone unless it is 0.
                        SetTimes(this.LastEndTime, channelFrame.Times.Max());
                    }
                }
            }
        }

        /// <summary>
        /// Trims the data start.
        /// </summary>
        /// <param name="numSamples">The num samples.</param>
        public override void TrimDataStart(long numSamples)
        {
            // The data is trimmed even when there is no Reference. In that case the times keep
            // their old values.
            this.TrimData(0, (int)numSamples);
            if (Reference != null)
            {
                // Moves the start forward by the trimmed duration. Example: 10 samples at
                // SampleTime 100 add 1000.
                this.LastStartTime = LastStartTime + (numSamples * this.Reference.SampleTime);
            }
        }

        /// <summary>
        /// Trims the data end.
        /// </summary>
        /// <param name="numSamples">The num samples.</param>
        public override void TrimDataEnd(long numSamples)
        {
            // numSamples larger than Data.Count gives a negative start index to TrimData.
            this.TrimData(Data.Count -(int)numSamples, (int)numSamples);
            if (Reference != null)
            {
                // Moves the end back by the trimmed duration, mirroring TrimDataStart.
                this.LastEndTime = LastEndTime - (numSamples * this.Reference.SampleTime);
            }
        }

        /// <summary>
        /// Returns a minimum startIndex to avoid any data visualization outside the acquired data range
        /// uses data from the linked scopeview to detect this startindex value
        /// </summary>
        /// <returns>Minimum Start Index</returns>
        public override double MinStartIndex()
        {
            if (Reference != null && this.ReferenceConnected)
            {
                ScopeProject scopeProject = ProjectTable.Instance[Reference.Namespace] as ScopeProject;
                if (scopeProject != null)
                {
                    // Both operands are integers, so the division truncates before the result
                    // becomes a double. Example: StartRecordTime 1000, LastStartTime 5000,
                    // SampleTime 100 gives -40.
                    double value = (scopeProject.StartRecordTime - this.LastStartTime) / Reference.SampleTime;
                    // Once the visible span would pass 99999 samples, the index is pinned to
                    // SampleCount - MaxSampleCount.
                    if (this.SampleCount + Math.Abs(value) > 99999.0)
                    {
                        value = (double)(this.SampleCount - Sequence.MaxSampleCount);
                    }
                    return value;
                }
            }
            return base.MinStartIndex();
        }

        /// <summary>
        /// Returns a maximum endindex to avoid any visualization outside the data range
        /// using data from linked scope view
        /// </summary>
        /// <returns>Maximum Start Index</returns>
        public override double MaxEndIndex()
        {
            if (Reference != null && this.ReferenceConnected)
            {
                ScopeProject scopeProject = ProjectTable.Instance[Reference.Namespace] as ScopeProject;                
                if (scopeProject != null)
                {
                    // The sum simplifies to (EndRecordTime - LastStartTime) / SampleTime, the
                    // number of samples from this sequence's start to the recording end. It is
                    // capped at 99999. Example: end 20000, start 5000, SampleTime 100 gives 150.
                    return Math.Min((scopeProject.EndRecordTime - scopeProject.StartRecordTime + (scopeProject.StartRecordTime - this.LastStartTime))/Reference.SampleTime, 99999);
                }
            }
            return base.MaxEndIndex();
        }
        #endregion public methods


        /// <summary>
        /// Sets a copy of all relevant member properties of the original member
        /// </summary>
        /// <param name="org">Reference to the original member</param>
        protected override void _SetCopy(MeasurementMemberBase org)
        {
            base._SetCopy(org);

            AcquisitionSequence seq = org as AcquisitionSequence;

            if (seq != null)
            {
                // These assignments go through the public setters. On copy, the two time values
                // therefore add undo commands and fire notifications.
                this.LastStartTime = seq.LastStartTime;
                this.LastEndTime = seq.LastEndTime;
                this.RefAmsNetId = seq.RefAmsNetId;
                this.RefDataType = seq.RefDataType;
                this.RefFilePath = seq.RefFilePath;
                this.RefFullName = seq.RefFullName;
                this.RefLocalServer = seq.RefLocalServer;
                this.RefProtocoll = seq.RefProtocoll;
                this.RefSampleTime = seq.RefSampleTime;
                this.RefGuid = seq.RefGuid;
                // Reference is assigned last, so OnReferenceChanged refreshes the Ref fields from
                // the live reference and overwrites the values copied just above.
                this.Reference = seq.Reference;
            }
        }

        /// <summary>
        /// Copies the data and the reference settings of the given sequence.
        /// </summary>
        public override void CopyData(Sequence acquisition)
        {
            base.CopyData(acquisition);

            AcquisitionSequence seq = acquisition as AcquisitionSequence;

            if (seq != null)
            {
                this.LastStartTime = seq.LastStartTime;
                this.LastEndTime = seq.LastEndTime;
                this.RefAmsNetId = seq.RefAmsNetId;
                this.RefDataType = seq.RefDataType;
                this.RefFilePath = seq.RefFilePath;
                this.RefFullName = seq.RefFullName;
                this.RefLocalServer = seq.RefLocalServer;
                this.RefProtocoll = seq.RefProtocoll;
                this.RefSampleTime = seq.RefSampleTime;
                this.RefGuid = seq.RefGuid;
                // As in _SetCopy, the reference is assigned after the copied fields, so a non-null
                // reference refreshes them from its current settings.
                this.Reference = seq.Reference;
            }
        }
        /// <summary>
        /// Handles project state changes of the reference.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        void Reference_ProjectStateChanged(object sender, EventArgs e)
        {
            // Keeps ReferenceConnected in step with the state of the referenced scope.
            this.CheckReferenceAvailability();
        }
    }
}
