/*
 * Keeps a scope project's auto-save and auto-delete settings in step with the save folder on disk,
 * the undo history and the image delete settings. Each settable property follows one pattern:
 * compare with the current value, build a MeasurementCommand, run a validating hook that may veto,
 * then call the Before hook, assign, call the Changed hook and append the command to
 * UndoRedoManager.Instance. Undo and redo replay the same Before/assign/Changed steps, so
 * listeners and derived state react to them as they do to a direct set. Data deletion settings
 * live in _autoDelete and image deletion settings in _ImageAutoDelete. While ImagesDeleteMode is
 * SameSettingLikeData, changes to the data mode, age limit and capacity are carried over to the
 * image settings. OnUseAutoSaveChanged and the AutoSavePath hooks create the derived save
 * subfolder when auto save is on and the project has no data, and remove it again when it is
 * empty.
 */
namespace TwinCAT.Measurement.Scope.API.Model
{
    using System;
    using System.ComponentModel;
    using TwinCAT.Measurement.Scope.API.Properties;
    using TwinCAT.Measurement.Scope.API;
    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Measurement.Scope.API.Converter;
    using System.IO;
    using TwinCAT.Scope2.Communications;
    using MessageEventArgs = TwinCAT.Measurement.ProjectBase.MessageEventArgs;
    
    public partial class ScopeProject : ScopeProjectBase, IScopeMemberInternal
    {
		#region " AutoCompletion "

        /// <summary>
        /// Reacts to a change of UseAutoSave. It takes no argument and reads UseAutoSave,
        /// ContainsData and AutoSavePath as they are now, so the new value must already be stored
        /// when this is called. It first prepares or tidies the save subfolder on disk, then brings
        /// AutoSaveMode in line with UseAutoSave, and raises its notifications last so listeners
        /// see the corrected mode.
        /// </summary>
        protected internal virtual void OnUseAutoSaveChanged()
        {
            // The working folder is the one GetSubSaveFolder derives from AutoSavePath, not
            // AutoSavePath itself. Both branches below act on this derived folder.
            var path = base.GetSubSaveFolder(this.AutoSavePath);
            // Creation happens only when auto save is on, the project holds no data yet and a
            // folder could be derived. Every other case falls to the removal branch, including an
            // empty or null derived folder.
            if (!this.ContainsData && this.UseAutoSave && !String.IsNullOrEmpty(path))
            {
                if (!Directory.Exists(path))
                {
                    // A failure to create the folder is not thrown to the caller. It is turned
                    // into a warning through RaiseMessage with the folder in the text, and the
                    // rest of the method still runs.
                    try
                    {
                        //create directory for autosave if not exists
                        Directory.CreateDirectory(path);
                    }
                    catch
                    {
                        this.RaiseMessage(
                            string.Format(Properties.Resource.ScopeProject_OnUseAutoSaveChanged_Error_on_creating_Directory_for_AutoSave_at___0__, path),
                            MessageEventArgs.MessageType.Warning);
                    }
                }
            }
            else //delete directory for autosave if outdated
            {
                // With a null or empty path Directory.Exists returns false, so nothing is removed
                // in that case.
                if (Directory.Exists(path))
                {
                    // Only a folder with no files and no subfolders is removed, so earlier
                    // recordings or any other content keep the folder in place.
                    if (Directory.GetFiles(path).Length == 0 && Directory.GetDirectories(path).Length == 0)
                    {
                        // Errors while deleting are swallowed, so the setting change goes on and
                        // the empty folder simply remains.
                        try
                        {
                            Directory.Delete(path);
                        }
                        catch
                        {
                        }
                    }
                }
            }
            //Correction of auto save mode ^depending on value of UseAutoSave
            if (this.UseAutoSave == true && this.AutoSaveMode == AutoSaveModes.None)
            {
                // Example: switching UseAutoSave on while AutoSaveMode is None picks SVDX as the
                // mode. A mode other than None that was already chosen is kept.
                this.AutoSaveMode = AutoSaveModes.SVDX;
            }
            else if (this.UseAutoSave == false && this.AutoSaveMode != AutoSaveModes.None)
            {
                // Example: switching UseAutoSave off while AutoSaveMode is SVDX resets it to None,
                // so the two settings agree once this method has run.
                this.AutoSaveMode = AutoSaveModes.None;
            }
                    
            // Listeners of UseAutoSaveChanged run before the generic property-changed
            // notification.
            this.UseAutoSaveChanged?.Invoke(this, EventArgs.Empty);
            base.RaisePropertyChanged(nameof(this.UseAutoSave), true);
        }

