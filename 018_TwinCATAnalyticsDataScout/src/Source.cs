/*
 * Defines the abstract base for measurement data sources. It holds the input target definition, a
 * start time, a cycle time and a display colour, and leaves the actual sample reading to
 * subclasses. The start time, cycle time and colour setters share one pattern: ask validating
 * handlers, raise changing, store the value, raise changed, then append an undoable command.
 * Assigning a target derives the start time from the first historical record and then lets the
 * subclass recompute its cycle time. XML serialization and copying both route the target through
 * that same setter, so they set off the same recalculation.
 */
namespace TwinCAT.Analytics.DataScout
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Xml;
    using System.Xml.Linq;
    using System.Xml.Serialization;
    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Scope2.Communications.TargetDefinitions;

    public abstract class Source :
        MeasurementMemberBase
    {
        #region Fields

        /// <summary>
        /// Guid of the Source this instance was copied from; it is filled only in _SetCopy.
        /// </summary>
        Guid _clonedId;
        TargetDefinition_InputSource _targetInfo;
        /// <summary>
        /// When derived from a historical target this holds a ToFileTime value, but the public
        /// setter accepts any long.
        /// </summary>
        long _StartTime;
        long _cycleTime;
        Color _sourceColor;
        #endregion Fields

        #region Abstract
        /// <summary>
        /// Runs at the end of every OnTargetInfoChanged. When the target is passed to the
        /// constructor, C# runs the override before the derived constructor body, so the override
        /// cannot rely on fields that body sets.
        /// </summary>
        protected abstract void UpdateCycleTime();

        #region Internal
        internal abstract Tuple<long, long> FindBounds(long selectionStart, long selectionEnd);
        #endregion Internal

        #region Public
        /// <summary>
        /// The async readers push samples into a BlockingCollection owned by the caller, so the
        /// caller can consume samples while the task is still producing them; the token is there to
        /// stop the work early.
        /// </summary>
        public abstract Task GetDataAsync(Variable variable, long startTime, long endTime, int resolution, BlockingCollection<SingleValueSample> values, CancellationToken token);


        public abstract Task GetDataAsync(IEnumerable<Variable> variables, long startTime, long endTime, int resolution, BlockingCollection<MultiValueSample> values, CancellationToken token);

        public abstract void GetData(IEnumerable<Variable> variables, long position, List<SingleValueSample> values, CancellationToken token);

        public abstract Task GetFullDataAsync(IEnumerable<Variable> variables, long startTime, long endTime, BlockingCollection<MultiValueSample> values, CancellationToken token);

        public abstract IEnumerable<MultiValueSample> GetFullData(IEnumerable<Variable> variables, long startTime, long endTime);

        public abstract IEnumerable<SingleValueSample> GetFullData(Variable variable, long startTime, long endTime);
        #endregion Public
        #endregion Abstract

        #region CTor
        /// <summary>
        /// TargetInfo stays null here until ReadXmlProperty or _SetCopy assigns it, so
        /// UpdateCycleTime does not run on this path.
        /// </summary>
        public Source()
        { }
        /// <summary>
        /// Creates new Source based on provided Target
        /// </summary>
        /// <param name="target"></param>
        public Source(TargetDefinition_InputSource target)
        {
            // Goes through the private setter. A null target equals the initial field value, so it
            // triggers no change handling and UpdateCycleTime is never called.
            TargetInfo = target;
        }

        /// <summary>
        /// The body copies none of this class's own fields; base(org) is the only work done.
        /// </summary>
        public Source(Source org) : base(org)
        { }

        #endregion CTor

        #region ClonedId

        [XmlIgnore]
        internal Guid ClonedId
        {
            get => this._clonedId; set
            {
                // Unlike the other properties, ClonedId is not validated and records no undo
                // command; it only raises PropertyChanged when the value actually differs.
                if (_clonedId != value)
                {
                    this._clonedId = value;
                    OnClonedIdChanged();
                }
            }
        }

        private void OnClonedIdChanged()
        {
            RaisePropertyChanged(nameof(ClonedId));
        }

        #endregion ClonedId

        #region TargetInfo

        [MeasurementSerializable]
        public TargetDefinition_InputSource TargetInfo
        {
            get => this._targetInfo; private set
            {
                if (this._targetInfo != value)
                {
                    this._targetInfo = value;
                    OnTargetInfoChanged();
                }
            }
        }

        internal protected virtual void OnTargetInfoChanged()
        {
            // Only historical targets set a start time, and only from the first record; other
            // targets, or a historical target with no records, leave StartTime unchanged.
            if (TargetInfo is TargetDefinition_InputSourceHistorical h)
            {
                var r = h.Records.FirstOrDefault();

                if (r != null)
                {
                    // Assigning through the property rather than the field means this change is
                    // validated, can be vetoed and is recorded as an undo command.
                    this.StartTime = r.Record.TimeRange.StartTime.ToFileTime();
                }
            }
            // Called for every target change, including non-historical targets and a change to
            // null.
            this.UpdateCycleTime();
        }
        #endregion TargetInfo
        
        #region StartTime

        public long StartTime
        {
            get => this._StartTime; set
            {
                if (this._StartTime != value)
                {
                    // The command is built before validation and thrown away if a handler cancels,
                    // leaving the value unchanged. The text puts the new value first; for example,
                    // Title "S1" changing from 100 to 200 gives "S1.StartTime <200->100>".
                    var cmd = new MeasurementCommand(
                        string.Format("{0}.StartTime <{1}->{2}>", this.Title, value, this._StartTime),
                        this.Namespace);

                    var validating = this.OnStartTimeValidating(value);
                    if (validating)
                    {
                        cmd.PreValue = this._StartTime;
                        cmd.SetValue = value;

                        // Undo and redo write the field directly, so they skip validation and
                        // append no new command, yet still raise changing and changed
                        // notifications so bindings refresh.
                        cmd.UndoAction = (preVal) =>
                        {
                            this.OnBeforeStartTimeChanged();

                            this._StartTime = (long)preVal;

                            this.OnStartTimeChanged();
                        };

                        cmd.RedoAction = (setVal) =>
                        {
                            this.OnBeforeStartTimeChanged();

                            this._StartTime = (long)setVal;

                            this.OnStartTimeChanged();
                        };

                        // Changing is raised before the store and changed after it, and the
                        // command is appended only once the value has been applied.
                        this.OnBeforeStartTimeChanged();

                        this._StartTime = value;

                        this.OnStartTimeChanged();

                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        /// <summary>
        /// With no subscribers the change is allowed. All handlers share one args object and run in
        /// turn, so a later handler can reset Cancel that an earlier one set.
        /// </summary>
        internal protected virtual bool OnStartTimeValidating(long value)
        {
            var e = new ValidatingEventArgs(value);
            e.Cancel = false;

            this.StartTimeValidating?.Invoke(this, e);

            return !e.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> StartTimeValidating;

        internal protected virtual void OnBeforeStartTimeChanged()
        {
            this.RaisePropertyChanging(nameof(this.StartTime));
        }

        public event EventHandler StartTimeChanged;

        /// <summary>
        /// The specific StartTimeChanged event fires before the general PropertyChanged
        /// notification.
        /// </summary>
        internal protected virtual void OnStartTimeChanged()
        {
            this.StartTimeChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged(nameof(this.StartTime));
        }
        #endregion StartTime

        #region CycleTime

        /// <summary>
        /// These attributes show CycleTime as editable under "Misc" in a property grid;
        /// RefreshProperties.All makes the grid re-read every property after an edit.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [DisplayName("CycleTime")]
        [Description("")]
        [Category("Misc")]
        public long CycleTime
        {
            get => this._cycleTime; set
            {
                if (this._cycleTime != value)
                {
                    // Same validate, notify, store and undo sequence as StartTime, with the same
                    // new-then-old ordering in the command text.
                    var cmd = new MeasurementCommand(string.Format("{0}.CycleTime <{1}->{2}>", this.Title, value, this._cycleTime),
                        this.Namespace);

                    var validating = this.OnCycleTimeValidating(value);
                    if (validating)
                    {
                        cmd.PreValue = this._cycleTime;
                        cmd.SetValue = value;

                        cmd.UndoAction = (preVal) =>
                        {
                            this.OnBeforeCycleTimeChanged();

                            this._cycleTime = (long)preVal;

                            this.OnCycleTimeChanged();
                        };

                        cmd.RedoAction = (setVal) =>
                        {
                            this.OnBeforeCycleTimeChanged();

                            this._cycleTime = (long)setVal;

                            this.OnCycleTimeChanged();
                        };

                        this.OnBeforeCycleTimeChanged();

                        this._cycleTime = value;

                        this.OnCycleTimeChanged();

                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the other two validators, this one does not set Cancel itself before invoking the
        /// handlers.
        /// </summary>
        internal protected virtual bool OnCycleTimeValidating(long value)
        {
            var e = new ValidatingEventArgs(value);
            this.CycleTimeValidating?.Invoke(this, e);

            return !e.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> CycleTimeValidating;

        internal protected virtual void OnBeforeCycleTimeChanged()
        {
            this.RaisePropertyChanging(nameof(this.CycleTime));
        }

        public event EventHandler CycleTimeChanged;

        internal protected virtual void OnCycleTimeChanged()
        {
            this.CycleTimeChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged(nameof(this.CycleTime));
        }
        #endregion CycleTime

        #region SourceColor

        public Color SourceColor
        {
            get => this._sourceColor; set
            {
                if (this._sourceColor != value)
                {
                    // Both Color values are formatted into the command text through their ToString
                    // output.
                    var cmd = new MeasurementCommand(string.Format("{0}.SourceColor <{1}->{2}>", this.Title, value, this._sourceColor),
                        this.Namespace);

                    var validating = this.OnSourceColorValidating(value);
                    if (validating)
                    {
                        cmd.PreValue = this._sourceColor;
                        cmd.SetValue = value;

                        cmd.UndoAction = (preVal) =>
                        {
                            this.OnBeforeSourceColorChanged();

                            this._sourceColor = (Color)preVal;

                            this.OnSourceColorChanged();
                        };

                        cmd.RedoAction = (setVal) =>
                        {
                            this.OnBeforeSourceColorChanged();

                            this._sourceColor = (Color)setVal;

                            this.OnSourceColorChanged();
                        };

                        this.OnBeforeSourceColorChanged();

                        this._sourceColor = value;

                        this.OnSourceColorChanged();

                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        internal protected virtual bool OnSourceColorValidating(Color value)
        {
            var e = new ValidatingEventArgs(value);
            e.Cancel = false;

            this.SourceColorValidating?.Invoke(this, e);

            return !e.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> SourceColorValidating;

        internal protected virtual void OnBeforeSourceColorChanged()
        {
            this.RaisePropertyChanging(nameof(this.SourceColor));
        }

        public event EventHandler SourceColorChanged;

        internal protected virtual void OnSourceColorChanged()
        {
            this.SourceColorChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged(nameof(this.SourceColor));
        }
        #endregion SourceColor

        #region Serialization
        /// <summary>
        /// Internal function for serialization
        /// </summary>
        protected override void WriteProperty(string name, Type type, object val, XmlWriter writer)
        {
            // The target is stored as a single element whose text is its full XML (all content
            // settings), escaped by WriteString. A null target writes no element at all.
            if (name == nameof(TargetInfo))
            {
                if (this.TargetInfo != null)
                {
                    writer.WriteStartElement(nameof(TargetInfo));
                    XElement doc = this.TargetInfo.WriteXElement(TargetDefinitionContentSettings.All);
                    writer.WriteString(doc.ToString());
                    writer.WriteEndElement();
                }
            }
            else
            {
                base.WriteProperty(name, type, val, writer);
            }
        }

        /// <summary>
        /// Internal function for deserialization
        /// </summary>
        protected override void ReadXmlProperty(XmlReader reader, PropertyInfo pInfo, string name)
        {
            if (name == nameof(TargetInfo))
            {
                // The element's text content is handed to TargetDefinition_Finder to resolve a
                // definition. Assigning the result runs OnTargetInfoChanged, so loading can change
                // StartTime and call UpdateCycleTime.
                var id = reader.ReadElementContentAsString();
                this.TargetInfo = TargetDefinition_Finder.GetTargetDefinition(id);
            }
            else
            {
                base.ReadXmlProperty(reader, pInfo, name);
            }
        }
        #endregion Serialization

        /// <summary>
        /// Each value is assigned through its public or private setter, so copied values are
        /// validated, raise notifications and append undo commands wherever they differ from the
        /// current ones.
        /// </summary>
        protected override void _SetCopy(MeasurementMemberBase org)
        {
            base._SetCopy(org);

            var source = org as Source;
            if (source != null)
            {
                // Records the original's Guid, which the base class supplies.
                this.ClonedId = source.Guid;
                this.CycleTime = source.CycleTime;
                this.SourceColor = source.SourceColor;
                // TargetInfo is assigned last. Its change handler can then overwrite the StartTime
                // just copied with the first historical record's start, and can recompute the
                // copied CycleTime through UpdateCycleTime.
                this.StartTime = source.StartTime;
                // The clone is null when the original has no target or when the clone is not an
                // input source. A null result clears an existing target and still calls
                // UpdateCycleTime.
                this.TargetInfo = ((TargetDefinition)source.TargetInfo)?.Clone() as TargetDefinition_InputSource;
            }
        }
    }
}
