/*
 * Keeps one anchor timestamp for a scope member and keeps it current according to TimeRefreshMode:
 * set by hand, derived from a parent start time plus TimeOffset, snapped to a whole number of
 * DurationLength steps, or copied from a connected time marker, trigger release, trigger group or
 * chart. Every property setter works the same way: it skips unchanged values, builds an undoable
 * MeasurementCommand, runs a validating hook that subscribers can cancel, raises changing, writes
 * the field, raises changed and then appends the command to UndoRedoManager. Connecting a member
 * subscribes to that member's change event and copies its time into AnchorTimestamp at once.
 * ConnectedTimeMember and TimeRefreshMode keep each other in step: connecting forces
 * RelatedMember, and leaving RelatedMember drops the connection. The member reference is not
 * serialized, but its Guid is, and _RefreshMemberIfEqual turns that Guid back into a live member.
 */
using System;
using System.Drawing.Design;
using System.Linq;
using System.Xml.Schema;
using System.ComponentModel;
using System.Xml.Serialization;

using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.WizardBase;
using TwinCAT.TargetBrowser.Utilities;
using TwinCAT.Measurement.Scope.API.Model;

namespace TwinCAT.Measurement.Scope.API.Model
{
    /// <summary>
    /// Base class for members that hold an anchor timestamp.
    /// </summary>
    public abstract class AnchorTimeBase : ScopeMemberContainerBase
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AnchorTimeBase"/> class.
        /// </summary>
        public AnchorTimeBase()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AnchorTimeBase"/> class.
        /// </summary>
        /// <param name="anchorTimeBase">The instance to copy from.</param>
        public AnchorTimeBase(AnchorTimeBase anchorTimeBase)
            : base(anchorTimeBase)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Backing field. The setter, the undo and redo delegates and _SetCopy write it directly;
        /// _SetCopy skips validation, events and undo history.
        /// </summary>
        private long _AnchorTimestamp;

