/*
 * Models an acquisition fed by an Analytics source, identified by SourceAdi, SourcePid and
 * SymbolName together with IsEvent and TaskCycleTime. When Description is read, these values
 * become a ChannelDescription. The constructor fixes data access to Analytics with TcBinary
 * format, locks settings and makes the item non-removable. Every property setter follows one
 * pattern: validate through a cancellable hook, bracket the field write with changing and changed
 * notifications, and append a MeasurementCommand whose undo and redo replay that bracket. _SetCopy
 * copies values through the setters, and HasSameTarget compares them.
 */
namespace TwinCAT.Measurement.Scope.API.Model
{
    #region Using Directives
    using System;
    using System.ComponentModel;
    using System.Linq;
    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Scope2.Communications;
    using modelRes = Properties.Resource;
    #endregion

    #region Class AnalyticsOutAcquisition
    /// <summary>
    ///   Description for AnalyticsOutAcquisition.
    /// </summary>
    public class AnalyticsOutAcquisition : Acquisition
    {
        #region Fields
        /// <summary>
        /// Together with _symbolName these identify the analytics source. All three go into the
        /// ChannelDescription and are compared in HasSameTarget.
        /// </summary>
        private uint _sourceAdi = 0;
        private uint _sourcePid = 0;
        private string _symbolName;
        /// <summary>
        /// When set, GetDataSize reports zero bytes, and the flag is also passed into the
        /// ChannelDescription.
        /// </summary>
        private bool _isEvent;
        /// <summary>
        /// This is passed to the description widened to long, in the position where the ADS push
        /// acquisition passes SampleTime.
        /// </summary>
        private uint _TaskCycleTime;
        #endregion
        #region Constructors
        /// <summary>
        ///   Initializes a new instance of the <see cref="AnalyticsOutAcquisition" /> class.
        /// </summary>
        public AnalyticsOutAcquisition()
            : base()
        {
            // init default values
            this.DataAccess.Source = DataAccessMode.SourceType.Analytics;
            this.DataAccess.Format = DataAccessMode.FormatType.TcBinary;
            this.DataAccess.Protocoll = (DataAccessMode.ProtocollType)0xffff; //unknown

            ((IEnvironmentSettings)this).VSHierarchySettings = HierarchyVisibility.All_InternalNotSelectable;
            ((IEnvironmentSettings)this).ItemIsRemoveable = false;
            // Settings are locked and the item cannot be removed. No user settings are read and no
            // symbol default is assigned, so _symbolName starts null.
            this.LockedSettings = true;
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="AnalyticsOutAcquisition" /> class.
        /// </summary>
        /// <param name="analyticsOutAcquisition">The analytics out acquisition.</param>
        public AnalyticsOutAcquisition(AnalyticsOutAcquisition analyticsOutAcquisition)
            : base(analyticsOutAcquisition)
        {
        }
        #endregion

        #region Properties
        #region Description

        /// <summary>
        ///   Gets the description.
        /// </summary>
        /// <value>
        ///   The description.
        /// </value>
        public override ChannelDescription Description
        {
            get
            {
                // setup dynamic variable size
                if (this.DataType == Scope2DataType.BIT)
                {
                    // This rounds the bit count up to whole bytes. Oversample 16 gives 16 / 8 = 2
                    // with no remainder, so 2 bytes, while 17 gives 2 plus 1 for the remainder, so
                    // 3 bytes.
                    this._variableSize = this.Oversample / 8;
                    if ((this.Oversample % 8) > 0)
                    {
                        this._variableSize++;
                    }
                }

                ChannelDescription desc = null;
                // Only the Analytics source set by the default constructor is accepted. Any other
                // source throws below, so desc is never null afterwards.
                if (this.DataAccess.Source == DataAccessMode.SourceType.Analytics)
                {
                    // The time context is changed on the DataAccess object itself, and only toward
                    // Historical. When IsHistorical is false, DataAccess keeps whatever context it
                    // already held.
                    if (this.IsHistorical)
                    {
                        this.DataAccess.TimeContext = DataAccessMode.TimeContextType.Historical;
                    }
                    // Oversampling is forced only when requested and Oversample is above 1, which
                    // differs from the array test used by the ADS push acquisition. The task cycle
                    // time is widened to long.
                    desc = new ChannelDescription(this.DataType, this._variableSize, this.FileHandle, this.DataAccess, this._sourceAdi, this._sourcePid, this._symbolName, this.ForceOversampling && (this.Oversample > 1), this.Oversample, (long)this.TaskCycleTime, 
                        this.TimeOffset, this.ArrayLength, this.IsEvent, this.UTF8Encoding);
                }
                else
                {
                    throw new Exception(string.Format(modelRes.AnalyticsOutAcquisition_Description_DataAccessmode___0___not_supported_, this.DataAccess));
                }
                // Save and compression options are applied after construction, since the
                // constructor arguments do not carry them.
                desc.SaveOption = this.SaveOption;
                desc.CompressionMode = this.CompressionMode;
                // External file setting
                var savedExternalInformation = this.SubMember.OfType<SavedExternalInformation>().FirstOrDefault();
                // Only the first SavedExternalInformation sub member counts. Without one, the
                // description's external path is left as the constructor set it.
                if (savedExternalInformation != null)
                {
                    desc.ExternalFilePath = savedExternalInformation.ExternalFilePath;
                }
                return desc;
            }
        }
        #endregion

        #region fixproperty - SourceAdi
        /// <summary>
        /// Gets or sets the source Adi.
        /// </summary>
        /// <value>The source Adi.</value>
        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategory("Category.AnalyticsSymbol")]
        [Browsable(false)]
        public uint SourceAdi
        {
            get { return this._sourceAdi; }

            set
            {
                if (this._sourceAdi != value)
                {
                    // The command is built before validation. If a handler cancels, the command is
                    // simply discarded and nothing is recorded.
                    MeasurementCommand measureCommand = new MeasurementCommand(
                        $"{this.Title}.SourceAdi <{value}->{this._sourceAdi}>",
                        this.Namespace);
                    // Any SourceAdiValidating handler can veto the new value by setting Cancel,
                    // and then the field keeps its current value.
                    if (this.OnSourceAdiValidating(value))
                    {
                        measureCommand.PreValue = this._sourceAdi;
                        measureCommand.SetValue = value;
                        // Undo restores PreValue and redo reapplies SetValue, each wrapped in the
                        // same changing and changed pair as the direct write below. Listeners
                        // therefore cannot tell a replay from a user edit.
                        measureCommand.UndoAction = delegate (object preVal)
                        {
                            this.OnBeforeSourceAdiChanged();
                            this._sourceAdi = (uint)preVal;
                            this.OnSourceAdiChanged();
                        };
                        measureCommand.RedoAction = delegate (object setVal)
                        {
                            this.OnBeforeSourceAdiChanged();
                            this._sourceAdi = (uint)setVal;
                            this.OnSourceAdiChanged();
                        };

                        this.OnBeforeSourceAdiChanged();

                        this._sourceAdi = value;

                        this.OnSourceAdiChanged();

                        // The command is appended after the write, so the undo history only holds
                        // changes that already happened.
                        UndoRedoManager.Instance.Append(measureCommand);
                    }
                }
            }
        }

