using System.Collections.Generic;
using System.Linq;

namespace TwinCAT.Measurement.Charting.Open_GL
{
    /// <summary>
    /// Scene element that holds one GraphElement per I3DGraph and keeps _Graphs in step with the
    /// scene children.
    /// </summary>
    public class GraphContainer : ValueScaleSceneElement
    {
        List<GraphElement> _Graphs;

        public GraphContainer()
            : base()
        {
            _Graphs = new List<GraphElement>();
        }

        public void Add(TwinCAT.Scope2.Charting.ChartingBase.Chart3D.I3DGraph Graph)
        {
            Add(new GraphElement(Graph));
        }
        /// <summary>
        /// The caps are assigned after the element is added. Each assignment attaches the cap as a
        /// child and hands it to the series element.
        /// </summary>
        void Add(GraphElement Element)
        {
            _Graphs.Add(Element);
            AddChild(Element);

            Element.StartCap = new CapElement();
            Element.EndCap = new CapElement();
        }

        /// <summary>
        /// If the graph is not present, element is null. Remove(null) then changes nothing in
        /// _Graphs.
        /// </summary>
        public void Remove(TwinCAT.Scope2.Charting.ChartingBase.Chart3D.I3DGraph Graph)
        {
            GraphElement element = _Graphs.FirstOrDefault(x => x.Graph == Graph);
            Remove(element);
        }
        void Remove(GraphElement Element)
        {
            _Graphs.Remove(Element);
            RemoveChild(Element);
        }

        public bool Contains(TwinCAT.Scope2.Charting.ChartingBase.Chart3D.I3DGraph Graph)
        {
            return _Graphs.Any(x => x.Graph == Graph);
        }

        public System.Collections.ObjectModel.ReadOnlyCollection<TwinCAT.Scope2.Charting.ChartingBase.Chart3D.I3DGraph> Graphs
        {
            get
            {
                // Returns a snapshot copy, so later Add and Remove calls do not change a list the
                // caller already holds.
                return _Graphs.Select(x => x.Graph).ToList().AsReadOnly();
            }
        }
    }
}
