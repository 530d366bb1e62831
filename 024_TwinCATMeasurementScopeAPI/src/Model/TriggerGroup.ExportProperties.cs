/*
 * Holds a trigger group's editable settings for silent mode, sub-save and export file naming,
 * export location and timing, the export configuration and the reporting triplets. The public
 * setters share one pattern: they skip unchanged values and ask a validating hook that raises a
 * cancelable event. They then build a MeasurementCommand holding old and new values with undo and
 * redo lambdas, notify, write the backing field, notify again and append the command to
 * UndoRedoManager.Instance. The undo and redo lambdas repeat the notify-write-notify steps, so
 * listeners see the same notifications whichever way a value arrives. ExportConfiguration is
 * parsed lazily from ExportConfigurationString, and each configuration change writes its XML back
 * into that string. IsSilent is pushed down to child trigger sets, and ExportTimeMode is tied to
 * the configuration's format.
 */
namespace TwinCAT.Measurement.Scope.API.Model
{
    using System;
    using System.Linq;
    using System.ComponentModel;
    using System.Xml.Serialization;
    using TwinCAT.Measurement.Scope.API.Converter;
    using TwinCAT.Measurement.Scope.API.Export;
    using TwinCAT.Measurement.Scope.API.Helper;
    using TwinCAT.Measurement.Scope.API.Model.Reporting;
    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Scope2.Communications;


