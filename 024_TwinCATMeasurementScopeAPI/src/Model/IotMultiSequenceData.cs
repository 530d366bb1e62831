/*
 * Extends the file-backed sequence data with an Exported Sequence and a SymbolName, each kept
 * behind the same undoable setter shape as the base. That shape is a validation event, a field
 * assignment wrapped in changing and changed notifications, and a MeasurementCommand appended to
 * UndoRedoManager. The three-argument constructor lets the base set TasFile first, which also sets
 * Folder, and then sets Exported and SymbolName. Building one instance can therefore record
 * Folder, TasFile, Exported and SymbolName commands in that order, each only when its value is not
 * null. _SetCopy chains to the base copy before copying the two added properties.
 */
namespace TwinCAT.Measurement.Scope.API.Model {
    using System.ComponentModel;
    using System.Xml.Serialization;
    using TwinCAT.Measurement.ProjectBase;

    public class IotMultiSequenceData : IotFileSequenceData {

        public IotMultiSequenceData() {
        }

        /// <summary>
        /// XmlIgnore on Exported keeps this out of XML serialization, so a deserialized instance
        /// holds null here until it is set again.
        /// </summary>
        private Sequence _exported;

        public IotMultiSequenceData(Sequence exported, string symbolName, string tasFile) : base(tasFile) {
            // Passing null leaves the field unchanged and records no command, since the setter
            // compares against the current null.
            this.Exported = exported;
            this.SymbolName = symbolName;
        }

        public IotMultiSequenceData(IotMultiSequenceData org) : base(org) {
        }

        [ReadOnly(false)]
        [Browsable(true)]
        [XmlIgnore]
        public Sequence Exported {
            get {
                return this._exported;
            }

            set {
                // Assigning the value already held records nothing.
                if ((this._exported != value)) {
                    // The placeholders format the Sequence objects themselves, and a null old
                    // value leaves the text after "->" empty.
                    TwinCAT.Measurement.ProjectBase.MeasurementCommand command = new TwinCAT.Measurement.ProjectBase.MeasurementCommand(string.Format("{0}.Exported <{1}->{2}>", this.Title, value, this._exported), this.Namespace);
                    if (this.OnExportedValidating(value)) {
                        command.PreValue = this._exported;
                        command.SetValue = value;
                        // Undo restores PreValue through the same notify-assign-notify steps; redo
                        // does the same with SetValue.
                        command.UndoAction = delegate (object preVal) {
                            this.OnBeforeExportedChanged();
                            this._exported = ((Sequence)(preVal));
                            this.OnExportedChanged();
                            return;
                        };
                        command.RedoAction = delegate (object setVal) {
                            this.OnBeforeExportedChanged();
                            this._exported = ((Sequence)(setVal));
                            this.OnExportedChanged();
                            return;
                        };
                        // The first assignment from null skips PropertyChanging but still raises
                        // ExportedChanged.
                        if ((this._exported != null)) {
                            this.OnBeforeExportedChanged();
                        }
                        this._exported = value;
                        this.OnExportedChanged();
                        TwinCAT.Measurement.ProjectBase.UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        /// <summary>
        /// Returns false when a handler leaves Cancel set, which makes the setter abandon the
        /// change without notifying anyone.
        /// </summary>
        protected internal virtual bool OnExportedValidating(Sequence value) {
            TwinCAT.Measurement.ProjectBase.ValidatingEventArgs e = new TwinCAT.Measurement.ProjectBase.ValidatingEventArgs(value);
            if ((this.ExportedValidating != null)) {
                this.ExportedValidating(this, e);
            }
            return !e.Cancel;
        }
        public event System.EventHandler<TwinCAT.Measurement.ProjectBase.ValidatingEventArgs> ExportedValidating;
        protected internal virtual void OnBeforeExportedChanged() {
            this.RaisePropertyChanging("Exported");
        }
        public event System.EventHandler ExportedChanged;
        protected internal virtual void OnExportedChanged() {
            if ((this.ExportedChanged != null)) {
                this.ExportedChanged(this, System.EventArgs.Empty);
            }
            // The true argument matches the base class properties; RefAcquisitionSequenceData
            // passes false for Reference.
            this.RaisePropertyChanged("Exported", true);
        }

        private string _symbolName;

        [ReadOnly(false)]
        [Browsable(true)]
        public string SymbolName {
            get {
                return this._symbolName;
            }

            set {
                // Ordinal comparison, so going from null to an empty string counts as a change and
                // is recorded.
                if ((this._symbolName != value)) {
                    TwinCAT.Measurement.ProjectBase.MeasurementCommand command = new TwinCAT.Measurement.ProjectBase.MeasurementCommand(string.Format("{0}.SymbolName <{1}->{2}>", this.Title, value, this._symbolName), this.Namespace);
                    if (this.OnSymbolNameValidating(value)) {
                        command.PreValue = this._symbolName;
                        command.SetValue = value;
                        command.UndoAction = delegate (object preVal) {
                            this.OnBeforeSymbolNameChanged();
                            this._symbolName = ((string)(preVal));
                            this.OnSymbolNameChanged();
                            return;
                        };
                        command.RedoAction = delegate (object setVal) {
                            this.OnBeforeSymbolNameChanged();
                            this._symbolName = ((string)(setVal));
                            this.OnSymbolNameChanged();
                            return;
                        };
                        if ((this._symbolName != null)) {
                            this.OnBeforeSymbolNameChanged();
                        }
                        this._symbolName = value;
                        this.OnSymbolNameChanged();
                        // Recorded after the field and events are updated; a cancelled validation
                        // records nothing.
                        TwinCAT.Measurement.ProjectBase.UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        /// <summary>
        /// All handlers share one args object, so the last Cancel value written decides.
        /// </summary>
        protected internal virtual bool OnSymbolNameValidating(string value) {
            TwinCAT.Measurement.ProjectBase.ValidatingEventArgs e = new TwinCAT.Measurement.ProjectBase.ValidatingEventArgs(value);
            if ((this.SymbolNameValidating != null)) {
                this.SymbolNameValidating(this, e);
            }
            return !e.Cancel;
        }
        public event System.EventHandler<TwinCAT.Measurement.ProjectBase.ValidatingEventArgs> SymbolNameValidating;
        protected internal virtual void OnBeforeSymbolNameChanged() {
            this.RaisePropertyChanging("SymbolName");
        }
        public event System.EventHandler SymbolNameChanged;
        protected internal virtual void OnSymbolNameChanged() {
            if ((this.SymbolNameChanged != null)) {
                this.SymbolNameChanged(this, System.EventArgs.Empty);
            }
            this.RaisePropertyChanged("SymbolName", true);
        }

        protected override void _SetCopy(TwinCAT.Measurement.ProjectBase.MeasurementMemberBase org) {
            // The base first copies TasFile and Folder, since this instance is also an
            // IotFileSequenceData.
            base._SetCopy(org);
            var from = org as IotMultiSequenceData;
            if (from != null) {
                // Each assignment goes through the undoable setter, so copying appends commands
                // only for the values that differ.
                Exported = from.Exported;
                SymbolName = from.SymbolName;
            }
        }
    }
}
