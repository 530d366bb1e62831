using System;
namespace TwinCAT.Scope2.Charting.ChartingBase
{
    /// <summary>
    /// Repräsentiert einen Wert vom Diagramm
    /// </summary>
    public interface IChartValue : IConvertible, IComparable
    {
        /// <summary>
        /// Der Wert
        /// </summary>
        ValueType Value { get; }
        /// <summary>
        /// Die Referenztype
        /// </summary>
        TypeCode BaseType { get; }

    }
}
