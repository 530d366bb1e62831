/*
 * Describes a Y axis: name and caption, its style, the channels drawn on it, the markers placed on
 * it with one shared marker control style, and a sort priority.
 */
using System.Collections.Generic;

namespace TwinCAT.Scope2.Communications
{
    public interface IScopeYAxis
    {
        string Name { get; set; }
        string Caption { get; set; }
        IScopeYAxisStyle Style { get; set; }
        List<IScopeChannel> Channels { get; set; }
        List<IScopeMarker> Markers { get; set; }
        IMarkerControlStyle MarkerControlStyle { get; set; }
        int SortPriority { get; set; }
    }
}
