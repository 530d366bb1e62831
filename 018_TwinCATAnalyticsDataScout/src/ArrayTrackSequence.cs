/*
 * Tracks one element of an array symbol as a sequence, chosen by a reference index whose changes
 * can be undone. When a data element is resolved, the first ArrayVariable among its variables
 * yields the element variable at that index. Elements without an ArrayVariable fall back to the
 * base lookup. Changing the index goes through a cancelable validating event, raises changing and
 * changed notifications around the assignment, and records an undo/redo command whose actions
 * repeat the same notification sequence.
 */
using System;
using System.Linq;
using System.ComponentModel;
using TwinCAT.Measurement.ProjectBase;

namespace TwinCAT.Analytics.DataScout
{
    /// <summary>
    /// trackSequence which uses an Array symbol.
    /// </summary>
    public class ArrayTrackSequence : TrackSequence
    {

        /// <summary>
        /// Offset into the array, counted from zero; CreateIndexVariable adds the array's start
        /// index to it when it builds the element name.
        /// </summary>
        int _referenceIndex;
        public ArrayTrackSequence(ArrayTrack track, int refIndex)
            : base(track)
        {
            // The initial value is stored directly; it raises no change notifications and is not
            // appended to the undo history.
            _referenceIndex = refIndex;
        }

        /// <summary>Reference index for the <see cref="DataScout.ArrayVariable"/></summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [DisplayName("ReferenceIndex")]
        [Description("")]
        [Category("Misc")]
        public int ReferenceIndex
        {
            get { return _referenceIndex; }
            set
            {
                // Assigning the current value does nothing: there is no validation, no event and
                // no history entry.
                if (this._referenceIndex != value)
                {
                    MeasurementCommand change = new MeasurementCommand(String.Format("{0}.ReferenceIndex <{1}->{2}>", this.Title, value, this._referenceIndex), Namespace);
                    // A cancelled validation leaves the value unchanged and records nothing.
                    if (this.OnReferenceIndexValidating(value))
                    {
                        change.PreValue = this._referenceIndex;
                        change.SetValue = value;
                        // Undo and redo both wrap the assignment in the same changing/changed pair
                        // as the direct set, so listeners see the same notifications either way.
                        change.UndoAction = new Action<object>((preVal =>
                        {
                            this.OnBeforeReferenceIndexChanged();
                            this._referenceIndex = ((Int32)preVal);
                            this.OnReferenceIndexChanged();
                        }));
                        change.RedoAction = new Action<object>(setVal =>
                        {
                            this.OnBeforeReferenceIndexChanged();
                            this._referenceIndex = ((Int32)setVal);
                            this.OnReferenceIndexChanged();
                        });
                        this.OnBeforeReferenceIndexChanged();
                        this._referenceIndex = value;
                        this.OnReferenceIndexChanged();
                        // The value is already applied when the command is appended; PreValue lets
                        // a later undo restore the old index.
                        UndoRedoManager.Instance.Append(change);
                    }
                }
            }
        }
        protected internal virtual bool OnReferenceIndexValidating(Int32 value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            EventHandler<ValidatingEventArgs> handler = ReferenceIndexValidating;
            if (null != handler) handler(this, e);
            // With no subscribers the change is accepted; any handler that sets Cancel rejects it.
            return !e.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> ReferenceIndexValidating;

        protected internal virtual void OnBeforeReferenceIndexChanged()
        {
            RaisePropertyChanging("ReferenceIndex");
        }

        public event EventHandler ReferenceIndexChanged;
        protected internal virtual void OnReferenceIndexChanged()
        {
            EventHandler handler = ReferenceIndexChanged;
            if (null != handler) handler(this, EventArgs.Empty);
            RaisePropertyChanged("ReferenceIndex", true);
        }

        /// <summary>
        /// creates a Variable representing the actually tracked value at ReferenceIndex
        /// </summary>
        /// <param name="element">a measurement data element</param>
        /// <returns>a Variable instance</returns>
        protected override Variable GetElementVariable(DataElement element)
        {
            // Only the first ArrayVariable is used. For example, an array named A with start index
            // 1 and ReferenceIndex 2 gives a variable named A[3].
            foreach (var tmpVariable in element.Variables)
            {
                var tmpArray = tmpVariable as ArrayVariable;
                if (null != tmpArray)
                {
                    return tmpArray.CreateIndexVariable(this.ReferenceIndex);
                }

            }
            return base.GetElementVariable(element);
        }

        protected override void _SetCopy(MeasurementMemberBase org)
        {
            base._SetCopy(org);
            ArrayTrackSequence o = org as ArrayTrackSequence;
            if (null != o)
            {
                // Copying through the property rather than the field means a differing index is
                // validated, notified and added to the undo history.
                this.ReferenceIndex = o.ReferenceIndex;
            }
        }
    }
}
