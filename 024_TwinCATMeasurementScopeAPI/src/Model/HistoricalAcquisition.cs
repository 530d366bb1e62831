using System;
using System.Linq;
using System.ComponentModel;
using System.Xml;
using TwinCAT.TargetBrowser.Utilities;
using static TwinCAT.Scope2.Communications.DataAccessMode;
using TwinCAT.Scope2.Communications.TargetDefinitions;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Scope2.Communications;
using TwinCAT.Measurement.ControlBaseModels;
using System.Xml.Serialization;

namespace TwinCAT.Measurement.Scope.API.Model
{
    /// <summary>
    /// Base class for acquisitions that can read a selected time range of stored data. The Records
    /// container decides the mode: a non-empty container switches the acquisition to history, while
    /// an empty one leaves it live (see UpdateDataAccessTimes).
    /// </summary>
    public abstract class HistoricalAcquisition : Acquisition
    {
        /// <summary>
        /// Excluded from XML serialization, so after a project is loaded this flag always starts as
        /// false.
        /// </summary>
        private bool _UpdateOtherAcq = false;
        private ulong _timeRangeId;
        /// <summary>
        /// Starts as an empty container rather than null, so Records.Count and Records.Clone() can
        /// be used at once. OnRecordsValidating restores an empty container if the field is ever
        /// found null.
        /// </summary>
        private RecordsContainer _records = new RecordsContainer();

        #region Class constructors
        /// <summary>
        /// Constructor of HistoricalAcquisition.
        /// </summary>
        public HistoricalAcquisition()
        { }

        /// <summary>
        /// Copy constructor of HistoricalAcquisition.
        /// </summary>
        public HistoricalAcquisition(HistoricalAcquisition historicalAcquisition)
            : base(historicalAcquisition)
        {
        }
        #endregion Class constructors

