/*
 * Keeps the chart elements for one trigger release in step with its TriggerReleaseInfo model: 2D
 * attachable markers, cursor points tied to channel presenters, and 3D reference markers.
 * AddMarker and AddCursor hook click and drag events on an element, tag it with the release Guid
 * and apply visibility. Model events are routed to SetColor, SetLabel, SetHeader, SetVisibility
 * and similar methods, which push values onto every registered element. A click on any element
 * sets the model's Highlight, which comes back through HighlightChanged to restyle the points and
 * 3D markers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Windows;

using TwinCAT.Measurement.ControlBase;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.Images;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Charting.ChartingBase;
using TwinCAT.Scope2.Charting.ChartingBase.Chart3D;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Measurement.Scope.Control.Presenter
{
    internal class TriggerMarkerPresenter : BasePresenter
    {
        /// <summary>
        /// Single viewer window shared by all image clicks; it is created on the first click and
        /// set back to null when the window closes, so the next click opens a new one.
        /// </summary>
        private ImageViewerWindow markerImageViewer;

        /// <summary>
        /// 2D markers registered through AddMarker; they receive header, label, color, visibility,
        /// image size and release time updates.
        /// </summary>
        private List<AttachableMarker> cursors;
        /// <summary>
        /// Cursor points mapped to the channel presenter they belong to; that channel's style
        /// visibility and enabled state feed into each point's visibility.
        /// </summary>
        private Dictionary<CursorPoint, ChannelPresenter> cursorPoints;
        /// <summary>
        /// 3D markers registered through AddCursor(IReferenceMarker); they receive color,
        /// visibility and highlight updates but no header or label.
        /// </summary>
        private List<IReferenceMarker> cursor3DMarker;

        private string _TriggerGroupName;
        private TriggerCategory _Category;
        private TriggerReleaseInfo _triggerReleaseInfo;

        /// <summary>
        /// The three lists must exist before the property setters run, because SetLabel, SetHeader
        /// and OnTriggerReleaseInfoChanged loop over them.
        /// </summary>
        public TriggerMarkerPresenter(TriggerReleaseInfo TriggerReleaseInfo, string TriggerGroupName, TriggerCategory Category)
        {
            cursors = new List<AttachableMarker>();
            cursorPoints = new Dictionary<CursorPoint, ChannelPresenter>();
            cursor3DMarker = new List<IReferenceMarker>();

            // The model is assigned last, so its handlers are hooked after group name and category
            // are set.
            this.TriggerGroupName = TriggerGroupName;
            this.Category = Category;
            this.TriggerReleaseInfo = TriggerReleaseInfo;

            SetHeader();
        }

        /// <summary>
        /// Hands the trigger release to BasePresenter as this presenter's model.
        /// </summary>
        protected override MeasurementMemberBase Model
        {
            get { return TriggerReleaseInfo; }
        }

        /// <summary>
        /// Prefix of each 2D marker's label; any change relabels all registered markers.
        /// </summary>
        internal string TriggerGroupName
        {
            get { return _TriggerGroupName; }
            set
            {
                if (_TriggerGroupName != value)
                {
                    // Null is stored as an empty string, so SetLabel never formats a null group
                    // name.
                    if (value == null)
                    {
                        value = string.Empty;
                    }

                    _TriggerGroupName = value;
                    OnTriggerGroupNameChanged();
                }
            }
        }

        private void OnTriggerGroupNameChanged()
        {
            SetLabel();
        }

        /// <summary>
        /// Chooses which header SetHeader puts on each marker; a change reapplies headers to all 2D
        /// markers.
        /// </summary>
        private TriggerCategory Category
        {
            get { return _Category; }
            set
            {
                if (value != _Category)
                {
                    _Category = value;
                    OnCategoryChanged();
                }
            }
        }

        private void OnCategoryChanged()
        {
            SetHeader();
        }

        internal TriggerReleaseInfo TriggerReleaseInfo
        {
            get { return _triggerReleaseInfo; }
            set
            {
                if (_triggerReleaseInfo != value)
                {
                    // Handlers are removed from the old model before the field is overwritten,
                    // because OnBeforeTriggerReleaseInfoChanged reaches the model through this
                    // property; with no previous model this step is skipped.
                    if (_triggerReleaseInfo != null)
                    {
                        OnBeforeTriggerReleaseInfoChanged();
                    }

                    _triggerReleaseInfo = value;

                    OnTriggerReleaseInfoChanged();
                }
            }
        }

        private void OnBeforeTriggerReleaseInfoChanged()
        {
            this.TriggerReleaseInfo.DisplayColorChanged -= TriggerReleaseInfo_DisplayColorChanged;
            this.TriggerReleaseInfo.CommentChanged -= TriggerReleaseInfo_CommentChanged;
            this.TriggerReleaseInfo.ContentValueChanged -= TriggerReleaseInfo_ContentValueChanged;
            this.TriggerReleaseInfo.VisibleChanged -= TriggerReleaseInfo_VisibleChanged;
            this.TriggerReleaseInfo.ImageSizeChanged -= TriggerReleaseInfo_ImageSizeChanged;
            this.TriggerReleaseInfo.HighlightChanged -= TriggerReleaseInfo_HighlightChanged;
            this.TriggerReleaseInfo.ReleaseTimeChanged -= TriggerReleaseInfo_ReleaseTimeChanged;
        }

        /// <summary>
        /// Hooks the seven model events and applies the current image size, then retags every 2D
        /// marker and cursor point with the new Guid, or null when the model was cleared; 3D
        /// markers are not tagged.
        /// </summary>
        private void OnTriggerReleaseInfoChanged()
        {
            if (TriggerReleaseInfo != null)
            {
                this.TriggerReleaseInfo.DisplayColorChanged += TriggerReleaseInfo_DisplayColorChanged;
                this.TriggerReleaseInfo.CommentChanged += TriggerReleaseInfo_CommentChanged;
                this.TriggerReleaseInfo.ContentValueChanged += TriggerReleaseInfo_ContentValueChanged;
                this.TriggerReleaseInfo.VisibleChanged += TriggerReleaseInfo_VisibleChanged;
                this.TriggerReleaseInfo.ImageSizeChanged += TriggerReleaseInfo_ImageSizeChanged;
                this.TriggerReleaseInfo.HighlightChanged += TriggerReleaseInfo_HighlightChanged;
                this.TriggerReleaseInfo.ReleaseTimeChanged += TriggerReleaseInfo_ReleaseTimeChanged;

                UpdatePictureSize(TriggerReleaseInfo.ImageSize);
            }

            if (cursors != null)
            {
                foreach (AttachableMarker cursor in cursors)
                {
                    cursor.Tag = TriggerReleaseInfo?.Guid;
                }
            }

            if (cursorPoints != null)
            {
                foreach (CursorPoint cursorPoint in cursorPoints.Keys)
                {
                    cursorPoint.Tag = TriggerReleaseInfo?.Guid;
                }
            }
        }

        /// <summary>
        /// Moves each 2D marker to the new release time by replacing its RelatedValue; cursor
        /// points and 3D markers are not touched here.
        /// </summary>
        private void TriggerReleaseInfo_ReleaseTimeChanged(object sender, EventArgs e)
        {
            foreach (AttachableMarker marker in this.cursors)
            {
                marker.RelatedValue = new ValueRangeItem(TriggerReleaseInfo.ReleaseTime);
            }
        }

        private void TriggerReleaseInfo_HighlightChanged(object sender, EventArgs e)
        {
            // Reads the flag from the sender rather than the property.
            TriggerReleaseInfo trgInfo = sender as TriggerReleaseInfo;
            if (trgInfo != null)
            {
                foreach (CursorPoint cursorPoint in this.CursorPoints.Keys)
                {
                    // Highlighted points are drawn as filled circles and unhighlighted ones as
                    // plain markers; 3D markers show horizontal, vertical and depth parts when
                    // highlighted, otherwise only the plane.
                    cursorPoint.MarkerType = trgInfo.Highlight
                         ? TwinCAT.Scope2.Charting.ChartingBase.MarkerType.Circle | TwinCAT.Scope2.Charting.ChartingBase.MarkerType.Fill
                         : TwinCAT.Scope2.Charting.ChartingBase.MarkerType.Marker;
                }

                foreach (IReferenceMarker marker in this.cursor3DMarker)
                {
                    marker.VisibleMarkerParts = trgInfo.Highlight ? MarkerParts.Horizontal | MarkerParts.Vertical | MarkerParts.Depth : MarkerParts.Plane;
                }
            }
        }

        private void TriggerReleaseInfo_ImageSizeChanged(object sender, EventArgs e)
        {
            if (TriggerReleaseInfo != null)
            {
                UpdatePictureSize(TriggerReleaseInfo.ImageSize);
            }
        }

        /// <summary>
        /// Applies the size to the image part of every 2D marker; it also runs when a new model is
        /// assigned.
        /// </summary>
        private void UpdatePictureSize(int ImageSize)
        {
            foreach (AttachableMarker cursor in cursors)
            {
                cursor.Image.PictureSize = ImageSize;
            }
        }

        private void TriggerReleaseInfo_ContentValueChanged(object sender, EventArgs e)
        {
            SetHeader();
        }

        private void TriggerReleaseInfo_CommentChanged(object sender, EventArgs e)
        {
            SetLabel();
        }

        private void TriggerReleaseInfo_DisplayColorChanged(object sender, EventArgs e)
        {
            SetColor();
        }

        private void TriggerReleaseInfo_VisibleChanged(object sender, EventArgs e)
        {
            SetVisibility();
        }

        /// <summary>
        /// Read-only views, so callers can only add or remove elements through the methods that
        /// hook and unhook events.
        /// </summary>
        internal ReadOnlyCollection<AttachableMarker> Cursors
        {
            get { return cursors.AsReadOnly(); }
        }

        internal ReadOnlyDictionary<CursorPoint, ChannelPresenter> CursorPoints
        {
            // A new wrapper is built on each call, but it still reflects later changes to the
            // dictionary.
            get { return new ReadOnlyDictionary<CursorPoint, ChannelPresenter>(cursorPoints); }
        }

        internal ReadOnlyCollection<IReferenceMarker> Cursors3D
        {
            get { return cursor3DMarker.AsReadOnly(); }
        }

        /// <summary>
        /// Goes through Cursors; with no markers registered it does nothing.
        /// </summary>
        private void SetHeader()
        {
            foreach (AttachableMarker marker in Cursors)
            {
                SetHeader(marker);
            }
        }

        private void SetHeader(AttachableMarker marker)
        {
            // No default branch: a category other than the listed ones leaves the marker
            // unchanged.
            switch (Category)
            {
                case TriggerCategory.None:
                    marker.HeaderType = HeaderType.None;
                    return;
                case TriggerCategory.CustomPicture:
                case TriggerCategory.CustomFolder:
                case TriggerCategory.Graph:
                    marker.HeaderType = HeaderType.Picture;
                    // The picture is shown only when the model reports no missing image; it is
                    // then loaded through ImageCache and sized to the model's current image size.
                    marker.Image.Visible = !TriggerReleaseInfo.ImageMissing();
                    if (marker.Image.Visible)
                    {
                        marker.Image.Image = ImageCache.Instance.GetImage(TriggerReleaseInfo.ThumbnailFilename);
                        marker.Image.ImagePath = TriggerReleaseInfo.ThumbnailFilename;
                        marker.Image.PictureSize = TriggerReleaseInfo.ImageSize;
                    }
                    return;
                case TriggerCategory.Text:
                    // Text releases show the content value as the marker's title.
                    marker.HeaderType = HeaderType.Titel;
                    marker.Name = TriggerReleaseInfo.ContentValue;
                    return;
            }
        }

        private void SetLabel()
        {
            foreach (AttachableMarker cursor in Cursors)
            {
                // Label is group, underscore, release count, space, comment; for example group
                // Trg, count 3 and comment start give "Trg_3 start". CreateMarker builds the same
                // text.
                cursor.Cursor.Text = string.Format("{0}_{1} {2}", TriggerGroupName, TriggerReleaseInfo.ReleaseCount, TriggerReleaseInfo.Comment);
            }
        }

        private void SetColor()
        {
            foreach (AttachableMarker cursor in Cursors)
            {
                TwinCAT.Scope2.Charting.ChartingBase.CursorElement element = cursor;

                // The marker's previous brush is disposed before a new SolidBrush in the model
                // color replaces it.
                element.Color.Dispose();
                element.Color = new SolidBrush(TriggerReleaseInfo.DisplayColor);
            }

            // Cursor points and 3D markers take the color value directly, with no brush.
            foreach (var item in cursorPoints)
            {
                item.Key.Color = TriggerReleaseInfo.DisplayColor;
            }

            foreach (var item in cursor3DMarker)
            {
                item.MarkerColor = TriggerReleaseInfo.DisplayColor;
            }
        }

        private void SetVisibility()
        {
            // Does nothing while no model is set.
            if (TriggerReleaseInfo != null)
            {
                foreach (AttachableMarker cursor in Cursors)
                {
                    cursor.Visible = TriggerReleaseInfo.Visible;
                }

                foreach (var item in cursorPoints)
                {
                    if (item.Value.Channel != null && item.Value.Channel.Style != null)
                    {
                        // A point is shown only if the release is visible, the channel style is
                        // visible and the channel is enabled; for example Visible true with the
                        // channel disabled hides it. Without a channel or style, only the release
                        // flag counts.
                        item.Key.Visible = TriggerReleaseInfo.Visible && item.Value.Channel.Style.Visible && item.Value.Channel.Enabled;
                    }
                    else
                    {
                        item.Key.Visible = TriggerReleaseInfo.Visible;
                    }
                }

                foreach (var item in cursor3DMarker)
                {
                    item.Visible = TriggerReleaseInfo.Visible;
                }
            }
        }

        /// <summary>
        /// Hooks click, missing-image, image-click and drag handlers and tags the marker with the
        /// release Guid, or null if there is no model yet; header, label and color come from
        /// CreateMarker, not from here.
        /// </summary>
        internal void AddMarker(AttachableMarker marker)
        {
            marker.MouseClick += ChartElement_Clicked;
            marker.MissingImage += Cursor_MissingImage;
            marker.Image.MouseClick += Image_MouseClick;
            marker.Cursor.GetDragData += Cursor_GetDragData;
            // The cursor part of the marker is set to disabled before the marker is stored.
            marker.Cursor.Enabled = false;

            marker.Tag = TriggerReleaseInfo?.Guid;

            cursors.Add(marker);

            // The visibility pass covers all elements, not only the new marker.
            SetVisibility();
        }

        internal void AddCursor(CursorPoint cursorPoint, ChannelPresenter channelPresenter)
        {
            cursorPoint.Tag = TriggerReleaseInfo?.Guid;
            // Dictionary.Add throws for a cursor point that is already registered, before any
            // handler of this call is hooked; the Tag has already been set by then.
            cursorPoints.Add(cursorPoint, channelPresenter);

            cursorPoint.MouseClick += ChartElement_Clicked;
            cursorPoint.GetDragData += Cursor_GetDragData;

            // Channel style and enabled events are subscribed so the point's visibility follows
            // its channel.
            if (channelPresenter.Channel != null)
            {
                if (channelPresenter.Channel.Style != null)
                {
                    channelPresenter.Channel.Style.VisibleChanged += Style_VisibleChanged;
                }
                channelPresenter.Channel.EnabledChanged += Channel_EnabledChanged;
            }

            SetVisibility();
        }

        /// <summary>
        /// 3D markers are stored and hooked for click and drag only; their color and visibility
        /// change on the next SetColor or SetVisibility run.
        /// </summary>
        internal void AddCursor(IReferenceMarker marker)
        {
            cursor3DMarker.Add(marker);
            marker.MouseClicked += ChartElement_Clicked;
            marker.GetDragData += Cursor_GetDragData;
        }

        /// <summary>
        /// Image and Cursor parts are checked for null before unhooking; the tag is cleared and the
        /// marker leaves the list, but it is not disposed here.
        /// </summary>
        internal void RemoveMarker(AttachableMarker marker)
        {
            marker.MouseClick -= ChartElement_Clicked;
            marker.MissingImage -= Cursor_MissingImage;

            if (marker.Image != null)
            {
                marker.Image.MouseClick -= Image_MouseClick;
            }

            if (marker.Cursor != null)
            {
                marker.Cursor.GetDragData -= Cursor_GetDragData;
            }


            marker.Tag = null;

            cursors.Remove(marker);
        }

        internal void RemoveCursors(CursorPoint cursorPoint)
        {
            // Channel events are unhooked only when the point is registered and has a channel
            // presenter with a channel.
            if (cursorPoints.ContainsKey(cursorPoint) && cursorPoints[cursorPoint] != null && cursorPoints[cursorPoint].Channel != null)
            {
                if (cursorPoints[cursorPoint].Channel.Style != null)
                {
                    cursorPoints[cursorPoint].Channel.Style.VisibleChanged -= Style_VisibleChanged;
                }
                cursorPoints[cursorPoint].Channel.EnabledChanged -= Channel_EnabledChanged;
            }

            // An unregistered point is ignored; a registered one is unhooked, removed and
            // untagged.
            if (cursorPoints.ContainsKey(cursorPoint))
            {
                cursorPoint.MouseClick -= ChartElement_Clicked;
                cursorPoint.GetDragData -= Cursor_GetDragData;

                cursorPoints.Remove(cursorPoint);
                cursorPoint.Tag = null;
            }
        }

        /// <summary>
        /// A marker that is not in the list still has its handlers detached; the list is left
        /// unchanged.
        /// </summary>
        internal void RemoveCursors(IReferenceMarker marker)
        {
            marker.MouseClicked -= ChartElement_Clicked;
            marker.GetDragData -= Cursor_GetDragData;

            cursor3DMarker.Remove(marker);
        }

        /// <summary>
        /// Builds a dashed 2-pixel horizontal marker attached to the axis at the release time, with
        /// group name, model color, label and header. It needs a model and is not registered here;
        /// a caller passes it to AddMarker to have it tracked.
        /// </summary>
        internal AttachableMarker CreateMarker()
        {
            AttachableMarker triggerMarker = new AttachableMarker(true)
            {
                Name = TriggerGroupName,
                Color = new SolidBrush(TriggerReleaseInfo.DisplayColor),

                LineWidth = 2,
                DashStyle = System.Drawing.Drawing2D.DashStyle.Dash,
                Orientation = CursorDirection.Horizontal,
                AttachToAxis = true,
                RelatedValue = new ValueRangeItem(TriggerReleaseInfo.ReleaseTime),
            };

            triggerMarker.Cursor.Text = string.Format("{0}_{1} {2}", TriggerGroupName, TriggerReleaseInfo.ReleaseCount, TriggerReleaseInfo.Comment);

            SetHeader(triggerMarker);

            return triggerMarker;
        }

        private void Cursor_GetDragData(object sender, DragDataEventArgs e)
        {
            if (TriggerReleaseInfo != null)
            {
                System.Windows.Forms.DataObject data = new System.Windows.Forms.DataObject();
                // Drag data carries the release Guid in a one-element array under the "GUIDS"
                // format; without a model the event args stay untouched.
                data.SetData("GUIDS", new Guid[] { TriggerReleaseInfo.Guid });
                e.DragData = data;
            }
        }

        private void Cursor_MissingImage(object sender, PathEventArgs e)
        {
            CursorElement cursorElement = sender as CursorElement;
            if (cursorElement != null)
            {
                // The thumbnail is reloaded if its file exists and differs from the path reported
                // missing; otherwise it is reloaded only if the model says the image is not
                // missing.
                if (File.Exists(TriggerReleaseInfo.ThumbnailFilename) && e.Path != TriggerReleaseInfo.ThumbnailFilename)
                {
                    cursorElement.Image.Image = ImageCache.Instance.GetImage(TriggerReleaseInfo.ThumbnailFilename);
                    cursorElement.Image.ImagePath = TriggerReleaseInfo.ThumbnailFilename;
                }
                else
                {
                    if (!TriggerReleaseInfo.ImageMissing())
                    {
                        cursorElement.Image.Image = ImageCache.Instance.GetImage(TriggerReleaseInfo.ThumbnailFilename);
                        cursorElement.Image.ImagePath = TriggerReleaseInfo.ThumbnailFilename;
                    }
                }
            }
        }

        private void Image_MouseClick(object sender, HandledMouseEventArgs e)
        {
            // The viewer is created and shown on first use only; later clicks reuse it.
            if (markerImageViewer == null)
            {
                markerImageViewer = new ImageViewerWindow();
                markerImageViewer.Show();
                markerImageViewer.Closed += MarkerImageViewer_Closed;
            }

            // Prefers the full image at the absolute content path and falls back to the thumbnail
            // when the cache returns null.
            Image image = ImageCache.Instance.GetImage(TriggerReleaseInfo.AbsoluteContentValue);
            if (image == null)
            {
                image = ImageCache.Instance.GetImage(TriggerReleaseInfo.ThumbnailFilename);
            }
            markerImageViewer.UpdatePicture(image);
            markerImageViewer.Focus();
        }

        private void MarkerImageViewer_Closed(object sender, EventArgs e)
        {
            // Unhooks and forgets the viewer so the next image click creates a new window.
            markerImageViewer.Closed -= MarkerImageViewer_Closed;
            this.markerImageViewer = null;
        }

        /// <summary>
        /// Style and channel changes rerun the full visibility pass over all elements.
        /// </summary>
        private void Style_VisibleChanged(object sender, EventArgs e)
        {
            SetVisibility();
        }

        private void Channel_EnabledChanged(object sender, EventArgs e)
        {
            SetVisibility();
        }

        /// <summary>
        /// Runs the base click handling, then highlights the release; the HighlightChanged handler
        /// then restyles points and 3D markers.
        /// </summary>
        protected override void ChartElement_Clicked(object sender, HandledMouseEventArgs e)
        {
            base.ChartElement_Clicked(sender, e);

            if (TriggerReleaseInfo != null)
            {
                TriggerReleaseInfo.Highlight = true;
            }
        }

        /// <summary>
        /// Same as the other overload, for Windows Forms mouse events.
        /// </summary>
        protected override void ChartElement_Clicked(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            base.ChartElement_Clicked(sender, e);

            if (TriggerReleaseInfo != null)
            {
                TriggerReleaseInfo.Highlight = true;
            }
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // The disposed flag makes repeated calls do nothing; it is set even when disposing is
            // false.
            if (!disposed)
            {
                if (disposing)
                {
                    // get rid of managed resources
                    for (int i = cursors.Count - 1; i >= 0; i--)
                    {
                        // The loop runs from the end because RemoveMarker removes the current
                        // entry from cursors.
                        AttachableMarker marker = cursors[i];
                        if (marker != null)
                        {
                            this.RemoveMarker(marker);
                            marker?.Dispose();
                        }
                    }

                    // Keys are copied first because RemoveCursors changes the dictionary that
                    // CursorPoints wraps while it would be enumerated.
                    List<CursorPoint> keyList = new List<CursorPoint>(this.CursorPoints.Keys);
                    foreach (CursorPoint item in keyList)
                    {
                        // The point is taken off its chart only while its X axis and parent chart
                        // are set; both axis references are cleared afterwards.
                        if (item.XAxis != null && item.XAxis.ParentChart != null)
                        {
                            item.XAxis.ParentChart.RemoveCursor(item);
                        }
                        this.RemoveCursors(item);
                        item.DisposeChartingPoints();
                        item.XAxis = null;
                        item.YAxis = null;
                    }
                    keyList.Clear();

                    // Clearing the model through the setter unhooks all seven model handlers.
                    TriggerReleaseInfo = null;
                }
            }
            this.disposed = true;
        }

        /// <summary>
        /// The finalizer passes false, so only the disposed flag is set.
        /// </summary>
        ~TriggerMarkerPresenter()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(false);
            GC.SuppressFinalize(this);
        }


    }
}
