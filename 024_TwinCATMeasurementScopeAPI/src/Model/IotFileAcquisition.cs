/*
 * Describes a TwinCAT acquisition channel that reads one signal from a file on an IoT device in
 * TwinCAT binary format, building on HistoricalAcquisition. The constructor fixes the data access
 * mode, gives the object an empty records container and, when user settings are enabled, copies
 * defaults from a stored template. Path, SymbolName and ValueByteOffset share one setter pattern:
 * skip unchanged values, validate by trying a disconnect and then raising a cancellable event,
 * apply the value between changing and changed notifications, and append an undoable command to
 * the UndoRedoManager. The Description getter packs these fields and the inherited channel
 * settings into a ChannelDescription, and the comparison overrides decide when two acquisitions
 * share a target or a target group.
 */
using System;
using System.ComponentModel;
using System.Linq;

using TwinCAT.Ads;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.Converter;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.Communications.TargetDefinitions;
using Exception = System.Exception;

namespace TwinCAT.Measurement.Scope.API.Model
{
    /// <summary>
    /// IoT-File Acquisition
    /// </summary>
    public class IotFileAcquisition : HistoricalAcquisition
    {
        /// <summary>
        /// Backing field for Path and the folder handed to ChannelDescription; it stays null until
        /// assigned, either by the user-settings copy or by the setter.
        /// </summary>
        string _path;

        /// <summary>
        /// Backing field for ValueByteOffset, passed to ChannelDescription; defaults to 0.
        /// </summary>
        uint _valueByteOffset;

        /// <summary>
        /// Backing field for SymbolName; it is also the whole result of GetFullName, so it is null
        /// until a name is assigned.
        /// </summary>
        string _symbolName;

        /// <summary>
        /// Constructor
        /// </summary>
        public IotFileAcquisition()
        {
            // These four values form the only mode the Description getter accepts: it needs
            // TwinCAT as the source and TcBinary as the format, and throws for any other
            // combination.
            DataAccess.Source = DataAccessMode.SourceType.TwinCAT;
            DataAccess.Protocoll = DataAccessMode.ProtocollType.IoT_File;
            DataAccess.Format = DataAccessMode.FormatType.TcBinary;
            DataAccess.TimeContext = DataAccessMode.TimeContextType.Present;

            // Starts with an empty container rather than null, so Records and Description always
            // have a container to pass along.
            this.Records = new RecordsContainer();

            // The copy goes through the public Path, SymbolName and ValueByteOffset setters, so
            // each copied value is validated, raises its events and is appended to the undo
            // history like a user edit.
            if (ScopeProjectBase.UseUserSettings)
                _SetCopy(ScopeUserSettings.Instance.IotFileAcquisition);

            // Assigned after the template copy, so these two values hold no matter what the
            // template contains.
            IsFileBased = false;
            FilePath = String.Empty;
        }
        /// <summary>
        /// Copy Constructor
        /// </summary>
        public IotFileAcquisition(IotFileAcquisition iotFileAcq) : base(iotFileAcq)
        {
        }

