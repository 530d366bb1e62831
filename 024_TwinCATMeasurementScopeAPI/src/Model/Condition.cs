/*
 * Defines an abstract base for a condition that tests a double against limits and is tied to a
 * reference acquisition interpreter. The settable properties share one pattern: a setter ignores
 * an equal value, asks an overridable validating hook, builds a MeasurementCommand with undo and
 * redo lambdas, applies the value between the before and after hooks, and then appends the command
 * to the shared UndoRedoManager. ReferenceAcquisitionInterpreter is the hub: when it changes, its
 * Guid is copied into InterpreterGUID, its events are subscribed, ReusedAcquisitionOrInterpreter
 * is updated, limits are recalculated and ClientChannel is refreshed. Compare(double) calls the
 * derived CompareInternal and caches the result in LastCompare, which ICondition.Value returns.
 * Derived classes supply CompareInternal and CalculateInternalLimits.
 */
namespace TwinCAT.Measurement.Scope.API.Model
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Linq;
    using TwinCAT.Measurement.Scope.API.Converter;
    using TwinCAT.Measurement.Scope.API.Properties;
    using TwinCAT.Scope2.Communications;
    using TwinCAT.Scope2.ScopeClient;

    /// <summary>
    /// Derived types must implement CompareInternal, which produces the boolean result, and
    /// CalculateInternalLimits, which the base calls whenever Enabled, the reference interpreter,
    /// or its offset or scale changes.
    /// </summary>
    public abstract class Condition : ScopeMemberContainerBase, ICondition, IAcquisitionInterpreterRefencer
    {
        /// <summary>
        /// Enabled is assigned through its setter. The field starts false, so the assignment builds
        /// a command and appends it to the shared undo manager. It also runs OnEnabledChanged,
        /// which calls the abstract CalculateInternalLimits on the derived instance before the
        /// derived constructor body has run.
        /// </summary>
        public Condition()
        {
            this.Enabled = true;
            this.Name = Resource.Condition_Condition_Condition;
            this.SortPriority = 10;
            this.Suffix = ".svcon";
            this.HelpString = "ScopeView_DynamicStyle";
        }
        /// <summary>
        /// Only the base copy constructor runs here. The defaults set by the parameterless
        /// constructor (Enabled, Name, SortPriority, Suffix, HelpString) are not applied on this
        /// path.
        /// </summary>
        public Condition(Condition org) : base(org)
        {
        }

        /// <summary>
        /// Hides a base member of the same name. It is raised only from RaiseRefreshDisplay, so
        /// subscribers never hear from a disabled condition.
        /// </summary>
        public new event EventHandler RefreshDisplay;
        ClientChannel _clientChannel;
        /// <summary>
        /// Holds the channel resolved by refreshClientChannel. ClientChannelChanged fires only when
        /// the stored reference actually differs, so repeated refreshes that find the same channel
        /// stay silent.
        /// </summary>
        internal ClientChannel ClientChannel
        {
            get
            {
                return this._clientChannel;
            }
            set
            {
                if (this._clientChannel != value)
                {
                    this._clientChannel = value;
                    this.ClientChannelChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }
        internal event EventHandler ClientChannelChanged;
        /// <summary>
        /// Prefers the reference interpreter's own ScopeClientChannel and falls back to that of its
        /// acquisition. When the reference is null, or neither source has a channel, ClientChannel
        /// keeps its previous value rather than being cleared.
        /// </summary>
        private void refreshClientChannel()
        {
            if (this.ReferenceAcquisitionInterpreter != null)
            {
                if (this.ReferenceAcquisitionInterpreter.ScopeClientChannel != null)
                    this.ClientChannel = this.ReferenceAcquisitionInterpreter.ScopeClientChannel;
                else if (this.ReferenceAcquisitionInterpreter.Acquisition != null)
                    this.ClientChannel = this.ReferenceAcquisitionInterpreter.Acquisition.ScopeClientChannel;
            }
        }

        bool _LastCompare;
        /// <summary>
        /// Holds the result of the most recent Compare(double) call. ICondition.Value reads it, so
        /// that value is stale until Compare runs again.
        /// </summary>
        internal bool LastCompare
        {
            get
            {
                return this._LastCompare;
            }
            set
            {
                if (value != this._LastCompare)
                {
                    this._LastCompare = value;
                }
            }
        }


        /// <summary>
        /// Marked XmlIgnore, so XML serialization does not store it. It is rebuilt at runtime from
        /// the reference interpreter, from added sub-members or by linking.
        /// </summary>
        Guid _reusedAcquisitionOrInterpreter;
        [TwinCAT.Measurement.ProjectBase.Visible(true)]
        [Browsable(true)]
        [TypeConverter(typeof(AcquisitionAndInterpreterConverter))]
        [ResourceCategory("DynamicStyle",Type=typeof(Resource))]
        [ResourceDisplayName("Condition.UsedData", Type = typeof(Resource))]
        [ResourceDescription("Condition.UsedData", Type = typeof(Resource))]
        [RefreshProperties(RefreshProperties.All)]
        [System.Xml.Serialization.XmlIgnore]
        public Guid ReusedAcquisitionOrInterpreter
        {
            get
            {
                return this._reusedAcquisitionOrInterpreter;
            }
            set
            {
                if (this._reusedAcquisitionOrInterpreter != value)
                {
                    // The command text records the new and old values. The command is created
                    // before validation but is appended only when validation passes.
                    TwinCAT.Measurement.ProjectBase.MeasurementCommand command = new TwinCAT.Measurement.ProjectBase.MeasurementCommand($"{this.Title}.ReusedAcquisitionOrInterpreter <{value}->{this._reusedAcquisitionOrInterpreter}>", this.Namespace);

                    // Validation may itself redirect the property to another Guid and return
                    // false. In that case this outer call changes nothing further and appends no
                    // command.
                    if (this.OnReusedAcquisitionOrInterpreterValidating(value))
                    {
                        command.PreValue = this._reusedAcquisitionOrInterpreter;
                        command.SetValue = value;
                        command.UndoAction = (object preVal) =>
                        {
                            this.OnBeforeReusedAcquisitionOrInterpreterChanged();
                            this._reusedAcquisitionOrInterpreter = (System.Guid)preVal;
                            this.OnReusedAcquisitionOrInterpreterChanged();
                        };

                        command.RedoAction = delegate (object setVal)
                        {
                            this.OnBeforeReusedAcquisitionOrInterpreterChanged();
                            this._reusedAcquisitionOrInterpreter = (System.Guid)setVal;
                            this.OnReusedAcquisitionOrInterpreterChanged();
                        };

                        // Order matters. PropertyChanging is raised before the field is written
                        // and PropertyChanged after it, and the command is appended last, so the
                        // undo history holds only changes that were applied.
                        var preVal = this.ReusedAcquisitionOrInterpreter;
                        this.OnBeforeReusedAcquisitionOrInterpreterChanged();
                        this._reusedAcquisitionOrInterpreter = value;
                        this.OnReusedAcquisitionOrInterpreterChanged();
                        TwinCAT.Measurement.ProjectBase.UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }
        /// <summary>
        /// User to validate a new value for <see cref="ReusedAcquisitionOrInterpreter"/> property.
        /// This method is called by the <see cref="ReusedAcquisitionOrInterpreter"/> property setter before the value is set. Overrides should call base method.
        /// </summary>
        /// <param name="value">new value</param>
        /// <returns>true = continue setting new value;false = cancel operation</returns>
        protected internal virtual bool OnReusedAcquisitionOrInterpreterValidating(Guid value)
        {
            // When the value is the Guid of an interpreter owned as a sub-member, the property is
            // set to that interpreter's AcquisitionGUID instead and this call is cancelled. For
            // example, setting owned interpreter Guid A whose AcquisitionGUID is B stores B, not
            // A. That nested set validates B in turn and reaches the event only when B is not such
            // a sub-member.
            AcquisitionInterpreter ai = this.subMember.OfType<AcquisitionInterpreter>().FirstOrDefault(x => x.Guid == value);
            if (ai != null)
            {
                this.ReusedAcquisitionOrInterpreter = ai.AcquisitionGUID;
                return false;
            }
            // Subscribers to ReusedAcquisitionOrInterpreterValidating can veto the change by
            // setting Cancel.
            var vea = new TwinCAT.Measurement.ProjectBase.ValidatingEventArgs(value);
            this.ReusedAcquisitionOrInterpreterValidating?.Invoke(this, vea);
            return !vea.Cancel;
        }
        /// <summary>
        /// Occurs when the <see cref="ReusedAcquisitionOrInterpreter"/> is validating.
        /// </summary>
        public event EventHandler<TwinCAT.Measurement.ProjectBase.ValidatingEventArgs> ReusedAcquisitionOrInterpreterValidating;
        /// <summary>
        /// Called by the <see cref="ReusedAcquisitionOrInterpreter"/> property setter before value is change to new value. Overrides should call base method.
        /// </summary>
        protected internal virtual void OnBeforeReusedAcquisitionOrInterpreterChanged()
        {
            // Raises only the generic PropertyChanging notification. No subscriptions depend on
            // this value.
            this.RaisePropertyChanging(nameof(this.ReusedAcquisitionOrInterpreter));
        }
        /// <summary>
        /// Occurs after <see cref="ReusedAcquisitionOrInterpreter"/> has new value.
        /// </summary>
        public event EventHandler ReusedAcquisitionOrInterpreterChanged;
        /// <summary>
        /// Called by the <see cref="ReusedAcquisitionOrInterpreter"/> property setter after value has new value. Overrides should call base method.
        /// </summary>
        protected internal virtual void OnReusedAcquisitionOrInterpreterChanged()
        {
            // The dedicated event fires before the generic PropertyChanged notification.
            this.ReusedAcquisitionOrInterpreterChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged(nameof(this.ReusedAcquisitionOrInterpreter), true);
        }

        AcquisitionInterpreter _ReferenceAcquisitionInterpreter;
        [Browsable(false)]
        [ResourceCategory("Common",Type=typeof(Resource))]
        [ResourceDisplayName("Condition.ReferenceAcquisition", Type = typeof(Resource))]
        [ResourceDescription("Condition.ReferenceAcquisition", Type = typeof(Resource))]
        [ReadOnly(false)]
        [RefreshProperties(RefreshProperties.All)]
        [System.Xml.Serialization.XmlIgnore]
        public AcquisitionInterpreter ReferenceAcquisitionInterpreter
        {
            get
            {
                return this._ReferenceAcquisitionInterpreter;
            }
            set
            {
                if (this._ReferenceAcquisitionInterpreter != value)
                {
                    // The command text records the new and old values. It is appended only when
                    // OnReferenceAcquisitionInterpreterValidating allows the change.
                    TwinCAT.Measurement.ProjectBase.MeasurementCommand command = new TwinCAT.Measurement.ProjectBase.MeasurementCommand($"{this.Title}.ReferenceAcquisitionInterpreter <{value}->{this._ReferenceAcquisitionInterpreter}>", this.Namespace);

                    if (this.OnReferenceAcquisitionInterpreterValidating(value))
                    {
                        command.PreValue = this._ReferenceAcquisitionInterpreter;
                        command.SetValue = value;
                        // Undo and redo always call the before hook, even when the reference being
                        // replaced is null. The direct assignment path below skips the hook in
                        // that case.
                        command.UndoAction = (object preVal) =>
                        {
                            this.OnBeforeReferenceAcquisitionInterpreterChanged();
                            this._ReferenceAcquisitionInterpreter = (TwinCAT.Measurement.Scope.API.Model.AcquisitionInterpreter)preVal;
                            this.OnReferenceAcquisitionInterpreterChanged();
                        };

                        command.RedoAction = delegate (object setVal)
                        {
                            this.OnBeforeReferenceAcquisitionInterpreterChanged();
                            this._ReferenceAcquisitionInterpreter = (TwinCAT.Measurement.Scope.API.Model.AcquisitionInterpreter)setVal;
                            this.OnReferenceAcquisitionInterpreterChanged();
                        };

                        var preVal = this.ReferenceAcquisitionInterpreter;
                        // When the old reference is null, the before hook is skipped. The first
                        // assignment therefore raises neither
                        // ReferenceAcquisitionInterpreterChanging nor PropertyChanging, and
                        // nothing is unsubscribed or removed.
                        if (this._ReferenceAcquisitionInterpreter != null)
                            this.OnBeforeReferenceAcquisitionInterpreterChanged();
                        this._ReferenceAcquisitionInterpreter = value;
                        // The after hook also sets InterpreterGUID and
                        // ReusedAcquisitionOrInterpreter. Each of those is its own undoable change
                        // and is appended before this command.
                        this.OnReferenceAcquisitionInterpreterChanged();
                        TwinCAT.Measurement.ProjectBase.UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }
        /// <summary>
        /// User to validate a new value for <see cref="ReferenceAcquisitionInterpreter"/> property.
        /// This method is called by the <see cref="ReferenceAcquisitionInterpreter"/> property setter before the value is set. Overrides should call base method.
        /// </summary>
        /// <param name="value">new value</param>
        /// <returns>true = continue setting new value;false = cancel operation</returns>
        protected internal virtual bool OnReferenceAcquisitionInterpreterValidating(AcquisitionInterpreter value)
        {
            // Unlike the Guid-based validation of ReusedAcquisitionOrInterpreter, this hook does
            // no redirection. It only lets ReferenceAcquisitionInterpreterValidating subscribers
            // cancel.
            var vea = new TwinCAT.Measurement.ProjectBase.ValidatingEventArgs(value);
            this.ReferenceAcquisitionInterpreterValidating?.Invoke(this, vea);
            return !vea.Cancel;
        }
        /// <summary>
        /// Occurs when the <see cref="ReferenceAcquisitionInterpreter"/> is validating.
        /// </summary>
        public event EventHandler<TwinCAT.Measurement.ProjectBase.ValidatingEventArgs> ReferenceAcquisitionInterpreterValidating;
        /// <summary>
        /// Event raised when <see cref="ReferenceAcquisitionInterpreter"/> is begin changed.
        /// </summary>
        public event EventHandler ReferenceAcquisitionInterpreterChanging;
        /// <summary>
        /// Called by the <see cref="ReferenceAcquisitionInterpreter"/> property setter before value is change to new value. Overrides should call base method.
        /// </summary>
        protected internal virtual void OnBeforeReferenceAcquisitionInterpreterChanged()
        {
            // Detaches exactly the handlers attached in OnReferenceAcquisitionInterpreterChanged,
            // including the one on the old acquisition. Without this, the replaced interpreter
            // would keep triggering refreshes and channel updates on this condition.
            if (this.ReferenceAcquisitionInterpreter != null)
            {
                this.ReferenceAcquisitionInterpreter.OffsetResultChanged -= this.RefAI_OffsetResultChanged;
                this.ReferenceAcquisitionInterpreter.ScaleResultChanged -= this.RefAI_ScaleResultChanged;
                this.ReferenceAcquisitionInterpreter.ScopeClientChannelChanged -= this.ReferenceAcquisitionInterpreter_ScopeClientChannelChanged;
                this.ReferenceAcquisitionInterpreter.AcquisitionChanged -= this.ReferenceAcquisitionInterpreter_AcquisitionChanged;
                this.ReferenceAcquisitionInterpreter.BeforeAcquisitionChanged -= this.ReferenceAcquisitionInterpreter_BeforeAcquisitionChanged;
                if (this.ReferenceAcquisitionInterpreter.Acquisition != null)
                {
                    this.ReferenceAcquisitionInterpreter.Acquisition.ScopeClientChannelChanged -= this.Acq_ScopeClientChannelChanged;
                }
            }
            // Changing listeners see the old reference still in place, because the field is
            // written only after this hook returns.
            this.ReferenceAcquisitionInterpreterChanging?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanging(nameof(this.ReferenceAcquisitionInterpreter));
            // Removes the outgoing interpreter from this container's members when validation of
            // the current InterpreterGUID is not cancelled and Contains reports the interpreter.
            // This drops an owned interpreter when it stops being the reference.
            if (this.OnInterpreterGUIDValidating(this.InterpreterGUID) && this.Contains(this.ReferenceAcquisitionInterpreter, false))
                this.RemoveMember(this.ReferenceAcquisitionInterpreter);
        }
        /// <summary>
        /// Occurs after <see cref="ReferenceAcquisitionInterpreter"/> has new value.
        /// </summary>
        public event EventHandler ReferenceAcquisitionInterpreterChanged;
        /// <summary>
        /// Called by the <see cref="ReferenceAcquisitionInterpreter"/> property setter after value has new value. Overrides should call base method.
        /// </summary>
        protected internal virtual void OnReferenceAcquisitionInterpreterChanged()
        {
            if (this.ReferenceAcquisitionInterpreter != null)
            {
                // InterpreterGUID is set through its setter, so it raises its own events and
                // appends its own undo command ahead of the reference command.
                this.InterpreterGUID = this.ReferenceAcquisitionInterpreter.Guid;
                // A change to the reference interpreter's offset or scale triggers
                // RaiseRefreshDisplay, which recalculates limits while the condition is enabled.
                this.ReferenceAcquisitionInterpreter.OffsetResultChanged += this.RefAI_OffsetResultChanged;
                this.ReferenceAcquisitionInterpreter.ScaleResultChanged += this.RefAI_ScaleResultChanged;
                // For an owned interpreter, ReusedAcquisitionOrInterpreter points at its
                // acquisition, and stays unchanged when that acquisition is null. For an external
                // interpreter it points at the interpreter itself. Passing an owned interpreter's
                // own Guid would be redirected anyway by
                // OnReusedAcquisitionOrInterpreterValidating.
                if (this.subMember.Contains(this.ReferenceAcquisitionInterpreter))
                {
                    if (this.ReferenceAcquisitionInterpreter.Acquisition != null)
                    {
                        this.ReusedAcquisitionOrInterpreter = this.ReferenceAcquisitionInterpreter.Acquisition.Guid;
                    }
                }
                else
                {

                    this.ReusedAcquisitionOrInterpreter = this.ReferenceAcquisitionInterpreter.Guid;
                }
                // These three subscriptions, plus the acquisition channel subscription below, keep
                // ClientChannel current when the interpreter's channel or acquisition changes.
                this.ReferenceAcquisitionInterpreter.ScopeClientChannelChanged += this.ReferenceAcquisitionInterpreter_ScopeClientChannelChanged;
                this.ReferenceAcquisitionInterpreter.AcquisitionChanged += this.ReferenceAcquisitionInterpreter_AcquisitionChanged;
                this.ReferenceAcquisitionInterpreter.BeforeAcquisitionChanged += this.ReferenceAcquisitionInterpreter_BeforeAcquisitionChanged;
                if (this.ReferenceAcquisitionInterpreter.Acquisition != null)
                {
                    this.ReferenceAcquisitionInterpreter.Acquisition.ScopeClientChannelChanged += this.Acq_ScopeClientChannelChanged;
                }
            }
            else
                this.InterpreterGUID = Guid.Empty;
            // Runs for both a new reference and a cleared one, before the change events, so
            // listeners observe limits that already match the new reference.
            this.CalculateInternalLimits();
            this.ReferenceAcquisitionInterpreterChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged(nameof(this.ReferenceAcquisitionInterpreter), false);
            // Runs last, after all subscriptions exist, so the channel reflects the new
            // reference's current state.
            this.refreshClientChannel();
        }

        Guid _InterpreterGUID;
        [Browsable(false)]
        [ResourceCategory("Misc",Type=typeof(Resource))]
        [ResourceDisplayName("Condition.InterpreterGUID", Type = typeof(Resource))]
        [ResourceDescription("Condition.InterpreterGUID", Type = typeof(Resource))]
        [ReadOnly(false)]
        [RefreshProperties(RefreshProperties.All)]
        public Guid InterpreterGUID
        {
            get
            {
                return this._InterpreterGUID;
            }
            set
            {
                if (this._InterpreterGUID != value)
                {
                    // The command text records the new and old values. The command is appended
                    // only if InterpreterGUID validation succeeds.
                    TwinCAT.Measurement.ProjectBase.MeasurementCommand command = new TwinCAT.Measurement.ProjectBase.MeasurementCommand($"{this.Title}.InterpreterGUID <{value}->{this._InterpreterGUID}>", this.Namespace);

                    if (this.OnInterpreterGUIDValidating(value))
                    {
                        command.PreValue = this._InterpreterGUID;
                        command.SetValue = value;
                        command.UndoAction = (object preVal) =>
                        {
                            this.OnBeforeInterpreterGUIDChanged();
                            this._InterpreterGUID = (System.Guid)preVal;
                            this.OnInterpreterGUIDChanged();
                        };

                        command.RedoAction = delegate (object setVal)
                        {
                            this.OnBeforeInterpreterGUIDChanged();
                            this._InterpreterGUID = (System.Guid)setVal;
                            this.OnInterpreterGUIDChanged();
                        };

                        var preVal = this.InterpreterGUID;
                        this.OnBeforeInterpreterGUIDChanged();
                        this._InterpreterGUID = value;
                        this.OnInterpreterGUIDChanged();
                        TwinCAT.Measurement.ProjectBase.UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }
        /// <summary>
        /// User to validate a new value for <see cref="InterpreterGUID"/> property.
        /// This method is called by the <see cref="InterpreterGUID"/> property setter before the value is set. Overrides should call base method.
        /// </summary>
        /// <param name="value">new value</param>
        /// <returns>true = continue setting new value;false = cancel operation</returns>
        protected internal virtual bool OnInterpreterGUIDValidating(Guid value)
        {
            // A subscriber that cancels here also prevents
            // OnBeforeReferenceAcquisitionInterpreterChanged from removing the old interpreter,
            // because that hook reuses this validation.
            var vea = new TwinCAT.Measurement.ProjectBase.ValidatingEventArgs(value);
            this.InterpreterGUIDValidating?.Invoke(this, vea);
            return !vea.Cancel;
        }
        /// <summary>
        /// Occurs when the <see cref="InterpreterGUID"/> is validating.
        /// </summary>
        public event EventHandler<TwinCAT.Measurement.ProjectBase.ValidatingEventArgs> InterpreterGUIDValidating;
        /// <summary>
        /// Called by the <see cref="InterpreterGUID"/> property setter before value is change to new value. Overrides should call base method.
        /// </summary>
        protected internal virtual void OnBeforeInterpreterGUIDChanged()
        {
            // Only a PropertyChanging notification is raised. The Guid alone does not update
            // ReferenceAcquisitionInterpreter; RefreshGUIDReferences resolves it when the
            // reference is null.
            this.RaisePropertyChanging(nameof(this.InterpreterGUID));
        }
        /// <summary>
        /// Occurs after <see cref="InterpreterGUID"/> has new value.
        /// </summary>
        public event EventHandler InterpreterGUIDChanged;
        /// <summary>
        /// Called by the <see cref="InterpreterGUID"/> property setter after value has new value. Overrides should call base method.
        /// </summary>
        protected internal virtual void OnInterpreterGUIDChanged()
        {
            this.InterpreterGUIDChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged(nameof(this.InterpreterGUID), true);
        }

        bool _Enabled;
        [Browsable(true)]
        [ResourceCategory("DynamicStyle",Type=typeof(Resource))]
        [ResourceDisplayName("Condition.Enabled", Type = typeof(Resource))]
        [ResourceDescription("Condition.Enabled", Type = typeof(Resource))]
        [ReadOnly(false)]
        [RefreshProperties(RefreshProperties.All)]
        public bool Enabled
        {
            get
            {
                return this._Enabled;
            }
            set
            {
                if (this._Enabled != value)
                {
                    // The command text records the new and old values. The command is appended
                    // only when OnEnabledValidating allows the change.
                    TwinCAT.Measurement.ProjectBase.MeasurementCommand command = new TwinCAT.Measurement.ProjectBase.MeasurementCommand($"{this.Title}.Enabled <{value}->{this._Enabled}>", this.Namespace);

                    if (this.OnEnabledValidating(value))
                    {
                        command.PreValue = this._Enabled;
                        command.SetValue = value;
                        command.UndoAction = (object preVal) =>
                        {
                            this.OnBeforeEnabledChanged();
                            this._Enabled = (System.Boolean)preVal;
                            this.OnEnabledChanged();
                        };

                        command.RedoAction = delegate (object setVal)
                        {
                            this.OnBeforeEnabledChanged();
                            this._Enabled = (System.Boolean)setVal;
                            this.OnEnabledChanged();
                        };

                        // PropertyChanging is raised before the field write and change
                        // notifications after it, then the command is appended so undo can restore
                        // the old state.
                        var preVal = this.Enabled;
                        this.OnBeforeEnabledChanged();
                        this._Enabled = value;
                        this.OnEnabledChanged();
                        TwinCAT.Measurement.ProjectBase.UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }
        /// <summary>
        /// User to validate a new value for <see cref="Enabled"/> property.
        /// This method is called by the <see cref="Enabled"/> property setter before the value is set. Overrides should call base method.
        /// </summary>
        /// <param name="value">new value</param>
        /// <returns>true = continue setting new value;false = cancel operation</returns>
        protected internal virtual bool OnEnabledValidating(bool value)
        {
            // EnabledValidating subscribers can block the toggle, including the one issued from
            // the SwitchEnabeld menu command.
            var vea = new TwinCAT.Measurement.ProjectBase.ValidatingEventArgs(value);
            this.EnabledValidating?.Invoke(this, vea);
            return !vea.Cancel;
        }
        /// <summary>
        /// Occurs when the <see cref="Enabled"/> is validating.
        /// </summary>
        public event EventHandler<TwinCAT.Measurement.ProjectBase.ValidatingEventArgs> EnabledValidating;
        /// <summary>
        /// Called by the <see cref="Enabled"/> property setter before value is change to new value. Overrides should call base method.
        /// </summary>
        protected internal virtual void OnBeforeEnabledChanged()
        {
            this.RaisePropertyChanging(nameof(this.Enabled));
        }
        /// <summary>
        /// Occurs after <see cref="Enabled"/> has new value.
        /// </summary>
        public event EventHandler EnabledChanged;
        /// <summary>
        /// Called by the <see cref="Enabled"/> property setter after value has new value. Overrides should call base method.
        /// </summary>
        protected internal virtual void OnEnabledChanged()
        {
            // After a toggle the icon is refreshed and limits are recalculated before any listener
            // is told. Undo and redo repeat these steps through the same hook.
            this.RefreshIcon(false);
            this.CalculateInternalLimits();
            this.EnabledChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged(nameof(this.Enabled), true);
        }

        bool _useChannelData;
        [Browsable(false)]
        [TwinCAT.Measurement.ProjectBase.Visible(false)]
        [System.Xml.Serialization.XmlIgnore]
        [RefreshProperties(RefreshProperties.All)]
        public bool UseChannelData { 
            get
            {
                return _useChannelData;
            }
            set
            {
                if (this._useChannelData != value)
                {
                    // The command text records the new and old values. The command is appended
                    // only when OnUseChannelDataValidating allows the change.
                    TwinCAT.Measurement.ProjectBase.MeasurementCommand command = new TwinCAT.Measurement.ProjectBase.MeasurementCommand($"{this.Title}.UseChannelData <{value}->{this._useChannelData}>", this.Namespace);

                    if (this.OnUseChannelDataValidating(value))
                    {
                        command.PreValue = this._useChannelData;
                        command.SetValue = value;
                        command.UndoAction = (object preVal) =>
                        {
                            this.OnBeforeUseChannelDataChanged();
                            this._useChannelData = (System.Boolean)preVal;
                            this.OnUseChannelDataChanged();
                        };

                        command.RedoAction = delegate (object setVal)
                        {
                            this.OnBeforeUseChannelDataChanged();
                            this._useChannelData = (System.Boolean)setVal;
                            this.OnUseChannelDataChanged();
                        };

                        var preVal = this.UseChannelData;
                        this.OnBeforeUseChannelDataChanged();
                        this._useChannelData = value;
                        this.OnUseChannelDataChanged();
                        TwinCAT.Measurement.ProjectBase.UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }
        /// <summary>
        /// User to validate a new value for <see cref="UseChannelData"/> property.
        /// This method is called by the <see cref="UseChannelData"/> property setter before the value is set. Overrides should call base method.
        /// </summary>
        /// <param name="value">new value</param>
        /// <returns>true = continue setting new value;false = cancel operation</returns>
        protected internal virtual bool OnUseChannelDataValidating(bool value)
        {
            var vea = new TwinCAT.Measurement.ProjectBase.ValidatingEventArgs(value);
            // Cancel is reset explicitly before handlers run, so the change proceeds unless a
            // subscriber vetoes it.
            vea.Cancel = false;
            this.UseChannelDataValidating?.Invoke(this, vea);
            return !vea.Cancel;
        }
        /// <summary>
        /// Occurs when the <see cref="UseChannelData"/> is validating.
        /// </summary>
        public event EventHandler<TwinCAT.Measurement.ProjectBase.ValidatingEventArgs> UseChannelDataValidating;
        /// <summary>
        /// Called by the <see cref="UseChannelData"/> property setter before value is change to new value. Overrides should call base method.
        /// </summary>
        protected internal virtual void OnBeforeUseChannelDataChanged()
        {
            this.RaisePropertyChanging(nameof(this.UseChannelData));
        }
        /// <summary>
        /// Occurs after <see cref="UseChannelData"/> has new value.
        /// </summary>
        public event EventHandler UseChannelDataChanged;
        /// <summary>
        /// Called by the <see cref="UseChannelData"/> property setter after value has new value. Overrides should call base method.
        /// </summary>
        protected internal virtual void OnUseChannelDataChanged()
        {
            this.UseChannelDataChanged?.Invoke(this, EventArgs.Empty);
            // Nothing else is recomputed here. Code that reads UseChannelData, such as
            // UpdatePropertyAttributes, must be invoked separately to reflect the new value.
            this.RaisePropertyChanged(nameof(this.UseChannelData), false);
        }
        /// <summary>
        /// When the condition is disabled, neither the limits are recalculated nor RefreshDisplay
        /// raised. Offset and scale changes are therefore not reflected until the next
        /// recalculation, for example when Enabled is set back to true.
        /// </summary>
        protected virtual void RaiseRefreshDisplay()
        {
            if (this.Enabled)
            {
                this.CalculateInternalLimits();
                this.RefreshDisplay?.Invoke(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Applies the operator with value on the left and Threshold on the right. Equal and
        /// Different use exact double equality. If either operand is NaN, only Different returns
        /// true. An operator outside the six cases yields false.
        /// </summary>
        protected bool Compare(double value, double Threshold, CompareOperators Operator)
        {
            switch (Operator)
            {
                case CompareOperators.Smaller:
                    return value < Threshold;
                case CompareOperators.SmallerOrEqual:
                    return value <= Threshold;
                case CompareOperators.Equal:
                    return value == Threshold;
                case CompareOperators.Different:
                    return value != Threshold;
                case CompareOperators.BiggerOrEqual:
                    return value >= Threshold;
                case CompareOperators.Bigger:
                    return value > Threshold;
                default:
                    return false;
            }
        }
        /// <summary>
        /// Gives the operator that keeps the result when the operands are swapped. For example, 3
        /// Smaller 5 is true and 5 Bigger 3 is also true. Equal and Different are symmetric and map
        /// to themselves. Any other value maps to Smaller.
        /// </summary>
        protected virtual CompareOperators SwitchDirection(CompareOperators BaseValue)
        {
            switch (BaseValue)
            {
                case CompareOperators.Smaller:
                    return CompareOperators.Bigger;
                case CompareOperators.SmallerOrEqual:
                    return CompareOperators.BiggerOrEqual;
                case CompareOperators.Equal:
                    return CompareOperators.Equal;
                case CompareOperators.Different:
                    return CompareOperators.Different;
                case CompareOperators.BiggerOrEqual:
                    return CompareOperators.SmallerOrEqual;
                case CompareOperators.Bigger:
                    return CompareOperators.Smaller;
                default:
                    return CompareOperators.Smaller;
            }
        }
        internal virtual bool Compare(double value)
        {
            // The assignment expression stores the derived result in LastCompare and also returns
            // it, so every evaluation updates ICondition.Value.
            return this.LastCompare = this.CompareInternal(value);
        }
        protected abstract bool CompareInternal(double value);
        protected abstract void CalculateInternalLimits();
        /// <summary>
        /// After loading, resolves the stored InterpreterGUID to an object only when no reference
        /// is set yet and the dictionary has that key. An entry that is not an
        /// AcquisitionInterpreter makes the explicit cast throw InvalidCastException.
        /// </summary>
        protected override void RefreshGUIDReferences(System.Collections.Generic.Dictionary<Guid, TwinCAT.Measurement.ProjectBase.MeasurementMemberBase> keyValuePairs)
        {
            base.RefreshGUIDReferences(keyValuePairs);
            if (this.ReferenceAcquisitionInterpreter == null && this.InterpreterGUID != Guid.Empty && keyValuePairs.ContainsKey(this.InterpreterGUID))
            {
                // Assigning through the setter runs the full change path: subscriptions,
                // ReusedAcquisitionOrInterpreter update, limit recalculation, channel refresh and
                // an undo command.
                this.ReferenceAcquisitionInterpreter = (AcquisitionInterpreter)keyValuePairs[InterpreterGUID];
            }
        }
        public override TwinCAT.Measurement.ProjectBase.MenuCommand[] GetCommands()
        {
            var baseComm = new System.Collections.Generic.List<TwinCAT.Measurement.ProjectBase.MenuCommand>(base.GetCommands());
            // Adds a toggle that casts its argument to bool and assigns Enabled through the
            // undoable setter. The current Enabled value is passed as the initial state.
            baseComm.Add(new TwinCAT.Measurement.ProjectBase.MenuCommand("SwitchEnabeld", o => { this.Enabled = (bool)o; }, true, true, this.Enabled));
            return baseComm.ToArray();
        }
        /// <summary>
        /// Offers a link only for an Acquisition in the same namespace whose data type is not an
        /// image, or for any AcquisitionInterpreter in the same namespace. Every other element, and
        /// every element from another namespace, returns None.
        /// </summary>
        protected override TwinCAT.Measurement.ProjectBase.InteractionType _PrepaireInteraction(object Element, uint KeyState)
        {
            if (Element is Acquisition acq)
            {
                if (acq.Namespace == this.Namespace && !acq.DataType.IsImage())
                {
                    return TwinCAT.Measurement.ProjectBase.InteractionType.Link;
                }
                return TwinCAT.Measurement.ProjectBase.InteractionType.None;
            }
            if (Element is AcquisitionInterpreter ai)
            {
                if (ai.Namespace == this.Namespace)
                    return TwinCAT.Measurement.ProjectBase.InteractionType.Link;
                else
                    return TwinCAT.Measurement.ProjectBase.InteractionType.None;
            }
            return TwinCAT.Measurement.ProjectBase.InteractionType.None;
        }
        /// <summary>
        /// Tries each dropped member in turn and stops at the first one whose Guid is actually
        /// stored after validation. A rejected or redirected Guid moves on to the next element. An
        /// image acquisition ends the loop at once instead of being skipped. Non-member items are
        /// ignored.
        /// </summary>
        protected override void _Link(System.Collections.Generic.List<object> Elements)
        {
            foreach (var item in Elements)
            {
                if (item is TwinCAT.Measurement.ProjectBase.MeasurementMemberBase mm)
                {
                    if (mm is Acquisition acq)
                    {
                        if (acq.DataType.IsImage())
                            return;
                        this.ReusedAcquisitionOrInterpreter = mm.Guid;
                        if (this.ReusedAcquisitionOrInterpreter == mm.Guid)
                            return;
                    }
                    else
                    {
                        this.ReusedAcquisitionOrInterpreter = mm.Guid;
                        if (this.ReusedAcquisitionOrInterpreter == mm.Guid)
                            return;
                    }
                }
            }
        }
        /// <summary>
        /// Copies the flags and the stored InterpreterGUID, but not the
        /// ReferenceAcquisitionInterpreter object itself. Each assignment goes through the undoable
        /// setters and their validation.
        /// </summary>
        protected override void _SetCopy(TwinCAT.Measurement.ProjectBase.MeasurementMemberBase org)
        {
            base._SetCopy(org);
            if (org is Condition c)
            {
                this.Enabled = c.Enabled;
                this.InterpreterGUID = c.InterpreterGUID;
                this.UseChannelData = c.UseChannelData;
            }
        }
        public override void UpdatePropertyAttributes()
        {
            base.UpdatePropertyAttributes();
            this.SetBrowsable(true, nameof(this.Name));
            // ReusedAcquisitionOrInterpreter is shown in the property grid only while
            // UseChannelData is false. Name is forced visible whatever the base decided.
            this.SetBrowsable(!this.UseChannelData, nameof(this.ReusedAcquisitionOrInterpreter));
        }
        /// <summary>
        /// Every added interpreter is watched for acquisition changes, marked with Style usage and
        /// becomes the source of ReusedAcquisitionOrInterpreter. It also becomes the reference only
        /// when its Guid equals InterpreterGUID. This condition's handling runs before the base
        /// notification.
        /// </summary>
        protected override void OnSubMemberAdded(TwinCAT.Measurement.ProjectBase.MeasurementMemberBase Added)
        {
            if (Added is AcquisitionInterpreter ai)
            {
                ai.AcquisitionChanged += this.RefAI_AcquisitionChanged;
                if (ai.Guid == this.InterpreterGUID)
                    this.ReferenceAcquisitionInterpreter = ai;
                this.ReusedAcquisitionOrInterpreter = ai.AcquisitionGUID;
                ai.Usage = DataUsage.Style;
            }
            base.OnSubMemberAdded(Added);
        }
        /// <summary>
        /// Mirrors OnSubMemberAdded by detaching the acquisition handler, so a removed interpreter
        /// no longer updates ReusedAcquisitionOrInterpreter. The reference itself is not cleared
        /// here.
        /// </summary>
        protected override void OnSubMemberRemoved(TwinCAT.Measurement.ProjectBase.MeasurementMemberBase Removed)
        {
            if (Removed is AcquisitionInterpreter ai)
            {
                ai.AcquisitionChanged -= this.RefAI_AcquisitionChanged;
            }
            base.OnSubMemberRemoved(Removed);
        }
        /// <summary>
        /// Searches this container for an AcquisitionInterpreter whose Guid equals the argument.
        /// </summary>
        public override AcquisitionInterpreter GetInterpeter(Guid guid)
        {
            return this.FirstOrDefault<AcquisitionInterpreter>(x => x.Guid == guid);
        }
        /// <summary>
        /// Keeps ReusedAcquisitionOrInterpreter aligned with an owned interpreter's acquisition. It
        /// uses Guid.Empty when the interpreter no longer has an acquisition.
        /// </summary>
        private void RefAI_AcquisitionChanged(object sender, EventArgs e)
        { 
            if (sender is AcquisitionInterpreter ai)
            {
                this.ReusedAcquisitionOrInterpreter = ai.Acquisition?.Guid ?? Guid.Empty;
            }
        }
        /// <summary>
        /// Offset and scale changes share one path, so either triggers a limit recalculation and a
        /// display refresh while enabled.
        /// </summary>
        private void RefAI_OffsetResultChanged(object sender, System.EventArgs e)
        {
            this.RaiseRefreshDisplay();
        }
        private void RefAI_ScaleResultChanged(object sender, System.EventArgs e)
        {
            this.RaiseRefreshDisplay();
        }

        
#region Events
        /// <summary>
        /// Fires before the reference interpreter swaps its acquisition and detaches from the
        /// outgoing acquisition's channel event. The matching attach happens in
        /// ReferenceAcquisitionInterpreter_AcquisitionChanged.
        /// </summary>
        private void ReferenceAcquisitionInterpreter_BeforeAcquisitionChanged(object sender, EventArgs e)
        {
            if (this.ReferenceAcquisitionInterpreter != null)
            {
                if (this.ReferenceAcquisitionInterpreter.Acquisition != null)
                {
                    this.ReferenceAcquisitionInterpreter.Acquisition.ScopeClientChannelChanged -= this.Acq_ScopeClientChannelChanged;
                }
            }
        }

        /// <summary>
        /// The channel is refreshed first, so it reflects the new acquisition immediately. Then the
        /// handler is attached to that acquisition's channel event to follow later channel changes.
        /// </summary>
        private void ReferenceAcquisitionInterpreter_AcquisitionChanged(object sender, EventArgs e)
        {            
            this.refreshClientChannel();
            if (this.ReferenceAcquisitionInterpreter != null)
            {
                if (this.ReferenceAcquisitionInterpreter.Acquisition != null)
                {
                    this.ReferenceAcquisitionInterpreter.Acquisition.ScopeClientChannelChanged += this.Acq_ScopeClientChannelChanged;
                }
            }
        }

        /// <summary>
        /// Either the acquisition's channel or the interpreter's channel changing re-runs the same
        /// resolution, which prefers the interpreter's own channel.
        /// </summary>
        private void Acq_ScopeClientChannelChanged(object sender, EventArgs e)
        {
            this.refreshClientChannel();
        }

        private void ReferenceAcquisitionInterpreter_ScopeClientChannelChanged(object sender, EventArgs e)
        {
            this.refreshClientChannel();
        }
#endregion

        /// <summary>
        /// Returns the cached result of the last Compare call and does not evaluate anything
        /// itself.
        /// </summary>
        bool ICondition.Value
        {
            get
            {
                return LastCompare;
            }
        }
        /// <summary>
        /// The interface members map onto this class's properties and events, so every set through
        /// the interface still validates and records undo commands.
        /// </summary>
        Guid IAcquisitionInterpreterRefencer.AcquisitionOrInterpreter { get => this.ReusedAcquisitionOrInterpreter; set => this.ReusedAcquisitionOrInterpreter = value; }
        /// <summary>
        /// The interface's referenced-interpreter validation event is routed to
        /// InterpreterGUIDValidating, not to ReferenceAcquisitionInterpreterValidating.
        /// </summary>
        event EventHandler<TwinCAT.Measurement.ProjectBase.ValidatingEventArgs> IAcquisitionInterpreterRefencer.ReferencedAcquisitionInterpreterGuidValidating { add => this.InterpreterGUIDValidating += value; remove => this.InterpreterGUIDValidating -= value; }
        event EventHandler<TwinCAT.Measurement.ProjectBase.ValidatingEventArgs> IAcquisitionInterpreterRefencer.AcquisitionOrInterpreterValidating { add => this.ReusedAcquisitionOrInterpreterValidating += value; remove => this.ReusedAcquisitionOrInterpreterValidating -= value; }
        event System.EventHandler IAcquisitionInterpreterRefencer.AcquisitionOrInterpreterChanged { add => this.ReusedAcquisitionOrInterpreterChanged += value; remove => this.ReusedAcquisitionOrInterpreterChanged -= value; }
        Guid IAcquisitionInterpreterRefencer.ReferencedAcquisitionInterpreterGuid { get => this.InterpreterGUID; set => this.InterpreterGUID = value; }
        AcquisitionInterpreter IAcquisitionInterpreterRefencer.ReferencedAcquisitionInterpreter { get => this.ReferenceAcquisitionInterpreter; set => this.ReferenceAcquisitionInterpreter = value; }
    }
}