        /// <summary>
        ///   Raises the source Adi validating event.
        /// </summary>
        protected internal virtual bool OnSourceAdiValidating(uint value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            // Cancel is reset to false before handlers run, so a value is accepted unless some
            // handler sets it.
            e.Cancel = false;
            this.SourceAdiValidating?.Invoke(this, e);
            return e.Cancel == false;
        }

        public event EventHandler<ValidatingEventArgs> SourceAdiValidating;

        /// <summary>
        ///   Raises the before source Adi changed event.
        /// </summary>
        protected internal virtual void OnBeforeSourceAdiChanged()
        {
            this.RaisePropertyChanging("SourceAdi");
        }

        /// <summary>
        ///  Occurs when [source Adi changed].
        /// </summary>
        public event EventHandler SourceAdiChanged;
        /// <summary>
        ///   Raises the source Adi changed event.
        /// </summary>
        protected internal virtual void OnSourceAdiChanged()
        {
            this.SourceAdiChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged("SourceAdi", true);
        }
        #endregion

        #region fixproperty - SourcePid
        /// <summary>
        /// Gets or sets the source Pid.
        /// </summary>
        /// <value>The source Pid.</value>
        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategory("Category.AnalyticsSymbol")]
        [Browsable(false)]
        public uint SourcePid
        {
            get { return this._sourcePid; }

            set
            {
                if (this._sourcePid != value)
                {
                    MeasurementCommand measureCommand = new MeasurementCommand(
                        $"{this.Title}.SourcePid <{value}->{this._sourcePid}>",
                        this.Namespace);
                    // This follows the same validate, notify, write, notify and record sequence as
                    // SourceAdi. The property is hidden from the grid but still undoable.
                    if (this.OnSourcePidValidating(value))
                    {
                        measureCommand.PreValue = this._sourcePid;
                        measureCommand.SetValue = value;
                        measureCommand.UndoAction = delegate (object preVal)
                        {
                            this.OnBeforeSourcePidChanged();
                            this._sourcePid = (uint)preVal;
                            this.OnSourcePidChanged();
                        };
                        measureCommand.RedoAction = delegate (object setVal)
                        {
                            this.OnBeforeSourcePidChanged();
                            this._sourcePid = (uint)setVal;
                            this.OnSourcePidChanged();
                        };

                        this.OnBeforeSourcePidChanged();

                        this._sourcePid = value;

                        // The changed hook raises SourcePidChanged before the general
                        // property-changed notification, so specific subscribers run first.
                        this.OnSourcePidChanged();

                        UndoRedoManager.Instance.Append(measureCommand);
                    }
                }
            }
        }