        /// <summary>
        /// Channel Description
        /// </summary>
        public override ChannelDescription Description
        {
            get
            {
                // For BIT data the size is the number of bytes needed for Oversample bits, rounded
                // up; for example Oversample 10 gives 10 / 8 = 1, the remainder 2 adds one byte,
                // so 2. The getter writes this into the shared _variableSize field as a side
                // effect.
                if (DataType == Scope2DataType.BIT)
                {
                    _variableSize = Oversample / 8;
                    if ((Oversample % 8) > 0)
                        _variableSize++;
                }

                TwinCAT.Scope2.Communications.ChannelDescription channelDescription = null;
                // Only the TwinCAT source with TcBinary format builds a description; any other
                // mode throws, with the current DataAccess value in the message.
                if (DataAccess.Source == DataAccessMode.SourceType.TwinCAT && DataAccess.Format == DataAccessMode.FormatType.TcBinary)
                    channelDescription = new ChannelDescription(DataType, _variableSize, FileHandle,
                                                                DataAccess, _path, SampleTime,
                                                                Records, _symbolName, _valueByteOffset,
                                                                ForceOversampling, Oversample,
                                                                TimeOffset, ArrayLength, ContextMask);
                else
                    throw new Exception(String.Format(Properties.Resource.IotFileAcquisition_Description_DataAccessmode___0___not_supported_, DataAccess));

                // Save and compression options are not constructor arguments, so they are set on
                // the finished description.
                channelDescription.SaveOption = SaveOption;

                channelDescription.CompressionMode = CompressionMode;

                // Takes the first SavedExternalInformation child, if any; when there is none,
                // ExternalFilePath keeps whatever ChannelDescription sets by default.
                SavedExternalInformation ext = (from s in SubMember.OfType<SavedExternalInformation>()
                                                select s).FirstOrDefault();
                if (ext != null)
                {
                    channelDescription.ExternalFilePath = ext.ExternalFilePath;
                }

                return channelDescription;
            }
        }


#region Path
        /// <summary>
        /// Folder path on IoT device 
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ResourceDescription("IotFileAcquisition.Path"), ResourceCategory("Category.SymbolIotFile"), ResourceDisplayName("IotFileAcquisition.Path")]
        [Visible(true)]
        [ReadOnly(true)]
        public string Path
        {
            get
            {
                return _path;
            }

            set
            {
                // Assigning the current value does nothing: no validation, no events and no undo
                // entry.
                if (_path != value)
                {
                    // The command text shows the new value first and then the old one. The command
                    // is built before validation and is dropped if validation refuses the change.
                    MeasurementCommand measurementCommand = new MeasurementCommand(string.Format("{0}.Path <{1}->{2}>", Title, value, _path), Namespace);
                    if (OnPathValidating(value))
                    {
                        measurementCommand.PreValue = _path;
                        measurementCommand.SetValue = value;
                        // Undo and redo wrap the assignment in the same changing and changed
                        // notifications as a direct set, so listeners see the same sequence either
                        // way.
                        measurementCommand.UndoAction = delegate (object preVal)
                        {
                            OnBeforePathChanged();
                            _path = (string)preVal;
                            OnPathChanged();
                        };
                        measurementCommand.RedoAction = delegate (object setVal)
                        {
                            OnBeforePathChanged();
                            _path = (string)setVal;
                            OnPathChanged();
                        };
                        // On the first assignment, when the old path is null, the changing
                        // notification is skipped, but the changed notification is still raised.
                        if (_path != null)
                            OnBeforePathChanged();
                        _path = value;
                        OnPathChanged();
                        // The command is appended only after the new value is already in place.
                        UndoRedoManager.Instance.Append(measurementCommand);
                    }
                }
            }
        }

        /// <summary>
        /// When overriding in a derived class, provides validation logic.
        /// </summary>
        protected internal virtual bool OnPathValidating(string value)
        {
            bool EventValue;

            // A change is refused outright if TryDisconnect returns false; PathValidating handlers
            // are not called in that case.
            EventValue = TryDisconnect();

            if (EventValue == false)
                return false;

            var e = new ValidatingEventArgs(value);
            PathValidating?.Invoke(this, e);
            // Any handler can veto the change by setting Cancel on the shared event args.
            return (e.Cancel == false);
        }
        /// <summary>
        /// Handlers receive the proposed path in ValidatingEventArgs before it is applied, and can
        /// reject it through Cancel.
        /// </summary>
        public event EventHandler<ValidatingEventArgs> PathValidating;

        /// <summary>
        /// Raise Property Change Event
        /// </summary>
        protected internal virtual void OnBeforePathChanged()
        {
            RaisePropertyChanging("Path");
        }
        /// <summary>
        /// Raised before the property-changed notification for Path.
        /// </summary>
        public event EventHandler PathChanged;
        /// <summary>
        /// When overridden in a derived class, occurs when the <see cref="Path" /> property value changes.
        /// </summary>
        protected internal virtual void OnPathChanged()
        {
            PathChanged?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged("Path", true);
        }
#endregion

#region TimeRangeId
        /// <summary>
        /// ID of unused time range
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategory("Category.SymbolIotFile")]
        [Visible(false)]
        [ReadOnly(true)]
        public override ulong TimeRangeId
        {
            // Only passes through to the base property; the override exists to attach the hidden,
            // read-only browsing attributes above.
            get => base.TimeRangeId;
            set => base.TimeRangeId = value;
        }
#endregion

#region Records
        /// <summary>
        /// Records container
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ResourceDescription("IotFileAcquisition.Records"), ResourceCategory("Category.SymbolIotFile"), ResourceDisplayName("IotFileAcquisition.Records")]
        [Visible(true)]
        [ReadOnly(false)]
        [TypeConverter(typeof(IotFileRecordTypeConverter))]
        public override RecordsContainer Records
        {
            // Only passes through to the base property; the override attaches
            // IotFileRecordTypeConverter and the IoT-file category for editing.
            get => base.Records;
            set => base.Records = value;
        }
#endregion

