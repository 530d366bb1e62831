/*
 * Abstract base for presenters of an axis group. It keeps lists of marker and comment presenters
 * and relays each marker's MoveMarker event as its own. Through the AxisGroup setter it follows
 * the group's MemberContentChanged event, so derived classes can react by overriding the handler.
 * DragOver and DragDrop turn WinForms drag data into objects and ask the AxisGroup whether, and
 * how, it accepts them before copying. Disposal disposes all held presenters and nulls both lists.
 */
namespace TwinCAT.Measurement.Scope.Control.Presenter
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Measurement.Scope.API.Model;
    using TwinCAT.Scope2.Charting.ChartingBase;
    using System.Collections.ObjectModel;

    internal abstract class AxisGroupBasePresenter : BasePresenter
    {
        private List<MarkerPresenter> markers;
        private List<CommentPresenterBase> comments;

        public AxisGroupBasePresenter()
        {
            markers = new List<MarkerPresenter>();
            comments = new List<CommentPresenterBase>();
        }

        #region View Calls

        /// <summary>
        /// Returns a read-only view of the live list, or null after disposal.
        /// </summary>
        internal virtual ReadOnlyCollection<MarkerPresenter> Markers
        {
            get
            {
                if (markers != null)
                {
                    return markers.AsReadOnly();
                }
                return null;
            }
        }

        internal virtual ReadOnlyCollection<CommentPresenterBase> Comments
        {
            get
            {
                if (comments != null)
                {
                    return  comments.AsReadOnly();
                }

                return null;
            }
        }

        /// <summary>
        /// Raised by derived classes through RaiseRefreshChannelData.
        /// </summary>
        internal event EventHandler<Channel> RefreshChannelData;

        #endregion

        #region Presenter Calls

        internal event EventHandler<MoveMarkerEventArgs> MoveMarker;

        #endregion

        protected override MeasurementMemberBase Model
        {
            get
            {
                return AxisGroup;
            }
        }

        #region AxisGroup

        /// <summary>
        /// The setter ignores the same instance. OnBeforeAxisGroupChanged runs only for a non-null
        /// old group while the field still holds it, and OnAxisGroupChanged runs after every
        /// change, including a change to null.
        /// </summary>
        private AxisGroup _AxisGroup;
        public AxisGroup AxisGroup
        {
            get
            {
                return _AxisGroup;
            }
            set
            {
                if (_AxisGroup != value)
                {
                    if (_AxisGroup != null)
                    {
                        OnBeforeAxisGroupChanged();
                    }

                    _AxisGroup = value;

                    OnAxisGroupChanged();
                }
            }
        }

        protected virtual void OnBeforeAxisGroupChanged()
        {
            _AxisGroup.MemberContentChanged -= AxisGroup_MemberContentChanged;
        }

        protected virtual void OnAxisGroupChanged()
        {
            if (AxisGroup != null)
            {
                AxisGroup.MemberContentChanged += AxisGroup_MemberContentChanged;
            }
        }

        #endregion

        /// <summary>
        /// Null and already-held presenters are ignored, so the MoveMarker handler is attached once
        /// per held presenter.
        /// </summary>
        internal virtual void AddMarkerPresenter(MarkerPresenter markerPresenter)
        {
            if (markerPresenter != null)
            {
                if (!markers.Contains(markerPresenter))
                {
                    markerPresenter.MoveMarker += MoveMarker_M;
                    markers.Add(markerPresenter);
                }
            }
        }

        internal virtual void RemoveMarkerPresenter(MarkerPresenter markerPresenter)
        {
            if (markers.Contains(markerPresenter))
            {
                markerPresenter.MoveMarker -= MoveMarker_M;
                markers.Remove(markerPresenter);
            }
        }

        /// <summary>
        /// Comment presenters are only stored; no event is attached to them.
        /// </summary>
        internal virtual void AddCommentPresenter(CommentPresenterBase presenter)
        {
            if (presenter != null)
            {
                if (!comments.Contains(presenter))
                {
                    comments.Add(presenter);
                }
            }
        }

        internal virtual void RemoveCommentPresenter(CommentPresenterBase presenter)
        {
            if (comments.Contains(presenter))
            {
                comments.Remove(presenter);
            }
        }

        protected void RaiseRefreshChannelData(Channel channel)
        {
            RefreshChannelData?.Invoke(this, channel);
        }

        protected virtual void AxisGroup_MemberContentChanged(object sender, ContentChangedArgs<MeasurementMemberBase> e)
        {

        }

        /// <summary>
        /// Formats are tried in a fixed order: a single Guid, a Guid array under GUIDS, Unicode
        /// text, then Configurations. Only the first format present is passed to the AxisGroup. The
        /// resulting InteractionType is cast straight to DragDropEffects, so their numeric values
        /// must match.
        /// </summary>
        protected void DragOver(HandledDragDropEventArgs e)
        {
            InteractionType interactionType = 0;
            if (e.Data.GetDataPresent("System.Guid"))
            {
                var guid = (System.Guid)e.Data.GetData("System.Guid");
                interactionType = AxisGroup.PrepaireInteraction(new List<object> { guid }, (uint)e.KeyState);
            }
            else if (e.Data.GetDataPresent("GUIDS"))
            {
                if (e.Data.GetData("GUIDS") is System.Guid[] guids)
                {
                    interactionType = AxisGroup.PrepaireInteraction(guids.Cast<object>().ToList(), (uint)e.KeyState);
                }
            }
            else if (e.Data.GetDataPresent(DataFormats.UnicodeText))
            {
                var text = (string)e.Data.GetData(DataFormats.UnicodeText);
                interactionType = AxisGroup.PrepaireInteraction(new List<object> { text }, (uint)e.KeyState);
            }
            else if (e.Data.GetDataPresent("Configurations"))
            {
                interactionType = AxisGroup.PrepaireInteraction(InteractionHelper.GetConfigurations(e.Data), (uint)e.KeyState);
            }

            if (interactionType != InteractionType.None)
            {
                e.Effect = (System.Windows.Forms.DragDropEffects)(interactionType);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Runs only when DragOver set an effect. Guid data takes priority over text. Text is used
        /// only if the AxisGroup would copy it on its own; otherwise Configurations are used. A
        /// highlighted channel range is appended in every case, and the combined list is checked
        /// again before copying.
        /// </summary>
        protected void DragDrop(HandledDragDropEventArgs e)
        {
            if (e.Effect != DragDropEffects.None)
            {
                e.Data.GetFormats();
                var adsObjects = new List<object>();
                if (e.Data.GetDataPresent("System.Guid"))
                {
                    adsObjects.Add(e.Data.GetData("System.Guid"));
                }
                else if (e.Data.GetDataPresent("GUIDS"))
                {
                    var data = e.Data.GetData("GUIDS");
                    if (data.GetType().IsArray)
                    {
                        foreach (var guid in ((Guid[])data).ToList())
                        {
                            adsObjects.Add(guid);
                        }
                    }
                }
                else
                {
                    var textAdded = false;
                    if (e.Data.GetData(DataFormats.UnicodeText, false) is string adsObject)
                    {
                        if (AxisGroup.PrepaireInteraction(new List<object> { adsObject }, (uint)e.KeyState) == InteractionType.Copy)
                        {
                            adsObjects.Add(adsObject);
                            textAdded = true;
                        }
                    }
                    if (!textAdded && e.Data.GetDataPresent("Configurations"))
                    {
                        adsObjects.AddRange(InteractionHelper.GetConfigurations(e.Data));
                    }
                }
                if (e.Data.GetDataPresent("HighlightChannelRangeDD"))
                {
                    if (e.Data.GetData("HighlightChannelRangeDD") is List<object> channelRange)
                    {
                        adsObjects.AddRange(channelRange);
                    }
                }

                if (adsObjects != null && adsObjects.Any())
                {
                    // Copies only when the whole list still yields the effect shown during the
                    // drag and that effect is Copy; any other effect leads to no copy here.
                    if ((int)AxisGroup.PrepaireInteraction(adsObjects, (uint)e.KeyState) == (int)e.Effect &&
                        e.Effect == DragDropEffects.Copy)
                    {
                        int index = -1;

                        // In WinForms, bit 32 of KeyState is the Alt key, so holding Alt requests
                        // a clone.
                        var clone = (e.KeyState & 32) == 32;
                        AxisGroup.Copy(adsObjects, clone, index);
                        e.Handled = true;
                    }
                }
            }
        }

        #region MoveMarker

        /// <summary>
        /// Re-raises the event with this presenter as sender, so listeners see the axis group
        /// presenter rather than the marker.
        /// </summary>
        private void MoveMarker_M(object sender, MoveMarkerEventArgs eventArgs)
        {
            MoveMarker?.Invoke(this, eventArgs);
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Disposes the held marker and comment presenters once and nulls both lists, after which
        /// Markers and Comments return null.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (markers != null)
                {
                    markers.DisposeAllAndClear();
                    markers = null;

                    comments.DisposeAllAndClear();
                    comments = null;
                }
            }
            disposed = true;
        }

        #endregion
    }
}
