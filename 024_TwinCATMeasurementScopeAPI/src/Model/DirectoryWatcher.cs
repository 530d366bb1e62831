namespace TwinCAT.Measurement.Scope.API.Model
{
    using System;
    using System.IO;
    using System.Collections.Generic;

    public class DirectoryWatcher : IDisposable
    {
        private FileSystemWatcher watcher;
        /// <summary>
        /// Path of Directory to Observe
        /// </summary>
        private string _ObservePath;

        /// <summary>
        /// If True, Include subdirectories of observed directory
        /// </summary>
        private bool _IncludeSubDirectories;

        #region Constructors and destructors

        /// <summary>
        /// Create and initilialize a new <see cref="DirectoryWatcher"/>
        /// 
        /// </summary>
        /// <param name="observePath">Path whiich which directory to observe</param>
        /// <param name="includeSubDirs">True to include subdirectories to observe</param>
        public DirectoryWatcher(string observePath, bool includeSubDirs)
        {
            // The watcher is still null here, so OnObservePathChanged only raises the event and
            // leaves the watcher path unset.
            this.ObservePath = observePath;
            // Raises IncludeSubDirectoriesChanged only when includeSubDirs is true, because the
            // field starts false.
            this.IncludeSubDirectories = includeSubDirs;
            // Create watcher
            watcher = new FileSystemWatcher()
            {
                IncludeSubdirectories = this.IncludeSubDirectories,
            };

            // FileSystemWatcher rejects a Path that does not exist, so the path is assigned only
            // when the directory is present.
            if (Directory.Exists(ObservePath))
            {
                watcher.Path = this.ObservePath;
            }
            watcher.Created += Watcher_Created;
        }

        /// <summary>
        /// Raised only for picture extensions, on the watcher's callback thread.
        /// </summary>
        public event EventHandler<FileSystemEventArgs> CreatedFile;

        #endregion // Constructors and destructors

        #region Properties

        /// <summary>
        /// Path of Directory to Observe
        /// </summary>
        public string ObservePath
        {
            get { return this._ObservePath; }
            set
            {
                if (this._ObservePath != value)
                {
                    this._ObservePath = value;
                    this.OnObservePathChanged();
                }
            }
        }

        /// <summary>
        /// Raises the <see cref="ObservePathChanged"/> event.
        /// </summary>
        protected internal virtual void OnObservePathChanged()
        {
            this.ObservePathChanged?.Invoke(this, EventArgs.Empty);
            if (this.watcher != null)
            {
                this.watcher.Path = ObservePath;
            }
        }

        /// <summary>
        /// Gets a value indicating whether subdirectories required
        /// </summary>
        public bool IncludeSubDirectories
        {
            get { return this._IncludeSubDirectories; }
            set
            {
                if (this._IncludeSubDirectories != value)
                {
                    this._IncludeSubDirectories = value;
                    this.OnIncludeSubDirectoriesChanged();
                }
            }
        }

        /// <summary>
        /// Raises the <see cref="IncludeSubDirectoriesChanged"/> event.
        /// </summary>
        protected internal virtual void OnIncludeSubDirectoriesChanged()
        {
            this.IncludeSubDirectoriesChanged?.Invoke(this, EventArgs.Empty);
            if (this.watcher != null)
            {
                this.watcher.IncludeSubdirectories = IncludeSubDirectories;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised when <see cref="ObservePath"/> changes.
        /// </summary>
        public event EventHandler ObservePathChanged;

        /// <summary>
        /// Raised when <see cref="IncludeSubDirectories"/> changes.
        /// </summary>
        public event EventHandler IncludeSubDirectoriesChanged;

        #endregion // Events

        #region Observer (event handlers section)

        /// <summary>
        /// Start watching Directory for New files created
        /// </summary>
        public void StartWatching()
        {
            // If the watcher path is unset or missing, watching stays off and no error is raised.
            if (watcher != null && Directory.Exists(watcher.Path))
            {
                watcher.EnableRaisingEvents = true;
            }
        }

        /// <summary>
        /// Stop watching Directory for New files created
        /// </summary>
        public void StopWatching()
        {
            if (watcher != null)
            {
                watcher.EnableRaisingEvents = false;
            }
        }

        #endregion // Observer (event handlers section)

        /// <summary>
        /// Runs on a thread-pool thread, not the caller's. The 200 ms sleep blocks that callback
        /// and delays every CreatedFile notification, including for files later rejected by
        /// extension.
        /// </summary>
        private void Watcher_Created(object sender, FileSystemEventArgs e)
        {
            // Introduce a wait for writing data completely.
            System.Threading.Thread.Sleep(200);
            List<string> validExtensions = new List<string>{ ".png", ".jpg", ".jpeg", ".bmp", ".gif", ".tif", ".tiff" };
            string fileExt = Path.GetExtension(e.Name);
            // Lower-casing makes ".JPG" match ".jpg". Names with no extension are dropped.
            if (!validExtensions.Contains(fileExt.ToLower()))
            {
                // This Event need reception of File Created image types Only.
                return;
            }
            // The sender is this wrapper, not the FileSystemWatcher. The original event arguments
            // are passed through unchanged.
            this.CreatedFile?.Invoke(this, e);
        }

        #region Implementing IDisposable
        /// <summary>
        /// Gets true if the instance has been disposed.
        /// </summary>
        public bool Disposed
        {
            get { return this.disposed; }
        }

        /// <summary>
        /// True if the instance has been disposed.
        /// </summary>
        protected bool disposed;

        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                // If disposing equals true, dispose all managed
                // and unmanaged resources.
                if (disposing && watcher != null)
                {
                    // Dispose managed resources.
                    watcher.Dispose();
                    // Nulling the watcher makes later Start/Stop calls and property changes skip
                    // it after disposal.
                    watcher = null;
                }
            }
            // Set even when already disposed, so repeated Dispose calls do nothing more.
            disposed = true;
        }

        ~DirectoryWatcher()
        {
            // Passes false so the managed watcher is not touched during finalization.
            this.Dispose(false);
        }

        /// <summary>
        /// Releases all the resources used by this instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion // Implementing IDisposable
    }
}