#region ValueByteOffset
        /// <summary>
        /// Value Byte Offset
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ResourceDescription("IotFileAcquisition.ValueByteOffset"), ResourceCategory("Category.SymbolIotFile"), ResourceDisplayName("IotFileAcquisition.ValueByteOffset")]
        [Visible(true)]
        [ReadOnly(true)]
        public uint ValueByteOffset
        {
            get
            {
                return _valueByteOffset;
            }
            set
            {
                // Same pattern as Path, except that the changing notification is always raised,
                // because a uint has no null first state.
                if (_valueByteOffset != value)
                {
                    MeasurementCommand measurementCommand = new MeasurementCommand(string.Format("{0}.ValueByteOffset <{1}->{2}>", Title, value, _valueByteOffset), Namespace);
                    if (OnValueByteOffsetValidating(value))
                    {
                        // The values are boxed as object, and the undo and redo delegates cast
                        // them back to uint, so both must stay uint.
                        measurementCommand.PreValue = _valueByteOffset;
                        measurementCommand.SetValue = value;
                        measurementCommand.UndoAction = delegate (object preVal)
                        {
                            OnBeforeValueByteOffsetChanged();
                            _valueByteOffset = (uint)preVal;
                            OnValueByteOffsetChanged();
                        };
                        measurementCommand.RedoAction = delegate (object setVal)
                        {
                            OnBeforeValueByteOffsetChanged();
                            _valueByteOffset = (uint)setVal;
                            OnValueByteOffsetChanged();
                        };
                        OnBeforeValueByteOffsetChanged();
                        _valueByteOffset = value;
                        OnValueByteOffsetChanged();
                        UndoRedoManager.Instance.Append(measurementCommand);
                    }
                }
            }
        }

        /// <summary>
        /// When overriding in a derived class, provides validation logic.
        /// </summary>
        protected internal virtual bool OnValueByteOffsetValidating(uint value)
        {
            bool EventValue;

            // Same gate as Path: a failed disconnect refuses the change before any
            // ValueByteOffsetValidating handler runs.
            EventValue = TryDisconnect();

            if (EventValue == false)
                return false;

            var e = new ValidatingEventArgs(value);
            ValueByteOffsetValidating?.Invoke(this, e);
            return (e.Cancel == false);
        }
        public event EventHandler<ValidatingEventArgs> ValueByteOffsetValidating;

        /// <summary>
        /// Raise Property Change Event
        /// </summary>
        protected internal virtual void OnBeforeValueByteOffsetChanged()
        {
            RaisePropertyChanging("ValueByteOffset");
        }

        /// <summary>
        /// Occurs when the <see cref="ValueByteOffset" /> property value changes.
        /// </summary>
        public event EventHandler ValueByteOffsetChanged;

        /// <summary>
        /// When overridden in a derived class, occurs when the <see cref="ValueByteOffset" /> property value changes.
        /// </summary>
        protected internal virtual void OnValueByteOffsetChanged()
        {
            ValueByteOffsetChanged?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged("ValueByteOffset", true);
        }
#endregion

#region SymbolName
        /// <summary>
        /// Name of signal
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ResourceDescription("IotFileAcquisition.SymbolName"), ResourceCategory("Category.SymbolIotFile"), ResourceDisplayName("IotFileAcquisition.SymbolName")]
        [Visible(true)]
        [ReadOnly(true)]
        public string SymbolName
        {
            get
            {
                return _symbolName;
            }

            set
            {
                // Same pattern as Path, including skipping the changing notification when the old
                // name is null.
                if (_symbolName != value)
                {
                    MeasurementCommand measurementCommand = new MeasurementCommand(string.Format("{0}.SymbolName <{1}->{2}>", Title, value, _symbolName), Namespace);
                    if (OnSymbolNameValidating(value))
                    {
                        measurementCommand.PreValue = _symbolName;
                        measurementCommand.SetValue = value;
                        measurementCommand.UndoAction = delegate (object preVal)
                        {
                            OnBeforeSymbolNameChanged();
                            _symbolName = (string)preVal;
                            OnSymbolNameChanged();
                        };
                        measurementCommand.RedoAction = delegate (object setVal)
                        {
                            OnBeforeSymbolNameChanged();
                            _symbolName = (string)setVal;
                            OnSymbolNameChanged();
                        };
                        if (_symbolName != null)
                            OnBeforeSymbolNameChanged();
                        _symbolName = value;
                        OnSymbolNameChanged();
                        UndoRedoManager.Instance.Append(measurementCommand);
                    }
                }
            }
        }

        /// <summary>
        /// When overriding in a derived class, provides validation logic.
        /// </summary>
        protected internal virtual bool OnSymbolNameValidating(string value)
        {
            bool EventValue;

            // A failed disconnect refuses the new name before SymbolNameValidating handlers are
            // called.
            EventValue = TryDisconnect();

            if (EventValue == false)
                return false;

            var e = new ValidatingEventArgs(value);
            SymbolNameValidating?.Invoke(this, e);
            return (e.Cancel == false);
        }
        public event EventHandler<ValidatingEventArgs> SymbolNameValidating;

        /// <summary>
        /// Raise Property Change Event
        /// </summary>
        protected internal virtual void OnBeforeSymbolNameChanged()
        {
            RaisePropertyChanging("SymbolName");
        }
        public event EventHandler SymbolNameChanged;
        /// <summary>
        /// When overridden in a derived class, occurs when the <see cref="SymbolName" /> property value changes.
        /// </summary>
        protected internal virtual void OnSymbolNameChanged()
        {
            SymbolNameChanged?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged("SymbolName", true);
            // The full-name notification is raised as well, because GetFullName returns the symbol
            // name.
            RaiseFullNameChanged();
        }
