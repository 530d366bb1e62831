/*
 * Models one measurement channel whose samples arrive as a binary stream over MQTT. It keeps the
 * broker host, topics, layout id, symbol name, byte offset, cycle time and connection settings
 * that locate the value. Each editable setting follows one path: its setter may turn empty input
 * into a placeholder, builds an undoable MeasurementCommand, and asks a validating hook. For most
 * settings that hook first tries to disconnect, then lets handlers veto. The setter then raises
 * changing and changed notifications around the field write and appends the command to the shared
 * UndoRedoManager. The Description getter packs this state into a ChannelDescription, and the
 * comparison methods decide whether two acquisitions read the same target or can share a group.
 */
namespace TwinCAT.Measurement.Scope.API.Model
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using TwinCAT.IoT.MQTT;
    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Measurement.Scope.API.Converter;
    using TwinCAT.Measurement.Scope.API.Helper;
    using TwinCAT.Measurement.Scope.API.Properties;
    using TwinCAT.Scope2.Communications;
    using TwinCAT.Scope2.Tools;

    /// <summary>
    /// Derives from HistoricalAcquisition, so records, time range, data access mode and the base
    /// target comparison come from the base class; only the MQTT-specific settings and their
    /// undoable setters live here.
    /// </summary>
    public class MqttAcquisition : HistoricalAcquisition
    {
        #region Fields

        /// <summary>
        /// Layout identifier handed to ChannelDescription and compared in
        /// HasSameTargetExceptRecords; unlike the string fields its setter has no placeholder
        /// substitution.
        /// </summary>
        private Guid _layout = default(Guid);
        /// <summary>
        /// The initial placeholders match what the setters substitute for null or empty input:
        /// "unknown" for Host, "None" for Topic and CmdTopic, "empty" for SymbolName. Going through
        /// those setters therefore never stores null in these fields.
        /// </summary>
        private string _host = "unknown";
        private string _topic = "None";
        /// <summary>
        /// Starts as a fresh instance so Description and the comparisons have an object to use
        /// before any settings are assigned; _SetCopy replaces it with the result of Clone rather
        /// than the source's own object.
        /// </summary>
        private ConnectionSettings _connectionSettings = new ConnectionSettings();
        /// <summary>
        /// Unsigned offset passed to ChannelDescription; UpdatePropertyAttributes makes it
        /// read-only in the property grid while LockedSettings is set.
        /// </summary>
        private uint _valueByteOffset = 0u;

        /// <summary>
        /// GetFullName returns this field directly, which is why SymbolName changes also raise the
        /// full-name notification.
        /// </summary>
        private string _symbolName = "empty";
        private string _cmdTopic = "None";

        /// <summary>
        /// Stream topic, alias and cycle time are validated without a disconnect attempt, unlike
        /// the other settings, and their setters store null or empty input as given.
        /// </summary>
        private string _streamTopic = "None";
        private string _streamAlias = "None";
        /// <summary>
        /// Stays 0 until assigned; it takes part in HasSameTargetExceptRecords and is passed to
        /// ChannelDescription.
        /// </summary>
        private ulong _cycleTime = 0u;

        #endregion // Fields

        /// <summary>
        /// Constructor
        /// </summary>
        public MqttAcquisition() : base()
        {
            // Fixes the data access mode to an MQTT stream in the binary format. The Description
            // getter throws for any other source or protocol, so these assignments are what make a
            // new instance usable there.
            DataAccess.Source = DataAccessMode.SourceType.Stream;
            DataAccess.Protocoll = DataAccessMode.ProtocollType.MQTT;
            DataAccess.Format = DataAccessMode.FormatType.TcBinary;

            // apply user setting if given
            if (ScopeProjectBase.UseUserSettings == true)
                this._SetCopy(ScopeUserSettings.Instance.MqttAcquisition);

            // Assigned after the optional user-settings copy, so these values are the last ones
            // written during construction regardless of what the copy set.
            IsFileBased = false;
            FilePath = String.Empty;
        }

        /// <summary>
        /// Copy Constructor
        /// </summary>
        public MqttAcquisition(MqttAcquisition mqttAcquisition) : base(mqttAcquisition) { }

        #region Properties

        #region Inherited

        #region IMessenger

        /// <summary>
        /// Builds the channel description from the current field values; each read creates a new
        /// ChannelDescription object and, for BIT data, also updates _variableSize as a side
        /// effect.
        /// </summary>
        public override ChannelDescription Description
        {
            get
            {
                // only for bool ads data type the bit size is of special interest
                if (DataType == Scope2DataType.BIT)
                {
                    // For BIT data the size is Oversample bits expressed in whole bytes, rounded
                    // up by the remainder check below. Oversample 10 gives 10 / 8 = 1, then 2
                    // because 10 % 8 = 2; Oversample 16 gives exactly 2 with no increment.
                    _variableSize = Oversample / 8;

                    // increase by one if a reminder exists in integer division
                    if (Oversample % 8 > 0)
                        _variableSize++;
                }


                // Choose a constructor for object creation (according to data access mode)
                ChannelDescription channelDescriptionObj = null;
                // Only the MQTT stream combination of Source and Protocoll is accepted; Format is
                // not checked. Any other combination reaches the throw, so this getter fails
                // rather than returning null.
                if (DataAccess.Source == DataAccessMode.SourceType.Stream && DataAccess.Protocoll == DataAccessMode.ProtocollType.MQTT)
                {
                    // Argument order has to match the ChannelDescription constructor. Host, topic,
                    // command topic, stream topic, alias and symbol name are all strings next to
                    // each other, so a swapped pair would still compile and silently mislabel the
                    // channel.
                    channelDescriptionObj = new ChannelDescription(this.DataType, this._variableSize, this.FileHandle, this.DataAccess,
                     this._host, this._topic, this._layout, this.Records, this._connectionSettings, this._cmdTopic, this._streamTopic, this._streamAlias,
                    this._cycleTime, this._symbolName, this._valueByteOffset, this.ForceOversampling, this.Oversample, this.TimeOffset, this.ArrayLength,
                    this.UTF8Encoding, this.ContextMask);
                }
                else
                {
                    // The message is formatted with the whole DataAccess object, so its string
                    // conversion decides what the user sees.
                    throw new Exception(string.Format(Resource.MqttAcquisition_Description_DataAccessmode___0___not_supported_, DataAccess));
                }

                // finalize description (ie. mode settings)
                channelDescriptionObj.SaveOption = SaveOption;
                // Save and compression options are set after construction because the constructor
                // call above does not pass them.
                channelDescriptionObj.CompressionMode = CompressionMode;

                // Fill in external information
                SavedExternalInformation savedExternalInformation = SubMember.OfType<SavedExternalInformation>().FirstOrDefault();
                // FirstOrDefault yields null when no SavedExternalInformation submember exists, in
                // which case ExternalFilePath is left as ChannelDescription set it; with several
                // such submembers only the first one counts.
                if (savedExternalInformation != null)
                {
                    channelDescriptionObj.ExternalFilePath = savedExternalInformation.ExternalFilePath;
                }

                return channelDescriptionObj;

            }
        }

        #endregion // IMessenger

        #endregion

        #region Host
        /// <summary>
        /// Shown in the grid but read-only there, so changes come through code such as _SetCopy or
        /// undo and redo.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ResourceDescription("MqttAcquisition.Host", typeof(Resource))]
        [ResourceCategory("Category.SymbolMQTT", typeof(Resource))]
        [ResourceDisplayName("MqttAcquisition.Host", typeof(Resource))]
        [Visible(true)]
        [ReadOnly(true)]
        public string Host
        {
            get { return _host; }
            set
            {
                // Null or empty input becomes "unknown", so clearing the host still leaves the
                // placeholder; assigning empty text when the host is already "unknown" then does
                // nothing.
                if (string.IsNullOrEmpty(value))
                    value = "unknown";

                // Equal values skip everything: no validation, no notification and no undo entry
                // for a no-op assignment.
                if (_host != value)
                {
                    // The command text holds title, new value and old value in that order;
                    // changing from broker-a to broker-b on a channel titled Ch gives "Ch.Host
                    // <broker-b->broker-a>".
                    MeasurementCommand command = new MeasurementCommand(string.Format(CultureInfo.InvariantCulture, "{0}.Host <{1}->{2}>", Title, value, _host), Namespace);
                    // If validation fails, because the disconnect is refused or a handler sets
                    // Cancel, the command is dropped and the field keeps its old value.
                    if (OnHostValidating(value) == true)
                    {
                        command.PreValue = _host;
                        command.SetValue = value;
                        // Undo and redo repeat the same changing, write, changed sequence as the
                        // direct write below, so bound views and HostChanged subscribers see
                        // identical notifications either way.
                        command.UndoAction = delegate (object preVal)
                        {
                            OnBeforeHostChanged();
                            _host = (string)preVal;
                            OnHostChanged();
                        };
                        command.RedoAction = delegate (object setVal)
                        {
                            OnBeforeHostChanged();
                            _host = (string)setVal;
                            OnHostChanged();
                        };

                        // The changing notification is raised only when an old value exists; the
                        // changed notification after the write is raised in every case.
                        if (_host != null)
                            OnBeforeHostChanged();

                        _host = value;

                        OnHostChanged();

                        // Appended only after the write and both notifications, so an exception
                        // thrown by a HostChanged handler leaves the field changed but records no
                        // undo entry.
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        /// <summary>
        /// Returns false without raising HostValidating when TryDisconnect returns false, so a
        /// connection that cannot be closed blocks the change; otherwise any subscriber can veto by
        /// setting Cancel.
        /// </summary>
        protected internal virtual bool OnHostValidating(string value)
        {
            if (TryDisconnect() == false)
                return false;

            ValidatingEventArgs e = new ValidatingEventArgs(value);

            if (this.HostValidating != null)
            {
                this.HostValidating(this, e);
            }

            // With no subscribers Cancel keeps its initial state from ValidatingEventArgs, and the
            // result depends on that alone.
            return e.Cancel == false;
        }

        public event EventHandler<ValidatingEventArgs> HostValidating;

        protected internal virtual void OnBeforeHostChanged()
        {
            this.RaisePropertyChanging("Host");
        }

        public event EventHandler HostChanged;

        /// <summary>
        /// Raises the specific HostChanged event before the generic property-changed notification;
        /// every setting in this class passes true as the second argument to RaisePropertyChanged.
        /// </summary>
        protected internal virtual void OnHostChanged()
        {
            if (this.HostChanged != null)
            {
                this.HostChanged(this, EventArgs.Empty);
            }

            this.RaisePropertyChanged("Host", true);

        }

        #endregion // Host

        #region Layout
        /// <summary>
        /// Hidden from the grid and read-only there; the layout is set from code and compared in
        /// HasSameTargetExceptRecords.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategory("Category.SymbolMQTT", typeof(Resource))]
        [Visible(false)]
        [ReadOnly(true)]
        public Guid Layout
        {
            get { return _layout; }
            set
            {
                // Guid has no placeholder substitution, so any different value starts the command
                // path.
                if (_layout != value)
                {
                    // The Guids are formatted with their default string form into the command
                    // text, new value first.
                    MeasurementCommand command = new MeasurementCommand(string.Format(CultureInfo.InvariantCulture, "{0}.Layout <{1}->{2}>", Title, value, _layout), Namespace);
                    if (OnLayoutValidating(value) == true)
                    {
                        command.PreValue = _layout;
                        command.SetValue = value;
                        command.UndoAction = delegate (object preVal)
                        {
                            OnBeforeLayoutChanged();
                            _layout = (Guid)preVal;
                            OnLayoutChanged();
                        };
                        command.RedoAction = delegate (object setVal)
                        {
                            OnBeforeLayoutChanged();
                            _layout = (Guid)setVal;
                            OnLayoutChanged();
                        };

                        {
                            // Unlike the string setters, the changing notification here has no
                            // null check because a Guid value cannot be null.
                            OnBeforeLayoutChanged();
                            _layout = value;
                            OnLayoutChanged();
                        }

                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        /// <summary>
        /// Same rule as OnHostValidating: a failed TryDisconnect refuses the change before
        /// LayoutValidating subscribers are asked.
        /// </summary>
        protected internal virtual bool OnLayoutValidating(Guid value)
        {
            if (TryDisconnect() == false)
                return false;

            ValidatingEventArgs e = new ValidatingEventArgs(value);

            if (this.LayoutValidating != null)
            {
                this.LayoutValidating(this, e);
            }

            return e.Cancel == false;
        }

        public event EventHandler<ValidatingEventArgs> LayoutValidating;

        protected internal virtual void OnBeforeLayoutChanged()
        {
            this.RaisePropertyChanging("Layout");
        }

        public event EventHandler LayoutChanged;

        /// <summary>
        /// LayoutChanged subscribers run before the generic notification, so they see the new value
        /// but views refresh afterwards.
        /// </summary>
        protected internal virtual void OnLayoutChanged()
        {
            if (this.LayoutChanged != null)
            {
                this.LayoutChanged(this, EventArgs.Empty);
            }

            this.RaisePropertyChanged("Layout", true);
        }

        #endregion // Layout

        #region Topic
        /// <summary>
        /// Together with Host, the topic decides grouping in HasSameTargetGroup.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ResourceDescription("MqttAcquisition.Topic", typeof(Resource))]
        [ResourceCategory("Category.SymbolMQTT", typeof(Resource))]
        [ResourceDisplayName("MqttAcquisition.Topic", typeof(Resource))]
        [Visible(true)]
        [ReadOnly(true)]
        public string Topic
        {
            get { return _topic; }
            set
            {
                // Null or empty topic becomes "None", the same placeholder the field starts with,
                // so clearing a new channel's topic is a no-op.
                if (string.IsNullOrEmpty(value))
                    value = "None";

                if (_topic != value)
                {
                    // Command text follows the same title, new value, old value pattern as the
                    // other setters.
                    MeasurementCommand command = new MeasurementCommand(string.Format(CultureInfo.InvariantCulture, "{0}.Topic <{1}->{2}>", Title, value, _topic), Namespace);
                    if (OnTopicValidating(value) == true)
                    {
                        command.PreValue = _topic;
                        command.SetValue = value;
                        command.UndoAction = delegate (object preVal)
                        {
                            OnBeforeTopicChanged();
                            _topic = (string)preVal;
                            OnTopicChanged();
                        };
                        command.RedoAction = delegate (object setVal)
                        {
                            OnBeforeTopicChanged();
                            _topic = (string)setVal;
                            OnTopicChanged();
                        };

                        // Skips the changing notification only for a null old value; the changed
                        // notification follows the write in every case.
                        if (_topic != null)
                            OnBeforeTopicChanged();

                        _topic = value;

                        OnTopicChanged();

                        // Recorded last, after the field and notifications are updated, as in the
                        // other setters.
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        /// <summary>
        /// Refuses the change when TryDisconnect returns false; only then are TopicValidating
        /// subscribers asked.
        /// </summary>
        protected internal virtual bool OnTopicValidating(string value)
        {
            if (TryDisconnect() == false)
                return false;

            ValidatingEventArgs e = new ValidatingEventArgs(value);

            if (this.TopicValidating != null)
            {
                this.TopicValidating(this, e);
            }

            return e.Cancel == false;
        }

        public event EventHandler<ValidatingEventArgs> TopicValidating;

        protected internal virtual void OnBeforeTopicChanged()
        {
            this.RaisePropertyChanging("Topic");
        }

        public event EventHandler TopicChanged;

        protected internal virtual void OnTopicChanged()
        {
            if (this.TopicChanged != null)
            {
                this.TopicChanged(this, EventArgs.Empty);
            }

            this.RaisePropertyChanged("Topic", true);

        }

        #endregion // Topic

        #region TimeRangeId

        /// <summary>
        /// Overridden only to attach grid attributes (hidden, read-only); the value itself is
        /// stored by the base class.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategory("Category.SymbolMQTT", typeof(Resource))]
        [Visible(false)]
        [ReadOnly(true)]
        public override ulong TimeRangeId
        {
            get { return base.TimeRangeId; }
            set { base.TimeRangeId = value; }
        }

        #endregion // TimeRangeId

        #region Records

        /// <summary>
        /// Series of data records
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ResourceDescription("MqttAcquisition.Records", typeof(Resource))]
        [ResourceCategory("Category.SymbolMQTT", typeof(Resource))]
        [ResourceDisplayName("MqttAcquisition.Records", typeof(Resource))]
        [Visible(true)]
        [ReadOnly(false)]
        [TypeConverter(typeof(MqttRecordTypeConverter))]
        public override TwinCAT.Scope2.Communications.TargetDefinitions.RecordsContainer Records
        {
            // Value storage stays in the base class; MqttRecordTypeConverter controls how records
            // are shown and edited, and UpdatePropertyAttributes adjusts their visibility and
            // read-only state at runtime.
            get { return base.Records; }
            set { base.Records = value; }
        }

        #endregion // Records

        #region ConnectionSettings
        /// <summary>
        /// Hidden from the grid; set from code, such as _SetCopy, which assigns a clone.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategory("Category.SymbolMQTT", typeof(Resource))]
        [ResourceDisplayName("MqttAcquisition.ConnectionSettings", typeof(Resource))]
        [ResourceDescription("MqttAcquisition.ConnectionSettings", typeof(Resource))]
        [Visible(false)]
        [ReadOnly(true)]
        public ConnectionSettings ConnectionSettings
        {
            get { return _connectionSettings; }
            set
            {
                // Uses the != operator here, while HasSameTargetExceptRecords compares content
                // through IsEqualTo.
                if (_connectionSettings != value)
                {
                    // Both objects are formatted with their string conversion into the command
                    // text.
                    MeasurementCommand command = new MeasurementCommand(string.Format(CultureInfo.InvariantCulture, "{0}.ConnectionSettings <{1}->{2}>", Title, value, _connectionSettings), Namespace);
                    if (OnConnectionSettingsValidating(value) == true)
                    {
                        command.PreValue = _connectionSettings;
                        command.SetValue = value;
                        command.UndoAction = delegate (object preVal)
                        {
                            OnBeforeConnectionSettingsChanged();
                            _connectionSettings = (ConnectionSettings)preVal;
                            OnConnectionSettingsChanged();
                        };
                        command.RedoAction = delegate (object setVal)
                        {
                            OnBeforeConnectionSettingsChanged();
                            _connectionSettings = (ConnectionSettings)setVal;
                            OnConnectionSettingsChanged();
                        };

                        // A null old value, possible if null was assigned earlier, skips the
                        // changing notification.
                        if (_connectionSettings != null)
                            OnBeforeConnectionSettingsChanged();

                        _connectionSettings = value;

                        OnConnectionSettingsChanged();

                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        /// <summary>
        /// Same rule as the other connection-related settings: a failed TryDisconnect refuses the
        /// change before subscribers are asked.
        /// </summary>
        protected internal virtual bool OnConnectionSettingsValidating(ConnectionSettings value)
        {
            if (TryDisconnect() == false)
                return false;

            ValidatingEventArgs e = new ValidatingEventArgs(value);

            if (this.ConnectionSettingsValidating != null)
            {
                this.ConnectionSettingsValidating(this, e);
            }

            return e.Cancel == false;
        }

        public event EventHandler<ValidatingEventArgs> ConnectionSettingsValidating;

        protected internal virtual void OnBeforeConnectionSettingsChanged()
        {
            this.RaisePropertyChanging("ConnectionSettings");
        }

        public event EventHandler ConnectionSettingsChanged;

        protected internal virtual void OnConnectionSettingsChanged()
        {
            if (this.ConnectionSettingsChanged != null)
            {
                this.ConnectionSettingsChanged(this, EventArgs.Empty);
            }

            this.RaisePropertyChanged("ConnectionSettings", true);
        }

        #endregion // ConnectionSettings

        #region SymbolName
        /// <summary>
        /// Shown read-only in the grid; its value is also the channel's full name through
        /// GetFullName.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ResourceDescription("MqttAcquisition.SymbolName", typeof(Resource))]
        [ResourceCategory("Category.SymbolMQTT", typeof(Resource))]
        [ResourceDisplayName("MqttAcquisition.SymbolName", typeof(Resource))]
        [Visible(true)]
        [ReadOnly(true)]
        public string SymbolName
        {
            get { return _symbolName; }
            set
            {
                // Null or empty becomes "empty", so GetFullName does not return null after this
                // setter has run.
                if (string.IsNullOrEmpty(value))
                    value = "empty";

                if (_symbolName != value)
                {
                    MeasurementCommand command = new MeasurementCommand(string.Format(CultureInfo.InvariantCulture, "{0}.SymbolName <{1}->{2}>", Title, value, _symbolName), Namespace);
                    if (OnSymbolNameValidating(value) == true)
                    {
                        command.PreValue = _symbolName;
                        command.SetValue = value;
                        command.UndoAction = delegate (object preVal)
                        {
                            OnBeforeSymbolNameChanged();
                            _symbolName = (string)preVal;
                            OnSymbolNameChanged();
                        };
                        command.RedoAction = delegate (object setVal)
                        {
                            OnBeforeSymbolNameChanged();
                            _symbolName = (string)setVal;
                            OnSymbolNameChanged();
                        };

                        // The old value is never null after a previous pass through this setter,
                        // so in practice the changing notification is raised here.
                        if (_symbolName != null)
                            OnBeforeSymbolNameChanged();

                        _symbolName = value;

                        OnSymbolNameChanged();

                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        /// <summary>
        /// A failed TryDisconnect refuses the change before SymbolNameValidating subscribers are
        /// asked.
        /// </summary>
        protected internal virtual bool OnSymbolNameValidating(string value)
        {
            if (TryDisconnect() == false)
                return false;

            ValidatingEventArgs e = new ValidatingEventArgs(value);

            if (this.SymbolNameValidating != null)
            {
                this.SymbolNameValidating(this, e);
            }

            return e.Cancel == false;
        }

        public event EventHandler<ValidatingEventArgs> SymbolNameValidating;

        protected internal virtual void OnBeforeSymbolNameChanged()
        {
            this.RaisePropertyChanging("SymbolName");
        }

        public event EventHandler SymbolNameChanged;

        protected internal virtual void OnSymbolNameChanged()
        {
            if (this.SymbolNameChanged != null)
            {
                this.SymbolNameChanged(this, EventArgs.Empty);
            }

            this.RaisePropertyChanged("SymbolName", true);

            // Because GetFullName returns the symbol name, the full-name notification follows
            // every symbol change, including undo and redo, which also call this method.
            RaiseFullNameChanged();
        }

        #endregion // SymbolName

        #region ValueByteOffset
        /// <summary>
        /// Read-only in the grid by attribute; UpdatePropertyAttributes ties its read-only state to
        /// LockedSettings.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ResourceDescription("MqttAcquisition.ValueByteOffset", typeof(Resource))]
        [ResourceCategory("Category.SymbolMQTT", typeof(Resource))]
        [ResourceDisplayName("MqttAcquisition.ValueByteOffset", typeof(Resource))]
        [Visible(true)]
        [ReadOnly(true)]
        public uint ValueByteOffset
        {
            get { return _valueByteOffset; }
            set
            {
                // Any different offset, including 0, starts the command path; there is no range
                // check here.
                if (_valueByteOffset != value)
                {
                    MeasurementCommand command = new MeasurementCommand(string.Format(CultureInfo.InvariantCulture, "{0}.ValueByteOffset <{1}->{2}>", Title, value, _valueByteOffset), Namespace);
                    if (OnValueByteOffsetValidating(value) == true)
                    {
                        command.PreValue = _valueByteOffset;
                        command.SetValue = value;
                        command.UndoAction = delegate (object preVal)
                        {
                            OnBeforeValueByteOffsetChanged();
                            _valueByteOffset = (uint)preVal;
                            OnValueByteOffsetChanged();
                        };
                        command.RedoAction = delegate (object setVal)
                        {
                            OnBeforeValueByteOffsetChanged();
                            _valueByteOffset = (uint)setVal;
                            OnValueByteOffsetChanged();
                        };

                        {
                            // No null check is needed before the changing notification because
                            // uint cannot be null.
                            OnBeforeValueByteOffsetChanged();
                            _valueByteOffset = value;
                            OnValueByteOffsetChanged();
                        }

                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        /// <summary>
        /// A failed TryDisconnect refuses the change before ValueByteOffsetValidating subscribers
        /// are asked.
        /// </summary>
        protected internal virtual bool OnValueByteOffsetValidating(uint value)
        {
            if (TryDisconnect() == false)
                return false;

            ValidatingEventArgs e = new ValidatingEventArgs(value);

            if (this.ValueByteOffsetValidating != null)
            {
                this.ValueByteOffsetValidating(this, e);
            }

            return e.Cancel == false;
        }

        public event EventHandler<ValidatingEventArgs> ValueByteOffsetValidating;

        protected internal virtual void OnBeforeValueByteOffsetChanged()
        {
            this.RaisePropertyChanging("ValueByteOffset");
        }

        public event EventHandler ValueByteOffsetChanged;

        protected internal virtual void OnValueByteOffsetChanged()
        {
            if (this.ValueByteOffsetChanged != null)
            {
                this.ValueByteOffsetChanged(this, EventArgs.Empty);
            }

            this.RaisePropertyChanged("ValueByteOffset", true);
        }

        #endregion // ValueByteOffset

        #region CmdTopic
        /// <summary>
        /// Uses plain string attributes instead of resource lookups, so its category, description
        /// and display name are not localized like the resource-based settings.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Category("Symbol Mqtt"), Description("The topic for ASP commands"), DisplayName("Command Topic")]
        [Visible(false)]
        [ReadOnly(true)]
        public string CmdTopic
        {
            get { return _cmdTopic; }
            set
            {
                // Null or empty becomes "None", matching the field's initial value.
                if (string.IsNullOrEmpty(value))
                    value = "None";

                if (_cmdTopic != value)
                {
                    MeasurementCommand command = new MeasurementCommand(string.Format(CultureInfo.InvariantCulture, "{0}.CmdTopic <{1}->{2}>", Title, value, _cmdTopic), Namespace);
                    if (OnCmdTopicValidating(value) == true)
                    {
                        command.PreValue = _cmdTopic;
                        command.SetValue = value;
                        command.UndoAction = delegate (object preVal)
                        {
                            OnBeforeCmdTopicChanged();
                            _cmdTopic = (string)preVal;
                            OnCmdTopicChanged();
                        };
                        command.RedoAction = delegate (object setVal)
                        {
                            OnBeforeCmdTopicChanged();
                            _cmdTopic = (string)setVal;
                            OnCmdTopicChanged();
                        };

                        if (_cmdTopic != null)
                            OnBeforeCmdTopicChanged();

                        _cmdTopic = value;

                        OnCmdTopicChanged();

                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        /// <summary>
        /// A failed TryDisconnect refuses the change before CmdTopicValidating subscribers are
        /// asked.
        /// </summary>
        protected internal virtual bool OnCmdTopicValidating(string value)
        {
            if (TryDisconnect() == false)
                return false;

            ValidatingEventArgs e = new ValidatingEventArgs(value);

            if (this.CmdTopicValidating != null)
            {
                this.CmdTopicValidating(this, e);
            }

            return e.Cancel == false;
        }

        public event EventHandler<ValidatingEventArgs> CmdTopicValidating;

        protected internal virtual void OnBeforeCmdTopicChanged()
        {
            this.RaisePropertyChanging("CmdTopic");
        }

        public event EventHandler CmdTopicChanged;

        protected internal virtual void OnCmdTopicChanged()
        {
            if (this.CmdTopicChanged != null)
            {
                this.CmdTopicChanged(this, EventArgs.Empty);
            }

            this.RaisePropertyChanged("CmdTopic", true);

        }

        #endregion

        #region StreamTopic
        /// <summary>
        /// Hidden and read-only in the grid; passed to ChannelDescription.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Category("Symbol Mqtt"), Description("The topic name of the data stream"), DisplayName("Stream Topic")]
        [Visible(false)]
        [ReadOnly(true)]
        public string StreamTopic
        {
            get { return _streamTopic; }
            set
            {
                // No placeholder substitution here: null or empty input is stored as given, so
                // _streamTopic can be null.
                if (_streamTopic != value)
                {
                    MeasurementCommand command = new MeasurementCommand(string.Format(CultureInfo.InvariantCulture, "{0}.StreamTopic <{1}->{2}>", Title, value, _streamTopic), Namespace);
                    if (OnStreamTopicValidating(value) == true)
                    {
                        command.PreValue = _streamTopic;
                        command.SetValue = value;
                        command.UndoAction = delegate (object preVal)
                        {
                            OnBeforeStreamTopicChanged();
                            _streamTopic = (string)preVal;
                            OnStreamTopicChanged();
                        };
                        command.RedoAction = delegate (object setVal)
                        {
                            OnBeforeStreamTopicChanged();
                            _streamTopic = (string)setVal;
                            OnStreamTopicChanged();
                        };

                        // Because null can be stored, this check matters here: a null old value
                        // skips the changing notification.
                        if (_streamTopic != null)
                            OnBeforeStreamTopicChanged();

                        _streamTopic = value;

                        OnStreamTopicChanged();

                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        /// <summary>
        /// No disconnect attempt is made before asking subscribers, so only StreamTopicValidating
        /// handlers can refuse the value.
        /// </summary>
        protected internal virtual bool OnStreamTopicValidating(string value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);

            e.Cancel = false;
            if (this.StreamTopicValidating != null)
                this.StreamTopicValidating(this, e);

            // do not accept unwanted values
            return e.Cancel == false;
        }

        public event EventHandler<ValidatingEventArgs> StreamTopicValidating;

        protected internal virtual void OnBeforeStreamTopicChanged()
        {
            this.RaisePropertyChanging("StreamTopic");
        }

        public event EventHandler StreamTopicChanged;

        /// <summary>
        /// StreamTopicChanged subscribers run before the generic property-changed notification.
        /// </summary>
        protected internal virtual void OnStreamTopicChanged()
        {
            if (this.StreamTopicChanged != null)
                this.StreamTopicChanged(this, EventArgs.Empty);

            this.RaisePropertyChanged("StreamTopic", true);
        }

        #endregion

        #region StreamAlias
        /// <summary>
        /// Hidden but, unlike its neighbours, has no ReadOnly attribute and no placeholder
        /// substitution.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Category("Symbol Mqtt")]
        [Visible(false)]
        public string StreamAlias
        {
            get { return _streamAlias; }
            set
            {
                if (_streamAlias != value)
                {
                    MeasurementCommand command = new MeasurementCommand(string.Format(CultureInfo.InvariantCulture, "{0}.StreamAlias <{1}->{2}>", Title, value, _streamAlias), Namespace);
                    if (OnStreamAliasValidating(value) == true)
                    {
                        command.PreValue = _streamAlias;
                        command.SetValue = value;
                        command.UndoAction = delegate (object preVal)
                        {
                            OnBeforeStreamAliasChanged();
                            _streamAlias = (string)preVal;
                            OnStreamAliasChanged();
                        };
                        command.RedoAction = delegate (object setVal)
                        {
                            OnBeforeStreamAliasChanged();
                            _streamAlias = (string)setVal;
                            OnStreamAliasChanged();
                        };

                        // The changing notification is skipped when the old alias is null, which
                        // this setter allows.
                        if (_streamAlias != null)
                            OnBeforeStreamAliasChanged();

                        _streamAlias = value;

                        OnStreamAliasChanged();

                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        /// <summary>
        /// As for the stream topic, only StreamAliasValidating subscribers decide; no disconnect is
        /// attempted.
        /// </summary>
        protected internal virtual bool OnStreamAliasValidating(string value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);

            e.Cancel = false;
            if (this.StreamAliasValidating != null)
                this.StreamAliasValidating(this, e);

            // do not accept unwanted values
            return e.Cancel == false;
        }

        public event EventHandler<ValidatingEventArgs> StreamAliasValidating;

        protected internal virtual void OnBeforeStreamAliasChanged()
        {
            this.RaisePropertyChanging("StreamAlias");
        }

        public event EventHandler StreamAliasChanged;

        protected internal virtual void OnStreamAliasChanged()
        {
            if (this.StreamAliasChanged != null)
                this.StreamAliasChanged(this, EventArgs.Empty);

            this.RaisePropertyChanged("StreamAlias", true);
        }

        #endregion

        #region CycleTime
        /// <summary>
        /// Unsigned cycle time passed to ChannelDescription and compared in
        /// HasSameTargetExceptRecords.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Category("Symbol Mqtt"), Description("The cycletime of the publishing stream"), DisplayName("Stream Cycletime")]
        [Visible(false)]
        [ReadOnly(true)]
        public ulong CycleTime
        {
            get { return _cycleTime; }
            set
            {
                // Any different value, including 0, is accepted into the command path; there is no
                // range check here.
                if (_cycleTime != value)
                {
                    MeasurementCommand command = new MeasurementCommand(string.Format(CultureInfo.InvariantCulture, "{0}.CycleTime <{1}->{2}>", Title, value, _cycleTime), Namespace);
                    if (OnCycleTimeValidating(value) == true)
                    {
                        command.PreValue = _cycleTime;
                        command.SetValue = value;
                        command.UndoAction = delegate (object preVal)
                        {
                            OnBeforeCycleTimeChanged();
                            _cycleTime = (ulong)preVal;
                            OnCycleTimeChanged();
                        };
                        command.RedoAction = delegate (object setVal)
                        {
                            OnBeforeCycleTimeChanged();
                            _cycleTime = (ulong)setVal;
                            OnCycleTimeChanged();
                        };

                        {
                            // ulong cannot be null, so the changing notification has no null
                            // check.
                            OnBeforeCycleTimeChanged();
                            _cycleTime = value;
                            OnCycleTimeChanged();
                        }

                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        /// <summary>
        /// Only CycleTimeValidating subscribers can refuse the value; no disconnect is attempted.
        /// </summary>
        protected internal virtual bool OnCycleTimeValidating(ulong value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);

            e.Cancel = false;
            if (this.CycleTimeValidating != null)
                this.CycleTimeValidating(this, e);

            // do not accept unwanted values
            return e.Cancel == false;
        }

        public event EventHandler<ValidatingEventArgs> CycleTimeValidating;

        protected internal virtual void OnBeforeCycleTimeChanged()
        {
            this.RaisePropertyChanging("CycleTime");
        }

        public event EventHandler CycleTimeChanged;

        /// <summary>
        /// CycleTimeChanged subscribers run before the generic property-changed notification.
        /// </summary>
        protected internal virtual void OnCycleTimeChanged()
        {
            if (this.CycleTimeChanged != null)
                this.CycleTimeChanged(this, EventArgs.Empty);

            this.RaisePropertyChanged("CycleTime", true);
        }

        #endregion

        #region Command Setter

        /// <summary>
        /// Copy content of the given acquisition object
        /// </summary>
        protected override void _SetCopy(MeasurementMemberBase org)
        {
            // Base state is copied first. Each MQTT setting then goes through its public setter,
            // so every differing value runs validation (with TryDisconnect for most settings),
            // raises notifications and appends an undo command.
            base._SetCopy(org);

            // For a source that is not an MqttAcquisition only the base part is copied.
            if (org is MqttAcquisition)
            {
                MqttAcquisition acquisition = org as MqttAcquisition;

                // Copied values pass through the setters' placeholder rules; a null stream topic
                // or alias is copied as null.
                this.Host = acquisition.Host;
                this.Layout = acquisition.Layout;
                this.Topic = acquisition.Topic;
                // Takes the result of Clone instead of the source's object itself, so this
                // acquisition does not keep the source's ConnectionSettings instance.
                this.ConnectionSettings = acquisition.ConnectionSettings.Clone();

                this.SymbolName = acquisition.SymbolName;
                this.ValueByteOffset = acquisition.ValueByteOffset;

                this.CmdTopic = acquisition.CmdTopic;
                this.StreamTopic = acquisition.StreamTopic;
                this.StreamAlias = acquisition.StreamAlias;
                this.CycleTime = acquisition.CycleTime;
            }
        }

        #endregion // Command Setter

        #endregion // Properties

        #region Methods
        /// <summary>
        /// Return TRUE if all configuration settings managed in the acquisition class are identical to the provided config object
        /// (except the records)
        /// </summary>
        public override bool HasSameTargetExceptRecords(HistoricalAcquisition acquisition)
        {
            // Any exception raised during the comparison yields false instead of propagating to
            // the caller.
            try
            {
                MqttAcquisition mqttAcquisition = acquisition as MqttAcquisition;

                if (mqttAcquisition != null)
                {
                    // The comparison covers the base settings plus offset, symbol, host, layout,
                    // topic, connection settings, command topic and cycle time; stream topic and
                    // alias do not take part. && stops at the first difference, with the base
                    // check first.
                    return base.HasSameTargetExceptRecords(acquisition) &&
                        this.ValueByteOffset == mqttAcquisition.ValueByteOffset &&
                        this.SymbolName == mqttAcquisition.SymbolName &&
                        this.Host == mqttAcquisition.Host &&
                        this.Layout == mqttAcquisition.Layout &&
                        this.Topic == mqttAcquisition.Topic &&
                        this.ConnectionSettings.IsEqualTo(mqttAcquisition.ConnectionSettings) &&
                        this.CmdTopic == mqttAcquisition.CmdTopic &&
                        this.CycleTime == mqttAcquisition.CycleTime;
                }
                // A null or non-MQTT acquisition never matches.
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Return TRUE if all configuration settings managed in the acquisition class are identical to the provided config object
        /// </summary>
        public override bool HasSameTarget(Scope.API.Model.Acquisition Acquisition)
        {
            try
            {
                // Adds the records comparison on top of HasSameTargetExceptRecords; a null or
                // non-MQTT argument returns false before either check runs.
                MqttAcquisition acquisition = Acquisition as MqttAcquisition;

                return acquisition != null && this.HasSameTargetExceptRecords(acquisition) && this.Records == acquisition.Records;
            }
            catch (Exception)
            {
                // As in HasSameTargetExceptRecords, an exception during comparison is reported as
                // no match.
                return false;
            }
        }


        /// <summary>
        /// Return TRUE if the acquisition channels shall be grouped
        /// </summary>
        /// <param name="Acquisition"></param>
        /// <returns></returns>
        public override bool HasSameTargetGroup(HistoricalAcquisition Acquisition)
        {
            // Grouping needs only equal topic and host, a looser test than HasSameTarget. Two
            // channels with the same topic and host but different symbols or offsets share a
            // group. string.Equals is ordinal and case sensitive, so "Line" and "line" form
            // separate groups.
            MqttAcquisition acquisition = Acquisition as MqttAcquisition;

            return (acquisition != null &&
                (this.Topic.Equals(acquisition.Topic) && this.Host.Equals(acquisition.Host)));
        }

        /// <summary>
        /// Some warning occur when copy constructor is defined however GetHashCode is not, add it to prevent warnings
        /// </summary>
        public override int GetHashCode()
        {
            // The constant result does not depend on any setting, so it stays the same when
            // properties are edited while the object sits in a hash-based collection.
            return 0;
        }

        /// <summary>
        /// Update property attributes (i.e. activate/deactivate some properties)
        /// </summary>
        public override void UpdatePropertyAttributes()
        {
            // Base attributes are applied first so the MQTT-specific calls below adjust them.
            base.UpdatePropertyAttributes();

            //
            // Overwrite library visibility settings
            // 
            SetReadOnly(LockedSettings, "ValueByteOffset", "TimeRangeId", "Records");
            // Records is browsable only for historical acquisitions.
            SetBrowsable(IsHistorical, "Records");
            // Task sample time settings are always read-only for this acquisition type.
            SetReadOnly(true, "UseTaskSampleTime", "SampleTime");
            // This later call for Records adds the connection state to the LockedSettings
            // condition: records become read-only as well while InteractionHelper does not
            // consider this acquisition disconnectable.
            SetReadOnly(LockedSettings || !InteractionHelper.IsDisconnectableState(this), "Records");
            SetReadOnly(LockedSettings, "ValueByteOffset");
        }

        /// <summary>
        /// Return the full name as string
        /// </summary>
        public override string GetFullName()
        {
            // The full name is the bare symbol name with no host or topic, so two channels on
            // different hosts with the same symbol share a full name; SymbolName changes raise the
            // full-name notification to keep views in step.
            return _symbolName;
        }
        #endregion
    }
}
