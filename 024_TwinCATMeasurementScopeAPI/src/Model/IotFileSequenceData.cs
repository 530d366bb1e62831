/*
 * Holds a TasFile path for a sequence data source and derives Folder, the directory containing
 * that file, whenever the path changes. Both properties change only through setters that first ask
 * validation handlers and then update the field inside changing and changed notifications. Each
 * accepted change also records a MeasurementCommand whose undo and redo delegates replay those
 * same steps. Changing TasFile runs GetFolder from OnTasFileChanged, which sets Folder through its
 * own setter, so one TasFile change appends a Folder command before the TasFile command.
 * Subclasses reuse this setter shape and chain _SetCopy so that the path fields are copied first.
 */
namespace TwinCAT.Measurement.Scope.API.Model {
    using System;
    using System.ComponentModel;
    using System.IO;
    using TwinCAT.Measurement.ProjectBase;

    public class IotFileSequenceData : SequenceDataSource {

        /// <summary>
        /// Directory of _tasFile as computed by GetFolder, or null when the path is empty or names
        /// no existing file.
        /// </summary>
        private string _folder;
        private string _tasFile;

        public IotFileSequenceData() {
        }

        public IotFileSequenceData(string tasFile) : this() {
            // Goes through the undoable setter, so construction already appends a command and
            // computes Folder.
            TasFile = tasFile;
        }

        public IotFileSequenceData(IotFileSequenceData org) : base(org) {
        }

        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.Browsable(false)]
        public string Folder {
            get {
                return this._folder;
            }

            // Only this class and subclasses assign Folder; here GetFolder and _SetCopy do so.
            protected set {
                if ((this._folder != value)) {
                    // The description puts the new value first: with Title "Seq1" and a change
                    // from "C:\a" to "C:\b", it reads "Seq1.Folder <C:\b->C:\a>".
                    TwinCAT.Measurement.ProjectBase.MeasurementCommand command = new TwinCAT.Measurement.ProjectBase.MeasurementCommand(string.Format("{0}.Folder <{1}->{2}>", this.Title, value, this._folder), this.Namespace);
                    // When validation is cancelled, nothing is assigned or notified and the
                    // command is dropped without being recorded.
                    if (this.OnFolderValidating(value)) {
                        command.PreValue = this._folder;
                        command.SetValue = value;
                        // Undo and redo both raise changing, assign and then raise changed, so
                        // listeners see the same notifications as for a direct set.
                        command.UndoAction = delegate (object preVal)
                        {
                            this.OnBeforeFolderChanged();
                            this._folder = ((string)(preVal));
                            this.OnFolderChanged();
                            return;
                        };
                        command.RedoAction = delegate (object setVal)
                        {
                            this.OnBeforeFolderChanged();
                            this._folder = ((string)(setVal));
                            this.OnFolderChanged();
                            return;
                        };
                        // No PropertyChanging is raised for the first assignment out of null,
                        // though FolderChanged still is; the undo and redo delegates raise it
                        // regardless.
                        if ((this._folder != null)) {
                            this.OnBeforeFolderChanged();
                        }
                        this._folder = value;
                        this.OnFolderChanged();
                        // Appended only after the field holds the new value and all change events
                        // have run.
                        TwinCAT.Measurement.ProjectBase.UndoRedoManager.Instance.Append(command);
                    }
                }

            }
        }
    
        /// <summary>
        /// Every handler gets the same ValidatingEventArgs, so the Cancel value left after the last
        /// handler decides the result.
        /// </summary>
        protected internal virtual bool OnFolderValidating(string value) {
            TwinCAT.Measurement.ProjectBase.ValidatingEventArgs e = new TwinCAT.Measurement.ProjectBase.ValidatingEventArgs(value);
            if ((this.FolderValidating != null)) {
                this.FolderValidating(this, e);
            }
            return !e.Cancel;
        }
    
        public event System.EventHandler<TwinCAT.Measurement.ProjectBase.ValidatingEventArgs> FolderValidating;
    
