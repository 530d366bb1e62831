/*
 * Abstract view model for a scope timeline that keeps two picture strips: a background strip
 * (Images) spread across the visible time range, and a nine-slot magnifier strip in PosViewerVM
 * centred on the image marker's time position. It subscribes to events of the assigned ScopeMember
 * and ImageMarker and rebuilds either strip when the project state, live mode, acquisition,
 * picture amount or position change. In live mode, frames from UpdateImage and UpdateOverviewImage
 * are appended to both strips one at a time. A full background rebuild is delayed through a 250 ms
 * one-shot timer and runs _UpdateImages on a timer thread. The collections are guarded by lock
 * objects that are also registered with WPF collection synchronization.
 */
namespace TwinCAT.Measurement.Scope.Control
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Timers;
    using System.Windows.Data;
    using System.Windows.Media;
    using TwinCAT.Measurement.ControlBaseModels;
    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Measurement.Scope.API.Model;
    using TwinCAT.Scope2.Communications;

    /// <summary>
    /// Derived classes supply the record bounds, the visible range (PositionAbsolute plus
    /// DisplayWidth), RecalcPosition and _MoveToPosition; this base class turns those values into
    /// labels and pictures.
    /// </summary>
    public abstract class TimeLineVM : ModelBase, IDisposable
    {
        /// <summary>
        /// Threshold for live magnifier frames: a frame is taken only when its timestamp plus the
        /// magnifier step exceeds this value, which then moves forward by that step.
        /// </summary>
        private long nextMagnifierPictureTime;
        /// <summary>
        /// Time slot where the next background picture belongs; _UpdateImages resets it to the
        /// later of PositionAbsolute and RecordStartTime, and each placed picture advances it by
        /// CalcImageTimeDifference.
        /// </summary>
        private long nextBackgroundPictureTime;
        /// <summary>
        /// Created on demand by _UpdateImagesAsync and disposed and set to null by its own Elapsed
        /// handler; every access happens under lockTimer.
        /// </summary>
        internal Timer UpdateImageTimer;
        internal bool ShowAllInBackground;
        /// <summary>
        /// Background images that have a timestamp but no picture yet; Images_CollectionChanged
        /// keeps this list in step with Images, and _updateBackgroundImages fills these entries
        /// when a matching live frame arrives.
        /// </summary>
        private List<ImageModel> missingImages;

        /// <summary>
        /// The steps run in this order so that PosViewerVM exists before any handler touches it,
        /// and LabelAmount is 2 before the ScopeMember setter calls _UpdateTimeLabels. The
        /// ScopeMember assignment clears Images before missingImages exists, which the null check
        /// in the Reset branch of Images_CollectionChanged covers.
        /// </summary>
        public TimeLineVM(MeasurementMemberBase scopeMember)
        {
            this.PosViewerVM = new PositionViewerVM()
            {
                VisiblePictures = 5,
            };

            this.TimeLabels = new ObservableCollection<string>();
            this.Images = new ObservableCollection<ImageModel>();

            // The timer thread and the marker events change these collections off the UI thread;
            // WPF bindings read them safely only while writers hold the same lock objects.
            BindingOperations.EnableCollectionSynchronization(this.TimeLabels, this._TimeLabelsLock);
            BindingOperations.EnableCollectionSynchronization(this.Images, this._ImagesLock);

            this.LabelAmount = 2;

            this.ScopeMember = scopeMember;

            this.missingImages = new List<ImageModel>();
        }

        #region Properties

        /// <summary>
        /// Held by _UpdateTimeLabels while it rewrites TimeLabels.
        /// </summary>
        protected object _TimeLabelsLock = new object();

        /// <summary>
        /// Guards Images, missingImages and nextBackgroundPictureTime during rebuilds, live
        /// inserts, clearing and disposal.
        /// </summary>
        private object _ImagesLock = new object();

        /// <summary>
        /// Serializes changes to the magnifier strip between _UpdateViewerImages and the live
        /// insert path in ImageMarker_UpdateImage.
        /// </summary>
        private object _UpdatePosViewerLock = new object();

        /// <summary>
        /// False while no marker is assigned, so every live-only path is skipped until one is set.
        /// </summary>
        protected bool IsLive
        {
            get { return this.ImageMarker != null && this.ImageMarker.Live; }
        }
        protected abstract long RecordStartTime
        {
            get;
        }

        protected abstract long RecordEndTime
        {
            get;
        }

        /// <summary>
        /// Length of the visible range in the same units as timestamps; divided to get the label
        /// and picture spacing, and must be above zero for labels to be built.
        /// </summary>
        public abstract long DisplayWidth
        {
            get;
        }

        /// <summary>
        /// Start of the visible range; _UpdateTimeLabels turns it into a date with
        /// DateTime.FromFileTime, and labels are built only when it is zero or more.
        /// </summary>
        public abstract long PositionAbsolute
        {
            get;
        }

        bool _Loading;
        /// <summary>
        /// True while _UpdateImages runs; its finally block resets it even when the rebuild returns
        /// early or throws.
        /// </summary>
        public bool Loading
        {
            get { return this._Loading; }
            set
            {
                if (this._Loading != value)
                {
                    this._Loading = value;
                    this.LoadingChanged();
                }
            }
        }
        void LoadingChanged()
        {
            this.RaisePropertyChanged("Loading");
        }

        Brush _TextColor;
        public Brush TextColor
        {
            get { return this._TextColor; }
            set
            {
                if (this._TextColor != value)
                {
                    this._TextColor = value;
                    this.TextColorChanged();
                }
            }
        }
        public void TextColorChanged()
        {
            this.RaisePropertyChanged("TextColor");
        }

        MeasurementMemberBase _ScopeMember;
        /// <summary>
        /// The old member is unhooked before the swap; assigning null, as Dispose does, still runs
        /// OnScopeMemberChanged, which clears the strips and schedules a rebuild.
        /// </summary>
        public MeasurementMemberBase ScopeMember
        {
            get { return this._ScopeMember; }
            set
            {
                if (this._ScopeMember != value)
                {
                    if (this._ScopeMember != null)
                    {
                        this.OnBeforeScopeMemberChanged();
                    }
                    this._ScopeMember = value;

                    this.OnScopeMemberChanged();
                }
            }
        }

        internal event EventHandler RefreshPictureAmount;
        internal event EventHandler RefreshLabelAmount;

        public event EventHandler BeforeScopeMemberChanged;

        public event EventHandler ScopeMemberChanged;

        /// <summary>
        /// Runs only while the old member is still assigned, so listeners see the outgoing member
        /// and the handler is detached from it.
        /// </summary>
        protected virtual void OnBeforeScopeMemberChanged()
        {
            this.BeforeScopeMemberChanged?.Invoke(this, EventArgs.Empty);
            this.ScopeMember.ProjectStateChanged -= this.ScopeMember_ProjectStateChanged;
        }

        /// <summary>
        /// Refreshes everything for the new member: time labels first, then a full magnifier
        /// rebuild that ignores live state, and finally a cleared background strip whose rebuild
        /// waits for the timer.
        /// </summary>
        protected virtual void OnScopeMemberChanged()
        {
            this.ScopeMemberChanged?.Invoke(this, EventArgs.Empty);

            if (this.ScopeMember != null)
            {
                this.ScopeMember.ProjectStateChanged += this.ScopeMember_ProjectStateChanged;
            }

            this._UpdateTimeLabels();

            // Emptying the magnifier first leaves _UpdateViewerImages no current image to keep, so
            // all nine slots are fetched again.
            this.PosViewerVM.ClearImages();
            this._UpdateViewerImages(true);

            this.ClearImages();
            this._UpdateImagesAsync();
        }

        ImageMarker _ImageMarker;
        /// <summary>
        /// Same swap pattern as ScopeMember: handlers leave the old marker before the new one is
        /// stored and hooked.
        /// </summary>
        public ImageMarker ImageMarker
        {
            get { return this._ImageMarker; }
            set
            {
                if (this._ImageMarker != value)
                {
                    if (this._ImageMarker != null)
                    {
                        this.OnBeforeImageMarkerChanged();
                    }
                    this._ImageMarker = value;

                    this.OnImageMarkerChanged();
                }
            }
        }

        public event EventHandler BeforeImageMarkerChanged;

        public event EventHandler ImageMarkerChanged;

        /// <summary>
        /// Detaches every handler attached in OnImageMarkerChanged; the style and acquisition
        /// handlers are detached only if those objects exist at this moment.
        /// </summary>
        protected virtual void OnBeforeImageMarkerChanged()
        {
            this.BeforeImageMarkerChanged?.Invoke(this, EventArgs.Empty);
            this._ImageMarker.UpdateImage -= this.ImageMarker_UpdateImage;
            this._ImageMarker.UpdateOverviewImage -= this.ImageMarker_UpdateOverviewImage;
            this._ImageMarker.ImageAcquisitionChanged -= this.ImageMarker_ImageAcquisitionChanged;
            this._ImageMarker.TimePositionChanged -= this.ImageMarker_TimePositionChanged;
            this.ImageMarker.LiveChanged -= this.ImageMarker_LiveChanged;
            this.ImageMarker.BeforeImageAcquisitionChanged -= this.ImageMarker_BeforeImageAcquisitionChanged;
            if (this.ImageMarker.ImageStreamStyle != null)
            {
                this.ImageMarker.ImageStreamStyle.DisplayColorChanged -= this.ImageMarker_MagnifierColorChanged;
                this.ImageMarker.ImageStreamStyle.MagnifierPictureAmountChanged -= this.ImageStreamStyle_MagnifierPictureAmountChanged;
            }
            if (this.ImageMarker.ImageAcquisition != null)
            {
                this.ImageMarker.ImageAcquisition.BaseSampleTimeChanged -= this.ImageAcquisition_BaseSampleTimeChanged;
            }
        }

        /// <summary>
        /// After hooking the marker, the style's colour and picture count are copied into the
        /// magnifier, the position is recalculated and the magnifier is rebuilt even in live mode;
        /// live mode also blocks manual moving in the magnifier.
        /// </summary>
        protected virtual void OnImageMarkerChanged()
        {
            this.ImageMarkerChanged?.Invoke(this, EventArgs.Empty);

            if (this.ImageMarker != null)
            {
                this.ImageMarker.UpdateImage += this.ImageMarker_UpdateImage;
                this.ImageMarker.UpdateOverviewImage += this.ImageMarker_UpdateOverviewImage;
                this.ImageMarker.ImageAcquisitionChanged += this.ImageMarker_ImageAcquisitionChanged;
                this.ImageMarker.TimePositionChanged += this.ImageMarker_TimePositionChanged;
                this.ImageMarker.LiveChanged += this.ImageMarker_LiveChanged;
                this.ImageMarker.BeforeImageAcquisitionChanged += this.ImageMarker_BeforeImageAcquisitionChanged;
                if (this.ImageMarker.ImageStreamStyle != null)
                {
                    this.ImageMarker.ImageStreamStyle.DisplayColorChanged += this.ImageMarker_MagnifierColorChanged;
                    this.ImageMarker.ImageStreamStyle.MagnifierPictureAmountChanged += this.ImageStreamStyle_MagnifierPictureAmountChanged;
                }
                if (this.ImageMarker.ImageAcquisition != null)
                {
                    this.ImageMarker.ImageAcquisition.BaseSampleTimeChanged += this.ImageAcquisition_BaseSampleTimeChanged;
                }

                this.refreshMagnifierColor();
                this.refreshVisiblePictures();
                this.RecalcPosition();
                this._UpdateViewerImages(true);
                if (this.PosViewerVM != null)
                {
                    this.PosViewerVM.MovingBlocked = this.ImageMarker.Live;
                }
            }
        }

        /// <summary>
        /// Called before every magnifier rebuild and after each marker time change so that Position
        /// follows the marker.
        /// </summary>
        protected abstract void RecalcPosition();

        double _Position;
        /// <summary>
        /// Only derived classes and MoveToPosition set this; a change raises PropertyChanged once.
        /// </summary>
        public double Position
        {
            get { return this._Position; }
            protected set
            {
                if (this._Position != value)
                {
                    this._Position = value;
                    this.PositionChanged();
                }
            }
        }
        protected virtual void PositionChanged()
        {
            this.RaisePropertyChanged("Position");
        }

        int _LabelAmount;
        /// <summary>
        /// Values below 2 are ignored because _UpdateTimeLabels divides by LabelAmount - 1. For
        /// example DisplayWidth 100,000,000 with 5 labels gives a step of 25,000,000 between
        /// labels.
        /// </summary>
        public int LabelAmount
        {
            get { return this._LabelAmount; }
            set
            {
                if (this._LabelAmount != value && value >= 2)
                {
                    this._LabelAmount = value;
                    this.LabelAmountChanged();
                }
            }
        }
        public void LabelAmountChanged()
        {
            this.RaisePropertyChanged("LabelAmount");
            this._UpdateTimeLabels();
        }

        int _PictureAmount;
        /// <summary>
        /// Each change schedules a delayed background rebuild rather than rebuilding at once.
        /// </summary>
        public int PictureAmount
        {
            get { return this._PictureAmount; }
            set
            {
                if (this._PictureAmount != value)
                {
                    this._PictureAmount = value;
                    this.PictureAmountChanged();
                }
            }
        }
        public void PictureAmountChanged()
        {
            this.RaisePropertyChanged("PictureAmount");
            this._UpdateImagesAsync();
        }

        ObservableCollection<ImageModel> _Images;
        public ObservableCollection<ImageModel> Images
        {
            get { return this._Images; }
            set
            {
                if (this._Images != value)
                {
                    this._Images = value;
                    this.ImagesChanged();
                }
            }
        }
        /// <summary>
        /// Subscribes the new collection so missingImages tracks its placeholders.
        /// </summary>
        public void ImagesChanged()
        {
            this.RaisePropertyChanged("Images");
            if (this.Images != null)
            {
                this.Images.CollectionChanged += this.Images_CollectionChanged;
            }
        }
        /// <summary>
        /// Adds without picture bytes become entries in missingImages; removed items lose their
        /// click handler and their missing entry; a Reset empties the list. Replace and Move change
        /// nothing.
        /// </summary>
        private void Images_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    foreach (ImageModel item in e.NewItems)
                    {
                        if (item.ImageBytes == null)
                        {
                            this.missingImages.Add(item);
                        }
                    }
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    foreach (ImageModel item in e.OldItems)
                    {
                        item.IsClicked -= this.ImageModel_IsClicked;
                        if (this.missingImages.Contains(item))
                        {
                            this.missingImages.Remove(item);
                        }
                    }
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    if (this.missingImages != null)
                    {
                        this.missingImages.Clear();
                    }
                    break;

                case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
                default:
                    break;
            }
        }

        ObservableCollection<string> _TimeLabels;
        public ObservableCollection<string> TimeLabels
        {
            get { return this._TimeLabels; }
            set
            {
                if (this._TimeLabels != value)
                {
                    this._TimeLabels = value;
                    this.TimeLabelsChanged();
                }
            }
        }
        public void TimeLabelsChanged()
        {
            this.RaisePropertyChanged("TimeLabels");
        }

        /// <summary>
        /// Setter moves the VisiblePicturesChanged and UpdatePosition subscriptions from the old
        /// magnifier to the new one.
        /// </summary>
        PositionViewerVM _PosViewerVM;
        public PositionViewerVM PosViewerVM
        {
            get { return this._PosViewerVM; }
            set
            {
                if (this._PosViewerVM != value)
                {
                    if (this._PosViewerVM != null)
                    {
                        this.BeforePosViewerVMChanged();
                    }

                    this._PosViewerVM = value;
                    this.PosViewerVMChanged();
                }
            }
        }
        protected virtual void BeforePosViewerVMChanged()
        {
            this.PosViewerVM.VisiblePicturesChanged -= this.PosViewerVM_VisiblePicturesChanged;
            this.PosViewerVM.UpdatePosition -= this.PosViewerVM_UpdatePosition;
        }
        /// <summary>
        /// Hooks the new magnifier and copies live blocking, magnifier colour and visible picture
        /// count into it from the current marker and style.
        /// </summary>
        protected virtual void PosViewerVMChanged()
        {
            this.RaisePropertyChanged("PosViewerVM");
            this.PosViewerVM.VisiblePicturesChanged += this.PosViewerVM_VisiblePicturesChanged;
            this.PosViewerVM.UpdatePosition += this.PosViewerVM_UpdatePosition;
            if (this.ImageMarker != null)
            {
                this.PosViewerVM.MovingBlocked = this.ImageMarker.Live;
            }

            this.refreshMagnifierColor();
            this.refreshVisiblePictures();
        }

        /// <summary>
        /// The magnifier reports a requested timestamp, which the derived class applies.
        /// </summary>
        protected void PosViewerVM_UpdatePosition(object sender, long e)
        {
            this._MoveToPosition(e);
        }

        protected abstract void _MoveToPosition(long timeStamp);

        /// <summary>
        /// Writes the magnifier's picture count back into the stream style; the reverse path is
        /// ImageStreamStyle_MagnifierPictureAmountChanged.
        /// </summary>
        private void PosViewerVM_VisiblePicturesChanged(object sender, EventArgs e)
        {
            if (this.ImageMarker != null && this.ImageMarker.ImageStreamStyle != null)
            {
                this.ImageMarker.ImageStreamStyle.MagnifierPictureAmount = this.PosViewerVM.VisiblePictures;
            }
        }

        /// <summary>
        /// Set when live mode turns on so that the next marker time change rebuilds the magnifier
        /// once despite live mode; that handler then clears it.
        /// </summary>
        private bool isLiveAgainChanged;
        /// <summary>
        /// Events from any sender that is not an ImageMarker are ignored.
        /// </summary>
        protected void ImageMarker_TimePositionChanged(object sender, EventArgs e)
        {
            if (sender is ImageMarker)
            {
                this._UpdateViewerImages(this.isLiveAgainChanged);
                this.isLiveAgainChanged = false;
                this.RecalcPosition();
            }
        }

        private void ImageMarker_MagnifierColorChanged(object sender, EventArgs e)
        {
            this.refreshMagnifierColor();
        }

        private void ImageStreamStyle_MagnifierPictureAmountChanged(object sender, EventArgs e)
        {
            this.refreshVisiblePictures();
        }

        /// <summary>
        /// Leaving live mode rebuilds the magnifier at once and the background after the timer;
        /// entering live mode empties the magnifier, defers its rebuild to the next time change and
        /// schedules a background rebuild.
        /// </summary>
        private void ImageMarker_LiveChanged(object sender, EventArgs e)
        {
            this.PosViewerVM.MovingBlocked = this.ImageMarker.Live;
            this.PosViewerVM.ClearImages();
            if (this.ImageMarker.Live)
            {
                this.isLiveAgainChanged = true;
                this._UpdateImagesAsync();
            }
            else
            {
                this._UpdateImagesAsync();
                this._UpdateViewerImages(true);
            }
        }

        /// <summary>
        /// Hooks the new acquisition's sample-time event, whose old handler was removed in
        /// ImageMarker_BeforeImageAcquisitionChanged, asks the host for a new picture amount and
        /// rebuilds both strips.
        /// </summary>
        protected void ImageMarker_ImageAcquisitionChanged(object sender, EventArgs e)
        {
            ImageMarker marker = sender as ImageMarker;
            if (marker != null)
            {
                if (marker.ImageAcquisition != null)
                {
                    marker.ImageAcquisition.BaseSampleTimeChanged += this.ImageAcquisition_BaseSampleTimeChanged;
                }
                this.RaiseRefreshPictureAmount();
                this._UpdateImagesAsync();
                this._UpdateViewerImages(true);
            }
        }

        /// <summary>
        /// Live frames enter the background strip only in live mode, once the slot time has reached
        /// the record start, with more than two pictures, and when no image with the same timestamp
        /// is present, so repeated frames are dropped.
        /// </summary>
        private bool canUpdateBackgroundImages(BitmapArgs bitArgs)
        {
            if (!this.IsLive)
            {
                return false;
            }

            return this.nextBackgroundPictureTime >= this.RecordStartTime
                         && this.PictureAmount > 2
                         && this.ScopeMember != null
                         && bitArgs != null
                         && !this.Images.Any(x => x.TimeStamp == bitArgs.Timestamp);
        }

        private void updateBackgroundImages(BitmapArgs bitArgs)
        {
            if (this.canUpdateBackgroundImages(bitArgs))
            {
                this._updateBackgroundImages(bitArgs);
            }
        }

        /// <summary>
        /// Fills the strip up to the frame time, places the frame, then trims the oldest pictures.
        /// Example: step 2, next slot 10, frame at 15 adds timestamp-only images at 10 and 12, then
        /// the frame at 15, leaving the next slot at 16. Exceptions are swallowed so a bad frame
        /// cannot break the event source.
        /// </summary>
        private void _updateBackgroundImages(BitmapArgs bitArgs)
        {
            try
            {
                lock (this._ImagesLock)
                {
                    var counter = this.CalcImageTimeDifference();
                    // Gap filling runs only when the slot lies strictly after the record start.
                    if (this.nextBackgroundPictureTime > this.RecordStartTime)
                    {
                        while (this.nextBackgroundPictureTime + counter < bitArgs.Timestamp)
                        {
                            this.Images.Add(new ImageModel(this.nextBackgroundPictureTime));
                            this.nextBackgroundPictureTime += counter;
                        }
                    }
                    // A frame earlier than the next slot does not add a picture; it fills the
                    // latest missing image at or before its timestamp, which takes the frame's
                    // picture and timestamp.
                    if (this.nextBackgroundPictureTime <= bitArgs.Timestamp)
                    {
                        ImageModel insImage = new ImageModel(bitArgs.ByteImage, bitArgs.Timestamp);
                        insImage.IsClicked += this.ImageModel_IsClicked;
                        this.Images.Add(insImage);
                        this.nextBackgroundPictureTime += counter;
                    }
                    else
                    {
                        ImageModel lastMissingImage = this.missingImages.LastOrDefault(x => x.TimeStamp <= bitArgs.Timestamp);
                        if (lastMissingImage != null)
                        {
                            this.missingImages.Remove(lastMissingImage);
                            lastMissingImage.UpdatePicture(bitArgs.ByteImage, bitArgs.Timestamp);
                            lastMissingImage.IsClicked += this.ImageModel_IsClicked;
                        }
                    }

                    if (this.ShowAllInBackground)
                    {
                        counter = this.ImageMarker.ImageAcquisition.SampleTime;
                    }
                    // Drops the oldest pictures until the count fits PictureAmount; the
                    // PictureAmount > 0 check stops this loop from emptying the strip when the
                    // amount is zero.
                    while (this.PictureAmount < this.Images.Count && this.PictureAmount > 0)
                    {
                        ImageModel first = this.Images.FirstOrDefault();
                        if (first != null)
                        {
                            first.IsClicked -= this.ImageModel_IsClicked;
                            this.Images.Remove(first);
                        }
                    }
                }
            }
            catch (Exception) { }
        }
        private void ImageMarker_UpdateOverviewImage(object sender, BitmapArgs bitArgs)
        {
            this.updateBackgroundImages(bitArgs);
        }

        /// <summary>
        /// Every frame feeds the background strip first, then, under the same conditions, may be
        /// placed in the centre slot of the magnifier.
        /// </summary>
        protected void ImageMarker_UpdateImage(object sender, BitmapArgs bitArgs)
        {
            this.updateBackgroundImages(bitArgs);

            try
            {
                if (this.ScopeMember != null && this.IsLive && bitArgs != null && this.PictureAmount > 2)
                {
                    lock (this._ImagesLock)
                    {
                        // The magnifier step is at least 10,000,000, raised to BaseSampleTime when
                        // that is larger, which limits how often live frames replace the magnifier
                        // picture.
                        long counter = 10000000;
                        if (this.ImageMarker.ImageAcquisition != null && (long)this.ImageMarker.ImageAcquisition.BaseSampleTime > counter)
                        {
                            counter = (long)this.ImageMarker.ImageAcquisition.BaseSampleTime;
                        }
                        if (bitArgs.Timestamp + counter > this.nextMagnifierPictureTime)
                        {
                            lock (this._UpdatePosViewerLock)
                            {
                                // Pads the magnifier with filler images so the centring steps
                                // below always work on exactly nine slots.
                                while (this.PosViewerVM.Images.Count < 9)
                                {
                                    this.PosViewerVM.InsertImage(new ImageModel(uint.MaxValue));
                                }
                                if (this.PosViewerVM.Images.Count == 9)
                                {
                                    ImageModel selectedImage = null;
                                    if (this.PosViewerVM.SelectedImage >= 0)
                                    {
                                        selectedImage = this.PosViewerVM.Images[this.PosViewerVM.SelectedImage];
                                    }
                                    ImageModel insert = new ImageModel(bitArgs.ByteImage, bitArgs.Timestamp);
                                    insert.IsSelected = true;
                                    // A frame whose timestamp is already shown is reselected
                                    // instead of inserted; otherwise the first image makes room
                                    // for the new one.
                                    if (this.PosViewerVM.Images.Any(x => x.TimeStamp == bitArgs.Timestamp))
                                    {
                                        insert = this.PosViewerVM.Images.FirstOrDefault(x => x.TimeStamp == bitArgs.Timestamp);
                                        insert.IsSelected = true;
                                    }
                                    else
                                    {
                                        if (this.PosViewerVM.Images.FirstOrDefault() != null)
                                        {
                                            this.PosViewerVM.Remove(this.PosViewerVM.Images.First());
                                        }
                                        this.PosViewerVM.InsertImage(insert);
                                    }

                                    // Index 4 is the centre of nine slots: while the new frame
                                    // sits right of centre the first image is dropped and a
                                    // long.MaxValue filler added, while it sits left the last
                                    // image is dropped and a long.MinValue filler added.
                                    while (this.PosViewerVM.Images.IndexOf(insert) != 4)
                                    {
                                        if (this.PosViewerVM.Images.IndexOf(insert) > 4)
                                        {
                                            if (this.PosViewerVM.Images.Count == 9)
                                            {
                                                this.PosViewerVM.Remove(this.PosViewerVM.Images.First());
                                            }
                                            this.PosViewerVM.InsertImage(new ImageModel(long.MaxValue));
                                        }
                                        else
                                        {
                                            if (this.PosViewerVM.Images.Count == 9)
                                            {
                                                this.PosViewerVM.Remove(this.PosViewerVM.Images.Last());
                                            }
                                            this.PosViewerVM.InsertImage(new ImageModel(long.MinValue));
                                        }
                                    }
                                    // The previously selected image is deselected only after the
                                    // new one is marked, so one image is selected throughout.
                                    if (selectedImage != null)
                                    {
                                        selectedImage.IsSelected = false;
                                    }
                                }
                            }
                            this.nextMagnifierPictureTime += counter;
                        }
                        else if (bitArgs.Timestamp > this.nextMagnifierPictureTime)
                        {
                            this.nextMagnifierPictureTime = bitArgs.Timestamp + counter;
                        }
                    }
                }
            }
            catch (Exception) { }
        }

        private object lockTimer = new object();
        /// <summary>
        /// Runs once on a thread-pool thread; the timer is disposed under lockTimer so the next
        /// request creates a new one, and the rebuild runs outside that lock so new requests can be
        /// scheduled meanwhile.
        /// </summary>
        private void UpdateImageTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            lock (this.lockTimer)
            {
                this.UpdateImageTimer.Stop();
                this.UpdateImageTimer.Dispose();
                this.UpdateImageTimer = null;
            }
            this._UpdateImages();
        }
        /// <summary>
        /// Clicks move the view only for pictures still in the background strip, and never while
        /// moving is blocked in live mode.
        /// </summary>
        private void ImageModel_IsClicked(object sender, EventArgs e)
        {
            if (sender is ImageModel image && this.Images.Contains(image) && !this.PosViewerVM.MovingBlocked)
            {
                this._MoveToPosition(image.TimeStamp);
            }
        }

        /// <summary>
        /// In Config state both strips are emptied and the host is asked for a picture amount. In
        /// other states the magnifier is rebuilt (skipped in live mode) and the background is
        /// scheduled.
        /// </summary>
        private void ScopeMember_ProjectStateChanged(object sender, EventArgs e)
        {
            if (this.ScopeMember != null)
            {
                if (this.ScopeMember.ProjectState == (int)API.ScopeViewState.Config)
                {
                    if (this.Images != null)
                    {
                        lock (this._ImagesLock)
                        {
                            this.ClearImages();
                        }
                    }

                    if (this.PosViewerVM != null)
                    {
                        this.PosViewerVM.ClearImages();
                    }

                    this.RaiseRefreshPictureAmount();
                }
                else
                {
                    this.PosViewerVM.ClearImages();

                    this._UpdateViewerImages();

                    this._UpdateImagesAsync();
                    if (this.ScopeMember.ProjectState == (int)API.ScopeViewState.Reply)
                    {
                        // In Reply state a marker past the recorded end is pulled back to
                        // RecordEndTime unless the magnifier selection is already at the centre
                        // slot.
                        if (this.PosViewerVM.SelectedImage != 4 && this.ImageMarker != null && this.ImageMarker.TimePosition > this.RecordEndTime)
                        {
                            this._MoveToPosition(this.RecordEndTime);
                        }
                        this.RaiseRefreshPictureAmount();
                    }
                }

            }
        }

        /// <summary>
        /// The pictures in both strips came from the previous acquisition and are dropped; the
        /// magnifier is copied to an array first because Remove changes the collection being
        /// enumerated.
        /// </summary>
        private void ImageMarker_BeforeImageAcquisitionChanged(object sender, EventArgs e)
        {
            if (this.ImageMarker.ImageAcquisition != null)
            {
                this.ImageMarker.ImageAcquisition.BaseSampleTimeChanged -= this.ImageAcquisition_BaseSampleTimeChanged;
            }
            this.ClearImages();
            foreach (ImageModel image in this.PosViewerVM.Images.ToArray())
            {
                this.PosViewerVM.Remove(image);
            }
        }
        private void ImageAcquisition_BaseSampleTimeChanged(object sender, EventArgs e)
        {
            this.RaiseRefreshPictureAmount();
        }

        /// <summary>
        /// Click handlers are detached first because Clear raises Reset without old items, so
        /// Images_CollectionChanged cannot detach them.
        /// </summary>
        private void ClearImages()
        {
            foreach (ImageModel image in this.Images)
            {
                image.IsClicked -= this.ImageModel_IsClicked;
            }
            this.Images.Clear();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Does nothing until magnifier, marker and stream style all exist; OnImageMarkerChanged
        /// and PosViewerVMChanged call it again once they do.
        /// </summary>
        private void refreshMagnifierColor()
        {
            if (this.PosViewerVM != null && this.ImageMarker != null && this.ImageMarker.ImageStreamStyle != null)
            {
                this.PosViewerVM.MagnifierColor = this.ImageMarker.ImageStreamStyle.DisplayColor;
            }
        }
        private void refreshVisiblePictures()
        {
            if (this.PosViewerVM != null && this.ImageMarker != null && this.ImageMarker.ImageStreamStyle != null)
            {
                this.PosViewerVM.VisiblePictures = this.ImageMarker.ImageStreamStyle.MagnifierPictureAmount;
            }
        }

        /// <summary>
        /// Derived classes can override this to do more than store the position.
        /// </summary>
        internal virtual void MoveToPosition(double position)
        {
            this.Position = position;
        }

        /// <summary>
        /// The host handles this event and is expected to set PictureAmount to fit the current
        /// layout.
        /// </summary>
        protected void RaiseRefreshPictureAmount()
        {
            this.RefreshPictureAmount?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Keeps nine magnifier slots centred on the marker time and fetches only the neighbours
        /// not yet shown. The early return after RecalcPosition skips the rebuild without a scope
        /// member, and in live mode unless ignoreScopeState is set.
        /// </summary>
        protected void _UpdateViewerImages(bool ignoreScopeState = false)
        {
            lock (this._UpdatePosViewerLock)
            {
                this.RecalcPosition();
                if (this.ScopeMember == null || (this.IsLive && !ignoreScopeState))
                {
                    return;
                }
                ImageMarker imageMarker = this.ImageMarker;
                if (imageMarker != null && imageMarker.ImageAcquisition != null)
                {
                    List<ImageModel> images = new List<ImageModel>();
                    List<int> steps = new List<int>() { -4, -3, -2, -1, 0, 1, 2, 3, 4 };
                    // The current image is the last one at or before the marker time; if it is the
                    // final slot and the marker lies more than one sample past it, it counts as
                    // absent and all slots are fetched.
                    ImageModel currentImage = this.PosViewerVM.Images.LastOrDefault(x => x.TimeStamp <= imageMarker.TimePosition);
                    if (currentImage != null
                     && this.PosViewerVM.Images.IndexOf(currentImage) == this.PosViewerVM.Images.Count - 1
                     && currentImage.TimeStamp + (long)this.ImageMarker.ImageAcquisition.SampleTime < this.ImageMarker.TimePosition)
                    {
                        currentImage = null;
                    }

                    // With the current image at index k, slot i covers offset i - k; covered
                    // offsets leave steps and uncovered slots are removed. Example: k = 6 keeps
                    // slots 2 to 8 (offsets -4 to 2), removes slots 0 and 1, and leaves steps {3,
                    // 4} to fetch.
                    if (currentImage != null)
                    {
                        int index = this.PosViewerVM.Images.IndexOf(currentImage);
                        for (int i = 0; i < 9; i++)
                        {
                            if (steps.Contains(i - index))
                            {
                                steps.Remove(i - index);
                            }
                            else
                            {
                                images.Add(this.PosViewerVM.Images.ElementAt(i));
                            }
                        }
                    }
                    else
                    {
                        images.AddRange(this.PosViewerVM.Images.ToArray());
                    }
                    foreach (ImageModel image in images)
                    {
                        this.PosViewerVM.Remove(image);
                    }
                    List<Tuple<long, object>> imageRange = imageMarker.GetImageRange(this.ImageMarker.TimePosition, false, steps.ToArray());
                    foreach (Tuple<long, object> imageData in imageRange)
                    {
                        // Empty entries become timestamp-only images; entries whose timestamp is
                        // already shown are skipped, and only ByteImage values become pictures.
                        if (imageData.Item2 == null)
                        {
                            this.PosViewerVM.InsertImage(new ImageModel(imageData.Item1));
                        }
                        else if (!this.PosViewerVM.Images.Any(x => x.TimeStamp == imageData.Item1))
                        {
                            if (imageData.Item2 is ByteImage byteImage)
                            {
                                this.PosViewerVM.InsertImage(new ImageModel(byteImage, imageData.Item1));
                            }
                        }
                    }

                    // Recentring: 0L fillers are inserted while the current image is left of slot
                    // 4, front slots are dropped while it is right of it, and long.MaxValue
                    // fillers pad the strip to nine.
                    currentImage = this.PosViewerVM.Images.LastOrDefault(x => x.TimeStamp <= imageMarker.TimePosition);
                    if (currentImage != null)
                    {
                        int index = this.PosViewerVM.Images.IndexOf(currentImage);
                        while (index < 4)
                        {
                            this.PosViewerVM.InsertImage(new ImageModel(0L));
                            index = this.PosViewerVM.Images.IndexOf(currentImage);
                        }
                        while (index > 4)
                        {
                            this.PosViewerVM.Images.RemoveAt(0);
                            index = this.PosViewerVM.Images.IndexOf(currentImage);
                        }
                        while (this.PosViewerVM.Images.Count < 9)
                        {
                            this.PosViewerVM.InsertImage(new ImageModel(long.MaxValue));
                        }
                    }
                    this.PosViewerVM.RefreshSelection();
                }
            }
        }

        /// <summary>
        /// Rewrites the labels evenly across the visible range; nothing happens without a scope
        /// member, with a negative PositionAbsolute or a DisplayWidth of zero.
        /// </summary>
        protected void _UpdateTimeLabels()
        {
            if (this.ScopeMember != null && this.PositionAbsolute >= 0 && this.DisplayWidth > 0)
            {
                // The setter rejects values below 2, so zero means no value has been assigned yet;
                // the host is asked to supply one, or 2 is used.
                if (this.LabelAmount == 0)
                {
                    if (this.RefreshLabelAmount != null)
                    {
                        this.RefreshLabelAmount(this, EventArgs.Empty);
                        return;
                    }
                    else
                    {
                        this.LabelAmount = 2;
                        return;
                    }
                }

                lock (this._TimeLabelsLock)
                {
                    this.TimeLabels.Clear();
                    // Label i marks PositionAbsolute + step * i, so the first label is the range
                    // start and the last the range end.
                    long step = this.DisplayWidth / (this.LabelAmount - 1);
                    for (int i = 0; i < this.LabelAmount; i++)
                    {
                        DateTime date = DateTime.FromFileTime(this.PositionAbsolute + (step * i));
                        string label;
                        // Steps under one second show minutes, seconds and milliseconds; longer
                        // steps use "hh:mm:ss", where hh is the 12-hour clock.
                        if (step < TimeSpan.TicksPerSecond)
                        {
                            label = date.ToString("mm:ss.fff");
                        }
                        else
                        {
                            label = date.ToString("hh:mm:ss");
                        }
                        this.TimeLabels.Add(label);
                    }
                }
            }
        }

        /// <summary>
        /// Each call restarts the 250 ms countdown, so a burst of requests leads to a single
        /// rebuild 250 ms after the last one.
        /// </summary>
        protected void _UpdateImagesAsync()
        {
            lock (this.lockTimer)
            {
                if (this.UpdateImageTimer == null)
                {
                    this.UpdateImageTimer = new Timer(250);
                    this.UpdateImageTimer.Elapsed += this.UpdateImageTimer_Elapsed;
                    this.UpdateImageTimer.AutoReset = false;
                }
                else
                {
                    this.UpdateImageTimer.Stop();
                }
                this.UpdateImageTimer.Enabled = true;
                this.UpdateImageTimer.Start();
            }
        }

        /// <summary>
        /// Spacing between background pictures: 0 without an acquisition, the sample time when
        /// PictureAmount is 0, otherwise DisplayWidth / (PictureAmount - 1) but never below the
        /// sample time. Example: 600,000,000 over 7 pictures gives 100,000,000, replaced by a
        /// SampleTime of 200,000,000.
        /// </summary>
        private long CalcImageTimeDifference()
        {
            if (this.ImageMarker.ImageAcquisition == null)
            {
                return 0;
            }

            if (this.PictureAmount == 0)
            {
                return this.ImageMarker.ImageAcquisition.SampleTime;
            }
            long counter = this.DisplayWidth / (this.PictureAmount - 1);
            if (this.ImageMarker != null && this.ImageMarker.ImageAcquisition != null && counter < (long)this.ImageMarker.ImageAcquisition.SampleTime)
            {
                counter = this.ImageMarker.ImageAcquisition.SampleTime;
            }
            return counter;
        }

        /// <summary>
        /// Removes background pictures more than one sample time outside the visible range; they
        /// are collected first because removing inside the foreach would throw.
        /// </summary>
        protected void _CleanOutOfRangeImages()
        {
            if (this.ImageMarker != null && this.ImageMarker.ImageAcquisition != null)
            {
                lock (this._ImagesLock)
                {
                    List<ImageModel> removeList = new List<ImageModel>();
                    foreach (var image in this.Images)
                    {
                        if (image.TimeStamp < this.PositionAbsolute - (long)this.ImageMarker.ImageAcquisition.SampleTime
                            || image.TimeStamp > this.PositionAbsolute + this.DisplayWidth + (long)this.ImageMarker.ImageAcquisition.SampleTime)
                        {
                            removeList.Add(image);
                        }
                    }
                    foreach (ImageModel image in removeList)
                    {
                        this.Images.Remove(image);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the background strip slot by slot from the later of PositionAbsolute and
        /// RecordStartTime, reusing pictures that already cover a slot and fetching the rest
        /// through ImageMarker.GetValue.
        /// </summary>
        protected void _UpdateImages()
        {
            try
            {
                this.Loading = true;
                if (this.ScopeMember == null)
                {
                    this.ClearImages();
                    return;
                }

                lock (this._ImagesLock)
                {
                    // The host may set PictureAmount in response; with zero the slot loop below
                    // adds nothing.
                    if (this.PictureAmount == 0)
                    {
                        this.RefreshPictureAmount?.Invoke(this, EventArgs.Empty);
                    }
                    if (this.ScopeMember != null && this.ImageMarker != null)
                    {
                        this.nextBackgroundPictureTime = this.PositionAbsolute >= this.RecordStartTime ? this.PositionAbsolute : this.RecordStartTime;
                        long lastTime = 0;
                        long counter = this.CalcImageTimeDifference();

                        // Only pictures with bytes are kept for reuse, with their click handlers
                        // detached until they are re-added.
                        List<ImageModel> oldImages = new List<ImageModel>();
                        foreach (var item in this.Images)
                        {
                            if (item.ImageBytes != null)
                            {
                                item.IsClicked -= ImageModel_IsClicked;
                                oldImages.Add(item);
                            }
                        }
                        this.Images.Clear();

                        for (int i = 0; i < this.PictureAmount; i++)
                        {
                            bool missing = false;
                            // Slots before the record start get 0L fillers, and slots more than
                            // one sample past the record end get long.MaxValue fillers.
                            if (this.nextBackgroundPictureTime < this.RecordStartTime)
                            {
                                this.Images.Add(new ImageModel(0L));
                            }
                            else if (this.nextBackgroundPictureTime - (long)this.ImageMarker.ImageAcquisition.SampleTime > this.RecordEndTime)
                            {
                                // Before Reply state the rebuild stops at the first slot past the
                                // recorded end, so later slots stay out of the strip; the finally
                                // block still clears Loading.
                                if (this.ImageMarker.ScopeState < API.ScopeViewState.Reply)
                                {
                                    return;
                                }
                                this.Images.Add(new ImageModel(long.MaxValue));
                            }
                            else
                            {
                                // Slots earlier than lastTime, which marks the end of the last
                                // fetched picture's sample, add nothing because that picture
                                // already covers them.
                                if (this.nextBackgroundPictureTime >= lastTime)
                                {
                                    // An old picture is reused when its sample interval
                                    // [TimeStamp, TimeStamp + SampleTime) contains the slot and
                                    // its timestamp is not yet in the strip.
                                    ImageModel oldImage = oldImages.FirstOrDefault(x => x.TimeStamp <= this.nextBackgroundPictureTime
                                                                                     && x.TimeStamp + (long)this.ImageMarker.ImageAcquisition.SampleTime > this.nextBackgroundPictureTime);
                                    if (oldImage != null && !Images.Any(x => x.TimeStamp == oldImage.TimeStamp))
                                    {
                                        oldImages.Remove(oldImage);
                                        this.Images.Add(oldImage);
                                        oldImage.IsClicked += this.ImageModel_IsClicked;
                                    }
                                    else
                                    {
                                        Tuple<long, object> data = this.ImageMarker.GetValue(this.nextBackgroundPictureTime);
                                        if (data != null)
                                        {
                                            // A fetched value counts only if its timestamp is
                                            // later than the strip start minus one sample time;
                                            // older data makes the slot a missing placeholder.
                                            if (data.Item1 > (this.PositionAbsolute >= this.RecordStartTime ? this.PositionAbsolute : this.RecordStartTime)
                                                - (long)this.ImageMarker.ImageAcquisition.SampleTime)
                                            {
                                                long timestamp = data.Item1;
                                                object value = data.Item2;
                                                // A fetched timestamp that is already in the strip
                                                // becomes a placeholder at the slot time instead of
                                                // a second copy.
                                                if (this.Images.Any(x => x.TimeStamp == timestamp))
                                                {
                                                    missing = true;
                                                    value = null;
                                                }
                                                if (value is ByteImage valueImage)
                                                {
                                                    ImageModel img = new ImageModel(valueImage, timestamp);
                                                    // Pictures with empty data are not added, but
                                                    // lastTime still advances so the following covered
                                                    // slots are skipped.
                                                    if (valueImage.ImageData.Length > 0)
                                                    {
                                                        img.IsClicked += this.ImageModel_IsClicked;
                                                        this.Images.Add(img);
                                                    }
                                                    lastTime = data.Item1 + this.ImageMarker.ImageAcquisition.SampleTime;
                                                }
                                            }
                                            else
                                            {
                                                missing = true;
                                            }
                                        }
                                        else
                                        {
                                            missing = true;
                                        }
                                    }
                                }
                            }
                            if (missing)
                            {
                                this.Images.Add(new ImageModel(this.nextBackgroundPictureTime));
                            }
                            // Every slot advances by the same spacing, whatever was placed.
                            this.nextBackgroundPictureTime += counter;
                        }
                    }
                }
            }
            finally
            {
                this.Loading = false;
            }
        }
        #endregion

        #region IDisposable members

        public bool Disposed
        {
            get { return this.disposed; }
        }
        protected bool disposed = false;
        /// <summary>
        /// Managed cleanup clears the background strip under its lock, disposes the magnifier model
        /// and sets ScopeMember to null, which detaches the project-state handler; finalizer calls
        /// only set the flag.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    // Managed objects Dispose

                    lock (this._ImagesLock)
                    {
                        this.ClearImages();
                    }
                    this.PosViewerVM.Dispose();
                    this.ScopeMember = null;
                }
            }

            this.disposed = true;
        }
        /// <summary>
        /// Passes false so that no managed objects are touched during finalization.
        /// </summary>
        ~TimeLineVM()
        {
            this.Dispose(false);
        }
        /// <summary>
        /// Finalization is suppressed because the managed cleanup has already run.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