        /// <summary>
        ///   Raises the source Pid validating event.
        /// </summary>
        protected internal virtual bool OnSourcePidValidating(uint value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            e.Cancel = false;
            this.SourcePidValidating?.Invoke(this, e);
            return e.Cancel == false;
        }

        public event EventHandler<ValidatingEventArgs> SourcePidValidating;

        /// <summary>
        ///   Raises the before source Pid changed event.
        /// </summary>
        protected internal virtual void OnBeforeSourcePidChanged()
        {
            this.RaisePropertyChanging("SourcePid");
        }

        /// <summary>
        ///  Occurs when [source Pid changed].
        /// </summary>
        public event EventHandler SourcePidChanged;
        /// <summary>
        ///   Raises the source Pid changed event.
        /// </summary>
        protected internal virtual void OnSourcePidChanged()
        {
            this.SourcePidChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged("SourcePid", true);
        }
        #endregion

        #region fixproperty - SymbolName
        /// <summary>
        ///   Gets or sets the name of the symbol.
        /// </summary>
        /// <value>
        ///   The name of the symbol.
        /// </value>
        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategory("Category.AnalyticsSymbol")]
        [ResourceDisplayName("AnalyticsOutAcquisition.SymbolName")]
        [ResourceDescription("AnalyticsOutAcquisition.SymbolName")]
        [ReadOnly(true), Browsable(true)]
        public string SymbolName
        {
            get { return this._symbolName; }

            // The ReadOnly attribute only affects the property grid, so code such as _SetCopy can
            // still assign the name here.
            set
            {
                if (this._symbolName != value)
                {
                    MeasurementCommand measureCommand = new MeasurementCommand(
                        $"{this.Title}.SymbolName <{value}->{this._symbolName}>",
                        this.Namespace);
                    // Unlike the ADS push acquisition, this validation does not try to disconnect
                    // first; only SymbolNameValidating handlers can veto.
                    if (this.OnSymbolNameValidating(value))
                    {
                        measureCommand.PreValue = this._symbolName;
                        measureCommand.SetValue = value;
                        measureCommand.UndoAction = delegate (object preVal)
                        {
                            this.OnBeforeSymbolNameChanged();
                            this._symbolName = (string)preVal;
                            this.OnSymbolNameChanged();
                        };
                        measureCommand.RedoAction = delegate (object setVal)
                        {
                            this.OnBeforeSymbolNameChanged();
                            this._symbolName = (string)setVal;
                            this.OnSymbolNameChanged();
                        };

                        // The changing notification is skipped while the field is still null,
                        // which holds for the first name assigned after construction.
                        if (this._symbolName != null)
                        {
                            this.OnBeforeSymbolNameChanged();
                        }

                        this._symbolName = value;

                        this.OnSymbolNameChanged();

                        UndoRedoManager.Instance.Append(measureCommand);
                    }
                }
            }
        }

        /// <summary>
        ///   Raises the symbol name validating event.
        /// </summary>
        protected internal virtual bool OnSymbolNameValidating(string value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            e.Cancel = false;
            this.SymbolNameValidating?.Invoke(this, e);
            return e.Cancel == false;
        }

        public event EventHandler<ValidatingEventArgs> SymbolNameValidating;

        /// <summary>
        ///   Raises the before symbol name changed event.
        /// </summary>
        protected internal virtual void OnBeforeSymbolNameChanged()
        {
            this.RaisePropertyChanging("SymbolName");
        }

        /// <summary>
        ///  Occurs when [symbol name changed].
        /// </summary>
        public event EventHandler SymbolNameChanged;
        /// <summary>
        ///   Raises the symbol name changed event.
        /// </summary>
        protected internal virtual void OnSymbolNameChanged()
        {
            this.SymbolNameChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged("SymbolName", true);
            // A full-name change is raised too, because GetFullName returns this symbol name.
            this.RaiseFullNameChanged();
        }
        #endregion

        #region fixproperty - IsEvent
        /// <summary>
        ///   Gets or sets a value indicating whether this instance is event.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is event; otherwise, <c>false</c>.
        /// </value>
        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategory("Category.AnalyticsSymbol")]
        [Browsable(false)]
        public bool IsEvent
        {
            get { return this._isEvent; }

            set
            {
                if (this._isEvent != value)
                {
                    MeasurementCommand measureCommand = new MeasurementCommand(
                        $"{this.Title}.IsEvent <{value}->{this._isEvent}>",
                        this.Namespace);
                    // Toggling this flag changes what GetDataSize returns and what the description
                    // carries, so it goes through the same undoable path as the other properties.
                    if (this.OnIsEventValidating(value))
                    {
                        measureCommand.PreValue = this._isEvent;
                        measureCommand.SetValue = value;
                        measureCommand.UndoAction = delegate (object preVal)
                        {
                            this.OnBeforeIsEventChanged();
                            this._isEvent = (bool)preVal;
                            this.OnIsEventChanged();
                        };
                        measureCommand.RedoAction = delegate (object setVal)
                        {
                            this.OnBeforeIsEventChanged();
                            this._isEvent = (bool)setVal;
                            this.OnIsEventChanged();
                        };

                        this.OnBeforeIsEventChanged();

                        this._isEvent = value;

                        this.OnIsEventChanged();

                        UndoRedoManager.Instance.Append(measureCommand);
                    }
                }
            }
        }

        /// <summary>
        ///   Raises the is event validating event.
        /// </summary>
        protected internal virtual bool OnIsEventValidating(bool value)
        {
            // Cancel starts false, so only a handler that sets it rejects the new flag value.
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            e.Cancel = false;
            this.IsEventValidating?.Invoke(this, e);
            return e.Cancel == false;
        }

        public event EventHandler<ValidatingEventArgs> IsEventValidating;

        /// <summary>
        ///   Raises the before is event changed event.
        /// </summary>
        protected internal virtual void OnBeforeIsEventChanged()
        {
            this.RaisePropertyChanging("IsEvent");
        }

        /// <summary>
        ///  Occurs when [is event changed].
        /// </summary>
        public event EventHandler IsEventChanged;
        /// <summary>
        ///   Raises the is event changed event.
        /// </summary>
        protected internal virtual void OnIsEventChanged()
        {
            this.IsEventChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged("IsEvent", true);
        }
        #endregion

        #region fixproperty - TaskCycleTime

        /// <summary>
        /// Gets or sets the task cycle time.
        /// </summary>
        /// <value>The task cycle time.</value>
        [RefreshProperties(RefreshProperties.All)]
        [Browsable(false)]
        [DisplayName("TaskCycleTime")]
        [ResourceCategory("Category.AnalyticsSymbol")]
        public uint TaskCycleTime
        {
            get
            {
                return this._TaskCycleTime;
            }

            set
            {
                if (this._TaskCycleTime != value)
                {
                    // Here validation runs before the command is built, so a vetoed value creates
                    // no command at all. The visible outcome matches the other setters.
                    if (this.OnTaskCycleTimeValidating(value))
                    {
                        MeasurementCommand measureCommand = new MeasurementCommand(
                            $"{this.Title}.TaskCycleTime <{value}->{this._TaskCycleTime}>",
                            this.Namespace);
                        // remember old value for undo/redo actions
                        measureCommand.PreValue = this._TaskCycleTime;
                        measureCommand.SetValue = value;
                        measureCommand.UndoAction = delegate (object preVal)
                        {
                            this.OnBeforeTaskCycleTimeChanged();
                            this._TaskCycleTime = (uint)preVal;
                            this.OnTaskCycleTimeChanged();
                        };
                        measureCommand.RedoAction = delegate (object setVal)
                        {
                            this.OnBeforeTaskCycleTimeChanged();
                            this._TaskCycleTime = (uint)setVal;
                            this.OnTaskCycleTimeChanged();
                        };

                        // The changing and changed notifications bracket the write in the same
                        // order the undo and redo delegates above use.
                        this.OnBeforeTaskCycleTimeChanged();

                        // set new
                        this._TaskCycleTime = value;

                        this.OnTaskCycleTimeChanged();

                        UndoRedoManager.Instance.Append(measureCommand);
                    }
                }
            }
        }

        /// <summary>
        ///   Raises the task cycle time validating event.
        /// </summary>
        protected internal virtual bool OnTaskCycleTimeValidating(uint value)
        {
            // Cancellation is evaluated by the base RaiseValidationEvent helper rather than inline
            // as in the other validating hooks of this class.
            return base.RaiseValidationEvent(this.TaskCycleTimeValidating, value);
        }

        public event EventHandler<ValidatingEventArgs> TaskCycleTimeValidating;

        /// <summary>
        ///   Raises the before task cycle time changed event.
        /// </summary>
        protected internal virtual void OnBeforeTaskCycleTimeChanged()
        {
            this.RaisePropertyChanging("TaskCycleTime");
        }

        public event EventHandler TaskCycleTimeChanged;
        /// <summary>
        ///   Raises the task cycle time changed event.
        /// </summary>
        protected internal virtual void OnTaskCycleTimeChanged()
        {
            // This uses the base overload that takes the TaskCycleTimeChanged event, instead of
            // invoking the event directly as the other changed hooks do.
            this.RaisePropertyChanged("TaskCycleTime", this.TaskCycleTimeChanged, true);
        }
        #endregion
        #endregion
        #region Methods

        /// <summary>
        ///  Determines whether the specified acquisition has same target.
        /// </summary>
        /// <param name="Acquisition">The acquisition.</param>
        /// <returns>
        ///  <c>true</c> if the specified acquisition has same target; otherwise, <c>false</c>.
        /// </returns>
        public override bool HasSameTarget(Acquisition Acquisition)
        {
            AnalyticsOutAcquisition analyticsAcq = Acquisition as AnalyticsOutAcquisition;
            // Symbol names are compared with plain string equality, so any difference in case or
            // content counts as a different target. No exception guard is used here, unlike the
            // ADS push version.
            return analyticsAcq != null && base.HasSameTarget(Acquisition) &&
                   this.SourceAdi == analyticsAcq.SourceAdi &&
                   this.SourcePid == analyticsAcq.SourcePid &&
                   this.SymbolName == analyticsAcq.SymbolName
                ;
        }

        /// <summary>
        ///   Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        ///   A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
        /// </returns>
        public override int GetHashCode()
        {
            return 0;
        }

        /// <summary>
        /// Sets the copy.
        /// </summary>
        /// <param name="org">The org.</param>
        protected override void _SetCopy(MeasurementMemberBase org)
        {
            // The base values are copied first. The analytics-specific values below are copied
            // only when the source is also an AnalyticsOutAcquisition.
            base._SetCopy(org);
            if (org is AnalyticsOutAcquisition)
            {
                AnalyticsOutAcquisition item = org as AnalyticsOutAcquisition;
                // Each value is assigned through its setter, so every differing value is
                // validated, raises notifications and adds an undo command. Title is also copied
                // here, which the ADS push copy does not do.
                this.SymbolName = item.SymbolName;
                this.Title = item.Title;
                this.SourceAdi = item.SourceAdi;
                this.SourcePid = item.SourcePid;
                this.IsEvent = item.IsEvent;
                this.TaskCycleTime = item.TaskCycleTime;
            }
        }

        /// <summary>
        ///   Updates the property attributes.
        /// </summary>
        public override void UpdatePropertyAttributes()
        {
            // Only the Comment property is adjusted. No target fields are switched to read-only
            // here, and LockedSettings is not consulted.
            base.UpdatePropertyAttributes();
            this.SetReadOnly(false, "Comment");
            this.SetBrowsable(true, "Comment");
            this.SetCategory("Common", "Comment");
        }

        /// <summary>
        ///  Gets the full name.
        /// </summary>
        /// <returns>
        /// </returns>
        public override string GetFullName()
        {
            // This returns null until a symbol name is assigned, since the constructor leaves the
            // field unset.
            return this._symbolName;
        }

        /// <summary>
        /// Get data size in bytes.
        /// </summary>
        /// <param name="recordTime">Record length in µs</param>
        /// <param name="blockSize">Data transfer block size</param>
        /// <returns>Data Size in bytes</returns>
        public override UInt64 GetDataSize(
            Int64 recordTime, 
            uint blockSize)
        {
            // Event channels report zero bytes, so size estimates summed from this method leave
            // them out. Other channels use the base calculation from record time and block size.
            if (this.IsEvent) return 0;
            return base.GetDataSize(recordTime, blockSize);
        }
        #endregion

        #region Events

        #endregion
    }
    #endregion
}
