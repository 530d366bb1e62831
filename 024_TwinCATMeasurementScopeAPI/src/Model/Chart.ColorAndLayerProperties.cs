/*
 * Holds part of the chart's property set: the foreground color, the clipboard and curve-creator
 * flags, layer license and update state, report-clone identity, and the settings that decide where
 * a chart layer ends. Most writable properties follow one pattern. The setter skips equal values
 * and asks a validation hook, which may raise a cancelable event. It then builds a
 * MeasurementCommand whose undo and redo lambdas replay the same before-change, field write and
 * after-change steps, applies the value, and appends the command to the shared UndoRedoManager.
 * The layer-end properties drive each other: choosing a connected member switches the refresh
 * mode, leaving RelatedMember clears the member, and length or mode changes recompute the end
 * timestamp.
 */
using System;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Drawing;
using System.Xml.Serialization;

using TwinCAT.Scope2.ScopeClient;
using TwinCAT.Scope2.Communications;

using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.Properties;
using MessageEventArgs = TwinCAT.Measurement.ProjectBase.MessageEventArgs;

namespace TwinCAT.Measurement.Scope.API.Model
{
    /// <summary>
    /// Base class for all chart measurement components.
    /// </summary>
    public abstract partial class Chart : AnchorTimeBase, IRptCloneInformation
    {
        #region ForeColor

        /// <summary>
        /// called when the ForeColor property is about to change
        /// </summary>
        public event EventHandler<ValidatingEventArgs> ForeColorValidating;
        /// <summary>
        /// called to validate the new ForeColor property
        /// </summary>
        protected internal virtual bool OnForeColorValidating(System.Drawing.Color value)
        {
            // The new color is wrapped in a ValidatingEventArgs, so any subscriber can veto the
            // change by setting Cancel.
            var ce = new ValidatingEventArgs(value);
            ForeColorValidating?.Invoke(this, ce);
            // True means no handler cancelled; with no subscribers the change is always accepted.
            return !ce.Cancel;
        }

        /// <summary>
        /// indicates that the ForeColor had been changed
        /// </summary>
        public event EventHandler ForeColorChanged;

        /// <summary>
        /// called before the ForeColor is changed
        /// </summary>
        protected internal virtual void OnBeforeForeColorChanged()
        {
            RaisePropertyChanging("ForeColor");
        }
        /// <summary>
        /// called after the ForeColor had been changed
        /// </summary>
        protected internal virtual void OnForeColorChanged()
        {
            // Trigger Event
            ForeColorChanged?.Invoke(this, EventArgs.Empty);
            // The property-changed notification comes after the public event, so ForeColorChanged
            // subscribers see the new value before generic property listeners do.
            RaisePropertyChanged("ForeColor", true);

            // Set ForeColor of every AxisGroup to the ForeColor of the Chart
            foreach (AxisGroup actAxisGroup in GetSubMember<AxisGroup>())
            {
                // Each axis group gets the chart color through its own ForeColor property, so the
                // child's change logic runs as well as the chart's.
                actAxisGroup.ForeColor = ForeColor;
            }
        }

        /// <summary>
        /// Gets or sets the ForeColor of the chart.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [ResourceDisplayName("Chart.Forecolor")]
        [ResourceDescription("Chart.Forecolor")]
        [ResourceCategory("Color")]
        public Color ForeColor
        {
            get
            {
                return _ForeColor;
            }
            set
            {
                // Equal colors return at once, so re-assigning the current color raises no events
                // and leaves no undo entry.
                if (!_ForeColor.Equals(value))
                {
                    // The command is built before validation; if a handler cancels, it is simply
                    // dropped and nothing is recorded.
                    MeasurementCommand mc = new MeasurementCommand(String.Format("{0}.ForeColor <{1}->{2}>", this.Title, value, _ForeColor), this.Namespace);
                    // Validation runs before any field or event is touched, so a vetoed color
                    // leaves the chart unchanged.
                    if (OnForeColorValidating(value))
                    {
                        mc.PreValue = (object)_ForeColor;
                        mc.SetValue = (object)value;
                        // Undo and redo write the field directly instead of going through the
                        // setter, so replaying history skips validation and appends no new
                        // command, yet still raises the before and after notifications.
                        mc.UndoAction = (System.Action<object>)(preVal =>
                        {
                            this.OnBeforeForeColorChanged();
                            this._ForeColor = (System.Drawing.Color)preVal;
                            this.OnForeColorChanged();
                        });
                        mc.RedoAction = (System.Action<object>)(setVal =>
                        {
                            this.OnBeforeForeColorChanged();
                            this._ForeColor = (System.Drawing.Color)setVal;
                            this.OnForeColorChanged();
                        });

                        // The live change runs the same three steps as the redo lambda, so an
                        // initial set and a later redo notify listeners alike.
                        OnBeforeForeColorChanged();
                        _ForeColor = value;
                        OnForeColorChanged();
                        // The command is appended only after the change is applied, so the undo
                        // stack holds only changes that actually took effect.
                        UndoRedoManager.Instance.Append(mc);
                    }
                }
            }
        }

        #endregion


        #region CanCopyToClipboard

