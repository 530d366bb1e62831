/*
 * Maps the samples of the attached sequences onto one continuous index axis, on which sample n
 * sits at (StartOffset + n) * IndexSpacing. Each accepted change to IndexSpacing, StartOffset or
 * Modifying is applied with change notifications and then appended to UndoRedoManager as a
 * command. That command's undo and redo actions replay the same notifications. FirstIndex and
 * LastIndex are derived values, recomputed whenever the spacing, the offset, the attached
 * sequences or their data change, and GetValue turns an axis position back into a sample number.
 * Interpreter hooks detach acquisitions that are not Sequences and subscribe to DataUpdated when a
 * sequence is attached and unsubscribe when it is detached.
 */
using System;
using TwinCAT.Measurement.ProjectBase;
using System.Linq;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.Scope;
using System.ComponentModel;
using System.Xml.Serialization;

namespace TwinCAT.Analytics.DataScout
{
    public class FusionChannel : Channel
    {
        public FusionChannel() : base()
        {
            // The spacing field starts at 0, so assigning 1 runs the full setter and appends an
            // undo command, while assigning StartOffset 0 matches the field's default and does
            // nothing.
            this.IndexSpacing = 1;
            this.StartOffset = 0;
        }
        public FusionChannel(Acquisition acq) : base(acq)
        {
            // Same defaults, with the same effect, as the parameterless constructor.
            this.IndexSpacing = 1;
            this.StartOffset = 0;
        }
        public FusionChannel(AcquisitionInterpreter inter) : base(inter)
        {
            this.IndexSpacing = 1;
            this.StartOffset = 0;
        }
        public FusionChannel(FusionChannel channel) : base(channel)
        {
        }

