/*
 * Models a historical acquisition that reads one recorded symbol from a scope project file rather
 * than from a live target. Each editable property follows one pattern: a setter runs its
 * validation hook, applies the value, raises changing and changed notifications and appends a
 * MeasurementCommand, so the change can be undone and redone through UndoRedoManager. Setting
 * SymbolName drives RefreshSymbolInfo, which opens the file at Path in a temporary ScopeProject,
 * finds the matching acquisition and copies its data type, lengths, sample time, file handle and
 * storage details back into this object. ArrayIndex and SymbolName feed each other through a
 * trailing "[n]" suffix, so one element of a recorded array can be selected. Description then
 * packs the resulting state into a ChannelDescription for the data access layer.
 */
using System;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;
using System.ComponentModel;

using TwinCAT.Scope2.Communications;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Scope2.ScopeClient;
using TwinCAT.Scope2.Tools;
using TwinCAT.Measurement.Scope.API.Converter;
using TwinCAT.Measurement.Scope.API.Properties;
using Logging;

namespace TwinCAT.Measurement.Scope.API.Model
{
    /// <summary>
    /// A SymbolName ending in "[n]" names one element of an array recorded in the file;
    /// OriginalArrayLength and ArrayIndex describe that element, while ArrayLength describes what
    /// this acquisition itself delivers.
    /// </summary>
    public class SvdxAcquisition : HistoricalAcquisition
    {
        /// <summary>
        /// Backing field for Path; it holds the project file whose recorded acquisitions
        /// RefreshSymbolInfo and AdditionalDataFolder validation read.
        /// </summary>
        String _Path;
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false), Browsable(true)]
        [ResourceDisplayName("SvdxAcqisition.Path", typeof(Scope.API.Properties.Resource))]
        [ResourceDescription("SvdxAcqisition.Path", typeof(Scope.API.Properties.Resource))]
        [ResourceCategory("SymbolSVD", typeof(Scope.API.Properties.Resource))]
        public String Path
        {
            get
            {
                return this._Path;
            }
            set
            {
                // Assigning the current value does nothing: no validation, no notifications and no
                // undo entry.
                if (this._Path != value)
                {
                    // The command is built before validation but appended only when validation
                    // passes, so a rejected value leaves no undo entry.
                    MeasurementCommand Command = new MeasurementCommand(
                            String.Format("{0}.Path <{1}->{2}>", Title, value, this._Path),
                          base.Namespace);

                    if (OnPathValidating(value))
                    {
                        Command.PreValue = this._Path;
                        Command.SetValue = value;
                        // Undo and redo replay the change through the same before/after
                        // notifications, so bound views and listeners see an undone value exactly
                        // like a fresh edit.
                        Command.UndoAction = delegate(object preVal)
                        {
                            OnBeforePathChanged();
                            this._Path = (String)preVal;
                            OnPathChanged();
                            return;
                        };
                        Command.RedoAction = delegate(object setVal)
                        {
                            OnBeforePathChanged();
                            this._Path = (String)setVal;
                            OnPathChanged();
                            return;
                        };
                        // When the old value is null, as on a first assignment, no changing
                        // notification is raised, but the changed notification still is.
                        if (this._Path != null)
                        {
                            OnBeforePathChanged();
                        }
                        this._Path = value;
                        OnPathChanged();
                        // The command is appended after the value is applied, so the undo history
                        // only ever holds changes that took effect.
                        UndoRedoManager.Instance.Append(Command);
                    }
                }
            }
        }
        /// <summary>
        /// Returns false without asking listeners when TryDisconnect fails; otherwise any
        /// PathValidating handler can veto the value by setting Cancel.
        /// </summary>
        protected internal virtual bool OnPathValidating(String value)
        {
            if (!TryDisconnect())
            {
                return false;
            }
            ValidatingEventArgs Args = new ValidatingEventArgs(value);
            if (PathValidating != null)
            {
                PathValidating(this, Args);
            }
            return !Args.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> PathValidating;
        protected internal virtual void OnBeforePathChanged()
        {
            this.RaisePropertyChanging("Path");
        }
        public event EventHandler PathChanged;
        /// <summary>
        /// Raises the class's own PathChanged event before the generic property-changed
        /// notification.
        /// </summary>
        protected internal virtual void OnPathChanged()
        {
            if (PathChanged != null)
            {
                PathChanged(this, System.EventArgs.Empty);
            }
            this.RaisePropertyChanged("Path", true);
        }

        /// <summary>
        /// Handle of the recorded acquisition inside the file; RefreshSymbolInfo copies it from the
        /// matching acquisition's FileHandle, and the constructor starts it at -1.
        /// </summary>
        private int _SvdxFileHandle;
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(true), Browsable(true)]
        [ResourceDisplayName("SvdxAcqisition.SvdxFileHandle", typeof(Resource))]
        [ResourceDescription("SvdxAcqisition.SvdxFileHandle", typeof(Resource))]
        [ResourceCategory("Category.SymbolSVD", typeof(Resource))]
        public int SvdxFileHandle
        {
            get
            {
                return this._SvdxFileHandle;
            }
            set
            {
                if (this._SvdxFileHandle != value)
                {
                    MeasurementCommand Command = new MeasurementCommand(
                            String.Format("{0}.SvdxFileHandle <{1}->{2}>", Title, value, this._SvdxFileHandle),
                          base.Namespace);

                    if (OnSvdxFileHandleValidating(value))
                    {
                        Command.PreValue = this._SvdxFileHandle;
                        Command.SetValue = value;
                        Command.UndoAction = delegate(object preVal)
                        {
                            OnBeforeSvdxFileHandleChanged();
                            this._SvdxFileHandle = (int)preVal;
                            OnSvdxFileHandleChanged();
                            return;
                        };
                        Command.RedoAction = delegate(object setVal)
                        {
                            OnBeforeSvdxFileHandleChanged();
                            this._SvdxFileHandle = (int)setVal;
                            OnSvdxFileHandleChanged();
                            return;
                        };
                        // Unlike Path and SymbolName, this setter raises the changing notification
                        // on every applied change.
                        OnBeforeSvdxFileHandleChanged();
                        this._SvdxFileHandle = value;
                        OnSvdxFileHandleChanged();
                        UndoRedoManager.Instance.Append(Command);
                    }
                }
            }
        }
        /// <summary>
        /// Same gate as the other hooks: a failed TryDisconnect rejects the value before any
        /// SvdxFileHandleValidating handler runs.
        /// </summary>
        protected internal virtual bool OnSvdxFileHandleValidating(int value)
        {
            if (!TryDisconnect())
            {
                return false;
            }
            ValidatingEventArgs Args = new ValidatingEventArgs(value);
            if (SvdxFileHandleValidating != null)
            {
                SvdxFileHandleValidating(this, Args);
            }
            return !Args.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> SvdxFileHandleValidating;
        protected internal virtual void OnBeforeSvdxFileHandleChanged()
        {
            this.RaisePropertyChanging("SvdxFileHandle");
        }
        public event EventHandler SvdxFileHandleChanged;
        protected internal virtual void OnSvdxFileHandleChanged()
        {
            if (SvdxFileHandleChanged != null)
            {
                SvdxFileHandleChanged(this, System.EventArgs.Empty);
            }
            this.RaisePropertyChanged("SvdxFileHandle", true);
        }
        /// <summary>
        /// Backing field for SymbolName; its value is matched against acquisition names in the file
        /// and may end in an "[n]" element index.
        /// </summary>
        private String _SymbolName;
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false), Browsable(true)]
        [ResourceDisplayName("SvdxAcqisition.SymbolName", typeof(Resource))]
        [ResourceDescription("SvdxAcqisition.SymbolName", typeof(Resource))]
        [ResourceCategory("Category.SymbolSVD", typeof(Resource))]
        public String SymbolName
        {
            get
            {
                return this._SymbolName;
            }
            set
            {
                if (this._SymbolName != value)
                {
                    MeasurementCommand Command = new MeasurementCommand(
                            String.Format("{0}.SymbolName <{1}->{2}>", Title, value, this._SymbolName),
                          base.Namespace);

                    if (OnSymbolNameValidating(value))
                    {
                        Command.PreValue = this._SymbolName;
                        Command.SetValue = value;
                        Command.UndoAction = delegate(object preVal)
                        {
                            OnBeforeSymbolNameChanged();
                            this._SymbolName = (String)preVal;
                            OnSymbolNameChanged();
                            return;
                        };
                        Command.RedoAction = delegate(object setVal)
                        {
                            OnBeforeSymbolNameChanged();
                            this._SymbolName = (String)setVal;
                            OnSymbolNameChanged();
                            return;
                        };
                        if (this._SymbolName != null)
                        {
                            OnBeforeSymbolNameChanged();
                        }
                        this._SymbolName = value;
                        OnSymbolNameChanged();
                        UndoRedoManager.Instance.Append(Command);
                    }
                }
            }
        }
        /// <summary>
        /// Besides the disconnect check and the listener veto, this hook normalises whitespace by
        /// reassigning itself instead of accepting the value.
        /// </summary>
        protected internal virtual bool OnSymbolNameValidating(String value)
        {
            if (!TryDisconnect())
            {
                return false;
            }
            // For example "  Motor.Pos " trims to "Motor.Pos": the trimmed text is assigned
            // through the setter, which validates it again, and the untrimmed value is rejected,
            // so only the trimmed value is stored and recorded for undo.
            String TempValue = value.Trim();
            if (TempValue != value)
            {
                this.SymbolName = TempValue;
                return false;
            }
            ValidatingEventArgs Args = new ValidatingEventArgs(value);
            if (SymbolNameValidating != null)
            {
                SymbolNameValidating(this, Args);
            }
            return !Args.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> SymbolNameValidating;
        protected internal virtual void OnBeforeSymbolNameChanged()
        {
            this.RaisePropertyChanging("SymbolName");
        }
        public event EventHandler SymbolNameChanged;
        /// <summary>
        /// Order matters: Name is derived first, then the symbol is looked up in the file,
        /// listeners are told, and finally the trailing index is copied into ArrayIndex.
        /// </summary>
        protected internal virtual void OnSymbolNameChanged()
        {
            // While onReadXML is set, the loaded Name is kept; otherwise an empty symbol gives the
            // name "Acquisition" and any other symbol is shortened by StringWorker.TrimToPattern
            // on "." with the user's detail level.
            if (onReadXML == false)
            {
                if (String.IsNullOrEmpty(SymbolName))
                    this.Name = "Acquisition";
                else
                    this.Name = StringWorker.TrimToPattern(this.SymbolName,
                        ".",
                        ScopeUserSettings.Instance.GeneralOptionsMember.NameDetailLevel);
            }
            // Looking up the new symbol here may change DataType, the array lengths, SampleTime
            // and other fields before SymbolNameChanged is raised.
            RefreshSymbolInfo();
            if (SymbolNameChanged != null)
            {
                SymbolNameChanged(this, System.EventArgs.Empty);
            }
            this.RaisePropertyChanged("SymbolName", true);
            // Only an element of a recorded array, as shown by OriginalArrayLength above zero,
            // takes its index from the name.
            if (OriginalArrayLength > 0)
            {
                Match match = FindIndexInSymbolName();
                int i;
                // Substring drops the brackets: "[12]" has length 4, so Substring(1, 2) yields
                // "12" and ArrayIndex becomes 12; setting ArrayIndex rewrites the same suffix into
                // SymbolName, which is then unchanged and stops there.
                if (match.Success && int.TryParse(match.Value.Substring(1, match.Value.Length - 2), out i))
                {
                    ArrayIndex = i;
                }
            }
        }
        /// <summary>
        /// Zero means the symbol is not an element of a recorded array; above zero it is the length
        /// of the array in the file, and the ArrayIndex property is shown only then.
        /// </summary>
        private int _OriginalArrayLength = 0;
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(true)]
        [Measurement.ProjectBase.Visible(true)]
        [ResourceDisplayName("SvdxAcqisition.OriginalArrayLength", typeof(Resource))]
        [ResourceDescription("SvdxAcqisition.OriginalArrayLength", typeof(Resource))]
        [ResourceCategory("Category.SymbolSVD", typeof(Resource))]
        public int OriginalArrayLength
        {
            get
            {
                return this._OriginalArrayLength;
            }
            set
            {
                if (this._OriginalArrayLength != value)
                {
                    MeasurementCommand Command = new MeasurementCommand(
                            String.Format("{0}.OriginalArrayLength <{1}->{2}>", Title, value, this._OriginalArrayLength),
                          base.Namespace);

                    // Validation needs a successful TryDisconnect and no veto from
                    // OriginalArrayLengthValidating handlers.
                    if (OnOriginalArrayLengthValidating(value))
                    {
                        Command.PreValue = this._OriginalArrayLength;
                        Command.SetValue = value;
                        Command.UndoAction = delegate(object preVal)
                        {
                            OnBeforeOriginalArrayLengthChanged();
                            this._OriginalArrayLength = (int)preVal;
                            OnOriginalArrayLengthChanged();
                            return;
                        };
                        Command.RedoAction = delegate(object setVal)
                        {
                            OnBeforeOriginalArrayLengthChanged();
                            this._OriginalArrayLength = (int)setVal;
                            OnOriginalArrayLengthChanged();
                            return;
                        };
                        OnBeforeOriginalArrayLengthChanged();
                        this._OriginalArrayLength = value;
                        OnOriginalArrayLengthChanged();
                        UndoRedoManager.Instance.Append(Command);
                    }
                }
            }
        }
        protected internal virtual bool OnOriginalArrayLengthValidating(int value)
        {
            if (!TryDisconnect())
            {
                return false;
            }
            ValidatingEventArgs Args = new ValidatingEventArgs(value);
            if (OriginalArrayLengthValidating != null)
            {
                OriginalArrayLengthValidating(this, Args);
            }
            return !Args.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> OriginalArrayLengthValidating;
        protected internal virtual void OnBeforeOriginalArrayLengthChanged()
        {
            this.RaisePropertyChanging("Original-ArrayLength");
        }
        public event EventHandler OriginalArrayLengthChanged;
        /// <summary>
        /// OnPropertyAttributesChanged follows the changed notification because this length decides
        /// whether ArrayIndex and OriginalArrayLength are browsable.
        /// </summary>
        protected internal virtual void OnOriginalArrayLengthChanged()
        {
            if (OriginalArrayLengthChanged != null)
            {
                OriginalArrayLengthChanged(this, System.EventArgs.Empty);
            }
            this.RaisePropertyChanged("OriginalArrayLength", true);
            this.OnPropertyAttributesChanged();
        }
        /// <summary>
        /// Index of the selected element inside the recorded array; it is kept in step with the
        /// "[n]" suffix of SymbolName.
        /// </summary>
        private int _ArrayIndex = 0;
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Measurement.ProjectBase.Visible(true)]
        [ResourceDisplayName("SvdxAcqisition.ArrayIndex", typeof(Resource))]
        [ResourceDescription("SvdxAcqisition.ArrayIndex", typeof(Resource))]
        [ResourceCategory("Category.SymbolSVD", typeof(Resource))]
        public int ArrayIndex
        {
            get
            {
                return this._ArrayIndex;
            }
            set
            {
                if (this._ArrayIndex != value)
                {
                    MeasurementCommand Command = new MeasurementCommand(
                            String.Format("{0}.ArrayIndex <{1}->{2}>", Title, value, this._ArrayIndex),
                          base.Namespace);

                    // A value outside 0 to OriginalArrayLength - 1 is rejected here, but the hook
                    // assigns a clamped value itself, so the property still ends up changed.
                    if (OnArrayIndexValidating(value))
                    {
                        Command.PreValue = this._ArrayIndex;
                        Command.SetValue = value;
                        Command.UndoAction = delegate(object preVal)
                        {
                            OnBeforeArrayIndexChanged();
                            this._ArrayIndex = (int)preVal;
                            OnArrayIndexChanged();
                            return;
                        };
                        Command.RedoAction = delegate(object setVal)
                        {
                            OnBeforeArrayIndexChanged();
                            this._ArrayIndex = (int)setVal;
                            OnArrayIndexChanged();
                            return;
                        };
                        OnBeforeArrayIndexChanged();
                        this._ArrayIndex = value;
                        OnArrayIndexChanged();
                        UndoRedoManager.Instance.Append(Command);
                    }
                }
            }
        }
        /// <summary>
        /// Clamps instead of failing: with OriginalArrayLength 10, a request for 12 assigns 9 and a
        /// request for -1 assigns 0; when OriginalArrayLength is 0, any value of 0 or more clamps
        /// to 0.
        /// </summary>
        protected internal virtual bool OnArrayIndexValidating(int value)
        {
            if (!TryDisconnect())
            {
                return false;
            }
            if (value >= OriginalArrayLength)
            {
                if (OriginalArrayLength > 0)
                {
                    ArrayIndex = OriginalArrayLength - 1;
                }
                else
                {
                    ArrayIndex = 0;
                }
                // The clamped value was already applied and recorded by the nested assignment, so
                // the original request is cancelled.
                return false; //cancel event
            }
            if (value < 0)
            {
                ArrayIndex = 0;
                return false; //cancel event
            }
            ValidatingEventArgs Args = new ValidatingEventArgs(value);
            if (ArrayIndexValidating != null)
            {
                ArrayIndexValidating(this, Args);
            }
            return !Args.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> ArrayIndexValidating;
        protected internal virtual void OnBeforeArrayIndexChanged()
        {
            this.RaisePropertyChanging("ArrayIndex");
        }
        public event EventHandler ArrayIndexChanged;
        /// <summary>
        /// Rewrites the trailing index of SymbolName, for example ArrayIndex 3 turns "Arr[1]" into
        /// "Arr[3]", which in turn re-reads the symbol from the file; a name without a trailing
        /// index is left unchanged.
        /// </summary>
        protected internal virtual void OnArrayIndexChanged()
        {
            if (ArrayIndexChanged != null)
            {
                ArrayIndexChanged(this, System.EventArgs.Empty);
            }
            this.RaisePropertyChanged("ArrayIndex", true);
            // The regex replacement reads this.ArrayIndex, which is already updated at this point.
            this.SymbolName = ReplaceIndexInSymbolName(String.Format("[{0}]", this.ArrayIndex));
        }


        /// <summary>
        /// Forwards to the base Records; the override only attaches the type converter and
        /// property-grid attributes for this acquisition.
        /// </summary>
        [TypeConverter(typeof(SvdxRecordTypeConverter))]
        [RefreshProperties(RefreshProperties.All)]
        [ResourceDisplayName("SvdxAcqisition.Records", typeof(Resource)), ResourceCategory("Category.SymbolSVD", typeof(Resource)),
        ResourceDescription("SvdxAcqisition.Records", typeof(Resource))]
        [Measurement.ProjectBase.Visible(true), ReadOnly(false)]
        public override TwinCAT.Scope2.Communications.TargetDefinitions.RecordsContainer Records
        {
            get
            {
                return base.Records;
            }
            set
            {
                base.Records = value;
            }
        }

        /// <summary>
        /// When true, RefreshSymbolInfo leaves all properties as they are and does not open the
        /// file.
        /// </summary>
        private Boolean _notInFile = false;
        [RefreshProperties(RefreshProperties.All)]
        [Category("Misc"), Browsable(false)]
        public Boolean NotInFile
        {
            get
            {
                return this._notInFile;
            }
            set
            {
                if (this._notInFile != value)
                {
                    MeasurementCommand Command = new MeasurementCommand(
                            String.Format("{0}.NotInFile <{1}->{2}>", Title, value, this._notInFile),
                          base.Namespace);

                    if (OnNotInFileValidating(value))
                    {
                        Command.PreValue = this._notInFile;
                        Command.SetValue = value;
                        Command.UndoAction = delegate(object preVal)
                        {
                            OnBeforeNotInFileChanged();
                            this._notInFile = (bool)preVal;
                            OnNotInFileChanged();
                            return;
                        };
                        Command.RedoAction = delegate(object setVal)
                        {
                            OnBeforeNotInFileChanged();
                            this._notInFile = (bool)setVal;
                            OnNotInFileChanged();
                            return;
                        };
                        OnBeforeNotInFileChanged();
                        this._notInFile = value;
                        OnNotInFileChanged();
                        UndoRedoManager.Instance.Append(Command);
                    }
                }
            }
        }
        /// <summary>
        /// This hook skips TryDisconnect, so NotInFile can change while connected; only
        /// NotInFileValidating handlers can reject it.
        /// </summary>
        protected internal virtual bool OnNotInFileValidating(bool value)
        {
            ValidatingEventArgs Args = new ValidatingEventArgs(value);
            Args.Cancel = false;
            if (NotInFileValidating != null)
            {
                NotInFileValidating(this, Args);
            }
            return !Args.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> NotInFileValidating;
        protected internal virtual void OnBeforeNotInFileChanged()
        {
            this.RaisePropertyChanging("NotInFile");
        }
        public event EventHandler NotInFileChanged;
        protected internal virtual void OnNotInFileChanged()
        {
            if (NotInFileChanged != null)
            {
                NotInFileChanged(this, System.EventArgs.Empty);
            }
            this.RaisePropertyChanged("NotInFile", true);
        }

        /// <summary>
        /// Folder, relative to the directory of Path, that holds the data of image recordings not
        /// stored inside the file; starts as null.
        /// </summary>
        private string _AdditionalDataFolder = null;
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false), Browsable(true)]
        [Visible(true)]
        [ResourceDisplayName("SvdxAcqisition.AdditionalPath", typeof(Resource))]
        [ResourceDescription("SvdxAcqisition.AdditionalPath", typeof(Resource))]
        [ResourceCategory("SymbolSVD", typeof(Resource))]
        public string AdditionalDataFolder
        {
            get
            {
                return this._AdditionalDataFolder;
            }
            set
            {
                if (this._AdditionalDataFolder != value)
                {
                    MeasurementCommand Command = new MeasurementCommand(
                            String.Format("{0}.AdditionalDataFolder <{1}->{2}>", Title, value, this._AdditionalDataFolder),
                          base.Namespace);

                    if (OnAdditionalDataFolderValidating(value))
                    {
                        Command.PreValue = this._AdditionalDataFolder;
                        Command.SetValue = value;
                        Command.UndoAction = delegate(object preVal)
                        {
                            OnBeforeAdditionalDataFolderChanged();
                            this._AdditionalDataFolder = (string)preVal;
                            OnAdditionalDataFolderChanged();
                            return;
                        };
                        Command.RedoAction = delegate(object setVal)
                        {
                            OnBeforeAdditionalDataFolderChanged();
                            this._AdditionalDataFolder = (string)setVal;
                            OnAdditionalDataFolderChanged();
                            return;
                        };
                        // As with Path, a change from null raises no changing notification.
                        if (this._AdditionalDataFolder != null)
                        {
                            OnBeforeAdditionalDataFolderChanged();
                        }
                        this._AdditionalDataFolder = value;
                        OnAdditionalDataFolderChanged();
                        UndoRedoManager.Instance.Append(Command);
                    }
                }
            }
        }
        /// <summary>
        /// The folder is checked only when Path names an existing file and DataIncluded is false:
        /// then an empty value or a folder that does not exist next to the file is rejected.
        /// </summary>
        protected internal virtual bool OnAdditionalDataFolderValidating(string value)
        {
            if (File.Exists(this.Path) && !this.DataIncluded)
            {
                if (String.IsNullOrEmpty(value))
                {
                    return false;
                }
                // For example Path "C:\rec\a.svdx" with value "img" checks "C:\rec\img"; a rooted
                // value is used as it is, because Path.Combine returns the second argument when it
                // is rooted.
                string fullPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(this.Path), value);
                if (!Directory.Exists(fullPath))
                {
                    return false;
                }
            }
            ValidatingEventArgs Args = new ValidatingEventArgs(value);
            if (AdditionalDataFolderValidating != null)
            {
                AdditionalDataFolderValidating(this, Args);
            }
            return !Args.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> AdditionalDataFolderValidating;
        protected internal virtual void OnBeforeAdditionalDataFolderChanged()
        {
            this.RaisePropertyChanging("AdditionalDataFolder");
        }
        public event EventHandler AdditionalDataFolderChanged;
        protected internal virtual void OnAdditionalDataFolderChanged()
        {
            if (AdditionalDataFolderChanged != null)
            {
                AdditionalDataFolderChanged(this, System.EventArgs.Empty);
            }
            this.RaisePropertyChanged("AdditionalDataFolder", true);
        }
        /// <summary>
        /// Starts true and is normally overwritten by RefreshSymbolInfo from the recording's
        /// SaveOption; in the grid it is read-only and shown only for image data types.
        /// </summary>
        private bool _DataIncluded = true;
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(true), Browsable(true)]
        [Visible(true)]
        [ResourceDisplayName("SvdxAcqisition.DataIncluded", typeof(Resource))]
        [ResourceDescription("SvdxAcqisition.DataIncluded", typeof(Resource))]
        [ResourceCategory("SymbolSVD", typeof(Resource))]
        public bool DataIncluded
        {
            get
            {
                return this._DataIncluded;
            }
            set
            {
                if (this._DataIncluded != value)
                {
                    MeasurementCommand Command = new MeasurementCommand(
                            String.Format("{0}.DataIncluded <{1}->{2}>", Title, value, this._DataIncluded),
                          base.Namespace);

                    if (OnDataIncludedValidating(value))
                    {
                        Command.PreValue = this._DataIncluded;
                        Command.SetValue = value;
                        Command.UndoAction = delegate(object preVal)
                        {
                            OnBeforeDataIncludedChanged();
                            this._DataIncluded = (bool)preVal;
                            OnDataIncludedChanged();
                            return;
                        };
                        Command.RedoAction = delegate(object setVal)
                        {
                            OnBeforeDataIncludedChanged();
                            this._DataIncluded = (bool)setVal;
                            OnDataIncludedChanged();
                            return;
                        };
                        OnBeforeDataIncludedChanged();
                        this._DataIncluded = value;
                        OnDataIncludedChanged();
                        UndoRedoManager.Instance.Append(Command);
                    }
                }
            }
        }
        /// <summary>
        /// No disconnect check here; only DataIncludedValidating handlers can reject the value.
        /// </summary>
        protected internal virtual bool OnDataIncludedValidating(bool value)
        {
            ValidatingEventArgs Args = new ValidatingEventArgs(value);
            if (DataIncludedValidating != null)
            {
                DataIncludedValidating(this, Args);
            }
            return !Args.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> DataIncludedValidating;
        protected internal virtual void OnBeforeDataIncludedChanged()
        {
            this.RaisePropertyChanging("DataIncluded");
        }
        public event EventHandler DataIncludedChanged;
        /// <summary>
        /// Attributes are refreshed after the change because DataIncluded decides whether
        /// AdditionalDataFolder is browsable.
        /// </summary>
        protected internal virtual void OnDataIncludedChanged()
        {
            if (DataIncludedChanged != null)
            {
                DataIncludedChanged(this, System.EventArgs.Empty);
            }
            this.RaisePropertyChanged("DataIncluded", true);
            this.UpdatePropertyAttributes();
        }





        /// <summary>
        /// Fixes the data access mode to historical SVDX data read from a file, then sets starting
        /// values through the property setters, so their validation and notification hooks run;
        /// _notInFile is written directly.
        /// </summary>
        public SvdxAcquisition()
        {
            DataAccess.Protocoll = TwinCAT.Scope2.Communications.DataAccessMode.ProtocollType.SVDX;
            DataAccess.Source = TwinCAT.Scope2.Communications.DataAccessMode.SourceType.File;
            DataAccess.Format = TwinCAT.Scope2.Communications.DataAccessMode.FormatType.Svd;
            DataAccess.TimeContext = TwinCAT.Scope2.Communications.DataAccessMode.TimeContextType.Historical;
            // With Path set to "", the RefreshSymbolInfo triggered by the SymbolName assignment
            // finds no file and leaves the data fields alone.
            this.SvdxFileHandle = -1;
            this.Path = "";
            this.SymbolName = "";
            this._notInFile = false;
            SuppressRefreshSymbol = false;
            UseTaskSampleTime = true;
        }

        /// <summary>
        /// The body adds nothing; any copying happens in the base constructor.
        /// </summary>
        public SvdxAcquisition(SvdxAcquisition org)
            : base(org)
        {
        }

        /// <summary>
        /// Builds a fresh ChannelDescription on each read, so later property changes show up in the
        /// next description.
        /// </summary>
        public override TwinCAT.Scope2.Communications.ChannelDescription Description
        {
            get
            {
                // The file path defaults to Path but is replaced by the value of a "FilePath" tag
                // on the first record, when that tag exists and is not empty.
                string All_path = Path;
                Scope2.Communications.TargetDefinitions.RecordTimeRange ttr = Records.FirstOrDefault<Scope2.Communications.TargetDefinitions.RecordTimeRange>();
                TwinCAT.TargetBrowser.Definition.ITag t = ttr?.Record?.Tags?.FirstOrDefault<TwinCAT.TargetBrowser.Definition.ITag>(x => x.Name == "FilePath");
                if (t != null && !string.IsNullOrEmpty(t.Value))
                {
                    All_path = t.Value;
                }
                // The byte size is ArrayLength times the size of the data type, for example 4
                // elements of an 8-byte type give 32; for a single array element or an oversampled
                // source RefreshSymbolInfo sets ArrayLength to 0, which gives 0 here.
                TwinCAT.Scope2.Communications.ChannelDescription retVal = new TwinCAT.Scope2.Communications.ChannelDescription(
                    DataAccess,
                    SymbolName,
                    DataType,
                    (uint)(ArrayLength * base.DataType.Size()),
                    Records,
                    this.SvdxFileHandle,
                    All_path,
                    this.FileHandle,
                    this.ForceOversampling,
                    this.Oversample,
                    this.SampleTime,
                    this.AdditionalDataFolder,
                    this.ArrayIndex,
                    this.OriginalArrayLength,
                    this.TimeOffset,
                    this.ArrayLength,
                    this.ContextMask
                    )
                {
                    SaveOption = this.SaveOption,
                    CompressionMode = this.CompressionMode
                };

                // Only the first SavedExternalInformation among the sub members supplies the
                // external file path.
                SavedExternalInformation saSave = SubMember.OfType<SavedExternalInformation>().FirstOrDefault();
                if (saSave != null)
                {
                    retVal.ExternalFilePath = saSave.ExternalFilePath;
                }

                return retVal;
            }
        }

        /// <summary>
        /// Runs the base checks first, then re-reads the symbol from the file; any exception from
        /// the refresh is rethrown as an ApplicationException naming this acquisition and the
        /// cause.
        /// </summary>
        protected override void _Check()
        {
            base._Check();
            try
            {
                this.RefreshSymbolInfo();
            }
            catch (Exception e)
            {
                throw new ApplicationException(String.Format(Resource.SvdxAcquisition__Check_Invalid_configuration_on_acquisition__0______1_,
                    Name, e.Message));
            }
        }

        /// <summary>
        /// Needs the base check to pass and the other object to be an SvdxAcquisition matching on
        /// Path, SvdxFileHandle, OriginalArrayLength, ArrayIndex, AdditionalDataFolder and
        /// DataIncluded; SymbolName and NotInFile are not among the fields compared here.
        /// </summary>
        public override bool HasSameTarget(Acquisition Acquisition)
        {
            if (base.HasSameTarget(Acquisition))
            {
                SvdxAcquisition sAcquisition = Acquisition as SvdxAcquisition;
                if (sAcquisition != null &&
                    sAcquisition.Path == this.Path &&
                    sAcquisition.SvdxFileHandle == this.SvdxFileHandle &&
                    sAcquisition.OriginalArrayLength == this.OriginalArrayLength &&
                    sAcquisition.ArrayIndex == this.ArrayIndex &&
                    sAcquisition.AdditionalDataFolder == this.AdditionalDataFolder &&
                    sAcquisition.DataIncluded == this.DataIncluded
                    )
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Acquisitions fall into the same group when both are SvdxAcquisition instances reading
        /// the same Path; the base class is not consulted.
        /// </summary>
        public override bool HasSameTargetGroup(HistoricalAcquisition Acquisition)
        {
            SvdxAcquisition sAcquisition = Acquisition as SvdxAcquisition;
            return (sAcquisition != null &&
                    sAcquisition.Path == this.Path);
        }


        /// <summary>
        /// Copies through the property setters, so each value is validated, notified and recorded
        /// for undo.
        /// </summary>
        protected override void _SetCopy(MeasurementMemberBase org)
        {
            base._SetCopy(org);
            SvdxAcquisition tmpOrg = org as SvdxAcquisition;
            if (tmpOrg != null)
            {
                // Path comes first so that the refresh triggered by the SymbolName assignment
                // reads the source's file; that refresh may already set OriginalArrayLength and
                // ArrayIndex, which makes the following equal assignments do nothing.
                this.Path = tmpOrg.Path;
                this.SvdxFileHandle = tmpOrg.SvdxFileHandle;
                this.SymbolName = tmpOrg.SymbolName;
                this.OriginalArrayLength = tmpOrg.OriginalArrayLength;
                this.ArrayIndex = tmpOrg.ArrayIndex;
                this.NotInFile = tmpOrg.NotInFile;
                // AdditionalDataFolder is validated against this object's current DataIncluded,
                // which is copied only on the next line.
                this.AdditionalDataFolder = tmpOrg.AdditionalDataFolder;
                this.DataIncluded = tmpOrg.DataIncluded;
            }
        }

        #region PropertyAttribute handling
        /// <summary>
        /// Re-evaluates which properties the grid shows and which it locks, based on the current
        /// state.
        /// </summary>
        public override void UpdatePropertyAttributes()
        {
            base.UpdatePropertyAttributes();
            // Records and TimeRangeId lock with LockedSettings.
            this.SetReadOnly(this.LockedSettings, "TimeRangeId", "Records");
            // Oversampling options are offered only for array symbols, and Oversample only once
            // ForceOversampling is on.
            this.SetBrowsable(IsArray, "ForceOversampling");
            this.SetBrowsable(IsArray && this.ForceOversampling, "Oversample");
            // Values that RefreshSymbolInfo takes from the file are always read-only here.
            this.SetReadOnly(true, "ArrayLength", "DataType", "SampleTime", "UseTaskSampleTime", "VariableSize");
            // The file selection fields can be edited only while the scope state allows a
            // disconnect, which matches the TryDisconnect check in their validation hooks.
            this.SetReadOnly(!this.ScopeState.IsDisconnectable(), "SymbolName", "Path", "Records", "ArrayIndex");
            // ArrayIndex and OriginalArrayLength appear only for an element of a recorded array.
            this.SetBrowsable(this.OriginalArrayLength > 0, "ArrayIndex", "OriginalArrayLength");
            // The external folder matters only for image data stored outside the file;
            // DataIncluded itself is shown for any image type.
            this.SetBrowsable(DataTypeConverter.IsImage(DataType) && !DataIncluded, "AdditionalDataFolder");
            this.SetBrowsable(DataTypeConverter.IsImage(DataType), "DataIncluded");
        }
        #endregion

        /// <summary>
        /// Reads the file at Path and copies the matching acquisition's settings into this object;
        /// nothing happens while SuppressRefreshSymbol or NotInFile is set, or when the file does
        /// not exist.
        /// </summary>
        public void RefreshSymbolInfo()
        {
            try
            {
                if (!SuppressRefreshSymbol && !NotInFile)
                {
                    try
                    {
                        if (File.Exists(this.Path))
                        {
                            // A temporary project with chart auto-connect and SVDX data auto-load
                            // turned off is used only to read the acquisition definitions, and it
                            // is disposed at the end of the using block.
                            using (ScopeProject proj = new ScopeProject())
                            {
                                proj.AutoConnectCharts = false;
                                proj.AutoLoadSVDXData = false;
                                proj.SetFromFile(this.Path);
                                bool SubSymbol;
                                // SubSymbol is true when the match came from stripping a trailing
                                // "[n]" from SymbolName, meaning this acquisition reads one
                                // element of that array.
                                Acquisition acq = this.FindAcquisition(proj, out SubSymbol);
                                if (acq != null)
                                {
                                    this.DataType = acq.DataType;
                                    // Assigned through the setters, so each copied value is
                                    // validated, notified and recorded for undo like a user edit.
                                    SvdxFileHandle = acq.FileHandle;
                                    // For SymbolName "Arr[2]" matched to a recorded "Arr" of
                                    // length 10: ArrayLength becomes 0 and OriginalArrayLength 10;
                                    // an oversampled source sets both to 0; any other source
                                    // copies its ArrayLength with OriginalArrayLength 0.
                                    if (SubSymbol)
                                    {
                                        ArrayLength = 0;
                                        OriginalArrayLength = acq.ArrayLength;
                                    }
                                    else if (acq.ForceOversampling)
                                    {
                                        ArrayLength = 0;
                                        OriginalArrayLength = 0;
                                    }
                                    else
                                    {
                                        ArrayLength = acq.ArrayLength;
                                        OriginalArrayLength = 0;
                                    }
                                    // Sample times are copied only while ContextMask is below 100.
                                    if (ContextMask < 100)
                                    {
                                        if (!ForceOversampling)
                                        {
                                            SampleTime = acq.SampleTime;
                                        }
                                        else
                                        {
                                            // With oversampling the source time is split across
                                            // the samples, for example 10000 with Oversample 10
                                            // gives 1000, while BaseSampleTime keeps 10000.
                                            SampleTime = (uint)(acq.SampleTime / Oversample);
                                            BaseSampleTime = acq.SampleTime;
                                        }
                                    }

                                    // Data counts as included only when the recording was saved
                                    // with SaveOption.IncludeDataInSVDX. Any other option means the data
                                    // lives outside the file.
                                    DataIncluded = acq.SaveOption == TwinCAT.Scope2.Communications.SaveOption.IncludeDataInSVDX;
                                    
                                    // For image data the external folder comes from the first
                                    // SavedExternalInformation of the recorded acquisition, if
                                    // there is one.
                                    if (TwinCAT.Scope2.Communications.DataTypeConverter.IsImage(acq.DataType))
                                    {
                                        SavedExternalInformation saSave = acq.SubMember.OfType<SavedExternalInformation>().FirstOrDefault();
                                        if (saSave != null)
                                        {
                                            AdditionalDataFolder = saSave.ExternalFilePath;
                                        }
                                    }

                                    Area = acq.Area;
                                    // The unit is taken as a copy from Copy(), so later edits here
                                    // do not act on the temporary project that is about to be
                                    // disposed.
                                    RawUnit = acq.RawUnit.Copy();
                                }
                            }
                        }

                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions from outside the file access block are logged as errors with this
                // acquisition as source, then passed to Errorhandler.
                LoggingManager.LogLine(new ScopeLog($"{Resource.SvdxAcquisition_RefreshSymbolInfo_Error_in_RefreshSymbol_Info} -> {e.Message}", Severity.Error, null, "Scope View", null, this, Namespace));
                this.Errorhandler(e);
            }
        }

        /// <summary>
        /// Searches the direct Acquisition sub members of the project's DataPool in two passes:
        /// first for a name equal to SymbolName, then for SymbolName without its trailing index.
        /// </summary>
        private Acquisition FindAcquisition(ScopeProject proj, out bool IsSubSymbol)
        {
            IsSubSymbol = false;
            foreach (Acquisition acq in proj.DataPool.SubMember.OfType<Acquisition>())
            {
                if (acq.Name == this.SymbolName)
                {
                    return acq;
                }
            }

            // For example "Motor.Pos[3]" becomes "Motor.Pos"; only an index at the very end is
            // removed, so "A[1].B" is searched unchanged.
            String Base = ReplaceIndexInSymbolName("");
            foreach (Acquisition acq in proj.DataPool.SubMember.OfType<Acquisition>())
            {
                if (acq.Name == Base)
                {
                    IsSubSymbol = true;
                    return acq;
                }
            }
            // Null when neither pass matches; RefreshSymbolInfo then changes no properties.
            return null;
        }

        /// <summary>
        /// Matches a decimal index in square brackets only at the end of SymbolName, such as "[12]"
        /// in "Arr[12]".
        /// </summary>
        private Match FindIndexInSymbolName()
        {
            return Regex.Match(SymbolName, @"\[\d+\]$", RegexOptions.None);
        }

        /// <summary>
        /// Replaces that trailing "[n]" with Replacement; an empty replacement yields the array's
        /// base name, and a name without a trailing index comes back unchanged.
        /// </summary>
        private string ReplaceIndexInSymbolName(string Replacement)
        {
            return Regex.Replace(SymbolName, @"\[\d+\]$", Replacement, RegexOptions.None);
        }
    }
}
