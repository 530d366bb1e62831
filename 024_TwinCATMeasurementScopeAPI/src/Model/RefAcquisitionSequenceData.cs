/*
 * Ties a file-backed sequence data source to a reference Acquisition. Reference follows the same
 * undoable setter shape as the other properties: a validation event, a field update inside
 * changing and changed notifications, and a MeasurementCommand appended to UndoRedoManager. It is
 * excluded from XML serialization and hidden from property browsing. _SetCopy copies it only after
 * the base has copied the path fields.
 */
namespace TwinCAT.Measurement.Scope.API.Model {
    using System.ComponentModel;
    using System.Xml.Serialization;
    using TwinCAT.Measurement.ProjectBase;

    public class RefAcquisitionSequenceData : IotFileSequenceData {

        public RefAcquisitionSequenceData() {
        }

        /// <summary>
        /// The argument goes unchanged to the base copy constructor; nothing here copies Reference.
        /// </summary>
        public RefAcquisitionSequenceData(RefAcquisitionSequenceData export) : base(export) {
        }

        private Acquisition _reference;

        [ReadOnly(false)]
        [Browsable(false)]
        [XmlIgnore]
        public Acquisition Reference {
            get {
                return this._reference;
            }
            set {
                // Assigning the Acquisition already held records no command.
                if ((this._reference != value)) {
                    var command = new MeasurementCommand(string.Format("{0}.Reference <{1}->{2}>", this.Title, value, this._reference), this.Namespace);
                    // On cancel, the field, the events and the undo list are all left untouched.
                    if (this.OnReferenceValidating(value)) {
                        command.PreValue = this._reference;
                        command.SetValue = value;
                        command.UndoAction = delegate (object preVal) {
                            this.OnBeforeReferenceChanged();
                            this._reference = ((Acquisition)(preVal));
                            this.OnReferenceChanged();
                            return;
                        };
                        command.RedoAction = delegate (object setVal) {
                            this.OnBeforeReferenceChanged();
                            this._reference = ((Acquisition)(setVal));
                            this.OnReferenceChanged();
                            return;
                        };
                        // The first assignment from null raises no PropertyChanging, while undo
                        // and redo always do.
                        if ((this._reference != null)) {
                            this.OnBeforeReferenceChanged();
                        }
                        this._reference = value;
                        this.OnReferenceChanged();
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        protected internal virtual bool OnReferenceValidating(Acquisition value) {
            var e = new ValidatingEventArgs(value);
            if ((ReferenceValidating != null)) {
                ReferenceValidating(this, e);
            }
            return !e.Cancel;
        }

        public event System.EventHandler<ValidatingEventArgs> ReferenceValidating;

        protected internal virtual void OnBeforeReferenceChanged() {
            this.RaisePropertyChanging("Reference");
        }

        public event System.EventHandler ReferenceChanged;

        protected internal virtual void OnReferenceChanged() {
            if ((this.ReferenceChanged != null)) {
                this.ReferenceChanged(this, System.EventArgs.Empty);
            }
            // Passes false where the other properties of these classes pass true.
            this.RaisePropertyChanged("Reference", false);
        }

        protected override void _SetCopy(TwinCAT.Measurement.ProjectBase.MeasurementMemberBase org) {
            base._SetCopy(org);
            var from = org as RefAcquisitionSequenceData;
            if (from != null) {
                // Goes through the setter, so a differing reference is recorded as its own
                // undoable command.
                Reference = from.Reference;
            }
        }
    }
}
