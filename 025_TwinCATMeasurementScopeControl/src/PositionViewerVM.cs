/*
 * Holds the state behind a strip of time-stamped images with one selected image. Images are kept
 * in ascending TimeStamp order by InsertImage and are guarded by a lock that is shared with WPF
 * bindings. Clicking an image calls Select, which moves the IsSelected flag, raises SlideImages
 * and blocks further moves. CleanUpLists must then be called to unblock moving and to report the
 * selected image's timestamp through UpdatePosition. When exactly nine images are present,
 * RefreshSelection moves the selection back to the middle slot.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Data;
using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Measurement.Scope.API;

namespace TwinCAT.Measurement.Scope.Control
{
    public class PositionViewerVM : ModelBase, IDisposable
    {
        #region "Events"

        internal event EventHandler<SlideEventArgs> SlideImages;
        
        internal event EventHandler VisiblePicturesChanged;

        public event EventHandler<long> UpdatePosition;

        #endregion
        #region "Propeties"

        /// <summary>
        /// Set by Select only when SlideImages has a subscriber. While it is set, every Select call
        /// returns at once. Only CleanUpLists clears it.
        /// </summary>
        bool blockedAnimation = false;
        
        private int _InnerPosition = 50;
        
        bool _InvertedView = false;
        
        bool _MovingBlocked = false;
        
        int _VisiblePictures = 0;

        List<int> _PosVisiblePictures = null;

        ObservableCollection<ImageModel> _Images = null;

        /// <summary>
        /// Taken by InsertImage, Remove and ClearImages. The constructor also registers it with
        /// WPF, so bound views lock the same object when they read the collection.
        /// </summary>
        private object _imagesLock = new object();
        
        System.Drawing.Color _MagnifierColor;
        
        public bool InvertedView
        {
            get
            {
                return _InvertedView;
            }

            set
            {
                if (_InvertedView != value)
                {
                    _InvertedView = value;
                    InvertedViewChanged();
                }
            }
        }
        
        public void InvertedViewChanged()
        {
            RaisePropertyChanged("InvertedView");
        }

        public bool MovingBlocked
        {
            get
            {
                return _MovingBlocked;
            }

            set
            {
                if (_MovingBlocked != value)
                {
                    _MovingBlocked = value;
                    MovingBlockedChanged();
                }
            }
        }
        
        public void MovingBlockedChanged()
        {
            RaisePropertyChanged("MovingBlocked");
        }

        public int SelectedImage
        {
            get
            {
                // The selected index is recomputed on every read from the IsSelected flags rather
                // than stored. The first selected item in a snapshot wins, and -1 means no image
                // is selected.
                ImageModel img = Images.ToArray().FirstOrDefault(x => x.IsSelected);
                if (img != null)
                {
                    return Images.IndexOf(img);
                }
                else
                {
                    return -1;
                }
            }
        }

        public int VisiblePictures
        {
            get
            {
                return _VisiblePictures;
            }

            set
            {
                // A value outside PosVisiblePictures is ignored silently. PosVisiblePictures must
                // be set before this setter runs, or Contains is called on null.
                if (_VisiblePictures != value && PosVisiblePictures.Contains(value))
                {
                    _VisiblePictures = value;
                    OnVisiblePicturesChanged();
                }
            }
        }
        public void OnVisiblePicturesChanged()
        {
            RaisePropertyChanged("VisiblePictures");

            VisiblePicturesChanged?.Invoke(this, EventArgs.Empty);
        }

        public List<int> PosVisiblePictures
        {
            get
            {
                return _PosVisiblePictures;
            }

            set
            {
                if (_PosVisiblePictures != value)
                {
                    _PosVisiblePictures = value;
                    PosVisiblePicturesChanged();
                }
            }
        }
        
        public void PosVisiblePicturesChanged()
        {
            RaisePropertyChanged("PosVisiblePictures");
        }
        public ObservableCollection<ImageModel> Images
        {
            get
            {
                return _Images;
            }

            set
            {
                if (_Images != value)
                {
                    _Images = value;
                    ImagesChanged();
                }
            }
        }
        
        public void ImagesChanged()
        {
            RaisePropertyChanged("Images");
        }

        public int InnerPosition
        {
            get
            {
                return _InnerPosition;
            }

            set
            {
                if (_InnerPosition != value)
                {
                    _InnerPosition = value;
                    InnerPositionChanged();
                }
            }
        }
        
        public void InnerPositionChanged()
        {
            RaisePropertyChanged("InnerPosition");
        }
        
        public System.Drawing.Color MagnifierColor
        {
            get
            {
                return _MagnifierColor;
            }

            set
            {
                if (_MagnifierColor != value)
                {
                    _MagnifierColor = value;
                    MagnifierColorChanged();
                }
            }
        }
        
        public void MagnifierColorChanged()
        {
            RaisePropertyChanged("MagnifierColor");
        }

        #endregion
        #region "Initialize"

        public PositionViewerVM()
        {
            // Must stay before the VisiblePictures assignment, which checks this list. With the
            // defaults, 1 is accepted and 2 would be ignored.
            PosVisiblePictures = new List<int> { 1, 3, 5 };
            VisiblePictures = 1;

            // Create collection
            Images = new ObservableCollection<ImageModel>();

            // The handler and the synchronization are attached only to this collection instance. A
            // collection assigned later through the Images setter gets neither.
            Images.CollectionChanged += Images_CollectionChanged;
            BindingOperations.EnableCollectionSynchronization(Images, _imagesLock);

            MagnifierColor = System.Drawing.Color.Plum;
        }

        /// <summary>
        /// Keeps click subscriptions in step with membership: added images are hooked and removed
        /// images are unhooked. An image that lands at index 4 as it is added becomes selected. Any
        /// image already selected is not cleared.
        /// </summary>
        private void Images_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                var list = e.NewItems.OfType<ImageModel>();
                foreach(var item in list)
                {
                    item.IsClicked += PositionViewerVM_IsClicked;
                    if (Images.IndexOf(item) == 4)
                    {
                        item.IsSelected = true;
                    }
                }
            }
            if (e.OldItems != null)
            {
                var list = e.OldItems.OfType<ImageModel>();
                foreach(var item in list)
                {
                    item.IsClicked -= PositionViewerVM_IsClicked;
                }
            }
        }

        #endregion
        #region "Fucntions"

        private void PositionViewerVM_IsClicked(object sender, EventArgs e)
        {
            if (!MovingBlocked)
            {
                if (sender is ImageModel imgModel && Images.Contains(imgModel))
                {
                    var index = Images.IndexOf(imgModel);

                    // Positive means the clicked image lies before the selection. For example,
                    // with 4 selected, clicking 2 gives 2, so Forward moves the selection back by
                    // 2. Clicking 6 gives -2, so Reverse moves it to 6. With nothing selected
                    // (-1), clicking 0 gives -1, and Reverse selects index 0.
                    var selectionDiff = SelectedImage - index;
                    if (selectionDiff > 0)
                    {
                        // Selection is right to the clicked image
                        Select(API.Direction.Forward, Math.Abs(selectionDiff));
                    }
                    else if (selectionDiff < 0)
                    {
                        // Selection is left to clicked Image
                        Select(API.Direction.Reverse, Math.Abs(selectionDiff));
                    }
                }
            }
        }

        internal Tuple<long, long> GetRangeTime()
        {
            if (Images.Count > 0)
            {
                // The pair is the first and last timestamps. It spans the whole time range only
                // because InsertImage keeps the list in ascending order. An empty list returns
                // null.
                if (Images.First() != null && Images.Last() != null)
                {
                    return new Tuple<long, long>(Images.First().TimeStamp, Images.Last().TimeStamp);
                }
            }
            return null;
        }

        /// <summary>
        /// Forward moves the selection toward lower indices, and the slide event is raised with the
        /// opposite direction. A move that would leave the list is ignored without any event. The
        /// new image is flagged before the old flag is cleared, so lastSelection is captured first.
        /// </summary>
        internal void Select(API.Direction selectionDirection, int amount = 1)
        {

            if (blockedAnimation)
            {
                return;
            }

            ImageModel lastSelection = null;
            if (SelectedImage >= 0 && SelectedImage < Images.Count)
            {
                lastSelection = Images.ElementAt(SelectedImage);
            }

            if (selectionDirection == API.Direction.Forward)
            {
                // For example, with 4 selected and amount 3, index 1 becomes selected. An amount
                // of 5 would give -1, so nothing happens.
                if (SelectedImage - amount >= 0)
                {
                    Images.ElementAt(SelectedImage - amount).IsSelected = true;
                    if (lastSelection != null)
                    {
                        lastSelection.IsSelected = false;
                    }

                    if (SlideImages != null)
                    {
                        // Further moves stay blocked until CleanUpLists runs. If no one handles
                        // SlideImages, the selection still changes and nothing is blocked.
                        blockedAnimation = true;
                        SlideImages(this, new SlideEventArgs(API.Direction.Reverse, Speed.Normal, amount));
                    }
                }
            }
            else if (selectionDirection == API.Direction.Reverse)
            {
                if (SelectedImage + amount < Images.Count)
                {
                    Images.ElementAt(SelectedImage + amount).IsSelected = true;
                    if (lastSelection != null)
                    {
                        lastSelection.IsSelected = false;
                    }

                    if (SlideImages != null)
                    {
                        blockedAnimation = true;
                        SlideImages(this, new SlideEventArgs(API.Direction.Forward, Speed.Normal, amount));
                    }
                }
            }
        }

        internal void RefreshSelection()
        {
            // This applies only with exactly nine images and a selection away from the middle
            // slot. With no selection (-1), nothing changes.
            if (Images.Count == 9 && SelectedImage != 4 && SelectedImage >= 0 && SelectedImage < 9)
            {
                if (Images[SelectedImage] != null)
                {
                    Images[SelectedImage].IsSelected = false;
                    Images[4].IsSelected = true;
                }
            }
        }

        internal void CleanUpLists()
        {
            // Re-enables Select after a slide. UpdatePosition then reports the timestamp of the
            // image selected at this moment, if there is one.
            blockedAnimation = false;

            if (SelectedImage >= 0 && SelectedImage < Images.Count)
            {
                UpdatePosition?.Invoke(this, Images[SelectedImage].TimeStamp);
            }
        }

        internal void InsertImage(ImageModel imageModel)
        {
            lock (_imagesLock)
            {
                // Linear scan for the first image whose timestamp is not earlier than the new one.
                // For example, stamps 10, 20, 30 and a new 20 give index 1, so equal stamps go
                // before the existing ones.
                int index = 0;
                for (; index < Images.Count; index++)
                {
                    if (Images[index].TimeStamp >= imageModel.TimeStamp)
                    {
                        break;
                    }
                }
                Images.Insert(index, imageModel);
            }
        }

        internal void Remove(ImageModel imageModel)
        {
            lock (_imagesLock)
            {
                Images.Remove(imageModel);
            }
        }

        internal void ClearImages()
        {
            lock (_imagesLock)
            {
                // Removing one item at a time makes each change report the removed item in
                // OldItems, so Images_CollectionChanged unhooks its click handler. A Clear call
                // would raise a Reset event with no OldItems.
                var count = Images.Count();
                for (int i = 0; i < count; i++)
                {
                    Images.RemoveAt(0);
                }
            }
        }

        #endregion
        #region "IDisposable Support"
        
        protected bool disposed;
        
        public bool Disposed
        {
            get
            {
                return disposed;
            }
        }
        
        /// <summary>
        /// Only an explicit Dispose clears the images and unhooks them. The finalizer path leaves
        /// the managed collection alone. The flag is set whether or not anything was done.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    ClearImages();
                }
            }
            disposed = true;
        }
        
        ~PositionViewerVM()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
