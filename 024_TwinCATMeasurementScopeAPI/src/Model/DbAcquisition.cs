using TwinCAT.Measurement.Scope.API.Converter;
using System;
using System.ComponentModel;
using System.Linq;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.Scope.API.Properties;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.Communications.TargetDefinitions;
using TwinCAT.Measurement.ProjectBase;

namespace TwinCAT.Measurement.Scope.API.Model
{
    /// <summary>
    /// Describes the database acquisition in a measurement member.
    /// </summary>
    public class DbAcquisition : HistoricalAcquisition
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public DbAcquisition() : base()
        {
            // The source is fixed to the database server here because the Description getter
            // throws for any other source.
            DataAccess.Source = DataAccessMode.SourceType.DataBaseServer;
            DataAccess.Format = DataAccessMode.FormatType.DBServerBinary;
            Records = new RecordsContainer();

            // The default name is set before the user settings are copied, so a copy that carries
            // a name can replace it.
            this.Name = Resource.DbAcquisition_DbAcquisition_Database_Acquisition;

            if (ScopeProjectBase.UseUserSettings)
            {
                // The copy runs through the public setters, so each copied value is validated,
                // raises change events and records an undo command, and a value that fails
                // validation is dropped.
                _SetCopy(ScopeUserSettings.Instance.DbAcquisition);
            }

            // These are set after the user settings copy, so this channel is never file based,
            // whatever the stored settings hold.
            this.IsFileBased = false;
            this.FilePath = string.Empty;
        }

        /// <summary>
        /// Constructor for copying.
        /// </summary>
        /// <param name="dbacq">Original DbAcquisition to copy.</param>
        public DbAcquisition(DbAcquisition dbacq) : base(dbacq)
        {

        }
 
        /// <summary>
        /// Converts the measurement object in to a target communication object for datadefinition.
        /// </summary>
        [Browsable(false)]
        public override ChannelDescription Description
        {
            get
            {
                // Only BitArray8 recomputes the size. Every other type keeps whatever
                // _variableSize already holds.
                if (DataType == Scope2DataType.BIT_ARRAY_8)
                {
                    // 1 bool = 1 bit -> 8bit = 1 byte
                    _variableSize = Oversample / 8;
                    // This is ceiling division to whole bytes. For example, Oversample 10 gives 10
                    // / 8 = 1, and the remainder 2 adds one byte, so the size is 2. Oversample 16
                    // gives exactly 2 with no extra byte.
                    if ((Oversample % 8) > 0)
                    {
                        _variableSize++;
                    }
                }

                ChannelDescription desc = null;

                // Only the database server source can build a description, and the trailing 0 is
                // passed as is.
                if (DataAccess.Source == DataAccessMode.SourceType.DataBaseServer)
                {
                    desc = new ChannelDescription(DataType, VariableSize, FileHandle, DataAccess, ID, ServerId, Select, Column, Table, TimeColumn, Records, SampleTime, ForceOversampling, Oversample, TimeOffset, ArrayLength, 0);
                }
                else
                {
                    // Any other source ends the getter with an exception, so callers get no
                    // description at all.
                    throw new Exception(string.Format(Resource.DbAcquisition_Description_DataAccessmode___0___not_supported_, DataAccess));
                }
                // Save option and compression are not constructor arguments, so they are set on
                // the finished description. The save option has to be set before the external
                // path.
                desc.SaveOption = SaveOption;
                desc.CompressionMode = CompressionMode;
                // get external file path and set it even if not in record save mode, set save option before that
                SavedExternalInformation sei = this.SubMember.OfType<SavedExternalInformation>().FirstOrDefault();
                // Without a SavedExternalInformation sub member, ExternalFilePath keeps whatever
                // the description constructor gave it.
                if (sei != null)
                {
                    desc.ExternalFilePath = sei.ExternalFilePath;
                }
                return desc;
            }
        }

