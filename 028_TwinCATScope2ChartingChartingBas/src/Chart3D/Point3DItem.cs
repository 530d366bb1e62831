using System;

namespace TwinCAT.Scope2.Charting.ChartingBase.Chart3D
{
    /// <summary>
    /// Node of Point3DCollection; Next and Before link the list and are changed only through the
    /// collection to keep First, Last and Count valid.
    /// </summary>
    public class Point3DItem<T1, T2, T3> where T1 : IConvertible, IComparable where T2 : IConvertible, IComparable where T3 : IConvertible, IComparable
    {
        /// <summary>
        /// the value of the graph, which is shown on the x-axis
        /// </summary>
        public T1 X;

        /// <summary>
        /// the value of the graph, which is shown on the y-axis
        /// </summary>
        public T2 Y;

        /// <summary>
        /// the value of the graph, which is shown on the z-axis
        /// </summary>
        public T3 Z;

        /// <summary>
        /// the timestamp of the Graph
        /// </summary>
        public long Time;

        /// <summary>
        /// the next value of the graph
        /// </summary>
        internal Point3DItem<T1, T2, T3> Next;

        /// <summary>
        /// the previous value of the graph
        /// </summary>
        public Point3DItem<T1, T2, T3> Before;
         
        /// <summary>
        /// Time stays 0 here, which GetSmallerAmmount treats as a stop marker.
        /// </summary>
        public Point3DItem(T1 X, T2 Y, T3 Z)
        {
            this.X = X;
            this.Y = Y;
            this.Z = Z;
        }

        public Point3DItem(T1 X, T2 Y, T3 Z, long Time)
        {
            this.X = X;
            this.Y = Y;
            this.Z = Z;
            this.Time = Time;
        }
    }
}
