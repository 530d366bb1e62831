/*
 * Builds 3D graphs whose axis value types are chosen at run time from TypeCode values. One generic
 * factory is created per axis. The X factory then hands control through the Y and Z factories, so
 * the last one can construct the Graph3D with all three type arguments closed.
 */
using System;

namespace TwinCAT.Scope2.Charting.ChartingBase.Chart3D
{
    public static class Graph3DConstructor
    {
        /// <summary>
        /// Creates a graph with the given data types for the three axes
        /// </summary>
        public static I3DGraph CreateGraph(TypeCode X, TypeCode Y, TypeCode Z)
        {
            var factoryX = CreateFactory(X);
            var factoryY = CreateFactory(Y);
            var factoryZ = CreateFactory(Z);
            // X's factory calls Y's CreateGraph<T> with its own type, Y forwards to Z, and Z
            // builds the graph; for example, Int32, Double and Single give Graph3D<int, double,
            // float>.
            return factoryX.CreateGraph(factoryY, factoryZ);
        }

        public static I3DGraph CreateChartValueGraph()
        {
            return new Graph3D<ChartValue, ChartValue, ChartValue>();
        }

        private static IGraph3DFactory CreateFactory(TypeCode T)
        {
            switch (T)
            {
                // Empty on any of the three axes throws before any graph is created.
                case TypeCode.Empty:
                    throw new InvalidOperationException("Graph with Empty DataType could not be created");
                case TypeCode.Boolean:
                    return new Graph3DFactory<bool>();
                case TypeCode.Char:
                    return new Graph3DFactory<char>();
                case TypeCode.SByte:
                    return new Graph3DFactory<sbyte>();
                case TypeCode.Byte:
                    return new Graph3DFactory<byte>();
                case TypeCode.Int16:
                    return new Graph3DFactory<short>();
                case TypeCode.UInt16:
                    return new Graph3DFactory<ushort>();
                case TypeCode.Int32:
                    return new Graph3DFactory<int>();
                case TypeCode.UInt32:
                    return new Graph3DFactory<uint>();
                case TypeCode.Int64:
                    return new Graph3DFactory<long>();
                case TypeCode.UInt64:
                    return new Graph3DFactory<ulong>();
                case TypeCode.Single:
                    return new Graph3DFactory<float>();
                case TypeCode.Double:
                    return new Graph3DFactory<double>();
                case TypeCode.Decimal:
                    return new Graph3DFactory<decimal>();
                // Object, DBNull, DateTime, String and any other unlisted codes fall back to
                // ChartValue.
                default:
                    return new Graph3DFactory<ChartValue>();
            }
        }
    }
}
