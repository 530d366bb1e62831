/*
 * Extends a Y axis for XY charts: it names another Y axis as its X axis, adds XY channels beside
 * the inherited channel list, and keeps the aspect ratio scaling as a string.
 */
using System.Collections.Generic;

namespace TwinCAT.Scope2.Communications
{
    public interface IScopeXYAxis : IScopeYAxis
    {
        IScopeYAxis DependentXAxis { get; set; }

        List<IScopeXYChannel> XYChannels { get; set; }
        string AspectRatioScaling { get; set; }
    }
}