        /// <summary>
        /// called when the CanCopyToClipboard property is about to change
        /// </summary>
        public event EventHandler<ValidatingEventArgs> CanCopyToClipboardValidating;
        /// <summary>
        /// called to validate the new CanCopyToClipboard property
        /// </summary>
        protected internal virtual bool OnCanCopyToClipboardValidating(bool value)
        {
            var ce = new ValidatingEventArgs(value);
            // Cancel is reset explicitly, so the result depends only on what the handlers do.
            ce.Cancel = false;
            CanCopyToClipboardValidating?.Invoke(this, ce);
            return !ce.Cancel;
        }

        /// <summary>
        /// called before the CanCopyToClipboard is changed
        /// </summary>
        protected internal virtual void OnBeforeCanCopyToClipboardChanged()
        {
            RaisePropertyChanging("CanCopyToClipboard");
        }

        /// <summary>
        /// indicates that the CanCopyToClipboard had been changed
        /// </summary>
        public event EventHandler CanCopyToClipboardChanged;
        /// <summary>
        /// called after the CanCopyToClipboard had been changed
        /// </summary>
        protected internal virtual void OnCanCopyToClipboardChanged()
        {
            CanCopyToClipboardChanged?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged("CanCopyToClipboard");
        }

        /// <summary>
        /// gets or sets if the user can copy data of the chart to the clipboard
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]       
        [Category("Misc")]
        [Browsable(false)]
        [XmlIgnore]
        public bool CanCopyToClipboard
        {
            get
            {
                return _canCopyToClipboard;
            }
            // The setter is private, so only the chart itself can change this flag, yet each
            // change still goes through validation and the undo stack like a public property.
            private set
            {
                // Unchanged values return early, so no event or undo entry is produced for a no-op
                // assignment.
                if (_canCopyToClipboard != value)
                {
                    MeasurementCommand mc = new MeasurementCommand(String.Format("{0}.CanCopyToClipboard <{1}->{2}>", this.Title, value, _canCopyToClipboard), this.Namespace);
                    if (OnCanCopyToClipboardValidating(value))
                    {
                        mc.PreValue = (object)_canCopyToClipboard;
                        mc.SetValue = (object)value;
                        mc.UndoAction = (System.Action<object>)(preVal =>
                        {
                            this.OnBeforeCanCopyToClipboardChanged();
                            this._canCopyToClipboard = (System.Boolean)preVal;
                            this.OnCanCopyToClipboardChanged();
                        });
                        mc.RedoAction = (System.Action<object>)(setVal =>
                        {
                            this.OnBeforeCanCopyToClipboardChanged();
                            this._canCopyToClipboard = (System.Boolean)setVal;
                            this.OnCanCopyToClipboardChanged();
                        });

                        OnBeforeCanCopyToClipboardChanged();
                        _canCopyToClipboard = value;
                        OnCanCopyToClipboardChanged();
                        UndoRedoManager.Instance.Append(mc);
                    }
                }
            }
        }
        #endregion



        #region CanContainsChartLayer
        /// <summary>
        /// gets a value indicating that this chart can use a ChartLayer to display measurement data
        /// </summary>
        [Browsable(false)]
        [TwinCAT.Measurement.ProjectBase.VisibleAttribute(false)]
        [XmlIgnore]
        public virtual bool CanContainsChartLayer
        {
            get
            {
                // The base chart always allows layers; a derived chart type can override this to
                // report false.
                return true;
            }
        }

        #endregion


        #region LoadedLayerLicenseState
        /// <summary>
        /// Internal LoadedLayerLicenseState to check at projectload if the loaded chartlayers
        /// are also licensed for this project.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        [System.Xml.Serialization.XmlIgnore]
        internal LayerLicenseState LoadedLayerLicenseState
        {
            get
            {
                // Unknown marks a state not yet computed, so the first read triggers the license
                // check and later reads return the cached result.
                if (_LoadedLayerLicenseState == LayerLicenseState.Unknown)
                {
                    // evaluate the license state on first access
                    this.ReloadChartLicense();
                }
                return _LoadedLayerLicenseState;
            }
            private set
            {
                // Assigning the same state again does nothing, so layer visibility is refreshed
                // only on a real transition such as Full to Basic.
                if (_LoadedLayerLicenseState != value)
                {
                    _LoadedLayerLicenseState = value;
                    OnLoadedLayerLicenseStateChanged();
                }
            }
        }


        /// <summary>
        /// Gets called if the LoadedState is changed. Refresh the Layer Visibility.
        /// </summary>
        protected internal void OnLoadedLayerLicenseStateChanged()
        {
            // Visibility of every layer depends on the license level, so any change of the cached
            // state re-evaluates all of them.
            RefreshAllLayerVisibility();
        }
        #endregion

        #region IsUpdating
        /// <summary>
        /// Occurs when the value of property IsUpdating changed.
        /// </summary>
        public event EventHandler IsUpdatingChanged;

        /// <summary>
        /// Indicates that chart is refreshing the visualization. Only valid/used if online.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public bool IsUpdating
        {
            get
            {
                return _IsUpdating;
            }
            set
            {
                // The guard only blocks switching to true while Live; switching to false is always
                // allowed. Example: Live true, value true gives !(true & true) = false, so the
                // field stays unchanged and no event fires.
                if (_IsUpdating != value &&
                    // Never set to true while Live
                    !(Live & value))
                {
                    _IsUpdating = value;
                    OnIsUpdatingChanged();
                }
            }
        }
        /// <summary>
        /// Raises event IsUpdatingChanged.
        /// </summary>
        protected internal virtual void OnIsUpdatingChanged()
        {
            IsUpdatingChanged?.Invoke(this, EventArgs.Empty);
        }
        #endregion


