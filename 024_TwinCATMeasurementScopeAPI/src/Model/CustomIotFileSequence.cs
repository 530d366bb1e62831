using System;
using System.ComponentModel;
using System.IO;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.Converter;
using TwinCAT.Measurement.Scope.API.Properties;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.ScopeClient;

namespace TwinCAT.Measurement.Scope.API.Model
{
    /// <summary>
    /// The internal representation of a Scope IoT File Sequence
    /// </summary>
    [Serializable]
    public class CustomIotFileSequence : IotFileSequence
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="CustomIotFileSequence"/> class.
        /// </summary>
        public CustomIotFileSequence()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomIotFileSequence"/> class.
        /// </summary>
        /// <param name="seqence">The seqence.</param>
        public CustomIotFileSequence(CustomIotFileSequence seqence)
            : base(seqence)
        {

        }
        #endregion Constructor

        /// <summary>
        /// Gets the name of the exported tay file, preferring the configured name
        /// </summary>
        /// <param name="time">The time stamp used for the default name.</param>
        /// <returns>The tay file name.</returns>
        protected override string GetExportTayFileName(long time)
        {
            // Both null and an empty name fall back to the base file name built from the time
            // stamp.
            if (!string.IsNullOrEmpty(ExportTayFileName))
            {
                return ExportTayFileName;
            }
            else
            {
                return base.GetExportTayFileName(time);
            }
        }     