        /// <summary>
        /// Gets or sets the anchor timestamp.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(false)]
        [Visible(false)]
        public long AnchorTimestamp
        {
            get { return _AnchorTimestamp; }
            set
            {
                // Setting the current value again builds no command and raises no events, so a
                // connected member that reports an unchanged time adds nothing to the undo
                // history.
                if (_AnchorTimestamp != value)
                {
                    // The command text holds the title, then the new value, then the old value, as
                    // the format arguments are ordered.
                    MeasurementCommand cmd
                        = new MeasurementCommand(string.Format("{0}.AnchorTimestamp <{1}->{2}>", this.Title,
                                                                                     value, _AnchorTimestamp),
                                                                                                        Namespace);
                    // On a rejected value the command built above is dropped: the field keeps its
                    // old value and nothing is appended to the history.
                    if (OnAnchorTimestampValidating(value))
                    {
                        // Both values are stored boxed; the undo and redo delegates get them back
                        // as object and cast them to long.
                        cmd.PreValue = _AnchorTimestamp;
                        cmd.SetValue = value;

                        // Undo writes the old value back between the same changing and changed
                        // hooks, so listeners see the restore as a normal change. It skips
                        // validation and appends no new command.
                        cmd.UndoAction =
                            delegate(object preVal)
                            {
                                this.OnBeforeAnchorTimestampChanged();
    
                                _AnchorTimestamp = (long)preVal;
    
                                this.OnAnchorTimestampChanged();
                            };
    
                        // Redo mirrors undo with the value that was set, again bypassing
                        // validation.
                        cmd.RedoAction =
                            delegate(object setVal)
                            {
                                this.OnBeforeAnchorTimestampChanged();
    
                                _AnchorTimestamp = (long)setVal;
    
                                this.OnAnchorTimestampChanged();
                            };
    
                        // The changing notification goes out before the field is written, so
                        // handlers still read the old value; the changed notification follows the
                        // write.
                        this.OnBeforeAnchorTimestampChanged();
    
                        _AnchorTimestamp = value;
    
                        this.OnAnchorTimestampChanged();
    
                        // The command is appended only after the change has been applied, so the
                        // history holds changes that have already happened.
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        /// <summary>
        /// Confirms the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        protected internal virtual bool OnAnchorTimestampValidating(Int64 value)
        {
            // In RelatedMember mode the only value accepted is the connected member's current
            // time. For example, with a marker at 5000, setting 6000 is rejected, while
            // RefreshPositionWithMarker writing 5000 passes. In other modes the switch is skipped
            // and only subscribers decide.
            if (TimeRefreshMode == TimeRefreshMode.RelatedMember)
            {
                switch (ConnectedTimeMember)
                {
                    case TimeMarker m:
                        if (m.TimePosition != value)
                            return false;
                        break;
                    case TriggerReleaseInfo trigger:
                        if (trigger.ReleaseTime != value)
                            return false;
                        break;
                    case TriggerGroup tg:
                        // For a trigger group, a mismatch rejects the value only when the group
                        // has at least one release. With an empty history
                        // GetTriggerGroupRelatedPosition returns false, and any value goes on to
                        // the subscriber check.
                        if (GetTriggerGroupRelatedPosition(tg, TriggerGroupOffset, out var tgTimeStamp) && tgTimeStamp != value)
                            return false;
                        break;
                    case Chart c:
                        if (c.PositionAbsolute != value)
                            return false;
                        break;
                    default:
                        // no checks required
                        break;
                }
            }

            // Check by subscribers
            var cancelEvent = new ValidatingEventArgs(value);
            // Subscribers veto by setting Cancel on the shared args object, which is read back
            // after every handler has run.
            this.AnchorTimestampValidating?.Invoke(this, cancelEvent);

            return !cancelEvent.Cancel;
        }

        public event System.EventHandler<ValidatingEventArgs> AnchorTimestampValidating;

        /// <summary>
        /// Called when [before anchor timestamp changed].
        /// </summary>
        protected internal virtual void OnBeforeAnchorTimestampChanged()
        {
            this.RaisePropertyChanging("AnchorTimestamp");
        }

        public event System.EventHandler AnchorTimestampChanged;

        /// <summary>
        /// Called when [anchor timestamp changed].
        /// </summary>
        protected internal virtual void OnAnchorTimestampChanged()
        {
            // The specific AnchorTimestampChanged event fires before the general property-changed
            // notification.
            this.AnchorTimestampChanged?.Invoke(this, EventArgs.Empty);

            this.RaisePropertyChanged("AnchorTimestamp", true);
        }


        /// <summary>
        /// Live reference to the member the anchor follows. It is marked XmlIgnore, so only
        /// _ConnectedTimeMemberGuid below carries the link through XML.
        /// </summary>
        private MeasurementMemberBase _ConnectedTimeMember;
        /// <summary>
        /// Guid of the connected member. It is set from the member on connect and cleared to
        /// Guid.Empty on disconnect, and _RefreshMemberIfEqual matches against it.
        /// </summary>
        private System.Guid _ConnectedTimeMemberGuid;
        /// <summary>
        /// Gets or sets the member the anchor time is connected to.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(false)]
        [Visible(false)]
        [XmlIgnore()]
        public MeasurementMemberBase ConnectedTimeMember
        {
            get { return _ConnectedTimeMember; }
            set
            {
                // Comparison is by reference, so a different object is treated as a new connection
                // and triggers a disconnect and reconnect.
                if (!ReferenceEquals(_ConnectedTimeMember, value))
                {
                    MeasurementCommand cmd
                        = new MeasurementCommand(string.Format("{0}.ConnectedTimeMember <{1}->{2}>", this.Title, value,
                                                                                                    _ConnectedTimeMember), Namespace);
                    // Only subscribers can veto here; there is no built-in range check for the
                    // member.
                    if (OnConnectedTimeMemberValidating(value))
                    {
                        cmd.PreValue = _ConnectedTimeMember;
                        cmd.SetValue = value;

                        cmd.UndoAction =
                            delegate(object preVal)
                            {
                                this.OnBeforeConnectedTimeMemberChanged();

                                _ConnectedTimeMember = (MeasurementMemberBase)preVal;

                                this.OnConnectedTimeMemberChanged();
                            };

                        cmd.RedoAction =
                            delegate(object setVal)
                            {
                                this.OnBeforeConnectedTimeMemberChanged();

                                _ConnectedTimeMember = (MeasurementMemberBase)setVal;

                                this.OnConnectedTimeMemberChanged();
                            };

                        // The before hook runs only when a member is currently connected. So when
                        // going from null, no PropertyChanging or BeforeConnectedTimeMemberChanged
                        // is raised and the guid is not cleared first. The undo and redo delegates
                        // above call the hook without this check.
                        if (_ConnectedTimeMember != null)
                            this.OnBeforeConnectedTimeMemberChanged();

                        _ConnectedTimeMember = value;

                        // The changed hook then sets the guid and TimeRefreshMode through their
                        // own setters and may set AnchorTimestamp, and each of those appends its
                        // own command. As a result this command lands in the history after them.
                        this.OnConnectedTimeMemberChanged();

                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        /// <summary>
        /// Confirms the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        protected internal virtual bool OnConnectedTimeMemberValidating(MeasurementMemberBase value)
        {
            // Check by subscribers
            var cancelEvent = new ValidatingEventArgs(value);
            this.ConnectedTimeMemberValidating?.Invoke(this, cancelEvent);

            return !cancelEvent.Cancel;
        }

        public event System.EventHandler<ValidatingEventArgs> ConnectedTimeMemberValidating;

        public event EventHandler BeforeConnectedTimeMemberChanged;

        /// <summary>
        /// Called when [before connected time member changed].
        /// </summary>
        protected internal virtual void OnBeforeConnectedTimeMemberChanged()
        {
            this.BeforeConnectedTimeMemberChanged?.Invoke(this, EventArgs.Empty);

            this.RaisePropertyChanging("ConnectedTimeMember");

            // Cleared through the property, so the clearing is itself undoable and raises the guid
            // events. It runs while ConnectedTimeMember still refers to the old member.
            ConnectedTimeMemberGuid = Guid.Empty;

            // The field has not been reassigned yet, so this switch sees the old member and
            // unsubscribes from it. TriggerReleaseInfo has no case because connecting one
            // subscribes to nothing.
            switch (ConnectedTimeMember)
            {
                case TimeMarker m:
                    // A type pattern matches only a non-null value, so DisconnectMarker is never
                    // handed null from here.
                    DisconnectMarker(m);
                    break;
                case TriggerGroup t:
                    DisconnectTriggerGroup(t);
                    break;
                case Chart c:
                    DisconnectChart(c);
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Delegate for ConnectedTimeMemberChanged event.
        /// </summary>
        public event System.EventHandler ConnectedTimeMemberChanged;

        /// <summary>
        /// Called when [connected time member changed].
        /// </summary>
        protected internal virtual void OnConnectedTimeMemberChanged()
        {
            // Process OnConnectedTimeMemberChanged delegates
            this.ConnectedTimeMemberChanged?.Invoke(this, EventArgs.Empty);

            this.RaisePropertyChanged("ConnectedTimeMember", true);

            if (this.ConnectedTimeMember != null)
            {
                // The mode is set before the Connect calls below, because the Refresh and Connect
                // methods copy a time only in RelatedMember mode. If a subscriber vetoes the mode
                // change, the member stays connected but no time is copied.
                this.TimeRefreshMode = TimeRefreshMode.RelatedMember;

                // The guid is kept equal to the member's Guid, so _RefreshMemberIfEqual can match
                // this member later.
                ConnectedTimeMemberGuid = this.ConnectedTimeMember.Guid;

                switch (ConnectedTimeMember)
                {
                    case TimeMarker marker:
                        // Subscribes to the marker's position changes and copies its current
                        // position right away.
                        ConnectMarker(marker);
                        break;
                    case TriggerReleaseInfo trigger:
                        // Copies the release time once; no event is subscribed, so later changes
                        // to that info are not followed.
                        ConnectTriggerReleaseInfo(trigger);
                        break;
                    case TriggerGroup triggerGroup:
                        // Subscribes to new releases and picks the release selected by
                        // TriggerGroupOffset from the current history.
                        ConnectTriggerGroup(triggerGroup);
                        break;
                    case Chart chart:
                        ConnectChart(chart);
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // Clearing the member falls back to Explicit only from RelatedMember; any other
                // mode is left as it is. OnTimeRefreshModeChanged then sets the member to null
                // again, which is a no-op because it is already null.
                if (TimeRefreshMode == TimeRefreshMode.RelatedMember)
                    TimeRefreshMode = TimeRefreshMode.Explicit;
            }
        }

        /// <summary>
        /// Gets or sets the guid of the connected time member.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(false)]
        [Visible(false)]
        public System.Guid ConnectedTimeMemberGuid
        {
            get { return _ConnectedTimeMemberGuid; }
            set
            {
                // The guid setter follows the same pattern as the other setters.
                // OnBeforeConnectedTimeMemberChanged and OnConnectedTimeMemberChanged also call
                // it, so connecting and disconnecting each add a guid command to the history.
                if (_ConnectedTimeMemberGuid != value)
                {
                    MeasurementCommand cmd
                        = new MeasurementCommand(string.Format("{0}.ConnectedTimeMemberGuid <{1}->{2}>", this.Title, value,
                                                                                                    _ConnectedTimeMemberGuid), Namespace);
                    if (OnConnectedTimeMemberGuidValidating(value))
                    {
                        cmd.PreValue = _ConnectedTimeMemberGuid;
                        cmd.SetValue = value;

                        cmd.UndoAction =
                            delegate(object preVal)
                            {
                                this.OnBeforeConnectedTimeMemberGuidChanged();

                                _ConnectedTimeMemberGuid = (System.Guid)preVal;

                                this.OnConnectedTimeMemberGuidChanged();
                            };

                        cmd.RedoAction =
                            delegate(object setVal)
                            {
                                this.OnBeforeConnectedTimeMemberGuidChanged();

                                _ConnectedTimeMemberGuid = (System.Guid)setVal;

                                this.OnConnectedTimeMemberGuidChanged();
                            };

                        // Unlike the ConnectedTimeMember setter, this only raises notifications.
                        // Changing the guid does not look up or reconnect a member.
                        this.OnBeforeConnectedTimeMemberGuidChanged();

                        _ConnectedTimeMemberGuid = value;

                        this.OnConnectedTimeMemberGuidChanged();

                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        /// <summary>
        /// Confirms the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        protected internal virtual bool OnConnectedTimeMemberGuidValidating(System.Guid value)
        {
            // Check by subscribers
            var cancelEvent = new ValidatingEventArgs(value);
            this.ConnectedTimeMemberGuidValidating?.Invoke(this, cancelEvent);

            return !cancelEvent.Cancel;
        }

        public event System.EventHandler<ValidatingEventArgs> ConnectedTimeMemberGuidValidating;

        /// <summary>
        /// Called when [before connected time member guid changed].
        /// </summary>
        protected internal virtual void OnBeforeConnectedTimeMemberGuidChanged()
        {
            this.RaisePropertyChanging("ConnectedTimeMemberGuid");
        }

        /// <summary>
        /// Delegate for ConnectedTimeMemberGuidChanged event.
        /// </summary>
        public event System.EventHandler ConnectedTimeMemberGuidChanged;

        /// <summary>
        /// Called when [connected time member guid changed].
        /// </summary>
        protected internal virtual void OnConnectedTimeMemberGuidChanged()
        {
            this.ConnectedTimeMemberGuidChanged?.Invoke(this, EventArgs.Empty);

            this.RaisePropertyChanged("ConnectedTimeMemberGuid", true);
        }

        /// <summary>
        /// Selects a release counted back from the end of the trigger group's release list: 0 is
        /// the last entry, 1 the one before it, and so on. See GetTriggerGroupRelatedPosition.
        /// </summary>
        private int _TriggerGroupOffset;
        /// <summary>
        /// Gets or sets the offset into the trigger group's release history.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(false)]
        [Visible(false)]
        public Int32 TriggerGroupOffset
        {
            get { return _TriggerGroupOffset; }
            set
            {
                if (_TriggerGroupOffset != value)
                {
                    MeasurementCommand cmd
                        = new MeasurementCommand(string.Format("{0}.TriggerGroupOffset <{1}->{2}>", this.Title, value,
                                                                                                    _TriggerGroupOffset), Namespace);
                    // Only subscribers can veto; there is no range check on the offset here.
                    if (OnTriggerGroupOffsetValidating(value))
                    {
                        cmd.PreValue = _TriggerGroupOffset;
                        cmd.SetValue = value;

                        cmd.UndoAction =
                            delegate(object preVal)
                            {
                                this.OnBeforeTriggerGroupOffsetChanged();

                                _TriggerGroupOffset = (Int32)preVal;

                                this.OnTriggerGroupOffsetChanged();
                            };

                        cmd.RedoAction =
                            delegate(object setVal)
                            {
                                this.OnBeforeTriggerGroupOffsetChanged();

                                _TriggerGroupOffset = (Int32)setVal;

                                this.OnTriggerGroupOffsetChanged();
                            };

                        this.OnBeforeTriggerGroupOffsetChanged();

                        _TriggerGroupOffset = value;

                        this.OnTriggerGroupOffsetChanged();

                        UndoRedoManager.Instance.Append(cmd);
                    }
                }                
            }
        }

        /// <summary>
        /// Confirms the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        protected internal virtual bool OnTriggerGroupOffsetValidating(Int32 value)
        {
            // Check by subscribers
            var cancelEvent = new ValidatingEventArgs(value);
            this.TriggerGroupOffsetValidating?.Invoke(this, cancelEvent);

            return !cancelEvent.Cancel;
        }

        public event System.EventHandler<ValidatingEventArgs> TriggerGroupOffsetValidating;

        /// <summary>
        /// Called when [before TriggerGroupOffset changed].
        /// </summary>
        protected internal virtual void OnBeforeTriggerGroupOffsetChanged()
        {
            this.RaisePropertyChanging("TriggerGroupOffset");
        }

        /// <summary>
        /// Called when [TriggerGroupOffset changed].
        /// </summary>
        public event System.EventHandler TriggerGroupOffsetChanged;

        /// <summary>
        /// Called when [TriggerGroupOffset changed].
        /// </summary>
        protected internal virtual void OnTriggerGroupOffsetChanged()
        {
            this.TriggerGroupOffsetChanged?.Invoke(this, EventArgs.Empty);

            this.RaisePropertyChanged("TriggerGroupOffset", true);

            // A new offset re-reads the connected group's history right away. If no trigger group
            // is connected, the lookup returns false and AnchorTimestamp is left unchanged.
            RefreshTriggerGroupRelatedPosition();
        }

        /// <summary>
        /// Selects which of the update paths may write AnchorTimestamp: RelatedMember for the
        /// connected member, ParentTimeOffset for UpdateAnchorTimestamp_Offset, Duration for
        /// UpdateAnchortimestamp_Duration.
        /// </summary>
        private TimeRefreshMode _TimeRefreshMode;
        /// <summary>
        /// Gets or sets how the anchor timestamp is refreshed.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(false)]
        [Visible(false)]
        public TimeRefreshMode TimeRefreshMode
        {
            get { return _TimeRefreshMode; }
            set
            {
                if (_TimeRefreshMode != value)
                {
                    MeasurementCommand cmd
                        = new MeasurementCommand(string.Format("{0}.TimeRefreshMode <{1}->{2}>", this.Title,
                                                                                               value, _TimeRefreshMode),
                                                                                                      Namespace);
                    // Rejected values leave both the mode and the connection unchanged, because
                    // the changed hook that might drop the member never runs.
                    if (OnTimeRefreshModeValidating(value))
                    {
                        cmd.PreValue = _TimeRefreshMode;
                        cmd.SetValue = value;

                        cmd.UndoAction =
                            delegate(object preVal)
                            {
                                this.OnBeforeTimeRefreshModeChanged();

                                _TimeRefreshMode = (TimeRefreshMode)preVal;

                                this.OnTimeRefreshModeChanged();
                            };

                        cmd.RedoAction =
                            delegate(object setVal)
                            {
                                this.OnBeforeTimeRefreshModeChanged();

                                _TimeRefreshMode = (TimeRefreshMode)setVal;

                                this.OnTimeRefreshModeChanged();
                            };

                        this.OnBeforeTimeRefreshModeChanged();

                        _TimeRefreshMode = value;

                        this.OnTimeRefreshModeChanged();

                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        /// <summary>
        /// Confirms the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        protected internal virtual bool OnTimeRefreshModeValidating(TimeRefreshMode value)
        {
            // Range checking
            if (value == TimeRefreshMode.NoTime)
                return false;

            // Check by subscribers
            var cancelEvent = new ValidatingEventArgs(value);
            this.TimeRefreshModeValidating?.Invoke(this, cancelEvent);

            return !cancelEvent.Cancel;
        }

        public event System.EventHandler<ValidatingEventArgs> TimeRefreshModeValidating;

        /// <summary>
        /// Called when [before time refresh mode changed].
        /// </summary>
        protected internal virtual void OnBeforeTimeRefreshModeChanged()
        {
            this.RaisePropertyChanging("TimeRefreshMode");
        }

        public event System.EventHandler TimeRefreshModeChanged;

        /// <summary>
        /// Called when [time refresh mode changed].
        /// </summary>
        protected internal virtual void OnTimeRefreshModeChanged()
        {
            this.TimeRefreshModeChanged?.Invoke(this, EventArgs.Empty);

            this.RaisePropertyChanged("TimeRefreshMode", true);

            // Any mode other than RelatedMember drops the connection. The ConnectedTimeMember
            // setter then unsubscribes, clears the guid and adds its own undo command.
            if (this.TimeRefreshMode != TimeRefreshMode.RelatedMember)
                this.ConnectedTimeMember = null;
        }

        /// <summary>
        /// Added to the parent start time by UpdateAnchorTimestamp_Offset while the mode is
        /// ParentTimeOffset.
        /// </summary>
        private long _TimeOffset;
        /// <summary>
        /// Gets or sets the time offset relative to the parent start time.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(false)]
        [Visible(false)]
        public Int64 TimeOffset
        {
            get { return _TimeOffset; }
            set
            {
                if (_TimeOffset != value)
                {
                    MeasurementCommand cmd
                        = new MeasurementCommand(string.Format("{0}.TimeOffset <{1}->{2}>", this.Title,
                                                                                     value, _TimeOffset), Namespace);
                    if (OnTimeOffsetValidating(value))
                    {
                        cmd.PreValue = _TimeOffset;
                        cmd.SetValue = value;

                        cmd.UndoAction =
                            delegate(object preVal)
                            {
                                this.OnBeforeTimeOffsetChanged();

                                _TimeOffset = (Int64)preVal;

                                this.OnTimeOffsetChanged();
                            };

                        cmd.RedoAction =
                            delegate(object setVal)
                            {
                                this.OnBeforeTimeOffsetChanged();

                                _TimeOffset = (Int64)setVal;

                                this.OnTimeOffsetChanged();
                            };

                        this.OnBeforeTimeOffsetChanged();

                        _TimeOffset = value;

                        this.OnTimeOffsetChanged();

                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        /// <summary>
        /// Confirms the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        protected internal virtual bool OnTimeOffsetValidating(Int64 value)
        {
            // Check by subscribers
            var cancelEvent = new ValidatingEventArgs(value);
            this.TimeOffsetValidating?.Invoke(this, cancelEvent);

            return !cancelEvent.Cancel;
        }

        public event System.EventHandler<ValidatingEventArgs> TimeOffsetValidating;

        /// <summary>
        /// Called when [before time offset changed].
        /// </summary>
        protected internal virtual void OnBeforeTimeOffsetChanged()
        {
            this.RaisePropertyChanging("TimeOffset");
        }

        public event System.EventHandler TimeOffsetChanged;

        /// <summary>
        /// Called when [time offset changed].
        /// </summary>
        protected internal virtual void OnTimeOffsetChanged()
        {
            this.TimeOffsetChanged?.Invoke(this, EventArgs.Empty);

            this.RaisePropertyChanged("TimeOffset", true);
        }

        /// <summary>
        /// Step size used by UpdateAnchortimestamp_Duration while the mode is Duration.
        /// </summary>
        private long _DurationLength;
        /// <summary>
        /// Gets or sets the duration length.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(false)]
        [Visible(false)]
        public Int64 DurationLength
        {
            get { return _DurationLength; }
            set
            {
                if (_DurationLength != value)
                {
                    // Here validation runs before the command is built; otherwise the flow matches
                    // the other setters.
                    if (OnDurationLengthValidating(value))
                    {
                        MeasurementCommand cmd
                            = new MeasurementCommand(string.Format("{0}.DurationLength <{1}->{2}>", this.Title, value,
                                                                                                         _DurationLength),
                                                                                                                 Namespace);
                        cmd.PreValue = _DurationLength;
                        cmd.SetValue = value;

                        cmd.UndoAction =
                            delegate(object preVal)
                            {
                                this.OnBeforeDurationLengthChanged();

                                _DurationLength = (Int64)preVal;

                                this.OnDurationLengthChanged();
                            };

                        cmd.RedoAction =
                            delegate(object setVal)
                            {
                                this.OnBeforeDurationLengthChanged();

                                _DurationLength = (Int64)setVal;

                                this.OnDurationLengthChanged();
                            };

                        this.OnBeforeDurationLengthChanged();

                        _DurationLength = value;

                        this.OnDurationLengthChanged();

                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        /// <summary>
        /// Confirms the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        protected internal virtual bool OnDurationLengthValidating(Int64 value)
        {
            // Range checking
            if (value < 0)
                return false;

            // Check by subscribers
            var cancelEvent = new ValidatingEventArgs(value);
            this.DurationLengthValidating?.Invoke(this, cancelEvent);
            return !cancelEvent.Cancel;
        }

        public event System.EventHandler<ValidatingEventArgs> DurationLengthValidating;

        /// <summary>
        /// Called when [before DurationLength changed].
        /// </summary>
        protected internal virtual void OnBeforeDurationLengthChanged()
        {
            this.RaisePropertyChanging("DurationLength");
        }

        public event System.EventHandler DurationLengthChanged;

        /// <summary>
        /// Called when [DurationLength changed].
        /// </summary>
        protected internal virtual void OnDurationLengthChanged()
        {
            this.DurationLengthChanged?.Invoke(this, EventArgs.Empty);

            this.RaisePropertyChanged("DurationLength", true);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Subscribes first and then refreshes, so the anchor takes the marker's current position
        /// at once instead of waiting for its next move.
        /// </summary>
        protected void ConnectMarker(TimeMarker marker)
        {
            if (marker != null)
            {
                marker.TimePositionChanged += Marker_TimePositionChanged;
                RefreshPositionWithMarker(marker);
            }
        }

        /// <summary>
        /// The anchor updates only in RelatedMember mode and only while this marker is still the
        /// connected member. An event from a marker that is no longer connected therefore changes
        /// nothing.
        /// </summary>
        protected virtual void RefreshPositionWithMarker(TimeMarker marker)
        {
            if ((marker != null) &&
                (TimeRefreshMode == TimeRefreshMode.RelatedMember) &&
                (ConnectedTimeMember == marker))
                AnchorTimestamp = marker.TimePosition;
        }

        /// <summary>
        /// No null check, unlike the other Disconnect methods; its caller in this class only passes
        /// a pattern-matched, non-null marker.
        /// </summary>
        protected void DisconnectMarker(TimeMarker marker)
        {
            marker.TimePositionChanged -= Marker_TimePositionChanged;
        }

        /// <summary>
        /// The same guard as RefreshPositionWithMarker, applied once, because there is no change
        /// event to follow.
        /// </summary>
        protected virtual void ConnectTriggerReleaseInfo(TriggerReleaseInfo triggerReleaseInfo)
        {
            if ((triggerReleaseInfo != null) &&
                (TimeRefreshMode == TimeRefreshMode.RelatedMember) &&
                (ConnectedTimeMember == triggerReleaseInfo))
                AnchorTimestamp = triggerReleaseInfo.ReleaseTime;
        }

        /// <summary>
        /// Subscribes to releases so each new release re-selects the anchor through
        /// RefreshTriggerGroupRelatedPosition.
        /// </summary>
        protected void ConnectTriggerGroup(TriggerGroup triggerGroup)
        {
            if (triggerGroup != null)
            {
                triggerGroup.TriggerReleasedEvent += TriggerGroup_TriggerReleasedEvent;
                RefreshTriggerGroupRelatedPosition();
            }
        }

        /// <summary>
        /// The as cast yields null when the connected member is not a trigger group. The lookup
        /// then returns false and the anchor stays as it is.
        /// </summary>
        protected virtual void RefreshTriggerGroupRelatedPosition()
        {
            if (GetTriggerGroupRelatedPosition(ConnectedTimeMember as TriggerGroup, TriggerGroupOffset,
                                               out long lastReleaseTime))
                AnchorTimestamp = lastReleaseTime;
        }

        /// <summary>
        /// Gets the trigger group related position.
        /// </summary>
        /// <param name="triggerGroup">The trigger group.</param>
        /// <param name="triggerOffset">The trigger offset.</param>
        /// <param name="time">The time.</param>
        protected bool GetTriggerGroupRelatedPosition(TriggerGroup triggerGroup, int triggerOffset, out long time)
        {
            // time is 0 whenever the method returns false.
            time = 0;

            if (triggerGroup != null)
            {
                // The release infos are copied into a list once, so counting and indexing work on
                // the same snapshot.
                var infos = triggerGroup.GetTriggerReleaseInfos().ToList();
                var count = infos.Count();
                if (count > 0)
                {
                    // Counts back from the end of the list. With 5 infos and offset 1 it reads
                    // index 3; with offset 0, index 4, the last one. An offset of at least the
                    // count falls back to index 0: with 3 infos and offset 7 it reads the first
                    // entry.
                    if (count > triggerOffset)
                        time = infos.ElementAt(count - 1 - triggerOffset).ReleaseTime;
                    else
                        time = infos.FirstOrDefault().ReleaseTime;

                    // true means a release was found, even when the fallback to the first entry
                    // was taken.
                    return true;
                }
            }

            return false;
        }

        protected void DisconnectTriggerGroup(TriggerGroup triggerGroup)
        {
            if (triggerGroup != null)
            {
                triggerGroup.TriggerReleasedEvent -= TriggerGroup_TriggerReleasedEvent;
            }
        }

        protected void ConnectChart(Chart chart)
        {
            if (chart != null)
            {
                chart.PositionAbsoluteChanged += Chart_PositionAbsoluteChanged;
                RefreshPositionWithChart(chart);
            }
        }

        protected virtual void RefreshPositionWithChart(Chart chart)
        {
            if ((chart != null) &&
                (TimeRefreshMode == TimeRefreshMode.RelatedMember) &&
                (ConnectedTimeMember == chart))
                AnchorTimestamp = chart.PositionAbsolute;
        }

        protected void DisconnectChart(Chart chart)
        {
            if (chart != null)
            {
                chart.PositionAbsoluteChanged -= Chart_PositionAbsoluteChanged;
            }
        }

        /// <summary>
        /// sender is cast back to the marker, so the connected-member check in
        /// RefreshPositionWithMarker works per sender.
        /// </summary>
        private void Marker_TimePositionChanged(object sender, EventArgs e)
        {
            RefreshPositionWithMarker(sender as TimeMarker);
        }

        /// <summary>
        /// The release argument is ignored; the whole history is read again so TriggerGroupOffset
        /// is applied counting back from the newest end.
        /// </summary>
        protected virtual void TriggerGroup_TriggerReleasedEvent(object sender, TriggerReleaseInfo e)
        {
            RefreshTriggerGroupRelatedPosition();
        }

        protected void Chart_PositionAbsoluteChanged(object sender, EventArgs e)
        {
            RefreshPositionWithChart(sender as Chart);
        }

        /// <summary>
        /// Applies only in ParentTimeOffset mode. For example, start 1000 and TimeOffset 250 give
        /// 1250. The write goes through the setter, so it creates an undo command when the value
        /// changes.
        /// </summary>
        internal void UpdateAnchorTimestamp_Offset(long startTime)
        {
            if (TimeRefreshMode == TimeRefreshMode.ParentTimeOffset)
            {
                AnchorTimestamp = startTime + TimeOffset;
            }
        }

        internal void UpdateAnchortimestamp_Duration(long start, long end)
        {
            if (TimeRefreshMode == TimeRefreshMode.Duration)
            {
                // Snaps to the last whole step at or before end. For example, start 1000, end 3700
                // and DurationLength 1000 give 2700/1000 = 2.7, floored to 2, so the anchor is
                // 3000. Math.Floor also rounds negative spans downward: start 1000, end 500 and
                // step 200 give -2.5, floored to -3, so the anchor is 400.
                var timestampDuration = (long)Math.Floor((double)(end - start) / DurationLength);
                AnchorTimestamp = start + DurationLength * timestampDuration;
            }
        }

        /// <summary>
        /// Turns the stored guid back into a live member. Assigning through the property subscribes
        /// to the member and switches to RelatedMember mode. Returns whether the guid matched.
        /// </summary>
        internal virtual bool _RefreshMemberIfEqual(MeasurementMemberBase member)
        {
            if (ConnectedTimeMemberGuid == member.Guid)
            {
                ConnectedTimeMember = member;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Drops the connection when the given member is the connected one. Through the setter this
        /// unsubscribes, clears the guid and falls back to Explicit mode.
        /// </summary>
        internal virtual void _RemovedMemberIfEqual(MeasurementMemberBase member)
        {
            if (ConnectedTimeMember == member)
                ConnectedTimeMember = null;
        }


        /// <summary>
        /// Copies every field directly, so no validation, events or undo commands result and no
        /// event subscriptions are made. The copy shares the source's connected member reference
        /// but is not subscribed to its changes.
        /// </summary>
        protected override void _SetCopy(TwinCAT.Measurement.ProjectBase.MeasurementMemberBase org)
        {
            base._SetCopy(org);

            if (org is AnchorTimeBase copyFrom)
            {
                this._AnchorTimestamp = copyFrom.AnchorTimestamp;
                this._ConnectedTimeMember = copyFrom.ConnectedTimeMember;
                this._ConnectedTimeMemberGuid = copyFrom.ConnectedTimeMemberGuid;
                this._TriggerGroupOffset = copyFrom.TriggerGroupOffset;
                this._TimeOffset = copyFrom.TimeOffset;
                this._DurationLength = copyFrom.DurationLength;
                this._TimeRefreshMode = copyFrom.TimeRefreshMode;
            }
        }

        #endregion
    }
}
