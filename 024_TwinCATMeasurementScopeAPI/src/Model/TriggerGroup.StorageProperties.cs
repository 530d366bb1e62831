/*
 * Holds the storage-related settings of a trigger group: the restart flag, the total and visible
 * release capacities, the capture folder, keeping previous exports, the three auto-delete settings
 * and the thumbnail image size. Each setter follows one pattern. It ignores equal values, asks a
 * validating hook that can veto the change, applies the value between a changing and a changed
 * notification, and appends a MeasurementCommand to UndoRedoManager. That command's undo and redo
 * delegates replay the same changing, assign, changed sequence. The changed hooks push values on
 * to the group's TriggerReleaseInfo items and touch the file system for folders and thumbnails.
 * The auto-delete values live in the shared _autoDelete object rather than in fields of this
 * class.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using TwinCAT.Ads;
using TwinCAT.Measurement.Scope.API.Images;
using TwinCAT.Measurement.Scope.API.Properties;
using TwinCAT.Scope2.Communications;
using TwinCAT.Utilities;
using TwinCAT.Measurement.ProjectBase;
using System.ComponentModel;
using System.Resources;
using TwinCAT.Measurement.Scope.API.Converter;
using MessageEventArgs = TwinCAT.Measurement.ProjectBase.MessageEventArgs;

namespace TwinCAT.Measurement.Scope.API.Model
{
    public partial class TriggerGroup : ScopeMemberContainerBase
    {
        #region filename in FileSystem

        #region RestartRecord

        /// <summary>
        /// restart record after upload again
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [ResourceDisplayName("TriggerGroup.RestartRecord", null)]
        [ResourceDescription("TriggerGroup.RestartRecord", null)]
        [ResourceCategory("Misc", null)]
        [Visible(true)]
        public bool RestartRecord
        {
            get { return _restartRecord; }
            set
            {
                // Assigning the current value is a no-op: no validation runs, no events fire and
                // no undo entry is recorded.
                if (_restartRecord != value)
                {
                    // The command label shows the requested value first and the current value
                    // second, for example "Group1.RestartRecord <True->False>".
                    MeasurementCommand cmd = new MeasurementCommand(
                    $@"{Title}.{nameof(RestartRecord)} <{value}->{_restartRecord}>", Namespace);
                    // Validation runs before any state changes. If it vetoes, the field keeps its
                    // old value and nothing is appended to the undo history.
                    bool bVal = OnRestartRecordValidating(value);
                    if (bVal)
                    {
                        cmd.PreValue = _restartRecord;
                        cmd.SetValue = value;
                        // Undo repeats the same changing, assign, changed steps as a live set, so
                        // listeners see identical notifications whether a value arrives by edit,
                        // undo or redo.
                        cmd.UndoAction = delegate (object preVal)
                        {
                            OnBeforeRestartRecordChanged();
                            _restartRecord = ((bool)(preVal));
                            this.OnRestartRecordChanged();
                        };
                        cmd.RedoAction = delegate (object setVal)
                        {
                            OnBeforeRestartRecordChanged();
                            _restartRecord = ((bool)(setVal));
                            this.OnRestartRecordChanged();
                        };
                        // The value is applied here directly, and the command is appended only
                        // after the new state and all notifications are in place.
                        OnBeforeRestartRecordChanged();
                        this._restartRecord = value;
                        this.OnRestartRecordChanged();
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true unless a RestartRecordValidating subscriber sets Cancel. With no
        /// subscribers every value is accepted.
        /// </summary>
        protected internal virtual bool OnRestartRecordValidating(bool value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            if (RestartRecordValidating != null)
            {
                RestartRecordValidating(this, e);
            }
            return !e.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> RestartRecordValidating;

        /// <summary>
        /// Raised while the field still holds the old value, so changing handlers can read what is
        /// about to be replaced.
        /// </summary>
        protected internal virtual void OnBeforeRestartRecordChanged()
        {
            this.RaisePropertyChanging(nameof(RestartRecord));
        }

        public event EventHandler RestartRecordChanged;

        /// <summary>
        /// The typed RestartRecordChanged event fires first, then the general property-changed
        /// notification.
        /// </summary>
        protected internal virtual void OnRestartRecordChanged()
        {
            if (RestartRecordChanged != null)
            {
                RestartRecordChanged(this, System.EventArgs.Empty);
            }
            this.RaisePropertyChanged(nameof(RestartRecord), true);
        }
        #endregion RestartRecord

        #region TriggerCapacity

        /// <summary>
        /// the limitation of trigger releases in one group to capacity the count of captured data.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [ResourceDescription("TriggerGroup.TriggerReleaseCapacity", null)]
        [ResourceCategory("Trigger Group", null)]
        [ResourceDisplayName("TriggerGroup.TriggerReleaseCapacity", null)]
        public int ReleaseInfoCapacity
        {
            get { return _releaseInfoCapacity; }
            set
            {
                // Same pattern as RestartRecord: equal values are skipped before any command or
                // validation work.
                if (_releaseInfoCapacity != value)
                {
                    MeasurementCommand cmd = new MeasurementCommand(
                        $@"{Title}.{nameof(ReleaseInfoCapacity)} <{value}->{_releaseInfoCapacity}>", Namespace);
                    // A vetoed value, for example a negative one, leaves the capacity unchanged
                    // and records no undo entry.
                    bool bVal = OnReleaseInfoCapacityValidating(value);
                    if (bVal)
                    {
                        cmd.PreValue = _releaseInfoCapacity;
                        cmd.SetValue = value;
                        cmd.UndoAction = delegate (object preVal)
                        {
                            OnBeforeReleaseInfoCapacityChanged();
                            _releaseInfoCapacity = ((int)(preVal));
                            this.OnReleaseInfoCapacityChanged();
                        };
                        cmd.RedoAction = delegate (object setVal)
                        {
                            OnBeforeReleaseInfoCapacityChanged();
                            _releaseInfoCapacity = ((int)(setVal));
                            this.OnReleaseInfoCapacityChanged();
                        };
                        OnBeforeReleaseInfoCapacityChanged();
                        this._releaseInfoCapacity = value;
                        this.OnReleaseInfoCapacityChanged();
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        /// <summary>
        /// The release capacity must be zero or greater. For example, -1 returns false here and
        /// subscribers are never asked, while 0 passes on to the ReleaseInfoCapacityValidating
        /// subscribers.
        /// </summary>
        protected internal virtual bool OnReleaseInfoCapacityValidating(int value)
        {
            if (value < 0)
            {
                return false;
            }
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            if (ReleaseInfoCapacityValidating != null)
            {
                ReleaseInfoCapacityValidating(this, e);
            }
            return !e.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> ReleaseInfoCapacityValidating;

        protected internal virtual void OnBeforeReleaseInfoCapacityChanged()
        {
            this.RaisePropertyChanging(nameof(ReleaseInfoCapacity));
        }

        public event EventHandler ReleaseInfoCapacityChanged;

        /// <summary>
        /// Only the notifications are raised here. Raising VisibleReleaseInfoCapacity does reach
        /// back into this property, but lowering this capacity does not touch visibility.
        /// </summary>
        protected internal virtual void OnReleaseInfoCapacityChanged()
        {
            if (ReleaseInfoCapacityChanged != null)
            {
                ReleaseInfoCapacityChanged(this, System.EventArgs.Empty);
            }
            this.RaisePropertyChanged(nameof(ReleaseInfoCapacity), true);
        }

        #endregion TriggerCapacity

        #region TriggerVisibleCapacity

        /// <summary>
        /// the limitation of "visible" trigger releases in one group to capacity the count of captured data.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [ResourceDisplayName("TriggerGroup.VisibleTriggerReleaseCapacity", null)]
        [ResourceDescription("TriggerGroup.VisibleTriggerReleaseCapacity", null)]
        [ResourceCategory("Trigger Group", null)]
        [TypeConverter(typeof(VisibleAmount))]
        public int VisibleReleaseInfoCapacity
        {
            get { return _visibleReleaseInfoCapacity; }
            set
            {
                // Equal values are skipped, so the visibility recalculation in
                // OnVisibleReleaseInfoCapacityChanged runs only on a real change or on undo and
                // redo.
                if (_visibleReleaseInfoCapacity != value)
                {
                    MeasurementCommand cmd = new MeasurementCommand(
                        $@"{Title}.{nameof(VisibleReleaseInfoCapacity)} <{value}->{_visibleReleaseInfoCapacity}>", Namespace);
                    bool bVal = OnVisibleReleaseInfoCapacityValidating(value);
                    if (bVal)
                    {
                        cmd.PreValue = _visibleReleaseInfoCapacity;
                        cmd.SetValue = value;
                        cmd.UndoAction = delegate (object preVal)
                        {
                            OnBeforeVisibleReleaseInfoCapacityChanged();
                            _visibleReleaseInfoCapacity = ((int)(preVal));
                            this.OnVisibleReleaseInfoCapacityChanged();
                        };
                        cmd.RedoAction = delegate (object setVal)
                        {
                            OnBeforeVisibleReleaseInfoCapacityChanged();
                            _visibleReleaseInfoCapacity = ((int)(setVal));
                            this.OnVisibleReleaseInfoCapacityChanged();
                        };
                        OnBeforeVisibleReleaseInfoCapacityChanged();
                        this._visibleReleaseInfoCapacity = value;
                        this.OnVisibleReleaseInfoCapacityChanged();
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        /// <summary>
        /// Accepts -1 and every value from 0 up. -1 is the special case handled below that makes
        /// every release visible; -2 and lower return false before subscribers are asked.
        /// </summary>
        protected internal virtual bool OnVisibleReleaseInfoCapacityValidating(int value)
        {
            if (value < -1)
            {
                return false;
            }
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            if (VisibleReleaseInfoCapacityValidating != null)
            {
                VisibleReleaseInfoCapacityValidating(this, e);
            }
            return !e.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> VisibleReleaseInfoCapacityValidating;

        protected internal virtual void OnBeforeVisibleReleaseInfoCapacityChanged()
        {
            this.RaisePropertyChanging(nameof(VisibleReleaseInfoCapacity));
        }

        public event EventHandler VisibleReleaseInfoCapacityChanged;

        /// <summary>
        /// Runs after every live set, undo and redo of the visible capacity. It first notifies,
        /// then may raise the total capacity, then recomputes the Visible flag of every release
        /// info.
        /// </summary>
        protected internal virtual void OnVisibleReleaseInfoCapacityChanged()
        {
            if (VisibleReleaseInfoCapacityChanged != null)
            {
                VisibleReleaseInfoCapacityChanged(this, System.EventArgs.Empty);
            }
            this.RaisePropertyChanged(nameof(VisibleReleaseInfoCapacity), true);

            /* show the newest releases in Trigger Group */
            if (VisibleReleaseInfoCapacity > ReleaseInfoCapacity)
            {
                ReleaseInfoCapacity = VisibleReleaseInfoCapacity;
                RaiseMessage(string.Format(Properties.Resource.TriggerGroup_OnVisibleReleaseInfoCapacityChanged_Automatic_refresh_the_Trigger_Capacity__after_setting_the_Visible_Trigger_Capacity_larger_than_the_Trigger_Capacity_, Name), MessageEventArgs.MessageType.Message);
            }

            // Releases are ranked by ReleaseCount from highest to lowest so that the first N
            // entries are the ones kept visible.
            var triggerReleaseInfos = GetTriggerReleaseInfos().OrderByDescending(x => x.ReleaseCount).ToList();
            if (VisibleReleaseInfoCapacity >= 0)
            {
                // Example: capacity 2 with release counts 7, 5 and 3 makes 7 and 5 visible. The
                // second loop then hides 3. A capacity of 0 skips this loop and hides everything.
                for (int i = 0; (i < VisibleReleaseInfoCapacity) && (i < triggerReleaseInfos.Count()); i++)
                {
                    triggerReleaseInfos[i].Visible = true;
                }

                // Starts at the capacity, so when the capacity is at least the number of releases
                // this loop does nothing and all of them stay visible.
                for (int i = VisibleReleaseInfoCapacity; i < triggerReleaseInfos.Count; i++)
                {
                    triggerReleaseInfos[i].Visible = false;
                }
            }
            else if (VisibleReleaseInfoCapacity == -1)
            {
                // -1 shows every release regardless of count. Because validation rejects anything
                // below -1, no other negative value reaches this method.
                foreach (TriggerReleaseInfo item in triggerReleaseInfos)
                {
                    item.Visible = true;
                }
            }
        }

        #endregion TriggerCapacity

        #region FolderPath

        /// <summary>
        /// the folder path of the capture file in the file system
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(true)]
        [Browsable(false)]
        [XmlIgnore]
        [ResourceDisplayName("TriggerGroup.FolderPath", null)]
        [ResourceDescription("TriggerGroup.FolderPath", null)]
        [ResourceCategory("Misc", null)]
        public string FolderPath
        {
            get { return _FolderPath; }
            set
            {
                // Compares by string value, so re-assigning the same path text does nothing, even
                // if the directory was removed meanwhile.
                if (_FolderPath != value)
                {
                    MeasurementCommand cmd = new MeasurementCommand(
                        $@"{Title}.{nameof(FolderPath)} <{value}->{_FolderPath}>", Namespace);
                    // Validation can create the directory on disk as a side effect, before the
                    // setter has decided to apply the value.
                    bool bVal = OnFolderPathValidating(value);
                    if (bVal)
                    {
                        cmd.PreValue = _FolderPath;
                        cmd.SetValue = value;
                        cmd.UndoAction = delegate (object preVal)
                        {
                            OnBeforeFolderPathChanged();
                            _FolderPath = ((string)(preVal));
                            this.OnFolderPathChanged();
                        };
                        cmd.RedoAction = delegate (object setVal)
                        {
                            OnBeforeFolderPathChanged();
                            _FolderPath = ((string)(setVal));
                            this.OnFolderPathChanged();
                        };
                        // Captures the current picture path before the folder changes, since the
                        // before and after hooks evict it from the image cache and refresh the
                        // content paths.
                        string fileName = AbsoluteSinglePicturePath;
                        // The cleanup hook runs only when a folder was already set. The first
                        // assignment from null therefore deletes no thumbnails and raises no
                        // changing notification. The undo and redo delegates above call the hook
                        // unconditionally.
                        if (_FolderPath != null)
                        {
                            OnBeforeFolderPathChanged();
                        }
                        _FolderPath = value;
                        OnFolderPathChanged();

                        //in order to keep the last picture. Though the path has been changed.
                        if ((!string.IsNullOrWhiteSpace(fileName)) && (File.Exists(fileName)) && (!fileName.StartsWith(ScopeProjectBase.ScopeViewFunctionsFolder)))
                        {
                            AbsoluteSinglePicturePath = fileName;
                        }

                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        /// <summary>
        /// A non-blank path that does not exist is created here. If creation throws, the property
        /// is redirected to ScopeViewFunctionsFolder through the public setter, which validates
        /// that path in turn, and the requested value is rejected. Null, empty or whitespace paths
        /// skip the directory step and go straight to the subscribers.
        /// </summary>
        protected internal virtual bool OnFolderPathValidating(string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                if (!Directory.Exists(value))
                {
                    try
                    {
                        Directory.CreateDirectory(value);
                    }
                    catch (Exception)
                    {
                        FolderPath = ScopeProjectBase.ScopeViewFunctionsFolder;
                        return false;
                    }
                }
            }

            ValidatingEventArgs e = new ValidatingEventArgs(value);
            if (FolderPathValidating != null)
            {
                FolderPathValidating(this, e);
            }
            return !e.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> FolderPathValidating;

        /// <summary>
        /// Cleans up the outgoing folder before the path changes. It evicts the current picture
        /// from the image cache, deletes the Thumbs subfolder under ImageDirPath, and removes the
        /// old folder only when it holds no files and no subfolders.
        /// </summary>
        protected internal virtual void OnBeforeFolderPathChanged()
        {
            ImageCache.Instance.RemoveImage(this.AbsoluteSinglePicturePath, false);

            //remove thumb dir
            try
            {
                // Any I/O error while deleting thumbnails is swallowed, so a locked file cannot
                // block the folder change.
                string thumbDir = Path.Combine(this.ImageDirPath, "Thumbs");
                if (Directory.Exists(thumbDir))
                {
                    Directory.Delete(thumbDir, true);
                }
            }
            catch (Exception)
            {
            }

            //delete previous dir,if is empty
            try
            {
                if (!string.IsNullOrEmpty(FolderPath))
                {
                    DirectoryInfo dirInfo = new DirectoryInfo(FolderPath);
                    if (dirInfo.Exists)
                    {
                        // Non-empty folders are left alone, so captured data in the previous
                        // folder is never deleted by a path change.
                        if ((!dirInfo.EnumerateDirectories().Any()) && (!dirInfo.EnumerateFiles().Any()))
                        {
                            Directory.Delete(FolderPath);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // The changing notification comes last, after the cleanup has finished.
            this.RaisePropertyChanging(nameof(FolderPath));
        }

        public event EventHandler FolderPathChanged;

        protected internal virtual void OnFolderPathChanged()
        {
            if (FolderPathChanged != null)
            {
                FolderPathChanged(this, System.EventArgs.Empty);
            }
            // The folder is created again if it is missing. This matters on undo, when the
            // previous folder may have been deleted as empty by the before hook. Unlike
            // validation, this creation is not wrapped in a try block.
            this.RaisePropertyChanged(nameof(FolderPath), false);
            if (!string.IsNullOrEmpty(FolderPath))
            {
                if (!Directory.Exists(FolderPath))
                {
                    Directory.CreateDirectory(FolderPath);
                }
            }

            // After the content path refresh, each release info gets the group's folder, so all
            // releases follow the group to the new location.
            _RefreshContentPath();
            foreach (TriggerReleaseInfo item in GetTriggerReleaseInfos())
            {
                item.FolderPath = this.FolderPath;
            }
        }

        #endregion FolderPath

        #region KeepPeviousExports

        /// <summary>
        /// keep previous Release files when the new Release files have been generated.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [ResourceDescription("AutoSaveMember.KeepPeviousExports", null)]
        [ResourceCategory("Auto delete", null)]
        [ResourceDisplayName("AutoSaveMember.KeepPeviousExports", null)]
        [Visible(true)]
        public bool KeepPeviousExports
        {
            get { return _KeepPeviousExports; }
            set
            {
                if (_KeepPeviousExports != value)
                {
                    // Unlike the other setters, validation runs before the command object is
                    // built, so a vetoed value allocates no command.
                    bool bVal = OnKeepPeviousExportsValidating(value);
                    if (bVal)
                    {
                        MeasurementCommand cmd = new MeasurementCommand(
                        $@"{Title}.{nameof(KeepPeviousExports)} <{value}->{_KeepPeviousExports}>", Namespace);
                        cmd.PreValue = _KeepPeviousExports;
                        cmd.SetValue = value;
                        cmd.UndoAction = delegate (object preVal)
                        {
                            OnBeforeKeepPeviousExportsChanged();
                            _KeepPeviousExports = ((bool)(preVal));
                            this.OnKeepPeviousExportsChanged();
                        };
                        cmd.RedoAction = delegate (object setVal)
                        {
                            OnBeforeKeepPeviousExportsChanged();
                            _KeepPeviousExports = ((bool)(setVal));
                            this.OnKeepPeviousExportsChanged();
                        };
                        OnBeforeKeepPeviousExportsChanged();
                        this._KeepPeviousExports = value;
                        this.OnKeepPeviousExportsChanged();
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        protected internal virtual bool OnKeepPeviousExportsValidating(bool value)
        {
            // Delegates to the base-class helper, which receives the KeepPeviousExportsValidating
            // event together with the value.
            return base.RaiseValidationEvent(this.KeepPeviousExportsValidating, value);
        }

        public event EventHandler<ValidatingEventArgs> KeepPeviousExportsValidating;

        protected internal virtual void OnBeforeKeepPeviousExportsChanged()
        {
            this.RaisePropertyChanging(nameof(KeepPeviousExports));
        }

        public event EventHandler KeepPeviousExportsChanged;

        protected internal virtual void OnKeepPeviousExportsChanged()
        {
            // Uses the base overload that takes the typed event, so the KeepPeviousExportsChanged
            // event is passed in rather than invoked here.
            this.RaisePropertyChanged(nameof(KeepPeviousExports), this.KeepPeviousExportsChanged, true);
        }

        #endregion KeepPeviousExports

        #region AutoDeleteMode

        /// <summary>
        /// current auto delete mode
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [ResourceDescription("TriggerGroup.Autodeletemode", null)]
        [ResourceCategory("Auto delete", null)]
        [ResourceDisplayName("TriggerGroup.Autodeletemode", null)]
        [Visible(true)]
        public AutoDeleteMode AutoDeleteMode
        {
            // Reads and writes go straight to the shared _autoDelete object. Its AutoDeleteMode is
            // the state that undo and redo restore.
            get { return this._autoDelete.AutoDeleteMode; }
            set
            {
                if (this._autoDelete.AutoDeleteMode != value)
                {
                    MeasurementCommand cmd = new MeasurementCommand(
                    $@"{this.Title}.{nameof(AutoDeleteMode)} <{value}->{this._autoDelete.AutoDeleteMode}>", this.Namespace);
                    bool bVal = this.OnAutoDeleteModeValidating(value);
                    if (bVal)
                    {
                        cmd.PreValue = this._autoDelete.AutoDeleteMode;
                        cmd.SetValue = value;
                        cmd.UndoAction = delegate (object preVal)
                        {
                            this.OnBeforeAutoDeleteModeChanged();
                            this._autoDelete.AutoDeleteMode = ((AutoDeleteMode)(preVal));
                            this.OnAutoDeleteModeChanged();
                        };
                        cmd.RedoAction = delegate (object setVal)
                        {
                            this.OnBeforeAutoDeleteModeChanged();
                            this._autoDelete.AutoDeleteMode = ((AutoDeleteMode)(setVal));
                            this.OnAutoDeleteModeChanged();
                        };
                        this.OnBeforeAutoDeleteModeChanged();
                        this._autoDelete.AutoDeleteMode = value;
                        this.OnAutoDeleteModeChanged();
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        /// <summary>
        /// When _autoDelete reports that the new mode would change something,
        /// AutoDeleteValidatingMessage is consulted, and a true result pre-sets Cancel. Subscribers
        /// are still raised afterwards and see that Cancel value, so a subscriber can override the
        /// veto either way.
        /// </summary>
        protected internal virtual bool OnAutoDeleteModeValidating(AutoDeleteMode value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            if (this._autoDelete.AutoDeleteModeChangeChanges((AutoDeleteMode)e.Value))
            {
                if (AutoDeleteValidatingMessage())
                {
                    e.Cancel = true;
                }
            }
            if (this.AutoDeleteModeValidating != null)
            {
                this.AutoDeleteModeValidating(this, e);
            }
            return !e.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> AutoDeleteModeValidating;

        protected internal virtual void OnBeforeAutoDeleteModeChanged()
        {
            this.RaisePropertyChanging(nameof(AutoDeleteMode));
        }

        public event EventHandler AutoDeleteModeChanged;

        protected internal virtual void OnAutoDeleteModeChanged()
        {
            if (this.AutoDeleteModeChanged != null)
            {
                this.AutoDeleteModeChanged(this, System.EventArgs.Empty);
            }
            this.RaisePropertyChanged(nameof(AutoDeleteMode), true);

            // Called after the changed notifications, since other properties' attributes may
            // depend on the selected mode.
            this.OnPropertyAttributesChanged();
        }

        #endregion AutoDeleteMode

        #region AutoDeleteOlderThan

        /// <summary>
        /// identify a file older than a time to old to keep in harddisk.
        /// The value is used when the AutoDeleteMode is OlderThan
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [ResourceDescription("ScopeProject.Deleteolderthan", null)]
        [ResourceCategory("Auto delete", null)]
        [ResourceDisplayName("ScopeProject.Deleteolderthan", null)]
        [Visible(true)]
        [TypeConverter(typeof(TimeSpanConverter6))]
        public long AutoDeleteOlderThan
        {
            // Stored in _autoDelete.OlderThan as a long. Its display form comes from
            // TimeSpanConverter6, while this code only compares, stores and restores the raw
            // number.
            get { return _autoDelete.OlderThan; }
            set
            {
                if (_autoDelete.OlderThan != value)
                {
                    MeasurementCommand cmd = new MeasurementCommand(
                        $@"{Title}.{nameof(AutoDeleteOlderThan)} <{value}->{_autoDelete.OlderThan}>", Namespace);
                    bool bVal = OnAutoDeleteOlderThanValidating(value);
                    if (bVal)
                    {
                        cmd.PreValue = _autoDelete.OlderThan;
                        cmd.SetValue = value;
                        cmd.UndoAction = delegate (object preVal)
                        {
                            OnBeforeAutoDeleteOlderThanChanged();
                            _autoDelete.OlderThan = ((long)(preVal));
                            this.OnAutoDeleteOlderThanChanged();
                        };
                        cmd.RedoAction = delegate (object setVal)
                        {
                            OnBeforeAutoDeleteOlderThanChanged();
                            _autoDelete.OlderThan = ((long)(setVal));
                            this.OnAutoDeleteOlderThanChanged();
                        };
                        OnBeforeAutoDeleteOlderThanChanged();
                        this._autoDelete.OlderThan = value;
                        this.OnAutoDeleteOlderThanChanged();
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        protected internal virtual bool OnAutoDeleteOlderThanValidating(long value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            // The check passes the current mode as well as the new age. Whether the change counts
            // as significant is decided by _autoDelete, and a true result from
            // AutoDeleteValidatingMessage cancels.
            if (_autoDelete.OlderThanChangeChanges((long)e.Value, _autoDelete.AutoDeleteMode))
            {
                if (AutoDeleteValidatingMessage())
                {
                    e.Cancel = true;
                }
            }
            if (AutoDeleteOlderThanValidating != null)
            {
                AutoDeleteOlderThanValidating(this, e);
            }
            return !e.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> AutoDeleteOlderThanValidating;

        protected internal virtual void OnBeforeAutoDeleteOlderThanChanged()
        {
            this.RaisePropertyChanging(nameof(AutoDeleteOlderThan));
        }

        public event EventHandler AutoDeleteOlderThanChanged;


        /// <summary>
        /// Only notifications are raised here. Unlike a mode change, no attribute refresh follows.
        /// </summary>
        protected internal virtual void OnAutoDeleteOlderThanChanged()
        {
            if (AutoDeleteOlderThanChanged != null)
            {
                AutoDeleteOlderThanChanged(this, System.EventArgs.Empty);
            }
            this.RaisePropertyChanged(nameof(AutoDeleteOlderThan), true);
        }

        #endregion AutoDeleteOlderThan

        #region AutoDeleteCapacity

        /// <summary>
        /// -1 means without delete, 0 means capacity invisible. (ValueRange:[-1,0,MaxNumber]) identify the max count of exports of triggers in Capcity mode
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [ResourceDescription("ScopeProject.Deletemorethan", null)]
        [ResourceCategory("Auto delete", null)]
        [ResourceDisplayName("ScopeProject.Deletemorethan", null)]
        [Visible(true)]
        public int AutoDeleteCapacity
        {
            // Per the summary, -1 and 0 are special values. This setter enforces no range itself,
            // and only _autoDelete, the confirmation message and subscribers can reject a value.
            get { return _autoDelete.Capacity; }
            set
            {
                if (_autoDelete.Capacity != value)
                {
                    MeasurementCommand cmd = new MeasurementCommand(
                        $@"{Title}.{nameof(AutoDeleteCapacity)} <{value}->{_autoDelete.Capacity}>", Namespace);
                    bool bVal = OnAutoDeleteCapacityValidating(value);
                    if (bVal)
                    {
                        cmd.PreValue = _autoDelete.Capacity;
                        cmd.SetValue = value;
                        cmd.UndoAction = delegate (object preVal)
                        {
                            OnBeforeAutoDeleteCapacityChanged();
                            _autoDelete.Capacity = ((int)(preVal));
                            this.OnAutoDeleteCapacityChanged();
                        };
                        cmd.RedoAction = delegate (object setVal)
                        {
                            OnBeforeAutoDeleteCapacityChanged();
                            _autoDelete.Capacity = ((int)(setVal));
                            this.OnAutoDeleteCapacityChanged();
                        };
                        OnBeforeAutoDeleteCapacityChanged();
                        _autoDelete.Capacity = value;
                        this.OnAutoDeleteCapacityChanged();
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        protected internal virtual bool OnAutoDeleteCapacityValidating(int value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            // Same confirmation flow as the other auto-delete settings: a significant change under
            // the current mode consults AutoDeleteValidatingMessage, and subscribers run last and
            // may change Cancel.
            if (_autoDelete.CapacityChangeChanges((int)e.Value, _autoDelete.AutoDeleteMode))
            {
                if (AutoDeleteValidatingMessage())
                {
                    e.Cancel = true;
                }
            }
            if (AutoDeleteCapacityValidating != null)
            {
                AutoDeleteCapacityValidating(this, e);
            }
            return !e.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> AutoDeleteCapacityValidating;

        protected internal virtual void OnBeforeAutoDeleteCapacityChanged()
        {
            this.RaisePropertyChanging(nameof(AutoDeleteCapacity));
        }

        public event EventHandler AutoDeleteCapacityChanged;

        protected internal virtual void OnAutoDeleteCapacityChanged()
        {
            if (AutoDeleteCapacityChanged != null)
            {
                AutoDeleteCapacityChanged(this, System.EventArgs.Empty);
            }
            this.RaisePropertyChanged(nameof(AutoDeleteCapacity), true);

        }

        #endregion AutoDeleteCapacity

        #region ImageSize

        /// <summary>
        /// Capture image file Size in Scope View.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [ResourceDescription("TriggerGroup.TriggerImageSize", null)]
        [ResourceCategory("Trigger Group", null)]
        [ResourceDisplayName("TriggerGroup.TriggerImageSize", null)]
        public int ImageSize
        {
            get { return _imageSize; }
            set
            {
                // Equal sizes are skipped, so the thumbnail purge in OnImageSizeChanged runs only
                // on a real change or on undo and redo.
                if (_imageSize != value)
                {
                    MeasurementCommand cmd = new MeasurementCommand(
                       $@"{Title}.{nameof(ImageSize)} <{value}->{_imageSize}>", Namespace);
                    bool bVal = OnImageSizeValidating(value);
                    if (bVal)
                    {
                        cmd.PreValue = _imageSize;
                        cmd.SetValue = value;
                        cmd.UndoAction = delegate (object preVal)
                        {
                            OnBeforeImageSizeChanged();
                            _imageSize = ((int)(preVal));
                            this.OnImageSizeChanged();
                        };
                        cmd.RedoAction = delegate (object setVal)
                        {
                            OnBeforeImageSizeChanged();
                            _imageSize = ((int)(setVal));
                            this.OnImageSizeChanged();
                        };
                        OnBeforeImageSizeChanged();
                        this._imageSize = value;
                        this.OnImageSizeChanged();
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        /// <summary>
        /// No range check is made: zero or negative sizes pass unless an ImageSizeValidating
        /// subscriber cancels.
        /// </summary>
        protected internal virtual bool OnImageSizeValidating(int value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            if (ImageSizeValidating != null)
            {
                ImageSizeValidating(this, e);
            }
            return !e.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> ImageSizeValidating;

        protected internal virtual void OnBeforeImageSizeChanged()
        {
            this.RaisePropertyChanging(nameof(ImageSize));
        }

        public event EventHandler ImageSizeChanged;

        /// <summary>
        /// Thumbnails built at the old size are discarded before anything else is notified. Each
        /// file in Thumbs is evicted from the image cache and then deleted, and a failure on one
        /// file is ignored so the rest are still removed.
        /// </summary>
        protected internal virtual void OnImageSizeChanged()
        {
            if (!String.IsNullOrEmpty(ImageDirPath))
            {
                string thumbDir = Path.Combine(ImageDirPath, "Thumbs");
                if (Directory.Exists(thumbDir))
                {
                    foreach (var imgPath in Directory.GetFiles(thumbDir))
                    {
                        try
                        {
                            ImageCache.Instance.RemoveImage(imgPath, false);
                            File.Delete(imgPath);
                        }
                        catch (Exception)
                        { }
                    }
                }
                else
                {
                    // When Thumbs does not exist yet, it is created now. A failure is reported
                    // through RaiseMessage rather than thrown, so the size change still completes.
                    try
                    {
                        System.IO.Directory.CreateDirectory(thumbDir);
                    }
                    catch (Exception excep)
                    {
                        this.RaiseMessage(excep.Message, MessageEventArgs.MessageType.Message);
                    }
                }
            }

            //change when ContentValue is set
            foreach (var trg in GetTriggerReleaseInfos().Where(x => !string.IsNullOrEmpty(x.ContentValue)))
            {
                trg.ImageSize = this.ImageSize;
            }

            // The typed event and the property-changed notification fire only after the thumbnails
            // are purged and the sizes pushed down, so handlers see a consistent state.
            if (ImageSizeChanged != null)
            {
                ImageSizeChanged(this, System.EventArgs.Empty);
            }
            this.RaisePropertyChanged(nameof(ImageSize), true);
        }

        #endregion ImageSize

        #endregion
    }
}
