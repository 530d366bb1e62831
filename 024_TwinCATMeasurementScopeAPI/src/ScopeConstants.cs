using System;

namespace TwinCAT.Measurement.Scope.API
{
    /// <summary>
    /// Parts of a 3D marker as bits. AllLines includes HighlightPointOnAxis (0x04), so AllLines =
    /// 0x1C and All = 0x1F.
    /// </summary>
    [Serializable]
    [Flags]
    public enum Marker3DParts
    {
        None = 0x00, // new, Could be set after "open view-design". 
        HighlightDataPoint = 0x01, // original 3D-point (true by default "Edit view-design")
        HighlightPointOn2DChart = 0x02, // 2D-YY point elevated from original 3D-point (true by default "Edit view-design")
        HighlightPointOnAxis = 0x04, // 2D-XX point past 3D-point in axis plane (true by default "Edit view-design")
        ShowLineTo2DChart = 0x08, // new 2D-Y construction_line elevated from original 3D-point up to 2D-Y line
        ShowLineOn2DChart = 0x10, // 2D-Y construction_line perpendicular to 2D-chart elevated from original 3D-point that points to 2D-line (true by default "Edit view-design"; MARKER)
        AllLines = HighlightPointOnAxis | ShowLineTo2DChart | ShowLineOn2DChart, // All lines
        AllPoints = HighlightDataPoint | HighlightPointOn2DChart | HighlightPointOnAxis, // All points
        All = ShowLineTo2DChart | ShowLineOn2DChart | AllPoints, // Combination of all points & lines.
    }

    /// <summary>
    /// Base class for YT,... chart type.
    /// </summary>
    [Serializable]
    public enum ScopeDisplayModes
    {
        /// <summary>
        /// Display mode ids. Network (1000) lies outside the ordinal range of the chart modes.
        /// </summary>
        YT = 0,
        XY = 1,
        XYZ = 2,
        ARRAY = 3,
        YTOverwrite = 4,
        Polar = 5,
        Digital = 6,
        SingleBar = 7,
        Fusion = 8,
        Network = 1000,
    }

    /// <summary>
    /// Stating the current state of a scope view.
    /// </summary>
    [Serializable]
    public enum ScopeViewState
    {
        /// <summary>
        /// States are spaced by 10, leaving gaps for variants such as Config_SVDX (21). Every value
        /// from AutoStop (70) on is a stop or detached state.
        /// </summary>
        Unknown = 0,//     The state of the scope view is unknown.
        Invalid = 10,//     The state of the scope view is invalid.
        Config = 20,//     Config state.
        Config_SVDX = 21,//     ConfigRecord state.
        Connected = 30,//     The scope view is connected with a base.
        Running = 40,//     Running scope state.
        Record = 50,//     Recording data.
        Reply = 60,//     Reply of a recording.
        Reply_SVDX = 61,// Reply of a SVDX.
        Offline = 62,//Offline often used at Acquisition base.
        AutoStop = 70,//     Scope was stopped because AutoStop is set to true.
        RouterStop = 80,//     Scope was stopped because the ADS connection is signalized as busy, but not responding.
        ServerRouterStop = 90,//     Scope was stopped because the remote manager is busy, not responding.
        ServerTriggerStop = 100,//     Scope was stopped, but remote manager is busy, not responding and will be reseted.
        OverloadStop = 110,//     Scope was stopped because the driver isn't capable to read the amount of configured data.
        UnExpectedStop = 120,//     Scope was stopped because of an unexpected error.
        ServerReset = 130,//     Scope was stopped because the remote manager was in invalid state and was reset.
        TriggerOverload = 140,//     Scope was stopped because trigger pre-processing wasn't able to handle the amount of configured data.
        Detached = 150,//Scope is in detach mode.
        WaitForImportingProcessingEnds = 160,// An import is still being processed.
        Properties = 170,// The members are shown for editing their properties.
    }
}
