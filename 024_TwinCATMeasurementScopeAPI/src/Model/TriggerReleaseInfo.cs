/*
 * Holds one trigger release record and serves measurement values recorded at that release time.
 * The record is a release count, a release time, an image path with its folder and thumbnail size,
 * and visibility and highlight flags. Each property setter follows one pattern: skip equal values,
 * build a MeasurementCommand, ask the validating event, raise changing, assign, raise changed, and
 * append the command to UndoRedoManager. Its undo and redo delegates replay the same
 * notifications. Changes to ContentValue or ImageSize rebuild a square thumbnail in ImageCache
 * under ThumbnailFilename, and ImageMissing checks that cache to report absent images. Value
 * lookups go through the internal FindData event: chart-layer requests are forwarded on every
 * call, while per-client-channel results are cached in ValueDict under a write lock.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Xml.Serialization;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.Images;
using TwinCAT.Scope2.ScopeClient;
using TwinCAT.Scope2.Tools;

namespace TwinCAT.Measurement.Scope.API.Model
{
    /// <summary>
    /// Represents Trigger states for TwinCAT Scope View2.
    /// </summary>
    public class TriggerReleaseInfo : ScopeMemberBase, IValueToTimestampCollector
    {
        /// <summary>
        /// Both release fields start at zero and are reset in the parameterless constructor;
        /// _SetCopy writes them directly, bypassing the setters and their notifications.
        /// </summary>
        private Int32 _releaseCount = 0;
        private Int64 _releaseTime = 0;
        /// <summary>
        /// Edge length, in pixels, of the square thumbnail produced by CreateThumbnail; an existing
        /// thumbnail is kept only when its width equals this value.
        /// </summary>
        private Int32 imageSize;
        /// <summary>
        /// Base folder against which ContentValue is resolved; when it is null or empty,
        /// ContentValue is used as given and thumbnail keys get a "Thumb/" prefix instead.
        /// </summary>
        private String folderPath;
        /// <summary>
        /// Raised on demand to obtain recorded data at ReleaseTime: _ContainsKey passes a
        /// FindServerDataArgs and getSequenceData a FindChartLayerDataArgs, so a handler tells the
        /// two requests apart by the argument's runtime type and answers by setting Data on it.
        /// </summary>
        internal event EventHandler<FindDataArgs> FindData;
        /// <summary>
        /// Image path, relative to folderPath when that is set; every change to it, including undo
        /// and redo, runs CreateThumbnail through OnContentValueChanged.
        /// </summary>
        private String _ContentValue;
        private Boolean _visible;
        #region constructors
        /// <summary>
        /// Instantiates an instance of TriggerReleaseInfo class with the default settings.
        /// </summary>
        public TriggerReleaseInfo()
        {
            this._DisableNameCheck = true;
            ((IEnvironmentSettings)this).VSHierarchySettings = HierarchyVisibility.AsChild;
            this._releaseCount = 0;
            this._releaseTime = 0;
            Suffix = ".svtri";
            Name = TwinCAT.Measurement.Scope.API.Properties.Resource.TriggerReleaseInfo_TriggerReleaseInfo_Trigger_Releaseinfo;
            // Assigned through the setter, not the field: since _visible starts false, this passes
            // validation, raises the Visible changing and changed notifications and appends an
            // undo command during construction.
            this.Visible = true;
        }
        /// <summary>
        /// Instantiates an instance of TriggerReleaseInfo class with the given settings.
        /// </summary>
        public TriggerReleaseInfo(TriggerReleaseInfo org)
            : base(org)
        {
        }
        #endregion

        #region Image functions
        /// <summary>
        /// Raised if the trigger image has not been found.
        /// </summary>
        public event EventHandler<String> ImageMissingEvent;
        #endregion
        #region ReleaseCount property
        /// <summary>
        /// Gets or sets the ReleaseCount.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategory("Misc", null)]
        public Int32 ReleaseCount
        {
            get { return _releaseCount; }
            set
            {
                // Equal values are ignored entirely, so assigning the current value creates no
                // undo command and raises no events.
                if (_releaseCount != value)
                {
                    // The description is built before validation and names the new value first,
                    // then the old one; changing 3 to 5 gives "Title.ReleaseCount <5->3>". If
                    // validation cancels, the command is dropped and nothing is appended.
                    MeasurementCommand c = new MeasurementCommand(string.Format("{0}.ReleaseCount <{1}->{2}>", Title, value, _releaseCount), Namespace);
                    if (OnReleaseCountValidating(value))
                    {
                        c.PreValue = _releaseCount;
                        c.SetValue = value;
                        // The undo and redo delegates repeat the same changing, assign, changed
                        // sequence as the direct set below, so listeners see identical
                        // notifications whichever way the value changes.
                        c.UndoAction =
                            delegate(object preVal)
                            {
                                OnBeforeReleaseCountChanged();
                                _releaseCount = (Int32)preVal;
                                OnReleaseCountChanged();
                            };
                        c.RedoAction =
                            delegate(object setVal)
                            {
                                OnBeforeReleaseCountChanged();
                                _releaseCount = (Int32)setVal;
                                OnReleaseCountChanged();
                            };
                        // Order matters: the changing notification goes out while the old value is
                        // still stored, the changed notification after the new one is stored, and
                        // the command is appended only after the change has been applied and
                        // announced.
                        OnBeforeReleaseCountChanged();
                        _releaseCount = value;
                        OnReleaseCountChanged();
                        UndoRedoManager.Instance.Append(c);
                    }
                }
            }
        }
        /// <summary>
        /// Occurs when property ReleaseCount has new value given.
        /// </summary>
        protected internal virtual Boolean OnReleaseCountValidating(Int32 value)
        {
            // Every ReleaseCountValidating subscriber receives the same args object, so the Cancel
            // value left after the last subscriber decides whether the setter proceeds.
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            if (ReleaseCountValidating != null)
            {
                ReleaseCountValidating(this, e);
            }
            return !e.Cancel;
        }
        /// <summary>
        /// Raised when property ReleaseCount is validating.
        /// </summary>
        public event EventHandler<ValidatingEventArgs> ReleaseCountValidating;
        /// <summary>
        /// Occurs before property ReleaseCount gets a new value.
        /// </summary>
        protected internal virtual void OnBeforeReleaseCountChanged()
        {
            this.RaisePropertyChanging("ReleaseCount");
        }
        /// <summary>
        /// Raised after property ReleaseCount changed its value.
        /// </summary>
        public event EventHandler ReleaseCountChanged;
        /// <summary>
        /// Occurs when property ReleaseCount has got a new value.
        /// </summary>
        protected internal virtual void OnReleaseCountChanged()
        {
            // The typed ReleaseCountChanged event fires before the general property-changed
            // notification.
            if (ReleaseCountChanged != null)
            {
                ReleaseCountChanged(this, EventArgs.Empty);
            }
            this.RaisePropertyChanged("ReleaseCount", true);
        }
        #endregion
        #region ReleaseTime property
        /// <summary>
        /// Gets or sets the ReleaseTime.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ResourceCategory("Misc", null)]
        public Int64 ReleaseTime
        {
            get { return _releaseTime; }
            set
            {
                // ReleaseTime is also the timestamp sent with every FindData request, but changing
                // it does not touch ValueDict, so values cached for earlier lookups stay in place.
                if (_releaseTime != value)
                {
                    // Same command pattern as ReleaseCount with Int64 values; changing 100 to 200
                    // gives "Title.ReleaseTime <200->100>".
                    MeasurementCommand c = new MeasurementCommand(string.Format("{0}.ReleaseTime <{1}->{2}>", Title, value, _releaseTime), Namespace);
                    if (OnReleaseTimeValidating(value))
                    {
                        c.PreValue = _releaseTime;
                        c.SetValue = value;
                        c.UndoAction =
                            delegate(object preVal)
                            {
                                OnBeforeReleaseTimeChanged();
                                _releaseTime = (Int64)preVal;
                                OnReleaseTimeChanged();
                            };
                        c.RedoAction =
                            delegate(object setVal)
                            {
                                OnBeforeReleaseTimeChanged();
                                _releaseTime = (Int64)setVal;
                                OnReleaseTimeChanged();
                            };
                        OnBeforeReleaseTimeChanged();
                        _releaseTime = value;
                        OnReleaseTimeChanged();
                        UndoRedoManager.Instance.Append(c);
                    }
                }
            }
        }
        /// <summary>
        /// Occurs when property ReleaseTime has new value given.
        /// </summary>
        protected internal virtual Boolean OnReleaseTimeValidating(Int64 value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            if (ReleaseTimeValidating != null)
            {
                ReleaseTimeValidating(this, e);
            }
            return !e.Cancel;
        }
        /// <summary>
        /// Raised when property ReleaseTime is validating.
        /// </summary>
        public event EventHandler<ValidatingEventArgs> ReleaseTimeValidating;
        /// <summary>
        /// Occurs before property ReleaseTime gets a new value.
        /// </summary>
        protected internal virtual void OnBeforeReleaseTimeChanged()
        {
            this.RaisePropertyChanging("ReleaseTime");
        }
        /// <summary>
        /// Raised after property ReleaseTime changed its value.
        /// </summary>
        public event EventHandler ReleaseTimeChanged;
        /// <summary>
        /// Occurs when property ReleaseTime has got a new value.
        /// </summary>
        protected internal virtual void OnReleaseTimeChanged()
        {
            if (ReleaseTimeChanged != null)
            {
                ReleaseTimeChanged(this, EventArgs.Empty);
            }
            this.RaisePropertyChanged("ReleaseTime", true);
        }
        #endregion
        #region ImageSize property
        /// <summary>
        /// Gets the ImageSize.
        /// </summary>
        [XmlIgnore()]
        [RefreshProperties(RefreshProperties.All)]
        [Browsable(false), ReadOnly(false)]
        [ResourceCategory("Common", null)]
        [ResourceDisplayName("TriggerReleaseInfo.ImageSize", null)]
        [ResourceDescription("TriggerReleaseInfo.ImageSize", null)]
        public Int32 ImageSize
        {
            get { return imageSize; }
            // The setter is internal, so outside this assembly the thumbnail size is read-only,
            // yet each change is still recorded as an undoable command.
            internal set
            {
                if (imageSize != value)
                {
                    MeasurementCommand c = new MeasurementCommand(string.Format("{0}.ImageSize <{1}->{2}>", Title, value, imageSize), Namespace);
                    if (OnImageSizeValidating(value))
                    {
                        c.PreValue = imageSize;
                        c.SetValue = value;
                        c.UndoAction =
                            delegate(object preVal)
                            {
                                OnBeforeImageSizeChanged();
                                imageSize = (Int32)preVal;
                                OnImageSizeChanged();
                            };
                        c.RedoAction =
                            delegate(object setVal)
                            {
                                OnBeforeImageSizeChanged();
                                imageSize = (Int32)setVal;
                                OnImageSizeChanged();
                            };
                        OnBeforeImageSizeChanged();
                        imageSize = value;
                        OnImageSizeChanged();
                        UndoRedoManager.Instance.Append(c);
                    }
                }
            }
        }

        /// <summary>
        /// Occurs when property ImageSize has new value given.
        /// </summary>
        protected internal virtual Boolean OnImageSizeValidating(Int32 value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            // Cancel is reset explicitly before the handlers run, so with no ImageSizeValidating
            // subscriber the change always proceeds.
            e.Cancel = false;
            if (ImageSizeValidating != null)
            {
                ImageSizeValidating(this, e);
            }
            return !e.Cancel;
        }
        /// <summary>
        /// Raised when property ImageSize is validating.
        /// </summary>
        public event EventHandler<ValidatingEventArgs> ImageSizeValidating;
        /// <summary>
        /// Occurs before property ImageSize gets a new value.
        /// </summary>
        protected internal virtual void OnBeforeImageSizeChanged()
        {
            this.RaisePropertyChanging("ImageSize");
        }
        /// <summary>
        /// Raised after property ImageSize changed its value.
        /// </summary>
        public event EventHandler ImageSizeChanged;
        /// <summary>
        /// Occurs when property ImageSize has got a new value.
        /// </summary>
        protected internal virtual void OnImageSizeChanged()
        {
            // The thumbnail is rebuilt before any ImageSizeChanged subscriber runs, so handlers
            // find a thumbnail at the new size already in ImageCache when CreateThumbnail could
            // produce one; undo and redo rebuild it too.
            if (ContentValue != null)
            {
                CreateThumbnail();
            }
            if (ImageSizeChanged != null)
            {
                ImageSizeChanged(this, EventArgs.Empty);
            }
            // ImageSize and FolderPath pass false as the second argument here, where the other
            // properties pass true.
            this.RaisePropertyChanged("ImageSize", false);
        }
        #endregion
        #region FolderPath property
        /// <summary>
        /// Gets the FolderPath.
        /// </summary>
        [XmlIgnore()]
        [RefreshProperties(RefreshProperties.All)]
        [Browsable(false), ReadOnly(false)]
        [ResourceCategory("Common", null)]
        [ResourceDisplayName("TriggerReleaseInfo.FolderPath", null)]
        [ResourceDescription("TriggerReleaseInfo.FolderPath", null)]
        public String FolderPath
        {
            get { return folderPath; }
            internal set
            {
                // String comparison is by value, so reassigning an equal path does nothing; null
                // and empty count as different values.
                if (folderPath != value)
                {
                    MeasurementCommand c = new MeasurementCommand(string.Format("{0}.FolderPath <{1}->{2}>", Title, value, folderPath), Namespace);
                    if (OnFolderPathValidating(value))
                    {
                        c.PreValue = folderPath;
                        c.SetValue = value;
                        c.UndoAction =
                            delegate(object preVal)
                            {
                                OnBeforeFolderPathChanged();
                                folderPath = (String)preVal;
                                OnFolderPathChanged();
                            };
                        c.RedoAction =
                            delegate(object setVal)
                            {
                                OnBeforeFolderPathChanged();
                                folderPath = (String)setVal;
                                OnFolderPathChanged();
                            };
                        // The changing notification is sent only when a previous path existed; the
                        // first assignment from null raises just the changed notification, whereas
                        // undo and redo always raise both.
                        if (folderPath != null)
                        {
                            OnBeforeFolderPathChanged();
                        }
                        folderPath = value;
                        // Changing the folder does not rebuild the thumbnail; only ContentValue
                        // and ImageSize changes call CreateThumbnail.
                        OnFolderPathChanged();
                        UndoRedoManager.Instance.Append(c);
                    }
                }
            }
        }

        /// <summary>
        /// Occurs when property FolderPath has new value given.
        /// </summary>
        protected internal virtual Boolean OnFolderPathValidating(String value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            e.Cancel = false;
            if (FolderPathValidating != null)
            {
                FolderPathValidating(this, e);
            }
            return !e.Cancel;
        }
        /// <summary>
        /// Raised when property FolderPath is validating.
        /// </summary>
        public event EventHandler<ValidatingEventArgs> FolderPathValidating;
        /// <summary>
        /// Occurs before property FolderPath gets a new value.
        /// </summary>
        protected internal virtual void OnBeforeFolderPathChanged()
        {
            this.RaisePropertyChanging("FolderPath");
        }
        /// <summary>
        /// Raised after property FolderPath changed its value.
        /// </summary>
        public event EventHandler FolderPathChanged;
        /// <summary>
        /// Occurs when property FolderPath has got a new value.
        /// </summary>
        protected internal virtual void OnFolderPathChanged()
        {
            if (FolderPathChanged != null)
            {
                FolderPathChanged(this, EventArgs.Empty);
            }
            this.RaisePropertyChanged("FolderPath", false);
        }
        #endregion
        #region ContentValue property
        /// <summary>
        /// Gets or sets the ContentValue.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Browsable(true), ReadOnly(false)]
        [ResourceCategory("Common", null)]
        [ResourceDisplayName("TriggerReleaseInfo.ContentValue", null)]
        [ResourceDescription("TriggerReleaseInfo.ContentValue", null)]
        public String ContentValue
        {
            get { return _ContentValue; }
            set
            {
                if (_ContentValue != value)
                {
                    MeasurementCommand c = new MeasurementCommand(string.Format("{0}.ContentValue <{1}->{2}>", Title, value, _ContentValue), Namespace);
                    if (OnContentValueValidating(value))
                    {
                        c.PreValue = _ContentValue;
                        c.SetValue = value;
                        c.UndoAction =
                            delegate(object preVal)
                            {
                                OnBeforeContentValueChanged();
                                _ContentValue = (String)preVal;
                                OnContentValueChanged();
                            };
                        c.RedoAction =
                            delegate(object setVal)
                            {
                                OnBeforeContentValueChanged();
                                _ContentValue = (String)setVal;
                                OnContentValueChanged();
                            };
                        // As with FolderPath, an assignment from null skips the changing
                        // notification.
                        if (_ContentValue != null)
                        {
                            OnBeforeContentValueChanged();
                        }
                        _ContentValue = value;
                        OnContentValueChanged();
                        UndoRedoManager.Instance.Append(c);
                    }
                }
            }
        }

        /// <summary>
        /// Occurs when property ContentValue has new value given.
        /// </summary>
        protected internal virtual Boolean OnContentValueValidating(String value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            if (ContentValueValidating != null)
            {
                ContentValueValidating(this, e);
            }
            return !e.Cancel;
        }
        /// <summary>
        /// Raised when property ContentValue is validating.
        /// </summary>
        public event EventHandler<ValidatingEventArgs> ContentValueValidating;
        /// <summary>
        /// Occurs before property ContentValue gets a new value.
        /// </summary>
        protected internal virtual void OnBeforeContentValueChanged()
        {
            this.RaisePropertyChanging("ContentValue");
        }
        /// <summary>
        /// Raised after property ContentValue changed its value.
        /// </summary>
        public event EventHandler ContentValueChanged;
        /// <summary>
        /// Occurs when property ContentValue has got a new value.
        /// </summary>
        protected internal virtual void OnContentValueChanged()
        {
            if (ContentValueChanged != null)
            {
                ContentValueChanged(this, EventArgs.Empty);
            }
            this.RaisePropertyChanged("ContentValue", true);
            // Called after the notifications, so every change of the image path, including
            // clearing it, runs CreateThumbnail; an empty or extension-less path makes it return
            // at once.
            CreateThumbnail();
        }
        #endregion
        #region Visible property
        /// <summary>
        /// Gets or sets whether the trigger release info is visible.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Browsable(true), ReadOnly(false)]
        [ResourceCategory("Misc", null)]
        [ResourceDisplayName("TriggerReleaseInfo.Visible", null)]
        [ResourceDescription("TriggerReleaseInfo.Visible", null)]
        public Boolean Visible
        {
            get { return _visible; }
            set
            {
                if (_visible != value)
                {
                    MeasurementCommand c = new MeasurementCommand(string.Format("{0}.Visible <{1}->{2}>", Title, value, _visible), Namespace);
                    if (OnVisibleValidating(value))
                    {
                        c.PreValue = _visible;
                        c.SetValue = value;
                        c.UndoAction =
                            delegate(object preVal)
                            {
                                OnBeforeVisibleChanged();
                                _visible = (Boolean)preVal;
                                OnVisibleChanged();
                            };
                        c.RedoAction =
                            delegate(object setVal)
                            {
                                OnBeforeVisibleChanged();
                                _visible = (Boolean)setVal;
                                OnVisibleChanged();
                            };
                        OnBeforeVisibleChanged();
                        _visible = value;
                        OnVisibleChanged();
                        UndoRedoManager.Instance.Append(c);
                    }
                }
            }
        }
        /// <summary>
        /// Occurs when property Visible has new value given.
        /// </summary>
        protected internal virtual Boolean OnVisibleValidating(Boolean value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            if (VisibleValidating != null)
            {
                VisibleValidating(this, e);
            }
            return !e.Cancel;
        }
        /// <summary>
        /// Raised when property Visible is validating.
        /// </summary>
        public event EventHandler<ValidatingEventArgs> VisibleValidating;
        /// <summary>
        /// Occurs before property Visible gets a new value.
        /// </summary>
        protected internal virtual void OnBeforeVisibleChanged()
        {
            this.RaisePropertyChanging("Visible");
        }
        /// <summary>
        /// Raised after property Visible changed its value.
        /// </summary>
        public event EventHandler VisibleChanged;
        /// <summary>
        /// Occurs when property Visible has got a new value.
        /// </summary>
        protected internal virtual void OnVisibleChanged()
        {
            if (VisibleChanged != null)
            {
                VisibleChanged(this, EventArgs.Empty);
            }
            this.RaisePropertyChanged("Visible", true);
        }
        #endregion
        #region Highlight property
        /// <summary>
        /// Backing store for Highlight.
        /// </summary>
        private Boolean _Highlight;
        /// <summary>
        /// Gets or sets the Highlight.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Browsable(false), ReadOnly(false)]
        [Visible(false)]
        public Boolean Highlight
        {
            get
            {
                return _Highlight;
            }
            set
            {
                // Hidden from the property grid, yet changes still pass validation and are
                // undoable like the visible properties.
                if (_Highlight != value)
                {
                    MeasurementCommand c = new MeasurementCommand(string.Format("{0}.Highlight <{1}->{2}>", Title, value, _Highlight), Namespace);
                    if (OnHighlightValidating(value))
                    {
                        c.PreValue = _Highlight;
                        c.SetValue = value;
                        c.UndoAction =
                            delegate(Object preVal)
                            {
                                OnBeforeHighlightChanged();
                                _Highlight = (Boolean)preVal;
                                OnHighlightChanged();
                            };
                        c.RedoAction =
                            delegate(Object setVal)
                            {
                                OnBeforeHighlightChanged();
                                _Highlight = (Boolean)setVal;
                                OnHighlightChanged();
                            };
                        OnBeforeHighlightChanged();
                        _Highlight = value;
                        OnHighlightChanged();
                        UndoRedoManager.Instance.Append(c);
                    }
                }
            }
        }


        /// <summary>
        /// Occurs when property Highlight has new value given.
        /// </summary>
        protected internal virtual Boolean OnHighlightValidating(Boolean value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            if (HighlightValidating != null)
            {
                HighlightValidating(this, e);
            }
            return !e.Cancel;
        }
        /// <summary>
        /// Raised when property Highlight is validating.
        /// </summary>
        public event EventHandler<ValidatingEventArgs> HighlightValidating;
        /// <summary>
        /// Occurs before property Highlight gets a new value.
        /// </summary>
        protected internal virtual void OnBeforeHighlightChanged()
        {
            this.RaisePropertyChanging("Highlight");
        }
        /// <summary>
        /// Raised after property Highlight changed its value.
        /// </summary>
        public event EventHandler HighlightChanged;
        /// <summary>
        /// Occurs when property Highlight has got a new value.
        /// </summary>
        protected internal virtual void OnHighlightChanged()
        {
            if (HighlightChanged != null)
            {
                HighlightChanged(this, EventArgs.Empty);
            }
            this.RaisePropertyChanged("Highlight", true);
        }
        #endregion
        #region AbsoluteContentValue
        /// <summary>
        /// absolute Bitmap
        /// </summary>
        [XmlIgnore()]
        public String AbsoluteContentValue
        {
            get
            {
                // When either the folder or the path is empty, the stored value is returned
                // unchanged and may be null; only when both are set is the combination resolved by
                // GetAbsolutePath.
                if (String.IsNullOrEmpty(folderPath) == true
                    || String.IsNullOrEmpty(ContentValue) == true)
                {
                    return ContentValue;
                }
                return GetAbsolutePath(FolderPath, ContentValue);
            }
        }
        #endregion
        #region Functions
        /// <summary>
        /// copy relevant property from given org
        /// </summary>
        protected override void _SetCopy(MeasurementMemberBase org)
        {
            // The base copy runs first; the type test means copying from any other
            // MeasurementMemberBase copies only base state.
            base._SetCopy(org);
            if (org is TriggerReleaseInfo)
            {
                TriggerReleaseInfo trigger = (TriggerReleaseInfo)org;
                // Count, time, image path and folder are written to backing fields, so they raise
                // no notifications, create no undo commands and do not rebuild the thumbnail.
                this._releaseCount = trigger.ReleaseCount;
                this._releaseTime = trigger.ReleaseTime;
                this._ContentValue = trigger.ContentValue;
                this.folderPath = trigger.FolderPath;
                // ImageSize goes through its setter after the path and folder have been copied, so
                // a differing size rebuilds the thumbnail for the copied image; Visible also goes
                // through its setter and is undoable, while Highlight is copied silently.
                this.ImageSize = trigger.ImageSize;
                this.Visible = trigger.Visible;
                this._Highlight = trigger.Highlight;
            }
        }
        /// <summary>
        /// Checking image from ImageCache 
        /// </summary>
        public Boolean ImageMissing()
        {
            try
            {
                // Reading ThumbnailFilename can create the Images/Thumbs directory; any exception
                // from it or from the cache is reported, and the image is then treated as missing.
                string thumbFile = ThumbnailFilename;
                if (ImageCache.Instance.Contains(thumbFile))
                {
                    return false;
                }
                // If only the full-size image is cached, one attempt is made to rebuild the
                // thumbnail, and it counts as found only if the thumbnail is in the cache
                // afterwards.
                if (ImageCache.Instance.Contains(AbsoluteContentValue))
                {
                    this.CreateThumbnail();
                    if (ImageCache.Instance.Contains(thumbFile))
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                Exception tEx = new Exception("Image missing \'" + AbsoluteContentValue + "\'.", ex);
                this.Errorhandler(tEx);
            }
            // Reached when neither image is cached, when the rebuild produced no thumbnail, or
            // after an exception; subscribers receive the absolute image path, which may be null
            // or empty.
            if (this.ImageMissingEvent != null)
            {
                ImageMissingEvent(this, AbsoluteContentValue);
            }
            return true;
        }
        /// <summary>
        /// Return Filename of thumb file.
        /// </summary>
        [XmlIgnore()]
        public String ThumbnailFilename
        {
            get
            {
                if (!String.IsNullOrEmpty(ContentValue))
                {
                    if (!String.IsNullOrEmpty(FolderPath))
                    {
                        // FolderPath "Proj" and ContentValue "pics/a.png" give
                        // "Proj/Images/Thumbs/a.png" with the platform separator; only the file
                        // name is kept, so same-named images in different subfolders map to one
                        // thumbnail path.
                        string thumbDir = System.IO.Path.Combine(FolderPath, "Images", "Thumbs");
                        if (!System.IO.Directory.Exists(thumbDir))
                        {
                            // The getter has a side effect: the thumbnail directory is created on
                            // first read, and any IO error propagates to the caller.
                            System.IO.Directory.CreateDirectory(thumbDir);
                        }
                        return System.IO.Path.Combine(thumbDir, System.IO.Path.GetFileName(ContentValue));
                    }
                    // Without a folder the key keeps the whole content path, so "a.png" gives
                    // "Thumb/a.png"; no directory is created for it.
                    return "Thumb/" + ContentValue;
                }
                return String.Empty;
            }
        }
        /// <summary>
        /// create thumbnail picture for any png/jpg/bmp picture given in contentValue
        /// </summary>
        private void CreateThumbnail()
        {
            // No thumbnail is made for an empty path or one without a file extension.
            if (String.IsNullOrEmpty(ContentValue) == true
                || String.IsNullOrEmpty(System.IO.Path.GetExtension(ContentValue)))
            {
                return;
            }
            string path = String.Empty;
            if (!String.IsNullOrEmpty(folderPath))
            {
                // With a folder, a missing source file ends the method silently, and Path.Combine
                // returns ContentValue itself when it is already rooted; without a folder, the
                // path is used as given and not checked for existence.
                path = System.IO.Path.Combine(folderPath, ContentValue);
                if (!System.IO.File.Exists(path))
                {
                    return;
                }
            }
            else
            {
                path = ContentValue;
            }
            string thumbFile = ThumbnailFilename;
            // An existing thumbnail whose width already equals ImageSize is kept, and only the
            // width is compared; this lookup runs outside the try block, so exceptions here reach
            // the caller.
            using (Image bitmap = ImageCache.Instance.GetImage(thumbFile))
            {
                if (bitmap != null)
                {
                    if (bitmap.Width == this.ImageSize)
                    {
                        return;
                    }
                }
            }
            // Failures loading the source or building the thumbnail are wrapped with the path and
            // passed to Errorhandler instead of propagating; C# requires the specific catch
            // clauses to come before catch (Exception).
            try
            {
                using (Image bitmap = ImageCache.Instance.GetImage(path))
                {
                    if (bitmap != null)
                    {
                        // GetThumbnailImage scales to an ImageSize x ImageSize square whatever the
                        // source aspect ratio; the abort callback always returns false, and the
                        // result replaces whatever ImageCache held under thumbFile.
                        ImageCache.Instance.RefreshImage(thumbFile, bitmap.GetThumbnailImage(this.ImageSize, this.ImageSize, delegate
                        {
                            return false;
                        }, IntPtr.Zero));
                    }
                }
            }
            catch (FileNotFoundException ex)
            {
                Exception tEx = new Exception("Trigger image not found \'" + path + "\'.", ex);
                this.Errorhandler(tEx);
            }
            catch (OutOfMemoryException ex)
            {
                Exception tEx = new Exception("Not enough memory to load trigger image \'" + path + "\'.", ex);
                this.Errorhandler(tEx);
            }
            catch (Exception ex)
            {
                Exception tEx = new Exception("Load trigger image \'" + path + "\' failed.", ex);
                this.Errorhandler(tEx);
            }
        }
        #endregion
        #region Overrides
        /// <summary>
        /// Returns string representation
        /// </summary>
        public override string ToString()
        {
            // Name "Trigger" with count 3 gives "Trigger_3 [...]", with ReleaseTime formatted by
            // DateToDMYHMSF inside the brackets.
            return String.Format("{0}_{1} [{2}]", Name, ReleaseCount, TimeNDateConversions.DateToDMYHMSF(ReleaseTime));
        }
        #endregion
        /// <summary>
        /// Values found through FindData, keyed by client channel; entries are only added or
        /// replaced here, never removed, and GetMemberValue accesses them under
        /// valueDictLockObject.
        /// </summary>
        private Dictionary<ClientChannel, object> ValueDict = new Dictionary<ClientChannel, object>();
        /// <summary>
        /// Recursion support lets a thread that already holds the lock enter it again, for example
        /// from a FindData handler that calls GetMemberValue on the same thread.
        /// </summary>
        protected readonly ReaderWriterLockSlim valueDictLockObject = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
        private ClientChannel getClientChannel(MeasurementMemberBase member)
        {
            // The pattern variables are statically typed, so each case calls the matching typed
            // overload rather than this one; cases are tried in order, and any other member yields
            // null.
            switch (member)
            {
                case Channel channel:
                    return this.getClientChannel(channel);
                case AcquisitionInterpreter interpreter:
                    return this.getClientChannel(interpreter);
                case Acquisition acquisition:
                    return this.getClientChannel(acquisition);
                default:
                    return null;
            }
        }
        private ClientChannel getClientChannel(Channel channel)
        {
            // Only the first AcquisitionInterpreter under the channel is used; if there is none,
            // null flows through the later overloads and the result is null.
            AcquisitionInterpreter interpreter = channel.FirstOrDefault<AcquisitionInterpreter>();
            return this.getClientChannel(interpreter);
        }
        private ClientChannel getClientChannel(AcquisitionInterpreter acquisitionInterpreter)
        {
            // Yields no client channel if the channel has no interpreter.
            Acquisition acquisition = acquisitionInterpreter?.Acquisition;
            return this.getClientChannel(acquisition);
        }
        private ClientChannel getClientChannel(Acquisition acquisition)
        {
            return acquisition?.ScopeClientChannel;
        }

        private bool _ContainsKey(ClientChannel clientChannel)
        {
            // Cached hits return without raising FindData; misses raise it on every call, because
            // a null result is not stored.
            if (this.ValueDict.ContainsKey(clientChannel))
            {
                return true;
            }
            // The request carries ReleaseTime, so a handler is asked for the value at this
            // trigger's release time.
            FindServerDataArgs findServerDataArgs = new FindServerDataArgs(clientChannel, ReleaseTime);
            this.FindData?.Invoke(this, findServerDataArgs);
            if (findServerDataArgs.Data != null)
            {
                // An existing entry for the reported channel is replaced.
                this.ValueDict[findServerDataArgs.DataRelatedClientChannel] = findServerDataArgs.Data;
                // The handler may report data for a channel other than the requested one; it is
                // cached under that channel, and the result is true only if the requested channel
                // now has an entry.
                return this.ValueDict.ContainsKey(clientChannel);
            }
            return false;
        }

        private object getSequenceData(ChartLayer chartLayer, Sequence sequence)
        {
            // Chart-layer data is never cached: FindData is raised on every call, the sequence may
            // be null, and the result is null when no handler sets Data.
            FindChartLayerDataArgs findChartLayerDataArgs = new FindChartLayerDataArgs(chartLayer, sequence, ReleaseTime);
            this.FindData?.Invoke(this, findChartLayerDataArgs);
            return findChartLayerDataArgs.Data;
        }

        public object GetSubInterpreterValue(MeasurementMemberBase member, AcquisitionInterpreter subAcquisitionInterpreter)
        {
            // A chart layer paired with a sequence acquisition goes straight to the chart-layer
            // request; any other combination looks up the interpreter itself through
            // GetMemberValue. subAcquisitionInterpreter must not be null, since its Acquisition is
            // read unconditionally.
            if (member is ChartLayer chartLayer && subAcquisitionInterpreter.Acquisition is Sequence sequence)
            {
                return this.getSequenceData(chartLayer, sequence);
            }
            return this.GetMemberValue(subAcquisitionInterpreter);
        }
        public object GetMemberValue(MeasurementMemberBase member)
        {
            if (member is ChartLayer chartLayer)
            {
                // The sequence comes from the first RefDataCollector's first
                // AcquisitionInterpreter; a missing collector or interpreter, or an acquisition
                // that is not a Sequence, passes null. This path skips the lock and ValueDict.
                AcquisitionInterpreter interpreter = chartLayer.FirstOrDefault<RefDataCollector>()?.FirstOrDefault<AcquisitionInterpreter>();
                return this.getSequenceData(chartLayer, interpreter?.Acquisition as Sequence);
            }
            //try to find the client channel related to member
            if (this.valueDictLockObject.TryEnterWriteLock(1000))
            {
                try
                {
                    ClientChannel clientChannel = this.getClientChannel(member);
                    if (clientChannel != null && this._ContainsKey(clientChannel))
                    {
                        return ValueDict[clientChannel];
                    }

                }
                finally
                {
                    this.valueDictLockObject.ExitWriteLock();
                }
            }
            // Also reached when the member resolves to no client channel or FindData supplied
            // nothing for it.
            return null;
        }
    }
}