        #region Properties
        /// <summary>
        /// Gets/sets the time range id of the acquisition.
        /// </summary>
        [ResourceCategory(typeof(Resource), "Category.SymbolMQTT")]
        [ReadOnly(true)]
        [Visible(false)]
        [RefreshProperties(RefreshProperties.All)]
        public override ulong TimeRangeId
        {
            get
            {
                return base.TimeRangeId;
            }
            set
            {
                base.TimeRangeId = value;
            }
        }

        /// <summary>
        /// Gets/sets the connection, selection for record selection, container.
        /// </summary>
        [ResourceDescriptionAttribute(typeof(Resource), "DbAcquisition.Records")]
        [ResourceCategory(typeof(Resource), "Category.SymbolDataBaseServer")]
        [ResourceDisplayNameAttribute(typeof(Resource), "DbAcquisition.Records")]
        [TypeConverter(typeof(DbRecordTypeConverter))]
        [ReadOnly(false)]
        [Visible(true)]
        public override RecordsContainer Records
        {
            get
            {
                return base.Records;
            }
            set
            {
                base.Records = value;
            }
        }

        /// <summary>
        /// Helper to notify container that records changed.
        /// </summary>
        protected internal override void OnRecordsChanged()
        {
            // The access times are updated before listeners are told, so they already see the new
            // IsHistorical, TimeColumn and TimeContext.
            UpdateDataAccessTimes();
            OnRecordsChanged(true);
        }
        #endregion

        #region Select
        /// <summary>
        /// Backing field for the Select property.
        /// </summary>
        private string _Select;