        #region Index space
        /// <summary>
        /// Distance on the index axis between neighbouring samples; with StartOffset 0 and spacing
        /// 0.5, samples sit at 0, 0.5, 1.0 and so on.
        /// </summary>
        private double _indexSpacing;
        [RefreshProperties(RefreshProperties.All)]
        [ResourceDisplayName("SequenceChannel.IndexSpacing")]
        [ResourceDescription("SequenceChannel.IndexSpacing")]
        [ResourceCategory("I-Data")]
        public double IndexSpacing
        {
            get
            {
                return this._indexSpacing;
            }
            set
            {
                if (this._indexSpacing != value)
                {
                    // The command is built before validation but is only appended when validation
                    // passes; its text shows the title, then the new value, then the old one.
                    var the = new MeasurementCommand(string.Format("{0}.IndexSpacing <{1}->{2}>", this.Title, value, this._indexSpacing), this.Namespace + "Data");

                    if (this.OnIndexSpacingValidating(value) == true)
                    {
                        the.PreValue = this._indexSpacing;
                        the.SetValue = value;
                        // Undo and redo repeat the same changing notification, field write and
                        // index recalculation as a direct set, so FirstIndex and LastIndex stay
                        // consistent after either.
                        the.UndoAction = delegate (object preVal)
                        {
                            this.OnBeforeIndexSpacingChanged();
                            this._indexSpacing = (double)preVal;
                            this.OnIndexSpacingChanged();
                        };
                        the.RedoAction = delegate (object setVal)
                        {
                            this.OnBeforeIndexSpacingChanged();
                            this._indexSpacing = (double)setVal;
                            this.OnIndexSpacingChanged();
                        };


                        // The value is applied and the derived indices recomputed first; only then
                        // is the command appended to the undo history.
                        this.OnBeforeIndexSpacingChanged();
                        this._indexSpacing = value;
                        this.OnIndexSpacingChanged();


                        UndoRedoManager.Instance.Append(the);
                    }
                }
            }
        }
        /// <summary>
        /// Zero and negative spacing are cancelled before handlers run; handlers receive the same
        /// arguments, and whatever Cancel holds after they return decides the result.
        /// </summary>
        protected internal virtual bool OnIndexSpacingValidating(double value)
        {
            ValidatingEventArgs eventArgs = new ValidatingEventArgs(value);
            eventArgs.Cancel = false;
            if (value <= 0)
            {
                eventArgs.Cancel = true;
            }
            IndexSpacingValidating?.Invoke(this, eventArgs);
            return !eventArgs.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> IndexSpacingValidating;
        protected internal virtual void OnBeforeIndexSpacingChanged()
        {
            this.RaisePropertyChanging("IndexSpacing");
        }
        public event EventHandler IndexSpacingChanged;
        protected internal virtual void OnIndexSpacingChanged()
        {
            // LastIndex and FirstIndex each raise their own change notifications here, before
            // IndexSpacingChanged and the IndexSpacing property-changed notification.
            CalculateLastIndex();
            CalculateFirstIndex();
            this.IndexSpacingChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged("IndexSpacing", true);
        }
        #endregion

        #region Start Offset
        /// <summary>
        /// Offset counted in samples, not axis units: FirstIndex is StartOffset * IndexSpacing, so
        /// offset 4 with spacing 0.5 starts the axis at 2.
        /// </summary>
        private double _startOffset;
        [RefreshProperties(RefreshProperties.All)]
        [ResourceDisplayName("SequenceChannel.StartOffset")]
        [ResourceDescription("SequenceChannel.StartOffset")]
        [ResourceCategory("I-Data")]
        public double StartOffset
        {
            get
            {
                return this._startOffset;
            }
            set
            {
                if (this._startOffset != value)
                {
                    var the = new MeasurementCommand(string.Format("{0}.StartOffset <{1}->{2}>", this.Title, value, this._startOffset), this.Namespace + "Data");

                    if (this.OnStartOffsetValidating(value) == true)
                    {
                        the.PreValue = this._startOffset;
                        the.SetValue = value;
                        the.UndoAction = delegate (object preVal)
                        {
                            this.OnBeforeStartOffsetChanged();
                            this._startOffset = (double)preVal;
                            this.OnStartOffsetChanged();
                        };
                        the.RedoAction = delegate (object setVal)
                        {
                            this.OnBeforeStartOffsetChanged();
                            this._startOffset = (double)setVal;
                            this.OnStartOffsetChanged();
                        };


                        this.OnBeforeStartOffsetChanged();
                        this._startOffset = value;
                        this.OnStartOffsetChanged();


                        UndoRedoManager.Instance.Append(the);
                    }
                }
            }
        }
        /// <summary>
        /// Unlike spacing, no value is rejected here; only handlers of StartOffsetValidating can
        /// cancel a change.
        /// </summary>
        protected internal virtual bool OnStartOffsetValidating(double value)
        {
            ValidatingEventArgs eventArgs = new ValidatingEventArgs(value);
            eventArgs.Cancel = false;
            StartOffsetValidating?.Invoke(this, eventArgs);
            return !eventArgs.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> StartOffsetValidating;
        protected internal virtual void OnBeforeStartOffsetChanged()
        {
            this.RaisePropertyChanging("StartOffset");
        }
        public event EventHandler StartOffsetChanged;
        protected internal virtual void OnStartOffsetChanged()
        {
            CalculateLastIndex();
            CalculateFirstIndex();
            this.StartOffsetChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged("StartOffset", true);
        }
        #endregion

        #region LastIndex

        /// <summary>
        /// Axis position of the last sample of the longest attached sequence; it is recomputed
        /// rather than serialized, and its changes are not recorded for undo.
        /// </summary>
        double _lastIndex;
        [RefreshProperties(RefreshProperties.All)]
        [Category("Misc")]
        [Browsable(false)]
        [XmlIgnore]
        public double LastIndex
        {
            get
            {
                return this._lastIndex;
            }
            set
            {
                if (this._lastIndex != value && this.OnLastIndexValidating(value) == true)
                {
                    this.OnBeforeLastIndexChanged();
                    this._lastIndex = value;
                    this.OnLastIndexChanged();
                }
            }
        }

        protected internal virtual bool OnLastIndexValidating(double value)
        {
            ValidatingEventArgs validatingEventArgs = new ValidatingEventArgs(value);
            validatingEventArgs.Cancel = false;
            LastIndexValidating?.Invoke(this, validatingEventArgs);
            return validatingEventArgs.Cancel == false;
        }
        public event EventHandler<ValidatingEventArgs> LastIndexValidating;
        protected internal virtual void OnBeforeLastIndexChanged()
        {
            RaisePropertyChanging("LastIndex");
        }
        public event EventHandler LastIndexChanged;
        protected internal virtual void OnLastIndexChanged()
        {
            LastIndexChanged?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged("LastIndex", false);
        }

        #endregion

        #region FirstIndex

        /// <summary>
        /// Axis position of the first sample; it depends only on StartOffset and IndexSpacing,
        /// never on sequence data.
        /// </summary>
        double _firstIndex;
        [RefreshProperties(RefreshProperties.All)]
        [Category("Misc")]
        [Browsable(false)]
        [XmlIgnore]
        public double FirstIndex
        {
            get
            {
                return this._firstIndex;
            }
            set
            {
                if (this._firstIndex != value && this.OnFirstIndexValidating(value) == true)
                {
                    this.OnBeforeFirstIndexChanged();
                    this._firstIndex = value;
                    this.OnFirstIndexChanged();
                }
            }
        }

        protected internal virtual bool OnFirstIndexValidating(double value)
        {
            ValidatingEventArgs validatingEventArgs = new ValidatingEventArgs(value);
            validatingEventArgs.Cancel = false;
            FirstIndexValidating?.Invoke(this, validatingEventArgs);
            return validatingEventArgs.Cancel == false;
        }
        public event EventHandler<ValidatingEventArgs> FirstIndexValidating;
        protected internal virtual void OnBeforeFirstIndexChanged()
        {
            RaisePropertyChanging("FirstIndex");
        }
        public event EventHandler FirstIndexChanged;
        protected internal virtual void OnFirstIndexChanged()
        {
            FirstIndexChanged?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged("FirstIndex", false);
        }

        #endregion

        /// <summary>
        /// Span from first to last sample: with 100 samples, spacing 0.5 and offset 4, LastIndex
        /// 51.5 minus FirstIndex 2 gives 49.5.
        /// </summary>
        public double IndexRange
        {
            get
            {
                return this.LastIndex - this.FirstIndex;
            }
        }

        #region Modifying
        /// <summary>
        /// Undoable flag; unlike the other undoable properties, validation runs before the command
        /// is created, and the command gets Namespace alone rather than Namespace plus Data.
        /// </summary>
        private bool _Modifying;
        [Browsable(false)]
        [XmlIgnore]
        public bool Modifying
        {
            get
            {
                return this._Modifying;
            }
            set
            {
                if (this._Modifying != value && this.OnModifyingValidating(value) == true)
                {
                    var the = new MeasurementCommand(string.Format("{0}.Modifying <{1}->{2}>", this.Title, value, this._Modifying), this.Namespace);
                    the.PreValue = this._Modifying;
                    the.SetValue = value;
                    the.UndoAction = delegate (object preVal)
                    {
                        this.OnBeforeModifyingChanged();
                        this._Modifying = (bool)preVal;
                        this.OnModifyingChanged();
                    };
                    the.RedoAction = delegate (object setVal)
                    {
                        this.OnBeforeModifyingChanged();
                        this._Modifying = (bool)setVal;
                        this.OnModifyingChanged();
                    };


                    this.OnBeforeModifyingChanged();
                    this._Modifying = value;
                    this.OnModifyingChanged();


                    UndoRedoManager.Instance.Append(the);
                }
            }
        }
        protected internal virtual bool OnModifyingValidating(bool value)
        {
            return RaiseValidationEvent(this.ModifyingValidating, value);
        }
        public event EventHandler<ValidatingEventArgs> ModifyingValidating;
        protected internal virtual void OnBeforeModifyingChanged()
        {
            this.RaisePropertyChanging("Modifying");
        }
        public event EventHandler ModifyingChanged;
        protected internal virtual void OnModifyingChanged()
        {
            RaisePropertyChanged("Modifying", ModifyingChanged, true);
        }
        #endregion

        private void CalculateLastIndex()
        {
            // Takes the sample count of the longest sequence; with no sequences the count is 0,
            // giving LastIndex = (StartOffset - 1) * IndexSpacing, one spacing before FirstIndex.
            int lastLength = this.ContainedAcquisitions.OfType<Sequence>().Select<Sequence, int>(x => x.Data.Count).DefaultIfEmpty(0).Max();
            // Example: longest sequence of 100 samples, spacing 0.5 and offset 4 gives 99 * 0.5 +
            // 4 * 0.5 = 51.5.
            LastIndex = (lastLength - 1) * IndexSpacing + StartOffset * IndexSpacing;
        }

        private void CalculateFirstIndex()
        {
            this.FirstIndex = this.StartOffset * this.IndexSpacing;
        }

        /// <summary>
        /// Returns the sample at an axis position from the first sequence, in ContainedAcquisitions
        /// order, that is long enough to hold it, or null if none is.
        /// </summary>
        public object GetValue(double position)
        {
            foreach (var item in this.ContainedAcquisitions.OfType<Sequence>())
            {
                // The cast truncates toward zero: with FirstIndex 2 and spacing 0.5, position 3.2
                // gives 2.4 and sample 2, while 1.9 gives -0.2, which truncates to sample 0.
                var index = (int)((position - this.FirstIndex) / this.IndexSpacing);
                if (item.Data.Count > index && index >= 0)
                    return item.Data[index];
            }

            return null;
        }

        /// <summary>
        /// Looks up by raw sample number instead of axis position and returns NaN, not null, when
        /// no sequence has that sample.
        /// </summary>
        public object GetIndexValue(int position)
        {
            foreach (var item in this.ContainedAcquisitions.OfType<Sequence>())
            {
                if (item.Data.Count > position && position >= 0)
                    return item.Data[position];
            }

            return double.NaN;
        }

        /// <summary>
        /// Scales the smallest MinStartIndex of the sequences by the spacing and shifts it by
        /// FirstIndex, e.g. 3 with spacing 0.5 and FirstIndex 2 gives 3.5.
        /// </summary>
        public double MinStartIndex()
        {
            return this.ContainedAcquisitions.OfType<Sequence>().Select<Sequence, double>(x => x.MinStartIndex()).DefaultIfEmpty(double.MinValue).Min() * this.IndexSpacing + this.FirstIndex;
        }

        public double MaxEndIndex()
        {
            // This takes the largest end of all sequences, as LastIndex follows the longest one.
            // With no sequences, double.MaxValue is used, which can overflow to positive infinity.
            return this.ContainedAcquisitions.OfType<Sequence>().Select<Sequence, double>(x => x.MaxEndIndex()).DefaultIfEmpty(double.MaxValue).Max() * this.IndexSpacing + this.FirstIndex;
        }

        #region handling

        /// <summary>
        /// Strings for which GetStringType reports None are refused outright; all other elements,
        /// including non-strings, go to the base handling.
        /// </summary>
        protected override InteractionType _PrepaireInteraction(object Element, uint KeyState)
        {
            var elem = Element as string;
            if (elem != null && TwinCAT.Measurement.Scope.API.InteractionHelper.GetStringType(elem) == StringType.None)
                return InteractionType.None;

            return base._PrepaireInteraction(Element, KeyState);
        }

        /// <summary>
        /// A non-null acquisition that is not a Sequence is cancelled and the interpreter's GUID
        /// cleared before the base handler runs; a null value is left to the base.
        /// </summary>
        protected override void AcquisitionInterpreter_AcquisitionValidating(object sender, ValidatingEventArgs e)
        {
            if (e.Value != null && e.Value is Sequence == false)
            {
                e.Cancel = true;
                var inter = sender as AcquisitionInterpreter;
                if (inter != null)
                    inter.AcquisitionGUID = Guid.Empty;
            }
            base.AcquisitionInterpreter_AcquisitionValidating(sender, e);
        }

        protected override void OnSubMemberAdded(MeasurementMemberBase Added)
        {
            base.OnSubMemberAdded(Added);
            var inter = Added as AcquisitionInterpreter;
            if (inter != null)
            {
                // A Sequence is subscribed for data updates and LastIndex recomputed; FirstIndex
                // needs no update because it ignores data.
                if (inter.Acquisition != null)
                {
                    var asn = inter.Acquisition as Sequence;
                    if (asn != null)
                    {
                        asn.DataUpdated += this.Acquisition_DataUpdated;
                        this.CalculateLastIndex();
                        return;
                    }
                }

                // Any other acquisition is detached by clearing both the reference and its GUID;
                // an interpreter with no acquisition is left as it is.
                if (inter.Acquisition != null && inter.Acquisition is Sequence == false)
                {
                    inter.Acquisition = null;
                    inter.AcquisitionGUID = Guid.Empty;
                    return;
                }
                return;
            }

            // Conditions added to this channel are switched to use the channel's data.
            var cond = Added as Condition;
            if (cond != null)
                cond.UseChannelData = true;
        }

        protected override void OnSubMemberRemoved(MeasurementMemberBase Removed)
        {
            base.OnSubMemberRemoved(Removed);
            // Removing an interpreter drops its sequence's DataUpdated subscription and recomputes
            // LastIndex.
            var inter = Removed as AcquisitionInterpreter;
            if (inter != null)
            {
                var asn = inter.Acquisition as Sequence;
                if (asn != null)
                {
                    asn.DataUpdated -= this.Acquisition_DataUpdated;
                    this.CalculateLastIndex();
                }
            }
        }

        /// <summary>
        /// Runs before an interpreter's acquisition is replaced, so the old sequence is
        /// unsubscribed here, and the handler below subscribes the new one; this keeps the channel
        /// from reacting to a sequence it no longer holds.
        /// </summary>
        protected override void AcquisitionInterpreter_BeforeAcquisitionChanged(object sender, EventArgs e)
        {
            base.AcquisitionInterpreter_BeforeAcquisitionChanged(sender, e);
            var inter = sender as AcquisitionInterpreter;
            if (inter != null)
            {
                var asn = inter.Acquisition as Sequence;
                if (asn != null)
                {
                    asn.DataUpdated -= this.Acquisition_DataUpdated;
                    this.CalculateLastIndex();
                }
            }
        }

        protected override void AcquisitionInterpreter_AcquisitionChanged(object sender, EventArgs e)
        {
            base.AcquisitionInterpreter_AcquisitionChanged(sender, e);
            var inter = sender as AcquisitionInterpreter;
            if (inter != null)
            {
                var asn = inter.Acquisition as Sequence;
                if (asn != null)
                {
                    asn.DataUpdated += this.Acquisition_DataUpdated;
                    this.CalculateLastIndex();
                }
            }
        }

        /// <summary>
        /// LastIndex is recomputed before AddSequenceData runs, so the new sample count is
        /// reflected first.
        /// </summary>
        private void Acquisition_DataUpdated(object sender, UpdateDataSequenceEventArgs e)
        {
            this.CalculateLastIndex();
            this.AddSequenceData(e);
        }

        #endregion
    }
}
