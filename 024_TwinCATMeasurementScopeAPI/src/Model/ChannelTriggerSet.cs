/*
 * Models a trigger that fires on one measured channel. It holds a release option, a threshold and
 * a link to an AcquisitionInterpreter child, and registers them with a scope client trigger group
 * in BindToGroup. Each editable property follows the same path: a Validating hook (TryDisconnect
 * must succeed and handlers may cancel), then Before/Changed notifications around the field write,
 * then an undoable MeasurementCommand appended to the shared UndoRedoManager. The connected
 * interpreter, its guid and the reused acquisition-or-interpreter guid keep each other in step
 * through their change hooks and the sub-member add/remove callbacks. Drag-and-drop, link and copy
 * overrides feed dropped acquisitions and interpreters into those same properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.Converter;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.ScopeClient;

namespace TwinCAT.Measurement.Scope.API.Model
{
    /// <summary>
    /// The IAcquisitionInterpreterRefencer members are explicit and forward to the properties and
    /// events below, so interface callers get the same validation, notifications and undo entries.
    /// </summary>
    public class ChannelTriggerSet : ServerTriggerSet, IAcquisitionInterpreterRefencer
    {
        #region ctors
        /// <summary>
        /// A new set starts as a one-shot trigger with no interpreter connected, and its display
        /// name comes from the resource table.
        /// </summary>
        public ChannelTriggerSet()
            : base()
        {
            _releaseOption = TwinCAT.Scope2.Communications.TriggerReleaseOptions.OneShot;
            _connectedAcquisitionInterpreter = null;
            this.Name = Properties.Resource.ChannelTriggerSet_ChannelTriggerSet_Channel_Triggerset;
        }

        /// <summary>
        /// Copying is left entirely to the base copy constructor; no field of this class is
        /// assigned here.
        /// </summary>
        public ChannelTriggerSet(ChannelTriggerSet org)
            : base(org)
        {
        }
        #endregion

        #region ReleaseOption

        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [ResourceDescription(@"ChannelTriggerSet.Release")]
        [ResourceCategory(@"Common")]
        [ResourceDisplayName(@"ChannelTriggerSet.Release")]
        [TypeConverter(typeof(TriggerReleaseOptionsConverter))]
        public TwinCAT.Scope2.Communications.TriggerReleaseOptions ReleaseOption
        {
            get
            {
                return _releaseOption;
            }
            set
            {
                // Setting the current value does nothing. Otherwise the value is validated first;
                // if it is rejected, the field is unchanged and the prepared command is dropped
                // without reaching the undo history.
                if (_releaseOption != value)
                {
                    // The command text lists the new value first and then the current one.
                    var cmd = new MeasurementCommand(string.Format(@"{0}.ReleaseOption <{1}->{2}>", this.Title, value, _releaseOption), Namespace);

                    if (OnReleaseOptionValidating(value))
                    {
                        cmd.PreValue = _releaseOption;
                        cmd.SetValue = value;

                        // Undo and redo write the stored value through the same before/after
                        // notifications as a direct set, so listeners see identical events in
                        // every case.
                        cmd.UndoAction = (object preVal) => {
                            OnBeforeReleaseOptionChanged();
                            _releaseOption = ((TwinCAT.Scope2.Communications.TriggerReleaseOptions)preVal);
                            OnReleaseOptionChanged();
                        };

                        cmd.RedoAction = (object setVal) => {
                            OnBeforeReleaseOptionChanged();
                            _releaseOption = ((TwinCAT.Scope2.Communications.TriggerReleaseOptions)setVal);
                            OnReleaseOptionChanged();
                        };

                        // The change is applied here before the command is appended, so the undo
                        // manager receives a step that has already been executed.
                        OnBeforeReleaseOptionChanged();
                        _releaseOption = value;
                        OnReleaseOptionChanged();

                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        /// <summary>
        /// OneShotIfExist is always refused for this trigger type. Any other value is accepted only
        /// if TryDisconnect succeeds and no ReleaseOptionValidating handler sets Cancel.
        /// </summary>
        protected internal virtual bool OnReleaseOptionValidating(TwinCAT.Scope2.Communications.TriggerReleaseOptions value)
        {

            if (value == TwinCAT.Scope2.Communications.TriggerReleaseOptions.OneShotIfExist)
                return false;

            if (!TryDisconnect())
                return false;

            ValidatingEventArgs e = new ValidatingEventArgs(value);
            this.ReleaseOptionValidating?.Invoke(this, e);
            return !e.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> ReleaseOptionValidating;

        protected internal virtual void OnBeforeReleaseOptionChanged()
        {
            RaisePropertyChanging(@"ReleaseOption");
        }

        public event EventHandler ReleaseOptionChanged;
        /// <summary>
        /// The specific Changed event fires before the generic property-changed notification.
        /// </summary>
        protected internal virtual void OnReleaseOptionChanged()
        {
            ReleaseOptionChanged?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged(@"ReleaseOption", true);
        }
        #endregion

        #region Threshold

        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [ResourceDescription("ChannelTriggerSet.Threshold")]
        [ResourceCategory(@"Common")]
        [ResourceDisplayName(@"ChannelTriggerSet.Threshold")]
        public double Threshold
        {
            get
            {
                return _threshold;
            }
            set
            {
                // Same undoable set pattern as ReleaseOption. The value is stored as entered;
                // BindToGroup converts it through the connected interpreter's scale and offset
                // before sending it.
                if (_threshold != value)
                {
                    var cmd = new MeasurementCommand(string.Format(@"{0}.Threshold <{1}->{2}>", this.Title, value, _threshold), Namespace);

                    if (OnThresholdValidating(value))
                    {
                        cmd.PreValue = _threshold;
                        cmd.SetValue = value;

                        cmd.UndoAction = (object preVal) => {
                            OnBeforeThresholdChanged();
                            _threshold = ((double)preVal);
                            OnThresholdChanged();
                        };

                        cmd.RedoAction = (object setVal) => {
                            OnBeforeThresholdChanged();
                            _threshold = ((double)setVal);
                            OnThresholdChanged();
                        };

                        OnBeforeThresholdChanged();
                        _threshold = value;
                        OnThresholdChanged();

                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        /// <summary>
        /// No range check is done here, so any double passes unless the disconnect check or a
        /// handler refuses it.
        /// </summary>
        protected internal virtual bool OnThresholdValidating(double value)
        {

            if (!TryDisconnect())
                return false;

            ValidatingEventArgs e = new ValidatingEventArgs(value);
            this.ThresholdValidating?.Invoke(this, e);
            return !e.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> ThresholdValidating;

        protected internal virtual void OnBeforeThresholdChanged()
        {
            RaisePropertyChanging(@"Threshold");
        }

        public event EventHandler ThresholdChanged;
        protected internal virtual void OnThresholdChanged()
        {
            ThresholdChanged?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged(@"Threshold", true);
        }
        #endregion

        #region UsedData
        /// <summary>
        /// Not serialized; it is derived again whenever the connected interpreter changes or an
        /// interpreter child is added.
        /// </summary>
        [XmlIgnore]
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [ResourceDescription(@"ChannelTriggerSet.UsedData")]
        [ResourceCategory(@"Common")]
        [ResourceDisplayName(@"ChannelTriggerSet.UsedData")]
        [TypeConverter(typeof(AcquisitionAndInterpreterConverter))]
        public Guid ReusedAcquisitionOrInterpreterGuid
        {
            get
            {
                return _reusedAcquisitionOrInterpreterGuid;
            }
            set
            {
                // Same undoable pattern, but validation may redirect the value to a different guid
                // before rejecting the original one.
                if (_reusedAcquisitionOrInterpreterGuid != value)
                {
                    var cmd = new MeasurementCommand(string.Format(@"{0}.ReusedAcquisitionOrInterpreterGuid <{1}->{2}>", this.Title, value, _reusedAcquisitionOrInterpreterGuid), Namespace);

                    if (OnReusedAcquisitionOrInterpreterGuidValidating(value))
                    {
                        cmd.PreValue = _reusedAcquisitionOrInterpreterGuid;
                        cmd.SetValue = value;

                        cmd.UndoAction = (object preVal) => {
                            OnBeforeReusedAcquisitionOrInterpreterGuidChanged();
                            _reusedAcquisitionOrInterpreterGuid = ((Guid)preVal);
                            OnReusedAcquisitionOrInterpreterGuidChanged();
                        };

                        cmd.RedoAction = (object setVal) => {
                            OnBeforeReusedAcquisitionOrInterpreterGuidChanged();
                            _reusedAcquisitionOrInterpreterGuid = ((Guid)setVal);
                            OnReusedAcquisitionOrInterpreterGuidChanged();
                        };

                        OnBeforeReusedAcquisitionOrInterpreterGuidChanged();
                        _reusedAcquisitionOrInterpreterGuid = value;
                        OnReusedAcquisitionOrInterpreterGuidChanged();

                        UndoRedoManager.Instance.Append(cmd);
                    }

                }
            }
        }

        /// <summary>
        /// If value is the guid of a child interpreter, the property is set to that interpreter's
        /// acquisition guid instead, and the original value is rejected. For example, setting a
        /// child guid C whose AcquisitionGUID is A runs a nested set to A; that nested set is
        /// stored, and the outer set to C then returns without a change.
        /// </summary>
        protected internal virtual bool OnReusedAcquisitionOrInterpreterGuidValidating(Guid value)
        {
            AcquisitionInterpreter acquisitionInterpreter = subMember.OfType<AcquisitionInterpreter>().FirstOrDefault(x => x.Guid == value);

            if (acquisitionInterpreter != null)
            {
                ReusedAcquisitionOrInterpreterGuid = acquisitionInterpreter.AcquisitionGUID;
                return false;
            }

            if (!TryDisconnect())
                return false;

            ValidatingEventArgs e = new ValidatingEventArgs(value);
            this.ReusedAcquisitionOrInterpreterGuidValidating?.Invoke(this, e);
            return !e.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> ReusedAcquisitionOrInterpreterGuidValidating;

        protected internal virtual void OnBeforeReusedAcquisitionOrInterpreterGuidChanged()
        {
            RaisePropertyChanging(@"ReusedAcquisitionOrInterpreterGuid");
        }

        public event EventHandler ReusedAcquisitionOrInterpreterGuidChanged;

        protected internal virtual void OnReusedAcquisitionOrInterpreterGuidChanged()
        {
            ReusedAcquisitionOrInterpreterGuidChanged?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged(@"ReusedAcquisitionOrInterpreterGuid", true);
        }

        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(false)]
        [ResourceDisplayName(@"ChannelTriggerSet.ReusedAcquisitionOrInterpreter")]
        [ResourceDescription(@"ChannelTriggerSet.ReusedAcquisitionOrInterpreter")]
        [ResourceCategory("MISC")]
        [XmlIgnore, Obsolete(@"ReusedAcquisitionOrInterpreter is Obsolete pls use ReusedAcquisitionOrInterpreterGuid instead")]
        public MeasurementMemberBase ReusedAcquisitionOrInterpreter
        {
            get
            {
                // Returns the interpreter itself when the reused guid names it, which is the case
                // for a connected interpreter that is not a child. Otherwise it returns the
                // acquisition the interpreter wraps, and null when no interpreter is connected.
                return ConnectedAcquisitionInterpreter != null ? ((ConnectedAcquisitionInterpreter.Guid == ReusedAcquisitionOrInterpreterGuid) ? (MeasurementMemberBase)ConnectedAcquisitionInterpreter : ConnectedAcquisitionInterpreter.Acquisition) : null;
            }
            set
            {
                // Null only clears the guid to Guid.Empty; the connected interpreter stays as it
                // is.
                if (value == null)
                {
                    ReusedAcquisitionOrInterpreterGuid = Guid.Empty;
                    return;
                }

                // An acquisition is wrapped in a new child interpreter marked for trigger use.
                // Adding it and connecting it update the guids through OnSubMemberAdded and the
                // connection change hooks.
                var acq = value as Acquisition;
                if (acq != null)
                {
                    AcquisitionInterpreter ac = new AcquisitionInterpreter()
                    {
                        Acquisition = acq,
                        Usage = DataUsage.Trigger
                    };

                    AddMember(ac);

                    ConnectedAcquisitionInterpreter = ac;
                }
                else
                {
                    // An existing interpreter is connected as it is, not copied, and its own guid
                    // becomes the reused guid. A value of any other type is ignored.
                    var ac = value as AcquisitionInterpreter;
                    if (ac != null)
                    {
                        ConnectedAcquisitionInterpreter = ac;
                        ReusedAcquisitionOrInterpreterGuid = ac.Guid;
                    }
                }
            }
        }
        #endregion UsedData

        #region AcquisitionInterpreter
        /// <summary>
        /// Not serialized; it is restored from AcquisitionInterpreterGuid by
        /// RefreshGUIDReferencesRecursive or when a child with that guid is added.
        /// </summary>
        [XmlIgnore]
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(false)]
        [ResourceDisplayName(@"ChannelTriggerSet.UsedAcquisitionInterpreter")]
        [ResourceDescription(@"ChannelTriggerSet.UsedAcquisitionInterpreter")]
        [ResourceCategory(@"Misc")]
        public AcquisitionInterpreter ConnectedAcquisitionInterpreter
        {
            get
            {
                return _connectedAcquisitionInterpreter;
            }
            set
            {
                if (_connectedAcquisitionInterpreter != value)
                {
                    var cmd = new MeasurementCommand(string.Format(@"{0}.ConnectedAcquisitionInterpreter <{1}->{2}>", this.Title, value, _connectedAcquisitionInterpreter), Namespace);

                    if (OnConnectedAcquisitionInterpreterValidating(value))
                    {
                        cmd.PreValue = _connectedAcquisitionInterpreter;
                        cmd.SetValue = value;

                        cmd.UndoAction = (object preVal) => {
                            OnBeforeConnectedAcquisitionInterpreterChanged();
                            _connectedAcquisitionInterpreter = ((AcquisitionInterpreter)preVal);
                            OnConnectedAcquisitionInterpreterChanged();
                        };

                        cmd.RedoAction = (object setVal) => {
                            OnBeforeConnectedAcquisitionInterpreterChanged();
                            _connectedAcquisitionInterpreter = ((AcquisitionInterpreter)setVal);
                            OnConnectedAcquisitionInterpreterChanged();
                        };

                        OnBeforeConnectedAcquisitionInterpreterChanged();
                        _connectedAcquisitionInterpreter = value;
                        OnConnectedAcquisitionInterpreterChanged();

                        // The command holds the old and new interpreter objects, so undo
                        // reconnects the same instances.
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        protected internal virtual bool OnConnectedAcquisitionInterpreterValidating(AcquisitionInterpreter value)
        {

            if (!TryDisconnect())
                return false;

            ValidatingEventArgs e = new ValidatingEventArgs(value);
            this.ConnectedAcquisitionInterpreterValidating?.Invoke(this, e);
            return !e.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> ConnectedAcquisitionInterpreterValidating;

        public event EventHandler BeforeConnectedAcquisitionInterpreterChanged;

        /// <summary>
        /// Runs while the field still holds the old interpreter. That interpreter is removed from
        /// this set's children unless an AcquisitionGuidValidating handler cancels. Undo and redo
        /// also call this, so undoing a connection detaches the interpreter that was connected.
        /// </summary>
        protected internal virtual void OnBeforeConnectedAcquisitionInterpreterChanged()
        {
            this.BeforeConnectedAcquisitionInterpreterChanged?.Invoke(this, EventArgs.Empty);

            if (ConnectedAcquisitionInterpreter != null)
            {
                RaisePropertyChanging(@"ConnectedAcquisitionInterpreter");

                if (OnAcquisitionGuidValidating(AcquisitionInterpreterGuid))
                {
                    if (Contains(ConnectedAcquisitionInterpreter, false))
                        RemoveMember(ConnectedAcquisitionInterpreter);
                }
            }
        }

        public event EventHandler ConnectedAcquisitionInterpreterChanged;
        /// <summary>
        /// Runs after the field changes. The interpreter guid is copied so
        /// RefreshGUIDReferencesRecursive can resolve it later. The reused guid then takes the
        /// acquisition's guid for a child interpreter (unchanged if it has no acquisition) or the
        /// interpreter's own guid for a non-child. Connecting null leaves both guids as they were.
        /// </summary>
        protected internal virtual void OnConnectedAcquisitionInterpreterChanged()
        {
            this.ConnectedAcquisitionInterpreterChanged?.Invoke(this, EventArgs.Empty);

            if (ConnectedAcquisitionInterpreter != null)
            {
                AcquisitionInterpreterGuid = ConnectedAcquisitionInterpreter.Guid;
            }
            if (ConnectedAcquisitionInterpreter != null)
                if (subMember.Contains(ConnectedAcquisitionInterpreter))
                { if (ConnectedAcquisitionInterpreter.Acquisition != null) ReusedAcquisitionOrInterpreterGuid = ConnectedAcquisitionInterpreter.Acquisition.Guid; }
                else
                    ReusedAcquisitionOrInterpreterGuid = ConnectedAcquisitionInterpreter.Guid;

            RaisePropertyChanged(@"ConnectedAcquisitionInterpreter", false);
        }
        #endregion

        #region AcquisitionInterpreterGuid

        /// <summary>
        /// Hidden and read-only in the property grid. Of the interpreter references, it is the only
        /// one not marked XmlIgnore, and it acts as the key of the connected interpreter.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(true)]
        [Browsable(false)]
        [ResourceDisplayName(@"ChannelTriggerSet.AcquisitionGuid")]
        [ResourceDescription(@"ChannelTriggerSet.AcquisitionGuid")]
        [ResourceCategory(@"Common")]
        public Guid AcquisitionInterpreterGuid
        {
            get
            {
                return _acquisitionInterpreterGuid;
            }
            set
            {
                if (_acquisitionInterpreterGuid != value)
                {
                    var cmd = new MeasurementCommand(string.Format(@"{0}.AcquisitionInterpreterGuid <{1}->{2}>", this.Title, value, _acquisitionInterpreterGuid), Namespace);

                    if (OnAcquisitionGuidValidating(value))
                    {
                        cmd.PreValue = _acquisitionInterpreterGuid;
                        cmd.SetValue = value;

                        cmd.UndoAction = (object preVal) => {
                            OnBeforeAcquisitionGuidChanged();
                            _acquisitionInterpreterGuid = ((Guid)preVal);
                            OnAcquisitionGuidChanged();
                        };

                        cmd.RedoAction = (object setVal) => {
                            OnBeforeAcquisitionGuidChanged();
                            _acquisitionInterpreterGuid = ((Guid)setVal);
                            OnAcquisitionGuidChanged();
                        };

                        OnBeforeAcquisitionGuidChanged();
                        _acquisitionInterpreterGuid = value;
                        OnAcquisitionGuidChanged();

                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the other validators, this one skips TryDisconnect, so only handlers can cancel,
        /// including those attached through the interface event
        /// ReferencedAcquisitionInterpreterGuidValidating.
        /// </summary>
        protected internal virtual bool OnAcquisitionGuidValidating(Guid value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            this.AcquisitionGuidValidating?.Invoke(this, e);
            return !e.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> AcquisitionGuidValidating;

        protected internal virtual void OnBeforeAcquisitionGuidChanged()
        {
            RaisePropertyChanging(@"AcquisitionInterpreterGuid");
        }

        public event EventHandler AcquisitionGuidChanged;

        protected internal virtual void OnAcquisitionGuidChanged()
        {
            AcquisitionGuidChanged?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged(@"AcquisitionInterpreterGuid", true);
        }

        #endregion AcquisitionInterpreterGuid



        #region private Members
        TwinCAT.Scope2.Communications.TriggerReleaseOptions _releaseOption;
        double _threshold;
        /// <summary>
        /// Holds an acquisition guid when the connected interpreter is a child, the interpreter's
        /// own guid when it is not, and Guid.Empty when cleared.
        /// </summary>
        Guid _reusedAcquisitionOrInterpreterGuid;
        AcquisitionInterpreter _connectedAcquisitionInterpreter;
        System.Guid _acquisitionInterpreterGuid;
        #endregion

        #region public Members
        /// <summary>
        /// Only enabled sets are bound. Without a connected interpreter, an acquisition or a scope
        /// client channel, the set disables itself instead of binding. Exceptions are passed to
        /// Errorhandler and never reach the caller.
        /// </summary>
        public override void BindToGroup(IClientTriggerGroup TriggerGroup,bool reattach = false)
        {
            try
            {
                if (Enabled)
                {
                    var srcChannel = ConnectedAcquisitionInterpreter?.Acquisition?.ScopeClientChannel;

                    if (srcChannel != null)
                    {

                        var t = Threshold;
                        // The threshold is converted back through the interpreter's scaling before
                        // it is sent: t = (Threshold - OffsetResult) / ScaleResult. For example,
                        // Threshold 10 with offset 2 and scale 4 gives 2. A non-default BitMask
                        // alone also enters this branch, but with scale 1 and offset 0 it leaves t
                        // unchanged.
                        if (ConnectedAcquisitionInterpreter.ScaleResult != 1.0 ||
                            ConnectedAcquisitionInterpreter.OffsetResult != 0.0 ||
                            ConnectedAcquisitionInterpreter.BitMask != ulong.MaxValue)
                        {
                            t = (t - ConnectedAcquisitionInterpreter.OffsetResult) / ConnectedAcquisitionInterpreter.ScaleResult;
                        }

                        // A fresh bind passes uint.MaxValue for both handles, while a reattach
                        // passes the handles saved by the previous bind.
                        if (!reattach)
                        {
                            ClientTriggerSet = TriggerGroup.AddSingleTriggerSet(srcChannel, (TwinCAT.Scope2.Communications.TriggerCombineOptions)CombineOption, ReleaseOption, t, uint.MaxValue, uint.MaxValue);
                        }
                        else
                        {
                            ClientTriggerSet = TriggerGroup.AddSingleTriggerSet(srcChannel, (TwinCAT.Scope2.Communications.TriggerCombineOptions)CombineOption, ReleaseOption, t, ClientTriggerHandle, GroupHandle);
                        }

                        // The handles are kept for a later reattach.
                        ClientTriggerHandle = ClientTriggerSet.Handle;
                        GroupHandle = ClientTriggerSet.GroupHandle;
                    }
                    else
                    {
                        Enabled = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Errorhandler(ex);
            }
        }
        #endregion

        #region internal Members
        /// <summary>
        /// Throws WrongConfigurationException at the first problem found: no interpreter, an
        /// interpreter without an acquisition, or an array acquisition (ArrayLength &gt; 0) that
        /// does not force oversampling.
        /// </summary>
        internal override void Validate()
        {
            Acquisition acq = null;

            if (ConnectedAcquisitionInterpreter == null)
                throw new WrongConfigurationException(string.Format(Properties.Resource.ChannelTriggerSet_Validate_Missing_Acquisition_Interpreter_in__0__, this.Title));
            else
            {
                acq = ConnectedAcquisitionInterpreter.Acquisition;
                if (acq == null)
                    throw new WrongConfigurationException(string.Format(Properties.Resource.ChannelTriggerSet_Validate_Missing_Acquisition_in__0__, this.Title));
                else
                {
                    if (!acq.ForceOversampling && acq.ArrayLength > 0)
                        throw new WrongConfigurationException(string.Format(Properties.Resource.ChannelTriggerSet_Validate_Wrong_Acquisition_Settings_for_a_Trigger__0__, this.Title));
                }
            }
        }
        #endregion

        #region protected Members

        /// <summary>
        /// Only the interpreter guid is copied, not the interpreter object. Each assignment goes
        /// through the property setter, so it is validated and recorded for undo like a user edit.
        /// </summary>
        protected override void _SetCopy(MeasurementMemberBase org)
        {
            base._SetCopy(org);
            ChannelTriggerSet other = org as ChannelTriggerSet;
            if (other != null)
            {
                ReleaseOption = other.ReleaseOption;
                Threshold = other.Threshold;

                AcquisitionInterpreterGuid = other.AcquisitionInterpreterGuid;
            }
        }

        /// <summary>
        /// Resolves the stored AcquisitionInterpreterGuid to an object through the supplied map. A
        /// missing key leaves the connection unchanged, and an entry of another type makes the cast
        /// throw InvalidCastException.
        /// </summary>
        protected override void RefreshGUIDReferencesRecursive(Dictionary<Guid, MeasurementMemberBase> keyValuePairs)
        {
            base.RefreshGUIDReferencesRecursive(keyValuePairs);
            if (keyValuePairs.ContainsKey(AcquisitionInterpreterGuid))
            {
                ConnectedAcquisitionInterpreter = (AcquisitionInterpreter)keyValuePairs[AcquisitionInterpreterGuid];
            }
        }

        /// <summary>
        /// The four editable trigger properties become read-only whenever the scope state reports
        /// that it cannot be disconnected.
        /// </summary>
        public override void UpdatePropertyAttributes()
        {
            base.UpdatePropertyAttributes();
            SetReadOnly(!ScopeState.IsDisconnectable(), @"ReusedAcquisitionOrInterpreterGuid", @"ConnectedAcquisitionInterpreter", @"ReleaseOption", @"Threshold");
        }

        /// <summary>
        /// Each interpreter added as a child is watched for acquisition changes, forced to trigger
        /// usage and made the source of the reused guid. It becomes the connected interpreter only
        /// if its guid matches AcquisitionInterpreterGuid.
        /// </summary>
        protected override void OnSubMemberAdded(MeasurementMemberBase Added)
        {
            AcquisitionInterpreter ac = Added as AcquisitionInterpreter;
            if (ac != null)
            {
                ac.AcquisitionChanged += AcquisitionInterpreter_AcquisitionChanged;
                ac.AcquisitionValidating += AcquisitionInterpreter_AcquisitionValidating;

                if (ac.Guid == AcquisitionInterpreterGuid)
                    ConnectedAcquisitionInterpreter = ac;

                ac.Usage = DataUsage.Trigger;

                ReusedAcquisitionOrInterpreterGuid = ac.AcquisitionGUID;
            }

            base.OnSubMemberAdded(Added);
        }

        /// <summary>
        /// Removes the same two handlers, so a removed interpreter no longer updates or blocks this
        /// set.
        /// </summary>
        protected override void OnSubMemberRemoved(MeasurementMemberBase Removed)
        {
            AcquisitionInterpreter ac = Removed as AcquisitionInterpreter;
            if (ac != null)
            {
                ac.AcquisitionChanged -= AcquisitionInterpreter_AcquisitionChanged;
                ac.AcquisitionValidating -= AcquisitionInterpreter_AcquisitionValidating;
            }

            base.OnSubMemberRemoved(Removed);
        }

        /// <summary>
        /// Decides what dropping Element on this set may do, and nothing is allowed while the scope
        /// cannot be disconnected. Sequences are refused. Acquisitions are accepted only from the
        /// same namespace, with a fixed-size data type, and only if scalar or forced to oversample.
        /// </summary>
        protected override InteractionType _PrepaireInteraction(object Element, uint KeyState)
        {
            if (ScopeState.IsDisconnectable())
            {

                if (Element is Sequence)
                    return InteractionType.NotDefined;

                var acq = Element as Acquisition;
                if (acq != null)
                {
                    //Don't allow DataTypes who need extra length                  
                    if (acq.DataType.IsDynamicSizeType())
                        return InteractionType.NotDefined;

                    //Only allow scalar Acquisition Data from the same Measurement
                    if (acq.Namespace != Namespace || (!acq.ForceOversampling && acq.IsArray))
                        return InteractionType.NotDefined;

                    return InteractionType.CanMoveTo;
                }

                // Interpreters from another namespace fall through to NotDefined. Same-namespace
                // ones are refused only when their acquisition is a non-oversampled array.
                var acqInter = Element as AcquisitionInterpreter;
                if (acqInter != null)
                {
                    bool crossNamespace = acqInter.Namespace != Namespace;

                    if (!crossNamespace)
                    {
                        //Don't allow array Acquisition Data
                        if (acqInter.Acquisition != null
                            && (!acqInter.Acquisition.ForceOversampling && acqInter.Acquisition.IsArray))
                            return InteractionType.NotDefined;

                        // Holding Ctrl turns the drop into a re-parent; otherwise it is a move.
                        KeyStates cKS = KeyStates.CtrlButton;


                        if ((InteractionHelper.GetKeyBoardKeyState(KeyState) & cKS) == cKS)
                            return InteractionType.CanSetNewParentTo;
                        else
                            return InteractionType.CanMoveTo;

                    }
                }
            }

            return InteractionType.NotDefined;
        }


        /// <summary>
        /// Only the first acquisition or interpreter in the list is used, because the loop returns
        /// after it. An image acquisition also ends the loop but links nothing. The guid goes
        /// through the validator, which turns a child interpreter's guid into its acquisition's
        /// guid.
        /// </summary>
        protected override void _Link(List<object> Elements)
        {
            foreach (object element in Elements)
            {
                var acq = element as Acquisition;
                if (acq != null)
                {
                    if (!acq.DataType.IsImage())
                    {
                        ReusedAcquisitionOrInterpreterGuid = acq.Guid;
                    }

                    return;
                }

                var ai = element as AcquisitionInterpreter;
                if (ai != null)
                {
                    ReusedAcquisitionOrInterpreterGuid = ai.Guid;

                    return;
                }
            }
        }

        /// <summary>
        /// Each interpreter in the list is cloned into a new child and connected, so with several
        /// the last one stays connected. A failed TryDisconnect aborts the remaining elements.
        /// </summary>
        protected override void _Copy(List<object> Elements, bool UseOneParent, int SortPriority)
        {
            foreach (object element in Elements)
            {
                var acqInt = element as AcquisitionInterpreter;
                if (acqInt != null)
                {
                    if (!TryDisconnect())
                        return;

                    var InterCopy = new AcquisitionInterpreter();
                    InterCopy.SetCopy(acqInt);
                    AddMember(InterCopy);
                    this.ConnectedAcquisitionInterpreter = InterCopy;
                }
            }
        }
        #endregion

        #region --event handlers--
        /// <summary>
        /// The released handler is detached from the outgoing client trigger set here and attached
        /// to the new one below, so only the current set updates IsReleased.
        /// </summary>
        protected override void OnBeforeClientTriggerSetChanged()
        {
            base.OnBeforeClientTriggerSetChanged();
            if (ClientTriggerSet != null)
                ClientTriggerSet.ReleasedChanged -= ClientTriggerSet_ReleasedChanged;
        }

        protected override void OnClientTriggerSetChanged()
        {
            base.OnClientTriggerSetChanged();
            if (ClientTriggerSet != null)
                ClientTriggerSet.ReleasedChanged += ClientTriggerSet_ReleasedChanged;
        }

        #endregion

        #region IAcquisitionInterpreterRefencer
        /// <summary>
        /// Interface users of this event attach to AcquisitionGuidValidating, so they can cancel
        /// both direct guid changes and the child removal in
        /// OnBeforeConnectedAcquisitionInterpreterChanged.
        /// </summary>
        event EventHandler<ValidatingEventArgs> IAcquisitionInterpreterRefencer.ReferencedAcquisitionInterpreterGuidValidating
        {
            add { AcquisitionGuidValidating += value; }
            remove { AcquisitionGuidValidating -= value; }
        }

        event EventHandler<ValidatingEventArgs> IAcquisitionInterpreterRefencer.AcquisitionOrInterpreterValidating
        {
            add { ReusedAcquisitionOrInterpreterGuidValidating += value; }
            remove { ReusedAcquisitionOrInterpreterGuidValidating -= value; }
        }

        event EventHandler IAcquisitionInterpreterRefencer.AcquisitionOrInterpreterChanged
        {
            add { ReusedAcquisitionOrInterpreterGuidChanged += value; }
            remove { ReusedAcquisitionOrInterpreterGuidChanged -= value; }
        }

        /// <summary>
        /// Setting through the interface takes the same validated, undoable path as the class
        /// property.
        /// </summary>
        Guid IAcquisitionInterpreterRefencer.ReferencedAcquisitionInterpreterGuid
        {
            get { return AcquisitionInterpreterGuid; }
            set { AcquisitionInterpreterGuid = value; }
        }

        AcquisitionInterpreter IAcquisitionInterpreterRefencer.ReferencedAcquisitionInterpreter
        {
            get { return ConnectedAcquisitionInterpreter; }
            set { ConnectedAcquisitionInterpreter = value; }
        }

        Guid IAcquisitionInterpreterRefencer.AcquisitionOrInterpreter
        {
            get { return ReusedAcquisitionOrInterpreterGuid; }
            set { ReusedAcquisitionOrInterpreterGuid = value; }
        }
        #endregion

        /// <summary>
        /// Looks up an interpreter by guid through the base class search.
        /// </summary>
        public override AcquisitionInterpreter GetInterpeter(Guid guid)
        {
            return FirstOrDefault<AcquisitionInterpreter>(x => x.Guid == guid);
        }

        #region Eventhandler
        /// <summary>
        /// Copies the client trigger set's Released flag into IsReleased. If reading it fails,
        /// IsReleased keeps its previous value.
        /// </summary>
        void ClientTriggerSet_ReleasedChanged(object sender, EventArgs e)
        {
            try
            {
                if (sender is TcAdsScopeClientSingleTriggerSet)
                    IsReleased = ((TcAdsScopeClientSingleTriggerSet)sender).Released;
            }
            catch
            {
                //if the measurement was delete reading this property will fail
            }
        }

        /// <summary>
        /// When a watched child switches acquisition, the reused guid follows it, or becomes
        /// Guid.Empty if the acquisition is now null. Any watched child triggers this, not only the
        /// connected one.
        /// </summary>
        private void AcquisitionInterpreter_AcquisitionChanged(object sender, System.EventArgs e)
        {
            AcquisitionInterpreter interpreter = sender as AcquisitionInterpreter;
            if (interpreter != null)
            {
                ReusedAcquisitionOrInterpreterGuid = interpreter.Acquisition?.Guid ?? Guid.Empty;
            }

        }

        /// <summary>
        /// A child interpreter may change its acquisition only if this set can be disconnected.
        /// </summary>
        private void AcquisitionInterpreter_AcquisitionValidating(object sender, ValidatingEventArgs e)
        {
            if (!TryDisconnect())
                e.Cancel = true;
        }
        #endregion
    }
}