        #region IsRptClone
        /// <summary>
        /// Indicates that this Chart is data only clone of a real Chart.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public bool IsRptClone
        {
            get
            {
                return _IsRptClone;
            }
            set
            {
                // IsRptClone has no validation or undo command; it only notifies listeners when
                // the flag really changes.
                if (_IsRptClone != value)
                {
                    _IsRptClone = value;
                    IsRptCloneChanged();
                }
            }
        }

        /// <summary>
        /// Kept public so code outside the setter can also raise the IsRptClone notification.
        /// </summary>
        public void IsRptCloneChanged()
        {
            RaisePropertyChanged("IsRptClone");
        }
        #endregion


        #region CloneAncestorGuid
        /// <summary>
        /// Guid to identify the orginal Chart of which this Clone is a clone.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public Guid CloneAncestorGuid
        {
            get
            {
                return _CloneAncestorGuid;
            }
            set
            {
                // The clone link is plain state: no validation and no undo entry, only a property
                // notification on a real change.
                if (_CloneAncestorGuid != value)
                {
                    _CloneAncestorGuid = value;
                    CloneAncestorGuidChanged();
                }
            }
        }


        public void CloneAncestorGuidChanged()
        {
            RaisePropertyChanged("CloneAncestorGuid");
        }

        #endregion


        #region CanUseCurveCreator