        /// <summary>
        /// Export aly file function for IoT File Sequence. Re-define the source/destination path for tas file
        /// </summary>
        /// <param name="path">The export path.</param>
        /// <param name="sampleTime">The sample time.</param>
        /// <returns><c>true</c> if the export succeeded.</returns>
        public override bool ExportToAlyFile(string path, uint sampleTime = 10000)
        {
            // The base export is expected to write Analytics.tas into RefFilePath. Everything
            // below only renames or removes that file.
            if (base.ExportToAlyFile(path, sampleTime))// create Analytics.tas at RefPath
            {
                // Without a tas file name, the exported Analytics.tas is kept as it is.
                if (string.IsNullOrEmpty(ExportTasFileName))
                {
                    return true;
                }
                // Path.Combine throws if RefFilePath is null.
                var srcFileName = Path.Combine(RefFilePath, ExportTasFileName);
                var srcA2 = Path.Combine(RefFilePath, "Analytics.tas");

                // If the custom-named tas file is not there yet, the freshly written Analytics.tas
                // takes its name. If Analytics.tas is also missing, no file is created.
                if (!File.Exists(srcFileName))
                {
                    if (File.Exists(srcA2))
                    {
                        // File.Move fails if the target already exists. The check above guarantees
                        // that it does not.
                        File.Move(srcA2, srcFileName);
                    }
                }
                else
                {
                    // If the custom tas file already exists, it is kept and the new Analytics.tas
                    // is discarded (unless the custom file is Analytics.tas itself).
                    if (File.Exists(srcA2) && srcA2 != srcFileName)
                    {
                        File.Delete(srcA2);//don't need to export new tas file since it has been exist already from custom import
                    }
                }
                // Success reflects only the base export. A missing Analytics.tas still returns
                // true.
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Get SymbolName
        /// </summary>
        /// <returns>The symbol name.</returns>
        protected override string GetExportSymbolName()
        {
            // The export uses this sequence's own SymbolName instead of the base choice.
            return SymbolName;
        }

        /// <summary>
        /// name of exported tasfile
        /// </summary>
        /// <value>The export tas file.</value>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [DisplayName("ExportTasFileName")]
        [Description("")]
        [Category("Misc")]
        public string ExportTasFileName
        {
            get { return _ExportTasFileName; }
            set
            {
                if (_ExportTasFileName != value)
                {
                    // Validation runs before the command is built. A rejected name leaves the
                    // field and the undo history untouched.
                    if (this.OnExportTasFileNameValidating(value))
                    {
                        var command = new MeasurementCommand(string.Format("{0}.ExportTasFileName <{1}->{2}>", Title, value, _ExportTasFileName), Namespace);

                        command.PreValue = this._ExportTasFileName;
                        command.SetValue = value;

                        command.UndoAction = delegate (object preVal)
                        {
                            OnBeforeExportTasFileNameChanged();
                            _ExportTasFileName = (string)preVal;
                            OnExportTasFileNameChanged();
                        };
                        command.RedoAction = delegate (object setVal)
                        {
                            OnBeforeExportTasFileNameChanged();
                            _ExportTasFileName = (string)setVal;
                            OnExportTasFileNameChanged();
                        };
                        // The changing notification is skipped when the old name was null, as on
                        // first assignment.
                        if (_ExportTasFileName != null)
                        {
                            OnBeforeExportTasFileNameChanged();
                        }

                        _ExportTasFileName = value;

                        OnExportTasFileNameChanged();

                        // The change is applied first and then recorded, so undo restores the name
                        // held before this assignment.
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }
        private string _ExportTasFileName;

        /// <summary>
        /// Occurs when a ExportTasFileName needs validation.
        /// </summary>
        /// <value>The export tas file name validating.</value>
        public event EventHandler<ValidatingEventArgs> ExportTasFileNameValidating;
        /// <summary>
        /// Raises the validating event for the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns><c>true</c> if the value was not rejected.</returns>
        protected internal virtual bool OnExportTasFileNameValidating(string value)
        {
            return this.RaiseValidationEvent(ExportTasFileNameValidating, value);
        }

        /// <summary>
        /// Raises the changing notification for ExportTasFileName.
        /// </summary>
        protected internal virtual void OnBeforeExportTasFileNameChanged()
        {
            this.RaisePropertyChanging("ExportTasFileName");
        }
        /// <summary>
        /// Occurs when [export tas file name changed].
        /// </summary>
        /// <value>The export tas file name changed.</value>
        public event EventHandler ExportTasFileNameChanged;
        /// <summary>
        /// Raises the change notifications for ExportTasFileName.
        /// </summary>
        protected internal virtual void OnExportTasFileNameChanged()
        {
            this.RaisePropertyChanged("ExportTasFileName", ExportTasFileNameChanged, true);
        }

        /// <summary>
        /// name of exported tayfile (extended export function)
        /// </summary>
        /// <value>The export tay file name.</value>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [DisplayName("ExportTayFileName")]
        [Description("")]
        [Category("Misc")]
        public string ExportTayFileName
        {
            get { return _ExportTayFileName; }
            set
            {
                if (_ExportTayFileName != value)
                {
                    if (this.OnExportTayFileNameValidating(value))
                    {
                        var command = new MeasurementCommand(string.Format("{0}.ExportTayFileName <{1}->{2}>", Title, value, _ExportTayFileName), Namespace);

                        command.PreValue = this._ExportTayFileName;
                        command.SetValue = value;

                        command.UndoAction = delegate (object preVal)
                        {
                            OnBeforeExportTayFileNameChanged();
                            _ExportTayFileName = (string)preVal;
                            OnExportTayFileNameChanged();
                        };
                        command.RedoAction = delegate (object setVal)
                        {
                            OnBeforeExportTayFileNameChanged();
                            _ExportTayFileName = (string)setVal;
                            OnExportTayFileNameChanged();
                        };
                        // Same pattern as ExportTasFileName. No changing notification is raised
                        // when the previous name was null.
                        if (_ExportTayFileName != null)
                        {
                            OnBeforeExportTayFileNameChanged();
                        }

                        _ExportTayFileName = value;

                        OnExportTayFileNameChanged();

                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }
        private string _ExportTayFileName;

        /// <summary>
        /// Occurs when a ExportTayFileName needs validation.
        /// </summary>
        /// <value>The export tay file name validating.</value>
        public event EventHandler<ValidatingEventArgs> ExportTayFileNameValidating;
        /// <summary>
        /// Raises the validating event for the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns><c>true</c> if the value was not rejected.</returns>
        protected internal virtual bool OnExportTayFileNameValidating(string value)
        {
            return this.RaiseValidationEvent(ExportTayFileNameValidating, value);
        }

        /// <summary>
        /// Raises the changing notification for ExportTayFileName.
        /// </summary>
        protected internal virtual void OnBeforeExportTayFileNameChanged()
        {
            this.RaisePropertyChanging("ExportTayFileName");
        }
        /// <summary>
        /// Occurs when [export tay file name changed].
        /// </summary>
        /// <value>The export tay file name changed.</value>
        public event EventHandler ExportTayFileNameChanged;
        /// <summary>
        /// Raises the change notifications for ExportTayFileName.
        /// </summary>
        protected internal virtual void OnExportTayFileNameChanged()
        {
            this.RaisePropertyChanged("ExportTayFileName", ExportTayFileNameChanged, true);
        }
        /// <summary>
        /// Sets a copy of all relevant member properties of the original member
        /// </summary>
        /// <param name="org">Reference to the original member</param>
        protected override void _SetCopy(MeasurementMemberBase org)
        {
            base._SetCopy(org);

            CustomIotFileSequence iot = org as CustomIotFileSequence;
            if (iot != null)
            {
                // These go through the setters, so copying can be vetoed by validation handlers
                // and adds undo commands.
                ExportTasFileName = iot.ExportTasFileName;
                ExportTayFileName = iot.ExportTayFileName;
            }
        }
        
    }
}
