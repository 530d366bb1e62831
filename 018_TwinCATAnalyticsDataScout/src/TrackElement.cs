/*
 * Describes a positioned segment of a track: a start position and a sample count. Each is changed
 * through a setter that lets subscribers veto the new value, raises change notifications and
 * records an undoable command. Clone builds a fresh instance of the runtime type and copies values
 * through _SetCopy, and Delete asks whoever listens to RemoveFromParent to detach it. It holds no
 * children: AddMember always throws.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API;

namespace TwinCAT.Analytics.DataScout
{
    public class TrackElement
        : MeasurementMemberContainerBase
    {
        /// <summary>
        /// Made by the default constructor, which sets up the collections that _SetCopy fills (the
        /// copy constructors leave them to it).
        /// </summary>
        public override object Clone()
        {
            // Passing true lets Activator use a non-public parameterless constructor, and the
            // runtime type is used so subclasses clone as themselves.
            var copy = (TrackElement)Activator.CreateInstance(GetType(), true);
            copy._SetCopy(this);
            return copy;
        }

        #region .ctor
        public TrackElement()
        {
        }

        public TrackElement(TrackElement org)
            : base(org)
        {
        }
        #endregion
        #region RemoveFromParent Event
        /// <summary>
        /// RemoveFromParent event.
        /// </summary>
        public event EventHandler RemoveFromParent;
        #endregion

        #region TrackStartPosition property

        /// <summary>
        /// TrackStartPosition property. 
        /// </summary>
        private long _trackStartPosition;
        public long TrackStartPosition
        {
            get => _trackStartPosition;
            set
            {
                // Equal values do nothing: no validation, no notifications and no undo entry.
                if (_trackStartPosition != value)
                {
                    // The description puts the new value before the old, so changing 5 to 10 reads
                    // <10->5>.
                    MeasurementCommand cmd = new MeasurementCommand(
                        String.Format("{0}.TrackStartPosition <{1}->{2}>", Title, value, _trackStartPosition),
                        this.Namespace);

                    // If a validating handler sets Cancel, the command is discarded and the value
                    // stays.
                    if (OnTrackStartPositionValidating(value))
                    {
                        cmd.PreValue = _trackStartPosition;
                        cmd.SetValue = value;
                        // Undo and redo replay the same changing and changed notifications as a
                        // direct set.
                        cmd.UndoAction = (object preVal) =>
                        {
                            OnBeforeTrackStartPositionChanged();
                            _trackStartPosition = (long)preVal;
                            OnTrackStartPositionChanged();
                        };
                        cmd.RedoAction = (object setVal) =>
                        {
                            OnBeforeTrackStartPositionChanged();
                            _trackStartPosition = (long)setVal;
                            OnTrackStartPositionChanged();
                        };

                        OnBeforeTrackStartPositionChanged();
                        _trackStartPosition = value;
                        OnTrackStartPositionChanged();

                        // Appended only after the value is applied, so the undo manager records
                        // changes that actually happened.
                        UndoRedoManager.Instance.Append(cmd);

                    }
                }
            }
        }

        /// <summary>
        /// Cancel starts false and any handler may set it; with no subscribers the value is
        /// accepted.
        /// </summary>
        protected internal virtual bool OnTrackStartPositionValidating(long value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            e.Cancel = false;
            TrackStartPositionValidating?.Invoke(this, e);
            return !e.Cancel;
        }

        /// <summary>
        /// TrackStartPositionValidating event. 
        /// </summary>
        [field: NonSerialized]
        public event EventHandler<ValidatingEventArgs> TrackStartPositionValidating;

        protected internal virtual void OnBeforeTrackStartPositionChanged()
        {
            RaisePropertyChanging(nameof(TrackStartPosition));
        }

        /// <summary>
        /// TrackStartPositionChanged event. 
        /// </summary>
        [field: NonSerialized]
        public event EventHandler TrackStartPositionChanged;

        protected internal virtual void OnTrackStartPositionChanged()
        {
            TrackStartPositionChanged?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged(nameof(TrackStartPosition), true);
        }
        #endregion
        #region SampleCount property

        /// <summary>
        /// SampleCount property. 
        /// </summary>
        private long _sampleCount;
        /// <summary>
        /// Not serialised and settable only by this class or subclasses; it follows the same
        /// validate, notify and undo pattern as TrackStartPosition.
        /// </summary>
        [XmlIgnore]
        public long SampleCount
        {
            get => _sampleCount;
            protected set
            {
                if (_sampleCount != value)
                {
                    MeasurementCommand cmd = new MeasurementCommand(
                        String.Format("{0}.SampleCount <{1}->{2}>", Title, value, _sampleCount),
                        this.Namespace);

                    if (OnSampleCountValidating(value))
                    {
                        cmd.PreValue = _sampleCount;
                        cmd.SetValue = value;
                        cmd.UndoAction = (object preVal) =>
                        {
                            OnBeforeSampleCountChanged();
                            _sampleCount = (long)preVal;
                            OnSampleCountChanged();
                        };
                        cmd.RedoAction = (object setVal) =>
                        {
                            OnBeforeSampleCountChanged();
                            _sampleCount = (long)setVal;
                            OnSampleCountChanged();
                        };

                        OnBeforeSampleCountChanged();
                        _sampleCount = value;
                        OnSampleCountChanged();

                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        protected internal virtual bool OnSampleCountValidating(long value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            e.Cancel = false;
            SampleCountValidating?.Invoke(this, e);
            return !e.Cancel;
        }

        /// <summary>
        /// SampleCountValidating event. 
        /// </summary>
        [field: NonSerialized]
        public event EventHandler<ValidatingEventArgs> SampleCountValidating;

        protected internal virtual void OnBeforeSampleCountChanged()
        {
            RaisePropertyChanging(nameof(SampleCount));
        }

        /// <summary>
        /// SampleCountChanged event. 
        /// </summary>
        [field: NonSerialized]
        public event EventHandler SampleCountChanged;

        protected internal virtual void OnSampleCountChanged()
        {
            SampleCountChanged?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged(nameof(SampleCount), true);
        }
        #endregion
        /// <summary>
        /// Only raises RemoveFromParent; the removal itself is left to its handlers, and with no
        /// handler nothing happens.
        /// </summary>
        public void Delete()
        {
            RemoveFromParent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Base copying runs first, then values go through the setters, so each differing value is
        /// validated, notified and appended to the undo manager; on a new copy starting at zero,
        /// any nonzero SampleCount or TrackStartPosition adds a command.
        /// </summary>
        protected override void _SetCopy(MeasurementMemberBase org)
        {
            base._SetCopy(org);
            if (org is TrackElement trackElement)
            {
                SampleCount = trackElement.SampleCount;
                TrackStartPosition = trackElement.TrackStartPosition;
            }
        }

        /// <summary>
        /// Always throws: a TrackElement accepts no child members.
        /// </summary>
        public override void AddMember(MeasurementMemberBase add)
        {
            throw new WrongChildTypeException(this, add);
        }
    }
}