        #region Properties
        /// <summary>
        /// Implementation of a property "UpdateOtherAcq": Used for displaying time context information.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false), Browsable(false)]
        [ResourceDisplayName("UpdateOtherAcq")]
        [ResourceDescription("UpdateOtherAcq")]
        [ResourceCategory("Misc")]
		[XmlIgnore]
		public bool UpdateOtherAcq
        {
            get { return _UpdateOtherAcq; }
            set
            {
                //########################################################
                // The set method of the property is only entered, in case of
                // the value changed.
                //########################################################
                if (_UpdateOtherAcq != value)
                {
                    //########################################################
                    // The UndoRedo capabilities are incorporated into the project.
                    //########################################################
                    MeasurementCommand command = new MeasurementCommand(string.Format("{0}.UpdateOtherAcq <{1}->{2}>", Title, value, _UpdateOtherAcq), Namespace);
                    //########################################################
                    // The property value is validated here.
                    // The function OnUpdateOtherAcqValidating is defined 
                    // inside the partial sub-class.
                    // This function paths the new requested value for inspection.
                    //########################################################
                    if (OnUpdateOtherAcqValidating(value))
                    {
                        // The command keeps the old and new value, so undo and redo replay through
                        // the same Changing and Changed notifications as a direct set.
                        command.PreValue = _UpdateOtherAcq;
                        command.SetValue = value;
                        command.UndoAction = (preVal) =>
                        {
                            OnBeforeUpdateOtherAcqChanged();
                            _UpdateOtherAcq = (bool)preVal;
                            OnUpdateOtherAcqChanged();
                        };
                        command.RedoAction = (setVal) =>
                        {
                            OnBeforeUpdateOtherAcqChanged();
                            _UpdateOtherAcq = (bool)setVal;
                            OnUpdateOtherAcqChanged();
                        };
                        // The "OnBefore...-" method is called.
                        // This method calls the corresponding "RaisePropertyChanging("...");" to
                        // raise the "...Changing"-event.
                        // The sub-class has the chance to register to this event.
                        OnBeforeUpdateOtherAcqChanged();
                        //########################################################
                        // The new value is assigned to the member variable.
                        //########################################################
                        _UpdateOtherAcq = value;
                        //########################################################
                        // The "...Changed"-method is called.
                        // This method calls the corresponding "RaisePropertyChanged("...");" to
                        // raise the "...Changed"-event.
                        // The sub-class has the chance to register to this event.
                        //########################################################
                        OnUpdateOtherAcqChanged();
                        // The command is appended only after the value is stored and listeners are
                        // told, so a rejected value never reaches the undo stack.
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }
		#region OnUpdateOtherAcq
		/// <summary>
		/// The OnUpdateOtherAcqValidating method can be overwritten from the sub-class or registered to the
		/// OnUpdateOtherAcqValidating "event" to allow to reject a setting of an invalid value.
		/// </summary>
		protected internal virtual bool OnUpdateOtherAcqValidating(bool value)
		{
			ValidatingEventArgs e = new ValidatingEventArgs(value);
			var updateOtherAcqValidating = UpdateOtherAcqValidating;
			if (updateOtherAcqValidating != null)
				updateOtherAcqValidating(this, e);
			return !e.Cancel;
		}
		/// <summary>
		/// The "UpdateOtherAcqValidating" event is called (by the OnUpdateOtherAcqValidating method) to
		/// inform registered clients before a new UpdateOtherAcq value will be assigned.
		/// </summary>
		public event EventHandler<ValidatingEventArgs> UpdateOtherAcqValidating;

        /// <summary>
        /// This method calls the corresponding "RaisePropertyChanging("UpdateOtherAcq");" to
        /// raise the "UpdateOtherAcqChanging"-event.
        /// </summary>
        protected internal virtual void OnBeforeUpdateOtherAcqChanged()
        {
            // Raised in the undo and redo actions as well as in the setter, so listeners see a
            // Changing notification for every way the value moves.
            RaisePropertyChanging("UpdateOtherAcq");
        }
        /// <summary>
        /// The "UpdateOtherAcqChanged" event is called (by the OnUpdateOtherAcqChanged method) to
        /// inform registered clients.
        /// </summary>
        public event EventHandler UpdateOtherAcqChanged;

        /// <summary>
        /// This method calls the corresponding "RaisePropertyChanged("UpdateOtherAcq");" to
        /// raise the "UpdateOtherAcqChanged"-event.
        /// </summary>
        protected internal virtual void OnUpdateOtherAcqChanged()
        {
            var updateOtherAcqChanged = UpdateOtherAcqChanged;
            if (updateOtherAcqChanged != null)
                updateOtherAcqChanged(this, EventArgs.Empty);
            // Unlike the other properties here, this one passes false as the second argument to
            // RaisePropertyChanged.
            RaisePropertyChanged("UpdateOtherAcq", false);
        }
		#endregion OnUpdateOtherAcq

		/// <summary>
		/// Implementation of a property "TimeRangeId": MQTT browsing key
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[ResourceCategory("MQTTSymbol")]
		[Visible(false)]
		[ReadOnly(true)]
		public virtual ulong TimeRangeId
		{
			// Excluded from the property grid and read-only there, so in practice it is set from
			// code or by loading and copying the project.
			get { return _timeRangeId; }
			set
			{
                //########################################################
                // The set method of the property is only entered, in case of
                // the value changed.
                //########################################################
                if (_timeRangeId != value)
                {
                    //########################################################
                    // The UndoRedo capabilities are incorporated into the project.
                    //########################################################
                    MeasurementCommand command = new MeasurementCommand(string.Format("{0}.TimeRangeId <{1}->{2}>", Title, value, _timeRangeId), Namespace);
                    //########################################################
                    // The property value is validated here.
                    // The function OnTimeRangeIdValidating is defined 
                    // inside the partial sub-class.
                    // This function paths the new requested value for inspection.
                    //########################################################
                    if (OnTimeRangeIdValidating(value))
                    {
                        // The id is boxed into the command and cast back with (ulong) on undo and
                        // redo. Another stored type would throw InvalidCastException.
                        command.PreValue = _timeRangeId;
                        command.SetValue = value;
                        command.UndoAction = (preVal) =>
                        {
                            OnBeforeTimeRangeIdChanged();
                            _timeRangeId = (ulong)preVal;
                            OnTimeRangeIdChanged();
                        };
                        command.RedoAction = (setVal) =>
                        {
                            OnBeforeTimeRangeIdChanged();
                            _timeRangeId = (ulong)setVal;
                            OnTimeRangeIdChanged();
                        };
                        // The "OnBefore...-" method is called.
                        // This method calls the corresponding "RaisePropertyChanging("...");" to
                        // raise the "...Changing"-event.
                        // The sub-class has the chance to register to this event.
                        OnBeforeTimeRangeIdChanged();
                        //########################################################
                        // The new value is assigned to the member variable.
                        //########################################################
                        _timeRangeId = value;
                        //########################################################
                        // The "...Changed"-method is called.
                        // This method calls the corresponding "RaisePropertyChanged("...");" to
                        // raise the "...Changed"-event.
                        // The sub-class has the chance to register to this event.
                        //########################################################
                        OnTimeRangeIdChanged();
                        // The command is appended only after a successful TryDisconnect and
                        // validation, so a refused change leaves neither a value nor an undo
                        // entry.
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }
        #region OnTimeRangeId
        /// <summary>
        /// The OnTimeRangeIdValidating method can be overwritten from the sub-class or registered to the
        /// OnTimeRangeIdValidating "event" to allow to reject a setting of an invalid value.
        /// </summary>
        protected internal virtual bool OnTimeRangeIdValidating(ulong value)
        {
            // The acquisition must be disconnected before the id can change. If TryDisconnect
            // fails, the setter refuses the value and the event subscribers are never asked.
            if (!TryDisconnect())
                return false;
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            var TimeRangeIdValidating = this.TimeRangeIdValidating;
            if (TimeRangeIdValidating != null)
                TimeRangeIdValidating(this, e);
            return !e.Cancel;
        }
        /// <summary>
        /// The "TimeRangeIdValidating" event is called (by the OnTimeRangeIdValidating method) to
        /// inform registered clients before a new TimeRangeId value will be assigned.
        /// </summary>
        public event EventHandler<ValidatingEventArgs> TimeRangeIdValidating;

        /// <summary>
        /// This method calls the corresponding "RaisePropertyChanging("TimeRangeId");" to
        /// raise the "TimeRangeIdChanging"-event.
        /// </summary>
        protected internal virtual void OnBeforeTimeRangeIdChanged()
        {
            RaisePropertyChanging("TimeRangeId");
        }
        /// <summary>
        /// The "TimeRangeIdChanged" event is called (by the OnTimeRangeIdChanged method) to
        /// inform registered clients.
        /// </summary>
        public event EventHandler TimeRangeIdChanged;

        /// <summary>
        /// This method calls the corresponding "RaisePropertyChanged("TimeRangeId");" to
        /// raise the "TimeRangeIdChanged"-event.
        /// </summary>
        protected internal virtual void OnTimeRangeIdChanged()
        {
            var TimeRangeIdChanged = this.TimeRangeIdChanged;
            if (TimeRangeIdChanged != null)
                TimeRangeIdChanged(this, EventArgs.Empty);
            // Passes true to RaisePropertyChanged, unlike UpdateOtherAcq, which passes false.
            RaisePropertyChanged("TimeRangeId",true);
        }
        #endregion OnTimeRangeId

        /// <summary>
        /// Records.
        /// </summary>
        public virtual RecordsContainer Records
        {
            // Compared by reference in the setter. Changing the items inside the same container
            // does not go through the setter, so it raises no event and creates no undo entry.
            get { return _records; }
            set
            {
                //########################################################
                // The set method of the property is only entered, in case of
                // the value changed.
                //########################################################
                if (_records != value)
                {
                    //########################################################
                    // The UndoRedo capabilities are incorporated into the project.
                    //########################################################
                    MeasurementCommand command = new MeasurementCommand(string.Format("{0}.Records <{1}->{2}>", Title, value, _records), Namespace);
                    //########################################################
                    // The property value is validated here.
                    // The function OnRecordsValidating is defined 
                    // inside the partial sub-class.
                    // This function paths the new requested value for inspection.
                    //########################################################
                    if (OnRecordsValidating(value))
                    {
                        // The undo and redo actions keep the container objects themselves, so undo
                        // restores the very instance that was replaced, including any later edits
                        // made to it.
                        command.PreValue = _records;
                        command.SetValue = value;
                        command.UndoAction = (preVal) =>
                        {
                            OnBeforeRecordsChanged();
                            _records = (RecordsContainer)preVal;
                            OnRecordsChanged();
                        };
                        command.RedoAction = (setVal) =>
                        {
                            OnBeforeRecordsChanged();
                            _records = (RecordsContainer)setVal;
                            OnRecordsChanged();
                        };
                        // The "OnBefore...-" method is called.
                        // This method calls the corresponding "RaisePropertyChanging("...");" to
                        // raise the "...Changing"-event.
                        // The sub-class has the chance to register to this event.
                        if (_records != null)
                            OnBeforeRecordsChanged();
                        //########################################################
                        // The new value is assigned to the member variable.
                        //########################################################
                        _records = value;
                        //########################################################
                        // The "...Changed"-method is called.
                        // This method calls the corresponding "RaisePropertyChanged("...");" to
                        // raise the "...Changed"-event.
                        // The sub-class has the chance to register to this event.
                        //########################################################
                        OnRecordsChanged();
                        // The command is appended only once validation has passed and
                        // OnRecordsChanged has updated the time context.
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }
        #region OnRecords
        /// <summary>
        /// The OnRecordsValidating method can be overwritten from the sub-class or registered to the
        /// OnRecordsValidating "event" to allow to reject a setting of an invalid value.
        /// </summary>
        protected internal virtual bool OnRecordsValidating(RecordsContainer value)
        {
            // Null is never accepted. A null field is refilled with an empty container so that
            // later reads of Records stay non-null. Returning false means no command or events are
            // produced.
            if (value == null)
            {
                if (_records == null)
                    _records = new RecordsContainer();
                return false;
            }
            else if (!TryDisconnect())
                return false;

            ValidatingEventArgs e = new ValidatingEventArgs(value);
            var RecordsValidating = this.RecordsValidating;
            if (RecordsValidating != null)
                RecordsValidating(this, e);
            return !e.Cancel;
        }
        /// <summary>
        /// The "RecordsValidating" event is called (by the OnRecordsValidating method) to
        /// inform registered clients before a new Records value will be assigned.
        /// </summary>
        public event EventHandler<ValidatingEventArgs> RecordsValidating;

        /// <summary>
        /// This method calls the corresponding "RaisePropertyChanging("Records");" to
        /// raise the "RecordsChanging"-event.
        /// </summary>
        protected internal virtual void OnBeforeRecordsChanged()
        {
            RaisePropertyChanging("Records");
        }
        /// <summary>
        /// The "RecordsChanged" event is called (by the OnRecordsChanged method) to
        /// inform registered clients.
        /// </summary>
        public event EventHandler RecordsChanged;

        /// <summary>
        /// This method calls the corresponding "RaisePropertyChanged("Records");" to
        /// raise the "RecordsChanged"-event.
        /// </summary>
        protected internal virtual void OnRecordsChanged()
        {
            // Runs before the Changed event, so by the time subscribers hear of the change,
            // IsHistorical and DataAccess already match the new records.
            UpdateDataAccessTimes();
            var RecordsChanged = this.RecordsChanged;
            if (RecordsChanged != null)
                RecordsChanged(this, EventArgs.Empty);
            RaisePropertyChanged("Records",true);
        }
        #endregion OnRecords

        /// <summary>
        /// This method calls the corresponding "RaisePropertyChanged("Records");" to
        /// raise the "RecordsChanged"-event.
        /// </summary>
        /// <param name="onlyRaiseEvent">Test whether [only raise event].</param>
        protected internal virtual void OnRecordsChanged(bool onlyRaiseEvent)
        {
            // true only raises the events and skips UpdateDataAccessTimes; false performs the full
            // OnRecordsChanged, including the recalculation.
            if (onlyRaiseEvent)
            {
                var RecordsChanged = this.RecordsChanged;
                if (RecordsChanged != null)
                    RecordsChanged(this, EventArgs.Empty);
                RaisePropertyChanged("Records",true);
            }
            else OnRecordsChanged();
        }
        #endregion Properties

        #region HelperMethods for Historical Acquisitions (Tree Data Server and MQTT)
        /// <summary>
        /// Copies the members.
        /// </summary>
        /// <param name="org">The org.</param>
        protected override void _SetCopy(MeasurementMemberBase org)
        {
            // The base copy runs first, so the historical fields below overwrite whatever the base
            // class copied.
            base._SetCopy(org);
            HistoricalAcquisition original = org as HistoricalAcquisition;
            if (original != null)
            {
                // The id is written straight to the field, which skips TryDisconnect, validation,
                // events and undo. Records, by contrast, goes through its setter.
                _timeRangeId = original.TimeRangeId;
                // Clone gives the copy its own container, so the copy and the original do not
                // share records. The setter then updates the copy's time context and records an
                // undo command.
                Records = (RecordsContainer)original.Records.Clone();
            }
        }

		/// <summary>
		/// Determines whether [has same target except records] [the specified Acquisition].
		/// </summary>
		/// <param name="Acquisition">The Acquisition.</param>
		/// <returns>
		///   <c>true</c> if [has same target except records] [the specified Acquisition]; otherwise, <c>false</c>.
		/// </returns>
		public virtual bool HasSameTargetExceptRecords(HistoricalAcquisition Acquisition)
		{
            // Throws NullReferenceException when Acquisition is null. The comparison covers target
            // and sampling settings only; Records is left out so two acquisitions over different
            // time ranges still compare equal.
            return  this.UseLocalServer == Acquisition.UseLocalServer &&
                    this.VariableSize == Acquisition.VariableSize &&
                    this.DataType == Acquisition.DataType &&
                    this.ServerHandle == Acquisition.ServerHandle &&
                    this.SampleTime == Acquisition.SampleTime &&
                    this.Oversample == Acquisition.Oversample &&
                    this.Enabled == Acquisition.Enabled &&
                    this.UseTaskSampleTime == Acquisition.UseTaskSampleTime &&
                    this.ForceOversampling == Acquisition.ForceOversampling &&
                    this.IsArray == Acquisition.IsArray &&
                    this.ArrayLength == Acquisition.ArrayLength &&
                    this.TimeOffset == Acquisition.TimeOffset &&
                    this.RawUnit.Equals(Acquisition.RawUnit);
            // Note: StringLength, ColumnWidth and IndexWithinScope are not considered here!
		}

		/// <summary>
		/// Determines whether [has same target] [the specified Acquisition].
		/// </summary>
		/// <param name="Acquisition">The Acquisition.</param>
		/// <returns>
		///   <c>true</c> if [has same target] [the specified Acquisition]; otherwise, <c>false</c>.
		/// </returns>
		public override bool HasSameTarget(Acquisition Acquisition)
		{
			// Any acquisition that is not historical, including null, gives false.
			HistoricalAcquisition historicalAcquisition = Acquisition as HistoricalAcquisition;
			// Records is compared by reference, so two containers with equal contents but
			// different instances do not count as the same target.
			return historicalAcquisition != null ?
							base.HasSameTarget(Acquisition) && this._records == historicalAcquisition.Records :
							false;
		}

        /// <summary>
        /// Determines whether [has same target group] [the specified Acquisition].
        /// </summary>
        /// <param name="Acquisition">The Acquisition.</param>
        /// <returns>
        ///   <c>true</c> if [has same target group] [the specified Acquisition]; otherwise, <c>false</c>.
        /// </returns>
		public abstract bool HasSameTargetGroup(HistoricalAcquisition Acquisition);

		/// <summary>
		/// Updates the data access times.
		/// </summary>
		public virtual void UpdateDataAccessTimes()
		{
			// If records container exist at least one record
			if (_records != null && _records.Count > 0)
			{
				// Historical data (selected time frame) is found (at least one record!
				IsHistorical = true;
				// Only the first selection sets the time range. Any further selections do not
				// affect DataAccess.TimeRange.
				DataAccess.TimeContext = TimeContextType.Historical;
				// Select *first* time range from records container
				var firstTimeRange = _records.SelectMany(x => x.Selections).FirstOrDefault();
				// Sanity check
				if (firstTimeRange != null)
				{
					// Start and end are converted with DateTime.ToFileTime, i.e. 100-ns ticks
					// since 1601-01-01 UTC. DateTime.ToFileTime throws ArgumentOutOfRangeException
					// for times before that epoch.
					DataAccess.TimeRange = new TimeRangeInfo(firstTimeRange.StartTime.ToFileTime(), firstTimeRange.EndTime.ToFileTime());
				}
			}
			// Records: Records container is null or empty
			else
			{
				// With no records the acquisition falls back to live data. DataAccess.TimeRange is
				// not reset, so it keeps its last historical value.
				IsHistorical = false;
				DataAccess.TimeContext = TimeContextType.Present;
			}
		}

		/// <summary>
		/// Reads the XML property.
		/// </summary>
		/// <param name="reader">The reader.</param>
		/// <param name="pInfo">The p info.</param>
		/// <param name="name">The name.</param>
		protected override void ReadXmlProperty(XmlReader reader, System.Reflection.PropertyInfo pInfo, string name)
		{
			// Records is read into a fresh container and then assigned through the setter, so
			// loading goes through TryDisconnect, validation, the time-context update and the undo
			// stack.
			if (pInfo.Name == "Records")
			{
				RecordsContainer rc = new RecordsContainer((System.Collections.Generic.List<RecordTimeRange>)Helper.SerializationHelper.Deserialize(typeof(System.Collections.Generic.List<RecordTimeRange>), reader, name));
				// assign internal record
				Records = rc;
			}
			else
			{
				// Every other property is left to the base reader.
				base.ReadXmlProperty(reader, pInfo, name);
			}
		}
		#endregion HelperMethods for Historical Acquisitions (Tree Data Server and MQTT)
	}
}