        /// <summary>
        /// Gets/sets the Select.
        /// </summary>
        [ResourceDescriptionAttribute(typeof(Resource), "DbAcquisition.Select")]
        [ResourceCategory(typeof(Resource), "Category.SymbolDataBaseServer")]
        [ResourceDisplayNameAttribute(typeof(Resource), "DbAcquisition.Select")]
        [ReadOnly(false)]
        [Visible(true)]
        [RefreshProperties(RefreshProperties.All)]
        public string Select
        {
            get
            {
                return _Select;
            }
            set
            {
                // Assigning the current value does nothing: no validation, no events and no undo
                // entry.
                if (_Select != value)
                {
                    // The text shows the new value first and the previous value second.
                    var command = new MeasurementCommand(string.Format("{0}.Select <{1}->{2}>", Title, value, _Select), Namespace);
                    // If validation refuses, for example because the channel cannot be
                    // disconnected, the field stays as it was and no command is appended.
                    if (OnSelectValidating(value))
                    {
                        command.PreValue = _Select;
                        command.SetValue = value;
                        // Undo and redo always raise the changing event, even when the value they
                        // restore is null.
                        command.UndoAction = delegate(object preVal)
                        {
                            OnBeforeSelectChanged();
                            this._Select = (string)preVal;
                            OnSelectChanged();
                        };
                        command.RedoAction = delegate(object setVal)
                        {
                            OnBeforeSelectChanged();
                            this._Select = (string)setVal;
                            OnSelectChanged();
                        };
                        // The first assignment from null raises no changing event, only the
                        // changed event.
                        if (this._Select != null) { OnBeforeSelectChanged(); }
                        _Select = value;
                        OnSelectChanged();
                        // The command is appended after the value is applied, so the undo stack
                        // only holds changes that really took place.
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        /// <summary>
        /// Event handler for query of validation of changed property values.
        /// </summary>
        public event EventHandler<ValidatingEventArgs> SelectValidating;

        /// <summary>
        /// Helper to notify property SelectValidating event changes.
        /// </summary>
        protected internal virtual bool OnSelectValidating(string value)
        {
            // The channel must be disconnectable first. If it is not, the validating handlers are
            // never called.
            if (!TryDisconnect())
            {
                return false;
            }
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            EventHandler<ValidatingEventArgs> handler = SelectValidating;
            if (handler != null) { handler(this, e); }
            // One handler setting Cancel is enough to reject the value.
            return !e.Cancel;
        }

        /// <summary>
        /// Event handler for changing event.
        /// </summary>
        public event EventHandler SelectChanged;

        /// <summary>
        /// Helper to notify property SelectChanging event changes.
        /// </summary>
        protected internal virtual void OnBeforeSelectChanged()
        {
            base.RaisePropertyChanging("Select");
        }

        /// <summary>
        /// Helper to notify property SelectChanged event changes.
        /// </summary>
        protected internal virtual void OnSelectChanged()
        {
            EventHandler handler = SelectChanged;
            if (handler != null) { handler(this, EventArgs.Empty); }
            // The true argument is passed the same way for every property in this class.
            base.RaisePropertyChanged("Select", true );
        }
        #endregion

        #region Column
        /// <summary>
        /// Backing field for the Column property.
        /// </summary>
        private string _Column;

        /// <summary>
        /// Gets/sets the Column.
        /// </summary>
        [ResourceDescriptionAttribute(typeof(Resource), "DbAcquisition.Column")]
        [ResourceCategory(typeof(Resource), "Category.SymbolDataBaseServer")]
        [ResourceDisplayNameAttribute(typeof(Resource), "DbAcquisition.Column")]
        [ReadOnly(true)]
        [Visible(true)]
        [RefreshProperties(RefreshProperties.All)]
        public string Column
        {
            get
            {
                return _Column;
            }
            set
            {
                if (_Column != value)
                {
                    var command = new MeasurementCommand(string.Format("{0}.Column <{1}->{2}>", Title, value, _Column), Namespace);
                    if (OnColumnValidating(value))
                    {
                        command.PreValue = _Column;
                        command.SetValue = value;
                        command.UndoAction = delegate(object preVal)
                        {
                            OnBeforeColumnChanged();
                            this._Column = (string)preVal;
                            OnColumnChanged();
                        };
                        command.RedoAction = delegate(object setVal)
                        {
                            OnBeforeColumnChanged();
                            this._Column = (string)setVal;
                            OnColumnChanged();
                        };
                        // The changing event is skipped when the old value is null, as for Select.
                        if (this._Column != null) { OnBeforeColumnChanged(); }
                        _Column = value;
                        OnColumnChanged();
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        /// <summary>
        /// Event handler for query of validation of changed property values.
        /// </summary>
        public event EventHandler<ValidatingEventArgs> ColumnValidating;

        /// <summary>
        /// Helper to notify property ColumnValidating event changes.
        /// </summary>
        protected internal virtual bool OnColumnValidating(string value)
        {
            if (!TryDisconnect())
            {
                return false;
            }
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            EventHandler<ValidatingEventArgs> handler = ColumnValidating;
            if (handler != null) { handler(this, e); }
            return !e.Cancel;
        }

        /// <summary>
        /// Event handler for changing event.
        /// </summary>
        public event EventHandler ColumnChanged;

        /// <summary>
        /// Helper to notify property ColumnChanging event changes.
        /// </summary>
        protected internal virtual void OnBeforeColumnChanged()
        {
            base.RaisePropertyChanging("Column");
        }

        /// <summary>
        /// Helper to notify property ColumnChanged event changes.
        /// </summary>
        protected internal virtual void OnColumnChanged()
        {
            EventHandler handler = ColumnChanged;
            if (handler != null) { handler(this, EventArgs.Empty); }
            base.RaisePropertyChanged("Column", true );
            // Column also serves as the full name (see GetFullName), so listeners of the full name
            // are notified as well.
            this.RaiseFullNameChanged();
        }
        #endregion

        #region ID
        /// <summary>
        /// Backing field for the ID property.
        /// </summary>
        private uint _ID;

        /// <summary>
        /// Gets/sets the ID.
        /// </summary>
        [ResourceDescriptionAttribute(typeof(Resource), "DbAcquisition.Id")]
        [ResourceCategory(typeof(Resource), "Category.SymbolDataBaseServer")]
        [ResourceDisplayNameAttribute(typeof(Resource), "DbAcquisition.Id")]
        [ReadOnly(true)]
        [Visible(true)]
        [RefreshProperties(RefreshProperties.All)]
        public uint ID
        {
            get
            {
                return _ID;
            }
            set
            {
                // Comparing value types means a repeated assignment of the same number records
                // nothing.
                if (_ID != value)
                {
                    var command = new MeasurementCommand(string.Format("{0}.ID <{1}->{2}>", Title, value, _ID), Namespace);
                    if (OnIDValidating(value))
                    {
                        command.PreValue = _ID;
                        command.SetValue = value;
                        command.UndoAction = delegate(object preVal)
                        {
                            OnBeforeIDChanged();
                            this._ID = (uint)preVal;
                            OnIDChanged();
                        };
                        command.RedoAction = delegate(object setVal)
                        {
                            OnBeforeIDChanged();
                            this._ID = (uint)setVal;
                            OnIDChanged();
                        };
                        // ID is a uint and can never be null, so the changing event is always
                        // raised here, unlike for the string properties.
                        OnBeforeIDChanged();
                        _ID = value;
                        OnIDChanged();
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        /// <summary>
        /// Event handler for query of validation of changed property values.
        /// </summary>
        public event EventHandler<ValidatingEventArgs> IDValidating;

        /// <summary>
        /// Helper to notify property IDValidating event changes.
        /// </summary>
        protected internal virtual bool OnIDValidating(uint value)
        {
            if (!TryDisconnect())
            {
                return false;
            }
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            EventHandler<ValidatingEventArgs> handler = IDValidating;
            if (handler != null) { handler(this, e); }
            return !e.Cancel;
        }

        /// <summary>
        /// Event handler for changing event.
        /// </summary>
        public event EventHandler IDChanged;

        /// <summary>
        /// Helper to notify property IDChanging event changes.
        /// </summary>
        protected internal virtual void OnBeforeIDChanged()
        {
            base.RaisePropertyChanging("ID");
        }

        /// <summary>
        /// Helper to notify property IDChanged event changes.
        /// </summary>
        protected internal virtual void OnIDChanged()
        {
            EventHandler handler = IDChanged;
            if (handler != null) { handler(this, EventArgs.Empty); }
            base.RaisePropertyChanged("ID", true );
        }
        #endregion

        #region ServerId
        /// <summary>
        /// Backing field for the ServerId property.
        /// </summary>
        private string _ServerId;

        /// <summary>
        /// Gets/sets the ServerId.
        /// </summary>
        [ResourceDescriptionAttribute(typeof(Resource), "DbAcquisition.ServerId")]
        [ResourceCategory(typeof(Resource), "Category.SymbolDataBaseServer")]
        [ResourceDisplayNameAttribute(typeof(Resource), "DbAcquisition.ServerId")]
        [ReadOnly(true)]
        [Visible(true)]
        [RefreshProperties(RefreshProperties.All)]
        public string ServerId
        {
            get
            {
                return _ServerId;
            }
            set
            {
                if (_ServerId != value)
                {
                    var command = new MeasurementCommand(string.Format("{0}.ServerId <{1}->{2}>", Title, value, _ServerId), Namespace);
                    if (OnServerIdValidating(value))
                    {
                        command.PreValue = _ServerId;
                        command.SetValue = value;
                        command.UndoAction = delegate(object preVal)
                        {
                            OnBeforeServerIdChanged();
                            this._ServerId = (string)preVal;
                            OnServerIdChanged();
                        };
                        command.RedoAction = delegate(object setVal)
                        {
                            OnBeforeServerIdChanged();
                            this._ServerId = (string)setVal;
                            OnServerIdChanged();
                        };
                        // The changing event is skipped when the old value is null, as for Select.
                        if (this._ServerId != null) { OnBeforeServerIdChanged(); }
                        _ServerId = value;
                        OnServerIdChanged();
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        /// <summary>
        /// Event handler for query of validation of changed property values.
        /// </summary>
        public event EventHandler<ValidatingEventArgs> ServerIdValidating;

        /// <summary>
        /// Helper to notify property ServerIdValidating event changes.
        /// </summary>
        protected internal virtual bool OnServerIdValidating(string value)
        {
            if (!TryDisconnect())
            {
                return false;
            }
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            EventHandler<ValidatingEventArgs> handler = ServerIdValidating;
            if (handler != null) { handler(this, e); }
            return !e.Cancel;
        }

        /// <summary>
        /// Event handler for changing event.
        /// </summary>
        public event EventHandler ServerIdChanged;

        /// <summary>
        /// Helper to notify property ServerIdChanging event changes.
        /// </summary>
        protected internal virtual void OnBeforeServerIdChanged()
        {
            base.RaisePropertyChanging("ServerId");
        }

        /// <summary>
        /// Helper to notify property ServerIdChanged event changes.
        /// </summary>
        protected internal virtual void OnServerIdChanged()
        {
            EventHandler handler = ServerIdChanged;
            if (handler != null) { handler(this, EventArgs.Empty); }
            base.RaisePropertyChanged("ServerId", true );
        }
        #endregion

        #region Table
        /// <summary>
        /// Backing field for the Table property.
        /// </summary>
        private string _Table;

        /// <summary>
        /// Gets/sets the Table.
        /// </summary>
        [ResourceDescriptionAttribute(typeof(Resource), "DbAcquisition.Table")]
        [ResourceCategory(typeof(Resource), "Category.SymbolDataBaseServer")]
        [ResourceDisplayNameAttribute(typeof(Resource), "DbAcquisition.Table")]
        [ReadOnly(true)]
        [Visible(true)]
        [RefreshProperties(RefreshProperties.All)]
        public string Table
        {
            get
            {
                return _Table;
            }
            set
            {
                if (_Table != value)
                {
                    var command = new MeasurementCommand(string.Format("{0}.Table <{1}->{2}>", Title, value, _Table), Namespace);
                    if (OnTableValidating(value))
                    {
                        command.PreValue = _Table;
                        command.SetValue = value;
                        command.UndoAction = delegate(object preVal)
                        {
                            OnBeforeTableChanged();
                            this._Table = (string)preVal;
                            OnTableChanged();
                        };
                        command.RedoAction = delegate(object setVal)
                        {
                            OnBeforeTableChanged();
                            this._Table = (string)setVal;
                            OnTableChanged();
                        };
                        // The changing event is skipped when the old value is null, as for Select.
                        if (this._Table != null) { OnBeforeTableChanged(); }
                        _Table = value;
                        OnTableChanged();
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        /// <summary>
        /// Event handler for query of validation of changed property values.
        /// </summary>
        public event EventHandler<ValidatingEventArgs> TableValidating;

        /// <summary>
        /// Helper to notify property TableValidating event changes.
        /// </summary>
        protected internal virtual bool OnTableValidating(string value)
        {
            if (!TryDisconnect())
            {
                return false;
            }
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            EventHandler<ValidatingEventArgs> handler = TableValidating;
            if (handler != null) { handler(this, e); }
            return !e.Cancel;
        }

        /// <summary>
        /// Event handler for changing event.
        /// </summary>
        public event EventHandler TableChanged;

        /// <summary>
        /// Helper to notify property TableChanging event changes.
        /// </summary>
        protected internal virtual void OnBeforeTableChanged()
        {
            base.RaisePropertyChanging("Table");
        }

        /// <summary>
        /// Helper to notify property TableChanged event changes.
        /// </summary>
        protected internal virtual void OnTableChanged()
        {
            EventHandler handler = TableChanged;
            if (handler != null) { handler(this, EventArgs.Empty); }
            base.RaisePropertyChanged("Table", true );
        }
        #endregion

        #region TimeColumn
        /// <summary>
        /// Backing field for the TimeColumn property.
        /// </summary>
        private string _TimeColumn;

        /// <summary>
        /// Gets/sets the TimeColumn.
        /// </summary>
        [ResourceDescriptionAttribute(typeof(Resource), "DbAcquisition.TimeColumn")]
        [ResourceCategory(typeof(Resource), "Category.SymbolDataBaseServer")]
        [ResourceDisplayNameAttribute(typeof(Resource), "DbAcquisition.TimeColumn")]
        [ReadOnly(true)]
        [Visible(true)]
        [RefreshProperties(RefreshProperties.All)]
        public string TimeColumn
        {
            get
            {
                return _TimeColumn;
            }
            set
            {
                if (_TimeColumn != value)
                {
                    var command = new MeasurementCommand(string.Format("{0}.TimeColumn <{1}->{2}>", Title, value, _TimeColumn), Namespace);
                    if (OnTimeColumnValidating(value))
                    {
                        command.PreValue = _TimeColumn;
                        command.SetValue = value;
                        command.UndoAction = delegate(object preVal)
                        {
                            OnBeforeTimeColumnChanged();
                            this._TimeColumn = (string)preVal;
                            OnTimeColumnChanged();
                        };
                        command.RedoAction = delegate(object setVal)
                        {
                            OnBeforeTimeColumnChanged();
                            this._TimeColumn = (string)setVal;
                            OnTimeColumnChanged();
                        };
                        // The changing event is skipped when the old value is null, as for Select.
                        if (this._TimeColumn != null) { OnBeforeTimeColumnChanged(); }
                        _TimeColumn = value;
                        OnTimeColumnChanged();
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        /// <summary>
        /// Event handler for query of validation of changed property values.
        /// </summary>
        public event EventHandler<ValidatingEventArgs> TimeColumnValidating;

        /// <summary>
        /// Helper to notify property TimeColumnValidating event changes.
        /// </summary>
        protected internal virtual bool OnTimeColumnValidating(string value)
        {
            if (!TryDisconnect())
            {
                return false;
            }
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            EventHandler<ValidatingEventArgs> handler = TimeColumnValidating;
            if (handler != null) { handler(this, e); }
            return !e.Cancel;
        }

        /// <summary>
        /// Event handler for changing event.
        /// </summary>
        public event EventHandler TimeColumnChanged;

        /// <summary>
        /// Helper to notify property TimeColumnChanging event changes.
        /// </summary>
        protected internal virtual void OnBeforeTimeColumnChanged()
        {
            base.RaisePropertyChanging("TimeColumn");
        }

        /// <summary>
        /// Helper to notify property TimeColumnChanged event changes.
        /// </summary>
        protected internal virtual void OnTimeColumnChanged()
        {
            EventHandler handler = TimeColumnChanged;
            if (handler != null) { handler(this, EventArgs.Empty); }
            base.RaisePropertyChanged("TimeColumn", true );
        }
        #endregion

        #region Methods
        /// <summary>
        /// Copies the whole member.
        /// <param name="org">Original member to copy.</param>
        /// </summary>
        protected override void _SetCopy(MeasurementMemberBase org)
        {
            // Copy base
            base._SetCopy(org);
            // A source of another acquisition type copies only the base part.
            if (org is DbAcquisition)
            {
                DbAcquisition dbmember = org as DbAcquisition;

                // Each field goes through its public setter, so every one makes its own undo
                // command and can be refused by validation on its own. The copy is therefore not
                // all-or-nothing.
                this.Select = dbmember.Select;
                this.Column = dbmember.Column;
                this.ID = dbmember.ID;
                this.Table = dbmember.Table;
                this.TimeColumn = dbmember.TimeColumn;
                this.ServerId = dbmember.ServerId;
            }
        }

        /// <summary>
        /// Checks if this and the given acquisition have the same target (DataAccess, Type, VariableSize).
        /// </summary>
        /// <param name="Acquisition">Acquisition to compare.</param>
        /// <returns>True if they have the same target (ignores SyncId) otherwise false.</returns>
        public override bool HasSameTargetExceptRecords(HistoricalAcquisition Acquisition)
        {
            try
            {
                DbAcquisition acq = Acquisition as DbAcquisition;

                // A null or non-database acquisition gives false before any base comparison. After
                // that, all six database fields must match exactly, and the strings are compared
                // ordinally.
                return (
                     (acq != null)
                      && base.HasSameTargetExceptRecords(Acquisition)
                      && (this.Select == acq.Select)
                      && (this.Column == acq.Column)
                      && (this.ID == acq.ID)
                      && (this.Table == acq.Table)
                      && (this.TimeColumn == acq.TimeColumn)
                      && (this.ServerId == acq.ServerId)
                    );
            }
            catch (Exception)
            {
            }

            // An exception thrown during the comparison also ends up here and gives false.
            return false;
        }

        /// <summary>
        /// Compares base properties DataAccess, DataType and VariableSize.
        /// </summary>
        /// <param name="acquisition">The acquisition to compare.</param>
        /// <returns>True if same otherwise false.</returns>
        public override bool HasSameTarget(Acquisition acquisition)
        {
            try
            {
                DbAcquisition acq = acquisition as DbAcquisition;

                // This adds the records to the comparison above. They are compared with the ==
                // operator of RecordsContainer.
                return (
                     (acq != null)
                      && HasSameTargetExceptRecords(acq)
                      && (this.Records == acq.Records)
                    );
            }
            catch (Exception)
            {
            }

            // An exception thrown during the comparison gives false here as well.
            return false;
        }

        /// <summary>
        /// Compares this with the given <paramref name="Acquisition"/> if they have the same target.
        /// </summary>
        /// <param name="Acquisition">Acquisition to compare.</param>
        /// <returns>True if because same otherwise false.</returns>
        public override bool HasSameTargetGroup(HistoricalAcquisition Acquisition)
        {
            DbAcquisition acq = Acquisition as DbAcquisition;
            if (acq != null)
            {
                // A group is defined only by the same ID and Table. Select, Column, TimeColumn and
                // ServerId play no part.
                if (ID.Equals(acq.ID))
                {
                    return string.Equals(Table, acq.Table);
                }
            }
            return false;
        }

        /// <summary>
        /// Hash code.
        /// </summary>
        /// <returns>An uninitialized zero, since it is not used.</returns>
        public override int GetHashCode()
        {
            // The constant result puts all instances in one hash bucket. It agrees with any
            // Equals, but hash-based collections then scan linearly.
            return 0;
        }

        /// <summary>
        /// Sets property attributes ReadOnly,Browasable according to device state and AcquisitionLock switch.
        /// </summary>
        public override void UpdatePropertyAttributes()
        {
            base.UpdatePropertyAttributes();
            // A locked acquisition may not have its time range or records edited.
            SetReadOnly(this.LockedSettings, "TimeRangeId", "Records");
            // The records are only shown once the channel is historical, which
            // UpdateDataAccessTimes decides from the records.
            SetBrowsable(this.IsHistorical, "Records");
            // Historical data takes its timing from the records, so the sample time fields become
            // read-only.
            SetReadOnly(this.IsHistorical, "UseTaskSampleTime", "SampleTime");
            // Records and Select can only be edited while the channel can be disconnected, which
            // matches the TryDisconnect check in the validators.
            SetReadOnly(!InteractionHelper.IsDisconnectableState(this), "Records", "Select");
        }

        /// <summary>
        /// Returns the full name of the acquisition, which is the column name.
        /// </summary>
        /// <returns>The full name of the acquisition</returns>
        public override string GetFullName()
        {
            // This returns the backing field directly, so it is null until a Column has been
            // assigned.
            return _Column;
        }

        /// <summary>
        /// Same as in HistoricalAcquisition but with Select addition.
        /// </summary>
        public override void UpdateDataAccessTimes()
        {
            // Everything is reset first, so with null or empty records the channel ends up
            // non-historical, TimeColumn is "none" and there is no time context.
            IsHistorical = false;
            // not used.
            TimeColumn = "none";
            DataAccess.TimeContext = DataAccessMode.TimeContextType.Present;

            if (Records != null && Records.Count > 0)
            {
                try
                {
                    // The alias of the first record becomes the time column. An exception here or
                    // below leaves IsHistorical false.
                    TimeColumn = this.Records.First().Record.Alias;

                    // Mark as time related
                    DataAccess.TimeContext = DataAccessMode.TimeContextType.Present;
                    // Database access operates on sample rate (time driven) or record range
                    IsHistorical = true;
                }
                catch (Exception)
                {
                }
            }
        }
        #endregion

    }
}