        public event EventHandler<ValidatingEventArgs> CanUseCurveCreatorValidating;
        /// <summary>
        /// called to validate the new CanUseCurveCreator property
        /// </summary>
        protected internal virtual bool OnCanUseCurveCreatorValidating(bool value)
        {
            // The validation event is raised through the shared helper; its result is the answer,
            // so a subscriber can block the change.
            return RaiseValidationEvent(this.CanUseCurveCreatorValidating, value);
        }
        public event EventHandler CanUseCurveCreatorChanged;
        protected internal virtual void OnBeforeCanUseCurveCreatorChanged()
        {
            RaisePropertyChanging("CanUseCurveCreator");
        }
        /// <summary>
        /// called after the CanUseCurveCreator had been changed
        /// </summary>
        protected internal virtual void OnCanUseCurveCreatorChanged()
        {
            // This overload passes the specific CanUseCurveCreatorChanged event to the helper
            // together with the property name.
            RaisePropertyChanged("CanUseCurveCreator", CanUseCurveCreatorChanged);
        }

        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(false)]
        [XmlIgnore]
        public bool CanUseCurveCreator
        {
            get
            {
                return _CanUseCurveCreator;
            }
            protected set
            {
                // Unlike ForeColor, validation happens here before the command is created, so a
                // rejected value allocates no command.
                if ((_CanUseCurveCreator != value))
                {
                    // A rejected value leaves the field, the events and the undo stack untouched.
                    if (!OnCanUseCurveCreatorValidating(value))
                        return;

                    MeasurementCommand mc = new MeasurementCommand(String.Format("{0}.CanUseCurveCreator <{1}->{2}>", this.Title, value, _CanUseCurveCreator), this.Namespace);
                    mc.PreValue = (object)_CanUseCurveCreator;
                    mc.SetValue = (object)value;
                    mc.UndoAction = (System.Action<object>)(preVal =>
                    {
                        this.OnBeforeCanUseCurveCreatorChanged();
                        this._CanUseCurveCreator = (System.Boolean)preVal;
                        this.OnCanUseCurveCreatorChanged();
                    });
                    mc.RedoAction = (System.Action<object>)(setVal =>
                    {
                        this.OnBeforeCanUseCurveCreatorChanged();
                        this._CanUseCurveCreator = (System.Boolean)setVal;
                        this.OnCanUseCurveCreatorChanged();
                    });

                    // Applied with the same before, write and after sequence the undo and redo
                    // lambdas use, then recorded for undo.
                    OnBeforeCanUseCurveCreatorChanged();
                    _CanUseCurveCreator = value;
                    OnCanUseCurveCreatorChanged();
                    UndoRedoManager.Instance.Append(mc);
                }
            }
        }
        #endregion

        #region LayerEndTimestamp

        public event EventHandler<ValidatingEventArgs> LayerEndTimestampValidating;

        /// <summary>
        /// called to validate the new LayerEndTimestamp property
        /// </summary>
        protected internal virtual bool OnLayerEndTimestampValidating(long value)
        {
            // In RelatedMember mode the end timestamp must match the position of the connected
            // member, so a value from anywhere else is rejected before handlers are asked.
            if (LayerEndTimeRefreshMode == TimeRefreshMode.RelatedMember)
            {
                // A null member or one of another type matches no case and falls through to the
                // event handlers.
                switch (LayerEndConnectedTimeMember)
                {
                    case TwinCAT.Measurement.Scope.API.Model.TimeMarker t:
                        if (t.TimePosition != value)
                            return false;
                        break;
                    case TwinCAT.Measurement.Scope.API.Model.TriggerReleaseInfo t:
                        if (t.ReleaseTime != value)
                            return false;
                        break;
                    case TwinCAT.Measurement.Scope.API.Model.TriggerGroup t:
                        long triggerGroupRelatedPostition;
                        // A trigger group only constrains the value when its related position can
                        // be computed; if GetTriggerGroupRelatedPosition returns false, the value
                        // goes on to the handlers.
                        if (GetTriggerGroupRelatedPosition(t, LayerEndTriggerGroupOffset, out triggerGroupRelatedPostition) && triggerGroupRelatedPostition != value)
                            return false;
                        break;
                    case TwinCAT.Measurement.Scope.API.Model.Chart t:
                        if (t.PositionAbsolute != value)
                            return false;
                        break;
                }
            }
            else if (LayerEndTimeRefreshMode == TimeRefreshMode.Duration && value != AnchorTimestamp + LayerLength)
            {
                // In Duration mode the end is fixed by anchor plus length. Example:
                // AnchorTimestamp 1000 and LayerLength 500 accept only 1500; any other value is
                // rejected.
                return false;
            }

            // Only values that pass the mode rules reach external validation subscribers.
            return RaiseValidationEvent(this.LayerEndTimestampValidating, value);
        }

        /// <summary>
        /// indicates that the LayerEndTimestamp had been changed
        /// </summary>
        public event EventHandler LayerEndTimestampChanged;

        /// <summary>
        /// called before the LayerEndTimestamp is changed
        /// </summary>
        protected internal virtual void OnBeforeLayerEndTimestampChanged()
        {
            RaisePropertyChanging("LayerEndTimestamp");

            // Layer refresh is suppressed from here until OnLayerEndTimestampChanged ends it, so
            // each layer is recomputed once after the new timestamp is stored; both hooks must
            // always be called as a pair.
            StartSuppressRefreshLayer();
        }
        /// <summary>
        /// called after the LayerEndTimestamp had been changed
        /// </summary>
        protected internal virtual void OnLayerEndTimestampChanged()
        {
            // Property listeners are notified before the layers are refreshed.
            RaisePropertyChanged("LayerEndTimestamp", LayerEndTimestampChanged, true);

            // refresh all related layers if any
            foreach (ChartLayer cl in GetChartLayers())
            {
                // Each layer's visible range is recomputed against the new end timestamp.
                RefreshChartLayerVisibleDW(cl);
            }

            // Ends the suppression opened in OnBeforeLayerEndTimestampChanged, after the per-layer
            // refresh.
            EndSuppressRefreshLayer();
        }
        [RefreshProperties(RefreshProperties.All)]
        [Browsable(false)]
        public long LayerEndTimestamp
        {
            get
            {
                return _LayerEndTimestamp;
            }
            set
            {
                // Equal timestamps skip validation too, so the mode checks only run for real
                // changes.
                if (this._LayerEndTimestamp != value)
                {
                    if (!OnLayerEndTimestampValidating(value))
                        return;

                    MeasurementCommand mc = new MeasurementCommand(String.Format("{0}.LayerEndTimestamp <{1}->{2}>", this.Title, value, _LayerEndTimestamp), this.Namespace);
                    mc.PreValue = (object)_LayerEndTimestamp;
                    mc.SetValue = (object)value;
                    // Undo and redo also go through the before and after hooks, so the suppression
                    // pair and the layer refresh happen on history replay too.
                    mc.UndoAction = (System.Action<object>)(preVal =>
                    {
                        this.OnBeforeLayerEndTimestampChanged();
                        this._LayerEndTimestamp = (System.Int64)preVal;
                        this.OnLayerEndTimestampChanged();
                    });
                    mc.RedoAction = (System.Action<object>)(setVal =>
                    {
                        this.OnBeforeLayerEndTimestampChanged();
                        this._LayerEndTimestamp = (System.Int64)setVal;
                        this.OnLayerEndTimestampChanged();
                    });

                    // The initial change is applied with the same hook pairing the undo and redo
                    // lambdas use.
                    OnBeforeLayerEndTimestampChanged();
                    _LayerEndTimestamp = value;
                    OnLayerEndTimestampChanged();
                    UndoRedoManager.Instance.Append(mc);
                }
            }
        }
        #endregion

        #region LayerEndConnectedTimeMember

        public event EventHandler<ValidatingEventArgs> LayerEndConnectedTimeMemberValidating;
        /// <summary>
        /// called to validate the new LayerEndConnectedTimeMember property
        /// </summary>
        protected internal virtual bool OnLayerEndConnectedTimeMemberValidating(MeasurementMemberBase value)
        {
            return RaiseValidationEvent(this.LayerEndConnectedTimeMemberValidating, value);
        }
        /// <summary>
        /// indicates that the LayerEndConnectedTimeMember had been changed
        /// </summary>
        public event EventHandler LayerEndConnectedTimeMemberChanged;
        /// <summary>
        /// called before the LayerEndConnectedTimeMember is changed
        /// </summary>
        protected internal virtual void OnBeforeLayerEndConnectedTimeMemberChanged()
        {
            RaisePropertyChanging("LayerEndConnectedTimeMember");
            // The stored guid is cleared through its own property, so this step creates its own
            // undo entry and notification; OnLayerEndConnectedTimeMemberChanged sets it again when
            // a new member is assigned.
            LayerEndConnectedTimeMemberGuid = Guid.Empty;
            // unsubscribe from the member to connect if any
            switch (LayerEndConnectedTimeMember)
            {
                // The outgoing member is disconnected by its type, so the chart stops following a
                // marker, trigger group or other chart it no longer ends at.
                case TwinCAT.Measurement.Scope.API.Model.TimeMarker t:
                    DisconnectMarker(t);
                    break;
                case TwinCAT.Measurement.Scope.API.Model.TriggerGroup t:
                    DisconnectTriggerGroup(t);
                    break;
                case TwinCAT.Measurement.Scope.API.Model.Chart t:
                    DisconnectChart(t);
                    break;
            }
        }
        /// <summary>
        /// called after the LayerEndConnectedTimeMember had been changed
        /// </summary>
        protected internal virtual void OnLayerEndConnectedTimeMemberChanged()
        {
            // Listeners are notified first; the mode switch and the subscription that follow may
            // raise further notifications of their own.
            RaisePropertyChanged("LayerEndConnectedTimeMember", LayerEndConnectedTimeMemberChanged, true);

            // check whether a new member was set or removed
            if (LayerEndConnectedTimeMember != null)
            {
                // switch to related time member mode to reflect the new setting
                LayerEndTimeRefreshMode = TimeRefreshMode.RelatedMember;
                // store guid of time member
                LayerEndConnectedTimeMemberGuid = LayerEndConnectedTimeMember.Guid;

                // subscribe to the member just set
                switch (LayerEndConnectedTimeMember)
                {
                    // Each supported member type gets its own subscription, so the chart follows
                    // that member's time position from now on.
                    case TwinCAT.Measurement.Scope.API.Model.TimeMarker t:
                        ConnectMarker(t);
                        break;
                    case TwinCAT.Measurement.Scope.API.Model.TriggerReleaseInfo t:
                        ConnectTriggerReleaseInfo(t);
                        break;
                    case TwinCAT.Measurement.Scope.API.Model.TriggerGroup t:
                        ConnectTriggerGroup(t);
                        break;
                    case TwinCAT.Measurement.Scope.API.Model.Chart t:
                        ConnectChart(t);
                        break;
                }
            }
            else
            {
                // Clearing the member only resets the mode when it was RelatedMember; Duration or
                // another mode set by the user is kept.
                if (LayerEndTimeRefreshMode == TimeRefreshMode.RelatedMember)
                {
                    // Setting the mode through its property runs its change handler, which tries
                    // to clear the member again; that second assignment is a no-op because the
                    // member is already null.
                    LayerEndTimeRefreshMode = TimeRefreshMode.NoTime;
                }
            }
        }
        /// <summary>
        /// The member object is excluded from XML, while LayerEndConnectedTimeMemberGuid is not, so
        /// the link is persisted through the guid.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Browsable(false)]
        [XmlIgnore]
        public MeasurementMemberBase LayerEndConnectedTimeMember
        {
            get
            {
                return this._LayerEndConnectedTimeMember;
            }
            set
            {
                // Reference comparison: assigning the same member again causes no disconnect, no
                // reconnect and no undo entry.
                if (this._LayerEndConnectedTimeMember != value)
                {
                   // Validation runs before the command is built, so a vetoed member changes
                   // nothing.
                   if(!OnLayerEndConnectedTimeMemberValidating(value))
                        return;

                    MeasurementCommand mc = new MeasurementCommand(String.Format("{0}.LayerEndConnectedTimeMember <{1}->{2}>", this.Title, value, _LayerEndConnectedTimeMember), this.Namespace);
                    mc.PreValue = (object)_LayerEndConnectedTimeMember;
                    mc.SetValue = (object)value;
                    mc.UndoAction = (System.Action<object>)(preVal =>
                    {
                        this.OnBeforeLayerEndConnectedTimeMemberChanged();
                        this._LayerEndConnectedTimeMember = (TwinCAT.Measurement.ProjectBase.MeasurementMemberBase)preVal;
                        this.OnLayerEndConnectedTimeMemberChanged();
                    });
                    mc.RedoAction = (System.Action<object>)(setVal =>
                    {
                        this.OnBeforeLayerEndConnectedTimeMemberChanged();
                        this._LayerEndConnectedTimeMember = (TwinCAT.Measurement.ProjectBase.MeasurementMemberBase)setVal;
                        this.OnLayerEndConnectedTimeMemberChanged();
                    });

                    // The disconnect step runs only when a member was connected; with no previous
                    // member there is nothing to disconnect or reset.
                    if (_LayerEndConnectedTimeMember != null)
                    {
                        OnBeforeLayerEndConnectedTimeMemberChanged();
                    }

                    // The field is written only after the old member is disconnected, so
                    // OnBeforeLayerEndConnectedTimeMemberChanged still sees the outgoing member.
                    _LayerEndConnectedTimeMember = value;
                    OnLayerEndConnectedTimeMemberChanged();
                    UndoRedoManager.Instance.Append(mc);
                }
            }
        }
        #endregion

        #region LayerEndConnectedTimeMemberGuid

        public event EventHandler<ValidatingEventArgs> LayerEndConnectedTimeMemberGuidValidating;
        /// <summary>
        /// called to validate the new LayerEndConnectedTimeMemberGuid property
        /// </summary>
        protected internal virtual bool OnLayerEndConnectedTimeMemberGuidValidating(Guid value)
        {
            return RaiseValidationEvent(this.LayerEndConnectedTimeMemberGuidValidating, value);
        }
        /// <summary>
        /// indicates that the LayerEndConnectedTimeMemberGuid had been changed
        /// </summary>
        public event EventHandler LayerEndConnectedTimeMemberGuidChanged;
        /// <summary>
        /// called before the LayerEndConnectedTimeMemberGuid is changed
        /// </summary>
        protected internal virtual void OnBeforeLayerEndConnectedTimeMemberGuidChanged()
        {
            RaisePropertyChanging("LayerEndConnectedTimeMemberGuid");
        }
        /// <summary>
        /// called after the LayerEndConnectedTimeMemberGuid had been changed
        /// </summary>
        protected internal virtual void OnLayerEndConnectedTimeMemberGuidChanged()
        {
            RaisePropertyChanged("LayerEndConnectedTimeMemberGuid", LayerEndConnectedTimeMemberGuidChanged, true);
        }
        /// <summary>
        /// This guid is the serialized form of the connected member link, since the member property
        /// itself is excluded from XML.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Browsable(false)]
        public Guid LayerEndConnectedTimeMemberGuid
        {
            get
            {
                return _LayerEndConnectedTimeMemberGuid;
            }
            set
            {
                // Changes to the guid are undoable like other properties, including the automatic
                // clear and set done by the member hooks.
                if (this._LayerEndConnectedTimeMemberGuid != value)
                {
                    if (!OnLayerEndConnectedTimeMemberGuidValidating(value))
                        return;

                    MeasurementCommand mc = new MeasurementCommand(String.Format("{0}.LayerEndConnectedTimeMemberGuid <{1}->{2}>", this.Title, value, _LayerEndConnectedTimeMemberGuid), this.Namespace);
                    mc.PreValue = (object)_LayerEndConnectedTimeMemberGuid;
                    mc.SetValue = (object)value;
                    mc.UndoAction = (System.Action<object>)(preVal =>
                    {
                        this.OnBeforeLayerEndConnectedTimeMemberGuidChanged();
                        this._LayerEndConnectedTimeMemberGuid = (System.Guid)preVal;
                        this.OnLayerEndConnectedTimeMemberGuidChanged();
                    });
                    mc.RedoAction = (System.Action<object>)(setVal =>
                    {
                        this.OnBeforeLayerEndConnectedTimeMemberGuidChanged();
                        this._LayerEndConnectedTimeMemberGuid = (System.Guid)setVal;
                        this.OnLayerEndConnectedTimeMemberGuidChanged();
                    });

                    OnBeforeLayerEndConnectedTimeMemberGuidChanged();
                    _LayerEndConnectedTimeMemberGuid = value;
                    OnLayerEndConnectedTimeMemberGuidChanged();
                    UndoRedoManager.Instance.Append(mc);
                }
            }
        }
        #endregion

        #region LayerEndTriggerGroupOffset

        public event EventHandler<ValidatingEventArgs> LayerEndTriggerGroupOffsetValidating;

        /// <summary>
        /// called to validate the new LayerEndTriggerGroupOffset property
        /// </summary>
        protected internal virtual bool OnLayerEndTriggerGroupOffsetValidating(int value)
        {
            return RaiseValidationEvent(this.LayerEndTriggerGroupOffsetValidating, value);
        }

        /// <summary>
        /// indicates that the LayerEndTriggerGroupOffset had been changed
        /// </summary>
        public event EventHandler LayerEndTriggerGroupOffsetChanged;

        /// <summary>
        /// called before the LayerEndTriggerGroupOffset is changed
        /// </summary>
        protected internal virtual void OnBeforeLayerEndTriggerGroupOffsetChanged()
        {
            RaisePropertyChanging("LayerEndTriggerGroupOffset");
        }
        /// <summary>
        /// called after the LayerEndTriggerGroupOffset had been changed
        /// </summary>
        protected internal virtual void OnLayerEndTriggerGroupOffsetChanged()
        {
            RaisePropertyChanged("LayerEndTriggerGroupOffset", LayerEndTriggerGroupOffsetChanged, true);
            // The offset shifts the trigger group position used as the layer end, so the related
            // position is recomputed right after listeners are notified.
            RefreshTriggerGroupRelatedPosition();
        }
        /// <summary>
        /// The offset is an int, while the timestamps it shifts are long values.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Browsable(false)]
        public int LayerEndTriggerGroupOffset
        {
            get
            {
                return _LayerEndTriggerGroupOffset;
            }
            set
            {
                if (this._LayerEndTriggerGroupOffset != value)
                {
                    if (!OnLayerEndTriggerGroupOffsetValidating(value))
                        return;

                    MeasurementCommand mc = new MeasurementCommand(String.Format("{0}.LayerEndTriggerGroupOffset <{1}->{2}>", this.Title, value, _LayerEndTriggerGroupOffset), this.Namespace);
                    mc.PreValue = (object)_LayerEndTriggerGroupOffset;
                    mc.SetValue = (object)value;
                    mc.UndoAction = (System.Action<object>)(preVal =>
                    {
                        this.OnBeforeLayerEndTriggerGroupOffsetChanged();
                        this._LayerEndTriggerGroupOffset = (System.Int32)preVal;
                        this.OnLayerEndTriggerGroupOffsetChanged();
                    });
                    mc.RedoAction = (System.Action<object>)(setVal =>
                    {
                        this.OnBeforeLayerEndTriggerGroupOffsetChanged();
                        this._LayerEndTriggerGroupOffset = (System.Int32)setVal;
                        this.OnLayerEndTriggerGroupOffsetChanged();
                    });

                    OnBeforeLayerEndTriggerGroupOffsetChanged();
                    _LayerEndTriggerGroupOffset = value;
                    OnLayerEndTriggerGroupOffsetChanged();
                    UndoRedoManager.Instance.Append(mc);
                }
            }
        }
        #endregion

        #region LayerEndTimeRefreshMode

        public event EventHandler<ValidatingEventArgs> LayerEndTimeRefreshModeValidating;

        /// <summary>
        /// called to validate the new LayerEndTimeRefreshMode property
        /// </summary>
        protected internal virtual bool OnLayerEndTimeRefreshModeValidating(TimeRefreshMode value)
        {
            // ParentTimeOffset is always rejected for charts, before external handlers are asked,
            // so no subscriber can allow it.
            if (value == TimeRefreshMode.ParentTimeOffset)
            {
                // only time markers can be child of each other
                // so this make sense for time markers only yet
                return false;
            }
            return RaiseValidationEvent(this.LayerEndTimeRefreshModeValidating, value);
        }

        /// <summary>
        /// indicates that the LayerEndTimeRefreshMode had been changed
        /// </summary>
        public event EventHandler LayerEndTimeRefreshModeChanged;

        /// <summary>
        /// called before the LayerEndTimeRefreshMode is changed
        /// </summary>
        protected internal virtual void OnBeforeLayerEndTimeRefreshModeChanged()
        {
            RaisePropertyChanging("LayerEndTimeRefreshMode");
        }
        /// <summary>
        /// called after the LayerEndTimeRefreshMode had been changed
        /// </summary>
        protected internal virtual void OnLayerEndTimeRefreshModeChanged()
        {
            RaisePropertyChanged("LayerEndTimeRefreshMode", LayerEndTimeRefreshModeChanged, true);
            // Leaving RelatedMember mode drops the connected member, so no member stays subscribed
            // while the mode ignores it.
            if (LayerEndTimeRefreshMode != TimeRefreshMode.RelatedMember)
            {
                // This goes through the member setter, which disconnects the old member and adds
                // its own undo entry.
                LayerEndConnectedTimeMember = null;
            }
            // The end timestamp is recomputed for the new mode; a true result is taken to mean no
            // refresh is needed here, otherwise each layer is refreshed so it reflects the new
            // mode.
            if (!_UpdateLayerEndTimestamp())
            {
                // refresh all related layers if any
                foreach (ChartLayer cl in GetChartLayers())
                {
                    // Each layer's visibility is recomputed directly, because the end timestamp
                    // did not report a change.
                    RefreshChartLayerVisibleDW(cl);
                }
            }
        }
        /// <summary>
        /// The mode decides which rule OnLayerEndTimestampValidating applies: a member position in
        /// RelatedMember, anchor plus length in Duration.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Browsable(false)]
        public TimeRefreshMode LayerEndTimeRefreshMode
        {
            get
            {
                return _LayerEndTimeRefreshMode;
            }
            set
            {
                if (this._LayerEndTimeRefreshMode != value)
                {
                    if (!OnLayerEndTimeRefreshModeValidating(value))
                        return;

                    MeasurementCommand mc = new MeasurementCommand(String.Format("{0}.LayerEndTimeRefreshMode <{1}->{2}>", this.Title, value, _LayerEndTimeRefreshMode), this.Namespace);
                    mc.PreValue = (object)_LayerEndTimeRefreshMode;
                    mc.SetValue = (object)value;
                    mc.UndoAction = (System.Action<object>)(preVal =>
                    {
                        this.OnBeforeLayerEndTimeRefreshModeChanged();
                        this._LayerEndTimeRefreshMode = (TwinCAT.Measurement.Scope.API.TimeRefreshMode)preVal;
                        this.OnLayerEndTimeRefreshModeChanged();
                    });
                    mc.RedoAction = (System.Action<object>)(setVal =>
                    {
                        this.OnBeforeLayerEndTimeRefreshModeChanged();
                        this._LayerEndTimeRefreshMode = (TwinCAT.Measurement.Scope.API.TimeRefreshMode)setVal;
                        this.OnLayerEndTimeRefreshModeChanged();
                    });

                    OnBeforeLayerEndTimeRefreshModeChanged();
                    _LayerEndTimeRefreshMode = value;
                    OnLayerEndTimeRefreshModeChanged();
                    UndoRedoManager.Instance.Append(mc);
                }
            }
        }
        #endregion



        #region LayerLength

        public event EventHandler<ValidatingEventArgs> LayerLengthValidating;

        /// <summary>
        /// called to validate the new LayerLength property
        /// </summary>
        protected internal virtual bool OnLayerLengthValidating(long value)
        {
            return RaiseValidationEvent(this.LayerLengthValidating, value);
        }

        /// <summary>
        /// indicates that the LayerLength had been changed
        /// </summary>
        public event EventHandler LayerLengthChanged;

        /// <summary>
        /// called before the LayerLength is changed
        /// </summary>
        protected internal virtual void OnBeforeLayerLengthChanged()
        {
            RaisePropertyChanging("LayerLength");
        }

        // The end timestamp may have to change so update it.
        /// <summary>
        /// called after the LayerLength had been changed
        /// </summary>
        protected internal virtual void OnLayerLengthChanged()
        {
            // The end timestamp is recomputed before LayerLength listeners are told, so they see a
            // matching end when the mode is Duration.
            _UpdateLayerEndTimestamp();
            RaisePropertyChanged("LayerLength", LayerLengthChanged, true);
        }
        /// <summary>
        /// In Duration mode this length, added to AnchorTimestamp, is the only end timestamp
        /// validation accepts.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Browsable(false)]
        public long LayerLength
        {
            get
            {
                return _LayerLength;
            }
            set
            {
                if (this._LayerLength != value)
                {
                    if (!OnLayerLengthValidating(value))
                        return;

                    MeasurementCommand mc = new MeasurementCommand(String.Format("{0}.LayerLength <{1}->{2}>", this.Title, value, _LayerLength), this.Namespace);
                    mc.PreValue = (object)_LayerLength;
                    mc.SetValue = (object)value;
                    mc.UndoAction = (System.Action<object>)(preVal =>
                    {
                        this.OnBeforeLayerLengthChanged();
                        this._LayerLength = (System.Int64)preVal;
                        this.OnLayerLengthChanged();
                    });
                    mc.RedoAction = (System.Action<object>)(setVal =>
                    {
                        this.OnBeforeLayerLengthChanged();
                        this._LayerLength = (System.Int64)setVal;
                        this.OnLayerLengthChanged();
                    });

                    OnBeforeLayerLengthChanged();
                    _LayerLength = value;
                    OnLayerLengthChanged();
                    UndoRedoManager.Instance.Append(mc);
                }
            }
        }
        #endregion



        #region Functions

        /// <summary>
        /// Reloads the ProdukctLevel Settings and re-evaluates the LayerState of the Chart
        /// </summary>
        protected internal void ReloadChartLicense()
        {
            try
            {
                // The full layer feature is tried first; if it validates, the chart gets Full and
                // no message is raised.
                ScopeProjectBase.ValidateFeature(Features.FullLayer);
                LoadedLayerLicenseState = LayerLicenseState.Full;
            }
            catch (InvalidProductLevelException exInvalidPL)
            {
                // A warning message is collected only on this path, when the full layer license is
                // missing.
                var user_info = new StringBuilder();
                var NL = "\n";
                try
                {
                    // Falls back to the basic feature; success gives Basic and a warning that
                    // names the current license from the first failure.
                    ScopeProjectBase.ValidateFeature(Features.BasicLayer);
                    LoadedLayerLicenseState = LayerLicenseState.Basic;
                    user_info.AppendFormat(Resource.Warning_License_OnlyBaseLayerFeatures,
                        exInvalidPL.CurrentLicense);
                }
                catch (InvalidProductLevelException exInvalidPL2)
                {
                    // Both checks failed, so layers are not licensed; the warning then also names
                    // the product level needed for basic layers.
                    LoadedLayerLicenseState = LayerLicenseState.None;
                    user_info.AppendFormat(Resource.Warning_License_DeniedLayerFeatures,
                        exInvalidPL2.CurrentLicense);
                    user_info.Append(NL);
                    user_info.AppendFormat(Resource.Warning_License_NeededLicenseForBasicLayerFeatures,
                        Scope2ProductLevel.TE7001);
                }
                // The hint for the full-layer product level is added in both the Basic and None
                // cases.
                user_info.Append(NL);
                user_info.AppendFormat(Resource.Warning_License_NeededLicenseForFullLayerFeatures,
                    Scope2ProductLevel.TE7002);
                // The text is raised as a single Warning message, with lines separated by plain
                // newline characters.
                RaiseMessage(user_info.ToString(),
                    MessageEventArgs.MessageType.Warning);
            }
        }
        /// <summary>
        /// Builds an undoable DisplayWidth change whose undo and redo lambdas write the backing
        /// field between the DisplayWidth before and after hooks, then opens a multi-command with
        /// it as the first entry.
        /// </summary>
        private MeasurementMultiCommand AppendDisplayWidthCommand(long PreValue, long SetValue)
        {
            // Without an undo namespace no command is built and the caller receives null.
            if (UndoStackNamespace != null)
            {
                MeasurementCommand mcGreater = new MeasurementCommand
                    (
                        String.Format("{0}.DisplayWidth <{1}->{2}>", this.Title, SetValue, PreValue),
                        UndoStackNamespace
                    )
                {
                    PreValue = PreValue,
                    SetValue = SetValue,
                    UndoAction = preVal =>
                    {
                        OnBeforeDisplayWidthChanged();
                        this._displayWidth = (long)preVal;
                        OnDisplayWidthChanged();
                    },
                    RedoAction = setVal =>
                    {
                        OnBeforeDisplayWidthChanged();
                        this._displayWidth = (long)setVal;
                        OnDisplayWidthChanged();
                    }
                };

                // The returned multi-command lets the caller group more commands with this width
                // change.
                return UndoRedoManager.Instance.StartMultiCommand(mcGreater);
            }
            // A null result means the width change has no undo entry.
            return null;
        }

        #endregion
    }
}
