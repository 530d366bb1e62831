/*
 * Flags for the canvas edges to align to. The bits combine, and Full sets all four.
 */
using System;

namespace TwinCAT.Scope2.Charting.ChartingBase
{
    [Flags()]
    public enum CanvasAlignment
    {
        NoAlignment = 0,
        Left = 1,
        Top = 2,
        Right = 4,
        Bottom = 8,
        Full = Left | Top | Right | Bottom
    }
}
