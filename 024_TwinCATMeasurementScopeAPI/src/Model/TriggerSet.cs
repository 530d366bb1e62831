/*
 * Abstract base for trigger sets in a scope project: it holds an enabled flag, a released flag and
 * two uint handles, each changed through the same undoable pattern. A setter first asks
 * ValidatingEventArgs subscribers, then records a MeasurementCommand with the old and new value
 * and undo and redo delegates, applies the change between changing and changed notifications, and
 * appends the command to the shared UndoRedoManager. The released flag drives the icon, red while
 * released and green otherwise, and a project state change to Config or below forces it back to
 * false. ClientTriggerSet only offers overridable hooks for derived types.
 */
namespace TwinCAT.Measurement.Scope.API.Model
{
    using TwinCAT.Measurement.ProjectBase;
    using System;
    using System.Xml.Serialization;
    using System.Drawing.Design;
    using System.ComponentModel;
    using TwinCAT.Scope2.ScopeClient;
    using TwinCAT.Measurement.Scope.API.Properties;
    using TwinCAT.TypeSystem;


    /// <summary>
    /// Base class for Trigger Sets
    /// </summary>
    public abstract class TriggerSet : ScopeMemberContainerBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public TriggerSet()
        {
            // Fields are assigned directly rather than through the setters, so construction
            // records no undo command and raises no notifications.
            this._enabled = true;
            this._isReleased = false;
            this.Suffix = ".svts";
            this.Name = Resource.TriggerSet_TriggerSet_Triggerset;
            HelpString = "ScopeView_Trigger";
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="org"></param>
        public TriggerSet(TriggerSet org)
            : base(org)
        {
        }

        /// <summary>
        /// Definition of a handler to decide if a icon refresh must be done.
        /// </summary>
        /// <returns>If true the refresh is performed</returns>
        internal delegate bool DelCheckRefreshIcon();
        /// <summary>
        /// Excluded from serialization and the property grid; while it is null the RefreshIcon
        /// override below does nothing at all.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        internal DelCheckRefreshIcon CheckRefreshIcon { get; set; }

