/*
 * Immutable event data carrying a graph, an index and two integer coordinates, all set once by the
 * constructor.
 */
using System;

namespace TwinCAT.Scope2.Charting.ChartingBase.Chart3D
{
    public class GraphClickedEventArgs : EventArgs
    {
        public GraphClickedEventArgs(I3DGraph Graph, int index, int X, int Y)
        {
            this.Graph = Graph;
            this.Index = index;
            this.X = X;
            this.Y = Y;
        }

        public I3DGraph Graph { get; }
        public int Index { get; }
        public int X { get; }
        public int Y { get; }
    }
}
