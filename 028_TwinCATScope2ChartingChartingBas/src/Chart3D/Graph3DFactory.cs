/*
 * Factory for one axis type T; each overload takes one factory fewer, so chained calls place the
 * X, Y and Z types as Graph3D's type arguments in that order.
 */
using System;

namespace TwinCAT.Scope2.Charting.ChartingBase.Chart3D
{
    internal class Graph3DFactory<T> : IGraph3DFactory where T : IConvertible, IComparable
    {
        public I3DGraph CreateGraph(IGraph3DFactory FactoryY, IGraph3DFactory FactoryZ)
        {
            return FactoryY.CreateGraph<T>(FactoryZ);
        }

        public I3DGraph CreateGraph<X>(IGraph3DFactory FactoryZ) where X : IConvertible, IComparable
        {
            return FactoryZ.CreateGraph<X, T>();
        }

        public I3DGraph CreateGraph<X, Y>() where X : IConvertible, IComparable where Y : IConvertible, IComparable
        {
            return new Graph3D<X, Y, T>();
        }
    }
}