        /// <summary>
        /// Never serialized, because the property carries XmlIgnore; after loading, it keeps its
        /// default of false.
        /// </summary>
        bool _isReleased;
        /// <summary>
        /// Trigger released (started)
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(true)]
        [Browsable(false)]
        [ResourceDisplayName("TriggerSet.IsReleased", null)]
        [ResourceDescription("TriggerSet.IsReleased", null)]
        [ResourceCategory("Common", null)]
        [XmlIgnore]
        public bool IsReleased
        {
            get { return this._isReleased; }
            set
            {
                if (this._isReleased != value)
                {
                    // The command text puts the new value before the old one: releasing a set
                    // titled T1 gives "T1.IsReleased <True->False>". If validation cancels, the
                    // command is simply discarded.
                    MeasurementCommand cmd = new MeasurementCommand(string.Format("{0}.IsReleased <{1}->{2}>", this.Title, value, this._isReleased), this.Namespace);
                    if (this.OnIsReleasedValidating(value))
                    {
                        cmd.PreValue = this._isReleased;
                        cmd.SetValue = value;
                        // Undo restores the stored previous value through the same
                        // changing/changed pair, so listeners see it as an ordinary change; it
                        // runs no validation and appends no further command.
                        cmd.UndoAction = delegate(object preVal)
                        {
                            this.OnBeforeIsReleasedChanged();
                            this._isReleased = (bool)preVal;
                            this.OnIsReleasedChanged();
                        };
                        cmd.RedoAction = delegate(object setVal)
                        {
                            this.OnBeforeIsReleasedChanged();
                            this._isReleased = (bool)setVal;
                            this.OnIsReleasedChanged();
                        };
                        // The new value is applied here directly, not by calling RedoAction, and
                        // the command is appended only after the change has been made and
                        // announced.
                        this.OnBeforeIsReleasedChanged();
                        this._isReleased = value;
                        this.OnIsReleasedChanged();
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        /// <summary>
        /// Validation of new value
        /// </summary>
        /// <param name="value">new value</param>
        /// <returns><c>true</c> if the new value is valid</returns>
        protected internal virtual bool OnIsReleasedValidating(bool value)
        {
            // The value is passed boxed; if no handler is attached, or none sets Cancel, the
            // change is accepted.
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            EventHandler<ValidatingEventArgs> handler = IsReleasedValidating;
            if (handler != null)
                handler(this, e);
            return !e.Cancel;
        }

        /// <summary>
        /// Event to validate the new value
        /// </summary>
        /// <remarks>One of the validation event handler has to set the Cancel to
        /// true if the new value is not valid.</remarks>
        public event EventHandler<ValidatingEventArgs> IsReleasedValidating;

        /// <summary>
        /// Raises the IsReleasedChanging event.
        /// </summary>
        protected internal virtual void OnBeforeIsReleasedChanged()
        {
            this.RaisePropertyChanging("IsReleased");
        }

        /// <summary>
        /// Notify that the value of the property has changed.
        /// </summary>
        /// <remarks>
        /// The event is not raised if the current value and the new value are the same.
        /// </remarks>
        public event EventHandler IsReleasedChanged;

        /// <summary>
        /// Raises the <see cref="IsReleasedChanged"/> event.
        /// </summary>
        /// <remarks>
        /// Raises the changed event. Updates the property grid and notify the
        /// associated root container if a root container is specified.
        /// </remarks>
        protected internal virtual void OnIsReleasedChanged()
        {
            EventHandler handler = IsReleasedChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
            this.RaisePropertyChanged("IsReleased", false);
            // Calls the base RefreshIcon directly, bypassing the CheckRefreshIcon gate in the
            // override below, so every released change refreshes the icon.
            base.RefreshIcon(false);
        }
        bool _enabled;

        /// <summary>
        /// Determines, if the trigger is enabled or not.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(false)]
        [ResourceDisplayName("TriggerSet.Enabled", null)]
        [ResourceDescription("TriggerSet.Enabled", null)]
        [ResourceCategory("Common", null)]
        public bool Enabled
        {
            get { return this._enabled; }
            set
            {
                if (this._enabled != value)
                {
                    // Same undoable pattern as IsReleased: validate, record old and new value with
                    // undo and redo delegates, apply, then append.
                    MeasurementCommand cmd = new MeasurementCommand(string.Format("{0}.Enabled <{1}->{2}>", this.Title, value, this._enabled), this.Namespace);
                    if (this.OnEnabledValidating(value))
                    {
                        cmd.PreValue = this._enabled;
                        cmd.SetValue = value;
                        cmd.UndoAction = delegate(object preVal)
                        {
                            this.OnBeforeEnabledChanged();
                            this._enabled = (bool)preVal;
                            this.OnEnabledChanged();
                        };
                        cmd.RedoAction = delegate(object setVal)
                        {
                            this.OnBeforeEnabledChanged();
                            this._enabled = (bool)setVal;
                            this.OnEnabledChanged();
                        };
                        this.OnBeforeEnabledChanged();
                        this._enabled = value;
                        this.OnEnabledChanged();
                        // The command goes to the shared UndoRedoManager instance only after the
                        // new value is in place.
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        /// <summary>
        /// Validation of new value
        /// </summary>
        /// <param name="value">new value</param>
        /// <returns><c>true</c> if the new value is valid</returns>
        protected internal virtual bool OnEnabledValidating(bool value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            EventHandler<ValidatingEventArgs> handler = EnabledValidating;
            if (handler != null)
                handler(this, e);
            return !e.Cancel;
        }

        /// <summary>
        /// Event to validate the  new value
        /// </summary>
        /// <remarks>One of the validation event handler has to set the Cancel to
        /// true if the new value is not valid.</remarks>
        public event EventHandler<ValidatingEventArgs> EnabledValidating;

        /// <summary>
        /// Raises the EnabledChanging event.
        /// </summary>
        protected internal virtual void OnBeforeEnabledChanged()
        {
            this.RaisePropertyChanging("Enabled");
        }

        /// <summary>
        /// Notify that the value of the property has changed.
        /// </summary>
        /// <remarks>
        /// The event is not raised if the current value and the new value are the same.
        /// </remarks>
        public event EventHandler EnabledChanged;

        /// <summary>
        /// Raises the <see cref="EnabledChanged"/> event.
        /// </summary>
        /// <remarks>
        /// Raises the changed event. Updates the property grid and notify the
        /// associated root container if a root container is specified.
        /// </remarks>
        protected internal virtual void OnEnabledChanged()
        {
            EventHandler handler = EnabledChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
            // Unlike OnIsReleasedChanged, no icon refresh follows, so enabling or disabling leaves
            // the icon unchanged.
            this.RaisePropertyChanged("Enabled", true);
        }

        /// <summary>
        /// Plain field with no validation, notification or undo command; it only affects how
        /// CreateIcon picks the icon.
        /// </summary>
        bool _isSilent;
        internal bool IsSilent
        {
            get { return this._isSilent; }
            set { this._isSilent = value; }
        }
        protected override void CreateIcon()
        {
            // In silent mode an existing icon is kept and green is assigned only when there is
            // none, so a released silent set never turns red here.
            if (IsSilent)
            {
                if (this.Icon == null)
                {
                    this.Icon = Properties.Resource.TriggerSingle_Green;
                }
            }
            else
            {
                // Outside silent mode the icon follows the released flag every time, red while
                // released and green otherwise.
                if (this.IsReleased)
                {
                    this.Icon = Properties.Resource.TriggerSingle_Red;
                }
                else
                {
                    this.Icon = Properties.Resource.TriggerSingle_Green;
                }
            }
        }

        /// <summary>
        /// Refreshes only when CheckRefreshIcon is set and returns true; with no delegate, no
        /// refresh happens at all.
        /// </summary>
        protected override void RefreshIcon(bool Recrusive = false)
        {
            if (this.CheckRefreshIcon != null)
            {
                if (this.CheckRefreshIcon())
                {
                    base.RefreshIcon(Recrusive);
                }
            }
        }

        /// <summary>Copy the attributes from a source object.</summary>
        /// <param name="org">The source object containg the attributes to copy.</param>
        protected override void _SetCopy(MeasurementMemberBase org)
        {
            // Base attributes are copied first; the four values then go through their setters, so
            // each differing value is validated, announced and appended as its own undo command.
            base._SetCopy(org);
            if (org is TriggerSet)
            {
                TriggerSet source = org as TriggerSet;
                this.Enabled = source.Enabled;
                // Copying a released source runs OnIsReleasedChanged, which refreshes the icon
                // through the base method.
                this.IsReleased = source.IsReleased;
                this.ClientTriggerHandle = source.ClientTriggerHandle;
                this.GroupHandle = source.GroupHandle;
            }
        }

        protected override void OnProjectStateChanged()
        {
            base.OnProjectStateChanged();
            // Relies on the order of ScopeViewState values: any state at or below Config resets
            // the released flag. Because the setter is used, this reset is itself validated,
            // recorded for undo and refreshes the icon.
            if (this.ScopeState <= ScopeViewState.Config)
            {
                this.IsReleased = false;
            }
        }

        /// <summary>
        /// Determines the property attributes for the TriggerSet
        /// </summary>
        /// <remarks>
        /// Hides <c>Comment</c> and <c>DisplayColor</c> and makes <c>Name</c> visible.
        /// </remarks>
        public override void UpdatePropertyAttributes()
        {
            base.UpdatePropertyAttributes();
            this.SetBrowsable(false, new string[] { "Comment", "DisplayColor" });
            this.SetBrowsable(true, new string[] { "Name" });
        }
        /// <summary>
        /// Holds the client trigger set; derived types react to its changes through the two hooks
        /// below.
        /// </summary>
        TcAdsScopeClientSingleTriggerSet _clientTriggerSet;
        protected TcAdsScopeClientSingleTriggerSet ClientTriggerSet
        {
            get { return this._clientTriggerSet; }
            set
            {
                if (this._clientTriggerSet != value)
                {
                    // The before hook runs only when there was a previous client trigger set, so
                    // the first assignment skips it; the changed hook runs on every real change,
                    // including a change to null.
                    if (this._clientTriggerSet != null)
                    {
                        this.OnBeforeClientTriggerSetChanged();
                    }
                    this._clientTriggerSet = value;
                    this.OnClientTriggerSetChanged();
                }
            }
        }

        /// <summary>
        /// Empty by default; derived types override these to detach from the old client trigger set
        /// and attach to the new one.
        /// </summary>
        protected virtual void OnBeforeClientTriggerSetChanged()
        {
        }
        protected virtual void OnClientTriggerSetChanged()
        {
        }

        /// <summary>
        /// Trigger sets always report false here, whatever their state.
        /// </summary>
        protected override bool ChangeAcquisitionContent
        {
            get { return false; }
        }

        /// <summary>
        /// Starts at uint.MaxValue, so any assignment of a different handle is a change that
        /// creates an undo command.
        /// </summary>
        uint _clientTriggerHandle = 0xFFFFFFFF;
        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategory("Common", null)]
        [Browsable(false)]
        public uint ClientTriggerHandle
        {
            get
            {
                return this._clientTriggerHandle;
            }
            set
            {
                if (this._clientTriggerHandle != value)
                {
                    // Same undoable pattern as the other properties; the command text again lists
                    // the new handle before the old one.
                    MeasurementCommand cmd = new MeasurementCommand(string.Format("{0}.ClientTriggerHandle <{1}->{2}>", this.Title, value, this._clientTriggerHandle), this.Namespace);
                    if (this.OnClientTriggerHandleValidating(value))
                    {
                        cmd.PreValue = this._clientTriggerHandle;
                        cmd.SetValue = value;
                        cmd.UndoAction = delegate(object preVal)
                        {
                            this.OnBeforeClientTriggerHandleChanged();
                            this._clientTriggerHandle = (uint)preVal;
                            this.OnClientTriggerHandleChanged();
                        };
                        cmd.RedoAction = delegate(object setVal)
                        {
                            this.OnBeforeClientTriggerHandleChanged();
                            this._clientTriggerHandle = (uint)setVal;
                            this.OnClientTriggerHandleChanged();
                        };
                        this.OnBeforeClientTriggerHandleChanged();
                        this._clientTriggerHandle = value;
                        this.OnClientTriggerHandleChanged();
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }


        /// <summary>
        /// Rejects a new handle only when a subscriber sets Cancel; with no subscribers every
        /// handle is accepted.
        /// </summary>
        protected internal virtual bool OnClientTriggerHandleValidating(uint value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            EventHandler<ValidatingEventArgs> handler = ClientTriggerHandleValidating;
            if (handler != null)
                handler(this, e);
            return !e.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> ClientTriggerHandleValidating;

        protected internal virtual void OnBeforeClientTriggerHandleChanged()
        {
            this.RaisePropertyChanging("ClientTriggerHandle");
        }

        public event EventHandler ClientTriggerHandleChanged;

        protected internal virtual void OnClientTriggerHandleChanged()
        {
            EventHandler handler = ClientTriggerHandleChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
            // Passes false as the second argument, as for IsReleased and GroupHandle, whereas
            // Enabled passes true.
            this.RaisePropertyChanged("ClientTriggerHandle", false);
        }

        /// <summary>
        /// Also starts at uint.MaxValue, the same initial value as ClientTriggerHandle.
        /// </summary>
        uint _GroupHandle = 0xFFFFFFFF;

        /// <summary>
        /// Handle of the trigger group.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(false)]
        [ResourceDisplayName("ChannelTriggerSet.GroupHandle", null)]
        [ResourceDescription("ChannelTriggerSet.GroupHandle", null)]
        [ResourceCategory("Common", null)]
        public uint GroupHandle
        {
            get { return this._GroupHandle; }
            set
            {
                if (this._GroupHandle != value)
                {
                    // Built before validation; it is appended only when the new handle passes
                    // validation and has been applied.
                    MeasurementCommand cmd = new MeasurementCommand(string.Format("{0}.GroupHandle <{1}->{2}>", this.Title, value, this._GroupHandle), this.Namespace);
                    if (this.OnGroupHandleValidating(value))
                    {
                        cmd.PreValue = this._GroupHandle;
                        cmd.SetValue = value;
                        // Undo and redo cast the boxed value back to uint, matching what PreValue
                        // and SetValue store.
                        cmd.UndoAction = delegate(object preVal)
                        {
                            this.OnBeforeGroupHandleChanged();
                            this._GroupHandle = (uint)preVal;
                            this.OnGroupHandleChanged();
                        };
                        cmd.RedoAction = delegate(object setVal)
                        {
                            this.OnBeforeGroupHandleChanged();
                            this._GroupHandle = (uint)setVal;
                            this.OnGroupHandleChanged();
                        };
                        this.OnBeforeGroupHandleChanged();
                        this._GroupHandle = value;
                        this.OnGroupHandleChanged();
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }


        protected internal virtual bool OnGroupHandleValidating(uint value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            EventHandler<ValidatingEventArgs> handler = GroupHandleValidating;
            if (handler != null)
                handler(this, e);
            return !e.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> GroupHandleValidating;

        protected internal virtual void OnBeforeGroupHandleChanged()
        {
            this.RaisePropertyChanging("GroupHandle");
        }

        public event EventHandler GroupHandleChanged;

        protected internal virtual void OnGroupHandleChanged()
        {
            EventHandler handler = GroupHandleChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
            // Raises no icon refresh; only the released flag updates the icon.
            this.RaisePropertyChanged("GroupHandle", false);
        }
    }
}