        protected internal virtual void OnBeforeFolderChanged() {
            this.RaisePropertyChanging("Folder");
        }
    
        public event System.EventHandler FolderChanged;
    
        protected internal virtual void OnFolderChanged() {
            if ((this.FolderChanged != null)) {
                this.FolderChanged(this, System.EventArgs.Empty);
            }
            this.RaisePropertyChanged("Folder", true);
        }

        [ReadOnly(false)]
        [Browsable(false)]
        public string TasFile
        {
            get
            {
                return _tasFile;
            }
            set
            {
                // Ordinal string comparison; setting the same path again records nothing.
                if (_tasFile != value)
                {
                    TwinCAT.Measurement.ProjectBase.MeasurementCommand command = new TwinCAT.Measurement.ProjectBase.MeasurementCommand(string.Format("{0}.TasFile <{1}->{2}>", this.Title, value, this._tasFile), this.Namespace);
                    if (this.OnTasFileValidating(value))
                    {
                        command.PreValue = this._tasFile;
                        command.SetValue = value;
                        // Undo and redo also pass through OnTasFileChanged, so GetFolder runs
                        // again and can append a fresh Folder command while undoing.
                        command.UndoAction = delegate (object preVal)
                        {
                            this.OnBeforeTasFileChanged();
                            this._tasFile = ((string)(preVal));
                            this.OnTasFileChanged();
                            return;
                        };
                        command.RedoAction = delegate (object setVal)
                        {
                            this.OnBeforeTasFileChanged();
                            this._tasFile = ((string)(setVal));
                            this.OnTasFileChanged();
                            return;
                        };
                        if ((this._tasFile != null))
                        {
                            this.OnBeforeTasFileChanged();
                        }
                        this._tasFile = value;
                        // OnTasFileChanged recomputes Folder, whose setter appends its own
                        // command, so the Folder command enters the undo list before this TasFile
                        // command.
                        this.OnTasFileChanged();
                        TwinCAT.Measurement.ProjectBase.UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        protected internal virtual bool OnTasFileValidating(string value)
        {
            TwinCAT.Measurement.ProjectBase.ValidatingEventArgs e = new TwinCAT.Measurement.ProjectBase.ValidatingEventArgs(value);
            if ((this.TasFileValidating != null))
            {
                this.TasFileValidating(this, e);
            }
            return !e.Cancel;
        }

        public event System.EventHandler<TwinCAT.Measurement.ProjectBase.ValidatingEventArgs> TasFileValidating;

        protected internal virtual void OnBeforeTasFileChanged()
        {
            this.RaisePropertyChanging("TasFile");
        }

        public event System.EventHandler TasFileChanged;

        protected internal virtual void OnTasFileChanged()
        {
            // Runs before the events, so TasFileChanged handlers already see the matching Folder.
            GetFolder();
            if ((this.TasFileChanged != null))
            {
                this.TasFileChanged(this, System.EventArgs.Empty);
            }
            this.RaisePropertyChanged("TasFile", true);
        }

        private void GetFolder() {
            string folder = null;
            // File.Exists returns false instead of throwing for bad or inaccessible paths; an
            // existing "C:\data\run.tas" gives "C:\data", while "" or a deleted file gives null.
            if (!string.IsNullOrEmpty(TasFile) && File.Exists(TasFile))
            {
                var fileInfo = new FileInfo(TasFile);
                folder = fileInfo.DirectoryName;
            }
            Folder = folder;
        }

        protected override void _SetCopy(TwinCAT.Measurement.ProjectBase.MeasurementMemberBase org) {
            base._SetCopy(org);
            var from = org as IotFileSequenceData;
            if (from != null) {
                // Setting TasFile recomputes Folder from disk, and the next line then imposes the
                // source's Folder, which records a change only when the two differ, for example
                // when the file is absent here.
                TasFile = from.TasFile;
                Folder = from.Folder;
            }
        }
    }
}
