/*
 * Describes a marker held in IScopeYAxis.Markers: a Guid identity, name, position and bandwidth as
 * doubles, width, colour as an int, a CursorAlignment orientation, a lock switch and the precision
 * of the shown position.
 */
using System;

namespace TwinCAT.Scope2.Communications
{
    public interface IScopeMarker
    {
        Guid GUID { get; set; }
        string Name { get; set; }
        double Position { get; set; }
        double Bandwidth { get; set; }
        int Width { get; set; }
        int ColorValue { get; set; }
        CursorAlignment Orientation { get; set; }
        bool Locked { get; set; }
        bool ShowPosition { get; set; }
        int ValuePrecision { get; set; }
    }
}
