/*
 * Describes one chart of a scope view: its style, a single X axis, lists of Y axes and XY axes, a
 * cursor module, operating settings and a display mode, plus ordering, core, resolution and
 * master-chart settings.
 */
using System;
using System.Collections.Generic;

namespace TwinCAT.Scope2.Communications
{
    public interface IScopeChart
    {
        string Name { get; set; }
        Guid GUID { get; set; }

        IScopeChartStyle Style { get; set; }
        IScopeXAxis XAxis { get; set; }
        List<IScopeYAxis> YAxes { get; set; }
        List<IScopeXYAxis> XYAxes { get; set; }
        IScopeCursorModule CursorModule { get; set; }
        IScopeChartOperating Operating { get; set; }

        /// <summary>
        /// ChartType picks one scopeDisplayModes value, such as XT = 0, XY = 1 or Fusion = 7.
        /// </summary>
        scopeDisplayModes ChartType { get; set; }

        int SortPriority { get; set; }
        int AssignedCore { get; set; }
        uint MaxResolution { get; set; }
        bool IsMaster { get; set; }
        Guid MasterChart { get; set; }
    }
}
