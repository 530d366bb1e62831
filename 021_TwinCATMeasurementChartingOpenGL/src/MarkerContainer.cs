/*
 * Keeps one MarkerElement child per reference marker and passes graph binding and unbinding on to
 * every such child. AddMarker subscribes to the marker's BringToFront event and RemoveMarker
 * unsubscribes it. The handler moves the marker's elements to the end of Children. Children are
 * matched by RelatedMarker using reference equality.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SharpGL.SceneGraph.Core;
using SharpGL.SceneGraph;
using SharpGL;
using TwinCAT.Scope2.Charting.ChartingBase.Chart3D;

namespace TwinCAT.Measurement.Charting.Open_GL
{
    public class MarkerContainer : ValueScaleSceneElement
    {
        #region Constructor
        public MarkerContainer() : base()
        {

        }
        #endregion

        #region Internal methods
        /// <summary>
        /// Returns null for a null marker or one already held. A null result means nothing changed
        /// and no event was subscribed, so a marker cannot get two elements or two handlers.
        /// </summary>
        internal MarkerElement AddMarker(IReferenceMarker marker)
        {
            if (marker == null
                || Children
                    .OfType<MarkerElement>()
                    .Any(x => x.RelatedMarker == marker))
                return null;

            marker.BringToFront += Marker_BringToFront;
            MarkerElement marker_scene = new MarkerElement(marker);
            AddChild(marker_scene);

            return marker_scene;
        }

        internal void RemoveMarker(IMarker marker)
        {
            // Copied to a list first because the loop below removes these elements from Children.
            List<MarkerElement> scene_markers = Children
                .OfType<MarkerElement>()
                .Where(x => x.RelatedMarker == marker)
                .ToList();

            // Unsubscribes even when no element matched. Markers that are not IReferenceMarker
            // were never subscribed.
            if (marker is IReferenceMarker)
            {
                ((IReferenceMarker)marker).BringToFront -= Marker_BringToFront;
            }

            foreach (MarkerElement scene_marker in scene_markers)
            {
                scene_marker.ClearGraphs();  // marker can render no more
                scene_marker.RelatedMarker = null;  // marker can be added again to the chart
                RemoveChild(scene_marker);
            }
        }

        internal void BindGraph(I3DGraph graph)
        {
            foreach (MarkerElement marker_element in Children.OfType<MarkerElement>())
            {
                BindGraph(graph, marker_element);
            }
        }

        /// <summary>
        /// A null graph or element is skipped silently, so the loop over children never fails on a
        /// null argument.
        /// </summary>
        internal void BindGraph(I3DGraph graph, MarkerElement markerElement)
        {
            if (markerElement == null || graph == null)
                return;

            markerElement.BindGraph(graph);
        }

        internal void UnBindGraph(I3DGraph graph)
        {
            foreach (MarkerElement marker_element in Children.OfType<MarkerElement>())
            {
                UnBindGraph(graph, marker_element);
            }
        }

        internal void UnBindGraph(I3DGraph graph, MarkerElement markerElement)
        {
            if (graph == null || markerElement == null)
                return;

            markerElement.UnbindGraph(graph);
        }

        /// <summary>
        /// Removing and re-adding each matching element moves it to the end of Children. The ToList
        /// snapshot keeps the query from enumerating Children while they change.
        /// </summary>
        private void Marker_BringToFront(object sender, EventArgs e)
        {
            IReferenceMarker x = sender as IReferenceMarker;
            if (x != null)
            {
                List<MarkerElement> scene_markers = Children
                    .OfType<MarkerElement>()
                    .Where(value => value.RelatedMarker == x)
                    .ToList();

                foreach (MarkerElement scene_marker in scene_markers)
                {
                    RemoveChild(scene_marker);
                    AddChild(scene_marker);
                }
            }
        }
        #endregion
    }
}