    public partial class TriggerGroup : ScopeMemberContainerBase
    {
        /// <summary>
        /// Silent flag of the group; after every set, undo or redo, OnIsSilentChanged copies the
        /// value onto each TriggerSet in subMember, so the group and its sets end up with the same
        /// flag.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [ResourceDescription("TriggerGroup.Silent", null)]
        [ResourceCategory("Trigger Group", null)]
        [ResourceDisplayName("TriggerGroup.Silent", null)]
        public bool IsSilent
        {
            get => _isSilent;

            set
            {
                // Assigning the current value does nothing: no validation event, no notification
                // and no undo entry.
                if (_isSilent != value)
                {
                    // The description puts the new value first and the old one second: a group
                    // titled "G1" going from false to true yields "G1.IsSilent <True->False>". The
                    // command is built before validation and is simply dropped when validation
                    // fails.
                    var command = new MeasurementCommand(string.Format("{0}.IsSilent <{1}->{2}>", this.Title, value, _isSilent), this.Namespace);
                    if (OnIsSilentValidating(value))
                    {
                        command.PreValue = _isSilent;
                        command.SetValue = value;
                        // Undo and redo receive the stored PreValue and SetValue as object and
                        // cast them back to bool; they repeat the before/after notifications, so
                        // the child trigger sets are updated again on either path.
                        command.UndoAction = preVal =>
                        {
                            OnBeforeIsSilentChanged();
                            _isSilent = (bool)preVal;
                            OnIsSilentChanged();
                        };
                        command.RedoAction = setVal =>
                        {
                            OnBeforeIsSilentChanged();
                            _isSilent = (bool)setVal;
                            OnIsSilentChanged();
                        };
                        // The value is applied here directly, and the command is appended only
                        // after the change and all of its notifications have run.
                        OnBeforeIsSilentChanged();
                        _isSilent = value;
                        OnIsSilentChanged();
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        /// <summary>
        /// Cancel is reset to false before the handlers run, and true means the value may be
        /// applied. All handlers share one ValidatingEventArgs, so with several subscribers the
        /// last one to write Cancel decides.
        /// </summary>
        protected internal virtual bool OnIsSilentValidating(bool value)
        {
            var eventArgs = new ValidatingEventArgs(value);
            eventArgs.Cancel = false;

            if (IsSilentValidating != null)
                IsSilentValidating(this, eventArgs);

            return eventArgs.Cancel == false;
        }

        public event EventHandler<ValidatingEventArgs> IsSilentValidating;

        protected internal virtual void OnBeforeIsSilentChanged()
        {
            this.RaisePropertyChanging(nameof(IsSilent));
        }

        public event EventHandler IsSilentChanged;

        protected internal virtual void OnIsSilentChanged()
        {
            // Runs before the group's own notifications, so IsSilentChanged and PropertyChanged
            // listeners already find the trigger sets carrying the new flag.
            foreach (TriggerSet tset in subMember.OfType<TriggerSet>())
            {
                tset.IsSilent = IsSilent;
            }

            IsSilentChanged?.Invoke(this, EventArgs.Empty);

            this.RaisePropertyChanged(nameof(IsSilent), true);
        }

        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [Visible(true)]
        [ResourceDisplayName("TriggerGroup.FileNameMask", null)]
        [ResourceDescription("TriggerGroup.FileNameMask", null)]
        [ResourceCategory("Trigger Group", null)]
        public string SubSaveNameMask
        {
            get => _SubSaveNameMask;

            set
            {
                // Unlike IsSilent, validation is part of the guard, so the command is only built
                // once the new value has been accepted.
                if (_SubSaveNameMask != value && OnSubSaveNameMaskValidating(value))
                {
                    var command = new MeasurementCommand(string.Format("{0}.SubSaveNameMask <{1}->{2}>", this.Title, value, _SubSaveNameMask), this.Namespace);
                    command.PreValue = _SubSaveNameMask;
                    command.SetValue = value;
                    command.UndoAction = preVal =>
                    {
                        OnBeforeSubSaveNameMaskChanged();
                        _SubSaveNameMask = (string)preVal;
                        OnSubSaveNameMaskChanged();
                    };
                    command.RedoAction = setVal =>
                    {
                        OnBeforeSubSaveNameMaskChanged();
                        _SubSaveNameMask = (string)setVal;
                        OnSubSaveNameMaskChanged();
                    };
                    // The changing notification is raised only when the old mask is non-null; an
                    // assignment from null goes straight to the changed notification. Undo and
                    // redo always raise both.
                    if (_SubSaveNameMask != null)
                    {
                        OnBeforeSubSaveNameMaskChanged();
                    }
                    _SubSaveNameMask = value;
                    OnSubSaveNameMaskChanged();
                    UndoRedoManager.Instance.Append(command);
                }
            }
        }

        /// <summary>
        /// The setter applies the value only when this returns true; the work is handed to
        /// RaiseValidationEvent together with this property's validating event.
        /// </summary>
        protected internal virtual bool OnSubSaveNameMaskValidating(string value)
        {
            return RaiseValidationEvent(SubSaveNameMaskValidating, value);
        }

        public event EventHandler<ValidatingEventArgs> SubSaveNameMaskValidating;

        protected internal virtual void OnBeforeSubSaveNameMaskChanged()
        {
            this.RaisePropertyChanging(nameof(SubSaveNameMask));
        }

        public event EventHandler SubSaveNameMaskChanged;

        protected internal virtual void OnSubSaveNameMaskChanged()
        {
            // The Changed event is passed to RaisePropertyChanged together with the property name
            // rather than invoked here, unlike IsSilent and ExportPath, which invoke their events
            // themselves.
            this.RaisePropertyChanged(nameof(SubSaveNameMask), SubSaveNameMaskChanged, true);
        }

        /// <summary>
        /// Computed and therefore excluded from XML serialization and the property grid. It is
        /// false only when Visible is false and the hierarchy visibility setting is Hidden; either
        /// condition alone makes it true.
        /// </summary>
        [XmlIgnore, Browsable(false)]
        internal bool VisibleInExport => this.Visible || (((IEnvironmentSettings)this).VSHierarchySettings != HierarchyVisibility.Hidden);

        /// <summary>
        /// Mask for export file names, kept apart from SubSaveNameMask; its setter follows the same
        /// guarded pattern, with validation in the condition and the command built afterwards.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [Visible(true)]
        [ResourceDisplayName("TriggerGroup.FileNameMask", null)]
        [ResourceDescription("TriggerGroup.FileNameMask", null)]
        [ResourceCategory("Export", null)]
        public string ExportFileNameMask
        {
            get => _ExportFileNameMask;

            set
            {
                if (_ExportFileNameMask != value && OnExportFileNameMaskValidating(value))
                {
                    var command = new MeasurementCommand(string.Format("{0}.ExportFileNameMask <{1}->{2}>", this.Title, value, _ExportFileNameMask), this.Namespace);
                    command.PreValue = _ExportFileNameMask;
                    command.SetValue = value;
                    command.UndoAction = preVal =>
                    {
                        OnBeforeExportFileNameMaskChanged();
                        _ExportFileNameMask = (string)preVal;
                        OnExportFileNameMaskChanged();
                    };
                    command.RedoAction = setVal =>
                    {
                        OnBeforeExportFileNameMaskChanged();
                        _ExportFileNameMask = (string)setVal;
                        OnExportFileNameMaskChanged();
                    };
                    // As with SubSaveNameMask, no changing notification is raised when the
                    // previous mask was null.
                    if (_ExportFileNameMask != null)
                    {
                        OnBeforeExportFileNameMaskChanged();
                    }
                    _ExportFileNameMask = value;
                    OnExportFileNameMaskChanged();
                    UndoRedoManager.Instance.Append(command);
                }
            }
        }

        protected internal virtual bool OnExportFileNameMaskValidating(string value)
        {
            return RaiseValidationEvent(ExportFileNameMaskValidating, value);
        }

        public event EventHandler<ValidatingEventArgs> ExportFileNameMaskValidating;

        protected internal virtual void OnBeforeExportFileNameMaskChanged()
        {
            this.RaisePropertyChanging(nameof(ExportFileNameMask));
        }

        public event EventHandler ExportFileNameMaskChanged;

        protected internal virtual void OnExportFileNameMaskChanged()
        {
            this.RaisePropertyChanged(nameof(ExportFileNameMask), ExportFileNameMaskChanged, true);
        }


        /// <summary>
        /// Target directory for exports, with PathEditor attached as the type converter for this
        /// property.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [Visible(true)]
        [ResourceDisplayName("TriggerGroup.ExportPath", null)]
        [ResourceDescription("TriggerGroup.ExportPath", null)]
        [ResourceCategory("Export", null)]
        [TypeConverter(typeof(PathEditor))]
        public string ExportPath
        {
            get => _ExportPath;

            set
            {
                if (_ExportPath != value)
                {
                    var command = new MeasurementCommand(string.Format("{0}.ExportPath <{1}->{2}>", this.Title, value, _ExportPath), this.Namespace);
                    // Validation runs after the command has been built, so a rejected path leaves
                    // only an unused command object and no state change.
                    if (OnExportPathValidating(value))
                    {
                        command.PreValue = _ExportPath;
                        command.SetValue = value;
                        command.UndoAction = preVal =>
                        {
                            OnBeforeExportPathChanged();
                            _ExportPath = (string)preVal;
                            OnExportPathChanged();
                        };
                        command.RedoAction = setVal =>
                        {
                            OnBeforeExportPathChanged();
                            _ExportPath = (string)setVal;
                            OnExportPathChanged();
                        };
                        // Skips the changing notification when no path had been set before.
                        if (_ExportPath != null)
                        {
                            OnBeforeExportPathChanged();
                        }
                        _ExportPath = value;
                        OnExportPathChanged();
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true unless a handler sets Cancel on the shared event arguments; no rule of its
        /// own restricts the path.
        /// </summary>
        protected internal virtual bool OnExportPathValidating(string value)
        {
            var eventArgs = new ValidatingEventArgs(value);

            this.ExportPathValidating?.Invoke(this, eventArgs);

            return eventArgs.Cancel == false;
        }

        public event EventHandler<ValidatingEventArgs> ExportPathValidating;

        protected internal virtual void OnBeforeExportPathChanged()
        {
            this.RaisePropertyChanging(nameof(ExportPath));
        }

        public event EventHandler ExportPathChanged;

        /// <summary>
        /// ExportPathChanged is invoked before the PropertyChanged notification, so its handlers
        /// run first.
        /// </summary>
        protected internal virtual void OnExportPathChanged()
        {
            this.ExportPathChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged(nameof(ExportPath), true);
        }

        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [Visible(true)]
        [ResourceDisplayName("TriggerGroup.SeparateDirectoryPerExport", null)]
        [ResourceDescription("TriggerGroup.SeparateDirectoryPerExport", null)]
        [ResourceCategory("Export", null)]
        public bool SeparateDirectoryPerExport
        {
            get => _SeparateDirectoryPerExport;

            set
            {
                // Validation is part of the guard here. Unlike the string properties, the changing
                // notification is raised unconditionally below, since a bool old value cannot be
                // null.
                if (_SeparateDirectoryPerExport != value && OnSeparateDirectoryPerExportValidating(value))
                {
                    var command = new MeasurementCommand(string.Format("{0}.SeparateDirectoryPerExport <{1}->{2}>", this.Title, value, _SeparateDirectoryPerExport), this.Namespace);
                    command.PreValue = _SeparateDirectoryPerExport;
                    command.SetValue = value;
                    command.UndoAction = preVal =>
                    {
                        OnBeforeSeparateDirectoryPerExportChanged();
                        _SeparateDirectoryPerExport = (bool)preVal;
                        OnSeparateDirectoryPerExportChanged();
                    };
                    command.RedoAction = setVal =>
                    {
                        OnBeforeSeparateDirectoryPerExportChanged();
                        _SeparateDirectoryPerExport = (bool)setVal;
                        OnSeparateDirectoryPerExportChanged();
                    };
                    OnBeforeSeparateDirectoryPerExportChanged();
                    _SeparateDirectoryPerExport = value;
                    OnSeparateDirectoryPerExportChanged();
                    UndoRedoManager.Instance.Append(command);
                }
            }
        }

        protected internal virtual bool OnSeparateDirectoryPerExportValidating(bool value)
        {
            return RaiseValidationEvent(SeparateDirectoryPerExportValidating, value);
        }

        public event EventHandler<ValidatingEventArgs> SeparateDirectoryPerExportValidating;

        protected internal virtual void OnBeforeSeparateDirectoryPerExportChanged()
        {
            this.RaisePropertyChanging(nameof(SeparateDirectoryPerExport));
        }

        public event EventHandler SeparateDirectoryPerExportChanged;

        /// <summary>
        /// Besides the change notification, the property attributes are signalled as changed.
        /// ExportTimeMode and ExportConfiguration do the same, but the other properties in this
        /// group do not.
        /// </summary>
        protected internal virtual void OnSeparateDirectoryPerExportChanged()
        {
            this.RaisePropertyChanged(nameof(SeparateDirectoryPerExport), SeparateDirectoryPerExportChanged, true);
            this.OnPropertyAttributesChanged();
        }

        /// <summary>
        /// Export time mode. SinceLastTrigger is accepted only while the export configuration uses
        /// the DAT format, and OnExportConfigurationChanged switches the mode back to TimeRange
        /// when a non-DAT configuration is set.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [Visible(true)]
        [ResourceDisplayName("TriggerGroup.TimeRangeMode", null)]
        [ResourceDescription("TriggerGroup.TimeRangeMode", null)]
        [ResourceCategory("Export", null)]
        [TypeConverter(typeof(TriggerExportTimeModesConverter))]
        public TriggerExportTimeModes ExportTimeMode
        {
            get => _ExportTimeMode;

            set
            {
                if (_ExportTimeMode != value)
                {
                    var command = new MeasurementCommand(string.Format("{0}.ExportTimeMode <{1}->{2}>", this.Title, value, _ExportTimeMode), this.Namespace);
                    if (OnExportTimeModeValidating(value))
                    {
                        command.PreValue = _ExportTimeMode;
                        command.SetValue = value;
                        command.UndoAction = preVal =>
                        {
                            OnBeforeExportTimeModeChanged();
                            _ExportTimeMode = (TriggerExportTimeModes)preVal;
                            OnExportTimeModeChanged();
                        };
                        command.RedoAction = setVal =>
                        {
                            OnBeforeExportTimeModeChanged();
                            _ExportTimeMode = (TriggerExportTimeModes)setVal;
                            OnExportTimeModeChanged();
                        };
                        OnBeforeExportTimeModeChanged();
                        _ExportTimeMode = value;
                        OnExportTimeModeChanged();
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        protected internal virtual bool OnExportTimeModeValidating(TriggerExportTimeModes value)
        {
            // SinceLastTrigger is refused before any handler sees it when there is no
            // configuration or its format isn't DAT. With a DAT configuration it is passed on to
            // the handlers; with none, or one of any other format, the setter does nothing. Every
            // other mode goes straight to the handlers. Reading ExportConfiguration here may first
            // parse it from ExportConfigurationString.
            if (value == TriggerExportTimeModes.SinceLastTrigger && (ExportConfiguration == null || ExportConfiguration.Format != ExportFormat.DAT))
                return false;

            var eventArgs = new ValidatingEventArgs(value);

            this.ExportTimeModeValidating?.Invoke(this, eventArgs);

            return eventArgs.Cancel == false;
        }

        public event EventHandler<ValidatingEventArgs> ExportTimeModeValidating;

        protected internal virtual void OnBeforeExportTimeModeChanged()
        {
            this.RaisePropertyChanging(nameof(ExportTimeMode));
        }

        public event EventHandler ExportTimeModeChanged;

        /// <summary>
        /// Order of notification: the event, then PropertyChanged, then the attribute change that
        /// lets dependent property displays refresh.
        /// </summary>
        protected internal virtual void OnExportTimeModeChanged()
        {
            this.ExportTimeModeChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged(nameof(ExportTimeMode), true);
            this.OnPropertyAttributesChanged();
        }

        /// <summary>
        /// Export time range stored as a long and shown through TimeSpanConverter7. Nothing in this
        /// setter limits its range, so zero or negative values are applied unless a handler cancels
        /// them.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [Visible(true)]
        [ResourceDisplayName("TriggerGroup.ExportTimeRange", null)]
        [ResourceDescription("TriggerGroup.ExportTimeRange", null)]
        [ResourceCategory("Export", null)]
        [TypeConverter(typeof(TimeSpanConverter7))]
        public long ExportTimeRange
        {
            get => _ExportTimeRange;

            set
            {
                if (_ExportTimeRange != value)
                {
                    var command = new MeasurementCommand(string.Format("{0}.ExportTimeRange <{1}->{2}>", this.Title, value, _ExportTimeRange), this.Namespace);
                    if (OnExportTimeRangeValidating(value))
                    {
                        command.PreValue = _ExportTimeRange;
                        command.SetValue = value;
                        command.UndoAction = preVal =>
                        {
                            OnBeforeExportTimeRangeChanged();
                            _ExportTimeRange = (long)preVal;
                            OnExportTimeRangeChanged();
                        };
                        command.RedoAction = setVal =>
                        {
                            OnBeforeExportTimeRangeChanged();
                            _ExportTimeRange = (long)setVal;
                            OnExportTimeRangeChanged();
                        };
                        OnBeforeExportTimeRangeChanged();
                        _ExportTimeRange = value;
                        OnExportTimeRangeChanged();
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        protected internal virtual bool OnExportTimeRangeValidating(long value)
        {
            var eventArgs = new ValidatingEventArgs(value);

            this.ExportTimeRangeValidating?.Invoke(this, eventArgs);

            return eventArgs.Cancel == false;
        }

        public event EventHandler<ValidatingEventArgs> ExportTimeRangeValidating;

        protected internal virtual void OnBeforeExportTimeRangeChanged()
        {
            this.RaisePropertyChanging(nameof(ExportTimeRange));
        }

        public event EventHandler ExportTimeRangeChanged;

        protected internal virtual void OnExportTimeRangeChanged()
        {
            this.ExportTimeRangeChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged(nameof(ExportTimeRange), true);
        }

        /// <summary>
        /// Serialized XML form of ExportConfiguration, hidden from the grid. Unlike
        /// ExportConfiguration it carries no XmlIgnore, and the configuration object is rebuilt
        /// from it on first read.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(false)]
        public string ExportConfigurationString
        {
            get => _ExportConfigurationString;

            set
            {
                // OnExportConfigurationChanged writes here after every configuration change; an
                // identical XML string stops that write here, without a command or notifications.
                if (_ExportConfigurationString != value)
                {
                    var command = new MeasurementCommand(string.Format("{0}.ExportConfigurationString <{1}->{2}>", this.Title, value, _ExportConfigurationString), this.Namespace);
                    if (OnExportConfigurationStringValidating(value))
                    {
                        command.PreValue = _ExportConfigurationString;
                        command.SetValue = value;
                        command.UndoAction = preVal =>
                        {
                            OnBeforeExportConfigurationStringChanged();
                            _ExportConfigurationString = (string)preVal;
                            OnExportConfigurationStringChanged();
                        };
                        command.RedoAction = setVal =>
                        {
                            OnBeforeExportConfigurationStringChanged();
                            _ExportConfigurationString = (string)setVal;
                            OnExportConfigurationStringChanged();
                        };
                        // No changing notification when the previous string was null.
                        if (_ExportConfigurationString != null)
                        {
                            OnBeforeExportConfigurationStringChanged();
                        }
                        _ExportConfigurationString = value;
                        OnExportConfigurationStringChanged();
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        protected internal virtual bool OnExportConfigurationStringValidating(string value)
        {
            var eventArgs = new ValidatingEventArgs(value);

            this.ExportConfigurationStringValidating?.Invoke(this, eventArgs);

            return eventArgs.Cancel == false;
        }

        public event EventHandler<ValidatingEventArgs> ExportConfigurationStringValidating;

        protected internal virtual void OnBeforeExportConfigurationStringChanged()
        {
            this.RaisePropertyChanging(nameof(ExportConfigurationString));
        }

        public event EventHandler ExportConfigurationStringChanged;

        /// <summary>
        /// Changing the string neither clears nor reparses a cached ExportConfiguration; the getter
        /// parses only while its cache is empty.
        /// </summary>
        protected internal virtual void OnExportConfigurationStringChanged()
        {
            this.ExportConfigurationStringChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged(nameof(ExportConfigurationString), true);
        }

        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [Visible(true)]
        [ResourceDisplayName("TriggerGroup.Exportconfig", null)]
        [ResourceDescription("TriggerGroup.Exportconfig", null)]
        [ResourceCategory("Export", null)]
        [TypeConverter(typeof(ExportConfigurationConverter))]
        [XmlIgnore]
        public ExportConfiguration ExportConfiguration
        {
            get
            {
                // Lazy load: parsing happens only when nothing is cached and a non-empty string
                // exists. A null or empty string with no cache yields null without any parsing.
                if (_ExportConfiguration == null && !string.IsNullOrEmpty(_ExportConfigurationString))
                {
                    try
                    {

                        // Parsing needs the ScopeProject registered under this object's Namespace.
                        // If no such project is found, null is returned and nothing is cached, so
                        // the next read tries again.
                        if (!(ProjectTable.Instance[this.Namespace] is ScopeProject project))
                            return null;
                        var tmpExportConfig = new ExportConfiguration();
                        tmpExportConfig.ReadXMLString(this.ExportConfigurationString, project);
                        // Stored in the field directly, so loading from the string raises no
                        // notifications and records no undo command.
                        _ExportConfiguration = tmpExportConfig;

                    }
                    catch (Exception ex)
                    {
                        // On a parse failure the string is cleared through its field, bypassing
                        // the setter's notifications and undo, so later reads stop retrying and
                        // return null. The failure is then passed to Errorhandler, wrapping the
                        // original exception as the inner exception.
                        _ExportConfigurationString = "";
                        this.Errorhandler(new Exception("Error reading ExportConfiguration from string", ex));
                    }
                }
                return _ExportConfiguration;
            }

            set
            {
                // Compares through the getter, which may parse the stored string first, so
                // PreValue below sees the loaded object. Assigning the same instance does nothing,
                // while an equal but distinct instance counts as a change.
                if (!ReferenceEquals(this.ExportConfiguration, value))
                {
                    var command = new MeasurementCommand(string.Format("{0}.ExportConfiguration <{1}->{2}>", this.Title, value, _ExportConfiguration), this.Namespace);
                    if (OnExportConfigurationValidating(value))
                    {
                        command.PreValue = _ExportConfiguration;
                        command.SetValue = value;
                        command.UndoAction = preVal =>
                        {
                            OnBeforeExportConfigurationChanged();
                            _ExportConfiguration = (ExportConfiguration)preVal;
                            OnExportConfigurationChanged();
                        };
                        command.RedoAction = setVal =>
                        {
                            OnBeforeExportConfigurationChanged();
                            _ExportConfiguration = (ExportConfiguration)setVal;
                            OnExportConfigurationChanged();
                        };
                        // Skips the changing notification when no configuration existed before.
                        if (_ExportConfiguration != null)
                        {
                            OnBeforeExportConfigurationChanged();
                        }
                        _ExportConfiguration = value;
                        // OnExportConfigurationChanged can set ExportTimeMode and
                        // ExportConfigurationString through their setters, which append their own
                        // commands. Because it runs before the Append below, those commands land
                        // ahead of this one.
                        OnExportConfigurationChanged();
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        protected internal virtual bool OnExportConfigurationValidating(ExportConfiguration value)
        {
            // null is rejected before any handler runs, so this setter never clears the
            // configuration. A null can still return through undo when PreValue was null, and the
            // string is then written as empty.
            if (value == null)
                return false;

            var eventArgs = new ValidatingEventArgs(value);
            ExportConfigurationValidating?.Invoke(this, eventArgs);

            return eventArgs.Cancel == false;
        }

        public event EventHandler<ValidatingEventArgs> ExportConfigurationValidating;

        protected internal virtual void OnBeforeExportConfigurationChanged()
        {
            this.RaisePropertyChanging(nameof(ExportConfiguration));
        }

        public event EventHandler ExportConfigurationChanged;

        protected internal virtual void OnExportConfigurationChanged()
        {
            // A SinceLastTrigger mode is reset to TimeRange through the ExportTimeMode setter,
            // with its own command, once a non-DAT configuration is in place. A null configuration
            // leaves the mode unchanged. Undo and redo call this method too, so they can switch
            // the mode the same way.
            if (this.ExportTimeMode == TriggerExportTimeModes.SinceLastTrigger && this.ExportConfiguration != null && this.ExportConfiguration.Format != ExportFormat.DAT)
                this.ExportTimeMode = TriggerExportTimeModes.TimeRange;

            this.ExportConfigurationChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged(nameof(ExportConfiguration), true);
            // Keeps the string in step with the object through the ExportConfigurationString
            // setter; a null configuration becomes an empty string, which the getter treats as
            // nothing to parse. As this runs last, the listeners notified above still see the old
            // string.
            this.ExportConfigurationString = this.ExportConfiguration?.WriteXMLString() ?? "";
            this.OnPropertyAttributesChanged();
        }

        /// <summary>
        /// Reporting triplets edited through ReportingTripletEditor. The group also listens to
        /// CollectionChanged on whichever collection is currently assigned, so it reacts to edits
        /// inside the collection as well as to its replacement.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Visible(true)]
        [ResourceDisplayName("TriggerGroup.Reportingconfig.ConfigAliasDataKeys", null)]
        [ResourceDescription("TriggerGroup.Reportingconfig.ConfigAliasDataKeys", null)]
        [ResourceCategory("Reporting", null)]
        [TypeConverter(typeof(ReportingTripletListConverter))]
        [Editor(typeof(ReportingTripletEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public ScopeObservableCollection<ReportingConfigTriplet> ReportingTripletValue
        {
            get => _ReportingTripletValue;

            set
            {
                // Replacing the collection goes through this setter; adding or removing items
                // inside it does not, and those edits arrive through the CollectionChanged
                // subscription instead.
                if (_ReportingTripletValue != value)
                {
                    var command = new MeasurementCommand(string.Format("{0}.ReportingTripletValue <{1}->{2}>", this.Title, value, _ReportingTripletValue), this.Namespace);
                    if (OnReportingTripletValueValidating(value))
                    {
                        command.PreValue = _ReportingTripletValue;
                        command.SetValue = value;
                        command.UndoAction = preVal =>
                        {
                            OnBeforeReportingTripletValueChanged();
                            _ReportingTripletValue = (ScopeObservableCollection<ReportingConfigTriplet>)preVal;
                            OnReportingTripletValueChanged();
                        };
                        command.RedoAction = setVal =>
                        {
                            OnBeforeReportingTripletValueChanged();
                            _ReportingTripletValue = (ScopeObservableCollection<ReportingConfigTriplet>)setVal;
                            OnReportingTripletValueChanged();
                        };
                        OnBeforeReportingTripletValueChanged();
                        _ReportingTripletValue = value;
                        OnReportingTripletValueChanged();
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        protected internal virtual bool OnReportingTripletValueValidating(ScopeObservableCollection<ReportingConfigTriplet> value)
        {
            var eventArgs = new ValidatingEventArgs(value);

            this.ReportingTripletValueValidating?.Invoke(this, eventArgs);

            return eventArgs.Cancel == false;
        }

        public event EventHandler<ValidatingEventArgs> ReportingTripletValueValidating;

        protected internal virtual void OnBeforeReportingTripletValueChanged()
        {
            // Detaches from the outgoing collection before the field changes, so a replaced
            // collection no longer reaches this group's handler. A null collection is skipped, and
            // the same step runs on undo and redo.
            if (this.ReportingTripletValue != null)
            {
                this.ReportingTripletValue.CollectionChanged -= this.ReportingTripletValue_CollectionChanged;
            }
            this.RaisePropertyChanging(nameof(ReportingTripletValue));
        }

        public event EventHandler ReportingTripletValueChanged;

        protected internal virtual void OnReportingTripletValueChanged()
        {
            // The event is invoked before the handler is attached to the new collection.
            this.ReportingTripletValueChanged?.Invoke(this, EventArgs.Empty);

            // Pairs with the detach in OnBeforeReportingTripletValueChanged, so only the currently
            // assigned collection stays subscribed, whether the value arrived by set, undo or
            // redo.
            if(this.ReportingTripletValue != null)
            {
                this.ReportingTripletValue.CollectionChanged += this.ReportingTripletValue_CollectionChanged;
            }
            this.RaisePropertyChanged(nameof(ReportingTripletValue), true);
        }
    }
}
