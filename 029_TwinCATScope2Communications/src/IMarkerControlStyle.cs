using System;
using System.Collections.Generic;

namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// The marker table of a Y axis: its column widths and its rows.
    /// </summary>
    public interface IMarkerControlStyle
    {
        List<double> WidthValues { get; set; }
        List<IMarkerControlRow> CreatedRows { get; set; }
    }

    /// <summary>
    /// A row of the marker table: a marker, the channel and axis it is read on, and the markers it
    /// is measured against.
    /// </summary>
    public interface IMarkerControlRow
    {
        ChartAxis ChoosenAxis { get; set; }
        Guid SelChannelGuid { get; set; }
        Guid MarkerGUID { get; set; }
        List<IDifMarker> DifMarkerCollection { get; set; }
    }

    /// <summary>
    /// A marker that a row's marker is measured against.
    /// </summary>
    public interface IDifMarker
    {
        Guid MarkerGUID { get; set; }
    }

    /// <summary>
    /// The axis on which a marker row reads its values.
    /// </summary>
    public enum ChartAxis
    {
        TimeAxis = 0,
        MainAxis = 1
    }
}