        /// <summary>
        /// Directory to save the measurement
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategory("Auto Save", null)]
        [ResourceDisplayName("ScopeProject.AutoSavePath", null)]//AutoSave path
        [ResourceDescription("ScopeProject.AutoSavePath", null)]//Folder where the data will be saved by auto save
        [Browsable(true)]
        [TypeConverter(typeof(PathEditor))]
        [ReadOnly(false)]
        public string AutoSavePath
        {
            get { return this._autoSavePath; }
            set
            {
                if (this._autoSavePath != value)
                {
                    // The command label lists the new value first and the old one second. It is
                    // built before validation but appended to the undo history only when
                    // validation passes.
                    MeasurementCommand command = new MeasurementCommand($"{Title}.AutoSavePath <{value}->{this._autoSavePath}>", Namespace);

                    // OnAutoSavePathValidating may create the new subfolder on disk. If it returns
                    // false, the field, the notifications and the undo history all stay untouched.
                    if (this.OnAutoSavePathValidating(value))
                    {
                        command.PreValue = _autoSavePath;
                        command.SetValue = value;
                        // Undo restores the previous path through the same Before/assign/Changed
                        // steps as a direct set. The current subfolder is tidied first, and
                        // listeners are told about the restored value.
                        command.UndoAction = preVal =>
                        {
                            this.OnBeforeAutoSavePathChanged();
                            this._autoSavePath = (string)preVal;
                            this.OnAutoSavePathChanged();
                        };
                        // Redo repeats the direct set without validation, so
                        // OnAutoSavePathValidating and its handlers are not run again and no
                        // folder is created for the redone path.
                        command.RedoAction = setVal =>
                        {
                            this.OnBeforeAutoSavePathChanged();
                            this._autoSavePath = (string)setVal;
                            this.OnAutoSavePathChanged();
                        };

                        // On the first assignment the old value is null. In that case the Before
                        // hook is skipped, and with it the folder cleanup and the
                        // property-changing notification; the Undo and Redo actions call it
                        // unconditionally.
                        if (_autoSavePath != null)
                        {
                            // Must run before the field is overwritten, since
                            // OnBeforeAutoSavePathChanged reads AutoSavePath to find the old
                            // subfolder to remove.
                            this.OnBeforeAutoSavePathChanged();
                        }
                        this._autoSavePath = value;
                        this.OnAutoSavePathChanged();
                        // Appending last means the command enters the history only after the value
                        // and notifications are in place; an exception in the hooks keeps it out.
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when the new path may be taken. With auto save on and no data in the
        /// project, it first creates the subfolder derived from the new value. If that creation
        /// throws, it returns false at once and no AutoSavePathValidating handler is asked.
        /// Otherwise each handler can set Cancel, and the result is the negation of that flag.
        /// </summary>
        protected internal virtual bool OnAutoSavePathValidating(string value)
        {
            if (!this.ContainsData && this.UseAutoSave == true)
            {
                // The derived folder is computed from the proposed value, not from the current
                // AutoSavePath.
                var subpath = base.GetSubSaveFolder(value);
                if (!String.IsNullOrEmpty(subpath) && !Directory.Exists(subpath))
                {
                    try
                    {
                        //Creating subfolders
                        Directory.CreateDirectory(subpath);
                    }
                    catch
                    {
                        //Not validating path if creating folders not possible
                        return false;
                    }
                }
            }

            //Invoke ValidatingEvent
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            // Handlers share one ValidatingEventArgs, so a later handler sees, and may override,
            // the Cancel value set by an earlier one.
            this.AutoSavePathValidating?.Invoke(this, e);
            return !e.Cancel;
        }

        /// <summary>
        /// Raised during each AutoSavePath validation that gets past folder creation; handlers veto
        /// by setting Cancel.
        /// </summary>
        public event EventHandler<ValidatingEventArgs> AutoSavePathValidating;

        /// <summary>
        /// Runs before AutoSavePath is replaced, in direct sets as well as in undo and redo. With
        /// auto save on and no data, it deletes the subfolder of the current path if that folder is
        /// empty, then raises the property-changing notification.
        /// </summary>
        protected internal virtual void OnBeforeAutoSavePathChanged()
        {

            //remove unused folder afte rauto save path is changed
            if (!this.ContainsData && this.UseAutoSave == true)
            {
                var path = base.GetSubSaveFolder(this.AutoSavePath);
                if (!String.IsNullOrEmpty(path))
                {
                    if (Directory.Exists(path))
                    {
                        if (Directory.GetFiles(path).Length == 0 && Directory.GetDirectories(path).Length == 0)
                        {
                            // Unlike in OnUseAutoSaveChanged, this delete is not wrapped in
                            // try/catch. An exception here leaves the setter before the field
                            // changes and before the command is appended.
                            Directory.Delete(path);
                        }
                    }
                }
            }
            // The property-changing notification is raised after the folder step, whether or not
            // cleanup was attempted.
            base.RaisePropertyChanging(nameof(this.AutoSavePath));
        }

        public event EventHandler AutoSavePathChanged;

        /// <summary>
        /// Raises the specific AutoSavePathChanged event first and the generic property-changed
        /// notification second; no folder work happens after the change.
        /// </summary>
        protected internal virtual void OnAutoSavePathChanged()
        {
            this.AutoSavePathChanged?.Invoke(this, EventArgs.Empty);
            base.RaisePropertyChanged(nameof(this.AutoSavePath), true);
        }

        /// <summary>
        /// File name mask to save the measurement
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategory("Auto Save", null)]
        [ResourceDisplayName("ScopeProject.FilenameMask", null)] //Filename mask
        [ResourceDescription("ScopeProject.FilenameMask", null)] //Template how to save measurement with <yyyy>-<MM>-<dd>_<HH>-<mm>-<ss> at the end of filename as mask, leave it empty for none mask
        [Browsable(true)]
        [ReadOnly(false)]
        public string AutoSaveFileNameMask
        {
            get { return this._autoSaveFileNameMask; }
            set
            {
                // Mask changes follow the same steps as AutoSavePath but touch no folder, and
                // validation is left entirely to AutoSaveFileNameMaskValidating handlers.
                if (this._autoSaveFileNameMask != value)
                {
                    MeasurementCommand command = new MeasurementCommand($"{Title}.AutoSaveFileNameMask <{value}->{this._autoSaveFileNameMask}>", Namespace);

                    if (this.OnAutoSaveFileNameMaskValidating(value))
                    {
                        command.PreValue = _autoSaveFileNameMask;
                        command.SetValue = value;
                        command.UndoAction = preVal =>
                        {
                            this.OnBeforeAutoSaveFileNameMaskChanged();
                            this._autoSaveFileNameMask = (string)preVal;
                            this.OnAutoSaveFileNameMaskChanged();
                        };
                        command.RedoAction = setVal =>
                        {
                            this.OnBeforeAutoSaveFileNameMaskChanged();
                            this._autoSaveFileNameMask = (string)setVal;
                            this.OnAutoSaveFileNameMaskChanged();
                        };

                        // As with AutoSavePath, the property-changing notification is skipped when
                        // the old mask is null, while undo and redo always raise it.
                        if (_autoSaveFileNameMask != null)
                        {
                            this.OnBeforeAutoSaveFileNameMaskChanged();
                        }
                        this._autoSaveFileNameMask = value;
                        this.OnAutoSaveFileNameMaskChanged();
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the negation of Cancel after every AutoSaveFileNameMaskValidating handler has
        /// run; there is no built-in check of the mask text.
        /// </summary>
        protected internal virtual bool OnAutoSaveFileNameMaskValidating(string value)
        {
            //Invoke ValidatingEvent
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            this.AutoSaveFileNameMaskValidating?.Invoke(this, e);
            return !e.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> AutoSaveFileNameMaskValidating;

        protected internal virtual void OnBeforeAutoSaveFileNameMaskChanged()
        {
            base.RaisePropertyChanging(nameof(this.AutoSaveFileNameMask));
        }

        public event EventHandler AutoSaveFileNameMaskChanged;

        protected internal virtual void OnAutoSaveFileNameMaskChanged()
        {
            this.AutoSaveFileNameMaskChanged?.Invoke(this, EventArgs.Empty);
            base.RaisePropertyChanged(nameof(this.AutoSaveFileNameMask), true);
        }

		/// <summary>
		/// Auto Delete mode of this instance
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[ResourceCategory("Auto Save", null)]
		[ResourceDisplayName("ScopeProject.Autodeletemode", null)] //Auto delete mode
		[ResourceDescription("ScopeProject.Autodeletemode", null)] //Auto delete mode for project backup
		[Browsable(true)]
		[ReadOnly(false)]
        public AutoDeleteMode AutoDeleteMode
        {
			// The mode is not stored on the project itself but in the _autoDelete object, which
			// also holds the age limit and capacity below.
			get
			{
				return this._autoDelete.AutoDeleteMode;
			}
			set
			{
                if (this._autoDelete.AutoDeleteMode != value)
                {
                    MeasurementCommand command = new MeasurementCommand($"{Title}.AutoDeleteMode <{value}->{this._autoDelete.AutoDeleteMode}>", Namespace);

                    // Validation may consult AutoDeleteValidatingMessage. On a veto the mode stays
                    // unchanged and no command is recorded.
                    if (this.OnAutoDeleteModeValidating(value))
                    {
                        command.PreValue = _autoDelete.AutoDeleteMode;
                        command.SetValue = value;
                        // Undo and redo skip OnAutoDeleteModeValidating, so
                        // AutoDeleteValidatingMessage is not consulted when a mode change is
                        // undone or redone.
                        command.UndoAction = preVal =>
                        {
                            this.OnBeforeAutoDeleteModeChanged();
                            this._autoDelete.AutoDeleteMode = (AutoDeleteMode)preVal;
                            this.OnAutoDeleteModeChanged();
                        };
                        command.RedoAction = setVal =>
                        {
                            this.OnBeforeAutoDeleteModeChanged();
                            this._autoDelete.AutoDeleteMode = (AutoDeleteMode)setVal;
                            this.OnAutoDeleteModeChanged();
                        };

                        // Unlike the string properties, the Before hook always runs here because
                        // an enum value has no null starting state.
                        this.OnBeforeAutoDeleteModeChanged();
                        this._autoDelete.AutoDeleteMode = (AutoDeleteMode)value;
                        this.OnAutoDeleteModeChanged();
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        /// <summary>
        /// Asks _autoDelete, through AutoDeleteModeChangeChanges, whether switching to the proposed
        /// mode would change anything. Only when it would is AutoDeleteValidatingMessage called,
        /// and a true result from it cancels. AutoDeleteModeValidating handlers run afterwards on
        /// the same arguments and can still set or clear Cancel.
        /// </summary>
        protected internal virtual bool OnAutoDeleteModeValidating(AutoDeleteMode value)
        {
            //Invoke ValidatingEvent
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            if (this._autoDelete.AutoDeleteModeChangeChanges((AutoDeleteMode)e.Value))
            {
                if (this.AutoDeleteValidatingMessage())
                {
                    e.Cancel = true;
                }
            }
            this.AutoDeleteModeValidating?.Invoke(this, e);
            return !e.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> AutoDeleteModeValidating;

        protected internal virtual void OnBeforeAutoDeleteModeChanged()
        {
            base.RaisePropertyChanging(nameof(this.AutoDeleteMode));
        }

        public event EventHandler AutoDeleteModeChanged;

        /// <summary>
        /// Besides the notifications, keeps the image settings consistent when ImagesDeleteMode is
        /// SameSettingLikeData. It calls OnPropertyAttributesChanged last, after the image mode is
        /// settled.
        /// </summary>
        protected internal virtual void OnAutoDeleteModeChanged()
        {
            this.AutoDeleteModeChanged?.Invoke(this, EventArgs.Empty);
            base.RaisePropertyChanged(nameof(this.AutoDeleteMode), true);

            //change Images too
            if(this.ImagesDeleteMode == ImagesAutoDeleteMode.SameSettingLikeData)
            {
                // The && short-circuits, so AutoDeleteValidatingMessage is only called when
                // adopting the new data mode would change the image settings. When it returns
                // true, images stop following the data: ImagesDeleteMode is set through its setter
                // to the value matching the images' current mode. The image settings therefore
                // keep their old mode, and the switch may record its own undo command.
                if (this._ImageAutoDelete.AutoDeleteModeChangeChanges(this.AutoDeleteMode) && this.AutoDeleteValidatingMessage())
                {
                    this.ImagesDeleteMode = (ImagesAutoDeleteMode)this._ImageAutoDelete.AutoDeleteMode;
                }
                else
                {
                    // Otherwise the data mode is copied straight into _ImageAutoDelete, with no
                    // validation, notification or undo command of its own. The data mode's command
                    // covers it, because undo and redo run this hook again.
                    this._ImageAutoDelete.AutoDeleteMode = this.AutoDeleteMode;
                }
            }
            
            this.OnPropertyAttributesChanged();
        }

		/// <summary>
		/// Auto Delete older than time value
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[ResourceCategory("Auto Save", null)]
        [ResourceDisplayName("ScopeProject.Deleteolderthan", null)]//Auto delete older than
        [ResourceDescription("ScopeProject.Deleteolderthan", null)]//Delete backup after given time in milliseconds
        [Browsable(true)]
        [ReadOnly(false)]
        [TypeConverter(typeof(TimeSpanConverter6))]
        public long AutoDeleteOlderThan
        {
			get
			{
				return this._autoDelete.OlderThan;
			}
			set
			{
                if (this._autoDelete.OlderThan != value)
                {
                    MeasurementCommand command = new MeasurementCommand($"{Title}.AutoDeleteOlderThan <{value}->{this._autoDelete.OlderThan}>", Namespace);

                    if (this.OnAutoDeleteOlderThanValidating(value))
                    {
                        command.PreValue = this._autoDelete.OlderThan;
                        command.SetValue = value;
                        command.UndoAction = preVal =>
                        {
                            this.OnBeforeAutoDeleteOlderThanChanged();
                            this._autoDelete.OlderThan = (long)preVal;
                            this.OnAutoDeleteOlderThanChanged();
                        };
                        command.RedoAction = setVal =>
                        {
                            this.OnBeforeAutoDeleteOlderThanChanged();
                            this._autoDelete.OlderThan = (long)setVal;
                            this.OnAutoDeleteOlderThanChanged();
                        };

                        this.OnBeforeAutoDeleteOlderThanChanged();
                        this._autoDelete.OlderThan = (long)value;
                        this.OnAutoDeleteOlderThanChanged();
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        /// <summary>
        /// The change check is also given the current data mode, so whether a new age limit counts
        /// as a change can depend on that mode. Only a reported change consults
        /// AutoDeleteValidatingMessage.
        /// </summary>
        protected internal virtual bool OnAutoDeleteOlderThanValidating(long value)
        {
            //Invoke ValidatingEvent
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            if (this._autoDelete.OlderThanChangeChanges((long)e.Value, this.AutoDeleteMode))
            {
                if (this.AutoDeleteValidatingMessage())
                {
                    e.Cancel = true;
                }
            }
            this.AutoDeleteOlderThanValidating?.Invoke(this, e);
            return !e.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> AutoDeleteOlderThanValidating;

        protected internal virtual void OnBeforeAutoDeleteOlderThanChanged()
        {
            base.RaisePropertyChanging(nameof(this.AutoDeleteOlderThan));
        }

        public event EventHandler AutoDeleteOlderThanChanged;

        protected internal virtual void OnAutoDeleteOlderThanChanged()
        {
            this.AutoDeleteOlderThanChanged?.Invoke(this, EventArgs.Empty);
            base.RaisePropertyChanged(nameof(this.AutoDeleteOlderThan), true);

            //change Images too
            if (this.ImagesDeleteMode == ImagesAutoDeleteMode.SameSettingLikeData)
            {
                // The value is copied through the public ImageAutoDeleteOlderThan setter, so it
                // passes image validation, which checks against the images' own mode, and may add
                // a separate undo command. A veto there leaves the image limit unchanged while the
                // data limit has already changed.
                this.ImageAutoDeleteOlderThan = this.AutoDeleteOlderThan;
            }
        }

		/// <summary>
		/// Auto Delete more than capacity value
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[ResourceCategory("Auto Save", null)]
        [ResourceDisplayName("ScopeProject.Deletemorethan", null)] //More than
        [ResourceDescription("ScopeProject.Deletemorethan", null)] //Delete backup if there are more than a given number
        [Browsable(true)]
        [ReadOnly(false)]
        public int AutoDeleteCapacity
        {
			get
			{
				return this._autoDelete.Capacity;
			}
			set
			{
                if (this._autoDelete.Capacity != value)
                {
                    // Example label: raising the capacity from 10 to 20 gives "AutoDeleteCapacity
                    // <20->10>" after the project title.
                    MeasurementCommand command = new MeasurementCommand($"{Title}.AutoDeleteCapacity <{value}->{this._autoDelete.Capacity}>", Namespace);

                    if (this.OnAutoDeleteCapacityValidating(value))
                    {
                        command.PreValue = this._autoDelete.Capacity;
                        command.SetValue = value;
                        command.UndoAction = preVal =>
                        {
                            this.OnBeforeAutoDeleteCapacityChanged();
                            this._autoDelete.Capacity = (int)preVal;
                            this.OnAutoDeleteCapacityChanged();
                        };
                        command.RedoAction = setVal =>
                        {
                            this.OnBeforeAutoDeleteCapacityChanged();
                            this._autoDelete.Capacity = (int)setVal;
                            this.OnAutoDeleteCapacityChanged();
                        };

                        this.OnBeforeAutoDeleteCapacityChanged();
                        this._autoDelete.Capacity = value;
                        this.OnAutoDeleteCapacityChanged();
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        protected internal virtual bool OnAutoDeleteCapacityValidating(int value)
        {
            //Invoke ValidatingEvent
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            // Checked like the age limit. The current data mode is passed in, and
            // AutoDeleteValidatingMessage is asked only if CapacityChangeChanges reports a change.
            if (this._autoDelete.CapacityChangeChanges((int)e.Value, this.AutoDeleteMode))
            {
                if (this.AutoDeleteValidatingMessage())
                {
                    e.Cancel = true;
                }
            }
            this.AutoDeleteCapacityValidating?.Invoke(this, e);
            return !e.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> AutoDeleteCapacityValidating;

        protected internal virtual void OnBeforeAutoDeleteCapacityChanged()
        {
            base.RaisePropertyChanging(nameof(this.AutoDeleteCapacity));
        }

        public event EventHandler AutoDeleteCapacityChanged;

        protected internal virtual void OnAutoDeleteCapacityChanged()
        {
            this.AutoDeleteCapacityChanged?.Invoke(this, EventArgs.Empty);
            base.RaisePropertyChanged(nameof(this.AutoDeleteCapacity), true);

            //change Images too
            if (this.ImagesDeleteMode == ImagesAutoDeleteMode.SameSettingLikeData)
            {
                // Copied through the ImageAutoDeleteCapacity setter, with the same consequences as
                // the age limit above: image validation, a possible veto and a possible extra undo
                // command.
                this.ImageAutoDeleteCapacity = this.AutoDeleteCapacity;
            }
        }

        /// <summary>
        /// If true the any generated picture will not be deleted before/latest than with normal filename, instead of this a increasing _X_ will be added to the filename.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Visible(true)]
        [ResourceDescription("AutoSaveMember.KeepPeviousExports", null)]
        [ResourceCategory("Auto Save", null)]
        [ResourceDisplayName("AutoSaveMember.KeepPeviousExports", null)]
        public bool KeepPreviousExports
        {
            get { return this._KeepPreviousExports; }
            set
            {
                if (this._KeepPreviousExports != value)
                {
                    // Here validation runs before the command is built, so a vetoed change creates
                    // no MeasurementCommand at all.
                    if (this.OnKeepPreviousExportsValidating(value))
                    {
                        MeasurementCommand command = new MeasurementCommand($"{Title}.KeepPreviousExports <{value}->{this._KeepPreviousExports}>", Namespace);
                        command.PreValue = this._KeepPreviousExports;
                        command.SetValue = value;
                        command.UndoAction = preVal =>
                        {
                            this.OnBeforeKeepPreviousExportsChanged();
                            this._KeepPreviousExports = (bool)preVal;
                            this.OnKeepPreviousExportsChanged();
                        };
                        command.RedoAction = setVal =>
                        {
                            this.OnBeforeKeepPreviousExportsChanged();
                            this._KeepPreviousExports = (bool)setVal;
                            this.OnKeepPreviousExportsChanged();
                        };
                        this.OnBeforeKeepPreviousExportsChanged();
                        this._KeepPreviousExports = value;
                        this.OnKeepPreviousExportsChanged();
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        protected internal virtual bool OnKeepPreviousExportsValidating(bool value)
        {
            // Delegates to RaiseValidationEvent in the base class with
            // KeepPreviousExportsValidating; there is no built-in check for this flag.
            return base.RaiseValidationEvent(this.KeepPreviousExportsValidating, value);
        }

        public event EventHandler<ValidatingEventArgs> KeepPreviousExportsValidating;

        protected internal virtual void OnBeforeKeepPreviousExportsChanged()
        {
            base.RaisePropertyChanging(nameof(this.KeepPreviousExports));
        }

        public event EventHandler KeepPreviousExportsChanged;

        protected internal virtual void OnKeepPreviousExportsChanged()
        {
            // Uses the base overload that also takes the specific KeepPreviousExportsChanged
            // event, instead of invoking that event here as the other Changed hooks do.
            base.RaisePropertyChanged(nameof(this.KeepPreviousExports), this.KeepPreviousExportsChanged, true);
        }

        #endregion

        #region " ImagesDeleteMode "

        /// <summary>
        /// Delete mode for images
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [Visible(true)]
        [ResourceDisplayName("ScopeProject.ImageDeleteMode", null)]
        [ResourceDescription("ScopeProject.ImageDeleteMode", null)]
        [ResourceCategory("Auto Save", null)]
        [TypeConverter(typeof(ImageDeleteModeConverter))]
        public ImagesAutoDeleteMode ImagesDeleteMode
        {
            // Holds the user's choice, which may be SameSettingLikeData. The mode actually applied
            // to images is kept in _ImageAutoDelete and exposed by RealImagesDeleteMode.
            get { return this._ImagesDeleteMode; }
            set
            {
                if (this._ImagesDeleteMode != value)
                {
                    MeasurementCommand command = new MeasurementCommand($"{Title}.ImagesDeleteMode <{value}->{this._ImagesDeleteMode}>", Namespace);
                    if (this.OnImagesDeleteModeValidating(value))
                    {
                        command.PreValue = this._ImagesDeleteMode;
                        command.SetValue = value;
                        command.UndoAction = preVal =>
                        {
                            this.OnBeforeImagesDeleteModeChanged();
                            this._ImagesDeleteMode = (ImagesAutoDeleteMode)preVal;
                            this.OnImagesDeleteModeChanged();
                        };
                        command.RedoAction = setVal =>
                        {
                            this.OnBeforeImagesDeleteModeChanged();
                            this._ImagesDeleteMode = (ImagesAutoDeleteMode)setVal;
                            this.OnImagesDeleteModeChanged();
                        };
                        // As with the data settings, this goes through OnImagesDeleteModeChanged,
                        // which rewrites the applied image mode and may push the data capacity and
                        // age limit into the image settings.
                        this.OnBeforeImagesDeleteModeChanged();
                        this._ImagesDeleteMode = value;
                        this.OnImagesDeleteModeChanged();
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        /// <summary>
        /// Picks which image mode to check. For SameSettingLikeData it asks whether adopting the
        /// current data mode would change the image settings; for any other value it checks that
        /// value cast to AutoDeleteMode. A reported change consults AutoDeleteValidatingMessage,
        /// whose true result cancels, and ImagesDeleteModeValidating handlers run last on the same
        /// arguments.
        /// </summary>
        protected internal virtual bool OnImagesDeleteModeValidating(ImagesAutoDeleteMode value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            object o = e.Value;
            if (o is ImagesAutoDeleteMode)
            {
                ImagesAutoDeleteMode imdeletemode = (ImagesAutoDeleteMode)o;
                if (imdeletemode == ImagesAutoDeleteMode.SameSettingLikeData)
                {
                    //Like normal data, do a different change validation
                    if (this._ImageAutoDelete.AutoDeleteModeChangeChanges(this._autoDelete.AutoDeleteMode))
                    {
                        if (this.AutoDeleteValidatingMessage())
                        {
                            e.Cancel = true;
                        }
                    }
                }
                else
                {
                    if (this._ImageAutoDelete.AutoDeleteModeChangeChanges((AutoDeleteMode)e.Value))
                    {
                        if (this.AutoDeleteValidatingMessage())
                        {
                            e.Cancel = true;
                        }
                    }
                }
            }
            this.ImagesDeleteModeValidating?.Invoke(this, e);
            return !e.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> ImagesDeleteModeValidating;

	    protected internal virtual void OnBeforeImagesDeleteModeChanged()
        {
            base.RaisePropertyChanging(nameof(this.ImagesDeleteMode));
        }

	    public event EventHandler ImagesDeleteModeChanged;

	    /// <summary>
	    /// After the notifications, brings _ImageAutoDelete in line with the new choice. Here
	    /// OnPropertyAttributesChanged is called before that sync, whereas OnAutoDeleteModeChanged
	    /// calls it after.
	    /// </summary>
	    protected internal virtual void OnImagesDeleteModeChanged()
        {
            ImagesDeleteModeChanged?.Invoke(this, EventArgs.Empty);
            base.RaisePropertyChanged(nameof(ImagesDeleteMode), true);
            OnPropertyAttributesChanged();

            // With SameSettingLikeData the image mode is copied directly, while capacity and age
            // limit go through their setters and validation. Example: with data capacity 20 and
            // image capacity 5, the images end at 20 unless the capacity change is vetoed.
            if (this.ImagesDeleteMode == ImagesAutoDeleteMode.SameSettingLikeData)
            {
                this._ImageAutoDelete.AutoDeleteMode = this.AutoDeleteMode;
                this.ImageAutoDeleteCapacity = this.AutoDeleteCapacity;
                this.ImageAutoDeleteOlderThan = this.AutoDeleteOlderThan;
            }
            else
            {
                // Any other choice is applied by casting, so each such ImagesAutoDeleteMode value
                // maps onto the AutoDeleteMode with the same numeric value. The image capacity and
                // age limit keep their own values.
                this._ImageAutoDelete.AutoDeleteMode = (AutoDeleteMode)this.ImagesDeleteMode;
            }
        }
        #endregion

        #region " AutoDeleteModeInternal "
        /// <summary>
        /// Read-only view of the mode actually applied to images. It differs from ImagesDeleteMode
        /// when that is SameSettingLikeData, in which case it shows the copied data mode.
        /// </summary>
        internal AutoDeleteMode RealImagesDeleteMode
        {
            get
            {
                return this._ImageAutoDelete.AutoDeleteMode;
            }
        }
        #endregion

        #region " ImageAutoDeleteOlderThan "
        /// <summary>
        /// Delete images after the given time is elapsed
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [Visible(true)]
        [ResourceDisplayName("ScopeProject.ImageDeleteOlderThan", null)]
        [ResourceDescription("ScopeProject.ImageDeleteOlderThan", null)]
        [ResourceCategory("Auto Save", null)]
        [TypeConverter(typeof(TimeSpanConverter6))]
        public long ImageAutoDeleteOlderThan
        {
            get
            {
                return this._ImageAutoDelete.OlderThan;
            }
            set
            {
                if (this._ImageAutoDelete.OlderThan != value)
                {
                    MeasurementCommand command = new MeasurementCommand($"{Title}.ImageAutoDeleteOlderThan <{value}->{this._ImageAutoDelete.OlderThan}>", Namespace);
                    if (this.OnImageAutoDeleteOlderThanValidating(value))
                    {
                        command.PreValue = this._ImageAutoDelete.OlderThan;
                        command.SetValue = value;
                        command.UndoAction = preVal =>
                        {
                            this.OnBeforeImageAutoDeleteOlderThanChanged();
                            this._ImageAutoDelete.OlderThan = (long)preVal;
                            this.OnImageAutoDeleteOlderThanChanged();
                        };
                        command.RedoAction = setVal =>
                        {
                            this.OnBeforeImageAutoDeleteOlderThanChanged();
                            this._ImageAutoDelete.OlderThan = (long)setVal;
                            this.OnImageAutoDeleteOlderThanChanged();
                        };
                        this.OnBeforeImageAutoDeleteOlderThanChanged();
                        this._ImageAutoDelete.OlderThan = value;
                        this.OnImageAutoDeleteOlderThanChanged();
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        protected internal virtual bool OnImageAutoDeleteOlderThanValidating(long value)
        {
            //Invoke ValidatingEvent
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            // Image checks pass the images' own applied mode, not the data mode, so the outcome
            // follows RealImagesDeleteMode.
            if (this._ImageAutoDelete.OlderThanChangeChanges((long)e.Value, this._ImageAutoDelete.AutoDeleteMode))
            {
                if (this.AutoDeleteValidatingMessage())
                {
                    e.Cancel = true;
                }
            }
            this.ImageAutoDeleteOlderThanValidating?.Invoke(this, e);
            return !e.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> ImageAutoDeleteOlderThanValidating;

        protected internal virtual void OnBeforeImageAutoDeleteOlderThanChanged()
        {
            base.RaisePropertyChanging(nameof(this.ImageAutoDeleteOlderThan));
        }

        public event EventHandler ImageAutoDeleteOlderThanChanged;

        /// <summary>
        /// Unlike the data age limit hook, this one copies nothing onward; image settings never
        /// flow back into the data settings.
        /// </summary>
        protected internal virtual void OnImageAutoDeleteOlderThanChanged()
        {
            this.ImageAutoDeleteOlderThanChanged?.Invoke(this, EventArgs.Empty);
            base.RaisePropertyChanged(nameof(this.ImageAutoDeleteOlderThan), true);
        }
        #endregion

        #region " ImageAutoDeleteCapacity "

        /// <summary>
        /// Deltet images immedately after the given capacity is reached
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [Visible(true)]
        [ResourceDisplayName("ScopeProject.ImageDeletecapacity", null)]
        [ResourceDescription("ScopeProject.ImageDeletecapacity", null)]
        [ResourceCategory("Auto Save", null)]
        public int ImageAutoDeleteCapacity
        {
            get
            {
                return this._ImageAutoDelete.Capacity;
            }
            set
            {
                if (this._ImageAutoDelete.Capacity != value)
                {
                    MeasurementCommand command = new MeasurementCommand($"{Title}.ImageAutoDeleteCapacity <{value}->{this._ImageAutoDelete.Capacity}>", Namespace);
                    if (this.OnImageAutoDeleteCapacityValidating(value))
                    {
                        command.PreValue = this._ImageAutoDelete.Capacity;
                        command.SetValue = value;
                        command.UndoAction = preVal =>
                        {
                            this.OnBeforeImageAutoDeleteCapacityChanged();
                            this._ImageAutoDelete.Capacity = (int)preVal;
                            this.OnImageAutoDeleteCapacityChanged();
                        };
                        command.RedoAction = setVal =>
                        {
                            this.OnBeforeImageAutoDeleteCapacityChanged();
                            this._ImageAutoDelete.Capacity = (int)setVal;
                            this.OnImageAutoDeleteCapacityChanged();
                        };
                        this.OnBeforeImageAutoDeleteCapacityChanged();
                        this._ImageAutoDelete.Capacity = value;
                        this.OnImageAutoDeleteCapacityChanged();
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        /// <summary>
        /// Validated like the image age limit: CapacityChangeChanges gets the images' own mode,
        /// AutoDeleteValidatingMessage is asked only on a reported change, and
        /// ImageAutoDeleteCapacityValidating handlers run last.
        /// </summary>
        protected internal virtual bool OnImageAutoDeleteCapacityValidating(int value)
        {
            //Invoke ValidatingEvent
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            if (this._ImageAutoDelete.CapacityChangeChanges((int)e.Value, this._ImageAutoDelete.AutoDeleteMode))
            {
                if (this.AutoDeleteValidatingMessage())
                {
                    e.Cancel = true;
                }
            }
            this.ImageAutoDeleteCapacityValidating?.Invoke(this, e);
            return !e.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> ImageAutoDeleteCapacityValidating;

        /// <summary>
        /// Raises property-changing for the image capacity before its value in _ImageAutoDelete is
        /// replaced, in direct sets as well as in undo and redo.
        /// </summary>
        protected internal virtual void OnBeforeImageAutoDeleteCapacityChanged()
        {
            base.RaisePropertyChanging(nameof(this.ImageAutoDeleteCapacity));
        }

        public event EventHandler ImageAutoDeleteCapacityChanged;

        #endregion
    }
}
