using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using TwinCAT.TargetBrowser.Utilities.Units;

namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// This class is suited to delete old files or to delete old files until there is enough available space for your new files.
    /// You can use it to cut your scope record to the Disk.
    /// </summary>
    public class AutoDelete : IDisposable
    {

        /// <summary>
        /// Handle Lock for the Auto Delete Mode Setter
        /// </summary>
        private object handleFirstFileLock;
        /// <summary>
        /// Marked true, if any file was added to this object
        /// </summary>
        private bool containedAnyFile;
        /// <summary>
        /// timer for the auto deleting
        /// </summary>
        private Timer _timer;
        /// <summary>
        /// file paths which indicated if older than _olderThan is given to delete
        /// </summary>
        private SortedSet<StorageMember> savedStorageMembers;


        /// <summary>
        /// Create a new instance of Auto Delete Type.
        /// </summary>
        public AutoDelete()
        {
            handleFirstFileLock = new object();
            savedStorageMembers = new SortedSet<StorageMember>();
            // The timer is not started here. Only UpdateTimer enables it.
            _timer = new Timer();
            _timer.Elapsed += Timer_Elapsed;
        }

        #region Auto Delete Mode

        /// <summary>
        /// Gets or sets the Auto Delete Mode. The Auto Delete Mode indicated if older created scope records to delete.
        /// </summary>
        public AutoDeleteMode AutoDeleteMode
        {
            get
            {
                return _autoDeleteMode;
            }
            set
            {
                // Assigning the current value raises neither event. A handler that sets Cancel
                // leaves the old value.
                if (_autoDeleteMode != value)
                {
                    if (OnAutoDeleteModeValidating(value))
                    {
                        _autoDeleteMode = value;
                        OnAutoDeleteModeChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Raised, when the <see cref="P:AutoDeleteMode"/> property focibly changes
        /// </summary>
        /// <param name="value">Value to validate</param>
        /// <returns>false if canceled</returns>
        protected internal virtual bool OnAutoDeleteModeValidating(AutoDeleteMode value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value) { Cancel = false };

            if (AutoDeleteModeValidating != null)
                AutoDeleteModeValidating(this, e);

            return !e.Cancel;
        }
        /// <summary>
        /// Raised before the <see cref="P:AutoDeleteMode"/> Property changes; the change can be canceled.
        /// </summary>
        public event EventHandler<ValidatingEventArgs> AutoDeleteModeValidating;

        /// <summary>
        /// Raised when the <see cref="P:AutoDeleteMode"/> Property changes, but not on Dispose.
        /// </summary>
        public event EventHandler AutoDeleteModeChanged;

        /// <summary>
        /// Raised, after the <see cref="P:AutoDeleteMode"/> value has changed.
        /// </summary>
        protected internal virtual void OnAutoDeleteModeChanged()
        {
            switch (AutoDeleteMode)
            {
                // Tracked members are kept while Disabled and are handled again when a mode is
                // re-enabled.
                case AutoDeleteMode.Disabled:
                    if (_timer.Enabled)
                        _timer.Enabled = false;
                    break;
                case AutoDeleteMode.Capacity:
                    if (_timer.Enabled)
                        _timer.Enabled = false;
                    // Switching to Capacity can delete files immediately.
                    checkCapacity();
                    break;
                case AutoDeleteMode.OlderThan:
                    // A timer already running keeps its current interval.
                    if (!_timer.Enabled)
                        UpdateTimer();
                    break;
                case AutoDeleteMode.CapacityOrOlderThan:
                    if (!_timer.Enabled)
                        UpdateTimer();
                    // The timer is scheduled before the capacity check. If that check deletes the
                    // member the timer was set for, the timer fires early, finds nothing due and
                    // reschedules.
                    checkCapacity();
                    break;
                default:
                    break;
            }

            if (AutoDeleteModeChanged != null)
                AutoDeleteModeChanged(this, EventArgs.Empty);
        }
        #endregion

        #region Old Than

        /// <summary>
        /// Gets or sets the old than parameter of the Auto Deleting. The Older Than parameter represents "after x seconds delete the file".
        /// </summary>
        public long OlderThan
        {
            get
            {
                return _olderThan;
            }
            set
            {
                if (_olderThan != value)
                {
                    if (OnOlderThanValidating(value))
                    {
                        _olderThan = value;
                        OnOlderThanChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Raised, when the <see cref="P:OlderThan"/> property focibly changes
        /// </summary>
        /// <param name="value">Value to validate</param>
        /// <returns>false if canceled</returns>
        protected internal virtual bool OnOlderThanValidating(long value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value) { Cancel = false };

            if (OlderThanValidating != null)
                OlderThanValidating(this, e);

            return !e.Cancel;
        }
        /// <summary>
        /// Raised before the <see cref="P:OlderThan"/> Property changes; the change can be canceled.
        /// </summary>
        public event EventHandler<ValidatingEventArgs> OlderThanValidating;

        /// <summary>
        /// Raised when the <see cref="P:OlderThan"/> Property changes, but not on Dispose.
        /// </summary>
        public event EventHandler OlderThanChanged;

        /// <summary>
        /// Raised, after the <see cref="P:OlderThan"/> value has changed.
        /// </summary>
        protected internal virtual void OnOlderThanChanged()
        {
            // Only reschedules. Members already overdue under the new value are deleted when the
            // timer fires about 10 ms later, not here.
            UpdateTimer();

            if (OlderThanChanged != null)
                OlderThanChanged(this, EventArgs.Empty);
        }
        #endregion

        #region Capacity

        /// <summary>
        /// Gets or sets the capacity for the Auto Delete class. If the are more files saved than represented in the capacity, the Auto Delete class will delete old files.
        /// </summary>
        public int Capacity
        {
            get
            {
                return _capacity;
            }
            set
            {
                if (_capacity != value)
                {
                    if (OnCapacityValidating(value))
                    {
                        _capacity = value;
                        OnCapacityChanged();
                    }
                }
            }
        }
        /// <summary>
        /// Raised, when the <see cref="P:Capacity"/> property focibly changes
        /// </summary>
        /// <param name="value">Value to validate</param>
        /// <returns>false if canceled</returns>
        protected internal virtual bool OnCapacityValidating(int value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value) { Cancel = false };

            if (CapacityValidating != null)
                CapacityValidating(this, e);

            return !e.Cancel;
        }
        /// <summary>
        /// Raised before the <see cref="P:Capacity"/> Property changes; the change can be canceled.
        /// </summary>
        public event EventHandler<ValidatingEventArgs> CapacityValidating;

        /// <summary>
        /// Raised when the <see cref="P:Capacity"/> Property changes, but not on Dispose.
        /// </summary>
        public event EventHandler CapacityChanged;

        /// <summary>
        /// Raised, after the <see cref="P:Capacity"/> value has changed.
        /// </summary>
        protected internal virtual void OnCapacityChanged()
        {
            // Lowering the capacity deletes the oldest members before CapacityChanged is raised.
            checkCapacity();

            if (CapacityChanged != null)
                CapacityChanged(this, EventArgs.Empty);
        }

        #endregion

        /// <summary>
        ///  This Event raises before the first single file or a file collection of a file member is added to this object.
        ///  This event can be used to add all existing members before the new file is added to the queue. With this is it possible
        ///  to use this object within an environment with pre-saved scope files, and still overwrite the same files.
        /// </summary>
        public event EventHandler<PreviousFilesArgs> AddPreviousFiles;

        /// <summary>
        /// Private field for setting the deleting mode.
        /// </summary>
        private AutoDeleteMode _autoDeleteMode;

        /// <summary>
        /// Private field of the Storage Time in seconds. If older than _olderThan, the storageMembers that are added will be deleted.
        /// </summary>
        private long _olderThan;

        /// <summary>
        /// Private field of the capacity. This represents the maximum number of storage members kept on disk.
        /// </summary>
        private int _capacity;



        /// <summary>
        /// Raised to delete older files (or the one, defined within <see cref="P:OlderThan"/>).
        /// </summary>
        private void Timer_Elapsed(object sender, EventArgs e)
        {
            if (AutoDeleteMode == AutoDeleteMode.CapacityOrOlderThan
                || AutoDeleteMode == AutoDeleteMode.OlderThan)
            {
                lock (savedStorageMembers)
                {
                    // Stopped first so the timer cannot fire again while deletion runs. It restarts
                    // only through UpdateTimer.
                    _timer.Stop();

                    List<StorageMember> toDelete = new List<StorageMember>();

                    // Iterates over a copy because deleteMemberFromDisc removes members from the set,
                    // and a SortedSet cannot be changed while it is being enumerated.
                    foreach (var member in savedStorageMembers.ToArray())
                    {
                        // A member is due once creation time plus OlderThan seconds is now or earlier.
                        // Example: created 10:00:00 with OlderThan 3600 is due at 11:00:00.
                        if (member.CreatedTimestamp.AddSeconds(_olderThan).CompareTo(DateTime.Now) <= 0)
                        {
                            deleteMemberFromDisc(member);

                            toDelete.Add(member);
                        }
                    }

                    foreach (var member in toDelete)
                        savedStorageMembers.Remove(member);

                    // With no members left the timer stays stopped until a later add calls
                    // UpdateTimer.
                    if (savedStorageMembers.Count != 0)
                        UpdateTimer();
                }
            }
        }
        /// <summary>
        /// Raises <see cref="AddPreviousFiles"/> before the first added file, after that, nothing happens
        /// </summary>
        private void RaiseBeforeAddingFirstFile()
        {
            // Monitor locks are re-entrant, so the nested AddSingleFiles below can reach this
            // method again on the same thread; containedAnyFile is set before the handler runs, so
            // that nested call returns without raising the event twice.
            lock (handleFirstFileLock)
            {
                if (!containedAnyFile)
                {
                    containedAnyFile = true;

                    PreviousFilesArgs args = new PreviousFilesArgs();

                    if (AddPreviousFiles != null)
                        AddPreviousFiles(this, args);

                    // The member that triggered this call is already in the set. The previous
                    // files join it through AddSingleFiles, which may delete some of them at once
                    // if the capacity is exceeded.
                    AddSingleFiles(args.PreviousFiles.ToArray());
                }
            }
        }
        /// <summary>
        /// Adds a storage member and raises <see cref="RaiseBeforeAddingFirstFile"/> before the first file has been added.
        /// </summary>
        /// <param name="storageMember">the storage member wich should be added.</param>
        private void AddStorageMember(StorageMember storageMember)
        {
            // Duplicates are found by comparing path lists in order, not through the set's own
            // ordering. The same paths in a different order count as a new member.
            lock (savedStorageMembers)
            {
                if (storageMember != null)
                {
                    //Check, if there is any existing file path equal to an added path
                    if (!savedStorageMembers.Any(x => x.Paths.SequenceEqual(storageMember.Paths)))
                    {
                        //Add file path to the list.
                        savedStorageMembers.Add(storageMember);

                        // add all existing storage members to current auto delete handling
                        RaiseBeforeAddingFirstFile();
                    }
                }
            }
        }
        /// <summary>
        /// Tries to create a StorageMember (for registering it into current session to handle auto deletion)
        /// </summary>
        /// <param name="path">the full path to the temporary file or folder</param>
        /// <param name="storageMember">the output arg, the storage member (when success)</param>
        /// <returns>if the member has been created</returns>
        private bool _TryCreateStorageMember(string path, out StorageMember storageMember)
        {
            if (!String.IsNullOrEmpty(path))
            {
                // The file check comes first, so a path is treated as a folder only if no file has
                // that name.
                if (System.IO.File.Exists(path))
                {
                    storageMember = new StorageMember(new System.IO.FileInfo(path).CreationTime, path);
                    return true;
                }
                else if (System.IO.Directory.Exists(path))
                {
                    storageMember = new StorageMember(new System.IO.DirectoryInfo(path).CreationTime, path);
                    return true;
                }
            }
            storageMember = null;
            return false;
        }
        /// <summary>
        /// Adds an existing file to the queue of this file, that should be deleted.
        /// Create File is the creation time of the file.
        /// </summary>
        /// <param name="paths">File to delete.</param>
        public void AddSingleFiles(params string[] paths)
        {
            // While Disabled, added files are not tracked at all, so enabling a mode later will
            // not delete them.
            if (AutoDeleteMode != AutoDeleteMode.Disabled)
            {
                foreach (string path in paths)
                {
                    StorageMember storageMember;
                    // Empty paths and paths that exist neither as a file nor as a folder are
                    // skipped silently.
                    if (_TryCreateStorageMember(path, out storageMember))
                        AddStorageMember(storageMember);
                }
                // check whether the capacity is exceeded.
                checkCapacity();
                //Set the new delete time for the file path added.
                UpdateTimer();
            }
        }
        /// <summary>
        /// Adds an existing file or folder to auto delete handling (files may not be released yet).
        /// When using informations of more than one file, the first added file is chosen as the creation time.
        /// When a file creation time is defined somehow (load files created previously within a new runtime), please
        /// use <see cref="P:AddFiles(DateTime fileCreationTime, params string[] paths)"/> to add it.
        /// 
        /// Do not use this method within the same object as <see cref="P:AddSingleFiles"/>.
        /// </summary>
        /// <param name="paths">File to delete.</param>
        public void AddFiles(params string[] paths)
        {
            if (AutoDeleteMode != AutoDeleteMode.Disabled)
            {
                List<string> existingPathList = new List<string>();
                DateTime creationTime = DateTime.MinValue;

                foreach (string fileOrDirectoryPath in paths)
                {
                    // take all paths into the collection, if there is any file or directory with this path
                    if (System.IO.File.Exists(fileOrDirectoryPath))
                    {
                        existingPathList.Add(fileOrDirectoryPath);

                        // The creation time comes from the first existing path in argument order,
                        // not the earliest one. Example: a missing path, then b created at 09:00,
                        // then c created at 08:00, gives 09:00.
                        if (creationTime == DateTime.MinValue)
                            creationTime = new System.IO.FileInfo(fileOrDirectoryPath).CreationTime;
                    }
                    else if (System.IO.Directory.Exists(fileOrDirectoryPath))
                    {
                        existingPathList.Add(fileOrDirectoryPath);

                        if (creationTime == DateTime.MinValue)
                            creationTime = new System.IO.DirectoryInfo(fileOrDirectoryPath).CreationTime;
                    }
                }
                // If none of the paths exist, nothing is tracked and no capacity check or
                // rescheduling happens.
                if (existingPathList.Count == 0)
                    return;

                AddStorageMember(new StorageMember(creationTime, existingPathList.ToArray()));
                // check whether the capacity is exceeded.
                checkCapacity();
                //Set the new delete time for the file path added.
                UpdateTimer();
            }
        }
        /// <summary>
        /// Adds an existing file or folder to auto delete handling (files may not be released yet).
        /// </summary>
        /// <param name="fileCreationTime">The time, when the file was created.</param>
        /// <param name="paths">File to delete.</param>
        public void AddFiles(DateTime fileCreationTime, params string[] paths)
        {
            if (AutoDeleteMode != AutoDeleteMode.Disabled)
            {
                List<string> existingPathList = new List<string>();

                foreach (string fileOrDirectoryPath in paths)
                {
                    // take all paths into the collection, if there is any file or directory with this path
                    if (System.IO.File.Exists(fileOrDirectoryPath) || System.IO.Directory.Exists(fileOrDirectoryPath))
                    {
                        existingPathList.Add(fileOrDirectoryPath);
                    }
                }
                if (existingPathList.Count == 0)
                    return;

                // The given time is used as is. Existence only decides which paths are kept.
                AddStorageMember(new StorageMember(fileCreationTime, existingPathList.ToArray()));
                // check whether the capacity is exceeded.
                checkCapacity();
                //Set the new delete time for the file path added.
                UpdateTimer();
            }
        }

        /// <summary>
        /// Update the Timer for Deleting the Files.
        /// </summary>
        private void UpdateTimer()
        {
            // Null only after Dispose, which makes every later scheduling call a no-op.
            if (_timer == null)
                return;

            if (_autoDeleteMode == AutoDeleteMode.OlderThan
                || _autoDeleteMode == AutoDeleteMode.CapacityOrOlderThan)
            {
                lock (savedStorageMembers)
                {
                    // With _olderThan at 0 the timer is stopped. With an empty set no interval is
                    // set, and the timer's state is left as it was.
                    if (savedStorageMembers.Count != 0 && _olderThan != 0)
                    {
                        // The first member of the set is taken as the next one due. The interval is
                        // the time until it is due.
                        var time = savedStorageMembers.FirstOrDefault().CreatedTimestamp.AddSeconds(_olderThan) - DateTime.Now;
                        // System.Timers.Timer rejects an Interval above Int32.MaxValue ms (about 24.8
                        // days). The cap leaves room for the 10 ms added below, and a longer wait
                        // simply fires early and reschedules.
                        if (time.TotalMilliseconds > Int32.MaxValue)
                            time = new TimeSpan(0, 0, 0, 0, Int32.MaxValue - 10);

                        // The 10 ms margin makes the timer fire just after the due time, so the due
                        // check in Timer_Elapsed holds. An overdue member gets the minimum 10 ms.
                        // Interval is only set when it differs, because assigning it to a running
                        // timer restarts the count.
                        if (time.TotalMilliseconds + 10 != _timer.Interval)
                            _timer.Interval = time.TotalMilliseconds > 0 ? time.TotalMilliseconds + 10 : 10;

                        if (!_timer.Enabled)
                            _timer.Enabled = true;
                    }
                    else if (_olderThan == 0)
                        _timer.Enabled = false;
                }
            }
            else // if the file deletion is not based on its lifetime (could be Disabled or Capacity)
                _timer.Enabled = false;
        }

        /// <summary>
        /// Delete files until the capacity is matching the max size.
        /// </summary>
        private void checkCapacity()
        {
            if (_autoDeleteMode == AutoDeleteMode.Capacity
                || _autoDeleteMode == AutoDeleteMode.CapacityOrOlderThan)
            {
                // A capacity of 0 means no count limit.
                if (_capacity != 0)
                {
                    // deleteMemberFromDisc removes the member from the set even when deleting its
                    // files fails, so each pass shrinks the count.
                    lock (savedStorageMembers)
                    {
                        while (savedStorageMembers.Count > _capacity)
                        {
                            //Delete the file with the oldest creation date.
                            deleteMemberFromDisc(savedStorageMembers.FirstOrDefault());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Delete the file from disc.
        /// </summary>
        /// <param name="storageMember">Member whose files should be deleted.</param>
        private void deleteMemberFromDisc(StorageMember storageMember)
        {
            if (storageMember != null)
            {
                foreach (string path in storageMember.Paths)
                {
                    //Delete file path
                    try
                    {
                        // A path is checked both as a file and as a folder, and folders are
                        // deleted with their contents.
                        if (System.IO.File.Exists(path))
                            System.IO.File.Delete(path);
                        if (System.IO.Directory.Exists(path))
                            System.IO.Directory.Delete(path, true);
                    }
                    catch (Exception) { }
                }
                // Removed from tracking whether or not the deletion succeeded, so a failed path is
                // never retried.
                savedStorageMembers.Remove(storageMember);
            }
        }

        /// <summary>
        /// Indicates, if the current storage queue would currently delete any file.
        /// This would be the case, if the given value is to small for the stored entries.
        /// </summary>
        /// <param name="value">the capacity value to validate.</param>
        /// <param name="mode">the current autodelete mode</param>
        /// <returns></returns>
        public bool CapacityChangeChanges(int value, AutoDeleteMode mode)
        {
            if (mode == AutoDeleteMode.Capacity
                || mode == AutoDeleteMode.CapacityOrOlderThan)
            {
                if (value != 0)
                {
                    // Acts as an if: reports whether more members are tracked than the given
                    // capacity, deleting nothing. A value of 0 means no limit and always gives
                    // false.
                    while (savedStorageMembers.Count > value)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Indicates, if the current storage queue would currently delete any file.
        /// This would be the case, if the given value is to small for the stored entries.
        /// </summary>
        /// <param name="value">the olderthan value to validate.</param>
        /// <param name="mode">the current autodelete mode</param>
        /// <returns></returns>
        public bool OlderThanChangeChanges(Int64 value, AutoDeleteMode mode)
        {
            if (mode == AutoDeleteMode.OlderThan
                || mode == AutoDeleteMode.CapacityOrOlderThan)
            {
                if (value != 0)
                {
                    // Only the first member is checked, since it is the one taken as due first.
                    lock (savedStorageMembers)
                    {
                        if (savedStorageMembers.Count > 0
                            && (savedStorageMembers.FirstOrDefault().CreatedTimestamp.AddSeconds(value) - DateTime.Now).CompareTo(new TimeSpan()) <= 0)
                            return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Indicates, if the current storage queue would currently be affected by this value.
        /// </summary>
        /// <param name="value">the automaticdeletemode value to validate.</param>
        /// <returns></returns>
        public bool AutoDeleteModeChangeChanges(AutoDeleteMode value)
        {
            switch (value)
            {
                case AutoDeleteMode.CapacityOrOlderThan:
                    // Uses the current OlderThan and Capacity with the proposed mode. Disabled
                    // always gives false.
                    if (OlderThanChangeChanges(_olderThan, value)
                        || CapacityChangeChanges(_capacity, value))
                        return true;
                    break;
                case AutoDeleteMode.Capacity:
                    if (CapacityChangeChanges(_capacity, value))
                        return true;
                    break;
                case AutoDeleteMode.OlderThan:
                    if (OlderThanChangeChanges(_olderThan, value))
                        return true;
                    break;
                default:
                    break;
            }
            return false;
        }

        /// <summary>
        /// Return, if the object has been disposed.
        /// </summary>
        public bool Disposed
        {
            get
            {
                return disposed;
            }
        }

        /// <summary>
        /// Marked true if the instance has been disposed.
        /// </summary>
        protected bool disposed;

        /// <summary>
        /// This dispose method has been implemented, due to code analysis standards (CA1063).
        /// </summary>
        /// <param name="disposing">Needs to be true.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    //Dispose timer
                    if (_timer != null)
                    {
                        _timer.Stop();
                        _timer.Dispose();
                        // Set to null so UpdateTimer returns early after disposal.
                        _timer = null;
                    }
                }
            }
            disposed = true;
        }
        
        /// <summary>
        /// This dispose method has been implemented, due to code analysis standards (CA1063).
        /// </summary>
        ~AutoDelete()
        {
            // Passes false so the finalizer leaves the managed timer alone.
            Dispose(false);
        }
        #region IDisposable Members
        /// <summary>
        /// This dispose method has been implemented, due to code analysis standards (CA1063).
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