#endregion

        /// <summary>
        /// The base state is copied first. The three IoT-file fields are copied only when the
        /// source is also an IotFileAcquisition, and they go through the setters, so each one can
        /// be refused by validation and each accepted one adds an undo entry.
        /// </summary>
        protected override void _SetCopy(MeasurementMemberBase org)
        {
            base._SetCopy(org);

            if (org is IotFileAcquisition)
            {
                IotFileAcquisition orgHAcq = org as IotFileAcquisition;

                Path = orgHAcq.Path;
                SymbolName = orgHAcq.SymbolName;
                ValueByteOffset = orgHAcq.ValueByteOffset;
            }
        }

        /// <summary>
        /// Checks if the Acquisitions are equal unless the records
        /// </summary>
        /// <param name="Acquisition"></param>
        /// <returns></returns>
        public override bool HasSameTargetExceptRecords(HistoricalAcquisition Acquisition)
        {
            try
            {
                // A null argument or another acquisition type gives false. Otherwise the base
                // comparison must hold and offset, symbol name and path must match; string ==
                // compares ordinally, and two nulls count as equal. Any exception is turned into
                // false.
                IotFileAcquisition acq = Acquisition as IotFileAcquisition;
                return (acq != null && base.HasSameTargetExceptRecords(Acquisition) && ValueByteOffset == acq.ValueByteOffset && SymbolName == acq.SymbolName && Path == acq.Path);
            }
            catch (Exception ex)
            {
                return false;
            }

        }

        /// <summary>
        /// Checks if the Acquisitions are equal
        /// </summary>
        /// <param name="Acquisition"></param>
        /// <returns></returns>
        public override bool HasSameTarget(Acquisition Acquisition)
        {
            try
            {

                IotFileAcquisition acq = Acquisition as IotFileAcquisition;
                // Adds the Records comparison on top of the check that ignores records; it calls
                // the virtual HasSameTargetExceptRecords on this instance.
                return (acq != null && HasSameTargetExceptRecords(acq) && Records == acq.Records);

            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Checks if the historical Acquisitions are in the same target group
        /// </summary>
        /// <param name="Acquisition"></param>
        /// <returns></returns>
        public override bool HasSameTargetGroup(HistoricalAcquisition Acquisition)
        {
            // A null argument or another acquisition type is never in the same group.
            IotFileAcquisition acq = Acquisition as IotFileAcquisition;

            // Grouping looks at the path only. A path that was never set compares like any other
            // value, so two unset paths share a group.
            return (acq != null && string.Equals(Path, acq.Path));
        }

        /// <summary>
        /// Every instance returns the same hash, so hashing never tells two acquisitions apart, and
        /// the hash stays consistent with any equality defined elsewhere.
        /// </summary>
        public override int GetHashCode()
        {
            return 0;
        }

        /// <summary>
        /// Update UITypeEditor attributes
        /// </summary>
        public override void UpdatePropertyAttributes()
        {
            // The calls run in order, and a later call for the same property sets its state again.
            // Records appears in three of them, so the final call, driven by LockedSettings,
            // decides its read-only state after the disconnectable-state check.
            base.UpdatePropertyAttributes();
            this.SetReadOnly(LockedSettings, "ValueByteOffset", "TimeRangeId", "Records");
            this.SetBrowsable(IsHistorical, "Records");
            // Sample-time settings are always read-only for this acquisition type.
            this.SetReadOnly(true, "UseTaskSampleTime", "SampleTime");
            this.SetReadOnly(InteractionHelper.IsDisconnectableState(this) == false, "Records");
            this.SetReadOnly(LockedSettings, "ValueByteOffset", "Name", "Path", "Records");
        }

        /// <summary>
        /// Returns the name of the symbol
        /// </summary>
        /// <returns></returns>
        public override string GetFullName()
        {
            // The full name is the bare symbol name with no prefix, and it is null until
            // SymbolName is assigned.
            return _symbolName;
        }
    }
}
