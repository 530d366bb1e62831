/*
 * Mirrors one reference marker onto a set of child cursors in a SharpGL scene, one cursor per 3D
 * graph bound to it. BindGraph builds a Marker3DGraph for a graph, copies the marker's current
 * appearance and index into it, and adds it wrapped in a CursorElement child. From then on the
 * marker's change events are pushed by the handlers below to every child cursor found through
 * childMarker. Assigning RelatedMarker moves the event subscriptions from the old marker to the
 * new one. Mouse clicks, move requests and drag-data requests are passed back to the marker
 * through its Raise methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SharpGL.SceneGraph;
using SharpGL.SceneGraph.Core;
using TwinCAT.Scope2.Charting.ChartingBase;
using TwinCAT.Scope2.Charting.ChartingBase.Chart3D;

namespace TwinCAT.Measurement.Charting.Open_GL
{
    public class MarkerElement : SceneElement
    {
        /// <summary>
        /// Backing field; it is meant to change only through the RelatedMarker setter so that event
        /// subscriptions stay in step with it.
        /// </summary>
        private IReferenceMarker _RelatedMarker;
     

        public MarkerElement(IReferenceMarker relatedMarker)
        {
            this.RelatedMarker = relatedMarker;
        }

        

        public IReferenceMarker RelatedMarker
        {
            get { return _RelatedMarker; }
            set
            {

                // Assigning the same instance again does nothing, which keeps the handlers from
                // being attached twice to one marker.
                if (_RelatedMarker != value)
                {
                    // The old marker is unsubscribed before it is replaced; setting null
                    // unsubscribes it and attaches nothing new.
                    if (_RelatedMarker != null)
                        this.OnBeforeRelatedMarkerChanged();
                    _RelatedMarker = value;
                    // Existing child cursors keep their current values here; they only pick up the
                    // new marker's settings when it raises a change event.
                    this.RelatedMarkerChanged();

                }
            }
        }

        /// <summary>
        /// Must run while _RelatedMarker still holds the old instance, since it detaches from
        /// whatever the field currently refers to.
        /// </summary>
        private void OnBeforeRelatedMarkerChanged()
        {
            _RelatedMarker.AntiAliasChanged -= _RelatedMarker_AntiAliasChanged;
            _RelatedMarker.CurrentLineWidthChanged -= _RelatedMarker_CurrentLineWidthChanged;
            _RelatedMarker.CurrentMarkerColorChanged -= _RelatedMarker_CurrentMarkerColorChanged;
            _RelatedMarker.CurrentPointSizeChanged -= _RelatedMarker_CurrentPointSizeChanged;
            _RelatedMarker.ReferencedIndexChanged -= _RelatedMarker_ReferencedIndexChanged;
            _RelatedMarker.VisibleChanged -= _RelatedMarker_VisibleChanged;
            _RelatedMarker.VisibleMarkerPartsChanged -= _RelatedMarker_VisibleMarkerPartsChanged;
            _RelatedMarker.LineStyleChanged -= _RelatedMarker_LineStyleChanged;
        }

        private void RelatedMarkerChanged()
        {
            if (_RelatedMarker != null)
            {
                _RelatedMarker.AntiAliasChanged += _RelatedMarker_AntiAliasChanged;
                _RelatedMarker.CurrentLineWidthChanged += _RelatedMarker_CurrentLineWidthChanged;
                _RelatedMarker.CurrentMarkerColorChanged += _RelatedMarker_CurrentMarkerColorChanged;
                _RelatedMarker.CurrentPointSizeChanged += _RelatedMarker_CurrentPointSizeChanged;
                _RelatedMarker.ReferencedIndexChanged += _RelatedMarker_ReferencedIndexChanged;
                _RelatedMarker.VisibleChanged += _RelatedMarker_VisibleChanged;
                _RelatedMarker.VisibleMarkerPartsChanged += _RelatedMarker_VisibleMarkerPartsChanged;
                _RelatedMarker.LineStyleChanged += _RelatedMarker_LineStyleChanged;
            }
        }



     


        /// <summary>
        /// Re-enumerates Children on every use and skips CursorElements whose UsedCursor is null,
        /// so the handlers see children added or removed since the last event.
        /// </summary>
        private IEnumerable<I3DCursor> childMarker
        {
            get
            {
                foreach (var item in this.Children.OfType<CursorElement>().Where(x => x.UsedCursor != null))
                {
                    yield return item.UsedCursor;
                }
            }
        }

        private void _RelatedMarker_LineStyleChanged(object sender, EventArgs e)
        {
            foreach (var child in childMarker)
            {

                child.LineStyle = RelatedMarker.LineStyle;
            }
        }

        private void _RelatedMarker_AntiAliasChanged(object sender, EventArgs e)
        {
            foreach (var child in childMarker)
            {

                child.AntiAlias = RelatedMarker.AntiAlias;
            }
        }

        private void _RelatedMarker_CurrentLineWidthChanged(object sender, EventArgs e)
        {
            foreach (var child in childMarker)
            {

                child.LineWidth = RelatedMarker.CurrentLineWidth;
            }
        }

        private void _RelatedMarker_CurrentMarkerColorChanged(object sender, EventArgs e)
        {
            foreach (var child in childMarker)
            {

                child.MarkerColor = RelatedMarker.CurrentMarkerColor;
            }
        }

        private void _RelatedMarker_CurrentPointSizeChanged(object sender, EventArgs e)
        {
            foreach (var child in childMarker)
            {

                child.PointSize = RelatedMarker.CurrentPointSize;
            }
        }

        private void _RelatedMarker_ReferencedIndexChanged(object sender, EventArgs e)
        {
            // Only Marker3DGraph cursors carry a ValueIndex, so other I3DCursor kinds are skipped
            // for index changes.
            foreach (Marker3DGraph child in childMarker.OfType<Marker3DGraph>())
            {
                    child.ValueIndex = RelatedMarker.ReferencedIndex;
            }
        }

        private void _RelatedMarker_VisibleChanged(object sender, EventArgs e)
        {
            foreach (var child in childMarker)
            {

                child.Visible = RelatedMarker.Visible;
            }
        }

        private void _RelatedMarker_VisibleMarkerPartsChanged(object sender, EventArgs e)
        {
            foreach (var child in childMarker)
            {

                child.VisibleMarkerParts = RelatedMarker.VisibleMarkerParts;
            }
        }



        internal void BindGraph(I3DGraph graph)
        {
            // Without a marker the new cursor starts at index 0 and keeps its default appearance.
            long index = 0;
            if (RelatedMarker != null)
            {
                index = RelatedMarker.ReferencedIndex;
            }
            // This local shadows the childMarker property within this method.
            Marker3DGraph childMarker = new Marker3DGraph(graph, index);
            if (RelatedMarker != null)
            {
                childMarker.AntiAlias = RelatedMarker.AntiAlias;
                childMarker.LineWidth = RelatedMarker.CurrentLineWidth;
                childMarker.MarkerColor = RelatedMarker.CurrentMarkerColor;
                childMarker.PointSize = RelatedMarker.CurrentPointSize;
                childMarker.Visible = RelatedMarker.Visible;
                childMarker.VisibleMarkerParts = RelatedMarker.VisibleMarkerParts;
                childMarker.LineStyle = RelatedMarker.LineStyle;
            }
            CursorElement element = new CursorElement(childMarker);
            // Adding the element as a child is what lets the change handlers reach the new cursor
            // through childMarker.
            this.AddChild(element);
        }

        internal void UnbindGraph(I3DGraph graph)
        {
            // The matches are copied with ToList because RemoveChild changes Children while the
            // loop runs; binding the same graph twice gives two children, and both are removed
            // here.
            var element = this.Children.
                OfType<CursorElement>().
                Where(x => x.UsedCursor is Marker3DGraph by && by.RelatedGraph == graph).
                ToList();
            foreach (var item in element)
            {
                // Clearing RelatedGraph detaches the cursor from the graph before its element
                // leaves the scene.
                if (item.UsedCursor is Marker3DGraph by)
                {
                    by.RelatedGraph = null;
                }
                this.RemoveChild(item);
            }
        }

        internal void ClearGraphs()
        {
            // Takes every CursorElement child, including those without a cursor, so the element is
            // left with no cursor children for any graph.
            var element = this.Children.
                OfType<CursorElement>().
                ToList();
            foreach (var item in element)
            {
                if (item.UsedCursor is Marker3DGraph by)
                {
                    by.RelatedGraph = null;
                }
                this.RemoveChild(item);
            }
        }

        internal void OnMouseClick(MouseEventArgs e)
        {
            // Does nothing when no marker is assigned.
            this.RelatedMarker?.RaiseMouseClicked(e);            
        }

        internal void Move(bool moveForward)
        {
            // The direction flag is handed to the marker unchanged; this element does not move any
            // cursor itself.
            this.RelatedMarker?.RaiseMoveMarker(moveForward);
        }

        internal DataObject GenerateDragData()
        {
            // The result is null when no marker is assigned or when the marker returns no event
            // data.
            DragDataEventArgs eg = null;
            if (this.RelatedMarker != null)
            {
                eg = this.RelatedMarker.RaiseGetDragData();
            }
            
            return eg?.DragData;

        }
    }
}
